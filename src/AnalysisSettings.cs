/*
 * Holds one module's analysis configuration behind plain get and set methods: a name, a log file
 * name, upper and lower alarm limits stored as decimal, and on/off switches for alarms and for
 * log-file writing. Boolean parameters and return values carry MarshalAs U1, so unmanaged callers
 * exchange them as one-byte values. clone builds a fresh default object and fills it through
 * updateFrom, which copies every field, so both paths share one copy routine.
 */
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class AnalysisSettings
    {
        /// <summary>
        /// Public static and not readonly, so any code can change this default at run time; nothing
        /// in this class assigns it to _logFilename.
        /// </summary>
        public static string DEFAULT_LOG_FILENAME = "analysis_data_log.txt";

        private string _moduleName;
        private string _logFilename;
        /// <summary>
        /// The limits are stored exactly as given; setAlarmMax and setAlarmMin do not check that
        /// the maximum is at least the minimum.
        /// </summary>
        private decimal _maxAlarmLimit;
        private decimal _minAlarmLimit;
        private bool _alarmsEnabled;
        private bool _logFileEnabled;

        public void setModuleName(string name)
        {
            _moduleName = name;
        }

        public void setLogFilename(string filename)
        {
            _logFilename = filename;
        }

        public void setAlarmMax(decimal value)
        {
            _maxAlarmLimit = value;
        }

        public void setAlarmMin(decimal value)
        {

            _minAlarmLimit = value;
        }

        public void setAlarmUsage([MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            _alarmsEnabled = bEnabled;
        }

        public void setLogFileUsage([MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            _logFileEnabled = bEnabled;
        }


        public string getModuleName()
        {
            return _moduleName;
        }

        public string getLogFilename()
        {
            return _logFilename;
        }

        public decimal getAlarmMax()
        {
            return _maxAlarmLimit;
        }

        public decimal getAlarmMin()
        {
            return _minAlarmLimit;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool getAlarmUsage()
        {
            return _alarmsEnabled;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool getLogFileUsage()
        {
            return _logFileEnabled;
        }

        // Use explicit update. Handles dealing with chars/strings:
        public AnalysisSettings updateFrom(AnalysisSettings other)
        {
            // A null source string stays null through the ?. operator instead of throwing; the
            // cast is needed because Clone returns object.
            _moduleName = (string) other._moduleName?.Clone();
            _logFilename = (string) other._logFilename?.Clone();
            _maxAlarmLimit = other._maxAlarmLimit;
            _minAlarmLimit = other._minAlarmLimit;
            _alarmsEnabled = other._alarmsEnabled;
            _logFileEnabled = other._logFileEnabled;
            return this;
        }

        // Create clone object via explicity updates:
        public AnalysisSettings clone()
        {
            AnalysisSettings newSettings = new AnalysisSettings();
            newSettings.updateFrom(this);
            return newSettings;
        }
    }
}
