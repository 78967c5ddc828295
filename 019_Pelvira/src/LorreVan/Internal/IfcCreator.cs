using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira.Geometry;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace LorreVan.Internal
{
    /// <summary>
    /// Makes the IFC entities of the model's schema that the object model needs: placements,
    /// profiles, solids, curves, representations, styles, properties and relationships. Each goes
    /// through the model, so the open transaction, the owner history and the relation cache see it.
    /// Geometry is given in the model's units.
    /// </summary>
    public static class IfcCreator
    {
        private static T New<T>(Model model, Func<Create, T> create) where T : IPersistEntity
            => (T)model.New(f => create(f));

        #region Geometry

        public static IIfcCartesianPoint CartesianPoint(Model model, Point3d point, bool is3D = true)
            => New(model, f => f.CartesianPoint(p => p.Coordinates.AddRange(is3D
                ? new IfcLengthMeasure[] { point.X, point.Y, point.Z }
                : new IfcLengthMeasure[] { point.X, point.Y })));

        public static IIfcDirection Direction(Model model, Vector3d direction, bool is3D = true)
            => New(model, f => f.Direction(d => d.DirectionRatios.AddRange(is3D
                ? new IfcReal[] { direction.X, direction.Y, direction.Z }
                : new IfcReal[] { direction.X, direction.Y })));

        /// <summary>
        /// A placement at the location's origin with its Z and X axes; the identity by default.
        /// </summary>
        public static IIfcAxis2Placement3D Axis2Placement3D(Model model, Location location = null)
        {
            location = location ?? new Location();
            return New(model, f => f.Axis2Placement3D(a =>
            {
                a.Location = CartesianPoint(model, location.Origin);
                a.Axis = Direction(model, location.Axes.Z);
                a.RefDirection = Direction(model, location.Axes.X);
            }));
        }

        public static IIfcAxis2Placement2D Axis2Placement2D(Model model, Location location = null)
        {
            location = location ?? new Location();
            return New(model, f => f.Axis2Placement2D(a =>
            {
                a.Location = CartesianPoint(model, location.Origin, false);
                a.RefDirection = Direction(model, location.Axes.X, false);
            }));
        }

        public static IIfcLocalPlacement LocalPlacement(Model model, IIfcObjectPlacement placementRelTo, Location relativePlacement)
            => New(model, f => f.LocalPlacement(p =>
            {
                p.PlacementRelTo = placementRelTo;
                p.RelativePlacement = Axis2Placement3D(model, relativePlacement);
            }));

        /// <summary>
        /// A polyline through the points of the curve's polyline form; a closed polyline repeats
        /// its first point at the end. In plane form the points have no Z.
        /// </summary>
        public static IIfcBoundedCurve BoundedCurve(Model model, Polyline3d polyline, bool plane = false)
        {
            var points = polyline.Points.ToList();
            if (polyline.IsClosed() && points.Count > 1 && !points.First().IsEqualTo(points.Last()))
                points.Add(points.First());
            return New(model, f => f.Polyline(p => p.Points.AddRange(points.Select(pt => CartesianPoint(model, pt, !plane)))));
        }

        /// <summary>
        /// The curves of a plan in plane form, each as a polyline.
        /// </summary>
        public static IEnumerable<IIfcBoundedCurve> CreateCurve2DRepresentationItems(Model model, IEnumerable<Curve3d> curves)
            => curves.Select(c => BoundedCurve(model, c as Polyline3d ?? new Polyline3d(c), plane: true)).ToList();

        public static IIfcCartesianTransformationOperator3D CartesianTransformationOperator3D(Model model, Location location = null)
        {
            location = location ?? new Location();
            return New(model, f => f.CartesianTransformationOperator3D(o =>
            {
                o.LocalOrigin = CartesianPoint(model, location.Origin);
                o.Axis1 = Direction(model, location.Axes.X);
                o.Axis2 = Direction(model, location.Axes.Y);
                o.Axis3 = Direction(model, location.Axes.Z);
                o.Scale = 1.0;
            }));
        }

        /// <summary>
        /// A closed profile bounded by the contour's outer polyline, with its inner polylines as voids.
        /// </summary>
        public static IIfcArbitraryClosedProfileDef ArbitraryClosedProfileDef(Model model, Contour contour)
        {
            if (contour.Inner.Count == 0)
                return New(model, f => f.ArbitraryClosedProfileDef(p =>
                {
                    p.ProfileType = IfcProfileTypeEnum.AREA;
                    p.OuterCurve = BoundedCurve(model, contour.Outer, plane: true);
                }));
            return New(model, f => f.ArbitraryProfileDefWithVoids(p =>
            {
                p.ProfileType = IfcProfileTypeEnum.AREA;
                p.OuterCurve = BoundedCurve(model, contour.Outer, plane: true);
                p.InnerCurves.AddRange(contour.Inner.Select(i => (IIfcCurve)BoundedCurve(model, i, plane: true)));
            }));
        }

        /// <summary>
        /// A rectangle of the given sizes centred on the profile's origin.
        /// </summary>
        public static IIfcRectangleProfileDef RectangleProfileDef(Model model, double xDim, double yDim)
            => New(model, f => f.RectangleProfileDef(p =>
            {
                p.ProfileType = IfcProfileTypeEnum.AREA;
                p.Position = Axis2Placement2D(model);
                p.XDim = xDim;
                p.YDim = yDim;
            }));

        public static IIfcCircleProfileDef CircleProfileDef(Model model, double radius)
            => New(model, f => f.CircleProfileDef(p =>
            {
                p.ProfileType = IfcProfileTypeEnum.AREA;
                p.Position = Axis2Placement2D(model);
                p.Radius = radius;
            }));

        /// <summary>
        /// The profile swept by depth along the direction (the placement's Z axis by default).
        /// </summary>
        public static IIfcExtrudedAreaSolid ExtrudedAreaSolid(Model model, double depth, IIfcProfileDef profile, IIfcAxis2Placement3D position = null, Vector3d? direction = null)
            => New(model, f => f.ExtrudedAreaSolid(s =>
            {
                s.SweptArea = profile;
                s.Position = position ?? Axis2Placement3D(model);
                s.ExtrudedDirection = Direction(model, direction ?? new Vector3d(0, 0, 1));
                s.Depth = depth;
            }));

        /// <summary>
        /// The contour swept by depth; the contour is in the coordinate system of the position.
        /// </summary>
        public static IIfcExtrudedAreaSolid ExtrudedAreaSolid(Model model, double depth, Contour contour, Location position = null, Vector3d? direction = null)
            => ExtrudedAreaSolid(model, depth, ArbitraryClosedProfileDef(model, contour), Axis2Placement3D(model, position), direction);

        /// <summary>
        /// A box: a rectangle of xDim by yDim centred on (x, y, z), swept by depth along the Z
        /// axis of the placement whose X and Z axes are given (the model's axes by default).
        /// </summary>
        public static IIfcExtrudedAreaSolid ExtrudedAreaSolidRect(Model model, double depth, double xDim, double yDim,
            double x = 0, double y = 0, double z = 0, Vector3d? xAxis = null, Vector3d? zAxis = null)
        {
            var location = new Location(new Point3d(x, y, z), xAxis ?? new Vector3d(1, 0, 0), zAxis ?? new Vector3d(0, 0, 1));
            return ExtrudedAreaSolid(model, depth, RectangleProfileDef(model, xDim, yDim), Axis2Placement3D(model, location));
        }

        /// <summary>
        /// A plane through the given one, bounded by the contour's outer polyline.
        /// </summary>
        public static IIfcCurveBoundedPlane CurveBoundedPlane(Model model, Plane3d plane, Contour contour)
        {
            var origin = new Point3d();
            var axis1 = new Vector3d();
            var axis2 = new Vector3d();
            plane.GetCoordSystem(ref origin, ref axis1, ref axis2);
            var basis = New(model, f => f.Plane(p => p.Position = Axis2Placement3D(model, new Location(origin, axis1, plane.Normal))));
            return New(model, f => f.CurveBoundedPlane(p =>
            {
                p.BasisSurface = basis;
                p.OuterBoundary = BoundedCurve(model, contour.Outer, plane: true);
                p.InnerBoundaries.AddRange(contour.Inner.Select(i => (IIfcCurve)BoundedCurve(model, i, plane: true)));
            }));
        }

        /// <summary>
        /// A faceted boundary representation of a shell mesh: one face a polygon of the mesh.
        /// </summary>
        public static IIfcFacetedBrep FacetedBrep(Model model, Mesh mesh)
        {
            var vertices = mesh.GetShellVertices() ?? new List<Point3d>();
            var indices = mesh.GetShellIndices() ?? new List<int>();
            var points = vertices.Select(v => CartesianPoint(model, v)).ToList();
            var shell = New(model, f => f.ClosedShell());
            // The face list holds, for each face, its vertex count and then the vertex indices.
            for (int i = 0; i < indices.Count; i += indices[i] + 1)
            {
                var facePoints = indices.Skip(i + 1).Take(indices[i]).Select(Math.Abs).Select(k => points[k]).ToList();
                var loop = New(model, f => f.PolyLoop(l => l.Polygon.AddRange(facePoints)));
                var bound = New(model, f => f.FaceOuterBound(b => { b.Bound = loop; b.Orientation = true; }));
                shell.CfsFaces.Add(New(model, f => f.Face(fc => fc.Bounds.Add(bound))));
            }
            return New(model, f => f.FacetedBrep(b => b.Outer = shell));
        }

        #endregion

        #region Representations

        public static IIfcProductDefinitionShape ProductDefinitionShape(Model model, IEnumerable<IIfcRepresentation> representations = null)
            => New(model, f => f.ProductDefinitionShape(s =>
            {
                if (representations != null)
                    s.Representations.AddRange(representations);
            }));

        /// <summary>
        /// An empty shape representation of the given type and identifier; its context is set when
        /// the model is saved.
        /// </summary>
        internal static IIfcShapeRepresentation ShapeRepresentation(Model model, Representation.RepresentationType repType, Representation.RepresentationId repId)
            => New(model, f => f.ShapeRepresentation(r =>
            {
                r.RepresentationType = (string)repType;
                r.RepresentationIdentifier = (string)repId;
            }));

        private static IIfcShapeRepresentation ShapeRepresentation(Model model, string repType, string repId, IEnumerable<IIfcRepresentationItem> items)
        {
            var rep = New(model, f => f.ShapeRepresentation(r =>
            {
                r.RepresentationType = repType;
                r.RepresentationIdentifier = repId;
            }));
            rep.Items.AddRange(items);
            return rep;
        }

        /// <summary>
        /// The body of a product: swept solids, boundary representations, or a set of both.
        /// </summary>
        public static IIfcShapeRepresentation CreateBodyRepresentation(Model model, IEnumerable<IIfcRepresentationItem> items)
        {
            var list = items.ToList();
            string type = list.All(i => i is IIfcSweptAreaSolid) ? "SweptSolid"
                : list.All(i => i is IIfcFacetedBrep) ? "Brep"
                : list.All(i => i is IIfcMappedItem) ? "MappedRepresentation"
                : "SolidModel";
            return ShapeRepresentation(model, type, "Body", list);
        }

        public static IIfcShapeRepresentation CreateBodyRepresentation(Model model, IIfcRepresentationItem item)
            => CreateBodyRepresentation(model, new[] { item });

        /// <summary>
        /// The outline of a profile: its contour's polylines in plane form.
        /// </summary>
        public static IIfcShapeRepresentation CreateProfileRepresentation(Model model, Contour contour)
            => ShapeRepresentation(model, "Curve2D", "Profile", contour.GetAllCurves().Select(c => (IIfcRepresentationItem)BoundedCurve(model, c, plane: true)));

        /// <summary>
        /// The plan outline of a product: its contour's polylines in plane form.
        /// </summary>
        public static IIfcShapeRepresentation CreateFootPrintRepresentation(Model model, Contour contour)
            => ShapeRepresentation(model, "Curve2D", "FootPrint", contour.GetAllCurves().Select(c => (IIfcRepresentationItem)BoundedCurve(model, c, plane: true)));

        public static IIfcShapeRepresentation CreateSurfaceRepresentation(Model model, IIfcRepresentationItem surface)
            => ShapeRepresentation(model, "Surface3D", "Body", new[] { surface });

        public static IIfcShapeRepresentation CreateMapRepresentation(Model model, IIfcMappedItem item)
            => ShapeRepresentation(model, "MappedRepresentation", "Body", new[] { item });

        public static IIfcRepresentationMap RepresentationMap(Model model, IIfcRepresentation representation, IIfcAxis2Placement3D origin)
            => New(model, f => f.RepresentationMap(m =>
            {
                m.MappedRepresentation = representation;
                m.MappingOrigin = origin ?? Axis2Placement3D(model);
            }));

        public static IIfcMappedItem MappedItem(Model model, IIfcCartesianTransformationOperator target, IIfcRepresentationMap source)
            => New(model, f => f.MappedItem(m =>
            {
                m.MappingSource = source;
                m.MappingTarget = target;
            }));

        #endregion

        #region Styles and materials

        /// <summary>
        /// The representation of a material, in which its styles are kept.
        /// </summary>
        public static IIfcMaterialDefinitionRepresentation MaterialDefinitionRepresentation(Material material)
            => New(material.Model, f => f.MaterialDefinitionRepresentation(r => r.RepresentedMaterial = material.Native));

        public static IIfcSurfaceStyleShading SurfaceStyleShading(Model model, Color color, IfcNormalisedRatioMeasure? transparency = null)
            => New(model, f => f.SurfaceStyleShading(s =>
            {
                s.SurfaceColour = f.ColourRgb(c =>
                {
                    c.Red = color.R / 255.0;
                    c.Green = color.G / 255.0;
                    c.Blue = color.B / 255.0;
                });
                s.Transparency = transparency;
            }));

        public static IIfcSurfaceStyle SurfaceStyle(Model model, string name, IfcSurfaceSide side, IIfcSurfaceStyleElementSelect style)
            => New(model, f => f.SurfaceStyle(s =>
            {
                if (name != null)
                    s.Name = name;
                s.Side = side;
                s.Styles.Add(style);
            }));

        public static IIfcPresentationStyleAssignment PresentationStyleAssignment(Model model, IIfcPresentationStyleSelect style)
            => New(model, f => f.PresentationStyleAssignment(a => a.Styles.Add(style)));

        public static IIfcStyledItem StyledItem(Model model, IIfcPresentationStyleAssignment styles)
            => New(model, f => f.StyledItem(i => i.Styles.Add(styles)));

        public static IIfcStyledRepresentation CreateStyledRepresentation(Model model, IIfcStyledItem item)
            => New(model, f => f.StyledRepresentation(r =>
            {
                r.RepresentationIdentifier = "Style";
                r.RepresentationType = "Material";
                r.Items.Add(item);
            }));

        #endregion

        #region Properties

        public static IIfcPropertySet PropertySet(Model model, string name)
            => New(model, f => f.PropertySet(p => p.Name = name));

        public static IIfcPropertySingleValue PropertySingleValue(Model model, string name, IIfcValue value, IIfcUnit unit = null)
            => New(model, f => f.PropertySingleValue(p =>
            {
                p.Name = name;
                p.NominalValue = value;
                p.Unit = unit;
            }));

        #endregion

        #region Relationships

        public static IIfcRelDefinesByProperties RelDefinesByProperties(Model model, IIfcPropertySetDefinition definition)
            => New(model, f => f.RelDefinesByProperties(r => r.RelatingPropertyDefinition = definition));

        public static IIfcRelDefinesByType RelDefinesByType(Model model, IIfcTypeObject type)
            => New(model, f => f.RelDefinesByType(r => r.RelatingType = type));

        public static IIfcRelVoidsElement RelVoidsElement(Model model, IIfcFeatureElementSubtraction opening, IIfcElement element)
            => New(model, f => f.RelVoidsElement(r =>
            {
                r.RelatedOpeningElement = opening;
                r.RelatingBuildingElement = element;
            }));

        public static IIfcRelProjectsElement RelProjectsElement(Model model, IIfcFeatureElementAddition projection, IIfcElement element)
            => New(model, f => f.RelProjectsElement(r =>
            {
                r.RelatedFeatureElement = projection;
                r.RelatingElement = element;
            }));

        public static IIfcRelFillsElement RelFillsElement(Model model, MaterialElement element, Architecture.Opening opening)
            => New(model, f => f.RelFillsElement(r =>
            {
                r.RelatedBuildingElement = element.Native;
                r.RelatingOpeningElement = opening.Native;
            }));

        public static IIfcRelConnectsPorts RelConnectsPorts(Model model, IIfcPort relatingPort, IIfcPort relatedPort)
            => New(model, f => f.RelConnectsPorts(r =>
            {
                r.RelatingPort = relatingPort;
                r.RelatedPort = relatedPort;
            }));

        public static IIfcRelNests RelNests(Model model, IIfcObjectDefinition relatedObject, IIfcObjectDefinition relatingObject)
            => New(model, f => f.RelNests(r =>
            {
                r.RelatingObject = relatingObject;
                r.RelatedObjects.Add(relatedObject);
            }));

        public static IIfcRelAssignsToProduct RelAssignsToProduct(Model model, IIfcProduct relatingProduct, IIfcObjectDefinition relatedObject)
            => New(model, f => f.RelAssignsToProduct(r =>
            {
                r.RelatingProduct = relatingProduct;
                r.RelatedObjects.Add(relatedObject);
            }));

        /// <summary>
        /// A boundary of the space by the element, drawn as a polyline in the space's coordinates;
        /// it is internal unless the other side is unknown.
        /// </summary>
        public static IIfcRelSpaceBoundary RelSpaceBoundary(Model model, Polyline3d footprint, IIfcSpace space, MaterialElement boundingElement, SpaceBoundaryOtherSideIs otherSide)
            => New(model, f => f.RelSpaceBoundary(r =>
            {
                r.RelatingSpace = space;
                r.RelatedBuildingElement = (boundingElement?.Native);
                r.ConnectionGeometry = f.ConnectionCurveGeometry(g => g.CurveOnRelatingElement = BoundedCurve(model, footprint));
                r.PhysicalOrVirtualBoundary = IfcPhysicalOrVirtualEnum.PHYSICAL;
                r.InternalOrExternalBoundary = otherSide == SpaceBoundaryOtherSideIs.Unknown
                    ? IfcInternalOrExternalEnum.NOTDEFINED
                    : IfcInternalOrExternalEnum.INTERNAL;
            }));

        #endregion

        /// <summary>
        /// An axis of a grid: its curve in polyline form, its tag and sense.
        /// </summary>
        public static IIfcGridAxis GridAxis(Model model, LorreVan.Architecture.GridAxis axis)
            => New(model, f => f.GridAxis(a =>
            {
                a.AxisTag = axis.Name;
                a.AxisCurve = BoundedCurve(model, axis.Curve as Polyline3d ?? new Polyline3d(axis.Curve));
                a.SameSense = axis.IsSameSense;
            }));
    }
}
