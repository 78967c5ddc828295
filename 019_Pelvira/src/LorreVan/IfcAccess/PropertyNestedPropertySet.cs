/*
 * Presents the members of a CompositeProperty as a property set, serving lookup and enumeration
 * from the collection handed in. Removal is passed on to the owning composite, and setting single
 * values is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using LorreVan.Units;

namespace LorreVan.IfcAccess
{
    public sealed class PropertyNestedPropertySet : AbstractPropertySet
    {

        private IEnumerable<AbstractProperty> _properties;
        /// <summary>
        /// The base is built from the composite's own native object and the owner of the
        /// composite's property set, so no new IFC entity is made.
        /// </summary>
        internal PropertyNestedPropertySet(
            CompositeProperty owner, IEnumerable<AbstractProperty> propertyCollection)
            : base(owner.PropertySet.Owner, owner.Native)
        {
            _properties = propertyCollection;
            OwnerCompositeProperty = owner;
        }
        internal CompositeProperty OwnerCompositeProperty { get; private set; }
        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return null;
        }
        internal override bool TryGetProperty<T>(string propertyName, out T property)
        {
            // Returns the first entry whose name matches exactly; later entries with the same name
            // are never found.
            property = _properties.FirstOrDefault(a => a.Name == propertyName) as T;
            return property != null;
        }

        internal override AbstractProperty SetSingleValueProperty(string propertyName, IIfcValue value, UnitOfMeasure unit = null)
        {
            throw new NotSupportedException();
        }

        internal override void RemoveProperty(AbstractProperty property)
        {
            OwnerCompositeProperty.RemoveProperty(property);
        }

        public override IEnumerator<AbstractProperty> GetEnumerator()
        {
            return _properties.GetEnumerator();
        }
    }
}
