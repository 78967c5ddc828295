using Pelvira.Architecture.Tools;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture.Persistance
{
	internal class RepositoryTransaction : IDisposable
	{
		private const string _isDisposedErrorMessage = "An attempt to use a disposed transaction.";
		private readonly Guid _id;
		private readonly TransactionTypes _transactionType;
		private Type _repositoryType;
		private readonly RepositoryTransaction _parentTransaction;
		private McUndoPoint _undoPoint;
		private bool _isUndone = false;
		private bool _isDisposed = false;

		private RepositoryTransaction()
			: this(TransactionTypes.ReadWrite)
		{
		}

		private RepositoryTransaction(TransactionTypes transactionType)
			: this(transactionType, null)
		{
		}

		private readonly Dictionary<Guid, TransactionCacheItem> _cash = new Dictionary<Guid, TransactionCacheItem>();
		private readonly List<Guid> _unregisteredKeys = new List<Guid>();

		private RepositoryTransaction(TransactionTypes transactionType, RepositoryTransaction parentTransaction)
		{
			_id = Guid.NewGuid();
			_transactionType = transactionType;
			_parentTransaction = parentTransaction;
			// Only types carrying the Write flag get an undo point. Read transactions cannot be
			// rolled back in the drawing.
			if (_transactionType.HasEnumFlags(TransactionTypes.Write))
			{
				if (McContext.PlatformID != PlatformID.Unsuported)
				{
					try
					{
						_undoPoint = new McUndoPoint();
						_undoPoint.Start();
					}
					catch (Exception) { }
				}
			}
		}

		public Guid Id => _id;

		/// <summary>
		/// Тип этой транзакции.
		/// </summary>
		public TransactionTypes TransactionType => _transactionType;

		#region IDisposible implementation

		/// <summary>
		/// Сообщает, удалена ли транзакция.
		/// </summary>
		public bool IsDisposed => _isDisposed;

		/// <summary>
		/// Отменяет транзакцию.
		/// </summary>
		public void Undo()
		{
			if (_isDisposed)
				return;
			// _isUndone must be set before Dispose. Dispose then skips the merge into the parent
			// and passes false to Deactivate.
			_undoPoint?.Undo();
			_isUndone = true;
			Dispose();
		}

		/// <summary>
		/// Рассоздаёт транзакцию, подтверждая все изменения, сделанные в рамках транзакции.
		/// </summary>
		public void Dispose()
		{
			if (_isDisposed)
				return;

			if (_undoPoint != null)
			{
				_undoPoint?.Dispose();
				_undoPoint = null;
			}

			// An undone transaction does not merge into its parent, so its registrations and
			// unregistrations are dropped.
			if (!_isUndone && _parentTransaction != null)
			{
				_parentTransaction.UpdateFrom(this);
			}

			foreach (var cachePair in _cash)
			{
				TransactionCacheItem resultCachItem = cachePair.Value;
				// Only repositories activated through ActivateNode are deactivated. The argument
				// says whether the changes are kept.
				if (resultCachItem.IsMain)
				{
					resultCachItem.Repository.Deactivate(!_isUndone);
				}
			}

			// After this, Dispose, Undo and every public method return early.
			_isDisposed = true;
			_cash.Clear();
			_unregisteredKeys.Clear();
		}
		#endregion //IDisposible implementation

		/// <summary>
		/// Активирует транзакцию с определённым узлом.
		/// </summary>
		/// <param name="node">Узел, с которым требуется проводить транзакцию.</param>
		/// <returns>Сообщает, успешно ли прошёл процесс активации узла. Если узел удалён, то false.</returns>
		public bool ActivateNode(IArchNode node)
		{
			if (_isDisposed)
				return false;

			if (node == null)
				return false;

			var repositoryNode = node as ArchNodeBase;
			// Nodes that are not ArchNodeBase have no repository to activate and count as success.
			return repositoryNode == null ? true : ActivateNode(repositoryNode.NodeRepository);
		}

		/// <summary>
		/// Активирует транзакцию с определённым узлом.
		/// </summary>
		/// <param name="node">Узел, с которым требуется проводить транзакцию.</param>
		/// <returns>Сообщает, успешно ли прошёл процесс активации узла. Если узел удалён, то false.</returns>
		public bool ActivateNode(ArchNodeBase node)
		{
			if (_isDisposed)
				return false;
			return node == null ? false : ActivateNode(node.NodeRepository);
		}

		/// <summary>
		/// Активирует транзакцию с определённым узлом.
		/// </summary>
		/// <param name="node">Узел, с которым требуется проводить транзакцию.</param>
		/// <returns>Сообщает, успешно ли прошёл процесс активации узла. Если узел удалён, то false.</returns>
		public bool ActivateNode(IHierarchycalRepository node)
		{
			if (_isDisposed)
				return false;

			if (node == null)
				return false;
			// The node is already held by this transaction, so the cache is left unchanged.
			if (node.Transaction == this)
				return true;
			// The access types must match exactly. A node held by another transaction of the same
			// type still goes through TryActivate.
			if (node.Transaction != null && node.Transaction.TransactionType != TransactionType)
			{
				ErrorManager.OutputMessage("The transaction cannot activate an object that is already activated by a transaction of another access type.");
				return false;
			}

			// A transaction binds to the first repository type it tries to activate. The type is
			// stored before TryActivate, so it stays bound even if that activation fails.
			var repositoryType = node.GetType();
			if (_repositoryType != null && repositoryType != _repositoryType)
			{
				ErrorManager.OutputMessage(
					"The transaction cannot activate nodes with different repository types. " +
					$"Activated repositorie's type: {repositoryType}. " +
					$"Transaction repositorie's type: {_repositoryType}.", true);
				return false;
			}

			_repositoryType = repositoryType;
			bool ok = node.TryActivate(this);
			if (ok)
				_cash[node.Id] = new TransactionCacheItem(node, true);
			return ok;
		}
		/// <summary>
		/// Возвращает регистрируемый в tree view экземпляр узла с заданным FieldHelper.DbEntityId.
		/// </summary>
		/// <param name="dbEntity">Объект, по которому у которого в Handles по Keys FieldHelper.DbEntityId содержится ссылка на объект, для которого требуется вернуть репозиторий.</param>
		public ArchNodeBase GetActivatedNodeOf(McDbEntity dbEntity, string namedNodeId)
		{
			if (dbEntity == null)
				return null;

			if (_cash.Values.Count == 0)
				return null;

			// The lookup goes through the repository of the first cached entry, whether main or
			// registered.
			var cashItem = _cash.Values.First();
			var adapter = new DbEntityArchAdapter(dbEntity);
			var nodeId = cashItem.Repository.GetNodeOf(adapter, namedNodeId);
			// A null or non-activatable node gives null.
			return ActivateNode(nodeId) ? nodeId : null;
		}
		/// <summary>
		/// Возвращает регистрируемый в tree view экземпляр узла с заданным FieldHelper.DbEntityId.
		/// </summary>
		/// <param name="dbEntity">Объект, по которому у которого в Handles по Keys FieldHelper.DbEntityId содержится ссылка на объект, для которого требуется вернуть репозиторий.</param>
		public ArchNodeBase GetActivatedNodeOf(McDbEntity dbEntity)
		{
			return GetActivatedNodeOf(dbEntity, string.Empty);
		}
		/// <summary>
		/// Возвращает регистрируемый в tree view экземпляр узла с заданным FieldHelper.DbEntityId.
		/// </summary>
		/// <param name="entity">Объект, по которому у которого в Handles по Keys FieldHelper.DbEntityId содержится ссылка на объект, для которого требуется вернуть репозиторий.</param>
		public ArchNodeBase GetActivatedNodeOf(McEntity entity, string namedNodeId)
		{
			if (entity == null)
				return null;

			return GetActivatedNodeOf(entity.DbEntity, namedNodeId);
		}
		/// <summary>
		/// Возвращает регистрируемый в tree view экземпляр узла с заданным FieldHelper.DbEntityId.
		/// </summary>
		/// <param name="entity">Объект, по которому у которого в Handles по Keys FieldHelper.DbEntityId содержится ссылка на объект, для которого требуется вернуть репозиторий.</param>
		public ArchNodeBase GetActivatedNodeOf(McEntity entity)
		{
			if (entity == null)
				return null;

			return GetActivatedNodeOf(entity.DbEntity, string.Empty);
		}

		/// <summary>
		/// Регистрирует узел.
		/// </summary>
		/// <param name="id">Идентификатор регистрации.</param>
		/// <param name="node">Репозиторий, с которым работает ассоциированный узел.</param>
		public void RegisterNode(Guid id, IHierarchycalRepository node)
		{
			if (_isDisposed)
				return;

			// Guid.Empty is ignored as an id.
			if (id == Guid.Empty)
				return;
			// Registered entries are not main, so Dispose never deactivates them. Registering an
			// id that was activated here replaces its main entry.
			_cash[id] = new TransactionCacheItem(node, false);
		}

		/// <summary>
		/// Удаляет регистрацию узла.
		/// </summary>
		/// <param name="id">Идентификатор регистрации.</param>
		public void Unregister(Guid id)
		{
			if (_isDisposed)
				return;

			if (id == Guid.Empty)
				return;
			_cash.Remove(id);
			// The key is kept so the parent drops the same id when this transaction merges into
			// it.
			_unregisteredKeys.Add(id);
		}

		/// <summary>
		/// Возвращает экземпляр узла с определённым идентификатором досутпа. При необходимости активирует эту транзакцию с этим узлом.
		/// </summary>
		/// <param name="id">Идентификатор доступа экземпляра узла.</param>
		/// <param name="result">Экземпляр узла.</param>
		/// <returns>Сообщает, получено ли значение узла.</returns>
		public bool GetActivatedFromCash(Guid id, out ArchNodeBase result)
		{
			if (_isDisposed)
			{
				result = null;
				return false;
			}

			IHierarchycalRepository nodeRepository;
			// The lookup falls back to the parent chain. An entry found there is activated in this
			// transaction unless this transaction already holds it.
			if (GetFromCash(id, out nodeRepository))
			{
				// The result is returned even when activation fails, together with false.
				result = nodeRepository.ArchNode;
				return nodeRepository.Transaction == this || ActivateNode(nodeRepository);
			}

			result = null;
			return false;
		}

		private bool GetFromCash(Guid id, out IHierarchycalRepository result)
		{
			TransactionCacheItem cachedNode;
			if (_cash.TryGetValue(id, out cachedNode))
			{
				result = cachedNode.Repository;
				return true;
			}

			if (_parentTransaction != null)
			{
				if (_parentTransaction.GetFromCash(id, out result))
					return true;
			}
			result = null;
			return false;
		}

		#region factory methods

		/// <summary>
		/// Начинает родительскую транзакцию без ограничений.
		/// </summary>
		/// <returns>Вновь созданная родительская транзакция. Родительские транзакции не допускают вложенные транзакции с типом доступа отличным от указанного при создании родительской транзакции.</returns>
		public static RepositoryTransaction Begin()
		{
			return new RepositoryTransaction();
		}

		/// <summary>
		/// Начинает родительскую транзакцию с заданной политикой чтения-записи.
		/// </summary>
		/// <param name="transactionType">Политика чтения-записи.</param>
		/// <returns>Вновь созданная родительская транзакция. Родительские транзакции не допускают вложенные транзакции с типом доступа отличным от указанного при создании родительской транзакции.</returns>
		public static RepositoryTransaction Begin(TransactionTypes transactionType)
		{
			return new RepositoryTransaction(transactionType);
		}

		/// <summary>
		/// Начинает транзакцию с заданными правами ReadWrite на работу с заданным узлом.
		/// </summary>
		/// <param name="obj">Узел, над которым проводится транзакция.</param>
		/// <returns>Созданная транзакция или <b>null</b>, если транзакция не была создана.</returns>
		public static RepositoryTransaction BeginWith(IArchNode obj)
		{
			return BeginWith(obj, TransactionTypes.ReadWrite);
		}

		/// <summary>
		/// Начинает транзакцию с заданными правами ReadWrite на работу с заданным узлом.
		/// </summary>
		/// <param name="node">Узел, над которым проводится транзакция.</param>
		/// <param name="transactionType">Права на работу с объектом в транзакции.</param>
		/// <returns>Созданная транзакция или <b>null</b>, если транзакция не была создана.</returns>
		public static RepositoryTransaction BeginWith(IArchNode node, TransactionTypes transactionType)
		{
			if (node == null)
				return null;

			var repositoryNode = node as ArchNodeBase;
			// A node without a repository gets a transaction that holds nothing.
			if (repositoryNode == null)
				return new RepositoryTransaction(transactionType);

			// If the node is already in a transaction, the new one is nested under it and takes
			// the parent's access type, not the requested one. A Read request under a ReadWrite
			// parent gives a ReadWrite child, while a Write request under a Read parent is
			// rejected.
			var legacyRepositoryTransaction = repositoryNode.NodeRepository.Transaction;
			if (legacyRepositoryTransaction != null)
			{
				var legacyTransactionType = legacyRepositoryTransaction.TransactionType;
				if (transactionType.HasEnumFlags(TransactionTypes.Write) && !legacyTransactionType.HasEnumFlags(TransactionTypes.Write))
				{
					ErrorManager.OutputMessage("Cannot start a Write subtransaction in a ReadOnly transaction.");
					return null;
				}

				return new RepositoryTransaction(legacyRepositoryTransaction.TransactionType, legacyRepositoryTransaction);
			}

			var result = new RepositoryTransaction(transactionType);
			if (result.ActivateNode(repositoryNode))
				return result;

			// Disposing also ends the undo point started for write types.
			result.Dispose();
			return null;
		}

		#endregion

		#region overrides

		private readonly string _transactionStartTrace;

		public override string ToString()
		{
			if (_transactionStartTrace != null)
			{
				string s = _transactionStartTrace.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)[0];
				s = s.Trim();

				return $"{_id}{s}";
			}

			return _id.ToString();
		}

		#endregion

		public void UpdateFrom(RepositoryTransaction transaction)
		{
			if (_isDisposed)
				return;

			if (transaction != null)
			{
				// Unregistrations are applied before entries are copied. An id the child
				// unregistered and then registered again stays in the parent. Each Unregister here
				// is recorded again, so it reaches the next ancestor too.
				foreach (var unregistered in transaction._unregisteredKeys)
				{
					Unregister(unregistered);
				}

				foreach (var cachePair in transaction._cash)
				{
					// A child entry overwrites the parent's entry under the same key, including
					// its IsMain flag.
					_cash[cachePair.Key] = cachePair.Value;
				}
			}

		}

		private struct TransactionCacheItem
		{
			private IHierarchycalRepository _repository;
			private bool _isMain; // true - транзакция работает с данными напрямую, false - работает с деэктвированной копией. При Undo необходимо вернуть старые данные.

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
