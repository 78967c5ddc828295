namespace Pelvira.Mc3D
{
  /// <summary>
  /// WPT definition types
  /// </summary>
  public enum WPTDefinitionType
  {
    /// <summary>
    /// Unknown is 0 and is the default.
    /// </summary>
    Unknown = 0,
    Fixed = 1,
    ThreePlanes = 2,
    TwoCurves = 3,
    CurveNSurf = 4,
    WPTClone = 5,
    Center = 6
  }
}
