using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Brilelio.Interfaces;
using Pelvira.Architecture.Tools;
using Pelvira.Projects;

namespace Pelvira.Architecture.Persistance
{
    /// <summary>
    /// Не может быть интерфейсом, т.к. появляется возможность обойти валидацию транзакционности
    /// в конкретных IHierarchycalRepository - SaveArchNode и загрузке - GetArchNode, что может
    /// привести к потере данных.
    /// 
    /// Summary repository: 
    /// Может содержать до одного объекта в чертеже - назовем его main object - к которому уже относятся вложенные объекты.
    /// Всегда связана с задокументированным объектом чертежа (например местной сеткой),
    /// предоставляет доступ к коллекциям объектов во вложенных в него объектах пользовательскими методами -
    /// GetChildren, GetGroup, AddChild, SetGroup.
    /// 
    /// Вложенные объекты (NodeLink) - реализуют одну и ту же модель участвуя в иерархии сервера. 
    /// Их время жизни не ограничено временем жизни той команды, в которой они созданы. Расположеннеы в одном месте с главным объектом.
    /// В реализации представлены как расширенное свойство домашнего объекта Mc.
    /// SetObject
    /// GetObject
    /// UpdateObject
    /// GetNodeOf
    /// 
    /// </summary>
    internal abstract class HierarchycalRepositoryBase : IHierarchycalRepository
    {
        /// <summary>
        /// Top of the cache stack, or null when no transaction has activated this repository.
        /// </summary>
        protected ITransactionCache UntypedCache
        {
            get
            {
                if (_cacheStack.Count == 0)
                    return null;
                return _cacheStack.Peek();
            }
        }

        /// <summary>
        /// One cache per nested activation; the most recent one is the current transaction.
        /// </summary>
        private Stack<ITransactionCache> _cacheStack = new Stack<ITransactionCache>();
        
        protected abstract ITransactionCache InitCache(RepositoryTransaction transaction);
        public abstract ArchNodeBase ArchNode { get; set; }
        /// <summary>
        /// Gate used by every public member. It logs a message and returns false instead of
        /// throwing, so callers fall back to null, empty or default results.
        /// </summary>
        protected virtual bool AssertThatIsInTransaction(TransactionTypes transactionType)
        {
            if (UntypedCache == null)
            {
                ErrorManager.OutputMessage(
                    string.Format("All project operations should be performed inside a transaction. Node ID={0}.", Id));
                return false;
            }
            if (Transaction == null)
            {
                ErrorManager.OutputMessage(
                    string.Format("NodeRepository with ID={0} has a cache but has no transaction assigned.", Id));
                return false;
            }
            else if (!Transaction.TransactionType.HasEnumFlags(transactionType))
            {
                ErrorManager.OutputMessage(
                    string.Format("The operation can be performed only in a transaction with flags {0}. Actual transaction has flags {1}.",
                        transactionType, Transaction.TransactionType));
                return false;
            }
            return true;
        }


        public Guid Id { get; protected set; }

        #region Строковые свойства
        

        /// <summary>
        /// Null outside any activation. Callers test this to decide whether to open their own
        /// transaction.
        /// </summary>
        public RepositoryTransaction Transaction
        {
            get
            {
                if (_cacheStack.Count == 0)
                    return null;
                return _cacheStack.Peek().Transaction;
            }
        }

        public virtual IPlatformCommandExecutor CommandExecutor
        {
            get { return new McCommandExecutor(); }
        }

        public virtual string Name
        {
            get { return AssertThatIsInTransaction(TransactionTypes.Read) ? Name_Core : null; }
            set { if (AssertThatIsInTransaction(TransactionTypes.ReadWrite)) Name_Core = value; }
        }
        public virtual string NodeType
        {
            get { return AssertThatIsInTransaction(TransactionTypes.Read) ? NodeType_Core : null; }
            set { if (AssertThatIsInTransaction(TransactionTypes.ReadWrite)) NodeType_Core = value; }
        }
        public ArchNodeBase LinkTo
        {
            get { return AssertThatIsInTransaction(TransactionTypes.Read) ? LinkTo_Core : null; }
            set
            {
                if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                    LinkTo_Core = value;
            }
        }

        protected abstract string Name_Core { get; set; }
        protected abstract string NodeType_Core { get; set; }
        protected abstract ArchNodeBase LinkTo_Core { get; set; }

        #endregion

        #region Свойства
        /// <summary>
        /// Pushes a cache for this transaction. It returns false, and pushes nothing, when the
        /// transaction is null or InitCache declines it.
        /// </summary>
        public bool TryActivate(RepositoryTransaction transaction)
        {
            if (transaction == null)
                return false;
            var cache = InitCache(transaction);
            if (cache == null)
                return false;
            _cacheStack.Push(cache);
            return true;
        }

        /// <summary>
        /// Pops only the innermost cache. On commit its changes are merged into the enclosing
        /// cache, if there is one. The popped cache is disposed even when the merge throws; on
        /// rollback it is just discarded. With an empty stack nothing happens.
        /// </summary>
        public virtual void Deactivate(bool isCommit)
        {
            if (_cacheStack.Count > 0)
            {
                var cache = _cacheStack.Pop();
                try
                {
                    // With no outer cache, a committed top-level cache is only disposed here;
                    // persisting it is left to the cache's own disposal.
                    if (isCommit && UntypedCache != null)
                        UntypedCache.UpdateFrom(cache);
                }
                finally
                {
                    cache.Dispose();    
                }
            }
        }

        #endregion


        #region IProperties
        public IMcProperty GetPrjPropertyDescriptor(string propertyName)
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? GetPrjPropertyDescriptor_Core(propertyName) : null; }
        protected abstract IMcProperty GetPrjPropertyDescriptor_Core(string propertyName);

        public IEnumerable<string> GetPrjPropertyNames()
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? GetPrjPropertyNames_Core() : Enumerable.Empty<string>(); }
        protected abstract IEnumerable<string> GetPrjPropertyNames_Core();

        public virtual object GetPrjProperty(string propertyName)
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? GetPrjProperty_Core(propertyName) : null; }
        protected abstract object GetPrjProperty_Core(string propertyName);

        public virtual void SetPrjProperty(string propertyName, object value)
        {
            // Null is refused because passing null to the core setter removes the property;
            // RemovePrjProperty is the explicit way to do that.
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite) && AssertThatNewPropertyValueIsNotNull(value))
                SetPrjProperty_Core(propertyName, value);
        }

        public virtual void RemovePrjProperty(string propertyName)
        {
            // Removal is expressed as setting null in the core setter.
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                SetPrjProperty_Core(propertyName, null);
        }
        protected abstract void SetPrjProperty_Core(string propertyName, object value);

        public IEnumerable<string> GetObjPropertyNames()
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? GetObjPropertyNames_Core() : Enumerable.Empty<string>(); }
        protected abstract IEnumerable<string> GetObjPropertyNames_Core();

        public object GetObjProperty(string propertyName)
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? GetObjProperty_Core(propertyName) : null; }
        protected abstract object GetObjProperty_Core(string propertyName);

        public virtual void SetObjProperty(string propertyName, object value)
        {
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite) && AssertThatNewPropertyValueIsNotNull(value))
                SetObjProperty_Core(propertyName, value);
        }
        public virtual void RemoveObjProperty(string propertyName)
        {
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                SetObjProperty_Core(propertyName, null);
        }
        protected abstract void SetObjProperty_Core(string propertyName, object value);

        public void SetObjPropertySyncMode(string propertyName, McObjNode.PropertySyncType syncMode)
        {
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                SetObjPropertySyncMode_Core(propertyName, syncMode);
        }
        protected abstract void SetObjPropertySyncMode_Core(string propertyName, McObjNode.PropertySyncType syncMode);

        #endregion

        /// <summary>
        /// Outputs the message with the second argument true, unlike the transaction checks, and
        /// refuses the write.
        /// </summary>
        private bool AssertThatNewPropertyValueIsNotNull(object value)
        {
            if (value == null)
            {
                ErrorManager.OutputMessage(
                    "Не допустимо явно устанавливать значение свойства в null: это приведет к удалению "
                    + "свойства из списка свойств. Если это действительно ваше намерение, то используйте функцию RemoveProperty.", true);
                return false;
            }
            return true;
        }

        #region Hirarchy


        /// <summary>
        /// Добавляет дочерний элемент. 
        /// При диалоговой сохранении заменяет старый DataLink с таким же именем.
        /// </summary>
        /// <param name="node">Элемент для добавления.</param>
        /// <returns>Производный репозиторий для добавленного объекта.</returns>
        /// <exception cref="McServiceException">Родительский и дочерний элементы относятся к различным документам.</exception>
        public virtual IHierarchycalRepository AddChild(ArchNodeBase node)
        {
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
            {
                return AddChild_Core(node);

            }
            return null;
        }
        protected abstract IHierarchycalRepository AddChild_Core(ArchNodeBase node);

        /// <summary>
        /// Возвращает список дочерних элементов файла DWG заданного типа.
        /// </summary>
        /// <typeparam name="T">Тип дочерних элементов файла DWG, который следует вернуть.</typeparam>
        /// <param name="deep">Признак возврата списка с учетом всех дочерних объектов или только непосредственных потомков.</param>
        /// <returns>Список и файлов заданного типа, связанных с текущим элементом.</returns>
        public virtual IEnumerable<T> GetChildren<T>(bool deep) where T : ArchNodeBase
        {
            return AssertThatIsInTransaction(TransactionTypes.Read) ? GetChildren_Core<T>(deep) : Enumerable.Empty<T>();
        }
        protected abstract IEnumerable<T> GetChildren_Core<T>(bool deep) where T : ArchNodeBase;

        /// <summary>
        /// Возвращает список объектов, входящих в текущий элемент как напрямую так и вложенно (указанного типа).
        /// </summary>
        /// <typeparam name="T">Возвращаемый тип объектов.</typeparam>
        /// <returns>Список вложенных объектов заданного типа.</returns>
        public IEnumerable<T> GetGroup<T>() where T : ArchNodeBase
        {
            return AssertThatIsInTransaction(TransactionTypes.Read) ? GetGroup_Core<T>() : Enumerable.Empty<T>();
        }
        protected abstract IEnumerable<T> GetGroup_Core<T>() where T : ArchNodeBase;
        
        /// <summary>
        /// Устанавливает связь с чертежными объектами вложенными в текущий DataLink.
        /// </summary>
        /// <typeparam name="T">Тип заменяемых вложенных сущностей.</typeparam>
        /// <param name="items">Список чертежных сущностей вложенных в текущий DataLink.</param>
        public void SetGroup<T>(IEnumerable<T> items) where T : ArchNodeBase
        {
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                SetGroup_Core<T>(items);
        }
        protected abstract void SetGroup_Core<T>(IEnumerable<T> items) where T : ArchNodeBase;

        /// <summary>
        /// Возвращает чертежный объект, связанный с текущим элементом.
        /// Допустимо только для типа StoreyObjectNode
        /// </summary>
        /// <returns>Чертежный объект, связанный с текущим элементом.</returns>
        public McDbEntity GetObject()
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? GetObject_Core() : null; }
        protected abstract McDbEntity GetObject_Core();

        /// <summary>
        /// Устанавливает связь созданного экземпляра этого типа с докуменированным объектом чертежа.
        /// Допустимо только для типа StoreyObjectNode
        /// </summary>
        /// <param name="pEnt">Объект чертежа к которому следует привязать текущий элемент.</param>
        /// <param name="iIdx">Индекс текущего элемента, если к одному объекту привязывается несколько data link.</param>
        /// <param name="insertionName">Имя вставки.</param>
        /// <param name="namedNodeId">Имя ссылки на узел</param>
        public void SetObject(McDbEntity pEnt, int iIdx, string insertionName, string namedNodeId)
        {
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                SetObject_Core(pEnt, iIdx, insertionName, namedNodeId);
        }
        protected abstract void SetObject_Core(McDbEntity pEnt, int iIdx, string insertionName, string namedNodeId);

        public void UpdateObject(McDbEntity dbEntity, StoreyObjectNode mainObject, string namedNodeId)
        {
            // Checks for Read only, although this updates the object link.
            if (AssertThatIsInTransaction(TransactionTypes.Read))
                UpdateObject_Core(dbEntity, mainObject, namedNodeId);
        }
        protected abstract void UpdateObject_Core(McDbEntity dbEntity, StoreyObjectNode mainObject, string namedNodeId);

        /// <summary>
        /// Возвращает DataLink вложенный в текущий DataLink, связанный с указанным графическим объектом AutoCAD.
        /// </summary>
        /// <param name="dbEntity">Чертежный объект AutoCAD</param>
        /// <returns>Связь с файлом DWG, которую следует вернуть.</returns>
        public ArchNodeBase GetNodeOf(McDbEntity dbEntity, string namedNodeId)
        { return dbEntity == null ? null : AssertThatIsInTransaction(TransactionTypes.Read) ? GetNodeOf_Core(dbEntity, namedNodeId) : null;}
        protected abstract ArchNodeBase GetNodeOf_Core(McDbEntity dbEntity, string namedNodeId);

        /// <summary>
        /// Возвращает признак наличия графических объектов, связанных с указанным DataLink.
        /// </summary>
        /// <returns>True, если имеются графические объекты, связанные с данным элементом.</returns>
        /// <param name="deep">Признак того, что необходимо учитывать вложенные объекты DataLink.</param>
        public bool HasInsertions(bool deep)
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? HasInsertions_Core(deep) : true; }

        protected abstract bool HasInsertions_Core(bool deep);
        
        public Guid GetOwnerDocumentId()
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? GetOwnerDocumentId_Core() : Guid.Empty; }
        protected abstract Guid GetOwnerDocumentId_Core();

        /// <summary>
        /// The parent must have exactly this repository's runtime type; a mismatch throws before
        /// any transaction check, while a missing transaction only logs and returns null.
        /// </summary>
        public virtual ArchNodeBase CopyNode(IHierarchycalRepository newParent)
        {
            if (newParent == null)
                throw new ArgumentNullException("newParent");
            var newParentType = newParent.GetType();
            var thisType = GetType();
            if (newParentType != thisType)
                throw new ArgumentException(
                    string.Format("Cannot copy node of type {0} into node of type {1}", 
                        thisType.Name, 
                        newParentType.Name), 
                    "newParent");
            return AssertThatIsInTransaction(TransactionTypes.ReadWrite) ? Copy_Core(newParent) : null;
        }
        protected abstract ArchNodeBase Copy_Core(IHierarchycalRepository newParent);
        
        /// <summary>
        /// The same type rule as CopyNode, with the same "copy" wording in the message. Nothing is
        /// moved without a write transaction.
        /// </summary>
        public virtual void Move(IHierarchycalRepository newParent)
        {
            if (newParent == null)
                throw new ArgumentNullException("newParent");
            var newParentType = newParent.GetType();
            var thisType = GetType();
            if (newParentType != thisType)
                throw new ArgumentException(
                    string.Format("Cannot copy node of type {0} into node of type {1}",
                        thisType.Name,
                        newParentType.Name),
                    "newParent");
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                Move_Core(newParent);
        }
        protected abstract void Move_Core(IHierarchycalRepository newParent);

        /// <summary>
        /// Удаляет элемент.
        /// </summary>
        /// <param name="eraseDrawingEntities">Признак того, что следует тиражировать удаление чертежных объектов
        /// на все вложенные элементы DataLinks.</param>
        public virtual void Erase(bool eraseDrawingEntities)
        { if (AssertThatIsInTransaction(TransactionTypes.ReadWrite)) Erase_Core(eraseDrawingEntities); }
        protected abstract void Erase_Core(bool eraseDrawingEntities);

        /// <summary>
        /// Возвращает связь данных с файлом DWG по глобальному идентификатору.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого объекта.</typeparam>
        /// <param name="id">Глобальный идентификатор файла DWG.</param>
        /// <returns>Файл DWG.</returns>
        /// <exception cref="McServiceException">Во внутренних параметрах(ключе) вложенного данные меньше 1.</exception>
        public T Get<T>(Guid id) where T : ArchNodeBase
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? Get_Core<T>(id) : default(T); }
        protected abstract T Get_Core<T>(Guid id) where T : ArchNodeBase;

        /// <summary>
        /// Поиск первого элемента типа T на пути из родителя к корневому элементу
        /// </summary>
        /// <typeparam name="T">Тип вышестоящего элемента</typeparam>
        /// <param name="startingNode">Начальная точка поиска. В нисходящей иерархии допустимы значения Self или Parent</param>
        /// <returns></returns>
        public T GetFirstAncestor<T>(HierarchyAscendStartsWith startingNode) where T : ArchNodeBase
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? GetFirstAncestor_Core<T>(startingNode) : default(T); }
        protected abstract T GetFirstAncestor_Core<T>(HierarchyAscendStartsWith startingNode) where T : ArchNodeBase;

        /// <summary>
        /// Поиск всех связанных элементов этого узла.
        /// Такой поиск может разсматриваться как поиск всех элементов, в которых этот узел является ключом-ссылкой.
        /// </summary>
        /// <typeparam name="T">Тип вышестоящего элемента</typeparam>
        /// <returns></returns>
        public IEnumerable<T> GetLinks<T>()where T : ArchNodeBase
        { return AssertThatIsInTransaction(TransactionTypes.Read) ? GetLinks_Core<T>() : Enumerable.Empty<T>(); }
        protected abstract IEnumerable<T> GetLinks_Core<T>() where T : ArchNodeBase;
        #endregion
    }
}
