/*
 * Maps a camera model name to its frame rate limits through a static table filled once by the
 * static constructor. A lookup with a null or unlisted model builds a fresh instance whose two
 * limits are both the invalid-fps value of AbstractCameraControll. Callers read the pair through
 * getMaxCaptureFpsLimits and then the two getters of FpsLimits.
 */
using System;
using System.Collections.Generic;

namespace IXVAVIO
{
    // Capture frame rate limits of the camera models : the highest frame rate of the full sensor without pixel binning
    // and the absolute highest frame rate (with 2x2 binning). Unknown models have no limits (CAMERA_INVALID_FPS).
    public class CaptureRateLimits
    {
        public class FpsLimits
        {
            private double _noBinningMaxFps;
            private double _absoluteMaxFps;

            public FpsLimits(double noBinningMaxFps, double absoluteMaxFps)
            {
                _noBinningMaxFps = noBinningMaxFps;
                _absoluteMaxFps = absoluteMaxFps;
            }

            public double getNoBinningMaxFps()
            {
                return _noBinningMaxFps;
            }

            public double getAbsoluteMaxFps()
            {
                return _absoluteMaxFps;
            }
        }

        private static Dictionary<string, CaptureRateLimits> _limitsByModel;

        private FpsLimits _maxCaptureFpsLimits;

        static CaptureRateLimits()
        {
            _limitsByModel = new Dictionary<string, CaptureRateLimits>();
            // The only listed model: its full-sensor limit of 220 fps is half its binned limit of
            // 440 fps.
            _limitsByModel.Add("VCXU-15M", new CaptureRateLimits(new FpsLimits(220.0, 440.0)));
        }

        public CaptureRateLimits(FpsLimits maxCaptureFpsLimits)
        {
            _maxCaptureFpsLimits = maxCaptureFpsLimits;
        }

        public static CaptureRateLimits getCaptureRateLimitsByCameraModel(string cameraModel)
        {
            CaptureRateLimits limits;
            // Null is checked first because Dictionary.TryGetValue throws on a null key.
            if ((cameraModel != null) && _limitsByModel.TryGetValue(cameraModel, out limits))
            {
                return limits;
            }
            // Unknown models get a new object on each call rather than a cached one, so two
            // lookups never return the same instance.
            return new CaptureRateLimits(new FpsLimits(AbstractCameraControll.CAMERA_INVALID_FPS, AbstractCameraControll.CAMERA_INVALID_FPS));
        }

        public FpsLimits getMaxCaptureFpsLimits()
        {
            return _maxCaptureFpsLimits;
        }
    }
}
