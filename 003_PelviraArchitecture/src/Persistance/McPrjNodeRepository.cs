/*
 * Backs architecture nodes with project-tree nodes. Each McPrjNodeRepository wraps one McPrjNode
 * and, through it, its first McObjNode, and implements the hierarchical repository operations for
 * names, properties, children, parent, groups, links, copy, move and erase. Reads go through a
 * per-transaction TransactionCache that records looked-up values and falls back to the cache that
 * was in place when InitCache built it. Child, parent and group entries are held as ids and turned
 * back into nodes through the RepositoryTransaction, which reuses an already activated instance or
 * activates a new one. The static factory maps node-type strings to node classes and back. Object
 * properties set while no object node exists are parked on the project node under a prefixed name
 * and moved across once SetObject_Core attaches an object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.Persistance
{
    /// <summary>
    /// Every *_Core member here works against Cache.PrjNode. The constructors only record the
    /// initial project node and the id; the cache that carries the node for a transaction is built
    /// later by InitCache.
    /// </summary>
    internal class McPrjNodeRepository : HierarchycalRepositoryBase
    {
        /// <summary>
        /// Holds what one transaction has learned about one repository's node. Each Get* method
        /// answers from its own fields first, then asks _baseCache, and returns false only when
        /// neither knows, so the caller reads the node and calls the matching Cache* method.
        /// Node-valued answers are stored as Guids and resolved through Transaction, so an answer
        /// inherited from a base cache yields an instance of the current transaction.
        /// </summary>
        private class TransactionCache : ITransactionCache, IDisposable
        {
            /// <summary>
            /// A cache with no base and no project node; every lookup misses until values are
            /// cached.
            /// </summary>
            public TransactionCache( RepositoryTransaction transaction )
            {
                _transaction = transaction;
            }

            /// <summary>
            /// Chains to baseCache, so values cached there stay visible unless this cache caches
            /// its own.
            /// </summary>
            public TransactionCache( Pelvira.Projects.McPrjNode prjNode, RepositoryTransaction transaction, 
                TransactionCache baseCache ) : this( transaction )
            {
                _baseCache = baseCache;
                this._prjNode = prjNode;
            }

            #region Fields

            /// <summary>
            /// May be null; CacheObjNode and ResetObjNodeCache then skip registration with the
            /// transaction.
            /// </summary>
            private RepositoryTransaction _transaction;
            private TransactionCache _baseCache;

            private Pelvira.Projects.McPrjNode _prjNode;
            /// <summary>
            /// Each *IsCached flag pairs with its value, so a cached null or false can be told
            /// apart from nothing cached yet.
            /// </summary>
            private bool _objNodeIsCached;
            private Pelvira.Projects.McObjNode _objNode;
            private bool _parentNodeIsCached;
            private Guid _parentNodeId;
            private bool _nameIsCached;
            private string _name;
            /// <summary>
            /// Group key to member ids; a key whose value is null still counts as a hit in GetGroup
            /// and returns null members.
            /// </summary>
            private readonly Dictionary<string, Guid[]> _groups = new Dictionary<string, Guid[]>();
            /// <summary>
            /// Filled only by GetObjProperty_Core and GetPrjProperty_Core during Read transactions;
            /// the two dictionaries are looked up separately.
            /// </summary>
            private readonly Dictionary<string, object> _objPropertyValues = new Dictionary<string, object>();
            private readonly Dictionary<string, object> _prjPropertyValues = new Dictionary<string, object>();
            private bool _isErasedIsCached;
            private bool _isErased;
            /// <summary>
            /// Null means the children have not been listed yet, and an empty list means there are
            /// none. CacheChild and UncacheChild change only an existing list.
            /// </summary>
            private List<Guid> _childIds;

            #endregion

            #region Properties

            public RepositoryTransaction Transaction
            {
                get { return _transaction; }
            }

            public Projects.McPrjNode PrjNode { get { return _prjNode; } private set { _prjNode = value; } }

            #endregion

            #region Name

            /// <summary>
            /// Returns true with the name from this cache or the nearest base cache holding one;
            /// returns false with null when none does.
            /// </summary>
            public bool GetName( out string name )
            {
                if( _nameIsCached )
                {
                    name = _name;
                    return true;
                }

                if( _baseCache != null )
                {
                    return _baseCache.GetName( out name );
                }

                name = null;
                return false;
            }

            public void CacheName( string name )
            {
                _name = name;
                _nameIsCached = true;
            }

            #endregion

            #region ObjNode

            /// <summary>
            /// Same lookup order as GetName; a cached null object node is still a hit and returns
            /// true with null.
            /// </summary>
            public bool GetObjNode( out Projects.McObjNode objNode )
            {
                if( _objNodeIsCached )
                {
                    objNode = _objNode;
                    return true;
                }

                if( _baseCache != null )
                {
                    return _baseCache.GetObjNode( out objNode );
                }

                objNode = null;
                return false;
            }

            /// <summary>
            /// Id under which the current object node is registered with the transaction;
            /// Guid.Empty while no object node is held.
            /// </summary>
            public Guid ObjNodeId
            {
                get
                {
                    if( _objNode == null )
                        return Guid.Empty;
                    return _objNode.ID.ToGuid();
                }
            }

            /// <summary>
            /// Unregisters the previous object node's id before replacing it, then registers the
            /// new id so the transaction can map that object node to archNode. The order matters:
            /// ObjNodeId reads _objNode, so unregistering after the assignment would remove the new
            /// id instead of the old one.
            /// </summary>
            public void CacheObjNode( Pelvira.Projects.McObjNode objNode, IHierarchycalRepository archNode )
            {
                if( _transaction != null )
                {
                    _transaction.Unregister( ObjNodeId );

                    _objNode = objNode;
                    _transaction.RegisterNode( ObjNodeId, archNode );
                }
                _objNodeIsCached = true;
            }

            /// <summary>
            /// resetMainObjNode only decides whether the old id is unregistered; the cached node is
            /// cleared either way, so the next ObjNode read fetches it again from the project node.
            /// </summary>
            public void ResetObjNodeCache( bool resetMainObjNode )
            {
                if( _transaction != null )
                {
                    if( resetMainObjNode )
                    {
                        _transaction.Unregister( ObjNodeId );
                    }
                }
                _objNode = null;
                _objNodeIsCached = false;
            }

            #endregion

            #region Children

            /// <summary>
            /// Returns null when neither this cache nor any base cache has listed children;
            /// GetChildren_Core then reads them from the project node. Ids listed in this cache are
            /// resolved through the transaction. A list inherited from a base cache is resolved
            /// again for this transaction, activating instances not yet known here. Nodes whose
            /// cached erased flag is true are dropped.
            /// </summary>
            public IEnumerable<ArchNodeBase> GetChildren()
            {
                List<ArchNodeBase> childNodes = null;

                if( _childIds != null )
                {
                    childNodes = new List<ArchNodeBase>();
                    foreach( Guid childGuid in _childIds )
                    {
                        ArchNodeBase childNode; 
                        Transaction.GetActivatedFromCash(childGuid, out childNode);
                        
                        if ( IsErased(childNode) )
                                 continue;

                        childNodes.Add( childNode );
                    }
                    return childNodes;
                }                 
     
                if( _baseCache != null )
                {
                    var childrenFromBaseCash = _baseCache.GetChildren();
                    if( childrenFromBaseCash != null )
                    {
                        childNodes = new List<ArchNodeBase>();
                        // Nodes the base cache already reports as erased are filtered out before
                        // any lookup in this transaction.
                        foreach( ArchNodeBase childNode in childrenFromBaseCash.Where( child => !IsErased(child) ) )
                        {
                            ArchNodeBase childFromCash;
                            // A child already activated in this transaction is taken from there.
                            if (Transaction.GetActivatedFromCash(childNode.Id, out childFromCash))
                            {
                                if (!IsErased(childFromCash))
                                    childNodes.Add(childFromCash);
                                continue;
                            }

                            // A child the transaction refuses to activate is left out of the
                            // result.
                            if (!Transaction.ActivateNode(childNode))
                                continue;

                            if (IsErased(childNode))
                                continue; //ActivateNode МОЖЕТ АКТИВИРОВАТЬ и удаленный объект - поэтому нужна доп проверка

                            childNodes.Add(childNode);

                        }
                    }
                 }
                return childNodes;
            }

            /// <summary>
            /// Appends only to a list that already exists, so an unlisted child set stays unknown
            /// and is read in full from the project node later. Guid.Empty is ignored.
            /// </summary>
            public void CacheChild( System.Guid childId )
            {
                if( _childIds != null )
                {
                    if( childId != Guid.Empty )
                    {
                        _childIds.Add( childId );
                    }
                }
            }

            /// <summary>
            /// Stores ids only. A null sequence is cached as an empty list, so GetChildren then
            /// reports no children instead of a miss.
            /// </summary>
            public void CacheChildren( IEnumerable<ArchNodeBase> childNodes )
            {
                if( childNodes != null )
                {
                    _childIds = childNodes.Select( child => child.Id ).ToList();
                }
                else
                {
                    _childIds = new List<Guid>();
                }
            }

            /// <summary>
            /// Removes the first occurrence of the child's id; an absent id, a null child or an
            /// unlisted child set leaves everything unchanged.
            /// </summary>
            public void UncacheChild( ArchNodeBase child )
            {
                if( _childIds != null )
                {
                    if( child != null )
                    {
                        _childIds.Remove( child.Id );
                    }
                }
            }

            #endregion

            #region Parent

            /// <summary>
            /// A parent cached here is looked up only among nodes already activated in this
            /// transaction. A parent inherited from the base cache is activated first, and the
            /// result of that activation becomes the return value.
            /// </summary>
            public bool GetParent( out ArchNodeBase parentNode )
            {
                if( _parentNodeIsCached )
                {
                    return Transaction.GetActivatedFromCash(_parentNodeId, out parentNode);
                }

                if( _baseCache != null )
                {
                    if( _baseCache.GetParent( out parentNode ) )
                    {
                        return Transaction.ActivateNode( parentNode );
                    }
                }

                parentNode = null;
                return false;
            }

            /// <summary>
            /// A null parent leaves _parentNodeId as it was but still marks the parent as cached,
            /// so GetParent stops falling back to the base cache.
            /// </summary>
            public void CacheParent( ArchNodeBase parentNode )
            {
                if( parentNode != null )
                {
                    _parentNodeId = parentNode.Id;
                }

                _parentNodeIsCached = true;
            }

            #endregion

            #region Group

            /// <summary>
            /// Returns true for any key cached here, including one cached as absent, in which case
            /// groupNodes stays null. Members cached here are resolved through the transaction with
            /// erased ones skipped. Members inherited from the base cache are replaced by instances
            /// already activated here, or activated now, in the same way as in GetChildren.
            /// </summary>
            public bool GetGroup( string groupKey, out ArchNodeBase[] groupNodes )
            {
                groupNodes = null;

                Guid[] groupNodesGuids;
                if( _groups.TryGetValue( groupKey, out groupNodesGuids ) )
                {
                    if( groupNodesGuids != null )
                    {
                        var nodes = new List<ArchNodeBase>( groupNodesGuids.Length );
                        foreach( var id in groupNodesGuids )
                        {                            
                            ArchNodeBase groupChildNode;
                            Transaction.GetActivatedFromCash(id, out groupChildNode);
                            
                            if (!IsErased( groupChildNode ))
                                nodes.Add(groupChildNode);
                        }
                        groupNodes = nodes.ToArray();
                    }
                    return true;
                }

                if( _baseCache != null )
                {
                    ArchNodeBase[] node;
                    if( _baseCache.GetGroup( groupKey, out node ) )
                    {
                        if( node != null )
                        {
                            var nodes = new List<ArchNodeBase>();
                            foreach( ArchNodeBase child in node )
                            {
                                ArchNodeBase childFromCash;
                                if (Transaction.GetActivatedFromCash(child.Id, out childFromCash))
                                {
                                    if (!IsErased(childFromCash))
                                        nodes.Add(childFromCash);
                                    continue;
                                }

                                if (!Transaction.ActivateNode(child))
                                    continue;

                                if (IsErased(child))
                                    continue; //метод ActivateNode МОЖЕТ АКТИВИРОВАТЬ и удаленный объект (например если они уже есть в решении) - поэтому нужна доп проверка

                                nodes.Add(child);
                            }
                            groupNodes = nodes.ToArray();
                        }
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// A null groupNodes caches the group as known to be absent.
            /// </summary>
            public void CacheGroup( string groupKey, IEnumerable<ArchNodeBase> groupNodes )
            {
                // Members are kept by id, so each later lookup resolves them again through the
                // transaction.
                _groups[groupKey] = groupNodes != null ? groupNodes.Select( groupNode => groupNode.Id ).ToArray() : null;
            }

            #endregion

            #region Properties

            /// <summary>
            /// A key cached with a null value counts as found, so a property known to be missing is
            /// not read from the node again.
            /// </summary>
            public bool GetPrjPropertyValue( string propertyName, out object propertyValue )
            {
                propertyValue = null;

                if( _prjPropertyValues.TryGetValue( propertyName, out propertyValue ) )
                {
                    return true;
                }

                if( _baseCache != null )
                {
                    if( _baseCache.GetPrjPropertyValue( propertyName, out propertyValue ) )
                    {
                        return true;
                    }
                }

                return false;
            }

            internal void CachePrjPropertyValue( string propertyName, object propertyValue )
            {
                _prjPropertyValues[propertyName] = propertyValue;
            }

            /// <summary>
            /// Same lookup order as GetPrjPropertyValue over the object-node dictionary; a cached
            /// null is also a hit.
            /// </summary>
            public bool GetObjPropertyValue( string propertyName, out object propertyValue )
            {
                propertyValue = null;

                if( _objPropertyValues.TryGetValue( propertyName, out propertyValue ) )
                {
                    return true;
                }

                if( _baseCache != null )
                {
                    if( _baseCache.GetObjPropertyValue( propertyName, out propertyValue ) )
                    {
                        return true;
                    }
                }

                return false;
            }

            public void CacheObjPropertyValue( string propertyName, object propertyValue )
            {
                _objPropertyValues[propertyName] = propertyValue;
            }

            #endregion

            #region Flags

            /// <summary>
            /// With nothing cached anywhere it returns false and sets isErased to false; IsErased
            /// treats that as not erased.
            /// </summary>
            public bool GetIsErased( out bool isErased )
            {
                if( _isErasedIsCached )
                {
                    isErased = _isErased;
                    return true;
                }

                if( _baseCache != null )
                {
                    return _baseCache.GetIsErased( out isErased );
                }

                isErased = false;
                return false;
            }

            public void CacheIsErased( bool isErased )
            {
                _isErasedIsCached = true;
                _isErased = isErased;
            }

            #endregion 

            /// <summary>
            /// Copies every field the other cache has set and leaves the fields it never set
            /// untouched. Dictionary entries are merged key by key, and the other cache's values
            /// win. The child id list is taken by reference, so both caches then edit the same
            /// list. Anything that is not a TransactionCache is ignored.
            /// </summary>
            public void UpdateFrom( ITransactionCache transactionCache )
            {
                var rep = transactionCache as TransactionCache;
                if( rep == null ) return;
                if( rep._objNodeIsCached )
                {
                    _objNode = rep._objNode;
                    _objNodeIsCached = true;
                }
                if( rep._parentNodeIsCached )
                {
                    _parentNodeId = rep._parentNodeId;
                    _parentNodeIsCached = true;
                }
                if( rep._nameIsCached )
                {
                    _name = rep._name;
                    _nameIsCached = true;
                }
                if( rep._isErasedIsCached )
                {
                    _isErased = rep._isErased;
                    _isErasedIsCached = true;
                }
                if( rep._childIds != null )
                {
                    _childIds = rep._childIds;
                }
                foreach( var group in rep._groups )
                {
                    _groups[group.Key] = group.Value;
                }
                foreach( var pair in rep._objPropertyValues )
                {
                    _objPropertyValues[pair.Key] = pair.Value;
                }
                foreach( var pair in rep._prjPropertyValues )
                {
                    _prjPropertyValues[pair.Key] = pair.Value;
                }
            }


            /// <summary>
            /// Reads the erased flag from the node's own repository cache, not from this one, so an
            /// erase recorded by Erase_Core on that node is seen here. A node that is null, backed
            /// by another repository type, without a cache or without a cached flag counts as not
            /// erased.
            /// </summary>
            private bool IsErased(ArchNodeBase node)
            {
                if (node == null)
                    return false;

                var typedNodeRepository = node.NodeRepository as McPrjNodeRepository;
                if (typedNodeRepository == null)
                    return false;

                var cash = typedNodeRepository.Cache;
                if (cash == null)
                    return false;

                bool isErased;
                if (!cash.GetIsErased(out isErased))
                    return false;

                return isErased;

            }

            /// <summary>
            /// The cache holds no resources to release.
            /// </summary>
            public void Dispose()
            {            
            }
        }

        #region Fields

        /// <summary>
        /// Prefix for object properties parked on the project node while no object node exists; for
        /// example, Height is stored as TempPrjStorage_Height. Names with this prefix are hidden
        /// from project-property listings and descriptors.
        /// </summary>
        private const string TempPropertyNamePrefix = "TempPrjStorage_";

        /// <summary>
        /// The node this repository backs; set by the factories or built lazily by the ArchNode
        /// getter.
        /// </summary>
        private ArchNodeBase _archObject;

        /// <summary>
        /// Handed to the first InitCache and then cleared; later caches find the node again by Id
        /// in the project.
        /// </summary>
        private Pelvira.Projects.McPrjNode _initialPrjNode;
        /// <summary>
        /// Optional object node that InitCache caches into the first transaction cache, after which
        /// it is cleared.
        /// </summary>
        private Pelvira.Projects.McObjNode _initialObjNode;

        #endregion

        #region Constructors

        /// <summary>
        /// Throws ArgumentNullException for a null objNode after the chained constructor has
        /// checked prjNode.
        /// </summary>
        public McPrjNodeRepository( Pelvira.Projects.McPrjNode prjNode, Pelvira.Projects.McObjNode objNode )
            : this( prjNode )
        {
            if( objNode == null )
            {
                throw new ArgumentNullException( "objNode" );
            }
            _initialObjNode = objNode;
        }

        /// <summary>
        /// The repository Id is the project node's id, which InitCache uses to find the node again
        /// once _initialPrjNode has been used.
        /// </summary>
        public McPrjNodeRepository( Pelvira.Projects.McPrjNode prjNode )
        {
            if( prjNode == null )
            {
                throw new ArgumentNullException( "prjNode" );
            }
            Id = prjNode.ID.ToGuid();
            _initialPrjNode = prjNode;
        }

        #endregion 

        #region Properties

        /// <summary>
        /// Null until InitCache has supplied a cache, or when UntypedCache holds a cache of another
        /// type.
        /// </summary>
        private TransactionCache Cache
        {
            get { return UntypedCache as TransactionCache; }
        }

        #endregion 

        #region Repository

        /// <summary>
        /// The name is read from the project node once and then cached, in any transaction type.
        /// The setter writes through to the project node and also updates the cache, so reads in
        /// the same transaction see the new name.
        /// </summary>
        protected override string Name_Core
        {
            get
            {
                string cachedName;
                if( !Cache.GetName( out cachedName ) )
                {
                    cachedName = Cache.PrjNode.Name;
                    Cache.CacheName( cachedName );
                }

                return cachedName;
            }
            set
            {
                Cache.PrjNode.Name = value;
                Cache.CacheName( value );
            }
        }

        /// <summary>
        /// Not cached: reads and writes go straight to the project node.
        /// </summary>
        protected override string NodeType_Core
        {
            get
            {
                return Cache.PrjNode.NodeType;
            }
            set
            {
                Cache.PrjNode.NodeType = value;
            }
        }

        /// <summary>
        /// Null when the read assertion fails, which includes a transaction whose cache has no
        /// project node.
        /// </summary>
        public Pelvira.Projects.McPrjNode Node
        {
            get
            {
                if( !AssertThatIsInTransaction( TransactionTypes.Read ) ) return null;
                return Cache.PrjNode;
            }
        }

        #endregion

        #region Properties/Core

        /// <summary>
        /// Writes straight to the project node without updating the property cache;
        /// GetPrjProperty_Core uses that cache only in Read transactions.
        /// </summary>
        protected override void SetPrjProperty_Core( string propertyName, object value )
        {
            Cache.PrjNode.ObjectProperties[propertyName] = value;
        }

        /// <summary>
        /// With no object node, the value is parked on the project node under
        /// TempPropertyNamePrefix. GetObjProperty_Core reads it back from there, and
        /// MoveTempStoragePropertiesFromPrjNodeToObjNode moves it once an object is set.
        /// </summary>
        protected override void SetObjProperty_Core( string propertyName, object value )
        {
            if( ObjNode != null )
            {
                ObjNode.ObjectProperties[propertyName] = value;
            }
            else
            {
                Cache.PrjNode.ObjectProperties[TempPropertyNamePrefix + propertyName] = value;
            }
        }

        /// <summary>
        /// Does nothing while no object node exists.
        /// </summary>
        protected override void SetObjPropertySyncMode_Core( string propertyName, Pelvira.Projects.McObjNode.PropertySyncType syncMode )
        {
            var objNode = ObjNode;
            if( objNode != null )
            {
                objNode.SetPropertyMode(propertyName, syncMode);
            }
        }

        /// <summary>
        /// Used by CopyObjProperties. Without an object node, every property reports SyncSelf, so
        /// parked properties are copied. The source string that GetPropertyMode fills is discarded.
        /// </summary>
        private Pelvira.Projects.McObjNode.PropertySyncType GetObjPropertySyncMode(string propertyName)
        {
            var objNode = ObjNode;
            if( objNode != null )
            {
                string source = string.Empty;
                return objNode.GetPropertyMode( propertyName, ref source );
            }
            return Pelvira.Projects.McObjNode.PropertySyncType.SyncSelf;
        }

        /// <summary>
        /// In a Read transaction the value comes from the cache, or is read once and cached,
        /// including a null for a missing property. In any other transaction it is read from the
        /// project node each time, so a cached value never hides a value set in that transaction.
        /// </summary>
        protected override object GetPrjProperty_Core( string propertyName )
        {
            object propertyValue = null;
            if( Transaction.TransactionType == TransactionTypes.Read )
            {
                if( !Cache.GetPrjPropertyValue( propertyName, out propertyValue ) )
                {
                    propertyValue = Cache.PrjNode.ObjectProperties.GetValueEx(propertyName, null);
                    Cache.CachePrjPropertyValue( propertyName, propertyValue );
                }
            }
            else
            {
                propertyValue = Cache.PrjNode.ObjectProperties.GetValueEx(propertyName, null);
            }
            return propertyValue;
        }

        /// <summary>
        /// Reads the object node's value with the same Read-only caching as project properties. A
        /// null result falls back to the parked project property, whether it comes from a missing
        /// object node or from a missing or null value. For example, Height with no object node
        /// returns TempPrjStorage_Height from the project node.
        /// </summary>
        protected override object GetObjProperty_Core( string propertyName )
        {
            object propertyValue = null;
            var objNode = ObjNode;
            if( objNode != null )
            {
                if( Transaction.TransactionType == TransactionTypes.Read )
                {
                    if( !Cache.GetObjPropertyValue( propertyName, out propertyValue ) )
                    {
                        propertyValue = objNode.ObjectProperties.GetValueEx(propertyName, null);
                        Cache.CacheObjPropertyValue( propertyName, propertyValue );
                    }
                }
                else
                {
                    propertyValue = objNode.ObjectProperties.GetValueEx(propertyName, null);
                }
            }

            if( propertyValue == null )
            {
                propertyValue = GetPrjProperty( TempPropertyNamePrefix + propertyName );
            }

            return propertyValue;
        }

        #endregion

        #region Miscellaneous/Protected

        /// <summary>
        /// Parked properties have no descriptor: a prefixed name yields null.
        /// </summary>
        protected override Brilelio.Interfaces.IMcProperty GetPrjPropertyDescriptor_Core( string propertyName )
        {
            if( propertyName.StartsWith( TempPropertyNamePrefix ) )
                return null;

            return Cache.PrjNode.ObjectProperties.GetProperty( propertyName );
        }

        /// <summary>
        /// Lists project properties without the parked ones.
        /// </summary>
        protected override IEnumerable<string> GetPrjPropertyNames_Core()
        {
            return Cache.PrjNode.ObjectProperties.GetNames().FindAll(name => !name.StartsWith(TempPropertyNamePrefix));
        }

        /// <summary>
        /// With an object node, its own names are returned and parked names are not merged in.
        /// Otherwise the parked names are returned with the prefix removed, so
        /// TempPrjStorage_Height is reported as Height.
        /// </summary>
        protected override IEnumerable<string> GetObjPropertyNames_Core()
        {
            var objNode = ObjNode;
            if (objNode != null)
            {
                return objNode.ObjectProperties.GetNames();
            }

            return Cache.PrjNode.ObjectProperties.GetNames()
                .FindAll(name => name.StartsWith(TempPropertyNamePrefix))
                .Select(name => name.Remove(0, TempPropertyNamePrefix.Length)).ToList();
        }

        #endregion

        #region Children Nodes

        /// <summary>
        /// Creates a project child keyed by the node's class, wraps it in a new repository bound to
        /// node, and activates that repository in the current transaction. If activation fails, the
        /// project child is erased again and null is returned. The id joins the cached child list
        /// only when that list already exists.
        /// </summary>
        protected override IHierarchycalRepository AddChild_Core( ArchNodeBase node )
        {
            var childKey = GetNodeKey( node.GetType() );
            var childPrjNode = Cache.PrjNode.Create( childKey );
            if( childPrjNode == null )
            {
                return null;
            }
            var childRepository = new McPrjNodeRepository( childPrjNode ) { ArchNode = node };
            if( Transaction != null && !Transaction.ActivateNode( childRepository ) )
            {
                childPrjNode.Erase( true );
                return null;
            }

            Cache.CacheChild( childRepository.Id );

            return childRepository;
        }

        /// <summary>
        /// Resolved once per cache. The project node's first object node (index 0), or null, is
        /// cached and registered with the transaction under this repository. ResetObjNodeCache
        /// clears it, so the next read fetches it again.
        /// </summary>
        private Pelvira.Projects.McObjNode ObjNode
        {
            get
            {

                Pelvira.Projects.McObjNode objNode = null;
                if( !Cache.GetObjNode( out objNode ) )
                {
                    if( Cache.PrjNode != null )
                        objNode = Cache.PrjNode.GetFirstObjectNode( 0 );
                    Cache.CacheObjNode( objNode, this );
                }

                return objNode;
            }
        }

        /// <summary>
        /// Children come from the cache chain. On a miss they are built from the project node's
        /// child nodes, skipping any that cannot be created or activated, and the list is cached. A
        /// deep call returns the direct children of type T first, then the matching descendants of
        /// each child from that child's repository; for example, children A and B give A, B, A's
        /// subtree, then B's subtree, all filtered by T.
        /// </summary>
        protected override IEnumerable<T> GetChildren_Core<T>( bool deep )
        {
            var childNodes = Cache.GetChildren();
            if( childNodes == null )
            {
                childNodes = Cache.PrjNode.GetChildNodes()
                    .Select( prjChildNode => GetOrCreateActivatedFromCash( prjChildNode ) )
                    .Where( childNode => childNode != null )
                    .ToList();
   
                Cache.CacheChildren( childNodes );
            }

            if( !deep )
            {
                return childNodes.OfType<T>();
            }

            return childNodes.OfType<T>().Concat( childNodes.SelectMany( childNode => childNode.NodeRepository.GetChildren<T>( true ) ) );
        }

        /// <summary>
        /// Self starts the search at this node, and Parent at its cached or looked-up parent. Each
        /// step asks the current node's repository for its first T starting from its parent, until
        /// a T is found or null is reached. For example, asking a wall under a storey under a
        /// building for BuildingNode from Self climbs wall, storey, building. Any other start value
        /// throws NotImplementedException.
        /// </summary>
        protected override T GetFirstAncestor_Core<T>( HierarchyAscendStartsWith parent )
        {
            ArchNodeBase ancestor = null;
            switch( parent )
            {
                case HierarchyAscendStartsWith.Self:
                    ancestor = ArchNode;
                    break;
                case HierarchyAscendStartsWith.Parent:
                    ancestor = GetParentUsingCash();
                    break;
                default:
                    throw new NotImplementedException();
            }

            while( ancestor != null && !( ancestor is T ) )
            {
                ancestor = (ArchNodeBase)ancestor.NodeRepository.GetFirstAncestor<T>( HierarchyAscendStartsWith.Parent );
            }

            if( ancestor == null )
                return null;

            return (T)(object)ancestor;
        }

        /// <summary>
        /// The erased flag is cached first, so lists resolved from caches drop this node at once.
        /// With a parent, erasing goes through the parent's RemoveChild, which also removes the id
        /// from the parent's cached child list; a node without a parent erases its project node
        /// directly.
        /// </summary>
        protected override void Erase_Core( bool eraseDrawingEntities )
        {
            Cache.CacheIsErased( true );

            ArchNodeBase parent = this.GetFirstAncestor<ArchNodeBase>(HierarchyAscendStartsWith.Parent);
            if (parent != null)
            {
                McPrjNodeRepository parentRepository = (McPrjNodeRepository)parent.NodeRepository;
                parentRepository.RemoveChild( this, eraseDrawingEntities );
                return;
            }

            Cache.PrjNode.Erase( eraseDrawingEntities );
        }

        /// <summary>
        /// Resolves a project-node id through the transaction; null when the id does not name an
        /// McPrjNode, when it cannot be activated, or when the node is not a T.
        /// </summary>
        protected override T Get_Core<T>( Guid id )
        {
            return GetOrCreateActivatedFromCash( id ) as T;
        }

        #region Factory                

        /// <summary>
        /// Maps a stored node-type string to a node class. prjType and the empty string map to
        /// null, so callers create no node for them. Any other unknown string gives
        /// UnsupportedNode, so the node can still be wrapped. Matching is case-sensitive, and
        /// GetNodeKey must return the same strings for the reverse mapping.
        /// </summary>
        internal static Type GetNodeType( string nodeType )
        {
            switch( nodeType )
            {
                case "site":
                    return typeof( SiteNode );
                case "building":
                    return typeof( BuildingNode );
                case "storey":
                    return typeof( StandardStoreyNode );
                case "storey_plan":
                    return typeof( StoreyPlanNode );
                case "zone":
                    return typeof( StoreyPlanZoneNode );
                case "positions":
                    return typeof( PositionsNode );
                case "pos":
                    return typeof( PositionNode );
                case "axis":
                    return typeof( AxisNode );
                case "wall":
                    return typeof( WallNode );
                case "window":
                    return typeof( WindowNode );
                case "door":
                    return typeof( DoorNode );
                case "column":
                    return typeof( ColumnNode );
                case "space":
                    return typeof( RoomNode );
                case "slab":
                    return typeof( SlabNode );
                case "roof":
                    return typeof( RoofNode );
                case "styles":
                    return typeof( StyleManagerNode );
                case "style_group":
                    return typeof( StyleManagerStoreNode );
                case "style":
                    return typeof( StyleNode );
                case "property_display_names":
                    return typeof(PropertyNameLocalizerNode);
                case "materials":
                    return typeof( MaterialManagerNode );
                case "materials_category":
                    return typeof( MaterialManagerStoreNode );
                case "material_layer_collection":
                    return typeof( MaterialLayerCollectionNode );
                case "material_layer":
                    return typeof( MaterialLayerNode );
                case "hatch":
                    return typeof( HatchNode );
                case "levels":
                    return typeof( LevelCollectionNode );
                case "doc_settings":
                    return typeof( DocumentSettingsNode );
                case "Options":
                    return typeof( ProjectOptionsNode );
                case "project":
                    return typeof( ProjectNode );
                case "level":
                    return typeof( LevelNode );
                case "reports":
                    return typeof( ReportsNode );
                case "report":
                    return typeof( ReportNode );
                case "stair":
                    return typeof( StairNode );
                case "IfcEntityStore":
                    return typeof( IfcProjectStoreNode );
                case "IfcEntity":
                    return typeof( IfcEntityNode );
                case "RoofGroup":
                    return typeof( RoofGroupNode );
                case "UbiquitousPlan":
                    return typeof( UbiquitousBuildingPlanNode );
                case "CustomAxisGrid":
                    return typeof( CustomAxisGridNode );
                case "solution":
                    return typeof( SolutionNode );
                case "prjType":
                    return null;
                case "":
                    return null;
                default:
                    return typeof( UnsupportedNode );
            }
        }

        /// <summary>
        /// Reverse of GetNodeType, used to name new project children and groups. A type from the
        /// Castle.Proxies namespace is a generated proxy subclass and is resolved through its base
        /// type. Any other unlisted type throws NotImplementedException.
        /// </summary>
        internal static string GetNodeKey( Type t )
        {
            if( t == typeof( SiteNode ) )
            {
                return "site";
            }
            if( t == typeof( BuildingNode ) )
            {
                return "building";
            }
            if( t == typeof( StandardStoreyNode ) )
            {
                return "storey";
            }
            if( t == typeof( StoreyPlanNode ) )
            {
                return "storey_plan";
            }
            if( t == typeof( StoreyPlanZoneNode ) )
            {
                return "zone";
            }
            if( t == typeof( PositionsNode ) )
            {
                return "positions";
            }
            if( t == typeof( PositionNode ) )
            {
                return "pos";
            }
            if( t == typeof( AxisNode ) )
            {
                return "axis";
            }
            if( t == typeof( WallNode ) )
            {
                return "wall";
            }
            if( t == typeof( WindowNode ) )
            {
                return "window";
            }
            if( t == typeof( DoorNode ) )
            {
                return "door";
            }
            if( t == typeof( ColumnNode ) )
            {
                return "column";
            }
            if( t == typeof( RoomNode ) )
            {
                return "space";
            }
            if( t == typeof( SlabNode ) )
            {
                return "slab";
            }
            if( t == typeof( RoofNode ) )
            {
                return "roof";
            }
            if( t == typeof( StyleManagerNode ) )
            {
                return "styles";
            }
            if( t == typeof( StyleManagerStoreNode ) )
            {
                return "style_group";
            }
            if( t == typeof( StyleNode ) )
            {
                return "style";
            }
            if( t == typeof( PropertyNameLocalizerNode ) )
            {
                return "property_display_names";
            }
            if( t == typeof( MaterialManagerNode ) )
            {
                return "materials";
            }
            if( t == typeof( MaterialManagerStoreNode ) )
            {
                return "materials_category";
            }
            if( t == typeof( MaterialLayerCollectionNode ) )
            {
                return "material_layer_collection";
            }
            if( t == typeof( MaterialLayerNode ) )
            {
                return "material_layer";
            }
            if( t == typeof( HatchNode ) )
            {
                return "hatch";
            }
            if( t == typeof( LevelCollectionNode ) )
            {
                return "levels";
            }
            if( t == typeof( DocumentSettingsNode ) )
            {
                return "doc_settings";
            }
            if( t == typeof( ProjectOptionsNode ) )
            {
                return "Options";
            }
            if( t == typeof( ProjectNode ) )
            {
                return "project";
            }
            if( t == typeof( LevelNode ) )
            {
                return "level";
            }
            if( t == typeof( ReportsNode ) )
            {
                return "reports";
            }
            if( t == typeof( ReportNode ) )
            {
                return "report";
            }
            if( t == typeof( StairNode ) )
            {
                return "stair";
            }
            if( t == typeof( IfcProjectStoreNode ) )
            {
                return "IfcEntityStore";
            }
            if( t == typeof( IfcEntityNode ) )
            {
                return "IfcEntity";
            }
            if( t == typeof( RoofGroupNode ) )
            {
                return "RoofGroup";
            }
            if( t == typeof( UbiquitousBuildingPlanNode ) )
            {
                return "UbiquitousPlan";
            }
            if( t == typeof( CustomAxisGridNode ) )
            {
                return "CustomAxisGrid";
            }
            if( t == typeof( SolutionNode ) )
            {
                return "solution";
            }

            if( t.Namespace == "Castle.Proxies" ) return GetNodeKey(t.BaseType);

            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the node already activated for the object node's id. Otherwise it creates one
        /// from the object node's project node and activates it. Returns null for a null object
        /// node or when activation fails.
        /// </summary>
        internal static ArchNodeBase GetFromCashOrCreateActivated( Pelvira.Projects.McObjNode objNode,
            RepositoryTransaction transaction )
        {
            if( objNode == null )
            {
                return null;
            }

            ArchNodeBase archNode;
            if( transaction.GetActivatedFromCash( objNode.ID.ToGuid(), out archNode ) )
             {
                return archNode;
            }

            archNode = CreateFrom( objNode );
            
            if (transaction.ActivateNode(archNode))
            {
              return archNode;
            }
            return null;
        }


        /// <summary>
        /// Builds a node and a fresh repository for a project node without activating it. Returns
        /// null for a null node, for a type string mapped to null, or for a class lacking the
        /// needed constructor.
        /// </summary>
        internal static ArchNodeBase CreateFrom( Pelvira.Projects.McPrjNode prjNode )
        {
            if( prjNode == null )
            {
                return null;
            }
            Type type = GetNodeType( prjNode.NodeType );
            if( type == null )
            {
                return null;
            }

            var repository = new McPrjNodeRepository( prjNode );
            var archObject = CreateInstanceOf( type, repository );
            repository.ArchNode = archObject;
            return archObject;
        }

        /// <summary>
        /// The owning project node is objNode.Parent.ContextParent. The object node is kept as the
        /// repository's initial object node, so the first cache starts with it already resolved.
        /// </summary>
        internal static ArchNodeBase CreateFrom( Pelvira.Projects.McObjNode objNode )
        {
            if( objNode == null )
            {
                return null;
            }

            var prjNode = objNode.Parent.ContextParent;
            if( prjNode == null )
            {
                return null;
            }
            var repository = new McPrjNodeRepository( prjNode, objNode );
            // This is the same prjNode just passed to the constructor.
            var prjNode2 = repository._initialPrjNode;
            if( prjNode2 == null )
            {
                return null;
            }
            Type type = GetNodeType( prjNode2.NodeType );
            if( type == null )
            {
                return null;
            }
            var archNode = CreateInstanceOf( type, repository );
            repository.ArchNode = archNode;
            return archNode;
        }

        /// <summary>
        /// Same as the three-argument overload with a ReadWrite transaction.
        /// </summary>
        internal static RepositoryTransaction TryCreateFrom<T>( Pelvira.Projects.McPrjNode prjNode, out T node )
            where T : ArchNodeBase
        {
            return TryCreateFrom( prjNode, TransactionTypes.ReadWrite, out node );
        }

        /// <summary>
        /// Creates the node only if its mapped class is assignable to T, and returns the
        /// transaction begun on it for the caller to own. Otherwise node stays null and null is
        /// returned.
        /// </summary>
        internal static RepositoryTransaction TryCreateFrom<T>( Pelvira.Projects.McPrjNode prjNode,
            TransactionTypes transactionType, out T node )
            where T : ArchNodeBase
        {
            node = null;
            if( prjNode == null )
            {
                return null;
            }
            Type type = GetNodeType( prjNode.NodeType );
            if( type == null )
            {
                return null;
            }
            if( typeof( T ).IsAssignableFrom( type ) )
            {
                var const_mcprjnoderep = new McPrjNodeRepository( prjNode );
                node = (T)CreateInstanceOf( type, const_mcprjnoderep );
                const_mcprjnoderep.ArchNode = node;
                return RepositoryTransaction.BeginWith( node, transactionType );
            }
            return null;
        }

        /// <summary>
        /// Built lazily from the project node's type when no factory set it. A null result is not
        /// stored, so a later read tries again.
        /// </summary>
        public override ArchNodeBase ArchNode
        {
            get
            {
                if( _archObject == null )
                {
                    Pelvira.Projects.McPrjNode prjNode = Cache.PrjNode;
                    if( prjNode == null )
                    {
                        return null;
                    }
                    Type type = GetNodeType( prjNode.NodeType );
                    if( type == null )
                    {
                        return null;
                    }
                    _archObject = CreateInstanceOf( type, this );
                }
                return _archObject;
            }
            set
            {
                _archObject = value;
            }
        }

        /// <summary>
        /// Needs a public constructor taking exactly one IHierarchycalRepository; otherwise a
        /// message is reported and null is returned.
        /// </summary>
        private static ArchNodeBase CreateInstanceOf( Type t, IHierarchycalRepository repository )
        {
            var ctor = t.GetConstructor(new[] { typeof(IHierarchycalRepository)  });
            if (ctor != null)
            {
                return (ArchNodeBase)ctor.Invoke(new object[] { repository });
            }

            ErrorManager.OutputMessage(String.Format("Type {0} does not have a constructor, that takes single argument of type {1}", t.Name, repository.GetType().Name));
            return null;
        }

        #endregion

        #endregion

        #region Copy and Move

        /// <summary>
        /// Adds a copy of this project node under the new parent's project node, passing true, and
        /// activates the copy by the returned id; Guid.Empty means nothing was added. Object
        /// properties are then copied through CopyObjProperties, and the copy's id joins the new
        /// parent's cached child list if that list exists.
        /// </summary>
        protected override ArchNodeBase Copy_Core( IHierarchycalRepository newParent )
        {
            var const_mcprjnoderep = (McPrjNodeRepository)newParent;
            var id = const_mcprjnoderep.Cache.PrjNode.AddChild( Cache.PrjNode, true );
            if( id == System.Guid.Empty )
            {
                return null;
            }
            var childNode = GetOrCreateActivatedFromCash( id );
            if( childNode != null )
            {
                CopyObjProperties( this, (McPrjNodeRepository)childNode.NodeRepository );
                const_mcprjnoderep.Cache.CacheChild( childNode.Id );
            }
            return childNode;
        }

        /// <summary>
        /// The old parent is read before AddChild, so it is the parent before the move. AddChild is
        /// called with false. The caches are then kept in step: the id is removed from the old
        /// parent's child list, added to the new parent's list, and the new parent is cached as
        /// this node's parent.
        /// </summary>
        protected override void Move_Core( IHierarchycalRepository newParent )
        {
            var oldParentRep = (McPrjNodeRepository)GetParentUsingCash().NodeRepository;
            var newParentRep = (McPrjNodeRepository)newParent;
            newParentRep.Cache.PrjNode.AddChild( Cache.PrjNode, false );
            if( oldParentRep != null )
            {
                oldParentRep.Cache.UncacheChild( ArchNode );
            }
            newParentRep.Cache.CacheChild( Id );
            Cache.CacheParent( newParentRep.ArchNode );
        }

        #endregion

        #region Miscellaneous

        /// <summary>
        /// Goes through Node, so it answers false when the read assertion fails.
        /// </summary>
        protected override bool HasInsertions_Core( bool deep )
        {
            if( Node == null ) return false;
            return Node.HasInsertions( deep );
        }

        /// <summary>
        /// Without a link, the node counts as linking to itself. The setter stores the target's
        /// project node, which requires the target to be backed by an McPrjNodeRepository; null
        /// clears the link.
        /// </summary>
        protected override ArchNodeBase LinkTo_Core
        {
            get
            {
                var linksTo = Cache.PrjNode.LinkTo;
                if( linksTo != null )
                {
                    return GetOrCreateActivatedFromCash( linksTo );
                }
                return ArchNode;
            }
            set
            {
                if( value == null )
                {
                    Cache.PrjNode.LinkTo = null;
                    return;
                }

                var rep = (McPrjNodeRepository)value.NodeRepository;
                Cache.PrjNode.LinkTo = rep.Node;
            }
        }

        /// <summary>
        /// Each link is resolved through the transaction. Links that cannot be activated come back
        /// as null and are dropped by OfType, as are nodes that are not T.
        /// </summary>
        protected override IEnumerable<T> GetLinks_Core<T>()
        {
            return Cache.PrjNode.GetLinks().Select( GetOrCreateActivatedFromCash ).OfType<T>();
        }

        /// <summary>
        /// The group is keyed by the node key of T. On a miss, the group is read from the project
        /// node and its activated members are cached. A missing group is cached as an empty array;
        /// only SetGroup_Core caches a group as absent, and that case returns an empty sequence
        /// here.
        /// </summary>
        protected override IEnumerable<T> GetGroup_Core<T>()
        {
            var key = GetNodeKey( typeof( T ) );
            ArchNodeBase[] childNodes;
            if( !Cache.GetGroup( key, out childNodes ) )
            {
                var childPrjNodes = GetGroupPrjNodes( key );
                childNodes = childPrjNodes
                    .Select( groupPrjNode => GetOrCreateActivatedFromCash( groupPrjNode ) )
                    .Where( groupPrjNode => groupPrjNode != null).ToArray();
                Cache.CacheGroup( key, childNodes );
            }
            if( childNodes == null )
            {
                return Enumerable.Empty<T>();
            }
            return childNodes.OfType<T>();
        }

        /// <summary>
        /// Members that do not cast to McPrjNode are skipped; a missing group gives an empty array,
        /// never null.
        /// </summary>
        private Projects.McPrjNode[] GetGroupPrjNodes( string groupKey )
        {
            var childPrjNodes = new List<Pelvira.Projects.McPrjNode>();
            var group = Cache.PrjNode.GetGroup( groupKey );
            if( group != null )
            {
                foreach( Pelvira.Projects.McBasePrjNode mcChildNode in group.Items )
                {
                    var cast = mcChildNode.Cast<Pelvira.Projects.McPrjNode>();
                    if( cast != null )
                    {
                        childPrjNodes.Add( cast );
                    }
                }
            }
            return childPrjNodes.ToArray();
        }

        /// <summary>
        /// Null erases an existing stored group and caches it as absent; with no group stored, null
        /// changes nothing. Otherwise the group is created if missing and its items are replaced in
        /// the given order. Nodes that are null, or not backed by an McPrjNodeRepository with a
        /// project node, are left out of both the stored items and the cache, so the two match.
        /// </summary>
        protected override void SetGroup_Core<T>( IEnumerable<T> groupNodes )
        {
            var key = GetNodeKey( typeof( T ) );
            var group = Cache.PrjNode.GetGroup( key );
            if( groupNodes == null )
            {
                if( group != null )
                {
                    group.Erase( true );
                    Cache.CacheGroup( key, null );
                }
                return;
            }
            if( group == null )
            {
                group = Cache.PrjNode.CreateGroup( key );
            }
            var childPrjNodes = new List<Pelvira.Projects.McPrjNode>();
            var childNodes = new List<ArchNodeBase>();
            foreach( var childNode in groupNodes )
            {
                if( childNode != null )
                {
                    var rep = childNode.NodeRepository as McPrjNodeRepository;
                    if( rep != null )
                    {
                        var cache = rep.Cache;
                        if( cache != null )
                        {
                            var childPrjNode = cache.PrjNode;
                            if( childPrjNode != null )
                            {
                                childPrjNodes.Add( childPrjNode );
                                childNodes.Add( childNode );
                            }
                        }
                    }
                }
            }
            Cache.CacheGroup( key, childNodes );
            group.Items = childPrjNodes.Cast<Pelvira.Projects.McBasePrjNode>().ToArray();
        }

        #region GetOrCreateActivatedFromCash

        /// <summary>
        /// A node already activated for the id is returned, so repeated calls yield the same
        /// instance. Otherwise a new node is created and kept only if the transaction activates it.
        /// </summary>
        private ArchNodeBase GetOrCreateActivatedFromCash( Pelvira.Projects.McPrjNode prjNode )
        {
            ArchNodeBase archNode;
            if( Transaction.GetActivatedFromCash( prjNode.ID.ToGuid(), out archNode ) )
            {
                return archNode;
            }

            archNode = CreateFrom( prjNode );
            
            if (Transaction.ActivateNode(archNode))
            {
              return archNode;
            }
            return null;
        }

        /// <summary>
        /// Same as the overload above, but first looks the id up in this node's project; an id that
        /// does not name an McPrjNode gives null.
        /// </summary>
        private ArchNodeBase GetOrCreateActivatedFromCash( System.Guid prjNodeId )
        {
            ArchNodeBase archNode;
            if (Transaction.GetActivatedFromCash(prjNodeId, out archNode))
            {
                return archNode;
            }
            
            var prjNode = Cache.PrjNode.Project.GetNode( prjNodeId );
            var typedPrjNode = prjNode as Pelvira.Projects.McPrjNode;
            if (typedPrjNode == null)
            {
                return null;
            }

            archNode = CreateFrom(typedPrjNode);

            if (Transaction.ActivateNode(archNode))
            {
              return archNode;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Builds the cache for a transaction with whatever Cache currently returns as its base, so
        /// values learned earlier stay visible. The first call uses the node given to the
        /// constructor. Later calls find the node by Id in the Root_ARCH project and report a
        /// message when the project or a castable node is missing. The initial object node, if any,
        /// is cached into the first cache only.
        /// </summary>
        protected override ITransactionCache InitCache( RepositoryTransaction transaction )
        {
            var prjNode = _initialPrjNode;
            if( prjNode == null )
            {
                Pelvira.Projects.McProject project = Pelvira.Projects.McProjectManager.GetProject( Pelvira.Projects.McProjectManager.Root_ARCH );
                if( project == null )
                {
                    ErrorManager.OutputMessage( String.Format( "Could not get the project (Name={0}).", Pelvira.Projects.McProjectManager.Root_ARCH ), false );
                    return null;
                }
                var node = project.GetNode(Id);
                if (node == null)
                {
                    return null;
                }
                prjNode = node.Cast<Pelvira.Projects.McPrjNode>();
                if (prjNode == null)
                {
                    ErrorManager.OutputMessage( String.Format( "Could not find the McPrjNode (ID={0}) in the project (ID={1} Name={2}).", Id, project.ID, project.Name ), false );
                    return null;
                }
            }
            var cache = new TransactionCache(prjNode, transaction, Cache);
            
            _initialPrjNode = null;
            if( _initialObjNode != null )
            {
                cache.CacheObjNode( _initialObjNode, this );
                _initialObjNode = null;
            }

            return cache;
        }

        /// <summary>
        /// Returns the object node's drawing entity without caching; null without an object node.
        /// </summary>
        protected override Pelvira.DatabaseServices.McDbEntity GetObject_Core()
        {
            var objNode = ObjNode;
            if( objNode != null )
            {
                var value = objNode.GetObject( false );
                return value;
            }
            return null;
        }

        /// <summary>
        /// After the project node stores the entity, the object-node cache is reset, unregistering
        /// the main id only when no named node was given, so ObjNode picks up the new object node.
        /// Parked properties then move onto that node, and its linked properties are updated.
        /// </summary>
        protected override void SetObject_Core( Pelvira.DatabaseServices.McDbEntity pEnt, int iIdx, string insertionName, string namedNodeId)
        {
            Cache.PrjNode.SetObject( pEnt, iIdx, insertionName, namedNodeId );
            Cache.ResetObjNodeCache(namedNodeId == null);

            MoveTempStoragePropertiesFromPrjNodeToObjNode();
            var objNode = ObjNode;
            if( objNode != null )
            {
                objNode.UpdateLinkedProperties();
            }
        }

        /// <summary>
        /// A null or empty namedNodeId selects the entity's main project node, otherwise its named
        /// one. The result is resolved through the transaction like any other object node.
        /// </summary>
        protected override ArchNodeBase GetNodeOf_Core( Pelvira.DatabaseServices.McDbEntity dbEntity, string namedNodeId )
        {
            Pelvira.Projects.McObjNode objNode;
            if( string.IsNullOrEmpty( namedNodeId ) )
            {
                objNode = dbEntity.ProjectNode;
            }
            else
            {
                objNode = dbEntity.GetNamedProjectNode( namedNodeId );
            }
            return GetFromCashOrCreateActivated( objNode, Transaction );

        }


        /// <summary>
        /// Updates the entity's named project node from the entity itself.
        /// </summary>
        protected override void UpdateObject_Core( Pelvira.DatabaseServices.McDbEntity dbEntity, StoreyObjectNode mainObject, string namedNodeId )
        {
            var objNode = dbEntity.GetNamedProjectNode( namedNodeId );            
            objNode.UpdateObject( dbEntity, true );
        }

        /// <summary>
        /// The owner document is the document node of the first insertion; Guid.Empty when there is
        /// no project node or no insertion.
        /// </summary>
        protected override Guid GetOwnerDocumentId_Core()
        {
            var prjNode = Node;
            if( prjNode == null ) return Guid.Empty;
            var insertion = prjNode.FirstInsertion;
            if( insertion != null )
            {
                return insertion.DocumentNode;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Adds one requirement to the base check: the transaction cache must hold a project node,
        /// otherwise a message naming this Id is reported and the assertion fails.
        /// </summary>
        protected override bool AssertThatIsInTransaction( TransactionTypes transactionType )
        {
            var value = base.AssertThatIsInTransaction( transactionType );
            if( !value )
            {
                return false;
            }
            if( Cache.PrjNode == null )
            {
                ErrorManager.OutputMessage(String.Format("NodeRepository with ID={0} is in transaction but has no McPrjNode instance.", Id));
                return false;
            }
            return true;
        }

        #endregion Other

        #region Miscellaneous/Private
        /// <summary>
        /// Uses the cached parent when one is known. Otherwise it reads the project parent,
        /// activates it and caches the result. A parent of null is cached too, so it is not looked
        /// up again in this cache.
        /// </summary>
        private ArchNodeBase GetParentUsingCash()
        {
            ArchNodeBase parentNode = null;
            if( !Cache.GetParent( out parentNode ) )
            {
                Pelvira.Projects.McPrjNode parent = Cache.PrjNode.Parent;
                if( parent != null )
                {
                    parentNode = GetOrCreateActivatedFromCash( parent );
                }
                Cache.CacheParent( parentNode );
            }
            return parentNode;
        }

        /// <summary>
        /// Refuses, with a message, when this node is not the child's parent. Otherwise it erases
        /// the child's project node and drops the child's id from this node's cached child list.
        /// </summary>
        private void RemoveChild( McPrjNodeRepository childNode, bool eraseDrawingEntities )
        {
            if( childNode == null)
            {
                return;
            }
            if( childNode.GetFirstAncestor<ArchNodeBase>(HierarchyAscendStartsWith.Parent) != this.ArchNode )
            {
                ErrorManager.OutputMessage(
                    "Попытка удалить дочерний узел из родительского узла, который таковым не является." );
                return;
            }

            childNode.Cache.PrjNode.Erase( eraseDrawingEntities );
            Cache.UncacheChild( childNode.ArchNode );
        }

        /// <summary>
        /// Copies each object property with a non-null value, skipping those in SyncParent mode.
        /// When the source has no object node, these are its parked properties, read back under
        /// their short names.
        /// </summary>
        private void CopyObjProperties( McPrjNodeRepository fromRep, McPrjNodeRepository toRep )
        {
            foreach( var name in fromRep.GetObjPropertyNames() )
            {
                var syncMode = fromRep.GetObjPropertySyncMode( name );
                if( syncMode == Pelvira.Projects.McObjNode.PropertySyncType.SyncParent )
                {
                    continue;
                }
                object value = fromRep.GetObjProperty( name );
                if( value == null )
                {
                    continue;
                }
                toRep.SetObjProperty( name, value );
            }
        }

        /// <summary>
        /// For each parked property holding a value, the value is written to the object node under
        /// its short name and the parked entry is set to null; for example, TempPrjStorage_Height =
        /// 3000 becomes Height = 3000. The project node is taken from the object node rather than
        /// from Cache.PrjNode.
        /// </summary>
        private void MoveTempStoragePropertiesFromPrjNodeToObjNode()
        {
            var objNode = ObjNode;
            var prjNode = objNode.Parent.ContextParent;
            if( prjNode == null )
                return;
            foreach( var name in prjNode.ObjectProperties.GetNames() )
            {
                if( !name.StartsWith( TempPropertyNamePrefix ) )
                {
                    continue;
                }
                var propertyName = name.Remove( 0, TempPropertyNamePrefix.Length );
                var value = prjNode.ObjectProperties.GetValueEx( name, null );
                if( value != null)
                {
                    objNode.ObjectProperties[propertyName] = value;
                    prjNode.ObjectProperties[name] = null;
                }
            }
        }

        #endregion
    }
}
