/*
 * Holds the main form's state and provides two helpers that switch groups of toolbar items on and
 * off. The fields fall into a few groups. Camera connection status codes, frame-rate counters and
 * preview throttling values are one. Feature-permission and visibility flags are another.
 * Delegates let background capture, recorder, exporter, serial-port and auto-delete code post
 * updates back to the form, and the rest are references to the menus, toolbars, status strip and
 * timers. showImagePlayerControls toggles the player buttons, and isShowingImagePlayer reads the
 * state back through the Prev button. showVideoSourceControls also checks the recording permission
 * flag.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Net.Http;
using System.Numerics;
using System.Threading;
using System.Windows.Forms;


namespace IXVAVIO
{
    /// <summary>
    /// MAIN Form CLASS
    /// </summary>
    public partial class Form1 : System.Windows.Forms.Form, 
                                 IMainFormUI,
                                 IChartMainWin,
                                 IRamRecorderEvents, 
                                 IVideoExporterEvents,
                                 ISerialPortEvents,
                                 IGridLineContextMenuAdapter,
                                 IFullScreenActions,
                                 IHistogramWindowEvents,
                                 IAutoDeleteEvents,
                                 IWinMediaCaptureEvents
    {
        /// <summary>
        /// These status codes are instance ints, not constants, so each one reads as zero until the
        /// class assigns it a value.
        /// </summary>
        private int CAM_CONNECT_STATUS_OVERHEATED;
        private int CAM_CONNECT_STATUS_START_FAILS;

        private int CAM_CONNECT_STATUS_MODEL_READ_FAILS;
        private int CAM_CONNECT_STATUS_UNKNOWN_SYSTEM;
        private int CAM_CONNECT_STATUS_OK;
        private int CAM_CONNECT_STATUS_OK_WAITING_START;
        

        private MainFormMessages _messages;
        ////////


        private volatile bool _initDone = false;

        //    - draw on GDI button images because  general graphics are lacking in winforms
        private string _monitorCameraImage;  // CAMERA
        private string _monitorDisplayImage; // DISPLAY
        /// <summary>
        /// Starts null, so code that draws button images must run after this is assigned.
        /// </summary>
        private ButtonImages _images = null;

        /// <summary>
        /// Two separate counters are kept: one measures the rate at which camera frames arrive and
        /// the other the rate at which frames are drawn, so the two can differ when display is
        /// throttled.
        /// </summary>
        private FpsCounter _fpsCamera=null;
        private FpsCounter _fpsDisplay = null;
        private Font _fpsOrigFont = null;
        private Font _fpsBolderFont = null;
        /// <summary>
        /// Starts at zero. A comparison against it before the first camera average is stored
        /// therefore sees any positive rate as a rise.
        /// </summary>
        private double _fpsAvgPrevCamera = 0;
        /// <summary>
        /// A zoom factor of 1.0 means no scaling, which matches the state the zoom-100 toolbar
        /// button represents.
        /// </summary>
        private double _zoomFactor = 1.0;


        /// <summary>
        /// The preview rate starts at 1 frame per second. It sits under an adjustable ceiling of 60
        /// and a hard ceiling of 120, so at start-up 1 &lt;= 60 &lt;= 120 holds.
        /// </summary>
        private double _previewFps = 1.0;
        private double _previewFpsMax = 60.0;
        private double _previewAbsoluteFpsMax = 120.0;
        /// <summary>
        /// No initializer, so both the delay and the last-update tick start at zero.
        /// </summary>
        private long _previewDelay ;
        private long _previewLastUpdate;

        /// <summary>
        /// A second delay and last-update pair, kept apart from the preview pair above so the
        /// frame-rate display can be refreshed on its own schedule.
        /// </summary>
        private long _fpsPreviewDelay;
        private long _fpsPreviewLastUpdate;
        //////



        /////// default visibilty of controls OFF, we can set default ON by settings config files

        private bool _bToolbarAllowed    = false;
        /// <summary>
        /// The Allowed flags gate whether a feature may appear at all; the show flags hold its
        /// current visibility. In showVideoSourceControls, for example, the RAM source button stays
        /// hidden while _bRecToolsAllowed is false, even when bShow is true.
        /// </summary>
        private bool _bStatusbarAllowed  = false;
        private bool _bZoomToolsAllowed  = false;
        private bool _bPreviewFpsToolsAllowed = false;
        private bool _bRecToolsAllowed   = false;
        private bool _bAnalysisToolsAllowed = false;
        private bool _bVideoSourcesAllowed = false;
        private bool _bXyLinesAllowed = false;
        private bool _bCalibrationAllowed = false;
        private bool _bStartStopButtonAllowed = false;
        private bool _bGainInToolbarAllowed = false;
        /// <summary>
        /// Starts false, so event handlers that check this flag do nothing until it is set.
        /// </summary>
        private bool _eventsEnabled = false;
        private bool _showPreviewFpsButtons = false;
        private bool _showZoomButtons = false;
        private bool _showCameraFps = false;
        private bool _showPreviewFps = false;
        private bool _bShowCameraTemp = false;
        private bool _showVideoRecButtons = false;
        /// <summary>
        /// A separate flag from _showVideoRecButtons; both start false.
        /// </summary>
        private bool _neverShowVideoRec = false;
        /////////


        private ImagePanel _imagePanel;

        /// <summary>
        /// Settings objects start null and must be assigned before any member that reads them is
        /// used.
        /// </summary>
        private AppConfig _appConfig;
        private CameraSettings _cameraSettings = null;
        private CalibrationSettings _calibrationSettings = null;
        private TrialPeriodMonitor _trialPeriod=null;
        /// <summary>
        /// Starts false; a bool flag that marks the trial-expired close sequence as begun.
        /// </summary>
        private bool _bTrialExpiredCloseEventBegin = false;

        //
        // delegate used to grab error messages from back ground thread capture thread, exceptional error condtions
        //
        private CaptureErrorCallback _capErrorCallback = null;
        /// <summary>
        /// The handler, the pending message text and the exception delegate all start null.
        /// </summary>
        private CaptureErrorHandler _capErrorHandler = null;
        private string _capErrorMessage = null;
        private ExceptionMessageDelegate _exceptionMessageDelegate = null;

        //
        // Delegates used to update the ui main thread messages
        //
        private string _statusBarPanelMouseText = null;
        /// <summary>
        /// Status bar texts start null; a null string is not the same as an empty one for code that
        /// compares them.
        /// </summary>
        private string _statusBarPanelVidRecText = null;
        private TrackBarRange _updateTrackBarRange = null;  // ui update delegate trackbar;
        private TrackBarPos   _updateTrackBarPos = null;    // ui update delegate trackbar;
        /// <summary>
        /// No initializer, so this holds the default value of ImagePlayer.ImagePlayerCmd until
        /// assigned.
        /// </summary>
        private ImagePlayer.ImagePlayerCmd _commandBeforeSliderDrag;

        private RamProgressUpdater _updateRamProgress = null;
        private ImageResTextUpdater _imageResTextUpdater = null;
        /// <summary>
        /// The current image width, height and bit depth all start at zero, so a text built from
        /// them before the first frame would show 0 x 0.
        /// </summary>
        private int _currentImgResX;
        private int _currentImgResY;
        private int _currentImgBits;

        private DisplayBufferClearCommand _displayBufferClearCommand = null;


        /// <summary>
        /// An int counter starting at zero.
        /// </summary>
        private int _processUiEventsCounter = 0;

        private LookupTableProgress _lutProgressUpdate = null;


        /// <summary>
        /// No initializer, so this holds DateTime.MinValue until first assigned. Any elapsed-time
        /// check against it before then sees a very large gap.
        /// </summary>
        private DateTime  _lastProgressBarClick;        


        /// <summary>
        /// The camera control is typed as the abstract base, so any concrete control subclass can
        /// be stored here; it is null until one is assigned.
        /// </summary>
        private AbstractCameraControll _camControll = null;

        private SnapshotSettings _snapshotSettings = null;


        /// <summary>
        /// The only public field in this list, so code outside the class can read and replace this
        /// filter string.
        /// </summary>
        public string _imageFileFilter;

        /// <summary>
        /// Placeholder texts for the image area start null.
        /// </summary>
        private string _noCameraSelectedText = null;
        private string _waitingPictureText = null;
        private string _waitingTriggerText = null;

        
        private CultureInfo _cultureInfo;
        /// <summary>
        /// No initializer, so this starts false.
        /// </summary>
        private bool _registered;


        private VideoRecorder _videoRecorder;
        private ImagePlayer _imagePlayer = null;


        /// <summary>
        /// ArrayList is untyped: each element comes back as object and must be cast when read. It
        /// starts null.
        /// </summary>
        private ArrayList _supportedCameras = null;

        

        /// <summary>
        /// One of two bool fields in this list that default to true; the other is
        /// _bUsingCameraQuickReConnect.
        /// </summary>
        private bool _bDoubleClickDoFit = true;
        private bool _bFullscreen = false;
        /// <summary>
        /// Window position, size and state are stored next to the fullscreen flags; a Point and a
        /// Size default to all-zero values until assigned.
        /// </summary>
        private Point _winPos;
        private Size _winSize;
        private FormWindowState _winState;
        private bool _bWasMaximizedBeforeFullscreen;

        // used to refresh display in display thread
        private int _imageUpdateID = 0;
        /// <summary>
        /// As a uint in the default unchecked context, incrementing past 4294967295 wraps this
        /// counter to 0.
        /// </summary>
        private uint _swTrigEventCntr = 0; // used to update trigger monitor OK
        private bool _bFirstCameraConnectPerformed = false;  // used to check if we can close camera cleanly if we exit the application
        private ProgressDialog _pleaseWaitDialog;

        
        /// <summary>
        /// The decimator, averaging helper, frame counter and start flag are grouped for measuring
        /// frame rate while drawing is disabled. The counter starts at 0 and the flag starts false.
        /// </summary>
        private FrameDecimator  _frameDecimator;
        private AvgComputer _drawDisabledAvgFps;
        private uint _drawDisabledFpsFrameCounter = 0;
        private bool _bDrawDisabledFpsAvgStarts = false;

        private CameraReConnectorState _camReconnectorState;
        private bool _bCamReConnectPaused = false;
        private uint _camReConnectDotCounter = 0;
        /// <summary>
        /// No initializer, so this is DateTime.MinValue until a quick reconnect records its start
        /// time.
        /// </summary>
        private DateTime _camQuickReConnectStartedAt;
        /// <summary>
        /// Defaults to true, so quick reconnect is in use unless changed.
        /// </summary>
        private bool _bUsingCameraQuickReConnect=true;

        /// <summary>
        /// These guards are int-typed and start at 0; an int, unlike a bool, can be swapped
        /// atomically with System.Threading.Interlocked.
        /// </summary>
        private int _timerCamWatchDogLock = 0;
        private int _timerCamTempUpdateLock = 0;


        ///////////////////////////////////////////
        //
        // Recording and video exporter buffer background thread callbacks
        // 
        // callback to objects for updating our GUI
        private VideoExporterProgressUpdate _exporterProgressDelegate;
        private VideoExporterExportEnds _exporterExportEndsDelegate;
        private VideoExporterError _exporterErrorDelegate;
        private RamRecorderPrePostTriggerRecordComplete _ramRecorderCompleteDelegate;

        private VideoExporterThread _videoExporter;

        /// <summary>
        /// Marked volatile so a write on one thread is seen by reads on other threads without a
        /// lock. It does not make a read-then-write sequence atomic. It starts false.
        /// </summary>
        private volatile bool _ramAndvideoExporterEventsEnabled = false;

        /// <summary>
        /// The webcam capture object and its three close-event delegates. The two close delegates
        /// start null, and the re-entry guard is an int starting at 0.
        /// </summary>
        private WinMediaCapture _winMediaCapture; // Webcam
        private MediaCaptureEvent _mediaCaptureUserCloseDelegate;          
        private MediaCaptureEvent _mediaCaptureThreadCloseBeginDelegate = null;
        private MediaCaptureEvent _mediaCaptureThreadCloseCompleteDelegate = null;
        private int _mediaCaptureReEntryGuard = 0;

        /// <summary>
        /// Starts null until a serial port listener is created.
        /// </summary>
        private SerialPortListener _serialPortListener = null;

        // Serial port callback delegates to update trigger state
        // when start/stop button is pressed externally
        private SerialPortEventTriggerHandler _serialPortRingIndDelegate;
        /// <summary>
        /// Separate handler fields for the DSR and CTS pins, next to the ring-indicator one, so
        /// each input line can have its own delegate.
        /// </summary>
        private SerialPortEventTriggerHandler _serialPortDsrPinDelegate;
        private SerialPortEventTriggerHandler _serialPortCtsPinDelegate;



        private StartStopButtonState _startStopButtonState;
        /// <summary>
        /// A second start/stop state kept apart from the current one, so the state at the moment
        /// the camera was lost is not overwritten by later changes.
        /// </summary>
        private StartStopButtonState _startStopButtonStateWhenCamLost;
        private UiUpdateState  _externalStartStopEnabledState;
        /// <summary>
        /// The last external command starts false and the command count starts at 0. Both re-entry
        /// guards are 64-bit longs starting at 0.
        /// </summary>
        private bool _lastExternalStartStopCommand = false;
        private long _numberOfExternalStartStopCommands = 0;
        private long _externalStartStopReEntryGuard = 0;
        private long _externalRecOnOffReEntryGuard = 0;

        private ImageAdjustmentDialog _imgAdjustmentDialog;
        
        private HistogramWindow _histogram;

        private FullScreenControls _fullScreenCtrls;

        private FileAutoDeleter _autoDeleter;
        /// <summary>
        /// The auto-delete statistics, animation and five callback delegates have no initializers,
        /// so all are null until assigned.
        /// </summary>
        private AutoDeleteStats _autoStats;
        private AutoDeleteCharAnim _autoDelAnim ;
        private AutoDeleteCallback _autoDelUpdate;
        private AutoDeleteCallback _autoDelScanning;
        private AutoDeleteCallback _autoDelDeleting;
        private AutoDeleteCallback _autoDelScanBegin;
        private AutoDeleteCallback _autoDelScanEnds;

        private CameraTemperatureMonitor _tempMonitor;


        /// <summary>
        /// Starts null until the diagnostics log is assigned.
        /// </summary>
        private DiagnosticLog _diagnosticsLog;
        ////

        private MultiToolbarController _multiToolbarController;

        /// <summary>
        /// Menu, toolbar, status strip, picture box and timer references follow. As reference
        /// fields they are null until the form creates and assigns each control.
        /// </summary>
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItemFile;
        private System.Windows.Forms.MenuItem menuItemOpenCamera;
        private System.Windows.Forms.MenuItem menuItemOpenImage;
        private System.Windows.Forms.MenuItem menuItemExit;
        private System.Windows.Forms.MenuItem menuItemSaveAs;
        private System.Windows.Forms.MenuItem menuItemCloseCamera;
        private System.Windows.Forms.MenuItem menuItemSettingsSnapshot;
        private System.Windows.Forms.MenuItem menuItemSettingsCamera;
        private System.Windows.Forms.MenuItem menuItemViewShowStatusbar;
        private System.Windows.Forms.MenuItem menuItemViewShowCameraFps;
        private System.Windows.Forms.MenuItem menuItemSettings;
        private System.Windows.Forms.MenuItem menuItemHelp;
        private System.Windows.Forms.MenuItem menuItemUserManual;
        private System.Windows.Forms.MenuItem menuItemAbout;
        private System.Windows.Forms.MenuItem menuItemViewShowZoomTools;
        private System.Windows.Forms.MenuItem menuItemViewShowToolbar;
        private System.Windows.Forms.MenuItem menuItemView;
        private System.Windows.Forms.Label labelSeparator;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.MenuItem menuItemViewShowPreviewFpsButtons;
        private System.Windows.Forms.MenuItem menuItemRegistrationInfo;
        private System.Windows.Forms.MenuItem menuItemSettingsVideoRec;
        private System.Windows.Forms.MenuItem menuItemViewShowVideoRecording;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSepZoom;
        private System.Windows.Forms.ToolStripSeparator toolStripSepPreview;
        private System.Windows.Forms.ToolStripLabel toolStripLabelPercent;
        private System.Windows.Forms.ToolStripLabel toolStripLabelPrevText;
        private System.Windows.Forms.ToolStripButton toolStripButtonSnapshot;
        private System.Windows.Forms.ToolStripButton toolStripButtonVideoRec;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxRecordTag;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoomMinus;
        private System.Windows.Forms.ToolStripTextBox toolStripTextZoom;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoomPlus;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoom100;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoomFit;
        private System.Windows.Forms.ToolStripButton toolStripButtonPreviewMinus;
        private System.Windows.Forms.ToolStripSeparator toolStripSepRecord;
        private System.Windows.Forms.ToolStripButton toolStripButtonPreviewPlus;
        private System.Windows.Forms.ToolStripButton toolStripButtonPreviewMax;
        private System.Windows.Forms.PictureBox pictureBoxRecOn;
        private System.Windows.Forms.PictureBox pictureBoxAnalyzeOff;
        private System.Windows.Forms.MenuItem menuItemImageAnalysis;
        private System.Windows.Forms.MenuItem menuItemViewShowVideoAnalysis;
        private System.Windows.Forms.MenuItem menuItemOutputGraph;
        /// <summary>
        /// The container that the form's components can be added to; it starts null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripLabel toolStripLabelSrc;
        private System.Windows.Forms.ToolStripButton toolStripButtonSrcCam;
        private System.Windows.Forms.ToolStripButton toolStripButtonSrcFolder;
        private System.Windows.Forms.ToolStripButton toolStripButtonSrcRam;
        private System.Windows.Forms.ToolStripSeparator toolStripSepPlayer;
        private System.Windows.Forms.ToolStripButton toolStripButtonPrev;
        private System.Windows.Forms.ToolStripButton toolStripButtonPause;
        private System.Windows.Forms.ToolStripButton toolStripButtonPlayForward;
        private System.Windows.Forms.ToolStripButton toolStripButtonNext;
        private System.Windows.Forms.ToolStripButton toolStripButtonPlayBackward;
        /// <summary>
        /// A TrackBar is a Control, not a ToolStripItem, so it can only sit on a ToolStrip inside a
        /// ToolStripControlHost; the host and the bar are kept as two fields.
        /// </summary>
        private System.Windows.Forms.ToolStripControlHost toolStripTrackBarHost;
        private System.Windows.Forms.TrackBar toolStripTrackBarVideoPos;
        /// <summary>
        /// A plain ProgressBar, which is a different type from the ToolStripProgressBar
        /// statusProgressBar on the status strip.
        /// </summary>
        private System.Windows.Forms.ProgressBar ramFullness;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelMouse;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelFps;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelRecord;
        private System.Windows.Forms.ToolStripProgressBar statusProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelRAM;
        private System.Windows.Forms.ToolStripButton toolStripButtonExport;
        private System.Windows.Forms.MenuItem menuItemAnalysisSpacer;
        private System.Windows.Forms.MenuItem menuItemFullscreen;
        private System.Windows.Forms.MenuItem menuItemViewShowSources;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelRes;
        private System.Windows.Forms.PictureBox pictureBoxCamOn;
        private System.Windows.Forms.PictureBox pictureBoxFolderOpen;
        private System.Windows.Forms.PictureBox pictureBoxRamOn;
        private System.Windows.Forms.Timer startupTimer;
        private System.Windows.Forms.MenuItem menuItemViewShowGrid;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorGrid;
        private System.Windows.Forms.ToolStripButton toolStripButtonGridX;
        private System.Windows.Forms.ToolStripButton toolStripButtonGridY;
        private System.Windows.Forms.ContextMenuStrip contextMenuGridLines;
        private System.Windows.Forms.ToolStripMenuItem moveLineToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteLineToolStripMenuItem;
        private System.Windows.Forms.MenuItem menuItemViewRotate90Degrees;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.PictureBox pictureBoxTrigger;
        private System.Windows.Forms.ToolStripButton toolStripButtonTrigger;
        /// <summary>
        /// A WinForms timer raises Tick on the UI thread, so its handler can touch controls
        /// directly.
        /// </summary>
        private System.Windows.Forms.Timer timerCameraReConnect;
        private System.Windows.Forms.MenuItem menuItemSettingsCalibration;
        private System.Windows.Forms.ToolStripButton toolStripButtonStartStop;
        private System.Windows.Forms.PictureBox pictureBoxStopButton;
        private System.Windows.Forms.MenuItem menuItemImgAdjustment;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelCamTemp;
        /// <summary>
        /// The timer paired with _timerCamTempUpdateLock, the int guard declared earlier.
        /// </summary>
        private System.Windows.Forms.Timer timerCamTempUpdate;
        private System.Windows.Forms.MenuItem menuItemGridProps;
        private System.Windows.Forms.ToolStripMenuItem unlockLineToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lockLineToolStripMenuItem;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItemFullScreenFit;
        private System.Windows.Forms.MenuItem menuItemShowZoomInFullScreen;
        private System.Windows.Forms.MenuItem menuItemShowHistogram;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelSep;
        private System.Windows.Forms.ToolStripStatusLabel statusAutoDelImg;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelAutoDelAnim;
        private System.Windows.Forms.PictureBox pictureBoxTrashCan;
        private System.Windows.Forms.PictureBox pictureBoxFolder;
        private System.Windows.Forms.ToolStripTextBox toolStripTextFps;
        /// <summary>
        /// These timers, like the others here, start null until created.
        /// </summary>
        private System.Windows.Forms.Timer timerFpsUpdate;
        private System.Windows.Forms.Timer timerTrialCheck;
        private System.Windows.Forms.Timer timerDelayedClose;
        private System.Windows.Forms.ToolStripSeparator toolStripSepGain;
        private System.Windows.Forms.ToolStripLabel toolStripLabelGain;
        private System.Windows.Forms.ToolStripButton toolStripButtonGainPlus;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxGain;
        private System.Windows.Forms.ToolStripButton toolStripButtonGainMinus;
        private System.Windows.Forms.Timer timerGainUpdate;
        private System.Windows.Forms.MenuItem menuItemExtControl;
        private System.Windows.Forms.ContextMenuStrip contextMenuRoiZoom;
        private System.Windows.Forms.ToolStripMenuItem zoomToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem roiToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem cancelToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorSyncDelay;
        private System.Windows.Forms.ToolStripButton toolStripButtonSyncMinus;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxSyncDelay;
        private System.Windows.Forms.ToolStripButton toolStripButtonSyncPlus;
        private System.Windows.Forms.Timer timerSyncDelayUpdate;
        private System.Windows.Forms.ToolStripLabel toolStripLabelSyncDelay;
        private System.Windows.Forms.MenuItem menuItemChangeLang;
        private System.Windows.Forms.MenuItem menuItemShowFpsTune;
        private System.Windows.Forms.ToolStripSeparator toolStripSepFpsTune;
        private System.Windows.Forms.ToolStripButton toolStripButtonFpsTuneMinus;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxFpsTune;
        private System.Windows.Forms.ToolStripButton toolStripButtonFpsTunePlus;
        private System.Windows.Forms.ToolStripLabel toolStripLabelFpsTune;
        private System.Windows.Forms.MenuItem menuItemShowMaxROI;
        private System.Windows.Forms.ToolStripButton toolStripButtonMaxROI;
        private System.Windows.Forms.ToolStripMenuItem maxROIToolStripMenuItem;
        /// <summary>
        /// Disabled-looking versions of the recording images, kept as picture boxes like the
        /// enabled ones.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBoxRecOnDisabled;
        private System.Windows.Forms.PictureBox pictureBoxRecOffDisabled;
        private System.Windows.Forms.MenuItem menuItemShowSyncDelay;
        private System.Windows.Forms.MenuItem menuItemViewShowPreviewFps;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelViewFps;
        private System.Windows.Forms.Timer timerFpsStats;
        private System.Windows.Forms.MenuItem menuItemViewLargeButtons;
        /// <summary>
        /// The Large picture boxes mirror the small image boxes one for one in large size.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBoxStartLarge;
        private System.Windows.Forms.PictureBox pictureBoxStopLarge;
        private System.Windows.Forms.PictureBox pictureBoxCamOffLarge;
        private System.Windows.Forms.PictureBox pictureBoxCamOnLarge;
        private System.Windows.Forms.PictureBox pictureBoxFolderOnLarge;
        private System.Windows.Forms.PictureBox pictureBoxFolderOffLarge;
        private System.Windows.Forms.PictureBox pictureBoxRamOnLarge;
        private System.Windows.Forms.PictureBox pictureBoxRamOffLarge;
        private System.Windows.Forms.PictureBox pictureBoxSnapshotLarge;
        private System.Windows.Forms.PictureBox pictureBoxTriggerLarge;
        private System.Windows.Forms.PictureBox pictureBoxZoomPlusLarge;
        private System.Windows.Forms.PictureBox pictureBoxZoomMinusLarge;
        private System.Windows.Forms.PictureBox pictureBoxZoomResetLarge;
        private System.Windows.Forms.PictureBox pictureBoxZoomFitLarge;
        private System.Windows.Forms.PictureBox pictureBoxMaxRoiLarge;
        private System.Windows.Forms.PictureBox pictureBoxPlusLarge;
        private System.Windows.Forms.PictureBox pictureBoxMinusLarge;
        private System.Windows.Forms.PictureBox pictureBoxMaxLarge;
        private System.Windows.Forms.PictureBox pictureBoxPlayBackwardLarge;
        private System.Windows.Forms.PictureBox pictureBoxPrevLarge;
        private System.Windows.Forms.PictureBox pictureBoxPauseLarge;
        private System.Windows.Forms.PictureBox pictureBoxNextLarge;
        private System.Windows.Forms.PictureBox pictureBoxPlayForwardLarge;
        private System.Windows.Forms.PictureBox pictureBoxExportLarge;
        private System.Windows.Forms.PictureBox pictureBoxXLarge;
        private System.Windows.Forms.PictureBox pictureBoxYLarge;
        private System.Windows.Forms.PictureBox pictureBoxRecOffLarge;
        private System.Windows.Forms.PictureBox pictureBoxRecOnLarge;
        private System.Windows.Forms.PictureBox pictureBoxRecOffDisabledLarge;
        private System.Windows.Forms.PictureBox pictureBoxRecOnDisabledLarge;
        private System.Windows.Forms.MenuItem menuItemViewShowWebCam;
        private System.Windows.Forms.ToolStripButton toolStripButtonWebCam;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItemViewVerticalButtons;
        private System.Windows.Forms.ToolStripSeparator toolStripSepWebCam;
        /// <summary>
        /// Open and close webcam images, each in a small and a large version.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBoxOpenWebCamSmall;
        private System.Windows.Forms.PictureBox pictureBoxOpenWebCamLarge;
        private System.Windows.Forms.PictureBox pictureBoxCloseWebCamSmall;
        private System.Windows.Forms.PictureBox pictureBoxCloseWebCamLarge;
        private System.Windows.Forms.MenuItem menuItemCloudUpload;
        /// <summary>
        /// A second tool strip, separate from toolStrip1.
        /// </summary>
        private System.Windows.Forms.ToolStrip toolStripSecondary;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorBegin;
        private System.Windows.Forms.Label ramLabel;

        /// <summary>
        /// Starts null until an export dialog is assigned.
        /// </summary>
        private ExportDialog _exportDialog;

        /// <summary>
        /// The return attribute asks for one-byte marshalling of the bool and matters only when the
        /// method is crossed by interop. The result is the visibility of the Prev button, which
        /// showImagePlayerControls switches together with the other player buttons. The getter of
        /// ToolStripItem.Visible reports false while the parent strip is hidden, even after the
        /// item was set visible.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool isShowingImagePlayer() { return toolStripButtonPrev.Visible; }


        /// <summary>
        /// Show or hide video source controls from our toolbar
        /// </summary>
        /// <param name="bShow"></param>
        private void showVideoSourceControls(bool bShow)
        {
            // The label, camera and folder buttons follow bShow directly.
            this.toolStripLabelSrc.Visible = bShow;
            this.toolStripButtonSrcCam.Visible = bShow;
            this.toolStripButtonSrcFolder.Visible = bShow;
            // The RAM button needs both bShow and _bRecToolsAllowed. With bShow true and the flag
            // false, the camera and folder buttons appear but the RAM button stays hidden.
            this.toolStripButtonSrcRam.Visible = bShow && _bRecToolsAllowed; ;
        }
        /// <summary>
        /// Show or hide all player controls from our toolbar
        /// </summary>
        /// <param name="bShow"></param>
        private void showImagePlayerControls(bool bShow)
        {
            // All eight player items take the same value, so isShowingImagePlayer, which reads
            // only the Prev button, stays in step with the whole group.
            this.toolStripSepPlayer.Visible = bShow;
            this.toolStripButtonPrev.Visible = bShow;
            this.toolStripButtonPause.Visible = bShow;
            this.toolStripButtonPlayForward.Visible = bShow;
            this.toolStripButtonNext.Visible = bShow;
            this.toolStripButtonPlayBackward.Visible = bShow;
            // Visibility is set on the trackbar itself, not on toolStripTrackBarHost.
            this.toolStripTrackBarVideoPos.Visible = bShow;
            // The export button is switched with the player controls, so it shows and hides along
            // with them.
            this.toolStripButtonExport.Visible = bShow;
        }


    }
}
