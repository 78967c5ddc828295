/*
 * Shared base for walls described by an axis curve and a material layer set usage, stored as an
 * IFC standard-case wall. Subclasses supply the shape of the axis. This class reads the axis back
 * from the stored representation, converts its end points to the spatial parent's coordinates, and
 * derives the thickness from the materials, the Width property or the local size.
 * SetRepresentation is the common write path: inside one object change it converts the footprint
 * and axis to local coordinates and stores the extruded body, the 2D axis and the footprint
 * representations.
 */
using System;

using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.ProductExtension;

using LorreVan.Architecture;
using LorreVan.Units;
using LorreVan.Internal;

using Pelvira.Geometry;
using Pelvira;

namespace LorreVan
{
    /// <summary>
    /// Represents a wall defined by an axis and the offset of its material layers from the axis.
    /// </summary>
    public abstract class AxisWall : VerticalExtrusionWall
    {
        internal AxisWall(Model model, Xbim.Ifc4.Interfaces.IIfcWallStandardCase ifc)
            : base(model, ifc)
        {
        }

        internal AxisWall(Model model, Location location, MeasurableObject parent)
            : base(model, location, parent)
        {
        }

        internal AxisWall(Model model, Location location, SpatialZoneObject parent, WallType template)
            : base(model, location, parent, template)
        {
        }

        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates the IFC entity as a standard-case wall and sets no attributes here.
            return factory.WallStandardCase(ifc =>
            {
            });
        }
        public virtual Polyline3d Axis
        {
            get
            {
                // Read from the stored representation, in the wall's local coordinates.
                return Representation.GetAxis(this);
            }
        }
        public Polyline3d CenterLine
        {
            get
            {
                // The centre line depends on the concrete type: a line segment for LineWall, an
                // arc for ArcWall. Any other subclass, or a missing axis or missing materials,
                // gives null.
                Polyline3d result = new Polyline3d();

                LineWall lineWall = this as LineWall;
                if (lineWall != null)
                {
                    LineSeg3d lineCenterLine = lineWall.LineSegCenterLine;
                    if (lineCenterLine != null)
                    {
                        result.AddGeometry(lineCenterLine);
                        return result;
                    }
                }
                ArcWall arcWall = this as ArcWall;
                if (arcWall != null)
                {
                    CircArc3d arcCenterLine = arcWall.CircArcCenterLine;
                    if (arcCenterLine != null)
                    {
                        result.AddGeometry(arcCenterLine);
                        return result;
                    }
                }
                return null;
            }
        }
        public MaterialLayerSetUsage Materials
        {
            get
            {
                // Null when the base materials are not a layer set usage.
                return base.Materials as MaterialLayerSetUsage;
            }
        }
        public Double OffsetFromAxis
        {
            get { return Materials.OffsetFromBaseline; }
        }
        public virtual double Thickness
        {
            get
            {
                // The Width property supplies the unit in which the result is returned.
                Property property = Properties["Width"];
                double value = Materials.Thickness;
                // A positive layer set thickness is used first, converted from the project's
                // default length unit to the property's unit. Zero or a negative value falls
                // through to the stored Width value, then to the local Y size.
                if(value>0)
                    return UnitConverter.ConvertValue(value, Model.Project.DefaultUnits.DefaultLengthUnit,property.Unit);

                if (property.TryGetValue<double>(out value))
                    return value;

                return UnitConverter.ConvertValue(LocalSize.Y, Model.Project.DefaultUnits.DefaultLengthUnit, property.Unit);
            }
        }
        public Point3d EndPoint
        {
            // Point 1 of the local axis is mapped to the spatial parent's system; StartPoint does
            // the same with point 0.
            get { return CoordinateConverter.FromLcsToSpatialParentCs(this, Axis.Points[1]); }
        }
        public Point3d StartPoint
        {
            get { return CoordinateConverter.FromLcsToSpatialParentCs(this, Axis.Points[0]); }
        }
        public double Length
        {
            // Straight-line distance between the two converted end points.
            get { return StartPoint.DistanceTo(EndPoint); }
        }
        public void SetMaterials(MaterialLayerSet materials, double offsetFromBaseLine, IfcDirectionSenseEnum directionSense)
        {
            // The layer direction is fixed to AXIS2 for every axis wall.
            SetMaterialsUsage(
                materials,
                offsetFromBaseLine,
                directionSense,
                IfcLayerSetDirectionEnum.AXIS2);
        }

        public void SetRepresentation(double height, Point3d parentCsStartPoint, Point3d parentCsEndPoint,
            Contour parentCsContour, Polyline3d parentCsAxis)
        {
            try
            {
                // All three representations are written inside one named change, so a failure
                // cancels the whole change.
                StartObjectChange("SetBody");
                Contour lcsContour = CoordinateConverter.FromSpatialParentCsToLcs(this, parentCsContour);
                Polyline3d lcsAxis = CoordinateConverter.FromSpatialParentCsToLcs(this, parentCsAxis);
                // The body is extruded from the local footprint to the given height; the last
                // argument is passed as null.
                SetExtrudedBodyRepresentation(height, lcsContour, null);
                SetAxis2DRepresentation(lcsAxis);
                SetFootprintRepresentation(lcsContour);
            }
            catch (Exception)
            {
                // The change is cancelled and the exception is rethrown, so callers are told that
                // the representation failed.
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }
    }
}
