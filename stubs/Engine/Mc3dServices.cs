// Stand-in for the modeller's and the host's queries behind Pelvira.Mc3D.Service: the faces and
// edges of solids (of the boxes of a body's features that add material, a body being held in its
// object's own coordinates: six plane faces and twelve line edges a box, each named by an id of
// its own whose owner is the solid; no vertices) and their geometry, and the sketch that the host
// edits (the console host has no sketch edit mode, so none is edited); and the native mechanical
// wizard behind MechWizardHandle (opaque). Compiled into the core.
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;

internal struct IMechWizard { }

internal unsafe partial class MechWizardHandle
{
	private void ReleaseHandle() { Pointer = null; }
}

namespace Pelvira.Mc3D
{
	public partial class Service
	{
		/// <summary>A copy of the geometry of a face (its plane, the normal outwards) or an edge (its segment) of a solid, naming its id; null for another id.</summary>
		public static EntityGeometry GetFEVGeometry(McObjectId idFEV, FEVGeometryQueryMode mode)
		{
			Point3d[] corners = NativeFaces.Corners(idFEV);
			if (corners == null)
				return null;
			EntityGeometry geometry = corners.Length == 2 ? new EntityGeometry(new LineSeg3d(corners[0], corners[1]))
				: new EntityGeometry(new Plane3d(corners[0], (corners[1] - corners[0]).CrossProduct(corners[3] - corners[0]).GetNormal()));
			geometry.SubentId = idFEV;
			return geometry;
		}

		/// <summary>
		/// The faces and edges of a type (filter) of a solid, or those linked to a face or edge (a
		/// face's edges, an edge's faces); every face and edge of a body has its id here, so bAll
		/// changes nothing.
		/// </summary>
		public static List<McObjectId> GetLinkedFEVsToObject(McObjectId idSolidOrFEV, EntityGeomType filter, bool bAll)
		{
			List<McObjectId> ids = new List<McObjectId>();
			McObjectId solid;
			int part;
			bool fev = NativeFaces.Find(idSolidOrFEV, out solid, out part);
			if (!fev)
				solid = idSolidOrFEV;
			int count = NativeFaces.Boxes(solid).Count * NativeFaces.PartsOfBox;
			for (int i = 0; i < count; i++)
			{
				if (fev && (i / NativeFaces.PartsOfBox != part / NativeFaces.PartsOfBox || !NativeFaces.Linked(i % NativeFaces.PartsOfBox, part % NativeFaces.PartsOfBox)))
					continue;
				if ((filter & (NativeFaces.IsFace(i) ? EntityGeomType.kPlaneSegment : EntityGeomType.kLine)) != 0)
					ids.Add(NativeFaces.IdOf(solid, i));
			}
			return ids;
		}

		/// <summary>The sketch that the host edits in the document (the active one for null).</summary>
		public static PlanarSketch GetActiveEditSketch(McDocument document)
		{
			return GetActiveEditSketchID(document).GetObjectOfType<PlanarSketch>();
		}

		public static McObjectId GetActiveEditSketchID(McDocument document)
		{
			return McObjectId.Null;
		}
	}
}

namespace Pelvira.Engine
{
	/// <summary>
	/// The faces and edges of the solids: part i of a solid is part i % 18 of the box of its body's
	/// material feature i / 18, faces 0 to 5 (across the box's axis k / 2, at its low or high side
	/// k % 2), edges 6 to 17 (along axis e / 4, e = k - 6, at the low or high sides of the other
	/// two axes, bits of e % 4). Corners are numbered as the box's: bit a of the number is the side
	/// along axis a.
	/// </summary>
	internal static class NativeFaces
	{
		public const int PartsOfBox = 18;

		private static readonly Dictionary<Guid, KeyValuePair<McObjectId, int>> parts = new Dictionary<Guid, KeyValuePair<McObjectId, int>>();
		private static readonly Dictionary<KeyValuePair<Guid, int>, Guid> ids = new Dictionary<KeyValuePair<Guid, int>, Guid>();

		/// <summary>The id of a part of a solid (the same each time it is asked).</summary>
		public static McObjectId IdOf(McObjectId solid, int part)
		{
			KeyValuePair<Guid, int> key = new KeyValuePair<Guid, int>(solid.ToGuid(), part);
			Guid id;
			if (!ids.TryGetValue(key, out id))
			{
				ids[key] = id = Guid.NewGuid();
				parts[id] = new KeyValuePair<McObjectId, int>(solid, part);
			}
			return new McObjectId(id);
		}

		/// <summary>The solid and the number of the part that an id names; false for an id of no face or edge.</summary>
		public static bool Find(McObjectId id, out McObjectId solid, out int part)
		{
			KeyValuePair<McObjectId, int> found;
			bool known = parts.TryGetValue(id.ToGuid(), out found);
			solid = found.Key;
			part = found.Value;
			return known;
		}

		public static bool IsFace(int part)
		{
			return part % PartsOfBox < 6;
		}

		/// <summary>The corners of the boxes of a solid's body that add material, where the object's own coordinate system (ECS) places them.</summary>
		public static List<Point3d[]> Boxes(McObjectId solid)
		{
			McObject obj = solid.GetObject();
			Mc3D.I3dQueryable queryable = obj as Mc3D.I3dQueryable;
			Mc3D.SolidBody body = queryable == null ? null : queryable.GetSolidBody();
			if (body == null)
				return new List<Point3d[]>();
			Matrix3d ecs;
			McEntity entity = obj as McEntity;
			if (entity == null || !entity.GetECS(out ecs))
				ecs = Matrix3d.Identity;
			return body.Native.Material.Select(f => f.Corners.Select(c => c.TransformBy(ecs)).ToArray()).ToList();
		}

		/// <summary>The corners' numbers of a part of a box: a face's four in turn (its normal outwards), an edge's two.</summary>
		private static int[] CornersOf(int k)
		{
			if (k < 6)
			{
				int a = k / 2, side = (k % 2) << a, b1 = 1 << (a + 1) % 3, b2 = 1 << (a + 2) % 3;
				// the turn from b1 to b2 goes round axis a: on the low side it is reversed
				return k % 2 == 1 ? new[] { side, side | b1, side | b1 | b2, side | b2 } : new[] { side, side | b2, side | b1 | b2, side | b1 };
			}
			int e = k - 6, axis = e / 4, sides = ((e & 1) << (axis + 1) % 3) | ((e >> 1 & 1) << (axis + 2) % 3);
			return new[] { sides, sides | 1 << axis };
		}

		/// <summary>Whether two parts of a box are a face and an edge of it.</summary>
		public static bool Linked(int k1, int k2)
		{
			if (k1 < 6 == k2 < 6)
				return false;
			int[] face = CornersOf(Math.Min(k1, k2)), edge = CornersOf(Math.Max(k1, k2));
			return face.Contains(edge[0]) && face.Contains(edge[1]);
		}

		/// <summary>The corners of a face or edge that an id names, null for another id.</summary>
		public static Point3d[] Corners(McObjectId id)
		{
			McObjectId solid;
			int part;
			if (!Find(id, out solid, out part))
				return null;
			List<Point3d[]> boxes = Boxes(solid);
			if (part / PartsOfBox >= boxes.Count)
				return null;
			Point3d[] box = boxes[part / PartsOfBox];
			return CornersOf(part % PartsOfBox).Select(i => box[i]).ToArray();
		}
	}
}
