/*
 * Loads the main configuration's settings file as text into a multiline box that fills the window,
 * using the kCreateEmptyConfig policy when reading, and shows the file path in the title. Save
 * writes the text back only when AppConfig accepts it as valid contents. Otherwise an error box
 * appears and the form stays open. Cancel closes without writing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Service tool: edits the settings file of the program instance as text
    public class ConfigEditorForm : Form
    {
        private TextBox _textBox;

        public ConfigEditorForm()
        {
            AppConfig config = Configuration.getMainConfiguration();
            Text = Module1.ReplaceCaptureBrandName("Capture-H settings - ") + config.GetConfigFilePath();
            ClientSize = new Size(640, 480);
            _textBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill,
                                     Text = config.ReadConfigFile(config.GetConfigFilePath(), true, AppConfig.ConfigFileCreatePolicy.kCreateEmptyConfig) };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            Button ok = new Button { Text = "Save", Location = new Point(464, 7), Size = new Size(80, 26) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(552, 7), Size = new Size(80, 26) };
            ok.Click += new EventHandler(buttonSave_Click);
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            // WinForms docks the last-added control first, so the bottom panel takes its 40 pixels
            // and the text box fills the rest.
            Controls.Add(_textBox);
            Controls.Add(buttons);
            CancelButton = cancel;
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            AppConfig config = Configuration.getMainConfiguration();
            if (!config.isValidConfigFileContents(_textBox.Text))
            {
                MessageBox.Show(this, "The settings are not valid: use KEY=value lines.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The whole file is overwritten in UTF-8 without a byte order mark.
            File.WriteAllText(config.GetConfigFilePath(), _textBox.Text, new UTF8Encoding(false));
            DialogResult = DialogResult.OK;
        }
    }
}
