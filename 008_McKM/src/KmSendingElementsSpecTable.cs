/*
 * Builds a sending-elements specification table for the active group: the group tree is walked
 * recursively and each meta-object and meta-plate becomes a row description with count, unit mass
 * and total mass. AddGroup4SESpec drives the walk; it calls AddMetaObjectDescription and
 * AddPlateDescription, and it recurses into subgroups and contained assemblies with the insert
 * count multiplied at each level. Rows are merged into mapMark2Descriptions by group id and object
 * id. FillCurrentKMDTable then writes each group as a block of rows plus a total row that adds the
 * weld and cutting percentages. LoadParams must have run first so that the percentages, the plate
 * mode and the template are set.
 */
using Pelvira;
using Pelvira.Symbols.Tables;
using Pelvira.Symbols;
using Pelvira.Objects;
using Pelvira.AplicationServices;
using System.Collections.Generic;
using System;
using System.Linq;
using McKM.UI.ViewModels;

namespace McKM
{
    /// <summary>
    /// Specification table whose rows are collected into mapMark2Descriptions by InitDescriptions
    /// and then drawn by FillCurrentKMDTable.
    /// </summary>
    public class KmSendingElementsSpecTable : KmCmnFunctionsOfKMDTable
    {
        /// <summary>
        /// Для метода расчёта массы пластины
        /// </summary>
        protected enum PlateAreaCalculation
        {
            kUseRealArea = 0, // m=S(тонкой)пластины*h*плотность, если площадь пластины >100000 мм2 или толщина >12мм
            kUseSizesProduct = 1, // m=L*B*h*плотность
        }

        /// <summary>
        /// One specification row; mdSumRoundMass is the rounded unit mass times the count, so it
        /// can be summed directly when merged.
        /// </summary>
        protected class KmSendElemDescription
        {
            public string msGroupId = null;
            public string msMark = null;
            public int mnPosition = 0;
            public bool mbMirrored = false;
            public int mnCount = 0;
            public string msDesignation = null;
            public string msLength = null;
            public double mdItemMass = 0.0;
            public double mdSumRoundMass = 0.0;
            public string msMetalName = null;
            public string msComment = null;
            public McObjectId mID;
        }

        /// <summary>
        /// Rows of one mark group keyed by object id, so an object reached again merges into its
        /// existing row instead of adding one.
        /// </summary>
        protected class GroupedByMark
        {
            public Dictionary<McObjectId, KmSendElemDescription> mapObjects = new Dictionary<McObjectId, KmSendElemDescription>();
        }

        //Section
        protected double mdPercentWeldMass = 0.0;
        /// <summary>
        /// Both percentages are only applied in the group total rows of FillCurrentKMDTable, never
        /// to individual rows; weld defaults to 1 in the constructor until LoadParams overwrites
        /// it.
        /// </summary>
        protected double mdPercentCuttingMass = 0.0;
        protected PlateAreaCalculation mPlateAreaType = PlateAreaCalculation.kUseRealArea;
        public int mDecimals = 2;

        /// <summary>
        /// Database id of the table template, used both by LoadParams and by FillCurrentKMDTable
        /// when the table is rebuilt.
        /// </summary>
        protected long mTemplateId = 4949440184436894226;

        /// <summary>
        /// Keyed by the group id string, not the mark, so two groups sharing a position still give
        /// separate blocks.
        /// </summary>
        protected Dictionary<string, GroupedByMark> mapMark2Descriptions
            = new Dictionary<string, GroupedByMark>();

        /// <summary>
        /// When set, each subgroup gets its own block keyed by its own id and counts are per single
        /// occurrence; otherwise every row goes under mActiveGroup with counts multiplied by the
        /// accumulated insert count.
        /// </summary>
        public bool mbBySubGroups = false;

        public KmSendingElementsSpecTable() : base()
        {
            mdPercentWeldMass = 1.0;
            mdPercentCuttingMass = 0.0;
            mTableType = KMDSpecificationType.SendingElementsSpec;
        }

        //**************************************

        protected void Add(KmSendElemDescription elem)
        {
            GroupedByMark gr = null;
            // Creates the group bucket lazily on the first row for that group id.
            if (!mapMark2Descriptions.TryGetValue(elem.msGroupId, out gr))
            {
                gr = new GroupedByMark();
                mapMark2Descriptions.Add(elem.msGroupId, gr);
            }

            KmSendElemDescription val = null;
            // The same object reached again through another insertion adds its count and mass to
            // the existing row.
            if (gr.mapObjects.TryGetValue(elem.mID, out val))
            {
                val.mnCount += elem.mnCount; //увеличим количество
                val.mdSumRoundMass += elem.mdSumRoundMass;
                return;
            }

            gr.mapObjects.Add(elem.mID, elem);
        }

        protected void AddMetaObjectDescription(KmGroup group, KmMetaObject mo, int nInsertCount)
        {
            // Здесь интересует только полное количество объекта
            int nCount = mo.GetCount(true);
            // Objects with no full count are left out of the specification entirely.
            if (nCount <= 0)
                return;
            // A running-meter object is listed as a single row item; its quantity is carried by
            // the length instead.
            if (mo.TypeLength == Resources.Strings.ByRunningMeters)
                nCount = 1;

            KmSendElemDescription elem = new KmSendElemDescription();
            elem.mID = mo.ID;
            if (mbBySubGroups)
            {
                elem.msMark = group.Position;
                elem.msGroupId = group.ID.ToString();
            }
            else
            {
                elem.msMark = mActiveGroup.Position;
                elem.msGroupId = mActiveGroup.ID.ToString();
            }
            elem.mnPosition = mo.AsmPosition; // group.Position;
            elem.mbMirrored = false;
            int nTotalCount; // Полное количество элементов к-й группы
            if (mbBySubGroups)
            {
                nTotalCount = nCount;
                elem.mnCount = nCount;
            }
            else
            {
                // Example: an object counted 3 times in a group inserted 4 times gives a row count
                // of 12.
                nTotalCount = nCount * nInsertCount;
                elem.mnCount = nTotalCount;
            }


            char sSection = KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(mo.SectionType);

            // Обозначения профилей.
            string strSign = sSection == (char)0x2665 ? "" : $"{sSection}";
            McParametricObject ss = mo.GetContainedStdItemRef().GetParametricObject_ro();
            elem.msDesignation = strSign + AdaptToCurrentDecimalSeparator(KmSpecTable.GetStringProperty(ss, "Designation"));

            // Длина изделия
            double dLength;
            // Running-meter objects report the total length, while piece objects report the length
            // of one piece.
            if (mo.TypeLength == Resources.Strings.ByRunningMeters)
            {
                dLength = mo.TotalLength;
                elem.msLength = dLength.ToString();
            }

            else
            {
                dLength = mo.GetLength();
                elem.msLength = dLength.ToString();
            }

            int rowSectionCount = 1;
            // Composite sections made of several profiles multiply the unit mass by the number of
            // profiles; a missing section or a non-positive count keeps the factor at 1.
            if (CompositeSection.IsMutiObjectSection(mo.SectionType))
            {
                CompositeSection cs = KmMain.GetCompositeSection(mo.SectionType);
                if (cs != null)
                {
                    if (cs.CountSection > 0)
                    {
                        // Кол-во профилей в компоновке
                        rowSectionCount = cs.CountSection;
                    }
                }
            }

            bool bByRunningMeters = mo.TypeLength == Resources.Strings.ByRunningMeters;
            if (bByRunningMeters)
            {
                // The running-meter total length is multiplied by 1000 before the mass call, while
                // piece lengths are passed unscaled.
                double mass = KmUtil.CalculateMassOfStdPart(ss, dLength*1000);
                elem.mdItemMass = mass;
            }
            else
            {
                double mass = KmUtil.CalculateMassOfStdPart(ss, dLength);
                elem.mdItemMass = mass;
            }

            // The profile count factor applies only to piece objects, not to running-meter ones.
            if (!bByRunningMeters)
                elem.mdItemMass *= rowSectionCount;

            // The unit mass is rounded before multiplying, so the row total matches the printed
            // unit mass times count; for example a rounded 12.35 times 4 gives 49.4.
            elem.mdSumRoundMass = GetRoundValue(elem.mdItemMass, mDecimals) * nTotalCount;

            elem.msMetalName = mo.PartMaterial;

            // Обозначение стандарта
            string strStandard = KmSpecTable.GetStringProperty(ss, "strStandard");
            elem.msComment = strStandard;

            if (bByRunningMeters)
                elem.msComment += " (м.п.)";

            Add(elem);
        }

        protected void AddPlateDescription(KmGroup group, KmMetaPlate plate, int nInsertCount)
        {
            int nCount = plate.GetCount(true);
            if (nCount <= 0)
            {
                return;
            }
            KmSendElemDescription elem = new KmSendElemDescription();
            elem.mID = plate.ID;
            if (mbBySubGroups)
            {
                elem.msMark = group.Position;
                elem.msGroupId = group.ID.ToString();
            }
            else
            {
                elem.msMark = mActiveGroup.Position;
                elem.msGroupId = mActiveGroup.ID.ToString();
            }
            elem.mnPosition = plate.AsmPosition; // group.Position;
            elem.mbMirrored = false;
            int nTotalCount; // Полное количество элементов к-й группы
            if (mbBySubGroups)
            {
                nTotalCount = nCount;
                elem.mnCount = nCount;
            }
            else
            {
                nTotalCount = nCount * nInsertCount;
                elem.mnCount = nTotalCount;
            }
            McProperties props = plate.PrjNode.ObjectProperties;

            double thickness = (double)props.GetValueEx("plateThickness", 0);
            double width = (double)props.GetValueEx("plateWidth", 0);
            // Width and length are rounded only for display; the mass below uses the unrounded
            // values.
            double width2 = Math.Round(width);

            double length = (double)props.GetValueEx("plateLength", 0);
            double length2 = Math.Round(length);

            elem.msDesignation = $"-{thickness}x{width2}";
            elem.msLength = length2.ToString();
            double dyMetalMassConcentration = 7850.0; // Условное значение удельной массы стали
            double area = 0;
            double v = 0;
            var instances = plate.GetInstances(false);
            // Plates without any instance get no row, because their outline area is needed for the
            // mass.
            if (instances.Count() == 0)
                return;
            area = instances[0].Loops_xy.GetArea();
            // The real-area mode uses the outline area only for large or thick plates; example:
            // thickness 10, 200 by 300, area 60000 takes the product path, 10*200*300*1e-9*7850 =
            // 4.71.
            if (mPlateAreaType == PlateAreaCalculation.kUseRealArea)
            {
                if (area > 100000 || thickness > 12)
                {
                    v = (area) * thickness * 0.000000001 * dyMetalMassConcentration;
                }
                else
                {
                    v = thickness * width * length * 0.000000001 * dyMetalMassConcentration;
                }
            }
            else
            {
                // The sizes-product mode ignores the outline area.
                v = thickness * width * length * 0.000000001 * dyMetalMassConcentration;
            }

            elem.mdItemMass = v;
            elem.mdSumRoundMass = GetRoundValue(elem.mdItemMass, mDecimals);
            elem.mdSumRoundMass *= nTotalCount;

            // Обозначение стандарта
            string strStandard = (string)props.GetValueEx("plateStdStandard", "");
            elem.msComment = strStandard;

            elem.msMetalName = (string)props.GetValueEx("plateMaterial", "");

            Add(elem);
        }

        protected void AddAssembliesSE(KmGroup group, int nInsertCount)
        {
            var listAsms = group.GetContainingAsmOccs();
            foreach (KmGroup asm in listAsms)
            {
                // Counts how many times this assembly occurs in the current group; multiplying by
                // nInsertCount gives its occurrences in the whole tree.
                int nRepetitions = asm.GetCountOfContainingAsmOccs(true, group); //общее кол-во таких узлов в текущей группе             
                // Subgroups of the assembly are handled inside this call.
                AddGroup4SESpec(asm, nRepetitions * nInsertCount);
            }
        }

        protected void AddGroup4SESpec(KmGroup group, int nInsertCount)
        {
            // Groups excluded from calculation are skipped together with all their subgroups and
            // assemblies.
            if (group.IncludeInCalc == false)
                return;

            // Группа повторяется ноль раз - ее не включают в спецификацию
            if (nInsertCount == 0)
                return;

            // Метаобъекты - в спецификацию.
            var mo4Spec = group.GetContainingMetaObjects();
            foreach (KmMetaObject mo4 in mo4Spec)
            {
                AddMetaObjectDescription(group, mo4, nInsertCount);
            }

            // Метапластины - в спецификацию
            var metaPlates = group.GetContainingMetaPlates();
            foreach (KmMetaPlate plate in metaPlates)
            {
                AddPlateDescription(group, plate, nInsertCount);
            }

            // Подгруппы - отдельно. Суммарное количество объектов подгруппы учтем.
            var subGr = group.GetSubGroups();
            foreach (KmGroup subGr2 in subGr)
            {
                // A subgroup repeated twice inside a group inserted three times is walked with an
                // insert count of 6.
                AddGroup4SESpec(subGr2, subGr2.Count * nInsertCount);
            }

            AddAssembliesSE(group, nInsertCount);
        }

        /// <summary>
        /// Rebuilds all row descriptions from the given group with an insert count of 1; any
        /// exception during the walk yields false, and the map may then be partly filled.
        /// </summary>
        public bool InitDescriptions(KmGroup activeGroup)
        {
            try
            {
                mapMark2Descriptions.Clear();
                this.AddGroup4SESpec(activeGroup, 1);
                return true;
            }
            catch
            {
                return false;
            }
        }

        protected override void LoadParams()
        {
            mdPercentWeldMass = McParamManager.GetDoubleParam((int)KmParams.km_dEnableSpecPercentWeldMass);
            mdPercentCuttingMass = McParamManager.GetDoubleParam((int)KmParams.km_dEnableSpecPercentCuttingMass);

            int mode = McParamManager.GetInt32Param((int)KmParams.km_nSes_AreaCalulationType);
            // Mode values other than 0 and 1 leave the previous plate area mode unchanged.
            if (mode == 0)
                mPlateAreaType = PlateAreaCalculation.kUseRealArea;
            else if (mode == 1)
                mPlateAreaType = PlateAreaCalculation.kUseSizesProduct;
            int nBySubGroups = RfUtil.GetPMInt32ParamOrDefault((int)KmParams.km_sesBySubGroups, 0);
            mbBySubGroups = (nBySubGroups != 0);

            McTable mstTable = new McTable();
            // Row height and template are only replaced when the template loads; otherwise the
            // previous values stay.
            if (mstTable.LoadFromBase(mTemplateId))
            {
                mnRowHeight = getRowHeight(mTemplateId);
                mTableTemplate = mstTable;
            }
        }

        protected override bool FillCurrentKMDTable(bool bUpdate)
        {
            try
            {
                // A full rebuild clears the table and reloads the template; an update keeps the
                // table and only clears cells from the header row down.
                if (!bUpdate)
                {
                    KmSpecTable.ClearTable(m_Table);
                    if (m_Table.LoadFromBase(mTemplateId) == false)
                    {
                        KmUtil.DbgErrMsg("Table not found in database");
                        return false;
                    }
                }

                // Подготовить структуру элементов
                if (InitDescriptions(mActiveGroup) == false)
                    return false;


                int nGroupsCount = mapMark2Descriptions.Count;
                int nElementsCount = 0;
                foreach (GroupedByMark gr in mapMark2Descriptions.Values)
                {
                    nElementsCount += gr.mapObjects.Count;
                }
                this.SetTitleProperty(Resources.Strings.SendingElementsSpecification);

                // Each group needs its element rows plus one total row, and the header and footer
                // sizes are added on top when resizing to 11 columns.
                int nTableRowsCount = nElementsCount + nGroupsCount; // Включая строки групп.
                int nTitleRow = GetHeaderSize();
                int nFooterRowCount = GetFooterSize();

                ResizeTable(nFooterRowCount + nTitleRow + nTableRowsCount, 11, mnRowHeight);

                int nRow = nTitleRow;
                if (bUpdate)
                    ClearCells(nTitleRow);

                // Earlier merges in the data area are removed so that the merges below start from
                // a plain grid.
                McTable.RectRange ta2 = new McTable.RectRange(0, nTitleRow, m_Table.Columns.Last().ColumnIndex, m_Table.Rows.Last().RowIndex);
                m_Table.UnMerge(ta2);

                foreach (GroupedByMark gr in mapMark2Descriptions.Values)
                {
                    bool bFirst = true;
                    int nFirstRow = nRow;
                    // Rows are printed ordered by assembly position, not in insertion order.
                    List<KmSendElemDescription> listDescriptions = gr.mapObjects.Values.OrderBy(e => e.mnPosition).ToList();
                    double dSumOfRoundMasses = 0.0;
                    foreach (KmSendElemDescription desc in listDescriptions)
                    {
                        int nColCount = gr.mapObjects.Count;
                        if (bFirst)
                        {
                            // Объединить ячейки
                            if (nColCount > 0)
                            {
                                // Column 0 spans all element rows of the group plus its total row,
                                // and holds the mark.
                                ta2 = new McTable.RectRange(0, nRow, 0, nRow + nColCount);
                                m_Table.Merge(ta2);
                            }
                            if (nColCount > 1)
                            {
                                // Column 8 spans only the element rows and holds the group sum
                                // written after the loop; a single row needs no merge.
                                ta2 = new McTable.RectRange(8, nRow, 8, nRow + nColCount - 1);
                                m_Table.Merge(ta2);
                            }

                            m_Table[nRow, 0].Value = desc.msMark;
                            nFirstRow = nRow;
                            bFirst = false;
                        }

                        m_Table[nRow, 1].Value = desc.mnPosition.ToString();
                        m_Table[nRow, 2].Value = desc.mnCount.ToString();
                        m_Table[nRow, 4].Value = desc.msDesignation;
                        m_Table[nRow, 5].Value = desc.msLength;
                        m_Table[nRow, 6].Value = GetRoundValue(desc.mdItemMass, mDecimals).ToString();
                        double dRoundValue = GetRoundValue(desc.mdSumRoundMass, mDecimals);
                        m_Table[nRow, 7].Value = dRoundValue.ToString();
                        dSumOfRoundMasses += dRoundValue;                      
                        m_Table[nRow, 9].Value = desc.msMetalName;
                        m_Table[nRow, 10].Value = desc.msComment;

                        ++nRow;
                    }
                    m_Table[nFirstRow, 8].Value = GetRoundValue(dSumOfRoundMasses, mDecimals).ToString();

                    // Объединить ячейки
                    ta2 = new McTable.RectRange(2, nRow, 6, nRow);
                    m_Table.Merge(ta2);

                    string sComment = "";
                    if (mdPercentWeldMass != 0)
                        sComment += $"Вес сварных швов {mdPercentWeldMass}%";
                    if (mdPercentCuttingMass != 0)
                    {
                        if (!Util.IsEmpty(sComment))
                            sComment += ". ";
                        sComment += $"Раскрой, деловой отход {mdPercentCuttingMass}%";
                    }
                    m_Table[nRow, 4].Value = sComment;

                    // Example: weld 1%, cutting 0%, group sum 200 gives added mass 2 in column 7
                    // and total 202 in column 8; with no added mass column 7 stays empty.
                    double dWeldMass = mdPercentWeldMass / 100 * dSumOfRoundMasses;
                    double dCuttingMass = mdPercentCuttingMass / 100 * dSumOfRoundMasses;
                    double dAddedMass = dWeldMass + dCuttingMass;
                    if (dAddedMass != 0)
                    {
                        m_Table[nRow, 7].Value = GetRoundValue(dAddedMass, mDecimals).ToString();
                    }

                    m_Table[nRow, 8].Value = GetRoundValue(dSumOfRoundMasses + dAddedMass, mDecimals).ToString();
                    ++nRow; // Запас под итоговую строку
                }

                return true;
            }
            catch
            {//ошибка отрисовки
                KmUtil.DbgErrMsg("Crash");
            }
            return false;
        }

        public void ShowUpdatedTable(KmGroup activegroup, KmGroup ctxGroup)
        {
            ShowUpdatedKMDTable(activegroup, ctxGroup);
        }

        /// <summary>
        /// Finds the first group whose first row carries the given mark and returns the sum of its
        /// rounded row masses, without the weld and cutting additions; an unknown mark or an empty
        /// map gives 0.
        /// </summary>
        public double GetMassByMark(string sMark)
        {
            foreach (GroupedByMark group in this.mapMark2Descriptions.Values)
            {
                {
                    if (group.mapObjects.Count == 0)
                        continue;
                    if (group.mapObjects.Values.First().msMark != sMark)
                        continue;
                    
                    double dRoundValue = 0;
                    double dSumOfRoundMasses = 0.0;
                    foreach (var desc in group.mapObjects.Values)
                    {
                        dRoundValue = GetRoundValue(desc.mdSumRoundMass, mDecimals);
                        dSumOfRoundMasses += dRoundValue;
                    }
                    return dSumOfRoundMasses;
                }
            }
            return 0;
        }
    }
}
