/*
 * Shows a modal editor for a grid's named lines, its heads-up text layer and its spacing settings,
 * and writes the edits back only when the dialog closes with OK or Yes. The constructor copies the
 * state of the grid, the GridSettings and the HUD settings (loaded from the main configuration)
 * into controls. Horizontal and vertical lines are paired by index with fixed arrays of four text
 * boxes and four position combo boxes. Four From/To combo pairs choose line pairs for delta
 * distances, and each To list is rebuilt whenever its From selection changes. On an accepted
 * close, the spacing is validated first, then line names, name positions and rotations, the HUD
 * settings and the grid settings are written and saved.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Versioning;
using System.Windows.Forms;

namespace IXVAVIO
{
	public class GridPropertiesDialog : Form
	{
		/// <summary>
		/// Grid whose lines fill the controls on open and receive names, name positions and
		/// rotations on an accepted close.
		/// </summary>
		private ControllableGrid _grid;

		/// <summary>
		/// Changed in place by updateGridSettings on an accepted close and handed back unchanged in
		/// identity by getGridSettings.
		/// </summary>
		private GridSettings _gridSettings;

		private MessageBundle _messages;

		/// <summary>
		/// Looked up once so the same string instance is both item 0 of every From list and the
		/// reference compared in getGridLinesDeltaDistSettings.
		/// </summary>
		private string _cachedLocalizedNoSelection;

		/// <summary>
		/// Entry i edits the name of the i-th horizontal grid line, so each direction can map at
		/// most four lines.
		/// </summary>
		private TextBox[] _horizontalLineNames;

		private TextBox[] _verticalLineNames;

		/// <summary>
		/// Entry i picks where the i-th horizontal line's name is drawn; it is read back by index
		/// in updateLineNameRenderPositions.
		/// </summary>
		private ComboBox[] _horizontalNamePositions;

		private ComboBox[] _verticalNamePositions;

		/// <summary>
		/// Loaded from the main configuration in the constructor and saved back to it only on an
		/// accepted close.
		/// </summary>
		private GridHudSettings _hudTextLayerSettings;

		/// <summary>
		/// All line tags, horizontal first and then vertical; with four of each, indexes 0-3 are
		/// horizontal and 4-7 vertical.
		/// </summary>
		private string[] _lineTags;

		private string[] _horizontalLineTags;

		private string[] _verticalLineTags;

		private TableLayoutPanel tableLayoutPanel;

		private GroupBox groupBox3;

		private GroupBox groupBox2;

		private GroupBox groupBox1;

		private TextBox textBoxH3;

		private TextBox textBoxH4;

		private TextBox textBoxH2;

		private TextBox textBoxH1;

		private Label label4;

		private Label label3;

		private Label label2;

		private Label label1;

		private Button buttonOk;

		private TextBox textBoxV3;

		private TextBox textBoxV4;

		private TextBox textBoxV2;

		private TextBox textBoxV1;

		private Label label5;

		private Label label6;

		private Label label7;

		private Label label8;

		private Label label9;

		private ComboBox comboBoxTo4;

		private ComboBox comboBoxTo3;

		private ComboBox comboBoxTo2;

		private ComboBox comboBoxTo1;

		private Label label17;

		private Label label18;

		private Label label16;

		private Label label15;

		private Label label14;

		private Label label13;

		private ComboBox comboBoxFrom4;

		private ComboBox comboBoxFrom3;

		private ComboBox comboBoxFrom2;

		private ComboBox comboBoxFrom1;

		private Label label12;

		private Label label11;

		private Label label10;

		private GroupBox groupBox4;

		private ComboBox comboBoxPosH4;

		private ComboBox comboBoxPosH3;

		private ComboBox comboBoxPosH2;

		private ComboBox comboBoxPosH1;

		private Label label23;

		private Label label24;

		private Label label25;

		private Label label26;

		private Label label19;

		private Label label20;

		private Label label21;

		private Label label22;

		private ComboBox comboBoxPosV4;

		private ComboBox comboBoxPosV3;

		private ComboBox comboBoxPosV2;

		private ComboBox comboBoxPosV1;

		/// <summary>
		/// Chooses where delta values are drawn; filled with one item per GridHudSettings.Position
		/// value.
		/// </summary>
		private ComboBox comboBoxPosOfDeltas;

		private Label label27;

		private CheckBox checkBoxOnlyShowDeltas;

		private Panel panel1;

		private Button buttonCancel;

		private ColorDialog colorDialog;

		/// <summary>
		/// Its BackColor is the only store of the chosen HUD text color between the color picker
		/// and the close handler.
		/// </summary>
		private Panel panelTextColor;

		private Button buttonPickColor;

		private Label label28;

		private NumericUpDown numericUpDownLineDecimals;

		private GroupBox groupBoxGridProperties;

		private Label label29;

		private Label label30;

		private NumericUpDown numericUpDownGridSpacing;

		private NumericUpDown numericUpDownDecimalPrecision;

		private Label labelGridSpacingUnit;

		private Label label34;

		private NumericUpDown numericRotVer;

		private Label label33;

		private Label label32;

		private NumericUpDown numericRotHoriz;

		private Label label31;

		private System.ComponentModel.Container components;

		/// <summary>
		/// The order of calls matters: the control arrays need InitializeComponent to have run, and
		/// the tag arrays must exist before the HUD step fills the From lists from them. If any
		/// step throws, the flag stays false and the finally block disposes the form before the
		/// exception leaves the constructor.
		/// </summary>
		public GridPropertiesDialog(ControllableGrid grid, GridSettings gridSettings, MessageBundle messages)
		{
			bool flag = false;
			try
			{
				this._grid = grid;
				this._gridSettings = gridSettings;
				this._messages = messages;
				this._cachedLocalizedNoSelection = messages.getLocalizedString("GridPropertiesNoSelection");
				AppConfig mainConfiguration = Configuration.getMainConfiguration();
				this._hudTextLayerSettings = mainConfiguration.loadGridHudSettings();
				this.InitializeComponent();
				this._horizontalLineNames = new TextBox[]
				{
					this.textBoxH1,
					this.textBoxH2,
					this.textBoxH3,
					this.textBoxH4
				};
				this._verticalLineNames = new TextBox[]
				{
					this.textBoxV1,
					this.textBoxV2,
					this.textBoxV3,
					this.textBoxV4
				};
				this._horizontalNamePositions = new ComboBox[]
				{
					this.comboBoxPosH1,
					this.comboBoxPosH2,
					this.comboBoxPosH3,
					this.comboBoxPosH4
				};
				this._verticalNamePositions = new ComboBox[]
				{
					this.comboBoxPosV1,
					this.comboBoxPosV2,
					this.comboBoxPosV3,
					this.comboBoxPosV4
				};
				findAndInitializeGridLineTags(this._grid);
				this.initLineNameBoxes(this._grid);
				this.initNamePositionControls(this._grid);
				this.initRotationValues(this._grid);
				this.initGridHudLayerSettings(this._hudTextLayerSettings);
				this.initGridAndGuidelineControls(this._gridSettings);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Drops references to the grid, the settings and the control arrays, and disposes the
		/// components container when one is set; it runs from Dispose(true).
		/// </summary>
		private void releaseResources()
		{
			this._horizontalLineNames = null;
			this._verticalLineNames = null;
			this._horizontalNamePositions = null;
			this._verticalNamePositions = null;
			this._hudTextLayerSettings = null;
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			this._grid = null;
			this._gridSettings = null;
			this._hudTextLayerSettings = null;
			this._lineTags = null;
			this._horizontalLineTags = null;
			this._verticalLineTags = null;
		}

		/// <summary>
		/// Builds the layout in six table rows and applies resources to every control. Both
		/// rotation boxes are capped at 359, both decimal boxes at 3, and the grid spacing allows
		/// 0.001 to 999999 with three decimals and starts at 10. Each From box gets a Tag from
		/// delta1 to delta4 that later serves as its delta setting id, and it gets a change handler
		/// that rebuilds the matching To list. OK and Cancel set the dialog result, and the closing
		/// handler decides whether the edits are applied.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GridPropertiesDialog));
			this.tableLayoutPanel = new TableLayoutPanel();
			this.groupBox3 = new GroupBox();
			this.comboBoxPosOfDeltas = new ComboBox();
			this.label27 = new Label();
			this.checkBoxOnlyShowDeltas = new CheckBox();
			this.comboBoxTo4 = new ComboBox();
			this.comboBoxTo3 = new ComboBox();
			this.comboBoxTo2 = new ComboBox();
			this.comboBoxTo1 = new ComboBox();
			this.label17 = new Label();
			this.label18 = new Label();
			this.label16 = new Label();
			this.label15 = new Label();
			this.label14 = new Label();
			this.label13 = new Label();
			this.comboBoxFrom4 = new ComboBox();
			this.comboBoxFrom3 = new ComboBox();
			this.comboBoxFrom2 = new ComboBox();
			this.comboBoxFrom1 = new ComboBox();
			this.label12 = new Label();
			this.label11 = new Label();
			this.label10 = new Label();
			this.label9 = new Label();
			this.groupBox2 = new GroupBox();
			this.label34 = new Label();
			this.numericRotVer = new NumericUpDown();
			this.label33 = new Label();
			this.textBoxV3 = new TextBox();
			this.textBoxV4 = new TextBox();
			this.textBoxV2 = new TextBox();
			this.textBoxV1 = new TextBox();
			this.label5 = new Label();
			this.label6 = new Label();
			this.label7 = new Label();
			this.label8 = new Label();
			this.groupBox1 = new GroupBox();
			this.label32 = new Label();
			this.numericRotHoriz = new NumericUpDown();
			this.label31 = new Label();
			this.textBoxH3 = new TextBox();
			this.textBoxH4 = new TextBox();
			this.textBoxH2 = new TextBox();
			this.textBoxH1 = new TextBox();
			this.label4 = new Label();
			this.label3 = new Label();
			this.label2 = new Label();
			this.label1 = new Label();
			this.groupBox4 = new GroupBox();
			this.numericUpDownLineDecimals = new NumericUpDown();
			this.label28 = new Label();
			this.comboBoxPosV4 = new ComboBox();
			this.comboBoxPosV3 = new ComboBox();
			this.comboBoxPosV2 = new ComboBox();
			this.comboBoxPosV1 = new ComboBox();
			this.comboBoxPosH4 = new ComboBox();
			this.comboBoxPosH3 = new ComboBox();
			this.comboBoxPosH2 = new ComboBox();
			this.comboBoxPosH1 = new ComboBox();
			this.label23 = new Label();
			this.label24 = new Label();
			this.label25 = new Label();
			this.label26 = new Label();
			this.label19 = new Label();
			this.label20 = new Label();
			this.label21 = new Label();
			this.label22 = new Label();
			this.panel1 = new Panel();
			this.panelTextColor = new Panel();
			this.buttonPickColor = new Button();
			this.buttonCancel = new Button();
			this.buttonOk = new Button();
			this.groupBoxGridProperties = new GroupBox();
			this.labelGridSpacingUnit = new Label();
			this.numericUpDownDecimalPrecision = new NumericUpDown();
			this.numericUpDownGridSpacing = new NumericUpDown();
			this.label30 = new Label();
			this.label29 = new Label();
			this.colorDialog = new ColorDialog();
			this.tableLayoutPanel.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.numericRotVer).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.numericRotHoriz).BeginInit();
			this.groupBox4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.numericUpDownLineDecimals).BeginInit();
			this.panel1.SuspendLayout();
			this.groupBoxGridProperties.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.numericUpDownDecimalPrecision).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.numericUpDownGridSpacing).BeginInit();
			base.SuspendLayout();
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Controls.Add(this.groupBox3, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.groupBox2, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.groupBox1, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.groupBox4, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.panel1, 0, 5);
			this.tableLayoutPanel.Controls.Add(this.groupBoxGridProperties, 0, 4);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.comboBoxPosOfDeltas);
			this.groupBox3.Controls.Add(this.label27);
			this.groupBox3.Controls.Add(this.checkBoxOnlyShowDeltas);
			this.groupBox3.Controls.Add(this.comboBoxTo4);
			this.groupBox3.Controls.Add(this.comboBoxTo3);
			this.groupBox3.Controls.Add(this.comboBoxTo2);
			this.groupBox3.Controls.Add(this.comboBoxTo1);
			this.groupBox3.Controls.Add(this.label17);
			this.groupBox3.Controls.Add(this.label18);
			this.groupBox3.Controls.Add(this.label16);
			this.groupBox3.Controls.Add(this.label15);
			this.groupBox3.Controls.Add(this.label14);
			this.groupBox3.Controls.Add(this.label13);
			this.groupBox3.Controls.Add(this.comboBoxFrom4);
			this.groupBox3.Controls.Add(this.comboBoxFrom3);
			this.groupBox3.Controls.Add(this.comboBoxFrom2);
			this.groupBox3.Controls.Add(this.comboBoxFrom1);
			this.groupBox3.Controls.Add(this.label12);
			this.groupBox3.Controls.Add(this.label11);
			this.groupBox3.Controls.Add(this.label10);
			this.groupBox3.Controls.Add(this.label9);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			resources.ApplyResources(this.comboBoxPosOfDeltas, "comboBoxPosOfDeltas");
			this.comboBoxPosOfDeltas.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPosOfDeltas.FormattingEnabled = true;
			this.comboBoxPosOfDeltas.Name = "comboBoxPosOfDeltas";
			resources.ApplyResources(this.label27, "label27");
			this.label27.Name = "label27";
			resources.ApplyResources(this.checkBoxOnlyShowDeltas, "checkBoxOnlyShowDeltas");
			this.checkBoxOnlyShowDeltas.Name = "checkBoxOnlyShowDeltas";
			this.checkBoxOnlyShowDeltas.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.comboBoxTo4, "comboBoxTo4");
			this.comboBoxTo4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTo4.FormattingEnabled = true;
			this.comboBoxTo4.Name = "comboBoxTo4";
			resources.ApplyResources(this.comboBoxTo3, "comboBoxTo3");
			this.comboBoxTo3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTo3.FormattingEnabled = true;
			this.comboBoxTo3.Name = "comboBoxTo3";
			resources.ApplyResources(this.comboBoxTo2, "comboBoxTo2");
			this.comboBoxTo2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTo2.FormattingEnabled = true;
			this.comboBoxTo2.Name = "comboBoxTo2";
			resources.ApplyResources(this.comboBoxTo1, "comboBoxTo1");
			this.comboBoxTo1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTo1.FormattingEnabled = true;
			this.comboBoxTo1.Name = "comboBoxTo1";
			resources.ApplyResources(this.label17, "label17");
			this.label17.Name = "label17";
			resources.ApplyResources(this.label18, "label18");
			this.label18.Name = "label18";
			resources.ApplyResources(this.label16, "label16");
			this.label16.Name = "label16";
			resources.ApplyResources(this.label15, "label15");
			this.label15.Name = "label15";
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			resources.ApplyResources(this.comboBoxFrom4, "comboBoxFrom4");
			this.comboBoxFrom4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFrom4.FormattingEnabled = true;
			this.comboBoxFrom4.Name = "comboBoxFrom4";
			this.comboBoxFrom4.Tag = "delta4";
			this.comboBoxFrom4.SelectedIndexChanged += new System.EventHandler(this.comboBoxFrom4_SelectedIndexChanged);
			resources.ApplyResources(this.comboBoxFrom3, "comboBoxFrom3");
			this.comboBoxFrom3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFrom3.FormattingEnabled = true;
			this.comboBoxFrom3.Name = "comboBoxFrom3";
			this.comboBoxFrom3.Tag = "delta3";
			this.comboBoxFrom3.SelectedIndexChanged += new System.EventHandler(this.comboBoxFrom3_SelectedIndexChanged);
			resources.ApplyResources(this.comboBoxFrom2, "comboBoxFrom2");
			this.comboBoxFrom2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFrom2.FormattingEnabled = true;
			this.comboBoxFrom2.Name = "comboBoxFrom2";
			this.comboBoxFrom2.Tag = "delta2";
			this.comboBoxFrom2.SelectedIndexChanged += new System.EventHandler(this.comboBoxFrom2_SelectedIndexChanged);
			resources.ApplyResources(this.comboBoxFrom1, "comboBoxFrom1");
			this.comboBoxFrom1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFrom1.FormattingEnabled = true;
			this.comboBoxFrom1.Name = "comboBoxFrom1";
			this.comboBoxFrom1.Tag = "delta1";
			this.comboBoxFrom1.SelectedIndexChanged += new System.EventHandler(this.comboBoxFrom1_SelectedIndexChanged);
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.label34);
			this.groupBox2.Controls.Add(this.numericRotVer);
			this.groupBox2.Controls.Add(this.label33);
			this.groupBox2.Controls.Add(this.textBoxV3);
			this.groupBox2.Controls.Add(this.textBoxV4);
			this.groupBox2.Controls.Add(this.textBoxV2);
			this.groupBox2.Controls.Add(this.textBoxV1);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			resources.ApplyResources(this.label34, "label34");
			this.label34.Name = "label34";
			resources.ApplyResources(this.numericRotVer, "numericRotVer");
			int[] bits = new int[4];
			bits[0] = 359;
			this.numericRotVer.Maximum = new decimal(bits);
			this.numericRotVer.Name = "numericRotVer";
			resources.ApplyResources(this.label33, "label33");
			this.label33.Name = "label33";
			resources.ApplyResources(this.textBoxV3, "textBoxV3");
			this.textBoxV3.Name = "textBoxV3";
			resources.ApplyResources(this.textBoxV4, "textBoxV4");
			this.textBoxV4.Name = "textBoxV4";
			resources.ApplyResources(this.textBoxV2, "textBoxV2");
			this.textBoxV2.Name = "textBoxV2";
			resources.ApplyResources(this.textBoxV1, "textBoxV1");
			this.textBoxV1.Name = "textBoxV1";
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.label32);
			this.groupBox1.Controls.Add(this.numericRotHoriz);
			this.groupBox1.Controls.Add(this.label31);
			this.groupBox1.Controls.Add(this.textBoxH3);
			this.groupBox1.Controls.Add(this.textBoxH4);
			this.groupBox1.Controls.Add(this.textBoxH2);
			this.groupBox1.Controls.Add(this.textBoxH1);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			resources.ApplyResources(this.label32, "label32");
			this.label32.Name = "label32";
			resources.ApplyResources(this.numericRotHoriz, "numericRotHoriz");
			int[] array = new int[4];
			array[0] = 359;
			this.numericRotHoriz.Maximum = new decimal(array);
			this.numericRotHoriz.Name = "numericRotHoriz";
			resources.ApplyResources(this.label31, "label31");
			this.label31.Name = "label31";
			resources.ApplyResources(this.textBoxH3, "textBoxH3");
			this.textBoxH3.Name = "textBoxH3";
			resources.ApplyResources(this.textBoxH4, "textBoxH4");
			this.textBoxH4.Name = "textBoxH4";
			resources.ApplyResources(this.textBoxH2, "textBoxH2");
			this.textBoxH2.Name = "textBoxH2";
			resources.ApplyResources(this.textBoxH1, "textBoxH1");
			this.textBoxH1.Name = "textBoxH1";
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.numericUpDownLineDecimals);
			this.groupBox4.Controls.Add(this.label28);
			this.groupBox4.Controls.Add(this.comboBoxPosV4);
			this.groupBox4.Controls.Add(this.comboBoxPosV3);
			this.groupBox4.Controls.Add(this.comboBoxPosV2);
			this.groupBox4.Controls.Add(this.comboBoxPosV1);
			this.groupBox4.Controls.Add(this.comboBoxPosH4);
			this.groupBox4.Controls.Add(this.comboBoxPosH3);
			this.groupBox4.Controls.Add(this.comboBoxPosH2);
			this.groupBox4.Controls.Add(this.comboBoxPosH1);
			this.groupBox4.Controls.Add(this.label23);
			this.groupBox4.Controls.Add(this.label24);
			this.groupBox4.Controls.Add(this.label25);
			this.groupBox4.Controls.Add(this.label26);
			this.groupBox4.Controls.Add(this.label19);
			this.groupBox4.Controls.Add(this.label20);
			this.groupBox4.Controls.Add(this.label21);
			this.groupBox4.Controls.Add(this.label22);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			resources.ApplyResources(this.numericUpDownLineDecimals, "numericUpDownLineDecimals");
			int[] maximum = new int[]
			{
				3,
				0,
				0,
				0
			};
			this.numericUpDownLineDecimals.Maximum = new decimal(maximum);
			this.numericUpDownLineDecimals.Name = "numericUpDownLineDecimals";
			resources.ApplyResources(this.label28, "label28");
			this.label28.Name = "label28";
			resources.ApplyResources(this.comboBoxPosV4, "comboBoxPosV4");
			this.comboBoxPosV4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPosV4.FormattingEnabled = true;
			this.comboBoxPosV4.Name = "comboBoxPosV4";
			resources.ApplyResources(this.comboBoxPosV3, "comboBoxPosV3");
			this.comboBoxPosV3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPosV3.FormattingEnabled = true;
			this.comboBoxPosV3.Name = "comboBoxPosV3";
			resources.ApplyResources(this.comboBoxPosV2, "comboBoxPosV2");
			this.comboBoxPosV2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPosV2.FormattingEnabled = true;
			this.comboBoxPosV2.Name = "comboBoxPosV2";
			resources.ApplyResources(this.comboBoxPosV1, "comboBoxPosV1");
			this.comboBoxPosV1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPosV1.FormattingEnabled = true;
			this.comboBoxPosV1.Name = "comboBoxPosV1";
			resources.ApplyResources(this.comboBoxPosH4, "comboBoxPosH4");
			this.comboBoxPosH4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPosH4.FormattingEnabled = true;
			this.comboBoxPosH4.Name = "comboBoxPosH4";
			resources.ApplyResources(this.comboBoxPosH3, "comboBoxPosH3");
			this.comboBoxPosH3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPosH3.FormattingEnabled = true;
			this.comboBoxPosH3.Name = "comboBoxPosH3";
			resources.ApplyResources(this.comboBoxPosH2, "comboBoxPosH2");
			this.comboBoxPosH2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPosH2.FormattingEnabled = true;
			this.comboBoxPosH2.Name = "comboBoxPosH2";
			resources.ApplyResources(this.comboBoxPosH1, "comboBoxPosH1");
			this.comboBoxPosH1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPosH1.FormattingEnabled = true;
			this.comboBoxPosH1.Name = "comboBoxPosH1";
			resources.ApplyResources(this.label23, "label23");
			this.label23.Name = "label23";
			resources.ApplyResources(this.label24, "label24");
			this.label24.Name = "label24";
			resources.ApplyResources(this.label25, "label25");
			this.label25.Name = "label25";
			resources.ApplyResources(this.label26, "label26");
			this.label26.Name = "label26";
			resources.ApplyResources(this.label19, "label19");
			this.label19.Name = "label19";
			resources.ApplyResources(this.label20, "label20");
			this.label20.Name = "label20";
			resources.ApplyResources(this.label21, "label21");
			this.label21.Name = "label21";
			resources.ApplyResources(this.label22, "label22");
			this.label22.Name = "label22";
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.panelTextColor);
			this.panel1.Controls.Add(this.buttonPickColor);
			this.panel1.Controls.Add(this.buttonCancel);
			this.panel1.Controls.Add(this.buttonOk);
			this.panel1.Name = "panel1";
			resources.ApplyResources(this.panelTextColor, "panelTextColor");
			this.panelTextColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelTextColor.Name = "panelTextColor";
			resources.ApplyResources(this.buttonPickColor, "buttonPickColor");
			this.buttonPickColor.Name = "buttonPickColor";
			this.buttonPickColor.UseVisualStyleBackColor = true;
			this.buttonPickColor.Click += new System.EventHandler(this.buttonPickColor_Click);
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			resources.ApplyResources(this.groupBoxGridProperties, "groupBoxGridProperties");
			this.groupBoxGridProperties.Controls.Add(this.labelGridSpacingUnit);
			this.groupBoxGridProperties.Controls.Add(this.numericUpDownDecimalPrecision);
			this.groupBoxGridProperties.Controls.Add(this.numericUpDownGridSpacing);
			this.groupBoxGridProperties.Controls.Add(this.label30);
			this.groupBoxGridProperties.Controls.Add(this.label29);
			this.groupBoxGridProperties.Name = "groupBoxGridProperties";
			this.groupBoxGridProperties.TabStop = false;
			resources.ApplyResources(this.labelGridSpacingUnit, "labelGridSpacingUnit");
			this.labelGridSpacingUnit.Name = "labelGridSpacingUnit";
			resources.ApplyResources(this.numericUpDownDecimalPrecision, "numericUpDownDecimalPrecision");
			int[] array2 = new int[4];
			array2[0] = 3;
			this.numericUpDownDecimalPrecision.Maximum = new decimal(array2);
			this.numericUpDownDecimalPrecision.Name = "numericUpDownDecimalPrecision";
			resources.ApplyResources(this.numericUpDownGridSpacing, "numericUpDownGridSpacing");
			this.numericUpDownGridSpacing.DecimalPlaces = 3;
			int[] array3 = new int[4];
			array3[0] = 999999;
			this.numericUpDownGridSpacing.Maximum = new decimal(array3);
			int[] array4 = new int[4];
			array4[0] = 1;
			array4[3] = 196608;
			this.numericUpDownGridSpacing.Minimum = new decimal(array4);
			this.numericUpDownGridSpacing.Name = "numericUpDownGridSpacing";
			int[] array5 = new int[4];
			array5[0] = 10;
			this.numericUpDownGridSpacing.Value = new decimal(array5);
			resources.ApplyResources(this.label30, "label30");
			this.label30.Name = "label30";
			resources.ApplyResources(this.label29, "label29");
			this.label29.Name = "label29";
			this.colorDialog.AnyColor = true;
			this.colorDialog.FullOpen = true;
			this.colorDialog.ShowHelp = true;
			this.colorDialog.SolidColorOnly = true;
			base.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.buttonCancel;
			base.Controls.Add(this.tableLayoutPanel);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "GridPropertiesDialog";
			base.ShowInTaskbar = false;
			base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GridPropertiesDialog_FormClosing);
			base.Shown += new System.EventHandler(this.GridPropertiesDialog_Shown);
			this.tableLayoutPanel.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.numericRotVer).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.numericRotHoriz).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.numericUpDownLineDecimals).EndInit();
			this.panel1.ResumeLayout(false);
			this.groupBoxGridProperties.ResumeLayout(false);
			this.groupBoxGridProperties.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.numericUpDownDecimalPrecision).EndInit();
			((System.ComponentModel.ISupportInitialize)this.numericUpDownGridSpacing).EndInit();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Returns the instance given to the constructor; after an accepted close it holds the
		/// edited spacing and decimal counts.
		/// </summary>
		public GridSettings getGridSettings()
		{
			return this._gridSettings;
		}

		/// <summary>
		/// Copies each grid line's name into the text box of the same index, horizontal lines first
		/// and then vertical ones.
		/// </summary>
		private void initLineNameBoxes(ControllableGrid lineGrid)
		{
			GridLine[] array = lineGrid.getHorizontalGridLines();
			int num = 0;
			if (0 < array.Length)
			{
				do
				{
					this._horizontalLineNames[num].Text = array[num].Name;
					num++;
				}
				while (num < array.Length);
			}
			GridLine[] array2 = lineGrid.getVerticalGridLines();
			int num2 = 0;
			if (0 < array2.Length)
			{
				do
				{
					this._verticalLineNames[num2].Text = array2[num2].Name;
					num2++;
				}
				while (num2 < array2.Length);
			}
		}

		/// <summary>
		/// The 1E+09 start values make the first line's rotation the minimum, so each box shows the
		/// smallest rotation in its direction. With rotations 10, 5 and 20 the box shows 5. With no
		/// lines the start value is clamped to 359.
		/// </summary>
		private void initRotationValues(ControllableGrid lineGrid)
		{
			float a = 1E+09f;
			float a2 = 1E+09f;
			GridLine[] array = lineGrid.getHorizontalGridLines();
			int num = 0;
			if (0 < array.Length)
			{
				do
				{
					a = System.Math.Min(a, array[num].RotationDegrees);
					num++;
				}
				while (num < array.Length);
			}
			GridLine[] array2 = lineGrid.getVerticalGridLines();
			int num2 = 0;
			if (0 < array2.Length)
			{
				do
				{
					a2 = System.Math.Min(a2, array2[num2].RotationDegrees);
					num2++;
				}
				while (num2 < array2.Length);
			}
			decimal value = new decimal(this.clampRotation(a));
			this.numericRotHoriz.Value = value;
			decimal value2 = new decimal(this.clampRotation(a2));
			this.numericRotVer.Value = value2;
		}

		/// <summary>
		/// Keeps the value within the NumericUpDown range 0 to 359, so -3 becomes 0 and 400 becomes
		/// 359; assigning an out-of-range Value would throw.
		/// </summary>
		private float clampRotation(float degrees)
		{
			return System.Math.Min(System.Math.Max(degrees, 0f), 359f);
		}

		/// <summary>
		/// Writes the text box texts back to the lines by index, the reverse of initLineNameBoxes.
		/// </summary>
		private void updateLineNames(ControllableGrid lineGrid)
		{
			GridLine[] array = lineGrid.getHorizontalGridLines();
			int num = 0;
			if (0 < array.Length)
			{
				do
				{
					array[num].Name = this._horizontalLineNames[num].Text;
					num++;
				}
				while (num < array.Length);
			}
			GridLine[] array2 = lineGrid.getVerticalGridLines();
			int num2 = 0;
			if (0 < array2.Length)
			{
				do
				{
					array2[num2].Name = this._verticalLineNames[num2].Text;
					num2++;
				}
				while (num2 < array2.Length);
			}
		}

		/// <summary>
		/// Gives every line of a direction the single value from its box, so rotations that
		/// differed per line become the same after an accepted close.
		/// </summary>
		private void updateLineRotations(ControllableGrid lineGrid)
		{
			float num = decimal.ToSingle(this.numericRotHoriz.Value);
			GridLine[] array = lineGrid.getHorizontalGridLines();
			int num2 = 0;
			if (0 < array.Length)
			{
				do
				{
					array[num2].RotationDegrees = num;
					num2++;
				}
				while (num2 < array.Length);
			}
			float num3 = decimal.ToSingle(this.numericRotVer.Value);
			GridLine[] array2 = lineGrid.getVerticalGridLines();
			int num4 = 0;
			if (0 < array2.Length)
			{
				do
				{
					array2[num4].RotationDegrees = num3;
					num4++;
				}
				while (num4 < array2.Length);
			}
		}

		/// <summary>
		/// Casts each position box's selected item back to its enum value; a box with no selection
		/// would give a null item here.
		/// </summary>
		private void updateLineNameRenderPositions(ControllableGrid lineGrid)
		{
			GridLine[] array = lineGrid.getHorizontalGridLines();
			int num = 0;
			LocalizedSelectItem<GridLine.NameRenderPos> verticalItem;
			if (0 < array.Length)
			{
				do
				{
					LocalizedSelectItem<GridLine.NameRenderPos> localizedSelectItem = (LocalizedSelectItem<GridLine.NameRenderPos>)this._horizontalNamePositions[num].SelectedItem;
					array[num].NameRenderPosition = localizedSelectItem.getItemValue();
					num++;
				}
				while (num < array.Length);
			}
			GridLine[] array2 = lineGrid.getVerticalGridLines();
			int num2 = 0;
			if (0 < array2.Length)
			{
				do
				{
					verticalItem = (LocalizedSelectItem<GridLine.NameRenderPos>)this._verticalNamePositions[num2].SelectedItem;
					array2[num2].NameRenderPosition = verticalItem.getItemValue();
					num2++;
				}
				while (num2 < array2.Length);
			}
		}

		/// <summary>
		/// Copies the check box, the position choice and the panel color into the settings. Each of
		/// the four delta settings built from the combo pairs then replaces the stored setting with
		/// the same id through set.
		/// </summary>
		private void updateHudTextLayerSettings(GridHudSettings settings)
		{
			settings.setShowOnlyDeltaValues(this.checkBoxOnlyShowDeltas.Checked);
			LocalizedSelectItem<GridHudSettings.Position> localizedSelectItem = (LocalizedSelectItem<GridHudSettings.Position>)this.comboBoxPosOfDeltas.SelectedItem;
			GridHudSettings.Position itemValue = localizedSelectItem.getItemValue();
			settings.setRenderPosition(itemValue);
			System.Drawing.Color backColor = this.panelTextColor.BackColor;
			settings.setHudTextColor(backColor);
			GridLinesDeltaDistSetting[] allGridLinesDeltaDistSettings = this.getAllGridLinesDeltaDistSettings();
			int num = 0;
			if (0 < allGridLinesDeltaDistSettings.Length)
			{
				do
				{
					GridLinesDeltaDistSetting gridLinesDeltaDistSetting = allGridLinesDeltaDistSettings[num];
					GridLinesDeltaDistSetting gridLinesDeltaDistSetting2 = settings.findLineDeltaDistSettingById(gridLinesDeltaDistSetting.getId());
					gridLinesDeltaDistSetting2.set(gridLinesDeltaDistSetting);
					num++;
				}
				while (num < allGridLinesDeltaDistSettings.Length);
			}
		}

		/// <summary>
		/// Builds one select item per enum value, with the resource key formed as NameRenderPos
		/// followed by the enum member's name, plus the name returned by GridLine for that value.
		/// </summary>
		private LocalizedSelectItem<GridLine.NameRenderPos>[] createRenderPosSelectItems(GridLine.NameRenderPos[] values)
		{
			int num = values.Length;
			LocalizedSelectItem<GridLine.NameRenderPos>[] array = new LocalizedSelectItem<GridLine.NameRenderPos>[num];
			int num2 = 0;
			if (0 < num)
			{
				do
				{
					GridLine.NameRenderPos nameRenderPos = values[num2];
					string key = "NameRenderPos" + nameRenderPos.ToString();
					string renderPositionNameByEnum = GridLine.getRenderPositionNameByEnum(nameRenderPos);
					string localizedString = this._messages.getLocalizedString(key);
					LocalizedSelectItem<GridLine.NameRenderPos> localizedSelectItem = new LocalizedSelectItem<GridLine.NameRenderPos>(nameRenderPos, renderPositionNameByEnum, localizedString);
					array[num2] = localizedSelectItem;
					num2++;
				}
				while (num2 < values.Length);
			}
			return array;
		}

		/// <summary>
		/// Returns the index of the item carrying posToFind, or -1 when none matches; assigning -1
		/// to SelectedIndex leaves the box with no selection.
		/// </summary>
		private int findNameRenderPosComboBoxIdx(GridLine.NameRenderPos posToFind, ComboBox box)
		{
			ComboBox.ObjectCollection items = box.Items;
			int num = 0;
			if (0 < items.Count)
			{
				do
				{
					if (((LocalizedSelectItem<GridLine.NameRenderPos>)items[num]).getItemValue() == posToFind)
					{
						return num;
					}
					num++;
				}
				while (num < items.Count);
			}
			return -1;
		}

		/// <summary>
		/// The same item instances are added to all four boxes of a direction. Each box is then set
		/// from the line found by its fixed tag, H1 to H4 or V1 to V4.
		/// </summary>
		private void initNamePositionControls(ControllableGrid lineGrid)
		{
			GridLine.NameRenderPos[] horizontalRenderPositions = GridLine.getHorizontalRenderPositions();
			GridLine.NameRenderPos[] verticalRenderPositions = GridLine.getVerticalRenderPositions();
			LocalizedSelectItem<GridLine.NameRenderPos>[] array = this.createRenderPosSelectItems(horizontalRenderPositions);
			LocalizedSelectItem<GridLine.NameRenderPos>[] array2 = this.createRenderPosSelectItems(verticalRenderPositions);
			this.comboBoxPosH1.Items.AddRange(array);
			this.comboBoxPosH2.Items.AddRange(array);
			this.comboBoxPosH3.Items.AddRange(array);
			this.comboBoxPosH4.Items.AddRange(array);
			this.comboBoxPosV1.Items.AddRange(array2);
			this.comboBoxPosV2.Items.AddRange(array2);
			this.comboBoxPosV3.Items.AddRange(array2);
			this.comboBoxPosV4.Items.AddRange(array2);
			this.comboBoxPosH1.SelectedIndex = this.findNameRenderPosComboBoxIdx(lineGrid.findGridLineByTag("H1").NameRenderPosition, this.comboBoxPosH1);
			this.comboBoxPosH2.SelectedIndex = this.findNameRenderPosComboBoxIdx(lineGrid.findGridLineByTag("H2").NameRenderPosition, this.comboBoxPosH2);
			this.comboBoxPosH3.SelectedIndex = this.findNameRenderPosComboBoxIdx(lineGrid.findGridLineByTag("H3").NameRenderPosition, this.comboBoxPosH3);
			this.comboBoxPosH4.SelectedIndex = this.findNameRenderPosComboBoxIdx(lineGrid.findGridLineByTag("H4").NameRenderPosition, this.comboBoxPosH4);
			this.comboBoxPosV1.SelectedIndex = this.findNameRenderPosComboBoxIdx(lineGrid.findGridLineByTag("V1").NameRenderPosition, this.comboBoxPosV1);
			this.comboBoxPosV2.SelectedIndex = this.findNameRenderPosComboBoxIdx(lineGrid.findGridLineByTag("V2").NameRenderPosition, this.comboBoxPosV2);
			this.comboBoxPosV3.SelectedIndex = this.findNameRenderPosComboBoxIdx(lineGrid.findGridLineByTag("V3").NameRenderPosition, this.comboBoxPosV3);
			this.comboBoxPosV4.SelectedIndex = this.findNameRenderPosComboBoxIdx(lineGrid.findGridLineByTag("V4").NameRenderPosition, this.comboBoxPosV4);
		}

		/// <summary>
		/// Fills the per-direction tag arrays and the combined _lineTags in which vertical tags
		/// follow the horizontal ones, offset by the horizontal count.
		/// </summary>
		private void findAndInitializeGridLineTags(ControllableGrid lineGrid)
		{
			GridLine[] array = lineGrid.getHorizontalGridLines();
			GridLine[] array2 = lineGrid.getVerticalGridLines();
			this._lineTags = new string[array2.Length + array.Length];
			this._horizontalLineTags = new string[array.Length];
			int num = 0;
			if (0 < this._horizontalLineTags.Length)
			{
				do
				{
					this._horizontalLineTags[num] = array[num].Tag;
					this._lineTags[num] = array[num].Tag;
					num++;
				}
				while (num < this._horizontalLineTags.Length);
			}
			this._verticalLineTags = new string[array.Length];
			int num2 = 0;
			if (0 < this._verticalLineTags.Length)
			{
				do
				{
					this._verticalLineTags[num2] = array2[num2].Tag;
					this._lineTags[array.Length + num2] = array2[num2].Tag;
					num2++;
				}
				while (num2 < this._verticalLineTags.Length);
			}
		}

		private string[] getNamePositionNames(GridLine.NameRenderPos[] positions)
		{
			var renderPositionNameMap = GridLine.getRenderPositionNameMap();
			int num = positions.Length;
			string[] array = new string[num];
			int num2 = 0;
			if (0 < num)
			{
				do
				{
					array[num2] = GridLine.getRenderPositionNameByEnum(positions[num2]);
					num2++;
				}
				while (num2 < positions.Length);
			}
			return array;
		}

		/// <summary>
		/// Lists every Position enum value in declaration order with a localized text from the key
		/// Position plus the member name. The index of the value equal to the saved position is
		/// kept; it stays -1 if none matches. The delta pairs are filled last from the stored
		/// settings.
		/// </summary>
		private void initGridHudLayerSettings(GridHudSettings settings)
		{
			GridHudSettings.Position renderPosition = settings.getRenderPosition();
			int num = -1;
			this.comboBoxPosOfDeltas.Items.Clear();
			GridHudSettings.Position[] array = (GridHudSettings.Position[])System.Enum.GetValues(typeof(GridHudSettings.Position));
			int num2 = array.Length;
			int num3 = 0;
			if (0 < num2)
			{
				do
				{
					GridHudSettings.Position position = array[num3];
					string key = "Position" + position.ToString();
					string renderPositionNameByEnum = GridHudSettings.getRenderPositionNameByEnum(position);
					string localizedString = this._messages.getLocalizedString(key);
					LocalizedSelectItem<GridHudSettings.Position> localizedSelectItem = new LocalizedSelectItem<GridHudSettings.Position>(position, renderPositionNameByEnum, localizedString);
					this.comboBoxPosOfDeltas.Items.Add(localizedSelectItem);
					int selectedIdx = num;
					if (position == renderPosition)
					{
						selectedIdx = num3;
					}
					num = selectedIdx;
					num3++;
				}
				while (num3 < array.Length);
			}
			this.comboBoxPosOfDeltas.SelectedIndex = num;
			this.checkBoxOnlyShowDeltas.Checked = settings.isShowOnlyDeltaValues();
			System.Drawing.Color hudTextColor = settings.getHudTextColor();
			this.panelTextColor.BackColor = hudTextColor;
			this.panelTextColor.Refresh();
			this.initGridLineDeltaDistanceSelections(settings.getLineDeltaDistSettings());
		}

		/// <summary>
		/// Only the X spacing is loaded into the single spacing box, and a null unit label is shown
		/// as empty text.
		/// </summary>
		private void initGridAndGuidelineControls(GridSettings settings)
		{
			this.numericUpDownLineDecimals.Value = System.Convert.ToDecimal(settings.getNumOfGuideLineLabelDecimals());
			string unitLabel = settings.getUnitLabel();
			this.numericUpDownGridSpacing.Value = System.Convert.ToDecimal(settings.getGridUnitSpacingX());
			this.numericUpDownDecimalPrecision.Value = System.Convert.ToDecimal(settings.getNumOfLabelValueDecimals());
			string text;
			if (unitLabel != null)
			{
				text = unitLabel;
			}
			else
			{
				text = "";
			}
			this.labelGridSpacingUnit.Text = text;
		}

		/// <summary>
		/// IndexOf returns -1 when the tag is missing, so the test against 0 is true only for tags
		/// in the horizontal array.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool isHorizontalLineTag(string tag)
		{
			return System.Array.IndexOf<string>(this._horizontalLineTags, tag) >= GridPropertiesDialog.kIdxOfNoSelectionItem;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool isVerticalLineTag(string tag)
		{
			return System.Array.IndexOf<string>(this._verticalLineTags, tag) >= GridPropertiesDialog.kIdxOfNoSelectionItem;
		}

		/// <summary>
		/// The no-selection entry sits at index 0 of every From box, so this checks for that entry.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool isNoSelectionSelected(ComboBox box)
		{
			return box.SelectedIndex == GridPropertiesDialog.kIdxOfNoSelectionItem;
		}

		private string[] getAllGridLineTags()
		{
			return this._lineTags;
		}

		/// <summary>
		/// Puts the no-selection text at index 0 and shifts the tags up by one; tags H1, H2 and V1
		/// give [no selection, H1, H2, V1].
		/// </summary>
		private string[] getAllGridDeltaDistanceLineOptions()
		{
			string[] allGridLineTags = this.getAllGridLineTags();
			string[] array = new string[allGridLineTags.Length + 1];
			array[GridPropertiesDialog.kIdxOfNoSelectionItem] = this._cachedLocalizedNoSelection;
			int num = 0;
			if (0 < allGridLineTags.Length)
			{
				do
				{
					int num2 = num + 1;
					array[num2] = allGridLineTags[num];
					num = num2;
				}
				while (num < allGridLineTags.Length);
			}
			return array;
		}

		/// <summary>
		/// Needs at least four stored settings. Each To box's Tag is set before its From selection,
		/// because setting SelectedItem raises SelectedIndexChanged and
		/// updateDeltaDistanceToOptions reads that Tag to restore the saved To line.
		/// </summary>
		private void initGridLineDeltaDistanceSelections(GridLinesDeltaDistSetting[] settings)
		{
			string[] allGridDeltaDistanceLineOptions = this.getAllGridDeltaDistanceLineOptions();
			this.comboBoxFrom1.Items.AddRange(allGridDeltaDistanceLineOptions);
			this.comboBoxFrom2.Items.AddRange(allGridDeltaDistanceLineOptions);
			this.comboBoxFrom3.Items.AddRange(allGridDeltaDistanceLineOptions);
			this.comboBoxFrom4.Items.AddRange(allGridDeltaDistanceLineOptions);
			this.comboBoxTo1.Tag = settings[0];
			this.comboBoxTo2.Tag = settings[1];
			this.comboBoxTo3.Tag = settings[2];
			this.comboBoxTo4.Tag = settings[3];
			this.comboBoxFrom1.SelectedItem = this.getLineDeltaFromSelection(settings[0]);
			this.comboBoxFrom2.SelectedItem = this.getLineDeltaFromSelection(settings[1]);
			this.comboBoxFrom3.SelectedItem = this.getLineDeltaFromSelection(settings[2]);
			this.comboBoxFrom4.SelectedItem = this.getLineDeltaFromSelection(settings[3]);
		}

		private GridLinesDeltaDistSetting[] getAllGridLinesDeltaDistSettings()
		{
			return new GridLinesDeltaDistSetting[]
			{
				this.getGridLinesDeltaDistSettings(this.comboBoxFrom1, this.comboBoxTo1),
				this.getGridLinesDeltaDistSettings(this.comboBoxFrom2, this.comboBoxTo2),
				this.getGridLinesDeltaDistSettings(this.comboBoxFrom3, this.comboBoxTo3),
				this.getGridLinesDeltaDistSettings(this.comboBoxFrom4, this.comboBoxTo4)
			};
		}

		/// <summary>
		/// The From box's Tag (delta1 to delta4) is the setting id. With no selection, the setting
		/// keeps only its id. Otherwise the no-selection string must not appear at any other index,
		/// which the reference check enforces by throwing. A To box with no selection gives an
		/// empty To tag.
		/// </summary>
		private GridLinesDeltaDistSetting getGridLinesDeltaDistSettings(ComboBox boxFrom, ComboBox boxTo)
		{
			GridLinesDeltaDistSetting gridLinesDeltaDistSetting = new GridLinesDeltaDistSetting((string)boxFrom.Tag);
			if (!this.isNoSelectionSelected(boxFrom))
			{
				string comboBoxSelectionOrEmpty = this.getComboBoxSelectionOrEmpty(boxFrom);
				if (object.ReferenceEquals(comboBoxSelectionOrEmpty, this._cachedLocalizedNoSelection))
				{
					throw new System.InvalidOperationException("Logic error: Delta setting from ComboBox value cannot be 'No selection'!");
				}
				gridLinesDeltaDistSetting.setFromLineTag(comboBoxSelectionOrEmpty);
				gridLinesDeltaDistSetting.setToLineTag(this.getComboBoxSelectionOrEmpty(boxTo));
			}
			return gridLinesDeltaDistSetting;
		}

		/// <summary>
		/// An undefined setting maps to the cached no-selection string, so SelectedItem lands on
		/// index 0.
		/// </summary>
		private string getLineDeltaFromSelection(GridLinesDeltaDistSetting setting)
		{
			string result;
			if (setting.isDefined())
			{
				result = setting.getFromLineTag();
			}
			else
			{
				result = this._cachedLocalizedNoSelection;
			}
			return result;
		}

		private string getComboBoxSelectionOrEmpty(ComboBox box)
		{
			string result;
			if (box.SelectedItem != null)
			{
				result = (string)box.SelectedItem;
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The saved To tag in boxTo.Tag is used once and then cleared, so later calls keep the
		/// user's current To choice instead. When a line is chosen, the To list holds the tags of
		/// that line's direction minus the From tag. The previous choice is kept if it is still
		/// listed, otherwise the first entry is chosen. For example, From H2 gives H1, H3 and H4,
		/// and an earlier V1 falls back to H1. With no selection, the To box is cleared and
		/// disabled.
		/// </summary>
		private void updateDeltaDistanceToOptions(ComboBox boxFrom, ComboBox boxTo)
		{
			string text = null;
			if (boxTo.Tag != null)
			{
				text = ((GridLinesDeltaDistSetting)boxTo.Tag).getToLineTag();
				boxTo.Tag = null;
			}
			if (!this.isNoSelectionSelected(boxFrom))
			{
				boxTo.Enabled = true;
				string text2;
				if (text != null)
				{
					text2 = text;
				}
				else
				{
					text2 = (string)boxTo.SelectedItem;
				}
				string text3 = (string)boxFrom.SelectedItem;
				string[] range;
				if (this.isHorizontalLineTag(text3))
				{
					range = this._horizontalLineTags;
				}
				else
				{
					range = this._verticalLineTags;
				}
				// Clears the selection before the items are replaced, so the old text is not
				// matched against the new list.
				boxTo.SelectedItem = null;
				boxTo.Items.Clear();
				boxTo.Items.AddRange(range);
				boxTo.Items.Remove(text3);
				if (text2 != null && boxTo.Items.Contains(text2))
				{
					boxTo.SelectedItem = text2;
					return;
				}
				// This relies on at least one other line in the same direction; an empty list
				// cannot take index 0.
				boxTo.SelectedIndex = 0;
				return;
			}
			else
			{
				boxTo.Enabled = false;
				boxTo.SelectedItem = null;
				boxTo.Items.Clear();
			}
		}

		private void comboBoxFrom1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.updateDeltaDistanceToOptions(this.comboBoxFrom1, this.comboBoxTo1);
		}

		private void comboBoxFrom2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.updateDeltaDistanceToOptions(this.comboBoxFrom2, this.comboBoxTo2);
		}

		private void comboBoxFrom3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.updateDeltaDistanceToOptions(this.comboBoxFrom3, this.comboBoxTo3);
		}

		private void comboBoxFrom4_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.updateDeltaDistanceToOptions(this.comboBoxFrom4, this.comboBoxTo4);
		}

		private void buttonOk_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Starts the picker at the current panel color and changes the panel only when the picker
		/// returns OK; Cancel keeps the old color.
		/// </summary>
		private void buttonPickColor_Click(object sender, System.EventArgs e)
		{
			System.Drawing.Color backColor = this.panelTextColor.BackColor;
			this.colorDialog.Color = backColor;
			DialogResult dialogResult = this.colorDialog.ShowDialog(this);
			if (dialogResult == System.Windows.Forms.DialogResult.OK)
			{
				System.Drawing.Color color = this.colorDialog.Color;
				this.panelTextColor.BackColor = color;
				this.panelTextColor.Refresh();
			}
		}

		/// <summary>
		/// Validates the spacing against the X pixels per unit. The Y check runs only when
		/// isTooManyGridLines returns false for the X value. The validator is disposed on each
		/// return path if it implements IDisposable, and false makes the closing handler keep the
		/// dialog open.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool validateGridSpacings(MessageBundle messages)
		{
			decimal value = this.numericUpDownGridSpacing.Value;
			double num = System.Convert.ToDouble(value);
			GridSpacingValidator gridSpacingValidator = new GridSpacingValidator(num, "Capture guide line and grid properties");
			double xUnitInPixels = this._gridSettings.getXUnitInPixels();
			if (!gridSpacingValidator.validateHorizontalSpacing(xUnitInPixels, this, messages))
			{
				System.IDisposable disposable = gridSpacingValidator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				return false;
			}
			double yUnitInPixels = this._gridSettings.getYUnitInPixels();
			if (!gridSpacingValidator.isTooManyGridLines(xUnitInPixels) && !gridSpacingValidator.validateVerticalSpacing(yUnitInPixels, this, messages))
			{
				System.IDisposable disposable2 = gridSpacingValidator as System.IDisposable;
				if (disposable2 != null)
				{
					disposable2.Dispose();
				}
				return false;
			}
			System.IDisposable disposable3 = gridSpacingValidator as System.IDisposable;
			if (disposable3 != null)
			{
				disposable3.Dispose();
			}
			return true;
		}

		/// <summary>
		/// Writes the one spacing value to both X and Y, and converts the decimal counts to int;
		/// values range from 0 to 3 because of the control limits.
		/// </summary>
		private GridSettings updateGridSettings(GridSettings settings)
		{
			decimal value = this.numericUpDownGridSpacing.Value;
			settings.setGridUnitSpacingX(System.Convert.ToDouble(value));
			value = this.numericUpDownGridSpacing.Value;
			settings.setGridUnitSpacingY(System.Convert.ToDouble(value));
			value = this.numericUpDownLineDecimals.Value;
			settings.setNumOfGuideLineLabelDecimals(System.Convert.ToInt32(value));
			value = this.numericUpDownDecimalPrecision.Value;
			settings.setNumOfLabelValueDecimals(System.Convert.ToInt32(value));
			return settings;
		}

		/// <summary>
		/// Any other result, such as Cancel, closes without touching the grid or settings. On OK or
		/// Yes, a failed validation sets e.Cancel so the user can correct the value. Otherwise the
		/// grid lines are updated, the HUD settings and grid lines are saved through the main
		/// configuration, and the grid settings are updated in memory only.
		/// </summary>
		private void GridPropertiesDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (base.DialogResult == System.Windows.Forms.DialogResult.OK || base.DialogResult == System.Windows.Forms.DialogResult.Yes)
			{
				if (!this.validateGridSpacings(this._messages))
				{
					e.Cancel = true;
					return;
				}
				this.updateLineNames(this._grid);
				this.updateLineNameRenderPositions(this._grid);
				this.updateLineRotations(this._grid);
				this.updateHudTextLayerSettings(this._hudTextLayerSettings);
				AppConfig mainConfiguration = Configuration.getMainConfiguration();
				mainConfiguration.saveGridHudSettings(this._hudTextLayerSettings);
				this._grid.saveGridLines(mainConfiguration);
				this.updateGridSettings(this._gridSettings);
			}
		}

		/// <summary>
		/// With disposing true, releaseResources runs first and the finally block still calls
		/// base.Dispose(true) after the return.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.releaseResources();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		private void GridPropertiesDialog_Shown(object sender, System.EventArgs e)
		{
			Module1.CenterOnOwner(this);
		}

		/// <summary>
		/// Index of the no-selection entry in the From lists, also used as the found threshold in
		/// the tag lookups.
		/// </summary>
		private static int kIdxOfNoSelectionItem = 0;
	}
}
