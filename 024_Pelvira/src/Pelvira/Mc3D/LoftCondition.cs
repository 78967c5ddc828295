namespace Pelvira.Mc3D
{
  /// <summary>
  /// Loft section conditions
  /// </summary>
  public enum LoftCondition
  {
    /// <summary>
    /// Free is 0 and is the default condition.
    /// </summary>
    Free = 0,
    Tangent = 1,
    Smooth = 2,
    SharpPoint = 3,
    TangentToPlane = 4,
    Direction = 5
  }
}
