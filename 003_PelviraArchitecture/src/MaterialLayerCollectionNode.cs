/*
 * A named, persisted collection of material layers kept under a material store. Layers are stored
 * as MaterialLayerNode children numbered by Index. The Materials getter rebuilds MaterialLayer
 * objects from them in index order. The setter replaces all children and then asks the project's
 * event mediator to refresh the styles in the store's category that use this collection.
 */
using System;
using System.Drawing;
using System.Linq;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Constants;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class MaterialLayerCollectionNode : ProjectArchNodeBase, IMaterialLayerCollectionNode
    {
        public MaterialLayerCollectionNode(MaterialsObjectProjectStorer parent) : base(parent)
        {

        }

        public MaterialLayerCollectionNode(MaterialManagerStoreNode parent) : base(parent)
        {

        }

        public MaterialLayerCollectionNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {

        }

        public MaterialLayerCollectionBase Materials
        {
            get
            {
                var collection = new MaterialLayerCollection();
                // Children are sorted by their stored Index, so the result follows Index order,
                // not child enumeration order.
                var layers = GetChildren<MaterialLayerNode>(false).Where(layer => layer != null).OrderBy(layer => layer.Index);
                int expectedIndex = 0;

                foreach (var layer in layers)
                {
                    // A gap or a duplicate is only logged; the layer is still added. For example,
                    // indexes 0 and 2 log a message expecting 1 and finding 2, and both layers are
                    // returned.
                    if (layer.Index != expectedIndex)
                    {
                        ErrorManager.OutputMessage(string.Format("Wrong material layer index was found in {0} (ID={1}). Expected index: {2}. Actual index: {3}.",
                            GetType(), Id, expectedIndex, layer.Index));
                    }

                    expectedIndex++;
                    var materialLayer = GetMaterialLayer(layer);
                    collection.Add(materialLayer);
                }

                return collection;
            }
            set
            {
                // Existing layers are erased first so the new list fully replaces the old one; a
                // null value therefore leaves the collection empty.
                var layers = GetChildren<MaterialLayerNode>(false);
                foreach (var layer in layers)
                {
                    layer.Erase();
                }

                if (value != null)
                {
                    // Indexes are renumbered from 0 in the value's enumeration order, which
                    // satisfies the getter's check for consecutive indexes.
                    int layerIndex = 0;
                    foreach (var materialLayer in value)
                    {
                        AddMaterialLayer(materialLayer, layerIndex);
                        layerIndex++;
                    }
                }

                // Notification is skipped when there is no material store ancestor or no project.
                var factory = MaterialManagerStore;
                if (factory != null)
                {
                    var project = Project;
                    if (project != null)
                    {
                        // The styles checked for a reference to this collection are the style
                        // group that matches the store's category.
                        ProjectNode.Mediator.MaterialLayerCollectionChanged(project.StyleManager.Groups[factory.Category], this);   
                    }
                }
            }
        }

        public bool ComponentsAreReversed
        {
            get { return false; }
            set { throw new InvalidOperationException(); }
        }

        private MaterialManagerStoreNode MaterialManagerStore
        {
            // Starts at the parent and returns the nearest store ancestor, or null.
            get { return NodeRepository.GetFirstAncestor<MaterialManagerStoreNode>(HierarchyAscendStartsWith.Parent); }
        }

        private void AddMaterialLayer(MaterialLayer materialLayer, int layerIndex)
        {
            var materialLayerNode = new MaterialLayerNode(this);
            materialLayerNode.Index = layerIndex;
            materialLayerNode.Width = materialLayer.Width;
            materialLayerNode.Priority = materialLayer.Priority;
            var material = materialLayer.Material;
            materialLayerNode.MaterialName = material != null ? material.Name : null;

            var hatch = materialLayer.Hatch;
            // A layer without its own hatch takes the material's hatch. The copy is stored on the
            // layer node, so reading it back yields that hatch as the layer's own.
            if (hatch == null && material != null)
            {
                hatch = material.Hatch;
            }

            if (hatch != null)
            {
                materialLayerNode.HatchLineColor = hatch.Color;
                materialLayerNode.HatchLineWeight = hatch.Weight;
                materialLayerNode.SetHatch(hatch.HatchGeom);
            }
        }

        private static MaterialLayer GetMaterialLayer(MaterialLayerNode materialLayer)
        {
            var resultLayer = new MaterialLayer();
            resultLayer.Width = materialLayer.Width;
            resultLayer.Priority = materialLayer.Priority;
            var materialName = materialLayer.MaterialName;
            if (!string.IsNullOrEmpty(materialName))
            {
                // Only the material name is persisted, so the material comes back as a name-only
                // object with no hatch geometry.
                resultLayer.Material = new Material(materialName, string.Empty, 0, (EntityGeometry)null);
            }

            EntityGeometry hatch;
            var hatchGeom = materialLayer.GetHatch();
            // Color and weight are stored on the layer node, not on the HatchNode, and are put
            // back onto the rebuilt geometry here.
            if (hatchGeom != null)
            {
                hatch = new EntityGeometry(hatchGeom);
                hatch.Color = materialLayer.HatchLineColor;
                hatch.Weight = materialLayer.HatchLineWeight;
            }
            else
            {
                hatch = null;
            }

            resultLayer.Hatch = hatch;
            return resultLayer;
        }

        public override string ToString()
        {
            // Name is read inside a repository transaction; if none can be started, an empty
            // string is returned.
            using (var t = RepositoryTransaction.BeginWith(this))
            {
                if (t != null)
                {
                    return Name;
                }
            }

            return string.Empty;
        }
    }
}
