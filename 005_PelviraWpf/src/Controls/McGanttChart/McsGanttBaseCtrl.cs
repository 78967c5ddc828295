/*
 * Hosts a WPF Gantt chart and a WPF calendar panel inside a Win32 or WinForms owner window, each
 * as a child HwndSource, and exposes them through the IWpfNet interfaces. Host calls pass Mc net
 * types through McGanttConverter into the chart view model or view. Events from the view model,
 * the view and the calendar panel are converted back and sent to host callbacks that are held only
 * by weak reference. Most chart calls need CreateChartWindow to have succeeded first, because
 * CheckChart gates them. Calendar changes are copied between the chart, the calendar panel and the
 * shared ScheduleDurationHelper singleton, and ToPPRDays expands recurrence rules into lists of
 * dated days.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Pelvira.AplicationServices;
using Pelvira.GanttChart;
using WinForm = System.Windows.Forms;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    public class McsGanttBaseCtrl : IWpfNetBaseCtrl, IWpfNetChartCtrl, IWpfNetCalendarCtrl, IDisposable
    {
        /// <summary>
        /// Starts with no windows; both callback slots are short weak references with no target, so
        /// ChartCallBack and CalendarCallBack return null until a callback is set. The chart and
        /// calendar link flag starts true, and nothing shown here changes it.
        /// </summary>
        public McsGanttBaseCtrl()
        {
            _chartView = null;
            _chartViewModel = null;
            _chartWindow = null;
            _wrChartCallBack = new WeakReference(null, false);

            _calendar = null;
            _calendarWindow = null;
            _wrCalendarCallBack = new WeakReference(null, false);
            _ganttChartAndCalendarPanelAssociated = true;
        }

        #region IDisposable Support
        /// <summary>
        /// Set by Cleanup on the first call, so later Dispose calls or the finalizer do no further
        /// work.
        /// </summary>
        private bool disposed;
        #endregion

        /// <summary>
        /// Passes false, so Cleanup leaves the HwndSource objects alone; during finalization they
        /// may already have been finalized themselves.
        /// </summary>
        ~McsGanttBaseCtrl()
        {
            Cleanup(false);
        }

        /// <summary>
        /// Connects every view model event and the view's scroll event to the handlers below.
        /// ChartUnsubscription must detach exactly the same set, or the view model keeps this
        /// object reachable through its delegates.
        /// </summary>
        private void ChartSubscription()
        {
            _chartViewModel.TaskChanged += CallBackChartOnTaskChanged;
            _chartViewModel.DependenceChanged += CallBackChartOnDependenceChanged;
            _chartViewModel.SelectTasksChanged += CallBackOnGanttChartSelectTasksChanged;
            _chartViewModel.CurrentVariantChanged += CallBackOnGanttChartCurrentVariantChanged;
            _chartViewModel.VariantCollectionChanged += CallbackOnVariantCollectionChanged;
            _chartViewModel.VariantDataChanged += CallBackOnVariantDataChanged;
            _chartViewModel.CurrentCalendarChanged += CallBackOnCurrentCalendarChanged;
            _chartViewModel.CalendarCollectionChanged += CallBackOnCalendarCollectionChanged;
            _chartViewModel.CalendarDataChanged += CallBackOnCalendarDataChanged;
            _chartViewModel.TaskTreeUpdate += CallBackTreeUpdate;
            _chartViewModel.CurrentScaleTypeChanged += CallBackOnGanttChartChartScaleTypeChanged;

            _chartView.ItemScrollChanged += CallBackChartOnItemScrollChanged;
        }

        /// <summary>
        /// The panel's CalendarChanged is the only calendar event watched; it feeds
        /// CallBackOnMCCalendarPanelCalendarChanged.
        /// </summary>
        private void CalendarSubscription()
        {
            _calendar.CalendarChanged += CallBackOnMCCalendarPanelCalendarChanged;
        }

        /// <summary>
        /// Mirrors ChartSubscription. It dereferences both _chartViewModel and _chartView, so it
        /// must run before either field is set to null.
        /// </summary>
        private void ChartUnsubscription()
        {
            _chartViewModel.TaskChanged -= CallBackChartOnTaskChanged;
            _chartViewModel.DependenceChanged -= CallBackChartOnDependenceChanged;
            _chartViewModel.SelectTasksChanged -= CallBackOnGanttChartSelectTasksChanged;
            _chartViewModel.CurrentVariantChanged -= CallBackOnGanttChartCurrentVariantChanged;
            _chartViewModel.VariantCollectionChanged -= CallbackOnVariantCollectionChanged;
            _chartViewModel.VariantDataChanged -= CallBackOnVariantDataChanged;
            _chartViewModel.CurrentCalendarChanged -= CallBackOnCurrentCalendarChanged;
            _chartViewModel.CalendarCollectionChanged -= CallBackOnCalendarCollectionChanged;
            _chartViewModel.CalendarDataChanged -= CallBackOnCalendarDataChanged;
            _chartViewModel.TaskTreeUpdate -= CallBackTreeUpdate;
            _chartViewModel.CurrentScaleTypeChanged -= CallBackOnGanttChartChartScaleTypeChanged;

            _chartView.ItemScrollChanged -= CallBackChartOnItemScrollChanged;
        }

        private void CalendarUnsubscription()
        {
            _calendar.CalendarChanged -= CallBackOnMCCalendarPanelCalendarChanged;
        }

        #region IWpfNetBaseCtrl implements

        /// <summary>
        /// Builds the chart only when CheckChart reports that none exists, so a second call returns
        /// false and leaves the first chart in place. The steps run in order: view model with the
        /// owner handle, view on that model, event hookup, then a visible child HwndSource under
        /// the owner showing the view. After that the duration helper loads its XML from the
        /// special data path. Any exception is logged and gives false.
        /// </summary>
        public bool CreateChartWindow(WinForm.IWin32Window owner, int x, int y, int width, int height)
        {
            if (!CheckChart())
            {
                try
                {
                    _chartViewModel = new McGanttChartPanelViewModel() {ParentWindowHandle = owner.Handle};

                    _chartView = new GanttChartControl(_chartViewModel);

                    ChartSubscription();

                    // The first five values come straight from the caller, in owner client pixels;
                    // the WS_CHILD and WS_VISIBLE style bits make the window an embedded child of
                    // the owner that is shown at once.
                    var sourceParameters = new HwndSourceParameters("Chart")
                    {
                        PositionX = x,
                        PositionY = y,
                        Width = width,
                        Height = height,
                        ParentWindow = owner.Handle,
                        WindowStyle = unchecked((int) (WS_VISIBLE | WS_CHILD))
                    };
                    _chartWindow = new HwndSource(sourceParameters);
                    _chartWindow.RootVisual = _chartView;
                    // Lets ChartHwndSourceHook answer the dialog code query, so the host's dialog
                    // navigation passes keystrokes to the chart.
                    _chartWindow.AddHook(ChartHwndSourceHook);

                    ScheduleDurationHelper.Instance.LoadXmlDocument(
                        McContext.GetDataPath(McContext.DataPathType.SpecialDataPath));

                    // Exceptions that escape the chart's dispatcher are logged by
                    // ChartDispatcherOnUnhandledException.
                    _chartView.Dispatcher.UnhandledException += ChartDispatcherOnUnhandledException;
                    return true;
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Can be called at any time, including before a chart exists. Each piece is released only
        /// if present, and events are detached while the view and view model are still set.
        /// </summary>
        public void DestroyChartWindow()
        {
            if (_chartView != null)
            {
                ChartUnsubscription();
                _chartView = null;
            }

            _chartViewModel = null;

            if (_chartWindow != null)
            {
                _chartWindow.Dispose();
                _chartWindow = null;
            }
        }

        /// <summary>
        /// Works like CreateChartWindow but for the calendar panel: it runs only when both calendar
        /// fields are null, subscribes before hosting, and adds WS_TABSTOP so the dialog's tab
        /// order can reach the panel.
        /// </summary>
        public bool CreateCalendarWindow(WinForm.IWin32Window owner, int x, int y, int width, int height)
        {
            if ((_calendar == null) && (_calendarWindow == null))
            {
                try
                {
                    _calendar = new McCalendarPanel();

                    CalendarSubscription();

                    var sourceParameters = new HwndSourceParameters("CalendarPanel")
                    {
                        PositionX = x,
                        PositionY = y,
                        Width = width,
                        Height = height,
                        ParentWindow = owner.Handle,
                        WindowStyle = unchecked((int) (WS_VISIBLE | WS_CHILD | WS_TABSTOP))
                    };
                    _calendarWindow = new HwndSource(sourceParameters);
                    _calendarWindow.RootVisual = _calendar;
                    _calendarWindow.AddHook(CalendarHwndSourceHook);

                    _calendar.Dispatcher.UnhandledException += CalendarDispatcherOnUnhandledException;
                    return true;
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Detaches the panel event before dropping the panel, then disposes its HwndSource. Each
        /// step is skipped when its field is already null, so repeated calls are harmless.
        /// </summary>
        public void DestroyCalendarWindow()
        {
            if (_calendar != null)
            {
                CalendarUnsubscription();
                _calendar = null;
            }
            if (_calendarWindow != null)
            {
                _calendarWindow.Dispose();
                _calendarWindow = null;
            }
        }

        /// <summary>
        /// Returns IntPtr.Zero until CreateChartWindow has succeeded or after DestroyChartWindow.
        /// </summary>
        public IntPtr GetChartWindowHandle()
        {
            if (CheckChart())
            {
                return _chartWindow.Handle;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Returns IntPtr.Zero unless both the panel and its HwndSource exist.
        /// </summary>
        public IntPtr GetCalendarWindowHandle()
        {
            if (_calendar != null && _calendarWindow != null)
            {
                return _calendarWindow.Handle;
            }
            return IntPtr.Zero;
        }

        #endregion

        #region IDisposable Support
        
        /// <summary>
        /// Disposes both HwndSources through Cleanup; suppressing finalization afterwards stops the
        /// finalizer from running Cleanup a second time.
        /// </summary>
        public void Dispose()
        {
            Cleanup(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Win32 constants used in this example

        // Window Style
        internal const uint WS_CHILD = 0x40000000;
        internal const uint WS_VISIBLE = 0x10000000;
        internal const uint WS_TABSTOP = 0x00010000;
        #endregion

        /// <summary>
        /// Only the WM_GETDLGCODE message is answered here. Setting handled to true keeps WPF's
        /// default handling from replacing the returned code. Every other message returns zero with
        /// handled left false, so normal processing goes on.
        /// </summary>
        private IntPtr ChartHwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                    // WM_GETDLGCODE: the control asks for all keyboard input.
                case 0x0087:
                    {
                        handled = true;
                        return new IntPtr(0x8F);
                    }
            }
            return IntPtr.Zero;
        }
        
        /// <summary>
        /// Same handling as ChartHwndSourceHook, applied to the calendar panel's window.
        /// </summary>
        private IntPtr CalendarHwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // WM_GETDLGCODE: the control asks for all keyboard input.
                case 0x0087:
                {
                    handled = true;
                    return new IntPtr(0x8F);
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Requires an existing chart and a non-null callback. Only a weak reference is stored, so
        /// the caller must keep its own reference alive; once the callback is collected,
        /// ChartCallBack returns null and every chart event handler stops forwarding.
        /// </summary>
        public bool SetChartCallBack(McNetGanttChartCallBack callBack)
        {
            if (CheckChart() && (callBack != null))
            {
                try
                {
                    _wrChartCallBack.Target = callBack;
                    return true;
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts every job to a Task, keeping all of them in list order for display. The id
        /// dictionary keeps only the first task for a duplicate id. uploadJobs then fills in child
        /// tasks that were not passed in, and the list, dictionary and converted arguments go to
        /// the view model together. A null list, a missing chart or any exception gives false.
        /// </summary>
        public bool SetJobs(List<McNetScheduleJob> jobsList, List<McNetChartSetJobsArgs> netArgsList)
        {
            if (CheckChart() && (jobsList != null) && (netArgsList != null))
            {
                try
                {
                    var allTaskList = new List<Task>(jobsList.Count);
                    var allTaskDictionary = new Dictionary<uint, Task>(jobsList.Count);
                    var argsList = new List<GanttChartSetTasksArgs>();

                    foreach (McNetScheduleJob job in jobsList)
                    {
                        var task = McGanttConverter.Convert(job);
                        allTaskList.Add(task);

                        if (!allTaskDictionary.ContainsKey(task.Id))
                        {
                            allTaskDictionary.Add(task.Id, task);
                        }
                    }
                    foreach (McNetChartSetJobsArgs netArgs in netArgsList)
                    {
                        argsList.Add(McGanttConverter.Convert(netArgs));
                    }

                    // Runs after the dictionary holds every passed job, so children that were
                    // already supplied are never fetched again from the callback.
                    foreach (var task in allTaskList)
                    {
                        uploadJobs(task, allTaskDictionary);
                    }

                    return _chartViewModel.SetTasks(allTaskList, allTaskDictionary, argsList);
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    return false;
                }
            }
            return false;
        }
        

        /// <summary>
        /// Walks a task's ChildrenIds depth first and asks the chart callback for each child not
        /// yet in the dictionary. Each fetched child is converted, added, and then searched for its
        /// own children. Adding before recursing makes the dictionary serve as a visited set, so a
        /// child reached twice, or through a cycle of ids, is fetched only once. Ids the callback
        /// returns null for are skipped. When a fetch is needed and no callback is set, the null
        /// dereference throws, and SetJobs catches it and returns false.
        /// </summary>
        private void uploadJobs(Task task, Dictionary<uint, Task> taskDictionary)
        {
            if (task == null || taskDictionary == null)
            {
                return;
            }
            foreach (uint subId in task.ChildrenIds)
            {
                if (taskDictionary.ContainsKey(subId))
                {
                    continue;
                }
                
                var netTask = ChartCallBack().GetJobData(subId);
                if (netTask == null)
                {
                    continue;
                }

                var subTask = McGanttConverter.Convert(netTask);
                taskDictionary.Add(subTask.Id, subTask);
                
                uploadJobs(subTask, taskDictionary);
            }

        }

        /// <summary>
        /// Delegates to the view model's ClearData and returns its result; false without a chart or
        /// on an exception.
        /// </summary>
        public bool Clear()
        {
            if (CheckChart())
            {
                try
                {
                    return _chartViewModel.ClearData();
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts the single job and lets the view model update the matching task; the result is
        /// the view model's.
        /// </summary>
        public bool ChangeJobData(McNetScheduleJob job)
        {
            if (CheckChart() && (job != null))
            {
                try
                {
                    return _chartViewModel.ChangeTask(McGanttConverter.Convert(job));
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The explicit interface member only forwards to the public SelectJobs, so both entry
        /// points behave the same.
        /// </summary>
        bool IWpfNetChartCtrl.SelectJobs(List<uint> idSelectTaskList)
        {
            return SelectJobs(idSelectTaskList);
        }

        /// <summary>
        /// Hands the id list unchanged to the view model's SelectTasks; null lists are rejected
        /// before the call.
        /// </summary>
        public bool SelectJobs(List<uint> idSelectTaskList)
        {
            if (CheckChart() && (idSelectTaskList != null))
            {
                try
                {
                    return _chartViewModel.SelectTasks(idSelectTaskList);
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Needs no chart, only the ScheduleDurationHelper singleton. The outputs start at 1.0 and
        /// Unset, but the helper's out argument overwrites duration, so on a false return duration
        /// holds whatever the helper wrote. The type cast relies on TaskDurationType and
        /// McNetGanttJobDurationType sharing numeric values.
        /// </summary>
        public bool ParseDurationString(string durationString, out double duration,
            out McNetGanttJobDurationType netDurationType)
        {
            duration = 1.0;
            netDurationType = McNetGanttJobDurationType.Unset;

            try
            {
                TaskDurationType taskDurationType;
                if (ScheduleDurationHelper.Instance.ParseDurationString(durationString, out duration,
                    out taskDurationType))
                {
                    netDurationType = (McNetGanttJobDurationType) taskDurationType;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
                return false;
            }
        }

        /// <summary>
        /// Maps the type by the same numeric cast as ParseDurationString. Any exception from the
        /// helper gives an empty string instead of being thrown.
        /// </summary>
        public string GetDurationString(double duration, McNetGanttJobDurationType durationType)
        {
            try
            {
                return ScheduleDurationHelper.Instance.GetDurationString(duration, (TaskDurationType) durationType);
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Skips CheckChart. Without a chart, the null view model throws inside the try, the
        /// exception is logged, and an empty array is returned.
        /// </summary>
        public DateTime[] GetNonWorkingDays(DateTime start, DateTime finish, McNetGanttJobDurationType durationType)
        {
            try
            {
                return _chartViewModel.GetNonWorkingDays(start, finish, (TaskDurationType) durationType);
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }

            return new DateTime[0];
        }

        /// <summary>
        /// duration is written by the view model on the normal path. On an exception the method
        /// falls through to the sentinel -1.0 and false, which also covers a chart that was never
        /// created.
        /// </summary>
        public bool CalcDuration(DateTime start, DateTime finish, McNetGanttJobDurationType durationType,
            out double duration)
        {
            try
            {
                return _chartViewModel.CalcDuration(start, finish, (TaskDurationType) durationType, out duration);
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
            duration = -1.0;
            return false;
        }

        /// <summary>
        /// Converts the host scroll state and applies it straight to the view, not the view model.
        /// </summary>
        public bool InitScroll(McNetScrollInfo scrollInfo)
        {
            if (CheckChart() && (scrollInfo != null))
            {
                try
                {
                    _chartView.SetScroll(McGanttConverter.Convert(scrollInfo));
                    return true;
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The three sizes go to the view, while the row scrolling flag goes to the view model.
        /// </summary>
        public bool InitChart(McNetVisualChartParameters param)
        {
            if (CheckChart() && (param != null))
            {
                try
                {
                    _chartView.HeaderHeight = param.HeaderHeight;
                    _chartView.RowHeight = param.RowHeight;
                    _chartView.ToolBarHeight = param.ToolBarHeight;
                    _chartViewModel.VisibleRowScroll = param.bVisiableRowScrolling;
                    return true;
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts the project data and returns the view model's answer; false without a chart or
        /// on an exception.
        /// </summary>
        public bool SetProjectData(McNetScheduleProjectData projectData)
        {
            if (CheckChart() && (projectData != null))
            {
                try
                {
                    return _chartViewModel.SetProjectData(McGanttConverter.Convert(projectData));
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The outputs are preset so they hold defined values when parsing fails or no chart
        /// exists. The &amp;&amp; chain runs in order, so an unparsable string never reaches the
        /// chart check or the converter.
        /// </summary>
        public bool ToMSPrjDuration(string pprDuration, out string msProjDuration, out int msProjDurationType)
        {
            msProjDuration = "PT8H0M0S";
            msProjDurationType = 7;

            double duration;
            McNetGanttJobDurationType netDurationType;

            return ParseDurationString(pprDuration, out duration, out netDurationType) && CheckChart() && // need initialized chart for getting current calendar
                   McGanttConverter.ToMSPrjDuration(_chartViewModel.CurrentCalendar, duration, netDurationType, out msProjDuration, out msProjDurationType);
        }

        /// <summary>
        /// Uses the caller's calendar, converted, in place of the chart's current one, but still
        /// returns false unless the chart exists, since CheckChart is part of the chain.
        /// </summary>
        public bool ToMSPrjDuration(McNetScheduleCalendar netCalendar, string pprDuration, out string msProjDuration, out int msProjDurationType)
        {
            msProjDuration = "PT8H0M0S";
            msProjDurationType = 7;

            double duration;
            McNetGanttJobDurationType netDurationType;

            return ParseDurationString(pprDuration, out duration, out netDurationType) && CheckChart() &&
                   McGanttConverter.ToMSPrjDuration(McGanttConverter.Convert(netCalendar), duration, netDurationType, out msProjDuration, out msProjDurationType);
        }

        /// <summary>
        /// Short-circuits to false, keeping the preset zero outputs, for a null calendar or an
        /// empty string before any parsing. Otherwise it parses the text and passes the numeric
        /// result to the overload below.
        /// </summary>
        public bool ToMSPrjDependenceDelay(McNetScheduleCalendar activeCalendar, string pprDuration,
            out int msprjDelayDuration, out int msprjDelayDurationType)
        {
            msprjDelayDuration = 0;
            msprjDelayDurationType = 7;

            double duration;
            McNetGanttJobDurationType netDurationType;
            return activeCalendar != null && !string.IsNullOrEmpty(pprDuration) &&
                       ParseDurationString(pprDuration, out duration, out netDurationType) &&
                       ToMSPrjDependenceDelay(activeCalendar, duration, netDurationType, out msprjDelayDuration,
                           out msprjDelayDurationType);
        }

        /// <summary>
        /// A thin pass-through to McGanttConverter; it needs no chart and does no checks of its
        /// own.
        /// </summary>
        public bool ToMSPrjDependenceDelay( McNetScheduleCalendar activeCalendar, double pprDuration,
            McNetGanttJobDurationType pprDurationType, out int msprjDelayDuration, out int msprjDelayDurationType)
        {
            return McGanttConverter.ToMSPrjDependenceDelay(activeCalendar, pprDuration, pprDurationType, out msprjDelayDuration, out msprjDelayDurationType);
        }

        /// <summary>
        /// Converts in the opposite direction from ToMSPrjDuration and passes straight through to
        /// McGanttConverter without a chart check.
        /// </summary>
        public bool ToPPRDuration(McNetScheduleCalendar netCalendar, string MSPrjDuration, int MSPrjDurationType, out string netPPRDuration, out double netDuration, out McNetGanttJobDurationType netDurationType)
        {
            return McGanttConverter.ToPPRDuration(netCalendar, MSPrjDuration, MSPrjDurationType, out netPPRDuration, out netDuration, out netDurationType);
        }

        /// <summary>
        /// Direct pass-through to McGanttConverter, the reverse of ToMSPrjDependenceDelay.
        /// </summary>
        public bool ToPPRDependenceDelay( McNetScheduleCalendar activeCalendar, int msPrjDuration,
            int msPrjDurationType, out string pprDurationStr, out double pprDuration,out McNetGanttJobDurationType pprDurationType)
        {
            return McGanttConverter.ToPPRDependenceDelay(activeCalendar, msPrjDuration, msPrjDurationType, out pprDurationStr, out pprDuration, out pprDurationType);
        }
        /// <summary>
        /// Expands one recurrence rule into concrete dates between FromDate and ToDate. It then
        /// builds one Day per date, all with the rule's name and the same converted periods list,
        /// and converts each Day back to the net type. Types 8, 9 and any unknown type leave the
        /// date list empty, so an empty list is returned. The monthly, weekly and daily loops step
        /// by param.Period, which must be at least 1 or the loop never moves forward.
        /// </summary>
        public List<McNetScheduleWeekDay> ToPPRDays(McNetScheduleConvertDayParameters param)
        {
            var days = new List<Day>();
            var periods = new List<TimePeriod>();
            foreach (var item in param.Periods)
            {
                periods.Add(McGanttConverter.Convert(item));
            }

            var dates = new List<DateTime>();

            switch (param.Type)
            {
                // Only the date part of FromDate is kept; ToDate is not checked here.
                case 1: // only once
                    dates.Add(param.FromDate.Date);
                    break;
                case 2: // annually on
                    // Walks one step per year from January 1 of FromDate's year while that start
                    // is not after ToDate. Each year's candidate is range-checked, so a date
                    // before FromDate in the first year or after ToDate in the last year is
                    // dropped.
                    for (var i = new DateTime(param.FromDate.Year, 1, 1); i <= param.ToDate; i = i.AddMonths(12))
                    {
                        // Month is zero-based in the parameters, hence the plus one; a day past
                        // the month's end, such as February 29 in a common year, is limited to it.
                        var tmpDate = new DateTime(i.Year, param.Month + 1, Math.Min(param.MonthDay, DateTime.DaysInMonth(i.Year, param.Month + 1)));
                        if ((tmpDate >= param.FromDate) && (tmpDate <= param.ToDate))
                        {
                            dates.Add(tmpDate);
                        }
                    }
                    break;
                case 3: // annually the(e.g. first sunday) in
                    // Same yearly walk as type 2, but the day comes from
                    // McGanttConverter.GetDayInMonth, given the first day of the target month, the
                    // MonthItem and the MonthPosition.
                    for (var i = new DateTime(param.FromDate.Year, 1, 1); i <= param.ToDate; i = i.AddMonths(12))
                    {
                        var tmp0Date = new DateTime(i.Year, param.Month + 1, 1);
                        var tmpDate = new DateTime(i.Year, param.Month + 1,
                            McGanttConverter.GetDayInMonth(tmp0Date, param.MonthItem, param.MonthPosition));
                        if ((tmpDate >= param.FromDate) && (tmpDate <= param.ToDate))
                        {
                            dates.Add(tmpDate);
                        }

                    }
                    break;
                case 4: //monthly	
                    // Starts at the first of FromDate's month and jumps Period months each step.
                    // Months shorter than MonthDay are skipped rather than clamped, unlike type 2:
                    // MonthDay 31 with Period 1 gives no date in 30-day months or in February.
                    for (var i = new DateTime(param.FromDate.Year, param.FromDate.Month, 1);
                        i <= param.ToDate;
                        i = i.AddMonths(param.Period))
                    {
                        if (param.MonthDay > DateTime.DaysInMonth(i.Year, i.Month))
                        {
                            continue;
                        }
                        var tmpDate = new DateTime(i.Year, i.Month, param.MonthDay);
                        if ((tmpDate >= param.FromDate) && (tmpDate <= param.ToDate))
                        {
                            dates.Add(tmpDate);
                        }
                    }
                    break;
                    
                case 5: //monththe
                    // Same monthly stepping as type 4. The loop variable is already the first of
                    // the month, so it goes straight to GetDayInMonth.
                    for (var i = new DateTime(param.FromDate.Year, param.FromDate.Month, 1);
                        i <= param.ToDate;
                        i = i.AddMonths(param.Period))
                    {
                        var tmpDate = new DateTime(i.Year, i.Month,
                            McGanttConverter.GetDayInMonth(i, param.MonthItem, param.MonthPosition));
                        if ((tmpDate >= param.FromDate) && (tmpDate <= param.ToDate))
                        {
                            dates.Add(tmpDate);
                        }
                    }
                    break;
                case 6: //weekly
                    // Moves one day at a time and keeps the days whose weekday is in DaysOfWeek.
                    // After a Sunday it jumps ahead (Period - 1) * 7 + 1 days, so weeks run Monday
                    // to Sunday. With Period 2 a Sunday is followed by the Monday eight days
                    // later, skipping a whole week; with Period 1 the jump is one day.
                    var tmpFirstDate = param.FromDate;
                    while (tmpFirstDate <= param.ToDate)
                    {
                        if (McGanttConverter.IsEnterInDaysOfWeek(param.DaysOfWeek, tmpFirstDate.DayOfWeek))
                        {
                            dates.Add(tmpFirstDate);
                        }
                        if (tmpFirstDate.DayOfWeek == DayOfWeek.Sunday)
                        {
                            tmpFirstDate = tmpFirstDate.AddDays((param.Period - 1)*7 + 1);
                        }
                        else
                        {
                            tmpFirstDate = tmpFirstDate.AddDays(1);
                        }
                    }
                    
                    break;
                case 7://daily
                    
                    // Keeps FromDate's time of day on every produced date, unlike type 1, which
                    // strips it.
                    for (var i = param.FromDate; i <= param.ToDate; i = i.AddDays(param.Period))
                    {
                        dates.Add(i);
                    }
                    break;
                case 8:/*	custom holiday*/ break;
                case 9:/*  custom template*/ break;
            }

            foreach (var tmpDate in dates)
            {
                days.Add(new Day(param.Name , tmpDate, periods));
            }

            var netDays = new List<McNetScheduleWeekDay>();
            foreach (var day in days)
            {
                netDays.Add(McGanttConverter.Convert(day));
            }
            return netDays;

        }

        /// <summary>
        /// Requires both calendar fields. Unlike SetChartCallBack it accepts null, which clears the
        /// stored callback, and it stores only a weak reference.
        /// </summary>
        public bool SetCalendarCallBack(McNetCalendarPanelCallBack callBack)
        {
            if ((_calendar != null) && (_calendarWindow != null))
            {
                _wrCalendarCallBack.Target = callBack;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always returns false without using its argument.
        /// </summary>
        public bool SetCalendar(McNetScheduleCalendar netCalendar)
        {
            return false;
        }

        /// <summary>
        /// The five position-type changes all report the whole converted task through
        /// OnJobPositionChanged. Completed sends only the id and the completed value, ScheduleDone
        /// sends only the id, and any other change type is ignored.
        /// </summary>
        private void CallBackChartOnTaskChanged(object sender, GanttChartPanelViewTaskChangedEventArgs e)
        {
            if (ChartCallBack() != null)
            {
                switch (e.ChangedType)
                {
                    case GanttChartPanelViewTaskChangedType.Start:
                    case GanttChartPanelViewTaskChangedType.Finish:
                    case GanttChartPanelViewTaskChangedType.Position:
                    case GanttChartPanelViewTaskChangedType.Duration:
                    case GanttChartPanelViewTaskChangedType.DurationType:
                        ChartCallBack().OnJobPositionChanged(McGanttConverter.Convert(e.Task));
                        break;
                    case GanttChartPanelViewTaskChangedType.Completed:
                        ChartCallBack().OnJobCompletedChanged(e.Task.Id, e.Task.Completed);
                        break;
                    case GanttChartPanelViewTaskChangedType.ScheduleDone:
                    ChartCallBack().OnJobScheduleDone(e.Task.Id);
                        break;
                }
            }
        }

        /// <summary>
        /// Each handled change builds a fresh McNetScheduleDepend from the event fields, casting
        /// the duration unit to the net enum by value. Change types other than the three listed are
        /// not forwarded.
        /// </summary>
        private void CallBackChartOnDependenceChanged(object sender, GanttChartPanelViewDependenceChangedEventArgs e)
        {
            if (ChartCallBack() != null)
            {
                switch (e.ChangedType)
                {
                    case GanttChartPanelViewDependenceChangedType.Create:
                        ChartCallBack()
                            .OnJobsDependenceCreated(
                                new McNetScheduleDepend(e.FromId, e.ToId, e.DependenceType, e.Duration,
                                    (McNetGanttJobDurationType) e.DurationUnit));
                        break;
                    case GanttChartPanelViewDependenceChangedType.Remove:
                        ChartCallBack()
                            .OnJobsDependenceRemoved(
                                new McNetScheduleDepend(e.FromId, e.ToId, e.DependenceType, e.Duration,
                                    (McNetGanttJobDurationType) e.DurationUnit));
                        break;
                    case GanttChartPanelViewDependenceChangedType.DelayChanged:
                        ChartCallBack()
                            .OnChartDependenceDelayChanged(new McNetScheduleDepend(e.FromId, e.ToId, e.DependenceType,
                                e.Duration,
                                (McNetGanttJobDurationType) e.DurationUnit));
                        break;
                }
            }
        }

        /// <summary>
        /// Passes only the index of the top visible item to the host.
        /// </summary>
        private void CallBackChartOnItemScrollChanged(object sender, GanttChartPanelViewItemScrollChangedEventArgs e)
        {
            if (ChartCallBack() != null)
            {
                ChartCallBack().OnScrollChanged(e.TopItemIndex);
            }
        }

        /// <summary>
        /// Updates the duration helper's scale first, so duration text follows the chart's scale
        /// even when no host callback is set.
        /// </summary>
        private void CallBackOnGanttChartChartScaleTypeChanged(object sender, GanttChartScaleTypeChangedEventArgs e)
        {
            ScheduleDurationHelper.Instance.SetCurrentScale(e.ScaleType);

            if ((ChartCallBack() != null) && (e != null))
            {
                ChartCallBack().OnChartScaleTypeChanged(e.ScaleType);
            }
        }

        /// <summary>
        /// Only Add and Remove are forwarded; Replace, Move and Reset raise no callback. Added
        /// calendars are converted in full, while removed ones are reported by name only, and items
        /// that are not Calendar instances are skipped.
        /// </summary>
        private void CallBackOnCalendarCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ChartCallBack() != null)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var item in e.NewItems)
                        {
                            var netCalendar = McGanttConverter.Convert(item as Calendar);
                            if (netCalendar != null)
                            {
                                ChartCallBack().OnChartCalendarAdded(netCalendar);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var item in e.OldItems)
                        {
                            var calendar = item as Calendar;
                            if (calendar != null)
                            {
                                ChartCallBack().OnChartCalendarRemoved(calendar.Name);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Finds the chart's own calendar object whose name matches exactly by ordinal comparison
        /// and passes that object, not the event's instance, to the calendar panel and the duration
        /// helper. When no name matches, FirstOrDefault gives null and that null is passed on as
        /// well.
        /// </summary>
        private void CallBackOnCurrentCalendarChanged(object sender, CalendarChangedEventArgs e)
        {
            if (CheckChart() && _ganttChartAndCalendarPanelAssociated && e != null && e.Calendar != null)
            {
                var calendar =
                    _chartViewModel.Calendars.FirstOrDefault(item => string.CompareOrdinal(item.Name, e.Calendar.Name) == 0);
                
                
                if (_calendar != null)
                {
                    _calendar.SetCalendar(calendar);
                }
                ScheduleDurationHelper.Instance.SetCalendar(calendar);
            }
        }

        /// <summary>
        /// The as cast gives null when the event's id collection is not a List&lt;uint&gt;, so the
        /// host then receives null instead of the ids.
        /// </summary>
        private void CallBackOnGanttChartSelectTasksChanged(object sender,
            GanttChartPanelViewSelectedItemIdsChangedEventArgs e)
        {
            if (ChartCallBack() != null)
            {
                ChartCallBack()
                    .OnSelectedTasksChanged(e.SelectedTasksIds as List<uint>);
            }
        }

        /// <summary>
        /// Reports only the name of the newly selected variant; a null variant is not forwarded.
        /// </summary>
        private void CallBackOnGanttChartCurrentVariantChanged(object sender, GanttChartVariantChangedEventArgs e)
        {
            if (ChartCallBack() != null && e.Variant != null)
            {
                ChartCallBack().OnVariantSelectedChanged(e.Variant.Name);
            }
        }

        /// <summary>
        /// Unlike the calendar collection handler, this reads the callback for each item. Only Add
        /// and Remove are forwarded: added variants converted in full, removed ones by name only.
        /// </summary>
        private void CallbackOnVariantCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        var variant = McGanttConverter.Convert(item as ScheduleVariant);
                        if (ChartCallBack() != null && variant != null)
                        {
                            ChartCallBack().OnVariantAdded(variant);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        var variant = item as ScheduleVariant;
                        if (ChartCallBack() != null && variant != null)
                        {
                            ChartCallBack().OnVariantRemoved(variant.Name);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the variant's previous name along with the converted variant.
        /// </summary>
        private void CallBackOnVariantDataChanged(object sender, VariantDataChangedEventArgs e)
        {
            if (ChartCallBack() != null)
            {
                ChartCallBack().OnVariantDataChanged(e.OldName, McGanttConverter.Convert(e.Variant));
            }
        }

        /// <summary>
        /// Fires on the chart's calendar data changes but reports to the calendar panel's callback,
        /// keyed by the calendar's OldName.
        /// </summary>
        private void CallBackOnCalendarDataChanged(object sender, CalendarChangedEventArgs e)
        {
            if (CalendarCallBack() != null)
            {
                CalendarCallBack().OnCalendarDataChanged(e.Calendar.OldName, McGanttConverter.Convert(e.Calendar));
            }
        }

        /// <summary>
        /// Reports under the calendar's current Name, then, while the chart and panel are linked,
        /// pushes the change into the chart and the duration helper, passing on the event's flag
        /// for whether time periods changed.
        /// </summary>
        private void CallBackOnCalendarInPanelDataChanged(object sender, CalendarChangedEventArgs e)
        {
            if (CalendarCallBack() != null)
            {
                CalendarCallBack().OnCalendarDataChanged(e.Calendar.Name, McGanttConverter.Convert(e.Calendar));
            }
            if (CheckChart() && _ganttChartAndCalendarPanelAssociated)
            {
                _chartViewModel.ChangeCalendarData(e.Calendar, e.TimePeriodsChanged);
                ScheduleDurationHelper.Instance.SetCalendar(e.Calendar);
            }
        }

        /// <summary>
        /// Flows edits from the calendar panel into the host callback and, when linked, into the
        /// chart. Renaming a day or a week marks the change as not touching time periods, so the
        /// chart is told that only names changed; every other change type counts as a period
        /// change.
        /// </summary>
        private void CallBackOnMCCalendarPanelCalendarChanged(object sender,
            McCalendarPanelCalendarChangedEventArgs eventArgs)
        {
            if (CalendarCallBack() != null)
            {
                CalendarCallBack().OnCalendarDataChanged(eventArgs.Calendar.Name, McGanttConverter.Convert(eventArgs.Calendar));
            }
            if (CheckChart() && _ganttChartAndCalendarPanelAssociated)
            {
                var timePeriodChanged =
                    !(eventArgs.ChangedType == McCalendarPanelCalendarChangedAction.DayNameChanged ||
                      eventArgs.ChangedType == McCalendarPanelCalendarChangedAction.WeekNameChanged);
                
                _chartViewModel.ChangeCalendarData(eventArgs.Calendar, timePeriodChanged);
                ScheduleDurationHelper.Instance.SetCalendar(eventArgs.Calendar);    
            }
        }

        /// <summary>
        /// Forwards the view model's tree update to the host with no data attached.
        /// </summary>
        private void CallBackTreeUpdate(object sender, EventArgs e)
        {
            if (ChartCallBack() != null)
            {
                ChartCallBack().JobTreeUpdate();
            }
        }

        #region event

        /// <summary>
        /// Only logs. Handled stays unset, so the dispatcher still treats the exception as
        /// unhandled.
        /// </summary>
        private void ChartDispatcherOnUnhandledException(object sender,
            DispatcherUnhandledExceptionEventArgs eventArgs)
        {
            McContext.DebugOutputMessage(eventArgs.Exception);
        }

        /// <summary>
        /// Same as the chart handler, but attached to the calendar panel's dispatcher.
        /// </summary>
        private void CalendarDispatcherOnUnhandledException(object sender,
            DispatcherUnhandledExceptionEventArgs eventArgs)
        {
            McContext.DebugOutputMessage(eventArgs.Exception);
        }

        #endregion

        /// <summary>
        /// Returns null when no callback has been set or the stored one has been collected; callers
        /// check for null before using it.
        /// </summary>
        private McNetGanttChartCallBack ChartCallBack()
        {
            return (McNetGanttChartCallBack) _wrChartCallBack.Target;
        }

        /// <summary>
        /// Same weak lookup for the calendar panel callback; may return null.
        /// </summary>
        private McNetCalendarPanelCallBack CalendarCallBack()
        {
            return (McNetCalendarPanelCallBack) _wrCalendarCallBack.Target;
        }

        /// <summary>
        /// clear
        /// </summary>
        /// <param name="disposing"></param>
        private void Cleanup(bool disposing)
        {
            // Events are not detached here. Only the managed HwndSources are released, and only on
            // the Dispose path.
            if (!disposed)
            {
                if (disposing)
                {
                    if (_chartWindow != null)
                    {
                        _chartWindow.Dispose();
                        _chartWindow = null;
                    }
                    if (_calendarWindow != null)
                    {
                        _calendarWindow.Dispose();
                        _calendarWindow = null;
                    }
                }
            }
            // Set even on repeat calls, so the finalizer after a Dispose is also a no-op.
            disposed = true;
        }

        /// <summary>
        /// True only when the view, view model and host window all exist, which is what
        /// CreateChartWindow leaves after a successful call.
        /// </summary>
        private bool CheckChart()
        {
            if ((_chartView != null) && (_chartViewModel != null) && (_chartWindow != null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when both the panel and its host window exist.
        /// </summary>
        private bool CheckCalendar()
        {
            if ((_calendar != null) && (_calendarWindow != null))
            {
                return true;
            }
            return false;
        }
        #region Private members

        /// <summary>
        /// Set and cleared together with _chartViewModel and _chartWindow; CheckChart requires all
        /// three.
        /// </summary>
        private GanttChartControl _chartView;
        private McGanttChartPanelViewModel _chartViewModel;

        private McCalendarPanel _calendar;
        private HwndSource _chartWindow;
        private HwndSource _calendarWindow;
        /// <summary>
        /// Weak so that this control does not keep the host's callback object alive; ChartCallBack
        /// reads it.
        /// </summary>
        private WeakReference _wrChartCallBack;
        private WeakReference _wrCalendarCallBack;
        /// <summary>
        /// Gates the copying of calendar changes between the chart and the calendar panel; set true
        /// in the constructor.
        /// </summary>
        private bool _ganttChartAndCalendarPanelAssociated;
        #endregion
    }
    
}
