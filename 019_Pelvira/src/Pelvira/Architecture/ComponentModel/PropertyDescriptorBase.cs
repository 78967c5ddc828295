/*
 * Gives descriptors that ignore the component argument a common base, with no reset, no
 * serialization and no component type.
 */
using System;
using System.ComponentModel;

namespace Pelvira.Architecture.ComponentModel
{
    internal abstract class PropertyDescriptorBase : PropertyDescriptor
    {
        protected PropertyDescriptorBase(string propertyName)
            : base(propertyName, null)
        {
        }

        /// <summary>
        /// Passes a null component, which works for subclasses that resolve values from their own
        /// storage rather than from the component.
        /// </summary>
        public void SetValue(dynamic value)
        {
            SetValue(null, value);
        }

        public dynamic GetValue()
        {
            return GetValue(null);
        }

        public override string ToString()
        {
            return Name;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override Type ComponentType => null;

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>
        /// AttributeCollection.FromExisting rejects a null collection, so a missing base set is
        /// replaced with an empty one before the new attributes are merged in.
        /// </summary>
        protected virtual AttributeCollection ExpandBaseAttributes(Attribute[] newAttributes)
        {
            var baseAttributes = base.Attributes;
            if (baseAttributes == null)
            {
                baseAttributes = new AttributeCollection(Array.Empty<Attribute>());
            }

            return AttributeCollection.FromExisting(baseAttributes, newAttributes);
        }
    }
}
