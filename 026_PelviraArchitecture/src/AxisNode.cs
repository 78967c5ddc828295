/*
 * Stores a user axis as named properties and rebuilds its geometry from them. The three Setup
 * methods each write the fields one axis shape needs, then set Type and raise
 * IsInitializedByObjectProperties. GetCurve switches on Type to build a line segment, an arc or a
 * full circle from those fields, and GetBoundBlock takes its bounds from that curve. On the
 * drawing the axis is created as an McAxisEntity.
 */
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using System;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{
    /// <summary>
    ///     узел оси пользователя
    /// </summary>
    internal class AxisNode : ProductNodeBase
    {
        public static readonly string DefaultXAxisName = Resources.DefaultXAxisName;
        public static readonly string DefaultYAxisName = Resources.DefaultYAxisName;

        public AxisNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public AxisNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        /// <summary>
        /// Type selects which of the other properties GetCurve reads. A linear axis uses StartPoint
        /// and EndPoint, an arc uses CenterPoint, Radius and both angles, and a circle uses
        /// CenterPoint and Radius only.
        /// </summary>
        public Axis_type Type
        {
            get { return GetBuildingSyncedProperty<Axis_type>("Axis type"); }
            set { SetBuildingSyncedProperty("Axis type", value); }
        }

        public Point3d StartPoint
        {
            get { return GetBuildingSyncedProperty<Point3d>("Axis start"); }
            set { SetBuildingSyncedProperty("Axis start", value); }
        }

        public Point3d EndPoint
        {
            get { return GetBuildingSyncedProperty<Point3d>("Axis end"); }
            set { SetBuildingSyncedProperty("Axis end", value); }
        }

        public Point3d CenterPoint
        {
            get { return GetBuildingSyncedProperty<Point3d>("Axis center"); }
            set { SetBuildingSyncedProperty("Axis center", value); }
        }

        /// <summary>
        /// The angles are kept in radians and handed unchanged to CircArc3d. Slab angles, by
        /// contrast, are stored in degrees.
        /// </summary>
        public double StartRadianAngle
        {
            get { return GetBuildingSyncedProperty<double>("Axis start angle"); }
            set { SetBuildingSyncedProperty("Axis start angle", value); }
        }

        public double EndRadianAngle
        {
            get { return GetBuildingSyncedProperty<double>("Axis end angle"); }
            set { SetBuildingSyncedProperty("Axis end angle", value); }
        }

        public double Radius
        {
            get { return GetBuildingSyncedProperty<double>("Axis radius"); }
            set { SetBuildingSyncedProperty("Axis radius", value); }
        }

        public string AxisName
        {
            get { return GetBuildingSyncedProperty<string>("Axis name"); }
            set { SetBuildingSyncedProperty("Axis name", value); }
        }

        /// <summary>
        /// Any Type value other than the three handled cases yields null, not a curve.
        /// </summary>
        public Curve3d GetCurve()
        {
            switch (Type)
            {
                case Axis_type.Axis_type_arc:
                    // The arc is built with Vector3d.ZAxis as its normal and Vector3d.XAxis as its
                    // reference vector. The stored radius and start and end angles complete its
                    // definition.
                    return new CircArc3d(CenterPoint, Vector3d.ZAxis, Vector3d.XAxis, Radius,
                        StartRadianAngle, EndRadianAngle);
                case Axis_type.Axis_type_circ:
                    // A full circle needs no angles, so StartRadianAngle and EndRadianAngle are
                    // not read for this type.
                    return new CircArc3d(CenterPoint, Vector3d.ZAxis, Radius);
                case Axis_type.Axis_type_linear:
                    return new LineSeg3d(StartPoint, EndPoint);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the fields a linear axis uses are written here. CenterPoint, Radius and the angles
        /// keep whatever values they already had, which does no harm because GetCurve ignores them
        /// for a linear Type.
        /// </summary>
        internal void SetupLineAxis(string axisName, Point3d startPoint, Point3d endPoint)
        {
            AxisName = axisName;
            StartPoint = startPoint;
            EndPoint = endPoint;

            Type = Axis_type.Axis_type_linear;
            // Raising this flag marks the node as set up from explicit values. FloorBorderNode
            // reads the same flag before placement to decide whether extra placement work is
            // needed.
            IsInitializedByObjectProperties = true;
        }

        /// <summary>
        /// The arc setup writes the center, both radian angles and the radius before switching Type
        /// to arc.
        /// </summary>
        internal void SetupArcAxis(string axisName,
            Point3d centerPoint, double startRadianAngle, double endRadianAngle, double radius)
        {
            AxisName = axisName;
            CenterPoint = centerPoint;
            StartRadianAngle = startRadianAngle;
            EndRadianAngle = endRadianAngle;
            Radius = radius;

            Type = Axis_type.Axis_type_arc;
            IsInitializedByObjectProperties = true;
        }

        /// <summary>
        /// The circle setup writes only the center and radius, because a full circle is defined
        /// without angles.
        /// </summary>
        internal void SetupCircAxis(string axisName, Point3d centerPoint, double radius)
        {
            AxisName = axisName;
            CenterPoint = centerPoint;
            Radius = radius;

            Type = Axis_type.Axis_type_circ;
            IsInitializedByObjectProperties = true;
        }

        /// <summary>
        /// The bounds follow the current Type, because they come from whatever curve GetCurve
        /// builds.
        /// </summary>
        public override BoundBlock GetBoundBlock()
        {
            return GetCurve().boundBlock();
        }

        public override McEntity CreateMcEntity()
        {
            return new McAxisEntity();
        }

        public override Type GetMcEntityType()
        {
            return typeof (McAxisEntity);
        }
    }
}
