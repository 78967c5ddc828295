/*
 * Implements a property descriptor that reads and writes a named project property on the owning
 * node storage, with display metadata held in settable fields. GetValue and SetValue are sealed
 * and pass the storage's current transaction to overridable core methods, so subclasses can change
 * where values come from while every call still enters here.
 */
using System;
using System.ComponentModel;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ComponentModel
{
    internal class ArchNodePropertyDescriptor : ArchNodePropertyDescriptorBase
    {
        /// <summary>
        /// Only the name goes to the base descriptor; the storage and value type are kept here and
        /// exposed through OwnerNodeStorage and PropertyType.
        /// </summary>
        public ArchNodePropertyDescriptor(INodeStorage ownerNodeStorage, string propertyName, Type propertyType) : base(propertyName)
        {
            _ownerNodeStorage = ownerNodeStorage;
            _propertyType = propertyType;
        }

        public sealed override dynamic GetValue(object component)
        {
            return GetValueCore(component, _ownerNodeStorage.Transaction);
        }

        public sealed override void SetValue(object component, dynamic value)
        {
            SetValueCore(component, value, _ownerNodeStorage.Transaction);
        }

        /// <summary>
        /// The transaction is the one the owning storage is active in (null outside one).
        /// </summary>
        protected virtual object GetValueCore(object component, NodeStorageTransaction transaction)
        {
            // The component argument is not used: the value is looked up by this descriptor's Name
            // among the storage's project properties, so every component, including null, reads
            // the same value.
            return _ownerNodeStorage.GetPrjProperty(Name);
        }

        protected virtual void SetValueCore(object component, object value, NodeStorageTransaction transaction)
        {
            _ownerNodeStorage.SetPrjProperty(Name, value);
        }

        public override INodeStorage OwnerNodeStorage => _ownerNodeStorage;
        public override Type PropertyType => _propertyType;
        public override TypeConverter Converter => _typeConverter;

        /// <summary>
        /// Falls back to Name until SetDisplayName supplies a value; setting null brings the
        /// fallback back.
        /// </summary>
        public override string DisplayName => _displayName ?? Name;

        public override bool IsBrowsable => _isBrowsable;

        public override bool IsReadOnly => _isReadOnly;

        public override string Category => _category;

        public void SetDisplayName(string displayName)
        {
            _displayName = displayName;
        }

        public void SetIsBrowsable(bool isBrowsable)
        {
            _isBrowsable = isBrowsable;
        }

        public void SetIsReadOnly(bool isReadOnly)
        {
            _isReadOnly = isReadOnly;
        }

        public void SetCategory(string category)
        {
            _category = category;
        }

        private readonly INodeStorage _ownerNodeStorage;
        private readonly Type _propertyType;
        private readonly TypeConverter _typeConverter;
        private string _displayName;
        private bool _isReadOnly;
        private string _category;
        /// <summary>
        /// Properties start browsable and writable until SetIsBrowsable or SetIsReadOnly changes
        /// them.
        /// </summary>
        private bool _isBrowsable = true;
    }
}
