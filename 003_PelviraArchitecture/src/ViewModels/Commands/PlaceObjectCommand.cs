/*
 * Starts interactive object placement. Unlike the project commands, it derives from CommandItem
 * directly and uses no repository transaction.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Ribbon;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class PlaceObjectCommand : Pelvira.Wpf.ViewModels.Commands.CommandItem
    {
        private readonly IObjectPlacer _objectPlacer;

        public PlaceObjectCommand(IObjectPlacer objectPlacer)
            : base(Pelvira.Architecture.Properties.Resources.StyleViewModel_PlaceObject_CommandCaption, (int)McContext.Images.BrickH)
        {
            this._objectPlacer = objectPlacer;
        }

        public override void Execute(object parameter)
        {
            this.PlaceStyledObject();
        }

        private void PlaceStyledObject()
        {
            // McContext.TerminateCommand runs first, and StartObjectPlacement is called only after
            // it returns.
            McContext.TerminateCommand();
            this._objectPlacer.StartObjectPlacement();
        }
    }
}
