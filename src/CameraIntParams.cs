/*
 * Owns two native-heap blocks: a 136-byte CameraInternalParams struct set to a default-constructed
 * value, and a separate two-element double array for planar resolution that starts at zero.
 * updateFrom and clone copy both blocks by value. Dispose frees both, after which pointers from
 * get, getRadialDistCoeffs and getPlanarResolution must not be used.
 */
using System;
using System.Globalization;

namespace IXVAVIO
{
    public partial class CameraIntParams : IDisposable
    {
        private static string CAM_INT_RADIAL_DISTORTION = "CAM_INT_RADIAL_DISTORTION_";

        private static string CAM_INT_TANGENT_DISTORTION = "CAM_INT_TANGENT_DISTORTION_";

        private static string CAM_INT_OPTICAL_CENTER = "CAM_INT_OPTICAL_CENTER_";

        private static string CAM_INT_CAMERA_CONSTANT = "CAM_INT_CAMERA_CONSTANT_";

        private static string CAM_INT_PIXEL_SIZE = "CAM_INT_PIXEL_SIZE_";

        private static string CAM_INT_SENSOR_PIXEL_NUMBER = "CAM_INT_SENSOR_PIXEL_NUMBER_";

        private static string CAM_INT_NOMINAL_FOCAL_LEN = "CAM_INT_NOMINAL_FOCAL_LEN";

        private static string CAM_INT_PIXEL_SCALE_FACTOR = "CAM_INT_PIXEL_SCALE_FACTOR";

        private static string CAM_PLANAR_RESOLUTION = "CAM_PLANAR_RESOLUTION_";

        private unsafe CameraInternalParams* _p;

        private unsafe double* _pPlanarRes;

        private CultureInfo _numFormat;

        public unsafe CameraIntParams()
        {
            _p = (CameraInternalParams*)NativeHeap.alloc(136ul);
            *_p = new CameraInternalParams();
            // Kept outside the struct; getPlanarResolutionX returns the first element.
            _pPlanarRes = (double*)NativeHeap.alloc(2 * sizeof(double));
            _pPlanarRes[0] = 0.0;
            _pPlanarRes[1] = 0.0;
            _numFormat = CultureInfo.InvariantCulture;
        }

        // Take the values of the other parameters.
        public unsafe void updateFrom(CameraIntParams other)
        {
            *_p = *other._p;
            // The planar resolution is not part of the struct copy, so it is copied element by
            // element.
            _pPlanarRes[0] = other._pPlanarRes[0];
            _pPlanarRes[1] = other._pPlanarRes[1];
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
        /// Reinterprets the start of the struct as five doubles and reports 5 through numOfValues.
        /// </summary>
        public unsafe double* getRadialDistCoeffs(ref int numOfValues)
        {
            numOfValues = 5;
            return (double*)_p;
        }

        public unsafe double* getPlanarResolution(ref int numOfValues)
        {
            numOfValues = 2;
            return _pPlanarRes;
        }

        public unsafe double getPlanarResolutionX()
        {
            return *_pPlanarRes;
        }

        public CameraIntParams clone()
        {
            CameraIntParams cameraIntParams = new CameraIntParams();
            cameraIntParams.updateFrom(this);
            return cameraIntParams;
        }

        public unsafe CameraInternalParams* get()
        {
            return _p;
        }

        /// <summary>
        /// Each block is freed and nulled on its own, so calling release again frees nothing twice.
        /// The struct is freed with its byte size, the array through deleteArray.
        /// </summary>
        private unsafe void release()
        {
            if (_p != null)
            {
                CameraInternalParams* p = _p;
                NativeHeap.delete(p, 136ul);
                _p = null;
            }
            double* pPlanarRes = _pPlanarRes;
            if (pPlanarRes != null)
            {
                NativeHeap.deleteArray(pPlanarRes);
                _pPlanarRes = null;
            }
        }
    }
}
