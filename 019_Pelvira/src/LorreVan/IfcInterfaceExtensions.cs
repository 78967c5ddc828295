/*
 * Sets the material of a material-association relation in either the IFC2x3 or the IFC4 object
 * model, converting the material to the select type of whichever schema the relation's class
 * belongs to.
 */
using Xbim.Ifc2x3.ActorResource;
using Xbim.Ifc2x3.ProductExtension;

namespace LorreVan
{
    internal static class IfcInterfaceExtensions
    {
        private static Xbim.Common.Step21.XbimSchemaVersion GetSchemaVersion(Xbim.Common.IModel model)
        {
            Xbim.Common.Step21.XbimSchemaVersion version = Xbim.Common.Step21.XbimSchemaVersion.Unsupported;
            foreach (string schema in model.Header.FileSchema.Schemas)
            {
                if (string.Equals(schema, "Ifc4", System.StringComparison.OrdinalIgnoreCase))
                    version = Xbim.Common.Step21.XbimSchemaVersion.Ifc4;
                else if (schema.StartsWith("Ifc2x", System.StringComparison.OrdinalIgnoreCase))
                    version = Xbim.Common.Step21.XbimSchemaVersion.Ifc2X3;
                else
                    throw new System.NotSupportedException("Only IFC2x3 and IFC4 schemas are supported.");
            }
            return version;
        }

        /// <summary>
        /// The relation's concrete class picks the branch: the IFC2x3 class is tried first, then
        /// the IFC4 one. A relation of neither class is left unchanged.
        /// </summary>
        public static void SetRelatingMaterial(this Xbim.Ifc4.Interfaces.IIfcRelAssociatesMaterial ifcRel, Xbim.Ifc4.Interfaces.IIfcMaterialSelect material)
        {
            Xbim.Ifc2x3.ProductExtension.IfcRelAssociatesMaterial ifcrel2x3 = ifcRel as Xbim.Ifc2x3.ProductExtension.IfcRelAssociatesMaterial;
            if (ifcrel2x3 != null)
            {
                // The material is converted with an as-cast, which gives null when it is not this
                // schema's IfcMaterialSelect.
                Xbim.Ifc2x3.MaterialResource.IfcMaterialSelect materialSelect = material as Xbim.Ifc2x3.MaterialResource.IfcMaterialSelect;
                ifcrel2x3.RelatingMaterial = materialSelect;
                return;
            }
                
            Xbim.Ifc4.ProductExtension.IfcRelAssociatesMaterial ifcrel4 = ifcRel as Xbim.Ifc4.ProductExtension.IfcRelAssociatesMaterial;
            if (ifcrel4 != null)
            {
                Xbim.Ifc4.MaterialResource.IfcMaterialSelect materialSelect = material as Xbim.Ifc4.MaterialResource.IfcMaterialSelect;
                ifcrel4.RelatingMaterial = materialSelect;
                return;
            }
        }

    }
}
