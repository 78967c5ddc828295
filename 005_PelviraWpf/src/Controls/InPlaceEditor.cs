using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Pelvira.Wpf.Extensions;

namespace Pelvira.Wpf.Controls
{
    /// <summary>
    /// An editor shown in a popup over its PlacementTarget while IsOpen. IsPopup tells derived
    /// editors where to find the viewport that limits them (the owner's, or the target's scroll
    /// presenter). Its bindings form one BindingGroup: closing with NeedCommitChanges writes the
    /// edited values back, closing without it drops them.
    /// </summary>
    public class InPlaceEditor : ContentControl
    {
        public static readonly DependencyProperty PlacementTargetProperty = DependencyProperty.Register("PlacementTarget",
            typeof(UIElement), typeof(InPlaceEditor), new FrameworkPropertyMetadata(null, OnPlacementTargetPropertyChanged));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen",
            typeof(bool), typeof(InPlaceEditor), new FrameworkPropertyMetadata(false, OnIsOpenPropertyChanged));

        public static readonly DependencyProperty IsPopupProperty = DependencyProperty.Register("IsPopup",
            typeof(bool), typeof(InPlaceEditor), new FrameworkPropertyMetadata(true));

        private Popup _popup;

        public InPlaceEditor()
        {
            BindingGroup = new BindingGroup();
        }

        public UIElement PlacementTarget
        {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public bool IsPopup
        {
            get { return (bool)GetValue(IsPopupProperty); }
            set { SetValue(IsPopupProperty, value); }
        }

        /// <summary>
        /// Whether closing keeps the edited values.
        /// </summary>
        public bool NeedCommitChanges { get; set; }

        /// <summary>
        /// The element that edits: the content itself when it is an element, else the element
        /// made from it by the content template.
        /// </summary>
        public UIElement ActualContent
        {
            get
            {
                if (Content is UIElement element)
                    return element;
                ContentPresenter presenter = this.FindVisualChild<ContentPresenter>();
                return presenter != null && VisualTreeHelper.GetChildrenCount(presenter) > 0
                    ? VisualTreeHelper.GetChild(presenter, 0) as UIElement
                    : null;
            }
        }

        /// <summary>
        /// Raised before the editor opens; a handler that clears CanOpen keeps it closed.
        /// </summary>
        public event EventHandler<InPlaceEditorOpeningEventArgs> Opening;
        public event EventHandler Opened;
        /// <summary>
        /// Raised before the editor closes, while NeedCommitChanges tells whether the edit is kept.
        /// </summary>
        public event EventHandler<InPlaceEditorClosingEventArgs> Closing;
        public event EventHandler Closed;

        protected virtual void OnPlacementTargetChanged(UIElement oldElement, UIElement newElement)
        {
        }

        protected virtual void OnOpened(EventArgs e)
        {
            BindingGroup.BeginEdit();
            Opened?.Invoke(this, e);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            if (NeedCommitChanges)
                BindingGroup.CommitEdit();
            else
                BindingGroup.CancelEdit();
            Closed?.Invoke(this, e);
        }

        /// <summary>
        /// The scroll content presenter that shows the placement target, or null.
        /// </summary>
        protected FrameworkElement FindViewportElement()
        {
            return PlacementTarget?.FindVisualParent<ScrollContentPresenter>();
        }

        private static void OnPlacementTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InPlaceEditor)d).OnPlacementTargetChanged((UIElement)e.OldValue, (UIElement)e.NewValue);
        }

        private static void OnIsOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (InPlaceEditor)d;
            if ((bool)e.NewValue)
                editor.Open();
            else
                editor.Close();
        }

        private void Open()
        {
            var opening = new InPlaceEditorOpeningEventArgs();
            if (PlacementTarget != null)
                Opening?.Invoke(this, opening);
            if (PlacementTarget == null || !opening.CanOpen)
            {
                IsOpen = false;
                return;
            }
            // The editor, unless given its own DataContext, edits the item under the target.
            _popup = new Popup
            {
                DataContext = (PlacementTarget as FrameworkElement)?.DataContext,
                PlacementTarget = PlacementTarget,
                Placement = PlacementMode.Relative,
                AllowsTransparency = true,
                StaysOpen = true,
                Child = this,
            };
            _popup.IsOpen = true;
            OnOpened(EventArgs.Empty);
        }

        private void Close()
        {
            if (_popup == null)
                return;
            Closing?.Invoke(this, new InPlaceEditorClosingEventArgs());
            OnClosed(EventArgs.Empty);
            _popup.IsOpen = false;
            _popup.Child = null;
            _popup = null;
        }
    }

    public class InPlaceEditorOpeningEventArgs : EventArgs
    {
        public bool CanOpen { get; set; } = true;
    }

    public class InPlaceEditorClosingEventArgs : EventArgs
    {
    }
}
