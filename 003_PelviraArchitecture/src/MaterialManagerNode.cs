/*
 * Holds a project's material stores, one MaterialManagerStoreNode child per storey object
 * category. Groups exposes them as a collection keyed by category that reads the node's children
 * on every access, so it reflects stores added or erased elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class MaterialManagerNode : ArchNodeBase
    {
        public MaterialManagerNode(ProjectNode parent) : base(parent)
        {
        }

        public MaterialManagerNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {
        }

        private MaterialGroupCollection _items;
        public ICategoryCollection<MaterialManagerStoreNode> Groups
        {
            get
            {
                // The wrapper is created once and cached; it keeps no list of stores of its own.
                return _items ?? (_items = new MaterialGroupCollection(this));
            }
        }

        private class MaterialGroupCollection : ICategoryCollection<MaterialManagerStoreNode>
        {
            private readonly MaterialManagerNode _owner;

            public MaterialGroupCollection(MaterialManagerNode owner)
            {
                _owner = owner;
            }

            public IEnumerator<MaterialManagerStoreNode> GetEnumerator()
            {
                return _owner.GetChildren<MaterialManagerStoreNode>(false).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public void Add(StoreyObjectCategory storeyObjectCategory)
            {
                // Adding a category that already has a store does nothing, so repeated calls keep
                // one store per category.
                if (this.FirstOrDefault(a => a.Category == storeyObjectCategory) == null)
                {
                    // The new node is not kept here; later enumeration finds it among the owner's
                    // children.
                    new MaterialManagerStoreNode(_owner, storeyObjectCategory);
                }
            }

            public MaterialManagerStoreNode this[StoreyObjectCategory category]
            {
                get
                {
                    // Each lookup scans the children. A missing category throws instead of
                    // creating a store, so Add must have been called for that category first.
                    var storeNode = this.FirstOrDefault(a => a.Category == category);
                    if (storeNode == null)
                    {
                        throw new InvalidOperationException("Access to a previously not created category.");
                    }

                    return storeNode;
                }
            }
        }
    }
}
