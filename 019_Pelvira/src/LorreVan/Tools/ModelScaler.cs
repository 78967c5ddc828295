/*
 * Converts an IFC model's length values into millimetres in place. ScaleToMmLengthUnit derives a
 * factor from the project's current length unit and switches the project unit to millimetres. It
 * then walks every instance: points, length quantities and the property kinds go through dedicated
 * Scale overloads, and any other entity has its length-typed attributes and IIfcValue lists
 * rescaled by reflection. These paths end in ScaleDouble, which reads the factor and rounding
 * digits that the entry method stores in fields, so those fields must be set before any overload
 * runs. OpeningOriginTransformer separately reduces a wall opening to its size and a local frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LorreVan.Units;

using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Common.Metadata;


namespace LorreVan.Tools
{
    public class ModelScaler
    {
        /// <summary>
        /// Millimetres per model length unit, set at the start of each ScaleToMmLengthUnit call; it
        /// is 1 when the model has no project or no length unit.
        /// </summary>
        private double _scalingFactor;
        /// <summary>
        /// Decimal places kept by ScaleDouble, derived from the model precision before any value is
        /// rescaled.
        /// </summary>
        private int _roundingDigitsCount;
        /// <summary>
        /// Enumerations already rescaled during the current call, so one shared by several
        /// enumerated-value properties has its allowed values multiplied only once; recreated on
        /// every call so a previous run's entries never block rescaling.
        /// </summary>
        private HashSet<IIfcPropertyEnumeration> _scaledEnumerations;

        public void ScaleToMmLengthUnit(Model m)
        {
            if (m == null)
                return;

            _scalingFactor = GetScalingFactor(m);
            _scaledEnumerations = new HashSet<IIfcPropertyEnumeration>();
            // A factor within 0.00001 of 1 means the model is already in millimetres, so no
            // transaction is opened and nothing is written.
            if (Math.Abs(_scalingFactor - 1.0) < 0.00001)
                return;

            m.BeginTransaction();
            try
            {
                SetModelLengthUnitToMm(m);

                // Example: a precision of 0.05 gives 2 digits, so a scaled value of 1234.56789 is
                // stored as 1234.57.
                _roundingDigitsCount = GetFirstSignificantFractionalDigitIndex(m.XBimModel.ModelFactors.Precision);

                var model = m.XBimModel;
                // Each entity is matched against the explicit IFC kinds in this order and handled
                // by the first match only; unmatched entities fall through to the reflection pass.
                foreach (IPersistEntity e in model.Instances)
                {
                    IIfcCartesianPoint point = e as IIfcCartesianPoint;
                    IIfcQuantityLength quantity = e as IIfcQuantityLength;
                    IIfcPropertySingleValue property = e as IIfcPropertySingleValue;
                    IIfcPropertyEnumeratedValue enumeratedValue = e as IIfcPropertyEnumeratedValue;
                    IIfcPropertyBoundedValue boundedValue = e as IIfcPropertyBoundedValue;
                    IIfcPropertyTableValue tableValue = e as IIfcPropertyTableValue;
                    IIfcPropertyListValue listValue = e as IIfcPropertyListValue;

                    if (point != null)
                        Scale(point);
                    else if (quantity != null)
                        Scale(quantity);
                    else if (property != null)
                        Scale(property);
                    else if (enumeratedValue != null)
                        Scale(enumeratedValue);
                    else if (boundedValue != null)
                        Scale(boundedValue);
                    else if (tableValue != null)
                        Scale(tableValue);
                    else if (listValue != null)
                        Scale(listValue);
                    else
                    {
                        // The comparisons below test exact type equality, so only these five
                        // measure types are rescaled by reflection; the IFC4 and IFC2x3 measures
                        // are listed separately because they are distinct CLR types.
                        var ifcNonNegativeLengthType = typeof(IfcNonNegativeLengthMeasure);
                        var ifcPositiveLengthType = typeof(IfcPositiveLengthMeasure);
                        var ifcLength4Type = typeof(IfcLengthMeasure);
                        var ifcPositiveLength2Type = typeof(Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure);
                        var ifcLength2Type = typeof(Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure);
                        var ifcIfcValueType = typeof(IIfcValue);
                        var listType = typeof(IList);

                        var entityType = m.XBimModel.Metadata.ExpressType(e);
                        foreach (var kvp in entityType.Properties)
                        {
                            var expressProperty = kvp.Value;
                            // Inverse attributes are back-references derived from other entities,
                            // not values stored on this one, so they are skipped.
                            if (expressProperty.IsInverse)
                                continue;

                            // An optional measure attribute has a Nullable<T> property type;
                            // unwrapping it lets such attributes match the measure types too.
                            var propType = Nullable.GetUnderlyingType(expressProperty.PropertyInfo.PropertyType) ?? expressProperty.PropertyInfo.PropertyType;
                            if (propType == ifcPositiveLengthType)
                            {
                                var oldValueObj = expressProperty.PropertyInfo.GetValue(e);
                                // An unset optional attribute reads as null and is left unset.
                                if (oldValueObj != null)
                                {
                                    var oldValue = (IfcPositiveLengthMeasure) oldValueObj;
                                    var newValue = (IfcPositiveLengthMeasure) ScaleDouble(oldValue);
                                    expressProperty.PropertyInfo.SetValue(e, newValue);
                                }
                            }
                            else if (propType == ifcLength4Type)
                            {
                                var oldValueObj = expressProperty.PropertyInfo.GetValue(e);
                                if (oldValueObj != null)
                                {
                                    var oldValue = (IfcLengthMeasure)oldValueObj;
                                    var newValue = (IfcLengthMeasure)ScaleDouble(oldValue);
                                    expressProperty.PropertyInfo.SetValue(e, newValue);
                                }
                            }
                            else if (propType == ifcPositiveLength2Type)
                            {
                                var oldValueObj = expressProperty.PropertyInfo.GetValue(e);
                                if (oldValueObj != null)
                                {
                                    var oldValue = (Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure) oldValueObj;
                                    var newValue = (Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure) ScaleDouble(oldValue);
                                    expressProperty.PropertyInfo.SetValue(e, newValue);
                                }
                            }
                            else if (propType == ifcLength2Type)
                            {
                                var oldValueObj = expressProperty.PropertyInfo.GetValue(e);
                                if (oldValueObj != null)
                                {
                                    var oldValue = (Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure) oldValueObj;
                                    var newValue = (Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure) ScaleDouble(oldValue);
                                    expressProperty.PropertyInfo.SetValue(e, newValue);
                                }
                            }
                            else if (propType == ifcNonNegativeLengthType)
                            {
                                var oldValueObj = expressProperty.PropertyInfo.GetValue(e);
                                if (oldValueObj != null)
                                {
                                    var oldValue = (IfcNonNegativeLengthMeasure) oldValueObj;
                                    var newValue = (IfcNonNegativeLengthMeasure) ScaleDouble(oldValue);
                                    expressProperty.PropertyInfo.SetValue(e, newValue);
                                }
                            }
                            else if (listType.IsAssignableFrom(propType))
                            {
                                var type = expressProperty.EnumerableType;
                                if (ifcIfcValueType.IsAssignableFrom(type))
                                {
                                    var propValueObj = expressProperty.PropertyInfo.GetValue(e);
                                    if (propValueObj != null)
                                    {
                                        var iValues = (IList) propValueObj;
                                        Scale(iValues);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs even when scaling throws, so the transaction opened above is always ended
                // and CalculateModelFactors is called after the unit change.
                m.EndTransaction(false);
                m.CalculateModelFactors();
            }
        }

        /// <summary>
        /// Returns how many millimetres one model length unit equals, e.g. 1000 for metres, by
        /// converting the value 1 between the two units; returns 1 when there is no project or no
        /// length unit, which makes the caller do nothing.
        /// </summary>
        private double GetScalingFactor(Model m)
        {
            var project = m.Project;
            if (project == null)
                return 1;

            var modelUnit = project.DefaultUnits.Native.LengthUnit();
            var modelUnitOfMeasure = modelUnit == null ? null : new UnitOfMeasure(m, modelUnit);
            if (modelUnitOfMeasure == null)
                return 1;

            var mmMeasure = new UnitOfMeasure(m, UnitName.Millimeters, 1);
            var scale = UnitConverter.ConvertValue(1, modelUnitOfMeasure, mmMeasure);
            return scale;
        }

        /// <summary>
        /// Sets the project's length unit to millimetres; when SetSiLengthUnits reports false, the
        /// current length unit is removed from the unit assignment and a new SI millimetre unit is
        /// set instead. Does nothing without a project.
        /// </summary>
        private void SetModelLengthUnitToMm(Model m)
        {
            var project = m.Project;
            if (project == null)
                return;

            var units = project.DefaultUnits.Native;
            var changedNormally = units.SetSiLengthUnits(IfcSIUnitName.METRE, IfcSIPrefix.MILLI);
            if (!changedNormally)
            {
                units.Units.Remove(units.LengthUnit());
                units.SetOrChangeSiUnit(IfcUnitEnum.LENGTHUNIT, IfcSIUnitName.METRE, IfcSIPrefix.MILLI);
            }
        }

        /// <summary>
        /// Rescales the first Dim coordinates in place through the coordinate list, each rounded by
        /// ScaleDouble.
        /// </summary>
        private void Scale(IIfcCartesianPoint point)
        {
            long dim = point.Dim;
            var coordinates = point.Coordinates;
            for (int i = 0; i < dim; i++)
            {
                coordinates[i] = (IfcLengthMeasure)ScaleDouble(coordinates[i]);
            }
        }

        /// <summary>
        /// A quantity with its own unit is expressed in that unit rather than the project length
        /// unit, so it is left unchanged; the property overloads below apply the same test to their
        /// attached unit.
        /// </summary>
        private void Scale(IIfcQuantityLength quantity)
        {
            if (quantity.Unit == null)
            {
                quantity.LengthValue = (IfcLengthMeasure)ScaleDouble(quantity.LengthValue);
            }
        }

        private void Scale(IIfcPropertySingleValue prop)
        {
            if (prop.Unit == null)
            {
                // Only IFC4 length measure values change; any other nominal value, including null,
                // comes back unchanged from Scale(IIfcValue).
                prop.NominalValue = Scale(prop.NominalValue);
            }
        }

        private void Scale(IIfcPropertyEnumeratedValue prop)
        {
            var propDef = prop.EnumerationReference;
            // Values are rescaled unless the linked enumeration declares its own unit; the allowed
            // values of the linked enumeration are changed once, however many properties share it.
            if (!(propDef != null && propDef.Unit != null))
            {
                Scale(prop.EnumerationValues);
                if (propDef != null && _scaledEnumerations.Add(propDef))
                    Scale(propDef.EnumerationValues);
            }
        }

        /// <summary>
        /// Each bound is optional and rescaled only when present; both bounds share the property's
        /// single Unit.
        /// </summary>
        private void Scale(IIfcPropertyBoundedValue prop)
        {
            if (prop.Unit == null)
            {
                var lowerBound = prop.LowerBoundValue;
                if (lowerBound != null)
                {
                    prop.LowerBoundValue = Scale(lowerBound);
                }
                var upperBound = prop.UpperBoundValue;
                if (upperBound != null)
                {
                    prop.UpperBoundValue = Scale(upperBound);
                }
            }
        }

        /// <summary>
        /// Defining and defined values carry separate units, so each list is checked on its own: a
        /// table may have one list rescaled and the other left as is.
        /// </summary>
        private void Scale(IIfcPropertyTableValue prop)
        {
            if (prop.DefiningUnit == null)
            {
                Scale(prop.DefiningValues);
            }
            if (prop.DefinedUnit == null)
            {
                Scale(prop.DefinedValues);
            }
        }

        private void Scale(IIfcPropertyListValue prop)
        {
            if (prop.Unit == null)
            {
                Scale(prop.ListValues);
            }
        }

        /// <summary>
        /// Forwards to the non-generic overload so typed value lists and the lists found by
        /// reflection share one loop.
        /// </summary>
        private void Scale(IList<IIfcValue> values)
        {
            Scale((IList) values);
        }

        /// <summary>
        /// Replaces each IIfcValue element with its rescaled value by index, keeping list order and
        /// size; non-value elements and a null list are left alone.
        /// </summary>
        private void Scale(IList values)
        {
            if (values == null)
                return;

            int count = values.Count;
            for (int i = 0; i < count; i++)
            {
                if (values[i] is IIfcValue value)
                    values[i] = Scale(value);
            }
        }

        /// <summary>
        /// Only the IFC4 IfcLengthMeasure and IfcPositiveLengthMeasure types are rescaled; every
        /// other value, such as an area or a label, is returned as is.
        /// </summary>
        private IIfcValue Scale(IIfcValue value)
        {
            if (value is IfcLengthMeasure measure1)
                return (IfcLengthMeasure) ScaleDouble(measure1);
            if (value is IfcPositiveLengthMeasure measure2)
                return (IfcPositiveLengthMeasure) ScaleDouble(measure2);
            return value;
        }

        /// <summary>
        /// Multiplies by the stored factor, then rounds to the stored digit count: a factor of 1000
        /// with 2 digits turns 1.23456789 into 1234.57.
        /// </summary>
        private double ScaleDouble(double d)
        {
            return Math.Round(d * _scalingFactor, _roundingDigitsCount);
        }

        /// <summary>
        /// Counts how many times d must be multiplied by 10 to reach at least 1, e.g. 0.05 gives 2
        /// and 0.5 gives 1; a value of 1 or more gives 0.
        /// </summary>
        private int GetFirstSignificantFractionalDigitIndex(double d) 
        {
            var result = 0;
            while (d < 1d)
            {
                result++;
                d *= 10;
            }        
            return result;
        }
    }

    /// <summary>
    /// Reduces an opening in an axis wall to width, height, wall thickness as depth, and a local
    /// frame; returns null whenever the opening, its host wall, its footprint or a straight wall's
    /// centre line is missing.
    /// </summary>
    public class OpeningOriginTransformer
    {
        public NormalizedOpeningParameters GetNormalizedOpening(LorreVan.Architecture.Opening opening)
        {
            if (opening == null)
                return null;

            var wall = opening.ModifiedBuildingElement as AxisWall;
            if (wall == null)
                return null;

            var contour = opening.Footprint;
            if (contour == null)
                return null;

            // For a straight wall the footprint centre is replaced by the closest point on the
            // wall's centre line, so a centre lying off the axis moves onto it; an arc wall keeps
            // the footprint centre itself, and any other axis wall kind throws.
            var center = contour.GetCenterPoint();
            Pelvira.Geometry.Point3d location;
            if (wall is LineWall)
            {
                var centerLine = (wall as LineWall).LineSegCenterLine;
                if (centerLine == null)
                    return null;
                location = centerLine.GetClosestPointTo(center).Point();
            }
            else if (wall is ArcWall)
            {
                location = center;
            }
            else
            {
                throw new NotImplementedException();
            }

            // The frame's X axis follows the opening's width direction, Y is perpendicular to it
            // and Z is the global up axis.
            var dir = opening.WidthDir;
            return new NormalizedOpeningParameters
            {
                Depth = wall.Thickness,
                Height = opening.Height,
                Width = opening.Width,
                Location = new LorreVan.Internal.Location(location, dir, dir.GetPerpendicularVector(), Pelvira.Geometry.Vector3d.ZAxis)
            };
        }
    }

    /// <summary>
    /// Plain result holder filled by GetNormalizedOpening; Depth holds the host wall's thickness.
    /// </summary>
    public class NormalizedOpeningParameters
    {
        public double Width { get; set; }
        public double Depth { get; set; }
        public double Height { get; set; }
        public LorreVan.Internal.Location Location { get; set; }
    }
}
