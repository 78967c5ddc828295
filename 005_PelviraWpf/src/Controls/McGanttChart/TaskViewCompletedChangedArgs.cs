/*
 * Carries a task bar's new completion value as routed event data, together with its handler
 * delegate.
 */
using System.Windows;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// The completion (percent) set on a task bar.
    /// </summary>
    public class TaskViewCompletedChangedArgs : RoutedEventArgs
    {
        public TaskViewCompletedChangedArgs(RoutedEvent routedEvent, double newValue) : base(routedEvent)
        {
            NewValue = newValue;
        }

        /// <summary>
        /// Only the constructor sets it, so handlers see the value the event was raised with.
        /// </summary>
        public double NewValue { get; private set; }
    }

    public delegate void TaskViewCompletedChangedEventHandler(object sender, TaskViewCompletedChangedArgs e);
}
