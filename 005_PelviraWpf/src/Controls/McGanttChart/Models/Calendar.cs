using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Working calendar of a schedule: its weeks, its dated exception days and the lengths of the
    /// working day, week and month in hours and days.
    /// </summary>
    public class Calendar : ICloneable
    {
        private string _name;

        public Calendar()
            : this(string.Empty, new List<Week>(), new List<Day>())
        {
        }

        public Calendar(string name, IEnumerable<Week> weeks, IEnumerable<Day> days)
        {
            _name = name;
            OldName = name;
            Weeks = new List<Week>(weeks);
            Days = new List<Day>(days);
        }

        /// <summary>
        /// Setting a name keeps the one before in OldName, so the host can find the calendar it
        /// knows under the old name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                OldName = _name;
                _name = value;
            }
        }

        public string OldName { get; private set; }

        public List<Week> Weeks { get; private set; }

        public List<Day> Days { get; private set; }

        public int HoursInDay { get; set; }

        public int DaysInWeek { get; set; }

        public int DaysInMonth { get; set; }

        /// <summary>
        /// A deep copy: weeks, days and periods are new objects.
        /// </summary>
        public object Clone()
        {
            return new Calendar(Name, Weeks.Select(CloneWeek), Days.Select(CloneDay))
            {
                HoursInDay = HoursInDay,
                DaysInWeek = DaysInWeek,
                DaysInMonth = DaysInMonth
            };
        }

        private static Week CloneWeek(Week week)
        {
            return new Week(week.Name, week.IsDefault, week.From, week.To, week.Days.Select(CloneDay));
        }

        private static Day CloneDay(Day day)
        {
            return new Day(day.Name, day.DayOfWeek, day.Date,
                day.TimePeriods.Select(period => new TimePeriod(period.From, period.To)).ToList());
        }
    }
}
