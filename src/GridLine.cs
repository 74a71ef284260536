/*
 * Models one horizontal or vertical grid line that can be rotated about a pivot point, and
 * supports positioning, rescaling, distance measuring, clipping to a rectangle of bounding lines,
 * label placement and text serialization. Moves and parsing write the endpoint fields, the pivot
 * and the angle. The nested State object snapshots those inputs and rebuilds the rotated Line2D
 * only when the line is positioned and one of them has changed, so distance and clipping calls
 * share one cached line. Clipping fills the two UI contact points, and label placement then reads
 * them to pick the contact on the requested side. Static tables translate between render-position
 * names, enum values and HUD text placements.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

using PointF = System.Drawing.PointF;
using Point  = System.Drawing.Point;


namespace IXVAVIO
{
    public partial class GridLine
    {
        public enum Orientation
        {
            Horizontal, Vertical
        }

        public enum NameRenderPos
        {
            AboveRight, AboveLeft, BelowRight, BelowLeft,
            TopRight, TopLeft, BottomRight, BottomLeft
        }

        /// <summary>
        /// Per-instance cache of the rotated line; every rotated-geometry query goes through it,
        /// and other lines are queried through their own State.
        /// </summary>
        private readonly State _state = new State();

        /// <summary>
        /// Creates an unplaced line with the given visibility. The pivot starts at the
        /// kInvalidValue sentinel and IsPositionSet stays false until a positioning call or a parse
        /// sets it. The label position defaults by orientation. _uiContacts wraps the same two
        /// ContactPoint objects held in _ptClipA and _ptClipB, so clipping through that tuple
        /// updates the fields that areUiBoundsContactPointsDefined checks.
        /// </summary>
        public GridLine(string tag, Orientation orientation, [MarshalAs(UnmanagedType.U1)] bool bVisible)
        {
            _orientation = orientation;
            _bIsVisible = bVisible;
            _bPositionSet = false;
            _bHighlighted = false;
            _bLocked = false;

            _name = "";
            _tag = tag;
            _nameRenderPos = getDefaultNameRenderPos(orientation);

            _x1 = 0;
            _y1 = 0;
            _x2 = 0;
            _y2 = 0;

            _rx = kInvalidValue;
            _ry = kInvalidValue;
            _rotationDeg = 0;

            _boundsClippedLine = new Line2D();
            _ptClipA = new ContactPoint();
            _ptClipB = new ContactPoint();

            _ptContact = new ContactPoint();

            _hudText = new GridLinesHudText();
            _uiContacts = new System.Tuple<ContactPoint, ContactPoint>(_ptClipA, _ptClipB);
        }

        /// <summary>
        /// Same initialization as the other constructor, except that the line starts invisible.
        /// </summary>
        public GridLine(string tag, Orientation orientation)
        {
            _orientation = orientation;
            _bIsVisible = false;
            _bPositionSet = false;
            _bHighlighted = false;
            _bLocked = false;

            _name = "";
            _tag = tag;
            _nameRenderPos = getDefaultNameRenderPos(orientation);

            _x1 = 0;
            _y1 = 0;
            _x2 = 0;
            _y2 = 0;

            _rx = kInvalidValue;
            _ry = kInvalidValue;
            _rotationDeg = 0;

            _boundsClippedLine = new Line2D();
            _ptClipA = new ContactPoint();
            _ptClipB = new ContactPoint();

            _ptContact = new ContactPoint();

            _hudText = new GridLinesHudText();
            _uiContacts = new System.Tuple<ContactPoint, ContactPoint>(_ptClipA, _ptClipB);
        }

        //common getter and setter

        public bool IsVisible { [return: MarshalAs(UnmanagedType.U1)] get { return _bIsVisible; } [param:MarshalAs(UnmanagedType.U1)] set { _bIsVisible = value; } }
        /// <summary>
        /// Selection gates updateLinePosition: an unselected line ignores pointer moves.
        /// </summary>
        public bool IsSelected { [return: MarshalAs(UnmanagedType.U1)] get { return _bSelected; } [param: MarshalAs(UnmanagedType.U1)] set { _bSelected = value; } }
        public bool IsHighlighted { [return: MarshalAs(UnmanagedType.U1)] get { return _bHighlighted; } [param: MarshalAs(UnmanagedType.U1)] set { _bHighlighted = value; } }
        public bool IsLocked { [return: MarshalAs(UnmanagedType.U1)] get { return _bLocked; } [param: MarshalAs(UnmanagedType.U1)] set { _bLocked = value; } }
        public bool IsPositionSet { [return: MarshalAs(UnmanagedType.U1)] get { return _bPositionSet; } }
        /// <summary>
        /// True only when the line is both placed and shown; a visible line that was never
        /// positioned reports false.
        /// </summary>
        public bool IsVisibleWithValidPosition { [return: MarshalAs(UnmanagedType.U1)] get { return _bPositionSet && _bIsVisible; } }

        public float X1 { get { return _x1; } set { _x1 = value;} }
        public float Y1 { get { return _y1; } set { _y1 = value;} }
        public float X2 { get { return _x2; } set { _x2 = value;} }
        public float Y2 { get { return _y2; } set { _y2 = value;} }

        public bool IsVertical { [return: MarshalAs(UnmanagedType.U1)] get { return _orientation == Orientation.Vertical; } }
        public bool IsHorizontal { [return: MarshalAs(UnmanagedType.U1)] get { return _orientation == Orientation.Horizontal; } }

        /// <summary>
        /// Only a strictly positive angle counts as rotated, so an angle of 0 or a negative angle
        /// uses the axis-aligned branches of the distance helpers.
        /// </summary>
        public bool IsRotated { [return: MarshalAs(UnmanagedType.U1)] get { return _rotationDeg > 0; } }
        public float RotationDegrees { get { return _rotationDeg; } set { _rotationDeg = value; } }

        /// <summary>
        /// Despite the float type, the value is truncated toward zero to a whole number, e.g. x1 =
        /// 12.7 gives 12 and -3.5 gives -3. A rotated line reports its pivot coordinate instead of
        /// its first endpoint.
        /// </summary>
        public float IntRoundedPos
        {
            get
            {
                if (_orientation == Orientation.Vertical)
                {
                   return _rotationDeg > 0 ? (int)_rx : (int)_x1;
                }
                else
                {
                   return _rotationDeg > 0 ? (int)_ry : (int)_y1;
                }
            }
        }

        /// <summary>
        /// A null assignment is stored as an empty string, so the label and serialization code can
        /// rely on a non-null name.
        /// </summary>
        public string Name { get { return _name; } set { _name = value != null ? value : ""; } }
        public string Tag { get { return _tag; } set { _tag = value; } }
        public Orientation LineOrientation { get { return _orientation; } }

        public NameRenderPos NameRenderPosition { get { return _nameRenderPos; } set { _nameRenderPos = value; } }

        public PointF PointBegin { get { return new PointF(_x1, _y1); }  }
        public PointF PointEnd { get { return new PointF(_x2, _y2); } }
        /// <summary>
        /// Returns the pivot, which may still hold the -1000000 sentinel on a line that was never
        /// positioned.
        /// </summary>
        public PointF PointRotateCenter { get { return new PointF(_rx, _ry); } }


        /// <summary>
        /// Places a vertical line at x by setting both endpoints and the pivot X, clears any
        /// rotation and marks the line positioned. On a horizontal line the call does nothing. The
        /// pivot Y and the endpoint Y values are left as they were.
        /// </summary>
        public void setVerticalLinePosition(float x)
        {
             if (_orientation == Orientation.Vertical)
             {
                _x1 = x;
                _x2 = x;
                _rx = x;
                _rotationDeg = 0;
                _bPositionSet = true;
             }
        }

        /// <summary>
        /// Mirror of setVerticalLinePosition for y; on a vertical line the call does nothing.
        /// </summary>
        public void setHorizontalLinePosition(float y)
        {
             if (_orientation == Orientation.Horizontal)
             {
                _y1 = y;
                _y2 = y;
                _ry = y;
                _rotationDeg = 0;
                _bPositionSet = true;
             }
        }

        [return:MarshalAs(UnmanagedType.U1)]
        public bool updateLinePosition(ref PointF point)
        {
             return updateLinePosition(point.X, point.Y);
        }

        [return:MarshalAs(UnmanagedType.U1)]
        public bool updateLinePosition(float x, float y)
        {
             if (_bSelected)
             {
                _rx = x;
                _ry = y;

                switch (_orientation)
                {
                    case Orientation.Horizontal:
                        _y1 = y;
                        _y2 = y;

                        if (!_bPositionSet)
                        {
                            _state.getRotatedGridLine(this);
                        }

                        _bPositionSet = true;

                        return true;

                    case Orientation.Vertical:
                        _x1 = x;
                        _x2 = x;

                        if (!_bPositionSet)
                        {
                            _state.getRotatedGridLine(this);
                        }

                        _bPositionSet = true;

                        return true;
                }
             }

             return false;
        }

        /// <summary>
        /// Scales the x coordinates proportionally to a new width, e.g. x1 = 200 with prev 400 and
        /// new 800 becomes 400. The division is done in double. The caller must pass a nonzero
        /// previous maximum, because zero yields infinite or NaN positions.
        /// </summary>
        public void reScalePosX(float xMaxNew, float xMaxPrev)
        {
            _x1 = (float)((double)_x1 / (double)xMaxPrev * xMaxNew);
            _x2 = (float)((double)_x2 / (double)xMaxPrev * xMaxNew);

            _rx = (float)((double)_rx / (double)xMaxPrev * xMaxNew);
        }
        /// <summary>
        /// Y counterpart of reScalePosX, with the same nonzero requirement on yMaxPrev.
        /// </summary>
        public void reScalePosY(float yMaxNew, float yMaxPrev)
        {
            _y1 = (float)((double)_y1 / (double)yMaxPrev * yMaxNew);
            _y2 = (float)((double)_y2 / (double)yMaxPrev * yMaxNew);

            _ry = (float)((double)_ry / (double)yMaxPrev * yMaxNew);
        }

        /// <summary>
        /// Sets both y endpoints and the pivot Y to yNewPos; the x values and the rotation are
        /// untouched.
        /// </summary>
        public void updateVerticalPos(float yNewPos)
        {
            _y1 = yNewPos;
            _y2 = yNewPos;
            _ry = yNewPos;
        }

        /// <summary>
        /// Sets both x endpoints and the pivot X to xNewPos; the y values and the rotation are
        /// untouched.
        /// </summary>
        public void updateHorizontalPos(float xNewPos)
        {
            _x1 = xNewPos;
            _x2 = xNewPos;
            _rx = xNewPos;
        }

        /// <summary>
        /// Stretches the line along its own direction so it spans the image: a horizontal line gets
        /// x from min to max, and a vertical line gets y from min to max. The cross coordinate does
        /// not change.
        /// </summary>
        public void updateLineSpanFromImageMinMax(float xMin, float xMax, float yMin, float yMax)
        {
            switch (_orientation)
            {
                case Orientation.Horizontal:
                    _x1 = xMin;
                    _x2 = xMax;
                    break;

                case Orientation.Vertical:
                    _y1 = yMin;
                    _y2 = yMax;
                    break;
            }
        }

        /// <summary>
        /// Returns the absolute offset to another line, or (0, 0) unless both lines are visible.
        /// For two unrotated horizontal lines at y = 10 and 25 the result is (0, 15). Any mixed or
        /// rotated pair uses the rotated geometry: the centre of this line is projected onto the
        /// other line, and the result holds the component-wise distance.
        /// </summary>
        public PointF getDistanceToLineVecFloat(GridLine other)
        {
            PointF vec = new PointF();

            if (_bIsVisible && other._bIsVisible)
            {
                if (areHorizontalLines(this, other))
                {
                    vec.X = 0;
                    vec.Y = System.Math.Abs((float)this._y1 - (float)other._y1);
                }
                else if (areVerticalLines(this, other))
                {
                    vec.X = System.Math.Abs(this._x1 - other._x1);
                    vec.Y = 0;
                }
                else
                {
                    PointF ptCenterThis = _state.getRotatedGridLine(this).getCenterPoint();
                    PointF ptProjectOther = other._state.getRotatedGridLine(other).projectPointOnLine(ptCenterThis);

                    vec.X = System.Math.Abs((float)(ptProjectOther.X - ptCenterThis.X));
                    vec.Y = System.Math.Abs((float)(ptProjectOther.Y - ptCenterThis.Y));
                }
            }

            return vec;
        }

        /// <summary>
        /// Integer variant of getDistanceToLineVecFloat. For axis-aligned pairs each coordinate is
        /// truncated before subtracting, so y = 10.9 and 25.2 give 10 and 25, a distance of 15. In
        /// the rotated case the difference itself is truncated.
        /// </summary>
        public Point getDistanceToLineVecInt(GridLine other)
        {
            Point vec = new Point();

            if (_bIsVisible && other._bIsVisible)
            {
                if (areHorizontalLines(this, other))
                {
                    vec.X = 0;
                    vec.Y = System.Math.Abs((int)this._y1 - (int)other._y1);
                }
                else if (areVerticalLines(this, other))
                {
                    vec.X = System.Math.Abs((int)this._x1 - (int)other._x1);
                    vec.Y = 0;
                }
                else
                {
                    PointF ptCenterThis = _state.getRotatedGridLine(this).getCenterPoint();
                    PointF ptProjectOther = other._state.getRotatedGridLine(other).projectPointOnLine(ptCenterThis);

                    vec.X = System.Math.Abs((int)(ptProjectOther.X - ptCenterThis.X));
                    vec.Y = System.Math.Abs((int)(ptProjectOther.Y - ptCenterThis.Y));
                }
            }

            return vec;
        }

        /// <summary>
        /// Euclidean length of the rotated-case offset, e.g. an offset of (3, 4) gives 5. It is 0
        /// when either line is hidden or when the projected centre lies on the other line, and the
        /// positive check keeps Sqrt away from zero.
        /// </summary>
        public float getRotatedLinePixelDistanceFloat(GridLine other)
        {
            if (_bIsVisible && other._bIsVisible)
            {
                PointF ptCenterThis = _state.getRotatedGridLine(this).getCenterPoint();
                PointF ptProjectOther = other._state.getRotatedGridLine(other).projectPointOnLine(ptCenterThis);

                float xDiff = ptProjectOther.X - ptCenterThis.X;
                float yDiff = ptProjectOther.Y - ptCenterThis.Y;

                float squaredSum = xDiff * xDiff + yDiff * yDiff;

                if (squaredSum > 0)
                {
                    return (float)System.Math.Sqrt(squaredSum);
                }
            }

            return 0;
        }

        /// <summary>
        /// Prefixes the tag when a non-empty prefix is given; a null or empty prefix returns the
        /// bare tag.
        /// </summary>
        public string getLineHudName(string prefix)
        {
             if (prefix != null && prefix.Length > 0)
             {
                 string nameText = prefix + _tag;
                 return nameText;
             }
             return _tag;
        }

        /// <summary>
        /// Orders visible lines before invisible ones. Lines with equal visibility compare as 0, so
        /// a sort may reorder lines within each group.
        /// </summary>
        static public int compareGridLinesByVisibility(GridLine line1, GridLine line2)
        {
            bool bIsVis1 = line1._bIsVisible;
            bool bIsVis2 = line2._bIsVisible;

            // both visible <--> is equal
            if(bIsVis1 && bIsVis2)
            {
                return 0;
            }
            // visible lines come before invisible lines
            else if(bIsVis1 && !bIsVis2)
            {
                return -1;
            }
            // invisible lines come after visible lines
            else if(!bIsVis1 && bIsVis2)
            {
                return 1;
            }
            // the remaining condition is if both
            // lines are invisible <--> is equal
            return 0;
        }

        /// <summary>
        /// Returns the cached delegate that the static constructor creates, rather than allocating
        /// one per call.
        /// </summary>
        static public System.Comparison<GridLine> getVisibilityComparator()
        {
            return _visibilityComparator;
        }

        /// <summary>
        /// Returns the shared dictionary itself, so changes to it affect every name lookup in this
        /// class.
        /// </summary>
        static public Dictionary<string, NameRenderPos> getRenderPositionNameMap()
        {
            return _renderPosNameMap;
        }

        /// <summary>
        /// Reverse lookup by a linear scan of the eight entries. Every declared enum value has an
        /// entry; only a value outside the enum reaches the null return.
        /// </summary>
        static public string getRenderPositionNameByEnum(NameRenderPos posEnum)
        {
            foreach (KeyValuePair<string, NameRenderPos> pair in _renderPosNameMap)
            {
                if (pair.Value.Equals(posEnum))
                {
                    return pair.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a name outside the eight
        /// lowercase hyphenated keys, and the match is case-sensitive.
        /// </summary>
        static public NameRenderPos getRenderPositionByNameString(string txtPos)
        {
             return _renderPosNameMap[txtPos];
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-string object. A null object casts to
        /// null, and the indexer then throws ArgumentNullException.
        /// </summary>
        static public NameRenderPos getRenderPositionByNameStringObject(object stringObject)
        {
            string posString = (string) stringObject;
            return _renderPosNameMap[posString];
        }

         /// <summary>
         /// Returns the shared array of the four positions used by horizontal lines; writes to it
         /// are seen by every later caller.
         /// </summary>
         static public NameRenderPos[] getHorizontalRenderPositions()
        {
            return _horizontalRenderPositions;
        }
        
         /// <summary>
         /// Returns the shared array of the four positions used by vertical lines; writes to it are
         /// seen by every later caller.
         /// </summary>
         static public NameRenderPos[] getVerticalRenderPositions()
        {
            return _verticalRenderPositions;
        }


        /// <summary>
        /// Serializes 13 semicolon-separated fields in this order: the quoted tag, the quoted name,
        /// orientation, label position, visible, locked, x1, y1, x2, y2, pivot x, pivot y and
        /// angle. Numbers use the configured locale, so parseValuesFromString can read them back
        /// through config.strToFloat. Example:
        /// 'H1';'';Horizontal;AboveLeft;True;False;0;120.5;640;120.5;320;120.5;0.
        /// </summary>
        public string ToString(AppConfig config)
        {
            string gridLineSerialized = string.Concat("'" , _tag, "';",
                                                        "'", _name, "';",
                                                          _orientation.ToString(), ";", _nameRenderPos.ToString(),
                                                         ";", _bIsVisible.ToString(),
                                                         ";", _bLocked.ToString(),
                                                         ";", _x1.ToString(config.getDefaultNumberLocale()),
                                                         ";", _y1.ToString(config.getDefaultNumberLocale()),
                                                         ";", _x2.ToString(config.getDefaultNumberLocale()),
                                                         ";", _y2.ToString(config.getDefaultNumberLocale()),
                                                         ";", _rx.ToString(config.getDefaultNumberLocale()),
                                                         ";", _ry.ToString(config.getDefaultNumberLocale()),
                                                         ";", _rotationDeg.ToString(config.getDefaultNumberLocale()));

            return gridLineSerialized;
        }

        /// <summary>
        /// Same field layout as ToString(AppConfig), but the numbers are formatted with the current
        /// culture instead of the configured locale.
        /// </summary>
        public override string ToString()
        {
            string gridLineSerialized = string.Concat("'" , _tag, "';",
                                                        "'", _name, "';",
                                                          _orientation.ToString(), ";", _nameRenderPos.ToString(),
                                            ";", _bIsVisible.ToString(),
                                            ";", _bLocked.ToString(),
                                            ";", _x1.ToString(),
                                            ";", _y1.ToString(),
                                            ";", _x2.ToString(),
                                            ";", _y2.ToString(),
                                            ";", _rx.ToString(),
                                            ";", _ry.ToString(),
                                            ";", _rotationDeg.ToString());

            return gridLineSerialized;
        }


        /// <summary>
        /// Reads the layout written by ToString(AppConfig). Field 0, the tag, is not read. Input
        /// with fewer than 10 fields is ignored. The pivot and angle are read only when exactly 13
        /// fields are present. Any conversion failure is swallowed, and fields assigned before the
        /// failing one keep their new values.
        /// </summary>
        public void parseValuesFromString(string txtValues, AppConfig config, [MarshalAs(UnmanagedType.U1)] bool bGridLinesAllowed)
        {
            if (txtValues != null && txtValues.Length > 0)
            {
                char[] charSeparators = new char[] { ';' };
                string[] strings = txtValues.Split(charSeparators);

                if (strings.Length >= 10)
                {
                    try
                    {
                        _name = strings[1];
                        // Removes the first and last character, which are the quotes added by
                        // ToString.
                        _name = _name.Substring(1, _name.Length - 2); // strip quotes
                        _orientation = (Orientation)System.Enum.Parse(typeof(Orientation), strings[2], true);
                        _nameRenderPos = (NameRenderPos)System.Enum.Parse(typeof(NameRenderPos), strings[3], true);
                        // When grid lines are not allowed, the line is forced hidden whatever the
                        // stored flag says.
                        _bIsVisible = bGridLinesAllowed ? Convert.ToBoolean(strings[4]) : false;
                        _bLocked = Convert.ToBoolean(strings[5]);
                        _x1 = config.strToFloat(strings[6]);
                        _y1 = config.strToFloat(strings[7]);
                        _x2 = config.strToFloat(strings[8]);
                        _y2 = config.strToFloat(strings[9]);

                        if (strings.Length == 13)
                        {
                            _rx = config.strToFloat(strings[10]);
                            _ry = config.strToFloat(strings[11]);
                            _rotationDeg = config.strToFloat(strings[12]);
                        }

                        // Endpoints that are all zero count as never placed, so the line stays
                        // unpositioned.
                        if (_x1 != 0 || _x2 != 0 || _y1 != 0 || _y2 != 0)
                        {
                            _bPositionSet = true;

                            // A negative pivot or angle, such as the -1000000 sentinel left by a
                            // 10-field record, is replaced by the midpoint of the endpoints with
                            // no rotation. For example, x1 = 10 and x2 = 30 give a pivot X of 20.
                            if (_rx < 0 || _ry < 0 || _rotationDeg < 0)
                            {
                                _rx = (float)(_x1 + System.Math.Abs((float)_x2 - (float)_x1) * 0.5);
                                _ry = (float)(_y1 + System.Math.Abs((float)_y2 - (float)_y1) * 0.5);
                                _rotationDeg = 0;
                            }
                            else
                            {
                                // Otherwise the angle is clamped into 0 to 359, e.g. 400 becomes
                                // 359.
                                float fMinStep = System.Math.Max(0, _rotationDeg);
                                _rotationDeg = fMinStep;
                                _rotationDeg = System.Math.Min(359, fMinStep);
                            }

                            // Fills the rotated-line cache from the freshly parsed values.
                            _state.getRotatedGridLine(this);
                        }
                    }
                    catch (System.Exception) {}
                }
            }
        }

        /// <summary>
        /// Fills and returns the single HUD text object owned by this line, so the result is
        /// overwritten by the next call. The text is "tag: name" when a name exists, e.g. "H1:
        /// Roof", and otherwise just the tag.
        /// </summary>
        public GridLinesHudText getRenderableLineName(System.Drawing.Point ptRef)
        {
            _hudText.setCornerPosition(ptRef);
            _hudText.setPlacement(getLabelTextPlacement());

            if (_name != null && _name.Length > 0)
            {
                _hudText.setString(_tag + ": " + _name);
            }
            else
            {
                _hudText.setString(_tag);
            }

            return _hudText;
        }

        /// <summary>
        /// Clips into the per-line cached contacts and clipped line, so the UI can later read the
        /// hits through getCachedUiPanelClipContacts.
        /// </summary>
        public Line2D clipAndCacheUiRotatedLine(Line2D[] boundingLines)
        {
            return clipRotatedLineByBounds(boundingLines, _uiContacts, _boundsClippedLine);
        }

        // Clips the (rotated) line by the 4 bounding lines (0 top, 1 right, 2 bottom, 3 left, see ControllableGrid.updateBounds):
        // the two hit points go to 'contacts' and 'outLine'; outLine is empty when the line does not cross the bounds.
        public Line2D clipRotatedLineByBounds(Line2D[] bounds, System.Tuple<ContactPoint, ContactPoint> contacts, Line2D outLine)
        {
            Line2D line = getRotatedGridLine();
            // Both contacts are invalidated up front so no hit from an earlier call survives.
            ContactPoint[] hits = new ContactPoint[] { contacts.Item1.invalidate(), contacts.Item2.invalidate() };
            int numHits = 0;

            // An unplaced line or an undefined rotated line gets no hits and falls through to the
            // empty result.
            if (_bPositionSet && Line2D.isDefined(line))
            {
                // The scan stops as soon as two hits are found; bounds that are undefined or
                // parallel to the line cannot intersect it and are skipped.
                for (int id = 0; id < bounds.Length && numHits < 2; ++id)
                {
                    Line2D bound = bounds[id];
                    if (!bound.isDefined() || line.isParallel(bound))
                        continue;

                    // Against a horizontal bound the line is solved for x at the bound's y;
                    // otherwise it is solved for y at the bound's x.
                    PointF pt = bound.isHorizontal() ? new PointF(line.solveCoorX(bound.getBegin().Y), bound.getBegin().Y)
                                                     : new PointF(bound.getBegin().X, line.solveCoorY(bound.getBegin().X));
                    // The intersection of the infinite lines counts only if it lies within the
                    // coordinate ranges of both segments.
                    if (!bound.isPointBetweenLineCoordRange(pt) || !line.isPointBetweenLineCoordRange(pt))
                        continue;

                    // a line through a corner hits two bounds at the same point
                    if (numHits == 1 && Line2D.getDistanceOfPoints(hits[0].getPoint(), pt) < 0.5f)
                        continue;

                    // Records the hit point together with the bound and its index in the bounds
                    // array.
                    hits[numHits++].assign(bound, pt, id);
                }
            }

            // With fewer than two hits, the second contact is still invalid from the start, so
            // invalidating the first leaves both invalid.
            if (numHits < 2)
            {
                hits[0].invalidate();
                return outLine.makeEmpty();
            }

            return outLine.setFromPoints(hits[0].getPoint(), hits[1].getPoint());
        }

        /// <summary>
        /// Picks the contact with the smaller Y; on a tie it picks the larger X. For example, (5,
        /// 0) and (5, 100) give the first contact, and (10, 0) and (30, 0) give the second. The
        /// choice is copied into cp. The method returns null unless both contacts are defined.
        /// </summary>
        public ContactPoint findTopBoundsContact(System.Tuple< ContactPoint, ContactPoint > contacts, ContactPoint cp)
        {
            if (!ContactPoint.areDefined(contacts))
            {
                return null;
            }

            ContactPoint cp1 = contacts.Item1;
            ContactPoint cp2 = contacts.Item2;

            PointF pt1 = cp1.getPoint();
            PointF pt2 = cp2.getPoint();

            if (pt1.Y < pt2.Y)
            {
                return cp.copyFrom(cp1);
            }
            else if(pt1.Y > pt2.Y)
            {
                return cp.copyFrom(cp2);
            }
            else
            {
                if (pt1.X >= pt2.X)
                {
                    return cp.copyFrom(cp1);
                }
                else
                {
                    return cp.copyFrom(cp2);
                }
            }
        }

        /// <summary>
        /// Picks the contact with the larger Y; on a tie it picks the smaller X. The choice is
        /// copied into cp, and the method returns null unless both contacts are defined.
        /// </summary>
        public ContactPoint findBottomBoundsContact(System.Tuple< ContactPoint, ContactPoint > contacts, ContactPoint cp)
        {
            if (!ContactPoint.areDefined(contacts))
            {
                return null;
            }

            ContactPoint cp1 = contacts.Item1;
            ContactPoint cp2 = contacts.Item2;

            PointF pt1 = cp1.getPoint();
            PointF pt2 = cp2.getPoint();

            if (pt1.Y > pt2.Y)
            {
                return cp.copyFrom(cp1);
            }
            else if(pt1.Y < pt2.Y)
            {
                return cp.copyFrom(cp2);
            }
            else
            {
                if (pt1.X <= pt2.X)
                {
                    return cp.copyFrom(cp1);
                }
                else
                {
                     return cp.copyFrom(cp2);
                }
            }
        }

        /// <summary>
        /// Picks the contact with the larger X; on a tie it picks the larger Y. The choice is
        /// copied into cp, and the method returns null unless both contacts are defined.
        /// </summary>
        public ContactPoint findRightBoundsContact(System.Tuple< ContactPoint, ContactPoint > contacts, ContactPoint cp)
        {
            if (!ContactPoint.areDefined(contacts))
            {
                return null;
            }

            ContactPoint cp1 = contacts.Item1;
            ContactPoint cp2 = contacts.Item2;

            PointF pt1 = cp1.getPoint();
            PointF pt2 = cp2.getPoint();

            if (pt1.X > pt2.X)
            {
                return cp.copyFrom(cp1);
            }
            else if(pt1.X < pt2.X)
            {
                return cp.copyFrom(cp2);
            }
            else
            {
                if (pt1.Y >= pt2.Y)
                {
                    return cp.copyFrom(cp1);
                }
                else
                {
                    return cp.copyFrom(cp2);
                }
            }
        }

        /// <summary>
        /// Picks the contact with the smaller X; on a tie it picks the smaller Y. The choice is
        /// copied into cp, and the method returns null unless both contacts are defined.
        /// </summary>
        public ContactPoint findLeftBoundsContact(System.Tuple< ContactPoint, ContactPoint > contacts, ContactPoint cp)
        {
            if (!ContactPoint.areDefined(contacts))
            {
                return null;
            }

            ContactPoint cp1 = contacts.Item1;
            ContactPoint cp2 = contacts.Item2;

            PointF pt1 = cp1.getPoint();
            PointF pt2 = cp2.getPoint();

            if (pt1.X < pt2.X)
            {
                return cp.copyFrom(cp1);
            }
            else if(pt1.X > pt2.X)
            {
                return cp.copyFrom(cp2);
            }
            else
            {
                if (pt1.Y <= pt2.Y)
                {
                    return cp.copyFrom(cp1);
                }
                else
                {
                    return cp.copyFrom(cp2);
                }
            }
        }

        /// <summary>
        /// True when both clip contacts from the last UI clipping are defined.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public bool areUiBoundsContactPointsDefined()
        {
            return ContactPoint.areDefined(_ptClipA, _ptClipB);
        }

        /// <summary>
        /// Returns the tuple itself, so it reflects the most recent clipAndCacheUiRotatedLine call.
        /// </summary>
        public System.Tuple<ContactPoint, ContactPoint> getCachedUiPanelClipContacts()
        {
            return _uiContacts;
        }

        /// <summary>
        /// Chooses the label anchor from the clip contacts according to the render position. The
        /// Left positions use the left contact, and BelowRight and AboveRight use the right
        /// contact. The Top positions use the top contact and the Bottom positions use the bottom
        /// contact, with the Right variants shifted by the offset (4, 0). The chosen contact is
        /// written into _ptContact. The method returns kInvalidPoint when the contacts are
        /// undefined.
        /// </summary>
        public Point getLabelTextPosRefPoint(System.Tuple<ContactPoint, ContactPoint> contacts)
        {
            ContactPoint ptContact = _ptContact;

            if (ptContact == null)
            {
                return kInvalidPoint;
            }

            switch (_nameRenderPos)
            {
                case NameRenderPos.AboveLeft:
                {
                    ptContact = findLeftBoundsContact(contacts, ptContact);
                    return ptContact != null ? ptContact.getPointInt2D() : kInvalidPoint;
                }
                case NameRenderPos.BelowRight:
                {
                    ptContact = findRightBoundsContact(contacts, ptContact);
                    return ptContact != null ? ptContact.getPointInt2D() : kInvalidPoint;
                }
                case NameRenderPos.BelowLeft:
                {
                    ptContact = findLeftBoundsContact(contacts, ptContact);
                    return ptContact != null ? ptContact.getPointInt2D() : kInvalidPoint;
                }
                case NameRenderPos.BottomLeft:
                {
                    ptContact = findBottomBoundsContact(contacts, ptContact);
                    return ptContact != null ? ptContact.getPointInt2D() : kInvalidPoint;
                }
                case NameRenderPos.BottomRight:
                {
                    ptContact = findBottomBoundsContact(contacts, ptContact);
                    return ptContact != null ? ptContact.getPointInt2DWithOffset(4, 0) : kInvalidPoint;
                }
                case NameRenderPos.TopLeft:
                {
                    ptContact = findTopBoundsContact(contacts, ptContact);
                    return ptContact != null ? ptContact.getPointInt2D() : kInvalidPoint;
                }
                case NameRenderPos.TopRight:
                {
                    ptContact = findTopBoundsContact(contacts, ptContact);
                    return ptContact != null ? ptContact.getPointInt2DWithOffset(4, 0) : kInvalidPoint;
                }
                // Reached by AboveRight, the only enum value without its own case.
                default:
                {
                    ptContact = findRightBoundsContact(contacts, ptContact);
                    return ptContact != null ? ptContact.getPointInt2D() : kInvalidPoint;
                }
            }
        }

         /// <summary>
         /// Every enum value has an entry, e.g. AboveLeft maps to RightAbove; a value outside the
         /// enum would throw KeyNotFoundException.
         /// </summary>
         public GridLinesHudText.Placement getLabelTextPlacement()
         {
             NameRenderPos pos = _nameRenderPos;

             return _namePosToTxtPosMap[pos];
         }

        [return:MarshalAs(UnmanagedType.U1)]
        static public bool areHorizontalLines(GridLine line1, GridLine line2)
        {
            return line1._orientation == Orientation.Horizontal && !line1.IsRotated &&
                   line2._orientation == Orientation.Horizontal && !line2.IsRotated;
        }

        [return:MarshalAs(UnmanagedType.U1)]
        static public bool areVerticalLines(GridLine line1, GridLine line2)
        {
            return line1._orientation == Orientation.Vertical && !line1.IsRotated &&
                   line2._orientation == Orientation.Vertical && !line2.IsRotated;
        }

        [return:MarshalAs(UnmanagedType.U1)]
        static public bool isInvalidPointValue(ref Point point)
        {
            return point.X <= kInvalidPoint.X && point.Y <= kInvalidPoint.Y;
        }

        /// <summary>
        /// Builds the rotated line around the pivot, passing the effective angle and the kLongLine
        /// length to makeRotatedLineByCenterPoint. State stores the returned line as its cache.
        /// </summary>
        public Line2D computeRotatedGridLine(Line2D /*inout*/ bound)
        {
            float rotation = getEffectiveRotation();
            PointF pivot = new PointF(_rx, _ry);

            return bound.makeRotatedLineByCenterPoint(pivot, rotation, kLongLine);
        }

        /// <summary>
        /// Computes the half-differences in double, e.g. (0, 0) to (10, 4) gives (5, 2).
        /// </summary>
        public static PointF getMiddlePointOfLine(PointF ptBegin, PointF ptEnd)
        {
            float dx = (float)(((double)ptEnd.X - ptBegin.X) * 0.5);
            float dy = (float)(((double)ptEnd.Y - ptBegin.Y) * 0.5);

            PointF ptMiddle = new PointF( (float)(ptBegin.X + dx), (float)(ptBegin.Y + dy) );
            return ptMiddle;
        }

        /// <summary>
        /// Horizontal lines default to AboveLeft and vertical lines to TopRight. A cast integer
        /// outside the enum throws.
        /// </summary>
        private NameRenderPos getDefaultNameRenderPos(Orientation lineOrientation)
        {
            switch(lineOrientation)
            {
                case Orientation.Horizontal:
                    return NameRenderPos.AboveLeft;
                case Orientation.Vertical:
                    return NameRenderPos.TopRight;
            }

            throw new System.Exception("Error: Unknown Orientation enum value = " + lineOrientation.ToString());
        }

        /// <summary>
        /// Vertical lines are offset by -90 degrees, e.g. a stored angle of 0 becomes -90 and 30
        /// becomes -60. Horizontal lines use the stored angle unchanged.
        /// </summary>
        private float getEffectiveRotation()
        {
            float rotation = _rotationDeg;

            if (_orientation == Orientation.Vertical)
            {
                rotation = rotation - 90;
            }

            return rotation;
        }

        private Line2D getRotatedGridLine()
        {
            return _state.getRotatedGridLine(this);
        }

        /// <summary>
        /// Maps the eight lowercase hyphenated names to render positions; the static constructor
        /// fills it.
        /// </summary>
        private static Dictionary<string, NameRenderPos> _renderPosNameMap = null;
        /// <summary>
        /// Maps each render position to the HUD text placement used by getLabelTextPlacement.
        /// </summary>
        private static Dictionary<NameRenderPos, GridLinesHudText.Placement> _namePosToTxtPosMap = null;

        private static NameRenderPos[] _horizontalRenderPositions = new NameRenderPos[]
        {
            NameRenderPos.AboveRight, NameRenderPos.AboveLeft, NameRenderPos.BelowRight, NameRenderPos.BelowLeft
        };

        private static NameRenderPos[] _verticalRenderPositions = new NameRenderPos[]
        {
            NameRenderPos.TopRight, NameRenderPos.TopLeft, NameRenderPos.BottomRight, NameRenderPos.BottomLeft
        };

        /// <summary>
        /// Sentinel for an unset pivot; it also forms kInvalidPoint.
        /// </summary>
        private static float kInvalidValue = -1000000;
        private static float kLongLine = 15000;
        private static Point kInvalidPoint = new Point( (int)kInvalidValue, (int)kInvalidValue );


        /// <summary>
        /// The static field initializers, including the null ones for these fields, run before this
        /// body, so the assignments here are the values that remain in place.
        /// </summary>
        static GridLine()
        {
            _visibilityComparator = new System.Comparison<GridLine>(compareGridLinesByVisibility);

            _renderPosNameMap = new Dictionary<string, NameRenderPos>();

            _renderPosNameMap.Add("above-right", NameRenderPos.AboveRight);
            _renderPosNameMap.Add("above-left", NameRenderPos.AboveLeft);
            _renderPosNameMap.Add("below-right", NameRenderPos.BelowRight);
            _renderPosNameMap.Add("below-left", NameRenderPos.BelowLeft);
            _renderPosNameMap.Add("top-right", NameRenderPos.TopRight);
            _renderPosNameMap.Add("top-left", NameRenderPos.TopLeft);
            _renderPosNameMap.Add("bottom-right", NameRenderPos.BottomRight);
            _renderPosNameMap.Add("bottom-left", NameRenderPos.BottomLeft);

             _namePosToTxtPosMap = new Dictionary<NameRenderPos, GridLinesHudText.Placement>();

             _namePosToTxtPosMap.Add(NameRenderPos.AboveRight, GridLinesHudText.Placement.LeftAbove);
             _namePosToTxtPosMap.Add(NameRenderPos.AboveLeft, GridLinesHudText.Placement.RightAbove);
             _namePosToTxtPosMap.Add(NameRenderPos.BelowRight, GridLinesHudText.Placement.LeftBelow);
             _namePosToTxtPosMap.Add(NameRenderPos.BelowLeft, GridLinesHudText.Placement.RightBelow);
             _namePosToTxtPosMap.Add(NameRenderPos.TopRight, GridLinesHudText.Placement.RightBelow);
             _namePosToTxtPosMap.Add(NameRenderPos.TopLeft, GridLinesHudText.Placement.LeftBelow);
             _namePosToTxtPosMap.Add(NameRenderPos.BottomRight, GridLinesHudText.Placement.RightAbove);
             _namePosToTxtPosMap.Add(NameRenderPos.BottomLeft, GridLinesHudText.Placement.LeftAbove);
        }

        static private System.Comparison<GridLine> _visibilityComparator = null;

        private Orientation _orientation;

        private bool _bIsVisible;
        private bool _bSelected;
        private bool _bPositionSet;
        private bool _bHighlighted;
        private bool _bLocked;

        private float _x1;
        private float _y1;
        private float _x2;
        private float _y2;

        private float _rx;
        private float _ry;
        private float _rotationDeg;

        /// <summary>
        /// Output buffer reused by clipAndCacheUiRotatedLine.
        /// </summary>
        private Line2D _boundsClippedLine;

        private System.Tuple<ContactPoint, ContactPoint> _uiContacts;

        private ContactPoint _ptClipA;
        private ContactPoint _ptClipB;

        private string _tag;
        private string _name;
        private NameRenderPos _nameRenderPos;

        /// <summary>
        /// Scratch contact that receives the label anchor chosen in getLabelTextPosRefPoint.
        /// </summary>
        private ContactPoint _ptContact;
        private GridLinesHudText _hudText;

        /// <summary>
        /// Snapshot of the inputs used for the last rotated-line build, plus the cached result.
        /// </summary>
        private class State
        {
            /// <summary>
            /// A rebuild is needed only when the angle is not the sentinel, the line is positioned,
            /// and the angle, an endpoint or the pivot differs from the snapshot.
            /// </summary>
            [return:MarshalAs(UnmanagedType.U1)]
            public bool isComputeNewRotatedLine(GridLine line)
            {
                return  line._rotationDeg != kInvalidValue &&
                        line.IsPositionSet &&
                        (_rotationAngle == kInvalidValue ||
                         _rotationAngle != line._rotationDeg ||
                         _ptBegin.X != line._x1 || _ptBegin.Y != line._y1 ||
                         _ptEnd.X != line._x2 || _ptEnd.Y != line._y2 ||
                         _ptRotateCenter.X != line._rx || _ptRotateCenter.Y != line._ry);
            }

            /// <summary>
            /// Returns the same cached Line2D object each time, refreshed in place of the old
            /// result when the inputs changed. Callers share that object.
            /// </summary>
            public Line2D getRotatedGridLine(GridLine gridLine)
            {
                if (isComputeNewRotatedLine(gridLine))
                {
                    _cachedRotatedLine = gridLine.computeRotatedGridLine(_cachedRotatedLine);
                    updateState(gridLine);
                }

                return _cachedRotatedLine;
            }

            /// <summary>
            /// Records the inputs that match the line just built, so later calls can detect
            /// changes.
            /// </summary>
            public void updateState(GridLine gridLine)
            {
                _ptBegin = gridLine.PointBegin;
                _ptEnd = gridLine.PointEnd;
                _ptRotateCenter = gridLine.PointRotateCenter;
                _rotationAngle = gridLine._rotationDeg;
            }

            private PointF _ptBegin;
            private PointF _ptEnd;
            private PointF _ptRotateCenter;
            private float _rotationAngle;
            private Line2D _cachedRotatedLine = new Line2D();
        }
    }
}
