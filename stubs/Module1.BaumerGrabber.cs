// Stand-in for the program's native Baumer camera wrapper (Module1.BaumerGrabber_*, a C++ library on the Baumer SDK that
// is not available here), working on one simulated VCXU-15M camera (BaumerSimulatedCamera). As in the wrapper, functions
// returning int give 0 for yes/success; strings are zero-terminated ANSI strings.
using System;
using System.Runtime.InteropServices;
using IXVAVIO;

internal partial class Module1
{
	private static unsafe BaumerTimerSettings* _ioAuxSyncConfig = null;

	private static unsafe BaumerSimulatedCamera cam(BaumerGrabber* g)
	{
		return (BaumerSimulatedCamera)GCHandle.FromIntPtr(g->_device).Target;
	}

	private static int ok(bool bOk)
	{
		return bOk ? 0 : 1;
	}

	//
	// Grabber and device
	//

	internal static unsafe int BaumerGrabber_Create(BaumerGrabber* g, IntPtr logCallback, IntPtr imageCallback)
	{
		*g = new BaumerGrabber();
		g->_device = GCHandle.ToIntPtr(GCHandle.Alloc(new BaumerSimulatedCamera(logCallback, imageCallback)));
		return 0;
	}

	internal static unsafe void BaumerGrabber_Destroy(BaumerGrabber* g)
	{
		GCHandle handle = GCHandle.FromIntPtr(g->_device);
		((BaumerSimulatedCamera)handle.Target).destroy();
		handle.Free();
		g->_device = IntPtr.Zero;
	}

	internal static unsafe int BaumerGrabber_ScanDevices(BaumerGrabber* g)
	{
		// This always finds the simulated camera. A real scan finds only cameras attached to the
		// host.
		cam(g)._bFound = true;
		return 0;
	}

	internal static unsafe NativeStd.NamedValueVector* BaumerGrabber_GetDeviceNames(BaumerGrabber* g)
	{
		BaumerSimulatedCamera c = cam(g);
		string[] names = c._bFound ? new string[] { BaumerSimulatedCamera.kModel + " - " + BaumerSimulatedCamera.kSerialNumber } : new string[0];
		return c.vector("devices", names, null);
	}

	internal static unsafe int BaumerGrabber_OpenDevice(BaumerGrabber* g, int index)
	{
		BaumerSimulatedCamera c = cam(g);
		if (!c._bFound || index != 0)
		{
			return 1;
		}
		c._bOpen = true;
		c.log("device " + BaumerSimulatedCamera.kModel + " opened");
		return 0;
	}

	internal static unsafe void BaumerGrabber_CloseDevice(BaumerGrabber* g)
	{
		BaumerSimulatedCamera c = cam(g);
		c.stop();
		c._bOpen = false;
	}

	internal static unsafe int BaumerGrabber_StartDevice(BaumerGrabber* g)
	{
		BaumerSimulatedCamera c = cam(g);
		if (c._bOpen)
		{
			c.start();
		}
		return ok(c._bOpen);
	}

	internal static unsafe void BaumerGrabber_StopDevice(BaumerGrabber* g) { cam(g).stop(); }
	internal static unsafe bool BaumerGrabber_IsDeviceOpen(BaumerGrabber* g) { return cam(g)._bOpen; }
	internal static unsafe bool BaumerGrabber_IsDeviceStart(BaumerGrabber* g) { return cam(g).isRunning(); }
	internal static unsafe int BaumerGrabber_IsCameraAlive(BaumerGrabber* g) { return ok(cam(g)._bOpen); }
	internal static unsafe int BaumerGrabber_IsReconnectionSupported(BaumerGrabber* g) { return 0; }

	internal static unsafe int BaumerGrabber_RegisterCallback(BaumerGrabber* g)
	{
		lock (cam(g)) { cam(g)._bRegistered = true; }
		return 0;
	}

	internal static unsafe int BaumerGrabber_UnregisterCallback(BaumerGrabber* g)
	{
		lock (cam(g)) { cam(g)._bRegistered = false; }
		return 0;
	}

	internal static unsafe sbyte* BaumerGrabber_GetDeviceVendor(BaumerGrabber* g)
	{
		return cam(g).vector("vendor", new string[] { BaumerSimulatedCamera.kVendor }, null)->_items->_name;
	}

	internal static unsafe sbyte* BaumerGrabber_GetDeviceModel(BaumerGrabber* g)
	{
		return cam(g).vector("model", new string[] { BaumerSimulatedCamera.kModel }, null)->_items->_name;
	}

	internal static unsafe sbyte* BaumerGrabber_GetDeviceSerialNumber(BaumerGrabber* g)
	{
		return cam(g).vector("serial", new string[] { BaumerSimulatedCamera.kSerialNumber }, null)->_items->_name;
	}

	internal static unsafe int BaumerGrabber_GetTemperature(BaumerGrabber* g, double* temperature, bool* bLimitExceeded)
	{
		BaumerSimulatedCamera c = cam(g);
		*temperature = c.getTemperature();
		*bLimitExceeded = (*temperature > 70.0);
		return ok(c._bOpen);
	}

	internal static unsafe bool BaumerGrabber_IsHavingTemperatureSensor(BaumerGrabber* g) { return true; }

	//
	// Trigger
	//

	internal static unsafe int BaumerGrabber_IsTriggerSupported(BaumerGrabber* g) { return 0; }

	internal static unsafe int BaumerGrabber_SetTrigger(BaumerGrabber* g, Baumer.TriggerState state, Baumer.TriggerActivation activation)
	{
		BaumerSimulatedCamera c = cam(g);
		c._bTriggerOn = (state == Baumer.TriggerState.On);
		c._triggerActivation = activation;
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetTrigger(BaumerGrabber* g, Baumer.TriggerState* state, Baumer.TriggerActivation* activation)
	{
		BaumerSimulatedCamera c = cam(g);
		*state = c._bTriggerOn ? Baumer.TriggerState.On : Baumer.TriggerState.Off;
		*activation = c._triggerActivation;
		return 0;
	}

	internal static unsafe int BaumerGrabber_IsTriggerDelaySupport(BaumerGrabber* g) { return 0; }

	internal static unsafe int BaumerGrabber_GetTriggerDelayRange(BaumerGrabber* g, double* min, double* max, double* increment)
	{
		*min = 0.0;
		*max = 2000000.0;
		*increment = 1.0;
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetTriggerDelay(BaumerGrabber* g, double* delayUs)
	{
		*delayUs = cam(g)._triggerDelayUs;
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetTriggerDelay(BaumerGrabber* g, double delayUs)
	{
		if (delayUs < 0.0 || delayUs > 2000000.0)
		{
			return 1;
		}
		cam(g)._triggerDelayUs = delayUs;
		return 0;
	}

	//
	// Exposure, gain, gamma, look-up table
	//

	internal static unsafe bool BaumerGrabber_IsShutterSupported(BaumerGrabber* g) { return true; }

	internal static unsafe int BaumerGrabber_GetShutterRange(BaumerGrabber* g, int* min, int* max)
	{
		*min = 1;
		*max = 1000000;
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetShutterIncrement(BaumerGrabber* g, int* increment)
	{
		*increment = 1;
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetShutter(BaumerGrabber* g, int* shutterUs)
	{
		*shutterUs = cam(g)._exposureUs;
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetShutter(BaumerGrabber* g, int shutterUs)
	{
		BaumerSimulatedCamera c = cam(g);
		if (shutterUs < 1 || shutterUs > 1000000)
		{
			return 1;
		}
		lock (c) { c._exposureUs = shutterUs; c.settingsChanged(); }
		return 0;
	}

	internal static unsafe int BaumerGrabber_IsGainSupported(BaumerGrabber* g) { return 0; }

	internal static unsafe int BaumerGrabber_GetGainRange(BaumerGrabber* g, int* min, int* max)
	{
		*min = 0;
		*max = 24;
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetGain(BaumerGrabber* g, int* gain)
	{
		*gain = cam(g)._gain;
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetGain(BaumerGrabber* g, int gain)
	{
		BaumerSimulatedCamera c = cam(g);
		if (gain < 0 || gain > 24)
		{
			return 1;
		}
		lock (c) { c._gain = gain; c.settingsChanged(); }
		return 0;
	}

	internal static unsafe int BaumerGrabber_IsGammaSupported(BaumerGrabber* g) { return 0; }

	internal static unsafe int BaumerGrabber_GetGammaRange(BaumerGrabber* g, float* min, float* max)
	{
		*min = 0.25f;
		*max = 4.0f;
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetGamma(BaumerGrabber* g, float* gamma)
	{
		*gamma = cam(g)._gamma;
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetGamma(BaumerGrabber* g, float gamma)
	{
		BaumerSimulatedCamera c = cam(g);
		if (gamma < 0.25f || gamma > 4.0f)
		{
			return 1;
		}
		lock (c) { c._gamma = gamma; c.settingsChanged(); }
		return 0;
	}

	internal static unsafe int BaumerGrabber_IsLookUpTableSupported(BaumerGrabber* g) { return 0; }

	internal static unsafe int BaumerGrabber_SetLookUpTableValues(BaumerGrabber* g, int first, ushort* values, int count)
	{
		BaumerSimulatedCamera c = cam(g);
		if (first < 0 || count < 0 || first + count > c._lut.Length)
		{
			return 1;
		}
		lock (c)
		{
			for (int i = 0; i < count; i++)
			{
				c._lut[first + i] = values[i];
			}
			c.settingsChanged();
		}
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetLookUpTableEnabled(BaumerGrabber* g, bool bEnabled)
	{
		BaumerSimulatedCamera c = cam(g);
		lock (c) { c._bLutEnabled = bEnabled; c.settingsChanged(); }
		return 0;
	}

	//
	// Pixel format, mode, ROI, binning, reverse X/Y (mirror/flip)
	//

	internal static unsafe NativeStd.NamedValueVector* BaumerGrabber_GetFormats(BaumerGrabber* g)
	{
		return cam(g).vector("formats", BaumerSimulatedCamera.kFormatNames, new int[] { 1, 2, 3 });
	}

	internal static unsafe int BaumerGrabber_GetFormat(BaumerGrabber* g, int* format)
	{
		*format = cam(g)._format;
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetFormat(BaumerGrabber* g, int format)
	{
		BaumerSimulatedCamera c = cam(g);
		if (format < 1 || format > BaumerSimulatedCamera.kFormatBits.Length)
		{
			return 1;
		}
		lock (c) { c._format = format; c.settingsChanged(); }
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetFormatBitsPerPixel(BaumerGrabber* g, int format, int* bitsPerPixel)
	{
		if (format < 1 || format > BaumerSimulatedCamera.kFormatBits.Length)
		{
			return 1;
		}
		*bitsPerPixel = BaumerSimulatedCamera.kFormatBits[format - 1];
		return 0;
	}

	// One mode: the full sensor image (binned)
	internal static unsafe NativeStd.NamedValueVector* BaumerGrabber_GetModes(BaumerGrabber* g)
	{
		BaumerSimulatedCamera c = cam(g);
		return c.vector("modes", new string[] { c.getFullWidth() + " x " + c.getFullHeight() }, new int[] { 1 });
	}

	internal static unsafe int BaumerGrabber_GetMode(BaumerGrabber* g, int* mode)
	{
		*mode = 1;
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetMode(BaumerGrabber* g, int mode)
	{
		BaumerSimulatedCamera c = cam(g);
		if (mode != 1)
		{
			return 1;
		}
		return BaumerGrabber_SetROI(g, 0, 0, c.getFullWidth(), c.getFullHeight());
	}

	internal static unsafe int BaumerGrabber_GetModeImageSize(BaumerGrabber* g, int* width, int* height)
	{
		BaumerSimulatedCamera c = cam(g);
		*width = c.getFullWidth();
		*height = c.getFullHeight();
		return 0;
	}

	internal static unsafe int BaumerGrabber_IsROISupported(BaumerGrabber* g) { return 0; }

	internal static unsafe int BaumerGrabber_GetROIIncrement(BaumerGrabber* g, int* incX, int* incY)
	{
		*incX = BaumerSimulatedCamera.kRoiIncX;
		*incY = BaumerSimulatedCamera.kRoiIncY;
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetROI(BaumerGrabber* g, int* x, int* y, int* width, int* height)
	{
		BaumerSimulatedCamera c = cam(g);
		*x = c._roiX;
		*y = c._roiY;
		*width = c._roiWidth;
		*height = c._roiHeight;
		return 0;
	}

	// The ROI must lie in the image and follow the increments.
	internal static unsafe int BaumerGrabber_SetROI(BaumerGrabber* g, int x, int y, int width, int height)
	{
		BaumerSimulatedCamera c = cam(g);
		int incX = BaumerSimulatedCamera.kRoiIncX, incY = BaumerSimulatedCamera.kRoiIncY;
		if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > c.getFullWidth() || y + height > c.getFullHeight()
			|| x % incX != 0 || width % incX != 0 || y % incY != 0 || height % incY != 0)
		{
			return 1;
		}
		lock (c)
		{
			c._roiX = x;
			c._roiY = y;
			c._roiWidth = width;
			c._roiHeight = height;
			c.settingsChanged();
		}
		return 0;
	}

	internal static unsafe NativeStd.NamedValueVector* BaumerGrabber_GetPixelBinningModes(BaumerGrabber* g)
	{
		return cam(g).vector("binning", BaumerSimulatedCamera.kBinningModes, null);
	}

	// Changing the binning sets the full (binned) image as ROI and the exposure start delay of the binning.
	private static unsafe int setBinning(BaumerGrabber* g, int binning, BinningExposureStartDelayControl* delayControl)
	{
		BaumerSimulatedCamera c = cam(g);
		lock (c)
		{
			c._binning = binning;
			c._roiX = 0;
			c._roiY = 0;
			c._roiWidth = c.getFullWidth();
			c._roiHeight = c.getFullHeight();
			c.settingsChanged();
		}
		if (delayControl != null)
		{
			delayControl->_exposureStartDelayRegValue = (binning == 2) ? delayControl->_exposureStartDelayBinning : delayControl->_exposureStartDelayDefault;
		}
		return 0;
	}

	internal static unsafe int BaumerGrabber_EnableAvgBinningInTwoDim(BaumerGrabber* g, BinningExposureStartDelayControl* delayControl)
	{
		return setBinning(g, 2, delayControl);
	}

	internal static unsafe int BaumerGrabber_SetPixelBinningOff(BaumerGrabber* g, BinningExposureStartDelayControl* delayControl)
	{
		return setBinning(g, 1, delayControl);
	}

	internal static unsafe int BaumerGrabber_GetPixelBinningScalers(BaumerGrabber* g, long* horizontal, long* vertical)
	{
		*horizontal = cam(g)._binning;
		*vertical = cam(g)._binning;
		return 0;
	}

	// The camera reverses X and Y itself ("0": the host's effect is inactive)
	internal static unsafe int BaumerGrabber_IsMirrorEffectInternallyInactive(BaumerGrabber* g) { return 0; }
	internal static unsafe int BaumerGrabber_IsFlipEffectInternallyInactive(BaumerGrabber* g) { return 0; }

	internal static unsafe int BaumerGrabber_SetMirrorEffect(BaumerGrabber* g, bool bMirror)
	{
		lock (cam(g)) { cam(g)._bReverseX = bMirror; }
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetFlipEffect(BaumerGrabber* g, bool bFlip)
	{
		lock (cam(g)) { cam(g)._bReverseY = bFlip; }
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetMirrorEffect(BaumerGrabber* g, bool* bMirror)
	{
		*bMirror = cam(g)._bReverseX;
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetFlipEffect(BaumerGrabber* g, bool* bFlip)
	{
		*bFlip = cam(g)._bReverseY;
		return 0;
	}

	//
	// Frame rate
	//

	internal static unsafe int BaumerGrabber_IsTargetFrameRateSettable(BaumerGrabber* g) { return 0; }
	internal static unsafe int BaumerGrabber_IsFrameRateEnumerable(BaumerGrabber* g) { return 0; }

	internal static unsafe int BaumerGrabber_GetTargetFrameRateLimits(BaumerGrabber* g, double* min, double* max, double* increment)
	{
		*min = BaumerSimulatedCamera.kMinFps;
		*max = cam(g).getMaxFps();
		*increment = 0.000001;
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetTargetFrameRate(BaumerGrabber* g, double* fps)
	{
		*fps = cam(g)._fps;
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetTargetFrameRate(BaumerGrabber* g, double fps)
	{
		BaumerSimulatedCamera c = cam(g);
		lock (c)
		{
			if (fps < BaumerSimulatedCamera.kMinFps || fps > c.getMaxFps())
			{
				return 1;
			}
			c._fps = fps;
		}
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetUserOutputPulseDecimation(BaumerGrabber* g, int frameDecimation)
	{
		cam(g)._userOutputPulseDecimation = frameDecimation;
		return 0;
	}

	//
	// IO lines: Line0 input, Line1 and Line2 (the output line) outputs, Line3 the GPIO (input or output)
	//

	internal static unsafe int BaumerGrabber_IsOutputLineControllable(BaumerGrabber* g) { return 0; }
	internal static unsafe int BaumerGrabber_IsOutputLineInvertable(BaumerGrabber* g) { return 0; }
	internal static unsafe int BaumerGrabber_IsOutputIoLinesDelayingSupported(BaumerGrabber* g) { return 0; }
	internal static unsafe bool BaumerGrabber_IsIoAuxSyncOutSupported(BaumerGrabber* g) { return true; }

	internal static unsafe int BaumerGrabber_SetOutputLineInvertStatus(BaumerGrabber* g, bool bInvert)
	{
		cam(g)._lines[2]._bInverted = bInvert;
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetGpioOneIsOutput(BaumerGrabber* g, bool bIsOutput)
	{
		BaumerSimulatedCamera c = cam(g);
		setNativeString(&c._lines[3]._mode, bIsOutput ? "Output" : "Input");
		setNativeString(&c._lines[3]._source, "Off");
		return 0;
	}

	internal static unsafe int BaumerGrabber_GetIoLineCount(BaumerGrabber* g)
	{
		return BaumerSimulatedCamera.kLineNames.Length;
	}

	internal static unsafe BaumerIoLine* BaumerGrabber_GetIoLine(BaumerGrabber* g, int index)
	{
		return cam(g)._lines + index;
	}

	private static unsafe string[] getIoLineSources(BaumerIoLine* line)
	{
		return new string(line->_mode).Equals("Input") ? BaumerSimulatedCamera.kInputSources : BaumerSimulatedCamera.kOutputSources;
	}

	internal static unsafe NativeStd.NamedValueVector* BaumerGrabber_GetIoLineSources(BaumerGrabber* g, sbyte* lineName)
	{
		BaumerSimulatedCamera c = cam(g);
		int idx = c.findLine(lineName);
		return c.vector("sources", (idx < 0) ? new string[0] : getIoLineSources(c._lines + idx), null);
	}

	// A line of fixed direction keeps its mode; a new mode switches the line's source off.
	internal static unsafe int BaumerGrabber_SetIoLineMode(BaumerGrabber* g, sbyte* lineName, sbyte* mode)
	{
		BaumerSimulatedCamera c = cam(g);
		int idx = c.findLine(lineName);
		string newMode = new string(mode);
		if (idx < 0 || !(newMode.Equals("Input") || newMode.Equals("Output"))
			|| (BaumerSimulatedCamera.kLineFixedModes[idx] != null && !BaumerSimulatedCamera.kLineFixedModes[idx].Equals(newMode)))
		{
			return 1;
		}
		if (!new string(c._lines[idx]._mode).Equals(newMode))
		{
			setNativeString(&c._lines[idx]._mode, newMode);
			setNativeString(&c._lines[idx]._source, "Off");
		}
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetIoLineSource(BaumerGrabber* g, sbyte* lineName, sbyte* source)
	{
		BaumerSimulatedCamera c = cam(g);
		int idx = c.findLine(lineName);
		if (idx < 0 || Array.IndexOf(getIoLineSources(c._lines + idx), new string(source)) < 0)
		{
			return 1;
		}
		setNativeString(&c._lines[idx]._source, source);
		return 0;
	}

	internal static unsafe int BaumerGrabber_SetIoLineInverted(BaumerGrabber* g, sbyte* lineName, bool bInverted)
	{
		BaumerSimulatedCamera c = cam(g);
		int idx = c.findLine(lineName);
		if (idx < 0)
		{
			return 1;
		}
		c._lines[idx]._bInverted = bInverted;
		return 0;
	}

	// Output lines can be delayed (by the delay timer); inputs cannot.
	internal static unsafe int BaumerGrabber_SetIoLineDelay(BaumerGrabber* g, sbyte* lineName, double delayUs)
	{
		BaumerSimulatedCamera c = cam(g);
		int idx = c.findLine(lineName);
		if (idx < 0 || delayUs < 0.0 || (delayUs > 0.0 && new string(c._lines[idx]._mode).Equals("Input")))
		{
			return 1;
		}
		c._lines[idx]._delayUs = delayUs;
		return 0;
	}

	// The input line triggers the frames on the edge given as its source; "Off" switches the trigger off.
	internal static unsafe int BaumerGrabber_ActivateIoLineInputTrigger(BaumerGrabber* g, sbyte* lineName, sbyte* activation)
	{
		BaumerSimulatedCamera c = cam(g);
		int idx = c.findLine(lineName);
		string edge = new string(activation);
		if (idx < 0 || !new string(c._lines[idx]._mode).Equals("Input") || Array.IndexOf(BaumerSimulatedCamera.kInputSources, edge) < 0)
		{
			return 1;
		}
		setNativeString(&c._lines[idx]._source, edge);
		c._triggerSource = BaumerSimulatedCamera.kLineNames[idx];
		c._bTriggerOn = !edge.Equals("Off");
		c._triggerActivation = edge.Equals("FallingEdge") ? Baumer.TriggerActivation.FallingEdge : Baumer.TriggerActivation.RisingEdge;
		return 0;
	}

	//
	// Timers
	//

	internal static unsafe BaumerTimerSettings* BaumerGrabber_GetIoOutputDelayTimerSettings(BaumerGrabber* g)
	{
		return cam(g)._timerDefaults;
	}

	internal static unsafe BaumerTimerSettings* BaumerGrabber_CacheActualTimerCameraSettings(BaumerGrabber* g)
	{
		return cam(g)._timerCache;
	}

	internal static unsafe int BaumerGrabber_SetIoOutputDelayTimerOff(BaumerGrabber* g, sbyte* timerName)
	{
		BaumerSimulatedCamera c = cam(g);
		if (!new string(timerName).Equals(new string(c._timerCache->_name)))
		{
			return 1;
		}
		setNativeString(&c._timerCache->_triggerSource, "Off");
		return 0;
	}

	// The sync output configuration of the cameras: its default source line
	internal static unsafe BaumerTimerSettings* BaumerGrabber_GetIoAuxSyncConfig()
	{
		if (_ioAuxSyncConfig == null)
		{
			_ioAuxSyncConfig = BaumerSimulatedCamera.newTimerSettings("Timer1", "RisingEdge", "Line1", 0.0, 1000.0);
		}
		return _ioAuxSyncConfig;
	}
}
