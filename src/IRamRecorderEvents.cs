using System;

namespace IXVAVIO
{
  /// <summary>
  /// Same signature as ramRecorderPrePostTriggerRecordComplete below, so that interface method can
  /// be passed as this delegate.
  /// </summary>
  public delegate void RamRecorderPrePostTriggerRecordComplete(DateTime timestamp);

  /// <summary>
  /// Backed by int; values follow declaration order, so SinglePassRecord is 0 and reordering
  /// changes each mode's number.
  /// </summary>
  public enum RamRecordingMode : int
  {
    // Record from the time record button is pressed to when user presses stop.  Continue to fill the
    // RAM buffer every analog cycle until the last frame is captured.
    SinglePassRecord,

    // When on, this mode continuously overwrites the oldest RAM image.  Similar to a webcam.
    ContinuosRingBuffer,

    // A countdown timer is begun when the record button is pressed.  The RAM is overwritten during this
    // time.  After the countdown finishes, recording occurs until the RAM is full.  This mimics recording
    // pre and post frames and a trigger event.
    PreAndPostTriggerBufferRecord
  }

	///**************************************************************************
	// <summary>
	// Defines all of the events used to communicate with the RamRecorder object.
	// </summary>
	// <remarks>
	// </remarks>
	///**************************************************************************
	public interface IRamRecorderEvents
	{
		void ramRecorderPrePostTriggerRecordComplete(DateTime timestamp);
	}
}
