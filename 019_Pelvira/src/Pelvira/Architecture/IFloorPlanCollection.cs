using System.Collections.Generic;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Описывает интерфейс коллекции объектов типа FloorPlanNode.
    /// </summary>
    internal interface IFloorPlanCollection : IEnumerable<FloorPlanNode>
    {
        /// <summary>
        /// Создает новый объект типа FloorPlanNode.
        /// </summary>
        /// <param name="floorPlanName">Имя нового объекта FloorPlanNode.</param>
        /// <returns>Новый объект типа FloorPlanNode.</returns>
        FloorPlanNode Create(string floorPlanName);
    }
}
