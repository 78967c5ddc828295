/*
 * Builds the non-working spans between two dates by walking whole days and emitting the gaps
 * before, between and after each day's working periods taken from McCalendarDictionary. Add drops
 * empty gaps and extends the previous span when a gap starts exactly where it ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Wpf.Models
{
    /// <summary>
    /// The non-working time of a calendar: the gaps between the working periods of the days,
    /// joined across midnight (a weekend is one span).
    /// </summary>
    public class NonWorkDateTimePeriodCollection
    {
        private readonly McCalendarDictionary _calendarDictionary;

        public NonWorkDateTimePeriodCollection(McCalendarDictionary calendarDictionary)
        {
            _calendarDictionary = calendarDictionary;
        }

        public IEnumerable<DateTimePeriod> GetRange(DateTime start, DateTime finish)
        {
            var periods = new List<DateTimePeriod>();
            // Days start at midnight of start and run while day < finish, so the last day is
            // covered whole and spans may reach past finish.
            for (DateTime day = start.Date; day < finish; day = day.AddDays(1))
            {
                DateTime free = day;
                foreach (var period in _calendarDictionary.GetTimePeriods(day).OrderBy(item => item.From))
                {
                    Add(periods, free, day + period.From);
                    free = day + period.To;
                }
                Add(periods, free, day.AddDays(1));
            }
            return periods;
        }

        private static void Add(List<DateTimePeriod> periods, DateTime from, DateTime to)
        {
            if (to <= from)
                return;
            DateTimePeriod last = periods.LastOrDefault();
            // Example: work ends Friday 17:00 and Saturday has no periods, so Friday 17:00–24:00
            // and Saturday 00:00–24:00 become one span.
            if (last != null && last.To == from)
                last.To = to;
            else
                periods.Add(new DateTimePeriod { From = from, To = to });
        }
    }
}
