using System;
using System.Collections.Generic;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// A day of a week (by its day of week) or a dated exception of a calendar, with its working
    /// periods; a day without periods is a day off.
    /// </summary>
    public class Day
    {
        public Day(DayOfWeek dayOfWeek, List<TimePeriod> timePeriods)
            : this(string.Empty, dayOfWeek, DateTime.MinValue, timePeriods)
        {
        }

        public Day(string name, DateTime date, List<TimePeriod> timePeriods)
            : this(name, date.DayOfWeek, date, timePeriods)
        {
        }

        public Day(string name, DayOfWeek dayOfWeek, DateTime date, List<TimePeriod> timePeriods)
        {
            Name = name;
            DayOfWeek = dayOfWeek;
            Date = date;
            TimePeriods = timePeriods;
        }

        public string Name { get; set; }

        public DayOfWeek DayOfWeek { get; set; }

        public DateTime Date { get; set; }

        public List<TimePeriod> TimePeriods { get; private set; }
    }
}
