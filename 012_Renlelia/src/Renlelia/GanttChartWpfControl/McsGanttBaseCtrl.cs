/*
 * Hosts a WPF Gantt chart and a calendar panel inside native parent windows and connects both to
 * host-side callback objects. CreateChartWindow and CreateCalendarWindow each build a WPF element,
 * subscribe to its events and wrap it in an HwndSource child of the owner handle. Most chart
 * methods return false until CheckChart sees all three chart fields set. Host calls pass through
 * McGanttConverter before reaching the view model, and view-model and panel events are converted
 * back and forwarded to weakly held callbacks. The class also converts durations and delays to and
 * from the MSPrj string and integer forms, and expands recurrence rules into lists of days.
 */
using Pelvira.GanttChart;
using System;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Collections.Generic;
using GTaskDurationType = Pelvira.Wpf.Controls.McGanttChart.TaskDurationType;
using GIMcCalendar = Pelvira.Wpf.Controls.McGanttChart.IMcCalendar;

namespace Renlelia.GanttChartWpfControl
{
	/// <summary>
	/// Holds one chart and one calendar panel at most; each pair of fields stays null until its
	/// Create method succeeds and returns to null after its Destroy method.
	/// </summary>
	public class McsGanttBaseCtrl: IWpfNetBaseCtrl, IWpfNetChartCtrl, IDisposable, IWpfNetCalendarCtrl
	{
		/// <summary>
		/// The WPF chart element; it is the RootVisual of _chartWindow and raises
		/// ItemScrollChanged.
		/// </summary>
		private Pelvira.Wpf.Controls.McGanttChart.GanttChartControl _chartView;
		/// <summary>
		/// Chart view model that carries the data and most chart events; it is built before the
		/// view because the view's constructor takes it.
		/// </summary>
		private Pelvira.Wpf.Controls.McGanttChart.McGanttChartPanelViewModel _chartViewModel;
		private Pelvira.Wpf.Controls.McGanttChart.McCalendarPanel _calendar;
		/// <summary>
		/// Native wrappers whose handles the host embeds; GetChartWindowHandle and
		/// GetCalendarWindowHandle expose them.
		/// </summary>
		private HwndSource _chartWindow;
		private HwndSource _calendarWindow;

		/// <summary>
		/// Callbacks are held weakly so this control does not keep the host's callback objects
		/// alive; once one is collected, its accessor returns null and events for it are dropped.
		/// </summary>
		private WeakReference _wrChartCallBack;
		private WeakReference _wrCalendarCallBack;

		/// <summary>
		/// Gates whether current-calendar and calendar-panel changes are pushed into the chart view
		/// model and the duration helper.
		/// </summary>
		private bool _ganttChartAndCalendarPanelAssociated;

		public McsGanttBaseCtrl()
		{
			_chartView = null;
			_chartViewModel = null;
			_chartWindow = null;
			// Starts with a WeakReference to null rather than a null field, so ChartCallBack and
			// CalendarCallBack can read Target without a null check.
			_wrChartCallBack = new WeakReference(null);

			_calendar = null;
			_calendarWindow = null;
			_wrCalendarCallBack = new WeakReference(null);

			_ganttChartAndCalendarPanelAssociated = true;
		}

		/// <summary>
		/// Runs only if Dispose was not called; passes false so no managed objects are touched
		/// during finalization.
		/// </summary>
		~McsGanttBaseCtrl()
		{
			Cleanup(false);
		}

		/// <summary>
		/// Called once per CreateChartWindow; ChartUnsubscription must remove the same handlers, or
		/// the view model would keep delegates pointing at this object.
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

		private void CalendarSubscription()
		{
			_calendar.CalendarChanged += CallBackOnMCCalendarPanelCalendarChanged;
		}

		/// <summary>
		/// Mirror of ChartSubscription; must run while _chartViewModel and _chartView are still
		/// non-null, which is why DestroyChartWindow calls it before clearing them.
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

		#region IMcNetBaseCtrl Members

		/// <summary>
		/// Returns false without changes if a chart already exists. Otherwise the order is: view
		/// model, view, event subscriptions, then the HwndSource that parents the view under the
		/// owner handle at the given position and size.
		/// </summary>
		public bool CreateChartWindow(System.Windows.Forms.IWin32Window owner, int x, int y, int width, int height)
		{
			if (!CheckChart())
			{
				try
				{
					_chartViewModel = new Pelvira.Wpf.Controls.McGanttChart.McGanttChartPanelViewModel();
					// The view model gets the owner's native handle as well as the HwndSource
					// below.
					_chartViewModel.ParentWindowHandle = owner.Handle;
					_chartView = new Pelvira.Wpf.Controls.McGanttChart.GanttChartControl(_chartViewModel);
					ChartSubscription();

					HwndSourceParameters parameters = new HwndSourceParameters("Chart");
					parameters.PositionX = x;
					parameters.PositionY = y;
					parameters.Width = width;
					parameters.Height = height;
					parameters.ParentWindow = owner.Handle;
					parameters.WindowStyle = 0x40000000 | 0x10000000;
					_chartWindow = new HwndSource(parameters);
					_chartWindow.RootVisual = _chartView;
					// The hook answers the keyboard-routing query from the native parent; see
					// ChartHwndSourceHook.
					_chartWindow.AddHook(ChartHwndSourceHook);

					// Loads the duration definitions used by ParseDurationString,
					// GetDurationString and the MSPrj conversions from the plug-in data path.
					Pelvira.Wpf.Controls.McGanttChart.ScheduleDurationHelper.Instance.LoadXmlDocument(Pelvira.AplicationServices.McContext.GetDataPath(Pelvira.AplicationServices.McContext.DataPathType.PlugIn));

					// Exceptions that escape WPF event handlers on this dispatcher are logged.
					// Handled is not set, so normal dispatcher processing continues.
					_chartView.Dispatcher.UnhandledException += ChartDispatcherOnUnhandledException;

					return true;
				}
				catch (Exception ex)
				{
					Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);

					return false;
				}
			}
			return false;
		}
		/// <summary>
		/// Unsubscribes before dropping the view so the view model's events no longer reference
		/// this object, then disposes the native window. Safe to call when nothing was created.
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
		/// Same flow as CreateChartWindow but for the calendar panel; it only proceeds when neither
		/// the panel nor its window exists, and its window style adds one more flag to the chart's.
		/// </summary>
		public bool CreateCalendarWindow(System.Windows.Forms.IWin32Window owner, int x, int y, int width, int height)
		{
			if (_calendar == null && _calendarWindow == null)
			{
				try
				{
					_calendar = new Pelvira.Wpf.Controls.McGanttChart.McCalendarPanel();
					CalendarSubscription();
					HwndSourceParameters parameters = new HwndSourceParameters("CalendarPanel");
					parameters.PositionX = x;
					parameters.PositionY = y;
					parameters.Width = width;
					parameters.Height = height;
					parameters.ParentWindow = owner.Handle;
					parameters.WindowStyle = 0x40000000 | 0x10000000 | 0x00010000;
					_calendarWindow = new HwndSource(parameters);
					_calendarWindow.RootVisual = _calendar;
					_calendarWindow.AddHook(CalendarHwndSourceHook);

					_calendar.Dispatcher.UnhandledException += CalendarDispatcherOnUnhandledException;

					return true;
				}
				catch (Exception ex)
				{
					Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);

					return false;
				}
			}
			return false;
		}
		/// <summary>
		/// Unsubscribes from the panel before dropping it and disposes its native window; each step
		/// is skipped when its field is already null.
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
		/// Returns IntPtr.Zero until the chart window exists, so callers can test the result before
		/// embedding it.
		/// </summary>
		public System.IntPtr GetChartWindowHandle()
		{
			if (CheckChart())
			{
				return _chartWindow.Handle;
			}
			return System.IntPtr.Zero;

		}
		public System.IntPtr GetCalendarWindowHandle()
		{
			if (_calendar != null && _calendarWindow != null)
			{
				return _calendarWindow.Handle;
			}
			return System.IntPtr.Zero;
		}

		#endregion

		#region Члены IDisposable

		private bool disposed = false;
		/// <summary>
		/// Disposes both native windows through Cleanup(true), and suppresses finalization because
		/// nothing is left for the finalizer to do.
		/// </summary>
		public void Dispose()
		{
			Cleanup(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// WM_GETDLGCODE is the query a dialog-style parent sends to ask which keys a child wants.
		/// Answering with arrows, tab, all keys, text selection and characters keeps keystrokes
		/// flowing into the WPF content instead of being used for the parent's navigation. Every
		/// other message returns zero with handled left false, so WPF processes it normally.
		/// </summary>
		private System.IntPtr ChartHwndSourceHook(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
		{
			const int WM_GETDLGCODE = 0x87;
			if (msg == WM_GETDLGCODE)
			{
				handled = true;
				const int DLGC_WANTARROWS = 0x0001;
				const int DLGC_WANTTAB = 0x0002;
				const int DLGC_WANTALLKEYS = 0x0004;
				const int DLGC_HASSETSEL = 0x0008;
				const int DLGC_WANTCHARS = 0x0080;
				return new System.IntPtr((DLGC_WANTARROWS | DLGC_WANTTAB | DLGC_WANTALLKEYS | DLGC_HASSETSEL | DLGC_WANTCHARS));
			}
			return System.IntPtr.Zero;
		}
		/// <summary>
		/// Identical keyboard policy for the calendar panel's window.
		/// </summary>
		private System.IntPtr CalendarHwndSourceHook(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
		{
			const int WM_GETDLGCODE = 0x87;
			if (msg == WM_GETDLGCODE)
			{
				handled = true;
				const int DLGC_WANTARROWS = 0x0001;
				const int DLGC_WANTTAB = 0x0002;
				const int DLGC_WANTALLKEYS = 0x0004;
				const int DLGC_HASSETSEL = 0x0008;
				const int DLGC_WANTCHARS = 0x0080;
				return new System.IntPtr((DLGC_WANTARROWS | DLGC_WANTTAB | DLGC_WANTALLKEYS | DLGC_HASSETSEL | DLGC_WANTCHARS));
			}
			return System.IntPtr.Zero;
		}

		#endregion

		#region IMcNetChartCtrl Members

		/// <summary>
		/// Needs an existing chart and a non-null callback. Only a weak reference is stored, so the
		/// host must keep its own reference to the callback alive.
		/// </summary>
		public bool SetChartCallBack(McNetGanttChartCallBack callBack)
		{
			if (CheckChart() && callBack != null)
			{
				try
				{
					_wrChartCallBack.Target = callBack;
					return true;
				}
				catch (Exception ex)
				{
					Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
				}
			}
			return false;
		}

		/// <summary>
		/// Converts every job into a task, indexed by id, and converts each argument. It then pulls
		/// in any child tasks the host did not send before handing the list, the dictionary and the
		/// arguments to the view model. Duplicate job ids make Dictionary.Add throw, which is
		/// logged and gives false.
		/// </summary>
		public bool SetJobs(List<McNetScheduleJob> jobsList, List<McNetChartSetJobsArgs> netArgsList)
		{
			if (CheckChart() && jobsList != null && netArgsList != null)
			{
				try
				{
					List<Pelvira.Wpf.Controls.McGanttChart.Task> taskList =new 
						List<Pelvira.Wpf.Controls.McGanttChart.Task>(jobsList.Count);
					Dictionary<uint, Pelvira.Wpf.Controls.McGanttChart.Task> taskDict =
						new Dictionary<uint, Pelvira.Wpf.Controls.McGanttChart.Task>(jobsList.Count);
					List<Pelvira.Wpf.Controls.McGanttChart.GanttChartSetTasksArgs> argsList = 
						new List<Pelvira.Wpf.Controls.McGanttChart.GanttChartSetTasksArgs>();

                    foreach (McNetScheduleJob netJob in jobsList)
					{
						Pelvira.Wpf.Controls.McGanttChart.Task item = McGanttConverter.Convert(netJob);
						taskList.Add(item);
						taskDict.Add(item.Id, item);
					}

					foreach (McNetChartSetJobsArgs netArgs in netArgsList)
					{
						argsList.Add(McGanttConverter.Convert(netArgs));
					}

					// Only the top-level tasks go into taskList; children fetched by uploadJobs
					// are added to taskDict alone.
					foreach (Pelvira.Wpf.Controls.McGanttChart.Task item in taskList)
					{
						uploadJobs(item, taskDict);
					}
					return _chartViewModel.SetTasks(taskList, taskDict, argsList);

				}
				catch (Exception ex)
				{
					Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
				}
			}
			return false;
		}

		/// <summary>
		/// Walks the ChildrenIds of a task. Each child id absent from the dictionary is requested
		/// from the host via GetJobData, converted, added and then walked in turn. Because a child
		/// is added before recursion, an id seen twice is never fetched again, which also ends
		/// cyclic references. Fetching needs the chart callback to be set; without it the call
		/// throws and SetJobs returns false.
		/// </summary>
		private void uploadJobs(Pelvira.Wpf.Controls.McGanttChart.Task task,
			Dictionary<uint, Pelvira.Wpf.Controls.McGanttChart.Task> taskDictionary)
		{
			if (task == null || taskDictionary == null) return;

			foreach (uint item in task.ChildrenIds)
			{
				if (!taskDictionary.ContainsKey(item))
				{
					McNetScheduleJob netJob = ChartCallBack().GetJobData(item);
					if (netJob != null)
					{
						Pelvira.Wpf.Controls.McGanttChart.Task childTask =
							McGanttConverter.Convert(netJob);

						taskDictionary.Add(childTask.Id, childTask);
						uploadJobs(childTask, taskDictionary);
					}
				}
			}
		}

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
					Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
				}
			}
			return false;
		}

		public bool ChangeJobData(McNetScheduleJob job)
		{
			if (CheckChart() && job != null)
			{
				try
				{
					return _chartViewModel.ChangeTask(McGanttConverter.Convert(job));
				}
				catch (Exception ex)
				{
					Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
				}
			}
			return false;
		}

		public bool SelectJobs(List<uint> idSelectTaskList)
		{
			if (CheckChart() && idSelectTaskList != null)
			{
				try
				{
					return _chartViewModel.SelectTasks(idSelectTaskList);
				}
				catch (Exception ex)
				{
					Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
				}
			}
			return false;
		}

		/// <summary>
		/// On failure netDurationType stays Days. The out duration holds whatever the helper wrote,
		/// or 1.0 if the helper threw. The helper's unit type is assigned directly to the Net unit,
		/// so the two types convert implicitly.
		/// </summary>
		public bool ParseDurationString(string durationString, out double duration, out McNetGanttJobDurationType netDurationType)
		{
			duration = 1.0;
			netDurationType = McNetGanttJobDurationType.Days;

			try
			{
				GTaskDurationType duranionUnit;

				if (Pelvira.Wpf.Controls.McGanttChart.ScheduleDurationHelper.Instance.ParseDurationString(durationString, 
					out duration, out duranionUnit))
				{
					netDurationType = duranionUnit;
					return true;
				}
			}
			catch (Exception ex)
			{
				Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
			}
			
			return false;
		}
		/// <summary>
		/// Returns an empty string if formatting throws.
		/// </summary>
		public string GetDurationString(double duration, McNetGanttJobDurationType durationType)
		{
			try
			{
				return Pelvira.Wpf.Controls.McGanttChart.ScheduleDurationHelper.Instance.GetDurationString(duration, durationType);
			}
			catch (Exception ex)
			{
				Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
			}
			return string.Empty;

		}

		/// <summary>
		/// Does not check CheckChart: before the chart exists the null view model throws inside the
		/// try, so the result is an empty array.
		/// </summary>
		public DateTime[] GetNonWorkingDays(DateTime start, DateTime finish, McNetGanttJobDurationType durationType)
		{
			try
			{
				return _chartViewModel.GetNonWorkingDays(start, finish, durationType);
			}
			catch (Exception ex)
			{
				Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
			}
			return new DateTime[0];
		}

		/// <summary>
		/// The host's scroll state is converted and applied to the view. Scrolling done by the user
		/// comes back through CallBackChartOnItemScrollChanged.
		/// </summary>
		public bool InitScroll(McNetScrollInfo scrollInfo)
		{
			if (CheckChart() && scrollInfo != null)
			{
				try
				{
					_chartView.SetScroll(McGanttConverter.Convert(scrollInfo));
					return true;
				}
				catch (Exception ex)
				{
					Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
				}
			}
			return false;
		}

		/// <summary>
		/// Copies layout sizes onto the view and the row-scrolling flag onto the view model; needs
		/// a non-null param and an existing chart.
		/// </summary>
		public bool InitChart(McNetVisualChartParameters param)
		{
			if (CheckChart() && param != null)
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
					Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
				}
			}
			return false;
		}

		public bool SetProjectData(McNetScheduleProjectData projectData)
		{
			if (CheckChart() && projectData != null)
			{
				try
				{
					return _chartViewModel.SetProjectData(McGanttConverter.Convert(projectData));
				}
				catch (Exception ex)
				{
					Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
				}
			}
			return false;
		}

		/// <summary>
		/// Parses the host duration string and converts it against the chart's current calendar.
		/// The outputs keep their defaults whenever parsing fails or no chart exists.
		/// </summary>
		public bool ToMSPrjDuration(string pprDuration, out string msProjDuration, out int msProjDurationType)
		{
			msProjDuration = "PT8H0M0S";
			msProjDurationType = 7;

			double duration;
			McNetGanttJobDurationType netDurationType;
			if (ParseDurationString(pprDuration, out duration, out netDurationType) && CheckChart())
			{
				return ToMSPrjDuration(_chartViewModel.CurrentCalendar, duration, netDurationType, out msProjDuration, 
					out msProjDurationType);
			}
			return false;
		}

		/// <summary>
		/// Same as the overload above but with a caller-supplied calendar; it still requires the
		/// chart to exist because of the CheckChart test.
		/// </summary>
		public bool ToMSPrjDuration(McNetScheduleCalendar netCalendar, string pprDuration,
			out string msProjDuration, out int msProjDurationType)
		{
			msProjDuration = "PT8H0M0S";
			msProjDurationType = 7;

			double duration;
			McNetGanttJobDurationType netDurationType;
			if (ParseDurationString(pprDuration, out duration, out netDurationType) && CheckChart())
			{
				return ToMSPrjDuration(McGanttConverter.Convert(netCalendar), duration, netDurationType, out msProjDuration,
					out msProjDurationType);
			}
			return false;
		}

		/// <summary>
		/// Turns a duration into calendar hours, then into the PTnHnMnS form. The hours go through
		/// a TimeSpan, and Days * 24 is added back into the hour count. For example, 30.5 hours
		/// give 1 day, 6 h and 30 min, and the result is "PT30H30M0S". A null calendar or a
		/// negative duration leaves the defaults and returns false.
		/// </summary>
		private bool ToMSPrjDuration(Pelvira.Wpf.Controls.McGanttChart.Calendar calendar, double duration,
			McNetGanttJobDurationType netDurationType, out string msProjDuration, out int msProjDurationType)
		{
			msProjDuration = "PT8H0M0S";
			msProjDurationType = 7;

			if (calendar != null && duration >= 0.0)
			{
				GTaskDurationType pprDurationType = netDurationType;

				msProjDurationType = McGanttConverter.PPRToMSPrjDurationUnit(pprDurationType);

				TimeSpan ts = DateTime.MinValue.AddHours(
					Pelvira.Wpf.Controls.McGanttChart.McCalendarHelper.DurationToHours(calendar,
						duration, pprDurationType)) - DateTime.MinValue;

				msProjDuration = string.Format("PT{0}H{1}M{2}S", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds);
				return true;
			}
			return false;
		}

		/// <summary>
		/// String entry point for delay conversion; rejects a null calendar or an empty string
		/// before parsing.
		/// </summary>
		public bool ToMSPrjDependenceDelay(McNetScheduleCalendar activeCalendar, string pprDuration,
			out int msprjDelayDuration, out int msprjDelayDurationType)
		{
			msprjDelayDuration = 0;
			msprjDelayDurationType = 7;

			double duration;
			McNetGanttJobDurationType netDurationType;
			if (activeCalendar != null && !String.IsNullOrEmpty(pprDuration) && 
				ParseDurationString(pprDuration, out duration, out netDurationType))
			{
				return ToMSPrjDependenceDelay(activeCalendar, duration, netDurationType, out msprjDelayDuration,
					out msprjDelayDurationType);
			}
			return false;
		}

		/// <summary>
		/// The output unit is set from the input unit even when the method then returns false. The
		/// delay is converted to calendar hours and scaled by 600 with rounding; 2.5 hours become
		/// 1500. ToPPRDependenceDelay divides by the same 600.
		/// </summary>
		public bool ToMSPrjDependenceDelay(McNetScheduleCalendar activeCalendar, double pprDuration,
			McNetGanttJobDurationType pprDurationType, out int msprjDelayDuration, out int msprjDelayDurationType)
		{
			msprjDelayDuration = 0;
			GTaskDurationType pprDelayDurationType = pprDurationType;
		   msprjDelayDurationType =McGanttConverter.PPRToMSPrjDurationUnit(pprDelayDurationType);

			if (activeCalendar != null && pprDuration >= 0.0)
			{
				double delayHours = Pelvira.Wpf.Controls.McGanttChart.McCalendarHelper.DurationToHours(
					(GIMcCalendar)McGanttConverter.Convert(activeCalendar), pprDuration, pprDelayDurationType);
				msprjDelayDuration = (int)(Math.Round(delayHours * 600.0));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Inverse of ToMSPrjDuration. The outputs default to 1 day and its formatted string, and
		/// the unit comes from the MSPrj unit code. A null MSPrjDuration makes Regex.Match throw
		/// ArgumentNullException, which is not caught here.
		/// </summary>
		public bool ToPPRDuration(McNetScheduleCalendar netCalendar, string MSPrjDuration, int MSPrjDurationType, 
			out string netPPRDuration, out double netDuration, out McNetGanttJobDurationType netDurationType)
		{
			netDuration = 1.0;
			netDurationType = McNetGanttJobDurationType.Days;
			netPPRDuration = GetDurationString(netDuration, netDurationType);
			GTaskDurationType pprDurationType=McGanttConverter.MSPrjToPPRDurationType(MSPrjDurationType);

			// The pattern is not anchored, so it only requires a PTnHnMnS run somewhere in the
			// string. The parts are then cut at the first P-T, H, M and S positions.
			System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("PT\\d+H\\d+M\\d+S");
			bool res = reg.Match(MSPrjDuration).Success;
			if (res)
			{
				int indStart = MSPrjDuration.IndexOf("PT");
				int indH = MSPrjDuration.IndexOf("H");
				int indM = MSPrjDuration.IndexOf("M");
				int indS = MSPrjDuration.IndexOf("S");
				int h, m, s;
				// For "PT30H30M0S" the H, M and S positions are 4, 7 and 9, so the substrings are
				// "30", "30" and "0", and hour becomes 30.5.
				if (int.TryParse(MSPrjDuration.Substring(indStart + 2, indH - indStart - 2), out h) &&
					int.TryParse(MSPrjDuration.Substring(indH + 1, indM - indH - 1), out m) &&
					int.TryParse(MSPrjDuration.Substring(indM + 1, indS - indM - 1), out s))
				{
					double hour = h + m / 60.0 + s / 3600.0;
					netDurationType = pprDurationType;
					netDuration = Pelvira.Wpf.Controls.McGanttChart.McCalendarHelper.HoursToDuration(
						McGanttConverter.Convert(netCalendar), hour, pprDurationType);
					netPPRDuration = GetDurationString(netDuration, netDurationType);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reverses ToMSPrjDependenceDelay: 4800 becomes 8 hours, then a duration in the unit
		/// mapped from msPrjDurationType on the given calendar. A negative duration or a unit code
		/// of zero or less keeps the 0-day default.
		/// </summary>
		public bool ToPPRDependenceDelay(McNetScheduleCalendar activeCalendar, int msPrjDuration, int msPrjDurationType,
			out string pprDurationStr, out double pprDuration,
			out McNetGanttJobDurationType pprDurationType)
		{
			pprDuration = 0.0;
			pprDurationType = McNetGanttJobDurationType.Days;
			pprDurationStr = GetDurationString(pprDuration, pprDurationType);
			if (activeCalendar != null && msPrjDuration >= 0 && msPrjDurationType > 0)
			{
				GTaskDurationType ppsDurationType = McGanttConverter.MSPrjToPPRDurationType(msPrjDurationType);
				pprDurationType = ppsDurationType;
				double hours =  msPrjDuration / 600.0;

				pprDuration = Pelvira.Wpf.Controls.McGanttChart.McCalendarHelper.HoursToDuration(
					McGanttConverter.Convert(activeCalendar), hours, ppsDurationType);
				pprDurationStr = GetDurationString(pprDuration, pprDurationType);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Expands one recurrence rule into concrete dates according to param.Type. Each date
		/// becomes a Day that carries the rule's Name and the converted time periods, and the days
		/// are converted back to the Net type. Types that add no dates give an empty list.
		/// </summary>
		public List<McNetScheduleWeekDay> ToPPRDays(McNetScheduleConvertDayParameters param)
		{
			List<Pelvira.Wpf.Controls.McGanttChart.Day> days = new List<Pelvira.Wpf.Controls.McGanttChart.Day>();
			List<Pelvira.Wpf.Controls.McGanttChart.TimePeriod> times = new List<Pelvira.Wpf.Controls.McGanttChart.TimePeriod>();

			foreach (McNetSchedulePeriod item in param.Periods)
			{
				times.Add(McGanttConverter.Convert(item));
			}

			List<DateTime> dates = new List<DateTime>();
			
			// param.Month is zero-based, hence Month + 1. Loops that step by Period need Period of
			// at least 1, otherwise the loop variable never advances.
			switch (param.Type)
			{
			// Type 1 is a single day: FromDate with its time of day dropped.
			case 1:
				dates.Add(param.FromDate.Date);
				break;
			// Type 2 is yearly on a fixed month and day; the day is clamped to the month's length.
			// MonthDay 31 with Month 1 in 2023 gives 28 February. Years run from FromDate's year
			// while January 1 is not past ToDate, and only dates inside the range are kept.
			case 2:
				for (DateTime year = new DateTime(param.FromDate.Year, 1, 1); year <= param.ToDate; year = year.AddMonths(12))
				{
					DateTime d = new DateTime(year.Year, param.Month + 1, Math.Min(param.MonthDay, DateTime.DaysInMonth(year.Year, param.Month + 1)));
					if (d >= param.FromDate && d <= param.ToDate)
					{
						dates.Add(d);
					}
				}
				break;
			// Type 3 is yearly on a day chosen within the month by GetDayInMonth from MonthItem
			// and MonthPosition, with the same year loop and range filter as type 2.
			case 3:
				for (DateTime year = new DateTime(param.FromDate.Year, 1, 1); year <= param.ToDate; year = year.AddMonths(12))
				{
					DateTime d = new DateTime(year.Year, param.Month + 1, 1);
					DateTime daytime = new DateTime(year.Year, param.Month + 1, McGanttConverter.GetDayInMonth(d, param.MonthItem, param.MonthPosition));
					if (daytime >= param.FromDate && daytime <= param.ToDate)
					{
						dates.Add(daytime);
					}
				}
				break;
			// Type 4 is every Period months on day MonthDay, starting from the first of FromDate's
			// month. Months too short for that day are skipped, not clamped: MonthDay 31 with
			// Period 1 skips April.
			case 4:
				for (DateTime d = new DateTime(param.FromDate.Year, param.FromDate.Month, 1);
					d <= param.ToDate; d = d.AddMonths(param.Period))
				{
					if (param.MonthDay > DateTime.DaysInMonth(d.Year, d.Month))
					{
						continue;
					}
					DateTime daytime = new DateTime(d.Year, d.Month, param.MonthDay);
					if (daytime >= param.FromDate && daytime <= param.ToDate)
					{
						dates.Add(daytime);
					}
				}
				break;
			// Type 5 is every Period months on the day GetDayInMonth picks, starting from the
			// first of FromDate's month.
			case 5:
				for (DateTime d = new DateTime(param.FromDate.Year, param.FromDate.Month, 1);
					d <= param.ToDate; d = d.AddMonths(param.Period))
				{
					DateTime daytime = new DateTime(d.Year, d.Month, McGanttConverter.GetDayInMonth(d, param.MonthItem, param.MonthPosition));
					if (daytime >= param.FromDate && daytime <= param.ToDate)
					{
						dates.Add(daytime);
					}
				}
				break;
			// Type 6 is weekly. Days are tested one by one against DaysOfWeek. After a Sunday the
			// loop jumps (Period - 1) * 7 + 1 days, so weeks run Monday to Sunday. With Period 2,
			// a Sunday moves 8 days ahead to the Monday of the week after next. Dates keep
			// FromDate's time of day.
			case 6:
				for (DateTime d = param.FromDate; d <= param.ToDate; )
				{
					if (McGanttConverter.IsEnterInDaysOfWeek(param.DaysOfWeek, d.DayOfWeek))
					{
						dates.Add(d);
					}
					if (d.DayOfWeek == DayOfWeek.Sunday)
					{
						d = d.AddDays((param.Period - 1) * 7 + 1);
					}
					else
					{
						d = d.AddDays(1);
					}
				}
				break;
			// Type 7 is every Period days from FromDate, keeping its time of day.
			case 7:
				for (DateTime d = param.FromDate; d <= param.ToDate; d = d.AddDays(param.Period))
				{
					dates.Add(d);
				}
				break;
			case 8:
				break;
			case 9:
				break;
			default:
				break;
			}
			foreach (DateTime item in dates)
			{
				days.Add(new Pelvira.Wpf.Controls.McGanttChart.Day(param.Name, item, times));
			}

			List<McNetScheduleWeekDay> netDays = new List<McNetScheduleWeekDay>();
			foreach (Pelvira.Wpf.Controls.McGanttChart.Day item in days)
			{
				netDays.Add(McGanttConverter.Convert(item));
			}

			return netDays;
		}

		/// <summary>
		/// Unlike SetChartCallBack it accepts null, which clears the calendar callback; it only
		/// needs the panel and its window to exist.
		/// </summary>
		public bool SetCalendarCallBack(McNetCalendarPanelCallBack callBack)
		{
			if (_calendar != null && _calendarWindow != null)
			{
				_wrCalendarCallBack.Target = callBack;
				return true;
			}
			return false;
		}

	    public bool SetCalendar(McNetScheduleCalendar netCalendar)
	    {
	        return false;
	    }

		/// <summary>
		/// Explicit interface implementation that forwards to the public SelectJobs.
		/// </summary>
		bool IWpfNetChartCtrl.SelectJobs(List<uint> iSelectedList)
		{
			return SelectJobs(iSelectedList);
		}

		/// <summary>
		/// Start, finish, delay, duration and calendar changes all send the whole converted task.
		/// Completion sends only the id and the new value, and the scheduled sign sends only the
		/// id. Any other change type is ignored.
		/// </summary>
		private void CallBackChartOnTaskChanged(object sender, 
			Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewTaskChangedEventArgs e)
		{
			if (ChartCallBack() !=null)
			{
				switch (e.ChangedType)
				{
				case Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewTaskChangedType.TaskStartChanged:
				case Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewTaskChangedType.TaskFinishChanged:
				case Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewTaskChangedType.TaskDelayChanged:
				case Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewTaskChangedType.TaskDurationChanged:
				case Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewTaskChangedType.TaskCalendarChanged:
					ChartCallBack().OnJobPositionChanged(McGanttConverter.Convert(e.Task));
					break;
				case Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewTaskChangedType.TaskCompletionChanged:
					ChartCallBack().OnJobCompletedChanged(e.Task.Id, e.Task.Completed);
					break;
				case Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewTaskChangedType.TaskScheduledSign:
					ChartCallBack().OnJobScheduleDone(e.Task.Id);
					break;
				default:
					break;
				}
			}
		}
		/// <summary>
		/// Creation, removal and delay change each build the dependence from the same event fields
		/// and differ only in which callback method receives it.
		/// </summary>
		private void CallBackChartOnDependenceChanged(object sender, 
			Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewDependenceChangedEventArgs e)
		{
			if (ChartCallBack() != null)
			{
				switch (e.ChangedType)
				{
				case Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewDependenceChangedType.DependenceCreation:
					ChartCallBack().OnJobsDependenceCreated(
						new McNetScheduleDepend(e.FromId, e.ToId, e.DependenceType, e.Duration, e.DurationUnit));
					break;
				case Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewDependenceChangedType.DependenceKillement:
					ChartCallBack().OnJobsDependenceRemoved(
						new McNetScheduleDepend(e.FromId, e.ToId, e.DependenceType, e.Duration, e.DurationUnit));
					break;
				case Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewDependenceChangedType.DependenceDelayChanged:
					ChartCallBack().OnChartDependenceDelayChanged(
						new McNetScheduleDepend(e.FromId, e.ToId, e.DependenceType, e.Duration, e.DurationUnit));
					break;
				default:
					break;
				}
			}
		}
		private void CallBackChartOnItemScrollChanged(object sender, 
			Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewItemScrollChangedEventArgs e)
		{
			if (ChartCallBack() != null)
			{
				ChartCallBack().OnScrollChanged(e.TopItemIndex);
			}
		}

		/// <summary>
		/// The duration helper's scale is updated before the callback check, so it follows the
		/// chart even when no callback is set.
		/// </summary>
		private void CallBackOnGanttChartChartScaleTypeChanged(object sender, 
			Pelvira.Wpf.Controls.McGanttChart.GanttChartScaleTypeChangedEventArgs e)
		{
			Pelvira.Wpf.Controls.McGanttChart.ScheduleDurationHelper.Instance.SetCurrentScale(e.ScaleType);
			if (ChartCallBack() != null && e != null)
			{
				ChartCallBack().OnChartScaleTypeChanged(e.ScaleType);
			}
		}

		/// <summary>
		/// Only Add and Remove are forwarded; other collection actions are ignored. Added calendars
		/// are sent whole after conversion, removed ones only by name, and items that are not
		/// Calendar objects are skipped.
		/// </summary>
		private void CallBackOnCalendarCollectionChanged(object sender, 
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (ChartCallBack() != null)
			{
				switch (e.Action)
				{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					foreach (var item in e.NewItems)
					{
						McNetScheduleCalendar cal = McGanttConverter.Convert(item as Pelvira.Wpf.Controls.McGanttChart.Calendar);
						if (cal != null)
						{
							ChartCallBack().OnChartCalendarAdded(cal);
						}
					}
					break;
				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					foreach (var item in e.OldItems)
					{
						Pelvira.Wpf.Controls.McGanttChart.Calendar cal = item as Pelvira.Wpf.Controls.McGanttChart.Calendar;
						if (cal != null)
						{
							ChartCallBack().OnChartCalendarRemoved(cal.Name);
						}
					}
					break;
				default:
					break;
				}
			}
		}
		/// <summary>
		/// Finds the calendar with the same name, compared ordinally, among the view model's
		/// calendars and makes it current in the calendar panel and the duration helper. If no name
		/// matches, null is passed to both.
		/// </summary>
		private void CallBackOnCurrentCalendarChanged(object sender, 
			Pelvira.Wpf.Controls.McGanttChart.CalendarChangedEventArgs e)
		{
			if (CheckChart() && _ganttChartAndCalendarPanelAssociated && e != null && e.Calendar != null)
			{
				Pelvira.Wpf.Controls.McGanttChart.Calendar findCalendarInPanel = _chartViewModel.Calendars.
					FirstOrDefault(item => string.CompareOrdinal(item.Name, e.Calendar.Name) == 0);

				if (_calendar != null)
					_calendar.SetCalendar(findCalendarInPanel);

				Pelvira.Wpf.Controls.McGanttChart.ScheduleDurationHelper.Instance.SetCalendar(findCalendarInPanel);
			}
		}

		
		/// <summary>
		/// The ids reach the host only if the event's collection is a List&lt;uint&gt;; any other
		/// collection type makes the cast yield null.
		/// </summary>
		private void CallBackOnGanttChartSelectTasksChanged(object sender, 
			Pelvira.Wpf.Controls.McGanttChart.GanttChartPanelViewSelectedItemIdsChangedEventArgs e)
		{
			if (ChartCallBack() != null)
			{
				ChartCallBack().OnSelectedTasksChanged(e.SelectedTasksIds as List<uint>);
			}
		}
		private void CallBackOnGanttChartCurrentVariantChanged(object sender, 
			Pelvira.Wpf.Controls.McGanttChart.GanttChartVariantChangedEventArgs e)
		{
			if (ChartCallBack() != null && e.Variant != null)
			{
				ChartCallBack().OnVariantSelectedChanged( e.Variant.Name );
			}
		}
		/// <summary>
		/// Unlike the other chart handlers, this one checks the callback per item, so a callback
		/// collected mid-loop stops the remaining notifications.
		/// </summary>
		private void CallbackOnVariantCollectionChanged(object sender, 
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
			case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
				foreach (var item in e.NewItems)
				{
					McNetScheduleVariant variant = McGanttConverter.Convert(item as Pelvira.Wpf.Controls.McGanttChart.ScheduleVariant);
					if (ChartCallBack() != null && variant != null)
					{
						ChartCallBack().OnVariantAdded(variant);
					}
				}
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
				foreach (var item in e.OldItems)
				{
					Pelvira.Wpf.Controls.McGanttChart.ScheduleVariant variant = item as Pelvira.Wpf.Controls.McGanttChart.ScheduleVariant;
					if (ChartCallBack() != null && variant != null)
					{
						ChartCallBack().OnVariantRemoved(variant.Name);
					}
				}
				break;
			default:
				break;
			}
		}
		/// <summary>
		/// The old name is passed together with the converted variant so the host can find a
		/// variant whose name has changed.
		/// </summary>
		private void CallBackOnVariantDataChanged(object sender, 
			Pelvira.Wpf.Controls.McGanttChart.VariantDataChangedEventArgs e)
		{
			if (ChartCallBack() != null)
			{
				ChartCallBack().OnVariantDataChanged(e.OldName, McGanttConverter.Convert(e.Variant));
			}
		}

		/// <summary>
		/// Goes to the calendar callback, not the chart callback, and passes OldName so the host
		/// can match a renamed calendar.
		/// </summary>
		private void CallBackOnCalendarDataChanged(object sender, 
			Pelvira.Wpf.Controls.McGanttChart.CalendarChangedEventArgs e)
		{
			if (CalendarCallBack() != null)
			{
				CalendarCallBack().OnCalendarDataChanged(e.Calendar.OldName, McGanttConverter.Convert(e.Calendar));
			}
		}

		private void CallBackOnCalendarInPanelDataChanged(object sender, Pelvira.Wpf.Controls.McGanttChart.CalendarChangedEventArgs e)
		{
			if (CalendarCallBack() != null)
			{
				CalendarCallBack().OnCalendarDataChanged(e.Calendar.Name, McGanttConverter.Convert(e.Calendar));
			}

			if (CheckChart() && _ganttChartAndCalendarPanelAssociated)
			{
				_chartViewModel.ChangeCalendarData(e.Calendar, e.TimePeriodsChanged);
				Pelvira.Wpf.Controls.McGanttChart.ScheduleDurationHelper.Instance.SetCalendar(e.Calendar);
			}
		}

		/// <summary>
		/// Edits made in the calendar panel are reported to the host, then applied to the chart and
		/// the duration helper. Every change type other than None and TimePeriodUpdated is passed
		/// on as a time-period change.
		/// </summary>
		private void CallBackOnMCCalendarPanelCalendarChanged(object sender,
			Pelvira.Wpf.Controls.McGanttChart.McCalendarPanelCalendarChangedEventArgs eventArgs)
		{
			if (CalendarCallBack() != null)
			{
				CalendarCallBack().OnCalendarDataChanged(eventArgs.Calendar.Name, McGanttConverter.Convert(eventArgs.Calendar));
			}

			if (CheckChart() && _ganttChartAndCalendarPanelAssociated)
			{
				bool timePeriodsChanged = eventArgs.ChangedType == Pelvira.Wpf.Controls.McGanttChart.McCalendarPanelCalendarChangedAction.None ||
					eventArgs.ChangedType == Pelvira.Wpf.Controls.McGanttChart.McCalendarPanelCalendarChangedAction.TimePeriodUpdated
					? false: true;

				_chartViewModel.ChangeCalendarData(eventArgs.Calendar, timePeriodsChanged);
				Pelvira.Wpf.Controls.McGanttChart.ScheduleDurationHelper.Instance.SetCalendar(eventArgs.Calendar);
			}
		}

		/// <summary>
		/// Forwards the view model's tree update without arguments.
		/// </summary>
		private void CallBackTreeUpdate(object sender, System.EventArgs e)
		{
			if (ChartCallBack() != null)
			{
				ChartCallBack().JobTreeUpdate();
			}
		}

		
		private void ChartDispatcherOnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs eventArgs)
		{
			Pelvira.AplicationServices.McContext.DebugOutputMessage(eventArgs.Exception);
		}
		private void CalendarDispatcherOnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs eventArgs)
		{
			Pelvira.AplicationServices.McContext.DebugOutputMessage(eventArgs.Exception);
		}

		/// <summary>
		/// Returns null when no callback is set or the referenced one has been collected; each
		/// caller checks for null before use.
		/// </summary>
		private McNetGanttChartCallBack ChartCallBack()
		{
			return _wrChartCallBack.Target as McNetGanttChartCallBack;
		}
		private McNetCalendarPanelCallBack CalendarCallBack()
		{
			return _wrCalendarCallBack.Target as McNetCalendarPanelCallBack;
		}
		
		/// <summary>
		/// Native windows are released only on the Dispose path. The disposed flag makes every
		/// later call a no-op, including the finalizer's.
		/// </summary>
		private void Cleanup(bool disposing)
		{
			if (!this.disposed)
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
			disposed = true;
		}

		/// <summary>
		/// True only between a successful CreateChartWindow and the next DestroyChartWindow, when
		/// the view, the view model and the window are all set.
		/// </summary>
		private bool CheckChart()
		{
			if (_chartView != null && _chartViewModel != null && _chartWindow != null)
			{
				return true;
			}
			return false;
		}
		private bool CheckCalendar()
		{
			if (_calendar != null && _calendarWindow != null)
			{
				return true;
			}
			return false;
		}		

		#endregion
	}
}
