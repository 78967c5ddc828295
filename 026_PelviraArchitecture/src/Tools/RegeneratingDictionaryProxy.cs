using System;
using System.Collections.Generic;

namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Класс - прокси для словаря, который при отсутствии требуемого значения соответствующим
    /// ключом, при запросе, добавляет в словарь значение по ключу со значением по умолчанию
    /// </summary>
    class RegeneratingDictionaryProxy
    {
        #region Конструкторы
                
        public RegeneratingDictionaryProxy( IDictionary<string, object> dictionary )
        {
            if( dictionary == null )
                throw new ArgumentNullException("dictionary");

            _dictionary = dictionary;
        }
        #endregion

        #region Методы

        /// <summary>
        /// A missing key or a null stored value is replaced by defaultValue, which is stored and
        /// returned. Non-null stored values are returned unchanged. A null defaultValue is stored
        /// as well, so the next call writes again.
        /// </summary>
        public object GetValue( string key, object defaultValue )
        {
            if (_dictionary.ContainsKey(key))
            {
                var value = _dictionary[key];

                if (value != null)
                    return value;
            }

            _dictionary[key] = defaultValue;

            return defaultValue;
        }

        #endregion

        #region Нереализованные или поля компилятора

        private readonly IDictionary<string, object> _dictionary;
        #endregion
    }
}
