/*
 * Presents the material store as an editable collection of Material objects that keeps no copy of
 * its own. Each read asks a fresh store object for the material names, looks each one up and wraps
 * it. Each change rebuilds that full list, edits it in memory and passes the whole list back
 * through SetMaterials. The static MaterialLibrary class exposes one shared MaterialCollection,
 * but any two reads can still differ if the store changes between them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture.Materials
{
    internal static class MaterialLibrary
    {
        #region Public interface module

        /// <summary>
        /// Returns the same collection instance every time; the instance reads the store on demand,
        /// so holding it never goes stale.
        /// </summary>
        public static MaterialCollection Materials
        {
            get { return g_materials; }
        }

        #endregion

        #region Machine generated code

        private static readonly MaterialCollection g_materials = new MaterialCollection();

        #endregion
    }

    internal class MaterialCollection : IMaterialCollection
    {
        #region Auxiliary functions, variables

        /// <summary>
        /// Builds a new store object on every access, so each call below talks to a separate
        /// instance.
        /// </summary>
        private static Pelvira.Architecture.MaterialLibrary MaterialLibrary
        {
            get { return new Pelvira.Architecture.MaterialLibrary(); }
        }

        /// <summary>
        /// Материалы в виде класса, унаследованного от библиотечного.
        /// </summary>
        private static List<Material> GetMaterials()
        {
            // Names whose lookup fails are skipped, so the result can be shorter than the name
            // list; each hit is wrapped in a new Material.
            var materials = new List<Material>();
            var materialNames = MaterialLibrary.GetMaterialNames();
            foreach (var materialName in materialNames)
            {
                IMaterial libMaterial = null;
                if (!MaterialLibrary.TryGetMaterial(materialName, ref libMaterial)) continue;
                materials.Add(new Material(libMaterial));
            }
            return materials;
        }

        #endregion

        #region Type ICollection<Material> members

        public void Add(Material item)
        {
            // A null item, an empty name or a name already in the store is ignored without error,
            // so Add never creates a duplicate.
            if (item == null) return;
            if (string.IsNullOrEmpty(item.Name)) return;

            IMaterial material = null;
            if (MaterialLibrary.TryGetMaterial(item.Name, ref material)) return;

            // Appends to a snapshot of the whole store and writes it all back, so existing
            // materials keep their order and the new one ends up last.
            var materials = GetMaterials();
            materials.Add(item);
            MaterialLibrary.SetMaterials(ConvertMaterials(materials));
        }

        public void AddRange(IEnumerable<Material> items, bool bAddPostfix)
        {
            if (items == null)
                return;
            // An array is used as given; any other sequence is read once into an array, so a lazy
            // source is not enumerated twice.
            var materialsToAdd = (items as Material[]) ?? items.ToArray();
            if (!materialsToAdd.Any())
                return;

            // Holds the next numeric suffix to try for each base name during this call only.
            var materialsMap = new Dictionary<string, int>();
            var currentMaterials = GetMaterials();
            foreach (var item in materialsToAdd)
            {
                if (string.IsNullOrEmpty(item.Name))
                    continue;

                // Names are compared case-sensitively, and each accepted item is added to
                // currentMaterials, so a repeat name within the batch itself also counts as a
                // clash.
                if (currentMaterials.Any(material => string.Equals(material.Name, item.Name)))
                {
                    // Without the postfix option, a clashing item is dropped and the rest of the
                    // batch continues.
                    if (!bAddPostfix) continue;

                    if (!materialsMap.ContainsKey(item.Name))
                        materialsMap.Add(item.Name, 2);

                    // The caller's item is renamed in place. Three items named "Brick" over an
                    // existing "Brick" become "Brick2", "Brick3", "Brick4"; a counter whose name
                    // is already stored is skipped.
                    var baseName = item.Name;
                    do
                        item.Name = baseName + materialsMap[baseName]++;
                    while (currentMaterials.Any(material => string.Equals(material.Name, item.Name)));
                }

                currentMaterials.Add(item);

            }
            // One write-back happens for the whole batch, after all renaming is done.
            MaterialLibrary.SetMaterials(ConvertMaterials(currentMaterials));
        }

        public bool Remove(Material item)
        {
            IMaterial material = null;
            // The result depends only on the name, so any Material with a matching name removes
            // the stored one.
            if (MaterialLibrary.TryGetMaterial(item.Name, ref material))
            {
                var materials = GetMaterials();
                for (var i = 0; i < materials.Count; i++)
                {
                    if (!string.Equals(materials[i].Name, item.Name)) continue;
                    // Only the first match is removed before the shortened list is written back.
                    materials.RemoveAt(i);
                    break;
                }
                MaterialLibrary.SetMaterials(ConvertMaterials(materials));
                return true;
            }
            return false;
        }

        public bool Contains(Material item)
        {
            var libMaterials = MaterialLibrary.GetMaterialNames();
            // Checks names only; no materials are built for this test.
            return libMaterials.Contains(item.Name);
        }

        public void Clear()
        {
            // Writes an empty list back to the store.
            MaterialLibrary.SetMaterials(ConvertMaterials(new List<Material>()));
        }

        public void CopyTo(Material[] array, int arrayIndex)
        {
            GetMaterials().CopyTo(array, arrayIndex);
        }

        #endregion

        #region Type IEnumerable<Material> members

        public IEnumerator<Material> GetEnumerator()
        {
            // Enumerates a snapshot, so changing the collection while iterating does not break the
            // loop.
            return GetMaterials().GetEnumerator();
        }

        #endregion

        #region Type IEnumerable members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Public interface module

        public int Count
        {
            // Builds the whole wrapped list just to count it, so each read is a full pass over the
            // store.
            get { return GetMaterials().Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool TryGetMaterial(string materialName, out Material material)
        {
            // Linear, case-sensitive search over a fresh snapshot; a name that is not found yields
            // null and false.
            foreach (var mat in GetMaterials())
            {
                if (!string.Equals(mat.Name, materialName)) continue;
                material = mat;
                return true;
            }
            material = null;
            return false;
        }

        public Material this[string materialName]
        {
            get
            {
                Material material;
                return TryGetMaterial(materialName, out material) ? material : null;
            }
            set
            {
                if (value == null)
                {
                    // Removing while looping is allowed because GetMaterials returns a new list,
                    // not the live store.
                    foreach (var mat in GetMaterials())
                    {
                        if (!string.Equals(mat.Name, materialName)) continue;
                        Remove(mat);
                    }
                    return;
                }
                // The key must equal the material's own name, so the setter can never rename a
                // material.
                if (!string.Equals(materialName, value.Name))
                    throw new System.ArgumentOutOfRangeException(
                        string.Format(
                            "Попытка установить материал с именем \"{0}\" в библиотеку материалов с именем \"{1}\".",
                            value.Name, materialName));

                // Replace is done as remove then add; Add skips names already in the store, so the
                // removal must come first.
                Remove(value);
                Add(value);
            }
        }
        #endregion

        private static List<IMaterial> ConvertMaterials(IEnumerable<Material> materials)
        {
            return materials.Select(material => (IMaterial) material).ToList();
        }
    }
}
