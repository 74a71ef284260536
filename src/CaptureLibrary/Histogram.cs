using System.Windows.Forms;

using IXVAVIO;

namespace IXVAVIO
{
  public delegate void MouseMoved(int x, int y, float gray);
  public delegate int LookupTableProgress(int progress);
}
