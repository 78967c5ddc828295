using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Pelvira.Wpf.Controls.McGanttChart;

namespace Pelvira.Wpf.Models
{
    /// <summary>
    /// The time axis of the chart for one scale type: the header's upper intervals (weeks,
    /// months, quarters or years) over the lower ones (days, weeks, months or quarters), each lower
    /// interval WidthTimelineInterval pixels wide, and the conversions between dates and x.
    /// </summary>
    public class Scale
    {
        private readonly TimelineType _upperType;
        private readonly TimelineType _lowerType;

        private Scale(ScaleType scaleType, double widthTimelineInterval)
        {
            ScaleType = scaleType;
            WidthTimelineInterval = widthTimelineInterval;
            Collection = new ObservableCollection<Timeline>();
            switch (scaleType)
            {
                case ScaleType.WeeksDays: _upperType = TimelineType.Weeks; _lowerType = TimelineType.Days; break;
                case ScaleType.MonthsWeeks: _upperType = TimelineType.Months; _lowerType = TimelineType.Weeks; break;
                case ScaleType.QuartersMonths: _upperType = TimelineType.Quarters; _lowerType = TimelineType.Months; break;
                default: _upperType = TimelineType.Years; _lowerType = TimelineType.Quarters; break;
            }
        }

        public static Scale GetScaleCollection(ScaleType scaleType, double widthTimelineInterval)
        {
            return new Scale(scaleType, widthTimelineInterval);
        }

        public ScaleType ScaleType { get; private set; }

        /// <summary>Width of one lower interval in pixels.</summary>
        public double WidthTimelineInterval { get; private set; }

        /// <summary>The header cells of both rows for the current range.</summary>
        public ObservableCollection<Timeline> Collection { get; private set; }

        public DateTime StartTimeline { get; private set; }

        public DateTime FinishTimeline { get; private set; }

        public double FullTimelineWidth
        {
            get { return DateTimeToDouble(FinishTimeline); }
        }

        /// <summary>The span shown when no task widens it: eight weeks, half a year, a year or three years.</summary>
        public TimeSpan DefaultDuration
        {
            get
            {
                switch (ScaleType)
                {
                    case ScaleType.WeeksDays: return TimeSpan.FromDays(56);
                    case ScaleType.MonthsWeeks: return TimeSpan.FromDays(183);
                    case ScaleType.QuartersMonths: return TimeSpan.FromDays(366);
                    default: return TimeSpan.FromDays(1096);
                }
            }
        }

        /// <summary>Room left before the first date: one upper interval of the scale.</summary>
        public static TimeSpan PrefixStartTimeline(ScaleType scaleType)
        {
            switch (scaleType)
            {
                case ScaleType.WeeksDays: return TimeSpan.FromDays(7);
                case ScaleType.MonthsWeeks: return TimeSpan.FromDays(31);
                case ScaleType.QuartersMonths: return TimeSpan.FromDays(92);
                default: return TimeSpan.FromDays(366);
            }
        }

        /// <summary>Room left after the last date, as before the first.</summary>
        public static TimeSpan PrefixFinishTimeline(ScaleType scaleType)
        {
            return PrefixStartTimeline(scaleType);
        }

        /// <summary>
        /// The range starts and ends on bounds of upper intervals; the header cells are rebuilt.
        /// </summary>
        public void SetTimelineRange(DateTime start, DateTime finish)
        {
            StartTimeline = Floor(_upperType, start);
            DateTime end = Floor(_upperType, finish);
            FinishTimeline = end < finish ? Step(_upperType, end, 1) : end;

            Collection.Clear();
            AddTimelines(_upperType);
            AddTimelines(_lowerType);
        }

        private void AddTimelines(TimelineType type)
        {
            for (DateTime from = StartTimeline; from < FinishTimeline; from = Step(type, from, 1))
            {
                DateTime to = Step(type, from, 1);
                double left = DateTimeToDouble(from);
                Collection.Add(new Timeline(type, from, to, left, DateTimeToDouble(to) - left, Label(type, from)));
            }
        }

        private static string Label(TimelineType type, DateTime date)
        {
            switch (type)
            {
                case TimelineType.Years: return date.Year.ToString(CultureInfo.CurrentCulture);
                case TimelineType.Quarters: return "Q" + ((date.Month - 1) / 3 + 1) + " " + date.Year;
                case TimelineType.Months: return date.ToString("MMM yyyy", CultureInfo.CurrentCulture);
                case TimelineType.Weeks: return date.ToString("d", CultureInfo.CurrentCulture);
                default: return date.Day.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>x of a date: whole lower intervals from the start of the range plus the part of the one it falls in.</summary>
        public double DateTimeToDouble(DateTime dateTime)
        {
            DateTime from = StartTimeline;
            double count = 0;
            while (dateTime < from)
            {
                from = Step(_lowerType, from, -1);
                count--;
            }
            DateTime to = Step(_lowerType, from, 1);
            while (dateTime >= to)
            {
                from = to;
                to = Step(_lowerType, from, 1);
                count++;
            }
            count += (double)(dateTime - from).Ticks / (to - from).Ticks;
            return count * WidthTimelineInterval;
        }

        public double GetLeftTask(Task task)
        {
            return DateTimeToDouble(task.Start);
        }

        public double GetWidthTask(Task task)
        {
            return DateTimeToDouble(task.Finish) - DateTimeToDouble(task.Start);
        }

        /// <summary>The date at x, the inverse of DateTimeToDouble.</summary>
        public DateTime DoubleToDateTime(double x)
        {
            double intervals = x / WidthTimelineInterval;
            double whole = Math.Floor(intervals);
            DateTime from = StartTimeline;
            for (double i = 0; i < whole; i++)
                from = Step(_lowerType, from, 1);
            for (double i = 0; i > whole; i--)
                from = Step(_lowerType, from, -1);
            DateTime to = Step(_lowerType, from, 1);
            return from.AddTicks((long)((to - from).Ticks * (intervals - whole)));
        }

        private static DateTime Floor(TimelineType type, DateTime date)
        {
            switch (type)
            {
                case TimelineType.Years: return new DateTime(date.Year, 1, 1);
                case TimelineType.Quarters: return new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1);
                case TimelineType.Months: return new DateTime(date.Year, date.Month, 1);
                case TimelineType.Weeks: return date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
                default: return date.Date;
            }
        }

        private static DateTime Step(TimelineType type, DateTime date, int count)
        {
            switch (type)
            {
                case TimelineType.Years: return date.AddYears(count);
                case TimelineType.Quarters: return date.AddMonths(3 * count);
                case TimelineType.Months: return date.AddMonths(count);
                case TimelineType.Weeks: return date.AddDays(7 * count);
                case TimelineType.Hours: return date.AddHours(count);
                default: return date.AddDays(count);
            }
        }
    }
}
