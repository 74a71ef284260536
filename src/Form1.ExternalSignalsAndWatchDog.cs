/*
 * Reacts to external start, stop, record and trigger signals from a serial port, to RAM recorder
 * and background exporter events, and to two timers: one watches the camera connection, one polls
 * its temperature. Serial port callbacks are queued onto the form's thread with BeginInvoke and
 * end in the start/stop or record on/off handlers, each protected by an Interlocked re-entry flag.
 * Several paths share _videoRecorder, and each checks or changes its recording state under lock
 * (_videoRecorder). Modal dialogs are wrapped in pause/unpause calls so the reconnect timer
 * ignores its ticks while the dialog is open. The reconnect watchdog moves _camReconnectorState
 * from Idle to Monitoring to ReConnecting and back; while it is ReConnecting, external signals are
 * ignored.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

using System.Windows.Forms;

namespace IXVAVIO
{
    public partial class Form1 : Form, IMainFormUI, IChartMainWin,
                          IRamRecorderEvents, IVideoExporterEvents, ISerialPortEvents,
                          IGridLineContextMenuAdapter,
                          IFullScreenActions, IHistogramWindowEvents, IAutoDeleteEvents, IWinMediaCaptureEvents
    {
        
        /// <summary>
        /// Runs when a pre/post trigger recording has filled the RAM buffer, and only while
        /// exporter events are enabled and recording is still on. It picks one of three outcomes in
        /// order: an automatic export when the COM port drives recording through the RI or CTS pin,
        /// an automatic export when RAM auto-save is set, or otherwise a question to the user.
        /// </summary>
        private void ramRecorderPrePostTriggerRecordCompleteImpl(DateTime timestamp)
        {
            if (_ramAndvideoExporterEventsEnabled)
            {
                if (_videoRecorder.isRecording())
                {

                    VideoRecSettings videoRecSettings = _appConfig.getVideoRecSettings();



                    // This check comes before the auto-save check. With a COM port in pre/post
                    // mode and RI or CTS enabled, the export starts even if auto-save is off.
                    if (this.isExternalComPortEnabled())
                    {
                        if (videoRecSettings.captureToRAM() && videoRecSettings.getRamRecordingMode() == RamRecordingMode.PreAndPostTriggerBufferRecord
                            && (this._serialPortListener.isRingIndicatorPinEnabled() || this._serialPortListener.isCtsPinEnabled())
                            )
                        {
                            // launchBackgroundVideoExport returns null on success or an error
                            // text, which is shown through the common error handler.
                            string text = launchBackgroundVideoExport(false); // Export images to storage.
                            if (text != null)
                            {
                                handleVideoExportLaunchError(text);
                            }

                            // Returning here skips the user dialog below; the exporter's end event
                            // decides whether recording starts again.
                            return;
                        }
                    }

                    if (videoRecSettings.useRamBufferAutoSaveImages())
                    {
                        string text = launchBackgroundVideoExport(false); // Export images to storage.
                        if (text != null)
                        {
                            handleVideoExportLaunchError(text);
                        }

                        return;
                    }


                    // The watchdog is paused while the modal question is open, so a reconnect tick
                    // cannot close the camera under the dialog.
                    this.pauseCameraReConnectWatchDog();
                    DialogResult dlgResult = _messages.showPrePostTriggerRecordCompleteQuestion(getTopMostWindow());
                    this.unpauseCameraReConnectWatchDog();

                    switch (dlgResult)
                    {
                        case DialogResult.Yes:
                            // The camera run state is matched to the external start/stop line
                            // before the export starts, so a camera stopped by the COM signal
                            // stays stopped.
                            syncCameraRunStateToExternalStartStopState();

                            string error = launchBackgroundVideoExport(true); // Export images to storage.
                            if (error != null)
                            {
                                handleVideoExportLaunchError(error);
                            }

                            break;
                        // No drops the captured frames: recording stops, the RAM buffer is
                        // cleared, and the RAM fullness shown in the status bar is refreshed to
                        // the now empty buffer.
                        case DialogResult.No:
                            stopVideoRecord();
                            _videoRecorder.getRamRecorder().clear();
                            syncCameraRunStateToExternalStartStopState();
                            syncStatusBarProgressToRAMState();
                            break;
                        // Any other answer, such as Cancel or closing the dialog, stops recording
                        // and runs the RAM source button handler again.
                        default:

                            stopVideoRecord();

                            toolStripButtonSrcRam_Click(this, null);

                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Updates the status bar for each progress report from the exporter and does nothing once
        /// the export has been aborted. Example: 25 of 200 frames saved gives 12.5 percent, which
        /// is shown as 12.
        /// </summary>
        private void videoExporterProgressUpdateImpl(int frameIdx, int numOfFramesSaved, int totalNumberOfFrames, string imageName)
        {

            if (!_videoExporter.isAborted())
            {
                double progressPerc = 0.0;

                // If totalNumberOfFrames is zero the percentage stays at 0, so there is no
                // division by zero.
                if (totalNumberOfFrames != 0)
                {
                    progressPerc = ((double)numOfFramesSaved / (double)totalNumberOfFrames) * 100.0;
                }

                // The value is clamped to 0..100 because the progress bar position must stay in
                // that range, even if more frames are reported than the total.
                progressPerc = System.Math.Min(progressPerc, 100.0);
                progressPerc = System.Math.Max(progressPerc, 0.0);

                statusProgressBar_SetPosImpl((int)progressPerc);

                string statusText = _messages.getStatusBarSavingWithNumOfFrames(numOfFramesSaved, totalNumberOfFrames);

                // The text is also kept in _statusBarPanelVidRecText so that later status bar
                // refreshes show the same record text.
                _statusBarPanelVidRecText = statusText;
                statusLabelRecord.Text = statusText;

            }


        }

        /// <summary>
        /// Puts the RAM label back on the status bar and sets the progress bar to how full the RAM
        /// recorder buffer is, truncated to a whole percent.
        /// </summary>
        private void syncStatusBarProgressToRAMState()
        {
            statusLabelRAM.Text = _messages.getDestinationRAMText() + ":";
            double progressPerc = _videoRecorder.getRamRecorder().BufferFullnessPercents;
            statusProgressBar_SetPosImpl((int)progressPerc);
        }


        /// <summary>
        /// True only when a camera controller exists and reports a non-zero open status; a null
        /// controller counts as closed.
        /// </summary>
        private  bool isCameraOpen()
        {
            bool bRes = false;
            if (_camControll != null)
            {
                if (_camControll.IsCameraOpen() != 0)
                {
                    bRes = true;
                }
            }

            return bRes;
        }

        /// <summary>
        /// Runs when a background export ends. It records how many frames were saved, then decides
        /// whether RAM recording starts again or stops and clears the buffer. Nothing after the
        /// frame count runs when the export was aborted.
        /// </summary>
        private void videoExporterExportEndsImpl(int totalNumberFramesSaved)
        {
            lock (_videoRecorder)
            {
                // The saved frame count is stored only when the recorder's destination is RAM. The
                // lock keeps this in step with the other paths that reset the count.
                if (_videoRecorder.getDst() == VideoRecorder.Dst.Ram)
                {
                    _videoRecorder.setNumberOfFramesStoredByVideoExporterThread((uint)totalNumberFramesSaved);
                }
            }

            if (!_videoExporter.isAborted())
            {
                syncStatusBarProgressToRAMState();

                VideoRecSettings videoRecSettings = _appConfig.getVideoRecSettings();

                // By default a restart needs both the auto-start-after-save setting and RAM
                // capture.
                Boolean bRunRamRecord = (videoRecSettings.isRamBufferAutoStartRecAfterSave() && videoRecSettings.captureToRAM());

                if (!bRunRamRecord && videoRecSettings.captureToRAM())
                {
                    bRunRamRecord = _videoExporter.isUserRequestRecordAutoStart();  // is true when user marks, via UI checkbox, that with "stop + save" he wants to
                                                                                    // also restart the video record without having to click toolStripButtonSrcRam again.
                }

              

                // When the external COM port is enabled, the state of its record signal replaces
                // every choice made above.
                if (this.isExternalComPortEnabled())
                {
                    bRunRamRecord = isRecordEnabledByExternalComSignalState();
                }

                // Read before any of the work below, so the stop branch can tell whether the
                // watchdog was already reconnecting when the export ended.
                Boolean bWasReConnectorReconnecting = (this._camReconnectorState == CameraReConnectorState.ReConnecting);

                bool bTempStoppedCamera = _tempMonitor.shouldStopCamera();

                // A restart needs all of these: no temperature stop, a restart wanted, and an open
                // camera. If a restart is wanted but the camera is closed and not
                // temperature-stopped, neither branch runs and the buffer is left as it is.
                if (!bTempStoppedCamera && bRunRamRecord && isCameraOpen())
                {
                    if (videoRecSettings.captureToRAM())
                    {
                        // With an external record line, this can already start or stop recording
                        // to match the CTS pin before the restart logic below runs.
                        syncRecordButtonStateToExternalRecordSignalState();

                        if (!_videoExporter.isAborted())
                        {
                            bool bRecWasOn;
                            lock (_videoRecorder)
                            {
                                bRecWasOn = _videoRecorder.isRecording();
                                if (bRecWasOn)
                                {
                                    // Recording is still on, so the buffer is cleared and RAM
                                    // recording restarts in place. In pre/post mode the
                                    // saved-frame count is reset as well, ready for the next
                                    // trigger.
                                    _videoRecorder.clearAndReStartRamRecord();
                                    if (videoRecSettings.captureToRAM() && videoRecSettings.getRamRecordingMode() == RamRecordingMode.PreAndPostTriggerBufferRecord)
                                    {
                                        _videoRecorder.setNumberOfFramesStoredByVideoExporterThread(0);
                                    }
                                }
                            }

                            syncCameraRunStateToExternalStartStopState();
                            syncStatusBarProgressToRAMState();
                            AbstractCameraControll.logMsg("RAM: >>> RE-STARTED RAM recording...");

                            // Pre/post mode starts recording again here only if recording was off;
                            // if it was on, clearAndReStartRamRecord above has already restarted
                            // it.
                            bool bAutoStartPrePost = (!bRecWasOn && videoRecSettings.captureToRAM() && videoRecSettings.getRamRecordingMode() == RamRecordingMode.PreAndPostTriggerBufferRecord);
                            // && binds tighter than ||, so this is true for RAM capture in
                            // ring-buffer or single-pass mode, or for the pre/post auto-start
                            // case. The frame count is reset and startVideoRecord is called in
                            // each of these cases.
                            if (videoRecSettings.captureToRAM() && videoRecSettings.getRamRecordingMode() == RamRecordingMode.ContinuosRingBuffer ||
                                (videoRecSettings.captureToRAM() && videoRecSettings.getRamRecordingMode() == RamRecordingMode.SinglePassRecord || bAutoStartPrePost))
                            {
                                lock (_videoRecorder)
                                {
                                    _videoRecorder.setNumberOfFramesStoredByVideoExporterThread(0);
                                }
                                startVideoRecord();
                            }
                        }

                    }
                }
                else if (!bRunRamRecord || bTempStoppedCamera)
                {
                    // While the watchdog is reconnecting, the buffer is left alone unless the stop
                    // comes from the temperature guard.
                    if (!bWasReConnectorReconnecting || bTempStoppedCamera)
                    {

                        this.stopVideoRecord();

                        lock (_videoRecorder)
                        {
                            _videoRecorder.getRamRecorder().clear();
                        }

                        syncStatusBarProgressToRAMState();
                    }
                }
            }

 
                         
        }


        /// <summary>
        /// Starts or stops the camera so it matches the external COM start/stop line, and updates
        /// the start/stop button to match. Nothing happens if no external start/stop signal is
        /// active or no camera controller exists.
        /// </summary>
        private void syncCameraRunStateToExternalStartStopState()
        {
            if (_camControll != null)
            {
                Boolean bCamRunState = _camControll.IsCameraStart();             
                bool bExtStartStopState;
                if (this.isExternalComStartStopSignalActive())
                {
                    // The state returned here is the line state the camera is matched against; it
                    // is only read when the external signal is active.
                    bExtStartStopState = syncExternalComStartStopStateToComPortState();
                    if (bCamRunState)
                    {
                        if (!bExtStartStopState)
                        {
                            _camControll.StopCamera();
                            setStartStopButtonState(StartStopButtonState.CameraPaused);
                        }
                    }
                    else
                    {
                        if (bExtStartStopState)
                        {
                            _camControll.StartCamera(this._capErrorCallback);                          
                            setStartStopButtonState(StartStopButtonState.CameraStreaming);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Starts or stops recording so it matches the CTS pin, which acts as an external record
        /// button. This needs an open camera and the external record signal option enabled.
        /// </summary>
        private void syncRecordButtonStateToExternalRecordSignalState()
        {

            if (_camControll != null && _camControll.IsCameraOpen() != 0 && this.isExternalComRecordButtonSignalEnabled())
            {

                bool bExtRecSignal = _serialPortListener.isCtsPinInActiveState();
                // Reading and changing the recording state happen under the recorder lock, so an
                // exporter or signal thread cannot switch recording between the check and the
                // change.
                lock(_videoRecorder)
                {
                    bool bRec = _videoRecorder.isRecording();

                    if (bExtRecSignal)
                    {
                        if (!bRec)
                        {
                            // Every new recording started by the pin begins with the exporter's
                            // saved-frame count at zero.
                            _videoRecorder.setNumberOfFramesStoredByVideoExporterThread(0);
                            startVideoRecord();
                        }
                    }
                    else
                    {
                        if (bRec)
                        {
                            stopVideoRecord();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows an export error while the watchdog is paused, then stops recording and refreshes
        /// the RAM status. Errors reported after an abort are ignored.
        /// </summary>
        private void videoExporterErrorImpl(string title, string reason)
        {
            if (!_videoExporter.isAborted())
            {
                this.pauseCameraReConnectWatchDog();
                DialogResult dlgRes = _messages.showVideoExportingError(getTopMostWindow(), reason);
                this.unpauseCameraReConnectWatchDog();
                stopVideoRecord();
                syncStatusBarProgressToRAMState();
                // Retry starts RAM buffer recording again only if the camera is still streaming; a
                // local copy of the controller is used so the field is read once.
                if (dlgRes == DialogResult.Retry)
                {
                    // Restart auto load in case of trigger further events still take place
                    AbstractCameraControll cameraControllLoc = this._camControll;
                    if (cameraControllLoc != null && cameraControllLoc.IsCameraStart())
                    {
                        autoStartRamBufferRecord();
                    }
                }
            }
        }


        /// <summary>
        /// Returns true when no export is running, or when the user agreed to abort the running
        /// one; in that case the export is aborted and the RAM status refreshed. Returns false only
        /// if the user chose to keep the export, and callers then leave their action undone.
        /// </summary>
        private bool askUserAbortConfirmationIfVideoExportInProgressThenAbort()
        {
            if (_videoExporter.isExportInProgress())
            {
                this.pauseCameraReConnectWatchDog();
                DialogResult diaRes = _messages.showAbortVideoExportQuestion(getTopMostWindow());
                this.unpauseCameraReConnectWatchDog();
                if (diaRes == DialogResult.Yes)
                {
                    _videoExporter.abortExport();
                    syncStatusBarProgressToRAMState();
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sends a trigger to the RAM recorder's buffer. It does nothing when the camera is set to
        /// start paused, when exporter events are off, or when recording is not going to RAM.
        /// </summary>
        private void toolStripButtonTrigger_Click(object sender, EventArgs e)
        {
            if (!isStartCameraToPausedMode() && this._ramAndvideoExporterEventsEnabled)
            {
                lock (_videoRecorder)
                {
                    if (_videoRecorder.isRecording() && _videoRecorder.isRecordingToRam())
                    {
                        // The on-screen alert is shown only if the recorder reports that the
                        // trigger was accepted.
                        bool bSignalDeliveryStatus = _videoRecorder.getRamRecorder().changeRecordingBufferTriggerSignal();
                        if (bSignalDeliveryStatus)
                        {
                            _imagePanel.triggerAlert(localize("ImagePanelInfoTriggerReceived"));
                        }
                    }
                }
            }
        }



        /// <summary>
        /// The serial listener calls these three callbacks. Each one queues the matching delegate
        /// onto the form's thread with BeginInvoke and returns at once. Calls that arrive before
        /// _initDone is set are dropped. U1 marshals the bool as a single byte for native callers.
        /// </summary>
        public virtual void serialPortRingIndicatorEventTriggered([MarshalAs(UnmanagedType.U1)] bool bEventTriggered)
        {
            if (_initDone)
            {
                // BeginInvoke passes arguments as an object array, so the flag is boxed into a
                // one-element array.
                object[] args = { bEventTriggered };
                this.BeginInvoke(_serialPortRingIndDelegate, args);
            }
        }


        public virtual void serialPortDsrEventTriggered([MarshalAs(UnmanagedType.U1)] bool bEventTriggered)
        {
            if (_initDone)
            {
                object[] args = { bEventTriggered };
                this.BeginInvoke(_serialPortDsrPinDelegate, args);
            }
        }


        public virtual void serialPortCtsEventTriggered([MarshalAs(UnmanagedType.U1)] bool bEventTriggered)
        {
            if (_initDone)
            {
                object[] args = { bEventTriggered };
                this.BeginInvoke(_serialPortCtsPinDelegate, args);
            }
        }



        /// <summary>
        /// The ring indicator line acts as a hardware trigger button. It fires only on the active
        /// edge (true), and only while the on-screen trigger button is enabled and recording tools
        /// are allowed.
        /// </summary>
        private void serialPortRingIndicatorTriggerEventImpl([MarshalAs(UnmanagedType.U1)] bool bEventTriggered)
        {
            if (_ramAndvideoExporterEventsEnabled && bEventTriggered && toolStripButtonTrigger.Enabled && _bRecToolsAllowed)
            {
                // Passing the serial listener as the sender runs the same code path as a click on
                // the trigger button.
                toolStripButtonTrigger_Click(this._serialPortListener, null);
            }
        }



        /// <summary>
        /// The DSR line controls whether the camera runs: true starts it and false stops it,
        /// through the external start/stop handler.
        /// </summary>
        private void serialPortDsrPinTriggerEventImpl([MarshalAs(UnmanagedType.U1)] bool bEventTriggered)
        {
            AbstractCameraControll.logMsg("--> COM camera " + ((bEventTriggered) ? "START!" : "STOP!"));
            doCameraStartStopByExternalSignal(bEventTriggered);
        }


        /// <summary>
        /// The CTS line controls recording: true turns recording on and false turns it off.
        /// </summary>
        private void serialPortCtsPinTriggerEventImpl([MarshalAs(UnmanagedType.U1)] bool bEventTriggered)
        {
            AbstractCameraControll.logMsg("--> COM rec " + ((bEventTriggered) ? "REC ON!" : "REC OFF!"));
            doRecordOnOffByExternalSignal(bEventTriggered);
        }




        /// <summary>
        /// While this flag is set, timerCameraReConnect_Tick returns at once. Callers pair this
        /// with unpause around modal dialogs.
        /// </summary>
        void pauseCameraReConnectWatchDog()
        {
            _bCamReConnectPaused = true;
            AbstractCameraControll.logMsg("CAM WD: > Paused!");
        }


        void unpauseCameraReConnectWatchDog()
        {
            _bCamReConnectPaused = false;
            AbstractCameraControll.logMsg("CAM WD: < Paused released!");
        }

        /// <summary>
        /// Clears the temperature label, then runs the poll timer only if the camera has a
        /// temperature sensor and either the temperature display or the temperature guard is on. In
        /// all other cases the timer is stopped.
        /// </summary>
        void startCameraTempPollTimer(AbstractCameraControll camera)
        {
            this.statusLabelCamTemp.Text = "";
            this.statusStrip.Refresh();
            if (camera != null && (this._bShowCameraTemp || _tempMonitor.isGuardEnabled()) && camera.isHavingTemperatureSensor())
            {
                // A paused watchdog is released here, so starting temperature polling also resumes
                // reconnect monitoring.
                if (this._bCamReConnectPaused)
                {
                    this.unpauseCameraReConnectWatchDog();
                }
                this.timerCamTempUpdate.Start();
            }
            else
            {
                this.timerCamTempUpdate.Stop();
            }
        }

        void stopCameraTempPollTimer()
        {
            this.timerCamTempUpdate.Stop();
        }

        /// <summary>
        /// Shows the temperature as a whole number in the configured number culture, followed by
        /// the Celsius suffix; for example 41.6 is shown as "42". An unknown temperature leaves the
        /// label unchanged.
        /// </summary>
        void updateStatusBarCameraTempLabel(double temp, [MarshalAs(UnmanagedType.U1)] bool bLimitExceeded)
        {
            if (temp != AbstractCameraControll.CAMERA_TEMP_UNKNOWN)
            {
                AppConfig config = this._appConfig;
                if (config != null)
                {
                    System.Globalization.CultureInfo numberCulture = config.getDefaultNumberLocale();
                    statusLabelCamTemp.Text = (temp).ToString("0", numberCulture) + CameraTemperatureMonitor.kTextCelsius;
                    statusLabelCamTemp.Invalidate();
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no warning. Otherwise it writes a log line and saves the log
        /// if a log is given, then shows the localized warning with the current temperature.
        /// </summary>
        void showAndLogCameraTemperatureWarning(TemperatureWarning warning, CameraTemperatureMonitor monitor, string cameraName, DiagnosticLog log)
        {
            if (warning != null)
            {
                double tempInCels = monitor.getCurrentTemperatureCelsius();
                if (log != null)
                {
                    string logWarning = monitor.getFormattedLogWarningByTemperature(cameraName, tempInCels);
                    // If the monitor gives no formatted line for this temperature, the warning's
                    // English text is logged instead.
                    if (string.IsNullOrEmpty(logWarning))
                    {
                        logWarning = warning.getEnglishWarning();
                    }
                    log.appendNewEvent(new LogFileItem().setLineValue(logWarning));
                    log.saveLog();
                }
                
                string formattedTemp = _tempMonitor.getFormattedCurrentTemperatureString();
                _messages.showCameraTemperatureWarning(getTopMostWindow(), formattedTemp, warning.getLocalizedWarning());
            }

        }


        /// <summary>
        /// Starts reconnect monitoring only if the camera supports reconnection and both config
        /// switches are on: the tool permission and the UI checkbox. With a null camera or the
        /// switches off, the watchdog is stopped instead.
        /// </summary>
        void startCameraReConnectWatchDog(AbstractCameraControll camera)
        {
            if (camera != null)
            {
                if (camera.isCameraSupportsReConnection())
                {
                    if (_appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_CAM_RECONNECT, false) && _appConfig.isEnabled(AppConfig.CAM_RECONNECT_UI_CHECKBOX_VALUE, false))
                    {
                        // The watchdog starts unpaused in Monitoring, with quick reconnect
                        // cleared.
                        this._bCamReConnectPaused = false;
                        this._camReconnectorState = CameraReConnectorState.Monitoring;
                        _bUsingCameraQuickReConnect = false;
                        int camReconnectInterval = this._appConfig.getCameraReConnectPollingIntervalSeconds();
                        // The configured polling interval is in seconds and the timer takes
                        // milliseconds, so 5 seconds becomes 5000.
                        timerCameraReConnect.Interval = camReconnectInterval * 1000; // in ms
                        timerCameraReConnect.Start();
                        AbstractCameraControll.logMsg("CAM WD: Started >>> polling = " + camReconnectInterval+" sec");
                    }
                    else
                    {
                        stopCameraReConnectWatchDog();
                    }
                }
                else
                {
                    // A camera without reconnect support only clears the pause flag; the timer
                    // state is not changed.
                    _bCamReConnectPaused = false;
                }
            }
            else
            {
                stopCameraReConnectWatchDog();
            }
        }

        /// <summary>
        /// Stops the timer and returns the state machine to Idle. The pause flag is set while this
        /// runs and cleared at the end, so a later start begins unpaused.
        /// </summary>
        void stopCameraReConnectWatchDog()
        {
            _bCamReConnectPaused = true;
            _bUsingCameraQuickReConnect = false;
            if (timerCameraReConnect.Enabled)
            {              
                timerCameraReConnect.Stop();
                
                CameraReConnectorState oldReconnectorState = this._camReconnectorState;
                this._camReconnectorState = CameraReConnectorState.Idle;
                AbstractCameraControll.logMsg("CAM WD: Stopped/Idle <<<");
                // If the stop happened in the middle of a reconnect, the image panel still shows
                // the connection-lost text, so it is changed to the no-camera text and redrawn.
                if (oldReconnectorState == CameraReConnectorState.ReConnecting)
                {
                    _imagePanel.setNoImageText(localize("ImagePanelNoCameraOpened"));
                    _imagePanel.Invalidate();
                    _imagePanel.updateDisplay();
                }
            }
            else if (this._camReconnectorState != CameraReConnectorState.Idle)
            {
                this._camReconnectorState = CameraReConnectorState.Idle;
            }
            _bCamReConnectPaused = false;
        }

        // Camera watch dog: a camera that stops answering is closed, then opened again on each tick until it answers
        void timerCameraReConnect_Tick(object sender, EventArgs e)
        {
            // Interlocked.Exchange returns the old value. If it was already 1, an earlier tick is
            // still running and this tick is skipped, so reconnect attempts never overlap.
            if (_bCamReConnectPaused || Interlocked.Exchange(ref _timerCamWatchDogLock, 1) != 0)
            {
                return;
            }
            try
            {
                AbstractCameraControll cam = _camControll;
                if (cam == null)
                {
                    stopCameraReConnectWatchDog();
                }
                else if (_camReconnectorState == CameraReConnectorState.Monitoring)
                {
                    // In Monitoring, a camera that no longer reports itself alive switches the
                    // state to ReConnecting. The start/stop state and start time are saved first,
                    // then the camera is fully closed.
                    if (!cam.isCameraAlive())
                    {
                        AbstractCameraControll.logMsg("CAM WD: Camera lost >>> re-connecting");
                        _startStopButtonStateWhenCamLost = _startStopButtonState;
                        _camReconnectorState = CameraReConnectorState.ReConnecting;
                        _camReConnectDotCounter = 0;
                        _camQuickReConnectStartedAt = DateTime.Now;
                        cameraReConnectDoFullCameraCloseAndUpdateUI();
                    }
                }
                else if (_camReconnectorState == CameraReConnectorState.ReConnecting)
                {
                    // The dot count cycles 0 to 3: on ticks 1, 2, 3 and 4 the counter gives one,
                    // two, three and then no dots, so the text animates once per polling interval.
                    _imagePanel.setNoImageText(localize("StatusBarConnectionLost") + new string('.', (int)(++_camReConnectDotCounter % 4)));
                    _imagePanel.Invalidate();
                    // Each tick tries to open and start the same camera index again, scanning
                    // before opening and ignoring binning limits. A failed attempt leaves the
                    // state ReConnecting for the next tick.
                    int status = openAndStartCamera(cam.getCameraIndex(), AbstractCameraControll.CameraScanHint.ScanBeforeOpen,
                                                    AbstractCameraControll.BinningLimitsPolicy.IgnoreLimits);
                    // Any status at or above CAM_CONNECT_STATUS_OK counts as connected. The
                    // button, source button and image panel are then restored, and the time taken
                    // since the loss is logged.
                    if (status >= CAM_CONNECT_STATUS_OK)
                    {
                        AbstractCameraControll.logMsg("CAM WD: Re-connected after " + (DateTime.Now - _camQuickReConnectStartedAt).TotalSeconds + " sec");
                        this.toolStripButtonStartStop.Enabled = _bStartStopButtonAllowed;
                        setStartStopButtonState(getStartStopStateByCamOpenStatus(status));
                        setSrcCamButtonState(true);
                        setInitialImagePanelWaitingText(cam, _imagePanel);
                        _imagePanel.setRun(true);
                    }
                }
            }
            finally
            {
                // The lock flag is cleared in finally, so an exception in a reconnect attempt does
                // not block every later tick.
                Interlocked.Exchange(ref _timerCamWatchDogLock, 0);
            }
        }

        // Camera temperature: shown on the status bar, warnings shown and logged, the camera stopped at the stop limit
        unsafe void timerCamTempUpdate_Tick(object sender, EventArgs e)
        {
            // Same skip-if-busy gate as the reconnect timer, using its own lock field.
            if (Interlocked.Exchange(ref _timerCamTempUpdateLock, 1) != 0)
            {
                return;
            }
            try
            {
                AbstractCameraControll cam = _camControll;
                bool bLimitExceeded = false;
                // The callee writes the limit-exceeded flag through the pointer to the local
                // variable, which is why this method is unsafe.
                double temp = readCurrentCameraTemperature(cam, &bLimitExceeded);
                // An unknown reading ends the tick early, so no maximum, label or warning is
                // updated from it.
                if (temp == AbstractCameraControll.CAMERA_TEMP_UNKNOWN)
                {
                    return;
                }
                // Each reading feeds the maximum-temperature record of the open camera's uptime
                // entry in the diagnostics log.
                _diagnosticsLog.getCameraUpTimeEntry(cam.getOpenCameraFullName()).updateMaxMeasuredTemperature(temp);
                if (_bShowCameraTemp)
                {
                    updateStatusBarCameraTempLabel(temp, bLimitExceeded);
                }
                TemperatureWarning warning = _tempMonitor.updateTemperature(temp, bLimitExceeded);
                if (warning != null)
                {
                    // The timer is stopped while the modal warning is open so no further tick
                    // fires behind it, and is started again afterwards.
                    timerCamTempUpdate.Stop();
                    showAndLogCameraTemperatureWarning(warning, _tempMonitor, cam.getOpenCameraFullName(), _diagnosticsLog);
                    timerCamTempUpdate.Start();
                }
                // When the monitor asks for a stop and the camera is running, recording and
                // analysis are stopped before the camera, and the button is shown as paused.
                if (_tempMonitor.shouldStopCamera() && cam.IsCameraStart())
                {
                    stopRecAndAnalysis();
                    cam.StopCamera();
                    setStartStopButtonState(StartStopButtonState.CameraPaused);
                }
            }
            finally
            {
                Interlocked.Exchange(ref _timerCamTempUpdateLock, 0);
            }
        }

        /// <summary>
        /// Closes a camera that stopped answering and puts the UI into a connection-lost state. The
        /// gain, sync delay and FPS controls are synced with null, and the start/stop button keeps
        /// the state it had when the camera was lost but is disabled.
        /// </summary>
        void cameraReConnectDoFullCameraCloseAndUpdateUI()
        {
                _camControll.StopCamera();
                _camControll.CloseCamera();

                this.setSrcCamButtonState(false);
                syncGainControlsStateToCamera(null);
                syncSyncDelayControlsToCamera(null);
                syncFpsTuneControlsToCamera(null);
                if (_bStartStopButtonAllowed)
                {
                    this.setStartStopButtonState(_startStopButtonStateWhenCamLost);
                    this.toolStripButtonStartStop.Enabled = false;
                }
                if (_bShowCameraTemp)
                {
                    this.statusLabelCamTemp.Text = "";
                }

                string sNoCamOpenedTxt = localize("StatusBarConnectionLost");
                // The panel is set running so pending images can drain, then cleared and stopped.
                // The order matters: the buffer is cleared only after WaitForPendingImages, when
                // the panel no longer reads it.
                _imagePanel.setRun(true);
                _imagePanel.WaitForPendingImages();
                _imagePanel.DispBufClear();
                _imagePanel.setRun(false);
                _imagePanel.setNoImageText(sNoCamOpenedTxt);
                _imagePanel.Invalidate();
                _imagePanel.updateDisplay();
                // The connection-lost text is also stored as the record status text, so the status
                // bar refresh shows it.
                _statusBarPanelVidRecText = sNoCamOpenedTxt;
                updateStatusBar(true);
                syncRecordButtonGraphicsToRecordingState();
        }


        /// <summary>
        /// Opens the calibration dialog, behind a password check when the settings require one. The
        /// input must match the current or the master password. An empty input, no configured
        /// passwords or a cancelled dialog all end without opening calibration.
        /// </summary>
        private void menuItemSettingsCalibration_Click(object sender, EventArgs e)
        {
            
            if (_calibrationSettings.getPasswordRequired())
            {
                Form pwdDialog = CameraSettingsForm.CreatePwdDialog(this.Icon, getMessageBundle());
                if (pwdDialog.ShowDialog(getTopMostWindow()) != DialogResult.OK)
                {
                    return;
                }

                if (_calibrationSettings.isEmptyPasswords())
                {
                    _messages.showCalibrationPasswordError(getTopMostWindow());
                    return;
                }

                string pwdMaster = _calibrationSettings.getMasterPassword();
                string pwdUser = _calibrationSettings.getCurrentPassword();

                // The password dialog's first control is read as the text box holding the input.
                string pwdInput = ((TextBox)(pwdDialog.Controls[0])).Text;

                if (pwdInput != null && pwdInput.Length > 0)
                {
                    if (
                        (pwdUser != null && pwdInput.Equals(pwdUser))
                        ||
                        (pwdMaster != null && pwdInput.Equals(pwdMaster))
                      )
                    {
                        // all is right, entered a usable password
                    }
                    else
                    {
                        _messages.showCalibrationPasswordError(getTopMostWindow());
                        return;
                    }
                }
                else
                {
                    _messages.showCalibrationPasswordError(getTopMostWindow());
                    return;
                }
            }




            string otherUniqueCameraName;
            // The calibration is tied to the open camera's unique name, or to the last camera id
            // stored in the config when no camera is open.
            if (_camControll != null && _camControll.IsCameraOpen() != 0)
            {
                otherUniqueCameraName = _camControll.getCameraUniqueName();
            }
            else
            {
                otherUniqueCameraName = _appConfig.GetLastCameraUniqueId();
            }

            GridSpacing gridSpacings = _imagePanel.getGuidelineSpacings();
            CalibrationDialog calibrationDialog = new CalibrationDialog(_messages.getMessageBundle(), gridSpacings, otherUniqueCameraName, this._calibrationSettings);

            // While web camera capture runs, the dialog is centered on the screen rather than
            // using its default position.
            if (isWebCameraCaptureRunning())
            {
                calibrationDialog.StartPosition = FormStartPosition.CenterScreen;
            }



            if (calibrationDialog.ShowDialog(getTopMostWindow()) == DialogResult.OK)
            {
                // OK applies the calibrated grid to the image panel and confirms. The dialog is
                // disposed whatever the result.
                GridSettings newGs = calibrationDialog.getCalibratedGridSettings();
                // calibration points entered and to update to a new grid
                _imagePanel.setAndUpdateGridSettings(newGs);
                _messages.showCalibrationCompleteInfo(getTopMostWindow());
            }
    
            if (calibrationDialog != null)
            {

                calibrationDialog.Dispose();
        
            }
        }



        /// <summary>
        /// Toggles the camera between paused and streaming. It needs start/stop permission and, if
        /// an export is running, the user's consent to abort it.
        /// </summary>
        private void toolStripButtonStartStop_Click(object sender, EventArgs e)
        {
            this._imagePanel.setRenderControllableGrid( true);
            if (_bStartStopButtonAllowed)
            {
                if (askUserAbortConfirmationIfVideoExportInProgressThenAbort())
                {
                    AbstractCameraControll cameraControllLoc = this._camControll;
                    // With no camera controller, the button is shown as paused and disabled, and
                    // the trigger button is only re-evaluated.
                    if (cameraControllLoc == null)
                    {
                        this.setStartStopButtonState(StartStopButtonState.CameraPaused);
                        this.toolStripButtonStartStop.Enabled = false;

                        if (this.toolStripButtonTrigger.Visible)
                        {
                            this.toolStripButtonTrigger.Enabled = this.isCanEnableRamRecordTriggerButton();
                        }

                        return;
                    }

                    cameraControllLoc.logToLogWin("   ");

                    if (_startStopButtonState == StartStopButtonState.CameraPaused)
                    {
                        lock (_videoRecorder)
                        {
                            // The exporter's saved-frame count is reset before every start.
                            _videoRecorder.setNumberOfFramesStoredByVideoExporterThread(0);
                        }


                        if (this._camControll.IsCameraOpen() != 0)
                        {

                            flushImagePanelAndEnableVideo();

                            Boolean bCamStarted = _camControll.StartCamera(this._capErrorCallback);

                            if (bCamStarted)
                            {
                                this.setStartStopButtonState(StartStopButtonState.CameraStreaming);
                                if (this.toolStripButtonTrigger.Visible)
                                {
                                    this.toolStripButtonTrigger.Enabled = this.isCanEnableRamRecordTriggerButton();
                                }
                            }
                            else
                            {
                                // If the start fails, the button is disabled, an error is shown
                                // and the camera is closed through the close menu handler.
                                toolStripButtonStartStop.Enabled = false;
                                this._messages.showCameraStartButtonStartFailError(getTopMostWindow());
                                this.menuItemCloseCamera_Click(this, null);
                            }
                        }
                        else
                        {
                            this._messages.showCameraNotOpenOrNetDownError(getTopMostWindow());
                        }

                    }
                    else
                    {
                        // Stopping works from either button state: the camera is stopped only if
                        // it is open and running, and the button is set to paused in every case.
                        if (this._camControll.IsCameraOpen() != 0 && _camControll.IsCameraStart())
                        {
                            this._camControll.StopCamera();
                        }

                        this.setStartStopButtonState(StartStopButtonState.CameraPaused);                       
                        _imagePanel.WaitForPendingImages(); // wait until _imagePanel finished accessing the buffer
                        // Recording is stopped only after the image panel has released the buffer.
                        this.stopVideoRecordThreadSafe();
                        if (this.toolStripButtonTrigger.Visible)
                        {
                            this.toolStripButtonTrigger.Enabled = this.isCanEnableRamRecordTriggerButton();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the start/stop button as paused and disabled, but only when start/stop is allowed.
        /// </summary>
        void resetStartStopButtonStateToDefault()
        {
            if (_bStartStopButtonAllowed)
            {
                this.setStartStopButtonState(StartStopButtonState.CameraPaused);
                this.toolStripButtonStartStop.Enabled = false;
            }
        }



        /// <summary>
        /// Lets pending images finish, then clears the display buffer and redraws, so an old frame
        /// is not shown when streaming starts.
        /// </summary>
        void flushImagePanelAndEnableVideo()
        {
            _imagePanel.setRun(true);
            _imagePanel.WaitForPendingImages(); // wait until _imagePanel finished accessing the buffer

            _imagePanel.DispBufClear();

            _imagePanel.Invalidate();
            _imagePanel.updateDisplay();

        }


        /// <summary>
        /// Returns false only when there is no recorder. It returns true even when recording was
        /// already off, stopping it under the lock if it was on.
        /// </summary>
        Boolean stopVideoRecordThreadSafe()
        {
            if (_videoRecorder != null)
            {
                lock (_videoRecorder)
                {
                    if (_videoRecorder.isRecording())
                    {
                        stopVideoRecord();
                    }
                }

                return true;
            }

            return false;
        }


        /// <summary>
        /// Handles the DSR start/stop signal. The command count and last command are stored before
        /// the re-entry guard, so signals that arrive while a previous one is being handled are
        /// still recorded there.
        /// </summary>
        void doCameraStartStopByExternalSignal([MarshalAs(UnmanagedType.U1)] bool bStartCamera)
        {
            if (_bStartStopButtonAllowed)
            {
                Interlocked.Increment(ref this._numberOfExternalStartStopCommands);
                this._lastExternalStartStopCommand = bStartCamera;

                // CompareExchange sets the guard from 0 to 1 only if it was free; a call that
                // finds it taken does nothing more.
                if (Interlocked.CompareExchange(ref this._externalStartStopReEntryGuard, 1, 0) == 0)
                {
                    try
                    {
                        // The early return needs one of the blocking conditions (form disabled,
                        // monitoring not started, watchdog paused, UI updates not allowed, or
                        // reconnecting) and also no export in progress. While an export runs, the
                        // signal is processed even if a blocking condition holds.
                        if ((!this.Enabled || !_serialPortListener.isEventMonitoringStarted() 
                                          || this._bCamReConnectPaused || !this._externalStartStopEnabledState.isUiComponentUpdateAllowed()
                                          || this._camReconnectorState == CameraReConnectorState.ReConnecting)
                                          && !this._videoExporter.isExportInProgress()
                           )
                        {
                            return;
                        }
                        if (this._camControll != null && this._camControll.IsCameraOpen() != 0)
                        {
                            if (bStartCamera)
                            {
                                // A start signal acts only when the button shows paused. A camera
                                // that is already running just has its button moved to streaming.
                                if (_startStopButtonState == StartStopButtonState.CameraPaused)
                                {
                                    bool bOk = true;

                                    if (!_camControll.IsCameraStart())
                                    {
                                        flushImagePanelAndEnableVideo();

                                        bOk = _camControll.StartCamera(this._capErrorCallback);                                       
                                    }

                                    if (bOk)
                                    {
                                        // update state
                                        this.setStartStopButtonState(StartStopButtonState.CameraStreaming);
                                    }
                                    else
                                    {
                                        // cam not start... show error
                                        this.menuItemCloseCamera_Click(this, null);
                                        this._messages.showCameraStartButtonStartFailError(getTopMostWindow());
                                    }
                                 }
                            }
                            else
                            {
                                // A stop signal acts only when the button shows streaming. After
                                // the stop, a camera that no longer reports itself alive is closed
                                // and an error is shown.
                                if (this._startStopButtonState == StartStopButtonState.CameraStreaming)
                                {
                                    if (_camControll.IsCameraStart())
                                    {
                                        this._camControll.StopCamera();
                                    }

                                    this.setStartStopButtonState(StartStopButtonState.CameraPaused);                                       
                                    _imagePanel.WaitForPendingImages(); // wait until _imagePanel finished accessing the buffer

                                    if (!_camControll.isCameraAlive())
                                    {
                                        // Camera must have had crashed, close it
                                        this.menuItemCloseCamera_Click(this, null);
                                        this._messages.showCameraStartButtonStartFailError(getTopMostWindow());
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no open camera, the signal only sets the button to paused.
                            this.setStartStopButtonState(StartStopButtonState.CameraPaused);
                        }

                    }
                    finally
                    {
                        Interlocked.Exchange(ref this._externalStartStopReEntryGuard, 0);
                    }

                }
            }
        }

        /// <summary>
        /// Handles the CTS record signal. Unlike start/stop, it always returns early on any
        /// blocking condition, and exceptions are shown as recorder errors instead of escaping to
        /// the caller.
        /// </summary>
        void doRecordOnOffByExternalSignal([MarshalAs(UnmanagedType.U1)] bool bRecordOn)
        {
            if (Interlocked.CompareExchange(ref this._externalRecOnOffReEntryGuard, 1, 0) == 0)
            {
                try
                {

                    if (!this.Enabled || !_serialPortListener.isEventMonitoringStarted() 
                                      || this._bCamReConnectPaused || !this._externalStartStopEnabledState.isUiComponentUpdateAllowed()
                                      || this._camReconnectorState == CameraReConnectorState.ReConnecting
                       )
                    {
                        return;
                    }

                    if (this._camControll != null && this._camControll.IsCameraOpen() != 0)
                    {
                        VideoRecSettings videoRecSettings = _appConfig.getVideoRecSettings();
                        // During an export, a COM-controlled setup ignores the signal, while other
                        // setups abort the export so the requested record state can be applied.
                        if (this._videoExporter.isExportInProgress())
                        {
                            if (this.isExternalComPortEnabled())
                            {
                                return;
                            }
                            else
                            {
                                this._videoExporter.abortExport();
                            }
                        }

                        bool bCloseRam = false;
                        lock (_videoRecorder)
                        {
                            bool bRec = _videoRecorder.isRecording();
                            // Equal states mean nothing changes; a duplicate on or off signal is
                            // ignored.
                            if (bRecordOn == bRec)
                            {
                                // nothing to do... we are already at the requested state
                            }
                            else if (bRecordOn)
                            {
                                _videoRecorder.setNumberOfFramesStoredByVideoExporterThread(0);
                                startVideoRecord();
                            }
                            else
                            {
                                stopVideoRecord();
                                bCloseRam = true;
                            }
                        }

                        // After an external stop with COM control, RAM capture and auto-save
                        // enabled, the captured frames are exported at once. The launch result is
                        // not checked here.
                        if (bCloseRam && this.isExternalComPortEnabled() && videoRecSettings.captureToRAM() && videoRecSettings.useRamBufferAutoSaveImages())
                        {
                            this.launchBackgroundVideoExport(false); // Export images to storage.
                        }


                    }
                }
                catch (Exception ex)
                {
                    this._messages.showVideoRecorderError(getTopMostWindow(), ex);
                }
                finally
                {
                    Interlocked.Exchange(ref this._externalRecOnOffReEntryGuard, 0);

                }

            }
        }



        /// <summary>
        /// After each key press, looks for a character that is not allowed in a file or folder name
        /// and shows the error as a tooltip on the text box for 3 * 1000 ms, that is 3 seconds.
        /// </summary>
        private void toolStripTextBoxRecordTag_KeyUp(object sender, KeyEventArgs e)
        {
            char? illegalChar = FileAndFolderNameService.findAnyIllegalPathOrFileNameChar(this.toolStripTextBoxRecordTag.Text);
            if (illegalChar != null)
            {
                string errorText = _messages.getInvalidCharsInFileOrPathError(illegalChar);
                ToolTip toolTip1 = new ToolTip();
                // Set up the delays for the ToolTip.
                toolTip1.InitialDelay = 250;
                toolTip1.Show(errorText, this.toolStripTextBoxRecordTag.Control, 3*1000);
            }
        }

        /// <summary>
        /// Clears and redraws the image panel, but only once the panel exists and its window handle
        /// has been created.
        /// </summary>
        private void imagePanelBufferClearCommandImpl()
        {
            ImagePanel panel = _imagePanel;
            if (panel != null)
            {
                if (panel.IsHandleCreated)
                {                 
                    _imagePanel.DispBufClear();
                    _imagePanel.updateDisplay();                    
                }
            }
        }
    }




}
