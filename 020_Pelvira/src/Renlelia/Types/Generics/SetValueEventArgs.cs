using System;

namespace Renlelia.Types.Generics
{
    /// <summary>
    /// Предоставляет данные для события установки значения.
    /// </summary>
    /// <typeparam name="T">Тип элемента массива.</typeparam>
    [Serializable]
    public class SetValueEventArgs<T> : EventArgs
    {
        #region Members

        CustomArrayWithSeter<T> parent;
        int index;
        T value;

        #endregion

        #region Properties

        /// <summary>
        /// Возвращает исходное значение или устанавливает новое.
        /// </summary>
        public T Value { get { return value; } set { parent[index] = value; } }

        /// <summary>
        /// Возвращает индекс.
        /// </summary>
        public int Index { get { return index; } }

        #endregion

        #region Constructor

        internal SetValueEventArgs(int index, T value, CustomArrayWithSeter<T> parent)
        {
            this.parent = parent;
            this.index = index;
            this.value = value;
        }

        #endregion

    }

}
