/*
 * Exposes material layers, stored as the first MaterialLayerCollectionNode child of this node,
 * through IMaterialLayersObject. Reading returns null when no such child exists. Assigning null
 * erases the child, and assigning a collection reuses the existing child or creates a new one with
 * this node as its parent.
 */
using System.Linq;

namespace Pelvira.Architecture.Persistance
{
    internal class MaterialsObjectProjectStorer : ArchNodeBase, IMaterialLayersObject
    {
        public MaterialsObjectProjectStorer(INodeStorage nodeStorage)
            : base(nodeStorage)
        {

        }

        public MaterialLayerCollectionNode GetMaterialLayerCollectionNode()
        {
            return GetChildren<MaterialLayerCollectionNode>(false).FirstOrDefault();
        }

        public MaterialLayerCollectionBase Materials
        {
            get
            {
                var ms = GetMaterialLayerCollectionNode();
                return ms?.Materials;
            }
            set
            {
                if (value == null)
                {
                    var mlcNode = GetMaterialLayerCollectionNode();
                    mlcNode?.Erase();
                }
                else
                {
                    var msNode = GetMaterialLayerCollectionNode() ?? new MaterialLayerCollectionNode(this);
                    msNode.Materials = value;
                }
            }
        }

        public bool ComponentsAreReversed
        {
            // Components are never reported as reversed, and the flag cannot be set.
            get { return false; }
            set { throw new System.InvalidOperationException(); }
        }
    }
}
