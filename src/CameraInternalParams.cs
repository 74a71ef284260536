/*
 * Sequential layout keeps the fields in declared order, and since all of them are 8-byte doubles
 * there are no gaps, so native code with this layout can read the struct directly.
 */
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    // Intrinsic camera calibration parameters (native layout, 17 doubles = 136 bytes).
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CameraInternalParams
    {
        public fixed double _radialDistortion[5];
        public fixed double _tangentDistortion[2];
        public fixed double _opticalCenter[2];
        public fixed double _cameraConstant[2];
        public fixed double _pixelSize[2];
        public fixed double _sensorPixelNumber[2];
        public double _nominalFocalLength;
        public double _pixelScaleFactor;
    }
}
