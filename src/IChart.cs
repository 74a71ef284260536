/*
 * Contract for a chart fed with sample vectors, with an alarm message and min/max alarm limits.
 */
namespace IXVAVIO
{
	public interface IChart
	{
		void addSampleToChart(ChartSampleVec sample);
		void clearChartSampleBuffer();
		string getChartAlarmMsg();
		void setChartAlarmMsg(string msg);
		void setChartAlarmsEnable(bool bEnableAlarms);
		void setChartMinMaxAlarmLimits(double limitMin, double limitMax, bool bAlarmsEnabled);
	}
}
