/*
 * Exposes an IFC plate as a wall and gives it a straight axis built from its storey placement and
 * bounding box. Length and Width are the larger and smaller of the first two bounding-box extents,
 * and the third extent is not used for them. LengthDir and WidthDir pick the storey X or Y axis by
 * which local size is larger, and StartPoint and EndPoint build the axis from them. Thickness
 * totals the material layers and falls back to Width.
 */
using System;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Runtime;
using LorreVan.Internal;
using Xbim.Ifc2x3.SharedBldgElements;

namespace LorreVan.Architecture
{
    public class PlateWall : ArbitraryWall
    {

        internal PlateWall(Model model, IfcPlate ifc)
            : base(model, ifc) { }

        #region Abstract and Virtual

        internal override Boolean IsLorreVanValid
        {
            get
            {
                if (!base.IsLorreVanValid) return false;

                var l = BoundingBox.Direction1.Length;
                var w = BoundingBox.Direction2.Length;
                var t = BoundingBox.Direction3.Length;
                if (t < w && t < l) return false;

                // The plate's world Z axis must equal +Z, so a tilted or flipped placement is
                // rejected.
                if (!Coordinates.GetWorldPosition().Axes.Z.IsEqualTo(new Vector3d(0, 0, 1))) return false;

                return true;
            }
        }

        #endregion

        #region Native, Cache

        internal IfcPlate Native
        {
            get { return m_NativeIfcObject as IfcPlate; }
        }

        protected IfcPlateType Template
        {
            get { return (m_NativeIfcType as IfcPlateType); }
        }

        #endregion

        #region Implmenetation


        private Vector3d LengthDir
        {
            get
            {
                var size = LocalSize;
                Location location;
                if (Coordinates.TryGetStoreyPosition(out location))
                {
                    // When X and Y are equal, Y is taken as the length direction. For example,
                    // with X=3 and Y=5, the length runs along storey Y and the width along storey
                    // X.
                    if (!(size.X > size.Y)) return location.Axes.Y.GetNormal();
                    return location.Axes.X.GetNormal();
                }
                // A plate without a storey placement has no direction, so this throws.
                throw new NotImplementedException();
            }
        }
        private Vector3d WidthDir
        {
            get
            {
                var size = LocalSize;
                Location location;
                if (Coordinates.TryGetStoreyPosition(out location))
                {
                    if (!(size.X > size.Y)) return location.Axes.X.GetNormal();
                    return location.Axes.Y.GetNormal();
                }
                throw new NotImplementedException();
            }
        }

        public double Length { get { return Math.Max(BoundingBox.Direction1.Length, BoundingBox.Direction2.Length); } }

        private double Width { get { return Math.Min(BoundingBox.Direction1.Length, BoundingBox.Direction2.Length); } }

        public Object Axis
        {
            // A stored axis wins; otherwise a two-point polyline is built and converted from
            // spatial-parent to local coordinates.
            get { return Representation.GetAxis(this) ?? new Polyline3d(new[] { CoordinateConverter.FromSpatialParentCsToLcs(this, StartPoint), CoordinateConverter.FromSpatialParentCsToLcs(this, EndPoint) }); }
        }

        public Point3d StartPoint
        {
            get
            {
                Location location;
                if (Coordinates.TryGetStoreyPosition(out location))
                    return location.Origin.Add(WidthDir.MultiplyBy(Width/2));
                throw new NotImplementedException();
            }
        }
        public Point3d EndPoint
        {
            // For example, a start of (0,0.1,0) with length 4 along X gives an end of (4,0.1,0).
            get { return StartPoint.Add(LengthDir.MultiplyBy(Length)); }
        }

        public double Thickness
        {
            get
            {
                Double v = 0;
                foreach (var material in Materials)
                {
                    if (material is MaterialLayer) v += (material as MaterialLayer).Thickness;
                }

                // With no layers, or layers that total zero, the plan width stands in for
                // thickness.
                if (v == 0) v = Width;

                var p = Properties["Width"];
                // The value is converted from the project length unit to the unit of the "Width"
                // property before it goes to GetValue.
                var nv = UnitConverter.ConvertValue(v, Model.Project.DefaultUnits.DefaultLengthUnit, p.Unit);
                return (Double)p.GetValue<Double>((Double)nv);
            }

        }

        #endregion
    }
}
