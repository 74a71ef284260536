/*
 * Holds the settings for one video export: message bundle, settings log, recording settings, grid
 * styles, output file name, optional forced frame rate and minimum frame duration, the half-open
 * frame range, progress interval and idle time between saves. It is a plain parameter object made
 * of get/set pairs, and it stores values exactly as given, without validating them. Two queries
 * derive the kind of output from the stored values. AVI output follows from whether a file name
 * was set. WebM output follows from the media format in the recording settings.
 */
using System;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class VideoExporterParams
    {
        private MessageBundle _messages;
        private SettingsLog _settingsLog;   // owner, only used for determining settings log filename
        private VideoRecSettings _recSettings;  // owner, only used for determining co-dec and co-dec scale and backend storage params
        private DrawItemStyles _gridDrawStyles; // owner, use template only, non-immediate member
        private string _imagesDirTag;   // owner, used for image files output
        private string _aviFilename;    // owner, chosen output file being written
        /// <summary>
        /// Held as a boxed ValueType so that null can stand for "not set"; the constructor starts
        /// it as null, and readers must unbox it to the type that was stored.
        /// </summary>
        private ValueType _aviForcedFps;
        /// <summary>
        /// Boxed like the forced frame rate and also null until set.
        /// </summary>
        private ValueType _aviMinFrameDurationMilliSec;
        private int _frameIndexBegin;   // copy, first frame to export
        private int _frameIndexEnd;      // copy, index after last frame of export
        private int _progressUpdateInterval;    // copy, updates in GUI progress bar
        private int _idleTimeBetweenSavesMs;    // copy, waiting times between disk accesses, to make disk emptying more likely
        private bool _bPreferSimpleSettingsLogFilenames;   // copy, used for settings log filename and images filename e.g.
                                                              // false = #016__date-time-and-camera-name-some-other-stuff.EXT  
                                                              // true:  #016.EXT

        public VideoExporterParams(MessageBundle pBundle)
        {
            // Only the bundle comes from the caller; the frame range starts as 0..0, which covers
            // no frames, the progress interval is 1 and the idle time is 0.
            _messages = pBundle;
            _settingsLog = null;
            _recSettings = null;
            _gridDrawStyles = null;
            _imagesDirTag = null;
            _aviFilename = null;
            _aviForcedFps = null;
            _aviMinFrameDurationMilliSec = null;
            _frameIndexBegin = 0;
            _frameIndexEnd = 0;
            _progressUpdateInterval = 1;
            _idleTimeBetweenSavesMs = 0;
            _bPreferSimpleSettingsLogFilenames = false;
        }

        public MessageBundle getMessageBundle()
        {
            return _messages;
        }

        public void setSettingsLog(SettingsLog settingsLog)
        {
            _settingsLog = settingsLog;
        }

        public SettingsLog getSettingsLog()
        {
            return _settingsLog;
        }

        public VideoRecSettings getVideoRecSettings()
        {
            return _recSettings;
        }

        public void setVideoRecSettings(VideoRecSettings settings)
        {
            _recSettings = settings;
        }

        public DrawItemStyles getGridDrawStyles()
        {
            return _gridDrawStyles;
        }

        public void setGridDrawStyles(DrawItemStyles styles)
        {
            _gridDrawStyles = styles;
        }

        public string getAviFilename()
        {
            return _aviFilename;
        }

        public void setAviFilename(string aviFilename)
        {
            _aviFilename = aviFilename;
        }

        public ValueType getAviForcedFps()
        {
            return _aviForcedFps;
        }

        public void setAviForcedFps(ValueType fps)
        {
            _aviForcedFps = fps;
        }

        public ValueType getAviMinFrameDurationMilliSec()
        {
            return _aviMinFrameDurationMilliSec;
        }

        public void setAviMinFrameDurationMilliSec(ValueType duration)
        {
            _aviMinFrameDurationMilliSec = duration;
        }

        public int getFrameIndexBegin()
        {
            return _frameIndexBegin;
        }

        public void setFrameIndexBegin(int beginIndex)
        {
            _frameIndexBegin = beginIndex;
        }

        public int getFrameIndexEnd()
        {
            return _frameIndexEnd;
        }

        public void setFrameIndexEnd(int endIndex)
        {
            _frameIndexEnd = endIndex;
        }

        /// <summary>
        /// Stores both ends of the half-open range as given; e.g. begin 10 and end 20 covers frames
        /// 10 through 19.
        /// </summary>
        public void setFrameIndexRange(int beginIndex, int endIndex)
        {
            _frameIndexBegin = beginIndex;
            _frameIndexEnd = endIndex;
        }

        public int getProgressUpdateInterval()
        {
            return _progressUpdateInterval;
        }

        public void setProgressUpdateInterval(int updateInterval)
        {
            _progressUpdateInterval = updateInterval;
        }

        public int getIdleTimeBetweenSavesMs()
        {
            return _idleTimeBetweenSavesMs;
        }

        public void setIdleTimeBetweenSavesMs(int idleTimeMillisec)
        {
            _idleTimeBetweenSavesMs = idleTimeMillisec;
        }

        /// <summary>
        /// U1 marshals the bool as a single byte for native callers; the same applies to the other
        /// bool members.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isPreferSimpleSettingsLogFilenames()
        {
            return _bPreferSimpleSettingsLogFilenames;
        }

        public void setPreferSimpleSettingsLogFilenames([MarshalAs(UnmanagedType.U1)] bool bPreferSimpleNames)
        {
            _bPreferSimpleSettingsLogFilenames = bPreferSimpleNames;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isUsingAviOutput()
        {
            // AVI output depends only on a file name having been set, not on the media format in
            // the recording settings.
            return _aviFilename != null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isUsingWebmOutput()
        {
            // setVideoRecSettings must have been called first, because a null _recSettings throws
            // NullReferenceException here; this check is independent of isUsingAviOutput, so both
            // can return true.
            return Module1.IsVideoFormatMatch(_recSettings.getMediaFormat(), VideoFormat.kVp8VideoInWebM);
        }
    }
}
