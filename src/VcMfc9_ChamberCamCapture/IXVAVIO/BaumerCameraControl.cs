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
        public static string kLaserOutIOLine = "Line2";
        public static string kUserOutBitIOLine = "Line1";

        BaumerGrabber* _pGrabber;

        string _cachedCameraModel;

        // logging delegate
        public unsafe delegate void LogMessageCallback(sbyte* pMessage);
        LogMessageCallback _logMessageCallback;

        // image captured delegate
        public unsafe delegate void ImageCapturedCallback(void* pImgPtr, ulong timestamp, int width, int height, int bitsPerColChannel, int effectSupport);
        ImageCapturedCallback _imgCapturedCallback;

        TimeBase _timeBase;

        FpsSignal _fpsSignalGen;

        bool _bFlip;
        bool _bMirror;

        public BaumerCameraControl(FpsCounter fpsCounter, DiagnosticLog diagnosticsLog) : base(fpsCounter, diagnosticsLog)
        {
            _pGrabber = null;
            _cachedCameraModel = string.Empty;
            _timeBase = new TimeBase();

            _fpsSignalGen = new FpsSignal();

            _bFlip = false;
            _bMirror = false;

            bool bInitializationSuccessful = false;
            try
            {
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
            if (_bdisposing)
            {
                try
                {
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

        private void DisposeManaged()
        {
            _imgCapturedCallback = null;
            if (_pGrabber != null)
            {
                Module1.BaumerGrabber_Destroy(_pGrabber);
                Module1.delete(_pGrabber, 216);
            }
            _pGrabber = null;
        }

        private void DisposeUnmanaged()
        {
            _imgCapturedCallback = null;
        }
        #endregion

        public override void UnInitLibrary()
        {
            if (_pGrabber != null)
            {
                Module1.BaumerGrabber_Destroy(_pGrabber);
                Module1.delete(_pGrabber, 216);
            }
            _pGrabber = null;
        }

        public override ArrayList getCameraModels()
        {
            return null;
        }

        public override void CloseCamera()
        {
            if (_pGrabber != null)
            {
                Module1.BaumerGrabber_CloseDevice(
                    _pGrabber
                    );

                loggingStopCountingCameraUpTime(_cachedCameraFullName);
            }
            _cachedCameraFullName = string.Empty;
            _cachedCameraModel = string.Empty;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public override bool StartCamera(CaptureErrorCallback errCb)
        {
            if (_pGrabber != null)
            {
                // reset image time stamping before camera start
                _timeBase.resetCounting();
                _fpsSignalGen.reset();
                logMsg(@"Image timestamping freq = " + _timeBase.getTimeBaseFrequency() + @"Hz");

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
                _timeBase.resetCounting();
                _fpsSignalGen.reset();
            }
        }

        public override int IsCameraOpen(int camindex)
        {
            if (_pGrabber != null)
            {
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
            return @"Line 2";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isShutterSupported()
        {
            if (_pGrabber != null)
            {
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
        public override bool setGamma(float gain)
        {
            return (_pGrabber != null && Module1.BaumerGrabber_SetGamma(_pGrabber, gain) == 0);
        }

        public override string GetModeString(int Mode)
        {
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
                return (Module1.BaumerGrabber_IsTargetFrameRateSettable(_pGrabber) == 0 && Module1.BaumerGrabber_IsFrameRateEnumerable(_pGrabber) == 0);
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setTargetFrameRate(double value)
        {
            if (_pGrabber != null)
            {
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
                return Module1.BaumerGrabber_IsIoAuxSyncOutSupported(_pGrabber);
            }
            return false;
        }
        public override string getIoAuxSyncSourceDefaultLineName()
        {
            return new String(Module1.Baumer2__getTimerTriggerSourceDefaultValue_Wrapped(
                Module1.BaumerGrabber_GetIoAuxSyncConfig()
                ));
        }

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
                bool bOk = Module1.BaumerGrabber_EnableAvgBinningInTwoDim(_pGrabber, delayControl) == 0;
                logExposureStarDelayRegValueToAppLogFile(delayControl);
                return bOk;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool setPixelBinningToOff(BinningExposureStartDelayControl* delayControl)
        {
            if (_pGrabber != null)
            {
                bool bOk = Module1.BaumerGrabber_SetPixelBinningOff(_pGrabber, delayControl) == 0;
                logExposureStarDelayRegValueToAppLogFile(delayControl);
                return bOk;
            }
            return false;
        }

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
                bool bRestartCapture = IsCameraStart();
                if (bRestartCapture)
                {
                    StopCamera();
                }

                if (Module1.BaumerGrabber_EnableAvgBinningInTwoDim(_pGrabber, 
                    delayControl) != 0)
                {
                    return false;
                }
                
                logExposureStarDelayRegValueToAppLogFile(delayControl);

                if (bRestartCapture)
                {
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
            if (settings != null)
            {
                _fpsSignalGen.updateSettings(settings.getFpsLimit(), settings.isEnabled());
            }
            else
            {
                _fpsSignalGen.disable();
            }
        }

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
            return (_pGrabber != null && Module1.BaumerGrabber_IsOutputIoLinesDelayingSupported(_pGrabber) == 0);
        }

        public CameraTimerSettings getIoOutputDelayTimerDefaultSettings()
        {
            if (_pGrabber != null)
            {
                BaumerTimerSettings* pTimerCfg = Module1.BaumerGrabber_GetIoOutputDelayTimerSettings(_pGrabber);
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
                if (cfgFileSettings.isUndefined())
                {
                    return false;
                }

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

        #region "Callbacks"

        private unsafe void onLogMessage(
            sbyte* pMessage
            )
        {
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
            double bytesPerMono8bitColChannel = Math.Ceiling(bitsPerColChannel * 0.125);

            DateTime timeStamp = _timeBase.getCurrentTimestamp(timestamp);

            _imgProcParams._timeStamp = timeStamp;
            _imgProcParams._pImg = pImgPtr;
            _imgProcParams._width = width;
            _imgProcParams._heigth = height;
            _imgProcParams._bpp = bitsPerColChannel;
            _imgProcParams._bytesPerPxl = (int)bytesPerMono8bitColChannel;
            _imgProcParams._bGrayscale = true;

            // check if host cpu flip/mirror is required...
            if ((effectSupport & 1)/*flip ability active*/ != 0)
            {
                _imgProcParams._bFlip = false; // do not flip image at CPU level. it's done by GPU
            }
            else // flip it at the CPU level
            {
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

            processCapturedImage(_imgProcParams, null);
        }

        #endregion
    }
}
