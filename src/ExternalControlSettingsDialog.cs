/*
 * Lets the user choose a serial port and a signal policy for three port status lines, then hands
 * those choices back to the caller. The constructor copies the caller's current pin policies into
 * fields, reads the port and two permission flags from the main configuration, and fills the four
 * combo boxes. After that, the selection-changed handlers keep the fields in step with the user's
 * picks. The caller reads the result through getSelectedTriggerOptions and getSelectedComPort.
 * Index 0 of the port list is always the disabled entry, and every enable rule keys off that
 * index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace IXVAVIO
{
    /// <summary>Dialog window for configuring the external control serial interface.</summary>    
    public class ExternalControlSettingsDialog : Form
    {
        /// <summary>
        /// Holds either a port name or the disabled value from SerialPortSettings. The port combo
        /// handler rewrites it, and getSelectedComPort returns it unchanged.
        /// </summary>
        private string _comPort;
        /// <summary>
        /// The three pin policies start as the caller's values and are overwritten on each
        /// selection change; nothing here restores them when the dialog is cancelled.
        /// </summary>
        private SerialEventTriggerPolicy _startStopTriggerDsr;
        private SerialEventTriggerPolicy _recordButtonTriggerCts;
        private SerialEventTriggerPolicy _externalRamRecTriggerRing;
        /// <summary>
        /// Both flags default to false when the configuration has no entry, which keeps the
        /// start/stop and RAM trigger boxes disabled.
        /// </summary>
        private bool _ramRecordTriggerAllowed;
        private bool _startStopButtonAllowed;

        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox groupBoxExtStartStop;
        private ComboBox comboBoxStartStop;
        private GroupBox groupBoxExtTrigger;
        private ComboBox comboBoxTrigger;
        private Button buttonOk;
        private Button buttonCancel;
        private GroupBox groupBoxCom;
        private ComboBox comboBoxComPort;
        private GroupBox groupBoxRec;
        private ComboBox comboBoxRec;
        private Panel panelButtons;
        private Container components;

        public ExternalControlSettingsDialog(SerialPortTriggers triggers, MessageBundle messages)
        {
            // Set true only after the last step, so any exception in between leads to the base
            // disposal in the finally block.
            bool ok = false;
            try
            {
                // These must be read before the init methods below, because each init method
                // selects map[policy] from them.
                _startStopTriggerDsr = triggers.getDsrPinTrigger();
                _recordButtonTriggerCts = triggers.getCtsPinTrigger();
                _externalRamRecTriggerRing = triggers.getRingIndicatorPinTrigger();

                InitializeComponent();

                AppConfig config = Configuration.getMainConfiguration();
                _comPort = config.loadSerialComPort();
                _ramRecordTriggerAllowed = config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_RAM_PRE_POST_BUFFER_OPTION, false);
                // The flags must be loaded before initComPortOptions. Selecting a port fires
                // comboBoxComPort_SelectedIndexChanged, which reads them to enable the other
                // boxes.
                _startStopButtonAllowed = config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_START_STOP_BUTTON, false);

                // The port box goes first because the other three init methods read its
                // SelectedIndex to decide whether they are enabled.
                initComPortOptions(_comPort, messages);
                initStartStopTriggerOptions(_startStopTriggerDsr, config, messages);
                initExternalRecordingSignalOptions(_recordButtonTriggerCts, messages);
                initExternalTriggerOptions(_externalRamRecTriggerRing, config, messages);

                // Video recording counts as allowed when the key is missing. Otherwise the trigger
                // and record groups are hidden, with layout suspended so it is redone once.
                if (!config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_VIDEO_REC, true))
                {
                    tableLayoutPanel1.SuspendLayout();
                    SuspendLayout();

                    groupBoxExtTrigger.Visible = false;
                    comboBoxTrigger.Visible = false;
                    groupBoxRec.Visible = false;
                    comboBoxRec.Visible = false;

                    tableLayoutPanel1.ResumeLayout(true);
                    ResumeLayout(true);
                    PerformLayout();
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    base.Dispose(true);
                }
            }
        }

        private void initComPortOptions(string comPort, MessageBundle messages)
        {
            // This disabled entry is added before any port, which is what makes index 0 mean
            // disabled everywhere else.
            string msg = messages.getLocalizedString("SerialTriggerkDisabled");
            comboBoxComPort.Items.Add(msg);

            string[] availablePorts = SerialPortListener.getSupportedSerialPorts();
            if (availablePorts != null)
            {
                comboBoxComPort.Items.AddRange(availablePorts);
            }

            if (SerialPortSettings.isComPortSetToDisabled(comPort))
            {
                comboBoxComPort.SelectedIndex = 0;
            }
            else if (SerialPortListener.isSerialPortSupported(comPort))
            {
                comboBoxComPort.SelectedItem = comPort;
            }
            else
            {
                // configured startup com port is not available on the PC we're running.
                // Replace the startup setting with disabled.
                string title = messages.getLocalizedString("ExternalControlErrorComPortTitle");
                // A blank or null name is shown as "<empty>" so the message still names something.
                string com = (String.IsNullOrWhiteSpace(comPort)) ? "<empty>" : comPort;
                msg = String.Format(messages.getLocalizedString("ExternalControlErrorComPortMsg"), com);
                // Selecting index 0 fires the change handler, which sets _comPort to the disabled
                // value. The unavailable port is therefore not what getSelectedComPort returns.
                comboBoxComPort.SelectedIndex = 0;
                MessageBox.Show(this, msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // A count of 1 means only the disabled entry exists, so there is nothing to choose and
            // the box is locked.
            comboBoxComPort.Enabled = comboBoxComPort.Items.Count > 1;
        }

        /// <summary>
        /// Offers five level and toggle policies. The map lookup throws KeyNotFoundException if the
        /// map has no entry for a requested policy.
        /// </summary>
        private void initStartStopTriggerOptions(SerialEventTriggerPolicy selectedPolicy, AppConfig config, MessageBundle messages)
        {
            Dictionary<SerialEventTriggerPolicy, SerialEventTriggerPolicyOption> map =
                        SerialEventTriggerPolicyOption.getOptionsMap(messages);

            comboBoxStartStop.Items.Add(map[SerialEventTriggerPolicy.kDisabled]);
            comboBoxStartStop.Items.Add(map[SerialEventTriggerPolicy.kSignalHighIsOn]);
            comboBoxStartStop.Items.Add(map[SerialEventTriggerPolicy.kSignalLowIsOn]);
            comboBoxStartStop.Items.Add(map[SerialEventTriggerPolicy.kRisingEdgeToggles]);
            comboBoxStartStop.Items.Add(map[SerialEventTriggerPolicy.kFallingEdgeToggles]);

            comboBoxStartStop.SelectedItem = map[selectedPolicy];
            // Enabled only when configuration allows it and a real port (index above 0) is
            // selected.
            comboBoxStartStop.Enabled = _startStopButtonAllowed && comboBoxComPort.SelectedIndex > 0;
        }

        private void initExternalRecordingSignalOptions(SerialEventTriggerPolicy selectedPolicy, MessageBundle messages)
        {
            Dictionary<SerialEventTriggerPolicy, SerialEventTriggerPolicyOption> map =
                        SerialEventTriggerPolicyOption.getOptionsMap(messages);

            comboBoxRec.Items.Add(map[SerialEventTriggerPolicy.kDisabled]);
            comboBoxRec.Items.Add(map[SerialEventTriggerPolicy.kSignalHighIsOn]);
            comboBoxRec.Items.Add(map[SerialEventTriggerPolicy.kSignalLowIsOn]);
            comboBoxRec.Items.Add(map[SerialEventTriggerPolicy.kRisingEdgeToggles]);
            comboBoxRec.Items.Add(map[SerialEventTriggerPolicy.kFallingEdgeToggles]);

            comboBoxRec.SelectedItem = map[selectedPolicy];
            comboBoxRec.Enabled = comboBoxComPort.SelectedIndex > 0;
        }

        /// <summary>
        /// Offers only disabled and the two single-edge policies, unlike the five options in the
        /// other two boxes.
        /// </summary>
        private void initExternalTriggerOptions(SerialEventTriggerPolicy selectedPolicy, AppConfig config, MessageBundle messages)
        {
            Dictionary<SerialEventTriggerPolicy, SerialEventTriggerPolicyOption> map =
                        SerialEventTriggerPolicyOption.getOptionsMap(messages);

            comboBoxTrigger.Items.Add(map[SerialEventTriggerPolicy.kDisabled]);
            comboBoxTrigger.Items.Add(map[SerialEventTriggerPolicy.kRisingEdge]);
            comboBoxTrigger.Items.Add(map[SerialEventTriggerPolicy.kFallingEdge]);

            comboBoxTrigger.SelectedItem = map[selectedPolicy];
            comboBoxTrigger.Enabled = _ramRecordTriggerAllowed && comboBoxComPort.SelectedIndex > 0;
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExternalControlSettingsDialog));
            tableLayoutPanel1 = new TableLayoutPanel();
            groupBoxExtStartStop = new GroupBox();
            comboBoxStartStop = new ComboBox();
            groupBoxExtTrigger = new GroupBox();
            comboBoxTrigger = new ComboBox();
            groupBoxCom = new GroupBox();
            comboBoxComPort = new ComboBox();
            groupBoxRec = new GroupBox();
            comboBoxRec = new ComboBox();
            panelButtons = new Panel();
            buttonCancel = new Button();
            buttonOk = new Button();
            tableLayoutPanel1.SuspendLayout();
            groupBoxExtStartStop.SuspendLayout();
            groupBoxExtTrigger.SuspendLayout();
            groupBoxCom.SuspendLayout();
            groupBoxRec.SuspendLayout();
            panelButtons.SuspendLayout();
            SuspendLayout();

            // tableLayoutPanel1
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(groupBoxExtStartStop, 0, 1);
            tableLayoutPanel1.Controls.Add(groupBoxExtTrigger, 0, 3);
            tableLayoutPanel1.Controls.Add(groupBoxCom, 0, 0);
            tableLayoutPanel1.Controls.Add(groupBoxRec, 0, 2);
            tableLayoutPanel1.Controls.Add(panelButtons, 0, 4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";

            // groupBoxExtStartStop
            groupBoxExtStartStop.Controls.Add(comboBoxStartStop);
            resources.ApplyResources(groupBoxExtStartStop, "groupBoxExtStartStop");
            groupBoxExtStartStop.Name = "groupBoxExtStartStop";
            groupBoxExtStartStop.TabStop = false;

            // comboBoxStartStop
            resources.ApplyResources(comboBoxStartStop, "comboBoxStartStop");
            comboBoxStartStop.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxStartStop.FormattingEnabled = true;
            comboBoxStartStop.Name = "comboBoxStartStop";
            comboBoxStartStop.SelectedIndexChanged += new EventHandler(comboBoxStartStop_SelectedIndexChanged);

            // groupBoxExtTrigger
            groupBoxExtTrigger.Controls.Add(comboBoxTrigger);
            resources.ApplyResources(groupBoxExtTrigger, "groupBoxExtTrigger");
            groupBoxExtTrigger.Name = "groupBoxExtTrigger";
            groupBoxExtTrigger.TabStop = false;

            // comboBoxTrigger
            resources.ApplyResources(comboBoxTrigger, "comboBoxTrigger");
            comboBoxTrigger.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxTrigger.FormattingEnabled = true;
            comboBoxTrigger.Name = "comboBoxTrigger";
            comboBoxTrigger.SelectedIndexChanged += new EventHandler(comboBoxTrigger_SelectedIndexChanged);

            // groupBoxCom
            groupBoxCom.Controls.Add(comboBoxComPort);
            resources.ApplyResources(groupBoxCom, "groupBoxCom");
            groupBoxCom.Name = "groupBoxCom";
            groupBoxCom.TabStop = false;

            // comboBoxComPort
            resources.ApplyResources(comboBoxComPort, "comboBoxComPort");
            comboBoxComPort.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxComPort.FormattingEnabled = true;
            comboBoxComPort.Name = "comboBoxComPort";
            comboBoxComPort.SelectedIndexChanged += new EventHandler(comboBoxComPort_SelectedIndexChanged);

            // groupBoxRec
            groupBoxRec.Controls.Add(comboBoxRec);
            resources.ApplyResources(groupBoxRec, "groupBoxRec");
            groupBoxRec.Name = "groupBoxRec";
            groupBoxRec.TabStop = false;

            // comboBoxRec
            resources.ApplyResources(comboBoxRec, "comboBoxRec");
            comboBoxRec.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxRec.FormattingEnabled = true;
            comboBoxRec.Name = "comboBoxRec";
            comboBoxRec.SelectedIndexChanged += new EventHandler(comboBoxRec_SelectedIndexChanged);

            // panelButtons
            resources.ApplyResources(panelButtons, "panelButtons");
            panelButtons.Controls.Add(buttonCancel);
            panelButtons.Controls.Add(buttonOk);
            panelButtons.Name = "panelButtons";

            // buttonCancel
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;

            // buttonOk
            buttonOk.DialogResult = DialogResult.OK;
            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.Name = "buttonOk";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += new EventHandler(buttonOk_Click);

            // ExternalControlSettingsDialog
            AcceptButton = buttonOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(tableLayoutPanel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExternalControlSettingsDialog";
            SizeGripStyle = SizeGripStyle.Hide;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            groupBoxExtStartStop.ResumeLayout(false);
            groupBoxExtTrigger.ResumeLayout(false);
            groupBoxCom.ResumeLayout(false);
            groupBoxRec.ResumeLayout(false);
            panelButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// With an enabled port, the three current policies are passed in the order ring, DSR, CTS.
        /// Otherwise a default-constructed set is returned, whatever the boxes show.
        /// </summary>
        public SerialPortTriggers getSelectedTriggerOptions()
        {
            if (SerialPortSettings.isComPortSetToEnabled(_comPort))
            {
                return new SerialPortTriggers(_externalRamRecTriggerRing,
                                              _startStopTriggerDsr,
                                              _recordButtonTriggerCts);
            }
            return new SerialPortTriggers();   // trigger option set to dissabled.
        }

        public string getSelectedComPort()
        {
            return _comPort;
        }

        private void comboBoxStartStop_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Setting SelectedItem in the init methods also lands here, so the field is rewritten
            // with the option's own policy during construction.
            SerialEventTriggerPolicyOption o = (SerialEventTriggerPolicyOption)comboBoxStartStop.SelectedItem;
            _startStopTriggerDsr = o.getPolicy();
        }

        private void comboBoxTrigger_SelectedIndexChanged(object sender, EventArgs e)
        {
            SerialEventTriggerPolicyOption o = (SerialEventTriggerPolicyOption)comboBoxTrigger.SelectedItem;
            _externalRamRecTriggerRing = o.getPolicy();
        }

        private void comboBoxRec_SelectedIndexChanged(object sender, EventArgs e)
        {
            SerialEventTriggerPolicyOption o = (SerialEventTriggerPolicyOption)comboBoxRec.SelectedItem;
            _recordButtonTriggerCts = o.getPolicy();
        }

        private void comboBoxComPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the disabled entry, so any higher index means a real port. The same test
            // gates all three policy boxes, combined with the permission flags.
            bool enabled = comboBoxComPort.SelectedIndex > 0;
            comboBoxStartStop.Enabled = enabled && _startStopButtonAllowed;
            comboBoxTrigger.Enabled = enabled && _ramRecordTriggerAllowed;
            comboBoxRec.Enabled = enabled;

            if (comboBoxComPort.SelectedIndex == 0)
            {
                _comPort = SerialPortSettings.getDisabledComPortValue();
            }
            else
            {
                // The port name is taken from the item's text, which for these entries is the
                // string added from getSupportedSerialPorts.
                _comPort = comboBoxComPort.SelectedItem.ToString();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure the base form is disposed even if disposing the
                // components container throws.
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
   }
}
