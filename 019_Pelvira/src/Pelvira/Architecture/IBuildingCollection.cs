using System.Collections.Generic;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Описывает интерфейс коллекции объектов типа BuildingNode.
    /// </summary>
    internal interface IBuildingCollection : IEnumerable<BuildingNode>
    {
        /// <summary>
        /// Создает новый объект типа BuildingNode.
        /// </summary>
        /// <param name="name">Имя нового объекта BuildingNode.</param>
        /// <returns>Новый объект типа BuildingNode.</returns>
        BuildingNode Create(string name);
    }
}
