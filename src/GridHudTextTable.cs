using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;


namespace IXVAVIO
{
    /// <summary>
    /// Table of HUD text cells laid out right to left. The table's right edge is at x=0, so after
    /// doLayout each cell corner holds the top-left of its text, with a negative x and a y that
    /// grows row by row. The arrays are sized once here and never resized.
    /// </summary>
    public class GridHudTextTable
    {
        public GridHudTextTable(int numRows, int numCols)
        {
            _bounds = new Size(0, 0);
            _idxCurrentRow = -1;
            _numCols = numCols;
            _fixedLastCellWidth = -1;
            _table = new GridLinesHudText[numRows][];
            for (int iRow = 0; iRow < _table.Length; ++iRow)
            {
                _table[iRow] = new GridLinesHudText[numCols];
                for (int iCol = 0; iCol < _table[iRow].Length; ++iCol)
                {
                    _table[iRow][iCol] = new GridLinesHudText();
                    _table[iRow][iCol].setPlacement(GridLinesHudText.Placement.LeftBelow);
                }
            }
        }


        // does NOT change: rows, cols. 
        /* reset state for new building:
         * - bounds = 0,0
         * - idxCurrentRow = -1
         * - all items: text to empty, position to 0,0
         */
        public void reset()
        {
            _bounds = new Size(0, 0);
            _idxCurrentRow = -1;
            foreach (GridLinesHudText[] row in _table)
            {
                foreach (GridLinesHudText cell in row)
                {
                    cell.setString("");
                    cell.setCornerPosition(0, 0);
                }
            }
        }

 
        /// <summary>
        /// col must be below numCols and the current row below numRows, otherwise the array index
        /// throws. The first addCell with no row started opens row 0.
        /// </summary>
        public void addCell(string txt, int col)
        {
            if (-1 == _idxCurrentRow) { _idxCurrentRow = 0; }
            _table[_idxCurrentRow][col].setString(txt);
        }


        /// <summary>
        /// Has no bound check. Called before any addCell, it moves from -1 to row 0, the same as
        /// the implicit start in addCell.
        /// </summary>
        public void nextRow()
        {
            _idxCurrentRow++;
        }

        // determine overall bounds of text block ("hull convexus")
        public Size doLayout(Font font, Graphics g)
        {
            int offsetWithinRow_widthOfCellsBefore;
            int rowHeight;
            int yOffset;
            int idx_row;
            int idx_col;
            int lastCellAdjustment;
            Size textBounds;
            string txt;

            _bounds = new Size(0, 0);

            int idxCurRow = _idxCurrentRow;
            // Nothing added yet: bounds stay 0,0 and no cell position is touched.
            if (-1 == idxCurRow) { return _bounds; }


            yOffset = 0;
            idx_row = 0;
            rowHeight = 0;

            // Only rows 0..current are laid out. Later rows keep whatever corner positions they
            // had.
            for (; idx_row <= idxCurRow; ++idx_row)
            {
                offsetWithinRow_widthOfCellsBefore = 0;
                lastCellAdjustment = 0;
                // Starts far below any real height so the first Max takes the first measured
                // height.
                rowHeight = -1000000000;

                GridLinesHudText[] row = _table[idx_row];

                bool bIsEmpty = isEmptyRow(row);
                // Goes right to left, so each cell's x is the negative sum of its own width and
                // every width to its right.
                for (idx_col = row.Length - 1; idx_col >= 0; --idx_col)
                {
                    txt = row[idx_col].getString();
                    // An all-empty row is measured as "X" so it still takes one line of height and
                    // the rows below keep their place.
                    if (bIsEmpty) { txt = "X"; }

                    textBounds = measureString(txt, font, g);
                    row[idx_col].setMeasureSize(textBounds);

                    // With a fixed last-cell width, the last column moves only by its measured
                    // width, and the shortfall is added to the next cell's shift. Example: fixed
                    // 60, last text 40, next cell 30 gives the last cell x=-40 and the next
                    // x=-40-30-20=-90, as if the last cell were 60 wide. A last text wider than
                    // the fixed width adds nothing.
                    if (idx_col == row.Length - 1 && _fixedLastCellWidth > -1)
                    {
                        // 20200722: LastCellWidth (which comes from row tilting) promotes alignment of top right corner of all empty rows (big gridlines)
                        //           but text cells change size here dependening on their length, so their top right CORNER has no fixed pos (left relative to top right  )
                        offsetWithinRow_widthOfCellsBefore -= textBounds.Width;
                        int wdelta = _fixedLastCellWidth - textBounds.Width;
                        lastCellAdjustment = (wdelta <= 0) ? 0 : wdelta;

                    }
                    else
                    {
                        offsetWithinRow_widthOfCellsBefore -= textBounds.Width + lastCellAdjustment;
                        lastCellAdjustment = 0;
                    }

                    // this v was my error from long ago - using fractional part in gridline hud coordinates causes invisible hud.
                    int yPos = (int)Math.Ceiling((float)yOffset);
                    int xPos = (int)Math.Ceiling((float)offsetWithinRow_widthOfCellsBefore);
                    row[idx_col].setCornerPosition( xPos, yPos);

                    rowHeight = Math.Max(rowHeight, textBounds.Height);  // assumption: all cells per row have same height - row height is max of all these heights
                    // Widest row so far, including any last-cell shortfall.
                    _bounds.Width = Math.Max(Math.Abs(offsetWithinRow_widthOfCellsBefore), _bounds.Width);

                }

                // row height differs from row to row this is why 'offsetWithinRow_widthOfCellsBefore' cant be shared globally
                yOffset += (rowHeight + 2); // 2 = pad px
                // The height includes the 2 px pad after the last row: two rows of height 14 sit
                // at y=0 and y=16, giving a block height of 32.
                _bounds.Height = Math.Max(yOffset, _bounds.Height);
            }

            return _bounds;
        }

        public Size getTextBlockBounds()
        {
            return _bounds;
        }


        // set to 2: only 2 hud table entries about world coords and plus 0.5 ratio are shown for aligning - with variable cell width!
        public void setFixedLastCellWidth(int width)
        {
            _fixedLastCellWidth = width;
        }

        public void setFixedLastCellWidthF(float width)
        {
            // Rounds up, so 57.3 becomes 58 and the fixed width is never narrower than requested.
            _fixedLastCellWidth = (int)Math.Ceiling(width);
        }

        // @return true: GridLines are not empty 
        public bool isDefined()
        {
            return (_idxCurrentRow > -1);
        }

        /// <summary>
        /// Shifts every cell in place, unused rows too. A second call adds pt again, so positions
        /// have to come from doLayout before each translate.
        /// </summary>
        public void translateTo(Point pt)
        {
            if (-1 == _idxCurrentRow) { return; }

            foreach (GridLinesHudText[] row in _table)
            {
                foreach (GridLinesHudText cell in row)
                {
                    Point curPos = cell.getCornerPosition();
                    cell.setCornerPosition(curPos.X + pt.X, curPos.Y + pt.Y);
                }
            }
        }

        // returns real 'rendeable' num of rows, not this arrays row
        public int getNumberOfRows()
        {
            int idx = _idxCurrentRow;
            // Returns -1 rather than 0 when nothing was added; a loop with idx < result then runs
            // zero times.
            if (-1 == idx) { return -1; }
            return idx + 1;
        }

        // return row textlist of table
        // note: performance critical - row ARE NOT COPIED!
        // @param  idxRow: 0-indexed row (could be invalid!)
        public GridLinesHudText[] getRow(int idxRow)
        {
            // Writes by the caller change the table's own cells.
            return _table[idxRow];
        }

        // @return: true if _all_ text strings of row are empty
        private bool isEmptyRow(GridLinesHudText[] row)
        {
            for (int i = 0; i < row.Length; ++i)
            {
                GridLinesHudText text = row[i];
                if (text.getString() != null && text.getString().Length > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public bool isEmptyRow(int idxRow)
        {
            // With nothing added, every index counts as empty, even one out of range. Otherwise an
            // index outside the table throws.
            if (_idxCurrentRow == -1) {return true;}
            return isEmptyRow(_table[idxRow]);
        }

        public Size measureString(string txt, Font font, Graphics g)
        {
            Size measure;
            // Both dimensions are rounded up so a cell is never smaller than its text: 37.2 x 13.6
            // becomes 38 x 14.
            SizeF  im = Module1.MeasureTextWithPadding(txt, font, g);

            int iMeasureHeight = (int)Math.Ceiling(im.Height);
            float floatWidth = im.Width;
            measure = new Size((int)Math.Ceiling(floatWidth), iMeasureHeight);

            return measure;
        }

        public SizeF measureStringF(string txt, Font font, Graphics g)
        {
            SizeF SzF = Module1.MeasureTextWithPadding(txt, font, g);
            return SzF;
        }

        // compute where to begin rendering text so it ends up in the corner of the img where 'pos' says 
        public Point getTopRightRenderRefPos(GridHudSettings.Position pos, Size imgSize, int margin)
        {
            // The returned x is where the block's right edge goes, since layout x values are
            // negative. For left corners it is width + margin, so the block's left edge lands at
            // margin.
            int posx, posy;

            Size szText = _bounds;

            switch (pos) // gets displayed in VISIBLE IMG! text dim REs takes into account
            {
                // each position gets a margin to the corner
                // text renders to the right and down from given pos returned by this switch
                case GridHudSettings.Position.TopLeft: // goal: located left top corner
                    posx = szText.Width + margin;
                    posy = margin;
                    break;

                case GridHudSettings.Position.BottomRight: //goal: located right corner bottom
                    posx = imgSize.Width - margin - 1;                          // -1: we display different from img coords: we can display right of resulting imgSize.Width x, but dont want partially
                    posy = imgSize.Height - margin - szText.Height - 1;
                    break;

                case GridHudSettings.Position.BottomLeft: // goal: located left corner bottom
                    posx = szText.Width + margin;
                    posy = imgSize.Height - margin - szText.Height - 1;
                    break;

                default:
                case GridHudSettings.Position.TopRight: // located right top corner
                    posx = imgSize.Width - margin - 1;
                    posy = margin;
                    break;
            }

            Point refPt = new Point(posx, posy);
            return refPt;
        }

        public DisplayList buildRenderableItemsList(GridHudSettings.Position pos, Size imgSize, DisplayList list)
        {
            Size szTxt = _bounds; // get bounds of text block: fixed for all frames

            // A block not strictly smaller than the image in both dimensions adds nothing to the
            // list.
            if (szTxt.Width >= imgSize.Width || szTxt.Height >= imgSize.Height) { return list; }

            Point topRight = getTopRightRenderRefPos(pos, imgSize, 4); // 4 =  pad: give some space to corner

            // Moves the table's cells in place. Calling again without a new doLayout shifts them a
            // second time.
            translateTo(topRight);

            int idxCurRow = _idxCurrentRow;
            if (-1 != idxCurRow)
            {
                for (int idxRow = 0; idxRow <= idxCurRow; ++idxRow) // for each row: arrange items from right to left, skipping empty rows
                {
                    GridLinesHudText[] row = _table[idxRow];
                    if (isEmptyRow(idxRow)) { continue; }
                    for (int iCol = row.Length - 1; iCol >= 0; --iCol)
                    {
                            GridLinesHudText               cell = row[iCol];
                        Point pt = cell.getCornerPosition();
                        Size item_dim = cell.getMeasuredSize();
                        TextRenderBox renderbox = new TextRenderBox(pt, item_dim);
                        list.addText(cell.getString(), renderbox);              
                    }
                }
                return list;
            }
            return list;
        }
        
        /* rounds up as i need results like: x=2, yet not so large like 2.342 (yields x=3 , ugly!)*/
        private int rnd(float pos)
        {
            return (int)Math.Ceiling(pos);
        }



        private Size _bounds; // table area

        private int _idxCurrentRow; // for building table. starts with 0 for first row. -1 is an invalid state
        private int _numCols;
        private GridLinesHudText[][]  _table;
        private int _fixedLastCellWidth; // optional (if == -1 then dont use, else enough pixels of last cell of each row are added to align it on the right)
    }
}
