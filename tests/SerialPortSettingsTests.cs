/*
 * Checks SerialPortSettings: which port values count as disabled or enabled, that triggers count
 * only with an enabled port and a set policy, and which triggers remain once the recording-related
 * ones are turned off.
 */
using Xunit;
using Policy = IXVAVIO.SerialEventTriggerPolicy;

namespace IXVAVIO.Tests
{
    public class SerialPortSettingsTests
    {
        [Fact]
        public void triggersCountOnlyOnAnEnabledPort()
        {
            SerialPortTriggers dsrOnly = new SerialPortTriggers(Policy.kDisabled, Policy.kSignalHighIsOn, Policy.kDisabled);
            Assert.True(new SerialPortSettings(dsrOnly, "COM3").isAnySerialPortTriggersEnabled());
            // The same DSR trigger counts for nothing when the port is set to the disabled value.
            Assert.False(new SerialPortSettings(dsrOnly, SerialPortSettings.getDisabledComPortValue()).isAnySerialPortTriggersEnabled());
            Assert.False(new SerialPortSettings(new SerialPortTriggers(), "COM3").isAnySerialPortTriggersEnabled());
        }

        [Fact]
        public void aBlankPortIsNeitherDisabledNorEnabled()
        {
            string disabled = SerialPortSettings.getDisabledComPortValue();
            Assert.True(SerialPortSettings.isComPortSetToDisabled(disabled));
            Assert.False(SerialPortSettings.isComPortSetToEnabled(disabled));
            // An empty string is not the disabled value, and a blank one is not an enabled port.
            Assert.False(SerialPortSettings.isComPortSetToDisabled(""));
            Assert.False(SerialPortSettings.isComPortSetToEnabled(" "));
            Assert.True(SerialPortSettings.isComPortSetToEnabled("COM3"));
        }

        [Fact]
        public void withoutRecordingOnlyTheStartStopTriggerStays()
        {
            SerialPortSettings s = new SerialPortSettings(
                new SerialPortTriggers(Policy.kRisingEdge, Policy.kSignalLowIsOn, Policy.kRisingEdgeToggles), "COM3");
            // RI and CTS are set to disabled while DSR keeps low-is-on.
            s.disableAllRecordingRelatedTriggers();
            Assert.Equal(Policy.kDisabled, s.getRingIndicatorPinTrigger());
            Assert.Equal(Policy.kSignalLowIsOn, s.getDsrPinTrigger());
            Assert.Equal(Policy.kDisabled, s.getCtsPinTrigger());
        }
    }
}
