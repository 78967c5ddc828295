/*
 * Defines floor plans and how products spread between them. A building holds one ubiquitous plan
 * whose dependents are the plans of every storey. A new storey plan takes the ubiquitous plan as
 * its main object and receives a copy of each of its products. A plan copied onto its own storey
 * stays linked to its main plan, and erasing a plan first erases those linked plans, then its
 * products, then itself. FloorBorderNode is a product that carries a plan's name as its drawing
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class UbiquitousFloorPlanNode : FloorPlanNodeBase
    {
        public UbiquitousFloorPlanNode(Persistance.INodeStorage nodeStorage) : base(nodeStorage) { }

        public UbiquitousFloorPlanNode(BuildingNode buildingNode)
            : base(buildingNode)
        {
        }

        /// <summary>
        /// Collects the plans of all storeys of the building. These are the plans that
        /// GetDependentProducts and EnsureExistanceOnDependentFloorPlans walk for products on this
        /// plan.
        /// </summary>
        public override IEnumerable<FloorPlanNodeBase> GetDependentFloorPlans()
        {
            var dependantFloorPlans = new List<FloorPlanNodeBase>();
            foreach (StandardStoreyNode storey in Building.Storeys)
            {
                dependantFloorPlans.AddRange(storey.FloorPlans);
            }
            return dependantFloorPlans;
        }
    }

    internal class FloorPlanNode : FloorPlanNodeBase
    {
        #region Ctors

        public FloorPlanNode(Persistance.INodeStorage nodeStorage) : base(nodeStorage) { }

        /// <summary>
        /// Each guard returns early. A missing storey, building or ubiquitous plan leaves the new
        /// plan with no main object and no products.
        /// </summary>
        public FloorPlanNode(StandardStoreyNode storeyNode)
            : base(storeyNode)
        {
            if (storeyNode == null)
                return;

            var building = storeyNode.Building;
            if (building == null)
                return;

            var universalFloorPlan = building.UbiquitousFloorPlan;
            if (universalFloorPlan == null)
                return;

            MainObject = universalFloorPlan;

            //если схема помещений не пустая, то копируем все помещения на новую схему
            foreach (var product in universalFloorPlan.GetProducts())
            {
                product.CopyTo(this);
            }
        }


        #endregion

        #region Public members

        public StandardStoreyNode Storey
        {
            get
            {
                return NodeStorage.GetFirstAncestor<StandardStoreyNode>(Persistance.HierarchyAscendStartsWith.Parent);
            }
        }

        /// <summary>
        /// Returns null for a null storey. The constructor has already copied the ubiquitous plan's
        /// products into the new plan, which is why the loop skips products whose main product lies
        /// on the ubiquitous plan.
        /// </summary>
        public virtual FloorPlanNode CopyTo(StandardStoreyNode storey)
        {
            if (storey == null)
            {
                return null;
            }

            var copiedFloorPlan = new FloorPlanNode(storey);
            foreach (var product in GetProducts())
            {
                //В копируемую схему помещений нет смысла копировать помещения, которые копировались сами из другой схемы помещений
                var plan = product.MainProduct.FloorPlan as UbiquitousFloorPlanNode;
                if (plan == null)
                {
                    product.CopyTo(copiedFloorPlan);
                }
            }

            //если мы копируем схему помещений из того же эатажа, то копия указывает на оригинал
            if (Equals(Storey, storey))
            {
                // Chains collapse to one level. For example, copying plan B, whose main object is
                // A, gives a plan whose main object is A, not B.
                var mainFloorPlan = MainObject as FloorPlanNode;
                copiedFloorPlan.MainObject = mainFloorPlan ?? this;
            }

            return copiedFloorPlan;
        }

        public override IEnumerable<FloorPlanNodeBase> GetDependentFloorPlans()
        {
            //возвращаем все FloorPlanNode этого этажа, главным объектом которых является наш объект,
            //но не наш объект.
            return Storey.FloorPlans.Where(floorPlan => Equals(floorPlan.MainObject, this) && !Equals(floorPlan, this));
        }

        /// <summary>
        /// Dependent plans are erased first, then each product on its own so that
        /// ProductNodeBase.Erase adjusts position counts and removes copies, and only then the plan
        /// node itself.
        /// </summary>
        public override void Erase()
        {
            foreach (var copiedFloorPlan in GetDependentFloorPlans())
            {
                copiedFloorPlan.Erase();
            }

            foreach (var product in GetProducts())
            {
                product.Erase();
            }

            base.Erase();
        }
        #endregion
    }

    /// <summary>
    /// A product that stores, as a storey-synced drawing name, the name the floor plan had when the
    /// border was created.
    /// </summary>
    internal class FloorBorderNode : ProductNodeBase
    {
        public FloorBorderNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        {
            DrawingName = floorPlan.Name;
        }

        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        /// <summary>
        /// DrawingName1 is skipped in entity-to-node sync whenever this node already holds a value,
        /// so each border keeps its own plan's name.
        /// </summary>
        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var names = base.SkippedInitMainNodePropertyNames();
            names.Add("DrawingName1");
            return names;
        }

        public override Pelvira.Geometry.BoundBlock GetBoundBlock()
        {
            return null;
        }

        #region Public members

        public string DrawingName
        {
            get { return GetStoreySyncedProperty("DrawingName1", string.Empty); }
            set { SetStoreySyncedProperty("DrawingName1", value); }
        }

        #endregion

        #region Static members

        private static readonly List<Type> SupportedArchTypes = new List<Type>
            {
                typeof (RoomNode),
                typeof (WallNode),
                typeof (DoorNode),
                typeof (WindowNode),
                typeof (ColumnNode),
                typeof(ContourNode),
                typeof(RoofNode),
                typeof(SlabNode),
                typeof(StairNode),
                typeof(AxisNode),
                typeof(IfcEntityNode)
            };
        #endregion
    }
}
