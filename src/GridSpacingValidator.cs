using System.Windows.Forms;

namespace IXVAVIO
{
    // Checks a unit grid spacing before it is taken into use: grid lines closer than DEFAULT_GRID_LINE_SPACE_LIMIT_PX
    // pixels would cover the image, so the user is asked whether to keep such a spacing.
    public class GridSpacingValidator
    {
        private const int DEFAULT_GRID_LINE_SPACE_LIMIT_PX = 8;

        private double _gridSpacingInUnits;
        private string _title;

        public GridSpacingValidator(double gridSpacingInUnits, string title)
        {
            _gridSpacingInUnits = gridSpacingInUnits;
            _title = title;
        }

        public bool isTooManyGridLines(double unitInPixels)
        {
            return getPixelsBetweenGridLines(unitInPixels, _gridSpacingInUnits) < DEFAULT_GRID_LINE_SPACE_LIMIT_PX;
        }

        // Spacing of the vertical grid lines (x direction); false when the user does not keep a too dense grid
        public bool validateHorizontalSpacing(double xUnitInPixels, IWin32Window owner, MessageBundle messages)
        {
            return validateSpacing(xUnitInPixels, owner, messages);
        }

        // Spacing of the horizontal grid lines (y direction); false when the user does not keep a too dense grid
        public bool validateVerticalSpacing(double yUnitInPixels, IWin32Window owner, MessageBundle messages)
        {
            return validateSpacing(yUnitInPixels, owner, messages);
        }

        private bool validateSpacing(double unitInPixels, IWin32Window owner, MessageBundle messages)
        {
            if (!isTooManyGridLines(unitInPixels))
                return true;

            string question = string.Format(messages.getLocalizedString("GridSpacingQuestionTooManyGridLines"),
                                            getPixelsBetweenGridLines(unitInPixels, _gridSpacingInUnits).ToString("F1"), DEFAULT_GRID_LINE_SPACE_LIMIT_PX);
            return MessageBox.Show(owner, question, _title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        private double getPixelsBetweenGridLines(double unitInPixels, double gridSpacingInUnits)
        {
            return unitInPixels * gridSpacingInUnits;
        }
    }
}
