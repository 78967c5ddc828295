using System.Collections.Generic;
using Pelvira.GanttChart;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// What the user did to the jobs that the host sends again (McNetChartSetJobsArgs).
    /// </summary>
    public class GanttChartSetTasksArgs
    {
        public McNetGanttSetJobsAction ActionType { get; set; }

        public bool ScheduleCalculate { get; set; }

        public uint ActionId { get; set; }

        public uint ParentId { get; set; }

        public uint GrandParentId { get; set; }

        public List<uint> SelectedIds { get; set; }
    }
}
