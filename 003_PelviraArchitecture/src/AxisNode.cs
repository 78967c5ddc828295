/*
 * Represents a storey-plan axis whose geometry (type, end points, center, angles, radius and name)
 * is stored as object properties on the linked position node, not on the axis node, through
 * GetPosObjProperty and SetPosObjProperty. One of the setup methods writes the set of properties
 * that a line, arc or circle needs and flags the node as initialized. GetCurve rebuilds a curve
 * from those properties according to the stored type, and GetBoundBlock takes its extent from that
 * curve. The axis appears on the drawing as an McAxisEntity, and CreateMcEntity and
 * GetMcEntityType must agree because base placement compares the created type against the declared
 * one.
 */
using System;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
    internal class AxisNode : StoreyObjectNode, IAxis
    {
        public AxisNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {
        }

        public AxisNode(FloorPlanNodeBase storeyPlan) : base(storeyPlan)
        {
        }

        /// <summary>
        /// Default axis names are read from the assembly resources once, when the class is first
        /// used.
        /// </summary>
        public static readonly string DefaultXAxisName = Pelvira.Architecture.Properties.Resources.DefaultXAxisName;
        public static readonly string DefaultYAxisName = Pelvira.Architecture.Properties.Resources.DefaultYAxisName;

        /// <summary>
        /// Axes have no style category, so the base Style setter rejects any style whose category
        /// is not null.
        /// </summary>
        public override StoreyObjectCategory StyleCategory
        {
            get { return null; }
        }


        #region "IAxis impl
        public Axis_type Type
        {
            // With no position node, the setter does nothing and the getter returns whatever
            // GetPropertyBase yields for a missing value.
            get { return GetPosObjProperty<Axis_type>("Axis type"); }
            set { SetPosObjProperty("Axis type", value); }
        }

        public Point3d StartPoint
        {
            get { return GetPosObjProperty<Point3d>("Axis start"); }
            set { SetPosObjProperty("Axis start", value); }
        }

        public Point3d EndPoint
        {
            get { return GetPosObjProperty<Point3d>("Axis end"); }
            set { SetPosObjProperty("Axis end", value); }
        }

        public Point3d CenterPoint
        {
            get { return GetPosObjProperty<Point3d>("Axis center"); }
            set { SetPosObjProperty("Axis center", value); }
        }


        public double StartRadianAngle
        {
            get { return GetPosObjProperty<double>("Axis start angle"); }
            set { SetPosObjProperty("Axis start angle", value); }
        }

        public double EndRadianAngle
        {
            get { return GetPosObjProperty<double>("Axis end angle"); }
            set { SetPosObjProperty("Axis end angle", value); }
        }

        public double Radius
        {
            get { return GetPosObjProperty<double>("Axis radius"); }
            set { SetPosObjProperty("Axis radius", value); }
        }

        public string AxisName
        {
            get { return GetPosObjProperty<string>("Axis name"); }
            set { SetPosObjProperty("Axis name", value); }
        }
        #endregion

        #region Расширение формального множества отложенных обновлений, а также обновляющих обработчиков

        public Curve3d GetCurve()
        {
            // GetCurve uses only the properties that the stored type needs and ignores the rest.
            // For example, a Line axis reads only StartPoint and EndPoint.
            switch (Type)
            {
                default:
                    // Any type outside the three handled cases yields no curve.
                    return null;

                case Axis_type.Arc:
                    // The arc lies in the XY plane with angles measured from the X axis. For
                    // example, center (0,0,0), radius 5 and angles 0 to π/2 run from (5,0,0) to
                    // (0,5,0).
                    return new CircArc3d(CenterPoint, Vector3d.ZAxis, Vector3d.XAxis,
                        Radius, StartRadianAngle, EndRadianAngle);

                case Axis_type.Circle:
                    return new CircArc3d(CenterPoint, Vector3d.ZAxis, Radius);

                case Axis_type.Line:
                    return new LineSeg3d(StartPoint, EndPoint);
            }
        }

        /// <summary>
        /// Sets every property a Line curve needs, then raises the initialized flag, which
        /// StoreyObjectNode.SetObject clears in its finally block.
        /// </summary>
        internal void SetupLineAxis(string axisName, Point3d startPoint, Point3d endPoint)
        {
            AxisName = axisName;
            StartPoint = startPoint;
            EndPoint = endPoint;
            Type = Axis_type.Line;
            IsInitializedByObjectProperties = true;
        }

        /// <summary>
        /// Angles are in radians because GetCurve passes them straight to the arc.
        /// </summary>
        internal void SetupArcAxis(string axisName, Point3d centerPoint,
            double startRadianAngle, double endRadianAngle, double radius)
        {
            AxisName = axisName;
            CenterPoint = centerPoint;
            StartRadianAngle = startRadianAngle;
            EndRadianAngle = endRadianAngle;
            Radius = radius;
            Type = Axis_type.Arc;
            IsInitializedByObjectProperties = true;
        }

        /// <summary>
        /// A circle needs only center and radius. Angles left from an earlier arc setup stay
        /// stored, but GetCurve ignores them for Circle.
        /// </summary>
        internal void SetupCircAxis(string axisName, Point3d centerPoint, double radius)
        {
            AxisName = axisName;
            CenterPoint = centerPoint;
            Radius = radius;
            Type = Axis_type.Circle;
            IsInitializedByObjectProperties = true;
        }


        public override BoundBlock GetBoundBlock()
        {
            // The extent follows the current curve, so it changes as soon as any axis property is
            // set.
            return GetCurve().boundBlock();
        }

        public override McEntity CreateMcEntity()
        {
            // Must create the same type that GetMcEntityType reports, or base PlaceOnDrawing
            // erases the entity and fails.
            return new McAxisEntity();
        }

        public override Type GetMcEntityType()
        {
            return typeof(McAxisEntity);
        }

        #endregion
    }
}
