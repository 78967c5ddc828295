using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// To show controls in Blend, w/o empty solution
    /// </summary>
    internal class DesignAppPanelWithoutSolutionViewModel : AppPanelViewModel
    {
        public DesignAppPanelWithoutSolutionViewModel() {
            // With a null project collection, the CurrentSolution setter subscribes no handler and
            // the solution's own Refresh builds no root nodes.
            CurrentSolution = new SolutionTreeViewModel(null, null);
        }
    }

    /// <summary>
    /// To show controls in Blend
    /// </summary>
    internal class DesignAppPanelViewModel : AppPanelViewModel
    { 
        public DesignAppPanelViewModel()
        {
            // The sample tree is three roots: Child1, then Child2 holding GrandChild1 and
            // GrandChild2, then Child3 holding GrandChild3.
            MainCommand = new CommandItem("Open");

            var item1 = new DesignTreeViewItemViewModel(){Name = "Child1", IsSelected = true};
            var item2 = new DesignPropertySetViewModel(new PropertyGridSource()){Name = "Child2",
                HasCheckBox = true, IsChecked = true, IsExpanded = true};
            var child = new DesignTreeViewItemViewModel() { Name = "GrandChild1", HasCheckBox = true };
            // The children are added with Add rather than through a tree builder, so their
            // CreatingParent stays null.
            item2.Add(child);
            item2.Add(new DesignTreeViewItemViewModel() { Name = "GrandChild2"});
            var item3 = new DesignTreeViewItemViewModel(){Name = "Child3", HasCheckBox = false, IsExpanded = false};
            item3.Add(new DesignTreeViewItemViewModel(){Name = "GrandChild3"});

            var treeViewModel = new DesignTreeViewModel();

            treeViewModel.Add(item1);
            treeViewModel.Add(item2);
            treeViewModel.Add(item3);

            // Assigned last, so the setter rebuilds the selection commands against the finished
            // tree.
            CurrentSolution = treeViewModel;
        }
    }
}
