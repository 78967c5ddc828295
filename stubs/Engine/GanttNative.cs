// Stand-in for the native Gantt chart and calendar panel objects of the engine: the opaque types
// behind the managed callbacks (McGanttChart_h.cpp.cs) and their release.
namespace Pelvira.GanttChart
{
    /// <summary>Native Gantt chart (opaque).</summary>
    internal struct McGanttChart { }

    /// <summary>Native calendar panel (opaque).</summary>
    internal struct McGanttCalendar { }

    public partial class McNetGanttChartCallBack
    {
        /// <summary>The wrapper holds no reference of the native chart (m_bAddRef stays false): it drops the pointer.</summary>
        internal unsafe void _mcs_dispose()
        {
            m_pNative = null;
        }
    }

    public partial class McNetCalendarPanelCallBack
    {
        /// <summary>As for the chart: the pointer is dropped.</summary>
        internal unsafe void _mcs_dispose()
        {
            m_pNative = null;
        }
    }
}
