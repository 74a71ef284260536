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
            Assert.Equal(TemperatureWarning.Kind.kWarningLimit, monitor.updateTemperature(61.0, false).getKind());
            Assert.Null(monitor.updateTemperature(62.0, false));
            Assert.False(monitor.shouldStopCamera());

            TemperatureWarning warning = monitor.updateTemperature(70.5, false);
            Assert.Equal(TemperatureWarning.Kind.kStopLimit, warning.getKind());
            Assert.Contains("70", warning.getEnglishWarning());
            Assert.True(monitor.shouldStopCamera());
            Assert.Null(monitor.updateTemperature(65.0, false));
            Assert.True(monitor.shouldStopCamera());

            Assert.Null(monitor.updateTemperature(59.0, false));
            Assert.False(monitor.shouldStopCamera());
            Assert.NotNull(monitor.updateTemperature(60.0, false));
        }

        [Fact]
        public void withoutTheGuardOnlyTheCamerasFactoryLimitWarns()
        {
            CameraTemperatureMonitor monitor = new CameraTemperatureMonitor(new CameraTemperatureLimitSettings(false, 60.0, 70.0), null);
            Assert.Null(monitor.updateTemperature(80.0, false));
            Assert.Equal(TemperatureWarning.Kind.kFactoryLimit, monitor.updateTemperature(81.0, true).getKind());
            Assert.Null(monitor.updateTemperature(81.0, true));
            Assert.False(monitor.shouldStopCamera());
            Assert.Null(monitor.updateTemperature(AbstractCameraControll.CAMERA_TEMP_UNKNOWN, true));
        }
    }
}
