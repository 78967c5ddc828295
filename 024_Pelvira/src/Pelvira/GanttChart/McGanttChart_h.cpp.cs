/*
 * Declares managed callback wrappers for a Gantt chart and for its calendar panel, along with a
 * plain bag of scroll values. Each wrapper stores the raw native pointer given to its constructor
 * and starts with m_bAddRef false. Dispose, whether it is called directly or with the disposing
 * flag, ends in _mcs_dispose, and finalization is then suppressed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Microsoft.VisualC;

namespace Pelvira.GanttChart {
/// <summary>
/// Seven scroll fields, each starting at zero; the setters store values as given, with no range
/// checks between nMin, nMax, nPos or nPage.
/// </summary>
public class McNetScrollInfo {
private uint _cbSize = 0;
public uint cbSize { get { return _cbSize; } set { _cbSize = value; } }
private uint _fMask = 0;
public uint fMask { get { return _fMask; } set { _fMask = value; } }
private int _nMin = 0;
public int nMin { get { return _nMin; } set { _nMin = value; } }
private int _nMax = 0;
public int nMax { get { return _nMax; } set { _nMax = value; } }
private uint _nPage = 0;
public uint nPage { get { return _nPage; } set { _nPage = value; } }
private int _nPos = 0;
public int nPos { get { return _nPos; } set { _nPos = value; } }
private int _nTrackPos = 0;
public int nTrackPos { get { return _nTrackPos; } set { _nTrackPos = value; } }
};
//
// Диаграмма Ганта
//
public partial class McNetGanttChartCallBack : IDisposable {
unsafe internal McGanttChart* m_pNative;
internal bool m_bAddRef;
/// <summary>
/// Keeps the pointer as given, with no null check; m_bAddRef starts false, so the constructor
/// itself records no added reference.
/// </summary>
internal unsafe McNetGanttChartCallBack(McGanttChart *pNative) {
m_pNative = pNative;
m_bAddRef = false;
}
[HandleProcessCorruptedStateExceptions]
protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
// The disposing flag is not passed on, so direct disposal and any other route run the same
// _mcs_dispose.
this._mcs_dispose();
}
public void Dispose() {
Dispose(true);
// Dispose(true) has already run the cleanup, so the GC is told to skip finalization for this
// instance.
System.GC.SuppressFinalize(this);
}
}
//
// Панель календаря
//
public partial class McNetCalendarPanelCallBack : IDisposable {
unsafe internal McGanttCalendar* m_pNative;
internal bool m_bAddRef;
/// <summary>
/// Follows the same rule as the chart wrapper: the calendar pointer is stored unchecked and
/// m_bAddRef starts false.
/// </summary>
internal unsafe McNetCalendarPanelCallBack(McGanttCalendar *pNative) {
m_pNative = pNative;
m_bAddRef = false;
}
[HandleProcessCorruptedStateExceptions]
protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
this._mcs_dispose();
}
public void Dispose() {
Dispose(true);
System.GC.SuppressFinalize(this);
}
}
}
