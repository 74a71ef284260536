/*
 * Exception type derived from ApplicationException, with an optional message and no data of its
 * own.
 */
using System;

namespace IXVAVIO
{
    public class SyncDelaySetFailedException : ApplicationException
    {
        public SyncDelaySetFailedException(string message) : base(message)
        {
        }

        public SyncDelaySetFailedException() : base()
        {
        }
    }
}
