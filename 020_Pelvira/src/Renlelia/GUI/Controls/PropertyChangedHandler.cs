/*
 * Declares a generic delegate taking a sender and typed PropertyChangedEventArgs.
 */
namespace Renlelia.GUI.Controls
{
    public delegate void PropertyChangedHandler<T>(object sender, PropertyChangedEventArgs<T> newvalue);
}
