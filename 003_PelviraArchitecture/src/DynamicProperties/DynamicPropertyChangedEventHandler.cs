/*
 * Declares the delegate signature that handlers of dynamic property change events must match.
 */
namespace Pelvira.Architecture.DynamicProperties
{
    public delegate void DynamicPropertyChangedEventHandler(object sender, DynamicPropertyChangedEventArgs e);
}
