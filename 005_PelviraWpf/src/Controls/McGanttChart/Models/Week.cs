using System;
using System.Collections.Generic;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Working week of a calendar for a range of dates; the default week has no range.
    /// </summary>
    public class Week
    {
        public Week(DateTime from, DateTime to)
            : this(string.Empty, false, from, to, new List<Day>())
        {
        }

        public Week(string name, bool isDefault, DateTime from, DateTime to, IEnumerable<Day> days)
        {
            Name = name;
            IsDefault = isDefault;
            From = from;
            To = to;
            Days = new List<Day>(days);
        }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public List<Day> Days { get; private set; }
    }
}
