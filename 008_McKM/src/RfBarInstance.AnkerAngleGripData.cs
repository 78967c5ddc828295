/*
 * Moves the angle grips of the bar's two end anchors: each hands the grip, its offset, the plane's
 * normal, that end's overhang point and tangent, and the tolerance to its anchor.
 */
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;

namespace McKM
{
	public partial class RfBarInstance
	{
		private sealed partial class AnkerAngleGripData
		{
			internal void OnMoveLAngleGrip(RfBarInstance obj, McBaseGrip grip, Vector3d offset)
			{
				Vector3d n = plane.Normal;
				obj.m_leftAnker.OnMoveAnkerAngleGrip(grip, offset, overhFirstPoint, n, overhFirstTangent, tol);
			}

			internal void OnMoveRAngleGrip(RfBarInstance obj, McBaseGrip grip, Vector3d offset)
			{
				Vector3d n = plane.Normal;
				// Unlike the left end, the last tangent is passed reversed.
				obj.m_rightAnker.OnMoveAnkerAngleGrip(grip, offset, overhLastPoint, n, -overhLastTangent, tol);
			}
		}
	}
}
