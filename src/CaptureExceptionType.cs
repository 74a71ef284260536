using System;

namespace IXVAVIO
{
  using HDEVICE = System.IntPtr;
  using HTIMER = System.IntPtr;
  using HRESULT = System.Int32;
  using DWORD = System.UInt32;
  using LONG = System.Int32;
  using UCHAR = System.Byte;
  using ULONG = System.UInt32;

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
