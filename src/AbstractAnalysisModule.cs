/*
 * Base class for image analysis modules. Subclasses process 8-, 12- and 16-bit gray frames and RGB
 * frames and build chart renderers, while this class owns one optional tab-separated data log file
 * they share. The logger state (file name, open stream, enable flag, error flag and flush counter)
 * is guarded by a single monitor object. setDataLogger chooses the file, loggingBegin opens the
 * stream lazily, and each write is paired with loggingEnd. A failure while opening sets the error
 * flag, which blocks further logging until setDataLoggerUsage(true) or setDataLogger clears it;
 * Dispose closes the stream and drops the manager.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace IXVAVIO
{
	public abstract class AbstractAnalysisModule : IDisposable
	{
		/// <summary>
		/// The encoder is set to emit a byte order mark, but GetBytes in logWrite returns only the
		/// text bytes, so logWrite never writes that mark.
		/// </summary>
		protected UTF8Encoding _encoding;

		protected string _filenameDataLogger;

		protected FileStream _dataLogger;

		/// <summary>
		/// This flag and _bLoggingErrors are volatile, so they can be read without taking the
		/// logger lock, as hasDataLoggerErrors does.
		/// </summary>
		protected volatile bool _bUseDataLogging;

		protected volatile bool _bLoggingErrors;

		/// <summary>
		/// Counts loggingEnd calls that had a stream, wraps on overflow, and drives the flush on
		/// every eighth such call.
		/// </summary>
		protected uint _flushCounter;

		/// <summary>
		/// Starts at 1; this class only stores and returns it.
		/// </summary>
		protected uint _trackLen;

		protected VideoWindowForm _videoOutputForm;

		/// <summary>
		/// String instance used as the monitor object for all logger state.
		/// </summary>
		private string _loggerMutex;

		private AnalysisManager _mgr;

		protected AnalysisManager Manager
		{
			get
			{
				return _mgr;
			}
		}

		public abstract string getModuleName();

		public abstract bool isLoaded();

		public abstract bool analysisStart();

		public abstract bool analysisStop();

		public abstract bool isRgbSupported();

		public abstract PixelFormat getOutputPixelFormat(int bpp, bool bGrayscale);

		public abstract unsafe Bitmap processGrayUint8(byte* pImage, Bitmap bmp, DateTime timeStamp, AnalysisMarkers markers, CameraExtParams extParams, CameraIntParams intParams);

		public abstract unsafe Bitmap processGrayUint16(ushort* pImage, Bitmap bmp, DateTime timeStamp, AnalysisMarkers markers, CameraExtParams extParams, CameraIntParams intParams);

		public abstract unsafe Bitmap processGrayUint12(byte* pImage, Bitmap bmp, DateTime timeStamp, AnalysisMarkers markers, CameraExtParams extParams, CameraIntParams intParams);

		public abstract Bitmap processRGB(Bitmap @in, DateTime timeStamp, CameraExtParams extParams, CameraIntParams intParams, Bitmap @out);

		public abstract unsafe Bitmap processRawRGB(RawImage* pIn, DateTime timeStamp, CameraExtParams extParams, CameraIntParams intParams, Bitmap @out);

		public abstract AbstractChart getNewChartRenderer(double alarmMin, double alarmMax, bool bAlarmsEnabled, ChartColorTable colTable);

		public AbstractAnalysisModule(AnalysisManager manager)
		{
			_encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true);
			_filenameDataLogger = null;
			_dataLogger = null;
			_bUseDataLogging = false;
			_bLoggingErrors = false;
			_flushCounter = 0u;
			_trackLen = 1u;
			_videoOutputForm = null;
			_loggerMutex = "Logger-Mutex";
			_mgr = manager;
		}

		protected virtual void Dispose(bool disposing)
		{
			// Closing takes the logger lock, so Dispose waits for any thread currently holding it.
			dataLoggerClose();
			_mgr = null;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void setDataLoggerUsage(bool bEnable)
		{
			Monitor.Enter(_loggerMutex);
			try
			{
				// Re-enabling clears the error flag so loggingBegin tries the file again;
				// disabling leaves the flag as it was.
				if (bEnable)
				{
					_bLoggingErrors = false;
				}
				_bUseDataLogging = bEnable;
			}
			finally
			{
				Monitor.Exit(_loggerMutex);
			}
		}

		public void setDataLogger(string pathAndFilename, bool bLoggingEnable)
		{
			Monitor.Enter(_loggerMutex);
			try
			{
				// The stream for the previous file is flushed and closed first, so the next
				// loggingBegin opens the new file.
				if (_dataLogger != null)
				{
					_dataLogger.Flush();
					_dataLogger.Close();
					_dataLogger = null;
				}
				// A null path throws here, after any old stream is closed but before the name and
				// flags change.
				_filenameDataLogger = (string)pathAndFilename.Clone();
				_bUseDataLogging = bLoggingEnable;
				_bLoggingErrors = false;
			}
			finally
			{
				Monitor.Exit(_loggerMutex);
			}
		}

		public void dataLoggerClose()
		{
			Monitor.Enter(_loggerMutex);
			try
			{
				if (_dataLogger != null)
				{
					_dataLogger.Flush();
					_dataLogger.Close();
					FileStream dataLogger = _dataLogger;
					if (dataLogger != null)
					{
						dataLogger.Dispose();
					}
					_dataLogger = null;
				}
			}
			finally
			{
				Monitor.Exit(_loggerMutex);
			}
		}

		public void dataLoggerFlush()
		{
			Monitor.Enter(_loggerMutex);
			try
			{
				if (_dataLogger != null)
				{
					_dataLogger.Flush();
				}
			}
			finally
			{
				Monitor.Exit(_loggerMutex);
			}
		}

		public bool hasDataLoggerErrors()
		{
			return _bLoggingErrors;
		}

		public uint getDataLoggerTrackLength()
		{
			return _trackLen;
		}

		/// <summary>
		/// Returns the value it just stored.
		/// </summary>
		public uint setDataLoggerTrackLength(uint length)
		{
			Monitor.Enter(_loggerMutex);
			uint trackLen;
			try
			{
				_trackLen = length;
				trackLen = length;
			}
			finally
			{
				Monitor.Exit(_loggerMutex);
			}
			return trackLen;
		}

		public void setVideoOutputForm(VideoWindowForm videoWindow)
		{
			_videoOutputForm = videoWindow;
		}

		public VideoWindowForm getVideoOutputForm()
		{
			return _videoOutputForm;
		}

		/// <summary>
		/// Writes raw UTF-8 bytes with no separator; callers add tabs themselves.
		/// </summary>
		protected void logWrite(FileStream wr, string text)
		{
			byte[] bytes = _encoding.GetBytes(text);
			wr.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Writes column headers. Each repeat writes text1 (indexed when repeat &gt; 1), the
		/// optional unit, then optionally a tab and text2 with the same index and unit, then a tab.
		/// Example: repeat 2, text1 "x", text2 null, unit "[mm]" gives x[0][mm]\tx[1][mm]\t. A
		/// repeat of 0 writes nothing.
		/// </summary>
		protected void logWriteToken(FileStream wr, int repeat, string text1, string text2, string unit)
		{
			for (int i = 0; i < repeat; i++)
			{
				if (repeat > 1)
				{
					string text = text1 + "[" + i.ToString() + "]";
					logWrite(wr, text);
				}
				else
				{
					logWrite(wr, text1);
				}
				if (unit != null)
				{
					logWrite(wr, unit);
				}
				if (text2 != null)
				{
					logWrite(wr, "\t");
					if (repeat > 1)
					{
						string text2_new = text2 + "[" + i.ToString() + "]";
						logWrite(wr, text2_new);
					}
					else
					{
						logWrite(wr, text2);
					}
					if (unit != null)
					{
						logWrite(wr, unit);
					}
				}
				logWrite(wr, "\t");
			}
		}

		protected void showLoggerError(Exception ex)
		{
			// A null file name becomes empty so the message can still be built.
			string text = _filenameDataLogger;
			if (text == null)
			{
				text = "";
			}
			string text2 = "Data logger error";
			MessageBox.Show("Could not open or write analysis module data logger file:\r\n" + "'" + text + "'\r\n\r\n" + "The data logging feature is now disabled. In order to enable data\r\nlogging again, please, check that there is enough disc space and\r\nselect a new data logger file from the settings.\r\n\r\nReason of error:\r\n\r\n" + ex.Message, text2, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Returns the open stream when logging is enabled and no earlier error is flagged,
		/// otherwise null. bWriteHeader is true only when this call opened a file that did not
		/// exist before, which signals the caller to write headers once per new file. The file is
		/// opened for append and shared for reading; if the directory is missing it is created and
		/// the open is retried once. Any exception sets the error flag and is rethrown, so later
		/// calls return null until the flag is cleared.
		/// </summary>
		protected FileStream loggingBegin(ref bool bWriteHeader)
		{
			string path = null;
			bWriteHeader = false;
			if (_bUseDataLogging)
			{
				if (_bLoggingErrors)
				{
					return null;
				}
				try
				{
					if (_dataLogger == null && _filenameDataLogger != null)
					{
						// Checked before opening because Append creates the file, which would hide
						// whether it is new.
						bool flag = File.Exists(_filenameDataLogger);
						try
						{
							_dataLogger = File.Open(_filenameDataLogger, FileMode.Append, FileAccess.Write, FileShare.Read);
						}
						catch (DirectoryNotFoundException)
						{
							path = Path.GetDirectoryName(_filenameDataLogger);
							Directory.CreateDirectory(path);
							_dataLogger = File.Open(_filenameDataLogger, FileMode.Append, FileAccess.Write, FileShare.Read);
						}
						bWriteHeader = !flag && _dataLogger != null;
					}
				}
				catch (Exception)
				{
					_bLoggingErrors = true;
					throw;
				}
				return _dataLogger;
			}
			return null;
		}

		/// <summary>
		/// Flushes when the counter's low three bits are all set. The counter starts at 0, so the
		/// 8th, 16th and later multiples of eight calls with a stream flush. A null writer neither
		/// flushes nor counts.
		/// </summary>
		protected void loggingEnd(FileStream writer)
		{
			if (writer != null)
			{
				if ((_flushCounter & 7u) == 7)
				{
					writer.Flush();
				}
				_flushCounter = unchecked(_flushCounter + 1u);
			}
		}

		/// <summary>
		/// loggingBegin and loggingEnd take no lock themselves; this pair lets a subclass hold the
		/// logger lock around them. Each loggerLock needs a matching loggerUnlock on the same
		/// thread.
		/// </summary>
		protected void loggerLock()
		{
			Monitor.Enter(_loggerMutex);
		}

		protected void loggerUnlock()
		{
			Monitor.Exit(_loggerMutex);
		}
	}
}
