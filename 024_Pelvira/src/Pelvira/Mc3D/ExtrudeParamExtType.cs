namespace Pelvira.Mc3D 
{
  /// <summary>
  /// Extrusion's extent types
  /// </summary>
  public enum ExtrudeParamExtType
  {
    /// <summary>
    /// Extrude to distance
    /// </summary>
    Dist = 0x28,
    /// <summary>
    /// Extrude to specified thing
    /// </summary>
    To = 0x2A,
    /// <summary>
    /// Extrude to distance and path or one another face
    /// </summary>
    FromTo = 0x2B,
    /// <summary>
    /// Extrude thru all
    /// </summary>
    All = 0x2C,
  }
}
