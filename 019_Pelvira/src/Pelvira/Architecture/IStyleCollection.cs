using System.Collections.Generic;

namespace Pelvira.Architecture
{
    /// <summary>
    ///     Внутренний интерфейс коллекции стилей объектов.
    /// </summary>
    internal interface IStyleCollection : IModelObject
    {
        /// <summary>
        /// Стили, являющиеся дочерними для данной групы стилей (обычно не могут быть установлены на объектах).
        /// </summary>
        IEnumerable<StyleNode> ChildStyles { get; }

        /// <summary>
        /// Создает новый объект типа StyleInstance.
        /// </summary>
        /// <returns>Новый объект типа StyleInstance.</returns>
        StyleNode CreateStyle();

        /// <summary>
        /// Категория стиля, для того, чтобы был понятен контекст.
        /// </summary>
        StyleCategory Category { get; }

        /// <summary>
        /// Если задано поместить данный стиль в указанную группу.
        /// </summary>
        StyleGroupNode StyleGroup { get; }
    }
}
