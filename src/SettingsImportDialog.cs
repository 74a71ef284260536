using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Service tool: shows the settings of a file and imports them into the program instance's settings.
    // The program restarts its capture after an import.
    public class SettingsImportDialog : Form
    {
        private string _fileName;
        private bool _bImported;

        public SettingsImportDialog(string fileName)
        {
            _fileName = fileName;
            _bImported = false;
            Text = Module1.ReplaceCaptureBrandName("Capture-H settings import - ") + Path.GetFileName(fileName);
            ClientSize = new Size(560, 400);
            TextBox contents = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                                             Dock = DockStyle.Fill, Text = File.ReadAllText(fileName) };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            Button import = new Button { Text = "Import", Location = new Point(384, 7), Size = new Size(80, 26) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(472, 7), Size = new Size(80, 26) };
            import.Click += new EventHandler(buttonImport_Click);
            buttons.Controls.Add(import);
            buttons.Controls.Add(cancel);
            Controls.Add(contents);
            Controls.Add(buttons);
            CancelButton = cancel;
        }

        public bool isCaptureReStartRequired()
        {
            return _bImported;
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            AppConfig config = Configuration.getMainConfiguration();
            foreach (string line in File.ReadAllLines(_fileName))
            {
                int idx = line.IndexOf('=');
                // idx > 0 skips lines without '=' and lines starting with '='. A '#' line counts
                // as a comment even when indented.
                if (idx > 0 && !line.TrimStart().StartsWith("#"))
                {
                    // Only the key is trimmed and the value is the rest after the first '=': "a =
                    // b=c" writes key "a" with value " b=c".
                    config.WriteSetting(line.Substring(0, idx).Trim(), line.Substring(idx + 1), null, true);
                    // Set only when a setting was written, so a file holding only comments
                    // requires no capture restart.
                    _bImported = true;
                }
            }
            DialogResult = DialogResult.OK;
        }
    }
}
