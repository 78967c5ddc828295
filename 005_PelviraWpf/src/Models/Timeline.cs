using System;
using Pelvira.Wpf.Controls.McGanttChart;

namespace Pelvira.Wpf.Models
{
    /// <summary>
    /// One cell of the chart header: an interval of the timeline (a day, week, month, quarter or
    /// year), where it stands in pixels and its label.
    /// </summary>
    public class Timeline
    {
        public Timeline(TimelineType type, DateTime start, DateTime finish, double left, double width, string name)
        {
            Type = type;
            Start = start;
            Finish = finish;
            Left = left;
            Width = width;
            Name = name;
        }

        public TimelineType Type { get; private set; }

        public DateTime Start { get; private set; }

        public DateTime Finish { get; private set; }

        public double Left { get; private set; }

        public double Width { get; private set; }

        public string Name { get; private set; }
    }
}
