/*
 * Builds a report of marks, one row per group or assembly occurrence, with count, unit mass and
 * total mass, plus a total-weight row. AddGroup4Spec walks the active group tree and collects
 * KmSendElemDescription entries, merging by group ID and summing counts. CalculateMass then asks a
 * KmSendingElementsSpecTable for each mark's net mass and adds the weld and cutting percentages
 * loaded in LoadParams. FillCurrentKMDTable runs these two steps in that order, writes the rows
 * with the active group's own row last, and then adds the merged total row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Pelvira.Symbols.Tables;
using Pelvira.Symbols;
using Pelvira.Geometry;
using Multicad.ApplicationServices;
using Pelvira;
using Pelvira.Runtime;

using McKM.Resources;

namespace McKM
{
    public class KmSendingElementsReportTable : KmCmnFunctionsOfKMDTable
    {
        /// <summary>
        /// Percentages of net mass, read in LoadParams and added together in CalculateMass. They
        /// stay 0 if LoadParams returns early.
        /// </summary>
        protected double mdPercentWeldMass;
        protected double mdPercentCuttingMass;
        
        /// <summary>
        /// Number of decimals used to round unit, row and total masses.
        /// </summary>
        protected int mDecimals = 2;
        protected List<KmSendElemDescription> m_aDescriptions = new List<KmSendElemDescription>();
        /// <summary>
        /// The masses are 0 until CalculateMass fills them. mGroup is both the merge key, compared
        /// by ID, and the source that the mass is computed from.
        /// </summary>
        protected class KmSendElemDescription
        {
            public string msMark;
            public int mnCount;
            public double mdItemMass;
            public double mdTotalMass;
            public KmGroup mGroup;
        }

        public KmSendingElementsReportTable()
            :base()
        {
            this.mTableType = KmCmnFunctionsOfKMDTable.KMDSpecificationType.SendingElementsReport;
            this.mDefaultTemplateId = 6130961907363152911;
            this.mIdParamInXml = 33415;
        }

        /// <summary>
        /// The percentages are read only after the template id loads successfully.
        /// </summary>
        protected override void LoadParams()
        {
            if (LoadTemplateId() == false)
                return;
            this.mdPercentWeldMass = McParamManager.GetDoubleParam(33103);
            this.mdPercentCuttingMass = McParamManager.GetDoubleParam(33104);

            McTable tbl = new McTable();
            if (tbl.LoadFromBase(this.mTemplateId))
            {
                this.mnRowHeight = KmCmnFunctionsOfTable.GetRowHeight(this.mTemplateId);
                this.mTableTemplate = tbl;
            }
        }
        
        public void ShowUpdatedTable(KmGroup activegroup, KmGroup ctxGroup, bool bAutoUpdate = false)
        {
            ShowUpdatedKMDTable(activegroup, ctxGroup, bAutoUpdate);
        }

        /// <summary>
        /// Net mass comes from a spec table reinitialised for each entry's group. For example, net
        /// 100 with weld 1.5% and cutting 0.5% adds 2, giving a unit mass of 102; a count of 3 then
        /// gives 306. The total is the sum of the already-rounded row totals, rounded again.
        /// </summary>
        protected void CalculateMass(out double dTotalMass)
        {
            dTotalMass = 0.0;
            KmSendingElementsSpecTable source = new KmSendingElementsSpecTable();
            source.mActiveGroup = this.mActiveGroup;
            source.mbBySubGroups = true;
            source.mDecimals = this.mDecimals;
            foreach (KmSendElemDescription desc in m_aDescriptions)
            {
                source.mbBySubGroups = true;
                source.InitDescriptions(desc.mGroup);
                double dMassNetto = source.GetMassByMark(desc.msMark);
                double dWeldCutMetalLossMass = (this.mdPercentWeldMass + this.mdPercentCuttingMass) / 100.0 * dMassNetto;
                desc.mdItemMass = GetRoundValue(dMassNetto + dWeldCutMetalLossMass, this.mDecimals);
                desc.mdTotalMass = GetRoundValue(desc.mdItemMass * desc.mnCount, this.mDecimals);
                dTotalMass += desc.mdTotalMass;
            }

            dTotalMass = GetRoundValue(dTotalMass, this.mDecimals);
            return;
        }

        /// <summary>
        /// Entries with a zero count are dropped. A group already present only gains the new count,
        /// and its first mark is kept.
        /// </summary>
        protected void AddSendElemDescription(KmSendElemDescription desc)
        {
            if (desc.mnCount == 0)
                return;
            foreach(KmSendElemDescription d in this.m_aDescriptions)
            {
                if(d.mGroup.ID == desc.mGroup.ID)
                {
                    d.mnCount += desc.mnCount;
                    return;
                }
            }
            this.m_aDescriptions.Add(desc);
        }

        /// <summary>
        /// Adds each assembly occurrence counted relative to this group, scaled by the insert
        /// multiplier. It then walks that assembly's subgroups with the multiplier times the
        /// occurrence count times the subgroup's Count, so nested assemblies are reached through
        /// AddGroup4Spec.
        /// </summary>
        protected void AddAssemblies(KmGroup group, int nInsertCount)
        {
            List<KmGroup> asms = group.GetContainingAsmOccs();
            foreach (KmGroup subGroup in asms)
            {
                KmSendElemDescription desc = new KmSendElemDescription();
                int count = subGroup.GetCountOfContainingAsmOccs(true, group);

                desc.msMark = subGroup.Position;
                desc.mnCount = count * nInsertCount;
                desc.mGroup = subGroup;
                this.AddSendElemDescription(desc);

                List<KmGroup> arSubGroups = subGroup.GetSubGroups();
                foreach (KmGroup subSubGroup in arSubGroups)
                {
                    AddGroup4Spec(subSubGroup, count * nInsertCount * subSubGroup.Count);
                }
            }
        }

        /// <summary>
        /// Assemblies are added before the group's own entry, and subgroups after it. This
        /// insertion order becomes the row order in the table, apart from the active group.
        /// </summary>
        protected void AddGroup4Spec(KmGroup group, int nInsertCount)
        {
            if (group.IncludeInCalc == false)
            {
                return;
            }
            AddAssemblies(group, nInsertCount);

            KmSendElemDescription desc = new KmSendElemDescription();

            desc.msMark = group.Position;
            desc.mnCount = nInsertCount;
            desc.mGroup = group;
            this.AddSendElemDescription(desc);

            List<KmGroup> groups = group.GetSubGroups();
            foreach (KmGroup g in groups)
            {
                AddGroup4Spec(g, nInsertCount * g.Count);
            }
        }

        /// <summary>
        /// The walk starts at the active group's own Count rather than 1, so the root entry's count
        /// equals that Count.
        /// </summary>
        protected bool InitDescriptions(KmGroup activeGroup)
        {
            try
            {
                this.m_aDescriptions.Clear();
                AddGroup4Spec(activeGroup, activeGroup.Count);
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Unlike the fasteners report, the update path here neither reloads the template nor reads
        /// the row height; it only rewrites the data area.
        /// </summary>
        protected override bool FillCurrentKMDTable(bool bUpdate)
        {
            try
            {
                if (this.mbDrawWithNewTemplate)
                {
                    bUpdate = false;
                }
                if (this.mActiveGroup == null)
                    return false;

                
                if (bUpdate == false)
                {
                    KmSpecTable.ClearTable(this.m_Table);

                    if (this.m_Table.LoadFromBase(this.mTemplateId) == false)
                    {
                        KmUtil.DbgErrMsg("Table not found in database");
                        return false;
                    }
                }

                if (!this.InitDescriptions(this.mActiveGroup))
                    return false;

                this.SetTitleProperty(Resources.Strings.SendingElementsReport);

                double dMassTotal = 0.0;
                CalculateMass(out dMassTotal);
              
                // Only entries with a positive unit mass get a row. Entries with zero mass are
                // neither counted nor written.
                int nMarks = 0;
                foreach(KmSendElemDescription desc in this.m_aDescriptions)
                {
                    if (desc.mdItemMass > 0.0)
                        nMarks++;
                }
                
                // к строкам марок добавляется строка "Общий вес"
                int nRowsCount = nMarks + 1;

                int nHeaderSize = this.GetHeaderSize();
                int nFooterSize = this.GetFooterSize();

                this.ResizeTable(nFooterSize + nHeaderSize + nRowsCount, 4, this.mnRowHeight);

                int rowDataIndex = nHeaderSize;

                if (bUpdate)
                {
                    ClearCells(nHeaderSize); // чтобы удалить возможные записи, добавленные пользователем
                }

                McTable.RectRange rang = new McTable.RectRange(0, nHeaderSize, m_Table.Columns.Last().ColumnIndex, m_Table.Rows.Last().RowIndex);
                this.m_Table.UnMerge(rang);

                // The active group's own entry is held back so that it is written just above the
                // total row, whatever its position in the list.
                KmSendElemDescription lastToInsert = null;

                foreach (KmSendElemDescription desc in this.m_aDescriptions)
                {
                    if (this.mActiveGroup.ID == desc.mGroup.ID)
                    {
                        lastToInsert = desc;
                    }
                    else
                    {
                        if (desc.mdTotalMass > 0.0)
                        {
                            this.m_Table[rowDataIndex, 0].Value = desc.msMark;
                            this.m_Table[rowDataIndex, 1].Value = desc.mnCount.ToString();
                            this.m_Table[rowDataIndex, 2].Value = desc.mdItemMass.ToString();
                            this.m_Table[rowDataIndex, 3].Value = desc.mdTotalMass.ToString();
                            rowDataIndex++;
                        }
                    }
                }

                if(lastToInsert != null && lastToInsert.mdTotalMass > 0.0)
                {
                    this.m_Table[rowDataIndex, 0].Value = lastToInsert.msMark;
                    this.m_Table[rowDataIndex, 1].Value = lastToInsert.mnCount.ToString();
                    this.m_Table[rowDataIndex, 2].Value = lastToInsert.mdItemMass.ToString();
                    this.m_Table[rowDataIndex, 3].Value = lastToInsert.mdTotalMass.ToString();
                    rowDataIndex++;
                }
                // Columns 0 to 2 of the row after the last mark are merged for the label, and the
                // total goes in column 3.
                rang = new McTable.RectRange(0, rowDataIndex, 2, rowDataIndex);
                m_Table.Merge(rang);
                this.m_Table[rowDataIndex, 0].Value = "Общий вес";
                this.m_Table[rowDataIndex, 3].Value = dMassTotal.ToString();

                return true;
            }
            catch
            {
                KmUtil.DbgErrMsg("Crash");
            }
            return false;
        }
    }
}
