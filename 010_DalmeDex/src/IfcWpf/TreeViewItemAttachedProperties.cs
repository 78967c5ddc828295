/*
 * Registers three bool attached properties, IsPreselected, IsNearVisibleNotExpandedTviParent and
 * IsAlreadyShown, each with a static Get/Set pair. Each pair reads or writes its flag on any
 * DependencyObject, such as a tree view item.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalmeDex.IfcWpf
{
    static public class TreeViewItemAttachedProperties
    {
        public static bool GetIsPreselected(DependencyObject obj)
        {
            // The unboxing cast never sees null because the property is registered as bool with a
            // false default. An object that was never set reads false.
            return (bool)obj.GetValue(IsPreselectedProperty);
        }

        public static void SetIsPreselected(
            DependencyObject obj, bool value)
        {
            obj.SetValue(IsPreselectedProperty, value);
        }

        /// <summary>
        /// The owner type is this static class, but the value lives on whichever object is passed
        /// to SetIsPreselected. UIPropertyMetadata supplies false as the default.
        /// </summary>
        public static readonly DependencyProperty IsPreselectedProperty =
            DependencyProperty.RegisterAttached(
                "IsPreselected", typeof(bool),
                typeof(TreeViewItemAttachedProperties),
                new UIPropertyMetadata(false));

        public static bool GetIsNearVisibleNotExpandedTviParent(
            DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNearVisibleNotExpandedTviParentProperty);
        }

        public static void SetIsNearVisibleNotExpandedTviParent(
            DependencyObject obj, bool value)
        {
            obj.SetValue(IsNearVisibleNotExpandedTviParentProperty, value);
        }

        public static readonly DependencyProperty
            IsNearVisibleNotExpandedTviParentProperty =
            DependencyProperty.RegisterAttached(
                "IsNearVisibleNotExpandedTviParent", typeof(bool),
                typeof(TreeViewItemAttachedProperties),
                new UIPropertyMetadata(false));

        public static bool GetIsAlreadyShown(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAlreadyShownProperty);
        }

        public static void SetIsAlreadyShown(
            DependencyObject obj, bool value)
        {
            obj.SetValue(IsAlreadyShownProperty, value);
        }

        /// <summary>
        /// Same pattern as the other two registrations. Each name string matches its Get/Set method
        /// suffix, which WPF attached-property syntax needs in order to find the accessors.
        /// </summary>
        public static readonly DependencyProperty IsAlreadyShownProperty =
            DependencyProperty.RegisterAttached(
                "IsAlreadyShown", typeof(bool),
                typeof(TreeViewItemAttachedProperties),
                new UIPropertyMetadata(false));
    }
}
