using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace IXVAVIO
{
    public partial class VideoRecorder : IDisposable
    {
        private MessageBundle _messages;
        private SettingsLog _settingsLog;
        private long _timeTickFirstFrame;
        private long _timeTickCurrentFrame;
        private Dst _dst;
        private RamRecorder _ramRecorder;
        private FileAndFolderNameService _nameService;
        private GridDrawItemsCache _gridDrawItemsCache;
        private TimeStampsRenderer _timeStampsRenderer;
        private bool _bGridOrTimestampsRenderedToImages;
        private string _vpxEncMutex;
        private VpxEnc _vpxEnc;
        private double _inAvgFpsHint;
        private int _fixedFps;                                  // WebM export at a forced frame rate, 0 = frame timestamps
        private long _numUpdatesRealFrameRateReliable;          // Required to detect when it is safe to trust that real FR is measured correctly
        private VideoRecSettings _settings;
        private string _tgtPath;
        private string _fileExt;
        private string _currentVideoFilename;
        private ImageFormat _imgFormat;
        private Enum _videoFormat;
        private uint _framesSaved;
        private uint _framesSavedByVideoExportThread;       // Updated by the video exporter thread to report progress
        private volatile bool _isRecording;
        private volatile bool _ramAutoSaveTriggered;
        private uint _maxFrameLimit;
        private uint _frameSkip;
        private uint _inputCounter;
        private bool _bContinuousRamRingRecord;
        private bool _hasErrors;
        public enum Dst { Disc, Ram }
        private TiffFile _tiff;
        private Exception _ramSaveException;
        private static string _staticMutex = "VideoRecorderMutex";
        private static string[] _supportedFileTypes = null;
        private Dictionary<string, int> _duplicateNamesMap;
        private string _forbiddenFolder;               // Recording into this folder is refused
        private bool _throwErrorWhenDuplicateFilename;
        private bool _bForceUniqueFilenames;           // If enabled and duplicates don't throw, a running number is appended to duplicate filenames
        private Bitmap _convBuffer;                    // Used at runtime when pixel format conversion is required for some reason


        public VideoRecorder(IRamRecorderEvents ramRecorderEventHandler, MessageBundle messages)
        {
            _messages = messages;
            _settingsLog = new SettingsLog();
            _timeTickFirstFrame = 0;
	        _timeTickCurrentFrame = 0;
            _dst = Dst.Disc;
            _ramRecorder = new RamRecorder(ramRecorderEventHandler);
            _nameService = new FileAndFolderNameService();
            _gridDrawItemsCache = null;
            _timeStampsRenderer = new TimeStampsRenderer();
            _bGridOrTimestampsRenderedToImages = false;
            _vpxEncMutex = "WebmVideoEncMutex";
            _vpxEnc = null;
            _inAvgFpsHint = 0;
            _fixedFps = 0;
            _numUpdatesRealFrameRateReliable = 0;
            _settings = null;
            _tgtPath = null;
            _fileExt = null;
            _currentVideoFilename = string.Empty;
            _imgFormat = null;
            _videoFormat = null;
            _framesSaved = 0;
            _framesSavedByVideoExportThread = 0;
            _isRecording = false;
            _ramAutoSaveTriggered = false;
            _maxFrameLimit = 0;
            _frameSkip = 0;
            _inputCounter = 0;
            _bContinuousRamRingRecord = false;
            _hasErrors = false;
            _tiff = new TiffFile();
	        _ramSaveException = null;
            _duplicateNamesMap = new Dictionary<string, int>();
            _forbiddenFolder = null;
            _throwErrorWhenDuplicateFilename = true;
            _bForceUniqueFilenames = false;
        }

        ~VideoRecorder() {
            Dispose( false );
        }

        private void destroy() {
            releaseReferences();
        }

        private void releaseReferences() {
            if(_ramRecorder != null) { _ramRecorder = null; }
	        _vpxEnc = null;
        }

        public void Dispose() {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            if( disposing ) {
                destroy();
            } else {
                releaseReferences();
            }
        }

        // Updates the ROI that is stored with the session settings
        public void updateSettingsLog(RoiProperty updatedRoi)
        {
            _settingsLog.updateCurrentRoiSettings(updatedRoi);
        }

        // Caches the latest camera/LUT parameters that can be stored with session settings
        public void updateSettingsLog(CameraSettings cameraSettings, LUTSettings lutSettings)
        {
            _settingsLog.cacheLatestSettings(cameraSettings, lutSettings);

	        // This version represents a real change of parameter from what the user chose, so it overrides RAM settings log
	        _ramRecorder.clearCachedSettingsLog();
        }

        public void updateSettingsLogsCameraGain(int gainValue)
        {
            _settingsLog.updateCurrentCameraGain(gainValue);
        }

        public SettingsLog cloneCurrentSettingsLogOrNull()
        {
            SettingsLog rc = new SettingsLog();
            return _settingsLog.copyParametersTo(rc);
        }

        public bool isGridOrTimestampsRenderedToImages()
        {
            return _bGridOrTimestampsRenderedToImages;
        }

        public bool start(VideoRecSettings settings, DrawItemStyles overlayStyles)
        {
            string presplitDirTag = null;
            uint frameSkipSetting;
            VpxEnc vpxEncLocalRef;
            Exception ex = null;

            try
            {
                RamRecordingMode ramMode;

                if (_isRecording)
                    return false;

                // Prevent users from embedding whitespaces or newlines in the tag text that will be parsed into invalid directory names at the end
                presplitDirTag = settings.getDirTag();
                if( presplitDirTag != null )
                    settings.setDirTag( presplitDirTag.Trim() );
                
                VideoRecSettings clonedSettings = settings.clone();
                _settings = clonedSettings;
                _nameService.configureNamingPolicy(clonedSettings);

                _bGridOrTimestampsRenderedToImages = _settings.isSaveGuideLinesWithImages() || _settings.isSaveTimeStampsWithImages();

                _hasErrors = false;
                _ramAutoSaveTriggered = false;
	            _ramSaveException = null;
	            _framesSaved = 0;
	            _inputCounter = 0;
                _maxFrameLimit = _settings.getMaxFrames();
                frameSkipSetting = _settings.getFrameSkip();
                if( frameSkipSetting >= 1U )
                    frameSkipSetting -= 1U;
                else
                    frameSkipSetting = 0;

                _frameSkip = frameSkipSetting;
                _currentVideoFilename = string.Empty;
                _fileExt = "." + _settings.getMediaFormat();
                _imgFormat = stringToImgFormat(_settings.getMediaFormat());
                Enum videoFormat = Module1.ParseVideoFormatName(_settings.getMediaFormat());
                _videoFormat = videoFormat;

                if (VideoFormat.kVp8VideoInWebM.Equals(videoFormat))                // WebM is encoded via the vpxEnc member
                {
                    lock (_vpxEncMutex)
                    {
                        vpxEncLocalRef = _vpxEnc;
		                if( vpxEncLocalRef != null ) {
			                vpxEncLocalRef.Dispose();
			                _vpxEnc = null;
		                }

		                _vpxEnc = new VpxEnc( _messages );
                    }
                }

                resetRealFrameRateReliableTracking();


                // Neither an image format nor a video format could be resolved from the media format
                if (_imgFormat == null && _videoFormat == null)
                {
                    string invalidFormat = _messages.getLocalizedString("VideoRecordErrorInvalidMedia");
                    throw new Exception(string.Format(invalidFormat, _settings.getMediaFormat()));
                }

                _timeStampsRenderer.setTimeStampFormat(_settings.getImgTimestampFormat());
                _timeStampsRenderer.updateStyles(overlayStyles);

                // Grid items are passed to the RAM recorder only when the XY grid is allowed and guide lines are saved with images
                if( settings.isXYGridAllowed() && settings.isSaveGuideLinesWithImages() )
                {
                    _ramRecorder.connectToGridItemsCache(_gridDrawItemsCache);
                } else {
                    _ramRecorder.connectToGridItemsCache(null);
                }

                _bContinuousRamRingRecord = false;
                if (_settings.captureToRAM())
                {
                    _dst = Dst.Ram;
                    ramMode = _settings.getRamRecordingMode();
                    _ramRecorder.clear();
                    _ramRecorder.reConfigure(ramMode, createRamRecorderTimeLimits(_settings));
                    if (ramMode != RamRecordingMode.SinglePassRecord)
                        _maxFrameLimit = 0;  // Fixed frame limit is disabled unless single-pass mode

                    _bContinuousRamRingRecord = (ramMode == RamRecordingMode.ContinuosRingBuffer);
                } else {
                    _dst = Dst.Disc;
                }
                
                // _tgtPath gets resolved later, when first frame starts saving
                string emptyString = string.Empty;
                _tgtPath = emptyString;
                 _settingsLog.updateCurrentRecordingFolder(emptyString);

                DateTime zeroed = DateTime.Now;
                long currentTicks = zeroed.Ticks;
                Interlocked.Exchange( ref _timeTickFirstFrame, currentTicks );
	            Interlocked.Exchange( ref _timeTickCurrentFrame, currentTicks );
                _isRecording = true;
                
                return true;
            }
            catch (Exception sinkEx)
            {
                ex = sinkEx;
                _isRecording = false;       // Just making sure
                _hasErrors = true;
                Log.log("Video recording start failed", ex);
                throw ex;
            }
        }

        public bool stop()
        {
	        _isRecording = false;
	        lock(_vpxEncMutex)
	        {
		        VpxEnc vpxEncLocalRef = _vpxEnc;
		        if( vpxEncLocalRef != null ) {
			        vpxEncLocalRef.Dispose();
			        _vpxEnc = null;
		        }
	        }

	        if( _framesSaved > 0 )
	        {
		        if( _dst == Dst.Ram )
		        {
			        _ramRecorder.updateSettingsLog(_settingsLog);
		        } else {
			        long initTicks = Interlocked.Read( ref _timeTickFirstFrame );
			        long endTicks = Interlocked.Read( ref _timeTickCurrentFrame );
			        ValueRange timeRange = new ValueRange( initTicks, endTicks );
			        string nullString = null;
			        ExportLoggedSettings nullLoggedSettings = null;
			        _settingsLog.saveSettingsLogFileAndResetState( timeRange, nullString, nullLoggedSettings );
		        }
	        }

	        return true;
        }

        public unsafe bool storeRamGray12(DateTime time, byte* pImg, int xRes, int yRes)
        {
            try {
                if( _dst != Dst.Ram )
                    return false;

                RamRecorder ramRecorder = _ramRecorder;
	            if(	ramRecorder != null &&
		                _isRecording &&
		                !_hasErrors &&
                        !_ramAutoSaveTriggered )
	            {
                    if( doSkipThisFrame() )
                        return true;           // Forget about this frame - user requested frame rate limiting

		            if( ramRecorder.storeGray12( time, pImg, xRes, yRes) )
		                _framesSaved++;

                    return true;
	            }

	            return false;
            }
            catch (Exception ex) {
                _hasErrors = true;
	            _ramSaveException = ex;
	            return false;
            }
        }

        public unsafe bool storeRamGray8(DateTime time, byte* pImg, int xRes, int yRes)
        {
            try {
                if( _dst != Dst.Ram )
                    return false;

                RamRecorder ramRecorder = _ramRecorder;
	            if(	ramRecorder != null &&
		                _isRecording &&
		                !_hasErrors &&
                        !_ramAutoSaveTriggered )
	            {
                    if( doSkipThisFrame() )
                        return true;           // Forget about this frame - user requested frame rate limiting

		            if( ramRecorder.storeGray8( time, pImg, xRes, yRes) )
		                _framesSaved++;

                    return true;
	            }

	            return false;
            }
            catch (Exception ex) {
                _hasErrors = true;
	            _ramSaveException = ex;
	            return false;
            }
        }

        public unsafe bool storeRamGray16(DateTime time, ushort* pImg, int xRes, int yRes, int bits)
        {
            return storeRamGray16(time, pImg, xRes, yRes, bits, false);
        }

        public unsafe bool storeRamGray16(DateTime time, ushort* pImg, int xRes, int yRes, int bits, bool bBigEndian)
        {
            try {
                if( _dst != Dst.Ram )
                    return false;

                RamRecorder ramRecorder = _ramRecorder;
	            if(	ramRecorder != null &&
		                _isRecording &&
		                !_hasErrors &&
                        !_ramAutoSaveTriggered )
	            {
                    if( doSkipThisFrame() )
                        return true;           // Forget about this frame - user requested frame rate limiting

		            if( ramRecorder.storeGray16( time, pImg, xRes, yRes, bits, bBigEndian) )
		                _framesSaved++;

                    return true;
	            }

	            return false;
            }
            catch (Exception ex) {
                _hasErrors = true;
	            _ramSaveException = ex;
	            return false;
            }
        }

        public bool storeRamBmp(DateTime time, System.Drawing.Bitmap bmp, int bits)
        {
            try {
                if( _dst != Dst.Ram )
                    return false;

                RamRecorder ramRecorder = _ramRecorder;
	            if(	ramRecorder != null &&
		                _isRecording &&
		                !_hasErrors &&
                        !_ramAutoSaveTriggered )
	            {
                    if( doSkipThisFrame() )
                        return true;           // Forget about this frame - user requested frame rate limiting

                    if( ramRecorder.storeBmp( time, bmp, bits) )
                        _framesSaved++;

		            return true;
	            }

	            return false;
            }
            catch (Exception ex) {
                _hasErrors = true;
	            _ramSaveException = ex;
	            return false;
            }
        }

        public bool storeFrameToDisc(Bitmap image, DateTime timeStamp, [MarshalAs(UnmanagedType.U1)]bool bGrayscale, string detailName, int detailBitsPerPixel)
        {
            if( _dst != Dst.Disc )
                return false;

            if(image != null)
            {
                if(_settings != null && _isRecording && !_hasErrors && !_ramAutoSaveTriggered)
                {
                    string newName;
                    bool bIsGrayscale16bit;

                    if( doSkipThisFrame() )
                        return true;           // Forget about this frame - user requested frame rate limiting

                    try {
                        if(_vpxEnc != null)
                        {
                            lock (_vpxEncMutex)
                            {
                                if( _vpxEnc != null )
                                {
                                    if( _settings.isSaveTimeStampsWithImages() )
                                        image = _timeStampsRenderer.renderTo(timeStamp, image);

                                    GridDrawItemsCache gridCache = _gridDrawItemsCache;
                                    if( gridCache != null && _settings.isSaveGuideLinesWithImages() )
                                        image = gridCache.renderCurrentGridDrawItemsTo(image);

                                    return storeFrameToVideo(image, timeStamp, detailBitsPerPixel);
                                }
                            }
                        }
                    } catch (Exception ex) {
                        _hasErrors = true;
                        Log.log("VP8 encoding exception", ex);
                        throw ex;
                    }

                    bIsGrayscale16bit = image.PixelFormat == PixelFormat.Format64bppArgb || image.PixelFormat == PixelFormat.Format48bppRgb;
                    
                    
                    if(_settings.isLimitDynamicRangeTo8Bit() && bIsGrayscale16bit)
                    {
                        _convBuffer = PixelFormatConverter.getOrReAllocateBmp(_convBuffer, PixelFormat.Format32bppRgb, image.Width, image.Height );
                        Bitmap rgb32Bmp = _convBuffer;
                        PixelFormatConverter.highBitRgbToRgb32(image, detailBitsPerPixel, rgb32Bmp);
                        bIsGrayscale16bit = false;
                        detailBitsPerPixel = 8;
                        image = _convBuffer;
                    }

                    // If this is the first image being saved, create the directory for saving
                    if( _framesSaved == 0 )
                    {
                        string trgRootDir = _nameService.createAndGetSaveDirectory(timeStamp);
	                    Interlocked.Exchange( ref _timeTickFirstFrame, timeStamp.Ticks );
                        _tgtPath = trgRootDir;

                        uint frameSkip = _frameSkip;
	                    uint limit = _maxFrameLimit;
	                    Log.log("VideoRecorder: Starting recording to " + trgRootDir);
	                    Log.log("VideoRecorder: Limit =" + limit + ", Skip=" + frameSkip);

                        try
                        {
                            throwIfDestDirectoryForbidden(trgRootDir, _forbiddenFolder);       // Will throw when blocked
                        }
                        catch( Exception ex )
                        {
                            Log.log("VideoRecorder: Directory create failed: " + trgRootDir, ex);
                            _hasErrors = true;
                            throw ex;
                        }

                        _settingsLog.updateCurrentRecordingFolder(trgRootDir);      // Use complete folder name instead of the base folder
                    }

                    // Where a detail name is given, just use that one
                    if( detailName != null && detailName.Length > 0 )
                        newName = _tgtPath + detailName + _fileExt;
                    else
                        newName = _nameService.getNewFilename(_tgtPath, timeStamp, _fileExt);

                    Interlocked.Exchange( ref _timeTickCurrentFrame, timeStamp.Ticks );

                    try
                    {
                        if( File.Exists(newName) )
                        {
                            if(_throwErrorWhenDuplicateFilename)
                                throw new Exception(string.Format(_messages.getLocalizedString("VideoRecordErrorDuplicateFile"), newName, _tgtPath));
                            else {
                                if( _bForceUniqueFilenames )
                                    newName = getUniqueFilenameForDuplicate(newName);
                            }
                        }
                        
                        if(_settings.isSaveTimeStampsWithImages())
                            image = _timeStampsRenderer.renderTo(timeStamp, image);

                        GridDrawItemsCache gridCache = _gridDrawItemsCache;
                        if( gridCache != null && _settings.isSaveGuideLinesWithImages() )
                            image = gridCache.renderCurrentGridDrawItemsTo(image);

                        ImageFormat imgFormatLocalRef = _imgFormat;
                        if(imgFormatLocalRef == ImageFormat.Tiff && bGrayscale && bIsGrayscale16bit)
                            _tiff.saveGrayscale(image, newName, detailBitsPerPixel, _messages);
                        else
                            image.Save(newName, imgFormatLocalRef);
                    }
                    catch (Exception ex)
                    {
                        Log.log("VideoRecorder: Failed to save image " + newName, ex);
                        _hasErrors = true;
                        throw ex;
                    }

                    _framesSaved++;
                    return true;
                }
            }

            return false;
        }

        // Encodes a frame into the WebM video (called with _vpxEncMutex held); the first frame creates the folder
        // and the video file, named like the first image of an image recording
        private bool storeFrameToVideo(Bitmap image, DateTime timeStamp, int bitsPerPixel)
        {
            if( _framesSaved == 0 )
            {
                string trgRootDir = _nameService.createAndGetSaveDirectory(timeStamp);
                Interlocked.Exchange( ref _timeTickFirstFrame, timeStamp.Ticks );
                _tgtPath = trgRootDir;
                Log.log("VideoRecorder: Starting WebM recording to " + trgRootDir);
                throwIfDestDirectoryForbidden(trgRootDir, _forbiddenFolder);       // Will throw when blocked

                _currentVideoFilename = _nameService.getNewFilename(trgRootDir, timeStamp, _fileExt);
                _settingsLog.updateCurrentRecordingFolder(trgRootDir);
                _vpxEnc.doOpenOnFirstFrame(_currentVideoFilename, image);
                if( _fixedFps > 0 )
                    _vpxEnc.enableFixedFpsMode(_fixedFps, 1);
            }

            double fpsHint = Interlocked.CompareExchange(ref _inAvgFpsHint, 0, 0);
            if( fpsHint > 0 )
                _vpxEnc.setAvgFrameRateHint(fpsHint);

            Interlocked.Exchange( ref _timeTickCurrentFrame, timeStamp.Ticks );
            _vpxEnc.encodeFrameToFile(image, bitsPerPixel, new FrameTimeSpan(timeStamp.Ticks, -1));     // end -1: not known yet
            _framesSaved++;
            return true;
        }

        // RAM buffering times (boxed uint seconds) of the settings; 0 seconds means undefined
        private RamRecorderTimeLimits createRamRecorderTimeLimits(VideoRecSettings settings)
        {
            RamRecorderTimeLimits limits = new RamRecorderTimeLimits();
            limits.MaxBufferTimeT1 = secondsOrNull(settings.getRamBufferTimeLimitSeconds());
            limits.MaxBufferTimeT2 = secondsOrNull(settings.getRamBufferPostBufferTimeLimitSeconds());
            if( settings.getRamRecordingMode() == RamRecordingMode.ContinuosRingBuffer )
                limits.MaxBufferTimeContinuous = secondsOrNull(settings.getRamBufferContinuousLimitSeconds());
            return limits;
        }

        private static ValueType secondsOrNull(uint seconds)
        {
            return (seconds > 0) ? (ValueType)seconds : null;
        }

        // Returns true if a recording is ongoing
        public bool isRecording()
        {
            return _isRecording;
        }

        // Returns true if a recording is ongoing and destination is memory
        public bool isRecordingToRam()
        {
            return _isRecording && _dst == Dst.Ram;
        }

        public bool isRecordingToDisc()
        {
            return _isRecording && _dst == Dst.Disc;
        }

        // Returns true if maximum number of frames has been reached, according to current settings
        public bool isMaxFrameLimitReached()
        {
            if(_isRecording)
            {
                if(_maxFrameLimit > 0)
                {
                    if(isRecordingToRam() && _ramRecorder.RecordingMode != RamRecordingMode.SinglePassRecord)
                        return false;

                    // This makes storage more predictable, as skip frames don't affect this number
                    return _framesSaved >= _maxFrameLimit;
                }
            }

            return false;
        }

        // Returns true if recording to memory buffer and memory buffer is full.
        public bool isRamBufferFull()
        {
            return _ramRecorder.isRamBufferFull();
        }

        // Returns the number of frames currently stored
        public uint getNumOfFramesStored()
        {
	        uint frames = _framesSavedByVideoExportThread;
            if( frames == 0 ) {
		        frames = _framesSaved;
	        }

	        return frames;
        }

        public void setNumberOfFramesStoredByVideoExporterThread(uint numOfFrames)
        {
            _framesSavedByVideoExportThread = numOfFrames;
        }

        public uint getNumberOfFramesStoredByVideoExporterThread()
        {
            return _framesSavedByVideoExportThread;
        }

        // Returns the maximum limit, if 0 no limit specified
        public uint getMaxFramesLimit()
        {
            return _maxFrameLimit;
        }

        // Returns true if this VideoRecorder uses maxFramesLimit.
        public bool usesFrameLimit()
        {
            return _maxFrameLimit != 0;
        }

        // Returns true if frame skip feature is enabled
        public bool usesFrameSkip()
        {
            return _frameSkip != 0;
        }

        // Returns true if storage thread (write-to-dist or write-to-RAM) or interface has detected an error while recording
        public bool hasErrors()
        {
            return _hasErrors;
        }

        public Dst getDst()
        {
            return _dst;
        }

        public RamRecorder getRamRecorder()
        {
            return _ramRecorder;
        }

        public double getRamBufferFullnessInPercents()
        {
            return _ramRecorder.BufferFullnessPercents;
        }

        // Returns the target path for the current recording
        public string getCurrentTgtPath()
        {
            return _tgtPath;
        }

        public string getCurrentVideoFilename()
        {
            return _currentVideoFilename;
        }

        public void checkAndThrowRamRecordingExceptions()
        {
            if( _hasErrors )
            {
                Exception ex = _ramSaveException;
                if(ex != null)
                {
                    _ramSaveException = null;
                    Log.log("RAM buffer save exception", ex);
                    throw ex;
                }
            }
        }

        public void clearAndReStartRamRecord()
        {
            if( isRecordingToRam() )
            {
                _framesSaved = 0;
                _ramRecorder.clearAndReStartRamRecord();
	            _ramAutoSaveTriggered = false;
                _hasErrors = false;
	            if( !_isRecording ) {
		            _isRecording = true;
	            }
            }
        }

        public bool isSinglePassRamRecordModeWithAutoSave()
        {
            if( _dst == Dst.Ram ) {
                VideoRecSettings settingsLocalRef = _settings;
                if( settingsLocalRef != null )
                {
                    if( settingsLocalRef.captureToRAM() && settingsLocalRef.getRamRecordingMode() == RamRecordingMode.SinglePassRecord ) {
                        if( _settings.useRamBufferAutoSaveImages() )
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public bool shouldDoSinglePassRamRecordAutoSave()
        {
            if(isSinglePassRamRecordModeWithAutoSave() && !_ramAutoSaveTriggered)
            {
                if(isMaxFrameLimitReached())
                {
                    _ramAutoSaveTriggered = true;           // Make sure we don't do that multiple times
                    return true;
                }
            }

            return false;
        }

        public void setForceUniqueFilenames([MarshalAs(UnmanagedType.U1)]bool bForce)
        {
            _bForceUniqueFilenames = bForce;
        }

        public bool getForceUniqueFilenames()
        {
            return _bForceUniqueFilenames;
        }

        public void setThrowErrorWhenDuplicateFilename([MarshalAs(UnmanagedType.U1)]bool bState)
        {
            _throwErrorWhenDuplicateFilename = bState;
        }

        public bool getThrowErrorWhenDuplicateFilename()
        {
            return _throwErrorWhenDuplicateFilename;
        }

        public string getForbiddenFolder()
        {
            return _forbiddenFolder;
        }

        public void setForbiddenFolder(string folder)
        {
            _forbiddenFolder = folder;
        }

        // Grid draw items from this cache are rendered into the saved images
        public void connectToGridDrawItemsCache(GridDrawItemsCache cache)
        {
            _gridDrawItemsCache = cache;
        }

        public void setFixedFrameRate(int fps)
        {
            _fixedFps = fps;
        }

        public void setInputFrameRateHint(double fps)
        {
            Interlocked.Exchange(ref _inAvgFpsHint, fps);
        }

        public void resetRealFrameRateReliableTracking()
        {
            Interlocked.Exchange(ref _numUpdatesRealFrameRateReliable, 0);
        }

        public bool updateFrameRateReliableEnoughAndGiveAnswer()
        {
	        long updatesOfRealFrameRate = Interlocked.Read( ref _numUpdatesRealFrameRateReliable );

	        Interlocked.Increment( ref _numUpdatesRealFrameRateReliable );
	        return ( updatesOfRealFrameRate == 6 );
        }


        // Used from outside object
        public TimeStampsRenderer getTimeStampsRenderer()
        {
            return _timeStampsRenderer;
        }


        // Validates a media format string and falls back to the default format when it is not supported
        public static string validateMediaFormat(string imgFormat, [MarshalAs(UnmanagedType.U1)]bool bWebmAllowed)
        {
            if(imgFormat == null) {
                return VideoRecSettings.DEFAULT_MEDIA_FORMAT;
            }

            imgFormat = imgFormat.ToLower();

            String webmExtension = Module1.GetVideoContainerName(VideoFormat.kVp8VideoInWebM);
            if(!imgFormat.Equals("jpg") && !imgFormat.Equals("png") && !imgFormat.Equals("bmp") && !imgFormat.Equals("tif") && !imgFormat.Equals(webmExtension)) {

                if(imgFormat.Equals("jpeg"))           // Map jpeg to jpg
                    return "jpg";
                else if(imgFormat.Equals("tiff"))      // Map tiff to tif
                    return "tif";
                else
                    return VideoRecSettings.DEFAULT_MEDIA_FORMAT;
            }
            else if( imgFormat.Equals(webmExtension) && !bWebmAllowed )
            {
                return VideoRecSettings.DEFAULT_MEDIA_FORMAT;       // WebM is not allowed here, fall back to the default format
            }
            else
                return imgFormat;
        }

        public static string[] getSupportedImageFileTypes()
        {
            lock (_staticMutex)
            {
                if ( _supportedFileTypes == null )
                {
                    _supportedFileTypes = new string[6];
                    _supportedFileTypes[0] = ".jpg";
                    _supportedFileTypes[1] = ".jpeg";
                    _supportedFileTypes[2] = ".png";
                    _supportedFileTypes[3] = ".bmp";
                    _supportedFileTypes[4] = ".tif";
                    _supportedFileTypes[5] = ".tiff";
                }

                return _supportedFileTypes;
            }
        }

        /// <summary>
        /// Retrieves the list of supported .xxx media file extensions
        /// </summary>
        public static string[] getSupportedMediaFileTypes()
        {
            string[] imgSupport = getSupportedImageFileTypes();
            string[] mediaSupport = new string[imgSupport.Length+2];

            // Copy the list of image formats
            Array.Copy(imgSupport, mediaSupport, imgSupport.Length);

            // Append the video container formats
            mediaSupport[imgSupport.Length] = Module1.GetVideoFileExtension(VideoFormat.kVp8VideoInWebM);
            mediaSupport[imgSupport.Length + 1] = Module1.GetVideoFileExtension(VideoFormat.kUncompressedAvi);

            return mediaSupport;
        }

        // Converts a user-facing string to the ImageFormat to be used internally
        internal static ImageFormat stringToImgFormat(string formatIdString)
        {
            // Image formats that are supported by .NET interface methods
            if(formatIdString.Equals("jpg") || formatIdString.Equals("jpeg"))
                return ImageFormat.Jpeg;
            else if(formatIdString.Equals("bmp"))
                return ImageFormat.Bmp;
            else if( formatIdString.Equals("tif") || formatIdString.Equals("tiff") )
                return ImageFormat.Tiff;
            else if(formatIdString.Equals("png"))
                return ImageFormat.Png;
            else
                return null;
        }

        // Returns true if current frame count is greater than or equal to the recording limit - if storage limit feature is enabled
        [return: MarshalAs(UnmanagedType.U1)]
        private bool doSkipThisFrame()
        {
            // Is there a limit reached or is frame skipping per frame enabled
            if(_maxFrameLimit > 0)
            {
                if(_framesSaved >= _maxFrameLimit)
                    return true;            // Don't check more
            }

            uint skips = _frameSkip;
            if( skips > 0 ) {
	            // Check if current frame falls into the 'do-not-write' at this skip factor 
	            uint frameCounter = _inputCounter;
                if((frameCounter % (skips + 1)) > 0) {
		            _inputCounter = frameCounter + 1;
		            return true;
	            }
            }

            _inputCounter++;
            return false;          // Proceed with this frame
        }


        // Appends a running duplicate number to the name so that it becomes unique
        private string getUniqueFilenameForDuplicate(string duplicateFilename)
        {            
            // Get unique TAG number
            int nDuplicatesFiled;
            string duplicateFilenameNoExt = Path.GetFileNameWithoutExtension(duplicateFilename);
            nDuplicatesFiled = 0;
            if( !_duplicateNamesMap.TryGetValue(duplicateFilenameNoExt, out nDuplicatesFiled) )
            {
                nDuplicatesFiled = 1;
                _duplicateNamesMap[duplicateFilenameNoExt] = 1;
            }
            else {
                nDuplicatesFiled = nDuplicatesFiled + 1;
                _duplicateNamesMap[duplicateFilenameNoExt] = nDuplicatesFiled;
            }

            // Trim off everything after the last .
            string extension = Path.GetExtension(duplicateFilename);
            int lastPeriod = duplicateFilename.LastIndexOf('.');
            string tagText = "" + FileAndFolderNameService.kTagSeparator;
            string tagNewText = duplicateFilename.Substring(0, lastPeriod) + tagText + nDuplicatesFiled + extension;
            return tagNewText;
        }


        /// <summary>
        /// Throws a PathForbiddenException when the destination directory equals the forbidden folder.
        /// </summary>
        private void throwIfDestDirectoryForbidden(string tgtPath, string forbiddenPath)
        {
            if( forbiddenPath != null && forbiddenPath.Length > 0 )
            {
                if( forbiddenPath.Equals(tgtPath) )
                {
                    string baseMessage = _messages.getLocalizedString("VideoRecorderErrorDestForbidden");
                    throw new PathForbiddenException(forbiddenPath, baseMessage);
                }
            }
        }
    }
}
