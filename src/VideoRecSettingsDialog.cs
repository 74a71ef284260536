/*
 * Runs a modal dialog that edits the application's video recording settings and the settings for
 * deleting old files. The constructor copies the stored settings into a private working object,
 * hides options that the main configuration does not allow, and fills the controls while event
 * handling is switched off. Once `_bUiEventsEnabled` is set, each handler writes its control's
 * value into the working copy (or only marks a change) and re-runs the shared enable/disable
 * helpers. The OK handler writes everything back to the configuration, but only when something
 * changed and the pre/post buffer total is not zero. FormClosing refuses to close while that total
 * is zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using IXVAVIO;
using System.Runtime.ExceptionServices;

namespace IXVAVIO
{   
    /// <summary>
    /// A dialog form whose controls are bound by hand to a `VideoRecSettings` working copy and an
    /// `AutoDeleteSettings` object. It is built from resources by InitializeComponent and adjusted
    /// at run time according to configuration flags.
    /// </summary>
    public class VideoRecSettingsDialog : Form
    {

        /// <summary>
        /// The message bundle for localized strings; it is passed on to `UiMessages` and to the
        /// auto-delete options dialog.
        /// </summary>
        private MessageBundle _messages;
        /// <summary>
        /// The working copy that the handlers edit. It is filled from the configuration through
        /// updateFrom and handed back to the configuration only in buttonOk_Click.
        /// </summary>
        private VideoRecSettings _settings;
        /// <summary>
        /// Loaded once in the constructor and shared with the `AutoFileDeleteOptions` dialog, which
        /// may change it. Its enable flag and rate are saved only on this dialog's OK.
        /// </summary>
        private AutoDeleteSettings _adsSettings;
        /// <summary>
        /// The index of the format entry last applied to `_settings`. Choosing the same entry again
        /// is not counted as a change.
        /// </summary>
        private int _idxOfSelected;
        /// <summary>
        /// Equals the configuration flag that allows the RAM ring-buffer option. When it is false,
        /// the ring controls are taken out of the panel and the enable helpers skip them.
        /// </summary>
        private bool _bRamRingOptionEnabled;
        /// <summary>
        /// Equals the configuration flag that allows the RAM pre/post trigger option. When it is
        /// false, the radio and `panelBufferT` are taken out of the panel.
        /// </summary>
        private bool _bRamPrePostEnabled;
        /// <summary>
        /// Stays false while the constructor assigns control values, so the change events those
        /// assignments raise do not write into `_settings` or set `_settingsChanged`.
        /// </summary>
        private bool _bUiEventsEnabled;
        /// <summary>
        /// Set by any user edit. buttonOk_Click saves nothing while it is false.
        /// </summary>
        private bool _settingsChanged;
        /// <summary>
        /// A snapshot, taken at open, of whether RAM auto-save with restart looping was already
        /// possible. It is compared on OK to decide whether to show the usage hint.
        /// </summary>
        private bool _bRamAutoSaveRecLoopingPossible;  
        /// <summary>
        /// The container that owns the tooltip component. disposeComponents disposes it.
        /// </summary>
        private IContainer components;
        private Label label1;
        private ComboBox comboBoxImgFormat;
        private Label label2;
        private Button buttonBrowse;
        private Button buttonOk;
        private Button buttonCancel;
        private Label labelVideoPath;
        private GroupBox groupBox1;
        private Label labelTopHorizLine;
        private GroupBox groupBoxCapture;
        private Label label4;
        private NumericUpDown numericFrameSkip;
        private NumericUpDown numericMaxFrames;
        private Label label5;
        private ToolTip toolTip1;
        private CheckBox checkBoxNoDrawing;
        private CheckBox checkBoxCaptureRAM;
        private RadioButton radioButtonRamAsRingBuffer;
        private RadioButton radioButtonRamUntilMaxLimit;
        private RadioButton radioButtonRamPrePostTriggerBuffers;
        private Label labelBufferingSec;
        private Label labelBufferingTime;
        private NumericUpDown numericUpDownBufferingTime;
        private CheckBox checkBoxAutoSaveWhenCaptureComplete;
        private Panel panelRamRadios;
        private Panel panelBufferT;
        private Panel panel1;
        private Panel panel2;
        private Label labelBufferingSecT2;
        private NumericUpDown numericUpDownBufferingTimeT2;
        private Label labelBufferingTimeT2;
        private ComboBox comboBoxDynRange;
        private Label label6;
        private CheckBox checkBoxFileUserID;
        private CheckBox checkBoxFileTag;
        private CheckBox checkBoxFolderUserID;
        private CheckBox checkBoxFolderTag;
        private Label labelFileNaming;
        private Label labelFolderNaming;
        private CheckBox checkBoxSubFolders;
        private PictureBox pictureBox2;
        private Label labelSecContRing;
        private NumericUpDown numericUpDownContRingTime;
        private CheckBox checkBoxBurnGrid;
        private Label labelSaveGrid;
        private GroupBox groupBoxDeleteOld;
        private Label labelFilesSec;
        private Button buttonDeleteOptions;
        private NumericUpDown numericUpDownDeleteRate;
        private CheckBox checkBoxDeleteEnabled;
        private Label labelFileNamingNote;
        private CheckBox checkBoxBurnTimes;
        private Label labelSaveTimes;
        private CheckBox checkBoxRamAutoStartRecording;
        private PictureBox pictureBox1;

        /// <summary>
        /// Builds the dialog and loads the stored values. If any step throws, the form is disposed
        /// before the exception is rethrown, so the caller never receives a half-built dialog.
        /// </summary>
        public VideoRecSettingsDialog(MessageBundle pBundle)
        {
            try
            {
                _messages = pBundle;
                _idxOfSelected = 0;
                _settingsChanged = false; 
                // Events stay off until the end of the constructor. Every programmatic assignment
                // below fires a change handler, and those handlers must be ignored.
                _bUiEventsEnabled = false;

                InitializeComponent();
                // This runs after InitializeComponent because the spinner controls exist only from
                // then on.
                initNumericUpDownMouseWheelScrollHandlers();

                AppConfig mainConfig = Configuration.getMainConfiguration();
                // The auto-delete controls get their values even if the next step removes their
                // group. buttonOk_Click reads them only when the same flag is on.
                _adsSettings = loadAndInitAutoDeleteSettings(mainConfig);
                // The default is false, so a missing configuration entry hides the auto-delete
                // group.
                if(!mainConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_OLD_FILES_DELETE, false))
                {
                    removeAutoDeleteSettingsUi();
                }
                
                byte allowedRamRingOptionFlag = ((true == mainConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_RAM_RING_BUFFER_OPTION, false)) ? (byte)1 : (byte)0);
                // This ends up equal to the configuration flag, which defaults to false.
                _bRamRingOptionEnabled = (1 == allowedRamRingOptionFlag);

                byte allowedRamPrePostOptionFlag = ((true == mainConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_RAM_PRE_POST_BUFFER_OPTION, false)) ? (byte)1 : (byte)0);
                _bRamPrePostEnabled = (1 == allowedRamPrePostOptionFlag);
                // Entered when at least one RAM option is disallowed. The remaining controls are
                // moved up into the rows that the removed controls leave free.
                if (false == _bRamRingOptionEnabled || 0 == allowedRamPrePostOptionFlag)
                {
                    // partial or complete hide
                    // avoid layout problems of radio buttons and their respecive panels
                    Point ringBufferRadioLoc = radioButtonRamAsRingBuffer.Location;
                    // The original Y positions are captured before anything moves; they serve as
                    // the target rows for the controls that shift up.
                    int    ringBufferTimeRadioY = ringBufferRadioLoc.Y;
                    Point prePostRadioLoc = radioButtonRamPrePostTriggerBuffers.Location;
                    int prePostRadioY = prePostRadioLoc.Y;
                    // Layout is suspended on the group, the panel and the form so that the
                    // removals and moves apply together. It is resumed in reverse order below.
                    groupBoxCapture.SuspendLayout();
                    panelRamRadios.SuspendLayout();
                    SuspendLayout();

                    if (false == _bRamRingOptionEnabled)
                    {
                        // Removes the ring radio along with its seconds spinner and label. These
                        // controls keep existing and are still read by the state helpers.
                        panelRamRadios.Controls.Remove(radioButtonRamAsRingBuffer);
                        panelRamRadios.Controls.Remove(numericUpDownContRingTime);
                        panelRamRadios.Controls.Remove(labelSecContRing);
                    }
                    if (false == _bRamPrePostEnabled)
                    {
                        // `panelBufferT` holds both pre and post buffer spinners and their labels,
                        // so removing it hides all of them.
                        panelRamRadios.Controls.Remove(radioButtonRamPrePostTriggerBuffers);
                        panelRamRadios.Controls.Remove(panelBufferT);
                    }
                    else
                    {
                        // move up
                        Point loc5 = radioButtonRamPrePostTriggerBuffers.Location;
                        // This branch runs only when the ring option is off and pre/post is on, so
                        // the pre/post radio takes over the ring radio's row. For example, ring at
                        // Y=40 and pre/post at Y=70 gives an offset of 30: the radio moves to 40
                        // and its panel and the auto-save box each move up 30.
                        int diffOffsetY = (loc5.Y - ringBufferTimeRadioY);
                        Point loc4 = radioButtonRamPrePostTriggerBuffers.Location;
                        Point loc3 = this.radioButtonRamPrePostTriggerBuffers.Location;
                        Point loc2 = new Point(loc3.X, loc4.Y - diffOffsetY);
                        radioButtonRamPrePostTriggerBuffers.Location = loc2;
                        Point loc1 = panelBufferT.Location;
                        Point loc0 = new Point(loc1.X, loc1.Y - diffOffsetY);
                        panelBufferT.Location = loc0;

                        // auto save
                        Point loc7 = checkBoxAutoSaveWhenCaptureComplete.Location;
                        Point loc6 = checkBoxAutoSaveWhenCaptureComplete.Location;
                        Point loc = new Point(loc6.X, (loc7.Y - diffOffsetY));
                        checkBoxAutoSaveWhenCaptureComplete.Location = loc;
                    }

                    // move up
                    if(false == _bRamRingOptionEnabled &&
                       false == _bRamPrePostEnabled)
                    {
                        Point loc = checkBoxAutoSaveWhenCaptureComplete.Location;
                        Point loc2 = new Point(loc.X, ringBufferTimeRadioY);
                        checkBoxAutoSaveWhenCaptureComplete.Location = loc2;
                        Point loc0 = checkBoxRamAutoStartRecording.Location;
                        Point loc1 = new Point(loc0.X, ringBufferTimeRadioY);
                        checkBoxRamAutoStartRecording.Location = loc1;
                    }
                    else if (true == _bRamRingOptionEnabled &&
                             false == _bRamPrePostEnabled)
                    {
                        Point loc = checkBoxAutoSaveWhenCaptureComplete.Location;
                        Point loc2 = new Point(loc.X, prePostRadioY);
                        checkBoxAutoSaveWhenCaptureComplete.Location = loc2;
                    }

                    // Layout is resumed from the innermost container outwards so that the moved
                    // positions are applied once.
                    panelRamRadios.ResumeLayout(false);
                    panelRamRadios.PerformLayout();
                    groupBoxCapture.ResumeLayout(false);
                    groupBoxCapture.PerformLayout();
                    ResumeLayout(false);
                    PerformLayout();
                }

                decimal minFrames  = new decimal(0);
                // The ranges must be set before the values are assigned below, because
                // NumericUpDown throws ArgumentOutOfRangeException for a value outside
                // Minimum..Maximum.
                numericMaxFrames.Minimum = minFrames;
                // 4,000,000,000 stays below UInt32.MaxValue (4,294,967,295), so the
                // Decimal.ToUInt32 call in numericMaxFrames_ValueChanged cannot overflow.
                decimal maxFrames  = new decimal(4000000000u);
                numericMaxFrames.Maximum = maxFrames;
                // The frame skip runs from 1 to 1000.
                decimal minSkip    = new decimal(1);
                numericFrameSkip.Minimum = minSkip;
                decimal maxSkip    = new decimal(1000);
                numericFrameSkip.Maximum = maxSkip;

                VideoRecSettings videoRecSettings = mainConfig.getVideoRecSettings();

                _settings = new VideoRecSettings();
                // The edits go to a separate object, so the configuration's own settings are
                // untouched until OK.
                _settings.updateFrom(videoRecSettings);
                // Records whether looping was possible before any edit; see
                // conditionallyShowRamRecordInfiniteLoopStartStopUsageHint.
                _bRamAutoSaveRecLoopingPossible = _settings.isRamRecordSaveReStartLoopingPossible();
                if( !mainConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_WEBM_VIDEO, false) )
                {
                    // The WebM entry is found by matching the first word of each combo item
                    // against this name. The list must contain such an entry for RemoveAt to get a
                    // valid index.
                    string webmFormatName = Module1.GetVideoContainerName( VideoFormat.kVp8VideoInWebM );  
                    int idxAtRemove = findMatchingFormat( webmFormatName );
                    comboBoxImgFormat.Items.RemoveAt(idxAtRemove);
                }
                labelVideoPath.Text = _settings.getBasePath();
                // The stored format matches the first word of an item; for example, an item
                // reading "tif files" has the prefix "tif".
                int idxMatchingFormat = findMatchingFormat( _settings.getMediaFormat() );
                comboBoxImgFormat.SelectedIndex = idxMatchingFormat;
                // Assigning SelectedIndex raises SelectedIndexChanged, but the handler is still
                // off. Recording the index here means only a different choice later counts as a
                // change.
                _idxOfSelected = idxMatchingFormat;

                // The handlers of these naming boxes only mark a change. Their values are copied
                // into `_settings` in buttonOk_Click.
                checkBoxSubFolders.Checked = _settings.createSubDirs();
                checkBoxFileTag.Checked = _settings.includeTagInFilenames(); 
                checkBoxFileUserID.Checked = _settings.includeUserIdInFilenames();
                checkBoxFolderTag.Checked = _settings.includeTagInSubDirNames();
                checkBoxFolderUserID.Checked = _settings.includeUserIdInSubDirNames();
                // Without calibration permission, the user-ID boxes are hidden. Their Checked
                // values are still saved on OK.
                setCalibrationRelatedOptionsVisibility(mainConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_CALIBRATION, false));

                // If a stored value lies outside a spinner's range, the assignment throws and the
                // constructor's catch disposes the form.
                decimal maxFramesValue = Convert.ToDecimal(_settings.getMaxFrames());
                decimal frameSkipValue = Convert.ToDecimal(_settings.getFrameSkip());
                numericMaxFrames.Value  = maxFramesValue;
                numericFrameSkip.Value  = frameSkipValue;
                checkBoxNoDrawing.Checked = _settings.noDrawingWhileRecording();
                checkBoxBurnGrid.Checked = _settings.isSaveGuideLinesWithImages();
                checkBoxBurnTimes.Checked = _settings.isSaveTimeStampsWithImages();
                checkBoxCaptureRAM.Checked = _settings.captureToRAM();
                // Hides the grid option and pulls the horizontal line up by the checkbox's height
                // to close the gap.
                if(false == mainConfig.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_XY_GRID_LINES, false))
                {
                    checkBoxBurnGrid.Visible = false;
                    labelSaveGrid.Visible = false;
                    Size sizeGrid = checkBoxBurnGrid.ClientSize;
                    labelTopHorizLine.Top = labelTopHorizLine.Top - sizeGrid.Height;
                }
                // The order matters. The radios' Enabled state is set first, then
                // initRamBufferOptions checks the right radio and assigns the tags, and only then
                // can the two update helpers read those Checked and Enabled states.
                setRamBufferRadioButtonOptionsEnabled(checkBoxCaptureRAM.Checked);
                initRamBufferOptions(_settings);
                updateMaxFramesEnableDisableState();  
                updateRamSaveOptionsEnabledState();

                comboBoxImgFormat.Focus();
                // Called after the format is selected, because the dynamic range box is enabled
                // only for some formats.
                updateDynamicRangeComboBox();
                updateDetailedNamingNote();
                // From here on, control changes count as user edits.
                _bUiEventsEnabled = true;
            }
            catch (System.Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Attaches the same wheel handler to every spinner, so the wheel scrolls the form instead
        /// of changing a spinner's value.
        /// </summary>
        private void initNumericUpDownMouseWheelScrollHandlers()
        {
            MouseEventHandler handler = preventMouseWheelScroll;
            numericFrameSkip.MouseWheel += handler;
            numericMaxFrames.MouseWheel += handler;
            numericUpDownBufferingTime.MouseWheel += handler;
            numericUpDownBufferingTimeT2.MouseWheel += handler;
            numericUpDownContRingTime.MouseWheel += handler;
            numericUpDownDeleteRate.MouseWheel += handler;
        }

        /// <summary>
        /// When disposing, the component container is released first. The finally block still runs
        /// the base disposal if that step throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    disposeComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }


        /// <summary>
        /// Disposes the tooltip's container. The null check covers a container that was never
        /// created.
        /// </summary>
        private void disposeComponents()
        {
            IContainer components = this.components;
            if ((components != null))
            {
                components.Dispose();
            }
        }


        /// <summary>
        /// Creates every control, applies layout and text from the form's resources, and wires the
        /// event handlers. `panel2` holds most of the controls, `groupBoxCapture` holds
        /// `panelRamRadios`, and that panel holds `panelBufferT`. The defaults set here include the
        /// folder-tag and subfolder boxes checked, a ring time of 1..300, pre/post buffer times up
        /// to 300 (NumericUpDown's default minimum is 0), and a delete rate of 1..50.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VideoRecSettingsDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxImgFormat = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelVideoPath = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelFileNamingNote = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.checkBoxFileUserID = new System.Windows.Forms.CheckBox();
            this.checkBoxFileTag = new System.Windows.Forms.CheckBox();
            this.checkBoxFolderUserID = new System.Windows.Forms.CheckBox();
            this.checkBoxFolderTag = new System.Windows.Forms.CheckBox();
            this.labelFileNaming = new System.Windows.Forms.Label();
            this.labelFolderNaming = new System.Windows.Forms.Label();
            this.checkBoxSubFolders = new System.Windows.Forms.CheckBox();
            this.labelTopHorizLine = new System.Windows.Forms.Label();
            this.groupBoxCapture = new System.Windows.Forms.GroupBox();
            this.checkBoxCaptureRAM = new System.Windows.Forms.CheckBox();
            this.checkBoxNoDrawing = new System.Windows.Forms.CheckBox();
            this.numericFrameSkip = new System.Windows.Forms.NumericUpDown();
            this.numericMaxFrames = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.panelRamRadios = new System.Windows.Forms.Panel();
            this.checkBoxRamAutoStartRecording = new System.Windows.Forms.CheckBox();
            this.labelSecContRing = new System.Windows.Forms.Label();
            this.numericUpDownContRingTime = new System.Windows.Forms.NumericUpDown();
            this.checkBoxAutoSaveWhenCaptureComplete = new System.Windows.Forms.CheckBox();
            this.radioButtonRamUntilMaxLimit = new System.Windows.Forms.RadioButton();
            this.radioButtonRamAsRingBuffer = new System.Windows.Forms.RadioButton();
            this.radioButtonRamPrePostTriggerBuffers = new System.Windows.Forms.RadioButton();
            this.panelBufferT = new System.Windows.Forms.Panel();
            this.labelBufferingSecT2 = new System.Windows.Forms.Label();
            this.numericUpDownBufferingTimeT2 = new System.Windows.Forms.NumericUpDown();
            this.labelBufferingTimeT2 = new System.Windows.Forms.Label();
            this.labelBufferingSec = new System.Windows.Forms.Label();
            this.labelBufferingTime = new System.Windows.Forms.Label();
            this.numericUpDownBufferingTime = new System.Windows.Forms.NumericUpDown();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.checkBoxBurnGrid = new System.Windows.Forms.CheckBox();
            this.checkBoxDeleteEnabled = new System.Windows.Forms.CheckBox();
            this.numericUpDownDeleteRate = new System.Windows.Forms.NumericUpDown();
            this.checkBoxBurnTimes = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelSaveTimes = new System.Windows.Forms.Label();
            this.groupBoxDeleteOld = new System.Windows.Forms.GroupBox();
            this.labelFilesSec = new System.Windows.Forms.Label();
            this.buttonDeleteOptions = new System.Windows.Forms.Button();
            this.labelSaveGrid = new System.Windows.Forms.Label();
            this.comboBoxDynRange = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBoxCapture.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericFrameSkip)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMaxFrames)).BeginInit();
            this.panelRamRadios.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownContRingTime)).BeginInit();
            this.panelBufferT.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBufferingTimeT2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBufferingTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeleteRate)).BeginInit();
            this.panel2.SuspendLayout();
            this.groupBoxDeleteOld.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxImgFormat
            // 
            this.comboBoxImgFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxImgFormat.FormattingEnabled = true;
            this.comboBoxImgFormat.Items.AddRange(new object[] {
            resources.GetString("comboBoxImgFormat.Items"),
            resources.GetString("comboBoxImgFormat.Items1"),
            resources.GetString("comboBoxImgFormat.Items2"),
            resources.GetString("comboBoxImgFormat.Items3"),
            resources.GetString("comboBoxImgFormat.Items4")});
            resources.ApplyResources(this.comboBoxImgFormat, "comboBoxImgFormat");
            this.comboBoxImgFormat.Name = "comboBoxImgFormat";
            this.comboBoxImgFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxImgFormat_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelVideoPath
            // 
            this.labelVideoPath.AutoEllipsis = true;
            this.labelVideoPath.BackColor = System.Drawing.SystemColors.ControlLight;
            this.labelVideoPath.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelVideoPath, "labelVideoPath");
            this.labelVideoPath.Name = "labelVideoPath";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelFileNamingNote);
            this.groupBox1.Controls.Add(this.pictureBox2);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.checkBoxFileUserID);
            this.groupBox1.Controls.Add(this.checkBoxFileTag);
            this.groupBox1.Controls.Add(this.checkBoxFolderUserID);
            this.groupBox1.Controls.Add(this.checkBoxFolderTag);
            this.groupBox1.Controls.Add(this.labelFileNaming);
            this.groupBox1.Controls.Add(this.labelFolderNaming);
            this.groupBox1.Controls.Add(this.checkBoxSubFolders);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // labelFileNamingNote
            // 
            resources.ApplyResources(this.labelFileNamingNote, "labelFileNamingNote");
            this.labelFileNamingNote.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelFileNamingNote.Name = "labelFileNamingNote";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // checkBoxFileUserID
            // 
            resources.ApplyResources(this.checkBoxFileUserID, "checkBoxFileUserID");
            this.checkBoxFileUserID.Name = "checkBoxFileUserID";
            this.checkBoxFileUserID.UseVisualStyleBackColor = true;
            this.checkBoxFileUserID.CheckedChanged += new System.EventHandler(this.checkBoxFileUserID_CheckedChanged);
            // 
            // checkBoxFileTag
            // 
            resources.ApplyResources(this.checkBoxFileTag, "checkBoxFileTag");
            this.checkBoxFileTag.Name = "checkBoxFileTag";
            this.checkBoxFileTag.UseVisualStyleBackColor = true;
            this.checkBoxFileTag.CheckedChanged += new System.EventHandler(this.checkBoxFileTag_CheckedChanged);
            // 
            // checkBoxFolderUserID
            // 
            resources.ApplyResources(this.checkBoxFolderUserID, "checkBoxFolderUserID");
            this.checkBoxFolderUserID.Name = "checkBoxFolderUserID";
            this.checkBoxFolderUserID.UseVisualStyleBackColor = true;
            this.checkBoxFolderUserID.CheckedChanged += new System.EventHandler(this.checkBoxFolderUserID_CheckedChanged);
            // 
            // checkBoxFolderTag
            // 
            resources.ApplyResources(this.checkBoxFolderTag, "checkBoxFolderTag");
            this.checkBoxFolderTag.Checked = true;
            this.checkBoxFolderTag.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFolderTag.Name = "checkBoxFolderTag";
            this.checkBoxFolderTag.UseVisualStyleBackColor = true;
            this.checkBoxFolderTag.CheckedChanged += new System.EventHandler(this.checkBoxFolderTag_CheckedChanged);
            // 
            // labelFileNaming
            // 
            resources.ApplyResources(this.labelFileNaming, "labelFileNaming");
            this.labelFileNaming.Name = "labelFileNaming";
            // 
            // labelFolderNaming
            // 
            resources.ApplyResources(this.labelFolderNaming, "labelFolderNaming");
            this.labelFolderNaming.Name = "labelFolderNaming";
            // 
            // checkBoxSubFolders
            // 
            resources.ApplyResources(this.checkBoxSubFolders, "checkBoxSubFolders");
            this.checkBoxSubFolders.Checked = true;
            this.checkBoxSubFolders.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSubFolders.Name = "checkBoxSubFolders";
            this.toolTip1.SetToolTip(this.checkBoxSubFolders, resources.GetString("checkBoxSubFolders.ToolTip"));
            this.checkBoxSubFolders.UseVisualStyleBackColor = true;
            this.checkBoxSubFolders.CheckedChanged += new System.EventHandler(this.checkBoxSubFolders_CheckedChanged);
            // 
            // labelTopHorizLine
            // 
            resources.ApplyResources(this.labelTopHorizLine, "labelTopHorizLine");
            this.labelTopHorizLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelTopHorizLine.Name = "labelTopHorizLine";
            // 
            // groupBoxCapture
            // 
            resources.ApplyResources(this.groupBoxCapture, "groupBoxCapture");
            this.groupBoxCapture.Controls.Add(this.checkBoxCaptureRAM);
            this.groupBoxCapture.Controls.Add(this.checkBoxNoDrawing);
            this.groupBoxCapture.Controls.Add(this.numericFrameSkip);
            this.groupBoxCapture.Controls.Add(this.numericMaxFrames);
            this.groupBoxCapture.Controls.Add(this.label5);
            this.groupBoxCapture.Controls.Add(this.label4);
            this.groupBoxCapture.Controls.Add(this.panelRamRadios);
            this.groupBoxCapture.Name = "groupBoxCapture";
            this.groupBoxCapture.TabStop = false;
            // 
            // checkBoxCaptureRAM
            // 
            resources.ApplyResources(this.checkBoxCaptureRAM, "checkBoxCaptureRAM");
            this.checkBoxCaptureRAM.Name = "checkBoxCaptureRAM";
            this.toolTip1.SetToolTip(this.checkBoxCaptureRAM, resources.GetString("checkBoxCaptureRAM.ToolTip"));
            this.checkBoxCaptureRAM.UseVisualStyleBackColor = true;
            this.checkBoxCaptureRAM.CheckedChanged += new System.EventHandler(this.checkBoxCaptureRAM_CheckedChanged);
            // 
            // checkBoxNoDrawing
            // 
            resources.ApplyResources(this.checkBoxNoDrawing, "checkBoxNoDrawing");
            this.checkBoxNoDrawing.Name = "checkBoxNoDrawing";
            this.toolTip1.SetToolTip(this.checkBoxNoDrawing, resources.GetString("checkBoxNoDrawing.ToolTip"));
            this.checkBoxNoDrawing.UseVisualStyleBackColor = true;
            this.checkBoxNoDrawing.CheckedChanged += new System.EventHandler(this.checkBoxNoDrawing_CheckedChanged);
            // 
            // numericFrameSkip
            // 
            resources.ApplyResources(this.numericFrameSkip, "numericFrameSkip");
            this.numericFrameSkip.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericFrameSkip.Name = "numericFrameSkip";
            this.toolTip1.SetToolTip(this.numericFrameSkip, resources.GetString("numericFrameSkip.ToolTip"));
            this.numericFrameSkip.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericFrameSkip.ValueChanged += new System.EventHandler(this.numericFrameSkip_ValueChanged);
            // 
            // numericMaxFrames
            // 
            resources.ApplyResources(this.numericMaxFrames, "numericMaxFrames");
            this.numericMaxFrames.Name = "numericMaxFrames";
            this.toolTip1.SetToolTip(this.numericMaxFrames, resources.GetString("numericMaxFrames.ToolTip"));
            this.numericMaxFrames.ValueChanged += new System.EventHandler(this.numericMaxFrames_ValueChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // panelRamRadios
            // 
            resources.ApplyResources(this.panelRamRadios, "panelRamRadios");
            this.panelRamRadios.BackColor = System.Drawing.SystemColors.Control;
            this.panelRamRadios.Controls.Add(this.checkBoxRamAutoStartRecording);
            this.panelRamRadios.Controls.Add(this.labelSecContRing);
            this.panelRamRadios.Controls.Add(this.numericUpDownContRingTime);
            this.panelRamRadios.Controls.Add(this.checkBoxAutoSaveWhenCaptureComplete);
            this.panelRamRadios.Controls.Add(this.radioButtonRamUntilMaxLimit);
            this.panelRamRadios.Controls.Add(this.radioButtonRamAsRingBuffer);
            this.panelRamRadios.Controls.Add(this.radioButtonRamPrePostTriggerBuffers);
            this.panelRamRadios.Controls.Add(this.panelBufferT);
            this.panelRamRadios.Name = "panelRamRadios";
            // 
            // checkBoxRamAutoStartRecording
            // 
            resources.ApplyResources(this.checkBoxRamAutoStartRecording, "checkBoxRamAutoStartRecording");
            this.checkBoxRamAutoStartRecording.Name = "checkBoxRamAutoStartRecording";
            this.toolTip1.SetToolTip(this.checkBoxRamAutoStartRecording, resources.GetString("checkBoxRamAutoStartRecording.ToolTip"));
            this.checkBoxRamAutoStartRecording.UseVisualStyleBackColor = true;
            this.checkBoxRamAutoStartRecording.CheckedChanged += new System.EventHandler(this.checkBoxRamAutoStartRecording_CheckedChanged);
            // 
            // labelSecContRing
            // 
            resources.ApplyResources(this.labelSecContRing, "labelSecContRing");
            this.labelSecContRing.Name = "labelSecContRing";
            // 
            // numericUpDownContRingTime
            // 
            resources.ApplyResources(this.numericUpDownContRingTime, "numericUpDownContRingTime");
            this.numericUpDownContRingTime.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.numericUpDownContRingTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownContRingTime.Name = "numericUpDownContRingTime";
            this.toolTip1.SetToolTip(this.numericUpDownContRingTime, resources.GetString("numericUpDownContRingTime.ToolTip"));
            this.numericUpDownContRingTime.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownContRingTime.ValueChanged += new System.EventHandler(this.numericUpDownContRingTime_ValueChanged);
            // 
            // checkBoxAutoSaveWhenCaptureComplete
            // 
            resources.ApplyResources(this.checkBoxAutoSaveWhenCaptureComplete, "checkBoxAutoSaveWhenCaptureComplete");
            this.checkBoxAutoSaveWhenCaptureComplete.Name = "checkBoxAutoSaveWhenCaptureComplete";
            this.toolTip1.SetToolTip(this.checkBoxAutoSaveWhenCaptureComplete, resources.GetString("checkBoxAutoSaveWhenCaptureComplete.ToolTip"));
            this.checkBoxAutoSaveWhenCaptureComplete.UseVisualStyleBackColor = true;
            this.checkBoxAutoSaveWhenCaptureComplete.CheckedChanged += new System.EventHandler(this.checkBoxAutoSaveWhenCaptureComplete_CheckedChanged);
            // 
            // radioButtonRamUntilMaxLimit
            // 
            resources.ApplyResources(this.radioButtonRamUntilMaxLimit, "radioButtonRamUntilMaxLimit");
            this.radioButtonRamUntilMaxLimit.Name = "radioButtonRamUntilMaxLimit";
            this.radioButtonRamUntilMaxLimit.TabStop = true;
            this.toolTip1.SetToolTip(this.radioButtonRamUntilMaxLimit, resources.GetString("radioButtonRamUntilMaxLimit.ToolTip"));
            this.radioButtonRamUntilMaxLimit.UseVisualStyleBackColor = true;
            this.radioButtonRamUntilMaxLimit.CheckedChanged += new System.EventHandler(this.radioButtonRamUntilMaxLimit_CheckedChanged);
            // 
            // radioButtonRamAsRingBuffer
            // 
            resources.ApplyResources(this.radioButtonRamAsRingBuffer, "radioButtonRamAsRingBuffer");
            this.radioButtonRamAsRingBuffer.Name = "radioButtonRamAsRingBuffer";
            this.radioButtonRamAsRingBuffer.TabStop = true;
            this.toolTip1.SetToolTip(this.radioButtonRamAsRingBuffer, resources.GetString("radioButtonRamAsRingBuffer.ToolTip"));
            this.radioButtonRamAsRingBuffer.UseVisualStyleBackColor = true;
            this.radioButtonRamAsRingBuffer.CheckedChanged += new System.EventHandler(this.radioButtonRamAsRingBuffer_CheckedChanged);
            // 
            // radioButtonRamPrePostTriggerBuffers
            // 
            resources.ApplyResources(this.radioButtonRamPrePostTriggerBuffers, "radioButtonRamPrePostTriggerBuffers");
            this.radioButtonRamPrePostTriggerBuffers.Name = "radioButtonRamPrePostTriggerBuffers";
            this.radioButtonRamPrePostTriggerBuffers.TabStop = true;
            this.toolTip1.SetToolTip(this.radioButtonRamPrePostTriggerBuffers, resources.GetString("radioButtonRamPrePostTriggerBuffers.ToolTip"));
            this.radioButtonRamPrePostTriggerBuffers.UseVisualStyleBackColor = true;
            this.radioButtonRamPrePostTriggerBuffers.CheckedChanged += new System.EventHandler(this.radioButtonRamPrePostTriggerBuffers_CheckedChanged);
            // 
            // panelBufferT
            // 
            resources.ApplyResources(this.panelBufferT, "panelBufferT");
            this.panelBufferT.BackColor = System.Drawing.SystemColors.Control;
            this.panelBufferT.Controls.Add(this.labelBufferingSecT2);
            this.panelBufferT.Controls.Add(this.numericUpDownBufferingTimeT2);
            this.panelBufferT.Controls.Add(this.labelBufferingTimeT2);
            this.panelBufferT.Controls.Add(this.labelBufferingSec);
            this.panelBufferT.Controls.Add(this.labelBufferingTime);
            this.panelBufferT.Controls.Add(this.numericUpDownBufferingTime);
            this.panelBufferT.Name = "panelBufferT";
            // 
            // labelBufferingSecT2
            // 
            resources.ApplyResources(this.labelBufferingSecT2, "labelBufferingSecT2");
            this.labelBufferingSecT2.Name = "labelBufferingSecT2";
            // 
            // numericUpDownBufferingTimeT2
            // 
            resources.ApplyResources(this.numericUpDownBufferingTimeT2, "numericUpDownBufferingTimeT2");
            this.numericUpDownBufferingTimeT2.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.numericUpDownBufferingTimeT2.Name = "numericUpDownBufferingTimeT2";
            this.toolTip1.SetToolTip(this.numericUpDownBufferingTimeT2, resources.GetString("numericUpDownBufferingTimeT2.ToolTip"));
            this.numericUpDownBufferingTimeT2.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownBufferingTimeT2.ValueChanged += new System.EventHandler(this.numericUpDownBufferingTimeT2_ValueChanged);
            // 
            // labelBufferingTimeT2
            // 
            resources.ApplyResources(this.labelBufferingTimeT2, "labelBufferingTimeT2");
            this.labelBufferingTimeT2.Name = "labelBufferingTimeT2";
            // 
            // labelBufferingSec
            // 
            resources.ApplyResources(this.labelBufferingSec, "labelBufferingSec");
            this.labelBufferingSec.Name = "labelBufferingSec";
            // 
            // labelBufferingTime
            // 
            resources.ApplyResources(this.labelBufferingTime, "labelBufferingTime");
            this.labelBufferingTime.Name = "labelBufferingTime";
            // 
            // numericUpDownBufferingTime
            // 
            resources.ApplyResources(this.numericUpDownBufferingTime, "numericUpDownBufferingTime");
            this.numericUpDownBufferingTime.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.numericUpDownBufferingTime.Name = "numericUpDownBufferingTime";
            this.toolTip1.SetToolTip(this.numericUpDownBufferingTime, resources.GetString("numericUpDownBufferingTime.ToolTip"));
            this.numericUpDownBufferingTime.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownBufferingTime.ValueChanged += new System.EventHandler(this.numericUpDownBufferingTime_ValueChanged);
            // 
            // checkBoxBurnGrid
            // 
            resources.ApplyResources(this.checkBoxBurnGrid, "checkBoxBurnGrid");
            this.checkBoxBurnGrid.Name = "checkBoxBurnGrid";
            this.toolTip1.SetToolTip(this.checkBoxBurnGrid, resources.GetString("checkBoxBurnGrid.ToolTip"));
            this.checkBoxBurnGrid.UseVisualStyleBackColor = true;
            this.checkBoxBurnGrid.CheckedChanged += new System.EventHandler(this.checkBoxBurnGrid_CheckedChanged);
            // 
            // checkBoxDeleteEnabled
            // 
            resources.ApplyResources(this.checkBoxDeleteEnabled, "checkBoxDeleteEnabled");
            this.checkBoxDeleteEnabled.Name = "checkBoxDeleteEnabled";
            this.toolTip1.SetToolTip(this.checkBoxDeleteEnabled, resources.GetString("checkBoxDeleteEnabled.ToolTip"));
            this.checkBoxDeleteEnabled.UseVisualStyleBackColor = true;
            this.checkBoxDeleteEnabled.CheckedChanged += new System.EventHandler(this.checkBoxDeleteEnabled_CheckedChanged);
            // 
            // numericUpDownDeleteRate
            // 
            resources.ApplyResources(this.numericUpDownDeleteRate, "numericUpDownDeleteRate");
            this.numericUpDownDeleteRate.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numericUpDownDeleteRate.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownDeleteRate.Name = "numericUpDownDeleteRate";
            this.toolTip1.SetToolTip(this.numericUpDownDeleteRate, resources.GetString("numericUpDownDeleteRate.ToolTip"));
            this.numericUpDownDeleteRate.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownDeleteRate.ValueChanged += new System.EventHandler(this.numericUpDownDeleteRate_ValueChanged);
            // 
            // checkBoxBurnTimes
            // 
            resources.ApplyResources(this.checkBoxBurnTimes, "checkBoxBurnTimes");
            this.checkBoxBurnTimes.Name = "checkBoxBurnTimes";
            this.toolTip1.SetToolTip(this.checkBoxBurnTimes, resources.GetString("checkBoxBurnTimes.ToolTip"));
            this.checkBoxBurnTimes.UseVisualStyleBackColor = true;
            this.checkBoxBurnTimes.CheckedChanged += new System.EventHandler(this.checkBoxBurnTimes_CheckedChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Controls.Add(this.checkBoxBurnTimes);
            this.panel2.Controls.Add(this.labelSaveTimes);
            this.panel2.Controls.Add(this.buttonCancel);
            this.panel2.Controls.Add(this.buttonOk);
            this.panel2.Controls.Add(this.groupBoxDeleteOld);
            this.panel2.Controls.Add(this.checkBoxBurnGrid);
            this.panel2.Controls.Add(this.labelSaveGrid);
            this.panel2.Controls.Add(this.comboBoxDynRange);
            this.panel2.Controls.Add(this.label6);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.labelTopHorizLine);
            this.panel2.Controls.Add(this.groupBoxCapture);
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Controls.Add(this.comboBoxImgFormat);
            this.panel2.Controls.Add(this.buttonBrowse);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.labelVideoPath);
            this.panel2.Name = "panel2";
            // 
            // labelSaveTimes
            // 
            resources.ApplyResources(this.labelSaveTimes, "labelSaveTimes");
            this.labelSaveTimes.Name = "labelSaveTimes";
            // 
            // groupBoxDeleteOld
            // 
            this.groupBoxDeleteOld.Controls.Add(this.labelFilesSec);
            this.groupBoxDeleteOld.Controls.Add(this.buttonDeleteOptions);
            this.groupBoxDeleteOld.Controls.Add(this.numericUpDownDeleteRate);
            this.groupBoxDeleteOld.Controls.Add(this.checkBoxDeleteEnabled);
            resources.ApplyResources(this.groupBoxDeleteOld, "groupBoxDeleteOld");
            this.groupBoxDeleteOld.Name = "groupBoxDeleteOld";
            this.groupBoxDeleteOld.TabStop = false;
            // 
            // labelFilesSec
            // 
            resources.ApplyResources(this.labelFilesSec, "labelFilesSec");
            this.labelFilesSec.Name = "labelFilesSec";
            // 
            // buttonDeleteOptions
            // 
            resources.ApplyResources(this.buttonDeleteOptions, "buttonDeleteOptions");
            this.buttonDeleteOptions.Name = "buttonDeleteOptions";
            this.buttonDeleteOptions.UseVisualStyleBackColor = true;
            this.buttonDeleteOptions.Click += new System.EventHandler(this.buttonDeleteOptions_Click);
            // 
            // labelSaveGrid
            // 
            resources.ApplyResources(this.labelSaveGrid, "labelSaveGrid");
            this.labelSaveGrid.Name = "labelSaveGrid";
            this.labelSaveGrid.Click += new System.EventHandler(this.labelSaveGrid_Click);
            // 
            // comboBoxDynRange
            // 
            this.comboBoxDynRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDynRange.FormattingEnabled = true;
            this.comboBoxDynRange.Items.AddRange(new object[] {
            resources.GetString("comboBoxDynRange.Items"),
            resources.GetString("comboBoxDynRange.Items1")});
            resources.ApplyResources(this.comboBoxDynRange, "comboBoxDynRange");
            this.comboBoxDynRange.Name = "comboBoxDynRange";
            this.comboBoxDynRange.SelectedIndexChanged += new System.EventHandler(this.comboBoxDynRange_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // VideoRecSettingsDialog
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VideoRecSettingsDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VideoRecSettingsDialog_FormClosing);
            this.Shown += new System.EventHandler(this.VideoRecSettingsDialog_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBoxCapture.ResumeLayout(false);
            this.groupBoxCapture.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericFrameSkip)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMaxFrames)).EndInit();
            this.panelRamRadios.ResumeLayout(false);
            this.panelRamRadios.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownContRingTime)).EndInit();
            this.panelBufferT.ResumeLayout(false);
            this.panelBufferT.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBufferingTimeT2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBufferingTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeleteRate)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.groupBoxDeleteOld.ResumeLayout(false);
            this.groupBoxDeleteOld.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Sets the delete-rate range, loads the stored auto-delete settings into the checkbox and
        /// spinner, and returns the loaded object so it can become `_adsSettings`.
        /// </summary>
        private AutoDeleteSettings loadAndInitAutoDeleteSettings(AppConfig ac)
        {
            System.Decimal minDeleteRate = System.Convert.ToDecimal(1);
            numericUpDownDeleteRate.Minimum = minDeleteRate;
            System.Decimal maxDeleteRate = System.Convert.ToDecimal(50);
            numericUpDownDeleteRate.Maximum = maxDeleteRate;
            
            AutoDeleteSettings retSettings = ac.loadAutoDeleteSettings();
            checkBoxDeleteEnabled.Checked = retSettings.isEnabled();
            System.Decimal min = numericUpDownDeleteRate.Minimum;
            System.Decimal max = numericUpDownDeleteRate.Maximum;
            System.Decimal savedValue = System.Convert.ToDecimal(retSettings.getRateFilesSecond());
            // The stored rate is clamped into the spinner's range so the Value assignment cannot
            // throw. A stored 0 gives min(50,0)=0 and then max(1,0)=1; a stored 80 gives 50.
            System.Decimal capSuppMax = System.Math.Min(max, savedValue);
            System.Decimal capSuppMin = System.Math.Max(min, capSuppMax);
            numericUpDownDeleteRate.Value = capSuppMin;

            return retSettings;
        }

        /// <summary>
        /// Takes the auto-delete group out of `panel2` and moves the capture group up by that
        /// group's height. For example, a height of 60 moves a capture group at Y=200 to Y=140.
        /// </summary>
        private void removeAutoDeleteSettingsUi()
        {
            SuspendLayout();
            panel2.SuspendLayout();

            System.Drawing.Size deleteGroupSize = groupBoxDeleteOld.Size;
            int autoDeleteFilesHeight = deleteGroupSize.Height;
            // The removed controls keep their loaded values, but buttonOk_Click does not read them
            // while the flag is off.
            panel2.Controls.Remove(groupBoxDeleteOld);

            System.Drawing.Point captureGroupLoc = groupBoxCapture.Location;
            System.Drawing.Point updPoint = new System.Drawing.Point(captureGroupLoc.X, captureGroupLoc.Y - autoDeleteFilesHeight);
            groupBoxCapture.Location = updPoint;

            panel2.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Stores the first word of the newly chosen format entry in the working copy, then
        /// refreshes the dynamic range box, which depends on that format.
        /// </summary>
        private void comboBoxImgFormat_SelectedIndexChanged( System.Object sender, System.EventArgs e)
        {	
            // This guard skips the event raised by the constructor's own SelectedIndex assignment
            // and by reselecting the current entry.
            if ( (_bUiEventsEnabled == true)
                && (_idxOfSelected != comboBoxImgFormat.SelectedIndex))
            {
                string mediaFilterSelection = (string) comboBoxImgFormat.SelectedItem;
                string mediaFormat = getStringPrefix( mediaFilterSelection );
                _settings.setMediaFormat(mediaFormat);
                _idxOfSelected = comboBoxImgFormat.SelectedIndex;
                _settingsChanged = true;
                updateDynamicRangeComboBox();
            }
        }

        /// <summary>
        /// Lets the user pick a new base folder, starting at the current one. Any dialog result
        /// other than Cancel is accepted, but only if the write check returns no exception.
        /// </summary>
        private void buttonBrowse_Click( System.Object sender, System.EventArgs e)
        {   
            FolderBrowserDialog dlgFolder = new FolderBrowserDialog();
            dlgFolder.SelectedPath = _settings.getBasePath();
            if(DialogResult.Cancel != dlgFolder.ShowDialog())
            {
                // The service returns null when writing is permitted; otherwise it returns the
                // exception to report.
                System.Exception errorVal = FileAndFolderNameService.isUserAllowedToWriteFileToFolder(dlgFolder.SelectedPath);
                if( null != errorVal )
                {
                    // On failure the label and the stored path stay unchanged.
                    showRecordingFolderAccessDeniedError(errorVal);  
                }
                else
                {
                    labelVideoPath.Text = dlgFolder.SelectedPath;
                    _settings.setBasePath(dlgFolder.SelectedPath);
                    _settingsChanged = true;
                }
            }
        }

        /// <summary>
        /// Shows a localized error built from the exception and the Program Files folder path, then
        /// disposes the message helper if it implements IDisposable.
        /// </summary>
        private void showRecordingFolderAccessDeniedError(System.Exception error)
        {
            UiMessages errorUi = new UiMessages(_messages);
            string exeFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
            MessageKey key = new MessageKey("VideoRecSettingsErrorFolderWriteFails");
            CaptionKey captionKey = new CaptionKey("VideoRecorderErrorDestForbidden");
            errorUi.showError(this, captionKey, key, error, exeFolderPath);
            // The cast goes through object so the IDisposable test compiles whatever the static
            // type of UiMessages is.
            IDisposable disposableUi = (object)errorUi as IDisposable;
            if (disposableUi != null)
            {
                disposableUi.Dispose();
            }
        }

        /// <summary>
        /// `buttonOk` carries DialogResult.OK, so the form tries to close after this handler.
        /// Saving happens here, and FormClosing can still veto the close.
        /// </summary>
        private void buttonOk_Click( System.Object sender, System.EventArgs e)
        {
            // True in RAM pre/post mode when both buffer times are 0; for example, 0 + 0 = 0 =
            // UInt64.MinValue. In that case nothing is saved, FormClosing keeps the dialog open,
            // and `_settingsChanged` stays set for the next OK.
            bool zeroPrePostBufferTime = (checkBoxCaptureRAM.Checked == true &&
                                          radioButtonRamPrePostTriggerBuffers.Checked == true &&
                                          (System.Decimal.ToUInt64(numericUpDownBufferingTime.Value) +
                                           System.Decimal.ToUInt64(numericUpDownBufferingTimeT2.Value)) == System.UInt64.MinValue);
            // If nothing changed, the configuration is left untouched.
            if(_settingsChanged && !zeroPrePostBufferTime)
            {
                AppConfig config = Configuration.getMainConfiguration();
                // The naming and image-overlay flags are copied from the checkboxes now, because
                // their handlers only mark a change.
                _settings.setCreateSubDirs(checkBoxSubFolders.Checked);
                _settings.setIncludeTagInFilenames(checkBoxFileTag.Checked); 
                _settings.setIncludeTagInSubDirNames(checkBoxFolderTag.Checked);
                _settings.setIncludeUserIdInFilenames(checkBoxFileUserID.Checked);
                _settings.setIncludeUserIdInSubDirNames(checkBoxFolderUserID.Checked);
                _settings.setSaveGuideLinesWithImages(checkBoxBurnGrid.Checked);
                _settings.setSaveTimeStampsWithImages(checkBoxBurnTimes.Checked);
                config.setVideoRecSettings( _settings );
                // Rechecks the permission flag. When the auto-delete group was removed,
                // `_adsSettings` is neither changed nor saved.
                if(true == config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_OLD_FILES_DELETE, false))
                {
                    _adsSettings.setEnabled(checkBoxDeleteEnabled.Checked);
                    System.Decimal rateNew = numericUpDownDeleteRate.Value;
                    // The spinner's range of 1..50 always fits in Int32.
                    _adsSettings.setRateFilesSecond(System.Decimal.ToInt32(rateNew));
                    config.saveAutoDeleteEnableAndRate(_adsSettings);
                }
                // Runs after the settings are stored, so the hint reflects what was saved.
                conditionallyShowRamRecordInfiniteLoopStartStopUsageHint(_settings);
            }
        }

        /// <summary>
        /// Shows a warning only when restart looping was not possible at open but is possible with
        /// the edited working copy.
        /// </summary>
        private void conditionallyShowRamRecordInfiniteLoopStartStopUsageHint(VideoRecSettings recSettings)
        {
            if( (false == _bRamAutoSaveRecLoopingPossible) &&
                (true == _settings.isRamRecordSaveReStartLoopingPossible()) )
            {
                UiMessages uiError = new UiMessages(_messages);
                MessageKey errorKey = new MessageKey("VideoRecSettingsRamInfiniteLoopStopNote");
                CaptionKey captionKey = new CaptionKey("VideoRecSettingsRamInfiniteLoopStopCaption");
                uiError.showWarning(this, captionKey, errorKey);
                IDisposable disposableUi = (object)uiError as IDisposable;
                if (disposableUi != null)
                {
                    disposableUi.Dispose();
                }
            }
        }

        private void buttonCancel_Click( System.Object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// The range of 0..4,000,000,000 keeps this ToUInt32 conversion inside UInt32.
        /// </summary>
        private void numericMaxFrames_ValueChanged( System.Object sender, System.EventArgs e)
        {            
            if (_bUiEventsEnabled)
            {
                System.Decimal dValue = numericMaxFrames.Value;
                _settings.setMaxFrames(System.Decimal.ToUInt32(dValue));
                _settingsChanged = true;
            }
        }

        /// <summary>
        /// The range of 1..1000 keeps the conversion valid.
        /// </summary>
        private void numericFrameSkip_ValueChanged( System.Object sender, System.EventArgs e)
        {
            if (_bUiEventsEnabled)
            {
                System.Decimal dValue = numericFrameSkip.Value;
                _settings.setFrameSkip(System.Decimal.ToUInt32(dValue));
                _settingsChanged = true;
            }
        }

        private void checkBoxNoDrawing_CheckedChanged( System.Object sender, System.EventArgs e)
        {
            if (_bUiEventsEnabled)
            {
                _settings.setNoDrawingWhileRecording(checkBoxNoDrawing.Checked);	
                _settingsChanged = true;
            }
        }

        /// <summary>
        /// Stores the RAM capture flag, then refreshes the dependent states.
        /// </summary>
        private void checkBoxCaptureRAM_CheckedChanged( System.Object sender, System.EventArgs e)
        {
            if (true == _bUiEventsEnabled)
            {
                _settings.setCaptureToRAM(checkBoxCaptureRAM.Checked);
                // This must run before updateRamSaveOptionsEnabledState, which reads the pre/post
                // radio's Enabled state.
                setRamBufferRadioButtonOptionsEnabled(checkBoxCaptureRAM.Checked);
                _settingsChanged = true;
                updateMaxFramesEnableDisableState();  
                updateRamSaveOptionsEnabledState();
            }
        }

        /// <summary>
        /// Returns the characters before the first whitespace character, or the whole string if
        /// there is none. For example, "bmp (Windows)" gives "bmp". An empty string, or one
        /// starting with whitespace, gives "".
        /// </summary>
        private string getStringPrefix( string str)
        {   
            string ret = "";
            int nLen = str.Length;
            for(int i = 0; i<nLen;i++)
            {
                char chr = str[i];
                if( Char.IsWhiteSpace(chr) )
                {
                    break;
                }
                else
                {
                    ret = ret + chr;
                }                
            }
            return ret;
        }  

        /// <summary>
        /// Returns the index of the first item whose prefix equals `myFormat`, using a
        /// case-sensitive ordinal comparison, or -1 when no item matches.
        /// </summary>
        private int findMatchingFormat( string myFormat)
        {
            ComboBox.ObjectCollection col = comboBoxImgFormat.Items;
            int colCount = col.Count;
            for(int i=0; i<colCount; i++)
            { 
                string str = (string)col[i];
                if(myFormat.Equals( getStringPrefix(str) ))
                {
                    return i;
                }
            }      
            return -1;
        }

        /// <summary>
        /// Enables or disables the RAM mode radios together with the RAM checkbox. Radios for
        /// options the configuration removed are skipped; the until-limit radio is always updated.
        /// </summary>
        private void setRamBufferRadioButtonOptionsEnabled([MarshalAs(UnmanagedType.U1)] bool bOptionsEnabled)
        {
            if(true == _bRamRingOptionEnabled)
            {
                radioButtonRamAsRingBuffer.Enabled = bOptionsEnabled;
            }
            if (true == _bRamPrePostEnabled)
            {
                radioButtonRamPrePostTriggerBuffers.Enabled = bOptionsEnabled;
            }
            radioButtonRamUntilMaxLimit.Enabled = bOptionsEnabled;
        }

        /// <summary>
        /// Reads the mode from the radio's Tag. The tags are set in
        /// initRamBufferRadioButtonOptionSelections during construction, before any handler can run
        /// here.
        /// </summary>
        private void setRamRecordingModeSettingByRadioButtonTag(RadioButton button)
        {
            _settingsChanged = true;
            RamRecordingMode mode = (RamRecordingMode)(button.Tag);
            _settings.setRamRecordingMode(mode);
        }


        /// <summary>
        /// Checking one radio fires this event on both the newly checked and the newly cleared
        /// radio. Only the checked one writes the mode, but both refresh the enable states.
        /// </summary>
        private void radioButtonRamUntilMaxLimit_CheckedChanged( System.Object sender, System.EventArgs e)
        {
            if(true == _bUiEventsEnabled)
            {
                if(radioButtonRamUntilMaxLimit.Checked)
                {
                    setRamRecordingModeSettingByRadioButtonTag(radioButtonRamUntilMaxLimit);
                }  
                updateMaxFramesEnableDisableState();
                updateRamSaveOptionsEnabledState();
            }
        }

        private void radioButtonRamAsRingBuffer_CheckedChanged( System.Object sender, System.EventArgs e)
        {
            if(true == _bUiEventsEnabled)
            {
                if(radioButtonRamAsRingBuffer.Checked)
                {
                    setRamRecordingModeSettingByRadioButtonTag(radioButtonRamAsRingBuffer);
                }
                updateMaxFramesEnableDisableState();
                updateRamSaveOptionsEnabledState();	// update numericUpDownBufferingTime       
            }
        }

        private void radioButtonRamPrePostTriggerBuffers_CheckedChanged( System.Object sender, System.EventArgs e)
        {
            if(true == _bUiEventsEnabled)
            {
                if(radioButtonRamPrePostTriggerBuffers.Checked)
                {
                    setRamRecordingModeSettingByRadioButtonTag(radioButtonRamPrePostTriggerBuffers);
                }  
                updateMaxFramesEnableDisableState();
                updateRamSaveOptionsEnabledState();	// update numericUpDownBufferingTime       
            }
        }

        private void setRadioButtonChecked(RadioButton button, [MarshalAs(UnmanagedType.U1)] bool @checked)
        {
            button.Checked = @checked;
        }

        /// <summary>
        /// Checks the radio that matches the stored mode; radios in the same panel clear each other
        /// automatically. A mode matching none leaves all three unchecked. The tags that map each
        /// radio back to its mode are assigned afterwards.
        /// </summary>
        private void initRamBufferRadioButtonOptionSelections(RamRecordingMode mode)
        {
            setRadioButtonChecked(radioButtonRamUntilMaxLimit, ((RamRecordingMode)mode).Equals(RamRecordingMode.SinglePassRecord));
            setRadioButtonChecked(radioButtonRamAsRingBuffer, ((RamRecordingMode)mode).Equals(RamRecordingMode.ContinuosRingBuffer));
            setRadioButtonChecked(radioButtonRamPrePostTriggerBuffers, ((RamRecordingMode)mode).Equals(RamRecordingMode.PreAndPostTriggerBufferRecord));
            radioButtonRamUntilMaxLimit.Tag = RamRecordingMode.SinglePassRecord;
            radioButtonRamAsRingBuffer.Tag = RamRecordingMode.ContinuosRingBuffer;
            radioButtonRamPrePostTriggerBuffers.Tag = RamRecordingMode.PreAndPostTriggerBufferRecord;
        }

        /// <summary>
        /// Loads the mode, the three buffer times and the two auto flags into their controls.
        /// Values outside the ranges (pre/post 0..300, ring 1..300) throw, which makes the
        /// constructor dispose the form.
        /// </summary>
        private void initRamBufferOptions(VideoRecSettings settings)
        {
            initRamBufferRadioButtonOptionSelections(settings.getRamRecordingMode());

            System.Decimal  dTime = System.Convert.ToDecimal(settings.getRamBufferTimeLimitSeconds());
            numericUpDownBufferingTime.Value = dTime;

            System.Decimal dPostTime = System.Convert.ToDecimal(settings.getRamBufferPostBufferTimeLimitSeconds());
            numericUpDownBufferingTimeT2.Value = dPostTime;

            System.Decimal dContRingTime = System.Convert.ToDecimal(settings.getRamBufferContinuousLimitSeconds());
            numericUpDownContRingTime.Value = dContRingTime;

            checkBoxAutoSaveWhenCaptureComplete.Checked = settings.useRamBufferAutoSaveImages();
            checkBoxRamAutoStartRecording.Checked = settings.isRamBufferAutoStartRecAfterSave();
        }

        /// <summary>
        /// The frame limit is greyed out whenever RAM capture is on and the ring or pre/post mode
        /// is chosen. It stays editable for disk capture and for the until-limit mode.
        /// </summary>
        private void updateMaxFramesEnableDisableState()
        {
            bool recMaxFrameLimitRelevant = checkBoxCaptureRAM.Checked;
            bool ringLimitRelevant = radioButtonRamAsRingBuffer.Checked;
            bool prePostBuffersRelevant = radioButtonRamPrePostTriggerBuffers.Checked;

            if (recMaxFrameLimitRelevant &&
                (ringLimitRelevant || prePostBuffersRelevant) )
            {
                if(true == numericMaxFrames.Enabled)
                {
                    numericMaxFrames.Enabled = false;
                }                
            }
            else
            {
                if(false == numericMaxFrames.Enabled)
                {
                    numericMaxFrames.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Enables each option's detail controls to match the current mode. It does nothing for
        /// options the configuration removed.
        /// </summary>
        private void updateRamSaveOptionsEnabledState()
        {
            if (true == _bRamPrePostEnabled)
            {
                // The radio's Enabled state follows the RAM checkbox through
                // setRamBufferRadioButtonOptionsEnabled, so this is true only in RAM capture with
                // pre/post chosen.
                byte preAndPostWithRecOptionEngaged = ((radioButtonRamPrePostTriggerBuffers.Checked &&
                                                        radioButtonRamPrePostTriggerBuffers.Enabled) ? (byte)1 : (byte)0);
                bool preAndPostBufferOptionsEnabled = (1 == preAndPostWithRecOptionEngaged);

                numericUpDownBufferingTime.Enabled = preAndPostBufferOptionsEnabled;
                numericUpDownBufferingTimeT2.Enabled = preAndPostBufferOptionsEnabled;
                labelBufferingTime.Enabled = preAndPostBufferOptionsEnabled;
                labelBufferingSec.Enabled = preAndPostBufferOptionsEnabled;
                labelBufferingTimeT2.Enabled = preAndPostBufferOptionsEnabled;
                labelBufferingSecT2.Enabled = preAndPostBufferOptionsEnabled;
            }
            if (true == _bRamRingOptionEnabled)
            {
                bool ringOptionEngaged = (radioButtonRamAsRingBuffer.Checked &&
                                          checkBoxCaptureRAM.Checked);
                numericUpDownContRingTime.Enabled = ringOptionEngaged;
                labelSecContRing.Enabled = ringOptionEngaged;
            }
            // When neither RAM option is allowed, both auto boxes stay disabled. Otherwise they
            // follow the RAM checkbox.
            if (false == _bRamPrePostEnabled &&
                false == _bRamRingOptionEnabled)
            {
                // disable completly
                checkBoxAutoSaveWhenCaptureComplete.Enabled = false;
                checkBoxRamAutoStartRecording.Enabled = false;
            }
            else
            {
                checkBoxAutoSaveWhenCaptureComplete.Enabled = checkBoxCaptureRAM.Checked;
                checkBoxRamAutoStartRecording.Enabled = checkBoxCaptureRAM.Checked;
            }
        }

        private void numericUpDownBufferingTime_ValueChanged(object sender, System.EventArgs e)
        {
            if (_bUiEventsEnabled)
            {
                _settingsChanged = true;
                // The spinner's range of 0..300 keeps this conversion valid.
                System.UInt32 uiBufferedSeconds = System.Decimal.ToUInt32(numericUpDownBufferingTime.Value);
                _settings.setRamBufferTimeLimitSeconds( uiBufferedSeconds );
            }
        }

        private void checkBoxAutoSaveWhenCaptureComplete_CheckedChanged(object sender, System.EventArgs e)
        {
            if (_bUiEventsEnabled)
            {
                _settingsChanged = true;
                _settings.setRamBufferAutoSaveImages( checkBoxAutoSaveWhenCaptureComplete.Checked );
            }
        }

        private void checkBoxRamAutoStartRecording_CheckedChanged(object sender, System.EventArgs e)
        {
            if (_bUiEventsEnabled)
            {
                _settingsChanged = true;
                _settings.setRamBufferAutoStartRecAfterSave(checkBoxRamAutoStartRecording.Checked);
            }
        }

        private void numericUpDownBufferingTimeT2_ValueChanged(object sender, System.EventArgs e)
        {
            if (_bUiEventsEnabled)
            {
                _settingsChanged = true;
                System.UInt32 uiBufferedSeconds = System.Decimal.ToUInt32(numericUpDownBufferingTimeT2.Value);
                _settings.setRamBufferPostBufferTimeLimitSeconds( uiBufferedSeconds );
            }
        }

        /// <summary>
        /// The Enabled guard stops the forced 8-bit selection made by updateDynamicRangeComboBox
        /// from overwriting the stored index.
        /// </summary>
        private void comboBoxDynRange_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if ((_bUiEventsEnabled == true) 
                && (comboBoxDynRange.Enabled == true))
            {
                _settingsChanged = true;
                _settings.setIdxDynamicRange( (System.UInt32)(comboBoxDynRange.SelectedIndex) );
            }
        }

        /// <summary>
        /// Enables the dynamic range choice only for the "bmp" and "tif" formats. For other formats
        /// it shows the 8-bit index without storing it.
        /// </summary>
        private void updateDynamicRangeComboBox()
        {
            string mediaFilterSelection = (string) comboBoxImgFormat.SelectedItem;
            string mediaFormat = getStringPrefix( mediaFilterSelection );
            if( (false == mediaFormat.Equals("bmp")) 
                && (false == mediaFormat.Equals("tif")))
            {
                comboBoxDynRange.Enabled = false;
                comboBoxDynRange.SelectedIndex = VideoRecSettings.kDynamicRange8Bit; // dissabled => default
            }
            else
            {
                comboBoxDynRange.Enabled = true;
                int maxIdx = System.Math.Max( (comboBoxDynRange.Items.Count - 1), 0 );
                System.UInt32 uiSelectedIdx = _settings.getIdxDynamicRange();
                int nSelectedIdx = (int)(uiSelectedIdx);
                // Restores the stored index clamped to 0..Count-1. For example, a stored 5 with
                // two items becomes min(5,1)=1.
                comboBoxDynRange.SelectedIndex = System.Math.Max(System.Math.Min(nSelectedIdx, maxIdx) , 0);
            }
        }       

        /// <summary>
        /// Only marks a change; buttonOk_Click reads the value.
        /// </summary>
        private void checkBoxSubFolders_CheckedChanged(object sender, System.EventArgs e)
        {
            setSettingsChangedIfNotInitializing();
        }

        /// <summary>
        /// Naming changes also refresh the note and the tooltips that warn about both naming parts
        /// being off.
        /// </summary>
        private void checkBoxFolderTag_CheckedChanged(object sender, System.EventArgs e)
        {
            setSettingsChangedIfNotInitializing();
            updateDetailedNamingNoteIfNotInitializing();
        }

        private void checkBoxFolderUserID_CheckedChanged(object sender, System.EventArgs e)
        {
            setSettingsChangedIfNotInitializing();
            updateDetailedNamingNoteIfNotInitializing();
        }

        private void checkBoxFileTag_CheckedChanged(object sender, System.EventArgs e)
        {
            setSettingsChangedIfNotInitializing();
            updateDetailedNamingNoteIfNotInitializing();
        }

        private void checkBoxFileUserID_CheckedChanged(object sender, System.EventArgs e)
        {
            setSettingsChangedIfNotInitializing();
            updateDetailedNamingNoteIfNotInitializing();
        }

        private void numericUpDownContRingTime_ValueChanged(object sender, System.EventArgs e)
        {
            if(_bUiEventsEnabled)
            {
                // The spinner's range of 1..300 keeps this conversion valid.
                System.UInt32 uiCntBufferedSeconds = System.Decimal.ToUInt32(numericUpDownContRingTime.Value);
                _settings.setRamBufferContinuousLimitSeconds( uiCntBufferedSeconds );
                _settingsChanged = true;
            }
        }

        /// <summary>
        /// Marks a change except during construction, and returns the resulting flag.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool setSettingsChangedIfNotInitializing()
        {
            if(_bUiEventsEnabled)
            {
                _settingsChanged = true;
            }
            return _settingsChanged;
        }

        private void setFolderNamingBoxesEnable([MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            labelFolderNaming.Enabled = bEnabled;
            checkBoxFileTag.Enabled = bEnabled;
            checkBoxFolderTag.Enabled = bEnabled;
        }
    
        private void setFileNamingBoxesEnable([MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            labelFileNaming.Enabled = bEnabled;
            checkBoxFileUserID.Enabled = bEnabled;
            checkBoxFolderUserID.Enabled = bEnabled;
        }

        /// <summary>
        /// Hides or shows the two user-ID naming boxes.
        /// </summary>
        private void setCalibrationRelatedOptionsVisibility([MarshalAs(UnmanagedType.U1)] bool bVisible)
        {
            checkBoxFileUserID.Visible = bVisible;
            checkBoxFolderUserID.Visible = bVisible;
        }

        private void checkBoxBurnGrid_CheckedChanged(object sender, System.EventArgs e)
        {
            setSettingsChangedIfNotInitializing();
        }

        /// <summary>
        /// Clicking the label toggles the checkbox. That raises CheckedChanged, which marks a
        /// change.
        /// </summary>
        private void labelSaveGrid_Click(object sender, System.EventArgs e)
        {
            byte newState = ((false == checkBoxBurnGrid.Checked) ? (byte)1 : (byte)0);
            checkBoxBurnGrid.Checked = (1 == newState);
        }

        /// <summary>
        /// Opens the extra delete options for the current folder on the shared `_adsSettings`. On
        /// that dialog's OK they are saved at once, whether or not this dialog is later accepted.
        /// </summary>
        private void buttonDeleteOptions_Click(object sender, System.EventArgs e)
        {
            using(AutoFileDeleteOptions dlg = new AutoFileDeleteOptions(labelVideoPath.Text, _adsSettings, _messages))
            {  
                if(DialogResult.OK == dlg.ShowDialog(this))
                {
                    Configuration.getMainConfiguration().saveAutoDeleteExtraOptions(_adsSettings);
                }
            }
        }

        /// <summary>
        /// Only marks a change; the value is read in buttonOk_Click.
        /// </summary>
        private void checkBoxDeleteEnabled_CheckedChanged(object sender, System.EventArgs e)
        {
            setSettingsChangedIfNotInitializing();
        }

        private void numericUpDownDeleteRate_ValueChanged(object sender, System.EventArgs e)
        {
            setSettingsChangedIfNotInitializing();
        }

        /// <summary>
        /// Centers the dialog on its owner once it is displayed.
        /// </summary>
        private void VideoRecSettingsDialog_Shown(object sender, System.EventArgs e)
        {
            Module1.CenterOnOwner( this );
        }

        /// <summary>
        /// Shows the note when neither the tag nor the user ID is used in file names. For each
        /// naming group that has both parts off, it sets a localized hint as the tooltip on the
        /// group's label and boxes; otherwise the tooltips are cleared to "".
        /// </summary>
        private void updateDetailedNamingNote()
        {
            byte areBothNamingOptionsOff = ((false == checkBoxFileTag.Checked && 
                                            false == checkBoxFileUserID.Checked) ? (byte)1 : (byte)0);
            labelFileNamingNote.Visible = (1 == areBothNamingOptionsOff);
            if(false == checkBoxFileTag.Checked && 
               false == checkBoxFileUserID.Checked)
            {
                string tooltip = _messages.getLocalizedString("RecSettingsToolTipFileNaming");
                toolTip1.SetToolTip(labelFileNaming, tooltip);
                toolTip1.SetToolTip(checkBoxFileTag, tooltip);
                toolTip1.SetToolTip(checkBoxFileUserID, tooltip);
            }
            else
            {
                toolTip1.SetToolTip(labelFileNaming, "");
                toolTip1.SetToolTip(checkBoxFileTag, "");
                toolTip1.SetToolTip(checkBoxFileUserID, "");
            }
            if(false == checkBoxFolderTag.Checked && 
               false == checkBoxFolderUserID.Checked)
            {
                string tooltip = _messages.getLocalizedString("RecSettingsToolTipFolderNaming");
                toolTip1.SetToolTip(labelFolderNaming, tooltip);
                toolTip1.SetToolTip(checkBoxFolderTag, tooltip);
                toolTip1.SetToolTip(checkBoxFolderUserID, tooltip);
            }
            else
            {
                toolTip1.SetToolTip(labelFolderNaming, "");
                toolTip1.SetToolTip(checkBoxFolderTag, "");
                toolTip1.SetToolTip(checkBoxFolderUserID, "");
            }
        }

        /// <summary>
        /// Skips the refresh during construction; the constructor calls updateDetailedNamingNote
        /// itself once at the end.
        /// </summary>
        private void updateDetailedNamingNoteIfNotInitializing()
        {
            if(_bUiEventsEnabled)
            {
                updateDetailedNamingNote();
            }
        }

        /// <summary>
        /// When the form shows a vertical scrollbar, turns a spinner's wheel delta into form
        /// scrolling and marks the event handled so the spinner's value stays put. Without the
        /// scrollbar, the spinner handles the wheel as usual.
        /// </summary>
        private void preventMouseWheelScroll(object sender, MouseEventArgs e)
        {
            HandledMouseEventArgs hme = e as HandledMouseEventArgs;
            if (hme != null && VerticalScroll.Visible)
            {
                // AutoScrollPosition reads back as negative, so the target is clamped into
                // [-(DisplayHeight-ClientHeight), 0] and then negated for the setter. For example,
                // heights of 900 and 600 give a floor of -300; a position of -100 with a delta of
                // -120 gives -220, so the form scrolls to 220.
                int maxPosition = -Math.Max((DisplayRectangle.Height - ClientRectangle.Height), 0);
                int position = e.Delta + AutoScrollPosition.Y;
                position = Math.Min(position, 0);
                position = Math.Max(position, maxPosition);
                Point newPosition = new Point(0, - position);
                AutoScrollPosition = newPosition;
                hme.Handled = true;
            }
        }

        private void checkBoxBurnTimes_CheckedChanged(object sender, System.EventArgs e)
        {
            setSettingsChangedIfNotInitializing();
        }

        /// <summary>
        /// Any close, whether by OK, Cancel or the title bar, is refused in RAM pre/post mode while
        /// both buffer times are 0. An error is shown, and e.Cancel keeps the dialog open so the
        /// user can correct the values.
        /// </summary>
        private void VideoRecSettingsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (checkBoxCaptureRAM.Checked == true && 
                radioButtonRamPrePostTriggerBuffers.Checked == true)
            {
                System.UInt64 preTime = System.Decimal.ToUInt64(numericUpDownBufferingTime.Value);
                System.UInt64 postTime = System.Decimal.ToUInt64(numericUpDownBufferingTimeT2.Value);
                if( ((preTime + postTime) == System.UInt64.MinValue))
                {                    
                    UiMessages err = new UiMessages(_messages);
                    MessageKey key = new MessageKey("RecordingSettingsErrZeroBufferTime");
                    CaptionKey titleKey = new CaptionKey("RecordingSettingsErrTitle");
                    err.showError(this, titleKey, key);
                    e.Cancel = true;
                }
            }
        }
    }
}
