// Stand-in for the modeller's projections behind the drawing views that 008's views show: which 3D
// objects a view holds, the centre of their boxes, the plane of projection turned to one of the
// drawing's directions, and the view's switches for hatches and tangent edges. The modeller
// stand-in projects no geometry (its bodies have no faces or edges), so an object's projected
// geometry is empty. Compiled into the core.
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	public partial class DrawingView
	{
		public bool ShowHatches { get { return Param("ShowHatches", false); } set { SetParam("ShowHatches", value); } }

		public bool ShowTangentEdges { get { return Param("ShowTangentEdges", false); } set { SetParam("ShowTangentEdges", value); } }

		/// <summary>Whether the view shows a 3D object.</summary>
		public bool Contains3dEnt(McObjectId id)
		{
			return Get3dEntitiesInView().Contains(id);
		}

		/// <summary>Whether the view shows a custom 3D object (custom objects are among its 3D objects).</summary>
		public bool ContainsCustom3dEnt(McObjectId id)
		{
			return Contains3dEnt(id);
		}

		/// <summary>The geometry of an object projected on the view (its visible lines, or its hidden ones): none here.</summary>
		public List<EntityGeometry> GetProjectedGeometryForObject(McObjectId id, bool bInViewCS, bool bVisible)
		{
			return new List<EntityGeometry>();
		}

		/// <summary>The centre of the boxes of the view's 3D objects (the origin when they tell no box).</summary>
		public Point3d CenterPointOf3dEnts
		{
			get
			{
				BoundBlock all = new BoundBlock();
				foreach (McObjectId id in Get3dEntitiesInView())
				{
					McDbEntity entity = id.GetObjectOfType<McDbEntity>();
					BoundBlock box = entity == null ? null : entity.BoundingBox;
					if ((object)box != null && box.IsValid)
						all = all.IsValid ? BoundBlock.Merge(new[] { all, box }, true) : box;
				}
				return all.IsValid ? all.Center : Point3d.Origin;
			}
		}

		/// <summary>
		/// The plane of projection (ProjPlane: the front view's; the XZ plane when none is set)
		/// turned to a direction of the drawing: looked at from its front, back, top, bottom, left
		/// or right side; other directions keep it.
		/// </summary>
		public Plane3d GetProjPlaneForSpecDirection(ViewDirectionType direction)
		{
			Plane3d front = ProjPlane ?? new Plane3d(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis);
			Vector3d u = front.DirU.GetNormal(), v = front.DirV.GetNormal(), n = u.CrossProduct(v);
			Vector3d normal, right;
			switch (direction)
			{
				case ViewDirectionType.kViewFront: normal = n; right = u; break;
				case ViewDirectionType.kViewBack: normal = -n; right = -u; break;
				case ViewDirectionType.kViewTop: normal = v; right = u; break;
				case ViewDirectionType.kViewBottom: normal = -v; right = u; break;
				case ViewDirectionType.kViewLeft: normal = -u; right = n; break;
				case ViewDirectionType.kViewRight: normal = u; right = -n; break;
				default: return new Plane3d(front.Origin, u, v);
			}
			return new Plane3d(front.Origin, right, normal.CrossProduct(right));
		}
	}
}
