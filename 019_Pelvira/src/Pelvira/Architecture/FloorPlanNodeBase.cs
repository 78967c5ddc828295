/*
 * Base for floor plan nodes in the project's node tree. It finds its enclosing container and
 * building by walking up its ancestors. It lists, creates and looks up the product nodes among its
 * children, and stores its origin and direction as node properties. It also copies its own
 * products onto dependent plans that lack them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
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
                // The ancestor search starts with the parent, so this node itself is never
                // returned, even though it is a node of the tree.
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
            return GetChildren<ProductNodeBase>(false);
        }

        public IEnumerable<T> GetProducts<T>() where T : ProductNodeBase
        {
            return GetChildren<T>(false);
        }

        /// <summary>
        /// The product of this plan that the entity of the drawing stands for; null when none does.
        /// </summary>
        public ProductNodeBase GetProductFor(McDbEntity dbEntity)
        {
            // A null or unsaved entity returns early. Otherwise its null ID could be compared
            // against the IDs of products' entities.
            if (dbEntity == null || dbEntity.ID.IsNull)
            {
                return null;
            }
            // Linear scan over this plan's products; the first one whose entity has the same ID
            // wins.
            return GetProducts().FirstOrDefault(product =>
            {
                var productEntity = product.DbEntity;
                return productEntity != null && productEntity.ID == dbEntity.ID;
            });
        }

        /// <summary>
        /// T must have a public constructor that accepts a FloorPlanNodeBase, which is this plan as
        /// its parent. If none exists, the result is null instead of an exception.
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
            // The plan counts as on the drawing only when it has a floor border child and that
            // border is placed.
            get { var border = FloorBorder; return border != null && border.IsPlaced; }
        }

        public FloorBorderNode FloorBorder
        {
            // Only the first FloorBorderNode child is used.
            get { return NodeStorage.GetChildren<FloorBorderNode>(false).FirstOrDefault(); }
        }

        public abstract IEnumerable<FloorPlanNodeBase> GetDependentFloorPlans();

        public Point3d Origin
        {
            // When the property was never stored, the origin defaults to the coordinate origin and
            // the direction to the X axis.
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
        /// For each dependent plan, copies every product of this plan that has no product there
        /// whose MainProduct equals it. Nothing is removed or updated. Both product lists are taken
        /// as arrays before copying, so copies made by CopyTo are not re-enumerated.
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
}
