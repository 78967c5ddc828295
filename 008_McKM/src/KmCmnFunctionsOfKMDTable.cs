/*
 * Builds and refreshes KMD tables of the four report kinds chosen by mTableType, on top of the
 * shared table helpers. ShowUpdatedKMDTable is the entry point. It loads parameters, stores the
 * groups and asks the group for its existing tables of the current kind. It then either creates a
 * table on the active sheet or refills every existing one. Creation and refilling both go through
 * the virtual FillCurrentKMDTable, which works on whatever m_Table holds at the time.
 * LoadTemplateId resolves the template id, and the static AutoUpdate methods hand each project
 * root group to a new subclass instance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;

using McKM;
using System.Globalization;
using System.Linq;

namespace McKM
{
    // Функционал KMD-таблиц общий для всех имеющихся
    public class KmCmnFunctionsOfKMDTable : KmCmnFunctionsOfTable
    {
        // Выбор конкретного типа KMD-таблицы
        public  enum KMDSpecificationType
        {
            /// <summary>
            /// None matches no branch in the dispatch methods: GetTablesFromGroup returns null for
            /// it and AddTableToCurrentObject registers nothing.
            /// </summary>
            None,
            SendingElementsSpec,  // "Спецификация элементов к ведомости элементов"
            FastenersReport, // "Ведомость крепежа"
            SendingElementsReport, // "Ведомость поэлементная"
            ConstructionsColoringReport
        }

        /// <summary>
        /// Group whose tables are looked up and to which a newly placed table is added;
        /// ShowUpdatedKMDTable assigns it.
        /// </summary>
        public KmGroup mActiveGroup;
        /// <summary>
        /// Selects which group list GetTablesFromGroup reads and which Add method
        /// AddTableToCurrentObject calls; it is not assigned in this class.
        /// </summary>
        public KMDSpecificationType mTableType;

        //описание правил создания таблицы
        public McTable mTableTemplate;

        public double mnRowHeight = -1;
        
        private KmGroup mCtxGroup;

        // Запоминаем Id-шник шаблона, указанный в импортированном Xml файле
        // при вставке таблицы в первый раз
        protected long mDefaultTemplateId;

        // Подробнее см комментарии в RfKmdTable
        protected long mTemplateId;
        /// <summary>
        /// Parameter id passed to RfUtil.GetPMInt64ParamOrDefault in LoadTemplateId to read the
        /// selected template id.
        /// </summary>
        protected int mIdParamInXml;
        /// <summary>
        /// Set by LoadTemplateId. It is true when there is no table object yet or when the table's
        /// TemplateId property held a different id. It is false when the stored id matches or the
        /// property was only just created.
        /// </summary>
        protected bool mbDrawWithNewTemplate;
        /// <summary>
        /// Returns false only when neither the configured nor the default template loads; on
        /// success mTemplateId holds the id that actually loaded. Example: configured id 7 fails to
        /// load and default 3 loads, so mTemplateId becomes 3 and 3 is written to TemplateId.
        /// </summary>
        protected bool LoadTemplateId()
        {
            long tmpId = RfUtil.GetPMInt64ParamOrDefault(mIdParamInXml, mDefaultTemplateId);
            // A returned 0 is treated as unset and replaced by the default id.
            if (tmpId == 0)
            {
                tmpId = mDefaultTemplateId;
            }

            McTable tmpTmlt = new McTable();
            bool bLoaded = false;
            if (tmpTmlt.LoadFromBase(tmpId))
            {
                bLoaded = true;
            }
            else if (tmpId != mDefaultTemplateId && tmpTmlt.LoadFromBase(mDefaultTemplateId))
            {
                bLoaded = true;
                tmpId = mDefaultTemplateId;
            }

            if(!bLoaded) return false;

            // У элемент-таблицы ставлю user-параметр - ссылку на шаблон.
            // Чтобы при смене шаблон устанавливался заново.
            mbDrawWithNewTemplate = false;
            // With an existing table the TemplateId custom property is compared and rewritten on
            // change; a first write to a table that lacked the property does not request a redraw.
            if (m_Table != null)
            {
                string propName = "TemplateId";
                if (m_Table.DbEntity.CustomProperties.GetNames().Contains(propName))
                {
                    if((long)m_Table.DbEntity.CustomProperties[propName] != tmpId)
                    {
                        mbDrawWithNewTemplate = true;
                        m_Table.DbEntity.CustomProperties[propName] = tmpId;
                    }
                }
                else
                {
                    m_Table.DbEntity.CustomProperties[propName] = tmpId;
                }
            }
            else
            {
                // No table object yet, so the next drawing counts as using the newly resolved
                // template.
                mbDrawWithNewTemplate = true;
            }

            mTemplateId = tmpId;
            return true;
        }

        // Вспомогательная функция для округления значений столбцов
        public static double GetRoundValue(double dValue, int decimals)
        {
            // Rounds to the nearest value with Math.Round's default to-even midpoint rule, unlike
            // the base class version, which rounds up; this static method hides that one for calls
            // made through this class. Negative decimals keep factor 10, i.e. one decimal place.
            // Example: 1.24 with decimals 1 gives 12.4, rounded to 12, so 1.2.
            double dFactor = 10; // 1 десятичных знака
            if (decimals >= 0)
            {
                dFactor = Math.Pow(10, decimals);
            }

            return Math.Round(dValue * dFactor) / dFactor;
        }

        // Получаем список всех связанных таблиц по активной группе
        protected List<McTable> GetTablesFromGroup()
        {
            // Reads mActiveGroup only, so ShowUpdatedKMDTable must have set it first.
            return GetTablesFromGroup(mActiveGroup, null);
        }

        /// <summary>
        /// Each KMD kind maps to one group accessor, all called with (true, false); for None the
        /// result is null.
        /// </summary>
        public override List<McTable> GetTablesFromGroup(KmGroup group, KmGroup ctxGroup)
        {
            List<McTable> tables = null;
            if (mTableType == KMDSpecificationType.SendingElementsSpec)
            {
                tables = group.GetSendingElementsSpecification(true, false);
            }
            else if (mTableType == KMDSpecificationType.FastenersReport)
            {
                tables = group.GetFastenersReport(true, false);
            }
            else if (mTableType == KMDSpecificationType.SendingElementsReport)
            {
                tables = group.GetSendingElementsReport(true, false);
            }
            else if (mTableType == KMDSpecificationType.ConstructionsColoringReport)
            {
                tables = group.GetConstructionsColoringReport(true, false);
            }

            return tables;
        }

        // Добавляем таблицу в текущий объект
        protected void AddTableToCurrentObject()
        {
            // Registers m_Table with mActiveGroup under the list that matches mTableType, so later
            // GetTablesFromGroup calls return it.
            if (mTableType == KMDSpecificationType.SendingElementsSpec)
            {
                mActiveGroup.AddSendingElementsSpecification(m_Table);
            }
            else if (mTableType == KMDSpecificationType.FastenersReport)
            {
                mActiveGroup.AddFastenersReport(m_Table);
            }
            else if (mTableType == KMDSpecificationType.SendingElementsReport)
            {
                mActiveGroup.AddSendingElementsReport(m_Table);
            }
            else if (mTableType == KMDSpecificationType.ConstructionsColoringReport)
            {
                mActiveGroup.AddConstructionsColoringReport(m_Table);
            }
        }

        // Заполняем таблицу по группе
        protected virtual bool FillCurrentKMDTable(bool bUpdate)
        {
            // Subclasses override this: false means a brand-new table in m_Table, true means
            // refilling an existing one. A false return stops creation or counts as an update
            // failure.
            KmUtil.DbgErrMsg("override this");
            return false;
        }

        protected void CreateKMDTable()
        {
            try
            {
                var tables = GetTablesFromGroup();

                // A fresh McTable becomes m_Table before filling, replacing any table held from an
                // earlier call.
                m_Table = new McTable();

                // Всегда размещаем на тек. виде (документе)
                bool bFilled = FillCurrentKMDTable(false);

                if (bFilled)
                {
                    // Only a table that was both filled and placed is registered with the group; a
                    // cancelled placement erases the entity and returns s_False, so nothing is
                    // added.
                    bool bPlaced = PlaceTableToDocument() == hresult.s_Ok;
                    if (bPlaced)
                    {
                        AddTableToCurrentObject();
                    }
                }
            }
            catch
            {
                // Any exception during creation is swallowed after a debug message.
                KmUtil.DbgErrMsg("Crash");
            }
        }

        // Обновляем все таблицы, связанные с текущей группой? если они есть
        protected virtual void UpdateKMDTables()
        {
            try
            {
                var tables = GetTablesFromGroup();

                bool bFailure = false;
                // Every table of this kind is refilled, not only the one on the active sheet.
                // m_Table is reassigned for each table so FillCurrentKMDTable works on it, and it
                // is left pointing at the last one.
                foreach (var table in tables)
                {
                    if (table == null) continue;

                    m_Table = table;

                    // A failed fill skips the entity Update for that table, but the loop goes on;
                    // a single debug message follows the loop however many fills failed.
                    if (!FillCurrentKMDTable(true))
                    {
                        bFailure = true;
                        continue;
                    }

                    m_Table.DbEntity.Update();
                }
                if (bFailure)
                {
                    KmUtil.DbgErrMsg("Error");
                }
            }
            catch
            {
                KmUtil.DbgErrMsg("Crash");

            }
        }

        // Актуализируем параметры таблицы перед вставкой
        protected virtual void LoadParams()
        {
        }

        // Создаём или обновляем одну связанную таблицу для текущей группы
        public void ShowUpdatedKMDTable(KmGroup activegroup, KmGroup ctxGroup, bool bAutoUpdate = false)
        {
            try
            {
                if (activegroup == null)
                {
                    return;
                }

                // Загружаем параметры из конфига и параметры таблицы
                LoadParams();

                // LoadParams has already run at this point, before the groups for this call are
                // stored.
                mActiveGroup = activegroup;
                mCtxGroup = ctxGroup;
                var tables = GetTablesFromGroup();
                // In auto-update mode a group with no tables of this kind is left untouched.
                if (bAutoUpdate)
                {
                    if (tables == null || tables.Count == 0) return;
                }

                McTable currTable = null;
                McDocument doc = McDocumentsManager.GetActiveDoc(); // База

                if (doc == null)
                {
                    return;
                }

                McDocument currDoc = doc.GetActiveSheet(); // Текущий лист
                if (currDoc == null)
                {
                    return;
                }

                if (tables != null)
                {
                    foreach (var table in tables)
                    {
                        if (table == null || table.DbEntity == null) continue;

                        // A table counts as current when its entity lives on the active sheet; the
                        // first such table wins.
                        if (table.DbEntity.DocumentID == currDoc.ID)
                        {
                            currTable = table;
                            break;
                        }
                    }
                }

                // In auto-update mode a group whose tables all sit on other sheets is skipped, so
                // no table is created.
                if (bAutoUpdate)
                {
                    if (currTable == null) return;
                }

                if (currTable == null)
                {
                    CreateKMDTable();
                }
                else
                {
                    // Refreshes all of the group's tables of this kind; only outside auto-update
                    // is the sheet's table then brought into view.
                    UpdateKMDTables();

                    if (bAutoUpdate)
                    {
                        return;
                    }

                    if (doc.ActiveView != null && currTable.DbEntity != null)
                    {
                        doc.ActiveView.MakeObjectVisible(currTable.DbEntity.ID, 1);
                    }
                }
            }
            catch
            {
                KmUtil.DbgErrMsg("Crash");
            }
        }

        // переключаем разделитель в соответствии с локалью
        protected static string AdaptToCurrentDecimalSeparator(string sData)
        {
            try
            {
                // Null or empty input yields an empty string, as does any exception.
                if (string.IsNullOrEmpty(sData)) return "";

                NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
                string sDetectedDelimiter = nfi.CurrencyDecimalSeparator;
                // Only dots are replaced, using the current culture's currency decimal separator;
                // other characters are left alone. Example: "1.5" under a culture whose separator
                // is a comma becomes "1,5".
                if (sDetectedDelimiter.CompareTo(".") != 0)
                {
                    return sData.Replace(".", sDetectedDelimiter);
                }

                return sData;
            }
            catch
            {
            }

            return "";
        }

        protected void ClearCells(int nCap)
        {
            // Blanks every cell from row nCap + 1 to the last row and keeps rows 0 through nCap;
            // for example, nCap 3 clears from row 4 on. Rows are emptied, not deleted.
            for (int i = nCap + 1; i < m_Table.Rows.Count; i++)
            {
                for (int j = 0; j < m_Table.Columns.Count; j++)
                {
                    m_Table[i, j].Value = "";
                }
            }
        }

        /// <summary>
        /// Creates a new object of the subclass for the kind and calls its ShowUpdatedTable with
        /// true as the last argument; None does nothing.
        /// </summary>
        private static void AutoUpdate_KMD_Table(KMDSpecificationType type, KmGroup group, KmGroup ctxGroup, bool bRecursively)
        {
            if (type == KMDSpecificationType.FastenersReport)
            {
                KmFastenersReportTable fTab = new KmFastenersReportTable();
                fTab.ShowUpdatedTable(group, ctxGroup, true);
                return;
            }
            if (type == KMDSpecificationType.SendingElementsReport)
            {
                KmSendingElementsReportTable sTab = new KmSendingElementsReportTable();
                sTab.ShowUpdatedTable(group, ctxGroup, true);
                return;
            }
            if (type == KMDSpecificationType.SendingElementsSpec)
            {
                KmSendingElementsSpecTable fTab = new KmSendingElementsSpecTable();
                fTab.ShowUpdatedTable(group, ctxGroup, true);
                return;
            }
            if (type == KMDSpecificationType.ConstructionsColoringReport)
            {
                KmConstructionsColoringReportTable fTab = new KmConstructionsColoringReportTable();
                fTab.ShowUpdatedTable(group, ctxGroup, true);
                return;
            }
        }

        public static hresult AutoUpdate_All_KMD_Tables(KMDSpecificationType type)
        {
            // Without a current project nothing is refreshed and e_Fail is returned.
            KmProject prj = KmProject.TryGetCurrent();
            if (prj == null)
            {
                return hresult.e_Fail;
            }

            // Coloring reports are refreshed for both KM and AC root groups; every other kind uses
            // KMD root groups.
            if (type == KMDSpecificationType.ConstructionsColoringReport)
            {
                foreach (KmGroup group in prj.GetRootGroups(KmProject.PrjType.KM))
                {
                    AutoUpdate_KMD_Table(type, group, null, true);
                }
                foreach (KmGroup group in prj.GetRootGroups(KmProject.PrjType.AC))
                {
                    AutoUpdate_KMD_Table(type, group, null, true);
                }

                return hresult.s_Ok;
            }

            foreach (KmGroup group in prj.GetRootGroups(KmProject.PrjType.KMD))
            {
                AutoUpdate_KMD_Table(type, group, null, true);
            }

            return hresult.s_Ok;
        }
    }
}
