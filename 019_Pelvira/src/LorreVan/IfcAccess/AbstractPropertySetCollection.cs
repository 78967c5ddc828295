/*
 * Gathers the property set wrappers of an object or a type, and lets new property sets be added to
 * either. For an instance, the sets come from its defines-by-properties relations, optionally
 * followed by the sets of its type object, whose wrappers get a type wrapper as parent. _items
 * holds everything that is enumerated, while _instanceItems holds only the sets attached to the
 * instance itself. Add writes the new IFC set into the model first and then records its wrapper in
 * these lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4.Interfaces;
using LorreVan.Architecture;
using LorreVan.Internal;

namespace LorreVan.IfcAccess
{
    public class AbstractPropertySetCollection : IEnumerable<AbstractPropertySet>
    {
        private BaseRoot _owner;
        /// <summary>
        /// All sets in the order found: the instance's own sets first, then the template sets, then
        /// any added later.
        /// </summary>
        private List<AbstractPropertySet> _items;
        /// <summary>
        /// Holds only sets attached through the instance's own relations; stays null when the
        /// collection is built for a type.
        /// </summary>
        private List<AbstractPropertySet> _instanceItems;

        public AbstractPropertySetCollection(BaseObject owner, bool bIncludeTemplatePropertySets)
        {
            _owner = owner;
            _items = new List<AbstractPropertySet>();
            _instanceItems = new List<AbstractPropertySet>();

            // Each relation returned by the model's relation helper gives one definition, which
            // may expand to several wrappers or to none.
            var psets = owner.Model.RelationHelper.IsDefinedByProperties(owner.Native);
            foreach (var item in psets)
            {
                IEnumerable<AbstractPropertySet> propertySets = AbstractPropertySet.Create(owner, item.RelatingPropertyDefinition);
                if (propertySets != null)
                {
                    _items.AddRange(propertySets);
                    _instanceItems.AddRange(propertySets);
                }
            }

            // Template sets are read from owner.Template and go into _items only, so
            // GetInstancePropertySets leaves them out.
            if (bIncludeTemplatePropertySets)
            {
                IIfcTypeObject template = owner.Template;
                if (template != null && template.HasPropertySets != null)
                {
                    // When the model mapping gives a specific wrapper class for the owner's type,
                    // that class is built by reflection through a public or non-public constructor
                    // taking the model and the type object. Otherwise, a plain BaseType wraps the
                    // type object.
                    Type templateType = owner.Model.Mapping.GetTemplateTypeOf(owner.GetType());
                    BaseType xTemplate;
                    if (templateType != null)
                        xTemplate = (BaseType)Activator.CreateInstance(templateType, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new object[] { owner.Model, template }, null);
                    else
                        xTemplate = new BaseType(owner.Model, template);

                    foreach (var item in template.HasPropertySets)
                    {
                        IEnumerable<AbstractPropertySet> propertySets = AbstractPropertySet.Create(xTemplate, item);
                        if (propertySets != null)
                            _items.AddRange(propertySets);
                    }
                    // Drops any null entries from the combined list.
                    _items.RemoveAll(pSet => pSet == null);
                }
            }
        }

        /// <summary>
        /// A type has no instance sets, so _instanceItems is left null here.
        /// </summary>
        internal AbstractPropertySetCollection(BaseType owner)
        {
            _owner = owner;
            _items = new List<AbstractPropertySet>();

            if (owner.Native.HasPropertySets != null)
            {
                foreach (var item in owner.Native.HasPropertySets)
                {
                    IEnumerable<AbstractPropertySet> propertySets = AbstractPropertySet.Create(owner, item);
                    if (propertySets != null)
                        _items.AddRange(propertySets);
                }
            }
        }

        /// <summary>
        /// Add PropertySet to parent object
        /// </summary>
        /// <param name="propertySetName">Name of new PropertySet</param>
        /// <returns>Added PropertySet</returns>
        internal AbstractPropertySet Add(string propertySetName, PropertySetCategory propertySetType)
        {
            // Owners other than BaseType or BaseObject fall through to the NotImplementedException
            // at the end.
            if (_owner is BaseType || _owner is BaseObject)
            {
                AbstractPropertySet propertySet = null;
                switch (propertySetType)
                {
                    case PropertySetCategory.PropertySet:
                        propertySet = new PropertySet(_owner as BaseObjectDefinition, propertySetName);
                        break;
                    case PropertySetCategory.ElementQuantity:
                        propertySet = new QuantitySet(_owner as BaseObjectDefinition, propertySetName, "BaseQuantities");
                        break;
                    case PropertySetCategory.PredefinedPropertySet:
                        // For predefined sets the name selects the kind. Only these two exact
                        // strings are recognised, and only with an owner of the matching door or
                        // window class or type; any other combination leaves propertySet null.
                        if (propertySetName == "IIfcDoorPanelProperties")
                        {
                            if (_owner is Door)
                                propertySet = new DoorPanelProperties(_owner as Door, propertySetName, IfcDoorPanelPositionEnum.NOTDEFINED, null, null, IfcDoorPanelOperationEnum.NOTDEFINED);
                            if (_owner is DoorType)
                                propertySet = new DoorPanelProperties(_owner as DoorType, propertySetName, IfcDoorPanelPositionEnum.NOTDEFINED, null, null, IfcDoorPanelOperationEnum.NOTDEFINED);
                        }
                        else if (propertySetName == "IIfcWindowPanelProperties")
                        {
                            if (_owner is Window)
                                propertySet = new WindowPanelProperties(_owner as Window, propertySetName, IfcWindowPanelPositionEnum.NOTDEFINED, null, null, IfcWindowPanelOperationEnum.NOTDEFINED);
                            if (_owner is WindowType)
                                propertySet = new WindowPanelProperties(_owner as WindowType, propertySetName, IfcWindowPanelPositionEnum.NOTDEFINED, null, null, IfcWindowPanelOperationEnum.NOTDEFINED);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("propertySetType",
                            $"Поддержка наборов свойств типа {propertySetType.ToString()} не реализована.");
                }
                // A null result, from an unmatched predefined name or owner, raises the same
                // ArgumentOutOfRangeException as an unknown category.
                if (propertySet == null)
                    throw new ArgumentOutOfRangeException("propertySetType",
                        $"Поддержка наборов свойств типа {propertySetType.ToString()} не реализована.");

                // A type holds its sets directly in HasPropertySets. An instance instead needs a
                // new IfcRelDefinesByProperties relation registered through the relation helper,
                // and only this instance branch also records the set in _instanceItems.
                if (_owner is BaseType)
                {
                    // Type
                    (_owner as BaseType).Native.HasPropertySets.Add(propertySet.Native);
                }
                else if (_owner is BaseObject)
                {
                    // Instance
                    IIfcRelDefinesByProperties relAssoc = IfcCreator.RelDefinesByProperties(_owner.Model, propertySet.Native);
                    _owner.Model.RelationHelper.DefineByProperties(_owner, relAssoc);
                    _instanceItems.Add(propertySet);
                }
                _items.Add(propertySet);

                return propertySet;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Enumeration includes template sets whenever the collection was built with them.
        /// </summary>
        public IEnumerator<AbstractPropertySet> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Falls back to an empty sequence for collections built for a type, where _instanceItems
        /// is null.
        /// </summary>
        internal IEnumerable<AbstractPropertySet> GetInstancePropertySets()
        {
            if (_instanceItems != null)
                return _instanceItems;
            else
                return Enumerable.Empty<AbstractPropertySet>();
        }

        /// <summary>
        /// Returns the list itself rather than a copy, so sets added later through Add appear in
        /// it.
        /// </summary>
        internal IEnumerable<AbstractPropertySet> GetAllPropertySets()
        {
            return _items;
        }
    }
}
