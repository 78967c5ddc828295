using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// The drawn link between two bars: a line from the source row along to the target's edge,
    /// then up or down onto the target bar with an arrow head.
    /// </summary>
    public class DependenceView : Canvas
    {
        private readonly Polyline _line;
        private readonly Polygon _head;

        public DependenceView(Dependence dependence)
        {
            Dependence = dependence;
            _line = new Polyline { Stroke = Brushes.Black, StrokeThickness = 1 };
            _head = new Polygon { Fill = Brushes.Black };
            Children.Add(_line);
            Children.Add(_head);
        }

        public Dependence Dependence { get; private set; }

        public void SetPoints(Point startPoint, Point endPoint)
        {
            var corner = new Point(endPoint.X, startPoint.Y);
            _line.Points = new PointCollection { startPoint, corner, endPoint };

            // The head points from the corner to the end (down or up onto the bar).
            double direction = endPoint.Y >= corner.Y ? -1 : 1;
            _head.Points = new PointCollection
            {
                endPoint,
                new Point(endPoint.X - 3, endPoint.Y + direction * 4),
                new Point(endPoint.X + 3, endPoint.Y + direction * 4)
            };
        }
    }
}
