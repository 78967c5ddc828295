using System;

namespace Pelvira.Wpf.Extensions
{
    /// <summary>
    /// Специфичные для окна параметры, которые ассоциированы с текущим окном.
    /// </summary>
    [Flags]
    public enum PersistedWindowParameters : uint
    {
        /// <summary>
        /// Zero sets no bits, so HasFlag(None) is true for any value. All sets every uint bit
        /// (0xFFFFFFFF), not just SizeAndLocation (0x0F), so X | Y | Width | Height does not equal
        /// All.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Положение левого верхнего угла окна по оси X.
        /// </summary>
        X = 0x01,

        /// <summary>
        /// Положение левого верхнего угла окна по оси Y.
        /// </summary>
        Y = 0x02,

        /// <summary>
        /// Ширина окна.
        /// </summary>
        Width = 0x04,

        /// <summary>
        /// Высота окна.
        /// </summary>
        Height = 0x08,

        /// <summary>
        /// Положение левого верхнего угла окна по осям X и Y.
        /// </summary>
        Location = X | Y,

        /// <summary>
        /// Размеры окна (по ширине и высоте).
        /// </summary>
        Size = Width | Height,

        /// <summary>
        /// Положение и размеры окна.
        /// </summary>
        SizeAndLocation = Location | Size,

        /// <summary>
        /// Все параметры.
        /// </summary>
        All = unchecked((uint)-1),
    }
}
