/*
 * A floor plan that belongs to a storey and, through its constructor, starts as a copy of the
 * building's ubiquitous floor plan. Copying to another storey builds a fresh plan that way, then
 * adds only this plan's own products. Within one storey, copies point their MainObject at a shared
 * main plan, and that link is how dependents are found. Erasing cascades first to those
 * dependents, then to products, then to the base.
 */
using System.Collections.Generic;
using System.Linq;

using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    internal class FloorPlanNode :
        FloorPlanNodeBase
    {
        #region  Initialize

        public FloorPlanNode(INodeStorage nodeStorage)
            :base(nodeStorage)
        { }

        public FloorPlanNode(StandardStoreyNode storeyNode)
            : base(storeyNode)
        {
            // When there is no storey, building or ubiquitous plan, construction stops early:
            // MainObject stays unset and no products are copied.
            if (storeyNode == null)
                return;

            var building = storeyNode.Building;

            if (building == null)
                return;

            var ubiquitousFloorPlan = building.UbiquitousFloorPlan;

            if(ubiquitousFloorPlan == null)
                return;
            
            MainObject = ubiquitousFloorPlan;

            foreach (var product in ubiquitousFloorPlan.GetProducts())
            {
                product.CopyTo(this);
            }
        }

        #endregion
        public StandardStoreyNode Storey => NodeStorage.GetFirstAncestor<StandardStoreyNode>(HierarchyAscendStartsWith.Parent);

        public virtual FloorPlanNode CopyTo(StandardStoreyNode storey)
        {                       
            if (storey == null)
                return null;

            FloorPlanNode result = new FloorPlanNode(storey);

            foreach(var product in GetProducts())
            {
                // Products tracing back to a ubiquitous plan are skipped, since the constructor
                // above already copied the building's ubiquitous products.
                if (product.MainProduct.FloorPlan is UbiquitousFloorPlanNode)
                    continue;

                product.CopyTo(result);
            }

            // On the same storey, the copy links to this plan's main plan if that is a
            // FloorPlanNode, else to this plan, so copies of copies share one main plan.
            if (Equals(Storey, storey))
                result.MainObject = MainObject as FloorPlanNode ?? this;

            return result;
        }

        /// <summary>
        /// The box that holds every product of the plan that tells its bounds; null when none does.
        /// </summary>
        public Pelvira.Geometry.BoundBlock GetProductsBoundBlock()
        {
            return GetProducts()
                .Select(product => product.GetBoundBlock())
                .Where(bound => bound != null)
                .Select(bound => new Pelvira.Geometry.BoundBlock(bound))
                .GetBoundBlock();
        }

        public override IEnumerable<FloorPlanNodeBase> GetDependentFloorPlans()
        {
            // Dependents are the other plans on this plan's storey whose MainObject is this plan.
            return Storey.FloorPlans.Where(floorPlan => Equals(floorPlan.MainObject, this) && !Equals(floorPlan, this));
        }

        public override void Erase()
        {
            // Dependents go before this plan's own products and base erase.
            foreach (var dependentFloorPlan in GetDependentFloorPlans())
            {
                dependentFloorPlan.Erase();
            }

            foreach (var product in GetProducts())
            {
                product.Erase();
            }

            base.Erase();
        }

    }
}
