using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    // "Please wait" window for long operations of the main window
    public class ProgressDialog : Form
    {
        public ProgressDialog()
        {
            Text = Module1.ReplaceCaptureBrandName("Capture-H");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // Without a control box the user cannot close the window mid-operation, and it stays
            // off the taskbar.
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(240, 60);
            Controls.Add(new Label { Text = "Please wait...", TextAlign = ContentAlignment.MiddleCenter, Dock = DockStyle.Fill });
        }
    }
}
