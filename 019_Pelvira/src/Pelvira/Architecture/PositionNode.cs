/*
 * Represents one position of a building and finds the product instances that refer to it by
 * comparing each product's PosId with this node's Id. Lookups walk the storeys of the building
 * ancestor and their floor plans. The stored instance count is a separate property that callers
 * set, and HasProductInstances reads only that count. Synced property access is passed through to
 * the base class.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Position (formerly: Standard Floor).
    /// Basically a collection of objects in same z-plain.
    /// </summary>
    internal class PositionNode : SyncedObjectNodeBase
    {
        private const string ObjectsPosCountPropertyName = "ObjectsPosCount";

        public PositionNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public PositionNode(PositionsNode parent) : base(parent)
        {
        }

        /// <summary>
        /// A stored number, not derived from the floor plans; it reads 0 until it is set.
        /// </summary>
        public int ProductInstanceCount
        {
            get
            {
                return GetProperty(ObjectsPosCountPropertyName, 0);
            }
            set
            {
                SetProperty(ObjectsPosCountPropertyName, value);
            }
        }

        public BuildingNode Building
        {
            get { return NodeStorage.GetFirstAncestor<BuildingNode>(HierarchyAscendStartsWith.Parent); }
        }

        protected override string NamedNodeId
        {
            get { return "pos"; }
        }
        /// <summary>
        /// Get specified product instance placed on the given floor plan
        /// </summary>
        public ProductNodeBase GetProductInstanceOn(FloorPlanNodeBase floorPlan)
        {
            // A null floor plan gives null. Otherwise the result is the first product with a
            // matching PosId, or null when none matches.
            if (floorPlan == null)
            {
                return null;
            }
            return floorPlan.GetProducts().FirstOrDefault(product => product.PosId == Id);
        }
        /// <summary>
        /// Get all product(s) instance(s) in all buildings, storeys, floor plans associated with this position.
        /// </summary>
        public IEnumerable<ProductNodeBase> GetAllProductInstances()
        {
            // Without a building ancestor the result is an empty list. Otherwise matching products
            // are collected storey by storey and floor plan by floor plan into a new list, so the
            // returned list does not follow later changes.
            BuildingNode building = Building;
            List<ProductNodeBase> result = new List<ProductNodeBase>();
            if (building != null)
            {
                foreach (StandardStoreyNode storey in building.Storeys)
                {
                    foreach (var floorPlan in storey.FloorPlans)
                    {
                        result.AddRange(floorPlan.GetProducts()
                            .Where(product => product.PosId == Id));
                    }
                }
            }
            return result;
        }

        public bool HasProductInstances()
        {
            return ProductInstanceCount > 0;
        }

        #region Synchronization functions

        public T GetBuildingSyncedProperty<T>(string propertyName)
        {
            return GetSyncedProperty<T>(propertyName);
        }

        public T GetBuildingSyncedProperty<T>(string propertyName, T defaultValue)
        {
            return GetSyncedProperty(propertyName, defaultValue);
        }

        public void SetBuildingSyncedProperty<T>(string propertyName, T value)
        {
            SetSyncedProperty(propertyName, value);
        }

        #endregion Synchronization functions
    }
}
