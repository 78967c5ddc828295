/*
 * Starts interactive placement of a styled object through the injected placer.
 * McContext.TerminateCommand is called before placement starts. Unlike the project commands here,
 * it overrides Execute directly and does not run inside a repository transaction.
 */
namespace Pelvira.Architecture.ViewModels.Commands
{
    using Pelvira.AplicationServices;
    using Pelvira.Architecture.Properties;

    internal class PlaceObjectCommand : ImageCachingCommandBase
    {
        private readonly IObjectPlacer _objectPlacer;

        public PlaceObjectCommand(IObjectPlacer objectPlacer) :
          base(Resources.StyleViewModel_PlaceObject_CommandCaption, McContext.Images.ObjInfo)
        {
            _objectPlacer = objectPlacer;
        }

        public override void Execute(object parameter)
        {
            PlaceStyledObject();
        }

        private void PlaceStyledObject()
        {
            // Called before StartObjectPlacement, so the placement begins only after the terminate
            // call has returned.
            McContext.TerminateCommand();
            _objectPlacer.StartObjectPlacement();
        }

    }
}
