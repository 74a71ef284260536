/*
 * Lets the user tune the gain, gamma and gray-level mapping curve of an adjustable image source,
 * comparing a frame taken without adjustments to one taken with them. showDialogUi stores the
 * source; Load registers two source callbacks, captures a frame with the look-up table and
 * hardware gamma neutralized, then applies the saved settings and captures a second frame. The
 * source's thread hands each frame to the UI thread through _captureMode, one-item ConcurrentBags,
 * a DispBuf, _cameraMutex and BeginInvoke into onFrameCapturedEvent, which stops acquisition
 * before rendering. Test uploads the UI settings and recaptures, Set applies and saves them, and
 * Cancel restores the stored originals.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;



namespace IXVAVIO {

    public partial class ImageAdjustmentDialog : Form, IHistogramUiEvents {
#region members
        /// <summary>
        /// The three kCaptureMode values are the states of _captureMode: None means no frame is
        /// wanted, Original asks for a frame without adjustments and Adjusted asks for a frame
        /// taken through the current settings. imgQueryForNewBuffer hands out buffers only in the
        /// last two states.
        /// </summary>
        private static int kCaptureModeNone = 0;
        private static int kCaptureModeOriginal = 1;
        private static int kCaptureModeAdjusted = 2;
        /// <summary>
        /// Passed to the DispBuf constructor as its buffer count.
        /// </summary>
        private static int kNumOfCaptureBuffers = 2;

        /// <summary>
        /// kDoFalse and kDoTrue are the values stored in _iDoPerformFormInitialization, returned
        /// from the LUT progress handler and used as byte flags when choosing how many bar rows to
        /// show.
        /// </summary>
        private static int kDoFalse = 0;
        private static int kDoTrue = 1;

        /// <summary>
        /// Converts between the decimal gamma in numericUpDownGamma and the integer gamma of the
        /// track bar and LUTSettings: 1.25 in the box is 125 on the slider.
        /// </summary>
        private static decimal kGammaScale = (decimal)100.0;

        private MessageBundle _messages;
        /// <summary>
        /// A string used as the lock object shared by imgReceivedCallback on the source's thread
        /// and ImageAdjustmentDialog_FormClosing on the UI thread, so a frame is never accepted
        /// after closing has begun.
        /// </summary>
        private string _cameraMutex; //mutex to use
        private bool _bFormClosing;
        private bool _bTrialExpiringAndClosing;
        private CloseReason _closeReason;
        private AbstractAdjustableSource _pSource; //the source we are manipulating
        private DispBuf _dispBuf;

        /// <summary>
        /// Each bag holds at most one frame: imgReceivedCallback adds only when Count is 0 and the
        /// UI thread takes the frame out, so the bags act as one-slot mailboxes between the
        /// threads.
        /// </summary>
        private ConcurrentBag<ImageWithHistogram> _pOrigImgCont; //refcounted pointer to bitmap container holding the original image
        private ConcurrentBag<ImageWithHistogram> _pAdjustedImgCont; //refcounted pointer to bitmap container holding the output of the camera frame capured by the UI

        private ImageWithHistogram _pOrigIwh; //refcounted pointer to the original image - this pointer should not be changed after it is initialized
        private ImageWithHistogram _pAdjustedIwh; //refcounted pointer to the output (adjusted) image

        //UI controls
        private HistogramPanel _origImgHistogramPanel;  //custom control to display histogram of the original image
        private HistogramPanel _adjImgHistogramPanel;  //custom control to displayy histogram of the adjusted image

        private UnfilteredImagePanel _origImgPanel; //the original image (this custom control does not scale up or down the image)
        private UnfilteredImagePanel _adjImgPanel; //the adjusted image (this custom control does not scale up or down the image)

        private LUTSettings _origLUTSettings; //the original LUT settings loaded from the configuration
        private LUTSettings _effectiveLUTSettings; //the last LUT settings sent to the camera, this is also the effective LUT settings currently configured on the camera
        private LUTSettings _newLUTSettings; //the new LUT settings to be loaded on the camera (it is used for communication between threads)

        /// <summary>
        /// Stays -1 while the source has no controllable gain; enableUiControls enables the gain
        /// controls only when this is 0 or more.
        /// </summary>
        private int _origGain;
        /// <summary>
        /// The X axis range of the adjusted-image histogram, taken as the lowest and highest target
        /// gray value of the visible bars by getCurrentUiNewValueRange.
        /// </summary>
        private ValueRange _adjImgXAxisRange;

        /// <summary>
        /// Read and written only through Interlocked so the source's thread and the UI thread see
        /// the same capture state.
        /// </summary>
        private int _captureMode;

        //delegation handlers used when marshalling execution to the UI thread
        private delegate void FrameCapturedEvent(int mode);
        /// <summary>
        /// Created once in the constructor and reused by every BeginInvoke from
        /// imgReceivedCallback.
        /// </summary>
        private FrameCapturedEvent _frameCaptureEventDelegate;
        /// <summary>
        /// Passed to setEffectiveLookupTable so the source can report upload progress to
        /// handleLookupTableProgress.
        /// </summary>
        private LookupTableProgress _lutProgressUpdate;

        private unsafe HWND__* _hwndSelf; //a handle to self

        /// <summary>
        /// While kDoTrue, onFrameCapturedEvent routes frames through the initialization path
        /// (initializeOrigImgUi, then initializeAdjustedImgUiAndEnableControls) instead of the
        /// normal redraw path; it is reset when the first adjusted frame arrives and after the
        /// dialog closes.
        /// </summary>
        private uint _iDoPerformFormInitialization;
        private bool _bSettingsChanged; //true if the new settings uploaded differ to int hose read initially on load
        private bool _bErrors; //signals that error has occurred somewhere so form close to cancel

        private UiUpdateState _gainBarUpdateState; //used to detect if we need to update (based on which controls changed) the Gain slider only
        private UiUpdateState _gammaBarUpdateState; //used to detect if we need to update (based on which controls changed) the Gamma slider only

        /// <summary>
        /// The label, position box, caption and target gray box of the third and fourth bar rows;
        /// their first element's Visible state stands for the whole row in
        /// updateVisibilityOfGrayValueMappingControls.
        /// </summary>
        private Control[] _barControls3;
        private Control[] _barControls4;
        /// <summary>
        /// Indexed by bar id 0 to 3 (A to D), the same numbering used by
        /// onGrayscaleBarValueChanged.
        /// </summary>
        private NumericUpDown[] _tgtGrayNumUpDowns;
        private TextBox[] _barPosBoxes;

        private bool _bLookUpTableEnabled; //latest known state of the look-up table enable/disable
        private bool _bOrigLookUpTableEnabled; //the initial state of the look-up table enable/disable

        #endregion //members

#region sourceGeneratedMembersDeclarations
        private TableLayoutPanel tableLayoutMain;
        private GroupBox groupBoxGain;
        private GroupBox groupBoxHelp;
        private Label labelHelp;
        private GroupBox groupBoxOrigImg;
        private GroupBox groupBoxAdjustedImg;
        private GroupBox groupBoxHistOfOrig;
        private GroupBox groupBoxHistOfAdjusted;
        private GroupBox groupBoxGrayMapping;
        private TableLayoutPanel tableLayoutButtons;
        private Button buttonTest;
        private Button buttonCancel;
        private Button buttonSet;
        private GroupBox groupBoxGamma;
        private TrackBar trackBarGamma;
        private TableLayoutPanel tableLayoutValues;
        private TextBox textBoxValueA;
        private TextBox textBoxValueB;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label labelGain;
        private Label labelGammaMax;
        private Label labelGammaMin;
        private Label label5;
        private Label labelCurrentGamma;
        private NumericUpDown numericUpDownSetGrayA;
        private NumericUpDown numericUpDownSetGrayB;
        private StatusStrip statusStrip;
        private ToolStripProgressBar toolStripProgressBar;
        private ToolStripStatusLabel toolStripStatusLabel;
        private Button buttonDefaults;
        private Label labelBar3;
        private Label labelBar4;
        private TextBox textBoxValueC;
        private TextBox textBoxValueD;
        private Label labelValue3;
        private Label labelValue4;
        private NumericUpDown numericUpDownSetGrayC;
        private NumericUpDown numericUpDownSetGrayD;
        private Label labelNumBars;
        private NumericUpDown numericUpDownNumBars;
        private Label labelGainMinMax;
        private NumericUpDown numericUpDownGain;
        private TrackBar trackBarGain;
        private NumericUpDown numericUpDownGamma;
        private Label labelGainMax;
        private Label labelGainMin;
        private Label labelGainRounded;
        private Button buttonEnableDisable;
        private System.ComponentModel.IContainer components;
#endregion

#region
        /// <summary>
        /// Sets every field to its idle state, builds the designer controls, groups the bar-row
        /// controls into arrays and then adds the custom image and histogram panels. If any step
        /// throws, bSuccess stays false and the finally block disposes the base form before the
        /// exception leaves the constructor.
        /// </summary>
        unsafe public ImageAdjustmentDialog(MessageBundle pBundle) : base () {
            this._captureMode = kCaptureModeNone;

            bool bSuccess = false;
            try {
                this._messages = pBundle;
                this._cameraMutex = "ImageAdjustmentDialog camera mutex";
                this._bFormClosing = false;
                this._bTrialExpiringAndClosing = false;
                this._pSource = null;
                this._origImgHistogramPanel = null;
                this._adjImgHistogramPanel = null;
                this._origImgPanel = null;
                this._adjImgPanel = null;
                this._pOrigIwh = null;
                this._pAdjustedIwh = null;
                this._origLUTSettings = null;
                this._effectiveLUTSettings = null;
                this._newLUTSettings = null;
                this._adjImgXAxisRange = new ValueRange();
                this._origGain = -1;
                this._bLookUpTableEnabled = true;
                this._bOrigLookUpTableEnabled = true;

                // The DispBuf and both bags are created once and reused across showings;
                // clearBuffers empties them at every Load.
                this._dispBuf = new DispBuf(kNumOfCaptureBuffers);
                this._pOrigImgCont = new ConcurrentBag<ImageWithHistogram>();
                this._pAdjustedImgCont = new ConcurrentBag<ImageWithHistogram>();
                this._frameCaptureEventDelegate = this.onFrameCapturedEvent;
                this._lutProgressUpdate = this.handleLookupTableProgress;
                this._hwndSelf = (HWND__*)0;

                this._closeReason = CloseReason.None;
                this._iDoPerformFormInitialization = (uint)kDoFalse;
                this._bSettingsChanged = false;
                this._bErrors = false;
                this._gainBarUpdateState = new UiUpdateState();
                this._gammaBarUpdateState = new UiUpdateState();

                this.InitializeComponent(); //designer code

                this._barControls3 = new Control[] {
                    this.labelBar3, this.textBoxValueC, this.labelValue3, this.numericUpDownSetGrayC
                };

                this._barControls4 = new Control[] {
                    this.labelBar4, this.textBoxValueD, this.labelValue4, this.numericUpDownSetGrayD
                };

                this._tgtGrayNumUpDowns = new NumericUpDown[] { 
                    this.numericUpDownSetGrayA, this.numericUpDownSetGrayB,
                    this.numericUpDownSetGrayC, this.numericUpDownSetGrayD
                };

                this._barPosBoxes = new TextBox[] { 
                    this.textBoxValueA, this.textBoxValueB, this.textBoxValueC, this.textBoxValueD
                };

                // Uses the image player type while no source is known, which hides and disables
                // the enable/disable button until showDialogUi sets the real source type.
                this.updateButtonEnableDisableState(this._bLookUpTableEnabled, VideoSource.kImagePlayer); //use image player since it is the stricter when there is no camera

                //intialize the graphical parts of the form
                this.initializeImgPanels();
                // Must run after InitializeComponent, because both panel builders add their panels
                // to group boxes created there.
                this.initializeHistogramPanels();

                bSuccess = true;
            } finally {
                if(!bSuccess) {
                    // Only reached when construction failed, so a half-built form is disposed
                    // rather than left to the finalizer.
                    base.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions] //https://msdn.microsoft.com/en-us/library/ms182565.aspx
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if(disposing) {
                try {
                    this.disposeResources();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Disposes a source still attached, then drops the panel references and clears the control
        /// arrays; the panels themselves are children of their group boxes and are disposed with
        /// the form's control tree by the base Dispose.
        /// </summary>
        private void disposeResources() {
            //free any unmanaged resources

            //first close any image source if opened
            AbstractAdjustableSource pSrc = this._pSource;
            if(pSrc != null) {
                ((IDisposable)pSrc).Dispose();
                // showDialogUi clears _pSource after ShowDialog returns, so a source is disposed
                // here only if the form is disposed while a source is still attached.
                this._pSource = null;
            }
            this._origImgHistogramPanel = null;
            this._adjImgHistogramPanel = null;
            this._origImgPanel = null;
            this._adjImgPanel = null;

            Control[] c3 = this._barControls3;
            Array.Clear(c3, 0, c3.Length);
            this._barControls3 = null;

            Control[] c4 = this._barControls4;
            Array.Clear(c4, 0, c4.Length);
            this._barControls4 = null;

            NumericUpDown[] n = this._tgtGrayNumUpDowns;
            Array.Clear(n, 0, n.Length);
            this._tgtGrayNumUpDowns = null;

            TextBox[] t = this._barPosBoxes;
            Array.Clear(t, 0, t.Length);
            this._barPosBoxes = null;

            System.ComponentModel.IContainer c = this.components;
            if(c != null) {
                c.Dispose();
            }
        }
#endregion

#region
        /// <summary>
        /// Designer-built layout: creates the controls, applies the localized resources and
        /// connects each control to its handler in this class (value changes, validation,
        /// scrolling, clicks, Load and FormClosing).
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageAdjustmentDialog));
            this.tableLayoutMain = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxGrayMapping = new System.Windows.Forms.GroupBox();
            this.tableLayoutValues = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.numericUpDownSetGrayA = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownSetGrayB = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxValueA = new System.Windows.Forms.TextBox();
            this.textBoxValueB = new System.Windows.Forms.TextBox();
            this.labelBar3 = new System.Windows.Forms.Label();
            this.labelBar4 = new System.Windows.Forms.Label();
            this.textBoxValueC = new System.Windows.Forms.TextBox();
            this.textBoxValueD = new System.Windows.Forms.TextBox();
            this.labelValue3 = new System.Windows.Forms.Label();
            this.labelValue4 = new System.Windows.Forms.Label();
            this.numericUpDownSetGrayC = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownSetGrayD = new System.Windows.Forms.NumericUpDown();
            this.labelNumBars = new System.Windows.Forms.Label();
            this.numericUpDownNumBars = new System.Windows.Forms.NumericUpDown();
            this.buttonEnableDisable = new System.Windows.Forms.Button();
            this.groupBoxGain = new System.Windows.Forms.GroupBox();
            this.labelGainRounded = new System.Windows.Forms.Label();
            this.labelGainMax = new System.Windows.Forms.Label();
            this.labelGainMin = new System.Windows.Forms.Label();
            this.trackBarGain = new System.Windows.Forms.TrackBar();
            this.labelGainMinMax = new System.Windows.Forms.Label();
            this.numericUpDownGain = new System.Windows.Forms.NumericUpDown();
            this.labelGain = new System.Windows.Forms.Label();
            this.groupBoxHelp = new System.Windows.Forms.GroupBox();
            this.labelHelp = new System.Windows.Forms.Label();
            this.groupBoxOrigImg = new System.Windows.Forms.GroupBox();
            this.groupBoxAdjustedImg = new System.Windows.Forms.GroupBox();
            this.groupBoxHistOfOrig = new System.Windows.Forms.GroupBox();
            this.groupBoxHistOfAdjusted = new System.Windows.Forms.GroupBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.tableLayoutButtons = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxGamma = new System.Windows.Forms.GroupBox();
            this.numericUpDownGamma = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.labelCurrentGamma = new System.Windows.Forms.Label();
            this.labelGammaMax = new System.Windows.Forms.Label();
            this.labelGammaMin = new System.Windows.Forms.Label();
            this.trackBarGamma = new System.Windows.Forms.TrackBar();
            this.buttonSet = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonTest = new System.Windows.Forms.Button();
            this.buttonDefaults = new System.Windows.Forms.Button();
            this.tableLayoutMain.SuspendLayout();
            this.groupBoxGrayMapping.SuspendLayout();
            this.tableLayoutValues.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSetGrayA)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSetGrayB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSetGrayC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSetGrayD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumBars)).BeginInit();
            this.groupBoxGain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGain)).BeginInit();
            this.groupBoxHelp.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.tableLayoutButtons.SuspendLayout();
            this.groupBoxGamma.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGamma)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarGamma)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutMain
            // 
            resources.ApplyResources(this.tableLayoutMain, "tableLayoutMain");
            this.tableLayoutMain.Controls.Add(this.groupBoxGrayMapping, 0, 3);
            this.tableLayoutMain.Controls.Add(this.groupBoxGain, 0, 0);
            this.tableLayoutMain.Controls.Add(this.groupBoxHelp, 1, 0);
            this.tableLayoutMain.Controls.Add(this.groupBoxOrigImg, 0, 1);
            this.tableLayoutMain.Controls.Add(this.groupBoxAdjustedImg, 1, 1);
            this.tableLayoutMain.Controls.Add(this.groupBoxHistOfOrig, 0, 2);
            this.tableLayoutMain.Controls.Add(this.groupBoxHistOfAdjusted, 1, 2);
            this.tableLayoutMain.Controls.Add(this.statusStrip, 0, 4);
            this.tableLayoutMain.Controls.Add(this.tableLayoutButtons, 1, 3);
            this.tableLayoutMain.Name = "tableLayoutMain";
            // 
            // groupBoxGrayMapping
            // 
            resources.ApplyResources(this.groupBoxGrayMapping, "groupBoxGrayMapping");
            this.groupBoxGrayMapping.Controls.Add(this.tableLayoutValues);
            this.groupBoxGrayMapping.Name = "groupBoxGrayMapping";
            this.groupBoxGrayMapping.TabStop = false;
            // 
            // tableLayoutValues
            // 
            resources.ApplyResources(this.tableLayoutValues, "tableLayoutValues");
            this.tableLayoutValues.Controls.Add(this.label3, 2, 1);
            this.tableLayoutValues.Controls.Add(this.label4, 2, 2);
            this.tableLayoutValues.Controls.Add(this.numericUpDownSetGrayA, 3, 1);
            this.tableLayoutValues.Controls.Add(this.numericUpDownSetGrayB, 3, 2);
            this.tableLayoutValues.Controls.Add(this.label1, 0, 1);
            this.tableLayoutValues.Controls.Add(this.label2, 0, 2);
            this.tableLayoutValues.Controls.Add(this.textBoxValueA, 1, 1);
            this.tableLayoutValues.Controls.Add(this.textBoxValueB, 1, 2);
            this.tableLayoutValues.Controls.Add(this.labelBar3, 0, 3);
            this.tableLayoutValues.Controls.Add(this.labelBar4, 0, 4);
            this.tableLayoutValues.Controls.Add(this.textBoxValueC, 1, 3);
            this.tableLayoutValues.Controls.Add(this.textBoxValueD, 1, 4);
            this.tableLayoutValues.Controls.Add(this.labelValue3, 2, 3);
            this.tableLayoutValues.Controls.Add(this.labelValue4, 2, 4);
            this.tableLayoutValues.Controls.Add(this.numericUpDownSetGrayC, 3, 3);
            this.tableLayoutValues.Controls.Add(this.numericUpDownSetGrayD, 3, 4);
            this.tableLayoutValues.Controls.Add(this.labelNumBars, 0, 0);
            this.tableLayoutValues.Controls.Add(this.numericUpDownNumBars, 1, 0);
            this.tableLayoutValues.Controls.Add(this.buttonEnableDisable, 3, 0);
            this.tableLayoutValues.Name = "tableLayoutValues";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // numericUpDownSetGrayA
            // 
            resources.ApplyResources(this.numericUpDownSetGrayA, "numericUpDownSetGrayA");
            this.numericUpDownSetGrayA.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownSetGrayA.Name = "numericUpDownSetGrayA";
            this.numericUpDownSetGrayA.ValueChanged += new System.EventHandler(this.numericUpDownSetGrayA_ValueChanged);
            this.numericUpDownSetGrayA.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownSetGrayA_Validating);
            // 
            // numericUpDownSetGrayB
            // 
            resources.ApplyResources(this.numericUpDownSetGrayB, "numericUpDownSetGrayB");
            this.numericUpDownSetGrayB.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownSetGrayB.Name = "numericUpDownSetGrayB";
            this.numericUpDownSetGrayB.Value = new decimal(new int[] {
            64,
            0,
            0,
            0});
            this.numericUpDownSetGrayB.ValueChanged += new System.EventHandler(this.numericUpDownSetGrayB_ValueChanged);
            this.numericUpDownSetGrayB.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownSetGrayB_Validating);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxValueA
            // 
            resources.ApplyResources(this.textBoxValueA, "textBoxValueA");
            this.textBoxValueA.Name = "textBoxValueA";
            this.textBoxValueA.ReadOnly = true;
            this.textBoxValueA.TabStop = false;
            // 
            // textBoxValueB
            // 
            resources.ApplyResources(this.textBoxValueB, "textBoxValueB");
            this.textBoxValueB.Name = "textBoxValueB";
            this.textBoxValueB.ReadOnly = true;
            this.textBoxValueB.TabStop = false;
            // 
            // labelBar3
            // 
            resources.ApplyResources(this.labelBar3, "labelBar3");
            this.labelBar3.Name = "labelBar3";
            // 
            // labelBar4
            // 
            resources.ApplyResources(this.labelBar4, "labelBar4");
            this.labelBar4.Name = "labelBar4";
            // 
            // textBoxValueC
            // 
            resources.ApplyResources(this.textBoxValueC, "textBoxValueC");
            this.textBoxValueC.Name = "textBoxValueC";
            this.textBoxValueC.ReadOnly = true;
            this.textBoxValueC.TabStop = false;
            // 
            // textBoxValueD
            // 
            resources.ApplyResources(this.textBoxValueD, "textBoxValueD");
            this.textBoxValueD.Name = "textBoxValueD";
            this.textBoxValueD.ReadOnly = true;
            this.textBoxValueD.TabStop = false;
            // 
            // labelValue3
            // 
            resources.ApplyResources(this.labelValue3, "labelValue3");
            this.labelValue3.Name = "labelValue3";
            // 
            // labelValue4
            // 
            resources.ApplyResources(this.labelValue4, "labelValue4");
            this.labelValue4.Name = "labelValue4";
            // 
            // numericUpDownSetGrayC
            // 
            resources.ApplyResources(this.numericUpDownSetGrayC, "numericUpDownSetGrayC");
            this.numericUpDownSetGrayC.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownSetGrayC.Name = "numericUpDownSetGrayC";
            this.numericUpDownSetGrayC.Value = new decimal(new int[] {
            128,
            0,
            0,
            0});
            this.numericUpDownSetGrayC.ValueChanged += new System.EventHandler(this.numericUpDownSetGrayC_ValueChanged);
            this.numericUpDownSetGrayC.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownSetGrayC_Validating);
            // 
            // numericUpDownSetGrayD
            // 
            resources.ApplyResources(this.numericUpDownSetGrayD, "numericUpDownSetGrayD");
            this.numericUpDownSetGrayD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownSetGrayD.Name = "numericUpDownSetGrayD";
            this.numericUpDownSetGrayD.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownSetGrayD.ValueChanged += new System.EventHandler(this.numericUpDownSetGrayD_ValueChanged);
            this.numericUpDownSetGrayD.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownSetGrayD_Validating);
            // 
            // labelNumBars
            // 
            resources.ApplyResources(this.labelNumBars, "labelNumBars");
            this.labelNumBars.Name = "labelNumBars";
            // 
            // numericUpDownNumBars
            // 
            resources.ApplyResources(this.numericUpDownNumBars, "numericUpDownNumBars");
            this.numericUpDownNumBars.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.numericUpDownNumBars.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDownNumBars.Name = "numericUpDownNumBars";
            this.numericUpDownNumBars.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDownNumBars.ValueChanged += new System.EventHandler(this.numericUpDownNumBars_ValueChanged);
            // 
            // buttonEnableDisable
            // 
            resources.ApplyResources(this.buttonEnableDisable, "buttonEnableDisable");
            this.buttonEnableDisable.Name = "buttonEnableDisable";
            this.buttonEnableDisable.UseVisualStyleBackColor = true;
            this.buttonEnableDisable.Click += new System.EventHandler(this.buttonEnableDisable_Click);
            // 
            // groupBoxGain
            // 
            resources.ApplyResources(this.groupBoxGain, "groupBoxGain");
            this.groupBoxGain.Controls.Add(this.labelGainRounded);
            this.groupBoxGain.Controls.Add(this.labelGainMax);
            this.groupBoxGain.Controls.Add(this.labelGainMin);
            this.groupBoxGain.Controls.Add(this.trackBarGain);
            this.groupBoxGain.Controls.Add(this.labelGainMinMax);
            this.groupBoxGain.Controls.Add(this.numericUpDownGain);
            this.groupBoxGain.Controls.Add(this.labelGain);
            this.groupBoxGain.Name = "groupBoxGain";
            this.groupBoxGain.TabStop = false;
            // 
            // labelGainRounded
            // 
            resources.ApplyResources(this.labelGainRounded, "labelGainRounded");
            this.labelGainRounded.ForeColor = System.Drawing.Color.Tomato;
            this.labelGainRounded.Name = "labelGainRounded";
            // 
            // labelGainMax
            // 
            resources.ApplyResources(this.labelGainMax, "labelGainMax");
            this.labelGainMax.Name = "labelGainMax";
            // 
            // labelGainMin
            // 
            resources.ApplyResources(this.labelGainMin, "labelGainMin");
            this.labelGainMin.Name = "labelGainMin";
            // 
            // trackBarGain
            // 
            resources.ApplyResources(this.trackBarGain, "trackBarGain");
            this.trackBarGain.Cursor = System.Windows.Forms.Cursors.Hand;
            this.trackBarGain.Maximum = 100;
            this.trackBarGain.Name = "trackBarGain";
            this.trackBarGain.TickFrequency = 5;
            this.trackBarGain.Scroll += new System.EventHandler(this.trackBarGain_Scroll);
            // 
            // labelGainMinMax
            // 
            resources.ApplyResources(this.labelGainMinMax, "labelGainMinMax");
            this.labelGainMinMax.Name = "labelGainMinMax";
            // 
            // numericUpDownGain
            // 
            resources.ApplyResources(this.numericUpDownGain, "numericUpDownGain");
            this.numericUpDownGain.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownGain.Name = "numericUpDownGain";
            this.numericUpDownGain.ValueChanged += new System.EventHandler(this.numericUpDownGain_ValueChanged);
            // 
            // labelGain
            // 
            resources.ApplyResources(this.labelGain, "labelGain");
            this.labelGain.Name = "labelGain";
            // 
            // groupBoxHelp
            // 
            resources.ApplyResources(this.groupBoxHelp, "groupBoxHelp");
            this.groupBoxHelp.Controls.Add(this.labelHelp);
            this.groupBoxHelp.Name = "groupBoxHelp";
            this.groupBoxHelp.TabStop = false;
            // 
            // labelHelp
            // 
            resources.ApplyResources(this.labelHelp, "labelHelp");
            this.labelHelp.Name = "labelHelp";
            // 
            // groupBoxOrigImg
            // 
            resources.ApplyResources(this.groupBoxOrigImg, "groupBoxOrigImg");
            this.groupBoxOrigImg.BackColor = System.Drawing.SystemColors.Control;
            this.groupBoxOrigImg.Name = "groupBoxOrigImg";
            this.groupBoxOrigImg.TabStop = false;
            // 
            // groupBoxAdjustedImg
            // 
            resources.ApplyResources(this.groupBoxAdjustedImg, "groupBoxAdjustedImg");
            this.groupBoxAdjustedImg.Name = "groupBoxAdjustedImg";
            this.groupBoxAdjustedImg.TabStop = false;
            // 
            // groupBoxHistOfOrig
            // 
            resources.ApplyResources(this.groupBoxHistOfOrig, "groupBoxHistOfOrig");
            this.groupBoxHistOfOrig.Name = "groupBoxHistOfOrig";
            this.groupBoxHistOfOrig.TabStop = false;
            // 
            // groupBoxHistOfAdjusted
            // 
            resources.ApplyResources(this.groupBoxHistOfAdjusted, "groupBoxHistOfAdjusted");
            this.groupBoxHistOfAdjusted.BackColor = System.Drawing.SystemColors.Control;
            this.groupBoxHistOfAdjusted.Name = "groupBoxHistOfAdjusted";
            this.groupBoxHistOfAdjusted.TabStop = false;
            // 
            // statusStrip
            // 
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.tableLayoutMain.SetColumnSpan(this.statusStrip, 2);
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.toolStripStatusLabel});
            this.statusStrip.Name = "statusStrip";
            // 
            // toolStripProgressBar
            // 
            resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            // 
            // toolStripStatusLabel
            // 
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Padding = new System.Windows.Forms.Padding(16, 0, 0, 0);
            // 
            // tableLayoutButtons
            // 
            resources.ApplyResources(this.tableLayoutButtons, "tableLayoutButtons");
            this.tableLayoutButtons.Controls.Add(this.groupBoxGamma, 0, 0);
            this.tableLayoutButtons.Controls.Add(this.buttonSet, 3, 1);
            this.tableLayoutButtons.Controls.Add(this.buttonCancel, 2, 1);
            this.tableLayoutButtons.Controls.Add(this.buttonTest, 1, 1);
            this.tableLayoutButtons.Controls.Add(this.buttonDefaults, 0, 1);
            this.tableLayoutButtons.Name = "tableLayoutButtons";
            // 
            // groupBoxGamma
            // 
            resources.ApplyResources(this.groupBoxGamma, "groupBoxGamma");
            this.tableLayoutButtons.SetColumnSpan(this.groupBoxGamma, 4);
            this.groupBoxGamma.Controls.Add(this.numericUpDownGamma);
            this.groupBoxGamma.Controls.Add(this.label5);
            this.groupBoxGamma.Controls.Add(this.labelCurrentGamma);
            this.groupBoxGamma.Controls.Add(this.labelGammaMax);
            this.groupBoxGamma.Controls.Add(this.labelGammaMin);
            this.groupBoxGamma.Controls.Add(this.trackBarGamma);
            this.groupBoxGamma.Name = "groupBoxGamma";
            this.groupBoxGamma.TabStop = false;
            // 
            // numericUpDownGamma
            // 
            resources.ApplyResources(this.numericUpDownGamma, "numericUpDownGamma");
            this.numericUpDownGamma.DecimalPlaces = 2;
            this.numericUpDownGamma.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.numericUpDownGamma.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            131072});
            this.numericUpDownGamma.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            65536});
            this.numericUpDownGamma.Name = "numericUpDownGamma";
            this.numericUpDownGamma.Value = new decimal(new int[] {
            3,
            0,
            0,
            65536});
            this.numericUpDownGamma.ValueChanged += new System.EventHandler(this.numericUpDownGamma_ValueChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // labelCurrentGamma
            // 
            resources.ApplyResources(this.labelCurrentGamma, "labelCurrentGamma");
            this.labelCurrentGamma.Name = "labelCurrentGamma";
            // 
            // labelGammaMax
            // 
            resources.ApplyResources(this.labelGammaMax, "labelGammaMax");
            this.labelGammaMax.Name = "labelGammaMax";
            // 
            // labelGammaMin
            // 
            resources.ApplyResources(this.labelGammaMin, "labelGammaMin");
            this.labelGammaMin.Name = "labelGammaMin";
            // 
            // trackBarGamma
            // 
            resources.ApplyResources(this.trackBarGamma, "trackBarGamma");
            this.trackBarGamma.Cursor = System.Windows.Forms.Cursors.Hand;
            this.trackBarGamma.LargeChange = 10;
            this.trackBarGamma.Maximum = 300;
            this.trackBarGamma.Minimum = 30;
            this.trackBarGamma.Name = "trackBarGamma";
            this.trackBarGamma.TickFrequency = 10;
            this.trackBarGamma.Value = 100;
            this.trackBarGamma.Scroll += new System.EventHandler(this.trackBarGamma_Scroll);
            // 
            // buttonSet
            // 
            resources.ApplyResources(this.buttonSet, "buttonSet");
            this.buttonSet.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonSet.Name = "buttonSet";
            this.buttonSet.UseVisualStyleBackColor = true;
            this.buttonSet.Click += new System.EventHandler(this.buttonSet_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonTest
            // 
            resources.ApplyResources(this.buttonTest, "buttonTest");
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
            // 
            // buttonDefaults
            // 
            resources.ApplyResources(this.buttonDefaults, "buttonDefaults");
            this.buttonDefaults.Name = "buttonDefaults";
            this.buttonDefaults.UseVisualStyleBackColor = true;
            this.buttonDefaults.Click += new System.EventHandler(this.buttonDefaults_Click);
            // 
            // ImageAdjustmentDialog
            // 
            this.AcceptButton = this.buttonSet;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tableLayoutMain);
            this.MinimizeBox = false;
            this.Name = "ImageAdjustmentDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImageAdjustmentDialog_FormClosing);
            this.Load += new System.EventHandler(this.ImageAdjustmentDialog_Load);
            this.tableLayoutMain.ResumeLayout(false);
            this.tableLayoutMain.PerformLayout();
            this.groupBoxGrayMapping.ResumeLayout(false);
            this.groupBoxGrayMapping.PerformLayout();
            this.tableLayoutValues.ResumeLayout(false);
            this.tableLayoutValues.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSetGrayA)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSetGrayB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSetGrayC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSetGrayD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumBars)).EndInit();
            this.groupBoxGain.ResumeLayout(false);
            this.groupBoxGain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGain)).EndInit();
            this.groupBoxHelp.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.tableLayoutButtons.ResumeLayout(false);
            this.groupBoxGamma.ResumeLayout(false);
            this.groupBoxGamma.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGamma)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarGamma)).EndInit();
            this.ResumeLayout(false);

        }
#endregion

#region localDefinitions
        /// <summary>
        /// Prepares the dialog for one showing with pSource and blocks in ShowDialog until it
        /// closes. The look-up table counts as enabled when the camera reports it enabled or the
        /// source is not a camera. Afterwards _pSource is dropped and the initialization flag is
        /// reset, so a later showing starts clean.
        /// </summary>
        public DialogResult showDialogUi([MarshalAs(UnmanagedType.U1)] bool bCameraLookUpEnabled, AbstractAdjustableSource pSource, IWin32Window pParent) {
            this._bLookUpTableEnabled = ((bCameraLookUpEnabled == true) || (pSource.getVideoSourceType() != VideoSource.kCamera))?(true):(false);
            this._bOrigLookUpTableEnabled = this._bLookUpTableEnabled;
            this.updateButtonEnableDisableState(this._bLookUpTableEnabled, pSource.getVideoSourceType());

            //remember the original source hardware gamma before accepting new user parameters, this value will be retuned to the requestor if user click 'Cancel'
            if(this.isUsingHwGamma(bCameraLookUpEnabled, pSource) == true) {
                this.numericUpDownGamma.Tag = new GammaContainer(pSource.getHwGamma());

            } else {
                this.numericUpDownGamma.Tag = new GammaContainer(1.0f);
            }
            this._origGain = -1; //start with invalid to make sure variable is set on first ImgCapture
            this._bErrors = false;
            this._bFormClosing = false;
            this._pSource = pSource;
            this._bSettingsChanged = false;
            this._closeReason = CloseReason.None;
            this.DialogResult = DialogResult.None; //Mono keeps the last showing's result
            this.labelGainRounded.Visible = false;
            // Controls stay disabled until the first adjusted frame arrives and
            // updateAdjustedImgViews calls enableUiControls.
            this.disableUiControls(); //disable the controls until we recover current settings from the camera
            Module1.CenterOnOwner(this);

            //done with the initialization, begin displayig the UI
            if(pParent != null) {
                this.StartPosition = FormStartPosition.CenterScreen;
                // Both branches do the same clean-up after ShowDialog returns; they differ only in
                // the start position and whether an owner window is passed.
                DialogResult r = this.ShowDialog(pParent);
                this._pSource = null;
                Thread.VolatileWrite(ref this._iDoPerformFormInitialization, (uint)kDoFalse);
                return r;
            }

            this.StartPosition = FormStartPosition.CenterParent;
            DialogResult s = this.ShowDialog();
            this._pSource = null;
            Thread.VolatileWrite(ref this._iDoPerformFormInitialization, (uint)kDoFalse);
            return s;
        }

        /// <summary>
        /// Mirrors a histogram slider bar's position into the read-only box of that bar;
        /// getCurrentUiLUTSettings later parses these boxes as the range boundaries. Bar ids 0 to 3
        /// map to boxes A to D and any other id throws.
        /// </summary>
        virtual public void onGrayscaleBarValueChanged(int barId, int value) {
            switch(barId) {
            case 0: this.textBoxValueA.Text = value.ToString();
                break;
            case 1: this.textBoxValueB.Text = value.ToString();
                break;
            case 2: this.textBoxValueC.Text = value.ToString();
                break;
            case 3: this.textBoxValueD.Text = value.ToString();
                break;
            default:
                throw new ArgumentOutOfRangeException("Error: onGrayscaleBarValueChanged: Invalid bar id = " + barId);
            }
        }

        public CloseReason getCloseReason() {
            return this._closeReason;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isSettingsChanged() {
            return this._bSettingsChanged;
        }

        public int getOriginalGain() {
            return this._origGain;
        }

        /// <summary>
        /// Returns the gamma stored in the Tag by showDialogUi, not the value currently in the box.
        /// </summary>
        public float getOriginalHwGamma() {
            return GammaContainer.getValue(this.numericUpDownGamma.Tag);
        }

        public void signalTrialExpiringAndClosing() {
            this._bTrialExpiringAndClosing = true;
        }
#endregion

#region Message handlers
        /// <summary>
        /// Runs when the form is first shown: syncs the bar rows with the bar count, stores the
        /// window handle, resets all buffers and views, then registers the source callbacks, reads
        /// the gain range and starts the first capture. The first step that fails shows the error
        /// and stops the chain.
        /// </summary>
        private unsafe void ImageAdjustmentDialog_Load(object sender, EventArgs e) {
            this.updateVisibilityOfGrayValueMappingControls(decimal.ToInt32(this.numericUpDownNumBars.Value));

            this.Focus();
            this._hwndSelf = (HWND__*)this.Handle.ToPointer();
            this.toolStripStatusLabel.Text = this.localize("ImageAdjustmentUploadLUT");

            // Needed because the dialog instance, its bags and its DispBuf are reused across
            // showings.
            this.clearBuffers(); //make sure no bitmaps are left after consequent initializations

            if(this.initializeCallbacksAndEvents(this._pSource) == false) {
                this.goToErrorStateAndShowError();
                return;
            }

            if(this.initializeGainControls(this._pSource) == false) { //setup gain related controls and variables (we need to know the minimum and the maximum values of the gain in order to determine if other parameters are support)
                this.goToErrorStateAndShowError();
                return;
            }

            //do this last because handlers for image based events may reference controls that have not been intialized
            if(this.doBeginFormInitialization(this._pSource) == false) {
                this.goToErrorStateAndShowError();
                return;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool initializeCallbacksAndEvents(AbstractAdjustableSource pSource) {
            //remove previously installed event handlers
            try {
                if(pSource.removeHandlerCallbacks() == false) {
                    return false;
                }

                //setup the callback handlers that are invoked when frame is captured and when the hardware source requests a new image buffer
                pSource.setNewImageCapturedCallback(this.imgReceivedCallback);
                pSource.setGetNextFreeImageCallback(this.imgQueryForNewBuffer);
                return true;
            } catch(Exception) {
            }

            return false;
        }
        /// <summary>
        /// Empties both frame bags and the DispBuf, blanks all four panels and forgets the images
        /// and all three LUT settings, which doBeginFormInitialization then reloads.
        /// </summary>
        private void clearBuffers() {
            this.clearBitmapBag(this._pOrigImgCont);
            this.clearBitmapBag(this._pAdjustedImgCont);
            this._dispBuf.clear(); //clear the buffers, make sure buffer lock state is not leaved in limbo

            this._origImgHistogramPanel.setHistogram(null);
            this._adjImgHistogramPanel.setHistogram(null);
            this._origImgPanel.setImage(null);
            this._adjImgPanel.setImage(null);
            this._pOrigIwh = null;
            this._pAdjustedIwh = null;
            this._origLUTSettings = null;
            this._effectiveLUTSettings = null;
            this._newLUTSettings = null;
        }

        /// <summary>
        /// Cancel is disabled too, so the user cannot close the dialog while a capture or upload is
        /// running; goToErrorStateAndShowError re-enables only Cancel.
        /// </summary>
        private void disableUiControls() {
            this.Focus();
            this.numericUpDownGain.Enabled = false;
            this.numericUpDownGamma.Enabled = false;
            this.trackBarGamma.Enabled = false;
            this.trackBarGain.Enabled = false;
            this.numericUpDownSetGrayA.Enabled = false;
            this.numericUpDownSetGrayB.Enabled = false;
            this.numericUpDownSetGrayC.Enabled = false;
            this.numericUpDownSetGrayD.Enabled = false;
            this.buttonDefaults.Enabled = false;
            this.buttonCancel.Enabled = false;
            this.buttonSet.Enabled = false;
            this.buttonTest.Enabled = false;
        }

        /// <summary>
        /// Called when an adjusted frame has been rendered. The gain controls come on only when a
        /// gain was read from the source, and the gray-mapping boxes and bar count only when the
        /// look-up table (not the hardware gamma) is active.
        /// </summary>
        private void enableUiControls() {
            //since now uiControlsEnabled will not be enabled when there is no camera, we should disable gain controls when there is no camera
            //enable gain controls only if the camera is present
            if(this._origGain >= 0) { 
                this.numericUpDownGain.Enabled = true;
            }
            this.trackBarGain.Enabled = this.numericUpDownGain.Enabled;

            this.numericUpDownGamma.Enabled = true;
            this.trackBarGamma.Enabled = true;

            bool bIsHwGammaControl = this.isUsingHwGamma(this._bLookUpTableEnabled, this._pSource);
            this.numericUpDownSetGrayA.Enabled = !bIsHwGammaControl;
            this.numericUpDownSetGrayB.Enabled = !bIsHwGammaControl;
            this.numericUpDownSetGrayC.Enabled = !bIsHwGammaControl;
            this.numericUpDownSetGrayD.Enabled = !bIsHwGammaControl;
            this.numericUpDownNumBars.Enabled = !bIsHwGammaControl;

            this.buttonDefaults.Enabled = true;
            this.buttonCancel.Enabled = true;
            this.buttonSet.Enabled = true;
            this.buttonTest.Enabled = true;
            this.Focus();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool isUsingHwGamma([MarshalAs(UnmanagedType.U1)] bool bLookUpEnabled, AbstractAdjustableSource pSrc) {
            return ((bLookUpEnabled == false) && (pSrc.getVideoSourceType() == VideoSource.kCamera) && (pSrc.isHwGammaSupported() == true)); //gamma is applied by the camera hardware
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool doBeginFormInitialization(AbstractAdjustableSource pSource) {
            //initialize the controls that need is sourcce configured (like gain)
            this.Focus();
            if(this.isUsingHwGamma(this._bLookUpTableEnabled, pSource) == true) {
                this._origImgHistogramPanel.setEnabled(false);
                this._adjImgHistogramPanel.setEnabled(false);

            } else {
                this._origImgHistogramPanel.setEnabled(true);
                this._adjImgHistogramPanel.setEnabled(true);
            }
            this.refreshOrigImgPanel();
            this.refreshAdjustedImgPanel();
            this.refreshOrigHistogramPanel();
            this.refreshAdjustedHistogramPanel();

            this._bSettingsChanged = false;

            //load the LUT settings, if success send it to the camera, if failed try to revert back to the original ones
            int nBitsPerPixel = pSource.getBitsPerPixelByCurrentImageFormat();
            if(nBitsPerPixel > 0) {
                LUTSettings origLutSettings = Configuration.getMainConfiguration().loadLUTSettings(nBitsPerPixel, pSource.getLUTSettingsConfigTag());
                this._origLUTSettings = origLutSettings;
                // The effective settings start as a copy of the loaded ones, so buttonSet_Click
                // can tell whether the UI curve differs from what the source has.
                this._effectiveLUTSettings = origLutSettings.clone();
                if(this.isUsingHwGamma(this._bLookUpTableEnabled, pSource) == true) {
                    // The original frame is captured with hardware gamma at 1.0 so it shows the
                    // image without gamma applied.
                    if(pSource.setHwGamma(1.0f) == false) {
                        return false;
                    }
                }

                //disable the Look-up table before capturing the frames to make for smother experience
                if(pSource.setEffectiveLookupTable(null, null, this._lutProgressUpdate) == false) {
                    return false;
                }

                // The flag and the capture mode are set before acquisition starts so the first
                // callback already sees them.
                Thread.VolatileWrite(ref this._iDoPerformFormInitialization, (uint)kDoTrue); //signal this is first initialization frame capture call
                Interlocked.Exchange(ref this._captureMode, kCaptureModeOriginal);
                if(this.startImgCapture(pSource) == false) {
                    return false;
                }

                return true;
            }

            this._origLUTSettings = null;
            this._effectiveLUTSettings = null;
            return false;
        }

        /// <summary>
        /// Handles the original frame of the initialization: shows its histogram, restores the
        /// saved curve into the bar positions, target gray boxes, bar count and gamma, re-enables
        /// the look-up table or restores the hardware gamma, and requests the adjusted frame. On
        /// any failure after the frame is taken it shows the error and still returns the frame.
        /// </summary>
        private unsafe ImageWithHistogram initializeOrigImgUi(ConcurrentBag<ImageWithHistogram> imgCont) {
            // Target gray value used for a curve point the saved settings mark as invalid.
            int n = 0xFF;

            //we need to initialize the original image - for example histogram panel based on the initial image
            this._pOrigIwh = null;
            if(imgCont.TryTake(out this._pOrigIwh) == false) {
                return null;
            }

            // The original panel stays empty here; initializeAdjustedImgUiAndEnableControls later
            // fills it with a display copy of the first adjusted frame.
            this._origImgPanel.setImage(null); //image panel will dispose the bitmap
            this._pOrigIwh.computeImageHistogram();
            this._origImgHistogramPanel.setHistogram(this._pOrigIwh.getHistogram());
            // The X axis covers every bin: a 256-bin histogram gives 0 to 255.
            this._origImgHistogramPanel.setAxisRangeForX(0, ((int)(this._pOrigIwh.getHistogram().getNumberOfBins() - 1)));

            //recover the displayed graph UI based on the captured image histogram
            LUTSettings orig = this._origLUTSettings;
            if(orig != null) {
                this._origImgHistogramPanel.setSelectedRanges(orig.getRanges()); //based on the smaller bit depth
                int nBitDepth = this._origLUTSettings.getBitsPerPixel();
                // The saved mapped values are converted from the saved bit depth to 8 bits because
                // the target gray boxes only accept 0 to 255.
                NumberLine ptHistPrev = LUTSettings.toNewBitDepth(this._origLUTSettings.getMappedRanges(), nBitDepth, 8);

                //enable/disable and update the gray level of the interpolated points
                int nPos;
                // The loop indexes _tgtGrayNumUpDowns, so the saved curve must hold at most four
                // points.
                for(nPos = 0; nPos < ptHistPrev.getCurrentNumOfValues(); nPos += 1) {
                    if(ptHistPrev.isPosHavingInvalidValue(nPos) == false) {
                        this._tgtGrayNumUpDowns[nPos].Value = (decimal)ptHistPrev.getValue(nPos);
                    } else {
                        this._tgtGrayNumUpDowns[nPos].Value = n;
                    }
                }

                byte bUse3Curves, bUse4Curves;
                // With three saved points the third row is shown and the fourth hidden; with four
                // both are shown.
                bUse3Curves = (ptHistPrev.getCurrentNumOfValues() > 2) ? (byte)kDoTrue : ((byte)kDoFalse);
                this.setControlsVisibility(bUse3Curves != 0, this._barControls3);

                bUse4Curves = (ptHistPrev.getCurrentNumOfValues() > 3) ? (byte)kDoTrue : ((byte)kDoFalse);
                this.setControlsVisibility(bUse4Curves != 0, this._barControls4);

                //update the Y-axis based on the last original image
                this._adjImgXAxisRange.set(this.getCurrentUiNewValueRange());

                if(this.isUsingHwGamma(this._bLookUpTableEnabled, this._pSource) == false) {
                    this.updateGammaUiWithLookUpTableLimits();
                    // The saved gamma is already in slider units (kGammaScale times the gamma);
                    // trackBarGamma_Scroll copies it into the decimal box, since setting Value
                    // from code does not raise Scroll.
                    this.trackBarGamma.Value = this._origLUTSettings.getGamma();
                    this.trackBarGamma_Scroll(null, null);
                }

                //set the number of sliders available to 'ptHistPrev'
                decimal deciNumBars = new decimal(ptHistPrev.getCurrentNumOfValues());
                // Changing the bar count raises numericUpDownNumBars_ValueChanged, which adds or
                // removes histogram slider bars to match.
                this.numericUpDownNumBars.Value = deciNumBars;
            }

            this.refreshOrigImgPanel();
            this.refreshOrigHistogramPanel();

            if((this.isUsingHwGamma(this._bLookUpTableEnabled, this._pSource) == false) && (this._pSource.setLookupTableEnabledState(true) == false)) {
                this.goToErrorStateAndShowError();
                return this._pOrigIwh;
            }
            
            if(this.isUsingHwGamma(this._bLookUpTableEnabled, this._pSource) == true) {
                // Restores the hardware gamma the camera had when the dialog opened, then fits the
                // gamma controls to the hardware range and shows the value the camera took.
                float fGamma = GammaContainer.getValue(this.numericUpDownGamma.Tag);
                if((this._pSource.setHwGamma(fGamma) == false) || (this.updateGammaUiWithHwGammaLimits(this._pSource, 0) == false)) {
                    this.goToErrorStateAndShowError();
                    return this._pOrigIwh;
                }
            }

            Interlocked.Exchange(ref this._captureMode, kCaptureModeAdjusted); //go back to capturing image to adjust

            //continue with a new frame capture grab
            if(this.startImgCapture(this._pSource) == false) {
                this.goToErrorStateAndShowError();
                return this._pOrigIwh;
            }

            return this._pOrigIwh;
        }

        /// <summary>
        /// Handles the adjusted frame of the initialization; if the bag is empty nothing is shown
        /// and the controls stay disabled. Passing true also puts a display copy of this frame into
        /// the original image panel.
        /// </summary>
        private void initializeAdjustedImgUiAndEnableControls(ConcurrentBag<ImageWithHistogram> imgCont) {
            //try to fetch the initialized bitmap
            this._pAdjustedIwh = null;
            if(imgCont.TryTake(out this._pAdjustedIwh) == false) {
                return;
            }

            this.updateAdjustedImgViews(this._pAdjustedIwh, true);
        }

        //set the gain limits and the current gain of the source, it also becomes the original gain (a source without a controllable gain keeps the gain controls disabled)
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool initializeGainControls(AbstractAdjustableSource pSource) {
            // A source without controllable gain keeps _origGain at -1, which leaves the gain
            // controls disabled.
            if(pSource.isGainControllable() == false) {
                return true;
            }

            int nGainMin, nGainMax;
            if(pSource.getGainMinMaxRange(&nGainMin, &nGainMax) == false) {
                return false;
            }

            int nGain = pSource.getGain();
            // A reported gain outside the source's own range is treated as a failure and stops
            // Load.
            if((nGain < nGainMin) || (nGain > nGainMax)) { //the source did not report a valid gain
                return false;
            }

            // The limits must be set before the value, because a NumericUpDown throws when Value
            // lies outside Minimum and Maximum.
            this.updateGainMinMax(nGainMin, nGainMax);
            // Setting the box value raises numericUpDownGain_ValueChanged, which moves the slider.
            this.numericUpDownGain.Value = new decimal(nGain); //moves the gain slider too
            this._origGain = nGain;
            return true;
        }

        /// <summary>
        /// Applies the same range to the box and the slider so numericUpDownGain_ValueChanged can
        /// always copy the box value into the slider; for a range of 0 and 24 the label shows "(0 -
        /// 24)".
        /// </summary>
        private void updateGainMinMax(int gainMin, int gainMax) {
            this.numericUpDownGain.Minimum = new decimal(gainMin);
            this.numericUpDownGain.Maximum = new decimal(gainMax);
            this.trackBarGain.Minimum = gainMin;
            this.trackBarGain.Maximum = gainMax;
            this.labelGainMinMax.Text = "(" + gainMin.ToString() + " - " + gainMax.ToString() + ")";
            this.labelGainMinMax.Visible = true;
            this.labelGainMin.Text = gainMin.ToString();
            this.labelGainMax.Text = gainMax.ToString();
            this.labelGainMin.Visible = true;
            this.labelGainMax.Visible = true;
        }

        //this method resets everything we don't want to be present when capturing the original image
        private void doBeginOriginalImgUpdate() {
            this.clearBitmapBag(this._pOrigImgCont);
            this._origImgPanel.setImage(null);
            this._origImgHistogramPanel.setHistogram(null);
            this._pOrigIwh = null;
            this._origImgPanel.refreshPanel();
            this._origImgHistogramPanel.refreshPanel();

            // The mode is switched before the table is disabled and capture restarted, so the
            // first arriving frame is kept as an original frame.
            Interlocked.Exchange(ref this._captureMode, kCaptureModeOriginal);

            //disable any managble LUS table if present
            if(this._pSource.setEffectiveLookupTable(null, null, null) == false) {
                this.goToErrorStateAndShowError();
                return;
            }

            //continue with a new frame capture grab
            if(this.startImgCapture(this._pSource) == false) {
                this.goToErrorStateAndShowError();
            }
        }
        /// <summary>
        /// Requests a new adjusted frame. In hardware-gamma mode nothing is uploaded, since the
        /// gamma is already on the source. Otherwise the UI curve is uploaded as the look-up table,
        /// becomes the effective settings, and only then is the capture restarted.
        /// </summary>
        private void doBeginAdjustedImgUpdate() {
            if(this.isUsingHwGamma(this._bLookUpTableEnabled, this._pSource) == true) {
                this.resetAdjImageAndHistogramPanels();
                Interlocked.Exchange(ref this._captureMode, kCaptureModeAdjusted);

                //continue with a new frame capture grab
                if(this.startImgCapture(this._pSource) == false) {
                    this.goToErrorStateAndShowError();
                    return;
                }
                return;
            }

            //get the current UI based LUT settings (that we will be intending to send to the camera)
            LUTSettings lutSettings = this.getCurrentUiLUTSettings(this._pSource);
            this._newLUTSettings = lutSettings;
            if(lutSettings != null) {
                // The adjusted histogram's X axis follows the target gray values: boxes 0, 64 and
                // 128 give 0 to 128.
                this._adjImgXAxisRange.set(this.getCurrentUiNewValueRange());

                //upload the new LUT to the camera, then start a new frame grab
                String sLutFileToSave = null;

                // Set before the upload, so even a failed upload leaves the flag true and
                // buttonCancel_Click will restore the original table.
                this._bSettingsChanged = true;
                if(this.uploadEffectiveLookUpTable(this._newLUTSettings, this._pSource, sLutFileToSave) == true) {
                    this._effectiveLUTSettings = this._newLUTSettings.clone();
                    this.resetAdjImageAndHistogramPanels();
                    Interlocked.Exchange(ref this._captureMode, kCaptureModeAdjusted);

                    //continue with a new frame capture grab
                    if(this.startImgCapture(this._pSource) == false) {
                        this.goToErrorStateAndShowError();
                        return;
                    }
                    return;
                }

                this.goToErrorStateAndShowError();
                return;
            } //we failed to recover the gray mapping curve state, don't do anything
            
            // Reached when getCurrentUiLUTSettings returns null, that is when the source reports a
            // bit depth of 0 or less.
            this.goToErrorStateAndShowError();
            return;
        }

        /// <summary>
        /// Shows an original frame received outside initialization and takes the gain box value as
        /// the original gain; null blanks the original panel and histogram instead.
        /// </summary>
        private void updateOriginalImgViews(ImageWithHistogram img) {
            this._pOrigIwh = img; //assume the 'img' has reference already handled (the method that fetches the image already increases the refcount by 'AddRef()')
            if(img != null) {

                //make a deep copy of the image and then perform histogram calculations on it (the original image should not be changed)
                Bitmap imgCopy = this.getRawBitmapForDisplay(this._pOrigIwh.getBitmap(), img.getBitsPerPixel());

                this._pOrigIwh.computeImageHistogram();
                this._origImgPanel.setImage(imgCopy);
                this._origImgHistogramPanel.setHistogram(this._pOrigIwh.getHistogram());

                decimal d = this.numericUpDownGain.Value;
                this._origGain = decimal.ToInt32(d);

            } else { //empty the UI and the refcounted image object

                this._origImgPanel.setImage(null);
                this._origImgHistogramPanel.setHistogram(null);
            }

            this._origImgPanel.refreshPanel();
            this._origImgHistogramPanel.refreshPanel();
        }

        /// <summary>
        /// Renders an adjusted frame and its histogram, and enables the controls once a frame is
        /// present; null blanks the views and leaves the controls as they are. With
        /// bCopyBitmapToCurrImg true the original image panel receives a display copy too.
        /// </summary>
        private void updateAdjustedImgViews(ImageWithHistogram img, [MarshalAs(UnmanagedType.U1)] bool bCopyBitmapToCurrImg) {
            this._pAdjustedIwh = img;
            if(img != null) {
                //we render the image as-is without changing it, it is the object's responsibility to implement deep copy even for the cross-thread image copies (buffers implement reference counting)
                Bitmap imgCopy = this.getRawBitmapForDisplay(this._pAdjustedIwh.getBitmap(), img.getBitsPerPixel());

                if(this._pAdjustedIwh.getBitsPerPixel() != 8) {
                    // For sources deeper than 8 bits the stored bitmap is replaced by the 32-bit
                    // display copy, tagged 8 bits, so the histogram is computed on the displayed
                    // data.
                    this._pAdjustedIwh.updateBitmap(imgCopy, 8); //convert the bitmap from 64bits to 32bits for bitmap histogram calculations
                }
                this._pAdjustedIwh.computeImageHistogram();
                this._adjImgPanel.setImage(this._pAdjustedIwh.getBitmap());

                //when using the HW gamma disregard the bit-depth of the source when setting the axis range
                if(this.isUsingHwGamma(this._bLookUpTableEnabled, this._pSource) == true) {
                    // In hardware-gamma mode the adjusted histogram always spans 0 to 255;
                    // otherwise it uses _adjImgXAxisRange from the target gray boxes.
                    ValueRange pHwGammaRange = new ValueRange(0, 255);
                    this._adjImgHistogramPanel.setAxisRangeForX(0, 255);
                    this._adjImgHistogramPanel.setHistogram(this._pAdjustedIwh.getHistogram(), pHwGammaRange);
                } else {
                    int nMin, nMax;
                    nMin = this._adjImgXAxisRange.getMinValueAsInt();
                    nMax = this._adjImgXAxisRange.getMaxValueAsInt();
                    this._adjImgHistogramPanel.setAxisRangeForX(nMin, nMax);
                    this._adjImgHistogramPanel.setHistogram(this._pAdjustedIwh.getHistogram(), this._adjImgXAxisRange);
                }

                if(bCopyBitmapToCurrImg == true) {
                    this._origImgPanel.setImage(this.getRawBitmapForDisplay(this._pAdjustedIwh.getBitmap(), this._pAdjustedIwh.getBitsPerPixel()));
                }

            } else { //empty the UI and the refcounted image object

                this._adjImgPanel.setImage(null);
                this._adjImgHistogramPanel.setHistogram(null);
                if(bCopyBitmapToCurrImg == true) {
                    this._origImgPanel.setImage(null);
                }
            }
            this.refreshAdjustedImgPanel();
            this.refreshAdjustedHistogramPanel();
            if(bCopyBitmapToCurrImg == true) {
                this.refreshOrigImgPanel();
            }

            if(this._pAdjustedIwh != null) {
                this.enableUiControls(); //done initializing enable the controls
            }
        }

        //Video source image frame received callback from a different thread, signal the main UI thread to render the frame
        private void imgReceivedCallback(DispBufImg img, DateTime timeStamp, [MarshalAs(UnmanagedType.U1)] bool bGrayscale, VideoSource source) {
            if(img != null) {
                lock(this._cameraMutex) { //acquire the lock in scope
                    if((this._pSource != null) && (this._bFormClosing == false)) {
                        int nFrameCaptureMode = kCaptureModeNone;
                        if(img.Bmp != null) {
                            { //capture the frame
                                // Swapping the mode to None takes the request atomically: later
                                // frames make imgQueryForNewBuffer return null, so only one frame
                                // is captured per request.
                                int nMode = Interlocked.Exchange(ref this._captureMode, kCaptureModeNone);
                                if(nMode == kCaptureModeOriginal) {
                                    // A frame still waiting in the bag means the UI thread has not
                                    // taken the last one; the new frame is dropped rather than
                                    // queued.
                                    if(this._pOrigImgCont.Count == 0) { //we don't buffer the frames here
                                        ImageWithHistogram pOrigWh = new ImageWithHistogram(img.Bmp, img.BitsPerChannel, timeStamp);
                                        this._pOrigImgCont.Add(pOrigWh);
                                        nFrameCaptureMode = kCaptureModeOriginal;
                                    }
                                } else if(nMode == kCaptureModeAdjusted) {
                                    if(this._pAdjustedImgCont.Count == 0) {
                                        ImageWithHistogram pAdjWh = new ImageWithHistogram(img.Bmp, img.BitsPerChannel, timeStamp);
                                        this._pAdjustedImgCont.Add(pAdjWh);
                                        nFrameCaptureMode = kCaptureModeAdjusted;
                                    }
                                }
                            }
                        }

                        //bitmap will be used in the other thread, unlock the buffer for writing and discard the buffer
                        this._dispBuf.unlockWrite(img);
                        DispBufImg pBufTmp = this._dispBuf.lockForRead(false); //discard the latest frames
                        this._dispBuf.unlockRead(pBufTmp, false);

                        //delay the UI captured frame refresh and rendering to UI (another threadd)
                        if(nFrameCaptureMode != kCaptureModeNone) {
                            object[] args = { nFrameCaptureMode };
                            // BeginInvoke returns without waiting, so this thread never blocks on
                            // the UI thread while holding _cameraMutex; the mode travels as the
                            // only argument.
                            this.BeginInvoke(this._frameCaptureEventDelegate, args); //start rendering the frame in the UI thread
                        }

                    } else { //free the buffers
                        Interlocked.Exchange(ref this._captureMode, kCaptureModeNone);
                        this._dispBuf.unlockWriteAndDiscard(img); //discard if form is closing
                    }
                }
            } else {
                this._dispBuf.unlockWriteAndDiscard(img);
            }
        }

        //video source is feeding us a new buffer
        private DispBufImg imgQueryForNewBuffer([MarshalAs(UnmanagedType.U1)] bool bIsFromImagePlayer) {
            // Adding 0 reads the value atomically with a full memory fence.
            int nMode = Interlocked.Add(ref this._captureMode, 0); //enables proper CPU memory fences
            if(nMode == kCaptureModeOriginal) {
                if(this._pOrigImgCont.Count == 0) {
                    //catch all the frames arriving continuously when a new captured frame has still not been rendered, don't apply lock since there should not be any in this situation
                    return this._dispBuf.lockForWrite();
                }

            } else if(nMode == kCaptureModeAdjusted) {
                if(this._pAdjustedImgCont.Count == 0) {
                    //catch all the frames arriving continuously when a new captured frame has still not been rendered, don't apply lock since there should not be any in this situation
                    return this._dispBuf.lockForWrite();
                }
            }

            return null;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private bool imgIsShouldSkipNextFrame([MarshalAs(UnmanagedType.U1)] bool bIsTheImagePlayer) {
            return false; //we don't actually skip any frames, imgQueryForNewBuffer() skips the frames
        }

        //UI thread, the other thread signaled the UI thread that the new frame is ready to be rendered
        private void onFrameCapturedEvent(int captureMode) {
            if(this._bFormClosing == false) {
                AbstractAdjustableSource pSrc = this._pSource;
                if(pSrc != null) {
                    //work done, stop the video, guarantees that callback will not be invoked before 'pSrc.removeCallback()' is completed
                    pSrc.stopImageAcquisition();
                    if(pSrc.isCameraVideoSource() == true) {
                        pSrc.removeHandlerCallbacks();
                    }

                    //after we stopped the camera from capture, free the buffers that we just took
                    this._dispBuf.clear(); //clear the internal buffer from any camera buffer locks

                    //render the UI
                    if(Thread.VolatileRead(ref this._iDoPerformFormInitialization) == kDoTrue) {

                        // First step of initialization: the original frame is processed and the
                        // adjusted capture is started from inside initializeOrigImgUi.
                        if(captureMode == kCaptureModeOriginal) {
                            //this will configure the lighten, then proceed to next captured frame to adjust
                            ImageWithHistogram ptOrigImgUpdate = this.initializeOrigImgUi(this._pOrigImgCont);

                        } else if(captureMode == kCaptureModeAdjusted) { //we can also enter here if form is being closed, everything is cleaned allready

                            // The flag is cleared before rendering the first adjusted frame, so
                            // later frames take the normal path.
                            Thread.VolatileWrite(ref this._iDoPerformFormInitialization, (uint)kDoFalse); //we got our first initialized image
                            this.initializeAdjustedImgUiAndEnableControls(this._pAdjustedImgCont);
                        }

                    } else if(captureMode == kCaptureModeAdjusted) { //draw the adjusted image
                        ImageWithHistogram pRemovedAdjustImg = null;
                        this._pAdjustedImgCont.TryTake(out pRemovedAdjustImg);
                        this.updateAdjustedImgViews(pRemovedAdjustImg, false); //will invalidate panel

                    } else if(captureMode == kCaptureModeOriginal) { //upload changes and recapture for the final time

                        ImageWithHistogram pRemovedOrigImg = null;
                        // An original frame outside initialization is shown and immediately
                        // followed by a new adjusted capture; an empty bag blanks the original
                        // view.
                        if(this._pOrigImgCont.TryTake(out pRemovedOrigImg) == true) { //normal state
                            this.updateOriginalImgViews(pRemovedOrigImg);
                            this.doBeginAdjustedImgUpdate();
                        } else { //error
                            this.updateOriginalImgViews(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes items until the bag is empty; the taken images are dropped without further
        /// handling. Returns the same bag.
        /// </summary>
        private ConcurrentBag<ImageWithHistogram> clearBitmapBag(ConcurrentBag<ImageWithHistogram> container) {
            ImageWithHistogram pImg = null;
            if(container.IsEmpty == false) {
                do {
                    container.TryTake(out pImg);
                } while(container.IsEmpty == false);
            }
            return container;
        }

        /// <summary>
        /// Takes one waiting frame from the bag, or returns null when it is empty.
        /// </summary>
        private ImageWithHistogram getOriginalImage() {
            ImageWithHistogram img = null;
            this._pOrigImgCont.TryTake(out img);
            return img;
        }

        private ImageWithHistogram getAdjustedImage() {
            ImageWithHistogram img = null;
            this._pAdjustedImgCont.TryTake(out img);
            return img;
        }
        //end of - Message event handlers
#endregion

#region graphics init and update methods
        private HistogramPanel createHistogramPanel(string name, string xAxisLabel) {
            // The dialog is handed to the panel as its first argument. Location and Size are
            // overridden by Dock Fill, which sizes the panel to its group box.
            HistogramPanel panel = new HistogramPanel(this, xAxisLabel);
            panel.BackColor = System.Drawing.SystemColors.Control;
            panel.Dock = System.Windows.Forms.DockStyle.Fill;
            System.Drawing.Point n = new System.Drawing.Point(3, 16);
            panel.Location = n;
            panel.Name = name;
            System.Drawing.Size s = new System.Drawing.Size(297, 170);
            panel.Size = s;
            panel.TabIndex = 0;

            return panel;
        }

        /// <summary>
        /// Only the original histogram gets mouse range selection; the adjusted histogram is
        /// display only. Layout is suspended so the two panels are added in one layout pass.
        /// </summary>
        private void initializeHistogramPanels() {
            this.tableLayoutMain.SuspendLayout();
            this.groupBoxHistOfOrig.SuspendLayout();
            this.groupBoxHistOfAdjusted.SuspendLayout();
            this.SuspendLayout();
            //
            //_origImgHistogramPanel
            //
            string xAxisLabelOriginal = this.localize("ImageAdjustmentLabelX");
            HistogramPanel pHistOrigImgPanel = createHistogramPanel("Histogram-of-the-original-image", xAxisLabelOriginal);
            this._origImgHistogramPanel = pHistOrigImgPanel;
            this.groupBoxHistOfOrig.Controls.Add(pHistOrigImgPanel);
            this._origImgHistogramPanel.enableMouseRangeSelectControls();

            //
            //_adjImgHistogramPanel
            //
            string xAxisLabelAdjusted = this.localize("ImageAdjustmentLabelXFinal");
            HistogramPanel pHistAdjImgPanel = createHistogramPanel("Histogram-of-the-adjusted-image", xAxisLabelAdjusted);
            this._adjImgHistogramPanel = pHistAdjImgPanel;
            this.groupBoxHistOfAdjusted.Controls.Add(pHistAdjImgPanel);

            this.tableLayoutMain.ResumeLayout(false);
            this.groupBoxHistOfOrig.ResumeLayout(false);
            this.groupBoxHistOfAdjusted.ResumeLayout(false);
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Returns the same bitmap for 8 bits or fewer and a new 32-bit copy for a Format64bppArgb
        /// bitmap; any other format yields null, which the panels receive as no image.
        /// </summary>
        private Bitmap getRawBitmapForDisplay(Bitmap bmp, int bitsPerPixel) {
            if(bitsPerPixel <= 8) {
                return bmp; //return the same bitmap we are constructing a reference counted copy of this bitmap so we don't need to worry about unlocking it
            } else if(bmp.PixelFormat == PixelFormat.Format64bppArgb) { //need to quantanize (non linear quantanization - use gamma to compensated that) the bits
                Bitmap imgCopy = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppRgb);
                PixelFormatConverter.highBitRgbToRgb32(bmp, bitsPerPixel, imgCopy);
                return imgCopy;
            }
            return null;
        }

        private UnfilteredImagePanel createImgPanel(string name) {
            UnfilteredImagePanel panel = new UnfilteredImagePanel();
            panel.BackColor = System.Drawing.SystemColors.Control;
            panel.Dock = System.Windows.Forms.DockStyle.Fill;
            System.Drawing.Point n = new System.Drawing.Point(3, 16);
            panel.Location = n;
            panel.Name = name;
            System.Drawing.Size s = new System.Drawing.Size(297, 170);
            panel.Size = s;
            panel.TabIndex = 0;
            return panel;
        }

        /// <summary>
        /// Adds the original and adjusted image panels to their group boxes with layout suspended;
        /// the constructor calls this before initializeHistogramPanels.
        /// </summary>
        private void initializeImgPanels() {
            this.tableLayoutMain.SuspendLayout();
            this.groupBoxOrigImg.SuspendLayout();
            this.groupBoxAdjustedImg.SuspendLayout();
            this.SuspendLayout();

            //
            //_origImgPanel
            //
            UnfilteredImagePanel pOrigImgPanel = this.createImgPanel("Original-image");
            this._origImgPanel = pOrigImgPanel;
            this.groupBoxOrigImg.Controls.Add(pOrigImgPanel);

            //
            //_adjImgPanel
            //
            UnfilteredImagePanel pAdjImgPanel = this.createImgPanel("Adjusted-image");
            this._adjImgPanel = pAdjImgPanel;
            this.groupBoxAdjustedImg.Controls.Add(pAdjImgPanel);

            this.tableLayoutMain.ResumeLayout(false);
            this.groupBoxOrigImg.ResumeLayout(false);
            this.groupBoxAdjustedImg.ResumeLayout(false);
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Builds the LUT settings that the UI currently describes, at the source's bit depth: one
        /// range boundary per visible bar, parsed from the bar position boxes, and one mapped value
        /// per bar, converted from the 8-bit target gray to the source depth, plus the scaled
        /// gamma, config tag and gain. Returns null for a bit depth of 0 or less.
        /// </summary>
        private LUTSettings getCurrentUiLUTSettings(AbstractAdjustableSource pSource) {
            int nBitsPerPixel = this._pSource.getBitsPerPixelByCurrentImageFormat();
            if(nBitsPerPixel > 0) {
                LUTSettings lutSettings = new LUTSettings(nBitsPerPixel);
                NumberLine ptRanges = lutSettings.getRanges().invalidateValues();
                NumberLine pValueMap = lutSettings.getMappedRanges().invalidateValues();
                int nNumOfPoints = decimal.ToInt32(this.numericUpDownNumBars.Value);

                //get the UI boundary points of the current highlighted buckets on histogram and the grayscale-mapping boxes associated with each slider
                int i;
                for(i = 0; i < nNumOfPoints; i += 1) {
                    // int.Parse throws on an empty or non-numeric box, so
                    // onGrayscaleBarValueChanged must have filled every visible bar box before
                    // this runs.
                    ptRanges.appendNewValue(int.Parse(this._barPosBoxes[i].Text));

                    //prepare the new LUT array settings
                    int nNewMapping = LUTSettings.toNewBitDepth(decimal.ToInt32(this._tgtGrayNumUpDowns[i].Value), 8, nBitsPerPixel);
                    pValueMap.appendNewValue(nNewMapping);
                }

                //get the UI gamma settings
                lutSettings.setGamma(this.getUiScaledIntegerGammaValue());
                lutSettings.setConfigId(pSource.getLUTSettingsConfigTag());

                //get the UI software settings
                decimal d = this.numericUpDownGain.Value;
                lutSettings.setSoftwareGain(decimal.ToInt32(d));
                return lutSettings;
            }
            return null;
        }

        /// <summary>
        /// Returns the lowest and highest target gray value of the visible bars. With two bars set
        /// to 0 and 64 the range is 0 to 64; a single repeated value gives a range of that value
        /// alone.
        /// </summary>
        private ValueRange getCurrentUiNewValueRange() {
            int nCurrValue;
            int nMin = int.MaxValue;
            int nMax = int.MinValue;
            int nNumOfPoints = decimal.ToInt32(this.numericUpDownNumBars.Value);
            int i;
            for(i = 0; i < nNumOfPoints; i += 1) {
                nCurrValue = decimal.ToInt32(this._tgtGrayNumUpDowns[i].Value);
                nMin = ((nCurrValue < nMin) ? (nCurrValue) : (nMin));
                nMax = ((nCurrValue >= nMax) ? (nCurrValue) : (nMax));
            }

            return new ValueRange(nMin, nMax);
        }

        /// <summary>
        /// Copies the slider into the decimal box: slider 150 becomes 150 / 100 = 1.50, rounded to
        /// two places with banker's rounding. The guard on _gammaBarUpdateState is what
        /// numericUpDownGamma_ValueChanged checks before writing back into the slider, which avoids
        /// a loop. Also called directly after code sets the slider, since that raises no Scroll.
        /// </summary>
        private void trackBarGamma_Scroll(object sender, EventArgs e) {
            UiUpdateGuard upGuard = null; //disable the numericUpDownGamma update back to the slider while setting its value
            try {
                decimal n = Convert.ToDecimal(this.trackBarGamma.Value);
                decimal r = Decimal.Round(Decimal.Divide(n, ImageAdjustmentDialog.kGammaScale), 2, MidpointRounding.ToEven);
                upGuard = new UiUpdateGuard(UiUpdateGuard.kUpdatesDisabled, this._gammaBarUpdateState);
                this.numericUpDownGamma.Value = r;
            } finally {
                ((IDisposable)upGuard).Dispose();
            }
        }

        /// <summary>
        /// The reverse of trackBarGamma_Scroll: 1.37 becomes 137, rounded to a whole number with
        /// banker's rounding.
        /// </summary>
        private int getUiScaledIntegerGammaValue() {
            return decimal.ToInt32(decimal.Round(decimal.Multiply(this.numericUpDownGamma.Value, ImageAdjustmentDialog.kGammaScale), 0, MidpointRounding.ToEven));
        }

        /// <summary>
        /// Previews the current settings: controls are disabled, the gain is stepped to a value the
        /// source accepts and applied if it changed, hardware gamma is applied in that mode, and
        /// doBeginAdjustedImgUpdate uploads the curve and requests a new adjusted frame. The
        /// controls come back when that frame is rendered.
        /// </summary>
        private void buttonTest_Click(object sender, EventArgs e) {
            this.labelGainRounded.Visible = false;
            this.disableUiControls(); //do not allow any UI changes during the adjusted image capturing procedure

            // Cleared so the requested frame is drawn by the normal adjusted path, not the
            // initialization path.
            Thread.VolatileWrite(ref this._iDoPerformFormInitialization, (uint)kDoFalse);
            if(this._bErrors == false) {
                this.clearBitmapBag(this._pAdjustedImgCont);
                this._pAdjustedIwh = null;
                this._dispBuf.clear(); 

                //check the auto gain
                int nGain = decimal.ToInt32(this.numericUpDownGain.Value);
                if(this._pSource.isGainSupported() == true) {
                    int nCurrentGain = this._pSource.getGain();
                    // A negative current gain from the source is taken as no gain to compare, and
                    // the gain is then left untouched.
                    if((nCurrentGain >= 0) && (nGain != nCurrentGain)) {

                        decimal dec = this.numericUpDownGain.Value;
                        this.labelGainRounded.Visible = this.roundGainValueToSourcesLimits(decimal.ToInt32(dec), this._pSource);
                        decimal d = this.numericUpDownGain.Value;
                        if(this._pSource.setGain(decimal.ToInt32(d)) == false) {
                            this.goToErrorStateAndShowError();
                            return;
                        }
                    }
                }

                //if needs hardware gamma update it
                if(this.isUsingHwGamma(this._bLookUpTableEnabled, this._pSource) == true) { //no Look-up table use HW update the HW gamma
                    decimal deciGamma = this.numericUpDownGamma.Value;
                    if(this.setHwGammaOfSource(Convert.ToSingle(deciGamma), this._pSource) == false) {
                        this.goToErrorStateAndShowError();
                        return;
                    }
                }
                this.doBeginAdjustedImgUpdate();
            }
        }

        /// <summary>
        /// Restores the source to its state at opening: gain from the saved camera settings,
        /// hardware gamma from the Tag when the dialog opened in hardware-gamma mode, and the
        /// original look-up table when settings were uploaded. A camera without a provider name
        /// goes to the error state. The button's DialogResult closes the dialog afterwards.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e) {
            this.Focus(); //cause the previous control to update it's content it there was a value entry
            if(this._bErrors == false) {
                string pUid = this._pSource.getSourceProviderName();

                VideoSource pSrcType = this._pSource.getVideoSourceType();

                if((pUid != null) && (pSrcType == VideoSource.kCamera)) {  //camera version
                    CameraSettings pOriginalCamSettings = Configuration.getMainConfiguration().GetCameraSettings(pUid, true, null, true);

                    //restore the original gain
                    if(this._pSource.setGain(((int)pOriginalCamSettings._gain)) == false) {
                        this.goToErrorStateAndShowError();
                        return;
                    }

                    //restore the original gamma
                    if((this.isUsingHwGamma(this._bOrigLookUpTableEnabled, this._pSource) == true) && (this._pSource.setHwGamma(GammaContainer.getValue(this.numericUpDownGamma.Tag)) == false)) {
                        this.goToErrorStateAndShowError();
                        return;
                    }
                } else if((pUid == null) && (pSrcType == VideoSource.kCamera)) { //a buggy camera object that is NOT an ImagePlayer version
                    this.goToErrorStateAndShowError();
                    return;
                }

                //apply the LUT only if we are cancelling 'user' changed values, if user did not click on the 'Set' button and then restore the original LUT
                if((this.isUsingHwGamma(this._bOrigLookUpTableEnabled, this._pSource) == false) && (this._bSettingsChanged == true)) {
                    this._bSettingsChanged = false; //because we are restoring back in any case
                    if((this._origLUTSettings != null) && (pSrcType == VideoSource.kCamera)) { //orig stands for original
                        // The status strip is repainted at once because the upload blocks the UI
                        // thread.
                        this.toolStripStatusLabel.Text = this.localize("CameraRestoringLUT"); //do here so we see the updated message during preview restore
                        this.toolStripStatusLabel.Invalidate();
                        this.statusStrip.Invalidate();
                        this.statusStrip.Update();
                        if(this.uploadEffectiveLookUpTable(this._origLUTSettings, this._pSource) == false) {
                            this.goToErrorStateAndShowError();
                            return;
                        }
                        this._effectiveLUTSettings = this._origLUTSettings.clone();
                    }
                }
            }
        }

        /// <summary>
        /// Applies and saves the current settings; the button's DialogResult then closes the
        /// dialog. The curve is uploaded for non-camera sources always, and for cameras only when
        /// the look-up table is enabled and the curve differs from _effectiveLUTSettings. Gain and
        /// hardware gamma are applied next, then the LUT settings, the look-up table state and the
        /// camera settings are written to the configuration.
        /// </summary>
        private void buttonSet_Click(object sender, EventArgs e) {
            this.labelGainRounded.Visible = false;
            this.Focus(); //cause the previous control to update it's content it there was a value entry
            if(this._bErrors == false) {
                bool bCameraSource = (this._pSource.getVideoSourceType() == VideoSource.kCamera);
                if(this._bLookUpTableEnabled == true || bCameraSource == false) {
                    //get the UI based LUT settings
                    LUTSettings pLutUpload = this.getCurrentUiLUTSettings(this._pSource);
                    if(pLutUpload == null) {
                        this.goToErrorStateAndShowError();
                        return;
                    }

                    //for a camera compare with the effective LUT first, other sources are always reloaded
                    if(bCameraSource == false) {
                        this._bSettingsChanged = true;
                    } else {

                        LUTSettings pCurrent = this._effectiveLUTSettings;
                        // After a Test with the same curve the effective settings already match,
                        // so the flag ends up false here and isSettingsChanged reports false.
                        if((pCurrent == null) || (pCurrent.isEqual(pLutUpload) == true)) {
                            this._bSettingsChanged = false;
                        } else {
                            this._bSettingsChanged = true;
                        }
                    }

                    this._newLUTSettings = pLutUpload;
                    if(this._bSettingsChanged == true) { //update the LUT
                        if(this.uploadEffectiveLookUpTable(pLutUpload, this._pSource) == false) {
                            this.goToErrorStateAndShowError();
                            return;
                        }
                    }
                }

                //update gain
                if(this._pSource.isGainSupported() == true) {
                    decimal d = this.numericUpDownGain.Value;
                    this.labelGainRounded.Visible = this.roundGainValueToSourcesLimits(decimal.ToInt32(d), this._pSource);
                    decimal deciGain = this.numericUpDownGain.Value;
                    if(this._pSource.setGain(decimal.ToInt32(deciGain)) == false) {
                        this.goToErrorStateAndShowError();
                        return;
                    }
                }

                //update gamma
                if(this.isUsingHwGamma(this._bLookUpTableEnabled, this._pSource) == true) { //no Look-up table use HW update the HW gamma
                    decimal deciGamma = this.numericUpDownGamma.Value;
                    if(this.setHwGammaOfSource(Convert.ToSingle(deciGamma), this._pSource) == false) {
                        this.goToErrorStateAndShowError();
                        return;
                    }
                }

                //after we finished initialization and uploaded all the buffers successfully (or we didn't upload them because they have not changed) we can begin saving the new settings to the application configuration
                //first save the LUT settings
                AppConfig conf = Configuration.getMainConfiguration();
                // Saved whenever a curve was built in this click or earlier, even when it was not
                // uploaded because it matched.
                if(this._newLUTSettings != null) {
                    conf.saveLUTSettings(this._newLUTSettings);
                }

                //then save the camera settings
                if(bCameraSource == true) {
                    conf.saveCameraLookupTableEnabled(this._bLookUpTableEnabled);
                }

                string pUid = this._pSource.getSourceProviderName();
                if((pUid != null) && (this._pSource.getVideoSourceType() == VideoSource.kCamera)) {

                    //make a copy of the current camera settings, that will be overwritten by user set values
                    CameraSettings pUpdatedCamSettings = conf.GetCameraSettings(pUid, true, null, true); //make a copy

                    decimal deciGain = this.numericUpDownGain.Value;
                    pUpdatedCamSettings._gain = decimal.ToInt32(deciGain);

                    if(this.isUsingHwGamma(this._bLookUpTableEnabled, this._pSource) == true) {
                        double dbGamma = this._pSource.getHwGamma();
                        pUpdatedCamSettings._gamma = dbGamma;

                        // A gamma of 0 or less is stored as -1; any positive gamma is stored as
                        // read from the source.
                        double dbGammaAsSentToDllFunctions;
                        if(dbGamma > 0) {
                            dbGammaAsSentToDllFunctions = dbGamma;
                        } else { //special case, when gamma is off on normal setting we must send -1 across
                            dbGammaAsSentToDllFunctions = -1;
                        }
                        pUpdatedCamSettings._gamma = dbGammaAsSentToDllFunctions;
                    }

                    conf.SaveCameraSettings(pUpdatedCamSettings, true, null);

                } else if((pUid == null) && (bCameraSource == true)) {
                    this.goToErrorStateAndShowError();
                }
            }
        }

        //the source may accept only some gain values: step its gain towards 'gain' within its limits and show the gain it reached, true if that is not 'gain' (the value was rounded)
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool roundGainValueToSourcesLimits(int gain, AbstractAdjustableSource pSource) {
            int nGainMin, nGainMax;
            if(pSource.getGainMinMaxRange(&nGainMin, &nGainMax) == false) {
                return false;
            }

            int nValidGain;
            if(gain > pSource.getGain()) {
                nValidGain = pSource.incrementGainToNextValidValue(gain, nGainMax);
            } else {
                nValidGain = pSource.decrementGainToNextValidValue(gain, nGainMin);
            }

            if((nValidGain < nGainMin) || (nValidGain > nGainMax) || (nValidGain == gain)) { //not rounded, or the source failed (then setting the gain reports the error)
                return false;
            }
            this.numericUpDownGain.Value = new decimal(nValidGain);
            return true;
        }

        //the hardware may round the gamma, show the gamma the source actually took
        [return: MarshalAs(UnmanagedType.U1)]
        private bool setHwGammaOfSource(float gamma, AbstractAdjustableSource pSource) {
            return ((pSource.setHwGamma(gamma) == true) && (this.updateGammaUiWithHwGammaLimits(pSource, 0) == true));
        }

        private void numericUpDownSetGrayA_ValueChanged(object sender, EventArgs e) {
        }

        private void numericUpDownSetGrayB_ValueChanged(object sender, EventArgs e) {
        }

        private void numericUpDownSetGrayA_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
        }

        private void numericUpDownSetGrayB_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
        }

        private void numericUpDownSetGrayC_ValueChanged(object sender, EventArgs e) {
        }

        private void numericUpDownSetGrayC_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
        }

        private void numericUpDownSetGrayD_ValueChanged(object sender, EventArgs e) {
        }

        private void numericUpDownSetGrayD_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
        }

        //turns on/off other UI components
        private void numericUpDownNumBars_ValueChanged(object sender, EventArgs e) {
            int nNumOfBarsSelected = decimal.ToInt32(this.numericUpDownNumBars.Value);
            this.updateVisibilityOfGrayValueMappingControls(nNumOfBarsSelected);

            if(nNumOfBarsSelected >= 2 && nNumOfBarsSelected <= 4) {
                int nCurrentNumOfBarsHistog = this._origImgHistogramPanel.getNumberOfSliderBars();
                if(nCurrentNumOfBarsHistog > nNumOfBarsSelected) {
                    int z = (nCurrentNumOfBarsHistog - nNumOfBarsSelected);
                    do {
                        this._origImgHistogramPanel.removeSliderBar();
                    } while((--z) > 0);
                } else if(nCurrentNumOfBarsHistog < nNumOfBarsSelected) {
                    this._origImgHistogramPanel.addSliderBars(nNumOfBarsSelected - nCurrentNumOfBarsHistog);
                }
            }
        }

        /// <summary>
        /// Shows or hides the third and fourth rows for counts 2, 3 and 4 and leaves them unchanged
        /// for any other count; a row is touched only when its first control shows the other state.
        /// Layout is suspended across the changes so the table reflows once.
        /// </summary>
        private void updateVisibilityOfGrayValueMappingControls(int numOfBarsVisible) {
            this.suspendGrayValuesBoxLayout();

            if(numOfBarsVisible == 2) {
                if(this._barControls3[0].Visible == true) {
                    this.setControlsVisibility(false, this._barControls3);
                }
                if(this._barControls4[0].Visible == true) {
                    this.setControlsVisibility(false, this._barControls4);
                }
            } else if(numOfBarsVisible == 3) {
                if(this._barControls3[0].Visible == false) {
                    this.setControlsVisibility(true, this._barControls3);
                }
                if(this._barControls4[0].Visible == true) {
                    this.setControlsVisibility(false, this._barControls4);
                }
            } else if(numOfBarsVisible == 4) {
                if(this._barControls3[0].Visible == false) {
                    this.setControlsVisibility(true, this._barControls3);
                }
                if(this._barControls4[0].Visible == false) {
                    this.setControlsVisibility(true, this._barControls4);
                }
            }

            this.resumeGrayValuesBoxLayout();
        }

        private void suspendGrayValuesBoxLayout() {
            this.SuspendLayout();
            this.tableLayoutMain.SuspendLayout();
            this.groupBoxGrayMapping.SuspendLayout();
            this.tableLayoutValues.SuspendLayout();
        }

        /// <summary>
        /// Resumes in the reverse order of suspendGrayValuesBoxLayout, innermost first.
        /// </summary>
        private void resumeGrayValuesBoxLayout() {
            this.tableLayoutValues.ResumeLayout();
            this.groupBoxGrayMapping.ResumeLayout();
            this.tableLayoutMain.ResumeLayout();
            this.ResumeLayout(true);
        }

        private void setControlsVisibility([MarshalAs(UnmanagedType.U1)] bool bVisible, Control[] uiControls) {
            int i;
            for(i = 0; i < uiControls.Length; i += 1) {
                uiControls[i].Visible = bVisible;
            }
        }

        /// <summary>
        /// Under the same lock as imgReceivedCallback: after this, any callback sees _bFormClosing
        /// and discards its buffer. Acquisition stops and camera callbacks are removed. Closing
        /// with DialogResult OK is recorded as CloseReason.None, any other close keeps the reason
        /// from the event.
        /// </summary>
        private void ImageAdjustmentDialog_FormClosing(object sender, FormClosingEventArgs e) {
            lock(this._cameraMutex) { //acquire the lock in scope
                this._bFormClosing = true;
                this._closeReason = (this.DialogResult == DialogResult.OK) ? CloseReason.None : e.CloseReason; //Mono reports UserClosing for a button with a DialogResult: Set is no user close
                AbstractAdjustableSource pImgSrc = this._pSource;
                if(pImgSrc != null) {
                    pImgSrc.stopImageAcquisition();
                    if(this._pSource.isCameraVideoSource() == true) {
                        this._pSource.removeHandlerCallbacks();
                    }
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool uploadEffectiveLookUpTable(LUTSettings lutSettings, AbstractAdjustableSource pSource) {
            return this.uploadEffectiveLookUpTable(lutSettings, pSource, null);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private bool uploadEffectiveLookUpTable(LUTSettings lutSettings, AbstractAdjustableSource pSource, string lutSaveFile) {
            // Repaints before the upload, which blocks the UI thread.
            this.Invalidate();
            this.Update();
            if(lutSettings == null) {
                return false;
            }

            this.toolStripProgressBar.Visible = true;
            this.toolStripProgressBar.Value = 0;
            this.toolStripStatusLabel.Visible = true;
            this.toolStripProgressBar.Invalidate();
            this.toolStripStatusLabel.Invalidate();

            this._origImgHistogramPanel.setMouseEventsMasterEnable(false);

            try {
                this.Cursor = Cursors.WaitCursor;
                LUTSettings pConvertedToNewBitDepth = lutSettings.clone();
                pConvertedToNewBitDepth.convertRangesToDifferentBitDepth(pSource.getSourceDefaultLookUpTableBitDepth(), lutSettings);
                ushort[] pLut = Module1.BuildLookupTable(pConvertedToNewBitDepth);
                if(lutSaveFile != null) {
                    Module1.ExportLutToFile(pConvertedToNewBitDepth, pLut, lutSaveFile);
                }

                //the image player has no hardware gain, the software gain is applied through the source
                if(pSource.getVideoSourceType() == VideoSource.kImagePlayer) { 
                    decimal d = this.numericUpDownGain.Value;
                    pConvertedToNewBitDepth.setSoftwareGain(decimal.ToInt32(d));
                    pSource.setGain(pConvertedToNewBitDepth.getSoftwareGain());
                }

                return pSource.setEffectiveLookupTable(pLut, pConvertedToNewBitDepth, this._lutProgressUpdate);
            } catch(Exception) {
            } finally {
                this.toolStripProgressBar.Visible = false;
                this.toolStripStatusLabel.Visible = false;
                this.Cursor = Cursors.Default;

                this._origImgHistogramPanel.setMouseEventsMasterEnable(true);
            }
            return false;
        }

        /// <summary>
        /// Upload progress callback: updates the bar and pumps the message queue with
        /// Application.DoEvents so the window repaints during the blocking upload. Returns kDoTrue,
        /// or kDoFalse once signalTrialExpiringAndClosing has been called.
        /// </summary>
        private int handleLookupTableProgress(int progress) {
            if(this._bTrialExpiringAndClosing == false) {
                this.toolStripProgressBar.Value = progress;
                Application.DoEvents();
                return kDoTrue;
            }
            return kDoFalse;
        }

        /// <summary>
        /// Puts the dialog into its error state: the capture request is dropped so callbacks stop
        /// taking frames, only Cancel is enabled, and the error message is shown modally. Test,
        /// Set, Cancel, Defaults and enable/disable check _bErrors and skip their work afterwards.
        /// </summary>
        private void goToErrorStateAndShowError() {
            this._bErrors = true;
            Interlocked.Exchange(ref this._captureMode, kCaptureModeNone);
            this.buttonCancel.Enabled = true;
            string a = localize("ImageAdjustmentErrorCamera");
            String c = localize("ImageAdjustmentErrorTitle");
            MessageBox.Show(this, a, c, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool startImgCapture(AbstractAdjustableSource pSource) {
            try {
                if(pSource != null) {
                    return pSource.startImageAcquisition();
                }
            } catch(Exception) {
            }

            return false;
        }

        /// <summary>
        /// Resets the UI, not the source: gain to its minimum, gamma slider to
        /// LUTSettings.kGammaOne, histogram selection to the full range of the saved bit depth (10
        /// bits gives 0 to 1023), target grays to 0 for A and 255 for B, C and D, and two bars.
        /// Nothing reaches the source until Test or Set.
        /// </summary>
        private void buttonDefaults_Click(object sender, EventArgs e) {
            const int nGrayValueMin = 0;
            const int nGrayValueMax = 0xFF;
            this.labelGainRounded.Visible = false;
            if(this._bErrors == false) { //only if we have no errors reset the controls, otherwise they should all be disabled, because of the error
                decimal d = this.numericUpDownGain.Minimum;
                this.numericUpDownGain.Value = d;
                this.trackBarGain.Value = this.trackBarGain.Minimum;
                this.trackBarGamma.Value = LUTSettings.kGammaOne;
                this.trackBarGamma_Scroll(null, null);

                LUTSettings orig = this._origLUTSettings;
                if(orig != null) {
                    int nBitDepth = this._origLUTSettings.getBitsPerPixel();
                    int nHistMax = (1 << nBitDepth) - 1;
                    this._origImgHistogramPanel.setSelectedRange(0, nHistMax);
                }

                this.numericUpDownSetGrayA.Value = (decimal)nGrayValueMin;
                this.numericUpDownSetGrayB.Value = (decimal)nGrayValueMax;
                this.numericUpDownSetGrayC.Value = (decimal)nGrayValueMax;
                this.numericUpDownSetGrayD.Value = (decimal)nGrayValueMax;
                this.setControlsVisibility(false, this._barControls3);
                this.setControlsVisibility(false, this._barControls4);
                decimal nrOfBars = (Decimal)2;
                // Setting 2 raises numericUpDownNumBars_ValueChanged, which removes extra
                // histogram slider bars; when the count is already 2 nothing is raised.
                this.numericUpDownNumBars.Value = nrOfBars;
                this._origImgHistogramPanel.refreshPanel();
            }
        }

        private void refreshOrigImgPanel() {
            this.forceBoxedPanelRefresh(this.groupBoxOrigImg, this._origImgPanel);
        }

        private void refreshAdjustedImgPanel() {
            this.forceBoxedPanelRefresh(this.groupBoxAdjustedImg, this._adjImgPanel);
        }

        private void refreshOrigHistogramPanel() {
            this.forceBoxedPanelRefresh(this.groupBoxHistOfOrig, this._origImgHistogramPanel);
        }

        private void refreshAdjustedHistogramPanel() {
            this.forceBoxedPanelRefresh(this.groupBoxHistOfAdjusted, this._adjImgHistogramPanel);
        }

        /// <summary>
        /// Removes the panel from its group box, repaints the empty box, adds the panel back and
        /// repaints again; each group box holds only its panel, so the panel returns to the same
        /// place and is redrawn at once.
        /// </summary>
        private void forceBoxedPanelRefresh(GroupBox containerBox, Panel panel) {
            containerBox.Controls.Remove(panel);
            containerBox.Invalidate();
            containerBox.Update();
            containerBox.Controls.Add(panel);
            containerBox.Invalidate();
            containerBox.Update();
        }

        /// <summary>
        /// Copies the slider into the gain box under a guard on _gainBarUpdateState, so
        /// numericUpDownGain_ValueChanged does not write the value back to the slider.
        /// </summary>
        private void trackBarGain_Scroll(object sender, EventArgs e) {
            UiUpdateGuard upGuard = null; //disable the numericUpDownGain update back to the slider while setting its value
            try {
                int nNewValue = this.trackBarGain.Value;
                decimal d = Convert.ToDecimal(nNewValue);
                upGuard = new UiUpdateGuard(UiUpdateGuard.kUpdatesDisabled, this._gainBarUpdateState);
                this.numericUpDownGain.Value = d;
            } finally {
                ((IDisposable)upGuard).Dispose();
            }
        }

        /// <summary>
        /// Copies the box into the slider when no guard is active; both share the range from
        /// updateGainMinMax.
        /// </summary>
        private void numericUpDownGain_ValueChanged(object sender, EventArgs e) {
            if(this._gainBarUpdateState.isUiComponentUpdateAllowed() == true) {
                int nGain = decimal.ToInt32(this.numericUpDownGain.Value);
                this.trackBarGain.Value = nGain;
            }
        }

        private void numericUpDownGamma_ValueChanged(object sender, EventArgs e) {
            if(this._gammaBarUpdateState.isUiComponentUpdateAllowed() == true) {
                this.trackBarGamma.Value = this.getUiScaledIntegerGammaValue();
            }
        }

        private string localize(string messageKey) {
            return this._messages.getLocalizedString(messageKey);
        }

        //switches the camera between its look-up table and its hardware gamma, then captures the original and the adjusted image again as on load (this sets up the gamma and the look-up table for the new state)
        private void buttonEnableDisable_Click(object sender, EventArgs e) {
            this.labelGainRounded.Visible = false;
            this.disableUiControls(); //do not allow any UI changes while the images are captured again
            if(this._bErrors == false) {
                this._bLookUpTableEnabled = !this._bLookUpTableEnabled;
                this.updateButtonEnableDisableState(this._bLookUpTableEnabled, this._pSource.getVideoSourceType());

                //the histogram bars work only with the look-up table, the original image is captured without the hardware gamma
                bool bIsHwGammaControl = this.isUsingHwGamma(this._bLookUpTableEnabled, this._pSource);
                this._origImgHistogramPanel.setEnabled(!bIsHwGammaControl);
                this._adjImgHistogramPanel.setEnabled(!bIsHwGammaControl);
                if((bIsHwGammaControl == true) && (this._pSource.setHwGamma(1.0f) == false)) {
                    this.goToErrorStateAndShowError();
                    return;
                }

                Thread.VolatileWrite(ref this._iDoPerformFormInitialization, (uint)kDoTrue);
                this.doBeginOriginalImgUpdate();
            }
        }

        /// <summary>
        /// Enabled state uses the ImageAdjustmentDisabled string and disabled state
        /// ImageAdjustmentEnabled; the button is visible and usable only for camera sources.
        /// </summary>
        private void updateButtonEnableDisableState([MarshalAs(UnmanagedType.U1)] bool bEnabled, VideoSource videoSource) {
            if(bEnabled == true) {
                this.buttonEnableDisable.Text = this._messages.getLocalizedString("ImageAdjustmentDisabled");
            } else {
                this.buttonEnableDisable.Text = this._messages.getLocalizedString("ImageAdjustmentEnabled");
            }

            bool bCameraVideoSource = (videoSource == VideoSource.kCamera);
            this.buttonEnableDisable.Enabled = bCameraVideoSource;
            this.buttonEnableDisable.Visible = bCameraVideoSource;
        }

        /// <summary>
        /// Fixed limits for the look-up table gamma: slider 30 to 300 and box 0.30 to 3.00,
        /// matching through kGammaScale.
        /// </summary>
        private void updateGammaUiWithLookUpTableLimits() {
            this.trackBarGamma.Minimum = 30;
            this.trackBarGamma.Maximum = (int)(3.0m * ImageAdjustmentDialog.kGammaScale);
            this.numericUpDownGamma.Minimum = (decimal)0.30;
            this.numericUpDownGamma.Maximum = (decimal)3.00;
            this.labelGammaMin.Text = "0.30";
            this.labelGammaMax.Text = "3.00";
        }

        //limits the gamma controls to the hardware gamma range of the source and shows 'scaledGamma' (gamma * kGammaScale), 0 shows the current hardware gamma of the source
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool updateGammaUiWithHwGammaLimits(AbstractAdjustableSource pSource, int scaledGamma) {
            float fGammaMin, fGammaMax;
            if(pSource.getHwGammaMinMaxRange(&fGammaMin, &fGammaMax) == false) {
                return false;
            }

            int nMin = this.hwGammaToScaledGamma(fGammaMin);
            int nMax = this.hwGammaToScaledGamma(fGammaMax);
            int nGamma = (scaledGamma != 0) ? (scaledGamma) : (this.hwGammaToScaledGamma(pSource.getHwGamma()));
            if((nGamma < nMin) || (nGamma > nMax)) { //the source did not report a valid gamma
                return false;
            }

            this.trackBarGamma.Minimum = nMin;
            this.trackBarGamma.Maximum = nMax;
            this.numericUpDownGamma.Minimum = Decimal.Divide(nMin, ImageAdjustmentDialog.kGammaScale);
            this.numericUpDownGamma.Maximum = Decimal.Divide(nMax, ImageAdjustmentDialog.kGammaScale);
            this.labelGammaMin.Text = this.numericUpDownGamma.Minimum.ToString("0.00");
            this.labelGammaMax.Text = this.numericUpDownGamma.Maximum.ToString("0.00");
            // The slider value is set after its new limits, then copied into the box by
            // trackBarGamma_Scroll.
            this.trackBarGamma.Value = nGamma;
            this.trackBarGamma_Scroll(null, null);
            return true;
        }

        /// <summary>
        /// Converts a hardware gamma to slider units with a correction for float error: 0.45f times
        /// -1000000.0 is -449999.988, cast to -449999, so (1 + 449999) / 10000 gives 45 where
        /// truncating 0.45f * 100 gives 44; 1.0 gives 1000001 / 10000 = 100.
        /// </summary>
        private int hwGammaToScaledGamma(float hwGamma) {
            return (1 - ((int)(hwGamma * -1000000.0))) / 10000; //to convert the HW range [0.1, 3.99] to int range [10, 399] we MUST round the values
        }

        /// <summary>
        /// Blanks the adjusted image and histogram before a new adjusted capture so a stale frame
        /// is not shown while waiting.
        /// </summary>
        private void resetAdjImageAndHistogramPanels() {
            this._adjImgPanel.setImage(null);
            this._adjImgHistogramPanel.setHistogram(null);
            this._adjImgPanel.refreshPanel();
            this._adjImgHistogramPanel.refreshPanel();
        }
#endregion
    }
}
