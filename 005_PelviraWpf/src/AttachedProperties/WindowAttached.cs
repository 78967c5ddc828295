/*
 * Attached bool property that, when set true on a Window, hooks the window's PreviewKeyDown so
 * that an unhandled Escape closes it. Setting it false unhooks the handler. The handler reads the
 * property again on each key press, so the value currently on the window decides.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Pelvira.Wpf.AttachedProperties
{
    /// <summary>
    /// SpecialCloseBehaviorEnabled: Escape closes the window (as Cancel), like the host's dialogs.
    /// </summary>
    public static class WindowAttached
    {
        public static readonly DependencyProperty SpecialCloseBehaviorEnabledProperty = DependencyProperty.RegisterAttached(
            "SpecialCloseBehaviorEnabled", typeof(bool), typeof(WindowAttached),
            new FrameworkPropertyMetadata(false, OnSpecialCloseBehaviorEnabledChanged));

        public static bool GetSpecialCloseBehaviorEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(SpecialCloseBehaviorEnabledProperty);
        }

        public static void SetSpecialCloseBehaviorEnabled(DependencyObject element, bool value)
        {
            element.SetValue(SpecialCloseBehaviorEnabledProperty, value);
        }

        private static void OnSpecialCloseBehaviorEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window == null)
                return;
            // Removing before adding keeps at most one subscription when true is set again;
            // removing a handler that was never added does nothing, and elements that are not
            // windows are ignored.
            window.PreviewKeyDown -= OnPreviewKeyDown;
            if ((bool)e.NewValue)
                window.PreviewKeyDown += OnPreviewKeyDown;
        }

        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var window = (Window)sender;
            // A key already marked handled is left alone, so a control inside that used Escape
            // itself keeps the window open.
            if (e.Key == Key.Escape && !e.Handled && GetSpecialCloseBehaviorEnabled(window))
            {
                e.Handled = true;
                window.Close();
            }
        }
    }
}
