namespace Pelvira.Mc3D
{
  /// <summary>
  /// Loft operation types
  /// </summary>
  public enum LoftType
  {
    /// <summary>
    /// Regular is 0 and is the default.
    /// </summary>
    Regular = 0,
    WithRails = 1,
    WithCenterLine = 2,
    WithAreaGraphSections = 3
  }
}
