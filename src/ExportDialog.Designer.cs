namespace IXVAVIO
{
    partial class ExportDialog
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.NumericUpDown numericUpDownExpStop;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDownExpStart;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonMarkEnd;
        private System.Windows.Forms.Button buttonMarkStart;
        private System.Windows.Forms.TextBox textBoxTag;
        private System.Windows.Forms.Label labelFolder;
        private System.Windows.Forms.Button buttonRecSettings;
        private System.Windows.Forms.ToolTip toolTip2;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolTip toolTip3;
        private System.Windows.Forms.ToolTip toolTip4;
        private System.Windows.Forms.ToolTip toolTip5;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonVideo;
        private System.Windows.Forms.RadioButton radioButtonImages;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Label labelAviStreamFps;
        private System.Windows.Forms.NumericUpDown numericUpDownForcedFps;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioButtonAviUseTimestamps;
        private System.Windows.Forms.RadioButton radioButtonForceFps;
        private System.Windows.Forms.Label labelVideoPlaybackNote;
        private System.Windows.Forms.Label labelExpFolderValue;
        private System.Windows.Forms.GroupBox groupBoxExpFolder;
        private System.Windows.Forms.ComboBox comboBoxVideoFormat;
        private System.Windows.Forms.Label labelAviLimitWarn;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportDialog));
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonMarkEnd = new System.Windows.Forms.Button();
            this.buttonMarkStart = new System.Windows.Forms.Button();
            this.numericUpDownExpStop = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDownExpStart = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxTag = new System.Windows.Forms.TextBox();
            this.labelFolder = new System.Windows.Forms.Label();
            this.buttonRecSettings = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.radioButtonVideo = new System.Windows.Forms.RadioButton();
            this.radioButtonImages = new System.Windows.Forms.RadioButton();
            this.radioButtonAviUseTimestamps = new System.Windows.Forms.RadioButton();
            this.radioButtonForceFps = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelAviLimitWarn = new System.Windows.Forms.Label();
            this.comboBoxVideoFormat = new System.Windows.Forms.ComboBox();
            this.labelVideoPlaybackNote = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.numericUpDownForcedFps = new System.Windows.Forms.NumericUpDown();
            this.labelAviStreamFps = new System.Windows.Forms.Label();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.labelExpFolderValue = new System.Windows.Forms.Label();
            this.groupBoxExpFolder = new System.Windows.Forms.GroupBox();
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip3 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip4 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip5 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExpStop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExpStart)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownForcedFps)).BeginInit();
            this.groupBoxExpFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.toolTip4.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip"));
            this.toolTip1.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip1"));
            this.toolTip2.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip2"));
            this.toolTip5.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip3"));
            this.toolTip3.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip4"));
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.toolTip4.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
            this.toolTip1.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip1"));
            this.toolTip2.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip2"));
            this.toolTip5.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip3"));
            this.toolTip3.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip4"));
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.buttonMarkEnd);
            this.groupBox2.Controls.Add(this.buttonMarkStart);
            this.groupBox2.Controls.Add(this.numericUpDownExpStop);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.numericUpDownExpStart);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.toolTip3.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
            this.toolTip4.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip1"));
            this.toolTip1.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip2"));
            this.toolTip5.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip3"));
            this.toolTip2.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip4"));
            // 
            // buttonMarkEnd
            // 
            resources.ApplyResources(this.buttonMarkEnd, "buttonMarkEnd");
            this.buttonMarkEnd.Name = "buttonMarkEnd";
            this.toolTip4.SetToolTip(this.buttonMarkEnd, resources.GetString("buttonMarkEnd.ToolTip"));
            this.toolTip1.SetToolTip(this.buttonMarkEnd, resources.GetString("buttonMarkEnd.ToolTip1"));
            this.toolTip2.SetToolTip(this.buttonMarkEnd, resources.GetString("buttonMarkEnd.ToolTip2"));
            this.toolTip5.SetToolTip(this.buttonMarkEnd, resources.GetString("buttonMarkEnd.ToolTip3"));
            this.toolTip3.SetToolTip(this.buttonMarkEnd, resources.GetString("buttonMarkEnd.ToolTip4"));
            this.buttonMarkEnd.UseVisualStyleBackColor = true;
            this.buttonMarkEnd.Click += new System.EventHandler(this.buttonMarkEnd_Click);
            // 
            // buttonMarkStart
            // 
            resources.ApplyResources(this.buttonMarkStart, "buttonMarkStart");
            this.buttonMarkStart.Name = "buttonMarkStart";
            this.toolTip4.SetToolTip(this.buttonMarkStart, resources.GetString("buttonMarkStart.ToolTip"));
            this.toolTip1.SetToolTip(this.buttonMarkStart, resources.GetString("buttonMarkStart.ToolTip1"));
            this.toolTip2.SetToolTip(this.buttonMarkStart, resources.GetString("buttonMarkStart.ToolTip2"));
            this.toolTip5.SetToolTip(this.buttonMarkStart, resources.GetString("buttonMarkStart.ToolTip3"));
            this.toolTip3.SetToolTip(this.buttonMarkStart, resources.GetString("buttonMarkStart.ToolTip4"));
            this.buttonMarkStart.UseVisualStyleBackColor = true;
            this.buttonMarkStart.Click += new System.EventHandler(this.buttonMarkStart_Click);
            // 
            // numericUpDownExpStop
            // 
            resources.ApplyResources(this.numericUpDownExpStop, "numericUpDownExpStop");
            this.numericUpDownExpStop.Name = "numericUpDownExpStop";
            this.toolTip4.SetToolTip(this.numericUpDownExpStop, resources.GetString("numericUpDownExpStop.ToolTip"));
            this.toolTip1.SetToolTip(this.numericUpDownExpStop, resources.GetString("numericUpDownExpStop.ToolTip1"));
            this.toolTip2.SetToolTip(this.numericUpDownExpStop, resources.GetString("numericUpDownExpStop.ToolTip2"));
            this.toolTip5.SetToolTip(this.numericUpDownExpStop, resources.GetString("numericUpDownExpStop.ToolTip3"));
            this.toolTip3.SetToolTip(this.numericUpDownExpStop, resources.GetString("numericUpDownExpStop.ToolTip4"));
            this.numericUpDownExpStop.ValueChanged += new System.EventHandler(this.numericUpDownExpStop_ValueChanged);
            this.numericUpDownExpStop.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownExpStop_OnValidating);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.toolTip2.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            this.toolTip4.SetToolTip(this.label2, resources.GetString("label2.ToolTip1"));
            this.toolTip1.SetToolTip(this.label2, resources.GetString("label2.ToolTip2"));
            this.toolTip5.SetToolTip(this.label2, resources.GetString("label2.ToolTip3"));
            this.toolTip3.SetToolTip(this.label2, resources.GetString("label2.ToolTip4"));
            // 
            // numericUpDownExpStart
            // 
            resources.ApplyResources(this.numericUpDownExpStart, "numericUpDownExpStart");
            this.numericUpDownExpStart.Name = "numericUpDownExpStart";
            this.toolTip4.SetToolTip(this.numericUpDownExpStart, resources.GetString("numericUpDownExpStart.ToolTip"));
            this.toolTip1.SetToolTip(this.numericUpDownExpStart, resources.GetString("numericUpDownExpStart.ToolTip1"));
            this.toolTip2.SetToolTip(this.numericUpDownExpStart, resources.GetString("numericUpDownExpStart.ToolTip2"));
            this.toolTip5.SetToolTip(this.numericUpDownExpStart, resources.GetString("numericUpDownExpStart.ToolTip3"));
            this.toolTip3.SetToolTip(this.numericUpDownExpStart, resources.GetString("numericUpDownExpStart.ToolTip4"));
            this.numericUpDownExpStart.ValueChanged += new System.EventHandler(this.numericUpDownExpStart_ValueChanged);
            this.numericUpDownExpStart.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownExpStart_OnValidating);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip2.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            this.toolTip4.SetToolTip(this.label1, resources.GetString("label1.ToolTip1"));
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip2"));
            this.toolTip5.SetToolTip(this.label1, resources.GetString("label1.ToolTip3"));
            this.toolTip3.SetToolTip(this.label1, resources.GetString("label1.ToolTip4"));
            // 
            // textBoxTag
            // 
            resources.ApplyResources(this.textBoxTag, "textBoxTag");
            this.textBoxTag.Name = "textBoxTag";
            this.toolTip3.SetToolTip(this.textBoxTag, resources.GetString("textBoxTag.ToolTip"));
            this.toolTip2.SetToolTip(this.textBoxTag, resources.GetString("textBoxTag.ToolTip1"));
            this.toolTip1.SetToolTip(this.textBoxTag, resources.GetString("textBoxTag.ToolTip2"));
            this.toolTip4.SetToolTip(this.textBoxTag, resources.GetString("textBoxTag.ToolTip3"));
            this.toolTip5.SetToolTip(this.textBoxTag, resources.GetString("textBoxTag.ToolTip4"));
            this.textBoxTag.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxTag_KeyUp);
            // 
            // labelFolder
            // 
            resources.ApplyResources(this.labelFolder, "labelFolder");
            this.labelFolder.Name = "labelFolder";
            this.toolTip2.SetToolTip(this.labelFolder, resources.GetString("labelFolder.ToolTip"));
            this.toolTip4.SetToolTip(this.labelFolder, resources.GetString("labelFolder.ToolTip1"));
            this.toolTip1.SetToolTip(this.labelFolder, resources.GetString("labelFolder.ToolTip2"));
            this.toolTip5.SetToolTip(this.labelFolder, resources.GetString("labelFolder.ToolTip3"));
            this.toolTip3.SetToolTip(this.labelFolder, resources.GetString("labelFolder.ToolTip4"));
            // 
            // buttonRecSettings
            // 
            resources.ApplyResources(this.buttonRecSettings, "buttonRecSettings");
            this.buttonRecSettings.Name = "buttonRecSettings";
            this.toolTip4.SetToolTip(this.buttonRecSettings, resources.GetString("buttonRecSettings.ToolTip"));
            this.toolTip1.SetToolTip(this.buttonRecSettings, resources.GetString("buttonRecSettings.ToolTip1"));
            this.toolTip2.SetToolTip(this.buttonRecSettings, resources.GetString("buttonRecSettings.ToolTip2"));
            this.toolTip5.SetToolTip(this.buttonRecSettings, resources.GetString("buttonRecSettings.ToolTip3"));
            this.toolTip3.SetToolTip(this.buttonRecSettings, resources.GetString("buttonRecSettings.ToolTip4"));
            this.buttonRecSettings.UseVisualStyleBackColor = true;
            this.buttonRecSettings.Click += new System.EventHandler(this.buttonRecSettings_Click);
            // 
            // radioButtonVideo
            // 
            resources.ApplyResources(this.radioButtonVideo, "radioButtonVideo");
            this.radioButtonVideo.Name = "radioButtonVideo";
            this.radioButtonVideo.TabStop = true;
            this.toolTip4.SetToolTip(this.radioButtonVideo, resources.GetString("radioButtonVideo.ToolTip"));
            this.toolTip2.SetToolTip(this.radioButtonVideo, resources.GetString("radioButtonVideo.ToolTip1"));
            this.toolTip1.SetToolTip(this.radioButtonVideo, resources.GetString("radioButtonVideo.ToolTip2"));
            this.toolTip5.SetToolTip(this.radioButtonVideo, resources.GetString("radioButtonVideo.ToolTip3"));
            this.toolTip3.SetToolTip(this.radioButtonVideo, resources.GetString("radioButtonVideo.ToolTip4"));
            this.radioButtonVideo.UseVisualStyleBackColor = true;
            this.radioButtonVideo.CheckedChanged += new System.EventHandler(this.radioButtonVideo_CheckedChanged);
            // 
            // radioButtonImages
            // 
            resources.ApplyResources(this.radioButtonImages, "radioButtonImages");
            this.radioButtonImages.Name = "radioButtonImages";
            this.radioButtonImages.TabStop = true;
            this.toolTip4.SetToolTip(this.radioButtonImages, resources.GetString("radioButtonImages.ToolTip"));
            this.toolTip2.SetToolTip(this.radioButtonImages, resources.GetString("radioButtonImages.ToolTip1"));
            this.toolTip1.SetToolTip(this.radioButtonImages, resources.GetString("radioButtonImages.ToolTip2"));
            this.toolTip5.SetToolTip(this.radioButtonImages, resources.GetString("radioButtonImages.ToolTip3"));
            this.toolTip3.SetToolTip(this.radioButtonImages, resources.GetString("radioButtonImages.ToolTip4"));
            this.radioButtonImages.UseVisualStyleBackColor = true;
            this.radioButtonImages.CheckedChanged += new System.EventHandler(this.radioButtonImages_CheckedChanged);
            // 
            // radioButtonAviUseTimestamps
            // 
            resources.ApplyResources(this.radioButtonAviUseTimestamps, "radioButtonAviUseTimestamps");
            this.radioButtonAviUseTimestamps.Name = "radioButtonAviUseTimestamps";
            this.radioButtonAviUseTimestamps.TabStop = true;
            this.toolTip4.SetToolTip(this.radioButtonAviUseTimestamps, resources.GetString("radioButtonAviUseTimestamps.ToolTip"));
            this.toolTip2.SetToolTip(this.radioButtonAviUseTimestamps, resources.GetString("radioButtonAviUseTimestamps.ToolTip1"));
            this.toolTip1.SetToolTip(this.radioButtonAviUseTimestamps, resources.GetString("radioButtonAviUseTimestamps.ToolTip2"));
            this.toolTip5.SetToolTip(this.radioButtonAviUseTimestamps, resources.GetString("radioButtonAviUseTimestamps.ToolTip3"));
            this.toolTip3.SetToolTip(this.radioButtonAviUseTimestamps, resources.GetString("radioButtonAviUseTimestamps.ToolTip4"));
            this.radioButtonAviUseTimestamps.UseVisualStyleBackColor = true;
            // 
            // radioButtonForceFps
            // 
            resources.ApplyResources(this.radioButtonForceFps, "radioButtonForceFps");
            this.radioButtonForceFps.Name = "radioButtonForceFps";
            this.radioButtonForceFps.TabStop = true;
            this.toolTip4.SetToolTip(this.radioButtonForceFps, resources.GetString("radioButtonForceFps.ToolTip"));
            this.toolTip2.SetToolTip(this.radioButtonForceFps, resources.GetString("radioButtonForceFps.ToolTip1"));
            this.toolTip1.SetToolTip(this.radioButtonForceFps, resources.GetString("radioButtonForceFps.ToolTip2"));
            this.toolTip5.SetToolTip(this.radioButtonForceFps, resources.GetString("radioButtonForceFps.ToolTip3"));
            this.toolTip3.SetToolTip(this.radioButtonForceFps, resources.GetString("radioButtonForceFps.ToolTip4"));
            this.radioButtonForceFps.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.labelAviLimitWarn);
            this.groupBox1.Controls.Add(this.comboBoxVideoFormat);
            this.groupBox1.Controls.Add(this.labelVideoPlaybackNote);
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Controls.Add(this.buttonBrowse);
            this.groupBox1.Controls.Add(this.radioButtonVideo);
            this.groupBox1.Controls.Add(this.radioButtonImages);
            this.groupBox1.Controls.Add(this.textBoxTag);
            this.groupBox1.Controls.Add(this.labelFolder);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip3.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            this.toolTip4.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip1"));
            this.toolTip1.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip2"));
            this.toolTip5.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip3"));
            this.toolTip2.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip4"));
            // 
            // labelAviLimitWarn
            // 
            resources.ApplyResources(this.labelAviLimitWarn, "labelAviLimitWarn");
            this.labelAviLimitWarn.ForeColor = System.Drawing.Color.Red;
            this.labelAviLimitWarn.Name = "labelAviLimitWarn";
            this.toolTip2.SetToolTip(this.labelAviLimitWarn, resources.GetString("labelAviLimitWarn.ToolTip"));
            this.toolTip4.SetToolTip(this.labelAviLimitWarn, resources.GetString("labelAviLimitWarn.ToolTip1"));
            this.toolTip1.SetToolTip(this.labelAviLimitWarn, resources.GetString("labelAviLimitWarn.ToolTip2"));
            this.toolTip5.SetToolTip(this.labelAviLimitWarn, resources.GetString("labelAviLimitWarn.ToolTip3"));
            this.toolTip3.SetToolTip(this.labelAviLimitWarn, resources.GetString("labelAviLimitWarn.ToolTip4"));
            // 
            // comboBoxVideoFormat
            // 
            resources.ApplyResources(this.comboBoxVideoFormat, "comboBoxVideoFormat");
            this.comboBoxVideoFormat.FormattingEnabled = true;
            this.comboBoxVideoFormat.Items.AddRange(new object[] {
            resources.GetString("comboBoxVideoFormat.Items"),
            resources.GetString("comboBoxVideoFormat.Items1")});
            this.comboBoxVideoFormat.Name = "comboBoxVideoFormat";
            this.toolTip3.SetToolTip(this.comboBoxVideoFormat, resources.GetString("comboBoxVideoFormat.ToolTip"));
            this.toolTip2.SetToolTip(this.comboBoxVideoFormat, resources.GetString("comboBoxVideoFormat.ToolTip1"));
            this.toolTip1.SetToolTip(this.comboBoxVideoFormat, resources.GetString("comboBoxVideoFormat.ToolTip2"));
            this.toolTip4.SetToolTip(this.comboBoxVideoFormat, resources.GetString("comboBoxVideoFormat.ToolTip3"));
            this.toolTip5.SetToolTip(this.comboBoxVideoFormat, resources.GetString("comboBoxVideoFormat.ToolTip4"));
            this.comboBoxVideoFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxVideoFormat_SelectedIndexChanged);
            // 
            // labelVideoPlaybackNote
            // 
            resources.ApplyResources(this.labelVideoPlaybackNote, "labelVideoPlaybackNote");
            this.labelVideoPlaybackNote.ForeColor = System.Drawing.Color.DimGray;
            this.labelVideoPlaybackNote.Name = "labelVideoPlaybackNote";
            this.toolTip2.SetToolTip(this.labelVideoPlaybackNote, resources.GetString("labelVideoPlaybackNote.ToolTip"));
            this.toolTip4.SetToolTip(this.labelVideoPlaybackNote, resources.GetString("labelVideoPlaybackNote.ToolTip1"));
            this.toolTip1.SetToolTip(this.labelVideoPlaybackNote, resources.GetString("labelVideoPlaybackNote.ToolTip2"));
            this.toolTip5.SetToolTip(this.labelVideoPlaybackNote, resources.GetString("labelVideoPlaybackNote.ToolTip3"));
            this.toolTip3.SetToolTip(this.labelVideoPlaybackNote, resources.GetString("labelVideoPlaybackNote.ToolTip4"));
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.radioButtonAviUseTimestamps);
            this.panel1.Controls.Add(this.numericUpDownForcedFps);
            this.panel1.Controls.Add(this.labelAviStreamFps);
            this.panel1.Controls.Add(this.radioButtonForceFps);
            this.panel1.Name = "panel1";
            this.toolTip5.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
            this.toolTip3.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip1"));
            this.toolTip4.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip2"));
            this.toolTip1.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip3"));
            this.toolTip2.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip4"));
            // 
            // numericUpDownForcedFps
            // 
            resources.ApplyResources(this.numericUpDownForcedFps, "numericUpDownForcedFps");
            this.numericUpDownForcedFps.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numericUpDownForcedFps.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownForcedFps.Name = "numericUpDownForcedFps";
            this.toolTip4.SetToolTip(this.numericUpDownForcedFps, resources.GetString("numericUpDownForcedFps.ToolTip"));
            this.toolTip1.SetToolTip(this.numericUpDownForcedFps, resources.GetString("numericUpDownForcedFps.ToolTip1"));
            this.toolTip2.SetToolTip(this.numericUpDownForcedFps, resources.GetString("numericUpDownForcedFps.ToolTip2"));
            this.toolTip5.SetToolTip(this.numericUpDownForcedFps, resources.GetString("numericUpDownForcedFps.ToolTip3"));
            this.toolTip3.SetToolTip(this.numericUpDownForcedFps, resources.GetString("numericUpDownForcedFps.ToolTip4"));
            this.numericUpDownForcedFps.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // labelAviStreamFps
            // 
            resources.ApplyResources(this.labelAviStreamFps, "labelAviStreamFps");
            this.labelAviStreamFps.Name = "labelAviStreamFps";
            this.toolTip2.SetToolTip(this.labelAviStreamFps, resources.GetString("labelAviStreamFps.ToolTip"));
            this.toolTip4.SetToolTip(this.labelAviStreamFps, resources.GetString("labelAviStreamFps.ToolTip1"));
            this.toolTip1.SetToolTip(this.labelAviStreamFps, resources.GetString("labelAviStreamFps.ToolTip2"));
            this.toolTip5.SetToolTip(this.labelAviStreamFps, resources.GetString("labelAviStreamFps.ToolTip3"));
            this.toolTip3.SetToolTip(this.labelAviStreamFps, resources.GetString("labelAviStreamFps.ToolTip4"));
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.toolTip4.SetToolTip(this.buttonBrowse, resources.GetString("buttonBrowse.ToolTip"));
            this.toolTip1.SetToolTip(this.buttonBrowse, resources.GetString("buttonBrowse.ToolTip1"));
            this.toolTip2.SetToolTip(this.buttonBrowse, resources.GetString("buttonBrowse.ToolTip2"));
            this.toolTip5.SetToolTip(this.buttonBrowse, resources.GetString("buttonBrowse.ToolTip3"));
            this.toolTip3.SetToolTip(this.buttonBrowse, resources.GetString("buttonBrowse.ToolTip4"));
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // labelExpFolderValue
            // 
            resources.ApplyResources(this.labelExpFolderValue, "labelExpFolderValue");
            this.labelExpFolderValue.BackColor = System.Drawing.SystemColors.Control;
            this.labelExpFolderValue.CausesValidation = false;
            this.labelExpFolderValue.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelExpFolderValue.Name = "labelExpFolderValue";
            this.toolTip2.SetToolTip(this.labelExpFolderValue, resources.GetString("labelExpFolderValue.ToolTip"));
            this.toolTip4.SetToolTip(this.labelExpFolderValue, resources.GetString("labelExpFolderValue.ToolTip1"));
            this.toolTip1.SetToolTip(this.labelExpFolderValue, resources.GetString("labelExpFolderValue.ToolTip2"));
            this.toolTip5.SetToolTip(this.labelExpFolderValue, resources.GetString("labelExpFolderValue.ToolTip3"));
            this.toolTip3.SetToolTip(this.labelExpFolderValue, resources.GetString("labelExpFolderValue.ToolTip4"));
            // 
            // groupBoxExpFolder
            // 
            resources.ApplyResources(this.groupBoxExpFolder, "groupBoxExpFolder");
            this.groupBoxExpFolder.Controls.Add(this.labelExpFolderValue);
            this.groupBoxExpFolder.Name = "groupBoxExpFolder";
            this.groupBoxExpFolder.TabStop = false;
            this.toolTip3.SetToolTip(this.groupBoxExpFolder, resources.GetString("groupBoxExpFolder.ToolTip"));
            this.toolTip4.SetToolTip(this.groupBoxExpFolder, resources.GetString("groupBoxExpFolder.ToolTip1"));
            this.toolTip1.SetToolTip(this.groupBoxExpFolder, resources.GetString("groupBoxExpFolder.ToolTip2"));
            this.toolTip5.SetToolTip(this.groupBoxExpFolder, resources.GetString("groupBoxExpFolder.ToolTip3"));
            this.toolTip2.SetToolTip(this.groupBoxExpFolder, resources.GetString("groupBoxExpFolder.ToolTip4"));
            // 
            // ExportDialog
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupBoxExpFolder);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonRecSettings);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportDialog";
            this.toolTip2.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.toolTip3.SetToolTip(this, resources.GetString("$this.ToolTip1"));
            this.toolTip5.SetToolTip(this, resources.GetString("$this.ToolTip2"));
            this.toolTip4.SetToolTip(this, resources.GetString("$this.ToolTip3"));
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip4"));
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExpStop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExpStart)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownForcedFps)).EndInit();
            this.groupBoxExpFolder.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
