/*
 * Carries the ids of rooms picked in the drawing. A null array is stored as an empty one, so
 * RoomIds is never null.
 */
using System;

namespace Pelvira.Architecture.Controls
{
    public class RoomsSelectedEventArgs : EventArgs
    {
        public RoomsSelectedEventArgs(McObjectId[] roomIds)
        {
            _roomIds = roomIds != null ? roomIds : new McObjectId[0];
        }


        
        public McObjectId[] RoomIds
        {
            get { return _roomIds; }
        }


        private McObjectId[] _roomIds;
    }
}
