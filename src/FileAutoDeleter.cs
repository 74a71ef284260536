/*
 * Scans configured folders on a background thread for files older than the configured age whose
 * extension is in a case-insensitive set, plus settings log text files, and hands them to a
 * FileDeleteThread that deletes them at a paced rate. The constructor starts the scanner.
 * updateSettings swaps in a cloned settings object under a lock and bumps a version counter; the
 * scanner compares that counter with the version it last applied, then reloads its settings and
 * aborts the current pass. Old files that the delete queue is too full to take are recorded per
 * folder and submitted after the pass. stopDeleteThread or Dispose sets _allowRun to the exit
 * value and joins the scanner, whose using block then disposes the deleter.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Numerics;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;

namespace IXVAVIO
{
    public partial class FileAutoDeleter : IDisposable
    {
        /// <summary>
        /// Value that _allowRun, and the delete thread's own run flag, hold while running; any
        /// other value means stop.
        /// </summary>
        public static long kRunAllowed = 1;
        /// <summary>
        /// Evaluates to -1 (1 - 2), so it can never equal kRunAllowed; static initializers run in
        /// textual order, so kRunAllowed is already 1 here.
        /// </summary>
        public static long kExitCommand = kRunAllowed - 2;

        private enum State
        {
            kScanning,  //scanning the folders (also submitting the pending files)
            kDeleting,   //deleting the pending files, no more scanning is done
            kIdle       //no activity, waiting for the new settings version
        }

        /// <summary>
        /// Copy of the settings values the scan reads, refreshed from each new settings snapshot so
        /// findFiles reads plain fields instead of calling into the settings object.
        /// </summary>
        private class ScanParams
        {
            public bool IsRecursive;
            public TimeSpan  FileAge;
            public double DeleteRateFilesSec;
            public string BaseFolderPath;
            /// <summary>
            /// Overwrites all four fields and returns this, so it can be chained on construction
            /// and reused in place when settings change.
            /// </summary>
            public ScanParams updateFromSettings(AutoDeleteSettings settings)
            {
                IsRecursive = settings.isRecursive();
                FileAge = settings.getTimeLimitAsSpan();
                DeleteRateFilesSec = settings.getRateFilesSecond();
                BaseFolderPath = settings.getBaseFolderPath();
                return this;
            }
        }

        private MessageBundle _messages;
        private IAutoDeleteEvents _eventHandler;
        private AutoDeleteStats _stats;
        private AutoDeleteSettings _settings;
        /// <summary>
        /// The lock object is this string instance; updateSettings and the scanner both lock it
        /// around every read or write of _settings.
        /// </summary>
        private string _settingsMutex;
        private Thread _scanner;
        private FileDeleteThread deleter;
        private string[] _fileExtsToScan;
        private Dictionary<string,bool> _deletableExtMap;
        private State _state;
        /// <summary>
        /// Read by the scanner through Interlocked at the loop top and in abortScanning;
        /// stopDeleteThread sets it to kExitCommand.
        /// </summary>
        private long _allowRun;
        private long _scanCycleNum;
        /// <summary>
        /// updateSettings increments _settingsVer, and _activeSettingsVer is the version the
        /// scanner last loaded; while they differ, abortScanning returns true, so a settings change
        /// cuts the current pass short.
        /// </summary>
        private long _settingsVer;
        private long _activeSettingsVer;
        /// <summary>
        /// Cleared when the scanner starts and set when the deleter reports an error, which also
        /// ends the scanner.
        /// </summary>
        private bool _bHasErrors;

        public FileAutoDeleter(string[] fileExtsToScan, 
            AutoDeleteSettings ads, IAutoDeleteEvents eventHandler,
            AutoDeleteStats stats, MessageBundle pBundle)
        {
            _messages = pBundle;
            _eventHandler = eventHandler;
            _stats = stats;
            _settings = ads;
            _settingsMutex = "FileAutoDeleter settings mutex";
            _deletableExtMap = null;
            _allowRun = kRunAllowed;
            _scanCycleNum = 0;
            _settingsVer = kRunAllowed;
            _activeSettingsVer = kRunAllowed;
            _bHasErrors = false;

            _fileExtsToScan = fileExtsToScan;
            // Entries are compared with Path.GetExtension output, which includes the leading dot.
            // Because of the case-insensitive comparer, ".LOG" and ".log" hit the same entry, and
            // passing both in fileExtsToScan makes Add throw ArgumentException as a duplicate.
            _deletableExtMap = new Dictionary<string, bool>(_fileExtsToScan.Length, 
                StringComparer.InvariantCultureIgnoreCase);
            foreach( string ext in _fileExtsToScan)
            {
                _deletableExtMap.Add(ext, true);
            }


            //write  memory barrier from this thread and before calling the read barrier (aka fence) in the thread
            Thread.MemoryBarrier();

            if (_stats != null) _stats.setStatusTxt(
                _messages.getLocalizedString("OldFileDeleteStatusInit"));
            
            // The scanner is started last, after every field it reads has been set and published
            // by the barrier above.
            _scanner = new Thread(scanThreadImpl);
            _scanner.Name = "Old Files Auto Scanner";
            _scanner.Start(null);

        }

        public void updateSettings(AutoDeleteSettings settings)
        {
            // The clone is made before taking the lock, so the lock is held only for the reference
            // swap.
            AutoDeleteSettings newParams = settings.clone();
            lock(_settingsMutex)
            {
                _settings = newParams;
            }
            // Incremented after the swap, so by the time the scanner sees the new version, the new
            // settings are already in _settings.
            Interlocked.Increment(ref _settingsVer); //atomic, sequentially consistent with the kRunAllowed
            Thread.MemoryBarrier(); //write memory barrier from this thread and before calling the read barrier (aka fence) in the thread
        }

        public void stopDeleteThread()
        {
            // A second call sees _scanner null and does nothing.
            if (_scanner != null)
            {
                Interlocked.Exchange(ref _allowRun, kExitCommand);  //the scanner does read memory barrier before reading _allowRun so should be caught immediately
                // Blocks until the scanner exits; leaving its using block disposes the
                // FileDeleteThread, which joins the delete thread as well.
                _scanner.Join();
                _scanner = null;
            }
        }

        public bool wasCriticalErrorDetected()
        {
            return _bHasErrors;
        }

        /// <summary>
        /// Each iteration checks for a stop, checks the deleter for errors and reloads settings if
        /// the version changed. If scanning is allowed, it then makes one full pass over the
        /// configured folders, submits the files the queue could not take, and pauses a second. One
        /// FileDeleteThread serves every pass and is started lazily when the first file is queued.
        /// </summary>
        private void scanThreadImpl(Object param)
        {
            _scanner.Priority = ThreadPriority.BelowNormal;
            _eventHandler.autoDeleteScanBegins();

            AutoDeleteSettings settingsSnapshot;
            lock (_settingsMutex)
            {
                settingsSnapshot = _settings.clone();
            }

            ScanParams scanParams = new ScanParams().updateFromSettings(settingsSnapshot);

            _bHasErrors = false;
            _state = State.kScanning;
            _scanCycleNum = 0;

            // The guard disposes the FileDeleteThread on every way out of this block, including
            // the early return on error, and that stops the delete thread.
            using (FileDeleteThreadGuard guard = new FileDeleteThreadGuard(
                new FileDeleteThread(_eventHandler, _stats, _messages)))
            {
                while (_state == State.kScanning)
                {
                    //***************************
                    if (Interlocked.Read(ref _allowRun) != kRunAllowed) break;
                    //***************************

                    FileDeleteThread deleter = guard.GetThread();
                    // A queued delete error (an access denial on a file or folder) ends the
                    // scanner: the delete thread is stopped, the oldest error is shown, and the
                    // method returns.
                    if (deleter.hasErrors())
                    {
                        deleter.stopThread();
                        if (_stats != null) _stats.setStatusTxt(
                            _messages.getLocalizedString("OldFileDeleteErrorCritical"));
                        // MessageBox.Show blocks until the user closes it, so a stopDeleteThread
                        // call made meanwhile waits in Join.
                        showErrorMessage(deleter.getErrorOrNullIfNone());
                        _bHasErrors = true;

                        return; //don't operate the rest...
                    }

                    //update current local settings (to keep params updateFromSettings() correct) if needs be
                    if (Interlocked.Read(ref _settingsVer) != Interlocked.Read(ref _activeSettingsVer))
                    {
                        // The version is read first. If another updateSettings lands during the
                        // clone, _activeSettingsVer stays older than _settingsVer and the next
                        // iteration reloads again instead of missing the change.
                        long newSettingsVer = Interlocked.Read(ref _settingsVer); //read before cloning the settings
                        lock (_settingsMutex)
                        {
                            settingsSnapshot = _settings.clone();
                        }
                        Thread.MemoryBarrier(); //always release the lock before doing anything else
                        scanParams = scanParams.updateFromSettings(settingsSnapshot);
                        // Publishing the version only after scanParams is updated keeps
                        // abortScanning true until the new values are in place.
                        Interlocked.Exchange(ref _activeSettingsVer, newSettingsVer); //should be after reading the new config
                    }

                    if (settingsSnapshot.isScanForDeletableFilesAllowed() && !deleter.hasErrors())
                    {
                        //Scan for the capture files (only)
                        long scanCycleNum = _scanCycleNum + 1; _scanCycleNum = scanCycleNum;
                        if (_stats != null)
                        {
                            string scanMsg = string.Format(
                                _messages.getLocalizedString("OldFileDeleteStatusScanning"),
                                scanCycleNum);
                            _stats.setStatusTxt( scanMsg );
                        }

                        string[] baseFolders = settingsSnapshot.getFolders();
                        List<FoldersFiles> foundFolders = new List<FoldersFiles>();
                        // After a settings change, stop or deleter error, findFiles returns at its
                        // first check, so the remaining base folders go by quickly and do nothing.
                        foreach(string aFolder in baseFolders)
                        {
                            findFiles(aFolder, scanParams, foundFolders, deleter);
                            if (abortScanning(deleter))
                            {
                                // Drops the records gathered so far; the submit step below is
                                // skipped while the abort condition holds.
                                foundFolders = null; //kill the rest of the records unless we send them...
                            }
                        }

                        // After a complete pass, files the queue could not take are submitted,
                        // starting with the last recorded folder.
                        if (!abortScanning(deleter))
                        {
                            //Start the deleter thread, if not started yet
                            deleter.autoStartDeleter(scanParams.DeleteRateFilesSec);
                            //submit the rest of the files if any more within the folder
                            submitPendingFiles(foundFolders, deleter);
                        }

                        // Skipping the sleep lets the loop top act on a stop or new settings right
                        // away.
                        if (abortScanning(deleter)) continue; //confirmed: exit quicker!
                    }
                    // Also paces the loop when the settings disallow scanning.
                    Thread.Sleep(1000); //no reason to recheck this soon :)
                }

                // Leaves the final error state for wasCriticalErrorDetected after a normal exit.
                _bHasErrors = guard.GetThread().hasErrors();
            }
        }

        /// <summary>
        /// Walks one folder: queues matching files older than FileAge, records those the queue
        /// could not take, recurses into subfolders when IsRecursive is set, and deletes the folder
        /// if it had no entries at all. An enumeration error ends this folder silently, skipping
        /// its subfolders and the empty-folder check.
        /// </summary>
        private void findFiles(string path, ScanParams scanParams,
            List<FoldersFiles> folders, FileDeleteThread deleter)
        {
            if (abortScanning(deleter)) return;

            AutoDeleteStats stats = _stats;
            if (stats != null)
            {
                stats.setScanTxt(path);
            }

            // Every file counts, matching or not, so only a folder with no entries of any kind is
            // treated as empty.
            ulong numOfFiles = 0, numOfFolders = 0;
            FoldersFiles foundFiles = null;

            try
            {
                foreach (string file in Directory.EnumerateFiles(path, "*.*"))
                {
                    numOfFiles++;
                    if (abortScanning(deleter)) break;

                    if (!isCaptureDeletableFile(file))
                    {
                        // Non-matching files still go through the throttle, which sleeps 5 ms per
                        // file while the queue is under 75% full.
                        waitForPendingDeleteOps(deleter);
                        continue;
                    }

                    // The cutoff is recomputed for each file: with a FileAge of 7 days, a file
                    // created 8 days ago has createTime <= oldestTime and qualifies, while one
                    // created 6 days ago does not.
                    DateTime oldestTime = DateTime.Now - scanParams.FileAge;

                    DateTime createTime;
                    bool isQueued = false;
                    // Submitting only up to 75% full leaves room in the 100-buffer pool; above
                    // that, or when no free buffer is left, an old file falls through to the
                    // pending record.
                    if ((createTime = File.GetCreationTime(file)) <= oldestTime
                        && deleter.getPendingCommandsBufferFullnessFrac() <= 0.75)
                    {
                        deleter.autoStartDeleter(scanParams.DeleteRateFilesSec);
                        isQueued = deleter.submitNewDeleteCommand(path, Path.GetFileName(file));
                    }

                    // One FoldersFiles per path is created on the first old file that was not
                    // queued, and later ones are appended to it.
                    if (!isQueued && createTime <= oldestTime)
                    {
                        //Add pending file into our collection of pending files per folders,
                        //to submit them later.
                        //Note: we have enough space in pending queue but if we still couldn't submit 
                        //      for the delete, then we'll go pending...
                        string fileName = Path.GetFileName(file);
                        var fileTimeInfo = new FileTimeInfo(fileName, createTime);

                        if (foundFiles == null)
                        {
                            foundFiles = new FoldersFiles(path);
                            foundFiles.addFileTimeInfo(fileTimeInfo);
                            folders.Add(foundFiles);
                        }
                        else
                        {
                            foundFiles.addFileTimeInfo(fileTimeInfo);
                        }
                    }

                    waitForPendingDeleteOps(deleter);
                }
            }
            catch (IOException) { return; }
            catch (UnauthorizedAccessException) { return; }

            if (abortScanning(deleter)) return;

            try
            {
                foreach (string folder in Directory.EnumerateDirectories(path))
                {
                    // Subfolders count toward emptiness even when not recursing.
                    ++numOfFolders;

                    if (scanParams.IsRecursive)
                    {
                        findFiles(folder, scanParams, folders, deleter);
                    }
                    if (abortScanning(deleter)) break;
                }
            }
            catch (IOException) { return; }
            catch (UnauthorizedAccessException) { return; }

            if (abortScanning(deleter)) return;

            // A subfolder emptied earlier in this pass was already counted, so its parent is left
            // for a later pass. doDeleteFolder refuses the path equal to BaseFolderPath.
            if (numOfFiles == 0 && numOfFolders == 0)
            {
                //Delete the empty folder w/o asking.
                deleter.doDeleteFolder(path, scanParams.BaseFolderPath);
            }

            return;
        }

        /// <summary>
        /// True for .txt files that SettingsLog recognizes, or for any file whose extension is in
        /// the scan set. The .txt test uses exact-case Equals, unlike the map lookup.
        /// </summary>
        private bool isCaptureDeletableFile(string fileName)
        {
            string ext = Path.GetExtension(fileName);
            if(ext != null && ext.Equals(".txt") 
                && SettingsLog.isSettingsLogFile(fileName))
            {
                return true;
            }

            return ext != null && _deletableExtMap.ContainsKey(ext);
        }

        /// <summary>
        /// Throttles with hysteresis on the delete queue. At 75% full or more it waits in 10 ms
        /// steps until the queue drains to 33% or below, or scanning aborts; below 75% it just
        /// sleeps 5 ms. Example: with 80 pending it waits until 33 or fewer remain.
        /// </summary>
        private void waitForPendingDeleteOps(FileDeleteThread deleter)
        {
            const double kPauseScanFullnessFrac = 0.75;
            const double kResumeScanFullnessFrac = 0.33;

            double deleterFullnessFrac = deleter.getPendingCommandsBufferFullnessFrac();
            if (deleterFullnessFrac >= kPauseScanFullnessFrac)
            {
                if (deleterFullnessFrac > kResumeScanFullnessFrac)
                {
                    do
                    {
                        //***************************
                        if (abortScanning(deleter)) break; // allow exit ASAP
                        //***************************
                        Thread.Sleep(10);
                    }
                    while (deleter.getPendingCommandsBufferFullnessFrac() >
                           kResumeScanFullnessFrac);
                }
            }
            else
            {
                //***************************
                if (!abortScanning(deleter))
                    Thread.Sleep(5);
                // else allow exit ASAP
                //***************************
            }
        }

        /// <summary>
        /// Submits a folder's recorded files from the end of its list. Each entry is removed
        /// whether or not it was queued, so a file skipped because the queue is over 75% full is
        /// found again only on a later pass.
        /// </summary>
        private void submitPendingFiles(FoldersFiles foldersFiles,
            FileDeleteThread deleter)
        {
            string folder = foldersFiles.getFolderPath();
            if (_stats != null) _stats.setScanTxt(folder);

            List<FileTimeInfo> filesTimeList = foldersFiles.getFiles();
            if (filesTimeList.Count > 0)
            {
                while (!abortScanning(deleter))
                {
                    FileTimeInfo fileTime = filesTimeList[filesTimeList.Count - 1];
                    if (deleter.getPendingCommandsBufferFullnessFrac() <= 0.75)
                    {
                        deleter.submitNewDeleteCommand(folder, fileTime.getFileName());
                    }
                    filesTimeList.RemoveAt(filesTimeList.Count - 1);
                    waitForPendingDeleteOps(deleter);

                    if (abortScanning(deleter) || filesTimeList.Count <= 0) break;
                }
            }
        }

        /// <summary>
        /// Drains the list from its last folder to its first, emptying each folder's record; an
        /// abort stops it early and leaves the remaining folders in the list.
        /// </summary>
        private void submitPendingFiles(List<FoldersFiles> folders, FileDeleteThread deleter)
        {
            if (_stats != null && folders.Count > 0)
            {
                string submitMsg = string.Format(
                    _messages.getLocalizedString("OldFileDeleteStatusSubmit"),
                    _scanCycleNum);
                _stats.setStatusTxt(submitMsg);
            }

            if (folders.Count > 0)
            {
                while (!abortScanning(deleter))
                {
                    submitPendingFiles(folders[folders.Count - 1], deleter);

                    folders.RemoveAt(folders.Count - 1);

                    if (abortScanning(deleter) || folders.Count <= 0) break;
                }
            }
        }

        // Shown by the scanner thread when deleting stops because of an error
        private void showErrorMessage(string errorText)
        {
            System.Windows.Forms.MessageBox.Show(errorText,
                _messages.getLocalizedString("OldFileDeleteErrorCritical"),
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        /// <summary>
        /// True on a stop request, on a settings version not yet applied, or on a deleter error. It
        /// is checked throughout the scan so that any of these ends the pass quickly; deleter may
        /// be null.
        /// </summary>
        private bool abortScanning(FileDeleteThread deleter)
        {
            return Interlocked.Read(ref _allowRun) != kRunAllowed
                || Interlocked.Read(ref _settingsVer) != Interlocked.Read(ref _activeSettingsVer)
                || (deleter != null && deleter.hasErrors());
        }


        /// <summary>
        /// On explicit Dispose, reports the stopped status before joining the scanner.
        /// </summary>
        private void disposeManaged()
        {
            if (_stats != null)  _stats.setStatusTxt(
                _messages.getLocalizedString("OldFileDeleteStatusStopped"));
            stopDeleteThread();
        }

        /// <summary>
        /// Finalizer path: stops the scanner without updating the status text.
        /// </summary>
        private void disposeUnmanaged()
        {
            stopDeleteThread();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                disposeManaged();
            }
            else
            {
                disposeUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~FileAutoDeleter()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// Reusable buffer for one delete request: FileDeleteThread pools these, fills them with
    /// setFolder and setFileName, and resets them with makeEmpty before they go back to the pool.
    /// </summary>
    public class FileDeleteCommand
    {
        private string _folder = string.Empty;
        private string _fileName = string.Empty;

        public FileDeleteCommand()
        {
        }

        public string getFolder()
        {
            return _folder;
        }

        public void setFolder(string folder)
        {
            _folder = folder;
        }

        public string getFileName()
        {
            return _fileName;
        }

        public void setFileName(string fileName)
        {
            _fileName = fileName;
        }

        public string getPathWithFileName()
        {
            return FileAndFolderNameService.withDirSeparator(_folder) + _fileName;
        }

        /// <summary>
        /// Clears and refills the caller's builder, so the delete thread can keep one builder for
        /// every path instead of building a new string through each step.
        /// </summary>
        public StringBuilder getPathWithFileNameInto(StringBuilder builder)
        {
            builder.Clear();
            FileAndFolderNameService.withDirSeparator(_folder, builder);
            builder.Append(_fileName);
            return builder;
        }

        /// <summary>
        /// Only the file name decides emptiness; a command with a folder but no name counts as
        /// empty and is never deleted.
        /// </summary>
        public bool isEmpty()
        {
            return String.IsNullOrEmpty(_fileName);
        }

        public FileDeleteCommand makeEmpty()
        {
            _folder = string.Empty;
            _fileName = string.Empty;
            return this;
        }

        public override string ToString()
        {
            return getPathWithFileName();
        }
    }

}
