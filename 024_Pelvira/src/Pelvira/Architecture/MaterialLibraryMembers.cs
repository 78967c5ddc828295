using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Materials;

namespace Pelvira.Architecture
{
    /// <summary>
    /// The host's library of materials, shared by every drawing: the names it holds, a material by
    /// its name, and the whole list replaced at once.
    /// </summary>
    public partial class MaterialLibrary
    {
        public List<string> GetMaterialNames()
        {
            return NativeMaterialLibrary.Materials.Select(material => material.Name).ToList();
        }

        /// <summary>
        /// Gives a copy of the material of that name; false when the library holds none.
        /// </summary>
        public bool TryGetMaterial(string name, ref IMaterial material)
        {
            var found = NativeMaterialLibrary.Materials.FirstOrDefault(m => string.Equals(m.Name, name));
            if (found == null)
                return false;
            material = new PTMaterial(found);
            return true;
        }

        public void SetMaterials(List<IMaterial> materials)
        {
            NativeMaterialLibrary.Materials = materials.Select(material => (IMaterial)new PTMaterial(material)).ToList();
        }
    }
}
