/*
 * Holds one process-wide analysis manager that passes grayscale frames, data-logger control and
 * chart output on to an analysis module object, and guards shared state with locks. Callers get
 * the instance through getInstance, turn analysis on with startAnalysis and off with stopAnalysis,
 * and push frames through the processGray methods. Those methods hand the stored camera intrinsic
 * and extrinsic parameters to the module along with each frame. Camera parameters and the active
 * flag share one lock, chart and video recorder references share another, and singleton creation
 * uses a third. When no module is held, most calls do nothing and return null, false or a fallback
 * value.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace IXVAVIO
{
	//
	// Class: AnalysisManager.
	// Description: This is the main management class
	// that controls per frame run-time analysis.
	// ----------------------------------------------------------------
	public class AnalysisManager : IDisposable
	{
		//
		// Implementation note: 
		// -------------------------------
		// Currently chart is a singleton.
		// But, eventually, we may have multiple charts,
		// then we need to connect the managed instance of
		// AbstractAnalysisModule to correct chart renderer.
		
		static private AnalysisManager _instance = null;
		/// <summary>
		/// Guards creation and release of _instance; getInstance and releaseInstance both take it,
		/// so two threads cannot build or tear down the singleton at the same time.
		/// </summary>
		static private String _singletonLock = "singleton_lock";
		/// <summary>
		/// Module that does the per-frame work; the methods below check it for null first, and
		/// release disposes it and sets it back to null.
		/// </summary>
		private AbstractAnalysisModule _mod;
		private IChart _chart;
		private VideoRecorder _videoRecorder;
		/// <summary>
		/// Volatile so isAnalysisActiveLockless can read it from another thread without taking
		/// _lock; startAnalysis and stopAnalysis write it under _lock, release writes it without.
		/// </summary>
		private volatile Boolean _bAnalysisActive;
		private Boolean _bModuleOpen;
		/// <summary>
		/// _chartLock serialises access to _chart and _videoRecorder; _lock serialises
		/// _bAnalysisActive and the two camera parameter objects.
		/// </summary>
		private String _chartLock;
		private String _lock;
		/// <summary>
		/// Created once in the constructor; the setters update these objects through updateFrom
		/// instead of replacing them.
		/// </summary>
		private CameraIntParams _intParams;
		private CameraExtParams _extParams;
		/// <summary>
		/// Last file name given to setDataLogger, returned as is by getDataLoggerFile; null until
		/// then.
		/// </summary>
		private String _dataLoggerPathAndFile;
		private String _dataLoggerPath;
		private String _dataLoggerFileName;
		/// <summary>
		/// Holds the last enable flag passed to setDataLoggerUsage or setDataLogger, even when no
		/// module exists to receive it.
		/// </summary>
		private bool _bDataLoggerEnable;

		public AnalysisManager()
		{
			// Init all pointers in order to
			// have a simple exit if this class fails to load.
			// ----------------------------------------------------------------
			_mod = null;
			_chart = null;
			_videoRecorder = null;
			_bAnalysisActive = false;
			_dataLoggerPathAndFile = null;
			_bDataLoggerEnable = false;
			_chartLock = "Chart lock object";
			_lock = "Lock object";
			_intParams = new CameraIntParams();
			_extParams = new CameraExtParams();

			if (_mod != null && _mod.isLoaded() == true)
			{
				_bModuleOpen = true;
			}
			else
			{
				_bModuleOpen = false;
			}
		}

		//
		// Singleton related.
		// ----------------------------------------------------------------
		static public AnalysisManager getInstance()
		{
			// Lazy creation inside the lock: the first caller builds the instance, and later
			// callers get that same object until releaseInstance clears it.
			Monitor.Enter(_singletonLock);
			try
			{
				if (_instance == null)
				{
					_instance = new AnalysisManager();
				}
			}
			finally
			{
				Monitor.Exit(_singletonLock);
			}

			return _instance;
		}

		static public void releaseInstance()
		{
			Monitor.Enter(_singletonLock);
			try
			{
				if (_instance != null)
				{
					// release runs before the reference is cleared, so the module is disposed; the
					// next getInstance then builds a fresh manager.
					_instance.release();
					_instance = null;
				}
			}
			finally
			{
				Monitor.Exit(_singletonLock);
			}
		}

		//
		// IO handling methods.
		// ----------------------------------------------------------------
		private Exception getRgbNotSupportedError()
		{
			System.Exception ex =
				new System.Exception(
				"The current analysis module implementation does not support\r\n" +
				"RGB color images. Please, turn the analysis tool off.\r\n" +
				"\r\n" +
				"Note: Only TIFF image format provides means for identifying\r\n" +
				"grayscale and RGB color images. For this reason, you may see\r\n" +
				"this notice, for example, if you playback .bmp files that on\r\n" +
				"screen look grayscale.");
			return ex;
		}

		//
		// Call before using anything.
		// ----------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.I1)] 
		public Boolean isValid()
		{
			// All three must be present; the parameter objects exist from construction, so the
			// result in practice follows whether a module is held.
			if (_intParams != null && _extParams != null && _mod != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		//
		// Needs to be called often; otherwise, 
		// you will miss events!
		// ----------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.I1)] 
		public Boolean isAnalysisModuleLoaded()
		{
			if (_mod == null)
			{
				return false;
			}
			else
			{
				return _mod.isLoaded();
			}
		}

		//
		// Needs to be called often; otherwise, 
		// you will miss finishing signals!
		// ----------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.I1)] 
		public Boolean isAnalysisActive()
		{
			Boolean retVal = false;
			Boolean lockTaken = false;
			// Polls the lock instead of blocking: each failed TryEnter sleeps 2 ms and retries, so
			// the call waits until any start or stop holding _lock has finished and then returns
			// the flag as it was left.
			while (lockTaken == false)
			{
				lockTaken = Monitor.TryEnter(_lock);
				if (lockTaken)
				{
					try
					{
						retVal = _bAnalysisActive;
					}
					finally
					{
						Monitor.Exit(_lock);
					}
				}
				else 
				{
					Thread.Sleep(2);
				}
			}

			return retVal;
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public bool isAnalysisActiveLockless()
		{
			// Reads the volatile flag without the lock, so it may see the value from before or
			// after a concurrent start or stop finishes.
			return _bAnalysisActive;
		}
		
		public void startAnalysis()
		{
			Monitor.Enter(_lock);
			try
			{
				if (_mod != null)
				{
					// The flag takes the module's own result, so a failed analysisStart leaves
					// analysis inactive.
					_bAnalysisActive = _mod.analysisStart();
				}
				else
				{
					_bAnalysisActive = false;
				}
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}

		public void stopAnalysis()
		{
			Monitor.Enter(_lock);
			try
			{
				// The flag is cleared before the module is stopped, and pending logger data is
				// flushed before the logger is closed.
				_bAnalysisActive = false;
				if (_mod != null)
				{
					_mod.analysisStop();
				}

				if (_mod != null)
				{
					_mod.dataLoggerFlush();
					_mod.dataLoggerClose();
				}
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}

		public unsafe Bitmap processGrayUint8(byte * pImage, Bitmap bmp, DateTime timeStamp, AnalysisMarkers markers)
		{
			// Returns whatever bitmap the module produces; with no module the frame is not
			// processed and null is returned.
			if (_mod != null)
			{
				return _mod.processGrayUint8(pImage, bmp, timeStamp, markers, _extParams, _intParams);
			}

			return null;
		}

		public unsafe Bitmap processGrayUint16(ushort * pImage, Bitmap bmp, DateTime timeStamp, AnalysisMarkers markers)
		{
			if (_mod != null)
			{
				return _mod.processGrayUint16(pImage, bmp, timeStamp, markers, _extParams, _intParams);
			}

			return null;
		}

		public unsafe Bitmap processGrayUint12(byte * pImage, Bitmap bmp, DateTime timeStamp, AnalysisMarkers markers)
		{
			if (_mod != null)
			{
				// 12-bit data reaches the module's processGrayUint12 through a byte pointer,
				// unlike the ushort pointer of the 16-bit path.
				return _mod.processGrayUint12(pImage, bmp, timeStamp, markers, _extParams, _intParams);
			}

			return null;
		}

		public Bitmap processRGB(Bitmap @in, DateTime timeStamp, Bitmap @out)
		{
			// If either bitmap is null, null is returned without looking at the module. Otherwise
			// a missing module, or one that reports no RGB support, raises the exception built by
			// getRgbNotSupportedError.
			if (@in != null && @out != null)
			{
				if (_mod != null && _mod.isRgbSupported() == true)
				{
					return null;
				}
				else
				{
					//
					// If we are here, user just tries play back .bmp files with analysis.
					// Throw an exception.
					// ----------------------------------------------------------------
					throw getRgbNotSupportedError();
				}
			}
			else
			{
				return null;
			}
		}

		public unsafe Bitmap processRawRGB(RawImage * pIn, DateTime timeStamp, Bitmap @out)
		{
			// A null frame pointer returns null before the module is consulted; otherwise the same
			// RGB-support check as processRGB applies.
			if (pIn == null)
			{
				return null;
			}

			if (_mod != null && _mod.isRgbSupported() == true)
			{
				return null;
			}
			else
			{
				//
				// If we are here, user just tries play back .bmp files with analysis.
				// Throw an exception.
				// ----------------------------------------------------------------
				throw getRgbNotSupportedError();
			}
		}

		public void release()
		{
			// Drops the chart and recorder references without their locks and disposes the module
			// through IDisposable. A second call skips disposal because _mod is already null.
			_chart = null;
			_videoRecorder = null;
			_bAnalysisActive = false;

			if (_mod != null)
			{
				((IDisposable)_mod).Dispose();
				_mod = null;
			}
		}

		public void setCameraExtParams(CameraExtParams @params)
		{
			Monitor.Enter(_lock);
			try
			{
				// Updates the held object from the argument under _lock instead of storing the
				// caller's reference.
				_extParams.updateFrom(@params);
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}


		public void setCameraIntParams(CameraIntParams @params)
		{
			Monitor.Enter(_lock);
			try
			{
				_intParams.updateFrom(@params);
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}

		public CameraExtParams getCameraExtParams()
		{
			CameraExtParams retVal = null;
			Monitor.Enter(_lock);
			try
			{
				if (_extParams != null)
				{
					// Returns the result of clone() taken under _lock, not the held object itself.
					retVal = _extParams.clone();
				}
			}
			finally
			{
				Monitor.Exit(_lock);
			}

			return retVal;
		}

		public CameraIntParams getCameraIntParams()
		{
			CameraIntParams retVal = null;
			Monitor.Enter(_lock);
			try
			{
				if (_intParams != null)
				{
					retVal = _intParams.clone();
				}
			}
			finally
			{
				Monitor.Exit(_lock);
			}

			return retVal;
		}

		public void connectToChart(IChart chart)
		{
			Monitor.Enter(_chartLock);
			try
			{
				// Done under _chartLock, so replacing the chart cannot interleave with updateChart
				// adding a sample.
				_chart = chart;
			}
			finally
			{
				Monitor.Exit(_chartLock);
			}
		}

		public IChart getChart()
		{
			IChart retVal;
			Monitor.Enter(_chartLock);
			try
			{
				retVal = _chart;
			}
			finally
			{
				Monitor.Exit(_chartLock);
			}

			return retVal;
		}

		public void connectToVideoRecorder(VideoRecorder rec)
		{
			Monitor.Enter(_chartLock);
			try
			{
				// Shares _chartLock with the chart reference.
				_videoRecorder = rec;
			}
			finally
			{
				Monitor.Exit(_chartLock);
			}
		}

		public VideoRecorder getVideoRecorder()
		{
			// Read without _chartLock, unlike getChart.
			return _videoRecorder;
		}

		public void setDataLoggerUsage([MarshalAs(UnmanagedType.I1)] bool bEnable)
		{
			_bDataLoggerEnable = bEnable;

			if (_mod != null)
			{
				_mod.setDataLoggerUsage(bEnable);
			}
		}

		public void setDataLogger(String filename, [MarshalAs(UnmanagedType.I1)] bool bLoggingEnable)
		{
			// The file name and enable flag are stored before forwarding, so isDataLoggerUsed and
			// getDataLoggerFile answer even when no module is held.
			_bDataLoggerEnable = bLoggingEnable;

			_dataLoggerPathAndFile = filename;

			if (_mod != null)
			{
				_mod.setDataLogger(filename, bLoggingEnable);
			}
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public bool isDataLoggerUsed()
		{
			return _bDataLoggerEnable;
		}

		public String getDataLoggerFile()
		{
			return _dataLoggerPathAndFile;
		}

		public void dataLoggerClose()
		{
			if (_mod != null)
			{
				_mod.dataLoggerClose();
			}
		}

		public void dataLoggerFlush()
		{
			if (_mod != null)
			{
				_mod.dataLoggerFlush();
			}
		}

		[return: MarshalAs(UnmanagedType.I1)] 
		public bool hasDataLoggerErrors()
		{
			if (_mod != null)
			{
				return _mod.hasDataLoggerErrors();
			}
			else
			{
				// Without a module the logger is reported as having errors, so callers treat a
				// missing module as a failed logger.
				return true;
			}
		}

		public void setVideoOutputForm(VideoWindowForm videoWindow)
		{
			if (_mod != null)
			{
				_mod.setVideoOutputForm(videoWindow);
			}
		}

		public VideoWindowForm getVideoOutputForm()
		{
			if (_mod != null)
			{
				return _mod.getVideoOutputForm();
			}

			return null;
		}

		public void updateChart(ChartSampleVec sample)
		{
			Monitor.Enter(_chartLock);
			try
			{
				// A null chart or null sample is skipped; the add runs under _chartLock, so
				// connectToChart cannot swap the chart mid-call.
				if (_chart != null && sample != null)
				{
					_chart.addSampleToChart(sample);
				}
			}
			finally
			{
				Monitor.Exit(_chartLock);
			}
		}

		public AbstractChart getNewChartRenderer(double alarmMin, double alarmMax, bool bAlarmsEnabled)
		{
			// Forwards with a null colour table to the four-argument overload.
			return getNewChartRenderer(alarmMin, alarmMax, bAlarmsEnabled, null);
		}

		public AbstractChart getNewChartRenderer(double alarmMin, double alarmMax, [MarshalAs(UnmanagedType.I1)] bool bAlarmsEnabled, ChartColorTable colTable)
		{
			if (_mod != null)
			{
				return _mod.getNewChartRenderer(alarmMin, alarmMax, bAlarmsEnabled, colTable);
			}

			return null;
		}

		public PixelFormat getOutputPixelFormat(int bpp, bool bGrayscale)
		{
			if (_mod != null)
			{
				return _mod.getOutputPixelFormat(bpp, bGrayscale);
			}

			//
			// Fall back mechanism.
			// ----------------------------------------------------------------
			return PixelFormat.Format24bppRgb;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
		{
			// Note that this is not thread safe.
			// Another thread could start disposing the object
			// after the managed resources are disposed,
			// but before the disposed flag is set to true.
			// If thread safety is necessary, it must be
			// implemented by the client.
			if (disposing)
			{
				// Both branches call release, so explicit disposal and the disposing == false path
				// release the same way.
				release();
			}
			else
			{
				release();
			}
		}

		//
		// Dispose pattern.
		// ----------------------------------------------------------------
		public void Dispose() 
		{
			Dispose(true);
			// Releases the module and references, then suppresses finalization for this object.
			GC.SuppressFinalize(this);
		}
	}
}
