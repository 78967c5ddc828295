/*
 * Declares the handler signature for events raised about a property item.
 */
namespace Pelvira.Wpf.Controls.PropertyGrid
{
    public delegate void PropertyItemEventHandler(object sender, PropertyItemEventArgs e);
}
