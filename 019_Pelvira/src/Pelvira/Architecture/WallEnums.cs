namespace Pelvira.Architecture
{
    /// <summary>
    /// Выравнивание оси стены.
    /// </summary>
    public enum WallJusttify
    {
        /// <summary>
        /// The numeric values are stored, so they must not change.
        /// </summary>
        Left = 0,
        Center = 1,
        Right = 2,
        FromBaseLine = 3
    }

    /// <summary>
    /// Тип стены.
    /// </summary>
    public enum WallType
    {
        /// <summary>
        /// The numbers are not consecutive and are stored, so they must be kept as they are.
        /// </summary>
        Main = 11,
        Internal = 12,
        Partition = 13,
        DblPartition = 29
    }
}
