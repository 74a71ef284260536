using System;

namespace IXVAVIO
{
    // Image region of a scaling job (native layout, 32 bytes): the buffer of 32-bit pixels with its stride and size in bytes,
    // the size of the whole region, and the band of lines [firstLine, firstLine + numLines) the job works on.
    public struct ImgRect
    {
        /// <summary>
        /// Pointer-sized, so the 32-byte layout (8 + 6 × 4) holds only in a 64-bit process.
        /// </summary>
        public IntPtr data;
        public int stride;
        public int bufferSize;
        public int width;
        public int height;
        public int firstLine;
        public int numLines;
    }
}
