using System;
using System.Collections.Generic;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// A variant of the schedule: its start date, its links and the name of its calendar.
    /// </summary>
    public class ScheduleVariant
    {
        public ScheduleVariant(string name, DateTime date, List<Dependence> depends, string calendarName)
        {
            Name = name;
            Date = date;
            Depends = depends;
            CalendarName = calendarName;
        }

        public string Name { get; set; }

        public DateTime Date { get; set; }

        public List<Dependence> Depends { get; private set; }

        public string CalendarName { get; set; }
    }
}
