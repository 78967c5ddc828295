/*
 * Builds a fixed sample solution tree for design-time binding. The constructor creates three
 * top-level nodes and a few grandchildren, sets check, expand and selection flags on some of them,
 * and assigns the finished tree to CurrentSolution.
 */
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.ViewModels.Commands;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Basic object for design binding in tests of tree and other UI elements
    /// </summary>
    internal class DesignAppPanelViewModel : ViewModels.AppPanelViewModel
    {
        #region Constructors

        public DesignAppPanelViewModel()
        {
            // Uses the name-only constructor, so no image is looked up for this command.
            MainCommand = new ImageCachingCommandBase("Open");

            var childItem1 = new DesignTreeViewItemViewModel
            {
                Name = "Child1"
            };
            // Child1 starts selected, so selection-bound templates have something to show.
            childItem1.IsSelected = true;

            // Child2 is a property-set node that starts checked and expanded, so its two
            // grandchildren are visible.
            var childItem2 = new DesignPropertySetViewModel(new PropertyGridSource())
            {
                Name = "Child2",
                HasCheckBox = true,
                IsChecked = true,
                IsExpanded = true
            };
            var grandChild1 = new DesignTreeViewItemViewModel()
            {
                Name = "GrandChild1",
                HasCheckBox = true
            };

            childItem2.Add(grandChild1);
            childItem2.Add(new DesignTreeViewItemViewModel()
            {
                Name = "GrandChild2"
            });

            var childItem3 = new DesignTreeViewItemViewModel()
            {
                Name = "Child3",
                HasCheckBox = false,
                IsExpanded = false
            };
            childItem3.Add(new DesignTreeViewItemViewModel()
            {
                Name = "GrandChild3"
            });


            var solution = new DesignTreeViewModel();
            solution.Add(childItem1);
            solution.Add(childItem2);
            solution.Add(childItem3);
            // Assigned last, after every child has been added to the tree.
            CurrentSolution = solution;
        }

        #endregion Constructors
    }

}
