using System.Windows;
using Pelvira.Wpf.Controls.McGanttChart;

namespace Pelvira.Wpf.Models
{
    /// <summary>
    /// A link on the chart's link canvas: its ends in content coordinates and its view.
    /// </summary>
    public class DependenceViewModel : IMcVirtualCanvasChild
    {
        private readonly DependenceView _view;
        private Point _startPoint;
        private Point _endPoint;

        public DependenceViewModel(Dependence dependence, Point startPoint, Point endPoint)
        {
            Dependence = dependence;
            _view = new DependenceView(dependence);
            SetNewGlobalPoints(startPoint, endPoint);
            Redraw();
        }

        public Dependence Dependence { get; private set; }

        /// <summary>Set while the link follows a dragged bar (redrawn on every move of it).</summary>
        public bool OnlyRedraw { get; set; }

        public UIElement Visual
        {
            get { return _view; }
        }

        public void SetNewGlobalPoints(Point startPoint, Point endPoint)
        {
            _startPoint = startPoint;
            _endPoint = endPoint;
        }

        public void Redraw()
        {
            _view.SetPoints(_startPoint, _endPoint);
        }
    }
}
