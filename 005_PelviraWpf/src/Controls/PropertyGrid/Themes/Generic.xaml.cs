/*
 * Backs the property grid's generic resource dictionary with handlers for group expanders.
 * Double-clicking an expander toggles it unless the click came from inside a property item, button
 * or text box, so clicks while editing within a group do not collapse it. On load and on state
 * change, a handler finds the enclosing PropertyGrid. If that grid has a StoragePath, the handler
 * opens a RegStorage on it in the current-user registry hive, keyed by the expander's Header text.
 * Loaded restores the saved "Expanded" or "Collapsed" value, and StateChanged records the new one.
 */
using Renlelia.Settings;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Pelvira.Wpf.Extensions;

namespace Pelvira.Wpf.Controls.PropertyGrid.Themes
{
    partial class Generic : ResourceDictionary
    {
        public Generic()
        {
            InitializeComponent();
        }

        private void OnPropertyGroupExpanderDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Expander) || e == null)
            {
                return;
            }

            // Both the original source and its visual ancestors are checked, so a double-click on
            // any descendant of a property item is ignored.
            if ((e.OriginalSource as DependencyObject) is PropertyItemBase || 
                ((e.OriginalSource as DependencyObject).FindVisualParent<PropertyItemBase>()) != null)
            {
                return;
            }

            if ((e.OriginalSource as DependencyObject) is ButtonBase || 
                ((e.OriginalSource as DependencyObject).FindVisualParent<ButtonBase>()) != null)
            {
                return;
            }

            if ((e.OriginalSource as DependencyObject) is TextBoxBase ||
                ((e.OriginalSource as DependencyObject).FindVisualParent<TextBoxBase>()) != null)
            {
                return;
            }

            var expander = (Expander)sender;
            expander.IsExpanded = !expander.IsExpanded;
        }


        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            // Any exception, whether from a non-Expander sender or the storage, is swallowed and
            // leaves the expander in its current state.
            try
            {
                Expander expander = (Expander)sender;
                PropertyGrid parent = expander.FindVisualParent<PropertyGrid>();
                if (parent != null && !string.IsNullOrEmpty(parent.StoragePath))
                {
                    RegStorage category = new RegStorage(parent.StoragePath, RegistryHive.CurrentUser);
                    if (category.ContainsKey(expander.Header as string))
                    {
                        // A stored value other than "Expanded" or "Collapsed" matches neither case
                        // and leaves IsExpanded unchanged.
                        var expanded = category[expander.Header as string];
                        switch (expanded as string)
                        {
                            case "Expanded":
                                expander.IsExpanded = true;
                                break;
                            case "Collapsed":
                                expander.IsExpanded = false;
                                break;
                        }
                    }
                }
            }
            catch { }
        }

        private void Expander_StateChanged(object sender, RoutedEventArgs e)
        {
            // Like the load handler, failures are swallowed, so an unwritable store only means the
            // state is not remembered.
            try
            {
                Expander expander = (Expander)sender;
                PropertyGrid parent = expander.FindVisualParent<PropertyGrid>();
                if (parent != null && !string.IsNullOrEmpty(parent.StoragePath))
                {
                    RegStorage category = new RegStorage(parent.StoragePath, RegistryHive.CurrentUser);
                    // The "as string" cast yields a null key when the Header is not a string.
                    category[expander.Header as string] = expander.IsExpanded ? "Expanded" : "Collapsed";
                }
            }
            catch{}
        }
    }
}
