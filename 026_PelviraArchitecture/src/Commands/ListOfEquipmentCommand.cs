/*
 * Reads markers named by a fixed string and writes them into the equipment table.
 */
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.Commands
{
    static class ListOfEquipmentCommand
    {
        public static void EquipmentList()
        {
            var list = new ListOfEquipment();
            list.ReadMarkers("ТХ_Позиция");
            list.SetTable();
        }
    }
}
