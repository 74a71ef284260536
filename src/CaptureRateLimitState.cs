using System.Collections.Generic;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Per camera state of the capture rate limits checks : the user's last answer to the "high frame rate needs binning"
    // question and whether the 2x2 binning was switched on by these checks (so that they switch it off again).
    public class CaptureRateLimitState
    {
        /// <summary>
        /// Shared by all threads and cameras. Entries are never removed, so a camera keeps its
        /// state for the life of the process.
        /// </summary>
        private static Dictionary<string, CaptureRateLimitState> _states = new Dictionary<string, CaptureRateLimitState>();

        private DialogResult _lastAdvisoryAnswer;
        private bool _bBinningSetByRateLimits;

        public CaptureRateLimitState()
        {
            resetTracking();
        }

        public static CaptureRateLimitState getRateLimitStateByCamera(string cameraUniqueName)
        {
            // The lock makes lookup and insert atomic, so concurrent first calls for a camera get
            // the same instance. The returned state's own fields are not locked.
            lock (_states)
            {
                // A null camera name shares the entry of the empty name.
                string key = (cameraUniqueName != null) ? cameraUniqueName : string.Empty;
                CaptureRateLimitState state;
                if (!_states.TryGetValue(key, out state))
                {
                    state = new CaptureRateLimitState();
                    _states.Add(key, state);
                }
                return state;
            }
        }

        public void resetTracking()
        {
            // DialogResult.None means the question has not been answered yet.
            _lastAdvisoryAnswer = DialogResult.None;
            _bBinningSetByRateLimits = false;
        }

        public DialogResult getLastAdvisoryAnswer()
        {
            return _lastAdvisoryAnswer;
        }

        public void setLastAdvisoryAnswer(DialogResult answer)
        {
            _lastAdvisoryAnswer = answer;
        }

        public bool isBinningSetByRateLimits()
        {
            return _bBinningSetByRateLimits;
        }

        public void setBinningSetByRateLimits(bool bSet)
        {
            _bBinningSetByRateLimits = bSet;
        }
    }
}
