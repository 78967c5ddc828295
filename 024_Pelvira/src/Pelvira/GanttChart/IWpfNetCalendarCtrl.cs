/*
 * Calendar control: sets a callback and a calendar, and each call reports success as a one-byte
 * bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelvira.GanttChart
{
	/// <summary>
	/// Элемент управления календарем
	/// </summary>
	public interface IWpfNetCalendarCtrl : IDisposable
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool SetCalendarCallBack(McNetCalendarPanelCallBack pCallBack);
		[return: MarshalAs(UnmanagedType.U1)]
		bool SetCalendar(McNetScheduleCalendar calendar);
	}
}
