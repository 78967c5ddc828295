namespace Pelvira.Mc3D
{
  /// <summary>
  /// 3D modeler types
  /// </summary>
  public enum Modeler3dType
  {
    /// <summary>
    /// Unk is 0; a default value names no modeler.
    /// </summary>
    Unk = 0,
    Acad = 1,
    INV = 2,
    ACIS = 3,
    C3D = 4
  }
}
