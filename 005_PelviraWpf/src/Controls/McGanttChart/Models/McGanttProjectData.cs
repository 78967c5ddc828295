using System.Collections.Generic;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// What the host hands the chart for a project: variants, calendars, the active variant and
    /// the scale.
    /// </summary>
    public class McGanttProjectData
    {
        public McGanttProjectData(List<ScheduleVariant> variants, List<Calendar> calendars, List<Calendar> defaultCalendars,
            string activeVariantName, ScaleType chartScaleType)
        {
            Variants = variants;
            Calendars = calendars;
            DefaultCalendars = defaultCalendars;
            ActiveVariantName = activeVariantName;
            ChartScaleType = chartScaleType;
        }

        public List<ScheduleVariant> Variants { get; private set; }

        public List<Calendar> Calendars { get; private set; }

        public List<Calendar> DefaultCalendars { get; private set; }

        public string ActiveVariantName { get; private set; }

        public ScaleType ChartScaleType { get; private set; }
    }
}
