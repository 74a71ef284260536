/*
 * Display list entry for a text string placed at a relative top-left corner, holding its measured
 * size and an index into TextBitmapsCache. A zero size means there is nothing to draw, and both
 * render paths then return early. updateTextAndTopCorner sets that state for null or whitespace
 * text. The raw-image path fetches the cached bitmap for its index, refreshes it with the current
 * text, font and brush, and blits it at the pixel corner. The Bitmap path draws the string
 * directly with Graphics.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public partial class TextItem : DisplayListItem
    {
        string _txt;
        PointF _ptTopCorner;
        SizeF _txtDimensions;
        int _idxOrder;

        /// <summary>
        /// The corner and size stay at zero, so both render calls do nothing.
        /// </summary>
        public TextItem()
        {
            _txt = string.Empty;
        }

        // ptTopCorner in relative image coordinates [0, 1]; idxOrder: index of the text in its display list (the TextBitmapsCache slot)
        public TextItem(string txt, PointF ptTopCorner, SizeF txtDimensions, int idxOrder)
        {
            _txt = txt;
            _ptTopCorner = ptTopCorner;
            _txtDimensions = txtDimensions;
            _idxOrder = idxOrder;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isEmpty()
        {
            // Checks only the text, so whitespace text set through the constructor counts as
            // non-empty even though updateTextAndTopCorner would clear it.
            return string.IsNullOrEmpty(_txt);
        }

        public void updateTextAndTopCorner(string text, PointF ptCorner, DrawItemStyles styles, Graphics g)
        {
            // For null or whitespace text the corner is not updated and the old one is kept.
            if (!string.IsNullOrWhiteSpace(text))
            {
                _txt = text;
                _ptTopCorner = ptCorner;
                // The size is remeasured for the new text, so the empty-size check in render
                // reflects the change.
                _txtDimensions = Module1.MeasureTextWithPadding(_txt, styles.TxtFont, g);
            }
            else
            {
                _txt = string.Empty;
                _txtDimensions = new SizeF(0.0f, 0.0f);
            }
        }

        public override unsafe void render(DrawItemStyles styles, RawImage* pImg, TextBitmapsCache cache)
        {
            // SizeF.IsEmpty is true only when both width and height are 0.
            if (_txtDimensions.IsEmpty)
                return;

            var maxCoords = getImgMaxCoords(pImg);
            Point ptImg = pointToImgCoords(maxCoords, _ptTopCorner);

            // The slot is the index DisplayList assigned when the text was added.
            TextBitmap bmp = cache.getTextBitmapByIndex(_idxOrder);
            
            bmp.getNewCachedText(_txt, styles.TxtFont, styles.TxtBrush);
            // Only the top-left corner is clamped to the image; the text itself may extend past
            // the right or bottom edge.
            Blitter.blit(bmp, ptImg, pImg);
        }

        public override void render(Bitmap bmp, DrawItemStyles styles, Graphics g)
        {
            if (_txtDimensions.IsEmpty)
                return;

            var maxCoords = getImgMaxCoords(bmp);

            var ptImgToSize = pointToImgCoords(maxCoords, _ptTopCorner);
            // The position is truncated to whole pixels before it is widened back to PointF.
            PointF ptImg = (PointF)ptImgToSize;
            g.DrawString(_txt, styles.TxtFont, styles.TxtBrush, ptImg);
        }

        public override string ToString()
        {
            return _txt;
        }
    }
}
