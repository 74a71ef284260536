/*
 * Handles the main window's commands for exiting, opening a still image, toggling toolbar and
 * status bar items, starting and stopping recording, saving snapshots and closing down. It also
 * carries the per-frame path from a capture source into the recorder and the preview panel. Each
 * frame goes through imageUpdate: it updates the capture fps and histogram, feeds the video
 * recorder under a lock on _videoRecorder, and then hands the buffer to the image panel or
 * discards it. Preview throttling uses the frame decimator once its estimate is reliable, and
 * otherwise a tick delay that updatePreviewFpsImpl writes with Interlocked. Shutdown releases
 * capture engines, guards, recorder, player and camera in a fixed order before saving window
 * placement.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Net.Http;
using System.Security;
using System.Numerics;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Generic;

using Microsoft.Win32;

namespace IXVAVIO
{
    public partial class Form1 : System.Windows.Forms.Form, IMainFormUI, IChartMainWin, IRamRecorderEvents,
                        IVideoExporterEvents, ISerialPortEvents, IGridLineContextMenuAdapter,
                        IFullScreenActions, IHistogramWindowEvents, IAutoDeleteEvents,
                        IWinMediaCaptureEvents
    {
        #region *** Recently Opened Files MRU List Methods
       
        // ----------------------------------------------------------------------
        private void menuItemExit_Click(System.Object sender, System.EventArgs e)
        {
            // Each field is copied to a local first, so the null check and the call use the same
            // reference even if the field is cleared meanwhile.
            ImagePanel panel = _imagePanel;
            if (panel != null)
                panel.setRun(false);

            ImagePlayer imagePlayer = _imagePlayer;
            if ((imagePlayer != null) && imagePlayer.isPlaying())
                imagePlayer.pause();

            // This resolves to the hiding Close defined below, which shuts the camera before the
            // base form closes.
            Close();
        }

        private void menuItemOpenImage_Click(object sender, System.EventArgs e)
        {
            Bitmap bmp;

            // The image player is paused and disconnected before a still image is loaded, and its
            // toolbar controls are hidden and repainted at once.
            if (isShowingImagePlayer())
            {
                ImagePlayer imagePlayer = _imagePlayer;

                if (imagePlayer != null)
                {
                    imagePlayer.pause();
                    imagePlayer.connectTo(null);
                }
                showImagePlayerControls(false);

                toolStrip1.Invalidate();
                toolStrip1.Update();
            }

            // Closes any open camera by calling its menu handler directly with null sender and
            // arguments.
            menuItemCloseCamera_Click(null, null);

            showGainControls(false);
            showCameraFpsTuneControls(false);

            OpenFileDialog dlg = new OpenFileDialog();
            // Clone returns object, so the cast restores the filter string.
            dlg.Filter = (string)_imageFileFilter.Clone();
            // Old-file auto delete is paused while the dialog is open. It is restarted on every
            // path: in the finally after a load attempt, or in the else branch when the dialog is
            // cancelled.
            stopOldFileAutoDelete();

            if (dlg.ShowDialog(getTopMostWindow()) == DialogResult.OK)
            {
                setSrcCamButtonState(false);
                setSrcFolderButtonState(false);
                setSrcRamButtonState(false);

                string strFileName = dlg.FileName;

                // Loading runs under the same monitor as other users of _monitorDisplayImage, so
                // the panel's bitmap is not swapped while they hold it.
                lock (_monitorDisplayImage)
                {
                    try
                    {
                        _statusBarPanelVidRecText = "";
                        string lowerFileName = strFileName.ToLower();

                        bool bLoadedOk = false;
                        // Grayscale TIFFs are tried with the dedicated loader first. bLoadedOk
                        // stays false for a color TIFF, or when loadGrayscale returns null, and
                        // then the generic Bitmap path below handles the file.
                        if ((lowerFileName.EndsWith(".tif")) || (lowerFileName.EndsWith(".tiff")))
                        {
                            int bpp = 0;
                            TiffFile tiffFile = new TiffFile();

                            if (tiffFile.isGrayscale(strFileName, ref bpp))
                            {
                                bmp = tiffFile.loadGrayscale(strFileName);

                                if (bmp != null)
                                {
                                    _imagePanel.SetSingleBitmap(bmp, bpp);
                                    bLoadedOk = true;
                                    updateImageResolutionText(bmp.Width, bmp.Height, bpp);
                                }
                            }
                        }

                        if (!bLoadedOk)
                        {
                            // The Bitmap constructor throws for an unreadable or unsupported file;
                            // the catch below then shows the open error.
                            bmp = new Bitmap(strFileName);
                            int bitsPerChannel = PixelFormatConverter.getBitsPerChannel(bmp);
                            _imagePanel.SetSingleBitmap(bmp, bitsPerChannel);
                            // The controllable grid is switched off only on the generic path; the
                            // grayscale TIFF path leaves it as it was.
                            _imagePanel.setRenderControllableGrid(false);
                            updateImageResolutionText(bmp.Width, bmp.Height, bitsPerChannel);
                        }


                        _statusBarPanelVidRecText = localize("StatusBarImageLoadedOk");
                    }
                    catch (System.Exception)
                    {
                        // Any load failure shows one error message, and the record status text
                        // stays empty because it was cleared before loading.
                        _messages.showImageOpenError(getTopMostWindow());
                    }
                    finally
                    {
                        startOldFileAutoDelete();
                    }
                }

                updateStatusBar(true);
            }
            else
                startOldFileAutoDelete();
        }
        #endregion /*** Recently Opened File MRU List Methods */

        #region *** Video Preview
        // ----------------------------------------------------------------------
        private void menuItemViewShowZoomTools_Click(object sender, EventArgs e)
        {
            // With _eventsEnabled false the handler does not toggle the check mark and only
            // applies its current state, so code can call it to sync the toolbar with the menu.
            if (_eventsEnabled) menuItemViewShowZoomTools.Checked = !menuItemViewShowZoomTools.Checked;
            showZoomButtons(menuItemViewShowZoomTools.Checked);
        }

        private void menuItemViewShowPreviewFpsButtons_Click(object sender, EventArgs e)
        {
            if (_eventsEnabled) menuItemViewShowPreviewFpsButtons.Checked = !menuItemViewShowPreviewFpsButtons.Checked;
            showPreviewFpsButtons(menuItemViewShowPreviewFpsButtons.Checked);
        }

        // ----------------------------------------------------------------------
        private void menuItemViewShowToolbar_Click(object sender, System.EventArgs e)
        {
            bool bShow;

            if (_eventsEnabled)
                menuItemViewShowToolbar.Checked = !menuItemViewShowToolbar.Checked;

            // Hiding the toolbar greys out every menu item that only controls toolbar contents;
            // showing it enables them again.
            bShow = menuItemViewShowToolbar.Checked;
            toolStrip1.Visible = bShow;
            menuItemViewShowPreviewFpsButtons.Enabled = bShow;
            menuItemViewShowZoomTools.Enabled = bShow;


            // The analysis item follows the toolbar only when analysis tools are allowed;
            // otherwise its enabled state is left untouched.
            if (_bAnalysisToolsAllowed) menuItemViewShowVideoAnalysis.Enabled = bShow;
            
            menuItemViewLargeButtons.Enabled = bShow;
            menuItemViewVerticalButtons.Enabled = bShow;
            menuItemViewShowVideoRecording.Enabled = bShow;
            menuItemViewShowSources.Enabled = bShow;
            // The web camera item also needs its config flag, which defaults to enabled when the
            // key is absent.
            menuItemViewShowWebCam.Enabled = bShow && _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_WEB_CAMERA, true);
            menuItemShowMaxROI.Enabled = bShow;
            menuItemShowFpsTune.Enabled = bShow;
            menuItemShowSyncDelay.Enabled = bShow;

            // The output graph item is enabled only when the analysis item is enabled and checked
            // and analysis tools are allowed.
            if (menuItemViewShowVideoAnalysis.Enabled && menuItemViewShowVideoAnalysis.Checked && _bAnalysisToolsAllowed)
                menuItemOutputGraph.Enabled = true;
            else
                menuItemOutputGraph.Enabled = false;
        }

        private void showPreviewFpsButtons(bool show)
        {
            // The flag keeps the chosen visibility so it can be restored or saved later; the same
            // holds for _showZoomButtons below.
            _showPreviewFpsButtons = show;
            toolStripLabelPrevText.Visible = show;
            toolStripButtonPreviewMinus.Visible = show;
            toolStripTextFps.Visible = show;
            toolStripButtonPreviewPlus.Visible = show;
            toolStripButtonPreviewMax.Visible = show;
            toolStripSepPreview.Visible = show;
        }

        private void showZoomButtons(bool show)
        {
            _showZoomButtons = show;
            toolStripButtonZoomMinus.Visible = show;
            toolStripTextZoom.Visible = show;
            toolStripButtonZoomPlus.Visible = show;
            toolStripButtonZoom100.Visible = show;
            toolStripButtonZoomFit.Visible = show;
            toolStripLabelPercent.Visible = show;
            toolStripSepZoom.Visible = show;
        }

        //-----------------------------
        private void showVideoRecordAndTriggerButtons(bool bShow)
        {
            _showVideoRecButtons = bShow;
            toolStripSepRecord.Visible = bShow;
            toolStripLabel1.Visible = bShow;
            toolStripButtonVideoRec.Visible = bShow;
            toolStripTextBoxRecordTag.Visible = bShow;

            // The trigger button is shown only when recording goes to RAM in pre- and post-trigger
            // mode. In every other case it is also disabled, so a hidden button cannot be
            // activated.
            bool bShowTrigger = false;
            if (bShow)
            {
                VideoRecSettings vrSettings = _appConfig.getVideoRecSettings();
                bShowTrigger = vrSettings.captureToRAM() && vrSettings.getRamRecordingMode() == RamRecordingMode.PreAndPostTriggerBufferRecord;
            }

            if (bShowTrigger)
            {
                toolStripButtonTrigger.Visible = bShow;
            }
            else
            {
                toolStripButtonTrigger.Enabled = false;
                toolStripButtonTrigger.Visible = false;
            }

            // Showing the buttons checks the menu item to match. Hiding them leaves the check mark
            // alone.
            if (_showVideoRecButtons)
            {
                if (!menuItemViewShowVideoRecording.Checked)
                    menuItemViewShowVideoRecording.Checked = true;
            }
        }

        //-----------------------------
        private bool isCanEnableRamRecordTriggerButton()
        {
            // When the start/stop button is not allowed, the trigger button is always allowed to
            // be enabled.
            if (!_bStartStopButtonAllowed)
                return true;

            if (toolStripButtonStartStop.Visible)
            {
                AppConfig appConfig = _appConfig;

                if (appConfig != null)
                {
                    VideoRecSettings vrecSettings = appConfig.getVideoRecSettings();

                    // Otherwise this returns true only when the start/stop button is visible, the
                    // RAM pre- and post-trigger mode is active, the camera is streaming and the
                    // recorder is recording. The recorder is read under its lock, as in
                    // imageUpdate.
                    if ((vrecSettings.captureToRAM() && (vrecSettings.getRamRecordingMode() == RamRecordingMode.PreAndPostTriggerBufferRecord)))
                    {
                        lock (_videoRecorder)
                        {
                            return (_startStopButtonState == StartStopButtonState.CameraStreaming) && _videoRecorder.isRecording();
                        }
                    }
                }
            }
            return false;
        }

        private void menuItemViewShowStatusbar_Click(object sender, EventArgs e)
        {
            if (_eventsEnabled) menuItemViewShowStatusbar.Checked = !menuItemViewShowStatusbar.Checked;

            // The camera fps and preview fps items only make sense with the status bar shown, so
            // they are greyed out with it.
            statusStrip.Visible = menuItemViewShowStatusbar.Checked;
            menuItemViewShowCameraFps.Enabled = menuItemViewShowStatusbar.Checked;
            menuItemViewShowPreviewFps.Enabled = menuItemViewShowStatusbar.Checked;
        }

        private void menuItemViewShowCameraFps_Click(object sender, EventArgs e)
        {
            if (_eventsEnabled)
                menuItemViewShowCameraFps.Checked = !menuItemViewShowCameraFps.Checked;

            bool show = menuItemViewShowCameraFps.Checked;
            _showCameraFps = show;

            // When the fps is hidden, the status bar is refreshed before the label is hidden.
            if (!show)
            {
                updateStatusBar(true);
                statusLabelFps.Visible = false;
                return;
            }

            statusLabelFps.Visible = true;
        }

        private void menuItemViewShowPreviewFps_Click(object sender, EventArgs e)
        {
            if (_eventsEnabled)
                menuItemViewShowPreviewFps.Checked = !menuItemViewShowPreviewFps.Checked;

            bool show = menuItemViewShowPreviewFps.Checked;
            _showPreviewFps = show;
            statusLabelViewFps.Visible = show;
            updateStatusBar(true);
        }

        #endregion /** Video Preview */

        #region *** Ram Recording

        // ----------------------------------------------------------------------
        private void mouseMoved(int x, int y, float gray)
        {
            string xy;
            GridSettings gridSettings = _imagePanel.getGridSettings();

            if (gridSettings != null)
            {
                string df = "F3";
                string unit, x2, y2;
                float xInUnits, yInUnits;

                unit = gridSettings.getUnitLabel();

                // The grid gives pixels per unit, so its inverse is units per pixel. For example,
                // with 20 pixels per unit, x = 100 shows "X: 5.000" units, with the raw pixel
                // count in brackets.
                xInUnits = (float)(1.0 / gridSettings.getXUnitInPixels());
                float xmm = (float)(x * (double)xInUnits);
                x2 = "X: " + xmm.ToString(df) + " " + unit + " (" + x.ToString() + " pxl)";

                yInUnits = (float)(1.0 / gridSettings.getYUnitInPixels());
                float ymm = (float)(y * (double)yInUnits);
                y2 = " Y: " + ymm.ToString(df) + " " + unit + " (" + y.ToString() + " pxl)";

                xy = x2 + y2 + " G: " + (Convert.ToString(gray));
            }
            else
                xy = "X: " + Convert.ToString(x) + " Y: " + Convert.ToString(y) + " G: " + Convert.ToString(gray);

            _statusBarPanelMouseText = xy;
            updateStatusBar(true);
        }

        private void resetFrameDecimator()
        {
            // Does nothing until initFrameDecimator has created the decimator.
            _frameDecimator?.resetInputFpsTracking();
        }

        //-----------------------------
        private void computeAndUpdateCaptureFps(long now)
        {
            // While drawing is disabled the panel cannot measure fps, so frames are counted here
            // and turned into a rate below.
            if (!_imagePanel.isDrawingEnabled())
                ++_drawDisabledFpsFrameCounter;

            if (_showCameraFps)
            {
                double fps;
                long fpsLastUpdate = _fpsPreviewLastUpdate;
                // now and the stored times are DateTime ticks of 100 ns, so the fps is recomputed
                // at most once per _fpsPreviewDelay ticks.
                if (now - fpsLastUpdate >= _fpsPreviewDelay)
                {
                    _fpsPreviewLastUpdate = now;

                    if (_imagePanel.isDrawingEnabled())
                    {
                        fps = _imagePanel.GetFps();
                    }
                    else
                    {
                        // The first interval after recording starts with drawing off is skipped,
                        // because startVideoRecord sets this flag. The last-update time has
                        // already moved on, so the next interval starts from here.
                        if (_bDrawDisabledFpsAvgStarts)
                        {
                            _bDrawDisabledFpsAvgStarts = false;
                            return;
                        }

                        // Ticks become seconds by dividing by 10,000,000. For example, 50 frames
                        // over 5,000,000 ticks (0.5 s) append 100 fps to the running average, and
                        // the counter restarts at zero.
                        double elapsTimeInSecs = (now - fpsLastUpdate) / 10000000.0;
                        double append = _drawDisabledFpsFrameCounter / elapsTimeInSecs;

                        _drawDisabledAvgFps.add(append);
                        fps = _drawDisabledAvgFps.getAverageValue();
                        _drawDisabledFpsFrameCounter = 0;
                    }

                    // The recorder gets the measured rate as a hint only when it reports that its
                    // frame-rate tracking is reliable enough.
                    if (_videoRecorder.updateFrameRateReliableEnoughAndGiveAnswer())
                        _videoRecorder.setInputFrameRateHint(fps);

                    try
                    {
                        // The status bar is touched only once the window handle exists, and any
                        // failure while updating it is ignored so frame handling goes on.
                        if (IsHandleCreated)
                            updateStatusBar(true);
                    }
                    catch (Exception) { }
                }
            }
        }

        private bool imageUpdateIsFrameSkipped(bool bIsTheImagePlayer)
        {
            // Frames from the image player, and all frames while drawing is disabled, are never
            // skipped here.
            if (!bIsTheImagePlayer && _imagePanel.isDrawingEnabled())
            {
                DateTime now = DateTime.Now;
                long nowTicks = now.Ticks;
                FrameDecimator decimator;

                // Every captured frame is reported to the decimator, so its input rate estimate
                // stays current even for frames it later drops.
                decimator = _frameDecimator;
                if (decimator != null)
                    decimator.inputFrameCaptured(nowTicks);

                decimator = _frameDecimator;
                if ((decimator != null) && decimator.isEstimateReliable())
                {
                    // When the decimator's estimate is reliable it alone decides, and only frames
                    // that are shown move _previewLastUpdate.
                    bool isSkipped = _frameDecimator.isInputFrameSkipped();
                    if (!isSkipped)
                        _previewLastUpdate = nowTicks;
                    return isSkipped;
                }
                else
                {
                    long delta = nowTicks - _previewLastUpdate;
                    // _previewDelay is 64-bit and written with Interlocked.Exchange in
                    // updatePreviewFpsImpl, so it is read atomically here as well.
                    double localPreviewDelay = System.Threading.Interlocked.Read(ref _previewDelay);
                    // The delay is shortened by 1% so a frame that arrives a hair early is not
                    // dropped. At 25 fps the delay is 400,000 ticks and a frame 396,000 ticks
                    // after the last shown one passes.
                    double displayDelayWithMargin = localPreviewDelay - 0.01 * localPreviewDelay;
                  
                    if (displayDelayWithMargin < 0)
                    {
                        displayDelayWithMargin = 0;
                    }
                    if (delta >= (long)displayDelayWithMargin)
                    {
                        _previewLastUpdate = nowTicks;
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        private void imageUpdate(DispBufImg img, DateTime timeStamp, bool bGrayscale, VideoSource source)
        {
            // After init, a null image with drawing enabled has nothing to show or record, so it
            // is returned to the panel right away.
            if (_initDone && (img == null) && _imagePanel.isDrawingEnabled())
            {
                _imagePanel.DiscardBitmap(img);
                return;
            }

            // Before init completes, no frame is recorded or shown. The buffer gets its timestamp,
            // gets its previous bitmap back when it has one, and is returned to the panel.
            if (!_initDone)
            {
                if ((img != null) && (img.PrevBmp != null))
                {
                    img.setTimestampTicks(timeStamp.Ticks);
                    img.Bmp = img.PrevBmp;
                }
                _imagePanel.DiscardBitmap(img);
                return;
            }

            // bmp2 stays null when no image came in, which happens while drawing is disabled; the
            // recorder branches below still run for such calls.
            Bitmap bmp2 = null;
            if (img != null)
            {
                bmp2 = img.Bmp;
                img.setTimestampTicks(timeStamp.Ticks);
            }

            try
            {
                DateTime now;

                now = DateTime.Now;
                // Capture fps is updated for every incoming call, not only for frames that end up
                // displayed.
                computeAndUpdateCaptureFps(now.Ticks);

                if (img != null)
                    _histogram.updateHistogram(bmp2, img.BitsPerChannel, now);
            }
            catch (System.Exception e)
            {
                // A failure in fps or histogram updating stops any recording and is logged, but
                // the frame still goes on to the recorder and panel steps.
                if (_initDone)
                    stopVideoRecord();

                Log.log("Exception in Form1::imageUpdated", e);
            }

            // The recorder is locked for the whole decision so start, stop and the trigger-button
            // check cannot interleave with it.
            lock (_videoRecorder)
            {
                bool changed = false;

                try
                {                   
                    // Errors raised by RAM recording are rethrown here, so they take the same
                    // catch path as errors from storing this frame.
                    _videoRecorder.checkAndThrowRamRecordingExceptions();

                    if (_videoRecorder.isRecording())
                    {
                        // When the frame limit is reached in single-pass RAM mode with auto save,
                        // saving runs here directly, and only when the recorder asks for it. Any
                        // other recording with a frame limit is stopped.
                        if (_videoRecorder.usesFrameLimit() && _videoRecorder.isMaxFrameLimitReached())
                        {
                            if (_videoRecorder.isSinglePassRamRecordModeWithAutoSave())
                            {
                                if (_videoRecorder.shouldDoSinglePassRamRecordAutoSave())
                                {
                                    //Direct call: We want to avoid delays due to first save the current frame to RAM, and then continue storing to disc in the event mode...
                                    ramRecorderPrePostTriggerRecordComplete(timeStamp);
                                }
                            }
                            else
                            {
                                changed = true;
                                stopVideoRecord();
                            }
                        }
                        else if (_videoRecorder.isRecordingToRam() && _videoRecorder.isRamBufferFull())
                        {
                            changed = true;


                            VideoRecSettings vrSettings = _appConfig.getVideoRecSettings();
                            if (!(vrSettings.captureToRAM() && (vrSettings.getRamRecordingMode() == RamRecordingMode.PreAndPostTriggerBufferRecord)))
                            {
                                stopVideoRecord();
                                statusProgressBar_SetPos(100);
                            }
                        }
                        else
                        {
                            string rType = null;
                            // Only disc recording stores the frame in this method; a
                            // bits-per-channel value of -1 marks that no image came in.
                            bool bIsDiscRec = _videoRecorder.isRecordingToDisc();

                            if (bIsDiscRec)
                            {
                                int bitsPerChannel = (img != null) ? img.BitsPerChannel : -1;
                                _videoRecorder.storeFrameToDisc(bmp2, timeStamp, bGrayscale, null, bitsPerChannel);
                                changed = true;
                                rType = _messages.getDestinationDiscText();
                            }
                            else
                            {
                                changed = true;
                                rType = _messages.getDestinationRAMText();
                            }

                            // Storing can end the recording, for example at a limit, so the
                            // form-level stop then runs to reset buttons and status text.
                            if (!_videoRecorder.isRecording())
                                stopVideoRecord();
                            else
                            {
                                uint numOfFramesStored = _videoRecorder.getNumOfFramesStored();
                                if (bIsDiscRec)
                                    _statusBarPanelVidRecText = _messages.getStatusBarRecordingToDiskText(rType, numOfFramesStored);
                                else
                                    _statusBarPanelVidRecText = _messages.getStatusBarRecordingToText(rType, numOfFramesStored);

                                updateStatusBar(false);

                                if (_videoRecorder.isRecordingToRam())
                                {
                                    var percents = _videoRecorder.getRamBufferFullnessInPercents();
                                    // The fullness percentage is truncated to an int for the
                                    // progress bar, so 99.9 shows as 99.
                                    int pos = (int)percents;
                                    statusProgressBar_SetPos(pos);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {

                    // Any recorder error stops recording and still shows the frame, if there is
                    // one, so the preview keeps running.
                    stopVideoRecord();

                    if (img != null)
                    {
                        img.Id = _imageUpdateID;
                        // Frame IDs wrap at 16 bits: after 65535 the next ID is 0.
                        _imageUpdateID = (_imageUpdateID + 1) & 65535;
                        _imagePanel.SetBitmap(img);
                    }
                    else
                        _imagePanel.DiscardBitmap(img);

                    // changed is set once a recording branch ran, which tells an error during
                    // ongoing RAM recording apart from a single capture failure.
                    CaptureExceptionType type = changed ? CaptureExceptionType.RamRecOngoingProcess : CaptureExceptionType.SingleCaptureOnly;
                    CaptureExceptionType et = type;

                    // The error is reported asynchronously with this form as owner, so frame
                    // delivery is not blocked by a message.
                    Module1.ReportExceptionAsync(et, e, _exceptionMessageDelegate, this);
                    return;
                }
            }

            if (img != null)
            {
                // The resolution text is updated before throttling, so it stays current even for
                // frames that are skipped.
                updateImageResolutionText(img.Width, img.Height, img.BitsPerChannel);

                // Image player frames are always shown; frames from other sources go through
                // preview throttling first.
                if ((source != VideoSource.kImagePlayer) && imageUpdateIsFrameSkipped(false))
                {
                    _imagePanel.DiscardBitmap(img);
                    return;

                }

                img.Id = _imageUpdateID;
                _imageUpdateID = (_imageUpdateID + 1) & 65535;
                _imagePanel.SetBitmap(img);
                return;
            }

            _imagePanel.DiscardBitmap(img);
        }

        //---------
        private VideoRecSettings updateRecSettingsUserID(VideoRecSettings settings)
        {
            if (_bCalibrationAllowed)
            {
                // The recording's user ID is the effective calibrator only when calibration is
                // allowed and has been done at least once; otherwise it is cleared. The given
                // settings object is changed and returned.
                if (_appConfig.isEnabled(AppConfig.CALIBRATION_DONE_AT_LEAST_ONCE, false))
                {
                    settings.setUserID(_appConfig.getEffectiveCalibratedBy());
                    return settings;
                }
            }

            settings.setUserID("");
            return settings;
        }

        //-----------------------------
        private void startVideoRecord()
        {
            VideoRecSettings recSettings;
            AppConfig appConfig = _appConfig;

            if (appConfig == null)
                return;

            recSettings = appConfig.getVideoRecSettings();

            // Recording to RAM is refused while the image player is playing from the RAM buffer,
            // since both would use the same buffer.
            if (isShowingImagePlayer() && recSettings.captureToRAM() &&
                (_imagePlayer.getSource() == IVideoBuffer.Src.Ram))
            {
                _messages.showRamBufferInUseMessage(getTopMostWindow());
                return;
            }

            // With drawing off during recording, the fps averaging state is reset and the first
            // interval is marked to be skipped before the panel stops drawing.
            if (recSettings.noDrawingWhileRecording())
            {
                _drawDisabledAvgFps.clear();
                _drawDisabledFpsFrameCounter = 0;
                _bDrawDisabledFpsAvgStarts = true;
                _imagePanel.setDrawingEnabledState(false);
            }

            // Recording settings cannot be changed while recording; stopVideoRecord enables the
            // item again.
            menuItemSettingsVideoRec.Enabled = false;

            updateRecSettingsUserID(recSettings);

            AppConfig appConfig2 = _appConfig;
            recSettings.setXYGridAllowed(appConfig2.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_XY_GRID_LINES, false));

            // The recorder starts under its lock, with the panel's current draw item styles.
            lock (_videoRecorder)
                _videoRecorder.start(recSettings, _imagePanel.getDrawItemStyles());

            // This method may run off the UI thread, so the button update is posted to the
            // toolbar's thread when needed. The argument array carries the boxed RecordOn state.
            if (toolStrip1.InvokeRequired)
            {
                Enum[] pars = new Enum[1];
                pars[0] = RecordButtonState.RecordOn;

                toolStrip1.BeginInvoke(new RecButtonUpdater(updateRecAndTriggerButton), pars);
            }
            else
                updateRecAndTriggerButton(RecordButtonState.RecordOn);
        }

        //-----------------------------
        private void stopVideoRecord()
        {            
            // Export is aborted together with recording, so stopping always ends both.
            _videoRecorder.stop();
            _videoExporter.abortExport();

            // Whether drawing was off is noted before drawing is switched back on. Only in that
            // case is the stale display buffer cleared asynchronously at the end.
            bool isPreviewDisabled = (_imagePanel.isDrawingEnabled() == false);
            _imagePanel.setDrawingEnabledState(true);

            if (toolStrip1.InvokeRequired)
            {
                Enum[] pars = new Enum[1];
                pars[0] = RecordButtonState.RecordOff;
                toolStrip1.BeginInvoke(new RecButtonUpdater(updateRecAndTriggerButton), pars);
            }
            else
                updateRecAndTriggerButton(RecordButtonState.RecordOff); 

            uint numOfFramesStored = _videoRecorder.getNumOfFramesStored();

            // When the exporter thread stored nothing and the destination is not disc, frames are
            // still held in RAM, so the status shows the RAM count instead of "stopped".
            if ((_videoRecorder.getNumberOfFramesStoredByVideoExporterThread() <= 0) &&
                 (_videoRecorder.getDst() != VideoRecorder.Dst.Disc))
            {
                string imgStoreType = _messages.getDestinationRAMText();
                _statusBarPanelVidRecText = _messages.getStatusBarRecordingToText(imgStoreType, numOfFramesStored);
            }
            else
                _statusBarPanelVidRecText = _messages.getStatusBarRecordingStopped(numOfFramesStored);

            updateStatusBar(true);

            menuItemSettingsVideoRec.Enabled = true;

            AppConfig appConfig = _appConfig;

            if (appConfig != null)
            {
                VideoRecSettings vrSettings = appConfig.getVideoRecSettings();

                if (vrSettings != null &&
                    vrSettings.captureToRAM() && (vrSettings.getRamRecordingMode() == RamRecordingMode.PreAndPostTriggerBufferRecord))
                {
                    AbstractCameraControll.logMsg("RAM: <<< STOPPED pre- and post-trigger recording...");
                }
            }


            if (isPreviewDisabled)
                _imagePanel.BeginInvoke(_displayBufferClearCommand);
        }

        //-----------------------------
        private DispBufImg imageUpdateGetBitmap(bool bIsFromImagePlayer)
        {
            // While drawing is disabled, frames get a free display buffer rather than the panel's
            // normal bitmap.
            if (_imagePanel.isDrawingEnabled())
                return _imagePanel.GetBitmap(bIsFromImagePlayer);
            else
                return _imagePanel.GetNextFreeDisplayBuffer();
        }

        private void updatePreviewFps()
        {
            updatePreviewFpsImpl(true);
        }

        // ----------------------------------------------------------------------
        private void updatePreviewFpsImpl(bool bUpdateBoxDisplay)
        {
            string s;

            // The rate is rounded to one decimal, and the tick delay is derived from that rounded
            // value. For example, 12.34 becomes 12.3 fps, and 1/12.3 s gives 813,008 ticks.
            _previewFps = Math.Round(_previewFps, 1);

            double unit = (1.00 / _previewFps);

            // The decimator and the tick fallback in imageUpdateIsFrameSkipped get the same target
            // rate.
            _frameDecimator?.setTargetFps(_previewFps);

            System.Threading.Interlocked.Exchange(ref _previewDelay, (long)(unit * 10000000.0));

            if (bUpdateBoxDisplay)
            {
                const string addSpace = " ";
                s = Convert.ToString(_previewFps);

                // A one-character value is padded with a leading space, so "5" shows as " 5".
                if (s.Length < 2) s = addSpace + s;

                toolStripTextFps.Text = s;

                // When the box has focus the caret goes to the end, so typing continues after the
                // new text.
                if (toolStripTextFps.Focused)
                {
                    toolStripTextFps.SelectionStart = s.Length;
                    toolStripTextFps.SelectionLength = 0;
                }
            }
        }

        // ----------------------------------------------------------------------

        #endregion /** Image manipulation */

        #region  *** Closing Down the Application

        // ----------------------------------------------------------------------
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        //----------
        public new void Close()
        {
            // `new` only hides Form.Close, so this camera shutdown runs only when Close is called
            // through a Form1 reference. The field is then cleared, and a camera block that checks
            // _camControll sees null and skips.
            if (_camControll != null)
            {
                stopCameraTempPollTimer();
                stopCameraReConnectWatchDog();

                resetStartStopButtonStateToDefault();
                _camControll.CloseCameraFull();

                _camControll = null;
            }

            base.Close();
        }
        
        //-----------------------
        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled when an export is running and the user does not agree to abort
            // it.
            if (!askUserAbortConfirmationIfVideoExportInProgressThenAbort())
            {
                e.Cancel = true;
                return;
            }

            if (_winMediaCapture != null)
            {
                // The media capture re-entry guard is set before the capture engine is stopped and
                // disposed. It is not reset here.
                Interlocked.Exchange(ref _mediaCaptureReEntryGuard, 1);

                _winMediaCapture.stopVideoCaptureEngineThread();
                _winMediaCapture.closeVideoWindow();

                System.IDisposable asIDispose = _winMediaCapture as System.IDisposable;
                if (asIDispose != null)
                {
                    asIDispose.Dispose();
                }
                _winMediaCapture = null;
            }

            // Both external control guards are set to 1 and RAM and exporter events are disabled
            // before the devices and timers that could raise them are torn down.
            Interlocked.Exchange(ref _externalStartStopReEntryGuard, 1);
            Interlocked.Exchange(ref _externalRecOnOffReEntryGuard, 1);
            _ramAndvideoExporterEventsEnabled = false;

            if (_serialPortListener != null)
            {
                _serialPortListener.Dispose();
                _serialPortListener = null;
            }     

            _fullScreenCtrls.disableEvents();

            timerGainUpdate.Stop();
            timerSyncDelayUpdate.Stop();
            // Export is aborted and recording stopped before the data logger and image player are
            // shut down.
            _videoExporter.abortExport();

            VideoRecorder recorder = _videoRecorder;
            if ((recorder != null) && recorder.isRecording())
                _videoRecorder.stop();

            AnalysisManager analysisManager = AnalysisManager.getInstance();
            if (analysisManager != null)
                analysisManager.dataLoggerClose();

            ImagePlayer imagePlayer = _imagePlayer;

            if (imagePlayer != null)
            {
                imagePlayer.stopThread();
                _imagePlayer = null;
            }

            // Grid, record tag and grid visibility settings are saved while the panel and toolbar
            // still hold their values.
            _imagePanel.saveUserGridLineSettings(_appConfig);
            _appConfig.saveVideoRecUserTag(toolStripTextBoxRecordTag.Text);
            _appConfig.saveShowUnitGrid(menuItemViewShowGrid.Checked);

            if (_camControll != null)
            {
                stopCameraTempPollTimer();
                stopCameraReConnectWatchDog();

                resetStartStopButtonStateToDefault();                

                // On this path the camera control statics are also released, which the Close
                // method above does not do.
                _camControll.CloseCameraFull();
                _camControll = null;

                AbstractCameraControll.ReleaseCameraControls();                
            }

            if (_autoDeleter != null)
                _autoDeleter.Dispose();

            _autoDeleter = null;

            if (_appConfig != null)
            {
                // DesktopBounds is stored together with a maximized flag, so the maximized state
                // is kept apart from the bounds.
                Rectangle bounds = this.DesktopBounds;
                bool bIsMaximized = WindowState == FormWindowState.Maximized;
                _appConfig.saveWindowPosAndSize(bounds.X, bounds.Y, bounds.Width, bounds.Height, bIsMaximized);
            }
        }

        // ----------------------------------------------------------------------
        #endregion /** Closing Down the Application */

        #region *** Settings

        // ----------------------------------------------------------------------
        private void menuItemSettingsSnapshot_Click(object sender, EventArgs e)
        {
            // The same settings object passed to the dialog is saved when the dialog returns OK.
            SnapshotSettingsDialog dlg = new SnapshotSettingsDialog(_messages.getMessageBundle(), _snapshotSettings);
            dlg.StartPosition = getDialogStartPos();
            if (dlg.ShowDialog(getTopMostWindow()) == DialogResult.OK)
                _appConfig.saveSnapshotSettings(_snapshotSettings);
        }

        // ----------------------------------------------------------------------
        private void toolStripButtonSnapshot_Click(object sender, EventArgs e)
        {
            SnapshotSettings settings = _snapshotSettings;
            SnapshotMessages messages = new SnapshotMessages(getMessageBundle());
            // The snapshot folder gets a trailing separator, so the file name can be appended
            // directly below.
            string folder = FileAndFolderNameService.withDirSeparator(settings._snapshotsPath);
            if (!Directory.Exists(folder))
            {
                // A missing folder is created only when the user confirms; a creation failure
                // shows the save error and aborts.
                if (messages.showCreateMissingFolderQuestion(getTopMostWindow(), folder) != DialogResult.Yes)
                    return;
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (Exception)
                {
                    messages.showSnapshotSaveFailsError(getTopMostWindow(), folder);
                    return;
                }
            }
            // The file name is the current time in the default timestamp format, plus the
            // configured image format as its extension.
            string fileName = folder + DateTime.Now.ToString(Module1.GetTimestampFormat(Module1.GetDefaultTimestampResolution()))
                                     + "." + settings._imageFormat;
            if (!saveShownImage(fileName, settings._bConvertHighDynamicRangeTo8Bit))
                messages.showSnapshotSaveFailsError(getTopMostWindow(), fileName);
            else if (!settings._showSnapshotPreview)
                messages.showSnapshotSaveSuccessInfo(getTopMostWindow(), fileName);
            else
            {
                // The snapshot is shown by the system's image viewer, as the user manual is
                try
                {
                    // Starting the file opens it with the program the shell has associated with
                    // it. If that fails, the error is logged and the success info is shown
                    // instead.
                    System.Diagnostics.Process.Start(fileName);
                }
                catch (Exception ex)
                {
                    Log.log("Error showing the snapshot", ex);
                    messages.showSnapshotSaveSuccessInfo(getTopMostWindow(), fileName);
                }
            }
        }

        // ----------------------------------------------------------------------
        private void menuItemSaveAs_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = (string)_imageFileFilter.Clone();
            // FilterIndex is 1-based, so the second entry of the image filter is preselected.
            dlg.FilterIndex = 2;
            dlg.AddExtension = true;
            if (dlg.ShowDialog(getTopMostWindow()) == DialogResult.OK)
            {
                if (saveShownImage(dlg.FileName, _snapshotSettings._bConvertHighDynamicRangeTo8Bit))
                    _messages.showFileSaveSuccessInfo(getTopMostWindow(), dlg.FileName);
                else
                    _messages.showFileSaveError(getTopMostWindow(), dlg.FileName);
            }
        }

        // Saves the frame on screen in the format of the file's extension. A high dynamic range frame goes to a 16-bit
        // TIFF unless it is to be 8 bits; other formats get it with 8 bits per channel.
        private bool saveShownImage(string fileName, bool bTo8Bit)
        {
            int bits = 8;
            // The panel returns a copy and sets bits to the frame's bits per channel. The copy is
            // owned here and disposed in the finally block.
            Bitmap bmp = _imagePanel.getShownImageCopy(ref bits);
            if (bmp == null)
                return false;
            try
            {
                // The format comes from the file's extension in lower case; an extension that does
                // not map to a format makes the save fail.
                ImageFormat format = VideoRecorder.stringToImgFormat(Path.GetExtension(fileName).TrimStart('.').ToLower());
                if (format == null)
                    return false;
                // More than 32 bits per pixel marks a high dynamic range bitmap, such as a 48-bit
                // one.
                if (Image.GetPixelFormatSize(bmp.PixelFormat) > 32)
                {
                    if (!bTo8Bit && format == ImageFormat.Tiff)
                    {
                        new TiffFile().saveGrayscale(bmp, fileName, bits, getMessageBundle());
                        return true;
                    }
                    Bitmap bmp32 = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppRgb);
                    PixelFormatConverter.highBitRgbToRgb32(bmp, bits, bmp32);
                    // The original copy is disposed at once, and the 32-bit replacement is the one
                    // the finally block disposes.
                    bmp.Dispose();
                    bmp = bmp32;
                }
                bmp.Save(fileName, format);
                return true;
            }
            catch (Exception ex)
            {
                Log.log("Saving the image " + fileName + " fails", ex);
                return false;
            }
            finally
            {
                bmp.Dispose();
            }
        }

        // ----------------------------------------------------------------------
        #endregion /** Settings */

        #region *** Camera Controll
        //-------------------------------
        private void applyCameraSettings(string lutUploadMsg)
        {
            CameraSettings settings;
            // The settings are looked up by the model of the camera at the current index.
            string cameraModel = _camControll.getCameraModel(_camControll.getCameraIndex());

            settings = _appConfig.GetCameraSettings(cameraModel, true, null, true);
            _cameraSettings = settings;

            // The field finally holds the settings that setCameraSettingsAndLUT returns after
            // applying them and uploading the LUT.
            _cameraSettings = setCameraSettingsAndLUT(_camControll, settings, lutUploadMsg);
        }


        //-------------------------------
        private CameraOpenParams getLastCameraOpenParams(AbstractCameraControll.CameraScanHint scanHintOverride)
        {
            return new CameraOpenParams(_appConfig, scanHintOverride, _camControll.getCameraModel());
        }

        //-------------------------------
        private void setInitialImagePanelWaitingText(AbstractCameraControll pCamera, ImagePanel pPanel)
        {
            string text;

            // An externally triggered camera shows the waiting-for-trigger text; any other camera
            // shows the waiting-for-picture text.
            if (pCamera.isExternalTrigger()) text = _waitingTriggerText;
            else text = _waitingPictureText;

            pPanel.setNoImageText(text);
            pPanel.Invalidate();
        }

        //-------------------------------
        private void initFrameDecimator()
        {
            // The decimator is created only once, with the current preview fps, and an existing
            // one is kept. The log window is brought up first if it exists and is hidden.
            if (_frameDecimator == null)
            {
                LogWindow logWindow = AbstractCameraControll.getLogWindow();

                if ((logWindow != null) && (!logWindow.Visible))
                    logWindow.Show();

                _frameDecimator = new FrameDecimator(_previewFps, null);
            }
        }
        #endregion /*** Camera Controll */
    }
}
