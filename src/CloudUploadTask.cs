using System;
using System.IO;

namespace IXVAVIO
{
    // One video to upload: the file, the settings and the time the video was taken (the first frame's time,
    // else the time the task was made)
    public class CloudUploadTask
    {
        private CloudUploadSettings _settings;
        private string _fileFullPath;
        private DateTime _created;
        /// <summary>
        /// Kept as a boxed value so that null can mean "time not known"; anything set here must be
        /// a DateTime or the cast when formatting throws.
        /// </summary>
        private ValueType _videoTakenTime;
        private LogWindow _logWindow;

        public CloudUploadTask(CloudUploadSettings settings, string fileFullPath, DateTime created)
        {
            _settings = settings;
            _fileFullPath = fileFullPath;
            _created = created;
            _videoTakenTime = null;
            _logWindow = null;
        }

        // The upload thread changes the settings of its copy
        public CloudUploadTask clone()
        {
            // The copy shares the path, the creation time, the taken time and the log window; only
            // the settings are replaced, by _settings.clone().
            CloudUploadTask copy = new CloudUploadTask(_settings.clone(), _fileFullPath, _created);
            copy._videoTakenTime = _videoTakenTime;
            copy._logWindow = _logWindow;
            return copy;
        }

        public CloudUploadSettings getSettings()
        {
            return _settings;
        }

        public bool getCloudUploadEnabled()
        {
            return _settings.isEnabled();
        }

        public string getFileFullPathFileName()
        {
            return _fileFullPath;
        }

        public string getOnlyFileName()
        {
            return Path.GetFileName(_fileFullPath);
        }

        public void setLogWindow(LogWindow logWindow)
        {
            _logWindow = logWindow;
        }

        public LogWindow getLogWindow()
        {
            return _logWindow;
        }

        // A boxed DateTime, or null when not known
        public void setVideoTakenTime(ValueType videoTakenTime)
        {
            _videoTakenTime = videoTakenTime;
        }

        public string getVideoTakenTimeAsString()
        {
            // Falls back to the creation time when no frame time was set. The format gives 18
            // characters (date, dash, time down to milliseconds), so the strings sort in time
            // order as plain text.
            DateTime taken = (_videoTakenTime != null) ? (DateTime)_videoTakenTime : _created;
            return taken.ToString("yyyyMMdd-HHmmssfff");
        }
    }
}
