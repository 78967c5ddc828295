using System;

namespace Pelvira.DatabaseServices
{
  /// <summary>How a custom object is made (flags): None for a new object with its defaults.</summary>
  [Flags]
  public enum CreateObjectFlags
  {
    None = 0,
    /// <summary>Made to be read from a document or a stream: its state comes from what is read, not from defaults.</summary>
    Loading = 1,
    /// <summary>Its defaults are computed (from the current settings) rather than taken as they are.</summary>
    ComputeDefaults = 2,
    /// <summary>Made with a state given afterwards: no default geometry or attributes.</summary>
    FlagCreateNonDefault = 4,
    /// <summary>Its entity's attributes (layer, colour ...) are not set up.</summary>
    NotInitDbEntity = 8,
    /// <summary>Brought back by undo.</summary>
    Undo = 16,
    /// <summary>Opened only to be serialized.</summary>
    OpenedForSerialization = 32,
    /// <summary>Made without its geometry.</summary>
    kNoCreateGeometry = 64,
    // the names that the architecture plug-in (026, 003) gives the flags above
    kDefault = None,
    eLoading = Loading,
    ReadingFromDataBase = Loading,
  }
}
