using Pelvira.Geometry;

namespace Pelvira.Architecture.Materials
{
    /// <summary>A material of the architecture: its name, category, priority and hatch.</summary>
    public interface IMaterial
    {
        string Name { get; set; }
        string Category { get; set; }
        int Priority { get; set; }
        EntityGeometry Hatch { get; set; }
    }

    /// <summary>
    /// A material of the project's material layers: the library's material (ArchMaterial, which a
    /// material layer holds) as the architecture's IMaterial.
    /// </summary>
    public class Material : ArchMaterial, IMaterial
    {
        public Material(string name) : base(name)
        {
        }

        public Material(string name, string category) : base(name, category, 1, null)
        {
        }

        public Material(string name, string category, int priority, EntityGeometry hatchGeometry)
            : base(name, category, priority, hatchGeometry)
        {
        }

        public Material(IMaterial material) : base(material.Name, material.Category, material.Priority, material.Hatch)
        {
        }
    }
}
