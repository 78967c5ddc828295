/*
 * Wraps every node-storage operation in a check that a transaction with the right flags is active,
 * and hands the real work to abstract *_Core members that subclasses implement. Transactions nest:
 * TryActivate pushes a per-transaction cache onto a stack, and Deactivate pops it, merging it into
 * the cache beneath on commit. Public members return null, an empty sequence, Guid.Empty or
 * default(T), or do nothing, when the check fails. They do not throw in that case. Each successful
 * TryActivate must be matched by exactly one Deactivate, in reverse order, or later calls will see
 * the wrong cache and transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brilelio.Interfaces;

using Pelvira.DatabaseServices;
using Pelvira.Projects;

using Pelvira.Architecture;
using Pelvira.Architecture.Tools;


namespace Pelvira.Architecture.Persistance
{
    /// <summary>
    /// The common part of all NodeStorage implementations
    /// </summary>
    abstract class NodeStorageBase: INodeStorage
    {


        /// <summary>
        /// Subclasses set this identifier. The transaction check puts it into its error messages so
        /// the failing node can be identified.
        /// </summary>
        public Guid Id { get; protected set; }

        /// <summary>
        /// Текущая транзакция. Всегда указывает на верхнюю транзакцию из стека 
        /// </summary>
        public NodeStorageTransaction Transaction
        {
            // Reads the transaction from the top cache rather than storing it separately, so it
            // always follows the stack. It is null when no transaction is active.
            get { return _cacheStack.Count > 0 ? _cacheStack.Peek().Transaction : null; }
        }

        /// <summary>
        /// One entry per nested active transaction, with the innermost on top. Only TryActivate
        /// pushes, and only Deactivate pops.
        /// </summary>
        private readonly Stack<ITransactionCache> _cacheStack = new Stack<ITransactionCache>();
        /// <summary>
        /// Subclasses read the current cache through this property; it is null when the stack is
        /// empty, and AssertThatIsInTransaction treats that as being outside any transaction.
        /// </summary>
        protected ITransactionCache UntypedCache
        {
            get { return _cacheStack.Count > 0 ? _cacheStack.Peek() : null; }
        }

        /// <inheritdoc />
        public virtual IPlatformCommandExecutor CommandExecutor
        {
            // Creates a new executor on every read instead of caching one. Subclasses may override
            // this to supply another executor.
            get { return new McCommandExecutor(); }
        }

        /// <inheritdoc />
        public virtual bool IsDefault
        {
            // Returns false both when the node is not the default and when no suitable transaction
            // is active. The two cases cannot be told apart from the result alone.
            get { return AssertThatIsInTransaction(TransactionTypes.Read) && IsDefault_Core; }
        }

        /// <inheritdoc />
        public virtual string Name
        {
            get { return AssertThatIsInTransaction(TransactionTypes.Read) ? Name_Core : null; }
            // A setter call outside a ReadWrite transaction is dropped silently, apart from the
            // error message. The value is not stored anywhere.
            set { if (AssertThatIsInTransaction(TransactionTypes.ReadWrite)) Name_Core = value; }
        }

        /// <inheritdoc />
        public virtual string NodeType
        {
            get { return AssertThatIsInTransaction(TransactionTypes.Read) ? NodeType_Core : null; }
            set { if (AssertThatIsInTransaction(TransactionTypes.ReadWrite)) NodeType_Core = value; }
        }

        /// <inheritdoc />
        public ArchNodeBase LinkTo
        {
            get { return AssertThatIsInTransaction(TransactionTypes.Read) ? LinkTo_Core : null; }
            set
            {
                // we do not need the result here
                if (value != null)
                {
                    var thatNode1 = value.NodeStorage;
                    var thisNode1 = this;

                    var thatType1 = thatNode1.GetType();
                    var thisType1 = thisNode1.GetType();
                }
                
                // The assignment goes through only inside a ReadWrite transaction, whether the
                // value is null or not.
                if (AssertThatIsInTransaction(TransactionTypes.ReadWrite)) LinkTo_Core = value;
            }
        }

        /// <inheritdoc />
        public bool TryActivate(NodeStorageTransaction transaction)
        {
            // Nothing is pushed on either failure path, so a caller that gets false must not call
            // Deactivate for this attempt.
            if (transaction == null)
                return false;
            // The subclass builds the cache for this transaction. Returning null refuses
            // activation and leaves the stack unchanged.
            var cache = InitCache(transaction);
            if (cache == null)
                return false;
            _cacheStack.Push(cache);
            return true;
        }

        /// <summary>
        /// Implementations return the cache that will sit on top of the stack for the transaction's
        /// lifetime, or null to refuse it; the returned cache's Transaction property is what the
        /// Transaction property above exposes.
        /// </summary>
        protected abstract ITransactionCache InitCache(NodeStorageTransaction transaction);

        /// <inheritdoc />
        public virtual void Deactivate(bool isCommit)
        {
            // Calling this with an empty stack does nothing, so an extra Deactivate is tolerated.
            if (_cacheStack.Count > 0)
            {
                // The pop must come before the merge: after it, UntypedCache refers to the
                // enclosing transaction's cache, which becomes the target of UpdateFrom.
                var cache = _cacheStack.Pop();
                try
                {
                    // When committing the outermost transaction there is no enclosing cache, so
                    // the popped cache is only disposed. A rollback at any level simply discards
                    // its changes.
                    if (isCommit && UntypedCache != null)
                    {
                        UntypedCache.UpdateFrom(cache);
                    }
                }
                finally
                {
                    // Runs even if UpdateFrom throws, so the popped cache is always disposed once
                    // it has left the stack.
                    cache.Dispose();
                }
            }
        }

        /// <inheritdoc />
        public abstract ArchNodeBase ArchNode { get; set; }



        /// <inheritdoc />
        public IMcProperty GetPrjPropertyDescriptor(string propertyName)
        {
            // Returns null both for an unknown property, if the subclass reports it that way, and
            // for a failed transaction check.
            return AssertThatIsInTransaction(TransactionTypes.Read) ? GetPrjPropertyDescriptor_Core(propertyName) : null;
        }

        /// <inheritdoc />
        public IEnumerable<string> GetPrjPropertyNames()
        {
            return AssertThatIsInTransaction(TransactionTypes.Read) 
                ? GetPrjPropertyNames_Core() 
                : Enumerable.Empty<string>();
        }

        /// <inheritdoc />
        public virtual object GetPrjProperty(string propertyName)
        {
            return AssertThatIsInTransaction(TransactionTypes.Read) ? GetPrjProperty_Core(propertyName) : null;
        }

        /// <inheritdoc />
        public virtual void SetPrjProperty(string propertyName, object value)
        {
            // The check order matters: a null value on a read-only transaction reports the
            // transaction error only, because && stops the second check from running.
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite)
                && AssertThatNewPropertyValueIsNotNull(value))
                SetPrjProperty_Core(propertyName, value);
        }

        /// <summary>
        /// The _Core setters interpret null as "remove the property", so public setters block null
        /// here. RemovePrjProperty and RemoveObjProperty bypass this guard on purpose.
        /// </summary>
        private bool AssertThatNewPropertyValueIsNotNull(object value)
        {
            if (value == null)
            {
                // The second argument is passed as true here, while the transaction messages use
                // the one-argument overload.
                ErrorManager.OutputMessage(
                    "Не допустимо явно устанавливать значение свойства в null: это приведет к удалению свойства из списка свойств. Если это действительно ваше намерение, то используйте функцию RemoveProperty.", true);
                return false;
            }
            return true;
        }

        /// <inheritdoc />
        public virtual void RemovePrjProperty(string propertyName)
        {
            // Removal goes through the same _Core setter with null as the value, which is why
            // SetPrjProperty rejects null: both paths end in the same call.
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                SetPrjProperty_Core(propertyName, null);
        }




        /// <inheritdoc />
        public IEnumerable<string> GetObjPropertyNames()
        {
            return AssertThatIsInTransaction(TransactionTypes.Read) 
                ? GetObjPropertyNames_Core() 
                : Enumerable.Empty<string>();
        }

        /// <inheritdoc />
        public virtual object GetObjProperty(string propertyName)
        {
            // Object properties follow the same pattern as project properties: Read to get,
            // ReadWrite to set or remove, and null reserved for removal.
            return AssertThatIsInTransaction(TransactionTypes.Read) ? GetObjProperty_Core(propertyName) : null;
        }

        /// <inheritdoc />
        public virtual void SetObjProperty(string propertyName, object value)
        {
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite)
                && AssertThatNewPropertyValueIsNotNull(value))
                SetObjProperty_Core(propertyName, value);
        }

        /// <inheritdoc />
        public virtual void RemoveObjProperty(string propertyName)
        {
            // Like RemovePrjProperty, this skips the not-null check, because sending null is the
            // removal signal.
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                SetObjProperty_Core(propertyName, null);
        }

        /// <inheritdoc />
        public void SetObjPropertySyncMode(string propertyName, McObjNode.PropertySyncType syncMode)
        {
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                SetObjPropertySyncMode_Core(propertyName, syncMode);
        }




        /// <inheritdoc />
        public virtual INodeStorage AddChild(ArchNodeBase node)
        {
            // Returns the new child's storage from the subclass, or null when no ReadWrite
            // transaction is active.
            return AssertThatIsInTransaction(TransactionTypes.ReadWrite) ? AddChild_Core(node) : null;
        }

        /// <inheritdoc />
        public virtual IEnumerable<T> GetChildren<T>(bool bDeep) where T : ArchNodeBase
        {
            // bDeep is passed straight through; whether the subclass walks more than one level is
            // up to it.
            return AssertThatIsInTransaction(TransactionTypes.Read) 
                ? GetChildren_Core<T>(bDeep) 
                : Enumerable.Empty<T>();
        }

        /// <inheritdoc />
        public IEnumerable<T> GetGroup<T>()
            where T : ArchNodeBase
        {
            return AssertThatIsInTransaction(TransactionTypes.Read) 
                ? GetGroup_Core<T>() 
                : Enumerable.Empty<T>();
        }

        /// <inheritdoc />
        public void SetGroup<T>(IEnumerable<T> items) where T : ArchNodeBase
        {
            // A null items sequence is not checked here and is handed to the subclass as is.
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                SetGroup_Core(items);
        }




        /// <inheritdoc />
        public McDbEntity GetDbEntity()
        {
            return AssertThatIsInTransaction(TransactionTypes.Read) ? GetObject_Core() : null;
        }

        /// <inheritdoc />
        public void SetObject(McDbEntity dbEntity, int iIdx, string insertionName, string namedNodeId)
        {
            // Every argument, including iIdx, goes through unchanged. The base class only enforces
            // the ReadWrite requirement.
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                SetObject_Core(dbEntity, iIdx, insertionName, namedNodeId);
        }

        /// <inheritdoc />
        public void UpdateObject(McDbEntity dbEntity, ProductNodeBase mainProduct, string namedNodeId)
        {
            // Only the Read flag is required before the call reaches the subclass.
            if (AssertThatIsInTransaction(TransactionTypes.Read))
                UpdateObject_Core(dbEntity, mainProduct, namedNodeId);
        }

        /// <inheritdoc />
        public ArchNodeBase GetNodeOf(McDbEntity dbEntity, string namedNodeId)
        {
            // A null entity returns null before the transaction check, so no error message is
            // written for it even outside a transaction.
            if (dbEntity == null)
                return null;

            return AssertThatIsInTransaction(TransactionTypes.Read) ? GetNodeOf_Core(dbEntity, namedNodeId) : null;
        }

        /// <inheritdoc />
        public bool HasAnyDbEntity(bool bDeep)
        {
            // The logic is reversed compared with the other members: when the check fails, the
            // result is true and the subclass is never asked. For example, with no active
            // transaction, HasAnyDbEntity(false) returns true.
            return !AssertThatIsInTransaction(TransactionTypes.Read) || HasAnyDbEntity_Core(bDeep);
        }

        /// <inheritdoc />
        public Guid GetOwnerDocumentId()
        {
            // Guid.Empty is the failure value, so callers cannot tell "no transaction" from a
            // subclass that itself returns an empty id.
            return AssertThatIsInTransaction(TransactionTypes.Read) ? GetOwnerDocumentId_Core() : Guid.Empty;
        }
        
        /// <inheritdoc />
        public virtual ArchNodeBase CopyNode(INodeStorage newParent)
        {
            // The argument checks run before the transaction check, so bad arguments throw even
            // when no transaction is active. Transaction problems, by contrast, only write a
            // message.
            if (newParent == null)
            {
                throw new ArgumentNullException("newParent");
            }

            var newParentType = newParent.GetType();
            var currentType = GetType();
            // This requires exactly the same runtime type: a subclass of this storage's type is
            // rejected too, so nodes are copied only between storages of one implementation.
            if (newParentType != currentType)
            {
                throw new ArgumentException(string.Format("Cannot copy node of type {0} into node of type {1}", 
                    currentType.Name, newParentType.Name), "newParent");
            }

            // The ReadWrite transaction checked here is the one on this node's stack. The target
            // parent's own transaction state is not checked.
            return AssertThatIsInTransaction(TransactionTypes.ReadWrite) ? Copy_Core(newParent) : null;
        }

        /// <inheritdoc />
        public virtual void Move(INodeStorage newParent)
        {
            if (newParent == null)
            {
                throw new ArgumentNullException("newParent");
            }

            var newParentType = newParent.GetType();
            var currentType = GetType();
            // Same exact-type rule as CopyNode. Move_Core can therefore cast newParent to its own
            // type.
            if (newParentType != currentType)
            {
                throw new ArgumentException(string.Format("Cannot copy node of type {0} into node of type {1}",
                    currentType.Name, newParentType.Name), "newParent");
            }

            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                Move_Core(newParent);
        }

        /// <inheritdoc />
        public virtual void Erase(bool bEraseDrawingEntities)
        {
            // bEraseDrawingEntities is only passed along; what is erased beyond the node itself is
            // decided by the subclass.
            if (AssertThatIsInTransaction(TransactionTypes.ReadWrite))
                Erase_Core(bEraseDrawingEntities);
        }

        /// <inheritdoc />
        public T Get<T>(Guid id) where T : ArchNodeBase
        {
            // Because T is constrained to ArchNodeBase, a class, default(T) is null here.
            return AssertThatIsInTransaction(TransactionTypes.Read) ? Get_Core<T>(id) : default(T);
        }

        /// <inheritdoc />
        public T GetFirstAncestor<T>(HierarchyAscendStartsWith startingNode) where T : ArchNodeBase
        {
            // Returns null on a failed check, like Get.
            return AssertThatIsInTransaction(TransactionTypes.Read) ? GetFirstAncestor_Core<T>(startingNode) : default(T);
        }



        /// <inheritdoc />
        public IEnumerable<T> GetLinks<T>() where T : ArchNodeBase
        {
            // Yields an empty sequence instead of null when the check fails, so callers can always
            // enumerate the result.
            return AssertThatIsInTransaction(TransactionTypes.Read) 
                ? GetLinks_Core<T>() 
                : Enumerable.Empty<T>();
        }



        /// <summary>
        /// Performs a check that currently active transaction premits the operation.
        /// It is intended to be used in public functions of all descendants.
        /// </summary>
        /// <param name="transactionType">Type of transaction required for the operation</param>
        /// <returns>Is the transaction type is appropriate</returns>
        protected virtual bool AssertThatIsInTransaction(TransactionTypes transactionType)
        {
            // Checks run from the most basic condition to the most specific, and stop at the first
            // failure, so only one message is written per call.
            if (UntypedCache == null)
            {
                ErrorManager.OutputMessage(string.Format(
                    "All project operations should be performed inside a transaction. Node ID={0}.", Id));
                return false;
            }

            // This applies when a subclass's cache was pushed but its Transaction property returns
            // null.
            if (Transaction == null)
            {
                ErrorManager.OutputMessage(string.Format(
                    "NodeStorage with ID={0} has a cache but has no transaction assigned.", Id));
                return false;
            }

            // HasFlag passes only when every bit set in transactionType is also set in the active
            // transaction's flags. A transaction carrying extra flags still passes.
            if (!Transaction.TransactionType.HasFlag(transactionType))
            {
                ErrorManager.OutputMessage(string.Format(
                    "The operation can be performed only in a transaction with flags {0}. Actual transaction has flags {1}.", 
                    transactionType, Transaction.TransactionType));
                return false;
            }

            // Callers depend on false being reported, not thrown: every public member turns it
            // into a neutral return value.
            return true;
        }






        /// <inheritdoc />
        protected abstract bool IsDefault_Core { get; }

        /// <inheritdoc />
        protected abstract string Name_Core { get; set; }

        /// <inheritdoc />
        protected abstract string NodeType_Core { get; set; }

        /// <inheritdoc />
        protected abstract ArchNodeBase LinkTo_Core { get; set; }



        /// <inheritdoc />
        protected abstract IMcProperty GetPrjPropertyDescriptor_Core(string propertyName);

        /// <inheritdoc />
        protected abstract IEnumerable<string> GetPrjPropertyNames_Core();

        /// <inheritdoc />
        protected abstract object GetPrjProperty_Core(string propertyName);

        /// <inheritdoc />
        protected abstract void SetPrjProperty_Core(string propertyName, object value);




        /// <inheritdoc />
        protected abstract IEnumerable<string> GetObjPropertyNames_Core();

        /// <inheritdoc />
        protected abstract object GetObjProperty_Core(string propertyName);

        /// <inheritdoc />
        protected abstract void SetObjProperty_Core(string propertyName, object value);

        /// <inheritdoc />
        protected abstract void SetObjPropertySyncMode_Core(string propertyName, McObjNode.PropertySyncType syncMode);





        /// <inheritdoc />
        protected abstract INodeStorage AddChild_Core(ArchNodeBase node);

        /// <inheritdoc />
        protected abstract IEnumerable<T> GetChildren_Core<T>(bool deep) where T : ArchNodeBase;
        
        /// <inheritdoc />
        protected abstract IEnumerable<TArchNode> GetGroup_Core<TArchNode>() where TArchNode : ArchNodeBase;

        /// <inheritdoc />
        protected abstract void SetGroup_Core<TArchNode>(IEnumerable<TArchNode> items) where TArchNode : ArchNodeBase;




        /// <inheritdoc />
        protected abstract McDbEntity GetObject_Core();

        /// <inheritdoc />
        protected abstract void SetObject_Core(McDbEntity dbEntity, int iIdx, string insertionName, string namedNodeId);

        /// <inheritdoc />
        protected abstract void UpdateObject_Core(McDbEntity dbEntity, ProductNodeBase mainProduct, string namedNodeId);

        /// <inheritdoc />
        protected abstract ArchNodeBase GetNodeOf_Core(McDbEntity dbEntity, string namedNodeId);

        /// <inheritdoc />
        protected abstract bool HasAnyDbEntity_Core(bool bDeep);

        /// <inheritdoc />
        protected abstract Guid GetOwnerDocumentId_Core();


        /// <inheritdoc />
        protected abstract ArchNodeBase Copy_Core(INodeStorage newParentNodeStorage);

        /// <inheritdoc />
        protected abstract void Move_Core(INodeStorage newParent);

        /// <inheritdoc />
        protected abstract void Erase_Core(bool bEraseDrawingEntities);

        /// <inheritdoc />
        protected abstract T Get_Core<T>(Guid id) where T : ArchNodeBase;

        /// <inheritdoc />
        protected abstract T GetFirstAncestor_Core<T>(HierarchyAscendStartsWith startingNode) where T : ArchNodeBase;


        /// <inheritdoc />
        protected abstract IEnumerable<T> GetLinks_Core<T>() where T : ArchNodeBase;
    }
}
