/*
 * Caches data read from the parametric element database, keyed by element UID or by filter index.
 * Parametric objects, their section type and per-parameter column values are each loaded on first
 * request and kept until Clear. Filtered element lists are built by pointing a shared filter
 * control, loaded once from the composite sections XML, at a filter index and turning each
 * returned node into a KmDbElementInfo. The connection and filter control are created lazily and
 * released by Clear, after which the next call recreates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DataServices;
using Pelvira.Projects;
using Pelvira.DatabaseServices;
using Pelvira.Objects;
using Pelvira.AplicationServices;

namespace McKM
{
    public class McParametricCache
    {
        /// <summary>
        /// Created on first need by the list and parameter lookups. Disposed and reset to null by
        /// Clear.
        /// </summary>
        private Connection m_connection = null;

        private McNetDBElementFilterCtrl m_DbElemFilter = null;


        //Основной кэш
        //UID  <-/-->  McParametricObject
        Dictionary<long, McParametricObject> m_mapPO = new Dictionary<long, McParametricObject>();

        //Кэш для  UID  <-->  KmCompositeSectionType
        Dictionary<long, KmObject.KmCompositeSectionType> m_mapUId2SectionType = new Dictionary<long, KmObject.KmCompositeSectionType>();

        //Разбивка по параметрам  =>  UID  <=>  <Имя параметра <Список значений параметра>
        Dictionary<long, Dictionary<string, List<string>>> m_mapUId2ParamLists = new Dictionary<long, Dictionary<string, List<string>>>();

        //По схеме фильтра  =>  UID  <=> <"Имя", "Описание", "имя в справочнике">
        Dictionary<int, Dictionary<long, KmDbElementInfo>> m_mapTechInfo = new Dictionary<int, Dictionary<long, KmDbElementInfo>>();

        public McParametricCache()
        { }

        /// <summary>
        /// After this, every lookup reloads from the database and the connection and filter are
        /// rebuilt on demand.
        /// </summary>
        public void Clear()
        {
            m_mapPO.Clear();
            m_mapUId2SectionType.Clear();
            m_mapUId2ParamLists.Clear();
            m_mapTechInfo.Clear();

            if (m_connection != null)
            {
                m_connection.Dispose();
                m_connection = null;
            }
            if (m_DbElemFilter != null)
            {
                m_DbElemFilter.Dispose();
                m_DbElemFilter = null;
            }
        }

        public McParametricObject GetObject(long ElementUID)
        {
            McParametricObject para = null;
            if (!m_mapPO.TryGetValue(ElementUID, out para))
            {
                para = new McParametricObject();
                if (!para.Initialize(ElementUID))
                    return null;

                m_mapPO.Add(ElementUID, para);
            }

            return para;
        }

        /// <summary>
        /// Returns a clone of the cached object's entity, so callers can change it without touching
        /// the cached instance.
        /// </summary>
        public McParametricObject GetCopy(long ElementUID)
        {
            McParametricObject para = GetObject(ElementUID);
            if (para == null)
                return null;

            McDbEntity entity2 = para.DbEntity.Clone() as McDbEntity;
            if (entity2 == null)
                return null;

            return entity2.Cast<McParametricObject>();
        }

        public KmObject.KmCompositeSectionType GetSectionType(long ElementUID)
        {
            KmObject.KmCompositeSectionType sectType;

            if (m_mapUId2SectionType.TryGetValue(ElementUID, out sectType))  //2. В кэше?
                return sectType;

            // A UID that cannot be loaded yields kUndef and is not cached, so it is retried next
            // time.
            McParametricObject para = GetObject(ElementUID);                // Грузим саму запись в кэш (если еще такой нет) и берем её на руки
                                                                            // Грузит запись в таблицу 
            if (para == null)
                return KmObject.KmCompositeSectionType.kUndef;                 // Грузилка не дала ребенка... 

            sectType = KmObjectInstance.GetSchematicProfileTypeFromStd(para);      // Выясняем тип записи
            m_mapUId2SectionType.Add(ElementUID, sectType);                 // Обновляем кэш

            return sectType;
        }

        //Получить отфильтрованные объекты
        internal Dictionary<long, KmDbElementInfo> GetElements4Section(KmObject.KmCompositeSectionType typeSection, bool bAddComment = false)
        {
            // The two undefined markers get a fresh empty dictionary that is not cached. Any other
            // section type is used as its integer value for the filter index.
            if (KmObject.KmCompositeSectionType.kUndef == typeSection || KmObject.KmCompositeSectionType.kUndefMax == typeSection)
                return new Dictionary<long, KmDbElementInfo>();
            int indexFromSectionType = (int)typeSection;
            return GetElements4Section(indexFromSectionType, bAddComment);
        }

        //bAddComment - добавлять комментарии?
        internal Dictionary<long, KmDbElementInfo> GetElements4Section(Int32 indexTechfilter, bool bAddComment = false)
        {
            Dictionary<long, KmDbElementInfo> rc = null;
            // Cached entries are reused, but their Description is rewritten in place for the
            // current bAddComment. A result obtained earlier changes too, because it is the same
            // object.
            if (m_mapTechInfo.TryGetValue(indexTechfilter, out rc))
            {
                foreach (long l in rc.Keys)
                {
                    KmDbElementInfo info = rc[l];
                    info.Description = bAddComment ? info.Name + " - " + info.Comment : info.Name;
                }
                return rc;
            }
            rc = new Dictionary<long, KmDbElementInfo>();

            if (m_connection == null)
                m_connection = new Connection();
            if (m_DbElemFilter == null)
            {
                // The filter control is loaded from the XML once and then reused for every index,
                // switched by SetTechIndex.
                m_DbElemFilter = new McNetDBElementFilterCtrl(true);
                m_DbElemFilter.InitFromXMLFile(CompositeSectionsStore.DefaultPath);
            }

            //простановка фильтра
            m_DbElemFilter.SetTechIndex(indexTechfilter);       //выбрав номер фильтра
            List<McPrjNode> variants = m_DbElemFilter.getAll(true);

            if (variants != null && variants.Count > 0)
            {
                foreach (McPrjNode pn in variants)
                {
                    object uid = pn.ObjectProperties.GetValueEx("MCSUID", null);
                    object name = pn.ObjectProperties.GetValueEx("Name", null);
                    object comment = pn.ObjectProperties.GetValueEx("Comment", null);
                    object techcols = pn.ObjectProperties.GetValueEx("TechFilterColumnNames", null);
                    object nameName = pn.ObjectProperties.GetValueEx("strTheName", null);
                    object nameType = pn.ObjectProperties.GetValueEx("strTheType", null);
                    object nameSubType = pn.ObjectProperties.GetValueEx("strTheSubType", null);

                    // A node is kept only if all seven values are present and all but the comment
                    // are strings. Others are skipped silently.
                    if (uid != null && name != null && comment != null
                        && techcols != null && nameName != null && nameType != null && nameSubType != null
                        && (uid is string) && (name is string) && (techcols is string)
                        && (nameName is string) && (nameType is string) && (nameSubType is string))
                    {
                        {
                            long UID = 0;
                            // The UID text is read as hexadecimal, e.g. "1A" becomes 26. Text that
                            // does not parse drops the node.
                            if (long.TryParse((string)uid, System.Globalization.NumberStyles.AllowHexSpecifier,
                                        McContext.GetCulture(), out UID))
                            {
                                // For the plate filter, the thickness column B is removed from the
                                // column list. "A;B;C" matches "B;" and becomes "A;C". "A; B"
                                // matches "; B" with three characters removed and becomes "A".
                                if (KmPlateInstance.TechFilterIndex == indexTechfilter)
                                {
                                    //удалим признак толщины (B)
                                    string newString = techcols.ToString();
                                    int len = 2;
                                    int indexRemovedString = newString.IndexOf("B;");
                                    if (-1 == indexRemovedString)
                                        indexRemovedString = newString.IndexOf(";B");
                                    if (-1 == indexRemovedString)
                                    {
                                        indexRemovedString = newString.IndexOf("; B");
                                        len = 3;
                                    }
                                    if (-1 != indexRemovedString)
                                    {
                                        techcols = newString.Remove(indexRemovedString, len);
                                    }
                                }
                                var DEI = new KmDbElementInfo();
                                DEI.Name = (string)name;
                                DEI.Comment = (string)comment;
                                DEI.Description = bAddComment ? DEI.Name + " - " + DEI.Comment : DEI.Name;
                                // The semicolons in the column list become commas, so "A;C" is
                                // written as Cols=A,C. A repeated UID overwrites the earlier
                                // entry.
                                DEI.Rule =
                                    string.Format("strTheName=\"{0}\"; strTheType=\"{1}\"; strTheSubType=\"{2}\"; Cols={3}",
                                        (string)nameName, (string)nameType, (string)nameSubType,
                                        techcols.ToString().Replace(';', ','));

                                rc[UID] = DEI;
                            }
                        }
                    }
                }
            }
            // The result is cached even when empty, so a filter that matched nothing is not
            // queried again until Clear.
            m_mapTechInfo[indexTechfilter] = rc;        // Update summary cache
            return rc;
        }

        /// <summary>
        /// Returns the values of one column of an element's data tables, cached per UID and
        /// parameter. The result is always a new list, so callers may change it.
        /// </summary>
        internal List<string> GetElementParamValuesList(long ElementUID, string sParamName, ListMode mode = ListMode.Total_NoSort)
        {
            List<string> lstFull = null;
            Dictionary<string, List<string>> paramLists = null;
            if (m_mapUId2ParamLists.TryGetValue(ElementUID, out paramLists))
            {
                paramLists.TryGetValue(sParamName, out lstFull);
            }

            // A miss on either the UID or the parameter triggers a database read.
            if (paramLists == null || lstFull == null)
            {
                if (m_connection == null)
                    m_connection = new Connection();

                if (m_connection != null)
                {
                    Element element = m_connection.GetElement(ElementUID);
                    if (element != null)
                    {
                        //add new dictionary
                        if (paramLists == null)
                            m_mapUId2ParamLists[ElementUID] = paramLists = new Dictionary<string, List<string>>();

                        //add new list
                        paramLists[sParamName] = null;

                        if (lstFull == null)
                        {
                            foreach (DBTable table in element.GetDataTables())
                            {
                                if (table != null)
                                {
                                    // The table is fully loaded and its sorting reset, so rows are
                                    // read in stored order.
                                    table.LoadAll();
                                    table.ResetSorting();

                                    int iCol = table.GetColIdxByName(sParamName);
                                    if (iCol >= 0)
                                    {
                                        // Each table that has the column starts a new list, so the
                                        // cached list comes from the last such table. Null cells
                                        // are skipped.
                                        lstFull = new List<string>();
                                        for (int iRow = 0; iRow < table.RowsCount; iRow++)
                                        {
                                            object val = table.GetCell(iRow, iCol);
                                            if (val != null)
                                            {
                                                string sVal = Convert.ToString(val);
                                                if (sVal != null)
                                                    lstFull.Add(sVal);
                                            }
                                        }
                                        paramLists[sParamName] = lstFull;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (lstFull == null)
                return null;

            List<string> lst = new List<string>();

            // Unique modes keep the first occurrence of each value in order. For ["b","a","b"],
            // Unique_NoSort gives [b,a], Unique_Sort gives [a,b] and Total_Sort gives [a,b,b].
            if ((mode == ListMode.Unique_NoSort) || (mode == ListMode.Unique_Sort))
            {
                HashSet<string> setStr = new HashSet<string>();
                for (int i = 0; i < lstFull.Count; i++)
                    if (setStr.Add(lstFull[i]))
                        lst.Add(lstFull[i]);
            }
            else
                lst.AddRange(lstFull);

            // Sorting uses the default string comparison of List.Sort.
            if ((mode == ListMode.Total_Sort) || (mode == ListMode.Unique_Sort))
                lst.Sort();

            return lst;
        }

        public enum ListMode
        {
            Total_NoSort = 0,   // полный список в текущей очередности выдачи
            Total_Sort = 1,     // полный список в алфавитном порядке
            Unique_NoSort = 2,  // уникальный список в текущей очередности выдачи
            Unique_Sort = 3,    // уникальный список в алфавитном порядке
        }
    }
}
