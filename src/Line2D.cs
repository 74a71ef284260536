/*
 * Represents a 2D line segment by its two end points, plus a cached slope and y-intercept of the
 * line through them. Mutators recompute the cache whenever they move points, either through
 * setFromPoints or inline; copy transfers all four fields as they are. Most mutators return this,
 * so calls can be chained. A vertical segment stores slope 0, so the solving and comparison
 * methods test isVertical and isHorizontal before they rely on the slope. A segment with both end
 * points at (0,0) counts as undefined, and makeEmpty produces one.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using static Module1;

namespace IXVAVIO
{
    public partial class Line2D
    {
        /// <summary>
        /// Returned by solveCoorX and solveCoorY when no coordinate fits; makeEmpty also stores it
        /// as the slope and intercept.
        /// </summary>
        public static float kInvalid = -1E+9f;
        /// <summary>
        /// For coordinates of magnitude 1 or more, two different float values differ by much more
        /// than this, so the vertical, horizontal and parallel tests amount to exact equality
        /// there.
        /// </summary>
        private static float kLineEpsilon = 1E-10f;
        /// <summary>
        /// Used by makeZeroTrulyZero to snap the tiny nonzero float results of sin and cos at
        /// multiples of 90 degrees to exactly 0.
        /// </summary>
        private static float kZeroThreshold = 0.001f;

        PointF _p1 = new PointF();
        PointF _p2 = new PointF();
        /// <summary>
        /// computeSlope stores 0 for vertical segments too, so a slope of 0 alone does not mean the
        /// line is horizontal.
        /// </summary>
        float _slope = 0.0f;
        float _intercept = 0.0f;

        /// <summary>
        /// Both points stay at (0,0), so the new line reports isDefined() as false until it is set.
        /// </summary>
        public Line2D()
        {

        }

        public Line2D(PointF p1, PointF p2)
        {
            setFromPoints(p1, p2);
        }

        public Line2D setFromFloats(float x1, float y1, float x2, float y2)
        {
            var pt1 = new PointF(x1, y1);
            var pt2 = new PointF(x2, y2);

            return setFromPoints(pt1, pt2);
        }

        public Line2D setFromIntPoints(Point p1, Point p2)
        {
            var pt1 = new PointF(p1.X, p1.Y);
            var pt2 = new PointF(p2.X, p2.Y);

            return setFromPoints(pt1, pt2);
        }

        /// <summary>
        /// Central setter. The slope is taken from p1 to p2, and the intercept is chosen so that y
        /// = slope * x + intercept passes through p1.
        /// </summary>
        public Line2D setFromPoints(PointF p1, PointF p2)
        {
            _p1 = p1;
            _p2 = p2;

            float slope = computeSlope(_p1, _p2);
            _slope = slope;

            float intercept = computeIntercept(slope, _p1);
            _intercept = intercept;

            return this;
        }


        /// <summary>
        /// Slope and intercept are recomputed from the points, so a clone of a line emptied by
        /// makeEmpty gets 0 instead of kInvalid.
        /// </summary>
        public Line2D clone()
        {
            return new Line2D(_p1, _p2);
        }

        public Line2D copy(Line2D other)
        {
            _p1 = other._p1;
            _p2 = other._p2;
            _slope = other._slope;
            _intercept = other._intercept;

            return this;
        }


        public PointF getBegin()
        {
            return _p1;
        }

        public PointF getEnd()
        {
            return _p2;
        }

        public Point getBeginInt()
        {
            return new Point((int)_p1.X, (int)_p1.Y);
        }

        public Point getEndInt()
        {
            return new Point((int)(_p2.X), (int)(_p2.Y));
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool isVertical()
        {
            double deltaX = Math.Abs(_p2.X - _p1.X);
            return deltaX < kLineEpsilon;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isHorizontal()
        {
            double deltaY = Math.Abs(_p2.Y - _p1.Y);
            return deltaY < kLineEpsilon;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isDefined(Line2D line)
        {
            return (line != null && line.isDefined());
        }

        /// <summary>
        /// Only the exact all-zero pair counts as undefined; a single-point segment such as
        /// (3,3)-(3,3) is defined.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isDefined()
        {
            if (_p1.X == 0.0f && _p1.Y == 0.0f && _p2.X == 0.0f && _p2.Y == 0.0)
                return false;

            return true;
        }


        /// <summary>
        /// Inclusive test against the axis-aligned box spanned by the end points; a point inside
        /// the box can still lie off the line.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isPointBetweenLineCoordRange(PointF pt)
        {
            if (pt.X < getMinCoordX())
                return false;

            if (pt.X > getMaxCoordX())
                return false;

            if (pt.Y < getMinCoordY())
                return false;

            if (pt.Y > getMaxCoordY())
                return false;

            return true;
        }

        // "Parallel" or "similar" orientation means either the both lines are vertical or the slope of the lines are similar.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isParallel(Line2D other)
        {
            if ((isVertical() && other.isVertical()) || (isHorizontal() && other.isHorizontal()))
                return true;

            // When only one line is vertical, the slopes cannot be compared. A vertical line and a
            // horizontal line both store slope 0 and would otherwise count as parallel.
            if (isVertical() != other.isVertical())
                return false;

            double delta = Math.Abs(_slope - other._slope);
            return delta < kLineEpsilon;
        }


        public float getMinCoordX()
        {
            return Math.Min(_p1.X, _p2.X);
        }

        public float getMinCoordY()
        {
            return Math.Min(_p1.Y, _p2.Y);
        }

        public float getMaxCoordX()
        {
            return Math.Max(_p1.X, _p2.X);
        }

        public float getMaxCoordY()
        {
            return Math.Max(_p1.Y, _p2.Y);
        }

        /// <summary>
        /// The segment (0,0)-(3,4) gives 5; a zero-length segment returns 0 without calling Sqrt.
        /// </summary>
        public float getLength()
        {
            double length;
            float deltaX = _p2.X - _p1.X;
            float deltaY = _p2.Y - _p1.Y;
            float lenSquared = deltaX * deltaX + deltaY * deltaY;

            if (lenSquared > 0.0)
                length = Math.Sqrt(lenSquared);
            else
                length = 0.0;

            return (float)length;
        }

        /// <summary>
        /// Avoids the square root; getShortestLine and getLongestLine compare with this value.
        /// </summary>
        public float getLengthSquared()
        {
            float deltaX = _p2.X - _p1.X;
            float deltaY = _p2.Y - _p1.Y;

            return (float)(deltaX * deltaX + deltaY * deltaY);
        }


        /// <summary>
        /// Distance to the infinite line through both end points, not to the segment. For the line
        /// (0,0)-(10,0) and the point (5,3): d1 = -30, d2 = 0, and |-30| / 10 = 3. A zero-length
        /// segment divides by zero.
        /// </summary>
        public float distanceToPoint(PointF pt)
        {
            float x, y;

            x = pt.X; y = pt.Y;

            double d1 = (_p2.Y - _p1.Y) * x - (_p2.X - _p1.X) * y;
            double d2 = (_p2.X) * (_p1.Y) - _p2.Y * _p1.X;
            float d3 = Math.Abs((float)(d1 + d2));

            return (float)d3 / getLength();
        }


        /// <summary>
        /// Keeps the center and the direction and sets the length, but the new begin lies toward
        /// the old end. (0,0)-(4,0) with length 8 becomes (6,0)-(-2,0). A zero-length segment has
        /// no direction, and normalizing the zero vector gives NaN coordinates.
        /// </summary>
        public Line2D makeLength(float length)
        {
            PointF pc = getCenterPoint();

            var v1 = new Vector2(pc.X, pc.Y);

            var vDir = Vector2.Multiply(Vector2.Normalize(new Vector2(_p2.X, _p2.Y) - v1), length * 0.5f);

            var v1a = v1 + vDir;
            var v1b = v1 - vDir;

            var pv1a = ToPointF(v1a);
            var pv1b = ToPointF(v1b);

            setFromPoints(pv1a, pv1b);

            return this;
        }


        /// <summary>
        /// All-zero points make isDefined() false; the slope and intercept are set to kInvalid
        /// rather than recomputed.
        /// </summary>
        public Line2D makeEmpty()
        {
            _p1 = new PointF(0.0f, 0.0f);
            _p2 = new PointF(0.0f, 0.0f);

            _slope = kInvalid;
            _intercept = kInvalid;

            return this;
        }

        public PointF getCenterPoint()
        {
            double deltaX = (_p2.X - _p1.X) * 0.5;
            float cx = (float)(_p1.X + deltaX);

            double deltaY = (_p2.Y - _p1.Y) * 0.5;
            float cy = (float)(_p1.Y + deltaY);

            var pt = new PointF(cx, cy);

            return pt;
        }

        /// <summary>
        /// Moves the segment so that its midpoint lands on pt, keeping each end point's offset and
        /// the order of the end points.
        /// </summary>
        public Line2D reCenterTo(PointF pt)
        {
            PointF pc = getCenterPoint();
            
            var centerPoint = new Vector2(pc.X, pc.Y);

            var side1 = new Vector2(_p1.X, _p1.Y) - centerPoint;
            var side2 = new Vector2(_p2.X, _p2.Y) - centerPoint;

            var pCenter = new Vector2(pt.X, pt.Y);

            var pNewA = pCenter + side1;
            var pNewB = pCenter + side2;

            var pa = ToPointF(pNewA);
            var pb = ToPointF(pNewB);

            setFromPoints(pa, pb);

            return this;
        }

        /// <summary>
        /// The direction is taken toward _p1, so the new begin stays on the old begin's side.
        /// (0,0)-(4,0), recentered to (10,10) with length 2, gives (9,10)-(11,10).
        /// </summary>
        public Line2D reCenterToWithLength(PointF pt, float length)
        {
            var pc = getCenterPoint();

            var v1 = new Vector2(pc.X, pc.Y);
            var v2 = new Vector2(_p1.X, _p1.Y);

            var vcp = Vector2.Multiply(Vector2.Normalize(v2 - v1), length * 0.5f);
            var vcpn = Vector2.Negate(vcp);

            var pv = new Vector2(pt.X, pt.Y);

            var pNewA = pv + vcp;
            var pNewB = pv + vcpn;

            var pa = ToPointF(pNewA);
            var pb = ToPointF(pNewB);

            setFromPoints(pa, pb);

            return this;
        }

        /// <summary>
        /// For a non-vertical line this inverts y = slope * x + intercept with no check against the
        /// segment's range. With slope 2 and intercept 1, y = 5 gives x = 2.
        /// </summary>
        public float solveCoorX(float y)
        {
            if (isVertical())
            {
                // There is only coordinate (x, N/A), so the x value is always the same on the line.
                var pt = new PointF(_p1.X, y);
                // A vertical line gives its x only when y lies within the segment's y range.
                if (isPointBetweenLineCoordRange(pt))
                    return _p1.X;
                else
                    return kInvalid;
            }

            float slope = _slope;
            // A vertical line has already returned, so a slope of 0 here means the line is
            // horizontal; then x is defined only when y matches the line's y, and p1.X is
            // returned.
            if (slope != 0.0)
            {
                float x = (float)(y - _intercept) / slope;

                return x;
            }

            // The "y" coordinate is the same for both points so the line must be horizontal

            double delta = Math.Abs(y - _p1.Y);
            if (delta < kLineEpsilon)
                return _p1.X;

            return kInvalid;
        }

        /// <summary>
        /// The horizontal case is tested first, so a single-point segment takes that branch. A
        /// horizontal line gives its y only when x lies within the x range. Otherwise y = slope * x
        /// + intercept: slope 2 and intercept -1 with x = 3 gives 5.
        /// </summary>
        public float solveCoorY(float x)
        {
            if (isHorizontal())
            {
                // There is only coordinate (N/A, y), so the y value is always the same on the line.
                var pt = new PointF(x, _p1.Y);
                if (isPointBetweenLineCoordRange(pt))
                    return _p1.Y;
                else
                    return kInvalid;
            }

            // Any y on a vertical line fits, so when x matches, p1.Y is returned as a
            // representative value.
            if (isVertical())
            {
                double delta = Math.Abs(x - _p1.X);
                if (delta < kLineEpsilon)
                    return _p1.Y;

                return kInvalid;
            }

            float y = _slope * x + _intercept;
            return y;
        }

        /// <summary>
        /// Replaces both points and ignores the current geometry. The angle is measured from the +x
        /// axis. Center (10,10), 90 degrees and length 4: cos snaps to 0 and sin is 1, giving
        /// (10,8)-(10,12), which is exactly vertical.
        /// </summary>
        public Line2D makeRotatedLineByCenterPoint(PointF pc, float rotationDegrees, float lineLength)
        {
            float halfLineLength = lineLength * 0.5f;

            float angle = rotationDegrees * (float)Math.PI / 180.0f;
            double angleRads = angle;

            float deltaX = (float)(makeZeroTrulyZero((float)Math.Cos(angleRads)) * halfLineLength);
            float deltaY = (float)(makeZeroTrulyZero((float)Math.Sin(angleRads)) * halfLineLength);

            _p1.X = (float)(pc.X - deltaX);
            _p1.Y = (float)(pc.Y - deltaY);

            _p2.X = (float)(pc.X + deltaX);
            _p2.Y = (float)(pc.Y + deltaY);

            float slope = computeSlope(_p1, _p2);
            _slope = slope;

            float intercept = computeIntercept(slope, _p1);
            _intercept = intercept;

            return this;
        }

        /// <summary>
        /// Rotates p1's offset from the midpoint with the standard rotation matrix. The new p2 is
        /// that offset negated, which holds because the midpoint is halfway between the points.
        /// (0,0)-(2,0) turned by 90 degrees gives about (1,-1)-(1,1).
        /// </summary>
        public Line2D rotate(float rotationDegrees)
        {
            PointF pc = getCenterPoint();
            var centerPt = new Vector2(pc.X, pc.Y);

            var a = new Vector2((float)(_p1.X - centerPt.X), (float)(_p1.Y - centerPt.Y));

            float angle = rotationDegrees * (float)Math.PI / 180.0f;
            double angleRads = angle;

            float sinAngle = (float)Math.Sin(angleRads);
            float cosAngle = (float)Math.Cos(angleRads);

            float ya = a.Y;
            float xa = a.X;

            var delta = new Vector2((float)(xa * cosAngle - ya * sinAngle), (float)(ya * cosAngle + xa * sinAngle));
            var newA = centerPt + delta;
            var newB = centerPt - delta;

            PointF a1 = ToPointF(newA);
            PointF b1 = ToPointF(newB);

            setFromPoints(a1, b1);

            return this;
        }

        /// <summary>
        /// Reflects each x about the midpoint's x and leaves y unchanged. (0,0)-(4,2) becomes
        /// (4,0)-(0,2), and the slope changes sign from 0.5 to -0.5.
        /// </summary>
        public Line2D mirrorAroundCenter()
        {
            double deltaX = (_p2.X - _p1.X) * 0.5;
            float cx = (float)(_p1.X + deltaX);

            double newCenter = cx;

            _p1.X = (float)(newCenter - (_p1.X - newCenter));
            _p2.X = (float)(newCenter - (_p2.X - newCenter));

            float slope = computeSlope(_p1, _p2);
            _slope = slope;

            float intercept = computeIntercept(slope, _p1);
            _intercept = intercept;

            return this;
        }


        /// <summary>
        /// On equal lengths lineA is returned, while getLongestLine returns lineB on a tie.
        /// </summary>
        public static Line2D getShortestLine(Line2D lineA, Line2D lineB)
        {
            double lenA = lineA.getLengthSquared();
            double lenB = lineB.getLengthSquared();

            if (lenA <= lenB)
                return lineA;

            return lineB;
        }

        public Line2D getShortestLine(Line2D other)
        {
            double len1 = getLengthSquared();
            double len2 = other.getLengthSquared();

            // On equal lengths this instance is returned.
            Line2D shortestLine = len1 <= len2 ? this : other;

            return shortestLine;
        }


        /// <summary>
        /// Projects onto the infinite line; s is not clamped, so the result lies between the end
        /// points only when s is in [0, 1]. (0,0)-(10,0) with the point (15,3) gives s = 150/100 =
        /// 1.5 and the result (15,0). A zero-length segment divides by zero.
        /// </summary>
        public PointF projectPointOnLine(PointF pt)
        {
            var pt1 = new Vector2(_p1.X, _p1.Y);
            var pt2 = new Vector2(_p2.X, _p2.Y);
            var ptX = new Vector2(pt.X, pt.Y);

            Vector2 LineDirVec = pt2 - pt1;
            double s1 = Vector2.Dot(ptX - pt1, LineDirVec); // dot product
            double s2 = Vector2.Dot(LineDirVec, LineDirVec); // dot product
            float s = (float)(s1 / s2);

            Vector2 MultVal = Vector2.Multiply(s, LineDirVec);
            var projectedPt = pt1 + MultVal;

            var point = new PointF(projectedPt.X, projectedPt.Y);

            return point;
        }

        /// <summary>
        /// Adds Width to both x values and Height to both y values, then refreshes the slope and
        /// intercept.
        /// </summary>
        public Line2D translateBy(SizeF xyDelta)
        {
            double deltaX = _p1.X;
            _p1.X = (float)(xyDelta.Width + deltaX);

            deltaX = _p2.X;
            _p2.X = (float)(xyDelta.Width + deltaX);


            double deltaY = _p1.Y;
            _p1.Y = (float)(xyDelta.Height + deltaY);

            deltaY = _p2.Y;
            _p2.Y = (float)(xyDelta.Height + deltaY);


            float slope = computeSlope(_p1, _p2);
            _slope = slope;

            float intercept = computeIntercept(slope, _p1);
            _intercept = intercept;

            return this;
        }

        public override string ToString()
        {
            // The floats are formatted with the current culture, for example "(1.5; 2)-(3; 4)".
            string val = "(" + _p1.X + "; " + _p1.Y + ")-(" + _p2.X + "; " + _p2.Y + ")";
            return val;
        }


        public static Line2D getLongestLine(Line2D lineA, Line2D lineB)
        {
            double lenA = lineA.getLengthSquared();
            double lenB = lineB.getLengthSquared();

            if (lenA > lenB)
                return lineA;

            return lineB;
        }

        public static float getDistanceOfPoints(PointF ptBegin, PointF ptEnd)
        {
            double length;
            float deltaX = ptEnd.X - ptBegin.X;
            float deltaY = ptEnd.Y - ptBegin.Y;
            float lenSquared = deltaX * deltaX + deltaY * deltaY;

            if (lenSquared > 0.0)
                length = System.Math.Sqrt(lenSquared);
            else
                length = 0.0;

            return (float)length;
        }


        /// <summary>
        /// Returns 0 for a vertical segment instead of infinity. (1,1)-(3,5) gives 4/2 = 2.
        /// </summary>
        private float computeSlope(PointF p1, PointF p2)
        {
            var deltaX = p2.X - p1.X;
            if (deltaX == 0.0)
                return 0.0f;

            var deltaY = p2.Y - p1.Y;

            var slope = (float)deltaY / (float)deltaX;

            return slope;
        }

        /// <summary>
        /// b = y1 - m * x1, so (1,1) with slope 2 gives -1. For a vertical segment the slope is 0,
        /// which makes the intercept p1.Y.
        /// </summary>
        private float computeIntercept(float mSlope, PointF p1)
        {
            var tempY = p1.Y;
            var temp1 = p1.X * mSlope;
            var intercept = (float)(tempY - temp1);

            return intercept;
        }


        /// <summary>
        /// A null argument yields a default PointF at (0,0); any other value is returned as given.
        /// </summary>
        ValueType getPointOrNewIfNull(ValueType pt)
        {
            if (pt != null)
                return pt;

            return new PointF();
        }


        private static float degsToRadians(float degrees)
        {
            return (float)(degrees * System.Math.PI / 180.0);
        }

        private static float makeZeroTrulyZero(float val)
        {
            // Values with a magnitude below kZeroThreshold become 0; for example cos(90 degrees)
            // in float is tiny but not 0.
            if (Math.Abs(val) < kZeroThreshold)
                return 0.0f;

            return val;
        }
    }
}
