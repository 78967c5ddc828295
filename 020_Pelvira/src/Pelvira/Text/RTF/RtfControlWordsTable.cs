using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Хранитель таблицы управляющих последовательностей.
    /// </summary>
    public class RtfControlWordsTable : IEnumerable<KeyValuePair<string, RtfControlWordMetadata>>
    {
        #region Data members.

        /// <summary>
        /// Базовая таблица, в которой происходит поиск управляющей последовательности.
        /// </summary>
        private RtfControlWordsTable _baseTable;

        /// <summary>
        /// Таблица.
        /// </summary>
        private readonly Dictionary<string, RtfControlWordMetadata> _table;

        /// <summary>
        /// Таблица только для чтения.
        /// </summary>
        private bool _readonly;

        #endregion

        #region Constructors.

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public RtfControlWordsTable()
        {
            _table = new Dictionary<string, RtfControlWordMetadata>();
        }

        /// <summary>
        /// Конструктор, у которого можно указать таблицу, в которой будет происходить дальнейший поиск управляющих последовательностей.
        /// </summary>
        /// <param name="baseTable">Базовая таблица для поиска управляющих последовательностей.</param>
        public RtfControlWordsTable(RtfControlWordsTable baseTable)
            : this()
        {
            // A null base is allowed and simply ends the lookup chain. The base is held by
            // reference, so later changes to it show through lookups here.
            _baseTable = baseTable;
        }
        #endregion

        #region Properties.

        /// <summary>
        /// Получить метаданные, описывающие управляющую последовательность.
        /// </summary>
        /// <param name="controlWord">Управляющая последовательность.</param>
        /// <returns>Метаданные по указанной управляющей последовательности.</returns>
        public RtfControlWordMetadata this[string controlWord]
        {
            get
            {
                RtfControlWordMetadata table = null;

                // The indexer reads only this table and never falls back to the base table; use
                // TryGetMetadata for a lookup through the chain. A missing word yields null, while
                // a null key throws from Dictionary.
                if (!this._table.TryGetValue(controlWord, out table))
                {
                    return null;
                }

                return table;
            }
            set
            {
                // The setter fails silently: when sealed, or when the key is null or empty, or
                // when the value is null, the assignment is dropped without an exception. Unlike
                // Add, an existing entry is overwritten.
                if (!this.IsReadonly && !String.IsNullOrEmpty(controlWord) && value != null)
                    _table[controlWord] = value;
            }
        }

        /// <summary>
        /// Базовая таблица для поиска управляющих последовательностей.
        /// </summary>
        public RtfControlWordsTable BaseTable
        {
            get
            {
                return this._baseTable;
            }
        }

        /// <summary>
        /// Флаг, указывающий, что таблица доступна только для чтения.
        /// </summary>
        public bool IsReadonly
        {
            get
            {
                return this._readonly;
            }
        }
        #endregion

        #region Public methods.

        /// <summary>
        /// Добавить в таблицу управляющую последовательность с обработчиком по умолчанию.
        /// </summary>
        /// <param name="controlWord">Управляющая последовательноть.</param>
        /// <param name="type">Параметр последовательности.</param>
        /// <returns>В случае удачной вставки возвращает true, в ином - false.</returns>
        public bool Add(string controlWord, RtfControlWordType type)
        {
            // Wraps the type in fresh metadata and follows the same rules and false results as the
            // other overload.
            return this.Add(controlWord, new RtfControlWordMetadata(type));
        }

        /// <summary>
        /// Добавить управляющую последовательность в таблицу, указав обработчик управляющей последовательности.
        /// </summary>
        /// <param name="controlWord">Управляющая последовательноть.</param>
        /// <param name="controlWordMetadata">Метаданные по управляющей последовательности.</param>
        /// <returns>В случае удачной вставки возвращает true, в ином - false.</returns>
        public bool Add(string controlWord, RtfControlWordMetadata controlWordMetadata)
        {
            // Add returns false rather than throwing. A sealed table, a null or empty word and
            // null metadata all give false, and so does a duplicate word, whose ArgumentException
            // from Dictionary.Add is swallowed by the catch below.
            if (!this.IsReadonly && !String.IsNullOrEmpty(controlWord) && controlWordMetadata != null)
            {
                try
                {
                    this._table.Add(controlWord, controlWordMetadata);
                    return true;
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Проверяет, есть ли заданная управляющая последовательность в таблице.
        /// </summary>
        /// <param name="controlWord">Управляющая последовательность для поиска.</param>
        /// <returns>Если найдена, то возвращает <see langword="true"/>; в ином случае, возвращает <see langword="false"/>.</returns>
        public bool Contains(string controlWord)
        {
            // This overload ignores the base table and throws on a null word, because it calls
            // Dictionary.ContainsKey directly.
            return this._table.ContainsKey(controlWord);
        }

        /// <summary>
        /// Проверяет есть ли управляющая последовательность в данной таблице, либо в базовой.
        /// </summary>
        /// <param name="controlWord">Искомая управляющая последовательность.</param>
        /// <param name="table">Таблица, в которой найдена управляющая последовательность.</param>
        /// <returns>true в случае нахождения, в ином - false.</returns>
        public bool Contains(string controlWord, out RtfControlWordsTable table)
        {
            // Only this table's own dictionary is checked before delegating; the out table names
            // the nearest table holding the word, so a caller can tell a local override from an
            // inherited one.
            if (this._table.ContainsKey(controlWord))
            {
                table = this;
                return (true);
            }
            else if (this._baseTable != null)
            {
                // The recursion ends at the first table without a base; a chain that loops back on
                // itself would never end.
                return _baseTable.Contains(controlWord, out table);
            }
            else
            {
                table = null;
                return false;
            }
        }

        /// <summary>
        /// Получить пары {RTF-control word, RTF action assiciated with control word}
        /// </summary>
        /// <returns>Итератор всех пар в таблице</returns>
        public IEnumerator<KeyValuePair<string, RtfControlWordMetadata>> GetEnumerator()
        {
            // Enumeration covers only this table's own entries, never those of the base table, and
            // follows Dictionary order, which is not insertion order once entries have been
            // removed.
            return this._table.GetEnumerator();
        }

        /// <summary>
        /// Удалить управляющую последовательность и связанное с ней действие из таблицы.
        /// </summary>
        /// <param name="controlWord">Управляющая последовательность</param>
        /// <returns>В случае положительного исхода, true, в ином - false.</returns>
        public bool Remove(string controlWord)
        {
            // A sealed table or a null word gives false instead of an exception; an absent word
            // also gives false.
            return this.IsReadonly ? false : ( controlWord == null ) ? false: this._table.Remove(controlWord);
        }

        /// <summary>
        /// Сделать таблицу только для чтения.
        /// </summary>
        /// <remarks>После запечатывания таблицы добавление и удаление пар не выполняется.</remarks>
        public void Seal()
        {
            // Sealing cannot be undone, since nothing clears the flag. It blocks Add, Remove and
            // the indexer setter on this table only, not on the base table, and metadata objects
            // already stored stay reachable through lookups and enumeration.
            this._readonly = true;
        }

        /// <summary>
        /// Получить метаданные, описывающие управляющую последовательность.
        /// </summary>
        /// <param name="controlWord">Управляющая последовательность.</param>
        /// <param name="controlWordMetadata">Метаданные, описывающие управляющую последовательность.</param>
        /// <returns><see langword="true"/> если метаданные найдены; иначе - <see langword="false"/>.</returns>
        public bool TryGetMetadata(string controlWord, out RtfControlWordMetadata controlWordMetadata)
        {
            // The search looks in this table first and then walks down the base chain, so an entry
            // here hides one of the same word in any base table. When nothing is found anywhere,
            // controlWordMetadata is left null.
            return this._table.TryGetValue(controlWord, out controlWordMetadata) || (this._baseTable != null && this._baseTable.TryGetMetadata(controlWord, out controlWordMetadata));
        }

        #endregion

        #region IEnumerable Members.
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._table.GetEnumerator();
        }
        #endregion
    }
    #region RtfElementOccuredEventArgs class.

    /// <summary>
    /// Данные о событии, происходящим при возникновении конца или начала элемента.
    /// </summary>
    public class RtfElementOccuredEventArgs : EventArgs
    {
        /// <summary>
        /// Данные при событии (устарело).
        /// </summary>
        private readonly object _data;

        /// <summary>
        /// Тип элемента.
        /// </summary>
        private readonly RtfElementType _elementType;

        /// <summary>
        /// <see langword="true"/>, если событие возникло при конце элемента;
        /// <see langword="false"/> - при начале элемента.
        /// </summary>
        private readonly bool _elementEnd;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="elementType">Тип элемента.</param>
        /// <param name="elementEnd">
        /// <see langword="true"/>, если событие возникло при конце элемента;
        /// <see langword="false"/> - при начале элемента.
        /// </param>
        public RtfElementOccuredEventArgs(RtfElementType elementType, bool elementEnd)
        {
            this._elementType = elementType;
            this._elementEnd = elementEnd;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="elementType">Тип элемента.</param>
        /// <param name="elementEnd">
        /// <see langword="true"/>, если событие возникло при конце элемента;
        /// <see langword="false"/> - при начале элемента.
        /// </param>
        /// <param name="data">Данные при событии (устарело).</param>
        public RtfElementOccuredEventArgs(RtfElementType elementType, bool elementEnd, object data)
            : this(elementType, elementEnd)
        {
            // Data is left null whenever the two-argument constructor is used.
            this._data = data;
        }

        /// <summary>
        /// Данные при событии.
        /// </summary>
        /// <remarks>Устарело.</remarks>
        public object Data
        {
            get
            {
                return this._data;
            }
        }

        /// <summary>
        /// Тип элемента.
        /// </summary>
        public RtfElementType ElementType
        {
            get
            {
                return this._elementType;
            }
        }

        /// <summary>
        /// <see langword="true"/>, если событие возникло при конце элемента;
        /// <see langword="false"/> - при начале элемента.
        /// </summary>
        public bool ElementEnd
        {
            get
            {
                return this._elementEnd;
            }
        }
    }

    #endregion

    /// <summary>
    /// Событие при нахождении текстового фрагмента.
    /// </summary>
    public class RtfTextFragmentOccurredEventArgs : EventArgs
    {
        #region Data members.

        /// <summary>
        /// Текстовый фрагмент.
        /// </summary>
        private readonly string _text;

        #endregion

        #region Constructors.

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="text">Текстовый фрагмент.</param>
        public RtfTextFragmentOccurredEventArgs(string text)
        {
            this._text = text;
        }
        #endregion

        #region Public methods.

        /// <summary>
        /// Текстовый фрагмент.
        /// </summary>
        public string Text
        {
            get
            {
                return this._text;
            }
        }
        #endregion
    }
}
