/*
 * Holds routed event data for a pending property rename, with the old and new names fixed at
 * construction; ErrorMessage is the only writable member, left for handlers to fill in.
 */
using System.Windows;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
    public class PropertyNameChangingEventArgs : RoutedEventArgs
    {
        private string _newPropertyName;
        private string _oldPropertyName;

		public PropertyNameChangingEventArgs(RoutedEvent routedEvent, object source, string oldPropertyName, string newPropertyName)
            : base(routedEvent, source)
        {
            _newPropertyName = newPropertyName;
            _oldPropertyName = oldPropertyName;
        }
        
        /// <summary>
        /// Set by handlers; it stays null until one of them assigns it.
        /// </summary>
        public string ErrorMessage { get; set; }

        public string NewPropertyName
        {
            get
            {
                return _newPropertyName;
            }
        }

        public string OldPropertyName
        {
            get
            {
                return _oldPropertyName;
            }
        }

    }
}
