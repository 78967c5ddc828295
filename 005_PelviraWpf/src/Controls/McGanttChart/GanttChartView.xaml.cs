/*
 * Draws an interactive Gantt chart: task rows laid out against a time scale, a background layer of
 * non-working periods plus a start-date marker, and a layer of arrows between dependent tasks. The
 * timeline scroll bar keeps the header, background, dependency and item viewers at one horizontal
 * offset. Vertical position is kept as a top row index, which the row scroll bar, the item list,
 * or the host through SetScrollInfo can change. TaskDictionary finds tasks by id, Items gives
 * their row order, _selectedIds mirrors the list selection, and _dependenceCache links each
 * Dependence to its arrow view model. Most user edits (dragging bars, linking tasks, changing
 * completion, context menu commands) do not change the model here; they raise bubbling routed
 * events carrying ids and new values, then redraw the arrows. The one exception is the delay
 * dialog, which writes the new delay into the Dependence itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.Models;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Логика взаимодействия для GanttChartView.xaml
    /// </summary>
    public partial class GanttChartView : INotifyPropertyChanged
    {
        #region DependencyProperty

        /// <summary>
        /// Height of a task bar inside its row. GetPoints uses (RowHeight - TaskHeight) / 2 to
        /// place arrow heads on the bar's top or bottom edge; with the defaults 17 and 11 that
        /// inset is 3 pixels.
        /// </summary>
        public static readonly DependencyProperty TaskHeightProperty =
            DependencyProperty.Register("TaskHeight", typeof(double), typeof(GanttChartView), new PropertyMetadata(11.0));

        public double TaskHeight
        {
            get { return (double)GetValue(TaskHeightProperty); }
            set { SetValue(TaskHeightProperty, value); }
        }

        public static readonly DependencyProperty HeaderHeightProperty =
            DependencyProperty.Register("HeaderHeight", typeof(double), typeof(GanttChartView), new PropertyMetadata(23.0));

        public double HeaderHeight
        {
            get { return (double)GetValue(HeaderHeightProperty); }
            set { SetValue(HeaderHeightProperty, value); }
        }

        /// <summary>
        /// Pixel height of one row. The top row index is multiplied by it to get the dependency
        /// layer's vertical pixel offset, and it places every arrow end vertically.
        /// </summary>
        public static readonly DependencyProperty RowHeightProperty =
            DependencyProperty.Register("RowHeight", typeof(double), typeof(GanttChartView), new PropertyMetadata(17.0));

        public double RowHeight
        {
            get { return (double)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        /// <summary>
        /// Interval width used only when a WeeksDays Scale is first built in SetScale. Built scales
        /// are cached in _scaleStorage, so changing this value afterwards does not affect a scale
        /// that already exists.
        /// </summary>
        public static readonly DependencyProperty WeeksDaysWidthProperty =
            DependencyProperty.Register("DaysHoursWidth", typeof(double), typeof(GanttChartView), new PropertyMetadata(24.0));

        public double WeeksDaysWidth
        {
            get { return (double)GetValue(WeeksDaysWidthProperty); }
            set { SetValue(WeeksDaysWidthProperty, value); }
        }

        /// <summary>
        /// Same role as WeeksDaysWidth, for the MonthsWeeks scale; it is read only when that scale
        /// is first created.
        /// </summary>
        public static readonly DependencyProperty MonthsWeeksWidthProperty =
            DependencyProperty.Register("MonthsWeeksWidth", typeof(double), typeof(GanttChartView), new PropertyMetadata(45.0));

        public double MonthsWeeksWidth
        {
            get { return (double)GetValue(MonthsWeeksWidthProperty); }
            set { SetValue(MonthsWeeksWidthProperty, value); }
        }

        /// <summary>
        /// Same role as WeeksDaysWidth, for the QuartersMonths scale.
        /// </summary>
        public static readonly DependencyProperty QuartersMonthsWidthProperty =
            DependencyProperty.Register("QuartersMonthsWidth", typeof(double), typeof(GanttChartView), new PropertyMetadata(60.0));

        public double QuartersMonthsWidth
        {
            get { return (double)GetValue(QuartersMonthsWidthProperty); }
            set { SetValue(QuartersMonthsWidthProperty, value); }
        }

        /// <summary>
        /// Same role as WeeksDaysWidth, for the YearsQuarters scale.
        /// </summary>
        public static readonly DependencyProperty YearsQuartersWidthProperty =
            DependencyProperty.Register("YearsQuartersWidth", typeof(double), typeof(GanttChartView), new PropertyMetadata(80.0));

        public double YearsQuartersWidth
        {
            get { return (double)GetValue(YearsQuartersWidthProperty); }
            set { SetValue(YearsQuartersWidthProperty, value); }
        }

        /// <summary>
        /// Tasks in display order; a task's index here is its row number for arrow coordinates, and
        /// the count sets the drawing area height. Changing the collection does not rebuild the
        /// timeline range; that happens in UpdateScaleTimeline.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(ObservableCollection<Task>), typeof(GanttChartView),
                new PropertyMetadata(new ObservableCollection<Task>()));

        public ObservableCollection<Task> Items
        {
            get { return (ObservableCollection<Task>)GetValue(ItemsProperty); }
            set
            {
                // Raises PropertyChanged only when a different instance is assigned through this
                // CLR setter. Bindings that call SetValue directly skip this notification.
                if (!object.ReferenceEquals(Items, value))
                {
                    SetValue(ItemsProperty, value);
                    OnPropertyChanged("Items");
                }
            }
        }

        public static readonly DependencyProperty DependenciesProperty =
            DependencyProperty.Register("Dependencies", typeof(ObservableCollection<Dependence>), typeof(GanttChartView),
                new PropertyMetadata(null, DependenciesChangedCallback));

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one and
        /// rebuilds all arrow view models from it, so incremental updates then arrive through
        /// Dependencies_OnCollectionChanged.
        /// </summary>
        private static void DependenciesChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GanttChartView gantt = sender as GanttChartView;
            if (gantt != null)
            {
                if (e.OldValue is ObservableCollection<Dependence>)
                {
                    var dependencie = e.OldValue as ObservableCollection<Dependence>;
                    if (dependencie != null) dependencie.CollectionChanged -= gantt.Dependencies_OnCollectionChanged;
                }
                if (e.NewValue is ObservableCollection<Dependence>)
                {
                    var modelNew = e.NewValue as ObservableCollection<Dependence>;
                    if (modelNew != null)
                    {
                        modelNew.CollectionChanged += gantt.Dependencies_OnCollectionChanged;

                        gantt.VirtualDependencies.Clear();
                        gantt.InitVirtualDependencies();
                    }
                }
                else
                {
                    // With no collection, the dependency layer is emptied, including the
                    // rubber-band arrow line, until a collection is assigned again.
                    gantt.VirtualDependencies.Clear();
                }
            }
        }

        public ObservableCollection<Dependence> Dependencies
        {
            get { return (ObservableCollection<Dependence>)GetValue(DependenciesProperty); }
            set { SetValue(DependenciesProperty, value); }
        }

        /// <summary>
        /// Set true exactly when two list items are selected, both in SetSelectedIds and in the
        /// selection handler; CreateTaskDependence needs that same count.
        /// </summary>
        public static readonly DependencyProperty IsShowCreateDependenceContextMenuProperty =
            DependencyProperty.Register("IsShowCreateDependenceContextMenu", typeof(bool), typeof(GanttChartView),
                new PropertyMetadata(false));

        public bool IsShowCreateDependenceContextMenu
        {
            get { return (bool)GetValue(IsShowCreateDependenceContextMenuProperty); }
            set { SetValue(IsShowCreateDependenceContextMenuProperty, value); }
        }

        /// <summary>
        /// Turned on during a right click only when the single selected task has at least one
        /// dependence whose other task can be found.
        /// </summary>
        public static readonly DependencyProperty IsShowDelayDependenceContextMenuProperty =
            DependencyProperty.Register("IsShowDelayDependenceContextMenu", typeof(bool), typeof(GanttChartView),
                new PropertyMetadata(false));

        public bool IsShowDelayDependenceContextMenu
        {
            get { return (bool)GetValue(IsShowDelayDependenceContextMenuProperty); }
            set { SetValue(IsShowDelayDependenceContextMenuProperty, value); }
        }

        /// <summary>
        /// Despite its name, holds DelayDependenceEntry objects rather than ids. The right-click
        /// handler rebuilds it for the single selected task.
        /// </summary>
        public static readonly DependencyProperty DelayDependenceSelectTaskIdsProperty =
           DependencyProperty.Register("DelayDependenceSelectTaskIds", typeof(ObservableCollection<DelayDependenceEntry>), typeof(GanttChartView),
               new PropertyMetadata(null));

        public ObservableCollection<DelayDependenceEntry> DelayDependenceSelectTaskIds
        {
            get { return (ObservableCollection<DelayDependenceEntry>)GetValue(DelayDependenceSelectTaskIdsProperty); }
            set { SetValue(DelayDependenceSelectTaskIdsProperty, value); }
        }

        /// <summary>
        /// One context-menu row: a dependence of the selected task, paired with the name of the
        /// task at its other end.
        /// </summary>
        public class DelayDependenceEntry
        {
            public Dependence Dependence { get; set; }
            public string TaskName { get; set; }
        }

        /// <summary>
        /// Content of the background canvas. BackgroundRedraw clears it and rebuilds it on every
        /// call.
        /// </summary>
        public static readonly DependencyProperty BackgroundItemsProperty =
            DependencyProperty.Register("BackgroundItems", typeof(ObservableCollection<IMcVirtualCanvasChild>), typeof(GanttChartView),
                new PropertyMetadata(null));

        public ObservableCollection<IMcVirtualCanvasChild> BackgroundItems
        {
            get { return (ObservableCollection<IMcVirtualCanvasChild>)GetValue(BackgroundItemsProperty); }
            set { SetValue(BackgroundItemsProperty, value); }
        }

        /// <summary>
        /// Width of the scrollable drawing area: the larger of the root grid's actual width and the
        /// full timeline width. It is also the bound given to the rubber-band arrow.
        /// </summary>
        public static readonly DependencyProperty AreaExtentWidthProperty =
            DependencyProperty.Register("AreaExtentWidth", typeof(double), typeof(GanttChartView),
                new PropertyMetadata(0.0));

        public double AreaExtentWidth
        {
            get { return (double)GetValue(AreaExtentWidthProperty); }
            set { SetValue(AreaExtentWidthProperty, value); }
        }

        /// <summary>
        /// Height of the drawing area: all rows plus two spare rows, but never less than the grid's
        /// actual height. For example, 10 items at 17 pixels give 204 pixels.
        /// </summary>
        public static readonly DependencyProperty AreaExtentHeightProperty =
            DependencyProperty.Register("AreaExtentHeight", typeof(double), typeof(GanttChartView),
                new PropertyMetadata(0.0));

        public double AreaExtentHeight
        {
            get { return (double)GetValue(AreaExtentHeightProperty); }
            set { SetValue(AreaExtentHeightProperty, value); }
        }

        /// <summary>
        /// True after a right click lands on an arrow; _dependenceTemp then holds that arrow's
        /// Dependence for the delay dialog.
        /// </summary>
        public static readonly DependencyProperty IsDependenceContextMenuProperty =
            DependencyProperty.Register("IsDependenceContextMenu", typeof(bool), typeof(GanttChartView), new PropertyMetadata(false));

        public bool IsDependenceContextMenu
        {
            get { return (bool)GetValue(IsDependenceContextMenuProperty); }
            set { SetValue(IsDependenceContextMenuProperty, value); }
        }

        #endregion DependencyProperty

        #region Event

        /// <summary>
        /// Raised once when a start, finish or whole-bar drag ends, carrying the task id and the
        /// date under the thumb. The Task itself is left unchanged here.
        /// </summary>
        public static readonly RoutedEvent TaskDateChangedEvent =
            EventManager.RegisterRoutedEvent("TaskDateChanged", RoutingStrategy.Bubble, typeof(GanttChartViewTaskDataChangedEventHandler), typeof(GanttChartView));

        public event GanttChartViewTaskDataChangedEventHandler TaskDateChanged
        {
            add { AddHandler(TaskDateChangedEvent, value); }
            remove { RemoveHandler(TaskDateChangedEvent, value); }
        }

        /// <summary>
        /// Raised when a bar's completion handle reports a new value; the dragged task is selected
        /// first.
        /// </summary>
        public static readonly RoutedEvent TaskCompletedChangedEvent =
           EventManager.RegisterRoutedEvent("TaskCompletedChanged", RoutingStrategy.Bubble, typeof(GanttChartViewTaskCompletedChangedEventHandler), typeof(GanttChartView));

        public event GanttChartViewTaskCompletedChangedEventHandler TaskCompletedChanged
        {
            add { AddHandler(TaskCompletedChangedEvent, value); }
            remove { RemoveHandler(TaskCompletedChangedEvent, value); }
        }

        /// <summary>
        /// Raised with the source id, target id and type when the user links two tasks. No arrow is
        /// drawn until the host adds a Dependence to the Dependencies collection.
        /// </summary>
        public static readonly RoutedEvent DependenceCreatedEvent =
          EventManager.RegisterRoutedEvent("DependenceCreated", RoutingStrategy.Bubble, typeof(GanttChartViewDependenceCreatedEventHandler), typeof(GanttChartView));

        public event GanttChartViewDependenceCreatedEventHandler DependenceCreated
        {
            add { AddHandler(DependenceCreatedEvent, value); }
            remove { RemoveHandler(DependenceCreatedEvent, value); }
        }

        /// <summary>
        /// Raised after the delay dialog has already stored the new duration and unit in the
        /// Dependence object.
        /// </summary>
        public static readonly RoutedEvent DependenceDelayChagedEvent =
          EventManager.RegisterRoutedEvent("DependenceDelayChaged", RoutingStrategy.Bubble, typeof(GanttChartViewDependenceDelayChangedEventHandler), typeof(GanttChartView));

        public event GanttChartViewDependenceDelayChangedEventHandler DependenceDelayChaged
        {
            add { AddHandler(DependenceDelayChagedEvent, value); }
            remove { RemoveHandler(DependenceDelayChagedEvent, value); }
        }

        /// <summary>
        /// Raised from user selection changes only while _isEnableSelectedTaskEvent is true. That
        /// flag starts false and is turned on by the first SetSelectedIds call.
        /// </summary>
        public static readonly RoutedEvent SelectedItemsIdsChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedItemsIdsChanged", RoutingStrategy.Bubble, typeof(GanttChartViewSelectedItemIdsChangedEventHandler), typeof(GanttChartView));

        public event GanttChartViewSelectedItemIdsChangedEventHandler SelectedItemsIdsChanged
        {
            add { AddHandler(SelectedItemsIdsChangedEvent, value); }
            remove { RemoveHandler(SelectedItemsIdsChangedEvent, value); }
        }

        /// <summary>
        /// Raised with the new top row index when the row scroll bar or the item list scrolls.
        /// SetScrollInfo changes the position without raising it.
        /// </summary>
        public static readonly RoutedEvent ItemScrollChangedEvent =
            EventManager.RegisterRoutedEvent("ItemScrollChanged", RoutingStrategy.Bubble, typeof(GanttHCartViewScrollChangedEventHandler), typeof(GanttChartView));

        public event GanttHCartViewScrollChangedEventHandler ItemScrollChanged
        {
            add { AddHandler(ItemScrollChangedEvent, value); }
            remove { RemoveHandler(ItemScrollChangedEvent, value); }
        }

        /// <summary>
        /// Carries no data; a receiver has to read the selection, for example through
        /// GetSelectedTaskIds.
        /// </summary>
        public static readonly RoutedEvent RemoveDependenciesSelectedTasksEvent =
            EventManager.RegisterRoutedEvent("RemoveDependenciesSelectedTasks", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GanttChartView));

        public event RoutedEventHandler RemoveDependenciesSelectedTasks
        {
            add { AddHandler(RemoveDependenciesSelectedTasksEvent, value); }
            remove { RemoveHandler(RemoveDependenciesSelectedTasksEvent, value); }
        }

        #endregion Event

        #region Property

        private Scale _scale;
        /// <summary>
        /// At most one Scale per ScaleType, created on first use and reused when the user switches
        /// back to that type.
        /// </summary>
        private readonly List<Scale> _scaleStorage;
        /// <summary>
        /// Time intervals of the current scale, or null while no scale is set.
        /// </summary>
        public ObservableCollection<Timeline> Timelines
        {
            get { if (Scale != null) { return Scale.Collection; } return null; }
        }

        private ScrollInfo _scrollInfo;
        /// <summary>
        /// Ids of the selected tasks, kept in step with the list selection. Drag and completion
        /// handlers also reset it directly when they select the task under the pointer.
        /// </summary>
        private readonly HashSet<uint> _selectedIds;

        /// <summary>
        /// Maps each drawn Dependence to its view model in VirtualDependencies, so drags and
        /// removals can find the arrow without scanning the layer. A dependence whose tasks are not
        /// in Items has no entry.
        /// </summary>
        private readonly IDictionary<Dependence, IMcVirtualCanvasChild> _dependenceCache;
        /// <summary>
        /// Cохраняет зависимости для перерисовки непосредственно при необходимости 
        /// </summary>
        private readonly IList<DependenceViewModel> _tempViewModelDependencies;

        private ObservableCollection<IMcVirtualCanvasChild> _virtualDependencies;
        /// <summary>
        /// Items of the dependency canvas: the rubber-band line followed by one DependenceViewModel
        /// per dependence that could be placed.
        /// </summary>
        public ObservableCollection<IMcVirtualCanvasChild> VirtualDependencies
        {
            get { return _virtualDependencies; }
            private set
            {
                _virtualDependencies = value;
                OnPropertyChanged("VirtualDependencies");
            }
        }

        private DateTime _startVariantDate;

        /// <summary>
        /// The setter also notifies Timelines, because Timelines is read from the scale.
        /// </summary>
        public Scale Scale
        {
            get { return _scale; }
            private set
            {
                if (!object.ReferenceEquals(_scale, value))
                {
                    _scale = value;
                    OnPropertyChanged("Scale");
                    OnPropertyChanged("Timelines");
                }
            }
        }

        /// <summary>
        /// Width of one timeline interval of the current scale; the Left and Right keys scroll by
        /// this amount.
        /// </summary>
        public double TimelineIntervalWidth
        {
            get { return Scale.WidthTimelineInterval; }
        }

        /// <summary>
        /// Horizontal position of StartVariantDate on the current scale, used for the start-date
        /// marker; it is 0 while no scale exists.
        /// </summary>
        public double StartLineOffset
        {
            get
            {
                if (Scale != null) { return Scale.DateTimeToDouble(StartVariantDate); }
                return 0;
            }
        }

        /// <summary>
        /// The setter notifies on every assignment but does not rebuild the timeline; SetStartDate
        /// does both.
        /// </summary>
        public DateTime StartVariantDate
        {
            get { return _startVariantDate; }
            private set
            {
                _startVariantDate = value;
                OnPropertyChanged("StartLineOffset");
                OnPropertyChanged("StartVariantDate");
            }
        }

        /// <summary>
        /// Id to task lookup used for every id-based access. Id 0 is never looked up, and a task
        /// missing here gets no arrows even if it is in Items.
        /// </summary>
        public IDictionary<uint, Task> TaskDictionary { get; set; }
        /// <summary>
        /// ScrollViewer found inside ItemsListView when the control loads; it is null before that,
        /// which is why callers check it.
        /// </summary>
        public ScrollViewer ItemsScrollViewer { get; private set; }

        /// <summary>
        /// First visible row. The list's scroll viewer is given this value as its vertical offset
        /// directly, while the dependency viewer gets it multiplied by RowHeight.
        /// </summary>
        private int _topItemIndex;
        /// <summary>
        /// Dependence thumb currently highlighted as the drop target while the user drags out a new
        /// link.
        /// </summary>
        private Thumb _lastThumbTaskView;
        /// <summary>
        /// Dependence type being assembled during a link drag: the first word comes from the source
        /// side, the second from the target side.
        /// </summary>
        private DependenceType _tempDependenceType;
        /// <summary>
        /// Target task id of the link drag; 0 means no target yet.
        /// </summary>
        private uint _tempToTaskId;

        /// <summary>
        /// Rubber-band arrow shown while a link is dragged. It is reset to two zero points when the
        /// drag ends.
        /// </summary>
        private readonly ArrowLineViewModel _arrowLine;

        private DispatcherTimer _mouseLeaveDispatcherTimer;
        /// <summary>
        /// True from the start of a link drag until it completes; the auto-scroll timer stops
        /// itself on its first tick after this turns false.
        /// </summary>
        private bool _isCreateDependenceState;
        private McCalendarDictionary _calendarDictionary;
        private NonWorkDateTimePeriodCollection _nonWorkPeriods;
        /// <summary>
        /// Setting the calendar builds the non-work period collection used by BackgroundRedraw;
        /// null turns the background layer off. The setter does not redraw anything by itself.
        /// </summary>
        public McCalendarDictionary CalendarDictionary
        {
            get { return _calendarDictionary; }
            set
            {
                _calendarDictionary = value;
                if (_calendarDictionary != null)
                {
                    _nonWorkPeriods = new NonWorkDateTimePeriodCollection(_calendarDictionary);
                }
                else
                {
                    _nonWorkPeriods = null;
                }
            }
        }
        /// <summary>
        /// Dependence chosen for the delay dialog. It is set by a right click on an arrow, or from
        /// the command parameter when nothing is pending.
        /// </summary>
        private Dependence _dependenceTemp;

        public CommandItem CreateTaskDependenceCommandItem { get; set; }

        public CommandItem RemovetaskDependenciesCommandItem { get; set; }

        public CommandItem CreateDelayDependenceCommandItem { get; set; }

        /// <summary>
        /// Window handle passed to the delay dialog as its owner and used to centre it.
        /// </summary>
        public IntPtr ParentWindowHandel { get; set; }
        /// <summary>
        /// When true, the list and the arrows follow the row scroll bar while its thumb moves; when
        /// false, they catch up only on mouse-up.
        /// </summary>
        public bool VisibleRowScroll { get; set; }
        #endregion Property

        /// <summary>
        /// The fields are created before SetScale because SetScale ends in a full LayoutRedraw that
        /// walks VirtualDependencies, updates _arrowLine and sizes the area. StartVariantDate must
        /// also be set first because the timeline range is built around it. The arrow line starts
        /// with zero bounds because the extent properties still hold their defaults.
        /// </summary>
        public GanttChartView()
        {
            InitializeComponent();

            _dependenceCache = new Dictionary<Dependence, IMcVirtualCanvasChild>();

            _tempViewModelDependencies = new List<DependenceViewModel>();

            VirtualDependencies = new ObservableCollection<IMcVirtualCanvasChild>();
            BackgroundItems = new ObservableCollection<IMcVirtualCanvasChild>();

            _scaleStorage = new List<Scale>();
            _selectedIds = new HashSet<uint>();
            _arrowLine = new ArrowLineViewModel(AreaExtentWidth, AreaExtentHeight);

            DelayDependenceSelectTaskIds = new ObservableCollection<DelayDependenceEntry>();
            StartVariantDate = DateTime.Today;

            SetScale(ScaleType.WeeksDays);

            _scrollInfo = null;
            ItemsScrollViewer = null;
            VisibleRowScroll = false;

            Loaded += OnLoaded;
            CreateTaskDependenceCommandItem = new CommandItem("Create dependence.") { ExecuteEvent = CreateTaskDependence };
            RemovetaskDependenciesCommandItem = new CommandItem("Remove dependence.") { ExecuteEvent = RemoveTaskDependence };
            CreateDelayDependenceCommandItem = new CommandItem("Create delay dependence dia;og") { ExecuteEvent = CreateDelayDependenceDialog };
            // Right-button preview lets the handler set the context-menu flags before the menu
            // opens.
            ItemsListView.PreviewMouseRightButtonDown += ItemsListViewOnPreviewMouseRightButtonDown;
        }

        /// <summary>
        /// Does nothing if the requested type is already active. Otherwise it takes the cached
        /// scale or builds one with the width property for that type; an unlisted type would be
        /// built with width 0. Setting the start date again rebuilds that scale's timeline range
        /// and redraws everything. Finally the timeline scroll steps are set: one interval for a
        /// small step, and 7, 4, 3 or 4 intervals for a large step. With the WeeksDays default of
        /// 24 that gives 24 and 168.
        /// </summary>
        public void SetScale(ScaleType newScaleType)
        {
            if (Scale != null && Scale.ScaleType == newScaleType) { return; }

            var scale = _scaleStorage.Find(item => item.ScaleType == newScaleType);
            if (scale == null)
            {
                var width = 0.0;
                switch (newScaleType)
                {
                    case ScaleType.WeeksDays:

                        width = WeeksDaysWidth;
                        break;

                    case ScaleType.MonthsWeeks:
                        width = MonthsWeeksWidth;
                        break;

                    case ScaleType.QuartersMonths:
                        width = QuartersMonthsWidth;
                        break;

                    case ScaleType.YearsQuarters:
                        width = YearsQuartersWidth;
                        break;
                }

                scale = Scale.GetScaleCollection(newScaleType, width);
                _scaleStorage.Add(scale);
            }

            // Scale must be assigned before SetStartDate, because UpdateScaleTimeline reads it.
            Scale = scale;

            SetStartDate(StartVariantDate);

            switch (newScaleType)
            {
                case ScaleType.WeeksDays:

                    TimelineScrollBar.SmallChange = Scale.WidthTimelineInterval;
                    TimelineScrollBar.LargeChange = Scale.WidthTimelineInterval * 7;
                    break;

                case ScaleType.MonthsWeeks:
                    TimelineScrollBar.SmallChange = Scale.WidthTimelineInterval;
                    TimelineScrollBar.LargeChange = Scale.WidthTimelineInterval * 4;
                    break;

                case ScaleType.QuartersMonths:
                    TimelineScrollBar.SmallChange = Scale.WidthTimelineInterval;
                    TimelineScrollBar.LargeChange = Scale.WidthTimelineInterval * 3;
                    break;

                case ScaleType.YearsQuarters:
                    TimelineScrollBar.SmallChange = Scale.WidthTimelineInterval;
                    TimelineScrollBar.LargeChange = Scale.WidthTimelineInterval * 4;
                    break;
            }
        }

        public void SetStartDate(DateTime newStartDate)
        {
            StartVariantDate = newStartDate;
            UpdateScaleTimeline();
        }

        /// <summary>
        /// The range starts as a default window opening a prefix before the start date, then only
        /// ever widens to cover all tasks padded on both sides. For example, if the prefix were 7
        /// days and the default duration 60, a start date D gives D-7 to D+53; a task finishing at
        /// D+80 with a 7-day finish padding moves the end to D+87. A full redraw follows.
        /// </summary>
        public void UpdateScaleTimeline()
        {
            // нужно задать таймлайн исходя из. минимальной и максмиальной. даты. в таск+убывающей и неубывающей последовательности

            DateTime start = StartVariantDate.Date - Scale.PrefixStartTimeline(Scale.ScaleType);
            DateTime finish = start + Scale.DefaultDuration;

            DateTime minDateTime;
            DateTime maxDateTime;

            if (GetTasksDateRange(out minDateTime, out maxDateTime))
            {
                minDateTime -= Scale.PrefixStartTimeline(Scale.ScaleType);
                maxDateTime += Scale.PrefixFinishTimeline(Scale.ScaleType);

                // Only whole dates are compared, so a range boundary always falls at midnight.
                if (minDateTime.Date < start) { start = minDateTime.Date; }
                if (maxDateTime.Date > finish) { finish = maxDateTime.Date; }
            }

            SetTimeline(start, finish);
            OnPropertyChanged("Timeline");
            OnPropertyChanged("StartLineOffset");

            LayoutRedraw(true, true, true);
        }

        /// <summary>
        /// A null argument is ignored. The scroll bar maximum is nMax - nPage + 1, so its value
        /// covers only top rows that still leave a full page; with nMax 99 and nPage 20 the top row
        /// can go from 0 to 80. The list and arrows are moved at once, and ItemScrollChanged is not
        /// raised.
        /// </summary>
        public void SetScrollInfo(ScrollInfo scrollInfo)
        {
            if (scrollInfo == null) { return; }
            _scrollInfo = scrollInfo;

            _topItemIndex = _scrollInfo.nPos;

            if (RowScrollBar != null)
            {
                RowScrollBar.Minimum = 0;
                RowScrollBar.Maximum = _scrollInfo.nMax - _scrollInfo.nPage + 1;
                RowScrollBar.ViewportSize = _scrollInfo.nPage;
                RowScrollBar.Value = _topItemIndex;
                RowScrollBar.SmallChange = 1.0;
                RowScrollBar.LargeChange = 3.0;
            }

            ScrollVerticalDependencies(_topItemIndex);
            ScrollVerticalListView(_topItemIndex);
        }

        /// <summary>
        /// Returns false only for null. Ids without a task are skipped, and true is returned even
        /// if nothing matched. Selection events are suppressed while the list is rewritten. The
        /// single-selection check reads _selectedIds, which this method does not update itself.
        /// </summary>
        public bool SetSelectedIds(IList<uint> newSelectItemIds)
        {
            if (newSelectItemIds == null) { return false; }

            DisableSelectedTaskEvent();

            ItemsListView.SelectedItems.Clear();
            foreach (var id in newSelectItemIds)
            {
                Task task = GetTask(id);
                if (task != null)
                {
                    ItemsListView.SelectedItems.Add(task);
                }
            }

            if (_selectedIds.Count == 1 && ItemsScrollViewer != null)
            {
                SetHorizontalScrollToTask(_selectedIds.FirstOrDefault(), false);
            }

            EnableSelectedTaskEvent();

            IsShowCreateDependenceContextMenu = ItemsListView.SelectedItems.Count == 2;
            return true;
        }

        /// <summary>
        /// Returns a copy, so the caller may change it freely. The order is whatever the HashSet
        /// yields.
        /// </summary>
        public IList<uint> GetSelectedTaskIds()
        {
            return new List<uint>(_selectedIds);
        }

        /// <summary>
        /// The area extent is recalculated first because the background uses the viewer height and
        /// the arrow line's bounds come from the extents. The background is skipped while no
        /// calendar is set.
        /// </summary>
        public void LayoutRedraw(bool backgroundLayout, bool itemsLayout, bool dependenciesLayout)
        {
            RecalcAreaExtent();

            if (backgroundLayout && _nonWorkPeriods != null) { BackgroundRedraw(); }
            if (itemsLayout) { ItemsRedraw(); }
            if (dependenciesLayout) { DependenceRedraw(); }
        }

        #region Private

        /// <summary>
        /// Id 0 stands for no task and always gives null.
        /// </summary>
        private Task GetTask(uint id)
        {
            if (id == 0 || TaskDictionary == null) { return null; }

            Task task;
            if (TaskDictionary.TryGetValue(id, out task))
            {
                return task;
            }

            return null;
        }

        private DependenceViewModel GetVirtualDependence(Dependence dependence)
        {
            if (dependence == null || _dependenceCache == null) { return null; }

            IMcVirtualCanvasChild virtualCanvasChild;

            if (_dependenceCache.TryGetValue(dependence, out virtualCanvasChild))
            {
                return virtualCanvasChild as DependenceViewModel;
            }

            return null;
        }

        private void SetTimeline(DateTime start, DateTime finish)
        {
            Scale.SetTimelineRange(start, finish);
        }

        /// <summary>
        /// Rebuilds the dependency layer from scratch with the arrow line first. Dependences whose
        /// tasks cannot be placed get no view model, so later redraws and drags ignore them. A
        /// Dependence listed twice gets two view models, and the cache keeps the second.
        /// </summary>
        private void InitVirtualDependencies()
        {
            if (VirtualDependencies == null || Dependencies == null) { return; }
            _dependenceCache.Clear();
            VirtualDependencies.Clear();

            if (_arrowLine != null)
            {
                _arrowLine.SetNewBound(AreaExtentWidth, AreaExtentHeight);
                VirtualDependencies.Add(_arrowLine);
            }

            Point startPoint;
            Point endPoint;
            foreach (var dependence in Dependencies)
            {
                if (GetPoints(dependence, out startPoint, out endPoint))
                {
                    var virtualDependence = new DependenceViewModel(dependence, startPoint, endPoint) { OnlyRedraw = false };
                    VirtualDependencies.Add(virtualDependence);
                    _dependenceCache[dependence] = virtualDependence;
                }
            }
        }

        /// <summary>
        /// Fails when either id is unknown or its task is not in Items; IndexOf is a linear search
        /// per call. X comes from the start or finish edge named by the type. The start point sits
        /// at mid-row of the source. The end point sits at the target bar's top edge when the
        /// target is below, or its bottom edge when above. With RowHeight 17 and TaskHeight 11:
        /// source row 2 gives y 42.5, a target in row 5 gives 88, and a target in row 0 gives 14.
        /// </summary>
        private bool GetPoints(Dependence dependence, out Point startPoint, out Point endPoint)
        {
            startPoint = new Point();
            endPoint = new Point();

            if (dependence == null) { return false; }

            var fromTask = GetTask(dependence.From);
            var toTask = GetTask(dependence.To);

            if (fromTask == null || toTask == null) { return false; }

            int fromIndex = Items.IndexOf(fromTask);
            int toIndex = Items.IndexOf(toTask);
            if (fromIndex == -1 || toIndex == -1) { return false; }

            double fromXPoint = 0;
            double toXPoint = 0;
            switch (dependence.DependenceType)
            {
                case DependenceType.StartStart:
                    fromXPoint = Scale.GetLeftTask(fromTask);
                    toXPoint = Scale.GetLeftTask(toTask);

                    break;

                case DependenceType.StartFinish:
                    fromXPoint = Scale.GetLeftTask(fromTask);
                    toXPoint = Scale.GetLeftTask(toTask) + Scale.GetWidthTask(toTask);
                    break;

                case DependenceType.FinishStart:
                    fromXPoint = Scale.GetLeftTask(fromTask) + Scale.GetWidthTask(fromTask);
                    toXPoint = Scale.GetLeftTask(toTask);

                    break;

                case DependenceType.FinishFinish:
                    fromXPoint = Scale.GetLeftTask(fromTask) + Scale.GetWidthTask(fromTask);
                    toXPoint = Scale.GetLeftTask(toTask) + Scale.GetWidthTask(toTask);

                    break;
            }

            startPoint = new Point(fromXPoint, fromIndex * RowHeight + RowHeight / 2);

            if (fromIndex > toIndex)
            {
                // Incrementing changes only the local index, moving the end to the lower edge of
                // the target row before the inset is subtracted.
                endPoint = new Point(toXPoint, ++toIndex * RowHeight - (RowHeight - TaskHeight) / 2);
            }
            else
            {
                endPoint = new Point(toXPoint, toIndex * RowHeight + (RowHeight - TaskHeight) / 2);
            }


            return true;
        }

        /// <summary>
        /// Converts a row index to the dependency viewer's pixel offset.
        /// </summary>
        private void ScrollVerticalDependencies(int newTopItemIndex)
        {
            if (DependenciesScrollViewer != null)
            {
                DependenciesScrollViewer.ScrollToVerticalOffset(newTopItemIndex * RowHeight);
            }
        }

        private void ScrollRowScrollBar(int newTopItemIndex)
        {
            if (RowScrollBar != null)
            {
                RowScrollBar.Value = newTopItemIndex;
            }
        }
        /// <summary>
        /// The list's scroll viewer is given the row index unchanged.
        /// </summary>
        private void ScrollVerticalListView(int newTopItemIndex)
        {
            if (ItemsScrollViewer != null)
            {
                ItemsScrollViewer.ScrollToVerticalOffset(newTopItemIndex);
            }
        }

        /// <summary>
        /// Returns false for a null or empty list, with both outputs left at DateTime.MinValue. The
        /// earliest start and the latest finish may come from different tasks.
        /// </summary>
        private bool GetTasksDateRange(out DateTime minDateTime, out DateTime maxDateTime)
        {
            minDateTime = DateTime.MinValue;
            maxDateTime = DateTime.MinValue;
            if (Items == null || Items.Count == 0) { return false; }

            var firstTask = Items.FirstOrDefault();
            minDateTime = firstTask.Start;
            maxDateTime = firstTask.Finish;
            foreach (var item in Items)
            {
                if (item.Start < minDateTime) { minDateTime = item.Start; }
                if (item.Finish > maxDateTime) { maxDateTime = item.Finish; }
            }

            return true;
        }

        /// <summary>
        /// With scrollIfTaskVisible false, nothing happens if any part of the bar overlaps the
        /// viewport. Otherwise the bar's left edge is centred, clamped at 0: a left edge of 1000 in
        /// a 600-wide view scrolls to 700. The scroll is sent as a Scroll event on
        /// TimelineScrollBar, so the handlers of that event move all viewers. ItemsScrollViewer
        /// must not be null here.
        /// </summary>
        private void SetHorizontalScrollToTask(uint taskId, bool scrollIfTaskVisible)
        {
            Task task = GetTask(taskId);
            if (task != null && Scale != null)
            {
                if (!scrollIfTaskVisible)
                {
                    double leftPoint = Scale.GetLeftTask(task);
                    double rightPoint = leftPoint + Scale.GetWidthTask(task);
                    double leftView = ItemsScrollViewer.HorizontalOffset;
                    double rightView = leftView + ItemsScrollViewer.ViewportWidth;

                    if (leftPoint <= rightView && rightPoint >= leftView)
                    {
                        return;
                    }
                }

                double x = Scale.GetLeftTask(task) - ItemsScrollViewer.ViewportWidth / 2;
                if (x > 0)
                {
                    TimelineScrollBar.RaiseEvent(new ScrollEventArgs(ScrollEventType.ThumbTrack, x));
                }
                else
                {
                    TimelineScrollBar.RaiseEvent(new ScrollEventArgs(ScrollEventType.ThumbTrack, 0));
                }
            }
        }

        /// <summary>
        /// Works only when the row has a generated container. A row that has none returns false,
        /// and callers then leave _selectedIds empty.
        /// </summary>
        private bool SelectTask(Task task)
        {
            var item = ItemsListView.ItemContainerGenerator.ContainerFromItem(task) as ListViewItem;
            if (item != null)
            {
                item.IsSelected = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Canvas updates are batched, and the caller's DelayUpdate value is restored afterwards so
        /// nested calls keep their own setting. An arrow whose tasks can no longer be placed is
        /// collapsed to two zero points rather than removed from the layer.
        /// </summary>
        private void DependenceRedraw()
        {
            bool updateTemp = DependenciesVirtualCanvas.DelayUpdate;

            DependenciesVirtualCanvas.DelayUpdate = true;

            foreach (var virtualCanvasChild in VirtualDependencies)
            {
                var viewModel = virtualCanvasChild as DependenceViewModel;
                if (viewModel != null)
                {
                    Point startPoint;
                    Point endPoint;
                    if (GetPoints(viewModel.Dependence, out startPoint, out endPoint))
                    {
                        viewModel.SetNewGlobalPoints(startPoint, endPoint);
                    }
                    else
                    {
                        viewModel.SetNewGlobalPoints(new Point(), new Point());
                    }

                    viewModel.Redraw();
                }
            }

            _arrowLine.SetNewBound(AreaExtentWidth, AreaExtentHeight);

            DependenciesVirtualCanvas.DelayUpdate = updateTemp;
        }

        /// <summary>
        /// Refreshing the default view lays the bars out again against the current scale.
        /// </summary>
        private void ItemsRedraw()
        {
            var collectionView = CollectionViewSource.GetDefaultView(Items);
            if (collectionView != null) { collectionView.Refresh(); }
        }

        /// <summary>
        /// Periods that map to less than 4 pixels are skipped, so a period 3.5 pixels wide at a
        /// coarse scale is not drawn. Rectangles take the background viewer's current height, which
        /// is why a height change triggers this redraw. The start-date marker is added after the
        /// periods.
        /// </summary>
        private void BackgroundRedraw()
        {
            bool delayLineRedraw = BackgroundVirtualCanvas.DelayUpdate;
            BackgroundVirtualCanvas.DelayUpdate = true;

            BackgroundItems.Clear();

            foreach (var item in _nonWorkPeriods.GetRange(Scale.StartTimeline, Scale.FinishTimeline))
            {
                double left = Scale.DateTimeToDouble(item.From);
                double right = Scale.DateTimeToDouble(item.To);

                if (right - left < 4) { continue; }
                BackgroundItems.Add(new TimeIntervalViewModel(left, right - left, BackgroundScrollViewer.ActualHeight, item));
            }

            BackgroundItems.Add(new StartDateViewModel(StartLineOffset, BackgroundScrollViewer.ActualHeight));

            BackgroundVirtualCanvas.DelayUpdate = delayLineRedraw;
        }

        private void RecalcAreaExtent()
        {
            if (AreaRootGrid != null)
            {
                // The area is never narrower than the visible grid, even when the timeline is
                // shorter.
                if (AreaRootGrid.ActualWidth > Scale.FullTimelineWidth)
                { AreaExtentWidth = AreaRootGrid.ActualWidth; }
                else
                { AreaExtentWidth = Scale.FullTimelineWidth; }

                // Two spare rows below the last task leave room below the final bars.
                double maxHeight = Items.Count * RowHeight + RowHeight * 2;
                if (maxHeight < AreaRootGrid.ActualHeight)
                {
                    AreaExtentHeight = AreaRootGrid.ActualHeight;
                }
                else
                {
                    AreaExtentHeight = maxHeight;
                }
            }
        }


        #endregion Private

        #region Event
        /// <summary>
        /// Gate for SelectedItemsIdsChanged. It starts false, so no selection event is raised until
        /// SetSelectedIds has run once.
        /// </summary>
        private bool _isEnableSelectedTaskEvent;

        private void DisableSelectedTaskEvent()
        {
            _isEnableSelectedTaskEvent = false;
        }

        private void EnableSelectedTaskEvent()
        {
            _isEnableSelectedTaskEvent = true;
        }
        private void OnRaiseTaskDateChanged(GanttChartViewTaskDateChangedType type, uint id, DateTime newDate)
        {
            var taskViewChangedArgs = new GanttChartViewTaskDateChangedArgs(TaskDateChangedEvent)
            {
                Type = type,
                TaskId = id,
                NewDate = newDate
            };

            RaiseEvent(taskViewChangedArgs);
        }

        private void OnRaiseTaskCompletedChanged(uint id, double newCompleted)
        {
            var args = new GanttChartViewTaskCompletedChangedArgs(TaskCompletedChangedEvent)
            {
                TaskId = id,
                NewCompleted = newCompleted
            };

            RaiseEvent(args);
        }

        private void OnRaiseDependenceCreated(uint fromId, uint toId, DependenceType dependenceType)
        {
            var args = new GanttCahrtViewDependenceCreatedArgs(DependenceCreatedEvent)
            {
                FromId = fromId,
                ToId = toId,
                DependenceType = dependenceType
            };

            RaiseEvent(args);
        }

        private void OnRaiseDependenceDelayChanged(Dependence dependence)
        {
            var args = new GanttChartViewDependenceDelayChangedEventArgs(DependenceDelayChagedEvent)
            {
                Dependence = dependence
            };

            RaiseEvent(args);
        }

        private void OnRaiseSelectedItemIdsChanged(IList<uint> selectedItemIds)
        {
            if (_isEnableSelectedTaskEvent)
            {
                var args = new GanttChartViewSelectedItemIdsChangedEventArgs(SelectedItemsIdsChangedEvent)
                {
                    SelectedItemIds = selectedItemIds
                };

                RaiseEvent(args);
            }
        }

        private void OnRaiseItemScrollChanged(int topItemIndex)
        {
            var args = new GanttChartViewItemScrollChangedEventArgs(ItemScrollChangedEvent)
            {
                TopItemIndex = topItemIndex
            };

            RaiseEvent(args);
        }

        private void OnRaiseRemoveDependenciesSelectedTasks()
        {
            RaiseEvent(new RoutedEventArgs(RemoveDependenciesSelectedTasksEvent));
        }

        #endregion Event

        #region UI event handler
        /// <summary>
        /// When the event was raised in code, the bar's Value has not moved yet, so it is set here;
        /// the 0.0001 tolerance avoids setting an equal value again. Then all four viewers get the
        /// same horizontal offset.
        /// </summary>
        private void TimelineScrollBarOnScroll(object sender, ScrollEventArgs e)
        {
            if (Math.Abs(TimelineScrollBar.Value - e.NewValue) > 0.0001)
            {
                TimelineScrollBar.Value = e.NewValue;
            }

            HeaderScrollViewer.ScrollToHorizontalOffset(e.NewValue);
            BackgroundScrollViewer.ScrollToHorizontalOffset(e.NewValue);
            DependenciesScrollViewer.ScrollToHorizontalOffset(e.NewValue);

            if (ItemsScrollViewer != null)
            {
                ItemsScrollViewer.ScrollToHorizontalOffset(e.NewValue);
            }
        }

        /// <summary>
        /// Rounds to a whole row, so 4.6 becomes 5; Math.Round rounds halves to even, so 4.5
        /// becomes 4. Nothing happens unless the row index changes. When VisibleRowScroll is true,
        /// the viewers are moved at Background priority; otherwise the mouse-up handler moves them.
        /// The event is raised at once in both cases.
        /// </summary>
        private void RowScrollBarOnScroll(object sender, ScrollEventArgs e)
        {
            var newValue = Math.Round(e.NewValue);

            if (_topItemIndex != Convert.ToInt32(newValue))
            {
                _topItemIndex = Convert.ToInt32(newValue);
                if (VisibleRowScroll)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        ItemsScrollViewer.ScrollToVerticalOffset(_topItemIndex);
                        ScrollVerticalDependencies(_topItemIndex);
                    }));
                }
                
                OnRaiseItemScrollChanged(_topItemIndex);
            }
        }

        /// <summary>
        /// Extent changes resize the drawing area. A vertical change of at least 1 is read as a new
        /// top row, truncated to an integer, and mirrored to the arrows and the row scroll bar.
        /// Setting the bar's Value in code does not raise its Scroll event, so this does not loop
        /// back.
        /// </summary>
        private void ItemsListViewOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (Math.Abs(e.ExtentHeightChange) > 0 || Math.Abs(e.ExtentWidthChange) > 0)
            {
                RecalcAreaExtent();
            }

            if (Math.Abs(e.VerticalChange) >= 1)
            {
                var newTopIndex = e.VerticalOffset;
                if (_topItemIndex != (int)newTopIndex)
                {
                    _topItemIndex = (int)newTopIndex;

                    ScrollVerticalDependencies(_topItemIndex);
                    ScrollRowScrollBar(_topItemIndex);

                    OnRaiseItemScrollChanged(_topItemIndex);
                }
            }
        }

        /// <summary>
        /// With live row scrolling off, this applies the final top row once the thumb is released.
        /// </summary>
        private void RowScrollBar_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!VisibleRowScroll)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    ItemsScrollViewer.ScrollToVerticalOffset(_topItemIndex);
                    ScrollVerticalDependencies(_topItemIndex);
                }));
            }
        }

        /// <summary>
        /// Collects only the arrows whose end sits on the edge being dragged. A Start thumb keeps
        /// outgoing StartStart and StartFinish arrows and incoming StartStart and FinishStart
        /// arrows; a Finish thumb keeps the rest. A Position thumb keeps every arrow. These arrows
        /// are marked OnlyRedraw for the drag, and the dragged task becomes the only selection if
        /// it was not already selected.
        /// </summary>
        private void TaskViewOnLocationThumbDragStarted(object sender, TaskViewLocationThumbDragChangedArgs e)
        {
            var taskView = sender as McTaskView;
            if (taskView != null && taskView.Task != null)
            {
                foreach (var dependence in taskView.Task.FromDependencies)
                {
                    switch (e.ThumbType)
                    {
                        case TaskViewLocationThumbType.Start:
                            if (dependence.DependenceType == DependenceType.FinishFinish) { continue; }
                            if (dependence.DependenceType == DependenceType.FinishStart) { continue; }

                            break;

                        case TaskViewLocationThumbType.Finish:
                            if (dependence.DependenceType == DependenceType.StartFinish) { continue; }
                            if (dependence.DependenceType == DependenceType.StartStart) { continue; }

                            break;
                    }

                    var virtualDependence = GetVirtualDependence(dependence);
                    if (virtualDependence != null)
                    {
                        _tempViewModelDependencies.Add(virtualDependence);
                        virtualDependence.OnlyRedraw = true;
                    }
                }

                foreach (var dependence in taskView.Task.ToDependencies)
                {
                    switch (e.ThumbType)
                    {
                        case TaskViewLocationThumbType.Start:
                            if (dependence.DependenceType == DependenceType.StartFinish) { continue; }
                            if (dependence.DependenceType == DependenceType.FinishFinish) { continue; }

                            break;

                        case TaskViewLocationThumbType.Finish:
                            if (dependence.DependenceType == DependenceType.FinishStart) { continue; }
                            if (dependence.DependenceType == DependenceType.StartStart) { continue; }

                            break;
                    }

                    var virtualDependence = GetVirtualDependence(dependence);
                    if (virtualDependence != null)
                    {
                        _tempViewModelDependencies.Add(virtualDependence);
                        virtualDependence.OnlyRedraw = true;
                    }
                }

                if (!_selectedIds.Contains(taskView.Task.Id))
                {
                    ItemsListView.SelectedItem = null;
                    _selectedIds.Clear();
                    if (SelectTask(taskView.Task))
                    {
                        _selectedIds.Add(taskView.Task.Id);
                    }
                }
            }
        }

        /// <summary>
        /// The Task still holds its old dates during the drag, so GetPoints returns old positions.
        /// deltaX is the old edge position minus the thumb value and is subtracted from the ends
        /// attached to this task. An edge at 240 dragged to 264 gives deltaX -24, moving the end to
        /// 264. For a Position drag the delta is taken from the start edge and applied to both
        /// edges.
        /// </summary>
        private void TaskViewOnLocationThumbDragDelta(object sender, TaskViewLocationThumbDragChangedArgs e)
        {
            var taskView = sender as McTaskView;
            if (taskView != null && taskView.Task != null)
            {
                double deltaX = 0;
                switch (e.ThumbType)
                {
                    case TaskViewLocationThumbType.Start:
                        deltaX = Scale.DateTimeToDouble(taskView.Task.Start) - e.NewValue;
                        break;

                    case TaskViewLocationThumbType.Finish:
                        deltaX = Scale.DateTimeToDouble(taskView.Task.Finish) - e.NewValue;
                        break;

                    case TaskViewLocationThumbType.Position:
                        deltaX = Scale.DateTimeToDouble(taskView.Task.Start) - e.NewValue;
                        break;
                }

                foreach (var virtualDependence in _tempViewModelDependencies)
                {
                    Point startPoint;
                    Point endPoint;
                    if (GetPoints(virtualDependence.Dependence, out startPoint, out endPoint))
                    {
                        if (virtualDependence.Dependence.From == taskView.Task.Id) { startPoint.X -= deltaX; }
                        if (virtualDependence.Dependence.To == taskView.Task.Id) { endPoint.X -= deltaX; }

                        virtualDependence.SetNewGlobalPoints(startPoint, endPoint);
                        virtualDependence.Redraw();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the temporary arrow list before raising the event. The arrows are then redrawn
        /// from the task dates, so a host that updates the Task inside its handler sees the arrows
        /// match the new dates right away. DelayUpdate is set back to false, not to its earlier
        /// value.
        /// </summary>
        private void TaskViewOnLocationThumbDragCompleted(object sender, TaskViewLocationThumbDragChangedArgs e)
        {
            foreach (var virtualDependence in _tempViewModelDependencies)
            {
                virtualDependence.OnlyRedraw = false;
            }
            _tempViewModelDependencies.Clear();

            var taskView = sender as McTaskView;
            if (taskView != null && taskView.Task != null)
            {
                DependenciesVirtualCanvas.DelayUpdate = true;
                var dateTime = Scale.DoubleToDateTime(e.NewValue);
                switch (e.ThumbType)
                {
                    case TaskViewLocationThumbType.Start:
                        OnRaiseTaskDateChanged(GanttChartViewTaskDateChangedType.Start, taskView.Task.Id, dateTime);
                        break;

                    case TaskViewLocationThumbType.Finish:
                        OnRaiseTaskDateChanged(GanttChartViewTaskDateChangedType.Finish, taskView.Task.Id, dateTime);
                        break;

                    case TaskViewLocationThumbType.Position:
                        OnRaiseTaskDateChanged(GanttChartViewTaskDateChangedType.Position, taskView.Task.Id, dateTime);
                        break;
                }

                LayoutRedraw(false, false, true);

                DependenciesVirtualCanvas.DelayUpdate = false;
            }
        }

        /// <summary>
        /// Makes the task the sole selection if it was not selected, then reports the new
        /// completion value.
        /// </summary>
        private void TaskViewOnCompletedChanged(object sender, TaskViewCompletedChangedArgs e)
        {
            var taskView = sender as McTaskView;
            if (taskView != null && taskView.Task != null)
            {
                if (!_selectedIds.Contains(taskView.Task.Id))
                {
                    ItemsListView.SelectedItem = null;
                    _selectedIds.Clear();
                    if (SelectTask(taskView.Task))
                    {
                        _selectedIds.Add(taskView.Task.Id);
                    }
                }

                OnRaiseTaskCompletedChanged(taskView.Task.Id, e.NewValue);
            }
        }

        /// <summary>
        /// The source side is a first guess: a press beyond the bar's end counts as the finish side
        /// (FinishFinish), otherwise the start side (StartStart). The arrow starts at the press
        /// point converted to content coordinates by adding the horizontal offset and the top row's
        /// pixel offset. The auto-scroll timer starts here.
        /// </summary>
        private void TaskViewOnDependenceThumbDragStarted(object sender, RoutedEventArgs e)
        {
            var taskView = sender as McTaskView;
            if (taskView != null && taskView.Task != null)
            {
                var x = Mouse.GetPosition(taskView).X;
                if (x > taskView.Start + taskView.DurationWidth)
                { _tempDependenceType = DependenceType.FinishFinish; }
                else
                { _tempDependenceType = DependenceType.StartStart; }

                if (_arrowLine != null)
                {
                    var clickPoint = Mouse.GetPosition(DependenciesVirtualCanvas);
                    var offPoint = new Point(DependenciesScrollViewer.HorizontalOffset + clickPoint.X, _topItemIndex * RowHeight + clickPoint.Y);
                    _arrowLine.SetNewPoints(offPoint, offPoint);
                }

                _isCreateDependenceState = true;
                StartScrollItemsListViewTimer();
            }
        }

        /// <summary>
        /// Each move extends the rubber band, then hit-tests the task under the pointer. Over the
        /// source task it returns with the highlight unchanged. Over another task, the left half of
        /// the bar means its start and the right half its finish. That side is combined with the
        /// source side: start with start gives StartStart, start with finish gives StartFinish,
        /// finish with start gives FinishStart, and finish with finish gives FinishFinish. The type
        /// changes only when the highlighted thumb changes.
        /// </summary>
        private void TaskViewOnDependenceThumbDragDelta(object sender, RoutedEventArgs e)
        {
            var taskView = sender as McTaskView;
            if (taskView != null && taskView.Task != null)
            {
                if (_arrowLine != null)
                {
                    var pointTemp = Mouse.GetPosition(DependenciesVirtualCanvas);
                    var newEnd = new Point(DependenciesScrollViewer.HorizontalOffset + pointTemp.X, _topItemIndex * RowHeight + pointTemp.Y);
                    _arrowLine.SetNewPoints(_arrowLine.StartPoint, newEnd);
                    _arrowLine.Redraw();
                }

                var mousePosition = Mouse.GetPosition(ItemsListView);

                var mouseTest = VisualTreeHelper.HitTest(ItemsListView, mousePosition);
                if (mouseTest != null)
                {
                    var mouseOverTask = mouseTest.VisualHit.FindVisualParent<McTaskView>();
                    if (mouseOverTask != null && mouseOverTask.Task != null)
                    {
                        if (mouseOverTask.Task.Id == taskView.Task.Id) { return; }

                        var p = Mouse.GetPosition(mouseOverTask).X;
                        var middle = mouseOverTask.Start + mouseOverTask.DurationWidth / 2;
                        bool isStart = middle > p;

                        Thumb thumbTemp = isStart ? mouseOverTask.StartDependenceThumb : mouseOverTask.EndDependenceThumb;
                        if (!object.ReferenceEquals(_lastThumbTaskView, thumbTemp))
                        {
                            if (_lastThumbTaskView != null) { _lastThumbTaskView.Opacity = 0; }

                            _tempToTaskId = mouseOverTask.Task.Id;
                            _lastThumbTaskView = thumbTemp;
                            _lastThumbTaskView.Opacity = 1;

                            if (isStart)
                            {
                                if (_tempDependenceType == DependenceType.StartFinish || _tempDependenceType == DependenceType.StartStart)
                                {
                                    _tempDependenceType = DependenceType.StartStart;
                                    return;
                                }
                                else
                                {
                                    _tempDependenceType = DependenceType.FinishStart;
                                    return;
                                }
                            }
                            else
                            {
                                if (_tempDependenceType == DependenceType.StartFinish || _tempDependenceType == DependenceType.StartStart)
                                {
                                    _tempDependenceType = DependenceType.StartFinish;
                                    return;
                                }
                                else
                                {
                                    _tempDependenceType = DependenceType.FinishFinish;
                                }
                            }
                        }

                        return;
                    }
                }
            }

            // Reached only when the pointer is over no other task; it clears the highlight and the
            // pending target.
            if (_lastThumbTaskView != null)
            {
                _lastThumbTaskView.Opacity = 0;
                _lastThumbTaskView = null;
                _tempToTaskId = 0;
            }
        }

        /// <summary>
        /// A link is reported only when a target was highlighted, with the dragged task as the
        /// source. The rubber band is collapsed either way. Clearing the state flag makes the timer
        /// stop on its next tick.
        /// </summary>
        private void TaskViewOnDependenceThumbDragCompleted(object sender, RoutedEventArgs e)
        {
            var taskView = sender as McTaskView;
            if (taskView != null)
            {
                if (_lastThumbTaskView != null && _tempToTaskId != 0)
                {
                    _lastThumbTaskView.Opacity = 0;
                    _lastThumbTaskView = null;

                    OnRaiseDependenceCreated(taskView.Task.Id, _tempToTaskId, _tempDependenceType);

                    LayoutRedraw(false, false, true);
                }
                _tempToTaskId = 0;
            }

            if (_arrowLine != null)
            {
                _arrowLine.SetNewPoints(new Point(), new Point());
                _arrowLine.Redraw();
            }

            _isCreateDependenceState = false;
        }

        /// <summary>
        /// Added dependences get arrows only if both tasks can be placed. Dictionary.Add throws if
        /// the same Dependence is already cached. Removed dependences lose their arrow and cache
        /// entry. Reset rebuilds the whole layer, and Replace and Move are ignored.
        /// </summary>
        private void Dependencies_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems == null) { return; }
                        foreach (Dependence item in e.NewItems)
                        {
                            Point startPoint;
                            Point endPoint;
                            if (GetPoints(item, out startPoint, out endPoint))
                            {
                                var virtualDependence = new DependenceViewModel(item, startPoint, endPoint) { OnlyRedraw = false };
                                VirtualDependencies.Add(virtualDependence);
                                _dependenceCache.Add(item, virtualDependence);
                            }
                        }

                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems == null) { return; }
                        foreach (Dependence item in e.OldItems)
                        {
                            var visualDependence = GetVirtualDependence(item);
                            if (visualDependence != null)
                            {
                                VirtualDependencies.Remove(visualDependence);
                                _dependenceCache.Remove(item);
                            }
                        }

                        break;
                    }

                case NotifyCollectionChangedAction.Reset:
                    {
                        InitVirtualDependencies();
                        break;
                    }
            }
        }

        /// <summary>
        /// Mirrors added and removed list items into _selectedIds, scrolls to a lone selection if
        /// it is off-screen, and reports a snapshot list so receivers cannot change the set.
        /// </summary>
        private void ItemsListViewOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                foreach (Task item in e.AddedItems)
                {
                    if (item != null && !_selectedIds.Contains(item.Id)) { _selectedIds.Add(item.Id); }
                }
            }

            if (e.RemovedItems != null)
            {
                foreach (Task item in e.RemovedItems)
                {
                    if (item != null && _selectedIds.Contains(item.Id)) { _selectedIds.Remove(item.Id); }
                }
            }

            if (_selectedIds.Count == 1 && ItemsScrollViewer != null)
            {
                SetHorizontalScrollToTask(_selectedIds.FirstOrDefault(), false);
            }

            IsShowCreateDependenceContextMenu = ItemsListView.SelectedItems.Count == 2;
            OnRaiseSelectedItemIdsChanged(_selectedIds.ToList());
        }

        /// <summary>
        /// Left and Right are handled here so the list does not act on them, and the timeline
        /// scrolls one interval from the current offset. The value is set and the Scroll event
        /// raised, so every viewer follows.
        /// </summary>
        private void ItemsListView_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;

                double offset = 0.0;
                switch (e.Key)
                {
                    case Key.Right:
                        offset = ItemsScrollViewer.HorizontalOffset + Scale.WidthTimelineInterval;
                        break;

                    case Key.Left:
                        offset = ItemsScrollViewer.HorizontalOffset - Scale.WidthTimelineInterval;
                        break;
                }

                TimelineScrollBar.Value = offset;
                var endsargs = new ScrollEventArgs(ScrollEventType.ThumbTrack, offset);
                TimelineScrollBar.RaiseEvent(endsargs);
            }
        }
        /// <summary>
        /// Ticks every 150 ms at Render priority on the current thread's dispatcher, about 6 to 7
        /// ticks a second, while a link is being dragged.
        /// </summary>
        private void StartScrollItemsListViewTimer()
        {
            _mouseLeaveDispatcherTimer = new DispatcherTimer(
                  new TimeSpan(0, 0, 0, 0, 150), DispatcherPriority.Render,
                  new EventHandler(ItemsListViewMouseOverTimerHandler),
                  Dispatcher.CurrentDispatcher);

            _mouseLeaveDispatcherTimer.Start();
        }

        /// <summary>
        /// While a link drag is active and the pointer is outside the list, each tick nudges the
        /// view toward it. Horizontally it sends a synthetic Left or Right PreviewKeyDown to the
        /// list, the same path as a key press, so it moves one interval. Vertically it changes the
        /// offset by 1, which is one row here. Once the drag has ended, the timer stops and
        /// detaches itself.
        /// </summary>
        private void ItemsListViewMouseOverTimerHandler(object sender, EventArgs eventArgs)
        {
            if (_isCreateDependenceState)
            {
                var mousePosition = Mouse.GetPosition(ItemsListView);

                if (mousePosition.X < 0)
                {
                    RoutedEventArgs horizontalArgs =
                        new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromDependencyObject(ItemsListView), 0, Key.Left)
                        {
                            RoutedEvent = PreviewKeyDownEvent
                        };
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                        new Action(() =>
                        {
                            ItemsListView.RaiseEvent(horizontalArgs);
                        }));
                }

                if (mousePosition.Y < 0 && ItemsScrollViewer != null)
                {
                    ItemsScrollViewer.ScrollToVerticalOffset(ItemsScrollViewer.VerticalOffset - 1);
                }

                if (mousePosition.X > ItemsListView.ActualWidth)
                {
                    RoutedEventArgs horizontalArgs =
                          new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromDependencyObject(ItemsListView), 0, Key.Right)
                          {
                              RoutedEvent = PreviewKeyDownEvent
                          };
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                        new Action(() =>
                        {
                            ItemsListView.RaiseEvent(horizontalArgs);
                        }));
                }

                if (mousePosition.Y > ItemsListView.ActualHeight && ItemsScrollViewer != null)
                {
                    ItemsScrollViewer.ScrollToVerticalOffset(ItemsScrollViewer.VerticalOffset + 1);
                }
            }
            else
            {
                if (_mouseLeaveDispatcherTimer != null)
                {
                    _mouseLeaveDispatcherTimer.Stop();
                    _mouseLeaveDispatcherTimer.Tick -= ItemsListViewMouseOverTimerHandler;
                    _mouseLeaveDispatcherTimer = null;
                }
            }
        }

        /// <summary>
        /// Right-clicking an unselected row makes it the only selection, while a click on an
        /// already selected row keeps a multi-selection. The pointer is then converted to
        /// dependency canvas coordinates by adding the viewer's content offsets. An arrow hit sets
        /// the arrow flags and returns early. Otherwise the delay menu is rebuilt for a single
        /// selected task: outgoing dependences are listed with their target's name and incoming
        /// ones with their source's name.
        /// </summary>
        private void ItemsListViewOnPreviewMouseRightButtonDown(object sender,
           MouseButtonEventArgs mouseButtonEventArgs)
        {
            var position = Mouse.GetPosition(ItemsListView);

            var mouseTest = VisualTreeHelper.HitTest(ItemsListView, position);
            if (mouseTest != null)
            {
                var rightClickedTaskView = mouseTest.VisualHit.FindVisualParent<ListViewItem>();
                if (rightClickedTaskView != null)
                {
                    var task = rightClickedTaskView.DataContext as Task;
                    if (task != null && !_selectedIds.Contains(task.Id))
                    {
                        ItemsListView.SelectedItem = task;
                    }
                }
            }

            var position2 = new Point(position.X + DependenciesScrollViewer.ContentHorizontalOffset, position.Y + DependenciesScrollViewer.ContentVerticalOffset);
            var mouseTest2 = VisualTreeHelper.HitTest(DependenciesVirtualCanvas, position2);
            if (mouseTest2 != null)
            {
                var rightClickedDependence = mouseTest2.VisualHit.FindVisualParent<DependenceView>();
                if (rightClickedDependence != null)
                {
                    IsDependenceContextMenu = true;
                    _dependenceTemp = rightClickedDependence.Dependence;

                    return;
                }
            }

            DelayDependenceSelectTaskIds.Clear();
            IsShowDelayDependenceContextMenu = false;
            if (_selectedIds.Count == 1)
            {
                // The set holds exactly one id here, so the first array element is that id.
                var task = GetTask(_selectedIds.ToArray()[0]);
                if (task != null)
                {
                    foreach (var dependence in task.FromDependencies)
                    {
                        Task taskTemp = GetTask(dependence.To);
                        if (taskTemp != null)
                        {
                            DelayDependenceSelectTaskIds.Add(new DelayDependenceEntry { Dependence = dependence, TaskName = taskTemp.Name });
                        }
                    }

                    foreach (var dependence in task.ToDependencies)
                    {
                        Task taskTemp = GetTask(dependence.From);
                        if (taskTemp != null)
                        {
                            DelayDependenceSelectTaskIds.Add(new DelayDependenceEntry { Dependence = dependence, TaskName = taskTemp.Name });
                        }
                    }
                }
            }

            if (DelayDependenceSelectTaskIds.Any()) { IsShowDelayDependenceContextMenu = true; }

            IsDependenceContextMenu = false;
            _dependenceTemp = null;
        }

        #endregion UI handler

        #region PropertyChanged
        /// <summary>
        /// Notifies the CLR properties (Scale, Timelines, VirtualDependencies, StartVariantDate,
        /// StartLineOffset, Items) that have no dependency property of their own.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #endregion PropertyChanged

        #region Event handler commands
        /// <summary>
        /// The list's inner scroll viewer exists only once the template is applied, so it is looked
        /// up here. Size tracking also starts here.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            ItemsScrollViewer = ItemsListView.FindVisualChild<ScrollViewer>();
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Only height changes redraw the background, because its rectangles take the viewer
        /// height; width changes leave it alone.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs eventArgs)
        {
            if (eventArgs.HeightChanged)
            {
                LayoutRedraw(true, false, false);
            }
        }

        /// <summary>
        /// The parameter must be a boxed DependenceType, and exactly two tasks must be selected.
        /// The first selected item becomes the source and the second the target, in the list's
        /// selection order.
        /// </summary>
        private void CreateTaskDependence(object parameter)
        {
            if (parameter is DependenceType &&
                ItemsListView != null &&
                ItemsListView.SelectedItems.Count == 2)
            {
                var type = (DependenceType)parameter;
                var task1 = ItemsListView.SelectedItems[0] as Task;
                var task2 = ItemsListView.SelectedItems[1] as Task;

                if (task1 != null && task2 != null)
                {
                    OnRaiseDependenceCreated(task1.Id, task2.Id, type);
                    LayoutRedraw(false, false, true);
                }
            }
        }

        /// <summary>
        /// The parameter is ignored; the receiver of the event decides which dependences to remove.
        /// </summary>
        private void RemoveTaskDependence(object parameter)
        {
            OnRaiseRemoveDependenciesSelectedTasks();
        }

        /// <summary>
        /// A dependence picked by right click takes priority over the command parameter. The modal
        /// dialog starts with the current delay text. The Dependence is updated, reported and
        /// redrawn only when the formatted text differs, so different values that format to the
        /// same text count as no change. _dependenceTemp is not cleared here; the next right click
        /// resets it.
        /// </summary>
        private void CreateDelayDependenceDialog(object parameter)
        {
            var dependenceTemp = parameter as Dependence;
            if (dependenceTemp != null && _dependenceTemp == null) { _dependenceTemp = dependenceTemp; }

            if (_dependenceTemp != null)
            {
                string oldDuration = ScheduleDurationHelper.Instance.GetDurationString(_dependenceTemp.DelayDuration,
                   _dependenceTemp.DelayDurationUnit);

                var viewModel = new McsDelayDependenceDialogViewModel();
                viewModel.SetDurationString(oldDuration);

                var dialog = new McsDelayDependenceDialog(ParentWindowHandel, viewModel);
                GanttWpfHelper.SetWindowToCenterParent(ParentWindowHandel, dialog);
                dialog.ShowDialog();

                if (dialog.DialogResult != null && dialog.DialogResult.Value)
                {
                    var newInterval = ScheduleDurationHelper.Instance.GetDurationString(viewModel.Duration,
                              viewModel.DurationUnit);

                    if (string.CompareOrdinal(oldDuration, newInterval) != 0)
                    {
                        _dependenceTemp.DelayDuration = viewModel.Duration;
                        _dependenceTemp.DelayDurationUnit = viewModel.DurationUnit;

                        OnRaiseDependenceDelayChanged(_dependenceTemp);
                        LayoutRedraw(false, false, true);
                    }
                }
            }
        }


        #endregion Event handler commands
    }
}
