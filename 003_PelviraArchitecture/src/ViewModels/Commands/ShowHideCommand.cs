/*
 * Toggles visibility checkboxes on architecture tree nodes. Execute asks the base class for the
 * clicked node and widens it to the multi-selection when appropriate. It then computes one shared
 * IsChecked value and writes it to every affected node.
 */
using Pelvira.AplicationServices;
using System.Collections.Generic;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class ShowHideCommand : ShowHideCommandBase
    {
        public ShowHideCommand(SolutionTreeViewModel treeViewModel)
            : base(treeViewModel, Properties.Resources.Command_ShowHide_InModel, McContext.Images.IconEye)
        {
        }

        public sealed override void Execute(object parameter)
        {
            ArchTreeNodeViewModel clickedItem = GetClickedItem(parameter);
            if (clickedItem == null)
            {
                return;
            }
            
            var affectedItems = GetItemsAffectedByCommand(clickedItem);
            // The value is computed before any assignment, because writing IsChecked in the loop
            // would change the states that GetNewIsChecked inspects.
            bool newIsChecked = GetNewIsChecked(affectedItems, clickedItem);
            
            foreach (var item in affectedItems)
            {
                item.IsChecked = newIsChecked;
            }
        }

        /// <summary>
        /// A null or indeterminate clicked node yields true. Otherwise a uniform set is toggled
        /// from the clicked node's value, while a mixed set adopts it. For example, a checked
        /// clicked node with an unchecked selected neighbour makes both checked.
        /// </summary>
        protected bool GetNewIsChecked(IEnumerable<ArchTreeNodeViewModel> affectedItems, ArchTreeNodeViewModel clickedItem)
        {
            if (clickedItem == null)
            {
                return true;
            }
            else if (clickedItem.IsChecked == null)
            {
                return true;
            }
            else
            {
                if (AreWithSameIsChecked(affectedItems))
                {
                    return !clickedItem.IsChecked.Value;
                }
                else
                {
                    return clickedItem.IsChecked.Value;
                }
            }
        }
    }
}
