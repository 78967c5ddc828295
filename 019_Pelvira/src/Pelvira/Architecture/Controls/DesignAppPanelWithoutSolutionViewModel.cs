using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Basic object for design binding in tests of AppPanel UI elements (without tree)
    /// </summary>
    internal class DesignAppPanelWithoutSolutionViewModel : ViewModels.AppPanelViewModel
    {
        #region Constructors

        public DesignAppPanelWithoutSolutionViewModel()
        {    
            // The solution is built with null arguments, so bindings to CurrentSolution resolve
            // without a real tree.
            CurrentSolution = new ViewModels.SolutionTreeViewModel(null, null);
        }

        #endregion Constructors
    }
}
