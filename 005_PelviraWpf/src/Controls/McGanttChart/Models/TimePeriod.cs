using System;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Working interval of a day: times of day from its start.
    /// </summary>
    public class TimePeriod
    {
        /// <summary>
        /// The date that times of day are counted from when they travel as DateTime values.
        /// </summary>
        public static readonly DateTime StartUnixDateTime = new DateTime(1970, 1, 1);

        public TimePeriod(TimeSpan from, TimeSpan to)
        {
            From = from;
            To = to;
        }

        public TimeSpan From { get; set; }

        public TimeSpan To { get; set; }

        public TimeSpan Duration
        {
            get { return To - From; }
        }
    }
}
