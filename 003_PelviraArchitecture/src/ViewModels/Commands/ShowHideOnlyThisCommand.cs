/*
 * Implements an "only this" toggle among siblings. The affected nodes, limited to children of the
 * clicked node's CreatingParent, receive one IsChecked value, and all their remaining siblings
 * receive the opposite. Execute requires both a clicked node and a parent. On the toolbar path,
 * CanExecute also requires the whole selection to share one parent, so the operation stays within
 * a single sibling group.
 */
using Pelvira.AplicationServices;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class ShowHideOnlyThisCommand : ShowHideCommandBase
    {
        public ShowHideOnlyThisCommand(SolutionTreeViewModel treeViewModel)
            : base(treeViewModel, Properties.Resources.Command_ShowHide_OnlyThis, McContext.Images.IconEyeSlash)
        {
        }

        public sealed override void Execute(object parameter)
        {
            ArchTreeNodeViewModel clickedItem = GetClickedItem(parameter);

            if (clickedItem == null)
            {
                return;
            }

            // The parent defines the sibling group, and GetItemsAffectedByCommand dereferences it,
            // so this check must come before that call.
            var parentViewModel = clickedItem.CreatingParent;

            if (parentViewModel == null)
            {
                return;
            }

            var affectedItems = GetItemsAffectedByCommand(clickedItem);
            var otherItems = GetOtherItemsAffectedByCommand(parentViewModel, affectedItems);
            
            var newIsChecked = GetNewIsChecked(affectedItems, otherItems);

            foreach (var item in affectedItems)
            {
                item.IsChecked = newIsChecked;
            }

            foreach (var item in otherItems)
            {
                item.IsChecked = !newIsChecked;
            }
        }

        /// <summary>
        /// Enabled only when there is a tree view model and at least one selected node;
        /// context-menu calls need nothing more.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (_TreeViewModel == null)
            {
                return false;
            }

            var selectedItems = _TreeViewModel.SelectedItems.OfType<ArchTreeNodeViewModel>().ToArray();

            if (!selectedItems.Any())
            {
                return false;
            }

            if (IsCalledFromToolbar(parameter))
            {
                var firstParent = selectedItems.First().CreatingParent;
                var allWitSameParent = selectedItems.All(i => i.CreatingParent == firstParent);

                return allWitSameParent;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns false only when every affected node is checked and every other sibling is
        /// unchecked, so repeating the command on an already isolated set reverses it: affected
        /// nodes hidden, siblings shown. Any other state, including a partly checked affected set,
        /// gives true. With no other siblings, All is true on the empty set, so a fully checked
        /// affected set toggles off.
        /// </summary>
        protected bool GetNewIsChecked(IEnumerable<ArchTreeNodeViewModel> affectedItems, IEnumerable<ArchTreeNodeViewModel> otherItems)
        {
            var areAffectedItemsChecked = affectedItems.All(i => i.IsChecked == true);
            var areOtherItemsUnchecked = otherItems.All(i => i.IsChecked == false);
            
            if (areAffectedItemsChecked)
            {
                return !areOtherItemsUnchecked;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Filters the base result to children of the clicked node's parent, in the parent's child
        /// order, so selected nodes under other parents are left untouched.
        /// </summary>
        protected override IEnumerable<ArchTreeNodeViewModel> GetItemsAffectedByCommand(ArchTreeNodeViewModel clickedItem)
        {
            var parentViewModel = clickedItem.CreatingParent;

            var allAffectedItems = base.GetItemsAffectedByCommand(clickedItem);
            var allAffectedFromSamePArent = parentViewModel.Children.Where(i => allAffectedItems.Contains(i));

            return allAffectedFromSamePArent.ToArray();
        }

        private IEnumerable<ArchTreeNodeViewModel> GetOtherItemsAffectedByCommand(ArchTreeNodeViewModel parent, IEnumerable<ArchTreeNodeViewModel> affectedItems)
        {
            // Every sibling not in the affected set, taken as an array.
            return parent.Children.Where(i => !affectedItems.Contains(i)).ToArray();
        }
    }
}
