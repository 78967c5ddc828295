/*
 * Defines an attached Thickness named ToggleButtonPadding that any DependencyObject can carry,
 * written and read through the static setter and getter.
 */
using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.NewInterface
{
    public static class ExpanderAssist
    {
        /// <summary>
        /// The default is 16 on the left and right and 12 on the top and bottom, and it applies to
        /// every element that sets no value.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonPaddingProperty =
        DependencyProperty.RegisterAttached("ToggleButtonPadding",
                                            typeof(Thickness),
                                            typeof(ExpanderAssist),
                                            new FrameworkPropertyMetadata(new Thickness(16, 12, 16, 12)));
        public static void SetToggleButtonPadding(DependencyObject element, Thickness value)
        {
            element.SetValue(ToggleButtonPaddingProperty, value);
        }
        public static Thickness GetToggleButtonPadding(DependencyObject element)
        {
            return (Thickness)element.GetValue(ToggleButtonPaddingProperty);
        }
    }
}
