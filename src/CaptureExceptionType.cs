using System;

namespace IXVAVIO
{
  public unsafe delegate void CaptureErrorCallback(SByte* pMsg);

  public delegate void ExceptionMessageDelegate(Enum exceptionType, Exception ex);

  public enum CaptureExceptionType : int
  {
    kVideoDataSaveToDiskFailed,
    kVideoDataSaveOtherError,
    // a failure while a RAM recording process was ongoing, or on a single captured frame
    RamRecOngoingProcess = kVideoDataSaveToDiskFailed,
    SingleCaptureOnly = kVideoDataSaveOtherError
  }
}
