using System.Collections.Generic;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Описывает интерфейс коллекции объектов типа StandardStoreyNode.
    /// </summary>
    internal interface IStoreyCollection : IEnumerable<StandardStoreyNode>
    {
        /// <summary>
        /// Создает новый объект типа StandardStoreyNode, используя одно определение уровня.
        /// </summary>
        /// <param name="name">Имя нового объекта StandardStoreyNode.</param>
        /// <param name="level">Описание фиксированного уровня.</param>
        /// <returns>Новый объект типа StandardStoreyNode.</returns>
        StandardStoreyNode Create(string name, LevelNode level);

        /// <summary>
        /// Создает новый объект типа StandardStoreyNode, используя коллекцию определений уровней.
        /// </summary>
        /// <param name="name">Имя нового объекта StandardStoreyNode.</param>
        /// <param name="levels">Описания фиксированного уровня.</param>
        /// <returns>Новый объект типа StandardStoreyNode.</returns>
        StandardStoreyNode Create(string name, IEnumerable<LevelNode> levels);
    }
}
