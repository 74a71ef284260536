/*
 * Tracks capture frame rates. incrementByFrame counts each frame and, at most about once a second,
 * recomputes both the rate over the latest window and the average since the start time, while
 * markEnd fixes the final average. The getters and the formatted string read the latest published
 * values. ExportLoggedSettings only carries two optional frame-rate values.
 */
using System;
using System.Linq;
using System.Threading;


namespace IXVAVIO
{
	public class FrameStats
	{
		private DateTime	_beginTime;
		private DateTime	_endTime;
		private DateTime	_lastComputedTime;
		private long		_numOfFramesTracked;

		private double		_currFrameRate;
		private long		_currFramesCounter;
		private double		_avgFrameRate;


		public FrameStats() {
			_beginTime = DateTime.Now;
			_endTime = _beginTime;
			_lastComputedTime = _beginTime;
			_numOfFramesTracked = 0;

			_currFrameRate = 0.0;
			_currFramesCounter = 0;
			_avgFrameRate = 0.0;
		}


		public bool incrementByFrame() {
			// The total is updated atomically because markEnd reads it with Interlocked.Read,
			// possibly from another thread.
			var numFramesTracked = Interlocked.Add(ref _numOfFramesTracked, 1);

			++_currFramesCounter; // add/inc instead of "exchange" because this is called from a single thread (e.g. the "GrabThread")

			DateTime currTime = DateTime.Now;
			var currFrameRateComputedPeriod = (currTime - _lastComputedTime).TotalSeconds;

			// A window closes only after more than one second; for example, 45 frames over 1.5 s
			// give a current rate of 30.
			if (currFrameRateComputedPeriod > 1.0) {  // recompute the current frame rate
				Interlocked.Exchange(ref _currFrameRate, _currFramesCounter / currFrameRateComputedPeriod);

				_lastComputedTime = currTime;
				_currFramesCounter = 0;

				_endTime = currTime;

				// recompute the average
				var timeElapsed = (_endTime - _beginTime);
				// Divides every frame counted so far by the time since _beginTime; for example,
				// 300 frames over 10 s give 30.
				var avgFrameRate = numFramesTracked / timeElapsed.TotalSeconds;
				Interlocked.Exchange(ref _avgFrameRate, avgFrameRate);

				return true;
			}
			else { // the current frame rate is the same
				return false;
			}
		}


		public void markBegin() {
			_beginTime = DateTime.Now;
			_endTime = _beginTime;
			_lastComputedTime = _beginTime;
		}

		public void markEnd() {
			_endTime = DateTime.Now;

			var timeElapsed = _endTime - _beginTime;
			var numFramesTracked = Interlocked.Read(ref _numOfFramesTracked);

			var numSeconds = timeElapsed.TotalSeconds;
			// A zero elapsed time, as when markEnd directly follows markBegin, gives an average of
			// 0 instead of dividing by zero.
			if (numSeconds > 0.0) {
				Interlocked.Exchange(ref _avgFrameRate, numFramesTracked / numSeconds);
			}
			else {
				Interlocked.Exchange(ref _avgFrameRate, 0.0);
			}
		}


		public double getCurrentFrameRate() {
			return _currFrameRate;
		}

		public double getAverageFrameRate() {
			return _avgFrameRate;
		}


		public string getStatsAsFormattedString(MessageBundle messages) {
			string strAvgFrameRate;
			string strCurrFrameRate;

			{
				double currFrameRate = _currFrameRate;
				strCurrFrameRate = currFrameRate.ToString("F2");
			}
			{
				double avgFrameRate = _avgFrameRate;
				strAvgFrameRate = avgFrameRate.ToString("F2");
			}
			// The localized format receives the current rate as {0} and the average as {1}, each
			// with two decimals.
			return string.Format(messages.getLocalizedString("FrameStatistics"), strCurrFrameRate, strAvgFrameRate);
		}

	}

	public class ExportLoggedSettings
	{
		/// <summary>
		/// Boxed values where null means the setting was not logged, which is exactly what the
		/// isDefined methods test.
		/// </summary>
		private ValueType _exportAvgFps;
		private ValueType _exportForcedFps;


		public ExportLoggedSettings(
										ValueType exportAvgFps,
										ValueType exportForcedFps) {
			_exportAvgFps = exportAvgFps;
			_exportForcedFps = exportForcedFps;
		}


		public ValueType getExportAvgFps() {
			return _exportAvgFps;
		}

		public bool isExportAvgFpsDefined() {
			return _exportAvgFps != null;
		}


		public ValueType getExportForcedFps() {
			return _exportForcedFps;
		}

		public bool isExportForcedFpsDefined() {
			return _exportForcedFps != null;
		}


	}
}
