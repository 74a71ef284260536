/*
 * Loads a CloudUploadSettings from the AppConfig given to the constructor and lays out a
 * two-column table. The enable check box sits alone in the second column of row 0, followed by one
 * label and text box per row, with the buttons in the last row. On OK, the handler copies the
 * controls back into that loaded object and saves it through the same AppConfig. Cancel discards
 * the edits because nothing is written until OK. All labels are fixed English text.
 */
using System;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Settings > Cloud upload: the upload server's address, the account and the request parameters; OK saves them
    public class CloudUploadSettingsDialog : Form
    {
        private AppConfig _appConfig;
        private CloudUploadSettings _settings;
        private CheckBox checkBoxEnabled;
        private TextBox textBoxServerUrl;
        private TextBox textBoxUsername;
        private TextBox textBoxPassword;
        private TextBox textBoxSensorId;
        private TextBox textBoxWeldId;
        private TextBox textBoxSecret;

        public CloudUploadSettingsDialog(AppConfig appConfig)
        {
            _appConfig = appConfig;
            _settings = appConfig.loadCloudUploadSettings();

            TableLayoutPanel table = new TableLayoutPanel();
            table.ColumnCount = 2;
            table.AutoSize = true;
            table.Padding = new Padding(8);
            checkBoxEnabled = new CheckBox();
            checkBoxEnabled.Text = "Upload exported WebM videos";
            checkBoxEnabled.AutoSize = true;
            checkBoxEnabled.Checked = _settings.isEnabled();
            table.Controls.Add(checkBoxEnabled, 1, 0);
            textBoxServerUrl = addTextRow(table, "Server URL:", _settings.getServerUrl());
            textBoxUsername = addTextRow(table, "User name:", _settings.getUsername());
            textBoxPassword = addTextRow(table, "Password:", _settings.getPassword());
            // The password and the common secret are masked with the system password character.
            // The OK handler stores these two untrimmed, unlike the other text fields.
            textBoxPassword.UseSystemPasswordChar = true;
            textBoxSensorId = addTextRow(table, "Sensor ID:", _settings.getSensorIdentifier());
            textBoxWeldId = addTextRow(table, "Weld ID:", _settings.getWeldIdentifier());
            textBoxSecret = addTextRow(table, "Common secret:", _settings.getCommonRequestSecret());
            textBoxSecret.UseSystemPasswordChar = true;

            Button buttonOk = new Button();
            buttonOk.Text = "OK";
            // Unlike the password dialog, OK carries DialogResult.OK itself, so the form closes
            // once the click is handled and no check can keep it open.
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Click += new EventHandler(buttonOk_Click);
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            buttons.Anchor = AnchorStyles.Right;
            buttons.Controls.Add(buttonOk);
            buttons.Controls.Add(buttonCancel);
            // Each addTextRow call increments RowCount before adding, so the six text rows take
            // rows 1 to 6 after the check box in row 0. This increment puts the buttons in row 7.
            table.RowCount++;
            table.Controls.Add(buttons, 1, table.RowCount);

            Text = "Cloud Upload";
            Controls.Add(table);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Each call appends one row: a left-anchored label in column 0 and a 320-pixel text box
        /// holding the current value in column 1.
        /// </summary>
        private static TextBox addTextRow(TableLayoutPanel table, string label, string value)
        {
            Label labelText = new Label();
            labelText.Text = label;
            labelText.AutoSize = true;
            labelText.Anchor = AnchorStyles.Left;
            TextBox textBox = new TextBox();
            textBox.Text = value;
            textBox.Width = 320;
            table.RowCount++;
            table.Controls.Add(labelText, 0, table.RowCount);
            table.Controls.Add(textBox, 1, table.RowCount);
            return textBox;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            _settings.setEnabled(checkBoxEnabled.Checked);
            _settings.setServerUrl(textBoxServerUrl.Text.Trim());
            _settings.setUsername(textBoxUsername.Text.Trim());
            _settings.setPassword(textBoxPassword.Text);
            _settings.setSensorIdentifier(textBoxSensorId.Text.Trim());
            _settings.setWeldIdentifier(textBoxWeldId.Text.Trim());
            _settings.setCommonRequestSecret(textBoxSecret.Text);
            _appConfig.saveCloudUploadSettings(_settings);
        }
    }
}
