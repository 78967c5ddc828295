/*
 * Builds an editor element for a property item and reports, through the out parameter, which of
 * its dependency properties carries the value.
 */
using System.Windows;

namespace Pelvira.Wpf.Controls.PropertyGrid.Editors
{
    #region interface ITypeEditor

    public interface ITypeEditor
    {
        FrameworkElement ResolveEditor(PropertyItem propertyItem,
            EditorUpdatingParams updatingParams, out DependencyProperty TargetProperty);
    }
    #endregion
}
