namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Raised while a start, finish or position thumb of a task bar is dragged.
    /// </summary>
    public delegate void TaskViewLocationThumbDragChangedEventHandler(object sender, TaskViewLocationThumbDragChangedArgs e);
}
