/*
 * Wraps a list of property descriptors in a type descriptor, so a property grid shows them as the
 * properties of one object.
 */
using Pelvira.AplicationServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DalmeDex.IfcWpf
{
    public class CustomTypeDescriptor : System.ComponentModel.CustomTypeDescriptor
    {
        private Dictionary<string, CustomPropertyDescriptor> m_items = new Dictionary<string, CustomPropertyDescriptor>();

        public CustomTypeDescriptor(List<CustomPropertyDescriptor> propertyDescriptors)
        {
            // Keys are the list positions as strings ("0", "1", ...), so the same descriptor or
            // two with one name can be added without a key clash.
            for (int i = 0; i < propertyDescriptors.Count; i++)
            {
                m_items.Add(i.ToString(), propertyDescriptors[i]);
            }
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// The attribute filter is ignored: every stored descriptor is returned, in a new
        /// collection on each call.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptor[] propDescriptors = m_items.Values.ToArray();
            return new PropertyDescriptorCollection(propDescriptors);
        }
    }
}
