/*
 * Keeps a snapshot of camera and lookup-table settings together with the folder of the recording
 * in progress. When saveSettingsLogFileAndResetState is called, it writes them as "name: value"
 * lines to a UTF-8 text file in that folder. The expected order is cacheLatestSettings and
 * updateCurrentRecordingFolder while recording, then optional ROI or gain updates to the cached
 * copy, then one save. Each save clears the folder, so a repeated save writes nothing until a
 * folder is set again. Every access to the cached state is serialized on a per-instance lock.
 */
using System;
using System.Text;
using System.Threading;
using System.IO;

namespace IXVAVIO
{
	public partial class SettingsLog
	{
		public SettingsLog()
		{
			// A shared counter makes each instance's lock string distinct, so instances do not
			// block one another.
			_settingsMutex = "-- SettingsLog Mutex: uuid=" + Interlocked.Increment(ref Module1.settingsLogLockCounter);
			_currentRecordingFolder = string.Empty;
			_contents = new StringBuilder( 2048 );
			_timeStamp = DateTime.Now;
			_cameraSettings = null;
			_lutSettings = null;
		}

		public void cacheLatestSettings( CameraSettings cameraSettings, LUTSettings lutSettings )
		{
			lock( _settingsMutex )
			{
				_timeStamp = DateTime.Now;
				// Clones are stored so later changes to the caller's objects do not reach the log.
				_cameraSettings = ( cameraSettings != null ? cameraSettings.Clone() : null );
				_lutSettings = ( lutSettings != null ? lutSettings.clone() : null );
			}
		}
		public void clearCache()
		{
			lock( _settingsMutex )
			{
				// Clearing the folder also makes the next save write nothing.
				_currentRecordingFolder = string.Empty;
				_cameraSettings = null;
				_lutSettings = null;
			}
		}
		public void updateCurrentRecordingFolder( string tgtFolder )
		{
			lock( _settingsMutex )
			{
				// A null folder becomes empty, which save treats as no recording.
				_currentRecordingFolder = ( tgtFolder == null ? string.Empty : string.Copy(tgtFolder) );
			}
		}
		public void updateCurrentRoiSettings( RoiProperty roi )
		{
			lock( _settingsMutex )
			{
				// Changes only the cached clone; without a cached camera snapshot the update is
				// dropped.
				CameraSettings tmp = _cameraSettings;

				if( tmp != null )
					tmp.updateRoiSettings( roi );
			}
		}
		public void updateCurrentCameraGain( int gainValue )
		{
			lock( _settingsMutex )
			{
				CameraSettings tmp = _cameraSettings;

				if( tmp != null ) tmp._gain = gainValue;
			}
		}
		public void saveSettingsLogFileAndResetState( ValueRange timeSpan )
		{
			saveSettingsLogFileAndResetState( timeSpan, null, null );
		}
		public void saveSettingsLogFileAndResetState( ValueRange timeSpan, string fileTag )
		{
			saveSettingsLogFileAndResetState( timeSpan, fileTag, null );
		}
		public void saveSettingsLogFileAndResetState( ValueRange timeSpan, string fileTag, ExportLoggedSettings exportSettings )
		{
			lock( _settingsMutex )
			{
				// The buffer is reused, so it is cleared before each save.
				_contents.Clear();

				// Nothing is written without cached camera settings and a non-blank folder, but
				// the folder is reset either way. If WriteAllText throws, the exception leaves the
				// method before the reset and the folder stays set.
				if( _cameraSettings != null && !string.IsNullOrWhiteSpace( _currentRecordingFolder ) )
				{
					logCameraSettings( _cameraSettings, timeSpan, _contents );

					// Camera gamma is logged when the camera lookup table is off and the LUT is
					// absent or the default linear one. Otherwise the LUT is logged, which writes
					// nothing if it is null.
					if (!_cameraSettings._lookUpTableEnabled
						&& (_lutSettings == null || _lutSettings.isDefaultLinearMappedTableSettings()))
					{
						logCameraHwGammaSettings((float)_cameraSettings._gamma, _contents);
					}
					else
					{
						logLUTSettings( _lutSettings, _contents );
					}

					if( exportSettings != null )
					{
						logVideoExportSettings( exportSettings, _contents );
					}

					DateTime beginTime = getBeginTime( timeSpan );
					string filePath = getLogFileNameWithFolderPath( _currentRecordingFolder, fileTag, ref beginTime, kSettingsLogFile );
					string txt = _contents.ToString();

					File.WriteAllText( filePath, txt, Encoding.UTF8 );
				}
				_currentRecordingFolder = string.Empty;
			}
		}
		/// <summary>
		/// Snapshots this log under its own lock, then fills otherLog under the other's lock, so no
		/// two locks are held at once. The write buffer is not copied. Returns otherLog.
		/// </summary>
		public SettingsLog copyParametersTo( SettingsLog otherLog )
		{
			DateTime tcopy = default( DateTime );
			string retFolder = string.Empty;
			CameraSettings cameraSettings = null;
			LUTSettings lutSettings = null;

			lock( _settingsMutex )
			{
				tcopy = _timeStamp;
				retFolder = ( _currentRecordingFolder == null ? "" : string.Copy(_currentRecordingFolder) );
				cameraSettings = ( _cameraSettings != null ? _cameraSettings.Clone() : null );
				lutSettings = ( _lutSettings != null ? _lutSettings.clone() : null );
			}

			otherLog.copyParametersFrom( tcopy, retFolder, cameraSettings, lutSettings );

			return otherLog;
		}

		public static bool isStandardLogFilePresent( string folderPath )
		{
			// Plain concatenation, so folderPath must end with a directory separator. Only the
			// untagged file name is checked.
			return File.Exists( folderPath + kSettingsLogFile );
		}

        public static bool isSettingsLogFile( string fileName )
        {
            string logFile = Path.GetFileNameWithoutExtension(kSettingsLogFile);

            // Case-sensitive substring test on the name without extension, so tagged and
            // time-prefixed log names match too, e.g. "cam1_capture_information.txt".
            return fileName.IndexOf(logFile) >= 0;
        }

		private string intToBoolString( int value )
		{
			return( value != 0 ? "True" : "False" );
		}
		private StringBuilder logLUTSettings( LUTSettings lutSettings, StringBuilder buffer )
		{
			if( lutSettings != null )
			{
				// The mapped ranges are read at the same indexes, so they must hold at least as
				// many values as the ranges.
				int numOfBars = lutSettings.getRanges().getCurrentNumOfValues();

				addSetting( "Number of bars", numOfBars.ToString(), buffer );

				NumberLine l1 = lutSettings.getRanges();
				NumberLine l2 = lutSettings.getMappedRanges();

				for (int idx = 0; idx < l1.getCurrentNumOfValues(); idx++)
				{
					int left = (int)l1.getValue(idx);
					int right = (int)l2.getValue(idx);
					int doit = left;
					int dest = right;

					// Values are truncated to int, giving lines like "Bar 2 grayscale: 128 set to
					// 200".
					addSetting("Bar " + idx + " grayscale", doit.ToString() + " set to " + dest.ToString(), buffer);
				}

				double gamma = lutSettings.getUnscaledGamma();

				// "F2" formats with the current culture, so the decimal separator may be a comma.
				addSetting( "Gamma (LUT)", gamma.ToString("F2"), buffer );
			}
			return buffer;
		}
		private StringBuilder logCameraHwGammaSettings( float hwGamma, StringBuilder buffer )
		{
			return addSetting( "Gamma (Camera)", hwGamma.ToString("F2"), buffer );
		}

		private StringBuilder logCameraSettings( CameraSettings settings, ValueRange timeSpan, StringBuilder buffer )
		{
			DateTime beginTime = default( DateTime ), endTime = default( DateTime );
			// Begin and end lines are written only for a defined time span.
			if( getBeginEndTimeByValueRange( timeSpan, ref beginTime, ref endTime ) )
			{
				addSetting( "Begin time", beginTime.ToString( "yyyy-MM-dd HH:mm:ss.fff" ), buffer );
				addSetting( "End time", endTime.ToString( "yyyy-MM-dd HH:mm:ss.fff" ), buffer );
			}
			addSetting( "Camera model", settings._modelName, buffer );
			addSetting( "Serial number", settings._serialNumber, buffer );
			addSetting( "Shutter time", settings._shutterTime.ToString(), buffer );
			addSetting( "Gain", settings._gain.ToString(), buffer );
			addSetting( "Frame rate", settings._targetFps.ToString( "F2" ), buffer );
			addSetting( "Sync mode", settings.syncModeToString(), buffer );
			addSetting( "Sync polarity", settings.syncPolarityToString(), buffer );
			addSetting( "Sync delay (us)", settings._triggerDelayUs.ToString( "F2" ), buffer );
			addSetting( "Sync out", settings.syncOutToString(), buffer );
			addSetting( "Laser IO output", settings.laserIoOutputEnabledToString(), buffer );
			addSetting( "ROI", settings.roiSettingsToString(), buffer );
			addSetting( "Binning", settings._binning, buffer );
			addSetting( "Flip", intToBoolString( settings._flip ), buffer );
			return addSetting( "Mirror", intToBoolString( settings._mirror ), buffer );
		}
		private StringBuilder logVideoExportSettings( ExportLoggedSettings exportSettings, StringBuilder buffer )
		{
			if( exportSettings.isExportAvgFpsDefined() )
			{
				addSetting( "Export average frame rate", Convert.ToDouble( exportSettings.getExportAvgFps() ).ToString( "F2" ), buffer );
			}
			if( exportSettings.isExportForcedFpsDefined() )
			{
				addSetting( "Export forced frame rate", Convert.ToDouble( exportSettings.getExportForcedFps() ).ToString( "F2" ), buffer );
			}
			return buffer;
		}
		// The log file in the folder, named with the tag; a log that exists already is kept and the new one
		// is named with the begin time too
		private string getLogFileNameWithFolderPath( string folder, string fileTag, ref DateTime beginTime, string logFile )
		{
			// With tag "cam1" the file is "cam1_capture_information.txt". If that exists, the name
			// is prefixed with the begin time as yyyyMMdd-HHmmssfff and an underscore, using the
			// current time when no begin time is known.
			string name = string.IsNullOrWhiteSpace( fileTag ) ? logFile : fileTag + "_" + logFile;
			string path = FileAndFolderNameService.withDirSeparator( folder ) + name;
			if( File.Exists( path ) )
			{
				if( beginTime == default( DateTime ) )
				{
					beginTime = DateTime.Now;
				}
				path = FileAndFolderNameService.withDirSeparator( folder ) + beginTime.ToString( "yyyyMMdd-HHmmssfff" ) + "_" + name;
			}
			return path;
		}

		private void writeLogFile( StringBuilder contents, string toLogFile )
		{
			string txt = contents.ToString();

			File.WriteAllText( toLogFile, txt, Encoding.UTF8 );
		}
		private StringBuilder addSetting( string settingName, string settingValue, StringBuilder buffer )
		{
			buffer.Append( settingName );
			buffer.Append( kSeparator );
			// A null value is written as an empty string after the separator.
			buffer.Append( settingValue != null ? settingValue : string.Empty );
			buffer.AppendLine();

			return buffer;
		}

		private void copyParametersFrom( DateTime time, string recordingFolder, CameraSettings cameraSettings, LUTSettings lutSettings )
		{
			// Takes the objects as given; copyParametersTo passes fresh clones.
			lock( _settingsMutex )
			{
				_timeStamp = time;
				_currentRecordingFolder = recordingFolder;
				_cameraSettings = cameraSettings;
				_lutSettings = lutSettings;
			}
		}
		private bool getBeginEndTimeByValueRange( ValueRange timeSpan, ref DateTime beginTime, ref DateTime endTime )
		{
			if( !timeSpan.isDefined() )
			{
				beginTime = endTime = DateTime.Now;

				return false;
			}
			// The range's minimum and maximum are taken as DateTime ticks.
			beginTime = new DateTime( (long)timeSpan.getMinValue() );
			endTime = new DateTime( (long)timeSpan.getMaxValue() );

			return true;
		}
		private DateTime getBeginTime( ValueRange timeSpan )
		{
			// default(DateTime) tells getLogFileNameWithFolderPath that no begin time is known.
			return( timeSpan.isDefined() ? new DateTime( (long)timeSpan.getMinValue() ) : default( DateTime ) );
		}

		private string _settingsMutex;
		private string _currentRecordingFolder;		// Captured when recording starts and dumped to log file when recording terminates

		private StringBuilder _contents;

		private DateTime _timeStamp;
		private CameraSettings _cameraSettings;
		private LUTSettings _lutSettings;

		public static string kSettingsLogFile = "capture_information.txt";
		public static string kSeparator = ": ";
	}
}
