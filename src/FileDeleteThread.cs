/*
 * Deletes queued files on a low-priority thread at a paced rate, using a fixed pool of 100 command
 * buffers. A submitter takes a buffer from _freeCommands, fills it and enqueues it on
 * _pendingCommands; the delete thread dequeues one per tick, deletes the file and returns the
 * emptied buffer to the pool. Access-denied failures are queued in _errors, after which file
 * deletes stop and hasErrors reports true to the scanner. startThread and stopThread switch
 * _allowRun between the run and exit values and join the worker, and FileDeleteThreadGuard
 * disposes an instance, which stops it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;

namespace IXVAVIO
{
    public class FileDeleteThread : IDisposable
    {
        enum State
        {
            kIdle,      //waiting for messages
            kDeleting   //performing operations
        }

        private MessageBundle _messages;
        private IAutoDeleteEvents _eventHandler;
        private AutoDeleteStats _stats;
        /// <summary>
        /// The delete loop and discardAllPendingCommands return every dequeued pending command to
        /// this queue.
        /// </summary>
        private ConcurrentQueue<FileDeleteCommand> _freeCommands;
        private ConcurrentQueue<FileDeleteCommand> _pendingCommands;
        /// <summary>
        /// Once it is non-empty, further file deletes are skipped and the scanner is signalled to
        /// stop.
        /// </summary>
        private ConcurrentQueue<string> _errors;

        private Thread _deleter;
        /// <summary>
        /// Starts at the exit value, so isStarted is false until startThread runs.
        /// </summary>
        private long _allowRun;

        /// <summary>
        /// Files per second for the pacing clock; it is written with Interlocked.Exchange and read
        /// by the delete thread on each iteration.
        /// </summary>
        private double _deleteRateFilesSec;

        private StreamWriter _log;

        public FileDeleteThread(IAutoDeleteEvents eventHandler, AutoDeleteStats stats, MessageBundle pBundle)
        {
            _messages = pBundle;
            _eventHandler = eventHandler;
            _stats = stats;
            _freeCommands = new ConcurrentQueue<FileDeleteCommand>();
            _pendingCommands = new ConcurrentQueue<FileDeleteCommand>();
            _errors = new ConcurrentQueue<string>();
            _deleter = null;
            _allowRun = FileAutoDeleter.kExitCommand;
            _deleteRateFilesSec = 10.0;

            //fill the pool of ready command buffers
            const uint kNumOfCommandBuffers = 100;
            // The pool size must match the 100.0 used in the fullness fractions and the count
            // asserted in discardAllPendingCommands.
            for (uint i = kNumOfCommandBuffers; i > 0; --i)
            {
                _freeCommands.Enqueue(new FileDeleteCommand());
            }
        }

        private void disposeManaged()
        {
            disposeUnmanaged();
        }

        /// <summary>
        /// Stops and joins the worker before the queues are released.
        /// </summary>
        private void disposeUnmanaged()
        {
            stopThread();
            _freeCommands = null;
            _pendingCommands = null;
        }
        
        public void startThread(double deleteRateFileSec)
        {
            // Joins any previous worker first, so at most one delete thread runs.
            stopThread();

            Interlocked.Exchange(ref _allowRun, FileAutoDeleter.kRunAllowed); //atomic, sequentially consistent with the kRunAllowed
            Interlocked.Exchange(ref _deleteRateFilesSec, deleteRateFileSec); //atomic, sequentially consistent with the kRunAllowed
            _deleter = new Thread(deleteThreadImpl);
            _deleter.Name = "Old Files Deleter";
            var outFolder = Configuration.getMainConfiguration().getProcInstanceDataFilesDirectory();
            _deleter.Start(string.Copy(outFolder));
        }

        public void stopThread()
        {
            // Set before joining so the worker's loop condition fails; Join then waits for the
            // current delete and the pending-command discard to finish.
            Interlocked.Exchange(ref _allowRun, FileAutoDeleter.kExitCommand); //make the thread exit if it was alive and raise the store / load barrier
            if (_deleter != null)
            {
                _deleter.Join();
                _deleter = null;
            }

            if (_log != null)
            {
                _log.Close();
                _log = null;
            }
        }

        public bool isStarted()
        {
            // Needs both a thread object and the run flag, so it is false before startThread and
            // after stopThread.
            return _deleter != null
                && Interlocked.Read(ref _allowRun) == FileAutoDeleter.kRunAllowed /*atomic*/;
        }

        /// <summary>
        /// Returns true only when it starts a new thread; otherwise it just updates the rate, which
        /// the running thread picks up on its next iteration.
        /// </summary>
        public bool autoStartDeleter(double deleteRateFileSec)
        {
            if (!isStarted())
            {
                startThread(deleteRateFileSec);
                return true;
            }
            Interlocked.Exchange(ref _deleteRateFilesSec, deleteRateFileSec);
            return false;
        }

        public FileDeleteCommand getEmptyCommandBuffer()
        {
            FileDeleteCommand deleter;
            // Null when all 100 buffers are pending or in use.
            return _freeCommands.TryDequeue(out deleter) ? deleter : null;
        }

        ///
        /// \brief Queues a new file delete command for the delete thread.
        ///  
        /// Returns true if the command was queued with the requested params 
        /// or false if there is no space in the delete queue. 
        /// 
        public bool submitNewDeleteCommand(string folder, string fileName)
        {
            FileDeleteCommand deleter = getEmptyCommandBuffer();
            if (deleter != null)
            {
                deleter.setFolder(folder);
                deleter.setFileName(fileName);
                _pendingCommands.Enqueue(deleter);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enqueues the given command as it is, without taking a buffer from the pool.
        /// </summary>
        public void submitNewDeleteCommand(FileDeleteCommand command)
        {
            _pendingCommands.Enqueue(command);
        }

        public int getNumOfEmptyCommandBuffers()
        {
            return _freeCommands.Count;
        }
        public int getNumOfPendingCommandBuffers()
        {
            return _pendingCommands.Count;
        }

        /// <summary>
        /// Pending count over the pool size: 75 pending gives 0.75, the level at which the scanner
        /// stops submitting and pauses.
        /// </summary>
        public double getPendingCommandsBufferFullnessFrac()
        {
            const double kCmdBufferSize = 100.0;
            return getNumOfPendingCommandBuffers() / kCmdBufferSize;
        }


        /////
        /// \brief Finds if there were any critical errors found

        public bool hasErrors()
        {
            return _errors.Count > 0;
        }

        /////
        /// \brief Reads the oldest error that needs to be reported into the thread's error queue.
        /// 
        /// \returns string representing the error or null if none
        /// 
        public string getErrorOrNullIfNone()
        {
            string errorMsg;
            if (_errors.TryPeek(out errorMsg))
            {
                // Peeks without removing, so hasErrors stays true until clearErrors.
                return string.Copy(errorMsg);
            }
            return null;
        }

        public void clearErrors()
        {
            string errorMsg;
            if (_errors.Count > 0)
            {
                // Repeats until Count reads zero, so errors added by the delete thread in the
                // meantime are removed too.
                do
                {
                    errorMsg = null;
                    _errors.TryDequeue(out errorMsg);
                }
                while (_errors.Count > 0);
            }
        }

        /// <summary>
        /// Removes a folder only when baseRootFolder is non-empty and the path differs from it
        /// case-insensitively. Directory.Delete without the recursive flag fails on a non-empty
        /// folder; that and other failures are ignored, but an access denial is queued as an error
        /// and so stops further deletes.
        /// </summary>
        public void doDeleteFolder(string folderPath, string baseRootFolder)
        {
            if (!string.IsNullOrEmpty(baseRootFolder) 
                && StringComparer.InvariantCultureIgnoreCase.Compare(folderPath, baseRootFolder) != 0)
            {
                try
                {
                    Directory.Delete(folderPath);
                }
                catch (UnauthorizedAccessException)
                {
                    string err = string.Format(
                        _messages.getLocalizedString("OldFileDeleteFolderDeleteFails"),
                        folderPath);
                    _errors.Enqueue(err);
                }
                catch (Exception)
                {
                    //ignore all the rest, as per spec
                }
            }
        }

        /// <summary>
        /// Worker loop that handles at most one pending command per iteration, paced by
        /// ThreadClocker at _deleteRateFilesSec. About once a second it fires a state-change event
        /// on a switch between deleting and idle, and it fires autoDeleteUpdated every time. With
        /// nothing pending it sleeps 250 ms and restarts clocking, and once _allowRun leaves the
        /// run value it returns all pending commands to the pool.
        /// </summary>
        private void deleteThreadImpl(Object param)
        {
            _deleter.Priority = ThreadPriority.Lowest;
            var clocker = new ThreadClocker(_deleter, _deleteRateFilesSec);

            DateTime startTime = DateTime.Now;
            State state = State.kIdle;
            FileDeleteCommand deleter = null;
            bool bHasPending;

            clocker.startClocking();

            StringBuilder fullPathName = new StringBuilder(512);

            if (Interlocked.Read(ref _allowRun) == FileAutoDeleter.kRunAllowed)
            {
                do
                { //consume only one command at once.
                    if (_pendingCommands.Count > 0)
                    {
                        bHasPending = true;

                        deleter = null;

                        if (_pendingCommands.TryDequeue(out deleter))
                        {
                            // Stats are updated only after a successful delete.
                            if (doDeleteFile(deleter, fullPathName) != 0)
                            {
                                if (_stats != null)
                                {
                                    var cmdTotalSize = _pendingCommands.Count;
                                    const double cmdBufferSize = 100.0;
                                    // Example: 40 commands still pending gives 0.4, reported as 40
                                    // percent.
                                    double cmdBufferSizeUsed = cmdTotalSize / cmdBufferSize;
                                    _stats.setBufferFullness((int) (cmdBufferSizeUsed * 100.0));

                                    _stats.setFileTxt(deleter.getFileName());
                                }
                            }

                            // The buffer goes back to the pool whether or not the delete
                            // succeeded.
                            _freeCommands.Enqueue(deleter.makeEmpty());
                        }
                    }
                    else
                    {
                        bHasPending = false;
                    }

                    DateTime now = DateTime.Now;
                    if ((now - startTime).TotalSeconds >= 1.0)
                    {
                        startTime = now;
                        // bHasPending reflects only the iteration that crosses the one-second
                        // mark.
                        if (bHasPending)
                        {
                            if (state == State.kIdle)
                            {
                                state = State.kDeleting;
                                _eventHandler.autoDeleteSetDeletingFiles();
                            }
                        }
                        else if (state == State.kDeleting)
                        {
                            state = State.kIdle;
                            _eventHandler.autoDeleteSetScanningFolders();
                        }
                        _eventHandler.autoDeleteUpdated();
                    }

                    var savedFilePerSecMemLoad = _deleteRateFilesSec;
                    // Restarts the clock at the new rate after autoStartDeleter changes it.
                    if (clocker.getAvgTicksPerSecond() != savedFilePerSecMemLoad)
                    {
                        clocker.startClocking(savedFilePerSecMemLoad);
                    }

                    if (Interlocked.Read(ref _allowRun) == FileAutoDeleter.kRunAllowed /*atomic, barrier*/)
                    {
                        if (_pendingCommands.Count > 0)
                        {
                            clocker.doWaitNextTick();
                        }
                        else
                        {
                            Thread.Sleep(250);
                            clocker.startClocking();
                        }
                    }
                }
                while (Interlocked.Read(ref _allowRun) == FileAutoDeleter.kRunAllowed /*atomic, barrier*/);
            }

            // Reached on every exit, so commands queued but not yet deleted are dropped and their
            // buffers returned.
            discardAllPendingCommands();
        }

        private void discardAllPendingCommands()
        {
            FileDeleteCommand deleter = null;
            if (_pendingCommands.Count > 0)
            {
                do
                {
                    deleter = null;
                    if (_pendingCommands.TryDequeue(out deleter))
                    {
                        _freeCommands.Enqueue(deleter.makeEmpty());
                    }
                }
                while (_pendingCommands.Count > 0);
            }
            // Checks in debug builds that all 100 buffers are back in the pool.
            Debug.Assert(_freeCommands.Count == 100, 
                "Error: Not all file delete buffers returned into the free queue!");
        }

        private int doDeleteFile(FileDeleteCommand cmd, StringBuilder nameBuilder)
        {
            if (cmd != null && !cmd.isEmpty())
            {
                // Once an error is queued, every later command is skipped and counted as a
                // failure.
                if (_errors.Count > 0) return 0;  //retain the error and ignore any other request

                try
                {
                    // File.Delete does not throw for a missing file, so a file already gone counts
                    // as success. Failures such as a file in use are ignored, and the command is
                    // simply dropped.
                    File.Delete(cmd.getPathWithFileNameInto(nameBuilder).ToString());
                    return 1; //on success
                }
                catch (ArgumentException) { }
                catch (DirectoryNotFoundException) { }
                catch (IOException) { }
                catch (NotSupportedException) { }
                catch (UnauthorizedAccessException e)
                {
                    // Only an access denial becomes an error; it halts deleting and, through
                    // hasErrors, stops the scanner.
                    string err = string.Format(
                        _messages.getLocalizedString("OldFileDeleteUnauthorized"),
                        cmd.getPathWithFileName(),
                        e.Message);
                    _errors.Enqueue(err);
                }
            }
            return 0; //on fail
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

        ~FileDeleteThread()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// Ties a FileDeleteThread's lifetime to a using block: disposing the guard disposes the
    /// thread, which stops it. The guard has no finalizer, so only explicit disposal releases the
    /// thread.
    /// </summary>
    public class FileDeleteThreadGuard : IDisposable
    {
        private FileDeleteThread _thread;

        public FileDeleteThreadGuard(FileDeleteThread fdt)
        {
            _thread = fdt;
        }

        private void disposeManaged()
        {
            if (_thread != null)
            {
                _thread.Dispose();
                _thread = null;
            }
        }

        public FileDeleteThread GetThread()
        {
            return _thread;
        }
        
        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                disposeManaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
