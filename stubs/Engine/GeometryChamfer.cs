// Stand-in for the geometric kernel's chamfer of a polyline's corner with two distances (the
// chamfer of one distance is Module1.eox): the corner between two straight segments is cut by the
// line from the point dist1 back along the segment before it to the point dist2 along the segment
// after it. Compiled into the core.
using Pelvira.Engine;
using Pelvira.Geometry;

internal unsafe partial class Module1
{
	internal static bool ChamferAtVertex(mcsPline3d* p, int idxVert, double dist1, double dist2)
	{
		GePline pl = Pl(p);
		int n = pl.Vertices.Count;
		if (idxVert < 0 || idxVert >= n || (!pl.Closed && (idxVert == 0 || idxVert == n - 1)))
			return false;
		GeVertex prev = pl.Vertices[(idxVert + n - 1) % n], at = pl.Vertices[idxVert];
		if (prev.Bulge != 0 || at.Bulge != 0 || prev.Curve != null || at.Curve != null)
			return false;
		Point3d next = pl.Vertices[(idxVert + 1) % n].Point;
		if (dist1 <= 0 || dist2 <= 0 || dist1 > prev.Point.DistanceTo(at.Point) || dist2 > next.DistanceTo(at.Point))
			return false;
		Point3d p1 = at.Point + (prev.Point - at.Point).GetNormal() * dist1, p2 = at.Point + (next - at.Point).GetNormal() * dist2;
		at.Point = p1;
		pl.Vertices.Insert(idxVert + 1, new GeVertex { Point = p2, StartWidth = at.StartWidth, EndWidth = at.EndWidth });
		return true;
	}
}
