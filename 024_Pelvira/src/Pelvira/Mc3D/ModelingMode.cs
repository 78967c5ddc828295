using System;

namespace Pelvira.Mc3D
{
  /// <summary>
  /// Bitmask defines allowable type of items for making modeler's operations
  /// </summary>
  [Flags]
  public enum ModelingMode
  {
    /// <summary>
    /// Empty mode. No object could be modified
    /// </summary>
    None = 0x00000000,
    /// <summary>
    /// Solid object could be edited
    /// </summary>
    Solid = 0x00000001,
    /// <summary>
    /// Surface object could be edited
    /// </summary>
    Sheet = 0x00000002,
    /// <summary>
    /// Solid and surface object could be edited
    /// </summary>
    All = 0x00000003,
  }
}
