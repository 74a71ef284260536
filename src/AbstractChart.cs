/*
 * Base class for a live time-series chart drawn with NPlot. Samples arrive through addSample and
 * are stored in a 128-entry ring buffer. updateChartBuffers copies one component of each sample,
 * chosen by ActiveDataSetIndex, into parallel value and time lists under the chart lock.
 * constructorImpl must run first: it binds the parent and the plot surface, creates the ring
 * buffer and builds the plot through initChart and the subclass hooks for title, axes, grid, pen
 * and legend. Out-of-range samples raise an alert through the parent, and redraws from addSample
 * are spaced at least half a second of sample time apart, marshalled to the plot surface's thread
 * when needed.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using NPlot;

namespace IXVAVIO
{
	public abstract partial class AbstractChart : IDisposable
	{
		private delegate void ChartUpdate();

		protected ChartColorTable _colors;

		protected IChartParent _parent;

		/// <summary>
		/// String instance used as the monitor object around the value and time lists, the time
		/// range and the ring buffer in clearRingBuffer and updateChartBuffers.
		/// </summary>
		protected string _lock;

		protected NPlot.Windows.PlotSurface2D _plotSurface;

		protected RingBuffer<ChartSampleVec> _ringBuf;

		protected DateTimeAxis _xAxis;

		protected LinearAxis _yAxis;

		protected LinePlot _plotValue;

		/// <summary>
		/// Values paired index by index with _bufTime; the two lists must always have the same
		/// length.
		/// </summary>
		protected ArrayList _bufDist;

		protected ArrayList _bufTime;

		protected ChartSampleVec _sample;

		/// <summary>
		/// Starts at the opposite extreme so the first sample sets both bounds; updateMinMaxSample
		/// only widens them, and clearRingBuffer does not reset them.
		/// </summary>
		protected double _minValue;

		protected double _maxValue;

		/// <summary>
		/// Time range of the buffered samples, reset by clearRingBuffer.
		/// </summary>
		protected DateTime _minTime;

		protected DateTime _maxTime;

		/// <summary>
		/// Sample timestamp of the last redraw request; _bLastUpdateSet tells whether it holds a
		/// real value yet.
		/// </summary>
		protected DateTime _lastUpdate;

		protected bool _bLastUpdateSet;

		protected volatile bool _bAlarmsEnabled;

		protected double _alarmMax;

		protected double _alarmMin;

		protected HorizontalLine _lineMax;

		protected HorizontalLine _lineMin;

		protected DateTime _lastAlert;

		protected bool _bShowAlert;

		protected bool _bPrevShowAlert;

		protected string _alertEventMsg;

		/// <summary>
		/// Index of the sample-vector component that is plotted and tested against the alarm
		/// limits.
		/// </summary>
		protected int _valueIndex;

		/// <summary>
		/// Bound to updateChart in constructorImpl and reused for each BeginInvoke.
		/// </summary>
		private ChartUpdate _chartUpdater;

		/// <summary>
		/// This property and the next two return Color.Empty when no color table was given.
		/// </summary>
		public Color BackColor
		{
			get
			{
				if (useCustomColors())
				{
					return _colors.BackColor;
				}
				return Color.Empty;
			}
		}

		public Color ForeColor
		{
			get
			{
				if (useCustomColors())
				{
					return _colors.ForeColor;
				}
				return Color.Empty;
			}
		}

		public Color PlotBackColor
		{
			get
			{
				if (useCustomColors())
				{
					return _colors.PlotBackColor;
				}
				return Color.Empty;
			}
		}

		public int ActiveDataSetIndex
		{
			get
			{
				return _valueIndex;
			}
			set
			{
				_valueIndex = value;
			}
		}

		protected abstract uint getInputVecSize();

		protected abstract void initTitle(NPlot.Windows.PlotSurface2D chart);

		protected abstract void initTimeAxis(DateTimeAxis axis);

		protected abstract void initValueAxis(LinearAxis axis);

		protected abstract bool isLegendUsed();

		protected abstract bool isAlarmMinMaxShown();

		protected abstract string getPlotValueDesc();

		protected abstract Pen getValueCurvePen();

		protected abstract Grid.GridType getVerticalGridType();

		protected abstract Grid.GridType getHorizontalGridType();

		/// <summary>
		/// Sets the color table after the chained constructor has set it to null.
		/// </summary>
		public AbstractChart(ChartColorTable colTable, double alarmMin, double alarmMax, bool bAlarmsEnabled, int valueIndex)
			: this(alarmMin, alarmMax, bAlarmsEnabled, valueIndex)
		{
			_colors = colTable;
		}

		public AbstractChart(double alarmMin, double alarmMax, bool bAlarmsEnabled, int valueIndex)
		{
			_colors = null;
			_parent = null;
			_lock = "Abstract Chart Mutex";
			_plotSurface = null;
			_xAxis = null;
			_yAxis = null;
			_plotValue = null;
			_bufDist = new ArrayList();
			_bufTime = new ArrayList();
			_minValue = double.MaxValue;
			_maxValue = double.MinValue;
			_minTime = DateTime.MaxValue;
			_maxTime = DateTime.MinValue;
			_lastUpdate = DateTime.MinValue;
			_bLastUpdateSet = false;
			_bAlarmsEnabled = bAlarmsEnabled;
			_alarmMax = alarmMax;
			_alarmMin = alarmMin;
			_lineMax = null;
			_lineMin = null;
			_lastAlert = DateTime.Now;
			_bShowAlert = false;
			_bPrevShowAlert = false;
			_alertEventMsg = "Alert: Laser too far!";
			_valueIndex = valueIndex;
		}

		private void releaseReferences()
		{
			_parent = null;
			_plotSurface = null;
		}

		protected virtual void Dispose(bool disposing)
		{
			releaseReferences();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Must run before addSample, clearRingBuffer, setMinMaxAlarmLimits or updateChartBuffers,
		/// which all use the fields set here. Every ring slot is prefilled with a sample vector of
		/// the subclass's size, stamped with the current time, so no slot holds null. Always
		/// returns true.
		/// </summary>
		public virtual bool constructorImpl(IChartParent parent, NPlot.Windows.PlotSurface2D plot)
		{
			_parent = parent;
			_plotSurface = plot;
			_chartUpdater = updateChart;
			uint inputVecSize = getInputVecSize();
			DateTime now = DateTime.Now;
			_ringBuf = new RingBuffer<ChartSampleVec>(128u);
			ChartSampleVec[] dataBuffer = _ringBuf.getDataBuffer();
			int i = 0;
			int num = dataBuffer.Length;
			while (i < num)
			{
				dataBuffer[i] = new ChartSampleVec(now, inputVecSize, true);
				i++;
			}
			_sample = new ChartSampleVec(now, inputVecSize, true);
			initChart();
			return true;
		}

		public void addSample(ChartSampleVec sample)
		{
			// The check runs only when alarms are on and min < max. With limits 10 and 20, the
			// values 9.9 and 20.1 alert but 10 and 20 do not. The alert fires for every such
			// sample, before the sample is stored.
			if (_bAlarmsEnabled && _alarmMin < _alarmMax && (sample.getSample((uint)_valueIndex) < _alarmMin || sample.getSample((uint)_valueIndex) > _alarmMax))
			{
				_parent.onAlertEvent(_alertEventMsg);
				_bShowAlert = true;
			}
			addSampleInternal(sample);
			DateTime timeStamp = sample.getTimeStamp();
			// Spacing uses sample timestamps, not the wall clock. The first sample only sets the
			// reference, so it never redraws. With samples at 0.0, 0.3 and 0.6 s, only the third
			// requests a redraw and becomes the new reference.
			DateTime now = timeStamp;
			if (!_bLastUpdateSet)
			{
				_lastUpdate = now;
				_bLastUpdateSet = true;
			}
			TimeSpan timeSpan = timeStamp - _lastUpdate;
			if (timeSpan.TotalSeconds >= 0.5)
			{
				_lastUpdate = now;
				// Off the UI thread the redraw is queued with BeginInvoke, so addSample does not
				// wait for drawing.
				if (_plotSurface.InvokeRequired)
				{
					_plotSurface.BeginInvoke(_chartUpdater);
				}
				else
				{
					updateChart();
				}
			}
		}

		public void clearRingBuffer()
		{
			Monitor.Enter(_lock);
			try
			{
				// Both lists are emptied together so their counts stay equal.
				_bufDist.Clear();
				_bufTime.Clear();
				_minTime = DateTime.MaxValue;
				_maxTime = DateTime.MinValue;
				_ringBuf.clear();
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}

		public void setMinMaxAlarmLimits(double limitMin, double limitMax, bool bAlarmsEnabled)
		{
			_alarmMin = limitMin;
			_alarmMax = limitMax;
			_bAlarmsEnabled = bAlarmsEnabled;
			// A visible chart is redrawn at once. A hidden chart only moves the alarm lines, which
			// exist only if isAlarmMinMaxShown returned true in initChart.
			if (_plotSurface.Visible)
			{
				if (_plotSurface.InvokeRequired)
				{
					_plotSurface.BeginInvoke(_chartUpdater);
				}
				else
				{
					updateChart();
				}
				return;
			}
			if (_lineMax != null)
			{
				_lineMax.OrdinateValue = _alarmMax;
			}
			if (_lineMin != null)
			{
				_lineMin.OrdinateValue = _alarmMin;
			}
		}

		public void setAlarmsEnable(bool bEnableAlarms)
		{
			_bAlarmsEnabled = bEnableAlarms;
		}

		public string getAlarmEventMsg()
		{
			return _alertEventMsg;
		}

		public void setAlarmEventMsg(string msg)
		{
			_alertEventMsg = msg;
		}

		public virtual bool useCustomColors()
		{
			return _colors != null;
		}

		public ChartColorTable getChartColorTable()
		{
			return _colors;
		}

		/// <summary>
		/// These getters dereference the color table without a null check; initChart calls them
		/// only when useCustomColors is true.
		/// </summary>
		protected virtual Color getBackColor()
		{
			return _colors.BackColor;
		}

		protected virtual Color getForeColor()
		{
			return _colors.ForeColor;
		}

		protected virtual Color getPlotBackColor()
		{
			return _colors.PlotBackColor;
		}

		/// <summary>
		/// Pads the time range by one second on each side, in ticks (10,000,000 per second). For
		/// example, tMin at 5,000,000,000 ticks gives a lower limit of 4,990,000,000.
		/// </summary>
		protected virtual unsafe void computeVisibleTimeWindow(DateTime tMin, DateTime tMax, double* minLimit, double* maxLimit)
		{
			TimeSpan timeSpan = new TimeSpan(0, 0, 1);
			*minLimit = tMin.Ticks - timeSpan.Ticks;
			*maxLimit = timeSpan.Ticks + tMax.Ticks;
		}

		protected void initChart()
		{
			// Rebuilds the plot from scratch: it clears the surface, applies custom colors,
			// installs fresh axes and lets the subclass configure them.
			_plotSurface.Clear();
			if (useCustomColors())
			{
				Color backColor = getBackColor();
				_plotSurface.BackColor = backColor;
				Color foreColor = getForeColor();
				_plotSurface.ForeColor = foreColor;
				Color plotBackColor = getPlotBackColor();
				_plotSurface.PlotBackColor = plotBackColor;
			}
			_xAxis = new DateTimeAxis();
			_yAxis = new LinearAxis();
			_plotSurface.XAxis1 = _xAxis;
			_plotSurface.YAxis1 = _yAxis;
			initTitle(_plotSurface);
			initTimeAxis(_xAxis);
			initValueAxis(_yAxis);
			Legend legend = null;
			if (isLegendUsed())
			{
				legend = new Legend();
				legend.AttachTo(PlotSurface2D.XAxisPosition.Top, PlotSurface2D.YAxisPosition.Left);
				legend.VerticalEdgePlacement = Legend.Placement.Inside;
				legend.HorizontalEdgePlacement = Legend.Placement.Inside;
				legend.NumberItemsVertically = 2;
				legend.YOffset = 4;
			}
			Grid grid = new Grid();
			grid.VerticalGridType = getVerticalGridType();
			grid.HorizontalGridType = getHorizontalGridType();
			_plotSurface.Add(grid);
			if (legend != null)
			{
				_plotSurface.Legend = legend;
				_plotSurface.LegendZOrder = 1;
			}
			LinePlot linePlot = new LinePlot();
			_plotValue = linePlot;
			// The curve starts with no data attached.
			_plotValue.OrdinateData = null;
			_plotValue.AbscissaData = null;
			Pen valueCurvePen = getValueCurvePen();
			if (valueCurvePen != null)
			{
				_plotValue.Pen = valueCurvePen;
			}
			else
			{
				// Used when the subclass returns no pen: dark blue, width 2.
				Color darkBlue = Color.DarkBlue;
				Pen pen = new Pen(darkBlue, 2f);
				_plotValue.Pen = pen;
			}
			_plotValue.Label = getPlotValueDesc();
			_plotSurface.Add(_plotValue);
			if (isAlarmMinMaxShown())
			{
				Color red = Color.Red;
				Pen pen2 = new Pen(red, 1.85f);
				// Only the max line appears in the legend, labelled for both limits; the min line
				// is hidden from it.
				_lineMax = new HorizontalLine(_alarmMax, pen2);
				_lineMax.Label = "Alarm Limits";
				_lineMax.LengthScale = 0.98f;
				_lineMax.ShowInLegend = true;
				_lineMax.OrdinateValue = _alarmMax;
				_plotSurface.Add(_lineMax);
				Color red2 = Color.Red;
				pen2 = new Pen(red2, 1.85f);
				_lineMin = new HorizontalLine(_alarmMin, pen2);
				_lineMin.Label = "Minimum Alarm Limit";
				_lineMin.LengthScale = 0.98f;
				_lineMin.ShowInLegend = false;
				_lineMin.OrdinateValue = _alarmMin;
				_plotSurface.Add(_lineMin);
			}
			// The value axis spans the alarm limits plus 0.035 on each side, even when the lines
			// are not drawn. Limits 0.1 and 0.5 give an axis from -0.065 to 0.535.
			_yAxis.WorldMin = _alarmMin - 0.035;
			_yAxis.WorldMax = _alarmMax + 0.035;
			_plotSurface.SmoothingMode = SmoothingMode.AntiAlias;
		}

		protected void updateMinMaxSample(double value)
		{
			if (value < _minValue)
			{
				_minValue = value;
			}
			if (value > _maxValue)
			{
				_maxValue = value;
			}
		}

		protected void updateMinMaxTime(DateTime time)
		{
			if (time < _minTime)
			{
				_minTime = time;
			}
			if (time > _maxTime)
			{
				_maxTime = time;
			}
		}

		/// <summary>
		/// Reads the ring forwards through getForwards, with num2 as the cursor, until it reports
		/// no more data. The selected component and timestamp of each entry go into the lists:
		/// existing slots are overwritten and extra ones appended. The lists never shrink, so
		/// entries past the returned count keep older values.
		/// </summary>
		protected int updateChartBuffers()
		{
			Monitor.Enter(_lock);
			try
			{
				// A mismatch throws before any list is touched, and the finally block still
				// releases the lock.
				if (_bufDist.Count != _bufTime.Count)
				{
					throw new Exception("Chart buffers out of sync!");
				}
				uint num = 0u;
				uint num2 = 0u;
				bool bMemoryAvailable = true;
				uint num3 = (uint)_bufDist.Count;
				while (bMemoryAvailable)
				{
					ChartSampleVec chartSampleVec = _ringBuf.getForwards(ref num2, ref bMemoryAvailable);
					if (bMemoryAvailable)
					{
						double sample = chartSampleVec.getSample((uint)_valueIndex);
						DateTime timeStamp = chartSampleVec.getTimeStamp();
						if (num < num3)
						{
							_bufDist[(int)num] = sample;
							_bufTime[(int)num] = timeStamp;
						}
						else
						{
							_bufDist.Add(sample);
							_bufTime.Add(timeStamp);
						}
						updateMinMaxSample(sample);
						updateMinMaxTime(timeStamp);
						num = num + 1u;
					}
				}
				return (int)num;
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}
	}
}
