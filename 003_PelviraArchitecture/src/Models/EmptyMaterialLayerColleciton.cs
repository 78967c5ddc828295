/*
 * Placeholder material layer collection for "not specified". It reports the null object id, the
 * NotSpecified resource text and an empty, non-reversed layer set, and rejects every write with
 * InvalidOperationException.
 */
using System;
using System.ComponentModel;
using Pelvira;
using Pelvira.Architecture.ClassicModels;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.ModelsObjectsConfiguration.PropertiesBrowserClassicMode;
using Pelvira.Geometry.ComponentModel;
using Pelvira.ObjectModels;

namespace Pelvira.Architecture.Models
{
    class EmptyMaterialLayerColleciton : IMaterialLayerCollectionNode
    {
        public Guid Id
        {
            get
            {
                return McObjectId.Null.ToGuid();
            }
        }



        public string Name
        {
            get
            {
                return Pelvira.Architecture.Properties.Resources.NotSpecified;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }



        public MaterialLayerCollectionBase Materials
        {
            get
            {
                // A new empty collection is returned on each read, so layers added to it are not
                // kept.
                return new MaterialLayerCollection();
            }
            set
            {
                throw new InvalidOperationException();
            }
        }



        public bool ComponentsAreReversed
        {
            get
            {
                return false;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }



        public System.ComponentModel.ICustomTypeDescriptor Properties { get; private set; }



        /// <summary>
        /// Any two instances of exactly this type are equal, so every placeholder compares equal to
        /// every other one; subclasses and other types do not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            else
                return true;
        }



        public override int GetHashCode()
        {
            // Consistent with Equals, because all instances share the same Name text.
            return Name.GetHashCode();
        }



        public override string ToString()
        {
            return Name;
        }
    }
}
