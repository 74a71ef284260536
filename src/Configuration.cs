namespace IXVAVIO
{
    // Holds the settings of the running program instance
    public class Configuration
    {
        private static AppConfig _mainConfig = null;
        private static object _lock = new object();

        // Creates the settings of the program instance on the first call
        public static AppConfig getMainConfiguration(int progInstanceId)
        {
            lock (_lock)
            {
                // Only the first call creates the settings; later calls ignore progInstanceId.
                if (_mainConfig == null)
                {
                    _mainConfig = new AppConfig(progInstanceId);
                }
                return _mainConfig;
            }
        }

        /// <summary>
        /// Returns null until the overload taking an instance id has run, and reads without the
        /// lock.
        /// </summary>
        public static AppConfig getMainConfiguration()
        {
            return _mainConfig;
        }
    }
}
