using System.Drawing;

namespace IXVAVIO
{
    public partial class TextRenderBox
    {
        public PointF TopCorner;  // top left of bbox
        public SizeF TxtDim;      /* width, height */

        // An empty box
        public TextRenderBox()
        {
        }

        public TextRenderBox(TextRenderBox other)
        {
            TopCorner = other.TopCorner;
            TxtDim = other.TxtDim;
        }

        public TextRenderBox(PointF ptCorner, SizeF dimensions)
        {
            TopCorner = ptCorner;
            TxtDim = dimensions;
        }

        public bool isEmpty()
        {
            // SizeF.IsEmpty is true only when width and height are both 0.
            return TxtDim.IsEmpty;
        }

        public void makeEmpty()
        {
            TxtDim.Width = TxtDim.Height = 0;
        }


        public Point getTopCornerInt()
        {
            // Casting truncates toward zero: 12.9 becomes 12 and -0.5 becomes 0.
            return new Point((int)TopCorner.X, (int)TopCorner.Y);
        }

        public Size getTxtDimensionsInt()
        {
            return new Size((int)TxtDim.Width, (int)TxtDim.Height);
        }

        // overloading this function does not work (cant create an empty box in consuming func) - why?
        public static void createEmptyBox(ref TextRenderBox e) 
        {
            // Replaces the caller's reference; the old box object is not changed.
            e = new TextRenderBox();
        }
    }
}
