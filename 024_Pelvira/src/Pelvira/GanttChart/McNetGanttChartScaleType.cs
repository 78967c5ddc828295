/*
 * Chart time scale, where each value pairs a finer unit with a coarser one.
 */
namespace Pelvira.GanttChart
{
	public enum McNetGanttChartScaleType
	{
		DaysWeeks,
		WeeksMonths,
		MonthsQuarters,
		QuartersYears
	}
}
