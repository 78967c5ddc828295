using System;

namespace Pelvira.Architecture.Commands
{
    /// <summary>How the floors explication names the rooms of a floor (FloorsExplicationSettings).</summary>
    [Serializable]
    public enum RoomIdentificationType
    {
        RoomNumber = 0,
        RoomName = 1,
        RoomType = 2
    }
}
