namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Duration arithmetic of a calendar: a duration in a unit against hours. Astronomical units
    /// are clock time; working (Norma) days, weeks and months are as long as the calendar's
    /// working day (HoursInDay), week (DaysInWeek days) and month (DaysInMonth days).
    /// </summary>
    public static class McCalendarHelper
    {
        public static double DurationToHours(Calendar calendar, double duration, TaskDurationType durationType)
        {
            return duration * HoursInUnit(calendar, durationType);
        }

        public static double HoursToDuration(Calendar calendar, double hours, TaskDurationType durationType)
        {
            return hours / HoursInUnit(calendar, durationType);
        }

        private static double HoursInUnit(Calendar calendar, TaskDurationType durationType)
        {
            switch (durationType)
            {
                case TaskDurationType.AstroSecond:
                case TaskDurationType.NormaSecond:
                    return 1.0 / 3600.0;
                case TaskDurationType.AstroMinute:
                case TaskDurationType.NormaMinute:
                    return 1.0 / 60.0;
                case TaskDurationType.AstroDay:
                    return 24.0;
                case TaskDurationType.AstroWeek:
                    return 24.0 * 7.0;
                case TaskDurationType.NormaDay:
                    return calendar.HoursInDay;
                case TaskDurationType.NormaWeek:
                    return calendar.HoursInDay * calendar.DaysInWeek;
                case TaskDurationType.NormaMonth:
                    return calendar.HoursInDay * calendar.DaysInMonth;
                case TaskDurationType.NormaQuarter:
                    return calendar.HoursInDay * calendar.DaysInMonth * 3.0;
                case TaskDurationType.NormaYear:
                    return calendar.HoursInDay * calendar.DaysInMonth * 12.0;
                default:
                    return 1.0;
            }
        }
    }
}
