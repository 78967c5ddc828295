namespace Pelvira.Mc3D 
{
  /// <summary>
  /// Front is 0, so default(ViewDirection) is Front, not Current.
  /// </summary>
  public enum ViewDirection
  {
    /// <summary>
    /// Current direction
    /// </summary>
    Current = 1,
    /// <summary>
    /// Front
    /// </summary>
    Front = 0,
    /// <summary>
    /// Top
    /// </summary>
    Top = 2,
    /// <summary>
    /// Bottom
    /// </summary>
    Bottom = 3,
    /// <summary>
    /// Left
    /// </summary>
    Left = 4,
    /// <summary>
    /// Right
    /// </summary>
    Right = 5,
    /// <summary>
    /// Back
    /// </summary>
    Back = 6,
    /// <summary>
    /// The isometric views continue the numbering, from 7 to 10.
    /// </summary>
    IsoTopRight = 7,
    IsoTopLeft = 8,
    IsoBottomRight = 9,
    IsoBottomLeft = 10,
    /// <summary>
    /// The faces of a view cube above and below its main face, and its isometric corner (008's
    /// view cube tells them from Top, Bottom and the isometric views).
    /// </summary>
    Up = 11,
    Down = 12,
    Iso = 13
  }
}
