/*
 * Exercises the camera control of the SYSTEM_BAUMER camera system end to end. Each test selects
 * that system and opens and starts its first camera, with a FrameSink as the image callbacks. It
 * then changes the ROI, the camera settings or the lookup table and checks both the control's
 * state and the frames that arrive. Dispose releases the camera controls after every test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Xunit;

namespace IXVAVIO.Tests
{
    // The camera controls share static state (system, image update callbacks): their tests run one after the other.
    [CollectionDefinition("Camera")]
    public class CameraCollection { }

    [Collection("Camera")]
    public class AbstractCameraControllTests : IDisposable
    {
        // Receives the frames of the image update callbacks as the main window does
        internal class FrameSink
        {
            /// <summary>
            /// imageUpdate can add frames while the test reads them, so imageUpdate and count()
            /// both lock this list.
            /// </summary>
            public List<DispBufImg> Frames = new List<DispBufImg>();

            /// <summary>
            /// Hands the camera a new, empty image on each call; the flag is not looked at.
            /// </summary>
            public DispBufImg getBitmap(bool bIsTheImagePlayer)
            {
                return new DispBufImg();
            }

            public void imageUpdate(DispBufImg img, DateTime timestamp, bool bGrayscale, VideoSource source)
            {
                lock (Frames)
                {
                    // A null image is not counted as a frame.
                    if (img != null) Frames.Add(img);
                }
            }

            public int count()
            {
                lock (Frames) return Frames.Count;
            }

            public void waitForFrames(int n)
            {
                // Polls every 50 ms for at most 100 rounds, about 5 seconds, then fails with the
                // number of frames seen.
                for (int i = 0; i < 100 && count() < n; i++) Thread.Sleep(50);
                Assert.True(count() >= n, "frames received: " + count());
            }
        }

        // Selects the camera system, opens its first camera the way the main window does, and starts it
        internal static AbstractCameraControll openAndStartCamera(string system, FrameSink sink)
        {
            Assert.True(AbstractCameraControll.setSystem(system));
            AbstractCameraControll camera = AbstractCameraControll.getCameraControll(new FpsCounter(4), null);
            // Index 0 is the first camera; no unique id is given.
            camera.setCameraIndexAndUniqueId(0, null);
            // Both callbacks are set before the camera is opened, given its callback and started.
            camera.SetImageUpdate(sink.imageUpdate);
            camera.SetImageUpdateGetBitmap(sink.getBitmap);
            Assert.True(camera.OpenCamera(camera.getLastCameraOpenParams(AbstractCameraControll.CameraScanHint.ScanBeforeOpen)));
            Assert.True(camera.SetCallback());
            Assert.True(camera.StartCamera(null));
            return camera;
        }

        /// <summary>
        /// xUnit disposes the class instance after each test, so every test ends with the camera
        /// controls released, even when an assertion failed.
        /// </summary>
        public void Dispose()
        {
            AbstractCameraControll.ReleaseCameraControls();
        }

        [Fact]
        public void aRegionSelectedInTheViewBecomesTheCameraRoiOnItsGrid()
        {
            AbstractCameraControll camera = openAndStartCamera(AbstractCameraControll.SYSTEM_BAUMER, new FrameSink());
            // The camera is stopped before its area is changed.
            camera.StopCamera(); // as the ROI menu of the main window does
            Rectangle region = new Rectangle(123, 80, 201, 179);
            // Worked case: the region spans x 123..324 and y 80..259. The expected ROI keeps the
            // right edge 324 and the top 80 but moves the left edge up to 124 and the bottom down
            // to 258, so it shrinks inside the region rather than growing past it.
            RoiProperty roi = camera.setCurrentArea(ref region);
            Assert.Equal(new Rectangle(124, 80, 200, 178), new Rectangle(roi.hpos, roi.vpos, roi.hsize, roi.vsize));
        }

        [Fact]
        public void setCameraSettingsAppliesRoiGainFrameRateAndSyncOutput()
        {
            FrameSink sink = new FrameSink();
            AbstractCameraControll camera = openAndStartCamera(AbstractCameraControll.SYSTEM_BAUMER, sink);
            CameraSettings settings = new CameraSettings("VCXU-15M");
            settings._roiX0 = 102; // moved onto the ROI grid of 4 pixels
            settings._roiY0 = 50;
            settings._roiX1 = 742;
            settings._roiY1 = 530;
            settings._gain = 6;
            settings._targetFps = 1000.0; // above the limit of 480 rows
            settings._auxSyncOutLineSource = "ExposureActive"; // on the line that the IO lines' defaults reset

            CameraSettings applied = camera.SetCameraSettings(settings, IoLinesView.Laser, null, null);

            RoiProperty roi = camera.getCurrentArea();
            // Worked case: x 102..742 becomes 100..740 and y 50..530 stays, a 640 by 480 ROI; the
            // applied settings report the same corners.
            Assert.Equal(new Rectangle(100, 50, 640, 480), new Rectangle(roi.hpos, roi.vpos, roi.hsize, roi.vsize));
            Assert.Equal(new Rectangle(100, 50, 640, 480), Rectangle.FromLTRB(applied._roiX0, applied._roiY0, applied._roiX1, applied._roiY1));
            Assert.Equal(6, camera.getGain());
            Assert.Equal(8, applied._bitDepth);
            // The 1000 fps asked for comes back lowered to 495 fps for these 480 rows, compared to
            // 6 decimal places.
            Assert.Equal(495.0, applied._targetFps, 6);
            Assert.Equal("ExposureActive", camera.getIoAuxSelectedSyncSource());

            // Frames counted before the wait can still be of the old settings; the last of three
            // further frames is the one checked for the new size and depth.
            int nBefore = sink.count();
            sink.waitForFrames(nBefore + 3);
            camera.StopCamera();
            DispBufImg frame = sink.Frames[sink.count() - 1];
            Assert.Equal(new Size(640, 480), frame.Bmp.Size);
            Assert.Equal(8, frame.BitsPerChannel);
        }

        [Fact]
        public void cameraSettingsUploadTheImageAdjustmentsLookUpTable()
        {
            // Instance 9702 has a configuration of its own; its LUT and the lookup-table flag are
            // saved before the camera opens.
            AppConfig config = Configuration.getMainConfiguration(9702);
            LUTSettings lut = new LUTSettings(8, string.Empty);
            lut.getMappedRanges().makeTwoPointRangeByMinMax(80, 255); // black shown as gray 80
            config.saveLUTSettings(lut);
            config.saveCameraLookupTableEnabled(true);
            FrameSink sink = new FrameSink();
            AbstractCameraControll camera = openAndStartCamera(AbstractCameraControll.SYSTEM_BAUMER, sink);
            // The settings are read while the lookup-table flag is true; the flag is saved as
            // false again right after.
            CameraSettings settings = config.GetCameraSettings("VCXU-15M", true, null, true);
            config.saveCameraLookupTableEnabled(false);
            settings._roiY1 = 2; // one full row pair: the test pattern has all gray levels in it

            camera.SetCameraSettings(settings, IoLinesView.Laser, null, null);

            int nBefore = sink.count();
            sink.waitForFrames(nBefore + 2);
            camera.StopCamera();
            Bitmap bmp = sink.Frames[sink.count() - 1].Bmp;
            int darkest = 255;
            // Row 0 holds every gray level, so its darkest red value shows where input black
            // lands; 79..81 allows one level of rounding around 80.
            for (int x = 0; x < bmp.Width; x++) darkest = Math.Min(darkest, bmp.GetPixel(x, 0).R);
            Assert.InRange(darkest, 79, 81);
        }
    }
}
