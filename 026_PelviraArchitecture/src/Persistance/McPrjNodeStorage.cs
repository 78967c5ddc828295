/*
 * Maps architecture nodes (ArchNodeBase) onto project-tree nodes (McPrjNode) and the drawing-side
 * object nodes (McObjNode) attached to them, so that names, node types, properties, children,
 * links, groups and drawing entities are read and written through those nodes. Node data is read
 * through a TransactionCache that InitCache builds for each transaction; it holds the McPrjNode
 * and, looked up lazily, an McObjNode. Object properties written before any McObjNode exists are
 * kept on the McPrjNode under a name prefix, and SetObject_Core moves them across once an entity
 * is attached. Static helpers turn node-type strings into ArchNodeBase subclasses and back, and
 * reuse or create activated nodes through a NodeStorageTransaction.
 */
using Brilelio.Interfaces;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture.Persistance
{
    /// <summary>
    /// Node storage backed by one McPrjNode. Most members dereference Cache without a null check,
    /// so they expect InitCache to have run for an active transaction.
    /// </summary>
    internal class McPrjNodeStorage : NodeStorageBase
    {
        /// <summary>
        /// Marks object properties parked on the McPrjNode. For example,
        /// SetObjProperty_Core("Width", 5) with no McObjNode stores "TempPrjStorage_Width" = 5 on
        /// the project node. GetPrjPropertyNames_Core hides that name, and GetObjPropertyNames_Core
        /// reports it as "Width".
        /// </summary>
        private const string TempPropertyNamePrefix = "TempPrjStorage_";

        /// <summary>
        /// Either assigned by the factory methods or created lazily by the ArchNode getter from the
        /// node's type string.
        /// </summary>
        private ArchNodeBase _archObject;
        /// <summary>
        /// Handed to the first TransactionCache by InitCache and then cleared. Later transactions
        /// find the node again through Id.
        /// </summary>
        private McPrjNode _initialPrjNode;
        /// <summary>
        /// Optional object node. The first InitCache caches and registers it, then clears it.
        /// </summary>
        private McObjNode _initialObjNode;

        /// <summary>
        /// The chained constructor validates prjNode and sets Id first, so both arguments are
        /// checked before anything is stored.
        /// </summary>
        public McPrjNodeStorage(McPrjNode prjNode, McObjNode objNode)
            : this(prjNode)
        {
            if (objNode == null)
                throw new ArgumentNullException("objNode");

            _initialObjNode = objNode;
        }

        public McPrjNodeStorage(McPrjNode prjNode)
        {
            if (prjNode == null)
                throw new ArgumentNullException("prjNode");

            // Id is the key InitCache uses to look the node up in the Root_ARCH project once
            // _initialPrjNode has been consumed.
            Id = prjNode.ID.ToGuid();
            _initialPrjNode = prjNode;
        }

        private TransactionCache Cache
        {
            get
            {
                // Yields null when no cache is set or it is another ITransactionCache type.
                // Callers then fail on the next member access.
                return UntypedCache as TransactionCache;
            }
        }

        protected override string Name_Core
        {
            get
            {
                return Cache.PrjNode.Name;
            }
            set
            {
                Cache.PrjNode.Name = value;
            }
        }

        protected override string NodeType_Core
        {
            get
            {
                var prjNode = Cache.PrjNode;
                return prjNode.NodeType;
            }
            set
            {
                var prjNode = Cache.PrjNode;
                prjNode.NodeType = value;
            }
        }

        public McPrjNode Node
        {
            get
            {
                // Returns null outside a read-capable transaction, or when the overridden
                // assertion finds no McPrjNode in the cache.
                if (!this.AssertThatIsInTransaction(TransactionTypes.Read))
                    return null;

                return Cache.PrjNode;
            }
        }

        protected override void SetPrjProperty_Core(string propertyName, object value)
        {
            Cache.PrjNode.ObjectProperties[propertyName] = value;
        }

        /// <summary>
        /// Writes to the McObjNode when one exists. Otherwise the value is parked on the project
        /// node under the prefix until SetObject_Core moves it.
        /// </summary>
        protected override void SetObjProperty_Core(string propertyName, object value)
        {
            var objNode = ObjNode;
            if (objNode != null)
                objNode.ObjectProperties[propertyName] = value;
            else
                Cache.PrjNode.ObjectProperties[TempPropertyNamePrefix + propertyName] = value;
        }

        /// <summary>
        /// Without an McObjNode the sync mode is dropped. Parked temp properties carry no sync
        /// mode.
        /// </summary>
        protected override void SetObjPropertySyncMode_Core(string propertyName, McObjNode.PropertySyncType syncMode)
        {
            var objNode = ObjNode;
            if (objNode != null)
                objNode.SetPropertyMode(propertyName, syncMode);
        }

        /// <summary>
        /// Gives the enum's default value when there is no McObjNode. The remote project name that
        /// GetPropertyMode fills in is discarded.
        /// </summary>
        private McObjNode.PropertySyncType GetObjPropertySyncMode(string propertyName)
        {
            var objNode = ObjNode;
            if (objNode != null)
            {
                string remoteProjectName = string.Empty;
                return objNode.GetPropertyMode(propertyName, ref remoteProjectName);
            }

            return default(McObjNode.PropertySyncType);
        }

        protected override object GetPrjProperty_Core(string propertyName)
        {
            // A missing property yields null, not an exception.
            object value = Cache.PrjNode.ObjectProperties.GetValueEx<object>(propertyName, null);
            return value;
        }

        /// <summary>
        /// Tries the McObjNode first. A missing node or a null value falls back to the parked
        /// "TempPrjStorage_" entry on the project node, which is read through the base
        /// GetPrjProperty.
        /// </summary>
        protected override object GetObjProperty_Core(string propertyName)
        {
            object value = null;
            var objNode = ObjNode;
            if (objNode != null)
                value = objNode.ObjectProperties.GetValueEx<object>(propertyName, null);

            if (value == null)
                value = GetPrjProperty(TempPropertyNamePrefix + propertyName);

            return value;
        }

        protected override IMcProperty GetPrjPropertyDescriptor_Core(string propertyName)
        {
            // Parked object properties are not exposed as project properties, so their descriptor
            // is reported as absent.
            if (propertyName.StartsWith(TempPropertyNamePrefix))
                return null;

            return Cache.PrjNode.ObjectProperties.GetProperty(propertyName);
        }

        protected override IEnumerable<string> GetPrjPropertyNames_Core()
        {
            // Lists only real project properties and filters out the parked object-property names.
            return Cache.PrjNode.ObjectProperties.GetNames().FindAll(name => !name.StartsWith(TempPropertyNamePrefix));
        }

        protected override IEnumerable<string> GetObjPropertyNames_Core()
        {
            var objNode = ObjNode;
            if (objNode != null)
                return objNode.ObjectProperties.GetNames();

            // When no McObjNode exists, the object property names are the parked ones with the
            // prefix stripped, e.g. "TempPrjStorage_Width" becomes "Width".
            return Cache.PrjNode.ObjectProperties.GetNames().FindAll(name => name.StartsWith(TempPropertyNamePrefix))
                                .Select(name => name.Remove(0, TempPropertyNamePrefix.Length))
                                .ToList();
        }

        /// <summary>
        /// The child's key comes from the runtime type of the ArchNode through GetNodeKey, which
        /// throws for unmapped types. The new storage gets the given node as its ArchNode, so no
        /// second instance is created from the type string.
        /// </summary>
        protected override INodeStorage AddChild_Core(ArchNodeBase node)
        {
            string nodeKey = McPrjNodeStorage.GetNodeKey(node.GetType());

            var childNode = Cache.PrjNode.Create(nodeKey);
            if (childNode == null)
                return null;

            McPrjNodeStorage nodeStorage = new McPrjNodeStorage(childNode)
            {
                ArchNode = node
            };
            
            // If the Set transaction could not activate the PrjStorage of the child,
            // do not register the created child under the parent node, 
            // but erase it instead.
            if (Transaction != null && !Transaction.ActivateNode(nodeStorage))
            {
                // Erase(true) removes the new child together with any drawing entities, so nothing
                // orphaned stays under the parent.
                childNode.Erase(true);
                return null;
            }

            // With no current transaction, the storage is returned without being activated.
            return nodeStorage;
        }

        /// <summary>
        /// Resolved through the cache on each access. The cache remembers the result, including a
        /// null, until ResetObjNodeCache clears it.
        /// </summary>
        private McObjNode ObjNode
        {
            get
            {
                return Cache.GetObjNode(this);
            }
        }

        /// <summary>
        /// Each direct child is reused or created and activated through the transaction, and
        /// children that fail activation are skipped. With bDeep, the result lists the matching
        /// direct children first and then each child's own deep result in child order. The deep
        /// part is enumerated lazily.
        /// </summary>
        protected override IEnumerable<TArchNode> GetChildren_Core<TArchNode>(bool bDeep)
        {
            var childNodes = new List<ArchNodeBase>();
            List<McPrjNode> childs = Cache.PrjNode.GetChildNodes();
            foreach (McPrjNode node in childs)
            {
                ArchNodeBase archNode = GetOrCreateActivatedFromCache(node);
                if (archNode != null)
                    childNodes.Add(archNode);
            }

            if (!bDeep)
                return childNodes.OfType<TArchNode>();

            return childNodes.OfType<TArchNode>().Concat(childNodes.SelectMany(childNode => childNode.NodeStorage.GetChildren<TArchNode>(true)));
        }

        /// <summary>
        /// Self starts the search at this node and Parent at its parent. Each non-matching node is
        /// replaced by what its own storage finds above it, until a TArchNode or null is reached.
        /// </summary>
        protected override TArchNode GetFirstAncestor_Core<TArchNode>(HierarchyAscendStartsWith parent)
        {
            ArchNodeBase node;
            switch (parent)
            {
                case HierarchyAscendStartsWith.Self:
                    node = ArchNode;
                    break;
                case HierarchyAscendStartsWith.Parent:
                    node = GetParent();
                    break;
                default:
                    // Only the Self and Parent start points are handled.
                    throw new NotImplementedException();
            }
            while (node != null && !(node is TArchNode))
            {
                node = node.NodeStorage.GetFirstAncestor<TArchNode>(HierarchyAscendStartsWith.Parent);
            }

            return node as TArchNode;
        }

        /// <summary>
        /// The flag says whether the drawing entities go with the project node.
        /// </summary>
        protected override void Erase_Core(bool bEraseDrawingEntities)
        {
            Cache.PrjNode.Erase(bEraseDrawingEntities);
        }

        protected override TArchNode Get_Core<TArchNode>(Guid id)
        {
            // Looks up the id among the transaction's activated nodes first, then in this node's
            // project. Returns null if it is missing, not an McPrjNode, not a TArchNode, or fails
            // activation.
            return GetOrCreateActivatedFromCache(id) as TArchNode;
        }

        /// <summary>
        /// Case-sensitive mapping from a project node's type string to the ArchNodeBase subclass
        /// that wraps it. "prjType" and "" give null, as does a null storage. Any other unknown
        /// string, including a null nodeType (a string switch sends null to default), gives an
        /// UnsupportedNode. Entries here must match GetNodeKey in both directions.
        /// </summary>
        public static ArchNodeBase CreateInstanceOf(string nodeType, INodeStorage nodeStorage)
        {
            if (nodeStorage == null)
                return null;

            switch (nodeType)
            {
                case "site":
                    return new SiteNode(nodeStorage);
                case "building":
                    return new BuildingNode(nodeStorage);
                case "storey":
                    return new StandardStoreyNode(nodeStorage);
                case "storey_plan":
                    return new FloorPlanNode(nodeStorage);
                case "zone":
                    return new FloorBorderNode(nodeStorage);
                case "positions":
                    return new PositionsNode(nodeStorage);
                case "pos":
                    return new PositionNode(nodeStorage);
                case "axis":
                    return new AxisNode(nodeStorage);
                case "wall":
                    return new WallNode(nodeStorage);
                case "window":
                    return new WindowNode(nodeStorage);
                case "door":
                    return new DoorNode(nodeStorage);
                case "column":
                    return new ColumnNode(nodeStorage);
                case "space":
                    return new RoomNode(nodeStorage);
                case "slab":
                    return new SlabNode(nodeStorage);
                case "roof":
                    return new RoofNode(nodeStorage);
                case "styles":
                    return new StylesRootNode(nodeStorage);
                case "style_group":
                    return new StyleGroupNode(nodeStorage);
                case "style":
                    return new StyleNode(nodeStorage);
                case "property_display_names":
                    return new PropertyNameLocalizerNode(nodeStorage);
                case "materials":
                    return new MaterialsRootNode(nodeStorage);
                case "materials_category":
                    return new MaterialGroupNode(nodeStorage);
                case "material_layer_collection":
                    return new MaterialLayerCollectionNode(nodeStorage);
                case "material_layer":
                    return new MaterialLayerNode(nodeStorage);
                case "hatch":
                    return new HatchNode(nodeStorage);
                case "levels":
                    return new LevelCollectionNode(nodeStorage);
                case "doc_settings":
                    return new DocumentSettingsNode(nodeStorage);
                case "Options":
                    return new ProjectOptionsNode(nodeStorage);
                case "project":
                    return new ProjectNode(nodeStorage);
                case "level":
                    return new LevelNode(nodeStorage);
                case "reports":
                    return new ReportsNode(nodeStorage);
                case "report":
                    return new ReportNode(nodeStorage);
                case "stair":
                    return new StairNode(nodeStorage);
                case "IfcEntityStore":
                    return new IfcProjectStoreNode(nodeStorage);
                case "IfcEntity":
                    return new IfcEntityNode(nodeStorage);
                case "RoofGroup":
                    return new RoofGroupNode(nodeStorage);
                case "UbiquitousPlan":
                    return new UbiquitousFloorPlanNode(nodeStorage);
                case "CustomAxisGrid":
                    return new CustomAxisGridNode(nodeStorage);
                case "solution":
                    return new SolutionNode(nodeStorage);
                case "IfcModifications":
                    return new IfcModificationStoreNode(nodeStorage);
                case "prjType":
                    return null;
                case "Contour":
                    return new ContourNode(nodeStorage);
                case "":
                    return null;
                default:
                    return new UnsupportedNode(nodeStorage);
            }
        }

        /// <summary>
        /// Inverse of CreateInstanceOf. It compares exact types, so an unmapped type or subclass
        /// throws NotImplementedException, except for the case handled below.
        /// </summary>
        internal static string GetNodeKey(Type t)
        {
            if (t == typeof(SiteNode)) return "site";
            if (t == typeof(BuildingNode)) return "building";
            if (t == typeof(StandardStoreyNode)) return "storey";
            if (t == typeof(FloorPlanNode)) return "storey_plan";
            if (t == typeof(FloorBorderNode)) return "zone";
            if (t == typeof(PositionsNode)) return "positions";
            if (t == typeof(PositionNode)) return "pos";
            if (t == typeof(AxisNode)) return "axis";
            if (t == typeof(WallNode)) return "wall";
            if (t == typeof(WindowNode)) return "window";
            if (t == typeof(DoorNode)) return "door";
            if (t == typeof(ColumnNode)) return "column";
            if (t == typeof(RoomNode)) return "space";
            if (t == typeof(SlabNode)) return "slab";
            if (t == typeof(RoofNode)) return "roof";
            if (t == typeof(StylesRootNode)) return "styles";
            if (t == typeof(StyleGroupNode)) return "style_group";
            if (t == typeof(StyleNode)) return "style";
            if (t == typeof(PropertyNameLocalizerNode)) return "property_display_names";
            if (t == typeof(MaterialsRootNode)) return "materials";
            if (t == typeof(MaterialGroupNode)) return "materials_category";
            if (t == typeof(MaterialLayerCollectionNode)) return "material_layer_collection";
            if (t == typeof(MaterialLayerNode)) return "material_layer";
            if (t == typeof(HatchNode)) return "hatch";
            if (t == typeof(LevelCollectionNode)) return "levels";
            if (t == typeof(DocumentSettingsNode)) return "doc_settings";
            if (t == typeof(ProjectOptionsNode)) return "Options";
            if (t == typeof(ProjectNode)) return "project";
            if (t == typeof(LevelNode)) return "level";
            if (t == typeof(ReportsNode)) return "reports";
            if (t == typeof(ReportNode)) return "report";
            if (t == typeof(StairNode)) return "stair";
            if (t == typeof(IfcProjectStoreNode)) return "IfcEntityStore";
            if (t == typeof(IfcEntityNode)) return "IfcEntity";
            if (t == typeof(RoofGroupNode)) return "RoofGroup";
            if (t == typeof(UbiquitousFloorPlanNode)) return "UbiquitousPlan";
            if (t == typeof(CustomAxisGridNode)) return "CustomAxisGrid";
            if (t == typeof(SolutionNode)) return "solution";
            if (t == typeof(IfcModificationStoreNode)) return "IfcModifications";
            // Types in Castle DynamicProxy's "Castle.Proxies" namespace are resolved through their
            // base type. Because this check comes before the ContourNode test, a proxied
            // ContourNode also resolves this way.
            if (t.Namespace == "Castle.Proxies") return McPrjNodeStorage.GetNodeKey(t.BaseType);
            if (t == typeof(ContourNode)) return "Contour";
            throw new NotImplementedException();
        }

        /// <summary>
        /// State held for one transaction. _baseCache is the storage's previous cache, which lets a
        /// new transaction reuse an object-node lookup that was already done.
        /// </summary>
        class TransactionCache : IDisposable, ITransactionCache
        {
            private NodeStorageTransaction _transaction;
            private TransactionCache _baseCache;

            /// <summary>
            /// Separates "looked up and found nothing" (true with a null _objNode) from "not looked
            /// up yet", so a missing object node is not searched for again.
            /// </summary>
            private bool _objNodeIsCached = false;
            private McObjNode _objNode;
            private McPrjNode _prjNode;

            public TransactionCache(McPrjNode prjNode, NodeStorageTransaction transaction, TransactionCache baseCache)
            {
                _transaction = transaction;
                _baseCache = baseCache;
                this.PrjNode = prjNode;
            }

            public NodeStorageTransaction Transaction
            {
                get
                {
                    return _transaction;
                }
            }

            public McPrjNode PrjNode
            {
                get
                {
                    return _prjNode;
                }
                private set { _prjNode = value; }
            }

            /// <summary>
            /// Lookup order: this cache, then the base cache if it has cached a result, then the
            /// first object node of the McPrjNode at index 0. The result is cached and registered
            /// with the transaction in each case.
            /// </summary>
            public McObjNode GetObjNode(INodeStorage nodeStorage)
            {
                if (_objNodeIsCached)
                    return _objNode;

                McObjNode objNode;
                if (_baseCache != null && _baseCache.GetObjNodeFromCache(out objNode))
                {
                    CacheObjNode(objNode, nodeStorage);
                    return objNode;
                }

                if (_prjNode != null)
                {
                    // Get McObjNode in the current drawing
                    McObjNode objNodeFromCurrentDrawing = _prjNode.GetFirstObjectNode(0);
                    CacheObjNode(objNodeFromCurrentDrawing, nodeStorage);
                    return objNodeFromCurrentDrawing;
                }

                // With no McPrjNode, null is cached so later calls return at once.
                CacheObjNode(null, nodeStorage);
                return null;
            }

            private bool GetObjNodeFromCache(out McObjNode objNode)
            {
                if (_objNodeIsCached)
                {
                    objNode = _objNode;
                    return true;
                }

                objNode = null;
                return false;
            }

            /// <summary>
            /// Key under which the object node is registered with the transaction. It is Guid.Empty
            /// while there is no object node.
            /// </summary>
            public Guid ObjNodeId
            {
                get
                {
                    if (_objNode == null)
                        return Guid.Empty;

                    return _objNode.ID.ToGuid();
                }
            }

            /// <summary>
            /// Caches an instance of McObjNode and registers the ArchObject of the given McObjNode in the Transaction
            /// of that ArchObject to be able to update the cached instance after changes in active Transaction.
            /// </summary>
            public void CacheObjNode(McObjNode objNode, INodeStorage nodeStorage)
            {
                // Unregisters first, because ObjNodeId reads the old _objNode. It then registers
                // the storage under the new node's id, so the transaction can find this node from
                // an object-node id.
                if (this._transaction != null)
                {
                    _transaction.Unregister(ObjNodeId);
                    _objNode = objNode;
                    _transaction.RegisterNode(ObjNodeId, nodeStorage);
                }

                _objNodeIsCached = true;
            }

            /// <summary>
            /// A main reset also removes the transaction registration. A named reset keeps it and
            /// only forces a fresh lookup on the next GetObjNode.
            /// </summary>
            public void ResetObjNodeCache(bool bResetMainObjNode)
            {
                if (this._transaction != null)
                {
                    if (bResetMainObjNode)
                        _transaction.Unregister(ObjNodeId);
                }

                _objNode = null;
                _objNodeIsCached = false;
            }

            /// <summary>
            /// Copies only a cached object-node result. The project node is not copied and no
            /// registration is made.
            /// </summary>
            public void UpdateFrom(ITransactionCache transactionCache)
            {
                TransactionCache tc = transactionCache as TransactionCache;
                if (tc == null)
                    return;

                if (tc._objNodeIsCached)
                {
                    this._objNode = tc._objNode;
                    this._objNodeIsCached = true;
                }
            }

            /// <summary>
            /// Drops node references only. The transaction and base cache are left in place.
            /// </summary>
            public void Dispose()
            {
                _prjNode = null;
                _objNode = null;
            }

        }

        /// <summary>
        /// Looks for an activated node registered under the object node's id (see CacheObjNode),
        /// then under its owning project node's id. Only if neither is found does it build a
        /// storage preloaded with the object node and activate a new ArchNode. Returns null when
        /// activation fails.
        /// </summary>
        internal static ArchNodeBase GetFromCacheOrCreateActivated(McObjNode objNode, NodeStorageTransaction transaction)
        {
            if (objNode == null)
                return null;

            ArchNodeBase result;
            if (transaction.GetActivatedFromCache(objNode.ID.ToGuid(),out result))
                return result;

            McPrjNode parent = objNode.Parent.ContextParent;

            if (transaction.GetActivatedFromCache(parent.ID.ToGuid(), out result))
                return result;

            // Objekt ist noch nicht im Cache im die Transaction,
            var prjNodeStorage = new McPrjNodeStorage(parent, objNode);
            result = CreateInstanceOf(parent.NodeType, prjNodeStorage);
            prjNodeStorage.ArchNode = result;
            if (transaction.ActivateNode(result))
                return result;

            return null;
        }

        /// <summary>
        /// The result is not activated in any transaction; callers such as
        /// GetOrCreateActivatedFromCache activate it.
        /// </summary>
        internal static ArchNodeBase CreateFrom(McPrjNode prjNode)//创建建筑对象
        {
            if (prjNode == null)
                return null;

            var prjNodeStorage = new McPrjNodeStorage(prjNode);
            ArchNodeBase result = CreateInstanceOf(prjNode.NodeType, prjNodeStorage);
            prjNodeStorage.ArchNode = result;
            return result;
        }

        /// <summary>
        /// Builds the node and begins a transaction on it. Returns null, with node left null, when
        /// the type string yields no node or one that is not a TArchNode.
        /// </summary>
        internal static NodeStorageTransaction TryCreateFrom<TArchNode>(McPrjNode prjNode, TransactionTypes transactionType, out TArchNode node) where TArchNode : ArchNodeBase
        {
            node = null;
            if (prjNode == null)
                return null;

            var prjNodeStorage = new McPrjNodeStorage(prjNode);
            node = CreateInstanceOf(prjNode.NodeType, prjNodeStorage) as TArchNode;
            if (node != null)
            {
                prjNodeStorage.ArchNode = node;
                return NodeStorageTransaction.BeginWith(node, transactionType);
            }
            return null;
        }

        /// <summary>
        /// When no instance was assigned, one is built from the cached McPrjNode's type. That needs
        /// a current cache and gives null without an McPrjNode.
        /// </summary>
        public override ArchNodeBase ArchNode
        {
            get
            {
                if (_archObject == null)
                {
                    var prjNode = Cache.PrjNode;
                    if (prjNode == null)
                        return null;

                    _archObject = McPrjNodeStorage.CreateInstanceOf(prjNode.NodeType, this);
                }
                return _archObject;
            }
            set
            {
                _archObject = value;
            }
        }

        /// <summary>
        /// Storage backed by a project node is never reported as default.
        /// </summary>
        protected override bool IsDefault_Core
        {
            get { return false; }
        }

        /// <summary>
        /// The new parent must also be an McPrjNodeStorage, otherwise the cast throws.
        /// AddChild(..., true) returns the copy's id, or Guid.Empty on failure. The copy is then
        /// activated, and object-side properties are copied to it separately.
        /// </summary>
        protected override ArchNodeBase Copy_Core(INodeStorage newParentNodeStorage)
        {
            McPrjNodeStorage newParentPrj = (McPrjNodeStorage)newParentNodeStorage;
            Guid newGuid = newParentPrj.Cache.PrjNode.AddChild(this.Cache.PrjNode, true);
            if (newGuid == Guid.Empty)
                return null;

            ArchNodeBase node = this.GetOrCreateActivatedFromCache(newGuid);
            CopyObjProperties(this, (McPrjNodeStorage)node.NodeStorage);
            return node;
        }

        /// <summary>
        /// Reparents the existing project node (AddChild with false). The returned id is not used.
        /// </summary>
        protected override void Move_Core(INodeStorage newParent)
        {
            var newParentPrj = (McPrjNodeStorage)newParent;
            newParentPrj.Cache.PrjNode.AddChild(this.Cache.PrjNode, false);
        }

        /// <summary>
        /// Properties in Get sync mode and null values are not copied. When the source has no
        /// McObjNode, its parked properties are copied with the default sync mode.
        /// </summary>
        private void CopyObjProperties(McPrjNodeStorage sourceNodeStorage, McPrjNodeStorage targetNodeStorage)
        {
            foreach (var propertyName in sourceNodeStorage.GetObjPropertyNames())
            {
                var syncMode = sourceNodeStorage.GetObjPropertySyncMode(propertyName);
                if (syncMode != McObjNode.PropertySyncType.Get)
                {
                    var value = sourceNodeStorage.GetObjProperty(propertyName);
                    if (value != null)
                        targetNodeStorage.SetObjProperty(propertyName, value);
                }
            }
        }

        /// <summary>
        /// No McPrjNode, or no active read transaction, gives false. Otherwise the project node's
        /// insertions decide, searching descendants when bDeep is set.
        /// </summary>
        protected override bool HasAnyDbEntity_Core(bool bDeep)
        {
            var node = this.Node;
            if (node == null)
                return false;

            return Node.HasInsertions(bDeep);
        }

        /// <summary>
        /// An unlinked node reports itself as its link target.
        /// </summary>
        protected override ArchNodeBase LinkTo_Core
        {
            get
            {
                McPrjNode linkTo = Cache.PrjNode.LinkTo;
                if (linkTo != null)
                    return GetOrCreateActivatedFromCache(linkTo);
                else
                    return ArchNode;
            }

            // Null clears the link. Any other value must be backed by an McPrjNodeStorage, and its
            // Node is read through that storage's transaction check.
            set
            {
                if (value == null)
                {
                    Cache.PrjNode.LinkTo = null;
                    return;
                }

                McPrjNodeStorage nodeStorage = (McPrjNodeStorage)value.NodeStorage;
                Cache.PrjNode.LinkTo = nodeStorage.Node;
            }
        }

        /// <summary>
        /// Links that fail activation come back as null, and OfType drops them along with nodes of
        /// other types. The sequence is lazy, so it is evaluated when enumerated.
        /// </summary>
        protected override IEnumerable<TArchNode> GetLinks_Core<TArchNode>()
        {
            var links = Cache.PrjNode.GetLinks().Select(GetOrCreateActivatedFromCache).OfType<TArchNode>();
            return links;
        }

        /// <summary>
        /// The group is keyed by GetNodeKey of TArchNode. ToArray materializes it immediately,
        /// unlike GetLinks_Core.
        /// </summary>
        protected override IEnumerable<TArchNode> GetGroup_Core<TArchNode>()
        {
            var nodeKey = McPrjNodeStorage.GetNodeKey(typeof(TArchNode));
            return GetGroupPrjNodes(nodeKey).Select(GetOrCreateActivatedFromCache).OfType<TArchNode>().ToArray();
        }

        /// <summary>
        /// Items for which Cast yields no McPrjNode are left out. A missing group gives an empty
        /// list.
        /// </summary>
        private List<McPrjNode> GetGroupPrjNodes(string groupKey)
        {
            var groupNodes = new List<McPrjNode>();
            var group = Cache.PrjNode.GetGroup(groupKey);
            if (group != null)
            {
                foreach (var node in group.Items)
                {
                    var prjNode = node.Cast<McPrjNode>();
                    if (prjNode != null)
                        groupNodes.Add(prjNode);
                }
            }
            return groupNodes;
        }

        /// <summary>
        /// Passing null erases the whole group. Otherwise the group is created if needed and its
        /// items are replaced wholesale, so an empty sequence leaves an empty group. Entries with
        /// no McPrjNodeStorage, cache or project node are skipped silently.
        /// </summary>
        protected override void SetGroup_Core<TArchNode>(IEnumerable<TArchNode> groupNodes)
        {
            var nodeKey = McPrjNodeStorage.GetNodeKey(typeof(TArchNode));
            var group = Cache.PrjNode.GetGroup(nodeKey);
            if (groupNodes == null)
            {
                if (group != null)
                    group.Erase(true);

                return;
            }

            if (group == null)
                group = Cache.PrjNode.CreateGroup(nodeKey);

            var prjNodesToSync = new List<McPrjNode>();
            foreach (var groupNode in groupNodes)
            {
                if (groupNode == null)
                    continue;

                var node = groupNode.NodeStorage as McPrjNodeStorage;
                if (node == null)
                    continue;

                var cache = node.Cache;
                if (cache == null)
                    continue;

                var mcNode = cache.PrjNode;
                if (mcNode == null)
                    continue;

                prjNodesToSync.Add(mcNode);
            }

            group.Items = prjNodesToSync.Cast<McBasePrjNode>().ToArray();
        }


        /// <summary>
        /// Reuses the transaction's activated node for this id, or creates one and activates it.
        /// Returns null for a null input or failed activation.
        /// </summary>
        private ArchNodeBase GetOrCreateActivatedFromCache(McPrjNode prjNode)
        {
            if (prjNode == null)
                return null;

            ArchNodeBase result;
            if (Transaction.GetActivatedFromCache(prjNode.ID.ToGuid(), out result))
                return result;

            result = McPrjNodeStorage.CreateFrom(prjNode);
            if (Transaction.ActivateNode(result))
                return result;

            return null;
        }

        /// <summary>
        /// Same as the overload above, but the id is first resolved within the project that owns
        /// this storage's McPrjNode.
        /// </summary>
        private ArchNodeBase GetOrCreateActivatedFromCache(Guid prjNodeId)
        {
            ArchNodeBase result;
            if (Transaction.GetActivatedFromCache(prjNodeId, out result))
                return result;

            var node = Cache.PrjNode.Project.GetNode(prjNodeId);
            McPrjNode prjNode = node as McPrjNode;
            if (prjNode == null)
                return null;

            result = McPrjNodeStorage.CreateFrom(prjNode);
            if (Transaction.ActivateNode(result))
                return result;

            return null;
        }

        /// <summary>
        /// The first call uses the node given to the constructor. Later calls look the node up by
        /// Id in the Root_ARCH project, log a message when the project or node type is missing, and
        /// return null. The previous cache becomes the base cache, so its object-node result can be
        /// reused.
        /// </summary>
        protected override ITransactionCache InitCache(NodeStorageTransaction transaction)
        {
            var prjNode = _initialPrjNode;
            if (prjNode == null)
            {
                var project = McProjectManager.GetProject(McProjectManager.Root_ARCH);
                if (project == null)
                {
                    ErrorManager.OutputMessage(string.Format("Could not get the project (Name={0}).",McProjectManager.Root_ARCH),false);
                    return null;
                }
                var node = project.GetNode(Id);
                if (node == null)
                    return null;

                prjNode = node.Cast<McPrjNode>();
                if (prjNode == null)
                {
                    ErrorManager.OutputMessage(string.Format("Could not find the McPrjNode (ID={0}) in the project (ID={1} Name={2}).", Id, project.ID, project.Name),false);
                    return null;
                }
            }

            // this.Cache still refers to the previous transaction's cache here, or null on the
            // first run.
            var cache = new TransactionCache(prjNode, transaction, this.Cache);

            // prevent to register instance twice!!
            _initialPrjNode = null;

            // The preloaded object node is cached and registered once, then cleared so later
            // caches do not register it again.
            if (_initialObjNode != null)
            {
                cache.CacheObjNode(_initialObjNode, this);
                _initialObjNode = null;
            }

            return cache;
        }

        protected override McDbEntity GetObject_Core()
        {
            var objNode = ObjNode;
            if (objNode != null)
            {
                return objNode.GetObject(false);
            }

            return null;
        }

        /// <summary>
        /// Order matters. The entity is attached first, and the cached object node is reset so the
        /// next ObjNode access finds the new one. Then parked properties move onto it, and only
        /// then are linked properties updated. A null namedNodeId means the main object, and only
        /// then is the old registration dropped.
        /// </summary>
        protected override void SetObject_Core(McDbEntity dbEntity, int iIdx, string insertionName, string namedNodeId)
        {
            Cache.PrjNode.SetObject(dbEntity, iIdx, insertionName, namedNodeId);

            var bIsMain = (namedNodeId == null);
            Cache.ResetObjNodeCache(bIsMain);

            MoveTempStoragePropertiesFromPrjNodeToObjNode();

            var objNode = ObjNode;
            if (objNode != null)
                objNode.UpdateLinkedProperties();
        }

        /// <summary>
        /// A null or empty namedNodeId selects the entity's main project node. Otherwise the named
        /// one is used, and the ArchNode is reused or created from it.
        /// </summary>
        protected override ArchNodeBase GetNodeOf_Core(McDbEntity dbEntity, string namedNodeId)
        {
            McObjNode objNode;

            if (string.IsNullOrEmpty(namedNodeId))
                objNode = dbEntity.ProjectNode;
            else
                objNode = dbEntity.GetNamedProjectNode(namedNodeId);

            return GetFromCacheOrCreateActivated(objNode, Transaction);
        }

        protected override void UpdateObject_Core(McDbEntity dbEntity, ProductNodeBase mainProduct, string namedNodeId)
        {
            // Returns without action when the entity or its named project node is missing.
            if (dbEntity == null)
                return;

            McObjNode objNode = dbEntity.GetNamedProjectNode(namedNodeId);
            if (objNode == null)
                return;

            objNode.UpdateObject(dbEntity, true);
        }

        /// <summary>
        /// Returns the document node of the first insertion, or Guid.Empty when there is no project
        /// node or no insertion.
        /// </summary>
        protected override Guid GetOwnerDocumentId_Core()
        {
            McPrjNode prjNode = this.Node;
            if (prjNode == null)
                return Guid.Empty;

            McInsertionNode insertion = prjNode.FirstInsertion;
            if(null!=insertion)
                return insertion.DocumentNode;

            return Guid.Empty;
        }

        /// <summary>
        /// Extends the base check. Being in a transaction is not enough, the cache must also hold
        /// an McPrjNode, otherwise a message is logged and false is returned.
        /// </summary>
        protected override bool AssertThatIsInTransaction(TransactionTypes transactionType)
        {
            bool bIsWriteable = base.AssertThatIsInTransaction(transactionType);
            if (!bIsWriteable)
                return false;

            if (this.Cache.PrjNode == null)
            {
                ErrorManager.OutputMessage(string.Format("NodeStorage with ID={0} is in transaction but has no McPrjNode instance.",Id));
                return false;
            }

            return true;
        }

        /// <summary>
        /// A root node (null parent) gives null. The parent is reused or activated through the
        /// transaction.
        /// </summary>
        private ArchNodeBase GetParent()
        {
            var parent = this.Cache.PrjNode.Parent;
            var parentArchObject = this.GetOrCreateActivatedFromCache(parent);
            return parentArchObject;
        }

        /// <summary>
        /// Moves every parked property to the object node, e.g. "TempPrjStorage_Width" = 5 becomes
        /// "Width" = 5. The parked entry is then set to null rather than removed, and entries that
        /// are already null are skipped. It works on the object node's owning project node, not
        /// directly on Cache.PrjNode.
        /// </summary>
        private void MoveTempStoragePropertiesFromPrjNodeToObjNode()
        {
            var objNode = ObjNode;
            if (objNode == null)
                return;

            var prjNode = objNode.Parent.ContextParent;
            if (prjNode == null)
                return;

            foreach (string key in prjNode.ObjectProperties.GetNames())
            {
                if (!key.StartsWith(TempPropertyNamePrefix))
                    continue;

                var objKey = key.Remove(0, TempPropertyNamePrefix.Length);
                var value = prjNode.ObjectProperties.GetValueEx<object>(key, null);
                if (value != null)
                {
                    objNode.ObjectProperties[objKey] = value;
                    prjNode.ObjectProperties[key] = null;
                }
            }
        }
    }
}
