/*
 * Declares the handler signature for a time-span grid time period change.
 */
namespace Pelvira.Wpf.Controls.McGanttChart
{
    public delegate void McTimeSpanGridTimePeriodChangedEventHandler(object sender, McTimeSpanGridTimePeriodChangedEventArgs eventArgs);
}
