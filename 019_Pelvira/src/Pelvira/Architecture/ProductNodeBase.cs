using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Базовый класс, описывающий любой архитектурный объект-продукт:
    /// основа, архитектурный объект, экземпляр или комбинация всех трех.
    /// Например: стена, отметка уровня.
    /// </summary>
    /// <remarks>
    /// Может обладать следующими типами свойств:
    /// 1. Локальные для продукта свойств, которые синхронизируются со всеми копиями 
    /// продуктов, связанных с этим (например: координаты объекта);
    /// 2. Локальные для каждой копии свойства (например: координата основной прявязки).
    /// </remarks>
    internal abstract class ProductNodeBase : SyncedObjectNodeBase
    {
        #region Ctors

        /// <summary>
        /// Rebuilds a product from stored data; no new position is made.
        /// </summary>
        protected ProductNodeBase(Persistance.INodeStorage nodeStorage) : base(nodeStorage) { }

        /// <summary>
        /// Each new product gets its own new position in the building, and that position's instance
        /// count becomes 1.
        /// </summary>
        protected ProductNodeBase(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        {
            var posNode = new PositionNode(floorPlan.Building.Positions);
            SetPosId(posNode.Id);
        }

        #endregion

        #region Class members

        public abstract StyleCategory StyleCategory { get; }

        public abstract Pelvira.Geometry.BoundBlock GetBoundBlock();

        /// <summary>
        /// Always false for every product.
        /// </summary>
        public bool IsPlaced
        {
            get { return false; }
        }

        internal const string StyleIdPropertyName = "style_id";

        public Guid StyleId
        {
            get { return GetProperty(StyleIdPropertyName, McObjectId.Null).ToGuid(); }
            set { SetProperty(StyleIdPropertyName, new McObjectId(value)); }
        }

        public StyleNode Style
        {
            get
            {
                return NodeStorage.Get<StyleNode>(StyleId);
            }
            set
            {
                // A style of another category is reported and ignored, leaving the old style; null
                // clears the style.
                if (value != null && value.Category != StyleCategory)
                {
                    ErrorManager.OutputMessage(string.Format
                        ("An attempt to set a style Id={0} of category '{1}' to a product Id={2} of not-matching category '{3}'.",
                        value.Id, value.Category, Id, StyleCategory));
                    return;
                }
                StyleId = (value != null) ? value.Id : Guid.Empty;
            }
        }

        internal const string PosIdPropertyName = "pos_id";

        internal Guid PosId
        {
            get { return GetProperty(PosIdPropertyName, McObjectId.Null).ToGuid(); }
        }

        /// <summary>
        /// Moving to another position lowers the old count and raises the new one; the same id
        /// changes nothing.
        /// </summary>
        private void SetPosId(Guid value)
        {
            var oldPosition = Position;
            if (oldPosition != null)
            {
                if (oldPosition.Id == value)
                    return;

                oldPosition.ProductInstanceCount--;
            }

            SetProperty(PosIdPropertyName, new McObjectId(value));

            var newPosition = Position;
            if (newPosition != null)
            {
                newPosition.ProductInstanceCount++;
            }
        }

        public PositionNode Position
        {
            get { return NodeStorage.Get<PositionNode>(PosId); }
        }

        /// <summary>
        /// Kept on the position, so all copies sharing it see the same parent; without a position
        /// it reads as empty and writes are dropped.
        /// </summary>
        public Guid ParentPosId
        {
            get { return GetBuildingSyncedProperty("ParentPosId", McObjectId.Null).ToGuid(); }
            set { SetBuildingSyncedProperty("ParentPosId", new McObjectId(value)); }
        }

        public PositionNode ParentPosition
        {
            get { return NodeStorage.Get<PositionNode>(ParentPosId); }
            set
            {
                var posId = (value != null) ? value.Id : Guid.Empty;
                // Writes only on change, so no needless building-wide write.
                if (ParentPosId != posId)
                {
                    ParentPosId = posId;
                }
            }
        }

        public FloorPlanNodeBase FloorPlan
        {
            get
            {
                return NodeStorage.GetFirstAncestor<FloorPlanNodeBase>(Persistance.HierarchyAscendStartsWith.Parent);
            }
        }

        public StandardStoreyNode Storey
        {
            get
            {
                return NodeStorage.GetFirstAncestor<StandardStoreyNode>(Persistance.HierarchyAscendStartsWith.Parent);
            }
        }

        public BuildingNode Building
        {
            get
            {
                return NodeStorage.GetFirstAncestor<BuildingNode>(Persistance.HierarchyAscendStartsWith.Parent);
            }
        }

        /// <summary>
        /// Stored as "Elevation" and kept in step within the storey only.
        /// </summary>
        public double InStoreyLevel
        {
            get { return GetStoreySyncedProperty("Elevation", 0.0); }
            set { SetStoreySyncedProperty("Elevation", value); }
        }

        protected override string NamedNodeId
        {
            get { return "";  }
        }

        /// <summary>
        /// Главный экземпляр продукта.
        /// Синоним для читабельности поля MainObject. 
        /// </summary>
        public ProductNodeBase MainProduct
        {
            get { return MainObject as ProductNodeBase; }
            set { MainObject = value; }
        }

        /// <summary>
        /// Same-type products on dependent plans whose main product is this one, but not this one;
        /// empty with no floor plan.
        /// </summary>
        public IEnumerable<ProductNodeBase> GetDependentProducts()
        {
            var dependentProducts = new List<ProductNodeBase>();
            Type thisType = GetType();
            FloorPlanNodeBase floorPlan = FloorPlan;
            if (floorPlan != null)
            {
                foreach (var plan in floorPlan.GetDependentFloorPlans())
                {
                    IEnumerable<ProductNodeBase> products = plan.GetProducts().Where(product => product.GetType() == thisType)
                                                         .Where(product => Equals(product.MainProduct, this) && !Equals(product, this));

                    dependentProducts.AddRange(products);
                }
            }


            return dependentProducts;
        }

        /// <summary>
        /// Returns null for a null target. The main link is kept only when both plans share a
        /// container, or the source sits directly under the target's building; otherwise the copy
        /// stands alone.
        /// </summary>
        public virtual ProductNodeBase CopyTo(FloorPlanNodeBase otherFloorPlan)
        {
            if (otherFloorPlan == null)
                return null;

            var copy = (ProductNodeBase)NodeStorage.CopyNode(otherFloorPlan.NodeStorage);
            if (copy != null)
            {
                bool relatedToSameBuilding =
                    Equals(FloorPlan.Container, otherFloorPlan.Container) || Equals(FloorPlan.Container, otherFloorPlan.Building);

                copy.MainProduct = relatedToSameBuilding ? MainProduct : null;

                //непременно следует обратиться к новой позиции, т.к. она копируется при записи
                copy.Position.ProductInstanceCount++;
            }

            return copy;
        }

        /// <summary>
        /// Instance counts change here only; other paths must not change them, or they drift.
        /// </summary>
        public override void Erase()
        {
            //Синхронизировать с Position исключительно здесь

            var position = Position;
            if (position != null)
            {
                position.ProductInstanceCount--;
            }
            if (!IsMain)
            {
                //Update the MainProduct
                var mainInstance = MainProduct;
                // The link is cleared before erasing so the main product no longer counts this
                // copy.
                MainProduct = null;

                base.Erase();

                // A main product on the ubiquitous plan is erased once its last copy goes.
                if (mainInstance.FloorPlan is UbiquitousFloorPlanNode && mainInstance.GetDependentProducts().IsEmpty())
                {
                    mainInstance.Erase();
                }
            }
            else
            {
                // A main product takes its dependents with it, then drops the position once
                // nothing uses it.
                foreach (var product in GetDependentProducts())
                {
                    product.Erase();
                }

                base.Erase();

                if (position != null && !position.HasProductInstances())
                {
                    position.Erase();
                }
            }
        }


        #endregion

        #region Synchronization

        #region Store/retreive properties synchronized on story

        protected T GetStoreySyncedProperty<T>(string propertyName)
        {
            return GetSyncedProperty<T>(propertyName);
        }

        protected T GetStoreySyncedProperty<T>(string propertyName, T defaultValue)
        {
            return GetSyncedProperty<T>(propertyName, defaultValue);
        }

        protected void SetStoreySyncedProperty<T>(string propertyName, T value) where T : struct
        {
            SetSyncedProperty<T>(propertyName, value);
        }

        protected void SetStoreySyncedProperty(string propertyName, string value)
        {
            SetSyncedProperty(propertyName, value);
        }

        #endregion

        #region Store/retreive properties synchronized on building

        /// <summary>
        /// Values here live on the shared position, so every copy sees them; without a position
        /// reads give the default.
        /// </summary>
        internal T GetBuildingSyncedProperty<T>(string propertyName)
        {
            var position = Position;
            if (position != null)
            {
                return position.GetBuildingSyncedProperty<T>(propertyName);
            }
            return default(T);
        }

        internal T GetBuildingSyncedProperty<T>(string propertyName, T defaultValue)
        {
            var position = Position;
            if (position != null)
            {
                return position.GetBuildingSyncedProperty<T>(propertyName, defaultValue);
            }
            return defaultValue;
        }

        internal void SetBuildingSyncedProperty<T>(string propertyName, T value)
        {
            var position = Position;
            if (position != null)
            {
                position.SetBuildingSyncedProperty(propertyName, value);
            }
        }

        #endregion

        /// <summary>
        /// Properties named by SkippedInitMainNodePropertyNames stay per copy and are not synced
        /// from the entity.
        /// </summary>
        public override IEnumerable<string> GetSyncedPropertyNamesToSynchronizeFromEntityToNode()
        {
            var names = new List<string>();
            names.AddRange(SkippedInitMainNodePropertyNames());

            return base.GetSyncedPropertyNamesToSynchronizeFromEntityToNode().Except(names);
        }

        /// <summary>
        /// Список свойств, которые не требуется инициализировать главной нодой,
        /// при ее создании.
        /// </summary>
        protected virtual List<string> SkippedInitMainNodePropertyNames()
        {
            return new List<string>();
        }
        #endregion
    }
}
