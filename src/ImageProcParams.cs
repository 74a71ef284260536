using System;

namespace IXVAVIO
{
    // Wrapper class for doImageProcessingInUnmanaged params - solely to allow passing into async function
    public class ImageProcParams
    {
        public DateTime _timeStamp;
        public unsafe void* _pImg;
        public int _width;
        public int _height;
        public int _bpp;
        public int _bytesPerPxl;
        public bool _bGrayscale;
        public bool _bFlip;
        public bool _bMirror;

        /// <summary>
        /// Starts with a null pixel pointer and zero geometry; the timestamp and the three flags
        /// keep their defaults.
        /// </summary>
        public unsafe ImageProcParams()
        {
            _pImg = (void*)0;
            _width = 0;
            _height = 0;
            _bpp = 0;
            _bytesPerPxl = 0;
        }
    }
}
