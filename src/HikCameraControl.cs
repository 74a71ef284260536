/*
 * Provides a camera-control class, derived from AbstractCameraControll, in which every member
 * answers with a fixed value: boolean operations return false, list and array queries return null,
 * string queries return an empty string, numeric queries return 0, -1 or the base class's invalid
 * or unknown constants, and void members do nothing. Pointer out-parameters are never written, so
 * after a false return they still hold whatever the caller put there. To a caller the camera
 * therefore appears closed, not started and without any feature. The file also declares a struct
 * of unsigned 16-bit delay limits for laser I/O lines.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    public class HikCameraControl : AbstractCameraControll
    {
        /// <summary>
        /// Two model identifiers in a public static array; it is neither readonly nor copied on
        /// access, so any caller can change its elements.
        /// </summary>
        public static string[] kKnownHikCameraModels = new string[] { "MV-CA016-10GM", "MV-CA016-10UM" };

        /// <summary>
        /// Passes the fps counter and diagnostics log to the base constructor; the body sets no
        /// state of its own.
        /// </summary>
        public HikCameraControl(FpsCounter fpsCounter, DiagnosticLog diagnosticsLog, string hikMvsRootFolder) : base(fpsCounter, diagnosticsLog)
        {
        }

        #region *** LASER I/O LINE DELAY SETTINGS ***

        [return: MarshalAs(UnmanagedType.U1)]
        public bool setLaserIoLineExposureActiveOffsetDelays(string exposureOffsetDelays) { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool setLaserIoLineExposureActiveOffsetDelays(List<HikExposureOffsetDelaySetting> offsetDelays) { return false; }

        /// <summary>
        /// Returns false without reading through the pointer, so nothing behind it is dereferenced,
        /// even when it is null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool setLaserIoLineDeltaOffsetDelaySettings(HikLaserIoLineDelaySettings* settings) { return false; }

        /// <summary>
        /// Returns false for any delta value.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool preSetExposureDelayDelta(int delta) { return false; }

        /// <summary>
        /// The int behind delta is left unchanged; the false result tells the caller not to use it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool getLaserIoLineDeltaOffsetDelay(int* delta) { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool setLaserIoLineDeltaOffsetDelay(int delta) { return false; }

        /// <summary>
        /// Neither minValue nor maxValue is written, so both must be treated as unset after the
        /// false return.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool getLaserIoLineDeltaOffsetDelayLimits(int* minValue, int* maxValue) { return false; }

        /// <summary>
        /// Both strobe-duration setters return false for any duration, zero and negative values
        /// included.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool setOutputIoLinesStrobeDurationUs(long durationUs) { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool setOutputIoLinesStrobeDurationUsUpdateCamera(long durationUs) { return false; }

        #endregion

        #region *** CAMERA LIBRARY LEVEL FUNCTIONS ***

        /// <summary>
        /// Returns 0 on every call and initialises nothing; UnInitLibrary likewise does nothing.
        /// </summary>
        public override int InitLibrary() { return 0; }

        public override void UnInitLibrary() { }

        /// <summary>
        /// Both name and model lists come back as null, not as empty lists, so a caller must check
        /// for null before enumerating them.
        /// </summary>
        public override ArrayList getCameraNames() { return null; }

        public override ArrayList getCameraModels() { return null; }

        /// <summary>
        /// Returns an empty string for any index, negative ones included; the vendor, serial number
        /// and unique name queries below do the same.
        /// </summary>
        public override string getCameraModel(int index) { return string.Empty; }

        public override string getCameraVendor() { return string.Empty; }

        public override string getCameraSerialNumber() { return string.Empty; }

        public override string getCameraUniqueName() { return string.Empty; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OpenCamera(CameraOpenParams @params) { return false; }

        public override void CloseCamera() { }

        #endregion

        #region ** CAMERA CAPTURING LEVEL FUNCTIONS **

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool StartCamera(CaptureErrorCallback errCb) { return false; }

        public override void StopCamera() { }

        /// <summary>
        /// Returns 0 for every index, and IsCameraStart matches it by reporting false.
        /// </summary>
        public override int IsCameraOpen(int camindex) { return 0; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsCameraStart() { return false; }

        #endregion

        #region CAMERA CONFIGURATION FUNCTIONS #####

        #region > VIDEO TRIGGER / EXTERNAL TRIGGER SHUTTER MODE RELATED ...

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isTriggerSupported() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setTrigger([MarshalAs(UnmanagedType.U1)] bool on, int mode, [MarshalAs(UnmanagedType.U1)] bool polarityHigh) { return false; }

        /// <summary>
        /// Neither mode nor polarityHigh is written.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool getTriggerOn(int* mode, bool* polarityHigh) { return false; }

        #endregion

        #region > SETTINGS RELATED TO CONTROLLING THE TTL OUTPUT LINE

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isOutputLineControllable() { return false; }

        public override string[] getOutputLineSources() { return null; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setOutputLineSource(string sourceName) { return false; }

        public override string getOutputLineSource() { return string.Empty; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isOutputLineInvertable() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setOutputLineInvertStatus([MarshalAs(UnmanagedType.U1)] bool bInvert) { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getOutputLineInvertStatus() { return false; }

        public override string getOutputLineName() { return string.Empty; }

        #endregion

        #region > SHUTTER / SHUTTER MODE RELATED FUNCTIONS

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isShutterSupported() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool getShutterRange(int* min, int* max) { return false; }

        public override int getShutter() { return 0; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setShutter(int shutter) { return false; }

        public override int getShutterIncrement() { return 0; }

        #endregion

        #region > CAMERA CALLBACK SUPPORT

        /// <summary>
        /// Neither callback call registers or removes anything; both return false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool RemoveCallback() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetCallback() { return false; }

        #endregion

        #region > CAMERA PIXEL FORMAT SUPPORT

        /// <summary>
        /// Format lists are null, the current format and the bits per pixel of any format are 0,
        /// and setFormat returns false.
        /// </summary>
        public override string[] getFormatListString() { return null; }

        public override int[] getFormatListInt() { return null; }

        public override int getFormat() { return 0; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setFormat(int format) { return false; }

        public override int getBitsPerPixelByFormat(int format) { return 0; }

        #endregion

        #region > CAMERA CAPTURE MODE HANDLING

        /// <summary>
        /// Mode lists are null and getMode returns 0; getModesFullImageSize leaves xRes and yRes
        /// unwritten.
        /// </summary>
        public override string[] getModeListString() { return null; }

        public override int[] getModeListInt() { return null; }

        public override int getMode() { return 0; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool getModesFullImageSize(int* xRes, int* yRes) { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setMode(int mode) { return false; }

        #endregion

        #region > ROI SETTINGS RELATED

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isRoiSupported() { return false; }

        public override RoiProperty getRoiMaxArea() { return null; }

        public override RoiProperty getCurrentArea() { return null; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setCurrentArea(RoiProperty property) { return false; }

        #endregion

        #region > CAMERA MIRROR RELATED FUNCTIONS

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isMirror() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setMirror([MarshalAs(UnmanagedType.U1)] bool mirror) { return false; }

        #endregion

        #region > CAMERA FLIP

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isFlip() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setFlip([MarshalAs(UnmanagedType.U1)] bool flip) { return false; }

        #endregion

        #region > GAIN RELATED FUNCTIONS

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isGainSupported() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool getGainRange(int* min, int* max) { return false; }

        public override int getGain() { return CAMERA_INVALID_GAIN; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setGain(int gain) { return false; }

        #endregion

        #region > GAMMA RELATED FUNCTIONS

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isGammaSupported() { return false; }

        /// <summary>
        /// Gamma is unsupported; the range pointers are not written and getGamma returns -1.0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool getGammaRange(float* min, float* max) { return false; }

        public override float getGamma() { return -1.0f; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setGamma(float gamma) { return false; }

        #endregion

        #region > MODES STRINGIFY FUNCTION

        /// <summary>
        /// Returns an empty string for any mode number.
        /// </summary>
        public override string GetModeString(int Mode) { return string.Empty; }
        #endregion

        #region > Cleint fps measurement related functions

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isCameraAlive() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isCameraSupportsReConnection() { return false; }

        #region >> FRAME RATE CONTROL FUNCTIONS #####

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isTargetFrameRateControllable() { return false; }

        public override double getTargetFrameRate() { return CAMERA_INVALID_FPS; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setTargetFrameRate(double value) { return false; }

        /// <summary>
        /// pMin, pMax and pInc are left unwritten.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool getTargetFrameRateLimits(double* pMin, double* pMax, double* pInc) { return false; }

        public override double fineTuneTargetFrameRate(double desiredFps) { return CAMERA_INVALID_FPS; }

        public double setAndGetActualFrameRate(double desiredFps) { return CAMERA_INVALID_FPS; }

        public override double getTargetFrameRateFineTuneIncrement(double currentFps) { return CAMERA_INVALID_FPS; }

        #endregion
        #region >> CAMERAL LOOK UP TABLE / R-SHAPE RELATED FUNCTIONS #####

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isLookUpTableSupported() { return false; }

        /// <summary>
        /// The table is not sent anywhere and the progress delegate is never called.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setLookUpTable(ushort[] lut, LookupTableProgress progress) { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setLookUpTableEnabled([MarshalAs(UnmanagedType.U1)] bool bEnabled) { return false; }

        #endregion
        #region >> TEMPERATURE SENSOR RELATED FUNCTIONS

        /// <summary>
        /// Returns the base class's unknown-temperature constant and leaves bSafeLimitExceeded
        /// unwritten, so that flag must not be read as a limit warning.
        /// </summary>
        public override unsafe double getCameraTemperature(bool* bSafeLimitExceeded) { return CAMERA_TEMP_UNKNOWN; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isHavingTemperatureSensor() { return false; }

        #endregion
        #region >> TRIGGER DELAY SUPPORT

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isTriggerDelaySupported() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool getTriggerDelayRange(double* pMin, double* pMax, double* pIncrement) { return false; }

        public override double getTriggerDelay() { return (-1.0); }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setTriggerDelay(double triggerDelay) { return false; }

        #endregion
        #region >> I/O AUX SYNC OUT SUPPORT

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isIoAuxSyncOutSupported() { return false; }

        /// <summary>
        /// Returns null rather than an empty list of sync sources.
        /// </summary>
        public override List<string> getIoAuxSyncOutSources() { return null; }

        public override string getIoAuxSelectedSyncSource() { return string.Empty; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool setIoAuxSelectedSyncSource(string source) { return false; }

        #endregion
        #region >> PIXEL BINNING SUPPORT

        /// <summary>
        /// Binning modes come back as null and the current mode as an empty string; the setter
        /// ignores delayControl and returns false.
        /// </summary>
        public override string[] getPixelBinningModes() { return null; }

        public override string getPixelBinningMode() { return string.Empty; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool setPixelBinningMode(string mode, BinningExposureStartDelayControl* delayControl) { return false; }

        #endregion #<
        #endregion #<
        #endregion

        #region *** HIK CAMERA SPECIFIC PROPERTIES *** 

        #region > SHUTTER / SHUTTER MODE RELATED FUNCTIONS

        /// <summary>
        /// The float shutter reads 0.0 and setShutterAsFloat returns false for any time.
        /// </summary>
        public float getShutterAsFloat() { return (0.0f); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool setShutterAsFloat(float shutterTime) { return false; }

        #endregion

        #region > Support for quick camera open/close supprt (for PRISAVIO external camera control) *** 

        /// <summary>
        /// Quick reconnect is reported unsupported and both close and open return false; the debug
        /// setter ignores the state it is given, so isCameraAlive stays false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isQuickReconnectSupported() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool quickReconnectCloseCamera() { return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool quickReconnectOpenCamera() { return false; }

        public override void quickReconnectDebugSetCameraAliveState([MarshalAs(UnmanagedType.U1)] bool bCameraIsAlive) {  }

        #endregion

        #region > STATIC HIK RELATED FUNCTIONS <

        /// <summary>
        /// Returns 0 for every x and y, so different resolutions all encode to the same value.
        /// </summary>
        public static int encodeVideoMode(long x, long y) { return 0; }

        /// <summary>
        /// Returns 0 and writes neither x nor y.
        /// </summary>
        public static unsafe int decodeVideoMode(int mode, long* x, long* y) { return 0; }

        #endregion

        #endregion
    }

    #region RF <<

    /// <summary>
    /// Limits for exposure end and, for lines I, II, III and the Regardless group, the high-level
    /// time range and strobe delay. Each field is an unsigned 16-bit value from 0 to 65535, and the
    /// struct's default sequential layout lets it be passed by pointer, as
    /// setLaserIoLineDeltaOffsetDelaySettings takes it.
    /// </summary>
    public struct HikLaserIoLineDelaySettings
    {
        public UInt16 ExposureEndMin;
        public UInt16 ExposureEndMax;

        // Line I 
        public UInt16 LineILevelHighTimeMin;
        public UInt16 LineILevelHighTimeMax;
        public UInt16 LineIStrobeLineDelay;

        // Line II 
        public UInt16 LineIILevelHighTimeMin;
        public UInt16 LineIILevelHighTimeMax;
        public UInt16 LineIIStrobeLineDelay;

        // Line III 
        public UInt16 LineIIILevelHighTimeMin;
        public UInt16 LineIIILevelHighTimeMax;
        public UInt16 LineIIIStrobeLineDelay;

        // Line regardless select
        public UInt16 LineRegardlessLevelHighTimeMin;
        public UInt16 LineRegardlessLevelHighTimeMax;
        public UInt16 LineRegardlessStrobeLineDelay;
    }

#endregion RF >>

}
