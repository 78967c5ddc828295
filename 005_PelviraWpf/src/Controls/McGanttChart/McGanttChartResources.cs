namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Strings of the Gantt chart (the library's resources McGanttChart_*).
    /// </summary>
    public static class McGanttChartResources
    {
        public static string McGanttChart_Default
        {
            get { return Mapiwpf.Properties.Resources.ResourceManager.GetString("McGanttChart_Default"); }
        }

        public static string McGanttChart_Calendar
        {
            get { return Mapiwpf.Properties.Resources.ResourceManager.GetString("McGanttChart_Calendar"); }
        }
    }
}
