/*
 * Holds the options for saving recorded frames. These cover a destination folder, media format, a
 * tag and user ID that may go into subfolder and file names, timestamp formats, a frame cap and
 * frame-skip step, overlay flags, a dynamic-range index, and the RAM-capture mode with its time
 * limits and auto-save and auto-restart switches. Frame skip is clamped to 1..1000 by
 * setFrameSkip, updateFrom, getFrameSkip and the static getValidUiFrameSkipValue. clone and
 * updateFrom copy every field; mergeSettingsFrom reuses updateFrom and then restores this object's
 * own base path. Boolean predicates combine the RAM flag with the mode so callers need not test
 * both.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class VideoRecSettings
    {
        /// <summary>
        /// Public static and not readonly, so callers may change these defaults; the constructor
        /// reads them each time an object is built, so a change affects only objects created
        /// afterward.
        /// </summary>
        public static string DEFAULT_MEDIA_FORMAT = "tif";


        public static string DEFAULT_VIDEO_REC_PATH = "C:\\DranoRio\\Recordings";


        /// <summary>
        /// Plain int values compared against the uint _idxDynamicRange; the constructor starts at
        /// the 8-bit index, and any other stored index matches neither predicate.
        /// </summary>
        public static int kDynamicRangeFull   = 0;
        public static int kDynamicRange8Bit   = 1;

        private const string DEFAULT_USER_TAG = "exp1";
        private const string DEFAULT_USER_ID = "";
        /// <summary>
        /// Each of the three RAM time limits starts at 30 seconds.
        /// </summary>
        private const uint DEFAULT_RAM_BUFFER_TIME_LIMIT_SECONDS = 30;
        private const uint DEFAULT_RAM_BUFFER_POST_BUFFER_TIME_LIMIT_SECONDS = 30;
        private const uint DEFAULT_RAM_BUFFER_CONTINUOUS_LIMIT_SECONDS = 30;
        /// <summary>
        /// A .NET custom format: four-digit year, month and day, a hyphen, then 24-hour hours,
        /// minutes, seconds and milliseconds with no separators. Its fixed width means names built
        /// from it sort in time order as plain text.
        /// </summary>
        private const string DEFAULT_TIMESTAMP_FORMAT = "yyyyMMdd-HHmmssfff";
        /// <summary>
        /// Frame-skip bounds: a value below 1 becomes 1, and one above 1000 becomes 1000.
        /// </summary>
        private const uint MAX_FRAMES_SKIP_VALUE = 1000;
        private const uint MIN_FRAMES_SKIP_VALUE = 1;

        private string _basePath;
        private string _mediaFormat;
        private string _dirTag;
        private string _userID;
        /// <summary>
        /// The frame cap has no bounds check and starts at 0.
        /// </summary>
        private uint _maxFrames;
        private uint _framesToSkip;
        private bool _bNoDrawingWhileRecording;
        private bool _bSaveGuideLinesWithImages;
        private bool _bXYGridAllowed;
        private bool _bSaveTimeStampsWithImages;
        private bool _bCaptureToRAM;
        private bool _bCreateSubDirs;
        private bool _bIncludeTagInFilenames;
        private bool _bIncludeTagInSubDirNames;
        private bool _bIncludeUserIdInFilenames;
        private bool _bIncludeUserIdInSubDirNames;
        /// <summary>
        /// The RAM mode counts in the is*RamRecord predicates only while _bCaptureToRAM is true.
        /// </summary>
        private RamRecordingMode _ramRecordingMode;
        private uint _ramBufferTimeLimitSeconds;
        private uint _ramBufferPostBufferTimeLimitSeconds;
        private uint _ramBufferContinuousLimitSeconds;
        private bool _ramBufferAutoSaveImages;
        private bool _ramBufferAutoStartRecAfterSave;
        private string _dirTimestampFormat;
        private string _imgTimestampFormat;
        private uint _idxDynamicRange;


        /// <summary>
        /// The defaults turn on subdirectory creation with the tag in subdirectory names, leave RAM
        /// capture off with single-pass mode preselected, and enable RAM auto-save but not
        /// auto-restart.
        /// </summary>
        public VideoRecSettings()
        {
            _basePath = VideoRecSettings.DEFAULT_VIDEO_REC_PATH;
            _mediaFormat = DEFAULT_MEDIA_FORMAT;
            _dirTag = DEFAULT_USER_TAG;
            _userID = DEFAULT_USER_ID;
            _maxFrames = 0;
            _framesToSkip = 1;
            _bNoDrawingWhileRecording = false;
            _bSaveGuideLinesWithImages = false;
            _bXYGridAllowed = false;
            _bSaveTimeStampsWithImages = false;
            _bCaptureToRAM = false;
            _bCreateSubDirs = true;
            _bIncludeTagInFilenames = false;
            _bIncludeTagInSubDirNames = true;
            _bIncludeUserIdInFilenames = false;
            _bIncludeUserIdInSubDirNames = false;
            _ramRecordingMode = RamRecordingMode.SinglePassRecord;
            _ramBufferTimeLimitSeconds = DEFAULT_RAM_BUFFER_TIME_LIMIT_SECONDS;
            _ramBufferPostBufferTimeLimitSeconds = DEFAULT_RAM_BUFFER_POST_BUFFER_TIME_LIMIT_SECONDS;
            _ramBufferContinuousLimitSeconds = DEFAULT_RAM_BUFFER_CONTINUOUS_LIMIT_SECONDS;
            _ramBufferAutoSaveImages = true;
            _ramBufferAutoStartRecAfterSave = false;
            _dirTimestampFormat = DEFAULT_TIMESTAMP_FORMAT;
            _imgTimestampFormat = DEFAULT_TIMESTAMP_FORMAT;
            _idxDynamicRange = (uint)kDynamicRange8Bit;
        }

        //
        // (4.13.0.0-V) Because we must interact throug .NET for C#
        // application interacting with the C++ front-end, code code
        // that must access object copies *must* be a member function.
        //

        // Create clone object (realy a big settings object):
        public VideoRecSettings clone()
        {
            // The new object's constructor defaults are all overwritten by updateFrom, so the
            // clone matches this object field for field, with frame skip clamped.
            VideoRecSettings newSettings = new VideoRecSettings();
            newSettings.updateFrom(this);
            return newSettings;
        }

        // Use explicit update. Handles dealing with chars/strings:
        public VideoRecSettings updateFrom(VideoRecSettings settings)
        {
            // string.Copy throws ArgumentNullException on null, so all six source strings (base
            // path, media format, tag, user ID and both timestamp formats) must be non-null when
            // this runs.
            _basePath = string.Copy(settings._basePath);
            _mediaFormat = string.Copy(settings._mediaFormat);
            _dirTag = string.Copy(settings._dirTag);
            _userID = string.Copy(settings._userID);
            _maxFrames = settings._maxFrames;
            // Min caps the value at 1000, then Max lifts it to at least 1. For example, 0 becomes
            // Min(0,1000)=0, then Max(0,1)=1; 2500 becomes 1000; 7 stays 7.
            _framesToSkip = Math.Max(
                                Math.Min(settings._framesToSkip, 
                                        MAX_FRAMES_SKIP_VALUE),
                                MIN_FRAMES_SKIP_VALUE);
            _bNoDrawingWhileRecording = settings._bNoDrawingWhileRecording;
            _bSaveGuideLinesWithImages = settings._bSaveGuideLinesWithImages;
            _bXYGridAllowed = settings._bXYGridAllowed;
            _bSaveTimeStampsWithImages = settings._bSaveTimeStampsWithImages;
            _bCaptureToRAM = settings._bCaptureToRAM;
            // The RAM mode and time limits are copied as they are, without validation.
            _ramRecordingMode = settings._ramRecordingMode;
            _ramBufferTimeLimitSeconds = settings._ramBufferTimeLimitSeconds;
            _ramBufferPostBufferTimeLimitSeconds = settings._ramBufferPostBufferTimeLimitSeconds;
            _ramBufferContinuousLimitSeconds = settings._ramBufferContinuousLimitSeconds;
            _ramBufferAutoSaveImages = settings._ramBufferAutoSaveImages;
            _ramBufferAutoStartRecAfterSave = settings._ramBufferAutoStartRecAfterSave;
            _bCreateSubDirs = settings._bCreateSubDirs;
            _bIncludeTagInSubDirNames = settings._bIncludeTagInSubDirNames;
            _bIncludeTagInFilenames = settings._bIncludeTagInFilenames;
            _bIncludeUserIdInFilenames = settings._bIncludeUserIdInFilenames;
            _bIncludeUserIdInSubDirNames = settings._bIncludeUserIdInSubDirNames;
            _dirTimestampFormat = string.Copy(settings._dirTimestampFormat);
            _imgTimestampFormat = string.Copy(settings._imgTimestampFormat);
            _idxDynamicRange = settings._idxDynamicRange;
            return this;
        }

        // Particular settings are overwritten. The base path directory
        // location is *not* overwritten. If two (or more) UIs setup different
        // base paths, the least recently edited UI would propagate its path
        // when updating everything else. That behavior is not desired.
        public VideoRecSettings mergeSettingsFrom(VideoRecSettings otherSettings)
        {
            // Preserve our directory path:
            string saveThisPath = string.Copy(_basePath);
            // Update settings from implied copy function:
            updateFrom(otherSettings);
            // Restore our directory path:
            _basePath = saveThisPath;
            // The path must be saved before updateFrom because that call overwrites _basePath;
            // every other field, including the clamped frame skip, comes from otherSettings.
            // string.Copy(_basePath) also needs this object's own path to be non-null.
            return this;
        }


        public string getBasePath()
        {
            return _basePath;
        }

        public string getMediaFormat()
        {
            return _mediaFormat;
        }

        public string getDirTag()
        {
            return _dirTag;
        }

        public string getUserID()
        {
            return _userID;
        }

        public uint getMaxFrames()
        {
            return _maxFrames;
        }


        public uint getFrameSkip()
        {
            // The clamp is applied again on read, so the result is in 1..1000 whatever value is
            // stored.
            return Math.Max(Math.Min(_framesToSkip, MAX_FRAMES_SKIP_VALUE), 
                            MIN_FRAMES_SKIP_VALUE);
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool noDrawingWhileRecording()
        {
            return _bNoDrawingWhileRecording;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool isSaveGuideLinesWithImages()
        {
            return _bSaveGuideLinesWithImages;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool isXYGridAllowed()
        {
            return _bXYGridAllowed;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool isSaveTimeStampsWithImages()
        {
            return _bSaveTimeStampsWithImages;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool captureToRAM()
        {
            return _bCaptureToRAM;
        }

        /// <summary>
        /// Returns the stored mode even while RAM capture is off; the is*RamRecord predicates test
        /// both conditions together.
        /// </summary>
        public RamRecordingMode getRamRecordingMode()
        {
            return _ramRecordingMode;
        }

        public uint getRamBufferTimeLimitSeconds()
        {
            // The RAM limits are returned as stored, so any uint value, 0 included, can come back.
            return _ramBufferTimeLimitSeconds;
        }

        public uint getRamBufferPostBufferTimeLimitSeconds()
        {
            return _ramBufferPostBufferTimeLimitSeconds;
        }
        public uint getRamBufferContinuousLimitSeconds()
        {
            return _ramBufferContinuousLimitSeconds;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool useRamBufferAutoSaveImages()
        {
            return _ramBufferAutoSaveImages;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool isRamBufferAutoStartRecAfterSave()
        {
            return _ramBufferAutoStartRecAfterSave;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool createSubDirs()
        {
            return _bCreateSubDirs;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool includeTagInFilenames()
        {
            return _bIncludeTagInFilenames;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool includeTagInSubDirNames()
        {
            return _bIncludeTagInSubDirNames;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool includeUserIdInFilenames()
        {
            return _bIncludeUserIdInFilenames;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool includeUserIdInSubDirNames()
        {
            return _bIncludeUserIdInSubDirNames;
        }

        public string getDirTimestampFormat()
        {
            return _dirTimestampFormat;
        }

        public string getImgTimestampFormat()
        {
            return _imgTimestampFormat;
        }


        // Scalar return types:

        public uint getIdxDynamicRange()
        {
            // Returns the raw index, which may be neither kDynamicRangeFull nor kDynamicRange8Bit
            // if setIdxDynamicRange stored another value.
            return _idxDynamicRange;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isPreAndPostTriggerRamRecord()
        {
            // True only when RAM capture is on and the mode is PreAndPostTriggerBufferRecord; with
            // capture off, the same mode gives false.
            bool bRetVal = false;
            if (_bCaptureToRAM && (_ramRecordingMode == RamRecordingMode.PreAndPostTriggerBufferRecord))
                bRetVal = true;
            return bRetVal;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isContinuosRingBufferRamRecord()
        {
            bool bRetVal = false;
            // Same rule for ContinuosRingBuffer: both RAM capture and this mode are required.
            if (_bCaptureToRAM && (_ramRecordingMode == RamRecordingMode.ContinuosRingBuffer))
                bRetVal = true;
            return bRetVal;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool isSinglePassRamRecord()
        {
            bool bRetVal = false;
            // A default object has SinglePassRecord but capture off, so this returns false until
            // setCaptureToRAM(true) is called.
            if (_bCaptureToRAM && (_ramRecordingMode == RamRecordingMode.SinglePassRecord))
                bRetVal = true;
            return bRetVal;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isUseFullDynamicRange()
        {
            // The uint field and int constant are both promoted to long, so the comparison is
            // exact; an index of 2 makes both this and isLimitDynamicRangeTo8Bit return false.
            return (_idxDynamicRange == kDynamicRangeFull);
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool isLimitDynamicRangeTo8Bit()
        {
            return (_idxDynamicRange == kDynamicRange8Bit);
        }


        // Public mutator methods:

        public void setDirTag(string tag)
        {
            // The string setters store the given reference as is; copying happens only in
            // updateFrom.
            _dirTag = tag;
        }


        public void setBasePath(string path)
        {
            _basePath = path;
        }


        public void setUserID(string userID)
        {
            _userID = userID;
        }


        public void setMediaFormat(string format)
        {
            _mediaFormat = format;
        }

        /// <summary>
        /// No bounds are applied, so 0 or any other uint is stored as given.
        /// </summary>
        public void setMaxFrames(uint value)
        {
            _maxFrames = value;
        }

        public void setFrameSkip(uint value)
        {
            // Applies the same clamp as updateFrom: setFrameSkip(0) stores 1, and
            // setFrameSkip(5000) stores 1000.
            _framesToSkip = Math.Max(Math.Min(value, MAX_FRAMES_SKIP_VALUE), 
                                     MIN_FRAMES_SKIP_VALUE);
        }

        public void setNoDrawingWhileRecording([MarshalAs(UnmanagedType.U1)] bool bState)
        {
            _bNoDrawingWhileRecording = bState;
        }

        public void setSaveGuideLinesWithImages([MarshalAs(UnmanagedType.U1)] bool bState)
        {
            _bSaveGuideLinesWithImages = bState;
        }


        public void setXYGridAllowed([MarshalAs(UnmanagedType.U1)] bool bAllowed)
        {
            _bXYGridAllowed = bAllowed;
        }


        public void setSaveTimeStampsWithImages([MarshalAs(UnmanagedType.U1)] bool bSaveStamps)
        {
            _bSaveTimeStampsWithImages = bSaveStamps;
        }

        public void setCaptureToRAM([MarshalAs(UnmanagedType.U1)] bool bState)
        {
            _bCaptureToRAM = bState;
        }

        /// <summary>
        /// Any RamRecordingMode value is stored without checking.
        /// </summary>
        public void setRamRecordingMode(RamRecordingMode mode)
        {
            _ramRecordingMode = mode;
        }

        /// <summary>
        /// The RAM limit setters apply no range check, so 0 is accepted.
        /// </summary>
        public void setRamBufferTimeLimitSeconds(uint limitSeconds)
        {
            _ramBufferTimeLimitSeconds = limitSeconds;
        }

        public void setRamBufferPostBufferTimeLimitSeconds(uint limitSeconds)
        {
            _ramBufferPostBufferTimeLimitSeconds = limitSeconds;
        }
        public void setRamBufferContinuousLimitSeconds(uint limitSeconds)
        {
            _ramBufferContinuousLimitSeconds = limitSeconds;
        }

        public void setRamBufferAutoSaveImages([MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            _ramBufferAutoSaveImages = bEnabled;
        }


        public void setRamBufferAutoStartRecAfterSave([MarshalAs(UnmanagedType.U1)] bool bDoAutoStart)
        {
            _ramBufferAutoStartRecAfterSave = bDoAutoStart;
        }

        public void setCreateSubDirs([MarshalAs(UnmanagedType.U1)] bool bCreate)
        {
            _bCreateSubDirs = bCreate;
        }

        public void setIncludeTagInFilenames([MarshalAs(UnmanagedType.U1)] bool bIncludeTag)
        {
            _bIncludeTagInFilenames = bIncludeTag;
        }


        public void setIncludeTagInSubDirNames([MarshalAs(UnmanagedType.U1)] bool bIncludeTag)
        {
            _bIncludeTagInSubDirNames = bIncludeTag;
        }

        public void setIncludeUserIdInFilenames([MarshalAs(UnmanagedType.U1)] bool bInclude)
        {
            _bIncludeUserIdInFilenames = bInclude;
        }

        public void setIncludeUserIdInSubDirNames([MarshalAs(UnmanagedType.U1)] bool bInclude)
        {
            _bIncludeUserIdInSubDirNames = bInclude;
        }

        public void setDirTimestampFormat(string format)
        {
            _dirTimestampFormat = format;
        }

        public void setImgTimestampFormat(string format)
        {
            _imgTimestampFormat = format;
        }

        /// <summary>
        /// The index is not validated; values other than 0 and 1 make both dynamic-range predicates
        /// false.
        /// </summary>
        public void setIdxDynamicRange(uint idx)
        {
            _idxDynamicRange = idx;
        }

        // What... in addition to actually checking to see if
        // RAM record is enabled, we also check how the RAM record
        // operates, allowing for its repeat via automated resets...
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isRamRecordSaveReStartLoopingPossible()
        {
            // The nested if has no else, so a failed outer flag falls through to the final false.
            // For example, with all three flags on, PreAndPostTriggerBufferRecord gives false,
            // while ContinuosRingBuffer or SinglePassRecord gives true.
            if (_bCaptureToRAM                   // Check record to RAM enabled.
                    && _ramBufferAutoSaveImages  // Check auto save enabled.
                        && _ramBufferAutoStartRecAfterSave) // Check for autorestart.

                if (isSinglePassRamRecord() || isContinuosRingBufferRamRecord())   // Check for bad RAM Record mode setting.
                    return true;

            return false;
        }


        // Public static functions
        public static uint getValidUiFrameSkipValue(uint frameSkip)
        {
            // Static, so a UI can clamp a value before any settings object exists; for example, 0
            // gives 1 and 1001 gives 1000.
            return Math.Max(Math.Min(frameSkip, MAX_FRAMES_SKIP_VALUE),
                            MIN_FRAMES_SKIP_VALUE);
        }
    }
}
