/*
 * Checks CameraTemperatureMonitor with the guard enabled (warning limit 60, stop limit 70). A
 * warning comes when a limit is reached from below, and the stop request holds until the
 * temperature falls below the warning limit. With the guard disabled, only the camera's own
 * over-limit flag warns, and it does not warn again while the flag stays set.
 */
using Xunit;

namespace IXVAVIO.Tests
{
    public class CameraTemperatureMonitorTests
    {
        [Fact]
        public void warnsOnRisingToEachLimitAndKeepsTheCameraStoppedUntilCooledDown()
        {
            CameraTemperatureMonitor monitor = new CameraTemperatureMonitor(new CameraTemperatureLimitSettings(true, 60.0, 70.0), null);
            Assert.Null(monitor.updateTemperature(50.0, false));
            Assert.Contains("warning limit of 60", monitor.updateTemperature(61.0, false).getEnglishWarning());
            Assert.Null(monitor.updateTemperature(62.0, false));
            Assert.False(monitor.shouldStopCamera());

            TemperatureWarning warning = monitor.updateTemperature(70.5, false);
            Assert.Contains("limit of 70 °C. The camera is stopped", warning.getEnglishWarning());
            Assert.True(monitor.shouldStopCamera());
            // 65 lies between the two limits, so there is no new warning and the camera must stay
            // stopped.
            Assert.Null(monitor.updateTemperature(65.0, false));
            Assert.True(monitor.shouldStopCamera());

            Assert.Null(monitor.updateTemperature(59.0, false));
            Assert.False(monitor.shouldStopCamera());
            // Falling to 59 resets the warning state, so reaching 60 again warns anew.
            Assert.NotNull(monitor.updateTemperature(60.0, false));
        }

        [Fact]
        public void withoutTheGuardOnlyTheCamerasFactoryLimitWarns()
        {
            CameraTemperatureMonitor monitor = new CameraTemperatureMonitor(new CameraTemperatureLimitSettings(false, 60.0, 70.0), null);
            Assert.Null(monitor.updateTemperature(80.0, false));
            Assert.Contains("factory temperature limit", monitor.updateTemperature(81.0, true).getEnglishWarning());
            Assert.Null(monitor.updateTemperature(81.0, true));
            Assert.False(monitor.shouldStopCamera());
            Assert.Null(monitor.updateTemperature(AbstractCameraControll.CAMERA_TEMP_UNKNOWN, true));
        }
    }
}
