/*
 * Restores the main window's view menu, toolbar and status bar from stored configuration, and on
 * exit writes the user's view choices back and shuts down the camera.
 * initViewMenuAndToolBarLastState first reads the permission flags (the _b…Allowed fields) from
 * _appConfig. It then combines each flag with the stored checked state of the matching menu item
 * to decide what is enabled, visible and shown. initBottomStatusBarLastState reads the
 * _bRecToolsAllowed flag that the first method sets. SaveStateAndRelease writes the checked states
 * of those same menu items back, then closes the camera and releases the shared camera controls
 * and the analysis manager instance.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Net.Http;
using System.Timers;
using System.Windows.Forms;

namespace IXVAVIO
{
	public partial class Form1 : Form, IMainFormUI, IChartMainWin, IRamRecorderEvents, IVideoExporterEvents, ISerialPortEvents, IGridLineContextMenuAdapter, IFullScreenActions, IHistogramWindowEvents, IAutoDeleteEvents, IWinMediaCaptureEvents
	{
		/// <summary>
		/// Settings come in two layers. TOOLS_CTRL_ALLOW_* keys decide whether a feature may appear
		/// at all, and MENU_ITEM_VIEW_* keys hold the user's last on/off choice for it. Each
		/// isEnabled call passes a default: true for most features, false for XY grid lines,
		/// calibration, the start/stop button and camera temperature.
		/// </summary>
		private void initViewMenuAndToolBarLastState()
		{
			_bToolbarAllowed = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_TOOLBAR, true);
			_bStatusbarAllowed = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_STATUSBAR, true);
			_bZoomToolsAllowed = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_ZOOM, true);
			_bPreviewFpsToolsAllowed = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_PREVIEW_FPS, true);
			_bRecToolsAllowed = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_VIDEO_REC, true);
			// Analysis tools are forced off whatever the config says, which matches the removal of
			// the analysis menu entries further down.
			_bAnalysisToolsAllowed = false;
			_bVideoSourcesAllowed = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_VIDEO_SOURCES, true);
			_bXyLinesAllowed = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_XY_GRID_LINES, false);
			_bCalibrationAllowed = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_CALIBRATION, false);
			_bStartStopButtonAllowed = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_START_STOP_BUTTON, false);
			_bShowCameraTemp = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_CAMERA_TEMP_ON_STATUS_BAR, false);
			_bGainInToolbarAllowed = _appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_GAIN_IN_TOOLBAR, true);
			// The snapshot button is hidden if the config turns it off or if recording tools are
			// not allowed.
			if (!_appConfig.isShowSnapshotButton() || !_bRecToolsAllowed)
			{
				toolStripButtonSnapshot.Enabled = false;
				toolStripButtonSnapshot.Visible = false;
			}
			menuItemViewShowCameraFps.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_CAMERA_FPS, true);
			// The cached _showCameraFps and _showPreviewFps values set the visibility of
			// statusLabelFps and statusLabelViewFps near the end of this method.
			_showCameraFps = menuItemViewShowCameraFps.Checked;
			menuItemViewShowPreviewFps.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_PREVIEW_FPS, true);
			_showPreviewFps = menuItemViewShowPreviewFps.Checked;
			menuItemViewShowStatusbar.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_STATUSBAR, true);
			// Enabled follows the permission only, while Visible follows the user's choice and
			// applies only when the permission is granted.
			statusStrip.Enabled = _bStatusbarAllowed;
			if (_bStatusbarAllowed)
			{
				statusStrip.Visible = menuItemViewShowStatusbar.Checked;
				// With the status bar hidden, the FPS menu entries are greyed out because toggling
				// them would have no visible effect.
				if (!menuItemViewShowStatusbar.Checked)
				{
					menuItemViewShowCameraFps.Enabled = false;
					menuItemViewShowPreviewFps.Enabled = false;
				}
			}
			else
			{
				// When the status bar is not allowed, the menu entries are hidden as well, not
				// just disabled.
				menuItemViewShowStatusbar.Visible = false;
				menuItemViewShowCameraFps.Visible = false;
				menuItemViewShowPreviewFps.Visible = false;
				statusStrip.Visible = false;
			}
			menuItemViewLargeButtons.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_LARGE_BUTTONS, false);
			menuItemViewVerticalButtons.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_VERTICAL_BUTTONS, false);
			menuItemViewShowToolbar.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_TOOLBAR, true);
			toolStrip1.Enabled = _bToolbarAllowed;
			// With the toolbar forbidden, every toolbar-related entry is disabled and hidden.
			// Their checked states are still loaded from config so that SaveStateAndRelease writes
			// the stored values back unchanged instead of defaults.
			if (!_bToolbarAllowed)
			{
				toolStrip1.Visible = false;
				menuItemViewShowToolbar.Visible = false;
				menuItemViewShowToolbar.Enabled = false;
				menuItemViewShowPreviewFpsButtons.Enabled = false;
				menuItemViewShowZoomTools.Enabled = false;
				menuItemViewShowVideoRecording.Enabled = false;
				menuItemViewShowVideoAnalysis.Enabled = false;
				menuItemOutputGraph.Enabled = false;
				menuItemViewShowSources.Enabled = false;
				menuItemShowFpsTune.Enabled = false;
				menuItemShowMaxROI.Enabled = false;
				menuItemShowSyncDelay.Enabled = false;
				menuItemViewShowWebCam.Enabled = false;
				menuItemViewLargeButtons.Enabled = false;
				menuItemViewVerticalButtons.Enabled = false;
				menuItemCloudUpload.Enabled = false;
				menuItemViewShowPreviewFpsButtons.Visible = false;
				menuItemViewShowZoomTools.Visible = false;
				menuItemViewShowVideoRecording.Visible = false;
				menuItemViewShowVideoAnalysis.Visible = false;
				menuItemViewShowSources.Visible = false;
				menuItemShowFpsTune.Visible = false;
				menuItemShowMaxROI.Visible = false;
				menuItemShowSyncDelay.Visible = false;
				menuItemViewShowWebCam.Visible = false;
				menuItemCloudUpload.Visible = false;
				menuItemViewShowPreviewFpsButtons.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_PREVIEW_FPS_BUTTON, true);
				menuItemViewShowZoomTools.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_ZOOM_TOOL, true);
				menuItemViewShowVideoRecording.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_RECORD_CONTROLS, true);
				menuItemViewShowVideoAnalysis.Checked = false;
				menuItemShowFpsTune.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_CAMERA_FPS_TUNE, false);
				menuItemShowSyncDelay.Checked = _appConfig.isEnabled(AppConfig.CAM_SHOW_SYNC_DELAY_CONTROLS_UI, false);
				menuItemShowMaxROI.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_MAX_ROI, true);
			}
			else
			{
				// Each toolbar group below follows the same pattern. The checked state is loaded
				// first. If the group is allowed, its buttons are shown per that state and its
				// menu entry is greyed out when the toolbar is hidden. Otherwise the entry and
				// buttons are hidden. Example: zoom allowed, stored zoom true, toolbar hidden
				// calls showZoomButtons(true) but disables menuItemViewShowZoomTools.
				toolStrip1.Visible = menuItemViewShowToolbar.Checked;
				menuItemViewShowPreviewFpsButtons.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_PREVIEW_FPS_BUTTON, true);
				if (_bPreviewFpsToolsAllowed)
				{
					showPreviewFpsButtons(menuItemViewShowPreviewFpsButtons.Checked);
					if (!menuItemViewShowToolbar.Checked)
					{
						menuItemViewShowPreviewFpsButtons.Enabled = false;
					}
				}
				else
				{
					menuItemViewShowPreviewFpsButtons.Enabled = false;
					menuItemViewShowPreviewFpsButtons.Visible = false;
					showPreviewFpsButtons(false);
				}
				menuItemViewShowZoomTools.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_ZOOM_TOOL, true);
				if (_bZoomToolsAllowed)
				{
					showZoomButtons(menuItemViewShowZoomTools.Checked);
					if (!menuItemViewShowToolbar.Checked)
					{
						menuItemViewShowZoomTools.Enabled = false;
					}
					// The full-screen zoom option is read from config only when zoom tools are
					// allowed; otherwise it is forced unchecked below.
					menuItemShowZoomInFullScreen.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_ZOOM_UI_IN_FULLSCREEN, true);
				}
				else
				{
					menuItemViewShowZoomTools.Enabled = false;
					menuItemViewShowZoomTools.Visible = false;
					menuItemShowZoomInFullScreen.Enabled = false;
					menuItemShowZoomInFullScreen.Visible = false;
					menuItemShowZoomInFullScreen.Checked = false;
					showZoomButtons(false);
				}
				// The max ROI button has no permission flag, so its visibility follows the checked
				// state alone and its menu entry is enabled only while the toolbar is shown.
				menuItemShowMaxROI.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_MAX_ROI, true);
				menuItemShowMaxROI.Enabled = menuItemViewShowToolbar.Checked;
				toolStripButtonMaxROI.Visible = menuItemShowMaxROI.Checked;
				menuItemFullScreenFit.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_AUTOFIT_FULLSCREEN, false);
				menuItemViewShowVideoRecording.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_RECORD_CONTROLS, true);
				if (_bRecToolsAllowed)
				{
					showVideoRecordAndTriggerButtons(menuItemViewShowVideoRecording.Checked);
					if (!menuItemViewShowToolbar.Checked)
					{
						menuItemViewShowVideoRecording.Enabled = false;
					}
				}
				else
				{
					// Without recording permission, the recording and snapshot settings, Save As,
					// and the RAM source button are hidden too, not only the toolbar recording
					// buttons.
					menuItemSettingsVideoRec.Enabled = false;
					menuItemSettingsVideoRec.Visible = false;
					menuItemViewShowVideoRecording.Enabled = false;
					menuItemViewShowVideoRecording.Visible = false;
					showVideoRecordAndTriggerButtons(false);
					menuItemSettingsSnapshot.Enabled = false;
					menuItemSettingsSnapshot.Visible = false;
					menuItemSaveAs.Enabled = false;
					menuItemSaveAs.Visible = false;
					toolStripButtonSrcRam.Enabled = false;
					toolStripButtonSrcRam.Visible = false;
				}
				// The analysis entries are disabled and then removed from their parent menus, so
				// they never appear in this branch.
				menuItemImageAnalysis.Enabled = false;
				menuItemViewShowVideoAnalysis.Enabled = false;
				menuItemViewShowVideoAnalysis.Visible = false;
				menuItemSettings.MenuItems.Remove(menuItemImageAnalysis);
				menuItemView.MenuItems.Remove(menuItemViewShowVideoAnalysis);
				menuItemView.MenuItems.Remove(menuItemOutputGraph);
				menuItemView.MenuItems.Remove(menuItemAnalysisSpacer);
				menuItemViewShowSources.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_VIDEO_SOURCES, true);
				if (_bVideoSourcesAllowed)
				{
					showVideoSourceControls(menuItemViewShowSources.Checked);
					if (!menuItemViewShowToolbar.Checked)
					{
						menuItemViewShowSources.Enabled = false;
					}
				}
				else
				{
					menuItemViewShowSources.Enabled = false;
					menuItemViewShowSources.Visible = false;
					showVideoSourceControls(false);
				}
				menuItemShowFpsTune.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_CAMERA_FPS_TUNE, false);
				menuItemShowFpsTune.Enabled = menuItemViewShowToolbar.Checked;
				menuItemShowSyncDelay.Checked = _appConfig.isEnabled(AppConfig.CAM_SHOW_SYNC_DELAY_CONTROLS_UI, false);
				menuItemShowSyncDelay.Enabled = menuItemViewShowToolbar.Checked;
				menuItemViewLargeButtons.Enabled = menuItemViewShowToolbar.Checked;
				menuItemViewVerticalButtons.Enabled = menuItemViewShowToolbar.Checked;
				// Cloud upload is hidden here only when the config disables it; in the
				// toolbar-forbidden branch it is already hidden.
				if (!_appConfig.isCloudUploadEnabled())
				{
					menuItemCloudUpload.Enabled = false;
					menuItemCloudUpload.Visible = false;
				}
			}
			if (!isUserManualAvailable())
			{
				menuItemUserManual.Enabled = false;
				menuItemUserManual.Visible = false;
			}
			if (!_bCalibrationAllowed)
			{
				menuItemSettingsCalibration.Enabled = false;
				menuItemSettingsCalibration.Visible = false;
			}
			if (!_bXyLinesAllowed)
			{
				menuItemGridProps.Enabled = false;
				menuItemGridProps.Visible = false;
			}
			// The grid check mark mirrors the image panel's current state rather than a stored
			// setting.
			menuItemViewShowGrid.Checked = _imagePanel.isGridVisible();
			// The start/stop button always starts disabled; the permission flag controls only
			// whether it is visible.
			toolStripButtonStartStop.Enabled = false;
			toolStripButtonStartStop.Visible = _bStartStopButtonAllowed;
			// The same value is applied to both the menu check mark and the image panel so the two
			// agree from the start.
			bool rotate90Degrees = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_ROTATE_90_DEG, false);
			menuItemViewRotate90Degrees.Checked = rotate90Degrees;
			_imagePanel.setRotate90Degrees(rotate90Degrees);
			if (_bShowCameraTemp)
			{
				// The temperature label starts with empty text and is made visible only when the
				// camera temperature option is allowed.
				statusLabelCamTemp.Text = "";
				statusLabelCamTemp.Visible = true;
			}
			statusLabelFps.Visible = _showCameraFps;
			statusLabelViewFps.Visible = _showPreviewFps;
			// Refresh repaints the status strip after the label visibility changes above.
			statusStrip.Refresh();
			menuItemViewShowWebCam.Checked = _appConfig.isEnabled(AppConfig.MENU_ITEM_VIEW_SHOW_WEB_CAMERA, false);
			// The web camera entry is enabled only when it is allowed and the toolbar is shown.
			if (!_appConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_WEB_CAMERA, true))
			{
				menuItemViewShowWebCam.Visible = false;
				menuItemViewShowWebCam.Enabled = false;
			}
			else
			{
				menuItemViewShowWebCam.Enabled = menuItemViewShowToolbar.Checked;
			}
			// If the menu entry ended up disabled, the toolbar button and its separator are hidden
			// even when checked. Otherwise the separator mirrors the button's visibility.
			if (!menuItemViewShowWebCam.Enabled)
			{
				toolStripButtonWebCam.Enabled = false;
				toolStripButtonWebCam.Visible = false;
				toolStripSepWebCam.Visible = false;
			}
			else
			{
				toolStripButtonWebCam.Visible = menuItemViewShowWebCam.Checked;
				toolStripSepWebCam.Visible = toolStripButtonWebCam.Visible;
			}
			// Gain controls depend on the permission flag only; there is no stored user choice for
			// them.
			showGainControls(_bGainInToolbarAllowed);
		}

		/// <summary>
		/// When recording is not allowed, this removes the record label's border and hides the RAM
		/// label and progress bar.
		/// </summary>
		private void initBottomStatusBarLastState()
		{
			if (!_bRecToolsAllowed)
			{
				statusLabelRecord.BorderSides = ToolStripStatusLabelBorderSides.None;
				statusLabelRAM.Visible = false;
				statusProgressBar.Visible = false;
			}
		}

		/// <summary>
		/// The camera-temperature poll timer and reconnect watchdog are stopped first, before the
		/// settings are saved and the camera is closed.
		/// </summary>
		private void SaveStateAndRelease()
		{
			stopCameraTempPollTimer();
			stopCameraReConnectWatchDog();
			// Without a config object, saving is skipped, but the camera is still closed and
			// released below.
			if (_appConfig != null)
			{
				// Convert.ToString on a bool gives "True" or "False", so ToLower stores "true" or
				// "false".
				_appConfig.WriteSetting(AppConfig.MENU_ITEM_VIEW_SHOW_CAMERA_FPS, Convert.ToString(menuItemViewShowCameraFps.Checked).ToLower(), null, true);
				_appConfig.WriteSetting(AppConfig.MENU_ITEM_VIEW_SHOW_PREVIEW_FPS, Convert.ToString(menuItemViewShowPreviewFps.Checked).ToLower(), null, true);
				_appConfig.WriteSetting(AppConfig.MENU_ITEM_VIEW_SHOW_STATUSBAR, Convert.ToString(menuItemViewShowStatusbar.Checked).ToLower(), null, true);
				_appConfig.WriteSetting(AppConfig.MENU_ITEM_VIEW_SHOW_TOOLBAR, Convert.ToString(menuItemViewShowToolbar.Checked).ToLower(), null, true);
				_appConfig.WriteSetting(AppConfig.MENU_ITEM_VIEW_SHOW_ZOOM_TOOL, Convert.ToString(menuItemViewShowZoomTools.Checked).ToLower(), null, true);
				_appConfig.WriteSetting(AppConfig.MENU_ITEM_VIEW_SHOW_PREVIEW_FPS_BUTTON, Convert.ToString(menuItemViewShowPreviewFpsButtons.Checked).ToLower(), null, true);
				_appConfig.WriteSetting(AppConfig.MENU_ITEM_VIEW_RECORD_CONTROLS, Convert.ToString(menuItemViewShowVideoRecording.Checked).ToLower(), null, true);
				_appConfig.WriteSetting(AppConfig.MENU_ITEM_VIEW_ANALYSIS_TOOLS, Convert.ToString(menuItemViewShowVideoAnalysis.Checked).ToLower(), null, true);
				_appConfig.WriteSetting(AppConfig.MENU_ITEM_VIEW_VIDEO_SOURCES, Convert.ToString(menuItemViewShowSources.Checked).ToLower(), null, true);
				// The remaining values are saved through dedicated AppConfig methods rather than
				// WriteSetting.
				_appConfig.saveRotate90Degrees(menuItemViewRotate90Degrees.Checked);
				_appConfig.saveZoomFactor(_zoomFactor);
				_appConfig.savePreviewFps(_previewFps);
				_appConfig.saveShowCameraFpsTuneControls(menuItemShowFpsTune.Checked);
				_appConfig.saveShowCameraSyncDelayControlsUi(menuItemShowSyncDelay.Checked);
				_appConfig.saveShowMaxRoiButton(menuItemShowMaxROI.Checked);
				_appConfig.saveShowLargeButtons(menuItemViewLargeButtons.Checked);
				_appConfig.saveShowVerticalButtons(menuItemViewVerticalButtons.Checked);
				_appConfig.saveShowWebCameraButton(menuItemViewShowWebCam.Checked);
			}
			// The field is copied to a local so the null check and the CloseCameraFull call use
			// the same reference.
			AbstractCameraControll camControll = _camControll;
			if (camControll != null)
			{
				camControll.CloseCameraFull();
			}
			// This static release and the analysis manager release run even when no camera
			// instance existed.
			AbstractCameraControll.ReleaseCameraControls();
			AnalysisManager.releaseInstance();
		}
	}
}
