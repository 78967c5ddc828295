using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal abstract class ProductContainerNode : ProjectArchNodeBase
    {
        protected ProductContainerNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        protected ProductContainerNode(ArchNodeBase parentNode) : base(parentNode)
        {
        }

        /// <summary>
        /// Get all main products on all floor plans belonging to this product container (e.g. storey, site, building)
        /// </summary>
        public IEnumerable<ProductNodeBase> GetMainProducts()
        {
            return GetMainProducts<ProductNodeBase>();
        }

        /// <summary>
        /// Get all main products on all floor plans belonging to this product container (e.g. storey, site, building)
        /// </summary>
        public IEnumerable<TProductNode> GetMainProducts<TProductNode>()
            where TProductNode : ProductNodeBase
        {
            var result = new List<TProductNode>();
            foreach (var floorPlan in GetChildren<FloorPlanNodeBase>())
            {
                result.AddRange(floorPlan.GetProducts<TProductNode>()
                                  .Where(product => product.IsMain));
            }
            return result;
        }
    }
}
