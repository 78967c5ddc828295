/*
 * Toggles the checkbox state of tree nodes from a toolbar button or a context menu. Execute finds
 * the clicked node, gets the nodes it affects from the base class, picks one new IsChecked value
 * and writes it to each of them. When no clicked node is found, nothing happens.
 */
using System.Collections.Generic;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Command for show/hide selected items in tree and all objects that they represents
    /// </summary>
    internal class ShowHideCommand : ShowHideCommandBase
    {
        #region Constructors

        public ShowHideCommand(SolutionTreeViewModel treeViewModel) : base(treeViewModel, BaseResources.Command_ShowHide_InModel, McContext.Images.Visible)
        {
        }

        #endregion Constructors

        #region Public Methods

        public sealed override void Execute(object parameter)
        {
            var clickedItem = GetClickedItem(parameter);

            if (clickedItem != null)
            {
                var affectedItems = GetItemsAffectedByCommand(clickedItem);

                bool newIsChecked = GetNewIsChecked(affectedItems, clickedItem);

                foreach (var item in affectedItems)
                {
                    item.IsChecked = newIsChecked;
                }
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// A null or indeterminate clicked node gives true. If the affected nodes agree, the
        /// clicked node's value is flipped. Otherwise the clicked node's value is kept, so a mixed
        /// set is brought into line with it. Example: clicked true and affected [true, false] gives
        /// true for both.
        /// </summary>
        protected bool GetNewIsChecked(IEnumerable<TreeNodeViewModel> affectedItems, TreeNodeViewModel clickedItem)
        {
            bool newIsChecked;

            if (clickedItem == null)
            {
                newIsChecked = true;
            }
            else
            {
                if (clickedItem.IsChecked == null)
                {
                    newIsChecked = true;
                }
                else if (AreWithSameIsChecked(affectedItems))
                {
                    newIsChecked = !clickedItem.IsChecked.Value;
                }
                else
                {
                    newIsChecked = clickedItem.IsChecked.Value;
                }
            }

            return newIsChecked;
        }

        #endregion Protected Methods
    }
}
