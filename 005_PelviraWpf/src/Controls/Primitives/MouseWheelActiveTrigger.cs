/*
 * Chooses when a control reacts to the mouse wheel, or turns that off.
 */
namespace Pelvira.Wpf.Controls.Primitives
{
    public enum MouseWheelActiveTrigger
    {
        Focused,
        FocusedMouseOver,
        MouseOver,
        Disabled
    }
}
