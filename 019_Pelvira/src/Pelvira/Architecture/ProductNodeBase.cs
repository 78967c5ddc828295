using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;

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
        /// Тип объекта чертежа, представляющего продукт; null, если продукт не представлен на чертеже.
        /// </summary>
        public abstract Type GetMcEntityType();

        /// <summary>
        /// Создает объект чертежа для продукта; null, если продукт не размещается на чертеже.
        /// </summary>
        public abstract McEntity CreateMcEntity();

        /// <summary>
        /// True once at least one drawing object is bound to the product's node.
        /// </summary>
        public bool IsPlaced
        {
            get { return NodeStorage.HasAnyDbEntity(false); }
        }

        /// <summary>
        /// The drawing object bound to the product's node; null when it is not on the drawing.
        /// </summary>
        public virtual McDbEntity DbEntity
        {
            get { return NodeStorage.GetDbEntity(); }
        }

        internal const string IsInitializedPropertyName = "IsInitialized";

        /// <summary>
        /// Whether the node has been initialized from the drawing object bound to it.
        /// </summary>
        public bool IsInitializedByObjectProperties
        {
            get { return GetProperty(IsInitializedPropertyName, false); }
            set { SetProperty(IsInitializedPropertyName, value); }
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

        private static readonly HashSet<Guid> MainProductsBeingErased = new HashSet<Guid>();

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

                // A main product on the ubiquitous plan is erased once its last copy goes, unless
                // it is the one erasing its copies.
                if (mainInstance.FloorPlan is UbiquitousFloorPlanNode && !MainProductsBeingErased.Contains(mainInstance.Id)
                    && mainInstance.GetDependentProducts().IsEmpty())
                {
                    mainInstance.Erase();
                }
            }
            else
            {
                // A main product takes its dependents with it, then drops the position once
                // nothing uses it.
                MainProductsBeingErased.Add(Id);
                try
                {
                    foreach (var product in GetDependentProducts())
                    {
                        product.Erase();
                    }
                }
                finally
                {
                    MainProductsBeingErased.Remove(Id);
                }

                base.Erase();

                if (position != null && !position.HasProductInstances())
                {
                    position.Erase();
                }
            }
        }


        /// <summary>
        /// Binds the drawing object to the node and writes the node's, its style's and its
        /// position's properties into it, in that order, so the position's data wins.
        /// </summary>
        public virtual void SetObject(McDbEntity dbEntity)
        {
            if (dbEntity == null)
                return;

            try
            {
                BindObject(dbEntity);
                UpdateObject(dbEntity, this);
                var style = Style;
                if (style != null)
                {
                    using (var styledObject = new StyledObject(dbEntity, NodeStorage.Transaction))
                    {
                        styledObject.SetStyle(style);
                    }
                }

                var position = Position;
                if (position != null)
                {
                    position.BindObject(dbEntity);
                    position.UpdateObject(dbEntity, this);
                }
            }
            finally
            {
                IsInitializedByObjectProperties = false;
            }
        }

        /// <summary>
        /// The copy on the ubiquitous plan becomes the main product and this one its dependent.
        /// </summary>
        public ProductNodeBase MakeUbiquitousOn(UbiquitousFloorPlanNode ubiquitousFloorPlan)
        {
            var copy = CopyTo(ubiquitousFloorPlan);
            MainProduct = copy;
            copy.MainProduct = null;
            return copy;
        }

        /// <summary>
        /// Copies the product onto every dependent plan that holds no product whose main one is this.
        /// </summary>
        public void EnsureExistanceOnDependentFloorPlans()
        {
            var floorPlan = FloorPlan;
            if (floorPlan == null)
                return;
            foreach (var dependentPlan in floorPlan.GetDependentFloorPlans())
            {
                if (!dependentPlan.GetProducts().Any(product => Equals(product.MainProduct, this)))
                    CopyTo(dependentPlan);
            }
        }

        /// <summary>
        /// Products that must not make a drawing object return false; PlaceOnDrawing then fails.
        /// </summary>
        internal virtual bool McEntityCanBePlacedOnDrawing()
        {
            return true;
        }

        /// <summary>
        /// Whether the new drawing object is updated before and after the node is bound to it.
        /// </summary>
        protected virtual bool NeedsDbEntityUpdateDuringPlacing
        {
            get { return true; }
        }

        /// <summary>
        /// The created object must be exactly of the type the product declares.
        /// </summary>
        protected virtual bool IsValidEntity(McEntity entity)
        {
            return entity != null && entity.GetType() == GetMcEntityType();
        }

        /// <summary>
        /// After binding, the node must still be found for the drawing object.
        /// </summary>
        protected virtual bool IsPlacedCorrectly(McDbEntity dbEntity)
        {
            return NodeStorage.Transaction.GetActivatedNodeOf(dbEntity) != null;
        }

        /// <summary>
        /// Places the product on the drawing; true at once when it is placed already.
        /// </summary>
        public bool PlaceOnDrawing()
        {
            if (IsPlaced)
                return true;
            return PlaceOnDrawingCore();
        }

        /// <summary>
        /// On every failure the created object is erased, so no orphan remains on the drawing.
        /// </summary>
        protected virtual bool PlaceOnDrawingCore()
        {
            if (!McEntityCanBePlacedOnDrawing())
                return false;

            var mcEntity = CreateMcEntity();
            if (mcEntity == null)
                return false;
            var dbEntity = mcEntity.DbEntity;
            if (!IsValidEntity(mcEntity))
            {
                ErrorManager.OutputMessage(string.Format(
                    "Экземпляр объекта неожиданного типа {2} был создан для узла продукта ID={0} типа {1} на чертеже.",
                    Id, GetType(), mcEntity.GetType()));
                dbEntity.Erase();
                return false;
            }
            dbEntity.AddToCurrentDocument();
            if (NeedsDbEntityUpdateDuringPlacing)
                dbEntity.Update();
            SetObject(dbEntity);
            if (NeedsDbEntityUpdateDuringPlacing)
                dbEntity.Update();

            if (!IsPlacedCorrectly(dbEntity))
            {
                ErrorManager.OutputMessage(string.Format(
                    "Узел продукта ID={0} типа {1} был неожиданным образом удален во время его размещения на чертеже.",
                    Id, GetType()));
                dbEntity.Erase();
                return false;
            }
            return true;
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
        /// from the entity where the node keeps a value of its own (a newly bound object's node,
        /// which has none, takes the entity's).
        /// </summary>
        public override IEnumerable<string> GetSyncedPropertyNamesToSynchronizeFromEntityToNode()
        {
            var names = new List<string>();
            names.AddRange(SkippedInitMainNodePropertyNames().Where(name => NodeStorage.GetObjProperty(name) != null));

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
