/*
 * Collects drawing commands for an image of a given pixel size and stores each position as a
 * fraction of the width and height, so every item can later be rendered at any resolution. addLine
 * and addText append items in call order. Each text added gets the next value of a counter, which
 * TextItem uses as its slot in the text bitmap cache. getDrawCommands returns the live list, not a
 * copy.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class DisplayList
    {
        List<DisplayListItem> _displayList;
        Size _imgSize;
        float _xToRelative;
        float _yToRelative;
        int _idxTxtBlock;
               
        public DisplayList(Size imgSize)
        {
            _displayList = new List<DisplayListItem>();
            _imgSize = imgSize;

            // The reciprocals are computed once so each conversion is a multiplication; with a
            // width of 640, x = 320 maps to 0.5. A zero width or height makes the factor infinite.
            _xToRelative = (float)(1.0 / (float)imgSize.Width);
            _yToRelative = (float)(1.0 / (float)imgSize.Height);
            _idxTxtBlock = 0;
        }


        public void addLine(Line2D line)
        {
            // Null lines and lines whose end points are both (0,0) add nothing.
            if (line == null || !line.isDefined())
                return;

            PointF pt1 = line.getBegin();
            PointF pt1a = toRelativeCoords(pt1);

            PointF pt2 = line.getEnd();
            PointF pt2a = toRelativeCoords(pt2);

            var item = new LineItem(pt1a, pt2a);
            _displayList.Add(item);
        }

        public void addText(string txt, TextRenderBox renderBox)
        {
            // An empty box adds nothing and leaves the counter unchanged, so text indices stay
            // consecutive.
            if (renderBox.isEmpty())
                return;

            var point = toRelativeCoords(renderBox.TopCorner);
            var txtDim = renderBox.TxtDim;

            var item = new TextItem(txt, point, txtDim, _idxTxtBlock);
            _displayList.Add(item);

            // The counter is incremented after the item is built, so the first text gets index 0.
            ++_idxTxtBlock;
        }


        public PointF toRelativeCoords(PointF point)
        {
            var pointOut = new PointF((float)(_xToRelative * point.X), (float)(_yToRelative * point.Y));
            return pointOut;
        }


        public List<DisplayListItem> getDrawCommands()
        {
            return _displayList;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool hasCommands(DisplayList list)
        {
            return (list != null && list._displayList.Count > 0);
        }
    }
}
