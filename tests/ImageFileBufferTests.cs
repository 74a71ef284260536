/*
 * Checks that ImageFileBuffer, opened on a folder of PNG files, orders its frames by timestamps
 * parsed from the file names and gives those times back. It also checks that one name without a
 * timestamp makes every timestamp unknown. Each test builds its folder in the temp directory with
 * makeFolder, reads it through a buffer in a using block, and deletes the folder afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace IXVAVIO.Tests
{
    public class ImageFileBufferTests
    {
        /// <summary>
        /// Recreates the folder from scratch so leftovers of an earlier run cannot add frames. File
        /// i gets a 2 x 1 bitmap whose first pixel has gray level 10 * i, so a frame's pixel tells
        /// which file it came from. The path is returned with a trailing separator, the form in
        /// which it is passed to the buffer.
        /// </summary>
        private static string makeFolder(string name, params string[] files)
        {
            string folder = Path.Combine(Path.GetTempPath(), name);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            for (int i = 0; i < files.Length; i++)
            {
                Bitmap bmp = new Bitmap(2, 1, PixelFormat.Format32bppArgb);
                bmp.SetPixel(0, 0, Color.FromArgb(10 * i, 10 * i, 10 * i));
                bmp.Save(Path.Combine(folder, files[i]), ImageFormat.Png);
            }
            return folder + Path.DirectorySeparatorChar;
        }

        [Fact]
        public void theFramesOfAFolderAreOrderedByTheTimestampsInTheirNames()
        {
            // written out of order; milliseconds and microseconds
            string folder = makeFolder("ImageFileBufferTests", "20240102-030406000.png", "20240102-030405100.png", "20240102-030405200123.png");
            // The second file (…030405100, gray 10) is earliest, the third (…030405200123) next
            // and the first (…030406000) last, so sorted frame 0 has gray 10 and frame 2 is at
            // 03:04:06.
            using (ImageFileBuffer buf = new ImageFileBuffer(folder))
            {
                Assert.Equal(3, buf.getNumOfFrames());
                Assert.True(buf.isTimeStampsKnownForAllFiles());
                DateTime t = new DateTime();
                Assert.True(buf.getTimeStamp(1, ref t));
                // The six-digit fraction 200123 is expected as 200 ms plus 123 µs, which is 1230
                // ticks of 100 ns.
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5, 200).AddTicks(1230), t);
                Assert.True(buf.getTimeStamp(2, ref t));
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 6), t);

                ImageInfo info = new ImageInfo();
                Bitmap bmp = buf.getFrame(0, null, info);
                Assert.Equal("20240102-030405100", info.Name);
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5, 100), info.TimeStamp);
                Assert.Equal(10, bmp.GetPixel(0, 0).R);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void oneNameWithoutATimestampLeavesAllTimestampsUnknown()
        {
            string folder = makeFolder("ImageFileBufferTestsNoTime", "20240102-030405100.png", "image.png");
            using (ImageFileBuffer buf = new ImageFileBuffer(folder))
            {
                Assert.Equal(2, buf.getNumOfFrames());
                // Only image.png lacks a timestamp, yet the timestamp of the frame whose name has
                // one is unknown too.
                Assert.False(buf.isTimeStampsKnownForAllFiles());
                DateTime t = new DateTime();
                Assert.False(buf.getTimeStamp(0, ref t));
            }
            Directory.Delete(folder, true);
        }
    }
}
