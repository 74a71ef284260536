using System;


namespace IXVAVIO
{
    // for profiling purposes
    // attention: avg. time per run always includes ALL runs, not just the ones really done in loop!
    public class ProfilerSample
    {
        public ProfilerSample(string name)
        {
            _name = name;
            _numOfTimingRuns = 0;
            _skipNumOfRuns = 0;
            _runsSkipped = 0;
            _maxNumOfRuns = long.MaxValue;
            _bLogged = false;
            _watch = new System.Diagnostics.Stopwatch();
        }

        public void setSkipNumOfFirstRuns(long runs) { _skipNumOfRuns = runs; }
        public void setMaxNumOfRuns(long runs) { _maxNumOfRuns = runs; }

        public bool isMaxNumOfRunsReached() { return _numOfTimingRuns >= _maxNumOfRuns; }

        public void startTiming()	// the watch gets disabled if more runs happened.
        {
            // The watch starts only once the skip count is used up and before the maximum is
            // reached. Skipped runs are counted in stopTiming, so calls must come in start/stop
            // pairs.
            if (_runsSkipped >= _skipNumOfRuns && _numOfTimingRuns < _maxNumOfRuns)
            {
                _watch.Start();
            }
        }

        public void stopTiming()
        {
            long skipped = _runsSkipped;
            if (skipped < _skipNumOfRuns)
            {
                _runsSkipped = skipped + 1;
            }
            else if (_numOfTimingRuns < _maxNumOfRuns)
            {
                // Stopwatch keeps accumulating across Start/Stop, so the elapsed ticks are the
                // total of all timed runs.
                _watch.Stop();
                ++_numOfTimingRuns;
            }
        }

        // note: avg includes ALL runs stored in _numOfTimingRuns:  not just runs actually performed in visible code (C# std watch)
        public double getAvgTimePerRunMilliseconds()
        {
            if (_numOfTimingRuns == 0) { return 0.0; }
            // Example: 2,000,000 ticks over 100 runs at Frequency 10,000,000 is 0.2 s in total, 2
            // ms per run.
            return (_watch.ElapsedTicks / ((double)_numOfTimingRuns) / ((double)System.Diagnostics.Stopwatch.Frequency)) * 1000;
        }

        public long getNumOfTimingRuns() { return _numOfTimingRuns; }

        public String getStatistics()
        {
            double avgTimeMs = getAvgTimePerRunMilliseconds();

            return _name + ": avg.exec.time: " + avgTimeMs.ToString("G") + "ms, " + _numOfTimingRuns + " runs";
        }

        // this is used to log only once: if watch stopped running because max num of runs were reached
        public string getLoggableStatisticsIfComplete()
        {
            // Returns the text once after the maximum is reached, and null before that and on
            // every later call.
            if (_numOfTimingRuns >= _maxNumOfRuns && _bLogged == false)
            {
                _bLogged = true;
                return getStatistics();
            }
            return null;
        }

        public bool isStatisticsLogged() { return _bLogged; }

        private string _name;
        private long _numOfTimingRuns;
        private long _skipNumOfRuns;
        private long _runsSkipped;
        private long _maxNumOfRuns;
        private bool _bLogged;	// is timin results logged
        private System.Diagnostics.Stopwatch _watch;

    }
}
