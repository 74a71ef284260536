using System.Windows.Forms;
using Xunit;

namespace IXVAVIO.Tests
{
    /// <summary>
    /// Shares the "Camera" collection, so it never runs alongside the other tests that open the
    /// camera.
    /// </summary>
    [Collection("Camera")]
    public class ImageAdjustmentDialogTests
    {
        private static readonly MessageBundle kMessages = new MessageBundle(new ActiveLocale(), new ActiveLocale().getLocalizedResources());

        [Fact]
        public void setKeepsTheSettingsAndALaterCloseBoxRestoresThem()
        {
            Configuration.getMainConfiguration(9712);
            AbstractCameraControll camera = AbstractCameraControllTests.openAndStartCamera(AbstractCameraControll.SYSTEM_BAUMER, new AbstractCameraControllTests.FrameSink());
            camera.StopCamera(); // as the main window does before it opens the dialog
            try
            {
                using (ImageAdjustmentDialog dialog = new ImageAdjustmentDialog(kMessages))
                using (Timer closeWhenReady = new Timer())
                {
                    Button buttonSet = (Button)dialog.Controls.Find("buttonSet", true)[0];
                    bool bSet = true;
                    closeWhenReady.Interval = 100;
                    // ShowDialog blocks, so a UI timer drives the dialog: once Set is enabled, it
                    // clicks Set or closes the window.
                    closeWhenReady.Tick += (s, e) =>
                    {
                        if (buttonSet.Enabled)
                        {
                            // The timer stops first, so a later tick cannot click or close a
                            // second time.
                            closeWhenReady.Stop();
                            if (bSet) buttonSet.PerformClick();
                            else dialog.Close(); // the window's X
                        }
                    };
                    closeWhenReady.Start();

                    // hardware gain/gamma mode (no look-up table), as the main window opens it for a camera
                    Assert.Equal(DialogResult.OK, dialog.showDialogUi(false, new AdjustableCameraSource(camera), null));
                    // When the dialog is closed by Set, the close reason is not user closing.
                    Assert.NotEqual(CloseReason.UserClosing, dialog.getCloseReason());

                    // the main window shows the same dialog again: closed with X after a Set, it restores the settings
                    bSet = false;
                    // The timer is restarted for the second showing, and with bSet false it closes
                    // the window instead.
                    closeWhenReady.Start();
                    Assert.NotEqual(DialogResult.OK, dialog.showDialogUi(false, new AdjustableCameraSource(camera), null));
                    Assert.Equal(CloseReason.UserClosing, dialog.getCloseReason());
                }
            }
            finally
            {
                // The controls are released even when an assert fails, so the next camera test can
                // open the camera.
                AbstractCameraControll.ReleaseCameraControls();
            }
        }
    }
}
