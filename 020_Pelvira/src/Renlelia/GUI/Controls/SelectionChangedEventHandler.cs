/*
 * Delegate for handlers of a selection-change event.
 */
namespace Renlelia.GUI.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
