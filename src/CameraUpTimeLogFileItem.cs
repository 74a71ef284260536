/*
 * Holds a log entry whose value records a camera's cumulative operating time and the highest
 * temperature measured, and keeps it in step with the text "Cumulative operation time HH:MM, Max.
 * temperature T". Each setter of the time or temperature writes the freshly formatted text back
 * through the base setter, so the base's stored value, which the base ToString and isDataSet read,
 * follows the fields. Timing takes two calls: startCountingUpTime marks a start and
 * stopCountingUpTime returns the elapsed span, which the caller then adds with accumulateUpTime.
 * Parsing runs the other way: the base parser calls the overridden setLineValue, which reads the
 * fields back out of the text.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class CameraUpTimeLogFileItem : LogFileItem
    {
        /// <summary>
        /// Sort delegate for lists of these items; it orders them by the timestamp in their line
        /// ids, as the base comparison does.
        /// </summary>
        public static Comparison<CameraUpTimeLogFileItem> kComparator = new Comparison<CameraUpTimeLogFileItem>(CameraUpTimeLogFileItem.compareLogItems);
        private static string kCumulLabel = "Cumulative operation time ";
        private static string kMaxTempLabel = ", Max. temperature ";
        private static string kNotAvail = "N/A";
        private static char kTimeSeparator = ':';
        private DateTime _upTimeCountingBegin;
        private DateTime _upTimeCountingEnd;

        private TimeSpan _cumulUpTime;
        /// <summary>
        /// -1000.0 marks "no temperature measured yet"; any reading above it replaces it, and
        /// getLineValue prints N/A while the marker is still in place.
        /// </summary>
        private double _maxMeasuredTemp;
        private bool _bCountingUpTime;

        public CameraUpTimeLogFileItem(string lineId) : base(lineId)
        {
            // Begin and end start equal, so a stop with no prior start measures from construction
            // time.
            this._upTimeCountingBegin = DateTime.Now;
            this._upTimeCountingEnd = this._upTimeCountingBegin;

            TimeSpan span2 = new TimeSpan(0, 0, 0);
            this._cumulUpTime = span2;
            this._maxMeasuredTemp = -1000.0;
            this._bCountingUpTime = false;

            // Calls the base setter, not the override, so the formatted text is stored without
            // being parsed back; a new item reads "Cumulative operation time 00:00, Max.
            // temperature N/A".
            base.setLineValue(getLineValue());
        }

        public CameraUpTimeLogFileItem() : this(DateTime.Now.ToString(kTimeFormat))
        {
        }

        public TimeSpan getCumulativeUpTime()
        {
            return (this._cumulUpTime);
        }

        public void setCumulativeUpTime(TimeSpan upTime)
        {
            this._cumulUpTime = upTime;
            base.setLineValue(getLineValue());
        }

        public TimeSpan accumulateUpTime(TimeSpan upTime)
        {
            this._cumulUpTime = this._cumulUpTime.Add(upTime);
            base.setLineValue(getLineValue());
            return (this._cumulUpTime);
        }

        public DateTime startCountingUpTime()
        {
            this._upTimeCountingBegin = DateTime.Now;
            this._upTimeCountingEnd = this._upTimeCountingBegin;
            this._bCountingUpTime = true;
            return (this._upTimeCountingBegin);
        }

        /// <summary>
        /// Returns the span since the last start without adding it to the total; the caller passes
        /// it to accumulateUpTime. The flag is not checked, so a second stop measures again from
        /// the same start.
        /// </summary>
        public TimeSpan stopCountingUpTime()
        {
            this._upTimeCountingEnd = DateTime.Now;
            this._bCountingUpTime = false;
            return (this._upTimeCountingEnd - this._upTimeCountingBegin);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isCountingUpTime() { return (this._bCountingUpTime); }

        public void abortUpTimeCounting()
        {
            this._bCountingUpTime = false;
            // Setting end back to begin leaves a zero-length interval, discarding the time counted
            // so far.
            this._upTimeCountingEnd = this._upTimeCountingBegin;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool updateMaxMeasuredTemperature(double temperature)
        {
            double val = this._maxMeasuredTemp;
            double maxValue = val;
            val = Math.Max(this._maxMeasuredTemp, temperature);
            this._maxMeasuredTemp = val;
            base.setLineValue(getLineValue());
            // True only when the reading raised the maximum; a lower or equal reading returns
            // false and leaves the value as it was.
            return val != maxValue;
        }

        public override string getLineValue()
        {
            // TotalHours folds whole days into the hours: 1 day 2 h 5 min gives 26.08, floored to
            // 26, with Minutes 5, so "26:05". D2 pads to two digits but does not cap, so 120 hours
            // prints "120"; seconds are dropped.
            int cumulHours = (int)Math.Floor(this._cumulUpTime.TotalHours);
            int minutes = this._cumulUpTime.Minutes;
            string str = kCumulLabel + cumulHours.ToString("D2") + ":" + minutes.ToString("D2");
            double maxValue = this._maxMeasuredTemp;
            if (!(maxValue > -1000.0))
            {
                return (str + kMaxTempLabel + kNotAvail);
            }
            double num3 = maxValue;
            // F2 rounds to two decimals in the current culture, so 45.5 prints "45.50".
            return (str + kMaxTempLabel + num3.ToString("F2"));
        }

        public override LogFileItem setLineValue(string lineValue)
        {
            string upTimeText = lineValue;
            // The index must be above zero, so a line beginning with the temperature label is read
            // as up time only.
            int index = lineValue.IndexOf(kMaxTempLabel);
            if (index > 0)
            {
                upTimeText = lineValue.Substring(0, index);
                string maxTempText = lineValue.Substring(kMaxTempLabel.Length + index);
                // On N/A, an empty tail or text that does not parse, the previous maximum is kept.
                if (!kNotAvail.Equals(maxTempText) && (maxTempText.Length > 0))
                {
                    double result = -1000.0;
                    if (double.TryParse(maxTempText, out result))
                        this._maxMeasuredTemp = result;
                }
            }
            // Example: "Cumulative operation time 26:05" becomes "26:05" and then ["26","05"].
            // int.Parse throws on a part that is not a number, and with no colon strArray[1] is
            // out of range.
            string[] strArray = upTimeText.Replace(kCumulLabel, "").Trim().Split(kTimeSeparator);
            int hours = int.Parse(strArray[0]);
            int minutes = int.Parse(strArray[1]);
            TimeSpan upTime = new TimeSpan(hours, minutes, 0);
            // Going through setCumulativeUpTime reformats the stored text from the parsed values
            // instead of keeping the input as given.
            setCumulativeUpTime(upTime);

            return this;
        }

        public static CameraUpTimeLogFileItem parseFromLine(string logLine)
        {
            // The new item's id is the current time; the base parser overwrites it with the line's
            // id and then calls the overridden setLineValue.
            CameraUpTimeLogFileItem item = new CameraUpTimeLogFileItem();
            LogFileItem.parseFromLine(logLine, item);
            return (item);
        }

        private static int compareLogItems(CameraUpTimeLogFileItem itemA, CameraUpTimeLogFileItem itemB)
        {
            return (LogFileItem.compareLogItems(itemA, itemB));
        }
    }
}
