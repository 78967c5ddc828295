/*
 * Names which calendar part changed (a week or a day, with its name, date or time period) or a
 * parameter, and gives the matching handler signature.
 */
namespace Pelvira.Wpf.Controls.McGanttChart
{
    public enum McCalendarPanelCalendarChangedAction
    {
        None,
        AddWeek,
        RemoveWeek,
        WeekNameChanged,
        WeekDateChanged,
        WeekTimePeriodChanged,
        AddDay,
        RemoveDay,
        DayNameChanged,
        DayDateChanged,
        DayTimePeriodChanged,
        ParameterChanged
    }
    public delegate void McCalendarPanelCalendarChangedEventHandler(object sender, McCalendarPanelCalendarChangedEventArgs eventArgs);
}
