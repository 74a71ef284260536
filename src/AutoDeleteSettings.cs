/*
 * Holds the auto-delete settings as plain fields behind getters and setters, with a few derived
 * views: the folders that exist on disk right now, the age limit as a TimeSpan, and whether a scan
 * may start at all.
 */
using System;
using System.IO;

namespace IXVAVIO
{
    // Settings of the auto-delete of old recordings: on/off, delete rate, the folders to scan (recursively or not),
    // the age from which a recording is deleted, and the recordings' base folder (never deleted itself).
    // Persisted by AppConfig.
    public class AutoDeleteSettings
    {
        private bool _bEnabled;
        private int _rateFilesSecond;
        private bool _bRecursive;
        private int _ageLimitDays;
        private string _baseFolderPath;
        private string[] _folders;

        /// <summary>
        /// Defaults are off, 10 files per second, sub-folders included, 30 days, no base folder and
        /// no folders, so a fresh object never allows a scan.
        /// </summary>
        public AutoDeleteSettings()
        {
            _bEnabled = false;
            _rateFilesSecond = 10;
            _bRecursive = true;
            _ageLimitDays = 30;
            _baseFolderPath = "";
            _folders = new string[0];
        }

        public AutoDeleteSettings clone()
        {
            // MemberwiseClone copies the flags, the numbers and the string references, and the
            // folder array is copied too, so writing an element of the copy's array leaves this
            // object's array as it was.
            AutoDeleteSettings copy = (AutoDeleteSettings)MemberwiseClone();
            copy._folders = (string[])_folders.Clone();
            return copy;
        }

        public bool isEnabled()                         { return _bEnabled; }
        public void setEnabled(bool bEnabled)           { _bEnabled = bEnabled; }
        public int getRateFilesSecond()                 { return _rateFilesSecond; }
        public void setRateFilesSecond(int rate)        { _rateFilesSecond = rate; }
        public bool isRecursive()                       { return _bRecursive; }
        public void setRecursive(bool bRecursive)       { _bRecursive = bRecursive; }
        public int getAgeLimitDays()                    { return _ageLimitDays; }
        public void setAgeLimitDays(int days)           { _ageLimitDays = days; }
        public string getBaseFolderPath()               { return _baseFolderPath; }
        public void setBaseFolderPath(string path)      { _baseFolderPath = path; }
        public string[] getAllFolders()                 { return _folders; }
        public void setFolders(string[] folders)        { _folders = folders; }

        // The folders to scan: those that exist
        public string[] getFolders()
        {
            // Directory.Exists is asked again on each call, so a folder that is missing or
            // unreachable now is left out without being removed from the stored list.
            return Array.FindAll(_folders, Directory.Exists);
        }

        public TimeSpan getTimeLimitAsSpan()
        {
            return TimeSpan.FromDays(_ageLimitDays);
        }

        public bool isScanForDeletableFilesAllowed()
        {
            // Needs both the flag and at least one existing folder, so an empty or all-missing
            // folder list gives false even when the auto-delete is enabled.
            return _bEnabled && getFolders().Length > 0;
        }
    }
}
