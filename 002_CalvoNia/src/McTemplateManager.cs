using System.Collections.Generic;

using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.AplicationServices;
using Pelvira;

namespace CalvoNia
{
    /// <summary>
    /// Класс работы с Таблицами и шаблонными объектами.
    /// Аналогично автокоду но для динамических свойств типа McPropObj
    /// В этом классе хранятся только шаблонные объекты, объекты списка форм.
    /// Для загрузки используется внешняя модель типа MultiCAD.
    /// </summary>
    public class McTemplateManager: McDbManager
    {
		/// <summary>
        /// Нарождение шаблонного объекта из элемента БД – перегрузка основного класса
        /// </summary>
        /// <param name="e">Элемент БД</param>
        /// <returns>Созданный шаблонный объект</returns>
        public override McEntity CreateObject4Element(Element e)
        {
            if (e == null)
                return null;

            // The object class is chosen by the element's own DataType. If the XML template fails
            // to load, the object is discarded and LoadElement adds nothing for this element.
            McDynPropObject2 entity = McDynPropObject2.CreateObject4DataType(e.DataType);
            if (entity == null)
                return null;

            if (!entity.LoadFromXmlTemplate(e))
                return null;

            return entity;
        }

        /// <summary>
        /// Получить геометрию по набору объектов
        /// </summary>
        /// <param name="obj">Объект</param>
        public override List<Pelvira.Geometry.EntityGeometry> GetGeometry(McEntity obj)
        {
            if (!IsValid())
               return null;

            // Only connector and equipment objects provide template graphics. Any other object
            // yields null.
            if (obj is McConnectorObj2)
            {
                McConnectorObj2 conn = obj as McConnectorObj2;
                return conn.TemplateGraphics;
            }
            else if (obj is McEquipmentObj2)
            {
                McEquipmentObj2 equipment = obj as McEquipmentObj2;
                return equipment.TemplateGraphics;
            }
        
            return null;
        }

        public McTemplateManager(): base()
        {       
        }
	}//class McTemplateManager
}
