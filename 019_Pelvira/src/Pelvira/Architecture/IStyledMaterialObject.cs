namespace Pelvira.Architecture
{
    /// <summary>
    /// Объект со стилем и слоями материалов.
    /// </summary>
    internal interface IStyledMaterialObject
    {
        /// <summary>
        /// Стиль объекта.
        /// </summary>
        StyleNode Style { get; }

        /// <summary>
        /// Слои материалов.
        /// </summary>
        MaterialLayerCollectionBase Materials { get; }

        /// <summary>
        /// Толщина.
        /// </summary>
        double Thickness { get; set; }
    }
}
