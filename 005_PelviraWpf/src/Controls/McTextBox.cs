using System.Windows.Controls;

namespace Pelvira.Wpf.Controls
{
    /// <summary>The text box of the library's templates, found by type in the cells of a tree list.</summary>
    public class McTextBox : TextBox
    {
    }
}
