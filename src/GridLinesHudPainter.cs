using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace IXVAVIO
{
    /// <summary>
    /// Draws HUD text with the font and brush set beforehand; both stay null until set.
    /// </summary>
    public class GridLinesHudPainter
    {
        public GridLinesHudPainter()
        {
            _txtFont = null;
            _txtBrush = null;
            _cell = new GridLinesHudText();
            _txtProps = new StringFormat();
            _txtProps.Alignment = StringAlignment.Near;
            _txtProps.LineAlignment = StringAlignment.Center;
        }

        public void setTextFont(Font font) { _txtFont = font; }

        public Font getTextFont() { return _txtFont; }

        public void setTextBrush(Brush brush) { _txtBrush = brush; }

        public Brush getTextBrush() { return _txtBrush; }

        public void setDebugRectPen(Pen pen) { _rectPen = pen; }

        // GDI+ focus - only a few lines of GridLines may have render heavy mode set as they are heavy on CPU!
        public void drawTextBlock(GridLinesHudText txt, ref Rectangle viewRect, Graphics g) //  GridLinesHudText
        {
            TextRenderBox refBox = null;
            CompositionModeSwitcher allowTransparentText = null;

            // Nothing is drawn for empty text, or when the text cannot fit into viewRect at all.
            if (false == txt.isEmpty())
            {
                this.getTextRenderBox(ref refBox, txt, ref viewRect, g);
                if (false == refBox.isEmpty())
                {
                    // SourceOver blends the text over the existing pixels instead of replacing
                    // them. The switcher is disposed right after the draw.
                    using (allowTransparentText = new CompositionModeSwitcher(CompositingMode.SourceOver, g))
                    {
                        PointF rfEmptyText = refBox.TopCorner;
                        g.DrawString(txt.getString(), _txtFont, _txtBrush, rfEmptyText, StringFormat.GenericTypographic);
                    }
                }
            }
        }


        // computes coords of box to show 1 text entry in TextRenderBox
        public void getTextRenderBox(ref TextRenderBox e, GridLinesHudText txt, ref Rectangle viewRect, Graphics g)
        {

            if (txt.isEmpty())
            {
                e = new TextRenderBox();
            }
            else
            {
                SizeF measure; // for text
                SizeF im = g.MeasureString(txt.getString(), _txtFont, new PointF(viewRect.X, viewRect.Y), StringFormat.GenericTypographic);
                // The extra 6 px of width matches measureString, so italic overhang is not
                // clipped.
                SizeF im2 = new SizeF(im.Width + 6, im.Height);
                measure = im2;
                PointF topLeftCorner = new PointF(0, 0);
                Point txtPoint = new Point();
                float ptx; float pty;
                
                txtPoint = txt.getCornerPosition();
                pty = txtPoint.Y; ptx = txtPoint.X;
                PointF pt = new PointF(ptx, pty);


                #region text_of_row_block_were_already_sure_is_somewhere_in_parent_rect

                // try if measure text fits into rect when positioned on 'pos'
                // WHY: because we want it never in a faded out area (if it lies at the border of the displayed rect)
                switch (txt.getPlacement())
                {
                    // LeftBelow takes the corner as the text's top-right: corner (100,20) with
                    // width 46 gives top-left (54,20).
                    case GridLinesHudText.Placement.LeftBelow:
                        topLeftCorner = new PointF(pt.X - measure.Width, pt.Y + 0);
                        break;

                    case GridLinesHudText.Placement.RightAbove:
                        // RightAbove takes the corner as the text's bottom-left.
                        topLeftCorner = new PointF(/* X ok */ pt.X, pt.Y - measure.Height);
                        break;

                    case GridLinesHudText.Placement.LeftAbove:
                        // LeftAbove takes the corner as the text's bottom-right.
                        topLeftCorner = new PointF(pt.X - measure.Width, pt.Y - measure.Height);
                        break;

                    default:
                    case GridLinesHudText.Placement.RightBelow:
                        // RightBelow and any other placement use the corner as the top-left.
                        topLeftCorner = pt;
                        break;

                }

                bool inLimits = moveTextIntoViewRect(ref topLeftCorner, measure, ref viewRect);

                #endregion

                // Text too large for viewRect on either axis yields an empty box, which
                // drawTextBlock treats as nothing to draw.
                if (false == inLimits)
                {
                    e = new TextRenderBox();
                }
                else
                {
                    e = new TextRenderBox(topLeftCorner, measure);
                }
            }
        }

        // ! no error check done. user must check if grid lines are valid by tbl.isDefined() !
        public void drawTableBlock(GridHudTextTable tbl, Point pt, Graphics g)
        {
            CompositionModeSwitcher allowTransparentText = null;
            // tbl.translateTo moves the table's cells in place, so each call needs fresh layout
            // positions. Calling twice with the same table adds pt twice.
            using (allowTransparentText = new CompositionModeSwitcher(CompositingMode.SourceOver, g))
            {
                tbl.getTextBlockBounds(); // careful
                tbl.translateTo(pt); // forget grid setting pos, it is relative to image debugger draws to _VIRTUAL_ Size()
                GridLinesHudText[] row;
                // This is -1 for an undefined table, so the loop then runs zero times.
                int maxRows = tbl.getNumberOfRows(); // faster not to compute it very loop cycle 
                for (int idxRow = 0; idxRow < maxRows; ++idxRow)
                {
                    row = tbl.getRow(idxRow);
                    if (tbl.isEmptyRow(idxRow)) { continue; }
                    for (int iCol = row.Length - 1; iCol >= 0; --iCol)
                    {
                            GridLinesHudText cell = row[iCol]; // performance
                        String txt = cell.getString();
                        PointF pos = cell.getCornerPosition();

                        // Corner positions are drawn directly as top-left here, without the
                        // placement offset or view-rect fit that getTextRenderBox applies.
                        g.DrawString(txt, _txtFont, _txtBrush, pos, StringFormat.GenericTypographic);
                    }
                }
            }
        }


        // converts a System.Drawing.Point type into a System.Drawing.PointF type
        private PointF toPointF(System.Drawing.Point point)
        {
            PointF converted = new PointF();
            converted.Y = point.Y;
            converted.X = point.X;
            return converted;
        }

        private PointF toPointF(int x, int y)
        {
            PointF converted = new PointF(x, y);
            return converted;
        }


        private SizeF measureString(string txt, Font font, PointF ptTopLeft, Graphics g)
        {
            SizeF sz = new SizeF();

            SizeF szf = g.MeasureString(txt, font, ptTopLeft, StringFormat.GenericTypographic);
            sz.Width = szf.Width + 6; // hack/fix: avoid clipping for some fonts (italic style!)
            sz.Height = szf.Height;

            return sz;
        }

        // moves coords to fit a range
        // @param cBegin: first point (in/out - modifies),   cEnd: second point,   coordMin: overall range to keep in,   coordMax: overall range to keep in
        // => modifies cBegin, cEnd so that (cBegin,cEnd) lies within (min,max) range    -    modifies cEnd if range is exceeded so that size (cEnd=cBegin+sz) stays the same
        bool makeCoordIntoRange(ref int cBegin, int cEnd, int coordMin, int coordMax)
        {
            // Ends are inclusive, so the span is cEnd - cBegin + 1. A span larger than the range
            // returns false and leaves cBegin unchanged. Example: in range 0..639, span 601..650
            // (50 px) moves cBegin to 590, and -5..44 moves it to 0.
            int posBegin = cBegin;

            // check if 'border out'
            if (posBegin >= coordMin && cEnd <= coordMax)
            {
                // dont touch coordinate
                return true;
            }

            // size > range. to age to x-boundary of parent rect? (but exceeds y-boundary)
            // no. fully exceeds x AND y boundary
            int dim = cEnd - posBegin + 1;
            int mCoordDimGap = (coordMax - coordMin + 1);
            if (dim > mCoordDimGap)
            {
                return false;
            }


            if (posBegin < coordMin) { cBegin = coordMin; }
            else if (cEnd > coordMax) { cBegin = coordMax - dim + 1; /* ok, cEnd is relative to cBegin and cant be modified */ }

            return true;
        }


        // moves pt so that text 'textDim' lies inside range 'viewRect'
        // @return true if found for second try to ideal placement of textbox
        bool moveTextIntoViewRect(ref PointF pt, SizeF txtDim, ref Rectangle viewRect)
        {
            // Positions and sizes are truncated to ints. X and y are fitted independently, each by
            // the same rule as makeCoordIntoRange. pt is written only at the end, so a false
            // return leaves it untouched even when x had already been fitted.
            int xMin = viewRect.Left;
            int xMax = viewRect.Right;
            int xTextBegin = (int)pt.X;
            int xTextEnd = (int)txtDim.Width + xTextBegin - 1;
            int xBegin = xTextBegin;
            if (xTextBegin < xMin || xTextEnd > xMax)
            { // coord within
                int txtWidthBefore = xTextEnd - xTextBegin + 1;
                if (txtWidthBefore <= (xMax - xMin + 1))
                {
                    // range ok, width ok   (x,xEnd) in (xMin,xMax)
                    if (xTextBegin < xMin)
                    {
                        xTextBegin = xMin;
                    }
                    else if (xTextEnd > xMax)
                    {
                        xTextBegin = xMax - txtWidthBefore + 1;
                    }
                }
                else
                {
                    return false;//  not fitting at all - width too large
                }
            }


            int yMin = viewRect.Top;
            int yMax = viewRect.Bottom;
            int yTextBegin = (int)pt.Y;
            int yTextEnd = (int)txtDim.Height + yTextBegin - 1;
            int yBegin = yTextBegin;
            if (yTextBegin < yMin || yTextEnd > yMax)
            { // coord within
                int txtHeightBefore = yTextEnd - yTextBegin + 1;
                if (txtHeightBefore <= (yMax - yMin + 1))
                {
                    // range ok, width ok   (x,xEnd) in (xMin,xMax)
                    if (yTextBegin < yMin)
                    {
                        yTextBegin = yMin;
                    }
                    else if (yTextEnd > yMax)
                    {
                        yTextBegin = yMax - txtHeightBefore + 1;
                    }
                }
                else
                {
                    return false;// not fitting at all - width too large
                }
            }

            if (xBegin != xTextBegin || yBegin != yTextBegin)
            {
                // not worst case. we could fit the text into range (with width+height), so use adjusted members
                pt.X = xTextBegin;
                pt.Y = yTextBegin;
            }

            return true;
        }

        private Font _txtFont;
        private Brush _txtBrush;
        private Pen _rectPen;

        private GridLinesHudText _cell;
        private StringFormat _txtProps;
    }
}
