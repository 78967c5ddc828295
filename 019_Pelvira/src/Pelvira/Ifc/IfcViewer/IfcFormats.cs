using System;

namespace Pelvira.Ifc.IfcViewer
{
    /// <summary>
    /// Типы форматов Ifc-файлов
    /// </summary>
    [Flags]
    internal enum IfcFormats
    {
        /// <summary>
        /// Расширение не определено
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Файл с расширением .ifc
        /// </summary>
        Ifc = 0x1,
        /// <summary>
        /// Файл с расширением .ifcxml
        /// </summary>
        IfcXml = 0x2,
        /// <summary>
        /// Файл с расширением .ifczip
        /// </summary>
        IfcZip = 0x4,
        /// <summary>
        /// Все расширения
        /// </summary>
        All = 0x7,
    }
}
