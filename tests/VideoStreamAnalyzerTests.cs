/*
 * Checks VideoStreamAnalyzer on a RAM buffer of six gray frames with one 20 s gap. The same
 * analyzer runs twice and then on a frame range, so no result may carry over between calls.
 */
using System;
using Xunit;

namespace IXVAVIO.Tests
{
    public class VideoStreamAnalyzerTests
    {
        // Four frames at 10 fps, a pause of 20 s, two more frames at 10 fps; analysed twice, as the export dialog does
        [Fact]
        public unsafe void frameRateWithoutGapsStaysRightOnTheNextAnalysis()
        {
            GridDrawItemsCache.createDefaultStyles();
            DateTime t0 = new DateTime(2024, 5, 6, 7, 8, 9);
            // Intervals are 0.1, 0.1, 0.1, 20.0 and 0.1 s. The gap splits the frames into two
            // spans and gives the 20000 ms maximum, yet the average display time comes out at 100
            // ms, so the gap is not part of it.
            double[] seconds = { 0, 0.1, 0.2, 0.3, 20.3, 20.4 };
            using (RamImageBuf buf = new RamImageBuf())
            {
                Assert.True(buf.reConfigure(RamImageBuf.BufferingMode.SingleBuffer));
                // 60 s holds the whole 20.4 s of frames, so none is dropped.
                buf.BufferingTimeLimit = 60u;
                byte[] pixels = new byte[4];
                fixed (byte* p = pixels)
                {
                    foreach (double s in seconds)
                        buf.storeGray8(t0.AddSeconds(s), p, 2, 2);
                }

                VideoStreamAnalyzer analyzer = new VideoStreamAnalyzer();
                for (int run = 0; run < 2; run++)
                {
                    Assert.True(analyzer.analyze(buf));
                    Assert.Equal(6u, analyzer.NumOfFrames);
                    Assert.Equal(2, analyzer.NumberOfStreamSpans);
                    Assert.Equal(100, analyzer.AvgFrameDisplayTime.TotalMilliseconds);
                    Assert.Equal(20000, analyzer.MaxFrameDurMilliSec);
                    Assert.Equal(10.0, analyzer.AvgFpsWithoutGaps, 3);
                }
                // The range given by 0 and 3 lies within the first four frames, so there is one
                // span and 10 fps.
                Assert.True(analyzer.analyze(buf, 0, 3));
                Assert.Equal(1, analyzer.NumberOfStreamSpans);
                Assert.Equal(10.0, analyzer.AvgFps, 3);
            }
        }
    }
}
