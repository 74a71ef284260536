/*
 * Represents one log line of the form "id: value", where the id defaults to the current time as
 * "dd.MM.yyyy HH.mm"; that pattern uses dots, so such an id holds no colon and the first colon
 * marks the separator. parseFromLine splits at that colon and hands the value to the virtual
 * setLineValue so subclasses can decode it, and ToString writes the same form back. The comparator
 * sorts items by the time in their ids.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class LogFileItem
    {
        public static Comparison<LogFileItem> kComparator = new Comparison<LogFileItem>(LogFileItem.compareLogItems);
        protected static char kSeparator = ':';
        protected static string kTimeFormat = "dd.MM.yyyy HH.mm";
        private string _lineId;
        private string _lineValue;

        public LogFileItem(string lineId)
        {
            this._lineId = lineId;
            this._lineValue = string.Empty;
        }

        public LogFileItem() : this(DateTime.Now.ToString(kTimeFormat))
        {
        }

        public string getLineId() { return _lineId; }

        public LogFileItem setLineId(string lineId)
        {
            this._lineId = lineId;
            return this;
        }

        public virtual string getLineValue() { return _lineValue; }

        public virtual LogFileItem setLineValue(string lineValue)
        {
            this._lineValue = lineValue;
            return this;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isDataSet() { return !(string.IsNullOrEmpty(_lineId) || string.IsNullOrEmpty(_lineValue)); }

        public override string ToString() { return (_lineId + kSeparator + " " + _lineValue); }

        public static string getLineTimeStamp() { return (DateTime.Now.ToString(kTimeFormat)); }

        public static LogFileItem parseFromLine(string logLine, LogFileItem item)
        {
            int index = logLine.IndexOf(kSeparator);
            // Zero is rejected too, so a line starting with the colon, that is with an empty id,
            // throws.
            if (index <= 0)
            {
                throw new ArgumentException("Error: Invalid log file line: " + logLine);
            }

            string lineId = logLine.Substring(0, index);
            string lineValue = logLine.Substring(index + 1);
            // TrimStart with an empty array trims leading white space, so "id: value" yields the
            // value "value".
            char[] trimChars = new char[0];
            // The id is written to the field before setLineValue runs, so a subclass parser
            // already sees it in place.
            item._lineId = lineId;

            return (item.setLineValue(lineValue.TrimStart(trimChars)));
        }

        public static LogFileItem parseFromLine(string logLine) { return (LogFileItem.parseFromLine(logLine, new LogFileItem())); }

        protected static int compareLogItems(LogFileItem itemA, LogFileItem itemB)
        {
            DateTime timeA, timeB;
            // Both ids must match the time format to be compared as times; if either fails, the
            // ids are compared as strings under the current culture.
            if (DateTime.TryParseExact(itemA._lineId, kTimeFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out timeA)
                && DateTime.TryParseExact(itemB._lineId, kTimeFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out timeB))
            {
                return (timeA.CompareTo(timeB));
            }
            return (itemA._lineId.CompareTo(itemB._lineId));
        }
    }
}
