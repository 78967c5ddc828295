/*
 * Starts interactive placement of an object from a style. The style is recorded as the style for
 * new objects, the running command is ended, and the command that matches the style's category is
 * launched.
 */
using Pelvira.AplicationServices;
using Pelvira.DataServices;
using System;
using Transformation = Pelvira.Geometry.Matrix3d;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Заставляет стиль поставить этот из его списка объект.
    /// </summary>
    internal class StyledObjectPlacer : IObjectPlacer
    {
        private readonly StyleNode _style;

        public StyledObjectPlacer(StyleNode style)
        {
            if (style == null)
                throw new ArgumentNullException("style");
            _style = style;
        }

        public void StartObjectPlacement()
        {
            // The style is recorded before the current command ends and before any new placement
            // command runs.
            ArchPrj.StyleForNewObject = _style;
            McContext.TerminateCommand();

            var category = _style.Category;
            // Windows, doors, walls and columns share one placement command, while slabs and roofs
            // each have their own. Any other category launches nothing, but the style is still
            // recorded and the current command is still ended.
            if (category == StoreyObjectCategory.Window ||
                category == StoreyObjectCategory.Door ||
                category == StoreyObjectCategory.Wall ||
                category == StoreyObjectCategory.Column)
            {
                McContext.ExecuteCommand(ArchInitializer.PlaceStyledObjectCommandName, true);
            }
            else if (category == StoreyObjectCategory.Slab)
            {
                McContext.ExecuteCommand(ArchInitializer.CreateSlabCommandName, true);
            }
            else if (category == StoreyObjectCategory.Roof)
            {
                McContext.ExecuteCommand(ArchInitializer.CreateRoofCommandName, true);
            }

        }
    }
}
