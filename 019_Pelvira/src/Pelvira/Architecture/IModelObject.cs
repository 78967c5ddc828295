using Pelvira.DataServices;
using System;

namespace Pelvira.Architecture
{
    /// <summary>
    ///     Общий интерфейс именованных объектов модели.
    /// </summary>
    internal interface IModelObject
    {
        /// <summary>
        /// Identifier of the model object.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Имя.
        /// </summary>
        string Name { get; set; }
    }
}
