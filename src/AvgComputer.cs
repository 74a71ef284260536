/*
 * Keeps up to numOfValues of the latest values in a RingBuffer and averages the ones it currently
 * holds.
 */
using System;

namespace IXVAVIO
{
    // Moving average of the latest values (e.g. frame rates).
    public class AvgComputer
    {
        private RingBuffer<double> _values;

        public AvgComputer(int numOfValues)
        {
            _values = new RingBuffer<double>((uint)numOfValues);
        }

        public void add(double value)
        {
            _values.insert(value);
        }

        public void clear()
        {
            _values.clear();
        }

        public bool isFull()
        {
            return _values.isFull();
        }

        // Average of the stored values, 0 when there are none.
        public double getAverageValue()
        {
            uint pos = 0;
            bool bOk = true;
            double sum = 0.0;
            // Sums the n stored values, read one by one with getBackwards from position 0. For 24,
            // 25 and 26 the sum 75 gives 25, and with no values the result is 0 instead of a
            // division by zero.
            uint n = _values.getNumOfElements();
            for (uint i = 0; i < n; i++)
            {
                sum += _values.getBackwards(ref pos, ref bOk);
            }
            return (n > 0) ? sum / n : 0.0;
        }
    }
}
