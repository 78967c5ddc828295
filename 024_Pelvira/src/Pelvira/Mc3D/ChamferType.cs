namespace Pelvira.Mc3D
{
  /// <summary>
  /// Chamfer operation definition types
  /// </summary>
  public enum ChamferType
  {
    /// <summary>
    /// Unknown type - chamfer definition is not valid.
    /// May not be used in any manipulation.
    /// </summary>
    None,
    /// <summary>
    /// Distance. Both sides of new face are equal
    /// </summary>
    Distance,
    /// <summary>
    /// Distance and angle. Chamfer is defined by distance from original edge to new one on first side and angle. 
    /// </summary>
    DistanceAndAngle,
    /// <summary>
    /// Two distances. Chamfer is defined by distance from original edge to new one on first side and second one.
    /// </summary>
    TwoDistances
  }
}
