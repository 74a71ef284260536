using System;

namespace IXVAVIO
{
    // External control settings: the COM -port (SERIAL_PORT_COM) and the trigger policy of each of its pins
    // (SERIAL_PORT_RI_TRIGGER, SERIAL_PORT_DSR_TRIGGER, SERIAL_PORT_CTS_TRIGGER, by policy name).
    public partial class AppConfig
    {
        // The saved settings; the port is "disabled" and the pins kDisabled when none are saved
        public SerialPortSettings loadSerialPortSettings()
        {
            // Missing or unrecognised policy names read as kDisabled, so each pin falls back on
            // its own.
            SerialPortTriggers triggers = new SerialPortTriggers(readTriggerPolicy("SERIAL_PORT_RI_TRIGGER"),
                                                                 readTriggerPolicy("SERIAL_PORT_DSR_TRIGGER"),
                                                                 readTriggerPolicy("SERIAL_PORT_CTS_TRIGGER"));
            return new SerialPortSettings(triggers, loadSerialComPort());
        }

        public string loadSerialComPort()
        {
            return readString("SERIAL_PORT_COM", SerialPortSettings.getDisabledComPortValue());
        }

        public void saveSerialPortSettings(SerialPortSettings s)
        {
            // Each WriteSetting rewrites the whole file, so these four keys are saved one after
            // another, not as one unit.
            WriteSetting("SERIAL_PORT_COM", s.getComPort(), null, true);
            WriteSetting("SERIAL_PORT_RI_TRIGGER", s.getRingIndicatorPinTrigger().ToString(), null, true);
            WriteSetting("SERIAL_PORT_DSR_TRIGGER", s.getDsrPinTrigger().ToString(), null, true);
            WriteSetting("SERIAL_PORT_CTS_TRIGGER", s.getCtsPinTrigger().ToString(), null, true);
        }

        private SerialEventTriggerPolicy readTriggerPolicy(string key)
        {
            SerialEventTriggerPolicy policy;
            // A missing key reads as empty, which TryParse rejects. Matching is case-sensitive,
            // and numeric text is accepted too.
            return Enum.TryParse(readString(key, ""), out policy) ? policy : SerialEventTriggerPolicy.kDisabled;
        }
    }
}
