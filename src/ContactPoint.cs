/*
 * Keeps a point together with a line and an integer id, and an id of -1 marks the point as
 * undefined. assign and copyFrom set all three fields and return the same instance, so calls can
 * be chained. invalidate resets only the id and leaves the line and point as they were. A new
 * instance starts with id 0, so it counts as defined until invalidate is called.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class ContactPoint
    {
        private Line2D _line;
        private PointF _point;
        private int _boundingLineID;
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isDefined()
        {
            return (_boundingLineID != -1);
        }

        public ContactPoint invalidate()
        {
            _boundingLineID = -1;
            return this;
        }
        

        public PointF getPoint()
        {
            return _point;
        }

        public Point getPointInt2D()
        {
            // The casts truncate toward zero, so (2.7, -1.5) becomes (2, -1).
            var pt = new Point((int)_point.X, (int)_point.Y);
            return pt;
        }

        public Point getPointInt2DWithOffset(int xOff, int yOff)
        {
            // The offset is added after truncation, so (2.7, 3.2) with offset (10, 10) gives (12,
            // 13).
            var pt = new Point((int)_point.X + xOff, (int)_point.Y + yOff);
            return pt;
        }


        public ContactPoint copyFrom(ContactPoint other)
        {
            _line = other._line;
            _point = other._point;
            _boundingLineID = other._boundingLineID;

            return this;
        }

        public ContactPoint assign(Line2D line, PointF point, int clipLineID)
        {
            _line = line;
            _point = point;
            _boundingLineID = clipLineID;

            return this;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public static bool areDefined(Tuple<ContactPoint, ContactPoint> points)
        {
            return areDefined(points.Item1, points.Item2);
        }
      
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool areDefined(ContactPoint p1, ContactPoint p2)
        {
            // The pair counts as defined only when both points are non-null and neither has the -1
            // id.
            if (p1 != null && p1._boundingLineID != -1)
            {
                if (p2 != null && p2._boundingLineID != -1)
                    return true;
            }

            return false;
        }
    }
}
