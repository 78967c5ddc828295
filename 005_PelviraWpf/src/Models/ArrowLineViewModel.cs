/*
 * Keeps the dashed line shown while a link is dragged. Callers store the drawing area's size and
 * the two end points, and only Redraw copies those points, each coordinate clamped into the area,
 * onto the WPF Line exposed as Visual.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Pelvira.Wpf.Controls.McGanttChart;

namespace Pelvira.Wpf.Models
{
    /// <summary>
    /// The arrow drawn while a link is dragged from a bar; its ends stay inside the drawing area.
    /// </summary>
    public class ArrowLineViewModel : IMcVirtualCanvasChild
    {
        private readonly Line _line;
        private double _width;
        private double _height;

        public ArrowLineViewModel(double width, double height)
        {
            _line = new Line { Stroke = Brushes.Black, StrokeThickness = 1, StrokeDashArray = new DoubleCollection { 2, 2 } };
            SetNewBound(width, height);
        }

        public Point StartPoint { get; private set; }

        public Point EndPoint { get; private set; }

        public UIElement Visual
        {
            get { return _line; }
        }

        public void SetNewBound(double width, double height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Only stores the ends; the line stays where it was until the next Redraw, so callers call
        /// Redraw after this and after SetNewBound.
        /// </summary>
        public void SetNewPoints(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public void Redraw()
        {
            _line.X1 = Clamp(StartPoint.X, _width);
            _line.Y1 = Clamp(StartPoint.Y, _height);
            _line.X2 = Clamp(EndPoint.X, _width);
            _line.Y2 = Clamp(EndPoint.Y, _height);
        }

        private static double Clamp(double value, double bound)
        {
            // With bound 500, -20 gives 0 and 700 gives 500; a negative bound gives 0.
            return Math.Max(0, Math.Min(value, bound));
        }
    }
}
