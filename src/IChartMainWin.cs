/*
 * Main window callbacks: alert messages and the output graph menu check state.
 */
namespace IXVAVIO
{
	public interface IChartMainWin
	{
		void onAlertEvent(string msg);
		void setMenuItemOutputGraphChecked(bool bChecked);
	}
}
