using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelvira.Architecture.ComponentModel
{
    /// <summary>
    /// A type descriptor made of the property descriptors added to it, one a name (a later one
    /// replaces an earlier one of its name), in the order they were added; the property grid shows
    /// the browsable ones.
    /// </summary>
    internal class EditableTypeDescriptor : CustomTypeDescriptor
    {
        protected readonly Dictionary<string, PropertyDescriptor> _Items = new Dictionary<string, PropertyDescriptor>();

        public void AddProperty(PropertyDescriptor property)
        {
            _Items[property.Name] = property;
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return new PropertyDescriptorCollection(_Items.Values.ToArray());
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return new PropertyDescriptorCollection(_Items.Values.Where(property => property.IsBrowsable).ToArray());
        }

        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
