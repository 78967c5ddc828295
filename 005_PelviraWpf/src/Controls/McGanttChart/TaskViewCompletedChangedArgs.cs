namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Raised when the completion amount of a task view changes.
    /// </summary>
    public delegate void TaskViewCompletedChangedEventHandler(object sender, TaskViewCompletedChangedArgs e);
}
