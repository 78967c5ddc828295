/*
 * Plain in-memory material layer collection with a settable name, layer set and reversal flag, and
 * an id generated for each instance.
 */
using System;
using System.ComponentModel;
using Pelvira;
using Pelvira.Architecture.ClassicModels;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.ModelsObjectsConfiguration.Converters;
using Pelvira.Architecture.ModelsObjectsConfiguration.PropertiesBrowserClassicMode.Typed;
using Pelvira.DynamicProperties;
using Pelvira.Geometry.ComponentModel;

namespace Pelvira.Architecture.Models
{
    class PocoMaterialLayerCollection : IMaterialLayerCollectionNode
    {
        /// <summary>
        /// Defaults to an empty layer collection and an empty name.
        /// </summary>
        public PocoMaterialLayerCollection()
            : this(new MaterialLayerCollection(), string.Empty)
        { }



        public PocoMaterialLayerCollection(MaterialLayerCollectionBase materials, string name)
        {
            this.Materials = materials;
            this.Name = name;
            // Each instance gets a new Guid, so two collections with the same layers and name
            // still have different ids. Equals is not overridden, so instances compare by
            // reference.
            this.Id = Guid.NewGuid();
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
