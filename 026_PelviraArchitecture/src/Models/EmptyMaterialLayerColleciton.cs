/*
 * An immutable, empty material layer collection, used to reset a construction's material layers.
 * It has a null object id and a "not specified" name, and it always reads as an empty layer list.
 * Every setter throws, and all instances of this exact type compare equal.
 */
using System;
using System.ComponentModel;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.Properties;

using Pelvira.Architecture.Ifc;

namespace Pelvira.Architecture.Models
{
    /// <summary>
    /// Пустая коллекция используемая для сброса материальных слоев конструкции
    /// </summary>
    internal class EmptyMaterialLayerColleciton : IMaterialLayerCollectionNode
    {
        public ICustomTypeDescriptor Properties { get; private set; }
        /// <summary>
        /// The id is the Guid form of McObjectId.Null.
        /// </summary>
        public Guid Id { get { return Pelvira.McObjectId.Null.ToGuid(); } }

        public string Name
        {
            get { return Resources.NotSpecified; }
            // The name cannot be changed, and any assignment throws.
            set { throw new InvalidOperationException(); }
        }

        public MaterialLayerCollectionBase Materials
        {
            // Each read returns a new, empty MaterialLayerCollection, so changes to it are not
            // kept.
            get { return new MaterialLayerCollection(); }
            set { throw new InvalidOperationException(); }
        }

        public bool ComponentsAreReversed
        {
            get { return false; }
            set { throw new InvalidOperationException(); }
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Subclasses never equal this class. Any two instances of exactly this type are equal.
            if (obj.GetType() != GetType()) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // All instances share one name, so they share one hash code, which matches Equals.
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
