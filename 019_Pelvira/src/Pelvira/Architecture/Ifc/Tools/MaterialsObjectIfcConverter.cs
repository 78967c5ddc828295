/*
 * Converts material layer sets between the LorreVan IFC types and the Architecture types. The
 * static methods read IFC data in; the instance methods build a LorreVan MaterialLayerSet back
 * from a MaterialLayerCollection, keeping each layer's width and material name and making every
 * layer Solid.
 */
using System;
using System.Linq;
using LorreVan;
using Xbim.Ifc4.Interfaces;

namespace Pelvira.Architecture.Ifc.Tools
{
    class MaterialsObjectIfcConverter
    {
        public MaterialsObjectIfcConverter()
        {
        }

        /// <summary>
        /// Null input and the default single-layer set both give an empty collection; otherwise
        /// priorities count down from the layer count, so three layers get 3, 2 and 1 in set order.
        /// </summary>
        public static MaterialLayerCollection Convert(LorreVan.MaterialLayerSet materialsInfo)
        {
            var materialsInternal = new MaterialLayerCollection();
            if (materialsInfo == null)
                return materialsInternal;

            if (Helpers.IsDefaultMaterialLayerSet(materialsInfo))
                return materialsInternal;
            var priority = materialsInfo.Count();
            foreach (var materials in materialsInfo)
            {
                var materialLayer = Convert(materials);
                materialLayer.Priority = priority;
                materialsInternal.Add(materialLayer);
                priority--;
            }
                
            return materialsInternal;
        }

        public static MaterialLayerCollection Convert(LorreVan.MaterialLayerSetUsage materialsInfo)
        {
            var materials = new MaterialLayerCollection();
            if (materialsInfo == null)
                return materials;

            return Convert(materialsInfo.MaterialLayerSet);
        }

        LorreVan.MaterialLayerSet Convert(MaterialLayerCollection materials)
        {
            // Typing the delegate as a Func taking Architecture.MaterialLayer picks the instance
            // overload among the several Convert methods.
            Func<Architecture.MaterialLayer, LorreVan.MaterialLayer> convertFunc = Convert;
            return new LorreVan.MaterialLayerSet(materials.Select(convertFunc).ToList(), null);
        }

        LorreVan.MaterialLayer Convert(Architecture.MaterialLayer materialLayer)
        {
            return new LorreVan.MaterialLayer(materialLayer.Width, Convert(materialLayer.Material), MaterialLayerType.Solid);
        }

        LorreVan.Material Convert(Pelvira.Architecture.ArchMaterial material)
        {
            if (material == null)
                return null;

            return new LorreVan.Material(material.Name);
        }

        static Architecture.MaterialLayer Convert(LorreVan.MaterialLayer materialLayer)
        {
            return new Architecture.MaterialLayer(materialLayer.Thickness) { Material = Convert(materialLayer.Material) };
        }

        static Pelvira.Architecture.ArchMaterial Convert(LorreVan.Material material)
        {
            if (material == null)
                return null;

            // Only the material name is carried over; the other ArchMaterial arguments are fixed
            // values.
            return new ArchMaterial(material.Name, string.Empty, 0, null);
        }
    }
}
