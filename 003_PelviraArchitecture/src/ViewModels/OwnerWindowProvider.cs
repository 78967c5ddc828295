/*
 * Resolves the native window handle to use as a dialog owner. It returns the Win32 handle of the
 * WPF Window enclosing the given control. When the control is not a DependencyObject or has no
 * Window ancestor, it falls back to the application main window from McContext. One shared
 * instance is created on first access.
 */
using System;
using System.Windows;
using Pelvira.Wpf.Extensions;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.ViewModels
{
    class OwnerWindowProvider : IOwnerWindowProvider
    {
        private static OwnerWindowProvider _Instance;

        private OwnerWindowProvider()
        {
        }

        public static OwnerWindowProvider Instance
        {
            get
            {
                return _Instance ?? (_Instance = new OwnerWindowProvider());
            }
        }

        public IntPtr GetOwnerWindow(object control)
        {
            DependencyObject dependencyObject = control as DependencyObject;
            if (dependencyObject != null)
            {
                Window wpfWindow = dependencyObject.FindVisualParent<Window>();
                if (wpfWindow != null)
                {
                    return wpfWindow.GetWin32Window().Handle;
                }
            }

            return McContext.MainWindow().Handle;
        }
    }
}
