/*
 * Wraps IFC properties that contain other values: complex properties, complex quantities, bounded
 * values, enumerated values and list values. Each subclass exposes its contents as a
 * PropertyNestedPropertySet that is built anew on every read. To remove a nested entry, a subclass
 * first lets the base class check that the entry belongs to this composite, then deletes it from
 * the matching IFC attribute.
 */
using System;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.IfcAccess
{
    /// <summary>
    /// Base class for IfcComplexProperty and IfcBoundedValue
    /// </summary>
    public abstract class CompositeProperty : AbstractProperty
    {
        internal CompositeProperty(AbstractPropertySet parentPropertySet, IPersistEntity ifc) : base(parentPropertySet, ifc)
        {
        }

        /// <summary>
        /// Untyped view of the wrapped entity; each subclass hides it with a typed Native of the
        /// same name.
        /// </summary>
        internal IPersistEntity Native => _NativeIfcObject as IPersistEntity;

        /// <summary>
        /// Nested property values container
        /// </summary>
        public abstract PropertyNestedPropertySet NestedPropertySet { get; }

        /// <summary>
        /// Only checks ownership and throws when the check fails; the overriding subclasses do the
        /// actual removal after this call returns.
        /// </summary>
        internal virtual void RemoveProperty(AbstractProperty property)
        {
            var propSet = property.PropertySet;
            // Ownership is tested by comparing the native entity of the nested set's owner with
            // this one by reference, rather than comparing wrappers, because every read of
            // NestedPropertySet builds new wrapper objects.
            if (propSet != null 
                && propSet is PropertyNestedPropertySet 
                && (propSet as PropertyNestedPropertySet).OwnerCompositeProperty.Native == Native)
                return;
            throw new ArgumentOutOfRangeException("property", $"Не возможно удалить свойство {property.ToString()}, т.к. оно не принадлежит составному свойству {Name}");
        }
    }

    internal sealed class ComplexProperty : CompositeProperty
    {
        internal ComplexProperty(PropertySet parentPropertySet, IIfcComplexProperty ifc) : base(parentPropertySet, ifc)
        {
        }

        internal new IIfcComplexProperty Native => _NativeIfcObject as IIfcComplexProperty;

        internal override void RemoveProperty(AbstractProperty property)
        {
            base.RemoveProperty(property);
            Native.HasProperties.Remove(property.Native as IIfcProperty);
        }

        /// <inheritdoc />
        public override PropertyNestedPropertySet NestedPropertySet
        {
            get
            {
                List<AbstractProperty> nestedProperties = new List<AbstractProperty>();
                // Each nested IFC property is wrapped by PropertySet.CreateAbstractPropertyFrom
                // with the outer property set as parent; entries it returns as null are skipped.
                foreach (var item in Native.HasProperties)
                {
                    AbstractProperty property = IfcAccess.PropertySet.CreateAbstractPropertyFrom(this.PropertySet as PropertySet, item);
                    if (property != null)
                        nestedProperties.Add(property);
                }
                return new PropertyNestedPropertySet(this, nestedProperties);
            }
        }

        /// <summary>
        /// Returns no entity: every constructor in these classes receives an existing IFC entity to
        /// wrap.
        /// </summary>
        protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            return null;
        }
    }

    internal sealed class ComplexQuantityProperty : CompositeProperty
    {
        internal ComplexQuantityProperty(AbstractPropertySet parentQuantitySet, IIfcPhysicalComplexQuantity ifc) : base(parentQuantitySet, ifc)
        {
        }

        internal new IIfcPhysicalComplexQuantity Native => _NativeIfcObject as IIfcPhysicalComplexQuantity;

        protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            return null;
        }

        internal override void RemoveProperty(AbstractProperty property)
        {
            base.RemoveProperty(property);
            Native.HasQuantities.Remove((property.Native as IIfcPhysicalQuantity));
        }

        /// <inheritdoc />
        public override PropertyNestedPropertySet NestedPropertySet
        {
            get
            {
                List<AbstractProperty> nestedProperties = new List<AbstractProperty>();
                foreach (var item in Native.HasQuantities)
                {
                    // Same pattern as for complex properties, but each nested quantity is wrapped
                    // by the quantity set's factory.
                    AbstractProperty property = QuantitySet.CreateAbstractPropertyFrom(this.PropertySet as QuantitySet, item);
                    if (property != null)
                        nestedProperties.Add(property);
                }
                return new PropertyNestedPropertySet(this, nestedProperties);
            }
        }
    }

    internal sealed class BoundedValueProperty : CompositeProperty
    {
        internal BoundedValueProperty(PropertySet parentPropertySet, IIfcPropertyBoundedValue ifc) : base(parentPropertySet, ifc)
        {
        }

        internal new IIfcPropertyBoundedValue Native => _NativeIfcObject as IIfcPropertyBoundedValue;

        internal override void RemoveProperty(AbstractProperty property)
        {
            base.RemoveProperty(property);

            // The two bounds are checked independently with object.Equals, so a removed value that
            // matches both bounds clears both.
            if (object.Equals(property.Native, Native.UpperBoundValue))
                Native.UpperBoundValue = null;
            if (object.Equals(property.Native, Native.LowerBoundValue))
                Native.LowerBoundValue = null;
        }

        /// <inheritdoc />
        public override PropertyNestedPropertySet NestedPropertySet
        {
            get
            {
                List<AbstractProperty> nestedProperties = new List<AbstractProperty>();
                var upper = Native.UpperBoundValue;
                var lower = Native.LowerBoundValue;
                // The upper bound comes first, and a null bound is left out, so the nested set
                // holds zero, one or two values.
                if (upper != null)
                    nestedProperties.Add(new RawValueProperty(this.PropertySet, upper, "Upper Boundary"));
                if (lower != null)
                    nestedProperties.Add(new RawValueProperty(this.PropertySet, lower, "Lower Boundary"));

                return new PropertyNestedPropertySet(this, nestedProperties);
            }
        }

        protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            return null;
        }
    }

    internal sealed class EnumeratedValueProperty : CompositeProperty
    {
        internal EnumeratedValueProperty(PropertySet parentPropertySet, IIfcPropertyEnumeratedValue ifc) : base(parentPropertySet, ifc)
        {
        }

        internal new IIfcPropertyEnumeratedValue Native => _NativeIfcObject as IIfcPropertyEnumeratedValue;

        internal override void RemoveProperty(AbstractProperty property)
        {
            base.RemoveProperty(property);
            // Removal goes through the IFC collection's Remove, with the nested wrapper's native
            // object taken as IIfcValue.
            Native.EnumerationValues.Remove(property.Native as IIfcValue);
        }

        /// <inheritdoc />
        public override PropertyNestedPropertySet NestedPropertySet
        {
            get
            {
                List<AbstractProperty> nestedProperties = new List<AbstractProperty>();
                // One RawValueProperty per value, all named "value"; repeated values give repeated
                // entries.
                foreach (var item in Native.EnumerationValues)
                    nestedProperties.Add(new RawValueProperty(this.PropertySet, item, "value"));

                return new PropertyNestedPropertySet(this, nestedProperties);
            }
        }

        protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            return null;
        }
    }

    internal sealed class ListValueProperty : CompositeProperty
    {
        internal ListValueProperty(PropertySet parentPropertySet, IIfcPropertyListValue ifc) : base(parentPropertySet, ifc)
        {
        }

        internal new IIfcPropertyListValue Native => _NativeIfcObject as IIfcPropertyListValue;

        internal override void RemoveProperty(AbstractProperty property)
        {
            base.RemoveProperty(property);
            Native.ListValues.Remove(property.Native as IIfcValue);
        }

        /// <inheritdoc />
        public override PropertyNestedPropertySet NestedPropertySet
        {
            get
            {
                List<AbstractProperty> nestedProperties = new List<AbstractProperty>();
                // List values are wrapped the same way as enumerated values, in list order.
                foreach (var item in Native.ListValues)
                    nestedProperties.Add(new RawValueProperty(this.PropertySet, item, "value"));

                return new PropertyNestedPropertySet(this, nestedProperties);
            }
        }

        protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            return null;
        }
    }
}
