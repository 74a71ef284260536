using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace IXVAVIO {
	partial class Form1 {
		#region Methods
		/// <summary>
		/// A locked line offers only unlock. For an unlocked line, lock and delete are hidden in
		/// fullscreen, and delete is offered only for the newest line.
		/// </summary>
		public virtual void adaptMenuToGridLine(GridLine line, ContextMenuStrip menu)
		{
            if(line.IsLocked)
			{
                // menu of selected locked "grid/guide" line
                moveLineToolStripMenuItem.Visible = false;
				lockLineToolStripMenuItem.Visible = false;
				deleteLineToolStripMenuItem.Visible = false;
				unlockLineToolStripMenuItem.Visible = true;
			}
			else
			{
                moveLineToolStripMenuItem.Visible = true;
                lockLineToolStripMenuItem.Visible = !_bFullscreen;
				unlockLineToolStripMenuItem.Visible = false;
				ControllableGrid controllableGrid = _imagePanel.getControllableGrid();
                deleteLineToolStripMenuItem.Visible = (!_bFullscreen && controllableGrid.isNewestLine(line));
			}
		}

	    private void toggleFullscreenMode()
	    {
		    if (!_bFullscreen)
		    {
		        enterFullscreenMode();
            }
		    else
		    {
				leaveFullscreenMode();
			}
        }

		/// <summary>
		///  MouseClick handler used when there are no "modern" XY lines (older bitmaps)
		/// </summary>
		private void Form1_OnMouseClick(object sender, MouseEventArgs e)
		{
			// Without XY lines, only right click acts, by toggling fullscreen; left clicks are
			// ignored.
			if (!_bXyLinesAllowed)
			{
				if (e.Button == MouseButtons.Right)
				{
					toggleFullscreenMode();
				}
				return;
			}
			///////////////////////////////////////////

			if (e.Button == MouseButtons.Right)
			{
				// Right click does nothing here while a user grid line is selected or highlighted.
				if (!_imagePanel.isAnyUserGridLineSelectedOrHighlighted())
				{
					if (_imagePanel.getSelectableRegion().isRegionFixedInPlace())
					{
						// Context menu for ROI + zoom
						showRoiAndZoomContextMenu(e.X, e.Y);
					}
					else
					{
						toggleFullscreenMode();
					}
				}
			}
			else if (e.Button == MouseButtons.Left)
			{
				// left clicks
				_imagePanel.onMouseClickHandler(e, contextMenuGridLines, this, false);
            }
		}
		
		private void Form1_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
                // The last argument is true for mouse down and false for the click handler.
                _imagePanel.onMouseClickHandler(e, contextMenuGridLines, this, true);
				// empty panel resizing 
				if(_imagePanel.getSelectableRegion().isReSizing())
				{
					// cursor not overriden by any top container
					if(Cursor != Cursors.Hand)
						Cursor = Cursors.Hand;
				}
			}

		}

		/// <summary>
		///  User is releasing left mouse button
		/// </summary>
		private void Form1_MouseUp(object sender, MouseEventArgs e)
		{
			// empty panel resizing 
			if (e.Button == MouseButtons.Left)
			{
                SelectableRegion selectable = _imagePanel.getSelectableRegion();
				// On release, a region that is still small is dropped; otherwise it is fixed in
				// place.
				if(selectable.isReSizing())
				{
					Cursor = Cursors.Default; // cursor not overriden by any top container
					// if user just opened region - actually keep small until reaching "usable" size
					if(selectable.isSmallRegion())
					{
						// empty placeholder - i.e. give up resizing operation. 
						selectable.deActivate();
                    }
					else
					{
						// keep at opended position 
						selectable.fixTheRegionInPlace(); // now absolute - decouple from mouse position
					}
				}
			}
		}

		bool isPossibleToSetCameraRoi()
        {
			// IsCameraOpen returns an int; any nonzero value counts as open.
			return ((_camControll != null) && (_camControll.IsCameraOpen() != 0) && _camControll.isRoiSupported());
		}

		// right click on fixed selections -> ROI + zoom context menu
		private void showRoiAndZoomContextMenu(int xPos, int yPos)
		{
			// The ROI items are hidden when the camera cannot take a ROI; zoom stays available.
			bool bCamAvail = isPossibleToSetCameraRoi();
			roiToolStripMenuItem.Visible = bCamAvail;
			maxROIToolStripMenuItem.Visible = bCamAvail;
			contextMenuRoiZoom.Show(_imagePanel, xPos, yPos);
		}

		//  User has right clicked with mouse on reserved/fixed region area + selected zoom on the area
		void zoomToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// zoom to selected region on screen
			Rectangle selectedImageRect = _imagePanel.getSelectableRegion().getSelectedImageRegion();
			if (!selectedImageRect.IsEmpty)
			{
				// The zoom is applied first and the view is then scrolled to the selection's
				// top-left corner.
				float zoom = _imagePanel.getZoomForFittingImageToPanel(selectedImageRect.Width, selectedImageRect.Height);
                zoomFitButtonClickImpl(zoom);
				Point leftTopCorner = new Point(selectedImageRect.X, selectedImageRect.Y);
				_imagePanel.scrollToImageCoordinates(leftTopCorner);
			}
            // reselect to repaint and clear boundaries
            _imagePanel.getSelectableRegion().deActivate();
			_imagePanel.invalidateAndUpdate();
		}

		/// <summary>
		/// This handler updates / sets current camera ROI
		/// </summary>
		private void roiToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Steps: stop the camera if it is running, convert the displayed selection to the
			// sensor readout window, apply it, save it, restart, then refit the zoom. Any failure
			// on the way throws and shows one generic error. If the throw comes after StopCamera
			// and before StartCamera, the camera stays stopped.
			if (isPossibleToSetCameraRoi())
			{
				// update current camera ROI/frame size
				try
				{
					// --------------------------------------------
					Rectangle selectedImageRect = _imagePanel.getSelectableRegion().getSelectedImageRegion();
					if (!selectedImageRect.IsEmpty)
					{
						// set ROI
						bool bWasCameraRunning = _camControll.IsCameraStart();
						if (bWasCameraRunning)
						{
							_camControll.StopCamera();
						}
						// compensate for possible camera mirror and/or flip mode by converting displayed (visible/selected)
						// window area position to camera's hardware centric scan window region
						bool bPanel90DegreeRotated = _imagePanel.isRotate90Degrees();
						RoiOrientationParams roiCompensator = _camControll.getRoiOrientationParams(bPanel90DegreeRotated);
						if (roiCompensator == null)
						{
							throw new Exception("Camera ROI query fails.");
						}
						// query current ROI setup of camera
						RoiProperty cameraArea = _camControll.getCurrentArea();
						// (cameraArea != null) && (_camControll != null)  should be garanted by bCamAvail 
						if (_camControll == null)
						{
							throw new Exception("Camera ROI query fails.");
						}
						// Mirror, flip and rotate compensation is applied only when the current
						// area has zero offset. The selected-area compensation below is always
						// applied.
						if (cameraArea.isZeroOffsetRegionSelected())
						{
							// compensates camera mirror and flip operations - only used when camera is set to full region readout
							if (!_camControll.getMirrorFlipAndRotateCompensatedRegion(ref selectedImageRect, roiCompensator))
							{
								throw new Exception("Camera ROI query fails.");
							}
						}
						if (!_camControll.getSelectedAreaCompensatedRegion(ref selectedImageRect, roiCompensator))
						{
							throw new Exception("Camera ROI query fails.");
						}
						// set the resulting ROI / camera readout window
						RoiProperty updatedCameraArea = _camControll.setCurrentArea(ref selectedImageRect);
						if (updatedCameraArea != null)
						{
							_cameraSettings.updateRoiSettings(updatedCameraArea);
							_videoRecorder.updateSettingsLog(updatedCameraArea);
							// cast to base class
							CameraSettings cameraSettingsBase = _cameraSettings;
							_appConfig.SaveCameraSettings(cameraSettingsBase);
                            // apply to UI - update image (and log) resolution result
                            _imagePanel.updateCurrentCameraRoi(updatedCameraArea);
							// ready to restart cam 
							if (bWasCameraRunning)
							{
								if (!_camControll.StartCamera(_capErrorCallback))
								{
									throw new Exception("Failed to start video streaming.");
								}
							}
							// update image panel scaling to again fit visible region
							int imgVSize;
							int imgHSize;
							// With 90° rotation the axes swap. For example, a 1280x1024 area is
							// fitted as 1024 wide and 1280 high.
							if (bPanel90DegreeRotated)
							{
								imgVSize = updatedCameraArea.hsize;
								imgHSize = updatedCameraArea.vsize;
							}
							else
							{
								imgVSize = updatedCameraArea.vsize;
								imgHSize = updatedCameraArea.hsize;
							}
							float zoom = _imagePanel.getZoomForFittingImageToPanel(imgHSize, imgVSize);
							zoomFitButtonClickImpl(zoom);
						}
						else
						{
							throw new Exception("Camera ROI setup fails.");
						}
					}
					else
					{
						// An empty selection only shows a message; the camera is left untouched.
						_messages.showEmptyRoiRegionError(getTopMostWindow());
					}
					// --------------------------------------------
				}
				catch (Exception)
				{
					_messages.showCameraRoiSetupAndStreamingStartsError(getTopMostWindow());
				}
			}
			// reselect to repaint and clear boundaries
			_imagePanel.getSelectableRegion().deActivate();
			_imagePanel.invalidateAndUpdate();
		}

		/// <summary>
		/// This handler deactivates the selection & boundary
		/// </summary>
		private void cancelToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// reselect to repaint and clear boundaries
			_imagePanel.getSelectableRegion().deActivate();
			_imagePanel.invalidateAndUpdate();
		}

		/// <summary>
		/// When the context menu closes (either via a submenuitem or
		/// by clicking outside it), repaint the panel.
		/// This is needed because when the menu closes,
		/// we need to clear the selection rectangle that was being
		/// sketched when the mouse button was held down
		/// </summary>
		private void contextMenuRoiZoom_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			// menu closed; remove any highlighted selection and repaint the panel
			_imagePanel.invalidateAndUpdate();
		}

		/// <summary>
		/// Double click to restore zoom (to settings used before most recent zoom-to-selected-region operation)
		/// </summary>
		private void imgPanelDoubleClick(object sender, MouseEventArgs e)
		{
			// if XY guide lines are not enabled
			if (!_bXyLinesAllowed)
			{
				if (_bDoubleClickDoFit)
				{
					toolStripButtonZoomFit_Click(this, null);
				}
				else
				{
					toolStripButtonZoom100_Click(this, null);
				}
				return;
			}
			///////////////////////////////////////////

			// respond to double clicks only if none of XY lines or guide lines are selected
			if (!_imagePanel.isAnyUserGridLineSelectedOrHighlighted())
			{
				if (_bDoubleClickDoFit)
				{
					toolStripButtonZoomFit_Click(this, null);
				}
				else
				{
					toolStripButtonZoom100_Click(this, null);
				}
			}
		}
		/// <summary>
		/// Writes the label directly, so it must run on the UI thread.
		/// </summary>
		private void setImageResolutionText_Impl(string text)
		{
            statusLabelRes.Text = text;
        }

		private void setImageResolutionText(string text)
		{
			// Off the UI thread, BeginInvoke returns at once and the label changes later on the UI
			// thread.
			if (statusStrip.InvokeRequired) 
			{
				object[] param = new object[1];
				param[0] = text;
				statusStrip.BeginInvoke(_imageResTextUpdater, param); // async call - return
            }
			else // UI thread access - update status label
			{
                statusLabelRes.Text = text;
            }
		}

		// Background thread sets (via worker thread handler)
		private void updateImageResolutionText(int xRes, int yRes, int bits)
		{
			StatusStrip strip = statusStrip;
			if (strip != null) 
			{
				if (strip.IsHandleCreated) 
				{
					// The text is rebuilt only when size or depth changes. For example, 1920, 1080
					// and 12 give "1920x1080x12" plus the bit suffix. The cache is not updated
					// when the handle does not exist yet, so a later call retries.
					if ((xRes != _currentImgResX) || (yRes != _currentImgResY) || (bits != _currentImgBits))
					{
						string nowText = xRes.ToString()+"x"+yRes.ToString()+"x"+bits.ToString()+_messages.getStatusBarBitText();
						setImageResolutionText(nowText);
						_currentImgResX = xRes;
						_currentImgResY = yRes;
						_currentImgBits = bits;
                    }
                }
			}
        }

		public void turnOffAnalysis()
		{
			AnalysisManager analysisManager = AnalysisManager.getInstance();
			// Stops analysis only when it is running.
			if (analysisManager.isAnalysisActive())
			{
				// disables possible 2nd set of analysis controls
				analysisManager.stopAnalysis();
			}
        }

		//
		// Application GUI init handlers
		//

		private void onFirstShown(object sender, EventArgs e)
		{
			// set FPS monitoring ON
			timerFpsStats.Start();
            // ready to show...
            restoreMainFormPreviousDesktopPosition(_appConfig.getProgInstanceId());
            syncRecordButtonGraphicsToRecordingState();
			startupTimer.Enabled = true;
			startupTimer.Start();
		}

		// Puts the window where it was when the program closed, if a screen shows that place
		private void restoreMainFormPreviousDesktopPosition(int procInstanceId)
		{
			bool bMaximized = false;
			Rectangle bounds = _appConfig.loadWindowPosAndSize(ref bMaximized);
			// Bounds are used only if they are non-empty and overlap the working area of the
			// screen they map to, so the window is not placed off-screen. Maximized state is
			// applied even when the bounds are dropped.
			if (!bounds.IsEmpty && Screen.FromRectangle(bounds).WorkingArea.IntersectsWith(bounds))
			{
				DesktopBounds = bounds;
			}
			if (bMaximized)
			{
				WindowState = FormWindowState.Maximized;
			}
		}

		private void syncRecordButtonGraphicsToRecordingState(Form1.RecordButtonState state)
		{
            updateRecAndTriggerButton(state);
		}

		/// <summary>
		/// Set GUI state to sync with video recorder state
		/// </summary>
		private void syncRecordButtonGraphicsToRecordingState()
		{
            // Locks the same object as launchBackgroundVideoExport, so the recording state is read
            // consistently.
            lock (_videoRecorder)
            {
                RecordButtonState state = (_videoRecorder.isRecording() ? RecordButtonState.RecordOn : RecordButtonState.RecordOff);
                syncRecordButtonGraphicsToRecordingState(state);
            }
        }

        /// <summary>
        /// The source buttons are mutually exclusive. Turning one on turns the others off, and off
        /// calls do not recurse further.
        /// </summary>
        private void setSrcCamButtonState(bool bButtonOn)
		{
			if(bButtonOn)
			{
				toolStripButtonSrcCam.Image = _images.getImgCameraOn();
				setSrcFolderButtonState(false);
				setSrcRamButtonState(false);
            }
			else
			{
				toolStripButtonSrcCam.Image = _images.getImgCameraOff();
			}
		}
		
		private void setSrcFolderButtonState(bool bButtonOn)
		{
			if(bButtonOn)
			{
				toolStripButtonSrcFolder.Image = _images.getImgFolderOn();
				setSrcCamButtonState(false);
				setSrcRamButtonState(false);
			}
			else
			{
				toolStripButtonSrcFolder.Image = _images.getImgFolderOff();
			}
		}

		private void setSrcRamButtonState(bool bButtonOn)
		{
			// The RAM button changes only when recording tools are allowed, so the off call from
			// the other buttons does nothing otherwise.
			if(_bRecToolsAllowed)
			{
				if(bButtonOn)
				{
					toolStripButtonSrcRam.Image = _images.getImgRamOn();
					setSrcCamButtonState(false);
					setSrcFolderButtonState(false);
				}
				else
				{
					toolStripButtonSrcRam.Image = _images.getImgRamOff();
				}
			}
		}

		private void setStartStopButtonState(StartStopButtonState buttonState)
        {
            if (_bStartStopButtonAllowed)
            {
                if (buttonState == StartStopButtonState.CameraPaused)
                {
                    toolStripButtonStartStop.Image = _images.getImgButtonStart();
                }
                else
                {
                    toolStripButtonStartStop.Image = _images.getImgButtonStop();
                }
                // keep latest
                _startStopButtonState = buttonState;
            }
        }

        // For Start / pause state - Disable start when there are no cameras to start 
        // also - If external start/stop is enable - it means:
        //   external: Stop    => GUI pause
        //   external: Start   => GUI start
        bool isStartCameraToPausedMode()
        {
            // Without a start/stop button, the camera never starts paused.
            if (!_bStartStopButtonAllowed)
            {
                return false;
            }
            /////////////////////////////////
            // check external COM trigger state
            if (isExternalComStartStopSignalActive())
            {
                // While COM start/stop is active, the last external command decides; false means
                // stop, which gives paused.
                return (_lastExternalStartStopCommand == false); // last starting/stopping action by COM was 'stop' - camera waits for trigger
            }
            return (_startStopButtonState == StartStopButtonState.CameraPaused);
        }
        // Query camera driver vendor name (for example Tucsen, RunCam, Mikrotron, unicap, FlyCapture etc.)
        private bool isCamDriverAvailable(string camSystemName)
        {
            if ((_supportedCameras != null) && (!string.IsNullOrWhiteSpace(camSystemName)))
            {
                for (int i = 0; i < _supportedCameras.Count; ++i)
                {
                    // Exact, case-sensitive match.
                    if (((string)_supportedCameras[i]).Equals(camSystemName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void onStartUpTimerTick(object sender, EventArgs eventargs)
		{
			// The timer is stopped first, so each Start gives exactly one tick.
			startupTimer.Stop();
			startupTimer.Enabled = false;

            updateImagePanelLeftBorderByVerticalToolbarSize();

			///////////////////////////// Run just once /////////////////////////////
			if(!_bFirstCameraConnectPerformed)
			{
				// The flag is set before any open attempt, so a failure or exception is not
				// retried on later ticks.
				_bFirstCameraConnectPerformed = true; // possible errors fail only once...
                // Histogram chart UI - GetHistogramImageWindow
				if (menuItemShowHistogram.Checked)
                {
                    _histogram.Show(this);
                    _histogram.setStateVisibleThreadSafe();
                    _histogram.Refresh();
                }

                // restore old API & camera index settings or just set defaults....
                AppConfig appConfig = _appConfig;
				if ((appConfig != null) && (_imagePanel != null))
				{
					// use safe DLL selection method - supports 0,1,2.. Older camera indexes did not have this functionality...
					int lastCameraIndex = appConfig.GetLastCameraIndex();
					string lastCamSystem = appConfig.GetLastCameraSystem();
					string lastCamUniqueID = appConfig.GetLastCameraUniqueId();

					bool bCameraOpenAttempted = false;

					if (isCamDriverAvailable(lastCamSystem))
                    {
                        AbstractCameraControll.setSystem(lastCamSystem);
						// this is actually thread safe, since the background thread has not been created at this point...
						// We have not started the camera... (threads are started after a successful camera load)
						_camControll = AbstractCameraControll.getCameraControll(_fpsCamera, _diagnosticsLog);
						// set (old) camera update-to-UI event handler (implemented different ways due to old camera driver...)
						initFrameDecimator(); // decimates and detects real changes to image (used when camera does not do this) 						
						if (_camControll != null)
						{
							bCameraOpenAttempted = true;
							// A negative saved index is treated as index 0.
							if (lastCameraIndex < 0)
							{
								lastCameraIndex = 0;
							}

							// --  using old style camera control to select input (... and to call setCameraIndexAndUniqueId() ) ---
							int status = -1;
							try
							{
								// finally restores the cursor even if opening throws; such an
								// exception is not caught in this method.
								Cursor.Current = Cursors.WaitCursor;
								// The GUI play/pause state is synced to the COM port before the
								// camera is opened.
								if (isExternalComStartStopSignalActive())
								{
									// sync GUI play/pause state to COM button settings 
									// handle camera start/pause if external devices are enabled (i.e. the port itself is marked enabled)...
									syncExternalComStartStopStateToComPortState();
                                }
								// set camera index to capture data that is stored to file names. setCameraIndexAndUniqueId() GUIDs
								_camControll.setCameraIndexAndUniqueId(lastCameraIndex, lastCamUniqueID);
								// update image panel settings needed to initialize upon open (using old API)
								_camControll.SetImageUpdate(new ImageUpdate(imageUpdate));
								// support DirectShow and other "shared memory type" API events
								_camControll.SetImageUpdateGetBitmap(new ImageUpdateGetBitmap(imageUpdateGetBitmap));
								/////////////
								AbstractCameraControll.CameraScanHint scanHint = AbstractCameraControll.CameraScanHint.ScanBeforeOpen;
								status = openAndStartCamera(lastCameraIndex, scanHint, AbstractCameraControll.BinningLimitsPolicy.DoCheckLimits);
							}
							finally
							{
								Cursor.Current = Cursors.Default;
							}
							// A negative status means the open failed: warn, release the controls
							// and show the "no camera" placeholder.
							if (status < 0)
							{
								_messages.showLastKnownCameraOpenFailsWarning(getTopMostWindow());
								// wrong camera index, - purge...
								_imagePanel.setNoImageText( _noCameraSelectedText );
                                if (_camControll != null)
								{
									AbstractCameraControll.ReleaseCameraControls();
									_camControll = null;
								}
								_imagePanel.setRun(false);
								_imagePanel.invalidateAndUpdate();
							}
							else
							{
								// camera has been powered on
								// query "unique ID"
								string lastuniqueId = _camControll.getCameraUniqueName();
								// save it to config
								appConfig.SetLastCameraUniqueId(lastuniqueId);
                                setInitialImagePanelWaitingText(_camControll, _imagePanel);
								_imagePanel.setRun(true);
								setStartStopButtonState(getStartStopStateByCamOpenStatus(status));
								// track external recording start/stop button state
								syncRecordButtonStateToExternalRecordSignalState();
								setSrcCamButtonState(true);
							}
						}
					}
					// This is reached when the saved driver is not in the supported list or when
					// no controller was created.
					if (!bCameraOpenAttempted)
					{
						// failed to open. Create "no selection" placeholder image (No camera selected)
						_imagePanel.setNoImageText(_noCameraSelectedText);
						_imagePanel.setRun(false);
						_imagePanel.Invalidate();
						_imagePanel.updateDisplay();
                    }

					// GetMovieCaptureWindow - Media capturing
					if (_winMediaCapture == null)
					{
						_winMediaCapture = new WinMediaCapture(this, _messages.getMessageBundle(), this, AbstractCameraControll.getLogWindow());
					}
					// "remove old files", as requested
					startOldFileAutoDelete();
				}
				else
				{
					_messages.showFirstCameraOpenAttemptFailWarning(getTopMostWindow());
					// GetMovieCaptureWindow - create non-visible target to store capture errors
					_winMediaCapture = new WinMediaCapture(this, _messages.getMessageBundle(), this, AbstractCameraControll.getLogWindow());
				}
			}
		} // end function

		private void startOldFileAutoDelete()
        {
			// Clear leftover text
			statusLabelAutoDelAnim.Text = "";
			// Three cases. Feature off: the stats are hidden. Feature on but settings disabled:
			// visible but not animated. Enabled: visible, initially disabled, and a deleter is
			// created.
			if (_appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_OLD_FILES_DELETE, false))
            {
				AutoDeleteSettings deleteSettings = _appConfig.loadAutoDeleteSettings();
				if (deleteSettings.isEnabled())
				{
					// stats output UI controls visible
					statusAutoDelImg.Visible = true;
					statusLabelAutoDelAnim.Visible = true;
					// by default disable
					statusAutoDelImg.Enabled = false;
					statusLabelAutoDelAnim.Enabled = false;
					string[] mediaFileSuffixes = VideoRecorder.getSupportedMediaFileTypes();
					_autoDeleter = new FileAutoDeleter(mediaFileSuffixes, deleteSettings, this, _autoStats, getMessageBundle());
				}
				else
				{
					// statistics visible but not animated
					statusAutoDelImg.Enabled = false;
					statusLabelAutoDelAnim.Enabled = false;
				}
			}
			else
            {
				// hide stats visiualization
				statusAutoDelImg.Visible = false;
				statusLabelAutoDelAnim.Visible = false;
			}
		}

		private void stopOldFileAutoDelete()
		{
			// autoDeleteScanEnds runs only when a deleter existed.
			if (_autoDeleter != null)
            {
				_autoDeleter.Dispose();
				_autoDeleter = null;
				// notify UI (if user aborts the scan in the middle of folder search)
				autoDeleteScanEnds();
            }
		}
		////////////// Camera capture control and event handlers ///////////////

		unsafe public void onCaptureErrorCallback(SByte* pMsg)
		{
			// The native message is copied into a managed string here, on the calling thread. The
			// UI thread then gets only the managed copy and never reads the pointer.
			if(pMsg != null)
			{
				string[] text = new string[1];
				text[0] = new string(pMsg);
				this.BeginInvoke(_capErrorHandler, text);
			}
		}

		//  Camera streaming capture error event callback method that is called by the capture class when an error occurs.
		public void onCaptureErrorHandler(string msg)
		{
            // show error
            _messages.showRuntimeError(getTopMostWindow(), msg);

			// Closes the camera through the same path as the Close Camera menu item.
			if(_camControll != null)
			{
			    // imitate manual close since interrupt (undocumented COM-API or some C# version mismatch...) will break or crash the system..
			    menuItemCloseCamera_Click(null, null);
			}
		}
		
		void onFormResize(object sender, System.EventArgs e)
		{
			// apply Resize option set to maximum visible region of current screen
			Control ctrl = (Control)sender;
			Screen screen = Screen.FromControl(ctrl);
			Rectangle workingArea = screen.WorkingArea;
			// Only the height is clamped to the working area. For example, a 1200-pixel-high form
			// on a 1040-pixel area becomes 1040 high.
			if (ctrl.Size.Height > workingArea.Height)
			{
				Size resizedSize = ctrl.Size;
				resizedSize.Height = workingArea.Height;
				ctrl.Size = resizedSize;
			}
			////////////////// 
			ImagePanel panel = _imagePanel;
			if (panel != null)
			{
				panel.onParentResized();
			}
		}

		public void onCaptureShowExceptionMessageHandler(Enum exceptionType, Exception ex)
		{
			// Other exception types show nothing.
			if (exceptionType.Equals(CaptureExceptionType.kVideoDataSaveToDiskFailed))
			{
				string recordingBasePath = _appConfig.getVideoRecSettings().getBasePath();
				_messages.showVideoRecorderSaveToDiskFailsError(getTopMostWindow(), recordingBasePath, ex);
			}
			else if (exceptionType.Equals(CaptureExceptionType.kVideoDataSaveOtherError))
			{
				_messages.showVideoRecorderSaveFailsOtherError(getTopMostWindow(), ex);
			}
		}

		// IMainFormUI
		public virtual void imagePlayerTurnOffAnalysis()
        {
            turnOffAnalysis();
        }

        public virtual void imagePlayerSetTrackBarRange(int minValue, int maxValue)
        {
            toolStripTrackBarVideoPos_SetRange(minValue, maxValue);
        }
        
		public virtual void imagePlayerSetTrackBarPos(int position)
        {
            toolStripTrackBarVideoPos_SetPos(position);
        }

        public virtual int imagePlayerGetTrackBarPos()
        {
            return toolStripTrackBarVideoPos_GetPos();
        }

        /// <summary>
        /// Defaults: no image player, null folder tag and null preview container.
        /// </summary>
        public virtual bool isImagePlayerVisible()
        {
            return false;
        }

        public virtual string getUiVideoFolderTag()
        {
            return null;
        }

        public virtual System.Windows.Forms.Control ImgPreviewPanelContainer 
		{
            get { return null; }
        }

		private void menuItemViewShowGrid_Click(object sender, EventArgs e)
		{
			// With events disabled, the current check is applied without toggling.
			if (_eventsEnabled)
			{
				bool bNewState = !(menuItemViewShowGrid.Checked);
				_imagePanel.setGridVisibility(bNewState);
				menuItemViewShowGrid.Checked = bNewState;
			}
			else
			{
                _imagePanel.setGridVisibility(menuItemViewShowGrid.Checked);
			}
			_imagePanel.invalidateAndUpdate();
		}

		private void toolStripButtonGridX_Click(object sender, EventArgs e)
		{
            _imagePanel.toggleAddOrSelectNextHorizontalGridLine();
		}

        private void toolStripButtonGridY_Click(object sender, EventArgs e)
        {
            _imagePanel.toggleAddOrSelectNextVerticalGridLine();
        }

        private void moveLineToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// retrieve selected (right clicked) GuideLine
			GridLine line = (GridLine)contextMenuGridLines.Tag;
			_imagePanel.selectUserGridLine(line);
		}

		private void unlockLineToolStripMenuItem_Click(object sender, EventArgs e)
		{
			((GridLine)contextMenuGridLines.Tag).IsLocked = false;
		}

		private void lockLineToolStripMenuItem_Click(object sender, EventArgs e)
		{
			((GridLine)contextMenuGridLines.Tag).IsLocked = true;
		}

		private void deleteLineToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// retrieve selected (right clicked) GuideLine
			GridLine line = (GridLine)contextMenuGridLines.Tag;
			_imagePanel.hideUserGridLine(line);
		}

        private void contextMenuGridLines_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			// clear highlight of the right clicked GuideLine
			GridLine line = (GridLine)contextMenuGridLines.Tag;
			line.IsHighlighted = false;
			// the closing click must not open a new selection
			_imagePanel.getSelectableRegion().deActivate();
			// Without this, the click that closed the menu would start a new selection.
			_imagePanel.getSelectableRegion().suppressNextActivation();
			_imagePanel.updateUserGridMouseActionTimeStamp();
			_imagePanel.Invalidate();
			_imagePanel.updateDisplay();
		}

		private void menuItemViewRotate90Degrees_Click(object sender, EventArgs e)
		{
            // skip if early focus / event
            if (_initDone)
            {
                //  ---------- new state is now  - already Chk[] updated by .Net due to item AutoCheck enabled at design time ----------
                // actual new state after next event...
                if (_eventsEnabled)
                {
                    // AutoCheck has already flipped Checked. With events enabled, the new state is
                    // taken from the panel instead, so the menu and the panel cannot drift apart.
                    // Nothing happens before _initDone.
                    bool bNewState = (!_imagePanel.isRotate90Degrees()); // prev to be added opposite
                    menuItemViewRotate90Degrees.Checked = bNewState;
                }
                _imagePanel.setRotate90Degrees(menuItemViewRotate90Degrees.Checked);
                _imagePanel.invalidateAndUpdate();
            }
		}

		private void stopVideoRecordShowStartupErrorBox(Exception ex)
		{
			// The watchdog is paused while recording is stopped and the error is shown, and is
			// resumed afterwards.
			pauseCameraReConnectWatchDog();
			stopVideoRecord();
			_messages.showVideoRecordingStartFailsError(getTopMostWindow(), ex);
			unpauseCameraReConnectWatchDog();
		}

		private void autoStartRamBufferRecord()
        {
            // Runs only when capture to RAM is configured. A start failure stops recording and
            // shows the error.
            if (_appConfig.getVideoRecSettings().captureToRAM())
            {
                // alloc new frames & restart recording
				try
                {
                    // free mode in ram recorder must not get stuck with reusing possibly wrong start time (0 should used by default though)	 		
                    _videoRecorder.setNumberOfFramesStoredByVideoExporterThread(0);
                    startVideoRecord();
                    AbstractCameraControll.logMsg("RAM: >>> STARTED pre- and post-trigger recording...");
                }
                catch (Exception ex)
                {
                    stopVideoRecordShowStartupErrorBox(ex);
                }
            }
		}

		#region IRamRecorderEvent_IMPLEM

		public virtual void ramRecorderPrePostTriggerRecordComplete(DateTime timestamp)
		{
			// Callbacks are posted to the UI thread only while _ramAndvideoExporterEventsEnabled
			// is set; otherwise they are dropped.
			if (_ramAndvideoExporterEventsEnabled)
			{
				// notify UI-thread
				Object[] args = new Object[1];
				args[0] = timestamp;
				this.BeginInvoke(_ramRecorderCompleteDelegate, args);
			}
		}

		
		#endregion //  IRamRecorderEvent_IMPLEM

		#region IVideoExporterEvents_IMPLEM
		public virtual void videoExporterProgressUpdate(int frameIdx, int numOfFramesSaved, int totalNumberOfFrames, string imageName)
		{
			if (_ramAndvideoExporterEventsEnabled)
			{
				// let UI know that an image file was stored to disk (and store frame idx)
				// notify UI-thread
				Object[] args = new Object[4];
				args[0] = frameIdx;
				args[1] = numOfFramesSaved;
				args[2] = totalNumberOfFrames;
				args[3] = imageName;
				this.BeginInvoke(_exporterProgressDelegate, args);
			}
		}

		public virtual void videoExporterExportEnds(int totalNumberFramesSaved)
		{
			if (_ramAndvideoExporterEventsEnabled)
			{
				// notify UI-thread
				Object[] args = new Object[1];
				args[0] = totalNumberFramesSaved;
				this.BeginInvoke(_exporterExportEndsDelegate, args);
			}
		}

		public virtual void videoExporterError(string title, string reason)
		{
			if (_ramAndvideoExporterEventsEnabled)
			{
				// notify UI-thread
				string[] args = new string[2];
				args[0] = title;
				args[1] = reason;
				this.BeginInvoke(_exporterErrorDelegate, args);
			}
		}

        private string launchBackgroundVideoExport(bool bUserRequestedAutoStart)
        {
            VideoRecSettings savedRecSettings = _appConfig.getVideoRecSettings();
            // Edits below go to this copy made via updateFrom, not to the object returned by
            // getVideoRecSettings.
            VideoRecSettings logSpecificSettings = new VideoRecSettings();
            logSpecificSettings.updateFrom(savedRecSettings);
            // attach current settings selection (helps confirm RAM ON offline log filter selection)
            VideoRecSettings recSettings = updateRecSettingsUserID(logSpecificSettings);
            // recording OR not recording
            bool bActiveRecordingStoppedTmp = false;
            bool bUserPausedRecordingForCameraSpeedup = false;
            // query state
            if (isExternalComPortEnabled() && recSettings.captureToRAM() && recSettings.useRamBufferAutoSaveImages())
            {
                bUserPausedRecordingForCameraSpeedup = true;
            }

            RamRecorder recorder = _videoRecorder.getRamRecorder();
            // The flag is read before the lock and is logged only when recording was on.
            long flagVal = recorder.getflagRecording();
            lock (_videoRecorder)
            {
                if (_videoRecorder.isRecording())
                {
                    bActiveRecordingStoppedTmp = true;
                    if (bUserPausedRecordingForCameraSpeedup || (recorder.RecordingMode != recorder.OrigRequestedMode))
                    {
                        _videoRecorder.stop();
                    }
                }
            }
            // let log alert
            if (bActiveRecordingStoppedTmp)
            {
                AbstractCameraControll.logMsg("CAUTION: rec ON, RAM flag = " + flagVal.ToString());
            }
            
            VideoExporterParams exporterParams = new VideoExporterParams(_messages.getMessageBundle());

            if (!(_appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_XY_GRID_LINES, false)))
            {
                // if global store of lines is not "allowed" - also disable independent drawing, when the base cam software supports color buffer too...
                recSettings.setSaveGuideLinesWithImages(false);
            }

            if ((recSettings.captureToRAM() && (recSettings.getRamRecordingMode() == RamRecordingMode.PreAndPostTriggerBufferRecord))
                || (recSettings.captureToRAM() && (recSettings.getRamRecordingMode() == RamRecordingMode.ContinuosRingBuffer)))
            {
                recSettings.setDirTag(toolStripTextBoxRecordTag.Text);
                // Both RAM modes get the directory tag. Only pre/post trigger gets the fixed
                // timestamp format, which gives 15-character names such as 8 date digits,
                // underscore, 6 time digits.
                if (!(recSettings.captureToRAM() && (recSettings.getRamRecordingMode() == RamRecordingMode.ContinuosRingBuffer)))
                {
                    recSettings.setDirTimestampFormat("yyyyMMdd_HHmmss");
                }
            }
            exporterParams.setSettingsLog(_videoRecorder.cloneCurrentSettingsLogOrNull());
            exporterParams.setVideoRecSettings(recSettings);
            exporterParams.setGridDrawStyles(GridDrawItemsCache.getDrawStyles());
            exporterParams.setAviFilename(null);
            exporterParams.setFrameIndexBegin(recorder.getFirstFrameIterator());
            exporterParams.setFrameIndexEnd(recorder.getLastFrameIterator());
            
            exporterParams.setProgressUpdateInterval(25);
            // set speed differently for WEBM output
            if (exporterParams.isUsingWebmOutput())
            {
                // WEBM output waits 1 ms between saves; other formats do not wait.
                exporterParams.setIdleTimeBetweenSavesMs(1);
            }
            else
            {
                // this is to add ability to save very fast but allow user cancel...!  
                exporterParams.setIdleTimeBetweenSavesMs(0);
            }
            
            exporterParams.setPreferSimpleSettingsLogFilenames(true);
            AbstractCameraControll.logMsg("RAM: Starting background video export thread");
            // backup of "free mode" start time - since first frame store might take long
            _videoRecorder.setNumberOfFramesStoredByVideoExporterThread(0);
            // passes user wish for starting up after export
            _videoExporter.setUserRequestRecordAutoStart(false);
            string errorMessage = _videoExporter.startExport(recorder, exporterParams, this);
            // Null means the export started. Any other value is the error text passed to
            // handleVideoExportLaunchError.
            if (errorMessage == null)
            {
                _videoExporter.setUserRequestRecordAutoStart(bUserRequestedAutoStart);
                statusLabelRAM.Text = localize("StatusBarSavingText");
            }
            return errorMessage;
        }

        private void handleVideoExportLaunchError(string errorMsg)
        {
            if (errorMsg != null)
            {
                // The recording is stopped first, the watchdog is paused only while the message is
                // shown, and the status bar is then resynced.
                stopVideoRecord();
                pauseCameraReConnectWatchDog();
                _messages.showVideoExportStartFailsError(getTopMostWindow(), errorMsg);
                unpauseCameraReConnectWatchDog();
                // make sure 'no save is taking place' top bar red saving indicator
                syncStatusBarProgressToRAMState();
            }
        }
		#endregion //  IVideoExporterEvents_IMPLEM


		#endregion // Methods

	}
}
