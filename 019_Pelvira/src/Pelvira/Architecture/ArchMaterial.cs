/*
 * Describes a named material with an optional category, a priority and an optional hatch geometry,
 * and treats two materials as equal when their names match. The hatch is cloned whenever it is
 * assigned, so each material holds its own copy.
 */
using System;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    public class ArchMaterial
    {
        public ArchMaterial(string name)
        {
            Name = name;
            Category = null;
            Priority = 1;
            Hatch = null;
        }

        public ArchMaterial(string name, string category, int priority, EntityGeometry hatchGeometry)
        {
            Name = name;
            Category = category;
            Priority = priority;
            Hatch = hatchGeometry;
        }

        public ArchMaterial(ArchMaterial material)
        {
            Name = material.Name;
            Category = material.Category;
            Priority = material.Priority;
            Hatch = material.Hatch;
        }

        public string Name { get; set; }
        public string Category { get; set; }
        public int Priority { get; set; }

        EntityGeometry _hatch;
        public EntityGeometry Hatch
        {
            get { return _hatch          ;  }
            set
            {
                // Every constructor assigns through this setter, so even the copy constructor
                // gives the new material its own clone rather than sharing the source's hatch.
                _hatch = value == null ? null : (EntityGeometry)value.Clone();
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ArchMaterial;
            if (other is null)
            {
                return false;
            }

            // Only Name decides equality, ordinal and case-sensitive; two materials with null
            // names are equal, which matches the 0 hash returned for a null name.
            return string.Equals(this.Name, other.Name);
        }

        public override int GetHashCode()
        {
            if (Name is null)
            {
                return 0;
            }
            else
            {
                return Name.GetHashCode();
            }
        }
    }
}
