namespace Pelvira.Architecture
{
    /// <summary>
    /// Сигнализирует о том, что объект содержит слои материалов.
    /// </summary>
    public interface IMaterialLayersObject
    {
        /// <summary>
        /// Слои материалов.
        /// </summary>
        MaterialLayerCollectionBase Materials {get; set;}

        /// <summary>
        /// Порядок компонент.
        /// </summary>
        bool ComponentsAreReversed { get; set; }
    }
}
