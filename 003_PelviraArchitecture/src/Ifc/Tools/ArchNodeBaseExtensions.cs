/*
 * Stores and reads a node's IFC identity as project properties named "IfcGlobalId", "IfcId" and
 * "IfcType". The GUID is kept as a base64 string through IfcGuidConverter.
 */
namespace Pelvira.Architecture.Ifc.Tools
{
    using System;

    internal static class ArchNodeBaseExtensions
    {
        internal static Guid GetIfcGuid(this ArchNodeBase node)
        {
            var base64 = node.GetPrjProperty<string>("IfcGlobalId", string.Empty);
            // A missing or empty property yields Guid.Empty.
            if (string.IsNullOrEmpty(base64))
                return Guid.Empty;
            // A string that fails to convert also yields Guid.Empty; the exception is swallowed.
            try
            {
                return IfcGuidConverter.ConvertFromBase64(base64);
            }
            catch (Exception)
            {
            }

            return Guid.Empty;
        }

        internal static void SetIfcGuid(this ArchNodeBase node, Guid guid)
        {
            node.SetPrjProperty("IfcGlobalId", IfcGuidConverter.ConvertToBase64(guid));
        }

        internal static int? GetIfcId(this ArchNodeBase node)
        {
            // Null when the node carries no IfcId.
            return node.GetPrjProperty<int?>("IfcId", null);
        }

        internal static void SetIfcId(this ArchNodeBase node, int id)
        {
            node.SetPrjProperty("IfcId", id);
        }

        internal static string GetIfcType(this ArchNodeBase node)
        {
            return node.GetPrjProperty<string>("IfcType", null);
        }

        internal static void SetIfcType(this ArchNodeBase node, string ifcType)
        {
            node.SetPrjProperty("IfcType", ifcType);
        }
    }
}
