/*
 * Builds a fasteners report from the active group and keeps user edits across refreshes.
 * AddGroup4Spec walks the group tree and turns bolted connections and parametric parts into
 * KmFastenerDescription entries, merging entries with the same name, length, standard and
 * thickness by summing count and mass. FillCurrentKMDTable rebuilds m_aDescriptions through
 * InitDescriptions and then writes one 8-column row per entry, sorted by name. UpdateKMDTables
 * wraps each refill of an existing table in SaveFastenerUserData: Init snapshots the class and
 * comment cells first, and Restore copies them back into rows whose key still matches.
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
    public class KmFastenersReportTable : KmCmnFunctionsOfKMDTable
    {
        /// <summary>
        /// Sentinel compared exactly against a washer's class value in AddWasherData; a match
        /// leaves the class cell empty, the same as a zero class.
        /// </summary>
        public const double UNKNOWNVALUE = -0.1234500;
        /// <summary>
        /// Holds one entry per distinct key (name, length, standard, thickness), with counts and
        /// masses summed by AddFastenerDescription; it is cleared and rebuilt on every fill.
        /// </summary>
        protected List<KmFastenerDescription> m_aDescriptions = new List<KmFastenerDescription>();
        /// <summary>
        /// One report row. Identity rests only on name, length, standard and thickness, so two
        /// items that differ only in count, mass, class or comment are the same entry and merge.
        /// </summary>
        protected class KmFastenerDescription : IComparable
        {
            public string msName;
            public string msThickness;
            public string msLength;
            public int miNumber;
            public double mdMass;
            public string msGOST;
            public string msClass;
            public string msComment;

            /// <summary>
            /// Orders by name, then length, standard and thickness, using culture-aware string
            /// comparison. Lengths compare as text, so "100" sorts before "20". A null name, length
            /// or standard on this side throws; a null field on the other side sorts it first. A
            /// null thickness on either side sorts first.
            /// </summary>
            public int CompareTo(KmFastenerDescription obj)
            {
                int iRet = this.msName.CompareTo(obj.msName);
                if (iRet != 0)
                    return iRet;

                iRet = this.msLength.CompareTo(obj.msLength);
                if (iRet != 0)
                    return iRet;

                iRet = this.msGOST.CompareTo(obj.msGOST);
                if (iRet != 0)
                    return iRet;

                iRet = String.Compare(this.msThickness, obj.msThickness);
                if (iRet != 0)
                    return iRet;
                return 0;
            }
            /// <summary>
            /// A null argument or one that is not a description sorts this instance after it.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj == null) return 1;
                KmFastenerDescription kmsepobj = obj as KmFastenerDescription;
                if (kmsepobj != null)
                    return this.CompareTo(kmsepobj);
                return 1;
            }

            /// <summary>
            /// Equality delegates to CompareTo, so List.IndexOf finds an entry by its four key
            /// fields; both the merging in this class and the user-data snapshot depend on this.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;
                KmFastenerDescription kmsepobj = obj as KmFastenerDescription;
                if ((object) kmsepobj == null)
                    return false;

                return this.Equals(kmsepobj);
            }
            public bool Equals(KmFastenerDescription elem)
            {
                if ((object) elem == null)
                    return false;

                return this.CompareTo(elem) == 0;
            }
            /// <summary>
            /// XORs the hashes of the same four key fields, skipping null ones, so descriptions
            /// that share identical key strings get equal hashes.
            /// </summary>
            public override int GetHashCode()
            {
                int result = 0;
                if (this.msName != null)
                    result ^= this.msName.GetHashCode();
                if (this.msLength != null)
                    result ^= this.msLength.GetHashCode();
                if (this.msGOST != null)
                    result ^= this.msGOST.GetHashCode();
                if (this.msThickness != null)
                    result ^= this.msThickness.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// Carries the user-editable class and comment cells across a refill, keyed by the same
        /// four fields the report merges on.
        /// </summary>
        private class SaveFastenerUserData
        {
            /// <summary>
            /// Reads one table row back into a description using the column layout
            /// FillCurrentKMDTable writes: 0 name, 1 thickness, 2 length, 5 standard, 6 class, 7
            /// comment; the count and mass columns 3 and 4 are not read.
            /// </summary>
            protected static void FillDescription(KmFastenerDescription elem, McTable table, int i)
            {
                elem.msClass  = table[i, 6].Value;
                elem.msComment = table[i, 7].Value;

                elem.msName = table[i, 0].Value;
                elem.msLength = table[i, 2].Value;
                elem.msGOST = table[i, 5].Value;
                elem.msThickness = table[i, 1].Value;
            }

            /// <summary>
            /// Writes saved values back into row i. The comment is always copied, even when empty.
            /// The class is copied unless it parses as a negative number: a saved "-1" leaves the
            /// freshly computed class in place, while "10" overwrites it.
            /// </summary>
            protected static void CopyUserInfo4Table(KmFastenerDescription elem, McTable table, int i)
            {
                bool bCopy = true;
                double val = 0.0;
                if (!String.IsNullOrEmpty(elem.msClass) && double.TryParse(elem.msClass, out val) && val < 0.0)
                    bCopy = false;

                if (bCopy)
                    table[i, 6].Value = elem.msClass;

                table[i, 7].Value = elem.msComment;
            }

            /// <summary>
            /// Filled by Init and read by Restore, so one instance must see Init before Restore on
            /// the same table.
            /// </summary>
            protected List<KmFastenerDescription> m_aDataBeforeUpdate = new List<KmFastenerDescription>();
            
            /// <summary>
            /// Clears the previous snapshot before the null check, so a failed Init leaves nothing
            /// for Restore, which then returns false.
            /// </summary>
            public bool Init(McTable table)
            {
                m_aDataBeforeUpdate.Clear();
                if (table == null)
                    return false;

                if (table.Columns.First().ColumnIndex != 0 &&
                    table.Columns.Last().ColumnIndex != 7)
                {
                    // Значения не достоверны
                    return false;
                }

                for (int i = KmCmnFunctionsOfTable.GetHeaderSize(table); i < table.Rows.Count; i++)
                {
                    KmFastenerDescription elem = new KmFastenerDescription();
                    FillDescription(elem, table, i);
                    // When several rows share a key, only the first row's class and comment are
                    // kept.
                    if (this.m_aDataBeforeUpdate.IndexOf(elem) == -1)
                    {
                        this.m_aDataBeforeUpdate.Add(elem);
                    }
                }
                return true;
            }

            /// <summary>
            /// Returns false and changes nothing when the snapshot is empty.
            /// </summary>
            public bool Restore(McTable table, KmGroup group)
            {
                if (table == null)
                    return false;

                if (table.Columns.First().ColumnIndex != 0 &&
                    table.Columns.Last().ColumnIndex != 8)
                {
                    // Значения не достоверны
                    return false;
                }

                if (this.m_aDataBeforeUpdate.Count == 0)
                {
                    return false;
                }

                for (int i = KmCmnFunctionsOfTable.GetHeaderSize(table); i < table.Rows.Count; i++)
                {
                    KmFastenerDescription elem = new KmFastenerDescription();
                    FillDescription(elem, table, i);
                    // Rows whose key was not in the old table keep the values just generated; rows
                    // whose key was there get the saved class and comment back.
                    int index = m_aDataBeforeUpdate.IndexOf(elem);
                    if (index != -1)
                    {
                        CopyUserInfo4Table(m_aDataBeforeUpdate[index], table, i);
                    }
                }

                return true;
            }
        }


        /// <summary>
        /// Only sets the table type, the default template id and the parameter id the base class
        /// works with.
        /// </summary>
        public KmFastenersReportTable()
            : base()
        {
            this.mTableType = KmCmnFunctionsOfKMDTable.KMDSpecificationType.FastenersReport;
            this.mDefaultTemplateId = 5921763978383580966;
            this.mIdParamInXml = 33414;
        }

        /// <summary>
        /// If the template id cannot be loaded, the template and row height stay as they were; the
        /// row height is read from the template id, not from the loaded table.
        /// </summary>
        protected override void LoadParams()
        {
            if (LoadTemplateId() == false)
                return;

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
        /// Merges by key. With two bolts of the same name, length, standard and thickness, the
        /// first with count 4 and mass 2.0 and the second with count 6 and mass 3.0, one entry
        /// results with count 10 and mass 5.0. The incoming object is dropped on merge, so the
        /// first entry's class is the one kept.
        /// </summary>
        protected void AddFastenerDescription(KmFastenerDescription desc)
        {
            int index = this.m_aDescriptions.IndexOf(desc);
            if (index == -1)
            {
                this.m_aDescriptions.Add(desc);
            }
            else
            {
                KmFastenerDescription d = this.m_aDescriptions[index];
                d.miNumber += desc.miNumber;
                d.mdMass += desc.mdMass;
            }
        }
        /// <summary>
        /// Count is the insert multiplier and mass is unit mass times that multiplier: unit mass
        /// 0.12 with count 10 gives 1.2. A negative unit mass gives 0 while the count still counts.
        /// The rod length becomes text through ToString, so it sorts and matches as text.
        /// </summary>
        protected void AddBoltData(KmBoltedConnectionInstance.ConnectorData bolt, int nInsertCount, string sThickness)
        {
            KmFastenerDescription desc = new KmFastenerDescription();
            desc.msName = bolt.m_sDenomination;
            desc.msLength = bolt.m_rLengthOfTheRod.ToString();
            desc.miNumber = nInsertCount;
            double dMass = bolt.m_rMass;
            if (dMass < 0.0)
            {
                desc.mdMass = 0.0;
            }
            else
            {
                desc.mdMass = dMass * nInsertCount;
            }
            desc.msGOST = bolt.m_sStandard;
            if (bolt.m_rPresClass != 0.0)
            {
                desc.msClass = bolt.m_rPresClass.ToString();
            }
            else
                desc.msClass = "";

            // The pack thickness is part of the key, so identical bolts in packs of different
            // thickness stay in separate rows.
            desc.msThickness = sThickness;

            AddFastenerDescription(desc);
        }
        /// <summary>
        /// Count is the insert multiplier times the nuts per connection: 5 inserts with 2 nuts each
        /// gives 10. Length is empty, so nuts of the same name and standard merge across bolts of
        /// any length.
        /// </summary>
        protected void AddNutData(KmBoltedConnectionInstance.NutData nut, int nInsertCount, string sThickness)
        {
            KmFastenerDescription desc = new KmFastenerDescription();
            desc.msName = nut.m_sDenomination;
            desc.msLength = "";
            int nCounfOfNut = nut.TotalCount;
            int nCoef = nInsertCount * nCounfOfNut;
            desc.miNumber = nCoef;
            double dMass = nut.m_rMass;
            if (dMass < 0.0)
            {
                desc.mdMass = 0.0;
            }
            else
            {
                desc.mdMass = dMass * nCoef;
            }
            desc.msGOST = nut.m_sStandard;
            if (nut.m_rPresClass != 0.0)
            {
                desc.msClass = nut.m_rPresClass.ToString();
            }
            else
                desc.msClass = "";

            desc.msThickness = sThickness;

            AddFastenerDescription(desc);
        }
        /// <summary>
        /// Same scheme as nuts with TotalCount washers per connection, but the class is also left
        /// empty when it equals UNKNOWNVALUE.
        /// </summary>
        protected void AddWasherData(KmBoltedConnectionInstance.WasherData washer, int nInsertCount, string sThickness)
        {
            KmFastenerDescription desc = new KmFastenerDescription();
            desc.msName = washer.m_sDenomination;
            desc.msLength = "";
            int nCounfOfNut = washer.TotalCount;
            int nCoef = nInsertCount * nCounfOfNut;
            desc.miNumber = nCoef;
            double dMass = washer.m_rMass;
            if (dMass < 0.0)
            {
                desc.mdMass = 0.0;
            }
            else
            {
                desc.mdMass = dMass * nCoef;
            }
            desc.msGOST = washer.m_sStandard;
            if (washer.m_rPresClass != 0.0 && 
                washer.m_rPresClass != UNKNOWNVALUE)
            {
                desc.msClass = washer.m_rPresClass.ToString();
            }
            else
                desc.msClass = "";

            desc.msThickness = sThickness;
            AddFastenerDescription(desc);
        }

        /// <summary>
        /// Returns an empty string when the connection has no "bcPackThickness" property; otherwise
        /// it returns the property value as text.
        /// </summary>
        protected static string GetPackThickness(KmBoltedConnectionInstance bcInst)
        {
            string sPackThickness = "";
            McDynamicProperty pDynProp = bcInst.GetProperty("bcPackThickness");
            if (pDynProp != null)
            {
                sPackThickness = pDynProp.GetValue().ToString();
            }
            return sPackThickness;
        }

        /// <summary>
        /// The multiplier is the insert count times either the overridden count or the bolt count:
        /// 3 inserts with 4 bolts gives 12. Each instance that is included in the specification
        /// then adds its bolt, nuts and washers with that multiplier.
        /// </summary>
        protected void Add_KmMetaBoltedConnection_Description(KmMetaBoltedConnection metaBC, int nInsertCount)
        {
            int nCoef;
            if (metaBC.IsCountOverriden)
            {
                nCoef = nInsertCount * metaBC.GetCount(true);
            }
            else
            {
                nCoef = nInsertCount * metaBC.GetBoltsCount();
            }

            foreach(KmBoltedConnectionInstance bcInst in metaBC.GetInstances(true))
            {
                if(bcInst.IncludeInSpecification == false)
                {
                    continue;
                }

                string sPackThickness = GetPackThickness(bcInst);
                // Nuts and washers get an empty thickness, so they group regardless of pack
                // thickness. Only the bolt carries the pack thickness.
                string sThickness = "";

                KmBoltedConnectionInstance.BoltedConnectionData data = bcInst.BoltedConnection;
                KmBoltedConnectionInstance.ConnectorData bolt = data.m_connector;
                AddBoltData(bolt, nCoef, sPackThickness);
                for (int j = 0; j < data.NutsArr.Length; j++)
                {
                    KmBoltedConnectionInstance.NutData nut = data.NutsArr[j];
                    AddNutData(nut, nCoef, sThickness);
                }
                for (int j = 0; j < data.WashersArr.Length; j++)
                {
                    KmBoltedConnectionInstance.WasherData washer = data.WashersArr[j];
                    AddWasherData(washer, nCoef, sThickness);
                }

                if (metaBC.IsCountOverriden)
                {
                    // Коллекции всех болтов в групповом мета и переопределенном состоянии одинаковы
                    // Поэтому после добавления первого спецификационного болта прерываемся
                    break;
                }
            }
        }

        /// <summary>
        /// Counts only RfMetaParametric objects whose BaseTypeID is "Part" and whose count times
        /// the insert count is nonzero. The count uses that product, but the mass multiplies
        /// GetTotalMass(true) by the insert count alone.
        /// </summary>
        protected void AddRfMetaParametricDescription(RfMetaObject metaObj, int nInsertCount)
        {
            KmFastenerDescription desc = new KmFastenerDescription();

            if (metaObj is RfMetaParametric == false)
                return;

            RfMetaParametric rfMeta = (RfMetaParametric)metaObj;
            int nCoef = rfMeta.GetCount(true) * nInsertCount;
            if (nCoef == 0)
                return;

            if (rfMeta.BaseTypeID != "Part")
            {
                return;
            }


            // Stops at the first bound node whose entity is a McParametricObject. If that node has
            // no properties, the loop exits without a thickness. If no such node exists,
            // firstParametrObj stays null when the "L" and "PresClass" properties are read.
            List<McObjNode> arrNodes = rfMeta.GetBoundObjects(true);
            McParametricObject firstParametrObj = null;

            foreach (McObjNode objNode in arrNodes)
            {
                McDbEntity dbEntity = objNode.GetObject(true);
                if (dbEntity == null)
                    continue;
                firstParametrObj = dbEntity.Entity as McParametricObject;
                if (firstParametrObj == null)
                    continue;

                McProperties objProperties = dbEntity.ObjectProperties;
                if (objProperties == null)
                    break;

                foreach (McProperty prop in objProperties)
                {
                    // The thickness comes from the property whose description is "Толщина пакета".
                    // If several match, the last one wins. If none match, the thickness stays
                    // null.
                    if (prop.Description == "Толщина пакета")
                    {
                        desc.msThickness = prop.GetValue().ToString();
                    }
                }

                break;
            }

            desc.msName = rfMeta.DBName;
            desc.msLength = KmSpecTable.GetStringProperty(firstParametrObj, "L");
            desc.miNumber = nCoef;
            double dMass = rfMeta.GetTotalMass(true);
            if (dMass < 0.0)
            {
                desc.mdMass = 0.0;
            }
            else
            {
                desc.mdMass = dMass * nInsertCount;
            }
            desc.msGOST = rfMeta.GetDesignationForSpecification();
            desc.msClass = KmSpecTable.GetStringProperty(firstParametrObj, "PresClass");

            // Merges in the same way as AddFastenerDescription.
            int index = this.m_aDescriptions.IndexOf(desc);
            if (index == -1)
            {
                this.m_aDescriptions.Add(desc);
            }
            else
            {
                KmFastenerDescription d = this.m_aDescriptions[index];
                d.miNumber += desc.miNumber;
                d.mdMass += desc.mdMass;
            }
        }

        /// <summary>
        /// A group excluded from calculation is skipped together with all its subgroups. The
        /// multipliers compound down the tree: a group taken twice with a subgroup of Count 3 gives
        /// that subgroup a multiplier of 6.
        /// </summary>
        protected void AddGroup4Spec(KmGroup group, int nInsertCount)
        {
            if (group.IncludeInCalc == false)
            {
                return;
            }

            foreach (RfMetaObject metaobj in group.GetContainedRfMetaObjects())
            {
                AddRfMetaParametricDescription(metaobj, nInsertCount);
            }

            List<IKmGenericMetaObj> arBoltedConnections = group.GetContainingAllKmMetaObjects();
            foreach (IKmGenericMetaObj metaObj in arBoltedConnections)
            {
                if (metaObj is KmMetaBoltedConnection)
                {
                    KmMetaBoltedConnection metain = (KmMetaBoltedConnection)metaObj;
                    Add_KmMetaBoltedConnection_Description(metain, nInsertCount);
                }
            }

            List<KmGroup> groups = group.GetSubGroups();
            foreach (KmGroup g in groups)
            {
                AddGroup4Spec(g, g.Count * nInsertCount);
            }
        }

        /// <summary>
        /// Starts the walk at multiplier 1. Any exception is swallowed and reported as false, and
        /// m_aDescriptions may then hold a partial list.
        /// </summary>
        protected bool InitDescriptions(KmGroup activeGroup)
        {
            try
            {
                m_aDescriptions.Clear();
                AddGroup4Spec(activeGroup, 1);
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Drawing with a new template forces the full path. That path clears the table and reloads
        /// it from the template. The update path keeps the existing table and only refreshes row
        /// height and borders from the template. Either way, the data rows are rebuilt from a fresh
        /// InitDescriptions.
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
                else
                {
                    McTable tblTmpl = new McTable();
                    if (tblTmpl.LoadFromBase(this.mTemplateId))
                    {
                        this.mnRowHeight = KmCmnFunctionsOfTable.GetRowHeight(tblTmpl);
                        GetBordersFromTemplate(tblTmpl);
                    }
                }

                if (!this.InitDescriptions(this.mActiveGroup))
                    return false;

                int nCount = this.m_aDescriptions.Count;
                int nHeaderSize = this.GetHeaderSize();
                int nFooterSize = this.GetFooterSize();

                // Rows are header plus footer plus one per description: a 3-row header, a 1-row
                // footer and 10 descriptions give 14 rows, all 8 columns wide.
                this.ResizeTable(nFooterSize + nHeaderSize + nCount, 8, this.mnRowHeight);

                int rowDataIndex = nHeaderSize;

                if (bUpdate)
                {
                    ClearCells(nHeaderSize); // чтобы удалить возможные записи, добавленные пользователем
                }
                this.SetTitleProperty(Resources.Strings.FastenersReport);

                // Unmerges everything from the first data row down, so merged cells left in the
                // old table cannot swallow the new rows.
                McTable.RectRange rang = new McTable.RectRange(0, nHeaderSize, m_Table.Columns.Last().ColumnIndex, m_Table.Rows.Last().RowIndex);
                this.m_Table.UnMerge(rang);

                // Sorts by name only. OrderBy is stable, so entries with the same name keep the
                // order in which the walk added them.
                m_aDescriptions = m_aDescriptions.OrderBy(e => e.msName).ToList();
                foreach (KmFastenerDescription desc in m_aDescriptions)
                {
                    this.m_Table[rowDataIndex, 0].Value = desc.msName;
                    this.m_Table[rowDataIndex, 1].Value = desc.msThickness;
                    this.m_Table[rowDataIndex, 2].Value = desc.msLength;
                    this.m_Table[rowDataIndex, 3].Value = desc.miNumber.ToString();
                    // Mass is rounded to 3 decimals for display only; the stored sum is not
                    // changed.
                    double roundMass = GetRoundValue(desc.mdMass, 3);
                    this.m_Table[rowDataIndex, 4].Value = roundMass.ToString();
                    this.m_Table[rowDataIndex, 5].Value = desc.msGOST;
                    this.m_Table[rowDataIndex, 6].Value = desc.msClass;
                    this.m_Table[rowDataIndex, 7].Value = desc.msComment;

                    rowDataIndex++;
                }

                return true;
            }
            catch
            {
                KmUtil.DbgErrMsg("Crash");
            }
            return false;
        }

        /// <summary>
        /// For each table in the group, the order is snapshot, refill, restore, then update the
        /// entity. Tables whose Init fails are left untouched. A failed refill sets bAllTrue, which
        /// produces one error message after the loop; the remaining tables are still processed.
        /// </summary>
        protected override void UpdateKMDTables()
        {
            try
            {
                List<McTable> tables = this.GetTablesFromGroup();
                bool bAllTrue = false;
                foreach (McTable tbl in tables)
                {
                    if (tbl == null)
                        continue;

                    // FillCurrentKMDTable and the helpers inherited from the base class work on
                    // m_Table, so it must point at the current table before Init and the refill.
                    this.m_Table = tbl;
                    SaveFastenerUserData ud = new SaveFastenerUserData();
                    if (ud.Init(m_Table))
                    {
                        if (!FillCurrentKMDTable(true))
                        {
                            bAllTrue = true;
                            continue;
                        }
                        ud.Restore(m_Table, this.mActiveGroup);
                        this.m_Table.DbEntity.Update();
                    }
                }

                if (bAllTrue)
                {
                    KmUtil.DbgErrMsg("Error");
                }
            }
            catch
            {
                KmUtil.DbgErrMsg("Crash");
            }
        }
    }
}
