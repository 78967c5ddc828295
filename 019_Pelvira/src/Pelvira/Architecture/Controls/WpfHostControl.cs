using System.Windows;
using System.Windows.Forms.Integration;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// A WinForms control that hosts a WPF element of its own, made with it (for panels of the
    /// host's side bar and WinForms windows).
    /// </summary>
    internal class WpfHostControl<T> : ElementHost where T : UIElement, new()
    {
        public WpfHostControl()
        {
            Child = new T();
        }

        public T GetWpfElement()
        {
            return (T)Child;
        }
    }
}
