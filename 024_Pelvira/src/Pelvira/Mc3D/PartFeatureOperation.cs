namespace Pelvira.Mc3D 
{
  /// <summary>
  /// Unknown is 0 and is the default.
  /// </summary>
  public enum PartFeatureOperation
  {
    /// <summary>
    /// Unknown operation
    /// </summary>
    Unknown,
    /// <summary>
    /// Solid body join operaion
    /// </summary>
    Join,
    /// <summary>
    /// Solid body intersect operaion
    /// </summary>
    Intersect,
    /// <summary>
    /// Cut
    /// </summary>
    Cut,
    /// <summary>
    /// Surface
    /// </summary>
    Surface,
    /// <summary>
    /// Create new solid body
    /// </summary>
    NewBody,
  }
}
