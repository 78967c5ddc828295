/*
 * Keeps a material layer collection in a child MaterialLayerCollectionNode. Reading looks up the
 * first such child, writing reuses it or creates one under this node, and writing null erases it.
 */
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class MaterialsObjectProjectStorer : ArchNodeBase, IMaterialLayersObject
    {
        public MaterialsObjectProjectStorer(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        #region IMaterialLayersObject

        public MaterialLayerCollectionNode GetMaterialLayerCollectionNode()
        {
            return this.GetChildren<MaterialLayerCollectionNode>(false).FirstOrDefault();
        }
        
        public MaterialLayerCollection Materials
        {
            get
            {
                var node = GetMaterialLayerCollectionNode();
                return node == null ? null : node.Materials;
            }

            set
            {
                if (value == null)
                {
                    var node = this.GetMaterialLayerCollectionNode();
                    node?.Erase();
                }
                else
                {
                    (this.GetMaterialLayerCollectionNode() ?? new MaterialLayerCollectionNode(this)).Materials = value;
                }
            }
        }
        
        /// <summary>
        /// Always reads false, and any attempt to set it throws InvalidOperationException.
        /// </summary>
        public bool ComponentsAreReversed
        {
            get => false;
            set => throw new System.InvalidOperationException();
        }
        #endregion
    }
}
