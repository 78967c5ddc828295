/*
 * Keeps a tree of architecture nodes entirely in memory, without reading or writing node data
 * through a drawing database. Each storage holds two name-to-value property dictionaries, its
 * child storages, a link to its parent, and named groups of storages indexed by node type.
 * Whenever a running transaction exists, every storage or node handed out by a lookup is first
 * passed to `Transaction.ActivateNode`. Links between storages and drawing entities are kept in a
 * nested `TransactionCache` whose static maps are indexed by transaction id. A cache falls back to
 * the cache that was current when it was created, and a cache's entries for its transaction are
 * dropped when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Brilelio.Interfaces;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.Units;

namespace Pelvira.Architecture.Persistance
{
   /// <summary>
   /// One node of the in-memory tree. The tree is formed by `_parentNodeStorage` pointing upward
   /// and `_childNodeStorages` pointing downward, and `Move_Core`, `Erase_Core`, `AddChild_Core`
   /// and `Copy_Core` keep the two directions consistent.
   /// </summary>
   internal class MemoryNodeStorage : NodeStorageBase
   {
      /// <summary>
      /// Null for the root. `RootNodeStorage` and `GetFirstAncestor_Core` walk upward along this
      /// field until they reach null.
      /// </summary>
      private MemoryNodeStorage _parentNodeStorage;

      /// <summary>
      /// The constructor creates both dictionaries, one for each storage type, so indexing by
      /// either `PropertyStorageType` value never throws.
      /// </summary>
      private readonly Dictionary<PropertyStorageType, Dictionary<string, object>> _properties = new Dictionary<PropertyStorageType, Dictionary<string, object>>();
      /// <summary>
      /// Children are kept in insertion order, and `Find`, `FindAll` and `GetChildren_Core` visit
      /// them in that order.
      /// </summary>
      private readonly List<MemoryNodeStorage> _childNodeStorages = new List<MemoryNodeStorage>();

      /// <summary>
      /// Each group holds storages rather than nodes. Each storage's current `ArchNode` is read
      /// only when the group is enumerated.
      /// </summary>
      private readonly Dictionary<Type, List<MemoryNodeStorage>> _groups = new Dictionary<Type, List<MemoryNodeStorage>>();

      /// <summary>
      /// Each storage gets a new random `Id`. `Get_Core` searches by this `Id`, and the cache maps
      /// use it as a key, so a copied storage is a distinct node.
      /// </summary>
      public MemoryNodeStorage()
      {
         _properties[PropertyStorageType.Prj] = new Dictionary<string, object>();
         _properties[PropertyStorageType.Obj] = new Dictionary<string, object>();

         Id = Guid.NewGuid();
      }

      /// <summary>
      /// Only records the parent. The caller must also add the new storage to the parent's
      /// `_childNodeStorages`, as `AddChild_Core` and `Copy_Core` do.
      /// </summary>
      public MemoryNodeStorage(MemoryNodeStorage parent)
         : this()
      {
         _parentNodeStorage = parent;
      }

      /// <summary>
      /// Null when the base class's cache is not a `TransactionCache`. Every reader checks for null
      /// and then returns null or does nothing.
      /// </summary>
      private TransactionCache Cache
      {
         get { return UntypedCache as TransactionCache; }
      }

      /// <summary>
      /// The new cache takes the current cache as its base. A lookup that misses in the new
      /// transaction's maps then continues into the outer transaction's maps.
      /// </summary>
      protected override ITransactionCache InitCache(NodeStorageTransaction transaction)
      {
         return new TransactionCache(transaction, Cache);
      }

      protected override string Name_Core { get; set; }

      protected override string NodeType_Core { get; set; }

      protected override bool IsDefault_Core
      {
         get { return false; }
      }

      public override ArchNodeBase ArchNode { get; set; }

      protected override ArchNodeBase LinkTo_Core { get; set; }

      /// <summary>
      /// The descriptor reads and writes this storage's live Prj dictionary, so it sees later
      /// changes rather than a snapshot.
      /// </summary>
      protected override IMcProperty GetPrjPropertyDescriptor_Core(string propertyName)
      {
         return new SimpleMcProperty(this, propertyName);
      }

      /// <summary>
      /// `ToArray` copies the keys, so a caller may set or remove properties while it enumerates
      /// the returned names without invalidating the enumeration.
      /// </summary>
      protected override IEnumerable<string> GetPrjPropertyNames_Core()
      {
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

      /// <summary>
      /// Sync modes are not stored. The call only reports a message through `ErrorManager`.
      /// </summary>
      protected override void SetObjPropertySyncMode_Core(string propertyName, McObjNode.PropertySyncType syncMode)
      {
         ErrorManager.OutputMessage("SetObjPropertySyncMode function is not implemented in " + GetType().Name, true);
      }

      /// <summary>
      /// Creates the child through the overridable `CreateNodeStorage`, binds it to the given node
      /// and appends it to this storage's children. Inside a transaction the child is activated
      /// before it is returned.
      /// </summary>
      protected override INodeStorage AddChild_Core(ArchNodeBase node)
      {
         MemoryNodeStorage childNodeStorage = CreateNodeStorage(this);
         childNodeStorage.ArchNode = node;
         _childNodeStorages.Add(childNodeStorage);

         if (Transaction != null)
            Transaction.ActivateNode(childNodeStorage);

         return childNodeStorage;
      }

      /// <summary>
      /// Builds a list, not a lazy sequence. Null entries are skipped. When a transaction exists, a
      /// child node is included only if `ActivateNode` returns true for it.
      /// </summary>
      protected override IEnumerable<T> GetChildren_Core<T>(bool bDeep)
      {
         var list = new List<T>();
         foreach (MemoryNodeStorage childNodeStorage in _childNodeStorages)
         {
            if (childNodeStorage == null)
               continue;

            var childNode = childNodeStorage.ArchNode as T;
            if (childNode != null)
            {
               if (Transaction != null)
               {
                  if (Transaction.ActivateNode(childNode))
                     list.Add(childNode);
               }
               else
               {
                  list.Add(childNode);
               }
            }

            // The deep walk adds the children of every child storage, including those whose node
            // is not a `T` or was rejected by activation. For example, an A child holding a B
            // grandchild still yields B when T is B.
            if (bDeep)
               list.AddRange(childNodeStorage.GetChildren<T>(bDeep));
         }
         return list;
      }

      /// <summary>
      /// The returned sequence is lazy, so nodes are activated only when a caller enumerates it.
      /// Storages whose node is not a `TNode` are filtered out, and a type with no stored group
      /// yields an empty sequence.
      /// </summary>
      protected override IEnumerable<TNode> GetGroup_Core<TNode>()
      {
         List<MemoryNodeStorage> nodeStorages;
         if (_groups.TryGetValue(typeof(TNode), out nodeStorages))
            return nodeStorages
               .Select(nodeStorage => nodeStorage.ArchNode)
               .OfType<TNode>()
               .Select(node =>
               {
                  if (Transaction != null)
                     Transaction.ActivateNode(node);
                  return node;
               });
         return Enumerable.Empty<TNode>();
      }

      /// <summary>
      /// Replaces any earlier group for `TNode`. `ToList` captures the storages immediately, and
      /// any node whose storage is not a `MemoryNodeStorage` is silently left out of the group.
      /// </summary>
      protected override void SetGroup_Core<TNode>(IEnumerable<TNode> groupNodes)
      {
         _groups[typeof(TNode)] = groupNodes.Select(node => node.NodeStorage).OfType<MemoryNodeStorage>().ToList();
      }

      /// <summary>
      /// Resolved through the transaction cache chain. Without a cache the result is null.
      /// </summary>
      protected override McDbEntity GetObject_Core()
      {
         var nativeCache = Cache;
         if (nativeCache == null)
            return null;
         return nativeCache.GetDbEntityOf(this);
      }

      /// <summary>
      /// Only `dbEntity` and `namedNodeId` are used. Without a cache nothing is recorded, and a
      /// later `GetObject_Core` then returns null.
      /// </summary>
      protected override void SetObject_Core(McDbEntity dbEntity, int iIdx, string insertionName, string namedNodeId)
      {
         var nativeCache = Cache;
         if (nativeCache != null)
            nativeCache.SetNode(dbEntity, this, namedNodeId);
      }

      /// <summary>
      /// Passes null to the adapter when the node is not a `SyncedObjectNodeBase`.
      /// </summary>
      protected override void UpdateObject_Core(McDbEntity dbEntity, ProductNodeBase mainProduct, string namedNodeId)
      {
         ArchitectureProjectAdapter.UpdateObjectCore(ArchNode as SyncedObjectNodeBase, mainProduct, dbEntity);
      }

      protected override ArchNodeBase GetNodeOf_Core(McDbEntity dbEntity, string namedNodeId)
      {
         var nativeCache = Cache;
         if (nativeCache == null)
            return null;
         return nativeCache.GetNodeOf(dbEntity, namedNodeId);
      }

      /// <summary>
      /// A shallow check only asks this storage. A deep check returns true on the first descendant
      /// found with an entity, searching depth-first in child order.
      /// </summary>
      protected override bool HasAnyDbEntity_Core(bool bDeep)
      {
         McDbEntity dbEntity = GetDbEntity();
         if (dbEntity != null)
            return true;

         if (!bDeep)
            return false;

         foreach (MemoryNodeStorage nodeStorage in ChildNodeStorages)
         {
            bool bHasAnyDbEntity = nodeStorage.HasAnyDbEntity(true);
            if (bHasAnyDbEntity)
               return true;
         }

         return false;
      }

      /// <summary>
      /// Not stored per node: the result is always the current active document's id, or
      /// `Guid.Empty` when no document is active.
      /// </summary>
      protected override Guid GetOwnerDocumentId_Core()
      {
         var doc = McDocument.ActiveDocument;
         if (doc != null)
            return doc.ID.ToGuid();
         return Guid.Empty;
      }

      /// <summary>
      /// The cast throws `InvalidCastException` if the target parent is not a `MemoryNodeStorage`.
      /// The copy receives the name, the link target, all properties, the groups and recursively
      /// copied children, plus a new node built by reflection.
      /// </summary>
      protected override ArchNodeBase Copy_Core(INodeStorage newParentNodeStorage)
      {
         var memoryParentNodeStorage = (MemoryNodeStorage) newParentNodeStorage;

         MemoryNodeStorage copiedNodeStorage = CreateNodeStorage(memoryParentNodeStorage);
         // The copy is attached to the new parent before its contents are filled in.
         memoryParentNodeStorage._childNodeStorages.Add(copiedNodeStorage);
         copiedNodeStorage.Name_Core = Name_Core;
         copiedNodeStorage.LinkTo_Core = LinkTo_Core;

         // Each child is copied under the new storage through the base `CopyNode`, so whole
         // subtrees are duplicated.
         foreach (MemoryNodeStorage childNodeStorage in _childNodeStorages)
            childNodeStorage.CopyNode(copiedNodeStorage);

         // Property values are copied by reference, so a mutable value object ends up shared
         // between the original and the copy.
         foreach (var propertyStorage in _properties)
            CopyPropertiesTo(copiedNodeStorage, propertyStorage.Key);

         // Each group list is new, but it still contains the original member storages, not their
         // copies.
         foreach (var pair in _groups)
            copiedNodeStorage._groups[pair.Key] = pair.Value.ToList();

         // When the node type has no constructor taking an `INodeStorage`, the copy is already
         // attached to the parent, and the exception propagates from here.
         ArchNodeBase node = CreateArchNode(copiedNodeStorage);
         if (node != null)
         {
            copiedNodeStorage.ArchNode = node;
            if (Transaction != null)
               Transaction.ActivateNode(copiedNodeStorage);
         }
         else
         {
            throw new ApplicationException("Constructor not found");
         }

         return node;
      }

      /// <summary>
      /// Moves this storage and its whole subtree, because children stay attached to this storage.
      /// The old parent's list loses this entry and the new parent's list gains it at the end.
      /// </summary>
      protected override void Move_Core(INodeStorage newParentNodeStorage)
      {
         var memoryParentNodeStorage = (MemoryNodeStorage) newParentNodeStorage;
         MemoryNodeStorage memoryPrevParentNodeStorage = _parentNodeStorage;
         if (memoryPrevParentNodeStorage != null)
            memoryPrevParentNodeStorage._childNodeStorages.Remove(this);

         _parentNodeStorage = memoryParentNodeStorage;
         _parentNodeStorage._childNodeStorages.Add(this);
      }

      /// <summary>
      /// With `bEraseDrawingEntities` false, only this storage is detached from its parent.
      /// Descendants stay linked under it, and drawing entities are left untouched.
      /// </summary>
      protected override void Erase_Core(bool bEraseDrawingEntities)
      {
         if (bEraseDrawingEntities)
         {
            // The snapshot is required because each child's `Erase_Core` calls `RemoveChild` on
            // this storage, which changes `_childNodeStorages` during the loop.
            foreach (MemoryNodeStorage childNodeStorage in ChildNodeStorages.ToArray())
               childNodeStorage.Erase(true);

            McDbEntity dbEntity = GetDbEntity();
            if (dbEntity != null)
               dbEntity.Erase();            
         }

         if (_parentNodeStorage != null)
            _parentNodeStorage.RemoveChild(this);
      }

      protected override TNode Get_Core<TNode>(Guid id)
      {
         // Searches the whole tree from the root, not just this subtree. The result is null when
         // no id matches or when the matching node is not a `TNode`.
         var nodeStorage = RootNodeStorage.Find(n => n.Id == id);
         if (nodeStorage != null)
         {
            if (Transaction != null)
               Transaction.ActivateNode(nodeStorage);
            return nodeStorage.ArchNode as TNode;
         }

         return default(TNode);
      }

      /// <summary>
      /// `Self` lets this node itself match, while `Parent` starts the search one level up. Any
      /// other start value throws.
      /// </summary>
      protected override T GetFirstAncestor_Core<T>(HierarchyAscendStartsWith parent)
      {
         MemoryNodeStorage nodeStorage;
         switch (parent)
         {
            case HierarchyAscendStartsWith.Self:
               nodeStorage = this;
               break;
            case HierarchyAscendStartsWith.Parent:
               nodeStorage = _parentNodeStorage;
               break;
            default:
               throw new NotImplementedException();
         }


         // For example, with nodes Wall inside Floor inside Building, asking from Wall for a
         // Building-typed ancestor with `Parent` checks Floor and then Building. An ancestor
         // storage with a null node never matches and is passed over.
         while (nodeStorage != null && !(nodeStorage.ArchNode is T))
            nodeStorage = nodeStorage._parentNodeStorage;
         if (nodeStorage != null)
         {
            if (Transaction != null)
               Transaction.ActivateNode(nodeStorage);
            return (T) nodeStorage.ArchNode;
         }

         return default(T);
      }

      /// <summary>
      /// Collects every storage in the tree whose `LinkTo` equals this node, using `object.Equals`,
      /// so two nulls also count as a match. The tree walk runs eagerly, while activation is lazy
      /// and runs during enumeration.
      /// </summary>
      protected override IEnumerable<TNode> GetLinks_Core<TNode>()
      {
         return RootNodeStorage.FindAll(nodeStorage => Equals(nodeStorage.LinkTo, ArchNode))
            .Select(nodeStorage => nodeStorage.ArchNode)
            .OfType<TNode>()
            .Select(node =>
            {
               if (Transaction != null)
                  Transaction.ActivateNode(node);
               return node;
            });
      }


      /// <summary>
      /// Activates every child whenever it is read, then hands back the live list rather than a
      /// copy.
      /// </summary>
      private IEnumerable<MemoryNodeStorage> ChildNodeStorages
      {
         get
         {
            _childNodeStorages.ForEach(nodeStorage =>
            {
               if (Transaction != null)
                  Transaction.ActivateNode(nodeStorage);
            });
            return _childNodeStorages;
         }
      }

      /// <summary>
      /// Follows parent links to the top. A storage without a parent is its own root.
      /// </summary>
      private MemoryNodeStorage RootNodeStorage
      {
         get
         {
            MemoryNodeStorage nodeStorage = this;
            for (; nodeStorage._parentNodeStorage != null; nodeStorage = nodeStorage._parentNodeStorage)
            {
            }

            if (Transaction != null)
               Transaction.ActivateNode(nodeStorage);

            return nodeStorage;
         }
      }

      /// <summary>
      /// Depth-first pre-order search that collects every match, starting with this storage. Unlike
      /// `Find`, it activates nothing.
      /// </summary>
      private IEnumerable<MemoryNodeStorage> FindAll(Predicate<MemoryNodeStorage> predicate)
      {
         var list = new List<MemoryNodeStorage>();
         if (predicate(this))
            list.Add(this);

         foreach (MemoryNodeStorage nodeStorage in _childNodeStorages)
            list.AddRange(nodeStorage.FindAll(predicate));

         return list;
      }

      /// <summary>
      /// Pre-order search that stops at the first match. Because `Select` is lazy, only the
      /// children visited before the match are activated.
      /// </summary>
      private MemoryNodeStorage Find(Predicate<MemoryNodeStorage> predicate)
      {
         if (predicate(this))
            return this;

         return _childNodeStorages.Select(nodeStorage =>
            {
               if (Transaction != null)
                  Transaction.ActivateNode(nodeStorage);
               return nodeStorage.Find(predicate);
            })
            .FirstOrDefault(nodeStorage => nodeStorage != null);
      }

      /// <summary>
      /// Overwrites values that have the same name in the target and keeps the target's other
      /// names.
      /// </summary>
      private void CopyPropertiesTo(MemoryNodeStorage nodeStorage, PropertyStorageType propertyStorageType)
      {
         foreach (var pair in _properties[propertyStorageType])
            nodeStorage._properties[propertyStorageType][pair.Key] = pair.Value;
      }

      /// <summary>
      /// A missing name and a stored null both read as null.
      /// </summary>
      private object GetPropertyBase(string propertyName, PropertyStorageType storageType)
      {
         if (!_properties[storageType].ContainsKey(propertyName))
            return null;

         return _properties[storageType][propertyName];
      }

      /// <summary>
      /// Assigning null removes the name, so it disappears from the property-name lists instead of
      /// being listed with a null value.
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

      private void RemoveChild(MemoryNodeStorage childNodeStorage)
      {
         _childNodeStorages.Remove(childNodeStorage);
      }

      /// <summary>
      /// Factory hook that `AddChild_Core` and `Copy_Core` use, so a subclass can create children
      /// of its own storage type.
      /// </summary>
      protected virtual MemoryNodeStorage CreateNodeStorage(MemoryNodeStorage parentNodeStorage)
      {
         return new MemoryNodeStorage(parentNodeStorage);
      }

      /// <summary>
      /// Uses the runtime type of this storage's node. When the node has no public constructor with
      /// a single `INodeStorage` parameter, the method returns null.
      /// </summary>
      protected virtual ArchNodeBase CreateArchNode(INodeStorage nodeStorage)
      {
         ConstructorInfo ci = ArchNode.GetType().GetConstructor(new[] { typeof(INodeStorage) });

         if (ci != null)
            return (ArchNodeBase) ci.Invoke(new object[] { nodeStorage });
         return null;
      }

      /// <summary>
      /// Keeps two-way maps between node storages and drawing entities, grouped by transaction id.
      /// The static maps are shared by every cache instance, and `_baseCache` links each cache to
      /// the outer one.
      /// </summary>
      private class TransactionCache : ITransactionCache, IDisposable
      {
         /// <summary>
         /// Сопоставления соответсвия кешей нод контекстам.
         /// </summary>
         private static Dictionary<Guid, Dictionary<ComplexGuid, MapItem>> g_DbEntityToNodeMap =
            new Dictionary<Guid, Dictionary<ComplexGuid, MapItem>>();

         /// <summary>
         /// Сопоставления соответсвия кешей автокадных неймедНод и неймедНод контекстам.
         /// </summary>
         private static Dictionary<Guid, Dictionary<Guid, McDbEntity>> g_NodeToDbEntityMap =
            new Dictionary<Guid, Dictionary<Guid, McDbEntity>>();

         /// <summary>
         /// Its `Id` selects this cache's entries in both static maps.
         /// </summary>
         private readonly NodeStorageTransaction _transaction;

         /// <summary>
         /// Null for a cache created without a base. Lookups that miss stop there.
         /// </summary>
         private readonly TransactionCache _baseCache;

         public TransactionCache(NodeStorageTransaction transaction, TransactionCache baseCache)
            : this(transaction)
         {
            _baseCache = baseCache;
         }

         public TransactionCache(NodeStorageTransaction transaction)
         {
            _transaction = transaction;
         }

         /// <summary>
         /// When this transaction has no map, or the storage is missing from it, the lookup retries
         /// in the base cache. It continues along the chain until a match is found or no base
         /// remains.
         /// </summary>
         public McDbEntity GetDbEntityOf(MemoryNodeStorage nodeStorage)
         {
            Dictionary<Guid, McDbEntity> nodeToDbEntityMap;
            McDbEntity dbEntity = null;
            if (g_NodeToDbEntityMap.TryGetValue(Transaction.Id, out nodeToDbEntityMap) && !nodeToDbEntityMap.TryGetValue(nodeStorage.Id, out dbEntity))
               dbEntity = null;

            if (_baseCache != null && dbEntity == null)
                // Если не нашли ноду в конкретном контексте, то поищем ее в базовой транзакции, если она есть
               return _baseCache.GetDbEntityOf(nodeStorage);

            return dbEntity;
         }

         /// <summary>
         /// The lookup is keyed by both the entity and `namedNodeId`. An entry whose item, storage
         /// or node is null is reported and then treated as a miss, which falls back to the base
         /// cache.
         /// </summary>
         public ArchNodeBase GetNodeOf(McDbEntity dbEntity, string namedNodeId)
         {
            if (dbEntity == null)
                return null;

            ArchNodeBase archNode = null;

            // Достанем кеш отображения для нашей транзакции
            Guid transactionId = Transaction.Id;

            Dictionary<ComplexGuid, MapItem> dbEntityToNodeMap;
            if (g_DbEntityToNodeMap.TryGetValue(transactionId, out dbEntityToNodeMap))
            {
               if (dbEntityToNodeMap != null)
               {
                  // Теперь достанем ноду
                  Guid dbEntityId = dbEntity.ID.ToGuid();
                  // For example, entity E stored with `namedNodeId` values "a" and "b" gives two
                  // separate keys, so one entity can map to two storages.
                  var mapKey = new ComplexGuid(dbEntityId, namedNodeId);

                  MapItem mapItem;
                  if (dbEntityToNodeMap.TryGetValue(mapKey, out mapItem))
                  {
                     if (mapItem != null)
                     {
                        var nodeStorage = mapItem.NodeStorage;
                        if (nodeStorage != null)
                        {
                           archNode = nodeStorage.ArchNode;
                           if (archNode == null)
                              ErrorManager.OutputMessage(string.Format("NodeStorage {0} has map from DbEntity with ID={1} to node storage with ID={2} with namedNodeId = {3} that has no {4} associated.",
                               typeof (MemoryNodeStorage), dbEntityId, nodeStorage.Id, namedNodeId, typeof (ArchNodeBase).Name), true);
                        }
                        else
                        {
                           ErrorManager.OutputMessage(string.Format("NodeStorage {0} has map from DbEntity with ID={1} to null node storage with namedNodeId = {2}.",
                            typeof (MemoryNodeStorage), dbEntityId, namedNodeId), true);
                        }
                     }
                     else
                     {
                        ErrorManager.OutputMessage(string.Format("NodeStorage {0} has map from DbEntity with ID={1} to null node storage with namedNodeId = {2}.", 
                            typeof(MemoryNodeStorage), dbEntityId, namedNodeId), true);
                     }
                  }
               }
               else
               {
                  ErrorManager.OutputMessage(string.Format("NodeStorage {0} has map from Transaction with ID={1} to null node storage collection.",
                        typeof(MemoryNodeStorage), transactionId), true);
               }
            }

            if (archNode == null && _baseCache != null)
               // Если не нашли ноду в конкретном контексте, то поищем ее в базовой транзакции, если она есть
               archNode = _baseCache.GetNodeOf(dbEntity, namedNodeId);

            return archNode;
         }

         /// <summary>
         /// Needs a non-null entity, a non-null storage and a running transaction. Any failed check
         /// only outputs a message and records nothing.
         /// </summary>
         public void SetNode(McDbEntity dbEntity, MemoryNodeStorage nodeStorage, string namedNodeId)
         {
            if (dbEntity == null)
            {
               ErrorManager.OutputMessage(string.Format("Setting null dbEntity to a node storage is not implemented in {0}.", GetType().Name), true);
               return;
            }

            if (nodeStorage == null)
            {
               ErrorManager.OutputMessage(string.Format("Setting dbEntity to a null node storage is not implemented in {0}.", GetType().Name), true);
               return;            
            }

            if (Transaction == null)
            {
               ErrorManager.OutputMessage(string.Format("Setting dbEntity to a node storage without a running transaction in {0}.", GetType().Name), true);
               return;
            }

            // Обновим кеш нода -> дбАнтити
            Dictionary<Guid, McDbEntity> nodeToDbEntityMap;

            Guid transactionId = Transaction.Id;
            if (!g_NodeToDbEntityMap.TryGetValue(transactionId, out nodeToDbEntityMap))
            {
               nodeToDbEntityMap = new Dictionary<Guid, McDbEntity>();
               g_NodeToDbEntityMap[transactionId] = nodeToDbEntityMap;
            }

            // A later call for the same storage in the same transaction replaces the entity it
            // maps to.
            nodeToDbEntityMap[nodeStorage.Id] = dbEntity;

            // Обновим кеш дбАнтити -> нода
            Dictionary<ComplexGuid, MapItem> dbEntityToNodeMap;
            if (!g_DbEntityToNodeMap.TryGetValue(transactionId, out dbEntityToNodeMap))
            {
               dbEntityToNodeMap = new Dictionary<ComplexGuid, MapItem>();
               g_DbEntityToNodeMap[transactionId] = dbEntityToNodeMap;
            }

            var dbEntityId = dbEntity.ID.ToGuid();
            var mapKey = new ComplexGuid(dbEntityId, namedNodeId);
            // A later call for the same entity and `namedNodeId` replaces the storage it maps to.
            // Each direction is overwritten independently.
            dbEntityToNodeMap[mapKey] = new MapItem(dbEntity, nodeStorage);
         }

         public NodeStorageTransaction Transaction
         {
            get { return _transaction; }
         }

         /// <summary>
         /// Moves the other cache's entity-to-node entries under this cache's transaction by
         /// calling `SetNode` for each one, passing the key's `ContextId` as the named node id. The
         /// other transaction's node-to-entity map is left in place, and nothing happens if the
         /// other cache is not a `TransactionCache`.
         /// </summary>
         public void UpdateFrom(ITransactionCache transactionCache)
         {
            var nativeCache = transactionCache as TransactionCache;
            if (nativeCache == null)
               return;

            Dictionary<ComplexGuid, MapItem> nodes;

            Guid transactionId = transactionCache.Transaction.Id;
            if (g_DbEntityToNodeMap.TryGetValue(transactionId, out nodes))
            {
               // Удалим нужный контекст, чтобы долго не тормозил.
               g_DbEntityToNodeMap.Remove(transactionId);

               // После commit нужно заново настроить отображение, ибо старый кеш будет потерян после commit.
               foreach (var pair in nodes)
                  SetNode(pair.Value.DbEntity, pair.Value.NodeStorage, pair.Key.ContextId);
            }
         }

         /// <summary>
         /// Drops both maps for this transaction, so every entity link made in it is lost unless
         /// `UpdateFrom` has already copied it.
         /// </summary>
         public void Dispose()
         {
            NodeStorageTransaction transaction = Transaction;
            if (transaction != null)
            {
                // При окончании транзакции – это можно считать чисткой контекста.
               Guid transactionId = transaction.Id;
               g_DbEntityToNodeMap.Remove(transactionId);
               g_NodeToDbEntityMap.Remove(transactionId);
            }
         }

         /// <summary>
         /// Объект, объединяющий DbEntity и NodeStorage.
         /// </summary>
         private class MapItem
         {
            /// <summary>
            /// The entity is kept alongside the storage, so `UpdateFrom` can replay the pair
            /// through `SetNode`.
            /// </summary>
            public readonly McDbEntity DbEntity;

            public readonly MemoryNodeStorage NodeStorage;

            public MapItem(McDbEntity dbEntity, MemoryNodeStorage nodeStorage)
            {
               DbEntity = dbEntity;
               NodeStorage = nodeStorage;
            }
         }
      }

      /// <summary>
      /// Property descriptor for one name in a storage's Prj dictionary. It ignores the component
      /// argument and works on the owning storage directly.
      /// </summary>
      private class SimpleMcProperty : PropertyDescriptor, IMcProperty
      {
         private readonly MemoryNodeStorage _nodeStorage;
         private readonly string _propertyName;

         /// <summary>
         /// Passing null as the attributes gives a descriptor with no attributes. A null storage or
         /// name throws here rather than on first use.
         /// </summary>
         public SimpleMcProperty(MemoryNodeStorage nodeStorage, string propertyName)
            : base(propertyName, null)
         {
            if (nodeStorage == null)
               throw new ArgumentNullException("nodeStorage");
            if (propertyName == null)
               throw new ArgumentNullException("propertyName");

            _nodeStorage = nodeStorage;
            _propertyName = propertyName;
         }

         public object GetValue()
         {
            // Reads the Prj dictionary like GetPrjProperty, so a missing name returns null.
            return _nodeStorage.GetPropertyBase(_propertyName, PropertyStorageType.Prj);
         }

         public override object GetValue(object component)
         {
            return GetValue();
         }

         /// <summary>
         /// Writes to the dictionary directly, so assigning null stores a null entry under the name
         /// instead of removing it as `SetPrjProperty` does.
         /// </summary>
         public void SetValue(object val)
         {
            _nodeStorage._properties[PropertyStorageType.Prj][_propertyName] = val;
         }

         public override void SetValue(object component, object val)
         {
            SetValue(val);
         }

         /// <summary>
         /// No component type, converter or property type is declared, so callers get null for
         /// each.
         /// </summary>
         public override Type ComponentType
         {
            get { return null; }
         }

         public override TypeConverter Converter
         {
            get { return null; }
         }

         /// <summary>
         /// These auto-properties have private setters that are never called in this class, so they
         /// stay null.
         /// </summary>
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
         /// Attributes are discarded, so the descriptor never gains any after construction.
         /// </summary>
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

         /// <summary>
         /// Always false, so the value is never reported as needing serialization.
         /// </summary>
         public override bool ShouldSerializeValue(object component)
         {
            return false;
         }
      }

      /// <summary>
      /// Selects which of the two property dictionaries a call uses.
      /// </summary>
      private enum PropertyStorageType
      {
         Prj, //проектные свойства
         Obj //объектные свойства
      }
   }
}
