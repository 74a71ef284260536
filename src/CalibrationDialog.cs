/*
 * Shows a modal form that calibrates how many pixels make one unit of a grid, either from
 * guideline spacings measured on screen or from a typed units-per-pixel scale. The constructor
 * fills the controls from a CalibrationSettings object and can drop the calibration-data group and
 * shrink the form. The two radio handlers switch which set of inputs is enabled. On Calibrate,
 * pixels per unit are computed, checked by GridSpacingValidator, optionally confirmed through
 * CalibrationDataDialog, then written back into the same settings object and saved to the main
 * configuration. After the dialog closes with OK, the caller reads the result through
 * getCalibratedGridSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    public class CalibrationDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel panelBackgroundPadding;
        private System.Windows.Forms.Button buttonCalibrate;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonChangePasswd;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBoxMode;
        private System.Windows.Forms.Label labelVertUnitConv;
        private System.Windows.Forms.Label labelHorizUnitConv;
        private System.Windows.Forms.NumericUpDown numericUpDownVertScale;
        private System.Windows.Forms.NumericUpDown numericUpDownHorizScale;
        private System.Windows.Forms.Label labelPxlVertConv;
        private System.Windows.Forms.Label labelPxlHorizConv;
        private System.Windows.Forms.Label labelVertConv;
        private System.Windows.Forms.Label labelHorizConv;
        private System.Windows.Forms.Label labelVertUnit;
        private System.Windows.Forms.NumericUpDown numericUpDownVertValue;
        private System.Windows.Forms.Label labelHorizUnit;
        private System.Windows.Forms.NumericUpDown numericUpDownHorizValue;
        private System.Windows.Forms.Label labelVerticalDistance;
        private System.Windows.Forms.Label labelHorizDistance;
        private System.Windows.Forms.RadioButton radioButtonConversion;
        private System.Windows.Forms.RadioButton radioButtonMeasurement;
        private System.Windows.Forms.GroupBox groupBoxUnit;
        private System.Windows.Forms.TextBox textBoxUnit;
        private System.Windows.Forms.Label label1;
        private Label labelCalibrationProject;
        private Label labelCalibrateBy;
        private Label labelCalibrationTime;
        private System.ComponentModel.Container components;
        /// <summary>
        /// The four labels that echo the unit text; updateDialogUnitLabels writes all of them
        /// together.
        /// </summary>
        private Label[] _unitLabels;
        /// <summary>
        /// Inputs used in measurement mode, enabled and disabled as one set by the radio handlers.
        /// </summary>
        private Control[] _measurementElements;
        /// <summary>
        /// Inputs used in conversion mode. The two conversion unit labels also belong to
        /// _unitLabels.
        /// </summary>
        private Control[] _conversionElements;
        private MessageBundle _messages = null;

        /// <summary>
        /// Stays null until a Calibrate click passes every check, and is reset to null on any
        /// failure or cancel.
        /// </summary>
        private GridSettings _gridSettings = null;
        /// <summary>
        /// Guideline spacings in pixels. They are read when Calibrate is clicked, not when the
        /// dialog is built, so they reflect the values at that moment.
        /// </summary>
        private GridSpacing _userGuidelineSpacings = null;
        private String _cameraUniqueId = null;
        /// <summary>
        /// Read to fill the controls and written back in place on a successful calibration, so the
        /// caller's object changes as well.
        /// </summary>
        private CalibrationSettings _calibrationSettings = null;
        private GroupBox groupBoxCalibrationDate;
        private GroupBox groupBoxCalibrationData;


        /// <summary>
        /// The controls must exist before the arrays below can reference them, so
        /// InitializeComponent runs first.
        /// </summary>
        public CalibrationDialog(MessageBundle messageBundle, GridSpacing guidelineSpacings, String cameraUniqueId, CalibrationSettings calibrationSettings)
        {
            this._messages = messageBundle;
            this._userGuidelineSpacings = guidelineSpacings;
            this._cameraUniqueId = cameraUniqueId;
            this._calibrationSettings = calibrationSettings;
            InitializeComponent();

            this._unitLabels = new Label[] {
                labelHorizUnit,
                labelVertUnit,
                labelHorizUnitConv,
                labelVertUnitConv
            };

            this._measurementElements = new Control[] {
                labelHorizDistance,
                labelVerticalDistance,
                numericUpDownHorizValue,
                numericUpDownVertValue,
                labelHorizUnit,
                labelVertUnit
            };

            this._conversionElements = new Control[] {
                labelHorizConv,
                labelVertConv,
                numericUpDownVertScale,
                numericUpDownHorizScale,                
                labelPxlVertConv,
                labelPxlHorizConv,
                labelHorizUnitConv,
                labelVertUnitConv
            };

            // init dialog controls with settings
            this.textBoxUnit.Text = this._calibrationSettings.getUnit();
            if (this._calibrationSettings.getUnit() != null)
            {
                this.updateDialogUnitLabels(this._calibrationSettings.getUnit());
            }
            // NumericUpDown rejects values outside its Minimum and Maximum, so stored values must
            // lie within the designer range of 0.001 to 999999.
            this.numericUpDownHorizValue.Value = (decimal)this._calibrationSettings.getMeasureHorizontalUnits();
            this.numericUpDownVertValue.Value = (decimal)this._calibrationSettings.getMeasureVerticalUnits();
            this.numericUpDownHorizScale.Value = (decimal)this._calibrationSettings.getHorizontalPixelEqualsUnits();
            this.numericUpDownVertScale.Value = (decimal)this._calibrationSettings.getVerticalPixelEqualsUnits();

            this.labelCalibrationTime.Text = this._calibrationSettings.getLastCalibrationDate();
            this.labelCalibrateBy.Text = this._calibrationSettings.getCalibratedBy();
            this.labelCalibrationProject.Text = this._calibrationSettings.getProject();

            if (this._calibrationSettings.getMode() == CalibrationSettings.Mode.Measurement)
            {
                this.radioButtonMeasurement.Checked = true;
            }
            else
            {
                // Checking the conversion button raises CheckedChanged, and the handlers switch
                // which input set is enabled.
                this.radioButtonConversion.Checked = true;
            }

            this.buttonChangePasswd.Visible = this._calibrationSettings.getPasswordRequired();


            // When project data isn't collected, the data group box is removed and disposed, and
            // everything below it moves up by its height. For example, with a box 80 high, a
            // button at Y 300 moves to 220 and a form 400 high becomes 320.
            if (!this._calibrationSettings.getInputDataRequired())
            {
                // Layout is suspended so that the removal, the moves and the resize are laid out
                // in a single pass.
                this.SuspendLayout();
                this.panelBackgroundPadding.SuspendLayout();
                int shrinkAmount = this.groupBoxCalibrationData.Height;
                this.panelBackgroundPadding.Controls.Remove(this.groupBoxCalibrationData);
                this.groupBoxCalibrationData.Dispose();
                this.groupBoxCalibrationData = null;

                Point oldButton3Point = this.buttonChangePasswd.Location;
                this.buttonChangePasswd.Location = new Point(this.buttonChangePasswd.Location.X, oldButton3Point.Y - shrinkAmount);
                Point oldButton2Point = this.buttonCancel.Location;
                this.buttonCancel.Location = new Point(this.buttonCancel.Location.X, oldButton2Point.Y - shrinkAmount);
                Point oldButton1Point = this.buttonCalibrate.Location;
                this.buttonCalibrate.Location = new Point(this.buttonCalibrate.Location.X, oldButton1Point.Y - shrinkAmount);
                this.Size = new System.Drawing.Size(this.Size.Width, this.Size.Height - shrinkAmount);
                this.panelBackgroundPadding.ResumeLayout(false);
                this.PerformLayout();
            }
            if (!this._calibrationSettings.getPasswordRequired())
            {
                this.buttonChangePasswd.Enabled = false;
                this.buttonChangePasswd.Visible = false;
            }

        }

        /// <summary>
        /// Standard form disposal: designer components are released only on an explicit dispose,
        /// then the base class disposes the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


	
        /// <summary>
        /// Positions and texts come from the form's resource file through ApplyResources. The four
        /// numeric inputs share a range of 0.001 to 999999 with three decimals and start at 1.
        /// Enter triggers Calibrate as the AcceptButton, and Escape triggers Cancel, which closes
        /// the form with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IXVAVIO.CalibrationDialog));
            this.panelBackgroundPadding = new System.Windows.Forms.Panel();
            this.groupBoxCalibrationData = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.labelCalibrationProject = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.labelCalibrateBy = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.labelCalibrationTime = new System.Windows.Forms.Label();
            this.buttonCalibrate = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonChangePasswd = new System.Windows.Forms.Button();
            this.groupBoxMode = new System.Windows.Forms.GroupBox();
            this.labelVertUnitConv = new System.Windows.Forms.Label();
            this.labelHorizUnitConv = new System.Windows.Forms.Label();
            this.numericUpDownVertScale = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownHorizScale = new System.Windows.Forms.NumericUpDown();
            this.labelPxlVertConv = new System.Windows.Forms.Label();
            this.labelPxlHorizConv = new System.Windows.Forms.Label();
            this.labelVertConv = new System.Windows.Forms.Label();
            this.labelHorizConv = new System.Windows.Forms.Label();
            this.labelVertUnit = new System.Windows.Forms.Label();
            this.numericUpDownVertValue = new System.Windows.Forms.NumericUpDown();
            this.labelHorizUnit = new System.Windows.Forms.Label();
            this.numericUpDownHorizValue = new System.Windows.Forms.NumericUpDown();
            this.labelVerticalDistance = new System.Windows.Forms.Label();
            this.labelHorizDistance = new System.Windows.Forms.Label();
            this.radioButtonConversion = new System.Windows.Forms.RadioButton();
            this.radioButtonMeasurement = new System.Windows.Forms.RadioButton();
            this.groupBoxUnit = new System.Windows.Forms.GroupBox();
            this.textBoxUnit = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panelBackgroundPadding.SuspendLayout();
            this.groupBoxCalibrationData.SuspendLayout();
            this.groupBoxMode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVertScale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHorizScale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVertValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHorizValue)).BeginInit();
            this.groupBoxUnit.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBackgroundPadding
            // 
            resources.ApplyResources(this.panelBackgroundPadding, "panelBackgroundPadding");
            this.panelBackgroundPadding.Controls.Add(this.groupBoxCalibrationData);
            this.panelBackgroundPadding.Controls.Add(this.buttonCalibrate);
            this.panelBackgroundPadding.Controls.Add(this.buttonCancel);
            this.panelBackgroundPadding.Controls.Add(this.buttonChangePasswd);
            this.panelBackgroundPadding.Controls.Add(this.groupBoxMode);
            this.panelBackgroundPadding.Controls.Add(this.groupBoxUnit);
            this.panelBackgroundPadding.Name = "panelBackgroundPadding";
            // 
            // groupBoxCalibrationData
            // 
            resources.ApplyResources(this.groupBoxCalibrationData, "groupBoxCalibrationData");
            this.groupBoxCalibrationData.Controls.Add(this.label3);
            this.groupBoxCalibrationData.Controls.Add(this.labelCalibrationProject);
            this.groupBoxCalibrationData.Controls.Add(this.label4);
            this.groupBoxCalibrationData.Controls.Add(this.labelCalibrateBy);
            this.groupBoxCalibrationData.Controls.Add(this.label5);
            this.groupBoxCalibrationData.Controls.Add(this.labelCalibrationTime);
            this.groupBoxCalibrationData.Name = "groupBoxCalibrationData";
            this.groupBoxCalibrationData.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // labelCalibrationProject
            // 
            resources.ApplyResources(this.labelCalibrationProject, "labelCalibrationProject");
            this.labelCalibrationProject.Name = "labelCalibrationProject";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // labelCalibrateBy
            // 
            resources.ApplyResources(this.labelCalibrateBy, "labelCalibrateBy");
            this.labelCalibrateBy.Name = "labelCalibrateBy";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // labelCalibrationTime
            // 
            resources.ApplyResources(this.labelCalibrationTime, "labelCalibrationTime");
            this.labelCalibrationTime.Name = "labelCalibrationTime";
            // 
            // buttonCalibrate
            // 
            resources.ApplyResources(this.buttonCalibrate, "buttonCalibrate");
            this.buttonCalibrate.Name = "buttonCalibrate";
            this.buttonCalibrate.UseVisualStyleBackColor = true;
            this.buttonCalibrate.Click += new System.EventHandler(this.buttonCalibrate_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonChangePasswd
            // 
            resources.ApplyResources(this.buttonChangePasswd, "buttonChangePasswd");
            this.buttonChangePasswd.Name = "buttonChangePasswd";
            this.buttonChangePasswd.UseVisualStyleBackColor = true;
            this.buttonChangePasswd.Click += new System.EventHandler(this.buttonChangePasswd_Click);
            // 
            // groupBoxMode
            // 
            resources.ApplyResources(this.groupBoxMode, "groupBoxMode");
            this.groupBoxMode.Controls.Add(this.labelVertUnitConv);
            this.groupBoxMode.Controls.Add(this.labelHorizUnitConv);
            this.groupBoxMode.Controls.Add(this.numericUpDownVertScale);
            this.groupBoxMode.Controls.Add(this.numericUpDownHorizScale);
            this.groupBoxMode.Controls.Add(this.labelPxlVertConv);
            this.groupBoxMode.Controls.Add(this.labelPxlHorizConv);
            this.groupBoxMode.Controls.Add(this.labelVertConv);
            this.groupBoxMode.Controls.Add(this.labelHorizConv);
            this.groupBoxMode.Controls.Add(this.labelVertUnit);
            this.groupBoxMode.Controls.Add(this.numericUpDownVertValue);
            this.groupBoxMode.Controls.Add(this.labelHorizUnit);
            this.groupBoxMode.Controls.Add(this.numericUpDownHorizValue);
            this.groupBoxMode.Controls.Add(this.labelVerticalDistance);
            this.groupBoxMode.Controls.Add(this.labelHorizDistance);
            this.groupBoxMode.Controls.Add(this.radioButtonConversion);
            this.groupBoxMode.Controls.Add(this.radioButtonMeasurement);
            this.groupBoxMode.Name = "groupBoxMode";
            this.groupBoxMode.TabStop = false;
            // 
            // labelVertUnitConv
            // 
            resources.ApplyResources(this.labelVertUnitConv, "labelVertUnitConv");
            this.labelVertUnitConv.Name = "labelVertUnitConv";
            // 
            // labelHorizUnitConv
            // 
            resources.ApplyResources(this.labelHorizUnitConv, "labelHorizUnitConv");
            this.labelHorizUnitConv.Name = "labelHorizUnitConv";
            // 
            // numericUpDownVertScale
            // 
            resources.ApplyResources(this.numericUpDownVertScale, "numericUpDownVertScale");
            this.numericUpDownVertScale.DecimalPlaces = 3;
            this.numericUpDownVertScale.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.numericUpDownVertScale.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numericUpDownVertScale.Name = "numericUpDownVertScale";
            this.numericUpDownVertScale.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // numericUpDownHorizScale
            // 
            resources.ApplyResources(this.numericUpDownHorizScale, "numericUpDownHorizScale");
            this.numericUpDownHorizScale.DecimalPlaces = 3;
            this.numericUpDownHorizScale.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.numericUpDownHorizScale.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numericUpDownHorizScale.Name = "numericUpDownHorizScale";
            this.numericUpDownHorizScale.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelPxlVertConv
            // 
            resources.ApplyResources(this.labelPxlVertConv, "labelPxlVertConv");
            this.labelPxlVertConv.Name = "labelPxlVertConv";
            // 
            // labelPxlHorizConv
            // 
            resources.ApplyResources(this.labelPxlHorizConv, "labelPxlHorizConv");
            this.labelPxlHorizConv.Name = "labelPxlHorizConv";
            // 
            // labelVertConv
            // 
            resources.ApplyResources(this.labelVertConv, "labelVertConv");
            this.labelVertConv.Name = "labelVertConv";
            // 
            // labelHorizConv
            // 
            resources.ApplyResources(this.labelHorizConv, "labelHorizConv");
            this.labelHorizConv.Name = "labelHorizConv";
            // 
            // labelVertUnit
            // 
            resources.ApplyResources(this.labelVertUnit, "labelVertUnit");
            this.labelVertUnit.Name = "labelVertUnit";
            // 
            // numericUpDownVertValue
            // 
            resources.ApplyResources(this.numericUpDownVertValue, "numericUpDownVertValue");
            this.numericUpDownVertValue.DecimalPlaces = 3;
            this.numericUpDownVertValue.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.numericUpDownVertValue.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numericUpDownVertValue.Name = "numericUpDownVertValue";
            this.numericUpDownVertValue.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelHorizUnit
            // 
            resources.ApplyResources(this.labelHorizUnit, "labelHorizUnit");
            this.labelHorizUnit.Name = "labelHorizUnit";
            // 
            // numericUpDownHorizValue
            // 
            resources.ApplyResources(this.numericUpDownHorizValue, "numericUpDownHorizValue");
            this.numericUpDownHorizValue.DecimalPlaces = 3;
            this.numericUpDownHorizValue.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.numericUpDownHorizValue.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numericUpDownHorizValue.Name = "numericUpDownHorizValue";
            this.numericUpDownHorizValue.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelVerticalDistance
            // 
            resources.ApplyResources(this.labelVerticalDistance, "labelVerticalDistance");
            this.labelVerticalDistance.Name = "labelVerticalDistance";
            // 
            // labelHorizDistance
            // 
            resources.ApplyResources(this.labelHorizDistance, "labelHorizDistance");
            this.labelHorizDistance.Name = "labelHorizDistance";
            // 
            // radioButtonConversion
            // 
            resources.ApplyResources(this.radioButtonConversion, "radioButtonConversion");
            this.radioButtonConversion.Name = "radioButtonConversion";
            this.radioButtonConversion.UseVisualStyleBackColor = true;
            this.radioButtonConversion.CheckedChanged += new System.EventHandler(this.radioButtonConversion_CheckedChanged);
            // 
            // radioButtonMeasurement
            // 
            resources.ApplyResources(this.radioButtonMeasurement, "radioButtonMeasurement");
            this.radioButtonMeasurement.Checked = true;
            this.radioButtonMeasurement.Name = "radioButtonMeasurement";
            this.radioButtonMeasurement.TabStop = true;
            this.radioButtonMeasurement.UseVisualStyleBackColor = true;
            this.radioButtonMeasurement.CheckedChanged += new System.EventHandler(this.radioButtonMeasurement_CheckedChanged);
            // 
            // groupBoxUnit
            // 
            resources.ApplyResources(this.groupBoxUnit, "groupBoxUnit");
            this.groupBoxUnit.Controls.Add(this.textBoxUnit);
            this.groupBoxUnit.Controls.Add(this.label1);
            this.groupBoxUnit.Name = "groupBoxUnit";
            this.groupBoxUnit.TabStop = false;
            // 
            // textBoxUnit
            // 
            resources.ApplyResources(this.textBoxUnit, "textBoxUnit");
            this.textBoxUnit.Name = "textBoxUnit";
            this.textBoxUnit.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxUnit_KeyUp);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // CalibrationDialog
            // 
            this.AcceptButton = this.buttonCalibrate;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panelBackgroundPadding);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalibrationDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this.panelBackgroundPadding.ResumeLayout(false);
            this.groupBoxCalibrationData.ResumeLayout(false);
            this.groupBoxCalibrationData.PerformLayout();
            this.groupBoxMode.ResumeLayout(false);
            this.groupBoxMode.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVertScale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHorizScale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVertValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHorizValue)).EndInit();
            this.groupBoxUnit.ResumeLayout(false);
            this.groupBoxUnit.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Returns null unless the last Calibrate click completed, so callers should read it only
        /// after the dialog returns OK.
        /// </summary>
        public GridSettings getCalibratedGridSettings()
        {
            return this._gridSettings;
        }


        private void buttonChangePasswd_Click(object sender, EventArgs e) {
            // Shown modally over this form and disposed once it closes. The result is not
            // inspected.
            ChangePasswordDialog dialog = new ChangePasswordDialog(this._calibrationSettings, this._messages);
            dialog.ShowDialog(this);
            dialog.Dispose();
        }



        private void buttonCalibrate_Click(object sender, EventArgs e)
        {
            // A fresh object is built on every click, so nothing from an earlier failed attempt
            // carries over.
            this._gridSettings = new GridSettings();

            if (this.textBoxUnit.Text != null)
            {
                this._gridSettings.setUnitLabel(this.textBoxUnit.Text.Trim());
            }
            else
            {
                this._gridSettings.setUnitLabel("");
            }
            // Both axes use the same grid spacing in units, taken from the settings.
            this._gridSettings.setGridUnitSpacingX(this._calibrationSettings.getGridSpacingInUnits());
            this._gridSettings.setGridUnitSpacingY(this._calibrationSettings.getGridSpacingInUnits());
            double xUnitInPixels, yUnitInPixels;

            if (this.radioButtonMeasurement.Checked == true)
            {
                double verticalGLSpacing = this._userGuidelineSpacings.getVerticalLineSpacing();
                double horizontalGLSpacing = this._userGuidelineSpacings.getHorizontalLineSpacing();
                // Measurement mode needs both guideline spacings to be positive. Otherwise an
                // error is shown, and DialogResult None keeps the dialog open.
                if (verticalGLSpacing <= 0 || horizontalGLSpacing <= 0)
                {
                    CalibrationMessages calibrationMessages = new CalibrationMessages(this._messages);
                    calibrationMessages.showCalibrationGuidelinessNotSetError(this);

                    this._gridSettings = null;
                    this.DialogResult = DialogResult.None;
                    return;
                }
                else
                {
                    // Pixels per unit equals the guideline spacing in pixels divided by the
                    // distance the user says it spans. For example, 250 px over 5 units gives 50
                    // px per unit. The vertical-line spacing drives X because vertical lines are
                    // spaced horizontally. The divisor is at least 0.001, so it is never zero.
                    xUnitInPixels = verticalGLSpacing / decimal.ToDouble(this.numericUpDownHorizValue.Value);
                    yUnitInPixels = horizontalGLSpacing / decimal.ToDouble(this.numericUpDownVertValue.Value);
                }
            }
            else
            {
                // The conversion inputs hold units per pixel, so the reciprocal gives pixels per
                // unit. For example, 0.02 gives 50.
                xUnitInPixels = 1.0 / decimal.ToDouble(this.numericUpDownHorizScale.Value);
                yUnitInPixels = 1.0 / decimal.ToDouble(this.numericUpDownVertScale.Value);
            }
            
            // The validator reports its own errors against this form. Every exit path disposes it
            // when it implements IDisposable.
            GridSpacingValidator gridSpacingValidator = new GridSpacingValidator(this._calibrationSettings.getGridSpacingInUnits(), this._messages.getLocalizedString("CalibrationTitleGeneric"));
            if (!gridSpacingValidator.validateHorizontalSpacing(xUnitInPixels, this, this._messages))
            {
                this._gridSettings = null;
                this.DialogResult = DialogResult.None;
                if (gridSpacingValidator is IDisposable)
                {
                    ((IDisposable)gridSpacingValidator).Dispose();
                }
                return;
            }
            else if (!gridSpacingValidator.isTooManyGridLines(xUnitInPixels) && !gridSpacingValidator.validateVerticalSpacing(yUnitInPixels, this, this._messages))
            {
                this._gridSettings = null;
                this.DialogResult = DialogResult.None;
                if (gridSpacingValidator is IDisposable)
                {
                    ((IDisposable)gridSpacingValidator).Dispose();
                }
                return;
            }

            if (gridSpacingValidator is IDisposable)
            {
                ((IDisposable)gridSpacingValidator).Dispose();
            }
            // Only validated values reach the grid settings.
            this._gridSettings.setXUnitInPixels(xUnitInPixels);
            this._gridSettings.setYUnitInPixels(yUnitInPixels);

            this._gridSettings.setNumOfLabelValueDecimals(this._calibrationSettings.getLabelsDecimalPrecision());
            this._gridSettings.setNumOfGuideLineLabelDecimals(this._calibrationSettings.getLinesLabelDecimalPrecision());
 
            // if required show enter project data, barcode and calibrated by dialog
            if (this._calibrationSettings.getInputDataRequired())
            {
                CalibrationDataDialog calibrationDataDialog = new CalibrationDataDialog(this._calibrationSettings, new CalibrationMessages(this._messages));

                calibrationDataDialog.setCameraId(this._cameraUniqueId);
                // The data dialog receives units per pixel, the reciprocal of the computed values.
                // For example, 50 px per unit becomes 0.02.
                calibrationDataDialog.setHorizontalPixelEqualsUnits(1.0 / xUnitInPixels);
                calibrationDataDialog.setVerticalPixelEqualsUnits(1.0 / yUnitInPixels);
                calibrationDataDialog.setGridSpacingInUnits(this._gridSettings.getGridUnitSpacingX());
                bool keepGridSettings = false;
                try
                {
                    // Opacity 0 hides this form while the data dialog is up. Invalidate and Update
                    // repaint it straight away.
                    this.Opacity = 0;
                    this.Invalidate();
                    this.Update();
                    if (calibrationDataDialog.ShowDialog(this) == DialogResult.Cancel)
                    {
                        // Cancelling the data dialog discards the result and keeps this form open
                        // for another attempt.
                        this._gridSettings = null;
                        this.DialogResult = DialogResult.None;
                        calibrationDataDialog.Dispose();
                        return;
                    }
                    keepGridSettings = true;
                    calibrationDataDialog.Dispose();
                }
                finally
                {
                    // The form becomes visible again after a cancel or an exception. On success it
                    // stays hidden, because it is about to close with OK.
                    if (keepGridSettings == false)
                    {
                        this.Opacity = 1;
                        this.Invalidate();
                        this.Update();
                    }
                }
            }

            // save calibration settings
            CalibrationSettings settings = this._calibrationSettings;
            if (this.radioButtonMeasurement.Checked == true)
            {
                settings.setMode(CalibrationSettings.Mode.Measurement);
            }
            else
            {
                settings.setMode(CalibrationSettings.Mode.Conversion);
            }
            // Unlike the grid label, the unit is stored untrimmed.
            settings.setUnit(this.textBoxUnit.Text);
            // All four numeric inputs are stored whatever the mode, so switching modes later
            // restores the values last entered.
            settings.setHorizontalPixelEqualsUnits(decimal.ToDouble(this.numericUpDownHorizScale.Value));
            settings.setVerticalPixelEqualsUnits(decimal.ToDouble(this.numericUpDownVertScale.Value));
            settings.setMeasureHorizontalUnits(decimal.ToDouble(this.numericUpDownHorizValue.Value));
            // The horizontal pixel figure comes from the vertical-line spacing, matching the X
            // calculation above.
            settings.setMeasureHorizontalPixels(this._userGuidelineSpacings.getVerticalLineSpacing());
            settings.setMeasureVerticalUnits(decimal.ToDouble(this.numericUpDownVertValue.Value));
            settings.setMeasureVerticalPixels(this._userGuidelineSpacings.getHorizontalLineSpacing());

            AppConfig config = Configuration.getMainConfiguration();
            config.saveCalibrationSettings(settings);
            // Records in the configuration that at least one calibration has been saved.
            config.WriteSetting(AppConfig.CALIBRATION_DONE_AT_LEAST_ONCE, "true", null, true);
            // Setting a DialogResult other than None closes the modal form and returns OK to the
            // caller.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Runs on each key release, so the unit labels follow the typed text, trimmed.
        /// </summary>
        private void textBoxUnit_KeyUp(object sender, KeyEventArgs e)
        {
            String unitLabelValue = this.textBoxUnit.Text;
            if (unitLabelValue != null)
            {
                unitLabelValue = unitLabelValue.Trim();
            }
            else
            {
                unitLabelValue = "";
            }
            this.updateDialogUnitLabels(unitLabelValue);
        }

        private void updateDialogUnitLabels(String unitValue)
        {
            for (int i = 0; i < this._unitLabels.Length; i++)
            {
                this._unitLabels[i].Text = unitValue;
                // Update repaints each label at once instead of waiting for the next paint cycle.
                this._unitLabels[i].Update();
            }
        }

        /// <summary>
        /// Runs on any change of this button's checked state, in either direction, and doesn't read
        /// Checked.
        /// </summary>
        private void radioButtonMeasurement_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this._conversionElements.Length; i++)
            {
                this._conversionElements[i].Enabled = false;
                
            }
            for (int i = 0; i < this._measurementElements.Length; i++)
            {
                this._measurementElements[i].Enabled = true;

            }
        }

        /// <summary>
        /// This mirrors the measurement handler. It runs on any change of this button's state and
        /// doesn't inspect the sender.
        /// </summary>
        private void radioButtonConversion_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this._measurementElements.Length; i++)
            {
                this._measurementElements[i].Enabled = false;
                
            }
            for (int i = 0; i < this._conversionElements.Length; i++)
            {
                this._conversionElements[i].Enabled = true;
                
            }
        }
    }
}
