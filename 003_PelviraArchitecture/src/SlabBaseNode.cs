/*
 * Shared base for the slab and roof nodes. It stores a single contour loop, the pivot axis, edge
 * and slope settings, offset and axis alignment as node properties, and it supplies the thickness
 * property name to the material base. Subclasses add the drawing entity and the style category.
 */
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using System.Linq;
using System.Windows.Media.Media3D;
using Pelvira.Architecture.Persistance;
using Pelvira.Symbols;
using Pelvira.Architecture.Nodes;

namespace Pelvira.Architecture
{
	internal abstract class SlabBaseNode : MaterialObjectNode
	{
		#region Construction

		protected SlabBaseNode(IHierarchycalRepository nodeRepository)
			: base(nodeRepository)
		{
		}

		protected SlabBaseNode(FloorPlanNodeBase floorPlan)
			: base(floorPlan)
		{
		}

		#endregion


		#region SlabBase Common Properties

		public const string EntityThicknessPropertyName = "Thickness";

		public LocationLoops Contours
		{
			get
			{
				// The property stores a list of loops, but only the first one is exposed; an empty
				// result gives null.
				var keys = ArchitectAdapter.RestoreLoops(GetPosObjProperty<string>("loops"));
				return keys.FirstOrDefault();
			}
			set
			{
				// Setting null passes null to StoreLoops; any other value is wrapped in a
				// one-element array.
				SetPosObjProperty("loops", ArchitectAdapter.StoreLoops(value != null ? new[] { value } : null));
			}
		}


		public Point3d PivotAxisStartPoint
		{
			get { return GetPosObjProperty<Point3d>("PivotAxisStartPoint"); }
			set { SetPosObjProperty("PivotAxisStartPoint", value); }
		}


		public Point3d PivotAxisEndPoint
		{
			get { return GetPosObjProperty<Point3d>("PivotAxisEndPoint"); }
			set { SetPosObjProperty("PivotAxisEndPoint", value); }
		}


		public SlabEdgeType EdgeType
		{
			get { return GetPosObjProperty<SlabEdgeType>("EdgeType"); }
			set { SetPosObjProperty("EdgeType", value); }
		}


		public double EdgeDegreeAngle
		{
			get { return GetPosObjProperty<double>("EdgeAngle"); }
			set { SetPosObjProperty("EdgeAngle", value); }
		}


		public double SlopeDegreeAngle
		{
			get { return GetPosObjProperty<double>("SlopeAngle"); }
			set { SetPosObjProperty("SlopeAngle", value); }
		}


		public double OffsetFromAxis
		{
			get { return GetPosObjProperty<double>("OffsetFromAxis"); }
			set { SetPosObjProperty("OffsetFromAxis", value); }
		}


		public SlabAxisAlignment AxisAlignment
		{
			// Axis alignment is an object property, while the other slab geometry values are
			// position properties.
			get { return GetObjProperty<SlabAxisAlignment>("AxisAlignment"); }
			set { SetObjProperty("AxisAlignment", value); }
		}


		protected override sealed string GetEntityThicknessPropertyName()
		{
			// Sealed, so every node derived from this base reports thickness under the same
			// property name.
			return EntityThicknessPropertyName;
		}

		#endregion

		#region IBoundedObject Members

		public override BoundBlock GetBoundBlock()
		{
			return Contours.GetBoundBlock();
		}

		#endregion
	}
}
