using System;
using System.Threading;

namespace IXVAVIO
{
    public abstract partial class AbstractChart
    {
        // Stores a copy of the sample in the ring buffer; a full buffer reuses the slot of its oldest sample
        protected void addSampleInternal(ChartSampleVec sample)
        {
            Monitor.Enter(_lock);
            try
            {
                // A full buffer hands back its oldest vector for reuse, so once 128 samples are
                // held no new vector is allocated per sample.
                ChartSampleVec slot = _ringBuf.isFull()
                    ? _ringBuf.getOldest()
                    : new ChartSampleVec(sample.getTimeStamp(), sample.getCapacity());
                // Values are copied into a vector the buffer owns, so the caller may refill or
                // reuse its sample object afterwards.
                slot.copy(sample);
                _ringBuf.insert(slot);
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        // Redraws the chart from the buffered samples: the value curve over their time window and the alarm limits
        protected unsafe void updateChart()
        {
            Monitor.Enter(_lock);
            try
            {
                // Extremes start at opposite bounds so the first buffered sample sets both min and
                // max.
                _minValue = double.MaxValue;
                _maxValue = double.MinValue;
                _minTime = DateTime.MaxValue;
                _maxTime = DateTime.MinValue;
                // With an empty buffer the curve and time axis keep whatever was drawn last.
                if (updateChartBuffers() > 0)
                {
                    _plotValue.OrdinateData = _bufDist;
                    _plotValue.AbscissaData = _bufTime;
                    double minLimit, maxLimit;
                    computeVisibleTimeWindow(_minTime, _maxTime, &minLimit, &maxLimit);
                    _xAxis.WorldMin = minLimit;
                    _xAxis.WorldMax = maxLimit;
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
            // The alarm lines and value axis read only alarm fields, so they are set after the
            // lock is released.
            if (_lineMax != null)
            {
                _lineMax.OrdinateValue = _alarmMax;
            }
            if (_lineMin != null)
            {
                _lineMin.OrdinateValue = _alarmMin;
            }
            // The value axis is set from the alarm limits, not the data, with a 0.035 margin:
            // limits 1.0 and 2.0 give 0.965 to 2.035.
            _yAxis.WorldMin = _alarmMin - 0.035;
            _yAxis.WorldMax = _alarmMax + 0.035;
            _plotSurface.Refresh();
        }
    }
}
