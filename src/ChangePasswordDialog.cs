/*
 * Builds three masked text boxes and checks them when OK is clicked. The old password is accepted
 * when it equals either the current or the master password of the CalibrationSettings. The new
 * entry must equal the confirmation. A failed check shows a localized error and returns, which
 * leaves the dialog open. On success, the settings object passed in is changed in place, saved
 * through the main configuration, and the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Changes the calibration password: the old password (the current or the master password) and the new one twice.
    // On OK the new password is stored in the calibration settings and saved.
    public class ChangePasswordDialog : Form
    {
        private CalibrationSettings _calibrationSettings;
        private MessageBundle _messages;
        private TextBox _textBoxOldPasswd;
        private TextBox _textBoxNewPasswd;
        private TextBox _textBoxConfirmPasswd;

        public ChangePasswordDialog(CalibrationSettings calibrationSettings, MessageBundle messages)
        {
            _calibrationSettings = calibrationSettings;
            _messages = messages;

            // Rows 0 to 2 put the labels at y 12, 40 and 68 and the boxes two pixels higher, at
            // 10, 38 and 66, which leaves room for the buttons at y 100.
            _textBoxOldPasswd = addPasswordRow("ChangePasswordLabelOld", 0);
            _textBoxNewPasswd = addPasswordRow("ChangePasswordLabelNew", 1);
            _textBoxConfirmPasswd = addPasswordRow("ChangePasswordLabelConfirm", 2);

            Button buttonOk = new Button();
            buttonOk.Text = messages.getLocalizedString("ButtonOk");
            buttonOk.Location = new Point(156, 100);
            // The OK button has no DialogResult of its own, so a failed check keeps the dialog
            // open; the handler sets the result only on success.
            buttonOk.Click += new EventHandler(buttonOk_Click);
            Button buttonCancel = new Button();
            buttonCancel.Text = messages.getLocalizedString("ButtonCancel");
            buttonCancel.Location = new Point(240, 100);
            buttonCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);

            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            Text = messages.getLocalizedString("ChangePasswordTitle");
            ClientSize = new Size(326, 134);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        private TextBox addPasswordRow(string labelKey, int row)
        {
            Label label = new Label();
            label.Text = _messages.getLocalizedString(labelKey);
            label.Location = new Point(8, 12 + row * 28);
            label.Size = new Size(140, 20);
            TextBox textBox = new TextBox();
            textBox.PasswordChar = '*';
            textBox.Location = new Point(156, 10 + row * 28);
            textBox.Size = new Size(160, 20);
            Controls.Add(label);
            Controls.Add(textBox);
            return textBox;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            string oldPasswd = _textBoxOldPasswd.Text;
            CalibrationMessages messages = new CalibrationMessages(_messages);
            // String.Equals here is ordinal and case-sensitive. An empty new password passes both
            // checks when the confirmation is empty too.
            if (!oldPasswd.Equals(_calibrationSettings.getCurrentPassword()) && !oldPasswd.Equals(_calibrationSettings.getMasterPassword()))
            {
                messages.showError(this, new CaptionKey("MainErrorTitleCalibrationPasswd"), new MessageKey("MainErrorCalibrationPasswd"));
                return;
            }
            if (!_textBoxNewPasswd.Text.Equals(_textBoxConfirmPasswd.Text))
            {
                messages.showError(this, new CaptionKey("MainErrorTitleCalibrationPasswd"), new MessageKey("ChangePasswordErrorNotConfirmed"));
                return;
            }

            // The caller's CalibrationSettings object itself is changed, so the caller holds the
            // new password after the dialog returns.
            _calibrationSettings.setCurrentPassword(_textBoxNewPasswd.Text);
            Configuration.getMainConfiguration().saveCalibrationSettings(_calibrationSettings);
            DialogResult = DialogResult.OK;
        }
    }
}
