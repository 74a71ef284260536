/*
 * Keeps one program instance's settings in a plain text file and offers typed read and write
 * helpers over it, which the partial area files build on. Every read rescans the file and every
 * write rewrites it whole, both under _fileLock. Nothing is cached except the video recording
 * settings held in _videoRecSettings, so a value written by one caller is seen by the next read.
 * Lookups take the first line whose text starts with KEY=. Writes replace that line or append one
 * and keep all other lines, comments included, in their order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace IXVAVIO
{
    // The settings store of one program instance: a text file of KEY=value lines in the instance's data folder.
    // Booleans are "true"/"false", numbers use the default number locale (invariant), settings objects are
    // stored one key per field. The load/save members of each settings area that has its own classes stand in
    // a partial file beside this one, named AppConfig.<Area>.cs.
    public partial class AppConfig
    {
        /// <summary>
        /// ReadConfigFile uses this to decide whether a missing file is created empty or reported
        /// as null.
        /// </summary>
        public enum ConfigFileCreatePolicy
        {
            kDoNotCreateEmptyConfig,
            kCreateEmptyConfig
        }

        // Feature switches, set by the installation
        public static readonly string TOOLS_CTRL_ALLOW_TOOLBAR = "TOOLS_CTRL_ALLOW_TOOLBAR";
        public static readonly string TOOLS_CTRL_ALLOW_STATUSBAR = "TOOLS_CTRL_ALLOW_STATUSBAR";
        public static readonly string TOOLS_CTRL_ALLOW_ZOOM = "TOOLS_CTRL_ALLOW_ZOOM";
        public static readonly string TOOLS_CTRL_ALLOW_PREVIEW_FPS = "TOOLS_CTRL_ALLOW_PREVIEW_FPS";
        public static readonly string TOOLS_CTRL_ALLOW_VIDEO_REC = "TOOLS_CTRL_ALLOW_VIDEO_REC";
        public static readonly string TOOLS_CTRL_ALLOW_VIDEO_SOURCES = "TOOLS_CTRL_ALLOW_VIDEO_SOURCES";
        public static readonly string TOOLS_CTRL_ALLOW_WEB_CAMERA = "TOOLS_CTRL_ALLOW_WEB_CAMERA";
        public static readonly string TOOLS_CTRL_ALLOW_GAIN_IN_TOOLBAR = "TOOLS_CTRL_ALLOW_GAIN_IN_TOOLBAR";
        public static readonly string TOOLS_CTRL_ALLOW_XY_GRID_LINES = "TOOLS_CTRL_ALLOW_XY_GRID_LINES";
        public static readonly string TOOLS_CTRL_ALLOW_CALIBRATION = "TOOLS_CTRL_ALLOW_CALIBRATION";
        public static readonly string TOOLS_CTRL_ALLOW_START_STOP_BUTTON = "TOOLS_CTRL_ALLOW_START_STOP_BUTTON";
        public static readonly string TOOLS_CTRL_ALLOW_CAMERA_TEMP_ON_STATUS_BAR = "TOOLS_CTRL_ALLOW_CAMERA_TEMP_ON_STATUS_BAR";
        public static readonly string TOOLS_CTRL_ALLOW_CAM_RECONNECT = "TOOLS_CTRL_ALLOW_CAM_RECONNECT";
        public static readonly string TOOLS_CTRL_ALLOW_OLD_FILES_DELETE = "TOOLS_CTRL_ALLOW_OLD_FILES_DELETE";
        public static readonly string TOOLS_CTRL_ALLOW_WEBM_VIDEO = "TOOLS_CTRL_ALLOW_WEBM_VIDEO";
        public static readonly string TOOLS_CTRL_ALLOW_RAM_RING_BUFFER_OPTION = "TOOLS_CTRL_ALLOW_RAM_RING_BUFFER_OPTION";
        public static readonly string TOOLS_CTRL_ALLOW_RAM_PRE_POST_BUFFER_OPTION = "TOOLS_CTRL_ALLOW_RAM_PRE_POST_BUFFER_OPTION";
        public static readonly string TOOLS_CTRL_ALLOW_SNAPSHOT = "TOOLS_CTRL_ALLOW_SNAPSHOT";
        public static readonly string TOOLS_CTRL_ALLOW_CLOUD_UPLOAD = "TOOLS_CTRL_ALLOW_CLOUD_UPLOAD";
        public static readonly string AVI_EXPORT_REMOVE_VIDEO_PAUSES = "AVI_EXPORT_REMOVE_VIDEO_PAUSES";

        // View menu state
        public static readonly string MENU_ITEM_VIEW_SHOW_CAMERA_FPS = "MENU_ITEM_VIEW_SHOW_CAMERA_FPS";
        public static readonly string MENU_ITEM_VIEW_SHOW_PREVIEW_FPS = "MENU_ITEM_VIEW_SHOW_PREVIEW_FPS";
        public static readonly string MENU_ITEM_VIEW_SHOW_STATUSBAR = "MENU_ITEM_VIEW_SHOW_STATUSBAR";
        public static readonly string MENU_ITEM_VIEW_SHOW_TOOLBAR = "MENU_ITEM_VIEW_SHOW_TOOLBAR";
        public static readonly string MENU_ITEM_VIEW_SHOW_ZOOM_TOOL = "MENU_ITEM_VIEW_SHOW_ZOOM_TOOL";
        public static readonly string MENU_ITEM_VIEW_SHOW_PREVIEW_FPS_BUTTON = "MENU_ITEM_VIEW_SHOW_PREVIEW_FPS_BUTTON";
        public static readonly string MENU_ITEM_VIEW_RECORD_CONTROLS = "MENU_ITEM_VIEW_RECORD_CONTROLS";
        public static readonly string MENU_ITEM_VIEW_ANALYSIS_TOOLS = "MENU_ITEM_VIEW_ANALYSIS_TOOLS";
        public static readonly string MENU_ITEM_VIEW_VIDEO_SOURCES = "MENU_ITEM_VIEW_VIDEO_SOURCES";
        public static readonly string MENU_ITEM_VIEW_SHOW_UNIT_GRID = "MENU_ITEM_VIEW_SHOW_UNIT_GRID";
        public static readonly string MENU_ITEM_VIEW_SHOW_CAMERA_FPS_TUNE = "MENU_ITEM_VIEW_SHOW_CAMERA_FPS_TUNE";
        public static readonly string MENU_ITEM_VIEW_SHOW_MAX_ROI = "MENU_ITEM_VIEW_SHOW_MAX_ROI";
        public static readonly string MENU_ITEM_VIEW_SHOW_LARGE_BUTTONS = "MENU_ITEM_VIEW_SHOW_LARGE_BUTTONS";
        public static readonly string MENU_ITEM_VIEW_SHOW_VERTICAL_BUTTONS = "MENU_ITEM_VIEW_SHOW_VERTICAL_BUTTONS";
        public static readonly string MENU_ITEM_VIEW_SHOW_WEB_CAMERA = "MENU_ITEM_VIEW_SHOW_WEB_CAMERA";
        public static readonly string MENU_ITEM_VIEW_SHOW_ZOOM_UI_IN_FULLSCREEN = "MENU_ITEM_VIEW_SHOW_ZOOM_UI_IN_FULLSCREEN";
        public static readonly string MENU_ITEM_VIEW_AUTOFIT_FULLSCREEN = "MENU_ITEM_VIEW_AUTOFIT_FULLSCREEN";
        public static readonly string MENU_ITEM_VIEW_ROTATE_90_DEG = "MENU_ITEM_VIEW_ROTATE_90_DEG";
        public static readonly string CAM_SHOW_SYNC_DELAY_CONTROLS_UI = "CAM_SHOW_SYNC_DELAY_CONTROLS_UI";
        public static readonly string CAM_RECONNECT_UI_CHECKBOX_VALUE = "CAM_RECONNECT_UI_CHECKBOX_VALUE";
        public static readonly string CAM_LOOK_UP_TABLE_ENABLED = "CAM_LOOK_UP_TABLE_ENABLED";
        public static readonly string CALIBRATION_DONE_AT_LEAST_ONCE = "CALIBRATION_DONE_AT_LEAST_ONCE";

        // Values
        public static readonly string LANGUAGE_CODE = "LANGUAGE_CODE";
        public static readonly string CAPTURE_SOFTWARE_VERSION = "CAPTURE_SOFTWARE_VERSION";
        public static readonly string CAPTURE_SOFTWARE_VERSION_OLD = "CAPTURE_SOFTWARE_VERSION_OLD";
        public static readonly string VIDEO_REC_USER_TAG = "VIDEO_REC_USER_TAG";
        public static readonly string USER_MANUAL_PATH = "USER_MANUAL_PATH";
        public static readonly string DISC_SOURCE_LAST_FOLDER = "DISC_SOURCE_LAST_FOLDER";
        public static readonly string IMAGE_PANEL_GRID_LINE_ = "IMAGE_PANEL_GRID_LINE_";
        /// <summary>
        /// getRegistrationData reads these six keys in this order, so their values form part of the
        /// data a registration code signs.
        /// </summary>
        public static readonly string REGISTER_FIRSTNAME = "REGISTER_FIRSTNAME";
        public static readonly string REGISTER_LASTNAME = "REGISTER_LASTNAME";
        public static readonly string REGISTER_EMAIL = "REGISTER_EMAIL";
        public static readonly string REGISTER_PHONE = "REGISTER_PHONE";
        public static readonly string REGISTER_COMPANY = "REGISTER_COMPANY";
        public static readonly string REGISTER_INFO = "REGISTER_INFO";

        /// <summary>
        /// This is the name of the main configuration file inside the instance data folder.
        /// </summary>
        private static readonly string kConfigFileName = "Capture-H.cfg";
        private static readonly string kDataFolderName = "Data";
        private static readonly string kTrue = "true";
        private static readonly string kFalse = "false";

        /// <summary>
        /// Selects the data folder Data/Instance&lt;id&gt;, so instances with different ids keep
        /// separate settings.
        /// </summary>
        private int _progInstanceId;
        /// <summary>
        /// Guards each read and each read-modify-write of a settings file, so two writes through
        /// this object cannot interleave and lose a key.
        /// </summary>
        private object _fileLock;
        /// <summary>
        /// This is filled by loadVideoRecSettings or setVideoRecSettings and stays null until one
        /// of them runs; getVideoRecSettings triggers the load when needed.
        /// </summary>
        private VideoRecSettings _videoRecSettings;

        public AppConfig(int progInstanceId)
        {
            _progInstanceId = progInstanceId;
            _fileLock = new object();
            _videoRecSettings = null;
        }

        public int getProgInstanceId()
        {
            return _progInstanceId;
        }

        //
        // Files and folders
        //

        // Folder of the program's executable, without a trailing separator
        public static string getExeDirectory()
        {
            // Built from the assembly's location, so the data folder follows the executable rather
            // than the working directory.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        // Data folder of this program instance, created if missing; ends with a separator
        public string getProcInstanceDataFilesDirectory()
        {
            string dir = Path.Combine(getExeDirectory(), kDataFolderName, "Instance" + _progInstanceId);
            // CreateDirectory also creates Data when missing and does nothing when the folder
            // exists. It runs on each call, so on each read or write of the main configuration.
            Directory.CreateDirectory(dir);
            // For example, id 2 gives <exe folder>/Data/Instance2/, to which GetConfigFilePath
            // appends the file name directly.
            return dir + Path.DirectorySeparatorChar;
        }

        public string GetConfigFilePath()
        {
            return getProcInstanceDataFilesDirectory() + kConfigFileName;
        }

        // Whole contents of a configuration file, or null when it is missing and may not be created
        public string ReadConfigFile(string filePath, bool bLocked, ConfigFileCreatePolicy policy)
        {
            // With bLocked false the lock is taken on a new object, so it excludes no other
            // caller.
            lock (bLocked ? _fileLock : new object())   // under the settings lock when bLocked
            {
                if (!File.Exists(filePath))
                {
                    if (policy != ConfigFileCreatePolicy.kCreateEmptyConfig)
                    {
                        return null;
                    }
                    // A created file is empty, so the read below returns an empty string rather
                    // than null.
                    File.WriteAllText(filePath, "");
                }
                return File.ReadAllText(filePath, Encoding.UTF8);
            }
        }

        // Valid contents have at least one setting and nothing but KEY=value lines, blank lines and # comments
        public bool isValidConfigFileContents(string contents)
        {
            // Null, empty or whitespace-only contents are invalid.
            if (string.IsNullOrWhiteSpace(contents))
            {
                return false;
            }
            bool bAnySetting = false;
            foreach (string line in contents.Split('\n'))
            {
                // Trim removes the '\r' left by splitting Windows line ends on '\n' alone, as well
                // as any indentation.
                string entry = line.Trim();
                if (entry.Length == 0 || entry.StartsWith("#"))
                {
                    continue;
                }
                // A line with no '=' or an empty key makes the whole contents invalid, for example
                // "GAIN" or "=5".
                if (entry.IndexOf('=') <= 0)
                {
                    return false;
                }
                bAnySetting = true;
            }
            // Contents made only of comments and blank lines are invalid.
            return bAnySetting;
        }

        //
        // Settings
        //

        // Value of a key, or null if it is not set. fileName null means the main configuration file;
        // a missing file reads as empty when bCreateIfMissing is set, else it throws.
        public string ReadSetting(string key, string fileName, bool bCreateIfMissing)
        {
            lock (_fileLock)
            {
                // Matching is on the key plus '=', so GAIN does not match a GAIN_MAX line. The
                // match is ordinal, so case must agree and a line with leading spaces never
                // matches.
                string prefix = key + "=";
                foreach (string line in readLines(fileName, bCreateIfMissing))
                {
                    // The first matching line wins; later lines with the same key are never read.
                    if (line.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        // A line "KEY=" returns an empty string, not null, and spaces after '='
                        // are kept.
                        return line.Substring(prefix.Length);
                    }
                }
                return null;
            }
        }

        // Sets a key, replacing its line or adding one. A missing file is created when bCreateIfMissing is set.
        public void WriteSetting(string key, string value, string fileName, bool bCreateIfMissing)
        {
            // This is the single-key form of writeSettings. Each call rereads and rewrites the
            // whole file.
            Dictionary<string, string> values = new Dictionary<string, string>();
            values[key] = value;
            writeSettings(values, fileName, bCreateIfMissing);
        }

        private void writeSettings(Dictionary<string, string> values, string fileName, bool bCreateIfMissing)
        {
            lock (_fileLock)
            {
                List<string> lines = readLines(fileName, bCreateIfMissing);
                foreach (KeyValuePair<string, string> entry in values)
                {
                    string prefix = entry.Key + "=";
                    // '\r' is dropped and '\n' becomes a space, so a value cannot start a new
                    // line. A null value is written empty and later reads back as "" rather than
                    // null.
                    string newLine = prefix + (entry.Value ?? "").Replace("\r", "").Replace("\n", " ");
                    // Only the first line with the key is replaced, matching ReadSetting; any
                    // later duplicates stay.
                    int idx = lines.FindIndex(l => l.StartsWith(prefix, StringComparison.Ordinal));
                    if (idx >= 0)
                    {
                        lines[idx] = newLine;
                    }
                    else
                    {
                        lines.Add(newLine);
                    }
                }
                // Writes UTF-8 without a byte-order mark. A null fileName targets the main
                // configuration, which is created here if it was missing.
                File.WriteAllLines(fileName ?? GetConfigFilePath(), lines.ToArray(), new UTF8Encoding(false));
            }
        }

        public string GetSetting(string key)
        {
            // Reads the main configuration; a missing file reads as no value.
            return ReadSetting(key, null, true);
        }

        // A missing or unreadable value gives the default
        public bool isEnabled(string key, bool bDefault)
        {
            bool bValue;
            string value = ReadSetting(key, null, true);
            // The value is trimmed and bool.TryParse ignores case, so " True " reads as true. Any
            // other text gives bDefault.
            if (value != null && bool.TryParse(value.Trim(), out bValue))
            {
                return bValue;
            }
            return bDefault;
        }

        // All settings of a file
        private Dictionary<string, string> readSettings(string fileName, bool bCreateIfMissing)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            lock (_fileLock)
            {
                foreach (string line in readLines(fileName, bCreateIfMissing))
                {
                    int idx = line.IndexOf('=');
                    // The first occurrence of a key is kept, as in ReadSetting. Lines without '='
                    // or with an empty key are ignored.
                    if (idx > 0 && !values.ContainsKey(line.Substring(0, idx)))
                    {
                        // The value is everything after the first '=', so "A=b=c" gives key A with
                        // value "b=c".
                        values.Add(line.Substring(0, idx), line.Substring(idx + 1));
                    }
                }
            }
            return values;
        }

        private List<string> readLines(string fileName, bool bCreateIfMissing)
        {
            string path = fileName ?? GetConfigFilePath();
            // Only a missing file with bCreateIfMissing reads as empty, and nothing is created
            // here. Without the flag, File.ReadAllLines throws FileNotFoundException.
            if (!File.Exists(path) && bCreateIfMissing)
            {
                return new List<string>();
            }
            return new List<string>(File.ReadAllLines(path, Encoding.UTF8));
        }

        private void writeBool(string key, bool bValue)
        {
            // Written as lowercase true/false, which isEnabled reads back.
            WriteSetting(key, bValue ? kTrue : kFalse, null, true);
        }

        private void writeNumber(string key, double value)
        {
            // Uses the round-trip "R" format with the invariant culture: 0.1 is written "0.1" and
            // 1e21 is written "1E+21", and readDouble parses both back exactly.
            WriteSetting(key, value.ToString("R", getDefaultNumberLocale()), null, true);
        }

        private string readString(string key, string defaultValue)
        {
            // A default is returned only for a missing key; an empty value returns "".
            return ReadSetting(key, null, true) ?? defaultValue;
        }

        private double readDouble(string key, double defaultValue)
        {
            double value;
            string text = ReadSetting(key, null, true);
            // NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding
            // spaces, but not thousands separators. So "1,000" falls back to the default.
            return (text != null && double.TryParse(text, getFloatParseStyles(), getDefaultNumberLocale(), out value)) ? value : defaultValue;
        }

        private int readInt(string key, int defaultValue)
        {
            int value;
            string text = ReadSetting(key, null, true);
            // NumberStyles.Integer rejects a fraction, so a value such as "2.5" gives the default,
            // while "10" written by writeNumber reads back as 10.
            return (text != null && int.TryParse(text, NumberStyles.Integer, getDefaultNumberLocale(), out value)) ? value : defaultValue;
        }

        //
        // Numbers
        //

        public CultureInfo getDefaultNumberLocale()
        {
            // The invariant culture keeps '.' as the decimal point whatever the user's regional
            // settings.
            return CultureInfo.InvariantCulture;
        }

        public static NumberStyles getFloatParseStyles()
        {
            return NumberStyles.Float;
        }

        public float strToFloat(string text)
        {
            // Throws FormatException on text that does not parse, unlike the read helpers, which
            // fall back to a default.
            return float.Parse(text, getFloatParseStyles(), getDefaultNumberLocale());
        }

        // Start-up self test: numbers written to the settings must read back the same
        public void numConversionUnitTest()
        {
            // -1234.5625 is exact in a float, so a mismatch can only come from formatting or
            // parsing.
            float value = -1234.5625f;
            if (strToFloat(value.ToString("R", getDefaultNumberLocale())) != value)
            {
                // A failure is only logged and start-up continues.
                Log.log("Error: number conversion of the settings fails for " + value);
            }
        }

        // Makes a camera model name usable in a key
        public static string encodeModelName(string model)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in model ?? "")
            {
                // Every character other than a letter or digit becomes '_', so "ABC-1 Mono" gives
                // "ABC_1_Mono" and "A-1" and "A 1" give the same key. A null model gives an empty
                // name.
                sb.Append(char.IsLetterOrDigit(c) ? c : '_');
            }
            return sb.ToString();
        }

        //
        // Single values
        //

        public double loadZoomFactor()                 { return readDouble("IMAGE_PANEL_ZOOM_FACTOR", 1.0); }
        public void saveZoomFactor(double zoom)        { writeNumber("IMAGE_PANEL_ZOOM_FACTOR", zoom); }
        /// <summary>
        /// The default preview rate is 15 when no value is saved or it does not parse.
        /// </summary>
        public double loadPreviewFps()                 { return readDouble("IMAGE_PANEL_PREVIEW_FPS", 15.0); }
        public void savePreviewFps(double fps)         { writeNumber("IMAGE_PANEL_PREVIEW_FPS", fps); }

        public RamRecordingMode getRamRecordingMode(RamRecordingMode defaultMode)
        {
            RamRecordingMode mode;
            // Enum.TryParse here takes a member name, matched case-sensitively, or numeric text.
            // Any other text gives defaultMode.
            return Enum.TryParse(readString("VIDEO_REC_RAM_RECORDING_MODE", ""), out mode) ? mode : defaultMode;
        }

        public void saveRamRecordingMode(RamRecordingMode mode)
        {
            WriteSetting("VIDEO_REC_RAM_RECORDING_MODE", mode.ToString(), null, true);
        }

        /// <summary>
        /// The default is 10 seconds when the key is absent or not an integer.
        /// </summary>
        public int getCameraReConnectPollingIntervalSeconds()          { return readInt("CAM_RECONNECT_POLLING_INTERVAL", 10); }
        public void saveCameraReConnectPollingIntervalSeconds(int sec) { writeNumber("CAM_RECONNECT_POLLING_INTERVAL", sec); }
        public void saveCameraReConnectUiBoxState(bool bChecked)       { writeBool(CAM_RECONNECT_UI_CHECKBOX_VALUE, bChecked); }
        public void saveCameraLookupTableEnabled(bool bEnabled)        { writeBool(CAM_LOOK_UP_TABLE_ENABLED, bEnabled); }
        public void saveShowUnitGrid(bool bShow)                       { writeBool(MENU_ITEM_VIEW_SHOW_UNIT_GRID, bShow); }
        public void saveRotate90Degrees(bool bRotate)                  { writeBool(MENU_ITEM_VIEW_ROTATE_90_DEG, bRotate); }
        public void saveShowCameraFpsTuneControls(bool bShow)          { writeBool(MENU_ITEM_VIEW_SHOW_CAMERA_FPS_TUNE, bShow); }
        public void saveShowCameraSyncDelayControlsUi(bool bShow)      { writeBool(CAM_SHOW_SYNC_DELAY_CONTROLS_UI, bShow); }
        public void saveShowMaxRoiButton(bool bShow)                   { writeBool(MENU_ITEM_VIEW_SHOW_MAX_ROI, bShow); }
        public void saveShowLargeButtons(bool bShow)                   { writeBool(MENU_ITEM_VIEW_SHOW_LARGE_BUTTONS, bShow); }
        public void saveShowVerticalButtons(bool bShow)                { writeBool(MENU_ITEM_VIEW_SHOW_VERTICAL_BUTTONS, bShow); }
        public void saveShowWebCameraButton(bool bShow)                { writeBool(MENU_ITEM_VIEW_SHOW_WEB_CAMERA, bShow); }
        public void saveShowZoomUiInFullScreen(bool bShow)             { writeBool(MENU_ITEM_VIEW_SHOW_ZOOM_UI_IN_FULLSCREEN, bShow); }
        public void saveAutofitImageInFullScreen(bool bAutofit)        { writeBool(MENU_ITEM_VIEW_AUTOFIT_FULLSCREEN, bAutofit); }
        public void saveVideoRecUserTag(string tag)                    { WriteSetting(VIDEO_REC_USER_TAG, tag, null, true); }
        public string loadCaptureSoftwareVersion()                     { return ReadSetting(CAPTURE_SOFTWARE_VERSION, null, true); }
        public string loadCaptureSoftwareVersionOld()                  { return ReadSetting(CAPTURE_SOFTWARE_VERSION_OLD, null, true); }
        public string getDiscSourceLastFolder()                        { return ReadSetting(DISC_SOURCE_LAST_FOLDER, null, true); }
        /// <summary>
        /// The snapshot button shows unless its switch is explicitly false. Cloud upload is off
        /// unless its switch is explicitly true.
        /// </summary>
        public bool isShowSnapshotButton()                             { return isEnabled(TOOLS_CTRL_ALLOW_SNAPSHOT, true); }
        public bool isCloudUploadEnabled()                             { return isEnabled(TOOLS_CTRL_ALLOW_CLOUD_UPLOAD, false); }

        /// <summary>
        /// Returns -1 when no camera index has been saved.
        /// </summary>
        public int GetLastCameraIndex()               { return readInt("CAM_LAST_INDEX", -1); }
        public string GetLastCameraSystem()           { return ReadSetting("CAM_LAST_SYSTEM", null, true); }
        public string GetLastCameraUniqueId()         { return ReadSetting("CAM_LAST_UNIQUE_ID", null, true); }
        public void SetLastCameraUniqueId(string uid) { WriteSetting("CAM_LAST_UNIQUE_ID", uid, null, true); }
        public void SetLastCameraSystem(string system) { WriteSetting("CAM_LAST_SYSTEM", system, null, true); }
        public void SetLastCameraIndex(int idx)       { writeNumber("CAM_LAST_INDEX", idx); }

        public void saveWindowPosAndSize(int x, int y, int width, int height, bool bMaximized)
        {
            // Saved as one value such as "10;20;800;600" (x, y, width, height) for
            // loadWindowPosAndSize to split.
            WriteSetting("MAIN_WINDOW_BOUNDS", string.Join(";", x, y, width, height), null, true);
            writeBool("MAIN_WINDOW_MAXIMIZED", bMaximized);
        }

        // The saved main window bounds, or an empty rectangle if none are saved
        public Rectangle loadWindowPosAndSize(ref bool bMaximized)
        {
            int[] v = new int[4];
            // A missing key gives "", which splits into one part and returns Rectangle.Empty.
            // bMaximized then keeps the value the caller passed.
            string[] values = readString("MAIN_WINDOW_BOUNDS", "").Split(';');
            if (values.Length != v.Length)
            {
                return Rectangle.Empty;
            }
            for (int i = 0; i < v.Length; i++)
            {
                // A single unparsable part rejects all four values.
                if (!int.TryParse(values[i], NumberStyles.Integer, getDefaultNumberLocale(), out v[i]))
                {
                    return Rectangle.Empty;
                }
            }
            // The maximized flag is read only when the bounds are valid.
            bMaximized = isEnabled("MAIN_WINDOW_MAXIMIZED", false);
            return new Rectangle(v[0], v[1], v[2], v[3]);
        }

        // The colour of the user interface theme, Color.Empty for the system colours
        public Color getUiBackgroundColor()
        {
            string name = ReadSetting("UI_BACKGROUND_COLOR", null, true);
            try
            {
                // ColorTranslator.FromHtml takes forms like "#RRGGBB" or a colour name. Text it
                // rejects ends in the catch and gives Color.Empty.
                return string.IsNullOrWhiteSpace(name) ? Color.Empty : ColorTranslator.FromHtml(name.Trim());
            }
            catch (Exception)
            {
                return Color.Empty;
            }
        }

        public IoLinesView loadIoLinesViewMode()
        {
            IoLinesView view;
            // The Laser view is used when the key is absent or not a member name.
            return Enum.TryParse(readString("CAM_IO_LINES_VIEW", ""), out view) ? view : IoLinesView.Laser;
        }

        //
        // Settings objects
        //

        public VideoRecSettings getVideoRecSettings()
        {
            // The first call loads from the file. Later calls return the same cached object,
            // including changes callers have made to it.
            if (_videoRecSettings == null)
            {
                loadVideoRecSettings();
            }
            return _videoRecSettings;
        }

        /// <summary>
        /// Reads the file again and replaces the cache on every call. Absent keys keep the defaults
        /// of a new VideoRecSettings.
        /// </summary>
        public VideoRecSettings loadVideoRecSettings()
        {
            VideoRecSettings s = new VideoRecSettings();
            s.setBasePath(readString("VIDEO_REC_BASE_PATH", s.getBasePath()));
            s.setMediaFormat(readString("VIDEO_REC_MEDIA_FORMAT", s.getMediaFormat()));
            s.setDirTag(readString(VIDEO_REC_USER_TAG, s.getDirTag()));
            s.setUserID(readString("VIDEO_REC_USER_ID", s.getUserID()));
            // Counts are read as double and cast to uint, so a saved "2.9" becomes 2.
            s.setMaxFrames((uint)readDouble("VIDEO_REC_MAX_FRAMES", s.getMaxFrames()));
            s.setFrameSkip((uint)readDouble("VIDEO_REC_FRAME_SKIP", s.getFrameSkip()));
            s.setNoDrawingWhileRecording(isEnabled("VIDEO_REC_NO_DRAWING", s.noDrawingWhileRecording()));
            s.setSaveGuideLinesWithImages(isEnabled("VIDEO_REC_SAVE_GUIDE_LINES", s.isSaveGuideLinesWithImages()));
            s.setXYGridAllowed(isEnabled("VIDEO_REC_XY_GRID_ALLOWED", s.isXYGridAllowed()));
            s.setSaveTimeStampsWithImages(isEnabled("VIDEO_REC_SAVE_TIMESTAMPS", s.isSaveTimeStampsWithImages()));
            s.setCaptureToRAM(isEnabled("VIDEO_REC_CAPTURE_TO_RAM", s.captureToRAM()));
            s.setCreateSubDirs(isEnabled("VIDEO_REC_CREATE_SUB_DIRS", s.createSubDirs()));
            s.setIncludeTagInFilenames(isEnabled("VIDEO_REC_TAG_IN_FILE_NAMES", s.includeTagInFilenames()));
            s.setIncludeTagInSubDirNames(isEnabled("VIDEO_REC_TAG_IN_DIR_NAMES", s.includeTagInSubDirNames()));
            s.setIncludeUserIdInFilenames(isEnabled("VIDEO_REC_USER_ID_IN_FILE_NAMES", s.includeUserIdInFilenames()));
            s.setIncludeUserIdInSubDirNames(isEnabled("VIDEO_REC_USER_ID_IN_DIR_NAMES", s.includeUserIdInSubDirNames()));
            // When the mode key is absent or unknown, the object's default mode is kept.
            s.setRamRecordingMode(getRamRecordingMode(s.getRamRecordingMode()));
            s.setRamBufferTimeLimitSeconds((uint)readDouble("VIDEO_REC_RAM_TIME_LIMIT", s.getRamBufferTimeLimitSeconds()));
            s.setRamBufferPostBufferTimeLimitSeconds((uint)readDouble("VIDEO_REC_RAM_POST_BUFFER_TIME_LIMIT", s.getRamBufferPostBufferTimeLimitSeconds()));
            s.setRamBufferContinuousLimitSeconds((uint)readDouble("VIDEO_REC_RAM_CONTINUOUS_LIMIT", s.getRamBufferContinuousLimitSeconds()));
            s.setRamBufferAutoSaveImages(isEnabled("VIDEO_REC_RAM_AUTO_SAVE", s.useRamBufferAutoSaveImages()));
            s.setRamBufferAutoStartRecAfterSave(isEnabled("VIDEO_REC_RAM_AUTO_RESTART", s.isRamBufferAutoStartRecAfterSave()));
            s.setDirTimestampFormat(readString("VIDEO_REC_DIR_TIMESTAMP_FORMAT", s.getDirTimestampFormat()));
            s.setImgTimestampFormat(readString("VIDEO_REC_IMG_TIMESTAMP_FORMAT", s.getImgTimestampFormat()));
            s.setIdxDynamicRange((uint)readDouble("VIDEO_REC_DYNAMIC_RANGE", s.getIdxDynamicRange()));
            _videoRecSettings = s;
            return s;
        }

        public void setVideoRecSettings(VideoRecSettings s)
        {
            // The cache is replaced before anything is written, so getVideoRecSettings returns
            // this object from here on.
            _videoRecSettings = s;
            // Each key is written by its own call, so the file is reread and rewritten 25 times
            // for one save.
            WriteSetting("VIDEO_REC_BASE_PATH", s.getBasePath(), null, true);
            WriteSetting("VIDEO_REC_MEDIA_FORMAT", s.getMediaFormat(), null, true);
            WriteSetting(VIDEO_REC_USER_TAG, s.getDirTag(), null, true);
            WriteSetting("VIDEO_REC_USER_ID", s.getUserID(), null, true);
            writeNumber("VIDEO_REC_MAX_FRAMES", s.getMaxFrames());
            writeNumber("VIDEO_REC_FRAME_SKIP", s.getFrameSkip());
            writeBool("VIDEO_REC_NO_DRAWING", s.noDrawingWhileRecording());
            writeBool("VIDEO_REC_SAVE_GUIDE_LINES", s.isSaveGuideLinesWithImages());
            writeBool("VIDEO_REC_XY_GRID_ALLOWED", s.isXYGridAllowed());
            writeBool("VIDEO_REC_SAVE_TIMESTAMPS", s.isSaveTimeStampsWithImages());
            writeBool("VIDEO_REC_CAPTURE_TO_RAM", s.captureToRAM());
            writeBool("VIDEO_REC_CREATE_SUB_DIRS", s.createSubDirs());
            writeBool("VIDEO_REC_TAG_IN_FILE_NAMES", s.includeTagInFilenames());
            writeBool("VIDEO_REC_TAG_IN_DIR_NAMES", s.includeTagInSubDirNames());
            writeBool("VIDEO_REC_USER_ID_IN_FILE_NAMES", s.includeUserIdInFilenames());
            writeBool("VIDEO_REC_USER_ID_IN_DIR_NAMES", s.includeUserIdInSubDirNames());
            saveRamRecordingMode(s.getRamRecordingMode());
            writeNumber("VIDEO_REC_RAM_TIME_LIMIT", s.getRamBufferTimeLimitSeconds());
            writeNumber("VIDEO_REC_RAM_POST_BUFFER_TIME_LIMIT", s.getRamBufferPostBufferTimeLimitSeconds());
            writeNumber("VIDEO_REC_RAM_CONTINUOUS_LIMIT", s.getRamBufferContinuousLimitSeconds());
            writeBool("VIDEO_REC_RAM_AUTO_SAVE", s.useRamBufferAutoSaveImages());
            writeBool("VIDEO_REC_RAM_AUTO_RESTART", s.isRamBufferAutoStartRecAfterSave());
            WriteSetting("VIDEO_REC_DIR_TIMESTAMP_FORMAT", s.getDirTimestampFormat(), null, true);
            WriteSetting("VIDEO_REC_IMG_TIMESTAMP_FORMAT", s.getImgTimestampFormat(), null, true);
            writeNumber("VIDEO_REC_DYNAMIC_RANGE", s.getIdxDynamicRange());
        }

        public SnapshotSettings GetSnapshotSettings()
        {
            SnapshotSettings s = new SnapshotSettings();
            // Values go straight into the object's public fields, and absent keys keep the
            // constructor's values.
            s._snapshotsPath = readString("SNAPSHOT_PATH", s._snapshotsPath);
            s._imageFormat = readString("SNAPSHOT_IMAGE_FORMAT", s._imageFormat);
            s._showSnapshotPreview = isEnabled("SNAPSHOT_SHOW_PREVIEW", s._showSnapshotPreview);
            s._bConvertHighDynamicRangeTo8Bit = isEnabled("SNAPSHOT_CONVERT_TO_8_BIT", s._bConvertHighDynamicRangeTo8Bit);
            return s;
        }

        public void saveSnapshotSettings(SnapshotSettings s)
        {
            WriteSetting("SNAPSHOT_PATH", s._snapshotsPath, null, true);
            WriteSetting("SNAPSHOT_IMAGE_FORMAT", s._imageFormat, null, true);
            writeBool("SNAPSHOT_SHOW_PREVIEW", s._showSnapshotPreview);
            writeBool("SNAPSHOT_CONVERT_TO_8_BIT", s._bConvertHighDynamicRangeTo8Bit);
        }

        public CalibrationSettings loadCalibrationSettings()
        {
            CalibrationSettings s = new CalibrationSettings();
            s.setPasswordRequired(isEnabled("CALIBRATION_PASSWORD_REQUIRED", s.getPasswordRequired()));
            s.setMasterPassword(readString("CALIBRATION_MASTER_PASSWORD", s.getMasterPassword()));
            s.setCurrentPassword(readString("CALIBRATION_CURRENT_PASSWORD", s.getCurrentPassword()));
            s.setUnit(readString("CALIBRATION_UNIT", s.getUnit()));
            s.setInputDataRequired(isEnabled("CALIBRATION_INPUT_DATA_REQUIRED", s.getInputDataRequired()));
            s.setHorizontalPixelEqualsUnits(readDouble("CALIBRATION_H_PIXEL_UNITS", s.getHorizontalPixelEqualsUnits()));
            s.setVerticalPixelEqualsUnits(readDouble("CALIBRATION_V_PIXEL_UNITS", s.getVerticalPixelEqualsUnits()));
            s.setGridSpacingInUnits(readDouble("CALIBRATION_GRID_SPACING", s.getGridSpacingInUnits()));
            s.setMeasureHorizontalUnits(readDouble("CALIBRATION_MEASURE_H_UNITS", s.getMeasureHorizontalUnits()));
            s.setMeasureHorizontalPixels(readDouble("CALIBRATION_MEASURE_H_PIXELS", s.getMeasureHorizontalPixels()));
            s.setMeasureVerticalUnits(readDouble("CALIBRATION_MEASURE_V_UNITS", s.getMeasureVerticalUnits()));
            s.setMeasureVerticalPixels(readDouble("CALIBRATION_MEASURE_V_PIXELS", s.getMeasureVerticalPixels()));
            s.setLastCalibrationDate(readString("CALIBRATION_DATE", s.getLastCalibrationDate()));
            s.setLastCalibrationTime(readString("CALIBRATION_TIME", s.getLastCalibrationTime()));
            s.setCalibratedBy(readString("CALIBRATION_CALIBRATED_BY", s.getCalibratedBy()));
            s.setProject(readString("CALIBRATION_PROJECT", s.getProject()));
            s.setLogFilename(readString("CALIBRATION_LOG_FILE", s.getLogFilename()));
            s.setLogFilesPath(readString("CALIBRATION_LOG_PATH", s.getLogFilesPath()));
            CalibrationSettings.Mode mode;
            // An absent or unknown mode name keeps the object's current mode.
            s.setMode(Enum.TryParse(readString("CALIBRATION_MODE", ""), out mode) ? mode : s.getMode());
            // The decimal counts must be saved as whole numbers; a fractional value falls back to
            // the current precision.
            s.setLabelsDecimalPrecision(readInt("CALIBRATION_LABELS_DECIMALS", s.getLabelsDecimalPrecision()));
            s.setLinesLabelDecimalPrecision(readInt("CALIBRATION_LINE_LABELS_DECIMALS", s.getLinesLabelDecimalPrecision()));
            return s;
        }

        public void saveCalibrationSettings(CalibrationSettings s)
        {
            writeBool("CALIBRATION_PASSWORD_REQUIRED", s.getPasswordRequired());
            WriteSetting("CALIBRATION_MASTER_PASSWORD", s.getMasterPassword(), null, true);
            WriteSetting("CALIBRATION_CURRENT_PASSWORD", s.getCurrentPassword(), null, true);
            WriteSetting("CALIBRATION_UNIT", s.getUnit(), null, true);
            writeBool("CALIBRATION_INPUT_DATA_REQUIRED", s.getInputDataRequired());
            writeNumber("CALIBRATION_H_PIXEL_UNITS", s.getHorizontalPixelEqualsUnits());
            writeNumber("CALIBRATION_V_PIXEL_UNITS", s.getVerticalPixelEqualsUnits());
            writeNumber("CALIBRATION_GRID_SPACING", s.getGridSpacingInUnits());
            writeNumber("CALIBRATION_MEASURE_H_UNITS", s.getMeasureHorizontalUnits());
            writeNumber("CALIBRATION_MEASURE_H_PIXELS", s.getMeasureHorizontalPixels());
            writeNumber("CALIBRATION_MEASURE_V_UNITS", s.getMeasureVerticalUnits());
            writeNumber("CALIBRATION_MEASURE_V_PIXELS", s.getMeasureVerticalPixels());
            WriteSetting("CALIBRATION_DATE", s.getLastCalibrationDate(), null, true);
            WriteSetting("CALIBRATION_TIME", s.getLastCalibrationTime(), null, true);
            WriteSetting("CALIBRATION_CALIBRATED_BY", s.getCalibratedBy(), null, true);
            WriteSetting("CALIBRATION_PROJECT", s.getProject(), null, true);
            WriteSetting("CALIBRATION_LOG_FILE", s.getLogFilename(), null, true);
            WriteSetting("CALIBRATION_LOG_PATH", s.getLogFilesPath(), null, true);
            WriteSetting("CALIBRATION_MODE", s.getMode().ToString(), null, true);
            writeNumber("CALIBRATION_LABELS_DECIMALS", s.getLabelsDecimalPrecision());
            writeNumber("CALIBRATION_LINE_LABELS_DECIMALS", s.getLinesLabelDecimalPrecision());
        }

        // The operator recorded with recordings and exports: who calibrated, once a calibration has been done
        public string getEffectiveCalibratedBy()
        {
            // Both the calibration feature switch and the done-once flag must be explicitly true;
            // otherwise the result is "". Each call reloads all calibration keys.
            if (isEnabled(TOOLS_CTRL_ALLOW_CALIBRATION, false) && isEnabled(CALIBRATION_DONE_AT_LEAST_ONCE, false))
            {
                return loadCalibrationSettings().getCalibratedBy();
            }
            return "";
        }

        public GridHudSettings loadGridHudSettings()
        {
            GridHudSettings s = new GridHudSettings();
            try
            {
                // The saved name is converted back into a position. If that conversion throws
                // ArgumentException, the error is logged and the position keeps its default.
                s.setRenderPosition(GridHudSettings.getRenderPositionByName(readString("GRID_HUD_POSITION",
                                                        GridHudSettings.getRenderPositionNameByEnum(s.getRenderPosition()))));
            }
            catch (ArgumentException e)
            {
                Log.log("Error: invalid GRID_HUD_POSITION", e);
            }
            s.setShowOnlyDeltaValues(isEnabled("GRID_HUD_ONLY_DELTA_VALUES", s.isShowOnlyDeltaValues()));
            // The colour is stored as its ARGB integer: opaque white is -1, which writeNumber
            // writes as "-1" and readInt parses back.
            s.setHudTextColor(Color.FromArgb(readInt("GRID_HUD_TEXT_COLOR", s.getHudTextColor().ToArgb())));
            foreach (GridLinesDeltaDistSetting delta in s.getLineDeltaDistSettings())
            {
                string values = ReadSetting("GRID_HUD_" + delta.getId(), null, true);
                // Only values with exactly three ';'-separated parts go to parseFromString along
                // with the existing setting. Other values leave that setting as it was.
                if (values != null && values.Split(';').Length == 3)
                {
                    GridLinesDeltaDistSetting.parseFromString(values, delta);
                }
            }
            return s;
        }

        public void saveGridHudSettings(GridHudSettings s)
        {
            WriteSetting("GRID_HUD_POSITION", GridHudSettings.getRenderPositionNameByEnum(s.getRenderPosition()), null, true);
            writeBool("GRID_HUD_ONLY_DELTA_VALUES", s.isShowOnlyDeltaValues());
            writeNumber("GRID_HUD_TEXT_COLOR", s.getHudTextColor().ToArgb());
            foreach (GridLinesDeltaDistSetting delta in s.getLineDeltaDistSettings())
            {
                // One key per delta setting, GRID_HUD_<id>, which loadGridHudSettings reads back
                // by the same id.
                WriteSetting("GRID_HUD_" + delta.getId(), delta.ToString(), null, true);
            }
        }

        // LUT settings of a bit depth and configuration tag; the defaults (linear) when none are saved
        public LUTSettings loadLUTSettings(int bitsPerPixel, string configTag)
        {
            // The key uses only the configuration tag, so a single saved LUT serves every bit
            // depth of that tag.
            string values = ReadSetting("LUT_SETTINGS_" + configTag, null, true);
            if (!string.IsNullOrWhiteSpace(values))
            {
                try
                {
                    LUTSettings saved = LUTSettings.parseFromString(values, configTag);
                    // A LUT saved at another bit depth, for example 8 bits loaded at 12, is cloned
                    // and its ranges converted. The stored text keeps the old depth until it is
                    // saved again.
                    if (saved.getBitsPerPixel() == bitsPerPixel)
                    {
                        return saved;
                    }
                    LUTSettings converted = saved.clone();
                    converted.convertRangesToDifferentBitDepth(bitsPerPixel, saved);
                    return converted;
                }
                catch (Exception e)
                {
                    // Parse or conversion errors are logged, and a new default LUT is returned.
                    Log.log("Error: invalid LUT settings " + configTag, e);
                }
            }
            return new LUTSettings(bitsPerPixel, configTag);
        }

        public void saveLUTSettings(LUTSettings settings)
        {
            WriteSetting("LUT_SETTINGS_" + settings.getConfigId(), settings.toString(), null, true);
        }

        //
        // Per camera model values
        //

        // Key of a camera setting of a model: the user's settings or the model's defaults
        private static string cameraSettingKey(string model, bool bUser, string field)
        {
            // The Camera partial file uses this too, so the single-value saves below update the
            // same keys that GetCameraSettings reads for the user's values.
            return (bUser ? "CAM_USER_" : "CAM_DEFAULT_") + encodeModelName(model) + "_" + field;
        }

        public void saveUsersCameraGainSetting(string model, int gain)
        {
            // The gain is written as a whole number and read back as the GAIN field by
            // applyCameraSettings.
            writeNumber(cameraSettingKey(model, true, "GAIN"), gain);
        }

        public void saveUsersCameraTriggerDelaySetting(string model, double delayUs)
        {
            writeNumber(cameraSettingKey(model, true, "TRIGGER_DELAY_US"), delayUs);
        }

        public void saveUsersCameraExposureLaserOffsetDelayDeltaSetting(string model, int delta)
        {
            writeNumber(cameraSettingKey(model, true, "LASER_IO_DELTA_OFFSET_DELAY"), delta);
        }

        public void saveCameraTargetFrameRate(string model, double fps)
        {
            writeNumber(cameraSettingKey(model, true, "TARGET_FPS"), fps);
        }

        public CameraTimerSettings loadCameraTimerSettings(string model, CameraTimerSettings defaultSettings)
        {
            // Values are read onto the result of createClone, and absent or unparsable keys keep
            // its values. Only the user's keys of the main configuration are read.
            CameraTimerSettings s = defaultSettings.createClone();
            s.setTimerName(readString(cameraSettingKey(model, true, "TIMER_NAME"), s.getTimerName()));
            s.setTimerTriggerActivation(readString(cameraSettingKey(model, true, "TIMER_TRIGGER_ACTIVATION"), s.getTimerTriggerActivation()));
            s.setTimerTriggerSource(readString(cameraSettingKey(model, true, "TIMER_TRIGGER_SOURCE"), s.getTimerTriggerSource()));
            s.setTimerDelay(readDouble(cameraSettingKey(model, true, "TIMER_DELAY"), s.getTimerDelay()));
            s.setTimerDuration(readDouble(cameraSettingKey(model, true, "TIMER_DURATION"), s.getTimerDuration()));
            return s;
        }

        // Camera temperature guard: warning and stop limits in degrees Celsius
        public CameraTemperatureLimitSettings loadCameraTemperatureLimitSettings()
        {
            // When nothing is saved, the guard is on, with a warning at 60 °C and a stop at 70 °C.
            return new CameraTemperatureLimitSettings(isEnabled("CAM_TEMP_GUARD_ENABLED", true),
                                                      readDouble("CAM_TEMP_WARNING_LIMIT_CELSIUS", 60.0),
                                                      readDouble("CAM_TEMP_STOP_LIMIT_CELSIUS", 70.0));
        }
    }
}
