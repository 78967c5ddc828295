using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Wpf.Controls.McGanttChart;

namespace Pelvira.Wpf.Models
{
    /// <summary>
    /// The working periods of each date by a calendar: a dated exception day first, else the
    /// day of the week that covers the date, else the day of the default week.
    /// </summary>
    public class McCalendarDictionary
    {
        private readonly Calendar _calendar;

        public McCalendarDictionary(Calendar calendar)
        {
            _calendar = calendar;
        }

        public IList<TimePeriod> GetTimePeriods(DateTime date)
        {
            Day day = _calendar.Days.FirstOrDefault(item => item.Date.Date == date.Date);
            if (day == null)
            {
                Week week = _calendar.Weeks.FirstOrDefault(item => !item.IsDefault && item.From.Date <= date.Date && date.Date <= item.To.Date)
                            ?? _calendar.Weeks.FirstOrDefault(item => item.IsDefault);
                if (week != null)
                    day = week.Days.FirstOrDefault(item => item.DayOfWeek == date.DayOfWeek);
            }
            return day != null ? day.TimePeriods : new List<TimePeriod>();
        }
    }
}
