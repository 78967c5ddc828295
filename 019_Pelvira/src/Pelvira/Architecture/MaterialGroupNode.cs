/*
 * A group of material layer collection nodes under the materials root, tagged with a style
 * category. The category is stored as a string property and cached in a field. Adding or removing
 * a collection through this group raises CollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class MaterialGroupNode : ArchNodeBase
    {
        /// <summary>
        /// Cached Category. A value of None means storage has not been read yet.
        /// </summary>
        StyleCategory _category;

        public MaterialGroupNode(MaterialsRootNode parent, StyleCategory category)
            : base(parent)
        {
            // Goes through the setter, so the category is written to storage and cached at once.
            Category = category;
        }

        public MaterialGroupNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        const string CategoryPropertyKey = "category";

        public StyleCategory Category
        {
            get
            {
                // None is used as the "not yet read" marker: while the cached value is None, each
                // read goes back to storage. A group whose stored category really is None is
                // re-read on every access.
                if (_category == StyleCategory.None)
                {
                    string category = GetProperty<string>(CategoryPropertyKey);
                    _category = StyleCategoryTools.From(category);
                }
                return _category;
            }
            internal set
            {
                // Written through AsString and read back through From, so those two must map each
                // category to itself.
                SetProperty(CategoryPropertyKey, StyleCategoryTools.AsString(value));
                _category = value;
            }
        }

        public event EventHandler CollectionChanged;

        /// <summary>
        /// A null argument is ignored without raising the event. Otherwise the node is erased and
        /// then subscribers are notified.
        /// </summary>
        public void Remove(MaterialLayerCollectionNode materials)
        {
            if (materials != null)
            {
                materials.Erase();
                OnCollectionChanged();
            }
        }

        public IEnumerable<MaterialLayerCollectionNode> Materials
        {
            get { return GetChildren<MaterialLayerCollectionNode>(); }
        }

        public MaterialLayerCollectionNode Add(MaterialLayerCollectionBase materials, string name)
        {
            // The constructor makes the new node a child of this group; its materials and name are
            // set in the initializer.
            MaterialLayerCollectionNode result = new MaterialLayerCollectionNode(this)
            {
                Materials = materials,
                Name = name
            };

            OnCollectionChanged();

            return result;
        }

        public MaterialLayerCollectionNode GetMaterials(Guid id)
        {
            // Looks up a child collection by Id; returns null when no child matches.
            return Materials.FirstOrDefault(material => material.Id == id);
        }

        /// <summary>
        /// Matches by Id only, so any node carrying the Id of one of this group's collections
        /// counts as present.
        /// </summary>
        public bool HasMaterials(IMaterialLayerCollectionNode node)
        {
            if (node == null)
            {
                return false;
            }
            MaterialLayerCollectionNode materials = GetMaterials(node.Id);
            return materials != null;
        }

        protected virtual void OnCollectionChanged()
        {
            // Does nothing when there are no subscribers.
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
