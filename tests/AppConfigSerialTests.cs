/*
 * Saves one set of serial port settings for instance 9301 and loads them back, checking the port
 * name and the three pin triggers. The configuration file is deleted afterwards.
 */
using System.IO;
using Xunit;
using Policy = IXVAVIO.SerialEventTriggerPolicy;

namespace IXVAVIO.Tests
{
    // AppConfig's serial port settings (AppConfig.Serial.cs)
    public class AppConfigSerialTests
    {
        [Fact]
        public void savedSerialPortSettingsLoadBack()
        {
            AppConfig config = new AppConfig(9301);
            try
            {
                // Nothing saved: the port is "disabled", not blank (a blank port is reported as not available)
                Assert.True(SerialPortSettings.isComPortSetToDisabled(config.loadSerialComPort()));
                Assert.False(config.loadSerialPortSettings().isAnySerialPortTriggersEnabled());

                // The three policies are passed in the order ring indicator, DSR, CTS, as the
                // asserts below read them back.
                config.saveSerialPortSettings(new SerialPortSettings(
                    new SerialPortTriggers(Policy.kRisingEdge, Policy.kSignalLowIsOn, Policy.kFallingEdgeToggles), "COM4"));
                SerialPortSettings s = config.loadSerialPortSettings();
                Assert.Equal("COM4", s.getComPort());
                Assert.Equal(Policy.kRisingEdge, s.getRingIndicatorPinTrigger());
                Assert.Equal(Policy.kSignalLowIsOn, s.getDsrPinTrigger());
                Assert.Equal(Policy.kFallingEdgeToggles, s.getCtsPinTrigger());
            }
            finally
            {
                // Deleted so that the next run again starts with nothing saved.
                File.Delete(config.GetConfigFilePath());
            }
        }
    }
}
