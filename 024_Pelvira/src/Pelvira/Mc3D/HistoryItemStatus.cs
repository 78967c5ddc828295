namespace Pelvira.Mc3D 
{
  /// <summary>
  /// The numbers are not in declaration order: Warn is 6, Error 2, NeedUpdate 3, Suppressed 4 and
  /// Erased 5. Compare by name.
  /// </summary>
  public enum HistoryItemStatus
  {
    /// <summary>
    /// Unknown status
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// Status is OK
    /// </summary>
    Ok = 1,
    /// <summary>
    /// Status is Warn
    /// </summary>
    Warn = 6,
    /// <summary>
    /// Status is Error
    /// </summary>
    Error = 2,
    /// <summary>
    /// Feature is suppressed
    /// </summary>
    Suppressed = 4,
    /// <summary>
    /// Feature is inconsistent and needs to be updated
    /// </summary>
    NeedUpdate = 3,
    /// <summary>
    /// Something is erased
    /// </summary>
    Erased = 5
  }
}
