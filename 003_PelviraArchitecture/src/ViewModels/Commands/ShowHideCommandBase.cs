/*
 * Shared logic for the show/hide commands over the solution tree. GetClickedItem picks the target
 * node by how the command was invoked: from a toolbar button it takes the first selected tree
 * item, otherwise the element's DataContext. GetItemsAffectedByCommand expands that node to the
 * whole selection when it is part of a multi-selection. AreWithSameIsChecked lets subclasses tell
 * a uniform set from a mixed one.
 */
using Pelvira.AplicationServices;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal abstract class ShowHideCommandBase : MultiTargetCommandBase
    {
        /// <summary>
        /// May be null; each member of this class that reads it checks for null first.
        /// </summary>
        protected SolutionTreeViewModel _TreeViewModel;

        protected ShowHideCommandBase(SolutionTreeViewModel treeViewModel, string commandName, McContext.Images image)
            : base(commandName, image)
        {
            _TreeViewModel = treeViewModel;
        }

        /// <summary>
        /// A Button parameter is treated as a toolbar invocation; any other value goes through the
        /// context-menu path.
        /// </summary>
        protected bool IsCalledFromToolbar(object parameter)
        {
            return parameter is System.Windows.Controls.Button;
        }

        protected ArchTreeNodeViewModel GetClickedItem(object parameter)
        {
            if (IsCalledFromToolbar(parameter))
            {
                if (_TreeViewModel == null)
                {
                    return null;
                }

                // Only the first selected item counts; a first item that is not an
                // ArchTreeNodeViewModel gives null.
                return _TreeViewModel.SelectedItems.FirstOrDefault() as ArchTreeNodeViewModel;
            }
            else
            {
                // On this path the parameter is expected to be the element whose DataContext is
                // the node; a parameter that is not a FrameworkElement, including null, falls
                // through to null.
                FrameworkElement contextMenu = parameter as FrameworkElement;
                if (contextMenu != null)
                {
                    return contextMenu.DataContext as ArchTreeNodeViewModel;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns true when all items are checked or all are not checked, where null and false
        /// both count as not checked, so a false item and a null item are treated alike. It returns
        /// false at the first point where both a checked and a not-checked item have been seen. An
        /// empty sequence returns true.
        /// </summary>
        protected bool AreWithSameIsChecked(IEnumerable<ArchTreeNodeViewModel> items)
        {
            bool areUnchecked = true;
            bool areChecked = true;
            bool areIndeterminate = true;

            foreach (var item in items)
            {
                if (item.IsChecked == true)
                {
                    areUnchecked = false;
                    areIndeterminate = false;
                }
                else
                {
                    areChecked = false;
                }

                if (!areUnchecked && !areChecked && !areIndeterminate)
                {
                    return false;
                }
            }

            return true;
        }

        protected IEnumerable<ArchTreeNodeViewModel> GetSelectedItems()
        {
            if (_TreeViewModel != null)
            {
                // ToArray fixes the selection into one array, so the Contains and Count calls in
                // GetItemsAffectedByCommand work on the same snapshot.
                return _TreeViewModel.SelectedItems.OfType<ArchTreeNodeViewModel>().ToArray();
            }
            else
            {
                return Enumerable.Empty<ArchTreeNodeViewModel>();
            }
        }

        /// <summary>
        /// With clicked item A and selection {A, B}, the result is {A, B}; with selection {B} or
        /// {A} alone it is {A}. A null clicked item gives an empty sequence.
        /// </summary>
        protected virtual IEnumerable<ArchTreeNodeViewModel> GetItemsAffectedByCommand(ArchTreeNodeViewModel clickedItem)
        {
            var selectedItems = GetSelectedItems();

            var clickedItemIsSelected = selectedItems.Contains(clickedItem);
            var oneItemIsSelected = selectedItems.Count() == 1;
            
            if (clickedItem == null)
            {
                return Enumerable.Empty<ArchTreeNodeViewModel>();
            }
            else if (!clickedItemIsSelected || oneItemIsSelected)
            {
                return new[] { clickedItem };
            }
            else 
            {
                return selectedItems;
            }
        }
    }
}
