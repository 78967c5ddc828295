using System.Windows;
using System.Windows.Controls;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
    /// <summary>
    /// The container of one property (or one group of properties) in the property tree.
    /// </summary>
    public class PropertyItemBase : Control
    {
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName",
            typeof(string), typeof(PropertyItemBase), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty EditorProperty = DependencyProperty.Register("Editor",
            typeof(FrameworkElement), typeof(PropertyItemBase), new FrameworkPropertyMetadata(null));

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        /// <summary>
        /// The element that edits the value.
        /// </summary>
        public FrameworkElement Editor
        {
            get { return (FrameworkElement)GetValue(EditorProperty); }
            set { SetValue(EditorProperty, value); }
        }
    }
}
