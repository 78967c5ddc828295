/*
 * Maps axis node properties onto McAxisEntity objects in both directions. Requests enter through
 * the McEntity overrides, which handle "Axis type" themselves. They then dispatch on the axis's
 * current TypeAxis to an arc, circle or linear overload that reads or writes the center, angles,
 * marker angle or endpoints. Positions and angles are written through GetTfm() and read back
 * through its inverse. Geometry names that the current axis type does not use are still reported
 * as handled, so they never reach the base adapter; other names, such as "Axis name", and non-axis
 * entities fall through to ProductNodeAdapterBase.
 */
using System.Collections.Generic;

using Pelvira.Symbols;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.Persistance
{
    internal class AxisNodeAdapter : ProductNodeAdapterBase
    {
        public AxisNodeAdapter(AxisNode node)
            : base(node)
        {
        }

        public override List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySource)
        {
            var sync = base.GetPropertiesArrangedForSynchronization(propertySource);
            // The MoveToFirstPosition calls run in reverse of the final order. "Axis type" is
            // moved to the front last, so the list starts with Axis type, Axis name, Has name 2
            // and Has name 3. The type has to come first because the geometry setters below choose
            // their overload from the TypeAxis already stored on the axis.
            sync.MoveToFirstPosition("Has name 3");
            sync.MoveToFirstPosition("Has name 2");
            sync.MoveToFirstPosition("Axis name");
            sync.MoveToFirstPosition("Axis type");
            return sync;
        }
        /// <summary>
        /// Returns true once a property is consumed here; anything not consumed is left to the base
        /// adapter.
        /// </summary>
        protected sealed override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
        {
            if (entity is McAxisEntity axisEntity)
            {
                if (propertyName == "Axis type")
                {
                    // A value that cannot be converted is ignored, yet the property still counts
                    // as handled.
                    if (TryCastValue(nodeValue, out Axis_type typeAxis))
                        axisEntity.Axis.TypeAxis = typeAxis;
                    return true;
                }

                // Dispatches on the type currently stored on the axis, which is why "Axis type" is
                // synchronized before any geometry.
                if (SetObjectProperty(axisEntity.Axis, propertyName, nodeValue))
                    return true;

                // These names belong to other axis types. For example, "Axis start" on an arc axis
                // returns false from the arc overload and is swallowed here instead of reaching
                // the base adapter. "Axis radius" is not listed, so on arc and circle axes it
                // falls through to the base.
                switch (propertyName)
                {
                    case "Axis marker angle":
                    case "Axis center":
                    case "Axis start":
                    case "Axis end":
                    case "Axis start angle":
                    case "Axis end angle":
                        return true;
                }
            }
            return base.SetObjectProperty(entity, propertyName, nodeValue);
        }

        protected sealed override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
        {
            // Swallowed geometry names leave objectValue null while still returning true.
            objectValue = null;
            if (entity is McAxisEntity axisEntity)
            {
                if (propertyName == "Axis type")
                {
                    objectValue = axisEntity.Axis.TypeAxis;
                    return true;
                }
                if (GetObjectProperty(axisEntity.Axis, propertyName, out objectValue))
                    return true;

                switch (propertyName)
                {
                    case "Axis marker angle":
                    case "Axis center":
                    case "Axis start":
                    case "Axis end":
                    case "Axis start angle":
                    case "Axis end angle":
                        return true;
                }
            }

            return base.GetObjectProperty(entity, propertyName, out objectValue);
        }

        /// <summary>
        /// Casts the axis to the specific class that matches TypeAxis. For any other TypeAxis value
        /// every property is reported as handled and nothing is written.
        /// </summary>
        private bool SetObjectProperty(McBasicAxis basicAxis, string propertyName, object nodeValue)
        {
            switch (basicAxis.TypeAxis)
            {
                case Axis_type.Axis_type_arc:
                    return SetObjectProperty((McBasicAxis.McAxisSpecificArc)basicAxis, propertyName, nodeValue);
                case Axis_type.Axis_type_circ:
                    return SetObjectProperty((McBasicAxis.McAxisSpecificCirc)basicAxis, propertyName, nodeValue);
                case Axis_type.Axis_type_linear:
                    return SetObjectProperty((McBasicAxis.McAxisSpecificLinear)basicAxis, propertyName, nodeValue);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Read counterpart of the dispatcher above; an unrecognised TypeAxis yields null together
        /// with true.
        /// </summary>
        private bool GetObjectProperty(McBasicAxis basicAxis, string propertyName, out object objectValue)
        {
            objectValue = null;
            switch (basicAxis.TypeAxis)
            {
                case Axis_type.Axis_type_arc:
                    return GetObjectProperty((McBasicAxis.McAxisSpecificArc)basicAxis, propertyName, out objectValue);
                case Axis_type.Axis_type_circ:
                    return GetObjectProperty((McBasicAxis.McAxisSpecificCirc)basicAxis, propertyName, out objectValue);
                case Axis_type.Axis_type_linear:
                    return GetObjectProperty((McBasicAxis.McAxisSpecificLinear)basicAxis, propertyName, out objectValue);
                default:
                    return true;
            }
        }

        #region Circle AXIS
        /// <summary>
        /// Circle axes expose only the marker angle and the center. Other names return false, so
        /// the caller can try its list of names to swallow.
        /// </summary>
        private bool SetObjectProperty(McBasicAxis.McAxisSpecificCirc circAxis, string propertyName, object nodeValue)
        {
            switch (propertyName)
            {
                case "Axis marker angle":
                    //Расчет угла маркера.
                    if (nodeValue is double value)
                    {
                        // The angle goes through TransformRadianAngle with GetTfm(), the same
                        // transform applied to points, and is read back with the inverse.
                        circAxis.Markers.MarkerAngle = ArchitectureProjectAdapter.TransformRadianAngle(value, GetTfm());    
                    }
                    return true;
                case "Axis center":
                    if (nodeValue is Point3d point)
                    {
                        circAxis.Center = point.TransformBy(GetTfm());
                    }
                    return true;
            }
            return false;
        }

        private bool GetObjectProperty(McBasicAxis.McAxisSpecificCirc circAxis, string propertyName, out object objectValue)
        {
            objectValue = null;
            switch (propertyName)
            {
                case "Axis marker angle":
                    // Uses the inverse transform, mirroring the setter.
                    objectValue = ArchitectureProjectAdapter.TransformRadianAngle(circAxis.Markers.MarkerAngle, GetTfm().Inverse());
                    return true;
                case "Axis center":
                    var point = circAxis.Center;
                    objectValue = point.TransformBy(GetTfm().Inverse());
                    return true;
            }
            return false;
        }
        #endregion

        #region ARC AXIS
        /// <summary>
        /// Arc axes take a center plus start and end angles. A value of the wrong type is skipped
        /// but still reported as handled.
        /// </summary>
        private bool SetObjectProperty(McBasicAxis.McAxisSpecificArc arcAxis, string propertyName, object nodeValue)
        {
            switch (propertyName)
            {
                case "Axis center":
                    if (nodeValue is Point3d pointCenter)
                    {
                        arcAxis.Center = pointCenter.TransformBy(GetTfm());
                    }
                    return true;
                case "Axis start angle":
                    if (nodeValue is double starAngle)
                    {
                        arcAxis.StartAngle = ArchitectureProjectAdapter.TransformRadianAngle(starAngle, GetTfm());
                    }
                    return true;
                case "Axis end angle":
                    if (nodeValue is double endAngle)
                    {
                        arcAxis.EndAngle = ArchitectureProjectAdapter.TransformRadianAngle(endAngle, GetTfm());
                    }
                    return true;
            }
            return false;
        }

        private bool GetObjectProperty(McBasicAxis.McAxisSpecificArc arcAxis, string propertyName, out object objectValue)
        {
            objectValue = null;
            switch (propertyName)
            {
                case "Axis center":
                    var pointCenter = arcAxis.Center;
                    objectValue = pointCenter.TransformBy(GetTfm().Inverse());
                    return true;
                case "Axis start angle":
                    objectValue = ArchitectureProjectAdapter.TransformRadianAngle(arcAxis.StartAngle, GetTfm().Inverse());
                    return true;
                case "Axis end angle":
                    objectValue = ArchitectureProjectAdapter.TransformRadianAngle(arcAxis.EndAngle, GetTfm().Inverse());
                    return true;
            }
            return false;
        }
        #endregion

        #region LINEAR AXIS
        /// <summary>
        /// "Axis radius" is accepted and ignored for linear axes, so it never reaches the base
        /// adapter.
        /// </summary>
        private bool SetObjectProperty(McBasicAxis.McAxisSpecificLinear linearAxis, string propertyName, object nodeValue)
        {
            switch (propertyName)
            {
                case "Axis radius":
                    return true;
                case "Axis start":
                    if (nodeValue is Point3d pStart)
                    {
                        linearAxis.StartPoint = pStart.TransformBy(GetTfm());
                    }
                    return true;
                case "Axis end":
                    if (nodeValue is Point3d pEnd)
                    {
                        linearAxis.EndPoint = pEnd.TransformBy(GetTfm());
                    }
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Start and end points are returned through the inverse transform; "Axis radius" yields
        /// null.
        /// </summary>
        private bool GetObjectProperty(McBasicAxis.McAxisSpecificLinear linearAxis, string propertyName, out object objectValue)
        {
            objectValue = null;
            switch (propertyName)
            {
                case "Axis radius":
                    return true;
                case "Axis start":
                    var pStart = linearAxis.StartPoint;
                    objectValue = (pStart.TransformBy(GetTfm().Inverse()));
                    return true;
                case "Axis end":
                    var pEnd = linearAxis.EndPoint;
                    objectValue = (pEnd.TransformBy(GetTfm().Inverse()));
                    return true;
            }
            return false;
        }
        #endregion

    }
}
