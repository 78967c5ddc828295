/*
 * Models a straight wall whose axis is one line segment from a start point to an end point. One
 * constructor derives a rectangular footprint from the layer set thickness and offset. Another
 * takes a prepared footprint and layer set usage and validates them. Both fill a
 * DefaultWallRepresentationParameters object and pass it to CreateRepresentation, which places the
 * wall at the start point facing the end point, attaches the materials and calls the base
 * SetRepresentation. Failures cancel the object change and rethrow, and FinishObjectChange runs in
 * the finally block in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.PropertyResource;

using LorreVan.Internal;

using Pelvira.Geometry;
using Pelvira;

namespace LorreVan
{
    public class LineWall : AxisWall
    {
        internal LineWall(Model model, Xbim.Ifc4.Interfaces.IIfcWallStandardCase ifc)
            : base(model, ifc)
        {
        }

        /// <summary>
        /// Creates the wall without geometry; the empty try only guarantees that FinishObjectChange
        /// runs.
        /// </summary>
        public LineWall(MeasurableObject parent, Location location)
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
        /// Builds the layer set usage itself, with AXIS2 direction and the chosen justification, so
        /// the caller supplies no footprint.
        /// </summary>
        public LineWall(SpatialZoneObject parentZone, MaterialLayerSet materials, double height, Point3d startPoint, Point3d endPoint, MaterialJustify axisJustify = MaterialJustify.FromBaseline)
            : base(parentZone?.Model, new Location(startPoint, startPoint.GetVectorTo(endPoint)), parentZone)
        {
            try
            {
                var wallRepresentationPrerequisites = new DefaultWallRepresentationParameters()
                {
                    Materials = new MaterialLayerSetUsage(this, materials, IfcLayerSetDirectionEnum.AXIS2, axisJustify),
                    StartPoint = startPoint,
                    EndPoint = endPoint,
                    Height = height
                };
                // The footprint rectangle comes from the usage's thickness and offset from
                // baseline, so it can only be computed once the usage exists.
                wallRepresentationPrerequisites.Footprint = CreateWcsContour(startPoint, endPoint,
                    wallRepresentationPrerequisites.Materials.Thickness, wallRepresentationPrerequisites.Materials.OffsetFromBaseline);

                CreateRepresentation(wallRepresentationPrerequisites);
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// Takes a ready layer set usage and footprint polyline; the optional type is passed on to
        /// the base constructor.
        /// </summary>
        public LineWall(SpatialZoneObject parentZone, MaterialLayerSetUsage materials, double height, Point3d startPoint, Point3d endPoint, Polyline3d footprint, Architecture.WallType type = null)
            : base(parentZone?.Model, new Location(startPoint, startPoint.GetVectorTo(endPoint)), parentZone, type)
        {
            try
            {
                if (footprint == null)
                {
                    throw new ArgumentNullException(nameof(footprint));
                }

                // An open footprint is rejected, since it is wrapped in a Contour and extruded as
                // an area.
                if (!footprint.IsClosed())
                {
                    throw new ArgumentException("Footprint should be a closed curve.", nameof(footprint));
                }

                if (materials == null)
                {
                    throw new ArgumentNullException(nameof(materials));
                }

                // Any layer direction other than AXIS2 is rejected, matching the direction
                // SetMaterials always sets.
                if (materials.LayerSetDirection != IfcLayerSetDirectionEnum.AXIS2)
                {
                    throw new ArgumentException("Material Layer Set direction should be Axis2.", nameof(materials));
                }

                var wallRepresentationPrerequisites = new DefaultWallRepresentationParameters()
                {
                    Materials = materials,
                    StartPoint = startPoint,
                    EndPoint = endPoint,
                    Height = height,
                    Footprint = new Contour(footprint)
                };
                CreateRepresentation(wallRepresentationPrerequisites);
            }
            catch (Exception)
            {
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
            // Valid only when the base checks pass and the axis begins with a line segment.
            get => base.IsLorreVanValid && LineSegAxis != null;
        }
        public LineSeg3d LineSegAxis
        {
            get
            {
                Polyline3d axis = Axis;
                if (axis == null)
                {
                    return null;
                }

                // Only the first segment counts, so an axis whose first segment is an arc yields
                // null.
                var segment = axis.Segments.FirstOrDefault() as LineSeg3d;
                if (segment != null)
                {
                    // LineSegCenterLine translates this clone, which leaves the stored axis
                    // unchanged.
                    return (LineSeg3d)segment.Clone();
                }

                return null;
            }
        }
        public LineSeg3d LineSegCenterLine
        {
            get
            {
                LineSeg3d axis = this.LineSegAxis;
                if (axis == null)
                    return null;

                MaterialLayerSetUsage materials = this.Materials;
                if (materials == null)
                {
                    return null;
                }

                Vector3d dir = axis.StartPoint.GetVectorTo(axis.EndPoint);
                Vector3d normal = dir.GetPerpendicularVector();
                double width = materials.Thickness;
                double e = materials.OffsetFromBaseline;

                // This simplifies to normal * (e + width / 2). With an offset of 0.1 and a
                // thickness of 0.3, the axis moves by 0.25 times the normal, to the middle of the
                // layers.
                Vector3d translation = normal * (e+width) - (normal*width/2);
                axis.TranslateBy(translation);
                // The shifted segment is still in local coordinates, so it is converted to the
                // spatial parent's system.
                return CoordinateConverter.FromLcsToSpatialParentCs(this, axis);
            }
        }
        /// <summary>
        /// Builds a closed four-sided outline in the coordinate system of the given points.
        /// </summary>
        private Contour CreateWcsContour(Point3d startPoint,Point3d endPoint, double width,double offset)
        {
            var normal = startPoint.GetVectorTo(endPoint).GetPerpendicularVector();

            // Points p2 and p3 lie on the line shifted by offset along the normal, and p1 and p4
            // on the line shifted by offset + width. For example, offset 0 and width 0.3 put one
            // long side on the axis and the other 0.3 normals away from it.
            var p1 = startPoint + normal * (width + offset);
            var p2 = startPoint + normal * offset;
            var p3 = endPoint + normal * offset;
            var p4 = endPoint + normal * (width + offset);

            // p1 is repeated at the end to close the polyline.
            var footprint = new Contour(new Polyline3d(new List<Point3d> {p1, p2, p3, p4, p1}));
            return footprint;
        }
        protected override bool CreateRepresentation(object representationParameters)
        {
            var wallRepresentationPrerequisites = representationParameters as DefaultWallRepresentationParameters;
            if (wallRepresentationPrerequisites == null)
            {
                return false;
            }

            // The placement is set before SetRepresentation, whose conversions to local
            // coordinates use this wall as the reference.
            Coordinates.SetRelativePlacement(new Location(wallRepresentationPrerequisites.StartPoint, wallRepresentationPrerequisites.StartPoint.GetVectorTo(wallRepresentationPrerequisites.EndPoint)));
            Model.RelationHelper.AssociateMaterial(this, wallRepresentationPrerequisites.Materials);
            
            // The axis is rebuilt as a one-segment polyline from the same two points.
            SetRepresentation(wallRepresentationPrerequisites.Height, wallRepresentationPrerequisites.StartPoint, wallRepresentationPrerequisites.EndPoint, wallRepresentationPrerequisites.Footprint,
                new Polyline3d(new LineSeg3d(wallRepresentationPrerequisites.StartPoint, wallRepresentationPrerequisites.EndPoint)));

            return true;
        }

        /// <summary>
        /// Inputs that both constructors pass to CreateRepresentation; unlike the arc wall's
        /// parameter class, this one is public.
        /// </summary>
        public class DefaultWallRepresentationParameters
        {
            public MaterialLayerSetUsage Materials { get; set; }
            public Point3d StartPoint { get; set; }
            public Point3d EndPoint { get; set; }
            /// <summary>
            /// Parameters based on IfcExtrudedAreaSolid:
            /// The height along the Z axis of the parametric extrusion body for generating a swept solid by extruding the given profile.
            /// </summary>
            public double Height { get; set; }

            // IfcExtrudedAreaSolid
            /// <summary>
            /// Footprint of wall, calculated from start/end points, wall material and direction sense.
            /// </summary>
            public Contour Footprint { get; set; }
        }
    }
}
