using System;
using System.Text;
using Pelvira.AplicationServices;
using Pelvira;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    /// <summary>
    /// A property with category being its IFC property set, display name being its IFC name and value being its property's value.
    /// </summary>
    public class IfcDynamicProperty : McDynamicProperty
    {
        protected readonly string _ifcPropertyName;
        private readonly string _systemName, _propertySetName;

        public IfcDynamicProperty(string name, string category, object value)
            : this(name, category, -1, value)
        {
        }

        private bool _isBrowsable = true;
        private object _value;
        /// <summary>
        /// _propertySetName must be set before _systemName, which is built from it. For example,
        /// name "FireRating", category "Pset_WallCommon" and index 1 give Category
        /// "Pset_WallCommon2", Name "IfcPsetWallCommon2FireRating" and DisplayName "IfcFireRating".
        /// </summary>
        public IfcDynamicProperty(string name, string category, int categoryIndex, object value)
        {
            IfcCategory = category;
            IfcCategoryIndex = categoryIndex;
            _propertySetName = IfcPropertyTools.CreateIfcPropertySetName(category, categoryIndex);
            // A null name becomes empty, so the name-building steps and the localization lookup
            // never receive null.
            _ifcPropertyName = name ?? string.Empty;
            _systemName = IfcPropertyTools.CreateProjectNameForAnIfcProperty(_propertySetName, _ifcPropertyName);
            _systemName = IfcPropertyTools.GetSafeName(_systemName);
            // A null value becomes an empty string, so PropertyType reports string.
            _value = value ?? string.Empty;
        }

        /// <summary>The property of an IFC property: its name, set, set index and value.</summary>
        public IfcDynamicProperty(IfcProperty property)
            : this(property.Name, property.Category, property.CategoryIndex, property.Value)
        {
        }

        /// <summary>Whether the display name begins with the IFC prefix (it does unless told otherwise).</summary>
        public bool ShowDisplayNamePrefix { get; set; } = true;

        public string IfcCategory { get; private set; } // IFC property set

        public int IfcCategoryIndex { get; private set; } // IFC category index in a property set

        public string IfcPropertyName => _ifcPropertyName; // IFC property name

        /// <summary>
        /// This has only letters and digits, and it does not change when the display name is
        /// localized.
        /// </summary>
        public override string Name => _systemName; // permanent property identifier

        public override string DisplayName
        {
            get { return ShowDisplayNamePrefix ? IfcPropertyTools.IfcPropertyNamePrefix + DisplayNameWithoutPrefix : DisplayNameWithoutPrefix; }
        }

        public override Type PropertyType => _value?.GetType() ?? typeof(string); // value type

        public override string Category => _propertySetName;

        public override bool IsReadOnly => true;

        public override bool IsBrowsable => _isBrowsable;

        internal object GetSerializedValue()
        {
            return _value;
        }

        public virtual string DisplayNameWithoutPrefix => _ifcPropertyName;

        public override object GetValue()
        {
            return _value;
        }

        public override bool SetValue(object value)
        {
            _value = value;
            // a self-check is intentionally neglected because bad property is of no use
            return true;
        }

        public void SetIsBrowsable(bool isBrowsable)
        {
            _isBrowsable = isBrowsable;
        }

        public override string ToString()
        {
            return $"{Category}.{_ifcPropertyName}";
        }
    }

    /// <summary>
    /// Uses the raw IFC property name as a resource key.
    /// </summary>
    internal class LocalizableIfcDynamicProperty : IfcDynamicProperty
    {
        public LocalizableIfcDynamicProperty(string name, string category, int categoryIndex, object value) 
            : base(name, category, categoryIndex, value)
        {
        }

        public LocalizableIfcDynamicProperty(IfcProperty property)
            : base(property)
        {
        }

        public override string DisplayNameWithoutPrefix
        {
            get
            {
                var localizedName = IfcViewerResources.ResourceManager.GetString(base.DisplayNameWithoutPrefix, McContext.GetCulture());
                // GetString returns null when there is no entry, so the unlocalized name is shown
                // instead.
                return localizedName ?? base.DisplayNameWithoutPrefix;
            }
        }
    }
}
