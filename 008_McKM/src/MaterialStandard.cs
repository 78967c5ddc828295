using System.Collections.Generic;

namespace McKM
{
    /// <summary>A standard of materials read from the materials file (MaterialStore): its name and its materials.</summary>
    public class MaterialStandard
    {
        public MaterialStandard(string name, List<string> materials)
        {
            Name = name;
            Materials = materials;
        }

        public string Name { get; }

        public List<string> Materials { get; }
    }
}
