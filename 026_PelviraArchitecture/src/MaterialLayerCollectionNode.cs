/*
 * Persists a layered material as a node whose MaterialLayerNode children each hold one layer,
 * ordered by their stored Index. Reading Materials builds a fresh MaterialLayerCollection in index
 * order and logs any unexpected index. Writing Materials erases every child, recreates the
 * children numbered from 0, then notifies the project mediator for the style group of the
 * enclosing material group's category. AddMaterialLayer and GetMaterialLayer convert between node
 * and layer, carrying the width, priority, material name, hatch and hatch line settings. Of the
 * material, only its name survives the round trip.
 */
using System;
using System.Drawing;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Materials;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Описывает слоистый материал.
    /// </summary>
    internal class MaterialLayerCollectionNode : ProjectArchNodeBase, IMaterialLayerCollectionNode
    {
        #region ArchSolutionNode implementation

        public MaterialLayerCollectionNode(MaterialsObjectProjectStorer parent)
            : base(parent)
        {
        }

        public MaterialLayerCollectionNode(MaterialGroupNode parent)
            : base(parent)
        {
        }

        public MaterialLayerCollectionNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        #endregion

        #region IMaterialLayerCollectionProvider properties

        public MaterialLayerCollectionBase Materials
        {
            get
            {
                // A new collection is built on each get, so editing it changes nothing stored
                // unless it is assigned back.
                var result = new Pelvira.Architecture.Materials.MaterialLayerCollection();

                // Для всех слоёв в порядке их индексов
                var materials = GetChildren<MaterialLayerNode>(false)
                                .Where(layer => layer != null)
                                .OrderBy(x => x.Index);

                // Counts the position each layer should have. For children with indices 0, 1 and
                // 3, the third logs "Expected index: 2. Actual index: 3." but is still added in
                // sorted order.
                int actualIndex = 0;
                foreach (var layerNode in materials)
                {
                    // Проверка индекса слоя
                    if (layerNode.Index != actualIndex)
                    {
                        ErrorManager.OutputMessage(
                            String.Format("Wrong material layer index was found in {0} (ID={1}). Expected index: {2}. Actual index: {3}.",
                                           GetType(), Id, actualIndex, layerNode.Index));
                    }
                    actualIndex++;

                    var layer = GetMaterialLayer(layerNode);
                    result.Add(layer);
                }

                return result;
            }
            set
            {
                // Every existing layer child is erased first, so the setter replaces the layers
                // rather than merging them.
                var oldLayers = GetChildren<MaterialLayerNode>(false);
                foreach (var layer in oldLayers)
                {
                    layer.Erase();
                }

                // A null value leaves the node with no layers.
                if (value != null)
                {
                    int addedLayers = 0;
                    foreach (var layer in value)
                    {
                        // Each layer's stored Index is its position in the assigned sequence,
                        // starting at 0.
                        AddMaterialLayer(layer, addedLayers);
                        addedLayers++;
                    }
                }

                // The mediator is notified only when both an ancestor material group and a project
                // are found.
                var group = MaterialGroup;
                if (group != null)
                {
                    var project = Project;
                    if (project != null)
                    {
                        ProjectNode.Mediator.MaterialLayerCollectionChanged(project.StylesRoot.GetStyleGroup(group.Category), this);
                    }
                }
            }
        }



        #endregion

        #region IMaterialLayerCollectionProvider methods

        /// <summary>
        /// Always false, and setting it throws InvalidOperationException.
        /// </summary>
        public bool ComponentsAreReversed
        {
            get { return false; }
            set { throw new InvalidOperationException(); }
        }

        #endregion

        #region protected members

        private MaterialGroupNode MaterialGroup
        {
            // The search starts at the parent, so this node itself is never returned.
            get { return NodeStorage.GetFirstAncestor<MaterialGroupNode>(HierarchyAscendStartsWith.Parent); }
        }

        /// <summary>
        /// Добавить информацию о слое материала.
        /// </summary>
        /// <param name="materialLayer">Добавляемый слой.</param>
        /// <param name="layerIndex">Индекс слоя.</param>
        private void AddMaterialLayer(MaterialLayer materialLayer, int layerIndex)
        {
            // The child constructor registers the new node in this node's storage.
            var layerNode = new MaterialLayerNode(this);
            layerNode.Index = layerIndex;
            layerNode.Width = materialLayer.Width;
            layerNode.Priority = materialLayer.Priority;
            var material = materialLayer.Material;
            layerNode.MaterialName = material != null ? material.Name : null;
            // The layer's own hatch takes precedence over the material's hatch.
            var hatch = materialLayer.Hatch ?? (material != null ? material.Hatch : null);
            if (hatch != null)
            {
                layerNode.HatchLineColor = hatch.Color;
                layerNode.HatchLineWeight = hatch.Weight;

                layerNode.SetHatch(hatch.HatchGeom);
            }
        }

        private static MaterialLayer GetMaterialLayer(MaterialLayerNode materialLayer)
        {
            var result = new MaterialLayer();

            result.Width = materialLayer.Width;
            result.Priority = materialLayer.Priority;

            var materialName = materialLayer.MaterialName;
            if (!String.IsNullOrEmpty(materialName))
            {
                // Only the name is restored. The other constructor arguments are fixed empty or
                // zero values and are not looked up.
                result.Material = new Material(materialName, "", 0, null);
            }

            EntityGeometry hatchEntity;
            var hatch = materialLayer.GetHatch();
            if (hatch != null)
            {
                // The hatch line colour and weight are restored from the layer node's properties.
                hatchEntity = new EntityGeometry(hatch);
                hatchEntity.Color = materialLayer.HatchLineColor;
                hatchEntity.Weight = materialLayer.HatchLineWeight;
            }
            else
            {
                hatchEntity = null;
            }
            result.Hatch = hatchEntity;

            return result;
        }
        #endregion

        #region Overrides

        public override string ToString()
        {
            // Name is read only inside a read transaction. If BeginWith returns null, the result
            // is an empty string.
            using (var transaction = NodeStorageTransaction.BeginWith(this, TransactionTypes.Read))
            {
                if (transaction != null)
                {
                    return Name;
                }
            }

            return String.Empty;
        }
        #endregion
    }
}
