/*
 * Checks that a camera opened under SYSTEM_BAUMER reports its model, delivers 8-bit 1440 by 1080
 * frames to a FrameSink until StopCamera, and then closes fully. Dispose releases the camera
 * controls after each test. The shared "Camera" collection keeps these tests from running in
 * parallel with the other camera tests.
 */
using System;
using System.Drawing;
using System.Threading;
using Xunit;

namespace IXVAVIO.Tests
{
    [Collection("Camera")]
    public class BaumerCameraControlTests : IDisposable
    {
        public void Dispose()
        {
            AbstractCameraControll.ReleaseCameraControls();
        }

        [Fact]
        public void simulatedCameraDeliversFramesUntilStopped()
        {
            AbstractCameraControllTests.FrameSink sink = new AbstractCameraControllTests.FrameSink();
            AbstractCameraControll camera = AbstractCameraControllTests.openAndStartCamera(AbstractCameraControll.SYSTEM_BAUMER, sink);
            Assert.Equal("VCXU-15M", camera.getCameraModel());
            sink.waitForFrames(3);
            camera.StopCamera();
            int nFrames = sink.count();
            // If the count taken right after StopCamera grows during this pause, a frame arrived
            // after the stop had returned.
            Thread.Sleep(300);
            Assert.Equal(nFrames, sink.count());
            Assert.Equal(new Size(1440, 1080), sink.Frames[0].Bmp.Size);
            Assert.Equal(8, sink.Frames[0].BitsPerChannel);
            Assert.True(camera.CloseCameraFull());
            Assert.Equal(0, camera.IsCameraOpen());
        }
    }
}
