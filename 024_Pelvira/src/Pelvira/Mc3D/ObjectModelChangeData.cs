namespace Pelvira.Mc3D
{
  /// <summary>
  /// Solid model modification indicator
  /// </summary>
  public enum ObjectModelChangeData
  {
    /// <summary>
    /// Unknown change
    /// </summary>
    Unknown = 0x00000000,
    /// <summary>
    /// Geometry changed
    /// </summary>
    Geom = 0x00000001,
    /// <summary>
    /// Position changed
    /// </summary>
    Pos = 0x00000002,
    /// <summary>
    /// Value valid indicator
    /// </summary>
    ValidMask = Geom | Pos,
  }
}
