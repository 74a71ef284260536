using System;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    // Native image (40 bytes), used through pointers: pixel memory without row padding, size, format,
    // bits used per channel and byte order of 16-bit samples.
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct RawImage
    {
        // Module1.GetPixelBitDepth relies on this order
        public enum RawImageFormat { GRAY8, GRAY16, RGB8, RGBA8, YUV411, YUV422, NONE }

        /// <summary>
        /// Field order and types fix the 40-byte layout (8-byte pointer, six ints, 8-byte long).
        /// Reordering or adding fields breaks the size that create and NativeHeap.delete rely on.
        /// </summary>
        private byte* _pData;
        private int _width;
        private int _height;
        private int _stride;
        private RawImageFormat _format;
        private int _bitsPerChannel;
        /// <summary>
        /// Kept as int; any nonzero value means big-endian.
        /// </summary>
        private int _bigEndian;
        private long _dataSize;

        public int Width { get { return _width; } }
        public int Height { get { return _height; } }

        public int getWidth() { return _width; }
        public int getHeight() { return _height; }
        public RawImageFormat getFormat() { return _format; }
        public int getStride() { return _stride; }
        public long getDataSize() { return _dataSize; }
        public byte* getData() { return _pData; }
        public ushort* getDataUint16() { return (ushort*)_pData; }
        public int getBitsPerChannel() { return _bitsPerChannel; }
        public void setBitsPerChannel(int bits) { _bitsPerChannel = bits; }
        public bool isBigEndian() { return _bigEndian != 0; }
        public void setBigEndian(bool bBigEndian) { _bigEndian = bBigEndian ? 1 : 0; }

        // A new image on the native heap; free it with free() and NativeHeap.delete(p, 40)
        public static RawImage* create(RawImageFormat fmt, int width, int height)
        {
            RawImage* p = (RawImage*)NativeHeap.alloc((ulong)sizeof(RawImage));
            *p = new RawImage();
            // The zeroing above matters: allocate calls free(), which must see a null data
            // pointer, not heap garbage.
            p->allocate(fmt, width, height);
            return p;
        }

        // True when the pixel memory does not fit the format and size
        public bool isReAllocNeeded(RawImageFormat fmt, int width, int height)
        {
            return _pData == null || _format != fmt || _width != width || _height != height;
        }

        // (Re)allocates the pixel memory; bits per channel and byte order take the format's defaults
        public void allocate(RawImageFormat fmt, int width, int height)
        {
            // free() runs first so that allocating again does not leak the old pixel memory.
            free();
            _format = fmt;
            _width = width;
            _height = height;
            // Rows are packed. For example, 640 pixels at 2 bytes give a stride of 1280, and 480
            // rows give 614400 bytes.
            _stride = width * Module1.GetBytesPerPixel(null, fmt);
            // The stride is widened to long before the multiply by the height.
            _dataSize = (long)_stride * height;
            _pData = (byte*)NativeHeap.alloc((ulong)_dataSize);
            _bitsPerChannel = Module1.GetPixelBitDepth(null, fmt);
            _bigEndian = 0;
        }

        // Frees the pixel memory (not the struct itself)
        public void free()
        {
            if (_pData != null)
            {
                NativeHeap.deleteArray(_pData);
                _pData = null;
            }
            _dataSize = 0;
        }

        public bool copyFrom(RawImage* pOther)
        {
            // Returns false and leaves this image untouched when the source has no pixel data.
            if (pOther == null || pOther->_pData == null)
                return false;

            // The buffer is reused when format and size already match.
            if (isReAllocNeeded(pOther->_format, pOther->_width, pOther->_height))
                allocate(pOther->_format, pOther->_width, pOther->_height);

            // After the check, both buffers have the same size. MemoryCopy throws if the source is
            // larger than the destination.
            Buffer.MemoryCopy(pOther->_pData, _pData, _dataSize, pOther->_dataSize);
            // Copied after allocate, because allocate resets them to the format defaults.
            _bitsPerChannel = pOther->_bitsPerChannel;
            _bigEndian = pOther->_bigEndian;
            return true;
        }
    }
}
