using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using IXVAVIO;

namespace IXVAVIO
{
	public partial class Form1 : Form, IMainFormUI, IChartMainWin, IRamRecorderEvents, IVideoExporterEvents, ISerialPortEvents, IGridLineContextMenuAdapter, IFullScreenActions, IHistogramWindowEvents, IAutoDeleteEvents, IWinMediaCaptureEvents
	{
		/// <summary>
		/// Opens image adjustment for the open camera, or for the image player when there is no
		/// camera object. For a camera, polling, the watch dog, recording and capture are stopped
		/// first. After the dialog, earlier values are put back or changed settings are
		/// re-uploaded, and the camera is restarted.
		/// </summary>
		private void
		menuItemImgAdjustment_Click(
			object	sender,
			EventArgs	e
			)
		{
			// The guard is disposed on every return below, so early exits also re-enable UI
			// updates.
			using( UiUpdateGuard	uiUpdateGuard = new UiUpdateGuard(
				UiUpdateGuard.kUpdatesDisabled,
				this._externalStartStopEnabledState
				) )
			{
				if( !askUserAbortConfirmationIfVideoExportInProgressThenAbort() )
				{
					return	;
				}
				var	bLutEnabled	= this._appConfig.isEnabled(
					AppConfig.CAM_LOOK_UP_TABLE_ENABLED,
					false
					) ;

				AbstractCameraControll	pCamera	= this._camControll ;
				VideoSource	source	= (
						pCamera != null
					?	VideoSource.kCamera
					:	VideoSource.kImagePlayer
					)
					;

				AbstractAdjustableSource	activeAdjustable	= null ;

				if( source == VideoSource.kCamera )
				{
					if( pCamera.IsCameraOpen() == 0
					||	this._camReconnectorState == CameraReConnectorState.ReConnecting
					)
					{
						pauseCameraReConnectWatchDog() ;
						this._messages.showImageAdjustmentNoCameraError(
							this.getTopMostWindow()
							) ;
						unpauseCameraReConnectWatchDog() ;

						return	;
					}

					// Image adjustment needs either a hardware look up table,
					// or hardware gamma when LUT mode is not enabled.
					bool	bLookUpTableMode	=
							(
								bLutEnabled == false
							&&	(
									this._camControll.isGammaSupported()
								)
							)
						||	this._camControll.isLookUpTableSupported()
					;
					// Example: with LUT mode configured on, a camera without a LUT is refused even
					// if it has gamma. With LUT mode off, gamma alone is enough.
					if( !bLookUpTableMode )
					{
						pauseCameraReConnectWatchDog() ;
						this._messages.showImageAdjustmentNoLookUpTableError(
							this.getTopMostWindow()
							) ;
						unpauseCameraReConnectWatchDog() ;
						return ;
					}

					/// Stop camera temperature polling and re-connection watch dog
					/// before handing the camera over to the adjustment dialog.
					this.stopCameraTempPollTimer() ;
					this.stopCameraReConnectWatchDog() ;

					// The camera is checked again after the watch dog stops, since it may have
					// gone away in between.
					pCamera = this._camControll ;
					if( pCamera == null
					||	pCamera.IsCameraOpen() == 0
					||	this._camControll.isCameraAlive() == false
					)
					{
						pauseCameraReConnectWatchDog() ;
						this._messages.showImageAdjustmentNoCameraError(
							this.getTopMostWindow()
							) ;
						unpauseCameraReConnectWatchDog() ;
						return ;
					}

					// Recording is stopped before capture is stopped.
					if( this._videoRecorder.isRecording() )
					{
						this.stopVideoRecord() ;
					}

					if( this._camControll.IsCameraStart() )
					{
						this._camControll.StopCamera() ;
					}

					activeAdjustable	= new AdjustableCameraSource( this._camControll ) ;
				}
				else
				{
					// The player is paused so CurrentFrame stays fixed while it is adjusted.
					if( this._imagePlayer.isPlaying() )
					{
						this._imagePlayer.pause() ;
					}

					// The player needs a connected input with at least one frame.
					if( this._imagePlayer.isConnectedToInput() == false
					||	this._imagePlayer.NumOfFrames == 0
					)
					{
						this._messages.showImageAdjustmentNotConnectedError(
							this.getTopMostWindow()
							) ;
						return ;
					}

					activeAdjustable	= new AdjustableImagesSource(
						this._imagePlayer.getInput(),
						this._imagePlayer.CurrentFrame
						) ;
				}

				int				bitsPerPixel ;
				DialogResult	dialogResult ;
				// The adjustable source is disposed as soon as the dialog returns, before any
				// settings are restored.
				using( activeAdjustable )
				{
					bitsPerPixel	= activeAdjustable.getBitsPerPixelByCurrentImageFormat() ;

					/// Make sure the image panel's background work on pending frames
					/// is complete before the adjustment window shows its statistics.
					this._imagePanel.WaitForPendingImages() ;

					IWin32Window	topWin	= null ;
					// An owner window is passed only while webcam capture runs. Otherwise the
					// dialog gets null.
					if( isWebCameraCaptureRunning() )
					{
						topWin	= this.getTopMostWindow() ;
					}

					dialogResult	= this._imgAdjustmentDialog.showDialogUi(
						bLutEnabled,
						activeAdjustable,
						topWin
						) ;
				}

				// This is read again because the dialog may have changed the LUT setting.
				bLutEnabled	= this._appConfig.isEnabled(
					AppConfig.CAM_LOOK_UP_TABLE_ENABLED,
					false
				) ;

				// Restore runs only when the user closes the dialog on a camera. Any other close
				// reason on a camera skips it and goes straight to the restart below.
				if( this._imgAdjustmentDialog.getCloseReason()
				==	CloseReason.UserClosing
				&&	source == VideoSource.kCamera			// Restore settings only for cameras..!
				)
				{
					if( this._camControll == null )
					{
						this.syncGainControlsStateToCamera(
							null
							) ;
						this.syncSyncDelayControlsToCamera(
							null
							) ;
						this.syncFpsTuneControlsToCamera(
							null
							) ;

						return ;
					}

					// Changed settings are re-uploaded with the panel worker stopped. Its previous
					// run state is put back afterwards.
					if( this._imgAdjustmentDialog.isSettingsChanged() )
					{
						bool	bWorkerThreadExecuting	= this._imagePanel.isRun() ;
						this._imagePanel.setRun( false ) ;
						this._imagePanel.Invalidate() ;
						this.applyCameraSettings(
							this.localize( "CameraRestoringLUT" )
							) ;
						this._imagePanel.setRun( bWorkerThreadExecuting ) ;
						this._histogram.resetRangeBarScale() ;
					}
					else
					{
						// If nothing changed, the gain and hardware gamma read when the dialog
						// opened are written back.
						if( this._camControll.isGainSupported() )
						{
							if( this._imgAdjustmentDialog.getOriginalGain()
							!=	AbstractCameraControll.CAMERA_INVALID_GAIN
							)
							{
								this._camControll.setGain(
									this._imgAdjustmentDialog.getOriginalGain()
								);
							}
						}

						if( !bLutEnabled
						&&	this._camControll.isGammaSupported()
						)
						{
							this._camControll.setGamma(
								this._imgAdjustmentDialog.getOriginalHwGamma()
							) ;
						}
					}
				}
				else if( source == VideoSource.kImagePlayer )
				{
					// Only OK or Yes applies the new software LUT to the player input. The panel
					// is run off and then on, with a repaint each time, to redraw the frame.
					switch(dialogResult)
					{
					case DialogResult.OK:
					case DialogResult.Yes:
						LUTSettings	softSettingsNew	= this.loadSoftwareLUTSettings( bitsPerPixel ) ;
						this._imagePlayer.getInput().updateSoftwareLookupSettings(
							softSettingsNew
						) ;

						this._imagePlayer.refresh() ;

						this._imagePanel.setRun( false ) ;
						this._imagePanel.invalidateAndUpdate() ;

						this._imagePanel.setRun( true ) ;
						this._imagePanel.invalidateAndUpdate() ;

						break;
					default:
						/// DO NOTHING..!
						break;
					}
					// The player path ends here. Everything below is camera restart.
					return ;
				}

				pCamera	= this._camControll ;
				if( pCamera == null )
				{
					this.syncGainControlsStateToCamera(
						null
						) ;
					this.syncSyncDelayControlsToCamera(
						null
						) ;
					this.syncFpsTuneControlsToCamera(
						null
						) ;

					return ;
				}

				// A camera that supports reconnection but is no longer alive is closed and
				// reported instead of restarted.
				if( pCamera.isCameraSupportsReConnection()
				&&	(	this._camControll.isCameraAlive() == false
					)
				)
				{
					this.menuItemCloseCamera_Click( null, null ) ;
					this._messages.showImageAdjustmentStartCameraError(
						this.getTopMostWindow()
						) ;
					return ;
				}

				// The live gain and gamma are stored so later re-application keeps them. An
				// invalid gain is not stored.
				int	originalGain	= this._camControll.getGain() ;
				if( originalGain != AbstractCameraControll.CAMERA_INVALID_GAIN )
				{
					this._cameraSettings._gain	= originalGain ;
				}

				this._cameraSettings._lookUpTableEnabled	= bLutEnabled ;
				if( !bLutEnabled )
				{
					float	gamma	= this._camControll.getGamma() ;
					this._cameraSettings._gamma	= gamma ;
				}

				if( this._camControll.IsCameraStart() )
				{
					this._camControll.StopCamera() ;
				}

				// Callbacks are removed and re-attached before the camera starts.
				this._camControll.RemoveCallback() ;
				this._camControll.SetImageUpdate(
					new ImageUpdate( this.imageUpdate )
				) ;
				this._camControll.SetImageUpdateGetBitmap(
					new ImageUpdateGetBitmap( this.imageUpdateGetBitmap )
				) ;

				bool	bCameraShouldRun	= true ;
				if( isExternalComStartStopSignalActive() )
				{
					// If serial port start/stop signal is active - its current state
					// decides whether the camera should be running.
					this.syncExternalComStartStopStateToComPortState() ;
					bCameraShouldRun	= this._lastExternalStartStopCommand ;
				}

				this._camControll.SetCallback() ;
				// Short-circuit: in start-to-paused mode, when the button is not streaming or the
				// external signal says stop, StartCamera is never called and this counts as
				// success.
				if( (
						this.isStartCameraToPausedMode()
					&&	(
							this._startStopButtonState != StartStopButtonState.CameraStreaming
						||	bCameraShouldRun == false
						)
					)
				||	this._camControll.StartCamera( this._capErrorCallback )
				)
				{
					if( bCameraShouldRun == false )
					{
						// External start/stop signal's configured, and it has instructed us to put camera
						// into "stopped" state.
						this.setStartStopButtonState(	StartStopButtonState.CameraPaused ) ;
					}

					// Sync settings from dialog with the Gain/Sync Delay/FPS UI controls.
					this.syncGainControlsStateToCamera(
						this._camControll
						) ;
					this.syncSyncDelayControlsToCamera(
						this._camControll
						) ;
					this.syncFpsTuneControlsToCamera(
						this._camControll
						) ;

					// (Re-)attach watch dog timer to monitor for signs of camera disconnection.
					this.startCameraReConnectWatchDog(
						this._camControll
						) ;
					// Restart the camera temperature polling timer as well.
					this.startCameraTempPollTimer(
						this._camControll
						) ;
				}
				else
				{
					// A failed start closes the camera before the error is shown.
					this.menuItemCloseCamera_Click( null, null ) ;
					this._messages.showImageAdjustmentStartCameraError(
						this.getTopMostWindow()
						) ;
				}
			}
		}

		/// <summary>
		/// On success this returns the settings the camera accepted. With no camera, or when an
		/// exception is caught and shown, it returns the input settings.
		/// </summary>
		private CameraSettings
		setCameraSettingsAndLUT(
			AbstractCameraControll	pCam,
			CameraSettings			settings,
			String					uploadMessage
			)
		{
			/// NO-OP without a camera
			if( pCam == null )
			{
				return	settings ;
			}

			/// Temporarily disable the whole UI while uploading.
			this.Enabled = false ;

			// These defaults matter only if a failure hits before they are captured. The RAM label
			// then ends empty, progress ends at 0, and the cursor falls back to Default.
			string	savedStatusMessage	= "" ;
			Cursor	originalCursor		= null ;
			int		savedProgress		= 0 ;

			try
			{
				string	msg	= (
						uploadMessage != null
					?	uploadMessage
					:	this.localize( "CameraUploadingLUT" )
					);

				this.statusLabelRecord.Text = msg ;

				/// Preserve contents of most of status strip labels
				/// as the camera's LUT hardware can be huge and
				/// can take a long time to upload, messing up
				/// all the status line contents
				savedStatusMessage	= statusLabelRAM.Text ;
				statusLabelRAM.Text	= "" ;

				savedProgress	= statusProgressBar.Value ;
				statusProgressBar.Value	= 0 ;

				statusStrip.Invalidate() ;
				statusStrip.Update() ;

				originalCursor = this.Cursor ;
				this.Cursor = Cursors.WaitCursor ;

				IoLinesView	ioLinesViewMode	= this._appConfig.loadIoLinesViewMode() ;

				pCam.getAndStoreEffectiveCameraTimerSettings(
					this._appConfig,
					settings
					) ;

				settings	= pCam.SetCameraSettings(
								settings,
								ioLinesViewMode,
								this._lutProgressUpdate,
								this.getMessageBundle()
								) ;

				/// Reset the tracker for reliable FPS : new settings
				/// include changes to frame rates, so measuring
				/// resumes after next frame's been received.
				this._videoRecorder.resetRealFrameRateReliableTracking() ;

				/// Store camera's declared frame rate for .CSV export
				if( pCam.isTargetFrameRateControllable() )
				{
					this._videoRecorder.setInputFrameRateHint( pCam.getTargetFrameRate() );
				}
				else
				{
					this._videoRecorder.setInputFrameRateHint( 0.0 );
				}

				LUTSettings	lutMixOrNull	= pCam.getEffectiveLUTSettings() ;
				this._videoRecorder.updateSettingsLog(
					settings,
					lutMixOrNull
					) ;

				return	settings ;
			}
			catch(Exception e)
			{
				/// Report the failure to the user
				string		messageKey		= "CaptureErrorTitle" ;
				this._messages.showError(
					this.getTopMostWindow(),
					new ProgTitleCaptionKey( messageKey ),
					e
					) ;
			}
			finally
			{
				/// Re-enable UI back
				this.Enabled = true ;

				if( originalCursor == null )
				{
					this.Cursor	= Cursors.Default ;
				}
				else
				{
					this.Cursor	= originalCursor ;
				}

				/// clear the file-specific part for status bar
				this.statusLabelRecord.Text	= "" ;

				/// Restore the contents of RAM label
				this.statusLabelRAM.Text	= savedStatusMessage ;

				this.statusProgressBar.Value	= savedProgress ;
				this.statusStrip.Invalidate() ;
				this.statusStrip.Update() ;
			}

			return	settings ;	
		}

		/// <summary>
		/// Returns 1 after updating the UI. Returns 0 without touching it once trial expiry closing
		/// has begun.
		/// </summary>
		private int
		handleCameraLUTUploadProgress(
			int	progress
			)
		{
			if( _bTrialExpiredCloseEventBegin == false )
			{
				if( progress == 0 )
				{
					statusLabelRecord.Text	= localize(
						"CameraUploadingLUT"
						);
				}
				// The value is clamped before the bar gets it, for example 150 becomes 100 and -5
				// becomes 0.
				progress	= Math.Min( Math.Max( progress, 0 ), 100 ) ;
				statusProgressBar.Value	= progress ;
				/// Force NO glitchy updates of progress bar
				statusStrip.Invalidate() ;

				/// Update the progress bar in the image panel as well
				String	kMessage	= this._messages.getUploadingLookUpTableWithProgress( progress ) ;
				// Application.DoEvents lets other queued UI events run during the upload. The form
				// is disabled by setCameraSettingsAndLUT while that is going on.
				this._imagePanel.setNoImageText(kMessage) ;

				/// Let the GUI refresh
				Application.DoEvents() ;

				return	1 ;
			}
			return	0 ;
		}

		/// <summary>
		/// Nothing is applied unless the dialog returns OK. HUD settings are reloaded from the
		/// config rather than taken from the dialog, and only the X unit spacing reaches the
		/// calibration settings.
		/// </summary>
		private void menuItemGridProps_Click(
			object	sender,
			EventArgs	e
			)
		{
			GridSettings	gridSettings	= this._imagePanel.getGridSettings() ;
			GridPropertiesDialog	dialog	= new GridPropertiesDialog(
				this._imagePanel.getControllableGrid(),
				gridSettings,
				this._messages.getMessageBundle()
				);
			if( this.isWebCameraCaptureRunning() )
			{
				dialog.StartPosition	= FormStartPosition.CenterScreen ;
			}
			if( dialog.ShowDialog(
					this.getTopMostWindow()
					)
			==	DialogResult.OK
			)
			{
				gridSettings	= dialog.getGridSettings() ;

				GridHudSettings	newGridHudSettings	= this._appConfig.loadGridHudSettings() ;
				this._imagePanel.updateGridHudSettings( newGridHudSettings ) ;

				this._imagePanel.setAndUpdateGridSettings( gridSettings ) ;
				_calibrationSettings.setGridSpacingInUnits(
					gridSettings.getGridUnitSpacingX()
					) ;
				_calibrationSettings.setLinesLabelDecimalPrecision(
					gridSettings.getNumOfGuideLineLabelDecimals()
					) ;
				_calibrationSettings.setLabelsDecimalPrecision(
					gridSettings.getNumOfLabelValueDecimals()
					) ;
				this._appConfig.saveCalibrationSettings(
					this._calibrationSettings
					) ;
			}
		}

		private void
		menuItemFullScreenFit_Click(
			object	sender,
			EventArgs	e
			)
		{
			if( _eventsEnabled )
			{
				menuItemFullScreenFit.Checked = (
					menuItemFullScreenFit.Checked
				?	false
				:	true
				)
				;
			}

			// Save current setting of menu item in app's config
			this._appConfig.saveAutofitImageInFullScreen(
				menuItemFullScreenFit.Checked
				);
		}

		private void
		menuItemShowZoomInFullScreen_Click(
			object	sender,
			EventArgs	e
			)
		{
			if( _eventsEnabled )
			{
				menuItemShowZoomInFullScreen.Checked = (
					menuItemShowZoomInFullScreen.Checked
				?	false
				:	true
				)
				;
			}

			// Save current setting of menu item in user's settings
			this._appConfig.saveShowZoomUiInFullScreen(
				menuItemShowZoomInFullScreen.Checked
				);
		}

		/// <summary>
		/// The grid cache is left untouched unless there is a camera with ROI support and a
		/// non-null current area.
		/// </summary>
		private void
		initGridAndDrawItemsCache(
			AbstractCameraControll	cam
			)
		{
			if( cam != null )
			{
				if( cam.isRoiSupported() )
				{
					RoiProperty	roi	= cam.getCurrentArea() ;
					if( roi != null )
					{
						this._imagePanel.initGridItemsCache( roi ) ;
					}
				}
			}
		}

		/// <summary>
		/// The histogram is marked hidden before it is hidden, and marked visible only after it is
		/// shown.
		/// </summary>
		private void
		menuItemShowHistogram_Click(
			object	sender,
			EventArgs	e
			)
		{
			if( this.menuItemShowHistogram.Checked )
			{
				this._histogram.setStateHiddenThreadSafe() ;
				this.menuItemShowHistogram.Checked = false ;

				/// Hide the (complex) window instead of destroying to speed up consequent
				/// Histogram on/off cycling.
				this._histogram.Hide() ;
			}
			else
			{
				this.menuItemShowHistogram.Checked = true ;
				this._histogram.Show(
					this
					) ;
				this._histogram.setStateVisibleThreadSafe() ;
				this._histogram.Refresh() ;
			}
		}

        public virtual void
        onHistogramWindowClosing()
		{
			/// Histogram window's closing, update menu state.
			this.menuItemShowHistogram.Checked = false ;
		}

		/// <summary>
		/// This runs on the auto-delete side, so the UI work is queued with BeginInvoke.
		/// BeginInvoke needs a window handle, hence the check.
		/// </summary>
		public virtual void
		autoDeleteUpdated()
		{
			if( this.statusStrip.IsHandleCreated )
			{
				this.statusStrip.BeginInvoke(
					this._autoDelUpdate
					) ;
			}
		}

		private void
		autoDeleteUpdatedImpl()
		{
			this.statusLabelAutoDelAnim.Text	= this._autoDelAnim.getNextCharInAnimation() ;
		}

		public virtual void
		autoDeleteSetScanningFolders()
		{
			if( this.statusStrip.IsHandleCreated )
			{
				this.statusStrip.BeginInvoke(
					this._autoDelScanning
					) ;
			}
		}

		private void
		autoDeleteSetScanningFoldersImpl()
		{
			/// Scanning means autodelete is launching
			/// folder(s) scan for possibly overdue recordings,
			/// which will eventually be deleted.

			// Status label starting with folder icon..!
			this.statusAutoDelImg.Image	= this._images.getImgFolderIcon() ;
		}

		public virtual void
		autoDeleteSetDeletingFiles()
		{
			if( this.statusStrip.IsHandleCreated )
			{
				this.statusStrip.BeginInvoke(
					this._autoDelDeleting
					) ;
			}
		}

		private void
		autoDeleteSetDeletingFilesImpl()
		{
			statusAutoDelImg.Image	= this._images.getImgTrashCan() ;
		}

		public virtual void
		autoDeleteScanBegins()
		{
			if( this.statusStrip.IsHandleCreated )
			{
				this.statusStrip.BeginInvoke(
					this._autoDelScanBegin
					) ;
			}
		}

		private void
		autoDeleteScanBeginsImpl()
		{
			this._autoDelAnim.reset() ;
			statusAutoDelImg.Enabled				= true ;
			this.statusLabelAutoDelAnim.Enabled	= true ;
			this.statusLabelAutoDelAnim.Text	= "" ;
			// Status label starting with folder icon..!
			this.statusAutoDelImg.Image	= this._images.getImgFolderIcon() ;
		}

		public virtual void
		autoDeleteScanEnds()
		{
			if( this.statusStrip.IsHandleCreated )
			{
				this.statusStrip.BeginInvoke(
					this._autoDelScanEnds
					) ;
			}
		}

		private void
		autoDeleteScanEndsImpl()
		{
			statusAutoDelImg.Enabled				= false ;
			this.statusLabelAutoDelAnim.Enabled	= false ;
			this.statusLabelAutoDelAnim.Text	= "" ;
		}

		/// <summary>
		/// Letters are swallowed. Digits, punctuation and control keys pass through and restart the
		/// debounce.
		/// </summary>
		private void toolStripTextFps_KeyPress(object sender, KeyPressEventArgs e)
		{
			if( char.IsLetter( e.KeyChar ) )
			{
				e.Handled = true ;
			}
			else
			{
				/// NOTE : user may want to enter the number 11 or 111,
				/// hence "re-trigger" timer event..!
				this.timerFpsUpdate.Stop() ;
				this.timerFpsUpdate.Start() ;
			}
		}

		private void
		timerFpsUpdate_Tick(
			object	sender,
			EventArgs	e
			)
		{
			this.timerFpsUpdate.Stop() ;
			this.toolStripParseAndSetCurrentPreviewFps() ;
		}

		private void toolStripTextFps_Leave(
			object	sender,
			EventArgs e
			)
		{
			this.timerFpsUpdate.Stop() ;
			// If the text does not parse, the box is redrawn from the current preview FPS.
			if( this.toolStripParseAndSetCurrentPreviewFps() == false )
			{
				this.updatePreviewFpsImpl( true /* bolExternalCameraUpdate */ ) ;
			}
		}

		/// Called only if the feature's on, i.e. this app version's in evaluation / trial mode.
		private void
		timerTrialCheck_Tick(
			object	sender,
			EventArgs	e
			)
		{
			// Poisoned trial data never closes the window. The timer simply stops itself.
			if( this._trialPeriod != null
			&&	this._appConfig != null
			&&	this._trialPeriod.isDataPoisoned() == false
			)
			{
				if( this._trialPeriod.isOnTrialPeriod()
				&&	this._trialPeriod.isTrialPeriodExpired()
				)
				{
					// Order matters here. The flag goes up first, which stops the LUT progress
					// callback touching the UI. The form is disabled before the message box, and
					// the close is left to timerDelayedClose.
					this._bTrialExpiredCloseEventBegin	= true ;

					this._imgAdjustmentDialog.signalTrialExpiringAndClosing() ;

					/// NOTE : Needs to be done BEFORE message box for "trial has expired".
					this.Enabled	= false ;

					timerTrialCheck.Stop() ;

					/// Kill any and all remaining timers..!
					this.timerFpsUpdate.Stop() ;
					this.timerCameraReConnect.Stop() ;
					this.timerCamTempUpdate.Stop() ;

					this.stopRecAndAnalysis() ;

					/// Also handle image player - in case it's running..
					this._imagePlayer.pause() ;

					MessageBox.Show(
						this,
						this._trialPeriod.getTrialPeriodExpiredNotice(),
						this.Text,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning
						);

					/// "trigger" delayed closing of the window.
					this.timerDelayedClose.Start() ;
				}
			}
			else if( this._trialPeriod != null
			&&	this._trialPeriod.isDataPoisoned()
			&&	this.timerTrialCheck.Enabled
			)
			{
				this.timerTrialCheck.Stop() ;
			}
		}

		/// Stops the camera and closes the main window by posting a close message.
		private unsafe void timerDelayedClose_Tick(
			object	sender,
			EventArgs e
			)
		{
			// WM_CLOSE is the standard Win32 close message. It is posted rather than sent, so the
			// close runs after this tick returns and after the camera is stopped.
			const uint	WM_CLOSE	= 0x0010 ;

			if( this._camControll != null
			&&	this._camControll.IsCameraStart()
			)
			{
				this._camControll.StopCamera() ;
			}

			Module1.PostMessageA( (HWND__*) this.Handle.ToPointer(), WM_CLOSE, 0, 0 ) ;
		}

		/**
		 * Wrapper around camera's temperature reading, which also checks for camera's existence.
		 *
		 * if camera is null, returns CAMERA_TEMP_UNKNOWN, and sets bFactoryLimitExceeded to false.
		 *
		 * @param pCamera - can be null (no camera), in this case returns a special constant, and sets "hot" state to false
		 * @param bFactoryLimitExceeded - receives the camera's "factory limit exceeded" flag
		 *
		 * @return current temperature or CAMERA_TEMP_UNKNOWN constant if camera is null.
		 *
		 */
		private unsafe double readCurrentCameraTemperature(
			AbstractCameraControll	pCamera,
			bool* bFactoryLimitExceeded
		)
		{
			if( pCamera == null )
			{
				*bFactoryLimitExceeded	= false ;
				return	AbstractCameraControll.CAMERA_TEMP_UNKNOWN ;
			}

			return	pCamera.getCameraTemperature( bFactoryLimitExceeded ) ;
		}

		private void toolStripButtonGainMinus_Click(
			object sender,
			EventArgs e
			)
		{
			/// NOTE : 10/03/2023 : Prevent any future and past button click timer events
			/// which might appear after timer's subsequently dismissed, but will cause this
			/// button event to double-set the camera gain to an absolute value - conflicting
			/// with manually adjusted stuff..!
			timerGainUpdate.Stop() ;
			/// NOTE : This button sets Gain box and the camera directly - as this is not a user-oriented
			/// control - always show camera settings change feedback right away
			if( this._camControll != null )
			{
				// Example: if the box shows 10, the request is 9, stepping downward to the next
				// gain the camera takes.
				this.parseAndUpdateUiAndCameraGain(
						-1, /// We'll be decreasing this by one..
						SequenceDirection.kDecreasing
						);
				// Update statistics, otherwise stale min/max data might be
				// confusing
				this._imagePanel.resetImageAverageStats() ;
			}
		}

		private void toolStripButtonGainPlus_Click(
			object sender,
			EventArgs e
			)
		{
			/// NOTE : 10/03/2023 : Prevent any future and past button click timer events
			/// which might appear after timer's subsequently dismissed, but will cause this
			/// button event to double-set the camera gain to an absolute value - conflicting
			/// with manually adjusted stuff..!
			timerGainUpdate.Stop() ;
			/// NOTE : This button sets Gain box and the camera directly - as this is not a user-oriented
			/// control - always show camera settings change feedback right away
			if( this._camControll != null )
			{
				this.parseAndUpdateUiAndCameraGain(
						+1, /// We'll be increasing this by one..
						SequenceDirection.kIncreasing
						);

				// Update statistics, otherwise stale min/max data might be
				// confusing
				this._imagePanel.resetImageAverageStats() ;
			}
		}

		/**
		 * Shows the gain controls with the camera's gain and valid range, or hides them when the camera has no gain.
		 */
		private unsafe void
		syncGainControlsStateToCamera(
			AbstractCameraControll	pCamera
			)
		{
			// The gain group is hidden when there is no camera, no gain support or no range. If
			// the gain cannot be read, it is shown disabled with empty text.
			int	gainMin	= 0, gainMax = 0 ;
			if( pCamera != null
			&&	pCamera.isGainSupported()
			&&	pCamera.getGainRange( &gainMin, &gainMax )
			)
			{
				int	gain	= pCamera.getGain() ;
				this.showGainControls( true ) ;
				this.enableGainControls( gain != AbstractCameraControll.CAMERA_INVALID_GAIN ) ;
				this.toolStripTextBoxGain.Text	= ( gain != AbstractCameraControll.CAMERA_INVALID_GAIN ) ? gain.ToString() : "" ;
				this.toolStripTextBoxGain.ToolTipText	= this._messages.getCameraGainWithValidRange( gainMin, gainMax ) ;
			}
			else
			{
				this.showGainControls( false ) ;
			}
		}

		/**
		 * Steps the camera gain towards the value, to the next gain the camera takes in that direction, and shows
		 * and saves the gain the camera has then.
		 */
		private unsafe bool
		updateUiAndCameraGain(
			int	gainValue,
			SequenceDirection	direction
			)
		{
			// Only kIncreasing and kDecreasing step the camera. Any other direction just reads
			// back its current gain. An accepted value goes to the box, _cameraSettings, the
			// recorder log and the per-model user config.
			AbstractCameraControll	pCamera	= this._camControll ;
			int	gainMin	= 0, gainMax = 0 ;
			if( pCamera == null || !pCamera.getGainRange( &gainMin, &gainMax ) )
			{
				this.enableGainControls( false ) ;
				return	false ;
			}

			int	newGain	;
			if( direction == SequenceDirection.kIncreasing )
			{
				newGain	= pCamera.incrementGainToNextValidValue( gainValue, gainMax ) ;
			}
			else if( direction == SequenceDirection.kDecreasing )
			{
				newGain	= pCamera.decrementGainToNextValidValue( gainValue, gainMin ) ;
			}
			else
			{
				newGain	= pCamera.getGain() ;
			}

			if( newGain == AbstractCameraControll.CAMERA_INVALID_GAIN )
			{
				this.enableGainControls( false ) ;
				return	false ;
			}

			this.toolStripTextBoxGain.Text	= newGain.ToString() ;
			this._cameraSettings._gain	= newGain ;
			this._videoRecorder.updateSettingsLogsCameraGain( newGain ) ;
			this._appConfig.saveUsersCameraGainSetting( pCamera.getCameraModel(), newGain ) ;
			return	true ;
		}

		private bool
		parseAndUpdateUiAndCameraGain(
			int gainDelta,
			SequenceDirection direction
			)
		{
			// If the box does not parse, the camera gain is used instead, so _camControll must be
			// non-null here. Example: camera 12, stored 10, delta +1 gives 13, and the direction
			// comes from 13 - 10 = 3.
			int	gainValue	= AbstractCameraControll.CAMERA_INVALID_GAIN ;
			if(
				int.TryParse(
					this.toolStripTextBoxGain.Text,
					out gainValue
					)
			)
			{
				gainValue	+= gainDelta ;
				return	updateUiAndCameraGain(
					gainValue,
					direction
					);
			}

			/// In case parsing failed - fall back to gain read from the camera
			gainValue	= this._camControll.getGain() ;
			if( gainValue != AbstractCameraControll.CAMERA_INVALID_GAIN )
			{
				gainValue	+= gainDelta ;

				SequenceDirection	udirection2	= Module1.ToSequenceDirection( (int)(gainValue - this._cameraSettings._gain) ) ;

				return	updateUiAndCameraGain(
					gainValue,
					udirection2
					);
			}

			/// Camera gain cannot be read - give up on further gain change attempts.
			this.enableGainControls(false) ;
			return	false ;
		}

		private void toolStripTextBoxGain_Leave(
			object	sender,
			EventArgs	e
			)
		{
			timerGainUpdate.Stop() ;
			if( this._camControll != null )
			{
				int	gainValue	= AbstractCameraControll.CAMERA_INVALID_GAIN ;
				if(
					int.TryParse(
						this.toolStripTextBoxGain.Text,
						out gainValue
						)
				)
				{
					// The direction comes from typed minus stored gain, for example 12 - 8 = 4.
					SequenceDirection	direction	= Module1.ToSequenceDirection( (int)(gainValue - this._cameraSettings._gain) ) ;
					updateUiAndCameraGain(
						gainValue,
						direction
						);
				}
				else
				{
					/// Read current state of camera gain.
					int	gainValueOrCameraState	= this._camControll.getGain() ;
					if( gainValueOrCameraState != AbstractCameraControll.CAMERA_INVALID_GAIN )
					{
						this.toolStripTextBoxGain.Text	= gainValueOrCameraState.ToString() ;
						this._cameraSettings._gain	= gainValueOrCameraState ;

						this._appConfig.saveUsersCameraGainSetting(
							this._camControll.getCameraModel(),
							(int) this._cameraSettings._gain
							) ;
					}
					else
					{
						this.enableGainControls(false) ;
					}
				}
			}
		}

		private void toolStripTextBoxGain_KeyPress(
			object	sender,
			KeyPressEventArgs	e
			)
		{
			// Every key cancels a pending update. Control keys such as Backspace do not restart
			// the timer, so the value is then applied only when the box is left.
			timerGainUpdate.Stop() ;
			if( !char.IsControl( e.KeyChar ) )
			{
				if( !char.IsNumber( e.KeyChar ) )
				{
					e.Handled = true ;
				}
				else
				{

					/// NOTE : 10/03/2023 : the gain is adjusted by a timer event
					/// shortly after user stops typing.
					timerGainUpdate.Start();
				}
			}
		}

		/**
		 * Helper function that manages the visibility of gain-related controls in the main toolbar.
		 */
		private void
		showGainControls(
			bool	bShown
			)
		{
			/// Need to filter in the state of "gain in toolbar" configuration, this is important
			/// to restore correct UI visibility state.
			bShown	= this._bGainInToolbarAllowed ? bShown : false ;
			/// NOTE : Call this only when really needed, otherwise toolbar will flicker and hide
			/// its other, constantly-visible status controls.
			if( this.toolStripSepGain.Visible != bShown )
			{
				// The separator's visibility stands for the whole group, so all five controls must
				// change together.
				this.toolStripSepGain.Visible	= bShown ;
				this.toolStripLabelGain.Visible	= bShown ;
				this.toolStripButtonGainMinus.Visible	= bShown ;
				this.toolStripTextBoxGain.Visible	= bShown ;
				this.toolStripButtonGainPlus.Visible	= bShown ;
			}
		}

		/**
		 * Helper function that manages the enabled state of gain-related controls in the main toolbar.
		 */
		private void
		enableGainControls(
			bool	bEnabled
			)
		{
			if( bEnabled == false )
			{
				this.timerGainUpdate.Stop() ;
			}
			/// NOTE : Call this only when really needed, otherwise toolbar will flicker and hide
			/// its other, constantly-visible status controls.
			if( this.toolStripTextBoxGain.Enabled != bEnabled )
			{
				// The text box's Enabled state stands for the whole group and must stay in step
				// with the other four.
				this.toolStripSepGain.Enabled	= bEnabled ;
				this.toolStripLabelGain.Enabled	= bEnabled ;
				this.toolStripButtonGainMinus.Enabled	= bEnabled ;
				this.toolStripTextBoxGain.Enabled	= bEnabled ;
				this.toolStripButtonGainPlus.Enabled	= bEnabled ;
			}
		}

		private bool
		isCameraSyncDelayCurrentlyControllable(
			AbstractCameraControll	pCamera
			)
		{
			/// First handle Hik specifically - as its support comes
			/// with LaserIOLineOutput thing, and only in case it's enabled..
			if( pCamera is HikCameraControl )
			{
				return	(
						pCamera != null
					&&	pCamera.IsCameraOpen() != 0
					&&	this._cameraSettings._laserIoOutputLineEnabled
					)
					? true
					: false
					;
			}

			/// Determine whether the set of controls needs to be shown at all
			/// based on the states of camera and camera configurations.

			return	(
					pCamera != null
				&&	pCamera.IsCameraOpen() != 0
				&&	pCamera.isTriggerDelaySupported()
				&&	pCamera.isExternalTrigger()
				)
				? true
				: false
				;
		}

		/// Helper function that stores the laser IO line delta offset delay
		/// for Hikvision cameras.
		private int
		saveHikLaserIoLineDeltaOffsetDelay(
			HikCameraControl	pCamera,
			int					delayDelta,
			CameraSettings		settings
			)
		{
			// The config is written only when the value changes and a camera is given. Without a
			// camera, only settings is updated.
			if( settings._laserIoLineDeltaOffsetDelay != delayDelta )
			{
				settings._laserIoLineDeltaOffsetDelay	= delayDelta ;
				if( pCamera != null )
				{
					this._appConfig.saveUsersCameraExposureLaserOffsetDelayDeltaSetting(
						pCamera.getCameraModel(),
						delayDelta
						) ;
				}
			}
			return	delayDelta ;
		}

		/// <summary>
		/// Returns the current delay, or CAMERA_INVALID_DELAY. Hik cameras get the controls shown
		/// but disabled. A negative read-back disables them. When not controllable, they stay
		/// visible but disabled while the feature is on and a camera exists.
		/// </summary>
		private double
		syncSyncDelayControlsToCamera(
			AbstractCameraControll	pCamera
			)
		{
			bool	bDelayControlsAllowedForCurrentCamera	= this.isCameraSyncDelayCurrentlyControllable(
				pCamera
				);

			/// It depends both on "show" feature's enabled state and whether the current camera supports it.
			bool	bSyncDelayShown	= this._appConfig.isEnabled(
				AppConfig.CAM_SHOW_SYNC_DELAY_CONTROLS_UI,
				false
				) ;

			if( bSyncDelayShown == true && bDelayControlsAllowedForCurrentCamera == true )
			{
				this.showOrHideSyncDelayControls( /* bShowControls */ true ) ;

				if( pCamera is HikCameraControl )
				{
					this.enableSyncDelayControls( /* bEnabled */ false );
					return	AbstractCameraControll.CAMERA_INVALID_DELAY ;
				}

				double	currentDelay	= pCamera.getTriggerDelay() ;
				if( currentDelay >= 0.0 )
				{
					this.toolStripTextBoxSyncDelay.Text	= currentDelay.ToString( "F0" ) ;
					if( this.toolStripTextBoxSyncDelay.Enabled == false )
					{
						this.enableSyncDelayControls( /* bEnabled */ true );
					}
					return	currentDelay ;
				}

				/// CASE : current camera does not support reading of delay back - block the buttons if that's the case
				if( this.toolStripTextBoxSyncDelay.Enabled )
				{
					this.enableSyncDelayControls( /* bEnabled */ false );
					return	AbstractCameraControll.CAMERA_INVALID_DELAY ;
				}
				return	AbstractCameraControll.CAMERA_INVALID_DELAY ;
			}

			/// When switching off the controls, if they're not enabled right now
			/// - no point in double-setting them to the same state.
			if( this.toolStripTextBoxSyncDelay.Enabled )
			{
				this.enableSyncDelayControls( /* bEnabled */ false);
			}

			byte	ucShowSyncDelayControls	= (
					bSyncDelayShown == true
				&&	pCamera != null
				)
				? (byte)1
				: (byte)0
				;
			this.showOrHideSyncDelayControls( ucShowSyncDelayControls != 0 ) ;

			return	AbstractCameraControll.CAMERA_INVALID_DELAY ;
		}

		private void
		showOrHideSyncDelayControls(
			bool	bShowControls
			)
		{
			/// Prevent any pending sync delay timer events.
			if( this.timerSyncDelayUpdate.Enabled )
			{
				this.timerSyncDelayUpdate.Stop() ;
			}
			this.toolStripSeparatorSyncDelay.Visible	= bShowControls ;
			this.toolStripLabelSyncDelay.Visible		= bShowControls ;
			this.toolStripButtonSyncMinus.Visible		= bShowControls ;
			this.toolStripTextBoxSyncDelay.Visible		= bShowControls ;
			this.toolStripButtonSyncPlus.Visible		= bShowControls ;
		}

		private void
		enableSyncDelayControls(
			bool	bEnabled
			)
		{
			/// Prevent any pending sync delay timer events.
			if( this.timerSyncDelayUpdate.Enabled )
			{
				this.timerSyncDelayUpdate.Stop() ;
			}
			{
				this.toolStripSeparatorSyncDelay.Enabled = bEnabled ;
				// The label stays enabled in both states.
				this.toolStripLabelSyncDelay.Enabled = true ;
				this.toolStripButtonSyncMinus.Enabled = bEnabled ;
				this.toolStripTextBoxSyncDelay.Enabled = bEnabled ;
				this.toolStripButtonSyncPlus.Enabled = bEnabled ;
			}
		}

		private void
		timerGainUpdate_Tick(
			object	sender,
			EventArgs	e
			)
		{
			// Text that does not parse is left alone here and handled when the box is left.
			this.timerGainUpdate.Stop() ;
			if( this._camControll != null )
			{
				int	gainValue	= AbstractCameraControll.CAMERA_INVALID_GAIN ;
				if(
					int.TryParse(
						this.toolStripTextBoxGain.Text,
						out gainValue
						)
				)
				{
					SequenceDirection	direction	= Module1.ToSequenceDirection( (int)(gainValue - this._cameraSettings._gain) ) ;
					updateUiAndCameraGain(
						gainValue,
						direction
						);
				}
			}
		}

		/// C# Method of retrieving localized string.
		private String
		localize(
			String	messageKey
			)
		{
			return	_messages.getLocalizedString( messageKey ) ;
		}

		/// <summary>
		/// Returns false when the button is not allowed or an external DSR signal is in charge.
		/// Otherwise it returns the requested state.
		/// </summary>
		private bool
		isCanStartStopButtonEnabled(
			bool	bRequestedState
			)
		{
			if( !this._bStartStopButtonAllowed )
			{
				return	false ;
			}
			return	this.isExternalComStartStopSignalActive()
			==	true
			?	false
			:	bRequestedState
			;
		}

		/**
		 * Checks whether non-manual external start/stop signal is active
		 * from a serial port, and start/stop button is allowed to be pressed,
		 * and thus whether GUI should lockout its use altogether.
		 */
		private bool
		isExternalComStartStopSignalActive()
		{
			// Start/stop follows the DSR pin. Recording follows the CTS pin, in
			// isExternalComRecordButtonSignalEnabled.
			if( !this._bStartStopButtonAllowed )
			{
				return	false ;
			}
			return	this._serialPortListener	!= null
				&&	this._serialPortListener.isPortOpen()
				&&	this._serialPortListener.getDsrPinTriggerPolicy()
				!=	SerialEventTriggerPolicy.kDisabled
			?	true
			:	false
			;
		}

		/**
		 * Re-apply last known external steady state of a serial port,
		 * read directly from the port when no external start/stop
		 * commands have been received yet.
		 */
		private bool
		syncExternalComStartStopStateToComPortState(
			)
		{
			// The pin is read directly only until the first external command is counted. After
			// that, the last command wins.
			if( this._numberOfExternalStartStopCommands == 0 )
			{
				this._lastExternalStartStopCommand	= _serialPortListener.isDsrPinInActiveState() ;
			}
			return	_lastExternalStartStopCommand ;
		}

		/**
		 * Checks whether record button has dedicated serial port interface "record start/stop" signal
		 * activated.
		 */
		private bool
		isExternalComRecordButtonSignalEnabled(
			)
		{
			return	this._serialPortListener	!= null
				&&	this._serialPortListener.isPortOpen()
				&&	this._serialPortListener.getCtsPinTriggerPolicy()
				!=	SerialEventTriggerPolicy.kDisabled
			?	true
			:	false
			;
		}

		/**
		 * Condition wrapper that determines whether this port has at least
		 * some of its pins configured as triggers.
		 */
		private bool
		isExternalComPortEnabled(
			)
		{
			return	this._serialPortListener	!= null
				&&	this._serialPortListener.isAnyPinTriggerEnabled()
			?	true
			:	false
			;
		}
	}
}
