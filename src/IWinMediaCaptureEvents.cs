namespace IXVAVIO
{
  /// <summary>
  /// Parameterless, matching all three interface methods below, so any of them binds to it.
  /// </summary>
  public delegate void MediaCaptureEvent();

  ///***********************************************************************************
  // <summary>
  // The events raised by the media capture window.
  // </summary> 
  //***********************************************************************************
  public interface IWinMediaCaptureEvents
  {
    void mediaCaptureUserClosedWindow();
    void mediaCaptureThreadCloseBegin();
    void mediaCaptureThreadCloseComplete();
  }
}
