/*
 * The constructor decrypts the log file into three in-memory lists (versions, camera up-times and
 * events), then adds a version entry when the running version is not listed. Lines are sorted by
 * content: version lines go to versions, lines containing the cumulative operation time text go to
 * cameras, and the rest go to events. Callers add events and fetch or replace camera entries under
 * a shared lock. saveLog rewrites the whole file from the lists in the same order, and nothing
 * reaches disk before it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IXVAVIO
{
    // Service log of the installation: the software versions ever run, the cumulative up-time and maximum
    // temperature of each camera, and events such as temperature warnings. Kept in an AES encrypted file
    // in the program instance's data folder.
    public class DiagnosticLog
    {
        public enum Encoding
        {
            CryptedBytes
        }

        private static readonly string kLogFileName = "diagnostics.aes";
        private static readonly string kKeyPhrase = "Capture-H diagnostics";
        private static readonly byte[] kSalt = System.Text.Encoding.ASCII.GetBytes("DranoRio");

        private string _logFile;
        private object _lock;
        private List<VersionLogFileItem> _versions;
        private List<CameraUpTimeLogFileItem> _cameras;
        private List<LogFileItem> _events;

        public DiagnosticLog(string logFile, Encoding encoding, MessageBundle messages)
        {
            _logFile = logFile;
            _lock = new object();
            _versions = new List<VersionLogFileItem>();
            _cameras = new List<CameraUpTimeLogFileItem>();
            _events = new List<LogFileItem>();
            loadLog();
            string runningVersion = Version.getRunningProgramVersion().ToString();
            if (VersionLogFileItem.isSwVersionMissing(runningVersion, _versions))
            {
                // Checked after loading, so a version already in the file is not listed twice.
                _versions.Add(new VersionLogFileItem());
            }
        }

        public static string getAesLogFullPathFileName(string dataFilesDirectory)
        {
            // A plain concatenation: the directory must end with a separator, so "data\" gives
            // "data\diagnostics.aes".
            return dataFilesDirectory + kLogFileName;
        }

        public void appendNewEvent(LogFileItem item)
        {
            lock (_lock)
            {
                _events.Add(item);
            }
        }

        // The up-time entry of a camera, created when the camera has none
        public CameraUpTimeLogFileItem getCameraUpTimeEntry(string cameraId)
        {
            lock (_lock)
            {
                // A linear search that takes the first match; a new entry is added at once, so
                // later calls return that same object.
                CameraUpTimeLogFileItem item = _cameras.Find(c => c.getLineId().Equals(cameraId));
                if (item == null)
                {
                    item = new CameraUpTimeLogFileItem(cameraId);
                    _cameras.Add(item);
                }
                return item;
            }
        }

        public void updateCameraUpTimeEntry(CameraUpTimeLogFileItem item)
        {
            lock (_lock)
            {
                int idx = _cameras.FindIndex(c => c.getLineId().Equals(item.getLineId()));
                if (idx >= 0)
                {
                    // Matched by line id; an unknown id is appended, so entries not obtained from
                    // getCameraUpTimeEntry are accepted too.
                    _cameras[idx] = item;
                }
                else
                {
                    _cameras.Add(item);
                }
            }
        }

        public void saveLog()
        {
            StringBuilder text = new StringBuilder();
            // The text is built under the lock but encrypted outside it, so additions made during
            // the write wait for the next save.
            lock (_lock)
            {
                _versions.ForEach(v => text.AppendLine(v.ToString()));
                _cameras.ForEach(c => text.AppendLine(c.ToString()));
                _events.ForEach(e => text.AppendLine(e.ToString()));
            }
            // FileMode.Create truncates the old file. The inner CryptoStream is disposed first and
            // writes its final padded block before the file closes.
            using (Aes aes = createAes())
            using (FileStream file = new FileStream(_logFile, FileMode.Create, FileAccess.Write))
            using (CryptoStream crypto = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text.ToString());
                crypto.Write(bytes, 0, bytes.Length);
            }
        }

        // Reads the saved log; a missing or unreadable log starts a new one
        private void loadLog()
        {
            if (!File.Exists(_logFile))
            {
                return;
            }
            string text;
            try
            {
                using (Aes aes = createAes())
                using (FileStream file = new FileStream(_logFile, FileMode.Open, FileAccess.Read))
                using (CryptoStream crypto = new CryptoStream(file, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(crypto, System.Text.Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Log.log("Diagnostic log " + _logFile + " is unreadable, starting a new one", e);
                return;
            }
            foreach (string line in text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                // A line that fails to parse is logged and skipped, so one bad line does not
                // discard the rest.
                try
                {
                    if (VersionLogFileItem.isSoftwareVersionLogLine(line))
                    {
                        VersionLogFileItem version = VersionLogFileItem.parseFromLine(line);
                        if (version != null)
                        {
                            _versions.Add(version);
                        }
                    }
                    else if (line.Contains("Cumulative operation time "))
                    {
                        _cameras.Add(CameraUpTimeLogFileItem.parseFromLine(line));
                    }
                    else
                    {
                        _events.Add(LogFileItem.parseFromLine(line));
                    }
                }
                catch (Exception e)
                {
                    Log.log("Diagnostic log: skipping line " + line, e);
                }
            }
        }

        private Aes createAes()
        {
            Aes aes = Aes.Create();
            // Key and IV come from one PBKDF2 stream with 1000 iterations: the first 32 bytes form
            // the AES-256 key and the next 16 the IV. Each call therefore yields the same pair, so
            // earlier files stay readable.
            using (Rfc2898DeriveBytes keyBytes = new Rfc2898DeriveBytes(kKeyPhrase, kSalt, 1000))
            {
                aes.Key = keyBytes.GetBytes(32);
                aes.IV = keyBytes.GetBytes(16);
            }
            return aes;
        }
    }
}
