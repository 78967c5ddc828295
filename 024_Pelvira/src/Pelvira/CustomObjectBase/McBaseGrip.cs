using System.Collections.Generic;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;

namespace Pelvira.CustomObjectBase
{
    /// <summary>
    /// Определяет базовый класс для Ручек пользовательских объектов
    /// </summary>
    public partial class McBaseGrip
    {
        /// <summary>
        /// The owner custom object; commands are forwarded to it.
        /// </summary>
        internal McCustomBase m_base;
        /// <summary>
        /// Unmanaged grip data created in the constructor; the pointer stays set for the grip's
        /// lifetime.
        /// </summary>
        unsafe internal McNetGripData* m_pGripData;
        internal MoveGripsDelegate MoveGrips;
        public object Tag;
        public int Id;

        public virtual void FireMouseMove(object obj, InputEventArgs entInfo, Vector3d offset) { }

        internal virtual void FireCommandEvent(uint cmd)
        {
            this.FireOnCommand(m_base, (int)cmd);
        }

        public virtual void FireOnCommand(object obj, int cmd) { }
        // Шаг 3. Перемещение узла
        public virtual void FireMoveGrip(object obj, Vector3d offset) { }

        #region Ручки с контекстным меню
        // Добавляет клиентские пункты в меню между стандартными
        public virtual void FireGetContextMenu(object obj, List<ContextMenuItem> __unnamed001) { }

        #endregion

        /// <summary>
        /// Тип ручки. Ручки бывают 
        /// </summary>
        public enum GripType
        {
            /// <summary>
            /// Простая ручка, реагирующая только на перемещение мыши. Выполняется "одиночное" действие
            /// при отпускании левой кнопки мыши.
            /// </summary>
            Simple = 0,
            /// <summary>
            /// Циклическая ручка, переключающаяся между несколькими ручками по нажатию клавиши CTRL
            /// и отпускании установленной ручки. У циклической ручки может быть сохранен режим, который
            /// устанавливается ею при следующей вставке.
            /// </summary>
            Button = 2,
            /// <summary>
            /// Блэк бокс для вывода списка ручек
            /// </summary>
            PopupMenu = 1,
            /// <summary>
            /// Интерактивная ручка, предоставляющая интерактивный курсор.
            /// </summary>
            Interactive = 4
        }

        /// <summary>
        /// Определяет внешний вид пользовательской ручки
        /// </summary>
        public enum GripAppearance
        {
            /// <summary>
            /// Several names share a value (for example Rotate and Circle are both 2), so a value
            /// cannot be turned back into a unique name.
            /// </summary>
            Standard = 0,
            Square = 1,
            Triangle = 4,
            Rotate = 2,
            Circle = 2,
            Mirror = 6,
            PopupMenu = 3,
            SpinTriangle = 4,
            Plus = 7,
            TextAlign = 8,
            InsertVertex = 9,
            Rectangle = 9,
            Move = 10,
            Rhombus = 10,
            AlignTo = 11,
            BigSquare = 12,
            Minus = 13,
            SwitchOn = 14,
            SwitchOff = 15,
            Congruence = 16,
            Arrow = 17,
            Edit = 18,
            Enter = 19
        }

        /// <summary>
        /// The base versions report no cycling modes, mode id 0 and no mode; cycling grips override
        /// them.
        /// </summary>
        public virtual void FireGetCycleModes(object obj,out List<McCycleGripMode> gripModes)
        {
            gripModes = null;
        }

        public virtual void FireGetCurrentCycleModeId(object obj,out uint id)
        {
            id = 0;
        }

        public virtual void FireGetCycleMode(object obj,uint id, out McCycleGripMode gripMode)
        {
            gripMode = null;
        }

        public virtual void FireSetCurrentCycleModeId(object obj,uint id)
        {
        }

        public unsafe McBaseGrip()
        {
            m_pGripData = McNetGripData._Construct(this);
        }

        /// <summary>
        /// Задает внешний вид ручки
        /// </summary>
        /// <param name="appearance">Описывает внешний вид курсора</param>
        /// <param name="toolTip">Относящаяся к ручке подсказка</param>
        public void SetAppearanceAndText(GripAppearance appearance, string toolTip)
        {
            this.Appearance = appearance;
            this.ToolTip = toolTip;
        }

    }
}
