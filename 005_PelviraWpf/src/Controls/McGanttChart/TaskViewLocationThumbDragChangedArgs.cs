using System.Windows;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Which edge of a task bar is dragged and where it is now (x on the timeline).
    /// </summary>
    public class TaskViewLocationThumbDragChangedArgs : RoutedEventArgs
    {
        public TaskViewLocationThumbDragChangedArgs(RoutedEvent routedEvent, TaskViewLocationThumbType thumbType, double newValue) : base(routedEvent)
        {
            ThumbType = thumbType;
            NewValue = newValue;
        }

        public TaskViewLocationThumbType ThumbType { get; private set; }

        public double NewValue { get; private set; }
    }

    /// <summary>
    /// Raised while a start, finish or position thumb of a task bar is dragged.
    /// </summary>
    public delegate void TaskViewLocationThumbDragChangedEventHandler(object sender, TaskViewLocationThumbDragChangedArgs e);
}
