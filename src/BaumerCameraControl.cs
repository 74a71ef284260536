/*
 * Wraps a native frame grabber behind the AbstractCameraControll interface. InitLibrary creates
 * the grabber with function pointers to two callbacks, OpenCamera opens the device at _camIndex
 * and caches its model and full name, and StartCamera and StopCamera run capture. Nearly every
 * setter and query forwards to a Module1 grabber call, counts a return of 0 as success, and falls
 * back to a default when _pGrabber is null or the call fails. onImageCaptured stamps each frame
 * with host time and hands it to processCapturedImage. IO line helpers edit IoLineSettings lists,
 * and setIoLineSettings writes them to the camera.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace IXVAVIO
{
    public unsafe partial class BaumerCameraControl : AbstractCameraControll
    {
        /// <summary>
        /// Name of the IO line that the laser helpers and the output line methods
        /// (getOutputLineSource, setOutputLineSource, getOutputLineInvertStatus) look up in the
        /// line settings. These names are public static and writable, so a change affects every
        /// instance.
        /// </summary>
        public static string kLaserOutIOLine = "Line2";
        /// <summary>
        /// Name of the IO line that carries the FPS signal pulses. It is used together with
        /// kUserOutBitSource by enableUserOutputBitIoLine and isUserOutputBitIoLineEnable.
        /// </summary>
        public static string kUserOutBitIOLine = "Line1";
        /// <summary>
        /// Line source that enables the user output bit. isUserOutputBitIoLineEnable compares it
        /// with an exact string match, so the spelling must match the source name the camera
        /// reports.
        /// </summary>
        public static string kUserOutBitSource = "UserOutput1";

        /// <summary>
        /// Native grabber owned by this instance. It is null until InitLibrary and after
        /// UnInitLibrary or Dispose(true), and nearly every method checks for null before calling
        /// into Module1.
        /// </summary>
        BaumerGrabber* _pGrabber;

        /// <summary>
        /// Model string read from the device in OpenCamera and cleared in CloseCamera.
        /// getCameraModel, getCameraUniqueName and getAbsoluteMaxFrameRateByCameraModel read this
        /// cached value and do not query the camera again.
        /// </summary>
        string _cachedCameraModel;

        // logging delegate
        public unsafe delegate void LogMessageCallback(sbyte* pMessage);
        /// <summary>
        /// Held in a field so the delegate stays reachable while native code keeps the function
        /// pointer that InitLibrary made from it.
        /// </summary>
        LogMessageCallback _logMessageCallback;

        // image captured delegate
        public unsafe delegate void ImageCapturedCallback(void* pImgPtr, ulong timestamp, int width, int height, int bitsPerColChannel, int effectSupport);
        /// <summary>
        /// Held in a field for the same reason as _logMessageCallback: the grabber keeps a raw
        /// function pointer to it.
        /// </summary>
        ImageCapturedCallback _imgCapturedCallback;

        /// <summary>
        /// Turns frame arrivals into host DateTime stamps. StartCamera and StopCamera reset it, and
        /// the first frame after a reset takes DateTime.Now as the new base.
        /// </summary>
        TimeBase _timeBase;

        /// <summary>
        /// FPS signal generator. setFpsSignalGeneratorSettings configures it, StartCamera and
        /// StopCamera reset it, and doUpdateCameraFpsOutBitSignal asks it for the pulse decimation.
        /// </summary>
        FpsSignal _fpsSignalGen;

        /// <summary>
        /// CPU-side flip request. It is stored only when the grabber does not take the setting
        /// itself (see setFlip), and onImageCaptured applies it when the frame's effect bits say
        /// the flip was not already done.
        /// </summary>
        bool _bFlip;
        bool _bMirror;

        /// <summary>
        /// Clone of the aux sync out line settings. Only its inversion is used, and
        /// setIoAuxSelectedSyncSource re-applies it after each source change.
        /// </summary>
        IoLineSettings _auxSyncOutLinePreferredSettings;

        public BaumerCameraControl(FpsCounter fpsCounter, DiagnosticLog diagnosticsLog) : base(fpsCounter, diagnosticsLog)
        {
            _pGrabber = null;
            _cachedCameraModel = string.Empty;
            _timeBase = new TimeBase();

            _fpsSignalGen = new FpsSignal();

            _bFlip = false;
            _bMirror = false;

            // The flag is set only after every assignment in the try block has run, so if one of
            // them throws, the finally block disposes the base class before the exception leaves
            // the constructor.
            bool bInitializationSuccessful = false;
            try
            {
                // Method-group conversion creates the delegates that InitLibrary later turns into
                // native function pointers.
                _logMessageCallback = onLogMessage;
                _imgCapturedCallback = onImageCaptured;
                bInitializationSuccessful = true;
            }
            finally
            {
                if (!bInitializationSuccessful)
                {
                    base.Dispose(true);
                }
            }
        }

        #region "Handle cleanup on destructor end"
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool _bdisposing)
        {
            // Only the managed path destroys and frees the native grabber. The finalizer path just
            // drops the frame callback reference.
            if (_bdisposing)
            {
                try
                {
                    // Whatever DisposeManaged throws, the finally block below still disposes the
                    // base class.
                    DisposeManaged();
                }
                finally
                {
                    // Destructor *MUST* call base class destructor even if any exceptions have been captured and ignored earlier in AbstractDisposableObject::Dispose() method !!!
                    base.Dispose(true); // pass on managed or not
                }
            }
            else
            {
                try
                {
                    DisposeUnmanaged();
                }
                finally
                {
                    // Destructor *MUST* call base class destructor even if any exceptions have been captured and ignored earlier in AbstractDisposableObject::Dispose() method !!!
                    base.Dispose(false); // pass on managed or not
                }
            }
        }

        /// <summary>
        /// Destroys the grabber the same way UnInitLibrary does. The size given to
        /// NativeHeap.delete matches the size InitLibrary passed to NativeHeap.alloc.
        /// </summary>
        private void DisposeManaged()
        {
            _imgCapturedCallback = null;
            if (_pGrabber != null)
            {
                Module1.BaumerGrabber_Destroy(_pGrabber);
                NativeHeap.delete(_pGrabber, 216);
            }
            // Setting the pointer to null makes every later call take its no-grabber branch, and a
            // repeated dispose does not free the object twice.
            _pGrabber = null;
        }

        private void DisposeUnmanaged()
        {
            _imgCapturedCallback = null;
        }
        #endregion

        /// <summary>
        /// Mirror of InitLibrary: destroy the native object, free its memory with the same size,
        /// then null the pointer so InitLibrary can create a fresh grabber.
        /// </summary>
        public override void UnInitLibrary()
        {
            if (_pGrabber != null)
            {
                Module1.BaumerGrabber_Destroy(_pGrabber);
                NativeHeap.delete(_pGrabber, 216);
            }
            _pGrabber = null;
        }

        public override ArrayList getCameraModels()
        {
            // This class offers no model list and returns null. The model of the open camera is
            // available from getCameraModel.
            return null;
        }

        public override void CloseCamera()
        {
            if (_pGrabber != null)
            {
                Module1.BaumerGrabber_CloseDevice(
                    _pGrabber
                    );

                // Uptime logging is stopped with the full name before the name is cleared two
                // lines below. Swapping these steps would stop counting under an empty name.
                loggingStopCountingCameraUpTime(_cachedCameraFullName);
            }
            // The cached names are cleared even when no grabber exists, so a later open starts
            // from empty values.
            _cachedCameraFullName = string.Empty;
            _cachedCameraModel = string.Empty;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public override bool StartCamera(CaptureErrorCallback errCb)
        {
            // With no grabber, the method returns false without touching the time base.
            if (_pGrabber != null)
            {
                // reset image time stamping before camera start
                _timeBase.resetCounting();
                // Both resets happen before the device starts, so the first frame of this run
                // re-bases the timestamps and the FPS signal starts over.
                _fpsSignalGen.reset();
                logMsg(@"Image timestamping freq = " + _timeBase.getTimeBaseFrequency() + @"Hz");

                // The grabber returns 0 on success, and that is turned into true.
                return (Module1.BaumerGrabber_StartDevice(
                    _pGrabber
                    ) == 0);
            }
            return false;
        }

        public override void StopCamera()
        {
            if (_pGrabber != null)
            {
                Module1.BaumerGrabber_StopDevice(
                    _pGrabber
                    );
                // Resetting after the stop makes the next start, or a late frame, begin a new time
                // base.
                _timeBase.resetCounting();
                _fpsSignalGen.reset();
            }
        }

        public override int IsCameraOpen(int camindex)
        {
            if (_pGrabber != null)
            {
                // This grabber call returns a bool, unlike most others, which return a status code
                // where 0 means success. camindex is not passed on: the grabber holds at most the
                // one device opened with _camIndex.
                return Module1.BaumerGrabber_IsDeviceOpen(_pGrabber) ? 1 : 0;
            }
            return 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsCameraStart()
        {
            if (_pGrabber != null)
            {
                return Module1.BaumerGrabber_IsDeviceStart(_pGrabber);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isTriggerSupported()
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_IsTriggerSupported(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setTrigger([MarshalAs(UnmanagedType.U1)] bool on, int mode, [MarshalAs(UnmanagedType.U1)] bool polarityHigh)
        {
            if (_pGrabber != null)
            {
                // on maps to TriggerState.On and polarityHigh to RisingEdge; otherwise
                // TriggerState.Off and FallingEdge. getTriggerOn reads the same two values back.
                return (Module1.BaumerGrabber_SetTrigger(_pGrabber, 
                    on ? Baumer.TriggerState.On : Baumer.TriggerState.Off,
                    polarityHigh ? Baumer.TriggerActivation.RisingEdge : Baumer.TriggerActivation.FallingEdge
                    ) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isOutputLineControllable()
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_IsOutputLineControllable(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isOutputLineInvertable()
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_IsOutputLineInvertable(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setOutputLineInvertStatus([MarshalAs(UnmanagedType.U1)] bool bInvert)
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_SetOutputLineInvertStatus(_pGrabber, bInvert) == 0);
            }
            return false;
        }

        public override string getOutputLineName()
        {
            // A fixed display name for the output line.
            return @"Line 2";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isShutterSupported()
        {
            if (_pGrabber != null)
            {
                // Returns the grabber's bool directly; the call does not use a 0-means-success
                // status.
                return Module1.BaumerGrabber_IsShutterSupported(_pGrabber);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setShutter(int shutter)
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_SetShutter(_pGrabber, shutter) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool RemoveCallback()
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_UnregisterCallback(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetCallback()
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_RegisterCallback(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isRoiSupported()
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_IsROISupported(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setMirror([MarshalAs(UnmanagedType.U1)] bool mirror)
        {
            // When the grabber reports 0 here, the mirror is set in the camera and _bMirror is
            // left unchanged. Otherwise the request is stored for CPU mirroring in onImageCaptured
            // and reported as success, even with no grabber at all.
            if (_pGrabber != null && Module1.BaumerGrabber_IsMirrorEffectInternallyInactive(_pGrabber) == 0)
            {
                return (Module1.BaumerGrabber_SetMirrorEffect(_pGrabber, mirror) == 0);
            }
            _bMirror = mirror;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setFlip([MarshalAs(UnmanagedType.U1)] bool flip)
        {
            // Same split as setMirror, for the vertical flip: the setting goes to the camera, or
            // it is stored in _bFlip for the CPU path.
            if (_pGrabber != null && Module1.BaumerGrabber_IsFlipEffectInternallyInactive(_pGrabber) == 0)
            {
                return (Module1.BaumerGrabber_SetFlipEffect(_pGrabber, flip) == 0);
            }
            _bFlip = flip;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isGainSupported()
        {
            // Short-circuit evaluation means the native call is never made when _pGrabber is null.
            return (_pGrabber != null && Module1.BaumerGrabber_IsGainSupported(_pGrabber) == 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setGain(int gain)
        {
            return (_pGrabber != null && Module1.BaumerGrabber_SetGain(_pGrabber, gain) == 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isGammaSupported()
        {
            return (_pGrabber != null && Module1.BaumerGrabber_IsGammaSupported(_pGrabber) == 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setGamma(float gamma)
        {
            return (_pGrabber != null && Module1.BaumerGrabber_SetGamma(_pGrabber, gamma) == 0);
        }

        public override string GetModeString(int Mode)
        {
            // A fixed text; the Mode argument is not looked up.
            return @"Baumer mode string N/A";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isCameraAlive()
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_IsCameraAlive(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isCameraSupportsReConnection()
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_IsReconnectionSupported(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isTargetFrameRateControllable()
        {
            if (_pGrabber != null)
            {
                // Both the settable and the enumerable checks must return 0 before the frame rate
                // counts as controllable.
                return (Module1.BaumerGrabber_IsTargetFrameRateSettable(_pGrabber) == 0 && Module1.BaumerGrabber_IsFrameRateEnumerable(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setTargetFrameRate(double value)
        {
            if (_pGrabber != null)
            {
                // Only a successful set re-programs the FPS signal pulse. A rejected rate keeps
                // the previous decimation.
                if (Module1.BaumerGrabber_SetTargetFrameRate(_pGrabber, value) == 0)
                {
                    doUpdateCameraFpsOutBitSignal(value);
                    return true;
                }
                return false;
            }
            return false;
        }

        public override double getTargetFrameRateFineTuneIncrement(double currentFps)
        {
            // A constant step that does not depend on currentFps. fineTuneTargetFrameRate reads
            // back the rate the camera actually took.
            return 0.000001;
        }

        public override FpsSignal getFpsSignalGenerator()
        {
            return _fpsSignalGen;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isLookUpTableSupported()
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_IsLookUpTableSupported(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setLookUpTableEnabled([MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_SetLookUpTableEnabled(_pGrabber, bEnabled) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isHavingTemperatureSensor()
        {
            if (_pGrabber != null)
            {
                return Module1.BaumerGrabber_IsHavingTemperatureSensor(_pGrabber);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isTriggerDelaySupported()
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_IsTriggerDelaySupport(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isIoAuxSyncOutSupported()
        {
            if (_pGrabber != null)
            {
                // Returns the grabber's bool directly, without a status code.
                return Module1.BaumerGrabber_IsIoAuxSyncOutSupported(_pGrabber);
            }
            return false;
        }
        public override string getIoAuxSyncSourceDefaultLineName()
        {
            // Reads the default line name from the grabber's aux sync configuration. This call
            // takes no grabber pointer, so it works before InitLibrary as well.
            return new String(Module1.Baumer2__getTimerTriggerSourceDefaultValue_Wrapped(
                Module1.BaumerGrabber_GetIoAuxSyncConfig()
                ));
        }

        /// <summary>
        /// Looks the limit up in CaptureRateLimits by the model cached in OpenCamera, not from the
        /// device. It needs an open device; otherwise the output stays CAMERA_INVALID_FPS and the
        /// result is false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool getAbsoluteMaxFrameRateByCameraModel(double* absMaxFrameRate)
        {
            *absMaxFrameRate = CAMERA_INVALID_FPS;
            if (_pGrabber != null && Module1.BaumerGrabber_IsDeviceOpen(_pGrabber))
            {
                CaptureRateLimits crl = CaptureRateLimits.getCaptureRateLimitsByCameraModel(_cachedCameraModel);
                *absMaxFrameRate = crl.getMaxCaptureFpsLimits().getAbsoluteMaxFps();
                return true;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool setPixelBinningTwoByTwoAvg(BinningExposureStartDelayControl* delayControl)
        {
            if (_pGrabber != null)
            {
                // The exposure start delay values are logged whether or not the call succeeded, so
                // the log shows the register state after either outcome.
                bool bOk = Module1.BaumerGrabber_EnableAvgBinningInTwoDim(_pGrabber, delayControl) == 0;
                logExposureStartDelayRegValueToAppLogFile(delayControl);
                return bOk;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool setPixelBinningToOff(BinningExposureStartDelayControl* delayControl)
        {
            if (_pGrabber != null)
            {
                // Unlike enableTwoByTwoAvgBinning, these two setters neither stop nor restart
                // capture around the change.
                bool bOk = Module1.BaumerGrabber_SetPixelBinningOff(_pGrabber, delayControl) == 0;
                logExposureStartDelayRegValueToAppLogFile(delayControl);
                return bOk;
            }
            return false;
        }

        /// <summary>
        /// Both outputs are first set to 1, so a caller that ignores the result sees no binning
        /// when there is no grabber or the grabber call fails before writing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool getPixelBinningScalers(long* binningHorizontal, long* binningVertical)
        {
            *binningHorizontal = 1;
            *binningVertical = 1;
            if (_pGrabber != null)
            {
                return Module1.BaumerGrabber_GetPixelBinningScalers(_pGrabber, binningHorizontal, binningVertical) == 0;
            }
            return false;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isTwoByTwoBinning(string mode)
        {
            // Trailing blanks are trimmed before the suffix test. "Avg 2x2 " counts as 2x2, "2x2
            // avg" does not, and null is never 2x2.
            return (mode != null) && mode.TrimEnd().EndsWith("2x2");
        }

        public static int getDefaultShutterTime()
        {
            return 3;
        }

        public static double getDefaultFrameRate()
        {
            return 30.0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool enableTwoByTwoAvgBinning(
            BinningExposureStartDelayControl* delayControl
            )
        {
            if (_pGrabber != null)
            {
                // A running capture is stopped around the binning change and restarted afterwards.
                bool bRestartCapture = IsCameraStart();
                if (bRestartCapture)
                {
                    StopCamera();
                }

                // If this call fails, false is returned before the restart step, so a capture that
                // was running stays stopped.
                if (Module1.BaumerGrabber_EnableAvgBinningInTwoDim(_pGrabber, 
                    delayControl) != 0)
                {
                    return false;
                }
                
                logExposureStartDelayRegValueToAppLogFile(delayControl);

                if (bRestartCapture)
                {
                    // StartCamera also resets the time base and FPS signal, so timestamps re-base
                    // on the first frame after the binning change.
                    return StartCamera(null);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool setGpioOneIsOutput([MarshalAs(UnmanagedType.U1)] bool bIsOutput)
        {
            if (_pGrabber != null)
            {
                return (Module1.BaumerGrabber_SetGpioOneIsOutput(_pGrabber, bIsOutput) == 0);
            }
            return false;
        }

        /// <summary>
        /// Dispatches to one of the two list editors below. Like them, it only changes the matching
        /// list entry and returns it, or null when the laser line is missing.
        /// </summary>
        public IoLineSettings enableLaserOutputIoLine([MarshalAs(UnmanagedType.U1)] bool bEnabled, List<IoLineSettings> ioLineSettings)
        {
            if (bEnabled)
            {
                return enableLaserOutputIoLine(ioLineSettings);
            }
            else
            {
                return disableLaserOutputIoLine(ioLineSettings);
            }
        }
        /// <summary>
        /// Edits the laser line entry in place: output mode, driven by ExposureActive, inverted,
        /// and with delaying not allowed. Nothing reaches the camera until the settings are
        /// written, for example with setIoLineSettings.
        /// </summary>
        public IoLineSettings enableLaserOutputIoLine(List<IoLineSettings> ioLineSettings)
        {
            IoLineSettings ioSettings = IoLineSettings.findByLineName(kLaserOutIOLine, ioLineSettings);
            if (ioSettings != null)
            {
                ioSettings.setLineMode(@"Output");
                ioSettings.setLineSource(@"ExposureActive");
                ioSettings.setLineInverted(true);
                ioSettings.setLineDelayingAllowed(false);
                return ioSettings;
            }
            return null;
        }

        /// <summary>
        /// Same entry as enableLaserOutputIoLine, but with the source Off and no inversion, so the
        /// line idles low.
        /// </summary>
        public IoLineSettings disableLaserOutputIoLine(List<IoLineSettings> ioLineSettings)
        {
            IoLineSettings ioSettings = IoLineSettings.findByLineName(kLaserOutIOLine, ioLineSettings);
            if (ioSettings != null)
            {
                ioSettings.setLineMode(@"Output");
                ioSettings.setLineSource(@"Off");
                ioSettings.setLineInverted(false);
                ioSettings.setLineDelayingAllowed(false);
                return ioSettings;
            }
            return null;
        }

        public void setFpsSignalGeneratorSettings(FpsSignalSettings settings)
        {
            // Null settings disable the generator. Otherwise its limit and enabled state come from
            // the settings object.
            if (settings != null)
            {
                _fpsSignalGen.updateSettings(settings.getFpsLimit(), settings.isEnabled());
            }
            else
            {
                _fpsSignalGen.disable();
            }
        }

        /// <summary>
        /// Resets the named entry to an idle output (source Off, not inverted, no delay). It
        /// returns null when there is no grabber, the name is null or the line is not in the list,
        /// and it does not write to the camera.
        /// </summary>
        public IoLineSettings getIoUnusedLineDefaultSettings(string lineName, List<IoLineSettings> ioLineSettings)
        {
            if (_pGrabber != null && lineName != null)
            {
                IoLineSettings ioSettings = IoLineSettings.findByLineName(lineName, ioLineSettings);
                if (ioSettings != null)
                {
                    ioSettings.setLineMode(@"Output");
                    ioSettings.setLineSource(@"Off");
                    ioSettings.setLineInverted(false);
                    ioSettings.setLineDelayingAllowed(false);
                    return ioSettings;
                }
            }
            return null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool findAndActivateIoLineExternalInputTrigger(List<IoLineSettings> ioLineSettings)
        {
            int i;
            // Finds the first line marked as an external trigger. If none is marked, the loop ends
            // with i equal to Count.
            for (i = 0; i < ioLineSettings.Count; ++i)
            {
                if (ioLineSettings[i].isConfiguredAsExternalTrigger())
                {
                    break;
                }
            }

            if (i < ioLineSettings.Count)
            {
                string lineName = ioLineSettings[i].getLineName();
                string lineSource = ioLineSettings[i].getLineSource();
                // select the input for the frame grabber trigger
                if (!activateIoLineExternalInputTrigger(lineName, lineSource))
                {
                    return false;
                }
                // disconnect the others
                int j;
                for (j = 0; j < ioLineSettings.Count; ++j)
                {
                    // Every other input line is set to Off, both in the list entry and in the
                    // camera, so only the chosen line feeds the trigger. The first failing write
                    // returns false and leaves later lines untouched.
                    if (j != i && ioLineSettings[j].isInputLine())
                    {
                        ioLineSettings[j].setLineSourceToOff();
                        if (!selectIoLineSource(ioLineSettings[j].getLineName(), ioLineSettings[j].getLineSource()))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            // disable frame grabber trigger input
            return setTrigger(false, 0, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isIoLinesOutputDelaySupported()
        {
            // Short-circuit evaluation keeps the native call away from a null grabber.
            return (_pGrabber != null && Module1.BaumerGrabber_IsOutputIoLinesDelayingSupported(_pGrabber) == 0);
        }

        public CameraTimerSettings getIoOutputDelayTimerDefaultSettings()
        {
            if (_pGrabber != null)
            {
                BaumerTimerSettings* pTimerCfg = Module1.BaumerGrabber_GetIoOutputDelayTimerSettings(_pGrabber);
                // Settings are returned only when the grabber has a delay timer configuration and
                // it is marked activated. Otherwise the result is null.
                if (pTimerCfg != null && Module1.Baumer2__getTimerActivatedValue_Wrapped(pTimerCfg))
                {
                    return Module1.ToCameraTimerSettings(pTimerCfg);
                }
            }
            return null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool cacheIoOutputDelayTimerEffectiveSettings(CameraTimerSettings cfgFileSettings)
        {
            if (_pGrabber != null && cfgFileSettings != null)
            {
                // Undefined file settings are refused before anything is cached.
                if (cfgFileSettings.isUndefined())
                {
                    return false;
                }

                // The grabber returns its cached timer settings structure, and the configuration
                // file values are then copied over it, so the file settings win.
                BaumerTimerSettings* effectiveTimerSettings = Module1.BaumerGrabber_CacheActualTimerCameraSettings(_pGrabber);
                Module1.CopyTimerSettingsToNative(cfgFileSettings, effectiveTimerSettings);

                return true;
            }
            return false;
        }

        public string getCachedCameraModel()
        {
            return _cachedCameraModel;
        }

        public override int InitLibrary()
        {
            // The grabber is created only once. A second call returns 0 without touching the
            // existing instance.
            if (_pGrabber == null)
            {
                // This size must match the one NativeHeap.delete receives in DisposeManaged and
                // UnInitLibrary.
                _pGrabber = (BaumerGrabber*)NativeHeap.alloc(216);
                // The create call's status is returned as is. The delegates passed here must stay
                // referenced by their fields for as long as the grabber exists.
                return Module1.BaumerGrabber_Create(_pGrabber,
                    Marshal.GetFunctionPointerForDelegate(_logMessageCallback),
                    Marshal.GetFunctionPointerForDelegate(_imgCapturedCallback));
            }
            return 0;
        }

        public override ArrayList getCameraNames()
        {
            // Always returns a list. It is empty when there is no grabber, the scan fails or no
            // names come back.
            ArrayList names = new ArrayList();
            if (_pGrabber != null && Module1.BaumerGrabber_ScanDevices(_pGrabber) == 0)
            {
                string[] devices = Module1.ReadStringArray(Module1.BaumerGrabber_GetDeviceNames(_pGrabber));
                if (devices != null)
                {
                    names.AddRange(devices);
                }
            }
            return names;
        }

        public override string getCameraModel(int index)
        {
            // index is ignored: only the model of the open camera is known, and it is empty before
            // OpenCamera succeeds.
            return _cachedCameraModel;
        }

        public override string getCameraVendor()
        {
            // Reads the vendor from the grabber on each call. This is empty without a grabber,
            // while the model comes from the cache.
            return (_pGrabber != null) ? new String(Module1.BaumerGrabber_GetDeviceVendor(_pGrabber)) : string.Empty;
        }

        public override string getCameraSerialNumber()
        {
            return (_pGrabber != null) ? new String(Module1.BaumerGrabber_GetDeviceSerialNumber(_pGrabber)) : string.Empty;
        }

        // "model - serial number" of the open camera (see getCameraModelByUniqueName), empty if no camera is open.
        public override string getCameraUniqueName()
        {
            if (IsCameraOpen(_camIndex) == 0)
            {
                return string.Empty;
            }
            return _cachedCameraModel + " - " + getCameraSerialNumber();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OpenCamera(CameraOpenParams @params)
        {
            if (_pGrabber == null)
            {
                return false;
            }
            // The parameters are copied before the scan and the open. A failed open still leaves
            // this copy in _cameraOpenParams.
            _cameraOpenParams = new CameraOpenParams(@params);
            // With the ScanBeforeOpen hint, a failed device scan prevents the open.
            if (@params._cameraScanPolicy == CameraScanHint.ScanBeforeOpen && Module1.BaumerGrabber_ScanDevices(_pGrabber) != 0)
            {
                return false;
            }
            // The device index comes from the base class field _camIndex, not from @params.
            if (Module1.BaumerGrabber_OpenDevice(_pGrabber, _camIndex) != 0)
            {
                return false;
            }
            // The model is cached before the full name is built, because the full name and
            // getCameraModel both rely on it. CloseCamera later stops uptime counting under the
            // same full name.
            _cachedCameraModel = new String(Module1.BaumerGrabber_GetDeviceModel(_pGrabber));
            _cachedCameraFullName = buildCameraFullName(getCameraVendor(), _cachedCameraModel, getCameraSerialNumber());
            loggingStartCountingCameraUpTime(_cachedCameraFullName);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getTriggerOn(int* mode, bool* polarityHigh)
        {
            *mode = 0;
            *polarityHigh = false;
            // Both outputs are cleared first. *mode is never filled from the device, so callers
            // always see 0.
            Baumer.TriggerState state;
            Baumer.TriggerActivation activation;
            if (_pGrabber != null && Module1.BaumerGrabber_GetTrigger(_pGrabber, &state, &activation) == 0)
            {
                *polarityHigh = (activation == Baumer.TriggerActivation.RisingEdge);
                return (state == Baumer.TriggerState.On);
            }
            return false;
        }

        // The output line is the laser line.
        public override string[] getOutputLineSources()
        {
            // The list of sources is converted to an array. It stays null when there is no grabber
            // or the grabber returns no list.
            List<string> sources = getIoLineSourcesByLine(kLaserOutIOLine);
            return (sources != null) ? sources.ToArray() : null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setOutputLineSource(string sourceName)
        {
            return selectIoLineSource(kLaserOutIOLine, sourceName);
        }

        public override string getOutputLineSource()
        {
            // getIoLineSettingsByLineName re-reads every IO line from the camera, so each of these
            // getters makes one native read per line.
            IoLineSettings line = getIoLineSettingsByLineName(kLaserOutIOLine);
            return (line != null) ? line.getLineSource() : null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getOutputLineInvertStatus()
        {
            IoLineSettings line = getIoLineSettingsByLineName(kLaserOutIOLine);
            return (line != null) && line.isLineInverted();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getShutterRange(int* min, int* max)
        {
            // Both outputs read 0 when there is no grabber or the grabber call fails before
            // writing the range.
            SetIntRangeToValue(min, max, 0);
            return (_pGrabber != null && Module1.BaumerGrabber_GetShutterRange(_pGrabber, min, max) == 0);
        }

        public override int getShutter()
        {
            int shutterUs;
            // A failed read reports a shutter of 0, which cannot be told apart from a real 0.
            return (_pGrabber != null && Module1.BaumerGrabber_GetShutter(_pGrabber, &shutterUs) == 0) ? shutterUs : 0;
        }

        public override int getShutterIncrement()
        {
            int increment;
            return (_pGrabber != null && Module1.BaumerGrabber_GetShutterIncrement(_pGrabber, &increment) == 0) ? increment : 0;
        }

        // Formats (pixel formats) and modes come as lists of names with their ids.
        public override string[] getFormatListString()
        {
            // The same Module1 list feeds the name and id arrays, so entry k in
            // getFormatListString belongs to id k in getFormatListInt.
            return (_pGrabber != null) ? Module1.ReadStringArray(Module1.BaumerGrabber_GetFormats(_pGrabber)) : null;
        }

        public override int[] getFormatListInt()
        {
            return (_pGrabber != null) ? Module1.ReadIntArray(Module1.BaumerGrabber_GetFormats(_pGrabber)) : null;
        }

        public override int getFormat()
        {
            int format;
            // -1 means the format could not be read. getMode and getBitsPerPixelByFormat use the
            // same convention.
            return (_pGrabber != null && Module1.BaumerGrabber_GetFormat(_pGrabber, &format) == 0) ? format : -1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setFormat(int format)
        {
            return (_pGrabber != null && Module1.BaumerGrabber_SetFormat(_pGrabber, format) == 0);
        }

        public override int getBitsPerPixelByFormat(int format)
        {
            int bitsPerPixel;
            return (_pGrabber != null && Module1.BaumerGrabber_GetFormatBitsPerPixel(_pGrabber, format, &bitsPerPixel) == 0) ? bitsPerPixel : -1;
        }

        public override string[] getModeListString()
        {
            return (_pGrabber != null) ? Module1.ReadStringArray(Module1.BaumerGrabber_GetModes(_pGrabber)) : null;
        }

        public override int[] getModeListInt()
        {
            return (_pGrabber != null) ? Module1.ReadIntArray(Module1.BaumerGrabber_GetModes(_pGrabber)) : null;
        }

        public override int getMode()
        {
            int mode;
            return (_pGrabber != null && Module1.BaumerGrabber_GetMode(_pGrabber, &mode) == 0) ? mode : -1;
        }

        // Setting a mode sets the full image of the mode as the ROI.
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setMode(int mode)
        {
            return (_pGrabber != null && Module1.BaumerGrabber_SetMode(_pGrabber, mode) == 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getModesFullImageSize(int* xRes, int* yRes)
        {
            *xRes = 0;
            *yRes = 0;
            return (_pGrabber != null && Module1.BaumerGrabber_GetModeImageSize(_pGrabber, xRes, yRes) == 0);
        }

        public override RoiProperty getRoiMaxArea()
        {
            int width, height;
            // The maximum area starts at origin 0,0 and spans the full image size of the current
            // mode.
            if (getModesFullImageSize(&width, &height))
            {
                return getRoiWithCameraUnits(0, 0, width, height);
            }
            return null;
        }

        public override RoiProperty getCurrentArea()
        {
            int x, y, width, height;
            // The ROI read goes to the device every time. Null is returned when there is no
            // grabber or the call fails.
            if (_pGrabber != null && Module1.BaumerGrabber_GetROI(_pGrabber, &x, &y, &width, &height) == 0)
            {
                return getRoiWithCameraUnits(x, y, width, height);
            }
            return null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setCurrentArea(RoiProperty property)
        {
            // Position and size are passed as given. Any snapping to the camera's increments
            // happens in the grabber, whose status decides the result.
            return (_pGrabber != null && Module1.BaumerGrabber_SetROI(_pGrabber, property.hpos, property.vpos, property.hsize, property.vsize) == 0);
        }

        /// <summary>
        /// The callers check _pGrabber before calling, because this helper calls the grabber
        /// without a null test. Null is returned when the increment cannot be read.
        /// </summary>
        private RoiProperty getRoiWithCameraUnits(int x, int y, int width, int height)
        {
            int unitX, unitY;
            if (Module1.BaumerGrabber_GetROIIncrement(_pGrabber, &unitX, &unitY) != 0)
            {
                return null;
            }
            RoiProperty roi = new RoiProperty();
            roi.unit_x = unitX;
            roi.unit_y = unitY;
            roi.hpos = x;
            roi.vpos = y;
            roi.hsize = width;
            roi.vsize = height;
            // Units are filled in before this call so the RoiProperty can validate the position
            // and size against them.
            roi.updateUnitsValidByInternalState();
            return roi;
        }

        // The camera's own mirror/flip state when it does the effect, else the state done on the CPU.
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isMirror()
        {
            bool bMirror;
            if (_pGrabber != null && Module1.BaumerGrabber_IsMirrorEffectInternallyInactive(_pGrabber) == 0)
            {
                // When the grabber owns the effect, a failed read counts as not mirrored.
                return (Module1.BaumerGrabber_GetMirrorEffect(_pGrabber, &bMirror) == 0) && bMirror;
            }
            return _bMirror;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isFlip()
        {
            bool bFlip;
            if (_pGrabber != null && Module1.BaumerGrabber_IsFlipEffectInternallyInactive(_pGrabber) == 0)
            {
                // Same rule as isMirror: the device state when the camera does the flip, otherwise
                // the CPU-side flag.
                return (Module1.BaumerGrabber_GetFlipEffect(_pGrabber, &bFlip) == 0) && bFlip;
            }
            return _bFlip;
        }

        public override double getTargetFrameRate()
        {
            double fps;
            // CAMERA_INVALID_FPS marks a failed read. fineTuneTargetFrameRate can therefore pass
            // this value on after a successful set followed by a failed read.
            return (_pGrabber != null && Module1.BaumerGrabber_GetTargetFrameRate(_pGrabber, &fps) == 0) ? fps : CAMERA_INVALID_FPS;
        }

        // The limits depend on the format, binning, ROI and shutter.
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getTargetFrameRateLimits(double* pMin, double* pMax, double* pInc)
        {
            // All three outputs are set to the invalid value before the pointer check, so any that
            // exist are defined even when the call returns false.
            SetDoubleRangeToValue(pMin, pMax, pInc, CAMERA_INVALID_FPS);
            return HasAllDoublePointers(pMin, pMax, pInc) && (_pGrabber != null)
                && (Module1.BaumerGrabber_GetTargetFrameRateLimits(_pGrabber, pMin, pMax, pInc) == 0);
        }

        // Set the frame rate and return the rate the camera took.
        public override double fineTuneTargetFrameRate(double desiredFps)
        {
            // Example: desiredFps 29.97 on a camera that rounds to its own step returns the
            // rounded rate it reports, not 29.97. A rejected set returns CAMERA_INVALID_FPS
            // without reading back.
            return setTargetFrameRate(desiredFps) ? getTargetFrameRate() : CAMERA_INVALID_FPS;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getGainRange(int* min, int* max)
        {
            // The gain range defaults to CAMERA_INVALID_GAIN, while getShutterRange defaults to 0.
            SetIntRangeToValue(min, max, CAMERA_INVALID_GAIN);
            return (_pGrabber != null && Module1.BaumerGrabber_GetGainRange(_pGrabber, min, max) == 0);
        }

        public override int getGain()
        {
            int gain;
            return (_pGrabber != null && Module1.BaumerGrabber_GetGain(_pGrabber, &gain) == 0) ? gain : CAMERA_INVALID_GAIN;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getGammaRange(float* min, float* max)
        {
            SetFloatRangeToValue(min, max, CAMERA_INVALID_GAMMA);
            return HasBothFloatPointers(min, max) && (_pGrabber != null) && (Module1.BaumerGrabber_GetGammaRange(_pGrabber, min, max) == 0);
        }

        public override float getGamma()
        {
            float gamma;
            return (_pGrabber != null && Module1.BaumerGrabber_GetGamma(_pGrabber, &gamma) == 0) ? gamma : CAMERA_INVALID_GAMMA;
        }

        // Upload the look-up table in parts, reporting the progress; the upload is aborted when the progress callback returns 0.
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setLookUpTable(ushort[] lut, LookupTableProgress progress)
        {
            if (_pGrabber == null)
            {
                return false;
            }
            if (lut == null)
            {
                // No table: the camera's table is switched off
                return setLookUpTableEnabled(false);
            }
            // The table is sent in at most 16 parts. For 4096 entries, partSize is 256, and
            // progress reports 0, 6, 12 and so on, from first*100/length truncated, before each
            // part.
            int partSize = (lut.Length + 15) / 16;
            fixed (ushort* pLut = lut)
            {
                // An empty table gives partSize 0 and no iterations. Nothing is sent, and progress
                // still reports 100.
                for (int first = 0; first < lut.Length; first += partSize)
                {
                    // A progress result of 0 aborts before the next part. Parts already sent stay
                    // in the camera.
                    if (progress != null && progress(first * 100 / lut.Length) == 0)
                    {
                        return false;
                    }
                    // The last part is shortened to the entries left. For 10 entries, partSize is
                    // 1, so ten one-value parts are sent.
                    if (Module1.BaumerGrabber_SetLookUpTableValues(_pGrabber, first, pLut + first, Math.Min(partSize, lut.Length - first)) != 0)
                    {
                        return false;
                    }
                }
            }
            if (progress != null)
            {
                // 100 is reported only after every part was accepted. Its return value is not
                // checked.
                progress(100);
            }
            return true;
        }

        public override double getCameraTemperature(bool* bSafeLimitExceeded)
        {
            double temperature;
            *bSafeLimitExceeded = false;
            if (_pGrabber != null && Module1.BaumerGrabber_GetTemperature(_pGrabber, &temperature, bSafeLimitExceeded) == 0)
            {
                return temperature;
            }
            return CAMERA_TEMP_UNKNOWN;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getTriggerDelayRange(double* pMin, double* pMax, double* pIncrement)
        {
            SetDoubleRangeToValue(pMin, pMax, pIncrement, CAMERA_INVALID_DELAY);
            return HasAllDoublePointers(pMin, pMax, pIncrement) && (_pGrabber != null)
                && (Module1.BaumerGrabber_GetTriggerDelayRange(_pGrabber, pMin, pMax, pIncrement) == 0);
        }

        public override double getTriggerDelay()
        {
            double delayUs;
            // The delay comes back in microseconds as the grabber reports it. CAMERA_INVALID_DELAY
            // marks a failed read.
            return (_pGrabber != null && Module1.BaumerGrabber_GetTriggerDelay(_pGrabber, &delayUs) == 0) ? delayUs : CAMERA_INVALID_DELAY;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setTriggerDelay(double triggerDelay)
        {
            return (_pGrabber != null && Module1.BaumerGrabber_SetTriggerDelay(_pGrabber, triggerDelay) == 0);
        }

        // The auxiliary sync output is the default aux sync line (see getIoAuxSyncSourceDefaultLineName).
        public override List<string> getIoAuxSyncOutSources()
        {
            // Never returns null. A missing list becomes an empty one, unlike
            // getOutputLineSources, which returns null.
            List<string> sources = getIoLineSourcesByLine(getIoAuxSyncSourceDefaultLineName());
            return (sources != null) ? sources : new List<string>();
        }

        public override string getIoAuxSelectedSyncSource()
        {
            IoLineSettings line = getIoLineSettingsByLineName(getIoAuxSyncSourceDefaultLineName());
            // Returns an empty string, not null, when the line cannot be found.
            return (line != null) ? line.getLineSource() : string.Empty;
        }

        // Select the sync out source, keeping the line's preferred inversion.
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setIoAuxSelectedSyncSource(string source)
        {
            string lineName = getIoAuxSyncSourceDefaultLineName();
            // The source is set first. The inversion below is applied only if that succeeds, so a
            // failed source change leaves the inversion alone.
            if (!selectIoLineSource(lineName, source))
            {
                return false;
            }
            // Without cached preferred settings, success depends on the source change alone.
            return (_auxSyncOutLinePreferredSettings == null) || invertIoLine(lineName, _auxSyncOutLinePreferredSettings.isLineInverted());
        }

        public void cacheAuxSyncOutLinePreferredSettings(IoLineSettings settings)
        {
            // A clone is stored, so later edits to the caller's object do not change the inversion
            // that is re-applied.
            _auxSyncOutLinePreferredSettings = (settings != null) ? settings.createClone() : null;
        }

        public override string[] getPixelBinningModes()
        {
            return (_pGrabber != null) ? Module1.ReadStringArray(Module1.BaumerGrabber_GetPixelBinningModes(_pGrabber)) : null;
        }

        // The 2x2 mode when the camera bins 2 by 2, else the mode without binning; empty if the binning cannot be read.
        public override string getPixelBinningMode()
        {
            long binningHorizontal, binningVertical;
            string[] modes = getPixelBinningModes();
            // Both the list of modes and the scalers must be available. Otherwise an empty string
            // is returned.
            if (modes != null && getPixelBinningScalers(&binningHorizontal, &binningVertical))
            {
                // Anything other than exactly 2 by 2, such as 2 by 1, counts as no binning.
                bool bTwoByTwo = (binningHorizontal == 2) && (binningVertical == 2);
                foreach (string mode in modes)
                {
                    // The first mode whose 2x2 test matches the camera state wins. With scalers
                    // 2,2 and a list whose second entry ends in 2x2, that entry is returned. With
                    // 1,1, the first entry without that suffix is returned.
                    if (isTwoByTwoBinning(mode) == bTwoByTwo)
                    {
                        return mode;
                    }
                }
            }
            return string.Empty;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setPixelBinningMode(string mode, BinningExposureStartDelayControl* delayControl)
        {
            // The 2x2 branch stops and restarts a running capture, while the off branch changes
            // binning without stopping it.
            return isTwoByTwoBinning(mode) ? enableTwoByTwoAvgBinning(delayControl) : setPixelBinningToOff(delayControl);
        }

        //
        // IO lines
        //

        public List<IoLineSettings> getIoLineSettings()
        {
            // Builds a fresh list from the camera on every call. It is empty without a grabber,
            // and the entries are new objects rather than live views.
            List<IoLineSettings> lines = new List<IoLineSettings>();
            if (_pGrabber != null)
            {
                int nLines = Module1.BaumerGrabber_GetIoLineCount(_pGrabber);
                for (int i = 0; i < nLines; ++i)
                {
                    lines.Add(Module1.ToIoLineSettings(Module1.BaumerGrabber_GetIoLine(_pGrabber, i)));
                }
            }
            return lines;
        }

        public IoLineSettings getIoLineSettingsByLineName(string lineName)
        {
            // Re-reads all lines, then picks one by name. The result is null when no line has that
            // name.
            return IoLineSettings.findByLineName(lineName, getIoLineSettings());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isIoLineSetToInputMode(string lineName)
        {
            IoLineSettings line = getIoLineSettingsByLineName(lineName);
            return (line != null) && line.isInputLine();
        }

        // The sources selectable for the line in its current mode ("Input" or "Output").
        public List<string> getIoLineSourcesByLine(string lineName)
        {
            if (_pGrabber == null)
            {
                return null;
            }
            // The native string lives until the using block ends, which is after the grabber has
            // returned its list.
            using (CLangString name = new CLangString(lineName))
            {
                string[] sources = Module1.ReadStringArray(Module1.BaumerGrabber_GetIoLineSources(_pGrabber, name.c_str));
                return (sources != null) ? new List<string>(sources) : null;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool selectIoLineInOutMode(string lineName, string mode)
        {
            using (CLangString name = new CLangString(lineName))
            using (CLangString lineMode = new CLangString(mode))
            {
                // Both strings are created before the null check. Without a grabber, the result is
                // false and no native call is made.
                return (_pGrabber != null && Module1.BaumerGrabber_SetIoLineMode(_pGrabber, name.c_str, lineMode.c_str) == 0);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool selectIoLineSource(string lineName, string source)
        {
            using (CLangString name = new CLangString(lineName))
            using (CLangString lineSource = new CLangString(source))
            {
                return (_pGrabber != null && Module1.BaumerGrabber_SetIoLineSource(_pGrabber, name.c_str, lineSource.c_str) == 0);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool invertIoLine(string lineName, [MarshalAs(UnmanagedType.U1)] bool bInverted)
        {
            using (CLangString name = new CLangString(lineName))
            {
                return (_pGrabber != null && Module1.BaumerGrabber_SetIoLineInverted(_pGrabber, name.c_str, bInverted) == 0);
            }
        }

        // Trigger the frames by the input line with the activation selected as its source ("Off" switches the trigger off).
        [return: MarshalAs(UnmanagedType.U1)]
        public bool activateIoLineExternalInputTrigger(string lineName, string source)
        {
            using (CLangString name = new CLangString(lineName))
            using (CLangString activation = new CLangString(source))
            {
                // Arguments are converted to native strings for the call.
                // findAndActivateIoLineExternalInputTrigger passes the chosen line's configured
                // source here.
                return (_pGrabber != null && Module1.BaumerGrabber_ActivateIoLineInputTrigger(_pGrabber, name.c_str, activation.c_str) == 0);
            }
        }

        // Set a line's mode, source, inversion and (when delaying is allowed) output delay.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool setIoLineSettings(IoLineSettings line)
        {
            // Mode, source and inversion are written in that order, and the first failure stops
            // the rest. Because these calls already return false without a grabber, the delay call
            // below runs only with _pGrabber set.
            if (line == null || !selectIoLineInOutMode(line.getLineName(), line.getLineMode())
                || !selectIoLineSource(line.getLineName(), line.getLineSource())
                || !invertIoLine(line.getLineName(), line.isLineInverted()))
            {
                return false;
            }
            using (CLangString name = new CLangString(line.getLineName()))
            {
                // The delay sent depends on whether delaying is allowed for the line, as decided
                // by prepareAndValidateIoOutLineDelaySettings.
                return (Module1.BaumerGrabber_SetIoLineDelay(_pGrabber, name.c_str, line.getLineDelayUsByLineAllowsState()) == 0);
            }
        }

        // Set all lines; in the detailed view the input line configured as trigger also becomes the frame trigger.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool setIoLineSettings(List<IoLineSettings> ioLineSettings, IoLinesView ioLinesViewMode)
        {
            // Lines are written in list order. The first failing line returns false, and the lines
            // before it stay applied.
            foreach (IoLineSettings line in ioLineSettings)
            {
                if (!setIoLineSettings(line))
                {
                    return false;
                }
            }
            // The external trigger selection runs only in the detailed view and only after every
            // line was written.
            return (ioLinesViewMode != IoLinesView.Detailed) || findAndActivateIoLineExternalInputTrigger(ioLineSettings);
        }

        // Only one output line can be delayed (the camera has one delay timer): the first delayed output line of the detailed
        // view keeps its delay, the others lose it. An invalid delay entry is replaced by the line's delay in the camera.
        public void prepareAndValidateIoOutLineDelaySettings(IoLinesView ioLinesViewMode, List<IoLineSettings> ioLineSettings)
        {
            // Outside the detailed view, or when output delays are unsupported, delaying ends up
            // disallowed for every line.
            bool bDelayAllowed = (ioLinesViewMode == IoLinesView.Detailed) && isIoLinesOutputDelaySupported();
            foreach (IoLineSettings line in ioLineSettings)
            {
                // A NaN or negative delay is replaced by the camera's current delay for that line,
                // or by 0 when the camera has no such line.
                if (double.IsNaN(line.getLineDelayUs()) || line.getLineDelayUs() < 0.0)
                {
                    IoLineSettings cached = getIoLineSettingsByLineName(line.getLineName());
                    line.setLineDelayUs((cached != null) ? cached.getLineDelayUs() : 0.0);
                }
                bool bDelayed = bDelayAllowed && line.isDelayedOutputLine();
                line.setLineDelayingAllowed(bDelayed);
                // After the first delayed line is granted, bDelayAllowed becomes false. Example:
                // if lines A and C are delayed outputs, A keeps its delay and C loses it.
                bDelayAllowed &= !bDelayed;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool setIoOutputDelayTimerToOff(string timerName)
        {
            using (CLangString name = new CLangString(timerName))
            {
                // Both the timer name and the null check are handled here. A missing grabber gives
                // false.
                return (_pGrabber != null && Module1.BaumerGrabber_SetIoOutputDelayTimerOff(_pGrabber, name.c_str) == 0);
            }
        }

        // The user output bit line carries the FPS signal (twin of enableLaserOutputIoLine).
        public IoLineSettings enableUserOutputBitIoLine([MarshalAs(UnmanagedType.U1)] bool bEnabled, List<IoLineSettings> ioLineSettings)
        {
            // Edits the list entry only: output mode, source UserOutput1 or Off, not inverted, no
            // delay. Unlike enableLaserOutputIoLine, it returns null implicitly through the lookup
            // result.
            IoLineSettings ioSettings = IoLineSettings.findByLineName(kUserOutBitIOLine, ioLineSettings);
            if (ioSettings != null)
            {
                ioSettings.setLineMode(@"Output");
                ioSettings.setLineSource(bEnabled ? kUserOutBitSource : @"Off");
                ioSettings.setLineInverted(false);
                ioSettings.setLineDelayingAllowed(false);
            }
            return ioSettings;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isUserOutputBitIoLineEnable(List<IoLineSettings> ioLineSettings)
        {
            IoLineSettings ioSettings = IoLineSettings.findByLineName(kUserOutBitIOLine, ioLineSettings);
            // Exact, case-sensitive comparison with kUserOutBitSource.
            return (ioSettings != null) && ioSettings.getLineSource().Equals(kUserOutBitSource);
        }

        // Program the FPS signal : one pulse on the user output bit per N frames at the frame rate.
        private void doUpdateCameraFpsOutBitSignal(double fps)
        {
            if (_pGrabber != null)
            {
                // The generator turns the new frame rate into a decimation count, which the
                // grabber uses to pulse the user output once per that many frames.
                Module1.BaumerGrabber_SetUserOutputPulseDecimation(_pGrabber, _fpsSignalGen.updateFrameDecimation(fps));
            }
        }

        private void logExposureStartDelayRegValueToAppLogFile(BinningExposureStartDelayControl* delayControl)
        {
            // Without a control structure, nothing is logged.
            if (delayControl != null)
            {
                // Logs the register value together with its default and binning values, so the log
                // shows which delay the binning change left in place.
                Log.log("Baumer binning: exposure start delay register = " + delayControl->_exposureStartDelayRegValue
                    + " (default " + delayControl->_exposureStartDelayDefault + ", binning " + delayControl->_exposureStartDelayBinning + ")");
            }
        }

        #region "Callbacks"

        private unsafe void onLogMessage(
            sbyte* pMessage
            )
        {
            // Messages are dropped when the pointer is null or no log window is attached.
            if (pMessage != null)
            {
                if (_logWindow != null)
                {
                    _logWindow.logMsg(@"BaumerGrabber: " + new String(pMessage));
                }
            }
        }

        private unsafe void onImageCaptured(
            void* pImgPtr,
            ulong timestamp,
            int width, 
            int height, 
            int bitsPerColChannel,
            int effectSupport
            )
        {
            // Bits are rounded up to whole bytes. 8 bits give 1 byte and 12 bits give 2, from 1.5
            // rounded up.
            double bytesPerMono8bitColChannel = Math.Ceiling(bitsPerColChannel * 0.125);

            // TimeBase ignores the camera value. The first frame after a reset gets DateTime.Now,
            // and later frames get that base plus the stopwatch time elapsed.
            DateTime timeStamp = _timeBase.getCurrentTimestamp(timestamp);

            // The shared _imgProcParams object is overwritten for each frame before
            // processCapturedImage reads it.
            _imgProcParams._timeStamp = timeStamp;
            _imgProcParams._pImg = pImgPtr;
            _imgProcParams._width = width;
            _imgProcParams._height = height;
            _imgProcParams._bpp = bitsPerColChannel;
            _imgProcParams._bytesPerPxl = (int)bytesPerMono8bitColChannel;
            // Frames from this grabber are always passed on as grayscale.
            _imgProcParams._bGrayscale = true;

            // check if host cpu flip/mirror is required...
            if ((effectSupport & 1)/*flip ability active*/ != 0)
            {
                _imgProcParams._bFlip = false; // do not flip image at CPU level. it's done by GPU
            }
            else // flip it at the CPU level
            {
                // The CPU flip follows the flag stored by setFlip, which is set only when the
                // grabber did not take the setting.
                _imgProcParams._bFlip = _bFlip;
            }

            if ((effectSupport & 2)/*mirror ability active*/ != 0)
            {
                _imgProcParams._bMirror = false; // do not mirror image at CPU level. it's done by GPU
            }
            else // mirror it at the CPU level
            {
                _imgProcParams._bMirror = _bMirror;
            }

            // No extra argument is passed with the frame.
            processCapturedImage(_imgProcParams, null);
        }

        #endregion
    }
}
