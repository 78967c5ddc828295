/*
 * Shows the "plateLength" value of the selected objects through the shared multi-selection
 * property, with a stored -1 displayed as an empty string. Any other value, including null, is
 * passed through unchanged.
 */
using System;
using Pelvira.Objects;
using Pelvira;

namespace McKM.UI.Models
{
    public class Multi_IMcDynamicProperties_Plates_LengthProperty : Multi_IMcDynamicProperties_Objects_Property
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="objects"></param>
        public Multi_IMcDynamicProperties_Plates_LengthProperty(IMcDynamicProperties[] objects)
            : base(objects, "plateLength")
        {

        }
        /// <summary>
        /// Получить значение
        /// </summary>
        public override object GetValue()
        {
            object objVal = base.GetValue();

            // The value matches only when it is a boxed double equal to -1; an int or float -1 is
            // passed through.
            if ((objVal is double) && ((double)objVal == -1))
            {
                return String.Empty;
            }

            return objVal;
        }
    }
}
