using System;
using System.Threading;

namespace IXVAVIO
{
    // Busy worker with signaling via passed event
    public class Worker
    {
        // Counter value indicating request to exit      
        private const long kWorkerExit = 100;

        // Flag values
        private const Int64 kYes = 1;

        private const Int64 kNo = 0;

        private EventWaitHandle _workWaitEvent;
        private long _bWorkDone;
        private long _bExitThreadCommand;

        //
        // Object API
        //
        public Worker()
        {
            // With AutoReset, each Set releases exactly one waiter and then the event clears
            // itself.
            _workWaitEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
            _bWorkDone = kNo;
            _bExitThreadCommand = kNo;
        }

        // Signal worker through the wait event
        public void submitWorkTask()
        {
            // The done flag is cleared before signalling, so isWorkDone cannot report the previous
            // task as finished.
            Interlocked.Exchange(ref _bWorkDone, kNo);
            _workWaitEvent.Set();

            // Block caller to prevent accessing
            // internal resources while worker
            // is busy
            _workWaitEvent.WaitOne();
        }

        public bool isWorkDone()
        {
            return Interlocked.Read(ref _bWorkDone) == kYes;
        }

        public void terminate()
        {
            Interlocked.Exchange(ref _bExitThreadCommand, kYes);
            // The exit flag is set before the wake-up, so a woken worker already sees it.
            _workWaitEvent.Set();
        }

    } // class
} // ns
