/*
 * Converts a project collection node into a SolutionTreeViewModel, passing along the tree builder
 * supplied at construction so every converted tree uses the same builder.
 */
using Pelvira.Architecture.Models;

namespace Pelvira.Architecture.ViewModels
{
    internal class SolutionToViewModelConverter : IConverter<IProjectCollectionNode, SolutionTreeViewModel>
    {
        private readonly IProjectTreeViewModelBuilder _treeViewModelBuilder;

        public SolutionToViewModelConverter(IProjectTreeViewModelBuilder treeViewModelBuilder)
        {
            _treeViewModelBuilder = treeViewModelBuilder;
        }

        public SolutionTreeViewModel Convert(IProjectCollectionNode value)
        {
            return new SolutionTreeViewModel(value, _treeViewModelBuilder);
        }
    }
}
