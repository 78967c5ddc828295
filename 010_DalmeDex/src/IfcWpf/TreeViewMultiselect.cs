/*
 * A WPF TreeView that keeps its own multi-selection in the attached IfcDocRep instead of relying
 * on the control's single SelectedItem. RefreshAllItems numbers every TviRep in depth-first order
 * into TviRepsWithIndices, and those numbers drive Ctrl toggling and Shift range selection through
 * the anchor and finish fields. Preview mouse handlers read the pointer position and the modifier
 * keys, set flags that OnSelectedItemChanged reads when the native selection then changes, and
 * clear the selection when the empty background is clicked. Each path that changes the selection
 * ends by raising SelectedItemsChanged, and SetActiveDocRep must run first because most handlers
 * do nothing while no document is attached.
 */
using DalmeDex.IfcWpf;
using Pelvira.AplicationServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TreeView = System.Windows.Controls.TreeView;

namespace DalmeDex.IfcWpf
{
    public class TreeViewMultiselect : TreeView
    {
        /// <summary>
        /// Raised after every change to the selection map, always with a fresh HandledEventArgs.
        /// </summary>
        public delegate void SelectedItemsChangedHandler(HandledEventArgs e);
        public event SelectedItemsChangedHandler SelectedItemsChanged;

        /// <summary>
        /// Document whose TviReps are shown; it also owns the index map and the selection map that
        /// this control edits.
        /// </summary>
        private IfcDocRep m_aDocRep;

        /// <summary>
        /// True keeps the system highlight brushes; see UpdateResources.
        /// </summary>
        private bool m_isDefaultTheme;
        /// <summary>
        /// One-shot substitute for a held Ctrl key, cleared again by the Ctrl branch of
        /// OnSelectedItemChanged once used.
        /// </summary>
        private bool m_isEmulatedControlKeyPressed;
        /// <summary>
        /// Set by a preview mouse handler just before it changes a selection or expands or
        /// collapses an item, so that the selection change it causes takes the special path in
        /// OnSelectedItemChanged.
        /// </summary>
        private bool m_selectedItemChangingflag;
        private TreeViewItem m_rightButtonClickResult;
        /// <summary>
        /// Lets a mouse-up on the empty background clear the selection only when the press also
        /// started there.
        /// </summary>
        private bool m_isMouseDownAndUpInTree;

        /// <summary>
        /// Shift range anchor, -1 when there is none; set by a plain click or by a Ctrl click on a
        /// new item.
        /// </summary>
        private int m_startIndex = -1;
        private int m_finishIndex = -1;
        /// <summary>
        /// Index of the item a Ctrl click toggled; reset to -1 on every left press.
        /// </summary>
        private int m_storedItemIndex = -1;

        public TreeViewItem RightButtonClickResult
        {
            get
            {
                return m_rightButtonClickResult;
            }
            set
            {
                // The value is replaced unless it equals the current one.
                if (m_rightButtonClickResult == null || !m_rightButtonClickResult.Equals(value))
                {
                    m_rightButtonClickResult = value;
                }
            }
        }

        public TreeViewMultiselect() : base()
        {
        }

        public TreeViewMultiselect(bool isDefaultTheme) : base()
        {
            m_isDefaultTheme = isDefaultTheme;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Runs at initialization so the highlight brushes are replaced before any item is
            // drawn.
            UpdateResources();
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Re-indexes the whole tree on any change to the items, so indices keep matching the
            // depth-first order.
            if (m_aDocRep != null)
            {
                RefreshAllItems();
            }
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            // Marked handled before any branch runs; the early returns inside the try also skip
            // the base call at the end.
            e.Handled = true;
            try
            {
                if (m_aDocRep == null)
                {
                    return;
                }
                // The emulated flag lets code outside this class request one Ctrl-style change.
                bool isCtrlClick = Keyboard.Modifiers.HasFlag(ModifierKeys.Control) || m_isEmulatedControlKeyPressed;
               
                if (e.NewValue is TviRep)
                {
                    TviRep newValAsTviRep = (TviRep)e.NewValue;
                    // Taken when a preview mouse handler set the flag, or when the new item is the
                    // one a Ctrl click just toggled.
                    if (m_selectedItemChangingflag || newValAsTviRep.Index == m_storedItemIndex)
                    {
                        if (m_aDocRep.SelectedTviRepsWithIndices.ContainsKey(newValAsTviRep.Index))
                        {
                            if (isCtrlClick)
                            {
                                m_aDocRep.SelectedTviRepsWithIndices.Remove(newValAsTviRep.Index);
                                newValAsTviRep.IsSelected = false;
                            }
                        }
                        else
                        {
                            // An item that is not in the map and arrives without Ctrl came only
                            // from the native selection moving, for example when an expander is
                            // collapsed, so its container is deselected.
                            if (isCtrlClick)
                            {
                                m_aDocRep.SelectedTviRepsWithIndices.Add(newValAsTviRep.Index, newValAsTviRep);
                                newValAsTviRep.IsSelected = true;
                            }
                            else
                            {
                                // ContainerFromItem finds only the direct items of its own
                                // generator, so a nested item is looked up through its parent's
                                // generator.
                                ItemContainerGenerator itemContainerGenerator = null;
                                if (newValAsTviRep.Parent != null && newValAsTviRep.Parent.ItemContainerGenerator != null)
                                {
                                    itemContainerGenerator = newValAsTviRep.Parent.ItemContainerGenerator;
                                }
                                else
                                {
                                    itemContainerGenerator = ItemContainerGenerator;
                                }

                                if (itemContainerGenerator != null)
                                {
                                    TreeViewItem storedTviRep = (TreeViewItem)itemContainerGenerator.
                                        ContainerFromItem(newValAsTviRep);
                                    if (storedTviRep != null)
                                    {
                                        storedTviRep.IsSelected = false;
                                    }
                                }
                            }
                        }
                        SelectedItemsChanged(new HandledEventArgs());
                        return;
                    }
                }

                // A flagged change whose new value is not a TviRep, such as null after a Ctrl
                // click deselected the item, gets no further handling.
                if(m_selectedItemChangingflag)
                {
                    return;
                }

                // Ctrl without the flag keeps the previously selected item and adds the new one;
                // the new item becomes the Shift anchor.
                if (isCtrlClick)
                {
                    TviRep oldValAsTviRep = (TviRep)e.OldValue;
                    if (oldValAsTviRep != null && !m_aDocRep.SelectedTviRepsWithIndices.ContainsKey(oldValAsTviRep.Index))
                    {
                        m_aDocRep.SelectedTviRepsWithIndices.Add(oldValAsTviRep.Index, oldValAsTviRep);
                        oldValAsTviRep.IsSelected = true;
                    }

                    TviRep newValAsTviRep = (TviRep)e.NewValue;
                    if (newValAsTviRep != null && !m_aDocRep.SelectedTviRepsWithIndices.ContainsKey(newValAsTviRep.Index))
                    {
                        m_aDocRep.SelectedTviRepsWithIndices.Add(newValAsTviRep.Index, newValAsTviRep);
                        newValAsTviRep.IsSelected = true;
                        m_startIndex = newValAsTviRep.Index;
                    }
                    EmulateControlKeyPress(false);
                    SelectedItemsChanged(new HandledEventArgs());
                }
                else if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                {
                    // Without an anchor, Shift behaves like a plain click.
                    if (m_startIndex >= 0)
                    {                        
                        if (e.NewValue != null && e.NewValue is TviRep)
                        {
                            TviRep newValAsTviRep = (TviRep)e.NewValue;
                            m_finishIndex = newValAsTviRep.Index;
                        }

                        if (m_finishIndex >= 0)
                        {
                            // Example: anchor 7 and clicked index 3 give the interval 3..7, and
                            // items 3, 4, 5, 6 and 7 are selected after the old selection is
                            // cleared. The anchor stays at 7 for the next Shift click.
                            int begIntervalIndex = m_startIndex;
                            int endIntervalIndex = m_finishIndex;
                            if (m_startIndex > m_finishIndex)
                            {
                                begIntervalIndex = m_finishIndex;
                                endIntervalIndex = m_startIndex;
                            }

                            foreach (TviRep selectedTviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                            {
                                selectedTviRep.IsSelected = false;
                            }
                            m_aDocRep.SelectedTviRepsWithIndices.Clear();

                            // Indices follow depth-first order regardless of expansion, so a range
                            // also takes in descendants of collapsed items.
                            for (int i = begIntervalIndex; i <= endIntervalIndex; i++)
                            {
                                if (m_aDocRep.TviRepsWithIndices.ContainsKey(i) 
                                    && !m_aDocRep.SelectedTviRepsWithIndices.ContainsKey(
                                        m_aDocRep.TviRepsWithIndices[i].Index))
                                {
                                    TviRep tviRep = m_aDocRep.TviRepsWithIndices[i];
                                    m_aDocRep.SelectedTviRepsWithIndices.Add(tviRep.Index, tviRep);
                                    tviRep.IsSelected = true;
                                }
                            }
                            SelectedItemsChanged(new HandledEventArgs());
                        }
                    }
                    else
                    {
                        DefaultSelectedItemChanged(e);
                    }
                }
                else
                {
                    DefaultSelectedItemChanged(e);                   
                }
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }

            base.OnSelectedItemChanged(e);
        }

        /// <summary>
        /// Each left press starts with the flags cleared so a flag from an earlier click cannot
        /// leak into this one.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                m_selectedItemChangingflag = false;
                m_storedItemIndex = -1;
                Point point = e.GetPosition(this);                
                HitTestResult hitTestResult = VisualTreeHelper.HitTest(this, point);

                if (hitTestResult != null)
                {
                    // A Grid hit while the event source is the tree itself means the empty
                    // background was pressed.
                    if (hitTestResult.VisualHit is Grid && e.Source != null && e.Source == this)
                    {
                        m_isMouseDownAndUpInTree = true;
                    }

                    // An expander glyph is a Path, or a Border holding one, inside the expander's
                    // ToggleButton template.
                    if (hitTestResult.VisualHit is Path ||
                        hitTestResult.VisualHit is Border && 
                        ((Border)hitTestResult.VisualHit).Child is Path)
                    {
                        System.Windows.Controls.Primitives.ToggleButton toggleButton = null;
                        if (hitTestResult.VisualHit is Path)
                        {
                            toggleButton = (System.Windows.Controls.Primitives.ToggleButton)
                                ((System.Windows.FrameworkElement)hitTestResult.VisualHit).TemplatedParent;
                        }
                        else if (hitTestResult.VisualHit is Border)
                        {
                            toggleButton = (System.Windows.Controls.Primitives.ToggleButton)
                                ((System.Windows.FrameworkElement)hitTestResult.VisualHit).TemplatedParent;
                        }

                        if (toggleButton != null)
                        {
                            // The expander is toggled here by hand; focus is moved off and back to
                            // the tree, and the event is handled so the press does not go on to
                            // the item under it.
                            Keyboard.ClearFocus();
                            if(toggleButton.IsChecked == true)
                            {
                                // Collapsing can move the native selection, so the flag routes
                                // that change through the special path in OnSelectedItemChanged.
                                m_selectedItemChangingflag = true;
                                toggleButton.IsChecked = false;
                            }
                            else
                            {
                                toggleButton.IsChecked = true;
                            }
                            Keyboard.Focus(this);
                            e.Handled = true;
                        }
                    }
                    else if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                    {
                        // Ctrl click: the containing TreeViewItem is found by walking up from the
                        // visual that was hit.
                        TreeViewItem treeViewItem = GetDependencyObjectTviParent(hitTestResult.VisualHit);
                        if (treeViewItem != null && treeViewItem.DataContext is TviRep)
                        {
                            TviRep tviRepUnderMouse = (TviRep)treeViewItem.DataContext;
                            m_storedItemIndex = tviRepUnderMouse.Index;
                            m_selectedItemChangingflag = true;
                            // Flipping IsSelected raises OnSelectedItemChanged, where the stored
                            // index and the flag make it add or remove the item.
                            treeViewItem.IsSelected = !treeViewItem.IsSelected;
                            SelectedItemsChanged(new HandledEventArgs());
                        }
                    }
                }
            }
            catch(Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            try
            {
                Point point = e.GetPosition(this);
                HitTestResult hitTestResult = VisualTreeHelper.HitTest(this, point);
                // Clears the selection only when both the press and the release landed on the
                // empty background.
                if (hitTestResult != null && hitTestResult.VisualHit is Grid && e.Source != null && e.Source == this && m_isMouseDownAndUpInTree)
                {
                    ResetSelection();
                    m_isMouseDownAndUpInTree = false;
                    e.Handled = true;
                }
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }
        }

        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
        {
            if (m_aDocRep == null)
            {
                return;
            }
            try
            {
                Point point = e.GetPosition(this);
                HitTestResult hitTestResult = VisualTreeHelper.HitTest(this, point);
                // A right click on the background forgets the last right-click target.
                if (hitTestResult.VisualHit is Grid && e.Source != null && e.Source == this)
                {
                    m_rightButtonClickResult = null;
                }
                else
                {
                    TreeViewItem treeViewItem = GetDependencyObjectTviParent(hitTestResult.VisualHit);
                    if (treeViewItem != null && treeViewItem.DataContext is TviRep)
                    {
                        TviRep tviRepUnderMouse = (TviRep)treeViewItem.DataContext;
                        // Right-clicking an item outside the selection makes it the only selected
                        // item; right-clicking an item already selected keeps the whole
                        // multi-selection.
                        if (!tviRepUnderMouse.IsSelected)
                        {
                            foreach (TviRep selectedTviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                            {
                                selectedTviRep.IsSelected = false;
                            }
                            m_aDocRep.SelectedTviRepsWithIndices.Clear();
                            m_aDocRep.SelectedTviRepsWithIndices.Add(tviRepUnderMouse.Index, tviRepUnderMouse);
                            tviRepUnderMouse.IsSelected = true;
                            SelectedItemsChanged(new HandledEventArgs());
                        }
                    }
                    // Set even when no TreeViewItem was found, in which case it becomes null.
                    m_rightButtonClickResult = treeViewItem;
                }
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Shift with Up or Down is swallowed, because range selection here is driven only
                // by mouse clicks.
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                {
                    if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
                    {
                        e.Handled = true;
                    }
                }
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Overridden without calling the base, so the TreeView's own arrow-key navigation and
        /// selection never run.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            // Dropping onto the tree is refused for every drag.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            try
            {
                // Walks up the visual tree to the enclosing IfcWpfWindow to read its active
                // document, which may differ from m_aDocRep.
                DependencyObject parentTopLevelControl = VisualTreeHelper.GetParent(this);
                while (!(parentTopLevelControl is IfcWpfWindow) && parentTopLevelControl != null)
                {
                    parentTopLevelControl = VisualTreeHelper.GetParent(parentTopLevelControl);
                }

                IfcDocRep ifcDocRep = null;
                if (parentTopLevelControl is IfcWpfWindow ifcWpfWindow)
                {
                    ifcDocRep = ifcWpfWindow.GetActiveDocRep();
                }

                // The selection is cleared on a background right click only when that document
                // shows folders.
                if (ifcDocRep != null && ifcDocRep.IsShowFolders 
                    && e.Source != null && e.Source == this && e.OriginalSource is Grid)
                {
                    ResetSelection();
                }
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }
            base.OnContextMenuOpening(e);
        }

        /// <summary>
        /// Returns all descendants in depth-first pre-order. Example: A with children B (which
        /// holds C) and D gives B, C, D.
        /// </summary>
        private List<TviRep> GetAllTviRepChilds(TviRep tviRep)
        {
            List<TviRep> allTviReps = new List<TviRep>();
            if (tviRep != null)
            {
                foreach (TviRep ochildTviRep in tviRep.TviReps)
                {
                    allTviReps.Add(ochildTviRep);
                    allTviReps.AddRange(GetAllTviRepChilds(ochildTviRep));
                }
            }

            return allTviReps;
        }

        /// <summary>
        /// Starts from the parent of the hit visual and stops at the first TreeViewItem ancestor;
        /// returns null if none is found before the root.
        /// </summary>
        private TreeViewItem GetDependencyObjectTviParent(DependencyObject dependencyObject)
        {
            DependencyObject treeViewItemAsDependencyObject = 
                VisualTreeHelper.GetParent(dependencyObject);
            try
            {
                while(treeViewItemAsDependencyObject != null 
                    && !(treeViewItemAsDependencyObject is TreeViewItem))
                {
                    treeViewItemAsDependencyObject = VisualTreeHelper.GetParent(
                        treeViewItemAsDependencyObject);
                }
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }

            TreeViewItem treeViewItem = null;
            if (treeViewItemAsDependencyObject is TreeViewItem)
            {
                treeViewItem = (TreeViewItem)treeViewItemAsDependencyObject;
            }

            return treeViewItem;
        }

        /// <summary>
        /// A null document is ignored, so the previous document stays attached.
        /// </summary>
        public void SetActiveDocRep(IfcDocRep ifcDocRep)
        {
            if (ifcDocRep != null)
            {
                m_aDocRep = ifcDocRep;
                // Setting ItemsSource triggers OnItemsChanged, which indexes the new items.
                ItemsSource = m_aDocRep.TviReps;
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Plain-click behaviour: the new item replaces the whole selection and becomes the Shift
        /// anchor, and the previous Shift end is dropped.
        /// </summary>
        private void DefaultSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (m_aDocRep == null)
                {
                    return;
                }

                foreach (TviRep selectedTviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                {
                    selectedTviRep.IsSelected = false;
                }

                m_aDocRep.SelectedTviRepsWithIndices.Clear();

                TviRep newSelectedTviRep = (TviRep)e.NewValue;
                if (newSelectedTviRep != null && !m_aDocRep.SelectedTviRepsWithIndices.ContainsKey(newSelectedTviRep.Index))
                {
                    m_aDocRep.SelectedTviRepsWithIndices.Add(newSelectedTviRep.Index, newSelectedTviRep);
                    newSelectedTviRep.IsSelected = true;
                }

                // The anchor is set only when exactly one item ended up selected, and stays -1
                // when the new value was null.
                if (m_aDocRep.SelectedTviRepsWithIndices.Count == 1 && m_aDocRep.SelectedTviRepsWithIndices.
                    Values.First() != null)
                {
                    m_startIndex = m_aDocRep.SelectedTviRepsWithIndices.Values.First().Index;
                }
                else
                {
                    m_startIndex = -1;
                }

                m_finishIndex = -1;
                SelectedItemsChanged(new HandledEventArgs());
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }
        }

        /// <summary>
        /// Pass true before changing the selection from code to make that change act like a Ctrl
        /// click.
        /// </summary>
        public void EmulateControlKeyPress(bool state)
        {
            m_isEmulatedControlKeyPressed = state;
        }

        /// <summary>
        /// Rebuilds the index map from scratch. Example: roots A (children B, which holds C, and D)
        /// and E get A=0, B=1, C=2, D=3, E=4.
        /// </summary>
        public void RefreshAllItems()
        {
            try
            {
                if (m_aDocRep == null)
                {
                    return;
                }

                // Cleared first because RegisterTviRep adds keys and a repeated index would clash.
                m_aDocRep.TviRepsWithIndices.Clear();

                int tviRepIndex = 0;

                foreach (TviRep tviRep in m_aDocRep.TviReps)
                {
                    RegisterTviRep(m_aDocRep, tviRep, tviRepIndex);
                    tviRepIndex++;

                    foreach (TviRep childTviRep in GetAllTviRepChilds(tviRep))
                    {
                        RegisterTviRep(m_aDocRep, childTviRep, tviRepIndex);
                        tviRepIndex++;
                    }
                }
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }
        }

        /// <summary>
        /// Writes the index into the item and into the map, so both agree.
        /// </summary>
        private void RegisterTviRep(IfcDocRep ifcDocRep, TviRep tviRep, int index)
        {
            if (ifcDocRep == null)
            {
                return;
            }

            tviRep.Index = index;
            ifcDocRep.TviRepsWithIndices.Add(index, tviRep);
        }

        /// <summary>
        /// Does nothing when the document has no items.
        /// </summary>
        public void Reset()
        {
            if (m_aDocRep != null && m_aDocRep.TviReps.Any())
            {
                m_startIndex = -1;
                m_finishIndex = -1;
                foreach(TviRep tviRep in m_aDocRep.TviRepsWithIndices.Values)
                {
                    // Breaks the link from each node back to its tree item before the items are
                    // discarded.
                    if(tviRep.IfcNodeRep != null)
                    {
                        tviRep.IfcNodeRep.TviRep = null;
                    }
                }
                m_aDocRep.TviRepsWithIndices.Clear();
                m_aDocRep.TviReps.Clear();
                ResetSelection();
            }
        }

        public void ResetSelection()
        {
            try
            {
                // Returns early only when both the item selection and the selected object ids are
                // empty, so selected ids alone still lead to a SelectedItemsChanged.
                if (m_aDocRep == null ||
                    (!m_aDocRep.SelectedTviRepsWithIndices.Any() 
                    && !m_aDocRep.SelectedMcObjectIds.Any()))
                {
                    return;
                }

                foreach (TviRep itviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                {
                    itviRep.IsSelected = false;
                }

                m_aDocRep.SelectedTviRepsWithIndices.Clear();

                // The native SelectedItem is deselected through its container as well, using the
                // parent's generator for nested items.
                if (SelectedItem is TviRep)
                {
                    TviRep tviRep = (TviRep)SelectedItem;
                    var itemContainerGenerator =
                                    tviRep.Parent == null ? ItemContainerGenerator : tviRep.Parent.ItemContainerGenerator;                    
                    if (itemContainerGenerator != null)
                    {
                        TreeViewItem treeViewItem = (TreeViewItem)itemContainerGenerator.ContainerFromItem(SelectedItem);
                        if (treeViewItem != null)
                        {
                            treeViewItem.IsSelected = false;
                        }
                    }
                }
                SelectedItemsChanged(new HandledEventArgs());
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }
        }

        /// <summary>
        /// With a custom theme, the selection and inactive-selection brushes become transparent and
        /// the selected text uses the theme's text brush.
        /// </summary>
        public void UpdateResources()
        {
            if (m_isDefaultTheme)
            {
                return;
            }
            try
            {
                // Each key is removed before it is added because adding a key that already exists
                // throws, and this method is public and may run more than once.
                Resources.Remove(SystemColors.HighlightBrushKey);
                Resources.Add(SystemColors.HighlightBrushKey, Brushes.Transparent);
                Resources.Remove(SystemColors.HighlightTextBrushKey);
                Resources.Add(SystemColors.HighlightTextBrushKey, ThemeProvider.Theme.TextBrush);
                Resources.Remove(SystemColors.InactiveSelectionHighlightBrushKey);
                Resources.Add(SystemColors.InactiveSelectionHighlightBrushKey, Brushes.Transparent);
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
            }
        }
    }
}
