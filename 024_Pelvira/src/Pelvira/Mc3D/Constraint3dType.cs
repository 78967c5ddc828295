namespace Pelvira.Mc3D
{
  /// <summary>
  /// Constraint3d types
  /// </summary>
  public enum Constraint3dType
  {
    /// <summary>
    /// Unk is 0 and is the default.
    /// </summary>
    Unk = 0, //Unknown
    Insert = 1, //Insert
    Mate = 2, //Mate
    Angle = 3, //Angle
    Fixation = 4, //Fixation
    Tangent = 5, //Tangent
    Symmetry = 6,//Symmetry
  }
}
