/*
 * Shared logic for commands that change node checkboxes in a SolutionTreeViewModel. It works out
 * which node was clicked, whether a set of nodes agrees on IsChecked, and which nodes a command
 * acts on. Derived commands call GetClickedItem first and pass its result to
 * GetItemsAffectedByCommand. Both read the tree's SelectedItems, and a null tree gives no clicked
 * node from the toolbar and an empty selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Basic class for commands, that use selection state (checkbox)
    /// </summary>
    internal abstract class ShowHideCommandBase : MultiTargetCommandBase
    {
        #region Protected Fields

        protected SolutionTreeViewModel _TreeViewModel;
        #endregion Protected Fields

        #region Constructors

        protected ShowHideCommandBase(SolutionTreeViewModel treeViewModel, string commandName, McContext.Images image) : base(commandName, image)
        {
            _TreeViewModel = treeViewModel;
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// Returns a value indicating whether this command is invoked via a toolbar button or a treeview context menu item
        /// </summary>
        /// <param name="parameter">A command parameter, passed to command from UI</param>
        /// <returns></returns>
        protected bool IsCalledFromToolbar(object parameter)
        {
            // A Button parameter means the toolbar; any other parameter is treated as a
            // context-menu element.
            return parameter is Button;
        }

        protected TreeNodeViewModel GetClickedItem(object parameter)
        {
            if (IsCalledFromToolbar(parameter))
            {
                if (_TreeViewModel == null)
                {
                    return null;
                }

                // The toolbar has no clicked element, so the first selected node stands in. The
                // result is null when nothing is selected or that node is not a TreeNodeViewModel.
                return _TreeViewModel.SelectedItems.FirstOrDefault() as TreeNodeViewModel;
            }

            var element = parameter as FrameworkElement;
            if (element != null)
            {
                return element.DataContext as TreeNodeViewModel;
            }

            return null;
        }

        /// <summary>
        /// Check that all items have same IsChecked value
        /// </summary>
        /// <param name="items">Items to check</param>
        /// <returns></returns>
        protected bool AreWithSameIsChecked(IEnumerable<TreeNodeViewModel> items)
        {
            // Splits the nodes into those whose IsChecked is true and all others, so false and
            // null count alike. It returns false as soon as both kinds have been seen. Example:
            // for [true, false], the first item clears allFalse and allNull and the second clears
            // allTrue. An empty sequence returns true.
            bool allTrue = true;
            bool allFalse = true;
            bool allNull = true;

            foreach (var item in items)
            {
                if (item.IsChecked.GetValueOrDefault() && item.IsChecked.HasValue)
                {
                    allFalse = false;
                    allNull = false;
                }
                else
                {
                    allTrue = false;
                }

                if(!(allTrue || allFalse || allNull))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Получение списка выделенных узлов
        /// </summary>
        /// <returns>Список выделенных узлов</returns>
        protected IEnumerable<TreeNodeViewModel> GetSelectedItems()
        {
            if (_TreeViewModel != null)
            {
                // ToArray materialises the selection at this moment into an array.
                return _TreeViewModel.SelectedItems.OfType<TreeNodeViewModel>().ToArray();
            }

            return Enumerable.Empty<TreeNodeViewModel>();
        }

        protected virtual IEnumerable<TreeNodeViewModel> GetItemsAffectedByCommand(TreeNodeViewModel clickedItem)
        {
            var selectedItems = GetSelectedItems();
            // Only the clicked node is affected when it is outside the selection or is the sole
            // selected node. A click inside a larger selection acts on the whole selection.
            bool showClickedOnly = !selectedItems.Contains(clickedItem) || selectedItems.Count() == 1;
            
            if (clickedItem == null)
            {
                return Enumerable.Empty<TreeNodeViewModel>();
            }
            else if (showClickedOnly)
            {
                return new[] { clickedItem };
            }
            else
            {
                return selectedItems;
            }
        }

        #endregion Protected Methods
    }
}
