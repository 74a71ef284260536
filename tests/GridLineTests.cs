using System;
using System.Drawing;
using Xunit;

namespace IXVAVIO.Tests
{
    public class GridLineTests
    {
        [Fact]
        public void aRotatedLineIsClippedByTheBounds()
        {
            // bounds of the area (0, 0)-(100, 100): top, right, bottom, left
            Line2D[] bounds = new Line2D[] {
                new Line2D().setFromFloats(0, 0, 100, 0), new Line2D().setFromFloats(100, 0, 100, 100),
                new Line2D().setFromFloats(0, 100, 100, 100), new Line2D().setFromFloats(0, 0, 0, 100) };
            // The clipping fills in the contact points and clears them when the line misses the
            // area.
            Tuple<ContactPoint, ContactPoint> contacts = Tuple.Create(new ContactPoint(), new ContactPoint());
            GridLine line = new GridLine("V1", GridLine.Orientation.Vertical, true);
            line.IsSelected = true;
            line.updateLinePosition(50, 40);
            line.RotationDegrees = 45;

            // through (50, 40) at 45 degrees from the vertical: from the top at x = 90 to the left at y = 90
            Line2D clipped = line.clipRotatedLineByBounds(bounds, contacts, new Line2D());
            PointF[] ends = new PointF[] { clipped.getBegin(), clipped.getEnd() };
            // From (50, 40), going up 40 at 45 degrees moves 40 right to (90, 0); going left 50
            // moves 50 down to (0, 90).
            Assert.Contains(ends, pt => Math.Abs(pt.X - 90) < 0.01 && Math.Abs(pt.Y) < 0.01);
            Assert.Contains(ends, pt => Math.Abs(pt.X) < 0.01 && Math.Abs(pt.Y - 90) < 0.01);
            Assert.True(ContactPoint.areDefined(contacts));

            // moved out of the area it crosses no bound
            line.updateLinePosition(300, 300);
            // The earlier result is passed back in as the output line, and it must come back
            // undefined.
            Assert.False(Line2D.isDefined(line.clipRotatedLineByBounds(bounds, contacts, clipped)));
            Assert.False(ContactPoint.areDefined(contacts));
        }
    }
}
