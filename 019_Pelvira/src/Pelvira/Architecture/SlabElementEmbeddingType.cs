namespace Pelvira.Architecture
{
    /// <summary>
    /// Тип встроенного в перекрытие элемента.
    /// </summary>
    public enum SlabElementEmbeddingType
    {
        /// <summary>
        /// How an element is embedded in a slab.
        /// </summary>
        Convex = 0,
        Concave = 1,
        Opening = 2
    }
}
