/*
 * Counts frames and records the first and last frame times to give an average frame rate.
 * markBeginOfSpan restarts the count at one frame, and addFrame extends it.
 */
using System;

namespace IXVAVIO
{
    // Helper class to synchronize output processing with Airs sink
    // measuring avergare frame rate of stream packets passed to VideoWindow
    public class VideoStreamSpan
    {
        private uint _numOfFrames;

        // Time on first frame and last frame of span
        private DateTime _timeStart;
        private DateTime _timeEnd;

        public VideoStreamSpan(DateTime startFrameTime)
        {
            _numOfFrames    = 1;
            _timeStart      = startFrameTime;
            _timeEnd        = startFrameTime;
        }

        public VideoStreamSpan()
        {
            // The times keep their default value here; markBeginOfSpan sets them together with the
            // count.
            _numOfFrames = 0;
        }

        public void markBeginOfSpan(DateTime frameTime)
        {
            _numOfFrames = 1;
            _timeStart = frameTime;
            _timeEnd = frameTime;
        }

        public void addFrame(DateTime frameTime)
        {
            ++_numOfFrames;
            _timeEnd = frameTime;
        }

        public uint getNumOfFrames()
        {
            return _numOfFrames;
        }

        public TimeSpan getSpanDuration()
        {
            return _timeEnd - _timeStart;
        }

        public double getAverageFrameRate()
        {
            if (_numOfFrames == 0)
            {
                return 0;
            }

            if (_numOfFrames == 1)
            {
                // A single frame has no duration, so a fixed 1 is returned instead of dividing.
                return 1;
            }

            TimeSpan span = getSpanDuration();
            double sec = span.TotalSeconds;
            // Several frames sharing one timestamp give zero seconds, and 0 is returned instead of
            // dividing by zero.
            if (sec == 0)
            {
                return 0;
            }
            // Divides the frame count, not the gaps between frames, by the elapsed seconds: frames
            // at 0, 0.5 and 1 s give 3 / 1 = 3.0 rather than 2.
            return (_numOfFrames / sec);
        }

        public DateTime getStartTimeOfSpan()
        {
            return _timeStart;
        }

        public DateTime getEndTimeOfSpan()
        {
            return _timeEnd;
        }
    } // class
} // ns
