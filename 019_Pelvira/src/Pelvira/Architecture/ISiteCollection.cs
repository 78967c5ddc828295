using System.Collections.Generic;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Описывает интерфейс коллекции объектов типа SiteNameNode.
    /// </summary>
    internal interface ISiteCollection : IEnumerable<SiteNode>
    {
        /// <summary>
        /// Создает новый объект типа SiteNameNode.
        /// </summary>
        /// <param name="name">Имя нового объекта SiteNameNode.</param>
        /// <returns>Новый объект типа SiteNameNode.</returns>
        SiteNode Create(string name);
    }
}
