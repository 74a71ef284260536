using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
  /// <summary>
  /// The owner learns from this that the user closed the window. The window is only hidden, so the
  /// owner can show it again later.
  /// </summary>
  public interface IHistogramWindowEvents
  {
    void onHistogramWindowClosing();
  }

  // Window with the gray level histogram of the live image. updateHistogram is called from the camera thread for
  // every frame: while the window is shown, a frame is counted at most every kUpdateIntervalMs and the panel
  // is updated on the UI thread. Closing the window only hides it.
  public class HistogramWindow : Form
  {
    private const int kUpdateIntervalMs = 200;

    private IHistogramWindowEvents _events;
    private HistogramPanel _histogramPanel;
    private volatile bool _bVisible;
    private DateTime _lastUpdate;
    private int _numOfBinsShown;

    public HistogramWindow(IHistogramWindowEvents events)
    {
      _events = events;
      _bVisible = false;
      _lastUpdate = DateTime.MinValue;
      _numOfBinsShown = 0;

      _histogramPanel = new HistogramPanel(null, null);
      _histogramPanel.Dock = DockStyle.Fill;
      Controls.Add(_histogramPanel);

      Text = "Histogram";
      ClientSize = new Size(420, 260);
      FormBorderStyle = FormBorderStyle.SizableToolWindow;
      ShowInTaskbar = false;
      FormClosing += new FormClosingEventHandler(onFormClosing);
    }

    public void setStateVisibleThreadSafe() { _bVisible = true; }

    public void setStateHiddenThreadSafe() { _bVisible = false; }

    // The gray range of the bars is taken again from the next frame (the bit depth may have changed)
    public void resetRangeBarScale() { _numOfBinsShown = 0; }

    public void updateHistogram(Bitmap bmp, int bitsPerChannel, DateTime now)
    {
      // Frames closer than kUpdateIntervalMs to the last counted one are dropped. With frames at
      // 0, 150 and 210 ms, only 0 and 210 are counted. _lastUpdate starts at DateTime.MinValue, so
      // the first frame always passes.
      if (!_bVisible || bmp == null || (now - _lastUpdate).TotalMilliseconds < kUpdateIntervalMs)
        return;

      _lastUpdate = now;
      // The histogram is computed here on the camera thread; only the drawing goes to the UI
      // thread.
      Histogram histogram = Histogram.fromBitmap(bmp, bitsPerChannel);
      // BeginInvoke needs a window handle, so a frame arriving before the handle exists is counted
      // but not shown.
      if (IsHandleCreated)
        BeginInvoke(new Action<Histogram>(showHistogram), histogram);
    }

    private void showHistogram(Histogram histogram)
    {
      // The X axis is set again only when the number of bins changes, or after resetRangeBarScale
      // set _numOfBinsShown to 0.
      if (histogram.getNumberOfBins() != _numOfBinsShown)
      {
        _numOfBinsShown = histogram.getNumberOfBins();
        _histogramPanel.setAxisRangeForX(0, _numOfBinsShown - 1);
      }
      _histogramPanel.setHistogram(histogram);
      _histogramPanel.refreshPanel();
    }

    private void onFormClosing(object sender, FormClosingEventArgs e)
    {
      // Only a close by the user is turned into hiding; any other close reason lets the form
      // close.
      if (e.CloseReason == CloseReason.UserClosing)
      {
        e.Cancel = true;
        _bVisible = false;
        Hide();
        _events.onHistogramWindowClosing();
      }
    }
  }
}
