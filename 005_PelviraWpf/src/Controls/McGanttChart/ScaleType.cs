namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Each value pairs a coarse upper band with a finer lower band on the chart header.
    /// </summary>
    public enum ScaleType
    {
        WeeksDays,      // недели / дни
        MonthsWeeks,    // месяцы / недели
        QuartersMonths, // кварталы / месяцы
        YearsQuarters,  // годы / кварталы
    }
}
