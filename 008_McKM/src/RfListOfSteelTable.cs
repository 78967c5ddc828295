/*
 * Builds a steel consumption table for a KM group. It loads a table template from the database,
 * collects steel elements from the root group, its subgroups and the assembly occurrences that
 * contain them, and fills one row per mark and one column per standard, class and diameter.
 * FillSpecTable drives the run. CreateSteelElements turns each meta object into RfSteelElement
 * records, and UpdateTablePart lays out one category at a time: strain, reinforcement products,
 * embedded reinforcement, then rolled steel. The shared MarkParams map ties elements to their rows
 * and carries per-mark totals between calls. Because UpdateTablePart resets the grand totals, the
 * caller must read them before the next category runs.
 */
using McKM.Resources;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
    /// <summary>
    /// Таблица спецификации "Ведомости расходов стали".
    /// </summary>
    public class RfListOfSteelTable : RfSpecificationTable
    {
        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        public RfListOfSteelTable()
        { }

        #endregion

        #region Public Constants

        /// <summary>
        /// Number of leading template rows kept before mark rows are generated; any rows after this
        /// count are deleted, and the last kept row is the one duplicated for each mark.
        /// </summary>
        public const int HEADER_SIZE = 15;
        /// <summary>
        /// Database ID of the table template, used when the project parameter is absent or stored
        /// as zero.
        /// </summary>
        public const Int64 TEMPLATE_DB_ID = 5268797117146358461;

        #endregion

        #region Static Properties

        /// <summary>
        /// Флаг включения автообновления таблиц спецификаций при изменении проекта КМ.
        /// </summary>
        public static bool IsAutoUpdate
        {
            // Read from a project parameter on every access, with false as the default.
            get => RfUtil.GetPMBoolParamOrDefault(KmPIDConstants.RF_AUNTO_UPD_STEEL_LIST, false);
        }

        #endregion

        #region RfSpecificationTable Members Overriden

        /// <inheritdoc />
        public override RfSpecificationType SpecType
        {
            get => RfSpecificationType.ListOfSteel;
        }

        /// <inheritdoc />
        public override List<McTable> GetTablesFromGroup(KmGroup group, string sCtxName)
        {
            return group.GetRfSteelLists(sCtxName);
        }

        /// <inheritdoc />
        public override bool BindTableToGroup(KmGroup group, string sCtxName)
        {
            return group.BindRfListOfSteel(m_Table, sCtxName);
        }

        /// <inheritdoc />
        protected override hresult FillSpecTable(KmGroup rootGroup, object ctxObject)
        {
            // Both the table object and the root group are required; the table is not touched
            // until both checks pass.
            if (m_Table == null)
                return hresult.e_Fail;

            if (rootGroup == null)
                return hresult.e_Fail;

            // The table is cleared and reloaded from the template, so each run starts from the
            // template layout and not from columns or rows generated by an earlier run.
            ClearTable(m_Table);

            // The template ID comes from a project parameter with TEMPLATE_DB_ID as default; a
            // stored zero also falls back to that constant.
            Int64 dbID = RfUtil.GetPMInt64ParamOrDefault(KmPIDConstants.RF_STEEL_LIST_TEMPLATE, TEMPLATE_DB_ID);
            if (dbID == 0)
                dbID = TEMPLATE_DB_ID;

            if (!m_Table.LoadFromBase(dbID))
                return hresult.e_Fail;

            // At least one row is needed because the last remaining row is later duplicated for
            // each mark.
            if (m_Table.Rows.Count < 1)
                return hresult.e_Fail;

            // Each entry pairs a group with a multiplier, starting from 1 for the root. For every
            // such group, each assembly occurrence that contains it is expanded again, using the
            // number of times it contains that group as its count. Occurrences with a count of 0
            // are skipped. Entries are appended as found, so a group reached through several paths
            // is processed once per entry, each time with its own count.
            ICollection<Tuple35<KmGroup, int>> subGroups = GetAllSubGroupsWithCounts(rootGroup, 1, true);
            List<Tuple35<KmGroup, int>> processedGroups = new List<Tuple35<KmGroup, int>>();
            foreach (Tuple35<KmGroup, int> subGroup in subGroups)
            {
                processedGroups.Add(subGroup);

                foreach (KmGroup containingGroup in subGroup.First.GetContainingAsmOccs())
                {
                    int containingCount = containingGroup.GetCountOfContainingAsmOccs(true, subGroup.First);
                    if (containingCount == 0)
                        continue;

                    ICollection<Tuple35<KmGroup, int>> calculatedGroups = GetAllSubGroupsWithCounts(containingGroup, containingCount, true);
                    processedGroups.AddRange(calculatedGroups);
                }
            }

            // Elements are gathered per group from contained reinforcement meta objects, contained
            // meta objects and contained meta plates. Every element's mass is then multiplied by
            // the group's count; for example, an element of 2.5 in a group with count 3
            // contributes 7.5.
            List<RfSteelElement> allElements = new List<RfSteelElement>();
            foreach (Tuple35<KmGroup, int> groupWithCount in processedGroups)
            {
                KmGroup group = groupWithCount.First;

                List<RfSteelElement> elements = new List<RfSteelElement>();

                foreach (RfMetaObject mo in group.GetContainedRfMetaObjects())
                    elements.AddRange(CreateSteelElements(mo, group));

                foreach (KmMetaObject mo in group.GetContainingMetaObjects())
                    elements.AddRange(CreateSteelElements(mo, group));

                foreach (KmMetaPlate mp in group.GetContainingMetaPlates())
                    elements.AddRange(CreateSteelElements(mp, group));

                foreach (RfSteelElement element in elements)
                    element.m_rMass *= groupWithCount.Second;

                allElements.AddRange(elements);
            }
            // Elements whose mass equals zero, as FEQ judges it, are dropped so they never produce
            // a column or a mark row.
            allElements.RemoveAll((elt => elt.m_rMass.FEQ(0.0)));

            // With the forming parameter at 0, which is also its default, every element is
            // attached to the root group, so all elements share one mark row. Otherwise each
            // element is attached to the nearest group among the root and its subgroups, as
            // FindParentGroup resolves it, giving one row per such group.
            if (RfUtil.GetPMInt32ParamOrDefault(KmPIDConstants.RF_STEEL_LIST_FORMING, 0) == 0)
            {
                foreach (RfSteelElement elt in allElements)
                    elt.m_hostGroup = rootGroup;
            }
            else
            {
                HashSet<KmGroup> subgroups = new HashSet<KmGroup>(rootGroup.GetSubGroups());
                // The root itself must be in the set so that elements lying directly under it keep
                // the root as their host.
                subgroups.Add(rootGroup);

                foreach (RfSteelElement elt in allElements)
                {
                    KmGroup hostGroup = elt.FindParentGroup(subgroups, rootGroup);
                    elt.m_hostGroup = hostGroup;
                }
            }

            // One pass splits elements by category and registers each distinct mark ID once; the
            // mark name is taken from the first element seen with that ID.
            var elementsByCategory = new Dictionary<ElementCategory, List<RfSteelElement>>();
            var marksMap = new Dictionary<Guid, MarkParams>();
            foreach (RfSteelElement element in allElements)
            {
                if (!elementsByCategory.TryGetValue(element.m_category, out List<RfSteelElement> elements))
                {
                    elements = new List<RfSteelElement>();
                    elementsByCategory.Add(element.m_category, elements);
                }

                elements.Add(element);

                if (!marksMap.ContainsKey(element.MarkID))
                {
                    var markParam = new MarkParams(element.MarkName, element.MarkID);
                    marksMap.Add(markParam.m_MarkId, markParam);
                }
            }

            // The table is cut to at most HEADER_SIZE rows before mark rows are added.
            if (m_Table.Rows.Count > HEADER_SIZE)
                m_Table.Rows.DeleteRange(HEADER_SIZE, m_Table.Rows.Count - HEADER_SIZE);

            // Mark rows are laid out in mark-name order, starting at the last remaining row. Each
            // mark copies the row at iRow and takes that index, and the row left at the final
            // index is deleted. For example, with 15 rows and marks A, B and C, rows 14, 15 and 16
            // go to A, B and C and row 17 is deleted. With no marks, row 14 itself is deleted.
            int iRow = m_Table.Rows.Count - 1;
            foreach (MarkParams markParam in marksMap.Values.OrderBy(m => m.m_sMark))
            {
                m_Table.Rows.Copy(iRow);
                markParam.m_iRow = iRow;
                iRow++;
            }
            m_Table.Rows.Delete(iRow);

            // Strain and reinforcement-product grand totals are written right after their own
            // UpdateTablePart call, because the next call resets m_rGrandTotalMass for every mark.
            if (UpdateTablePart(ElementCategory.Strain, elementsByCategory, marksMap))
            {
                AddMarksGrandTotalValues("$straingrandtotal", marksMap.Values);
            }
            else
            {
                RemoveColumnsByTags("$straindiameter", "$straintotal", "$straingrandtotal");
            }

            if (UpdateTablePart(ElementCategory.RfProducts, elementsByCategory, marksMap))
            {
                AddMarksGrandTotalValues("$armgrandtotal", marksMap.Values);
            }
            else
            {
                RemoveColumnsByTags("$armdiameter", "$armtotal", "$armgrandtotal");
            }

            // Embedded totals are saved per mark before the rolled-steel call resets them. When
            // there are no embedded elements the saved values are all 0, since the reset has
            // already run.
            bool hasZak = UpdateTablePart(ElementCategory.Embedded, elementsByCategory, marksMap);
            if (!hasZak)
                RemoveColumnsByTags("$zakarmdiameter", "$zakarmtotal");
            var embeddedMassesByMarks = marksMap.Values.ToDictionary(m => m.m_MarkId, m => m.m_rGrandTotalMass);

            bool hasRoll = UpdateTablePart(ElementCategory.Rolling, elementsByCategory, marksMap);
            if (!hasRoll)
                RemoveColumnsByTags("$zakprokatsize", "$zakprokattotal");

            // The combined column gets embedded plus rolled mass per mark; for example, 4.2
            // embedded and 10.0 rolled for one mark gives 14.2. The column is removed only when
            // both parts are empty.
            if (hasZak || hasRoll)
            {
                foreach (var pair in embeddedMassesByMarks)
                    marksMap[pair.Key].m_rGrandTotalMass += pair.Value;

                AddMarksGrandTotalValues("$zakgrandtotal", marksMap.Values);
            }
            else
            {
                RemoveColumnsByTags("$zakgrandtotal");
            }

            // Mark names are written last, into column 0 of each mark's row, after all column
            // insertions and deletions are done.
            foreach (MarkParams mark in marksMap.Values)
                m_Table[mark.m_iRow, 0].Value = mark.m_sMark;

            UpdateTitleCell(rootGroup);

            return hresult.s_Ok;
        }

        /// <inheritdoc />
        public override void UpdateTitleCell(KmGroup rootGroup)
        {
            if (rootGroup == null)
                return;

            // The title text goes into row 1, column 0 of the template.
            m_Table[1, 0].Value = rootGroup.ListOfSteelName;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Создание коллекции элементов из входного объекта.
        /// </summary>
        static List<RfSteelElement> CreateSteelElements(object mo, KmGroup group)
        {
            // Every branch below adds to result only as its final step, so a thrown exception is
            // logged and an empty list is returned. Objects of a type matched by no branch also
            // give an empty list.
            var result = new List<RfSteelElement>();

            try
            {
                // Bars with a calculated amount at or below zero are skipped. The category is
                // chosen in priority order: SubTypeID "Strain" gives Strain even inside an
                // embedded group, then an embedded group gives Embedded, and anything else gives
                // RfProducts.
                if (mo is RfMetaBar metaBar)
                {
                    if (metaBar.GetCalcAmount(true).FLE(0.0))
                        return result;

                    RfSteelElement element = new RfSteelElement(group)
                    {
                        m_category = ElementCategory.RfProducts
                    };
                    if (metaBar.SubTypeID == "Strain")
                        element.m_category = ElementCategory.Strain;
                    else if (group.RfAssemblyType == RfAssemblyTypes.Embedded)
                        element.m_category = ElementCategory.Embedded;

                    element.m_sStandard = metaBar.Standard;
                    element.m_sClass = metaBar.StandardClass;
                    element.m_rDiameter = metaBar.Diameter;
                    // The diameter text is the diameter sign followed by the number. It is the key
                    // for diameter columns, while m_rDiameter decides their order.
                    element.m_sDiameter = $"{Strings.Rf_DiameterSign}{metaBar.Diameter}";
                    element.m_rMass = metaBar.GetTotalMass(true);

                    result.Add(element);
                }
                else if (mo is RfMetaGrid metaGrid)
                {
                    // A grid count of 0 skips the grid. Otherwise each entry's bar count is
                    // multiplied by the grid count before conversion; for example, 4 grids with 10
                    // bars in an entry give 40. FromRfBarEntries always assigns RfProducts, even
                    // inside an embedded group.
                    int count = metaGrid.GetCount(true);
                    if (count == 0)
                        return result;

                    List<RfMetaBarEntry> entries = metaGrid.GetRfBarEntries(true, true);
                    foreach (RfMetaBarEntry entry in entries)
                        entry.m_iCount *= count;

                    result.AddRange(RfSteelElement.FromRfBarEntries(entries, group));
                }
                else if (mo is RfMetaArea metaArea)
                {
                    // Areas are handled the same way as grids: a count of 0 skips them, and each
                    // entry's bar count is multiplied by the area count before conversion.
                    int count = metaArea.GetCount(true);
                    if (count == 0)
                        return result;

                    List<RfMetaBarEntry> entries = metaArea.GetRfBarEntries(true, true);
                    foreach (RfMetaBarEntry entry in entries)
                        entry.m_iCount *= count;

                    result.AddRange(RfSteelElement.FromRfBarEntries(entries, group));
                }
                else if (mo is RfMetaParametric metaParametric)
                {
                    // Only parametric parts whose BaseTypeID is "PartMR" produce an element. It
                    // goes in the Rolling category with no numeric diameter, and its size text
                    // comes from the part's specification size.
                    if (metaParametric.GetCount(true) == 0)
                        return result;

                    if (metaParametric.BaseTypeID == "PartMR")
                    {
                        RfSteelElement element = new RfSteelElement(group)
                        {
                            m_category = ElementCategory.Rolling,
                            m_sStandard = metaParametric.Standard,
                            m_sClass = metaParametric.Material,
                            m_rDiameter = 0.0,
                            m_sDiameter = metaParametric.GetStandardSizeForSpecification(),
                            m_rMass = metaParametric.GetTotalMass(true)
                        };

                        result.Add(element);
                    }
                }
                else if (mo is KmMetaPlate metaPlate)
                {
                    // Plates count only inside embedded groups, with a nonzero count and a
                    // standard other than the one excluded below. Plates are tested before general
                    // meta objects, so an object matching both types takes this branch.
                    if (group.RfAssemblyType != RfAssemblyTypes.Embedded)
                        return result;

                    if (metaPlate.GetCount(true) == 0)
                        return result;

                    McProperties mcProps = metaPlate.PrjNode.ObjectProperties;
                    // Plate properties are read by name with "none" as the fallback value.
                    string plateStandard = (string)mcProps.GetValueEx("plateStdStandard", "none");
                    if (plateStandard == "ГОСТ 14918-80")
                        return result;

                    // The size text is a dash followed by the plate thickness, so a thickness of
                    // 10 gives "-10"; the plate material serves as the class.
                    RfSteelElement element = new RfSteelElement(group)
                    {
                        m_category = ElementCategory.Rolling,
                        m_sStandard = plateStandard,
                        m_sClass = (string)mcProps.GetValueEx("plateMaterial", "none"),
                        m_rDiameter = 0.0,
                        m_sDiameter = "-" + ((double)mcProps.GetValueEx("plateThickness", "none")).ToString(),
                        m_rMass = metaPlate.CalculateMass()
                    };

                    result.Add(element);
                }
                else if (mo is KmMetaObject metaObject)
                {
                    // General meta objects count only inside embedded groups.
                    if (group.RfAssemblyType != RfAssemblyTypes.Embedded)
                        return result;

                    // A count at or below zero skips the object, unless its length type is running
                    // meters and its length is overridden; in that case the object is kept
                    // whatever its count.
                    int count = metaObject.GetCount(true);
                    if (!(metaObject.TypeLength == Strings.ByRunningMeters && metaObject.IsLengthOverriden) && count <= 0)
                        return result;

                    string setStandard;
                    string createSizeForSpecification;
                    // The standard and size text come from GetKmObjectParams, and a false result
                    // skips the object.
                    if (!RfElementsSpecificationTable.GetKmObjectParams(metaObject, out setStandard, out createSizeForSpecification))
                        return result;

                    RfSteelElement element = new RfSteelElement(group)
                    {
                        m_category = ElementCategory.Rolling,
                        m_sStandard = setStandard,
                        m_sClass = metaObject.PartMaterial,
                        m_rDiameter = 0.0,
                        m_sDiameter = createSizeForSpecification,
                        m_rMass = metaObject.CalculateMass()
                    };

                    result.Add(element);
                }
            }
            catch (Exception error)
            {
                KmUtil.DbgErrMsg(error.ToString());
            }

            return result;
        }

        /// <summary>
        /// Обновление таблицы спецификации КЖ.
        /// Не трогает колонки не имеющей отношения к переданной категории элементов.
        /// </summary>
        /// <param name="category">Категория элементов, которыми обновляется часть таблицы.</param>
        /// <param name="marksMap">Словарь всех присутствующих в таблице отметок.</param>
        /// <param name="allElements">Элементы по коллекциям.</param>
        bool UpdateTablePart(ElementCategory category, Dictionary<ElementCategory, List<RfSteelElement>> allElements, Dictionary<Guid, MarkParams> marksMap)
        {
            // Grand totals are reset on entry, before any early return. After this call they hold
            // only this category's totals, or zeros when the category has no elements or its
            // template columns are missing.
            foreach (var markParam in marksMap.Values)
            {
                markParam.m_rGrandTotalMass = 0.0;
            }

            // Every false return happens before the table is changed, which lets the caller simply
            // delete this category's template columns.
            if (!allElements.TryGetValue(category, out List<RfSteelElement> elements)
                || elements.Count == 0)
            {
                return false;
            }

            CategoryParameters categoryParams = CategoryParameters.GetParametersForCategory(category);
            if (categoryParams == null)
                return false;

            // The mass column and the total column act as templates: every generated column is a
            // copy of one of them, and both are deleted at the end.
            int iMassCol = FindColumn(m_Table, categoryParams.m_sMassColumnTag);
            if (iMassCol < 0)
                return false;

            int iTotalMassCol = FindColumn(m_Table, categoryParams.m_sTotalMassColumnTag);
            if (iTotalMassCol < 0)
                return false;

            SortedDictionary<string, SteelGOSTGroup> groupsMap = new SortedDictionary<string, SteelGOSTGroup>();
            // Elements are moved out of the list into per-standard groups, which leaves this
            // category's list in allElements empty. Standards are kept in sorted order, and
            // SteelGOSTGroup sorts classes and merges repeated diameter and mark pairs.
            while (elements.Count > 0)
            {
                RfSteelElement element = elements[0];
                SteelGOSTGroup gostGroup;
                if (!groupsMap.TryGetValue(element.m_sStandard, out gostGroup))
                {
                    gostGroup = new SteelGOSTGroup(element.m_sStandard);
                    groupsMap.Add(element.m_sStandard, gostGroup);
                }
                gostGroup.AddElement(element);
                elements.RemoveAt(0);
            }

            // Исходим из предположения, что все варианты одной категории имеют одину геометрию (расположение или и то, и другое на двух смежных строках таблицы спецификации).
            Cell classCell = FindCellWithTag(m_Table, categoryParams.m_sClassCellTag, iMassCol);
            // Class and standard cells are unmerged so each generated column can hold its own
            // value. All header cells are searched from the mass column rightwards.
            if (classCell != null)
                m_Table.UnMerge(classCell.Rect);

            Cell gostCell = FindCellWithTag(m_Table, categoryParams.m_sStandardCellTag, iMassCol);
            if (gostCell != null)
                m_Table.UnMerge(gostCell.Rect);

            // The diameter cell is not unmerged; when found, it is written for each generated
            // column.
            Cell diameterCell = FindCellWithTag(m_Table,categoryParams.m_sDiameterCellTag, iMassCol);

            // Generated columns start right of the total template column. For each standard and
            // class there is one column per distinct diameter text, ordered by the numeric
            // diameter of its first element, followed by one total column. For example, a class
            // with Ø8 and Ø12 elements adds the columns Ø8, Ø12 and then a total.
            int iCurrCol = iTotalMassCol + 1;
            foreach (SteelGOSTGroup gostGroup in groupsMap.Values)
            {
                foreach (var classGroup in gostGroup.m_classGroupsMap)
                {
                    Dictionary<string, List<RfSteelElement>> diameterGroupsMap = new Dictionary<string, List<RfSteelElement>>();
                    foreach (var element in classGroup.Value)
                    {
                        if (!diameterGroupsMap.TryGetValue(element.m_sDiameter, out List<RfSteelElement> diameterGroup))
                        {
                            diameterGroup = new List<RfSteelElement>();
                            diameterGroupsMap[element.m_sDiameter] = diameterGroup;
                        }
                        diameterGroup.Add(element);
                    }

                    foreach (var diameterGroup in diameterGroupsMap.OrderBy(k => k.Value[0].m_rDiameter))
                    {
                        m_Table.Columns.CopyRange(iMassCol, iCurrCol, 1, true);
                        if (gostCell != null)
                            m_Table[gostCell.RowIndex, iCurrCol].Value = gostGroup.m_sStandard;
                        if (classCell != null)
                            m_Table[classCell.RowIndex, iCurrCol].Value = classGroup.Key;
                        if (diameterCell != null)
                            m_Table[diameterCell.RowIndex, iCurrCol].Value = diameterGroup.Key;

                        // Each element's mass is written unrounded into its mark's row and added
                        // to that mark's running total for the class. Every element's mark ID is
                        // present in marksMap, because the map was built from these same elements.
                        foreach (var element in diameterGroup.Value)
                        {
                            var markParam = marksMap[element.MarkID];
                            m_Table[markParam.m_iRow, iCurrCol].Value = element.m_rMass.ToString();
                            markParam.m_rTotalMass += element.m_rMass;
                        }

                        iCurrCol++;
                    }

                    m_Table.Columns.CopyRange(iTotalMassCol, iCurrCol, 1, true);
                    // The class total is written for every mark, rounded to 2 places and left
                    // blank when zero; for example, 3.456 and 1.2 give 4.66. It is then added to
                    // the mark's grand total and reset before the next class.
                    foreach (var markParam in marksMap.Values)
                    {
                        string sMassValue = "";
                        if (!markParam.m_rTotalMass.FEQ(0.0))
                            sMassValue = Math.Round(markParam.m_rTotalMass, 2).ToString();
                        m_Table[markParam.m_iRow, iCurrCol].Value = sMassValue;
                        markParam.m_rGrandTotalMass += markParam.m_rTotalMass;
                        markParam.m_rTotalMass = 0.0;
                    }

                    ++iCurrCol;
                }
            }

            // The template columns are removed after generation. Deleting the total column first
            // keeps iMassCol valid when the mass column lies to its left.
            m_Table.Columns.Delete(iTotalMassCol);
            m_Table.Columns.Delete(iMassCol);

            // Adjacent equal header cells are merged again in the class row, the row above it and
            // the standard row.
            if (classCell != null)
            {
                MergeColsWithEqualContent(m_Table, classCell.RowIndex - 1);
                MergeColsWithEqualContent(m_Table, classCell.RowIndex);
            }
            if (gostCell != null)
            {
                MergeColsWithEqualContent(m_Table, gostCell.RowIndex);
            }

            return true;
        }

        static void MergeColsWithEqualContent(McTable table, int iRow)
        {
            // A missing table, an out-of-range row or a table with fewer than two columns is left
            // unchanged.
            if (table == null)
                return;

            if (iRow < 0 || iRow >= table.Rows.Count)
                return;

            if (table.Columns.Count < 2)
                return;

            // Walks left to right, tracking the first column of the current run and its extra cell
            // count. A cell equal to the run's value, or an empty cell, extends the run. A
            // different value closes the run, merging it if it spans more than one cell. For
            // example, A, A, empty, B merges columns 0 to 2 when B is reached.
            string lastValue = table[iRow, 0].Value;
            int iFirstCellOfMerge = 0;
            int cellCountToMerge = 0;
            for (int iCol = 1; iCol < table.Columns.Count; ++iCol)
            {
                string currValue = table[iRow, iCol].Value;
                // lastValue is not updated on empty cells, so cells after a gap are still compared
                // with the run's original value.
                if (lastValue == currValue || string.IsNullOrEmpty(currValue))
                {
                    ++cellCountToMerge;
                }
                else
                {
                    if (cellCountToMerge > 0)
                        table.Merge(new McTable.RectRange(iFirstCellOfMerge, iRow, iFirstCellOfMerge + cellCountToMerge, iRow));

                    iFirstCellOfMerge = iCol;
                    cellCountToMerge = 0;
                    lastValue = currValue;
                }
            }
        }

        void AddMarksGrandTotalValues(string colTag, IEnumerable<MarkParams> markParams)
        {
            // Writes each mark's grand total into the tagged column, rounded to 2 places and blank
            // when zero; a missing column leaves the table unchanged.
            int iMassCol = FindColumn(m_Table, colTag);
            if (iMassCol < 0)
                return;

            foreach (MarkParams markParam in markParams)
            {
                string sValue = "";
                if (!markParam.m_rGrandTotalMass.FEQ(0.0))
                    sValue = Math.Round(markParam.m_rGrandTotalMass, 2).ToString();
                m_Table[markParam.m_iRow, iMassCol].Value = sValue;
            }
        }

        void AddValueByColTag(int iRow, string colTag, string value)
        {
            int iColumn = FindColumn(m_Table, colTag);
            if (iColumn < 0)
                return;

            m_Table[iRow, iColumn].Value = value;
        }

        void RemoveColumnsByTags(params string[] tags)
        {
            // Each tag is searched again after earlier deletions, so shifting column indices do
            // not matter; tags that are not found are skipped.
            foreach (string tag in tags)
            {
                int col = FindColumn(m_Table, tag);
                if (col >= 0)
                {
                    m_Table.Columns.Delete(col);
                }
            }
        }

        static Cell FindCellWithTag(McTable table, string tag, int iStartCol)
        {
            // Searches column by column from iStartCol, top row down, comparing lowercased cell
            // text with the tag, so tags must be lower case. The first row whose section type is
            // not report header, header, report data or footer ends the whole search with null,
            // even if a later column holds the tag.
            for (int iCol = iStartCol; iCol < table.Columns.Count; ++iCol)
            {
                for (int iRow = 0; iRow < table.Rows.Count; ++iRow)
                {
                    SectionTypeEnum sectionType = table.Rows[iRow].SectionType;
                    if (sectionType != SectionTypeEnum.ReportHeader && sectionType != SectionTypeEnum.Header && sectionType != SectionTypeEnum.ReportData && sectionType != SectionTypeEnum.Footer)
                        return null;

                    Cell cell = table[iRow, iCol];
                    if (cell.Value.ToLower() == tag)
                        return cell;
                }
            }
            return null;
        }

        #endregion

        #region Private Types

        /// <summary>
        /// Категории элементов ведомости расходов стали.
        /// </summary>
        enum ElementCategory
        {
            /// <summary>
            /// Напрягаемое армирование.
            /// </summary>
            Strain,

            /// <summary>
            /// Рабочее КМ-армирование.
            /// </summary>
            RfProducts,

            /// <summary>
            /// Арматура закладных деталей.
            /// </summary>
            Embedded,

            /// <summary>
            /// Прокат.
            /// </summary>
            Rolling
        };

        /// <summary>
        /// Описывает элемент ведомости расходов стали.
        /// </summary>
        class RfSteelElement
        {
            /// <summary>
            /// Категория элемента ведомости расходов стали.
            /// </summary>
            public ElementCategory m_category;

            /// <summary>
            /// Группа, в которую входит элемент.
            /// </summary>
            public KmGroup m_hostGroup;

            /// <summary>
            /// ГОСТ.
            /// </summary>
            public string m_sStandard;

            /// <summary>
            /// Класс арматуры.
            /// </summary>
            public string m_sClass;

            /// <summary>
            /// Диаметр.
            /// </summary>
            public string m_sDiameter;

            /// <summary>
            /// Масса элемента.
            /// </summary>
            public double m_rMass;

            /// <summary>
            /// Диаметр арматуры.
            /// </summary>
            public double m_rDiameter = 0.0;

            /// <summary>
            /// Строка отметки элемента.
            /// </summary>
            public string MarkName
            {
                get
                {
                    // Without a host group the mark name is "None". Non-assembly groups use their
                    // name, and other groups use their assembly position.
                    if (m_hostGroup == null)
                        return "None";
                    return m_hostGroup.RfAssemblyType == RfAssemblyTypes.NonAssemblyType ? m_hostGroup.Name : m_hostGroup.RfAssemblyPos;
                }
            }

            /// <summary>
            /// Идентификатор отметки элемента.
            /// </summary>
            public Guid MarkID
            {
                get
                {
                    // The mark ID is the host group's ID, so elements with the same host share one
                    // mark row; without a host the ID is Guid.Empty.
                    if (m_hostGroup == null)
                        return Guid.Empty;
                    return m_hostGroup.ID;
                }
            }

            /// <summary>
            /// Конструктор.
            /// </summary>
            public RfSteelElement(KmGroup group)
            {
                m_hostGroup = group;
            }

            /// <summary>
            /// Конструктор.
            /// </summary>
            /// <param name="entry">Запись с параметрами арматурного стержня.</param>
            public RfSteelElement(RfMetaBarEntry entry, KmGroup group)
                : this(group)
            {
                // Elements built from bar entries always fall in RfProducts, with their mass taken
                // from the entry.
                m_category = ElementCategory.RfProducts;
                m_sStandard = entry.m_sStandard;
                m_sClass = entry.m_sClass;
                m_rDiameter = entry.m_rDiameter;
                m_sDiameter = $"{Strings.Rf_DiameterSign}{entry.m_rDiameter}";
                m_rMass = entry.GetMass();
            }

            /// <summary>
            /// Поиск группы, которая будет в спецификации строкой-родителем элемента.
            /// </summary>
            /// <param name="groups">Множество групп, которые будут самостоятельными строками в разрабатываемой спецификации.</param>
            /// <param name="rootGroup">Группа, спецификацию которой разрабатывают.</param>
            /// <returns>Родитель. Будет в любом случае найден.</returns>
            public KmGroup FindParentGroup(HashSet<KmGroup> groups, KmGroup rootGroup)
            {
                // Resolution order: no host gives null, and no set or a host already in the set
                // gives the host. A host whose assembly-occurrence parent is the root also stays
                // the host. Otherwise the climb starts from the occurrence parent, or from the
                // ordinary parent when there is none, and follows ParentGroup links until a group
                // in the set is met. Running out of parents returns the host.
                if (m_hostGroup == null)
                    return null;

                if (groups == null)
                    return m_hostGroup;

                if (groups.Contains(m_hostGroup))
                    return m_hostGroup;

                KmGroup asmOccRel = m_hostGroup.GetAsmOccParent();
                if (asmOccRel != null && rootGroup == asmOccRel)
                    return m_hostGroup;

                KmGroup parentGroup = (asmOccRel == null) ? m_hostGroup.ParentGroup : asmOccRel;
                if (parentGroup == null)
                    return m_hostGroup;

                while (!groups.Contains(parentGroup))
                {
                    parentGroup = parentGroup.ParentGroup;
                    if (parentGroup == null)
                        return m_hostGroup;
                }

                return parentGroup;
            }

            /// <summary>
            /// Приведение входных записей к коллекции элементов ведомости расходов стали.
            /// </summary>
            public static List<RfSteelElement> FromRfBarEntries(ICollection<RfMetaBarEntry> entries, KmGroup group)
            {
                // One element is produced per entry, in entry order.
                List<RfSteelElement> list = new List<RfSteelElement>();

                foreach (RfMetaBarEntry entry in entries)
                    list.Add(new RfSteelElement(entry, group));

                return list;
            }
        }

        /// <summary>
        /// Описывает группу элементов ведомости расходов стали с одним ГОСТ.
        /// </summary>
        class SteelGOSTGroup
        {
            /// <summary>
            /// Количество групп с разными классами арматуры.
            /// </summary>
            public int ClassesCount { get => m_classGroupsMap.Count; }

            /// <summary>
            /// ГОСТ групкы элементов.
            /// </summary>
            public readonly string m_sStandard;

            /// <summary>
            /// Все классы арматуры и соответствующие элементы с указанным ГОСТ.
            /// </summary>
            public readonly SortedDictionary<string, List<RfSteelElement>> m_classGroupsMap = new SortedDictionary<string, List<RfSteelElement>>();

            /// <summary>
            /// Конструктор.
            /// </summary>
            /// <param name="standard">ГОСТ.</param>
            public SteelGOSTGroup(string standard)
            {
                m_sStandard = standard;
            }

            /// <summary>
            /// Добавить элемент в группу.
            /// </summary>
            public bool AddElement(RfSteelElement elt)
            {
                // Elements with a different standard are refused. Within a class, an element with
                // the same diameter text and mark as one already held is merged by adding its
                // mass; for example, two Ø12 entries of 3.0 and 1.5 for one mark become one
                // element of 4.5. The merged-in element itself is not kept.
                if (elt.m_sStandard != m_sStandard)
                    return false;

                if (!m_classGroupsMap.TryGetValue(elt.m_sClass, out List<RfSteelElement> steelElements))
                {
                    steelElements = new List<RfSteelElement>();
                    m_classGroupsMap[elt.m_sClass] = steelElements;
                }

                int iSteel = steelElements.FindIndex(e => e.m_sDiameter == elt.m_sDiameter && e.MarkID == elt.MarkID);
                if (iSteel < 0)
                {
                    steelElements.Add(elt);
                }
                else
                {
                    steelElements[iSteel].m_rMass += elt.m_rMass;
                }

                return true;
            }
        }

        /// <summary>
        /// Представляет теги колонок, в которых указаны коллекции параметров той или иной категории (разных видов) арматуры.
        /// </summary>
        class CategoryParameters
        {
            /// <summary>
            /// Тег колонки с массой единичной арматуры заданной категории.
            /// </summary>
            public string m_sMassColumnTag;

            /// <summary>
            /// Тег колонки с массами арматуры заданной категории.
            /// </summary>
            public string m_sTotalMassColumnTag;

            /// <summary>
            /// Тег ячейки, в которой отображается информация о классе арматуры.
            /// </summary>
            public string m_sClassCellTag;

            /// <summary>
            /// Тег ячейки, в которой отображается информация о государственном стандарте.
            /// </summary>
            public string m_sStandardCellTag;

            /// <summary>
            /// Тег ячейки, в которой отображается информация о диаметре арматуры.
            /// </summary>
            public string m_sDiameterCellTag;

            /// <summary>
            /// Возвращает набор параметров заданной категории. Если набор не реализован — null.
            /// </summary>
            /// <param name="category">Категория арматуры.</param>
            /// <returns>Набор параметров заданной категории. Если набор не реализован — null.</returns>
            public static CategoryParameters GetParametersForCategory(ElementCategory category)
            {
                // Maps each category to the tags of its template mass column, its template total
                // column and its class, standard and diameter header cells; a category with no
                // case gives null.
                switch (category)
                {
                    case ElementCategory.Strain:
                        return new CategoryParameters()
                        {
                            m_sMassColumnTag = ColumnTags.StrainDiameter,
                            m_sTotalMassColumnTag = ColumnTags.StrainTotal,
                            m_sClassCellTag = CellTags.StrainClass,
                            m_sStandardCellTag = CellTags.StrainStandard,
                            m_sDiameterCellTag = CellTags.StrainDiameter
                        };
                    case ElementCategory.RfProducts:
                        return new CategoryParameters()
                        {
                            m_sMassColumnTag = ColumnTags.ArmDiameter,
                            m_sTotalMassColumnTag = ColumnTags.ArmTotal,
                            m_sClassCellTag = CellTags.ArmClass,
                            m_sStandardCellTag = CellTags.ArmStandard,
                            m_sDiameterCellTag = CellTags.ArmDiameter
                        };
                    case ElementCategory.Embedded:
                        return new CategoryParameters()
                        {
                            m_sMassColumnTag = ColumnTags.ZakDiameter,
                            m_sTotalMassColumnTag = ColumnTags.ZakTotal,
                            m_sClassCellTag = CellTags.ZakClass,
                            m_sStandardCellTag = CellTags.ZakStandard,
                            m_sDiameterCellTag = CellTags.ZakDiameter
                        };
                    case ElementCategory.Rolling:
                        return new CategoryParameters()
                        {
                            m_sMassColumnTag = ColumnTags.RollSize,
                            m_sTotalMassColumnTag = ColumnTags.RollTotal,
                            m_sClassCellTag = CellTags.RollMaterial,
                            m_sStandardCellTag = CellTags.RollStandard,
                            m_sDiameterCellTag = CellTags.RollStdSize
                        };
                    default:
                        break;
                }

                return null;
            }
        }

        /// <summary>
        /// Отметки элементов, для которых создаётся спецификация.
        /// </summary>
        class MarkParams
        {
            /// <summary>
            /// Имя отметки группы.
            /// </summary>
            public readonly string m_sMark;

            /// <summary>
            /// Идентификатор отметки группы.
            /// </summary>
            public readonly Guid m_MarkId;

            /// <summary>
            /// Номер строки таблицы спецификации, в которой записывают элементы этой группы.
            /// </summary>
            public int m_iRow;

            /// <summary>
            /// Общая масса элементов этой группы для всех указанных колонок.
            /// </summary>
            public double m_rGrandTotalMass;
            
            /// <summary>
            /// Общая масса элементов этой группы для конкретной колонки.
            /// </summary>
            public double m_rTotalMass;

            /// <summary>
            /// Конструктор.
            /// </summary>
            public MarkParams(string mark, Guid markId)
            {
                m_sMark = mark;
                m_MarkId = markId;
            }
        }

        /// <summary>
        /// Column tags of the template; FillSpecTable uses the same strings as literals when it
        /// removes columns.
        /// </summary>
        static class ColumnTags
        {
            public const string Mark = "$mark";

            public const string StrainDiameter = "$straindiameter";
            public const string StrainTotal = "$straintotal";
            public const string StrainGrandTotal = "$straingrandtotal";

            public const string ArmDiameter = "$armdiameter";
            public const string ArmTotal = "$armtotal";
            public const string ArmGrandTotal = "$armgrandtotal";

            public const string ZakDiameter = "$zakarmdiameter";
            public const string ZakTotal = "$zakarmtotal";

            public const string RollSize = "$zakprokatsize";
            public const string RollTotal = "$zakprokattotal";

            public const string ZakGrandTotal = "$zakgrandtotal";
        }

        /// <summary>
        /// These must stay lower case, because FindCellWithTag compares them with lowercased cell
        /// text.
        /// </summary>
        static class CellTags
        {
            public const string StrainClass = "$strainclass";
            public const string StrainStandard = "$strainstandard";
            public const string StrainDiameter = "$strainarmdiameter";

            public const string ArmClass = "$class";
            public const string ArmStandard = "$standard";
            public const string ArmDiameter = "$diameter";

            public const string ZakClass = "$zakclass";
            public const string ZakStandard = "$zakstandard";
            public const string ZakDiameter = "$zakdiameter";

            public const string RollMaterial = "$prokatmaterial";
            public const string RollStandard = "$prokatstandard";
            public const string RollStdSize = "$prokatsize";
        }

        #endregion
    }
}
