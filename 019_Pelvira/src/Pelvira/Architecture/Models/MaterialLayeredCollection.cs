/*
 * Provides two in-memory material layer collection nodes: a fixed "NotSpecified" placeholder whose
 * instances all compare equal, and a plain settable one with its own fresh Guid.
 */
using System;
using System.ComponentModel;

namespace Pelvira.Architecture.Models
{
    internal class EmptyMaterialLayerColleciton : IMaterialLayerCollectionNode
    {
        public ICustomTypeDescriptor Properties { get; private set; }

        public Guid Id => McObjectId.Null.ToGuid();

        public string Name
        {
            get { return "NotSpecified"; }
            // Assignments are ignored so the name stays constant, and the converter maps that
            // exact text back to a placeholder.
            set {}
        }

        public MaterialLayerCollection Materials
        {
            // Each read returns a new, empty collection, so changes made to it are not kept.
            get { return new MaterialLayerCollection(); }
            set { throw new InvalidOperationException(); }
        }

        public bool ComponentsAreReversed
        {
            get { return false; }
            set { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Any two instances of exactly this type are equal, so placeholders created separately by
        /// the converter match each other; instances of subclasses do not, because the runtime
        /// types must match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The hash comes from the constant name, which agrees with the type-based equality.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }


    internal class PocoMaterialLayerCollection : IMaterialLayerCollectionNode
    {
        public PocoMaterialLayerCollection() : this(new MaterialLayerCollection(), string.Empty)
        {

        }

        public PocoMaterialLayerCollection(MaterialLayerCollection materials, string name)
        {
            Materials = materials;
            Name = name;
            // A new Guid is drawn for each construction, so two instances with the same name and
            // materials still have different ids.
            Id = Guid.NewGuid();
        }

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public MaterialLayerCollection Materials { get; set; }

        public bool ComponentsAreReversed { get; set; }

        public override string ToString()
        {
            return Name;
        }

        public ICustomTypeDescriptor Properties { get; private set; }
    }
}
