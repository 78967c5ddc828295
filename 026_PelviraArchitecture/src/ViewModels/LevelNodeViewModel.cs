/*
 * Copies a level's elevation from its model object into this tree node view model when the node is
 * prepared for fast sorting.
 */
namespace Pelvira.Architecture.ViewModels
{
    internal class LevelNodeViewModel : CommonNodeViewModel
    {
        public double Elevation { get; private set; }

        public LevelNodeViewModel(LevelNode level, SolutionTreeViewModel treeViewModel, TreeNodeViewModel parentVm) :
            base (level, treeViewModel, parentVm)
        {
        }

        public override void PrepareForFastSort()
        {
            base.PrepareForFastSort();

            LevelNode level = ModelObject as LevelNode;

            // When the model object is not a LevelNode, Elevation keeps its earlier value, which
            // starts at zero.
            if (null != level)
            {
                Elevation = level.Elevation;
            }
        }
    }
}
