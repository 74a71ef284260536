namespace IXVAVIO
{
    // Camera temperature guard : warn at the warning limit, stop the camera at the stop limit (degrees Celsius).
    public class CameraTemperatureLimitSettings
    {
        private bool _bGuardEnabled;
        private double _warningLimitCelsius;
        private double _stopLimitCelsius;

        /// <summary>
        /// Nothing checks that the warning limit is below the stop limit. The monitor tests the
        /// stop limit first, so a stop limit at or below the warning limit means the warning level
        /// is never reached.
        /// </summary>
        public CameraTemperatureLimitSettings(bool bGuardEnabled, double warningLimitCelsius, double stopLimitCelsius)
        {
            _bGuardEnabled = bGuardEnabled;
            _warningLimitCelsius = warningLimitCelsius;
            _stopLimitCelsius = stopLimitCelsius;
        }

        public bool isGuardEnabled()
        {
            return _bGuardEnabled;
        }

        public double getWarningLimitCelsius()
        {
            return _warningLimitCelsius;
        }

        public double getStopLimitCelsius()
        {
            return _stopLimitCelsius;
        }
    }
}
