using System;

namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// Флаги поведения динамического обмера
    /// </summary>
    [Flags]
    public enum DynamicDimensionMode
    {
        /// <summary>
        /// Обмер не действует
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Обмер действует
        /// </summary>
        Constraint = 0x01,

        /// <summary>
        /// Обмер активен
        /// </summary>
        Active = 0x02,

        /// <summary>
        /// Обмер не виден (VisibilityMode = 0)
        /// </summary>
        Invisible = 0x04,

        /// <summary>
        /// Обмер подсвечен (VisibilityMode = 2)
        /// </summary>
        Highlighted = 0x08,

        /// <summary>
        /// (VisibilityMode = 3)
        /// </summary>
        Editable = 0x10,

        /// <summary>
        /// (VisibilityMode = 4)
        /// </summary>
        AlignCamera = 0x20
    }
}
