/*
 * Base for duct and pipe segments that derives a segment's start, end, width and length from its
 * data. Start and end come from the axis representation when there is one. Otherwise the bounding
 * box is examined to find the local length axis, and the centre of the face where that axis
 * begins, plus the box edge along it, gives the two ends. Local points are then converted into the
 * spatial parent's coordinate system. Length prefers the stored property, then the axis length,
 * then the start-to-end distance.
 */
using System;
using Xbim.Ifc4;
using Pelvira.Geometry;
using LorreVan.Internal;
using LorreVan.Units;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;
using System.Linq;

namespace LorreVan.Technological
{
    /// <summary>
    /// IFC Entity - IfcFlowSegment.
    /// </summary>
    public abstract class FlowSegment : DistributionFlowElement
    {
        #region Construction

        internal FlowSegment(Model model, IIfcFlowSegment ifc)
          : base(model, ifc)
        { }

        internal FlowSegment(Model model, Location location, SpatialZoneObject parent)
             : base(model, location, parent)
        { }

        internal FlowSegment(Model model, Location location, SpatialZoneObject parent, DistributionFlowElementType template)
                  : base(model, location, parent, template)
        { }

        #endregion

        #region IFC wrappers

        internal IIfcFlowSegment Native
        {
            get { return _NativeIfcObject as IIfcFlowSegment; }
        }

        protected IIfcFlowSegmentType Template
        {
            get { return base.Template as IIfcFlowSegmentType; }
        }

        #endregion IFC wrapper
        #region Methods

        /// <summary>
        /// Возвращает вариант ориентации бокса в локальной системе координат
        /// </summary>
        private LengthDirAxis GetLengthDir(BoundBlock b)
        {
            // Unknown is also returned when a stored length matches no box edge within the project
            // precision.
            var dir = LengthDirAxis.Unknown;
            if (b == null)
                return dir;
            var pLen = Properties["Length"];
            double length;
            // With a stored length, the axis is the first box edge, checked X, Y, Z in that order,
            // whose length equals it within Project.Precision. For example, a Length of 3000
            // millimetres becomes 3.0 against metre defaults, and edges 0.2, 3.0, 0.2 at precision
            // 0.001 give Y.
            if (pLen.TryGetValue<double>(out length))
            {
                var len1 = UnitConverter.ConvertValue(length, pLen.Unit, this.Model.Project.DefaultUnits.DefaultLengthUnit);
                if (Math.Abs(b.Direction1.Length - len1) < this.Model.Project.Precision)
                    dir = LengthDirAxis.X;
                else if (Math.Abs(b.Direction2.Length - len1) < this.Model.Project.Precision)
                    dir = LengthDirAxis.Y;
                else if (Math.Abs(b.Direction3.Length - len1) < this.Model.Project.Precision)
                    dir = LengthDirAxis.Z;
            }
            else
            {
                // Without a stored length the longest edge wins and ties go to the later axis. So
                // edges 2, 2, 1 give Y, and edges 2, 1, 2 give Z.
                if (b.Direction1.Length > b.Direction2.Length)
                {
                    if (b.Direction1.Length > b.Direction3.Length)
                        dir = LengthDirAxis.X;
                    else
                        dir = LengthDirAxis.Z;
                }
                else if (b.Direction2.Length > b.Direction3.Length)
                    dir = LengthDirAxis.Y;
                else
                    dir = LengthDirAxis.Z;
            }
            return dir;
        }

        /// <summary>
        /// Which local box axis runs along the segment; Unknown when it cannot be determined.
        /// </summary>
        enum LengthDirAxis
        {
            Unknown,
            X,
            Y,
            Z
        }

        /// <summary>
        /// Начальная точка элемента ВРС в локальной системе координат(в лево/вниз/назад грани бокса).
        /// Например для ориентации бокса вдоль вектора OX это его левый-нижний-задний угол.
        /// </summary>
        private Point3d LocalStartPoint
        {
            get
            {
                // сначала пытаемся получить точки привязки элемета
                var axis = Representation.GetAxis(this);

                // An axis polyline takes precedence over the box, and its first point is the
                // start.
                if (axis != null)
                    return axis.Points.First();

                var bound = this.BoundingBox;
                // The start is the centre of the box face where the length axis begins:
                // FrontCenter for X, RightCenter for Y and BottomCenter for Z.
                switch (GetLengthDir(bound))
                {
                    case LengthDirAxis.X:
                        return bound.FrontCenter();
                    case LengthDirAxis.Y:
                        return bound.RightCenter();
                    case LengthDirAxis.Z:
                        return bound.BottomCenter();
                }
                // An unknown direction, including a null box, falls back to the local origin.
                return new Point3d();
            }
        }

        /// <summary>
        /// Конечная точка труболтровода в локальной системе координат 
        /// (в право/вверх/вперед грани бокса).
        /// Например для ориентации бокса вдоль вектора OX это его правый-верхний-передний угол.
        /// </summary>
        private Point3d LocalEndPoint
        {
            get
            {
                // сначала пытаемся получить точки привязки элемета
                Point3d? ret = null;
                var axis = Representation.GetAxis(this);

                // This uses the same precedence as the start, so the last axis point is the end.
                if (axis != null)
                    ret = axis.Points.Last();
                else
                {
                    ret = LocalStartPoint;
                    var bound = this.BoundingBox;
                    switch (GetLengthDir(bound))
                    {
                        case LengthDirAxis.X:
                            // The end is the start face centre moved by the whole box edge along
                            // the length axis. For example, a front centre of (0,0.1,0.1) with
                            // Direction1 (3,0,0) ends at (3,0.1,0.1).
                            ret = bound.FrontCenter() + bound.Direction1;
                            break;
                        case LengthDirAxis.Y:
                            ret = bound.RightCenter() + bound.Direction2;
                            break;
                        case LengthDirAxis.Z:
                            ret = bound.BottomCenter() + bound.Direction3;
                            break;
                        default:
                            ret = new Point3d();
                            break;
                    }
                }
                return ret.Value;
            }
        }

        /// <summary>
        /// Начальная точка трубопровода в координатах глобальной системы
        /// </summary>
        public virtual Point3d StartPoint
        {
            get
            {
                // Converts the local start into the coordinate system of the spatial parent.
                return CoordinateConverter.FromLcsToSpatialParentCs(this, LocalStartPoint);
            }
        }

        /// <summary>
        /// Конечная точка трубопровода в координатах глобальной системы
        /// </summary>
        public virtual Point3d EndPoint
        {
            get { return CoordinateConverter.FromLcsToSpatialParentCs(this, LocalEndPoint); }
        }

        /// <summary>
        /// Ширина жестяного короба
        /// </summary>
        public double Width
        {
            get
            {
                var prop = Properties["Width"];
                // The box's Y extent is converted from the project's default length unit into the
                // Width property's unit and then handed to GetValue.
                var w = UnitConverter.ConvertValue(this.LocalSize.Y, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit);
                return prop.GetValue<double>(w);
            }
        }

        /// <summary>
        /// Длина короба
        /// </summary>
        public double Length
        {
            get
            {
                var prop = Properties["Length"];
                double length;
                // A stored length is returned unchanged, already in the property's unit.
                if (prop.TryGetValue<double>(out length))
                    return length;
                var polyline3d = Representation.GetAxis(this);
                // Otherwise the axis polyline length is converted from the default length unit
                // into the property's unit.
                if (polyline3d != null)
                    return UnitConverter.ConvertValue(polyline3d.Length, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit);
                // As a last resort, each coordinate of both ends is converted into the property's
                // unit before measuring, so the distance comes out in that unit. For example,
                // (0,0,0) to (3,4,0) metres gives 5000 for a millimetre property.
                var start_x = UnitConverter.ConvertValue(StartPoint.X, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit);
                var start_y = UnitConverter.ConvertValue(StartPoint.Y, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit);
                var start_z = UnitConverter.ConvertValue(StartPoint.Z, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit);
                var start = new Point3d(start_x, start_y, start_z);
                var end_x = UnitConverter.ConvertValue(EndPoint.X, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit);
                var end_y = UnitConverter.ConvertValue(EndPoint.Y, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit);
                var end_z = UnitConverter.ConvertValue(EndPoint.Z, Model.Project.DefaultUnits.DefaultLengthUnit, prop.Unit);
                var end = new Point3d(end_x, end_y, end_z);
                return start.DistanceTo(end);
            }
        }
        #endregion Methods

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates a generic IfcFlowSegment with no attributes set.
            return factory.FlowSegment((ifc) => { });
        }
    }
}
