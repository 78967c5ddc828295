namespace Pelvira.Mc3D 
{
  /// <summary>
  /// Тип объединения 3D объектов
  /// </summary>
  public enum BoolOperType
  {
    /// <summary>
    /// The values start at 1, so default(BoolOperType), which is 0, is not a named operation.
    /// </summary>
    kJoin = 0x00000001,
    kIntersect = 0x00000002,
    kCut = 0x00000003
  }
}
