/*
 * Stores calibration state for relating pixels to a measurement unit: per-axis pixel-to-unit
 * ratios, reference measurements in units and pixels for each axis, a grid spacing, label
 * precisions, password fields and record strings such as who calibrated and for which project. The
 * constructor fills every field with a default (unit "mm", ratios 1.0, grid spacing 10.0, "NA" for
 * the record strings), so a fresh object can be handed out before any calibration has been run.
 * Getters and setters pass values through unchanged, without range checks. mergeSettingsFrom
 * copies calibration values from another instance while this object keeps its own password fields.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class CalibrationSettings
    {

	    /// <summary>
	    /// Measurement is the mode the constructor selects; mergeSettingsFrom copies the mode along
	    /// with the numeric values.
	    /// </summary>
	    public enum Mode {Measurement, Conversion };

        // (4.13.0.0-V) Since all calibration settings get dropped from the 
        // IXVAVIO capture executable when settings are updated, returning
        // no record to the calibration module prompting an internal default
        // value error on that end asking for a run-time calibration, we
        // now revert to suplying unit calibraion default values. Value unit of
        // measurement updates: (Default unit of measurement '(?)' changed to 'mm')

        private static string kDefaultDataNotAvailable = "NA";

        /// <summary>
        /// The constructor sets the password-required flag to true with both passwords empty, so
        /// isEmptyPasswords reports true on a fresh object.
        /// </summary>
        private bool _passwordRequired;
        private string _masterPassword;
        private string _currentPassword;
        private string _unit;
        private bool _inputDataRequired;
        /// <summary>
        /// Both axis ratios are doubles with no guard against zero or negative values; the
        /// constructor starts them at 1.0.
        /// </summary>
        private double _horizontalPixelEqualsUnits;
        private double _verticalPixelEqualsUnits;
        private double _gridSpacingInUnits;
        /// <summary>
        /// The four reference measurements, one unit value and one pixel value per axis, all start
        /// at 1.0, and their setters accept any double, zero included.
        /// </summary>
        private double _measureHorizontalUnits;
        private double _measureHorizontalPixels;
        private double _measureVerticalUnits;
        private double _measureVerticalPixels;
        /// <summary>
        /// Date and time are kept as strings rather than DateTime, so any text is accepted; both
        /// start as "NA" until set.
        /// </summary>
        private string _lastCalibrationDate;
        private string _lastCalibrationTime;
        private string _calibratedBy;
        private string _project;
        /// <summary>
        /// The log file name and path both start as empty strings rather than null.
        /// </summary>
        private string _logFilename;
        private string _logFilesPath;
        private Mode _mode;
        /// <summary>
        /// Both precision counts start at 0, and their int setters accept any value, negative
        /// numbers included.
        /// </summary>
        private int _labelsDecimalPrecision;
        private int _linesLabelDecimalPrecision;
        

        /// <summary>
        /// Every string field gets a non-null value here, so getters return non-null strings until
        /// a setter stores null.
        /// </summary>
        public CalibrationSettings()
        {
            _passwordRequired = true;
            _masterPassword = "";
            _currentPassword = "";
            _unit = "mm";
            _inputDataRequired = true;
            _horizontalPixelEqualsUnits = 1.0;
            _verticalPixelEqualsUnits = 1.0;
            _gridSpacingInUnits = 10.0;
            _measureHorizontalUnits = 1.0;
            _measureHorizontalPixels = 1.0;
            _measureVerticalUnits = 1.0;
            _measureVerticalPixels = 1.0;

            _lastCalibrationDate = kDefaultDataNotAvailable;
            _lastCalibrationTime = kDefaultDataNotAvailable;
            _calibratedBy = kDefaultDataNotAvailable;
            _project = kDefaultDataNotAvailable;

            // One empty string is assigned to both log fields; strings are immutable, so later
            // setting one field leaves the other unchanged.
            string noFile = "";
            _logFilename = noFile;
            _logFilesPath = noFile;

            _mode = Mode.Measurement;

            _labelsDecimalPrecision = 0;
            _linesLabelDecimalPrecision = 0;
        }

        //
        // (4.13.0.0-V) Because we must interact throug .NET for C#
        // application interacting with the C++ front-end, code code
        // that must access object copies *must* be a member function.
        //


        //
        // Settings functions methods:
        //      g e t t e r s
        //

        [return: MarshalAs(UnmanagedType.U1)]
        public bool getPasswordRequired()
        {
            return _passwordRequired;
        }

        public string getMasterPassword()
        {
            return _masterPassword;
        }

        public string getCurrentPassword()
        {
            return _currentPassword;
        }

        public string getUnit()
        {
            return _unit;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool getInputDataRequired()
        {
            return _inputDataRequired;
        }

        public double getHorizontalPixelEqualsUnits()
        {
            return _horizontalPixelEqualsUnits;
        }

        public double getVerticalPixelEqualsUnits()
        {
            return _verticalPixelEqualsUnits;
        }

        public double getGridSpacingInUnits()
        {
            return _gridSpacingInUnits;
        }

        public double getMeasureHorizontalUnits()
        {
            return _measureHorizontalUnits;
        }

        public double getMeasureHorizontalPixels()
        {
            return _measureHorizontalPixels;
        }

        public double getMeasureVerticalUnits()
        {
            return _measureVerticalUnits;
        }

        public double getMeasureVerticalPixels()
        {
            return _measureVerticalPixels;
        }

        public string getLastCalibrationDate()
        {
            return _lastCalibrationDate;
        }

        public string getLastCalibrationTime()
        {
            return _lastCalibrationTime;
        }

        public string getCalibratedBy()
        {
            return _calibratedBy;
        }

        public string getProject()
        {
            return _project;
        }

        public string getLogFilename()
        {
            return _logFilename;
        }

        public string getLogFilesPath()
        {
            return _logFilesPath;
        }

        public CalibrationSettings.Mode getMode()
        {
            return _mode;
        }

        public int getLabelsDecimalPrecision()
        {
            return _labelsDecimalPrecision;
        }

        public int getLinesLabelDecimalPrecision()
        {
            return _linesLabelDecimalPrecision;
        }




        //
        // Settings functions methods:
        //      s e t t e r s
        //

        public void setPasswordRequired([MarshalAs(UnmanagedType.U1)] bool value)
        {
            _passwordRequired = value;
        }

        public void setMasterPassword(string value)
        {
            _masterPassword = value;
        }

        public void setCurrentPassword(string value)
        {
            _currentPassword = value;
        }

        public void setUnit(string value)
        {
            _unit = value;
        }

        public void setInputDataRequired([MarshalAs(UnmanagedType.U1)] bool value)
        {
            _inputDataRequired = value;
        }

        public void setHorizontalPixelEqualsUnits(double value)
        {
            _horizontalPixelEqualsUnits = value;
        }

        public void setVerticalPixelEqualsUnits(double value)
        {
            _verticalPixelEqualsUnits = value;
        }

        public void setMeasureHorizontalUnits(double value)
        {
            _measureHorizontalUnits = value;
        }

        public void setMeasureHorizontalPixels(double value)
        {
            _measureHorizontalPixels = value;
        }

        public void setMeasureVerticalUnits(double value)
        {
            _measureVerticalUnits = value;
        }

        public void setMeasureVerticalPixels(double value)
        {
            _measureVerticalPixels = value;
        }

        public void setGridSpacingInUnits(double value)
        {
            _gridSpacingInUnits = value;
        }

        public void setLastCalibrationDate(string value)
        {
            _lastCalibrationDate = value;
        }

        public void setLastCalibrationTime(string value)
        {
            _lastCalibrationTime = value;
        }

        public void setCalibratedBy(string value)
        {
            _calibratedBy = value;
        }

        public void setProject(string value)
        {
            _project = value;
        }

        public void setLogFilename(string value)
        {
            _logFilename = value;
        }

        public void setLogFilesPath(string value)
        {
            _logFilesPath = value;
        }


        public void setMode(Mode mode)
        {
            _mode = mode;
        }


        public void setLabelsDecimalPrecision(int numOfDecimals)
        {
            _labelsDecimalPrecision = numOfDecimals;
        }

        public void setLinesLabelDecimalPrecision(int numOfDecimals)
        {
            _linesLabelDecimalPrecision = numOfDecimals;
        }



        //
        // Some more meaningful method interface functions:
        //

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isEmptyPasswords()
        {
            // Null and zero length both count as empty, and the result is true only when both
            // passwords are empty; for example, master "" with current "abc" gives false.
            if ((_masterPassword == null || _masterPassword.Length == 0) &&
                (_currentPassword == null || _currentPassword.Length == 0) )
                return true;

            return false; 
        }


        // Use explicit update. Handles dealing with chars/strings:
        public CalibrationSettings mergeSettingsFrom(CalibrationSettings other)
        {
            // The three password fields (_passwordRequired, _masterPassword, _currentPassword) are
            // not copied, so the receiver keeps its own. Each of the seven string fields turns a
            // null source into string.Empty rather than null, so none of them is null after a
            // merge.
            _unit = other._unit != null ? string.Copy(other._unit) : string.Empty;
            _inputDataRequired = other._inputDataRequired;
            _horizontalPixelEqualsUnits = other._horizontalPixelEqualsUnits;
            _verticalPixelEqualsUnits = other._verticalPixelEqualsUnits;
            _gridSpacingInUnits = other._gridSpacingInUnits;
            _measureHorizontalUnits = other._measureHorizontalUnits;
            _measureHorizontalPixels = other._measureHorizontalPixels;
            _measureVerticalUnits = other._measureVerticalUnits;
            _measureVerticalPixels = other._measureVerticalPixels;
            _lastCalibrationDate = other._lastCalibrationDate != null ? string.Copy(other._lastCalibrationDate) : string.Empty;
            _lastCalibrationTime = other._lastCalibrationTime != null ? string.Copy(other._lastCalibrationTime): string.Empty;
            _calibratedBy =        other._calibratedBy        != null ? string.Copy(other._calibratedBy)       : string.Empty;
            _project =             other._project             != null ? string.Copy(other._project)            : string.Empty;
            _logFilename =         other._logFilename         != null ? string.Copy(other._logFilename)        : string.Empty;
            _logFilesPath =        other._logFilesPath        != null ? string.Copy(other._logFilesPath)       : string.Empty;
            // The enum and numeric fields are value types, so plain assignment gives this object
            // its own values.
            _mode = other._mode;
            _labelsDecimalPrecision = other._labelsDecimalPrecision;
            _linesLabelDecimalPrecision = other._linesLabelDecimalPrecision;

            // Returning this lets a caller chain the merge, for example
            // target.mergeSettingsFrom(source).getUnit().
            return this;
        }


        private string copyString(string txt)
        {
           // Applies the same null-to-empty rule that mergeSettingsFrom spells out inline: "cm"
           // yields a copy of "cm", and null yields "".
           return txt != null ? string.Copy(txt) : string.Empty; 
        }


    }   
}
