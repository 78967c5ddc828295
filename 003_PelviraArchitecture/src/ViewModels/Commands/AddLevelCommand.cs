/*
 * Adds a building level to a level collection. Once the collection node is activated in the
 * repository transaction, a modal creation dialog is shown, and on confirmation a new level node
 * is built with the entered elevation and name. Both constructors store the same three
 * collaborators and differ only in what they pass to the base command.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class AddLevelCommand : ProjectCommandItemBase
    {
        private readonly IDialogManager _dialogManager;
        private readonly IOwnerWindowProvider _ownerWindowProvider;
        private readonly LevelCollectionNode _levels;

        /// <summary>
        /// Passes the repository transaction straight to the base command instead of a platform
        /// command executor.
        /// </summary>
        public AddLevelCommand(
            LevelCollectionNode levels,
            IDialogManager dialogManager,
            IOwnerWindowProvider ownerWindowProvider,
            RepositoryTransaction transaction
            )
            : base(Pelvira.Architecture.Properties.Resources.AddBuildingLevel, McContext.Images.NewEntityBtn, transaction)
        {
            _dialogManager = dialogManager;
            _ownerWindowProvider = ownerWindowProvider;
            _levels = levels;
        }

        public AddLevelCommand(
            LevelCollectionNode levels,
            IDialogManager dialogManager,
            IOwnerWindowProvider ownerWindowProvider,
            IPlatformCommandExecutor platformCommandExecutor
            )
            : base(Pelvira.Architecture.Properties.Resources.AddBuildingLevel, McContext.Images.NewEntityBtn, platformCommandExecutor)
        {
            _dialogManager = dialogManager;
            _ownerWindowProvider = ownerWindowProvider;
            _levels = levels;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            // A null owner window provider is allowed, in which case the dialog is shown with
            // IntPtr.Zero as its parent handle. The handle is worked out before the activation
            // check.
            var parentWindow = _ownerWindowProvider != null ? _ownerWindowProvider.GetOwnerWindow(parameter) : System.IntPtr.Zero;
            if (transaction.ActivateNode(_levels))
            {
                var dialogViewModel = new CreateLevelDialogViewModel(_levels);
                var result = _dialogManager.ShowDialog<Controls.CreateLevelDialog>(parentWindow, dialogViewModel);
                if (result)
                {
                    // The new level receives the collection through its constructor, and no other
                    // call here adds it to the collection.
                    var newLevel = new LevelNode(_levels);
                    newLevel.Elevation = dialogViewModel.Level;
                    newLevel.Name = dialogViewModel.LevelName;
                }
            }
        }
    }
}
