/*
 * Checks that HistogramWindow ignores frames while hidden and updates its panel from frames handed
 * in on another thread once it is set visible. When the user closes it, it reports the closing
 * through IHistogramWindowEvents but is not disposed. The test class itself receives the event and
 * records the call.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace IXVAVIO.Tests
{
    public class HistogramWindowTests : IHistogramWindowEvents
    {
        private bool _bClosing;

        void IHistogramWindowEvents.onHistogramWindowClosing() { _bClosing = true; }

        private static void updateFromCameraThread(HistogramWindow window, Bitmap frame, DateTime time)
        {
            Thread camera = new Thread(() => window.updateHistogram(frame, 8, time));
            camera.Start();
            camera.Join();
            // The frame arrives on a separate thread, as from a camera, and DoEvents lets the UI
            // thread handle pending messages before the panel is checked.
            Application.DoEvents();
        }

        [Fact]
        public void theWindowShowsFramesOfTheCameraThreadWhileVisible()
        {
            using (HistogramWindow window = new HistogramWindow(this))
            {
                HistogramPanel panel = (HistogramPanel)window.Controls[0];
                window.Show();
                updateFromCameraThread(window, new Bitmap(4, 4), DateTime.Now);
                Assert.False(panel.getBarHeightValueRange().isDefined());   // hidden state: no update

                window.setStateVisibleThreadSafe();
                updateFromCameraThread(window, new Bitmap(4, 4), DateTime.Now);
                // A 4 by 4 bitmap is 16 pixels of one level, so the highest bar is 16.
                Assert.Equal(16, panel.getBarHeightValueRange().getMaxValue());

                // closed by the user, the window only hides
                window.Close();
                Assert.True(_bClosing);
                Assert.False(window.IsDisposed);
            }
        }
    }
}
