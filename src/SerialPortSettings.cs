namespace IXVAVIO
{
    // External control settings: the COM -port and the trigger policies of its pins.
    // The port value getDisabledComPortValue() switches the external control off; a blank
    // port is not "disabled" but a port that is not available.
    public class SerialPortSettings
    {
        /// <summary>
        /// Compared with Equals, so case matters: "disabled" in lower case is taken as a port name,
        /// not as the off switch.
        /// </summary>
        private static readonly string kDisabledComPort = "DISABLED";

        private SerialPortTriggers _triggers;
        private string _comPort;

        public SerialPortSettings(SerialPortTriggers triggers, string comPort)
        {
            _triggers = triggers;
            _comPort = comPort;
        }

        public string getComPort()
        {
            return _comPort;
        }

        public SerialEventTriggerPolicy getRingIndicatorPinTrigger()
        {
            return _triggers.getRingIndicatorPinTrigger();
        }

        public SerialEventTriggerPolicy getDsrPinTrigger()
        {
            return _triggers.getDsrPinTrigger();
        }

        public SerialEventTriggerPolicy getCtsPinTrigger()
        {
            return _triggers.getCtsPinTrigger();
        }

        public bool isComPortEnabled()
        {
            return isComPortSetToEnabled(_comPort);
        }

        public bool isRingIndicatorEnabled()
        {
            return getRingIndicatorPinTrigger() != SerialEventTriggerPolicy.kDisabled;
        }

        public bool isDsrPinEnabled()
        {
            return getDsrPinTrigger() != SerialEventTriggerPolicy.kDisabled;
        }

        public bool isCtsPinEnabled()
        {
            return getCtsPinTrigger() != SerialEventTriggerPolicy.kDisabled;
        }

        // A port is set and at least one of its pins triggers something
        public bool isAnySerialPortTriggersEnabled()
        {
            // Pin policies alone are not enough. With a blank or disabled port this is false even
            // when every pin triggers something.
            return isComPortEnabled() && (isRingIndicatorEnabled() || isDsrPinEnabled() || isCtsPinEnabled());
        }

        // RI (RAM record trigger) and CTS (record on/off) are disabled, DSR (camera start/stop) is kept
        public void disableAllRecordingRelatedTriggers()
        {
            // The triggers are replaced, not changed, so the object given to the constructor keeps
            // its old policies.
            _triggers = new SerialPortTriggers(SerialEventTriggerPolicy.kDisabled,
                                               _triggers.getDsrPinTrigger(),
                                               SerialEventTriggerPolicy.kDisabled);
        }

        public static string getDisabledComPortValue()
        {
            return kDisabledComPort;
        }

        public static bool isComPortSetToDisabled(string comPort)
        {
            return kDisabledComPort.Equals(comPort);
        }

        public static bool isComPortSetToEnabled(string comPort)
        {
            // Null, empty and whitespace-only ports count as not enabled, and so does the exact
            // disabled value.
            return !string.IsNullOrWhiteSpace(comPort) && !isComPortSetToDisabled(comPort);
        }
    }
}
