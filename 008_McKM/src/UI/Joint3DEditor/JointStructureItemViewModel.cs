/*
 * Base tree item for the joint editor that presents property descriptors to a property grid
 * through ICustomTypeDescriptor and keeps a separate list of numeric values for expressions.
 * Subclasses feed descriptors with UpdateProperty, fill children in UpdateChildrenOverride and
 * supply the object and its ID. Grid edits and renames flow back through the nested descriptor
 * into SetPropertyValue and SetPropertyDisplayName, which do nothing in this base. UpdateState
 * runs the subclass refresh and then rebuilds the expression list from the item's entity, while
 * Joint and JointId are resolved by walking up the parent chain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.Controls.PropertyGrid;

namespace McKM.UI.Joint3DEditor
{
    internal class JointStructureItemViewModel : TreeItemViewModelBase, ICustomTypeDescriptor
    {
        /// <summary>
        /// A descriptor that caches a value and a display name instead of reading a component.
        /// GetValue returns the cached value for any component, while SetValue and renames are
        /// forwarded to the owning item by system name. The cache therefore changes only through
        /// Value, which UpdateProperty sets.
        /// </summary>
        protected class PropertyDescriptor : System.ComponentModel.PropertyDescriptor, ISupportRenaming
        {
            private string _propertyCategory;
            private Type _propertyType = typeof(object);
            private string _propertyDisplyName = null;
            private object _propertyValue = null;
            private bool _canBeRenamed = false;

            public PropertyDescriptor(string propertyName, string propertyCategory, Type propertyType,
                Attribute[] attributes) : base(propertyName, attributes)
            {
                _propertyCategory = propertyCategory;
                _propertyType = propertyType;
            }

            public bool CanBeRenamed
            {
                get { return _canBeRenamed; }
                set { _canBeRenamed = value; }
            }

            public override string Category { get { return _propertyCategory; } }
            public override Type ComponentType { get { return null; } }
            /// <summary>
            /// A display name set through SetDisplayName wins. When it is null or empty, the base
            /// display name is shown, which is the system name unless an attribute supplies
            /// another.
            /// </summary>
            public override string DisplayName
            {
                get
                {
                    if (!string.IsNullOrEmpty(_propertyDisplyName))
                        return _propertyDisplyName;
                    return base.DisplayName;
                }
            }
            /// <summary>
            /// Every descriptor is editable in the grid; the write goes through SetValue below.
            /// </summary>
            public override bool IsReadOnly { get { return false; } }
            public override Type PropertyType { get { return _propertyType; } }
            public object Value
            {
                get { return _propertyValue; }
                set { _propertyValue = value; }
            }

            public void SetDisplayName(string displayName)
            {
                _propertyDisplyName = displayName;
            }

            public override bool CanResetValue(object component) { return false; }
            public override object GetValue(object component) { return _propertyValue; }
            public override void ResetValue(object component) { }
            /// <summary>
            /// The new value is not stored in the cache; it goes to the owner's SetPropertyValue
            /// under the system name. The cache catches up only when a later UpdateProperty reads a
            /// different non-null value. Components that are not a JointStructureItemViewModel are
            /// ignored.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                JointStructureItemViewModel itemViewModel = component as JointStructureItemViewModel;
                if (itemViewModel != null)
                {
                    itemViewModel.SetPropertyValue(this.Name, value);
                }
            }
            public override bool ShouldSerializeValue(object component) { return false; }

            #region ISupportRenaming
            bool ISupportRenaming.CanBeRenamed { get { return _canBeRenamed; } }

            /// <summary>
            /// Rejects empty names and descriptors not marked renamable. Past those checks it
            /// returns true, also when the component is of another type, because the owner's
            /// SetPropertyDisplayName result is not passed back.
            /// </summary>
            bool ISupportRenaming.SetDisplayName(object component, string displayName)
            {
                if (string.IsNullOrEmpty(displayName))
                    return false;

                if (!((ISupportRenaming)this).CanBeRenamed)
                    return false;

                JointStructureItemViewModel itemViewModel = component as JointStructureItemViewModel;
                if (itemViewModel != null)
                {
                    itemViewModel.SetPropertyDisplayName(this.Name, displayName);
                }
                return true;
            }
            #endregion
        }

        private string _name;
        /// <summary>
        /// Descriptors shown in the grid, null until UpdateProperty first adds one. Entries are
        /// found again by system name and reused, and nothing here removes them, so the list keeps
        /// every property reported so far.
        /// </summary>
        private List<PropertyDescriptor> _propertyDescriptors = null;
        /// <summary>
        /// Created empty on first read, so the getter never returns null.
        /// </summary>
        private PropertyDescriptorCollection _expressionUsefulProperties = null;
        private readonly PropertyItemsSourceViewModel _propertyItemsSource;

        protected JointStructureItemViewModel()
        {
            // The items source is created once for the item's lifetime; grid value edits reach
            // OnPropertyItemValueChanged through this subscription.
            _propertyItemsSource = new PropertyItemsSourceViewModel(null);
            _propertyItemsSource.PropertyItemValueChanged += OnPropertyItemValueChanged;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public PropertyDescriptorCollection ExpressionUsefulProperties
        {
            get
            {
                if (_expressionUsefulProperties == null)
                    _expressionUsefulProperties = new PropertyDescriptorCollection(null);

                return _expressionUsefulProperties;
            }
            private set
            {
                // The comparison is by reference, and UpdateExpressionUsefulProperties always
                // passes a new collection, so each UpdateState raises this notification.
                if (_expressionUsefulProperties != value)
                {
                    _expressionUsefulProperties = value;
                    NotifyPropertyChanged("ExpressionUsefulProperties");
                }
            }
        }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            // After the base selection changes, the entity behind GetObjectId is highlighted in
            // red when selected and unhighlighted otherwise. When the ID yields no entity, nothing
            // is highlighted.
            set
            {
                base.IsSelected = value;
                McDbEntity entity = GetObjectId().GetObjectOfType<McDbEntity>();
                if (entity != null)
                {
                    entity.Highlight(base.IsSelected, Color.Red);
                }
            }
        }
        public PropertyItemsSourceViewModel PropertyItemsSource
        {
            get { return _propertyItemsSource; }
        }

        public virtual string Qualifier { get { return null; } }
        /// <summary>
        /// A base item has no joint ID of its own and asks its parent item. The walk stops at an
        /// override, or yields McObjectId.Null once the parent is not a
        /// JointStructureItemViewModel.
        /// </summary>
        public virtual McObjectId JointId
        {
            get
            {
                object parent = this.Parent;
                if (parent is JointStructureItemViewModel)
                    return ((JointStructureItemViewModel)parent).JointId;
                else
                    return McObjectId.Null;
            }
        }
        public virtual KmJoint3dInstance Joint
        {
            get
            {
                object parent = this.Parent;
                if (parent is JointStructureItemViewModel)
                    return ((JointStructureItemViewModel)parent).Joint;
                else
                    return null;
            }
        }

        /// <summary>
        /// Collects the names of the read-only and writable parameters of this item's object from
        /// its joint. Names are appended to whatever the lists already hold, and either list may be
        /// null to skip it. Returns false and leaves both lists untouched when there is no joint or
        /// GetObjectParameters fails.
        /// </summary>
        public bool GetParameterNames(List<string> parameterNamesRO, List<string> parameterNamesRW)
        {
            KmJoint3dInstance joint = Joint;
            if (joint == null)
                return false;

            Dictionary<string, object> paramsRO = new Dictionary<string, object>();
            Dictionary<string, object> paramsRW = new Dictionary<string, object>();
            if (!joint.GetObjectParameters(GetObject(), paramsRO, paramsRW))
                return false;

            if (parameterNamesRO != null)
            {
                foreach (KeyValuePair<string, object> item in paramsRO)
                {
                    parameterNamesRO.Add(item.Key);
                }
            }

            if (parameterNamesRW != null)
            {
                foreach (KeyValuePair<string, object> item in paramsRW)
                {
                    parameterNamesRW.Add(item.Key);
                }
            }
            return true;
        }

        /// <summary>
        /// Hands out a fresh array copy, so later UpdateProperty additions do not change a
        /// collection the grid already holds. With no descriptors yet, it returns the shared empty
        /// collection.
        /// </summary>
        protected virtual PropertyDescriptorCollection GetProperties()
        {
            if (_propertyDescriptors != null)
            {
                PropertyDescriptor[] array = _propertyDescriptors.ToArray();
                return new PropertyDescriptorCollection(array);
            }
            return PropertyDescriptorCollection.Empty;
        }
        /// <summary>
        /// Attribute filters are ignored, and every descriptor is returned.
        /// </summary>
        protected virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Base items accept no renames or value edits; subclasses override these to apply the
        /// changes the grid forwards.
        /// </summary>
        public virtual bool SetPropertyDisplayName(string propertySystemName, string propertyDisplayName)
        {
            return false;
        }
        public virtual void SetPropertyValue(string propertyName, object value)
        {
        }

        /// <summary>
        /// The child refresh is skipped entirely for items that cannot have children.
        /// </summary>
        public void UpdateChildren()
        {
            if (CanHaveItems)
            {
                UpdateChildrenOverride();
            }
        }
        protected virtual void UpdateChildrenOverride()
        {
        }

        /// <summary>
        /// The subclass refresh runs before the expression list is rebuilt from the entity.
        /// </summary>
        public void UpdateState()
        {
            UpdateStateOverride();
            UpdateExpressionUsefulProperties();
        }
        protected virtual void UpdateStateOverride()
        {
        }

        /// <summary>
        /// Looks the property up by system name in the source and passes it to the overload below,
        /// which ignores a missing property.
        /// </summary>
        protected virtual void UpdateProperty(IMcDynamicProperties propertySource, string propertySystemName, bool canBeRenamed, List<PropertyDescriptor> newPropertyDescriptors)
        {
            if (propertySource == null || newPropertyDescriptors == null)
                return;

            McDynamicProperty property = propertySource.GetProperty(propertySystemName);
            UpdateProperty(property, canBeRenamed, newPropertyDescriptors);
        }
        /// <summary>
        /// Refreshes or creates the descriptor named by the property's system name. A known
        /// descriptor gets the current value and display name, but keeps its rename flag. An
        /// unknown one is created with an ExpressionPropertyAttribute when the property is a
        /// KmExpressionProperty, then takes the value, display name and rename flag and is
        /// appended.
        /// </summary>
        protected virtual void UpdateProperty(McDynamicProperty property, bool canBeRenamed, List<PropertyDescriptor> newPropertyDescriptors)
        {
            if (property == null || newPropertyDescriptors == null)
                return;

            string propertySystemName = property.Name;
            PropertyDescriptor propertyDescriptor = null;
            if (_propertyDescriptors != null)
                propertyDescriptor = _propertyDescriptors.Find((PropertyDescriptor pd) => { return pd.Name == propertySystemName; });
            if (propertyDescriptor != null)
            {
                object value = property.GetValue();
                // Null never overwrites the cached value, and equal values are left alone.
                // Example: a cached boxed 2.0 and a newly read boxed 2.0 are different references,
                // but Equals is true, so no write happens; reading 3.0 replaces the cache.
                if ((value != propertyDescriptor.Value) && value != null && !value.Equals(propertyDescriptor.Value))
                    propertyDescriptor.Value = value;

                propertyDescriptor.SetDisplayName(property.DisplayName);
            }
            else
            {
                if (propertyDescriptor == null)
                {
                    Attribute[] attributes = null;
                    if (property is KmExpressionProperty)
                        attributes = new Attribute[] { new ExpressionPropertyAttribute(((KmExpressionProperty)property).ExpressionContainer) };
                    propertyDescriptor = new PropertyDescriptor(propertySystemName, property.Category, property.PropertyType, attributes);
                }
                propertyDescriptor.SetDisplayName(property.DisplayName);
                propertyDescriptor.Value = property.GetValue();

                propertyDescriptor.CanBeRenamed = canBeRenamed;
                if (_propertyDescriptors == null)
                    _propertyDescriptors = new List<PropertyDescriptor>();
                _propertyDescriptors.Add(propertyDescriptor);
            }
        }
        protected virtual object GetObject()
        {
            return null;
        }
        protected virtual McObjectId GetObjectId()
        {
            return McObjectId.Null;
        }

        /// <summary>
        /// Rebuilds the numeric values usable in expressions from the entity behind GetObjectId. It
        /// takes double-valued object properties, then double-valued custom properties, and then,
        /// when the ID is a KmObjectInstance, every defined numeric public value of its contained
        /// standard item. With no entity the list becomes empty, and these descriptors are separate
        /// from the grid's list.
        /// </summary>
        private void UpdateExpressionUsefulProperties()
        {
            PropertyDescriptorCollection propertyDescriptors = new PropertyDescriptorCollection(null);
            McObjectId objId = GetObjectId();
            McDbEntity entity = objId.GetObjectOfType<McDbEntity>();
            if (entity != null)
            {
                for (int n = 0; n < 2; n++)
                {
                    McProperties properties = null;
                    switch (n)
                    {
                        case 0:
                            properties = entity.ObjectProperties;
                            break;
                        case 1:
                            properties = entity.CustomProperties;
                            break;
                    }

                    foreach (McProperty property in properties)
                    {
                        object obj = property.GetValue();
                        // Only boxed doubles qualify; null, integers and strings are skipped.
                        if (obj is double)
                        {
                            PropertyDescriptor propertyDescriptor = new PropertyDescriptor(property.Name,
                                property.Category, property.PropertyType, null);
                            propertyDescriptor.SetDisplayName(property.DisplayName);
                            propertyDescriptor.Value = obj;
                            propertyDescriptors.Add(propertyDescriptor);
                        }
                    }
                }

                if (objId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID))
                {
                    KmObjectInstance objInstance = objId.GetObjectOfType<KmObjectInstance>();
                    if (objInstance != null)
                    {
                        McParametricObject paramObj = objInstance.GetContainedStdItem();
                        if (paramObj != null)
                        {
                            foreach (ExValue prop_exValue in paramObj.Public)
                            {
                                if (prop_exValue.IsUndefined)
                                    continue;

                                if (prop_exValue.ValueType == Pelvira.Services.ValTps.NUM)
                                {
                                    double val = prop_exValue.AsNumber;
                                    // Parametric values carry no category and are always typed as
                                    // double.
                                    PropertyDescriptor propertyDescriptor = new PropertyDescriptor(prop_exValue.Name,
                                        null, typeof(double), null);
                                    propertyDescriptor.Value = val;
                                    propertyDescriptors.Add(propertyDescriptor);
                                }
                            }
                        }
                    }
                }
            }

            ExpressionUsefulProperties = propertyDescriptors;
        }

        #region Обработка событий
        /// <summary>
        /// Grid value changes go straight to Joint3DService under this item's object ID, using the
        /// grid item's name.
        /// </summary>
        protected virtual void OnPropertyItemValueChanged(object sender, PropertyItemValueChangedEventArgs e)
        {
            Joint3DService.SetPropertyValue(GetObjectId(), e.Item.Name, e.Item.Value);
        }
        #endregion

        #region ICustomTypeDescriptor Members
        /// <summary>
        /// Of the type descriptor members, only the property lists and the property owner return
        /// values; the rest return null.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return null;
        }
        string ICustomTypeDescriptor.GetClassName()
        {
            return null;
        }
        string ICustomTypeDescriptor.GetComponentName()
        {
            return null;
        }
        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return null;
        }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return null;
        }
        System.ComponentModel.PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return null;
        }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return null;
        }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return null;
        }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return null;
        }
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return GetProperties();
        }
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(System.Attribute[] attributes)
        {
            return GetProperties(attributes);
        }
        /// <summary>
        /// Returning this makes the grid pass this item as the component to the descriptor's
        /// SetValue and SetDisplayName, which route edits back here.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            return this;
        }
        #endregion
    }
}
