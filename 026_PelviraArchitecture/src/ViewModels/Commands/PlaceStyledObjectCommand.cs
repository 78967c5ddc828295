/*
 * Starts interactive placement of an object in a given style. It stores the style in a static
 * field of ArchPlaceStyleCommand, ends any running command, then launches the platform command
 * that matches the style's category. Unlike the project commands, it derives from
 * ImageCachingCommandBase and opens no node transaction.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Commands;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class PlaceStyledObjectCommand : ImageCachingCommandBase
    {
        private readonly StyleNode _style;

        public PlaceStyledObjectCommand(StyleNode style)
            : base(Resources.StyleViewModel_PlaceObject_CommandCaption, McContext.Images.Object)
        {
            _style = style;
        }

        public override void Execute(object parameter)
        {
            // The static value is assigned before any command is launched and is not reset here.
            ArchPlaceStyleCommand.StyleForNewObject = _style;
            McContext.TerminateCommand();
            // Window, door, wall and column share one placement command; any other category falls
            // through and launches nothing, although the style has already been stored.
            switch (_style.Category)
            {
                case StyleCategory.Window:
                case StyleCategory.Door:
                case StyleCategory.Wall:
                case StyleCategory.Column:
                    McContext.ExecuteCommand(ArchInitializer.CommandNames.ArchPlaceStyle, true);
                    return;
                case StyleCategory.Slab:
                    McContext.ExecuteCommand(ArchInitializer.CommandNames.CreateSlab, true);
                    return;
                case StyleCategory.Roof:
                    McContext.ExecuteCommand(ArchInitializer.CommandNames.CreateRoof, true);
                    return;
            }
        }
    }
}
