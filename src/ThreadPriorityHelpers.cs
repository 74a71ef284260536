/*
 * Saves a thread's priority when constructed and puts it back when disposed, so a using block can
 * change priority temporarily.
 */
using System;
using System.Threading;

namespace IXVAVIO
{
    public class ThreadPriorityGuard : IDisposable
    {
        public ThreadPriorityGuard(Thread _thread)
        {
            _owner = _thread;

            if (_thread != null)
            {
                _priority = _thread.Priority;
            }
            else
            {
                _priority = ThreadPriority.Normal;
            }
        }

        #region iDispose

        private void restorePriority()
        {
            Thread t = _owner;
            if (t != null)
            {
                t.Priority = _priority;
            }
            // Clearing the owner makes a second Dispose do nothing; with a null thread, the stored
            // Normal priority is never applied.
            _owner = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                restorePriority();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        private Thread _owner;
        private ThreadPriority _priority;

    } // class
} // ns
