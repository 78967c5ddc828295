using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Ifc.IfcViewer.Tools;

namespace Pelvira.Ifc.IfcViewer
{
    /// <summary>
    /// Provides the extension methods that address the legacy functionality for <see cref="IMcIfcEntity"/> type.
    /// </summary>
    public static class IfcEntityLegacySupportExtensions
    {
        /// <summary>
        /// A legacy method for obtaining a property for an IFC entity. Supposedly to be used instead of fading EntProperties.
        /// </summary>
        public static McDynamicProperty GetProperty(this McIfcEntity mcIfcEntity, string propertyName)
        {
            // A null entity yields null rather than throwing.
            if (mcIfcEntity != null)
            {
                var properties = mcIfcEntity.GetProperties(out _);
                // This is a prefix match on the system name, so the first property whose name
                // starts with propertyName wins. Returns null if none starts with it.
                return properties.FirstOrDefault(p => p.Name.StartsWith(propertyName));
            }
            return null;
        }

        /// <summary>
        /// A legacy method for obtaining properties for an IFC entity. Supposedly to be used instead of non-thread-safe EntProperties. Sets bExclusive to true.
        /// </summary>
        public static ICollection<McDynamicProperty> GetProperties(this McIfcEntity mcIfcEntity, out bool bExclusive)
        {
            // Always true, for every input including null.
            bExclusive = true; // no snapshots of properties ever existed before
            if (mcIfcEntity != null)
            {
                // Only the IFC property group is read. Each call builds a new array of wrappers
                // around the current properties.
                var properties = mcIfcEntity.DbEntity.GetProperties(McProperties.PropertyType.Ifc);
                // I return a copy of McProperties because nobody is going to store handles; this way I'm free to modify their linking
                McPropertyWrapper[] currentProperties = properties.GetProps().Select(prop => new McPropertyWrapper(prop)).ToArray();
                return currentProperties;
            }
            // A null entity gives an empty collection, so callers can enumerate without a null
            // check.
            return new McDynamicProperty[0];
        }

        /// <summary>
        /// Reads the GlobalId attribute and converts it from its base64 form. A null entity or a
        /// value that cannot be converted gives Guid.Empty.
        /// </summary>
        public static Guid GetIfcGuid(this McIfcEntity mcIfcEntity)
        {
            if (mcIfcEntity != null)
            {
                var stringValue = mcIfcEntity.GetAttributeProperty("GlobalId") as string;
                if (IfcGuidConverter.TryConvertFromBase64(stringValue, out Guid guid))
                {
                    return guid;
                }
            }
            return Guid.Empty;
        }

        public static void AddProperty(this IMcIfcEntity mcIfcEntity, IfcProperty property)
        {
            if (mcIfcEntity != null)
            {
                // A null entity is ignored. Otherwise property must be non-null, because its
                // members are read here.
                mcIfcEntity.AddProperty(property.Name, property.Category, property.CategoryIndex, property.Value);
            }
        }
    }


    /// <summary>
    /// Forwards every member to the wrapped McProperty.
    /// </summary>
    internal class McPropertyWrapper : McDynamicProperty
    {
        private readonly McProperty _p;

        public McPropertyWrapper(McProperty p)
        {
            _p = p;
        }

        public override Type PropertyType => _p.PropertyType;

        public override string Name => _p.Name;

        public override string Category => _p.Category;

        public override string DisplayName => _p.DisplayName;

        public override object GetValue()
        {
            return _p.GetValue();
        }

        public override bool SetValue(object val)
        {
            _p.SetValue(val);
            return true;
        }
    }
}
