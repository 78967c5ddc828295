/*
 * Converts selected old-style objects into McRoom objects. Items that already are rooms are
 * skipped, the rest go through McRoom.ConvertToRoom, and those that convert are erased and
 * replaced by new rooms on the active sheet.
 */
using System.Collections.Generic;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Objects;

namespace Pelvira.Architecture.Commands
{
    static class OldRoomsToNewRoomsCommand
    {
        public static void OldRoomsToNewRooms()
        {
            var ids = McObjectManager.SelectObjects(Resources.SelectObjectsToConvert_Prompt);

            if (ids == null || ids.Length == 0)
                return;

            var rooms = new List<McRoom>();
            var oldRoomsIds = new List<McObjectId>();

            foreach (var id in ids)
            {
                var room = id.GetObject().Cast<McRoom>();
                if (room != null)
                    continue;

                room = McRoom.ConvertToRoom(id);
                if (room != null)
                {
                    rooms.Add(room);
                    oldRoomsIds.Add(id);
                }
            }

            if (rooms.Count == 0)
                return;

            var activeSheet = McDocumentsManager.GetActiveSheet();

            // Originals are erased only after all conversions ran and at least one succeeded. An
            // id whose conversion returned null is neither erased nor replaced.
            foreach (var room in oldRoomsIds)
            {
                McObjectManager.Erase(room);
            }

            var builder = new List<McDbObject>(rooms.Count);
            foreach (var newRoom in rooms)
            {
                builder.Add(newRoom.DbEntity);
            }

            activeSheet.AddObjects(builder);
        }
    }
}
