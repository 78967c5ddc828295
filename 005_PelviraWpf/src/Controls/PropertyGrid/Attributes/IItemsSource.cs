/*
 * Supplies a property grid with a collection of item values through GetValues.
 */
using System.Windows.Controls;

namespace Pelvira.Wpf.Controls.PropertyGrid.Attributes
{
    #region interface IItemsSource

    public interface IItemsSource
    {
        ItemCollection GetValues();
    }
    #endregion
}
