/*
 * Keeps a set of eight user grid lines, four horizontal and four vertical, over a live image. It
 * moves, highlights, selects and rotates them from mouse input, saves and loads them through
 * AppConfig, and keeps them on the same image pixels when the frame size or camera ROI changes. It
 * also fills a HUD table with line positions and line-to-line distances, converted to user units
 * through GridSettings. Two rectangles, each stored as four Line2D edges, clip the lines: the UI
 * clip field for hit-testing and the image bounds for midpoints. Effects flips or mirrors raw gray
 * buffers in place, and defining DEBUG here keeps the Debug.Assert calls active.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Diagnostics;

namespace IXVAVIO
{


    public class GridLineOutViewComparer : Comparer<int>
    {
        /// <summary>
        /// Table that Compare looks indices up in; it must be set before any comparison or Compare
        /// dereferences null.
        /// </summary>
        private GridLine[] _allLines;
        public GridLineOutViewComparer(GridLine[] allLines) { _allLines = allLines; }
        public GridLineOutViewComparer() { _allLines = null; }
        public void setAllLines(GridLine[] allLines) { _allLines = allLines; }
        /// <summary>
        /// Both indices must be valid for _allLines, because each one is used directly as an array
        /// index.
        /// </summary>
        public override int Compare(int idxLineA, int idxLineB)
        {
            GridLine[] linesTbl = _allLines;
            GridLine gridLineB = linesTbl[idxLineB];
            GridLine gridLineA = linesTbl[idxLineA];
            // The visibility mismatch decides the order first; only lines of equal visibility fall
            // through to the index comparison.
            if (gridLineA.IsVisible && !gridLineB.IsVisible)
                return -1;
            else if (!gridLineA.IsVisible && gridLineB.IsVisible)
                return 1;
            else if (gridLineA.IsVisible && gridLineB.IsVisible)
                return idxLineA.CompareTo(idxLineB);
            else if (!gridLineA.IsVisible && !gridLineB.IsVisible)
                return idxLineA.CompareTo(idxLineB);
            return 0;

        }
        /// <summary>
        /// Sorts the index list in place against the given table, then clears the table again, so
        /// the comparer keeps no reference to the lines between sorts.
        /// </summary>
        public void sortLinesBySelf(List<int> outViewLines, GridLine[] allLinesTbl)
        {
            _allLines = allLinesTbl;
            outViewLines.Sort(this);
            _allLines = null;
        }
    }

    /* -----------------------------------------------------------
     * GridLineSelectGuard
     * 
     * RAII-utility class for automatically restoring grid line's selection state at the end
     * of the scope where the instance of this class is defined.
     */
    public class GridLineSelectGuard : IDisposable
    {
        /// <summary>
        /// The guarded line and the selection state it had before the guard changed it.
        /// </summary>
        private GridLine _line; // <-- for safe RAII drop at dtor
        private bool _bSelected;
        /// <summary>
        /// Saves the line's current selection, then forces it to bInitSelected until Dispose puts
        /// the saved value back. This lets a using block move a line as if it were selected without
        /// changing what the user sees selected.
        /// </summary>
        public GridLineSelectGuard(GridLine line, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bInitSelected)
        {
            _line = line;
            _bSelected = _line.IsSelected;
            _line.IsSelected = bInitSelected;
        }
        private void restoreSelection()
        {
            _line.IsSelected = _bSelected;
        }
        /// <summary>
        /// Only the disposing path restores the selection; no finalizer is declared here, so the
        /// restore happens only through an explicit Dispose or the end of a using block.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                _line.IsSelected = (_bSelected);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    public partial class ControllableGrid
    {
        /// <summary>
        /// Sentinel returned when a line has no part inside the image bounds; it sits far outside
        /// any real image.
        /// </summary>
        public static PointF INVALID_POINT = new PointF(-1e6f, -1e6F);
        /// <summary>
        /// Maximum distance in pixels between the mouse and a clipped line for that line to count
        /// as hit; updatePickingLine adds 5 more pixels to it.
        /// </summary>
        private static float LINE_HIGHLIGHT_LIMIT_PLX = 10f; // pixels, provides a ''target zone'' around a line where hit is detected when clicking on screen near the line 

        // User's selected grid-lines:
        private GridLine[] _userGridLines = null; // = _userGridHorizontals + _userGridVerticals
        /// <summary>
        /// The horizontal lines are H1..H4 and the verticals V1..V4, as created by createGridLines.
        /// _userGridLines holds the same objects, horizontals first, so a change through any array
        /// shows in all of them.
        /// </summary>
        private GridLine[] _userGridHorizontals = null;
        private GridLine[] _userGridVerticals = null;
        /// <summary>
        /// Boxed Size, or null until a size is loaded, set by updateImageSize or set from a ROI;
        /// updateImageSize treats null as "no previous size" and then skips rescaling.
        /// </summary>
        private System.ValueType _userGridPrevImgSize; // <-- width and height of the last used live image size (not necessarily same as prev grid view size, if grid lines have ben stretcher to match somehow to a new image size)
        private System.ValueType _userGridCurrImgSize;
        // ---------------------------------------------------------------------

        // Image origain and in UI REF-space (a point with translation between image and ROI to UI ref-coords):
        private System.ValueType _zeroOffsetImgSize;

        // Container for the ClipField rectangle lines:
        private Line2D[] _clipLines = null;
        private Line2D[] _imgBoundingLines = null; // Full Valvilor Image's bounding rect lines

        // Math Utility object:
        private Line2D _clipLine = new Line2D();
        /// <summary>
        /// Contact points of a clip; each caller passes in the tuple and line it needs, so repeated
        /// clips do not allocate.
        /// </summary>
        private Tuple<ContactPoint, ContactPoint> _clipContacts = Tuple.Create(new ContactPoint(), new ContactPoint());

        /// <summary>
        /// Receives the image-bounds clip from getMiddlePointOfImgBoundsClippedRotatedLine and
        /// stays readable afterwards through getMiddlePointImageClippingLine.
        /// </summary>
        private Line2D _imgClipLine = new Line2D();
        private Tuple<ContactPoint, ContactPoint> _imgClipContacts = Tuple.Create(new ContactPoint(), new ContactPoint());

        // Temporarly needed arrays for line placmennt at ClipField edges:
        private List<int> _linesOutTop = new List<int>(10);
        private List<int> _linesOutBot = new List<int>(10);
        private List<int> _linesOutLeft = new List<int>(10);
        private List<int> _linesOutRight = new List<int>(10);
        /// <summary>
        /// Shared comparer for the edge placement methods; it is not safe to use from two sorts at
        /// once, since sortLinesBySelf stores the table in it.
        /// </summary>
        private GridLineOutViewComparer _outViewComp = new GridLineOutViewComparer();
        private StreamWriter _log;
        /// <summary>
        /// Index of the line that addOrSelectNext*GridLine shows next; always kept inside its
        /// array's bounds.
        /// </summary>
        private int _idxGridHorizontal;
        private int _idxGridVertical;

        /// <summary>
        /// Stored as "width;height" by saveRect and parsed back in loadGridLines.
        /// </summary>
        private static string kImgSizeTag = "IMG_SIZE"; // config key IMAGE_PANEL_GRID_LINE_IMG_SIZE: the image size the lines were placed on

        /// <summary>
        /// Builds four horizontal and four vertical lines, joins them into one eight-element array
        /// with horizontals first, and allocates the two four-edge bounding arrays. The bounding
        /// edges stay undefined until updateBoundingClipLines and updateImagesBoundingClipLines
        /// give them a rectangle.
        /// </summary>
        public ControllableGrid()
        {
            _userGridHorizontals = createGridLines("H", GridLine.Orientation.Horizontal);
            _userGridVerticals = createGridLines("V", GridLine.Orientation.Vertical);
            _userGridLines = new GridLine[_userGridHorizontals.Length + _userGridVerticals.Length];
            _userGridHorizontals.CopyTo(_userGridLines, 0);
            _userGridVerticals.CopyTo(_userGridLines, _userGridHorizontals.Length);
            _clipLines = createNewLineArray(4);
            _imgBoundingLines = createNewLineArray(4);
        }

        // Loads the lines saved by saveGridLines and the image size they were placed on
        public void loadGridLines(AppConfig config, bool bGridLinesAllowed)
        {
            // Each line reads its own setting by tag and parses it; a missing setting is passed on
            // to parseValuesFromString as null.
            for (int idx = 0; idx < _userGridLines.Length; ++idx)
            {
                string lineConfig = config.ReadSetting(AppConfig.IMAGE_PANEL_GRID_LINE_ + _userGridLines[idx].Tag, null, true);
                _userGridLines[idx].parseValuesFromString(lineConfig, config, bGridLinesAllowed);
            }
            // The next line to add is the first hidden one, or the last index when all four are
            // visible.
            _idxGridHorizontal = findNextLineToAddIndex(_userGridHorizontals);
            _idxGridVertical = findNextLineToAddIndex(_userGridVerticals);

            // A missing setting becomes "" and fails the two-part check, so a bad or absent size
            // leaves _userGridPrevImgSize as it was. For example "1280;960" gives a Size of 1280
            // by 960.
            string[] size = (config.ReadSetting(AppConfig.IMAGE_PANEL_GRID_LINE_ + kImgSizeTag, null, true) ?? "").Split(';');
            int width, height;
            if (size.Length == 2 && int.TryParse(size[0], out width) && int.TryParse(size[1], out height))
                _userGridPrevImgSize = new Size(width, height);
        }

        // A frame of another size is shown: re-scale the lines placed on the previous size, update the image bounds
        public void updateImageSize(Size imgSize)
        {
            // With no earlier size, prevSize equals the new size, so no axis is rescaled and only
            // the spans are updated.
            Size prevSize = (_userGridPrevImgSize != null) ? (Size)_userGridPrevImgSize : imgSize;
            for (int idx = 0; idx < _userGridLines.Length; ++idx)
            {
                GridLine line = _userGridLines[idx];
                // Each axis is rescaled on its own and only when its previous length is positive
                // and differs. For example, going from 640x480 to 1280x480 rescales X only.
                if (prevSize.Width > 0 && prevSize.Width != imgSize.Width)
                    line.reScalePosX(imgSize.Width, prevSize.Width);
                if (prevSize.Height > 0 && prevSize.Height != imgSize.Height)
                    line.reScalePosY(imgSize.Height, prevSize.Height);
                // Spans are limited to the last valid pixel, so a 640-wide image gives an x range
                // of 0..639.
                line.updateLineSpanFromImageMinMax(0, imgSize.Width - 1, 0, imgSize.Height - 1);
            }
            // Storing the new size as both previous and current means a later call with the same
            // size changes nothing.
            _userGridPrevImgSize = imgSize;
            _userGridCurrImgSize = imgSize;
            updateImagesBoundingClipLines(new Rectangle(Point.Empty, imgSize));
        }

        // The camera ROI moved from prevRoi to newRoi: keep the lines on the same sensor pixels
        public void translateLinesToNewRoi(Rectangle prevRoi, Rectangle newRoi)
        {
            Point ptNewRoiTopLeft = newRoi.Location;
            for (int idx = 0; idx < _userGridLines.Length; ++idx)
            {
                GridLine line = _userGridLines[idx];
                // Lines with no position yet are left alone, since there is nothing to translate.
                if (line.IsPositionSet)
                {
                    PointF pivot = line.PointRotateCenter;
                    // Moves the rotation pivot from the old ROI's coordinates into the new ROI's,
                    // so it keeps pointing at the same sensor pixel.
                    roiToRoiTranslation(ref pivot, prevRoi, ref ptNewRoiTopLeft);
                    // The guard marks the line selected while updateLinePosition moves it, then
                    // restores its earlier selection.
                    using (GridLineSelectGuard guard = new GridLineSelectGuard(line, true))
                    {
                        line.updateLinePosition(pivot.X, pivot.Y);
                    }
                }
            }
            // Records the new ROI size as the previous image size, so the next updateImageSize
            // rescales from it.
            _userGridPrevImgSize = newRoi.Size;
        }

        // Fills the HUD table: the position of each visible line (unless only deltas are wanted) and the distances of the delta settings, in units
        public GridHudTextTable buildHudTable(GridSettings gridSettings, GridHudSettings hudSettings, GridHudTextTable table)
        {
            // A pixel-in-units factor is the reciprocal of GridSettings' unit-in-pixels value, for
            // example 0.25 for 4 pixels per unit, or 0 when that value is zero.
            string unit = gridSettings.getUnitLabel();
            string format = gridSettings.getGuideLineLabelNumberFormat();
            float xPixelInUnits = (float)gridSettings.getXPixelInUnits();
            float yPixelInUnits = (float)gridSettings.getYPixelInUnits();

            // The caller's table is cleared and refilled, then returned: first the position rows,
            // horizontals before verticals, then the delta rows.
            table.reset();
            if (!hudSettings.isShowOnlyDeltaValues())
            {
                // Horizontal lines measure a Y position, so they use the Y factor, and verticals
                // use the X factor.
                addLineHudTextRows(_userGridHorizontals, "", yPixelInUnits, unit, format, table);
                addLineHudTextRows(_userGridVerticals, "", xPixelInUnits, unit, format, table);
            }
            addLineHudDeltas(hudSettings.getLineDeltaDistSettings(), new PointF(xPixelInUnits, yPixelInUnits), unit, format, table);
            return table;
        }

        public GridLine[] getGridLines() { return _userGridLines; }
        public GridLine[] getHorizontalGridLines() { return _userGridHorizontals; }
        public GridLine[] getVerticalGridLines() { return _userGridVerticals; }

        public GridLine findGridLineByTag(string tag)
        {
            // Returns the first line whose tag matches exactly, or null; a null tag argument makes
            // Equals return false, not throw.
            foreach (var item in _userGridLines)
            {
                if (item.Tag.Equals(tag))
                    return item;
            }
            return null;
        }
        /// <summary>
        /// Fills the caller's two-element table with the lines for both tags, in their order in
        /// _userGridLines, not in argument order. It returns null, and leaves both slots null, when
        /// a tag is missing, both tags name the same line, or the lines differ in orientation.
        /// </summary>
        public GridLine[] findGridLinePairByTags(string tag1, string tag2, GridLine[] lineTbl)
        {
            lineTbl[0] = null;
            lineTbl[1] = null;
            int idxLine1 = -1;
            int idxLine2 = -1;
            for (int idx = 0; idx < _userGridLines.Length; ++idx)
            {
                // Only the first match is kept for each tag, so duplicate tags resolve to the
                // earliest line.
                if (idxLine1 == -1)
                    idxLine1 = _userGridLines[idx].Tag.Equals(tag1) ? idx : idxLine1;
                if (idxLine2 == -1)
                    idxLine2 = _userGridLines[idx].Tag.Equals(tag2) ? idx : idxLine2;
            } // END for( loop )

            if (idxLine1 >= 0 && idxLine2 >= 0 && idxLine1 != idxLine2)
            {
                // A horizontal paired with a vertical line has no distance here, so the pair is
                // rejected.
                if (_userGridLines[idxLine1].LineOrientation != _userGridLines[idxLine2].LineOrientation)
                    return null;
                if (idxLine1 < idxLine2)
                {
                    lineTbl[0] = _userGridLines[idxLine1];
                    lineTbl[1] = _userGridLines[idxLine2];
                }
                else
                {
                    lineTbl[0] = _userGridLines[idxLine2];
                    lineTbl[1] = _userGridLines[idxLine1];
                }
                return lineTbl;
            }

            return null;
        }
        /// <summary>
        /// Both bounding updates take a boxed Rectangle; unboxing anything else throws an
        /// InvalidCastException in updateBoundingLines.
        /// </summary>
        public void updateBoundingClipLines(System.ValueType rect)
        {
            updateBoundingLines(rect, _clipLines);
        }
        public void updateImagesBoundingClipLines(System.ValueType rect)
        {
            updateBoundingLines(rect, _imgBoundingLines);
        }

        // ===============================================================
        // Grid Lines:
        public void deselectAllGridLines()
        {
            deselectGridLines(_userGridLines);
        }
        public void unHighLightAllNonSelectedGridLines()
        {
            unHighLightNonSelectedGridLines(_userGridLines);
        }
        /// <summary>
        /// Offers the mouse position to every line and counts those that report a move; which lines
        /// move is decided inside GridLine.updateLinePosition.
        /// </summary>
        public int onMouseMoveGridLinePositions(float xMouse, float yMouse)
        {
            int countMovedLines = 0;
            for (int idx = 0; idx < _userGridLines.Length; ++idx)
            {
                if (_userGridLines[idx].updateLinePosition(xMouse, yMouse))
                    ++countMovedLines;
            }
            return countMovedLines;
        }
        /// <summary>
        /// The first visible, selected line only picks the orientation; the rotation step is then
        /// applied to all four lines of that orientation, hidden ones included.
        /// </summary>
        public void incSelectedGridLineRotation(int deltaRotation)
        {
            for (int idx = 0; idx < _userGridLines.Length; ++idx)
            {
                if (_userGridLines[idx].IsVisible && _userGridLines[idx].IsSelected)
                {
                    if (_userGridLines[idx].IsVertical)
                        incLineRotations(deltaRotation, _userGridVerticals);
                    else
                        incLineRotations(deltaRotation, _userGridHorizontals);
                    // Stops after one group so that the step is not applied twice when more lines
                    // are selected.
                    break;
                }
            } // END for( loop )
        }
        /// <summary>
        /// Highlights the visible line nearest to the mouse within LINE_HIGHLIGHT_LIMIT_PLX pixels,
        /// then clears the highlight on every other line except selected ones. It returns whether
        /// any line was close enough.
        /// </summary>
        public bool highlightClosestGridLine(float xMouse, float yMouse)
        {
            PointF refPoint = new PointF(xMouse, yMouse);

            int idxClosest = findClosestVisibleGridLineIdx(refPoint);
            if (idxClosest != -1)
                _userGridLines[idxClosest].IsHighlighted = true;

            for (int idx = 0; idx < _userGridLines.Length; ++idx)
            {
                if (idx != idxClosest && !_userGridLines[idx].IsSelected)
                    _userGridLines[idx].IsHighlighted = false;
            }

            return (idxClosest != -1);
        }
        public bool isAnyLineSelected()
        {
            return (findFirstSelectedGridLine(_userGridLines) != null);
        }
        public bool isAnyLineHighlighted()
        {
            return (findFirstHighlightedGridLine(_userGridLines) != null);
        }
        public bool isAnyLineVisible()
        {
            for (int idx = 0; idx < _userGridLines.Length; ++idx)
            {
                if (_userGridLines[idx].IsVisible)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Assumes the visible lines fill the start of their array: with three horizontals visible,
        /// only the one at index 2 counts as the newest.
        /// </summary>
        public bool isNewestLine(GridLine line)
        {
            GridLine[] lines;
            lines = line.IsHorizontal ?
                _userGridHorizontals : _userGridVerticals;
            int idx = getTableIndexOfLine(line, lines);
            int nVis = getNumberOfVisibleLines(lines);
            return (nVis > 0 && idx == nVis - 1);
        }
        /// <summary>
        /// A click while a line is selected only deselects that line and asks for a repaint,
        /// returning null. Otherwise it returns the highlighted line if it is visible, so the
        /// caller can act on it, and null when there is none.
        /// </summary>
        public GridLine onMouseClickSelectOrUnselectGridLine(float xMouse, float yMouse, ref bool bRefresh)
        {

            bRefresh = false;
            GridLine line = findFirstSelectedGridLine(_userGridLines);
            if (line != null)
            {
                line.IsSelected = false;
                bRefresh = true;
                return null;
            }
            line = findFirstHighlightedGridLine(_userGridLines);
            if (line != null && line.IsVisible)
                return line;
            return null;
        }
        /// <summary>
        /// Shows the line at _idxGridHorizontal, unlocking it only while some horizontal is still
        /// hidden, and moves the index on up to the last slot. Once all four are visible, repeated
        /// calls keep re-showing line index 3 and leave its lock alone.
        /// </summary>
        public void addOrSelectNextHorizontalGridLine()
        {
            if (getNumberOfVisibleLines(_userGridHorizontals) != _userGridHorizontals.Length)
                _userGridHorizontals[_idxGridHorizontal].IsLocked = false;
            _userGridHorizontals[_idxGridHorizontal].IsSelected = false;
            _userGridHorizontals[_idxGridHorizontal].IsVisible = true;
            if (_idxGridHorizontal < _userGridHorizontals.Length - 1)
                ++_idxGridHorizontal;
        }
        public void addOrSelectNextVerticalGridLine()
        {
            if (getNumberOfVisibleLines(_userGridVerticals) != _userGridVerticals.Length)
                _userGridVerticals[_idxGridVertical].IsLocked = false;
            _userGridVerticals[_idxGridVertical].IsSelected = false;
            _userGridVerticals[_idxGridVertical].IsVisible = true;
            if (_idxGridVertical < _userGridVerticals.Length - 1)
                ++_idxGridVertical;
        }
        /// <summary>
        /// Clears all selections and highlights first, so the chosen line ends up the only selected
        /// one.
        /// </summary>
        public void contextMenuSelectGridLine(GridLine line)
        {
            deselectGridLines(_userGridLines);
            line.IsSelected = true;
        }
        /// <summary>
        /// After hiding the line, the add index goes back to the first hidden slot of its
        /// orientation, so the next add reuses the lowest free line. For a line of this grid that
        /// slot always exists, because the line itself was just hidden.
        /// </summary>
        public void contextMenuHideGridLine(GridLine line)
        {
            deselectGridLines(_userGridLines);
            line.IsVisible = false;
            if (line.IsHorizontal)
                _idxGridHorizontal = findFirstHiddenGridLineIndex(_userGridHorizontals);
            else
                _idxGridVertical = findFirstHiddenGridLineIndex(_userGridVerticals);
        }
        /// <summary>
        /// Writes one setting per line tag, then the last image size, which lets loadGridLines
        /// rescale the lines to whatever size the next frame has.
        /// </summary>
        public void saveGridLines(AppConfig config)
        {
            for (int idx = 0; idx < _userGridLines.Length; ++idx)
            {
                string tag = _userGridLines[idx].Tag;
                string lineConfig = _userGridLines[idx].ToString(config);
                string settingLine = AppConfig.IMAGE_PANEL_GRID_LINE_ + tag;
                config.WriteSetting(settingLine, lineConfig, null, true);
            } // END for( loop )
            saveRect(_userGridPrevImgSize, config);
        }
        /// <summary>
        /// Uses H1 and H2 only and returns the Y part of their integer distance vector, which is
        /// the whole distance only while neither line is rotated.
        /// </summary>
        public int getNotRotatedHorizontalLineDistanceInt()
        {
            GridLine[] hor = _userGridHorizontals;
            return hor[0].getDistanceToLineVecInt(hor[1]).Y;
        }
        /// <summary>
        /// Same as the horizontal case for V1 and V2, returning the X part.
        /// </summary>
        public int getNotRotatedVerticalLineDistanceInt()
        {
            GridLine[] ver = _userGridVerticals;
            return ver[0].getDistanceToLineVecInt(ver[1]).X;
        }
        public bool areHorizontalLinesH1OrH2Rotated()
        {
            GridLine[] hor = _userGridHorizontals;
            GridLine line1 = hor[0];
            GridLine line2 = hor[1];
            return line1.IsRotated || line2.IsRotated;
        }
        public bool areVerticalLinesV1OrV2Rotated()
        {
            GridLine[] ver = _userGridVerticals;
            GridLine line1 = ver[0];
            GridLine line2 = ver[1];
            return line1.IsRotated || line2.IsRotated;
        }
        public int getNumberOfVisibleHorizontalLines()
        {
            return getNumberOfVisibleLines(_userGridHorizontals);
        }
        public int getNumberOfVisibleVerticalLines()
        {
            return getNumberOfVisibleLines(_userGridVerticals);
        }

        /// <summary>
        /// A null array counts as zero visible lines.
        /// </summary>
        private int getNumberOfVisibleLines(GridLine[] lines)
        {
            int nVis = 0;
            if (lines != null)
            {
                for (int idx = 0; idx < lines.Length; ++idx)
                {
                    if (lines[idx].IsVisible)
                        ++nVis;
                }
            }

            return nVis;
        }
        public int getNumberOfVisibleLines()
        {
            int nLines = getNumberOfVisibleLines(_userGridHorizontals);
            nLines += getNumberOfVisibleLines(_userGridVerticals);
            return nLines;
        }
        /// <summary>
        /// Clips the line's rotated UI form to the clip-field edges; GridLine caches the result.
        /// </summary>
        public Line2D getClippedRotatedUiLine(GridLine line)
        {
            return line.clipAndCacheUiRotatedLine(_clipLines);
        }
        /// <summary>
        /// Clips against the image bounds into the caller's contacts and result line, so the shared
        /// _imgClipLine is left untouched.
        /// </summary>
        public Line2D getImgBoundsClippedRotatedLine(GridLine line, Tuple<ContactPoint, ContactPoint> contacts, Line2D lineClipped)
        {
            return line.clipRotatedLineByBounds(_imgBoundingLines, contacts, lineClipped);
        }
        /// <summary>
        /// Returns the centre of the part of the line inside the image bounds, or INVALID_POINT
        /// when the line misses the image. The clipped line stays in _imgClipLine for
        /// getMiddlePointImageClippingLine.
        /// </summary>
        public PointF getMiddlePointOfImgBoundsClippedRotatedLine(GridLine line)
        {
            Line2D clipBBoundLine = line.clipRotatedLineByBounds(_imgBoundingLines, _imgClipContacts, _imgClipLine);
            
            if (Line2D.isDefined(clipBBoundLine))
                return clipBBoundLine.getCenterPoint();
            return INVALID_POINT;
        }
        public Line2D getMiddlePointImageClippingLine()
        {
            return _imgClipLine;
        }
        /// <summary>
        /// Returns the Euclidean distances from the point to the line's begin and end, or (0,0) for
        /// an undefined line. For example, the point (3,4) with begin (0,0) gives 5 as the first
        /// value.
        /// </summary>
        public Tuple<float, float> getDistancesToLineBeginAndEndPoints(PointF thePoint, Line2D line)
        {
            if (Line2D.isDefined(line))
            {
                // distance to begin:
                double dx = thePoint.X - line.getBegin().X;
                double dy = thePoint.Y - line.getBegin().Y;
                float fd2 = (float)(dx*dx + dy*dy);
                float distBegin = 0f;
                // The square root is taken only for a positive squared distance; zero stays 0.
                if (fd2 > 0f)
                    distBegin = (float)Math.Sqrt(fd2);

                // distance to end:
                dx = thePoint.X - line.getEnd().X;
                dy = thePoint.Y - line.getEnd().Y;
                fd2 = (float)(dx*dx + dy*dy);
                float distEnd = 0f;
                if (fd2 > 0f)
                    distEnd = (float)Math.Sqrt(fd2);

                return Tuple.Create(distBegin, distEnd);
            }

            return Tuple.Create(0f, 0f);
        }
        // -----------------------------------------


        //#--------------------------------------
        // Private methods:
        //#--------------------------------------

        private void deselectGridLines(GridLine[] gridLines)
        {
            for (int idx = 0; idx < gridLines.Length; ++idx)
            {
                gridLines[idx].IsSelected = false;
                gridLines[idx].IsHighlighted = false;
            }
        }
        private void unHighLightNonSelectedGridLines(GridLine[] gridLines)
        {
            for (int idx = 0; idx < gridLines.Length; ++idx)
            {
                if (!gridLines[idx].IsSelected)
                    gridLines[idx].IsHighlighted = false;
            }
        }
        private GridLine findFirstHighlightedGridLine(GridLine[] lines)
        {
            for (int idx = 0; idx < lines.Length; ++idx)
            {
                if (lines[idx].IsHighlighted)
                    return lines[idx];
            }
            return null;
        }
        private GridLine findFirstSelectedGridLine(GridLine[] lines)
        {
            for (int idx = 0; idx < lines.Length; ++idx)
            {
                if (lines[idx].IsSelected)
                    return lines[idx];
            }
            return null;
        }
        /// <summary>
        /// Scans the visible lines, skipping any whose clipped UI line is undefined, and keeps the
        /// nearest one within LINE_HIGHLIGHT_LIMIT_PLX pixels. Because the test is strict, a tie
        /// keeps the earlier index, and -1 means no line was close enough.
        /// </summary>
        private int findClosestVisibleGridLineIdx(PointF refPoint)
        {
            int idxClosest = -1;

            float dMin = 1e9f; // inf.
            for (int idx = 0; idx < _userGridLines.Length; ++idx)
            {
                GridLine line = _userGridLines[idx];
                if (line.IsVisible)
                {
                    Line2D uiLineClipped = line.clipAndCacheUiRotatedLine(_clipLines);
                    if (Line2D.isDefined(uiLineClipped))
                    {
                        float d = uiLineClipped.distanceToPoint(refPoint);
                        if (d <= LINE_HIGHLIGHT_LIMIT_PLX && d < dMin)
                        {
                            dMin = d;
                            idxClosest = idx;
                        }
                    }
                }
            } // END for( loop )

            return idxClosest;
        }
        private int findFirstSelectedGridLineIndex(GridLine[] lines)
        {
            for (int idx = 0; idx < lines.Length; ++idx)
            {
                if (lines[idx].IsSelected)
                    return idx;
            }
            return -1;
        }
        private int findFirstHiddenGridLineIndex(GridLine[] lines)
        {
            for (int idx = 0; idx < lines.Length; ++idx)
            {
                if (!lines[idx].IsVisible)
                    return idx;
            }
            return -1;
        }
        /// <summary>
        /// Matches by tag rather than by reference, so a line with the same tag as an array entry
        /// is found at that entry's index.
        /// </summary>
        private int getTableIndexOfLine(GridLine line, GridLine[] lines)
        {
            for (int idx = 0; idx < lines.Length; ++idx)
            {
                if (line.Tag.Equals(lines[idx].Tag))
                    return idx;
            }
            return -1;
        }
        /// <summary>
        /// Builds a short probe line through ptRef at right angles to the grid line's clipped UI
        /// line, 2 * (LINE_HIGHLIGHT_LIMIT_PLX + 5) = 30 pixels long. A vertical line gets a
        /// horizontal probe, a horizontal line a vertical one, and a rotated line a copy recentred
        /// on ptRef and turned 90 degrees. When the grid line clips to nothing, the probe is
        /// emptied.
        /// </summary>
        private Line2D updatePickingLine(PointF ptRef, GridLine gridLine, Line2D line)
        {
            Line2D lineUi = gridLine.clipAndCacheUiRotatedLine(_clipLines);
            if (lineUi != null && lineUi.isDefined())
            {
                float fld = LINE_HIGHLIGHT_LIMIT_PLX + 5f;
                if (lineUi.isVertical())
                    line.setFromFloats(ptRef.X - fld, ptRef.Y, ptRef.X + fld, ptRef.Y);
                else if (lineUi.isHorizontal())
                    line.setFromFloats(ptRef.X, ptRef.Y - fld, ptRef.X, ptRef.Y + fld);
                else // --> a rotated line
                    line.copy(lineUi).reCenterToWithLength(ptRef, fld * 2f).rotate(90f);
                return line;
            }
            return line.makeEmpty();
        }
        private void incLineRotations(int deltaRotation, GridLine[] lines)
        {
            for (int idx = 0; idx < lines.Length; ++idx)
            {
                // Wraps the new angle into 0..359 with a single step, so a step of at most 360 in
                // size stays in range. For example, 350 + 20 = 370 becomes 10, and 5 - 10 = -5
                // becomes 355.
                int newRot = (int)lines[idx].RotationDegrees + deltaRotation;
                if (newRot >= 360)
                    newRot += -360;
                else if (newRot < 0)
                    newRot += 360;
                // Applies a modulo 360 to the wrapped value, which has no effect on a result
                // already within 0..359.
                lines[idx].RotationDegrees = (newRot - (newRot / 360) * 360);
            }
        }
        private void addLineHudTextRows(GridLine[] lines, string namePrefix, float ddPixelInUnits, string unit, string format, GridHudTextTable data)
        {
            for (int idx = 0; idx < lines.Length; ++idx)
            {
                GridLine line = lines[idx];
                if (line.IsVisible)
                {
                    // Calls nextRow before every row except the first one, so each line gets
                    // exactly one two-cell row.
                    if (data.getNumberOfRows() > 0)
                        data.nextRow();

                    string valueName = line.getLineHudName(namePrefix);

                    float dist, distF;
                    // A rotated line has no single position, so it reports the midpoint of its
                    // image-clipped part, clamped at 0. A line outside the image returns
                    // INVALID_POINT and therefore shows 0.
                    if (line.IsRotated)
                    {
                        PointF pnt = getMiddlePointOfImgBoundsClippedRotatedLine(line);
                        distF = (line.IsHorizontal) ? Math.Max(pnt.Y, 0f) : Math.Max(pnt.X, 0f);
                        dist = (float)(distF * ddPixelInUnits);
                    }
                    else
                    {
                        // A straight line reports its rounded pixel position scaled to units; for
                        // example, position 100 with 4 pixels per unit shows "25" with format F0.
                        dist = (float)(line.IntRoundedPos * ddPixelInUnits);
                    }
                    
                    string valueStr = dist.ToString(format) + " " + unit;

                    data.addCell(valueName, 0);
                    data.addCell(valueStr, 1);
                }
            } // END for( loop )
        }
        /// <summary>
        /// For each defined delta setting, looks up both tagged lines and adds a row only when the
        /// pair exists, shares one orientation and both lines are visible with a valid position.
        /// Rows are named by the setting's position in the array, so a skipped setting leaves a gap
        /// in the Δ numbering.
        /// </summary>
        private void addLineHudDeltas(GridLinesDeltaDistSetting[] deltaSettings, PointF pxlToUnits, string unit, string format, GridHudTextTable table)
        {
            GridLine[] fromTo = new GridLine[2] { null, null };
            for (int idx = 0; idx < deltaSettings.Length; ++idx)
            {
                if (deltaSettings[idx].isDefined())
                {
                    findGridLinePairByTags(deltaSettings[idx].getFromLineTag(), deltaSettings[idx].getToLineTag(), fromTo);
                    if (fromTo[0] != null && fromTo[1] != null &&
                        fromTo[0].IsVisibleWithValidPosition && fromTo[1].IsVisibleWithValidPosition)
                    {
                        string valueName = getHudDeltaValueName(idx, fromTo);
                        Point deltaPxl = fromTo[0].getDistanceToLineVecInt(fromTo[1]);
                        PointF deltaPxlF = fromTo[0].getDistanceToLineVecFloat(fromTo[1]);
                        float dist = lineDistToUserUnits(fromTo[0], fromTo[1], pxlToUnits, deltaPxl, deltaPxlF);

                        if (table.getNumberOfRows() > 0)
                            table.nextRow();

                        string valueStr = dist.ToString(format) + " " + unit;

                        table.addCell(valueName, 0);
                        table.addCell(valueStr, 1);
                    } // END if( is vis )
                } // END if( is settings defined )
            } // END for( loop )
        }
        /// <summary>
        /// Two straight lines of the same orientation use the integer delta on their own axis
        /// alone. Any other pair uses the Euclidean length of the float deltas, each scaled first:
        /// a delta of (30,40) with factors of 1 gives 50.
        /// </summary>
        private float lineDistToUserUnits(GridLine line1, GridLine line2, PointF pxlToUnits, Point deltaPxls, PointF deltaPxlsF)
        {
            // Horizontal lines?
            if (GridLine.areHorizontalLines(line1, line2))
                return pxlToUnits.Y * deltaPxls.Y;
            // Vertical lines?
            else if (GridLine.areVerticalLines(line1, line2))
                return pxlToUnits.X * deltaPxls.X;
            // Maybe some rotation on the other one? We need to use Pythagora's on one or both lines then
            float xDist = deltaPxlsF.X * pxlToUnits.X;
            float yDist = deltaPxlsF.Y * pxlToUnits.Y;
            float d2 = xDist * xDist + yDist * yDist;
            if (d2 > 0)
                return (float)Math.Sqrt(d2);

            return 0;
        }
        private string formatHudFloatValue(float value, string format, string unit)
        {
            float fval = (float)value;
            string valueStr = fval.ToString(format) + " " + unit;
            return valueStr;
        }
        /// <summary>
        /// For example, idx 0 with lines H1 and H3 gives "Δ1: H1&lt;&gt;H3".
        /// </summary>
        private string getHudDeltaValueName(int idx, GridLine[] lines)
        {
            string valueName = "Δ" + (idx + 1) + ": " + lines[0].Tag + "<>" + lines[1].Tag;
            return valueName;
        }
        //  LINES AT BORDER PLACEMENT:
        private void doHorizLineEdgePlacement(int yBegin, int yDelta, int xSpaceAvail, int ySpaceAvail,
                                            List<int> outLines, GridLine[] allHorizLines)
        {
            if (outLines.Count > 0)
            {
                _outViewComp.sortLinesBySelf(outLines, allHorizLines);
                int yLevel = yBegin;
                for (int idx = 0; idx < outLines.Count; ++idx)
                {
                    GridLine line = allHorizLines[outLines[idx]];
                    if (line.IsRotated)
                    {
                        using (GridLineSelectGuard guard = new GridLineSelectGuard(line, true))
                        {
                            line.updateLinePosition(xSpaceAvail / 2, yLevel);
                        }
                    }
                    else
                    {
                        line.updateVerticalPos(yLevel);
                    }
                    yLevel += yDelta;
                } // END for( loop )
            }
        }
        /// <summary>
        /// The vertical version of doHorizLineEdgePlacement: positions run from xBegin in steps of
        /// xDelta, and rotated lines are moved at the vertical centre.
        /// </summary>
        private void doVertLineEdgePlacement(int xBegin, int xDelta, int xSpaceAvail, int ySpaceAvail, 
                                            List<int> outLines, GridLine[] allVertLines)
        {
            if (outLines.Count > 0)
            {
                _outViewComp.sortLinesBySelf(outLines, allVertLines);
                int xlevel = xBegin;
                for (int idx = 0; idx < outLines.Count; ++idx)
                {
                    GridLine line = allVertLines[outLines[idx]];
                    if (line.IsRotated)
                    {
                        using( GridLineSelectGuard guard = new GridLineSelectGuard(line, true) )
                        {
                            line.updateLinePosition(xlevel, ySpaceAvail / 2);
                        }
                    }
                    else
                    {
                        line.updateHorizontalPos(xlevel);
                    }
                    xlevel += xDelta;
                } // END for( loop )
            }
        } // END doVertLineEdgePlacement
          // ~~ END place lines to borders accordingly "edge placement"


        /*       Bounds        */
        private GridLine[] createGridLines(string tagPrefix, GridLine.Orientation orientation)
        {
            // Always four lines per orientation, tagged prefix plus 1..4, such as "H1".."H4"; the
            // index methods and the H1/H2 and V1/V2 methods depend on this count.
            GridLine[] lines = new GridLine[4];
            for (int idx = 0; idx < lines.Length; ++idx)
                lines[idx] = new GridLine(tagPrefix + (idx + 1), orientation);
            return lines;
        }
        private int findNextLineToAddIndex(GridLine[] lines)
        {
            int idx = findFirstHiddenGridLineIndex(lines);
            return (idx < 0) ? lines.Length - 1 : idx;
        }
        /// <summary>
        /// Writes nothing when no size is known yet, so an earlier saved size stays in the config.
        /// </summary>
        private void saveRect(System.ValueType size, AppConfig config)
        {
            if (size != null)
            {
                Size sz = (Size)size;
                config.WriteSetting(AppConfig.IMAGE_PANEL_GRID_LINE_ + kImgSizeTag, sz.Width + ";" + sz.Height, null, true);
            }
        }
        /// <summary>
        /// Rectangle's Right and Bottom lie one past the last pixel, so the edges use Right-1 and
        /// Bottom-1: a 640x480 rectangle at the origin gives corners (0,0) and (639,479).
        /// </summary>
        private Line2D[] updateBoundingLines(System.ValueType rect, Line2D[] bounds)
        {
            Rectangle r = (Rectangle)rect;
            return updateBounds(r.Location, new Point(r.Right - 1, r.Bottom - 1), bounds);
        }
        // Moves pt from the coordinates of the previous ROI to those of the ROI with the new top left corner; returns the move
        private Point roiToRoiTranslation(ref PointF pt, System.ValueType prevRoi, ref Point ptNewRoiTopLeft)
        {
            Rectangle prev = (Rectangle)prevRoi;
            Point delta = new Point(prev.X - ptNewRoiTopLeft.X, prev.Y - ptNewRoiTopLeft.Y);
            pt.X += delta.X;
            pt.Y += delta.Y;
            return delta;
        }
        private Line2D[] createNewLineArray(int numLines)
        {
            Line2D[] ls = new Line2D[numLines];
            for (int idx = 0; idx < ls.Length; ++idx)
                ls[idx] = new Line2D();
            return ls;
        }
        /// <summary>
        /// Fills the four edges in the fixed order top, right, bottom, left, with inclusive corner
        /// coordinates.
        /// </summary>
        private Line2D[] updateBounds(Point ptTopLeft, Point ptBotRight, Line2D[] bounds)
        {
            Debug.Assert(bounds != null && bounds.Length == 4);
            float left = ptTopLeft.X;
            float top = ptTopLeft.Y;
            float right = ptBotRight.X;
            float bot = ptBotRight.Y;
            bounds[0].setFromFloats(left, top, right, top); // top horizontal
            bounds[1].setFromFloats(right, top, right, bot); // right vertical
            bounds[2].setFromFloats(left, bot, right, bot); // bottom horizontal
            bounds[3].setFromFloats(left, top, left, bot); // left vertical
            return bounds;
        }
        private PointF roiToRoiTranslationFloat(ref PointF pt, System.ValueType prevRoi, ref Point ptNewRoiTopLeft)
        {
            Point deltaRoiTranslation = roiToRoiTranslation(ref pt, prevRoi, ref ptNewRoiTopLeft);
            return new PointF(deltaRoiTranslation.X, deltaRoiTranslation.Y);
        }
        /// <summary>
        /// Truncates toward zero before the test, so -0.5 becomes 0 and counts as inside.
        /// </summary>
        private bool isPointInImgRegion(PointF pt, int xWidth, int yHeight)
        {
            int px = (int)pt.X;
            int py = (int)pt.Y;
            return (px >= 0 && px < xWidth && py >= 0 && py < yHeight);
        }
    }
    // Host side flip (upside down), mirror (left to right) and both, in place, on gray images without row padding
    public class Effects
    {
        /// <summary>
        /// Holds no state; every operation is static.
        /// </summary>
        public Effects()
        {
        }

        public static unsafe void flipUint8(byte* pImg, int width, int height) { flip(pImg, width, height); }
        public static unsafe void mirrorUint8(byte* pImg, int width, int height) { mirror(pImg, width, height); }
        /// <summary>
        /// Reversing the whole buffer flips and mirrors at once, a 180 degree turn. The long
        /// product keeps large images from overflowing int.
        /// </summary>
        public static unsafe void flipMirrorUint8(byte* pImg, int width, int height) { reverse(pImg, (long)width * height); }
        public static unsafe void flipUint16(ushort* pImg, int width, int height) { flip(pImg, width, height); }
        public static unsafe void mirrorUint16(ushort* pImg, int width, int height) { mirror(pImg, width, height); }
        public static unsafe void flipMirrorUint16(ushort* pImg, int width, int height) { reverse(pImg, (long)width * height); }

        /// <summary>
        /// Swaps row y with row height-1-y over the top half, so the middle row of an odd height
        /// stays put. The buffer must hold width*height elements with no padding between rows.
        /// </summary>
        private static unsafe void flip<T>(T* pImg, int width, int height) where T : unmanaged
        {
            for (int y = 0; y < height / 2; y++)
            {
                T* pTop = pImg + (long)y * width;
                T* pBottom = pImg + (long)(height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    T tmp = pTop[x]; pTop[x] = pBottom[x]; pBottom[x] = tmp;
                }
            }
        }

        /// <summary>
        /// Reverses each row on its own, so pixel x of a row changes places with pixel width-1-x.
        /// </summary>
        private static unsafe void mirror<T>(T* pImg, int width, int height) where T : unmanaged
        {
            for (int y = 0; y < height; y++)
            {
                reverse(pImg + (long)y * width, width);
            }
        }

        // Flip and mirror together: the whole buffer in reverse order
        private static unsafe void reverse<T>(T* p, long count) where T : unmanaged
        {
            // Swaps from both ends toward the middle; with count 5, pairs (0,4) and (1,3) swap and
            // element 2 stays. A count of 0 or 1 does nothing.
            for (long i = 0, j = count - 1; i < j; i++, j--)
            {
                T tmp = p[i]; p[i] = p[j]; p[j] = tmp;
            }
        }
    }
	#region Grid Settings and GridLine Math

    /// <summary>
    /// Holds the grid unit label, the grid spacing, the pixels per unit on each axis, and the
    /// decimal counts for labels. It also derives the pixel-to-unit factors and numeric format
    /// strings that ControllableGrid uses for the HUD.
    /// </summary>
    public class GridSettings
    {
        // Data:
        private static string FORMAT_PREFIX = "F";
        private string _unitLabel;
        private double _gridUnitSpacingX;
        private double _gridUnitSpacingY;
        private double _xUnitInPixels;
        private double _yUnitInPixels;
        // Label Display Settings
        private int _numOfLabelValueDecimals; // <-- number of decimals display in the Range Labelling 
        private int _numOfGuideLineLabelDecimals;

        // Ctor and Copy Ctor:
        public GridSettings(GridSettings other)
        {
            _unitLabel = other._unitLabel;
            _gridUnitSpacingX = other._gridUnitSpacingX;
            _gridUnitSpacingY = other._gridUnitSpacingY;
            _xUnitInPixels = other._xUnitInPixels;
            _yUnitInPixels = other._yUnitInPixels;
            _numOfLabelValueDecimals = other._numOfLabelValueDecimals;
            _numOfGuideLineLabelDecimals = other._numOfGuideLineLabelDecimals;
        }
        /// <summary>
        /// Defaults to plain pixels: one pixel per unit, a grid spacing of 50, and no decimals.
        /// </summary>
        public GridSettings()
        {
            _unitLabel = "px";
            _gridUnitSpacingX = 50;
            _gridUnitSpacingY = 50;
            _xUnitInPixels = 1;
            _yUnitInPixels = 1;
            _numOfLabelValueDecimals = 0;
            _numOfGuideLineLabelDecimals = 0;
        }

        // Methods:
        public string getUnitLabel() { return _unitLabel; }
        public void setUnitLabel(string unitLabel) { _unitLabel = unitLabel; }

        public double getGridUnitSpacingX() { return _gridUnitSpacingX; }
        public void setGridUnitSpacingX(double xGridUnitSpacing) { _gridUnitSpacingX = xGridUnitSpacing; }

        public double getGridUnitSpacingY() { return _gridUnitSpacingY; }
        public void setGridUnitSpacingY(double yGridUnitSpacing) { _gridUnitSpacingY = yGridUnitSpacing; }

        public double getXUnitInPixels() { return _xUnitInPixels; }
        public void setXUnitInPixels(double xUnitInPixels) { _xUnitInPixels = xUnitInPixels; }

        public double getYUnitInPixels() { return _yUnitInPixels; }
        public void setYUnitInPixels(double yUnitInPixels) { _yUnitInPixels = yUnitInPixels; }

        public void setNumOfLabelValueDecimals(int numOfDecimals) { _numOfLabelValueDecimals = numOfDecimals; }
        public int getNumOfLabelValueDecimals() { return _numOfLabelValueDecimals; }

        public void setNumOfGuideLineLabelDecimals(int numOfDecimals) { _numOfGuideLineLabelDecimals = numOfDecimals; }
        public int getNumOfGuideLineLabelDecimals() { return _numOfGuideLineLabelDecimals; }

        /// <summary>
        /// Builds a standard .NET fixed-point format such as "F2" for two decimals; the result is
        /// used with float.ToString in the HUD rows.
        /// </summary>
        public string getGuideLineLabelNumberFormat()
        {
            int nDec = _numOfGuideLineLabelDecimals;
            return (FORMAT_PREFIX + nDec.ToString());
        }
        /// <summary>
        /// Returns the size of one pixel in units as the reciprocal of pixels per unit, for example
        /// 0.5 for 2 pixels per unit. A zero setting returns 0, so every distance shows as 0
        /// instead of dividing by zero.
        /// </summary>
        public double getXPixelInUnits()
        {
            if (_xUnitInPixels != 0)
                return 1.0 / _xUnitInPixels;
            return 0;
        }
        public double getYPixelInUnits()
        {
            if (_yUnitInPixels != 0)
                return 1.0 / _yUnitInPixels;
            return 0;
        }
    }

    #endregion
}
