/*
 * Thumbs are layered on a Canvas: the bar, which moves the task; thin transparent thumbs over its
 * two ends; a transparent thumb at the end of the darker completed strip; and two hidden link
 * thumbs beside the bar. Task and Scale drive the layout: UpdateBar asks Scale for the task's x
 * and width, and PlaceBar lays every part out from those two numbers. During a drag only this
 * view's parts move. Routed events carry the dragged x, or the completion percent, up to
 * listeners, and when a location drag ends the bar is laid out again from the task.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Pelvira.Wpf.Models;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// The bar of a task on its row of the chart, as wide as the timeline. The bar is dragged to
    /// move the task, its edges to change the start or the finish, the mark of its done part to
    /// change the completion; the round thumbs before and after the bar draw a link to another
    /// task. The view only reports the drags; the chart changes the task.
    /// </summary>
    public class McTaskView : Canvas
    {
        /// <summary>
        /// Task and Scale share one callback that re-subscribes to the task and lays the bar out
        /// again.
        /// </summary>
        public static readonly DependencyProperty TaskProperty =
            DependencyProperty.Register("Task", typeof(Task), typeof(McTaskView), new PropertyMetadata(null, LayoutChangedCallback));

        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(Scale), typeof(McTaskView), new PropertyMetadata(null, LayoutChangedCallback));

        public static readonly RoutedEvent LocationThumbDragStartedEvent = EventManager.RegisterRoutedEvent("LocationThumbDragStarted",
            RoutingStrategy.Bubble, typeof(TaskViewLocationThumbDragChangedEventHandler), typeof(McTaskView));

        public static readonly RoutedEvent LocationThumbDragDeltaEvent = EventManager.RegisterRoutedEvent("LocationThumbDragDelta",
            RoutingStrategy.Bubble, typeof(TaskViewLocationThumbDragChangedEventHandler), typeof(McTaskView));

        public static readonly RoutedEvent LocationThumbDragCompletedEvent = EventManager.RegisterRoutedEvent("LocationThumbDragCompleted",
            RoutingStrategy.Bubble, typeof(TaskViewLocationThumbDragChangedEventHandler), typeof(McTaskView));

        public static readonly RoutedEvent CompletedChangedEvent = EventManager.RegisterRoutedEvent("CompletedChanged",
            RoutingStrategy.Bubble, typeof(TaskViewCompletedChangedEventHandler), typeof(McTaskView));

        public static readonly RoutedEvent DependenceThumbDragStartedEvent = EventManager.RegisterRoutedEvent("DependenceThumbDragStarted",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(McTaskView));

        public static readonly RoutedEvent DependenceThumbDragDeltaEvent = EventManager.RegisterRoutedEvent("DependenceThumbDragDelta",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(McTaskView));

        public static readonly RoutedEvent DependenceThumbDragCompletedEvent = EventManager.RegisterRoutedEvent("DependenceThumbDragCompleted",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(McTaskView));

        /// <summary>
        /// Width in pixels of the grab areas at the bar's ends and at the completion mark.
        /// </summary>
        private const double EdgeWidth = 3;
        /// <summary>
        /// Side in pixels of the square link thumbs.
        /// </summary>
        private const double DependenceThumbSize = 6;

        private readonly Thumb _bar;
        private readonly Rectangle _completedBar;
        private readonly Thumb _startThumb;
        private readonly Thumb _finishThumb;
        private readonly Thumb _completedThumb;
        /// <summary>
        /// The x of the dragged edge or bar during a location drag; it is reset on each
        /// DragStarted.
        /// </summary>
        private double _dragValue;
        /// <summary>
        /// The completed width in pixels during a completion drag, kept apart from the task until
        /// the drag ends.
        /// </summary>
        private double _completedWidth;

        public McTaskView()
        {
            _bar = CreateThumb(Brushes.SteelBlue, Cursors.SizeAll);
            _completedBar = new Rectangle { Fill = Brushes.MidnightBlue, IsHitTestVisible = false };
            _startThumb = CreateThumb(Brushes.Transparent, Cursors.SizeWE);
            _finishThumb = CreateThumb(Brushes.Transparent, Cursors.SizeWE);
            _completedThumb = CreateThumb(Brushes.Transparent, Cursors.Hand);
            StartDependenceThumb = CreateDependenceThumb();
            EndDependenceThumb = CreateDependenceThumb();
            // Order of adding sets drawing order: later children lie over earlier ones, so the
            // edge thumbs lie over the bar and the completion thumb. The completed strip is not
            // hit-testable, so clicks pass through it.
            foreach (UIElement element in new UIElement[] { _bar, _completedBar, _completedThumb, _startThumb, _finishThumb, StartDependenceThumb, EndDependenceThumb })
                Children.Add(element);

            HookLocationThumb(_bar, TaskViewLocationThumbType.Position);
            HookLocationThumb(_startThumb, TaskViewLocationThumbType.Start);
            HookLocationThumb(_finishThumb, TaskViewLocationThumbType.Finish);

            // The drag starts from the current completed width; a 200 px bar at 40% starts at 80.
            _completedThumb.DragStarted += (sender, e) => _completedWidth = DurationWidth * CompletedPart;
            _completedThumb.DragDelta += (sender, e) =>
            {
                // Clamped to the bar: 80 + 150 = 230 becomes 200, and a drag left of the start
                // gives 0.
                _completedWidth = Math.Max(0, Math.Min(DurationWidth, _completedWidth + e.HorizontalChange));
                PlaceCompleted(_completedWidth);
            };
            // Converted back to a percent, so 200 of 200 px gives 100. A zero-width bar reports 0
            // instead of dividing by zero. Task.Completed itself is not changed here.
            _completedThumb.DragCompleted += (sender, e) =>
                RaiseEvent(new TaskViewCompletedChangedArgs(CompletedChangedEvent, DurationWidth > 0 ? _completedWidth / DurationWidth * 100.0 : 0));

            // Heights and vertical offsets come from ActualHeight, so a resize lays the parts out
            // again.
            SizeChanged += (sender, e) => UpdateBar();
        }

        public Task Task
        {
            get { return (Task)GetValue(TaskProperty); }
            set { SetValue(TaskProperty, value); }
        }

        public Scale Scale
        {
            get { return (Scale)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        /// <summary>x of the task's start on the timeline.</summary>
        public double Start { get; private set; }

        /// <summary>Width of the task's bar.</summary>
        public double DurationWidth { get; private set; }

        public Thumb StartDependenceThumb { get; private set; }

        public Thumb EndDependenceThumb { get; private set; }

        /// <summary>
        /// The CLR events wrap bubbling routed events, so handlers can also be attached on an
        /// ancestor.
        /// </summary>
        public event TaskViewLocationThumbDragChangedEventHandler LocationThumbDragStarted
        {
            add { AddHandler(LocationThumbDragStartedEvent, value); }
            remove { RemoveHandler(LocationThumbDragStartedEvent, value); }
        }

        public event TaskViewLocationThumbDragChangedEventHandler LocationThumbDragDelta
        {
            add { AddHandler(LocationThumbDragDeltaEvent, value); }
            remove { RemoveHandler(LocationThumbDragDeltaEvent, value); }
        }

        public event TaskViewLocationThumbDragChangedEventHandler LocationThumbDragCompleted
        {
            add { AddHandler(LocationThumbDragCompletedEvent, value); }
            remove { RemoveHandler(LocationThumbDragCompletedEvent, value); }
        }

        public event TaskViewCompletedChangedEventHandler CompletedChanged
        {
            add { AddHandler(CompletedChangedEvent, value); }
            remove { RemoveHandler(CompletedChangedEvent, value); }
        }

        public event RoutedEventHandler DependenceThumbDragStarted
        {
            add { AddHandler(DependenceThumbDragStartedEvent, value); }
            remove { RemoveHandler(DependenceThumbDragStartedEvent, value); }
        }

        public event RoutedEventHandler DependenceThumbDragDelta
        {
            add { AddHandler(DependenceThumbDragDeltaEvent, value); }
            remove { RemoveHandler(DependenceThumbDragDeltaEvent, value); }
        }

        public event RoutedEventHandler DependenceThumbDragCompleted
        {
            add { AddHandler(DependenceThumbDragCompletedEvent, value); }
            remove { RemoveHandler(DependenceThumbDragCompletedEvent, value); }
        }

        /// <summary>
        /// Completion is clamped to 0–100 and turned into a fraction: 150 gives 1.0, -5 gives 0,
        /// and no task gives 0.
        /// </summary>
        private double CompletedPart
        {
            get { return Task != null ? Math.Max(0, Math.Min(100, Task.Completed)) / 100.0 : 0; }
        }

        /// <summary>
        /// For a Scale change both old and new values fail the Task cast, so only the layout runs.
        /// Unhooking the old task stops its changes from redrawing this view.
        /// </summary>
        private static void LayoutChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var view = (McTaskView)sender;
            var oldTask = e.OldValue as Task;
            if (oldTask != null) oldTask.PropertyChanged -= view.TaskOnPropertyChanged;
            var newTask = e.NewValue as Task;
            if (newTask != null) newTask.PropertyChanged += view.TaskOnPropertyChanged;
            view.UpdateBar();
            // The desired width is the timeline width from Scale, so measure must run again.
            view.InvalidateMeasure();
        }

        private void TaskOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change of the task redraws the bar, whichever property it was.
            UpdateBar();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            // Asks for the full timeline width and no height of its own; the children's desired
            // sizes are ignored.
            return new Size(Scale != null ? Scale.FullTimelineWidth : 0, 0);
        }

        private void UpdateBar()
        {
            // Without both a task and a scale there is nothing to place, and the parts keep their
            // last layout.
            if (Task == null || Scale == null)
                return;
            Start = Scale.GetLeftTask(Task);
            DurationWidth = Scale.GetWidthTask(Task);
            PlaceBar(Start, DurationWidth);
        }

        private void PlaceBar(double left, double width)
        {
            // ActualHeight is 0 before the first layout; SizeChanged runs this again once the row
            // has a height.
            double height = ActualHeight;
            Place(_bar, left, 0, width, height);
            Place(_startThumb, left, 0, EdgeWidth, height);
            Place(_finishThumb, left + width - EdgeWidth, 0, EdgeWidth, height);
            // The link thumbs sit 2 px outside the bar's ends and are centred vertically: a height
            // of 20 gives a top of (20 - 6) / 2 = 7.
            Place(StartDependenceThumb, left - DependenceThumbSize - 2, (height - DependenceThumbSize) / 2, DependenceThumbSize, DependenceThumbSize);
            Place(EndDependenceThumb, left + width + 2, (height - DependenceThumbSize) / 2, DependenceThumbSize, DependenceThumbSize);
            // The completed strip fills the middle third of the row's height, drawn over the bar.
            _completedBar.Height = height / 3;
            SetTop(_completedBar, height / 3);
            SetLeft(_completedBar, left);
            PlaceCompleted(width * CompletedPart);
        }

        private void PlaceCompleted(double completedWidth)
        {
            _completedBar.Width = Math.Max(0, completedWidth);
            // The completion thumb is centred on the end of the completed part and covers the
            // upper half of the row. It takes the bar's current left, so it follows the bar during
            // location drags.
            Place(_completedThumb, GetLeft(_bar) + completedWidth - EdgeWidth / 2, 0, EdgeWidth, ActualHeight / 2);
        }

        private static void Place(FrameworkElement element, double left, double top, double width, double height)
        {
            SetLeft(element, left);
            SetTop(element, top);
            // WPF rejects a negative Width or Height, so sizes are clamped at 0.
            element.Width = Math.Max(0, width);
            element.Height = Math.Max(0, height);
        }

        /// <summary>
        /// The dragged edge moves with the mouse; the chart is told the edge's x at each step.
        /// </summary>
        private void HookLocationThumb(Thumb thumb, TaskViewLocationThumbType thumbType)
        {
            thumb.DragStarted += (sender, e) =>
            {
                // A finish drag tracks the bar's right end, and the other drags track its left; a
                // bar at 100 with width 50 starts a finish drag at 150.
                _dragValue = thumbType == TaskViewLocationThumbType.Finish ? Start + DurationWidth : Start;
                RaiseEvent(new TaskViewLocationThumbDragChangedArgs(LocationThumbDragStartedEvent, thumbType, _dragValue));
            };
            thumb.DragDelta += (sender, e) =>
            {
                _dragValue += e.HorizontalChange;
                switch (thumbType)
                {
                    case TaskViewLocationThumbType.Start:
                        // The start cannot pass the finish: from 100, a drag of +80 on a 50 px bar
                        // gives 180, clamped to 150, leaving a zero-width bar.
                        _dragValue = Math.Min(_dragValue, Start + DurationWidth);
                        PlaceBar(_dragValue, Start + DurationWidth - _dragValue);
                        break;
                    case TaskViewLocationThumbType.Finish:
                        // The finish cannot pass left of the start, for the same reason.
                        _dragValue = Math.Max(_dragValue, Start);
                        PlaceBar(Start, _dragValue - Start);
                        break;
                    default:
                        // A move keeps the width, and the reported x is the new left edge.
                        PlaceBar(_dragValue, DurationWidth);
                        break;
                }
                // The value sent is an x in timeline pixels, not a date; listeners convert it.
                RaiseEvent(new TaskViewLocationThumbDragChangedArgs(LocationThumbDragDeltaEvent, thumbType, _dragValue));
            };
            thumb.DragCompleted += (sender, e) =>
            {
                RaiseEvent(new TaskViewLocationThumbDragChangedArgs(LocationThumbDragCompletedEvent, thumbType, _dragValue));
                // The bar goes back to the task's dates, which the chart may just have changed.
                UpdateBar();
            };
        }

        private Thumb CreateDependenceThumb()
        {
            var thumb = CreateThumb(Brushes.DarkOrange, Cursors.Cross);
            // Link thumbs stay invisible until hovered but still take the mouse at opacity 0. They
            // stay shown while dragged even if the pointer leaves, and hide again when the drag
            // ends.
            thumb.Opacity = 0;
            thumb.MouseEnter += (sender, e) => thumb.Opacity = 1;
            thumb.MouseLeave += (sender, e) => { if (!thumb.IsDragging) thumb.Opacity = 0; };
            // Link-drag events carry only this view as their source, with no coordinates.
            thumb.DragStarted += (sender, e) => RaiseEvent(new RoutedEventArgs(DependenceThumbDragStartedEvent, this));
            thumb.DragDelta += (sender, e) => RaiseEvent(new RoutedEventArgs(DependenceThumbDragDeltaEvent, this));
            thumb.DragCompleted += (sender, e) =>
            {
                thumb.Opacity = 0;
                RaiseEvent(new RoutedEventArgs(DependenceThumbDragCompletedEvent, this));
            };
            return thumb;
        }

        private static Thumb CreateThumb(Brush fill, Cursor cursor)
        {
            // The template is a bare Border with the given fill, so the thumb has no default look;
            // a Transparent fill, unlike a null one, still takes clicks.
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, fill);
            return new Thumb { Template = new ControlTemplate(typeof(Thumb)) { VisualTree = border }, Cursor = cursor };
        }
    }
}
