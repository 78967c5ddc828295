using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Symbols.Tables;

namespace McKM
{
    /// <summary>
    /// Базовый класс для всех спецификаций РФ
    /// </summary>
    public class RfSpecificationTable
    {        
        // Полигонация у таблиц не рассчитывается в батче
        // Поэтому намеренно выполняем обновление таблиц экземпляров сборок только один раз в сессии и ограничиваем автообновление этим 
        private static int s_iSessionForAutoUpdate = -1;

        /// <summary>
        /// Тип спецификации
        /// </summary>
        public enum RfSpecificationType
        {
            None = 0,
            ElementsSpec = 1,
            GroupSpec = 2,
            DetailsList = 3,
            ListOfSteel = 4,

            GroupSpecForm8 = 5
        }

        /// <summary>
        /// Сброс номера сессии для автообновления спецификаций, чтобы при закрытии документа спецификации по-любому пересчитались
        /// </summary>
        static public void ResetSessionForAutoUpdate()
        {
            // Setting -1 makes the next UpdateExistedProjectTables call differ from any current
            // session, so the refresh runs again.
            s_iSessionForAutoUpdate = -1;
        }

        /// <summary>
        /// Обновление положения таблицы при jig-вставке
        /// </summary>
        /// <param name="_em"></param>
        /// <param name="args"></param>
        protected void OnJigMouseMove(object _em, InputEventArgs args)
        {
            // The table is moved so that the maximum corner of its bounding box follows the
            // cursor, which places the table's top-right at the picked point.
            m_Table.TryModify();
            Point3d max = m_Table.DbEntity.BoundingBox.GetMaximumPoint();
            Matrix3d trf = Matrix3d.Displacement(args.Point - max);
            m_Table.DbEntity.Transform(trf);
            m_Table.DbEntity.Update();
        }


        /// <summary>
        /// Таблица, с которой выполняется вся работа
        /// </summary>
        protected McTable m_Table = null;

        /// <summary>
        /// Получение типа спецификации (определяется перегрузкой)
        /// </summary>
        public virtual RfSpecificationType SpecType
        {
            get { return RfSpecificationType.None; }
        }


        /// <summary>
        /// Попытка обновления существующих таблиц спецификации для группы кинематики (группы сборок)
        /// </summary>
        /// <param name="rootGroup">Группа кинематики (группа сборок)</param>
        /// <param name="ctxObject">Контекстный объект, для которого получены таблицы спецификации</param>
        /// <param name="activeDocTable">Активная таблица спецификации (в активном документе)</param>
        /// <returns>Признак того, что таблица успешно обновлена</returns>
        protected virtual bool UpdateExistedDocTables(KmGroup rootGroup, object ctxObject, out McTable activeDocTable)
        {
            activeDocTable = null;

            if (rootGroup == null)
            {
                return false;
            }

            try
            {
                String ctxName = GetCtxName(ctxObject);
                var docTables = GetTablesFromGroup(rootGroup, ctxName);


                docTables = FilterRootNodeTables(null, docTables);

                activeDocTable = GetActiveDocTable(docTables);

                // When no bound table sits on the active sheet, false is returned without touching
                // any table. PlaceSpecification then creates a new table, even if tables exist on
                // other sheets.
                if (activeDocTable == null)
                {
                    return false;
                }

                foreach (McTable docTable in docTables)
                {
                    if (docTable == null)
                    {
                        continue;
                    }

                    TableSettings temp_settings = new TableSettings();
                    // Settings are captured before FillSpecTable rebuilds the table, and restored
                    // after it, so the user's page height, length, separator and page origins
                    // survive the refresh. If the fill fails, the table is skipped and the
                    // captured settings are not reapplied.
                    temp_settings.SaveSettings(docTable, SpecType);

                    // FillSpecTable and the subclass overrides work on m_Table, so it must point
                    // at the table being refreshed before the fill is called.
                    m_Table = docTable;
                    // A failure on one table does not stop the loop; the method still returns true
                    // once an active table was found.
                    if (FillSpecTable(rootGroup, ctxObject) != hresult.s_Ok)
                    {
                        KmUtil.DbgErrMsg("Failed to update Table " + docTable.ID.ToString());
                        continue;
                    }

                    temp_settings.LoadSettings(m_Table, SpecType);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                KmUtil.DbgErrMsg(ex.ToString());
            }

            return false;

        }

        /// <summary>
        /// Попытка создания и позиционирования новой таблицы спецификации для группы кинематики
        /// </summary>
        /// <param name="rootGroup">Группа кинематики (группа сборок), в которую вложена таблица спецификации</param>
        /// <param name="ctxObject">Контекстный объект, для которого создана таблица спецификации</param>
        /// <returns>Признак успешного результата</returns>
        protected virtual bool CreateNewTable(KmGroup rootGroup, object ctxObject)
        {
            try
            {
                String ctxName = GetCtxName(ctxObject);

                m_Table = new McTable();
                // The table is added to the document before filling, so that filling works on a
                // database entity.
                if (!m_Table.DbEntity.AddToCurrentDocument())
                {
                    return false;
                }

                if (FillSpecTable(rootGroup, ctxObject) != hresult.s_Ok)
                {
                    return false;
                }

                if (rootGroup != null)
                {
                    BindTableToGroup(rootGroup, ctxName);
                }

                // New tables always start with a comma separator; refreshed tables keep theirs
                // through TableSettings instead.
                SetDecimalSeparator(m_Table, ",");

                return true;
            }
            catch (System.Exception ex)
            {
                KmUtil.DbgErrMsg(ex.ToString());
            }

            return false;
        }


        /// <summary>
        /// Получение таблиц спецификации из прикреплённых к группе
        /// </summary>
        /// <param name="group">Группа сборок</param>
        /// <param name="sCtxName">Имя контекста</param>
        /// <returns>Все таблицы, прикреплённые к группе сборок</returns>
        public virtual List<McTable> GetTablesFromGroup(KmGroup group, String sCtxName)
        {
            return null;
        }

        /// <summary>
        /// Создание ссылки таблицы спецификации на группу и наоборот
        /// </summary>
        /// <param name="group">Группа сборок, с которой связывается таблица спецификации</param>
        /// <param name="sCtxName">Имя контекста, в котором фигурирует спецификация</param>
        /// <returns>Признак успешного выполнени</returns>
        public virtual bool BindTableToGroup(KmGroup group, String sCtxName)
        {
            return false;
        }

        /// <summary>
        /// Заполнение таблицы спецификации, контура таблицы и страниц таблицы по-умолчанию
        /// </summary>
        /// <param name="rootGroup">Группа кинематики (сборка), в которую вложена таблица спецификации</param>
        /// <param name="ctxObject">Контекстный объект, для которого вычисляется таблица спецификации</param>
        /// <returns>Признак успешного выполнения</returns>
        protected virtual hresult FillSpecTable(KmGroup rootGroup, object ctxObject)
        {
            return hresult.e_Fail;
        }

        /// <summary>
        /// Обновление только заголовочной ячейки
        /// </summary>
        /// <param name="rootGroup">Группа кинематики (сборка), в которую вложена таблица спецификации</param>
        public virtual void UpdateTitleCell(KmGroup rootGroup)
        {
            // Ничего не делаем, если не перекрыто
        }

        /// <summary>
        /// Разделитель дробной части для числовых значений в ячейках таблицы
        /// </summary>
        /// <param name="table">Таблица RF спецификаций</param>
        /// <returns>Разделитель или пустая строка</returns>
        static public string GetDecimalSeparator(McTable table)
        {
            if(table == null || table.DbEntity == null)
            {
                return null;
            }

            McProperty property = table.DbEntity.ObjectProperties.GetProperty("Decimal separator");
            if (property == null)
            {
                return null;
            }

            return property.GetValue() as string;
        }

        /// <summary>
        /// Назначение свойств таблицы
        /// </summary>
        /// <param name="table">Таблица спецификаций РФ</param>
        /// <param name="value">Разделитель</param>
        /// <returns>Признак успешного выполнения</returns>
        static public bool SetDecimalSeparator(McTable table, string value)
        {
            if (table == null || table.DbEntity == null)
            {
                return false;
            }

            McProperty property = table.DbEntity.ObjectProperties.GetProperty("Decimal separator");
            if (property == null)
            {
                return false;
            }

            property.SetValue(value);

            return true;
        }



        /// <summary>
        /// Предикат того, что тип узла проекта подходит для контекстного меню
        /// </summary>
        /// <param name="sNodeType">Тип узла проекта</param>
        /// <returns>Признак того, что данный тип годится для менюшки</returns>
        static public bool IsRfSpecificationNode(string sNodeType)
        {
            // GroupSpecForm8 has no node type listed here.
            if (sNodeType == "rf_els_spec")
            {
                return true;
            }

            if (sNodeType == "rf_group_spec")
            {
                return true;
            }

            if (sNodeType == "rf_details_list")
            {
                return true;
            }

            if (sNodeType == "rf_steel_list")
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Получение списка всех вложенных групп сборок во все группы списка (в том числе и корневые)
        /// </summary>
        /// <param name="groups">Группы сборок</param>
        /// <param name="bUseInSpec">Если задано, то использовать только те из групп, для которых включение в спецификацию не запрещено явно</param>
        /// <returns>Список</returns>
        static public List<KmGroup> GetAllSubGroups(ICollection<KmGroup> groups, bool bUseInSpec)
        {
            List<KmGroup> allChilds = new List<KmGroup>();

            if (groups == null)
            {
                return allChilds;
            }

            foreach (KmGroup rootGroup in groups)
            {
                if (rootGroup == null)
                {
                    continue;
                }

                GetAllSubGroupsRecursively(rootGroup, allChilds, bUseInSpec, false);
            }

            return allChilds;
        }

        /// <summary>
        /// Получение списка подгрупп с учётом кол-ва новторений
        /// </summary>
        /// <param name="group"></param>
        /// <param name="bUseInSpec"></param>
        /// <returns></returns>
        static public ICollection<Tuple35<KmGroup, int>> GetAllSubGroupsWithCounts(KmGroup group, bool bUseInSpec)
        {
            return GetAllSubGroupsWithCounts(group, 1, bUseInSpec);
        }

        /// <summary>
        /// Получение списка подгрупп с учётом кол-ва новторений (базовый заход)
        /// </summary>
        /// <param name="group"></param>
        /// <param name="bUseInSpec"></param>
        /// <returns></returns>
        static public ICollection<Tuple35<KmGroup, int>> GetAllSubGroupsWithCounts(KmGroup group, int iCount, bool bUseInSpec)
        {
            List<Tuple35<KmGroup, int>> resList = new List<Tuple35<KmGroup, int>>();

            if (group == null)
            {
                return resList;
            }


            GetAllSubGroupsRecursivelyWithCounts(group, iCount, resList, bUseInSpec);

            return resList;
        }

        /// <summary>
        /// Рекурсивное получение групп
        /// </summary>
        /// <param name="group"></param>
        /// <param name="iCount"></param>
        /// <param name="resList"></param>
        /// <param name="bUseInSpec"></param>
        static private void GetAllSubGroupsRecursivelyWithCounts(KmGroup group, int iCount, List<Tuple35<KmGroup, int>> resList, bool bUseInSpec)
        {
            // Группа уже пройдена, проверять не нужно
            resList.Add(new Tuple35<KmGroup, int>(group, iCount));

            // Добавляем вложенные группы
            var subGrps = group.GetSubGroups();
            foreach (var subGrp in subGrps)
            {
                // An excluded subgroup is skipped together with its whole subtree. The root passed
                // in is always added, whatever its own flag says.
                if(bUseInSpec && !subGrp.IncludeInSpecification)
                {
                    continue;
                }

                // The count multiplies down the tree. For example, a subgroup with Count 3 under a
                // parent reached with count 2 is listed with 6, and its own child with Count 4
                // gets 24.
                GetAllSubGroupsRecursivelyWithCounts(subGrp, subGrp.Count * iCount, resList, bUseInSpec);
            }
        }

        /// <summary>
        /// Получение списка всех вложенных групп
        /// </summary>
        /// <param name="group">Корневая группа сборок</param>
        /// <param name="bUseInSpec">Если задано, то использовать только те из групп, для которых включение в спецификацию не запрещено явно</param>
        /// <returns>Вложенные группы</returns>
        static public List<KmGroup> GetAllSubGroups(KmGroup group, bool bUseInSpec)
        {
            return GetAllSubGroups(group, bUseInSpec, false);
        }

        /// <summary>
        /// Получение списка всех вложенных групп
        /// </summary>
        /// <param name="group">Корневая группа сборок</param>
        /// <param name="bUseInSpec">Если задано, то использовать только те из групп, для которых включение в спецификацию не запрещено явно</param>
        /// <param name="bExludeRfAsm">Если задано, то исключаем все группы сборок, в которых выполняется сборка</param>
        /// <returns>Вложенные группы</returns>
        static public List<KmGroup> GetAllSubGroups(KmGroup group, bool bUseInSpec, bool bExludeRfAsm)
        {
            List<KmGroup> allChilds = new List<KmGroup>();

            if (group == null)
            {
                return allChilds;
            }

            GetAllSubGroupsRecursively(group, allChilds, bUseInSpec, bExludeRfAsm);

            return allChilds;
        }

        static private void GetAllSubGroupsRecursively(KmGroup group, List<KmGroup> resList, bool bUseInSpec, bool bExludeRfAsm)
        {
            // Группа уже пройдена, проверять не нужно
            resList.Add(group);

            // Добавляем вложенные группы
            var subGrps = group.GetSubGroups();
            foreach(var subGrp in subGrps)
            {
                if(bUseInSpec && !subGrp.IncludeInSpecification)
                {
                    continue;
                }
                
                // Any subgroup whose RfAssemblyType is not none is cut off along with everything
                // under it.
                if(bExludeRfAsm && subGrp.RfAssemblyType != RfAssemblyTypes.None)
                {
                    continue;
                }

                GetAllSubGroupsRecursively(subGrp, resList, bUseInSpec, bExludeRfAsm);
            }  
        }

        /// <summary>
        /// Поиск колонки с данным содержимым 
        /// </summary>
        /// <param name="table">Таблица</param>
        /// <param name="content">Содержимое (текст в ячейке)</param>
        /// <param name="iRow">Номер строки, в которой выполняется поиск</param>
        /// <returns>Номер колонки или -1, если ничего не нашлось</returns>
        static public int FindColumn(McTable table, string content, int iRow = 0)
        {
            if (table == null)
            {
                return -1;
            }

            if (iRow < 0 || iRow >= table.Rows.Count)
            {
                return -1;
            }

            for (int iCol = 0; iCol < table.Columns.Count; iCol++)
            {
                // Only the cell text is lowercased, so content must already be lowercase to match.
                if (table[iRow, iCol].Value.ToLower() == content)
                {
                    return iCol;
                }
            }

            return -1;
        }

        /// <summary>
        /// Фильтрация итема, не заданного явно в файле с настройками
        /// </summary>
        /// <param name="sRootNodeType">Тип корневого итема</param>
        /// <param name="tables">Таблицы</param>
        /// <returns>Отфильтрованный ввариант итемов</returns>
        public static List<McTable> FilterRootNodeTables(string sRootNodeType, List<McTable> tables)
        {
            // An empty name returns the input list itself, unfiltered; a null list returns null.
            if (string.IsNullOrEmpty(sRootNodeType))
            {
                return tables;
            }

            if (tables == null)
            {
                return tables;
            }


            List<McTable> res = new List<McTable>();

            foreach (McTable table in tables)
            {
                // A table is kept only when its project node has a grandparent, and the
                // grandparent's parent has a node type equal to sRootNodeType. Tables with a
                // shorter chain are dropped.
                McObjNode objNode = table.DbEntity.ProjectNode;
                if (objNode == null)
                {
                    continue;
                }

                McInsertionNode contNode = objNode.Parent;

                if (contNode == null)
                {
                    continue;
                }

                McPrjNode rootNode = contNode.Parent;

                if (rootNode == null)
                {
                    continue;
                }

                rootNode = rootNode.Parent;

                // Это корневой
                if (rootNode == null)
                {
                    continue;
                }

                if (rootNode.NodeType != sRootNodeType)
                {
                    continue;
                }

                res.Add(table);

            }

            return res;

        }


        /// <summary>
        /// Предикат получения числа строк (размер) шапки
        /// </summary>
        /// <returns></returns>
        public int GetHeaderSize()
        {
            if (m_Table == null)
            {
                return 0;
            }

            int iHdrSizer = 0;
            for (int iRow = 0; iRow < m_Table.Rows.Count; iRow++)
            {
                SectionTypeEnum type = m_Table.Rows[iRow].SectionType;
                // Header rows are counted from the top while the section type is Header or HeaderFirst.
                // Counting stops at the first other row, so header rows further down are not
                // counted.
                if (type == SectionTypeEnum.Header || type == SectionTypeEnum.HeaderFirst)
                {
                    ++iHdrSizer;
                    continue;
                }

                break;
            }

            return iHdrSizer;
        }


        /// <summary>
        /// Добавление новой строки в раздел данных или получение её номера, если локальный индекс строки меньше 0
        /// </summary>
        /// <param name="iRow">Номер строки</param>
        /// <returns>Признак успехаЙ true - если уже есть строка с таким номером или новая добалена</returns>
        public bool AddOrGetDataRow(int iRow)
        {
            // AddOrGetDataRow expects m_Table to be set. Unlike the other helpers, it does not
            // check it for null.
            if (iRow < 0)
            {
                return false;
            }

            if (iRow >= m_Table.Rows.Count)
            {
                // Past the end, the last row is copied once. A call with an index far beyond the
                // end still adds only a single row.
                return m_Table.Rows.Copy(m_Table.Rows.Count - 1, false);
            }

            // A row whose section type is bit 18 is treated as an existing data row. Otherwise the
            // previous row is copied in, which makes iRow equal to 0 read row -1.
            if (m_Table.Rows[iRow].SectionType == (SectionTypeEnum)(1 << 18))
            {
                return true;
            }

            return m_Table.Rows.CopyRange(iRow - 1, iRow, 1, false);
        }

        /// <summary>
        /// Удаление всех строк данных
        /// </summary>
        /// <param name="iRowFrom">Номер строки, начиная с которой удаление выполняется</param>
        public void DeleteDataRows(int iRowFrom)
        {
            if (m_Table == null)
            {
                return;
            }

            // Deleting at the same index shifts the next row into place. The loop stops at the
            // first row that is not a data row, or at the end of the table.
            while (iRowFrom < m_Table.Rows.Count)
            {
                if (m_Table.Rows[iRowFrom].SectionType != (SectionTypeEnum)(1 << 18))
                {
                    break;
                }

                m_Table.Rows.Delete(iRowFrom);
            }
        }

        /// <summary>
        /// Очистка таблицы
        /// </summary>
        /// <param name="table">Таблица</param>
        /// <returns>Признак успешного выполнения</returns>
        static public bool ClearTable(McTable table)
        {
            try
            {
                if (table == null)
                {
                    return false;
                }

                int startInd, endInd;

                // Columns are deleted before rows. Each range is taken from the first and last
                // index, so the table ends up empty. Any exception gives false.
                if (table.Columns.Count > 0)
                {
                    startInd = table.Columns.First().ColumnIndex;
                    endInd = table.Columns.Last().ColumnIndex;
                    table.Columns.DeleteRange(startInd, endInd - startInd + 1);
                }

                if (table.Rows.Count > 0)
                {
                    startInd = table.Rows.First().RowIndex;
                    endInd = table.Rows.Last().RowIndex;
                    table.Rows.DeleteRange(startInd, endInd - startInd + 1);
                }

                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Получение таблицы на активном планшете из списка (при работе с проектами)
        /// </summary>
        /// <param name="tables">Список таблиц</param>
        /// <returns>Таблица на активном планшете или null</returns>
        static public McTable GetActiveDocTable(ICollection<McTable> tables)
        {
            var docSheets = McDocumentsManager.GetActiveDoc();
            if (docSheets == null)
            {
                return null;
            }

            var docSheet = docSheets.GetActiveSheet();
            if (docSheet == null)
            {
                return null;
            }

            // tables must not be null here; null entries, and entries without DbEntity, are
            // skipped.
            foreach (var table in tables)
            {
                if (table == null)
                {
                    continue;
                }

                if (table.DbEntity == null)
                {
                    continue;
                }

                // The table counts as active when its document ID equals the active sheet's ID.
                // The first such table in the list is returned.
                if (table.DbEntity.DocumentID == docSheet.ID)
                {
                    return table;
                }
            }

            return null;

        }

        /// <summary>
        /// Jig вставка спецификации выбранного типа для выбранной группы кинематики
        /// </summary>
        /// <param name="rootGroup">Активная группа сборок</param>
        /// <returns>Результат выполнения операции</returns>
        static public hresult PlaceSpecification(KmGroup rootGroup)
        {
            InputJig jig = new InputJig();
            jig.BuildCommand()
                .Add((int)RfSpecificationType.ElementsSpec, "Спецификация элементов", "E")
                .Add((int)RfSpecificationType.GroupSpec, "Групповая спецификация", "G")
                .Add((int)RfSpecificationType.GroupSpecForm8, "Групповая спецификация по форме 8", "F")
                .Add((int)RfSpecificationType.DetailsList, "Ведомость Деталей", "D")
                .Add((int)RfSpecificationType.ListOfSteel, "Ведомость расхода стали", "S")
                .Complete();


            if (!jig.GetTextInput("Укажите тип спецификации"))
            {
                return hresult.e_Fail;
            }

            CommandEventArgs resCmd = jig.GetCommand();
            // A negative command ID means no listed option was picked.
            if (resCmd == null || resCmd.CommandID < 0)
            {
                return hresult.e_Fail;
            }

            return PlaceSpecification(rootGroup, null, (RfSpecificationType)resCmd.CommandID);
        }

        public static string GetCtxName(object ctxObject)
        {
            string ctxName = null;

            switch (ctxObject)
            {
                case KmGroup ctxGroup:
                    // Group contexts use the GUID in "N" format, 32 hex digits without dashes, the
                    // same format UpdateTitles builds. Any other object type gives a null name.
                    ctxName = ctxGroup.ID.ToString("N");
                    break;
                case IKmGenericMetaObj metaObj:
                    ctxName = metaObj.ID.ToGuid().ToString("N");
                    break;
            }

            return ctxName;
        }

        /// <summary>
        /// Jig вставка спецификации выбранного типа для группы кинематики
        /// </summary>
        /// <param name="rootGroup">Группа кинематики (группа сборок), в которую вкладывается спецификация</param>
        /// <param name="ctxObject">Контекстный объект, для которого вычисляется таблица спецификации</param>
        /// <param name="specType">Тип спецификации, которую нужно вставить</param>
        /// <returns>Результат выполнения операции</returns>
        static public hresult PlaceSpecification(KmGroup rootGroup, object ctxObject, RfSpecificationType specType)
        {
            if (rootGroup == null)
            {
                return hresult.e_Fail;
            }

            RfSpecificationTable spec = CreateSpecificationTable(specType);
            if (spec == null)
            {
                return hresult.e_Fail;
            }

            McTable activeTable;
            // A refresh of existing tables takes the place of a new insertion; the active table is
            // brought into view at scale 1.
            if (spec.UpdateExistedDocTables(rootGroup, ctxObject, out activeTable))
            {
                if (activeTable != null && activeTable.DbEntity != null)
                {
                    var doc = activeTable.DbEntity.Document;
                    if (doc != null && doc.ActiveView != null)
                    {
                        doc.ActiveView.MakeObjectVisible(activeTable.DbEntity.ID, 1);
                    }
                }

                return hresult.s_Ok;
            }

            if (!spec.CreateNewTable(rootGroup, ctxObject))
            {
                // A table added to the document and then not filled is erased, so no empty table
                // is left behind.
                if (spec.m_Table != null)
                {
                    spec.m_Table.DbEntity.Erase();
                }

                return hresult.e_Fail;
            }

            InputJig jigTableInsert = new InputJig();
            // The table being dragged is excluded from the jig's input, so the point pick does not
            // react to the table itself.
            jigTableInsert.ExcludeObject(spec.m_Table.ID);
            jigTableInsert.MouseMove += spec.OnJigMouseMove;

            // Cancelling the pick erases the new table and returns s_False, not e_Fail. Any other
            // result keeps the table where the mouse last put it.
            if (jigTableInsert.GetPoint("Выберите точку вставки таблицы:").Result == InputResult.ResultCode.Cancel)
            {
                spec.m_Table.DbEntity.Erase();
                return hresult.s_False;
            }


            return hresult.s_Ok;
        }

        /// <summary>
        /// Jig вставка спецификации выбранного типа для конкретного объекта (например, ElementCompositionTable
        /// </summary>
        /// <param name="rootObject">Объект, для которого вычисляется таблица спецификации</param>
        /// <param name="ctxGroup">Группа кинематики (группа сборок), в которую встраивается таблица спецификации</param>
        /// <param name="specType">Тип спецификации, которую нужно вставить</param>
        /// <returns>Результат выполнения операции</returns>
        static public hresult PlaceElementCompositionSpecification(object rootObject, KmGroup ctxGroup, RfSpecificationType specType)
        {
            return PlaceSpecification(ctxGroup, rootObject, specType);
        }

        /// <summary>
        /// Обновление ВСЕХ существующих в проекте спецификаций
        /// </summary>
        /// <param name="specTypes">Тип спецификаций</param>
        /// <returns>Результат выполнения операции</returns>
        static public hresult UpdateExistedProjectTables(params RfSpecificationType[] specTypes)
        {
            if (specTypes.Length == 0)
            {
                return hresult.e_Fail;
            }

            var prj = KmProject.TryGetCurrent();
            if (prj == null)
            {
                return hresult.e_Fail;
            }

            // The project-wide refresh runs at most once per session value. A second call in the
            // same session returns e_Fail, and ResetSessionForAutoUpdate is what makes it run
            // again.
            if (s_iSessionForAutoUpdate == McObjectManager.CurrentSession)
            {
                return hresult.e_Fail;
            }

            // The session is recorded before any table is refreshed, so an exception part way
            // through still counts that session as done.
            s_iSessionForAutoUpdate = McObjectManager.CurrentSession;

            var rfRootGrps = prj.GetRootGroups(KmProject.PrjType.RF);
            var kmRootGrps = prj.GetRootGroups(KmProject.PrjType.KM);
            var acRootGrps = prj.GetRootGroups(KmProject.PrjType.AC);

            HashSet<RfSpecificationType> specTypesSet = new HashSet<RfSpecificationType>(specTypes);

            UpdateExistedProjectTables(rfRootGrps, specTypesSet);
            UpdateExistedProjectTables(kmRootGrps, specTypesSet);
            UpdateExistedProjectTables(acRootGrps, specTypesSet);

            return hresult.s_Ok;
        }

        /// <summary>
        /// Обновление существующих в проекте и прикреплённых к группам таблиц спецификаций
        /// </summary>
        /// <param name="rootGroups">Группы кинематики</param>
        /// <param name="specTypes">Типы спецификаций</param>
        /// <returns>Результат выполнения операции</returns>
        static private hresult UpdateExistedProjectTables(ICollection<KmGroup> rootGroups, ICollection<RfSpecificationType> specTypes)
        {
            var childList = GetAllSubGroups(rootGroups, false);

            // Перечень всех контекстов
            List<Tuple35<KmGroup, object>> ctxs = new List<Tuple35<KmGroup, object>>();

            // Meta fence contexts depend on the ElementsSpec type being requested.
            bool bProcessGrps = specTypes.Contains(RfSpecificationType.ElementsSpec);
            foreach (var group in childList)
            {
                // Экземпляр
                foreach (KmGroup instanceGrp in group.GetContainingAsmOccs())
                {
                    ctxs.Add(new Tuple35<KmGroup, object>(instanceGrp, group));
                }

                // Инстанциированные объекты
                if (bProcessGrps)
                {
                    foreach (KmMetaFence elemList in group.GetContainingMetaFences())
                    {
                        ctxs.Add(new Tuple35<KmGroup, object>(group, elemList));
                    }
                }

                // Сборка
                ctxs.Add(new Tuple35<KmGroup, object>(group, null));
            }

            // Обновление таблиц
            foreach (var ctx in ctxs)
            {
                foreach (var specType in specTypes)
                {
                    RfSpecificationTable spec = CreateSpecificationTable(specType);
                    // CreateSpecificationTable returns null for None, so passing None in specTypes
                    // would throw here.
                    spec.UpdateExistedDocTables(ctx.First, ctx.Second, out McTable _);
                }
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Обновление заголовков таблиц заданных типов
        /// </summary>
        /// <param name="group">Группа сборок</param>
        /// <param name="ctxGroup">Контекстная группа сборок</param>
        /// <param name="specTypes">Типы таблиц</param>
        public static void UpdateTitles(KmGroup group, KmGroup ctxGroup, params RfSpecificationType[] specTypes)
        {
            if (group == null)
            {
                return;
            }

            if (specTypes == null || specTypes.Length == 0)
            {
                return;
            }

            // A null ctxGroup passes a null context name to GetTablesFromGroup.
            string sCtxName = null;
            if (ctxGroup != null)
            {
                sCtxName = ctxGroup.ID.ToString("N");
            }

            foreach (var specType in specTypes)
            {
                RfSpecificationTable spec = CreateSpecificationTable(specType);
                if (spec == null)
                {
                    continue;
                }

                var tables = spec.GetTablesFromGroup(group, sCtxName);
                if (tables == null)
                {
                    continue;
                }

                foreach (var table in tables)
                {
                    // UpdateTitleCell works on m_Table, so each table is assigned to it in turn.
                    spec.m_Table = table;
                    spec.UpdateTitleCell(group);
                }
            }
        }

        /// <summary>
        /// Создание спецификации заданного типа
        /// </summary>
        /// <param name="type">Тип спецификации</param>
        /// <returns>Созданная спецификация</returns>
        public static RfSpecificationTable CreateSpecificationTable(RfSpecificationType type)
        {
            switch (type)
            {
                case RfSpecificationType.ElementsSpec:
                    return new RfElementsSpecificationTable();
                case RfSpecificationType.GroupSpec:
                    return new RfGroupSpecificationTable();
                case RfSpecificationType.DetailsList:
                    return new RfListOfDetailsTable();
                case RfSpecificationType.ListOfSteel:
                    return new RfListOfSteelTable();
                case RfSpecificationType.GroupSpecForm8:
                    return new RfGroupSpecificationForm8();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Сохранение/восстановление настроек пользователя для таблиц
        /// </summary>
        public struct TableSettings
        {
            public double PageHeight { get; set; }

            public int PageLength { get; set; }

            public PageModeEnum Mode { get; set; }

            public string DecimalSeparator { get; set; }

            public List<Point3d> PagesOrigins { get; set; }

            public List<double> ColumsWidths { get; set; }

            public List<double> RowsHeights { get; set; }

            public bool SaveSettings(McTable table, RfSpecificationType spec)
            {
                if (table == null)
                {
                    return false;
                }

                // The steel list never saves or restores settings, so its layout is always the one
                // the fill produces.
                if (spec == RfSpecificationType.ListOfSteel)
                {
                    return false;
                }

                PageHeight = table.Pages.Height;
                PageLength = table.Pages.Length;
                Mode = table.Pages.Mode;
                DecimalSeparator = GetDecimalSeparator(table);

                // PagesOrigins is reused if one already exists, and cleared before it is filled
                // again.
                if (PagesOrigins == null)
                {
                    PagesOrigins = new List<Point3d>();
                }
                PagesOrigins.Clear();

                for (int i = 0; i < table.Pages.Count; i++)
                {
                    PagesOrigins.Add(table.Pages.GetOriginPage(i));
                }


                // Column widths and row heights are kept only for the details list; they are
                // restored by index, capped at the current counts.
                if (spec == RfSpecificationType.DetailsList)
                {
                    if (ColumsWidths == null)
                    {
                        ColumsWidths = new List<double>();
                    }

                    ColumsWidths.Clear();
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        ColumsWidths.Add(table.Columns[i].Width);
                    }

                    if (RowsHeights == null)
                    {
                        RowsHeights = new List<double>();
                    }
                    RowsHeights.Clear();
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        RowsHeights.Add(table.Rows[i].Height);
                    }

                }

                return true;
            }

            public bool LoadSettings(McTable table, RfSpecificationType spec)
            {
                if (table == null)
                {
                    return false;
                }

                if (spec == RfSpecificationType.ListOfSteel)
                {
                    return false;
                }

                // A height that is not greater than zero, or a length below 0, is treated as unset
                // and leaves the table's own value in place.
                if (Util.FGT(PageHeight, 0))
                {
                    table.Pages.Height = PageHeight;
                }

                if (PageLength > -1)
                {
                    table.Pages.Length = PageLength;
                }

                // A null or empty separator is not applied, so the table keeps the one the fill
                // set.
                if (!string.IsNullOrEmpty(DecimalSeparator))
                {
                    SetDecimalSeparator(table, DecimalSeparator);
                }

                // Page origins are reapplied only when the saved table had more than one page; a
                // single-page table keeps the origin that filling produced. Saved origins are
                // given in table coordinates and are moved through the table ECS before being set.
                if (PagesOrigins.Count > 1)
                {
                    table.GetECS(out var m);
                    // The count is capped by both lists, so a table that shrank after refilling
                    // never gets an origin set for a page it no longer has.
                    int iMin = Math.Min(table.Pages.Count, PagesOrigins.Count);
                    for (int i = 0; i < iMin; i++)
                    {
                        table.Pages.SetOriginPage(i, PagesOrigins[i].TransformBy(m));
                    }

                    // Pages beyond those that were saved get placed at the minimum corner of the
                    // previous page's bounds. For example, with 2 saved origins and 4 pages now,
                    // page 2 follows page 1 and page 3 follows page 2.
                    for (int i = PagesOrigins.Count; i < table.Pages.Count; i++)
                    {
                        var bounds = table.Pages.GetPageBounds(i - 1);
                        table.Pages.SetOriginPage(i, bounds.MinPoint.TransformBy(m));
                    }
                }

                if (spec == RfSpecificationType.DetailsList)
                {
                    if (ColumsWidths != null)
                    {
                        int iMin = Math.Min(table.Columns.Count, ColumsWidths.Count);
                        for (int i = 0; i < iMin; i++)
                        {
                            table.Columns[i].Width = ColumsWidths[i];
                        }
                    }

                    if (RowsHeights != null)
                    {
                        int iMin = Math.Min(table.Rows.Count, RowsHeights.Count);
                        for (int i = 0; i < iMin; i++)
                        {
                            table.Rows[i].Height = RowsHeights[i];
                        }
                    }

                }


                return true;
            }
        }

    }
}
