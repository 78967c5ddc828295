/*
 * Hosts a WPF editing dialog on top of a native parent window and binds it to a
 * Fence_EditDialogViewModel. The constructor restores a base font size from the registry. Closing
 * writes the view model's properties and the current base font size back to the registry. Mouse
 * presses inside the window, and the Enter, Escape or Space keys, first dismiss the selected
 * profile's popup. OK sets DialogResult when the thread is modal and closes the window directly
 * otherwise.
 */
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;
using McKM.UI.Controls;
using McKM.UI.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using McKM.UI.NewInterface;

namespace McKM.UI.Views;


public partial class Fence_EditDialog : KMWindow, IDisposable
{
    bool m_bDisposed = false;
    public Fence_EditDialog(IntPtr parentHandle, Fence_EditDialogViewModel vm)
    {
        InitializeComponent();
        LoadSettingsFromRegistry();

        // The parent is a raw window handle, not a WPF Window, so ownership is set through
        // WindowInteropHelper to keep the dialog above that window.
        new WindowInteropHelper(this).Owner = parentHandle;
        DataContext = vm;

        Loaded += CommonWindow_Loaded;
        PreviewMouseDown += Fence_EditDialog_PreviewMouseDown;
        Closed += OnDialog_Closed;
        ContentRendered += OnContentRendered;
    }

    protected override WindowPersistedParameters PersistedParameters
    {
        get
        {
            // Only size and window state are persisted; OR-ing in None adds nothing.
            return WindowPersistedParameters.Size |
                WindowPersistedParameters.WindowState |
                WindowPersistedParameters.None;
        }
    }

    protected override wmHostKeepFocus HostKeepFocusMessage
    {
        get { return wmHostKeepFocus.KeepFocus; }       
    }

    private void Fence_EditDialog_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.OriginalSource is not DependencyObject) return;

        // Presses whose source has no Fence_EditDialog visual ancestor are ignored and leave the
        // popup open.
        var w = (e.OriginalSource as DependencyObject).FindVisualParent<Fence_EditDialog>();
        if (w is null) return;

        var vm = DataContext as Fence_EditDialogViewModel;
        if (vm is null) return;

        if (vm.SelectedProfile != null && vm.SelectedProfile.ShowPopup)
        {
            vm.SelectedProfile.ShowPopup = false;
        }
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Enter || e.Key == Key.Escape || e.Key == Key.Space)
        {
            var vm = DataContext as Fence_EditDialogViewModel;

            if (vm is not null && vm.SelectedProfile is not null && vm.SelectedProfile.ShowPopup)
            {
                vm.SelectedProfile.ShowPopup = false;
                // Marking the key handled skips base.OnPreviewKeyDown, so a key that closes the
                // popup does nothing else.
                e.Handled = true;
                return;
            }
        }

        if (!e.Handled)
        {
            base.OnPreviewKeyDown(e);
        }
    }

    private void LoadSettingsFromRegistry()
    {
        if (KmDialogsUtils.ReadBaseFontSizeFromRegistry(out double fontSize))
            SetValue(FontSizeAssist.BaseFontSizeProperty, fontSize);
    }

    private void OnDialog_Closed(object sender, EventArgs e)
    {
        var vm = DataContext as Fence_EditDialogViewModel;
        vm?.WritePropertiesToRegistry();

        // The value is written back even if no registry value was loaded at startup.
        KmDialogsUtils.WriteBaseFontSizeInRegistry((double)GetValue(FontSizeAssist.BaseFontSizeProperty));
    }

    private void OnContentRendered(object sender, EventArgs e)
    {
        this.Focus();
    }

    private void ButtonOK_Click(object sender, RoutedEventArgs e)
    {
        IsClosedOnEnter = true;

        // DialogResult may only be set on a window shown modally, and setting it closes the
        // window; otherwise Close is called.
        if (ComponentDispatcher.IsThreadModal == true)
        {
            DialogResult = true;
        }
        else
        {
            Close();
        }
    }

    private void ButtonIntermElem_Click(object sender, RoutedEventArgs e)
    {
        var vm = DataContext as Fence_EditDialogViewModel;
        if (vm is null) return;

        // Passes the negation of the current flag, so each click toggles the intermediate element.
        vm.SetIsIntermediateElementOn(!vm.Is_IntermElemBtn_Enabled);
    }

    #region IDisposable

    ~Fence_EditDialog()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!m_bDisposed)
        {
            // DataContext is cleared only on explicit Dispose, so the finalizer never touches the
            // dependency property off the UI thread.
            if (disposing)
                DataContext = null;
            m_bDisposed = true;
        }
    }
    #endregion
}
