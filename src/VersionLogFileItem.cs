/*
 * Records a software version and the day it was first written, as the line prefix + "v" + version
 * + " (" + date + ")" with the date in dd.MM.yyyy form. ToString builds that line, parseFromLine
 * reads it back into a new item or returns null, and isSoftwareVersionLogLine spots such lines by
 * their prefix. The static helpers search a list of parsed items for a version string. The base
 * value is never set for these items, so the base isDataSet reports false for them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class VersionLogFileItem : LogFileItem
    {
        private DateTime _timeFirstWritten;
        private string _swVersion;

        public VersionLogFileItem(DateTime versionDateStamp, string swVersion)
        {
            _timeFirstWritten = versionDateStamp;
            _swVersion = swVersion;
        }

        public VersionLogFileItem() : base()
        {
            _timeFirstWritten = DateTime.Now;
            _swVersion = Version.getRunningProgramVersion().ToString();
        }

        public override string ToString()
        {
            string result = _timeFirstWritten.ToString(kDatePattern);

            return (Version.getSoftwarePrefix() + "v" + _swVersion + " (" + result + ")");
        }

        public string getSwVersionString() { return _swVersion;  }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isSoftwareVersionLogLine(string txtLine)
        {
            return txtLine.StartsWith(Version.getSoftwarePrefix());
        }

        public static VersionLogFileItem parseFromLine(string logFileLine)
        {
            string swVersion = string.Empty;
            string timeFirstWrote = string.Empty;
            // The first "v" past position 0 starts the version, so the prefix must be non-empty;
            // the version ends at the next " (".
            int delimPos1 = logFileLine.IndexOf("v");

            if (delimPos1 > 0)
            {
                int delimPos2 = logFileLine.IndexOf(" (");

                if (delimPos2 > delimPos1)
                {
                    swVersion = logFileLine.Substring(delimPos1 + 1, delimPos2 - delimPos1 - 1);
                    timeFirstWrote = logFileLine.Substring(delimPos2 + 2);
                    // Drops the last character, the closing parenthesis, without checking what it
                    // is.
                    timeFirstWrote = timeFirstWrote.Substring(0, timeFirstWrote.Length - 1);
                }
            }

            if (!string.IsNullOrWhiteSpace(swVersion) && !string.IsNullOrWhiteSpace(timeFirstWrote))
            {
                DateTime result = new DateTime();
                // A null provider means the current culture; a date not in dd.MM.yyyy form gives
                // null, as does a blank version or date.
                if(DateTime.TryParseExact(timeFirstWrote, kDatePattern, null, System.Globalization.DateTimeStyles.None, out result)) { return (new VersionLogFileItem(result, swVersion)); }
            }

            return (null);
        }

        // Returns true if the given software version exists in the given list of VersionLogFileItems
        // and returns false otherwise.
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isSwVersionPresent(string swVersion, List<VersionLogFileItem> versions)
        {
            if (versions.Count == 0) { return (false); }

            for (int i = 0; i < versions.Count; i++)
            {
                // Equals is an ordinal, case-sensitive match, so version strings must match
                // exactly.
                if (versions[i]._swVersion.Equals(swVersion)) { return (true); }
            }

            return (false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isSwVersionMissing(string swVersion, List<VersionLogFileItem> versions)
        {
            return !isSwVersionPresent(swVersion, versions);
        }

        /// <summary>
        /// Shared by ToString and parseFromLine, so the written and parsed forms stay in step;
        /// static initialisers run before any static member is used, so its place at the end of the
        /// class does not matter.
        /// </summary>
        private static string kDatePattern = "dd.MM.yyyy";
    }
}
