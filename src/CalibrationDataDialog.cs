/*
 * A modal Windows Forms dialog that collects calibration details (date, time, calibrated-by,
 * project, log file name and folder), shows read-only results that the caller pushes in through
 * the public setters, and writes everything to a UTF-8 text log. The constructor prefills fields
 * from CalibrationSettings; each KeyUp handler and the folder button re-run isAllRequiredInputsSet
 * to enable or disable the calibrate button. The chosen folder lives in labelCurrentLogFilePath,
 * which shows a localized "not set" info text until a folder is picked, so the path helpers strip
 * or reject that text. On calibrate, the name is validated, the log is written, and only then are
 * the settings updated and DialogResult set to OK. Any failure sets DialogResult.None so the
 * dialog stays open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace IXVAVIO
{
	/// <summary>
	/// Summary description for CalibrationDataDialog.
	/// </summary>
	public class CalibrationDataDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox textBoxLogFilename;
		private System.Windows.Forms.TextBox textBoxGridSpacing;
		private System.Windows.Forms.TextBox textBoxVertPixelEquals;
		private System.Windows.Forms.TextBox textBoxHorizPxlEquals;
		private System.Windows.Forms.TextBox textBoxCameraId;
		private System.Windows.Forms.TextBox textBoxProject;
		private System.Windows.Forms.TextBox textBoxCalibratedBy;
		private System.Windows.Forms.TextBox textBoxCalibrationTime;
		private System.Windows.Forms.TextBox textBoxCalibrationDate;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonChangePath;
		private System.Windows.Forms.Button buttonCalibrate;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label labelUnit3;
		private System.Windows.Forms.Label labelUnit2;
		private System.Windows.Forms.Label labelUnit1;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelCurrentLogFilePath;

		/// <summary>
		/// Forced onto the log file name both while typing and when the full path is built.
		/// </summary>
		private static string DEFAULT_FILE_EXTENSION = ".txt";
		/// <summary>
		/// Fixed-point with three decimals, so 0.12345 shows as "0.123", using the current
		/// culture's decimal separator.
		/// </summary>
		private static string DEFAULT_DECIMAL_FORMAT = "F3";

		// This flag indicates whether default .txt extension was automatically added to file name on run time
		private bool _filenameExtensionAutoAdded;
		/// <summary>
		/// Required inputs checked by isAllRequiredInputsSet; the check stops at the first empty
		/// one.
		/// </summary>
		private TextBox[] _textBoxes;

		/// <summary>
		/// Read to prefill the form and written back only after a successful calibrate.
		/// </summary>
		private CalibrationSettings _settings;
		/// <summary>
		/// Supplies the localized texts, the "not set" info text and the message boxes.
		/// </summary>
		private CalibrationMessages _messages;

		public CalibrationDataDialog(CalibrationSettings settings, CalibrationMessages messages)
		{
			// Stays false if any step below throws, so the finally block disposes the half-built
			// form; the exception still propagates to the caller.
			bool constructed = false;
			try
			{
				this._filenameExtensionAutoAdded = true;
					
				this._settings = settings;
				this._messages = messages;

				// Required for Win Form Designer support
				this.InitializeComponent();
			
				// Set before the stored path is applied, so the label keeps the info text when no
				// path was saved.
				this.labelCurrentLogFilePath.Text = this._messages.getDefaultLogPathNotSetInfoText();

				// Prefill time and date 
				DateTime systemTime = DateTime.Now;
				// Date as eight digits (year, month, day) and time as 24-hour HH:mm.
				this.textBoxCalibrationDate.Text = systemTime.ToString("yyyyMMdd");
				this.textBoxCalibrationTime.Text = systemTime.ToString("HH:mm");
				
				// Built after InitializeComponent, because the text boxes only exist from that
				// point.
				this._textBoxes = new TextBox[] {
					this.textBoxCalibrationDate  // 1. user configurable
					, this.textBoxCalibrationTime // 2. 
					, this.textBoxCalibratedBy // 3.
					, this.textBoxProject // 4.
					, this.textBoxLogFilename // 5.
				};

				// Prefill custom unit
				this.setCurrentUnit(this._settings.getUnit());

				// If calibration has been done at least once with current version of the app (=refactored calibrations suite), prefill previously used calibrated-by and project

				//   Username was added during latest refactoring
				if(Configuration.getMainConfiguration().isEnabled( AppConfig.CALIBRATION_DONE_AT_LEAST_ONCE,false))
				{
					// Prefilled only when the configuration flag is set; the flag defaults to
					// false when absent.
					this.textBoxCalibratedBy.Text = this._settings.getCalibratedBy();

					//   Project name was added during latest refactoring
					this.textBoxProject.Text = this._settings.getProject();
				}

				// Prefill log file name
				this.textBoxLogFilename.Text = this._settings.getLogFilename();

				// Only a non-blank stored path replaces the info text; otherwise the path stays
				// unset and calibrate remains disabled.
				if(this._settings.getLogFilesPath() != null && this._settings.getLogFilesPath().Trim().Length > 0)
				{
				// Prefill previously used folder for saving the .txt based log file
				this.labelCurrentLogFilePath.Text = this._settings.getLogFilesPath();
				}
				
				// Disable calibrate button if not all required info set
				this.buttonCalibrate.Enabled = this.isAllRequiredInputsSet();
				constructed = true;
			}
			finally
			{
				if(!constructed)
				{
					// Calls the base Form disposal directly for the partly constructed form.
					base.Dispose(true);
				}
			}
		}

		private void releaseComponents()
		{
			// Guards for the case where no component container was created.
			if(this.components != null)
			{
				((IDisposable)this.components).Dispose();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The finally block makes the base disposal run even if releasing the components
				// throws.
				try
				{
					this.releaseComponents();
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalibrationDataDialog));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelCurrentLogFilePath = new System.Windows.Forms.Label();
			this.labelUnit3 = new System.Windows.Forms.Label();
			this.labelUnit2 = new System.Windows.Forms.Label();
			this.labelUnit1 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxLogFilename = new System.Windows.Forms.TextBox();
			this.textBoxGridSpacing = new System.Windows.Forms.TextBox();
			this.textBoxVertPixelEquals = new System.Windows.Forms.TextBox();
			this.textBoxHorizPxlEquals = new System.Windows.Forms.TextBox();
			this.textBoxCameraId = new System.Windows.Forms.TextBox();
			this.textBoxProject = new System.Windows.Forms.TextBox();
			this.textBoxCalibratedBy = new System.Windows.Forms.TextBox();
			this.textBoxCalibrationTime = new System.Windows.Forms.TextBox();
			this.textBoxCalibrationDate = new System.Windows.Forms.TextBox();
			this.buttonChangePath = new System.Windows.Forms.Button();
			this.buttonCalibrate = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.labelCurrentLogFilePath);
			this.groupBox1.Controls.Add(this.labelUnit3);
			this.groupBox1.Controls.Add(this.labelUnit2);
			this.groupBox1.Controls.Add(this.labelUnit1);
			this.groupBox1.Controls.Add(this.label14);
			this.groupBox1.Controls.Add(this.label13);
			this.groupBox1.Controls.Add(this.label12);
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.textBoxLogFilename);
			this.groupBox1.Controls.Add(this.textBoxGridSpacing);
			this.groupBox1.Controls.Add(this.textBoxVertPixelEquals);
			this.groupBox1.Controls.Add(this.textBoxHorizPxlEquals);
			this.groupBox1.Controls.Add(this.textBoxCameraId);
			this.groupBox1.Controls.Add(this.textBoxProject);
			this.groupBox1.Controls.Add(this.textBoxCalibratedBy);
			this.groupBox1.Controls.Add(this.textBoxCalibrationTime);
			this.groupBox1.Controls.Add(this.textBoxCalibrationDate);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// labelCurrentLogFilePath
			// 
			resources.ApplyResources(this.labelCurrentLogFilePath, "labelCurrentLogFilePath");
			this.labelCurrentLogFilePath.AutoEllipsis = true;
			this.labelCurrentLogFilePath.Name = "labelCurrentLogFilePath";
			// 
			// labelUnit3
			// 
			resources.ApplyResources(this.labelUnit3, "labelUnit3");
			this.labelUnit3.Name = "labelUnit3";
			// 
			// labelUnit2
			// 
			resources.ApplyResources(this.labelUnit2, "labelUnit2");
			this.labelUnit2.Name = "labelUnit2";
			// 
			// labelUnit1
			// 
			resources.ApplyResources(this.labelUnit1, "labelUnit1");
			this.labelUnit1.Name = "labelUnit1";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label12.Name = "label12";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label11.Name = "label11";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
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
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// textBoxLogFilename
			// 
			resources.ApplyResources(this.textBoxLogFilename, "textBoxLogFilename");
			this.textBoxLogFilename.Name = "textBoxLogFilename";
			this.textBoxLogFilename.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxLogFilename_KeyUp);
			// 
			// textBoxGridSpacing
			// 
			resources.ApplyResources(this.textBoxGridSpacing, "textBoxGridSpacing");
			this.textBoxGridSpacing.Name = "textBoxGridSpacing";
			this.textBoxGridSpacing.ReadOnly = true;
			// 
			// textBoxVertPixelEquals
			// 
			resources.ApplyResources(this.textBoxVertPixelEquals, "textBoxVertPixelEquals");
			this.textBoxVertPixelEquals.Name = "textBoxVertPixelEquals";
			this.textBoxVertPixelEquals.ReadOnly = true;
			// 
			// textBoxHorizPxlEquals
			// 
			resources.ApplyResources(this.textBoxHorizPxlEquals, "textBoxHorizPxlEquals");
			this.textBoxHorizPxlEquals.Name = "textBoxHorizPxlEquals";
			this.textBoxHorizPxlEquals.ReadOnly = true;
			// 
			// textBoxCameraId
			// 
			resources.ApplyResources(this.textBoxCameraId, "textBoxCameraId");
			this.textBoxCameraId.Name = "textBoxCameraId";
			this.textBoxCameraId.ReadOnly = true;
			// 
			// textBoxProject
			// 
			resources.ApplyResources(this.textBoxProject, "textBoxProject");
			this.textBoxProject.Name = "textBoxProject";
			this.textBoxProject.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxProject_KeyUp);
			// 
			// textBoxCalibratedBy
			// 
			resources.ApplyResources(this.textBoxCalibratedBy, "textBoxCalibratedBy");
			this.textBoxCalibratedBy.Name = "textBoxCalibratedBy";
			this.textBoxCalibratedBy.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxCalibratedBy_KeyUp);
			// 
			// textBoxCalibrationTime
			// 
			resources.ApplyResources(this.textBoxCalibrationTime, "textBoxCalibrationTime");
			this.textBoxCalibrationTime.Name = "textBoxCalibrationTime";
			this.textBoxCalibrationTime.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxCalibrationTime_KeyUp);
			// 
			// textBoxCalibrationDate
			// 
			resources.ApplyResources(this.textBoxCalibrationDate, "textBoxCalibrationDate");
			this.textBoxCalibrationDate.Name = "textBoxCalibrationDate";
			this.textBoxCalibrationDate.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxCalibrationDate_KeyUp);
			// 
			// buttonChangePath
			// 
			resources.ApplyResources(this.buttonChangePath, "buttonChangePath");
			this.buttonChangePath.Name = "buttonChangePath";
			this.buttonChangePath.UseVisualStyleBackColor = true;
			this.buttonChangePath.Click += new System.EventHandler(this.buttonChangePath_Click);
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
			// CalibrationDataDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonCalibrate);
			this.Controls.Add(this.buttonChangePath);
			this.Controls.Add(this.groupBox1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CalibrationDataDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.TopMost = true;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Pads the title with spaces to a fixed column width. For example, "Project:" is 8 chars
		/// and the width is 30, so 22 spaces follow and the value starts at column 31. A longer
		/// title gets no padding. Lines always end in CRLF.
		/// </summary>
		private void writeLogFileLine(string title, int firstColLengthChars, string textValue, StreamWriter stream)
		{
			int spaces = firstColLengthChars - title.Length;
			stream.Write(title);
			if(spaces > 0)
			{
				stream.Write("".PadLeft(spaces));
			}
			stream.Write(textValue);
			stream.Write("\r\n");
		}

		/// <summary>
		/// Returns true only when the file was written. It returns false for an invalid path, a
		/// declined overwrite or a write error; each case except the declined overwrite shows a
		/// message.
		/// </summary>
		private bool validateAndSaveCalibrationLogFile()
		{
			string currentLogPathName = this.getCurrentLogFilenameWithPath();
						
			if(this.isLogFilenameAndPathValid(currentLogPathName))
			{
				if(File.Exists(currentLogPathName))
				{
					// Answering No keeps the existing file and aborts the whole calibrate action.
					if(this._messages.showOverwritePreviousFileQuestion(this) == DialogResult.No)
					{
						return false;
					} // else overwrite
				}

				string unitWithSpace;
				string clipHInUnit;
				string clipVInUnit;
				string gridInUnit;

				try
				{
					// FileMode.Create truncates an existing file before writing.
					using (FileStream outputfile = File.Open(currentLogPathName, FileMode.Create)) {

					StreamWriter writer = new StreamWriter(outputfile, Encoding.UTF8);

					int firstColLengthChars = 30;
					// All three unit labels hold the same text from setCurrentUnit, so the first
					// one stands for the unit.
					unitWithSpace = this.labelUnit1.Text;
					clipHInUnit = this.textBoxHorizPxlEquals.Text + " "  + unitWithSpace;
					clipVInUnit = this.textBoxVertPixelEquals.Text + " " + unitWithSpace;

					gridInUnit = this.textBoxGridSpacing.Text + " " + unitWithSpace;

					this.writeLogFileLine("Calibration date:", firstColLengthChars, this.textBoxCalibrationDate.Text, writer);
					this.writeLogFileLine("Calibration time:", firstColLengthChars, this.textBoxCalibrationTime.Text, writer);
					this.writeLogFileLine("Calibrated by:", firstColLengthChars, this.textBoxCalibratedBy.Text, writer);
					this.writeLogFileLine("Project:", firstColLengthChars, this.textBoxProject.Text, writer);
					
					this.writeLogFileLine("Camera ID:", firstColLengthChars, this.textBoxCameraId.Text, writer);

					writer.WriteLine("");
					writer.WriteLine("Calibration data:");
					this.writeLogFileLine("Horizontal:", firstColLengthChars, "1 pixel = " + clipHInUnit, writer);
					this.writeLogFileLine("Vertical:", firstColLengthChars, "1 pixel = " + clipVInUnit, writer);
					writer.WriteLine("");

					// The ten spaces match the length of the "1 pixel = " prefix above, so the
					// grid value lines up with the pixel values.
					this.writeLogFileLine("Grid spacing:", firstColLengthChars, "          " + gridInUnit, writer);

					writer.WriteLine("");
					this.writeLogFileLine("Full log file path:", firstColLengthChars, currentLogPathName, writer);

					  writer.Close();
							}
											}
				catch(Exception error)
				{
					// Any exception, from opening the file through writing, is shown to the user
					// and reported as failure.
					this._messages.showCalibrationLogSaveFailsError(this, error);
					return false;
				}

				return true;
			}
			else
			{
				this._messages.showCalibrationLogPathUndefinedError(this);
				return false;
			}
		}

		/// <summary>
		/// Runs the calibrated-by text through the path-segment/file-name validator, passing a
		/// message object built from the localized error title and text; the object is disposed
		/// after the check.
		/// </summary>
		private bool validateCalibratedByChars()
		{
			string charsToValidate = this.textBoxCalibratedBy.Text;

			string errorTitle = this._messages.getLocalizedString("CalibrationErrorTitle");
			string errorText = this._messages.getLocalizedString("CalibrationErrorInvalidCalibratedBy");
			using(MessageBoxMessage mbm = new MessageBoxMessage(this, errorText, errorTitle))
			{
				return FileAndFolderNameService.validatePathSegmentOrFileName(charsToValidate, mbm);
			}
		}


		private void buttonChangePath_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

			// The button state is recomputed on both branches; only a confirmed choice replaces
			// the label's path.
			if(folderBrowserDialog.ShowDialog() == DialogResult.Cancel)
			{
				this.buttonCalibrate.Enabled = this.isAllRequiredInputsSet();
			}
			else
			{
				this.labelCurrentLogFilePath.Text = folderBrowserDialog.SelectedPath;
				this.buttonCalibrate.Enabled = this.isAllRequiredInputsSet();
			}

		}

		/// <summary>
		/// The order matters: the name is checked first, then the log is written, and only after
		/// both succeed are the settings persisted. Setting DialogResult to None keeps the modal
		/// dialog open after a failure.
		/// </summary>
		private void buttonCalibrate_Click(object sender, System.EventArgs e)
		{
			if(this.validateCalibratedByChars() == false)
			{
				this.DialogResult = DialogResult.None;
				return;
			}

			if(this.validateAndSaveCalibrationLogFile() == false)
			{
				this.DialogResult = DialogResult.None;
				return;
			}

			this._settings.setLastCalibrationDate(this.textBoxCalibrationDate.Text);
			this._settings.setLastCalibrationTime(this.textBoxCalibrationTime.Text);
			this._settings.setCalibratedBy(this.textBoxCalibratedBy.Text);
			this._settings.setProject(this.textBoxProject.Text);

			// Null when the folder or file name is missing; otherwise only the file name, with its
			// forced .txt extension, is stored.
			if(this.getCurrentLogFilenameWithPath() != null)
			{
				this._settings.setLogFilename(Path.GetFileName(this.getCurrentLogFilenameWithPath()));
			}
			else
			{
				this._settings.setLogFilename("");
			}

			// Empty when the label still shows the info text, so the info text is never stored as
			// a path.
			string rawLogFilesPath = this.getActualLabelCurrentLogFilePath();
				
			this._settings.setLogFilesPath(rawLogFilesPath);
			this.DialogResult = DialogResult.OK;
		}

		public void setCameraId(string cameraId)
		{
			this.textBoxCameraId.Text = cameraId;
		}

		public void setHorizontalPixelEqualsUnits(double pixelEqualsUnits)
		{
			double pixelEqualsUnitRounded = pixelEqualsUnits;

			// Rounding happens only in formatting, so 0.0004567 is shown as "0.000".
			this.textBoxHorizPxlEquals.Text = pixelEqualsUnitRounded.ToString( DEFAULT_DECIMAL_FORMAT );
		}

		public void setVerticalPixelEqualsUnits(double pixelEqualsUnits)
		{
			double pixelEqualsUnitRounded = pixelEqualsUnits;

			this.textBoxVertPixelEquals.Text = pixelEqualsUnitRounded.ToString( DEFAULT_DECIMAL_FORMAT );
		}

		public void setGridSpacingInUnits(double gridSpacing)
		{
			double gridSpacingRounded = gridSpacing;

			this.textBoxGridSpacing.Text = gridSpacingRounded.ToString( DEFAULT_DECIMAL_FORMAT );
		}
		
		/// <summary>
		/// The same unit text goes to all three unit labels; the log reads labelUnit1.
		/// </summary>
		public void setCurrentUnit(string userCustomUnit)
		{
			this.labelUnit1.Text = userCustomUnit;
			this.labelUnit2.Text = userCustomUnit;
			this.labelUnit3.Text = userCustomUnit;
		}

		/// <summary>
		/// Adds the extension only while the flag is false, then sets the flag so it happens at
		/// most once. ChangeExtension turns "run" into "run.txt" and "run.log" into "run.txt". The
		/// caret is placed at the original text length.
		/// </summary>
		private void textBoxLogFilename_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(this._filenameExtensionAutoAdded == false)
			{
				string inputValue = this.textBoxLogFilename.Text;

				if(inputValue != null && inputValue.Length > 0 && !inputValue.EndsWith( DEFAULT_FILE_EXTENSION ))
				{
					this.textBoxLogFilename.Text = Path.ChangeExtension(inputValue, DEFAULT_FILE_EXTENSION);
					this.textBoxLogFilename.SelectionStart = inputValue.Length;

					this._filenameExtensionAutoAdded = true;
				}

			}

			this.buttonCalibrate.Enabled = this.isAllRequiredInputsSet();
		}

		/// <summary>
		/// Returns value of labelCurrentLogFilePath with separator charactar added between labelCurrentLogFilePath and textBoxLogFilename inputs or null if values were empty.
		/// </summary>
		/// <returns></returns>
		private string getCurrentLogFilenameWithPath()
		{
			// Joins the folder and file name with a separator and forces .txt. For example, folder
			// "C:\logs" and name "calib.csv" give "C:\logs\calib.txt".
			string currentLogPathName = "";
			string currentlySelectedPath = this.getActualLabelCurrentLogFilePath();

			if(
				currentlySelectedPath != null
				&& currentlySelectedPath.Length > 0
				)
			{
					// Returns null if the folder text equals the info text, so the info text never
					// forms part of a path.
					if(currentlySelectedPath.Equals(this._messages.getDefaultLogPathNotSetInfoText()))
					{
						return null;
					}
						currentLogPathName += currentlySelectedPath;

						// The separator is added only when missing, so "C:\logs\" does not become
						// "C:\logs\\".
						if(currentLogPathName.EndsWith(""+Path.DirectorySeparatorChar) == false)
						{
							currentLogPathName += Path.DirectorySeparatorChar;
						}
				if(
					this.textBoxLogFilename.Text != null
					&& this.textBoxLogFilename.Text.Length > 0
					)
				{
					currentLogPathName += this.textBoxLogFilename.Text;
					currentLogPathName = Path.ChangeExtension(currentLogPathName, DEFAULT_FILE_EXTENSION);

					// Trims whitespace at both ends of the whole path, not inside it; returns null
					// when the file name is empty.
					return currentLogPathName.Trim();
				}
			}

			return null;
		}

		/// <summary>
		/// Text that is only whitespace counts as missing. When all fields are filled, the result
		/// also depends on a valid full log path.
		/// </summary>
		private bool isAllRequiredInputsSet()
		{
			for(int i=0 ; i<this._textBoxes.Length; i++)
			{
				string txt = this._textBoxes[i].Text;
				if(txt == null || txt.Trim().Length==0)
				{
					// First required input text that didn't have content, exit
					return false;
				}
			}
			// All required input fields had some values
			return this.isLogFilenameAndPathValid( this.getCurrentLogFilenameWithPath() );
		}

		private bool isLogFilenameAndPathValid(string logFilePathName)
		{
			// Rejects null, empty, or any path that starts with the info text.
			if(
				logFilePathName == null
				|| logFilePathName.Length == 0
				|| logFilePathName.StartsWith(this._messages.getDefaultLogPathNotSetInfoText())
			)
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Each keystroke re-evaluates whether calibrate can be enabled.
		/// </summary>
		private void textBoxCalibrationDate_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.buttonCalibrate.Enabled = this.isAllRequiredInputsSet();
		}

		private void textBoxCalibrationTime_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.buttonCalibrate.Enabled = this.isAllRequiredInputsSet();
		}

		private void textBoxCalibratedBy_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.buttonCalibrate.Enabled = this.isAllRequiredInputsSet();
		}
		private void textBoxProject_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.buttonCalibrate.Enabled = this.isAllRequiredInputsSet();
		}

		/// <summary>
		/// The actual path may be replaced by the default info text in the same control, so get rid of the info text
		/// </summary>
		/// <returns></returns>
		private string getActualLabelCurrentLogFilePath()
		{
			// Returns the raw folder, an empty string when the label starts with the info text, or
			// null if the label text is null.
			string currentlySelectedPath = this.labelCurrentLogFilePath.Text;
			
			if(currentlySelectedPath != null)
			{
				if(currentlySelectedPath.StartsWith(this._messages.getDefaultLogPathNotSetInfoText()))
				{
					return  "";
				}
				return currentlySelectedPath;
			}

			return null;
		}

	}

}
