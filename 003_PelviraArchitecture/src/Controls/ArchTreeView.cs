using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Pelvira.Architecture.ViewModels;
using Pelvira.Wpf.Controls;
using Pelvira.Wpf.Controls.Core.Utilities;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.Controls
{
  using Pelvira.Wpf.Controls.Converters;

  /// <summary>
  /// TreeView which supports multiple selection via SelectedItems collection.
  /// </summary>
  public class ArchTreeView : McTreeView
  {
    #region Public Constructors

    public ArchTreeView()
    {
      DataContextChanged += OnDataContextChanged;
    }

    #endregion Public Constructors

    #region Public Events

    /// <summary>
    /// Fires when selection changed.
    /// </summary>
    /// <remarks>
    /// The default selected items collection change notification provides only the list of items that has been changed. Therefore for a convenience this notification provide the whole list of selected items.
    /// </remarks>
    public event NotifyCollectionChangedEventHandler SelectedItemsChanged;

    #endregion Public Events

    #region Protected Methods

    /// <summary>
    /// A left click on a node's checkbox runs ShowHideCommand and stops the event. This way the
    /// click toggles visibility without reaching the base selection handling.
    /// </summary>
    protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
    {
      if (e.ChangedButton == MouseButton.Left)
      {
        var item = GetClickedItemViewModel(e);
        if (item != null)
        {
          if (ClickIsInCheckbox(e))
          {
            ICommand commandVisibility =
              new Pelvira.Architecture.ViewModels.Commands.ShowHideCommand(this.DataContext as SolutionTreeViewModel);
            commandVisibility.Execute(item);
            e.Handled = true;
            return;
          }
        }
      }
      base.OnPreviewMouseDown(e);
    }

    #endregion Protected Methods

    #region Private Methods

    private McTreeViewItem GetClickedItemViewModel(MouseButtonEventArgs e)
    {
      return VisualTreeHelperEx.FindAncestorByType<McTreeViewItem>((DependencyObject)e.OriginalSource);
    }

    private bool ClickIsInCheckbox(MouseButtonEventArgs e)
    {
      // The click source is either the checkbox itself or an element inside its content, so both
      // cases are checked.
      var checkBox = e.OriginalSource as CheckBox; // events comes from checkbox itself when the checkbox is empty.
      if (checkBox == null)
        checkBox = VisualTreeHelperEx.FindAncestorByType<CheckBox>((DependencyObject)e.OriginalSource); // events comes from the text block inside the chackbox content.
      return checkBox != null;
    }

    protected virtual void OnSelectedItemsChanged(NotifyCollectionChangedEventArgs e)
    {
      var handler = SelectedItemsChanged;
      if (handler != null)
        handler(this, e);
    }

    /// <summary>
    /// Moves the collection-changed subscription from the old view model's SelectedItems to the new
    /// one. Without the unsubscribe, the old model would keep raising events here.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var oldViewModel = e.OldValue as ITreeViewModel;
      if (oldViewModel != null && oldViewModel.SelectedItems != null)
        ((INotifyCollectionChanged)oldViewModel.SelectedItems).CollectionChanged -=
          SelectedItems_CollectionChanged;
      var newViewModel = e.NewValue as ITreeViewModel;
      if (newViewModel != null && newViewModel.SelectedItems != null)
        ((INotifyCollectionChanged)newViewModel.SelectedItems).CollectionChanged +=
          SelectedItems_CollectionChanged;
      // Raises Reset so listeners re-read the full selection after the data context changes.
      OnSelectedItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      OnSelectedItemsChanged(e);
    }

    #endregion Private Methods
  }
}
