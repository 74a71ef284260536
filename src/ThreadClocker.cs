using System;
using System.Threading;

namespace IXVAVIO
{
    public class ThreadClocker
    {
        private Thread _owner = null;
        private TimeSpan _tickDuration;
        private double _ticksSec;
        private DateTime _timeNextTick;

        /// <summary>
        /// A rate of zero makes 1.0 / rate infinite, and TimeSpan.FromSeconds then throws
        /// OverflowException.
        /// </summary>
        public ThreadClocker(Thread thread, double tickingRate)
        {
            _owner = thread;
            TimeSpan span = TimeSpan.FromSeconds(1.0 / tickingRate);
            this._tickDuration = span;
            _ticksSec = tickingRate;
        }

        public void startClocking(double tickingRate)
        {
            _ticksSec = tickingRate;
            TimeSpan tickDuration = TimeSpan.FromSeconds(1.0 / tickingRate);
            this._tickDuration = tickDuration;
            this._timeNextTick = DateTime.Now + _tickDuration;
        }

        public void startClocking()
        {
            this._timeNextTick = DateTime.Now + _tickDuration;
        }

        public void doWaitNextTick()
        {
            DateTime dateTime;
            TimeSpan remainingDuration;
            double toleranceTime;
            DateTime checkTime;
            using (new ThreadPriorityGuard(_owner))
            {
                _owner.Priority = ThreadPriority.AboveNormal;
                // Determine how far behind the clock may fall before it is resynchronized
                toleranceTime = _tickDuration.TotalMilliseconds * 3.0;
                // Catch-up path: this branch never sleeps. It only moves the target forward and
                // then returns. At 50 ticks/s the tick is 20 ms, so the tolerance is 60 ms.
                if (_timeNextTick <= (checkTime = DateTime.Now))
                {
                    // This time could be far behind so shift to next tick until within tolerance time or now we are ahead.
                    _timeNextTick += _tickDuration;
                    while (true)
                    {
                        dateTime = DateTime.Now;
                        if (_timeNextTick <= dateTime)
                        {
                            // Lag beyond the tolerance drops every missed tick. startClocking()
                            // restarts the schedule one tick after now. An unstarted clock also
                            // ends up here, because its target is DateTime.MinValue.
                            if ((dateTime - _timeNextTick).TotalMilliseconds > toleranceTime)
                            {
                                // Event missed. Resynchronize the clock.
                                startClocking();
                                break;
                            }
                            else
                            {
                                // lag is still in toleration mode. Shift tick by another duration (until we are ahead or burst threshold) and loop again
                                _timeNextTick += _tickDuration;
                            }
                        }
                        else if ((_timeNextTick - dateTime).TotalMilliseconds >= 5.0)
                        {
                            break;
                        }
                        else {
                            // Close call. Shift by another duration (until we reach above condition) and loop again
                            _timeNextTick += _tickDuration;
                        }
                    }
                }
                else // this is the NORMAL case: waking is called before the tick is reached.
                {
                    #region WaitSleepForTickDuration
                    long millisLeft;
                    {
                        dateTime = DateTime.Now;
                        remainingDuration = _timeNextTick - dateTime;
                        millisLeft = (long)remainingDuration.TotalMilliseconds;
                        if (millisLeft > 0)
                        {
                            do
                            {
                                if (millisLeft > 25)
                                {
                                    // Sleep covers all but the last 25 ms. The rest of the wait
                                    // uses short sleeps and then yields, rechecking the clock each
                                    // pass. The cast truncates, so the wait ends with under 1 ms
                                    // left.
                                    Thread.Sleep((int)(millisLeft - 25));
                                }
                                else if (millisLeft > 5)
                                {
                                    Thread.Sleep(1);
                                }
                                else if (millisLeft > 0)
                                {
                                    Thread.Sleep(0);
                                }

                                dateTime = DateTime.Now;
                                remainingDuration = _timeNextTick - dateTime;
                                millisLeft = (long)remainingDuration.TotalMilliseconds;
                            } while (millisLeft > 0);
                        }
                    }
                    #endregion 

                    // Advancing from the previous target rather than from now keeps sleep
                    // overshoot from adding up over many ticks.
                    _timeNextTick += _tickDuration;
                }
            }
        }

        /// <summary>
        /// Returns the configured rate, not a measured one.
        /// </summary>
        public double getAvgTicksPerSecond()
        {
            return _ticksSec;
        }
    }
}
