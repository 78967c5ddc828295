using Pelvira.DataServices;
using System;

namespace Pelvira.Architecture
{
    /// <summary>
    ///     Интерфейс корневого узла реквизитов проекта.
    /// </summary>
    internal interface IProjectNode : IModelObjectWithProperties, IModelObject
    {
        /// <summary>
        /// Имя исходного IFC-файла
        /// </summary>
        string IfcFileName { get; }
        
        /// <summary>
        /// Время последней записи исходного IFC-файла
        /// </summary>
        DateTime IfcFileLastModificationUtcTime { get; }
    }
}
