/*
 * Builds the sending elements report for the active group. AddGroup4Spec walks the group tree and
 * adds entries for each group and for the assembly occurrences it contains, merged by group ID
 * with their counts summed. CalculateMass gets each mark's mass from a KmSendingElementsSpecTable
 * and raises it by the weld and cutting percentages. FillCurrentKMDTable writes four-column rows,
 * puts the active group's own row last, and ends with a total-mass row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
//
using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.Symbols.Tables;
using Pelvira.AplicationServices;
//
using mrg = Pelvira.Runtime;
using msl = Pelvira.Symbols.Tables;

namespace McKM
{
	#region KmSendingElementsReportTable class описание класса

	/// <summary>
	/// Ведомость отправочных элементов
	/// </summary>
	public class KmSendingElementsReportTable : KmCmnFunctionsOfKMDTable
	{
		protected long mTemplateId = 6130961907363152911;

		/// <summary>
		/// Percentages read in LoadParams; CalculateMass adds both of them to each mark's mass.
		/// </summary>
		protected double mdPercentWeldMass;
		protected double mdPercentCuttingMass;
		protected int mDecimals = 2;

		protected List<KmSendElemDescription> m_aDescriptions = new List<KmSendElemDescription>();

		/// <summary>
		/// Тип КМД-таблицы
		/// </summary>
		public KmSendingElementsReportTable() : base()
		{
			mTableType = KMDSpecificationType.SendingElementsReport;
		}

		/// <summary>
		/// Загрузка динамических параметров таблицы
		/// </summary>
		protected override void LoadParams()
		{
			mdPercentWeldMass = McParamManager.GetDoubleParam(33103);
			mdPercentCuttingMass = McParamManager.GetDoubleParam(33104);
			msl.McTable TempTable = new msl.McTable();
			if (TempTable.LoadFromBase(mTemplateId))
			{
				mnRowHeight = getRowHeight(mTemplateId);
				mTableTemplate = TempTable;
			}
		}

		#region Construction & Destruction

		#endregion

		// Методы доступа
		#region Public

		public void ShowUpdatedTable(KmGroup activegroup, KmGroup ctxGroup)
		{
			ShowUpdatedKMDTable(activegroup, ctxGroup);
		}
		#endregion Public

		/// <summary>
		/// Добавить описание
		/// </summary>
		/// <param name="desc"></param>
		protected void AddSendElemDescription(KmSendElemDescription desc)
		{
			// Entries with a zero count are dropped. A later entry for the same group ID adds only
			// its count, and the first entry's mark is kept.
			if (desc.mnCount == 0)
				return;

			foreach (KmSendElemDescription elem in m_aDescriptions)
			{
				if (elem.mGroup.ID == desc.mGroup.ID)
				{
					elem.mnCount += desc.mnCount;
					return;
				}
			}
			m_aDescriptions.Add(desc);
		}

		/// <summary>
		/// Добавить содержащиеся сборочные единицы
		/// </summary>
		/// <param name="group"></param>
		protected void AddAssemblies(KmGroup group, int nInsertCount)
		{
			var containingGroups = group.GetContainingAsmOccs();
			foreach (var grContAssm in containingGroups)
			{
				KmSendElemDescription desc = new KmSendElemDescription();
				int nInstCount = grContAssm.GetCountOfContainingAsmOccs(true, group);
				desc.msMark = grContAssm.Position;
				desc.mnCount = nInstCount * nInsertCount;
				desc.mGroup = grContAssm;
				AddSendElemDescription(desc);

				// Add the subgoups to description

				var aSubGroups = grContAssm.GetSubGroups();
				foreach (var subGroup in aSubGroups)
				{
					AddGroup4Spec(subGroup, nInstCount * nInsertCount * subGroup.Count);
				}
			}
		}

		/// <summary>
		/// Order of adding: contained assemblies, then the group itself, then its subgroups with
		/// the multiplier times subgroup Count.
		/// </summary>
		protected void AddGroup4Spec(KmGroup group, int nInsertCount)
		{
			if (!group.IncludeInCalc)
				return;

			// Add the assemblies to description
			AddAssemblies(group, nInsertCount);

			// Add the group to description

			KmSendElemDescription desc = new KmSendElemDescription();
			desc.msMark = group.Position;
			desc.mnCount = nInsertCount;
			desc.mGroup = group;
			AddSendElemDescription(desc);

			// Add the subgoups to description

			var aSubGroups = group.GetSubGroups();
			foreach (var subGroup in aSubGroups)
			{
				AddGroup4Spec(subGroup, nInsertCount * subGroup.Count);
			}
		}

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

		protected class KmSendElemDescription
		{
			public string msMark;
			public int mnCount;
			public double mdItemMass;
			public double mdTotalMass;
			public KmGroup mGroup;
		}

		/// <summary>
		/// Calculate the table mass
		/// </summary>
		/// <param name="dTotalMass">Output mass</param>
		protected void CalculateMass(out double dTotalMass)
		{
			dTotalMass = 0.0;

			KmSendingElementsSpecTable tableElemsSpec = new KmSendingElementsSpecTable();
			tableElemsSpec.mActiveGroup = mActiveGroup;
			tableElemsSpec.mbBySubGroups = true;
			tableElemsSpec.mDecimals = mDecimals;

			foreach (var elem in m_aDescriptions)
			{
				tableElemsSpec.mbBySubGroups = true;
				// The spec table is rebuilt from each entry's own group before its mark mass is
				// looked up.
				tableElemsSpec.InitDescriptions(elem.mGroup);

				double dMass = tableElemsSpec.GetMassByMark(elem.msMark);
				double dAddMass = (mdPercentWeldMass + mdPercentCuttingMass) / 100.0 * dMass;
				elem.mdItemMass = GetRoundValue((dMass + dAddMass), mDecimals);

				elem.mdTotalMass = GetRoundValue(elem.mdItemMass * elem.mnCount, mDecimals);
				dTotalMass += elem.mdTotalMass;
			}
			dTotalMass = GetRoundValue(dTotalMass, mDecimals);
		}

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

				if (!InitDescriptions(mActiveGroup))
					return false;


				SetTitleProperty(McKM.Resources.Strings.SendingElementsReport);

				double dTotalMass = 0.0;
				CalculateMass(out dTotalMass);

				int nDescrCur = 0;
				foreach (var elem in m_aDescriptions)
				{
					if (elem.mdItemMass > 0.0)
						nDescrCur++;
				}

				// One row for each entry with positive item mass, plus one row for the total.
				int nDescrSize = nDescrCur + 1;

				int nRow = this.GetHeaderSize();

				int footerSize = GetFooterSize();
				ResizeTable(footerSize + nRow + nDescrSize, 4, mnRowHeight);

				int i = nRow;

				if (bUpdate)
					ClearCells(nRow);

				McTable.RectRange rangeDelete = new McTable.RectRange(0, nRow,
					m_Table.Columns.Last().ColumnIndex, m_Table.Rows.Last().RowIndex);
				m_Table.UnMerge(rangeDelete);


				// The entry for the active group is held back and written after all the others.
				// Entries with zero total mass get no row.
				KmSendElemDescription selfElem = null;
				for (int j = 0; j < m_aDescriptions.Count; j++)
				{
					KmSendElemDescription elem = m_aDescriptions[j];
					if (mActiveGroup.ID == elem.mGroup.ID)
						selfElem = elem;
					else
					{
						if (elem.mdTotalMass > 0)
						{
							m_Table[i, 0].Value = elem.msMark;
							m_Table[i, 1].Value = elem.mnCount.ToString();
							m_Table[i, 2].Value = elem.mdItemMass.ToString();
							m_Table[i, 3].Value = elem.mdTotalMass.ToString();
							i++;
						}
					}
				}

				// Последним пишем содержимое, описывающее текущую группу

				if (selfElem != null)
				{
					if (selfElem.mdTotalMass > 0)
					{
						m_Table[i, 0].Value = selfElem.msMark;
						m_Table[i, 1].Value = selfElem.mnCount.ToString();
						m_Table[i, 2].Value = selfElem.mdItemMass.ToString();
						m_Table[i, 3].Value = selfElem.mdTotalMass.ToString();
						i++;
					}
				}
				
				// The total row is the row after the last written entry. Columns 0 to 2 are merged
				// for the label, and the total goes in column 3.
				McTable.RectRange range = new McTable.RectRange(0, i, 2, i);
				m_Table.Merge(range);
				m_Table[i, 0].Value = "Общий вес";
				m_Table[i, 3].Value = dTotalMass.ToString();

				return true;
			}
			catch
			{
				KmUtil.DbgErrMsg("Crash");
			}

			return false;
		}
	}

	#endregion KmSendingElementsReportTable
}
