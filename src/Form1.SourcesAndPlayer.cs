/*
 * Handles the main window's toolbar actions for image zoom, preview frame rate, choosing the image
 * source (live camera, a folder of image files or the RAM recording buffer), stepping through
 * playback with the image player, export, fullscreen and shutdown. The zoom handlers share
 * _zoomFactor and the _eventsEnabled flag, which keeps the zoom text box's TextChanged handler
 * from reacting while a button writes the box. The frame-rate handlers first parse the fps text
 * box into _previewFps, then step that value and pass it to the image player whenever the player
 * is shown. Switching to the folder or RAM source closes an open camera once the user confirms,
 * stops recording and analysis, swaps the toolbar to player controls and connects the player to
 * the new buffer. Switching back to the camera disconnects the player and reopens the last
 * configured camera. The track bar and progress bar setters check InvokeRequired and marshal
 * themselves onto the UI thread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace IXVAVIO
{
    public partial class Form1 : System.Windows.Forms.Form, IMainFormUI, IChartMainWin, IRamRecorderEvents, IVideoExporterEvents, ISerialPortEvents, IGridLineContextMenuAdapter, IFullScreenActions, IHistogramWindowEvents, IAutoDeleteEvents, IWinMediaCaptureEvents
    {
        private void toolStripButtonZoomMinus_Click(object sender, EventArgs e)
        {
            // only one of these zoom operations wins.
            _bDoubleClickDoFit = true;
            // _bDoubleClickDoFit is set before the guard, so it changes even when another zoom
            // update is in progress and the zoom step itself is skipped.
            if (_eventsEnabled)
            {
                // Clearing the flag here matters because writing toolStripTextZoom.Text below
                // raises TextChanged, and that handler does nothing while the flag is false, so
                // the text is not parsed back into _zoomFactor.
                _eventsEnabled = false;
                
                // decrement
                _zoomFactor -= .1;
                // The factor is kept in 0.1..10.1, which is 10% to 1010%. At 0.1, subtracting
                // gives 0.0, which is raised back to 0.1, so the lower limit holds on repeated
                // clicks.
                if (_zoomFactor < .1)
                    _zoomFactor = .1;
                else
                if (_zoomFactor > 10.1)
                    _zoomFactor = 10.1;

                // round
                _zoomFactor = Math.Round(_zoomFactor, 1);

                // update the zoom text area and scale the picture box.			
                double d = _zoomFactor * 100.0;
                // Rounding to one decimal removes the drift that repeated 0.1 steps leave in a
                // double. For example, 1.0 becomes 0.9 and the box shows "90" instead of a long
                // fraction.
                this.toolStripTextZoom.Text = Convert.ToString(d);
                // The panel takes a float, so the double factor is narrowed here. The same cast is
                // used by every zoom path in this file.
                _imagePanel.SetZoomFactor((float)_zoomFactor);

                // The flag is restored only after the text box and panel are both updated, so any
                // TextChanged raised in between is ignored.
                _eventsEnabled = true;
            }
        }
		
        /// <summary>
        /// Runs for every keystroke in the zoom box. It does nothing while a button handler holds
        /// _eventsEnabled false.
        /// </summary>
        private void toolStripTextZoom_TextChanged(object sender, EventArgs e)
        {
            // user wants to set their own zoom. see what it is and update the picture box			
            if (_eventsEnabled)
            {
                // This is disabled during parsing so that restoring the text in the catch block
                // does not re-enter this handler.
                _eventsEnabled = false;
                double newPercentage;
                try
                {
                    // change the shown value to zoom factor
                    newPercentage = Convert.ToDouble(toolStripTextZoom.Text);
                    // The box holds a percentage, so "250" becomes factor 2.5. Unlike the buttons,
                    // no rounding is applied, so "33.3" gives 0.333.
                    _zoomFactor = newPercentage / 100.0;

                    // error checking & normalize
                    if (_zoomFactor < 0.1)
                        _zoomFactor = 0.1;
                    else
                    if (_zoomFactor > 10.1)
                        _zoomFactor = 10.1;

                    // update the picture box
                    _imagePanel.SetZoomFactor((float)_zoomFactor);
                }
                catch (Exception)
                {
                    // if user enters a wrong value, we just restore the last value on the GUI.
                    double d = _zoomFactor * 100.0;
                    // Writing the text here raises TextChanged again, but _eventsEnabled is still
                    // false, so the old value is not parsed a second time.
                    this.toolStripTextZoom.Text = Convert.ToString(d);
                }
                // This is restored on both the success and the error path, because the try/catch
                // ends before this line.
                _eventsEnabled = true;
            }
        }
		
        /// <summary>
        /// Mirrors the minus handler with a +0.1 step. For example, 10.1 + 0.1 = 10.2 is clamped
        /// back to 10.1, so the box shows "1010".
        /// </summary>
        private void toolStripButtonZoomPlus_Click(object sender, EventArgs e)
        {
            // only one of these zoom operations wins.
            _bDoubleClickDoFit = true;
            // Same guard as the other zoom buttons. It keeps the text-box write below from being
            // parsed back by toolStripTextZoom_TextChanged.
            if (_eventsEnabled)
            {
                _eventsEnabled = false;
                
                // increment
                _zoomFactor += .1;
                // Only the upper limit can trigger after an increment. The lower check keeps this
                // block the same as in the minus handler.
                if (_zoomFactor < .1)
                    _zoomFactor = .1;
                else
                if (_zoomFactor > 10.1)
                    _zoomFactor = 10.1;

                // round
                _zoomFactor = Math.Round(_zoomFactor, 1);

                // update the zoom text area and scale the picture box.
                double d = _zoomFactor * 100.0;
                // Setting the text first and the panel zoom second follows the same order as the
                // minus button. TextChanged is suppressed by the cleared flag.
                this.toolStripTextZoom.Text = Convert.ToString(d);
                // The rounded factor, for example 1.1, is what reaches the panel, not the raw sum.
                _imagePanel.SetZoomFactor((float)_zoomFactor);

                // Re-enables reaction to user edits in the zoom box.
                _eventsEnabled = true;
            }
        }
		
        /// <summary>
        /// Resets the zoom to exactly 1.0 without clamping or rounding, since 1.0 is already inside
        /// 0.1..10.1.
        /// </summary>
        private void toolStripButtonZoom100_Click(object sender, EventArgs e)
        {
            // only one of these zoom operations wins.
            _bDoubleClickDoFit = true;
            // Guarded like the step buttons, so a click during another zoom update is ignored
            // apart from the flag above.
            if (_eventsEnabled)
            {
                // This keeps TextChanged from reparsing the "100" written below.
                _eventsEnabled = false;
                
                // set the zoom factor text box to 100%
                _zoomFactor = 1.0;
                // Convert.ToString(100.0) gives "100", the same format the step buttons produce
                // for whole percentages.
                toolStripTextZoom.Text = Convert.ToString(100.0);

                // update the picture box
                _imagePanel.SetZoomFactor((float)_zoomFactor);

                // Re-enables the zoom box's TextChanged handling.
                _eventsEnabled = true;
            }
        }
		
        /// <summary>
        /// The panel computes the fit factor and the shared implementation turns it into a rounded
        /// percentage.
        /// </summary>
        private void toolStripButtonZoomFit_Click(object sender, EventArgs e)
        {
            // The fit value is read from the panel at click time, so it reflects the current panel
            // and image sizes.
            zoomFitButtonClickImpl(_imagePanel.getZoomForFittingImageToPanel());
        }

        /// <summary>
        /// Turns a fit factor into a two-decimal percentage that is never below the fit value when
        /// the fit value is at least 0.1. Clearing _bDoubleClickDoFit happens even when the guard
        /// below skips the update.
        /// </summary>
        private void zoomFitButtonClickImpl(float zoomForImageFit)
        {
            _bDoubleClickDoFit = false;
            // The text-box write below would otherwise re-enter the TextChanged handler.
            if (_eventsEnabled)
            {
                _eventsEnabled = false;

                // Any exception from the panel or text box is logged instead of thrown, and the
                // guard flag is still restored after the catch.
                try
                {
                    // zoomPercent is what the box shows. fitCheckZoom is the candidate factor
                    // compared against the fit value.
                    double zoomPercent;
                    double fitCheckZoom;
                    // The clamp keeps the factor in the same 0.1..10.1 range as the other zoom
                    // paths.
                    _zoomFactor = zoomForImageFit;
                    // A fit value below 0.1 is raised to 0.1 here. It is then already above the
                    // fit value, so the loop below does not run.
                    this._zoomFactor = Math.Max(this._zoomFactor, 0.1);
                    this._zoomFactor = Math.Min(this._zoomFactor, 10.1);

                    // Percent is rounded to two decimals. For example, a fit of 0.123449 gives
                    // 12.3449, then 12.34, then a factor of 0.1234, which is below the fit value.
                    zoomPercent = _zoomFactor * 100;
                    zoomPercent = Math.Round(zoomPercent, 2);

                    // round
                    this._zoomFactor = zoomPercent / 100.0;

                    // need to increase percentage to avoid image still being larger than the panel extents...
                    for (fitCheckZoom = this._zoomFactor; fitCheckZoom < zoomForImageFit; fitCheckZoom = this._zoomFactor)
                    {
                        // Each pass adds 0.01%. In the example, 12.34 becomes 12.35 and the factor
                        // 0.1235, which is no longer below 0.123449, so the loop stops. When
                        // rounding already landed at or above the fit value, for example 45.6789
                        // rounding to 45.68, no pass runs.
                        zoomPercent = zoomPercent + 0.01;
                        // round
                        this._zoomFactor = zoomPercent / 100.0;
                    }

                    // update the picture box.
                    this.toolStripTextZoom.Text = Convert.ToString(zoomPercent);
                    // The percentage shown in the box and the factor given to the panel come from
                    // the same zoomPercent, so they agree.
                    this._imagePanel.SetZoomFactor((float)this._zoomFactor);
                }
                catch (Exception eX) 
                {
                    // Logged with the exception. _zoomFactor may already hold a partially computed
                    // value at this point.
                    Log.log("FitToScreen Error", eX);
                }
                // Re-enables zoom box handling after both the success and the failure path.
                _eventsEnabled = true;
            }
        }
		
        /// <summary>
        /// Lowers the preview rate by 0.1 below 2 fps and by whole steps from 2 fps up.
        /// </summary>
        private void toolStripButtonPreviewMinus_Click(object sender, EventArgs e)
        {
            // The timer is stopped before the box is parsed, and updatePreviewFps at the end
            // refreshes the display.
            timerFpsUpdate.Stop();
            // Applies any value typed into the box first, so the step starts from what the user
            // sees. Its return value is not used, so unparsable text leaves _previewFps as it was.
            toolStripParseAndSetCurrentPreviewFps();

            double newFps = _previewFps;
            // After parsing, values above 1 are whole numbers. For example, "3" steps to 2 and "2"
            // steps to 1. Only from below 2 does the 0.1 step apply, so 1 becomes 0.9.
            if (newFps < 2)
            {
                newFps -= 0.1;
            }
            else
            {
                newFps -= 1.0;
                // The cast truncates toward zero, which keeps the result whole in the 1-fps
                // branch.
                newFps = (int)newFps;
            }
            // The floor is 0.1 fps. For example, 0.1 - 0.1 = 0.0 is raised back to 0.1.
            _previewFps = Math.Max(newFps, 0.1);

            // The player only gets the new rate while it is shown. Otherwise only _previewFps
            // changes, and a later source switch passes it on through setPlaybackFrameRate.
            if(isShowingImagePlayer())
            {
                _imagePlayer.setPlaybackFrameRate(_previewFps);
            }
            updatePreviewFps();
        }
		
        /// <summary>
        /// Raises the preview rate by 0.1 below 1 fps and by whole steps from 1 fps up, capped at
        /// _previewAbsoluteFpsMax.
        /// </summary>
        private void toolStripButtonPreviewPlus_Click(object sender, EventArgs e)
        {
            // Same preparation as the minus button: the timer is stopped and the typed value is
            // parsed first.
            timerFpsUpdate.Stop();
            toolStripParseAndSetCurrentPreviewFps();

            double newFps = _previewFps;
            // Below 1 the step is 0.1, so 0.5 becomes 0.6. From 1 up the step is whole, so 1
            // becomes 2.
            if (newFps < 1)
            {
                newFps += 0.1;
            }
            else
            {
                newFps += 1.0;
                // Truncation keeps whole-number rates whole after the 1-fps step.
                newFps = (int)newFps;
            }

            double previewAbsoluteFpsMax = _previewAbsoluteFpsMax;
            // At the maximum, the whole-step increment is clamped back to _previewAbsoluteFpsMax,
            // so repeated clicks stay there.
            if (newFps > previewAbsoluteFpsMax)
            {
                newFps = previewAbsoluteFpsMax;
            }

            _previewFps = newFps;

            // As in the minus handler, the player's rate is updated only while the player is
            // shown.
            if(isShowingImagePlayer())
            {
                _imagePlayer.setPlaybackFrameRate(_previewFps);
            }
            updatePreviewFps();
        }

        /// <summary>
        /// Parses the fps box into _previewFps. It returns true on a successful parse and false
        /// otherwise, leaving all state unchanged on failure. The flag passed to
        /// updatePreviewFpsImpl says whether the box text must be rewritten with the normalized
        /// value.
        /// </summary>
        private bool toolStripParseAndSetCurrentPreviewFps()
        {
            double newFps = 0;
            string s = toolStripTextFps.Text;

            // double.TryParse uses the current culture, and text it cannot read, such as "" or
            // "abc", leads to the false return.
            if (double.TryParse(s, out newFps))
            {
                bool setFpsBackToTextBox = false;
                // Out-of-range input, above the absolute maximum or below 0.1, is always written
                // back normalized.
                if ((newFps > _previewAbsoluteFpsMax) || (newFps < 0.1))
                {
                    setFpsBackToTextBox = true;
                }

                // Only the upper bound is applied here. The 0.1 floor is applied after rounding.
                newFps = Math.Min(_previewAbsoluteFpsMax, newFps);

                // Rates above 1 are kept whole. For example, "12.6" becomes 13 and the box is
                // rewritten. Rates at or below 1 keep their fraction, and only the range check
                // decides the rewrite.
                if (newFps > 1)
                {
                    // Math.Round without a mode rounds halves to even, so "2.5" becomes 2 and
                    // "3.5" becomes 4.
                    double newFpsTruncated = Math.Round(newFps, 0);
                    // The trailing "," or "." test forces a rewrite when the typed text ends in a
                    // separator, because TryParse can still accept such text.
                    if (setFpsBackToTextBox || (newFpsTruncated != newFps) || s.EndsWith(",") || s.EndsWith("."))
                        setFpsBackToTextBox = true;
                    else
                        setFpsBackToTextBox = false;

                    newFps = newFpsTruncated;
                }

                // A parsed 0.05 lands here unrounded and is raised to 0.1. The range check above
                // already requested the rewrite.
                _previewFps = Math.Max(0.1, newFps);
                if (isShowingImagePlayer())
                {
                    _imagePlayer.setPlaybackFrameRate(_previewFps);
                }
                // This writes the normalized value back to the box only when the flag is set.
                updatePreviewFpsImpl(setFpsBackToTextBox);
                return true;
            }
            return false;
        }
		
        /// <summary>
        /// Sets the preview rate to 60 fps and raises _previewFpsMax to 60 too, after applying any
        /// typed value first.
        /// </summary>
        private void toolStripButtonPreviewMax_Click(object sender, EventArgs e)
        {
            timerFpsUpdate.Stop();
            toolStripParseAndSetCurrentPreviewFps();
            try
            {
                // IsCameraOpen returns a number, and any nonzero value counts as open here.
                if (_camControll != null && _camControll.IsCameraOpen()!=0) // camOpen and maybe running
                {
                    // With a camera open, only the stored rates change. The image player is not
                    // told in this branch.
                    double newFps = 60;
                    _previewFpsMax = newFps;
                    _previewFps = newFps;
                }
                else
                if (isShowingImagePlayer())  // not showing cam or playback stopped
                {
                    // With no open camera but the player shown, the player is set to 60 fps as
                    // well as both stored rates.
                    double d = 60; // 60 fps max !
                    _imagePlayer.setPlaybackFrameRate(d);
                    _previewFpsMax = d;
                    _previewFps = d;
                }
            }
            catch (Exception e2)
            {
                // On an error only _previewFps is forced to 60, while _previewFpsMax keeps
                // whatever it had.
                Log.log("buttonPreviewFpsMax_Click error", e2);
                _previewFps = 60;
            }
            // Runs on every path, including when neither branch applied and only the parsed value
            // changed.
            updatePreviewFps();
        }

        /// <summary>
        /// Shows the analysis settings dialog modally and then applies only the parts the dialog
        /// reports as changed.
        /// </summary>
        void menuItemImageAnalysis_Click(object sender, EventArgs e)
        {
            AnalysisManager analyzer = AnalysisManager.getInstance();
            // The dialog is told whether the data logger currently has errors before it is shown.
            bool bLogActive = analyzer.hasDataLoggerErrors();
            AnalyzeSettingsDialog f = new AnalyzeSettingsDialog(bLogActive);
            f.StartPosition = getDialogStartPos();
            f.ShowDialog(getTopMostWindow());
            // The data logger is reconfigured only when the dialog reports a change, with the file
            // name and source-file usage taken from its settings.
            if (f.isDataLoggerChanged()) 
            {
                AnalysisSettings analysisSettings = f.getSettings();
                string filename = analysisSettings.getLogFilename();
                bool srcFileUsage = analysisSettings.getLogFileUsage();
                analyzer.setDataLogger(filename, srcFileUsage);
            }
            if (f.hasAlarmLimitsChanged())
            {
                // The limits start at 0.0 and are filled by the ref call below.
                double alarmMin = 0.0;
                double alarmMax = 0.0;
                bool bAlarmsEnabled = f.getAlarmUsage();
                f.getAlarmMinMax(ref alarmMin, ref alarmMax);
                // If no chart is connected to the analysis manager, the new alarm limits are read
                // but not applied anywhere.
                IChart chart = analyzer.getChart();
                if (chart != null)
                    chart.setChartMinMaxAlarmLimits(alarmMin, alarmMax, bAlarmsEnabled);
            }
        }
	
		/// <summary>
		/// A click only clears the check mark. Setting it is left to setMenuItemOutputGraphChecked.
		/// </summary>
		void menuItemOutputGraph_Click(object sender, EventArgs e)
		{
            this.menuItemOutputGraph.Checked = false;
		}

        /// <summary>
        /// Public virtual, so other code can set the menu item's check state.
        /// </summary>
        public virtual void setMenuItemOutputGraphChecked(bool bChecked)
        {
            this.menuItemOutputGraph.Checked = bChecked;
        }
	
        /// <summary>
        /// Releases resources at window close in a fixed order: the decimator, the analysis links,
        /// the export dialog, the diagnostics log, the trial state, and last the camera.
        /// </summary>
        private void onFormClosed(object sender, FormClosedEventArgs e)
		{
            // Fields are copied to locals before the null check and dispose, and the decimator
            // field is cleared afterwards.
            FrameDecimator frameDecimator = _frameDecimator;
            if (frameDecimator != null)
            {
                frameDecimator.Dispose();
                _frameDecimator = null;
            }
            // Disconnecting the chart and video recorder from the analysis singleton leaves it
            // holding no references to this form's objects.
            AnalysisManager mgr = AnalysisManager.getInstance();
            mgr.connectToChart(null);
            mgr.connectToVideoRecorder(null);
            ExportDialog exportDialog = _exportDialog;
            if (exportDialog != null)
                exportDialog.Dispose();
            // The diagnostic log is saved, not disposed.
            DiagnosticLog diagLog = _diagnosticsLog;
            if (diagLog != null)
                diagLog.saveLog();
            // The trial period state is written into the application configuration object.
            if (_trialPeriod != null)
                _trialPeriod.saveTrialPeriodState(_appConfig);
            // The temperature poll and reconnect watchdog are stopped first. Then the camera is
            // stopped if started and closed if open, in that order, before it is disposed and the
            // shared camera controls are released.
            if (_camControll != null)
            {
                this.stopCameraTempPollTimer();
                this.stopCameraReConnectWatchDog();
                if(_camControll.IsCameraStart())
                    _camControll.StopCamera();
                if(_camControll.IsCameraOpen()!=0)
                    _camControll.CloseCamera();
                if (_camControll != null)
                    _camControll.Dispose();
                _camControll  = null;
                AbstractCameraControll.ReleaseCameraControls();
            }
        }

        /// <summary>
        /// The text boxes in the condition are excluded so that merely hovering over the tool strip
        /// never moves focus away from a field the user is typing in.
        /// </summary>
        private void toolStrip1_OnMouseEnter(object sender, System.EventArgs e)
        {
            // make sure the tool strip is allowed to get focus
            // ( the focus on the toolstrip is removed when a new file is opened to
            //   prevent the remaining button focus from hitting the tool strip when
            //   any buttons are released when the file access discs and windows
            //   reactivates the applicaion )
            if (this.toolStrip1.CanFocus && !this.toolStrip1.Focused && !this.toolStripTextBoxRecordTag.Focused &&
                !this.toolStripTextZoom.Focused && !this.toolStripTextFps.Focused && !this.toolStripTextBoxGain.Focused &&
                !this.toolStripTextBoxSyncDelay.Focused && !this.toolStripTextBoxFpsTune.Focused)
                this.toolStrip1.Focus();
        }
		
        /// <summary>
        /// Switches to the live camera source and restarts the old-file auto-delete that the folder
        /// source stops.
        /// </summary>
        private void toolStripButtonSrcCam_Click(object sender, EventArgs e)
        {
            if(_autoDeleter==null)
            {
                startOldFileAutoDelete();
            }
            // When the player is shown, its controls are hidden, the strip is repainted at once
            // and the player is disconnected from its buffer.
            if (isShowingImagePlayer())
            {
                showImagePlayerControls(false);
                this.toolStrip1.Invalidate();
                this.toolStrip1.Update();
                _imagePlayer.connectTo(null);
            }
            // Record and trigger buttons come back only when recording tools are allowed and
            // enabled in the View menu.
            if(_bRecToolsAllowed && menuItemViewShowVideoRecording.Checked)
            {
                showVideoRecordAndTriggerButtons(true);
            }
            this.toolStrip1.Invalidate();
            this.toolStrip1.Update();

            // An already existing camera control is left as it is. Only when none exists is a
            // camera opened.
            if (_camControll == null)
            {
                string lastCamSystem = _appConfig.GetLastCameraSystem();
                string lastCameraUniqueId = _appConfig.GetLastCameraUniqueId();
                int lastCamIndex = _appConfig.GetLastCameraIndex();
                // The saved camera is tried only when a camera system name is stored and the index
                // is not negative. On failure, or with nothing saved, the open-camera menu handler
                // takes over.
                if (lastCamSystem != null && lastCamIndex >= 0)
                {
                    if (!openCamera(lastCamSystem, lastCamIndex, lastCameraUniqueId, false))
                    {
                        menuItemOpenCamera_Click(this, null);
                    }
                }
                else
                    menuItemOpenCamera_Click(this, null);
            }
        }

        /// <summary>
        /// Each step runs only when needed: recording is stopped only while recording, and analysis
        /// only while it is active.
        /// </summary>
        private void stopRecAndAnalysis()
        {
            VideoRecorder videoRec = _videoRecorder;
            if (videoRec != null)
            {
                if (videoRec.isRecording())
                    stopVideoRecord();
            }
            AnalysisManager analysis = AnalysisManager.getInstance();
            if (analysis != null)
            {
                if (analysis.isAnalysisActive())
                    analysis.stopAnalysis();
            }
        }
		
        /// <summary>
        /// Switches to playing back images from a folder the user picks. The using block disposes
        /// the guard on every return path below.
        /// </summary>
        private void toolStripButtonSrcFolder_Click(object sender, EventArgs e)
        {
            using (UiUpdateGuard toolsReadOnly = new UiUpdateGuard(UiUpdateGuard.kUpdatesDisabled, _externalStartStopEnabledState))
            {
                // With a folder source the panel draws its controllable grid itself.
                _imagePanel.setRenderControllableGrid(true);
                VideoRecSettings videoRecSettings = _appConfig.getVideoRecSettings();
                // Missing recording settings or a missing player show an error. The watchdog is
                // paused only while that message is open.
                if (videoRecSettings == null)
                {
                    pauseCameraReConnectWatchDog();
                    _messages.showImagePlayerSettingsError(getTopMostWindow());
                    unpauseCameraReConnectWatchDog();
                    return;
                }
                if (_imagePlayer == null)
                {
                    pauseCameraReConnectWatchDog();
                    _messages.showImagePlayerPointerError(getTopMostWindow());
                    unpauseCameraReConnectWatchDog();
                    return;
                }
                String lastFolder = _appConfig.getDiscSourceLastFolder();
                // If the saved folder is empty or gone, the recording base path with a trailing
                // separator is used instead.
                if (String.IsNullOrEmpty(lastFolder) || !Directory.Exists(lastFolder))
                {
                    lastFolder = FileAndFolderNameService.withDirSeparator(videoRecSettings.getBasePath());
                }
                FolderBrowserDialog dlgFolder = new FolderBrowserDialog();
                dlgFolder.ShowNewFolderButton = false;
                dlgFolder.SelectedPath = lastFolder;
                if (dlgFolder.SelectedPath == null)
                    dlgFolder.SelectedPath = "";
                dlgFolder.Description = localize("MainSourceFolderDesc");

                // The watchdog is paused and auto-delete stopped while the dialog is open. Every
                // path that does not end in folder playback undoes both. The successful path
                // leaves both off.
                pauseCameraReConnectWatchDog();
                stopOldFileAutoDelete();

                if (dlgFolder.ShowDialog(getTopMostWindow()) != DialogResult.Cancel)
                {
                    // The chosen folder is stored with a trailing separator as the next starting
                    // folder, before its contents are checked.
                    string currFolder = FileAndFolderNameService.withDirSeparator(dlgFolder.SelectedPath);
                    _appConfig.WriteSetting(AppConfig.DISC_SOURCE_LAST_FOLDER, currFolder, null, true);

                    AnalysisManager analysisMgr = AnalysisManager.getInstance();
                    ImageFileBuffer inBuf = new ImageFileBuffer(currFolder, analysisMgr);

                    // The buffer is built before any camera is closed, so an empty folder leaves
                    // the current camera running.
                    if (inBuf.getNumOfFrames() > 0)
                    {
                        // A camera being reconnected counts as open. The user may refuse to abort
                        // a running video export, in which case the switch is cancelled and the
                        // paused services are restored.
                        if (_camReconnectorState == CameraReConnectorState.ReConnecting ||
                            (_camControll != null && _camControll.IsCameraOpen() != 0))
                        {
                            if(!askUserAbortConfirmationIfVideoExportInProgressThenAbort())
                            {
                                unpauseCameraReConnectWatchDog();
                                startOldFileAutoDelete();
                                return;
                            }
                            menuItemCloseCamera_Click(this, null);
                        }
                        
                        // Recording and analysis stop before the toolbar swaps to the player
                        // controls.
                        stopRecAndAnalysis();
                        showVideoRecordAndTriggerButtons(false);
                        showImagePlayerControls(true);
                        showGainControls(false);
                        showCameraFpsTuneControls(false);
                        setSrcFolderButtonState(true);
                        this.toolStrip1.Invalidate();
                        this.toolStrip1.Update();
                        // Software LUT settings are chosen by the bit depth of the first frame and
                        // applied to the buffer before it is connected.
                        int bitsPerChannel = inBuf.getBitsPerChannelOfFirstFrame();
                        LUTSettings swSettings = loadSoftwareLUTSettings(bitsPerChannel);
                        inBuf.updateSoftwareLookupSettings(swSettings);
                        _imagePanel.DispBufClear();
                        _imagePanel.setRun(true);
                        // The player gets the current preview rate before it is connected. After
                        // waiting for pending images, the first frame is refreshed and drawn.
                        _imagePlayer.setPlaybackFrameRate(_previewFps);
                        _imagePlayer.connectTo(inBuf);
                        _imagePanel.WaitForPendingImages();
                        _imagePlayer.refresh();
                        _imagePanel.updateDisplay();
                    }
                    else
                    {
                        // With no frames the player is disconnected and the paused watchdog and
                        // auto-delete are restarted.
                        _messages.showImagePlayerNoImagesInfo(getTopMostWindow(), currFolder);
                        _imagePlayer.connectTo(null);
                        unpauseCameraReConnectWatchDog();
                        startOldFileAutoDelete();
                    }
                }
                else
                {
                    unpauseCameraReConnectWatchDog();
                    startOldFileAutoDelete();
                }
            }
        }

        /// <summary>
        /// Loads the LUT settings saved for this bit depth under the software settings tag.
        /// </summary>
        private LUTSettings loadSoftwareLUTSettings(int bitsPerChannel)
        {
            return _appConfig.loadLUTSettings(bitsPerChannel, LUTSettings.kSwSettingsTag);
        }
		
        /// <summary>
        /// Switches to playing back the frames held in the RAM recorder. Unlike the folder source,
        /// auto-delete keeps running here.
        /// </summary>
        private void toolStripButtonSrcRam_Click(object sender, EventArgs e)
        {
            using (UiUpdateGuard toolsReadOnly = new UiUpdateGuard(UiUpdateGuard.kUpdatesDisabled, _externalStartStopEnabledState))
            {
                if (_autoDeleter == null)
                {
                    startOldFileAutoDelete();
                }
                RamRecorder ramRecorder = _videoRecorder.getRamRecorder();
                if (ramRecorder != null)
                {
                    if (ramRecorder.getNumOfFrames() > 0)
                    {
                        // The reconnect state is read before the watchdog is paused, so the check
                        // uses the state at the time of the click.
                        bool wasReConnecting = _camReconnectorState == CameraReConnectorState.ReConnecting;
                        pauseCameraReConnectWatchDog();
                        if (wasReConnecting || (_camControll != null && _camControll.IsCameraOpen() != 0))
                        {
                            // If the user keeps a running video export, the switch is cancelled
                            // and the watchdog resumes.
                            if (!askUserAbortConfirmationIfVideoExportInProgressThenAbort())
                            {
                                unpauseCameraReConnectWatchDog();
                                return;
                            }
                            menuItemCloseCamera_Click(this, null);
                        }

                        stopRecAndAnalysis();
                        showVideoRecordAndTriggerButtons(false);
                        setSrcRamButtonState(true);
                        // Player controls are shown only if they are not already visible.
                        if (!isShowingImagePlayer())
                        {
                            showImagePlayerControls(true);
                        }
                        showGainControls(false);
                        showCameraFpsTuneControls(false);
                        this.toolStrip1.Invalidate();
                        this.toolStrip1.Update();
                        _imagePanel.DispBufClear();
                        _imagePanel.setRun(true);
                        ramRecorder.setGridRenderStyles(GridDrawItemsCache.getDrawStyles());
                        // Grid and guide lines are rendered into RAM frames only when XY grid
                        // lines are allowed (default false) and saving guide lines with images is
                        // on.
                        bool bRenderGridAndGuideLines = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_XY_GRID_LINES, false) && _appConfig.getVideoRecSettings().isSaveGuideLinesWithImages();
                        ramRecorder.setRenderGridAndGuideLines(bRenderGridAndGuideLines);
                        // The panel draws its controllable grid only when the recorder does not
                        // render grid lines itself. For example, with both settings on, the
                        // recorder renders them and the panel grid is off.
                        byte bRenderOnlyGridXline = (byte)((!bRenderGridAndGuideLines) ? 1 : 0);
                        _imagePanel.setRenderControllableGrid(bRenderOnlyGridXline != 0);
                        int bitsPerChannel = ramRecorder.getBitsPerChannelOfFirstFrame();
                        LUTSettings swSettings = loadSoftwareLUTSettings(bitsPerChannel);
                        ramRecorder.updateSoftwareLookupSettings(swSettings);
                        // Same order as the folder source: frame rate, connect, wait for pending
                        // images, refresh, then update the display.
                        _imagePlayer.setPlaybackFrameRate(_previewFps);
                        _imagePlayer.connectTo(ramRecorder);
                        _imagePanel.WaitForPendingImages();
                        _imagePlayer.refresh();
                        _imagePanel.updateDisplay();
                    }
                    else
                    {
                        // An empty RAM buffer keeps the current source and shows an info message,
                        // with the watchdog paused while it is open.
                        _imagePanel.setRenderControllableGrid(true);
                        pauseCameraReConnectWatchDog();
                        _messages.showImagePlayerRamBufferEmptyInfo(getTopMostWindow());
                        unpauseCameraReConnectWatchDog();
                    }
                }
                else
                {
                    // With no RAM recorder there is nothing to play, and only the panel grid is
                    // reset.
                    _imagePanel.setRenderControllableGrid(true);
                }
            }
        }

        // required for the controls to get focus in the mouse enter 
        private void toolStripTrackBarVideoPos_OnMouseEnter(object sender, System.EventArgs e)
        {
            // Focus is taken only when the bar lacks it and can accept it.
            if (!toolStripTrackBarVideoPos.Focused && toolStripTrackBarVideoPos.CanFocus)
                toolStripTrackBarVideoPos.Focus();
        }
		
        private void toolStripTrackBarVideoPos_OnMouseDown(object sender, MouseEventArgs e)
        {
        }
		
        private void toolStripTrackBarVideoPos_OnMouseUp(object sender, MouseEventArgs e)
        {
        }
		
        /// <summary>
        /// The position is 0-based while the status bar shows a 1-based frame number, so index 0
        /// shows "1".
        /// </summary>
        private void toolStripTrackBarVideoPos_OnScroll(object sender, System.EventArgs e)
        {
            // button released or change registered, then set the new replay position			
            int ramRecorderIndex = toolStripTrackBarVideoPos.Value;
            // The player is paused before seeking so that playback does not move past the chosen
            // frame.
            _imagePlayer.pause();
            _imagePlayer.seekTo(ramRecorderIndex);

            _imagePanel.WaitForPendingImages();
            int frameNumber = ramRecorderIndex + 1;
            _statusBarPanelVidRecText = _messages.getStatusBarPositionText(frameNumber.ToString());
            updateStatusBar(true);
        }
		
        private void toolStripButtonPlayBackward_Click(object sender, System.EventArgs e)
        {
            // Play buttons start playback without waiting. The step and pause buttons below wait
            // for pending images, so the shown frame matches.
            _imagePlayer.playBackward();
        }
		
        private void toolStripButtonPrev_Click(object sender, System.EventArgs e)
        {
            _imagePlayer.stepBackward();
            _imagePanel.WaitForPendingImages();
        }
		
        private void toolStripButtonPause_Click(object sender, System.EventArgs e)
        {
            _imagePlayer.pause();
            _imagePanel.WaitForPendingImages();
        }
		
        private void toolStripButtonNext_Click(object sender, System.EventArgs e)
        {
            _imagePlayer.stepForward();
            _imagePanel.WaitForPendingImages();
        }
		
        private void toolStripButtonPlayForward_Click(object sender, System.EventArgs e)
        {
            _imagePlayer.playForward();
        }

        /// <summary>
        /// A range of 0..0 means there are no frames and disables the bar. Any other range
        /// re-enables it.
        /// </summary>
        private void toolStripTrackBarVideoPos_SetRangeImpl(int minValue, int maxValue)
        {
            if (minValue == 0 && maxValue == 0)
            {
                this.toolStripTrackBarVideoPos.Enabled = false;
            }
            else
            if (!this.toolStripTrackBarVideoPos.Enabled)
            {
                this.toolStripTrackBarVideoPos.Enabled = true;
            }
            // The minimum is set before the maximum.
            this.toolStripTrackBarVideoPos.Minimum = minValue;
            this.toolStripTrackBarVideoPos.Maximum = maxValue;
        }

        /// <summary>
        /// The position is clamped into the bar's current range. For example, with 0..99, a
        /// position of 150 becomes 99 and the status shows frame 100.
        /// </summary>
        private void toolStripTrackBarVideoPos_SetPosImpl(int pos)
        {
            int minValue = toolStripTrackBarVideoPos.Minimum;
            int maxValue = toolStripTrackBarVideoPos.Maximum;
            pos = (pos >= minValue) ? pos : minValue;
            pos = (pos <= maxValue) ? pos : maxValue;
            toolStripTrackBarVideoPos.Value = pos;
            int frameNumber = pos + 1;
            _statusBarPanelVidRecText = _messages.getStatusBarPositionText(frameNumber.ToString());
            updateStatusBar(false);
        }

        /// <summary>
        /// When called from another thread, the change is queued with BeginInvoke and the method
        /// returns before it is applied.
        /// </summary>
        public void toolStripTrackBarVideoPos_SetRange(int minValue, int maxValue)
        {
            if (!this.toolStripTrackBarVideoPos.InvokeRequired)
            {
                toolStripTrackBarVideoPos_SetRangeImpl(minValue, maxValue);
                return;
            }
            object[] args = { minValue, maxValue };
            this.toolStripTrackBarVideoPos.BeginInvoke(_updateTrackBarRange, args);
        }

        /// <summary>
        /// Same marshaling as the range setter. A read right after a cross-thread call can still
        /// see the old value.
        /// </summary>
        public void toolStripTrackBarVideoPos_SetPos(int pos)
        {
            if (!this.toolStripTrackBarVideoPos.InvokeRequired)
            {
                toolStripTrackBarVideoPos_SetPosImpl(pos);
                return;
            }
            object[] args = { pos };
            this.toolStripTrackBarVideoPos.BeginInvoke(_updateTrackBarPos, args);
        }
		
        private void statusProgressBar_SetPosImpl(int value)
        {
            this.statusProgressBar.Value = value;
        }

        /// <summary>
        /// Checks the status strip, not the bar, for the thread. The bar lives inside that strip.
        /// </summary>
        public void statusProgressBar_SetPos(int value)
        {
            if (!this.statusStrip.InvokeRequired)
            {
                statusProgressBar_SetPosImpl(value);
                return;
            }
            object[] args = { value };
            this.statusStrip.BeginInvoke(_updateRamProgress, args);
        }
        /// <summary>
        /// Reads the bar's value directly, with no thread check.
        /// </summary>
        public int toolStripTrackBarVideoPos_GetPos()
        {
            return toolStripTrackBarVideoPos.Value;
        }
		
        /// <summary>
        /// Two clicks less than 250 ms apart show the RAM buffer statistics. For example, clicks at
        /// 0 and 200 ms open the box.
        /// </summary>
        private void statusProgressBar_OnClick(object sender, System.EventArgs e)
        {
            TimeSpan timeSpan = DateTime.Now - _lastProgressBarClick;
            if (timeSpan.TotalMilliseconds < 250.0 && _videoRecorder.getRamRecorder() != null)
            {

                string title = localize("MainTitleRamBufferStats");
                string message = _videoRecorder.getRamRecorder().ToString();
                MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            // The click time is stored after the modal box closes, so the next click is timed from
            // then.
            System.DateTime now = DateTime.Now;
            _lastProgressBarClick = now;
        }
		
        /// <summary>
        /// Opens the export dialog only when it is hidden and the player is shown and connected.
        /// </summary>
        private void toolStripButtonExport_Click(object sender, System.EventArgs e)
        {
            if (!_exportDialog.Visible && isShowingImagePlayer() && _imagePlayer.isConnectedToInput())
            {
                _imagePlayer.pause();
                // The export range is 1-based, from the current frame to the last frame. For
                // example, with index 9 of 100 frames, the range is 10..100.
                _exportDialog.setMinMaxExportRange(1, _imagePlayer.NumOfFrames);
                int currFrameIndex = toolStripTrackBarVideoPos.Value;
                int currFrameNumber = currFrameIndex + 1;
                _exportDialog.setExportRange(currFrameNumber, _imagePlayer.NumOfFrames);
                _exportDialog.setFolderTag(toolStripTextBoxRecordTag.Text);
                _exportDialog.StartPosition = FormStartPosition.CenterParent;
                _exportDialog.autoGenerateNewVideoFilename();
                // The fps analysis takes 0-based indices, so the same example analyses frames
                // 9..99.
                _exportDialog.analyseImageStreamFpsForVideoOutput(currFrameNumber - 1, _imagePlayer.NumOfFrames - 1);
                _exportDialog.autoSelectExportOptionsByRecSettings();
                _exportDialog.setLogWindow(IXVAVIO.AbstractCameraControll.getLogWindow());
                _exportDialog.resetAnyVideoExportedState();
                Module1.CenterOnOwner(_exportDialog);
                // Shown modeless with this form as owner, so the main window stays usable while
                // the dialog is open.
                _exportDialog.Show(this);
            }
        }

        /// <summary>
        /// After export, camera and RAM recording restart only when the player is playing from the
        /// RAM source.
        /// </summary>
        public virtual void onExportDialogClosed(CloseReason closeReason)
        {
            if (_imagePlayer.isConnectedToInput() && _imagePlayer.getSource() == IVideoBuffer.Src.Ram)
            {
                conditionallyReStartCameraAndRamRecording(this, null);
            }
        }
		
        /// <summary>
        /// Restarts live capture after a RAM export. It returns true only when recording was
        /// actually started.
        /// </summary>
        private bool conditionallyReStartCameraAndRamRecording(object sender, EventArgs e)
        {
            VideoRecSettings videoRecSettings = _appConfig.getVideoRecSettings();
            // Both settings must be on: capture to RAM and auto-restart of recording after a save.
            if (videoRecSettings.captureToRAM() && videoRecSettings.isRamBufferAutoStartRecAfterSave())
            {
                toolStripButtonSrcCam_Click(sender, e);
                if (this.isCameraOpen())
                {
                    // Without an external COM port, the start/stop button handler starts the
                    // camera. With one, an inactive CTS signal stops the restart. An active one
                    // skips the button, so recording starts only if the camera is already
                    // streaming.
                    if(!isExternalComPortEnabled())
                    {
                        toolStripButtonStartStop_Click(sender, e);
                    }
                    else
                    if(!isRecordEnabledByExternalComSignalState())
                    {
                        return false;
                    }

                    if (_camControll.IsCameraStart() && _startStopButtonState == StartStopButtonState.CameraStreaming)
                    {
                        // The exporter's stored-frame count is reset to 0 before a new recording
                        // starts.
                        _videoRecorder.setNumberOfFramesStoredByVideoExporterThread(0);
                        startVideoRecord();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true unless an open port has a CTS trigger policy other than disabled. In that
        /// case the CTS pin's active state decides.
        /// </summary>
        private bool isRecordEnabledByExternalComSignalState()
        {
            SerialPortListener serial = _serialPortListener;
            if (serial != null && serial.isPortOpen())
            {
                if (serial.getCtsPinTriggerPolicy() != SerialEventTriggerPolicy.kDisabled)
                    return serial.isCtsPinInActiveState();
            }
            return true;
        }

        /// <summary>
        /// Returns null when there is no player. Otherwise it returns the buffer the player is
        /// connected to.
        /// </summary>
        public virtual IVideoBuffer imagePlayerGetInput()
        {
            ImagePlayer imagePlayer = _imagePlayer;
            if (imagePlayer == null)
                return null;
            return imagePlayer.getInput();
        }

        public virtual CameraSettings getCameraSettings()
        {
            return _cameraSettings;
        }

        /// <summary>
        /// Reuses the settings menu handler, passing null event arguments.
        /// </summary>
        public virtual void showVideoRecSettings(object sender)
        {
            menuItemSettingsVideoRec_Click(sender, null);
        }

        public virtual MessageBundle getMessageBundle()
        {
            return _messages.getMessageBundle();
        }

        /// <summary>
        /// Saves size, position and state, then turns the form into a borderless topmost window at
        /// 0,0 sized by two system metrics.
        /// </summary>
        private void enterFullscreenMode()
        {
            _bFullscreen = true;
            Size savedSize = Size;
            _winSize = savedSize;
            Point savedLocation = Location;
            _winPos = savedLocation;
            FormWindowState savedState = WindowState;
            _winState = savedState;
            // A maximized window is switched back to normal so that the Size and Location set
            // below apply. The flag records it for restoring.
            _bWasMaximizedBeforeFullscreen = false;
            if (savedState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Normal;
                _bWasMaximizedBeforeFullscreen = true;
            }
            Menu = null;
            if (toolStrip1.Visible)
                toolStrip1.Visible = false;
            if (statusStrip.Visible)
                statusStrip.Visible = false;
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            int displayWidth = Module1.GetSystemMetrics(0);
            int displayHeight = Module1.GetSystemMetrics(1);
            Point pos000 = new Point(0, 0);
            Location = pos000;
            Size displaySize = new Size(displayWidth, displayHeight);
            Size = displaySize;
            // Fullscreen zoom controls and fit-to-screen are applied only when their menu items
            // are checked.
            if (menuItemShowZoomInFullScreen.Checked)
                _fullScreenCtrls.Show(this);
            if(menuItemFullScreenFit.Checked)
                actionZoomFit();
            WinMediaCapture capture = _winMediaCapture;
            if (capture != null)
            {
                // While the capture engine runs, its video window becomes topmost instead of this
                // form, so it is not hidden behind it.
                if(capture.isCaptureEngineRunning())
                {
                    TopMost = false;
                    _winMediaCapture.getVideoWindow().TopMost = true;
                }
            }
            Focus();
        }

        /// <summary>
        /// Undoes fullscreen. Strips reappear only if they are allowed and checked in the View
        /// menu.
        /// </summary>
        private void leaveFullscreenMode()
        {
            _bFullscreen = false;
            if (menuItemShowZoomInFullScreen.Checked)
                _fullScreenCtrls.Hide();
            TopMost = false;
            WindowState = FormWindowState.Normal;
            FormBorderStyle = FormBorderStyle.Sizable;
            Menu = mainMenu1;
            bool bShowToolbar = _bToolbarAllowed && menuItemViewShowToolbar.Checked;
            bool bShowStatusbar = _bStatusbarAllowed && menuItemViewShowStatusbar.Checked;
            if (!toolStrip1.Visible && bShowToolbar)
                toolStrip1.Visible = true;
            if (!statusStrip.Visible && bShowStatusbar)
                statusStrip.Visible = true;
            // Size is restored before maximizing, so the saved normal bounds come back after a
            // later un-maximize.
            Location = _winPos;
            if (_bWasMaximizedBeforeFullscreen)
            {
                Size = _winSize;
                WindowState = FormWindowState.Maximized;
            }
            else
            {
                Size = _winSize;
            }
            // When zoom tools are not allowed, the fit zoom applied on entry is reset, since the
            // user has no control to change it back.
            if(!_bZoomToolsAllowed && menuItemFullScreenFit.Checked)
                actionZoomReset();
        }
    }
}
