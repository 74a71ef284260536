// Stand-in for the NPlot chart library (NPlot and NPlot.Windows, not served on NuGet), with only the members that
// AbstractChart uses. The WinForms PlotSurface2D paints its drawables plainly: the plot background, the grid, the line
// plots (values against numbers or DateTime ticks) and the horizontal lines, scaled to the axes' world ranges.
// Titles and legends are kept but not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NPlot
{
    public interface IDrawable
    {
        void Draw(Graphics g, Rectangle area, Axis xAxis, Axis yAxis);
    }

    public abstract class Axis
    {
        public double WorldMin { get; set; }
        public double WorldMax { get; set; }

        // Pixel position of a world value along a length
        internal float toPixel(double value, int length)
        {
            double range = WorldMax - WorldMin;
            return range > 0.0 ? (float)((value - WorldMin) / range * length) : 0f;
        }
    }

    public class LinearAxis : Axis
    {
    }

    // World values are DateTime ticks
    public class DateTimeAxis : Axis
    {
    }

    public class PlotSurface2D
    {
        public enum XAxisPosition { Top }
        public enum YAxisPosition { Left }
    }

    public class Legend
    {
        public enum Placement { Inside }

        public Placement VerticalEdgePlacement { get; set; }
        public Placement HorizontalEdgePlacement { get; set; }
        public int NumberItemsVertically { get; set; }
        public int YOffset { get; set; }

        /// <summary>
        /// Empty in this stub, and the legend is never drawn; in NPlot this attaches the legend to
        /// the given axes of the surface.
        /// </summary>
        public void AttachTo(PlotSurface2D.XAxisPosition xPos, PlotSurface2D.YAxisPosition yPos)
        {
        }
    }

    public class Grid : IDrawable
    {
        public enum GridType { None, Coarse, Fine }

        public GridType VerticalGridType { get; set; }
        public GridType HorizontalGridType { get; set; }

        /// <summary>
        /// Splits the area into 5 or 10 equal parts whatever the axes' world ranges; NPlot instead
        /// places its grid lines at the axes' tick marks.
        /// </summary>
        public void Draw(Graphics g, Rectangle area, Axis xAxis, Axis yAxis)
        {
            using (Pen pen = new Pen(Color.LightGray))
            {
                int vLines = VerticalGridType == GridType.None ? 0 : (VerticalGridType == GridType.Fine ? 10 : 5);
                int hLines = HorizontalGridType == GridType.None ? 0 : (HorizontalGridType == GridType.Fine ? 10 : 5);
                for (int i = 1; i < vLines; i++)
                {
                    int x = area.Left + area.Width * i / vLines;
                    g.DrawLine(pen, x, area.Top, x, area.Bottom);
                }
                for (int i = 1; i < hLines; i++)
                {
                    int y = area.Top + area.Height * i / hLines;
                    g.DrawLine(pen, area.Left, y, area.Right, y);
                }
            }
        }
    }

    public class LinePlot : IDrawable
    {
        // Lists of the values and of their abscissas (numbers or DateTime)
        public object OrdinateData { get; set; }
        public object AbscissaData { get; set; }
        public Pen Pen { get; set; } = Pens.Black;
        public string Label { get; set; }

        public void Draw(Graphics g, Rectangle area, Axis xAxis, Axis yAxis)
        {
            IList values = OrdinateData as IList;
            IList abscissas = AbscissaData as IList;
            if (values == null || values.Count < 2)
            {
                return;
            }
            List<PointF> points = new List<PointF>();
            for (int i = 0; i < values.Count; i++)
            {
                object a = abscissas != null && i < abscissas.Count ? abscissas[i] : (object)(double)i;
                double x = a is DateTime ? ((DateTime)a).Ticks : Convert.ToDouble(a);
                points.Add(new PointF(area.Left + xAxis.toPixel(x, area.Width),
                                      area.Bottom - yAxis.toPixel(Convert.ToDouble(values[i]), area.Height)));
            }
            g.DrawLines(Pen, points.ToArray());
        }
    }

    public class HorizontalLine : IDrawable
    {
        public double OrdinateValue { get; set; }
        public Pen Pen { get; set; }
        public string Label { get; set; }
        public float LengthScale { get; set; } = 1f;
        public bool ShowInLegend { get; set; }

        public HorizontalLine(double ordinateValue, Pen pen)
        {
            OrdinateValue = ordinateValue;
            Pen = pen;
        }

        public void Draw(Graphics g, Rectangle area, Axis xAxis, Axis yAxis)
        {
            float y = area.Bottom - yAxis.toPixel(OrdinateValue, area.Height);
            float margin = area.Width * (1f - LengthScale) / 2f;
            g.DrawLine(Pen, area.Left + margin, y, area.Right - margin, y);
        }
    }
}

namespace NPlot.Windows
{
    public class PlotSurface2D : System.Windows.Forms.Control
    {
        private readonly List<IDrawable> _drawables = new List<IDrawable>();

        public Color PlotBackColor { get; set; } = Color.White;
        public Axis XAxis1 { get; set; }
        public Axis YAxis1 { get; set; }
        public Legend Legend { get; set; }
        public int LegendZOrder { get; set; }
        public SmoothingMode SmoothingMode { get; set; }

        public void Clear()
        {
            _drawables.Clear();
            XAxis1 = null;
            YAxis1 = null;
            Legend = null;
        }

        public void Add(IDrawable drawable)
        {
            _drawables.Add(drawable);
        }

        /// <summary>
        /// Paints only the background and the drawables, clipped to the area 10 pixels in from each
        /// edge; NPlot also draws the axes with their ticks and labels, the title and the legend.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle area = new Rectangle(10, 10, Math.Max(1, Width - 20), Math.Max(1, Height - 20));
            e.Graphics.SmoothingMode = SmoothingMode;
            using (Brush brush = new SolidBrush(PlotBackColor))
            {
                e.Graphics.FillRectangle(brush, area);
            }
            if (XAxis1 == null || YAxis1 == null)
            {
                return;
            }
            e.Graphics.SetClip(area);
            foreach (IDrawable drawable in _drawables)
            {
                drawable.Draw(e.Graphics, area, XAxis1, YAxis1);
            }
        }
    }
}
