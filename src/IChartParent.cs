/*
 * Parent of a chart: takes alert messages and provides its hosting control.
 */
using System.Windows.Forms;

namespace IXVAVIO
{
	public interface IChartParent
	{
		void onAlertEvent(string msg);
		Control getParentControl();
	}
}
