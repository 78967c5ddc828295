// Stand-in for the geometry engine's shapes of products (Xbim.ModelGeometry.Scene), as far as their
// callers read them (the boxes of products, whose sizes LorreVan reads): the shape of a product is
// the box of the extruded solids of its body (a rectangle's or a polyline's profile swept along its
// direction; a clipped solid's first solid), placed by the product's local placements. Other solids
// give no shape, and no shape has a mesh.
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;

namespace Xbim.ModelGeometry.Scene
{
	internal static class ProductShapes
	{
		/// <summary>The product's shape: the box of its body's extruded solids in its own coordinates, placed in the world; none without such a solid.</summary>
		internal static IEnumerable<XbimShapeInstance> Of(IIfcProduct product)
		{
			var body = product?.Representation?.Representations.FirstOrDefault(r => r.RepresentationIdentifier?.ToString() == "Body");
			if (body == null)
				yield break;
			var points = body.Items.Select(Solid).Where(s => s != null).SelectMany(Corners).ToList();
			if (points.Count == 0)
				yield break;
			var min = new XbimPoint3D(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z));
			yield return new XbimShapeInstance
			{
				IfcTypeId = product.ExpressType.TypeId,
				RepresentationType = XbimGeometryRepresentationType.OpeningsAndAdditionsIncluded,
				BoundingBox = new XbimRect3D(min.X, min.Y, min.Z, points.Max(p => p.X) - min.X, points.Max(p => p.Y) - min.Y, points.Max(p => p.Z) - min.Z),
				Transformation = Placement(product.ObjectPlacement),
			};
		}

		static IIfcExtrudedAreaSolid Solid(IIfcRepresentationItem item)
		{
			while (item is IIfcBooleanResult clip)
				item = clip.FirstOperand as IIfcRepresentationItem;
			return item as IIfcExtrudedAreaSolid;
		}

		/// <summary>The corners of the profile at both ends of the extrusion, in the coordinates of the solid's owner.</summary>
		static IEnumerable<XbimPoint3D> Corners(IIfcExtrudedAreaSolid solid)
		{
			var position = Axes(solid.Position);
			var extrusion = IfcGeometry.Vector(solid.ExtrudedDirection, new XbimVector3D(0, 0, 1)) * solid.Depth;
			foreach (var p in Profile(solid.SweptArea))
			{
				yield return position.Transform(p);
				yield return position.Transform(p + extrusion);
			}
		}

		static IEnumerable<XbimPoint3D> Profile(IIfcProfileDef profile)
		{
			if (profile is IIfcRectangleProfileDef rectangle)
			{
				var axes = rectangle.Position == null ? IfcGeometry.Axes2D(null) : rectangle.Position.P;
				var origin = rectangle.Position?.Location == null ? XbimPoint3D.Zero : rectangle.Position.Location.XbimPoint3D();
				foreach (var sx in new[] { -0.5, 0.5 })
					foreach (var sy in new[] { -0.5, 0.5 })
						yield return origin + axes[0] * (sx * rectangle.XDim) + axes[1] * (sy * rectangle.YDim);
			}
			else if (profile is IIfcArbitraryClosedProfileDef arbitrary && arbitrary.OuterCurve is IIfcPolyline polyline)
			{
				foreach (var point in polyline.Points)
					yield return new XbimPoint3D(point.X, point.Y, 0);
			}
		}

		/// <summary>The world placement of a local placement and those it is relative to (identity for others).</summary>
		static XbimMatrix3D Placement(IIfcObjectPlacement placement)
		{
			if (!(placement is IIfcLocalPlacement local))
				return XbimMatrix3D.Identity;
			return Axes(local.RelativePlacement as IIfcPlacement) * Placement(local.PlacementRelTo);
		}

		static XbimMatrix3D Axes(IIfcPlacement placement)
		{
			List<XbimVector3D> axes = placement is IIfcAxis2Placement3D p3 ? p3.P
				: placement is IIfcAxis2Placement2D p2 ? new List<XbimVector3D> { p2.P[0], p2.P[1], new XbimVector3D(0, 0, 1) }
				: IfcGeometry.Axes3D(null, null);
			var o = placement?.Location == null ? XbimPoint3D.Zero : placement.Location.XbimPoint3D();
			return new XbimMatrix3D(axes[0].X, axes[0].Y, axes[0].Z, 0, axes[1].X, axes[1].Y, axes[1].Z, 0,
				axes[2].X, axes[2].Y, axes[2].Z, 0, o.X, o.Y, o.Z, 1);
		}
	}
}
