/*
 * One control that exposes both the chart and calendar interfaces, with a create and destroy call
 * for each window and a getter for each native handle; the bool results are marshalled as one
 * byte.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Pelvira.GanttChart
{
	/// <summary>
	/// Элемент управления, создающий окна диаграммы и календаря
	/// </summary>
	public interface IWpfNetBaseCtrl : IWpfNetChartCtrl, IWpfNetCalendarCtrl, IDisposable
	{
		[return: MarshalAs(UnmanagedType.U1)]
		bool CreateChartWindow(IWin32Window owner, int x, int y, int width, int height);
		void DestroyChartWindow();
		[return: MarshalAs(UnmanagedType.U1)]
		bool CreateCalendarWindow(IWin32Window owner, int x, int y, int width, int height);
		void DestroyCalendarWindow();
		IntPtr GetChartWindowHandle();
		IntPtr GetCalendarWindowHandle();
	}
}
