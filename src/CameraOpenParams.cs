namespace IXVAVIO
{
    // Parameters of opening a camera : whether the cameras are scanned before opening and the model that is expected to open.
    public class CameraOpenParams
    {
        public AbstractCameraControll.CameraScanHint _cameraScanPolicy;
        public string _cameraModel;

        public CameraOpenParams()
        {
            _cameraScanPolicy = AbstractCameraControll.CameraScanHint.ScanBeforeOpen;
            _cameraModel = string.Empty;
        }

        /// <summary>
        /// Strings are immutable, so sharing the model reference still yields an independent copy.
        /// A null other throws.
        /// </summary>
        public CameraOpenParams(CameraOpenParams other)
        {
            _cameraScanPolicy = other._cameraScanPolicy;
            _cameraModel = other._cameraModel;
        }

        /// <summary>
        /// The config argument is not read. A null model becomes empty, so this constructor never
        /// leaves _cameraModel null.
        /// </summary>
        public CameraOpenParams(AppConfig config, AbstractCameraControll.CameraScanHint scanPolicy, string cameraModel)
        {
            _cameraScanPolicy = scanPolicy;
            _cameraModel = (cameraModel != null) ? cameraModel : string.Empty;
        }
    }
}
