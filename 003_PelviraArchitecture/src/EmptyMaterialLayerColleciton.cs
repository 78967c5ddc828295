/*
 * Represents the choice of no material layer collection. It has a fixed null id, the localized
 * not-specified name and an empty layer list, and its setters throw so it cannot be edited. All
 * instances are interchangeable.
 */
using System;
using System.ComponentModel;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
    internal class EmptyMaterialLayerColleciton : IMaterialLayerCollectionNode
    {
        public Guid Id
        {
            get { return McObjectId.Null.ToGuid(); }
        }

        public string Name
        {
            get { return Resources.NotSpecified; }
            set { throw new InvalidOperationException(); }
        }

        public MaterialLayerCollectionBase Materials
        {
            // Returns a fresh empty collection on each call, so changes made to the result are
            // never kept.
            get { return new MaterialLayerCollection(); }
            set { throw new InvalidOperationException(); }
        }

        public bool ComponentsAreReversed
        {
            get { return false; }
            set { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Any two instances compare equal because only the runtime type is checked. This agrees
        /// with GetHashCode, which hashes the same constant Name for every instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((object)null == obj)
            {
                return false;
            }

            if ((object)this == obj)
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        public ICustomTypeDescriptor Properties { get; private set; }
    }
}
