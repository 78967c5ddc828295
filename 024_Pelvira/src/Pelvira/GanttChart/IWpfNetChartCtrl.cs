/*
 * Gantt chart control contract: callers set a callback, load jobs, select and edit them, set
 * scroll, chart and project parameters, and convert durations and dependence delays between the
 * chart's own units and MS Project's integer type codes. Most methods return success as a bool
 * marshalled as one byte.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Pelvira.GanttChart
{
	/// <summary>
	/// Элемент управления диаграммой работ
	/// </summary>
	public interface IWpfNetChartCtrl : IDisposable
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool SetChartCallBack(McNetGanttChartCallBack pCallBack);
		[return: MarshalAs(UnmanagedType.U1)]
		bool SetJobs(List<McNetScheduleJob> jobsList, List<McNetChartSetJobsArgs> argList);
		[return: MarshalAs(UnmanagedType.U1)]
		bool Clear();
		[return: MarshalAs(UnmanagedType.U1)]
		bool ChangeJobData(McNetScheduleJob job);
		[return: MarshalAs(UnmanagedType.U1)]
		bool SelectJobs(List<uint> iSelectedList);
		/// <summary>
		/// Parses a duration string into a number and its unit type; GetDurationString below
		/// formats such a pair back into text.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool ParseDurationString(string durationString, out double duration, out McNetGanttJobDurationType durationType);
		string GetDurationString(double duration, McNetGanttJobDurationType durationType);
		/// <summary>
		/// Returns the non-working days between start and finish for the given unit type.
		/// </summary>
		DateTime[] GetNonWorkingDays(DateTime start, DateTime finish, McNetGanttJobDurationType durationType);
		[return: MarshalAs(UnmanagedType.U1)]
		bool InitScroll(McNetScrollInfo scrollInfo);
		[return: MarshalAs(UnmanagedType.U1)]
		bool InitChart(McNetVisualChartParameters chartInfo);
		[return: MarshalAs(UnmanagedType.U1)]
		bool SetProjectData(McNetScheduleProjectData projectData);
		/// <summary>
		/// Two overloads, with an active calendar or without one; both give MS Project duration
		/// text and an integer type code.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool ToMSPrjDuration(McNetScheduleCalendar activeCalendar, string pprDuration, out string msPrjDuration, out int msPrjDurationType);
		[return: MarshalAs(UnmanagedType.U1)]
		bool ToMSPrjDuration(string pprDuration, out string msPrjDuration, out int msPrjDurationType);
		[return: MarshalAs(UnmanagedType.U1)]
		bool ToMSPrjDependenceDelay(McNetScheduleCalendar activeCalendar, double pprDuration, McNetGanttJobDurationType pprDurationType, out int msPrjDuration, out int msPrjDurationType);
		[return: MarshalAs(UnmanagedType.U1)]
		bool ToMSPrjDependenceDelay(McNetScheduleCalendar activeCalendar, string pprDuration, out int msPrjDuration, out int msPrjDurationType);
		/// <summary>
		/// The reverse conversions from MS Project values return the duration as text, as a number
		/// and as a unit type at once.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool ToPPRDuration(McNetScheduleCalendar activeCalendar, string msPrjDuration, int msPrjDurationType, out string pprDurationStr, out double pprDuration, out McNetGanttJobDurationType pprDurationType);
		[return: MarshalAs(UnmanagedType.U1)]
		bool ToPPRDependenceDelay(McNetScheduleCalendar activeCalendar, int msPrjDuration, int msPrjDurationType, out string pprDurationStr, out double pprDuration, out McNetGanttJobDurationType pprDurationType);
		List<McNetScheduleWeekDay> ToPPRDays(McNetScheduleConvertDayParameters @params);
	}
}
