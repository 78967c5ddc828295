/*
 * Converts selected drawing objects into McRoom instances. Each selected object that is not
 * already an McRoom goes to McRoom.ConvertToRoom, and every successful result is kept together
 * with the id it came from. When at least one conversion succeeds, the old objects are erased and
 * the new rooms' entities are added to the active sheet in a single AddObjects call.
 */
namespace Pelvira.Architecture.Commands
{
	using System;
	using System.Collections.Generic;
	using Pelvira;
	using Pelvira.DatabaseServices;
	using Pelvira.Geometry;
	using Pelvira.Runtime;

	using Pelvira.Architecture.Tools;
	using Pelvira.Architecture.Controls.MsgBoxWPF;
	using Pelvira.Architecture.Controls;
  using System.Linq;
	using Pelvira.Architecture.WpfDialogsControls;
	using Pelvira.Architecture.Wpf;
	using System.Runtime.InteropServices;
	using Pelvira.Symbols;


  static class OldRoomsToNewRoomsCommand
	{
		public static void OldRoomsToNewRooms ()
		{
			var rooms = McObjectManager.SelectObjects(Properties.Resources.SelectObjectsToConvert_Prompt);
			if (rooms == null || rooms.Length == 0)
				return;

			// Преобразование старых объектов в новые экземпляры McRoom:
			List<McRoom> newRooms = new List<McRoom>();
			List<McObjectId> newOldIds = new List<McObjectId>();
			foreach (var id in rooms)
			{
			  var roomObject = id.GetObject();
        var room = roomObject.Cast<McRoom>();
        // Objects that already cast to McRoom are skipped, and objects that fail conversion stay
        // in the drawing unchanged.
        if (room == null)
        {
          room = McRoom.ConvertToRoom(id);
          if (room != null) 
          {
            newRooms.Add(room);
            newOldIds.Add(id);
          }
        }
      }

			// Записываю новые помещения вместо старых, если произошло их преобразование:
			if (newRooms.Count != 0) 
			{
				// The two lists grow in step, so only ids whose conversion succeeded are erased,
				// and each erased object has a replacement in addingObjects.
				McDocument curDesignDoc = McDocumentsManager.GetActiveSheet();

				// Удаление старых объектов:
				foreach (var newOldId in newOldIds)
				  McObjectManager.Erase(newOldId);

        // Добавление новых объектов:
        List<McDbObject> addingObjects = new List<McDbObject>(newRooms.Count);
				foreach (var newRoom in newRooms)
				  addingObjects.Add(newRoom.DbEntity);
        curDesignDoc.AddObjects(addingObjects);
      }
		}
	}
}
