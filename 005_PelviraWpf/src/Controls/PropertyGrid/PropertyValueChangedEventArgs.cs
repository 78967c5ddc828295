/*
 * Routed event data that pairs a property's previous and new values; both values stay writable
 * after construction.
 */
namespace Pelvira.Wpf.Controls.PropertyGrid
{
    using System.Windows;

    public class PropertyValueChangedEventArgs : RoutedEventArgs
    {
		public object NewValue { get; set; }

		public object OldValue { get; set; }

		public PropertyValueChangedEventArgs(RoutedEvent routedEvent, object source, object oldValue, object newValue)
            : base(routedEvent, source)
        {
			NewValue = newValue;
			OldValue = oldValue;
        }
    }
}
