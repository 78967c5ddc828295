/*
 * A plain, in-memory material layer collection, with a name, a layer list, a reversal flag and a
 * random id. It is not tied to any stored node.
 */
using System;
using System.ComponentModel;
using Pelvira.Architecture.Materials;

using Pelvira.Architecture.Ifc;

namespace Pelvira.Architecture.Models
{
    /// <summary>
    /// Коллекция материальных слоев конструкции
    /// </summary>
    internal class PocoMaterialLayerCollection : IMaterialLayerCollectionNode
    {
        /// <summary>
        /// The default collection is empty, with an empty name.
        /// </summary>
        public PocoMaterialLayerCollection():
            this(new MaterialLayerCollection(), string.Empty)
        {
        }

        public PocoMaterialLayerCollection(MaterialLayerCollectionBase materials, string name)
        {
            Materials = materials;
            Name = name;
            // Each instance gets a new random Guid, so two collections with the same content still
            // have different ids. Equality is by reference, since Equals is not overridden.
            Id = System.Guid.NewGuid();
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public MaterialLayerCollectionBase Materials { get; set; }
        /// <summary>
        /// This defaults to false.
        /// </summary>
        public bool ComponentsAreReversed { get; set; }

        public override string ToString()
        {
            return Name;
        }
        public ICustomTypeDescriptor Properties { get; private set; }
    }
}
