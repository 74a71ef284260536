/*
 * Converts CameraSettings to and from per-model keys. getCameraSettingsFields flattens an object
 * into field name and text pairs, and SaveCameraSettings prefixes them with cameraSettingKey and
 * writes them in one locked pass. applyCameraSettings reads them back over an existing object and
 * leaves each field whose key is absent or unparsable as it was. GetCameraSettings layers the
 * user's values over the model defaults using one snapshot of the keys, then adds values kept
 * under separate keys. Numbers use the invariant locale both ways.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXVAVIO
{
    // Camera settings of each camera model: the model's defaults (CAM_DEFAULT_<model>_...) and the user's
    // settings (CAM_USER_<model>_...) in the main configuration, or the user's settings in an exported file.
    public partial class AppConfig
    {
        // The settings of a model: the defaults overridden by the user's settings when bUser is set. Without
        // saved settings of the model: new settings when bDefaultsIfMissing is set, else null.
        public CameraSettings GetCameraSettings(string model, bool bUser, string fileName, bool bDefaultsIfMissing)
        {
            // This takes one snapshot of all keys. A missing main file reads as empty, but a named
            // export file must exist, or File.ReadAllLines throws.
            Dictionary<string, string> values = readSettings(fileName, fileName == null);
            CameraSettings settings = new CameraSettings(model);
            // The defaults are applied first and the user's values second, so a field set in both
            // ends with the user's value. bFound is true if either pass met any key of the model.
            bool bFound = applyCameraSettings(values, model, false, settings);
            if (bUser)
            {
                bFound |= applyCameraSettings(values, model, true, settings);
            }
            if (!bFound && !bDefaultsIfMissing)
            {
                return null;
            }
            // These two values are always read from the main configuration, even when fileName
            // names an export file.
            settings._ioLinesView = loadIoLinesViewMode();
            // This overwrites any LOOK_UP_TABLE_ENABLED value applied from the model keys above.
            settings._lookUpTableEnabled = isEnabled(CAM_LOOK_UP_TABLE_ENABLED, false); // set by the image adjustment
            FpsSignalSettings fpsSignal = settings._fpsSignalSettings;
            if (fpsSignal != null)
            {
                string enabled, limit;
                double fpsLimit;
                // The FPS signal keys come from the FpsSignalSettings object and are looked up as
                // given, without the model prefix.
                if (values.TryGetValue(fpsSignal.getEnableValueSettingsKey(), out enabled))
                {
                    // Only "true", in any case and with spaces trimmed, enables the signal; any
                    // other saved text disables it.
                    fpsSignal.setEnabled(enabled.Trim().Equals(kTrue, StringComparison.OrdinalIgnoreCase));
                }
                // A limit that is absent or does not parse with the invariant locale leaves the
                // current limit unchanged.
                if (values.TryGetValue(fpsSignal.getLimitValueSettingsKey(), out limit)
                    && double.TryParse(limit, getFloatParseStyles(), getDefaultNumberLocale(), out fpsLimit))
                {
                    fpsSignal.setFpsLimit(fpsLimit);
                }
            }
            return settings;
        }

        // Saves the user's settings (bUser) or the model's defaults, into the main configuration or a file
        public void SaveCameraSettings(CameraSettings settings, bool bUser, string fileName)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> field in getCameraSettingsFields(settings))
            {
                // For example, model "ABC-1" with bUser true and field GAIN gives the key
                // CAM_USER_ABC_1_GAIN.
                values[cameraSettingKey(settings._modelName, bUser, field.Key)] = field.Value;
            }
            // bCreateIfMissing lets a new export file be created. In an existing file only the
            // matching keys are replaced and all other lines are kept.
            writeSettings(values, fileName, true);
        }

        public void SaveCameraSettings(CameraSettings settings)
        {
            // Saves the user's values into the main configuration.
            SaveCameraSettings(settings, true, null);
        }

        // The Hikrobot exposure / offset delay pairs and strobe duration of a model
        public void loadHikRoboticsExposureOffsetDelayAndStrobeDuration(string model, string fileName, bool bCreateIfMissing, CameraSettings settings)
        {
            // These HIK_ keys are separate from the CAM_USER_/CAM_DEFAULT_ fields of the same
            // names that SaveCameraSettings writes.
            string key = "HIK_" + encodeModelName(model) + "_";
            string delays = ReadSetting(key + "EXPOSURE_OFFSET_DELAYS", fileName, bCreateIfMissing);
            if (string.IsNullOrWhiteSpace(delays))
            {
                delays = HikExposureOffsetDelaySetting.getDefaultExposureOffsetDelaySetting(model);
            }
            // The stored value is the delays parsed and written back with settingsToString, not
            // the raw text from the file or the model default.
            settings._exposureOffsetDelays = HikExposureOffsetDelaySetting.settingsToString(HikExposureOffsetDelaySetting.parseFromString(delays));
            int durationUs;
            // An absent or non-integer duration leaves the field unchanged.
            if (int.TryParse(ReadSetting(key + "STROBE_LINE_DURATION_US", fileName, bCreateIfMissing), out durationUs))
            {
                settings._strobeLineDurationUs = durationUs;
            }
        }

        private List<KeyValuePair<string, string>> getCameraSettingsFields(CameraSettings s)
        {
            CultureInfo nfi = getDefaultNumberLocale();
            List<KeyValuePair<string, string>> f = new List<KeyValuePair<string, string>>();
            // Bools become true/false; everything else goes through Convert.ToString with the
            // invariant locale. For example, a gain of 1.5 becomes "1.5", and a null string
            // becomes an empty value.
            Action<string, object> add = (name, value) => f.Add(new KeyValuePair<string, string>(name,
                                    value is bool ? ((bool)value ? kTrue : kFalse) : Convert.ToString(value, nfi)));
            add("SHUTTER_TIME", s._shutterTime);
            add("TRIGGER_ON", s._triggerOn);
            add("TRIGGER_MODE", s._triggerMode);
            add("TRIGGER_POLARITY", s._triggerPolarity);
            add("TRIGGER_DELAY_US", s._triggerDelayUs);
            // The ROI is one value of four numbers separated by ';', and it is read back only when
            // all four parse as integers.
            add("ROI", string.Join(";", s._roiX0, s._roiY0, s._roiX1, s._roiY1));
            add("BIT_DEPTH", s._bitDepth);
            add("BINNING", s._binning);
            add("GAIN", s._gain);
            add("GAMMA", s._gamma);
            // This is saved under the model keys too, although GetCameraSettings then replaces it
            // with CAM_LOOK_UP_TABLE_ENABLED.
            add("LOOK_UP_TABLE_ENABLED", s._lookUpTableEnabled);
            add("FORMAT", s._format);
            add("PIXEL_FORMAT_NAME", s._pixelFormatName);
            add("MODE", s._mode);
            add("MODE_BEFORE_ROI", s._modeBeforeROI);
            add("VIDEO_MODE_NAME", s._videoModeName);
            add("FLIP", s._flip);
            add("MIRROR", s._mirror);
            add("USE_RECONNECT", s._useCameraReConnect);
            add("RECONNECT_INTERVAL", s._cameraReConnectInterval);
            add("TARGET_FPS", s._targetFps);
            add("OUT_TRIGGER_SOURCE", s._outTriggerSource);
            add("OUT_TRIGGER_INVERTED", s._outTriggerLineInverted);
            add("GPIO_LINE_ONE_IS_OUTPUT", s._gpioLineOneIsOutput);
            add("LASER_IO_OUTPUT_ENABLED", s._laserIoOutputLineEnabled);
            add("AUX_SYNC_OUT_SOURCE", s._auxSyncOutLineSource);
            add("EXPOSURE_START_DELAY_DEFAULT", s._exposureStartDelayDefault);
            add("EXPOSURE_START_DELAY_BINNING", s._exposureStartDelayBinning);
            add("EXPOSURE_OFFSET_DELAYS", s._exposureOffsetDelays);
            add("STROBE_LINE_DURATION_US", s._strobeLineDurationUs);
            add("LASER_IO_DELTA_OFFSET_DELAY", s._laserIoLineDeltaOffsetDelay);
            add("LASER_IO_DELTA_DELAY_MINUS_DISABLE", s._laserIoLineDeltaDelayMinusDisable);
            add("LASER_IO_DELTA_DELAY_PLUS_MAX", s._laserIoLineDeltaDelayPlusMax);
            List<string> lines = new List<string>();
            // A null list is saved as an empty IO_LINES value, which reads back as an empty list,
            // not null.
            foreach (IoLineSettings line in s._ioLineSettings ?? new List<IoLineSettings>())
            {
                // Each entry has six '|'-separated parts: name, mode, source, the delay in
                // round-trip form, inverted, and delaying allowed. The bools are written as
                // True/False, which bool.Parse accepts on reading.
                lines.Add(string.Join("|", line.getLineName(), line.getLineMode(), line.getLineSource(),
                                      line.getLineDelayUs().ToString("R", nfi), line.isLineInverted(), line.isLineDelayingAllowed()));
            }
            add("IO_LINES", string.Join(";", lines));
            // Without timer settings no TIMER_ keys are written, so TIMER_ values saved earlier
            // for the model stay in the file.
            if (s._timerSettings != null)
            {
                add("TIMER_NAME", s._timerSettings.getTimerName());
                add("TIMER_TRIGGER_ACTIVATION", s._timerSettings.getTimerTriggerActivation());
                add("TIMER_TRIGGER_SOURCE", s._timerSettings.getTimerTriggerSource());
                add("TIMER_DELAY", s._timerSettings.getTimerDelay());
                add("TIMER_DURATION", s._timerSettings.getTimerDuration());
            }
            return f;
        }

        // Applies the saved fields of a model to the settings; true if any was saved
        private bool applyCameraSettings(Dictionary<string, string> values, string model, bool bUser, CameraSettings s)
        {
            CultureInfo nfi = getDefaultNumberLocale();
            bool bFound = false;
            // Every lookup that finds its key sets bFound, even if the value then fails to parse.
            Func<string, string> get = name =>
            {
                string value;
                if (values.TryGetValue(cameraSettingKey(model, bUser, name), out value))
                {
                    bFound = true;
                    return value;
                }
                return null;
            };
            // A missing or unparsable number returns the given default, which is the field's
            // current value, so the field stays as it was.
            Func<string, double, double> num = (name, def) =>
            {
                double value;
                string text = get(name);
                return (text != null && double.TryParse(text, getFloatParseStyles(), nfi, out value)) ? value : def;
            };
            // bool.TryParse ignores case and surrounding spaces, so " TRUE " reads as true; any
            // other text keeps the default.
            Func<string, bool, bool> flag = (name, def) =>
            {
                bool value;
                string text = get(name);
                return (text != null && bool.TryParse(text, out value)) ? value : def;
            };
            s._shutterTime = num("SHUTTER_TIME", s._shutterTime);
            // Integer fields are cast from the parsed double, which truncates: a saved "2.9"
            // becomes 2.
            s._triggerOn = (int)num("TRIGGER_ON", s._triggerOn);
            s._triggerMode = (int)num("TRIGGER_MODE", s._triggerMode);
            s._triggerPolarity = (int)num("TRIGGER_POLARITY", s._triggerPolarity);
            s._triggerDelayUs = num("TRIGGER_DELAY_US", s._triggerDelayUs);
            // A missing ROI splits into one empty part, which fails the length check and keeps the
            // current ROI.
            string[] roi = (get("ROI") ?? "").Split(';');
            int x0, y0, x1, y1;
            if (roi.Length == 4 && int.TryParse(roi[0], out x0) && int.TryParse(roi[1], out y0)
                && int.TryParse(roi[2], out x1) && int.TryParse(roi[3], out y1))
            {
                s._roiX0 = x0; s._roiY0 = y0; s._roiX1 = x1; s._roiY1 = y1;
            }
            s._bitDepth = (int)num("BIT_DEPTH", s._bitDepth);
            // String fields take the saved text as it is, including an empty string, and fall back
            // only when the key is absent.
            s._binning = get("BINNING") ?? s._binning;
            s._gain = num("GAIN", s._gain);
            s._gamma = num("GAMMA", s._gamma);
            s._lookUpTableEnabled = flag("LOOK_UP_TABLE_ENABLED", s._lookUpTableEnabled);
            s._format = (int)num("FORMAT", s._format);
            s._pixelFormatName = get("PIXEL_FORMAT_NAME") ?? s._pixelFormatName;
            s._mode = (int)num("MODE", s._mode);
            s._modeBeforeROI = (int)num("MODE_BEFORE_ROI", s._modeBeforeROI);
            s._videoModeName = get("VIDEO_MODE_NAME") ?? s._videoModeName;
            s._flip = (int)num("FLIP", s._flip);
            s._mirror = (int)num("MIRROR", s._mirror);
            s._useCameraReConnect = flag("USE_RECONNECT", s._useCameraReConnect);
            s._cameraReConnectInterval = (int)num("RECONNECT_INTERVAL", s._cameraReConnectInterval);
            s._targetFps = num("TARGET_FPS", s._targetFps);
            s._outTriggerSource = get("OUT_TRIGGER_SOURCE") ?? s._outTriggerSource;
            s._outTriggerLineInverted = flag("OUT_TRIGGER_INVERTED", s._outTriggerLineInverted);
            s._gpioLineOneIsOutput = flag("GPIO_LINE_ONE_IS_OUTPUT", s._gpioLineOneIsOutput);
            s._laserIoOutputLineEnabled = flag("LASER_IO_OUTPUT_ENABLED", s._laserIoOutputLineEnabled);
            s._auxSyncOutLineSource = get("AUX_SYNC_OUT_SOURCE") ?? s._auxSyncOutLineSource;
            // The uint casts truncate as well: "12.7" becomes 12.
            s._exposureStartDelayDefault = (uint)num("EXPOSURE_START_DELAY_DEFAULT", s._exposureStartDelayDefault);
            s._exposureStartDelayBinning = (uint)num("EXPOSURE_START_DELAY_BINNING", s._exposureStartDelayBinning);
            s._exposureOffsetDelays = get("EXPOSURE_OFFSET_DELAYS") ?? s._exposureOffsetDelays;
            s._strobeLineDurationUs = (int)num("STROBE_LINE_DURATION_US", s._strobeLineDurationUs);
            s._laserIoLineDeltaOffsetDelay = (int)num("LASER_IO_DELTA_OFFSET_DELAY", s._laserIoLineDeltaOffsetDelay);
            s._laserIoLineDeltaDelayMinusDisable = (int)num("LASER_IO_DELTA_DELAY_MINUS_DISABLE", s._laserIoLineDeltaDelayMinusDisable);
            s._laserIoLineDeltaDelayPlusMax = (int)num("LASER_IO_DELTA_DELAY_PLUS_MAX", s._laserIoLineDeltaDelayPlusMax);
            // When IO_LINES is present, the saved list replaces the current one entirely. Entries
            // without exactly six parts are skipped.
            string ioLines = get("IO_LINES");
            if (ioLines != null)
            {
                s._ioLineSettings = new List<IoLineSettings>();
                foreach (string line in ioLines.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] v = line.Split('|');
                    if (v.Length == 6)
                    {
                        // bool.Parse and double.Parse throw on bad text, so a six-part entry with
                        // an unreadable value ends the whole load with an exception.
                        IoLineSettings io = new IoLineSettings(v[0], v[1], v[2], bool.Parse(v[4]));
                        io.setLineDelayUs(double.Parse(v[3], getFloatParseStyles(), nfi));
                        io.setLineDelayingAllowed(bool.Parse(v[5]));
                        s._ioLineSettings.Add(io);
                    }
                }
            }
            // Timer fields are read only when TIMER_NAME is present. An existing timer object is
            // updated in place; otherwise a new one is created.
            if (get("TIMER_NAME") != null)
            {
                CameraTimerSettings timer = s._timerSettings ?? new CameraTimerSettings();
                timer.setTimerName(get("TIMER_NAME"));
                timer.setTimerTriggerActivation(get("TIMER_TRIGGER_ACTIVATION") ?? timer.getTimerTriggerActivation());
                timer.setTimerTriggerSource(get("TIMER_TRIGGER_SOURCE") ?? timer.getTimerTriggerSource());
                timer.setTimerDelay(num("TIMER_DELAY", timer.getTimerDelay()));
                timer.setTimerDuration(num("TIMER_DURATION", timer.getTimerDuration()));
                s._timerSettings = timer;
            }
            return bFound;
        }
    }
}
