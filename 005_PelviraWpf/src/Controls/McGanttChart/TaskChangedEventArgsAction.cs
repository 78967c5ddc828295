/*
 * Names which task value a change concerns, or that scheduling finished, flagged an error or
 * reset.
 */
namespace Pelvira.Wpf.Controls.McGanttChart
{
    public enum TaskChangedEventArgsAction
    {
        Start,
        Finish,
        Position,
        Duration,
        DurationType,
        Completed,
        ScheduleDone,
        IsSchedulingError,
        Reset
    }
}
