/*
 * Adds keyboard and mouse rules to a window and tracks the TextBox that holds keyboard focus. The
 * window snapshots that box's text when it gains focus. A first Escape restores the snapshot and
 * pushes it to the binding source, while a first Enter or Space commits the current text. A second
 * such key, with no edit or selection change in between, closes the window or sets its dialog
 * result. When IsPopupDisplayed is true, wheel and key events from elements inside the window are
 * swallowed, so only popup content receives them. Mouse hit testing stays off until the content
 * has rendered once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using Pelvira.Wpf.Extensions;

namespace McKM.UI.Controls
{
    public class KMWindow : Pelvira.Wpf.McWindow
    {
        /// <summary>
        /// Registered with a default of false. Setting it to true makes OnPreviewMouseWheel and
        /// OnPreviewKeyDown swallow input whose source has a KMWindow visual ancestor.
        /// </summary>
        public static readonly DependencyProperty IsPopupDisplayedProperty =
            DependencyProperty.Register("IsPopupDisplayed", typeof(bool), typeof(KMWindow), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Set to true just before OnKeyDown closes the window on Escape, so code can read it after
        /// the window has closed.
        /// </summary>
        public bool IsClosedOnEscape;
        /// <summary>
        /// Set to true just before OnKeyDown closes the window on Space. No other key sets it.
        /// </summary>
        public bool IsClosedOnEnter;

        /// <summary>
        /// True after OnKeyDown has committed or reverted the tracked TextBox. The next Enter,
        /// Escape or Space then falls through to the closing logic. Changing the FocusedTextBox, or
        /// a text or selection change in the box, resets it.
        /// </summary>
        private bool m_EscapeOrEnterPressed = false;
        /// <summary>
        /// Text to restore on Escape. It is taken when the box becomes tracked and refreshed after
        /// each commit by Enter or Space.
        /// </summary>
        private string m_FocusedTextBoxBackupText;
        private TextBox m_FocusedTextBox;

        public KMWindow()
        {
            // Turned back on in KMWindow_ContentRendered, so the mouse can't reach controls before
            // the first render.
            this.IsHitTestVisible = false;
            ContentRendered += KMWindow_ContentRendered;

            SpecialCloseBehaviorEnabled = false;

            PreviewGotKeyboardFocus += Window_PreviewGotKeyboardFocus;
            // Seeds tracking with whatever element holds keyboard focus at construction, but only
            // if that element is a TextBox. Otherwise this assigns null and nothing is tracked.
            FocusedTextBox = Keyboard.FocusedElement as TextBox;

            PreviewMouseLeftButtonDown += Window_PreviewMouseLeftButtonDown;
        }

        public bool IsPopupDisplayed
        {
            get { return (bool)GetValue(IsPopupDisplayedProperty); }
            set { SetValue(IsPopupDisplayedProperty, value); }
        }
        public TextBox FocusedTextBox
        {
            get
            {
                return m_FocusedTextBox;
            }
            // Only a different box triggers work. The old box's handlers are removed, the new
            // box's text is snapshotted and its handlers added, and the Enter/Escape state is
            // cleared, so handlers are never attached to two boxes at once.
            set
            {
                if (value != m_FocusedTextBox
                    && m_FocusedTextBox != value)
                {
                    if (m_FocusedTextBox != null)
                    {
                        m_FocusedTextBoxBackupText = null;
                        m_FocusedTextBox.SelectionChanged -= FocusedTextBox_SelectionChanged;
                        m_FocusedTextBox.TextChanged -= FocusedTextBox_TextChanged;
                    }
                    m_FocusedTextBox = value;
                    if (m_FocusedTextBox != null)
                    {
                        m_FocusedTextBoxBackupText = m_FocusedTextBox.Text;
                        m_FocusedTextBox.SelectionChanged += FocusedTextBox_SelectionChanged;
                        m_FocusedTextBox.TextChanged += FocusedTextBox_TextChanged;
                    }
                    else
                    {
                        m_FocusedTextBoxBackupText = null;
                    }
                    m_EscapeOrEnterPressed = false;
                }
            }
        }
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // The check only applies while a popup is flagged as shown. A source that is not a
            // DependencyObject is let through to the base class.
            if (IsPopupDisplayed)
            {
                DependencyObject ViewSourceElement = e.OriginalSource as DependencyObject;
                if (ViewSourceElement != null)
                {
                    if (!IsItPopupVisualTree(ViewSourceElement))
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
            base.OnPreviewMouseWheel(e);
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (IsPopupDisplayed)
            {
                DependencyObject ViewSourceElement = e.OriginalSource as DependencyObject;
                if (ViewSourceElement != null)
                {
                    if (!IsItPopupVisualTree(ViewSourceElement))
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
            base.OnPreviewKeyDown(e);
        }
        /// <summary>
        /// Treats an element as popup content when it is a Popup itself, or when FindVisualParent
        /// finds no KMWindow above it. An element with a KMWindow ancestor returns false, and its
        /// event is swallowed by the callers.
        /// </summary>
        private bool IsItPopupVisualTree(DependencyObject control)
        {
            if (control == null)
                return false;

            if (control is System.Windows.Controls.Primitives.Popup)
                return true;


            DependencyObject parent = control.FindVisualParent<KMWindow>();
            if (parent == null)
                return true;


            return false;
        }
        private void Window_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Resolves the clicked TextBox, either the source itself or its nearest TextBox visual
            // ancestor. A click on nothing inside a TextBox leaves it null, which counts as a
            // different box below.
            TextBox textBoxItNow = e.OriginalSource as TextBox;
            if (textBoxItNow == null)
            {
                DependencyObject currentObj = e.OriginalSource as DependencyObject;
                if (currentObj != null)
                {
                    textBoxItNow = currentObj.FindVisualParent<TextBox>();
                }
            }

            if (FocusedTextBox != null)
            {
                if (FocusedTextBox != textBoxItNow)
                {
                    // Пере кликнули на другую TB, поэтому необходимо ручками обновить Source используя ту кнопку, с которой ушел фокус
                    BindingExpression textBinding = FocusedTextBox.GetBindingExpression(TextBox.TextProperty);
                    if (textBinding != null)
                    {
                        if (textBinding.ParentBinding != null)
                        {
                            // For TextBox.Text, the Default trigger behaves as LostFocus, so both
                            // values mean the source would otherwise wait for the focus change.
                            // PropertyChanged and Explicit bindings are left alone.
                            if ((textBinding.ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.LostFocus)
                                || (textBinding.ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.Default))
                            {
                                textBinding.UpdateSource();
                            }
                        }
                    }
                }

            }



        }
        private void KMWindow_ContentRendered(object sender, EventArgs e)
        {
            this.IsHitTestVisible = true;
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter, Escape and Space share one path: the first press acts on the tracked TextBox
            // and is marked handled, and a later press with e.Handled still false goes to the
            // closing branches.
            if ((e.Key == Key.Enter) || (e.Key == Key.Escape) || (e.Key == Key.Space))
            {
                TextBox textBox = this.FocusedTextBox;
                if (textBox != null && !m_EscapeOrEnterPressed)
                {
                    BindingExpression textBinding = textBox.GetBindingExpression(TextBox.TextProperty);
                    // A TextBox that is a ComboBox's template part has no Text binding of its own,
                    // so the ComboBox's Text binding is used instead when the templated parent is
                    // a ComboBox.
                    if (textBinding == null)
                    {
                        // may be this textBox is inside ComboBox
                        FrameworkElement templatedParent = textBox.TemplatedParent as FrameworkElement;
                        if (templatedParent is ComboBox)
                        {
                            textBinding = templatedParent.GetBindingExpression(ComboBox.TextProperty);
                        }
                    }


                    if (e.Key == Key.Escape)
                    {
                        textBox.Text = m_FocusedTextBoxBackupText;
                        // Any exception from pushing the value to the source is swallowed, and the
                        // key is still marked handled.
                        try
                        {
                            textBinding.UpdateSource();
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            textBinding.UpdateSource();
                        }
                        catch { }
                        // Refreshing the snapshot after the commit means a later Escape reverts to
                        // this committed text, not to the text at focus time.
                        m_FocusedTextBoxBackupText = textBox.Text;
                    }


                    textBox.SelectAll();
                    // Set after SelectAll because selecting fires SelectionChanged, and that
                    // handler clears the flag. The reverse order would leave it false and block
                    // the second press from closing.
                    m_EscapeOrEnterPressed = true;
                    e.Handled = true;
                }

                // Проверяем произошло ли обработанное нажатие Esc или Enter 
                if (!e.Handled)
                {
                    // Example: the user types in a box and presses Escape, and the text reverts.
                    // Escape again with no further edit reaches here and closes the window.
                    if (e.Key == Key.Escape)
                    {
                        IsClosedOnEscape = true;
                        // Setting DialogResult only works for a window shown with ShowDialog, and
                        // doing so also closes it. If the setter throws InvalidOperationException,
                        // a plain Close is used.
                        if (ComponentDispatcher.IsThreadModal)
                        {
                            try
                            {
                                this.DialogResult = false;
                            }
                            catch (InvalidOperationException)
                            {
                                this.Close();
                            }
                        }
                        else
                            this.Close();
                    }
                    else if ((e.Key == Key.Space) && !(Keyboard.FocusedElement is CheckBox))// Если CheckBox в фокусе игнорируем Space
                    {
                        // Space with a CheckBox focused is left to the CheckBox. Enter that was
                        // not handled above never closes the window and goes to base.OnKeyDown.
                        IsClosedOnEnter = true;
                            
                        if (ComponentDispatcher.IsThreadModal)
                        {
                            try
                            {
                                this.DialogResult = true;
                            }
                            catch (InvalidOperationException)
                            {
                                this.Close();
                            }
                        }
                        else
                            this.Close();
                    }
                }
            }
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }
        private void Window_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!(sender is Window) || e == null)
                return;

            // Tracking only changes when focus moves from an existing element. With OldFocus null,
            // the tracked box is kept. Focus moving to anything but a TextBox clears tracking.
            if (e.OldFocus != null)
            {
                FocusedTextBox = (e.NewFocus as TextBox);
            }

        }
        /// <summary>
        /// Any selection change, including caret moves, re-arms the first-press commit/revert
        /// behaviour.
        /// </summary>
        private void FocusedTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            m_EscapeOrEnterPressed = false;
        }
        private void FocusedTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_EscapeOrEnterPressed = false;
        }
    }
}
