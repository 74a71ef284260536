/*
 * Owns a 48-byte CameraExternalParams block on the native heap, set to a default-constructed
 * struct and freed by Dispose. updateFrom and clone copy the whole block by value. get and
 * getRotationVec return pointers into the block, which become invalid after Dispose.
 */
using System;
using System.Globalization;

namespace IXVAVIO
{

    public partial class CameraExtParams : IDisposable
    {
        private static string CAM_EXT_ROTATION = "CAM_EXT_ROTATION_";

        private static string CAM_EXT_POSITION = "CAM_EXT_POSITION_";

        private unsafe CameraExternalParams* _p;

        private CultureInfo _numFormat;

        public unsafe CameraExtParams()
        {
            _p = (CameraExternalParams*)NativeHeap.alloc(48ul);
            *_p = new CameraExternalParams();
            _numFormat = CultureInfo.InvariantCulture;
        }

        // Take the values of the other parameters.
        public unsafe void updateFrom(CameraExtParams other)
        {
            *_p = *other._p;
        }

        protected virtual void Dispose(bool disposing)
        {
            release();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Exposes the first three doubles of the block as the rotation vector and reports that
        /// count through numOfValues.
        /// </summary>
        public unsafe double* getRotationVec(ref int numOfValues)
        {
            numOfValues = 3;
            return (double*)_p;
        }

        public CameraExtParams clone()
        {
            CameraExtParams cameraExtParams = new CameraExtParams();
            cameraExtParams.updateFrom(this);
            return cameraExtParams;
        }

        public unsafe CameraExternalParams* get()
        {
            return _p;
        }

        /// <summary>
        /// Nulling the pointer makes a second release do nothing.
        /// </summary>
        private unsafe void release()
        {
            if (_p != null)
            {
                CameraExternalParams* p = _p;
                NativeHeap.delete(p, 48ul);
                _p = null;
            }
        }
    }

}
