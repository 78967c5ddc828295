/*
 * Marks a property with one EntityProperties value, which is stored at construction and handed
 * back by GetEntityPropertyType; the usage settings allow it once per property and not on
 * inherited members.
 */
using System;


namespace Renlelia.GUI.Controls.McsPropertyGrid
{
    /// <summary>
    /// Класс для указания свойству типа свойств сущности AutoCAD.  
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class EntityPropertyAttribute : Attribute  
    {
        private EntityProperties m_PropType;

        public EntityPropertyAttribute(EntityProperties propType)
        {
            m_PropType = propType;
        }

        /// <summary>
        /// Virtual, so a derived attribute can return a value other than the one passed to the
        /// constructor.
        /// </summary>
        public virtual EntityProperties GetEntityPropertyType()
        {
            return m_PropType;
        }
    }
}
