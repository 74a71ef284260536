using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Media;
using System.Net.Mail;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Linq;

namespace IXVAVIO
{
    public abstract partial class AbstractCameraControll : IDisposable
    {
        /// <summary>
        /// A static string used as a Monitor lock by IsCameraOpen. Every constructor assigns the
        /// same literal "Mutex", and literals are interned, so all instances share one lock.
        /// </summary>
        protected static string _monitor = null;
        protected static ImageUpdate _imageUpdate = null;
        protected static ImageUpdateGetBitmap _imageUpdateGetBitmap = null;
		
        /// <summary>
        /// The scan hint is copied into the open parameters by getLastCameraOpenParams.
        /// </summary>
        public enum CameraScanHint : int { NotRequired = 0, ScanBeforeOpen = 1 }

        public enum BinningLimitsPolicy : int { DoCheckLimits = 0, IgnoreLimits = 1 }

        public static string SYSTEM_NONE = "None";
        public static string SYSTEM_GENERATORS = "Signal Generators";
        public static string SYSTEM_BAUMER = "Baumer Cameras";
        public static string SYSTEM_HIK = "Hikrobot Cameras";

        /// <summary>
        /// Sentinel values. The getters return them when a value cannot be read, and
        /// SetCameraSettings skips a stored setting that holds one.
        /// </summary>
        public static double CAMERA_TEMP_UNKNOWN = -1000.0;
        public static double CAMERA_INVALID_DELAY = -1.0;
        public static int CAMERA_INVALID_GAIN = -1;
        public static double CAMERA_INVALID_FPS = 0.0;
        public static float CAMERA_INVALID_GAMMA = -1.0f;

        /// <summary>
        /// One static control instance per system, created on first request and reused afterwards.
        /// _cameraControl is the one returned for the current system.
        /// </summary>
        protected static string _currentSystem = SYSTEM_NONE;
        private static AbstractCameraControll _cameraControlGen = null; // Generator cameras control (based on avi/block read files).
        private static AbstractCameraControll _cameraControlBaumer = null; // Baumer cameras control (system dependent).
		private static AbstractCameraControll _cameraControlHik = null; // Control : Hikrobot cameras (needs to be called in hierarchal way)
        private static AbstractCameraControll _cameraControl = null;
        protected static VideoRecorder _videoRecorder = null;

        protected static LogWindow _logWindow = null;

        // General per-camera cached settings
        protected int _camIndex;
        protected string _camUniqueId;
        protected string _configFileAuxSyncOutLineSource;
        protected bool _allowCallback;
        protected int _numCameras;
        protected int _format;
        protected int _mode;

        // Global analysis manager used to manage analysis which applies to camera and video file capture.
        protected AnalysisManager _analysis;
        
        // Analysis markers storage and tracking
        protected AnalysisMarkers _analysisMarkers;

        // Image processing and rendering parameters used in handling video display
        protected ImageProcParams _imgProcParams;

        // Camera runtime information including firtmware update version
        protected string _cachedCameraFullName;

        // Logging/diagnostics
        protected DiagnosticLog _diagnosticsLog;
        protected FpsCounter _fpsCounter;

        // Parameters used for opening of captures cameras
        protected CameraOpenParams _cameraOpenParams;

        //
        // Abstract interface methods.
        //
        public abstract int InitLibrary();
        public abstract void UnInitLibrary();
        public abstract System.Collections.ArrayList getCameraNames();
        public abstract System.Collections.ArrayList getCameraModels();
        public abstract string getCameraModel(int index);
        public abstract string getCameraVendor();
        public abstract string getCameraSerialNumber();
        public abstract string getCameraUniqueName();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool OpenCamera(CameraOpenParams @params);
        public abstract void CloseCamera();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool StartCamera(CaptureErrorCallback errCb);
        public abstract void StopCamera();
        public abstract int IsCameraOpen(int camindex);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool IsCameraStart();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isTriggerSupported();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setTrigger([MarshalAs(UnmanagedType.U1)] bool on,  int mode,  [MarshalAs(UnmanagedType.U1)] bool polarityHigh);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool getTriggerOn(int* mode, bool* polarityHigh);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isOutputLineControllable();
        public abstract string[] getOutputLineSources();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setOutputLineSource(string sourceName);
        public abstract string getOutputLineSource();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isOutputLineInvertable();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setOutputLineInvertStatus([MarshalAs(UnmanagedType.U1)] bool bInvert);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool getOutputLineInvertStatus();
        public abstract string getOutputLineName();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isShutterSupported();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool getShutterRange(int* min,  int* max);
        public abstract int getShutter();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setShutter(int shutter);
        public abstract int getShutterIncrement();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool RemoveCallback();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool SetCallback();
        public abstract string[] getFormatListString();
        public abstract int[] getFormatListInt();
        public abstract int getFormat();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setFormat(int format);
        public abstract int getBitsPerPixelByFormat(int format);
        public abstract string[] getModeListString();
        public abstract int[] getModeListInt();
        public abstract int getMode();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool getModesFullImageSize(int* xRes, int* yRes);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setMode(int mode);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isRoiSupported();
        public abstract RoiProperty getRoiMaxArea();
        public abstract RoiProperty getCurrentArea();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setCurrentArea(RoiProperty property);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isMirror();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setMirror([MarshalAs(UnmanagedType.U1)] bool mirror);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isFlip();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setFlip([MarshalAs(UnmanagedType.U1)] bool flip);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isTargetFrameRateControllable();
        public abstract double getTargetFrameRate();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setTargetFrameRate(double value);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool getTargetFrameRateLimits(double* pMin, double* pMax, double* pInc);
        public abstract double fineTuneTargetFrameRate(double desiredFps);
        public abstract double getTargetFrameRateFineTuneIncrement(double currentFps);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isGainSupported();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool getGainRange(int* min,  int* max);
        public abstract int getGain();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setGain(int gain);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isGammaSupported();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool getGammaRange(float* min,  float* max);
        public abstract float getGamma();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setGamma(float gamma);
        public abstract string GetModeString(int Mode);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isCameraAlive();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isCameraSupportsReConnection(); 
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isLookUpTableSupported();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setLookUpTable(ushort[] lut, LookupTableProgress progress);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setLookUpTableEnabled([MarshalAs(UnmanagedType.U1)] bool bEnabled);
        public abstract unsafe double getCameraTemperature(bool* bSafeLimitExceeded);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isHavingTemperatureSensor();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isTriggerDelaySupported();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool getTriggerDelayRange(double* pMin, double* pMax, double* pIncrement);
        public abstract double getTriggerDelay();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setTriggerDelay(double triggerDelay);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isIoAuxSyncOutSupported();
        public abstract List<String> getIoAuxSyncOutSources();
        public abstract String getIoAuxSelectedSyncSource();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setIoAuxSelectedSyncSource(String source);
        public abstract String[] getPixelBinningModes();
        public abstract String getPixelBinningMode();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool setPixelBinningMode(String mode, BinningExposureStartDelayControl *delayControl);

        // No log window is available to the camera controls.
        public static LogWindow getLogWindow()
        {
            return null;
        }

        // Log message sink (does nothing).
        public static void logMsg(String msg)
        {
        }

        // Initialize the per-camera cached settings and attach the host frame counter and diagnostics log.
        protected AbstractCameraControll(FpsCounter fpsCounter, DiagnosticLog diagnosticsLog)
        {
            _camIndex = 0;
            _camUniqueId = string.Empty;
            _configFileAuxSyncOutLineSource = string.Empty;
            _cachedCameraFullName = string.Empty;
            _numCameras = 0;
            _monitor = "Mutex";
            _allowCallback = false;
            // Every instance shares the same analysis manager.
            _analysis = AnalysisManager.getInstance();
            _analysisMarkers = new AnalysisMarkers();
            _imgProcParams = new ImageProcParams();
            _diagnosticsLog = diagnosticsLog;
            _fpsCounter = fpsCounter;
            _cameraOpenParams = new CameraOpenParams();
        }

        //
        // Initialize the singleton camera control interfaces instance(s) and return the selected camera control interface corresponding to the last selected camera "system" (eg. "Baumer", "Generators", or "Ximea" ).
        //
        public static AbstractCameraControll getCameraControll(FpsCounter fpsCounter, DiagnosticLog diagnosticsLog)
        {
            Log.log("CameraControll::getCameraControll()");

            // Get singleton if valid system
            if (_currentSystem != null)
            {
                // The selected name is compared by value with the system constants. SYSTEM_NONE
                // matches neither and ends in the "invalid system" branch.
                if (_currentSystem.Equals(SYSTEM_GENERATORS))
                {
                    // Construct and initialize the singleton if not already initialized.
                    if (_cameraControlGen == null)
                    {
                        _cameraControlGen = new FileCameraControl(fpsCounter, diagnosticsLog);
                        // InitLibrary runs only on first construction; later calls reuse the
                        // initialized instance and ignore the arguments passed.
                        _cameraControlGen.InitLibrary();
                    }
                    _cameraControl = _cameraControlGen;
                }
                else if (_currentSystem.Equals(SYSTEM_BAUMER))
                {
                    // Construct and initialize the singleton if not already initialized.
                    if (_cameraControlBaumer == null)
                    {
                        _cameraControlBaumer = new BaumerCameraControl(fpsCounter, diagnosticsLog);
                        _cameraControlBaumer.InitLibrary();
                    }
                    _cameraControl = _cameraControlBaumer;
                }
                else
                {
                    // Unknown system (abort)
                    Log.log("Error getting CameraControll invalid system:" + _currentSystem);
                    // An unrecognised name also resets the selection, so the next getSystem
                    // returns SYSTEM_NONE.
                    _cameraControl = null;
                    _currentSystem = SYSTEM_NONE;
                }
            }
            else
            {
                // System not defined (config error - abort)
                Log.log("Error getting CameraControll, system nullptr!");
                _cameraControl = null;
                _currentSystem = SYSTEM_NONE;
            }

            return _cameraControl;
        }

        // Release references to external objects and all resources allocated to the camera controls (MUST be called before the host application releases FpsCounter and DiagnosticLog).
        // Resets "_cameraControl" and "_currentSystem".
        public static void ReleaseCameraControls()
        {
            // The host callbacks are dropped first so that no frame reaches the host while the
            // controls are being released.
            _imageUpdate = null;
            _imageUpdateGetBitmap = null;

            if (_cameraControlGen != null)
            {
                _cameraControlGen.UnInitLibrary();
                _cameraControlGen = null;
            }

            if (_cameraControlBaumer != null)
            {
                _cameraControlBaumer.UnInitLibrary();
                _cameraControlBaumer = null;
            }

            if (_cameraControlHik != null)
            {
                _cameraControlHik.UnInitLibrary();
                _cameraControlHik = null;
            }

            if (_cameraControl != null)
            {
                // This clears the reference to the host's log, which the host may release after
                // this call.
                _cameraControl._diagnosticsLog = null;
            }

            _cameraControl = null;
            _currentSystem = SYSTEM_NONE;

            // Forces the released controls to be collected and finalized before returning, so
            // their native libraries are released by then.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        // Query the list of supported camera "names/systems/APIs" or "vendors" (not individual cameras).
        public static System.Collections.ArrayList getSupportedSystems()
        {
            System.Collections.ArrayList systems = new System.Collections.ArrayList();
            // Only these two systems are offered for selection.
            systems.Add(SYSTEM_BAUMER);
            systems.Add(SYSTEM_GENERATORS);
            return systems;
        }

        // Set the name of the currently selected camera "system/API/vendor".
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool setSystem(String system)
        {
            // Note : system "names/vendors" are defined by constant static member strings above.
            // In the event that the application uses multiple camera vendor APIs as "systems" then the currently selected "system" or vendor API is expected to be passed here,
            // rather than a listing of the individual cameras.
            //

            Log.log("AbstractCameraControll::setSystem : " + system);

            // A non-null name always returns true, even when it is not recognised and SYSTEM_NONE
            // is selected. Null returns false and leaves the selection unchanged.
            if (system != null)
            {
                if (system.Equals(SYSTEM_GENERATORS))
                {
                    _currentSystem = SYSTEM_GENERATORS;
                }
                else if (system.Equals(SYSTEM_BAUMER))
                {
                    _currentSystem = SYSTEM_BAUMER;
                }
                else
                {
                    _currentSystem = SYSTEM_NONE;
                }

                Log.log("CameraControll::setSystem: " + _currentSystem);
                return true;
            }
            else
            {
                Log.log("Error setting camera system, system nullptr!");
            }

            return false;
        }

        // Query the currently selected system.
        //
        public static string getSystem()
        {
            if (_currentSystem == null) _currentSystem = SYSTEM_NONE;
            return _currentSystem;
        }

        // Set the current video recorder instance which is used during recording of captured (camera or file) video frames.
        //
        public static void setVideoRecorder(VideoRecorder recorder)
        {
            _videoRecorder = recorder;
        }

        // Return the current video recorder instance which is used during recording of captured (camera or file) video frames.
        //
        public static VideoRecorder getVideoRecorder()
        {
            return _videoRecorder;
        }

        // Set an image rendering host callback function.
        public void SetImageUpdate(ImageUpdate imageUpdate)
        {
            _imageUpdate = imageUpdate;
        }

        // Set an display bitmap container/getter host callback function.
        public void SetImageUpdateGetBitmap(ImageUpdateGetBitmap imageUpdateGetBitmap)
        {
            _imageUpdateGetBitmap = imageUpdateGetBitmap;
        }

        // Return the analysis control host manager object.
        public AnalysisManager getAnalysisManager()
        {
            return _analysis;
        }

        // Set the index of the current camera.
        public void setCameraIndexAndUniqueId(int index, string uniqueId)
        {
            _camIndex = index;
            // The given id is copied and trimmed.
            if (uniqueId != null)
                _camUniqueId = String.Copy(uniqueId).Trim();
            else
            {
                // Without an id, the name is read from the selected static control, not from this
                // instance.
                if ((_camIndex >= 0) && (_cameraControl != null))
                    _camUniqueId = _cameraControl.getCameraUniqueName();
                else
                    _camUniqueId = string.Empty;
            }
        }

        // Return the last known associated unique identifier of the selected/opened camera - does not require that the camera is open or connected.
        //
        public string getLastKnownCameraUniqueId()
        {
            return _camUniqueId;
        }

        // Return the index of the current camera.
        public int getCameraIndex()
        {
            return _camIndex;
        }

        // Return the model of the selected/opened camera.
        public string getCameraModel()
        {
            return this.getCameraModel(_camIndex);
        }

        // Parse the camera model name portion of a camera "contrated" unique name string.
        // Returns an empty string when the "uniqueName" value (see "getCameraUniqueName()") is null, empty, or does not contain a valid "cameraModel - cameraUniqueSerialNumberId" format string.
        public string getCameraModelByUniqueName(String uniqueName)
        {
            string retVal = string.Empty;
            if (!string.IsNullOrWhiteSpace(uniqueName))
            {
                // Find the last occurence of space-hypen-space in the cached unique name and extract the substring up to that point.
                int idxSplitPos = uniqueName.LastIndexOf(" - ");
                // Splits at the last " - ", so "A - B - 7" gives "A - B". A separator at index 0
                // also gives an empty string.
                if (idxSplitPos > 0) retVal = uniqueName.Substring(0, idxSplitPos);
            }
            return retVal;
        }

        // Static helper to format a cmera "full name" given it's component parts
        // Allows for creating/constructing a "full name" for a selected camera without requiring that it needs to be opened - eg. in a camera selection dialog.
        protected string buildCameraFullName(string vendor, string model, string serial)
        {
            string retVal = string.Empty;
            string sSep = " ";
            // Example: ("V", "M", "S") gives "V M S". A null part concatenates as empty, which
            // leaves a double space.
            retVal = (vendor + sSep) + model + sSep + serial;
            return retVal;
        }

        // Return the qualified cached name & firmware version of the currently opened camera.
        public string getOpenCameraFullName()
        {
            return _cachedCameraFullName;
        }

        // Return the format of the array entry with the minimum number of bits per pixel.
        // Returns -1 if none of the specified formats are supported.
        public int getFormatWithLowestBitsPerPixel(int[] formats)
        {
            int iBitDepth;

            if (formats != null)
            {
                int nFormats = formats.Length;
                if (nFormats > 0)
                {
                    // A single entry is returned without checking its bit depth.
                    if (nFormats == 1) return formats[0];
                    int iSelFmt = -1;
                    int iMinBitDepth = int.MaxValue;
                    for (int i = 0; i < formats.Length; i++)
                    {
                        iBitDepth = this.getBitsPerPixelByFormat(formats[i]);
                        // Formats with an unknown (non-positive) depth are skipped. On a tie the
                        // earlier entry wins: depths [12, 8, 8] select the second format.
                        if ((iBitDepth > 0) && (iBitDepth < iMinBitDepth))
                        {
                            iMinBitDepth = iBitDepth;
                            iSelFmt = formats[i];
                        }
                    }
                    return iSelFmt;
                }
            }

            // Unable to determine minimum format (no matching supported formats in array).
            return -1;
        }

        // Load the camera model's timer settings (or the camera's defaults) from the config and store them in the camera settings.
        public void getAndStoreEffectiveCameraTimerSettings(AppConfig config, CameraSettings cameraSettings)
        {
            if (cameraSettings != null)
            {
                BaumerCameraControl camControl = _cameraControl as BaumerCameraControl;
                if (camControl != null)
                {
                    string sModel = camControl.getCachedCameraModel();
                    if (!String.IsNullOrWhiteSpace(sModel))
                    {
                        CameraTimerSettings defaultSettings = camControl.getIoOutputDelayTimerDefaultSettings();
                        if (defaultSettings != null)
                        {
                            cameraSettings._timerSettings = config.loadCameraTimerSettings(sModel, defaultSettings);
                        }
                    }
                }
            }
        }

        // Load the LUT settings matching the current format bit depth (minimum 8 bits), or null if LUTs are not supported.
        public LUTSettings getEffectiveLUTSettings()
        {
            int iBitDepth = this.getBitsPerPixelByFormat(this.getFormat());
            if (this.isLookUpTableSupported())
            {
                // A depth below 8, including an error value, loads the 8-bit table settings.
                int iLutBitDepth = (iBitDepth < 8) ? 8 : iBitDepth;
                return Configuration.getMainConfiguration().loadLUTSettings(iLutBitDepth, string.Empty);
            }
            return null;
        }

        // Template method to assist in closing the camera subsystem. Always returns "true"; errors are logged.
        // The host image update callback is always called with an empty image afterwards.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CloseCameraFull()
        {
            Exception exc = null;
            // Cleared before the camera is stopped, so the flag is already false while the stop
            // runs.
            _allowCallback = false;
            try
            {
                // If the specified camera is currently open then first close it, otherwise simply disable any callback associated with the camera.
                if (IsCameraOpen() == 1)
                {
                    // Stop before removing the callback and closing the camera.
                    this.StopCamera();
                    this.RemoveCallback();
                    this.CloseCamera();
                }
            }
            catch (Exception err)
            {
                exc = err;
                this.loggingStopCountingCameraUpTime(_cachedCameraFullName);
                Log.log("ERROR CameraControll::CloseCameraFull", exc);
            }
            finally
            {
                // The empty frame is sent even after a failure, so the display never keeps the
                // last camera image.
                if (_imageUpdate != null)
                {
                    DateTime timeStamp = DateTime.Now;
                    _imageUpdate(null, timeStamp, false, VideoSource.kCamera);
                }
            }
            return true;
        }

        // Check the open status of the currently selected/open camera.
        public int IsCameraOpen()
        {
            // This wrapper call to the the system specific camera control scans for available camera and updates the system specifpic camera control settings.
            Exception ex = null;
            int ret = 0;
            try
            {
                // Serialises the open check across all camera controls, because _monitor is
                // shared.
                System.Threading.Monitor.Enter(_monitor);
                ret = this.IsCameraOpen(_camIndex);
            }
            catch (Exception e)
            {
                ex = e;
                Log.log("Error CameraControll::IsCameraOpen()", ex);
                // Any failure reports the camera as closed (0).
                ret = 0;
            }
            finally
            {
                System.Threading.Monitor.Exit(_monitor);
            }
            return ret;
        }

        // Convenience method to test if the system/API trigger mode is supported and external trigger is currently enabled.
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isExternalTrigger()
        {
            int mode;
            bool bPolarityHigh;
            // getTriggerOn is only called when a trigger is supported. The mode and polarity it
            // returns are discarded.
            return this.isTriggerSupported() && this.getTriggerOn(&mode, &bPolarityHigh);
        }

        // Convenience method to test if the system/API trigger mode is supported and external trigger as ccurrently enabled.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isInternalTrigger()
        {
            return !this.isExternalTrigger();
        }

        // Enable or disable the output line master functionality of the system/API specific camera control being queried (if supported).
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool setOutputLineMasterEnable([MarshalAs(UnmanagedType.U1)] bool bOutputLineOn)
        {
            // Default to always return success if subsystem does not support output line control.
            return this.isOutputLineControllable();
        }

        // Update the current ROI area region or return null if unable to modify/set the 'suitably modified/constrained' full-frame ROI region.
        // The passed 'region' must be in camera (altered) orientation - tht is; orientation in its rotated or flipped and mirrored coordinates).
        public RoiProperty setCurrentArea(ref Rectangle region)
        {
            // Every step returns null on failure, so null means the camera's ROI was not changed
            // by this call.
            if (!this.isRoiSupported()) return null; // Selective ROI selection not supported.
            RoiProperty property = this.getCurrentArea();
            if (property == null) return null;
            property.updateImageRegion(ref region);
            RoiProperty maxRoi = this.getRoiMaxArea();
            if (maxRoi == null) return null;
            // The region is rounded against the full sensor size, not the current ROI.
            property.roundValuesToGranularityLimits(maxRoi.hsize, maxRoi.vsize); // The camera takes only regions on its ROI grid.
            if (!setCurrentArea(property)) return null;
            // The ROI is read back so that the caller gets what the camera accepted, not what was
            // requested.
            return this.getCurrentArea();
        }

        // Return the region corrected for the current mirror, flip and rotation state projected against the current ROI location coordinates.
        // This function performs a mapping from camera output image absolute coordinates and fully qualifies the corresponding region values in the uncompensated
        // full sensor array ROI coordinate reference.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool getSelectedAreaCompensatedRegion(ref Rectangle region, RoiOrientationParams orientationParams)
        {
            RoiProperty roiCurr = this.getCurrentArea();
            if (roiCurr == null) return false;
            // With a zero-offset ROI the region is returned unchanged. orientationParams must not
            // be null.
            if (!roiCurr.isZeroOffsetRegionSelected()) // ROI region is not on-zeor
            {
                // Select the region coordinate mapping function
                if (orientationParams.isRotated()) this.mapRotatedRoiRegionToHorizontalRegion(ref region, roiCurr); // Map back from rotated to horizontal or no-rotation position.
                // Rotation is undone first, because it swaps the axes before mirror and flip are
                // compensated.
                if (orientationParams.isFlippedAndMirrored()) // Image is both mirrored AND flipped.
                {
                    // Mirroring reflects the left edge to the far side: hsize - Width - X.
                    // Example: ROI hsize 100, X 10, Width 20 gives 70, then the ROI offset hpos is
                    // added. Flip does the same on the vertical axis with vsize.
                    int iX0 = (region.X - 1); int iX1 = region.Width + iX0; int hOrigCoord = roiCurr.hsize - iX1 - 1; // Image is mirrored, remap to original sensor hsize coordinate reference.
                    int iY0 = (region.Y - 1); int iY1 = region.Height + iY0; int vOrigCoord = roiCurr.vsize - iY1 - 1; // Image is mirrored, remap to original sensor vsize coordinate reference.
                    region.X = roiCurr.hpos + hOrigCoord; // Calculate x postion
                    region.Y = roiCurr.vpos + vOrigCoord; // Calculate y postion
                }
                else if (orientationParams.isMirrored()) // Image mirrored
                {
                    int iX0 = (region.X - 1); int iX1 = region.Width + iX0; int hOrigCoord = roiCurr.hsize - iX1 - 1; // Image is mirrored, remap to original sensor hsize coordinate reference.
                    int vOrigCoord = region.Y;
                    region.X = roiCurr.hpos + hOrigCoord; // Calculate x postion
                    region.Y = roiCurr.vpos + vOrigCoord; // Calculate y postion
                }
                else if (orientationParams.isFlipped()) // Image flipped
                {
                    int hOrigCoord = region.X; int iY0 = (region.Y - 1); int iY1 = region.Height + iY0; int vOrigCoord = roiCurr.vsize - iY1 - 1; // Image is flipped, remap to original sensor vsize coordinate reference.
                    region.X = roiCurr.hpos + hOrigCoord; // Calculate x postion
                    region.Y = roiCurr.vpos + vOrigCoord; // Calculate y postion
                }
                else // Image unchanged
                {
                    // Width and height never change here, only the position moves into sensor
                    // coordinates.
                    region.X = region.X + roiCurr.hpos; // Calculate x postion
                    region.Y = region.Y + roiCurr.vpos; // Calculate y postion
                }
            }
            
            return true;
        }

        // Get the image flip and mirror callibration parameters.
        // This is used for any image plotting or processing which does not directly used camera rendered images.
        public RoiOrientationParams getRoiOrientationParams([MarshalAs(UnmanagedType.U1)] bool bRotated90Deg)
        {
            // Without rotation, mirror or flip, the result is a blank object whose isDefined is
            // false, and no ROI query is made.
            bool bFlip = isFlip(); bool bMirror = isMirror(); // Cache these to avoid calling the camera control again.
            if (!bRotated90Deg && !bMirror && !bFlip)
            {
                // Camera orientation not changed, return a default/blank orientation object with "defined" state unset.
                return new RoiOrientationParams();
            }

            // Null when the maximum area cannot be read.
            RoiProperty maxRoi = this.getRoiMaxArea();
            if (maxRoi == null) return null; // Error querying camera or src video for ROI max dimensions.
            return new RoiOrientationParams(maxRoi, bFlip, bMirror, bRotated90Deg); // Return new orientation object.
        }

        // This service performds the basic mirroring, flipping function on points in images captured by the camera Ie. it corrects for vertical and horizontal
        // flipping of camera images to reconstruct the unaltered pre-camera image coordinates.
        // This is useful when, eg. capturing analysis score 'ROI's from mirrored or flipped camera output images, where the ROI coordinatse must then be transformed
        // to horizontal coordinates used when later using the ROIs to reference unaltered, normal (horizontal) images or video.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool getMirrorFlipAndRotateCompensatedRegion(ref Rectangle region, RoiOrientationParams orientationParams)
        {
            // Unlike getSelectedAreaCompensatedRegion, this maps against the full sensor (max ROI)
            // and ignores the current ROI offset. orientationParams must not be null.
            if (!orientationParams.isDefined()) return true; // No mirroring or flipping required
            bool bMirror = orientationParams.isMirrored(); bool bFlip = orientationParams.isFlipped();
            RoiProperty maxRoi = orientationParams.getMaxRoiArea();
            if (maxRoi == null)
                return false;
            // Rotation is undone before mirror and flip, as in getSelectedAreaCompensatedRegion.
            if (orientationParams.isRotated()) this.mapRotatedRegionToHorizontalRegion(ref region, orientationParams);
            if (bMirror)
            {
                if (bFlip)
                {
                    RoiProperty.mapMirrorCoordToOrigCoord(ref region, maxRoi.hsize);
                    RoiProperty.mapFlipCoordToOrigCoord(ref region, maxRoi.vsize);
                    return true; // Success : Image is flipped and mirrored.
                }
                RoiProperty.mapMirrorCoordToOrigCoord(ref region, maxRoi.hsize);
                return true;
            }
            if (bFlip) // Image only Flipped and NOT mirrored
            {
                RoiProperty.mapFlipCoordToOrigCoord(ref region, maxRoi.vsize);
                return true;
            }

            // Default/No change to the specifed region
            return true;
        }

        // This function maps back from a rotated video image to a horizontal video image (for subsequent Flip and/or Mirror correction).
        // It does the actual mapping back from rotation 90 degrees H<->V coordinate swap - so if any flipping (H<->V) had been performed before this function is called
        // then later artifical flipping (within this service) would switch from H->H or V->V etc.
        //
        public void mapRotatedRegionToHorizontalRegion(ref Rectangle region, RoiOrientationParams orientationParams)
        {
            int vsize = orientationParams.getMaxRoiArea().vsize;
            int XVAL = region.Y;
            // Axes swap: the new X is the old Y, and the new Y counts back from vsize. Example:
            // vsize 100, region (10, 20, 30, 40) becomes (20, 61, 40, 30), with width and height
            // exchanged.
            int YVAL = vsize - region.X - region.Width + 1;
            int HVAL = region.Height;
            int WVAL = region.Width;
            Rectangle newRegion = new Rectangle(XVAL, YVAL, HVAL, WVAL);
            region = newRegion; // Update region to horizontal from rotated video orientation.
        }

        // This function maps back from a rotated video image to a horizontal video image (for subsequent Flip and/or Mirror correction).
        // It does the actual mapping back from rotation 90 degrees H<->V coordinate swap - so if any flipping (H<->V) had been performed before this function is called
        // then later artifical flipping (within this service) would switch from H->H or V->V etc.
        //
        public void mapRotatedRoiRegionToHorizontalRegion(ref Rectangle region, RoiProperty currentRoi)
        {
            // Same mapping as above, but sized by the current ROI instead of the full sensor.
            int vsize = currentRoi.vsize;
            int XVAL = region.Y;
            int YVAL = vsize - region.X - region.Width + 1;
            int HVAL = region.Height;
            int WVAL = region.Width;
            Rectangle newRegion = new Rectangle(XVAL, YVAL, HVAL, WVAL);
            region = newRegion; // Update region to horizontal from rotated video orientation.
        }

        // Service returns if the video mode frame rate is settable at all
        // This function may need to be overidden by a camera vendor specific implementation if the vendor camera and associated API allows or disallows FPS settings in concert with camera analoge or human eye control (exposure/shutter).
        // The target use-case for this (basic implementation) is for file-based (non-vnedor camera) video capture sources (ie. this behavior shall not change for any FPS rate settable camera vendors; only for file sources).
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool isCameraSystemSupportsFrameRateControl()
        {
            return true;
        }

        // Optionally returns a non-null tone generator funtion interface which implements file based frame rate control for non-camera -ie. vide file - streaming :
        // This method should only be overridden by non-vendor camera  modules - eg. "FileCameraControl".
        public virtual FpsSignal getFpsSignalGenerator()
        {
            return null; // Default
        }

        // Use, eg. when incrementing exposure/shutter.
        public int incrementGainToNextValidValue(int tgtGain, int maxGainLimit)
        {
            // The target is capped at the limit, so the loop never requests a gain above it except
            // on the discretized path below.
            tgtGain = Math.Min(tgtGain, maxGainLimit);
            int iCurGain = this.getGain();
            if (iCurGain == CAMERA_INVALID_GAIN) return iCurGain;
            int iFinalGain;
            bool bGainDiscretized = false;
            iFinalGain = iCurGain;
            // Every step is written and read back. A setGain failure returns CAMERA_INVALID_GAIN,
            // and an unreadable gain returns the sentinel as well.
            while (iCurGain < tgtGain)
            {
                if (iCurGain >= maxGainLimit) break; // Limit exceeded reached.
                // The next request counts on from the last requested value, not from the
                // read-back, so a camera that rounds to coarser steps still moves forward.
                // Example: current 10, target 13, limit 12 requests 11 and then 12, and returns
                // 12.
                iFinalGain += 1;
                // On SYSTEM_HIK an overshoot is clamped to the limit and the loop ends after that
                // one write.
                if ((getSystem().Equals(SYSTEM_HIK)) && (iFinalGain > maxGainLimit))
                {
                    bGainDiscretized = true;
                    iFinalGain = maxGainLimit;
                }
                if (!this.setGain(iFinalGain)) return CAMERA_INVALID_GAIN;
                iCurGain = this.getGain();
                if (iCurGain == CAMERA_INVALID_GAIN) return iCurGain;
                if (bGainDiscretized) break;
            }
            return iCurGain;
        }

        // Use, eg. when reducing exposure/shutter.
        public int decrementGainToNextValidValue(int tgtGain, int minGainLimit)
        {
            // Mirror image of incrementGainToNextValidValue: the target is raised to the lower
            // limit and the gain is stepped down by 1 per write.
            tgtGain = Math.Max(tgtGain, minGainLimit);
            int iCurGain = this.getGain();
            if (iCurGain == CAMERA_INVALID_GAIN) return iCurGain;
            int iFinalGain;
            bool bGainDiscretized = false;
            iFinalGain = iCurGain;
            while (iCurGain > tgtGain)
            {
                if (iCurGain <= minGainLimit) break; // Limit exceeded reached.
                iFinalGain -= 1;
                if ((getSystem().Equals(SYSTEM_HIK)) && (iFinalGain < minGainLimit))
                {
                    bGainDiscretized = true;
                    iFinalGain = minGainLimit;
                }
                if (!this.setGain(iFinalGain)) return CAMERA_INVALID_GAIN;
                iCurGain = this.getGain();
                if (iCurGain == CAMERA_INVALID_GAIN) return iCurGain;
                if (bGainDiscretized) break;
            }
            return iCurGain;
        }

        // Return the camear LUT bitsPerPixel : Basic default returns 12.
        public virtual int getLookUpTableBitDepth()
        {
            // Derived controls override this when their table has another depth. SetCameraSettings
            // loads the LUT settings with this depth.
            return 12;
        }

        // This service returns the 'default' Io Auxilliary sync source line name which is expected to be compatible with the digital-out/sync-out signal.
        // This default implementation returns an empty string. This method would be typically overidden in concrete camera vendor source code, where the source line name
        // (typically "Line1") is settable in the IoLineSettings collection of Io-lines/sources along with other source parameters (ie. independent of inversion state, duration, delay).
        // NOTE : It would typically be expected that the default sync source line would be include the "normal' (non-inverted) logic state of the camera Io source.
        public virtual String getIoAuxSyncSourceDefaultLineName()
        {
            return String.Empty;
        }

        // This service returns the camera auxiliary sync-out line source as configured in the config file.
        // This method would be typically overidden in concrete camera vendor source code.
        public virtual String getConfigFilesAuxSyncOutLineSource()
        {
            return _configFileAuxSyncOutLineSource;
        }

        // This service queries whether a quick "cached parameter only" reconnect to a specific (same) camera is supported.
        // Normally, in this case, a full reconnect is required. This is just a quick connect/reconnect that saves a lng camera intialization and param access by
        // caching all prior camera parameters(which must be intact on network) and only opening the chosen camera.
        // Override if this behavior is supported.
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool isQuickReconnectSupported()
        {
            return false;
        }

        // This service closes any currently open camera resource/feapture capture device and releases all system resource hooks.
        // This is used during quick reconnect to a same camera different frame-rate etc.
        // The reason we dont just use "IsCameraOpen(_camIndex)" directly in the uIa layer is that camera-specfic cache-ed parameters are optionally invalidated
        // in the camera-specific implamentation which is derived from this base, and the cached settings are needed for the quick-reconnect feature (for some cameras since the camera settings
        // may not be "retentive" or may be resultangt on the host system state @ previous reboot).
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool quickReconnectCloseCamera()
        {
            // By default - nothing is done.
            return true;
        }

        // This service opens the specfic camera (same previously open camera) stored in the host inherited classes.
        // This is used during quick reconnect to a same camera different frame-rate etc - but the "uIa" layer has not e.g. done a full camera scan.
        // The reason we dont just use "IsCameraOpen(_camIndex)" directly in the uIa layer is that camera-specfic cache-ed parameters are optionally invalidated
        // in the camera-specific implamentation which is derived from this base, and the cached settings are needed for the quick-reconnect feature (for some cameras since the camera settings
        // may not be "retentive" or may be resultangt on the host system state @ previous reboot).
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool quickReconnectOpenCamera()
        {
            // By default - nothing is done.
            return true;
        }

        // This service sets the state of a systemand struct/class specific camera state caching variable "_isCameraAlive".
        // It is implamentable by derived classes and remains empty (doing nothing) by default.
        public virtual void quickReconnectDebugSetCameraAliveState([MarshalAs(UnmanagedType.U1)] bool bCameraIsAlive)
        {
            // Do nothing in the base class/implementation.
        }

        // Return analysis markers.
        public AnalysisMarkers getAnalysisMarkers()
        {
            return _analysisMarkers;
        }

        // Composes and returns a copy of the parameters used in the previous operation of opening the captured camera.
        //
        public CameraOpenParams getLastCameraOpenParams(CameraScanHint scanPolicy)
        {
            // Returns a copy, so the caller may change the scan policy without altering the stored
            // parameters.
            CameraOpenParams scanParams = new CameraOpenParams(_cameraOpenParams);
            scanParams._cameraScanPolicy = scanPolicy;
            return scanParams;
        }

        // Composes and returns a copy of the parameters used in the previous operation of opening the captured camera.
        //
        public CameraOpenParams getLastCameraOpenParams()
        {
            return new CameraOpenParams(_cameraOpenParams);
        }

        // This function includes host side flip/mirror of the input image data (where this is not natively supported/available).
        // It assumes that there is no horizontal or vertical padding on the image (ie. no "transfer offset" between rows).
        public unsafe void renderFlipAndMirrorGray(int bitsPerPixel, void *pBuffer, int xRes, int yRes, [MarshalAs(UnmanagedType.U1)] bool bFlip, [MarshalAs(UnmanagedType.U1)] bool bMirror)
        {
            // Works in place. Any depth other than 8 is treated as one UInt16 per pixel, for
            // example 10, 12 or 16 bits.
            if (bitsPerPixel == 8)
            {
                if (bFlip)
                {
                    if (bMirror)
                    {
                        Effects.flipMirrorUint8((Byte*)pBuffer, xRes, yRes);
                    }
                    else Effects.flipUint8((Byte*)pBuffer, xRes, yRes);
                }
                else if (bMirror) Effects.mirrorUint8((Byte*)pBuffer, xRes, yRes);
            }
            else
            {
                if (bFlip)
                {
                    if (bMirror)
                    {
                        Effects.flipMirrorUint16((UInt16*)pBuffer, xRes, yRes);
                    }
                    else Effects.flipUint16((UInt16*)pBuffer, xRes, yRes);
                }
                else if (bMirror) Effects.mirrorUint16((UInt16*)pBuffer, xRes, yRes);
            }
        }

        // Expects locking to be performed outthis this function externally.
        public DispBufImg getBitmap(System.Drawing.Imaging.PixelFormat pxlFormat, int xRes, int yRes)
        {
            // Returns null when no host image update is set, or when the host has no free buffer.
            if (_imageUpdate != null)
            {
                // swap and return the next bitmap for display update 
                DispBufImg bufImgNext = _imageUpdateGetBitmap(false);
                if (bufImgNext != null)
                {
                    // Immediatly clear the next buffer's previous bitmap so that no bitmap from another source is carried over.
                    bufImgNext.PrevBmp = null;

                    // Needed - to prevent possible cross-thread access to buffers through (subsequent) markers - since markers can be changed externally.
                    bufImgNext.invalidateAnalysisMarkers();

                    Bitmap bmpNextTarg = bufImgNext.Bmp;

                    // Allocate a new bitmap if the current one does not match the requested size and format.
                    bufImgNext.Bmp = PixelFormatConverter.getOrReAllocateBmp(bmpNextTarg, pxlFormat, xRes, yRes);
                }
                return bufImgNext;
            }
            return null; // Callback to image update not fprovided.
        }

        // Template to log to the app log window or log file.
        public void logToLogWin(String msg)
        {
            LogWindow logWin = null;

            if (logWin != null && msg != null)
            {
                logWin.logMsg(msg);
            }
        }

        // Return a boolean value : True if the bitmap input parameter requires re-allocation for the listed parameters and false if not (OK to re-use).
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool NeedToReallocBitmap(Bitmap bitmap, int w, int h, System.Drawing.Imaging.PixelFormat format)
        {
            if (bitmap == null) return true;
            if (bitmap.Width != w) return true;
            if (bitmap.Height != h) return true;
            return bitmap.PixelFormat != format;
        }

        // This function performs demosaicing and conversion to BGRA32 format prior to calling UI redraw/update function.
        protected void processCapturedImage(ImageProcParams imgDesc)
        {
            processCapturedImage(imgDesc, null);
        }

        // This function performs flip/mirror, gamma, RAM recording and display conversion prior to calling UI redraw/update function.
        protected unsafe void processCapturedImage(ImageProcParams imgDesc, GammaLut gammaLut)
        {
            // Every frame is counted, including those dropped below for not being 8 to 16 bit
            // grayscale. Such frames get no display update.
            _fpsCounter.incrementFrameCounter();

            // Cache parameters for clarity
            DateTime timeStamp = imgDesc._timeStamp;
            void *pImg = imgDesc._pImg;
            int width = imgDesc._width;
            int height = imgDesc._height;
            int bpp = imgDesc._bpp;
            bool bGrayscale = imgDesc._bGrayscale;
            bool bApplyGamma = false;
            // Gamma is only applied when a LUT is given and it reports a correction.
            if (gammaLut != null) bApplyGamma = gammaLut.isGammaCorrected();
            bool bFlip = imgDesc._bFlip; bool bMirror = imgDesc._bMirror;
            // Only grayscale data from 8 to 16 bits per pixel is processed. Other frames return
            // without recording or display.
            if ((bpp >= 8) && (bpp <= 16) && (bGrayscale)) // Assure 8 <= bpp <= 16 - can this be genralized to higher bit depths?
            {
                // Only 8-16 bpp can be encoded grayscale per our interface.
                // Input/Providing Native source data : Test flip/mirror state and flip or mirror 8-16 bit data bitmap as required.
                if (bFlip || bMirror)
                {
                    renderFlipAndMirrorGray(bpp, pImg, width, height, bFlip, bMirror);
                }

                // Handle image saving - VIDEO CAPTURE ("TO RAM ONLY") - scope the locks tightly!
                bool bAnalysisActive = _analysis.isAnalysisActive();
                // Frames are stored to RAM only while analysis is inactive. The gamma applied
                // there changes pImg itself, which is why the flag is cleared so the display path
                // does not apply it twice.
                if (_videoRecorder != null)
                {
                    if (_videoRecorder.isRecordingToRam())
                    {
                        // Store raw image to Storage container (only when analysis is not active).
                        if (bAnalysisActive == false)
                        {
                            // The recorder object is locked only for the store, to keep the
                            // capture thread from being held up.
                            Monitor.Enter(_videoRecorder);
                            try
                            {
                                if (bpp == 8)
                                {
                                    Byte* pu8 = (Byte*)pImg;
                                    if (bApplyGamma)
                                    {
                                        gammaLut.applyUint8((Byte*)pImg, width, height);
                                        bApplyGamma = false; // state is baked into the image!!1
                                    }
                                    _videoRecorder.storeRamGray8(timeStamp, (Byte*)pImg, width, height);
                                }
                                else // bpp > 8
                                {
                                    UInt16* pu16 = (UInt16*)pImg;
                                    if (bApplyGamma)
                                    {
                                        gammaLut.applyUint16((UInt16*)pImg, width, height, bpp);
                                        bApplyGamma = false; // state is baked into the image!!1
                                    }
                                    _videoRecorder.storeRamGray16(timeStamp, (UInt16*)pImg, width, height, bpp, false);
                                }
                            }
                            finally
                            {
                                Monitor.Exit(_videoRecorder);
                            }
                        }
                    }
                }

                // Execute the official method to update the video plot
                if (bAnalysisActive)
                {
                    // Regardless of flip or mirror state a local buffer is required for the image since the original pImg
                    // cannot be modified with the analysis markers (in preparation for use with an external camera).
                    DispBufImg buf = null;
                    // The analysis manager chooses the display pixel format for this depth.
                    PixelFormat renderPxlFormat = _analysis.getOutputPixelFormat(bpp, bGrayscale);
                    try
                    {
                        buf = getBitmap(renderPxlFormat, width, height);
                        if (buf != null)
                        {
                            AnalysisMarkers markers = _analysisMarkers;
                            buf.BitsPerChannel = bpp;
                            Bitmap modBitmap = null;
                            if (bpp == 8)
                            {
                                Byte* pu8 = (Byte*)pImg;
                                if (bApplyGamma)
                                {
                                    gammaLut.applyUint8((Byte*)pImg, width, height);
                                    bApplyGamma = false; // state is baked into the image!!1
                                }
                                modBitmap = _analysis.processGrayUint8((Byte*)pImg, buf.Bmp, timeStamp, markers);
                            }
                            else // bpp > 8
                            {
                                UInt16* pu16 = (UInt16*)pImg;
                                if (bApplyGamma)
                                {
                                    gammaLut.applyUint16((UInt16*)pImg, width, height, bpp);
                                    bApplyGamma = false; // state is baked into the image!!1
                                }
                                modBitmap = _analysis.processGrayUint16((UInt16*)pImg, buf.Bmp, timeStamp, markers);
                            }

                            // Always ensure that the current output Bitmap "alive" and the former frame storage is correctly synched
                            if (modBitmap != null)
                            {
                                // Updated bitmap data has been obtained and is available
                                buf.Bmp = modBitmap;
                                buf.PrevBmp = null; // We do not have a valid last frame to use for differencing between buffer/thread dual updates
                            }
                            else
                            {
                                // New bitmap buffer not created - so set prev frame to the same bitmap which also required marker renders.
                                if (buf.Bmp != null) buf.PrevBmp = buf.Bmp; else buf.PrevBmp = null;

                                buf.Bmp = modBitmap; // This will be NULL.
                            }
                            if (markers != null) buf.setAnalysisMarkers(markers);
                        }
                    }
                    finally
                    {
                        // The host is always called, even with a null buffer after a failure or
                        // when no bitmap was available.
                        _imageUpdate(buf, timeStamp, bGrayscale, VideoSource.kCamera);
                    }
                }
                else
                {
                    // No analysis active, use native render mode (y = x) : The frame rendered to display is the captured pImg directly.
                    DispBufImg buf = null;
                    try
                    {
                        System.Drawing.Imaging.PixelFormat renderPxlFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
                        // 8-bit frames are shown as 32bpp RGB, and deeper frames as 64bpp ARGB so
                        // the extra bits are kept.
                        renderPxlFormat = ((bpp <= 8) ? PixelFormat.Format32bppRgb : PixelFormat.Format64bppArgb);
                        buf = getBitmap(renderPxlFormat, width, height);
                        if (buf != null)
                        {
                            buf.BitsPerChannel = bpp;
                            if (bpp == 8)
                            {
                                Byte* pu8 = (Byte*)pImg;
                                if (bApplyGamma)
                                {
                                    PixelFormatConverter.uint8ToRgb32((Byte*)pImg, buf.Bmp, gammaLut);
                                }
                                else
                                {
                                    PixelFormatConverter.uint8ToRgb32((Byte*)pImg, buf.Bmp);
                                }
                            }
                            else // bpp > 8
                            {
                                UInt16* pu16 = (UInt16*)pImg;
                                if (bApplyGamma)
                                {
                                    PixelFormatConverter.uint16ToRgb64((UInt16*)pImg, buf.Bmp, bpp, gammaLut);
                                }
                                else
                                {
                                    PixelFormatConverter.uint16ToRgb64((UInt16*)pImg, buf.Bmp);
                                }
                            }
                        }
                    }
                    finally
                    {
                        _imageUpdate(buf, timeStamp, bGrayscale, VideoSource.kCamera);
                    }
                }
            } // End if grayscale 8-16 bpp bit depth mode
        }

        /// <summary>
        /// Example: gamma 2.2 gives about 0.4545. A negative gamma such as CAMERA_INVALID_GAMMA
        /// gives 1.0. Gamma 0.0 passes the test and gives positive infinity.
        /// </summary>
        protected double getOnePerGamma(double gamma)
        {
            return ((gamma >= 0.0) ? 1.0 / gamma : 1.0);
        }

        // Call @ camera opne complete start logging session time in all cases
        protected void loggingStartCountingCameraUpTime(String cameraId)
        {
            // Dont attempt to update up time metrics if logging is not enabled or a camera is not selected.
            if ((_diagnosticsLog != null) && !String.IsNullOrWhiteSpace(cameraId))
            {
                // Skipped when there is no diagnostics log or no camera id. A failure while
                // starting aborts the counting so the entry does not stay in the counting state.
                CameraUpTimeLogFileItem counter = null;
                try
                {
                    // Start the camera's prior-accumulated up-time counter.
                    counter = _diagnosticsLog.getCameraUpTimeEntry(cameraId);
                    DateTime time = counter.startCountingUpTime();
                }
                catch (Exception)
                {
                    counter.abortUpTimeCounting();
                }
            }
        }
        // Call @ camera close : updates the logging session time
        protected void loggingStopCountingCameraUpTime(String cameraId)
        {
            // Dont attempt to update up time metrics if logging is not enabled or a camera is not selected.
            if ((_diagnosticsLog != null) && !String.IsNullOrWhiteSpace(cameraId))
            {
                try
                {
                    // Only a running counter is stopped, accumulated and saved, so a second stop
                    // call is harmless. Any error drops this session's time.
                    CameraUpTimeLogFileItem counter = _diagnosticsLog.getCameraUpTimeEntry(cameraId);
                    // If counting is in progress then stop the camera's up-time counter, otherwise leave as-is.
                    if (counter.isCountingUpTime())
                    {
                        // Stop the camera's up-time counter and update the log.
                        TimeSpan timeCounted = counter.stopCountingUpTime();
                        TimeSpan newMetric = counter.accumulateUpTime(timeCounted);
                        _diagnosticsLog.updateCameraUpTimeEntry(counter);

                        // Commit the updated metrics to log file storage.
                        _diagnosticsLog.saveLog();
                    }
                }
                catch (Exception)
                {
                    // Just discard the up-time metrics on any abort or error.
                }
            }
        }

        // Return the first value of the array, or the default if the array is null or empty.
        protected T getFirstValueOfArray<T>(T[] theArray, T theDefault)
        {
            if ((theArray != null) && (theArray.Length > 0))
            {
                return theArray[0];
            }
            return theDefault;
        }

        // Return the last value of the array, or the default if the array is null or empty.
        protected T getLastValueOfArray<T>(T[] theArray, T theDefault)
        {
            if (theArray != null)
            {
                int nElements = theArray.Length;
                if (nElements > 0)
                {
                    return theArray[nElements - 1];
                }
            }
            return theDefault;
        }

        // For returning the zero-indexed mode id "Int" of, eg. modes / formats.
        //
        protected int findIndexOfIntModeInArray(int modeId, int[] modes)
        {
            if (modes != null)
            {
                int nModes = modes.Length;
                for (int idxMode = 0; idxMode < nModes; idxMode++)
                {
                    // Returns the first match, or -1 for a null list or an id that is not in it.
                    if (modeId == modes[idxMode]) return idxMode;
                }
            }
            return -1;
        }

        // Returns string mode from zero-indexed Int mode given mode array.
        //
        protected String getModeNameByIndex(int idxMode, String[] modeNames)
        {
            if ((modeNames != null) && (idxMode >= 0) && (idxMode < modeNames.Length))
            {
                return modeNames[idxMode];
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks up the id's position in modes and returns the name at that position. Example:
        /// modes [5, 7], names ["A", "B"], id 7 gives "B". An unknown id, or a names list too
        /// short, gives an empty string.
        /// </summary>
        protected String getEffectiveModeName(int modeId, int[] modes, String[] modeNames)
        {
            int idxMode = -1;
            String sMode;
            if (modes != null)
            {
                int nModes = modes.Length;
                for (int idx = 0; idx < nModes; idx++)
                {
                    if (modeId == modes[idx])
                    {
                        idxMode = idx;
                        break;
                    }
                }
            }
            if ((modeNames != null) && (idxMode >= 0) && (idxMode < modeNames.Length))
            {
                sMode = modeNames[idxMode];
            }
            else sMode = string.Empty;
            return sMode;
        }

        private void setBaumerIoLineSettingsOrDefaults(AbstractCameraControll pCamera, CameraSettings settings, IoLinesView ioLinesViewMode, MessageBundle messages)
        {
            // Reset first, so a control of another type ends with an empty sync source.
            _configFileAuxSyncOutLineSource = string.Empty;
            BaumerCameraControl camControl = pCamera as BaumerCameraControl;
            if (camControl != null)
            {
                // Get the digital (Io) lines settings - if not set.
                if (settings._ioLineSettings.Count == 0) // Launch hysteresis only : Once populated, this list is never again extended or modified.
                {
                    settings._ioLineSettings = camControl.getIoLineSettings();
                }

                // Cache camera timer settings for easier access
                camControl.cacheIoOutputDelayTimerEffectiveSettings(settings._timerSettings);

            // #01 : Get the name of the sync output source line (if available).
                if ((settings._ioDefaultAuxSyncOutLineSettings == null) || settings._ioDefaultAuxSyncOutLineSettings.isUndefined())
                {
                    string sLineName = camControl.getIoAuxSyncSourceDefaultLineName();
                    IoLineSettings line = settings.findIoLineSettingsByName(sLineName);
                    // A clone is stored, so later edits of the line list do not change the default
                    // sync line.
                    if (line != null) settings._ioDefaultAuxSyncOutLineSettings = line.createClone();
                }
                IoLineSettings outLine = settings._ioDefaultAuxSyncOutLineSettings;
                if (outLine != null)
                {
                    _configFileAuxSyncOutLineSource = outLine.getLineSource();
                    // The cached preferred settings apply to the default sync line only.
                    camControl.cacheAuxSyncOutLinePreferredSettings(settings._ioDefaultAuxSyncOutLineSettings); // Sets "Line1" parameters only
                }

            // #02 : Begin processing line settings and timer assignment/validation (advanced/detailed mode).
                if (ioLinesViewMode == IoLinesView.Basic)
                {
                    // Disable all Io signals and valid timer (if not already turned off) in basic mode (only sync out is valid).
                    camControl.setIoOutputDelayTimerToOff(settings.getNameOfCameraTimerOrEmpty());

                    // Restore default/clear settings to all Io lines (both except the sync output).
                    IoLineSettings defNonLine1 = camControl.getIoUnusedLineDefaultSettings("Line1", settings._ioLineSettings);
                    // In basic mode every line except the sync line goes back to its default.
                    settings.setIoLineSettings(defNonLine1);

                    // but Do enable or disable laser line regardless of mode (this used to enable any compatible laser device in all camera settings modes)
                    camControl.enableLaserOutputIoLine(settings._laserIoOutputLineEnabled, settings._ioLineSettings);

                    // Enable or disable UserOutputBit1 depending on whether the FPS signal generator is enabled.
                    if (settings._fpsSignalSettings.isEnabled())
                    {
                        camControl.enableUserOutputBitIoLine(true, settings._ioLineSettings);
                    }
                    else if (camControl.isUserOutputBitIoLineEnable(settings._ioLineSettings))
                    {
                        // Clear UserOutputBit1 only if it had been enabled in a prior setting.
                        camControl.enableUserOutputBitIoLine(false, settings._ioLineSettings);
                    }
                }
                else if (camControl.isUserOutputBitIoLineEnable(settings._ioLineSettings))
                {
                    // Disable the UserOutputBit1 Trigger generator outside basic mode.
                    camControl.enableUserOutputBitIoLine(false, settings._ioLineSettings);
                }
                else if (ioLinesViewMode != IoLinesView.Detailed)
                {
                    // With the user output bit already off, only basic and detailed mode go on to
                    // apply the line settings.
                    return;
                }

                // Assign delay between camera and Io line signaling - if real-time value entry is "invalid" then substitute by the last ("cached") delay entry (ms).
                // Restore the last-cached valid delay if the current delay value entered is null or can not be parsed to numeric/fp.
                camControl.prepareAndValidateIoOutLineDelaySettings(ioLinesViewMode, settings._ioLineSettings);
                // A failure to apply the lines is reported as a localized exception.
                if (!camControl.setIoLineSettings(settings._ioLineSettings, ioLinesViewMode))
                {
                    throw new Exception(messages.getLocalizedString("CameraErrorIoLinesFail"));
                }
            }
        }

        /// <summary>
        /// Reads the ROI, binning and (optionally) mode back from the camera into the settings.
        /// Returns false with the settings unchanged when the ROI, the binning of the vendor
        /// control or a positive mode cannot be read.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool updateCameraSettingsAfterAutoBinning(AbstractCameraControll pCamera, [MarshalAs(UnmanagedType.U1)] bool bUpdateVideoMode, CameraSettings settings)
        {
            if (settings == null) return false;
            int mode;
            string sBinning;
            BaumerCameraControl camControl = pCamera as BaumerCameraControl;
            RoiProperty roiCurr = pCamera.getCurrentArea();
            if (roiCurr == null) return false;

            // Get new binning mode (some cameras support unspecified modes, so this isnt auto-set in the ui by entered/desired values)
            sBinning = string.Empty;
            // A control of another type leaves the binning string empty, and the settings then
            // store that empty string.
            if (camControl != null)
            {
                sBinning = camControl.getPixelBinningMode(); // Returns string; empty string if operation fails.
                if (String.IsNullOrWhiteSpace(sBinning)) return false;
            }

            // Get corrected video mode
            if (bUpdateVideoMode)
            {
                mode = pCamera.getMode();
                if (mode <= 0) return false; // Video mode unavaialbale or could not be queried
                settings._mode = mode;
                settings._modeBeforeROI = mode;
            }

            // Update settings (after successful ROI update)
            settings.updateRoiSettings(roiCurr);
            settings._binning = sBinning; // Success - Update string value
            return true;
        }

        // Apply the camera settings to the open camera in the order the camera needs them: pixel format, binning (it changes the
        // image size), mode and the ROI in it, flip and mirror, shutter, gain and gamma, look-up table, trigger and its delay,
        // (Baumer) GPIO and FPS signal, frame rate (limited by the former), output line, auxiliary sync output and IO lines.
        // Returns the settings updated with the values the camera took; throws a localized exception when a setting fails.
        public unsafe CameraSettings SetCameraSettings(CameraSettings settings, IoLinesView ioLinesViewMode, LookupTableProgress progress, MessageBundle messages)
        {
            // settings must not be null. Failures before the IO lines throw, and every later
            // setting skips silently when the camera lacks the feature.
            BaumerCameraControl camControl = this as BaumerCameraControl;

            int[] formats = this.getFormatListInt();
            // A format the camera does not offer is not requested. The camera keeps its current
            // format, and the settings take that format below.
            if ((findIndexOfIntModeInArray(settings._format, formats) >= 0) && !this.setFormat(settings._format))
            {
                throw Module1.CreateLocalizedException(messages, "CameraErrorFormatFails");
            }
            settings._format = this.getFormat();
            // The bit depth and name follow the format the camera reports, not the one asked for.
            settings._bitDepth = this.getBitsPerPixelByFormat(settings._format);
            settings._pixelFormatName = getEffectiveModeName(settings._format, formats, this.getFormatListString());

            // Binning is applied before the mode, because it changes the image size that the modes
            // and ROI refer to.
            if ((camControl != null) && !String.IsNullOrWhiteSpace(settings._binning))
            {
                BinningExposureStartDelayControl delayControl;
                if (!this.setPixelBinningMode(settings._binning, settings.getExposureStartDelayControlValues(&delayControl)))
                {
                    throw Module1.CreateLocalizedException(messages, "CameraErrorBinningFails");
                }
            }

            // _modeBeforeROI is requested, not _mode, because _mode is overwritten from the camera
            // below.
            if ((findIndexOfIntModeInArray(settings._modeBeforeROI, this.getModeListInt()) >= 0) && !this.setMode(settings._modeBeforeROI))
            {
                throw Module1.CreateLocalizedException(messages, "CameraErrorModeFails");
            }
            RoiProperty roi = this.isRoiSupported() ? this.getRoiMaxArea() : null;
            // Only a ROI of positive width and height is sent. Otherwise the camera keeps the area
            // the mode selected.
            if ((roi != null) && (settings._roiX1 > settings._roiX0) && (settings._roiY1 > settings._roiY0))
            {
                // A ROI of the settings file is moved onto the camera's ROI grid.
                int xMax = roi.hsize;
                int yMax = roi.vsize;
                Rectangle region = Rectangle.FromLTRB(settings._roiX0, settings._roiY0, settings._roiX1, settings._roiY1);
                roi.updateImageRegion(ref region);
                if (!this.setCurrentArea(roi.roundValuesToGranularityLimits(xMax, yMax)))
                {
                    throw Module1.CreateLocalizedException(messages, "CameraErrorRoiFails");
                }
            }
            // The result is not checked. When a read fails, the settings keep their stored mode,
            // ROI and binning.
            updateCameraSettingsAfterAutoBinning(this, true, settings);
            settings._videoModeName = getEffectiveModeName(settings._mode, this.getModeListInt(), this.getModeListString());

            this.setFlip(settings._flip != 0);
            this.setMirror(settings._mirror != 0);

            if (this.isShutterSupported())
            {
                int shutterMin, shutterMax;
                // The stored shutter time is clamped into the camera's range before being set.
                // Failing to read the range or to set it throws.
                if (!this.getShutterRange(&shutterMin, &shutterMax) || !this.setShutter(clampInt((int)settings._shutterTime, shutterMin, shutterMax)))
                {
                    throw Module1.CreateLocalizedException(messages, "CameraErrorShutterFails");
                }
                settings._shutterTime = this.getShutter();
            }

            int gainMin, gainMax;
            if (this.isGainSupported())
            {
                // A stored CAMERA_INVALID_GAIN keeps the camera's gain. The gain is still read
                // back into the settings.
                if ((settings._gain != CAMERA_INVALID_GAIN) && this.getGainRange(&gainMin, &gainMax))
                {
                    this.setGain(clampInt((int)settings._gain, gainMin, gainMax));
                }
                settings._gain = this.getGain();
            }
            // Gamma is left alone while a look-up table is in use.
            if (this.isGammaSupported() && !settings._lookUpTableEnabled)
            {
                if (settings._gamma != CAMERA_INVALID_GAMMA)
                {
                    this.setGamma((float)settings._gamma);
                }
                settings._gamma = this.getGamma();
            }

            if (this.isLookUpTableSupported())
            {
                // the camera's table has its own bit depth (as the image adjustment uploads it)
                LUTSettings lutSettings = settings._lookUpTableEnabled ? Configuration.getMainConfiguration().loadLUTSettings(this.getLookUpTableBitDepth(), string.Empty) : null;
                // A disabled table loads no settings, and the table is then switched off below.
                if ((lutSettings != null) && !this.setLookUpTable(Module1.BuildLookupTable(lutSettings), progress))
                {
                    throw Module1.CreateLocalizedException(messages, "CameraErrorLookUpTableFails");
                }
                this.setLookUpTableEnabled(lutSettings != null);
            }

            if (this.isTriggerSupported())
            {
                // The trigger result is not checked. The delay is clamped into the camera's range
                // and read back.
                this.setTrigger(settings._triggerOn != 0, settings._triggerMode, settings._triggerPolarity != 0);
                double delayMin, delayMax, delayInc;
                if (this.isTriggerDelaySupported() && this.getTriggerDelayRange(&delayMin, &delayMax, &delayInc))
                {
                    this.setTriggerDelay(clampDouble(settings._triggerDelayUs, delayMin, delayMax));
                    settings._triggerDelayUs = this.getTriggerDelay();
                }
            }

            if (camControl != null)
            {
                camControl.setGpioOneIsOutput(settings._gpioLineOneIsOutput);
                camControl.setFpsSignalGeneratorSettings(settings._fpsSignalSettings); // the frame rate below updates the signal
            }

            // A non-positive target rate keeps the camera's rate. The rate is set after the
            // trigger, binning and FPS signal, because those narrow the limits.
            if (this.isTargetFrameRateControllable() && (settings._targetFps > CAMERA_INVALID_FPS))
            {
                // Unreadable limits make the request 0.0 (CAMERA_INVALID_FPS).
                if (!this.setTargetFrameRate(this.clipTargetFrameRateToMinMaxLimits(settings._targetFps)))
                {
                    throw Module1.CreateLocalizedException(messages, "CameraErrorFrameRateFails");
                }
                settings._targetFps = this.getTargetFrameRate();
            }

            // An empty source leaves the output line as it is.
            if (this.isOutputLineControllable() && !String.IsNullOrWhiteSpace(settings._outTriggerSource))
            {
                this.setOutputLineSource(settings._outTriggerSource);
                if (this.isOutputLineInvertable())
                {
                    this.setOutputLineInvertStatus(settings._outTriggerLineInverted);
                }
            }
            // This call can throw a localized exception when the camera rejects the IO lines.
            setBaumerIoLineSettingsOrDefaults(this, settings, ioLinesViewMode, messages);
            if (this.isIoAuxSyncOutSupported() && !String.IsNullOrWhiteSpace(settings._auxSyncOutLineSource))
            {
                this.setIoAuxSelectedSyncSource(settings._auxSyncOutLineSource); // after the IO lines' defaults: the saved sync output stays in force
            }
            return settings;
        }

        // Clip the frame rate to the camera's current limits; CAMERA_INVALID_FPS if the limits cannot be read.
        public unsafe double clipTargetFrameRateToMinMaxLimits(double fps)
        {
            double fpsMin, fpsMax, fpsInc;
            if (!this.getTargetFrameRateLimits(&fpsMin, &fpsMax, &fpsInc))
            {
                // Example: limits 1 to 60 turn 75 into 60.
                return CAMERA_INVALID_FPS;
            }
            return clampDouble(fps, fpsMin, fpsMax);
        }

        // Complete the camera model's default settings (global initial values, see CameraSettings) with the open camera's own
        // values where the defaults have none: timer settings, format, mode, full ROI and binning.
        public void getAndPrepareGlobalDefaultCameraSettings(AppConfig config, CameraSettings settings)
        {
            getAndStoreEffectiveCameraTimerSettings(config, settings);
            int[] formats = this.getFormatListInt();
            // A format or mode the camera does not offer is replaced by its first offered value.
            // An empty list keeps the stored value.
            if (findIndexOfIntModeInArray(settings._format, formats) < 0)
            {
                settings._format = getFirstValueOfArray(formats, settings._format);
            }
            int[] modes = this.getModeListInt();
            if (findIndexOfIntModeInArray(settings._modeBeforeROI, modes) < 0)
            {
                // _mode follows _modeBeforeROI, so both start from the same offered mode.
                settings._modeBeforeROI = getFirstValueOfArray(modes, settings._modeBeforeROI);
                settings._mode = settings._modeBeforeROI;
            }
            RoiProperty maxRoi = this.isRoiSupported() ? this.getRoiMaxArea() : null;
            // An empty or inverted ROI is replaced by the full sensor area.
            if ((maxRoi != null) && ((settings._roiX1 <= settings._roiX0) || (settings._roiY1 <= settings._roiY0)))
            {
                settings.updateRoiSettings(maxRoi);
            }
            if (String.IsNullOrWhiteSpace(settings._binning))
            {
                // An empty binning string takes the camera's first binning mode, or stays empty
                // when the camera lists none.
                settings._binning = getFirstValueOfArray(this.getPixelBinningModes(), string.Empty);
            }
        }

        // The capture rate limits of the camera model: a desired frame rate above the highest rate without binning switches the
        // 2x2 binning on, after asking the user (until the user says No, or always when the advisory says so); binning switched on
        // here is switched off again when the rate no longer needs it. The frame rate is then set and the settings updated.
        // Returns OK when the settings changed, the user's No or Cancel, or None when nothing is to be done.
        public unsafe DialogResult doApplyBinningCaptureRateLimits(AbstractCameraControll pCamera, CameraSettings settings, BinningAdvisoryControl advisory)
        {
            // Only the vendor control and non-null settings are handled. Everything else returns
            // None without a change.
            BaumerCameraControl camControl = pCamera as BaumerCameraControl;
            if ((camControl == null) || (settings == null))
            {
                return DialogResult.None;
            }
            CaptureRateLimitState state = CaptureRateLimitState.getRateLimitStateByCamera(pCamera.getCameraUniqueName());
            double noBinningMaxFps = CaptureRateLimits.getCaptureRateLimitsByCameraModel(camControl.getCachedCameraModel()).getMaxCaptureFpsLimits().getNoBinningMaxFps();
            double desiredFps = advisory.getDesiredTargetFps();
            bool bTwoByTwo = BaumerCameraControl.isTwoByTwoBinning(pCamera.getPixelBinningMode());
            bool bSwitchOn;
            // Example: a no-binning maximum of 100 fps and a desired 150 fps, with no 2x2 binning
            // yet, leads to the question.
            if (!bTwoByTwo && (noBinningMaxFps > CAMERA_INVALID_FPS) && (desiredFps > noBinningMaxFps))
            {
                // A remembered No suppresses the question, unless the advisory asks to show it
                // every time.
                if (!advisory.isAlwaysShowHighFpsRequiresBinning() && (state.getLastAdvisoryAnswer() == DialogResult.No))
                {
                    return DialogResult.No;
                }
                DialogResult answer = advisory.getUiMessageContext().getMessageApi().showQuestion(advisory.getParentWindow(),
                    new CaptionKey("CameraQuestionTitleHighFpsNeedsBinning"), new MessageKey("CameraQuestionHighFpsNeedsBinning"),
                    MessageBoxButtons.YesNoCancel, desiredFps.ToString("0.##"));
                // Every answer is remembered per camera. Only Yes switches binning on.
                state.setLastAdvisoryAnswer(answer);
                if (answer != DialogResult.Yes)
                {
                    return answer;
                }
                bSwitchOn = true;
            }
            else if (bTwoByTwo && state.isBinningSetByRateLimits() && (desiredFps <= noBinningMaxFps))
            {
                // Only binning that this method switched on is switched off again. Binning chosen
                // by the user stays.
                bSwitchOn = false;
            }
            else
            {
                return DialogResult.None;
            }

            string sBinning = string.Empty;
            foreach (string mode in pCamera.getPixelBinningModes())
            {
                // The last mode in the camera's list with the wanted 2x2 state wins. If none
                // matches, an empty string is sent.
                if (BaumerCameraControl.isTwoByTwoBinning(mode) == bSwitchOn) sBinning = mode;
            }
            BinningExposureStartDelayControl delayControl;
            if (!pCamera.setPixelBinningMode(sBinning, settings.getExposureStartDelayControlValues(&delayControl)))
            {
                return DialogResult.Abort;
            }
            // The state is recorded only after the binning was accepted. Abort leaves the state
            // and the frame rate unchanged.
            state.setBinningSetByRateLimits(bSwitchOn);
            // The result of setting the rate is not checked. The settings take the rate that is
            // read back.
            pCamera.setTargetFrameRate(pCamera.clipTargetFrameRateToMinMaxLimits(desiredFps));
            settings._targetFps = pCamera.getTargetFrameRate();
            updateCameraSettingsAfterAutoBinning(pCamera, true, settings);
            return DialogResult.OK;
        }

        /// <summary>
        /// When the minimum exceeds the maximum the maximum wins. Example: clampInt(150, 0, 100)
        /// gives 100.
        /// </summary>
        private static double clampDouble(double theValue, double valueMin, double valueMax)
        {
            return Math.Min(Math.Max(theValue, valueMin), valueMax);
        }

        private static int clampInt(int theValue, int valueMin, int valueMax)
        {
            return Math.Min(Math.Max(theValue, valueMin), valueMax);
        }

        // This service can be called before OpenCamera() to clear any capture rate or binning limiations that were in place from a prior camera connection.
        // It would be called, eg. when using the camera UI full initialize camera control button (only), in order to clear all camera synchronzation state variables before setting camera parameter(s).
        [return: MarshalAs(UnmanagedType.U1)]
        public bool resetCaptureRateAndBinningLimitsChecksState()
        {
            // Works on the selected static control, not necessarily this instance. Returns false
            // when none is selected or it has no state.
            if (_cameraControl != null)
            {
                CaptureRateLimitState state = CaptureRateLimitState.getRateLimitStateByCamera(_cameraControl.getCameraUniqueName());
                if (state != null)
                {
                    state.resetTracking();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both paths only drop the analysis manager reference; nothing else is released here.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                if (_analysis != null) _analysis = null; // Refer to "https://msdn.microsoft.com/en-us/library/system.gc.suppressfinalize(v=vs.110).aspx" for usage details.
            }
            else
            {
                if (_analysis != null) _analysis = null; // Refer to "https://msdn.microsoft.com/en-us/library/system.gc.suppressfinalize(v=vs.110).aspx" for usage details.
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Set a value and its min/max to the same initial value.
        protected unsafe void InitDoubleTriple(double* val, double* valMin, double* valMax, double initValue)
        {
            *val = initValue;
            *valMin = initValue;
            *valMax = initValue;
        }

        // Return true if both range pointers are valid.
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool HasBothFloatPointers(float* pMin, float* pMax)
        {
            return (pMin != null) && (pMax != null);
        }

        // Return true if all range pointers are valid.
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe bool HasAllDoublePointers(double* pMin, double* pMax, double* pIncrement)
        {
            return (pMin != null) && (pMax != null) && (pIncrement != null);
        }

        // Set each valid range pointer to the given value.
        protected unsafe void SetIntRangeToValue(int* pMin, int* pMax, int initValue)
        {
            // Null pointers are skipped. InitDoubleTriple, by contrast, writes all three pointers
            // and needs them non-null.
            if (pMin != null) *pMin = initValue;
            if (pMax != null) *pMax = initValue;
        }

        // Set each valid range pointer to the given value.
        protected unsafe void SetFloatRangeToValue(float* pMin, float* pMax, float initValue)
        {
            if (pMin != null) *pMin = initValue;
            if (pMax != null) *pMax = initValue;
        }

        // Set each valid range pointer to the given value.
        protected unsafe void SetDoubleRangeToValue(double* pMin, double* pMax, double* pIncrement, double initValue)
        {
            if (pMin != null) *pMin = initValue;
            if (pMax != null) *pMax = initValue;
            if (pIncrement != null) *pIncrement = initValue;
        }
    }

}
