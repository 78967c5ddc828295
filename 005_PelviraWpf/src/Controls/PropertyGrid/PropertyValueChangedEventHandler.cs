/*
 * Declares the handler signature for a property value change notification.
 */
namespace Pelvira.Wpf.Controls.PropertyGrid
{
    public delegate void PropertyValueChangedEventHandler(object sender, PropertyValueChangedEventArgs e);
}
