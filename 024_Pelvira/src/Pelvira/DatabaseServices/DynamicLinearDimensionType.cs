namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// Тип динамического линейного размера
    /// </summary>
    public enum DynamicLinearDimensionType
    {
        /// <summary>
        /// Тип размера не определен
        /// </summary>
        Simple = 1,
        /// <summary>
        /// Размер, параллельный основному звену шаблона
        /// </summary>
        Aligned = 4,
        /// <summary>
        /// Вертикальный размер
        /// </summary>
        Vertical = 3,
        /// <summary>
        /// Горизонтальный размер
        /// </summary>
        Horizontal = 2        
    }
}
