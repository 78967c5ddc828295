/*
 * Contract that builds tree view models for a project under a solution tree parent. It also builds
 * them for the children of an existing tree node.
 */
using System.Collections.Generic;

namespace Pelvira.Architecture.ViewModels
{
    internal interface IProjectTreeViewModelBuilder
    {
        IEnumerable<ArchTreeNodeViewModel> BuildProjectTreeViewModel(IProjectNode project, SolutionTreeViewModel creatingParent);
        IEnumerable<ArchTreeNodeViewModel> GetChildren(ArchTreeNodeViewModel archObjectVm);
    }
}
