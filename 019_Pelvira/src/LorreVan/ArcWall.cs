/*
 * Models a wall whose axis is a single circular arc, built on the axis-wall base. The full
 * constructor checks the footprint and the material layer usage, packs arc, height, footprint and
 * materials into a private parameter object, and hands it to CreateRepresentation.
 * CreateRepresentation sets the placement at the arc start and then calls the base
 * SetRepresentation. Each constructor that edits the object ends with FinishObjectChange, and a
 * failing build first calls CancelObjectChange and then rethrows. CircArcAxis and
 * CircArcCenterLine read the stored axis back, and the wall is valid only while its first axis
 * segment is an arc.
 */
using System;
using System.Linq;

using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.ProductExtension;

using LorreVan.Architecture;
using LorreVan.Internal;

using Pelvira.Geometry;

namespace LorreVan
{
    public class ArcWall : AxisWall
    {
        internal ArcWall(Model model, Xbim.Ifc4.Interfaces.IIfcWallStandardCase ifc)
            : base(model, ifc)
        {
        }

        /// <summary>
        /// Nothing is built here; the empty try only ensures FinishObjectChange runs, leaving a
        /// placed wall with no representation.
        /// </summary>
        public ArcWall(MeasurableObject parent, Location location)
            : base(parent?.Model, location, parent)
        {
            try
            {
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// The base placement points along the chord from arc start to arc end;
        /// CreateRepresentation later replaces it with a placement along the reversed start
        /// tangent.
        /// </summary>
        public ArcWall(SpatialZoneObject parentZone, MaterialLayerSetUsage materials, double height, CircArc3d axis, Contour footprint, WallType type = null)
            : base(parentZone?.Model, new Location(axis.StartPoint, axis.StartPoint.GetVectorTo(axis.EndPoint)), parentZone, type)
        {
            try
            {
                if (footprint == null)
                {
                    throw new ArgumentNullException(nameof(footprint));
                }

                if (footprint.Outer == null || !footprint.Outer.IsClosed())
                {
                    throw new ArgumentException("Footprint should be a closed curve.", nameof(footprint));
                }

                if (materials == null)
                {
                    throw new ArgumentNullException(nameof(materials));
                }

                // Only the AXIS2 layer direction is accepted, so layer thickness runs along the
                // wall's local Y axis, as IFC defines it.
                if (materials.LayerSetDirection != IfcLayerSetDirectionEnum.AXIS2)
                {
                    throw new ArgumentException("Material Layer Set direction should be Axis2.", nameof(materials));
                }

                var wallRepresentationPrerequisites = new DefaultRadiusWallRepresentationParameters()
                {
                    Materials = materials,
                    Axis = axis,
                    Height = height,
                    Footprint = footprint
                };

                CreateRepresentation(wallRepresentationPrerequisites);
            }
            catch (Exception)
            {
                // On any failure the partial change is cancelled before the exception is rethrown;
                // the finally block still calls FinishObjectChange afterwards.
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        public override bool IsLorreVanValid
        {
            // Valid only if the base checks pass and the axis begins with an arc segment.
            get => base.IsLorreVanValid && CircArcAxis != null;
        }

        public CircArc3d CircArcAxis
        {
            get
            {
                Polyline3d axis = Axis;
                if (axis == null)
                {
                    return null;
                }

                // Only the first segment is inspected, so an axis that starts with a line yields
                // null even if arcs follow it.
                var segment = axis.Segments.FirstOrDefault() as CircArc3d;
                if (segment != null)
                {
                    // A clone is returned, so callers such as CircArcCenterLine can change its
                    // radius without touching the stored axis.
                    return (CircArc3d)segment.Clone();
                }

                return null;
            }
        }

        public CircArc3d CircArcCenterLine
        {
            get
            {
                CircArc3d axis = this.CircArcAxis;
                if (axis == null)
                    return null;

                MaterialLayerSetUsage materials = this.Materials;
                if (materials == null)
                {
                    return null;
                }

                // The layers span inward from rmax to rmin. For example, radius 5, offset 0.1 and
                // thickness 0.3 give rmin 4.6, rmax 4.9 and a centre-line radius of 4.75.
                double rmin = axis.Radius - materials.OffsetFromBaseline - materials.Thickness;
                double rmax = axis.Radius - materials.OffsetFromBaseline;
                var result = new CircArc3d(axis) { Radius = (rmin+rmax)/2 };

                // The axis is in the wall's local system, so the result is converted to the
                // spatial parent's system.
                return CoordinateConverter.FromLcsToSpatialParentCs(this, result);
            }
        }

        protected override bool CreateRepresentation(object representationParameters)
        {
            var wallRepresentationPrerequisites = representationParameters as DefaultRadiusWallRepresentationParameters;
            if (wallRepresentationPrerequisites == null)
            {
                // Any other parameter type returns false without changing the wall.
                return false;
            }

            Model.RelationHelper.AssociateMaterial(this, wallRepresentationPrerequisites.Materials);


            Point3d startPoint = wallRepresentationPrerequisites.Axis.StartPoint;
            
            Line3d tangent;
            wallRepresentationPrerequisites.Axis.Tangent(startPoint, out tangent);

            // The origin is the arc start, and the local X direction is the reversed tangent at
            // that point.
            Coordinates.SetRelativePlacement( new Location(startPoint, tangent.Direction.Negate()));

            // SetRepresentation converts its parent-system inputs using this wall as the
            // reference, so the placement is set before it.
            SetRepresentation(wallRepresentationPrerequisites.Height,
                wallRepresentationPrerequisites.Axis.StartPoint,
                wallRepresentationPrerequisites.Axis.EndPoint,
                wallRepresentationPrerequisites.Footprint,
                new Polyline3d( wallRepresentationPrerequisites.Axis));

            return true;
        }

        /// <summary>
        /// Holds the inputs the full constructor gathers for CreateRepresentation.
        /// </summary>
        private class DefaultRadiusWallRepresentationParameters
        {
            public MaterialLayerSetUsage Materials { get; set; }
            public CircArc3d Axis { get; set; }
            public double Height { get; set; }
            public Contour Footprint { get; set; }
        }
    }
}
