using System;

namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// How a custom object is being made: new, read back from the drawing's data (eLoading and
    /// ReadingFromDataBase are one flag), brought back by undo, opened only to be serialized, or
    /// made without its geometry.
    /// </summary>
    [Flags]
    public enum CreateObjectFlags
    {
        None = 0,
        kDefault = None,
        eLoading = 1,
        ReadingFromDataBase = eLoading,
        Undo = 2,
        OpenedForSerialization = 4,
        kNoCreateGeometry = 8
    }
}
