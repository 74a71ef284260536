/*
 * Checks the file player camera under SYSTEM_GENERATORS. The constructor writes three 64 by 48
 * TIFF frames, one of them 24-bit, and a PNG into a temporary folder. The test stores that folder
 * under the player's input folder setting, and the camera must deliver 8-bit frames of that size
 * until it is stopped. Dispose releases the camera controls and deletes the folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Xunit;

namespace IXVAVIO.Tests
{
    [Collection("Camera")]
    public class FileCameraControlTests : IDisposable
    {
        private string _folder;

        // A folder of colour TIFF images of 32 and 24 bits, and a PNG of another size that the TIFF player leaves out
        public FileCameraControlTests()
        {
            // The trailing separator lets file names be appended by plain concatenation.
            _folder = Path.Combine(Path.GetTempPath(), "FileCameraControlTests" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(_folder);
            for (int i = 0; i < 3; i++)
            {
                using (Bitmap bmp = new Bitmap(64, 48, (i == 1) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb))
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // Red is 40 times the frame index, green 100 and blue 200, so each frame has
                    // its own colour.
                    g.Clear(Color.FromArgb(255, 40 * i, 100, 200));
                    bmp.Save(_folder + "frame" + i + ".tif", ImageFormat.Tiff);
                }
            }
            using (Bitmap bmp = new Bitmap(32, 32, PixelFormat.Format32bppArgb))
            {
                bmp.Save(_folder + "other.png", ImageFormat.Png);
            }
        }

        public void Dispose()
        {
            AbstractCameraControll.ReleaseCameraControls();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void playsTheTiffImagesOfTheConfiguredFolderUntilStopped()
        {
            string folderKey = AppConfig.encodeModelName("Grayscale TIFF File Player") + "_input_folder";
            Configuration.getMainConfiguration(9701).WriteSetting(folderKey, _folder, null, true);

            AbstractCameraControllTests.FrameSink sink = new AbstractCameraControllTests.FrameSink();
            AbstractCameraControll camera = AbstractCameraControllTests.openAndStartCamera(AbstractCameraControll.SYSTEM_GENERATORS, sink);
            sink.waitForFrames(4);
            camera.StopCamera();
            int nFrames = sink.count();
            Thread.Sleep(200);
            Assert.Equal(nFrames, sink.count());
            foreach (DispBufImg frame in sink.Frames)
            {
                Assert.Equal(new Size(64, 48), frame.Bmp.Size);
                Assert.Equal(8, frame.BitsPerChannel);
            }
            // Frame 1 has red 40, green 100 and blue 200, so the channel average gives (200 + 100
            // + 40) / 3 = 113; frames 0 and 2 give 100 and 126.
            Assert.Contains(sink.Frames, frame => RamImageBufTests.readGray(frame.Bmp)[0] == (200 + 100 + 40) / 3);     // the 24-bit one, averaged
        }
    }
}
