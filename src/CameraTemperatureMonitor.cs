using System;
using System.Globalization;

namespace IXVAVIO
{
    // Watches the camera temperature read by the temperature poll timer : gives a warning when the temperature rises to the
    // warning or stop limit (or the camera's factory limit is exceeded), and asks to keep the camera stopped from the stop
    // limit until the temperature is below the warning limit again.
    public class CameraTemperatureMonitor
    {
        public static readonly string kTextCelsius = " °C";

        private enum Level : int { kNormal = 0, kWarning, kStop }

        private CameraTemperatureLimitSettings _limits;
        private UiMessages _messages;
        private double _currentTempCelsius;
        private Level _lastLevel;
        private bool _bStopCamera;
        private bool _bFactoryLimitExceeded;

        public CameraTemperatureMonitor(CameraTemperatureLimitSettings limits, UiMessages messages)
        {
            _limits = limits;
            _messages = messages;
            // CAMERA_TEMP_UNKNOWN means no reading yet. updateTemperature returns early on it
            // without touching the level, stop or factory state.
            _currentTempCelsius = AbstractCameraControll.CAMERA_TEMP_UNKNOWN;
            _lastLevel = Level.kNormal;
            _bStopCamera = false;
            _bFactoryLimitExceeded = false;
        }

        public bool isGuardEnabled()
        {
            return _limits.isGuardEnabled();
        }

        public bool shouldStopCamera()
        {
            return _bStopCamera;
        }

        public double getCurrentTemperatureCelsius()
        {
            return _currentTempCelsius;
        }

        // Takes a new temperature reading; returns the warning to show and log, or null.
        public TemperatureWarning updateTemperature(double tempCelsius, bool bFactoryLimitExceeded)
        {
            // Stored before the unknown check, so the shown temperature can be unknown while the
            // level, stop flag and factory flag keep their last values.
            _currentTempCelsius = tempCelsius;
            if (tempCelsius == AbstractCameraControll.CAMERA_TEMP_UNKNOWN)
            {
                return null;
            }
            Level level = Level.kNormal;
            if (_limits.isGuardEnabled())
            {
                // The stop limit is tested first, so a reading above both limits gives kStop.
                if (tempCelsius >= _limits.getStopLimitCelsius()) level = Level.kStop;
                else if (tempCelsius >= _limits.getWarningLimitCelsius()) level = Level.kWarning;
            }
            // Hysteresis: once stopped, the camera stays stopped while readings stay at or above
            // the warning limit. With limits 60/70, readings 71, 65, 59 give stop, stop, run. With
            // the guard off the level is always kNormal, which clears the flag.
            _bStopCamera = (level == Level.kStop) || (_bStopCamera && level == Level.kWarning);

            TemperatureWarning warning = null;
            // Warns only when the level rises, so a steady high reading warns once. A level rise
            // takes priority over a factory limit warning in the same reading.
            if (level > _lastLevel)
            {
                warning = (level == Level.kStop)
                    ? new TemperatureWarning(TemperatureWarning.Kind.kStopLimit, _limits.getStopLimitCelsius(), _messages)
                    : new TemperatureWarning(TemperatureWarning.Kind.kWarningLimit, _limits.getWarningLimitCelsius(), _messages);
            }
            else if (bFactoryLimitExceeded && !_bFactoryLimitExceeded)
            {
                // Edge triggered: only when the factory flag turns from false to true.
                warning = new TemperatureWarning(TemperatureWarning.Kind.kFactoryLimit, tempCelsius, _messages);
            }
            _lastLevel = level;
            _bFactoryLimitExceeded = bFactoryLimitExceeded;
            return warning;
        }

        public string getFormattedCurrentTemperatureString()
        {
            return _currentTempCelsius.ToString("0.0", CultureInfo.InvariantCulture) + kTextCelsius;
        }

        // Line for the diagnostics log, e.g. "Camera temperature warning: VCXU-15M 71.0 °C (limits 60 °C / 70 °C)".
        public string getFormattedLogWarningByTemperature(string cameraName, double tempCelsius)
        {
            return "Camera temperature warning: " + cameraName + " " + tempCelsius.ToString("0.0", CultureInfo.InvariantCulture) + kTextCelsius
                + " (limits " + _limits.getWarningLimitCelsius().ToString("0", CultureInfo.InvariantCulture) + kTextCelsius
                + " / " + _limits.getStopLimitCelsius().ToString("0", CultureInfo.InvariantCulture) + kTextCelsius + ")";
        }
    }
}
