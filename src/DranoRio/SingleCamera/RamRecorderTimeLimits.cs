using System;

namespace IXVAVIO
{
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
    }
}
