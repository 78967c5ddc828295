using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace McKM.UI.Controls
{
    public class ScrollViewer_BubbleMouseWheel : ScrollViewer
    {
        // Desired behaviour:
        // 1) If both scroll bars are hidden, leave the event unhandled so it bubbles to a higher viewer in visual tree.
        // 2) If any of the scroll bars is visible, process the event by itself.
        //
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Input handled earlier is left alone and not scrolled twice.
            if (e.Handled == false)
            {
                // With nothing to scroll, the event is left unhandled so an outer viewer scrolls
                // instead.
                if (ComputedHorizontalScrollBarVisibility == Visibility.Collapsed &&
                     ComputedVerticalScrollBarVisibility == Visibility.Collapsed)
                {
                    // bubble event up to parent
                    return;
                }

                base.OnMouseWheel(e);
            }
        }
    }
}
