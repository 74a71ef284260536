/*
 * Stores two grid line spacings, set once in the constructor and only read afterwards, since no
 * member changes them.
 */
using System.Windows.Forms;

namespace IXVAVIO
{
    public class GridSpacing
    {
        /// <summary>
        /// The x distance sets the spacing of vertical lines and the y distance that of horizontal
        /// lines; neither value is checked.
        /// </summary>
        public GridSpacing(double dxVerticalLines, double dyHorizontalLines)
        {
            _verticalLineSpacing = dxVerticalLines;
            _horizontalLineSpacing = dyHorizontalLines;
        }

        public double getVerticalLineSpacing() { return _verticalLineSpacing; }

        public double getHorizontalLineSpacing() { return _horizontalLineSpacing; }

        private double _verticalLineSpacing;
        private double _horizontalLineSpacing;
    }
}
