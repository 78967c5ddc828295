/*
 * Adds a building level to a level collection through a dialog. ActionBase picks an owner window,
 * activates the collection in the transaction and shows CreateLevelDialog over a fresh view model.
 * Only when the dialog returns true does it build a LevelNode from the entered elevation and name.
 * The two constructors differ only in how the base class later runs ActionBase: inside a fixed
 * NodeStorageTransaction, or through a platform command executor.
 */
using System;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Creates level.
    /// </summary>
    internal class AddLevelCommand : ProjectCommandItemBase
    {
        private readonly IDialogManager _dialogManager;
        private readonly IOwnerWindowProvider _ownerWindowProvider;
        private readonly LevelCollectionNode _levels;

        public AddLevelCommand(LevelCollectionNode levels,
                               IDialogManager dialogManager,
                               IOwnerWindowProvider ownerWindowProvider,
                               NodeStorageTransaction transaction)
            : base(Properties.Resources.AddBuildingLevel, AplicationServices.McContext.Images.New, transaction)
        {
            _dialogManager = dialogManager;
            _ownerWindowProvider = ownerWindowProvider;
            _levels = levels;
        }

        public AddLevelCommand(LevelCollectionNode levels,
                               IDialogManager dialogManager,
                               IOwnerWindowProvider ownerWindowProvider,
                               IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.AddBuildingLevel, AplicationServices.McContext.Images.New, platformCommandExecutor)
        {
            _dialogManager = dialogManager;
            _ownerWindowProvider = ownerWindowProvider;
            _levels = levels;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            // With no window provider, the dialog gets IntPtr.Zero as its owner handle.
            var hwnd = _ownerWindowProvider != null ? _ownerWindowProvider.GetOwnerWindow(parameter) : IntPtr.Zero;
            // If the collection cannot be activated, no dialog is shown.
            if (transaction.ActivateNode(_levels))
            {
                var viewModel = new CreateLevelDialogViewModel(_levels);
                bool result = _dialogManager.ShowDialog<Controls.CreateLevelDialog>(hwnd, viewModel);
                // A false result, such as a cancelled dialog, leaves the collection untouched.
                if (result)
                {
                    // The new node receives the collection as its constructor argument and is then
                    // given the elevation and name entered in the dialog.
                    var level = new LevelNode(_levels);
                    level.Elevation = viewModel.Level;
                    level.Name = viewModel.LevelName;
                }
            }
        }
    }
}
