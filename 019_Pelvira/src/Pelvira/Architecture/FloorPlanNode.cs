using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>
    /// A floor plan holds products and keeps dependent floor plans in step with it.
    /// </summary>
    internal abstract class FloorPlanNodeBase : ProjectArchNodeBase
    {
        public FloorPlanNodeBase(Persistance.INodeStorage nodeStorage) : base(nodeStorage) { }

        public FloorPlanNodeBase(ProductContainerNode parentNode)
            : base(parentNode)
        {
        }

        public ProductContainerNode Container
        {
            get
            {
                return NodeStorage.GetFirstAncestor<ProductContainerNode>(Persistance.HierarchyAscendStartsWith.Parent);
            }
        }

        public BuildingNode Building
        {
            get
            {
                return NodeStorage.GetFirstAncestor<BuildingNode>(Persistance.HierarchyAscendStartsWith.Parent);
            }
        }

        public IEnumerable<ProductNodeBase> GetProducts()
        {
            return GetChildren<ProductNodeBase>(includeCloned: false);
        }

        public IEnumerable<T> GetProducts<T>() where T : ProductNodeBase
        {
            return GetChildren<T>(includeCloned: false);
        }

        /// <summary>
        /// Works only for product types with a public constructor taking exactly FloorPlanNodeBase;
        /// others give null.
        /// </summary>
        public T CreateProduct<T>() where T : ProductNodeBase
        {
            var parentType = typeof(FloorPlanNodeBase);
            System.Reflection.ConstructorInfo productConstructor = typeof(T).GetConstructor(new[] { parentType });
            if (productConstructor != null)
            {
                return (T) productConstructor.Invoke(new object[] {this});
            }
            return default(T);
        }

        public bool IsOnDrawing
        {
            // IsPlaced on products is always false, so this is always false.
            get { var border = FloorBorder; return border != null && border.IsPlaced; }
        }

        public FloorBorderNode FloorBorder
        {
            // Only the first non-cloned border counts when several exist.
            get { return NodeStorage.GetChildren<FloorBorderNode>(includeCloned: false).FirstOrDefault(); }
        }

        public abstract IEnumerable<FloorPlanNodeBase> GetDependentFloorPlans();

        public Point3d Origin
        {
            get { return GetProperty("Origin", Point3d.Origin); }
            set { SetProperty("Origin", value); }
        }

        public Vector3d Direction
        {
            get { return GetProperty("Direction", Vector3d.XAxis); }
            set { SetProperty("Direction", value); }
        }

        #region Project synchronization

        /// <summary>
        /// Each of this plan's products is copied to every dependent plan that lacks a copy
        /// pointing to it as main product; running it twice adds nothing.
        /// </summary>
        public void EnsureProductsExistanceOnDependantFloorPlans()
        {
            var dependantFloorPlans = GetDependentFloorPlans().ToArray();

            var myProducts = GetProducts().ToArray();

            foreach (var copiedFloorPlan in dependantFloorPlans)
            {
                var clonedRooms = copiedFloorPlan.GetProducts().ToArray();

                foreach (var mainProduct in myProducts)
                {
                    // A product counts as present when its MainProduct equals the source, not by
                    // type or name.
                    var productExistsInCurFloorPlan =
                        clonedRooms.Any(product => Equals(product.MainProduct, mainProduct));
                    if (!productExistsInCurFloorPlan)
                    {
                        mainProduct.CopyTo(copiedFloorPlan);
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// The building-wide plan; every floor plan of every storey depends on it.
    /// </summary>
    internal class UbiquitousFloorPlanNode : FloorPlanNodeBase
    {
        public UbiquitousFloorPlanNode(Persistance.INodeStorage nodeStorage) : base(nodeStorage) { }

        public UbiquitousFloorPlanNode(BuildingNode buildingNode)
            : base(buildingNode)
        {
        }

        public override IEnumerable<FloorPlanNodeBase> GetDependentFloorPlans()
        {
            var dependantFloorPlans = new List<FloorPlanNodeBase>();
            // The cast fails at runtime if Storeys holds any other node type.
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
        /// A new plan on a storey mirrors the building's ubiquitous plan: it becomes the main
        /// object and gets a copy of each of its products.
        /// </summary>
        public FloorPlanNode(StandardStoreyNode storeyNode)
            : base(storeyNode)
        {
            // With no storey, building or ubiquitous plan, the plan stays empty with no main
            // object.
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
        /// Returns null for a null storey. Copies from the ubiquitous plan are already added by the
        /// new plan's constructor, so here they are skipped to avoid doubles.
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
                var mainFloorPlan = MainObject as FloorPlanNode;
                copiedFloorPlan.MainObject = mainFloorPlan ?? this;
            }

            return copiedFloorPlan;
        }

        /// <summary>
        /// Only plans on this plan's own storey can depend on it.
        /// </summary>
        public override IEnumerable<FloorPlanNodeBase> GetDependentFloorPlans()
        {
            //возвращаем все FloorPlanNode этого этажа, главным объектом которых является наш объект,
            //но не наш объект.
            return Storey.FloorPlans.Where(floorPlan => Equals(floorPlan.MainObject, this) && !Equals(floorPlan, this));
        }

        /// <summary>
        /// Dependent plans go first, then products, then the node itself, so copies are not left
        /// pointing to an erased main.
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
    /// The border of a floor plan's drawing; its drawing name starts as the plan name.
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
        /// DrawingName1 is not taken from the main node when this is made, so each copy keeps its
        /// own plan name.
        /// </summary>
        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var names = base.SkippedInitMainNodePropertyNames();
            names.Add("DrawingName1");
            return names;
        }

        public override Pelvira.Geometry.BoundBlock GetBoundBlock()
        {
            // A border has no bounds.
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
