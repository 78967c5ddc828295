// Stand-in for the modeller's queries behind Pelvira.Mc3D.Service that 008 asks: a ray cast at an
// object's solid body (the modeller stand-in's body is the boxes of its features, so the ray meets
// the faces of those boxes that add material, where the object's coordinate system places them),
// the intersection of two surfaces (of two planes: a line; the kernel stand-in intersects no other
// surfaces), and the loops of faces and native models of solids (the modeller stand-in gives
// none). Compiled into the core.
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	public partial class Service
	{
		/// <summary>
		/// Casts a ray from origin along direction at the solid body of an object: the points where
		/// it meets the body's faces (within radius of them), nearest first, with the faces' outer
		/// normals and the id of the object at each point. Fails when the object has no body.
		/// </summary>
		public static hresult RayTest3dEntity(McObjectId id, Point3d origin, Vector3d direction, double radius,
			out List<Point3d> points, out List<Vector3d> normals, out List<McObjectId> ids)
		{
			points = new List<Point3d>();
			normals = new List<Vector3d>();
			ids = new List<McObjectId>();
			I3dQueryable queryable = id.GetObject() as I3dQueryable;
			SolidBody body = queryable == null ? null : queryable.GetSolidBody();
			if (body == null || direction.Length == 0.0)
				return hresult.e_Fail;
			Vector3d dir = direction.GetNormal();
			List<Tuple<double, Vector3d>> hits = new List<Tuple<double, Vector3d>>();
			foreach (Point3d[] box in Pelvira.Engine.NativeFaces.Boxes(id))
			{
				Point3d corner = box[0];
				Vector3d[] edges = { box[1] - corner, box[2] - corner, box[4] - corner };
				double tIn = double.MinValue, tOut = double.MaxValue;
				Vector3d nIn = Vector3d.ZAxis, nOut = Vector3d.ZAxis;
				bool miss = false;
				for (int k = 0; k < 3; k++)
				{
					// a flat box (no depth along an edge) has the normal of its other two edges there
					double length = edges[k].Length;
					Vector3d axis = length > 0.0 ? edges[k] / length : edges[(k + 1) % 3].CrossProduct(edges[(k + 2) % 3]).GetNormal();
					double from = (origin - corner).DotProduct(axis), along = dir.DotProduct(axis);
					double low = -radius - from, high = length + radius - from;
					if (Math.Abs(along) < 1e-12)
					{
						miss |= low > 0.0 || high < 0.0;
						continue;
					}
					double t1 = low / along, t2 = high / along;
					Vector3d n1 = -axis, n2 = axis;
					if (t1 > t2)
					{
						double t = t1; t1 = t2; t2 = t;
						Vector3d n = n1; n1 = n2; n2 = n;
					}
					if (t1 > tIn) { tIn = t1; nIn = n1; }
					if (t2 < tOut) { tOut = t2; nOut = n2; }
				}
				if (miss || tIn > tOut || tOut < 0.0)
					continue;
				if (tIn >= 0.0)
					hits.Add(Tuple.Create(tIn, nIn));
				hits.Add(Tuple.Create(tOut, nOut));
			}
			foreach (var hit in hits.OrderBy(h => h.Item1))
			{
				points.Add(origin + dir * hit.Item1);
				normals.Add(hit.Item2);
				ids.Add(id);
			}
			return hresult.s_Ok;
		}

		/// <summary>The curves and points where two surfaces meet, and their count: two planes meet in a line; no other surfaces are intersected here.</summary>
		public static int IntersectSurfaces(EntityGeometry surface1, EntityGeometry surface2, out Curve3d[] curves, out Point3d[] points, Tolerance tol)
		{
			curves = new Curve3d[0];
			points = new Point3d[0];
			Plane3d plane1 = surface1 == null ? null : surface1.Plane, plane2 = surface2 == null ? null : surface2.Plane;
			if (plane1 == null || plane2 == null || plane1.IsParallelTo(plane2, tol))
				return 0;
			Vector3d dir = plane1.Normal.CrossProduct(plane2.Normal).GetNormal();
			// the point of the line nearest plane1's origin: on plane1, moved across it to plane2
			Vector3d across = dir.CrossProduct(plane1.Normal).GetNormal();
			Point3d start = plane1.PointOnPlane;
			Point3d pnt = start + across * (-plane2.SignedDistanceTo(start) / across.DotProduct(plane2.Normal));
			curves = new Curve3d[] { new Line3d(pnt, dir) };
			return curves.Length;
		}

		/// <summary>The loops of a face of a solid: the modeller stand-in gives none.</summary>
		public static LocationLoops GetFaceLoops(McObjectId faceId)
		{
			return null;
		}

		/// <summary>The native 3D models of a solid: the modeller stand-in keeps none, so none are given.</summary>
		public static bool Get3dModelsFromSolid(McObjectId solidId, ref IntPtr[] models)
		{
			return false;
		}

		/// <summary>Releases native 3D models that Get3dModelsFromSolid gave.</summary>
		public static void Release3dModels(IntPtr[] models)
		{
		}
	}
}
