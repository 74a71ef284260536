/*
 * Builds the main window's menus, toolbars, status bar, context menus, timers and icon picture
 * boxes, applies resource text and images, and wires events to handlers elsewhere in the class.
 */
#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
#endregion
namespace IXVAVIO
{
    public partial class Form1 : System.Windows.Forms.Form,IMainFormUI,IChartMainWin,IRamRecorderEvents,IVideoExporterEvents,
        ISerialPortEvents,IGridLineContextMenuAdapter,IFullScreenActions,IHistogramWindowEvents,IAutoDeleteEvents
        ,IWinMediaCaptureEvents 

    {
       
        /// <summary>
        /// Layout stays suspended and picture boxes stay in BeginInit until the end, so layout runs
        /// once after all resource settings are applied; menu Index values follow each AddRange
        /// order.
        /// </summary>
        protected
            void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItemFile = new System.Windows.Forms.MenuItem();
            this.menuItemOpenCamera = new System.Windows.Forms.MenuItem();
            this.menuItemCloseCamera = new System.Windows.Forms.MenuItem();
            this.menuItemOpenImage = new System.Windows.Forms.MenuItem();
            this.menuItemSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.menuItemView = new System.Windows.Forms.MenuItem();
            this.menuItemViewLargeButtons = new System.Windows.Forms.MenuItem();
            this.menuItemViewVerticalButtons = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowToolbar = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowSources = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowVideoRecording = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowWebCam = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowZoomTools = new System.Windows.Forms.MenuItem();
            this.menuItemShowMaxROI = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowPreviewFpsButtons = new System.Windows.Forms.MenuItem();
            this.menuItemShowFpsTune = new System.Windows.Forms.MenuItem();
            this.menuItemShowSyncDelay = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowVideoAnalysis = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowStatusbar = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowCameraFps = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowPreviewFps = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItemOutputGraph = new System.Windows.Forms.MenuItem();
            this.menuItemShowHistogram = new System.Windows.Forms.MenuItem();
            this.menuItemAnalysisSpacer = new System.Windows.Forms.MenuItem();
            this.menuItemViewShowGrid = new System.Windows.Forms.MenuItem();
            this.menuItemViewRotate90Degrees = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemFullscreen = new System.Windows.Forms.MenuItem();
            this.menuItemFullScreenFit = new System.Windows.Forms.MenuItem();
            this.menuItemShowZoomInFullScreen = new System.Windows.Forms.MenuItem();
            this.menuItemSettings = new System.Windows.Forms.MenuItem();
            this.menuItemSettingsSnapshot = new System.Windows.Forms.MenuItem();
            this.menuItemSettingsVideoRec = new System.Windows.Forms.MenuItem();
            this.menuItemSettingsCamera = new System.Windows.Forms.MenuItem();
            this.menuItemImgAdjustment = new System.Windows.Forms.MenuItem();
            this.menuItemSettingsCalibration = new System.Windows.Forms.MenuItem();
            this.menuItemImageAnalysis = new System.Windows.Forms.MenuItem();
            this.menuItemGridProps = new System.Windows.Forms.MenuItem();
            this.menuItemExtControl = new System.Windows.Forms.MenuItem();
            this.menuItemCloudUpload = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemUserManual = new System.Windows.Forms.MenuItem();
            this.menuItemRegistrationInfo = new System.Windows.Forms.MenuItem();
            this.menuItemChangeLang = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonStartStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabelSrc = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonSrcCam = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSrcFolder = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSrcRam = new System.Windows.Forms.ToolStripButton();
            this.toolStripSepRecord = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonSnapshot = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonVideoRec = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonTrigger = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBoxRecordTag = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSepWebCam = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonWebCam = new System.Windows.Forms.ToolStripButton();
            this.toolStripSepZoom = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonZoomMinus = new System.Windows.Forms.ToolStripButton();
            this.toolStripTextZoom = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabelPercent = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonZoomPlus = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonZoom100 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonZoomFit = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMaxROI = new System.Windows.Forms.ToolStripButton();
            this.toolStripSepPreview = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelPrevText = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonPreviewMinus = new System.Windows.Forms.ToolStripButton();
            this.toolStripTextFps = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonPreviewPlus = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPreviewMax = new System.Windows.Forms.ToolStripButton();
            this.toolStripSepGain = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelGain = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonGainMinus = new System.Windows.Forms.ToolStripButton();
            this.toolStripTextBoxGain = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonGainPlus = new System.Windows.Forms.ToolStripButton();
            this.toolStripSepFpsTune = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelFpsTune = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonFpsTuneMinus = new System.Windows.Forms.ToolStripButton();
            this.toolStripTextBoxFpsTune = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonFpsTunePlus = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorSyncDelay = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelSyncDelay = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonSyncMinus = new System.Windows.Forms.ToolStripButton();
            this.toolStripTextBoxSyncDelay = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonSyncPlus = new System.Windows.Forms.ToolStripButton();
            this.toolStripSepPlayer = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonPlayBackward = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPrev = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPause = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNext = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPlayForward = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonExport = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorGrid = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonGridX = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonGridY = new System.Windows.Forms.ToolStripButton();
            this.pictureBoxRecOn = new System.Windows.Forms.PictureBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabelRes = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabelMouse = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabelFps = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabelViewFps = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabelCamTemp = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabelRecord = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabelRAM = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.statusLabelSep = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusAutoDelImg = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabelAutoDelAnim = new System.Windows.Forms.ToolStripStatusLabel();
            this.pictureBoxCamOn = new System.Windows.Forms.PictureBox();
            this.pictureBoxFolderOpen = new System.Windows.Forms.PictureBox();
            this.pictureBoxRamOn = new System.Windows.Forms.PictureBox();
            this.startupTimer = new System.Windows.Forms.Timer(this.components);
            this.contextMenuGridLines = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.unlockLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lockLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBoxTrigger = new System.Windows.Forms.PictureBox();
            this.timerCameraReConnect = new System.Windows.Forms.Timer(this.components);
            this.pictureBoxStopButton = new System.Windows.Forms.PictureBox();
            this.timerCamTempUpdate = new System.Windows.Forms.Timer(this.components);
            this.pictureBoxTrashCan = new System.Windows.Forms.PictureBox();
            this.pictureBoxFolder = new System.Windows.Forms.PictureBox();
            this.timerFpsUpdate = new System.Windows.Forms.Timer(this.components);
            this.timerTrialCheck = new System.Windows.Forms.Timer(this.components);
            this.timerDelayedClose = new System.Windows.Forms.Timer(this.components);
            this.timerGainUpdate = new System.Windows.Forms.Timer(this.components);
            this.contextMenuRoiZoom = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.zoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.roiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.maxROIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cancelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timerSyncDelayUpdate = new System.Windows.Forms.Timer(this.components);
            this.pictureBoxRecOnDisabled = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecOffDisabled = new System.Windows.Forms.PictureBox();
            this.timerFpsStats = new System.Windows.Forms.Timer(this.components);
            this.pictureBoxStartLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxStopLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxCamOffLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxCamOnLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxFolderOnLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxFolderOffLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxRamOnLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxRamOffLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxSnapshotLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxTriggerLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxZoomPlusLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxZoomMinusLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxZoomResetLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxZoomFitLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxMaxRoiLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxPlusLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxMinusLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxMaxLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxPlayBackwardLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxPrevLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxPauseLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxNextLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxPlayForwardLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxExportLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxXLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxYLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecOffLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecOnLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecOffDisabledLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecOnDisabledLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxOpenWebCamSmall = new System.Windows.Forms.PictureBox();
            this.pictureBoxOpenWebCamLarge = new System.Windows.Forms.PictureBox();
            this.pictureBoxCloseWebCamSmall = new System.Windows.Forms.PictureBox();
            this.pictureBoxCloseWebCamLarge = new System.Windows.Forms.PictureBox();
            this.toolStripSecondary = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparatorBegin = new System.Windows.Forms.ToolStripSeparator();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOn)).BeginInit();
            this.statusStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCamOn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolderOpen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRamOn)).BeginInit();
            this.contextMenuGridLines.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTrigger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStopButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTrashCan)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolder)).BeginInit();
            this.contextMenuRoiZoom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOnDisabled)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOffDisabled)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStartLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStopLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCamOffLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCamOnLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolderOnLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolderOffLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRamOnLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRamOffLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSnapshotLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTriggerLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxZoomPlusLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxZoomMinusLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxZoomResetLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxZoomFitLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMaxRoiLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPlusLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMinusLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMaxLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPlayBackwardLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrevLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPauseLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxNextLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPlayForwardLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxExportLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxXLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxYLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOffLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOnLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOffDisabledLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOnDisabledLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxOpenWebCamSmall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxOpenWebCamLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCloseWebCamSmall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCloseWebCamLarge)).BeginInit();
            this.toolStripSecondary.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFile,
            this.menuItemView,
            this.menuItemSettings,
            this.menuItemHelp});
            // 
            // menuItemFile
            // 
            this.menuItemFile.Index = 0;
            this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemOpenCamera,
            this.menuItemCloseCamera,
            this.menuItemOpenImage,
            this.menuItemSaveAs,
            this.menuItemExit});
            resources.ApplyResources(this.menuItemFile, "menuItemFile");
            // 
            // menuItemOpenCamera
            // 
            this.menuItemOpenCamera.Index = 0;
            resources.ApplyResources(this.menuItemOpenCamera, "menuItemOpenCamera");
            this.menuItemOpenCamera.Click += new System.EventHandler(this.menuItemOpenCamera_Click);
            // 
            // menuItemCloseCamera
            // 
            this.menuItemCloseCamera.Index = 1;
            resources.ApplyResources(this.menuItemCloseCamera, "menuItemCloseCamera");
            this.menuItemCloseCamera.Click += new System.EventHandler(this.menuItemCloseCamera_Click);
            // 
            // menuItemOpenImage
            // 
            this.menuItemOpenImage.Index = 2;
            resources.ApplyResources(this.menuItemOpenImage, "menuItemOpenImage");
            this.menuItemOpenImage.Click += new System.EventHandler(this.menuItemOpenImage_Click);
            // 
            // menuItemSaveAs
            // 
            this.menuItemSaveAs.Index = 3;
            resources.ApplyResources(this.menuItemSaveAs, "menuItemSaveAs");
            this.menuItemSaveAs.Click += new System.EventHandler(this.menuItemSaveAs_Click);
            // 
            // menuItemExit
            // 
            this.menuItemExit.Index = 4;
            resources.ApplyResources(this.menuItemExit, "menuItemExit");
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // menuItemView
            // 
            this.menuItemView.Index = 1;
            this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemViewLargeButtons,
            this.menuItemViewVerticalButtons,
            this.menuItem2,
            this.menuItemViewShowToolbar,
            this.menuItemViewShowSources,
            this.menuItemViewShowVideoRecording,
            this.menuItemViewShowWebCam,
            this.menuItemViewShowZoomTools,
            this.menuItemShowMaxROI,
            this.menuItemViewShowPreviewFpsButtons,
            this.menuItemShowFpsTune,
            this.menuItemShowSyncDelay,
            this.menuItemViewShowVideoAnalysis,
            this.menuItem3,
            this.menuItemViewShowStatusbar,
            this.menuItemViewShowCameraFps,
            this.menuItemViewShowPreviewFps,
            this.menuItem4,
            this.menuItemOutputGraph,
            this.menuItemShowHistogram,
            this.menuItemAnalysisSpacer,
            this.menuItemViewShowGrid,
            this.menuItemViewRotate90Degrees,
            this.menuItem1,
            this.menuItemFullscreen,
            this.menuItemFullScreenFit,
            this.menuItemShowZoomInFullScreen});
            resources.ApplyResources(this.menuItemView, "menuItemView");
            // 
            // menuItemViewLargeButtons
            // 
            this.menuItemViewLargeButtons.Checked = true;
            this.menuItemViewLargeButtons.Index = 0;
            resources.ApplyResources(this.menuItemViewLargeButtons, "menuItemViewLargeButtons");
            this.menuItemViewLargeButtons.Click += new System.EventHandler(this.menuItemViewLargeButtons_Click);
            // 
            // menuItemViewVerticalButtons
            // 
            this.menuItemViewVerticalButtons.Index = 1;
            resources.ApplyResources(this.menuItemViewVerticalButtons, "menuItemViewVerticalButtons");
            this.menuItemViewVerticalButtons.Click += new System.EventHandler(this.menuItemViewVerticalButtons_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 2;
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // menuItemViewShowToolbar
            // 
            this.menuItemViewShowToolbar.Checked = true;
            this.menuItemViewShowToolbar.Index = 3;
            resources.ApplyResources(this.menuItemViewShowToolbar, "menuItemViewShowToolbar");
            this.menuItemViewShowToolbar.Click += new System.EventHandler(this.menuItemViewShowToolbar_Click);
            // 
            // menuItemViewShowSources
            // 
            this.menuItemViewShowSources.Checked = true;
            this.menuItemViewShowSources.Index = 4;
            resources.ApplyResources(this.menuItemViewShowSources, "menuItemViewShowSources");
            this.menuItemViewShowSources.Click += new System.EventHandler(this.menuItemViewShowSources_Click);
            // 
            // menuItemViewShowVideoRecording
            // 
            this.menuItemViewShowVideoRecording.Checked = true;
            this.menuItemViewShowVideoRecording.Index = 5;
            resources.ApplyResources(this.menuItemViewShowVideoRecording, "menuItemViewShowVideoRecording");
            this.menuItemViewShowVideoRecording.Click += new System.EventHandler(this.menuItemViewShowVideoRecording_Click);
            // 
            // menuItemViewShowWebCam
            // 
            this.menuItemViewShowWebCam.Index = 6;
            resources.ApplyResources(this.menuItemViewShowWebCam, "menuItemViewShowWebCam");
            this.menuItemViewShowWebCam.Click += new System.EventHandler(this.menuItemViewShowWebCam_Click);
            // 
            // menuItemViewShowZoomTools
            // 
            this.menuItemViewShowZoomTools.Checked = true;
            this.menuItemViewShowZoomTools.Index = 7;
            resources.ApplyResources(this.menuItemViewShowZoomTools, "menuItemViewShowZoomTools");
            this.menuItemViewShowZoomTools.Click += new System.EventHandler(this.menuItemViewShowZoomTools_Click);
            // 
            // menuItemShowMaxROI
            // 
            this.menuItemShowMaxROI.Checked = true;
            this.menuItemShowMaxROI.Index = 8;
            resources.ApplyResources(this.menuItemShowMaxROI, "menuItemShowMaxROI");
            this.menuItemShowMaxROI.Click += new System.EventHandler(this.menuItemShowMaxROI_Click);
            // 
            // menuItemViewShowPreviewFpsButtons
            // 
            this.menuItemViewShowPreviewFpsButtons.Checked = true;
            this.menuItemViewShowPreviewFpsButtons.Index = 9;
            resources.ApplyResources(this.menuItemViewShowPreviewFpsButtons, "menuItemViewShowPreviewFpsButtons");
            this.menuItemViewShowPreviewFpsButtons.Click += new System.EventHandler(this.menuItemViewShowPreviewFpsButtons_Click);
            // 
            // menuItemShowFpsTune
            // 
            this.menuItemShowFpsTune.Index = 10;
            resources.ApplyResources(this.menuItemShowFpsTune, "menuItemShowFpsTune");
            this.menuItemShowFpsTune.Click += new System.EventHandler(this.menuItemShowFpsTune_Click);
            // 
            // menuItemShowSyncDelay
            // 
            this.menuItemShowSyncDelay.Checked = true;
            this.menuItemShowSyncDelay.Index = 11;
            resources.ApplyResources(this.menuItemShowSyncDelay, "menuItemShowSyncDelay");
            this.menuItemShowSyncDelay.Click += new System.EventHandler(this.menuItemShowSyncDelay_Click);
            // 
            // menuItemViewShowVideoAnalysis
            // 
            this.menuItemViewShowVideoAnalysis.Checked = true;
            this.menuItemViewShowVideoAnalysis.Index = 12;
            resources.ApplyResources(this.menuItemViewShowVideoAnalysis, "menuItemViewShowVideoAnalysis");
            this.menuItemViewShowVideoAnalysis.Click += new System.EventHandler(this.menuItemViewShowVideoAnalysis_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 13;
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // menuItemViewShowStatusbar
            // 
            this.menuItemViewShowStatusbar.Checked = true;
            this.menuItemViewShowStatusbar.Index = 14;
            resources.ApplyResources(this.menuItemViewShowStatusbar, "menuItemViewShowStatusbar");
            this.menuItemViewShowStatusbar.Click += new System.EventHandler(this.menuItemViewShowStatusbar_Click);
            // 
            // menuItemViewShowCameraFps
            // 
            this.menuItemViewShowCameraFps.Checked = true;
            this.menuItemViewShowCameraFps.Index = 15;
            resources.ApplyResources(this.menuItemViewShowCameraFps, "menuItemViewShowCameraFps");
            this.menuItemViewShowCameraFps.Click += new System.EventHandler(this.menuItemViewShowCameraFps_Click);
            // 
            // menuItemViewShowPreviewFps
            // 
            this.menuItemViewShowPreviewFps.Checked = true;
            this.menuItemViewShowPreviewFps.Index = 16;
            resources.ApplyResources(this.menuItemViewShowPreviewFps, "menuItemViewShowPreviewFps");
            this.menuItemViewShowPreviewFps.Click += new System.EventHandler(this.menuItemViewShowPreviewFps_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 17;
            resources.ApplyResources(this.menuItem4, "menuItem4");
            // 
            // menuItemOutputGraph
            // 
            this.menuItemOutputGraph.Index = 18;
            resources.ApplyResources(this.menuItemOutputGraph, "menuItemOutputGraph");
            this.menuItemOutputGraph.Click += new System.EventHandler(this.menuItemOutputGraph_Click);
            // 
            // menuItemShowHistogram
            // 
            this.menuItemShowHistogram.Index = 19;
            resources.ApplyResources(this.menuItemShowHistogram, "menuItemShowHistogram");
            this.menuItemShowHistogram.Click += new System.EventHandler(this.menuItemShowHistogram_Click);
            // 
            // menuItemAnalysisSpacer
            // 
            this.menuItemAnalysisSpacer.Index = 20;
            resources.ApplyResources(this.menuItemAnalysisSpacer, "menuItemAnalysisSpacer");
            // 
            // menuItemViewShowGrid
            // 
            this.menuItemViewShowGrid.Index = 21;
            resources.ApplyResources(this.menuItemViewShowGrid, "menuItemViewShowGrid");
            this.menuItemViewShowGrid.Click += new System.EventHandler(this.menuItemViewShowGrid_Click);
            // 
            // menuItemViewRotate90Degrees
            // 
            this.menuItemViewRotate90Degrees.Index = 22;
            resources.ApplyResources(this.menuItemViewRotate90Degrees, "menuItemViewRotate90Degrees");
            this.menuItemViewRotate90Degrees.Click += new System.EventHandler(this.menuItemViewRotate90Degrees_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 23;
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // menuItemFullscreen
            // 
            this.menuItemFullscreen.Index = 24;
            resources.ApplyResources(this.menuItemFullscreen, "menuItemFullscreen");
            this.menuItemFullscreen.Click += new System.EventHandler(this.menuItemFullscreen_Click);
            // 
            // menuItemFullScreenFit
            // 
            this.menuItemFullScreenFit.Index = 25;
            resources.ApplyResources(this.menuItemFullScreenFit, "menuItemFullScreenFit");
            this.menuItemFullScreenFit.Click += new System.EventHandler(this.menuItemFullScreenFit_Click);
            // 
            // menuItemShowZoomInFullScreen
            // 
            this.menuItemShowZoomInFullScreen.Index = 26;
            resources.ApplyResources(this.menuItemShowZoomInFullScreen, "menuItemShowZoomInFullScreen");
            this.menuItemShowZoomInFullScreen.Click += new System.EventHandler(this.menuItemShowZoomInFullScreen_Click);
            // 
            // menuItemSettings
            // 
            this.menuItemSettings.Index = 2;
            this.menuItemSettings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemSettingsSnapshot,
            this.menuItemSettingsVideoRec,
            this.menuItemSettingsCamera,
            this.menuItemImgAdjustment,
            this.menuItemSettingsCalibration,
            this.menuItemImageAnalysis,
            this.menuItemGridProps,
            this.menuItemExtControl,
            this.menuItemCloudUpload});
            resources.ApplyResources(this.menuItemSettings, "menuItemSettings");
            // 
            // menuItemSettingsSnapshot
            // 
            this.menuItemSettingsSnapshot.Index = 0;
            resources.ApplyResources(this.menuItemSettingsSnapshot, "menuItemSettingsSnapshot");
            this.menuItemSettingsSnapshot.Click += new System.EventHandler(this.menuItemSettingsSnapshot_Click);
            // 
            // menuItemSettingsVideoRec
            // 
            this.menuItemSettingsVideoRec.Index = 1;
            resources.ApplyResources(this.menuItemSettingsVideoRec, "menuItemSettingsVideoRec");
            this.menuItemSettingsVideoRec.Click += new System.EventHandler(this.menuItemSettingsVideoRec_Click);
            // 
            // menuItemSettingsCamera
            // 
            this.menuItemSettingsCamera.Index = 2;
            resources.ApplyResources(this.menuItemSettingsCamera, "menuItemSettingsCamera");
            this.menuItemSettingsCamera.Click += new System.EventHandler(this.menuItemSettingsCamera_Click);
            // 
            // menuItemImgAdjustment
            // 
            this.menuItemImgAdjustment.Index = 3;
            resources.ApplyResources(this.menuItemImgAdjustment, "menuItemImgAdjustment");
            this.menuItemImgAdjustment.Click += new System.EventHandler(this.menuItemImgAdjustment_Click);
            // 
            // menuItemSettingsCalibration
            // 
            this.menuItemSettingsCalibration.Index = 4;
            resources.ApplyResources(this.menuItemSettingsCalibration, "menuItemSettingsCalibration");
            this.menuItemSettingsCalibration.Click += new System.EventHandler(this.menuItemSettingsCalibration_Click);
            // 
            // menuItemImageAnalysis
            // 
            this.menuItemImageAnalysis.Index = 5;
            resources.ApplyResources(this.menuItemImageAnalysis, "menuItemImageAnalysis");
            this.menuItemImageAnalysis.Click += new System.EventHandler(this.menuItemImageAnalysis_Click);
            // 
            // menuItemGridProps
            // 
            this.menuItemGridProps.Index = 6;
            resources.ApplyResources(this.menuItemGridProps, "menuItemGridProps");
            this.menuItemGridProps.Click += new System.EventHandler(this.menuItemGridProps_Click);
            // 
            // menuItemExtControl
            // 
            this.menuItemExtControl.Index = 7;
            resources.ApplyResources(this.menuItemExtControl, "menuItemExtControl");
            this.menuItemExtControl.Click += new System.EventHandler(this.menuItemExtControl_Click);
            // 
            // menuItemCloudUpload
            // 
            this.menuItemCloudUpload.Index = 8;
            resources.ApplyResources(this.menuItemCloudUpload, "menuItemCloudUpload");
            this.menuItemCloudUpload.Click += new System.EventHandler(this.menuItemCloudUpload_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.Index = 3;
            this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemUserManual,
            this.menuItemRegistrationInfo,
            this.menuItemChangeLang,
            this.menuItemAbout});
            resources.ApplyResources(this.menuItemHelp, "menuItemHelp");
            // 
            // menuItemUserManual
            // 
            this.menuItemUserManual.Index = 0;
            resources.ApplyResources(this.menuItemUserManual, "menuItemUserManual");
            this.menuItemUserManual.Click += new System.EventHandler(this.menuItemUserManual_Click);
            // 
            // menuItemRegistrationInfo
            // 
            this.menuItemRegistrationInfo.Index = 1;
            resources.ApplyResources(this.menuItemRegistrationInfo, "menuItemRegistrationInfo");
            this.menuItemRegistrationInfo.Click += new System.EventHandler(this.menuItemRegistrationInfo_Click);
            // 
            // menuItemChangeLang
            // 
            this.menuItemChangeLang.Index = 2;
            resources.ApplyResources(this.menuItemChangeLang, "menuItemChangeLang");
            this.menuItemChangeLang.Click += new System.EventHandler(this.menuItemChangeLang_Click);
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Index = 3;
            resources.ApplyResources(this.menuItemAbout, "menuItemAbout");
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.AllowItemReorder = true;
            this.toolStrip1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.toolStrip1.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonStartStop,
            this.toolStripLabelSrc,
            this.toolStripButtonSrcCam,
            this.toolStripButtonSrcFolder,
            this.toolStripButtonSrcRam,
            this.toolStripSepRecord,
            this.toolStripButtonSnapshot,
            this.toolStripButtonVideoRec,
            this.toolStripButtonTrigger,
            this.toolStripLabel1,
            this.toolStripTextBoxRecordTag,
            this.toolStripSepWebCam,
            this.toolStripButtonWebCam,
            this.toolStripSepZoom,
            this.toolStripButtonZoomMinus,
            this.toolStripTextZoom,
            this.toolStripLabelPercent,
            this.toolStripButtonZoomPlus,
            this.toolStripButtonZoom100,
            this.toolStripButtonZoomFit,
            this.toolStripButtonMaxROI,
            this.toolStripSepPreview,
            this.toolStripLabelPrevText,
            this.toolStripButtonPreviewMinus,
            this.toolStripTextFps,
            this.toolStripButtonPreviewPlus,
            this.toolStripButtonPreviewMax,
            this.toolStripSepGain,
            this.toolStripLabelGain,
            this.toolStripButtonGainMinus,
            this.toolStripTextBoxGain,
            this.toolStripButtonGainPlus,
            this.toolStripSepFpsTune,
            this.toolStripLabelFpsTune,
            this.toolStripButtonFpsTuneMinus,
            this.toolStripTextBoxFpsTune,
            this.toolStripButtonFpsTunePlus,
            this.toolStripSeparatorSyncDelay,
            this.toolStripLabelSyncDelay,
            this.toolStripButtonSyncMinus,
            this.toolStripTextBoxSyncDelay,
            this.toolStripButtonSyncPlus,
            this.toolStripSepPlayer,
            this.toolStripButtonPlayBackward,
            this.toolStripButtonPrev,
            this.toolStripButtonPause,
            this.toolStripButtonNext,
            this.toolStripButtonPlayForward,
            this.toolStripButtonExport,
            this.toolStripSeparatorGrid,
            this.toolStripButtonGridX,
            this.toolStripButtonGridY});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip1.MouseEnter += new System.EventHandler(this.toolStrip1_OnMouseEnter);
            // 
            // toolStripButtonStartStop
            // 
            this.toolStripButtonStartStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonStartStop, "toolStripButtonStartStop");
            this.toolStripButtonStartStop.Name = "toolStripButtonStartStop";
            this.toolStripButtonStartStop.Click += new System.EventHandler(this.toolStripButtonStartStop_Click);
            // 
            // toolStripLabelSrc
            // 
            this.toolStripLabelSrc.Margin = new System.Windows.Forms.Padding(0, 7, 0, 2);
            this.toolStripLabelSrc.Name = "toolStripLabelSrc";
            resources.ApplyResources(this.toolStripLabelSrc, "toolStripLabelSrc");
            // 
            // toolStripButtonSrcCam
            // 
            this.toolStripButtonSrcCam.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.toolStripButtonSrcCam.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonSrcCam, "toolStripButtonSrcCam");
            this.toolStripButtonSrcCam.Name = "toolStripButtonSrcCam";
            this.toolStripButtonSrcCam.Click += new System.EventHandler(this.toolStripButtonSrcCam_Click);
            // 
            // toolStripButtonSrcFolder
            // 
            this.toolStripButtonSrcFolder.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.toolStripButtonSrcFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonSrcFolder, "toolStripButtonSrcFolder");
            this.toolStripButtonSrcFolder.Name = "toolStripButtonSrcFolder";
            this.toolStripButtonSrcFolder.Click += new System.EventHandler(this.toolStripButtonSrcFolder_Click);
            // 
            // toolStripButtonSrcRam
            // 
            this.toolStripButtonSrcRam.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.toolStripButtonSrcRam.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonSrcRam, "toolStripButtonSrcRam");
            this.toolStripButtonSrcRam.Name = "toolStripButtonSrcRam";
            this.toolStripButtonSrcRam.Click += new System.EventHandler(this.toolStripButtonSrcRam_Click);
            // 
            // toolStripSepRecord
            // 
            this.toolStripSepRecord.Margin = new System.Windows.Forms.Padding(2, 3, 2, 0);
            this.toolStripSepRecord.Name = "toolStripSepRecord";
            resources.ApplyResources(this.toolStripSepRecord, "toolStripSepRecord");
            // 
            // toolStripButtonSnapshot
            // 
            this.toolStripButtonSnapshot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonSnapshot, "toolStripButtonSnapshot");
            this.toolStripButtonSnapshot.Name = "toolStripButtonSnapshot";
            this.toolStripButtonSnapshot.Click += new System.EventHandler(this.toolStripButtonSnapshot_Click);
            // 
            // toolStripButtonVideoRec
            // 
            this.toolStripButtonVideoRec.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.toolStripButtonVideoRec.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonVideoRec, "toolStripButtonVideoRec");
            this.toolStripButtonVideoRec.Name = "toolStripButtonVideoRec";
            this.toolStripButtonVideoRec.Click += new System.EventHandler(this.toolStripButtonVideoRec_Click);
            // 
            // toolStripButtonTrigger
            // 
            this.toolStripButtonTrigger.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonTrigger, "toolStripButtonTrigger");
            this.toolStripButtonTrigger.Name = "toolStripButtonTrigger";
            this.toolStripButtonTrigger.Click += new System.EventHandler(this.toolStripButtonTrigger_Click);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Margin = new System.Windows.Forms.Padding(0, 7, 0, 2);
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // toolStripTextBoxRecordTag
            // 
            this.toolStripTextBoxRecordTag.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStripTextBoxRecordTag.Margin = new System.Windows.Forms.Padding(1, 4, 1, 0);
            this.toolStripTextBoxRecordTag.Name = "toolStripTextBoxRecordTag";
            resources.ApplyResources(this.toolStripTextBoxRecordTag, "toolStripTextBoxRecordTag");
            this.toolStripTextBoxRecordTag.KeyUp += new System.Windows.Forms.KeyEventHandler(this.toolStripTextBoxRecordTag_KeyUp);
            this.toolStripTextBoxRecordTag.TextChanged += new System.EventHandler(this.toolStripTextBoxRecordTag_TextChanged);
            // 
            // toolStripSepWebCam
            // 
            this.toolStripSepWebCam.Margin = new System.Windows.Forms.Padding(2, 3, 2, 0);
            this.toolStripSepWebCam.Name = "toolStripSepWebCam";
            resources.ApplyResources(this.toolStripSepWebCam, "toolStripSepWebCam");
            // 
            // toolStripButtonWebCam
            // 
            this.toolStripButtonWebCam.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonWebCam, "toolStripButtonWebCam");
            this.toolStripButtonWebCam.Name = "toolStripButtonWebCam";
            this.toolStripButtonWebCam.Click += new System.EventHandler(this.toolStripButtonWebCam_Click);
            // 
            // toolStripSepZoom
            // 
            this.toolStripSepZoom.Margin = new System.Windows.Forms.Padding(2, 3, 2, 0);
            this.toolStripSepZoom.Name = "toolStripSepZoom";
            resources.ApplyResources(this.toolStripSepZoom, "toolStripSepZoom");
            // 
            // toolStripButtonZoomMinus
            // 
            this.toolStripButtonZoomMinus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonZoomMinus, "toolStripButtonZoomMinus");
            this.toolStripButtonZoomMinus.Name = "toolStripButtonZoomMinus";
            this.toolStripButtonZoomMinus.Click += new System.EventHandler(this.toolStripButtonZoomMinus_Click);
            // 
            // toolStripTextZoom
            // 
            this.toolStripTextZoom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStripTextZoom.Margin = new System.Windows.Forms.Padding(1, 4, 1, 0);
            this.toolStripTextZoom.Name = "toolStripTextZoom";
            resources.ApplyResources(this.toolStripTextZoom, "toolStripTextZoom");
            this.toolStripTextZoom.TextChanged += new System.EventHandler(this.toolStripTextZoom_TextChanged);
            // 
            // toolStripLabelPercent
            // 
            this.toolStripLabelPercent.Margin = new System.Windows.Forms.Padding(0, 8, 0, 2);
            this.toolStripLabelPercent.Name = "toolStripLabelPercent";
            resources.ApplyResources(this.toolStripLabelPercent, "toolStripLabelPercent");
            // 
            // toolStripButtonZoomPlus
            // 
            this.toolStripButtonZoomPlus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonZoomPlus, "toolStripButtonZoomPlus");
            this.toolStripButtonZoomPlus.Name = "toolStripButtonZoomPlus";
            this.toolStripButtonZoomPlus.Click += new System.EventHandler(this.toolStripButtonZoomPlus_Click);
            // 
            // toolStripButtonZoom100
            // 
            this.toolStripButtonZoom100.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.toolStripButtonZoom100.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonZoom100, "toolStripButtonZoom100");
            this.toolStripButtonZoom100.Name = "toolStripButtonZoom100";
            this.toolStripButtonZoom100.Click += new System.EventHandler(this.toolStripButtonZoom100_Click);
            // 
            // toolStripButtonZoomFit
            // 
            this.toolStripButtonZoomFit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonZoomFit, "toolStripButtonZoomFit");
            this.toolStripButtonZoomFit.Name = "toolStripButtonZoomFit";
            this.toolStripButtonZoomFit.Click += new System.EventHandler(this.toolStripButtonZoomFit_Click);
            // 
            // toolStripButtonMaxROI
            // 
            this.toolStripButtonMaxROI.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonMaxROI, "toolStripButtonMaxROI");
            this.toolStripButtonMaxROI.Name = "toolStripButtonMaxROI";
            this.toolStripButtonMaxROI.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.toolStripButtonMaxROI.Click += new System.EventHandler(this.toolStripButtonMaxROI_Click);
            // 
            // toolStripSepPreview
            // 
            this.toolStripSepPreview.Margin = new System.Windows.Forms.Padding(2, 3, 2, 0);
            this.toolStripSepPreview.Name = "toolStripSepPreview";
            resources.ApplyResources(this.toolStripSepPreview, "toolStripSepPreview");
            // 
            // toolStripLabelPrevText
            // 
            this.toolStripLabelPrevText.Margin = new System.Windows.Forms.Padding(0, 7, 0, 2);
            this.toolStripLabelPrevText.Name = "toolStripLabelPrevText";
            resources.ApplyResources(this.toolStripLabelPrevText, "toolStripLabelPrevText");
            // 
            // toolStripButtonPreviewMinus
            // 
            this.toolStripButtonPreviewMinus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonPreviewMinus, "toolStripButtonPreviewMinus");
            this.toolStripButtonPreviewMinus.Name = "toolStripButtonPreviewMinus";
            this.toolStripButtonPreviewMinus.Click += new System.EventHandler(this.toolStripButtonPreviewMinus_Click);
            // 
            // toolStripTextFps
            // 
            this.toolStripTextFps.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStripTextFps.Margin = new System.Windows.Forms.Padding(1, 4, 1, 0);
            resources.ApplyResources(this.toolStripTextFps, "toolStripTextFps");
            this.toolStripTextFps.Name = "toolStripTextFps";
            this.toolStripTextFps.Leave += new System.EventHandler(this.toolStripTextFps_Leave);
            this.toolStripTextFps.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.toolStripTextFps_KeyPress);
            // 
            // toolStripButtonPreviewPlus
            // 
            this.toolStripButtonPreviewPlus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonPreviewPlus, "toolStripButtonPreviewPlus");
            this.toolStripButtonPreviewPlus.Name = "toolStripButtonPreviewPlus";
            this.toolStripButtonPreviewPlus.Click += new System.EventHandler(this.toolStripButtonPreviewPlus_Click);
            // 
            // toolStripButtonPreviewMax
            // 
            this.toolStripButtonPreviewMax.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonPreviewMax, "toolStripButtonPreviewMax");
            this.toolStripButtonPreviewMax.Name = "toolStripButtonPreviewMax";
            this.toolStripButtonPreviewMax.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.toolStripButtonPreviewMax.Click += new System.EventHandler(this.toolStripButtonPreviewMax_Click);
            // 
            // toolStripSepGain
            // 
            this.toolStripSepGain.Margin = new System.Windows.Forms.Padding(2, 3, 2, 0);
            this.toolStripSepGain.Name = "toolStripSepGain";
            resources.ApplyResources(this.toolStripSepGain, "toolStripSepGain");
            // 
            // toolStripLabelGain
            // 
            this.toolStripLabelGain.Margin = new System.Windows.Forms.Padding(0, 7, 0, 2);
            this.toolStripLabelGain.Name = "toolStripLabelGain";
            resources.ApplyResources(this.toolStripLabelGain, "toolStripLabelGain");
            // 
            // toolStripButtonGainMinus
            // 
            this.toolStripButtonGainMinus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonGainMinus, "toolStripButtonGainMinus");
            this.toolStripButtonGainMinus.Name = "toolStripButtonGainMinus";
            this.toolStripButtonGainMinus.Click += new System.EventHandler(this.toolStripButtonGainMinus_Click);
            // 
            // toolStripTextBoxGain
            // 
            this.toolStripTextBoxGain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStripTextBoxGain.Margin = new System.Windows.Forms.Padding(1, 4, 1, 0);
            resources.ApplyResources(this.toolStripTextBoxGain, "toolStripTextBoxGain");
            this.toolStripTextBoxGain.Name = "toolStripTextBoxGain";
            this.toolStripTextBoxGain.Leave += new System.EventHandler(this.toolStripTextBoxGain_Leave);
            this.toolStripTextBoxGain.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.toolStripTextBoxGain_KeyPress);
            // 
            // toolStripButtonGainPlus
            // 
            this.toolStripButtonGainPlus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonGainPlus, "toolStripButtonGainPlus");
            this.toolStripButtonGainPlus.Name = "toolStripButtonGainPlus";
            this.toolStripButtonGainPlus.Click += new System.EventHandler(this.toolStripButtonGainPlus_Click);
            // 
            // toolStripSepFpsTune
            // 
            this.toolStripSepFpsTune.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.toolStripSepFpsTune.Name = "toolStripSepFpsTune";
            resources.ApplyResources(this.toolStripSepFpsTune, "toolStripSepFpsTune");
            // 
            // toolStripLabelFpsTune
            // 
            this.toolStripLabelFpsTune.Margin = new System.Windows.Forms.Padding(0, 7, 0, 2);
            this.toolStripLabelFpsTune.Name = "toolStripLabelFpsTune";
            resources.ApplyResources(this.toolStripLabelFpsTune, "toolStripLabelFpsTune");
            // 
            // toolStripButtonFpsTuneMinus
            // 
            this.toolStripButtonFpsTuneMinus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonFpsTuneMinus, "toolStripButtonFpsTuneMinus");
            this.toolStripButtonFpsTuneMinus.Name = "toolStripButtonFpsTuneMinus";
            this.toolStripButtonFpsTuneMinus.Click += new System.EventHandler(this.toolStripButtonFpsTuneMinus_Click);
            // 
            // toolStripTextBoxFpsTune
            // 
            this.toolStripTextBoxFpsTune.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStripTextBoxFpsTune.Margin = new System.Windows.Forms.Padding(1, 4, 1, 0);
            this.toolStripTextBoxFpsTune.Name = "toolStripTextBoxFpsTune";
            resources.ApplyResources(this.toolStripTextBoxFpsTune, "toolStripTextBoxFpsTune");
            this.toolStripTextBoxFpsTune.Leave += new System.EventHandler(this.toolStripTextBoxFpsTune_Leave);
            this.toolStripTextBoxFpsTune.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.toolStripTextBoxFpsTune_KeyPress);
            // 
            // toolStripButtonFpsTunePlus
            // 
            this.toolStripButtonFpsTunePlus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonFpsTunePlus, "toolStripButtonFpsTunePlus");
            this.toolStripButtonFpsTunePlus.Name = "toolStripButtonFpsTunePlus";
            this.toolStripButtonFpsTunePlus.Click += new System.EventHandler(this.toolStripButtonFpsTunePlus_Click);
            // 
            // toolStripSeparatorSyncDelay
            // 
            this.toolStripSeparatorSyncDelay.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.toolStripSeparatorSyncDelay.Name = "toolStripSeparatorSyncDelay";
            resources.ApplyResources(this.toolStripSeparatorSyncDelay, "toolStripSeparatorSyncDelay");
            // 
            // toolStripLabelSyncDelay
            // 
            this.toolStripLabelSyncDelay.Margin = new System.Windows.Forms.Padding(0, 7, 0, 2);
            this.toolStripLabelSyncDelay.Name = "toolStripLabelSyncDelay";
            resources.ApplyResources(this.toolStripLabelSyncDelay, "toolStripLabelSyncDelay");
            // 
            // toolStripButtonSyncMinus
            // 
            this.toolStripButtonSyncMinus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonSyncMinus, "toolStripButtonSyncMinus");
            this.toolStripButtonSyncMinus.Name = "toolStripButtonSyncMinus";
            this.toolStripButtonSyncMinus.Click += new System.EventHandler(this.toolStripButtonSyncMinus_Click);
            // 
            // toolStripTextBoxSyncDelay
            // 
            this.toolStripTextBoxSyncDelay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStripTextBoxSyncDelay.Margin = new System.Windows.Forms.Padding(1, 4, 1, 0);
            this.toolStripTextBoxSyncDelay.Name = "toolStripTextBoxSyncDelay";
            resources.ApplyResources(this.toolStripTextBoxSyncDelay, "toolStripTextBoxSyncDelay");
            this.toolStripTextBoxSyncDelay.Leave += new System.EventHandler(this.toolStripTextBoxSyncDelay_Leave);
            this.toolStripTextBoxSyncDelay.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.toolStripTextBoxSyncDelay_KeyPress);
            // 
            // toolStripButtonSyncPlus
            // 
            this.toolStripButtonSyncPlus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonSyncPlus, "toolStripButtonSyncPlus");
            this.toolStripButtonSyncPlus.Name = "toolStripButtonSyncPlus";
            this.toolStripButtonSyncPlus.Click += new System.EventHandler(this.toolStripButtonSyncPlus_Click);
            // 
            // toolStripSepPlayer
            // 
            this.toolStripSepPlayer.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.toolStripSepPlayer.Name = "toolStripSepPlayer";
            resources.ApplyResources(this.toolStripSepPlayer, "toolStripSepPlayer");
            // 
            // toolStripButtonPlayBackward
            // 
            this.toolStripButtonPlayBackward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonPlayBackward, "toolStripButtonPlayBackward");
            this.toolStripButtonPlayBackward.Name = "toolStripButtonPlayBackward";
            this.toolStripButtonPlayBackward.Click += new System.EventHandler(this.toolStripButtonPlayBackward_Click);
            // 
            // toolStripButtonPrev
            // 
            this.toolStripButtonPrev.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonPrev, "toolStripButtonPrev");
            this.toolStripButtonPrev.Name = "toolStripButtonPrev";
            this.toolStripButtonPrev.Click += new System.EventHandler(this.toolStripButtonPrev_Click);
            // 
            // toolStripButtonPause
            // 
            this.toolStripButtonPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonPause, "toolStripButtonPause");
            this.toolStripButtonPause.Name = "toolStripButtonPause";
            this.toolStripButtonPause.Click += new System.EventHandler(this.toolStripButtonPause_Click);
            // 
            // toolStripButtonNext
            // 
            this.toolStripButtonNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonNext, "toolStripButtonNext");
            this.toolStripButtonNext.Name = "toolStripButtonNext";
            this.toolStripButtonNext.Click += new System.EventHandler(this.toolStripButtonNext_Click);
            // 
            // toolStripButtonPlayForward
            // 
            this.toolStripButtonPlayForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonPlayForward, "toolStripButtonPlayForward");
            this.toolStripButtonPlayForward.Name = "toolStripButtonPlayForward";
            this.toolStripButtonPlayForward.Click += new System.EventHandler(this.toolStripButtonPlayForward_Click);
            // 
            // toolStripButtonExport
            // 
            this.toolStripButtonExport.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.toolStripButtonExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonExport, "toolStripButtonExport");
            this.toolStripButtonExport.Name = "toolStripButtonExport";
            this.toolStripButtonExport.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.toolStripButtonExport.Click += new System.EventHandler(this.toolStripButtonExport_Click);
            // 
            // toolStripSeparatorGrid
            // 
            this.toolStripSeparatorGrid.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.toolStripSeparatorGrid.Name = "toolStripSeparatorGrid";
            resources.ApplyResources(this.toolStripSeparatorGrid, "toolStripSeparatorGrid");
            // 
            // toolStripButtonGridX
            // 
            this.toolStripButtonGridX.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonGridX, "toolStripButtonGridX");
            this.toolStripButtonGridX.Name = "toolStripButtonGridX";
            this.toolStripButtonGridX.Click += new System.EventHandler(this.toolStripButtonGridX_Click);
            // 
            // toolStripButtonGridY
            // 
            this.toolStripButtonGridY.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonGridY, "toolStripButtonGridY");
            this.toolStripButtonGridY.Name = "toolStripButtonGridY";
            this.toolStripButtonGridY.Click += new System.EventHandler(this.toolStripButtonGridY_Click);
            // 
            // pictureBoxRecOn
            // 
            resources.ApplyResources(this.pictureBoxRecOn, "pictureBoxRecOn");
            this.pictureBoxRecOn.Name = "pictureBoxRecOn";
            this.pictureBoxRecOn.TabStop = false;
            // 
            // statusStrip
            // 
            this.statusStrip.AllowItemReorder = true;
            this.statusStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabelRes,
            this.statusLabelMouse,
            this.statusLabelFps,
            this.statusLabelViewFps,
            this.statusLabelCamTemp,
            this.statusLabelRecord,
            this.statusLabelRAM,
            this.statusProgressBar,
            this.statusLabelSep,
            this.statusAutoDelImg,
            this.statusLabelAutoDelAnim});
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.ShowItemToolTips = true;
            // 
            // statusLabelRes
            // 
            resources.ApplyResources(this.statusLabelRes, "statusLabelRes");
            this.statusLabelRes.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusLabelRes.Name = "statusLabelRes";
            // 
            // statusLabelMouse
            // 
            resources.ApplyResources(this.statusLabelMouse, "statusLabelMouse");
            this.statusLabelMouse.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusLabelMouse.Name = "statusLabelMouse";
            // 
            // statusLabelFps
            // 
            resources.ApplyResources(this.statusLabelFps, "statusLabelFps");
            this.statusLabelFps.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusLabelFps.ForeColor = System.Drawing.Color.Black;
            this.statusLabelFps.Name = "statusLabelFps";
            // 
            // statusLabelViewFps
            // 
            resources.ApplyResources(this.statusLabelViewFps, "statusLabelViewFps");
            this.statusLabelViewFps.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusLabelViewFps.Name = "statusLabelViewFps";
            // 
            // statusLabelCamTemp
            // 
            resources.ApplyResources(this.statusLabelCamTemp, "statusLabelCamTemp");
            this.statusLabelCamTemp.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusLabelCamTemp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusLabelCamTemp.Name = "statusLabelCamTemp";
            // 
            // statusLabelRecord
            // 
            resources.ApplyResources(this.statusLabelRecord, "statusLabelRecord");
            this.statusLabelRecord.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusLabelRecord.Name = "statusLabelRecord";
            // 
            // statusLabelRAM
            // 
            this.statusLabelRAM.Name = "statusLabelRAM";
            resources.ApplyResources(this.statusLabelRAM, "statusLabelRAM");
            // 
            // statusProgressBar
            // 
            resources.ApplyResources(this.statusProgressBar, "statusProgressBar");
            this.statusProgressBar.Name = "statusProgressBar";
            this.statusProgressBar.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.statusProgressBar.Step = 1;
            this.statusProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.statusProgressBar.Click += new System.EventHandler(this.statusProgressBar_OnClick);
            // 
            // statusLabelSep
            // 
            this.statusLabelSep.Name = "statusLabelSep";
            resources.ApplyResources(this.statusLabelSep, "statusLabelSep");
            // 
            // statusAutoDelImg
            // 
            this.statusAutoDelImg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.statusAutoDelImg, "statusAutoDelImg");
            this.statusAutoDelImg.Name = "statusAutoDelImg";
            // 
            // statusLabelAutoDelAnim
            // 
            this.statusLabelAutoDelAnim.Name = "statusLabelAutoDelAnim";
            resources.ApplyResources(this.statusLabelAutoDelAnim, "statusLabelAutoDelAnim");
            // 
            // pictureBoxCamOn
            // 
            resources.ApplyResources(this.pictureBoxCamOn, "pictureBoxCamOn");
            this.pictureBoxCamOn.Name = "pictureBoxCamOn";
            this.pictureBoxCamOn.TabStop = false;
            // 
            // pictureBoxFolderOpen
            // 
            resources.ApplyResources(this.pictureBoxFolderOpen, "pictureBoxFolderOpen");
            this.pictureBoxFolderOpen.Name = "pictureBoxFolderOpen";
            this.pictureBoxFolderOpen.TabStop = false;
            // 
            // pictureBoxRamOn
            // 
            resources.ApplyResources(this.pictureBoxRamOn, "pictureBoxRamOn");
            this.pictureBoxRamOn.Name = "pictureBoxRamOn";
            this.pictureBoxRamOn.TabStop = false;
            // 
            // startupTimer
            // 
            this.startupTimer.Interval = 250;
            this.startupTimer.Tick += new System.EventHandler(this.onStartUpTimerTick);
            // 
            // contextMenuGridLines
            // 
            resources.ApplyResources(this.contextMenuGridLines, "contextMenuGridLines");
            this.contextMenuGridLines.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.unlockLineToolStripMenuItem,
            this.moveLineToolStripMenuItem,
            this.lockLineToolStripMenuItem,
            this.deleteLineToolStripMenuItem});
            this.contextMenuGridLines.Name = "contextMenuGridLines";
            this.contextMenuGridLines.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.contextMenuGridLines.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.contextMenuGridLines_Closed);
            // 
            // unlockLineToolStripMenuItem
            // 
            this.unlockLineToolStripMenuItem.Name = "unlockLineToolStripMenuItem";
            resources.ApplyResources(this.unlockLineToolStripMenuItem, "unlockLineToolStripMenuItem");
            this.unlockLineToolStripMenuItem.Click += new System.EventHandler(this.unlockLineToolStripMenuItem_Click);
            // 
            // moveLineToolStripMenuItem
            // 
            this.moveLineToolStripMenuItem.Name = "moveLineToolStripMenuItem";
            resources.ApplyResources(this.moveLineToolStripMenuItem, "moveLineToolStripMenuItem");
            this.moveLineToolStripMenuItem.Click += new System.EventHandler(this.moveLineToolStripMenuItem_Click);
            // 
            // lockLineToolStripMenuItem
            // 
            this.lockLineToolStripMenuItem.Name = "lockLineToolStripMenuItem";
            resources.ApplyResources(this.lockLineToolStripMenuItem, "lockLineToolStripMenuItem");
            this.lockLineToolStripMenuItem.Click += new System.EventHandler(this.lockLineToolStripMenuItem_Click);
            // 
            // deleteLineToolStripMenuItem
            // 
            this.deleteLineToolStripMenuItem.Name = "deleteLineToolStripMenuItem";
            resources.ApplyResources(this.deleteLineToolStripMenuItem, "deleteLineToolStripMenuItem");
            this.deleteLineToolStripMenuItem.Click += new System.EventHandler(this.deleteLineToolStripMenuItem_Click);
            // 
            // pictureBoxTrigger
            // 
            resources.ApplyResources(this.pictureBoxTrigger, "pictureBoxTrigger");
            this.pictureBoxTrigger.Name = "pictureBoxTrigger";
            this.pictureBoxTrigger.TabStop = false;
            // 
            // timerCameraReConnect
            // 
            this.timerCameraReConnect.Interval = 1000;
            this.timerCameraReConnect.Tick += new System.EventHandler(this.timerCameraReConnect_Tick);
            // 
            // pictureBoxStopButton
            // 
            resources.ApplyResources(this.pictureBoxStopButton, "pictureBoxStopButton");
            this.pictureBoxStopButton.Name = "pictureBoxStopButton";
            this.pictureBoxStopButton.TabStop = false;
            // 
            // timerCamTempUpdate
            // 
            this.timerCamTempUpdate.Interval = 3000;
            this.timerCamTempUpdate.Tick += new System.EventHandler(this.timerCamTempUpdate_Tick);
            // 
            // pictureBoxTrashCan
            // 
            resources.ApplyResources(this.pictureBoxTrashCan, "pictureBoxTrashCan");
            this.pictureBoxTrashCan.Name = "pictureBoxTrashCan";
            this.pictureBoxTrashCan.TabStop = false;
            // 
            // pictureBoxFolder
            // 
            resources.ApplyResources(this.pictureBoxFolder, "pictureBoxFolder");
            this.pictureBoxFolder.Name = "pictureBoxFolder";
            this.pictureBoxFolder.TabStop = false;
            // 
            // timerFpsUpdate
            // 
            this.timerFpsUpdate.Interval = 1000;
            this.timerFpsUpdate.Tick += new System.EventHandler(this.timerFpsUpdate_Tick);
            // 
            // timerTrialCheck
            // 
            this.timerTrialCheck.Interval = 60000;
            this.timerTrialCheck.Tick += new System.EventHandler(this.timerTrialCheck_Tick);
            // 
            // timerDelayedClose
            // 
            this.timerDelayedClose.Interval = 1500;
            this.timerDelayedClose.Tick += new System.EventHandler(this.timerDelayedClose_Tick);
            // 
            // timerGainUpdate
            // 
            this.timerGainUpdate.Interval = 1000;
            this.timerGainUpdate.Tick += new System.EventHandler(this.timerGainUpdate_Tick);
            // 
            // contextMenuRoiZoom
            // 
            this.contextMenuRoiZoom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zoomToolStripMenuItem,
            this.roiToolStripMenuItem,
            this.maxROIToolStripMenuItem,
            this.toolStripSeparator1,
            this.cancelToolStripMenuItem});
            this.contextMenuRoiZoom.Name = "contextMenuRoiZoom";
            resources.ApplyResources(this.contextMenuRoiZoom, "contextMenuRoiZoom");
            this.contextMenuRoiZoom.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.contextMenuRoiZoom_Closed);
            // 
            // zoomToolStripMenuItem
            // 
            resources.ApplyResources(this.zoomToolStripMenuItem, "zoomToolStripMenuItem");
            this.zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
            this.zoomToolStripMenuItem.Click += new System.EventHandler(this.zoomToolStripMenuItem_Click);
            // 
            // roiToolStripMenuItem
            // 
            resources.ApplyResources(this.roiToolStripMenuItem, "roiToolStripMenuItem");
            this.roiToolStripMenuItem.Name = "roiToolStripMenuItem";
            this.roiToolStripMenuItem.Click += new System.EventHandler(this.roiToolStripMenuItem_Click);
            // 
            // maxROIToolStripMenuItem
            // 
            resources.ApplyResources(this.maxROIToolStripMenuItem, "maxROIToolStripMenuItem");
            this.maxROIToolStripMenuItem.Name = "maxROIToolStripMenuItem";
            this.maxROIToolStripMenuItem.Click += new System.EventHandler(this.maxROIToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // cancelToolStripMenuItem
            // 
            resources.ApplyResources(this.cancelToolStripMenuItem, "cancelToolStripMenuItem");
            this.cancelToolStripMenuItem.Name = "cancelToolStripMenuItem";
            this.cancelToolStripMenuItem.Click += new System.EventHandler(this.cancelToolStripMenuItem_Click);
            // 
            // timerSyncDelayUpdate
            // 
            this.timerSyncDelayUpdate.Interval = 1000;
            this.timerSyncDelayUpdate.Tick += new System.EventHandler(this.timerSyncDelayUpdate_Tick);
            // 
            // pictureBoxRecOnDisabled
            // 
            resources.ApplyResources(this.pictureBoxRecOnDisabled, "pictureBoxRecOnDisabled");
            this.pictureBoxRecOnDisabled.Name = "pictureBoxRecOnDisabled";
            this.pictureBoxRecOnDisabled.TabStop = false;
            // 
            // pictureBoxRecOffDisabled
            // 
            resources.ApplyResources(this.pictureBoxRecOffDisabled, "pictureBoxRecOffDisabled");
            this.pictureBoxRecOffDisabled.Name = "pictureBoxRecOffDisabled";
            this.pictureBoxRecOffDisabled.TabStop = false;
            // 
            // timerFpsStats
            // 
            this.timerFpsStats.Interval = 1000;
            this.timerFpsStats.Tick += new System.EventHandler(this.timerFpsStats_Tick);
            // 
            // pictureBoxStartLarge
            // 
            resources.ApplyResources(this.pictureBoxStartLarge, "pictureBoxStartLarge");
            this.pictureBoxStartLarge.Name = "pictureBoxStartLarge";
            this.pictureBoxStartLarge.TabStop = false;
            // 
            // pictureBoxStopLarge
            // 
            resources.ApplyResources(this.pictureBoxStopLarge, "pictureBoxStopLarge");
            this.pictureBoxStopLarge.Name = "pictureBoxStopLarge";
            this.pictureBoxStopLarge.TabStop = false;
            // 
            // pictureBoxCamOffLarge
            // 
            resources.ApplyResources(this.pictureBoxCamOffLarge, "pictureBoxCamOffLarge");
            this.pictureBoxCamOffLarge.Name = "pictureBoxCamOffLarge";
            this.pictureBoxCamOffLarge.TabStop = false;
            // 
            // pictureBoxCamOnLarge
            // 
            resources.ApplyResources(this.pictureBoxCamOnLarge, "pictureBoxCamOnLarge");
            this.pictureBoxCamOnLarge.Name = "pictureBoxCamOnLarge";
            this.pictureBoxCamOnLarge.TabStop = false;
            // 
            // pictureBoxFolderOnLarge
            // 
            resources.ApplyResources(this.pictureBoxFolderOnLarge, "pictureBoxFolderOnLarge");
            this.pictureBoxFolderOnLarge.Name = "pictureBoxFolderOnLarge";
            this.pictureBoxFolderOnLarge.TabStop = false;
            // 
            // pictureBoxFolderOffLarge
            // 
            resources.ApplyResources(this.pictureBoxFolderOffLarge, "pictureBoxFolderOffLarge");
            this.pictureBoxFolderOffLarge.Name = "pictureBoxFolderOffLarge";
            this.pictureBoxFolderOffLarge.TabStop = false;
            // 
            // pictureBoxRamOnLarge
            // 
            resources.ApplyResources(this.pictureBoxRamOnLarge, "pictureBoxRamOnLarge");
            this.pictureBoxRamOnLarge.Name = "pictureBoxRamOnLarge";
            this.pictureBoxRamOnLarge.TabStop = false;
            // 
            // pictureBoxRamOffLarge
            // 
            resources.ApplyResources(this.pictureBoxRamOffLarge, "pictureBoxRamOffLarge");
            this.pictureBoxRamOffLarge.Name = "pictureBoxRamOffLarge";
            this.pictureBoxRamOffLarge.TabStop = false;
            // 
            // pictureBoxSnapshotLarge
            // 
            resources.ApplyResources(this.pictureBoxSnapshotLarge, "pictureBoxSnapshotLarge");
            this.pictureBoxSnapshotLarge.Name = "pictureBoxSnapshotLarge";
            this.pictureBoxSnapshotLarge.TabStop = false;
            // 
            // pictureBoxTriggerLarge
            // 
            resources.ApplyResources(this.pictureBoxTriggerLarge, "pictureBoxTriggerLarge");
            this.pictureBoxTriggerLarge.Name = "pictureBoxTriggerLarge";
            this.pictureBoxTriggerLarge.TabStop = false;
            // 
            // pictureBoxZoomPlusLarge
            // 
            resources.ApplyResources(this.pictureBoxZoomPlusLarge, "pictureBoxZoomPlusLarge");
            this.pictureBoxZoomPlusLarge.Name = "pictureBoxZoomPlusLarge";
            this.pictureBoxZoomPlusLarge.TabStop = false;
            // 
            // pictureBoxZoomMinusLarge
            // 
            resources.ApplyResources(this.pictureBoxZoomMinusLarge, "pictureBoxZoomMinusLarge");
            this.pictureBoxZoomMinusLarge.Name = "pictureBoxZoomMinusLarge";
            this.pictureBoxZoomMinusLarge.TabStop = false;
            // 
            // pictureBoxZoomResetLarge
            // 
            resources.ApplyResources(this.pictureBoxZoomResetLarge, "pictureBoxZoomResetLarge");
            this.pictureBoxZoomResetLarge.Name = "pictureBoxZoomResetLarge";
            this.pictureBoxZoomResetLarge.TabStop = false;
            // 
            // pictureBoxZoomFitLarge
            // 
            resources.ApplyResources(this.pictureBoxZoomFitLarge, "pictureBoxZoomFitLarge");
            this.pictureBoxZoomFitLarge.Name = "pictureBoxZoomFitLarge";
            this.pictureBoxZoomFitLarge.TabStop = false;
            // 
            // pictureBoxMaxRoiLarge
            // 
            resources.ApplyResources(this.pictureBoxMaxRoiLarge, "pictureBoxMaxRoiLarge");
            this.pictureBoxMaxRoiLarge.Name = "pictureBoxMaxRoiLarge";
            this.pictureBoxMaxRoiLarge.TabStop = false;
            // 
            // pictureBoxPlusLarge
            // 
            resources.ApplyResources(this.pictureBoxPlusLarge, "pictureBoxPlusLarge");
            this.pictureBoxPlusLarge.Name = "pictureBoxPlusLarge";
            this.pictureBoxPlusLarge.TabStop = false;
            // 
            // pictureBoxMinusLarge
            // 
            resources.ApplyResources(this.pictureBoxMinusLarge, "pictureBoxMinusLarge");
            this.pictureBoxMinusLarge.Name = "pictureBoxMinusLarge";
            this.pictureBoxMinusLarge.TabStop = false;
            // 
            // pictureBoxMaxLarge
            // 
            resources.ApplyResources(this.pictureBoxMaxLarge, "pictureBoxMaxLarge");
            this.pictureBoxMaxLarge.Name = "pictureBoxMaxLarge";
            this.pictureBoxMaxLarge.TabStop = false;
            // 
            // pictureBoxPlayBackwardLarge
            // 
            resources.ApplyResources(this.pictureBoxPlayBackwardLarge, "pictureBoxPlayBackwardLarge");
            this.pictureBoxPlayBackwardLarge.Name = "pictureBoxPlayBackwardLarge";
            this.pictureBoxPlayBackwardLarge.TabStop = false;
            // 
            // pictureBoxPrevLarge
            // 
            resources.ApplyResources(this.pictureBoxPrevLarge, "pictureBoxPrevLarge");
            this.pictureBoxPrevLarge.Name = "pictureBoxPrevLarge";
            this.pictureBoxPrevLarge.TabStop = false;
            // 
            // pictureBoxPauseLarge
            // 
            resources.ApplyResources(this.pictureBoxPauseLarge, "pictureBoxPauseLarge");
            this.pictureBoxPauseLarge.Name = "pictureBoxPauseLarge";
            this.pictureBoxPauseLarge.TabStop = false;
            // 
            // pictureBoxNextLarge
            // 
            resources.ApplyResources(this.pictureBoxNextLarge, "pictureBoxNextLarge");
            this.pictureBoxNextLarge.Name = "pictureBoxNextLarge";
            this.pictureBoxNextLarge.TabStop = false;
            // 
            // pictureBoxPlayForwardLarge
            // 
            resources.ApplyResources(this.pictureBoxPlayForwardLarge, "pictureBoxPlayForwardLarge");
            this.pictureBoxPlayForwardLarge.Name = "pictureBoxPlayForwardLarge";
            this.pictureBoxPlayForwardLarge.TabStop = false;
            // 
            // pictureBoxExportLarge
            // 
            resources.ApplyResources(this.pictureBoxExportLarge, "pictureBoxExportLarge");
            this.pictureBoxExportLarge.Name = "pictureBoxExportLarge";
            this.pictureBoxExportLarge.TabStop = false;
            // 
            // pictureBoxXLarge
            // 
            resources.ApplyResources(this.pictureBoxXLarge, "pictureBoxXLarge");
            this.pictureBoxXLarge.Name = "pictureBoxXLarge";
            this.pictureBoxXLarge.TabStop = false;
            // 
            // pictureBoxYLarge
            // 
            resources.ApplyResources(this.pictureBoxYLarge, "pictureBoxYLarge");
            this.pictureBoxYLarge.Name = "pictureBoxYLarge";
            this.pictureBoxYLarge.TabStop = false;
            // 
            // pictureBoxRecOffLarge
            // 
            resources.ApplyResources(this.pictureBoxRecOffLarge, "pictureBoxRecOffLarge");
            this.pictureBoxRecOffLarge.Name = "pictureBoxRecOffLarge";
            this.pictureBoxRecOffLarge.TabStop = false;
            // 
            // pictureBoxRecOnLarge
            // 
            resources.ApplyResources(this.pictureBoxRecOnLarge, "pictureBoxRecOnLarge");
            this.pictureBoxRecOnLarge.Name = "pictureBoxRecOnLarge";
            this.pictureBoxRecOnLarge.TabStop = false;
            // 
            // pictureBoxRecOffDisabledLarge
            // 
            resources.ApplyResources(this.pictureBoxRecOffDisabledLarge, "pictureBoxRecOffDisabledLarge");
            this.pictureBoxRecOffDisabledLarge.Name = "pictureBoxRecOffDisabledLarge";
            this.pictureBoxRecOffDisabledLarge.TabStop = false;
            // 
            // pictureBoxRecOnDisabledLarge
            // 
            resources.ApplyResources(this.pictureBoxRecOnDisabledLarge, "pictureBoxRecOnDisabledLarge");
            this.pictureBoxRecOnDisabledLarge.Name = "pictureBoxRecOnDisabledLarge";
            this.pictureBoxRecOnDisabledLarge.TabStop = false;
            // 
            // pictureBoxOpenWebCamSmall
            // 
            resources.ApplyResources(this.pictureBoxOpenWebCamSmall, "pictureBoxOpenWebCamSmall");
            this.pictureBoxOpenWebCamSmall.Name = "pictureBoxOpenWebCamSmall";
            this.pictureBoxOpenWebCamSmall.TabStop = false;
            // 
            // pictureBoxOpenWebCamLarge
            // 
            resources.ApplyResources(this.pictureBoxOpenWebCamLarge, "pictureBoxOpenWebCamLarge");
            this.pictureBoxOpenWebCamLarge.Name = "pictureBoxOpenWebCamLarge";
            this.pictureBoxOpenWebCamLarge.TabStop = false;
            // 
            // pictureBoxCloseWebCamSmall
            // 
            resources.ApplyResources(this.pictureBoxCloseWebCamSmall, "pictureBoxCloseWebCamSmall");
            this.pictureBoxCloseWebCamSmall.Name = "pictureBoxCloseWebCamSmall";
            this.pictureBoxCloseWebCamSmall.TabStop = false;
            // 
            // pictureBoxCloseWebCamLarge
            // 
            resources.ApplyResources(this.pictureBoxCloseWebCamLarge, "pictureBoxCloseWebCamLarge");
            this.pictureBoxCloseWebCamLarge.Name = "pictureBoxCloseWebCamLarge";
            this.pictureBoxCloseWebCamLarge.TabStop = false;
            // 
            // toolStripSecondary
            // 
            this.toolStripSecondary.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.toolStripSecondary.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolStripSecondary.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripSecondary.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparatorBegin});
            this.toolStripSecondary.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            resources.ApplyResources(this.toolStripSecondary, "toolStripSecondary");
            this.toolStripSecondary.Name = "toolStripSecondary";
            this.toolStripSecondary.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            // 
            // toolStripSeparatorBegin
            // 
            this.toolStripSeparatorBegin.Name = "toolStripSeparatorBegin";
            resources.ApplyResources(this.toolStripSeparatorBegin, "toolStripSeparatorBegin");
            this.toolStripSeparatorBegin.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical90;
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.toolStripSecondary);
            this.Controls.Add(this.pictureBoxCloseWebCamLarge);
            this.Controls.Add(this.pictureBoxCloseWebCamSmall);
            this.Controls.Add(this.pictureBoxOpenWebCamLarge);
            this.Controls.Add(this.pictureBoxOpenWebCamSmall);
            this.Controls.Add(this.pictureBoxRecOnDisabledLarge);
            this.Controls.Add(this.pictureBoxRecOffDisabledLarge);
            this.Controls.Add(this.pictureBoxRecOnLarge);
            this.Controls.Add(this.pictureBoxRecOffLarge);
            this.Controls.Add(this.pictureBoxYLarge);
            this.Controls.Add(this.pictureBoxXLarge);
            this.Controls.Add(this.pictureBoxExportLarge);
            this.Controls.Add(this.pictureBoxPlayForwardLarge);
            this.Controls.Add(this.pictureBoxNextLarge);
            this.Controls.Add(this.pictureBoxPauseLarge);
            this.Controls.Add(this.pictureBoxPrevLarge);
            this.Controls.Add(this.pictureBoxPlayBackwardLarge);
            this.Controls.Add(this.pictureBoxMaxLarge);
            this.Controls.Add(this.pictureBoxMinusLarge);
            this.Controls.Add(this.pictureBoxPlusLarge);
            this.Controls.Add(this.pictureBoxMaxRoiLarge);
            this.Controls.Add(this.pictureBoxZoomFitLarge);
            this.Controls.Add(this.pictureBoxZoomResetLarge);
            this.Controls.Add(this.pictureBoxZoomMinusLarge);
            this.Controls.Add(this.pictureBoxZoomPlusLarge);
            this.Controls.Add(this.pictureBoxTriggerLarge);
            this.Controls.Add(this.pictureBoxSnapshotLarge);
            this.Controls.Add(this.pictureBoxRamOffLarge);
            this.Controls.Add(this.pictureBoxRamOnLarge);
            this.Controls.Add(this.pictureBoxFolderOffLarge);
            this.Controls.Add(this.pictureBoxFolderOnLarge);
            this.Controls.Add(this.pictureBoxCamOnLarge);
            this.Controls.Add(this.pictureBoxCamOffLarge);
            this.Controls.Add(this.pictureBoxStopLarge);
            this.Controls.Add(this.pictureBoxStartLarge);
            this.Controls.Add(this.pictureBoxRecOffDisabled);
            this.Controls.Add(this.pictureBoxRecOnDisabled);
            this.Controls.Add(this.pictureBoxFolder);
            this.Controls.Add(this.pictureBoxTrashCan);
            this.Controls.Add(this.pictureBoxStopButton);
            this.Controls.Add(this.pictureBoxTrigger);
            this.Controls.Add(this.pictureBoxRamOn);
            this.Controls.Add(this.pictureBoxFolderOpen);
            this.Controls.Add(this.pictureBoxCamOn);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.pictureBoxRecOn);
            this.Controls.Add(this.toolStrip1);
            this.KeyPreview = true;
            this.Name = "Form1";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.onFormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.onFirstShown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Form1_OnMouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseUp);
            this.Resize += new System.EventHandler(this.onFormResize);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOn)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCamOn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolderOpen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRamOn)).EndInit();
            this.contextMenuGridLines.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTrigger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStopButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTrashCan)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolder)).EndInit();
            this.contextMenuRoiZoom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOnDisabled)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOffDisabled)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStartLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStopLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCamOffLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCamOnLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolderOnLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolderOffLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRamOnLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRamOffLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSnapshotLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTriggerLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxZoomPlusLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxZoomMinusLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxZoomResetLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxZoomFitLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMaxRoiLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPlusLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMinusLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMaxLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPlayBackwardLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrevLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPauseLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxNextLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPlayForwardLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxExportLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxXLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxYLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOffLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOnLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOffDisabledLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecOnDisabledLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxOpenWebCamSmall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxOpenWebCamLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCloseWebCamSmall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCloseWebCamLarge)).EndInit();
            this.toolStripSecondary.ResumeLayout(false);
            this.toolStripSecondary.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
