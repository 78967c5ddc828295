/*
 * Handles the IFC panel's control events. Tree selection, expansion, mouse and key events are
 * translated into model selection, highlighting, lazy child building, folder editing and command
 * calls. TreeView_SelectedItemsChanged works out which actions the current selection allows. It
 * writes them to m_isDeletionEnabled, m_isUpdateModelEnabled and
 * IfcButtonStateProvider.ButtonState, and the key handler and context menu read them back. Flags
 * such as m_isSelectionChangedByPlatform, m_isGroupingTypeChangedByUser and m_isMouseMoveInTvi
 * pass state from one handler to the next, so the order in which events fire matters. The helper
 * methods at the end walk the visual tree, the TviRep tree and the IFC node parent indices, and
 * build grouping items from GroupTemplate trees.
 */
using System;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.AplicationServices;
using DalmeDex.IfcWpf.GD;
using Pelvira.BimControls;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Threading;

namespace DalmeDex.IfcWpf
{
    /// <summary>
    /// Interaction logic for IfcWpfWindow.xaml
    /// </summary>
    public partial class IfcWpfWindow : UserControl, IWpfNetBimTreeView, INotifyPropertyChanged
    {
        #region Auxiliary methods

        /// <summary>
        /// Widens an editable grouping combo box so its widest text item fits, then replaces its
        /// highlight brushes; each step has its own try so a failure in one still lets the other
        /// run.
        /// </summary>
        private void comboBoxGrouping_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox comboBox = (ComboBox)sender;

                try
                {
                    // Only a combo box whose template has the PART_EditableTextBox part gets the
                    // width adjustment; for any other combo box the lookup gives null and the
                    // measuring is skipped.
                    System.Windows.Controls.TextBox comboTextBox = comboBox.Template.FindName("PART_EditableTextBox", comboBox) as System.Windows.Controls.TextBox;

                    if (comboTextBox != null)
                    {
                        double maxTextWidth = 0.0;
                        double currComboItemTextWidth;

                        // Each string item is measured with the combo box's own font family,
                        // style, weight, stretch and size and the current DPI, so the width
                        // matches what is drawn; non-string contents are not measured.
                        foreach (ComboBoxItem item in comboBox.Items)
                        {
                            if (item != null && item.Content is String)
                            {
                                currComboItemTextWidth = new FormattedText(item.Content.ToString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                    new Typeface(comboBox.FontFamily, comboBox.FontStyle, comboBox.FontWeight, comboBox.FontStretch), comboBox.FontSize,
                                    ThemeProvider.Theme.SystemWindowTextBrush, new NumberSubstitution(), TextFormattingMode.Display, VisualTreeHelper.GetDpi(this).PixelsPerDip).Width;
                                if (currComboItemTextWidth > maxTextWidth)
                                {
                                    maxTextWidth = currComboItemTextWidth;
                                }
                                
                            }
                        }

                        // A fixed 18.0 is added to the widest text, e.g. a widest item of 120.4
                        // gives 138.4, and the box only ever grows, never shrinks.
                        double comboWidth = maxTextWidth + 18.0;

                        // Width is NaN when no explicit width is set, and a comparison with NaN is
                        // false, so in that case the width is left unchanged.
                        if (comboWidth > comboBox.Width)
                        {
                            comboBox.Width = comboWidth;
                        }
                    }
                }
                catch (Exception aEx)
                {
                    McContext.DebugOutputMessage(aEx);
                }

                // Removing each key before adding it lets the Add succeed when the key is already
                // in the dictionary, as happens when Loaded fires again for the same combo box.
                try
                {
                    // Fix comboBox HighlightBrush and HighlightTextBrush in Colorado theme
                    comboBox.Resources.Remove(System.Windows.SystemColors.HighlightBrushKey);
                    comboBox.Resources.Add(System.Windows.SystemColors.HighlightBrushKey, System.Windows.Media.Brushes.Transparent);
                    comboBox.Resources.Remove(System.Windows.SystemColors.HighlightTextBrushKey);
                    comboBox.Resources.Add(System.Windows.SystemColors.HighlightTextBrushKey, ThemeProvider.Theme.SystemWindowTextBrush);
                }
                catch (Exception aEx)
                {
                    McContext.DebugOutputMessage(aEx);
                }
            }    
        }

        //---------------------------------------------------------------------

        private void comboBoxGrouping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the tree when the user picks another grouping, keeping the wait cursor up
            // until the finally block restores it.
            if (m_aDocRep == null || treeView == null)
                return;

            // While m_isGroupingTypeChangedByUser is false, the change is taken in and the flag is
            // set, without a rebuild; only later changes rebuild the tree.
            if (!m_isGroupingTypeChangedByUser)
            {
                m_isGroupingTypeChangedByUser = true;
                return;
            }

            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // The saved last-expanded item belongs to the tree that is about to be rebuilt, so
                // it is cleared to keep TreeViewItem_Expanded from comparing against a stale
                // container.
                m_aDocRep.LastExpandedTreeViewItem = null;

                // When GroupingPattern is changed => SelectionChanged event of treeView is happened
                UpdateGroupingPattern();
                // With this configuration bit set, the flag makes TreeView_SelectedItemsChanged
                // skip pushing the tree selection back into the model for the selection change
                // raised by the rebuild.
                m_isSelectionChangedByPlatform = ((McContext.ConfigurationID & ConfigurationID.BricsCAD) != 0);
                treeView.Reset();
                ShowIfcInTreeView(null);
                UpdateNearVisibleNotExpandedTviParents();
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        //---------------------------------------------------------------------

        private void comboBoxGrouping_DropDownClosed(object sender, System.EventArgs e)
        {
            if (treeView != null)
                treeView.Focus();
        }

        //---------------------------------------------------------------------

        private void IfcWpfWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Escape end a folder rename, Escape also clears the tree selection, Delete
            // runs the delete command and F2 starts renaming a folder; Enter, Delete and F2 do
            // nothing while the panel is modal.
            switch (e.Key)
            {
                case Key.Enter:
                    {
                        if (IsModal)
                            return;

                        EndFolderEdit(true);
                        break;
                    }

                case Key.Escape:
                    {
                        // In a modal state the rename is left alone, but the selection is still
                        // reset.
                        if (!IsModal)
                            EndFolderEdit(false);

                        if (treeView == null)
                            return;

                        // Marks the coming selection change as made by the panel before
                        // ResetSelection raises it.
                        m_isSelectionChangedByPanel = true;
                        treeView.ResetSelection();
                        break;
                    }

                case Key.Delete:
                    {
                        // m_isDeletionEnabled is the value last computed in
                        // TreeView_SelectedItemsChanged, so Delete follows the same rule as the
                        // delete button.
                        if (IsModal || !m_isDeletionEnabled)
                            return;

                        m_isSelectionChangedByPanel = true;

                        McContext.ExecuteCommand("DeleteIfcEntity");
                        break;
                    }
                    
                case Key.F2:
                    {
                        if (IsModal)
                            return;

                        // Rename starts only when exactly one item is selected and that item is a
                        // TviRepFolder.
                        if (m_aDocRep != null && m_aDocRep.SelectedTviRepsWithIndices.Count == 1 && 
                            m_aDocRep.SelectedTviRepsWithIndices.Values.First() is TviRepFolder)
                        {
                            TviRepFolder tviRepFolder = (TviRepFolder)m_aDocRep.SelectedTviRepsWithIndices.Values.First();

                            BeginFolderEdit(tviRepFolder);
                        }
                        break;
                    }

                default:
                    break;
            }
        }

        //---------------------------------------------------------------------

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Either applies the stored scroll offset again during a modal apply or records the
            // user's current offset in m_aDocRep.
            if (m_aDocRep == null)
                return;

            // Scrolling and UpdateLayout can raise ScrollChanged again, so the offset is applied
            // again on each event, at most 10 times in total, counted by
            // m_scrollViewerStateApplyingInModalTryCounter.
            if (m_isScrollViewerStateApplyingInModal)
            {
                if (m_scrollViewer != null && m_scrollViewerStateApplyingInModalTryCounter < 10)
                {
                    ++m_scrollViewerStateApplyingInModalTryCounter;

                    m_scrollViewer.ScrollToVerticalOffset(m_aDocRep.ScrollViewerVerticalOffset);
                    m_scrollViewer.UpdateLayout();
                }
            }
            else if (!m_isBlockScrollChanged)
            {
                // m_isBlockScrollChanged stops offsets caused by the code itself from overwriting
                // the saved user position.
                m_aDocRep.ScrollViewerVerticalOffset = e.VerticalOffset;
            }
        }

        //---------------------------------------------------------------------

        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When a text box becomes visible, the caret goes to the start and the box takes
            // keyboard focus so typing can begin at once; hiding it does nothing.
            if (sender is TextBox && e.NewValue is bool && (bool)e.NewValue)
            {
                TextBox txb = (TextBox)sender;

                txb.SelectionStart = 0;
                txb.Focus();
            }
        }

        //---------------------------------------------------------------------

        private void TreeView_SelectedItemsChanged(System.ComponentModel.HandledEventArgs e)
        {
            // Handling the event once per change: the first handler marks it handled, so any later
            // call for the same args returns at once.
            if (e.Handled)
                return;

            e.Handled = true;

            if (IsModal)
                return;

            if (m_aDocRep == null || treeView == null)
                return;

            // A platform-driven change is consumed once: the flag is cleared and Handled is set
            // back to false, and nothing is pushed to the model or highlighted.
            if (m_isSelectionChangedByPlatform)
            {
                m_isSelectionChangedByPlatform = false;
                e.Handled = false;
            }
            else
            {
                SelectInModelByTreeViewSelection();
                HighlightIfcProjectEntities();
            }

            // From here the selection sets the allowed actions. With nothing selected, every
            // action stays disabled.
            ShowSelectedIfcObjectProperties();

            // Updating buttons state:
            bool isButtonShowOnDrawingEnabled = false;
            bool isButtonHideOnlyThisEnabled = false;

            m_isDeletionEnabled = false;
            m_isUpdateModelEnabled = false;

            int selectedTviRepsCount = m_aDocRep.SelectedTviRepsWithIndices.Count;
            if (selectedTviRepsCount == 1)
            {
                TviRep selectedTviRep = m_aDocRep.SelectedTviRepsWithIndices.Values.First();
                // Show on drawing needs a single TviRepCommon whose node has a non-zero handle,
                // i.e. an object that exists in the drawing.
                if (selectedTviRep is TviRepCommon)
                {
                    if (selectedTviRep.IfcNodeRep != null)
                    {
                        if (selectedTviRep.IfcNodeRep.Node != null && selectedTviRep.IfcNodeRep.Node.Handle != 0)
                            isButtonShowOnDrawingEnabled = true;
                    }
                }

                // For a single item, delete and hide-only-this exclude each other: project nodes
                // and folders can be deleted, anything else can be hidden.
                if (selectedTviRep.IsProjectNode || selectedTviRep is TviRepFolder)
                {
                    m_isDeletionEnabled = true;
                }
                else
                {
                    isButtonHideOnlyThisEnabled = true;
                }

                // Update model is offered for a single project node only when its file rep is
                // found and reports IsFileChanged.
                if (selectedTviRep.IsProjectNode && selectedTviRep.IfcNodeRep != null)
                {
                    IfcFileRep aIfcFileRep = GetIfcFileRep(selectedTviRep.IfcNodeRep);
                    if (aIfcFileRep != null && aIfcFileRep.IsFileChanged)
                    {
                        m_isUpdateModelEnabled = true;
                    }
                }
            }
            else if (selectedTviRepsCount > 1)
            {
                // For several items every action starts enabled and each item can only turn
                // actions off. Example: two project nodes whose files both changed keep delete and
                // update on and turn hide off.
                isButtonHideOnlyThisEnabled = true;
                m_isDeletionEnabled = true;
                m_isUpdateModelEnabled = true;

                foreach (TviRep tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                {
                    if (tviRep.IsProjectNode || tviRep is TviRepFolder)
                    {
                        isButtonHideOnlyThisEnabled = false;
                    }
                    else
                    {
                        m_isDeletionEnabled = false;
                    }

                    // Any non-project item turns update off, and so does a project TviRepCommon
                    // whose file rep is missing or unchanged; a project node that is not a
                    // TviRepCommon leaves it on.
                    if (!tviRep.IsProjectNode)
                    {
                        m_isUpdateModelEnabled = false;
                    }
                    else if (tviRep is TviRepCommon && tviRep.IfcNodeRep != null)
                    {
                        IfcFileRep aIfcFileRep = GetIfcFileRep(tviRep.IfcNodeRep);
                        if (aIfcFileRep == null || !aIfcFileRep.IsFileChanged)
                        {
                            m_isUpdateModelEnabled = false;
                        }
                    }
                }
            }
            
            IfcButtonStateProvider.ButtonState.ButtonShowOnDrawingEnabled = isButtonShowOnDrawingEnabled;
            // Show/hide in model and show/hide only this share one value, so the two buttons are
            // always enabled together.
            IfcButtonStateProvider.ButtonState.ButtonShowHideInModelEnabled = isButtonHideOnlyThisEnabled;
            IfcButtonStateProvider.ButtonState.ButtonShowHideOnlyThisEnabled = isButtonHideOnlyThisEnabled;
            IfcButtonStateProvider.ButtonState.ButtonDeleteEnabled = m_isDeletionEnabled;
            IfcButtonStateProvider.ButtonState.ButtonUpdateModelEnabled = m_isUpdateModelEnabled;

            // Any folder rename in progress is committed after the selection changes.
            EndFolderEdit(true);
        }

        //---------------------------------------------------------------------

        private void TreeView_Drop(object sender, DragEventArgs e)
        {
            // Marked handled after the import so the drop does not also reach outer handlers.
            ImportIfcByDrop(e);
            e.Handled = true;
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// The tree items that hold an item, from its parent up to the top of the tree.
        /// </summary>
        public List<TreeViewItem> GetAllTviParents(TreeViewItem tvi)
        {
            // The walk goes up the visual tree and skips elements that are not TreeViewItem; it
            // stops at the owning TreeView, which is not in the result. Nearest parent comes
            // first.
            var parents = new List<TreeViewItem>();
            DependencyObject parent = VisualTreeHelper.GetParent(tvi);
            while (parent != null && !(parent is TreeView))
            {
                if (parent is TreeViewItem)
                    parents.Add((TreeViewItem)parent);
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parents;
        }

        //---------------------------------------------------------------------

        private void Folder_Drop(object sender, DragEventArgs e)
        {
            // Handled is set first so the bubbling drop never reaches TreeView_Drop as well, which
            // would import a second time without a target folder.
            e.Handled = true;

            if (sender is TreeViewItem && ((TreeViewItem)sender).DataContext is TviRepFolder)
            {
                // The target folder is stored in m_importTargetTviRepFolder before ImportIfcByDrop
                // runs, because the import reads the target from that field.
                m_importTargetTviRepFolder = (TviRepFolder)((TreeViewItem)sender).DataContext;
                ImportIfcByDrop(e);
            }
        }

        //---------------------------------------------------------------------

        private void TreeView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Picks the menu (the tree's own menu for a click on empty space, the item's menu for
            // a click on an item) and sets each entry's visibility; setting Handled stops the menu
            // from opening.
            if (m_aDocRep == null || treeView == null)
                return;

            ItemCollection contextMenuItems = null;

            if (treeView.RightButtonClickResult == null)
            {
                // Empty space has only the create-folder action, so with folders hidden there is
                // nothing to show.
                if (!m_aDocRep.IsShowFolders)
                {
                    e.Handled = true;
                    return;
                }

                if (treeView.ContextMenu != null)
                    contextMenuItems = treeView.ContextMenu.Items;
            }
            else
            {
                // The item menu is suppressed when all five action flags from the last selection
                // change are off.
                if (!IfcButtonStateProvider.ButtonState.ButtonShowOnDrawingEnabled
                    && !IfcButtonStateProvider.ButtonState.ButtonShowHideInModelEnabled
                    && !IfcButtonStateProvider.ButtonState.ButtonShowHideOnlyThisEnabled
                    && !IfcButtonStateProvider.ButtonState.ButtonUpdateModelEnabled
                    && !IfcButtonStateProvider.ButtonState.ButtonDeleteEnabled)
                {
                    e.Handled = true;
                    return;
                }

                if (treeView.RightButtonClickResult.ContextMenu != null)
                    contextMenuItems = treeView.RightButtonClickResult.ContextMenu.Items;
            }

            if (contextMenuItems == null)
            {
                e.Handled = true;
                return;
            }

            if (treeView.RightButtonClickResult == null)
            {
                foreach (Control ctrl in contextMenuItems)
                {
                    if (ctrl is MenuItem)
                    {
                        MenuItem mi = (MenuItem)ctrl;
                        if (mi.Header is string)
                        {
                            string header = (string)mi.Header;

                            // On empty space only the create-folder entry is shown, and only while
                            // folders are shown; every other entry, separators included, is
                            // collapsed.
                            mi.Visibility = m_aDocRep.IsShowFolders && header == Properties.Resources.IDS_CREATE_FOLDER ? 
                                Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        ctrl.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                TreeViewItem tvi = treeView.RightButtonClickResult;

                // The two flags track the show/hide group and the create/update/delete group, so
                // the separator can appear only when both groups have a visible entry.
                bool isVisibleMenuItemsExist = false;
                bool isDeletionOrUpdateMenuItemExist = false;

                foreach (Control ctrl in contextMenuItems)
                {
                    if (ctrl is MenuItem)
                    {
                        MenuItem mi = (MenuItem)ctrl;
                        if (mi.Header is string)
                        {
                            string header = (string)mi.Header;

                            if (header == Properties.Resources.IDS_SHOW_ON_DRAWING)
                            {
                                bool isVisible = IfcButtonStateProvider.ButtonState.ButtonShowOnDrawingEnabled;
                                mi.Visibility = GetControlVisibilityByBool(isVisible);
                                if (isVisible)
                                    isVisibleMenuItemsExist = true;
                            }
                            else if (header == Properties.Resources.IDS_SHOW_HIDE_IN_MODEL)
                            {
                                bool isVisible = IfcButtonStateProvider.ButtonState.ButtonShowHideInModelEnabled;
                                mi.Visibility = GetControlVisibilityByBool(isVisible);
                                if (isVisible)
                                    isVisibleMenuItemsExist = true;
                            }
                            else if (header == Properties.Resources.IDS_SHOW_HIDE_ONLY_THIS)
                            {
                                bool isVisible = IfcButtonStateProvider.ButtonState.ButtonShowHideOnlyThisEnabled;
                                mi.Visibility = GetControlVisibilityByBool(isVisible);
                                if (isVisible)
                                    isVisibleMenuItemsExist = true;
                            }
                            else if (header == Properties.Resources.IDS_CREATE_FOLDER)
                            {
                                // A folder can be made only inside the right-clicked folder, with
                                // at most one item selected, and only if the folder text does not
                                // end in ".ifc" in any letter case, e.g. "Site.IFC" blocks it.
                                bool isVisible = (m_aDocRep.IsShowFolders && 
                                    m_aDocRep.SelectedTviRepsWithIndices.Count <= 1 && 
                                    tvi != null && tvi.DataContext is TviRepFolder && 
                                    !GetFolderText((TviRepFolder)tvi.DataContext).ToLower().EndsWith(".ifc"));

                                mi.Visibility = GetControlVisibilityByBool(isVisible);
                                if (isVisible)
                                    isDeletionOrUpdateMenuItemExist = true;
                            }
                            else if (header == Properties.Resources.IDS_UPDATE_MODEL)
                            {
                                bool isVisible = IfcButtonStateProvider.ButtonState.ButtonUpdateModelEnabled;

                                mi.Visibility = GetControlVisibilityByBool(isVisible);
                                if (isVisible)
                                    isDeletionOrUpdateMenuItemExist = true;
                            }
                            else if (header == Properties.Resources.IDS_DELETE)
                            {
                                bool isVisible = IfcButtonStateProvider.ButtonState.ButtonDeleteEnabled;

                                mi.Visibility = GetControlVisibilityByBool(isVisible);
                                if (isVisible)
                                    isDeletionOrUpdateMenuItemExist = true;
                            }
                        }
                    }
                }

                // Only the first Separator in the menu is set; the loop stops after it.
                foreach (Control ctrl in treeView.RightButtonClickResult.ContextMenu.Items)
                {
                    if (ctrl is Separator)
                    {
                        ctrl.Visibility = GetControlVisibilityByBool(isVisibleMenuItemsExist && isDeletionOrUpdateMenuItemExist);
                        break;
                    }
                }
            }
        }

        //---------------------------------------------------------------------

        private void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            // Tells dockPanelTreeView_MouseMove that this move was over a tree item.
            m_isMouseMoveInTvi = true;

            System.Windows.Point newPointTvi = e.GetPosition(this);

            // Position is taken relative to this control, and the handler stops when the pointer
            // has not moved, so repeated events at one spot do not restart the preselection.
            if (newPointTvi.Equals(m_oldPointTvi))
                return;

            m_oldPointTvi = newPointTvi;

            if (sender is TreeViewItem && ((TreeViewItem)sender).DataContext is TviRep)
            {
                m_newTviRep = (TviRep)((TreeViewItem)sender).DataContext;
                // Preselection restarts only when the pointer reaches a different TviRep: the
                // pending timer is stopped, PreselectObjectInModel(0) starts a new one and the
                // item is remembered in m_oldTviRep.
                if (!m_newTviRep.Equals(m_oldTviRep)) // Don't use != because of the overloaded operator in TviRepCommon
                {
                    // If we already have timer => stop it. We'll start new timer:
                    if (m_preselect_timer != null)
                        m_preselect_timer.Stop();
                    PreselectObjectInModel(0);
                    m_oldTviRep = m_newTviRep;
                }
            }
        }

        //---------------------------------------------------------------------

        private void TreeViewMultiselect_MouseMove(object sender, MouseEventArgs e)
        {
            // When the last move was not over an item, any pending preselection timer is stopped
            // so leaving the items does not preselect.
            if (!m_isMouseMoveInTvi)
            {
                if (m_preselect_timer != null)
                    m_preselect_timer.Stop();
            }
        }

        //---------------------------------------------------------------------

        private void TreeViewMultiselect_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the tree removes the model highlight of the last hovered item; m_oldTviRep
            // itself is kept.
            if (m_oldTviRep != null)
            {
                SetModelHighlightByTviRep(m_oldTviRep, false);
            }
        }

        //---------------------------------------------------------------------

        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded is a routed event that bubbles through ancestor items; checking that the
            // sender is the source keeps only the expanded item itself in play.
            e.Handled = true;

            if (m_aDocRep == null || treeView == null)
                return;

            if (!(e.Source is TreeViewItem))
                return;

            TreeViewItem tvi = (TreeViewItem)e.Source;
            if (sender != tvi)
                return;
            if (!(tvi.DataContext is TviRep))
                return;

            TviRep tviRep = (TviRep)tvi.DataContext;
            // The TviRep gets the item's container generator and expansion state, so later code
            // can work on the rep without the visual item.
            if (tvi.ItemContainerGenerator != null)
                tviRep.ItemContainerGenerator = tvi.ItemContainerGenerator;

            tviRep.IsExpanded = tvi.IsExpanded;

            // A second Expanded for the same item as the last one does nothing;
            // TreeViewItem_Collapsed and a grouping change clear LastExpandedTreeViewItem so a
            // real new expansion is processed.
            if (m_aDocRep.LastExpandedTreeViewItem != null && m_aDocRep.LastExpandedTreeViewItem.Equals(tvi))
                return;

            m_aDocRep.LastExpandedTreeViewItem = tvi;

            // Children are built only when IsNeedToProcess finds the auxiliary first child; in
            // both branches the near collapsed parents and the tree selection are updated
            // afterwards.
            if (!IsNeedToProcess(tviRep))
            {
                UpdateNearVisibleNotExpandedTviParents();
                SelectInTreeByMcObjectId();
                return;
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Focus moves to the tree before the children are built, and RefreshAllItems then
            // makes the new children appear.
            treeView.Focus();
            ProcessTviRepChilds(tviRep);

            treeView.RefreshAllItems();

            UpdateNearVisibleNotExpandedTviParents();
            SelectInTreeByMcObjectId();

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        //---------------------------------------------------------------------

        private bool IsNeedToProcess(TviRep tviRep)
        {
            // True only for a non-null rep that has children and whose first child is marked
            // IsAuxiliary; an item with no children is never processed.
            return (tviRep != null && tviRep.TviReps.Any() && tviRep.TviReps.First().IsAuxiliary);
        }

        //---------------------------------------------------------------------

        private void TreeViewItem_Collapsed(object sender, RoutedEventArgs e)
        {
            // Uses the same sender-equals-source check as TreeViewItem_Expanded, and the rep's
            // IsExpanded is updated even when there is no m_aDocRep.
            e.Handled = true;

            if (!(e.Source is TreeViewItem))
                return;

            TreeViewItem tvi = (TreeViewItem)e.Source;
            if (sender != tvi)
                return;
            if (!(tvi.DataContext is TviRep))
                return;
            
            ((TviRep)tvi.DataContext).IsExpanded = tvi.IsExpanded;

            if (m_aDocRep == null)
                return;
            
            // Clearing the last expanded item means expanding the same item again is handled in
            // full.
            m_aDocRep.LastExpandedTreeViewItem = null;
            UpdateNearVisibleNotExpandedTviParents();
        }

        //---------------------------------------------------------------------

        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking every bring-into-view request as handled keeps the enclosing scroll viewer
            // from scrolling to an item when it is selected or focused.
            e.Handled = true;
        }

        //---------------------------------------------------------------------

        private void dockPanelTreeView_MouseMove(object sender, MouseEventArgs e)
        {
            // m_isMouseMoveInTvi is set by TreeViewItem_MouseMove and cleared at the end of this
            // handler, so when the item handler runs first for the same move it is true only over
            // an item; otherwise the hover highlight is removed and forgotten.
            if (!m_isMouseMoveInTvi && m_oldTviRep != null)
            {
                SetModelHighlightByTviRep(m_oldTviRep, false);
                m_oldTviRep = null;
            }

            m_isMouseMoveInTvi = false;
        }

        //---------------------------------------------------------------------

        private void propertyGrid_SelectedObjectChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // When Generic or Object parameters grid collapsed => save its Height in m_lastNotZeroHeight value
            if (propertyGridRowDef.ActualHeight != 0.0)
            {
                // A non-zero row height is saved before any change, so a later object can restore
                // the height the user last had.
                m_lastNotZeroHeight = propertyGridRowDef.ActualHeight;
            }

            //-------------------------

            if (e.NewValue != null)
            {
                propertyGrid.Visibility = Visibility.Visible;

                // m_lastNotZeroHeight of -1.0 means no height was ever recorded, and the row then
                // takes a star share of the space.
                if (m_lastNotZeroHeight != -1.0)
                {
                    // Set Height to last properties value
                    propertyGridRowDef.Height = new GridLength(m_lastNotZeroHeight);
                }
                else
                {
                    // Set Height to "*"
                    propertyGridRowDef.Height = new GridLength(1, GridUnitType.Star);
                }
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the row's layout space, and the row height is
                // left as it was.
                propertyGrid.Visibility = Visibility.Hidden;
            }
        }

        //---------------------------------------------------------------------

        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Removes the overflow part and the main border margin from the toolbar template;
            // missing template parts are skipped.
            ToolBar toolBar = sender as ToolBar;

            if (toolBar != null)
            {
                var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
                if (overflowGrid != null)
                {
                    overflowGrid.Visibility = Visibility.Collapsed;
                }

                var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
                if (mainPanelBorder != null)
                {
                    mainPanelBorder.Margin = new Thickness();
                }
            }
        }

        //---------------------------------------------------------------------
        private IfcFileRep GetIfcFileRep(IfcNodeRep ifcNodeRep)
        {
            // Returns null when there is no m_aDocRep or no file rep under the node's key.
            IfcFileRep aIfcFileRep = null;
            if (m_aDocRep != null && m_aDocRep.IfcFileReps.ContainsKey(ifcNodeRep.IfcFileRepKey))
                aIfcFileRep = m_aDocRep.IfcFileReps[ifcNodeRep.IfcFileRepKey];

            return aIfcFileRep;
        }

        //---------------------------------------------------------------------
        private TviRep GetTviRepParent(TviRep tviRep)
        {
            return tviRep.Parent;
        }

        //---------------------------------------------------------------------
        public List<TviRep> GetAllTviRepParents(TviRep tviRep)
        {
            // Parents in order from the nearest one up to the root; a root item gives an empty
            // list.
            List<TviRep> listTviRep = new List<TviRep>();

            TviRep parentTviRep = GetTviRepParent(tviRep);
            while (parentTviRep != null)
            {
                listTviRep.Add(parentTviRep);

                parentTviRep = GetTviRepParent(parentTviRep);
            }

            return listTviRep;
        }

        //---------------------------------------------------------------------
        private TviRep GetNearVisibleNotExpandedTviParent(McObjectId mcObjectId)
        {
            // Finds the tree item to mark for an object that is hidden in the tree: the object's
            // handle leads to its IFC node, and then to the collapsed item that contains it.
            TviRep nearTviRep = null;

            if (m_aDocRep != null && m_aDocRep.HandlesWithIfcNodeReps.ContainsKey(mcObjectId.Handle))
            {
                IfcNodeRep srcIfcNodeRep = m_aDocRep.HandlesWithIfcNodeReps[mcObjectId.Handle];

                if (srcIfcNodeRep != null && srcIfcNodeRep.TviRep != null)
                {
                    List<TviRep> parentTviReps = GetAllTviRepParents(srcIfcNodeRep.TviRep);
                    // Reversed to run root first, so the outermost collapsed ancestor is chosen.
                    // Example: Root expanded, A collapsed, B collapsed, object under B gives A.
                    parentTviReps.Reverse();

                    foreach (TviRep tviRep in parentTviReps)
                    {
                        if (!tviRep.IsExpanded)
                        {
                            nearTviRep = tviRep;
                            break;
                        }
                    }
                }

                // If no ancestor is collapsed, the IFC node parent indices in the file rep are
                // followed; for each parent that has a tree item with children, its chain, the
                // item itself included, is checked for a collapsed entry.
                if (nearTviRep == null)
                {
                    int fileRepKey = srcIfcNodeRep.IfcFileRepKey;
                    if (m_aDocRep.IfcFileReps.ContainsKey(fileRepKey))
                    {
                        IfcFileRep ifcFileRep = m_aDocRep.IfcFileReps[fileRepKey];
                        IfcNodeRep ifcNodeRep = srcIfcNodeRep;

                        // The walk ends at a node with a negative ParentIndex, or when the index
                        // is not below Count - 1; each later match replaces nearTviRep.
                        while (ifcNodeRep.ParentIndex >= 0)
                        {
                            int parentIndex = ifcNodeRep.ParentIndex;
                            if (parentIndex < ifcFileRep.IfcNodeReps.Count - 1)
                            {
                                ifcNodeRep = ifcFileRep.IfcNodeReps[parentIndex];
                                if (ifcNodeRep != null && ifcNodeRep.TviRep != null)
                                {
                                    TviRep tviRep = ifcNodeRep.TviRep;
                                    if (tviRep.TviReps.Count > 0)
                                    {
                                        List<TviRep> parentTviReps = GetAllTviRepParents(tviRep);
                                        parentTviReps.Reverse();
                                        parentTviReps.Add(tviRep);

                                        foreach (TviRep tviParent in parentTviReps)
                                        {
                                            if (!tviParent.IsExpanded)
                                            {
                                                nearTviRep = tviParent;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                                break;
                        }
                    }
                }
            }

            return nearTviRep;
        }

        //---------------------------------------------------------------------
        private List<TviRep> GetAllTviRepChilds(TviRep tviRep)
        {
            // Depth-first pre-order: each child comes before its own descendants; the item itself
            // is not in the list, and null gives an empty list.
            List<TviRep> listTviRep = new List<TviRep>();

            if (tviRep != null)
            {
                foreach (TviRep tviRepChild in tviRep.TviReps)
                {
                    listTviRep.Add(tviRepChild);
                    listTviRep.AddRange(GetAllTviRepChilds(tviRepChild));
                }
            }

            return listTviRep;
        }

        //---------------------------------------------------------------------
        private List<TviRepFolder> GetAllFolderChilds(TviRepFolder tviRepFolder)
        {
            // The folder itself comes first, then its nested folders; the recursion goes only
            // through folder children, so folders under other kinds of items are not collected.
            List<TviRepFolder> listTviRepFolder = new List<TviRepFolder>();

            if (tviRepFolder != null)
            {
                listTviRepFolder.Add(tviRepFolder);
                foreach (TviRep tviRep in tviRepFolder.TviReps)
                {
                    if (tviRep is TviRepFolder)
                    {
                        listTviRepFolder.AddRange(GetAllFolderChilds((TviRepFolder)tviRep));
                    }
                }
            }

            return listTviRepFolder;
        }

        //---------------------------------------------------------------------
        private List<TviRepFolder> GetAllFolders()
        {
            // Collects every folder reached from the top-level folders of m_aDocRep; an empty list
            // when there is no document.
            List<TviRepFolder> listTviRepFolder = new List<TviRepFolder>();

            if (m_aDocRep != null)
            {
                foreach (TviRep tviRep in m_aDocRep.TviReps)
                {
                    if (tviRep is TviRepFolder)
                    {
                        listTviRepFolder.AddRange(GetAllFolderChilds((TviRepFolder)tviRep));
                    }
                }
            }

            return listTviRepFolder;
        }

        //---------------------------------------------------------------------
        private TreeViewItem GetControlTviParent(Control control)
        {
            // Nearest TreeViewItem above the control in the visual tree, or null when there is
            // none.
            DependencyObject depObj = VisualTreeHelper.GetParent(control);
            while (depObj != null)
            {
                if (depObj is TreeViewItem)
                    break;
                depObj = VisualTreeHelper.GetParent(depObj);
            }

            return (TreeViewItem)depObj;
        }
        //---------------------------------------------------------------------
        
        private List<int> GetGroupingIndices(KeyValuePair<int, GroupingElement> groupingKvp, IfcNodeRep ifcNodeRep)
        {
            // Gives at most one index: the node's value index for the grouping property, or -1
            // when the property is missing; a non-grouping node gets an empty list and so joins no
            // group.
            List<int> IfcNodeRepGroupingIndices = new List<int>();

            bool isIfcNodeNonGrouping = IsNonGroupingIfcNodeRep(ifcNodeRep);

            if (ifcNodeRep.PropertiesValues.ContainsKey(groupingKvp.Key))
            {
                if (!isIfcNodeNonGrouping)
                    IfcNodeRepGroupingIndices.Add(ifcNodeRep.PropertiesValues[groupingKvp.Key]);
            }
            else
            {
                if (!isIfcNodeNonGrouping)
                    IfcNodeRepGroupingIndices.Add(-1); // Value of this property is missing
            }

            return IfcNodeRepGroupingIndices;
        }

        //---------------------------------------------------------------------
        private TviRepGroup GetGroupingTreeItem(IfcDocRep ifcDocRep, GroupTemplate gTemplate, bool isExpandable)
        {
            // Builds the group item and its subtree from the template: nested groups first, then
            // one item per non-null node, then the group check state.
            TviRepGroup tviRepGroup = CreateTviRepGroup(gTemplate.PropertyIndex, gTemplate.ValueIndex);

            if (tviRepGroup != null)
            {
                // Create nested group templates from input group template
                foreach (GroupTemplate nestedGroupTemplate in gTemplate.NestedGroupTemplates)
                {
                    // Nested groups for which CreateTviRepGroup gives null are dropped.
                    TviRepGroup nestedTviRepGroup = GetGroupingTreeItem(ifcDocRep, nestedGroupTemplate, isExpandable);
                    if (nestedTviRepGroup != null)
                    {
                        tviRepGroup.TviReps.Add(nestedTviRepGroup);
                    }
                }

                foreach (IfcNodeRep ifcNodeRep in gTemplate.IfcNodeReps)
                {
                    if (ifcNodeRep != null)
                        tviRepGroup.TviReps.Add(CreateTviRep(ifcNodeRep));
                }

                // The check state comes from all distinct non-null nodes in this template and
                // every nested template, not only the direct children.
                HashSet<IfcNodeRep> notNullIfcNodeReps = GetNotNullIfcNodeReps(gTemplate);
                System.Nullable<bool> groupCheckState = DetermineCheckBoxStateByNodeChilds(notNullIfcNodeReps.ToList());
                tviRepGroup.CheckBoxState = groupCheckState;
            }

            return tviRepGroup;
        }

        //---------------------------------------------------------------------
        private HashSet<IfcNodeRep> GetNotNullIfcNodeReps(GroupTemplate groupTemplate)
        {
            // A HashSet is used so a node that appears in several nested templates is counted once
            // when the check state is worked out.
            HashSet<IfcNodeRep> ifcNodeReps = new HashSet<IfcNodeRep>();

            foreach (IfcNodeRep ifcNodeRep in groupTemplate.IfcNodeReps)
            {
                if (ifcNodeRep != null)
                    ifcNodeReps.Add(ifcNodeRep);
            }

            foreach (GroupTemplate nestedGroupTemplate in groupTemplate.NestedGroupTemplates)
            {
                foreach (IfcNodeRep ifcNodeRep in GetNotNullIfcNodeReps(nestedGroupTemplate))
                {
                    ifcNodeReps.Add(ifcNodeRep);
                }
            }

            return ifcNodeReps;
        }
        #endregion
    }
}
