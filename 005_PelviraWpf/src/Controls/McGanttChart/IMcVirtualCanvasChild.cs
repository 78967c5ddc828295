using System.Windows;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// An item that McVirtualCanvas shows: the view model keeps its visual and redraws it.
    /// </summary>
    public interface IMcVirtualCanvasChild
    {
        UIElement Visual { get; }
    }
}
