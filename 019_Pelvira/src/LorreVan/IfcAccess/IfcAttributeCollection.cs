/*
 * Reads the EXPRESS attributes of a wrapped IFC object through xbim metadata and reflection, and
 * exposes them as records of name, value and unit. The list is built on the first enumeration and
 * then cached. Each raw value is reduced to a plain value where possible, with a unit looked up
 * from the project's default units.
 */
using LorreVan.Units;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xbim.Common;
using Xbim.Common.Metadata;
using Xbim.Ifc2x3.MeasureResource;

namespace LorreVan.IfcAccess
{
    /// <summary>
    /// Класс описывает атрибут объекта.
    /// </summary>
    public class Attribute
    {
        /// <summary>
        /// Единица измерения значения атрибута.
        /// </summary>
        public UnitOfMeasure Unit { get; internal set; }

        /// <summary>
        /// Значение свойства.
        /// </summary>
        public object Value { get; internal set; }

        /// <summary>
        /// Имя свойства.
        /// </summary>
        public string Name { get; internal set; }
    }

    public class IfcAttributeCollection : IEnumerable<Attribute>
    {
        #region Fields
        /// <summary>
        /// Built lazily by GetEnumerator and reused on every later enumeration.
        /// </summary>
        private List<Attribute> _attributes;
        private readonly BaseObject _ifcObject;
        #endregion
        #region Constructors
        public IfcAttributeCollection(BaseObject obj)
        {
            _ifcObject = obj;
        }
        #endregion

        /// <summary>
        /// Determines does IEnumerator.GetEnumerator should include attributes derived from inverse relationships.
        /// </summary>
        public bool IncludeInverseAttributes { get; set; }

        /// <summary>
        /// Returns all attributes in Attribute class array.
        /// </summary>
        public IEnumerator<Attribute> GetEnumerator()
        {
            // IncludeInverseAttributes is read only here, on the first enumeration; changing it
            // afterwards does not rebuild the cached list.
            if (_attributes == null)
                _attributes = GetAttributes(_ifcObject, IncludeInverseAttributes);
            return _attributes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private List<Attribute> GetAttributes(BaseObject source, bool bIncludeInverses)
        {
            List<Attribute> attributes = new List<Attribute>();
            // A null object, or one without a native entity, gives an empty list.
            if (source == null)
                return attributes;

            var sourceObj = source.Native;
            if (sourceObj == null)
                return attributes;

            ExpressType expressType = source.Model.XBimModel.Metadata.ExpressType(sourceObj);
            // Attributes redeclared as derived in a subtype are skipped, and inverse attributes
            // are added only when requested.
            var ifcProperties = expressType.Properties.Values.Where(p => !p.EntityAttribute.IsDerivedOverride);
            if (bIncludeInverses)
                ifcProperties = ifcProperties.Union(expressType.Inverses);

            foreach (var ifcProperty in ifcProperties)
            {
                var eName = ifcProperty.PropertyInfo.Name;
                object outValue = null;
                var outValObj = ifcProperty.PropertyInfo.GetValue(sourceObj, null);
                UnitOfMeasure unitOfMeasure = null;

                // An unset attribute whose type is not an entity gets a default. An unset nullable
                // measure struct becomes its default instance, so it reports 0 together with a
                // project unit; a string-based value type reports an empty string. Types that
                // CreateInstance cannot build, such as interfaces, throw inside the try and are
                // ignored, leaving the value null.
                if (outValObj == null)
                {
                    Type vType = ifcProperty.PropertyInfo.PropertyType;
                    Type nType = Nullable.GetUnderlyingType(vType);
                    if (nType != null)
                        vType = nType;

                    if (!typeof(IPersistEntity).IsAssignableFrom(vType))
                    {
                        try
                        {
                            var struc = Activator.CreateInstance(vType);
                            if (struc is IExpressValueType val)
                            {
                                Type valType = val.UnderlyingSystemType;
                                if (valType != null)
                                    if (valType.IsValueType)
                                        outValObj = struc;
                                    else if (valType == typeof(string))
                                        outValue = string.Empty;
                            }
                        }
                        catch { }
                    }
                }

                if (outValue == null)
                {
                    // IFC2x3 values are converted to IFC4, so that the unit lookup and value
                    // extraction below work on a single interface.
                    Xbim.Ifc4.Interfaces.IIfcValue val4 = outValObj as Xbim.Ifc4.Interfaces.IIfcValue;
                    if (val4 == null && outValObj is IfcValue val2)
                    {
                        val4 = Xbim.Ifc4.Interfaces.IfcValueHelper.ToIfc4(val2);
                    }
                    if (val4 != null)
                    {
                        unitOfMeasure = source.Project.DefaultUnits.GetDefaultProjectUnitFor(val4);
                        // Complex values are reported by their string form, and simple ones by
                        // their underlying Value.
                        if (val4 is Xbim.Common.IExpressComplexType cpx)
                            outValue = cpx.ToString();
                        else
                            outValue = val4.Value;
                    }
                }

                // Anything that is not an IFC value, such as an entity reference or a collection,
                // is returned exactly as read.
                if (outValue == null)
                    outValue = outValObj;

                attributes.Add(new Attribute() { Name = eName, Unit = unitOfMeasure, Value = outValue });
            }

            return attributes;
        }
    }
}
