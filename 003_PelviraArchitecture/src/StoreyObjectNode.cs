using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Utilities.PersistentProperties;
using System.IO.Compression;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Base class for classes of nodes of the plan of the building.
    /// </summary>
    internal abstract class StoreyObjectNode : ArchObjectNode, IArchNodeWithProperties
    {
        #region Properties

        /// <summary>
        /// The category of the style elements to which items in this collection may refer.
        /// </summary>
        public abstract StoreyObjectCategory StyleCategory { get; }

        /// <summary>
        /// Calculates bounding block of the plan object.
        /// </summary>
        /// <returns>A bounding block.</returns>
        /// <remarks>This function returns the bounding block that restricts all possible geometric figures
        /// that can be expressed using this plan object.
        /// May return <value>null</value> if the node does not represent any object into the drawing.
        /// In this case function <see cref="HasInsertions"/> will return <value>false</value>.</remarks>
        public abstract BoundBlock GetBoundBlock();

        /// <summary>
        /// Returns a type of the <see cref="Entity"/> object that represents current node.
        /// </summary>
        /// <returns>An instance of <see cref="Type"/> if current node represents an entity in a drawing;
        /// <value>null</value> otherwise.</returns>
        public abstract Type GetMcEntityType();

        /// <summary>
        /// Creates an object of <see cref="McEntity"/> to serve to the current node.
        /// </summary>
        /// <returns>An instance of <see cref="McEntity"/>, if the node is to be associated with the entity in a drawing;
        /// <value>null</value> otherwise.</returns>
        public abstract McEntity CreateMcEntity();

        #endregion

        /// <summary>
        /// Used when a node is restored from an existing repository entry, so no new position node
        /// is created here.
        /// </summary>
        protected StoreyObjectNode(IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {
        }

        /// <summary>
        /// Every plan object created on a floor plan gets its own new position in the building's
        /// position collection, and PosId is bound to it here.
        /// </summary>
        protected StoreyObjectNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        {
            var position = new PositionNode(floorPlan.Building.Positions);
            PosId = position.Id;
        }

        /// <summary>
        /// Gets a value indicating the current floor-plat object is located on-drawing (= is attached to a McDbObject).
        /// </summary>
        /// <remarks>This function may work during a transaction only - since it calls repository function 
        /// <see cref="IArchNodeRepository.GetInsertionHandles"/>.
        /// <para>This function only guarantees that at least one object has appeared on the drawing for the current node.
        /// That is, it may work for the plan object, which storing main MC drawing object is not directly related
        /// with this node, but two resuls described above will be satisfied.</para></remarks>
        public bool IsPlaced
        {
            // Passes false to HasInsertions; the result only says that at least one drawing object
            // exists for this node, not that the node's own main entity is placed.
            get { return HasInsertions(false); }
        }

        /// <summary>
        /// Gets or sets an <see cref="StyleNode.Id"/> guid of the <see cref="StyleNode"/> for this plan object.
        /// </summary>
        public Guid StyleId
        {
            get { return GetPrjProperty(StyleIdPropertyName, McObjectId.Null).ToGuid(); }
            set { SetPrjProperty(StyleIdPropertyName, new McObjectId(value)); }
        }

        /// <summary>
        /// Gets or sets an Id of <see cref="StyleNode"/> for this plan object.
        /// If null is assigned then <see cref="StyleId"/> is set to an empty guid.
        /// It is set to a <see cref="StyleId"/> otherwise.
        /// Note: does not synchronizes anything, just changes an id value.
        /// </summary>
        public StyleNode Style
        {
            get { return NodeRepository.Get<StyleNode>(StyleId); }
            set {
                // A null style is always accepted and clears the id; a style of another category
                // is reported and the stored id is left as it was.
                if (value != null && value.Category != StyleCategory)
                {
                    ErrorManager.OutputMessage(string.Format(
                        "An attempt to set a style Id={0} of category '{1}' to " +
                        "a plan object Id={2} of not-matching category '{3}'.",
                        value.Id, value.Category, Id, StyleCategory));
                    return;
                }
                // Guid.Empty stands for "no style", and the getter of Style then looks up an empty
                // id.
                StyleId = value != null ? value.Id : Guid.Empty;
            }
        }

        internal const string IsInitializedPropertyName = "IsInitialized";
        /// <summary>
        /// Gets or sets a value indicating the current node object has been initialized from the attached drawing object.
        /// </summary>
        public bool IsInitializedByObjectProperties
        {
            get { return GetPrjProperty(IsInitializedPropertyName, false); }
            set { SetPrjProperty(IsInitializedPropertyName, value); }
        }

        internal const string NeedToInitializeNewObjectPropertyName = "NeedToInitializeNewObject";
        /// <summary>
        /// Gets or sets a value indicating whether it is necessary to initialize the node from the properties of the new object.
        /// </summary>
        public bool NeedToInitializeNewObject
        {
            get { return GetPrjProperty(NeedToInitializeNewObjectPropertyName, false); }
            set { SetPrjProperty(NeedToInitializeNewObjectPropertyName, value); }
        }

        internal const string StyleIdPropertyName = "style_id";

        internal const string PosIdPropertyName = "pos_id";
        /// <summary>
        /// Gets or sets an attached position identifier.
        /// </summary>
        internal Guid PosId
        {
            // A missing property reads as McObjectId.Null, so a node without a position yields the
            // null id and Position then looks that id up.
            get { return GetPrjProperty(PosIdPropertyName, McObjectId.Null).ToGuid(); }
            set { SetPrjProperty(PosIdPropertyName, new McObjectId(value)); }
        }

        /// <summary>
        /// Gets or sets the position to which the current plan object is related to.
        /// </summary>
        public PositionNode Position
        {
            get { return NodeRepository.Get<PositionNode>(PosId); }
        }

        /// <summary>
        /// Gets or sets the guid of the ancestor position.
        /// </summary>
        public Guid ParentPosId
        {
            get {
                // Returns Guid.Empty when the node has no position; the setter silently does
                // nothing in that case.
                var parentNode = Position;
                return parentNode != null ? parentNode.ParentPosId : Guid.Empty;
            }
            set {
                var parentNode = Position;
                if (parentNode != null)
                    parentNode.ParentPosId = value;
            }
        }

        /// <summary>
        /// Gets or sets the position object on which current plan node is depend.
        /// </summary>
        public PositionNode ParentPosition
        {
            get { return NodeRepository.Get<PositionNode>(ParentPosId); }
        }

        /// <summary>
        /// Gets top owner of this node.
        /// </summary>
        public FloorPlanNodeBase StoreyPlan {
            // Ascent starts at the parent, so a node that is itself a floor plan is not returned
            // for itself.
            get { return NodeRepository.GetFirstAncestor<FloorPlanNodeBase>(HierarchyAscendStartsWith.Parent); }
        }
        /// <summary>
        /// Gets top owner of this node.
        /// </summary>
        public StandardStoreyNode Storey {
            get { return NodeRepository.GetFirstAncestor<StandardStoreyNode>(HierarchyAscendStartsWith.Parent); }
        }
        /// <summary>
        /// Gets top owner of this node.
        /// </summary>
        public BuildingNode Building {
            get { return NodeRepository.GetFirstAncestor<BuildingNode>(HierarchyAscendStartsWith.Parent); }
        }

        /// <summary>
        /// Gets or sets elevation of inner contours of the plan object relative to the floor of the parent plan.
        /// </summary>
        public double InStoreyLevel
        {
            // Stored on the node's own object properties, unlike the geometry properties that
            // subclasses keep on the shared position.
            get { return GetObjProperty("Elevation", 0.0); }
            set { SetObjProperty("Elevation", value); }
        }

        protected override string NamedNodeId
        {
            get { return ""; }
        }

        /// <summary>
        /// Sets all parameters from the object of the McDbEntity to the current node object.
        /// The object itself is established as the one relating to this node.
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <remarks>
        /// Performing this operation may greatly affect on editor behaviour using as entity in-place editor.
        /// However, it is necessary to specify new object as a main object of a drawing.
        /// </remarks>
        public virtual void SetObject(McDbEntity dbEntity)
        {
            // A null entity is ignored without touching any flags.
            if (dbEntity == null)
                return;

            // enforce ignoring first initialization of McEntity's properties.
            NeedToInitializeNewObject = true;
            try
            {
                // Order matters: the entity is bound and updated from this node first, then the
                // style is applied, then the position node binds and writes its own properties, so
                // position data wins over any value the style also sets.
                BindObject(dbEntity);
                UpdateObject(dbEntity, this);
                var style = Style;
                if (style != null)
                {
                    using (var styledObject = new StyledObject(dbEntity, NodeRepository.Transaction))
                    {
                        styledObject.SetStyle(style);
                    }
                }

                var parentPosition = Position;
                if (parentPosition != null)
                {
                    parentPosition.BindObject(dbEntity);
                    parentPosition.UpdateObject(dbEntity, this);
                }
            }
            finally
            {
                // Always reset, even on failure, so a node bound here is never reported as
                // initialized from the drawing object.
                IsInitializedByObjectProperties = false;
            }
        }

        /// <summary>
        /// Gets main node object that holds this node using table record extensiom mechanism.
        /// This property may be array, especially assided value of <value>null</value> indicating that the current node
        /// will be a main object itself.
        /// If this property is set to a value of <value>null</value> then this object is established as a main shared object.
        /// </summary>
        public new StoreyObjectNode MainObject
        {
            get { return base.MainObject as StoreyObjectNode; }
            set { base.MainObject = value; }
        }

        /// <summary>
        /// Gets ubiquitous plan nodes that depends on current <see cref="MainObject"/>.
        /// </summary>
        /// <returns>A sequence of the ubiquitous plan nodes. The sequence may be empty.</returns>
        public IEnumerable<StoreyObjectNode> GetDependentObjects()
        {
            // Only nodes of exactly this runtime type on dependent plans are collected, and this
            // node itself is excluded; the result is an empty list when the node has no storey
            // plan.
            var result = new List<StoreyObjectNode>();
            var thisType = GetType();
            var storeyPlanNode = StoreyPlan;
            if (storeyPlanNode != null)
            {
                foreach (var dependentPlanNode in storeyPlanNode.GetDependentPlans())
                {
                    var planObjects = dependentPlanNode.GetPlanObjects()
                        .Where(so => so.GetType() == thisType);
                    var filtered = planObjects
                        .Where(so => Equals(so.MainObject, this) && !Equals(so, this));
                    result.AddRange(filtered);
                }
            }
            return result;
        }

        public McDbEntity DbEntity
        {
            get { return NodeRepository.GetObject(); }
        }

        public override ICustomTypeDescriptor Properties
        {
            get
            {
                var result = (EditableTypeDescriptor)base.Properties;
                var dbEntity = DbEntity;
                // An object on the ubiquitous plan may have no drawing entity of its own, so its
                // properties are taken from the first dependent copy that is placed.
                if (dbEntity == null && StoreyPlan is UbiquitousBuildingPlanNode)
                    foreach (var so in GetDependentObjects())
                    {
                        dbEntity = so.DbEntity;
                        if (dbEntity != null)
                            break;
                    }

                // dbEntity may still be null here when neither this node nor any dependent copy is
                // placed.
                result.AddPropertiesFrom(dbEntity);
                var app = ARRoot.App;
                if (app != null)
                    foreach (var dynamicProeprty in ArchitectAdapter.CreateDynamicProperties(this, app))
                    {
                        if (dynamicProeprty is CurrentStyleProperty) // currently style property is provided by appropriate power tip
                            continue;

                        var commandAccessPropertyWrapper =
                            new ArchNodeCommandAccessPropertyDescriptorDecorator(
                            new McDynamicPropertyDescriptorProxy(dynamicProeprty));
                        commandAccessPropertyWrapper.SetCategory(Pelvira.Architecture.Properties.Resources.Project);
                        result.AddProperty(commandAccessPropertyWrapper);
                    }
                result.SortProperties();
                return result;
            }
        }

        public StoreyObjectNode CopyTo(FloorPlanNodeBase otherFloorPlan)
        {
            if (otherFloorPlan == null)
                return null;
            // makeInsertionLink keeps the main-object link only when the target plan shares the
            // source plan's container, or when the source container is the target's building;
            // otherwise the copy becomes its own main object.
            var copy = (StoreyObjectNode)NodeRepository.CopyNode(otherFloorPlan.NodeRepository);
            if (copy != null)
            {
                var makeInsertionLink = Equals(StoreyPlan.Container, otherFloorPlan.Container)
                    || Equals(StoreyPlan.Container, otherFloorPlan.Building);
                copy.MainObject = makeInsertionLink ? MainObject : null;
            }
            return copy;
        }

        private static readonly HashSet<Guid> MainObjectsBeingErased = new HashSet<Guid>();

        public override void Erase()
        {
            // A main object first erases all its dependent copies, then itself, and finally its
            // position if no plan objects refer to it any more.
            if (IsMain)
            {
                // delete all "child" objects using this object as a main one
                MainObjectsBeingErased.Add(Id);
                try
                {
                    foreach (var plan in GetDependentObjects())
                    {
                        plan.Erase();
                    }
                }
                finally
                {
                    MainObjectsBeingErased.Remove(Id);
                }


                // The position is read before base.Erase because it may not be reachable from this
                // node afterwards.
                var posNode = Position;

                base.Erase();

                // check position if it has no more main objects
                if (posNode != null && !posNode.GetStoreyObjects().Any())
                    posNode.Erase();
            }
            else
            {
                // erase then non-main object, 
                // do it without any auxillary mechanisms (shared objects etc.)
                var oldMainStoreyObject = MainObject;
                // The link is cleared before erasing so the base erase treats this node as a
                // plain, unshared node.
                MainObject = null; // we do not want to attach some shared objects if an insertion will be deleted
                // here it is safe to erase regular node because of no shared objects exist
                base.Erase();
                
                // case then:
                //     - we are in ubiquitous plan
                //     - dependent object doesn't have any other dependent objects
                // the main object is ultimately become obsolete
                if (oldMainStoreyObject.StoreyPlan is UbiquitousBuildingPlanNode
                    && !MainObjectsBeingErased.Contains(oldMainStoreyObject.Id)
                    && oldMainStoreyObject.GetDependentObjects().IsEmpty())
                    oldMainStoreyObject.Erase();
            }
        }

        /// <summary>
        /// Geometry shared between storey plans lives on the position node, so these helpers read
        /// and write through it; without a position the setter does nothing and the getters see a
        /// null value.
        /// </summary>
        internal T GetPosObjProperty<T>(string propertyName)
        {
            var posNode = Position;
            var objectValue = posNode != null ?
                posNode.NodeRepository.GetObjProperty(propertyName)
                : null;
            return GetPropertyBase<T>(propertyName, objectValue);
        }

        internal T GetPosObjProperty<T>(string propertyName, T defaultValue)
        {
            var posNode = Position;
            var objectValue = posNode != null ? 
                posNode.NodeRepository.GetObjProperty(propertyName)
                : null;
            return GetPropertyBase(propertyName, objectValue, () => defaultValue);
        }
        internal void SetPosObjProperty<T>(string propertyName, T value)
        {
            var posNode = Position;
            if (posNode != null)
                posNode.NodeRepository.SetObjProperty(propertyName, value);
        }

        public override IEnumerable<string> GetObjPropertyNamesToSynchronizeFromEntityToNode()
        {
            var skippedProperties = new List<string>();
            try
            {
                // The flag is consumed here: it is cleared even when reading the skipped names
                // throws, so the skip applies to one synchronization only.
                if (NeedToInitializeNewObject)
                    skippedProperties.AddRange(SkippedInitMainNodePropertyNames());
            }
            finally
            {
                NeedToInitializeNewObject = false;
            }
            return base.GetObjPropertyNamesToSynchronizeFromEntityToNode()
                .Except(skippedProperties);
        }

        /// <summary>
        /// Names returned here are not copied from a newly created entity into the node on its
        /// first synchronization, so the node's own values survive entity creation.
        /// </summary>
        protected virtual List<string> SkippedInitMainNodePropertyNames()
        {
            return new List<string>();
        }

            #region Реализация шаблона "Фасад"

            #region "Рутина"


            /// <summary>
            /// Overridden by subclasses that must not create a drawing entity; PlaceOnDrawing then
            /// returns false.
            /// </summary>
            internal virtual bool McEntityCanBePlacedOnDrawing()
        {
            return true;
        }

        #endregion

        #region "Домен"

        /// <summary>
        /// The copy on the ubiquitous plan becomes the main object and this node becomes its
        /// dependent; the copy's link is cleared because CopyTo may have set it.
        /// </summary>
        public StoreyObjectNode MakeUbiquitousOn(UbiquitousBuildingPlanNode ubiquitousFloorPlan)
        {
            var copy = CopyTo(ubiquitousFloorPlan);
            MainObject = copy;
            copy.MainObject = null;
            return copy;
        }

        /// <summary>
        /// Creates a copy on every dependent plan that has no object linked to this one as main;
        /// plans that already have one are left unchanged.
        /// </summary>
        public void EnsureExistanceOnDependentPlans()
        {
            var container = StoreyPlan;
            if (container == null)
                return;
            foreach (var dependentPlan in container.GetDependentPlans())
            {
                var mainEntityExistsOnDependentPlan = dependentPlan.GetPlanObjects()
                    .Any(po => Equals(po.MainObject, this));
                if (!mainEntityExistsOnDependentPlan)
                    CopyTo(dependentPlan);
            }
        }

        /// <summary>
        /// Returns true at once if already placed; on every failure path the created entity is
        /// erased so no orphan remains on the drawing.
        /// </summary>
        public virtual bool PlaceOnDrawing()
        {
            if (IsPlaced)
                return true;

            if (!McEntityCanBePlacedOnDrawing())
                return false;

            var mcEntity = CreateMcEntity();
            if (mcEntity == null)
                return false;
            var dbEntity = mcEntity.DbEntity;
            // The created entity must be exactly the type the node declares, not a subtype.
            if (mcEntity.GetType() != GetMcEntityType())
            {
                ErrorManager.OutputMessage(string.Format(
                    "Экземпляр объекта неожиданного типа {2} был создан для узла объекта " +
                    "плана ID={0} типа {1} на чертеже.",
                    Id, GetType(), mcEntity.GetType()));
                dbEntity.Erase();
                return false;
            }
            dbEntity.AddToCurrentDocument();
            // The entity is updated once after being added so it exists before SetObject binds it,
            // and again so the values written by SetObject take effect.
            dbEntity.Update();
            SetObject(dbEntity);
            dbEntity.Update();

            // If no activated node is found for the entity after binding, the placement is treated
            // as failed.
            var storeyObject = NodeRepository.Transaction.GetActivatedNodeOf(dbEntity);
            if (storeyObject == null)
            {
                ErrorManager.OutputMessage(string.Format(
                   "Объектный узел проектного узла ID={0} типа {1} был неожиданным образом удален во" +
                   " время его размещения на чертеже.",
                   Id, GetType()));
                dbEntity.Erase();
                return false;
            }
            return true;
        }
        #endregion

        #endregion
    }
}
