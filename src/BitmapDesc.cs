using System.Runtime.InteropServices;

namespace IXVAVIO
{
    // Native descriptor of a gray pixel buffer (8 or 16 bits per pixel) drawn on in place
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct BitmapDesc
    {
        public byte* _pData;
        public int _width;
        public int _height;
        public int _stride;     // bytes per row
    }
}
