using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.Controls
{
    /// <summary>
    /// A button that holds a context menu as its drop-down.
    /// </summary>
    public class DropDownButton_LazyMenuInitialization : Button
    {
        /// <summary>
        /// Nothing here opens the menu; showing it is left to the template or to callers.
        /// </summary>
        public ContextMenu DropDown
        {
            get { return (ContextMenu)GetValue(DropDownProperty); }
            set { SetValue(DropDownProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DropDown.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DropDownProperty =
            DependencyProperty.Register("DropDown", typeof(ContextMenu), typeof(DropDownButton_LazyMenuInitialization), new UIPropertyMetadata(null));

        protected override void OnClick()
        {
            // Click behaves exactly as a plain button.
            base.OnClick();
        }
    }
}
