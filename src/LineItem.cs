/*
 * Display list entry for a line segment stored in relative image coordinates. Both render paths
 * map the end points to pixels with the base class helpers. The raw-image path passes only the
 * pen's color to LineRenderer, so pen width and style take effect only in the Bitmap path through
 * Graphics.DrawLine.
 */
using System.Drawing;

namespace IXVAVIO
{
    public partial class LineItem : DisplayListItem
    {
        PointF _ptBegin;
        PointF _ptEnd;

        // Points in relative image coordinates [0, 1]
        public LineItem(PointF ptBegin, PointF ptEnd)
        {
            _ptBegin = ptBegin;
            _ptEnd = ptEnd;
        }

        public override unsafe void render(DrawItemStyles styles, RawImage* pImg, TextBitmapsCache cache)
        {
            var maxCoords = getImgMaxCoords(pImg);

            var pt1 = pointToImgCoords(maxCoords, _ptBegin);

            var pt2 = pointToImgCoords(maxCoords, _ptEnd);

            var c = styles.PenLines.Color;
            LineRenderer.drawLine(pt1, pt2, c, pImg);
        }

        public override void render(Bitmap bmp, DrawItemStyles styles, Graphics g)
        {
            Size maxCoords = getImgMaxCoords(bmp);
            var pt1 = pointToImgCoords(maxCoords, _ptBegin);
            var pt2 = pointToImgCoords(maxCoords, _ptEnd);

            g.DrawLine(styles.PenLines, pt1, pt2);
        }
    }
}
