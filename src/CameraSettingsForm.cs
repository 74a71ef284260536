/*
 * Edits a live camera's settings in a dialog. Each control handler sends its change to the
 * AbstractCameraControll at once and, when the camera accepts it, copies the value into the
 * working CameraSettings object. updateAll and its update* helpers read the camera back into both
 * the controls and that object. The _eventsEnabled flag is cleared while code sets control values,
 * so handlers that test it ignore the change events this causes. OK stores the final values, while
 * Cancel or the window's close button restores the snapshot taken at construction and resends it
 * to the camera. In Detailed IO view a per-line table is built at runtime, and its handlers allow
 * at most one active input trigger and one delayed output across the rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
namespace IXVAVIO
{
  public partial class CameraSettingsForm : Form
  {
    /// <summary>
    /// Localized strings and the dialogs built from them: errors, ROI messages and the
    /// close-with-unapplied-ROI question.
    /// </summary>
    CameraSettingsMessages _messages;
    /// <summary>
    /// Camera the dialog edits. It is used as non-null in most update methods (updateFormat,
    /// updateMode, updateRoi, updateShutter and others call it without a check), so it must be set
    /// for the form's lifetime.
    /// </summary>
    AbstractCameraControll _camControll;
    /// <summary>
    /// Filter string for the Save dialog: a single localized .csf entry in the "label
    /// (*.csf)|*.csf" form.
    /// </summary>
    string _settingsFileFilter;
    /// <summary>
    /// Filter string for the Load dialog with two entries, .csf first and .par second; the first is
    /// the preselected one because FilterIndex is left at its default.
    /// </summary>
    string _loadFileFilter;
    /// <summary>
    /// Chosen at construction. Detailed builds the per-line IO table in
    /// initializeDetailedIoLineControls; Simplified drives the laser radio buttons through
    /// updateSimplifiedIoLineControls.
    /// </summary>
    private IoLinesView _ioLinesViewMode;
    /// <summary>
    /// Working settings. The update* methods overwrite its fields with values read from the camera,
    /// and Load, Defaults and Cancel replace the whole object.
    /// </summary>
    CameraSettings _cameraSettings;
    /// <summary>
    /// Cache copy of initial camera settings.
    /// </summary>
    private CameraSettings _cameraSettingsOrginal;
    /// <summary>
    /// If a conflict in rate limits is occurred, save the user response in this variable.
    /// </summary>
    private System.Windows.Forms.DialogResult _rateLimitsQuestionAnswer;
    /// <summary>
    /// Source of the close request, evaluated when the form is closing.
    /// </summary>
    private CameraSettingsForm.CloseEventSrc _closeEventSource;
    /// <summary>
    /// Indicates whether UI event handlers are processed.
    /// </summary>
    private bool _eventsEnabled;
    /// <summary>
    /// Indicates whether ROI values were edited but not applied.
    /// </summary>
    private bool _roiChanged;
    /// <summary>
    /// Last shutter time read from the camera, in microseconds; -1 until updateShutter has read
    /// one. It is kept unclamped even when the control shows a clamped value.
    /// </summary>
    private int _shutterValueUs;
    /// <summary>
    /// Configuration flag that gates the reconnect controls: their values are only filled when it
    /// is set, and they are only shown when it is set and the system shows the fps controls.
    /// </summary>
    private bool _bReConnectFeatureAvailable;
    /// <summary>
    /// Reconnect checkbox state, kept in step by checkBoxCameraReConnect_CheckedChanged. It is
    /// written to the configuration by saveCameraReConnectVars and into the settings on OK.
    /// </summary>
    private bool _bUseCameraReConnect;
    /// <summary>
    /// Reconnect polling interval in seconds, kept in step by the numeric control's handler; the
    /// control limits it to 1–60.
    /// </summary>
    private int _reConnectIntervalSec;
    /// <summary>
    /// Whether the camera accepts output delays per IO line. It is read while the detailed table is
    /// built and decides whether each row's delay control is enabled and visible (output lines
    /// only).
    /// </summary>
    private bool _bCameraSupportsOutIoLineDelays;
    /// <summary>
    /// True only after the Max ROI button succeeded. Set ROI, Cancel and Defaults clear it, and
    /// wasMaxRoiButtonSetByUser reports it to the caller.
    /// </summary>
    private bool _bMaxRoiWasSet;
    /// <summary>
    /// Visibility toggle for the controls the user can control the sync output signal delay.
    /// </summary>
    private bool _bShowSyncDelayCtrls;
    /// <summary>
    /// Drop down menus for the in/out mode of each IO line row.
    /// </summary>
    private List<ComboBox> _ioModeDropDowns;
    /// <summary>
    /// Drop down menus for the signal source of each IO line row.
    /// </summary>
    private List<ComboBox> _ioSourceSignalDropDowns;
    /// <summary>
    /// Output delay controls of each IO line row.
    /// </summary>
    private List<NumericUpDown> _ioOutLineDelays;
    /// <summary>
    /// Invert check boxes of each IO line row.
    /// </summary>
    private List<CheckBox> _ioLineInvertBoxes;
    /// <summary>
    /// Designer controls from here to components are created and laid out by InitializeComponent.
    /// At runtime label6's text is replaced by switchToNormalTriggerUI.
    /// </summary>
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox comboBoxMode;
    private System.Windows.Forms.Label labelX0;
    private System.Windows.Forms.GroupBox groupBoxRoi;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.NumericUpDown numericUpDownRoiY0;
    private System.Windows.Forms.NumericUpDown numericUpDownRoiX0;
    private System.Windows.Forms.NumericUpDown numericUpDownRoiX1;
    private System.Windows.Forms.NumericUpDown numericUpDownRoiY1;
    private System.Windows.Forms.Button buttonSetRoi;
    private System.Windows.Forms.Button buttonSave;
    private System.Windows.Forms.CheckBox checkBoxMirror;
    private System.Windows.Forms.CheckBox checkBoxFlip;
    private System.Windows.Forms.NumericUpDown numericUpDownShutterUs;
    private System.Windows.Forms.ComboBox comboBoxBinning;
    private System.Windows.Forms.Label labelBinning;
    private System.Windows.Forms.Button buttonShutterPlus;
    private System.Windows.Forms.Button buttonShutterMinus;
    private System.Windows.Forms.ToolTip toolTipSiliconApplet;
    private Label labelFpsUnit;
    private NumericUpDown numericUpDownCaptureFps;
    private Label labelCameraFps;
    private Label labelOutputTriggerSource;
    private RadioButton radioButtonFaling;
    private RadioButton radioButtonRising;
    private Label label6;
    private Panel panelSyncDelay;
    private Panel panelSyncMode;
    private Label labelReConnectSeconds;
    private Label labelReConnectRetry;
    private NumericUpDown numericUpDownReConnectInterval;
    private CheckBox checkBoxCameraReConnect;
    private Label label7;
    private NumericUpDown numericUpDownSyncDelay;
    private Label labelSyncDelay;
    private Panel paneLaser;
    private RadioButton radioButtonLaserDisabled;
    private RadioButton radioButtonLaserEnable;
    private Panel panelIo;
    private GroupBox groupBoxIo;
    private TableLayoutPanel tableIo;
    private Label label8;
    private Label labelSignal;
    private Label labelInOut;
    private TableLayoutPanel tableLayoutSync;
    private Panel panelShutter;
    private Panel panelSyncPolarity;
    private Panel panelReConnect;
    private Panel panelSyncOut;
    private ComboBox comboBoxSyncOut;
    private Label labelSyncOut;
    private Button buttonSetMaxROI;
    private Label labelOutDelay;
    private Label labelLine;
    private TabControl tabControl;
    private TabPage tabPageNormal;
    private TabPage tabPageAdvanced;
    private Label labelShutterTime;
    private Label labelUs;
    private Label labelTriggerMode;
    private RadioButton radioButtonInternal;
    private RadioButton radioButtonExternal;
    private Button buttonCancel;
    private Button buttonOk;
    private Button buttonLoad;
    private Button buttonDefaults;
    private Label label1;
    private ComboBox comboBoxFormat;
    /// <summary>
    /// Owns the tooltip component; disposed and nulled in releaseResources.
    /// </summary>
    private System.ComponentModel.IContainer components;
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      // Managed cleanup runs only on the explicit Dispose path. The finally block makes sure base
      // disposal still happens if releasing the row lists or the container throws.
      if (disposing)
      {
        try
        {
          this.releaseResources();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        // Finalizer path: managed objects may already be gone, so only the base form is told to
        // clean up.
        base.Dispose(false);
      }
    }
    /// <summary>
    /// Builds the dialog from the camera's current state. The order matters: fields and reconnect
    /// values are set before InitializeComponent, updateAll reads the camera into controls and
    /// settings, the detailed IO rows are added, and only then is the snapshot used by Cancel
    /// taken.
    /// </summary>
    public CameraSettingsForm(AbstractCameraControll camControll, IoLinesView ioLinesMode, CameraSettings settings, MessageBundle pBundle)
    {
      try
      {
        this._messages = new CameraSettingsMessages(pBundle);
        // Off during setup so handlers that test the flag ignore the value changes caused by
        // InitializeComponent and the first updateAll.
        this._eventsEnabled = false;
        this._roiChanged = false;
        this._shutterValueUs = -1;
        this._camControll = camControll;
        this._ioLinesViewMode = ioLinesMode;
        this._ioModeDropDowns = new List<ComboBox>();
        this._ioSourceSignalDropDowns = new List<ComboBox>();
        this._ioOutLineDelays = new List<NumericUpDown>();
        this._ioLineInvertBoxes = new List<CheckBox>();

        this._cameraSettings = settings;
        // None means no binning/fps advisory answer yet. FormClosing treats Cancel as "keep the
        // window open".
        this._rateLimitsQuestionAnswer = DialogResult.None;
        // The default source is the window itself, so a close that no button marked is handled
        // like Cancel in FormClosing.
        this._closeEventSource = CameraSettingsForm.CloseEventSrc.kDialogUi;

        AppConfig appCfg = Configuration.getMainConfiguration();
        this._bCameraSupportsOutIoLineDelays = false;
        this._bMaxRoiWasSet = false;
        // Defaults to hidden when the configuration key is absent; updateSyncDelay applies it to
        // panelSyncDelay.
        this._bShowSyncDelayCtrls = appCfg.isEnabled(AppConfig.CAM_SHOW_SYNC_DELAY_CONTROLS_UI, false);

        this._settingsFileFilter = this.localize("CameraSettingsSettingFiles") + " (*.csf)|*.csf";
        this._loadFileFilter = this.localize("CameraSettingsCryptedFiles") + " (*.csf)|*.csf|" + this.localize("CameraSettingsParFiles") + " (*.par)|*.par";

        // Must run before updateAll, because updateCameraReConnectControls reads these fields.
        this.initializeCameraReConnectVars();
        InitializeComponent();
        // The full UI value policy shows the camera's current frame rate. Each update* method also
        // writes what it read into _cameraSettings.
        this.updateAll(CameraSettingsForm.FpsValueUpdatePolicy.kDoUpdateUiValue);
        // Runs after updateAll because it hides the upper sync panels and may build the rows from
        // the camera's line list.
        initializeDetailedIoLineControls();
        // The snapshot is taken after the camera readback, so Cancel restores the state as it was
        // shown when the window opened.
        _cameraSettingsOrginal = _cameraSettings.Clone();
        _eventsEnabled = true;
      }
      catch
      {
        // On any construction failure the partly built form is disposed and the exception is
        // passed on to the caller unchanged.
        base.Dispose(true);
        throw;
      }
    }
    /// <summary>
    /// Drops the references to the runtime-built row controls held in the four lists, then disposes
    /// the designer container. The row controls themselves are children of tableIo and are disposed
    /// with the form.
    /// </summary>
    private void releaseResources()
    {
      this.clearDetailedIoLineControlContainers();
      if (this.components != null)
      {
        this.components.Dispose();
        this.components = null;
      }
    }
    /// <summary>
    /// Loads feature flags etc for camera re-connect feature. These values control UI visibility of the
    /// settings window controls.
    /// </summary>
    private void initializeCameraReConnectVars()
    {
      AppConfig appCfg = Configuration.getMainConfiguration();

      // Both flags default to false when the configuration has no value.
      this._bReConnectFeatureAvailable = appCfg.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_CAM_RECONNECT, false);

      this._bUseCameraReConnect = appCfg.isEnabled(AppConfig.CAM_RECONNECT_UI_CHECKBOX_VALUE, false);
      this._reConnectIntervalSec = appCfg.getCameraReConnectPollingIntervalSeconds();
    }
    /// <summary>
    /// Persists the reconnect checkbox and interval into the application configuration; called from
    /// OK and Defaults.
    /// </summary>
    private void saveCameraReConnectVars()
    {
      AppConfig appCfg = Configuration.getMainConfiguration();
      appCfg.saveCameraReConnectPollingIntervalSeconds(this._reConnectIntervalSec);
      appCfg.saveCameraReConnectUiBoxState(this._bUseCameraReConnect);
    }
    /// <summary>
    /// Set which ever control element visibility, that are normally used without high-level remote IO delay control: controls.
    /// </summary>
    private void switchToNormalTriggerUI()
    {
      this.radioButtonInternal.Show();
      this.radioButtonExternal.Show();
      this.radioButtonFaling.Show();
      this.radioButtonRising.Show();
      this.label6.Text = this.localize("CameraSettingsLabelSyncPolarity");
    }
    /// <summary>
    /// Refreshes every control group from the camera with handlers muted. Binning, format, mode and
    /// ROI come first, and shutter comes before the frame rate because the fps limits depend on all
    /// of them.
    /// </summary>
    private void updateAll(CameraSettingsForm.FpsValueUpdatePolicy fpsValueUiUpdatePolicy)
    {
      // Muted so that setting control values here does not send changes back to the camera.
      this._eventsEnabled = false;

      this.updateBinning();
      this.updateFormat();
      this.updateMode();
      this.updateRoi();
      this.updateFlipAndMirror();
      this.updateShutter();
      this.updateTrigger();
      this.updateSyncDelay();
      this.updateIoLineControls();
      this.updateSyncOut();
      this._eventsEnabled = false;
      // Frame rate is handled last. Its limits are read only after shutter, format, ROI and
      // binning have been refreshed, and a null camera forces the full UI update policy.
      this.updateTargetFps(getCameraModelsFpsUpdatePolicy(fpsValueUiUpdatePolicy));
      this.updateCameraReConnectControls();

      // Leaves handlers enabled on return whatever the flag was on entry.
      this._eventsEnabled = true;
    }
    private void updateCameraReConnectControls()
    {
      // When the feature is unavailable the controls keep their designer defaults (unchecked,
      // interval 1).
      if (this._bReConnectFeatureAvailable)
      {
        this.checkBoxCameraReConnect.Checked = this._bUseCameraReConnect;
        decimal value = this._reConnectIntervalSec;
        // The configured interval must lie within the control's 1–60 range, because
        // NumericUpDown.Value rejects values outside Minimum..Maximum.
        this.numericUpDownReConnectInterval.Value = value;
      }
    }
    private void updateIoLineControls()
    {
      // Detailed rows are built once by initializeDetailedIoLineControls and refreshed by
      // syncBaumerDetailedIoViewToIoLineSettings, not here.
      if (this._ioLinesViewMode == IoLinesView.Simplified)
      {
        this.updateSimplifiedIoLineControls();
      }
    }
    /// <summary>
    /// No camera specific sync in and out lines or delay controls, but set visibility instead of 'detailed' set.
    /// </summary>
    private void updateSimplifiedIoLineControls()
    {
      // Without a controllable output line both laser radio buttons stay disabled.
      if (_camControll != null && _camControll.isOutputLineControllable())
      {
        // The caller's flag state is saved and restored, so this can be called with handlers
        // either on or off.
        bool bOrigEventSettings = this._eventsEnabled;

        this._eventsEnabled = false;
        string outLineSrc = this._camControll.getOutputLineSource();
        // Enabled means a non-null, non-blank source other than "Off". For example "Off" checks
        // Disabled, while null checks Disabled and greys out both buttons.
        bool bEnabled = outLineSrc != null && outLineSrc.Equals("Off") == false && (!String.IsNullOrWhiteSpace(outLineSrc));
        if (bEnabled)
        {
          this.radioButtonLaserEnable.Checked = true;
        }
        else
        {
          this.radioButtonLaserDisabled.Checked = true;
        }
        // Re-enables the pair once a source can be read again after an earlier null read.
        if (this.radioButtonLaserEnable.Enabled == false && outLineSrc != null)
        {
          this.radioButtonLaserEnable.Enabled = true;
          this.radioButtonLaserDisabled.Enabled = true;
        }
        else if (outLineSrc == null)
        {
          this.radioButtonLaserEnable.Enabled = false;
          this.radioButtonLaserDisabled.Enabled = false;
        }
        this._eventsEnabled = bOrigEventSettings;
      }
      else
      {
        this.radioButtonLaserEnable.Enabled = false;
        this.radioButtonLaserDisabled.Enabled = false;
      }
    }
    private void initializeDetailedIoLineControls()
    {
      // Reset on each call; it becomes true only when a camera supporting per-line delays is
      // found.
      _bCameraSupportsOutIoLineDelays = false;
      if (_ioLinesViewMode == IoLinesView.Detailed)
      {
        // set the upper controls hidden, because the IO line table replaces them
        this.panelSyncMode.Visible = false;
        this.panelSyncPolarity.Visible = false;
        this.panelSyncOut.Visible = false;
        this.paneLaser.Visible = false;
        // The sync delay can only be edited while the camera is externally triggered.
        this.enableOrDisabledSyncDelay(this._camControll.isExternalTrigger());
        _eventsEnabled = false;
        BaumerCameraControl baumer = getBaumerCameraControl();
        // RowCount of 1 or less means only the header row exists, so the rows are added once only.
        if (baumer != null && this.tableIo.RowCount <= 1)
        {
          this._bCameraSupportsOutIoLineDelays = baumer.isIoLinesOutputDelaySupported();
          this.clearDetailedIoLineControlContainers();
          int rowIdx = 0;
          List<IoLineSettings> pLineSettingsBaumer = baumer.getIoLineSettings();
          // copyLineDelaysTo receives the stored line settings and the camera's line list before
          // the rows are built from the camera's list.
          IoLineSettings.copyLineDelaysTo(_cameraSettings._ioLineSettings, pLineSettingsBaumer);
          foreach (IoLineSettings ioLine in pLineSettingsBaumer)
          {
            this.addRowToIoControlTable(ioLine, baumer);
            // rowIdx follows the list order, so the color coding is applied to the row that was
            // just appended.
            int previousRow = rowIdx;
            ++rowIdx;
            this.updateOutputDelayColorCoding(previousRow);
          }
        }
        _eventsEnabled = true;
      }
      else
      {
        // Without the Detailed view the whole IO table panel is hidden.
        this.panelIo.Visible = false;
      }
    }
    /// <summary>
    /// Only the references are cleared; the controls remain children of tableIo.
    /// </summary>
    private void clearDetailedIoLineControlContainers()
    {
      this._ioModeDropDowns.Clear();
      this._ioSourceSignalDropDowns.Clear();
      this._ioOutLineDelays.Clear();
      this._ioLineInvertBoxes.Clear();
    }
    /// <summary>
    /// Enables or disables the sync delay control, depending on whether the camera is externally triggered.
    /// </summary>
    private void enableOrDisabledSyncDelay(bool bCtrlEnabled)
    {
      this.numericUpDownSyncDelay.Enabled = bCtrlEnabled;
    }
    /// <summary>
    /// A null camera always gets the full UI update, because no clipping can be done; otherwise the
    /// requested policy is returned unchanged.
    /// </summary>
    private CameraSettingsForm.FpsValueUpdatePolicy getCameraModelsFpsUpdatePolicy(CameraSettingsForm.FpsValueUpdatePolicy fpsUiValueUpdatePolicy)
    {
      if (this._camControll == null)
      {
        return CameraSettingsForm.FpsValueUpdatePolicy.kDoUpdateUiValue;
      }
      return fpsUiValueUpdatePolicy;
    }
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraSettingsForm));
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabPageNormal = new System.Windows.Forms.TabPage();
      this.tableLayoutSync = new System.Windows.Forms.TableLayoutPanel();
      this.panelReConnect = new System.Windows.Forms.Panel();
      this.checkBoxCameraReConnect = new System.Windows.Forms.CheckBox();
      this.labelReConnectSeconds = new System.Windows.Forms.Label();
      this.labelReConnectRetry = new System.Windows.Forms.Label();
      this.numericUpDownReConnectInterval = new System.Windows.Forms.NumericUpDown();
      this.panelSyncOut = new System.Windows.Forms.Panel();
      this.comboBoxSyncOut = new System.Windows.Forms.ComboBox();
      this.labelSyncOut = new System.Windows.Forms.Label();
      this.panelIo = new System.Windows.Forms.Panel();
      this.groupBoxIo = new System.Windows.Forms.GroupBox();
      this.tableIo = new System.Windows.Forms.TableLayoutPanel();
      this.label8 = new System.Windows.Forms.Label();
      this.labelSignal = new System.Windows.Forms.Label();
      this.labelInOut = new System.Windows.Forms.Label();
      this.labelLine = new System.Windows.Forms.Label();
      this.labelOutDelay = new System.Windows.Forms.Label();
      this.panelShutter = new System.Windows.Forms.Panel();
      this.labelShutterTime = new System.Windows.Forms.Label();
      this.labelUs = new System.Windows.Forms.Label();
      this.numericUpDownShutterUs = new System.Windows.Forms.NumericUpDown();
      this.buttonShutterPlus = new System.Windows.Forms.Button();
      this.labelFpsUnit = new System.Windows.Forms.Label();
      this.buttonShutterMinus = new System.Windows.Forms.Button();
      this.labelCameraFps = new System.Windows.Forms.Label();
      this.numericUpDownCaptureFps = new System.Windows.Forms.NumericUpDown();
      this.paneLaser = new System.Windows.Forms.Panel();
      this.labelOutputTriggerSource = new System.Windows.Forms.Label();
      this.radioButtonLaserDisabled = new System.Windows.Forms.RadioButton();
      this.radioButtonLaserEnable = new System.Windows.Forms.RadioButton();
      this.panelSyncMode = new System.Windows.Forms.Panel();
      this.radioButtonInternal = new System.Windows.Forms.RadioButton();
      this.radioButtonExternal = new System.Windows.Forms.RadioButton();
      this.labelTriggerMode = new System.Windows.Forms.Label();
      this.panelSyncPolarity = new System.Windows.Forms.Panel();
      this.label6 = new System.Windows.Forms.Label();
      this.radioButtonRising = new System.Windows.Forms.RadioButton();
      this.radioButtonFaling = new System.Windows.Forms.RadioButton();
      this.panelSyncDelay = new System.Windows.Forms.Panel();
      this.label7 = new System.Windows.Forms.Label();
      this.labelSyncDelay = new System.Windows.Forms.Label();
      this.numericUpDownSyncDelay = new System.Windows.Forms.NumericUpDown();
      this.tabPageAdvanced = new System.Windows.Forms.TabPage();
      this.comboBoxBinning = new System.Windows.Forms.ComboBox();
      this.labelBinning = new System.Windows.Forms.Label();
      this.checkBoxFlip = new System.Windows.Forms.CheckBox();
      this.checkBoxMirror = new System.Windows.Forms.CheckBox();
      this.groupBoxRoi = new System.Windows.Forms.GroupBox();
      this.buttonSetMaxROI = new System.Windows.Forms.Button();
      this.buttonSetRoi = new System.Windows.Forms.Button();
      this.numericUpDownRoiY1 = new System.Windows.Forms.NumericUpDown();
      this.numericUpDownRoiX1 = new System.Windows.Forms.NumericUpDown();
      this.numericUpDownRoiY0 = new System.Windows.Forms.NumericUpDown();
      this.numericUpDownRoiX0 = new System.Windows.Forms.NumericUpDown();
      this.label5 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.labelX0 = new System.Windows.Forms.Label();
      this.comboBoxMode = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.comboBoxFormat = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOk = new System.Windows.Forms.Button();
      this.buttonLoad = new System.Windows.Forms.Button();
      this.buttonDefaults = new System.Windows.Forms.Button();
      this.buttonSave = new System.Windows.Forms.Button();
      this.toolTipSiliconApplet = new System.Windows.Forms.ToolTip(this.components);
      this.tabControl.SuspendLayout();
      this.tabPageNormal.SuspendLayout();
      this.tableLayoutSync.SuspendLayout();
      this.panelReConnect.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownReConnectInterval)).BeginInit();
      this.panelSyncOut.SuspendLayout();
      this.panelIo.SuspendLayout();
      this.groupBoxIo.SuspendLayout();
      this.tableIo.SuspendLayout();
      this.panelShutter.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownShutterUs)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCaptureFps)).BeginInit();
      this.paneLaser.SuspendLayout();
      this.panelSyncMode.SuspendLayout();
      this.panelSyncPolarity.SuspendLayout();
      this.panelSyncDelay.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSyncDelay)).BeginInit();
      this.tabPageAdvanced.SuspendLayout();
      this.groupBoxRoi.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRoiY1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRoiX1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRoiY0)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRoiX0)).BeginInit();
      this.SuspendLayout();
      // 
      // tabControl
      // 
      resources.ApplyResources(this.tabControl, "tabControl");
      this.tabControl.Controls.Add(this.tabPageNormal);
      this.tabControl.Controls.Add(this.tabPageAdvanced);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.toolTipSiliconApplet.SetToolTip(this.tabControl, resources.GetString("tabControl.ToolTip"));
      this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.onPageSelected);
      // 
      // tabPageNormal
      // 
      resources.ApplyResources(this.tabPageNormal, "tabPageNormal");
      this.tabPageNormal.Controls.Add(this.tableLayoutSync);
      this.tabPageNormal.Name = "tabPageNormal";
      this.toolTipSiliconApplet.SetToolTip(this.tabPageNormal, resources.GetString("tabPageNormal.ToolTip"));
      // 
      // tableLayoutSync
      // 
      resources.ApplyResources(this.tableLayoutSync, "tableLayoutSync");
      this.tableLayoutSync.Controls.Add(this.panelReConnect, 0, 7);
      this.tableLayoutSync.Controls.Add(this.panelSyncOut, 0, 4);
      this.tableLayoutSync.Controls.Add(this.panelIo, 0, 6);
      this.tableLayoutSync.Controls.Add(this.panelShutter, 0, 0);
      this.tableLayoutSync.Controls.Add(this.paneLaser, 0, 5);
      this.tableLayoutSync.Controls.Add(this.panelSyncMode, 0, 1);
      this.tableLayoutSync.Controls.Add(this.panelSyncPolarity, 0, 2);
      this.tableLayoutSync.Controls.Add(this.panelSyncDelay, 0, 3);
      this.tableLayoutSync.Name = "tableLayoutSync";
      this.toolTipSiliconApplet.SetToolTip(this.tableLayoutSync, resources.GetString("tableLayoutSync.ToolTip"));
      // 
      // panelReConnect
      // 
      resources.ApplyResources(this.panelReConnect, "panelReConnect");
      this.panelReConnect.BackColor = System.Drawing.SystemColors.Control;
      this.panelReConnect.Controls.Add(this.checkBoxCameraReConnect);
      this.panelReConnect.Controls.Add(this.labelReConnectSeconds);
      this.panelReConnect.Controls.Add(this.labelReConnectRetry);
      this.panelReConnect.Controls.Add(this.numericUpDownReConnectInterval);
      this.panelReConnect.Name = "panelReConnect";
      this.toolTipSiliconApplet.SetToolTip(this.panelReConnect, resources.GetString("panelReConnect.ToolTip"));
      // 
      // checkBoxCameraReConnect
      // 
      resources.ApplyResources(this.checkBoxCameraReConnect, "checkBoxCameraReConnect");
      this.checkBoxCameraReConnect.Name = "checkBoxCameraReConnect";
      this.toolTipSiliconApplet.SetToolTip(this.checkBoxCameraReConnect, resources.GetString("checkBoxCameraReConnect.ToolTip"));
      this.checkBoxCameraReConnect.UseVisualStyleBackColor = true;
      this.checkBoxCameraReConnect.CheckedChanged += new System.EventHandler(this.checkBoxCameraReConnect_CheckedChanged);
      // 
      // labelReConnectSeconds
      // 
      resources.ApplyResources(this.labelReConnectSeconds, "labelReConnectSeconds");
      this.labelReConnectSeconds.Name = "labelReConnectSeconds";
      this.toolTipSiliconApplet.SetToolTip(this.labelReConnectSeconds, resources.GetString("labelReConnectSeconds.ToolTip"));
      // 
      // labelReConnectRetry
      // 
      resources.ApplyResources(this.labelReConnectRetry, "labelReConnectRetry");
      this.labelReConnectRetry.Name = "labelReConnectRetry";
      this.toolTipSiliconApplet.SetToolTip(this.labelReConnectRetry, resources.GetString("labelReConnectRetry.ToolTip"));
      // 
      // numericUpDownReConnectInterval
      // 
      resources.ApplyResources(this.numericUpDownReConnectInterval, "numericUpDownReConnectInterval");
      this.numericUpDownReConnectInterval.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
      this.numericUpDownReConnectInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numericUpDownReConnectInterval.Name = "numericUpDownReConnectInterval";
      this.toolTipSiliconApplet.SetToolTip(this.numericUpDownReConnectInterval, resources.GetString("numericUpDownReConnectInterval.ToolTip"));
      this.numericUpDownReConnectInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numericUpDownReConnectInterval.ValueChanged += new System.EventHandler(this.numericUpDownReConnectInterval_ValueChanged);
      // 
      // panelSyncOut
      // 
      resources.ApplyResources(this.panelSyncOut, "panelSyncOut");
      this.panelSyncOut.BackColor = System.Drawing.SystemColors.Control;
      this.panelSyncOut.Controls.Add(this.comboBoxSyncOut);
      this.panelSyncOut.Controls.Add(this.labelSyncOut);
      this.panelSyncOut.Name = "panelSyncOut";
      this.toolTipSiliconApplet.SetToolTip(this.panelSyncOut, resources.GetString("panelSyncOut.ToolTip"));
      // 
      // comboBoxSyncOut
      // 
      resources.ApplyResources(this.comboBoxSyncOut, "comboBoxSyncOut");
      this.comboBoxSyncOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxSyncOut.FormattingEnabled = true;
      this.comboBoxSyncOut.Name = "comboBoxSyncOut";
      this.toolTipSiliconApplet.SetToolTip(this.comboBoxSyncOut, resources.GetString("comboBoxSyncOut.ToolTip"));
      this.comboBoxSyncOut.SelectedIndexChanged += new System.EventHandler(this.comboBoxSyncOut_SelectedIndexChanged);
      // 
      // labelSyncOut
      // 
      resources.ApplyResources(this.labelSyncOut, "labelSyncOut");
      this.labelSyncOut.Name = "labelSyncOut";
      this.toolTipSiliconApplet.SetToolTip(this.labelSyncOut, resources.GetString("labelSyncOut.ToolTip"));
      // 
      // panelIo
      // 
      resources.ApplyResources(this.panelIo, "panelIo");
      this.panelIo.Controls.Add(this.groupBoxIo);
      this.panelIo.Name = "panelIo";
      this.toolTipSiliconApplet.SetToolTip(this.panelIo, resources.GetString("panelIo.ToolTip"));
      // 
      // groupBoxIo
      // 
      resources.ApplyResources(this.groupBoxIo, "groupBoxIo");
      this.groupBoxIo.Controls.Add(this.tableIo);
      this.groupBoxIo.Name = "groupBoxIo";
      this.groupBoxIo.TabStop = false;
      this.toolTipSiliconApplet.SetToolTip(this.groupBoxIo, resources.GetString("groupBoxIo.ToolTip"));
      // 
      // tableIo
      // 
      resources.ApplyResources(this.tableIo, "tableIo");
      this.tableIo.Controls.Add(this.label8, 4, 0);
      this.tableIo.Controls.Add(this.labelSignal, 2, 0);
      this.tableIo.Controls.Add(this.labelInOut, 1, 0);
      this.tableIo.Controls.Add(this.labelLine, 0, 0);
      this.tableIo.Controls.Add(this.labelOutDelay, 3, 0);
      this.tableIo.Name = "tableIo";
      this.toolTipSiliconApplet.SetToolTip(this.tableIo, resources.GetString("tableIo.ToolTip"));
      // 
      // label8
      // 
      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";
      this.toolTipSiliconApplet.SetToolTip(this.label8, resources.GetString("label8.ToolTip"));
      // 
      // labelSignal
      // 
      resources.ApplyResources(this.labelSignal, "labelSignal");
      this.labelSignal.Name = "labelSignal";
      this.toolTipSiliconApplet.SetToolTip(this.labelSignal, resources.GetString("labelSignal.ToolTip"));
      this.labelSignal.Click += new System.EventHandler(this.labelSignal_Click);
      // 
      // labelInOut
      // 
      resources.ApplyResources(this.labelInOut, "labelInOut");
      this.labelInOut.Name = "labelInOut";
      this.toolTipSiliconApplet.SetToolTip(this.labelInOut, resources.GetString("labelInOut.ToolTip"));
      // 
      // labelLine
      // 
      resources.ApplyResources(this.labelLine, "labelLine");
      this.labelLine.Name = "labelLine";
      this.toolTipSiliconApplet.SetToolTip(this.labelLine, resources.GetString("labelLine.ToolTip"));
      // 
      // labelOutDelay
      // 
      resources.ApplyResources(this.labelOutDelay, "labelOutDelay");
      this.labelOutDelay.Name = "labelOutDelay";
      this.toolTipSiliconApplet.SetToolTip(this.labelOutDelay, resources.GetString("labelOutDelay.ToolTip"));
      // 
      // panelShutter
      // 
      resources.ApplyResources(this.panelShutter, "panelShutter");
      this.panelShutter.BackColor = System.Drawing.SystemColors.Control;
      this.panelShutter.Controls.Add(this.labelShutterTime);
      this.panelShutter.Controls.Add(this.labelUs);
      this.panelShutter.Controls.Add(this.numericUpDownShutterUs);
      this.panelShutter.Controls.Add(this.buttonShutterPlus);
      this.panelShutter.Controls.Add(this.labelFpsUnit);
      this.panelShutter.Controls.Add(this.buttonShutterMinus);
      this.panelShutter.Controls.Add(this.labelCameraFps);
      this.panelShutter.Controls.Add(this.numericUpDownCaptureFps);
      this.panelShutter.Name = "panelShutter";
      this.toolTipSiliconApplet.SetToolTip(this.panelShutter, resources.GetString("panelShutter.ToolTip"));
      // 
      // labelShutterTime
      // 
      resources.ApplyResources(this.labelShutterTime, "labelShutterTime");
      this.labelShutterTime.Name = "labelShutterTime";
      this.toolTipSiliconApplet.SetToolTip(this.labelShutterTime, resources.GetString("labelShutterTime.ToolTip"));
      // 
      // labelUs
      // 
      resources.ApplyResources(this.labelUs, "labelUs");
      this.labelUs.Name = "labelUs";
      this.toolTipSiliconApplet.SetToolTip(this.labelUs, resources.GetString("labelUs.ToolTip"));
      // 
      // numericUpDownShutterUs
      // 
      resources.ApplyResources(this.numericUpDownShutterUs, "numericUpDownShutterUs");
      this.numericUpDownShutterUs.Maximum = new decimal(new int[] {
            65000000,
            0,
            0,
            0});
      this.numericUpDownShutterUs.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numericUpDownShutterUs.Name = "numericUpDownShutterUs";
      this.toolTipSiliconApplet.SetToolTip(this.numericUpDownShutterUs, resources.GetString("numericUpDownShutterUs.ToolTip"));
      this.numericUpDownShutterUs.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numericUpDownShutterUs.ValueChanged += new System.EventHandler(this.numericUpDownShutterUs_ValueChanged);
      this.numericUpDownShutterUs.Leave += new System.EventHandler(this.numericUpDownShutterUs_ValueChanged);
      // 
      // buttonShutterPlus
      // 
      resources.ApplyResources(this.buttonShutterPlus, "buttonShutterPlus");
      this.buttonShutterPlus.Name = "buttonShutterPlus";
      this.toolTipSiliconApplet.SetToolTip(this.buttonShutterPlus, resources.GetString("buttonShutterPlus.ToolTip"));
      this.buttonShutterPlus.Click += new System.EventHandler(this.buttonShutterPlusMinus_Click);
      // 
      // labelFpsUnit
      // 
      resources.ApplyResources(this.labelFpsUnit, "labelFpsUnit");
      this.labelFpsUnit.Name = "labelFpsUnit";
      this.toolTipSiliconApplet.SetToolTip(this.labelFpsUnit, resources.GetString("labelFpsUnit.ToolTip"));
      // 
      // buttonShutterMinus
      // 
      resources.ApplyResources(this.buttonShutterMinus, "buttonShutterMinus");
      this.buttonShutterMinus.Name = "buttonShutterMinus";
      this.toolTipSiliconApplet.SetToolTip(this.buttonShutterMinus, resources.GetString("buttonShutterMinus.ToolTip"));
      this.buttonShutterMinus.Click += new System.EventHandler(this.buttonShutterPlusMinus_Click);
      // 
      // labelCameraFps
      // 
      resources.ApplyResources(this.labelCameraFps, "labelCameraFps");
      this.labelCameraFps.Name = "labelCameraFps";
      this.toolTipSiliconApplet.SetToolTip(this.labelCameraFps, resources.GetString("labelCameraFps.ToolTip"));
      // 
      // numericUpDownCaptureFps
      // 
      resources.ApplyResources(this.numericUpDownCaptureFps, "numericUpDownCaptureFps");
      this.numericUpDownCaptureFps.DecimalPlaces = 1;
      this.numericUpDownCaptureFps.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
      this.numericUpDownCaptureFps.Name = "numericUpDownCaptureFps";
      this.toolTipSiliconApplet.SetToolTip(this.numericUpDownCaptureFps, resources.GetString("numericUpDownCaptureFps.ToolTip"));
      this.numericUpDownCaptureFps.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numericUpDownCaptureFps.ValueChanged += new System.EventHandler(this.numericUpDownFps_ValueChanged);
      // 
      // paneLaser
      // 
      resources.ApplyResources(this.paneLaser, "paneLaser");
      this.paneLaser.BackColor = System.Drawing.SystemColors.Control;
      this.paneLaser.Controls.Add(this.labelOutputTriggerSource);
      this.paneLaser.Controls.Add(this.radioButtonLaserDisabled);
      this.paneLaser.Controls.Add(this.radioButtonLaserEnable);
      this.paneLaser.Name = "paneLaser";
      this.toolTipSiliconApplet.SetToolTip(this.paneLaser, resources.GetString("paneLaser.ToolTip"));
      // 
      // labelOutputTriggerSource
      // 
      resources.ApplyResources(this.labelOutputTriggerSource, "labelOutputTriggerSource");
      this.labelOutputTriggerSource.Name = "labelOutputTriggerSource";
      this.toolTipSiliconApplet.SetToolTip(this.labelOutputTriggerSource, resources.GetString("labelOutputTriggerSource.ToolTip"));
      // 
      // radioButtonLaserDisabled
      // 
      resources.ApplyResources(this.radioButtonLaserDisabled, "radioButtonLaserDisabled");
      this.radioButtonLaserDisabled.Name = "radioButtonLaserDisabled";
      this.radioButtonLaserDisabled.TabStop = true;
      this.toolTipSiliconApplet.SetToolTip(this.radioButtonLaserDisabled, resources.GetString("radioButtonLaserDisabled.ToolTip"));
      this.radioButtonLaserDisabled.UseVisualStyleBackColor = true;
      // 
      // radioButtonLaserEnable
      // 
      resources.ApplyResources(this.radioButtonLaserEnable, "radioButtonLaserEnable");
      this.radioButtonLaserEnable.Name = "radioButtonLaserEnable";
      this.radioButtonLaserEnable.TabStop = true;
      this.toolTipSiliconApplet.SetToolTip(this.radioButtonLaserEnable, resources.GetString("radioButtonLaserEnable.ToolTip"));
      this.radioButtonLaserEnable.UseVisualStyleBackColor = true;
      this.radioButtonLaserEnable.CheckedChanged += new System.EventHandler(this.radioButtonLaserEnable_CheckedChanged);
      // 
      // panelSyncMode
      // 
      resources.ApplyResources(this.panelSyncMode, "panelSyncMode");
      this.panelSyncMode.Controls.Add(this.radioButtonInternal);
      this.panelSyncMode.Controls.Add(this.radioButtonExternal);
      this.panelSyncMode.Controls.Add(this.labelTriggerMode);
      this.panelSyncMode.Name = "panelSyncMode";
      this.toolTipSiliconApplet.SetToolTip(this.panelSyncMode, resources.GetString("panelSyncMode.ToolTip"));
      // 
      // radioButtonInternal
      // 
      resources.ApplyResources(this.radioButtonInternal, "radioButtonInternal");
      this.radioButtonInternal.Name = "radioButtonInternal";
      this.toolTipSiliconApplet.SetToolTip(this.radioButtonInternal, resources.GetString("radioButtonInternal.ToolTip"));
      this.radioButtonInternal.CheckedChanged += new System.EventHandler(this.radioButtonInternal_CheckedChanged);
      // 
      // radioButtonExternal
      // 
      resources.ApplyResources(this.radioButtonExternal, "radioButtonExternal");
      this.radioButtonExternal.Name = "radioButtonExternal";
      this.toolTipSiliconApplet.SetToolTip(this.radioButtonExternal, resources.GetString("radioButtonExternal.ToolTip"));
      this.radioButtonExternal.CheckedChanged += new System.EventHandler(this.radioButtonExternal_CheckedChanged);
      // 
      // labelTriggerMode
      // 
      resources.ApplyResources(this.labelTriggerMode, "labelTriggerMode");
      this.labelTriggerMode.Name = "labelTriggerMode";
      this.toolTipSiliconApplet.SetToolTip(this.labelTriggerMode, resources.GetString("labelTriggerMode.ToolTip"));
      // 
      // panelSyncPolarity
      // 
      resources.ApplyResources(this.panelSyncPolarity, "panelSyncPolarity");
      this.panelSyncPolarity.BackColor = System.Drawing.SystemColors.Control;
      this.panelSyncPolarity.Controls.Add(this.label6);
      this.panelSyncPolarity.Controls.Add(this.radioButtonRising);
      this.panelSyncPolarity.Controls.Add(this.radioButtonFaling);
      this.panelSyncPolarity.Name = "panelSyncPolarity";
      this.toolTipSiliconApplet.SetToolTip(this.panelSyncPolarity, resources.GetString("panelSyncPolarity.ToolTip"));
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      this.toolTipSiliconApplet.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
      // 
      // radioButtonRising
      // 
      resources.ApplyResources(this.radioButtonRising, "radioButtonRising");
      this.radioButtonRising.Name = "radioButtonRising";
      this.toolTipSiliconApplet.SetToolTip(this.radioButtonRising, resources.GetString("radioButtonRising.ToolTip"));
      this.radioButtonRising.CheckedChanged += new System.EventHandler(this.radioButtonRising_CheckedChanged);
      // 
      // radioButtonFaling
      // 
      resources.ApplyResources(this.radioButtonFaling, "radioButtonFaling");
      this.radioButtonFaling.Name = "radioButtonFaling";
      this.toolTipSiliconApplet.SetToolTip(this.radioButtonFaling, resources.GetString("radioButtonFaling.ToolTip"));
      this.radioButtonFaling.CheckedChanged += new System.EventHandler(this.radioButtonFaling_CheckedChanged);
      // 
      // panelSyncDelay
      // 
      resources.ApplyResources(this.panelSyncDelay, "panelSyncDelay");
      this.panelSyncDelay.BackColor = System.Drawing.SystemColors.Control;
      this.panelSyncDelay.Controls.Add(this.label7);
      this.panelSyncDelay.Controls.Add(this.labelSyncDelay);
      this.panelSyncDelay.Controls.Add(this.numericUpDownSyncDelay);
      this.panelSyncDelay.Name = "panelSyncDelay";
      this.toolTipSiliconApplet.SetToolTip(this.panelSyncDelay, resources.GetString("panelSyncDelay.ToolTip"));
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      this.toolTipSiliconApplet.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
      // 
      // labelSyncDelay
      // 
      resources.ApplyResources(this.labelSyncDelay, "labelSyncDelay");
      this.labelSyncDelay.Name = "labelSyncDelay";
      this.toolTipSiliconApplet.SetToolTip(this.labelSyncDelay, resources.GetString("labelSyncDelay.ToolTip"));
      // 
      // numericUpDownSyncDelay
      // 
      resources.ApplyResources(this.numericUpDownSyncDelay, "numericUpDownSyncDelay");
      this.numericUpDownSyncDelay.Maximum = new decimal(new int[] {
            65000000,
            0,
            0,
            0});
      this.numericUpDownSyncDelay.Name = "numericUpDownSyncDelay";
      this.toolTipSiliconApplet.SetToolTip(this.numericUpDownSyncDelay, resources.GetString("numericUpDownSyncDelay.ToolTip"));
      this.numericUpDownSyncDelay.ValueChanged += new System.EventHandler(this.numericUpDownSyncDelay_ValueChanged);
      // 
      // tabPageAdvanced
      // 
      resources.ApplyResources(this.tabPageAdvanced, "tabPageAdvanced");
      this.tabPageAdvanced.Controls.Add(this.comboBoxBinning);
      this.tabPageAdvanced.Controls.Add(this.labelBinning);
      this.tabPageAdvanced.Controls.Add(this.checkBoxFlip);
      this.tabPageAdvanced.Controls.Add(this.checkBoxMirror);
      this.tabPageAdvanced.Controls.Add(this.groupBoxRoi);
      this.tabPageAdvanced.Controls.Add(this.comboBoxMode);
      this.tabPageAdvanced.Controls.Add(this.label2);
      this.tabPageAdvanced.Controls.Add(this.comboBoxFormat);
      this.tabPageAdvanced.Controls.Add(this.label1);
      this.tabPageAdvanced.Name = "tabPageAdvanced";
      this.toolTipSiliconApplet.SetToolTip(this.tabPageAdvanced, resources.GetString("tabPageAdvanced.ToolTip"));
      // 
      // comboBoxBinning
      // 
      resources.ApplyResources(this.comboBoxBinning, "comboBoxBinning");
      this.comboBoxBinning.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxBinning.Name = "comboBoxBinning";
      this.toolTipSiliconApplet.SetToolTip(this.comboBoxBinning, resources.GetString("comboBoxBinning.ToolTip"));
      this.comboBoxBinning.SelectedIndexChanged += new System.EventHandler(this.comboBoxBinning_SelectedIndexChanged);
      // 
      // labelBinning
      // 
      resources.ApplyResources(this.labelBinning, "labelBinning");
      this.labelBinning.Name = "labelBinning";
      this.toolTipSiliconApplet.SetToolTip(this.labelBinning, resources.GetString("labelBinning.ToolTip"));
      // 
      // checkBoxFlip
      // 
      resources.ApplyResources(this.checkBoxFlip, "checkBoxFlip");
      this.checkBoxFlip.Name = "checkBoxFlip";
      this.toolTipSiliconApplet.SetToolTip(this.checkBoxFlip, resources.GetString("checkBoxFlip.ToolTip"));
      this.checkBoxFlip.CheckedChanged += new System.EventHandler(this.checkBoxFlip_CheckedChanged);
      // 
      // checkBoxMirror
      // 
      resources.ApplyResources(this.checkBoxMirror, "checkBoxMirror");
      this.checkBoxMirror.Name = "checkBoxMirror";
      this.toolTipSiliconApplet.SetToolTip(this.checkBoxMirror, resources.GetString("checkBoxMirror.ToolTip"));
      this.checkBoxMirror.CheckedChanged += new System.EventHandler(this.checkBoxMirror_CheckedChanged);
      // 
      // groupBoxRoi
      // 
      resources.ApplyResources(this.groupBoxRoi, "groupBoxRoi");
      this.groupBoxRoi.Controls.Add(this.buttonSetMaxROI);
      this.groupBoxRoi.Controls.Add(this.buttonSetRoi);
      this.groupBoxRoi.Controls.Add(this.numericUpDownRoiY1);
      this.groupBoxRoi.Controls.Add(this.numericUpDownRoiX1);
      this.groupBoxRoi.Controls.Add(this.numericUpDownRoiY0);
      this.groupBoxRoi.Controls.Add(this.numericUpDownRoiX0);
      this.groupBoxRoi.Controls.Add(this.label5);
      this.groupBoxRoi.Controls.Add(this.label4);
      this.groupBoxRoi.Controls.Add(this.label3);
      this.groupBoxRoi.Controls.Add(this.labelX0);
      this.groupBoxRoi.Name = "groupBoxRoi";
      this.groupBoxRoi.TabStop = false;
      this.toolTipSiliconApplet.SetToolTip(this.groupBoxRoi, resources.GetString("groupBoxRoi.ToolTip"));
      // 
      // buttonSetMaxROI
      // 
      resources.ApplyResources(this.buttonSetMaxROI, "buttonSetMaxROI");
      this.buttonSetMaxROI.Name = "buttonSetMaxROI";
      this.toolTipSiliconApplet.SetToolTip(this.buttonSetMaxROI, resources.GetString("buttonSetMaxROI.ToolTip"));
      this.buttonSetMaxROI.UseVisualStyleBackColor = true;
      this.buttonSetMaxROI.Click += new System.EventHandler(this.buttonSetMaxROI_Click);
      // 
      // buttonSetRoi
      // 
      resources.ApplyResources(this.buttonSetRoi, "buttonSetRoi");
      this.buttonSetRoi.Name = "buttonSetRoi";
      this.toolTipSiliconApplet.SetToolTip(this.buttonSetRoi, resources.GetString("buttonSetRoi.ToolTip"));
      this.buttonSetRoi.Click += new System.EventHandler(this.buttonSetRoi_Click);
      // 
      // numericUpDownRoiY1
      // 
      resources.ApplyResources(this.numericUpDownRoiY1, "numericUpDownRoiY1");
      this.numericUpDownRoiY1.Name = "numericUpDownRoiY1";
      this.toolTipSiliconApplet.SetToolTip(this.numericUpDownRoiY1, resources.GetString("numericUpDownRoiY1.ToolTip"));
      this.numericUpDownRoiY1.ValueChanged += new System.EventHandler(this.numericUpDownRoiY1_ValueChanged);
      // 
      // numericUpDownRoiX1
      // 
      resources.ApplyResources(this.numericUpDownRoiX1, "numericUpDownRoiX1");
      this.numericUpDownRoiX1.Name = "numericUpDownRoiX1";
      this.toolTipSiliconApplet.SetToolTip(this.numericUpDownRoiX1, resources.GetString("numericUpDownRoiX1.ToolTip"));
      this.numericUpDownRoiX1.ValueChanged += new System.EventHandler(this.numericUpDownRoiX1_ValueChanged);
      // 
      // numericUpDownRoiY0
      // 
      resources.ApplyResources(this.numericUpDownRoiY0, "numericUpDownRoiY0");
      this.numericUpDownRoiY0.Name = "numericUpDownRoiY0";
      this.toolTipSiliconApplet.SetToolTip(this.numericUpDownRoiY0, resources.GetString("numericUpDownRoiY0.ToolTip"));
      this.numericUpDownRoiY0.ValueChanged += new System.EventHandler(this.numericUpDownRoiY0_ValueChanged);
      // 
      // numericUpDownRoiX0
      // 
      resources.ApplyResources(this.numericUpDownRoiX0, "numericUpDownRoiX0");
      this.numericUpDownRoiX0.Name = "numericUpDownRoiX0";
      this.toolTipSiliconApplet.SetToolTip(this.numericUpDownRoiX0, resources.GetString("numericUpDownRoiX0.ToolTip"));
      this.numericUpDownRoiX0.ValueChanged += new System.EventHandler(this.numericUpDownRoiX0_ValueChanged);
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      this.toolTipSiliconApplet.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      this.toolTipSiliconApplet.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      this.toolTipSiliconApplet.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
      // 
      // labelX0
      // 
      resources.ApplyResources(this.labelX0, "labelX0");
      this.labelX0.Name = "labelX0";
      this.toolTipSiliconApplet.SetToolTip(this.labelX0, resources.GetString("labelX0.ToolTip"));
      // 
      // comboBoxMode
      // 
      resources.ApplyResources(this.comboBoxMode, "comboBoxMode");
      this.comboBoxMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxMode.Name = "comboBoxMode";
      this.toolTipSiliconApplet.SetToolTip(this.comboBoxMode, resources.GetString("comboBoxMode.ToolTip"));
      this.comboBoxMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxMode_SelectedIndexChanged);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      this.toolTipSiliconApplet.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
      // 
      // comboBoxFormat
      // 
      resources.ApplyResources(this.comboBoxFormat, "comboBoxFormat");
      this.comboBoxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxFormat.Name = "comboBoxFormat";
      this.toolTipSiliconApplet.SetToolTip(this.comboBoxFormat, resources.GetString("comboBoxFormat.ToolTip"));
      this.comboBoxFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxFormat_SelectedIndexChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      this.toolTipSiliconApplet.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.toolTipSiliconApplet.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // buttonOk
      // 
      resources.ApplyResources(this.buttonOk, "buttonOk");
      this.buttonOk.Name = "buttonOk";
      this.toolTipSiliconApplet.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip"));
      this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
      // 
      // buttonLoad
      // 
      resources.ApplyResources(this.buttonLoad, "buttonLoad");
      this.buttonLoad.Name = "buttonLoad";
      this.toolTipSiliconApplet.SetToolTip(this.buttonLoad, resources.GetString("buttonLoad.ToolTip"));
      this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
      // 
      // buttonDefaults
      // 
      resources.ApplyResources(this.buttonDefaults, "buttonDefaults");
      this.buttonDefaults.Name = "buttonDefaults";
      this.toolTipSiliconApplet.SetToolTip(this.buttonDefaults, resources.GetString("buttonDefaults.ToolTip"));
      this.buttonDefaults.Click += new System.EventHandler(this.buttonDefaults_Click);
      // 
      // buttonSave
      // 
      resources.ApplyResources(this.buttonSave, "buttonSave");
      this.buttonSave.Name = "buttonSave";
      this.toolTipSiliconApplet.SetToolTip(this.buttonSave, resources.GetString("buttonSave.ToolTip"));
      this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
      // 
      // toolTipSiliconApplet
      // 
      this.toolTipSiliconApplet.ToolTipTitle = "Acquisition applet for Silicon Software grabber cards. Line applets support line s" +
    "can cameras and area applets area scan cameras. For more information, refer to S" +
    "ilicon Software documentation.";
      // 
      // CameraSettingsForm
      // 
      this.AcceptButton = this.buttonOk;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.buttonSave);
      this.Controls.Add(this.buttonDefaults);
      this.Controls.Add(this.buttonLoad);
      this.Controls.Add(this.buttonOk);
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.buttonCancel);
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CameraSettingsForm";
      this.toolTipSiliconApplet.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CameraSettingsForm_FormClosing);
      this.Shown += new System.EventHandler(this.onFirstShownEvent);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CameraSettingsForm_KeyDown);
      this.tabControl.ResumeLayout(false);
      this.tabPageNormal.ResumeLayout(false);
      this.tabPageNormal.PerformLayout();
      this.tableLayoutSync.ResumeLayout(false);
      this.tableLayoutSync.PerformLayout();
      this.panelReConnect.ResumeLayout(false);
      this.panelReConnect.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownReConnectInterval)).EndInit();
      this.panelSyncOut.ResumeLayout(false);
      this.panelSyncOut.PerformLayout();
      this.panelIo.ResumeLayout(false);
      this.panelIo.PerformLayout();
      this.groupBoxIo.ResumeLayout(false);
      this.groupBoxIo.PerformLayout();
      this.tableIo.ResumeLayout(false);
      this.tableIo.PerformLayout();
      this.panelShutter.ResumeLayout(false);
      this.panelShutter.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownShutterUs)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCaptureFps)).EndInit();
      this.paneLaser.ResumeLayout(false);
      this.paneLaser.PerformLayout();
      this.panelSyncMode.ResumeLayout(false);
      this.panelSyncMode.PerformLayout();
      this.panelSyncPolarity.ResumeLayout(false);
      this.panelSyncPolarity.PerformLayout();
      this.panelSyncDelay.ResumeLayout(false);
      this.panelSyncDelay.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSyncDelay)).EndInit();
      this.tabPageAdvanced.ResumeLayout(false);
      this.groupBoxRoi.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRoiY1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRoiX1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRoiY0)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownRoiX0)).EndInit();
      this.ResumeLayout(false);
    }
    /// <summary>
    /// Key shortcuts work from any focused control because KeyPreview is set. Ctrl+Alt+A opens the
    /// configuration editor and Ctrl+Alt+D stores the current settings as defaults, both only after
    /// a password accepted by CheckAccess.
    /// </summary>
    private void CameraSettingsForm_KeyDown(object sender, KeyEventArgs e)
    {
      // Config editor with ctrl + alt + a
      if (e.Control && e.Alt && e.KeyCode == Keys.A)	// Mono's KeyValue holds the modifiers too
      {
        // we simply use a text box dedicated for password input
        // it is displayed with a pwd char instead of the written text.
        Form dialogWnd = CreatePwdDialog(this.Icon, null);
        dialogWnd.StartPosition = FormStartPosition.CenterParent;
        if (dialogWnd.ShowDialog(this) == DialogResult.OK)
        {
          // Controls[0] is the password box because CreatePwdDialog adds it before the buttons.
          string pwdGiven = ((TextBox)dialogWnd.Controls[0]).Text;
          if (Configuration.getMainConfiguration().CheckAccess(pwdGiven))
          {
            Form configEditorWnd = new ConfigEditorForm();
            configEditorWnd.StartPosition = FormStartPosition.CenterParent;
            configEditorWnd.ShowDialog();
          }
        }
      }
      // save default settings with ctrl + alt + d
      else if (e.Control && e.Alt && e.KeyCode == Keys.D)	// Mono's KeyValue holds the modifiers too
      {
        // we simply use a text box dedicated for password input
        // it is displayed with a pwd char instead of the written text.
        Form dialogWnd = CreatePwdDialog(this.Icon, null);
        dialogWnd.StartPosition = FormStartPosition.CenterParent;
        if (dialogWnd.ShowDialog(this) == DialogResult.OK)
        {
          string pwdGiven = ((TextBox)dialogWnd.Controls[0]).Text;
          AppConfig appConfig = Configuration.getMainConfiguration();
          if (appConfig.CheckAccess(pwdGiven))
          {
            // Saves the working settings with the flag false and no file name, unlike the two
            // calls in buttonSave_Click.
            appConfig.SaveCameraSettings(this._cameraSettings, false, null);
            this.showMessage("Default settings saved!", false);
          }
        }
      }
    }
    /// <summary>
    /// Returns the live working object, not a copy. After Cancel it is the snapshot taken at
    /// construction.
    /// </summary>
    public CameraSettings getCameraSettings()
    {
      return _cameraSettings;
    }
    /// <summary>
    /// Builds a small fixed-size password prompt: a masked text box with OK and Cancel stacked
    /// below its right end. It is not shown here; callers read the text from Controls[0] after
    /// ShowDialog.
    /// </summary>
    public static Form CreatePwdDialog(Icon icon, MessageBundle messages)
    {
      Form wnd = new Form();
      TextBox pwd = new TextBox();
      Button ok, cancel; int width, height; Size s; Point loc;

      // Step 1: Create a textbox and the buttons
      loc = new Point(10, 4);
      pwd.Location = loc;
      pwd.Name = "textBoxPasswd";
      s = new Size(248, 20);
      pwd.Size = s;
      pwd.TabIndex = 0;
      pwd.Text = "";
      pwd.PasswordChar = '*';
      wnd.Controls.Add(pwd);
      // ok button
      ok = new Button();
      // With the default 75-pixel button width, x = 248 + 10 − 75 = 183, so the button's right
      // edge (258) lines up with the text box's right edge (10 + 248).
      int saveAlignX = 10 - ok.Width;
      int buttonOkPosX = pwd.Width + saveAlignX;
      // OK sits 4 pixels below the text box, and Cancel sits 4 pixels below OK.
      int buttonOkPosY = pwd.Location.Y + pwd.Height + 4;
      loc = new Point(buttonOkPosX, buttonOkPosY);
      ok.Location = loc;
      ok.Name = "buttonOK";
      ok.TabIndex = 1;
      ok.Text = getLocalizedStringOrDefault("ButtonOk", messages, "OK");
      ok.DialogResult = DialogResult.OK;
      wnd.Controls.Add(ok);
      // cancel button
      cancel = new Button();
      int closeAlignX = 10 - cancel.Width;
      int buttonCancelPosX = pwd.Width + closeAlignX;
      int buttonCancelPosY = ok.Location.Y + ok.Height + 4;
      loc = new Point(buttonCancelPosX, buttonCancelPosY);
      cancel.Location = loc;
      cancel.Name = "buttonCancel";
      cancel.TabIndex = 2;
      cancel.Text = getLocalizedStringOrDefault("ButtonCancel", messages, "Cancel");
      cancel.DialogResult = DialogResult.Cancel;
      wnd.Controls.Add(cancel);
      // set dialog button
      wnd.AcceptButton = ok;
      wnd.CancelButton = cancel;

      // Step 2: The layout => windows size
      width = pwd.Width + 20;
      height = ok.Height + cancel.Height;
      // Client height is the text box plus both buttons plus 24 pixels for the gaps and the bottom
      // margin.
      int proposedHeight = pwd.Height + height + 24;

      // Step 3: Window properties
      wnd.StartPosition = FormStartPosition.CenterParent;
      s = new Size(width, proposedHeight);
      wnd.ClientSize = s;
      // Minimum and maximum are both set to the outer size that the client size produced, so the
      // window cannot be resized.
      s = wnd.Size;
      wnd.MinimumSize = s;
      s = wnd.Size;
      wnd.MaximumSize = s;
      wnd.ControlBox = true;
      wnd.Icon = icon;
      wnd.Name = "PasswdForm";
      wnd.Text = getLocalizedStringOrDefault("PasswordDialogTitle", messages, "Password Required");

      return wnd;
    }
    /// <summary>
    /// Returns the fallback text when no bundle is given, as in the KeyDown calls; with a bundle,
    /// its lookup result is returned as it is.
    /// </summary>
    private static string getLocalizedStringOrDefault(string messageKey, MessageBundle messages, string defaultValue)
    {
      if (messages != null && messageKey != null)
      {
        return messages.getLocalizedString(messageKey);
      }
      return defaultValue;
    }
    /// <summary>
    /// Fills the format list from two parallel arrays from the camera, where entry i of the strings
    /// matches entry i of the ints. It selects the camera's current format, or the first entry when
    /// the current one is not listed.
    /// </summary>
    private void updateFormat()
    {
      string[] formatList = this._camControll.getFormatListString();
      this.comboBoxFormat.Items.Clear();
      if (formatList != null)
      {
        if (!this.comboBoxFormat.Enabled)
        {
          this.comboBoxFormat.Enabled = true;
        }
        this.comboBoxFormat.Items.AddRange(formatList);
        int[] formatListInts = this._camControll.getFormatListInt();
        int currentFormat = this._camControll.getFormat();
        int i;
        int n;
        // Linear search for the camera's format code; a match selects that index and returns.
        for (i = 0, n = formatListInts.Length; i < n; ++i)
        {
          if (formatListInts[i] == currentFormat)
          {
            this.comboBoxFormat.SelectedIndex = i;
            this._cameraSettings._format = currentFormat;
            return;
          }
        }
        Log.log("CameraSettingsForm::updateFormat() Non of camera formats was supportet");
        // Fallback: the first list entry is shown and stored in the settings, but the camera
        // itself is not changed here.
        this.comboBoxFormat.SelectedIndex = 0;
        this._cameraSettings._format = formatListInts[0];
      }
      else
      {
        // A null string list means the camera offers no format choice, so the combo is left empty
        // and disabled.
        this.comboBoxFormat.Enabled = false;
      }
    }
    /// <summary>
    /// Downcast of the camera control. It is null for other control types, which callers take to
    /// mean no per-line IO support.
    /// </summary>
    private BaumerCameraControl getBaumerCameraControl()
    {
      return this._camControll as BaumerCameraControl;
    }
    /// <summary>
    /// Refreshes the binning choices only when the camera offers at least one mode. A null camera
    /// leaves the combo untouched.
    /// </summary>
    private void updateBinning()
    {
      if (this._camControll != null)
      {
        string[] pixelBinningModes = this._camControll.getPixelBinningModes();
        if (this._camControll != null && pixelBinningModes != null && pixelBinningModes.Length > 0)
        {
          this.comboBoxBinning.Items.Clear();
          this.comboBoxBinning.Items.AddRange(pixelBinningModes);
          string currentBinningMode = this._camControll.getPixelBinningMode();
          if (currentBinningMode != null)
          {
            this.comboBoxBinning.SelectedItem = currentBinningMode;
          }
          this.comboBoxBinning.Enabled = true;
        }
        else
        {
          this.comboBoxBinning.Enabled = false;
        }
      }
    }
    /// <summary>
    /// Fills the mode list and selects the camera's current mode. If that is not listed it falls
    /// back to _modeBeforeROI when that is above 0, and then to the first entry, which is also
    /// stored as the new _modeBeforeROI.
    /// </summary>
    private void updateMode()
    {
      string[] cameraModeListStrings = this._camControll.getModeListString();
      this.comboBoxMode.Items.Clear();
      if (cameraModeListStrings != null)
      {
        if (!this.comboBoxMode.Enabled)
        {
          this.comboBoxMode.Enabled = true;
        }
        this.comboBoxMode.Items.AddRange(cameraModeListStrings);
        int[] cameraModeListInts = this._camControll.getModeListInt();
        int currentCameraMode = this._camControll.getMode();

        if (!selectGivenCameraMode(currentCameraMode, cameraModeListInts))
        {
          // If the current mode is not supported by the control, then check if there is a previous mode value to restore it.
          int prevCameraMode = this._cameraSettings._modeBeforeROI;
          // With no stored previous mode (0 or less) nothing is selected and the settings keep
          // their mode.
          if (prevCameraMode > 0)
          {
            if (!selectGivenCameraMode(prevCameraMode, cameraModeListInts))
            {
              this.comboBoxMode.SelectedIndex = 0;
              this._cameraSettings._mode = cameraModeListInts[0];
              this._cameraSettings._modeBeforeROI = this._cameraSettings._mode;
            }
          }
        }
      }
      else
      {
        this.comboBoxMode.Enabled = false;
      }
    }
    /// <summary>
    /// Linear search of the mode codes. On a hit it selects the matching combo index and stores the
    /// mode; on a miss it changes nothing and returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool selectGivenCameraMode(int currentCameraMode, int[] modes)
    {
      int i = 0;
      int n = modes.Length;
      for (; i < n; ++i)
      {
        if (modes[i] == currentCameraMode)
        {
          this.comboBoxMode.SelectedIndex = i;
          this._cameraSettings._mode = currentCameraMode;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Sets each ROI corner control's range and step from the camera's maximum area, then shows the
    /// current area as corner coordinates and stores them in the settings. An unreadable area or
    /// any exception disables the ROI group.
    /// </summary>
    private void updateRoi()
    {
      if (this._camControll.isRoiSupported())
      {
        RoiProperty currentRoiProperty;
        try
        {
          this.groupBoxRoi.Enabled = true;
          RoiProperty prop;
          if ((prop = this._camControll.getRoiMaxArea()) == null)
          {
            this.groupBoxRoi.Enabled = false;
            return;
          }
          else
          {
            // Ranges come before values because NumericUpDown rejects a Value outside
            // Minimum..Maximum. For a maximum area at hpos 0 with hsize 1920, both X controls take
            // 0..1920.
            this.numericUpDownRoiX0.Minimum = (decimal)prop.hpos;
            this.numericUpDownRoiX0.Maximum = (decimal)(prop.hsize + prop.hpos);
            this.numericUpDownRoiX1.Minimum = (decimal)prop.hpos;
            this.numericUpDownRoiX1.Maximum = (decimal)(prop.hsize + prop.hpos);
            this.numericUpDownRoiY0.Minimum = (decimal)prop.vpos;
            this.numericUpDownRoiY0.Maximum = (decimal)(prop.vsize + prop.vpos);
            this.numericUpDownRoiY1.Minimum = (decimal)prop.vpos;
            this.numericUpDownRoiY1.Maximum = (decimal)(prop.vsize + prop.vpos);
            // Arrow steps follow the camera's ROI grid only when it reports valid units.
            if (prop.bUnitsValid)
            {
              int unitX = prop.unit_x;
              int nUnitY = prop.unit_y;
              this.numericUpDownRoiX0.Increment = (decimal)unitX;
              this.numericUpDownRoiX1.Increment = (decimal)unitX;
              this.numericUpDownRoiY0.Increment = (decimal)nUnitY;
              this.numericUpDownRoiY1.Increment = (decimal)nUnitY;
            }
            if ((currentRoiProperty = this._camControll.getCurrentArea()) == null)
            {
              this.groupBoxRoi.Enabled = false;
              return;
            }
            else
            {
              this.numericUpDownRoiX0.Value = (decimal)currentRoiProperty.hpos;
              this.numericUpDownRoiY0.Value = (decimal)currentRoiProperty.vpos;
              int roiX1 = currentRoiProperty.hsize + currentRoiProperty.hpos;
              // The end corner is clamped to the range. For example a current area at hpos 16 with
              // hsize 1920 gives 1936, which is shown and stored as 1920.
              this.numericUpDownRoiX1.Value = ((decimal)roiX1 > this.numericUpDownRoiX1.Maximum) ? ((decimal)Decimal.ToInt32(this.numericUpDownRoiX1.Maximum)) : ((decimal)roiX1);
              int roiY1 = currentRoiProperty.vsize + currentRoiProperty.vpos;
              this.numericUpDownRoiY1.Value = ((decimal)roiY1 > this.numericUpDownRoiY1.Maximum) ? ((decimal)Decimal.ToInt32(this.numericUpDownRoiY1.Maximum)) : ((decimal)roiY1);
              this._cameraSettings._roiX0 = Decimal.ToInt32(this.numericUpDownRoiX0.Value);
              this._cameraSettings._roiY0 = Decimal.ToInt32(this.numericUpDownRoiY0.Value);
              this._cameraSettings._roiX1 = Decimal.ToInt32(this.numericUpDownRoiX1.Value);
              this._cameraSettings._roiY1 = Decimal.ToInt32(this.numericUpDownRoiY1.Value);
            }
          }
        }
        catch (Exception ex)
        {
          Log.log("CameraSettingsForm::updateRoi: Error setting roi", ex);
          this.groupBoxRoi.Enabled = false;
        }
      }
      else
      {
        this.groupBoxRoi.Enabled = false;
      }
      // The Value assignments above fire the ROI change handlers, so the flag is cleared here. The
      // early returns above leave it as it was.
      this._roiChanged = false;
    }
    /// <summary>
    /// Sends the chosen format to the camera, using the combo index into the parallel int list. It
    /// then reads the format back and refreshes everything, clipping the camera's frame rate to the
    /// new limits.
    /// </summary>
    private void comboBoxFormat_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_eventsEnabled)
      {
        _eventsEnabled = false;
        try
        {
          int idx = this.comboBoxFormat.SelectedIndex;
          int[] formatListInts = _camControll.getFormatListInt();
          int selectedFormat = formatListInts[idx];
          if (!_camControll.setFormat(selectedFormat))
          {
            this.showMessage(localize("CameraSettingsErrorCouldNotSetFormat"), true);
          }
          else
          {
            this._cameraSettings._format = selectedFormat;
          }
          // Runs whether or not the camera accepted the format, so the combo always shows the
          // camera's actual format.
          this.updateFormat();
          this.updateAll(CameraSettingsForm.FpsValueUpdatePolicy.kClipCameraFpsButDontUpdateUi);
        }
        catch (Exception ex)
        {
          this.showMessage(ex.Message, true);
        }
        _eventsEnabled = true;
      }
    }
    /// <summary>
    /// Sends the chosen binning mode to the camera. The settings fill a local
    /// BinningExposureStartDelayControl through a pointer, and the call's result is passed along
    /// with the mode.
    /// </summary>
    private unsafe void comboBoxBinning_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_eventsEnabled)
      {
        _eventsEnabled = false;
        string binningMode = this.comboBoxBinning.SelectedItem.ToString();
        BinningExposureStartDelayControl delayControl;
        if (this._camControll.setPixelBinningMode(binningMode, this._cameraSettings.getExposureStartDelayControlValues(&delayControl)))
        {
          this._cameraSettings._binning = binningMode;
        }
        else
        {
          this.showMessage(localize("CameraSettingsErrorCouldNotSetBinning"), true);
        }
        // the binning changes the image size, the mode and ROI
        this.updateAll(CameraSettingsForm.FpsValueUpdatePolicy.kClipCameraFpsButDontUpdateUi);
        _eventsEnabled = true;
      }
    }
    /// <summary>
    /// Sends the chosen mode to the camera. Index -1 (no selection) skips the camera call but still
    /// refreshes.
    /// </summary>
    private void comboBoxMode_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_eventsEnabled)
      {
        _eventsEnabled = false;
        try
        {
          int modeIdx = this.comboBoxMode.SelectedIndex;
          if (modeIdx >= 0)
          {
            int mode = this._camControll.getModeListInt()[modeIdx];
            if (!this._camControll.setMode(mode))
            {
              this.showMessage(this.localize("CameraSettingsErrorCouldNotSetMode"), true);
            }
            else
            {
              this._cameraSettings._mode = mode;
              // Also recorded as the pre-ROI mode, so the Max ROI button later returns to this
              // mode.
              this._cameraSettings._modeBeforeROI = mode;
            }
          }
          this.updateMode();
          this.updateAll(CameraSettingsForm.FpsValueUpdatePolicy.kClipCameraFpsButDontUpdateUi);
        }
        catch (Exception ex)
        {
          this.showMessage(ex.Message, true);
        }
        this._eventsEnabled = true;
      }
    }
    /// <summary>
    /// Modal message box: error messages get the localized error caption and the exclamation icon,
    /// others the info caption and the asterisk icon.
    /// </summary>
    private void showMessage(string msg, bool error)
    {
      if (error)
      {
        string caption = localize("CameraSettingsErrorTitle");
        MessageBox.Show(this, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }
      string caption2 = localize("CameraSettingsInfoTitle");
      MessageBox.Show(this, msg, caption2, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }
    private void numericUpDownRoiX0_ValueChanged(object sender, EventArgs e)
    {
      // These four handlers are not gated by _eventsEnabled, so programmatic changes also set the
      // flag; updateRoi clears it afterwards. FormClosing asks before discarding edits flagged
      // here.
      _roiChanged = true;
    }
    private void numericUpDownRoiY0_ValueChanged(object sender, EventArgs e)
    {
      _roiChanged = true;
    }
    private void numericUpDownRoiX1_ValueChanged(object sender, EventArgs e)
    {
      _roiChanged = true;
    }
    private void numericUpDownRoiY1_ValueChanged(object sender, EventArgs e)
    {
      _roiChanged = true;
    }
    /// <summary>
    /// Advisory used by OK, built with the target frame rate and the option that always shows the
    /// high-fps-needs-binning notice.
    /// </summary>
    private BinningAdvisoryControl getCameraSettingsBinningAdvisoryControl(double fps)
    {
      return new BinningAdvisoryControl(
         new UIMessageContext(this._messages, this)).
         withFps(fps).
         withOption(BinningAdvisoryControl.AdvisoryOptions.kAlwaysShowHighFpsRequiresBinning);
    }
    /// <summary>
    /// Tells whether the maximal ROI was last set by the user with the 'Max' button.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool wasMaxRoiButtonSetByUser()
    {
      return this._bMaxRoiWasSet;
    }
    /// <summary>
    /// Formats two corners, for example (0, 0, 1920, 1080) gives "(0,0)-(1920,1080)".
    /// </summary>
    private string getRoiAreaString(int xs, int ys, int xe, int ye)
    {
      string seperator = ",";
      return "(" + xs + seperator + ys + ")-(" + xe + seperator + ye + ")";
    }
    /// <summary>
    /// Reports a rejected ROI with the requested corners, the camera's step units and its maximum
    /// area; if the maximum area cannot be read, a shorter error is shown instead.
    /// </summary>
    private void showRoiError(int xs, int ys, int xe, int ye)
    {
      string msg;
      RoiProperty maxArea = _camControll.getRoiMaxArea();
      if (maxArea == null)
      {
        msg = localize("CameraSettingsErrorMaxRoiReadFails");
        this.showMessage(msg, true);
      }
      else
      {
        int h_start = maxArea.hpos;
        int maxAreaMaxX = maxArea.hsize + h_start;
        int v_start = maxArea.vpos;
        int maxAreaMaxY = maxArea.vsize + v_start;
        msg = this._messages.getRoiSetFailsErrorMessage(
            getRoiAreaString(xs, ys, xe, ye),
            maxArea.unit_x,
            maxArea.unit_y,
            getRoiAreaString(h_start, v_start, maxAreaMaxX, maxAreaMaxY));
        this.showMessage(msg, true);
      }
    }
    /// <summary>
    /// Reads the corners back from the controls after updateRoi has refreshed them, so the message
    /// shows the area the camera actually holds.
    /// </summary>
    private void showRoiSuccess()
    {
      RoiProperty maxArea = _camControll.getRoiMaxArea();
      int h_start = maxArea.hpos;
      int maxAreaMaxX = maxArea.hsize + h_start;
      int v_start = maxArea.vpos;
      int maxAreaMaxY = maxArea.vsize + v_start;
      int selectedX_begin = (int)this.numericUpDownRoiX0.Value;
      int selectedX_end = (int)this.numericUpDownRoiX1.Value;
      int selectedY_begin = (int)this.numericUpDownRoiY0.Value;
      int selectedY_end = (int)this.numericUpDownRoiY1.Value;

      string msg = this._messages.getRoiSetSuccessMessage(
          getRoiAreaString(selectedX_begin, selectedY_begin, selectedX_end, selectedY_end),
          maxArea.unit_x,
          maxArea.unit_y,
          getRoiAreaString(h_start, v_start, maxAreaMaxX, maxAreaMaxY));

      this.showMessage(msg, false);
    }
    /// <summary>
    /// Applies the typed corners as position plus size. For example X0 100 and X1 740 give hsize
    /// 640; a zero or negative width or height is refused before the camera is called.
    /// </summary>
    private void buttonSetRoi_Click(object sender, EventArgs e)
    {
      RoiProperty prop;
      int xs = (int)this.numericUpDownRoiX0.Value;
      int ys = (int)this.numericUpDownRoiY0.Value;
      int xe = (int)this.numericUpDownRoiX1.Value;
      int ye = (int)this.numericUpDownRoiY1.Value;

      int width = xe - xs;
      int height = ye - ys;

      if ((prop = this._camControll.getCurrentArea()) == null)
      {
        string msg = localize("CameraSettingsErrorRoiReadFails");
        this.showMessage(msg, true);
      }
      else
      {
        try
        {
          if (width <= 0)
          {
            string msg = localize("CameraSettingsErrorX1TooSmall");
            this.showMessage(msg, true);
          }
          else if (height <= 0)
          {
            string msg = localize("CameraSettingsErrorY1TooSmall");
            this.showMessage(msg, true);
          }
          else
          {
            prop.hpos = xs;
            prop.vpos = ys;
            prop.hsize = width;
            prop.vsize = height;
            // The property object read from the camera is changed in place and sent back.
            if (!this._camControll.setCurrentArea(prop))
            {
              showRoiError(xs, ys, xe, ye);
              // After a rejection the controls are reloaded from the camera, so they show its real
              // area again.
              this.updateRoi();
            }
            else
            {
              this.updateRoi();
              this._roiChanged = false;
              this._bMaxRoiWasSet = false;
              showRoiSuccess();
            }
          }
        }
        catch (Exception)
        {
          // An exception shows the error but leaves the controls as typed.
          this.showRoiError(xs, ys, xe, ye);
        }
      }
    }
    /// <summary>
    /// "Max" ROI does not send an area; it re-applies the mode stored in _modeBeforeROI and reads
    /// back the area that results.
    /// </summary>
    private void buttonSetMaxROI_Click(object sender, EventArgs e)
    {
      if (!_camControll.setMode(this._cameraSettings._modeBeforeROI))
      {
        string msg = _messages.getLocalizedString("CameraSettingsErrorMaxROIFails");
        this.showMessage(msg, true);
      }
      else
      {
        this.updateRoi();
        this._eventsEnabled = false;
        // Mode refresh is muted so selecting the restored mode does not call setMode again.
        this.updateMode();
        this._eventsEnabled = true;
        this._roiChanged = false;
        this._bMaxRoiWasSet = true; // tells that this was a real user action with 'Max' ROI button
      }
    }
    /// <summary>
    /// Keeps the camera settings: a frame rate that needs binning first asks to switch binning on (Cancel keeps the window open).
    /// </summary>
    private void buttonOk_Click(object sender, EventArgs e)
    {
      // Recorded first so FormClosing knows this close came from OK.
      this._closeEventSource = CameraSettingsForm.CloseEventSrc.kOkButton;
      this._rateLimitsQuestionAnswer = this._camControll.doApplyBinningCaptureRateLimits(this._camControll, this._cameraSettings,
        this.getCameraSettingsBinningAdvisoryControl(this._cameraSettings._targetFps));
      // OK means binning may have changed, so the whole UI is refreshed. A Cancel answer is
      // handled in FormClosing, which keeps the window open.
      if (this._rateLimitsQuestionAnswer == DialogResult.OK)
      {
        this.updateAll(CameraSettingsForm.FpsValueUpdatePolicy.kDoUpdateUiValue);
      }
      if (this._camControll.isGainSupported() && this._camControll.getGain() != AbstractCameraControll.CAMERA_INVALID_GAIN)
      {
        // Only a valid gain is stored; CAMERA_INVALID_GAIN leaves the previous value.
        this._cameraSettings._gain = this._camControll.getGain();
      }
      this._cameraSettings._useCameraReConnect = this._bUseCameraReConnect;
      this._cameraSettings._cameraReConnectInterval = this._reConnectIntervalSec;
      this.saveCameraReConnectVars();
      this.syncCameraIoLineSettingsToCameraState(this.getBaumerCameraControl(), this._cameraSettings);
      // closes the window after the above (set by the button itself, Mono would close before this handler runs)
      this.DialogResult = DialogResult.OK;
    }
    /// <summary>
    /// Takes the camera's IO line modes, sources and inversions (and the laser output line) into the settings; the entered delays stay.
    /// </summary>
    private void syncCameraIoLineSettingsToCameraState(BaumerCameraControl baumer, CameraSettings settings)
    {
      if (baumer != null)
      {
        foreach (IoLineSettings line in baumer.getIoLineSettings())
        {
          settings.setIoLineSettingsIgnoreOutDelay(line);
        }
        settings.syncOutTriggerIoLineSettings(BaumerCameraControl.kLaserOutIOLine);
      }
    }
    /// <summary>
    /// Restores the camera settings that were active when the window was opened.
    /// </summary>
    private void buttonCancel_Click(object sender, EventArgs e)
    {
      this._rateLimitsQuestionAnswer = DialogResult.None;
      this._closeEventSource = CameraSettingsForm.CloseEventSrc.kCancelButton;
      this._bMaxRoiWasSet = false;
      this._cameraSettings = this._cameraSettingsOrginal;
      // A camera without reconnection support is always treated as alive, so the rollback is
      // always attempted for it.
      if (isCameraAlive())
      {
        AppConfig appConfig = Configuration.getMainConfiguration();
        try
        {
          _camControll.getAndStoreEffectiveCameraTimerSettings(appConfig, this._cameraSettings);
          _camControll.SetCameraSettings(_cameraSettings, appConfig.loadIoLinesViewMode(), null, this._messages.getMessageBundle());
        }
        catch (Exception exTmp)
        {
          CaptionKey keyCaption = new CaptionKey("CaptureErrorTitle");
          this._messages.showError(this, keyCaption, exTmp);
        }
      }
    }
    /// <summary>
    /// Loads the configuration defaults for the current model and makes them the working settings.
    /// It persists their reconnect values at once, applies them to the camera and refreshes the UI;
    /// the Detailed rows are synced separately because updateAll only handles the Simplified view.
    /// </summary>
    private void buttonDefaults_Click(object sender, EventArgs e)
    {
      _bMaxRoiWasSet = false;
      AppConfig appConfig = Configuration.getMainConfiguration();
      IoLinesView ioLinesViewMode = appConfig.loadIoLinesViewMode();
      string currModelName = this._cameraSettings._modelName;
      CameraSettings pSettingsToApply = appConfig.GetCameraSettings(currModelName, false, null, true);
      this._cameraSettings = pSettingsToApply;
      _camControll.getAndPrepareGlobalDefaultCameraSettings(appConfig, pSettingsToApply);

      CameraSettings settings = pSettingsToApply;
      this._bUseCameraReConnect = settings._useCameraReConnect;
      this._reConnectIntervalSec = settings._cameraReConnectInterval;
      this.saveCameraReConnectVars();

      try
      {
        this._camControll.SetCameraSettings(_cameraSettings, ioLinesViewMode, null /* no parameters */, this._messages.getMessageBundle());
      }
      catch (Exception exTmp)
      {
        CaptionKey keyCaption = new CaptionKey("CaptureErrorTitle");
        this._messages.showError(this, keyCaption, exTmp);
      }
      BaumerCameraControl baumer = getBaumerCameraControl();
      this.syncCameraIoLineSettingsToCameraState(baumer, this._cameraSettings);
      this.updateAll(CameraSettingsForm.FpsValueUpdatePolicy.kDoUpdateUiValue);
      if (baumer != null && this._ioLinesViewMode == IoLinesView.Detailed)
      {
        this.syncBaumerDetailedIoViewToIoLineSettings(baumer, this._cameraSettings._ioLineSettings);
      }
      this.showMessage(this.localize("CameraSettingsInfoDefaultsLoaded"), false);
    }
    /// <summary>
    /// Selects the item when it is present; otherwise it returns false and leaves the current
    /// selection.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool selectComboBoxItem(ComboBox comboBox, object itemToSelect)
    {
      int indexFound = comboBox.Items.IndexOf(itemToSelect);
      if (indexFound >= 0)
      {
        comboBox.SelectedIndex = indexFound;
        return true;
      }
      return false;
    }
    /// <summary>
    /// Rebuilds the items only when count or membership differs. Order is ignored, so {Off, A}
    /// against {A, Off} needs no rebuild and returns false. A null list clears and disables the
    /// combo.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool updateComboBoxSelectableItemsIfCollectionsNotSame(ComboBox comboBox, List<string> requiredItems)
    {
      if (requiredItems != null)
      {
        // Check first whether the current UI list matches the required items.
        ComboBox.ObjectCollection itemList = comboBox.Items;
        bool bNotSame = (itemList.Count != requiredItems.Count);
        if (!bNotSame)
        {
          for (int idx = 0; idx < requiredItems.Count; ++idx)
          {
            if (!itemList.Contains(requiredItems[idx]))
            {
              bNotSame = true;
              break;
            }
          }
        }
        if (bNotSame)
        {
          comboBox.SelectedIndex = -1;
          comboBox.Items.Clear();
          if (requiredItems.Count > 0)
          {
            comboBox.Items.AddRange(requiredItems.ToArray());
          }
          comboBox.Enabled = true;
          return true;
        }
        comboBox.Enabled = true;
        return false;
      }
      comboBox.SelectedIndex = -1;
      comboBox.Items.Clear();
      comboBox.Enabled = false;
      return false;
    }
    /// <summary>
    /// Not gated by _eventsEnabled, so updateFlipAndMirror's assignments also reach the camera. The
    /// settings change only when the camera accepts; flip works the same way.
    /// </summary>
    private void checkBoxMirror_CheckedChanged(object sender, EventArgs e)
    {
      if (this._camControll.setMirror(this.checkBoxMirror.Checked))
      {
        this._cameraSettings._mirror = (this.checkBoxMirror.Checked ? 1 : 0);
      }
    }
    private void checkBoxFlip_CheckedChanged(object sender, EventArgs e)
    {
      if (this._camControll.setFlip(this.checkBoxFlip.Checked))
      {
        this._cameraSettings._flip = (this.checkBoxFlip.Checked ? 1 : 0);
      }
    }
    private void updateFlipAndMirror()
    {
      this.checkBoxFlip.Checked = this._camControll.isFlip();
      this.checkBoxMirror.Checked = this._camControll.isMirror();
      // Stored as 1 or 0, taken from the check boxes that were just set from the camera.
      this._cameraSettings._flip = (this.checkBoxFlip.Checked ? 1 : 0);
      this._cameraSettings._mirror = (this.checkBoxMirror.Checked ? 1 : 0);
    }
    /// <summary>
    /// Index of the first entry whose value matches camValue, or -1 when the value or table is null
    /// or nothing matches.
    /// </summary>
    private int findSelectedIndex(StringStringPair[] table, string camValue)
    {
      if (!(camValue == null) && table != null)
      {
        for (int i = 0; i < table.Length; i++)
        {
          if (table[i].valueEqualTo(camValue))
          {
            return i;
          }
        }
        return -1;
      }
      return -1;
    }
    /// <summary>
    /// Sets the shutter range when the camera reports one, then shows the camera's value clamped
    /// into that range. With a range of 10..1000000 and a camera value of 5 the control shows 10,
    /// while _shutterValueUs and the settings keep 5.
    /// </summary>
    private unsafe void updateShutter()
    {
      bool bSupported = this._camControll.isShutterSupported();
      int shutterMin, shutterMax;
      if (bSupported && this._camControll.getShutterRange(&shutterMin, &shutterMax))
      {
        this.numericUpDownShutterUs.Minimum = shutterMin;
        this.numericUpDownShutterUs.Maximum = shutterMax;
      }
      if (bSupported)
      {
        this._shutterValueUs = this._camControll.getShutter();
        this.numericUpDownShutterUs.Value = Math.Min(Math.Max(this._shutterValueUs, this.numericUpDownShutterUs.Minimum), this.numericUpDownShutterUs.Maximum);
        this._cameraSettings._shutterTime = this._shutterValueUs;
      }
      this.numericUpDownShutterUs.Enabled = bSupported;
      this.buttonShutterPlus.Enabled = bSupported;
      this.buttonShutterMinus.Enabled = bSupported;
    }
    /// <summary>
    /// Shows the camera's frame rate and its limits (they change with shutter, format, ROI, binning). With <c>kClipCameraFpsButDontUpdateUi</c>
    /// the camera's frame rate is clipped to the new limits and the shown value only follows the limits.
    /// </summary>
    private unsafe void updateTargetFps(CameraSettingsForm.FpsValueUpdatePolicy fpsValueUiUpdatePolicy)
    {
      double fpsMin, fpsMax, fpsInc;
      if (this._camControll.isTargetFrameRateControllable() && this._camControll.getTargetFrameRateLimits(&fpsMin, &fpsMax, &fpsInc))
      {
        double fps = this._camControll.getTargetFrameRate();
        if (fpsValueUiUpdatePolicy == CameraSettingsForm.FpsValueUpdatePolicy.kClipCameraFpsButDontUpdateUi)
        {
          double fpsClipped = this._camControll.clipTargetFrameRateToMinMaxLimits(fps);
          if (fpsClipped != fps && this._camControll.setTargetFrameRate(fpsClipped))
          {
            this._cameraSettings._targetFps = this._camControll.getTargetFrameRate();
          }
        }
        this.numericUpDownCaptureFps.Minimum = (decimal)fpsMin;
        this.numericUpDownCaptureFps.Maximum = (decimal)fpsMax;
        if (fpsValueUiUpdatePolicy == CameraSettingsForm.FpsValueUpdatePolicy.kDoUpdateUiValue)
        {
          this.numericUpDownCaptureFps.Value = Math.Min(Math.Max((decimal)fps, this.numericUpDownCaptureFps.Minimum), this.numericUpDownCaptureFps.Maximum);
          this._cameraSettings._targetFps = fps;
        }
        this.numericUpDownCaptureFps.Enabled = true;
      }
      else
      {
        this.numericUpDownCaptureFps.Enabled = false;
      }
    }
    /// <summary>
    /// Reads trigger on/off, mode and polarity through pointers. The controls and settings are
    /// updated only when triggering is supported, but both panels are enabled or disabled every
    /// time.
    /// </summary>
    private unsafe void updateTrigger()
    {
      int mode;
      bool bPolarityHigh;
      bool bSupported = this._camControll.isTriggerSupported();
      bool bExternal = this._camControll.getTriggerOn(&mode, &bPolarityHigh);
      if (bSupported)
      {
        this.radioButtonExternal.Checked = bExternal;
        // Both buttons of each pair are set explicitly, so the state is right even if the buttons
        // are not grouped.
        this.radioButtonInternal.Checked = !bExternal;
        this.radioButtonRising.Checked = bPolarityHigh;
        this.radioButtonFaling.Checked = !bPolarityHigh;
        this._cameraSettings._triggerOn = bExternal ? 1 : 0;
        this._cameraSettings._triggerMode = mode;
        this._cameraSettings._triggerPolarity = bPolarityHigh ? 1 : 0;
      }
      this.panelSyncMode.Enabled = bSupported;
      this.panelSyncPolarity.Enabled = bSupported;
    }
    /// <summary>
    /// The sync (trigger) delay is shown if chosen, and can be set with external trigger only.
    /// </summary>
    private unsafe void updateSyncDelay()
    {
      // Initialized because getTriggerDelayRange is skipped when delays are unsupported.
      double delayMin = 0.0, delayMax = 0.0, delayInc;
      bool bSupported = this._camControll.isTriggerDelaySupported() && this._camControll.getTriggerDelayRange(&delayMin, &delayMax, &delayInc);
      this.panelSyncDelay.Visible = this._bShowSyncDelayCtrls;
      if (bSupported)
      {
        this.numericUpDownSyncDelay.Minimum = (decimal)delayMin;
        this.numericUpDownSyncDelay.Maximum = (decimal)delayMax;
        double delayUs = this._camControll.getTriggerDelay();
        this.numericUpDownSyncDelay.Value = Math.Min(Math.Max((decimal)delayUs, this.numericUpDownSyncDelay.Minimum), this.numericUpDownSyncDelay.Maximum);
        this._cameraSettings._triggerDelayUs = delayUs;
      }
      this.enableOrDisableSyncDelayControls(bSupported && this._camControll.isExternalTrigger());
    }
    /// <summary>
    /// Fills the auxiliary sync-out sources only on the first call; later calls only reselect the
    /// camera's current source. The configured source is kept in Tag for
    /// comboBoxSyncOut_SelectedIndexChanged.
    /// </summary>
    private void updateSyncOut()
    {
      this._eventsEnabled = false;
      if (this._camControll != null && this._camControll.isIoAuxSyncOutSupported())
      {
        this.comboBoxSyncOut.Tag = this._camControll.getConfigFilesAuxSyncOutLineSource();
        if (this.comboBoxSyncOut.Items.Count == 0)
        {
          List<string> sources = this._camControll.getIoAuxSyncOutSources();
          if (sources.Count > 0)
          {
            this.comboBoxSyncOut.Items.AddRange(sources.ToArray());
            this.comboBoxSyncOut.Enabled = true;
          }
          else
          {
            this.comboBoxSyncOut.Enabled = false;
          }
          if (this.comboBoxSyncOut.Items.Count > 0)
          {
            string auxSyncOut = this._camControll.getIoAuxSelectedSyncSource();
            if (!String.IsNullOrWhiteSpace(auxSyncOut))
            {
              this.comboBoxSyncOut.SelectedItem = auxSyncOut;
            }
          }
        }
        else
        {
          string auxSyncOut = this._camControll.getIoAuxSelectedSyncSource();
          if (!String.IsNullOrWhiteSpace(auxSyncOut))
          {
            this.comboBoxSyncOut.SelectedItem = auxSyncOut;
          }
        }
      }
      else
      {
        this.comboBoxSyncOut.Enabled = false;
      }
      // Leaves handlers enabled on return, whatever they were on entry.
      this._eventsEnabled = true;
    }
    private void reportShutterError()
    {
      this._messages.showCameraShutterError(this);
    }
    /// <summary>
    /// Moves the shutter by the camera's increment, or by 1 when it reports none. For example 1000
    /// µs with step 20 becomes 1020 (+) or 980 (−). It then reads back the accepted value and the
    /// frame rate, whose limits depend on the shutter.
    /// </summary>
    private void buttonShutterPlusMinus_Click(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        this._eventsEnabled = false;
        int step = 1;
        int camShutterStep = this._camControll.getShutterIncrement();
        if (camShutterStep > 0)
        {
          step = camShutterStep;
        }
        int shutterUs = (int)this.numericUpDownShutterUs.Value;
        if (sender.Equals(this.buttonShutterPlus))
        {
          shutterUs += step;
        }
        else
        {
          shutterUs -= step;
        }
        if (this._camControll.isShutterSupported())
        {
          if (!this._camControll.setShutter(shutterUs))
          {
            reportShutterError();
          }
        }
        this.updateShutter();
        this.updateTargetFps(getCameraModelsFpsUpdatePolicy(CameraSettingsForm.FpsValueUpdatePolicy.kClipCameraFpsButDontUpdateUi));
        this._eventsEnabled = true;
      }
    }
    /// <summary>
    /// Also attached to Leave in InitializeComponent, so leaving the control re-sends the shown
    /// value.
    /// </summary>
    private void numericUpDownShutterUs_ValueChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        this._eventsEnabled = false;
        int shutterUs = (int)this.numericUpDownShutterUs.Value;
        if (!this._camControll.setShutter(shutterUs))
        {
          reportShutterError();
        }
        this.updateShutter();
        this.updateTargetFps(getCameraModelsFpsUpdatePolicy(CameraSettingsForm.FpsValueUpdatePolicy.kClipCameraFpsButDontUpdateUi));
        this._eventsEnabled = true;
      }
    }
    private void radioButtonRising_CheckedChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        this._eventsEnabled = false;
        // All four trigger handlers send the full state of both radio pairs, with trigger mode 0,
        // and then read the camera back.
        this._camControll.setTrigger(this.radioButtonExternal.Checked, 0, this.radioButtonRising.Checked);
        this.updateTrigger();
        this._eventsEnabled = true;
      }
    }
    private void radioButtonFaling_CheckedChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        this._eventsEnabled = false;
        this._camControll.setTrigger(this.radioButtonExternal.Checked, 0, this.radioButtonRising.Checked);
        this.updateTrigger();
        this._eventsEnabled = true;
      }
    }
    private void radioButtonInternal_CheckedChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        this._eventsEnabled = false;
        this._camControll.setTrigger(this.radioButtonExternal.Checked, 0, this.radioButtonRising.Checked);
        this.updateTrigger();
        // Switching between internal and external changes whether the sync delay is editable, and
        // the fps limits are re-read.
        this.updateSyncDelay();
        this.updateTargetFps(getCameraModelsFpsUpdatePolicy(CameraSettingsForm.FpsValueUpdatePolicy.kClipCameraFpsButDontUpdateUi));
        this._eventsEnabled = true;
      }
    }
    private void radioButtonExternal_CheckedChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        this._eventsEnabled = false;
        this._camControll.setTrigger(this.radioButtonExternal.Checked, 0, this.radioButtonRising.Checked);
        this.updateTrigger();
        this.updateSyncDelay();
        this.updateTargetFps(getCameraModelsFpsUpdatePolicy(CameraSettingsForm.FpsValueUpdatePolicy.kClipCameraFpsButDontUpdateUi));
        this._eventsEnabled = true;
      }
    }
    /// <summary>
    /// Saves the working settings, topped up with the current gain, sync delay, reconnect controls
    /// and camera IO line state, first through the configuration without a file name and then to
    /// the chosen file.
    /// </summary>
    private void buttonSave_Click(object sender, EventArgs e)
    {
      SaveFileDialog saveDialog = new SaveFileDialog();
      // The model name is the suggested file name.
      saveDialog.FileName = (string)this._cameraSettings._modelName.Clone();
      saveDialog.Filter = (string)this._settingsFileFilter.Clone();
      saveDialog.FilterIndex = 1;
      saveDialog.RestoreDirectory = true;
      saveDialog.AddExtension = true;

      if (saveDialog.ShowDialog() == DialogResult.OK)
      {
        string filename;
        if (!String.IsNullOrWhiteSpace(filename = saveDialog.FileName))
        {
          int gain;

          AppConfig appConfig = Configuration.getMainConfiguration();

          if (_camControll != null)
          {
            if (_camControll.isGainSupported())
            {
              gain = _camControll.getGain();
              if (gain != AbstractCameraControll.CAMERA_INVALID_GAIN)
              { // set always valid value
                // do not set invalid otherwise code breaks when loading file again.
                this._cameraSettings._gain = gain;
              }
            }
            // The sync delay is taken from the control, not from the camera.
            Decimal decValueTmp = this.numericUpDownSyncDelay.Value;
            this._cameraSettings._triggerDelayUs = Decimal.ToDouble(decValueTmp);
          }
          // get re-connect parameters from user input

          this._cameraSettings._useCameraReConnect = this.checkBoxCameraReConnect.Checked;
          Decimal decIntervalInSec = this.numericUpDownReConnectInterval.Value;
          this._cameraSettings._cameraReConnectInterval = Decimal.ToInt32(decIntervalInSec);

          this.syncCameraIoLineSettingsToCameraState(this.getBaumerCameraControl(), this._cameraSettings);
          appConfig.SaveCameraSettings(this._cameraSettings, true, null);
          appConfig.SaveCameraSettings(this._cameraSettings, true, filename);
        }
      }
    }
    /// <summary>
    /// Reads settings for the camera's model from the chosen file and applies them to the camera.
    /// The current timer and default aux sync-out line settings are carried over when defined, and
    /// the result returned by SetCameraSettings becomes the working settings.
    /// </summary>
    private void buttonLoad_Click(object sender, EventArgs e)
    {
      CameraSettings cameraSettings;
      string currModelName;
      AppConfig appConfig;
      BaumerCameraControl baumer;
      IoLineSettings auxOutForLater;

      OpenFileDialog openDialog = new OpenFileDialog();
      openDialog.Filter = (string)this._loadFileFilter.Clone();
      if (openDialog.ShowDialog() == DialogResult.OK)
      {
        string filename = openDialog.FileName;
        currModelName = _camControll.getCameraModel();
        if (currModelName == null)
        {
          string msg = localize("CameraSettingsErrorUnknownModel", currModelName);
          showMessage(msg, true);
        }
        appConfig = Configuration.getMainConfiguration();
        cameraSettings = appConfig.GetCameraSettings(currModelName, true, filename, false);
        if (cameraSettings == null)
        {
          string msg = localize("CameraSettingsErrorSettingsMissing", currModelName);
          this.showMessage(msg, true);
        }
        else
        {
          CameraTimerSettings timerSettings = this._cameraSettings._timerSettings;
          // Defined timer settings from the current session replace the loaded ones, as a clone.
          if (timerSettings != null && !timerSettings.isUndefined())
          {
            cameraSettings._timerSettings = this._cameraSettings._timerSettings.createClone();
          }
          auxOutForLater = this._cameraSettings._ioDefaultAuxSyncOutLineSettings;
          if (auxOutForLater != null && !auxOutForLater.isUndefined())
          {
            cameraSettings._ioDefaultAuxSyncOutLineSettings = auxOutForLater.createClone();
          }

          // take re-connect parameters from the loaded settings
          this._bUseCameraReConnect = cameraSettings._useCameraReConnect;
          this._reConnectIntervalSec = cameraSettings._cameraReConnectInterval;

          appConfig.loadHikRoboticsExposureOffsetDelayAndStrobeDuration(currModelName, null, true, cameraSettings);

          IoLinesView tuningView = appConfig.loadIoLinesViewMode();
          try
          {
            _camControll.getAndStoreEffectiveCameraTimerSettings(appConfig, cameraSettings);
            // If applying fails, the error is shown and the previous working settings stay in
            // place.
            this._cameraSettings = _camControll.SetCameraSettings(cameraSettings, tuningView, null, this._messages.getMessageBundle());
          }
          catch (Exception exTmp)
          {
            CaptionKey keyCaption = new CaptionKey("CaptureErrorTitle");
            this._messages.showError(this, keyCaption, exTmp);
          }

          baumer = getBaumerCameraControl();
          this.syncCameraIoLineSettingsToCameraState(baumer, this._cameraSettings);
          if (baumer != null && this._ioLinesViewMode == IoLinesView.Detailed)
          {
            syncBaumerDetailedIoViewToIoLineSettings(baumer, this._cameraSettings._ioLineSettings);
          }
          updateAll(CameraSettingsForm.FpsValueUpdatePolicy.kDoUpdateUiValue);
          showMessage(localize("CameraSettingsInfoSettingsLoaded"), false);
        }
      }
    }
    /// <summary>
    /// Centers on the owner, then applies the page visibility rules once for the tab shown first.
    /// </summary>
    private void onFirstShownEvent(object sender, EventArgs e)
    {
      Module1.CenterOnOwner(this);
      this.onPageSelected(null, null);
    }
    /// <summary>
    /// Binning controls are always made visible, whatever page is selected.
    /// </summary>
    private void showOrHideBinningControls()
    {
      comboBoxBinning.Visible = true;
      labelBinning.Visible = true;
    }
    /// <summary>
    /// Shows or hides the fps and output trigger controls. The reconnect controls additionally need
    /// the reconnect feature to be available.
    /// </summary>
    private void showOrHideFpsAndOutTriggers(bool bShowControls)
    {
      this.labelOutputTriggerSource.Visible = bShowControls;
      this.labelCameraFps.Visible = bShowControls;
      this.labelFpsUnit.Visible = bShowControls;
      this.numericUpDownCaptureFps.Visible = bShowControls;
      bool bShowReconnect = this._bReConnectFeatureAvailable && bShowControls;
      this.labelReConnectSeconds.Visible = bShowReconnect;
      this.labelReConnectRetry.Visible = bShowReconnect;
      this.numericUpDownReConnectInterval.Visible = bShowReconnect;
      this.checkBoxCameraReConnect.Visible = bShowReconnect;
    }
    /// <summary>
    /// Runs on every tab change. The fps, output trigger and reconnect controls are hidden when the
    /// system equals SYSTEM_GENERATORS.
    /// </summary>
    private void onPageSelected(object sender, TabControlEventArgs e)
    {
      this.switchToNormalTriggerUI();
      this.showOrHideBinningControls();
      bool bShowControls = !AbstractCameraControll.getSystem().Equals(AbstractCameraControll.SYSTEM_GENERATORS);
      showOrHideFpsAndOutTriggers(bShowControls);
    }
    /// <summary>
    /// Sends the typed frame rate and stores the value read back, which may differ from the one
    /// typed. A read-back not above CAMERA_INVALID_FPS is reported and not stored; in messages 12.5
    /// shows as "12.50".
    /// </summary>
    private void numericUpDownFps_ValueChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        double fps = Convert.ToDouble(this.numericUpDownCaptureFps.Value);
        if (!this._camControll.setTargetFrameRate(fps))
        {
          string msg;
          msg = this.localize("CameraSettingsFpsSetFails", fps.ToString("0.00"));
          this.showMessage(msg, true);
        }
        else
        {
          fps = this._camControll.getTargetFrameRate();
          if (fps > AbstractCameraControll.CAMERA_INVALID_FPS)
          {
            this._cameraSettings._targetFps = fps;
          }
          else
          {
            string msg = this.localize("CameraSettingsFpsReadFailed");
            this.showMessage(msg, true);
          }
        }
      }
    }
    /// <summary>
    /// Not gated by _eventsEnabled; the stored values are used by OK, Defaults and
    /// saveCameraReConnectVars.
    /// </summary>
    private void checkBoxCameraReConnect_CheckedChanged(object sender, EventArgs e)
    {
      this._bUseCameraReConnect = this.checkBoxCameraReConnect.Checked;
    }
    private void numericUpDownReConnectInterval_ValueChanged(object sender, EventArgs e)
    {
      decimal value = this.numericUpDownReConnectInterval.Value;
      this._reConnectIntervalSec = Decimal.ToInt32(value);
    }
    /// <summary>
    /// Cameras without reconnection support are assumed alive.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool isCameraAlive()
    {
      if (_camControll.isCameraSupportsReConnection())
      {
        return _camControll.isCameraAlive();
      }
      return true;
    }
    /// <summary>
    /// Fills the localized text's {0} placeholder with the parameter's text, or with an empty
    /// string when it is null.
    /// </summary>
    private string localize(string messageKey, object parameter)
    {
      return string.Format(this._messages.getLocalizedString(messageKey), parameter != null ? parameter.ToString() : string.Empty);
    }
    private string localize(string messageKey)
    {
      return this._messages.getLocalizedString(messageKey);
    }
    /// <summary>
    /// The settings change only when the camera accepts the delay; on failure an error names the
    /// value with two decimals.
    /// </summary>
    private void numericUpDownSyncDelay_ValueChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        double valueUs = Decimal.ToDouble(this.numericUpDownSyncDelay.Value);
        if (this._camControll.setTriggerDelay(valueUs))
        {
          this._cameraSettings._triggerDelayUs = valueUs;
        }
        else
        {
          string msg;
          msg = this.localize("CameraSettingsTriggerDelayFails", valueUs.ToString("0.00"));
          this.showMessage(msg, true);
        }
      }
    }
    /// <summary>
    /// Enables the delay control and its label7 caption; enableOrDisabledSyncDelay toggles only the
    /// control.
    /// </summary>
    private void enableOrDisableSyncDelayControls(bool bEnabled)
    {
      this.numericUpDownSyncDelay.Enabled = bEnabled;
      this.label7.Enabled = bEnabled;
    }
    /// <summary>
    /// Turns the laser output on or off. With the downcast control, its line settings are returned,
    /// per-line delaying is disabled and the line is applied. Other cameras get the output source
    /// "Exposure Start Active" or "Off", and the settings take the source and inversion read back.
    /// </summary>
    private void radioButtonLaserEnable_CheckedChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        this._eventsEnabled = false;
        BaumerCameraControl baumer = getBaumerCameraControl();
        if (baumer != null)
        {
          bool bEnabled = this.radioButtonLaserEnable.Checked;
          IoLineSettings line = baumer.enableLaserOutputIoLine(bEnabled, this._cameraSettings._ioLineSettings);
          if (line != null)
          {
            // The laser line must not be delayed.
            line.setLineDelayingAllowed(false);
            if (baumer.setIoLineSettings(line))
            {
              this._cameraSettings._laserIoOutputLineEnabled = bEnabled;
            }
          }
        }
        else
        {
          AbstractCameraControll cam = this._camControll;
          if (cam != null && cam.isOutputLineControllable())
          {
            bool bEnabled = this.radioButtonLaserEnable.Checked;
            String outPutLineStrnSelection;
            if (this.radioButtonLaserEnable.Checked == true)
            {
              outPutLineStrnSelection = "Exposure Start Active";
            }
            else
            {
              outPutLineStrnSelection = "Off";
            }
            if (this._camControll.setOutputLineSource(outPutLineStrnSelection))
            {
              this._cameraSettings._laserIoOutputLineEnabled = bEnabled;
              this._cameraSettings._outTriggerSource = this._camControll.getOutputLineSource();
              this._cameraSettings._outTriggerLineInverted = this._camControll.getOutputLineInvertStatus();
            }
          }
        }
        this._eventsEnabled = true;
      }
    }
    /// <summary>
    /// Suspends layout from the panel down to the table and the form, so adding a row's controls is
    /// laid out once.
    /// </summary>
    private void suspendIoPanelLayout()
    {
      panelIo.SuspendLayout();
      groupBoxIo.SuspendLayout();
      tableIo.SuspendLayout();
      this.SuspendLayout();
    }
    /// <summary>
    /// Resumes in the same order and forces table, group and panel layouts so that the new row's
    /// height is taken into account.
    /// </summary>
    private void resumeIoPanelLayout()
    {
      panelIo.ResumeLayout(false);
      groupBoxIo.ResumeLayout(false);
      tableIo.ResumeLayout(false); // important, layout will be recalculated
      tableIo.PerformLayout();
      groupBoxIo.PerformLayout();
      panelIo.PerformLayout();
      this.ResumeLayout(true);
      groupBoxIo.PerformLayout();
      panelIo.PerformLayout();
    }
    /// <summary>
    /// Adds a row of the detailed IO line table: line name, in/out mode, signal source, output delay (us) and inversion.
    /// </summary>
    private void addRowToIoControlTable(IoLineSettings ioLine, BaumerCameraControl baumer)
    {
      string lineName = ioLine.getLineName();
      this.suspendIoPanelLayout();
      // The row count before the increment is the new row's index.
      int row = this.tableIo.RowCount;
      this.tableIo.RowCount = row + 1;
      this.tableIo.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      ComboBox inOutMode = this.createIoTableDropDownSelect("ioInOut-" + lineName, ioLine, this.comboBoxIoInOut_SelectedIndexChanged);
      inOutMode.Items.AddRange(new object[] { "Input", "Output" });
      inOutMode.SelectedItem = ioLine.getLineMode();
      ComboBox signal = this.createIoTableDropDownSelect("ioSignal-" + lineName, ioLine, this.comboBoxIoSignal_SelectedIndexChanged);
      List<string> sources = baumer.getIoLineSourcesByLine(lineName);
      if (sources != null)
      {
        signal.Items.AddRange(sources.ToArray());
      }
      signal.SelectedItem = ioLine.getLineSource();
      NumericUpDown outDelay = this.createIoTableNumUpDownControl("ioDelay-" + lineName, ioLine, this.numericUpDownIoDelay_ValueChanged);
      outDelay.DecimalPlaces = 1;
      outDelay.Maximum = 1000000;
      // The delay is clamped to 0..1000000 µs with one decimal.
      outDelay.Value = Math.Min(Math.Max((decimal)ioLine.getLineDelayUs(), outDelay.Minimum), outDelay.Maximum);
      // Delay editing is offered only for output lines on cameras that support it; otherwise the
      // control is hidden as well.
      outDelay.Enabled = this._bCameraSupportsOutIoLineDelays && ioLine.isOutputLine();
      outDelay.Visible = outDelay.Enabled;
      CheckBox invert = this.createIoTableCheckBox("ioInv-" + lineName, ioLine, this.checkBoxIoInv_CheckedChanged);
      invert.Checked = ioLine.isLineInverted();
      this.tableIo.Controls.Add(this.createIoTableRowLabel(lineName, lineName), 0, row);
      this.tableIo.Controls.Add(inOutMode, 1, row);
      this.tableIo.Controls.Add(signal, 2, row);
      this.tableIo.Controls.Add(outDelay, 3, row);
      this.tableIo.Controls.Add(invert, 4, row);
      this._ioModeDropDowns.Add(inOutMode);
      this._ioSourceSignalDropDowns.Add(signal);
      this._ioOutLineDelays.Add(outDelay);
      this._ioLineInvertBoxes.Add(invert);
      this.resumeIoPanelLayout();
    }
    /// <summary>
    /// Shows the IO line settings (e.g. loaded or default ones) in the rows of the detailed IO line table.
    /// </summary>
    private void syncBaumerDetailedIoViewToIoLineSettings(BaumerCameraControl baumer, List<IoLineSettings> ioLineSettings)
    {
      bool bEventsEnabled = this._eventsEnabled;
      this._eventsEnabled = false;
      for (int row = 0; row < this._ioModeDropDowns.Count; ++row)
      {
        IoLineSettings line = IoLineSettings.findByLineName(((IoLineSettings)this._ioModeDropDowns[row].Tag).getLineName(), ioLineSettings);
        if (line != null)
        {
          this._ioModeDropDowns[row].SelectedItem = line.getLineMode();
          // The source choices are rebuilt only when the camera's list for the line differs.
          this.updateComboBoxSelectableItemsIfCollectionsNotSame(this._ioSourceSignalDropDowns[row], baumer.getIoLineSourcesByLine(line.getLineName()));
          this.selectComboBoxItem(this._ioSourceSignalDropDowns[row], line.getLineSource());
          NumericUpDown outDelay = this._ioOutLineDelays[row];
          outDelay.Value = Math.Min(Math.Max((decimal)line.getLineDelayUs(), outDelay.Minimum), outDelay.Maximum);
          outDelay.Enabled = this._bCameraSupportsOutIoLineDelays && line.isOutputLine();
          outDelay.Visible = outDelay.Enabled;
          this._ioLineInvertBoxes[row].Checked = line.isLineInverted();
          this.updateOutputDelayColorCoding(row);
        }
      }
      this._eventsEnabled = bEventsEnabled;
    }
    /// <summary>
    /// Caption cell for a row; the Tag holds the line name.
    /// </summary>
    private Label createIoTableRowLabel(string labelText, string tag)
    {
      Label result = new Label();
      result.Anchor = ((AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right));
      result.AutoSize = true;
      result.Location = new Point(3, 33);
      result.Name = "ioRowTableLabel-" + labelText;
      result.Size = new Size(45, 13);
      result.Text = labelText;
      result.TextAlign = ContentAlignment.MiddleCenter;
      result.Tag = tag;
      return result;
    }
    /// <summary>
    /// The change handler is attached before the caller sets values, so those first assignments
    /// fire it; initializeDetailedIoLineControls mutes handlers while rows are built.
    /// </summary>
    private ComboBox createIoTableDropDownSelect(string name, IoLineSettings ioLine, EventHandler funcOnChangeHandler)
    {
      ComboBox inOutMode = new ComboBox();
      inOutMode.Anchor = ((AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right));
      inOutMode.DropDownStyle = ComboBoxStyle.DropDownList;
      inOutMode.FormattingEnabled = true;
      inOutMode.Location = new Point(60, 29);
      inOutMode.Name = name;
      inOutMode.Size = new Size(134, 21);
      inOutMode.Tag = ioLine;
      inOutMode.SelectedIndexChanged += funcOnChangeHandler;
      return inOutMode;
    }
    /// <summary>
    /// Delay cell factory; the caller sets range, decimals and value.
    /// </summary>
    private NumericUpDown createIoTableNumUpDownControl(string name, IoLineSettings ioLine, EventHandler funcOnChangeHandler)
    {
      NumericUpDown sourceSignal = new NumericUpDown();
      sourceSignal.Anchor = ((AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right));
      sourceSignal.AutoSize = true;
      sourceSignal.Location = new Point(1, 1);
      sourceSignal.Size = new Size(134, 21);
      sourceSignal.TextAlign = HorizontalAlignment.Right;
      sourceSignal.Name = name;
      sourceSignal.Tag = ioLine;
      sourceSignal.ValueChanged += funcOnChangeHandler;
      return sourceSignal;
    }
    /// <summary>
    /// Invert cell factory; the Tag links the box to its line settings.
    /// </summary>
    private CheckBox createIoTableCheckBox(string name, IoLineSettings ioLine, EventHandler funcOnChangeHandler)
    {
      CheckBox invertSignal = new CheckBox();
      invertSignal.Anchor = ((AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right));
      invertSignal.AutoSize = true;
      invertSignal.CheckAlign = ContentAlignment.MiddleCenter;
      invertSignal.Location = new Point(430, 33);
      invertSignal.Name = name;
      invertSignal.Size = new Size(50, 14);
      invertSignal.Tag = ioLine;
      invertSignal.TextAlign = ContentAlignment.MiddleRight;
      invertSignal.UseVisualStyleBackColor = true;
      invertSignal.CheckedChanged += funcOnChangeHandler;
      return invertSignal;
    }
    /// <returns>
    /// The number of other rows configured with IO mode <c>Input</c> having a signal value other than <c>Off</c>.
    /// </returns>
    private int ioCountSelectedInputTriggersOnOtherRows(ComboBox currentDropDown, List<ComboBox> containerList)
    {
      int result = 0;
      int idx = findDropDownMenuRowIndex(currentDropDown, containerList);
      for (int k = 0; k < containerList.Count; ++k)
      {
        if (k != idx)
        {
          ComboBox pIoMode = _ioModeDropDowns[k];
          ComboBox pIoSignal = _ioSourceSignalDropDowns[k];
          if (this.isIoDropDownsHavingActiveInputTrigger(pIoMode, pIoSignal))
          {
            result = result + 1;
          }
        }
      }
      return result;
    }
    /// <param name="modeDropDown">the drop down menu object that holds the currently selected mode for a row in IO line mode GUI control, e.g. selection 'Output'.</param>
    /// <param name="signalDropDown">the drop down menu object that holds the currently selected IO line value for a row in IO line mode GUI control, e.g. selection 'Off', or 'FrameTriggerWait'.</param>
    /// <returns>
    /// <c>True</c> if input mode selected and signal low value selection is not selected e.g. modeDropDown == "Input" && signalDropDown != "Off".
    /// <c>False</c> otherwise.
    /// </returns>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool isIoDropDownsHavingActiveInputTrigger(ComboBox modeDropDown, ComboBox signalDropDown)
    {
      // Compares the shown item texts exactly, so "Input" and "Off" must match the combo items'
      // spelling.
      string inOutModeSelectedValue = modeDropDown.SelectedItem.ToString();
      string lineSourceSelectedValue = signalDropDown.SelectedItem.ToString();
      return (String.Equals(inOutModeSelectedValue, "Input") && String.Equals(lineSourceSelectedValue, "Off") == false);
    }
    /// <returns>the row index of <paramref name="currentDropDown"/> in <paramref name="containerList"/>, or -1 if it is not in the list.</returns>
    private int findDropDownMenuRowIndex(ComboBox currentDropDown, List<ComboBox> containerList)
    {
      // Matches by reference, so only the exact control instance is found.
      int idx = 0;
      foreach (ComboBox dropDownMenu in containerList)
      {
        if (Object.ReferenceEquals(currentDropDown, dropDownMenu))
        {
          return idx;
        }
        ++idx;
      }
      return -1;
    }
    /// <param name="currentUpDown">the numeric control value for a row in IO line mode GUI control.</param>
    /// <returns>the number of other rows configured as delayed outputs.</returns>
    private int ioCountDelayedOutputsOnOtherRows(NumericUpDown currentUpDown, List<NumericUpDown> containerList)
    {
      int nHits = 0;
      for (int k = 0; k < containerList.Count; ++k)
      {
        if (!Object.ReferenceEquals(currentUpDown, containerList[k]) && this.isIoUiRowConfiguredAsDelayedOutput(k))
        {
          nHits = nHits + 1;
        }
      }
      return (int)nHits;
    }
    /// <returns><c>true</c> if the row is set to 'Output' with a signal other than 'Off' and an output delay greater than zero. <c>false</c> otherwise.</returns>
    /// <param name="idxRow">The index of the row.</param>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool isIoUiRowConfiguredAsDelayedOutput(int idxRow)
    {
      if (_ioModeDropDowns[idxRow].SelectedItem.ToString().Equals("Output") && _ioSourceSignalDropDowns[idxRow].SelectedItem.ToString().Equals("Off") == false)
      {
        decimal subMicroSeconds = new decimal(0.0);
        // CompareTo returns 1 only when greater, so the test means delay > 0: 0.1 counts, 0 does
        // not.
        return _ioOutLineDelays[idxRow].Value.CompareTo(subMicroSeconds) >= 1;
      }
      return false;
    }

    /// <summary>
    /// Marks a row's delay control light green when the row is Output with source "ExposureActive"
    /// and a delay above 0; any other row is white.
    /// </summary>
    private void updateOutputDelayColorCoding(int idxRow)
    {
      if (this._ioModeDropDowns[idxRow].SelectedItem.ToString().Equals("Output")
          && this._ioSourceSignalDropDowns[idxRow].SelectedItem.ToString().Equals("ExposureActive"))
      {
        NumericUpDown control = this._ioOutLineDelays[idxRow];
        decimal subMicroSeconds = new decimal(0.0);
        if (control.Value.CompareTo(subMicroSeconds) >= 1)
        {
          control.BackColor = System.Drawing.Color.LightGreen;
        }
        else
        {
          control.BackColor = System.Drawing.Color.White;
        }
      }
      else
      {
        this._ioOutLineDelays[idxRow].BackColor = System.Drawing.Color.White;
      }
    }
    /// <summary>
    /// Overload that takes the name from an IoLineSettings.
    /// </summary>
    private int findOutDelayUpDownIndexByLineName(IoLineSettings nameProvider, List<NumericUpDown> containerList)
    {
      return findOutDelayUpDownIndexByLineName(nameProvider.getLineName(), containerList);
    }
    /// <summary>
    /// Matches line names through each delay control's Tag; -1 when absent.
    /// </summary>
    private int findOutDelayUpDownIndexByLineName(String ioLineName, List<NumericUpDown> containerList)
    {
      for (int k = 0; k < containerList.Count; ++k)
      {
        if (((IoLineSettings)(containerList[k].Tag)).getLineName().Equals(ioLineName))
        {
          return k;
        }
      }
      return -1;
    }
    /// <summary>
    /// Index of the exact control instance, -1 when absent.
    /// </summary>
    private int findOutDelayUpDownIndexByUpDown(NumericUpDown upDownCtrl, List<NumericUpDown> containerList)
    {
      for (int k = 0; k < containerList.Count; ++k)
      {
        if (Object.ReferenceEquals(upDownCtrl, containerList[k]))
        {
          return k;
        }
      }
      return -1;
    }
    /// <summary>
    /// Returns null when no delay control belongs to the line.
    /// </summary>
    private NumericUpDown findOutDelayUpDownByLineName(String ioLineName, List<NumericUpDown> containerList)
    {
      int idx = this.findOutDelayUpDownIndexByLineName(ioLineName, containerList);
      return (idx >= 0) ? containerList[idx] : null;
    }
    /// <summary>
    /// The row index found in the given list is used on the mode list, which works because all the
    /// row lists share one order.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool ioIsRelatedLineSelectedAsInput(ComboBox currentDropDown, List<ComboBox> containerList)
    {
      int i = this.findDropDownMenuRowIndex(currentDropDown, containerList);
      return this._ioModeDropDowns[i].SelectedItem.Equals("Input");
    }
    private ComboBox ioGetRelatedInOutDropDown(ComboBox currentDropDown, List<ComboBox> containerList)
    {
      int i = this.findDropDownMenuRowIndex(currentDropDown, containerList);
      return this._ioModeDropDowns[i];
    }
    private ComboBox ioGetRelatedSignalDropDown(ComboBox currentDropDown, List<ComboBox> containerList)
    {
      int i = this.findDropDownMenuRowIndex(currentDropDown, containerList);
      return this._ioSourceSignalDropDowns[i];
    }
    /// <threadsafe>this function does access UI directly, so can only be called from UI thread, otherwise need to implement a delegate handler to call function via Control::Invoke()</threadsafe>
    private void comboBoxIoInOut_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        BaumerCameraControl baumer = this.getBaumerCameraControl();
        if (baumer == null)
        {
          // legacy fallback for cameras without detailed IO line control
          this.numericUpDownSyncDelay_ValueChanged(sender, e);
        }
        else
        {
          IoLineSettings ioLine = this.getIoLineSettingsByUiComponentTag(sender);
          if (ioLine != null)
          {
            ComboBox inOutMode = this.promoteToComboBox(sender);
            if (inOutMode != null)
            {
              String ioLineName = ioLine.getLineName();
              if (baumer.isCameraAlive())
              {
                int rowIdx = findDropDownMenuRowIndex(inOutMode, _ioModeDropDowns);
                bool bInputSelected = inOutMode.SelectedItem.Equals("Input");
                if (bInputSelected != baumer.isIoLineSetToInputMode(ioLineName) && baumer.isCameraAlive() == true)
                {
                  this._eventsEnabled = false;
                  ComboBox signalSourceDropDown;
                  NumericUpDown upDownCtrl = this.findOutDelayUpDownByLineName(ioLine.getLineName(), this._ioOutLineDelays);
                  if (bInputSelected)
                  {
                    // Only one row may act as an active input trigger; the combo is reverted with
                    // its handler muted and the error is shown.
                    if (this.ioCountSelectedInputTriggersOnOtherRows(inOutMode, this._ioModeDropDowns) > 0)
                    {
                      this._eventsEnabled = false;
                      inOutMode.SelectedItem = "Output";// do not emit the event
                      this._eventsEnabled = true;
                      this.updateOutputDelayColorCoding(rowIdx);
                      showMultiInputTriggerNotAllowedError();
                      return;
                    }
                    // Inputs have no output delay, so the delay control is disabled and hidden.
                    upDownCtrl.Enabled = false;
                  }
                  else
                  {
                    upDownCtrl.Enabled = true;
                  }
                  upDownCtrl.Visible = upDownCtrl.Enabled;
                  baumer.selectIoLineInOutMode(ioLineName, inOutMode.SelectedItem.ToString());
                  List<String> sources = baumer.getIoLineSourcesByLine(ioLineName);
                  // Sources depend on the line mode, so the list is rebuilt from the camera and
                  // its current source is reselected.
                  signalSourceDropDown = this.ioGetRelatedSignalDropDown(inOutMode, this._ioModeDropDowns);
                  signalSourceDropDown.SelectedItem = null;
                  signalSourceDropDown.Items.Clear();
                  signalSourceDropDown.Items.AddRange(sources.ToArray());
                  this.reSelectSignalSourceDropDownItemAndUpdateSettings(baumer, ioLineName, signalSourceDropDown, this._cameraSettings);

                  // Only one output may be delayed. If this row is now a delayed output and
                  // another already is, the camera source is turned off and the combo follows.
                  if (upDownCtrl.Enabled == true && this.isIoUiRowConfiguredAsDelayedOutput(rowIdx) && this.ioCountDelayedOutputsOnOtherRows(upDownCtrl, this._ioOutLineDelays) > 0)
                  {
                    baumer.selectIoLineSource(ioLineName, "Off");
                    this.reSelectSignalSourceDropDownItemAndUpdateSettings(baumer, ioLineName, signalSourceDropDown, this._cameraSettings);
                    showIoOutLineDelaySingleLineLimitError();
                  }
                  this.updateOutputDelayColorCoding(rowIdx);
                  // Changes to the IO lines can change the frame rate limits and whether the
                  // trigger is external.
                  this.updateTargetFps(this.getCameraModelsFpsUpdatePolicy(CameraSettingsForm.FpsValueUpdatePolicy.kClipCameraFpsButDontUpdateUi));
                  this.enableOrDisabledSyncDelay(this._camControll.isExternalTrigger());
                  this._eventsEnabled = true;
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Reselects the line's source as the camera reports it, and stores its mode, source and
    /// inversion in the settings while keeping the stored delay.
    /// </summary>
    private void reSelectSignalSourceDropDownItemAndUpdateSettings(BaumerCameraControl pCamera, string ioLineName, ComboBox sourcesDropDown, CameraSettings settings)
    {
      IoLineSettings lineSettingsNew = pCamera.getIoLineSettingsByLineName(ioLineName);
      if (lineSettingsNew != null)
      {
        sourcesDropDown.SelectedItem = lineSettingsNew.getLineSource();
        settings.setIoLineSettingsIgnoreOutDelay(lineSettingsNew);
      }
    }
    /// <threadsafe>this function does access UI directly, so can only be called from UI thread, otherwise need to implement a delegate handler to call function via Control::Invoke()</threadsafe>
    private void comboBoxIoSignal_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        IoLineSettings ioLine = this.getIoLineSettingsByUiComponentTag(sender);
        if (ioLine != null)
        {
          ComboBox sourceSignal = this.promoteToComboBox(sender);
          if (sourceSignal != null)
          {
            int idxWithinUiRows = findDropDownMenuRowIndex(sourceSignal, _ioSourceSignalDropDowns);
            bool bLineIsInput = false;
            bool bDecidedShowOutDelayError = false;
            string sourceSelectionSelectedValue = sourceSignal.SelectedItem.ToString();
            if (this.ioIsRelatedLineSelectedAsInput(sourceSignal, _ioSourceSignalDropDowns))
            {
              bLineIsInput = true;
              if (!sourceSelectionSelectedValue.Equals("Off") && this.ioCountSelectedInputTriggersOnOtherRows(sourceSignal, _ioSourceSignalDropDowns) > 0)
              {
                this._eventsEnabled = false;
                sourceSignal.SelectedItem = "Off"; // do not emit the event
                this._eventsEnabled = true;
                this.updateOutputDelayColorCoding(idxWithinUiRows);
                showMultiInputTriggerNotAllowedError();
                return;
              }
            }
            else if (this.isIoUiRowConfiguredAsDelayedOutput(idxWithinUiRows))
            {
              NumericUpDown upDownCtrl = this._ioOutLineDelays[idxWithinUiRows];
              bDecidedShowOutDelayError = this.ioCountDelayedOutputsOnOtherRows(upDownCtrl, this._ioOutLineDelays) > 0;
              if (bDecidedShowOutDelayError)
              {
                sourceSelectionSelectedValue = "Off";
                this._eventsEnabled = false;
                sourceSignal.SelectedItem = sourceSelectionSelectedValue; // do not emit the event
                this._eventsEnabled = true;
              }
            }
            BaumerCameraControl baumer = this.getBaumerCameraControl();
            if (baumer != null && baumer.isCameraAlive())
            {
              // The cached line source changes only when the camera accepts it.
              if (baumer.selectIoLineSource(ioLine.getLineName(), sourceSelectionSelectedValue))
              {
                String ioLineName = ioLine.getLineName();
                IoLineSettings lineSettingsCache = this._cameraSettings.findIoLineSettingsByName(ioLineName);
                if (lineSettingsCache != null)
                {
                  lineSettingsCache.setLineSource(sourceSelectionSelectedValue);
                }
                // A non-Off input source is also activated as the external trigger, and the full
                // line settings read back replace the cached ones.
                if (bLineIsInput && baumer.activateIoLineExternalInputTrigger(ioLine.getLineName(), sourceSelectionSelectedValue))
                {
                  IoLineSettings ioLineNew = baumer.getIoLineSettingsByLineName(ioLine.getLineName());
                  this._cameraSettings.setIoLineSettings(ioLineNew);
                }
              }
            }
            // The flag is re-enabled after these refreshes even if it was already off on entry.
            this._eventsEnabled = false;
            this.updateTargetFps(this.getCameraModelsFpsUpdatePolicy(CameraSettingsForm.FpsValueUpdatePolicy.kClipCameraFpsButDontUpdateUi));
            this.enableOrDisabledSyncDelay(this._camControll.isExternalTrigger());
            this._eventsEnabled = true;
            this.updateOutputDelayColorCoding(idxWithinUiRows);
            if (bDecidedShowOutDelayError)
            {
              showIoOutLineDelaySingleLineLimitError();
            }
          }
        }
      }
    }
    /// <summary>
    /// Shown when a second active input trigger would be selected.
    /// </summary>
    private void showMultiInputTriggerNotAllowedError()
    {
      string caption = this.localize("CameraSettingsErrorIoInputLimitTitle");
      string message = this.localize("CameraSettingsErrorIoInputLimitMsg");
      MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }
    /// <summary>
    /// Shown when a second delayed output would be configured.
    /// </summary>
    private void showIoOutLineDelaySingleLineLimitError()
    {
      string caption = this.localize("CameraSettingsErrorIoDelaysTitle");
      string message = this.localize("CameraSettingsErrorIoDelaysMsg");
      MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }
    /// <threadsafe>this function does access UI directly, so can only be called from UI thread, otherwise need to implement a delegate handler to call function via Control::Invoke()</threadsafe>
    private void numericUpDownIoDelay_ValueChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        IoLineSettings ioLine = this.getIoLineSettingsByUiComponentTag(sender);
        if (ioLine != null)
        {
          // The row is found by the line name stored in the sender's Tag.
          int idx = this.findOutDelayUpDownIndexByLineName(ioLine.getLineName(), this._ioOutLineDelays);
          NumericUpDown outLineDelayCtrl = this._ioOutLineDelays[idx];
          decimal value = outLineDelayCtrl.Value;
          String ioLineName = ioLine.getLineName();
          double nLineDelayUs = Convert.ToDouble(value);
          IoLineSettings pIoLineSettings = this._cameraSettings.findIoLineSettingsByName(ioLineName);
          if (pIoLineSettings != null)
          {
            pIoLineSettings.setLineDelayUs(nLineDelayUs);
          }
          if (this.isIoUiRowConfiguredAsDelayedOutput(idx) && this.ioCountDelayedOutputsOnOtherRows(outLineDelayCtrl, this._ioOutLineDelays) > 0)
          {
            BaumerCameraControl baumer = this.getBaumerCameraControl();
            baumer.selectIoLineSource(ioLine.getLineName(), "Off");
            this._eventsEnabled = false;
            ComboBox sourceSignal = this._ioSourceSignalDropDowns[idx];
            this.reSelectSignalSourceDropDownItemAndUpdateSettings(baumer, ioLine.getLineName(), sourceSignal, this._cameraSettings);
            this._eventsEnabled = true;
            this.updateOutputDelayColorCoding(idx);
            showIoOutLineDelaySingleLineLimitError();
          }
          else
          {
            this.updateOutputDelayColorCoding(idx);
          }
        }
      }
    }
    /// <summary>
    /// Sends the inversion to the camera first, then stores it in the settings.
    /// InvalidOperationException is thrown when the settings have no entry for the line.
    /// </summary>
    private void checkBoxIoInv_CheckedChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        IoLineSettings ioLine = this.getIoLineSettingsByUiComponentTag(sender);
        if (ioLine != null)
        {
          BaumerCameraControl baumer = this.getBaumerCameraControl();
          bool bGuiValue = this.promoteToCheckBox(sender).Checked;
          if (baumer.invertIoLine(ioLine.getLineName(), bGuiValue))
          {
            String ioLineName = ioLine.getLineName();
            IoLineSettings binding = this._cameraSettings.findIoLineSettingsByName(ioLineName);
            bool bFound;
            if (binding == null)
            {
              bFound = false;
            }
            else
            {
              binding.setLineInverted(bGuiValue);
              bFound = true;
            }
            throwOnFalse(bFound, "Missing I/O -line settings for " + ioLine.getLineName());
          }
        }
      }
    }
    /// <returns>IoLineSettings object stored in the <c>Tag</c> of the UI component. <c>null</c> if argument <paramref name="sender"/> is <c>null</c>.</returns>
    private IoLineSettings getIoLineSettingsByUiComponentTag(object sender)
    {
      // Casts the sender to Control, so any sender must be a control whose Tag holds
      // IoLineSettings.
      return (sender != null) ? ((IoLineSettings)(((Control)sender).Tag)) : null;
    }
    /// <returns>UI checkbox object if argument is not <c>null</c>, <c>null</c> otherwise.</returns>
    private CheckBox promoteToCheckBox(object sender)
    {
      return (sender != null) ? ((CheckBox)sender) : null;
    }
    /// <returns>UI drop down menu object if argument is not <c>null</c>, <c>null</c> otherwise.</returns>
    private ComboBox promoteToComboBox(object sender)
    {
      return (sender != null) ? ((ComboBox)sender) : null;
    }
    /// <summary>
    /// Throws an <see cref="System.InvalidOperationException"/> if <paramref name="bReturnValue"/> is <c>false</c>.
    /// </summary>
    /// <param name="msg">Exception message description.</param>
    private void throwOnFalse(bool bReturnValue, string msg)
    {
      if (!bReturnValue)
      {
        throw new System.InvalidOperationException(msg);
      }
    }
    /// <summary>
    /// "Auxiliary sync out" drop down item selection changed function.
    /// </summary>
    private void comboBoxSyncOut_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this._eventsEnabled)
      {
        if (this._camControll != null && this._camControll.isIoAuxSyncOutSupported())
        {
          string auxSyncOut = (string)this.comboBoxSyncOut.SelectedItem.ToString();
          if (auxSyncOut.Equals("Off") == false)
          {
            String configIniValue = this.comboBoxSyncOut.Tag as string;
            if (!String.IsNullOrWhiteSpace(configIniValue) && !configIniValue.Equals("Off"))
            {
              auxSyncOut = configIniValue;
            }
          }
          if (this._camControll.setIoAuxSelectedSyncSource(auxSyncOut))
          {
            this._cameraSettings._auxSyncOutLineSource = auxSyncOut;
          }
        }
      }
    }
    private void checkBoxShowSyncDelay_CheckedChanged(object sender, EventArgs e)
    {
    }
    private void labelSignal_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// The UI event initializer determines WHO called the method
    /// </summary>
    /// <remarks>We just overload <c>FormClosing</c> because it receives the cancel flag, while the <c>FormClosed</c>-event is always 'too late' to cancel!</remarks>
    private void CameraSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (this._roiChanged && System.Windows.Forms.DialogResult.No == this._messages.showConfirmWithoutSettingRoiQuestion(this))
      {
        this._rateLimitsQuestionAnswer = DialogResult.None;
        this._closeEventSource = CameraSettingsForm.CloseEventSrc.kDialogUi;
        e.Cancel = true; // abort closing the settings window
      }
      else
      {
        if (this._rateLimitsQuestionAnswer == DialogResult.Cancel)
        {
          this._rateLimitsQuestionAnswer = DialogResult.None;
          this._closeEventSource = CameraSettingsForm.CloseEventSrc.kDialogUi;
          e.Cancel = true; // abort closing the settings window
        }

        // A user close still marked kDialogUi came from the window itself, such as the close
        // button, so it restores the opening state like Cancel.
        if (e.CloseReason == CloseReason.UserClosing && this._closeEventSource == CameraSettingsForm.CloseEventSrc.kDialogUi)
        {
          // this event generates similar result ('roll-back') than closing the window with the native (X) -close button.
          this.buttonCancel_Click(this, null);
        }
      }
    }
    /// <summary>
    /// Which control started the close; FormClosing reads it.
    /// </summary>
    private enum CloseEventSrc
    {
      kOkButton,
      kCancelButton,
      /// <remarks>the windows native close button - actually do same as the cancel operation!</remarks>
      kDialogUi
    }
    /// <summary>
    /// kDoUpdateUiValue shows the camera's frame rate in the control; kClipCameraFpsButDontUpdateUi
    /// clips the camera's rate to new limits and leaves the shown value alone.
    /// </summary>
    private enum FpsValueUpdatePolicy
    {
      kDoUpdateUiValue,
      kClipCameraFpsButDontUpdateUi
    }
  }
}
