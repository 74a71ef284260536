using System;

namespace IXVAVIO
{
    // State of the trial period: when it began, how much of it is used, the latest time the program saw,
    // the allowed length and the program version that saved it
    public class TrialPeriodInfo
    {
        private DateTime _trialBegin;
        private TimeSpan _timeElapsed;
        private DateTime _progLastCloseTime;
        private int _allowedTrialLengthDays;
        private Version _progVersion;
        private bool _bDeserialized;

        public TrialPeriodInfo(int allowedTrialLengthDays)
        {
            _trialBegin = DateTime.Now;
            _timeElapsed = TimeSpan.Zero;
            _progLastCloseTime = _trialBegin;
            _allowedTrialLengthDays = allowedTrialLengthDays;
            _progVersion = Version.getRunningProgramVersion();
            _bDeserialized = false;
        }

        public int getAllowedTrialLengthDays()
        {
            return _allowedTrialLengthDays;
        }

        public void setAllowedTrialLengthDays(int days)
        {
            _allowedTrialLengthDays = days;
        }

        // The used time never shrinks, whatever the clock says
        public void updateElapsedTrialTime(DateTime time)
        {
            // A time before the used span, for example a clock set back, leaves it unchanged. The
            // last close time likewise only moves forward.
            if (time - _trialBegin > _timeElapsed)
            {
                _timeElapsed = time - _trialBegin;
            }
            if (time > _progLastCloseTime)
            {
                _progLastCloseTime = time;
            }
        }

        public TimeSpan getTimeElapsedOfTrialPeriod()
        {
            return _timeElapsed;
        }

        public DateTime getProgLastCloseTime()
        {
            return _progLastCloseTime;
        }

        // The state is not to be trusted nor saved any more
        public void invalidate()
        {
            // Only the flag is cleared; the stored times stay as they are.
            _bDeserialized = false;
        }

        public bool wasDeserializationSuccess()
        {
            return _bDeserialized;
        }

        public void updateProgramVersion()
        {
            _progVersion = Version.getRunningProgramVersion();
        }

        public Version getProgFullVersion()
        {
            return _progVersion;
        }

        public string serialize()
        {
            // Order: begin, elapsed, last close, allowed days, version. deserialize reads the same
            // indices.
            return string.Join("|", _trialBegin.Ticks, _timeElapsed.Ticks, _progLastCloseTime.Ticks, _allowedTrialLengthDays, _progVersion);
        }

        public static TrialPeriodInfo deserialize(string text)
        {
            string[] v = text.Split('|');
            // Fewer than five fields throw IndexOutOfRangeException, bad numbers throw
            // FormatException, and extra fields are ignored.
            TrialPeriodInfo info = new TrialPeriodInfo(int.Parse(v[3]));
            info._trialBegin = new DateTime(long.Parse(v[0]));
            info._timeElapsed = new TimeSpan(long.Parse(v[1]));
            info._progLastCloseTime = new DateTime(long.Parse(v[2]));
            info._progVersion = new Version(v[4]);
            // Every field set by the constructor has been replaced above; only this path marks the
            // state as deserialized.
            info._bDeserialized = true;
            return info;
        }
    }
}
