namespace Pelvira.Architecture
{
    /// <summary>
    /// Выравнивание перекрытия относительно оси.
    /// </summary>
    public enum SlabAxisAlignment
    {
        /// <summary>
        /// Custom alignment uses a separate offset from the axis.
        /// </summary>
        Top = 0,
        Center = 1,
        Bottom = 2,
        Custom = 3
    }

    /// <summary>
    /// Тип кромки перекрытия.
    /// </summary>
    public enum SlabEdgeType
    {
        /// <summary>
        /// Custom edges use a separate edge angle.
        /// </summary>
        Vertical = 0,
        Perpendicular = 1,
        Custom = 2
    }

    /// <summary>
    /// Тип перекрытия.
    /// </summary>
    public enum SlabType
    {
        /// <summary>
        /// Slab purpose.
        /// </summary>
        Floor = 0,
        Roof = 1,
        BaseSlab = 2
    }
}
