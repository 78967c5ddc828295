/*
 * Records the elevation of a standard storey's lowest level on its tree node view model during
 * fast-sort preparation.
 */
using System.Linq;

namespace Pelvira.Architecture.ViewModels
{
    internal class StoreyNodeViewModel : CommonNodeViewModel
    {
        public double LowestStoreyElevation { get; private set; }

        public StoreyNodeViewModel(StandardStoreyNode storey, SolutionTreeViewModel treeViewModel, TreeNodeViewModel parentVm) :
            base(storey, treeViewModel, parentVm)
        {
        }

        public override void PrepareForFastSort()
        {
            base.PrepareForFastSort();

            StandardStoreyNode storey = ModelObject as StandardStoreyNode;

            if (null != storey)
            {
                // Sorting ascending and taking the first gives the minimum, so levels at 3.0, 0.0
                // and 6.0 yield 0.0.
                LevelNode level = storey.GetLevels().OrderBy(t => t.Elevation).FirstOrDefault();
                // With no levels, LowestStoreyElevation stays unchanged.
                if (null != level)
                {
                    LowestStoreyElevation = level.Elevation;
                }
            }
        }
    }
}
