using System.Windows.Forms;

namespace IXVAVIO
{
  public interface IHistogramWindowEvents
  {
    void onHistogramWindowClosing();
  }
}
