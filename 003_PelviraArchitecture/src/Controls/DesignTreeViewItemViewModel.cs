/*
 * A design-time tree node with no owning tree that takes children directly through Add.
 */
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.Controls
{
    internal class DesignTreeViewItemViewModel : ArchTreeNodeViewModel
    {
        public DesignTreeViewItemViewModel()
            : base(null)
        {
        }

        public void Add(ArchTreeNodeViewModel child)
        {
            Items.Add(child);
        }
    }
}
