/*
 * Exposes the properties of a model object or type by name, building them lazily from the model's
 * property mapping. On the first indexer or enumeration access it builds two name-keyed
 * dictionaries of PropertyWrapper, one from the standard map collection and one from the current
 * map collection. Each returned Property pairs the standard wrapper with the current wrapper of
 * the same name, or with null if there is none. Only names found in the standard dictionary can be
 * reached. The IFC property-set accessor given to every wrapper is created once, on demand, and
 * shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LorreVan.Internal;
using Xbim.Ifc4.Kernel;
using Xbim.IO.Esent;

namespace LorreVan.Collections
{
    public class PropertyCollection : IEnumerable<Property>
    {
        private IDictionary<string, PropertyWrapper> _properties;
        private IDictionary<string, PropertyWrapper> _standardProperties;
        private readonly BaseRoot _owner;
        private IfcAccess.AbstractPropertySetCollection _propsertySetCollection;
        /// <summary>
        /// This flag is set on first access. After that, both dictionaries are kept and never
        /// rebuilt by this class.
        /// </summary>
        private bool _isInitialized;

        internal PropertyCollection(BaseRoot owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The accessor is created lazily because its form depends on the kind of owner. BaseObject
        /// and BaseType owners use different constructor forms, and any other owner throws
        /// NotImplementedException on first use.
        /// </summary>
        private IfcAccess.AbstractPropertySetCollection PropertySets
        {
            get
            {
                if (_propsertySetCollection == null)
                {
                    if (_owner is BaseObject)
                    {
                        _propsertySetCollection = new IfcAccess.AbstractPropertySetCollection(_owner as BaseObject, true);
                    }
                    else if (_owner is BaseType)
                    {
                        _propsertySetCollection = new IfcAccess.AbstractPropertySetCollection(_owner as BaseType);
                    }
                    else
                    {
                        throw new NotImplementedException(string.Format("Работа со свойствами для объектов типа {0} не реализована.", _owner.GetType().Name));
                    }
                }
                return _propsertySetCollection;
            }
        }

        public Property this[string propertyName]
        {
            get
            {
                if (!_isInitialized)
                    InitializeProperties();

                PropertyWrapper standardReadPropertyWrapper;
                if (_standardProperties.TryGetValue(propertyName, out standardReadPropertyWrapper))
                {
                    PropertyWrapper readOnlyPropertyWrapper;
                    if (!_properties.TryGetValue(propertyName, out readOnlyPropertyWrapper))
                        readOnlyPropertyWrapper = null;

                    return new Property(_owner, standardReadPropertyWrapper, readOnlyPropertyWrapper);
                }

                // A name missing from the standard map throws even if the current map has it. The
                // message shows the owner's Guid only when the owner is a BaseObjectDefinition.
                throw new ArgumentOutOfRangeException("propertyName", string.Format("Свойство с именем {0} не найдено у объекта IFC#{1} Guid:{2} типа {3}.", propertyName, _owner.IfcId, _owner is BaseObjectDefinition ? (_owner as BaseObjectDefinition).Guid.ToString() : "<Неподдерживаемый тип объекта>", _owner.GetType().Name));
            }
        }
        
        public IEnumerator<Property> GetEnumerator()
        {
            if (!_isInitialized)
                InitializeProperties();

            // The enumerator walks a fresh list, in the order the standard dictionary enumerates
            // its entries.
            var res = new List<Property>();
            foreach (var prop in _standardProperties)
            {
                PropertyWrapper readOnlyPropertyWrapper;
                if (!_properties.TryGetValue(prop.Key, out readOnlyPropertyWrapper))
                    readOnlyPropertyWrapper = null;
                var p = new Property(_owner, prop.Value, readOnlyPropertyWrapper);
                res.Add(p);
            }
            return res.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void InitializeProperties()
        {
            _isInitialized = true;
            PropertyMapping pm = _owner.Model.PropertyMapping;
            _properties = InitPropertyDictionary(pm.CurrentPropertyMapCollection);
            _standardProperties = InitPropertyDictionary(pm.StandardPropertyMapCollection);
        }

        /// <summary>
        /// A null source gives an empty dictionary, so every lookup then misses instead of failing
        /// on null.
        /// </summary>
        private Dictionary<string, PropertyWrapper> InitPropertyDictionary(PropertyMapCollection propertyMapSource)
        {
            var res = new Dictionary<string, PropertyWrapper>();
            if (propertyMapSource == null)
                return res;

            var ownerNativeType = _owner.GetNativeIfcObjectType();

            var ownerPropertyMapType = GetPropertyMapOwnerType(_owner);

            var properties = propertyMapSource.GetPropertyMaps(ownerPropertyMapType, ownerNativeType);

            PropertyMapping pm = _owner.Model.PropertyMapping;

            Type baseType = ownerPropertyMapType;
            // The loop walks from the mapped owner type up to object. Derived types come first and
            // names already added are skipped, so a name listed on both a type and its base keeps
            // the derived definition.
            while (baseType != typeof(object))
            {
                var curType = baseType;
                // The type is advanced before the continue below. Without this, a type with no
                // standard properties would loop forever.
                baseType = baseType.BaseType;
                var typeProperties = pm.GetStandardPropertiesForType(curType);
                if (typeProperties == null)
                    continue;

                foreach (var sizeProp in typeProperties.Values)
                {
                    if (!res.ContainsKey(sizeProp.Name))
                    {
                        // This gathers every source map aimed at this standard name. The wrapper
                        // is still created when none match.
                        var sizeRelatedMaps = new List<PropertyMapInfo>();
                        foreach (var pProp in properties)
                        {
                            if (pProp.StandardPropertyName == sizeProp.Name)
                                sizeRelatedMaps.Add(pProp);
                        }

                        var sizeWrapper = new PropertyWrapper(_owner.Model, sizeRelatedMaps, PropertySets, sizeProp.Name, sizeProp.DisplayName, sizeProp.Description, sizeProp.Unit);
                        res.Add(sizeProp.Name, sizeWrapper);
                    }
                }
            }

            return res;
        }

        private Type GetPropertyMapOwnerType(BaseRoot owner)
        {
            Type actualTypeOfOwner;
            if (owner is BaseType)
                actualTypeOfOwner = owner.Model.Mapping.GetBaseObjectTypeFromTemplateType(owner.GetType());
            else
                actualTypeOfOwner = owner.GetType();

            // A class map's BaseClass, when set, takes the place of the runtime type. For type
            // (template) owners, the runtime type is first translated to the object type it
            // describes.
            Type ownerPropertyMapType = null; 
            if (owner.ClassMap != null)
                ownerPropertyMapType =  owner.ClassMap.BaseClass;

            return ownerPropertyMapType ?? actualTypeOfOwner;
        }
    }
}
