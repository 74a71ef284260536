/*
 * Measures the timing of a range of frames in a video buffer from their timestamps: average frame
 * rate, average, minimum and maximum frame spacing, and total duration. Each call to analyze
 * resets all results and walks the frames in order. A frame spacing at or above the gap threshold
 * (10 s by default) starts a new stream span. When more than one span exists, a second frame rate
 * is computed that leaves the gaps out. Results are read through the properties after analyze
 * returns true.
 */
using System;
using System.Collections;

namespace IXVAVIO
{
	/// <summary>
	/// Analyzes timing of file stream, such as average frame rate. 
	/// </summary>
	public class VideoStreamAnalyzer
	{
		/// <summary>
		/// Starts with one empty span, so NumberOfStreamSpans is 1 before any analysis.
		/// </summary>
		public VideoStreamAnalyzer()
		{
			_streamSpans = new ArrayList();

			_numOfFrames = 0;
			_avgFps = 0.0;
			_avgFrameDurMilliSec = 0;
			_minFrameDurMilliSec = 0;
			_maxFrameDurMilliSec = 0;

			_duration = TimeSpan.Zero;
			_avgFrameDurWithoutGapsMilliSec = 0;
			_avgFpsWithoutGaps = 0.0;
			_timeGapThresholdMs = 10000;
			VideoStreamSpan tmpSpan = new VideoStreamSpan();
			_activeSpan = tmpSpan;
			_streamSpans.Add(tmpSpan);
		}


		/// <summary>
		/// The frame range is inclusive. It returns false if a timestamp cannot be read or time
		/// runs backwards, and then the results are only partly filled.
		/// </summary>
		public bool analyze(IVideoBuffer buffer, int minFrameIdx, int maxFrameIdx)
		{
			_avgFps = 0.0;
			_numOfFrames = 0;
			_avgFrameDurMilliSec = 0;
			// Sentinel values, so the first measured spacing replaces both the minimum and the
			// maximum.
			_minFrameDurMilliSec = Int32.MaxValue;
			_maxFrameDurMilliSec = Int32.MinValue;

			_duration = TimeSpan.Zero;

			// Spans of an earlier analysis go
			_streamSpans.Clear();
			_activeSpan = new VideoStreamSpan();
			_streamSpans.Add(_activeSpan);

			int tmpIdx;
			DateTime tmpTime;
			DateTime lastTimeStamp;
			int timeDiffMilliSec;
			uint frameCount;
			long totalTimeDiffMs;

			// A single frame has no spacing to measure, so it is treated as one frame lasting one
			// second, at 1 fps.
			if (minFrameIdx == maxFrameIdx)
			{
				DateTime idxMinTime = new DateTime();
				if (!buffer.getTimeStamp(minFrameIdx, ref idxMinTime))
				{
					return false;
				}

				_numOfFrames = 1;
				_avgFps = 1.0;
				_avgFrameDurMilliSec = 1000;
				_minFrameDurMilliSec = 1000;
				_maxFrameDurMilliSec = 1000;
				TimeSpan oneSec = new TimeSpan(0,0,1);
				_duration = oneSec;
				TimeSpan tmpSpan = new TimeSpan(0,0,1);
				_avgFrameDisplayTime = tmpSpan;
				_activeSpan.markBeginOfSpan(idxMinTime);
				return true;
			}

			totalTimeDiffMs = 0;
			frameCount = 0;
			tmpTime = new DateTime();
			lastTimeStamp = new DateTime();
			tmpIdx = minFrameIdx;
			while (tmpIdx <= maxFrameIdx)
			{
				if (!(buffer.getTimeStamp(tmpIdx, ref tmpTime)))
				{
					return false;
				}
				if (_numOfFrames > 0)
				{
					// Timestamps must not decrease. Equal timestamps are allowed and give a
					// spacing of 0 ms.
					if (tmpTime.CompareTo(lastTimeStamp) < 0)
					{
						return false;
					}

					TimeSpan tmpDiff = tmpTime - lastTimeStamp;
					timeDiffMilliSec = (int)(tmpDiff.TotalMilliseconds);

					if (timeDiffMilliSec > _maxFrameDurMilliSec)
					{
						_maxFrameDurMilliSec = timeDiffMilliSec; 
					}

					if (timeDiffMilliSec < _minFrameDurMilliSec)
					{
						_minFrameDurMilliSec = timeDiffMilliSec;
					}

					// For example, frames at 0, 40, 80, 20000 and 20040 ms give spacings of 40,
					// 40, 19920 and 40, so with a 10000 ms threshold the frame at 20000 ms opens a
					// second span.
					if (timeDiffMilliSec >= _timeGapThresholdMs)
					{
						// found time gap in the recorded stream. 
						// Start a new video stream span
						VideoStreamSpan tmpSpan = new VideoStreamSpan(tmpTime);
						_activeSpan = tmpSpan;
						_streamSpans.Add(tmpSpan);
					}
					else
					{
						_activeSpan.addFrame(tmpTime);
						// Gap spacings are left out of the total, so in the example above the
						// total is 120 ms over 3 spacings.
						totalTimeDiffMs += timeDiffMilliSec;
						frameCount++;
					}
				}
				else
				{
					_activeSpan.markBeginOfSpan(tmpTime);
				}

				lastTimeStamp = tmpTime;
				_numOfFrames++;
				tmpIdx++;
			}
			
			// Calculate the average frame display time
			_avgFrameDisplayTime = TimeSpan.Zero;
			if (frameCount > 0)
			{
				// The average display time is the total divided by the number of spacings, which
				// is 40 ms in the example.
				TimeSpan tmpDispTime = new TimeSpan(0, 0, 0, 0, (int)((double)totalTimeDiffMs / (double)frameCount));
				_avgFrameDisplayTime = tmpDispTime;
			}
			
			DateTime idxMaxTime = new DateTime();
			DateTime idxMinTime2 = new DateTime();
			buffer.getTimeStamp(minFrameIdx, ref idxMinTime2);
			buffer.getTimeStamp(maxFrameIdx, ref idxMaxTime);
			_duration = (idxMaxTime - idxMinTime2);
			
			// One display time is added because the last frame is also shown, so the example lasts
			// 20040 + 40 = 20080 ms and gives 5 / 20.08 ≈ 0.249 fps.
			TimeSpan durTmp2 = _duration.Add(_avgFrameDisplayTime);
			_duration = durTmp2;

			double numOfFramesTmp = _numOfFrames;
			double fpsTmp = numOfFramesTmp / _duration.TotalSeconds;
			_avgFps = fpsTmp;
			_avgFrameDurMilliSec = (int)((1.0 / fpsTmp) * 1000.0);

			// Calculate frame rate without time gaps
			if (_streamSpans.Count > 1)
			{
				uint frameCount2 = 0;
				TimeSpan totalDuration = TimeSpan.Zero;
				VideoStreamSpan tmpSpan2;
				int numOfFrames;

				for(int i = 0; i < _streamSpans.Count; i++)
				{
					tmpSpan2 = (VideoStreamSpan)_streamSpans[i];
					numOfFrames = (int)tmpSpan2.getNumOfFrames();
					if (numOfFrames > 0)
					{
						// A span holding one frame contributes only one average display time.
						if (numOfFrames > 1)
						{
							TimeSpan tmpSpanDur = tmpSpan2.getSpanDuration();
							TimeSpan tmpTotalSum = totalDuration.Add(tmpSpanDur);
							totalDuration = tmpTotalSum.Add(_avgFrameDisplayTime);
						}
						else
						{
							totalDuration = totalDuration.Add(_avgFrameDisplayTime);
						}

						frameCount2 += (uint)numOfFrames;
					}
				}

				double fpsWithoutGaps = 0.0;
				double totalSeconds = totalDuration.TotalSeconds;
				
				if (totalSeconds != 0.0)
				{
					fpsWithoutGaps = frameCount2 / totalSeconds;
				}

				_avgFpsWithoutGaps = fpsWithoutGaps;
				_avgFrameDurWithoutGapsMilliSec = (int)((1.0 / fpsWithoutGaps) * 1000.0);

			}
			else
			{
				// With a single span there are no gaps, so the gap-free values equal the plain
				// ones.
				_avgFrameDurWithoutGapsMilliSec = _avgFrameDurMilliSec;
				_avgFpsWithoutGaps = _avgFps;
			}

			return true;
		}

		/// <summary>
		/// Analyzes every frame of the buffer. An empty buffer gives a maximum index of -1 and
		/// returns false.
		/// </summary>
		public bool analyze(IVideoBuffer buffer)
		{
			int maxFrameIdx = (buffer.getNumOfFrames() - 1);
			if (maxFrameIdx < 0)
			{
				return false;
			}
			return analyze(buffer, 0, maxFrameIdx);
		}

		public uint NumOfFrames
		{
			get
			{
				return _numOfFrames;
			}
		}

		public double AvgFps
		{
			get
			{
				return _avgFps;
			}
		}

		public int AvgFrameDurMilliSec
		{
			get
			{
				return _avgFrameDurMilliSec;
			}
		}

		public int MinFrameDurMilliSec
		{
			get
			{
				return _minFrameDurMilliSec;
			}
		}

		public int MaxFrameDurMilliSec
		{
			get
			{
				return _maxFrameDurMilliSec;
			}
		}

		public TimeSpan Duration
		{
			get
			{
				return _duration;
			}
		}

		public int AvgFrameDurWithoutGapsMilliSec
		{
			get
			{
				return _avgFrameDurWithoutGapsMilliSec;
			}
		}

		public double AvgFpsWithoutGaps
		{
			get
			{
				return _avgFpsWithoutGaps;
			}
		}

		public int NumberOfStreamSpans
		{
			get
			{
				return _streamSpans.Count;
			}
		}

		public TimeSpan AvgFrameDisplayTime
		{
			get
			{
				return _avgFrameDisplayTime;
			}
		}

		/// <summary>
		/// The value is converted to whole milliseconds, for example 2.5 s becomes 2500 ms. It
		/// takes effect on the next analyze call.
		/// </summary>
		public void setTimeGapThresholdSeconds(double gapLengthSeconds)
		{
			_timeGapThresholdMs = (int)(gapLengthSeconds * 1000.0);
		}

		#region Private data
		/// <summary>
		/// Holds VideoStreamSpan objects. It is cleared and refilled by each analyze call.
		/// _activeSpan is the span that frames are currently added to.
		/// </summary>
		private ArrayList _streamSpans;
		private VideoStreamSpan _activeSpan;
		private uint _numOfFrames;
		private double _avgFps;
		private int _avgFrameDurMilliSec;
		private int _minFrameDurMilliSec;
		private int _maxFrameDurMilliSec;
		private TimeSpan _duration;
		private int _avgFrameDurWithoutGapsMilliSec;
		private double _avgFpsWithoutGaps;
		private int _timeGapThresholdMs;
		private TimeSpan _avgFrameDisplayTime;
		#endregion
	}
}
