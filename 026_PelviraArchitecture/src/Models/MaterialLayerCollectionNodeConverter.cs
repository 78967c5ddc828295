/*
 * Converts material layer collections to and from text and identifiers for property editing,
 * resolving them against one material group. Text output is the collection's name. Input may be a
 * Guid, an object id, or a string holding either a Guid or a name, and the empty placeholder
 * collection is recognised by its name. Group lookups run inside a read transaction on the
 * material group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture.Models {
    internal class MaterialLayerCollectionNodeConverter : TypeConverter {
        /// <summary>
        /// Null when the parameterless constructor is used, in which case
        /// GetStandardValuesSupported reports false.
        /// </summary>
        readonly MaterialGroupNode _materialGroup;

        public MaterialLayerCollectionNodeConverter() {
        }

        public MaterialLayerCollectionNodeConverter(MaterialGroupNode materialGroup) {
            _materialGroup = materialGroup;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string) || sourceType == typeof(Guid) || sourceType == typeof(McObjectId);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            if (destinationType == typeof(string)) {
                var material = value as IMaterialLayerCollectionNode;
                if (material != null) {
                    using (var tr = NodeStorageTransaction.BeginWith(material, TransactionTypes.Read)) {
                        if (tr != null) {
                            return material.Name;
                        }
                    }
                }
            }
            // Reached for any other destination type, for a value that is not a collection node,
            // or when the transaction cannot start.
            return string.Empty;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            var id = Guid.Empty;
            var isGuid = false;
            if (value is Guid) {
                id = (Guid)value;
                isGuid = true;
            }
            if (value is McObjectId) {
                id = ((McObjectId)value).ToGuid();
                isGuid = true;
            }
            var stringValue = value as string;
            if (stringValue != null) {
                try {
                    // A string is tried as a Guid first and is treated as a name only when parsing
                    // throws.
                    id = new Guid(stringValue);
                    isGuid = true;
                } catch (Exception) {
                    isGuid = false;
                }
                
                if (!isGuid) {
                    var emptyValue = new EmptyMaterialLayerColleciton();
                    // The placeholder is matched by name before the transaction opens, so it
                    // resolves without consulting the group.
                    if (stringValue == emptyValue.Name) {
                        return emptyValue;
                    }
                }
            }
            using (var tr = NodeStorageTransaction.BeginWith(_materialGroup, TransactionTypes.Read)) {
                if (tr != null) {
                    if (isGuid) {
                        var guidValue = _materialGroup.GetMaterials(id);
                        // An identifier with no matching material falls back to the empty
                        // placeholder rather than null.
                        return (IMaterialLayerCollectionNode)guidValue ?? new EmptyMaterialLayerColleciton();
                    }
                    // Name lookup returns the first material with that name, or null when none
                    // matches.
                    return _materialGroup.Materials.FirstOrDefault(material => material.Name == stringValue);
                }
            }
            return null;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return _materialGroup != null;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            var list = new List<IMaterialLayerCollectionNode>();

            // The placeholder always heads the list, so an empty choice is offered even when the
            // transaction fails and nothing else is added.
            list.Add(new EmptyMaterialLayerColleciton());

            using (var tr = NodeStorageTransaction.BeginWith(_materialGroup, TransactionTypes.Read)) {
                if (tr != null) {
                    list.AddRange(_materialGroup.Materials);
                }
            }

            return new TypeConverter.StandardValuesCollection(list);
        }
    }
}
