using System;
using System.Net;

namespace IXVAVIO
{
    // Outcome of an upload: the text shown to the user
    public class CloudUploadStatus
    {
        private string _reason;

        /// <summary>
        /// Keeps only the reason text that CloudUploadClient.setResponseStatus built.
        /// </summary>
        public CloudUploadStatus(HttpStatusCode status, string reason, Exception ex)
        {
            _reason = reason;
        }

        public string getReason()
        {
            return _reason;
        }
    }
}
