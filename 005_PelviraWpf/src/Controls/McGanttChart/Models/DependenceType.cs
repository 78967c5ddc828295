namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Kind of a link between two tasks; the values follow McNetGanttJobDependenceType.
    /// </summary>
    public enum DependenceType
    {
        FinishStart,
        StartStart,
        FinishFinish,
        StartFinish
    }
}
