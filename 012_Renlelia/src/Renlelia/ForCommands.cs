/*
 * Registers drawing commands that build tables from selected objects or turn selected contours
 * into rooms. The three table commands share one flow: select objects with the room prompt, stop
 * if nothing is selected, pass the ids to a dialog form, and on OK place the table it returns if
 * there is one. Each form is disposed after its dialog closes. The conversion command converts
 * every object first, then erases the converted sources and adds the new rooms to the active
 * document in one call.
 */
using System.Windows;
using System;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols.Tables;
using System.Collections.Generic;
using Pelvira.DatabaseServices.StandardObjects;
using System.Windows.Forms;
using Renlelia.TechnologyReports;

namespace Renlelia
{
  public class ForCommands
  {
    [CommandMethod("EquipmentList", CommandFlags.RedrawScreen)]
    public static void ogpEquipmentList()
    {
      ListOfEquipment list = new ListOfEquipment();
      // The marker name is passed to ReadMarkers first, and SetTable is then called on the same
      // list instance.
      list.ReadMarkers("ТХ_Позиция");
      list.SetTable();
    }

    [CommandMethod("tablerooms", CommandFlags.RedrawScreen)]
    public static void tablerooms()
    {
      McObjectId[] objects = McObjectManager.SelectObjects(Properties.Resources.SelRooms);
      // A null or empty selection ends the command before any form is created.
      if (objects == null || objects.Length == 0)
        return;
      RegisterForm form = new RegisterForm();
      // RegisterForm takes a list, so the selected ids are copied into one, while the other forms
      // take the array directly.
      List<McObjectId> objs = new List<McObjectId>(objects);
      form.SetObjects(objs);
      if (DialogResult.OK == form.ShowDialog(Pelvira.AplicationServices.McContext.MainWindow()))// форма выбора параметров
      {
        McTable table = form.GetTable(); // получение таблицы
        if (table != null)
          table.PlaceObject(); // вывод таблицы на чертеж
      }
      // Reached whatever the dialog result was, so the form is released after OK and after any
      // other result.
      form.Dispose();
    }

    [CommandMethod("explrooms", CommandFlags.RedrawScreen)]
    public static void explrooms()
    {
      McObjectId[] objects = McObjectManager.SelectObjects(Properties.Resources.SelRooms);
      if (objects == null || objects.Length == 0)
        return;
      ExplicForm form = new ExplicForm();
      form.SetObjects(objects);
      if (DialogResult.OK == form.ShowDialog(Pelvira.AplicationServices.McContext.MainWindow()))// форма выбора параметров
      {
        McTable table = form.GetTable(); // получение таблицы
        if (table != null)
          table.PlaceObject(); // вывод таблицы на чертеж
      }
      form.Dispose();
    }

    [CommandMethod("explfloors", CommandFlags.RedrawScreen)]
    public static void explfloors()
    {
      McObjectId[] objects = McObjectManager.SelectObjects(Properties.Resources.SelRooms);
      if (objects == null || objects.Length == 0)
        return;
      ExplicFloors form = new ExplicFloors();
      form.SetObjects(objects);
      if (DialogResult.OK == form.ShowDialog(Pelvira.AplicationServices.McContext.MainWindow()))// форма выбора параметров
      {
        McTable table = form.GetTable(); // получение таблицы
        if (table != null)
          table.PlaceObject(); // вывод таблицы на чертеж
      }
      form.Dispose();
    }


    [CommandMethod("convertToRooms", CommandFlags.RedrawScreen)]
    public static void convertToRooms()
    {
      McObjectId[] objects = McObjectManager.SelectObjects(Properties.Resources.SelRooms);
      if (objects == null || objects.Length == 0)
        return;

      List<Pelvira.Architecture.McRoom> rooms = new List<Pelvira.Architecture.McRoom>();
      List<McObjectId> contours = new List<McObjectId>();
      foreach(McObjectId id in objects)
      {
        Pelvira.Architecture.McRoom room = id.GetObject() as Pelvira.Architecture.McRoom;
        // Objects that are already rooms are skipped, so only objects that ConvertToRoom accepts
        // are collected, each with its source id at the same index in contours.
        if(room == null)
        {
          room = Pelvira.Architecture.McRoom.ConvertToRoom(id);
          if (room != null)
          {
            rooms.Add(room);
            contours.Add(id);
          }
        }
      }

      // If nothing converted, the drawing is left untouched.
      if(rooms.Count != 0)
      {
        McDocument document = McDocumentsManager.GetActiveSheet();
        // Example: 3 selected, 1 already a room, 2 convertible, so 2 contours are erased and 2
        // rooms are added.
        foreach (McObjectId id in contours)
          McObjectManager.Erase(id);
        List<McDbObject> roomObjects = new List<McDbObject>(rooms.Count);
        foreach (Pelvira.Architecture.McRoom room in rooms)
          roomObjects.Add(room.DbEntity);
        document.AddObjects(roomObjects);
      }
    }

  }
}
