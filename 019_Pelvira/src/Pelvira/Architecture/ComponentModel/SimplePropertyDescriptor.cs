/*
 * A property descriptor that stores its own value instead of reading it from a component. GetValue
 * and SetValue ignore the component argument and read and write the stored field, so every
 * component sees one shared value. PropertyType comes from the runtime type of the initial value.
 * The descriptor is browsable until SetIsBrowsable changes it.
 */
using System;
using System.ComponentModel;

namespace Pelvira.Architecture.ComponentModel
{
    internal class SimplePropertyDescriptor : PropertyDescriptorBase
    {
        private bool _isReadOnly;
        private string _propertyCategory;
        private string _displayName;
        private Type _propertyType;
        private object _value;
        private bool _isBrowsable = true;

        public SimplePropertyDescriptor(string name, string category, string displayName, bool isReadOnly, object value)
            : base(name)
        {
            _isReadOnly = isReadOnly;
            _propertyCategory = category;
            _displayName = displayName;
            _value = value;

            if (value != null)
            {
                // An initial value of 5 gives typeof(int). A null value leaves PropertyType null.
                // A later SetValue("x") does not change PropertyType, so it stays int.
                _propertyType = value.GetType();
            }
        }

        #region PropertyDescriptor Overrides

        public override bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        public override string Category
        {
            get { return _propertyCategory; }
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public override Type PropertyType
        {
            get
            {
                return _propertyType;
            }
        }

        public override bool IsBrowsable
        {
            get { return _isBrowsable; }
        }

        
        public override object GetValue(object component)
        {
            // The component is ignored, so any object passed here gets the same stored value.
            return _value;
        }

        public override void SetValue(object component, object value)
        {
            _value = value;
        }

        #endregion

        public void SetIsBrowsable(bool isBrowsable)
        {
            _isBrowsable = isBrowsable;
        }


    }
}
