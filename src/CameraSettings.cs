/*
 * Holds one camera's configuration as public fields, with helpers that work on them. The
 * constructor fills in starting values for each vendor, picking Hik or VCX values by whether the
 * model is in HikCameraControl.kKnownHikCameraModels. Clone builds a separate object with its own
 * strings, I/O line list, FPS signal settings and timer settings. Every I/O line helper goes
 * through findIoLineSettingsByName, so it acts only on a line already in _ioLineSettings and
 * returns false when the name is not there. The out-trigger helpers keep _outTriggerSource and
 * _outTriggerLineInverted next to the matching line, and the ToString helpers turn stored codes
 * into display text.
 */
using System;
using System.Collections.Generic;

namespace IXVAVIO
{
   public partial class CameraSettings
   {
      /// <summary>
      /// Starts as IoLinesView.Laser; isUsingSimplifiedIoView and isUsingDetailedIoView both read
      /// it.
      /// </summary>
      public IoLinesView _ioLinesView;

      /// <summary>
      /// Starting values read by the constructor. They are mutable statics, so a change is shared
      /// by all instances and affects only objects constructed afterwards.
      /// </summary>
      public static Int32 GLOBAL_INITIAL_SHUTTER_TIME = 3;
      public static double GLOBAL_INITIAL_FRAME_RATE_HIK = 25; //fps
      public static double GLOBAL_INITIAL_FRAME_RATE_VCX = 30; //fps

      /// <summary>
      /// Reconnect intervals for _cameraReConnectInterval, chosen by the same Hik check as the
      /// frame rates.
      /// </summary>
      public static Int32 GLOBAL_INITIAL_RE_CONNECT_TIME_HIK = 10;
      public static Int32 GLOBAL_INITIAL_RE_CONNECT_TIME_VCX = 1;

      /*model name*/
      public String _modelName;
      public String _vendor;
      public String _serialNumber;
      public double _shutterTime;
      public Int32 _triggerOn;
      public Int32 _triggerMode;
      public Int32 _triggerPolarity;
      public double _triggerDelayUs;
      /// <summary>
      /// Corners of the region of interest; updateRoiSettings stores the start as the position and
      /// the end as position plus size.
      /// </summary>
      public Int32 _roiX0, _roiY0, _roiX1, _roiY1;
      public Int32 _bitDepth;
      public String _binning;

      public double _gain;
      public double _gamma;
      public Boolean _lookUpTableEnabled;
      public Int32 _format;
      public String _pixelFormatName;
      public Int32 _mode;
      public Int32 _modeBeforeROI;
      public String _videoModeName;
      public Int32 _flip;
      public Int32 _mirror;
      public Boolean _useCameraReConnect;
      public Int32 _cameraReConnectInterval;

      /// <summary>
      /// Starts at the vendor frame rate: 25 for a known Hik model, 30 otherwise.
      /// </summary>
      public double _targetFps;

      public String _outTriggerSource;
      public Boolean _outTriggerLineInverted;
      public Boolean _gpioLineOneIsOutput;
      public Boolean _laserIoOutputLineEnabled;

      public String _auxSyncOutLineSource;
      /// <summary>
      /// Per-line settings searched by name. The constructor starts it empty, so the line helpers
      /// return false until entries are added.
      /// </summary>
      public List<IoLineSettings> _ioLineSettings;

      public IoLineSettings _ioDefaultAuxSyncOutLineSettings;

      /* sync trigger exposureStartDelayDefault */
      public uint _exposureStartDelayDefault;
      public uint _exposureStartDelayBinning;
      public FpsSignalSettings _fpsSignalSettings;
      public String _exposureOffsetDelays;
      public int _strobeLineDurationUs;

      public int _laserIoLineDeltaOffsetDelay;
      public int _laserIoLineDeltaDelayMinusDisable;
      public int _laserIoLineDeltaDelayPlusMax;

      /// <summary>
      /// Null until set. Null counts as undefined in isCameraTimerSettingsUndefined and gives an
      /// empty timer name.
      /// </summary>
      public CameraTimerSettings _timerSettings;

      // New settings of a camera model with the global initial values (the camera's own values are set by getAndPrepareGlobalDefaultCameraSettings).
      public CameraSettings(String model)
      {
         // Any model not found in the known Hik list takes the VCX frame rate and reconnect
         // interval.
         bool bHik = Array.IndexOf(HikCameraControl.kKnownHikCameraModels, model) >= 0;
         _ioLinesView = IoLinesView.Laser;
         _modelName = model;
         _vendor = String.Empty;
         _serialNumber = String.Empty;
         _binning = String.Empty;
         _pixelFormatName = String.Empty;
         _videoModeName = String.Empty;
         _shutterTime = GLOBAL_INITIAL_SHUTTER_TIME;
         _targetFps = bHik ? GLOBAL_INITIAL_FRAME_RATE_HIK : GLOBAL_INITIAL_FRAME_RATE_VCX;
         _cameraReConnectInterval = bHik ? GLOBAL_INITIAL_RE_CONNECT_TIME_HIK : GLOBAL_INITIAL_RE_CONNECT_TIME_VCX;
         // Gain and gamma start at the invalid markers defined by AbstractCameraControll, not at
         // zero.
         _gain = AbstractCameraControll.CAMERA_INVALID_GAIN;
         _gamma = AbstractCameraControll.CAMERA_INVALID_GAMMA;
         _outTriggerSource = String.Empty;
         _auxSyncOutLineSource = String.Empty;
         _ioLineSettings = new List<IoLineSettings>();
         _ioDefaultAuxSyncOutLineSettings = new IoLineSettings();
         // Takes the model's own FPS signal defaults, or the general defaults renamed to this
         // model.
         _fpsSignalSettings = FpsSignalSettings.getDefaultSettings(model);
         _exposureOffsetDelays = String.Empty;
         _timerSettings = null;
      }

      public String getNameOfCameraTimerOrEmpty()
      {
         // Reads the field once, so the null check and the call use the same object.
         CameraTimerSettings timerSettings = _timerSettings;
         return timerSettings != null ? timerSettings.getTimerName() : String.Empty;
      }

      public bool isCameraTimerSettingsUndefined()
      {
         var timerSettings = _timerSettings;
         // True when there are no timer settings, or when the timer lacks a name, a trigger
         // activation or a trigger source.
         return !(timerSettings != null && !timerSettings.isUndefined());
      }

      public CameraSettings Clone()
      {
         // Building from the model gives the clone a fresh I/O line list and fresh default objects
         // before the assignments below overwrite them. Fields are copied one by one, so any new
         // field must be added here too, or the clone keeps the constructor's value.
         CameraSettings cloned_settings = new CameraSettings(_modelName);

         cloned_settings._ioLinesView = this._ioLinesView;

         // A null string among these comes out as an empty string in the clone.
         cloned_settings._modelName = _modelName != null ? String.Copy(_modelName) : String.Empty;
         cloned_settings._vendor = _vendor != null ? String.Copy(_vendor) : String.Empty;
         cloned_settings._serialNumber = _serialNumber != null ? String.Copy(_serialNumber) : String.Empty;
         cloned_settings._binning = _binning != null ? String.Copy(_binning) : String.Empty;

         cloned_settings._bitDepth = _bitDepth;
         cloned_settings._flip = _flip;
         cloned_settings._format = _format;
         cloned_settings._pixelFormatName = _pixelFormatName != null ? String.Copy(_pixelFormatName) : String.Empty;
         cloned_settings._gain = _gain;
         cloned_settings._gamma = _gamma;
         cloned_settings._lookUpTableEnabled = _lookUpTableEnabled;
         cloned_settings._mirror = _mirror;
         cloned_settings._mode = _mode;
         cloned_settings._modeBeforeROI = _modeBeforeROI;
         cloned_settings._videoModeName = _videoModeName != null ? String.Copy(_videoModeName) : String.Empty;
         cloned_settings._roiX0 = _roiX0;
         cloned_settings._roiX1 = _roiX1;
         cloned_settings._roiY0 = _roiY0;
         cloned_settings._roiY1 = _roiY1;
         cloned_settings._shutterTime = _shutterTime;
         cloned_settings._triggerMode = _triggerMode;
         cloned_settings._triggerOn = _triggerOn;
         cloned_settings._triggerPolarity = _triggerPolarity;
         cloned_settings._triggerDelayUs = _triggerDelayUs;
         cloned_settings._useCameraReConnect = _useCameraReConnect;
         cloned_settings._cameraReConnectInterval = _cameraReConnectInterval;
         cloned_settings._targetFps = _targetFps;
         cloned_settings._outTriggerSource = _outTriggerSource != null ? String.Copy(_outTriggerSource) : String.Empty;
         cloned_settings._outTriggerLineInverted = _outTriggerLineInverted;
         cloned_settings._gpioLineOneIsOutput = _gpioLineOneIsOutput;
         cloned_settings._laserIoOutputLineEnabled = _laserIoOutputLineEnabled;
         cloned_settings._auxSyncOutLineSource = String.Copy(_auxSyncOutLineSource);

         // Each entry is added as its own createClone result, so adding or removing lines on the
         // clone leaves the original list unchanged.
         foreach (var e in this._ioLineSettings)
         {
             cloned_settings._ioLineSettings.Add(e.createClone());
         }

         cloned_settings._ioDefaultAuxSyncOutLineSettings = this._ioDefaultAuxSyncOutLineSettings.createClone();
         cloned_settings._exposureStartDelayDefault = this._exposureStartDelayDefault;
         cloned_settings._exposureStartDelayBinning = this._exposureStartDelayBinning;

         // The copy constructor gives the clone its own FPS signal object with the same model,
         // limit and enabled flag.
         cloned_settings._fpsSignalSettings = new FpsSignalSettings(this._fpsSignalSettings);
         cloned_settings._exposureOffsetDelays = String.Copy(this._exposureOffsetDelays);
         cloned_settings._strobeLineDurationUs = this._strobeLineDurationUs;

         cloned_settings._laserIoLineDeltaOffsetDelay = this._laserIoLineDeltaOffsetDelay;
         cloned_settings._laserIoLineDeltaDelayMinusDisable = this._laserIoLineDeltaDelayMinusDisable;
         cloned_settings._laserIoLineDeltaDelayPlusMax = this._laserIoLineDeltaDelayPlusMax;

         CameraTimerSettings settings = this._timerSettings;
         CameraTimerSettings clonedTimerSettings;
         // A missing timer stays missing rather than becoming an empty timer.
         if (settings != null)
         {
             clonedTimerSettings = settings.createClone();
         }
         else
         {
             clonedTimerSettings = null;
         }

         cloned_settings._timerSettings = clonedTimerSettings;

         return cloned_settings;
      }

      public void updateRoiSettings(RoiProperty roi)
      {
         // Example: hpos 100, vpos 50, hsize 640, vsize 480 give corners (100, 50) and (740, 530).
         this._roiX0 = roi.hpos;
         this._roiY0 = roi.vpos;
         this._roiX1 = roi.hsize + roi.hpos;
         this._roiY1 = roi.vsize + roi.vpos;
      }

      public bool isUsingSimplifiedIoView()
      {
         return IoLinesView.Laser == this._ioLinesView;
      }

      public bool isUsingDetailedIoView()
      {
         return _ioLinesView == IoLinesView.Detailed;
      }

      public String syncModeToString()
      {
         // Any nonzero trigger flag counts as external sync.
         return this._triggerOn != 0 ? "External" : "Internal";
      }

      public String syncPolarityToString()
      {
         // Any nonzero polarity reads as rising edge; zero reads as falling edge.
         return this._triggerPolarity != 0 ? "Rising edge" : "Falling edge";
      }

      public String syncOutToString()
      {
         return this._auxSyncOutLineSource;
      }

      public String laserIoOutputEnabledToString()
      {
         return this._laserIoOutputLineEnabled ? "Enabled" : "Disabled";
      }

      public String roiSettingsToString()
      {
         // With the corners from the updateRoiSettings example, this gives "(100, 50)-(740, 530)".
         return coordinatesToString(this._roiX0, this._roiY0) + "-" + coordinatesToString(this._roiX1, this._roiY1);
      }

      public String coordinatesToString(int x, int y)
      {
         return "(" + x.ToString() + ", " + y.ToString() + ")";
      }

      public unsafe BinningExposureStartDelayControl* getExposureStartDelayControlValues(BinningExposureStartDelayControl* getControl)
      {
         // The caller supplies the memory behind getControl. The two stored delays are passed to
         // Module1.FillBinningExposureStartDelays, and the same pointer is handed back.
         Module1.FillBinningExposureStartDelays(getControl, _exposureStartDelayDefault, _exposureStartDelayBinning);
         return getControl;
      }

      public bool setOutTriggerIoLineSource(String lineName, String source)
      {
         // A null or empty source changes nothing and returns false.
         if (!String.IsNullOrEmpty(source))
         {
            // The field is written before the line lookup, so it keeps the new source even when
            // the named line is missing and false is returned.
            this._outTriggerSource = source;

            IoLineSettings ioLine = this.findIoLineSettingsByName(lineName);
            if (ioLine == null)
            {
               return false;
            }

            ioLine.setLineSource(source);

            return true;
         }

         return false;
      }

      public bool setOutTriggerIoLineInverted(String lineName, bool bInverted)
      {
         // Updated before the lookup, so it changes even when the line is not found.
         this._outTriggerLineInverted = bInverted;

         IoLineSettings ioLine = this.findIoLineSettingsByName(lineName);
         if (ioLine == null)
         {
            return false;
         }

         ioLine.setLineInverted(bInverted);

         return true;
      }

      public bool syncOutTriggerIoLineSettings(String lineName)
      {
         IoLineSettings ioLine = this.findIoLineSettingsByName(lineName);
         if (ioLine == null)
         {
            return false;
         }

         // Copies in the opposite direction to the setters above: the line's current source and
         // inversion become the out-trigger fields.
         this._outTriggerSource = ioLine.getLineSource();
         this._outTriggerLineInverted = ioLine.isLineInverted();

         return true;
      }

      public bool setIoLineInverted(bool bInverted, String ioLineName)
      {
         IoLineSettings ioLine = this.findIoLineSettingsByName(ioLineName);
         if (ioLine == null)
         {
            return false;
         }

         ioLine.setLineInverted(bInverted);
         return true;
      }

      public bool setIoLineInOutMode(String mode, String ioLineName)
      {
         IoLineSettings ioLine = this.findIoLineSettingsByName(ioLineName);
         if (ioLine == null)
         {
            return false;
         }

         ioLine.setLineMode(mode);

         return true;
      }

      public bool setIoLineSource(String source, String ioLineName)
      {
         IoLineSettings ioLine = this.findIoLineSettingsByName(ioLineName);
         if (ioLine == null)
         {
            return false;
         }


         ioLine.setLineSource(source);
         return true;
      }

      public bool setIoLineOutDelay(double outDelayUs, String ioLineName)
      {
         IoLineSettings ioLine = this.findIoLineSettingsByName(ioLineName);
         if (ioLine == null)
         {
            return false;
         }

         ioLine.setLineDelayUs(outDelayUs);

         return true;
      }

      public bool setIoLineSettings(IoLineSettings ioLine)
      {
         if (ioLine == null)
         {
            return false;
         }

         // Matches by the incoming object's name and copies its values onto the stored entry; the
         // passed object itself is not kept.
         IoLineSettings ioLineSettings = this.findIoLineSettingsByName(ioLine.getLineName());
         if (ioLineSettings == null)
         {
            return false;
         }

         ioLineSettings.setLineMode(ioLine.getLineMode());
         ioLineSettings.setLineSource(ioLine.getLineSource());
         ioLineSettings.setLineInverted(ioLine.isLineInverted());
         ioLineSettings.setLineDelayUs(ioLine.getLineDelayUs());
         ioLineSettings.setLineDelayingAllowed(ioLine.isLineDelayingAllowed());

         return true;
      }

      public bool setIoLineSettingsIgnoreOutDelay(IoLineSettings ioLine)
      {
         if (ioLine == null)
         {
            return false;
         }

         IoLineSettings ioLineSettings = this.findIoLineSettingsByName(ioLine.getLineName());
         if (ioLineSettings == null)
         {
            return false;
         }

         // Same as setIoLineSettings, except that the stored delay and delaying-allowed flag are
         // left as they were.
         ioLineSettings.setLineMode(ioLine.getLineMode());
         ioLineSettings.setLineSource(ioLine.getLineSource());
         ioLineSettings.setLineInverted(ioLine.isLineInverted());

         return true;
      }

      public IoLineSettings findIoLineSettingsByName(String lineName)
      {
         if (this._ioLineSettings != null)
         {
            // Returns the first entry whose name equals lineName; a null list or no match gives
            // null.
            foreach (IoLineSettings iolineSettings in this._ioLineSettings)
            {
               if (iolineSettings.getLineName().Equals(lineName))
               {
                  return iolineSettings;
               }
            }
         }

         return null;
      }
   }
}
