/*
 * Wraps an IIfcPropertySet and exposes its HasProperties as typed property wrappers.
 * CreateAbstractPropertyFrom maps each IFC property kind to its wrapper class, and lookup and
 * enumeration both depend on it. PropertyEnumerator builds wrappers lazily as it walks a native
 * collection, and it also serves ComplexProperty, attaching the nested members to the containing
 * PropertySet. SetSingleValueProperty updates a single-value property with a matching name or
 * appends a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using LorreVan.Internal;
using LorreVan.Units;

namespace LorreVan.IfcAccess
{        
    /// <summary>
    /// Набор произвольных свойств
    /// </summary>
    public sealed class PropertySet : AbstractPropertySet
    {
        internal PropertySet(BaseObjectDefinition parentObject, string propertySetName) : base(parentObject, propertySetName) {
            try
            {
            }
            finally
            {
                FinishObjectChange();
            }                                
        }
        internal PropertySet(BaseObjectDefinition parentObject, IIfcPropertySet ifc) : base(parentObject, ifc) { }

        internal IIfcPropertySet Native
        {
            get
            {
                return _NativeIfcObject as IIfcPropertySet;
            }
        }
        /// <summary>
        /// Name is optional in IFC, so an unset name is returned as null.
        /// </summary>
        public override string Name
        {
            get
            {
                var name = Native.Name;
                return name.HasValue ? (string)name.Value : null;
            }
        }

        /// <summary>
        /// The factory is given an empty initializer, so the new IfcPropertySet starts with no name
        /// and no properties.
        /// </summary>
        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.PropertySet(ifc => { });
        }

        /// <summary>
        /// No match passes null, and the method returns false. A match whose wrapper is not a T
        /// also returns false, for example asking for a SingleValueProperty when the name holds a
        /// list value.
        /// </summary>
        internal override bool TryGetProperty<T>(string propertyName, out T property)
        {
            var proprty = Native.HasProperties.FirstOrDefault(a => a.Name == propertyName);
            property = CreateAbstractPropertyFrom(this, proprty) as T;
            return property != null;
        }

        /// <summary>
        /// The kinds are tested in a fixed order (single, table, reference, list, enumerated,
        /// bounded, complex). Any other kind, or a null argument, returns null.
        /// </summary>
        internal static AbstractProperty CreateAbstractPropertyFrom(PropertySet propertySet, IIfcProperty property)
        {
            if (property == null || propertySet == null) return null;
            var spPro = property as IIfcPropertySingleValue;
            if(spPro != null)
            {
                return new SingleValueProperty(propertySet, spPro);
            }
            var trPro = property as IIfcPropertyTableValue;
            if(trPro != null)
            {
                return new TableValueProperty(propertySet, trPro);
            }
            var rePro = property as IIfcPropertyReferenceValue;
            if (rePro != null)
            {
                return new ReferenceValueProperty(propertySet, rePro);
            }
            var liPro = property as IIfcPropertyListValue;
            if (liPro != null)
            {
                return new ListValueProperty(propertySet, liPro);
            }
            var enPro = property as IIfcPropertyEnumeratedValue;
            if (enPro != null)
            {
                return new EnumeratedValueProperty(propertySet, enPro);
            }
            var boPro = property as IIfcPropertyBoundedValue;
            if (boPro != null)
            {
                return new BoundedValueProperty(propertySet, boPro);
            }
            var comPro = property as IIfcComplexProperty;
            if(comPro != null)
            {
                return new ComplexProperty(propertySet, comPro);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Задает значение одиночного значения property с именем propertyName.
        /// Если одиночное свойство с данным именем не существует, то оно будет создано.
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <param name="value">Значение свойства</param>
        /// <param name="unit">Единица измерения, в которой задается свойство; если не задана, то используется единица измерения в медели</param>
        /// <returns>Созданный или уже существовавший объект типа SingleValueProperty</returns>
        internal override AbstractProperty SetSingleValueProperty(string propertyName, IIfcValue value, UnitOfMeasure unit = null)
        {
            SingleValueProperty singlePropertyForName;                        
            
            // The lookup asks for a SingleValueProperty, so a name already held by another kind of
            // property fails here and gets a second property with the same name.
            if(TryGetProperty(propertyName, out singlePropertyForName))
            {
                // Updating in place keeps the existing property object and any unit it already
                // has.
                singlePropertyForName.Native.NominalValue = value;
            }
            else
            {
                var prop = LorreVan.Internal.IfcCreator.PropertySingleValue(
                    Model, propertyName, value, null);
                Native.HasProperties.Add(prop);
                singlePropertyForName = new SingleValueProperty(this, prop);
            }
            // A unit is written only when one is given and it is not among the project default
            // units; otherwise the property's current unit is kept.
            if (unit != null && !Owner.Project.DefaultUnits.Contains(unit))
                singlePropertyForName.Native.Unit = unit.Native;
            return singlePropertyForName;
        }

        /// <summary>
        /// Removes the wrapper's native object from HasProperties. A wrapper whose native object is
        /// not an IIfcProperty casts to null.
        /// </summary>
        internal override void RemoveProperty(AbstractProperty property)
        {
            Native.HasProperties.Remove(property.Native as IIfcProperty);
        }
        public override IEnumerator<AbstractProperty> GetEnumerator()
        {
            return new PropertyEnumerator(this);
        }
    }
    /// <summary>
    /// Forwards MoveNext, Reset and Dispose to the native enumerator. Current creates a new wrapper
    /// on every read, so two reads of the same position give different objects, and it returns null
    /// for kinds CreateAbstractPropertyFrom does not handle.
    /// </summary>
    internal class PropertyEnumerator : IEnumerator<AbstractProperty>
    {
        private readonly IEnumerator<IIfcProperty> _enumerator;
        private readonly Root _owner;

        public PropertyEnumerator(PropertySet owner)
        {
            _enumerator = owner.Native.HasProperties.GetEnumerator();
            _owner = owner;
        }
        public PropertyEnumerator(ComplexProperty owner)
        {
            _enumerator = owner.Native.HasProperties.GetEnumerator();
            _owner = owner;
        }

        public AbstractProperty Current
        {
            get
            {
                if (_owner is PropertySet)
                    return PropertySet.CreateAbstractPropertyFrom(
                        _owner as PropertySet, _enumerator.Current);
                // The members of a complex property are wrapped against its containing
                // PropertySet, not against the complex property itself.
                if (_owner is ComplexProperty)
                    return PropertySet.CreateAbstractPropertyFrom(
                        (_owner as ComplexProperty).PropertySet as PropertySet, _enumerator.Current);
                throw new InvalidOperationException(
                    string.Format("Родитель PropertyEnumerator'а имеет неверный тип {0}.", _owner.GetType()));
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }
        public void Dispose()
        {
            _enumerator.Dispose();
        }

        public void Reset()
        {
            _enumerator.Reset();
        }

        public bool MoveNext()
        {
            return _enumerator.MoveNext();
        }
    }
}
