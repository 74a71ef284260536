using System;
using System.Collections.Generic;
using System.IO;

namespace IXVAVIO
{
    //  This class associates a full path to a file name with a FileCreationTime timestamp.
    //  By holding this info outside of the actual FileInfo class in the .net library, 
    //  it allows us to calculate the age of a file without needing to check with the OS 
    //  for the age, which can be unreliable and computationally expensive.
    //  We can bundle this info during initial loading of a list of known files in a particular directory
    //  when we only need to check a file's age once.  After that we can compare age against system time
    //  as an alternative to hitting the OS for each file including ones we might end up deleting.
    public class FileTimeInfo
    {
        private string _fileName;
        private DateTime _createTime;

        public FileTimeInfo(string fileName, DateTime createTime)
        {
            _fileName = fileName;
            _createTime = createTime;
        }

        public string getFileName()
        {
            return _fileName;
        }

        public DateTime getCreateTime()
        {
            return _createTime;
        }

        /// <summary>
        /// This measures against the clock at each call, so ages taken in a loop drift slightly
        /// from one file to the next.
        /// </summary>
        public TimeSpan getAge()
        {
            return DateTime.Now - _createTime;
        }

        /// <summary>
        /// Pass one shared reference time to give a whole batch of files consistent ages. The
        /// result is negative if the file was created after refTime.
        /// </summary>
        public TimeSpan getAge(DateTime refTime)
        {
            return refTime - _createTime;
        }

        public override string ToString()
        {
            return _fileName;
        }
    }

    //  Collects the files of a folder together with their creation times.
    public class FoldersFiles
    {
        private string _folderPath;
        private List<FileTimeInfo> _files;
        private DateTime _timeOldestFile;
        private DateTime _timeNewestFile;

        public FoldersFiles(string folderPath)
        {
            _folderPath = folderPath;
            _files = new List<FileTimeInfo>();
            // These are placeholders only; the first added file overwrites both of them.
            _timeOldestFile = _timeNewestFile = DateTime.Now; // a real date will be replaced when files added.
        }

        public string getFolderPath()
        {
            return _folderPath;
        }

        public void addFileTimeInfo(FileTimeInfo fti)
        {
            DateTime ct = fti.getCreateTime();
            // The first file sets both bounds, so the placeholder from the constructor never takes
            // part in a comparison. Duplicates are not checked and are stored again.
            if (_files.Count == 0)
            {
                _timeOldestFile = _timeNewestFile = ct;
            }
            else
            {
                if (ct < _timeOldestFile) { _timeOldestFile = ct; }
                if (ct > _timeNewestFile) { _timeNewestFile = ct; }
            }
            _files.Add(fti);
        }

        public List<FileTimeInfo> getFiles()
        {
            // This returns the live list, so files added to it directly bypass the oldest and
            // newest tracking.
            return _files;
        }
    }
}
