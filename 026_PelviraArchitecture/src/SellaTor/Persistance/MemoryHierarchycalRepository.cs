/*
 * Keeps a tree of architecture-node repositories entirely in memory: each
 * MemoryHierarchycalRepository holds a parent link, an ordered child list, two name-to-value
 * property stores and type-keyed groups, and implements the base class's _Core hooks over them.
 * Tree queries climb to Root through _parent and then search depth-first, and while a transaction
 * is set most of them call Transaction.ActivateNode on the repositories or nodes they return.
 * Links between nodes and database entities live in the nested TransactionCache, whose static maps
 * are keyed by transaction Id. Each cache falls back to the cache it was chained to in InitCache,
 * UpdateFrom moves another transaction's links into its own, and Dispose drops its transaction's
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ErrorManager = Pelvira.Architecture.Tools.ErrorManager;
using RepositoryTransaction = Pelvira.Architecture.Persistance.RepositoryTransaction;

namespace SellaTor.Persistance
{
    /// <summary>
    /// Простая реализация иерархического репозиторию в памяти.
    /// </summary>
    class MemoryHierarchycalRepository : Pelvira.Architecture.Persistance.HierarchycalRepositoryBase
    {
        /// <summary>
        /// Creates both property stores up front so the Prj and Obj lookups through
        /// _properties[...] never miss a key, and gives every instance a fresh Guid as Id, which
        /// Get_Core and the cache maps use to find it.
        /// </summary>
        public MemoryHierarchycalRepository()
        {
            _properties[PropertyStorageType.Prj] = new Dictionary<string, object>();
            _properties[PropertyStorageType.Obj] = new Dictionary<string, object>();
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Only records the parent link; it does not add this instance to parent._children, so
        /// AddChild_Core and Copy_Core append the new repository themselves.
        /// </summary>
        public MemoryHierarchycalRepository(MemoryHierarchycalRepository parent)
            : this()
        {
            _parent = parent;
        }

        /// <summary>
        /// The as-cast yields null both when no cache is held and when UntypedCache holds another
        /// type, which is why the entity methods below test Cache for null.
        /// </summary>
        TransactionCache                           Cache          { get { return UntypedCache as TransactionCache; } }

        /// <summary>
        /// Chains the new cache to the one currently held, so a lookup that finds nothing under the
        /// new transaction's Id continues in the outer cache's maps.
        /// </summary>
        protected override Pelvira.Architecture.Persistance.ITransactionCache InitCache(RepositoryTransaction transaction)
        {
            return new TransactionCache(transaction, Cache);
        }

        #region Реализация IArchNodeRepository

        #region Name Property
        protected override string Name_Core { get; set; }
        #endregion // Name Property

        #region NodeType Property
        protected override string NodeType_Core { get; set; }
        #endregion // NodeType Property

        #region IsDefault Property
        /// <summary>
        /// A memory repository is never reported as the default one.
        /// </summary>
        protected override bool IsDefault_Core
        {
            get { return false; }
        }
        #endregion // IsDefault Property

        #region ArchNode Property
        /// <summary>
        /// Владеющий репозиторием взел архитектурного дерева/
        /// </summary>
        public override Pelvira.Architecture.ArchNodeBase ArchNode { get; set; }
        #endregion // ArchNode Property

        #region LinkTo Property
        /// <summary>
        /// Якорный взел - объект к которому привязывается взел дерева.
        /// </summary>
        protected override Pelvira.Architecture.ArchNodeBase LinkTo_Core { get; set; }

        /// <summary>
        /// The returned descriptor reads and writes this repository's Prj store directly by name,
        /// so it reflects later changes made through SetPrjProperty_Core.
        /// </summary>
        protected override Brilelio.Interfaces.IMcProperty GetPrjPropertyDescriptor_Core(string propertyName)
        {
            return new SimpleMcProperty(this, propertyName);
        }
        #endregion // LinkTo Property

        #region Get-Set-PrjProperty
        /// <summary>
        /// ToArray returns a snapshot, so callers may set or clear properties while iterating the
        /// names.
        /// </summary>
        protected override IEnumerable<string> GetPrjPropertyNames_Core()
        {
            return _properties[PropertyStorageType.Prj].Keys.ToArray();
        }

        /// <summary>
        /// A name never set, or cleared by setting null, gives null.
        /// </summary>
        protected override object GetPrjProperty_Core(string propertyName)
        {
            return GetPropertyBase(propertyName, PropertyStorageType.Prj);
        }

        protected override void SetPrjProperty_Core(string propertyName, object value)
        {
            SetPropertyBase(propertyName, value, PropertyStorageType.Prj);
        }

        #endregion // Get-Set-PrjProperty
        
        #region Get-Set-ObjProperty
        #region Get-Set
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
        #endregion // Get-Set
        
        #region SetMode

        /// <summary>
        /// Sync modes are not kept in memory; the call only reports through ErrorManager and
        /// changes no state.
        /// </summary>
        protected override void SetObjPropertySyncMode_Core(string propertyName, Pelvira.Projects.McObjNode.PropertySyncType syncMode)
        {
            ErrorManager.OutputMessage(string.Format("{0} function is not implemented in {1}", "SetObjPropertySyncMode", GetType().Name), true);
        }

        #endregion
        #endregion

        #region Children maintainance

        #region AddChild
        /// <summary>
        /// The child repository comes from the overridable CreateRepository, gets the node
        /// attached, and is appended to the end of _children, so children keep insertion order.
        /// </summary>
        protected override Pelvira.Architecture.Persistance.IHierarchycalRepository AddChild_Core(Pelvira.Architecture.ArchNodeBase node)
        {
            MemoryHierarchycalRepository repository = CreateRepository(this);
            repository.ArchNode = node;

            _children.Add(repository);

            if (Transaction != null)
                Transaction.ActivateNode(repository);

            return repository;
        }
        #endregion

        #region Получение дочерних объектов
        /// <summary>
        /// Walks children in list order, adding a matching child before its own descendants. Under
        /// a transaction a node is included only when ActivateNode returns true for it, but the
        /// deep descent into that child runs either way. Example: children A(T) and B(not T) with
        /// grandchild C(T) under B and bDeep true give [A, C].
        /// </summary>
        protected override IEnumerable<T> GetChildren_Core<T>(bool bDeep)
        {
            List<T> results = new List<T>();
            foreach (MemoryHierarchycalRepository hr in _children)
            {
                // Null entries in the child list are skipped rather than dereferenced.
                if (hr == null)
                    continue;

                if (hr.ArchNode is T)
                {
                    T a = (T)hr.ArchNode;
                    if (Transaction != null)
                    {
                        if (Transaction.ActivateNode(a))
                            results.Add(a);
                    }
                    else
                        results.Add(a);
                }

                if (bDeep)
                    results.AddRange(hr.GetChildren<T>(bDeep));
            }

            return results;
        }
        #endregion

        #endregion

        #region Group Maintenance

        /// <summary>
        /// Groups are keyed by the exact typeof(T), so a group stored as one type is not found when
        /// asked for as a base or derived type; members whose ArchNode is not a T are dropped.
        /// </summary>
        protected override IEnumerable<T> GetGroup_Core<T>()
        {
            List<MemoryHierarchycalRepository> members;
            if (_groups.TryGetValue(typeof(T), out members))
                return members
                    .Select(i => i.ArchNode)
                    .OfType<T>()
                    .Select(n => {
                        // The query is lazy, so ActivateNode runs only when the caller enumerates
                        // the result, once per node per enumeration.
                        if (Transaction != null)
                            Transaction.ActivateNode(n);
                        return n;
                    });
            return Enumerable.Empty<T>();
        }

        /// <summary>
        /// Replaces the whole group for T; nodes whose NodeRepository is not a
        /// MemoryHierarchycalRepository are silently left out of it.
        /// </summary>
        protected override void SetGroup_Core<T>(IEnumerable<T> groupNodes)
        {
            _groups[typeof(T)] = groupNodes
                .Select(i => i.NodeRepository)
                .OfType<MemoryHierarchycalRepository>()
                .ToList();
        }

        #endregion

        #region Привязы к элементам проекта.

        #region Get
        /// <summary>
        /// Without a cache there is nothing to look the entity up in, so the node counts as having
        /// no entity.
        /// </summary>
        protected override Pelvira.Architecture.Persistance.IDbEntity GetObject_Core()
        {
            TransactionCache cache = Cache;
            if (cache == null)
                return null;
            return cache.GetDbEntityOf(this);
        }

        #endregion

        #region Set
        /// <summary>
        /// The link is stored only when a cache is held; without one the call does nothing.
        /// </summary>
        protected override void SetObject_Core(Pelvira.Architecture.Persistance.IDbEntity dbEntity, int iIdx, string insertionName, string namedNodeId)
        {
            TransactionCache cache = Cache;
            if (cache != null)
                cache.SetNode(dbEntity, this, namedNodeId);
        }

        #endregion

        #region Update
        protected override void UpdateObject_Core(Pelvira.Architecture.Persistance.IDbEntity dbEntity, Pelvira.Architecture.StoreyObjectNode mainObject, string namedNodeId)
        {
            // The as-cast passes null when ArchNode is not an ArchObjectNode.
            Pelvira.Architecture.Persistance.ArchitectureProjectAdapter.UpdateObjectCore(ArchNode as Pelvira.Architecture.ArchObjectNode, mainObject, dbEntity);
        }
        #endregion // Update

        #region GetNodeOf
        protected override Pelvira.Architecture.ArchNodeBase GetNodeOf_Core(
            Pelvira.Architecture.Persistance.IDbEntity dbEntity,
            string namedNodeId)
        {
            TransactionCache cache = Cache;
            if (cache == null)
                return null;

            return cache.GetNodeOf(dbEntity, namedNodeId);
        }
        #endregion // GetNodeOf
        #endregion

        #region Проверка наличия у узла и его ближайших наследников вставок
        /// <summary>
        /// A node has insertions when its own entity resolves; with bDeep the search continues into
        /// each child and stops at the first child reporting one.
        /// </summary>
        protected override bool HasInsertions_Core(bool bDeep)
        {
            Pelvira.Architecture.Persistance.IDbEntity dbEntity = GetDbEntity();
            if (dbEntity != null)
                return true;

            if (!bDeep)
                return false;

            // Reading Children activates every child under a transaction before any is checked.
            foreach (MemoryHierarchycalRepository child in Children)
            {
                bool hasInsertions = child.HasInsertions(true);
                if (hasInsertions)
                    return true;
            }
            return false;
        }
        #endregion // Проверка наличия вставок и узлов

        #region Работа с документами.
        #region Получение идентификатора родительского документа для узла
        /// <summary>
        /// The result depends only on the active document, not on this node; without an active
        /// document it is Guid.Empty.
        /// </summary>
        protected override Guid GetOwnerDocumentId_Core()
        {
            Pelvira.DatabaseServices.McDocument doc = Pelvira.DatabaseServices.McDocument.ActiveDocument;
            if (doc != null)
                return doc.ID.ToGuid();

            return Guid.Empty;
        }
        #endregion // Получение идентификатора родительского документа для узла
        #endregion

        #region Копирование, перемещение и удаление
        #region Copy
        /// <summary>
        /// The cast throws InvalidCastException when newParent is not a memory repository. Steps
        /// run in order: the copy is created and appended to newParent, children are copied into it
        /// through CopyNode, properties and groups are copied, and only then is a node object built
        /// for it.
        /// </summary>
        protected override Pelvira.Architecture.ArchNodeBase Copy_Core(Pelvira.Architecture.Persistance.IHierarchycalRepository newParent)
        {
            MemoryHierarchycalRepository parent = (MemoryHierarchycalRepository)newParent;

            MemoryHierarchycalRepository copy = CreateRepository(parent);
            parent._children.Add(copy);

            foreach (MemoryHierarchycalRepository child in _children)
                child.CopyNode(copy);

            // Values are assigned as they are, so reference-type property values end up shared
            // between original and copy.
            foreach (var kvp in _properties)
                CopyPropertiesTo(copy, kvp.Key);

            // Each group list is duplicated, but its members are the same repositories as in the
            // original, not the copies.
            foreach (var kvp in _groups)
                copy._groups[kvp.Key] = kvp.Value.ToList();

            var archNode = CreateArchNode(copy);
            if (archNode != null)
            {
                copy.ArchNode = archNode;
                if (Transaction != null)
                    Transaction.ActivateNode(copy);
                return archNode;
            }
            throw new ApplicationException("Constructor not found");
        }
        #endregion
                
        #region Move
        /// <summary>
        /// The node leaves the old parent's list and goes to the end of the new one; its subtree
        /// moves with it because children hang off this instance.
        /// </summary>
        protected override void Move_Core(Pelvira.Architecture.Persistance.IHierarchycalRepository newParent)
        {
            MemoryHierarchycalRepository parent = (MemoryHierarchycalRepository)newParent;
            if (_parent != null)
                _parent._children.Remove(this);
            _parent = parent;
            _parent._children.Add(this);
        }
        #endregion

        #region Erase
        protected override void Erase_Core(bool bEraseDrawingEntities)
        {
            if (bEraseDrawingEntities)
            {
                // The children are copied to an array first because erasing a child may take it
                // out of this list through RemoveChild, which would break a foreach over the live
                // list.
                MemoryHierarchycalRepository[] children = Children.ToArray();
                foreach (MemoryHierarchycalRepository child in children)
                    child.Erase(true);

                Pelvira.Architecture.Persistance.IDbEntity mcObject = GetDbEntity();
                if (mcObject != null)
                    mcObject.Erase();
            }
            // Detaching from the parent happens in both modes; the drawing entity is erased only
            // when bEraseDrawingEntities is true.
            if (_parent != null)
                _parent.RemoveChild(this);
        }
        #endregion
        #endregion

        #region Доступ к узлам наследникам
        #region GetFirstAncestor

        /// <summary>
        /// Climbs through _parent from either this node or its parent until an ArchNode of type T
        /// is found. Example: for a chain Leaf -&gt; Storey -&gt; Building asked for Building with
        /// Parent, the walk skips Leaf, checks Storey, then returns Building; any other start value
        /// throws NotImplementedException.
        /// </summary>
        protected override T GetFirstAncestor_Core<T>(Pelvira.Architecture.Persistance.HierarchyAscendStartsWith parent)
        {
            MemoryHierarchycalRepository node = null;
            switch (parent)
            {
                case Pelvira.Architecture.Persistance.HierarchyAscendStartsWith.Self: node = this; break;
                case Pelvira.Architecture.Persistance.HierarchyAscendStartsWith.Parent: node = _parent; break;
                default: throw new NotImplementedException();
            }

            while (node != null && !(node.ArchNode is T))
                node = node._parent;
            if (node != null)
            {
                if (Transaction != null)
                    Transaction.ActivateNode(node);
                return (T)node.ArchNode;
            }
            return null;
        }
        #endregion

        #region GetLinks
        /// <summary>
        /// Searches the whole tree from Root for nodes whose LinkTo equals this ArchNode;
        /// object.Equals lets null LinkTo values be compared without throwing. Activation happens
        /// lazily, during enumeration.
        /// </summary>
        protected override IEnumerable<T> GetLinks_Core<T>()
        {
            return Root
                .FindAll(n => object.Equals(n.LinkTo, ArchNode))
                .Select(n => n.ArchNode)
                .OfType<T>()
                .Select(n => {
                    if (Transaction != null)
                        Transaction.ActivateNode(n);
                    return n;
                });
        }
        #endregion

        #region Get
        /// <summary>
        /// Looks up a repository by its Id anywhere in the tree; a hit whose ArchNode is not a T
        /// still returns null through the as-cast.
        /// </summary>
        protected override T Get_Core<T>(Guid id)
        {
            MemoryHierarchycalRepository repository = Root
                .Find(n => n.Id == id);
            if (repository != null)
            {
                if (Transaction != null)
                    Transaction.ActivateNode(repository);
                return repository.ArchNode as T;
            }

            return null;
        }
        #endregion
        #endregion

        #endregion

        #region Системные свойства
        /// <summary>
        /// Every read activates all children under a transaction, then returns the live list rather
        /// than a copy.
        /// </summary>
        private IEnumerable<MemoryHierarchycalRepository> Children
        {
            get
            {
                _children.ForEach(n => { if (Transaction != null) Transaction.ActivateNode(n); });
                return _children;
            }
        }

        /// <summary>
        /// Only the root is activated, not the nodes passed on the way up.
        /// </summary>
        private MemoryHierarchycalRepository Root
        {
            get
            {
                MemoryHierarchycalRepository root = this;
                while (root._parent != null)
                    root = root._parent;
                if (Transaction != null)
                    Transaction.ActivateNode(root);
                return root;
            }
        }
        #endregion

        #region Вспомогательные методы
        /// <summary>
        /// Collects matches in pre-order, this node first, without activating anything.
        /// </summary>
        private IEnumerable<MemoryHierarchycalRepository> FindAll(Predicate<MemoryHierarchycalRepository> predicate)
        {
            List<MemoryHierarchycalRepository> results = new List<MemoryHierarchycalRepository>();
            if (predicate(this))
                results.Add(this);

            foreach (MemoryHierarchycalRepository child in _children)
                results.AddRange(child.FindAll(predicate));
            return results;
        }

        /// <summary>
        /// Pre-order search that stops at the first hit: FirstOrDefault pulls the lazy Select one
        /// child at a time, so siblings after the one holding the match are neither searched nor
        /// activated.
        /// </summary>
        private MemoryHierarchycalRepository Find(Predicate<MemoryHierarchycalRepository> predicate)
        {
            if (predicate(this))
                return this;

            return _children
                .Select(child => {
                    if (Transaction != null)
                        Transaction.ActivateNode(child);
                    return child.Find(predicate);
                })
                .FirstOrDefault(result => result != null);
        }

        /// <summary>
        /// Overwrites same-named entries in the target store and leaves its other entries in place.
        /// </summary>
        private void CopyPropertiesTo(MemoryHierarchycalRepository node, PropertyStorageType propertyStorageType)
        {
            foreach (var kvp in _properties[propertyStorageType])
                node._properties[propertyStorageType][kvp.Key] = kvp.Value;
        }

        private object GetPropertyBase(string propertyName, PropertyStorageType storageType)
        {
            if (!_properties[storageType].ContainsKey(propertyName))
                return null;
            return _properties[storageType][propertyName];
        }

        /// <summary>
        /// Setting null removes the key, so a stored null and a missing property cannot be told
        /// apart and the name disappears from the name lists.
        /// </summary>
        private void SetPropertyBase(string propertyName, object value, PropertyStorageType storageType)
        {
            if (value == null)
            {
                _properties[storageType].Remove(propertyName);
                return;
            }
            _properties[storageType][propertyName] = value;
        }

        private void RemoveChild(MemoryHierarchycalRepository child)
        {
            _children.Remove(child);
        }

        /// <summary>
        /// Overridable so a derived repository can make AddChild_Core and Copy_Core create its own
        /// type.
        /// </summary>
        protected virtual MemoryHierarchycalRepository CreateRepository(MemoryHierarchycalRepository parent)
        {
            return new MemoryHierarchycalRepository(parent);
        }

        /// <summary>
        /// Uses the type of this repository's ArchNode, so a copy gets a node of the same runtime
        /// type; null is returned when that type has no public constructor taking a single
        /// IHierarchycalRepository.
        /// </summary>
        protected virtual Pelvira.Architecture.ArchNodeBase CreateArchNode(Pelvira.Architecture.Persistance.IHierarchycalRepository repository)
        {
            var constructor = ArchNode
                .GetType()
                .GetConstructor(new[] { typeof(Pelvira.Architecture.Persistance.IHierarchycalRepository) });
            if (constructor != null)
                return (Pelvira.Architecture.ArchNodeBase)constructor.Invoke(new object[] { repository });
            return null;
        }
        #endregion

        #region Формат вставки для доступа к вставкам
        /// <summary>
        /// Maps nodes to database entities and back per transaction; the maps are static, so all
        /// caches share them and separate their entries by transaction Id.
        /// </summary>
        class TransactionCache : Pelvira.Architecture.Persistance.ITransactionCache, IDisposable
        {
            private readonly RepositoryTransaction _transaction;
            /// <summary>
            /// The outer cache consulted when this transaction's maps have no answer; null ends the
            /// chain.
            /// </summary>
            private readonly TransactionCache _baseCache;
            public TransactionCache(RepositoryTransaction transaction, TransactionCache baseCache)
                : this(transaction)
            {
                _baseCache = baseCache;
            }

            public TransactionCache(RepositoryTransaction transaction)
            {
                _transaction = transaction;
            }

            /// <summary>
            /// Looks in this transaction's node-to-entity map by the repository's Id and, on a miss
            /// or a missing map, asks the base cache, so the innermost transaction's link wins.
            /// </summary>
            public Pelvira.Architecture.Persistance.IDbEntity GetDbEntityOf(MemoryHierarchycalRepository rep)
            {
                Dictionary<Guid, Pelvira.Architecture.Persistance.IDbEntity> nodeMap;
                Pelvira.Architecture.Persistance.IDbEntity result = null;
                if (g_NodeToDbEntityMap.TryGetValue(Transaction.Id, out nodeMap))
                    if (!nodeMap.TryGetValue(rep.Id, out result))
                        result = null;

                if (_baseCache != null && result == null)
                    return _baseCache.GetDbEntityOf(rep);

                return result;
            }

            /// <summary>
            /// Transaction Id, then entity Id paired with the named-node id, to the pair of entity
            /// and repository; the same entity can therefore point at different repositories under
            /// different named-node ids.
            /// </summary>
            static Dictionary<Guid, Dictionary<Pelvira.Architecture.Tools.ComplexGuid, MapItem>> g_DbEntityToNodeMap =
                new Dictionary<Guid, Dictionary<Pelvira.Architecture.Tools.ComplexGuid, MapItem>>();

            public Pelvira.Architecture.ArchNodeBase GetNodeOf(Pelvira.Architecture.Persistance.IDbEntity dbEntity, string namedNodeId)
            {
                if (dbEntity == null)
                    return null;

                Pelvira.Architecture.ArchNodeBase result = null;

                Guid transactionId = Transaction.Id;

                Dictionary<Pelvira.Architecture.Tools.ComplexGuid, MapItem> map;
                // Each null found along the lookup is reported through ErrorManager and leaves
                // result null, so the base-cache fallback below still runs.
                if (g_DbEntityToNodeMap.TryGetValue(transactionId, out map))
                    if (map == null)
                        ErrorManager.OutputMessage(string.Format("Repository {0} has map from Transaction with ID={1} to null repository collection.", typeof(MemoryHierarchycalRepository), transactionId), true);
                    else
                    {
                        MapItem referenceRepository;
                        Guid id = dbEntity.Id;
                        Pelvira.Architecture.Tools.ComplexGuid ctxId = new Pelvira.Architecture.Tools.ComplexGuid(id, namedNodeId);
                        if (map.TryGetValue(ctxId, out referenceRepository))
                            if (referenceRepository == null)
                                ErrorManager.OutputMessage(string.Format("Repository {0} has map from DbEntity with ID={1} to null repository with namedNodeId = {2}.", typeof(MemoryHierarchycalRepository), id, namedNodeId), true);
                            else
                            {
                                MemoryHierarchycalRepository node = referenceRepository.Node;
                                if (node == null)
                                    ErrorManager.OutputMessage(string.Format("Repository {0} has map from DbEntity with ID={1} to null repository with namedNodeId = {2}.", typeof(MemoryHierarchycalRepository), id, namedNodeId), true);
                                else
                                {
                                    result = node.ArchNode;
                                    if (result == null)
                                        ErrorManager.OutputMessage(string.Format("Repository {0} has map from DbEntity with ID={1} to repositroy node with ID={2} with namedNodeId = {3} that has no {4} associated.", typeof(MemoryHierarchycalRepository), id, node.Id, namedNodeId, typeof(Pelvira.Architecture.ArchNodeBase).Name), true);
                                }
                            }
                    }

                if (result == null && _baseCache != null)
                    result = _baseCache.GetNodeOf(dbEntity, namedNodeId);

                return result;
            }

            /// <summary>
            /// Writes both directions for the current transaction, creating that transaction's
            /// inner maps on first use; a repeated call for the same node or the same entity and
            /// named-node id overwrites the earlier entry.
            /// </summary>
            public void SetNode(Pelvira.Architecture.Persistance.IDbEntity dbEntity, MemoryHierarchycalRepository node, string namedNodeId)
            {
                if (dbEntity == null)
                    ErrorManager.OutputMessage(string.Format("Setting null dbEntity to a node is not implemented in {0}.", GetType().Name), true);
                else if (node == null)
                    ErrorManager.OutputMessage(string.Format("Setting dbEntity to a null node is not implemented in {0}.", GetType().Name), true);
                else if (Transaction == null)
                    ErrorManager.OutputMessage(string.Format("Setting dbEntity to a node without a running transaction in {0}.", GetType().Name), true);
                else
                {
                    Dictionary<Guid, Pelvira.Architecture.Persistance.IDbEntity> collection;
                    Guid transactionId = Transaction.Id;
                    if (!g_NodeToDbEntityMap.TryGetValue(transactionId, out collection))
                    {
                        collection = new Dictionary<Guid, Pelvira.Architecture.Persistance.IDbEntity>();
                        g_NodeToDbEntityMap[transactionId] = collection;
                    }
                    // The node-to-entity side is keyed only by node Id, so a node holds one entity
                    // per transaction whatever namedNodeId is given.
                    collection[node.Id] = dbEntity;

                    Dictionary<Pelvira.Architecture.Tools.ComplexGuid, MapItem> map;
                    if (!g_DbEntityToNodeMap.TryGetValue(transactionId, out map))
                    {
                        map = new Dictionary<Pelvira.Architecture.Tools.ComplexGuid, MapItem>();
                        g_DbEntityToNodeMap[transactionId] = map;
                    }
                    Pelvira.Architecture.Tools.ComplexGuid ctxId = new Pelvira.Architecture.Tools.ComplexGuid(dbEntity.Id, namedNodeId);
                    map[ctxId] = new MapItem(dbEntity, node);
                }
            }

            public RepositoryTransaction Transaction
            {
                get { return _transaction; }
            }

            /// <summary>
            /// Moves the other cache's entity-to-node entries into this cache's transaction: that
            /// transaction's map is removed first, then each entry is written again through
            /// SetNode. Example: entries made under transaction B are re-keyed under A when A's
            /// cache updates from B's; B's node-to-entity map is left for B's Dispose.
            /// </summary>
            public void UpdateFrom(Pelvira.Architecture.Persistance.ITransactionCache transactionCache)
            {
                TransactionCache cache = transactionCache as TransactionCache;
                if (cache == null)
                    return;

                Guid transactionId = transactionCache.Transaction.Id;
                Dictionary<Pelvira.Architecture.Tools.ComplexGuid, MapItem> map;
                if (g_DbEntityToNodeMap.TryGetValue(transactionId, out map))
                {
                    g_DbEntityToNodeMap.Remove(transactionId);
                    // The key's ContextId is passed back as the named-node id the entry was stored
                    // under.
                    foreach (var item in map)
                        SetNode(item.Value.DbEntity, item.Value.Node, item.Key.ContextId);
                }
            }

            /// <summary>
            /// Drops both maps for this cache's transaction; entries of outer caches stay
            /// untouched.
            /// </summary>
            public void Dispose()
            {
                RepositoryTransaction transaction = Transaction;
                if (transaction != null)
                {
                    g_DbEntityToNodeMap.Remove(transaction.Id);
                    g_NodeToDbEntityMap.Remove(transaction.Id);
                }
            }

            /// <summary>
            /// Holds the entity together with its repository so UpdateFrom can replay an entry
            /// through SetNode.
            /// </summary>
            class MapItem
            {
                public readonly Pelvira.Architecture.Persistance.IDbEntity DbEntity;
                public readonly MemoryHierarchycalRepository Node;
                public MapItem(Pelvira.Architecture.Persistance.IDbEntity dbEntity, MemoryHierarchycalRepository node)
                {
                    DbEntity = dbEntity;
                    Node = node;
                }
            }

            /// <summary>
            /// Transaction Id, then repository Id, to the entity linked to that repository.
            /// </summary>
            static Dictionary<Guid, Dictionary<Guid, Pelvira.Architecture.Persistance.IDbEntity>> g_NodeToDbEntityMap =
                new Dictionary<Guid, Dictionary<Guid, Pelvira.Architecture.Persistance.IDbEntity>>();
        }
        #endregion

        #region Реализация свойств
        /// <summary>
        /// Selects one of the two property dictionaries each repository keeps.
        /// </summary>
        enum PropertyStorageType
        {
            Prj,
            Obj
        }

        /// <summary>
        /// Property descriptor bound to one repository and one name that reads and writes the Prj
        /// store directly; the component argument of the PropertyDescriptor overrides is ignored.
        /// </summary>
        class SimpleMcProperty : System.ComponentModel.PropertyDescriptor, Brilelio.Interfaces.IMcProperty
        {
            private readonly MemoryHierarchycalRepository _node;
            private readonly string _propertyName;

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

            #region IMcProperty Members

            /// <summary>
            /// Uses the dictionary indexer, so a name not stored throws KeyNotFoundException
            /// instead of giving null as GetPrjProperty_Core does.
            /// </summary>
            public object GetValue()
            {
                return _node._properties[PropertyStorageType.Prj][_propertyName];
            }

            public override object GetValue(object component)
            {
                return GetValue();
            }

            /// <summary>
            /// Stores val as given, including null, which keeps the key present, while
            /// SetPrjProperty_Core removes the key on null.
            /// </summary>
            public void SetValue(object val)
            {
                _node._properties[PropertyStorageType.Prj][_propertyName] = val;
            }

            public override void SetValue(object component, object val)
            {
                SetValue(val);
            }

            #endregion

            #region PropertyDescriptor implementation

            public override Type ComponentType
            {
                get { return null; }
            }

            public override System.ComponentModel.TypeConverter Converter
            {
                get { return null; }
            }

            public Pelvira.ExAttributesProperties ExtendedAtributes { get; private set; }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return null; }
            }

            public object Source { get; private set; }

            public Pelvira.Units.MeasureCategory UnitCategory { get; private set; }

            public Pelvira.Units.Name UnitName { get; private set; }

            public void AddAttribute(Attribute attr)
            {
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetEditor(Type editorBaseType)
            {
                return null;
            }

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

            #endregion
        }
        #endregion

        #region Поля класса
        /// <summary>
        /// Null for a root; Root, GetFirstAncestor_Core, Move_Core and Erase_Core all walk or
        /// update this link.
        /// </summary>
        private MemoryHierarchycalRepository _parent;
        private readonly Dictionary<PropertyStorageType, Dictionary<string, object>> _properties = new Dictionary<PropertyStorageType, Dictionary<string, object>>();
        private readonly List<MemoryHierarchycalRepository> _children = new List<MemoryHierarchycalRepository>();
        /// <summary>
        /// Group members per exact type, as replaced by SetGroup_Core and duplicated by Copy_Core.
        /// </summary>
        private readonly Dictionary<Type, List<MemoryHierarchycalRepository>> _groups = new Dictionary<Type, List<MemoryHierarchycalRepository>>();
        #endregion
    }
}
