namespace Pelvira.Architecture.Persistance
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Pelvira.Architecture.Tools;
    using Pelvira.DatabaseServices;

    /// <summary>
    /// Представляет транзакцию, в рамках которой производится работа с репозиториями.
    /// </summary>
    internal class RepositoryTransaction : IDisposable
    {
        #region Private fields

        /// <summary>
        /// Disposal makes every public member return early or report false, so this message text is
        /// never raised here.
        /// </summary>
        private const string _isDisposedErrorMessage = "An attempt to use a disposed transaction.";

        private readonly Guid _id;
        private readonly TransactionTypes _transactionType;
        private Type _repositoryType;
        /// <summary>
        /// Set only through BeginWith on an object already held by a transaction; on Dispose
        /// without Undo this parent absorbs the child's cache and unregistered keys.
        /// </summary>
        private readonly RepositoryTransaction _parentTransaction;
        /// <summary>
        /// Null for read-only transactions and when creating or starting the undo point threw; Undo
        /// then only marks the transaction undone.
        /// </summary>
        private McUndoPoint _undoPoint;
        private bool _isUndone;
        private bool _isDisposed;

        #endregion

        #region Constructors

        private RepositoryTransaction()
            : this(TransactionTypes.ReadWrite)
        {
        }

        private RepositoryTransaction(TransactionTypes transactionType)
            : this(transactionType, null)
        {
        }

        /// <summary>
        /// Keyed by repository id. Entries with IsMain set were activated by this transaction and
        /// are deactivated on Dispose; entries added by RegisterNode are only looked up.
        /// </summary>
        private readonly Dictionary<Guid, TransactionCacheItem> _cash = new Dictionary<Guid, TransactionCacheItem>();
        /// <summary>
        /// Ids removed here that a parent may still hold; UpdateFrom replays them on the parent so
        /// the child's removal is not lost on merge.
        /// </summary>
        private readonly List<Guid> _unregisteredKeys = new List<Guid>();

        private RepositoryTransaction(TransactionTypes transactionType, RepositoryTransaction parentTransaction)
        {
            _id = Guid.NewGuid();
            _transactionType = transactionType;
            _parentTransaction = parentTransaction;
            // Only write-capable transactions get an undo point. Failure to open one is swallowed,
            // so a write transaction may run with no undo support.
            if (_transactionType.HasEnumFlags(TransactionTypes.Write))
            {
                try
                {
                    _undoPoint = new McUndoPoint();
                    _undoPoint.Start();
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns ID of a transaction.
        /// </summary>
        public Guid Id { get { return _id; } }

        /// <summary>
        /// Returns a transaction access type.
        /// </summary>
        public TransactionTypes TransactionType { get { return _transactionType; } }

        /// <summary>
        /// Shows if a transaction is already disposed.
        /// </summary>
        public bool IsDisposed { get { return _isDisposed; } }

        #endregion

        #region IDisposable Members and Undo()

        /// <summary>
        /// Rolls back through the undo point, then disposes with _isUndone set, so the parent gets
        /// no merge and repositories are deactivated with false.
        /// </summary>
        public void Undo()
        {
            if (_isDisposed)
                return;

            if (_undoPoint != null)
                _undoPoint.Undo();

            _isUndone = true;
            Dispose();
        }

        /// <summary>
        /// Order matters: the undo point is closed first, the cache is merged into the parent while
        /// still filled, repositories are deactivated, and only then is the cache cleared. Repeated
        /// calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;

            if (_undoPoint != null)
            {
                _undoPoint.Dispose();
                _undoPoint = null;
            }

            // An undone child must not hand its cache to the parent, or the parent would resolve
            // nodes whose changes were rolled back.
            if (!_isUndone && _parentTransaction != null)
                _parentTransaction.UpdateFrom(this);

            foreach (var pair in _cash)
            {
                var item = pair.Value;
                // Only repositories this transaction activated are deactivated; the argument is
                // true unless the transaction was undone.
                if (item.IsMain)
                    item.Repository.Deactivate(!_isUndone);
            }

            _isDisposed = true;
            _cash.Clear();
            _unregisteredKeys.Clear();
        }

        #endregion IDisposable Members and Undo()

        #region Methods

        /// <summary>
        /// Пытаемся получить доступ к узлу, репозиторию узла которого еще не активирован.
        /// Метод пытается активировать репозиторий указанного узла.
        /// </summary>
        /// <returns>true, в случае если репозиторий узла был активирован или уже был активирован.
        /// Иначе метод возвращает false.
        /// </returns>
        public bool ActivateNode(IArchNode node)
        {
            if (_isDisposed)
                return false;

            if (node == null)
                return false;

            var nodeBase = node as ArchNodeBase;
            // Nodes that are not ArchNodeBase have no repository to activate and count as
            // accessible.
            if (nodeBase == null)
                return true;

            return ActivateNode(nodeBase);
        }

        /// <summary>
        /// Пытаемся получить доступ к репозиторию, репозиторию узла которого еще не активирован.
        /// Метод пытается активировать указанный репозиторий.
        /// </summary>
        /// <returns>true, в случае если репозиторий был активирован или уже был активирован.
        /// Иначе метод возвращает false.
        /// </returns>
        public bool ActivateNode(ArchNodeBase node)
        {
            if (_isDisposed)
                return false;

            return node != null && ActivateNode(node.NodeRepository);
        }

        /// <summary>
        /// Пытаемся получить доступ к репозиторию, репозиторий которого еще не активирован.
        /// Метод пытается активировать указанный репозиторий.
        /// </summary>
        /// <returns>true, в случае если репозиторий был активирован или уже был активирован.
        /// Иначе метод возвращает false.
        /// </returns>
        public bool ActivateNode(IHierarchycalRepository node)
        {
            if (_isDisposed)
                return false;

            if (node == null)
                return false;

            // Already held by this transaction: no type checks and no duplicate cache entry.
            if (node.Transaction == this)
                return true;

            // A repository held by another transaction can be shared only if both have the same
            // access type, e.g. a read-only one is refused to a read-write transaction.
            if (node.Transaction != null && node.Transaction.TransactionType != TransactionType)
            {
                ErrorManager.OutputMessage("The transaction cannot activate an object that is already activated by a transaction of another access type.");
                return false;
            }

            Type t = node.GetType();
            // The first repository activated fixes the repository type for the transaction's whole
            // life, even if that activation then fails.
            if (_repositoryType != null && t != _repositoryType)
            {
                ErrorManager.OutputMessage(string.Format("The transaction cannot activate nodes with different repository types. Activated repositorie's type: {0}. Transaction repositorie's type: {1}.",
                    t, _repositoryType), withDebugFail: true);
                return false;
            }

            _repositoryType = t;
            var result = node.TryActivate(this);
            if(result)
            {
                // Cached only after TryActivate succeeds, so a refused repository is never
                // deactivated by this transaction.
                _cash[node.Id] = new TransactionCacheItem(node, isMain: true);
            }

            return result;
        }
        
        public ArchNodeBase GetActivatedNodeOf(McDbEntity dbEntity, string namedNodeId)
        {
            if (dbEntity == null)
                return null;

            // With nothing activated there is no repository to resolve the entity through.
            if (!_cash.Values.Any())
                return null;

            // Any cached repository serves, since ActivateNode keeps every activated repository of
            // one type.
            var item = _cash.Values.First(); // any item
            var node = item.Repository.GetNodeOf(dbEntity, namedNodeId);

            return ActivateNode(node) ? node : null;
        }

        public ArchNodeBase GetActivatedNodeOf(McDbEntity dbEntity)
        {
            return GetActivatedNodeOf(dbEntity, string.Empty);
        }

        public ArchNodeBase GetActivatedNodeOf(McEntity entity, string namedNodeId)
        {
            if (entity == null)
                return null;

            return GetActivatedNodeOf(entity.DbEntity, namedNodeId);
        }

        public ArchNodeBase GetActivatedNodeOf(McEntity entity)
        {
            if (entity == null)
                return null;

            return GetActivatedNodeOf(entity.DbEntity, string.Empty);
        }

        public void RegisterNode(Guid id, IHierarchycalRepository node)
        {
            if (_isDisposed)
                return;
            
            // Guid.Empty is never cached, so it can never be found through GetFromCash.
            if (id != Guid.Empty)
            {
                _cash[id] = new TransactionCacheItem(node, isMain: false);
            }
        }

        /// <summary>
        /// Метод удаляет репозиторий из кэша.
        /// После обращения данного метода к заданному идентификатору, репозиторий будет
        /// гарантированно активирован из базы в случае обращения к транзакции по этому идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор, репозиторий по которому надо удалить из кэша.</param>
        public void Unregister(Guid id)
        {
            if (_isDisposed)
                return;

            if (id != Guid.Empty)
            {
                _cash.Remove(id);

                // в случае если данный узел был добавлен в кэш текущей транзакции, то
                // надо занести его идентификатор в список удаленных идентификаторов транзакции,
                // так как по умолчанию данный узел может быть найден среди кэша родительской транзакции
                // (в случае если он был найден только в текущей транзакции, метод _cash.Remove(id)
                // наверняка удалит запись сразу же)
                _unregisteredKeys.Add(id);
            }
        }

        /// <summary>
        /// Пытаемся получить доступ к узлу. Для этого сначала проверяем наличие репозитория
        /// соответствующего узла в кэше транзакции и её родительских транзакций.
        /// </summary>
        /// <param name="result">Найденный в кэше узел.</param>
        /// <returns>true, в случае если узел был найден в кэше, его репозиторий был активирован или уже был активирован.
        /// Иначе метод возвращает false.
        /// </returns>
        public bool GetActivatedFromCash(Guid id, out ArchNodeBase result)
        {
            if (_isDisposed)
            {
                result = null;
                return false;
            }

            IHierarchycalRepository repository;
            if (GetFromCash(id, out repository))
            {
                result = repository.ArchNode;

                // Found in a parent's cache but held elsewhere: activation is tried again and
                // fails on type or access conflicts.
                return repository.Transaction == this || ActivateNode(repository);
            }
            result = null;
            return false;
        }

        private bool GetFromCash(Guid id, out IHierarchycalRepository result)
        {
            TransactionCacheItem item;
            // The local cache wins over the parents; lookups then walk up the chain recursively.
            if (_cash.TryGetValue(id, out item))
            {
                result = item.Repository;
                return true;
            }

            if (_parentTransaction != null && _parentTransaction.GetFromCash(id, out result))
            {
                return true;
            }

            result = null;
            return false;
        }

        #endregion Methods

        #region Static Methods

        public static RepositoryTransaction Begin()
        {
            return new RepositoryTransaction();
        }

        public static RepositoryTransaction Begin(TransactionTypes transactionType)
        {
            return new RepositoryTransaction(transactionType);
        }

        public static RepositoryTransaction BeginWith(IArchNode obj)
        {
            return BeginWith(obj, TransactionTypes.ReadWrite);
        }

        public static RepositoryTransaction BeginWith(IArchNode obj, TransactionTypes transactionType)
        {
            // Null means nothing could be started; callers must check before using.
            if (obj == null)
                return null;

            var obj2 = obj as ArchNodeBase;
            // An object with no repository still gets a plain transaction, and nothing is
            // activated.
            if (obj2 == null)
                return new RepositoryTransaction(transactionType);

            var containingTransaction = obj2.NodeRepository.Transaction;
            if (containingTransaction != null)
            {
                var ct = containingTransaction.TransactionType;
                // Write needs a Write-capable parent; a ReadOnly request inside a ReadWrite parent
                // passes, but the child then takes the parent's type, not the requested one.
                if (transactionType.HasEnumFlags(TransactionTypes.Write) && !ct.HasEnumFlags(TransactionTypes.Write))
                {
                    ErrorManager.OutputMessage("Cannot start a Write subtransaction in a ReadOnly transaction.");
                    return null;
                }

                // A nested transaction activates nothing; it reads through the parent's cache and
                // merges back on Dispose.
                return new RepositoryTransaction(containingTransaction.TransactionType, containingTransaction);
            }

            // No containing transaction: a new ReadWrite transaction is opened whatever
            // transactionType was passed.
            var trans = new RepositoryTransaction();
            if (trans.ActivateNode(obj2))
                return trans;

            // The failed transaction is disposed here so its undo point is closed.
            trans.Dispose();
            return null;
        }

        #endregion

        public override string ToString()
        {
            return _id.ToString();
        }

        /// <summary>
        /// Removals are applied before the child's entries are copied, so an id removed and then
        /// registered again in the child survives the merge.
        /// </summary>
        public void UpdateFrom(RepositoryTransaction transaction)
        {
            if (_isDisposed)
                return;

            if (transaction != null)
            {
                // удаляем элементы, которые были удалены из кэша дочерней транзакции
                foreach (var id in transaction._unregisteredKeys)
                {
                    Unregister(id);
                }

                // переносим элементы кэша из дочерней транзакции в родительскую, идентификация по ИД 
                foreach (var pair in transaction._cash)
                {
                    // The child's entry, with its IsMain flag, replaces the parent's for the same
                    // id.
                    _cash[pair.Key] = pair.Value;
                }
            }
        }

        private struct TransactionCacheItem
        {
            private IHierarchycalRepository _repository;
            private bool _isMain;

            public TransactionCacheItem(IHierarchycalRepository repository, bool isMain)
            {
                _repository = repository;
                _isMain = isMain;
            }

            public IHierarchycalRepository Repository
            {
                get { return _repository; }
            }

            public bool IsMain
            {
                get { return _isMain; }
            }
        }
    }
}
