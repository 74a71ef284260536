using System;
using System.Linq;

namespace IXVAVIO
{
    /// <summary>
    /// Time stamps are the host time at the first call after a reset plus the Stopwatch time since
    /// then.
    /// </summary>
    public class TimeBase
    {
        private System.Diagnostics.Stopwatch _timer;
        private DateTime _hostTimeCountingBase;

        private long _timerElapsedTicksSinceStart;
        private long _hostTimeCountingBaseTicks;

        private ulong _cameraTimeCountingBase;

        private bool _bCounting;


        // Simulated time base generator of time stamps
        public TimeBase(
            )
        {
            _timer = new System.Diagnostics.Stopwatch();
            _hostTimeCountingBase = System.DateTime.Now; // setting to "starting value" initially. it will be changed when the frame grabber is first activated.
            _timerElapsedTicksSinceStart = 0;
            _hostTimeCountingBaseTicks = 0;

            _cameraTimeCountingBase = 0;
            _bCounting = false;
        }

        // expect monotonic increasing time stamps from camera
        // and it should be as close to current time as possible.

        // Simulating absolute time stamp from nano seconds count
        // time stamps from a camera.
        public DateTime getCurrentTimestamp(
            ulong cameraTimeNanoSec
            )
        {
            // The first call after construction or reset fixes the base and returns it exactly;
            // later calls add the elapsed time.
            if (!_bCounting)
            {
                // set host current time to the time stamping base
                _hostTimeCountingBase = System.DateTime.Now;
                // Published atomically for getCurrentTimestampThreadSafe.
                System.Threading.Interlocked.Exchange(ref _hostTimeCountingBaseTicks, _hostTimeCountingBase.Ticks);

                _timer.Start();
                _bCounting = true;
                return _hostTimeCountingBase;
            }
            else
            {
                TimeSpan ts = _timer.Elapsed;
                return _hostTimeCountingBase + ts;
            }
        }


        public DateTime getCurrentTimestampThreadSafe()
        {
            TimeSpan ts = _timer.Elapsed;
            long timerElapsedTicksSinceStart = ts.Ticks;

            System.Threading.Interlocked.CompareExchange(ref _timerElapsedTicksSinceStart, timerElapsedTicksSinceStart, 0);

            long timerElapsedTicksSinceStart_safe = System.Threading.Interlocked.Read(ref _timerElapsedTicksSinceStart);
            long hostTimeCountingBaseTicks_safe = System.Threading.Interlocked.Read(ref _hostTimeCountingBaseTicks);

            // Before the first time stamp, and after a reset, the base ticks are zero, so the
            // result counts from DateTime's year one.
            DateTime hostCurrentTime = new DateTime(hostTimeCountingBaseTicks_safe + timerElapsedTicksSinceStart);

            return hostCurrentTime;
        }


        public void resetCounting(
            )
        {
            // Both published values go back to zero, and the next getCurrentTimestamp sets a new
            // base.
            _bCounting = false;
            _timer.Stop();
            _timer.Reset();

            System.Threading.Interlocked.Exchange(ref _timerElapsedTicksSinceStart, 0);
            System.Threading.Interlocked.Exchange(ref _hostTimeCountingBaseTicks, 0);
        }

        public long getTimeBaseFrequency(
            )
        {
            // Stopwatch ticks per second, which differ from DateTime's 100 ns ticks.
            return System.Diagnostics.Stopwatch.Frequency;
        }
    }
}
