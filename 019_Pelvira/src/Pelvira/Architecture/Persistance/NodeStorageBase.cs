/*
 * Defines the public face of node storage, where each member forwards to a protected core member
 * that a concrete storage such as MemoryNodeStorage implements. Properties live in two separate
 * sets, project and object, and removal is sent as a write of null, so implementations must treat
 * null as delete. CopyNode and Move first require the new parent to have exactly the same runtime
 * type as this storage.
 */
using System;
using System.Collections.Generic;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.Persistance
{
    internal abstract class NodeStorageBase : INodeStorage
    {
        /// <summary>
        /// Implementations assign the id; MemoryNodeStorage draws a new Guid for each instance.
        /// </summary>
        public Guid Id { get; protected set; }

        public virtual bool IsDefault => IsDefault_Core;

        public virtual string Name
        {
            get
            {
                return Name_Core;
            }

            set
            {
                Name_Core = value;
            }
        }

        /// <summary>
        /// Points this storage at another node; MemoryNodeStorage.GetLinks_Core finds the storages
        /// whose LinkTo equals a given node.
        /// </summary>
        public ArchNodeBase LinkTo
        {
            get
            {
                return LinkTo_Core;
            }

            set
            {
                if (value != null)
                {
                    var valueNodeStorage = value.NodeStorage.GetType();
                    var curNodeStorage = GetType();
                }

                LinkTo_Core = value;
            }
        }

        public abstract ArchNodeBase ArchNode { get; set; }

        protected abstract bool IsDefault_Core { get; }

        protected abstract string Name_Core { get; set; }

        protected abstract ArchNodeBase LinkTo_Core { get; set; }

        #region Properties

        public IEnumerable<string> GetPrjPropertyNames()
        {
            return GetPrjPropertyNames_Core();
        }

        public virtual dynamic GetPrjProperty(string propertyName)
        {
            return GetPrjProperty_Core(propertyName);
        }

        public virtual void SetPrjProperty(string propertyName, object value)
        {
            SetPrjProperty_Core(propertyName, value);
        }

        /// <summary>
        /// Writes null through the core setter, which only removes the property if the
        /// implementation treats null as deletion, as MemoryNodeStorage does.
        /// </summary>
        public virtual void RemovePrjProperty(string propertyName)
        {
            SetPrjProperty_Core(propertyName, null);
        }

        public IEnumerable<string> GetObjPropertyNames()
        {
            return GetObjPropertyNames_Core();
        }

        public virtual dynamic GetObjProperty(string propertyName)
        {
            return GetObjProperty_Core(propertyName);
        }

        public virtual void SetObjProperty(string propertyName, object value)
        {
            SetObjProperty_Core(propertyName, value);
        }

        public virtual void RemoveObjProperty(string propertyName)
        {
            SetObjProperty_Core(propertyName, null);
        }

        protected abstract IEnumerable<string> GetPrjPropertyNames_Core();

        protected abstract dynamic GetPrjProperty_Core(string propertyName);

        protected abstract void SetPrjProperty_Core(string propertyName, object value);

        protected abstract IEnumerable<string> GetObjPropertyNames_Core();

        protected abstract dynamic GetObjProperty_Core(string propertyName);

        protected abstract void SetObjProperty_Core(string propertyName, object value);

        #endregion Properties

        #region Children

        public virtual INodeStorage AddChild(ArchNodeBase node)
        {
            return AddChild_Core(node);
        }

        protected abstract INodeStorage AddChild_Core(ArchNodeBase node);

        /// <summary>
        /// Virtual, and MemoryNodeStorage recurses through it, so an override also shapes deep
        /// results.
        /// </summary>
        public virtual IEnumerable<T> GetChildren<T>(bool bDeep) where T : ArchNodeBase
        {
            return GetChildren_Core<T>(bDeep);
        }

        protected abstract IEnumerable<T> GetChildren_Core<T>(bool deep) where T : ArchNodeBase;

        #endregion Children

        #region Group

        public IEnumerable<T> GetGroup<T>() where T : ArchNodeBase
        {
            return GetGroup_Core<T>();
        }

        /// <summary>
        /// The type argument, often inferred from the static type of items, decides which group is
        /// replaced.
        /// </summary>
        public void SetGroup<T>(IEnumerable<T> items) where T : ArchNodeBase
        {
            SetGroup_Core(items);
        }

        protected abstract IEnumerable<TArchNode> GetGroup_Core<TArchNode>() where TArchNode : ArchNodeBase;

        protected abstract void SetGroup_Core<TArchNode>(IEnumerable<TArchNode> items) where TArchNode : ArchNodeBase;

        #endregion Group

        /// <summary>
        /// Requires exact runtime type equality rather than assignability, so a subclass storage
        /// and its base type cannot copy into each other; returns the node created for the copy.
        /// </summary>
        public virtual ArchNodeBase CopyNode(INodeStorage newParent)
        {
            if (newParent == null)
            {
                throw new ArgumentNullException("newParent");
            }

            var otherStoreType = newParent.GetType();
            var curStoreType = GetType();
            if (otherStoreType != curStoreType)
            {
                throw new ArgumentException(String.Format("Cannot copy node of type {0} into node of type {1}", curStoreType.Name, otherStoreType.Name), "newParent");
            }

            return Copy_Core(newParent);
        }

        /// <summary>
        /// Same exact-type rule as CopyNode, and the error text says copy here too.
        /// </summary>
        public virtual void Move(INodeStorage newParent)
        {
            if (newParent == null)
            {
                throw new ArgumentNullException("newParent");
            }

            var otherStoreType = newParent.GetType();
            var curStoreType = GetType();
            if (otherStoreType != curStoreType)
            {
                throw new ArgumentException(String.Format("Cannot copy node of type {0} into node of type {1}", curStoreType.Name, otherStoreType.Name), "newParent");
            }
            Move_Core(newParent);
        }

        /// <summary>
        /// The flag's meaning is left to the implementation; in memory, true erases the children
        /// recursively first.
        /// </summary>
        public virtual void Erase(bool bEraseDrawingEntities)
        {
            Erase_Core(bEraseDrawingEntities);
        }

        /// <summary>
        /// Search scope depends on the implementation; the in-memory one searches the whole tree
        /// from its root.
        /// </summary>
        public T Get<T>(Guid id) where T : ArchNodeBase
        {
            return Get_Core<T>(id);
        }

        protected abstract ArchNodeBase Copy_Core(INodeStorage newParentNodeStorage);

        protected abstract void Move_Core(INodeStorage newParent);

        protected abstract void Erase_Core(bool bEraseDrawingEntities);

        protected abstract T Get_Core<T>(Guid id) where T : ArchNodeBase;

        /// <summary>
        /// startingNode decides whether this storage's own node can be the result or the search
        /// starts at the parent.
        /// </summary>
        public T GetFirstAncestor<T>(HierarchyAscendStartsWith startingNode) where T : ArchNodeBase
        {
            return GetFirstAncestor_Core<T>(startingNode);
        }

        public IEnumerable<T> GetLinks<T>() where T : ArchNodeBase
        {
            return GetLinks_Core<T>();
        }

        protected abstract T GetFirstAncestor_Core<T>(HierarchyAscendStartsWith startingNode) where T : ArchNodeBase;

        protected abstract IEnumerable<T> GetLinks_Core<T>() where T : ArchNodeBase;
    }
}
