using System.Drawing;

namespace IXVAVIO
{
    // One HUD text (a guide line's label or a cell of the HUD table): the string, the corner point it hangs on,
    // on which side of that point it is drawn and the size measured for it.
    public class GridLinesHudText
    {
        // Where the text lies relative to its corner point (see GridLinesHudPainter.getTextRenderBox)
        public enum Placement { LeftAbove, RightAbove, LeftBelow, RightBelow }

        public GridLinesHudText()
        {
            _text = "";
            _corner = new Point(0, 0);
            _placement = Placement.RightBelow;
            _measuredSize = new Size(0, 0);
        }

        public void setString(string text) { _text = (text != null) ? text : ""; }

        public string getString() { return _text; }

        public bool isEmpty() { return _text.Length == 0; }

        public void setCornerPosition(int x, int y) { _corner = new Point(x, y); }

        public void setCornerPosition(Point corner) { _corner = corner; }

        public Point getCornerPosition() { return _corner; }

        public void setPlacement(Placement placement) { _placement = placement; }

        public Placement getPlacement() { return _placement; }

        public void setMeasureSize(Size size) { _measuredSize = size; }

        public Size getMeasuredSize() { return _measuredSize; }

        private string _text;
        private Point _corner;
        private Placement _placement;
        private Size _measuredSize;
    }
}
