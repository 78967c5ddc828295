namespace Pelvira.Mc3D 
{
  /// <summary>
  /// Extent direction loaded from COM server
  /// </summary>
  public enum FeatureExtentDirection
  {
    /// <summary>
    /// Unknown direction
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// Positive direction
    /// </summary>
    Positive = 1,
    /// <summary>
    /// Negative direction
    /// </summary>
    Negative = 2,
    /// <summary>
    /// Symmetric direction (on the both sides)
    /// </summary>
    Symmetric = 3,
  }
}
