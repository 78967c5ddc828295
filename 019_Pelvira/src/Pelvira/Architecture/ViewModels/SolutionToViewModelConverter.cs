using Pelvira.Architecture.Models;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Turns each solution node into a new SolutionTreeViewModel, passing along the one builder
    /// given at construction. Every call creates a fresh view model, with nothing cached.
    /// </summary>
    internal class SolutionToViewModelConverter : IConverter<IObservableSolutionNode, SolutionTreeViewModel>
    {
        private readonly IProjectTreeViewModelBuilder _treeViewModelBuilder;

        public SolutionToViewModelConverter(IProjectTreeViewModelBuilder treeViewModelBuilder)
        {
            _treeViewModelBuilder = treeViewModelBuilder;
        }
        public SolutionTreeViewModel Convert(IObservableSolutionNode value)
        {
            return new SolutionTreeViewModel(value, _treeViewModelBuilder);
        }
    }
}
