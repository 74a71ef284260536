// Stand-in for Windows Media Foundation (the Windows webcam API, not available here): the enumeration of video capture
// devices, a synchronous source reader of a device, and the media type (MediaType, compared by Module1.AreMediaTypesEqual). It has one
// simulated webcam that delivers a moving colour test pattern, 640 x 480 RGB at 30 frames per second.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using IXVAVIO;

namespace IXVAVIO
{
    // Format of the frames of a media source
    public struct MediaType
    {
        public int _width;
        public int _height;
        public uint _subtypeFourCc;
        public uint _frameRateNumerator;
        public uint _frameRateDenominator;
    }

    public static class MediaFoundation
    {
        private const string kSimulatedCameraLink = "simulated-webcam-0";

        public static List<WinCaptureDevice> enumerateVideoCaptureDevices()
        {
            List<WinCaptureDevice> devices = new List<WinCaptureDevice>();
            // The list always holds this one simulated device. Media Foundation lists only the
            // capture devices actually attached.
            devices.Add(new WinCaptureDevice("Simulated USB Video Device", kSimulatedCameraLink));
            return devices;
        }

        // Source reader of the device, or null if the device is not present.
        public static MediaSourceReader createSourceReader(WinCaptureDevice device)
        {
            return kSimulatedCameraLink.Equals(device.getSymbolicLink()) ? new MediaSourceReader() : null;
        }
    }

    // Reads the frames of a webcam one after the other.
    public unsafe class MediaSourceReader
    {
        private const int kWidth = 640;
        private const int kHeight = 480;
        private const double kFps = 30.0;
        private Stopwatch _clock = Stopwatch.StartNew();
        private long _frameNumber;

        public void getCurrentMediaType(MediaType* type)
        {
            // The type is fixed here. A real source reader reports the format the device is
            // currently set to.
            type->_width = kWidth;
            type->_height = kHeight;
            type->_subtypeFourCc = 0x20424752; // "RGB "
            type->_frameRateNumerator = (uint)kFps;
            type->_frameRateDenominator = 1;
        }

        // Waits for the next frame and copies it into the image (RGB, 3 bytes per pixel).
        public bool readSample(RawImage* image)
        {
            int waitMs = (int)((_frameNumber + 1) * 1000.0 / kFps - _clock.ElapsedMilliseconds);
            if (waitMs > 0)
            {
                Thread.Sleep(waitMs);
            }
            if (image->isReAllocNeeded(RawImage.RawImageFormat.RGB8, kWidth, kHeight))
            {
                image->allocate(RawImage.RawImageFormat.RGB8, kWidth, kHeight);
            }
            byte* pixels = image->getData();
            int offset = (int)(_frameNumber++ * 4);
            for (int y = 0; y < kHeight; y++)
            {
                for (int x = 0; x < kWidth; x++)
                {
                    // colour bars moving right, darker towards the bottom
                    int bar = ((x + offset) / 80) % 8;
                    int level = 255 - y * 128 / kHeight;
                    byte* pixel = pixels + (y * kWidth + x) * 3;
                    pixel[0] = (byte)(((bar & 1) != 0) ? level : 0);
                    pixel[1] = (byte)(((bar & 2) != 0) ? level : 0);
                    pixel[2] = (byte)(((bar & 4) != 0) ? level : 0);
                }
            }
            return true;
        }
    }
}

internal partial class Module1
{
    // Whether two media types are the same
    internal static unsafe bool AreMediaTypesEqual(MediaType* e, MediaType* o)
    {
        return e->_width == o->_width && e->_height == o->_height && e->_subtypeFourCc == o->_subtypeFourCc
            && e->_frameRateNumerator == o->_frameRateNumerator && e->_frameRateDenominator == o->_frameRateDenominator;
    }
}
