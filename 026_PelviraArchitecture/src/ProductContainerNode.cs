using Pelvira.Architecture.Persistance;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture {
    /// <summary>
    /// Тип объекта, содержащего проекты IfcProduct (IfcSite; IfcBuilding).
    /// </summary>
    internal abstract class ProductContainerNode : ProjectArchNodeBase {
        /// <summary>
        /// ctor.
        /// </summary>
        protected ProductContainerNode(INodeStorage nodeStorage) : base(nodeStorage) {
        }

        /// <summary>
        /// Конструктор создания новых объектов.
        /// </summary>
        protected ProductContainerNode(ArchNodeBase parentNode) : base(parentNode) {
        }

        #region GetMainProducts
        /// <summary>
        /// Получить все объекты, продукты которых являются основными, среди всех этажей, содержащихся в данном объекте (SiteNode или BuildingNode).
        /// </summary>
        public IEnumerable<ProductNodeBase> GetMainProducts() {
            return GetMainProducts<ProductNodeBase>();
        }

        /// <summary>
        /// Получить все объекты, продукты которых являются основными, среди всех этажей, содержащихся в данном объекте (SiteNode или BuildingNode).
        /// </summary>
        public IEnumerable<TProductNode> GetMainProducts<TProductNode>() where TProductNode : ProductNodeBase {
            // Looks only at direct floor-plan children of this container. Products on floor plans
            // that belong to nested buildings are not collected.
            var mainProducts = new List<TProductNode>();
            foreach(FloorPlanNodeBase floorPlan in GetChildren<FloorPlanNodeBase>(false)){
                // Only products with IsMain set are kept. For example, a floor plan with three
                // products of which one is main adds one item.
                mainProducts.AddRange(floorPlan.GetProducts<TProductNode>().Where(product => product.IsMain));
            }
            return mainProducts;
        }
        #endregion
    }
}
