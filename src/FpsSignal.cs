using System;

namespace IXVAVIO
{
    // Frame rate signal on the camera's user output bit : one pulse per N captured frames, N chosen so that the pulse rate
    // stays at or below the signal's frame rate limit (the receiving device cannot follow faster pulses).
    public class FpsSignal
    {
        private double _fpsLimit;
        private bool _bEnabled;
        private int _frameDecimation;

        public FpsSignal()
        {
            _fpsLimit = 0.0;
            _bEnabled = false;
            _frameDecimation = 0;
        }

        // Forget the decimation computed for the last capture frame rate (on camera start and stop).
        public void reset()
        {
            _frameDecimation = 0;
        }

        public void updateSettings(double fpsLimit, bool bEnabled)
        {
            _fpsLimit = fpsLimit;
            _bEnabled = bEnabled;
            // Drops the decimation computed under the old settings until the next capture rate
            // update.
            reset();
        }

        public void disable()
        {
            updateSettings(_fpsLimit, false);
        }

        // Captured frames per signal pulse at the capture frame rate; 0 turns the signal off (disabled, no limit or unknown rate).
        public int updateFrameDecimation(double captureFps)
        {
            if (_bEnabled && (_fpsLimit > 0.0) && (captureFps > 0.0))
            {
                // Example: 250 fps captured with a 200 fps limit gives ceil(1.25) = 2 frames per
                // pulse, so 125 pulses per second, never above the limit.
                _frameDecimation = Math.Max(1, (int)Math.Ceiling(captureFps / _fpsLimit));
            }
            else
            {
                _frameDecimation = 0;
            }
            return _frameDecimation;
        }
    }
}
