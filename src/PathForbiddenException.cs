/*
 * An exception that keeps the refused path next to its message, which is passed unchanged to the
 * base Exception.
 */
using System;

namespace IXVAVIO
{
    public class PathForbiddenException : Exception
    {
        public PathForbiddenException(string forbiddenPath, string baseMessage) : base(baseMessage)
        {
            _forbiddenPath = forbiddenPath;
        }

        public string getForbiddenPath()
        {
            return _forbiddenPath;
        }

        /// <summary>
        /// Set only in the constructor and exposed through getForbiddenPath.
        /// </summary>
        private string _forbiddenPath;
    }
}
