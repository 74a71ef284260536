/*
 * Builds and wires up the main camera window. The constructor first resets state fields and wraps
 * many handler methods in delegate objects. It then loads the main configuration, creates the
 * designer controls, hosts a position trackbar in the toolbar and adds a fill-docked image panel.
 * Saved settings for zoom, preview rate, grid, video format and toolbar layout are applied next,
 * and the serial port trigger listener is started last. A success flag checked in a finally block
 * disposes the half-built form if construction throws past its inner catch. Helper methods cover
 * serial trigger settings, grid calibration, the per-instance title and icon, and a background
 * colour theme.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;
using System.Threading;
using System.Linq;
using System.Globalization;


namespace IXVAVIO
{
		public partial class Form1 : System.Windows.Forms.Form, IMainFormUI, IChartMainWin, IRamRecorderEvents, IVideoExporterEvents,
		                     ISerialPortEvents, IGridLineContextMenuAdapter, IFullScreenActions, IHistogramWindowEvents, IAutoDeleteEvents, IWinMediaCaptureEvents
		{

			/// <summary>
			/// procInstanceId is greater than zero for extra program instances and changes the
			/// title and icon. Any exception inside the inner try is logged and swallowed, so the
			/// steps after that block still run. Only an exception thrown outside it leaves success
			/// false, which makes the finally block dispose the form before the exception
			/// propagates.
			/// </summary>
			public unsafe Form1(int procInstanceId, MessageBundle localizedMessages)
			{
			    // Connection status codes: negative values are failure kinds, 0 is a working
			    // connection, and 1 is connected but still waiting to start.
			    CAM_CONNECT_STATUS_OVERHEATED = -4;
			    CAM_CONNECT_STATUS_START_FAILS = -3;
			    CAM_CONNECT_STATUS_MODEL_READ_FAILS = -2;
			    CAM_CONNECT_STATUS_UNKNOWN_SYSTEM = -1;
			    CAM_CONNECT_STATUS_OK = 0;
			    CAM_CONNECT_STATUS_OK_WAITING_START = 1;
			    
			    // Both counters are created before any try block. _fpsDisplay is later passed to
			    // the ImagePanel constructor, and both counters get their labels from the status
			    // strip text.
			    _fpsCamera = new FpsCounter(4);
				_fpsDisplay = new FpsCounter(4);
				
				// success only becomes true when the last statement of the try block is reached;
				// the finally block below depends on it.
				bool success = false;
			    try
			    {
	                // localized messages
	                _messages = new MainFormMessages(localizedMessages);
	                // _images is filled from the form's resources further down, after the inner
	                // try, and its images are then used for the start/stop, folder and RAM
	                // buttons.
	                _images = new ButtonImages();
	            
	                // _initDone stays false until the very end of construction, just before
	                // success is set.
	                _initDone = false;

	                _supportedCameras = null;
	                
	                _timerCamWatchDogLock = 0;
	                _timerCamTempUpdateLock = 0;
	                
	                _lastProgressBarClick = DateTime.Now;
	                _bFullscreen = false;
	                _bDoubleClickDoFit = true;
	                _cameraSettings = null;
	                _imageUpdateID = 0;
	                _swTrigEventCntr = 0;
	                
	                _bToolbarAllowed = false;
	                _bStatusbarAllowed = false;
	                _bZoomToolsAllowed = false;
	                _bPreviewFpsToolsAllowed = false;
	                _bRecToolsAllowed = false;
	                _bAnalysisToolsAllowed = false;
	                _bVideoSourcesAllowed = false;
	                _bXyLinesAllowed = false;
	                _bCalibrationAllowed = false;
	                _bStartStopButtonAllowed = false;
	                _bGainInToolbarAllowed = false;
	                
	                _bWasMaximizedBeforeFullscreen = false;
	                _camControll = null;

	                _winMediaCapture = null;
	                _mediaCaptureReEntryGuard = 0;
	                initWinMediaCaptureDelegates();

	                _currentImgResX = 0;
	                _currentImgResY = 0;
	                _currentImgBits = 0;
	                
	                _processUiEventsCounter = 0;
	                _bFirstCameraConnectPerformed = false;
	                _capErrorMessage = null;
	                
	                // The camera reconnect logic starts idle and unpaused, and quick reconnect is
	                // off.
	                _camReconnectorState = CameraReConnectorState.Idle;
	                _bCamReConnectPaused = false;
	                _camQuickReConnectStartedAt = DateTime.Now;
	                _bUsingCameraQuickReConnect = false;

					// Gui state machine state
					_startStopButtonState = StartStopButtonState.CameraPaused;
					_startStopButtonStateWhenCamLost = StartStopButtonState.CameraPaused; // should not need initing; added for safety.
					_externalStartStopEnabledState = new UiUpdateState(); // vars below ar initialized to be consistent with state
					_lastExternalStartStopCommand = false;
					_numberOfExternalStartStopCommands = 0;
					_externalStartStopReEntryGuard = 0;
				    _externalRecOnOffReEntryGuard = 0;

	                _autoDeleter = null;
	                _autoStats = null;
	                // Each auto-delete callback wraps one form handler. They are built even though
	                // _autoDeleter is still null here.
	                _autoDelUpdate = new AutoDeleteCallback(autoDeleteUpdatedImpl);
	                _autoDelScanning = new AutoDeleteCallback(autoDeleteSetScanningFoldersImpl);
	                _autoDelDeleting = new AutoDeleteCallback (autoDeleteSetDeletingFilesImpl);
	                _autoDelScanBegin = new AutoDeleteCallback(autoDeleteScanBeginsImpl);
	                _autoDelScanEnds = new AutoDeleteCallback(autoDeleteScanEndsImpl);
	                _autoDelAnim = new AutoDeleteCharAnim();
	                
	                try
	                {
                    // The inner try starts here. Anything thrown from this point up to the
                    // matching catch is logged, and construction continues afterwards.
                    Log.log("Start init Form");
                	GridDrawItemsCache.createDefaultStyles();

					_registered = false; // default to false, and don't unlock till later
	                _zoomFactor = 1.0;

	                _drawDisabledAvgFps = new AvgComputer(5);
	                _drawDisabledFpsFrameCounter = 0;
	                _bDrawDisabledFpsAvgStarts = true;

	                _imagePlayer = null;
	                // The trackbar range and position updaters, and the other updater delegates
	                // below, wrap the *Impl handlers so that other components can call them as
	                // delegates.
	                _updateTrackBarRange = new TrackBarRange(toolStripTrackBarVideoPos_SetRangeImpl);
	                _updateTrackBarPos = new TrackBarPos(toolStripTrackBarVideoPos_SetPosImpl);
	                _commandBeforeSliderDrag = ImagePlayer.ImagePlayerCmd.NO_ACTION;
	                
	                _updateRamProgress = new RamProgressUpdater(statusProgressBar_SetPosImpl);
					_imageResTextUpdater = new ImageResTextUpdater(setImageResolutionText_Impl);
	                _displayBufferClearCommand = new DisplayBufferClearCommand(imagePanelBufferClearCommandImpl);
	                _lutProgressUpdate = new LookupTableProgress(handleCameraLUTUploadProgress);

	                // Nearly every later step reads _appConfig (RAM mode, diagnostics log, image
	                // panel, grid, video and serial settings), so it is fetched before the
	                // controls are built.
	                _appConfig = Configuration.getMainConfiguration();	            
					// InitializeComponent creates the designer controls, such as toolStrip1,
					// statusLabelFps and the menus. Every later access to them needs this call to
					// have run first.
					InitializeComponent();

					_multiToolbarController = new MultiToolbarController(toolStrip1, toolStripSecondary);
					toolStripSecondary.Visible = false;	

	                // Each FPS counter takes its label text from the designer's status strip
	                // label.
	                _fpsCamera.setLabel(statusLabelFps.Text); 
					_fpsDisplay.setLabel(statusLabelViewFps.Text); 
		
	                // backup origin fps text
					_fpsOrigFont = statusLabelFps.Font;
					// The bold font copies the original's family, size and unit. The original is
					// kept in _fpsOrigFont so the label can be switched back.
					_fpsBolderFont = new Font(_fpsOrigFont.FontFamily, _fpsOrigFont.Size, FontStyle.Bold, _fpsOrigFont.Unit);
					statusLabelFps.Font = _fpsBolderFont;
					statusLabelFps.ForeColor = Color.Red;
	                _fpsAvgPrevCamera = 0;
	                // The trial monitor must exist before the registration menu item is enabled
	                // and made visible from its state further down.
	                _trialPeriod = new TrialPeriodMonitor(getMessageBundle());
	                _bTrialExpiredCloseEventBegin = false;
					
					_exporterProgressDelegate = new VideoExporterProgressUpdate(videoExporterProgressUpdateImpl);
	                _exporterExportEndsDelegate = new VideoExporterExportEnds(videoExporterExportEndsImpl);
	                _exporterErrorDelegate = new VideoExporterError(videoExporterErrorImpl);
	                _ramRecorderCompleteDelegate = new RamRecorderPrePostTriggerRecordComplete(ramRecorderPrePostTriggerRecordCompleteImpl);
					_videoExporter = new VideoExporterThread(getMessageBundle());
					_ramAndvideoExporterEventsEnabled = true;
					_imgAdjustmentDialog = new ImageAdjustmentDialog(getMessageBundle());
	                _histogram = new HistogramWindow(this);
	                
					Menu = mainMenu1;
					
					// Sets the window title and, for instance ids 1 and 2, the window icon. It
					// needs _messages, which is set at the start of the constructor.
					applyProgramInstanceUiModifications(procInstanceId);

					// special case initialization for bottom status bar
					toolStripButtonExport.Visible = false; // override designer setting for this one
					
					// Turns on double-click for the progress bar only if the designer left it off.
					if (!statusProgressBar.DoubleClickEnabled)
					{
						statusProgressBar.DoubleClickEnabled = true;
					}
		            // Add custom tool bar controls
	                toolStripTrackBarVideoPos = new TrackBar();
	                toolStripTrackBarVideoPos.AutoSize = false;
	                toolStripTrackBarVideoPos.MinimumSize = new Size(128, 24);
	                toolStripTrackBarVideoPos.MaximumSize = new Size(128, 24);
	                toolStripTrackBarVideoPos.Dock = System.Windows.Forms.DockStyle.None;
	                toolStripTrackBarVideoPos.Minimum = 0;
   		            toolStripTrackBarVideoPos.Maximum = 99;
   		            toolStripTrackBarVideoPos.TickStyle = TickStyle.None;
	                toolStripTrackBarVideoPos.Anchor = System.Windows.Forms.AnchorStyles.Left;
	                toolStripTrackBarVideoPos.Scroll += new System.EventHandler(toolStripTrackBarVideoPos_OnScroll);
	                toolStripTrackBarVideoPos.MouseDown += new System.Windows.Forms.MouseEventHandler(toolStripTrackBarVideoPos_OnMouseDown);
		            toolStripTrackBarVideoPos.MouseUp += new System.Windows.Forms.MouseEventHandler(toolStripTrackBarVideoPos_OnMouseUp);
                    toolStripTrackBarVideoPos.MouseEnter += new EventHandler(toolStripTrackBarVideoPos_OnMouseEnter);

		            // The host goes directly after the play-forward button. If that button is
		            // last, for example at index 9 of 10 items, the new index equals Count and Add
		            // is used instead of Insert. If IndexOf returns -1, the index becomes 0 and
		            // the host is inserted first.
		            int index = toolStrip1.Items.IndexOf(toolStripButtonPlayForward);
	                toolStripTrackBarHost = new ToolStripControlHost(toolStripTrackBarVideoPos);
	                toolStripTrackBarHost.AutoSize = false;
	                toolStripTrackBarHost.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
	                toolStripTrackBarHost.ToolTipText = localize("MainToolTipPlayerSlider");
	                
	                index = index + 1;
	                if (index == toolStrip1.Items.Count)
	                {
		                toolStrip1.Items.Add(toolStripTrackBarHost);
	                }
	                else
	                {
	                	toolStrip1.Items.Insert(index, toolStripTrackBarHost);
	                }

	                // ok now proceed with init
	                
	                showImagePlayerControls(false); // we are not playing just yet
	                
	                enableGainControls(false);
	                // Preview rate defaults. _previewFps is overwritten by the saved value later,
	                // and the saved value is clamped there.
	                _previewFps = 15.0;
	                _previewFpsMax = 60.0;
	                _previewAbsoluteFpsMax = 60.0;
	                _previewDelay = 0;
	                _fpsPreviewDelay = 10000000;
	                // One timestamp is shared so that both last-update markers start at the same
	                // instant.
	                long ticksNow = DateTime.Now.Ticks;
	                _previewLastUpdate = ticksNow;
	                _fpsPreviewLastUpdate = ticksNow;
	                _monitorDisplayImage = "MONITOR DISPLAY IMAGE";
	                _monitorCameraImage = "MONITOR CAMERA IMAGE";
	
	                _showPreviewFpsButtons = true;
	                _showZoomButtons = true;
	                _showCameraFps = true;
	                _showPreviewFps = true;
	                _bShowCameraTemp = false;
	                
	                _showVideoRecButtons = true;
	                _neverShowVideoRec = false;
	                
					// _snapshotSettings is replaced by the saved settings further down; this
					// instance is used only if that line is not reached.
					_snapshotSettings = new SnapshotSettings();
	                String txtForFilter = localize("MainFileFilterAllFormats");
	                // A file dialog filter is a "description|patterns" sequence. The first pair
	                // combines all five extensions, and each later pair covers one format, for
	                // example "...|*.png".
	                _imageFileFilter = txtForFilter+"|*.bmp;*.jpg;*.tif;*.tiff;*.png|"
	                                 + localize("MainFormBitmapFiles")+" (*.bmp)|*.bmp|"
	                                 + localize("MainFormJpegFiles")+" (*.jpg)|*.jpg|"
	                                 + localize("MainFormTiffFiles")+" (*.tif,*.tiff)|*.tif;*.tiff|"
	                                 + localize("MainFormPngFiles")+"|*.png";

					_noCameraSelectedText = localize("ImagePanelNoCameraOpen"); 
					_waitingPictureText = localize("ImagePanelWaitingPic");
					_waitingTriggerText = localize("ImagePanelWaitingTrigger");
	                // Uses en-US with user overrides enabled (second argument true) as a fixed
	                // culture for formatting.
	                _cultureInfo = new System.Globalization.CultureInfo("en-US",true);
	                
	                AutoScroll = false;

					// Layout is suspended while the image panel is added. ResumeLayout(false)
					// further down resumes without forcing an immediate layout pass.
					this.SuspendLayout();

	                _capErrorCallback = new CaptureErrorCallback(onCaptureErrorCallback);
	                _capErrorHandler = new CaptureErrorHandler(onCaptureErrorHandler);
	                _exceptionMessageDelegate = new ExceptionMessageDelegate(onCaptureShowExceptionMessageHandler);
					
					statusBarUpdateHandler = new StatusBarUpdater(updateStatusBar);
					_statusBarPanelMouseText = "";
					_statusBarPanelVidRecText = "";

					// Downgrades a saved ring-buffer or pre/post-trigger RAM mode that is no
					// longer allowed. The bool it returns is not used here.
					adaptRamRecordOptionsToAllowedFeaturesState(_appConfig);
					_diagnosticsLog = openDiagnosticsLog();
					// The diagnostics log is saved right after it is opened, before the
					// temperature monitor and image panel are created.
					_diagnosticsLog.saveLog();
					_tempMonitor = new CameraTemperatureMonitor(_appConfig.loadCameraTemperatureLimitSettings(), _messages);

	                // The image panel gets the saved unit-grid menu flag, the grid HUD settings,
	                // the display FPS counter and the messages.
	                _imagePanel = new ImagePanel(_appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_UNIT_GRID, false),
	                                             _appConfig.loadGridHudSettings(),
	                                             true, // do create instrument HUD
	                                             _fpsDisplay, getMessageBundle());
					_imagePanel.Parent = this;
					_imagePanel.SetMouseMoved(new MouseMoved(mouseMoved));

					this._imagePanel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.imgPanelDoubleClick);
					this._imagePanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Form1_OnMouseClick);
					this._imagePanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
					this._imagePanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseUp);

					// Grid line settings are loaded before the menu check mark is read from the
					// panel, so the menu reflects the loaded state.
					_imagePanel.loadUserGridLineSettings(_appConfig);
					menuItemViewShowGrid.Checked = _imagePanel.isGridVisible();
					
					// security check ...
					if (!checkSecurity())
					{
						Log.log("Security check failed!");
						Environment.Exit(0);
						Application.Exit();
					}
					else
					{
						_registered = true;
					}
					
					// The X/Y grid buttons and their separator are removed entirely, not just
					// hidden, when the feature is not allowed.
					if (!_appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_XY_GRID_LINES, false))
					{
						toolStrip1.Items.Remove(toolStripButtonGridX);
						toolStrip1.Items.Remove(toolStripButtonGridY);
						toolStrip1.Items.Remove(toolStripSeparatorGrid);
					}
					
					_supportedCameras = AbstractCameraControll.getSupportedSystems();
					_snapshotSettings = _appConfig.GetSnapshotSettings();
					_appConfig.loadVideoRecSettings(); 
					// The saved media format is replaced by whatever validateMediaFormat returns
					// for the current WebM permission, and it is written back into the video
					// settings.
					bool allowWebM = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_WEBM_VIDEO, false); 
		            String savedMediaFormat = _appConfig.getVideoRecSettings().getMediaFormat();
					String validatedMediaFormat = VideoRecorder.validateMediaFormat(savedMediaFormat, allowWebM);
					_appConfig.getVideoRecSettings().setMediaFormat(validatedMediaFormat);
                    _calibrationSettings = _appConfig.loadCalibrationSettings();
                    _exportDialog = new ExportDialog(this, _messages.getMessageBundle());
 
 					_fullScreenCtrls = new FullScreenControls(this);

					_zoomFactor = _appConfig.loadZoomFactor();
					double loadedPreviewFps = _appConfig.loadPreviewFps();
					_previewFps = loadedPreviewFps;
					// A saved rate below 0.1, including 0 and negative values, is replaced by 1.0.
					// For example, a saved 0.05 gives a preview rate of 1.0.
					if (loadedPreviewFps < 0.1)
					{
					    _previewFps = 1.0;
					}
                    _imagePanel.SuspendLayout();
	                _imagePanel.SetZoomFactor((float)_zoomFactor);
					_imagePanel.AutoScroll = true;
					// With Dock set to Fill, docking overrides the Location and Size below.
					_imagePanel.Dock = System.Windows.Forms.DockStyle.Fill;
					_imagePanel.Location = new System.Drawing.Point(0, 42);
					_imagePanel.Name = "imagePanel";
					_imagePanel.Size = new System.Drawing.Size(1272, 623);
					_imagePanel.TabIndex = 7;
	
		            // The strips are removed and added again after the panel. This way they take
		            // their edges before the fill-docked panel takes the space that remains,
		            // instead of covering it.
		            this.Controls.Add(_imagePanel);
		            this.Controls.Remove(toolStrip1);
		            this.Controls.Add(toolStrip1);
		            this.Controls.Remove(statusStrip);
		            this.Controls.Add(statusStrip);
					
					_imagePanel.ResumeLayout(false);
					this.ResumeLayout(false);
	
					// Shows the zoom as a percentage; for example, a saved factor of 1.5 is shown
					// as "150".
					toolStripTextZoom.Text = _zoomFactor*100.0+"";
					initMultiToolbarControls();
					initViewMenuAndToolBarLastState(); // main win sizing dependent on toolbar and hud settings loaded above
					applyUiTheme();
					
					// The registration info item is shown and enabled only while on trial or when
					// registered.
					menuItemRegistrationInfo.Enabled = _trialPeriod.isOnTrialPeriod() || _trialPeriod.isRegistered();
					menuItemRegistrationInfo.Visible = _trialPeriod.isOnTrialPeriod() || _trialPeriod.isRegistered();

					// use last saved button state
					initBottomStatusBarLastState();

					// Called after the toolbar state is restored.
					initHikCaptureIlluminationFineTuningControls();

					_eventsEnabled = true;
	                // The video recorder is linked to the panel's grid draw cache, then registered
	                // through a static setter so the camera control classes can reach it.
	                _videoRecorder = new VideoRecorder(this, _messages.getMessageBundle());	
	                _videoRecorder.connectToGridDrawItemsCache(_imagePanel.getGridDrawItemsCache());                
					
					AbstractCameraControll.setVideoRecorder(_videoRecorder);
		        }
		        catch(Exception se)
		        {
		            // The exception is logged and the cursor reset, and construction carries on
		            // with the steps below.
		            Log.log("Exception init Form1 init", se);
		            Cursor = System.Windows.Forms.Cursors.Default;
		        }
				
				// This and the following steps run even if the inner try failed part way.
				toolStripTextBoxRecordTag.Text = _appConfig.getVideoRecSettings().getDirTag();

				// Set the preview image fps,
		        updatePreviewFps();
				
				// Load Start/Stop button images
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
				// The resource manager reads the Form1 resources into _images. The webcam button
				// then gets its placeholder image from them.
				_images.load(resources);
				// Load camera select button placeholder images
                toolStripButtonWebCam.Image = _images.getImgOpenWebCamInitialSmallImage();
				
				
				// Initialize the buttons and tool bars
				setRecButtonToolTip(RecordButtonState.RecordOff);
				setSrcCamButtonState(false);
				
				// create image player object
                _imagePlayer = new ImagePlayer(this, new ImageUpdate(imageUpdate), new ImageUpdateGetBitmap(imageUpdateGetBitmap));
                _imagePlayer.setPlaybackFrameRate(_previewFps);

				AnalysisManager analysisManager = AnalysisManager.getInstance();
				if (analysisManager != null) // null is error
				{
					// Without the analysis module, the analysis menu is disabled and the output
					// graph item is both disabled and hidden.
					if (!analysisManager.isAnalysisModuleLoaded())
					{
						menuItemImageAnalysis.Enabled = false;						
						menuItemOutputGraph.Enabled = false;						
						menuItemOutputGraph.Visible = false;						
					}
				}
				
                _pleaseWaitDialog = new ProgressDialog();
				
				Log.log("End init Form");

                // _registered becomes true only after checkSecurity passes inside the inner try.
                // If an exception was thrown before that point, the process exits here.
                if (!_registered)
                {
                    Environment.Exit(0);
                    Application.Exit();
                }
                _appConfig.numConversionUnitTest();
                // Applies saved calibration to the grid before the panel is set running.
                calibrateImagePanelGrid();
                _imagePanel.setRun(true);
                
                // A serial port failure is shown to the user but does not stop construction. This
                // also covers the exception that initializeSerialPortListener throws when opening
                // the port fails.
                try
                {
                	initializeSerialPortListener(_appConfig);
                }
                catch (Exception exc)
                {
                	_messages.showSerialPortError(getTopMostWindow(), exc);
                }
                
                // The toolbar direction and the large button state are restored from the menu
                // check marks set while the saved view state was loaded.
                doChangeMainToolBarDirection(menuItemViewVerticalButtons.Checked);
                conditionallyRestoreLargeButtonsState();
                _initDone = true;
                success = true;
			}
			finally
			{
				if (!success)
				{
					// Disposes the form's resources when construction fails before success is set.
					// The exception then keeps propagating to the caller.
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Registers every toolbar item after the preview FPS label as movable between the main and
		/// secondary strips. The constructor ignores the returned controller.
		/// </summary>
		private MultiToolbarController initMultiToolbarControls()
		{
			int startIndex = toolStrip1.Items.IndexOf(toolStripLabelPrevText); // prev FPS
			_multiToolbarController.addMovableControlsAfterGivenIndex(startIndex, toolStrip1.Items);

			return _multiToolbarController; // for chaining
		}

		private void initHikCaptureIlluminationFineTuningControls()
		{
		}

		/// <summary>
		/// Wraps the three media capture event handlers (user closed window, thread close begins,
		/// thread close complete) as delegates.
		/// </summary>
		private void initWinMediaCaptureDelegates()
		{
		    _mediaCaptureUserCloseDelegate = new MediaCaptureEvent(onMediaCaptureUserClosedWindowImpl);
		    _mediaCaptureThreadCloseBeginDelegate = new MediaCaptureEvent(onMediaCaptureThreadCloseBeginImpl);
		    _mediaCaptureThreadCloseCompleteDelegate = new MediaCaptureEvent(onMediaCaptureThreadCloseCompleteImpl);
		}

		/// <summary>
		/// Runs after the menu state is restored. It only acts when the large buttons menu item is
		/// checked, because the full-size images are needed before the buttons are resized.
		/// </summary>
		private void conditionallyRestoreLargeButtonsState()
		{
		    // restore image of large buttons is view menu has large buttons checked
			if (menuItemViewLargeButtons.Checked)
			{
				// render physical images, only because largebuttons are checked then the items are re-sized
				toolStripButtonStartStop.Image = _images.getImgButtonStart();
				toolStripButtonSrcFolder.Image = _images.getImgFolderOff();
				toolStripButtonSrcRam.Image = _images.getImgRamOff();

				// The toolbar is repainted at once only when it is visible.
				doChangeToolStripButtonSize(ButtonSize.Large);
				if (toolStrip1.Visible)
				{
				    toolStrip1.Invalidate();
				    toolStrip1.Update();
				}
			}
		}

		/// <summary>
		/// The log file goes in this instance's data directory and uses the CryptedBytes encoding,
		/// so separate instances keep separate logs.
		/// </summary>
		private DiagnosticLog openDiagnosticsLog()
		{
            const DiagnosticLog.Encoding preferedLogFormat = DiagnosticLog.Encoding.CryptedBytes;
			String aesLogFile = DiagnosticLog.getAesLogFullPathFileName(_appConfig.getProcInstanceDataFilesDirectory());
			return new DiagnosticLog(aesLogFile,  preferedLogFormat, getMessageBundle());
		}

		/// <summary>
		/// Title format: the localized program name with the brand replaced, a space and the
		/// major.minor version. For instance id 2 it becomes "&lt;name&gt; &lt;version&gt; -
		/// &lt;camera text&gt; 2"; for id 0 there is no suffix.
		/// </summary>
		public static string getProgramMainFormTitle(int procInstanceId, MessageBundle messages)
		{
			String title;
			title = Module1.ReplaceCaptureBrandName(messages.getLocalizedString("ProgramName"));

            Version ver = Version.getRunningProgramVersion();
            String titleVer = ver.getMajorMinorProgramVersion();
            // The version object is disposed if it supports IDisposable, once its text has been
            // taken.
            if (ver is IDisposable) ((IDisposable)ver).Dispose();
            title = title + " " + titleVer;
            
            // Programatically installed instances ...
            if (procInstanceId > 0)
            {
                title = title + " - " + messages.getLocalizedString("MainProgramTitlesCamera") + " " + procInstanceId;
            }
            
            return title;
		}
		
		/// <summary>
		/// A saved RAM mode that is not allowed is saved back as SinglePassRecord, and the method
		/// returns true. Single-pass mode, or an allowed mode, is left unchanged and the method
		/// returns false.
		/// </summary>
		private bool adaptRamRecordOptionsToAllowedFeaturesState(AppConfig config)
		{
			bool bSettingChanged = false;
			RamRecordingMode state = config.getRamRecordingMode(RamRecordingMode.SinglePassRecord);
	
			if (state == RamRecordingMode.ContinuosRingBuffer)
			{
			    if (!config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_RAM_RING_BUFFER_OPTION, false))
				{
					config.saveRamRecordingMode(RamRecordingMode.SinglePassRecord);
					bSettingChanged = true;
				} 
			}
			else if (state == RamRecordingMode.PreAndPostTriggerBufferRecord)
			{
				if (!config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_RAM_PRE_POST_BUFFER_OPTION, false))
				{
					config.saveRamRecordingMode(RamRecordingMode.SinglePassRecord);
					bSettingChanged = true;
				} 
			}
			
			return bSettingChanged;
		} 
		
		
		// Starts serial port listening and monitors to execute event handlers on serial port event occurrences
		private void initializeSerialPortListener(AppConfig config)
		{
			// The listener object always exists after this call, even when no port is opened. The
			// external control dialog relies on it to read the trigger policies.
			_serialPortListener = new SerialPortListener(250);
			SerialPortSettings settings = config.loadSerialPortSettings();
			
			// Always allow Start/Stop, but do not always allow recording related triggers
			if (!_bRecToolsAllowed)
			{
				settings.disableAllRecordingRelatedTriggers();
			}

			// The external control menu item is only ever made visible here, when either pre/post
			// RAM buffering or the start/stop button is allowed.
			if (_appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_RAM_PRE_POST_BUFFER_OPTION, false)
			 || _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_START_STOP_BUTTON, false) )
			{
                    menuItemExtControl.Visible = true;
			}
			
			// Create the listener delegates - must call them outside the Form Thread, i.e. from the SerialPortListener thread
			_serialPortRingIndDelegate = new SerialPortEventTriggerHandler(serialPortRingIndicatorTriggerEventImpl);
			_serialPortDsrPinDelegate = new SerialPortEventTriggerHandler(serialPortDsrPinTriggerEventImpl);
			_serialPortCtsPinDelegate = new SerialPortEventTriggerHandler(serialPortCtsPinTriggerEventImpl);
			
			// The port is opened only when at least one trigger remains enabled after the
			// recording triggers have been stripped. An open error is thrown with the localized
			// hint added, and the constructor catches it.
			if (settings.isAnySerialPortTriggersEnabled())
			{
				string openPortErr = _serialPortListener.openPort(this, settings, getMessageBundle());
				if (openPortErr != null) 
				{
					string errMsg = localize("MainErrorInvalidSerialSettings");
					throw new Exception(openPortErr+"\r\n\r\n"+errMsg);
				}
				
				// The external start/stop command count is set to 0 before monitoring begins.
				Interlocked.Exchange(ref _numberOfExternalStartStopCommands, 0);
				_serialPortListener.beginMonitoringEvents(getMessageBundle(), AbstractCameraControll.getLogWindow());
				String comPort = settings.getComPort();
				// Logs the policies the listener now holds, together with the COM port from the
				// settings.
				logNewSerialPortSettings(_serialPortListener.getPinTriggerPolicies(), comPort);
			}
			
		}
		
		
		private void menuItemExtControl_Click(Object sender, EventArgs e)
		{
		    
			// The dialog starts from the listener's current trigger policies.
			ExternalControlSettingsDialog extControlSettingsDlg = new ExternalControlSettingsDialog(_serialPortListener.getPinTriggerPolicies(), _messages.getMessageBundle());
			extControlSettingsDlg.StartPosition = getDialogStartPos();
			DialogResult res = extControlSettingsDlg.ShowDialog(getTopMostWindow());
			if (res == DialogResult.OK)
			{
				// Save, close then reopen serial port with new options
				SerialPortTriggers triggerOptions = extControlSettingsDlg.getSelectedTriggerOptions();
				String selectedCom = extControlSettingsDlg.getSelectedComPort();
				// The new settings are built from the dialog's choices. The recording triggers are
				// stripped before saving whenever recording tools are not allowed.
				SerialPortSettings newSettings = new SerialPortSettings(triggerOptions, selectedCom);
				if (!_bRecToolsAllowed)
				{
					newSettings.disableAllRecordingRelatedTriggers();
				}
				 
				_appConfig.saveSerialPortSettings(newSettings);
				// The port is always closed before it is reopened, whether or not the new settings
				// enable anything.
				_serialPortListener.closePort();
				
				// The listener thread gets the trigger regardless of settings state or port open state
				// so we need to reset number of events so we do not apply a trigger that has since been
				// disabled
				Interlocked.Exchange(ref _numberOfExternalStartStopCommands, 0);

				// comNotSelected is true when the chosen COM value is not an enabled port. It also
				// becomes true below when opening the port fails.
				bool comNotSelected = !SerialPortSettings.isComPortSetToEnabled(selectedCom);
				if (!comNotSelected)
				{
					// Load serial port settings from app config
					SerialPortSettings serialSettings = _appConfig.loadSerialPortSettings();
					if (!_bRecToolsAllowed)
					{
						serialSettings.disableAllRecordingRelatedTriggers();
					}
				
					// Only open the port if at least one trigger is enabled
					if (serialSettings.isAnySerialPortTriggersEnabled())
					{
						string openPortErr = _serialPortListener.openPort(this, serialSettings, getMessageBundle());
						if (openPortErr != null)
						{
							String errMsg = localize("MainErrorInvalidSerialSettings");
						    _messages.showSerialPortError(getTopMostWindow(), openPortErr+"\r\n\r\n"+errMsg);
							// On an open error the port is closed again and treated as not
							// selected, and that decides the start/stop button state below.
							_serialPortListener.closePort(); // revert to disabled if error
							comNotSelected = true;
						}
						else
						{
							_serialPortListener.beginMonitoringEvents(getMessageBundle(), AbstractCameraControll.getLogWindow());
						}
					}
				}
				
				
				// Logs the dialog's trigger options as chosen, before any recording restriction is
				// applied.
				logNewSerialPortSettings(triggerOptions, selectedCom);
				
				if (toolStripButtonStartStop.Visible)
				{
				    // The camera is treated as paused unless a port is selected and the DSR
				    // trigger is not disabled. For example, COM selected with DSR disabled keeps
				    // camPauseState true.
				    bool camPauseState = true;
				    if (!comNotSelected && triggerOptions.getDsrPinTrigger() != SerialEventTriggerPolicy.kDisabled)
				    {
				        camPauseState = false;
				    }
				    
					toolStripButtonStartStop.Enabled = isCanStartStopButtonEnabled(camPauseState);
				}

                // Camera run state, record button state and record button graphics are brought in
                // line with the new external signals after every OK.
                syncCameraRunStateToExternalStartStopState();
                syncRecordButtonStateToExternalRecordSignalState();
				syncRecordButtonGraphicsToRecordingState();
			}
			
			if (extControlSettingsDlg != null)
			{
				extControlSettingsDlg.Dispose();
			}
		}
		
		
		private void logNewSerialPortSettings(SerialPortTriggers triggers, string comPort)
		{
			AbstractCameraControll.logMsg("Serial Port: COM = "+comPort);
			AbstractCameraControll.logMsg("Serial Port: New RI ram record trigger = "+triggers.getRingIndicatorPinTrigger());
			AbstractCameraControll.logMsg("Serial Port: New DSR start/stop trigger = "+triggers.getDsrPinTrigger());
			AbstractCameraControll.logMsg("Serial Port: New CTS rec button trigger = "+triggers.getCtsPinTrigger());
		}
		
		/// <summary>
		/// Runs only when calibration is allowed and has been done at least once. Both label
		/// precisions are clamped to 0..3, so a saved 5 becomes 3 and -1 becomes 0.
		/// </summary>
		private void calibrateImagePanelGrid()
		{
			if (_appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_CALIBRATION, false)
			 && _appConfig.isEnabled(AppConfig.CALIBRATION_DONE_AT_LEAST_ONCE, false))
			{
				GridSettings gridSettings = new GridSettings();
				gridSettings.setUnitLabel(_calibrationSettings.getUnit());
				gridSettings.setGridUnitSpacingX(_calibrationSettings.getGridSpacingInUnits());
				gridSettings.setGridUnitSpacingY(_calibrationSettings.getGridSpacingInUnits());
                int numDecimals;
                double pixelsPerUnitX;
                double pixelsPerUnitY;
                
				numDecimals = _calibrationSettings.getLabelsDecimalPrecision();
				numDecimals = Math.Min(numDecimals, 3); // does not apply to ints anyway
				numDecimals = Math.Max(numDecimals, 0);
				gridSettings.setNumOfLabelValueDecimals(numDecimals);

                numDecimals = _calibrationSettings.getLinesLabelDecimalPrecision();
				numDecimals = Math.Min(numDecimals, 3); // does not apply to ints anyway
				numDecimals = Math.Max(numDecimals, 0);
				gridSettings.setNumOfGuideLineLabelDecimals(numDecimals);

				// Measurement mode divides measured pixels by units: 200 pixels over 50 units
				// gives 4 pixels per unit. Fixed mode inverts units per pixel: 0.25 units per
				// pixel gives 1/0.25 = 4.
				if (_calibrationSettings.getMode() == CalibrationSettings.Mode.Measurement)
				{
					double measurePixels, measureUnits;
					measurePixels = _calibrationSettings.getMeasureHorizontalPixels();
					measureUnits = _calibrationSettings.getMeasureHorizontalUnits();
					pixelsPerUnitX = measurePixels / measureUnits;

					measurePixels = _calibrationSettings.getMeasureVerticalPixels();
					measureUnits = _calibrationSettings.getMeasureVerticalUnits();
					pixelsPerUnitY = measurePixels / measureUnits;
				}
				else // fixed abs
				{
				    pixelsPerUnitX = 1.0/_calibrationSettings.getHorizontalPixelEqualsUnits();
				    pixelsPerUnitY = 1.0/_calibrationSettings.getVerticalPixelEqualsUnits();
				}

				gridSettings.setXUnitInPixels(pixelsPerUnitX);
				gridSettings.setYUnitInPixels(pixelsPerUnitY);

				// The same spacing is used for X and Y, while the pixel scale can differ per axis.
				_imagePanel.setAndUpdateGridSettings(gridSettings);
			}
		}

		/// <summary>
		/// The title is always set. Only instances 1 and 2 get a different icon, loaded from the
		/// module by an integer resource id cast to a pointer, as the Win32 LoadIcon call accepts.
		/// Any other id, or a failed load, keeps the current icon.
		/// </summary>
		private unsafe void applyProgramInstanceUiModifications(int procInstanceId)
		{
			Text = getProgramMainFormTitle(procInstanceId, _messages.getMessageBundle());

            if (procInstanceId > 0)
            {
                HINSTANCE__* hInstance = Module1.GetModuleHandleA(null);
                Icon icon = null;
                if (procInstanceId == 1)
                {
                    HICON__* iconId = Module1.LoadIconA(hInstance, (sbyte*)103);
                    if (iconId != null)
                    {
                        IntPtr hIcon = new IntPtr(iconId);
                        icon = Icon.FromHandle(hIcon);
                    }
                }
                else if (procInstanceId == 2)
                {
                    HICON__* iconId = Module1.LoadIconA(hInstance, (sbyte*)104);
                    if (iconId != null)
                    {
                        IntPtr hIcon = new IntPtr(iconId);
                        icon = Icon.FromHandle(hIcon);
                    }
                }
                if (icon != null) Icon = icon;
            }

		}

		private void applyUiTheme()
		{
		
		    // An empty colour in the config means no theme, and the defaults are kept.
		    Color themeColor =  _appConfig.getUiBackgroundColor();
		    if (!themeColor.IsEmpty)
		    {
		        applyColorTheme(themeColor);
		    }
		
		}

		/// <summary>
		/// Form and panel use the given colour. The status strip gets a lighter shade made by
		/// adding 15 to each channel, capped at 255: for example, (250,100,0) becomes (255,115,15).
		/// </summary>
		private void applyColorTheme(Color color)
		{
		    uint red = (uint)color.R + 15u;
		    if (red > 255u) red = 255u;
		    uint green = (uint)color.G + 15u;
		    if (green > 255u) green = 255u;
		    uint blue = (uint)color.B + 15u;
		    if (blue > 255u) blue = 255u;
		    Color lighterColor = Color.FromArgb((int)red, (int)green, (int)blue);
		    this.BackColor = color;
		    this._imagePanel.BackColor = color;
		    this.statusStrip.BackColor = lighterColor;
		    ToolStripProfessionalRenderer renderer = new ToolStripProfessionalRenderer(new CustomColorTable());
		    // The toolbar back colour is cleared and a professional renderer with the custom
		    // colour table is set, so the renderer decides the toolbar's colours.
		    this.toolStrip1.BackColor = Color.Empty;
		    this.toolStrip1.Renderer = renderer;
		}
	
	}
}
