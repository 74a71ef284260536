/*
 * Checks FrameDecimator, which is fed capture times in DateTime ticks against a 25 fps target.
 * Faster input is thinned, slower input passes entirely, and a long gap makes the rate estimate
 * unreliable again.
 */
using Xunit;

namespace IXVAVIO.Tests
{
    public class FrameDecimatorTests
    {
        // Feeds frames at the input rate (DateTime ticks apart); returns how many of the frames judged by a reliable estimate are shown
        private static int countShownFrames(FrameDecimator decimator, long intervalTicks, int nFrames, ref long ticks, out int nJudged)
        {
            int nShown = 0;
            nJudged = 0;
            for (int i = 0; i < nFrames; i++)
            {
                ticks += intervalTicks;
                decimator.inputFrameCaptured(ticks);
                // Frames captured before the estimate becomes reliable are left out of both
                // counts.
                if (decimator.isEstimateReliable())
                {
                    nJudged++;
                    if (!decimator.isInputFrameSkipped()) nShown++;
                }
            }
            return nShown;
        }

        [Fact]
        public void fasterInputIsThinnedToTheTargetRate()
        {
            FrameDecimator decimator = new FrameDecimator(25.0, null);
            long ticks = 1000;
            int nJudged;
            int nShown = countShownFrames(decimator, 100000, 1000, ref ticks, out nJudged); // 100 fps
            // 100000 ticks is 10 ms, so 100 fps against a 25 fps target should show one frame in
            // four, give or take one.
            Assert.InRange(nShown, nJudged / 4 - 1, nJudged / 4 + 1);
        }

        [Fact]
        public void slowerInputPassesAndAGapRestartsTheEstimate()
        {
            FrameDecimator decimator = new FrameDecimator(25.0, null);
            long ticks = 1000;
            int nJudged;
            int nShown = countShownFrames(decimator, 1000000, 31, ref ticks, out nJudged); // 10 fps: all shown
            Assert.True(nJudged > 0);
            Assert.Equal(nJudged, nShown);

            decimator.inputFrameCaptured(ticks + 20000000); // 2 s without frames
            Assert.False(decimator.isEstimateReliable());
        }
    }
}
