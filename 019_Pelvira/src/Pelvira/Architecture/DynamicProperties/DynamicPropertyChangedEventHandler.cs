/*
 * Declares the handler signature for events that carry DynamicPropertyChangedEventArgs.
 */
namespace Pelvira.Architecture.DynamicProperties
{
    public delegate void DynamicPropertyChangedEventHandler(object sender, DynamicPropertyChangedEventArgs e);
}
