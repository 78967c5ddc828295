namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Unit of one timeline band, ordered from coarsest to finest.
    /// </summary>
    public enum TimelineType
    {
        Years,          // Года
        Quarters,       // Кварталы
        Months,         // Месяцы
        Weeks,          // Недели
        Days,           // Дни 
        Hours,          // Часы
    }
}
