/*
 * Creates a WPF window of type ViewT and a view model of type ViewModelT, then shows the window
 * modally with the view model as its DataContext. The owner can be given as a WPF Window or as a
 * native window handle. The two are kept mutually exclusive, and ShowDialog prefers the WPF owner.
 * After the window unloads, its result stays in DialogResult and the Dialog reference is cleared,
 * so the next ShowDialog builds a new window while the same view model is reused.
 */
using System;

namespace Pelvira.Wpf
{
    using System.Windows;
    using System.Windows.Interop;

    /// <summary>
    /// Вспомогательный класс для обеспечения вызова окон диалога, осуществляемыми из Pelvira.
    /// </summary>
    /// <typeparam name="ViewT">Тип окна.</typeparam>
    /// <typeparam name="ViewModelT">Модель окна.</typeparam>
    public class McDialogHelper<ViewT, ViewModelT>
        where ViewT : Window, new()
        where ViewModelT : new()
    {
        protected Window InternalOwner { get; set; }

        protected IntPtr InternalWin32Owner { get; set; }

        public virtual ViewT Dialog { get; protected set; }

        public virtual Boolean? DialogResult { get; protected set; }

        /// <summary>
        /// Setting a different WPF owner clears the native handle, so only one kind of owner is in
        /// effect.
        /// </summary>
        public virtual Window Owner
        {
            get
            {
                return InternalOwner;
            }
            set
            {
                if (InternalOwner != value)
                {
                    InternalOwner = value;
                    InternalWin32Owner = IntPtr.Zero;
                }
            }
        }

        public virtual ViewModelT ViewModel { get; set; }

        /// <summary>
        /// Setting a different handle clears the WPF owner. Assigning the same value leaves both
        /// unchanged.
        /// </summary>
        public virtual IntPtr Win32Owner
        {
            get
            {
                return InternalWin32Owner;
            }
            set
            {
                if (InternalWin32Owner != value)
                {
                    InternalWin32Owner = value;
                    InternalOwner = null;
                }
            }
        }

        /// <summary>
        /// Both factories are virtual and called here, so their overrides run before a derived
        /// class's constructor body.
        /// </summary>
        public McDialogHelper()
        {
            CreateDialog();
            CreateViewModel();
        }

        protected virtual void CreateDialog()
        {
            Dialog = new ViewT();
        }

        protected virtual void CreateViewModel()
        {
            ViewModel = new ViewModelT();
        }

        public virtual void ShowDialog()
        {
            // The window is rebuilt here because OnDialog_Unloaded drops the reference after each
            // showing.
            if (Dialog == null)
            {
                CreateDialog();
            }
            if (Dialog != null && !Dialog.IsVisible)
            {
                Dialog.ShowActivated = true;
                if (Owner != null)
                {
                    Dialog.Owner = Owner;
                }
                else if (Win32Owner != IntPtr.Zero)
                {
                    // A native handle can only be attached through the interop helper, because
                    // Window.Owner accepts only WPF windows.
                    WindowInteropHelper helper = new WindowInteropHelper(Dialog);
                    helper.Owner = Win32Owner;
                }
                Dialog.DataContext = ViewModel;
                Dialog.Loaded += new RoutedEventHandler(OnDialog_Loaded);
                Dialog.Unloaded += new RoutedEventHandler(OnDialog_Unloaded);
                DialogResult = Dialog.ShowDialog();
            }
        }

        public virtual void CloseDialog()
        {
            if (Dialog != null)
            {
                Dialog.Close();
            }
        }

        protected virtual void OnDialog_Loaded(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void OnDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Dialog != null)
            {
                // Keeps the window's final result once it unloads.
                if (DialogResult != Dialog.DialogResult)
                {
                    DialogResult = Dialog.DialogResult;
                }
            }
            // Cleared so that a closed window is never reused.
            Dialog = null;
        }
    }
}
