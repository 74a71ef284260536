using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Collects the user's registration data and the registration code that the vendor gives for this
    // machine's system id, and stores them in the settings. The caller checks the registration afterwards.
    public class RegisterForm : Form
    {
        private TextBox[] _fields;
        private TextBox _textBoxCode;

        /// <summary>
        /// Matched by index with kFieldNames; keep both arrays the same length and order.
        /// </summary>
        private static readonly string[] kFieldKeys = {
            AppConfig.REGISTER_FIRSTNAME, AppConfig.REGISTER_LASTNAME, AppConfig.REGISTER_EMAIL,
            AppConfig.REGISTER_PHONE, AppConfig.REGISTER_COMPANY, AppConfig.REGISTER_INFO };
        private static readonly string[] kFieldNames = { "First name", "Last name", "E-mail", "Phone", "Company", "Info" };

        public RegisterForm(MessageBundle messages)
        {
            AppConfig config = Configuration.getMainConfiguration();
            Text = Module1.ReplaceCaptureBrandName("Capture-H registration");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 330);

            _fields = new TextBox[kFieldKeys.Length];
            for (int i = 0; i < kFieldKeys.Length; i++)
            {
                _fields[i] = addRow(kFieldNames[i], i, config.ReadSetting(kFieldKeys[i], null, true));
            }
            // The system id row comes right after the user fields. It is read-only and is never
            // written back.
            TextBox sysId = addRow("System ID", kFieldKeys.Length, config.getSystemId());
            sysId.ReadOnly = true;
            _textBoxCode = addRow("Registration code", kFieldKeys.Length + 1, config.ReadSetting(AppConfig.REGISTER_CODE, null, true));

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(240, 290), Size = new Size(80, 26) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(328, 290), Size = new Size(80, 26) };
            // Settings are saved only on OK. The dialog closes through DialogResult, and Cancel
            // stores nothing.
            ok.Click += new EventHandler(buttonOk_Click);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private TextBox addRow(string name, int row, string value)
        {
            // Rows are 33 px apart, and each label sits 3 px below its box. Eight rows end before
            // y = 270, above the buttons at 290.
            Controls.Add(new Label { Text = name, Location = new Point(12, 15 + row * 33), Size = new Size(120, 20) });
            // A setting that is not stored shows as an empty box.
            TextBox box = new TextBox { Text = value ?? "", Location = new Point(140, 12 + row * 33), Size = new Size(268, 20) };
            Controls.Add(box);
            return box;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            AppConfig config = Configuration.getMainConfiguration();
            for (int i = 0; i < kFieldKeys.Length; i++)
            {
                // Values are trimmed, and every field is written even when empty, replacing the
                // earlier value.
                config.WriteSetting(kFieldKeys[i], _fields[i].Text.Trim(), null, true);
            }
            config.WriteSetting(AppConfig.REGISTER_CODE, _textBoxCode.Text.Trim(), null, true);
        }
    }
}
