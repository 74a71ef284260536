/*
 * Plays a folder of TIFF images as if they were frames from a camera. It implements the
 * camera-control contract with a background playback thread, and gives fixed or unsupported
 * answers for hardware features. OpenCamera loads the folder named by the static input folder into
 * an ImageFileBuffer, and StartCamera launches the playback thread. That thread pulls frames,
 * fills the inherited image-processing parameters, hands them to processCapturedImage with the
 * gamma table, then sleeps through the frame-rate controller. StopCamera clears the playback flag
 * and joins the thread, and CloseCamera stops playback before disposing the buffer. The chosen
 * folder is saved in the main configuration under a key built from the model name.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Drawing.Imaging;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
	//
	// Serves test-run and debugging analysis functions.
	// ----------------------------------------------------------------
	public partial class FileCameraControl : AbstractCameraControll
	{
		/// <summary>
		/// Gamma table applied to every played frame; setGamma rebuilds it and getGamma reads it
		/// back.
		/// </summary>
		private GammaLut _gammaCtrl = new GammaLut();

		private ImageFileBuffer _folder;
		private Thread _threadPlayer;
		/// <summary>
		/// Volatile because StopCamera clears it on the caller's thread while the playback loop
		/// reads it on its own thread.
		/// </summary>
		private volatile Boolean _bPlaybackAllowed;
		/// <summary>
		/// Frame cursor passed by ref to getNextFrame on every iteration; OpenCamera resets it to
		/// 0.
		/// </summary>
		private int _idxFrame;
		private ImageInfo _info;
		/// <summary>
		/// Static, so a folder set through setInputFolder is shared by all instances and used by
		/// the next OpenCamera.
		/// </summary>
		static private String _inputFolder = null;
		/// <summary>
		/// Set from the first successfully opened folder, unless setDefaultInputFolder assigned it
		/// earlier.
		/// </summary>
		static private String _defaultInputFolder = null;

		private ArrayList _cameraNames;
		private ArrayList _cameraModels;
		private String[] _formatsString;
		private int[] _formatsInt;
		private String[] _modesString;
		private int[] _modesInt;
		private Boolean _bFlip;
		private Boolean _bMirror;
		private FpsController _fpsController;
		private static uint _imagesGenerated = 0;
		private static uint _disconnectAfterLimit = 200;
		private static uint _openFailsAfterDisconnectLimit = 0;
		private static uint _openFailedCounter = 1;

		//
		// Constructors & destructors.
		// ----------------------------------------------------------------
		public FileCameraControl(FpsCounter fpsCounter, DiagnosticLog diagnosticsLog) :
			base(fpsCounter, diagnosticsLog)
		{
			// Becomes true only after every field is initialised; if any step throws, the finally
			// block disposes the base part before the exception leaves the constructor.
			bool bTakeCareOfAllocations = false;
			try
			{
				_folder = null;
				_threadPlayer = null;
				_bPlaybackAllowed = false;
				_idxFrame = 0;
				_info = new ImageInfo();
				_bFlip = false;
				_bMirror = false;
				// Playback starts at 25 frames per second; setTargetFrameRate and
				// fineTuneTargetFrameRate change it later.
				_fpsController = new FpsController(25.0, null);
			
				// Available camera names:
				_cameraNames = new ArrayList(1);
				// One simulated camera: names, models, formats and modes each hold a single entry,
				// and the getters below answer with entry 0.
				_cameraNames.Add("Grayscale TIFF File Player");
				_cameraModels = new ArrayList(1);
				_cameraModels.Add("Grayscale TIFF File Player");
				_formatsString = new String[1];
				_formatsInt = new Int32[1];
				_modesString = new String[1];
				_modesInt = new Int32[1];
				_formatsString[0] = "-- TIFF File Spesific --";
				_formatsInt[0] = 1;
				_modesString[0] = "-- TIFF File Spesific --";
				_modesInt[0] = 2;

				// Must come after _cameraModels is filled, because the configuration key is built
				// from getCameraModel.
				_inputFolder = getSavedInputFolder();
				_cachedCameraFullName = "Gardeno Camera simulator v1.0";

				bTakeCareOfAllocations = true;
			}
			finally
			{
				if (!bTakeCareOfAllocations)
				{
					base.Dispose(true);
				}
			}
		} 

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
		{
			// Note that this is not thread safe.
			// Another thread could start disposing the object
			// after the managed resources are disposed,
			// but before the disposed flag is set to true.
			// If thread safety is necessary, it must be
			// implemented by the client.
         if (disposing)
         {
             // This class's resources are released first, and the base dispose runs in finally, so
             // the base is disposed even when that release throws.
             try
             {
                 unsafeReleaseManagedResources();
             }
             finally
             {
                 base.Dispose(true);
             }
         }
         else
         {
             try
             {
                 unsafeReleaseManagedResources();
             }
             finally
             {
                 base.Dispose(false);
             }
         }
		}

		private void unsafeReleaseManagedResources()
		{
			// CloseCamera comes first, so the playback thread is stopped and joined before the
			// frame-rate controller it calls is disposed.
			CloseCamera();

			if (_cameraNames is IDisposable)
         {
             ((IDisposable)_cameraNames).Dispose();
         }
         if (_cameraModels is IDisposable)
         {
             ((IDisposable)_cameraModels).Dispose();
         }
         _formatsString = null;
         _formatsInt = null;
         _modesString = null;
         _modesInt = null;
			if (_fpsController != null)
			{
				_fpsController.Dispose();
			}
		}


		//
		// Implementation of abstract methods.
		// ----------------------------------------------------------------
		public override int InitLibrary()
		{
			// Only shows the inherited log window if it is hidden; nothing else is initialised,
			// and 1 is returned.
			if (_logWindow != null)
			{
				if (_logWindow.Visible == false)
				{
					_logWindow.Show();
				}
			}

			return 1;
		}

		public override void UnInitLibrary()
		{
			return;
		}
		
		public override ArrayList getCameraNames()
		{
			return _cameraNames;
		}

		public override ArrayList getCameraModels()
		{
			return _cameraModels;
		}

		public override string getCameraModel(int index)
		{
			// The index is ignored: every index maps to the single model entry, and
			// getCameraUniqueName relies on that.
			return (String)_cameraModels[0];
		}

		public override string getCameraVendor()
		{
			return "Gardeno";
		}

		public override string getCameraSerialNumber()
		{
			return "1";
		}

		public override string getCameraUniqueName()
		{
			return getCameraModel(_camIndex);
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool OpenCamera(CameraOpenParams @params)
		{
			// A null or empty folder fails the open without touching _folder.
			if (_inputFolder != null && _inputFolder.Length > 0)
			{
				// Only .tif and .tiff files are collected, from the folder path after it passes
				// through withDirSeparator.
				string[] supportedExt = { ".tif", ".tiff" };
            _folder = new ImageFileBuffer(FileAndFolderNameService.withDirSeparator(_inputFolder), supportedExt);
				// A folder with no matching frames counts as no camera: the buffer is disposed,
				// the open fails, and IsCameraOpen stays 0.
				if (_folder.getNumOfFrames() <= 0)
				{
                _folder.Dispose();
                _folder = null;
					return false;
				}

				// Saved only after frames were found, so a folder that failed to open never
				// replaces the saved one.
				setSavedInputFolder(_inputFolder);

				if (_defaultInputFolder == null)
				{
					_defaultInputFolder = (String)_inputFolder.Clone();
				}

				// Resets the cursor to the first frame, allows playback, and starts uptime logging
				// under the cached name.
				_idxFrame = 0;
				_bPlaybackAllowed = true;

				loggingStartCountingCameraUpTime(_cachedCameraFullName);

				return true;
			}

			return false;
		}

		public override void CloseCamera()
		{
			// Stops and joins the player before the buffer it reads from is disposed.
			if (IsCameraStart() == true)
			{
				StopCamera();
			}

			loggingStopCountingCameraUpTime(_cachedCameraFullName);

			if (_folder != null)
			{
            _folder.Dispose();
				_folder = null;
			}
		}
		
		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool StartCamera(CaptureErrorCallback errCb)
		{
			// Requires an open folder. If a player thread already exists, only the flag is set
			// again; a new thread is created only after StopCamera has cleared the old one.
			if (IsCameraOpen(0) != 0)
			{
				_bPlaybackAllowed = true;

				if (_threadPlayer == null)
				{
					_threadPlayer = new Thread(new ParameterizedThreadStart(threadFuncPlaybackImpl));
					_threadPlayer.Name = "Signal Generator File Input";
					_threadPlayer.Start((object)null);
				}

				return true;
			}
			
			return false;
		}

		// Plays the folder's images one after the other (from the first again after the last) as frames at the set frame rate.
		// The images come gray: gray TIFF images as they are, colour images averaged to 8-bit gray.
		private unsafe void threadFuncPlaybackImpl(object param)
		{
			RawImage image = new RawImage();
			while (_bPlaybackAllowed)
			{
				// When null comes back, the frame is skipped, but the frame-rate sleep below still
				// runs, so the loop does not spin.
				RawImage* pFrame = _folder.getNextFrame(ref _idxFrame, &image, _info);
				if (pFrame != null)
				{
					_imgProcParams._timeStamp = _info.TimeStamp;
					_imgProcParams._pImg = pFrame->getData();
					_imgProcParams._width = pFrame->getWidth();
					_imgProcParams._height = pFrame->getHeight();
					_imgProcParams._bpp = _info.BitsPerChannel;
					// Rounds bits up to whole bytes: 8 bits gives (8+7)/8 = 1, 12 bits gives 19/8
					// = 2, 16 bits gives 23/8 = 2.
					_imgProcParams._bytesPerPxl = (_info.BitsPerChannel + 7) / 8;
					_imgProcParams._bGrayscale = true;
					// Flip and mirror are read on every frame, so setFlip and setMirror apply
					// during playback without a restart.
					_imgProcParams._bFlip = _bFlip;
					_imgProcParams._bMirror = _bMirror;
					processCapturedImage(_imgProcParams, _gammaCtrl);
				}
				_fpsController.doFrameRateLimitionBySleeping();
			}
			// The frame holder is freed on this thread once the flag turns false and the loop
			// exits.
			image.free();
		}

		public override void StopCamera()
		{
			// Clearing the flag lets the loop finish its current iteration; Join then waits for
			// the thread to leave.
			_bPlaybackAllowed = false;

			if (_threadPlayer != null)
			{
				_threadPlayer.Join();
				// Nulling the thread makes IsCameraStart report false and lets StartCamera create
				// a new thread.
				_threadPlayer = null;
			}

			_fpsController.Stop();
		}

		public override int IsCameraOpen(int camindex)
		{
			// Open means a buffer exists with at least one frame; the camera index is ignored.
			if (_folder != null && _folder.getNumOfFrames() > 0)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool IsCameraStart()
		{
			if (_threadPlayer != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isTriggerSupported()
		{
			// Trigger, output line, shutter, gain, ROI, lookup table, temperature, trigger delay,
			// sync output and binning are reported as unsupported below: queries mostly return
			// false, 0, null or empty values, and setters refuse.
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setTrigger([MarshalAs(UnmanagedType.I1)] bool on, int mode, [MarshalAs(UnmanagedType.I1)] bool polarityHigh)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override unsafe bool getTriggerOn(int* mode, bool* polarityHigh)
		{
			*mode = 0;
			*polarityHigh = false;
			// Both outputs are written before false is returned.
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isOutputLineControllable()
		{
			return false;
		}

		public override String[] getOutputLineSources()
		{
			return null;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setOutputLineSource(String sourceName)
		{
			return false;
		}

		public override String getOutputLineSource()
		{
			return "Off";
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isOutputLineInvertable()
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setOutputLineInvertStatus([MarshalAs(UnmanagedType.I1)] bool bInvert)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool getOutputLineInvertStatus()
		{
			return false;
		}

		public override String getOutputLineName()
		{
			return null;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isShutterSupported()
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override unsafe bool getShutterRange(int* min, int* max)
		{
			*min = 0;
			*max = 0;
			return false;

		}

		public override int getShutter()
		{
			return 0;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setShutter(int shutter)
		{
			return false;
		}

		public override int getShutterIncrement()
		{
			return 0;
		}
		
		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool RemoveCallback()
		{
			// No driver callback exists; both callback calls just report success.
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool SetCallback()
		{
			return true;
		}

		public override String[] getFormatListString()
		{ 
			return _formatsString;
		}

		public override int[] getFormatListInt()
		{
			return _formatsInt;
		}

		public override int getFormat()
		{
			// Always entry 0; setFormat and setMode accept any value and change nothing.
			return _formatsInt[0];
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setFormat(int format)
		{
			return true;
		}

		public override int getBitsPerPixelByFormat(int format)
		{
			// No bit depth is tied to a format; the depth used in playback comes from each file's
			// frame info.
			return (-1);
		}

		public override String[] getModeListString()
		{
			return _modesString;
		}

		public override int[] getModeListInt()
		{
			return _modesInt;
		}

		public override int getMode()
		{
			return _modesInt[0];
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setMode(int mode)
		{
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override unsafe bool getModesFullImageSize(int* xRes, int* yRes)
		{
			*xRes = 0;
			*yRes = 0;
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isRoiSupported()
		{
			return false;
		}

		public override RoiProperty getRoiMaxArea()
		{
			return null;
		}

		public override RoiProperty getCurrentArea()
		{
			return null;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setCurrentArea(RoiProperty property)
		{
			return false;
		}
		
		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isMirror()
		{
			return _bMirror;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setMirror([MarshalAs(UnmanagedType.I1)] bool mirror)
		{
			_bMirror = mirror;
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isFlip()
		{
			return _bFlip;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setFlip([MarshalAs(UnmanagedType.I1)] bool flip)
		{
			_bFlip = flip;
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isGainSupported()
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override unsafe bool getGainRange(int* min, int* max)
		{
			return false;
		}

		public override int getGain()
		{
			return 0;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setGain(int gain)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isGammaSupported()
		{
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override unsafe bool getGammaRange(float* min, float* max)
		{
			*min = 0;
			*max = 100;
			// Gamma is advertised with a range of 0 to 100.
			return true;
		}

		public override float getGamma()
		{
			return (float)_gammaCtrl.getGamma();
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setGamma(float gamma)
		{
			// Builds a new table from the requested gamma; the playback thread uses _gammaCtrl
			// from its next frame on, and success is always reported.
			_gammaCtrl.createGammaLut((double)gamma, 1023);
			return true;
		}

		public override String GetModeString(int Mode)
		{
			return null;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isCameraAlive()
		{
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isCameraSupportsReConnection()
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isTargetFrameRateControllable()
		{
			// The controller is created in the constructor and disposed only on release, so this
			// is true for the object's working life.
			if (_fpsController == null)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		
		public override double getTargetFrameRate()
		{
			return _fpsController.FrameRate;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setTargetFrameRate(double value)
		{
			_fpsController.FrameRate = value;
			return true;
		}
		
		[return: MarshalAs(UnmanagedType.I1)] 
		public override unsafe bool getTargetFrameRateLimits(double* pMin, double* pMax, double* pInc)
		{
			*pMin = 1.0;
			*pMax = 30.0;
			*pInc = 1.0;
			// Reports 1 to 30 fps in steps of 1.
			return true;
		}

		public override double fineTuneTargetFrameRate(double desiredFps)
		{
			// Returns the rate read back from the controller after setting it, not desiredFps
			// itself.
			_fpsController.FrameRate = desiredFps;
			return _fpsController.FrameRate;
		}
		
		public override double getTargetFrameRateFineTuneIncrement(double currentFps)
		{
			return 1.0;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isLookUpTableSupported()
		{
			return false;
		}
		
		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setLookUpTable(ushort[] lut, LookupTableProgress progress)
		{
			return false;
		}
		
		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setLookUpTableEnabled([MarshalAs(UnmanagedType.I1)] bool bEnabled)
		{
			return false;
		}

		public override unsafe double getCameraTemperature(bool* bSafeLimitExceeded)
		{
			*bSafeLimitExceeded = false;
			// There is no sensor: the limit flag is cleared and the unknown-temperature value is
			// returned.
			return CAMERA_TEMP_UNKNOWN;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isHavingTemperatureSensor()
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isTriggerDelaySupported()
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override unsafe bool getTriggerDelayRange(double* pMin, double* pMax, double* pIncrement)
		{
			return false;
		}

		public override double getTriggerDelay()
		{
			return -1.0;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setTriggerDelay(double triggerDelay)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool isIoAuxSyncOutSupported()
		{
			return false;
		}

		public override System.Collections.Generic.List<string> getIoAuxSyncOutSources()
		{
			// Returns a new empty list rather than null.
			return new System.Collections.Generic.List<string>();
		}

		public override string getIoAuxSelectedSyncSource()
		{
			return string.Empty;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public override bool setIoAuxSelectedSyncSource(string source)
		{
			return false;
		}

		public override String[] getPixelBinningModes()
		{
			return null;
		}

		public override String getPixelBinningMode()
		{
			return null;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override unsafe bool setPixelBinningMode(string mode, BinningExposureStartDelayControl * delayControl)
		{
			return false;
		}

		//
		// Input folder setter & getter.
		// ----------------------------------------------------------------
		public static void setInputFolder(String folder)
		{
			// Takes effect at the next OpenCamera; an already open buffer keeps playing its
			// folder.
			_inputFolder = folder;
		}

		public static void setDefaultInputFolder(String folder)
		{
			_defaultInputFolder = folder;
		}

		public static String getDefaultInputFolder()
		{
			return _defaultInputFolder;
		}
		
		private String getSavedInputFolder()
		{
			AppConfig config = Configuration.getMainConfiguration();
			// The key is the encoded model name plus "_input_folder"; getCameraModel ignores the
			// CAM_0 index.
			String preSetting = AppConfig.encodeModelName(getCameraModel((int)Camera.CAM_0)) + "_input_folder";
			String folder = config.ReadSetting(preSetting, null, true);
			return folder;
		}

		private void setSavedInputFolder(String value)
		{
			AppConfig config = Configuration.getMainConfiguration();
			String preSetting = AppConfig.encodeModelName(getCameraModel((int)Camera.CAM_0)) + "_input_folder";
			// Written under the same key getSavedInputFolder reads, so the folder is picked up by
			// the next constructed instance.
			config.WriteSetting(preSetting, value, null, true);
		}
	}
}
