/*
 * Presents one enumeration-typed attribute of a predefined IFC property set as a text-valued
 * property. The attribute is found by reflection, using the property's Name, on the set's native
 * object. Reads turn the enum into an IfcLabel holding its member name. Writes parse an IfcLabel
 * back into the enum. There is no unit.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;
using LorreVan.Internal;
using System;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using LorreVan.Units;
using System.Reflection;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.MeasureResource;

namespace LorreVan.IfcAccess
{
    /// <summary>
    /// Свойство элемента модели.
    /// </summary>
    /// <remarks>
    /// Данный класс применяется, когда свойство имеет только одно значение и это значение имеет
    /// тип предопределенного перечислимого типа IFC.
    /// </remarks>
    public sealed class StandardEnumSingleValueProperty : SimpleProperty
    {
        /// <summary>
        /// Name must equal the CLR property name on the set's native object, because both value
        /// accessors look the attribute up by that name.
        /// </summary>
        internal StandardEnumSingleValueProperty(PredefinedPropertySet owner, Enum ifc, string name)
            : base(owner, ifc)
        { Name = name; }

        /// <summary>
        /// Название свойства.
        /// </summary>
        public override string Name { get; internal set; }

        /// <summary>
        /// Значение свойства.
        /// </summary>
        public override IIfcValue Value
        {
            get
            {
                // A missing attribute yields null on read, while a write to it throws
                // ArgumentOutOfRangeException.
                PropertyInfo prop = PropertySet.Native.GetType().GetProperty(Name);
                if (prop != null)
                    return new IfcLabel(prop.GetValue(PropertySet.Native, null).ToString());
                else
                    return null;
            }
            internal set
            {
                PropertyInfo prop = PropertySet.Native.GetType().GetProperty(Name);
                if (prop != null)
                {
                    // Only an exact IfcLabel is accepted. Enum.Parse then needs the text to match
                    // a member name (case-sensitive) and throws ArgumentException otherwise.
                    if (value.GetType() != typeof(IfcLabel))
                        throw new ArgumentOutOfRangeException(string.Format("Не возможно установить у предопределенного набора свойств типа {0} свойство с именем {1} значение несовместимого типа {2}.",
                            Native.GetType().Name, Name, value.GetType()));
                    prop.SetValue(PropertySet.Native, Enum.Parse(prop.PropertyType, ((IfcLabel)value).ToString()), null);
                    // The stored native object becomes the label just written, replacing the enum
                    // value given at construction.
                    _NativeIfcObject = value;
                }
                else
                    throw new ArgumentOutOfRangeException(
                      string.Format("У предопределенного набора свойств типа {0} нет свойства с именем {1}", Native.GetType().Name, Name));
            }
        }
        
        /// <summary>
        /// Единица измерения свойства.
        /// </summary>
        public override UnitOfMeasure Unit
        {
            get { return null; }
            // Any attempt to set a unit throws, matching the getter's constant null.
            internal set { throw new InvalidOperationException(); }
        }

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return null;
        }
    }
}
