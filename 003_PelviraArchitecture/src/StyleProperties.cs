/*
 * Presents a style's stored values as PropertyGrid descriptors. StylePropertyCollection reads the
 * names on the style's node repository, wraps each value as a StyleProperty and merges in
 * read-only clones from the parent chain. Adding or removing a property also updates the style's
 * first object node and every nested style. Converters give string and int properties a drop-down
 * of standard values read from a temporary entity for the style, and
 * MaterialLayerCollectionProperty stores a collection node's id while showing the node itself. The
 * decorator refreshes dependent objects after each set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
    #region StylePropertyCollection

    /// <summary>
    /// Коллекция свойств стиля
    /// </summary>
    internal sealed class StylePropertyCollection : IStylePropertyCollection, IEnumerable<StyleProperty>
    {
        private readonly StyleNode _style;

        public StylePropertyCollection(StyleNode style)
        {
            _style = style;
        }

        /// <summary>
        /// Null values are ignored. The descriptor type comes from the value's runtime type, so an
        /// enum value gets an int-typed descriptor, and an empty name gives no descriptor and
        /// nothing is stored.
        /// </summary>
        public void Add(string propertyName, object value)
        {
            if (value == null)
                return;

            var property = WrapStyleProperty(propertyName, value.GetType());
            if (property == null)
                return;

            property.SetValue(value);
            // The storing step comes first, then object nodes of this style and of all nested
            // styles are switched over to the new property.
            InitStyleObjProperties(_style, propertyName, PropertyInitAction.Add);
        }

        public void Remove(string propertyName)
        {
            // Only this style's own stored value is removed. A value of the same name on a parent
            // style still shows through Items and GetProperty.
            _style.NodeRepository.RemovePrjProperty(propertyName);
            InitStyleObjProperties(_style, propertyName, PropertyInitAction.Remove);
        }

        public bool Has(string propertyName)
        {
            // Has also counts inherited values, while HasOwn looks only at this style's
            // repository.
            return Items.Any(p => p.Name == propertyName);
        }

        public bool HasOwn(string propertyName)
        {
            return GetOwnPropertiesOf().Any(p => p.Name == propertyName);
        }

        /// <summary>
        /// Values not stored on this style are looked up through the whole parent chain, as Items
        /// lists them.
        /// </summary>
        public StyleProperty GetProperty(string propertyName)
        {
            // An own value always wins. Otherwise the parent's GetProperty repeats the search one
            // level up. For example, if only the grandparent stores "width", the parent returns a
            // clone and this style clones it again; the clone keeps the grandparent's name as its
            // category.
            var property = GetOwnProperty(propertyName);
            if (property != null)
                return property;

            var parentStyle = _style.ParentStyle;
            if (parentStyle != null)
            {
                var parentProperties = parentStyle.StyleProperties;
                if (parentProperties != null)
                {
                    property = parentProperties.GetProperty(propertyName);
                    if (property != null)
                        return property.CloneAsInhereted();
                }
            }
            return null;
        }

        public IEnumerator<StyleProperty> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IEnumerable<StyleProperty> Items
        {
            get
            {
                // Rebuilt on every enumeration. Own properties come first, and then each parent
                // item whose name is not yet present, so an own value hides an inherited one of
                // the same name. The parent's enumeration already contains its own ancestors, so
                // the whole chain is covered.
                var items = new List<StyleProperty>();
                foreach (var property in GetOwnPropertiesOf())
                {
                    AddToItemsCash(items, property);
                }

                var parentStyle = _style.ParentStyle;
                if (parentStyle != null)
                {
                    foreach (var property in parentStyle.StyleProperties)
                    {
                        if (items.Any(p => p.Name == property.Name))
                            continue;

                        // Items from the parent's own store come back editable and are cloned as
                        // inherited. Items the parent already inherited are read-only clones and
                        // are added as they are.
                        if (property.IsInhereted)
                            AddToItemsCash(items, property);
                        else
                            AddToItemsCash(items, property.CloneAsInhereted());
                    }
                }
                return items;
            }
        }

        private void AddToItemsCash(List<StyleProperty> items, StyleProperty property)
        {
            items.Add(property);
        }

        private IEnumerable<StyleProperty> GetOwnPropertiesOf()
        {
            var repository = _style.NodeRepository;
            // Names listed in StyleNode.PrjNodeProperties are skipped, and names whose value is
            // null are dropped by GetOwnProperty. The query is deferred, so the repository is read
            // again each time the result is enumerated.
            return repository.GetPrjPropertyNames()
                .Where(name => !StyleNode.PrjNodeProperties.Contains(name))
                .Select(propertyName => GetOwnProperty(propertyName))
                .Where(p => p != null);
        }

        private StyleProperty GetOwnProperty(string propertyName)
        {
            // A null value means the style does not store this name itself.
            var value = _style.NodeRepository.GetPrjProperty(propertyName);
            if (value != null)
                return WrapStyleProperty(propertyName, value.GetType());
            return null;
        }

        private StyleProperty WrapStyleProperty(string propertyName, Type propertyType)
        {
            if (string.IsNullOrEmpty(propertyName))
                return null;

            StyleProperty property;
            switch (propertyName)
            {
                // This name always gets the dedicated material descriptor, whatever the stored
                // type. It is bound to the material group of the style's category and receives no
                // localized name here.
                case "material_layers_id":
                    return new MaterialLayerCollectionProperty(propertyName, _style, _style.Project.MaterialManager.Groups[_style.Category]);
                // Template is shown read-only, and template_id is stored but hidden from the grid.
                // Both return early, so they get no converter and no localized name.
                case "Template":
                    property = new StyleProperty(_style, propertyName, propertyType);
                    property.SetIsReadOnly(true);
                    return property;
                case "template_id":
                    property = new StyleProperty(_style, propertyName, propertyType);
                    property.SetIsBrowsable(false);
                    return property;
            }

            // Enum values are described as int so that the int converter can map them to and from
            // their display strings.
            if (typeof(Enum).IsAssignableFrom(propertyType))
                propertyType = typeof(int);

            StringStandardValuesTypeConverter converter = null;
            // A temporary entity is obtained each time a property is wrapped, which happens for
            // every property on every enumeration. Without an entity no converter is attached, and
            // the descriptor falls back to its base converter.
            var tempDbEntity = CreateTempDbEntityFor(_style);
            if (tempDbEntity != null)
            {
                // Only string and int types, after the enum mapping, get a standard-values
                // converter. Any other type keeps the base converter.
                if (propertyType == typeof(string))
                {
                    converter = new StringStandardValuesTypeConverter(propertyName, tempDbEntity);
                }
                else if (propertyType == typeof(int))
                {
                    var projectAdapter = ArchitectAdapter.GetProjectAdapter(tempDbEntity.Entity, null);
                    converter = new IntStandardValuesTypeConverter(propertyName, tempDbEntity, projectAdapter);
                }
            }

            var styleProperty = new StyleProperty(_style, propertyName, propertyType, converter);
            // The default name stays unless the solution has a localizer that knows this property
            // name.
            InitStylePropertyDisplayName(styleProperty);
            return styleProperty;
        }

        private McDbEntity CreateTempDbEntityFor(StyleNode style)
        {
            var provider = new DefaultDbEntityByStyleProvider(style);
            var dbEntity = provider.GetDbEntity();
            return dbEntity;
        }

        private void InitStylePropertyDisplayName(StyleProperty styleProperty)
        {
            var localizer = _style.Solution.PropertyNamesLocalizer;
            if (localizer != null)
            {
                var displayName = localizer.GetPropertyDisplayName(styleProperty.Name);
                if (displayName != null)
                    styleProperty.SetDisplayName(displayName);
            }
        }

        #region Init style object props

        private enum PropertyInitAction
        {
            Add, Remove
        }

        /// <summary>
        /// Only styles backed by McPrjNodeRepository are changed directly. On Add, their first
        /// object node switches the property to style-only sync with a source built as name@style,
        /// for example "width" becomes "width@style", and is scheduled for an update. On Remove,
        /// the object's own value is cleared.
        /// </summary>
        private static void InitStyleObjProperties(StyleNode style, string propertyName, PropertyInitAction action)
        {
            var prjObjRep = style.NodeRepository as McPrjNodeRepository;
            if (prjObjRep  != null)
            {
                var baseObjectNode = prjObjRep.Node.GetFirstObjectNode(0);
                if (baseObjectNode != null)
                {
                    switch (action)
                    {
                        case PropertyInitAction.Add:
                            baseObjectNode.SetPropertyMode(propertyName, Projects.McObjNode.PropertySyncType.StyleOnly, string.Format("{0}@{1}", propertyName, "style"));
                            baseObjectNode.ScheduleUpdateObject();
                            break;
                        case PropertyInitAction.Remove:
                            baseObjectNode.ObjectProperties[propertyName] = null;
                            break;
                        default:
                            // With only two enum members, this branch is reached only by casting
                            // an out-of-range value to PropertyInitAction.
                            throw new ArgumentOutOfRangeException("action");
                    }  
                }
                else
                {
                    // A style with no object node yet is flagged with NeedPropertiesSetup instead
                    // of being changed now.
                    style.NeedPropertiesSetup = true;
                }
            }

            // Recurses into nested styles whatever this style's repository type is, so every
            // StyleNode below gets the same action.
            foreach (StyleNode innerStyle in style.Styles.OfType<StyleNode>())
            {
                InitStyleObjProperties(innerStyle, propertyName, action);
            }
        }

        #endregion

        #region Converters

        /// <summary>
        /// Offers a drop-down of standard string values read from the temporary entity's property
        /// of the same name. The values are loaded on the first call that needs them, not in the
        /// constructor.
        /// </summary>
        private class StringStandardValuesTypeConverter : TypeConverter
        {
            protected bool _IsInitialized;
            protected readonly McEntity _Entity;
            protected readonly string _PropertyName;

            private bool _standardValuesSupported;
            private StandardValuesCollection _standardValues;

            public StringStandardValuesTypeConverter(string propertyName, McDbEntity tempDbEntity)
            {
                _Entity = tempDbEntity == null ? null : tempDbEntity.Entity;
                _PropertyName = propertyName;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                InitConverter();
                return _standardValuesSupported;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                InitConverter();
                return _standardValues;
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof (string))
                    return true;
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                InitConverter();
                // Strings pass through unchanged. Other values are handed to the base
                // TypeConverter.
                if (value is string)
                    return (string)value;
                return base.ConvertFrom(context, culture, value);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof (string))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                InitConverter();
                if (destinationType == typeof (string) && value is string)
                    return (string) value;
                return base.ConvertTo(context, culture, value, destinationType);
            }

            protected virtual void InitConverter()
            {
                if (_IsInitialized)
                    return;

                // The flag is set before loading, so if loading throws, later calls do not try
                // again.
                _IsInitialized = true;
                var standardValues = GetPropertyStandardValuesStrings(_PropertyName, _Entity.DbEntity);
                // A missing or empty list leaves standard values unsupported, so the grid shows a
                // plain text field.
                if (standardValues!= null && standardValues.Any())
                {
                    _standardValuesSupported = true;
                    _standardValues = new StandardValuesCollection(standardValues);
                }
                else
                {
                    _standardValuesSupported = false;
                }
            }

            /// <summary>
            /// String standard values are preferred. Only when they are null or empty does it fall
            /// back to the general standard values, keeping just the strings among them. A null
            /// entity gives null, and a missing property gives an empty list.
            /// </summary>
            protected List<string> GetPropertyStandardValuesStrings(string propertyName, McDbEntity dbEntity)
            {
                if (dbEntity == null)
                    return null;

                var standardValues = new List<string>();
                McProperty property = dbEntity.ObjectProperties.GetProperty(propertyName);
                if (property != null)
                {
                    standardValues = property.GetStandardStringValues();
                    if (standardValues == null || standardValues.IsEmpty())
                    {
                        var variants = property.GetStandardValues();
                        if (variants != null)
                        {
                            if (standardValues == null)
                                standardValues = new List<string>();
                            foreach (var item in variants)
                            {
                                if (item is string)
                                    standardValues.Add((string)item); //not added if item==null
                            }
                        }
                    }
                }
                return standardValues;
            }
        }

        /// <summary>
        /// Shows an int or int-backed enum property by its standard display strings. It writes each
        /// candidate string into the temporary entity, reads the raw value back through the project
        /// adapter, and records the pair both ways. For example, if writing "A" makes the adapter
        /// report 2, then 2 is shown as "A" and "A" converts back to 2.
        /// </summary>
        private class IntStandardValuesTypeConverter : StringStandardValuesTypeConverter
        {
            private readonly ArchNodeBaseProjectAdapter _projectAdapter;

            private Dictionary<int, string> _intToStringMap;
            private Dictionary<string, int> _stringToIntMap;

            public IntStandardValuesTypeConverter(string propertyName, McDbEntity tempDbEntity, ArchNodeBaseProjectAdapter projectAdapter)
                : base(propertyName, tempDbEntity)
            {
                _projectAdapter = projectAdapter;
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                InitConverter();

                // Strings without a mapping, and any input when no maps were built, fall through
                // to the base, which returns strings unchanged.
                if (value is string && _stringToIntMap != null)
                {
                    var stringValue = (string) value;
                    int intValue;
                    if (_stringToIntMap.TryGetValue(stringValue, out intValue))
                    {
                        return intValue;
                    }
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                InitConverter();

                // An int with no mapped string falls back to the base conversion.
                if ((destinationType == typeof(string)) && (value is int) && _intToStringMap != null)
                {
                    var intValue = (int) value;
                    string stringValue;
                    if (_intToStringMap.TryGetValue(intValue, out stringValue))
                    {
                        return stringValue;
                    }
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }

            protected override void InitConverter()
            {
                // This guard is needed because base.InitConverter sets _IsInitialized.
                // GetStandardValuesSupported below calls this override again, and the guard makes
                // that call return at once.
                if (_IsInitialized) return;

                base.InitConverter();
                if (GetStandardValuesSupported())
                {
                    var standardValues = GetStandardValues();
                    if (standardValues != null)
                    {
                        _intToStringMap = new Dictionary<int, string>();
                        _stringToIntMap = new Dictionary<string, int>();

                        var entity = new DbEntityArchAdapter(_Entity.DbEntity);
                        foreach (var stringValue in standardValues.OfType<string>())
                        {
                            // Each candidate overwrites the property on the temporary entity, so
                            // afterwards the property holds the last candidate written.
                            _Entity.DbEntity.ObjectProperties[_PropertyName] = stringValue;
                            var rawValue = _projectAdapter.GetEntityProperty(entity, _PropertyName);

                            if (rawValue == null)
                                continue;

                            int value;
                            // Only int-backed enums and plain ints are mapped, and other raw
                            // values skip the candidate. Later pairs overwrite earlier ones, so if
                            // two strings give the same int, that int shows as the last string
                            // while both strings still convert to it.
                            if (rawValue is Enum && Enum.GetUnderlyingType(rawValue.GetType()) == typeof(int))
                            {
                                value = (int) rawValue;
                            }
                            else if (rawValue is int)
                            {
                                value = (int) rawValue;
                            }
                            else
                            {
                                continue;
                            }
                            _intToStringMap[value] = stringValue;
                            _stringToIntMap[stringValue] = value;
                        }
                    }
                }
            }
        }

        #endregion
    }

    #endregion //StylePropertyCollection

    #region Класс стилевых свойства для представления в PropertyGrid

    /// <summary>
    /// Descriptor for one value stored on a style, grouped in the grid under the owning style's
    /// name. An inherited clone is read-only and keeps its original owner and category, so
    /// inherited values appear under the style that defines them.
    /// </summary>
    internal class StyleProperty : ArchNodePropertyDescriptor
    {
        #region Члены данных экземпляра

        private readonly string _ownerStyleName;
        private readonly StyleNode _ownerStyle;

        private bool _isInhereted;
        readonly TypeConverter _typeConverter;

        #endregion //Члены данных экземпляра

        #region Конструкторы экземпляра

        public StyleProperty(StyleNode style, string propertyName, Type propertyType)
            : base(style.NodeRepository, propertyName, propertyType)
        {
            _ownerStyle = style;
            // The name is copied once here, so renaming the style later does not change the
            // category of descriptors that already exist.
            _ownerStyleName = _ownerStyle.Name;
        }

        public StyleProperty(StyleNode style, string propertyName, Type propertyType, TypeConverter typeConverter)
            : this(style, propertyName, propertyType)
        {
            _typeConverter = typeConverter;
        }

        #endregion //Конструкторы экземпляра

        #region PropertyDescriptor overrides

        /// <summary>
        /// When overridden in a derived class, gets the name of the category to which the member belongs, as specified in the <see cref="T:System.ComponentModel.CategoryAttribute"/>.
        /// </summary>
        public override string Category
        {
            get { return _ownerStyleName; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether this property is read-only.
        /// </summary>
        public override bool IsReadOnly
        {
            // Inherited clones are read-only whatever the base descriptor reports.
            get { return _isInhereted || base.IsReadOnly; }
        }

        #endregion //PropertyDescriptor overrides

        #region Свойства экземпляра

        public StyleNode Style
        {
            get { return _ownerStyle; }
        }

        public bool IsInhereted
        {
            get { return _isInhereted; }
        }

        #endregion //Свойства экземпляра

        #region Методы экземпляра

        public StyleProperty CloneAsInhereted()
        {
            // MemberwiseClone copies the fields shallowly, so the clone shares the owner style,
            // the name and the converter with the original, and only the inherited flag differs.
            var result = (StyleProperty)MemberwiseClone();
            result._isInhereted = true;

            return result;
        }

        public override TypeConverter Converter
        {
            // With no converter, either because no temporary entity was found or because the type
            // is not string or int, the base descriptor's converter is used.
            get { return _typeConverter ?? base.Converter; }
        }

        #endregion //Методы экземпляра
    }

    #endregion //Класс стилевых свойства для представления в PropertyGrid

    #region MaterialLayerCollectionProperty

    /// <summary>
    /// Descriptor for a style's material layers. The repository stores the Id of a collection node,
    /// while the grid works with the node itself through MaterialLayerCollectionNodeConverter over
    /// the material store of the style's category.
    /// </summary>
    internal class MaterialLayerCollectionProperty : StyleProperty
    {
        private readonly MaterialManagerStoreNode _materialLayersCollectionStore;

        public MaterialLayerCollectionProperty(string propertyName, StyleNode ownerStyle, MaterialManagerStoreNode materialLayersCollectionStore)
            : base(ownerStyle, propertyName, typeof(IMaterialLayerCollectionNode))
        {
            _materialLayersCollectionStore = materialLayersCollectionStore;
        }

        public override string DisplayName
        {
            get { return Resources.StyleMaterials_PropertyName; }
        }

        public override TypeConverter Converter
        {
            // A new converter is built on every read, around the same store.
            get { return new MaterialLayerCollectionNodeConverter(_materialLayersCollectionStore); }
        }

        public override Type PropertyType
        {
            get { return typeof (IMaterialLayerCollectionNode); }
        }

        /// <summary>
        /// A non-empty collection that the store does not yet hold is added under its name, and the
        /// added node's Id is stored. Empty collections never activate the store. An existing
        /// collection, or a store that cannot be activated, stores the given node's own Id, and a
        /// null result from Add stores nothing.
        /// </summary>
        protected override void SetValueCore(object component, object val, RepositoryTransaction transaction)
        {
            var materialLayerCollectionNode = GetMaterialNodeFrom(val);

            if (materialLayerCollectionNode != null)
            {
                // если это не пустая коллекция, активируем объект коллекции в менеджере и добавляем в него коллекцию
                if (!(materialLayerCollectionNode is EmptyMaterialLayerColleciton) && transaction.ActivateNode(_materialLayersCollectionStore)
                    && !_materialLayersCollectionStore.HasMaterials(materialLayerCollectionNode))
                    materialLayerCollectionNode = _materialLayersCollectionStore.Add(materialLayerCollectionNode.Materials, materialLayerCollectionNode.Name);
                if (materialLayerCollectionNode != null) 
                    base.SetValueCore(component, materialLayerCollectionNode.Id, transaction); 
            }
        }

        /// <summary>
        /// Turns the stored id back into a node and returns it only when the transaction activates
        /// it. Otherwise the failure is reported through ErrorManager and null is returned.
        /// </summary>
        protected override object GetValueCore(object component, RepositoryTransaction transaction)
        {
            var persistedValue = GetPersistedValue(component, transaction);
            var materialLayerCollectionNode = GetMaterialNodeFrom(persistedValue);

            if (!transaction.ActivateNode(materialLayerCollectionNode))
            {
                ErrorManager.OutputMessage(string.Format("Failed to activate materials to get a value for a property {0}.", GetType()));
                return null;
            }

            return materialLayerCollectionNode;
        }

        private object GetPersistedValue(object component, RepositoryTransaction transaction)
        {
            var persistedValue = base.GetValueCore(component, transaction);
            if (persistedValue == null)
            {
                ErrorManager.OutputMessage(string.Format("An attempt to get a value from the unexisting property {0}", GetType()));
                return null;
            }
            return persistedValue;
        }

        /// <summary>
        /// Accepts a node directly, or a stored value that the converter can turn into one.
        /// Failures are reported through ErrorManager and give null instead of an exception.
        /// </summary>
        private IMaterialLayerCollectionNode GetMaterialNodeFrom(object val)
        {
            if (val == null)
            {
                ErrorManager.OutputMessage(string.Format("An attempt to get materials for {0} from a null property value.", GetType().Name));
                return null;
            }

            var materialLayerCollectionNode = val as IMaterialLayerCollectionNode;

            if (materialLayerCollectionNode == null)   // means we were not able to get MaterialNode from a persisted guid
            {
                var converter = Converter as MaterialLayerCollectionNodeConverter;
                if (converter == null)
                    ErrorManager.OutputMessage(
                        string.Format("MaterialLayerCollectionNode TypeConverter should be returned by Converter property for {0}",
                                      typeof (MaterialLayerCollectionProperty)));
                if (!converter.CanConvertFrom(val.GetType()))
                    ErrorManager.OutputMessage(
                        string.Format("An attempt to set a property {0} to a value {1} of an unsupported type {2}.",
                                      GetType().Name, val, val.GetType().Name));

                if (converter != null)
                    materialLayerCollectionNode = converter.ConvertFrom(val) as IMaterialLayerCollectionNode;
            }
            if (materialLayerCollectionNode == null)
                ErrorManager.OutputMessage(
                    string.Format("An attempt to set a property {0} to a value that cannot be converted to type {1}.", GetType(), typeof(IMaterialLayerCollectionNode)));
            return materialLayerCollectionNode;
        }
    }
    
    #endregion

    /// <summary>
    /// Wraps a style property for the grid so that, after the base set returns,
    /// UpdateDependentObjects runs on the style the property belongs to. For an inherited clone,
    /// that is the ancestor that defines the value.
    /// </summary>
    internal class PropertyGridStylePropertyDescriptorDecorator : ArchNodeCommandAccessPropertyDescriptorDecorator
    {
        private readonly StyleNode _style;

        public PropertyGridStylePropertyDescriptorDecorator(StyleProperty styleProperty)
            : base(styleProperty)
        {
            _style = styleProperty.Style;
        }

        protected override void SetValueCore(object component, object value, RepositoryTransaction transaction)
        {
            base.SetValueCore(component, value, transaction);
            _style.UpdateDependentObjects();
        }
    }
}
