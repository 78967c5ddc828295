using Pelvira.Objects;
using Pelvira;

namespace McKM.UI.Models
{
    /// <summary>
    /// Свойтво размера по ширине пластин
    /// </summary>
    public class Multi_IMcDynamicProperties_Plates_WidthProperty : Multi_IMcDynamicProperties_Objects_Property
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="objects"></param>
        public Multi_IMcDynamicProperties_Plates_WidthProperty(IMcDynamicProperties[] objects)
            : base(objects, "plateWidth")
        {

        }
        /// <summary>
        /// Сбросить признак начальной установки ширины у всех пластин
        /// </summary>
        public void ClearWidthSetted()
        {
            if (m_objects == null)
                return;

            foreach (IMcDynamicProperties obj in m_objects)
            {
                // Objects that are not KmPlateInstance are skipped.
                KmPlateInstance plate = obj as KmPlateInstance;

                if (plate != null)
                {
                    plate.Clear_InitialWidthIsSet();
                }
            }
        }
    }
}
