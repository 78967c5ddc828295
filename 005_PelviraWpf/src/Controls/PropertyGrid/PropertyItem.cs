using System;
using System.ComponentModel;
using System.Windows;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
    /// <summary>
    /// The row of one property in the property tree: the property's descriptor and its type.
    /// </summary>
    public class PropertyItem : PropertyItemBase
    {
        public static readonly DependencyProperty PropertyDescriptorProperty = DependencyProperty.Register("PropertyDescriptor",
            typeof(PropertyDescriptor), typeof(PropertyItem), new FrameworkPropertyMetadata(null));

        public PropertyDescriptor PropertyDescriptor
        {
            get { return (PropertyDescriptor)GetValue(PropertyDescriptorProperty); }
            set { SetValue(PropertyDescriptorProperty, value); }
        }

        /// <summary>The type of the property's values (none without a descriptor).</summary>
        public Type PropertyType
        {
            get { return PropertyDescriptor == null ? null : PropertyDescriptor.PropertyType; }
        }
    }
}
