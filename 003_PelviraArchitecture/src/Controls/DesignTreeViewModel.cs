/*
 * A design-time solution tree with no project collection and no builder that takes root nodes
 * directly through Add.
 */
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.Controls
{
    internal class DesignTreeViewModel : SolutionTreeViewModel
    {
        public DesignTreeViewModel()
            : base(null, null)
        {
        }

        public void Add(ArchTreeNodeViewModel child)
        {
            Items.Add(child);
        }
    }
}
