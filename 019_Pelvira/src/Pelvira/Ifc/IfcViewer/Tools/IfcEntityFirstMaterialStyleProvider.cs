/*
 * Colours an entity from the surface style of the first material attached to its MaterialElement.
 * When the object, its materials or a first material is missing, it sets Gray with transparency
 * 0.0 and then lets an optional fallback provider adjust those values.
 */
using System.Drawing;
using System.Linq;
using Xbim.Common.Geometry;
using LorreVan;
using LorreVan.IfcAccess;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    /// <summary>
    /// Выполняет наиболее точное распознавание цвета и прозрачности для IfcEntity.
    /// Такие данные содержатся в StyleItem, которые связаны с IfcMaterials,
    /// присоединенных к IfcEntity.
    /// </summary>
    internal class IfcEntityFirstMaterialStyleProvider : IIfcEntityStyleProvider
    {
        private readonly IIfcEntityStyleProvider _fallbackStyleProvider;

        public IfcEntityFirstMaterialStyleProvider(IIfcEntityStyleProvider fallbackStyleProvider)
        {
            _fallbackStyleProvider = fallbackStyleProvider;
        }

        /// <summary>
        /// Once a first material exists, the method returns here even if the style yields no colour
        /// or transparency, so the caller's incoming values stay. The fallback is reached only when
        /// no material is found.
        /// </summary>
        public void ProvideColorAndTransparency(XbimShapeInstance instance, MaterialElement ifcObject, ref Color clr, ref double transparency)
        {
            if (ifcObject != null)
            {
                var materials = ifcObject.Materials;
                if (materials != null)
                {
                    // Only the first material is used; later materials do not affect the colour.
                    var material = materials.Materials.FirstOrDefault();
                    if (material != null)
                    {
                        var styleAccessor = new IfcStyleAccessor(material.GetSurfaceStyle());
                        var color = styleAccessor.GetPlainColor();
                        if (color != null)
                        {
                            clr = color.Value;
                        }
                        var transp = styleAccessor.GetTransparency();
                        if (transp != null)
                        {
                            transparency = transp.Value;
                        }
                        return;
                    }
                }
            }

            // In the chain built by CreateConverterFor the fallback is null, so these defaults are
            // the final result.
            clr = Color.Gray;
            transparency = 0.0;
            if (_fallbackStyleProvider != null)
            {
                _fallbackStyleProvider.ProvideColorAndTransparency(instance, ifcObject, ref clr, ref transparency);
            }
        }
    }
}
