/*
 * Keeps the reinforcement element types and the specification setup used by the specification
 * tables. A static instance is filled from the rf_specification node of a project data file. A
 * missing file or node leaves it with no types and no setup. Types are keyed by their type id, and
 * after each load SetupTypes makes this instance the owner of every type and subtype.
 * ReadFromProject and WriteToProject move the same data to and from a project object.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Pelvira.AplicationServices;

namespace McKM
{
    public class RfSpecificationTypes
    {
        /// <summary>
        /// Set in the static constructor, so the file has been read before the class is first
        /// accessed.
        /// </summary>
        public static RfSpecificationTypes XmlTypes { get; private set; }

        /// <summary>
        /// Each call copies the map values into a new array.
        /// </summary>
        public RfElementType[] ElementsTypesArr => m_allElementsTypesMap.Values.ToArray();

        public RfElsSpecSetup ElsSpecSetup => m_elsSpecSetup;

        /// <summary>
        /// The live dictionary is returned, so callers can change its sets directly.
        /// </summary>
        public Dictionary<string, HashSet<string>> ObjsTypeIdsOfChangedPrefix => m_objsTypeIdsOfChangedPrefix;


        static RfSpecificationTypes()
        {
            XmlTypes = GetTypesFromProjectXML();
        }

        //Текущие новые префиксы объектов КМ - если заданы
        //Из КМ-проекта из настроек спецификации
        public HashSet<string> GetKmObjsIdsChangedPrefix()
        {
            HashSet<string> ids = null;
            // Only the "PartKM" entry is read. A missing entry gives null, and a stored null set
            // is passed through unchanged.
            if (!m_objsTypeIdsOfChangedPrefix.TryGetValue("PartKM", out ids)) return null;
            return ids; //может быть null

        }

        //RfElementType - по строке типа или null если нет
        public RfElementType GetElementType(string sId)
        {
            // Checked here because a dictionary lookup throws on a null key.
            if (sId == null) return null;

            RfElementType elType = null;
            if (!m_allElementsTypesMap.TryGetValue(sId, out elType)) return null;
            return elType;
        }

        public bool TryGetTypeDataById(string sTypeId, string sSubTypeId, out RfElementType.RfTypeData subType)
        {
            RfElementType elType = GetElementType(sTypeId);

            // An unknown type id gives false with a null result, without asking for the subtype.
            if (elType == null)
            {
                subType = null;
                return false;
            }

            return elType.GetSubTypeByID(sSubTypeId, out subType);
        }

        //
        // Получить параметры КМД для элементов из проекта (xml)
        //
        public static RfSpecificationTypes GetTypesFromProjectXML()
        {
            var resTypes = new RfSpecificationTypes();
            string sProjectFileName = McContext.GetDataPath(McContext.DataPathType.DATA_FILE_RFSpecification_xml);
            // Each early return yields an instance with no types and no setup.
            if (!File.Exists(sProjectFileName)) return resTypes;

            XDocument doc = XDocument.Load(sProjectFileName);
            if (doc == null) return resTypes;

            XElement rootEl = doc.Element("root");
            if (rootEl == null) return resTypes;

            XElement projEl = rootEl.Element("project");
            if (projEl == null) return resTypes;

            // The lookup path is root, then project, then TCM and rf_specification, the last two
            // found through GetProjectNode.
            XElement mckmEl = projEl.GetProjectNode("TCM");
            if (mckmEl == null) return resTypes;

            XElement rfSpecElem = mckmEl.GetProjectNode("rf_specification");
            if (rfSpecElem == null) return resTypes;

            var elTypesList = RfElementType.GetElementTypesFromProjectXML(rfSpecElem);

            foreach (RfElementType eltype in elTypesList)
            {
                // A later type with the same id replaces the earlier one.
                resTypes.m_allElementsTypesMap[eltype.TypeData.ID] = eltype;
            }

            resTypes.m_elsSpecSetup = RfElsSpecSetup.ReadFromXML(rfSpecElem);
            // Subtype references in the setup are resolved against the types just loaded, so the
            // map must be filled first.
            if (resTypes.m_elsSpecSetup != null)
                resTypes.m_elsSpecSetup.SetupSubtypesRefs(resTypes.m_allElementsTypesMap.Values);

            resTypes.SetupTypes();

            return resTypes;
        }

        public void WriteToProject(KmProject proj)
        {
            if (proj == null) return;

            RfElementType.WriteToProject(m_allElementsTypesMap.Values, proj);

            // No setup was read where the project XML has none.
            m_elsSpecSetup?.WriteToProject(proj);
        }

        public void ReadFromProject(KmProject proj)
        {
            if (proj == null) return;

            // Types read from the project are merged into the existing map. Types absent from the
            // project stay, while the setup is replaced.
            foreach (RfElementType eltype in RfElementType.GetElementTypesFromProject(proj))
            {
                m_allElementsTypesMap[eltype.TypeData.ID] = eltype;
            }

            m_elsSpecSetup = RfElsSpecSetup.ReadFromProject(proj);
            if (m_elsSpecSetup != null)
                m_elsSpecSetup.SetupSubtypesRefs(m_allElementsTypesMap.Values);

            SetupTypes();
        }

        #region Private members

        private Dictionary<string, RfElementType> m_allElementsTypesMap = new Dictionary<string, RfElementType>();

        //Обозначения изменённых префиксов для типов участвующих в спецификации
        //формат: ID_типа, ID_типа - хранимый в RfElementType на уровне RfTypeData
        Dictionary<string, HashSet<string>> m_objsTypeIdsOfChangedPrefix = new Dictionary<string, HashSet<string>>();

        private RfElsSpecSetup m_elsSpecSetup;

        /// <summary>
        /// Must run after every fill of the map so that each type's data and all of its subtypes
        /// point back to this instance. A type with null TypeData still has its subtypes set.
        /// </summary>
        private void SetupTypes()
        {
            foreach (KeyValuePair<string, RfElementType> typeEl in m_allElementsTypesMap)
            {
                RfElementType mainEl = typeEl.Value;
                if (mainEl.TypeData != null)
                    mainEl.TypeData.SetOwner(this);

                foreach (RfElementType.RfTypeData subEl in mainEl.SubtypesArr)
                    subEl.SetOwner(this);
            }
        }
        #endregion   Private members
    }
}
