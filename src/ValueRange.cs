using System;

namespace IXVAVIO
{
    // A [min, max] pair of values (LUT levels, frame time ticks) with a defined flag. set() keeps the order it is
    // given: a mapped LUT range may run downwards (min > max).
    public class ValueRange
    {
        private long _minValue;
        private long _maxValue;
        private bool _bDefined;

        /// <summary>
        /// The range starts undefined with both bounds 0, so isDefined tells an unset range from a
        /// real [0, 0].
        /// </summary>
        public ValueRange()
        {
            reset();
        }

        public ValueRange(long minValue, long maxValue)
        {
            set(minValue, maxValue);
        }

        public void set(long minValue, long maxValue)
        {
            // Bounds are stored in the order given, and no swap is done.
            _minValue = minValue;
            _maxValue = maxValue;
            _bDefined = true;
        }

        /// <summary>
        /// The defined flag is copied too, so a copy of an undefined range stays undefined.
        /// </summary>
        public void set(ValueRange other)
        {
            _minValue = other._minValue;
            _maxValue = other._maxValue;
            _bDefined = other._bDefined;
        }

        public void reset()
        {
            _minValue = 0;
            _maxValue = 0;
            _bDefined = false;
        }

        public bool isDefined() { return _bDefined; }
        public long getMinValue() { return _minValue; }
        public long getMaxValue() { return _maxValue; }
        /// <summary>
        /// The cast keeps only the low 32 bits of values outside the int range.
        /// </summary>
        public int getMinValueAsInt() { return (int)_minValue; }
        public int getMaxValueAsInt() { return (int)_maxValue; }
        public double getMaxValueAsDouble() { return _maxValue; }

        // |max - min|
        public long getDistance() { return Math.Abs(_maxValue - _minValue); }

        // max - min, negative for a downward range
        public long getDeltaBetweenMinMax() { return _maxValue - _minValue; }
    }
}
