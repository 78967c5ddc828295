using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Pelvira.Wpf.Controls.McGanttChart;

namespace Pelvira.Wpf.Models
{
    /// <summary>The vertical line of the variant's start date on the chart's background.</summary>
    public class StartDateViewModel : IMcVirtualCanvasChild
    {
        private readonly Line _line;

        public StartDateViewModel(double left, double length)
        {
            _line = new Line { X1 = left, X2 = left, Y1 = 0, Y2 = length, Stroke = Brushes.Blue, StrokeThickness = 1 };
        }

        public UIElement Visual
        {
            get { return _line; }
        }
    }
}
