/*
 * Registers the modal 2dbreak command, which creates a Break2d and calls its PlaceObject.
 */
using System.Windows.Forms;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Mc3D;
using Pelvira.Geometry;
using Pelvira.Symbols;


using Renlelia;

namespace Renlelia {
    // Утилита для обработки видов
    [ContainsCommands]
    public class Break {

        #region Вычерчивание разрыва вида
        [Pelvira.Runtime.CommandMethod("2dbreak", CommandFlags.Modal)]
        public static void place2dBrake() {
            Break2d br2d = new Break2d();
            br2d.PlaceObject();
        }
        #endregion
    }
}
