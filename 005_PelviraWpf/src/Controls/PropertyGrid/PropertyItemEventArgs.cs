/*
 * Carries, along with a routed event, the property row container and the data item it was prepared
 * or cleared for; both are set once, at construction.
 */
namespace Pelvira.Wpf.Controls.PropertyGrid
{
    using System.Windows;

    public class PropertyItemEventArgs : RoutedEventArgs
    {
        public PropertyItemBase PropertyItem { get; private set; }

        public object Item { get; private set; }

        public PropertyItemEventArgs(RoutedEvent routedEvent, object source, PropertyItemBase propertyItem, object item)
            : base(routedEvent, source)
        {
            this.PropertyItem = propertyItem;
            this.Item = item;
        }
    }
}
