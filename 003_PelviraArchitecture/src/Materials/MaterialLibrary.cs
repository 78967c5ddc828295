/*
 * Exposes one shared MaterialCollection, created once in a static field, to the rest of the
 * assembly.
 */
namespace Pelvira.Architecture.Materials
{
    static class MaterialLibrary
    {
        private static readonly MaterialCollection g_materials = new MaterialCollection();

        public static MaterialCollection Materials
        {
            get { return MaterialLibrary.g_materials; }
        }
    }
}
