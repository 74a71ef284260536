using System;

namespace IXVAVIO
{
    /// <summary>
    /// Each limit holds any boxed numeric type and is null until set. Null and zero both count as
    /// undefined.
    /// </summary>
    public class RamRecorderTimeLimits
    {
        public ValueType MaxBufferTimeT1;
        public ValueType MaxBufferTimeT2;
        public ValueType MaxBufferTimeContinuous;

        public RamRecorderTimeLimits()
        {
            MaxBufferTimeT1 = null;
            MaxBufferTimeT2 = null;
            MaxBufferTimeContinuous = null;
        }

        // A time is undefined when it is null or zero
        public bool isOneOfMaxBufferTimesT1orT2Zero()
        {
            return isZero(MaxBufferTimeT1) || isZero(MaxBufferTimeT2);
        }

        public bool isMaxBufferTimeT1Defined()
        {
            return !isZero(MaxBufferTimeT1);
        }

        // The longer of T1 and T2 (which is T1+T2 when one of them is undefined); null when both are undefined
        public ValueType getMaxOfBufferingTimes()
        {
            if (isZero(MaxBufferTimeT1))
                return isZero(MaxBufferTimeT2) ? null : MaxBufferTimeT2;
            if (isZero(MaxBufferTimeT2))
                return MaxBufferTimeT1;
            // When both are defined, a tie returns T1. The values are compared as double, so
            // limits of different numeric types can be mixed.
            return (Convert.ToDouble(MaxBufferTimeT1) >= Convert.ToDouble(MaxBufferTimeT2)) ? MaxBufferTimeT1 : MaxBufferTimeT2;
        }

        private static bool isZero(ValueType time)
        {
            return time == null || Convert.ToDouble(time) == 0;
        }
    }
}
