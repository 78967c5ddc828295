/*
 * Chooses whether a task is scheduled automatically or set by hand.
 */
namespace Pelvira.Wpf.Controls.McGanttChart
{
    public enum TaskSchedulingType
    {
        Auto,
        Manual,
    }
}
