/*
 * Routed-event argument classes and handler delegates that the Gantt chart raises when a task's
 * dates or completion change, when a link between tasks is made or its delay changes, and when the
 * selection or the scroll position changes. Each class passes its RoutedEvent to the base
 * constructor, and the raiser fills its values through settable properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Which date of a task the chart changed: its start, its finish, or both by a move.
    /// </summary>
    public enum GanttChartViewTaskDateChangedType
    {
        Start,
        Finish,
        /// <summary>
        /// Position is a move of the whole task, so start and finish shift together.
        /// </summary>
        Position
    }

    public class GanttChartViewTaskDateChangedArgs : RoutedEventArgs
    {
        public GanttChartViewTaskDateChangedArgs(RoutedEvent routedEvent) : base(routedEvent) { }

        public GanttChartViewTaskDateChangedType Type { get; set; }

        /// <summary>
        /// Tasks are named by an unsigned id rather than by the task object itself.
        /// </summary>
        public uint TaskId { get; set; }

        public DateTime NewDate { get; set; }
    }

    public class GanttChartViewTaskCompletedChangedArgs : RoutedEventArgs
    {
        public GanttChartViewTaskCompletedChangedArgs(RoutedEvent routedEvent) : base(routedEvent) { }

        public uint TaskId { get; set; }

        public double NewCompleted { get; set; }
    }

    public class GanttCahrtViewDependenceCreatedArgs : RoutedEventArgs
    {
        public GanttCahrtViewDependenceCreatedArgs(RoutedEvent routedEvent) : base(routedEvent) { }

        /// <summary>
        /// The two linked tasks, by id; DependenceType gives the kind of link between them.
        /// </summary>
        public uint FromId { get; set; }

        public uint ToId { get; set; }

        public DependenceType DependenceType { get; set; }
    }

    public class GanttChartViewDependenceDelayChangedEventArgs : RoutedEventArgs
    {
        public GanttChartViewDependenceDelayChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }

        /// <summary>
        /// Unlike the other link arguments, this one carries the link object itself.
        /// </summary>
        public Dependence Dependence { get; set; }
    }

    public class GanttChartViewSelectedItemIdsChangedEventArgs : RoutedEventArgs
    {
        public GanttChartViewSelectedItemIdsChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }

        public IList<uint> SelectedItemIds { get; set; }
    }

    public class GanttChartViewItemScrollChangedEventArgs : RoutedEventArgs
    {
        public GanttChartViewItemScrollChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }

        /// <summary>
        /// Index of the item shown in the top row after the scroll.
        /// </summary>
        public int TopItemIndex { get; set; }
    }

    /// <summary>
    /// There is one delegate per argument class, so handlers receive typed arguments without
    /// casting.
    /// </summary>
    public delegate void GanttChartViewTaskDataChangedEventHandler(object sender, GanttChartViewTaskDateChangedArgs e);

    public delegate void GanttChartViewTaskCompletedChangedEventHandler(object sender, GanttChartViewTaskCompletedChangedArgs e);

    public delegate void GanttChartViewDependenceCreatedEventHandler(object sender, GanttCahrtViewDependenceCreatedArgs e);

    public delegate void GanttChartViewDependenceDelayChangedEventHandler(object sender, GanttChartViewDependenceDelayChangedEventArgs e);

    public delegate void GanttChartViewSelectedItemIdsChangedEventHandler(object sender, GanttChartViewSelectedItemIdsChangedEventArgs e);

    public delegate void GanttHCartViewScrollChangedEventHandler(object sender, GanttChartViewItemScrollChangedEventArgs e);
}
