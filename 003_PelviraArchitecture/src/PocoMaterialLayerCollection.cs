/*
 * In-memory material layer collection that is not persisted. Every field can be set except Id,
 * which is a new random Guid for each instance.
 */
using System;
using Pelvira.Architecture.Materials;
using System.ComponentModel;

namespace Pelvira.Architecture
{
    internal class PocoMaterialLayerCollection : IMaterialLayerCollectionNode
    {
        /// <summary>
        /// The default instance holds an empty layer list and an empty name.
        /// </summary>
        public PocoMaterialLayerCollection() : this(new MaterialLayerCollection(), string.Empty)
        {

        }

        public PocoMaterialLayerCollection(MaterialLayerCollectionBase materials, string name)
        {
            Materials = materials;
            Name = name;
                
            Id = Guid.NewGuid();
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public MaterialLayerCollectionBase Materials { get; set; }
        public bool ComponentsAreReversed { get; set; }

        public override string ToString()
        {
            return Name;
        }

        public ICustomTypeDescriptor Properties { get; private set; }
    }
}
