using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IXVAVIO.Tests
{
    public class SnapshotSettingsDialogTests
    {
        // OK with an empty folder shows an error (closed here by a timer) and leaves the dialog open and the folder as it was
        [Fact]
        public void okWithAnEmptyFolderIsRefused()
        {
            SnapshotSettings settings = new SnapshotSettings();
            using (SnapshotSettingsDialog dlg = new SnapshotSettingsDialog(new MessageBundle(new ActiveLocale(), new ActiveLocale().getLocalizedResources()), settings))
            using (Timer closer = new Timer())
            {
                closer.Interval = 200;
                // PerformClick blocks while the modal error box is open, so the timer, started
                // before the click, closes that box as the last open form.
                closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Last().Close();
                dlg.Shown += (s, e) =>
                {
                    // A whitespace-only folder counts as empty.
                    dlg.Controls[0].Controls.OfType<TextBox>().First().Text = " ";
                    closer.Start();
                    ((Button)dlg.AcceptButton).PerformClick();
                    // Closing without a successful OK gives Cancel, and the settings must keep
                    // their default path.
                    dlg.Close();
                };
                Assert.Equal(DialogResult.Cancel, dlg.ShowDialog());
                Assert.Equal(SnapshotSettings.DEFAULT_SNAPSHOT_PATH, settings._snapshotsPath);
            }
        }
    }
}
