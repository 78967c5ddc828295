/*
 * Keeps a tree of architecture nodes entirely in process memory, with each repository object
 * holding its parent link, child list, typed groups, two property dictionaries and the
 * architecture node it backs. Links between nodes and drawing database entities are kept apart
 * from the tree, in transaction caches that write to static dictionaries keyed by transaction Id;
 * a nested cache falls back to the cache that was current when it was created. Most methods that
 * hand out nodes call Transaction.ActivateNode on them first when a transaction is running. Copy,
 * move and erase work only by relinking the _parent and _children fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelvira;
using Pelvira.Architecture;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.Units;
using Brilelio.Interfaces;


namespace SellaTor.Persistance
{
    /// <summary>
    /// Simple realization of repository.
    /// </summary>
    /// <remarks>
    /// It is the manager in .NET memory. It maps tree nodes to DB entities 
    /// and provides access to the architecture database. It can be used as
    /// the sample of architecture database manager.
    /// </remarks>
    internal class MemoryHierarchycalRepository : HierarchycalRepositoryBase
    {
        /// <summary>
        /// Null for the root of a tree; Root, GetFirstAncestor_Core, Move_Core and Erase_Core all
        /// walk or relink through this link.
        /// </summary>
        private MemoryHierarchycalRepository _parent = null;

        /// <summary>
        /// The collection of properties.
        /// </summary>
        private readonly Dictionary<PropertyStorageType, Dictionary<string, object>> _properties =
            new Dictionary<PropertyStorageType, Dictionary<string, object>>();

        /// <summary>
        /// Picks one of the two property dictionaries: Prj backs the Prj property methods and
        /// SimpleMcProperty, Obj backs the Obj property methods.
        /// </summary>
        private enum PropertyStorageType
        {
            Prj,
            Obj
        }

        /// <summary>
        /// The collection of child nodes.
        /// </summary>
        private readonly List<MemoryHierarchycalRepository> _children = new List<MemoryHierarchycalRepository>();

        /// <summary>
        /// The collection of child node groups.
        /// </summary>
        private readonly Dictionary<Type, List<MemoryHierarchycalRepository>> _groups 
            = new Dictionary<Type, List<MemoryHierarchycalRepository>>();

        #region Constructors
        /// <summary>
        /// Each repository gets a fresh Guid as its Id, so a copy made by Copy_Core never shares an
        /// Id with its source.
        /// </summary>
        public MemoryHierarchycalRepository()
        {
            _properties[PropertyStorageType.Prj] = new Dictionary<string, object>();
            _properties[PropertyStorageType.Obj] = new Dictionary<string, object>();
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Chains to the default constructor so the property dictionaries and Id are set up before
        /// the parent link is stored.
        /// </summary>
        public MemoryHierarchycalRepository(MemoryHierarchycalRepository parent)
            :this()
        {
            _parent = parent;
        }

        #endregion

        #region Overrides of HierarchycalRepositoryBase

        /// <summary>
        /// Null when the base class holds no cache or holds one of another type, and every
        /// drawing-entity method below then returns null or does nothing.
        /// </summary>
        private TransactionCache Cache
        {
            get { return UntypedCache as TransactionCache; }
        }

        protected override ITransactionCache InitCache(RepositoryTransaction transaction)
        {
            // The new cache is chained to the current one, so lookups that miss inside the inner
            // transaction fall through to the outer transaction's entries.
            return new TransactionCache(transaction, Cache);
        }
        #region Basic properties of the node

        protected override string Name_Core { get; set; }

        protected override string NodeType_Core { get; set; }

        public override ArchNodeBase ArchNode { get; set; }

        protected override ArchNodeBase LinkTo_Core { get; set; }

        #endregion

        #region Node properties

        protected override IMcProperty GetPrjPropertyDescriptor_Core(string propertyName)
        {
            // The descriptor reads and writes this node's Prj dictionary directly, so it sees
            // later changes made through SetPrjProperty_Core.
            return new SimpleMcProperty(this, propertyName);
        }

        protected override IEnumerable<string> GetPrjPropertyNames_Core()
        {
            // Names are copied into an array, so callers can set or remove properties while
            // iterating the result.
            return _properties[PropertyStorageType.Prj].Keys.ToArray();
        }

        protected override object GetPrjProperty_Core(string propertyName)
        {
            return GetPropertyBase(propertyName, PropertyStorageType.Prj);
        }

        protected override void SetPrjProperty_Core(string propertyName, object value)
        {
            SetPropertyBase(propertyName, value, PropertyStorageType.Prj);
        }

        protected override IEnumerable<string> GetObjPropertyNames_Core()
        {
            return _properties[PropertyStorageType.Obj].Keys.ToArray();
        }

        protected override object GetObjProperty_Core(string propertyName)
        {
            return GetPropertyBase(propertyName, PropertyStorageType.Obj);
        }

        protected override void SetObjProperty_Core(string propertyName, object value)
        {
            SetPropertyBase(propertyName, value, PropertyStorageType.Obj);
        }

        protected override void SetObjPropertySyncMode_Core(string propertyName, McObjNode.PropertySyncType syncMode)
        {
            // Sync modes are not stored; the call only reports a message through ErrorManager and
            // leaves the properties unchanged.
            ErrorManager.OutputMessage("SetObjPropertySyncMode function is not implemented in " + GetType().Name, true);
        }
        #endregion
        
        #region Children and groups

        protected override IHierarchycalRepository AddChild_Core(ArchNodeBase node)
        {
            // Goes through the virtual CreateRepository so a derived repository can build children
            // of its own type; the parent link is set by the constructor.
            var child = CreateRepository(this);

            child.ArchNode = node;
            // The new child is appended, so children keep their insertion order.
            _children.Add(child);
            // it is mandatory when a node is creating/copying/moving
            if (Transaction != null)
                Transaction.ActivateNode(child);

            return child;
        }

        protected override IEnumerable<T> GetChildren_Core<T>(bool deep)
        {
            // Results come in pre-order: each matching child is followed by the matches from its
            // own subtree before the next sibling.
            List<T> result = new List<T>();

            foreach (MemoryHierarchycalRepository child in _children)
            {
                if (child != null)
                {
                    T node = child.ArchNode as T;
                    if (node != null)
                    {
                        // it is mandatory when a node is getting
                        if (Transaction != null)
                        {
                            // With a running transaction a child is returned only if ActivateNode
                            // reports true; without one every matching child is returned.
                            if (Transaction.ActivateNode(node))
                                result.Add(node);
                        }
                        else result.Add(node);
                    }
                    // The recursion into a child's subtree happens even when the child's own node
                    // is not a T, so matches below non-matching nodes are still found.
                    if (deep) 
                        result.AddRange(child.GetChildren<T>(deep));
                }
            }

            return result;
        }

        protected override IEnumerable<T> GetGroup_Core<T>()
        {
            List<MemoryHierarchycalRepository> group;
            if (_groups.TryGetValue(typeof(T), out group))
            {
                // The query is lazy, so ActivateNode runs each time the result is enumerated, not
                // when this method returns.
                return group.Select(i => i.ArchNode)
                        .OfType<T>()
                        .Select(n =>
                        {
                            // it is mandatory when a node is getting
                            if (Transaction != null)
                                Transaction.ActivateNode(n);
                            return n;
                        });
            }

            return Enumerable.Empty<T>();
        }

        protected override void SetGroup_Core<T>(IEnumerable<T> groupNodes)
        {
            // Replaces any earlier group for T; nodes whose repository is not a
            // MemoryHierarchycalRepository are silently left out.
            _groups[typeof(T)] = groupNodes.Select(i => i.NodeRepository)
                    .OfType<MemoryHierarchycalRepository>()
                    .ToList();
        }

        #endregion

        #region Drawing entities

        protected override McDbEntity GetObject_Core()
        {
            var cache = Cache;
            // The lookup uses the current transaction's map first and then each outer cache in
            // turn.
            return cache == null ? null : cache.GetDbEntityOf(this);
        }

        protected override void SetObject_Core(McDbEntity dbEntity, int iIdx, string insertionName, string namedNodeId)
        {
            var cache = Cache;
            // Only the entity and namedNodeId are recorded; iIdx and insertionName are not kept,
            // and with no cache the call has no effect.
            if (cache != null)
                cache.SetNode(dbEntity, this, namedNodeId);
        }

        protected override void UpdateObject_Core(McDbEntity dbEntity, StoreyObjectNode mainObject, string namedNodeId)
        {
            // If ArchNode is not an ArchObjectNode, a null node is passed on to ArchitectAdapter.
            ArchitectAdapter.UpdateObjectCore(ArchNode as ArchObjectNode, mainObject, dbEntity.Entity);
        }

        protected override ArchNodeBase GetNodeOf_Core(McDbEntity dbEntity, string namedNodeId)
        {
            var cache = Cache;
            // Resolves the node through the per-transaction map keyed by entity Id and
            // namedNodeId, falling back to outer caches.
            return cache == null ? null : cache.GetNodeOf(dbEntity, namedNodeId);
        }

        protected override bool HasInsertions_Core(bool deep)
        {
            // for in memory implemntation we always know whether we have an insertion
            var dbEntity = GetObject();
            // A node counts as having an insertion when an entity is mapped to it through the
            // transaction caches.
            if (dbEntity != null)
                return true;

            if (!deep)
                return false;

            // Children activates each child before the recursive check, and the loop stops at the
            // first subtree that reports an insertion.
            foreach (var child in Children)
            {
                bool b = child.HasInsertions(true);
                if (b)
                    return true;
            }

            return false;
        }

        protected override Guid GetOwnerDocumentId_Core()
        {
            // Uses whichever document is active at the call, not a document stored on the node;
            // with no active document Guid.Empty is returned.
            var doc = McDocument.ActiveDocument;
            if (doc != null)
                return doc.ID.ToGuid();
            return Guid.Empty;
        }
        #endregion

        protected override ArchNodeBase Copy_Core(IHierarchycalRepository newParent)
        {
            // The cast requires the new parent to be a MemoryHierarchycalRepository; any other
            // repository type throws InvalidCastException.
            var parent = (MemoryHierarchycalRepository)newParent;

            // Clone
            var child = CreateRepository(parent);

            // The copy is attached to the new parent before its subtree is filled, so the copied
            // children are built under an already linked parent.
            parent._children.Add(child);

            // Copy children
            foreach (var i in _children)
            {
                // Each child copies itself under the new repository, which repeats this method
                // down the whole subtree.
                i.CopyNode(child);
            }

            // Copy propeties
            foreach (var kv in _properties)
            {
                // Property values are copied by reference, so mutable values are shared between
                // the source and the copy.
                CopyPropertiesTo(child, kv.Key);
            }

            // Copy groups
            foreach (var kv in _groups)
                child._groups[kv.Key] = kv.Value.ToList();

            // Copy architecture node
            var newArchNode = CreateArchNode(child);
            if (newArchNode == null) 
                throw new ApplicationException("Constructor not found");
            child.ArchNode = newArchNode;

            // it is mandatory when a node is copying/moving
            if (Transaction != null)
                Transaction.ActivateNode(child);

            return newArchNode;
        }

        /// <summary>
        /// Detaches from the old parent and appends to the end of the new parent's children; the
        /// Id, properties and entity mappings stay with the node.
        /// </summary>
        protected override void Move_Core(IHierarchycalRepository newParent)
        {
            var parent = (MemoryHierarchycalRepository)newParent;

            var oldParent = _parent;
            if (oldParent!=null)
                oldParent._children.Remove(this);

            _parent = parent;

            // The cast above throws InvalidCastException when newParent is not a
            // MemoryHierarchycalRepository, before any links are changed.
            _parent._children.Add(this);
        }

        protected override void Erase_Core(bool eraseDrawingEntities)
        {
            // Erasing only unlinks the node from its parent; for a root node nothing changes, and
            // the node's own subtree stays attached to it.
            if (_parent != null)
                _parent.RemoveChild(this);
        }

        protected override T Get_Core<T>(Guid id)
        {
            // Searches depth-first from the root and stops at the first repository whose Id
            // matches, activating the nodes visited on the way.
            var findRep = Root.Find(n => n.Id == id);
            if (findRep != null)
            {
                // it is mandatory when a node is getting by its ID
                if (Transaction != null)
                    Transaction.ActivateNode(findRep);
                // A match whose ArchNode is not a T yields null, the same as no match.
                return findRep.ArchNode as T;
            }
            return null;
        }

        /// <summary>
        /// Walks up the parent links until a node of type T is found; for example, from a node
        /// under a storey under a building, asking for the building with Parent skips the node
        /// itself and returns the building.
        /// </summary>
        protected override T GetFirstAncestor_Core<T>(HierarchyAscendStartsWith parent)
        {
            MemoryHierarchycalRepository findRep;

            switch (parent)
            {
                case HierarchyAscendStartsWith.Self:
                    findRep = this;
                    break;
                case HierarchyAscendStartsWith.Parent:
                    findRep = _parent;
                    break;
                default:
                    // normally, it can't be reached
                    throw new NotImplementedException();
            }

            // Stops at the first repository whose ArchNode is a T, or at null when the walk passes
            // the root.
            while (findRep != null && !(findRep.ArchNode is T))
                findRep = findRep._parent;

            if (findRep != null)
            {
                // it is mandatory when a node is an ancestor of other node
                if (Transaction != null)
                    Transaction.ActivateNode(findRep);
                return findRep.ArchNode as T;
            }
            return null;
        }

        protected override IEnumerable<T> GetLinks_Core<T>()
        {
            // Scans the whole tree from the root for repositories whose LinkTo equals this node;
            // the lazy Select activates each link only when the result is enumerated.
            return Root.FindAll(n => Equals(n.LinkTo, ArchNode))
                .Select(n => n.ArchNode)
                .OfType<T>()
                .Select(n =>
                            {
                                // it is mandatory when a node is getting
                                if (Transaction != null)
                                    Transaction.ActivateNode(n);
                                return n;
                            });
        }

        #endregion

        #region Utility inner functions

        /// <summary>
        /// Activates every child before returning the list, so callers such as HasInsertions_Core
        /// get already activated children.
        /// </summary>
        private IEnumerable<MemoryHierarchycalRepository> Children
        {
            get
            {
                _children.ForEach(n =>
                {
                    // it is mandatory when a node is getting
                    if (Transaction != null)
                        Transaction.ActivateNode(n);
                });
                return _children;
            }
        }
        /// <summary>
        /// Getting the root of the hierarchycal repository.
        /// </summary>
        private MemoryHierarchycalRepository Root
        {
            get
            {
                var root = this;
                // Follows _parent links up to the node that has none; the cost grows with the
                // depth of the node.
                while (root._parent != null)
                    root = root._parent;

                // it is mandatory when a node is getting
                if (Transaction != null)
                    Transaction.ActivateNode(root);

                return root;
            }
        }

        /// <summary>
        /// Tests this node before its children, so results come in pre-order; unlike Find, it
        /// activates no nodes.
        /// </summary>
        private IEnumerable<MemoryHierarchycalRepository> FindAll(Predicate<MemoryHierarchycalRepository> predicate)
        {
            var result = new List<MemoryHierarchycalRepository>();

            if (predicate(this))
                result.Add(this);

            foreach (var child in _children)
            {
                result.AddRange(child.FindAll(predicate));
            }

            return result;
        }

        private MemoryHierarchycalRepository Find(Predicate<MemoryHierarchycalRepository> predicate)
        {
            if (predicate(this))
                return this;

            // Because Select is lazy and FirstOrDefault stops at the first non-null result, only
            // the children visited before and including the match are activated.
            return _children.Select(child =>
            {
                // it is mandatory when a node is getting
                if (Transaction != null)
                    Transaction.ActivateNode(child);

                return child.Find(predicate);
            }).FirstOrDefault(result => result != null);
        }        

        /// <summary>
        /// Writes into the target's dictionary, overwriting equal keys and keeping keys the target
        /// already had.
        /// </summary>
        private void CopyPropertiesTo(MemoryHierarchycalRepository node, PropertyStorageType propertyStorageType)
        {
            foreach (var kv in _properties[propertyStorageType])
                node._properties[propertyStorageType][kv.Key] = kv.Value;
        }

        private object GetPropertyBase(string propertyName, PropertyStorageType storageType)
        {
            // A missing name returns null, which cannot be confused with a stored value because
            // SetPropertyBase never stores null.
            if (!_properties[storageType].ContainsKey(propertyName))
                return null;

            return _properties[storageType][propertyName];
        }

        private void SetPropertyBase(string propertyName, object value, PropertyStorageType storageType)
        {
            // Setting null removes the name, so after setting "Width" to 5 and then to null, the
            // name list no longer contains "Width".
            if (value == null)
                _properties[storageType].Remove(propertyName);
            else
                _properties[storageType][propertyName] = value;
        }

        private void RemoveChild(MemoryHierarchycalRepository child)
        {
            _children.Remove(child);
        }

        #endregion

        /// <summary>
        /// Every repository built by AddChild_Core and Copy_Core comes from here, so a derived
        /// class overrides this to keep the tree one type.
        /// </summary>
        protected virtual MemoryHierarchycalRepository CreateRepository(MemoryHierarchycalRepository parent)
        {
            return new MemoryHierarchycalRepository(parent);
        }

        protected virtual ArchNodeBase CreateArchNode(IHierarchycalRepository repository)
        {
            // Looks for a public constructor on the source node's runtime type that takes exactly
            // one IHierarchycalRepository; node types without it make Copy_Core throw.
            var ci = ArchNode.GetType().GetConstructor(new[] { typeof(IHierarchycalRepository) });
            if (ci != null)
                return (ArchNodeBase)ci.Invoke(new object[] { repository });
            else
                return null;
        }

        /// <summary>
        /// Cache for transaction in repository.
        /// </summary>
        private class TransactionCache : ITransactionCache
        {
            /// <summary>
            /// The transaction whose Id selects this cache's entries in the static maps.
            /// </summary>
            private readonly RepositoryTransaction _transaction;
            /// <summary>
            /// The cache that was current when this one was created; lookups that miss here are
            /// retried there, and the chain ends at null.
            /// </summary>
            private readonly TransactionCache _baseCache;

            public TransactionCache(RepositoryTransaction transaction, TransactionCache baseCache) : this(transaction)
            {
                _baseCache = baseCache;
            }

            public TransactionCache(RepositoryTransaction transaction)
            {
                _transaction = transaction;
            }


            /// <summary>
            /// Returns the entity mapped to the node's Id under this transaction, or asks the outer
            /// cache when there is no map or no entry.
            /// </summary>
            public McDbEntity GetDbEntityOf(MemoryHierarchycalRepository rep)
            {
                Dictionary<Guid, McDbEntity> nodeToDbEntityMap;
                McDbEntity result = null;
                if (g_NodeToDbEntityMap.TryGetValue(Transaction.Id, out nodeToDbEntityMap))
                    if (!nodeToDbEntityMap.TryGetValue(rep.Id, out result))
                        result = null;

                if (_baseCache != null && result == null)
                    result = _baseCache.GetDbEntityOf(rep);

                return result;
            }

            /// <summary>
            /// Getting the repository by the DB entity.
            /// </summary>
            public ArchNodeBase GetNodeOf(McDbEntity dbEntity, string namedNodeId)
            {
                if (dbEntity == null)
                    return null;

                ArchNodeBase result = null;

                // Entries are looked up only under this cache's transaction; outer transactions
                // are reached through _baseCache below.
                var transactionId = Transaction.Id;
                Dictionary<ComplexGuid, MapItem> dbEntityToNodeMap;
                if (g_DbEntityToNodeMap.TryGetValue(transactionId, out dbEntityToNodeMap))
                    if (dbEntityToNodeMap != null)
                    {
                        var entityId = dbEntity.ID.ToGuid();
                        // The key pairs the entity Id with namedNodeId, so one entity can map to
                        // several nodes: after SetNode(E, rep, "Door"), GetNodeOf(E, "Door") finds
                        // rep, while GetNodeOf(E, "Window") misses here and goes to the outer
                        // cache.
                        var dbEntityId = new ComplexGuid(entityId, namedNodeId);
                        MapItem mapItem;
                        if (dbEntityToNodeMap.TryGetValue(dbEntityId, out mapItem))
                            if (mapItem != null)
                            {
                            var rep = mapItem.Node;
                            if (rep != null)
                            {
                                result = rep.ArchNode;
                                // A mapped repository with no architecture node is reported, and
                                // the outer cache is then asked.
                                if (result == null)
                                    ErrorManager.OutputMessage(
                                        string.Format("Repository {0} has map from DbEntity with ID={1} to repositroy node with ID={2} with namedNodeId = {3} that has no {4} associated.",
                                            typeof(MemoryHierarchycalRepository), entityId, rep.Id, namedNodeId, typeof(ArchNodeBase).Name),
                                        true);
                            }
                            else
                                ErrorManager.OutputMessage(
                                    string.Format(
                                        "Repository {0} has map from DbEntity with ID={1} to null repository with namedNodeId = {2}.",
                                        typeof(MemoryHierarchycalRepository), entityId, namedNodeId), true);
                            }
                            else
                                ErrorManager.OutputMessage(
                                    string.Format(
                                        "Repository {0} has map from DbEntity with ID={1} to null repository with namedNodeId = {2}.",
                                        typeof(MemoryHierarchycalRepository), entityId, namedNodeId), true);
                    }
                    else
                        ErrorManager.OutputMessage(
                            string.Format(
                                "Repository {0} has map from Transaction with ID={1} to null repository collection.",
                                typeof(MemoryHierarchycalRepository), transactionId), true);

                // Any miss or reported problem above leaves result null, so the outer cache is
                // tried in each of those cases.
                if (result == null && _baseCache != null)
                    result = _baseCache.GetNodeOf(dbEntity, namedNodeId);

                return result;
            }

            /// <summary>
            /// Setting the repository by the DB entity.
            /// </summary>
            public void SetNode(McDbEntity dbEntity, MemoryHierarchycalRepository node, string namedNodeId)
            {
                // The three checks report a message and return without changing either map.
                if (dbEntity == null)
                {
                    ErrorManager.OutputMessage(
                            string.Format("Setting null dbEntity to a node is not implemented in {0}.", GetType().Name),
                            true);
                    return;
                }

                if (node == null)
                {
                    ErrorManager.OutputMessage(
                            string.Format("Setting dbEntity to a null node is not implemented in {0}.", GetType().Name),
                            true);
                    return;
                }

                if (Transaction == null)
                {
                    ErrorManager.OutputMessage(
                            string.Format(
                                "Setting dbEntity to a node without a running transaction in {0}.",
                                GetType().Name), true);
                    return;
                }

                Dictionary<Guid, McDbEntity> nodeToDbEntityMap;
                var transactionId = Transaction.Id;
                // The per-transaction maps are created on first use, so a transaction that never
                // maps an entity adds no entries to the static dictionaries.
                if (!g_NodeToDbEntityMap.TryGetValue(transactionId, out nodeToDbEntityMap))
                {
                    nodeToDbEntityMap = new Dictionary<Guid, McDbEntity>();
                    g_NodeToDbEntityMap[transactionId] = nodeToDbEntityMap;
                }

                // A later call for the same node replaces the entity it maps to.
                nodeToDbEntityMap[node.Id] = dbEntity;

                Dictionary<ComplexGuid, MapItem> dbEntityToNodeMap;
                if (!g_DbEntityToNodeMap.TryGetValue(transactionId, out dbEntityToNodeMap))
                {
                    dbEntityToNodeMap = new Dictionary<ComplexGuid, MapItem>();
                    g_DbEntityToNodeMap[transactionId] = dbEntityToNodeMap;
                }
                var dbEntityId = new ComplexGuid(dbEntity.ID.ToGuid(), namedNodeId);
                // The entity is stored alongside the node so UpdateFrom can replay the mapping
                // under another transaction.
                dbEntityToNodeMap[dbEntityId] = new MapItem(dbEntity, node);
            }

            public RepositoryTransaction Transaction { get { return _transaction; } }

            /// <summary>
            /// Moves another cache's entity-to-node entries under this cache's transaction by
            /// replaying SetNode, which also rebuilds the node-to-entity entries here.
            /// </summary>
            public void UpdateFrom(ITransactionCache transactionCache)
            {
                var mr = transactionCache as TransactionCache;
                if (mr == null)
                    return;

                var transactionId = transactionCache.Transaction.Id;
                Dictionary<ComplexGuid, MapItem> dbEntityMap;
                if (g_DbEntityToNodeMap.TryGetValue(transactionId, out dbEntityMap))
                {
                    // The source entries are removed before replaying, so the same entity and
                    // namedNodeId pair is not left under both transactions.
                    g_DbEntityToNodeMap.Remove(transactionId);
                    foreach (var kv in dbEntityMap)
                    {
                        SetNode(kv.Value.DbEntity, kv.Value.Node, kv.Key.SecondaryId);
                    }
                }
            }

            /// <summary>
            /// Drops every mapping made under this transaction; entries already moved by UpdateFrom
            /// into another transaction remain there.
            /// </summary>
            public void Dispose()
            {
                var transaction = Transaction;
                if (transaction != null)
                {
                    g_DbEntityToNodeMap.Remove(transaction.Id);
                    g_NodeToDbEntityMap.Remove(transaction.Id);
                }
            }

            /// <summary>
            /// Static map from TransactionID to ComplexGuid with DbEntityID and Name of attribute ArchNodeName to the Repository Node
            /// </summary>
            private static Dictionary<Guid, Dictionary<ComplexGuid, MapItem>> g_DbEntityToNodeMap =
                new Dictionary<Guid, Dictionary<ComplexGuid, MapItem>>();

            /// <summary>
            /// Static map from TransactionID to NodeID to the DbEntity of the Node
            /// </summary>
            private static Dictionary<Guid, Dictionary<Guid, McDbEntity>> g_NodeToDbEntityMap
                = new Dictionary<Guid, Dictionary<Guid, McDbEntity>>();

            /// <summary>
            /// Possible mapping item of DB entity to the repository node and ArchNodeName.
            /// </summary>
            private class MapItem
            {
                /// <summary>
                /// Keeps both ends of one mapping so they can be read back when the mapping is
                /// replayed.
                /// </summary>
                public MapItem(McDbEntity dbEntity, MemoryHierarchycalRepository node)
                {
                    DbEntity = dbEntity;
                    Node = node;
                }

                public readonly McDbEntity DbEntity;
                public readonly MemoryHierarchycalRepository Node;
            }

        }

        /// <summary>
        /// The simple MC property implementation.
        /// </summary>
        private class SimpleMcProperty : PropertyDescriptor, IMcProperty
        {
            private readonly string _propertyName;
            private readonly MemoryHierarchycalRepository _node;

            /// <summary>
            /// The property is tied to one node at construction and passes no attributes to the
            /// PropertyDescriptor base.
            /// </summary>
            public SimpleMcProperty(MemoryHierarchycalRepository node, string propertyName)
                : base(propertyName, null)
            {
                if (node == null)
                    throw new ArgumentNullException("node");
                if (propertyName == null)
                    throw new ArgumentNullException("propertyName");
                _node = node;
                _propertyName = propertyName;
            }

            public object GetValue()
            {
                // Reads the Prj dictionary of the node given at construction.
                return _node._properties[PropertyStorageType.Prj][_propertyName];
            }

            public override object GetValue(object component)
            {
                // The component argument is ignored; the value always comes from the node given at
                // construction.
                return GetValue();
            }

            public void SetValue(object val)
            {
                // Unlike SetPrjProperty_Core, setting null here stores null, so the name stays in
                // the Prj property names.
                _node._properties[PropertyStorageType.Prj][_propertyName] = val;
            }

            public override void SetValue(object component, object val)
            {
                SetValue(val);
            }

            public override Type ComponentType
            {
                // No component or value type is tracked, since the values are kept as plain
                // objects.
                get { return null; }
            }

            public override TypeConverter Converter
            {
                get { return null; }
            }

            public ExAttributesProperties ExtendedAtributes { get; private set; }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return null; }
            }

            public object Source { get; private set; }

            public MeasureCategory UnitCategory { get; private set; }

            public Name UnitName { get; private set; }

            /// <summary>
            /// Attributes are not kept, so this call has no effect.
            /// </summary>
            public void AddAttribute(Attribute attr)
            {
            }

            /// <summary>
            /// Values cannot be reset, and ResetValue below does nothing.
            /// </summary>
            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetEditor(Type editorBaseType)
            {
                return null;
            }

            /// <summary>
            /// No standard values are offered, so both lists are always empty.
            /// </summary>
            public List<string> GetStandardStringValues()
            {
                return new List<string>();
            }

            public System.Collections.ICollection GetStandardValues()
            {
                return new List<object>();
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
