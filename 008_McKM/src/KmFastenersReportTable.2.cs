/*
 * Builds the fasteners report table for the active group. AddGroup4Spec walks the group tree and
 * multiplies insert counts down each level. It collects bolts, nuts and washers from included
 * bolted connections, and parametric parts, into m_aDescriptions. Entries with the same name,
 * length, standard and thickness are merged, with their counts and masses summed.
 * FillCurrentKMDTable then writes one row per entry into eight columns. On update, UpdateKMDTables
 * first snapshots the class and comment cells with SaveFastenerUserData, refills the table, and
 * writes those cells back onto rows that have the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
//
using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Symbols.Tables;
using Pelvira.Objects;
using Pelvira.Projects;
//
namespace McKM
{
	public class KmFastenersReportTable : KmCmnFunctionsOfKMDTable
	{
		/// <summary>
		/// Sentinel compared against a washer's class: a washer whose class equals it gets an empty
		/// class cell.
		/// </summary>
		public const double UNKNOWNVALUE = -0.12345;
		protected long mTemplateId = 5921763978383580966;

		public KmFastenersReportTable() : base()
		{
			mTableType = KMDSpecificationType.FastenersReport;
		}

		/// <summary>
		/// The row height and template are set only when the template loads; on failure they keep
		/// their previous values.
		/// </summary>
		protected override void LoadParams()
		{
			McTable TempTable = new McTable();
			if (TempTable.LoadFromBase(mTemplateId))
			{
				mnRowHeight = getRowHeight(mTemplateId);
				mTableTemplate = TempTable;
			}
		}

		/// <summary>
		/// Rows gathered by the group walk; InitDescriptions clears and rebuilds this list on every
		/// fill.
		/// </summary>
		protected List<KmFastenerDescription> m_aDescriptions = new List<KmFastenerDescription>();

		public void ShowUpdatedTable(KmGroup activegroup, KmGroup ctxGroup)
		{
			ShowUpdatedKMDTable(activegroup, ctxGroup);
		}

		/// <summary>
		/// IndexOf matches through Equals, which compares only name, length, standard and
		/// thickness. A duplicate therefore only adds its count and mass to the existing entry, and
		/// its class is dropped. Example: 4 bolts of 2.0 kg, then 6 identical bolts of 3.0 kg, give
		/// one entry of 10 pieces and 5.0 kg.
		/// </summary>
		protected void AddFastenerDescription(KmFastenerDescription desc)
		{
			int index = m_aDescriptions.IndexOf(desc);
			if (index == -1)
			{
				m_aDescriptions.Add(desc);
				return;
			}

			KmFastenerDescription elem = m_aDescriptions[index];
			elem.miNumber = elem.miNumber + desc.miNumber;
			elem.mdMass = elem.mdMass + desc.mdMass;
		}

		/// <summary>
		/// nInsertCount is already the full bolt count, so mass is unit mass times it. A negative
		/// unit mass is written as 0. A class of 0 becomes an empty cell.
		/// </summary>
		protected void AddBoltData(KmBoltedConnectionInstance.ConnectorData bolt,
										int nInsertCount, string sThickness)
		{
			KmFastenerDescription desc = new KmFastenerDescription();
			desc.msName = bolt.m_sDenomination;
			desc.msLength = bolt.m_rLengthOfTheRod.ToString();
			desc.miNumber = nInsertCount;
			double dMass = bolt.m_rMass;
			if (dMass < 0.0)
				desc.mdMass = 0.0;
			else
				desc.mdMass = dMass * nInsertCount;

			desc.msGOST = bolt.m_sStandard;
			if (bolt.m_rPresClass != 0.0)
				desc.msClass = bolt.m_rPresClass.ToString();
			else
				desc.msClass = "";

			desc.msThickness = sThickness;

			AddFastenerDescription(desc);
		}

		protected void AddNutData(KmBoltedConnectionInstance.NutData nut,
								int nInsertCount, string sThickness)
		{
			KmFastenerDescription desc = new KmFastenerDescription();
			desc.msName = nut.m_sDenomination;
			desc.msLength = "";
			var nutCount = nut.TotalCount;
			// Each connection carries TotalCount nuts. Example: 12 bolts with 2 nuts each give 24
			// nuts, and the mass is the unit mass times 24.
			var totalCount = nInsertCount * nutCount;
			desc.miNumber = totalCount;
			double dMass = nut.m_rMass;
			if (dMass < 0.0)
				desc.mdMass = 0.0;
			else
				desc.mdMass = dMass * totalCount;

			desc.msGOST = nut.m_sStandard;
			if (nut.m_rPresClass != 0.0)
				desc.msClass = nut.m_rPresClass.ToString();
			else
				desc.msClass = "";

			desc.msThickness = sThickness;

			AddFastenerDescription(desc);
		}

		protected void AddWasherData(KmBoltedConnectionInstance.WasherData washer,
									int nInsertCount, string sThickness)
		{
			KmFastenerDescription desc = new KmFastenerDescription();
			desc.msName = washer.m_sDenomination;
			desc.msLength = "";
			var washercount = washer.TotalCount;
			var totalCount = nInsertCount * washercount;
			desc.miNumber = totalCount;
			double dMass = washer.m_rMass;
			if (dMass < 0.0)
				desc.mdMass = 0.0;
			else
				desc.mdMass = dMass * totalCount;

			desc.msGOST = washer.m_sStandard;
			// Besides 0, the UNKNOWNVALUE sentinel also leaves the washer class empty.
			if (washer.m_rPresClass != 0.0 && washer.m_rPresClass != UNKNOWNVALUE)
				desc.msClass = washer.m_rPresClass.ToString();
			else
				desc.msClass = "";

			desc.msThickness = sThickness;

			AddFastenerDescription(desc);
		}

		/// <summary>
		/// Returns an empty string when the instance has no "bcPackThickness" property.
		/// </summary>
		string getPackThickness(KmBoltedConnectionInstance bcInst)
		{
			string packThickness = "";

			var prop = bcInst.GetProperty("bcPackThickness");
			if (prop != null)
				packThickness = prop.GetValue().ToString();

			return packThickness;
		}


		/// <summary>
		/// totalCount is the insert count times either the overridden count or the connection's
		/// bolt count. When the count is overridden, the break at the end of the loop stops after
		/// the first included instance. Excluded instances are skipped before that break.
		/// </summary>
		protected void Add_KmMetaBoltedConnection_Description(KmGroup group, KmMetaBoltedConnection metaBC,
														int nInsertCount)
		{
			int totalCount;

			if (metaBC.IsCountOverriden)
				totalCount = nInsertCount * metaBC.GetCount();
			else
				totalCount = nInsertCount * metaBC.GetBoltsCount();

			foreach (var bcInst in metaBC.GetInstances())
			{
				if (!bcInst.IncludeInSpecification)
					continue;
				var packThickness = getPackThickness(bcInst);
				// Only the bolt gets the pack thickness. Nuts and washers get an empty thickness,
				// so equal nuts from packs of different thickness merge into one entry.
				string sThickness = "";

				var bc = bcInst.BoltedConnection;
				var bolt = bc.m_connector;
				AddBoltData(bolt, totalCount, packThickness);

				for (int j = 0; j < bc.NutsArr.Count(); j++)
				{
					var nut = bc.NutsArr[j];
					AddNutData(nut, totalCount, sThickness);
				}

				for (int j = 0; j < bc.WashersArr.Count(); j++)
				{
					var washer = bc.WashersArr[j];
					AddWasherData(washer, totalCount, sThickness);
				}

				if (metaBC.IsCountOverriden)
					break;
			}
		}

		/// <summary>
		/// Only RfMetaParametric objects with base type "Part" and a nonzero instance count are
		/// added; anything else returns without adding. The thickness comes from the first bound
		/// object that is a McParametricObject, using the property whose description matches the
		/// fixed text.
		/// </summary>
		protected void AddRfMetaParametricDescription(KmGroup group, RfMetaObject metaObj, int nInsertCount)
		{
			KmFastenerDescription desc = new KmFastenerDescription();
			desc.msThickness = "";

			if (metaObj is RfMetaParametric)
			{
				RfMetaParametric mp = (RfMetaParametric)metaObj;
				int nInstCount = mp.GetCount() * nInsertCount;
				if (nInstCount == 0)
					return;	
				if (mp.BaseTypeID != "Part")
					return;

				double dTotalMass;
				// Stays null when no bound object is a McParametricObject, and is then passed as
				// is to GetStringProperty for length and class.
				McParametricObject objParam = null;

				List<McObjNode> nodes = mp.GetBoundObjects();
				foreach (McObjNode node in nodes)
				{
					McDbEntity mcEntity = node.GetObject();
					if (mcEntity != null)
					{
						objParam = mcEntity.Entity as McParametricObject;
						if (objParam != null)
						{
							McProperties mcProp = mcEntity.ObjectProperties;
							// With no property list the thickness stays empty.
							if (mcProp == null)
								break;
							foreach (McProperty prop in mcProp)
							{
								if (prop.Description == "Толщина пакета")
									desc.msThickness = prop.GetValue().ToString();
							}
							break;
						}
					}
				}

				desc.msName = mp.DBName;
				desc.msLength = KmSpecTable.GetStringProperty(objParam, "L");
				desc.miNumber = nInstCount;
				// Total mass from the object is multiplied by the insert count, like the count.
				dTotalMass = mp.GetTotalMass();
				if (dTotalMass < 0.0)
					desc.mdMass = 0.0;
				else
					desc.mdMass = dTotalMass * nInsertCount;
				desc.msGOST = mp.GetDesignationForSpecification();
				desc.msClass = KmSpecTable.GetStringProperty(objParam, "PresClass");

				// Same merge as AddFastenerDescription: match on the four key fields, then sum
				// count and mass.
				int index = m_aDescriptions.IndexOf(desc);
				if (index == -1)
				{
					m_aDescriptions.Add(desc);
					return;
				}

				KmFastenerDescription elem = m_aDescriptions[index];
				elem.miNumber = elem.miNumber + desc.miNumber;
				elem.mdMass = elem.mdMass + desc.mdMass;
			}
		}

		/// <summary>
		/// Multipliers compound through the recursion. Example: a group inserted 3 times that holds
		/// a subgroup with Count 2 adds that subgroup's content with 6. Groups excluded from
		/// calculation are skipped together with all their subgroups.
		/// </summary>
		protected void AddGroup4Spec(KmGroup group, int nInsertCount)
		{
			if (!group.IncludeInCalc)
				return;

			var aRfMetaObjects = group.GetContainedRfMetaObjects();
			foreach (var metaObj in aRfMetaObjects)
			{
				AddRfMetaParametricDescription(group, metaObj, nInsertCount);
			}
			var mbcArr = group.GetContainingAllKmMetaObjects();
			foreach (var genMetaObj in mbcArr)
			{
				if (genMetaObj is KmMetaBoltedConnection)
				{
					KmMetaBoltedConnection mbc = (KmMetaBoltedConnection)genMetaObj;
					Add_KmMetaBoltedConnection_Description(group, mbc, nInsertCount);
				}
			}

			var arrSubGroups = group.GetSubGroups();
			foreach (var subGroup in arrSubGroups)
			{
				AddGroup4Spec(subGroup, subGroup.Count * nInsertCount);
			}
		}

		/// <summary>
		/// Starts the walk with multiplier 1. Any exception is swallowed and yields false, and the
		/// list may then be partly filled.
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
		/// The key fields are name, length, standard and thickness. They must be non-null on the
		/// instance whose CompareTo runs, because string.CompareTo is called on them.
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

			public int CompareTo(KmFastenerDescription obj)
			{
				int result = msName.CompareTo(obj.msName);
				if (result != 0)
					return result;

				result = msLength.CompareTo(obj.msLength);
				if (result != 0)
					return result;

				result = msGOST.CompareTo(obj.msGOST);
				if (result != 0)
					return result;

				result = msThickness.CompareTo(obj.msThickness);
				if (result != 0)
					return result;

				return 0;
			}

			public int CompareTo(object obj)
			{
				if (obj == null)
					return 1;

				KmFastenerDescription item = obj as KmFastenerDescription;
				if (item != null)
					return this.CompareTo(item);
				else
					return 1;
			}

			public override bool Equals(object obj)
			{
				if (obj == null)
					return false;

				KmFastenerDescription item = obj as KmFastenerDescription;
				if (item == null)
					return false;

				return Equals(item);
			}

			public bool Equals(KmFastenerDescription elem)
			{
				if (elem == null)
					return false;

				return (this.CompareTo(elem) == 0);
			}

			/// <summary>
			/// XORs the hashes of the same four key fields used by CompareTo, so equal entries hash
			/// alike; null fields are skipped.
			/// </summary>
			public override int GetHashCode()
			{
				int hash = 0;
				if (msName != null)
					hash ^= msName.GetHashCode();
				if (msLength != null)
					hash ^= msLength.GetHashCode();
				if (msGOST != null)
					hash ^= msGOST.GetHashCode();
				if (msThickness != null)
					hash ^= msThickness.GetHashCode();

				return hash;
			}
		}

		/// <summary>
		/// When not updating, the table is cleared and reloaded from the template. When updating,
		/// only the row height and borders are refreshed from the template. The table is sized to
		/// header plus entries plus footer rows, with eight columns.
		/// </summary>
		protected override bool FillCurrentKMDTable(bool bUpdate)
		{
			try
			{
				if (mActiveGroup == null)
					return false;
				if (!bUpdate)
				{
					KmSpecTable.ClearTable(m_Table);
					if (!m_Table.LoadFromBase(mTemplateId))
					{
						KmUtil.DbgErrMsg("Table not found in database");
						return false;
					}
				}
				else
				{
					McTable TempTable = new McTable();
					if (TempTable.LoadFromBase(mTemplateId))
					{
						mnRowHeight = getRowHeight(TempTable);
						GetBordersFromTemplate(TempTable);
					}
				}
				if (!InitDescriptions(mActiveGroup))
					return false;

				int descNum = m_aDescriptions.Count;

				int nRow = GetHeaderSize();

				int footerSize = GetFooterSize();
				ResizeTable(footerSize + nRow + descNum, 8, mnRowHeight);

				int i = nRow;

				if (bUpdate)
					ClearCells(nRow);

				SetTitleProperty(McKM.Resources.Strings.FastenersReport);

				// Unmerges everything from the first data row to the last row, so that each data
				// cell can be written separately.
				McTable.RectRange rangeDelete = new McTable.RectRange(0, nRow,
					m_Table.Columns.Last().ColumnIndex, m_Table.Rows.Last().RowIndex);
				m_Table.UnMerge(rangeDelete);

				// Sorted by name only. OrderBy is stable, so entries with the same name keep the
				// order in which they were collected.
				m_aDescriptions = m_aDescriptions.OrderBy(e => e.msName).ToList();

				foreach (var elem in m_aDescriptions)
				{
					m_Table[i, 0].Value = elem.msName;
					m_Table[i, 1].Value = elem.msThickness;
					m_Table[i, 2].Value = elem.msLength;
					m_Table[i, 3].Value = elem.miNumber.ToString();
					// Mass is rounded to 3 decimals before it is written.
					double dMass = GetRoundValue(elem.mdMass, 3);
					m_Table[i, 4].Value = dMass.ToString();
					m_Table[i, 5].Value = elem.msGOST;
					m_Table[i, 6].Value = elem.msClass;
					m_Table[i, 7].Value = elem.msComment;
					i++;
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
		/// For each table of the group: copy the default cell properties, snapshot the user cells,
		/// refill in update mode, then restore. A table whose snapshot fails is not refilled. Fill
		/// failures are gathered and reported once.
		/// </summary>
		protected override void UpdateKMDTables()
		{
			try
			{
				var Tables = GetTablesFromGroup();
				bool bErr = false;
				foreach (var table in Tables)
				{
					if (table == null)
						continue;
					m_Table = table;
					KmCmnFunctionsOfTable.CopyDefCellProps(m_Table, mTableTemplate);
					SaveFastenerUserData userData = new SaveFastenerUserData();
					if (userData.Init(m_Table, mActiveGroup))
					{
						if (!FillCurrentKMDTable(true))
							bErr = true;
						else
							userData.Restore(m_Table, mActiveGroup);
					}
				}
				if (bErr)
					KmUtil.DbgErrMsg("Error");
			}
			catch
			{
				KmUtil.DbgErrMsg("Crash");
			}
		}

		/// <summary>
		/// Keeps the class and comment cells, which can be edited by hand, across a refill by
		/// matching rows on the description key.
		/// </summary>
		private class SaveFastenerUserData
		{
			private List<KmFastenerDescription> m_aDataBeforeUpdate = new List<KmFastenerDescription>();

			public SaveFastenerUserData()
			{
			}

			/// <summary>
			/// Reads the same column layout that FillCurrentKMDTable writes: 0 name, 1 thickness, 2
			/// length, 5 standard, 6 class, 7 comment.
			/// </summary>
			void fillDescription(KmFastenerDescription elem, McTable table, int i)
			{
				elem.msClass = table[i, 6].Value;
				elem.msComment = table[i, 7].Value;
				elem.msName = table[i, 0].Value;
				elem.msLength = table[i, 2].Value;
				elem.msGOST = table[i, 5].Value;
				elem.msThickness = table[i, 1].Value;
			}

			void copyUserInfo4Table(KmFastenerDescription elem, McTable table, int i)
			{
				bool copy = true;
				double dClassValue;

				// A saved class that parses as a negative number is not written back. The comment
				// is always copied.
				if (!String.IsNullOrEmpty(elem.msClass) &&
						Double.TryParse(elem.msClass, out dClassValue) && dClassValue < 0.0)
					copy = false;

				if (copy)
					table[i, 6].Value = elem.msClass;

				table[i, 7].Value = elem.msComment;
			}

			/// <summary>
			/// Snapshots every row after the header; for rows with the same key, only the first is
			/// kept.
			/// </summary>
			public bool Init(McTable table, KmGroup group)
			{
				m_aDataBeforeUpdate.Clear();

				if (table == null)
					return false;

				if (table.Columns.First().ColumnIndex != 0 &&
					table.Columns.Last().ColumnIndex != 7)
					return false;

				for (int i = KmCmnFunctionsOfTable.GetHeaderSize(table); i < table.Rows.Count; i++)
				{
					KmFastenerDescription elem = new KmFastenerDescription();
					fillDescription(elem, table, i);
					if (m_aDataBeforeUpdate.IndexOf(elem) == -1)
						m_aDataBeforeUpdate.Add(elem);
				}
				return true;
			}

			/// <summary>
			/// Returns false when there is no snapshot. Otherwise each current row whose key
			/// matches a saved row gets that row's class and comment.
			/// </summary>
			public bool Restore(McTable table, KmGroup group)
			{
				if (table == null)
					return false;

				if (table.Columns.First().ColumnIndex != 0 &&
					table.Columns.Last().ColumnIndex != 8)
					return false;

				if (m_aDataBeforeUpdate.Count == 0)
					return false;

				for (int i = KmCmnFunctionsOfTable.GetHeaderSize(table); i < table.Rows.Count; i++)
				{
					KmFastenerDescription elem = new KmFastenerDescription();
					fillDescription(elem, table, i);
					int j = m_aDataBeforeUpdate.IndexOf(elem);
					if (j != -1)
						copyUserInfo4Table(m_aDataBeforeUpdate[j], table, i);
				}
				return true;
			}
		}
	}
}
