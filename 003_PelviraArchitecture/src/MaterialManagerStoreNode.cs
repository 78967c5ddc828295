/*
 * Keeps the material layer collections of one category as child nodes and raises CollectionChanged
 * when this class adds or removes one. The category is persisted as a string property and cached
 * after the first read. Collections are found by Id with a linear search over the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Stores materials of the same category, and knows the category it keeps.
    /// </summary>
    internal class MaterialManagerStoreNode : ArchNodeBase
    {
        private const string CategoryPropertyKey = "category";

        public MaterialManagerStoreNode(MaterialManagerNode parent, StoreyObjectCategory category) : base(parent)
        {
            // The setter both persists and caches the category, so the getter does not parse it
            // again for this instance.
            Category = category;
        }

        public MaterialManagerStoreNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {
        }

        public StoreyObjectCategory Category
        {
            get
            {
                if (_category == null)
                {
                    var strValue = GetPrjProperty<string>(CategoryPropertyKey);
                    // A null result from converting the stored string is treated as an invalid
                    // persisted value and throws; a valid category is cached in _category.
                    _category = (StoreyObjectCategory) strValue;
                    if (_category == null)
                    {
                        throw new InvalidOperationException(
                            string.Format(
                                "Invalid style category {0} was persisted for a material group. Expected one of {1}.",
                                strValue, typeof (StoreyObjectCategory).Name));
                    }
                }

                return _category;
            }
            internal set
            {
                SetPrjProperty(CategoryPropertyKey, (string)value);
                _category = value;
            }
        }

        private StoreyObjectCategory _category;

        public event EventHandler CollectionChanged;

        public void Remove(MaterialLayerCollectionNode materials)
        {
            var materialLayerCollectionNode = materials;
            // A null argument is ignored and raises no event.
            if (materialLayerCollectionNode != null)
            {
                materialLayerCollectionNode.Erase();
                OnCollectionChanged();
            }
        }

        public IEnumerable<MaterialLayerCollectionNode> Materials
        {
            get
            {
                return GetChildren<MaterialLayerCollectionNode>(false);
            }
        }

        public MaterialLayerCollectionNode Add(MaterialLayerCollectionBase materials, string name)
        {
            // Materials is assigned before Name, so the change notification sent from the
            // Materials setter sees the collection before it has a name.
            var materialNode = new MaterialLayerCollectionNode(this)
            {
                Materials = materials,
                Name = name
            };

            OnCollectionChanged();

            return materialNode;
        }

        public MaterialLayerCollectionNode GetMaterials(Guid id)
        {
            // Returns null when no child has the id.
            return Materials.FirstOrDefault(a => a.Id == id);
        }

        public bool HasMaterials(IMaterialLayerCollectionNode node)
        {
            if (node == null)
            {
                return false;
            }

            // True only when this store holds a child collection with the same Id.
            return GetMaterials(node.Id) != null;
        }

        protected virtual void OnCollectionChanged()
        {
            var handler = CollectionChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
