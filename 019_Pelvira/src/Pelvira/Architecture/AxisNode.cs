/*
 * Represents a grid axis that is a line segment, a full circle or an arc. Its name, kind and
 * geometry are building-synced properties kept on the product's position node, not on the node
 * itself. A Setup method writes the geometry for one kind and then sets Type. GetCurve reads Type
 * to decide which stored values build the curve, so values left over from another kind stay stored
 * but are ignored. GetBoundBlock takes its box from that curve.
 */
using System;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class AxisNode : ProductNodeBase
    {
        #region Ctors

        public AxisNode(Persistance.INodeStorage nodeStorage) : base(nodeStorage) { }

        public AxisNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        { }

        #endregion

        #region Class members

        /// <summary>
        /// Fixed names for the default X and Y axes; nothing in this class assigns them.
        /// </summary>
        public static readonly string DefaultXAxisName = "DefaultXAxisName";
        public static readonly string DefaultYAxisName = "DefaultYAxisName";

        /// <summary>
        /// With category None, ProductNodeBase.Style rejects any style whose category is not None.
        /// </summary>
        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        /// <summary>
        /// Stored under "Axis type". When the product has no position, it reads as the enum's
        /// default value and writes are dropped, because the building-synced accessors go through
        /// Position.
        /// </summary>
        public Axis_type Type
        {
            get { return GetBuildingSyncedProperty<Axis_type>("Axis type"); }
            set { SetBuildingSyncedProperty("Axis type", value); }
        }

        /// <summary>
        /// Start point of axis.
        /// </summary>
        public Point3d StartPoint
        {
            get { return GetBuildingSyncedProperty<Point3d>("Axis start"); }
            set { SetBuildingSyncedProperty("Axis start", value); }
        }

        /// <summary>
        /// End point of axis. 
        /// </summary>
        public Point3d EndPoint
        {
            get { return GetBuildingSyncedProperty<Point3d>("Axis end"); }
            set { SetBuildingSyncedProperty("Axis end", value); }
        }

        /// <summary>
        /// Center point of axis.
        /// </summary>
        public Point3d CenterPoint
        {
            get { return GetBuildingSyncedProperty<Point3d>("Axis center"); }
            set { SetBuildingSyncedProperty("Axis center", value); }
        }

        /// <summary>
        /// Start radian angle of the axis. 
        /// </summary>
        public double StartRadianAngle
        {
            // Used only by the arc case, where it is passed to CircArc3d together with
            // EndRadianAngle, Vector3d.ZAxis as the normal and Vector3d.XAxis as the reference
            // vector.
            get { return GetBuildingSyncedProperty<double>("Axis start angle"); }
            set { SetBuildingSyncedProperty("Axis start angle", value); }
        }

        /// <summary>
        /// End radian angle of the axis.
        /// </summary>
        public double EndRadianAngle
        {
            get { return GetBuildingSyncedProperty<double>("Axis end angle"); }
            set { SetBuildingSyncedProperty("Axis end angle", value); }
        }

        /// <summary>
        /// Radius of the axis. 
        /// </summary>
        public double Radius
        {
            get { return GetBuildingSyncedProperty<double>("Axis radius"); }
            set { SetBuildingSyncedProperty("Axis radius", value); }
        }

        /// <summary>
        ///  Name of the axis.
        /// </summary>
        public string AxisName
        {
            get { return GetBuildingSyncedProperty<string>("Axis name"); }
            set { SetBuildingSyncedProperty("Axis name", value); }
        }


        /// <summary>
        /// Builds a new curve from the current stored values on each call. An arc uses the center,
        /// radius and both angles, a circle only the center and radius, and a line the two end
        /// points. Any other Type value gives null.
        /// </summary>
        public Curve3d GetCurve()
        {
            switch (Type)
            {
                case Axis_type.Axis_type_arc:
                    return new CircArc3d(CenterPoint, Vector3d.ZAxis, Vector3d.XAxis, Radius, StartRadianAngle, EndRadianAngle);
                case Axis_type.Axis_type_circ:
                    return new CircArc3d(CenterPoint, Vector3d.ZAxis, Radius);
                case Axis_type.Axis_type_linear:
                    return new LineSeg3d(StartPoint, EndPoint);
                default:
                    return null;
            }
        }

        #region Initialization methods

        /// <summary>
        /// Type is set last, so GetCurve then takes the line case; center, radius and angles from
        /// an earlier arc or circle setup stay in storage unused.
        /// </summary>
        internal void SetupLineAxis(string axisName, Point3d startPoint, Point3d endPoint)
        {
            AxisName = axisName;
            StartPoint = startPoint;
            EndPoint = endPoint;

            Type = Axis_type.Axis_type_linear;
        }

        /// <summary>
        /// Writes the center, angles and radius, then Type, so a later GetCurve builds the arc from
        /// exactly these values.
        /// </summary>
        internal void SetupArcAxis(string axisName, Point3d centerPoint, double startRadianAngle, double endRadianAngle, double radius)
        {
            AxisName = axisName;
            CenterPoint = centerPoint;
            StartRadianAngle = startRadianAngle;
            EndRadianAngle = endRadianAngle;
            Radius = radius;

            Type = Axis_type.Axis_type_arc;
        }

        /// <summary>
        /// Leaves the angles untouched; the circle case of GetCurve uses only the center and
        /// radius.
        /// </summary>
        internal void SetupCircAxis(string axisName, Point3d centerPoint, double radius)
        {
            AxisName = axisName;
            CenterPoint = centerPoint;
            Radius = radius;

            Type = Axis_type.Axis_type_circ;
        }


        #endregion

        /// <summary>
        /// The box is computed from a freshly built curve, so it follows any later change made
        /// through the setters.
        /// </summary>
        public override Pelvira.Geometry.BoundBlock GetBoundBlock()
        {
            return GetCurve().boundBlock();
        }

        #endregion
    }
}
