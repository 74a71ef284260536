using System;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    /// <summary>
    /// Owns one native RawImage together with its capture timestamp and the grid draw items still
    /// to be burned into it. Dispose frees the native image.
    /// </summary>
    public class RamImageBufElem : IDisposable
    {
        // NOTE(2023-02-25): this is an attempt to lift Ram-buffer management out of the frame grabber.
        // It is assumed that the video-frame container (now this class) keeps containing all necessary data about the frames.  
        // HOWEVER, wilth the current implementations a wormhole exists. The grid settings are part of the grabber,
        // but may be used for filling in the grid into a standalone images or image containers.
        // Thus the current implementation. Copy other grabber settings required by the image container to
        // it's own elements, and supply them to the container during construction.

        private unsafe RawImage* _pImage;  // owner
        private DateTime _timeStamp;
        private DisplayList _gridDrawItems;

        public unsafe RamImageBufElem(DateTime timeStamp, RawImage.RawImageFormat fmt, int width, int height, bool bBigEndian)
        {
            _pImage = RawImage.create(fmt, width, height);
            _pImage->setBigEndian(bBigEndian);
            _timeStamp = timeStamp;
            _gridDrawItems = null;
        }

        unsafe private void destroy()
        {
            _gridDrawItems = null;

            var pLocal = _pImage;
            if (pLocal != null)
            {
                // The pixel data is freed before the RawImage itself is deleted, because deleting
                // first would leave the pixel data unreachable.
                RawImage* p1 = pLocal;
                p1->free();

                NativeHeap.delete(p1, 40);
                // Nulled so that a repeated Dispose does nothing.
                _pImage = null;
            }
        }

        /// <summary>
        /// Pixel data is copied into this element's existing image, so both elements must hold an
        /// image. The grid draw items are shared by reference, not cloned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool copy(RamImageBufElem other)
        {
            _timeStamp = other._timeStamp;
            _gridDrawItems = other._gridDrawItems;
            RawImage* pOther = other._pImage;
            return _pImage->copyFrom(pOther);
        }

        public unsafe RawImage* Image
        {
            get {
                return _pImage;
            }
            // The element takes ownership of value and frees the image it held before. value must
            // therefore not be the pointer already held.
            set {
                var pLocal = _pImage;
                if (pLocal != null)
                {
                    RawImage* p1 = pLocal;
                    p1->free();
                    NativeHeap.delete(p1, 40);
                }
                _pImage = value;
            }
        }

        public DateTime TimeStamp
        {
            get {
                return _timeStamp;
            }
            set {
                _timeStamp = value;
            }
        }

        /// <summary>
        /// Returns -1 when there is no image, and the setter is ignored in that case.
        /// </summary>
        public unsafe int BitsPerChannel
        {
            get {
                var pLocal = _pImage;
                if (pLocal != null)
                {
                    return pLocal->getBitsPerChannel();
                }
                return -1;
            }
            set {
                var pLocal = _pImage;
                if (pLocal != null)
                {
                    pLocal->setBitsPerChannel(value);
                }
            }
        }

        public DisplayList GridDrawItems
        {
            get {
                return _gridDrawItems;
            }
            set {
                _gridDrawItems = value;
            }
        }

        public unsafe void renderGridDrawItemsToSelf(DrawItemStyles styles, TextBitmapsCache cache)
        {
            if (_pImage != null)
            {
                var pLocal = _pImage;
                if (Module1.GetBytesPerPixel(pLocal) != 0 && _gridDrawItems != null)
                {
                    var drawCommandList = _gridDrawItems.getDrawCommands();

                    int size = drawCommandList.Count;

                    for (int i = 0; i < size; ++i)
                    {
                        drawCommandList[i].render(styles, _pImage, cache);
                    }

                    // Cleared once drawn, so the grid is burned in only once even if this is
                    // called again.
                    _gridDrawItems = null;
                }
            }
        }

        public static unsafe int EstimatedSizeOfClassInstance
        {
            get {
                // sizeof(DateTime) is 8, so the estimate is 8 + 16 = 24 bytes. The native pixel
                // buffer is not included.
                return sizeof(DateTime) + 1 * 16;
            }
        }

        /// <summary>
        /// Both branches destroy, so the native image is also released when disposing is false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destroy();
            }
            else
            {
                destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
