/*
 * A modal form that builds its controls in code and records their starting values, so that after
 * it closes the owner can ask which group of settings differs. The caller shows it, then calls
 * isDataLoggerChanged and hasAlarmLimitsChanged, and reads the values through getSettings or the
 * alarm getters. The getters read the controls directly, so they return what is shown whatever the
 * dialog result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Settings of the image analysis: the data log file and the alarm limits of the analysed value.
    // The changes count only when the dialog is closed with OK.
    public class AnalyzeSettingsDialog : Form
    {
        private CheckBox checkBoxLogFile;
        private TextBox textBoxLogFile;
        private CheckBox checkBoxAlarms;
        private NumericUpDown numericUpDownAlarmMin;
        private NumericUpDown numericUpDownAlarmMax;
        private Button buttonOk;
        private Button buttonCancel;

        /// <summary>
        /// These hold the controls' values right after construction, and the two change checks
        /// compare against them.
        /// </summary>
        private bool _bInitialLogActive;
        private bool _bInitialAlarms;
        private decimal _initialAlarmMin;
        private decimal _initialAlarmMax;

        public AnalyzeSettingsDialog(bool bLogActive)
        {
            InitializeComponent();
            checkBoxLogFile.Checked = bLogActive;
            // The file name box always starts at the default name, so isDataLoggerChanged treats
            // any other text as a change.
            textBoxLogFile.Text = AnalysisSettings.DEFAULT_LOG_FILENAME;
            _bInitialLogActive = bLogActive;
            // The alarm controls are not set from the caller, so these capture their initial
            // state: unchecked, 0 and 0.
            _bInitialAlarms = checkBoxAlarms.Checked;
            _initialAlarmMin = numericUpDownAlarmMin.Value;
            _initialAlarmMax = numericUpDownAlarmMax.Value;
        }

        private void InitializeComponent()
        {
            checkBoxLogFile = new CheckBox { Text = "Write data log file", Location = new Point(12, 12), AutoSize = true };
            textBoxLogFile = new TextBox { Location = new Point(12, 38), Width = 300 };
            checkBoxAlarms = new CheckBox { Text = "Alarms (min / max)", Location = new Point(12, 72), AutoSize = true };
            numericUpDownAlarmMin = new NumericUpDown { Location = new Point(12, 98), Width = 140, DecimalPlaces = 3, Minimum = -100000, Maximum = 100000 };
            numericUpDownAlarmMax = new NumericUpDown { Location = new Point(172, 98), Width = 140, DecimalPlaces = 3, Minimum = -100000, Maximum = 100000 };
            buttonOk = new Button { Text = "OK", Location = new Point(156, 136), DialogResult = DialogResult.OK };
            buttonCancel = new Button { Text = "Cancel", Location = new Point(237, 136), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { checkBoxLogFile, textBoxLogFile, checkBoxAlarms,
                                              numericUpDownAlarmMin, numericUpDownAlarmMax, buttonOk, buttonCancel });
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            ClientSize = new Size(324, 172);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Text = "Image analysis";
        }

        public bool isDataLoggerChanged()
        {
            // After Cancel or closing the window this is false. Otherwise it is true when the box
            // was toggled or the name differs from the default.
            return DialogResult == DialogResult.OK
                && (checkBoxLogFile.Checked != _bInitialLogActive || textBoxLogFile.Text != AnalysisSettings.DEFAULT_LOG_FILENAME);
        }

        public bool hasAlarmLimitsChanged()
        {
            return DialogResult == DialogResult.OK
                && (checkBoxAlarms.Checked != _bInitialAlarms
                    || numericUpDownAlarmMin.Value != _initialAlarmMin || numericUpDownAlarmMax.Value != _initialAlarmMax);
        }

        public AnalysisSettings getSettings()
        {
            AnalysisSettings settings = new AnalysisSettings();
            settings.setLogFilename(textBoxLogFile.Text);
            settings.setLogFileUsage(checkBoxLogFile.Checked);
            settings.setAlarmUsage(checkBoxAlarms.Checked);
            settings.setAlarmMin(numericUpDownAlarmMin.Value);
            settings.setAlarmMax(numericUpDownAlarmMax.Value);
            return settings;
        }

        public bool getAlarmUsage()
        {
            return checkBoxAlarms.Checked;
        }

        public void getAlarmMinMax(ref double alarmMin, ref double alarmMax)
        {
            // The decimal values are converted to double, and both ref arguments are overwritten
            // whatever they held.
            alarmMin = (double)numericUpDownAlarmMin.Value;
            alarmMax = (double)numericUpDownAlarmMax.Value;
        }
    }
}
