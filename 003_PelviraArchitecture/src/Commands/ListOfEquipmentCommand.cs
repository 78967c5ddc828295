/*
 * Builds an equipment list: a ListOfEquipment reads the markers named by the given string, and
 * SetTable then turns them into the table.
 */
using Pelvira;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Symbols;

namespace Pelvira.Architecture.Commands
{
  static class ListOfEquipmentCommand
  {
    public static void EquipmentList()
    {
      var listOfEquipment = new ListOfEquipment();
      listOfEquipment.ReadMarkers("ТХ_Позиция");
      listOfEquipment.SetTable();
    }
  }
}
