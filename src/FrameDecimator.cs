using System;

namespace IXVAVIO
{
    // Decides which captured frames are shown so that the preview runs at the target frame rate although the camera
    // delivers faster : it estimates the input frame rate from the capture times and lets through the target share of frames.
    public class FrameDecimator : IDisposable
    {
        private static readonly int kNumOfIntervals = 10;       // input frame intervals averaged for the estimate
        private static readonly long kMaxIntervalTicks = 10000000; // a longer gap (1 s) restarts the estimate

        private double _targetFps;
        private AvgComputer _intervals;
        private long _lastInputTicks;
        private double _credit;

        public FrameDecimator(double targetFps, LogWindow logWindow)
        {
            _targetFps = targetFps;
            _intervals = new AvgComputer(kNumOfIntervals);
            resetInputFpsTracking();
        }

        public void setTargetFps(double targetFps)
        {
            _targetFps = targetFps;
        }

        public void resetInputFpsTracking()
        {
            _intervals.clear();
            _lastInputTicks = 0;
            _credit = 0.0;
        }

        // Called for each captured frame with its capture time (DateTime ticks).
        public void inputFrameCaptured(long nowTicks)
        {
            long interval = nowTicks - _lastInputTicks;
            if ((_lastInputTicks == 0) || (interval <= 0) || (interval > kMaxIntervalTicks))
            {
                _intervals.clear();
                _credit = 0.0;
            }
            else
            {
                _intervals.add(interval);
            }
            _lastInputTicks = nowTicks;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isEstimateReliable()
        {
            return _intervals.isFull();
        }

        public double getInputFps()
        {
            double interval = _intervals.getAverageValue();
            return (interval > 0.0) ? 10000000.0 / interval : 0.0;
        }

        // Whether the last captured frame is skipped : each frame earns the share target / input fps, a frame is shown per whole share.
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool isInputFrameSkipped()
        {
            double inputFps = getInputFps();
            if ((inputFps <= _targetFps) || (_targetFps <= 0.0))
            {
                return false;
            }
            _credit += _targetFps / inputFps;
            if (_credit >= 1.0)
            {
                _credit -= 1.0;
                return false;
            }
            return true;
        }

        public void Dispose()
        {
        }
    }
}
