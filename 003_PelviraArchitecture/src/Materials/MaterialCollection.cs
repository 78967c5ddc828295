/*
 * Presents the material library as an ICollection<Material> keyed by name, without holding any
 * items itself. Every member opens a fresh library instance and reads the whole list through
 * GetMaterials. Every change writes the complete list back with SetMaterials, so each edit costs a
 * full reload and rewrite. Names compare ordinally and case-sensitively. Add refuses duplicates,
 * AddRange can rename them, and the indexer replaces an entry by removing and re-adding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture.Materials
{
    /// <summary>
    /// Коллекция материалов
    /// </summary>
    class MaterialCollection : ICollection<Material>, IMaterialCollection
    {
        /// <summary>
        /// A new library object is built on every access. The name is fully qualified because,
        /// inside this namespace, MaterialLibrary alone would resolve to the static class of that
        /// name.
        /// </summary>
        private static Pelvira.Architecture.MaterialLibrary MaterialLibrary
        {
            get { return new Pelvira.Architecture.MaterialLibrary(); }
        }

        /// <summary>
        /// Получает список из всех материалов из базы
        /// </summary>
        private static List<Material> GetMaterials()
        {
            List<Material> materials = new List<Material>();

            List<string> names = MaterialLibrary.GetMaterialNames();
            foreach (String name in names)
            {
                IMaterial mat = null;
                // Names the library lists but cannot resolve are dropped. Each hit is wrapped in a
                // new Material, so callers get fresh objects on every call.
                if (MaterialLibrary.TryGetMaterial(name, ref mat))
                {
                    materials.Add(new Material(mat));
                }
            }

            return materials;
        }

        #region IMaterialCollection Members

        public void Add(Material item)
        {
            if (item == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(item.Name))
            {
                return;
            }

            IMaterial mat = null;
            // An existing name makes Add a silent no-op. Replacing an entry goes through the
            // indexer setter instead.
            if (MaterialLibrary.TryGetMaterial(item.Name, ref mat))
            {
                return;
            }

            List<Material> materials = GetMaterials();
            materials.Add(item);

            MaterialLibrary.SetMaterials(ConvertMaterials(materials));
        }

        public void AddRange(IEnumerable<Material> items, bool bAddPostfix)
        {
            if (items == null)
            {
                return;
            }

            // Materialises the input once, so the checks and the loop below do not enumerate it
            // twice.
            Material[] arrItems = items as Material[] ?? items.ToArray();
            if (items == null || !arrItems.Any())
            {
                return;
            }

            Dictionary<String, Int32> nameIndices = new Dictionary<string, int>();

            List<Material> materials = GetMaterials();

            foreach (Material item in arrItems)
            {
                if(!String.IsNullOrEmpty(item.Name))
                {
                    // Compared against the growing list, so duplicates within the batch itself are
                    // caught too. Items with empty names are skipped entirely.
                    if(materials.Any(m => String.Equals(m.Name, item.Name)))
                    {
                        if (!bAddPostfix)
                        {
                            continue;
                        }

                        if (!nameIndices.ContainsKey(item.Name))
                        {
                            nameIndices.Add(item.Name, 2);
                        }

                        string baseName = item.Name;
                        string newName;
                        do
                        {
                            // The counter starts at 2 per base name and lasts for the whole call.
                            // With Brick and Brick2 stored, a new Brick tries Brick2, takes
                            // Brick3, and the next Brick in the batch gets Brick4. The caller's
                            // object is renamed in place.
                            newName = baseName + nameIndices[baseName]++;
                        }
                        while (materials.Any(m => String.Equals(m.Name, newName)));
                        item.Name = newName;

                    }

                    // Renamed names skip counters whose result already matches a stored name.
                    materials.Add(item);
                }
            }

            MaterialLibrary.SetMaterials(ConvertMaterials(materials));
        }

        public bool Remove(Material item)
        {
            IMaterial material = null;
            // Only the name decides. If several entries share it, only the first is dropped, and
            // false means nothing was written.
            if (MaterialLibrary.TryGetMaterial(item.Name, ref material))
            {
                List<Material> materials = GetMaterials();

                for (int i = 0; i < materials.Count; i++)
                {
                    if (string.Equals(materials[i].Name, item.Name))
                    {
                        materials.RemoveAt(i);
                        break;
                    }
                }

                MaterialLibrary.SetMaterials(ConvertMaterials(materials));

                return true;
            }

            return false;
        }

        public bool Contains(Material item)
        {
            List<string> names = MaterialLibrary.GetMaterialNames();
            // Compares names only, using the name list without loading any material.
            return names.Contains(item.Name);
        }

        public void Clear()
        {
            MaterialLibrary.SetMaterials(ConvertMaterials(new List<Material>()));
        }

        public void CopyTo(Material[] array, int arrayIndex)
        {
            GetMaterials().CopyTo(array, arrayIndex);
        }

        public IEnumerator<Material> GetEnumerator()
        {
            return GetMaterials().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int Count
        {
            // Loads every material, so only names that resolve are counted.
            get { return GetMaterials().Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool TryGetMaterial(string materialName, out Material material)
        {
            foreach (Material item in GetMaterials())
            {
                // string.Equals is ordinal and case-sensitive here, so brick does not match Brick.
                if (string.Equals(item.Name, materialName))
                {
                    material = item;
                    return true;
                }
            }

            material = null;
            return false;
        }

        public Material this[string materialName]
        {
            get
            {
                Material material;
                if (TryGetMaterial(materialName, out material))
                {
                    return material;
                }

                return null;
            }

            // Assigning a material replaces the stored one. Remove drops the old entry so that
            // Add, which ignores existing names, writes the new one.
            set
            {
                if (value == null)
                {
                    // найти и удалить материал
                    foreach (Material material in GetMaterials())
                    {
                        // Setting null removes every entry with that name, one Remove call per
                        // match.
                        if (string.Equals(material.Name, materialName))
                        {
                            this.Remove(material);
                        }
                    }
                }
                else
                {
                    // проверим
                    if (!string.Equals(materialName, value.Name))
                    {
                        // The key must equal value.Name, so a material cannot be stored under
                        // another name.
                        throw new ArgumentOutOfRangeException(
                            string.Format(
                                "Попытка установить материал с именем \"{0}\" в библиотеку материалов с именем \"{1}\"."
                                , value.Name, materialName));
                    }

                    // удалим материал
                    this.Remove(value);

                    // добавим материал
                    this.Add(value);
                }

            }
        }

        #endregion

        private static List<IMaterial> ConvertMaterials(IEnumerable<Material> materials)
        {
            // Casts each Material to IMaterial to build the list that SetMaterials takes.
            return materials.Select(a => (IMaterial)a).ToList();
        }
    }
}
