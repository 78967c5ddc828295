namespace Pelvira.Mc3D
{
  /// <summary>
  /// Elements of the global coordinate system
  /// </summary>
  public enum GCSElementType
  {
    /// <summary>
    /// Unknown is -1, so 0 is the origin point and not an empty value.
    /// </summary>
    Unknown = -1,
    WPT_Origin = 0,
    WA_OX = 1,
    WA_OY = 2,
    WA_OZ = 3,
    WPL_XY = 4,
    WPL_YZ = 5,
    WPL_ZX = 6
  }
}
