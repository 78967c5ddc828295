/*
 * Node that keeps material layers in a MaterialLayerCollectionNode child. Reading returns the
 * first direct child's materials, or null if there is none. Assigning null erases that child, and
 * assigning a value creates the child when missing. Reversal is always false, and setting it
 * throws.
 */
using System;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
	internal class MaterialsObjectProjectStorer : ArchNodeBase, IMaterialLayersObject
	{
		public MaterialsObjectProjectStorer(IHierarchycalRepository nodeRepository) : base(nodeRepository)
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
				var materialCollectionNode = GetMaterialLayerCollectionNode();
				if (materialCollectionNode == null)
					return null;
				return materialCollectionNode.Materials;
			}
			set
			{
				if (value == null)
				{
					var materialCollectionNode = GetMaterialLayerCollectionNode();
					if (materialCollectionNode != null)
						materialCollectionNode.Erase();
				}
				else
				{
					// Creating the node with this as parent registers it in this node's
					// repository.
					var node = GetMaterialLayerCollectionNode() ?? new MaterialLayerCollectionNode(this);
					node.Materials = value;
				}
			}
		}

		public bool ComponentsAreReversed
		{
			get
			{
				return false;
			}
			set
			{
				throw new InvalidOperationException();
			}
		}
	}
}
