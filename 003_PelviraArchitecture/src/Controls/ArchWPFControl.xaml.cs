/*
 * Code-behind for the architecture panel that links the project tree, the property grid and the
 * properties panel to the AppPanelViewModel held in DataContext. A tree selection change decides
 * whether the properties panel shows, passes a single selected node to the view model and
 * refreshes its commands. The mouse and key handlers keep focus and check state on the selected
 * node. A bring-into-view handler replaces the default scrolling so that only the vertical offset
 * moves, sized to the item's header row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;

using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.Controls;
using Pelvira.Wpf.Controls.PropertyGrid;

namespace Pelvira.Architecture.Controls
{
  /// <summary>
  /// Interaction logic for ArchWPFControl.xaml
  /// </summary>
  public partial class ArchWPFControl : UserControl
  {
    #region Public Constructors

    public ArchWPFControl()
    {
      InitializeComponent();
    }

    #endregion Public Constructors

    #region Private Methods

    /// <summary>
    /// Mouse-down on the tree is always marked handled, so it goes no further; focus moves to the
    /// selected item's container only when one exists.
    /// </summary>
    private void TreeViewArch_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
      var tvi = ProjectTree.GetSelectedTreeViewItem();
      if (tvi != null)
        tvi.Focus();
      e.Handled = true;
    }

    /// <summary>
    /// Space toggles the check state only for a selected node that has a checkbox; other keys, and
    /// nodes without a checkbox, pass through unhandled.
    /// </summary>
    private void TreeViewArch_OnKeyDown(object sender, KeyEventArgs e)
    {
      var node = ProjectTree.SelectedItem as ArchTreeNodeViewModel;
      if (node != null && node.HasCheckBox && e.Key == Key.Space)
      {
        node.IsChecked = !node.IsChecked;
        e.Handled = true;
      }
    }

    /// <summary>
    /// When the grid selects a new property row, its editor gets focus, and a text box editor also
    /// gets its whole text selected so typing replaces the old value; a null row or a row with no
    /// editor does nothing.
    /// </summary>
    private void PropertyGrid_OnSelectedPropertyItemChanged(object sender, RoutedPropertyChangedEventArgs<PropertyItemBase> e)
    {
      var newItem = e.NewValue;
      if (newItem != null)
      {
        var itemPresenter = newItem.Editor;
        if (itemPresenter != null)
        {
          itemPresenter.Focus();
          var textBox = itemPresenter as TextBox;
          if (textBox != null)
            textBox.SelectAll();
        }
      }
    }

    /// <summary>
    /// Изменилась выбранное значение в дереве решения.
    /// </summary>
    private void ProjectTree_SelectedItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Acts only when DataContext is an AppPanelViewModel that has a current solution; otherwise
      // the panel and the selection stay unchanged.
      var appPanelViewModel = this.DataContext as AppPanelViewModel;
      if (appPanelViewModel != null)
      {
        var solution = appPanelViewModel.CurrentSolution;
        if (solution != null)
        {
          // Properties show only for exactly one selected node, and zero or several selections
          // collapse the panel; Single() cannot throw here because the count is 1, and the as-cast
          // gives null for an item that is not an ArchTreeNodeViewModel.
          if (solution.SelectedItems.Count == 1)
          {
            this.ArchPropertiesPanel.Visibility = System.Windows.Visibility.Visible;
            appPanelViewModel.SelectedItem = solution.SelectedItems.Single() as ArchTreeNodeViewModel;
          }
          else
          {
            this.ArchPropertiesPanel.Visibility = System.Windows.Visibility.Collapsed;
            // Свойства не можем показывать, так как они присущи конкретной выделенной нодовой модели.
            appPanelViewModel.SelectedItem = null;
          }

          // Runs in both branches, so the selection-dependent commands follow the new selection
          // count.
          appPanelViewModel.RefreshSelectedItemsCommands();
        }
      }
    }

    /// <summary>
    /// Only the item's header row is measured, not its expanded children, and only the vertical
    /// offset changes, so horizontal scrolling stays put; if any part is missing it returns without
    /// marking the event handled.
    /// </summary>
    private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
    {
      var treeView = ProjectTree; if (treeView == null) return;
      var treeViewItem = (McTreeViewItem)sender; if (treeViewItem == null) return;
      var headerElement = treeViewItem.GetHeaderElement(); if (headerElement == null) return;
      var scrollHost = treeView.GetScrollHost(); if (scrollHost == null) return;
      var viewportElement = treeView.GetViewportElement(); if (viewportElement == null) return;
      // Position of the header's top-left corner in viewport coordinates; a negative Y means the
      // header lies above the visible area.
      var treeHeaderPosition = headerElement.TransformToAncestor(viewportElement).Transform(new System.Windows.Point(0, 0));
      var elementTop = treeHeaderPosition.Y;
      var elementBottom = elementTop + headerElement.ActualHeight;
      //============= Обработка вертикального скроллинга
      if (elementTop < 0)
      {
        // Example: offset 300 and header top -40 give 260, which puts the header at the top edge.
        var newVerticalOffset = scrollHost.ContentVerticalOffset + elementTop;
        scrollHost.ScrollToVerticalOffset(newVerticalOffset);
      }
      else if (elementBottom > scrollHost.ViewportHeight)
      {
        // Example: offset 300, header bottom 520 and viewport height 400 give 420, which lines the
        // header's bottom up with the viewport's bottom; a header that is already fully visible
        // causes no scroll, but the event is still handled.
        var newVerticalOffset = scrollHost.ContentVerticalOffset + elementBottom - scrollHost.ViewportHeight;
        scrollHost.ScrollToVerticalOffset(newVerticalOffset);
      }
      //////////////////////////////////
      e.Handled = true;
    }

    #endregion Private Methods
  }
}
