/*
 * TypeConverter that lets property grids show and pick a material layer collection from one
 * material store. Values convert to their display name. Strings, Guids and McObjectIds convert
 * back by looking up the collection in the store inside a read transaction.
 * EmptyMaterialLayerColleciton is returned for the not-specified choice and for ids the store does
 * not hold, and GetStandardValues lists that empty choice ahead of the store's collections.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class MaterialLayerCollectionNodeConverter : TypeConverter
    {
        private readonly MaterialManagerStoreNode _store;

        public MaterialLayerCollectionNodeConverter(MaterialManagerStoreNode store)
        {
            _store = store;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only these three source types are accepted; the base class is not consulted.
            return sourceType == typeof(string)
                   || sourceType == typeof(Guid)
                   || sourceType == typeof(Pelvira.McObjectId);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Any other destination type, a value that is not a collection, or a transaction that
            // cannot start yields an empty string rather than an exception.
            if (destinationType == typeof(string))
            {
                var collection = value as IMaterialLayerCollectionNode;
                if (collection != null)
                {
                    using (var t = RepositoryTransaction.BeginWith(collection))
                        if (t != null)
                        {
                            return collection.Name;
                        }
                }
            }

            return string.Empty;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            using (var t = RepositoryTransaction.BeginWith(_store, TransactionTypes.Read))
            {
                if (t != null)
                {
                    var stringValue = value as string;
                    if (stringValue != null)
                    {
                        // Workaround to support legacy drawings' data when ids weren't saved as GUIDs
                        bool idIsGuid = true;
                        // Text that parses as a GUID replaces value and falls through to the Guid
                        // lookup below; only non-GUID text is matched by name.
                        try
                        {
                            value = new Guid((string)value);
                        }
                        catch (Exception)
                        {
                            idIsGuid = false;
                        }

                        if (!idIsGuid)
                        {
                            var autoCreated = new EmptyMaterialLayerColleciton();

                            // The localized not-specified text returns a new empty collection. Any
                            // other text, such as a layer collection name, returns the first store
                            // collection with that name, or null if none matches.
                            if (stringValue == autoCreated.Name)
                            {
                                return autoCreated;
                            }

                            return _store.Materials.FirstOrDefault(a=>a.Name == stringValue);
                        }
                        
                    }

                    // An McObjectId is converted to a Guid so both id forms share one lookup.
                    if (value is Pelvira.McObjectId)
                    {
                        value = ((McObjectId)value).ToGuid();
                    }

                    if (value is Guid)
                    {
                        IMaterialLayerCollectionNode layers = _store.GetMaterials((Guid) value);
                        
                        // An id the store does not hold maps to the empty collection rather than
                        // null, so it displays as not specified.
                        if (layers == null)
                        {
                            layers = new EmptyMaterialLayerColleciton();
                        }

                        return layers;
                    }
                }
            }
           // Also reached when the transaction cannot start or when value has an unsupported type.
           return null;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var list = new System.Collections.Generic.List<IMaterialLayerCollectionNode>();
            list.Add(new EmptyMaterialLayerColleciton());
            
            // If the store cannot be read, the list still offers the empty choice.
            using (var t = RepositoryTransaction.BeginWith(_store))
            {
                if (t != null)
                {
                    list.AddRange(_store.Materials.Cast<IMaterialLayerCollectionNode>());
                }
            }

            return new StandardValuesCollection(list);
        }
    }
}
