/*
 * Lets a property receive the RfPropertiesListeners set it should use.
 */
using System.Windows;
using System.Windows.Controls;

namespace McKM
{
    public interface IRfTypedProperty
    {
        void SetPropertiesListeners(RfPropertiesListeners listeners);
    }
}
