/*
 * Checks that a calibration refused for invalid input leaves the calibration dialog open. The
 * dialog's Shown handler starts a timer that closes any form the dialog owns, such as the error
 * message, and then clicks Calibrate. It also starts a second timer that records whether the
 * dialog is still visible 300 ms later and then closes it, so ShowDialog returns Cancel.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace IXVAVIO.Tests
{
    public class CalibrationDataDialogTests
    {
        private static readonly MessageBundle kMessages = new MessageBundle(new ActiveLocale(), new ActiveLocale().getLocalizedResources());

        [Fact]
        public void aRefusedCalibrateKeepsTheWindowOpen()
        {
            // a calibration before this one: the window shows its values
            Configuration.getMainConfiguration(9712).WriteSetting(AppConfig.CALIBRATION_DONE_AT_LEAST_ONCE, "true", null, true);
            CalibrationSettings settings = new CalibrationSettings();
            settings.setCalibratedBy("Jane/Doe");  // '/' is not allowed in the name
            settings.setProject("P1");
            settings.setLogFilename("calibration.txt");
            settings.setLogFilesPath(Path.GetTempPath());
            using (CalibrationDataDialog dialog = new CalibrationDataDialog(settings, new CalibrationMessages(kMessages)))
            using (Timer okOnErrorMessage = new Timer())
            using (Timer lookAfterRefusal = new Timer())
            {
                bool bOpenAfterRefusal = false;
                okOnErrorMessage.Interval = 100;
                okOnErrorMessage.Tick += (s, e) =>
                {
                    // Walks backwards because closing a form removes it from OpenForms, which
                    // would shift the later indices of a forward loop.
                    for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                    {
                        if (Application.OpenForms[i].Owner == dialog) Application.OpenForms[i].Close();
                    }
                };
                lookAfterRefusal.Interval = 300;
                lookAfterRefusal.Tick += (s, e) =>
                {
                    // Stopped first so that the visibility check and the Close run only once.
                    lookAfterRefusal.Stop();
                    bOpenAfterRefusal = dialog.Visible;
                    dialog.Close();
                };
                dialog.Shown += (s, e) =>
                {
                    okOnErrorMessage.Start();
                    ((Button)dialog.Controls.Find("buttonCalibrate", true)[0]).PerformClick();
                    lookAfterRefusal.Start();
                };

                // closed by the user after the refusal: the calibration dialog goes back to its own input
                Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
                // Visible is read while the dialog is still running after the refused click, so
                // true means the refusal did not close it.
                Assert.True(bOpenAfterRefusal);
            }
        }
    }
}
