namespace Pelvira.Mc3D
{
  /// <summary>
  /// WA definition types
  /// </summary>
  public enum WADefinitionType
  {
    /// <summary>
    /// Fixed starts at 4; the numbers 1 to 3 have no name here.
    /// </summary>
    Unknown = 0,
    Fixed = 4,
    Axis = 5,
    TwoPoints = 6,
    TwoPlanes = 7,
    NormalToCurveInPt = 8,
    NormalToSurfInPt = 9
  }
}
