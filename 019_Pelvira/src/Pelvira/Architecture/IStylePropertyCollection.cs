using System.Collections.Generic;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Интерфейс доступа к свойствам в диспетчере свойств.
    /// </summary>
    internal interface IStylePropertyCollection : IEnumerable<StyleProperty>
    {
        /// <summary>
        /// Создает новое свойство или вводит его в область видимости диспетчера.
        /// </summary>
        void Add(string propertyName, object value);

        /// <summary>
        /// Скрывает свойство в области видимости диспетчера.
        /// </summary>
        void Remove(string propertyName);

        /// <summary>
        /// Есть свойство в области видимости диспетчера.
        /// </summary>
        bool Has(string propertyName);

        /// <summary>
        /// Есть свойство непосредственно в диспетчере.
        /// </summary>
        bool HasOwn(string propertyName);

        /// <summary>
        /// Возвращяет объект свойства.
        /// </summary>
        StyleProperty GetProperty(string name);
    }
}
