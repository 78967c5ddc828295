namespace Pelvira.Mc3D
{
  /// <summary>
  /// None is 0 and therefore the default.
  /// </summary>
  public enum ChamferSetbackType
  {
    /// <summary>
    /// No additional setback
    /// </summary>
    None,
    /// <summary>
    /// Simple setback to surface
    /// </summary>
    Flat
  }
}
