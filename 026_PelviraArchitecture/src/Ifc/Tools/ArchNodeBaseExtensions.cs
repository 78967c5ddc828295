/*
 * Stores a node's IFC identity as named node properties: the global id as a base64 string under
 * "IfcGlobalId", an integer under "IfcId" and the type name under "IfcType". Each value has a
 * paired getter and setter.
 */
using Pelvira.Ifc.IfcViewer.Tools;
using System;

namespace Pelvira.Architecture.Ifc.Tools
{
    internal static class ArchNodeBaseExtensions
    {
        internal static Guid GetIfcGuid(this ArchNodeBase node)
        {
            // A missing property reads as an empty string, so an absent id and an empty id both
            // end up as Guid.Empty.
            var base64 = node.GetProperty("IfcGlobalId", string.Empty);
            if (string.IsNullOrEmpty(base64))
            {
                return Guid.Empty;
            }

            // A stored string that the converter rejects is also returned as Guid.Empty instead of
            // throwing.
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
            node.SetProperty("IfcGlobalId", IfcGuidConverter.ConvertToBase64(guid));
        }

        internal static int? GetIfcId(this ArchNodeBase node)
        {
            return node.GetProperty<int?>("IfcId", null);
        }

        internal static void SetIfcId(this ArchNodeBase node, int id)
        {
            node.SetProperty("IfcId", id);
        }

        internal static string GetIfcType(this ArchNodeBase node)
        {
            return node.GetProperty<string>("IfcType", null);
        }

        internal static void SetIfcType(this ArchNodeBase node, string ifcType)
        {
            node.SetProperty("IfcType", ifcType);
        }
    }
}
