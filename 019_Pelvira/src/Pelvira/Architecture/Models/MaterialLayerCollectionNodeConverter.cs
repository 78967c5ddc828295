/*
 * Converts material layer collections to and from strings, Guids and McObjectId values for
 * property editing, resolving identifiers against the material group passed to the constructor. An
 * EmptyMaterialLayerColleciton marks the unset choice and heads the list of standard values. The
 * parameterless constructor leaves the group null, which turns standard values off.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Pelvira.Architecture.Models
{
    internal class MaterialLayerCollectionNodeConverter : TypeConverter
    {
        private readonly MaterialGroupNode _materialGroup;

        public MaterialLayerCollectionNodeConverter()
        {
            
        }

        public MaterialLayerCollectionNodeConverter(MaterialGroupNode materialGroup)
        {
            _materialGroup = materialGroup;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(Guid) || sourceType == typeof(McObjectId);
        }

        /// <summary>
        /// Only a string target with a material layer collection value yields its Name; every other
        /// case returns an empty string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var node = value as IMaterialLayerCollectionNode;
                if (node != null)
                {
                    return node.Name;
                }
            }

            return string.Empty;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var guid = Guid.Empty;
            var isGuid = false;
            // Guid and McObjectId inputs, and strings that parse as a Guid, all end in the id
            // lookup below.
            if (value is Guid)
            {
                guid = (Guid)value;
                isGuid = true;
                
            }
            if (value is McObjectId)
            {
                guid = ((McObjectId)value).ToGuid();
                isGuid = true;
            }

            var stringValue = value as string;
            if (stringValue != null)
            {
                try
                {
                    guid = new Guid(stringValue);
                    isGuid = true;
                }
                catch (Exception)
                {
                    isGuid = false;
                }

                // Reached only for a string that is not a Guid; "NotSpecified", the placeholder's
                // name, maps back to a new placeholder.
                if (!isGuid)
                {
                    var emptyMLC = new EmptyMaterialLayerColleciton();
                    if (stringValue == emptyMLC.Name)
                    {
                        return emptyMLC;
                    }
                }
            }

            if (isGuid)
            {
                // An id with no matching material falls back to the placeholder rather than null.
                IMaterialLayerCollectionNode materialLayerCollectionNode = _materialGroup.GetMaterials(guid);
                return materialLayerCollectionNode ?? new EmptyMaterialLayerColleciton();
            }

            // Other strings are matched by exact, case-sensitive name; the first match wins, and
            // no match gives null.
            return _materialGroup.Materials.FirstOrDefault(material => material.Name == stringValue);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return _materialGroup != null;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The placeholder comes first, followed by the group's materials in their own order.
            var list = new[] { new EmptyMaterialLayerColleciton() }.Cast<IMaterialLayerCollectionNode>().ToList();
            list.AddRange(_materialGroup.Materials);
            return new StandardValuesCollection(list);
        }
    }
}
