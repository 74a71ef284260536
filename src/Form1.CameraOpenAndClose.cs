/*
 * Opens, configures and closes the camera for the main form, and also handles keyboard shortcuts,
 * settings import, help, registration checks and record button state. openCamera creates the
 * camera control for the chosen system and hooks up the image callbacks. It then hands over to
 * openAndStartCamera, which opens the device with the saved parameters, applies settings, and
 * either starts streaming or leaves the camera waiting in paused mode. The returned status decides
 * the start/stop button state. Closing undoes this: it stops the reconnect watchdog and
 * temperature timer, stops any recording, closes the device and clears _camControll, the shared
 * field that most methods here check first. Settings import first closes all capture through
 * prepareCaptureForSettingsImport, and closes the form when the import dialog asks for a restart.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.ComponentModel;
using System.Security;



using System.IO.Ports;


using Microsoft.Win32;
using System.Security.Cryptography;


namespace IXVAVIO 
{
	public partial class Form1 : Form, IMainFormUI, IChartMainWin, IRamRecorderEvents, IVideoExporterEvents, ISerialPortEvents, IGridLineContextMenuAdapter, IFullScreenActions, IHistogramWindowEvents, IAutoDeleteEvents, IWinMediaCaptureEvents
	{

		/// <summary>
		/// Does real work only when no camera is open; if _camControll is already set it returns
		/// true and leaves the open camera alone. It returns false when the system name is empty,
		/// cannot be set, or yields no control object, and on any failed open. After a failed open,
		/// the panel, the buttons and _camControll are reset so the next call starts from scratch.
		/// bReportErrors only decides whether failures are shown (and, in the catch path, logged);
		/// the menu handler passes false and shows its own note instead.
		/// </summary>
		bool openCamera(string system, int idx, string uniqId, bool bReportErrors)
		{

			// Grid rendering is switched on before anything else, so it stays on even when the
			// open fails.
			_imagePanel.setRenderControllableGrid(true);

			if (_camControll == null)
			{
				try
				{
					// The finally block restores the default cursor on every exit, including the
					// plain return false paths.
					Cursor.Current = Cursors.WaitCursor;

					// Short-circuit order matters: setSystem is tried only for a non-empty name,
					// and getCameraControll only after setSystem succeeds. Any false result falls
					// through to return false with nothing opened.
					if ((!string.IsNullOrEmpty(system)) && AbstractCameraControll.setSystem(system) && (null != AbstractCameraControll.getCameraControll(_fpsCamera, _diagnosticsLog)))
					{

						// Stopping the panel and clearing its display buffer keeps frames from a
						// previous source off screen while the new camera opens.
						_imagePanel.setRun(false);				
						_imagePanel.DispBufClear();

						AbstractCameraControll.setSystem(system);
						AbstractCameraControll cc = AbstractCameraControll.getCameraControll(_fpsCamera, _diagnosticsLog);

						// The field is assigned before the open attempt because openAndStartCamera
						// reads _camControll rather than a parameter, and the catch block needs it
						// to close the device.
						_camControll = cc;
						cc.setCameraIndexAndUniqueId(idx, uniqId);

						initFrameDecimator();

						// Both the raw image callback and the bitmap callback are routed to this
						// form's handlers before the camera is started.
						_camControll.SetImageUpdate(imageUpdate);
						_camControll.SetImageUpdateGetBitmap(imageUpdateGetBitmap);

						// Now that _camControll is ready: if external start/stop signal is active,
						// sync serial port state to current UI state.
						if (isExternalComStartStopSignalActive())
						{
							syncExternalComStartStopStateToComPortState();
						}

						// IgnoreLimits means this path never runs the binning/capture-rate
						// advisory inside openAndStartCamera; only DoCheckLimits does.
						AbstractCameraControll.CameraScanHint hint = AbstractCameraControll.CameraScanHint.ScanBeforeOpen;
						int status = openAndStartCamera(idx, hint, AbstractCameraControll.BinningLimitsPolicy.IgnoreLimits);

                        // The button state is set from the status even when the open failed; only
                        // CAM_CONNECT_STATUS_OK maps to streaming. On failure the button is reset
                        // to its default just below.
                        setStartStopButtonState(getStartStopStateByCamOpenStatus(status));
						// Only a negative status counts as failure here. The camera is stopped and
						// closed in that order, the no-camera text is restored, and _camControll
						// is cleared so a later openCamera call tries a fresh open instead of
						// returning true early.
						if (status < 0)
						{
							if (bReportErrors)
							{
								_messages.showCameraOpenErrorByIndex(getTopMostWindow(), idx);
							}
							_camControll.StopCamera();
							_camControll.CloseCamera();

							/* 0.0.4 No Camera Selected Message */
							_imagePanel.setNoImageText(_noCameraSelectedText);
							_imagePanel.setRun(false);
							_imagePanel.invalidateAndUpdate();
							_camControll = null;
							setSrcCamButtonState(false);
							resetStartStopButtonStateToDefault();
							return false;
						}

						// Camera is now open and configured. Reconcile record-button UI with external signal state.
						syncRecordButtonStateToExternalRecordSignalState();

						/* 0.0.4 No Camera Selected Message */
						/* 0.1.13 debugging image timeout issue */
						setInitialImagePanelWaitingText(_camControll, _imagePanel);

						// Rendering is switched on only on the success path, after the waiting
						// text is in place; both success returns leave _camControll set.
						_imagePanel.setRun(true);
						setSrcCamButtonState(true);

						return true;
					}

					// Reached when the system check fails. Nothing was opened, so there is nothing
					// to undo.
					return false;
				}
				catch (System.Exception e)
				{
                    // A local copy is checked because the exception may come before _camControll
                    // was assigned. In that case only the error report below runs.
                    AbstractCameraControll cc = _camControll;
					if (null != cc)
					{
						cc.StopCamera();
						_camControll.CloseCamera();

						/* 0.0.4 No Camera Selected Message */
						_imagePanel.setNoImageText(_noCameraSelectedText);
						_imagePanel.setRun(false);
						_camControll = null;

                        // Passing null to the three sync methods puts the gain, sync delay and fps
                        // tune controls into the same state the close handler uses.
                        syncGainControlsStateToCamera(null);
                        syncSyncDelayControlsToCamera(null);
                        syncFpsTuneControlsToCamera(null);

						_imagePanel.Invalidate();
						_imagePanel.updateDisplay();
						setSrcCamButtonState(false);
						resetStartStopButtonStateToDefault();
					}
					// With bReportErrors false the exception is neither logged nor shown; the
					// caller only sees false.
					if (bReportErrors)
					{
						Log.log("Error opening camera " + Convert.ToString(idx), e);
						_messages.showCameraOpenErrorByIndex(getTopMostWindow(), idx);
					}
					return false;
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}

			// An already open camera counts as success.
			return true;
        }


        // Opens the camera of the camera control with the user's settings and starts it, unless it is to wait in
        // paused mode; gives one of the CAM_CONNECT_STATUS_* codes
        int openAndStartCamera(int idx, AbstractCameraControll.CameraScanHint scanHint, AbstractCameraControll.BinningLimitsPolicy limitsPolicy)
        {
            // The field is read once into a local so every later step works on the same instance.
            AbstractCameraControll cam = _camControll;
            if (cam == null)
            {
                return CAM_CONNECT_STATUS_UNKNOWN_SYSTEM;
            }
            // An over-temperature state reported by the monitor blocks the open before the device
            // is touched.
            if (_tempMonitor.shouldStopCamera())
            {
                return CAM_CONNECT_STATUS_OVERHEATED;
            }
            // The capture-rate and binning check state is reset before OpenCamera so results from
            // an earlier open do not carry over.
            cam.resetCaptureRateAndBinningLimitsChecksState();
            if (!cam.OpenCamera(getLastCameraOpenParams(scanHint)))
            {
                return CAM_CONNECT_STATUS_START_FAILS;
            }
            // This check runs after OpenCamera returned true, so the device stays opened here; the
            // caller decides what to do with the non-OK status.
            if (string.IsNullOrEmpty(cam.getCameraModel()))
            {
                return CAM_CONNECT_STATUS_MODEL_READ_FAILS;
            }
            // User settings are applied before the grid and draw-item cache is built from the
            // camera and before the optional limits check.
            applyCameraSettings(null);
            initGridAndDrawItemsCache(cam);
            if (limitsPolicy == AbstractCameraControll.BinningLimitsPolicy.DoCheckLimits)
            {
                BinningAdvisoryControl advisory = getDefaultBinningAdvisoryOptionsByCameraSettings();
                // Only an OK result from the advisory saves _cameraSettings; any other result
                // leaves the stored settings unchanged.
                if (cam.doApplyBinningCaptureRateLimits(cam, _cameraSettings, advisory) == DialogResult.OK)
                {
                    _appConfig.SaveCameraSettings(_cameraSettings, true, null);
                }
            }

            // SetCallback runs before the start decision, so it is set in both the streaming and
            // the waiting case.
            cam.SetCallback();
            int status = CAM_CONNECT_STATUS_OK;
            // In paused-start mode the camera is opened and configured, but StartCamera is not
            // called. The status becomes OK_WAITING_START, which getStartStopStateByCamOpenStatus
            // shows as paused.
            if (isStartCameraToPausedMode())
            {
                status = CAM_CONNECT_STATUS_OK_WAITING_START;
            }
            else if (!cam.StartCamera(_capErrorCallback))
            {
                // A failed StartCamera returns before the controls, the reconnect watchdog and the
                // temperature poll timer are set up.
                return CAM_CONNECT_STATUS_START_FAILS;
            }
            // Controls are synced, and the watchdog and temperature timer started, in both the
            // streaming and the waiting case.
            syncGainControlsStateToCamera(cam);
            syncSyncDelayControlsToCamera(cam);
            syncFpsTuneControlsToCamera(cam);
            startCameraReConnectWatchDog(cam);
            startCameraTempPollTimer(cam);
            toolStripButtonStartStop.Enabled = isCanStartStopButtonEnabled(true);
            return status;
        }


        void menuItemOpenCamera_Click(System.Object sender, System.EventArgs e)
        {
            // Refused while a camera is open, because openCamera would return true without opening
            // the newly chosen camera.
            if (_camControll != null)
            {
                _messages.showCloseCameraBeforeOpenWarning(getTopMostWindow());
                return;
            }
            SelectCameraForm dlg = new SelectCameraForm(_supportedCameras, _fpsCamera, _diagnosticsLog);
            dlg.StartPosition = getDialogStartPos();
            // Cancel, or OK with no system selected, leaves everything unchanged.
            if (dlg.ShowDialog(getTopMostWindow()) == DialogResult.OK && dlg.getSelectedSystem() != null)
            {
                string system = dlg.getSelectedSystem();
                int idx = dlg.getSelectedIndex();
                AbstractCameraControll.setSystem(system);
                // Errors are not reported inside openCamera, so the only message on failure is the
                // note below. uniqId is null because only the index comes from the dialog.
                if (openCamera(system, idx, null, false))
                {
                    // The last system, index and unique name are saved only after a successful
                    // open, so a failed choice is not remembered. The unique name is read from the
                    // opened camera.
                    _appConfig.SetLastCameraSystem(system);
                    _appConfig.SetLastCameraIndex(idx);
                    _appConfig.SetLastCameraUniqueId(_camControll.getCameraUniqueName());
                }
                else
                {
                    _messages.showCameraOpenErrorWithNote(getTopMostWindow());
                }
            }
        }


        void menuItemSettingsCamera_Click(System.Object sender, System.EventArgs e)
        {
            AbstractCameraControll cam = _camControll;
            if (cam == null)
            {
                _messages.showOpenCameraFirstWarning(getTopMostWindow());
                return;
            }
            // While the modal dialog works on the camera, the reconnect watchdog is paused and the
            // temperature timer stopped. Both are restored in finally, even if the dialog throws.
            pauseCameraReConnectWatchDog();
            stopCameraTempPollTimer();
            try
            {
                CameraSettingsForm dlg = new CameraSettingsForm(cam, _appConfig.loadIoLinesViewMode(), _cameraSettings, getMessageBundle());
                dlg.StartPosition = getDialogStartPos();
                DialogResult result = dlg.ShowDialog(getTopMostWindow());
                // The settings are taken back whatever the result. Only OK saves them and writes
                // them to the recorder's settings log.
                _cameraSettings = dlg.getCameraSettings(); // Cancel gives back the settings the camera had before
                if (result == DialogResult.OK)
                {
                    _appConfig.SaveCameraSettings(_cameraSettings, true, null);
                    _videoRecorder.updateSettingsLog(_cameraSettings, cam.getEffectiveLUTSettings());
                    // The panel takes the new camera area and refits the zoom only when the user
                    // pressed the max ROI button.
                    if (dlg.wasMaxRoiButtonSetByUser())
                    {
                        _imagePanel.updateCurrentCameraRoi(cam.getCurrentArea());
                        actionZoomFit();
                    }
                }
                // Controls are resynced after either dialog result, since Cancel may also have
                // changed the camera.
                syncGainControlsStateToCamera(cam);
                syncSyncDelayControlsToCamera(cam);
                syncFpsTuneControlsToCamera(cam);
            }
            finally
            {
                unpauseCameraReConnectWatchDog();
                startCameraTempPollTimer(cam);
            }
        }


        StartStopButtonState getStartStopStateByCamOpenStatus(int openStatusCode)
        {
            // Only the OK code maps to streaming; every other code, including OK_WAITING_START and
            // all failures, maps to paused.
            return  (openStatusCode == CAM_CONNECT_STATUS_OK)
                    ? Form1.StartStopButtonState.CameraStreaming
                    : Form1.StartStopButtonState.CameraPaused;
        }


        BinningAdvisoryControl getDefaultBinningAdvisoryOptions(double desiredTgtFps)
        {
            // The message context ties any advisory prompts to the current topmost window.
            UIMessageContext messageContext = new UIMessageContext(_messages, getTopMostWindow());

            BinningAdvisoryControl advisoryControl = new BinningAdvisoryControl(
                                                            desiredTgtFps, 
                                                            messageContext);
            return advisoryControl;
        }


        BinningAdvisoryControl getDefaultBinningAdvisoryOptionsByCameraSettings()
        {
            CameraSettings camSettings = _cameraSettings;
            if (camSettings != null)
            {
                // Uses the stored target fps; with no settings loaded, CAMERA_INVALID_FPS is
                // passed instead.
                return getDefaultBinningAdvisoryOptions(camSettings._targetFps);
            }
            else
            {
                return getDefaultBinningAdvisoryOptions(AbstractCameraControll.CAMERA_INVALID_FPS);
            }
        }


        /**
         * Manual method call with null sender and null event 
         * arguments to trigger camera closing procedure
         * although the camera may not be open yet.
         */
        void menuItemCloseCamera_Click(System.Object sender, System.EventArgs e)
        {
            // Auto-delete is started if it is not running, before the camera check. A call with no
            // camera open, as from prepareCaptureForSettingsImport, therefore still does this.
            if (_autoDeleter == null)
            {
                startOldFileAutoDelete();
            }

            try
            {
                if (_camControll != null)
                {
                    // If an export is running and the user declines to abort it, the close is
                    // cancelled with the camera untouched.
                    if (!askUserAbortConfirmationIfVideoExportInProgressThenAbort())
                    {
                        return;
                    }

                    // The reconnecting state is captured before the watchdog is stopped below, and
                    // it forces a full stop and close even when IsCameraOpen does not report 1.
                    bool bReconnecting = _camReconnectorState == CameraReConnectorState.ReConnecting;

                    stopCameraTempPollTimer();
                    _tempMonitor = new CameraTemperatureMonitor(_appConfig.loadCameraTemperatureLimitSettings(), _messages); // a temperature stop ends with its camera
                    /** avoid sudden auto re-connection while closing camera */
                    stopCameraReConnectWatchDog();

                    /* If currently recording, stop video recording */
                    VideoRecorder recorder = _videoRecorder;
                    // Recording is stopped before the device is closed.
                    if (recorder != null && recorder.isRecording())
                    {
                        stopVideoRecord();
                    }

                    /* clear image panel */
                    _imagePanel.Invalidate();
                    _imagePanel.updateDisplay();

                    syncGainControlsStateToCamera(null);
                    syncSyncDelayControlsToCamera(null);
                    syncFpsTuneControlsToCamera(null);

                    Log.log("Closing camera " + Convert.ToString(_camControll.getCameraIndex()));

                    // IsCameraOpen returns an int. A value of 1 (or reconnecting) does a full stop
                    // and close. A value of 0 only drops the reference without calling Stop or
                    // Close. Any other value shows a close error and keeps _camControll.
                    int status = _camControll.IsCameraOpen();

                    if (status == 1 || bReconnecting)
                    {
                        // The finally block restores the cursor even if StopCamera or CloseCamera
                        // throws; the outer catch then handles the exception.
                        Cursor.Current = Cursors.WaitCursor;

                        try
                        {
                            _camControll.StopCamera();
                            _camControll.CloseCamera();
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }

                        _imagePanel.setRun(false);

                        /* 0.0.4 No Camera Selected Message */
                        _imagePanel.setNoImageText(_noCameraSelectedText);
                        _imagePanel.Invalidate();
                        _imagePanel.updateDisplay();

                        // Clearing the field lets openCamera and the open menu work again.
                        _camControll = null;

                        _statusBarPanelVidRecText = localize("MainFormCameraClosed");
                        updateStatusBar(true);
                    }
                    else
					{ 
                        // In the error branch _camControll stays set, so the camera still counts
                        // as open and a new open is refused until a later close clears it.
                        if (status > 1 || status < 0)
                        {
                            _messages.showCameraCloseError(getTopMostWindow());
                        }
                        else
                        {
                            _camControll = null;
                        }
                    }

                    // The source and start/stop buttons are reset in every branch, including the
                    // one that keeps _camControll.
                    setSrcCamButtonState(false);
                    resetStartStopButtonStateToDefault();
                }
            }
            catch (System.Exception ex)
            {
                // On an exception the controls and buttons are reset, but _camControll is left as
                // it was.
                syncGainControlsStateToCamera(null);
                syncSyncDelayControlsToCamera(null);
                syncFpsTuneControlsToCamera(null);
                setSrcCamButtonState(false);
                resetStartStopButtonStateToDefault();
                Log.log("Error closing camera " + Convert.ToString(_camControll.getCameraIndex()), ex);
                _messages.showCameraCloseErrorByIndex(getTopMostWindow(), _camControll.getCameraIndex());
            }
        }


        void Form1_KeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Shortcuts are ignored while any of these five text boxes has focus, so typing plus,
            // minus, arrows or letters into them does not zoom, scroll or toggle anything.
            if (	!toolStripTextBoxRecordTag.Focused 
                &&  !toolStripTextZoom.Focused
                &&  !toolStripTextFps.Focused
                &&  !toolStripTextBoxGain.Focused
                &&  !toolStripTextBoxSyncDelay.Focused)
            {
                // The key code without the modifier bits (Mono's KeyValue keeps them, e.g. Shift with '+')
                // '=' or '+' or Page Up
                if ((e.KeyCode == Keys.Oemplus) || (e.KeyCode == Keys.Add) || (e.KeyCode == Keys.PageUp))
                {
                    toolStripButtonZoomPlus_Click(null,null);
                }
                // '-' or '_' or Page Down
                else if ((e.KeyCode == Keys.OemMinus) || (e.KeyCode == Keys.Subtract) || (e.KeyCode == Keys.PageDown))
                {
                    toolStripButtonZoomMinus_Click(null,null);
                }
                else if (e.KeyCode == Keys.Left)
                {
                    // Arrow keys scroll the panel by the fixed KEYBOARD_SCROLL_SET_PXLS step.
                    _imagePanel.scrollLeft(KEYBOARD_SCROLL_SET_PXLS);
                }
                else if (e.KeyCode == Keys.Up)
                {
                    _imagePanel.scrollUp(KEYBOARD_SCROLL_SET_PXLS);
                }
                else if (e.KeyCode == Keys.Right)
                {
                    _imagePanel.scrollRight(KEYBOARD_SCROLL_SET_PXLS);
                }
                else if (e.KeyCode == Keys.Down)
                {
                    _imagePanel.scrollDown(KEYBOARD_SCROLL_SET_PXLS);
                }
                // Alt + ENTER or CTRL + numpad separator or F10
                else if (	(e.Alt && (e.KeyCode == Keys.Enter))
                        || 	(e.Control && (e.KeyCode == Keys.Separator))
                        || 	(e.KeyCode == (Keys.F10)))
                {
                    // The same key combinations toggle full screen; Escape only leaves it.
                    if (!_bFullscreen)
                    {
                        enterFullscreenMode();
                    }
                    else
                    {
                        leaveFullscreenMode();
                    }
                }
                else if (_bFullscreen && (e.KeyCode == Keys.Escape))
                {
                    leaveFullscreenMode();
                }
                // ctrl+alt+A
                else if (e.Control && e.Alt && (e.KeyCode == Keys.A))	// Mono's KeyValue holds the modifiers too
                {
                    // Ctrl+Alt+A opens the config editor after a password check. The password is
                    // read from Controls[0] of the dialog, so the dialog must keep its TextBox
                    // first or the cast throws.
                    Form pwdForm = CameraSettingsForm.CreatePwdDialog(this.Icon, this.getMessageBundle());
                    pwdForm.StartPosition = getDialogStartPos();

                    if (pwdForm.ShowDialog(getTopMostWindow()) == DialogResult.OK)
                    {
                        string pwd = ((TextBox)pwdForm.Controls[0]).Text;

                        if (_appConfig.CheckAccess(pwd))
                        {
                            Form configFrm = new ConfigEditorForm();
                            configFrm.StartPosition = getDialogStartPos();

                            // The reconnect watchdog is paused while the config editor is open and
                            // unpaused after it closes, with either result.
                            this.pauseCameraReConnectWatchDog();
                            if (configFrm.ShowDialog(getTopMostWindow()) == DialogResult.OK)
                            {
                                System.Windows.Forms.MessageBox.Show(
                                                        "Settings saved. Please, restart the application\r\n" +
                                                        "to apply the new settings.",
                                                        Text);
                                // After a save, the cached trial length is refreshed and the
                                // runtime state is adjusted to the new config where possible;
                                // other changes wait for the restart.
                                _trialPeriod.updateCachedLengthOfTrialPeriodInDays(_appConfig);

                                if (!_bShowCameraTemp)
                                {
                                    // The temperature poll timer is stopped when temperature
                                    // display is off.
                                    stopCameraTempPollTimer();
                                }

                                if (!_appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_CAM_RECONNECT, false))
                                {
                                    // The reconnect watchdog is stopped only when reconnect is no
                                    // longer allowed and the timer is running or the reconnector
                                    // is not idle.
                                    if (this.timerCameraReConnect.Enabled || _camReconnectorState != CameraReConnectorState.Idle)
                                    {
                                        stopCameraReConnectWatchDog();
                                    }
                                }

                                // Video rec settings are reloaded and the record tooltip refreshed
                                // only when the adaptation reports true.
                                if (adaptRamRecordOptionsToAllowedFeaturesState(_appConfig))
                                {
                                    _appConfig.loadVideoRecSettings();
                                    Form1.RecordButtonState recState = (_videoRecorder.isRecording())
                                                                                        ? Form1.RecordButtonState.RecordOn
                                                                                        : Form1.RecordButtonState.RecordOff;   
                                    setRecButtonToolTip(recState);
                                }
                            }
                            this.unpauseCameraReConnectWatchDog();
                        }
                    }
                }
                // ctrl+alt+L
                else if (e.Control && e.Alt && (e.KeyCode == Keys.L))	// Mono's KeyValue holds the modifiers too
                {
                    // Ctrl+Alt+L runs the capture settings import, behind the same password check.
                    Form pwdForm = CameraSettingsForm.CreatePwdDialog(this.Icon, this.getMessageBundle());
                    pwdForm.StartPosition = getDialogStartPos();

                    if (pwdForm.ShowDialog(getTopMostWindow()) == DialogResult.OK)
                    {
                        string pwd = ((TextBox)pwdForm.Controls[0]).Text;

                        if (_appConfig.CheckAccess(pwd))
                        {
                            doImportCaptureSettingsFile();
                        }
                    }
                }
                // ctrl+g
                else if (e.Control && (e.KeyCode == Keys.G))
                {
                    // Ctrl+G flips grid visibility, and the menu check is then read back from the
                    // panel so the two stay in step.
                    int showGrid = (!_imagePanel.isGridVisible()) ? 1 : 0;
                    _imagePanel.setGridVisibility((showGrid != 0));

                    menuItemViewShowGrid.Checked = _imagePanel.isGridVisible();
                }
            }
        }


        void doImportCaptureSettingsFile()
        {
            string fileName = null;
            SettingsImportDialog dialog;

            SecurityException securityExc = null;
            InvalidOperationException invalidOpExc = null;
            UiUpdateGuard updateGuard = null;

            fileName = string.Empty;
            try
            {
                // Exceptions from the browse dialog are shown and end the import before any
                // capture is closed.
                fileName = SettingsImport.showSettingsFileBrowseDialog(getTopMostWindow());
            }
            catch (InvalidOperationException ex)
            {
                invalidOpExc = ex;
                _messages.showCannotImportMainConfigError(getTopMostWindow(), invalidOpExc.Message);
                return;
            }
            catch (SecurityException ex)
            {
                securityExc = ex;
                _messages.showNoPermissionsToReadFileError(getTopMostWindow(), securityExc.Message);
                return;
            }
            // An empty or whitespace name means the user cancelled the dialog.
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                // The update guard, built with updates disabled and the current external
                // start/stop state, covers the whole import. The using block disposes it on every
                // exit, including the early return.
                using (updateGuard = new UiUpdateGuard(UiUpdateGuard.kUpdatesDisabled, 
                                                        _externalStartStopEnabledState))
                {
                    bool bPermAbortConfirmed = this.askUserAbortConfirmationIfVideoExportInProgressThenAbort();

                    if (!bPermAbortConfirmed)
                    {
                        return;
                    }

                    // All capture sources are closed before the import dialog reads the file.
                    prepareCaptureForSettingsImport();

                    dialog = new SettingsImportDialog(fileName);
                    dialog.StartPosition = getDialogStartPos();
                    dialog.ShowDialog(getTopMostWindow());

                    // Only when the dialog reports that a restart is required does the UI take the
                    // imported values before the form closes. Otherwise capture stays closed and
                    // the form stays open.
                    bool bReImporting = dialog.isCaptureReStartRequired();

                    if (bReImporting)
                    {
                        syncUiToImportedSettings(_appConfig);
                        this.Close();
                    }
                }
            }
        }


        void syncUiToImportedSettings(AppConfig config)
        {
            string tag = config.GetSetting(AppConfig.VIDEO_REC_USER_TAG);
            toolStripTextBoxRecordTag.Text = tag;

            _previewFps = config.loadPreviewFps();
            updatePreviewFpsImpl(true);

            double val = config.loadZoomFactor();
            _zoomFactor = val;
            // Zoom is stored as a factor and shown as a percentage: 1.5 becomes "150".
            toolStripTextZoom.Text = Convert.ToString(val * 100);

            _imagePanel.loadUserGridLineSettings(_appConfig);

            byte showGrid = (_appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_UNIT_GRID, false)) ? (byte)1 : (byte)0;
            _imagePanel.setGridVisibility((showGrid != 0));

            // Events are disabled while menu and toolbar state is restored, so handlers such as
            // menuItemViewShowVideoRecording_Click apply the restored check state instead of
            // toggling it. The finally block re-enables them even on an exception.
            _eventsEnabled = false;
            try
            {
                initViewMenuAndToolBarLastState();
            }
            finally
            {
                _eventsEnabled = true;
            }
        }


        void prepareCaptureForSettingsImport()
        {
            SerialPortListener comPortTriggerListener = this._serialPortListener;
            if (comPortTriggerListener != null)
            {
                // The serial port listener is closed first, before the camera and the other
                // sources.
                comPortTriggerListener.closePort();
            }

            // The close handler is called with null arguments. With no camera open, its only
            // effect is starting auto-delete, which the next call stops again.
            this.menuItemCloseCamera_Click(null, null);
            stopOldFileAutoDelete();

            if (this.isShowingImagePlayer())
            {
                ImagePlayer player = this._imagePlayer;
                if (player != null)
                {
                    // The player is paused and then detached from its source before its controls
                    // are hidden.
                    player.pause();
                    player.connectTo(null);
                }

                showImagePlayerControls(false);
                _imagePanel.setRun(false);

                _imagePanel.setNoImageText(_noCameraSelectedText);
                _imagePanel.invalidateAndUpdate();
            }

            setSrcFolderButtonState(false);
            setSrcRamButtonState(false);

            // Invalidate followed by Update forces the toolbar to repaint at once, with the source
            // buttons off.
            toolStrip1.Invalidate();
            toolStrip1.Update();
        }


        void menuItemAbout_Click(System.Object sender, System.EventArgs e)
        {
            Form aboutForm = new AboutDialog();
            aboutForm.StartPosition = getDialogStartPos();
            aboutForm.ShowDialog(getTopMostWindow());
        }


        /// <summary>
        /// Resolves the manual path from config and returns null when the setting is missing or
        /// empty. On Windows, "C:\docs\m.pdf" has root "C:\" and is returned as is. "docs\m.pdf"
        /// has an empty root and becomes the exe directory plus a separator plus the path.
        /// "\docs\m.pdf" has root "\" and is appended directly to the exe directory.
        /// </summary>
        string getUserManualPath()
        {
            string path = _appConfig.GetSetting(AppConfig.USER_MANUAL_PATH);
            if ((path != null) && (path.Length > 0))
            {
                string root = Path.GetPathRoot(path);
                if ((root != null) && (root.Length > 0) && (!root.Equals("\\")))
                {
                    return path;
                }
                else
                {
                    string exeDirectory = AppConfig.getExeDirectory();
                    if (!path.StartsWith("\\"))
                    {
                        return exeDirectory + Path.DirectorySeparatorChar + path;
                    }
                    else
                    {
                        return exeDirectory + path;
                    }
                }            
            }
            return null;
        }


        bool isUserManualAvailable()
        {
            string path = getUserManualPath();
            // The manual counts as available only when a path resolves and the file exists there.
            bool r = (	(path != null) 
                            &&
                            (System.IO.File.Exists(path)));

            return r;
        }


        void menuItemUserManual_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                string path = getUserManualPath();
                // A missing file makes the menu item do nothing, with no message.
                if ((path != null) && (System.IO.File.Exists(path)))
                {
                    // Process.Start opens the file with the application registered for its type. A
                    // Win32Exception from it is logged and its message shown.
                    Process.Start(path);
                }
            }          
            catch (Win32Exception w32)
            {
                Log.log("Error opening manual", w32);

                // Handle scenario where there is no PDF application registered to open PDF documents.
                if (w32.ErrorCode == -2147467259)
                {
                    MessageBox.Show(this, w32.Message);
                }
                else
                {
                    MessageBox.Show(this, w32.Message);
                }
            }
            catch (System.Exception ex)
            {
                Log.log("Error opening manual", ex);
                MessageBox.Show(this, ex.Message);
            }
        }


        void showSystemIntegrityCheckFailureMessage()
        {
            _messages.showIntegrityFailureError(getTopMostWindow());
        }


        bool checkSecurity()
        {
            if (_trialPeriod == null)
            {
                _trialPeriod = new TrialPeriodMonitor(this.getMessageBundle());
            }
            // The registered flag is cleared first, so every path that does not end with a system
            // ID check of 0 leaves it false.
            _trialPeriod.setRegistered(false);


            int sysIdCheck = _appConfig.CheckSysID();

            // A system ID check result of 2 or 3 shows the integrity error, asks the application
            // to exit and returns false; the caller still gets control back.
            switch (sysIdCheck)
            {
                case 3:
                case 2:
                {
                    showSystemIntegrityCheckFailureMessage();
                    System.Windows.Forms.Application.Exit();
                    return false;
                }
                default:
                {
                    break;
                }
            }

            Log.log("SysID " + Convert.ToString(sysIdCheck) + " registered " + Convert.ToString(sysIdCheck == 0));

            // A result of 0 counts as registered: the trial length is cached, the flag set, and
            // true returned without touching trial state.
            if (sysIdCheck == 0)
            {
                if (_trialPeriod != null)
                {
                    _trialPeriod.updateCachedLengthOfTrialPeriodInDays(_appConfig);
                    _trialPeriod.setRegistered(true);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            bool bPoisoned = false;
            try
            {
                // Loading trial state can throw. If the data is not marked poisoned, this ends
                // like an integrity failure. If it is poisoned, the trial notices are skipped and
                // the registration dialog below is shown.
                _trialPeriod.loadTrialPeriodState(_appConfig);
            }
            catch (Exception ex)
            {
                string lastError = _trialPeriod.getOsLastErrorMessage();
                bPoisoned = _trialPeriod.isDataPoisoned();

                // note: trigger reregister if poisoned
                if (!bPoisoned)
                {
                    Log.log("Integrity test exception: " + ex.Message);
                    showSystemIntegrityCheckFailureMessage();
                    System.Windows.Forms.Application.Exit();
                    return false;
                }
                else
                {
                    Log.log("Starting normal application registration cycle.");
                    if (!string.IsNullOrWhiteSpace(lastError))
                    {
                        Log.log("Warning: Skipping:" + lastError);
                    }
                }
            }

            // An expired trial shows a warning and falls through to registration. A running trial
            // shows its notice, starts timerTrialCheck and returns true without asking to
            // register.
            if (!bPoisoned)
            {
                if (_trialPeriod.isOnTrialPeriod())
                {
                    if (_trialPeriod.isTrialPeriodExpired())
                    {
                        MessageBox.Show(
                            this,
                            _trialPeriod.getTrialPeriodExpiredNotice(),
                            Text,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show(
                                    this,
                                    _trialPeriod.getTrialPeriodNotice(),
                                    Text,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);

                        timerTrialCheck.Start();
                        return true;
                    }
                }
            }

            RegisterForm dialog = new RegisterForm(_messages.getMessageBundle());
            dialog.StartPosition = getDialogStartPos();
            dialog.ShowDialog(getTopMostWindow());


            // The system ID is checked again after the registration dialog; only 0 counts as
            // registered.
            sysIdCheck = _appConfig.CheckSysID();

            Log.log("Reg SysID " + Convert.ToString(sysIdCheck) + " registered " + Convert.ToString(sysIdCheck == 0));

            if (sysIdCheck == 0)
            {
                _trialPeriod.updateCachedLengthOfTrialPeriodInDays(_appConfig);
                _trialPeriod.setRegistered(true);
                return true;
            }
            else
            {
                _messages.showNotRegisteredError(this.getTopMostWindow());
            }

            // On failure the cached trial length is still refreshed before false is returned.
            TrialPeriodMonitor monitor = _trialPeriod;
            if (monitor != null)
            {
                monitor.updateCachedLengthOfTrialPeriodInDays(_appConfig);
            }
            return false;
        }


        void updateStatusBar(bool bWaitUpdate)
        {
            // Nothing happens until both the form and the status strip have handles.
            if (this.IsHandleCreated && statusStrip.IsHandleCreated)
            {
                // From another thread the call is re-posted with BeginInvoke and returns at once,
                // without waiting. If no handler delegate is set, the update runs directly on the
                // calling thread.
                if ((statusStrip.InvokeRequired)
                    && (null != statusBarUpdateHandler))
                {
                    // We're not in the UI thread, so we need to call BeginInvoke
                    statusStrip.BeginInvoke(statusBarUpdateHandler, new object[]{ bWaitUpdate });
                    return;
                }
                updateStatusBarImpl(bWaitUpdate);
            }
        }


        /// <summary>
        /// Copies the stored mouse and record texts into the labels; bWaitUpdate only adds an
        /// Invalidate. Exceptions are logged, not rethrown.
        /// </summary>
        void updateStatusBarImpl(bool bWaitUpdate)
        {
            try
            {
                statusLabelMouse.Text = _statusBarPanelMouseText;
                statusLabelRecord.Text = _statusBarPanelVidRecText;
                if (bWaitUpdate)
                {
                    statusStrip.Invalidate();
                }
            }
            catch (System.InvalidOperationException e)
            {
                Log.log("Error Form1::updateStatusBar ", e);
            }
            catch (System.Exception e)
            {
                Log.log("Error2 Form1::updateStatusBar ", e);
            }
        }


        void updateRecAndTriggerButton(RecordButtonState buttonState)
		{
			// In RecordOn the button stays enabled, but it shows the disabled image when the
			// external CTS toggle is active. toolStripButtonVideoRec_Click ignores clicks while
			// any disabled image is shown, so the image works as the lock.
			if (buttonState == Form1.RecordButtonState.RecordOn)
			{
				setRecButtonToolTip(Form1.RecordButtonState.RecordOn);

				toolStripButtonVideoRec.Enabled = true;

                if (isExternalRecordButtonToggleSignalEnabled())
                {
                    toolStripButtonVideoRec.Image = _images.getImgRecOnDisabled();
                }
                else
                {
                    toolStripButtonVideoRec.Image = _images.getImgRecOn();
                }

                VideoRecSettings recSettings = _appConfig.getVideoRecSettings();
                // The trigger button is re-evaluated only in RAM pre/post-trigger mode; in other
                // modes its enabled state is left as it was.
                if ((recSettings.captureToRAM())
                &&  (recSettings.getRamRecordingMode() == RamRecordingMode.PreAndPostTriggerBufferRecord))
                {
                    toolStripButtonTrigger.Enabled = isCanEnableRamRecordTriggerButton();
                }
            }
			else if (buttonState == Form1.RecordButtonState.RecordOff)
			{ 
				setRecButtonToolTip(Form1.RecordButtonState.RecordOff);

				toolStripButtonVideoRec.Image = _images.getImgRecOff();
                // In RecordOff the button is disabled while the external toggle is active, and the
                // trigger button is always disabled.
                if (isExternalRecordButtonToggleSignalEnabled())
                {
                    // Do not enable toogle button when record requested via external record signal  
                    toolStripButtonVideoRec.Enabled = false;
                }
                else
                {
                    toolStripButtonVideoRec.Enabled = true;
                }
                toolStripButtonTrigger.Enabled = false;
            }
        }


        bool isExternalRecordButtonToggleSignalEnabled()
        {
            // The external toggle counts as active only when a serial port listener exists and its
            // CTS pin trigger is enabled.
            bool r = _serialPortListener != null && _serialPortListener.isCtsPinTriggerEnabled();
            return r;
        }


        /// <summary>
        /// Builds the record button tooltip from the current rec settings. The On and Off texts
        /// differ only in their first line.
        /// </summary>
        void setRecButtonToolTip(RecordButtonState buttonState)
        {
            /* Update record button's tool tip based on current rec settings. */
            VideoRecSettings recSettings = _appConfig.getVideoRecSettings();

            string tipFrameSkipVal;
            string tipMaxFramesVal;
            string tipMaxFramesValDescription;

            uint maxFrames = recSettings.getMaxFrames();
            uint frameSkip = recSettings.getFrameSkip();

            // A max frames value of 0 means unlimited, and a frame skip of 0 means no skipping.
            // Other values are shown as numbers; for example, a frame skip of 3 shows "3".
            if (maxFrames == 0)
            {
                tipMaxFramesValDescription = localize("MainToolTipUnlimited");
            }
            else
            {
                uint val = maxFrames;
                tipMaxFramesValDescription = Convert.ToString(val);
            }

            if (frameSkip == 0)
            {
                tipFrameSkipVal = localize("MainToolTipNoSkipping");
            }
            else
            {
                uint val = frameSkip;
                tipFrameSkipVal = Convert.ToString(val);
            }

            string recDest;
            if (recSettings.captureToRAM())
            {
                recDest = _messages.getDestinationRAMText();
            }
            else
            {
                recDest = _messages.getDestinationDiscText();
            }

            string maxFramesDescr = null;

            // In RAM capture with the ring buffer or pre/post-trigger mode, the max frames line is
            // replaced by a description of that mode. Otherwise it reads the max frames label
            // followed by the value.
            if (recSettings.captureToRAM()
            &&	(recSettings.getRamRecordingMode() == RamRecordingMode.ContinuosRingBuffer
                    ||	recSettings.getRamRecordingMode()
                            == RamRecordingMode.PreAndPostTriggerBufferRecord))
            {
                if (recSettings.getRamRecordingMode() == RamRecordingMode.ContinuosRingBuffer)
                {
                    maxFramesDescr = localize("MainToolTipContinuousRecord");
                }
                else if (recSettings.getRamRecordingMode()
                            == RamRecordingMode.PreAndPostTriggerBufferRecord)
                {
                    maxFramesDescr = localize("MainToolTipPrePostRecord");
                }
            }
            else
            {
                maxFramesDescr = localize("MainToolTipMaxFramesRecord") + " " + tipMaxFramesValDescription;
            }

            if (buttonState == Form1.RecordButtonState.RecordOn)
            {
                toolStripButtonVideoRec.ToolTipText =
                                _messages.getRecToolTipOn()
                                + "\r\n\r\n"
                                + maxFramesDescr
                                + "\r\n"
                                + localize("MainToolTipFrameSkipping")
                                + " "
                                + tipFrameSkipVal
                                + "\r\n"
                                + localize("MainToolTipFileFormat")
                                + " "
                                + recSettings.getMediaFormat()
                                + "\r\n"
                                + localize("MainToolTipDestination")
                                + " "
                                + recDest;
            }
            else
            {
                toolStripButtonVideoRec.ToolTipText =
                                _messages.getRecToolTipOff()
                                + "\r\n\r\n"
                                + maxFramesDescr
                                + "\r\n"
                                + localize("MainToolTipFrameSkipping")
                                + " "
                                + tipFrameSkipVal
                                + "\r\n"
                                + localize("MainToolTipFileFormat")
                                + " "
                                + recSettings.getMediaFormat()
                                + "\r\n"
                                + localize("MainToolTipDestination")
                                + " "
                                + recDest;
            }
        }


        void menuItemRegistrationInfo_Click(System.Object sender, System.EventArgs e)
        {
            // The trial timer is stopped while the info dialog is open. Finally restarts it only
            // if the program is still on a trial period, so registering in the dialog leaves it
            // off.
            this.timerTrialCheck.Stop();
            try
            {
                Form regInfoForm = new RegistrationInfo(_trialPeriod, _messages.getMessageBundle());
                regInfoForm.StartPosition = getDialogStartPos();
                regInfoForm.ShowDialog(getTopMostWindow());
                _trialPeriod.updateCachedLengthOfTrialPeriodInDays(_appConfig);
            }
            finally
            {
                if (_trialPeriod.isOnTrialPeriod())
                {
                    this.timerTrialCheck.Start();
                }
            }
        }


        /// <summary>
        /// Also called with a null sender when a profile is applied, and with an ExportDialog as
        /// sender. The auto-deleter is torn down before the dialog and always restarted at the end,
        /// so any changed settings take effect.
        /// </summary>
        public void menuItemSettingsVideoRec_Click(System.Object sender, System.EventArgs e)
        {
            if (!askUserAbortConfirmationIfVideoExportInProgressThenAbort())
            {
                return;
            }

            FileAutoDeleter autoDeleter = _autoDeleter;
            if (autoDeleter != null)
            {
                autoDeleter.stopDeleteThread();
                // If the deleter saw a critical error, auto-delete is disabled in config before
                // the restart at the end.
                if (_autoDeleter.wasCriticalErrorDetected())
                {
                    _appConfig.saveAutoDeleteEnable(false);
                }
                autoDeleter.Dispose();
                _autoDeleter = null;
                // The scan-end notification follows disposal, so the UI can drop its auto-delete
                // status.
                autoDeleteScanEnds();
            }

            VideoRecSettingsDialog dialog = new VideoRecSettingsDialog(this.getMessageBundle());
            dialog.StartPosition = getDialogStartPos();

            DialogResult result = dialog.ShowDialog(getTopMostWindow());

            // Trigger button visibility follows RAM pre/post-trigger mode, but only while the
            // record buttons are shown.
            if (_showVideoRecButtons)
				{
                VideoRecSettings recSettings = _appConfig.getVideoRecSettings();
                if ((recSettings.captureToRAM())
                &&  (recSettings.getRamRecordingMode() == RamRecordingMode.PreAndPostTriggerBufferRecord))
                {
                    toolStripButtonTrigger.Visible = true;
                }
                else
                {
                    toolStripButtonTrigger.Visible = false;
                }
            }

            // The tooltip and trigger state are refreshed whatever the dialog result, from the
            // recorder's current state.
            if (_videoRecorder.isRecording())
			{
				setRecButtonToolTip(Form1.RecordButtonState.RecordOn);
				toolStripButtonTrigger.Enabled = isCanEnableRamRecordTriggerButton();
            }
			else
			{
				setRecButtonToolTip(Form1.RecordButtonState.RecordOff);
				toolStripButtonTrigger.Enabled = false;
            }

            // Only an OK result, with an ExportDialog as sender, makes that dialog re-pick its
            // export options from the new rec settings.
            if (sender != null /* is null when change is applied from a profile */
            &&  result == DialogResult.OK)
            {
                ExportDialog exportDlg = sender as ExportDialog;
                if (exportDlg != null)
                {
                    exportDlg.autoSelectExportOptionsByRecSettings();
                }
            }

            startOldFileAutoDelete();
		}


        void menuItemViewShowVideoRecording_Click(System.Object sender, System.EventArgs e)
        {
            // With events enabled, a click toggles the check. With events disabled, as during
            // syncUiToImportedSettings, the check is kept as set and only applied below.
            if (_eventsEnabled)
            {
                byte showButtons = (!menuItemViewShowVideoRecording.Checked) ? (byte)1 : (byte)0;
                menuItemViewShowVideoRecording.Checked = (showButtons != 0);
            }

            // While the image player is shown, the record and trigger buttons are left unchanged.
            if (!isShowingImagePlayer())
            {
			    showVideoRecordAndTriggerButtons(menuItemViewShowVideoRecording.Checked);
                if (toolStripButtonTrigger.Visible)
                {
                    toolStripButtonTrigger.Enabled = isCanEnableRamRecordTriggerButton();
                }
            }
        }


        void menuItemViewShowVideoAnalysis_Click(System.Object sender, System.EventArgs e)
        {
        }


        void toolStripButtonVideoRec_Click(System.Object sender, System.EventArgs e)
        {
            // A disabled record image, set by updateRecAndTriggerButton while the external CTS
            // toggle is active, makes the click do nothing.
            if (_images.isImgAnyOfRecordButtonDisabledImages(toolStripButtonVideoRec.Image))
            {
                return;
            }

            /*
             * Do not allow recording a video file and exporting media at the same time.
             */
            bool bExportProgress = _videoExporter.isExportInProgress();
            // A running export is aborted without asking, because recording and exporting may not
            // run at once.
            if (bExportProgress)
            {
                _videoExporter.abortExport();
                syncStatusBarProgressToRAMState();
            }


            bool bStartVidRecording = false;

            try
            {
                // Locking the recorder object makes the check-then-start or check-then-stop atomic
                // against other code that locks the same object.
                lock (_videoRecorder)
                {
                    if (!_videoRecorder.isRecording())
                    {
                        // Recording starts only with an open camera or a shown image player.
                        // Otherwise nothing starts and bStartVidRecording stays false, the same as
                        // after a stop.
                        if (isCameraOpen() || isShowingImagePlayer())
                        {
                            bStartVidRecording = true;

                            // The count of frames stored by the exporter thread is reset before a
                            // new recording begins.
                            _videoRecorder.setNumberOfFramesStoredByVideoExporterThread(0);
                            startVideoRecord();
                        }
                    }
                    else
                    {
                        stopVideoRecord();
                    }
                }

                /**
                * If applicable, optionally export collected frames stored in RAM on record stop 
                */
                if (!bStartVidRecording)
                {
                    // When bStartVidRecording is false and RAM auto-save is enabled, a background
                    // export is launched. A non-null return value is an error message for the
                    // user.
                    if (_appConfig.getVideoRecSettings().useRamBufferAutoSaveImages())
                    {
                        string msg = launchBackgroundVideoExport(false);
                        if (msg != null)
                        {
                            handleVideoExportLaunchError(msg);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure while starting goes to the startup error handler; any other failure is
                // shown as a recorder error.
                if (bStartVidRecording)
                {
                    stopVideoRecordShowStartupErrorBox(ex);
                }
                else
                {
                    _messages.showVideoRecorderError(getTopMostWindow(), ex);
                }
            }
        }


        void toolStripTextBoxRecordTag_TextChanged(System.Object sender, System.EventArgs e)
        {
            // Every text change, including one made in code by syncUiToImportedSettings, writes
            // the tag straight into the rec settings.
            _appConfig.getVideoRecSettings().setDirTag(toolStripTextBoxRecordTag.Text);
        }
    }
}
