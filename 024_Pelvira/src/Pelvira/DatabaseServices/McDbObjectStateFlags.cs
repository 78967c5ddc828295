using System;
using System.Linq;

namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// Перечень всех возможных состояний объекта БД
    /// </summary>
    [Flags]
    public enum McDbObjectStateFlags
    {
        /// <summary>
        /// объект только для чтения
        /// </summary>
        ReadOnly = 0x0200,
        /// <summary>
        /// Change sDocData while document in progress
        /// </summary>
        GraphicsOnlyUpdate = 0x400000,
        // Call OnErase all time when delete object from memory
        CallOnEraseAlways = 0x200000,
        // For correct draw hyperlink on section symbol
        HyperlinkChanged = 0x0000100000,
        // Введено для возможности редактирования в режиме просмотра
        BlockMenuEdit = 0x00080000,
        /// <summary>
        /// Введен для объекта с состояниями в узле дерева
        /// </summary>
        ForceUpdate = 0x00040000,
        /// <summary>
        /// Обновляется в данный момент
        /// </summary>
        Updating = 0x00020000,
        /// <summary>
        /// Реакторы списка реакторов объекта документа
        /// </summary>
        ReactorsModified = 0x00010000,
        /// <summary>
        /// Объект не зависит от внешних точек привязки примитивов
        /// </summary>
        ExIndependent = 0x00008000,
        /// <summary>
        /// Включен ли объект в контейнер, содержащий внешние файлы как примитивы
        /// </summary>
        ExtFileIncapsulate = 0x00004000,
        /// <summary>
        /// Объект обязательно сохранять всегда
        /// </summary>
        NecessaryObj = 0x00002000,
        // For update dialogs in ADT
        /// <summary>
        /// Custom property changed (OnUpdateCustomProps will be called)
        /// </summary>
        CustomPropChanged = 0x00001000,
        /// <summary>
        /// объект находится в каких-либо внешних ссылках
        /// </summary>
        InRefTreeUpdate = 0x00000800,
        /// <summary>
        /// размер описанного прямоугольника не действителен
        /// </summary>
        NeedRebuildBound = 0x00000100,
        /// <summary>
        /// The named states are separate bits and combine with |; test them with a mask, not with
        /// ==.
        /// </summary>
        Doc3d = 0x00000040,
        /// <summary>
        /// Объект размечается
        /// </summary>
        Editing = 0x00000020,
        /// <summary>
        /// Объект выбран рамкой
        /// </summary>
        Highlighted = 0x00000010,
        /// <summary>
        /// Erased, UndoSaved and Changed take the lowest bits, 0x04, 0x02 and 0x01, and may be set
        /// together with any other state.
        /// </summary>
        Erased = 0x00000004,
        UndoSaved = 0x00000002,
        Changed = 0x00000001
    }
}
