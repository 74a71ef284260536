/*
 * Bundles the pen, brush and font used to render display list items; clone builds a new instance
 * from clones of all three.
 */
using System.Drawing;

namespace IXVAVIO
{
    public class DrawItemStyles
    {
        public Pen PenLines;
        public Brush TxtBrush;
        public Font TxtFont;

        public DrawItemStyles(Pen penLines, Brush brush, Font font)
        {
            PenLines = penLines;
            TxtBrush = brush;
            TxtFont = font;
        }

        public DrawItemStyles clone()
        {
            return new DrawItemStyles((Pen)PenLines.Clone(), (Brush)TxtBrush.Clone(), (Font)TxtFont.Clone());
        }
    }
}
