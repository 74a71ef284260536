using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    /// <summary>
    /// This class defines a panel which is used to show gray scale histogram
    /// and user selectable range of gray scale values. Special axis and markers
    /// can be shown inside the histogram to inform user about the colors of the
    /// final image. 
    /// 
    /// Drawing surface is divided in to three parts: center panel area where histogramu is drawn,
    /// x axis and y axis are drawn to x and y border areas.
    /// </summary>
    public class HistogramPanel : Panel
    {
        // Reference to the parent ui instance.
        private IHistogramUiEvents _parent;

        // Current image histogram.
        private Histogram _histogram;
        /// <summary>
        /// This always has Styles.kViewResolution entries, whatever the histogram's bin count.
        /// Drawing reads only this resampled copy.
        /// </summary>
        private int[] _sampledHistogram;

        // Gray scale range: (0..255)
        private ValueRange _grayscaleRange;

        // Bar height range (number of pixels of each color) 0 .. max
        private ValueRange _barHeightRange;
        /// <summary>
        /// This is the highest resampled bar, used to scale column heights and the y-axis label.
        /// _barHeightRange holds the unresampled maximum instead.
        /// </summary>
        private ValueRange _sampledBarHeightRange;
        /// <summary>
        /// Read only by drawAxisLabelsForX; x-axis labels appear only after setAxisRangeForX has
        /// defined it.
        /// </summary>
        private ValueRange _xAxisRange;

        // Vertical line cursors
        private GridLine[] _rangeBarLines;
        /// <summary>
        /// Position i drives _rangeBarLines[i]. The count must stay at most _rangeBarLines.Length
        /// (4), because the paint and mouse paths index a line per position.
        /// </summary>
        private NumberLine _rangeBarPositions;

        // If true then selection range could be changed by user
        private bool _bUsingUserSelectableRange;

        // Drawing area border sizes in x and y directions
        private int _xBorderSize;
        /// <summary>
        /// computeBorderSizes gives both borders the same value.
        /// </summary>
        private int _yBorderSize;

        // Last dragged axis position
        private int _xAxisDebugPos;

        // Mouse event enabled management
        private bool _bMouseEventsMasterEnable;

        // Enable: prevent user events
        private bool _bEnabled;

        // Optional label for x axis
        private string _xAxisLabel;

        /// <summary>
        /// Constructor to create new instance.
        /// </summary>
        /// <param name="parent">Parent UI handle</param>
        /// <param name="xAxisLabel">Optional label for x axis</param>
        public HistogramPanel(IHistogramUiEvents parent, string xAxisLabel)
        {
            _parent = parent;
            _histogram = null;
            // Allocated once, so setHistogram always resamples into the same fixed-length buffer.
            _sampledHistogram = new int[Styles.kViewResolution];
            _grayscaleRange = new ValueRange();
            _barHeightRange = new ValueRange();
            _sampledBarHeightRange = new ValueRange();
            _xAxisRange = new ValueRange();
            _rangeBarLines = new GridLine[4];
            _rangeBarPositions = new NumberLine(4, true, -1);
            _bUsingUserSelectableRange = false;
            _xBorderSize = 0;
            _yBorderSize = 0;

            _xAxisDebugPos = 0;

            _bMouseEventsMasterEnable = false;
            _bEnabled = true;

            _xAxisLabel = xAxisLabel;
            // computeBorderSizes calls CreateGraphics, which creates the window handle. If
            // anything throws before bOk is set, the partly built control is disposed rather than
            // left holding that handle.
            bool bOk = false;
            try
            {
                // Create range slider bars
                for (int i = 0; i < _rangeBarLines.Length; i++)
                {
                    string name = "V" + (i + 1);
                    // Names run V1..V4, one per possible slider position.
                    _rangeBarLines[i] = new GridLine(name, GridLine.Orientation.Vertical, false);
                }

                // Init bar limits to keep bar allocations within limits.
                _rangeBarPositions.makeTwoPointRangeByMinMax(0, 255);

                // Optimize for drawing performance using mouse move events
                SetStyle(ControlStyles.UserPaint, true);
                // The whole control is repainted on resize because every coordinate is derived
                // from ClientRectangle. DoubleBuffer only takes effect together with UserPaint and
                // AllPaintingInWmPaint.
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

                // Border sizes are measured once here and are not recomputed on later font or size
                // changes.
                computeBorderSizes();
                bOk = true;
            }
            finally
            {
                if (!bOk) Dispose(true);
            }
        }

        /// <summary>
        /// Enable mouse range select controls to user modifiable ranges.
        /// </summary>
        public void enableMouseRangeSelectControls()
        {
            // Existing positions stay hidden until the next setSelectedRange(s), addSliderBars or
            // removeSliderBar call, because only updateBarsVisibility shows lines.
            _bUsingUserSelectableRange = true;

            // Enable global mouse event processing ans install handlers
            _bMouseEventsMasterEnable = true;
            // Calling this method twice attaches each handler twice.
            MouseMove += handleMouseMoving;
            MouseDown += handleMouseDown;
            MouseUp += handleMouseUp;
        }

        /// <summary>
        /// Method to set current histogram of the image to show in the control.
        /// If histogram is null then nothing is shown in the control.
        /// </summary>
        /// <param name="histogram">Histogram to use. Null may be used to allow empty view.</param>
        /// <param name="xAxisRangeLimit">Input and output range limit to sample. Null if no limit.</param>
        public void setHistogram(Histogram histogram, ValueRange xAxisRangeLimit)
        {
            // A null histogram keeps the old resampled bars and ranges, but OnPaint then draws no
            // bars, axes or sliders.
            _histogram = histogram;
            if (histogram != null)
            {
                // The limit is clamped to the histogram's bins, and the result is resampled to
                // kViewResolution bars.
                histogram.reSampleHistogram(_sampledHistogram, xAxisRangeLimit, _sampledBarHeightRange);
                _histogram.copyGrayscaleRangeTo(_grayscaleRange);
                _histogram.copySampleCountRangeTo(_barHeightRange);
            }
        }

        /// <summary>
        /// Method to set current histogram of the image using full range.
        /// </summary>
        /// <param name="histogram">Histogram to use.  Null if show allowed.</param>
        public void setHistogram(Histogram histogram)
        {
            _histogram = histogram;
            if (histogram != null)
            {
                histogram.reSampleHistogram(_sampledHistogram, _sampledBarHeightRange);
                _histogram.copyGrayscaleRangeTo(_grayscaleRange);
                _histogram.copySampleCountRangeTo(_barHeightRange);
            }
        }

        /// <summary>
        /// Set nominal gray scale range to prevent user selections to go out
        /// of range. Default terms is full gray scale range [0..255].
        /// If user is able to change the range it is possible 
        /// after all that she can't select full range.
        /// </summary>
        /// <param name="minVal">Min nominal gray scale level</param>
        /// <param name="maxValue">Max nominal gray scale level</param>
        public void setAxisRangeForX(int minVal, int maxValue)
        {
            // In this class the range only feeds the labels and markers drawn by
            // drawAxisLabelsForX; slider positions are not clamped to it.
            _xAxisRange.set(minVal, maxValue);
        }

        /// <summary>
        /// Set selected range from the histogram. This does process exactly two
        /// values as this data member of the panel. New limits are set and used to
        /// produce a new histogram. To remove old create a new histogram and
        /// call this method.
        /// </summary>
        /// <param name="minPos">Minimum limit</param>
        /// <param name="maxPos">Maximum limit</param>
        public void setSelectedRange(int minPos, int maxPos)
        {
            // Two values minPos, maxPos.
            _rangeBarPositions.invalidateValues();
            // Outside user-selectable mode, the positions stay empty and every line is hidden.
            if (_bUsingUserSelectableRange)
            {
                _rangeBarPositions.appendNewValue(minPos);
                _rangeBarPositions.appendNewValue(maxPos);
            }
            updateBarsVisibility(_rangeBarPositions);
        }

        /// <summary>
        /// Set selected ranges from the histogram. New limits are set and used to
        /// produce a new histogram. To remove old create a new histogram and
        /// call this method.
        /// </summary>
        /// <param name="rangePos">Number of value limits to use.</param>
        public void setSelectedRanges(NumberLine rangePos)
        {
            // Ranges are kept only when user selectable range is in use
            if (_bUsingUserSelectableRange)
                _rangeBarPositions = rangePos.clone();
            else
                _rangeBarPositions.invalidateValues();

            // Only positions within the first four indices can get a line.
            updateBarsVisibility(_rangeBarPositions);
        }

        /// <summary>
        /// Repaint and update panel
        /// </summary>
        public void refreshPanel()
        {
            // Update forces the pending paint to run now instead of waiting for the message loop.
            Invalidate();
            Update();
        }

        /// <summary>
        /// Enables or disables all mouse events.
        /// </summary>
        /// <param name="bEventsEnabled">True to enable events, false to disable.</param>
        public void setMouseEventsMasterEnable([MarshalAs(UnmanagedType.U1)] bool bEventsEnabled)
        {
            _bMouseEventsMasterEnable = bEventsEnabled;
        }

        /// <summary>
        /// Add new slider bars to current value ranges. If the current limits are defined
        /// create new equaly spreaded value ranges. 
        /// </summary>
        /// <param name="numBarsToAdd">Number of value limits to use.</param>
        public void addSliderBars(int numBarsToAdd)
        {
            // Keep newNumBars at most _rangeBarLines.Length (4), since each position indexes a
            // line.
            int newNumBars = _rangeBarPositions.getCurrentNumOfValues() + numBarsToAdd;
            _rangeBarPositions.createEquallySpacedValueLine(newNumBars);
            updateBarsVisibility(_rangeBarPositions);

            // Move sliders visually
            refreshPanel();
        }

        /// <summary>
        /// Remove last  slider bar from the current number of slider bars
        /// </summary>
        public void removeSliderBar()
        {
            _rangeBarPositions.removeLastValue();
            updateBarsVisibility(_rangeBarPositions);
            refreshPanel();
        }

        /// <summary>
        /// Gets current position of slider bars
        /// </summary>
        /// <returns>Slider bars ranges ordered and first bar is zero positioned.</returns>
        public NumberLine getSliderBarPositions()
        {
            // This returns the live instance, so changes by the caller move the sliders on the
            // next paint.
            return _rangeBarPositions;
        }

        /// <summary>
        /// Gets number of current slider bars.
        /// </summary>
        /// <returns>Number of current slider bars.</returns>
        public int getNumberOfSliderBars()
        {
            return _rangeBarPositions.getCurrentNumOfValues();
        }

        /// <summary>
        /// Gets range of bar height values
        /// </summary>
        /// <returns>Histogram bar height range.</returns>
        public ValueRange getBarHeightValueRange()
        {
            return _barHeightRange;
        }

        /// <summary>
        /// Gets range of original sampled bar height values
        /// before optimization to draw in histohgram area.
        /// </summary>
        /// <returns></returns>
        public ValueRange getSampledBarHeightValueRange()
        {
            return _sampledBarHeightRange;
        }

        /// <summary>
        /// Tests if we are enabled, just to avoid events producing
        /// when disabled.
        /// </summary>
        /// <returns>If control process events is true else false.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isEnabled()
        {
            return _bEnabled;
        }

        /// <summary>
        /// Sets enable control for the panel.
        /// </summary>
        /// <param name="bEnabled">True if enabled.</param>
        public void setEnabled([MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            _bEnabled = bEnabled;
        }

        /// <summary>
        /// Override control paint event to make nice histogram
        /// </summary>
        /// <param name="pevent">Paint event infofmation.</param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
        }

        /// <summary>
        /// Override paint control
        /// </summary>
        /// <param name="e">Paint event information.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle clientRect = ClientRectangle;

            // Draw border of the panel
            Rectangle r = new Rectangle();
            getHistogramDrawRect(ref r);
            Pen borderPen = Styles.kBorderPen;
            g.DrawRectangle(borderPen, r);

            // Create clipping area so that we don't overlap border, but leaing 1 pixel width border
            // around the fill Rectangle area
            Rectangle clipRect = new Rectangle(r.X + 1, r.Y + 1, r.Width - 1, r.Height - 1);

            // Fill draw area
            Rectangle fillRect = clipRect;
            // The fill is inset by one pixel so the border drawn above stays visible.
            g.FillRectangle(Styles.kFillBrush, fillRect);

            // Draw columns one at a time
            if (_histogram != null)
            {
                // Draw histogram 
                drawHistogramBars(g, ref r);

                // Draw optional: x axis (range limits) and unit labels
                drawAxisLabelsForX(g, ref r);
                // Draw order matters: fill, bars, axes, then slider lines, so that later items
                // paint over earlier ones.
                drawAxisLabelsForY(g, ref r);

                // Draw optional: selectable range controls for gray scale user range
                if (_bUsingUserSelectableRange)
                    drawSelectableRangeCtrls(g, ref r);
            }
        }

        /// <summary>
        /// Paint partial area
        /// </summary>
        /// <param name="e">Event information.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Compute border sizes in x and y dimensions
        /// </summary>
        private void computeBorderSizes()
        {
            Graphics g = this.CreateGraphics();
            if (g != null)
            {
                // Use some font text
                SizeF b = g.MeasureString("Label", Styles.kAxisLabelFont);

                // Use at least three bars area
                int borderSize = (int)Math.Ceiling(b.Height * 2) + 2;
                _xBorderSize = borderSize;
                _yBorderSize = borderSize;

                g.Dispose();
            }
        }

        /// <summary>
        /// Gets drawing area rectangle
        /// </summary>
        /// <param name="rect"></param>
        private void getHistogramDrawRect(ref Rectangle rect)
        {
            Rectangle clientRect = ClientRectangle;
            // Half the border goes before and half after. Example: a 300x200 client with a 30 px
            // border gives (15, 15, 270, 170). With an odd border, integer division puts the extra
            // pixel on the far side.
            rect.X = clientRect.X + _xBorderSize / 2;
            rect.Y = clientRect.Y + _yBorderSize / 2;
            rect.Width = clientRect.Width - _xBorderSize;
            rect.Height = clientRect.Height - _yBorderSize;
        }

        /// <summary>
        /// Draws histogram
        /// </summary>
        /// <param name="g">Graphics object to use</param>
        /// <param name="rect">Rectangle to draw within.</param>
        private void drawHistogramBars(Graphics g, ref Rectangle rect)
        {
            if (_histogram != null)
            {
                Pen pen = Styles.kBarPen;

                // Center axis: x=0 is solved by comparing end condition
                int x = 0, y = 0;
                int sx = rect.X + 1, sy = rect.Y + 1;
                // This equals rect.Y + rect.Height - 1, the last row above the bottom border line.
                int my = (rect.Height + (sy - 2));
                // Columns 0..mx span rect.X + 1 to rect.X + rect.Width - 1, just inside the left
                // and right border lines. A negative mx on a tiny control skips the loop.
                int mx = rect.Width - 2;
                // This maps a column to a bar index. Example: 256 bars over mx = 510 gives 0.5, so
                // each bar spans two columns.
                double scaleFactor = (_sampledHistogram.Length - 1) / (double)mx;

                // Scale gray scale range to available bar pixel area
                double maxBarValue = _sampledBarHeightRange.getMaxValue();
                double barHeightArea = (my - sy + 1);
                double scaleFactorY = 0;
                // An all-empty histogram has a maximum of 0; the scale stays 0 instead of dividing
                // by zero.
                if (maxBarValue != 0)
                    scaleFactorY = Styles.chartHeightScale * (barHeightArea / maxBarValue);

                // Paint columns
                for (x = 0; x <= mx; x++)
                {
                    // Scale f(x) where x is range (0..(totalWidthInPixels-1))
                    int idx = (int)Math.Floor(y * scaleFactor);
                    // The last column is pinned to the last bar, so rounding never skips it, even
                    // when mx is 0.
                    if (x == mx)
                        idx = _sampledHistogram.Length - 1;

                    // Access element and scale to viewable area
                    double value = _sampledHistogram[idx];
                    int yColHeight = (int)Math.Floor(value * scaleFactorY);

                    // Paint sampled value
                    g.DrawLine(pen, x + sx, my, x + sx, my - yColHeight);

                    // Next histogram range
                    y += 1;
                }
            }
        }

        /// <summary>
        /// Draws x axis (value range axis only)
        /// </summary>
        /// <param name="g">Graphics to use.</param>
        /// <param name="rect">Rectangle area to draw axis in.</param>
        private void drawAxisLabelsForX(Graphics g, ref Rectangle rect)
        {
            // Labels are drawn into the bottom border, below rect.
            if (_xAxisRange.isDefined())
            {
                // Draw leftmost x axis value string
                int x = rect.X; 
                int bottomY = rect.Y + rect.Height;
                long minVal = _xAxisRange.getMinValue();
                string leftmostString = "" + minVal;
                float y = (float)bottomY;
                g.DrawString(leftmostString, Styles.kAxisLabelFont, Styles.kAxisLabelBrush, x, y);

                // Draw rightmost x axis value string
                long maxVal = _xAxisRange.getMaxValue();
                string rightmostString = "" + maxVal;

                // Compute x position so that it is right side aligned
                int rightPosX = rect.X + rect.Width;
                SizeF sizeByFont = g.MeasureString(rightmostString, Styles.kAxisLabelFont);
                // The string is right-aligned by its measured width so it ends at the right
                // border.
                rightPosX = rightPosX - (int)Math.Ceiling(sizeByFont.Width);
                g.DrawString(rightmostString, Styles.kAxisLabelFont, Styles.kAxisLabelBrush, rightPosX, y);

                // Draw middle markers x: two vertical markers: bottom (paint up), top (paint down)
                int mx = rect.Width / 2;
                int x0 = rect.X + mx;
                g.DrawLine(Styles.kAxisMarkerPen, x0, bottomY, x0, bottomY - 4);
                g.DrawLine(Styles.kAxisMarkerPen, x0, rect.Y, x0, rect.Y + 4);

                // Draw middle markers y: two vertical markers: bottom (paint up), top (paint down)
                int x1 = rect.X + rect.Width;
                int my = rect.Height / 2;
                int y0 = rect.Y + my;
                g.DrawLine(Styles.kAxisMarkerPen, rect.X, y0, rect.X + 4, y0);
                g.DrawLine(Styles.kAxisMarkerPen, x1 - 4, y0, x1, y0);

                // Optional label in 
                if (_xAxisLabel != null && _xAxisLabel.Length > 0)
                {
                    // Draw centered
                    SizeF textSize = g.MeasureString(_xAxisLabel, Styles.kAxisLabelFont);
                    g.DrawString(_xAxisLabel, Styles.kAxisLabelFont, Styles.kAxisLabelBrush, (float)(x0 - textSize.Width * 0.5), y);
                }
            }
        }

        /// <summary>
        /// Draws y axis (bar height axis only)
        /// </summary>
        /// <param name="g">Graphics to use.</param>
        /// <param name="rect">Rectangle area to draw axis in.</param>
        private void drawAxisLabelsForY(Graphics g, ref Rectangle rect)
        {
            StringFormat fmt = null;

            // Draw axis max value as vertical string at the top most position
            if (_sampledBarHeightRange.isDefined())
            {
                // Get max value to show
                double maxVal = _sampledBarHeightRange.getMaxValueAsDouble();

                // Divide iy so that we have a nice scale for maximum pixels available of the height
                // i.e: 255 == 4 => 63
                double histogramHeightValue = maxVal / Styles.chartHeightScale;
                int histogramHeightValueInt = (int)Math.Round(histogramHeightValue);
                string maxValString = histogramHeightValueInt.ToString();

                // Compute size by font size
                SizeF sizeByFont = g.MeasureString(maxValString, Styles.kAxisLabelFont);

                // Draw vertical string with bottom right corner.
                int xOffs = - (int)Math.Ceiling(sizeByFont.Height);
                int x = rect.X + xOffs;
                int y = rect.Y;

                PointF pntBR = new PointF(x, y);
                fmt = new StringFormat(StringFormatFlags.DirectionVertical);
                g.DrawString(maxValString, Styles.kAxisLabelFont, Styles.kAxisLabelBrush, pntBR, fmt);
                fmt.Dispose();
            }
        }

        /// <summary>
        /// Draw range value change marker bars.
        /// </summary>
        /// <param name="g">Graphics object to use to paint.</param>
        /// <param name="rect">Drawing area of the histogram bars and axis</param>
        private void drawSelectableRangeCtrls(Graphics g, ref Rectangle rect)
        {
            // Positions are recomputed, and the parent notified, on every paint that has a visible
            // line. A disabled panel still does this but draws no lines.
            if (isAnyBarLineVisible())
            {
                // Compute new histogram bar line positions
                updateRangeBarPositions(ref rect);

                // If control enabled paint lines
                if (_bEnabled)
                {
                    // Draw bar lines. Use selected pen for selected line
                    for (int i = 0; i < _rangeBarLines.Length; i++)
                    {
                        if (_rangeBarLines[i].IsVisible)
                        {
                            string name = "" + (i + 1);
                            drawRangeBarLine(_rangeBarLines[i], name, g);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draw a bar line with vertical axis and text label at the top.
        /// </summary>
        /// <param name="line">Line to paint</param>
        /// <param name="label">Label text shown  above the line</param>
        /// <param name="g">Graphics object to paint object.</param>
        private void drawRangeBarLine(GridLine line, string label, Graphics g)
        {
            // Use selected or normal paint pen to draw line
            Pen pen;
            if (line.IsSelected)
                pen = Styles.kRangeBarPenSelected;
            else
                pen = Styles.kRangeBarPen;
            g.DrawLine(pen, line.X1, line.Y1, line.X1, line.Y2);

            // Draw centered text above the line. First compute corner point
            // of the text start so that it is centered
            int textX;
            int textY;
            SizeF strSize = g.MeasureString(label, Styles.kAxisLabelFont);
            int width = (int)Math.Ceiling(strSize.Width);
            int height = (int)Math.Ceiling(strSize.Height);
            // The label is centred on X1 and placed height + 1 pixels above Y1, in the top border.
            textX = (int)((double)line.X1 - (float)(width / 2));
            textY = (int)((double)line.Y1 - height - 1);
            g.DrawString(label, Styles.kAxisLabelFont, Styles.kAxisLabelBrush,
                textX, textY);
        }

        /// <summary>
        /// Updates range bar positions from current positions
        /// </summary>
        /// <param name="rect">Rectangle area to draw in</param>
        private void updateRangeBarPositions(ref Rectangle rect)
        {
            int i, val;
            int cMin;
            float axisHeight;
            int axisMin;
            float axisMax;
            double xTotalHistogramWidth;
            double xOffset;

            // Compute axis offset coordinate corrections for
            // histogram to axis coordinate transformation.
            cMin = rect.X + 1;
            // Pixels per histogram bin. Example: 256 bins with rect.Width 257 gives 255 / 255 = 1,
            // so position 128 lands at rect.X + 1 + 128.
            xOffset = histogramPosToAxisPos(ref rect, 1);

            // Move bar line positions uses axis display positions
            for (i = 0; i < _rangeBarPositions.getCurrentNumOfValues(); i++)
            {
                // Use axis x positions at the first
                xTotalHistogramWidth = (_rangeBarPositions.getValue(i) * xOffset) + cMin;
                _rangeBarLines[i].setVerticalLinePosition((float)xTotalHistogramWidth);

                // Y coordinates are stationary
                axisHeight = rect.Y + 1;
                axisMin = rect.Y - 1;
                // Lines run from the first inner row to rect.Y + rect.Height - 1, the same bottom
                // row the bars start from.
                axisMax = rect.Height + axisMin;

                // Update pixel secondary member of the line
                _rangeBarLines[i].updateLineSpanFromImageMinMax(0, 0, axisHeight, axisMax);

                // #NOTICE# Inform parent ui
                if (_parent != null && _bUsingUserSelectableRange)
                {
                    val = _rangeBarPositions.getValue(i);
                    // This fires for each visible position on each repaint, even when the value is
                    // unchanged. Every mouse move repaints.
                    _parent.onGrayscaleBarValueChanged(i, val);
                }
            }
        }

        // ***********************
        // Mouse event handlers
        // ***********************

        /// <summary>
        /// Handle mouse moving event.
        /// </summary>
        /// <param name="sender">Event emitter</param>
        /// <param name="e">Mouse event information</param>
        private void handleMouseMoving(object sender, MouseEventArgs e)
        {
            if (_bEnabled && _bMouseEventsMasterEnable && isAnyBarLineVisible())
            {
                bool bDragging = false;
                bool bHandled = false;
                int x, hitPosX, delta;

                // Get draw rect
                Rectangle rect = new Rectangle();
                getHistogramDrawRect(ref rect);

                // Put cross pointer to direct user only within drawing area.
                if (rect.Contains(e.X, e.Y))
                {
                    // Do not search point if any other item is being dragged.
                    // It makes very bad movement with two or more dragging movements..
                    bDragging = isAnyBarLineSelected();

                    // Move existing lines for user
                    for (int i = 0; i < _rangeBarLines.Length; i++)
                    {
                        // Following code selects best slider bar for user to drag.
                        if (_rangeBarLines[i].IsSelected)
                        {
                            // Drag a bar line. Compute new position of the bar:
                            // 1) x is offset to the front, x=0 position is at the frist limit.
                            // 2) then limits are computed from mouse position to histogram scale.
                            hitPosX = xMouseToAxisPos(e.X, ref rect);
                            // hitPosX is clamped to 0..rect.Width - 2, so x stays within 0..bins -
                            // 1. Example: 256 bins with width 257 maps pixel 100 to bin 100.
                            x = (int)Math.Floor(xAxisPosToHistogramPos(ref rect, hitPosX));

                            // Accepted histogram drawing area axis position. Update new value
                            _rangeBarPositions.setValueButKeepValueOrder(i, x);

                            _xAxisDebugPos = hitPosX;
                            bHandled = true;
                            // Only the selected line moves per event.
                            break;
                        }
                        else if (!bDragging)
                        {
                            if (_rangeBarLines[i].IsVisible)
                            {
                                // Use pixel positions to accuracy locate pointer.
                                int hitX = xMouseToAxisPos(e.X, ref rect);
                                float posX = e.X;
                                // This is the distance in pixels between the pointer and the line,
                                // compared against kLinePickThreshold.
                                delta = (int)Math.Abs(posX - _rangeBarLines[i].X1);
                                if (hitX >= 0 && delta <= Styles.kLinePickThreshold)
                                {
                                    // Use hand pointer
                                    this.Cursor = Cursors.Hand;
                                    bHandled = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Use arrow image when no bar line is hit or outside of histogram drawing area.
                if (!bHandled)
                    this.Cursor = Cursors.Default;

                // Cause repaint
                Invalidate();
            }
        }

        /// <summary>
        /// Handle mouse down event.
        /// </summary>
        /// <param name="sender">Event emitter.</param>
        /// <param name="e">Mouse event information.</param>
        private void handleMouseDown(object sender, MouseEventArgs e)
        {
            if (_bEnabled && _bMouseEventsMasterEnable && isAnyBarLineVisible())
            {
                int i;
                int x = e.X;

                // Get draw rect
                Rectangle rect = new Rectangle();
                getHistogramDrawRect(ref rect);

                // Deselect all items
                for (i = 0; i < _rangeBarLines.Length; i++)
                    _rangeBarLines[i].IsSelected = false;

                // Test if position hits any of the bars
                for (i = 0; i < _rangeBarPositions.getCurrentNumOfValues(); i++)
                {
                    if ( _rangeBarLines[i].IsVisible &&
                        ((int)Math.Abs((float)(x - _rangeBarLines[i].X1)) <= Styles.kLinePickThreshold) &&
                        rect.Contains(e.X, e.Y))
                    {
                        // Select a bar line the code
                        _rangeBarLines[i].IsSelected = true;

                        // Use hand pointer
                        this.Cursor = Cursors.Hand;
                        // The first hit wins, so with overlapping lines the lowest index is
                        // picked.
                        break;
                    }
                }

                // Cause repaint
                Invalidate();
            }
        }

        /// <summary>
        /// Handle mouse up event.
        /// </summary>
        /// <param name="sender">Event emitter.</param>
        /// <param name="e">Mouse event information.</param>
        private void handleMouseUp(object sender, MouseEventArgs e)
        {
            // Visibility is not tested here, so a drag always ends and the cursor resets on mouse
            // up.
            if (_bEnabled && _bMouseEventsMasterEnable)
            {
                // Deselect all items
                for (int i = 0; i < _rangeBarLines.Length; i++)
                    _rangeBarLines[i].IsSelected = false;

                // Use normal pointer
                this.Cursor = Cursors.Default;

                // Cause repaint
                Invalidate();
            }
        }

        // ***********************************
        // Axis and histogram data conversions
        // ***********************************

        /// <summary>
        /// Convert x xAxisPos position to x histogram position taking in mind
        /// histogram change in axis rect.X + 1
        /// </summary>
        /// <param name="xAxisPos">X axis position to convert.</param>
        /// <returns>X histogram position which must be halfed when used in array element selection.</returns>
        private double xAxisPosToHistogramPos(ref Rectangle rect, double xAxisPos)
        {
            // Add 1 to width? Histogram returns elements one less in number.
            double width = rect.Width - 2;
            // This needs a non-null _histogram and rect.Width above 2. It is the inverse of
            // histogramPosToAxisPos.
            return (_histogram.getHistogramData().Length - 1) / width * xAxisPos;
        }

        /// <summary>
        /// Convert histogram x position  to x axis position taking in mind
        /// histogram change in axis rect.X + 1
        /// </summary>
        /// <param name="xHistPos">X histogram position to convert.</param>
        /// <returns>X axis position.</returns>
        private double histogramPosToAxisPos(ref Rectangle rect, double xHistPos)
        {
            // Add 1 to width? Histogram returns elements one less in number.
            double width = rect.Width - 2;
            // Example: 256 bins with rect.Width 257 gives 255 / 255 * xHistPos, one pixel per bin.
            return width / (_histogram.getHistogramData().Length - 1) * xHistPos;
        }

        /// <summary>
        /// Convert x mouse event coordinate to x axis position.
        /// </summary>
        /// <param name="xMouse">X position in graphics drawing region.</param>
        /// <param name="rect">Rectangle to use when drawing.</param>
        /// <returns>Converted x axis pos where x=0 is minimum x axis position.</returns>
        private int xMouseToAxisPos(int xMouse, ref Rectangle rect)
        {
            // Example: with rect.X 15 and width 270, mouse x 10 gives 0 and mouse x 400 gives 268.
            return Math.Min(Math.Max(xMouse - rect.X - 1, 0), rect.Width - 2);
        }

        /// <summary>
        /// Check is any bar line visible.
        /// </summary>
        /// <returns>Is any of bar lines visible.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool isAnyBarLineVisible()
        {
            for (int i = 0; i < _rangeBarLines.Length; i++)
            {
                if (_rangeBarLines[i].IsVisible)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Check is any bar line selected.
        /// </summary>
        /// <returns>Is any of bar lines selected.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool isAnyBarLineSelected()
        {
            for (int i = 0; i < _rangeBarLines.Length; i++)
            {
                if (_rangeBarLines[i].IsSelected)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Updates visibility of bars by given number of ranges.
        /// </summary>
        /// <param name="barPositions">If i is less than number of
        /// ranges then bar is visible.</param>
        private void updateBarsVisibility(NumberLine barPositions)
        {
            for (int i = 0; i < _rangeBarLines.Length; i++)
            {
                // A line shows only in user-selectable mode and only for an index below the
                // current position count.
                _rangeBarLines[i].IsVisible =
                    _bUsingUserSelectableRange && i < barPositions.getCurrentNumOfValues();
                if (_rangeBarLines[i].IsVisible == false)
                {
                    // Hidden lines are deselected so a drag cannot continue on a line the user
                    // cannot see.
                    _rangeBarLines[i].IsSelected = false;
                }
            }
        }
    }
}
