using System;
using Pelvira.Objects;
using Pelvira;

namespace McKM.UI.Models
{
    /// <summary>
    /// Свойство длина объекта - класс присутствует здесь тк стоковая длина вернет 0, но отвращает она пустую строку.
    /// Это может быть необходимо, что бы не показывать в строке свойства в гриде - иначе пользователь думает, что длина пластины равна 0
    /// </summary>
    public class Multi_IMcDynamicProperties_KmObjectInstances_LengthProperty : KmMultiObjectsProperty
    {
        /// <summary>
        /// первый заход на редактирование
        /// </summary>
        private bool m_bInitialEdit;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="objects"></param>
        public Multi_IMcDynamicProperties_KmObjectInstances_LengthProperty(IMcDynamicProperties[] objects, bool isInitialEdit)
            : base(objects, "prtGeomLength")
        {
            m_bInitialEdit = isInitialEdit;
        }
        /// <summary>
        /// Получить значение
        /// </summary>
        public override object GetValue()
        {
            object objVal = base.GetValue();

            // A zero length is blanked only on the first edit. Later on, a real zero is shown as
            // 0.
            if (m_bInitialEdit && (objVal is double) && ((double)objVal == 0))
            {
                return String.Empty;
            }

            return objVal;
        }
    }
}
