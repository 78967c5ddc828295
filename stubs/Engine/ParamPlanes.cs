// Stand-in for the geometric calculator's plane values behind ExValue: a plane is held in the
// value's point (its origin) and vector (its normal) with the kind PLANE. Compiled into the core.
using Pelvira.Geometry;

namespace Pelvira
{
	public partial class ExValue
	{
		private static unsafe void exValue_setPlane(exValue* p, Point3d origin, Vector3d normal)
		{
			double* o = (double*)&p->Value.Pnt, n = (double*)&p->Value.Vct;
			o[0] = origin.X; o[1] = origin.Y; o[2] = origin.Z;
			n[0] = normal.X; n[1] = normal.Y; n[2] = normal.Z;
			p->Value.Type = (int)Pelvira.Services.ValTps.PLANE;
		}
	}
}
