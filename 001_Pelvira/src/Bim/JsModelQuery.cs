using System;
using System.Collections.Generic;

namespace Pelvira.Bim
{
    /// <summary>
    /// Параметры запроса к IFC ифной модели
    /// </summary>
    public class JsModelQuery
    {
        private String m_filepath;
        /// <summary>
        /// IFC-файл
        /// </summary>
        public String Filepath
        {
            get { return m_filepath; }
            set { m_filepath = value; }
        }
        
        private List<String> m_ifcTypes;

        /// <summary>
        /// Тип сущности IFC
        /// </summary>
        public List<String> IfcTypes
        {
            get { return m_ifcTypes; }
            set { m_ifcTypes = value; }
        }

        private List<int> m_ifcIds;

        /// <summary>
        /// Идентификаторы объектов
        /// </summary>
        public List<int> IfcIds
        {
            get { return m_ifcIds; }
            set { m_ifcIds = value; }
        }


        /// <summary>
        /// Хэш IFC-файла при импорте (чтобы узнать, изменился ли файл)
        /// </summary>
        public String FileHash { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public JsModelQuery()
        {
            // Defaults are an empty path and empty lists, never null, so callers can add to them
            // without checks.
            m_filepath = "";
            m_ifcTypes = new List<string>();
            m_ifcIds = new List<int>();
        }
               

    }
}
