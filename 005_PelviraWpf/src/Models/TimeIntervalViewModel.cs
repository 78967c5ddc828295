/*
 * Draws one non-working span as a grey rectangle of the given size at the given x, keeping the
 * DateTimePeriod it stands for.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Pelvira.Wpf.Controls.McGanttChart;

namespace Pelvira.Wpf.Models
{
    /// <summary>A shaded span of non-working time on the chart's background.</summary>
    public class TimeIntervalViewModel : IMcVirtualCanvasChild
    {
        private readonly Rectangle _rectangle;

        public TimeIntervalViewModel(double left, double width, double height, DateTimePeriod period)
        {
            Period = period;
            _rectangle = new Rectangle { Width = width, Height = height, Fill = Brushes.Gainsboro };
            // The top is never set, so inside a Canvas the rectangle starts at its top edge.
            Canvas.SetLeft(_rectangle, left);
        }

        public DateTimePeriod Period { get; private set; }

        public UIElement Visual
        {
            get { return _rectangle; }
        }
    }
}
