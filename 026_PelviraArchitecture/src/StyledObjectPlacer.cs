/*
 * Starts placing a new object from a given style. The style is stored as the static
 * StyleForNewObject of ArchPlaceStyleCommand, the running command is ended, and the command that
 * matches the style's category is started. The constructor rejects a null style, so every
 * placement has a style to set.
 */
using System;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Commands;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Предоставляет размещение объекта на основе заданного стиля
    /// </summary>
    internal class StyledObjectPlacer : IObjectPlacer
    {
        private readonly StyleNode _style;
        
        /// <param name="style">Стиль размещаемого объекта</param>
        public StyledObjectPlacer(StyleNode style)
        {
            if (style == null)
            {
                throw new ArgumentNullException("style");
            }
            _style = style;
        }

        /// <summary>
        /// The style is stored before any command is started, so the started command can read it
        /// from ArchPlaceStyleCommand.StyleForNewObject.
        /// </summary>
        public void StartObjectPlacement()
        {
            //Вернуть объектно-определяющий стиль при размещении элемента
            ArchPlaceStyleCommand.StyleForNewObject = _style;
            // The current command is ended before the new one is requested.
            McContext.TerminateCommand();
            // Window, door, wall and column styles share the ArchPlaceStyle command. Slab and roof
            // each have their own creation command.
            var category = _style.Category;
            // Any other category sets the style but starts no command.
            if (category == StyleCategory.Window ||
                category == StyleCategory.Door ||
                category == StyleCategory.Wall ||
                category == StyleCategory.Column
                )
            {
                McContext.ExecuteCommand(ArchInitializer.CommandNames.ArchPlaceStyle, true);
            }
            else if (category == StyleCategory.Slab)
            {
                McContext.ExecuteCommand(ArchInitializer.CommandNames.CreateSlab, true);
            }
            else if (category == StyleCategory.Roof)
            {
                McContext.ExecuteCommand(ArchInitializer.CommandNames.CreateRoof, true);
            }
        }
    }
}
