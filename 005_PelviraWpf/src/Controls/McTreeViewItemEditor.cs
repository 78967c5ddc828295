/*
 * Runs an in-place editor over one item of an McTreeView and keeps the tree, the item and the
 * editor in step while it is open. BeginEdit sets the read-only ItemContainer, whose change
 * callback finds the item's header, its tree view and, in popup mode, the tree's viewport. It then
 * closes any other active editor on that tree, picks and scrolls to a placement target, and opens.
 * OnOpened marks the tree's active editor and the item's IsEditing flag and hides the target;
 * OnClosed undoes all of that. While a target is set, its LayoutUpdated event keeps MaxWidth at
 * the room left between the target's left edge and the viewport's right edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Pelvira.Wpf.Extensions;

namespace Pelvira.Wpf.Controls
{
    public class McTreeViewItemEditor : InPlaceEditor
    {
        /// <summary>
        /// Registers the properties and overrides PlacementTarget metadata on this type so its
        /// changes reach PlacementTargetPropertyChanged; ItemContainer, ActiveItemEditor and
        /// IsEditing are read-only, so outside code can only set them through the protected or
        /// internal keys.
        /// </summary>
        static McTreeViewItemEditor()
        {
            ItemContainerPropertyKey = DependencyProperty.RegisterReadOnly("ItemContainer",
                typeof (McTreeViewItem), typeof (McTreeViewItemEditor),
                new FrameworkPropertyMetadata(null, ItemContainerPropertyChanged));
            ItemContainerProperty = ItemContainerPropertyKey.DependencyProperty;

            ActiveItemEditorPropertyKey = DependencyProperty.RegisterAttachedReadOnly("ActiveItemEditor",
                typeof (McTreeViewItemEditor), typeof (McTreeViewItemEditor), new FrameworkPropertyMetadata());
            ActiveItemEditorProperty = ActiveItemEditorPropertyKey.DependencyProperty;

            IsEditingPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsEditing", typeof (bool),
                typeof (McTreeViewItemEditor), new FrameworkPropertyMetadata());
            IsEditingProperty = IsEditingPropertyKey.DependencyProperty;

            IsPlacementTargetProperty = DependencyProperty.RegisterAttached("IsPlacementTarget", typeof (bool),
                typeof (McTreeViewItemEditor));

            InPlaceEditor.PlacementTargetProperty.OverrideMetadata(typeof (McTreeViewItemEditor),
                new FrameworkPropertyMetadata(null, PlacementTargetPropertyChanged));
        }

        public McTreeViewItemEditor()
        {
        }

        protected static readonly DependencyPropertyKey ItemContainerPropertyKey;
        public static readonly DependencyProperty ItemContainerProperty;

        /// <summary>
        /// Derives the cached header, tree view and viewport from the new container, or clears all
        /// three when it is set to null.
        /// </summary>
        private static void ItemContainerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = (McTreeViewItemEditor) d;
            var itemContainer = (McTreeViewItem) e.NewValue;
            if (itemContainer != null)
            {
                @this.ItemContainerHeader = itemContainer.GetHeaderElement();
                @this.TreeView = itemContainer.GetTreeView();
                // Outside popup mode the viewport is left as is here; OnPlacementTargetChanged
                // finds it through FindViewportElement instead.
                if (@this.IsPopup)
                {
                    @this.TreeViewViewport = @this.TreeView != null ? @this.TreeView.GetViewportElement() : null;
                }
                return;
            }
            @this.ItemContainerHeader = null;
            @this.TreeView = null;
            @this.TreeViewViewport = null;
        }

        public McTreeViewItem ItemContainer
        {
            get { return (McTreeViewItem) GetValue(ItemContainerProperty); }
        }

        protected static readonly DependencyPropertyKey ActiveItemEditorPropertyKey;
        public static readonly DependencyProperty ActiveItemEditorProperty;

        internal static readonly DependencyPropertyKey IsEditingPropertyKey;
        public static readonly DependencyProperty IsEditingProperty;

        public static readonly DependencyProperty IsPlacementTargetProperty;

        /// <summary>
        /// Moves the LayoutUpdated handler from the old target to the new one, so only the current
        /// target drives MaxWidth and a cleared target stops doing so.
        /// </summary>
        private static void PlacementTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                ((UIElement) e.OldValue).LayoutUpdated -= ((McTreeViewItemEditor) d).PlacementTarget_LayoutUpdated;
            }
            if (e.NewValue != null)
            {
                ((UIElement) e.NewValue).LayoutUpdated += ((McTreeViewItemEditor) d).PlacementTarget_LayoutUpdated;
            }
        }

        [AttachedPropertyBrowsableForType(typeof (McTreeView))]
        public static McTreeViewItemEditor GetActiveItemEditor(McTreeView treeView)
        {
            return treeView != null ? (McTreeViewItemEditor) treeView.GetValue(ActiveItemEditorProperty) : null;
        }

        [AttachedPropertyBrowsableForType(typeof (McTreeViewItem))]
        public static bool GetIsEditing(McTreeViewItem itemContainer)
        {
            // A null container reads as not editing.
            return itemContainer != null && (bool) itemContainer.GetValue(IsEditingProperty);
        }

        [AttachedPropertyBrowsableForType(typeof (UIElement))]
        public static bool GetIsPlacementTarget(UIElement element)
        {
            return element != null && (bool) element.GetValue(IsPlacementTargetProperty);
        }

        public static void SetIsPlacementTarget(UIElement element, bool value)
        {
            if (element != null)
            {
                element.SetValue(IsPlacementTargetProperty, value);
            }
        }

        protected ContentPresenter ItemContainerHeader { get; set; }

        protected McTreeView TreeView { get; set; }

        protected FrameworkElement TreeViewViewport { get; set; }

        /// <summary>
        /// Returns whether an editor is open for the item afterwards: false for null or
        /// non-editable items, or when no tree view is found or opening fails, and true straight
        /// away if the item is already editing.
        /// </summary>
        public virtual bool BeginEdit(McTreeViewItem itemContainer)
        {
            if (itemContainer == null || !itemContainer.IsEditable)
            {
                return false;
            }
            if (itemContainer.IsEditing)
            {
                return true;
            }
            // An editor already open on another item is ended first, without committing.
            if (IsOpen)
            {
                EndEdit();
            }
            // Setting the container runs ItemContainerPropertyChanged, which fills TreeView; a
            // null TreeView means the item is not inside a tree, so the container is cleared
            // again.
            SetValue(ItemContainerPropertyKey, itemContainer);
            if (TreeView == null)
            {
                SetValue(ItemContainerPropertyKey, null);
                return false;
            }
            // Ending the tree's current editor keeps at most one editor active per tree.
            McTreeViewItemEditor activeItemEditor = TreeView.ActiveItemEditor;
            if (activeItemEditor != null)
            {
                activeItemEditor.EndEdit();
            }
            PlacementTarget = PickPlacementTarget();
            if (PlacementTarget != null)
            {
                BringPlacementTargetIntoView();
            }
            IsOpen = true;
            // IsOpen is read back because setting it may not take effect; if it did not, the
            // container and target are cleared so no stale state is left.
            bool rval = IsOpen;
            if (!rval)
            {
                SetValue(ItemContainerPropertyKey, null);
                PlacementTarget = null;
            }
            return rval;
        }

        /// <summary>
        /// Differs from EndEdit only in setting NeedCommitChanges to true; the flag is set before
        /// IsOpen turns false so it is already in place when the editor closes.
        /// </summary>
        public virtual void CommitEdit()
        {
            if (IsOpen)
            {
                NeedCommitChanges = true;
                IsOpen = false;
            }
        }

        public virtual void EndEdit()
        {
            if (IsOpen)
            {
                NeedCommitChanges = false;
                IsOpen = false;
            }
        }

        protected override void OnPlacementTargetChanged(UIElement oldElement, UIElement newElement)
        {
            base.OnPlacementTargetChanged(oldElement, newElement);
            if (!IsPopup)
            {
                TreeViewViewport = FindViewportElement();
            }
            MaxWidth = CalculateMaxWidth();
        }

        /// <summary>
        /// Prefers the first visual child of the header marked with IsPlacementTarget, then the
        /// header itself, then the whole item container.
        /// </summary>
        protected virtual UIElement PickPlacementTarget()
        {
            if (ItemContainer == null)
            {
                return null;
            }
            if (ItemContainerHeader != null)
            {
                UIElement rval =
                    ItemContainerHeader.FindVisualChild<UIElement>(
                        uie => GetIsPlacementTarget(uie));
                return rval ?? ItemContainerHeader;
            }
            return ItemContainer;
        }

        protected virtual void BringPlacementTargetIntoView()
        {
            var placementTargetElement = PlacementTarget as FrameworkElement;
            if (placementTargetElement == null)
            {
                return;
            }
            if (TreeViewViewport == null)
            {
                return;
            }
            // The box is clamped to the viewport size, so a target larger than the viewport is
            // scrolled to its top-left part. For example, a 500x20 target in a 300x200 viewport
            // gives a 300x20 box.
            var boundingBox = new Rect(0, 0,
                Math.Min(placementTargetElement.ActualWidth, TreeViewViewport.ActualWidth),
                Math.Min(placementTargetElement.ActualHeight, TreeViewViewport.ActualHeight));
            placementTargetElement.BringIntoView(boundingBox);
            // Forces a layout pass so the scrolled position is settled before the editor opens
            // over the target.
            placementTargetElement.UpdateLayout();
        }

        /// <summary>
        /// The tree, item and target are updated before the base handling runs; the target is
        /// hidden, not collapsed, so it keeps its space under the editor.
        /// </summary>
        protected override void OnOpened(EventArgs e)
        {
            if (TreeView != null)
            {
                TreeView.SetValue(ActiveItemEditorPropertyKey, this);
            }
            if (ItemContainer != null)
            {
                ItemContainer.SetValue(IsEditingPropertyKey, true);
            }
            if (PlacementTarget != null)
            {
                PlacementTarget.Visibility = Visibility.Hidden;
            }
            base.OnOpened(e);
        }

        /// <summary>
        /// Clearing ItemContainer also nulls the header, tree and viewport through its change
        /// callback, and clearing PlacementTarget detaches the LayoutUpdated handler, so both come
        /// after the flags that still need TreeView and ItemContainer.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (PlacementTarget != null)
            {
                PlacementTarget.Visibility = Visibility.Visible;
            }
            if (ItemContainer != null)
            {
                ItemContainer.SetValue(IsEditingPropertyKey, false);
            }
            if (TreeView != null)
            {
                TreeView.SetValue(ActiveItemEditorPropertyKey, null);
            }
            SetValue(ItemContainerPropertyKey, null);
            PlacementTarget = null;
        }

        /// <summary>
        /// Returns infinity when there is no target or viewport. Otherwise it is the viewport width
        /// minus the target's x offset within it, never below zero. For example, width 300 at x 120
        /// gives 180, and x 350 gives 0.
        /// </summary>
        private double CalculateMaxWidth()
        {
            double rval = Double.PositiveInfinity;
            if (PlacementTarget == null || TreeViewViewport == null)
            {
                return rval;
            }
            Point adjustedPosition = PlacementTarget.GetLocationInVisual(TreeViewViewport);
            rval = Math.Max(0, TreeViewViewport.ActualWidth - adjustedPosition.X);
            return rval;
        }

        private void PlacementTarget_LayoutUpdated(object sender, EventArgs e)
        {
            MaxWidth = CalculateMaxWidth();
        }
    }
}
