/*
 * Groups node storages into a transaction: ActivateNode claims a storage for this transaction and
 * caches it as a main entry, RegisterNode adds entries that are not main, and lookups search this
 * cache and then each parent's cache. Write transactions outside AutoCAD open an undo point so
 * that Undo can roll changes back. On Dispose, a child transaction that was not undone merges its
 * entries and removals into its parent, then every main storage is deactivated with a flag saying
 * whether the work is kept. BeginWith either opens a fresh transaction holding one activated node
 * or nests a child under the transaction that already holds that node.
 */
namespace Pelvira.Architecture.Persistance
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Pelvira;
    using Pelvira.AplicationServices;
    using Pelvira.DatabaseServices;
    using Pelvira.Architecture.Tools;

    internal class NodeStorageTransaction: IDisposable
    {
        private const string _isDisposedErrorMessage = "An attempt to use a disposed transaction.";

        private readonly Guid _id;
        private readonly TransactionTypes _transactionType;
        private readonly string _transactionStartTrace;
        /// <summary>
        /// Set by the first ActivateNode call that passes the access-type check; after that,
        /// storages of any other runtime type are refused.
        /// </summary>
        private Type _nodeStorageType;
        /// <summary>
        /// Keyed by storage id. IsMain marks entries this transaction activated itself and must
        /// deactivate on Dispose; registered entries are only used for lookup.
        /// </summary>
        private readonly Dictionary<Guid, TransactionCacheItem> _cache = new();
        private readonly NodeStorageTransaction _parentTransaction;
        /// <summary>
        /// Ids removed here are kept so that UpdateFrom can also remove them from the parent.
        /// </summary>
        private readonly List<Guid> _unregisteredKeys = new();

        /// <summary>
        /// Null for transactions without Write, on AutoCAD, or when creating or starting the undo
        /// point threw.
        /// </summary>
        private McUndoPoint _undoPoint;

        private bool _isUndone;
        private bool _isDisposed;

        private NodeStorageTransaction(TransactionTypes transactionType)
        : this(transactionType, null)            
        {
        }

        private NodeStorageTransaction(TransactionTypes transactionType, NodeStorageTransaction parentTransaction)
        {
            _id = Guid.NewGuid();
            _transactionType = transactionType;
            _parentTransaction = parentTransaction;

            // A failure to create or start the undo point is swallowed, so a later Undo only marks
            // the transaction as undone.
            if (_transactionType.HasFlag(TransactionTypes.Write) &&
                McContext.PlatformID != Pelvira.PlatformID.AutoCAD)
            {
                try
                {
                    _undoPoint = new McUndoPoint();
                    _undoPoint.Start();
                }
                catch (Exception){}
            }
        }

        #region Public Members

        public Guid Id => _id;

        public TransactionTypes TransactionType => _transactionType;

        public bool IsDisposed => _isDisposed;

        /// <summary>
        /// Rolls back to the undo point, then disposes with _isUndone set, so the parent does not
        /// receive this transaction's entries and main storages are deactivated with false.
        /// </summary>
        public void Undo()
        {
            if (_isDisposed) return;

            if (_undoPoint != null)
                _undoPoint.Undo();

            _isUndone = true;
            Dispose();
        }

        public void Dispose()
        {
            if (_isDisposed) return;

            if (_undoPoint != null)
            {
                _undoPoint.Dispose();
                _undoPoint = null;
            }

            // The merge runs before the deactivation loop and before the cache is cleared, because
            // UpdateFrom reads this transaction's cache and removed keys.
            if (!_isUndone && _parentTransaction != null)
            {
                _parentTransaction.UpdateFrom(this);
            }

            foreach (var keyValuePair in _cache)
            {
                TransactionCacheItem item = keyValuePair.Value;
                // Passes true when the work is kept and false after Undo.
                if (item.IsMain)
                    item.NodeStorage.Deactivate(!_isUndone);
            }

            _isDisposed = true;
            _cache.Clear();
            _unregisteredKeys.Clear();
        }

        public bool ActivateNode(IModelObject node)
        {
            if (_isDisposed) return false;

            if (node is null) return false;

            // Model objects that are not architecture nodes have no storage to claim, so they
            // count as success.
            if (node is not ArchNodeBase archNode)
                return true;

            return ActivateNode(archNode.NodeStorage);
        }

        public bool ActivateNode(ArchNodeBase node)
        {
            if (_isDisposed) return false;

            if (node is null) return false;
            return ActivateNode(node.NodeStorage);
        }

        public bool ActivateNode(INodeStorage nodeStorage)
        {
            if (_isDisposed) return false;

            if (nodeStorage is null) return false;

            if (nodeStorage.Transaction == this) return true;

            // A storage held by another transaction of the same type still goes on to TryActivate,
            // which decides; one held under a different access type is refused with a message.
            if (nodeStorage.Transaction != null
                && nodeStorage.Transaction.TransactionType != this.TransactionType)
            {
                ErrorManager.OutputMessage("The transaction cannot activate an object that is already activated by " +
                    "a transaction of another access type.");
                return false;
            }

            // All storages in one transaction must share one runtime type. For example, once a
            // storage of type A is recorded, activating a storage of type B returns false.
            var nodeStorageType = nodeStorage.GetType();
            if (_nodeStorageType != null && nodeStorageType != _nodeStorageType)
            {
                ErrorManager.OutputMessage(
                    $"The transaction cannot activate nodes with different nodeStorage types. " +
                    $"Activated nodeStorage's type: {nodeStorageType}. " +
                    $"Transaction repositorie's type: {_nodeStorageType}.",
                    true);
                return false;
            }

            _nodeStorageType = nodeStorageType;
            // Only a successful TryActivate is cached, as a main entry, and it overwrites any
            // registered entry with the same id.
            bool result = nodeStorage.TryActivate(this);
            if (result)
                _cache[nodeStorage.Id] = new TransactionCacheItem(nodeStorage, true);

            return result;
        }

        public ArchNodeBase GetActivatedNodeOf(McDbEntity dbEntity, string namedNodeId)
        {
            if (dbEntity is null) return null;
            if (_cache.Values.Count == 0) return null;
            // The node is resolved through the storage of the first cached entry, so an activation
            // or registration must come before this call. The node is returned only if it can also
            // be activated here.
            var capturedNodes = _cache.Values.First();
            var node = capturedNodes.NodeStorage.GetNodeOf(dbEntity, namedNodeId);
            if (ActivateNode(node))
                return node;

            return null;
        }

        public ArchNodeBase GetActivatedNodeOf(McDbEntity dbEntity)
        {
            return GetActivatedNodeOf(dbEntity, String.Empty);
        }

        public ArchNodeBase GetActivatedNodeOf(McEntity entity, string namedNodeId)
        {
            if (entity is null) return null;
            return GetActivatedNodeOf(entity.DbEntity, namedNodeId);
        }

        public ArchNodeBase GetActivatedNodeOf(McEntity entity)
        {
            if (entity is null) return null;
            return GetActivatedNodeOf(entity.DbEntity, String.Empty);
        }

        public void RegisterNode(Guid id, INodeStorage nodeStorage)
        {
            if (_isDisposed) return;

            // Guid.Empty is ignored. An existing main entry with the same id is replaced by one
            // that is not main, so Dispose will no longer deactivate it.
            if (id != Guid.Empty)
            {
                _cache[id] = new TransactionCacheItem(nodeStorage, false);
            }
        }

        public void Unregister(Guid id)
        {
            if (_isDisposed) return;

            if (id != Guid.Empty)
            {
                _cache.Remove(id);
                // Recorded so that the removal reaches the parent when this transaction is merged.
                _unregisteredKeys.Add(id);
            }
        }

        public bool GetActivatedFromCache(Guid id, out ArchNodeBase resultNode)
        {
            if (_isDisposed)
            {
                resultNode = null;
                return false;
            }

            if (GetFromCache(id, out var resultNodeStorage))
            {
                // resultNode is set even when the activation below fails and false is returned.
                resultNode = resultNodeStorage.ArchNode;

                return resultNodeStorage.Transaction == this
                    ? true
                    : ActivateNode(resultNodeStorage);
            }

            resultNode = null;
            return false;
        }

        private bool GetFromCache(Guid id, out INodeStorage resultNodeStorage)
        {
            if (_cache.TryGetValue(id, out var transactionCacheItem))
            {
                resultNodeStorage = transactionCacheItem.NodeStorage;
                return true;
            }

            // Falls back up the parent chain, so a child sees the entries of every ancestor.
            if (_parentTransaction != null &&
                _parentTransaction.GetFromCache(id, out resultNodeStorage))
            {
                return true;
            }

            resultNodeStorage = null;
            return false;
        }

        public static NodeStorageTransaction Begin(TransactionTypes transactionType)
        {
            return new NodeStorageTransaction(transactionType);
        }

        /// <summary>
        /// Начинает транзакцию с правами ReadWrite на работу с заданным узлом.
        /// </summary>
        public static NodeStorageTransaction BeginWith(IModelObject node)
        {
            return BeginWith(node, TransactionTypes.ReadWrite);
        }

        public static NodeStorageTransaction BeginWith(IModelObject node, TransactionTypes transactionType)
        {
            if (node is null) return null;

            // Objects that are not architecture nodes get a plain transaction of the requested
            // type with nothing activated.
            if (node is not ArchNodeBase archNode)
                return new NodeStorageTransaction(transactionType);

            NodeStorageTransaction parentTransaction = archNode.NodeStorage.Transaction;
            if (parentTransaction != null)
            {
                var parentType = parentTransaction.TransactionType;

                // A child may not ask for Write under a parent without it. Otherwise the child
                // takes the parent's type rather than the requested one, and the node is not
                // activated in the child.
                if (transactionType.HasFlag(TransactionTypes.Write) &&
                    !parentType.HasFlag(TransactionTypes.Write))
                {
                    ErrorManager.OutputMessage("Cannot start a Write subtransaction in a ReadOnly transaction.");
                    return null;
                }

                return new NodeStorageTransaction(parentTransaction.TransactionType, parentTransaction);
            }

            var newTransaction = new NodeStorageTransaction(transactionType);
            if (newTransaction.ActivateNode(archNode))
                return newTransaction;

            // Disposing the unused transaction releases its undo point before null is returned.
            newTransaction.Dispose();
            return null;
        }

        public override string ToString()
        {
            if (_transactionStartTrace != null)
            {
                // The first line of the start trace, trimmed, is appended directly after the id
                // with no separator.
                string methodName = _transactionStartTrace.Split(new[] { Environment.NewLine }, 
                    StringSplitOptions.None)[0];
                methodName = methodName.Trim();
                return $"{_id}{methodName}";
            }

            return _id.ToString();
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Called from a child's Dispose. The child's removals are applied first, and each is
        /// recorded again here, so it moves one level further up when this transaction is disposed.
        /// </summary>
        public void UpdateFrom(NodeStorageTransaction transaction)
        {
            if (_isDisposed) return;

            if (transaction != null)
            {
                foreach (Guid key in transaction._unregisteredKeys)
                    this.Unregister(key);

                // Child entries are copied as not main unless this transaction already held that
                // id as main, so only the transaction that activated a storage deactivates it. For
                // example, a child's main entry for id X arrives here with IsMain false unless X
                // was already main here.
                foreach (var keyValuePair in transaction._cache)
                    this._cache[keyValuePair.Key] = new TransactionCacheItem(keyValuePair.Value.NodeStorage,
                        this._cache.TryGetValue(keyValuePair.Key, out var existingItem) && existingItem.IsMain);
            }
        }

        /// <summary>
        /// Immutable pair of a storage and whether the owning transaction activated that storage
        /// itself.
        /// </summary>
        private struct TransactionCacheItem
        {
            private INodeStorage _nodeStorage;
            private bool _isMain;

            public TransactionCacheItem(INodeStorage nodeStorage, bool isMain)
            {
                _nodeStorage = nodeStorage;
                _isMain = isMain;
            }

            public INodeStorage NodeStorage => _nodeStorage;

            public bool IsMain => _isMain;
        }
        #endregion
    }
}
