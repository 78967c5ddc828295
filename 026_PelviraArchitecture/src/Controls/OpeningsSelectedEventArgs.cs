/*
 * Event data carrying the ids of selected openings; a null array passed to the constructor becomes
 * empty, so OpeningIds is never null.
 */
using System;
using Pelvira;

namespace Pelvira.Architecture.Controls
{
    public class OpeningsSelectedEventArgs : EventArgs
    {
        private McObjectId[] _openingIds;
        public McObjectId[] OpeningIds { get { return _openingIds; } }
        public OpeningsSelectedEventArgs(McObjectId[] openingIds)
        { _openingIds = openingIds != null ? openingIds : new McObjectId[0]; }
    }
}
