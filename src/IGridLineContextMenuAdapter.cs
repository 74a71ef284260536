/*
 * Adjusts a context menu strip to fit a given grid line.
 */
using System.Windows.Forms;

namespace IXVAVIO
{
	public interface IGridLineContextMenuAdapter
	{
		void adaptMenuToGridLine(GridLine line, ContextMenuStrip menu);
	}
}
