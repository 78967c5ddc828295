namespace Pelvira.Mc3D 
{
  /// <summary>
  /// NormalToPath is 0 and is the default.
  /// </summary>
  public enum SweepProfileOrientation
  {
    /// <summary>
    /// Normal to path
    /// </summary>
    NormalToPath,
    /// <summary>
    /// Parallel to original profile position
    /// </summary>
    ParallelToOriginalProfile
  }
}
