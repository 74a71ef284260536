/*
 * Paces a frame loop to a target rate by holding each call to doFrameRateLimitionBySleeping until
 * one frame period of Stopwatch ticks has passed since the previous call ended. The first call
 * only starts the stopwatch and returns. Later calls pick up rate changes made through FrameRate,
 * lengthen or shorten the wait by part of the accumulated timing error, and advance the frame
 * mark. Stop discards the stopwatch, so timing restarts on the next call.
 */
using System;
using System.Threading;
// --
using System.Diagnostics;

namespace IXVAVIO
{
	public class FpsController : IDisposable
	{
		public FpsController( double frameRate, LogWindow logWindow )
		{
			_tgtFrameRate = frameRate;
			_tgtFrameRateInternal = 0.0;
			// Counter 1 against reference 0 makes the first timed call compute the frame period
			// from the initial rate.
			_bTgtFrameRateUpdatedCntr = 1;
			_bTgtFrameRateUpdatedRef = 0;

			_frameTgtTics = 0;
			_lastTimerTics = 0;

			_oneMillisecsInTics = 0;
			_twoMillisecsInTics = 0;
			_fiveMillisecsInTics = 0;

			_timer = null;

			_logWindow = logWindow;
		}
		public FpsController()
		{
			// Without a log window, rate changes are not logged.
			_tgtFrameRate = 25.0;
			_tgtFrameRateInternal = 0.0;
			_bTgtFrameRateUpdatedCntr = 1;
			_bTgtFrameRateUpdatedRef = 0;

			_frameTgtTics = 0;
			_lastTimerTics = 0;

			_oneMillisecsInTics = 0;
			_twoMillisecsInTics = 0;
			_fiveMillisecsInTics = 0;

			_timer = null;
		}
		private void cleanUp()
		{
			_logWindow = null;
			if( _timer != null )
			{
				_timer.Stop();
                IDisposable tmp = _timer as IDisposable;
				if( tmp != null )
				{
					tmp.Dispose();
				}
			}
		}
		public void Stop()
		{
			if( _timer != null )
			{
				_timer.Stop();
                IDisposable tmp = _timer as IDisposable;
				if( tmp != null )
				{
					tmp.Dispose();
				}
				// Clearing the field makes the next limiting call start a new stopwatch and return
				// without waiting.
				_timer = null;
			}
		}

		public double FrameRate
		{
			get { return _tgtFrameRate; }
			set
			{
				if( value != _tgtFrameRate )
				{
					_tgtFrameRate = value;
					// Only a real change bumps the counter; the limiter applies it on its next
					// call.
					++_bTgtFrameRateUpdatedCntr;
				}
			}
		}

		// yields control to other threads until we have reached the target frame rate
		public void doFrameRateLimitionBySleeping()
		{
			long diff, ticksToWait;
			double tgtSeconds;

			if( _timer == null )
			{
				_timer = Stopwatch.StartNew();
				_lastTimerTics = _timer.ElapsedTicks;
				double d = (double)Stopwatch.Frequency;
				_oneMillisecsInTics = (long)(d * 0.001);
				_twoMillisecsInTics = (long)(d * 0.002);
				_fiveMillisecsInTics = (long)(d * 0.005);
				_cumulErrorTics = 0;
				// No wait on the first call, because there is no previous frame mark yet.
				return;
			}

			if( _bTgtFrameRateUpdatedRef != _bTgtFrameRateUpdatedCntr )
			{
				Interlocked.Exchange( ref _tgtFrameRateInternal, _tgtFrameRate );
				// The reference advances by one per call until it equals the counter.
				_bTgtFrameRateUpdatedRef = _bTgtFrameRateUpdatedRef + 1;

				tgtSeconds = (1.0 / _tgtFrameRateInternal);
				double d = (double)Stopwatch.Frequency;
				// E.g. a 10,000,000 Hz stopwatch at 25 fps gives 400,000 ticks per frame.
				_frameTgtTics = (long)(d * tgtSeconds);

				if (_logWindow != null)
				{
					_logWindow.logMsg("Fps: Tgt frame rate " + _tgtFrameRateInternal);
					_logWindow.logMsg("Fps: Timer freq. " + d);
					_logWindow.logMsg("Fps: Tgt tics " + _frameTgtTics);
					_logWindow.logMsg("Fps: 1ms tics " + _oneMillisecsInTics);
				}
			}

			// test timer
			long t = _timer.ElapsedTicks;

			// Subtracting a negated product adds 0.83 of the error. After a 450,000-tick frame
			// against a 400,000 target, the error is -50,000 and the next wait is 358,500 ticks.
			ticksToWait = _frameTgtTics - (long)((double)_cumulErrorTics * -0.83 );

			if( ticksToWait < 0 )
				ticksToWait = 0;

			diff = ( t - _lastTimerTics );

			// only wait until we reach near the tgt fps
			if( diff < ticksToWait )
			{
				// Polls ElapsedTicks without sleeping; a diff of exactly 0 skips the loop and the
				// call returns at once.
				while( diff > 0 )
				{
					diff = _timer.ElapsedTicks - _lastTimerTics;
					if( diff >= ticksToWait )
						break;
				}
			}

			// The error grows when a frame was shorter than the period and shrinks when it was
			// longer; the mark advances by the measured diff, not by the target.
			_cumulErrorTics = _cumulErrorTics - diff + _frameTgtTics;
			_lastTimerTics = _lastTimerTics + diff; // the end of the wait
		}

		// private internal

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( bool disposing )
		{
			cleanUp();
		}
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		// members
		volatile uint _bTgtFrameRateUpdatedCntr;
		volatile uint _bTgtFrameRateUpdatedRef;
		long _frameTgtTics;				// ticks per frame
		long _lastTimerTics;			// measured ticks last frame
		long _cumulErrorTics;			// cumulative timing error
		double _tgtFrameRate;
		double _tgtFrameRateInternal;

		long _oneMillisecsInTics;		// = (Frequency * 0.001). dito ...
		long _twoMillisecsInTics;
		long _fiveMillisecsInTics;

		Stopwatch _timer;				// ticks and frequency, '_timer.ElapsedTicks' due to hardware thread scheduling of frame to frame

		LogWindow _logWindow;
	}
}
