/*
 * Start-up and helper code for a Windows Forms capture program. WinMain reads an optional instance
 * number from the command line. It then loads that instance's configuration, opens the log, checks
 * the config file, picks and applies the UI language and records the software version. After that
 * it either runs the initial setup and exits, or takes a named mutex and runs the main form,
 * returning a numeric exit code for each outcome. The other static helpers convert native camera,
 * timer and I/O line data into managed settings, build and export lookup tables, map image formats
 * to pixel sizes, translate video and timestamp names, and measure text together with its outer
 * whitespace.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Numerics;
using IXVAVIO;

internal partial class Module1
{
	// Counters that make the names of the settings log and software LUT locks unique
	internal static int settingsLogLockCounter;
	internal static int softwareLutLockCounter;

	// Seconds the user interface waits for the image player to take a command
	internal static readonly double kImagePlayerCommandTimeoutSec = 5.0;

	// Only one process of a program instance runs at a time
	internal static readonly bool kSingleProcessPerInstance = true;

	// Command line of the installer's initial setup run
	internal static unsafe readonly sbyte* kInitialSetupArgument = (sbyte*)Marshal.StringToHGlobalAnsi("-InitialSetup");

	// Start-up failure before the log could be opened
	internal static void ShowLogFileOpenError(Exception e)
	{
		MessageBox.Show("The program could not open its log file: " + e.Message, ReplaceCaptureBrandName("Capture-H"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
	}

	/// <summary>
	/// Copies the name of each native vector item into a managed array in order. An empty vector
	/// gives null rather than an empty array, so callers must check for null. The vector size is
	/// read again on every loop pass.
	/// </summary>
	internal static unsafe string[] ReadStringArray(NativeStd.NamedValueVector* modes)
	{
		if (GetVectorSize(modes) > 0ul)
		{
			string[] strArrays = new string[(int)GetVectorSize(modes)];
			for (int index = 0; (ulong)index < GetVectorSize(modes); index++)
			{
				strArrays[index] = new string(CStr(GetItemName(GetVectorItem(modes, (ulong)index))));
			}
			return strArrays;
		}
		return null;
	}

	/// <summary>
	/// Same walk as ReadStringArray, but collects each item's integer value. It also returns null
	/// for an empty vector.
	/// </summary>
	internal static unsafe int[] ReadIntArray(NativeStd.NamedValueVector* modes)
	{
		if (GetVectorSize(modes) > 0ul)
		{
			int[] intArray = new int[(int)GetVectorSize(modes)];
			for (int index = 0; (ulong)index < GetVectorSize(modes); index++)
			{
				intArray[index] = GetItemValue(GetVectorItem(modes, (ulong)index));
			}
			return intArray;
		}
		return null;
	}

	/// <summary>
	/// Builds managed settings from a native I/O line by copying its name, mode and source strings,
	/// its delay and its inversion flag. Delaying counts as allowed exactly when the delay read is
	/// above zero, so a delay of 0 gives false.
	/// </summary>
	internal static unsafe IoLineSettings ToIoLineSettings(BaumerIoLine* nativeLine)
	{
		IoLineSettings ioLineSetting = new IoLineSettings();
		ioLineSetting.setLineName(new string(CStr(GetIoLineName(nativeLine))));
		ioLineSetting.setLineMode(new string(CStr(GetIoLineMode(nativeLine))));
		ioLineSetting.setLineSource(new string(CStr(GetIoLineSource(nativeLine))));
		ioLineSetting.setLineDelayUs(GetIoLineDelayUs(nativeLine));
		ioLineSetting.setLineDelayingAllowed(GetIoLineDelayUs(nativeLine) > 0d);
		ioLineSetting.setLineInverted(IsIoLineInverted(nativeLine));
		return ioLineSetting;
	}

	/// <summary>
	/// Copies the native timer's name, trigger activation, trigger source, delay and duration into
	/// a new managed object. CopyTimerSettingsToNative does the reverse.
	/// </summary>
	internal static unsafe CameraTimerSettings ToCameraTimerSettings(BaumerTimerSettings* baumerSettings)
	{
		CameraTimerSettings cameraTimerSetting = new CameraTimerSettings();
		cameraTimerSetting.setTimerName(new string(CStr(GetTimerName(baumerSettings))));
		cameraTimerSetting.setTimerTriggerActivation(new string(CStr(GetTimerTriggerActivation(baumerSettings))));
		cameraTimerSetting.setTimerTriggerSource(new string(CStr(GetTimerTriggerSource(baumerSettings))));
		cameraTimerSetting.setTimerDelay(GetTimerDelayUs(baumerSettings));
		cameraTimerSetting.setTimerDuration(GetTimerDurationUs(baumerSettings));
		return cameraTimerSetting;
	}

	// Fills the binning exposure start delays; nothing has been read back from the camera yet
	internal static unsafe void FillBinningExposureStartDelays(BinningExposureStartDelayControl* control, uint exposureStartDelayDefault, uint exposureStartDelayBinning)
	{
		control->_exposureStartDelayDefault = exposureStartDelayDefault;
		control->_exposureStartDelayBinning = exposureStartDelayBinning;
		control->_exposureStartDelayRegValue = 0u;
	}

	internal static unsafe void CopyTimerSettingsToNative(CameraTimerSettings camSettings, BaumerTimerSettings* baumerSettings)
	{
		// The three native strings are released when this block ends, so every setter runs inside
		// it.
		using (CLangString timerName = new CLangString(camSettings.getTimerName()))
		using (CLangString triggerActivation = new CLangString(camSettings.getTimerTriggerActivation()))
		using (CLangString triggerSource = new CLangString(camSettings.getTimerTriggerSource()))
		{
			SetTimerName(baumerSettings, timerName.c_str);
			SetTimerTriggerActivation(baumerSettings, triggerActivation.c_str);
			SetTimerTriggerSource(baumerSettings, triggerSource.c_str);
			SetTimerDelayUs(baumerSettings, camSettings.getTimerDelay());
			SetTimerDurationUs(baumerSettings, camSettings.getTimerDuration());
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsPointInsideBitmap(Point point, BitmapDesc* bmpDesc)
	{
		// The bitmap's maximum coordinates are inclusive bounds: a point equal to the width or
		// height still counts as inside, while negative coordinates do not.
		Size size = BmpHelpers.getBmpMaxCoords(bmpDesc);
		return point.X >= 0 && point.Y >= 0 && point.X <= size.Width && point.Y <= size.Height;
	}

	/// <summary>
	/// Returns the text before the first separator. The result is empty when the label is blank or
	/// when the separator is missing or at index 0. For example, "3 Camera" with " " gives "3".
	/// </summary>
	internal static string GetPrefixBeforeSeparator(string itemLabel, string separator)
	{
		string str;
		if (!string.IsNullOrWhiteSpace(itemLabel) && itemLabel.IndexOf(separator) > 0)
		{
			str = itemLabel.Substring(0, itemLabel.IndexOf(separator));
		}
		else
		{
			str = string.Empty;
		}
		return str;
	}

	/// <summary>
	/// Returns the index of the first item whose text before its first space equals the prefix
	/// exactly, or -1 if there is none. An item without a space has an empty prefix, so it matches
	/// only an empty prefix.
	/// </summary>
	internal static int FindComboItemIndex(string prefix, ComboBox.ObjectCollection objects)
	{
		for (int num = 0; num < objects.Count; num++)
		{
			if (GetPrefixBeforeSeparator(objects[num].ToString(), " ").Equals(prefix))
			{
				return num;
			}
		}
		return -1;
	}

	internal static int FindComboItemIndex(string prefix, ComboBox box)
	{
		return FindComboItemIndex(prefix, box.Items);
	}

	/// <summary>
	/// Posts the report to the parent control's UI thread without waiting for it. The delegate
	/// receives the enum and the exception as its two arguments. BeginInvoke needs the parent's
	/// window handle to exist.
	/// </summary>
	internal static void ReportExceptionAsync(Enum exceptionType, Exception ex, ExceptionMessageDelegate pDelegate, Control pParent)
	{
		object[] objArray = new object[] { exceptionType, ex };
		pParent.BeginInvoke(pDelegate, objArray);
	}

	/// <summary>
	/// Tests whether the file can be opened with the given access while others may still read it,
	/// and closes the stream at once. A blank path or any exception gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryOpenFile(string fileFullPath, FileAccess desiredAccess)
	{
		// A byte flag is set on both the success and the catch path, before the finally block
		// disposes any opened stream.
		byte num;
		if (string.IsNullOrWhiteSpace(fileFullPath))
		{
			num = 0;
		}
		else
		{
			FileStream fileStream = null;
			try
			{
				try
				{
					fileStream = File.Open(fileFullPath, FileMode.Open, desiredAccess, FileShare.Read);
					num = 1;
				}
				catch (Exception)
				{
					num = 0;
				}
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Dispose();
				}
			}
		}
		return num != 0;
	}

	internal static void ShowCommandLineError(string msg, MessageBundle messages)
	{
		// The title and message text come from the localized bundle, and the rejected argument is
		// inserted into the message format.
		string str = messages.getLocalizedString("MainProgErrorTitle");
		MessageBox.Show(string.Format(messages.getLocalizedString("MainProgErrorCommandLine"), msg), ReplaceCaptureBrandName(str), MessageBoxButtons.OK, MessageBoxIcon.Hand);
	}

	/// <summary>
	/// Returns n for "-Instance n". It returns 0 for a null or empty command line or the initial
	/// setup argument alone, and -1 after showing an error for any other form. For example,
	/// "-Instance 3" gives 3, while "-Instance x" or a lone "-Instance" gives -1.
	/// </summary>
	internal static unsafe int ParseInstanceArgument(sbyte* lpCmdLine, MessageBundle messages)
	{
		if (lpCmdLine == null)
		{
			return 0;
		}
		char[] chrArray = new char[] { ' ' };
		string str2 = new string(lpCmdLine).Trim();
		if (str2.Length <= 0 || str2.Equals(new string(kInitialSetupArgument)))
		{
			return 0;
		}
		// Splitting on single spaces keeps empty entries. Two spaces between the words therefore
		// make the second entry empty, and the line is rejected.
		string[] strArrays = str2.Split(chrArray);
		if (strArrays.Length == 1)
		{
			ShowCommandLineError(strArrays[0], messages);
			return -1;
		}
		string str3 = strArrays[0].Trim();
		string str4 = strArrays[1].Trim();
		if (str3.Equals("-Instance") && str4.Length != 0)
		{
			uint num2 = 0;
			if (!uint.TryParse(str4, out num2))
			{
				ShowCommandLineError(string.Concat(string.Concat(str3, " "), str4), messages);
				return -1;
			}
			return (int)num2;
		}
		ShowCommandLineError(str3, messages);
		return -1;
	}

	/// <summary>
	/// Finds the other instance's window by its exact title, restores it with ShowWindow's restore
	/// command (9) and flashes it. Nothing happens if no window has that title.
	/// </summary>
	internal static unsafe void ActivateExistingWindow(string windowTitle)
	{
		using (CLangString cLangString = new CLangString(windowTitle))
		{
			HWND__* window = FindWindowA(0L, cLangString.c_str);
			if (window != null)
			{
				ShowWindow(window, 9);
				FlashWindow(window, 0);
			}
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasCommandLineArgument(sbyte* lpCmdLine)
	{
		string str;
		if (lpCmdLine != null)
		{
			str = new string(lpCmdLine);
		}
		else
		{
			str = "";
		}
		return str.Contains(new string(kInitialSetupArgument));
	}

	/// <summary>
	/// Returns 1 when the system ID executable check fails, 2 when recording the trial start
	/// throws, and 0 on success. The monitor and the config are disposed only on the success path,
	/// before the completion log line.
	/// </summary>
	internal static int RunInitialSetup(AppConfig config, MessageBundle messages)
	{
		int num;
		if (config.checkSysIdExe())
		{
			TrialPeriodMonitor trialPeriodMonitor = new TrialPeriodMonitor(messages);
			IDisposable disposable;
			IDisposable disposable1;
			try
			{
				trialPeriodMonitor.checkAndMemorizeStartOfTrialPeriod(config, null);
				disposable1 = trialPeriodMonitor as IDisposable;
				if (disposable1 != null)
				{
					disposable1.Dispose();
				}
				disposable = config as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			catch (Exception exception)
			{
				Log.log(string.Concat("Initial setup of cameras failed with error code! Reason: ", exception.Message));
				num = 2;
				return num;
			}
			Log.log("Initial setup phase of cameras complete.");
			num = 0;
		}
		else
		{
			num = 1;
		}
		return num;
	}

	/// <summary>
	/// Reads the saved language code. A blank code is replaced by the code matching the OS UI
	/// language (or the default), and an unsupported one by the default locale. Either replacement
	/// is written back, so later starts reuse it.
	/// </summary>
	internal static string ResolveUiLanguage(AppConfig appConfig)
	{
		string str;
		string str1;
		string str2;
		string languageCodeKey = AppConfig.LANGUAGE_CODE;
		str = appConfig.ReadSetting(languageCodeKey, null, true);
		if (!string.IsNullOrWhiteSpace(str))
		{
			if (!ActiveLocale.isLangCultureCodeSupported(str))
			{
				str = ActiveLocale.getDefaultLocaleCultureCode();
				str1 = AppConfig.LANGUAGE_CODE;
				appConfig.WriteSetting(str1, str, null, true);
			}
		}
		else
		{
			str = ActiveLocale.getLangCultureCodeByIsoLetterCodeOrDefault(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
			str2 = AppConfig.LANGUAGE_CODE;
			appConfig.WriteSetting(str2, str, null, true);
		}
		return str;
	}

	/// <summary>
	/// Uses only the OS UI language and ignores the saved setting that ResolveUiLanguage reads.
	/// </summary>
	internal static MessageBundle CreateMessageBundle()
	{
		ActiveLocale activeLocale = new ActiveLocale(ActiveLocale.getLangCultureCodeByIsoLetterCodeOrDefault(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
		return new MessageBundle(activeLocale, activeLocale.getLocalizedResources());
	}

	internal static void ShowConfigErrorDialog(string titleKey, string msgKey, MessageBundle bundle, string configFile)
	{
		string str = bundle.getLocalizedString(titleKey);
		// The brand text is replaced first, then the config file path fills the message's format
		// placeholder.
		MessageBox.Show(string.Format(ReplaceCaptureBrandName(bundle.getLocalizedString(msgKey)), configFile), ReplaceCaptureBrandName(str), MessageBoxButtons.OK, MessageBoxIcon.Hand);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ValidateMainConfigFile(AppConfig config, MessageBundle bundle)
	{
		// Checks read/write permission first, then the file contents, which are read without
		// creating an empty config. Each failure shows a dialog, logs it and returns false, which
		// makes WinMain exit with 7.
		string configFilePath = config.GetConfigFilePath();
		if (!FileAndFolderNameService.isUserAllowedToReadWriteOf(configFilePath))
		{
			ShowConfigErrorDialog("RegisterErrorTitleNoPermissions", "RegisterErrorNoPermissionsMainConfig", bundle, configFilePath);
			Log.log(string.Concat("Critical error: User does not have read/write permissions to ", configFilePath));
			return false;
		}
		string configFileContents = config.ReadConfigFile(configFilePath, true, AppConfig.ConfigFileCreatePolicy.kDoNotCreateEmptyConfig);
		if (config.isValidConfigFileContents(configFileContents))
		{
			return true;
		}
		ShowConfigErrorDialog("RegisterErrorTitleFileCorrupted", "MainErrorConfigFileCorrupted", bundle, configFilePath);
		Log.log(string.Concat("Critical error: Corrupted or empty main config file ", configFilePath));
		return false;
	}

	internal static void UpdateCaptureSoftwareVersion(AppConfig cfg)
	{
		cfg.loadCaptureSoftwareVersionOld();
		string loadedSwVersion = cfg.loadCaptureSoftwareVersion();
		string appConfigSwVersionString = IXVAVIO.Version.getAppConfigSwVersionString();
		string settingKey;
		// If the stored version is non-blank and differs from the running one, it is kept under
		// the old-version key. The current version is then written in every case.
		if (!string.IsNullOrWhiteSpace(loadedSwVersion) && !appConfigSwVersionString.Equals(loadedSwVersion))
		{
			settingKey = AppConfig.CAPTURE_SOFTWARE_VERSION_OLD;
			cfg.WriteSetting(settingKey, loadedSwVersion, null, true);
		}
		settingKey = AppConfig.CAPTURE_SOFTWARE_VERSION;
		cfg.WriteSetting(settingKey, appConfigSwVersionString, null, true);
	}

	// The program's entry: hands the command line to WinMain as the C runtime did
	[STAThread]
	internal static unsafe int Main(string[] args)
	{
		// Arguments are joined with single spaces, so quotes around arguments are not kept when
		// the instance argument is parsed.
		using (CLangString cmdLine = new CLangString(string.Join(" ", args)))
		{
			return WinMain(null, null, cmdLine.c_str, 1);
		}
	}

	[STAThread]
	internal static unsafe int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow)
	{
		// The mutex is released in the finally block only if this process created it.
		Mutex mutex = null;
		bool createdNew = false;
		bool initLoggerSuccess = false;
		try
		{
			// A bundle in the default locale is needed before any config is read, so that
			// command-line errors can be shown.
			ActiveLocale activeLocale1 = ActiveLocale.createDefaultLocale();
			MessageBundle messageBundle1 = new MessageBundle(activeLocale1, activeLocale1.getLocalizedResources());
			int num1 = ParseInstanceArgument(lpCmdLine, messageBundle1);
			if (num1 < 0)
			{
				return 1;
			}
			// Instance 0 is used when no instance argument was given. The number selects the
			// configuration and its data directory.
			AppConfig appConfig = IXVAVIO.Configuration.getMainConfiguration(num1);
			string mainExeConfigDirectory = appConfig.getProcInstanceDataFilesDirectory();
			try
			{
				Log.initLogger(mainExeConfigDirectory);
			}
			catch (Exception exception)
			{
				ShowLogFileOpenError(exception);
				return 8;
			}
			initLoggerSuccess = true;
			if (!ValidateMainConfigFile(appConfig, messageBundle1))
			{
				return 7;
			}
			string str1 = ResolveUiLanguage(appConfig);
			bool flag = false;
			ActiveLocale activeLocale;
			MessageBundle messageBundle;
			string str = activeLocale1.getActiveUiCulture().ToString();
			// If the chosen language matches the default locale, the first bundle is reused.
			// Otherwise both objects are disposed and rebuilt, and the program and thread cultures
			// are switched below.
			if (str1.Equals(str))
			{
				activeLocale = activeLocale1;
				messageBundle = messageBundle1;
				flag = true;
			}
			else
			{
				IDisposable disposable2 = messageBundle1 as IDisposable;
				if (disposable2 != null)
				{
					disposable2.Dispose();
				}
				IDisposable disposable1 = activeLocale1 as IDisposable;
				if (disposable1 != null)
				{
					disposable1.Dispose();
				}
				activeLocale = new ActiveLocale(str1);
				messageBundle = new MessageBundle(activeLocale, activeLocale.getLocalizedResources());
			}
			Log.log(string.Concat("User interface locale: ", activeLocale.ToString()));
			if (!flag)
			{
				Log.log("User interface locale: Changing the active locale, since selected locale is not the default...");
				activeLocale.changeProgramUiCultureToActiveCulture();
				activeLocale.changeThreadCultureToActiveCulture(Thread.CurrentThread);
			}
			UpdateCaptureSoftwareVersion(appConfig);
			// An initial setup run ends here with RunInitialSetup's code. It never takes the mutex
			// or shows the form.
			if (HasCommandLineArgument(lpCmdLine))
			{
				return RunInitialSetup(appConfig, messageBundle);
			}
			if (kSingleProcessPerInstance)
			{
				string mainFormTitle = Form1.getProgramMainFormTitle(num1, messageBundle);
				// The mutex is named after the main form title, which is built from the instance
				// number. An existing holder, or a failed TakeSystemMutexName, makes this run
				// restore the other window and return 2.
				mutex = new Mutex(true, mainFormTitle, out createdNew);
				if (!createdNew || !TakeSystemMutexName(mainFormTitle))
				{
					// Cleared so that the finally block neither releases nor disposes it.
					mutex = null;
					ActivateExistingWindow(mainFormTitle);
					return 2;
				}
			}
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)	// Mono refuses to set it on a running thread
				Thread.CurrentThread.ApartmentState = ApartmentState.STA;
			// Blocks until the main form closes; 0 then reports a normal exit.
			Application.Run(new Form1(num1, messageBundle));
			return 0;
		}
		catch (InvalidOperationException invalidOperationException)
		{
			// Exceptions map to exit codes 3 to 6 by type, with the general catch last.
			Log.log("Error in program", invalidOperationException);
			return 3;
		}
		catch (SynchronizationLockException synchronizationLockException)
		{
			Log.log("Error in program", synchronizationLockException);
			return 4;
		}
		catch (AccessViolationException accessViolationException)
		{
			Log.log("Access violation in program", accessViolationException);
			return 5;
		}
		catch (Exception exception2)
		{
			Log.log("Error in program", exception2);
			return 6;
		}
		finally
		{
			if (mutex != null)
			{
				try
				{
					if (createdNew)
					{
						mutex.ReleaseMutex();
					}
					mutex.Dispose();
					mutex = null;
				}
				catch (Exception exception5)
				{
					// A failure during release is logged only once the logger has been started.
					if (initLoggerSuccess)
					{
						Log.log("Program exe guard exit ERROR", exception5);
					}
				}
			}
		}
	}

	internal static PointF ToPointF(Vector2 vec)
	{
		PointF new_point = new PointF(vec.X, vec.Y);

		return new_point;
	}

	internal static Vector2 ToVector2(PointF point)
	{
		Vector2 new_vect = new Vector2(point.X, point.Y);

		return new_vect;
	}

	/// <summary>
	/// Converts both vectors to points and returns whatever setFromPoints gives for the line passed
	/// in.
	/// </summary>
	internal static Line2D SetLine2DFromVectors(Vector2 pt1, Vector2 pt2, Line2D line)
	{
		PointF point1 = Module1.ToPointF(pt1);
		PointF point2 = Module1.ToPointF(pt2);
		return line.setFromPoints(point1, point2);
	}

	/// <summary>
	/// Builds a new table where entry i takes the input entry at the truncated i × multiplier,
	/// clamped to the last index. For example, with 256 entries and multiplier 2, entry 100 takes
	/// entry 200, and entries from 128 onward take entry 255. The input table is left unchanged.
	/// </summary>
	internal static ushort[] ApplyGainToLut(ushort[] pLut, GainFunction gainModel)
	{
		ulong num2 = (ulong)(pLut.Length - 1);
		double luminanceMultiplier = gainModel.getLuminanceMultiplier();
		int length = pLut.Length;
		ushort[] item = new ushort[length];
		for (ulong num = 0ul; num < (ulong)length; num++)
		{
			ulong num1 = (ulong)(num * luminanceMultiplier);
			if (num1 > num2)
			{
				num1 = num2;
			}
			item[(int)num] = pLut[(int)num1];
		}
		return item;
	}

	/// <summary>
	/// Each segment with a non-zero loop range walks its new range from the range's min value,
	/// stepping delta/distance per index. Each result is floored and clamped into the new range.
	/// When gamma is defined, each value v becomes floor(min((v/L)^gamma × L, L)), where L is the
	/// last index. For example, with L=255, v=64 and gamma 0.5, the result is 127.
	/// </summary>
	internal static ushort[] BuildLookupTable(LUTSettings @params, GainFunction gainModel)
	{
		LUTSegment[] lUTSegments = @params.getLUTSegments();
		// Every segment writes into this one array, which is taken from the first segment.
		ushort[] lUT = lUTSegments[0].getLUT();
		double length = lUT.Length - 1;
		double num3 = 1d / length;
		double unscaledGamma = @params.getUnscaledGamma();
		bool flag = @params.isGammaDefined();
		for (int num2 = 0; num2 < lUTSegments.Length; num2++)
		{
			LUTSegment lUTSegment = lUTSegments[num2];
			ValueRange loopRange = lUTSegment.getLoopRange();
			if (loopRange.getDistance() != 0L)
			{
				ValueRange newRange = lUTSegment.getNewRange();
				long num4 = newRange.getDeltaBetweenMinMax();
				double minValue2 = newRange.getMinValue();
				long distance = loopRange.getDistance();
				int minValue1 = (int)newRange.getMinValue();
				int num1 = (int)newRange.getMaxValue();
				// Ordering the bounds lets the clamp work for a descending new range; the walk
				// itself still starts at the range's min value.
				if (num1 < minValue1)
				{
					int num5 = minValue1;
					minValue1 = num1;
					num1 = num5;
				}
				double num6 = (double)num4 / (double)distance;
				for (long minValue = loopRange.getMinValue(); minValue <= loopRange.getMaxValue(); minValue++)
				{
					int num = (int)System.Math.Floor(minValue2);
					num = System.Math.Min(num, num1);
					num = System.Math.Max(num, minValue1);
					if (flag)
					{
						double num7 = System.Math.Pow(num * num3, unscaledGamma) * length;
						num7 = System.Math.Min(num7, length);
						num = (int)System.Math.Floor(num7);
					}
					lUT[(int)minValue] = (ushort)num;
					minValue2 = num6 + minValue2;
				}
			}
		}
		// With no gain or a nominal gain, the filled table itself is returned; otherwise a new
		// table with the gain applied.
		if (gainModel != null && !gainModel.isNominalGain())
		{
			return ApplyGainToLut(lUT, gainModel);
		}
		return lUT;
	}

	internal static ushort[] BuildLookupTable(LUTSettings @params)
	{
		return BuildLookupTable(@params, null);
	}

	/// <summary>
	/// Scales a level linearly by the ratio of full-scale values and truncates. For example, 512 at
	/// 10 bits becomes 512/1023×255 ≈ 127.6, which gives 127 at 8 bits.
	/// </summary>
	internal static uint RescaleLevel(uint level, int levelBitsPerPxl, int newBitsPerPxl)
	{
		return (uint)(1d / ((1 << levelBitsPerPxl) - 1) * level * ((1 << newBitsPerPxl) - 1));
	}

	/// <summary>
	/// Overwrites the file with one line per entry: index;value;value scaled to 0–255 using the
	/// settings' bit depth. For example, at 10 bits a value of 512 writes 127 as the third field.
	/// </summary>
	internal static void ExportLutToFile(LUTSettings settings, ushort[] lut, string filePathName)
	{
		int bitsPerPixel = settings.getBitsPerPixel();
		StreamWriter streamWriter = File.CreateText(filePathName);
		if (0 < lut.Length)
		{
			double scale = 1d / ((1 << bitsPerPixel) - 1);
			for (int num = 0; num < lut.Length; num++)
			{
				uint num1 = lut[num];
				string str = ";";
				streamWriter.WriteLine(string.Concat((uint)num, str, num1, str, (uint)(num1 * scale * 255d)));
			}
		}
		streamWriter.Flush();
		streamWriter.Close();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AreMediaTypesDifferent(MediaType* e, MediaType* o)
	{
		return !AreMediaTypesEqual(e, o);
	}

	/// <summary>
	/// Swaps one fixed product label for another in text used in titles and messages. Null or empty
	/// text is returned as it is.
	/// </summary>
	internal static string ReplaceCaptureBrandName(string v)
	{
		string str;
		if (!string.IsNullOrEmpty(v))
		{
			str = v.Replace("Capture-H", "Capture-B");
		}
		else
		{
			str = v;
		}
		return str;
	}

	// Bytes per pixel of the image's format
	internal static unsafe int GetBytesPerPixel(RawImage* e)
	{
		return GetBytesPerPixel(e, e->getFormat());
	}

	/// <summary>
	/// NONE and any format not listed give 0. This overload does not read the image pointer.
	/// </summary>
	internal static unsafe int GetBytesPerPixel(RawImage* e, RawImage.RawImageFormat format)
	{
		switch (format)
		{
			case RawImage.RawImageFormat.GRAY8:
			{
				return 1;
			}
			case RawImage.RawImageFormat.GRAY16:
			{
				return 2;
			}
			case RawImage.RawImageFormat.RGB8:
			{
				return 3;
			}
			case RawImage.RawImageFormat.RGBA8:
			{
				return 4;
			}
			case RawImage.RawImageFormat.YUV411:
			{
				return 6;
			}
			case RawImage.RawImageFormat.YUV422:
			{
				return 8;
			}
			case RawImage.RawImageFormat.NONE:
			{
				return 0;
			}
		}
		return 0;
	}

	internal static unsafe int GetPixelBitDepth(RawImage* e)
	{
		return GetPixelBitDepth(e, e->getFormat());
	}

	/// <summary>
	/// Gives 16 for GRAY16 and for any format above RGBA8 up to YUV422, and 8 otherwise. Which
	/// formats fall in that span depends on the enum's numeric order.
	/// </summary>
	internal static unsafe int GetPixelBitDepth(RawImage* e, RawImage.RawImageFormat format)
	{
		int num;
		if (format != RawImage.RawImageFormat.GRAY16 && (format <= RawImage.RawImageFormat.RGBA8 || format > RawImage.RawImageFormat.YUV422))
		{
			num = 8;
		}
		else
		{
			num = 16;
		}
		return num;
	}

	/// <summary>
	/// Maps the sign of the value: 0 gives none, positive gives increasing, negative gives
	/// decreasing.
	/// </summary>
	internal static SequenceDirection ToSequenceDirection(int value)
	{
		SequenceDirection sequenceDirection;
		if (value == 0)
		{
			sequenceDirection = SequenceDirection.kNone;
		}
		else if (value > 0)
		{
			sequenceDirection = SequenceDirection.kIncreasing;
		}
		else
		{
			sequenceDirection = SequenceDirection.kDecreasing;
		}
		return sequenceDirection;
	}

	// Bitwise or of two serial port event masks
	internal static uint CombineEventMasks(uint a, uint b)
	{
		return a | b;
	}

	/// <summary>
	/// Adds the ring, DSR and CTS event bits for each line enabled in the settings, keeping the
	/// bits already in the mask.
	/// </summary>
	internal static uint ApplySerialEventMask(SerialPortSettings settings, uint eventMask)
	{
		if (settings.isRingIndicatorEnabled())
		{
			eventMask = CombineEventMasks(eventMask, WinSerialPort.EV_RING);
		}
		if (settings.isDsrPinEnabled())
		{
			eventMask = CombineEventMasks(eventMask, WinSerialPort.EV_DSR);
		}
		if (settings.isCtsPinEnabled())
		{
			eventMask = CombineEventMasks(eventMask, WinSerialPort.EV_CTS);
		}
		return eventMask;
	}

	/// <summary>
	/// Accepts "millisec" or "microsec" in any case and with outer whitespace. Anything else, blank
	/// included, gives undefined.
	/// </summary>
	internal static TimestampResolution ParseTimestampResolution(string resolutionName)
	{
		TimestampResolution timestampResolution;
		if (string.IsNullOrWhiteSpace(resolutionName))
		{
			timestampResolution = TimestampResolution.kUndefined;
		}
		else
		{
			resolutionName = resolutionName.Trim();
			if ("millisec".Equals(resolutionName, StringComparison.InvariantCultureIgnoreCase))
			{
				timestampResolution = TimestampResolution.kMilliseconds;
			}
			else if ("microsec".Equals(resolutionName, StringComparison.InvariantCultureIgnoreCase))
			{
				timestampResolution = TimestampResolution.kMicroSeconds;
			}
			else
			{
				timestampResolution = TimestampResolution.kUndefined;
			}
		}
		return timestampResolution;
	}

	/// <summary>
	/// Any value other than microseconds, undefined included, is named as milliseconds.
	/// </summary>
	internal static string GetTimestampResolutionName(TimestampResolution resolution)
	{
		string str;
		if (resolution != TimestampResolution.kMicroSeconds)
		{
			str = "millisec";
		}
		else
		{
			str = "microsec";
		}
		return str;
	}

	/// <summary>
	/// The patterns differ only in fraction digits: three for milliseconds and six for
	/// microseconds. Undefined gets the millisecond pattern.
	/// </summary>
	internal static string GetTimestampFormat(TimestampResolution resolution)
	{
		string str;
		if (resolution != TimestampResolution.kMicroSeconds)
		{
			str = "yyyyMMdd-HHmmssfff";
		}
		else
		{
			str = "yyyyMMdd-HHmmssffffff";
		}
		return str;
	}

	internal static TimestampResolution GetDefaultTimestampResolution()
	{
		return TimestampResolution.kMilliseconds;
	}

	/// <summary>
	/// Counts whitespace characters from the start. An all-whitespace string gives its full length,
	/// and null or empty gives 0.
	/// </summary>
	internal static int CountLeadingWhitespace(string txt)
	{
		int num1;
		if (txt != null && txt.Length > 0)
		{
			int num = 0;
			while (char.IsWhiteSpace(txt[num]))
			{
				num = num + 1;
				if (num >= txt.Length)
				{
					break;
				}
			}
			num1 = num;
		}
		else
		{
			num1 = 0;
		}
		return num1;
	}

	/// <summary>
	/// Counts whitespace characters back from the end, with the same null, empty and all-whitespace
	/// results as CountLeadingWhitespace.
	/// </summary>
	internal static int CountTrailingWhitespace(string txt)
	{
		int num2;
		if (txt != null && txt.Length > 0)
		{
			int num = txt.Length - 1;
			int num1 = 0;
			while (char.IsWhiteSpace(txt[num]))
			{
				num1 = num1 + 1;
				num = num + -1;
				if (num < 0)
				{
					break;
				}
			}
			num2 = num1;
		}
		else
		{
			num2 = 0;
		}
		return num2;
	}

	internal static int CountOuterWhitespace(string txt)
	{
		// For an all-whitespace string, each character is counted by both helpers, so "  " gives
		// 4.
		return CountTrailingWhitespace(txt) + CountLeadingWhitespace(txt);
	}

	/// <summary>
	/// Measures the text with the typographic format. When the text has outer whitespace, one
	/// hyphen's measured width is added per whitespace character; the height stays that of the
	/// text.
	/// </summary>
	internal static SizeF MeasureTextWithPadding(string txt, Font font, Graphics g)
	{
		float num = (float)(CountTrailingWhitespace(txt) + CountLeadingWhitespace(txt));
		PointF pointF;
		SizeF sizeF;
		double num2;
		PointF pointF1;
		PointF pointF2;
		if (num > 0f)
		{
			Point point2 = new Point(0, 0);
			pointF2 = point2;
			SizeF sizeF1 = g.MeasureString(txt, font, pointF2, StringFormat.GenericTypographic);
			Point point3 = new Point(0, 0);
			pointF1 = point3;
			SizeF sizeF2 = g.MeasureString("-", font, pointF1, StringFormat.GenericTypographic);
			num2 = ((double)sizeF2.Width * (double)num);
			sizeF = new SizeF((float)((double)sizeF1.Width + num2), sizeF1.Height);
		}
		else
		{
			Point point4 = new Point(0, 0);
			pointF = point4;
			sizeF = g.MeasureString(txt, font, pointF, StringFormat.GenericTypographic);
		}
		return sizeF;
	}

	// Centers the form on its owner, or on its screen when it has none
	internal static void CenterOnOwner(Form form)
	{
		Rectangle area = (form.Owner != null) ? form.Owner.Bounds : Screen.FromControl(form).WorkingArea;
		form.StartPosition = FormStartPosition.Manual;
		// Uses integer halving. A form larger than the area gets a negative offset and extends
		// past both sides.
		form.Location = new Point(area.X + (area.Width - form.Width) / 2, area.Y + (area.Height - form.Height) / 2);
	}

	/// <summary>
	/// Returns null until the form's window handle exists, so calling it does not force the handle
	/// to be created. Flag 2 asks for the nearest monitor.
	/// </summary>
	internal static unsafe HMONITOR__* GetFormMonitor(Form form)
	{
		if (form.IsHandleCreated)
		{
			IntPtr handle = form.Handle;
			return MonitorFromWindow((HWND__*)handle.ToPointer(), 2u);
		}
		return null;
	}

	/// <summary>
	/// Only WebM and uncompressed AVI are known; any other value throws.
	/// </summary>
	internal static string GetVideoFileExtension(VideoFormat format)
	{
		if (format == VideoFormat.kVp8VideoInWebM)
		{
			return ".webm";
		}
		if (format != VideoFormat.kUncompressedAvi)
		{
			throw new ArgumentException(string.Concat("Error: Unknown video format ", format.ToString()));
		}
		return ".avi";
	}

	/// <summary>
	/// Same two formats as GetVideoFileExtension, without the dot; any other value throws.
	/// </summary>
	internal static string GetVideoContainerName(VideoFormat format)
	{
		if (format == VideoFormat.kVp8VideoInWebM)
		{
			return "webm";
		}
		if (format != VideoFormat.kUncompressedAvi)
		{
			throw new ArgumentException(string.Concat("Error: Unknown video format ", format.ToString()));
		}
		return "avi";
	}

	/// <summary>
	/// Inverse of GetVideoContainerName. Matching is case-sensitive, unknown names give null, and a
	/// null name throws.
	/// </summary>
	internal static Enum ParseVideoFormatName(string containerName)
	{
		if (containerName.Equals("webm"))
		{
			return VideoFormat.kVp8VideoInWebM;
		}
		if (containerName.Equals("avi"))
		{
			return VideoFormat.kUncompressedAvi;
		}
		return null;
	}

	/// <summary>
	/// Index 0 is WebM and 1 is AVI; any other index throws.
	/// </summary>
	internal static VideoFormat VideoFormatFromIndex(int idx)
	{
		VideoFormat videoFormat;
		if (idx == 0)
		{
			videoFormat = VideoFormat.kVp8VideoInWebM;
		}
		else
		{
			if (idx != 1)
			{
				throw new ArgumentException(string.Concat("Error: Unknown video format ID ", idx));
			}
			videoFormat = VideoFormat.kUncompressedAvi;
		}
		return videoFormat;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsVideoFormatMatch(string name, Enum format)
	{
		// Null inputs or an unknown name give false. Otherwise the parsed format is compared with
		// the given one.
		if (name != null && format != null)
		{
			Enum enum1 = ParseVideoFormatName(name);
			return enum1 != null && enum1.Equals(format);
		}
		return false;
	}

	/// <summary>
	/// The message is looked up in the bundle by its key. The exception is returned, not thrown.
	/// </summary>
	internal static Exception CreateLocalizedException(MessageBundle messages, string messageKey)
	{
		return new Exception(messages.getLocalizedString(messageKey));
	}
}
