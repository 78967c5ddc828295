/*
 * Makes the clicked node, or the selected siblings that include it, the only checked children of
 * their CreatingParent, and inverts that on a repeat. Execute limits the affected nodes to that
 * parent's children and treats every other child as the opposite group. It writes one value to the
 * first group and its negation to the second. A node with no CreatingParent is left alone.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Show only selected treenode and its children, hide other children
    /// </summary>
    internal class ShowHideOnlyThisCommand : ShowHideCommandBase
    {
        #region Constructors

        public ShowHideOnlyThisCommand(SolutionTreeViewModel treeViewModel) : base(treeViewModel, BaseResources.Command_ShowHide_OnlyThis, McContext.Images.Filter)
        {
        }

        #endregion Constructors

        #region Public Methods

        public sealed override void Execute(object parameter)
        {
            var clickedItem = GetClickedItem(parameter);

            if (clickedItem != null)
            {
                var firstParent = clickedItem.CreatingParent;

                if(firstParent == null)
                {
                    return;
                }

                var affectedItems = GetItemsAffectedByCommand(clickedItem);
                var otherItems = GetOtherItemsAffectedByCommand(firstParent, affectedItems);

                bool newIsChecked = GetNewIsChecked(affectedItems, otherItems);

                foreach (var item in affectedItems)
                {
                    item.IsChecked = newIsChecked;
                }

                foreach(var item in otherItems)
                {
                    item.IsChecked = !newIsChecked;
                }
            }
        }

        public override bool CanExecute(object parameter)
        {
            if (_TreeViewModel == null)
            {
                return false;
            }

            var selectedModelObjects = _TreeViewModel.SelectedItems.OfType<TreeNodeViewModel>().ToArray();

            if (!selectedModelObjects.Any())
            {
                return false;
            }

            // From a context menu any selection is enough. From the toolbar, all selected nodes
            // must share one CreatingParent.
            if (!IsCalledFromToolbar(parameter))
            {
                return true;
            }

            var firstParent = selectedModelObjects.First().CreatingParent;

            return selectedModelObjects.All(i => i.CreatingParent == firstParent);
        }

        #endregion Public Methods

        #region Protected Methods

        protected bool GetNewIsChecked(IEnumerable<TreeNodeViewModel> affectedItems, IEnumerable<TreeNodeViewModel> otherItems)
        {
            // Returns false when the affected nodes are all checked and the others are all
            // unchecked, so the state flips; otherwise it returns true. Example: affected [true]
            // and others [false, false] gives false, so the affected node is unchecked and the
            // others are checked. With no other children, All is true and the result is false.
            if (affectedItems.All(i => i.IsChecked.GetValueOrDefault() && i.IsChecked != null))
            {
                return !otherItems.All(i => !i.IsChecked.GetValueOrDefault() && i.IsChecked != null);
            }

            return true;
        }

        protected override IEnumerable<TreeNodeViewModel> GetItemsAffectedByCommand(TreeNodeViewModel clickedItem)
        {
            var firstParent = clickedItem.CreatingParent;

            var allAffectedItems = base.GetItemsAffectedByCommand(clickedItem);

            // Keeps only the base-class nodes that are children of the clicked node's
            // CreatingParent, so selected nodes under other parents are ignored.
            return firstParent.Children.Where(i => allAffectedItems.Contains(i)).ToArray();
        }

        #endregion Protected Methods

        #region Private Methods

        private IEnumerable<TreeNodeViewModel> GetOtherItemsAffectedByCommand(TreeNodeViewModel parent, IEnumerable<TreeNodeViewModel> affectedItems)
        {
            return parent.Children.Where(i => affectedItems.Contains(i) == false).ToArray();
        }

        #endregion Private Methods
    }
}
