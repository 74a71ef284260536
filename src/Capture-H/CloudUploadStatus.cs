using System;
using System.Net;

namespace IXVAVIO
{
    // Outcome of an upload: the server's status, the text shown to the user and the exception that stopped it, if any
    public class CloudUploadStatus
    {
        private HttpStatusCode _status;
        private string _reason;
        private Exception _exception;

        public CloudUploadStatus(HttpStatusCode status, string reason, Exception ex)
        {
            _status = status;
            _reason = reason;
            _exception = ex;
        }

        public string getReason()
        {
            return _reason;
        }
    }
}
