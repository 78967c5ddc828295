/*
 * Converts materials both ways between the architecture model and IFC layer sets.
 * ConvertMaterialsFrom builds a named layer set from an object's style or from its own layers. The
 * static Convert overloads turn a layer set, or a set usage, back into a layer collection with
 * descending priorities. Invert returns a reversed copy.
 */
using Pelvira.Architecture.Materials;
using LorreVan;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture.Ifc.Tools
{
    internal class MaterialsObjectIfcConverter
    {
        public MaterialLayerSet ConvertMaterialsFrom(IStyledMaterialObject materialsObject)
        {
            var style = materialsObject.Style;

            string materialLayerSetName;
            MaterialLayerCollectionBase materialLayers;

            // Layers held by a style under "material_layers_id" take precedence over the object's
            // own layers, and their collection node supplies the set name.
            if (style == null || !style.StyleProperties.Has("material_layers_id"))
            {
                materialLayers = materialsObject.Materials;
                materialLayerSetName = ARRoot.GenerateMaterialCollectionName(materialLayers);
            }
            else
            {
                var materialLayerCollectionNode = (IMaterialLayerCollectionNode)style.StyleProperties.GetProperty("material_layers_id").GetValue();
                materialLayers = materialLayerCollectionNode.Materials;
                materialLayerSetName = materialLayerCollectionNode.Name;
            }

            // An object with no layers still exports a single default layer as thick as the object
            // itself, and that set is left unnamed.
            if (materialLayers == null || !materialLayers.Any())
                return Tools.Helpers.GetDefaultMaterialLayerSet(materialsObject.Thickness);

            var ifcLayers = Convert(materialLayers);
            ifcLayers.Name = materialLayerSetName;
            return ifcLayers;
        }

        public static MaterialLayerCollection Convert(MaterialLayerSet materialsInfo)
        {
            var result = new MaterialLayerCollection();
            if (materialsInfo == null)
                return result;

            // A set recognized by IsDefaultMaterialLayerSet converts to an empty collection rather
            // than one blank layer.
            if (Helpers.IsDefaultMaterialLayerSet(materialsInfo))
                return result;

            // Priorities count down from the layer count, so three layers get 3, 2 and 1 in set
            // order.
            var priority = Enumerable.Count<LorreVan.MaterialLayer>(materialsInfo);
            foreach (var ifcLayer in materialsInfo)
            {
                var mcLayer = Convert(ifcLayer);
                mcLayer.Priority = priority;
                result.Add(mcLayer);
                priority--;
            }

            return result;
        }

        public static MaterialLayerCollection Convert(MaterialLayerSetUsage materialsInfo)
        {
            var result = new MaterialLayerCollection();
            if (materialsInfo == null)
                return result;

            return Convert(materialsInfo.MaterialLayerSet);
        }

        public static MaterialLayerCollection Invert(MaterialLayerCollection materialLayers)
        {
            var result = new MaterialLayerCollection();
            // The result holds clones of the layers in reverse order.
            result.AddRange(materialLayers.Select(materialLayer => (Architecture.MaterialLayer)materialLayer.Clone()).Reverse());
            return result;
        }

        MaterialLayerSet Convert(MaterialLayerCollectionBase materials)
        {
            return new MaterialLayerSet(materials.Select(Convert).ToList());
        }

        LorreVan.MaterialLayer Convert(Architecture.MaterialLayer materialLayer)
        {
            return new LorreVan.MaterialLayer(materialLayer.Width, Convert(materialLayer.Material));
        }

        LorreVan.Material Convert(IMaterial material)
        {
            if (material == null)
                return null;

            return new LorreVan.Material(material.Name);
        }

        static Architecture.MaterialLayer Convert(LorreVan.MaterialLayer materialLayer)
        {
            var result = new Architecture.MaterialLayer(materialLayer.Thickness)
            {
                Material = Convert(materialLayer.Material),
            };
            return result;
        }

        static Pelvira.Architecture.Materials.IMaterial Convert(LorreVan.Material material)
        {
            if (material == null)
                return null;
            // Only the material name carries over; the second constructor argument is an empty
            // string.
            return new Pelvira.Architecture.Materials.Material(material.Name, string.Empty);
        }
    }
}
