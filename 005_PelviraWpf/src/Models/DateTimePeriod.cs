using System;

namespace Pelvira.Wpf.Models
{
    /// <summary>A span of time between two dates.</summary>
    public class DateTimePeriod
    {
        public DateTime From { get; set; }

        public DateTime To { get; set; }
    }
}
