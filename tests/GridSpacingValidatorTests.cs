using Xunit;

namespace IXVAVIO.Tests
{
    public class GridSpacingValidatorTests
    {
        [Fact]
        public void gridLinesCloserThanEightPixelsAreTooMany()
        {
            GridSpacingValidator validator = new GridSpacingValidator(2.0, "Grid");
            // The spacing is scaled by the 2.0: 3.9 gives 7.8 pixels, under eight, and 4.0 gives
            // exactly eight.
            Assert.True(validator.isTooManyGridLines(3.9));
            Assert.False(validator.isTooManyGridLines(4.0));
            // a spacing that is not too dense passes without asking
            Assert.True(validator.validateHorizontalSpacing(4.0, null, null));
        }
    }
}
