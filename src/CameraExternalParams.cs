using System.Runtime.InteropServices;

namespace IXVAVIO
{
    // Extrinsic camera calibration parameters (native layout, 6 doubles = 48 bytes).
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CameraExternalParams
    {
        /// <summary>
        /// Field order is the native layout. Rotation must stay first because getRotationVec
        /// returns the struct's start.
        /// </summary>
        public fixed double _rotation[3];
        public fixed double _position[3];
    }
}
