using System.Runtime.InteropServices;

namespace IXVAVIO
{
   // Exposure start delays of the sync trigger used with pixel binning off and on (from the camera settings),
   // and the delay register value that the camera reports back after the binning change (for logging).
   [StructLayout(LayoutKind.Sequential)]
   public struct BinningExposureStartDelayControl
   {
      /// <summary>
      /// Sequential layout makes field order the memory layout, so keep these three fields in this
      /// order.
      /// </summary>
      public uint _exposureStartDelayDefault;
      public uint _exposureStartDelayBinning;
      public uint _exposureStartDelayRegValue;
   }
}
