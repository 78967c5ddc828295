/*
 * Exposes one IfcProperty as a read-only dynamic property. The category is a property-set name
 * built from the source's category and index. The internal name is that set name joined with the
 * IFC property name, then passed through getSafeName. Subclasses change only the display text by
 * overriding DisplayNameCore, and AddDisplayNamePrefix can prepend "Ifc" to it.
 */
namespace Pelvira.Architecture.Ifc.Tools
{
    using System;
    using Pelvira.Architecture.Persistance;

    internal class IfcDynamicProperty : McDynamicProperty
    {
        #region Fields

        protected readonly string _ifcPropertyName; // Имя свойства IFC
        private readonly string _systemName; // Имя _свойства_, используемое при сериализации
        private readonly string _propertySetName;

        private readonly object _value;

        #endregion Fields

        public IfcDynamicProperty(IfcProperty ifcProperty)
        {
            // With a null argument every field stays null.
            if (ifcProperty != null)
            {
                _propertySetName = ArchNodeIfcPropertyDescriptor.CreateIfcPropertySetName(ifcProperty.Category, ifcProperty.CategoryIndex);
                _ifcPropertyName = ifcProperty.Name ?? string.Empty;
                _systemName = ArchNodeIfcPropertyDescriptor.CreateProjectNameForAnIfcProperty(_propertySetName, _ifcPropertyName);
                // Sanitised after composition, so Name can differ from the raw set-plus-property
                // combination.
                _systemName = McPropertyCommandProxy.getSafeName(_systemName);
                // A null value is stored as an empty string, so PropertyType then reports string.
                _value = ifcProperty.Value ?? string.Empty;
            }
        }

        #region Public

        public bool AddDisplayNamePrefix
        {
            get;
            set;
        }

        #endregion Public

        #region Overrides of McDynamicProperty

        public override string Name
        {
            get { return _systemName; }
        }

        public sealed override string DisplayName
        {
            get
            {
                if (AddDisplayNamePrefix)
                    return string.Format("{0}{1}", "Ifc", DisplayNameCore);
                return DisplayNameCore;
            }
        }

        public override Type PropertyType
        {
            // Reports the runtime type of the stored value, not a declared type.
            get { return _value.GetType(); }
        }

        public override string Category
        {
            get { return _propertySetName; }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        protected virtual string DisplayNameCore
        {
            get { return _ifcPropertyName; }
        }

        public override object GetValue()
        {
            return _value;
        }

        public override string ToString()
        {
            // Produces "{property set}.{IFC property name}", using the raw name rather than the
            // sanitised Name.
            return string.Format("{0}.{1}", Category, _ifcPropertyName);
        }

        #endregion Overrides
    }
}
