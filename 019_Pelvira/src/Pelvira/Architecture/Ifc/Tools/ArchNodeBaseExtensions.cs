/*
 * Extension methods that keep IFC identity on an ArchNodeBase as node properties: the global id as
 * a string made by IfcGuidConverter, the integer IfcId and the IfcType name. Each getter reads the
 * matching key from ARRoot.PropertyNames.
 */
using Pelvira.Geometry;
using System;
using Pelvira.Ifc.IfcViewer.Tools;

namespace Pelvira.Architecture.Ifc.Tools
{
    static class ArchNodeBaseExtensions
    {
        internal static Guid GetIfcGuid(this ArchNodeBase node)
        {
            // An absent or empty value, or any exception from the conversion, all give Guid.Empty,
            // so a malformed string looks the same as no id.
            var value = node.GetProperty(ARRoot.PropertyNames.IfcGuid, string.Empty);
            if (string.IsNullOrEmpty(value))
                return Guid.Empty;
            try
            {
                return IfcGuidConverter.ConvertFromBase64(value);
            }
            catch (Exception)
            {
                // ignored
            }
            return Guid.Empty;
        }

        internal static void SetIfcGuid(this ArchNodeBase node, Guid guid)
        {
            node.SetProperty(ARRoot.PropertyNames.IfcGuid, IfcGuidConverter.ConvertToBase64(guid));
        }

        internal static int? GetIfcId(this ArchNodeBase node)
        {
            // null is passed as the fallback for when no IfcId is stored.
            return node.GetProperty<int?>(ARRoot.PropertyNames.IfcId, null);
        }

        internal static void SetIfcId(this ArchNodeBase node, int id)
        {
            node.SetProperty(ARRoot.PropertyNames.IfcId, id);
        }

        internal static string GetIfcType(this ArchNodeBase node)
        {
            return node.GetProperty(ARRoot.PropertyNames.IfcType, null as string);
        }

        internal static void SetIfcType(this ArchNodeBase node, string ifcType)
        {
            node.SetProperty(ARRoot.PropertyNames.IfcType, ifcType);
        }
    }
}
