/*
 * Backs the tree of architectural nodes (ArchNodeBase subclasses) with project nodes. Each
 * repository wraps one McPrjNode and, lazily, the first McObjNode under it, and serves names,
 * properties, children, parent, groups, links and drawing objects from them. Reads go through a
 * per-transaction TransactionCache, which stores each value on first access. On a miss, the cache
 * asks the base cache it was created over, and any nodes obtained from there are activated again
 * in the current transaction. Object properties set before a drawing object exists are parked on
 * the McPrjNode under a name prefix and moved to the McObjNode when SetObject_Core attaches one.
 * Static helpers translate between node-type strings and node classes, and find or create
 * activated nodes for a given project node or object node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brilelio.Interfaces;
using McUnits.McSystemUnits;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Projects;

namespace Pelvira.Architecture.Persistance
{
    /// <summary>
    /// Repository for one project node. Its Id is the McPrjNode's ID as a Guid, and the node
    /// instance passed in is handed to the first cache that InitCache builds.
    /// </summary>
    internal class McPrjNodeRepository : HierarchycalRepositoryBase
    {
        /// <summary>
        /// Marks object properties parked on the McPrjNode while no McObjNode exists. For example,
        /// "Width" is stored as "TempPrjStorage_Width", and the 15-character prefix is stripped
        /// again when names are listed or when the properties are moved.
        /// </summary>
        private const string TempPropertyNamePrefix = "TempPrjStorage_";
        /// <summary>
        /// Created lazily by the ArchNode getter from the node type, or assigned by the factory
        /// methods, which build the node first.
        /// </summary>
        private ArchNodeBase _archObject;
        /// <summary>
        /// Used by InitCache once and then cleared, so later caches resolve the McPrjNode by Id
        /// from the project.
        /// </summary>
        private McPrjNode _initialPrjNode;
        /// <summary>
        /// Optional object node supplied by GetFromCashOrCreateActivated. InitCache puts it into
        /// the first cache, which also registers it, and then clears it.
        /// </summary>
        private McObjNode _initialObjNode;

        /// <summary>
        /// Used when the object node is already known, so the first cache need not search for it. A
        /// null objNode throws here, unlike the single-argument form, where the object node is
        /// simply absent.
        /// </summary>
        public McPrjNodeRepository(McPrjNode prjNode, McObjNode objNode)
            : this(prjNode)
        {
            if (objNode == null)
                throw new ArgumentNullException("objNode");

            _initialObjNode = objNode;
        }

        public McPrjNodeRepository(McPrjNode prjNode)
        {
            if (prjNode == null)
                throw new ArgumentNullException("prjNode");

            // Id is fixed from the project node here, and InitCache uses it to find the node again
            // in later transactions.
            Id = prjNode.ID.ToGuid();
            _initialPrjNode = prjNode;
        }

        /// <summary>
        /// Per-transaction store of everything this repository has read. Each Get method returns
        /// true when the value is known at this level or, failing that, in the base cache. False
        /// means the caller must read the project node and cache the result. A cached null counts
        /// as known, which is why the separate IsCached flags exist.
        /// </summary>
        class TransactionCache : ITransactionCache
        {
            /// <summary>
            /// Maps a group key to member node ids. A null array means the group is known to be
            /// absent.
            /// </summary>
            private readonly Dictionary<string, Guid[]> _groups = new Dictionary<string, Guid[]>();
            /// <summary>
            /// Property values by name for object and project properties; a stored null means the
            /// property was read and had no value.
            /// </summary>
            private readonly Dictionary<string, object> _objPropertyValues = new Dictionary<string, object>();
            private readonly Dictionary<string, object> _prjPropertyValues = new Dictionary<string, object>();
            private RepositoryTransaction _transaction;
            /// <summary>
            /// Cache this one was layered over. It is consulted on misses and never written to from
            /// here.
            /// </summary>
            private TransactionCache _baseCache;
            private McPrjNode _prjNode;

            /// <summary>
            /// The two-argument constructor runs first, so the transaction is set before the base
            /// cache and project node.
            /// </summary>
            public TransactionCache(McPrjNode prjNode, RepositoryTransaction transaction, TransactionCache baseCache) : this(transaction)
            {
                _baseCache = baseCache;
                _prjNode = prjNode;
            }
        
            public TransactionCache(RepositoryTransaction transaction)
            {
                _transaction = transaction;
            }

            public RepositoryTransaction Transaction
            {
                get { return _transaction; }
            }

            public McPrjNode PrjNode
            {
                get { return _prjNode; }
                private set { _prjNode = value; }
            }


            #region Name

            // Имя может быть NULL

            private bool _nameIsCached;
            /// <summary>
            /// _name is valid only while _nameIsCached is set, so a null name can be cached as a
            /// real result.
            /// </summary>
            private string _name;

            public bool GetName(out string name)
            {
                if (_nameIsCached)
                {
                    name = _name;
                    return true;
                }

                if (_baseCache != null)
                    return _baseCache.GetName(out name);

                name = null;
                return false;
            }

            public void CacheName(string name)
            {
                _name = name;

                _nameIsCached = true;
            }

            #endregion

            #region ObjNode

            // Экземпляр _objNode может быть пустым, что важно при Read-транзакциях 
            // в связи с проблемами многопоточного доступа в I-BIM

            private bool _objNodeIsCached;
            /// <summary>
            /// A null here can be a cached result (a PrjNode without an object node), told apart
            /// from "not looked up" by _objNodeIsCached.
            /// </summary>
            private McObjNode _objNode;

            public bool GetObjNode(out McObjNode objNode)
            {
                if (_objNodeIsCached)
                {
                    objNode = _objNode;
                    return true;
                }

                if (_baseCache != null)
                    return _baseCache.GetObjNode(out objNode);

                objNode = null;

                return false;
            }

            /// <summary>
            /// Guid.Empty when nothing is cached at this level; the base cache's object node is not
            /// consulted.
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
            /// Moves the transaction's registration from the old object-node id to the new one, so
            /// a lookup of the object node's id in the transaction finds archNode;
            /// GetFromCashOrCreateActivated relies on this. Without a transaction, only the flag is
            /// set and _objNode keeps its previous value.
            /// </summary>
            public void CacheObjNode(McObjNode objNode, IHierarchycalRepository archNode)
            {
                if (_transaction != null)
                {
                    // Если _objNode == null, то значения "0000..." во всех случаях
                    _transaction.Unregister(ObjNodeId);
                    _objNode = objNode;
                    _transaction.RegisterNode(ObjNodeId, archNode);
                }

                _objNodeIsCached = true;
            }

            /// <summary>
            /// Clears the object node so the next ObjNode access resolves it again. The old id is
            /// unregistered only when bResetMainObjNode is true, which SetObject_Core passes when
            /// no named node id is given. The cleared flag makes GetObjNode fall through to the
            /// base cache again.
            /// </summary>
            public void ResetObjNodeCache(bool bResetMainObjNode)
            {
                if (_transaction != null)
                {
                    if (bResetMainObjNode)
                        _transaction.Unregister(ObjNodeId);

                    // Регистрировать ArchNode с Id = 0000... не будем
                }

                _objNode = null;
                _objNodeIsCached = false;
            }

            #endregion

            #region Children

            /// <summary>
            /// Ids of live children at this level. Null means the child list has not been loaded;
            /// an empty list means there are no children.
            /// </summary>
            private List<Guid> _childIds;

            /// <summary>
            /// Returns null when the child list is unknown at every level, which tells
            /// GetChildren_Core to load it from the project node. A local list is resolved through
            /// nodes already activated in the transaction, dropping nodes marked erased. From the
            /// base cache, each non-erased child that this transaction has not yet activated is
            /// activated and added; a child already activated here is not added by this branch. If
            /// nothing is added, null is returned even when the base had children.
            /// </summary>
            public IEnumerable<ArchNodeBase> GetChildren()
            {
                List<ArchNodeBase> children = null;

                if (_childIds != null)
                {
                    children = new List<ArchNodeBase>();

                    foreach (Guid childId in _childIds)
                    {
                        ArchNodeBase child;
                        Transaction.GetActivatedFromCash(childId, out child);
                        if (!IsErased(child))
                            children.Add(child);
                    }

                    return children;
                }


                if (_baseCache != null)
                {
                    var baseChildren = _baseCache.GetChildren();
                    if (baseChildren != null)
                    {

                        foreach (ArchNodeBase baseChild in baseChildren.Where(child => !IsErased(child)))
                        {
                            // Здесь Id должен быть == baseChild.Id
                            ArchNodeBase child;
                            if (!Transaction.GetActivatedFromCash(baseChild.Id, out child))
                            {
                                if (Transaction.ActivateNode(baseChild))
                                {
                                    if (!IsErased(baseChild))
                                    {
                                        if (children == null)
                                            children = new List<ArchNodeBase>();

                                        children.Add(baseChild);
                                    }
                                }
                            }
                        }
                    }
                }

                return children;
            }

            /// <summary>
            /// Ignored while the child list is not loaded, because a later load from the project
            /// node includes the new child. Guid.Empty is never added, and duplicates are not
            /// checked.
            /// </summary>
            public void CacheChild(Guid childId)
            {
                if (_childIds != null)
                {
                    if (childId != Guid.Empty)
                        _childIds.Add(childId);
                }
            }

            /// <summary>
            /// Replaces the local list with the ids of the given nodes. Null records an empty,
            /// loaded list rather than an unknown one.
            /// </summary>
            public void CacheChildren(IEnumerable<ArchNodeBase> childNodes)
            {
                if (childNodes != null)
                {
                    _childIds = childNodes.Select(child => child.Id).ToList();
                    return;
                }

                _childIds = new List<Guid>();
            }

            /// <summary>
            /// Only the local list changes; a list held only by the base cache is left as it is.
            /// </summary>
            public void UncacheChild(ArchNodeBase child)
            {
                if (_childIds != null)
                {
                    if (child != null)
                        _childIds.Remove(child.Id);
                }

                // Скомпилированный child-объект будет "ghost" (без доступа к данным), 
                // но это разумный компромис сохранения оптимальной сложности алгоритма
            }


            #endregion

            #region Parent

            private bool _parentNodeIsCached;
            /// <summary>
            /// Guid.Empty on a fresh cache, and kept when CacheParent receives null for a root
            /// node.
            /// </summary>
            private Guid _parentNodeId;

            /// <summary>
            /// A locally cached id is resolved only through nodes already activated in this
            /// transaction. A parent found in the base cache is activated here, and true is
            /// returned only if activation succeeds; parentNode then refers to the base's node
            /// instance.
            /// </summary>
            public bool GetParent(out ArchNodeBase parentNode)
            {
                if (_parentNodeIsCached)
                    return Transaction.GetActivatedFromCash(_parentNodeId, out parentNode);

                if (_baseCache != null && _baseCache.GetParent(out parentNode))
                {
                    return Transaction.ActivateNode(parentNode);
                }

                parentNode = null;

                return false;

            }

            /// <summary>
            /// A null parent leaves the previous id in place but still marks the parent as known.
            /// </summary>
            public void CacheParent(ArchNodeBase parentNode)
            {
                if (parentNode != null)
                    _parentNodeId = parentNode.Id;

                _parentNodeIsCached = true;
            }

            #endregion

            #region Group

            /// <summary>
            /// Returns true with a null array when the group is known to be absent. A locally
            /// cached id list is resolved through activated nodes and filtered by erasure. Nodes
            /// taken from the base cache are activated in this transaction; as in GetChildren, a
            /// node already activated here is skipped. The base result is not stored at this level.
            /// </summary>
            public bool GetGroup(string groupKey, out ArchNodeBase[] groupNodes)
            {
                groupNodes = null;

                Guid[] groupIds;
                if (_groups.TryGetValue(groupKey, out groupIds))
                {
                    if (groupIds != null)
                    {
                        var groupNodesList = new List<ArchNodeBase>(groupIds.Length);
                        foreach (var groupId in groupIds)
                        {
                            ArchNodeBase groupNode;
                            Transaction.GetActivatedFromCash(groupId, out groupNode);
                            if (!IsErased(groupNode))
                                groupNodesList.Add(groupNode);
                        }

                        groupNodes = groupNodesList.ToArray();
                    }

                    return true;
                }

                if (_baseCache != null)
                {
                    ArchNodeBase[] baseNodes;
                    if (_baseCache.GetGroup(groupKey, out baseNodes))
                    {
                        if (baseNodes != null)
                        {
                            var groupNodesList = new List<ArchNodeBase>();
                            foreach (var groupNode in baseNodes)
                            {
                                // Здесь Id должен быть == groupNode.Id
                                ArchNodeBase group;
                                if (!Transaction.GetActivatedFromCash(groupNode.Id, out group))
                                {
                                    if (Transaction.ActivateNode(groupNode))
                                    {
                                        if (!IsErased(groupNode))
                                            groupNodesList.Add(groupNode);
                                    }
                                }
                            }

                            groupNodes = groupNodesList.ToArray();
                        }

                        return true;   
                    }
                }

                return false;
            }

            /// <summary>
            /// Null is stored as a cached "no group", as SetGroup_Core does when it erases the group.
            /// </summary>
            public void CacheGroup(string groupKey, IEnumerable<ArchNodeBase> groupNodes)
            {
                // Only ids are kept; GetGroup resolves them through the transaction on each call.
                _groups[groupKey] = groupNodes != null ? groupNodes.Select(groupNode => groupNode.Id).ToArray() : null;
            }


            #endregion

            #region Custom Properties

            /// <summary>
            /// Unlike the Get methods above, nothing is activated: values from the base cache are
            /// returned as they are.
            /// </summary>
            public bool GetPrjPropertyValue(string propertyName, out object propertyValue)
            {
                propertyValue = null;

                if (_prjPropertyValues.TryGetValue(propertyName, out propertyValue))
                    return true;

                if (_baseCache != null && _baseCache.GetPrjPropertyValue(propertyName, out propertyValue))
                    return true;

                // В переопределенном методе выполняется "компиляция", т.е. расчет и сохранение в _cache
                return false;
            }

            internal void CachePrjPropertyValue(string propertyName, object propertyValue)
            {
                _prjPropertyValues[propertyName] = propertyValue;
            }

            public bool GetObjPropertyValue(string propertyName, out object propertyValue)
            {
                propertyValue = null;

                if (_objPropertyValues.TryGetValue(propertyName, out propertyValue))
                    return true;

                if (_baseCache != null && _baseCache.GetObjPropertyValue(propertyName, out propertyValue))
                    return true;

                // В переопределенном методе выполняется "компиляция", т.е. расчет и сохранение в _cache
                return false;
            }

            public void CacheObjPropertyValue(string propertyName, object propertyValue)
            {
                _objPropertyValues[propertyName] = propertyValue;
            }

            #endregion

            #region IsErased

            private bool _isErasedIsCached;
            private bool _isErased;

            /// <summary>
            /// False with isErased = false means the flag is unknown at every level; IsErased below
            /// treats that as not erased.
            /// </summary>
            public bool GetIsErased(out bool isErased)
            {
                if(_isErasedIsCached)
                {
                    isErased = _isErased;
                    return true;
                }

                if (_baseCache != null)
                    return _baseCache.GetIsErased(out isErased);

                isErased = false;
                return false;
            }

            /// <summary>
            /// Set by Erase_Core before the project node is erased, so filtered lists in this
            /// transaction already drop the node.
            /// </summary>
            public void CacheIsErased(bool isErased)
            {
                _isErasedIsCached = true;
                _isErased = isErased;
            }

            #endregion

            /// <summary>
            /// Copies into this cache whatever the other cache has loaded, overwriting matching
            /// entries. Values the other cache has not loaded leave this cache's values in place.
            /// An argument that is not a TransactionCache is ignored.
            /// </summary>
            public void UpdateFrom(ITransactionCache transactionCache)
            {
                var fromCache = transactionCache as TransactionCache;
                if (fromCache == null)
                    return;

                // Следующие поля имеют NULL значения в безымянных кэшах с данными (значения ObjNode реже NULL),
                // что обусловлено алгоритмом кэширования, а именно - данные заполняются в кэш только при первом 
                // обращении.
                // Т.е. значения кэшей с данными по-разному соотносятся с исходными данными: некоторые - копируют 
                // значения (NULL или нет), а другие - слабо актуальные NULL-значения (это именно те, которые могут 
                // значимо отличаться).
                // За актуальность данных перед сохранением или возвратом на верхний уровень отвечает менеджер транзакций.

                if (fromCache._objNodeIsCached)
                {
                    // Здесь может быть _objNode == null (ObjNode без BODY),  
                    // важно для Read-транзакций с целью исключения многопоточного 
                    // доступа в I-BIM к модели, которая ИЗНАЧАЛЬНО интернализована
                    _objNode = fromCache._objNode;
                    _objNodeIsCached = true;
                }

                if (fromCache._parentNodeIsCached)
                {
                    // Здесь может быть в данных fromCache._parentNodeId = Guid.Empty (прим. - корневой узел)      
                    _parentNodeId = fromCache._parentNodeId;
                    _parentNodeIsCached = true;
                }

                if (fromCache._nameIsCached)
                {
                    // Здесь может быть в данных fromCache._name == null (как результат PrjNode.Name == null)      
                    _name = fromCache._name;
                    _nameIsCached = true;
                }

                if (fromCache._isErasedIsCached)
                {
                    _isErased = fromCache._isErased;
                    _isErasedIsCached = true;
                }

                // Здесь может выполняться fromCache._childIds == null, что является признаком "не загружены 
                // все дочерние элементы"
                if (fromCache._childIds != null)
                {
                    // The list object itself is taken over, so both caches share it, and later
                    // CacheChild or UncacheChild calls on either cache change both.
                    _childIds = fromCache._childIds;
                }


                // Groups and both property maps are merged key by key; keys present only here are
                // kept.
                foreach (var groupNodes in fromCache._groups)
                {
                    _groups[groupNodes.Key] = groupNodes.Value;
                }

                foreach (var objPropertyValue in fromCache._objPropertyValues)
                {
                    _objPropertyValues[objPropertyValue.Key] = objPropertyValue.Value;
                }

                foreach (var prjPropertyValue in fromCache._prjPropertyValues)
                {
                    _prjPropertyValues[prjPropertyValue.Key] = prjPropertyValue.Value;
                }

            }

            /// <summary>
            /// Asks the node's own repository cache, not this one. A null node, a repository of
            /// another type, a missing cache or an unknown flag all count as not erased.
            /// </summary>
            private bool IsErased(ArchNodeBase node)
            {
                if (node == null)
                    return false;

                var rep = node.NodeRepository as McPrjNodeRepository;
                if (rep == null)
                    return false;

                var cache = rep.Cache;
                if (cache == null)
                    return false;


                bool isErased;
                if (!cache.GetIsErased(out isErased))
                    return false;

                return isErased;
            }

            /// <summary>
            /// Releases nothing; the cache holds only dictionaries, ids and node references.
            /// </summary>
            public void Dispose()
            {
                
            }
        }

        /// <summary>
        /// The base class's current cache, or null when it is not a TransactionCache. Most members
        /// below dereference it without a null check.
        /// </summary>
        private TransactionCache Cache
        {
            get { return UntypedCache as TransactionCache; }
        }

        /// <summary>
        /// The getter reads the project node once per cache level and caches the result, null
        /// included. The setter writes the project node first and then the cache, so later reads in
        /// the transaction see the new name.
        /// </summary>
        protected override string Name_Core
        {
            get
            {
                string name;

                if (!Cache.GetName(out name))
                {
                    name = Cache.PrjNode.Name;
                    Cache.CacheName(name);
                }

                return name;
            }
            set
            {
                Cache.PrjNode.Name = value;
                Cache.CacheName(value);
            }
        }

        /// <summary>
        /// Not cached: every access goes to the project node.
        /// </summary>
        protected override string NodeType_Core
        {
            get { return Cache.PrjNode.NodeType; }
            set { Cache.PrjNode.NodeType = value; }
        }

        /// <summary>
        /// Null when AssertThatIsInTransaction(Read) fails, which in this class also covers a cache
        /// without a McPrjNode.
        /// </summary>
        public McPrjNode Node
        {
            get
            {
                if (AssertThatIsInTransaction(TransactionTypes.Read) == false)
                {
                    return null;
                }

                return Cache.PrjNode;
            }
        }

        /// <summary>
        /// Writes straight to the project node and does not update the Read-transaction value cache
        /// filled by GetPrjProperty_Core.
        /// </summary>
        protected override void SetPrjProperty_Core(string propertyName, object value)
        {
            Cache.PrjNode.ObjectProperties[propertyName] = value;
        }

        protected override void SetObjProperty_Core(string propertyName, object value)
        {
            // Свойства McPrjNode хранятся в оптимальных объёмах:
            // (1) Если есть ObjNode, то свойство храним в ObjNode
            // (2) Если нет ObjNode (только PrjNode) - свойство храним в PrjNode, а затем
            //     (при возможности) переносим на ObjNode в момент их установки.


            var objNode = ObjNode;
            if (objNode != null)
            {
                objNode.ObjectProperties[propertyName] = value;
                return;
            }

            // For example, with no object node, setting "Width" stores it under
            // "TempPrjStorage_Width" on the McPrjNode. GetObjProperty_Core finds it there, and
            // SetObject_Core later moves it to the object node.
            Cache.PrjNode.ObjectProperties[TempPropertyNamePrefix + propertyName] = value;
        }

        /// <summary>
        /// Without an object node the mode is dropped, and GetObjPropertySyncMode then reports
        /// PropertyLocal for the property.
        /// </summary>
        protected override void SetObjPropertySyncMode_Core(
            string propertyName, McObjNode.PropertySyncType syncMode)
        {
            var objNode = ObjNode;
            if (objNode != null)
            {
                objNode.SetPropertyMode(propertyName, syncMode);
            }
        }

        /// <summary>
        /// The property id returned by GetPropertyMode is ignored.
        /// </summary>
        private McObjNode.PropertySyncType GetObjPropertySyncMode(string propertyName)
        {
            var objNode = ObjNode;
            if (objNode != null)
            {
                string propertyId;
                return objNode.GetPropertyMode(propertyName, out propertyId);
            }

            return McObjNode.PropertySyncType.PropertyLocal;
        }

        /// <summary>
        /// Only Read transactions consult and fill the value cache; other transaction types read
        /// the project node on every call. A missing property yields null, and in Read transactions
        /// that null is cached as well.
        /// </summary>
        protected override object GetPrjProperty_Core(string propertyName)
        {
            object value = null;

            // Оптимизируем Read-транзакции
            if (Transaction.TransactionType == TransactionTypes.Read)
            {
                if (!Cache.GetPrjPropertyValue(propertyName, out value))
                {
                    value = Cache.PrjNode.ObjectProperties.GetValueEx(propertyName, null);
                    Cache.CachePrjPropertyValue(propertyName, value);
                }
            }
            else
            {
                value = Cache.PrjNode.ObjectProperties.GetValueEx(propertyName, null);
            }

            return value;
        }

        /// <summary>
        /// Same Read-only caching as GetPrjProperty_Core, but against the object node. When the
        /// object node is missing or gives null, the parked prefixed property on the project node
        /// is read instead.
        /// </summary>
        protected override object GetObjProperty_Core(string propertyName)
        {
            object value = null;

            var objNode = ObjNode;
            if (objNode != null)
            {
                // Оптимизируем Read-транзакции
                if (Transaction.TransactionType == TransactionTypes.Read)
                {
                    if (!Cache.GetObjPropertyValue(propertyName, out value))
                    {
                        value = objNode.ObjectProperties.GetValueEx(propertyName, null);
                        Cache.CacheObjPropertyValue(propertyName, value);
                    }
                }
                else
                {
                    value = objNode.ObjectProperties.GetValueEx(propertyName, null);
                }
            }

            // Если значение в объекте не найдено, ищем его во временном 
            // хранилище свойств PrjNode.

            if (value == null)
                value = GetPrjProperty(TempPropertyNamePrefix + propertyName);

            return value;
        }

        /// <summary>
        /// Parked object properties are hidden on the project-node side: a prefixed name gets no
        /// descriptor here, and GetPrjPropertyNames_Core leaves such names out.
        /// </summary>
        protected override IMcProperty GetPrjPropertyDescriptor_Core(string propertyName)
        {
            if (propertyName.StartsWith(TempPropertyNamePrefix))
                // Для реп-я IArchNode такая часть относится к свойствам объекта (McObjNode), 
                // а не к части запрошенного свойства в свойствах McPrjNode
                return null;

            return Cache.PrjNode.ObjectProperties.GetProperty(propertyName);
        }

        protected override IEnumerable<string> GetPrjPropertyNames_Core()
        {
            return Cache.PrjNode.ObjectProperties
                .GetNames().FindAll(name => !name.StartsWith(TempPropertyNamePrefix));
        }

        /// <summary>
        /// With an object node, only its names are returned, so properties still parked on the
        /// McPrjNode are not listed. Without one, the parked names are returned with the prefix
        /// removed; for example, "TempPrjStorage_Width" gives "Width".
        /// </summary>
        protected override IEnumerable<string> GetObjPropertyNames_Core()
        {
            var objNode = ObjNode;
            if (objNode != null)
            {
                var objNames = objNode.ObjectProperties.GetNames();

                return objNames;
            }

            var names = Cache.PrjNode.ObjectProperties.GetNames().FindAll(name => name.StartsWith(TempPropertyNamePrefix))
                .Select(name => name.Remove(0, TempPropertyNamePrefix.Length)).ToList();

            return names;
        }

        /// <summary>
        /// Creates the child project node under this one, using the key of the node's runtime type
        /// (GetNodeKey throws for unmapped types). It wraps the child in a new repository bound to
        /// the given node and activates it in the current transaction. If activation fails, the
        /// newly created project node is erased again and null is returned. The new id goes into
        /// this node's child list only if that list is already loaded.
        /// </summary>
        protected override IHierarchycalRepository AddChild_Core(ArchNodeBase node)
        {
            var nodeKey = GetNodeKey(node.GetType());

            var childNode = Cache.PrjNode.Create(nodeKey);
            if (childNode == null)
                return null;

            var rep = new McPrjNodeRepository(childNode)
                          {ArchNode = node};
            if (Transaction != null)
            {
                if (!Transaction.ActivateNode(rep))
                {
                    childNode.Erase(true);
                    return null;
                }
            }

            Cache.CacheChild(rep.Id);
            return rep;
        }

        /// <summary>
        /// Resolved once per cache: the first object node at index 0 of the project node, or null,
        /// is cached, and this repository is registered under its id. A PrjNode without an object
        /// node is therefore not queried again in the same transaction.
        /// </summary>
        private McObjNode ObjNode
        {
            get
            {
                McObjNode objNode = null;
                if (!Cache.GetObjNode(out objNode))
                {
                    if (Cache.PrjNode != null)
                        objNode = Cache.PrjNode.GetFirstObjectNode(0);

                    Cache.CacheObjNode(objNode, this);
                }

                return objNode;
            }
        }

        /// <summary>
        /// If no cache level knows the children, they are read from the project node, activated and
        /// stored, dropping nodes that fail activation. With bDeep, matches among the direct
        /// children come first, followed by each child's deep matches in child order. Children of
        /// other types are still descended into, and the deep part is evaluated only when the
        /// result is enumerated.
        /// </summary>
        protected override IEnumerable<T> GetChildren_Core<T>(bool bDeep)
        {
            var children = Cache.GetChildren();
            if (children == null)
            {
                var childPrjNodes = Cache.PrjNode.GetChildNodes();
                var childList = new List<ArchNodeBase>();

                foreach (var childNode in childPrjNodes)
                {
                    var child = GetOrCreateActivatedFromCash(childNode);
                    if (child != null)
                        childList.Add(child);
                }

                children = childList;

                Cache.CacheChildren(children);
            }

            if (!bDeep)
                return children.OfType<T>();

            return children.OfType<T>().Concat(children.SelectMany(childNode => childNode.NodeRepository.GetChildren<T>(true)));
        }

        /// <summary>
        /// Self starts with this node and can return it; Parent starts with the cached parent. Each
        /// step asks the current node's repository for its first ancestor starting from its parent,
        /// so the walk stops at the first node of type T, or at the root, where it returns null.
        /// </summary>
        protected override T GetFirstAncestor_Core<T>(HierarchyAscendStartsWith parent)
        {
            ArchNodeBase node = null;

            switch (parent)
            {
                case HierarchyAscendStartsWith.Self:
                    node = ArchNode;
                    break;
                case HierarchyAscendStartsWith.Parent:
                    node = GetParentUsingCash();
                    break;
                default:
                    throw new NotImplementedException();
            }

            while (node != null && !(node is T))
                node = (ArchNodeBase)node.NodeRepository.GetFirstAncestor<T>(HierarchyAscendStartsWith.Parent);

            if (node == null)
                return null;

            return (T)node;
        }

        /// <summary>
        /// The erased flag is set first, so lists read from caches in this transaction drop the
        /// node even before the project node is gone. A node with a parent is erased through the
        /// parent's RemoveChild, which also removes it from the parent's cached child list. A root
        /// node erases its project node directly.
        /// </summary>
        protected override void Erase_Core(bool bEraseDrawingEntities)
        {
            Cache.CacheIsErased(true);

            var parentNode = GetFirstAncestor<ArchNodeBase>(HierarchyAscendStartsWith.Parent);
            if (parentNode != null)
            {
                var parentNodeRep = (McPrjNodeRepository)parentNode.NodeRepository;
                parentNodeRep.RemoveChild(this, bEraseDrawingEntities);
                return;
            }

            Cache.PrjNode.Erase(bEraseDrawingEntities);
        }

        /// <summary>
        /// Treats the id as a project-node id; a node of another type gives null through the
        /// as-cast.
        /// </summary>
        protected override T Get_Core<T>(Guid id)
        {
            return GetOrCreateActivatedFromCash(id) as T;
        }

        /// <summary>
        /// Keys are case-sensitive and must match GetNodeKey. "prjType" and the empty string give
        /// no node. Any other unknown key, including a null string (no case matches null), gives an
        /// UnsupportedNode, and a null repository gives null.
        /// </summary>
        public static ArchNodeBase CreateInstanceOf(string nodeType, IHierarchycalRepository repository)
        {
            if (repository == null)
                return null;

            ArchNodeBase instance = null;

            switch (nodeType)
            {
                case "site":
                    instance = new SiteNode(repository);
                    break;

                case "building":
                    instance = new BuildingNode(repository);
                    break;

                case "storey":
                    instance = new StandardStoreyNode(repository);
                    break;

                case "storey_plan":
                    instance = new StoreyPlanNode(repository);
                    break;

                case "zone":
                    instance = new StoreyPlanZoneNode(repository);
                    break;

                case "positions":
                    instance = new PositionsNode(repository);
                    break;

                case "pos":
                    instance = new PositionNode(repository);
                    break;

                case "axis":
                    instance = new AxisNode(repository);
                    break;

                case "wall":
                    instance = new WallNode(repository);
                    break;

                case "window":
                    instance = new WindowNode(repository);
                    break;

                case "door":
                    instance = new DoorNode(repository); 
                    break;

                case "column":
                    instance = new ColumnNode(repository);
                    break;

                case "space":
                    instance = new RoomNode(repository);
                    break;

                case "slab":
                    instance = new SlabNode(repository);
                    break;

                case "roof":
                    instance = new RoofNode(repository);
                    break;

                case "styles":
                    instance = new StyleManagerNode(repository);
                    break;

                case "style_group":
                    instance = new StyleManagerStoreNode(repository);
                    break;

                case "style":
                    instance = new StyleNode(repository);
                    break;

                case "property_display_names":
                    instance = new PropertyNameLocalizerNode(repository);
                    break;

                case "materials":
                    instance = new MaterialManagerNode(repository);
                    break;

                case "materials_category":
                    instance = new MaterialManagerStoreNode(repository);
                    break;

                case "material_layer_collection":
                    instance = new MaterialLayerCollectionNode(repository);
                    break;

                case "material_layer":
                    instance = new MaterialLayerNode(repository);
                    break;

                case "hatch":
                    instance = new HatchNode(repository);
                    break;

                case "levels":
                    instance = new LevelCollectionNode(repository);
                    break;

                case "doc_settings":
                    instance = new DocumentSettingsNode(repository);
                    break;

                case "Options":
                    instance = new ProjectOptionsNode(repository);
                    break;

                case "project":
                    instance = new ProjectNode(repository);
                    break;

                case "level":
                    instance = new LevelNode(repository);
                    break;

                case "reports":
                    instance = new ReportsNode(repository);
                    break;

                case "report":
                    instance = new ReportNode(repository);
                    break;

                case "stair":
                    instance = new StairNode(repository);
                    break;

                case "IfcEntityStore":
                    instance = new IfcProjectStoreNode(repository);
                    break;

                case "IfcEntity":
                    instance = new IfcEntityNode(repository);
                    break;

                case "RoofGroup":
                    instance = new RoofGroupNode(repository);
                    break;

                case "UbiquitousPlan":
                    instance = new UbiquitousBuildingPlanNode(repository);
                    break;

                case "CustomAxisGrid":
                    instance = new CustomAxisGridNode(repository);
                    break;

                case "solution":
                    instance = new SolutionNode(repository);
                    break;

                case "IfcModifications":
                    instance = new IfcModificationStoreNode(repository);
                    break;

                case "prjType":
                    instance = null;
                    break;

                case "Contour":
                    instance = new ContourNode(repository);
                    break;

                case "":
                    instance = null;
                    break;

                default:
                    instance = new UnsupportedNode(repository);
                    break;
            }

            return instance;
        }

        /// <summary>
        /// Inverse of CreateInstanceOf for the supported classes. Any other type, including
        /// UnsupportedNode, throws NotImplementedException unless it is a Castle.Proxies type, so
        /// AddChild_Core and the group methods fail for such types.
        /// </summary>
        internal static string GetNodeKey(Type t)
        {
            if (t == typeof(SiteNode))
                return "site";

            if (t == typeof(BuildingNode))
                return "building";

            if (t == typeof(StandardStoreyNode))
                return "storey";

            if (t == typeof(StoreyPlanNode))
                return "storey_plan";

            if (t == typeof(StoreyPlanZoneNode))
                return "zone";

            if (t == typeof(PositionsNode))
                return "positions";

            if (t == typeof(PositionNode))
                return "pos";

            if (t == typeof(AxisNode))
                return "axis";

            if (t == typeof(WallNode))
                return "wall";

            if (t == typeof(WindowNode))
                return "window";

            if (t == typeof(DoorNode))
                return "door";

            if (t == typeof(ColumnNode))
                return "column";

            if (t == typeof(RoomNode))
                return "space";

            if (t == typeof(SlabNode))
                return "slab";

            if (t == typeof(RoofNode))
                return "roof";

            if (t == typeof(StyleManagerNode))
                return "styles";

            if (t == typeof(StyleManagerStoreNode))
                return "style_group";

            if (t == typeof(StyleNode))
                return "style";

            if (t == typeof(PropertyNameLocalizerNode))
                return "property_display_names";

            if (t == typeof(MaterialManagerNode))
                return "materials";

            if (t == typeof(MaterialManagerStoreNode))
                return "materials_category";

            if (t == typeof(MaterialLayerCollectionNode))
                return "material_layer_collection";

            if (t == typeof(MaterialLayerNode))
                return "material_layer";

            if (t == typeof(HatchNode))
                return "hatch";

            if (t == typeof(LevelCollectionNode))
                return "levels";

            if (t == typeof(DocumentSettingsNode))
                return "doc_settings";

            if (t == typeof(ProjectOptionsNode))
                return "Options";

            if (t == typeof(ProjectNode))
                return "project";

            if (t == typeof(LevelNode))
                return "level";

            if (t == typeof(ReportsNode))
                return "reports";

            if (t == typeof(ReportNode))
                return "report";

            if (t == typeof(StairNode))
                return "stair";

            if (t == typeof(IfcProjectStoreNode))
                return "IfcEntityStore";

            if (t == typeof(IfcEntityNode))
                return "IfcEntity";

            if (t == typeof(RoofGroupNode))
                return "RoofGroup";

            if (t == typeof(UbiquitousBuildingPlanNode))
                return "UbiquitousPlan";

            if (t == typeof(CustomAxisGridNode))
                return "CustomAxisGrid";

            if (t == typeof(SolutionNode))
                return "solution";

            if (t == typeof(IfcModificationStoreNode))
                return "IfcModifications";

            // Checked after the exact matches. A type in the Castle.Proxies namespace is mapped by
            // its base type, and the recursion continues until a mapped type or a non-proxy type
            // is reached.
            if (t.Namespace == "Castle.Proxies")
                return GetNodeKey(t.BaseType);

            if (t == typeof(ContourNode))
                return "Contour";

            throw new NotImplementedException();
        }

        /// <summary>
        /// Finds the node for an object node. It first looks up the object-node id, under which
        /// CacheObjNode registers a repository, then the id of the owning project node
        /// (objNode.Parent.ContextParent). Otherwise it creates a repository holding both nodes,
        /// builds the node from the project node's type and activates it, returning null if
        /// activation fails.
        /// </summary>
        internal static ArchNodeBase GetFromCashOrCreateActivated(McObjNode objNode, RepositoryTransaction transaction)
        {
            if (objNode == null)
                return null;

            ArchNodeBase arch;
            if (transaction.GetActivatedFromCash(objNode.ID.ToGuid(), out arch))
                return arch;

            var prjNode = objNode.Parent.ContextParent;

            if (transaction.GetActivatedFromCash(prjNode.ID.ToGuid(), out arch))
                return arch;

            var rep = new McPrjNodeRepository(prjNode, objNode);
            arch = CreateInstanceOf(prjNode.NodeType, rep);

            rep.ArchNode = arch;
            if (transaction.ActivateNode(arch))
                return arch;

            return null;
        }

        /// <summary>
        /// Builds the node and its repository without activating it in any transaction;
        /// GetOrCreateActivatedFromCash activates it afterwards. An unknown, empty or "prjType"
        /// node type behaves as in CreateInstanceOf.
        /// </summary>
        internal static ArchNodeBase CreateFrom(McPrjNode prjNode)
        {
            if (prjNode == null)
                return null;

            var rep = new McPrjNodeRepository(prjNode);
            var instance = CreateInstanceOf(prjNode.NodeType, rep);

            rep.ArchNode = instance;
            return instance;
        }

        /// <summary>
        /// Shorthand that begins a ReadWrite transaction.
        /// </summary>
        internal static RepositoryTransaction TryCreateFrom<T>(McPrjNode prjNode, out T node)
            where T : ArchNodeBase
        {
            return TryCreateFrom(prjNode, TransactionTypes.ReadWrite, out node);
        }

        /// <summary>
        /// Returns the transaction begun with the new node as its starting point. Returns null when
        /// the project node is null or its type does not produce a T; node is null in both cases.
        /// </summary>
        internal static RepositoryTransaction TryCreateFrom<T>(McPrjNode prjNode, TransactionTypes transactionType, out T node)
            where T : ArchNodeBase
        {
            node = null;

            if (prjNode == null)
                return null;

            var rep = new McPrjNodeRepository(prjNode);
            var arch = CreateInstanceOf(prjNode.NodeType, rep);

            node = arch as T;

            if (node != null)
            {
                rep.ArchNode = arch;
                return RepositoryTransaction.BeginWith(node, transactionType);
            }

            return null;
        }


        /// <summary>
        /// Built on first access from the cached project node's type when no factory has assigned a
        /// node. Returns null, without caching, when there is no project node.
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

                    _archObject = CreateInstanceOf(prjNode.NodeType, this);
                }

                return _archObject;
            }
            set { _archObject = value; }
        }

        /// <summary>
        /// Any result of IsDefaultState other than s_Ok counts as not default.
        /// </summary>
        protected override bool IsDefault_Core
        {
            get
            {
                bool isDefault;
                return Cache.PrjNode.IsDefaultState(out isDefault) == hresult.s_Ok ? isDefault : false;
            }
        }

        /// <summary>
        /// AddChild with true adds a copy of this project node under the target parent and returns
        /// its id, where Guid.Empty means failure. The copy is then activated, this node's object
        /// properties are copied onto it, and its id goes into the target parent's child list if
        /// that list is loaded. newParent must be a McPrjNodeRepository, or the cast throws.
        /// </summary>
        protected override ArchNodeBase Copy_Core(IHierarchycalRepository newParent)
        {
            var toRep = (McPrjNodeRepository) newParent;

            // Копируем PrjNode
            var targetNodeId = toRep.Cache.PrjNode.AddChild(Cache.PrjNode, true);
            if (targetNodeId == Guid.Empty)
                return null;

            ArchNodeBase targetArch = GetOrCreateActivatedFromCash(targetNodeId);
            if (targetArch == null)
                return null;

            CopyObjProperties(this, (McPrjNodeRepository)targetArch.NodeRepository);

            if (targetArch != null)
            {
                toRep.Cache.CacheChild(targetArch.Id);
            }

            return targetArch;
        }

        /// <summary>
        /// Re-parents the project node itself (AddChild with false), then updates three cached
        /// views: the old parent's child list, the new parent's child list, and the parent cached
        /// for this node. Both parents must be McPrjNodeRepository instances.
        /// </summary>
        protected override void Move_Core(IHierarchycalRepository newParent)
        {
            var fromRep = (McPrjNodeRepository) GetParentUsingCash().NodeRepository;
            var toRep = (McPrjNodeRepository) newParent;

            toRep.Cache.PrjNode.AddChild(Cache.PrjNode, false);

            if (fromRep != null)
            {
                fromRep.Cache.UncacheChild(ArchNode);
            }

            toRep.Cache.CacheChild(Id);
            Cache.CacheParent(toRep.ArchNode); 
        }

        /// <summary>
        /// Node is null outside a transaction, in which case false is returned.
        /// </summary>
        protected override bool HasInsertions_Core(bool bDeep)
        {
            var node = Node;
            if (node == null)
                return false;

            return Node.HasInsertions(bDeep);
        }

        /// <summary>
        /// The getter falls back to this node when no link is set, so it returns null only when
        /// ArchNode does. The setter stores the target's project node, taken through that
        /// repository's Node, which is null when that repository is not in a transaction.
        /// </summary>
        protected override ArchNodeBase LinkTo_Core
        {
            get
            {
                var linkedPrjNode = Cache.PrjNode.LinkTo;
                if (linkedPrjNode != null)
                    return GetOrCreateActivatedFromCash(linkedPrjNode);

                return ArchNode;
            }
            set
            {
                if (value == null)
                {
                    Cache.PrjNode.LinkTo = null;
                    return;
                }

                var linkRep = (McPrjNodeRepository)value.NodeRepository;
                Cache.PrjNode.LinkTo = linkRep.Node;
            }
        }

        /// <summary>
        /// Project nodes from GetLinks are activated here. Failed activations give null, and OfType
        /// drops those along with nodes not of type T.
        /// </summary>
        protected override IEnumerable<T> GetLinks_Core<T>()
        {
            return Cache.PrjNode.GetLinks().Select<McPrjNode, ArchNodeBase>(GetOrCreateActivatedFromCash).OfType<T>();
        }

        /// <summary>
        /// The group key is the node key of T, so each project node has one group per node type.
        /// When no cache level knows the group, its members are read, activated and cached, keeping
        /// the non-null ones. A group the cache knows to be absent gives an empty sequence.
        /// </summary>
        protected override IEnumerable<T> GetGroup_Core<T>()
        {
            var groupKey = GetNodeKey(typeof (T));

            ArchNodeBase[] groupNodes;
            if (!Cache.GetGroup(groupKey, out groupNodes))
            {
                var groupPrjNodes = GetGroupPrjNodes(groupKey);
                
                groupNodes = groupPrjNodes.Select(groupPrjNode => GetOrCreateActivatedFromCash(groupPrjNode)).Where(groupPrjNode => groupPrjNode != null).ToArray();

                Cache.CacheGroup(groupKey, groupNodes);
            }

            if (groupNodes == null)
                return Enumerable.Empty<T>();

            return groupNodes.OfType<T>();
        }

        /// <summary>
        /// Items whose Cast to McPrjNode gives null are left out, and an absent group gives an
        /// empty array.
        /// </summary>
        private McPrjNode[] GetGroupPrjNodes(string groupKey)
        {
            var groupPrjNodes = new List<McPrjNode>();

            var group = Cache.PrjNode.GetGroup(groupKey);
            if (group != null)
            {
                foreach (McBasePrjNode groupPrjNode in group.Items)
                {
                    var groupPrjNodeCasted = groupPrjNode.Cast<McPrjNode>();
                    if (groupPrjNodeCasted != null)
                        groupPrjNodes.Add(groupPrjNodeCasted);
                }
            }

            return groupPrjNodes.ToArray();
        }

        /// <summary>
        /// Null clears the group: an existing group is erased and null is cached, and when there
        /// was no group nothing is cached. Otherwise the group is created if needed, and its items
        /// are replaced by the project nodes of the given nodes, in input order. Null nodes are
        /// skipped, as are nodes not backed by a McPrjNodeRepository that has a cache and a project
        /// node. The cache receives exactly the nodes that were kept.
        /// </summary>
        protected override void SetGroup_Core<TArchNode>(IEnumerable<TArchNode> groupNodes)
        {
            var groupKey = GetNodeKey(typeof (TArchNode));

            var group = Cache.PrjNode.GetGroup(groupKey);
            if (groupNodes == null)
            {
                if (group != null)
                {
                    group.Erase(true);
                    Cache.CacheGroup(groupKey, null);
                }

                return;
            }

            if (group == null)
            {
                group = Cache.PrjNode.CreateGroup(groupKey);
            }
            
            var groupPrjNodes = new List<McPrjNode>();
            var groupList = new List<ArchNodeBase>();

            foreach (var groupNode in groupNodes)
            {
                if (groupNode == null)
                    continue;

                var groupRep = groupNode.NodeRepository as McPrjNodeRepository;
                if (groupRep == null)
                    continue;

                var groupRepCache = groupRep.Cache;
                if (groupRepCache == null)
                    continue;

                var groupPrjNode = groupRepCache.PrjNode;
                if (groupPrjNode == null)
                    continue;

                groupPrjNodes.Add(groupPrjNode);
                groupList.Add(groupNode);
            }

            Cache.CacheGroup(groupKey, groupList);
            group.Items = groupPrjNodes.Cast<McBasePrjNode>().ToArray();
        }

        /// <summary>
        /// Returns the node already activated in this transaction for the project node's id.
        /// Otherwise it creates and activates the node, returning null if activation fails.
        /// </summary>
        private ArchNodeBase GetOrCreateActivatedFromCash(McPrjNode prjNode)
        {
            ArchNodeBase child;
            if (Transaction.GetActivatedFromCash(prjNode.ID.ToGuid(), out child))
                return child;

            child = CreateFrom(prjNode);
            if (Transaction.ActivateNode(child))
                return child;

            return null;
        }

        /// <summary>
        /// Same as the McPrjNode overload, but first resolves the id in the project that owns this
        /// node. An id whose node is not a McPrjNode gives null.
        /// </summary>
        private ArchNodeBase GetOrCreateActivatedFromCash(Guid prjNodeId)
        {
            ArchNodeBase child;
            if (Transaction.GetActivatedFromCash(prjNodeId, out child))
                return child;

            var node = Cache.PrjNode.Project.GetNode(prjNodeId) as McPrjNode;

            if (node == null)
                return null;

            child = CreateFrom(node);
            if (Transaction.ActivateNode(child))
                return child;

            return null;
        }

        /// <summary>
        /// Builds the cache for a new transaction. On the first call the project node comes from
        /// the constructor; after that it is looked up by Id in the Root_ARCH project. A missing
        /// project or a node of the wrong kind is reported, while a missing node returns null
        /// without a message. The cache this repository exposes at this moment becomes the base, so
        /// the new cache falls back to it.
        /// </summary>
        protected override ITransactionCache InitCache(RepositoryTransaction transaction)
        {
            var prjNode = _initialPrjNode;

            if (prjNode == null)
            {
                var root = McProjectManager.GetProject(McProjectManager.Root_ARCH);
                if (root == null)
                {
                    ErrorManager.OutputMessage(
                        string.Format("Could not get the project (Name={0}).",
                                      McProjectManager.Root_ARCH), false);
                    return null;
                }

                var node = root.GetNode(Id);

                if (node == null)
                {
                    return null;
                }

                var cast = node.Cast<McPrjNode>();
                if (cast == null)
                {
                    ErrorManager.OutputMessage(string.Format(
                        "Could not find the McPrjNode (ID={0}) in the project (ID={1} Name={2}).",
                        Id,
                        root.ID,
                        root.Name), false);
                    return null;
                }

                prjNode = cast;
            }

            // Принято решение проверять только факт удаления узла (если выполнять проверку 
            // работоспособности каждого элемента узла, то это занимает "вечную" расчетную 
            // порцию времени на считывание ВСЕГО ТДП. НАХОЖДЕНИЕ ТДП В ЛЮБОМ СОСТОЯНИИ 
            // ЯВЛЯЕТСЯ ШТАТНОЙ СИТУАЦИЕЙ ВЫПОЛНЕНИЯ ПРОГРАММЫ В ПРИЛОЖЕНИЯХ ARCH-комплекса. 
            // КОРРЕКТНОСТЬ ИСПОЛЬЗОВАНИЯ ТАКИХ ДАННЫХ ДОЛЖНЫ ОБЕСПЕЧИВАТЬ РАЗРАБОТЧИКИ ПРИЛОЖЕНИЙ).

            var cache = new TransactionCache(prjNode, transaction, Cache);

            // Cleared so that later transactions resolve the node by Id rather than reuse the
            // instance given at construction.
            _initialPrjNode = null;

            if (_initialObjNode != null)
            {
                // With a transaction, caching also registers this repository under the object
                // node's id.
                cache.CacheObjNode(_initialObjNode, this);
                _initialObjNode = null;
            }

            return cache;
        }

        /// <summary>
        /// Reads the object node's entity with GetObject(false) and wraps it. Returns null when the
        /// project node has no object node.
        /// </summary>
        protected override IDbEntity GetObject_Core()
        {
            var objNode = ObjNode;
            if (objNode != null)
            {
                var ent = objNode.GetObject(false);
                return new DbEntityArchAdapter(ent);
            }

            return null;
        }

        /// <summary>
        /// Order matters here. Setting the entity makes the cached object node stale, so the cache
        /// is reset before ObjNode is read again. Parked properties are then moved onto the newly
        /// resolved object node, and finally that node's linked properties are updated.
        /// </summary>
        protected override void SetObject_Core(IDbEntity pEnt, int iIdx, string insertionName, string namedNodeId)
        {
            Cache.PrjNode.SetObject(pEnt.DbEntity, iIdx, insertionName, namedNodeId);

            // A null namedNodeId means the main object is replaced, so its old registration is
            // dropped; for a named node, the main registration stays.
            bool bResetMainObjNode = (namedNodeId == null);
            Cache.ResetObjNodeCache(bResetMainObjNode);

            MoveTempStoragePropertiesFromPrjNodeToObjNode();

            var objNode = ObjNode;
            if (objNode != null)
            {
                objNode.UpdateLinkedProperties();
            }
        }

        /// <summary>
        /// A null or empty name selects the entity's main project node, otherwise the named one.
        /// The result is looked up or created through that object node in this repository's
        /// transaction.
        /// </summary>
        protected override ArchNodeBase GetNodeOf_Core(IDbEntity dbEntity, string namedNodeId)
        {
            McObjNode objNode;
            if (String.IsNullOrEmpty(namedNodeId))
                objNode = dbEntity.DbEntity.ProjectNode;
            else
                objNode = dbEntity.DbEntity.GetNamedProjectNode(namedNodeId);

            return GetFromCashOrCreateActivated(objNode, Transaction);
        }

        /// <summary>
        /// Updates the entity's named object node from the entity itself. Nothing happens when the
        /// entity or the named node is missing.
        /// </summary>
        protected override void UpdateObject_Core(IDbEntity dbEntityWrapper, StoreyObjectNode mainObject, string namedNodeId)
        {
            var dbEntity = dbEntityWrapper.DbEntity;
            if (dbEntity == null)
                return;

            var objNode = dbEntity.GetNamedProjectNode(namedNodeId);
            if (objNode == null)
                return;

            objNode.UpdateObject(dbEntity, true);
        }

        /// <summary>
        /// Taken from the project node's first insertion. Returns Guid.Empty outside a transaction
        /// or when there is no insertion.
        /// </summary>
        protected override Guid GetOwnerDocumentId_Core()
        {
            var node = Node;
            if (node == null)
                return Guid.Empty;

            var insertion = node.FirstInsertion;
            if (insertion != null)
                return insertion.DocumentNode;

            return Guid.Empty;
        }

        /// <summary>
        /// Adds to the base check that the cache holds a project node, and writes an error message
        /// when it does not.
        /// </summary>
        protected override bool AssertThatIsInTransaction(TransactionTypes transactionType)
        {
            var inTransaction = base.AssertThatIsInTransaction(transactionType);
            if (!inTransaction)
                return false;

            if (Cache.PrjNode == null)
            {
                ErrorManager.OutputMessage(
                    string.Format("NodeRepository with ID={0} is in transaction but has no McPrjNode instance.", Id));
                return false;
            }

            return true;
        }

        /// <summary>
        /// On a miss, reads the project node's parent, activates it and caches its id; a root is
        /// recorded as cached with no parent id. Later calls in the same transaction resolve the
        /// cached id among the activated nodes.
        /// </summary>
        private ArchNodeBase GetParentUsingCash()
        {
            // По аналогии с ObjNode реализован механизм кэширования. 
            // Это позволяет резко повысить производительность. 
            // Кэшируется именно значение Id родительского объекта. 
            // Таким образом исключается необходимость при извлечении 
            // его данных используя инструменты PrjNode (Parent).

            ArchNodeBase parentNode = null;
                
            if(!Cache.GetParent(out parentNode))
            {
                var parent = Cache.PrjNode.Parent;
                if (parent != null)
                {
                    parentNode = GetOrCreateActivatedFromCash(parent);
                }

                Cache.CacheParent(parentNode);

            }

            return parentNode;

        }
        /// <summary>
        /// Удаляет дочерний узел из данного узла.
        /// </summary>
        /// <param name="childNode"></param>
        /// <param name="bEraseDrawingEntities"></param>
        private void RemoveChild(McPrjNodeRepository childNode, bool bEraseDrawingEntities)
        {
            if (childNode == null)
                return;

            // Refuses, with a message, to erase a node whose parent is not this node, so that the
            // project node and the cached child list stay consistent.
            var ancestor = childNode.GetFirstAncestor<ArchNodeBase>(HierarchyAscendStartsWith.Parent);
            if (ancestor != ArchNode)
            {
                ErrorManager.OutputMessage("Попытка удалить дочерний узел из родительского узла, который таковым не является.");
                return;
            }

            childNode.Cache.PrjNode.Erase(bEraseDrawingEntities);
            // Only the child list held at this cache level is changed.
            Cache.UncacheChild(childNode.ArchNode);
        }

        /// <summary>
        /// Copies each object property whose sync mode is not PropertyAdded and whose value is
        /// non-null, through the target's SetObjProperty.
        /// </summary>
        private void CopyObjProperties(McPrjNodeRepository fromRep, McPrjNodeRepository toRep)
        {
            foreach (var propertyName in fromRep.GetObjPropertyNames())
            {
                var syncMode = fromRep.GetObjPropertySyncMode(propertyName);
                if (syncMode == McObjNode.PropertySyncType.PropertyAdded)
                    continue;

                var propertyValue = fromRep.GetObjProperty(propertyName);
                if (propertyValue != null)
                    toRep.SetObjProperty(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Works on the project node that owns the current object node, and returns early when
        /// there is no object node. Each prefixed property with a non-null value is copied under
        /// the stripped name, and the prefixed entry is set to null so GetObjProperty_Core no
        /// longer falls back to it. For example, "TempPrjStorage_Width" = 3 becomes "Width" = 3 on
        /// the object node.
        /// </summary>
        private void MoveTempStoragePropertiesFromPrjNodeToObjNode()
        {
            var objNode = ObjNode;
            if (objNode == null)
                return;

            var prjNode = objNode.Parent.ContextParent;
            if (prjNode == null)
                return;

            foreach (var propertyName in prjNode.ObjectProperties.GetNames())
            {
                if (!propertyName.StartsWith(TempPropertyNamePrefix))
                    continue;

                var newPropertyName = propertyName.Remove(0, TempPropertyNamePrefix.Length);
                var propertyValue = prjNode.ObjectProperties.GetValueEx(propertyName, null);
                if (propertyValue != null)
                {
                    objNode.ObjectProperties[newPropertyName] = propertyValue;
                    prjNode.ObjectProperties[propertyName] = null;
                }
            }
        }
    }
}
