using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Drawing;

namespace IXVAVIO
{
    /// <summary>
    /// Runs at most one export at a time on a background thread. Caller and worker share the flags
    /// below, and session start and end change under _workerMutex.
    /// </summary>
    public class VideoExporterThread : IDisposable
    {
        // Messages - for localization
        private MessageBundle _messages;

        // Event handler interface taking care of messages from video export tool
        private IVideoExporterEvents _signalHandler;

        // Mutex to protect settings which might be accessed also in other thread.
        private string _workerMutex;

        // Indicates that an export is in progress.
        [MarshalAs(UnmanagedType.U1)]
        private volatile bool _bExportInProgress;

        // Thread doing the video export.
        private Thread _worker;

        // Video buffer from which to get images.
        private IVideoBuffer _buffer;

        // Will be set to "true" in case user requests export abort.
        [MarshalAs(UnmanagedType.U1)]
        private volatile bool _bAbortExport;

        // Will be set to "true" in case user requests export to get paused
        [MarshalAs(UnmanagedType.U1)]
        private volatile bool _bExportPaused;

        /// <summary>
        /// Not volatile, and never read by the worker thread.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        private bool _bUserRequestRecordAutoStart;

        /// <summary>
        /// Instantiate new video exporter thread which has not started yet.
        /// </summary>
        public VideoExporterThread(MessageBundle pBundle)
        {
            _messages = pBundle;
            _signalHandler = null;
            _workerMutex = "VideoExporterThread Mutex";
            _bExportInProgress = false;
            _worker = null;
            _buffer = null;
            _bAbortExport = false;
            _bExportPaused = false;

            _bUserRequestRecordAutoStart = false;
        }

        //
        // Finalizer: abort any ongoing export.
        //
        ~VideoExporterThread()
        {
            // abortExport joins the worker, so finalization waits for a running export to stop.
            Dispose(false);
        }

        //
        // Abort current exporting.
        //
        private void releaseResources()
        {
            abortExport();
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            releaseResources();
        }

        //
        // Stop current exporting and free resources.
        //
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        //------------------------------------------------------------------------
        //-- Public Interface
        //------------------------------------------------------------------------

        /// <summary>
        /// Starts to export frames from buffer to disc/video file as a background thread.
        /// Exporting can be aborted by calling abortExport() if needed.
        /// </summary>
        /// <param name="buffer">Buffer from which to extrace frames and store them to desired disc location.</param>
        /// <param name="params">Video exporting parameters. Ownership gets transferred to VideoExporterThread.</param>
        /// <param name="eventHandler">Event handler receiving export events, must be still valid when thread stops (if needed free af events).</param>
        /// <returns>Null if successful, else error message text in localized form.</returns>
        public string startExport(IVideoBuffer buffer, VideoExporterParams @params, IVideoExporterEvents eventHandler)
        {
            // _worker and _bExportInProgress change only under this lock, so a second call sees a
            // session already running.
            lock (_workerMutex)
            {
                if (_bExportInProgress)
                {
                    // This message comes from the params' bundle, not from _messages.
                    return @params.getMessageBundle().getLocalizedString("VideoExporterErrorSessionInUse");
                }

                //
                // In aviFile writing mode: Pixel Format of the buffer must be compatible with AVI file content format, no conversions in AVI mode. Use always gray 8 bits
                // In either mode, the buffer to be exported should never use a software lookup, because it would distort the
                // pixel values stored to AVI file or discFileWriter
                //
                buffer.disableSoftwareLookup();

                //
                // Grid and guide lines needs to be drawn as well, if video export wants them drawn to captured frames
                // The exporter thread needs to know, what graphics overlays there are in the recorded buffers, so the
                // parameters include the draw styles. Values loaded from user settings at export start are used, not from current capture run
                //
                if (@params.getVideoRecSettings().isSaveGuideLinesWithImages())
                {
                    buffer.setGridRenderStyles(@params.getGridDrawStyles());
                    buffer.setRenderGridAndGuideLines(true);
                }

                // Flags left from an earlier session are cleared before starting, so an old abort
                // or pause does not stop the new export at once.
                _bExportPaused = false;
                _bAbortExport = false;
                _buffer = buffer;
                _signalHandler = eventHandler;

                Thread tmpWorker = null;
                try
                {
                    // Start background thread
                    //
                    ParameterizedThreadStart threadProc = new ParameterizedThreadStart(exportThread);
                    tmpWorker = new Thread(threadProc);
                    // _worker is assigned before Start because the thread procedure reads it to
                    // set its own priority.
                    _worker = tmpWorker;
                    _worker.Name = "Video Exporter Thread";

                    // The lock is held until this method returns, so even a worker that fails at
                    // once waits before clearing _worker and _bExportInProgress.
                    _bExportInProgress = true;
                    _worker.Start(@params);
                }
                catch (Exception exc)
                {
                    // No thread started
                    _worker = null;
                    // Nothing was started, so the session state is rolled back and the next
                    // startExport can run.
                    _buffer = null;
                    _signalHandler = null;
                    _bExportInProgress = false;
                    return exc.Message;
                }

                return null;
            }
        }

        /// <summary>
        /// Pause export, idempotent. Abort cancels pause as well.
        /// </summary>
        /// <returns>false if no export is in progress, else true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool pauseExport()
        {
            // The flag is volatile, so the fast path skips the lock.
            if(_bExportPaused)
                return true;          // Is paused already, no need for mutex set operation
            // State could be changed in parallel from abort, need mutex anyway to be on safe side
            lock (_workerMutex)
            {
                if (!_bExportInProgress)
                    return false;
                // The check is made under the lock so a pause cannot be set after the worker has
                // finished.
                _bExportPaused = true;
            }
            return true;
        }

        /// <summary>
        /// Resume export after pause, idempotent.
        /// </summary>
        /// <returns>false if no export is in progress, else true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool resumeExport()
        {
            if (!_bExportPaused)
                return true;       // Not paused, no need for mutex operation either
            // State could be changed in parallel from abort, need mutex anyway to be on safe side
            lock (_workerMutex)
            {
                if (!_bExportInProgress)
                    return false;  // Video capture abort happened
                _bExportPaused = false;
            }
            return true;
        }

        /// <summary>
        /// Is export paused?
        /// </summary>
        /// <returns>true iff paused</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isPaused()
        {
            return _bExportPaused ;
        }
        
        /// <summary>
        /// Abort exporting if still ongoing. This call blocks until the thread aborts.
        /// </summary>
        /// <returns>Always true, if no export was ongoing, nothing happens.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool abortExport()
        {
            Thread latestWorker;
            lock (_workerMutex)
            {
                latestWorker = _worker;
                // The abort flag stays set after the session ends; startExport clears it on the
                // next start.
                _bAbortExport = true;
            }

            if (latestWorker != null)
            {
                // Join must happen outside the lock, because the worker takes the same lock at its
                // end. Joining while holding it would never return.
                latestWorker.Join();
            }

            return true;
        }

        /// <summary>
        /// Has an export abort been requested?
        /// </summary>
        /// <returns>Returns true if abortExport() has been called.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isAborted()
        {
            bool bAborted;
            lock (_workerMutex)
            {
                bAborted = _bAbortExport;
            }
            return bAborted;
        }

        /// <summary>
        /// Is an export operation ongoing?
        /// </summary>
        /// <returns>Returns true if an export session is ongoing.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isExportInProgress()
        {
            bool bExportIsOngoing;
            lock (_workerMutex)
            {
                bExportIsOngoing = _bExportInProgress;
            }
            return bExportIsOngoing;
        }

        /// <summary>
        /// Is an export operation ongoing? Reads the state without taking the mutex.
        /// </summary>
        /// <returns>Returns true if an export session is ongoing.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isExportInProgressLockless()
        {
            // The value may already be stale when the caller acts on it.
            return _bExportInProgress;
        }

        /// <summary>
        /// User request flag going to be showed on video capture control with GUI button that can turn record start on
        /// </summary>
        /// <returns>True if the user has requested record auto start</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isUserRequestRecordAutoStart()
        {
            return _bUserRequestRecordAutoStart;
        }

        public void setUserRequestRecordAutoStart([MarshalAs(UnmanagedType.U1)] bool bRequestAutoStart)
        {
            _bUserRequestRecordAutoStart = bRequestAutoStart;
        }


        //------------------------------------------------------------------------
        //-- Private Thread Procedure
        //------------------------------------------------------------------------

        private void exportThread(object threadParams)
        {
            // NOTE! This thread function frees VideoExporterParams passed to it. Hence we must obtain all locally needed info at start.
            //
            VideoExporterParams exportParams = (VideoExporterParams)threadParams;
            // The bundle is read now because the params are disposed at the end of the thread.
            MessageBundle messages = exportParams.getMessageBundle();

            //
            // Lower thread priority to normal or less
            //
            if (!exportParams.isUsingWebmOutput())
                // The webm exporter is quite CPU hungry.
                // In it's case some reduction in thread priority distorts progress bar updates badly
                _worker.Priority = ThreadPriority.Lowest;

            //
            // Create video exporter object for video file either
            // AVI or Matrox MIL MPEG-4 / WebM etc we use 
            //
            VideoRecorder pVideoFile = null;
            using (AviWriterGuard pAviFile = new AviWriterGuard())
            {
                try
                {
                    if (!exportParams.isUsingAviOutput())
                    {
                        pVideoFile = new VideoRecorder(null, exportParams.getMessageBundle());
                        VideoRecSettings settings = exportParams.getVideoRecSettings();
                        // These settings override the capture settings, so every frame in the
                        // range is written exactly once with no frame limit.
                        settings.setCaptureToRAM(false);
                        settings.setFrameSkip(1);       // All frames converted to video file
                        settings.setMaxFrames(0);       // No bound, record whole session

                        // If the input is timestamped, it is possible to calculate the used FPS value and pass for VideoRecorder as hint
                        if (exportParams.isUsingWebmOutput() && _buffer.isTimeStampsKnownForAllFiles())
                        {
                            VideoStreamAnalyzer pAnalyzer = new VideoStreamAnalyzer();
                            // The frame-rate hint is only an optional aid, so an analysis that
                            // fails leaves the recorder without one.
                            if (pAnalyzer.analyze(_buffer))
                            {
                                pVideoFile.setInputFrameRateHint(pAnalyzer.AvgFpsWithoutGaps);
                            }
                            IDisposable pDiscard = pAnalyzer as IDisposable;
                            if (pDiscard != null)
                                pDiscard.Dispose();
                        }

                        if (exportParams.getAviForcedFps() != null)
                            pVideoFile.setFixedFrameRate(Convert.ToInt32(exportParams.getAviForcedFps()));   // a forced frame rate applies to WebM too
                        pVideoFile.start(settings, exportParams.getGridDrawStyles());
                    }
                    else
                    {
                        // AVI Writer handling by interop stubs
                        //
                        int iFpsProbe = 0;
                        pAviFile.set(new AviWriterNET(_messages));       // take ownership, guard class will dispose the object from now on
                        AviWriterNET.TimingMode eTiming = AviWriterNET.TimingMode.FixedFrameRate;
                        if (exportParams.getAviForcedFps() != null)
                        {
                            iFpsProbe = Convert.ToInt32(exportParams.getAviForcedFps());
                            eTiming = AviWriterNET.TimingMode.FixedFrameRate;
                        }
                        else
                        {
                            // Without a forced rate, timing is variable and the base frame rate is
                            // derived from the shortest frame interval.
                            int iMinFrameInterval = Convert.ToInt32(exportParams.getAviMinFrameDurationMilliSec());
                            eTiming = AviWriterNET.TimingMode.VariableFrameRate;
                            iFpsProbe = pAviFile.get().decideBaseFrameRate(iMinFrameInterval);
                        }
                        String strAviCreateError = pAviFile.get().openAviFile(exportParams.getAviFilename(), iFpsProbe, eTiming);
                        // A non-null string means failure. It is thrown so that this start failure
                        // goes through the same catch as the others.
                        if (strAviCreateError != null)
                        {
                            throw new Exception(strAviCreateError);
                        }
                    }
                }
                catch (Exception except)
                {
                    //
                    // Create new instance failed.
                    //
                    string strError = except.Message;

                    string strErrBoxTitle = getErrorBoxTitle(exportParams.isUsingAviOutput(), messages);

                    if (!exportParams.isUsingAviOutput())
                    {
                        // Video recorder exception
                        if (pVideoFile != null)
                        {
                            pVideoFile.Dispose();
                            pVideoFile = null;
                        }
                    }
                    else
                    {
                        // AVI exception
                        pAviFile.set(null);         // Alternative to Dispose, leaves valid null guard
                    }

                    // No error is shown if the user aborted during start.
                    if ((_signalHandler != null) && (!_bAbortExport))
                    {
                        String strHigh = messages.getLocalizedString("VideoExporterErrorExportStartFails");
                        _signalHandler.videoExporterError(strErrBoxTitle, String.Format(strHigh, strError));
                    }
                    _signalHandler = null;
                    _buffer = null;
                    // Session state is cleared under the lock, so startExport and
                    // isExportInProgress see the session as ended.
                    lock (_workerMutex)
                    {
                        _worker = null;
                        _bExportInProgress = false;
                    }
                    return;
                }


                //
                // Loop through frame buffer
                //
                // Alloc image data structure, For Matrox Buffer the image caller must specify bits per channel as well,
                // Matrox mono8 / mono16 bit matters. We allow only one input pixel format, the grayscale 8 bit (assumed), so
                // for other backends we will pass a negative value here
                //
                Bitmap frameBitmap = null;
                ImageInfo frameProperties = new ImageInfo();
                int iFrameIdxBegin = exportParams.getFrameIndexBegin();
                int iFrameIdxEnd = exportParams.getFrameIndexEnd();
                AviFileSizeGuard avFilesizeGuard = new AviFileSizeGuard();
                Boolean bException = false;

                // Loop through all frames selected
                //
                int iFrame = 1;
                // Both ends are inclusive: begin 10 and end 19 is 10 frames. iFrame counts from 1
                // within the export.
                int iTotalExportSize = iFrameIdxEnd - iFrameIdxBegin + 1;
                try
                {
                    // The interval is clamped to at least 1, so the modulo below never divides by
                    // zero.
                    int progressUpdateInterval = Math.Max(exportParams.getProgressUpdateInterval(), 1);
                    int delayBetweenSaves = exportParams.getIdleTimeBetweenSavesMs();
                    // Abort is checked before every frame. A pause polls every 40 ms, and an abort
                    // also ends the pause.
                    for (int iFrameIdx = iFrameIdxBegin; !_bAbortExport && iFrameIdx <= iFrameIdxEnd; iFrameIdx++)
                    {
                        // Implement pause functionality with a polling structure, that prefers sleep looping
                        // over sleep with exact timing
                        while (_bExportPaused && !_bAbortExport)
                            Thread.Sleep(40);
                        // Reached when an abort ended a pause, so no further frame is read.
                        if (_bAbortExport)
                            break;

                        //
                        // Read frame to frameBitmap
                        //
                        frameBitmap = _buffer.getFrame(iFrameIdx, frameBitmap, frameProperties);

                        //
                        // Write frame - Base on file type to Video File or AVI file.
                        //
                        AviWriterNET avi2 = pAviFile.get();
                        if (avi2 != null)
                        {
                            // NOTE! If bitmap has color shifts, check that the correct 8- or 16-bit grayscale capture setting is selected, also in AVI postprocessing UI this needs to be selected correct!
                            bool bDecRaw = _buffer.VideoSrc == IVideoBuffer.Src.Disc;
                            String aviWriteError = avi2.writeBitmap(frameBitmap, frameProperties.BitsPerChannel, bDecRaw, frameProperties.TimeStamp);
                            if (aviWriteError != null)
                            {
                                throw new Exception(aviWriteError);
                            }
                            // When the size limit is exceeded the guard may replace the writer in
                            // pAviFile, so the writer is read again. Errors from that switch are
                            // rethrown by throwIfExceptions.
                            avFilesizeGuard.createNewAviWhenFileSizeLimitExceeded(pAviFile, frameBitmap);
                            avi2 = pAviFile.get();
                            avFilesizeGuard.throwIfExceptions();
                        }
                        else if (pVideoFile != null)
                        {
                            int bits = -1;
                            // Bits per channel are passed only for the camera source; other
                            // sources get -1.
                            if (_buffer.VideoSrc == IVideoBuffer.Src.Camera)   // Source Matrox MIL
                            {
                                bits = frameProperties.BitsPerChannel;
                            }
                            pVideoFile.storeFrameToDisc(frameBitmap, frameProperties.TimeStamp, frameProperties.bGrayscale, frameProperties.Name, bits);
                        }

                        //
                        // Update progress to GUI
                        //
                        if (_signalHandler != null && !_bAbortExport)
                        {
                            // Progress is sent for the first frame, every interval and the last
                            // frame. With interval 25 and 100 frames that is frames 1, 25, 50, 75
                            // and 100.
                            if (iFrame == 1 || (iFrame % progressUpdateInterval) == 0 || iFrameIdx >= iFrameIdxEnd)
                            {
                                _signalHandler.videoExporterProgressUpdate(iFrameIdx, iFrame, iTotalExportSize, frameProperties.Name);
                            }
                        }

                        // Increment current export frame index by one
                        iFrame++;
                        // No delay follows the last two indexes. With end 19 the waits stop after
                        // index 17.
                        if (delayBetweenSaves > 0 && iFrameIdx + 1 < iFrameIdxEnd)
                            // Add any delay to balance CPU load between camera recording thread
                            Thread.Sleep(delayBetweenSaves);
                    }

                    //
                    // Save the settings log of the capturing session, if user enabled this. This code snippet must run before
                    // video recorder is disposed and while the buffer it references still exists
                    //
                    if (iFrame > 1)
                    {
                        // Reached only if at least one frame was written.
                        SettingsLog settingsLog = exportParams.getSettingsLog();
                        if (settingsLog != null)
                        {
                            //
                            // Resolve log file save folder. Typically one DirectoryName of video file target path, but a video sequence may overlap several directories in rare edge cases
                            //
                            String strCurFolder = getCurrentDestFolder(pVideoFile, exportParams);
                            String strLogTag = getSettingsLogDetailTagByFormat(pVideoFile, exportParams);
                            settingsLog.updateCurrentRecordingFolder(strCurFolder);
                            // Resolve span from image metadata of first and last post process frame
                            ValueRange pSpanExport = new ValueRange();
                            // The span uses the requested begin and end indexes, even when the
                            // export was aborted early.
                            _buffer.getTimeSpanBetweenFrames(iFrameIdxBegin, iFrameIdxEnd, pSpanExport);
                            settingsLog.saveSettingsLogFileAndResetState(pSpanExport, strLogTag);
                        }
                    }
                }
                catch (Exception exc)
                {
                    //
                    // Process has stopped due to error inside the write loop
                    //
                    bException = true;
                    // The error is reported even if an abort was also requested.
                    if (_signalHandler != null)
                    {
                        String title;
                        if (exportParams.isUsingAviOutput())
                            title = messages.getLocalizedString("VideoExporterErrorTitleAviWrite");
                        else
                            title = messages.getLocalizedString("VideoExporterErrorTitleMediaWrite");

                        String strError = String.Format(messages.getLocalizedString("VideoExporterErrorFrameSave"),
                            iFrame, iTotalExportSize, exc.Message); 
                        _signalHandler.videoExporterError(title, strError);
                    }
                }

                // The recorder is stopped only after the settings log, which reads its current
                // target path.
                if (pVideoFile != null)
                {
                    //
                    // Stop the video export session
                    //
                    pVideoFile.stop();
                    pVideoFile.Dispose();
                }
                // The AVI writer is released here on every path that reached the loop.
                pAviFile.set(null);         // Alternative to dispose, guard gets valid null inside

                //
                // Send export results to client
                //
                if ((!bException) && (!_bAbortExport))
                {
                    //
                    // Tell event handler export has ended.
                    //   Notice that event handler functions are called from this thread!
                    //
                    IVideoExporterEvents handler = _signalHandler;
                    // Completion is signalled only when there was neither an error nor an abort.
                    if (handler != null)
                    {
                        handler.videoExporterExportEnds(iTotalExportSize);
                    }
                }

                //
                // Export complete.
                //
                _signalHandler = null;
                _buffer = null;
                // Session state is cleared only after the writers are closed, so a new startExport
                // cannot begin while files are still open. The params are disposed last, after
                // every read from them.
                lock (_workerMutex)
                {
                    _worker = null;
                    _bExportInProgress = false;
                }

                // Delete the copy of params here
                if (threadParams as IDisposable != null)
                    (threadParams as IDisposable).Dispose();
            }
        }

        private string getErrorBoxTitle(bool bUseAviOutput, MessageBundle messages)
        {
            //
            // Select error box title based on file format
            //
            if (bUseAviOutput)
                return messages.getLocalizedString("VideoExporterErrorTitleAviWrite");
            else
                return messages.getLocalizedString("VideoExporterErrorTitleMediaWrite");
        }


        private String getCurrentDestFolder(VideoRecorder recorder, VideoExporterParams exportParams)
        {
            if (recorder != null)
            {
                return recorder.getCurrentTgtPath();
            }
            // The AVI target folder is returned with a trailing separator.
            if (exportParams.isUsingAviOutput())
            {
                return FileAndFolderNameService.withDirSeparator(System.IO.Path.GetDirectoryName(exportParams.getAviFilename()));
            }
            return String.Empty;
        }

        //
        // Resolves the detail tag for the settings log filename by export format.
        // Null means no detail tag is used.
        //
        private String getSettingsLogDetailTagByFormat(VideoRecorder recorder, VideoExporterParams exportParams)
        {
            // AVI exports are tagged with the AVI file name, without path or extension.
            if (exportParams.isUsingAviOutput() && !String.IsNullOrWhiteSpace(exportParams.getAviFilename()))
            {
                // Tag is the AVI filename without path and extension
                return Path.GetFileNameWithoutExtension(exportParams.getAviFilename());
            }
            if (exportParams.isUsingWebmOutput())
            {
                if (recorder != null && !String.IsNullOrWhiteSpace(recorder.getCurrentVideoFilename()))
                {
                    //
                    // Use the standard settings log filename while none exists in the target folder
                    //
                    if (exportParams.isPreferSimpleSettingsLogFilenames() &&
                        !SettingsLog.isStandardLogFilePresent( getCurrentDestFolder( recorder, exportParams ) ) )
                    {
                        // The simple standard log name is used only while no standard log exists
                        // in the target folder. After that the video file name keeps the logs
                        // apart.
                        return null;
                    }
                    else
                    { 
                        return Path.GetFileNameWithoutExtension(recorder.getCurrentVideoFilename());
                    }
                }
                return null;
            }
            return null;
        }
    }
}
