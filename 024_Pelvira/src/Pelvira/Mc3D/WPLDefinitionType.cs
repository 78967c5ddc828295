/*
 * Ways a WPL is defined, numbered from 0 (Unknown) to 7.
 */
namespace Pelvira.Mc3D
{
  /// <summary>
  /// WPL definition types
  /// </summary>
  public enum WPLDefinitionType
  {
    Unknown = 0,
    Fixed = 1,
    ThreePoints = 2,
    TwoLines = 3,
    NormalToCurveInPt = 4,
    NormalToSurfInPt = 5,
    PlaneLineNAngle = 6,
    PlaneNOffset = 7
  }
}
