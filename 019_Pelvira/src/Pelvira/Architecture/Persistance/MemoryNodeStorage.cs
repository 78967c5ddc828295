/*
 * Keeps a tree of node storages in memory, each with two property dictionaries, a parent link, an
 * ordered child list and groups of related storages keyed by node type. Lookups by id and searches
 * for links start at the root found through parent links and walk the tree depth-first. Writing
 * null to a property removes its key and reading a missing key gives null, so a stored null never
 * exists. Copies are built through virtual factories for the storage and for the node, using the
 * node's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.Persistance
{
    internal class MemoryNodeStorage : NodeStorageBase
    {
        /// <summary>
        /// Two separate property namespaces; the same name can hold different values in each.
        /// </summary>
        enum PropertyStorageType
        {
            Prj,
            Obj
        }

        /// <summary>
        /// Both dictionaries are created up front because the property helpers index _properties by
        /// storage type directly and would throw on a missing entry; the fresh Guid is what
        /// Get_Core matches.
        /// </summary>
        public MemoryNodeStorage()
        {
            _properties[PropertyStorageType.Prj] = new Dictionary<string, dynamic>();
            _properties[PropertyStorageType.Obj] = new Dictionary<string, dynamic>();
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Sets only the parent link; adding this storage to the parent's child list is left to
        /// AddChild_Core and Copy_Core.
        /// </summary>
        public MemoryNodeStorage(MemoryNodeStorage parent) : this()
        {
            _parentNodeStorage = parent;
        }

        protected override string Name_Core { get; set; }

        protected override bool IsDefault_Core => false;

        public override ArchNodeBase ArchNode { get; set; }

        protected override ArchNodeBase LinkTo_Core { get; set; }

        /// <summary>
        /// ToArray returns a snapshot, so callers can change properties while enumerating the
        /// names.
        /// </summary>
        protected override IEnumerable<string> GetPrjPropertyNames_Core()
        {
            return _properties[PropertyStorageType.Prj].Keys.ToArray();
        }

        protected override dynamic GetPrjProperty_Core(string propertyName)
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

        protected override dynamic GetObjProperty_Core(string propertyName)
        {
            return GetPropertyBase(propertyName, PropertyStorageType.Obj);
        }

        protected override void SetObjProperty_Core(string propertyName, object value)
        {
            SetPropertyBase(propertyName, value, PropertyStorageType.Obj);
        }

        /// <summary>
        /// The storage comes from the virtual factory so subclasses get children of their own type;
        /// it is linked to the node and appended, which fixes child order.
        /// </summary>
        protected override INodeStorage AddChild_Core(ArchNodeBase node)
        {
            var nodeStorage = CreateNodeStorage(this);
            nodeStorage.ArchNode = node;
            _childNodeStorages.Add(nodeStorage);
            return nodeStorage;
        }

        /// <summary>
        /// Pre-order: each child's node is added before its own descendants when deep is set, and
        /// children whose node is not T are still searched. Example: if A holds site B, which holds
        /// building C, GetChildren of buildings with deep set, asked of A, returns C.
        /// </summary>
        protected override IEnumerable<T> GetChildren_Core<T>(bool bDeep)
        {
            var nodesList = new List<T>();
            foreach (var nodeStorage in _childNodeStorages)
            {
                if (nodeStorage == null)
                {
                    continue;
                }

                var node = nodeStorage.ArchNode as T;
                if (node != null)
                {
                    nodesList.Add(node);
                }

                if (bDeep)
                {
                    // Recursion goes through the public GetChildren, so an override of it also
                    // changes deep results.
                    nodesList.AddRange(nodeStorage.GetChildren<T>(bDeep));
                }
            }

            return nodesList;
        }

        /// <summary>
        /// Groups are keyed by the exact type argument; a missing group gives an empty sequence,
        /// and storages whose node is not TNode are skipped.
        /// </summary>
        protected override IEnumerable<TNode> GetGroup_Core<TNode>()
        {
            List<MemoryNodeStorage> nodeStorages;
            if (_groups.TryGetValue(typeof(TNode), out nodeStorages))
            {
                return nodeStorages.Select(nodeStorage => nodeStorage.ArchNode).OfType<TNode>().Select(node => node);
            }

            return Enumerable.Empty<TNode>();
        }

        /// <summary>
        /// Replaces the whole group for typeof(TNode), the compile-time type argument, so it has to
        /// be read back with the same type argument; nodes whose storage is not a MemoryNodeStorage
        /// are left out.
        /// </summary>
        protected override void SetGroup_Core<TNode>(IEnumerable<TNode> groupNodes)
        {
            _groups[typeof(TNode)] = groupNodes.Select(node => node.NodeStorage).OfType<MemoryNodeStorage>().ToList();
        }

        /// <summary>
        /// Builds a new storage under the new parent, copies name and link, copies the children
        /// recursively into it, then the properties and groups, and only last creates the node of
        /// the same runtime type. Property values are shared by reference, and copied group lists
        /// still point at the original storages.
        /// </summary>
        protected override ArchNodeBase Copy_Core(INodeStorage newParentNodeStorage)
        {
            var memoryNodeStorage = (MemoryNodeStorage)newParentNodeStorage;
            var nodeStorage = CreateNodeStorage(memoryNodeStorage);
            memoryNodeStorage._childNodeStorages.Add(nodeStorage);
            nodeStorage.Name_Core = Name_Core;
            nodeStorage.LinkTo_Core = LinkTo_Core;

            foreach (var childNode in _childNodeStorages)
            {
                childNode.CopyNode(nodeStorage);
            }

            foreach (var propertyStorageType in _properties)
            {
                CopyPropertiesTo(nodeStorage, propertyStorageType.Key);
            }

            foreach (var group in _groups)
            {
                nodeStorage._groups[group.Key] = group.Value.ToList();
            }

            var newNode = CreateArchNode(nodeStorage);
            if (newNode != null)
            {
                nodeStorage.ArchNode = newNode;

                return newNode;
            }

            // Reached when the node type has no public constructor taking an INodeStorage.
            throw new ApplicationException("Constructor not found");
        }

        /// <summary>
        /// Detaches from the old parent when there is one and appends to the new parent's child
        /// list; properties, children and id stay with this storage.
        /// </summary>
        protected override void Move_Core(INodeStorage newParentNodeStorage)
        {
            var newParent = (MemoryNodeStorage)newParentNodeStorage;
            var oldParent = _parentNodeStorage;

            oldParent?._childNodeStorages.Remove(this);
            _parentNodeStorage = newParent;
            _parentNodeStorage._childNodeStorages.Add(this);
        }

        protected override void Erase_Core(bool bEraseDrawingEntities)
        {
            if (bEraseDrawingEntities)
            {
                // Iterates a snapshot because each child's Erase removes it from this list;
                // without the flag, children stay attached to this storage while it leaves its
                // parent.
                foreach (var childNode in ChildNodeStorages.ToArray())
                {
                    childNode.Erase(true);
                }
            }

            _parentNodeStorage?.RemoveChild(this);
        }

        /// <summary>
        /// Searches the whole tree from the root, this storage included, and returns null when no
        /// id matches or the matching node is not TNode.
        /// </summary>
        protected override TNode Get_Core<TNode>(Guid id)
        {
            var nodeStorage = RootNodeStorage.Find(nodeStorage1 => nodeStorage1.Id == id);
            return nodeStorage?.ArchNode as TNode;
        }

        #region Inheritance

        /// <summary>
        /// Walks parent links from either this storage or its parent until a node of type T is
        /// found, returning null after passing the root.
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
                    throw new ArgumentOutOfRangeException(nameof(parent));
            }

            while (nodeStorage != null && !(nodeStorage.ArchNode is T))
            {
                nodeStorage = nodeStorage._parentNodeStorage;
            }

            return nodeStorage != null ? (T)nodeStorage.ArchNode : default(T);
        }

        /// <summary>
        /// Collects every storage in the tree whose LinkTo equals this storage's node, in
        /// pre-order, keeping only nodes of type TNode.
        /// </summary>
        protected override IEnumerable<TNode> GetLinks_Core<TNode>()
        {
            return RootNodeStorage.FindAll(nodeStorage => Equals(nodeStorage.LinkTo, ArchNode))
                                  .Select(nodeStorage => nodeStorage.ArchNode)
                                  .OfType<TNode>()
                                  .Select(node => node);
        }

        #endregion

        #region Private members

        private MemoryNodeStorage _parentNodeStorage;

        private readonly Dictionary<PropertyStorageType, Dictionary<string, dynamic>> _properties = new Dictionary<PropertyStorageType, Dictionary<string, dynamic>>();
        private readonly List<MemoryNodeStorage> _childNodeStorages = new List<MemoryNodeStorage>();
        private readonly Dictionary<Type, List<MemoryNodeStorage>> _groups = new Dictionary<Type, List<MemoryNodeStorage>>();

        /// <summary>
        /// Returns the live child list, which Erase_Core copies before iterating.
        /// </summary>
        private IEnumerable<MemoryNodeStorage> ChildNodeStorages
        {
            get
            {
                _childNodeStorages.ForEach(nodeStorage =>
                {
                });
                return _childNodeStorages;
            }
        }

        /// <summary>
        /// Follows parent links to the top, so its cost grows with depth; Get_Core and
        /// GetLinks_Core search from here.
        /// </summary>
        private MemoryNodeStorage RootNodeStorage
        {
            get
            {
                var node = this;
                while (node._parentNodeStorage != null)
                {
                    node = node._parentNodeStorage;
                }
                return node;
            }
        }

        /// <summary>
        /// Pre-order: this storage is tested before its children's subtrees.
        /// </summary>
        private IEnumerable<MemoryNodeStorage> FindAll(Predicate<MemoryNodeStorage> predicate)
        {
            var result = new List<MemoryNodeStorage>();
            if (predicate(this))
            {
                result.Add(this);
            }

            foreach (var _childNodeStorage in _childNodeStorages)
            {
                result.AddRange(_childNodeStorage.FindAll(predicate));
            }

            return result;
        }

        /// <summary>
        /// Select is lazy, so FirstOrDefault stops at the first child subtree that holds a match,
        /// and the result is the first match in pre-order.
        /// </summary>
        private MemoryNodeStorage Find(Predicate<MemoryNodeStorage> predicate)
        {
            if (predicate(this))
            {
                return this;
            }

            return _childNodeStorages.Select(nodeStorage => nodeStorage.Find(predicate))
                              .FirstOrDefault(nodeStorage => nodeStorage != null);
        }

        /// <summary>
        /// Overwrites matching keys and keeps keys the target already has that the source lacks.
        /// </summary>
        private void CopyPropertiesTo(MemoryNodeStorage nodeStorage, PropertyStorageType propertyStorageType)
        {
            foreach (var prjProperty in _properties[propertyStorageType])
            {
                nodeStorage._properties[propertyStorageType][prjProperty.Key] = prjProperty.Value;
            }
        }

        private dynamic GetPropertyBase(string exifName, PropertyStorageType storageType)
        {
            return !_properties[storageType].ContainsKey(exifName) ? null : _properties[storageType][exifName];
        }

        /// <summary>
        /// Null is how removal is expressed; NodeStorageBase's Remove methods depend on this.
        /// </summary>
        private void SetPropertyBase(string exifName, dynamic value, PropertyStorageType storageType)
        {
            if (value == null)
            {
                _properties[storageType].Remove(exifName);
                return;
            }

            _properties[storageType][exifName] = value;
        }

        void RemoveChild(MemoryNodeStorage childNodeStorage)
        {
            _childNodeStorages.Remove(childNodeStorage);
        }

        /// <summary>
        /// Overriding keeps children of the same runtime type as their parent, which the exact type
        /// checks in CopyNode and Move need.
        /// </summary>
        protected virtual MemoryNodeStorage CreateNodeStorage(MemoryNodeStorage parentNodeStorage)
        {
            return new MemoryNodeStorage(parentNodeStorage);
        }

        protected virtual ArchNodeBase CreateArchNode(INodeStorage nodeStorage)
        {
            // Uses the runtime type of this storage's node and looks only for a public instance
            // constructor with one INodeStorage parameter; null tells Copy_Core to throw.
            var constructorInfo = ArchNode.GetType().GetConstructor(new Type[] { typeof(INodeStorage) });
            return constructorInfo != null ? (ArchNodeBase)constructorInfo.Invoke(new object[] { nodeStorage }) : null;
        }

        #endregion
    }
}
