/*
 * Builds a ten-column element report table for an active group and writes or refreshes it in the
 * drawing while carrying over cells the user typed in. ShowUpdatedTable looks on the active sheet
 * for one of the group's tables and then calls CreateTable or UpdateTables, and both of these run
 * FillElemReportTable. That method walks the groups through AddGroup2ReportTable and
 * AddGroupAsSinglePiece: loose rows collect in a local list, while assembly groups collect in the
 * maGroupDescriptions field and are written as blocks with merged position and symbol cells. On
 * update, SaveUserData.Init reads columns 4–7 and 9 of the old table before the refill, and
 * Restore writes them back afterwards. Each block's first row is stored in a custom property named
 * "L" plus the group ID, so that the next update can find the block again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Runtime;
using Pelvira.Symbols.Tables;
using Pelvira.Symbols;
using McKM.UI.Models;
using McKM.UI.ViewModels;

namespace McKM
{
	public class KmElemReportTable : KmCmnFunctionsOfTable
	{
		/// <summary>
		/// Written into the merged column 1 of any group block with more than one row;
		/// SaveUserData.Init skips rows whose column 1 holds this text, so both uses must stay in
		/// step.
		/// </summary>
		public static string sCompound = "Сложный";
		/// <summary>
		/// One row of the report. CompareTo orders by type index, then part position, assembly
		/// position, designation, material and symbol, and Equals means that all six compare equal.
		/// </summary>
		protected class KmElemDescription : IComparable, IComparable<KmElemDescription>, IEquatable<KmElemDescription>
		{
			public string m_sPartPosition; // Обозначение на позиции
			public int m_nAsmPosition; // Позиция
			public string m_sDesignation; // Обозначение
			public string m_sMaterial; // Материал
			public string m_sSymbol;   // Условные обозначения
			/// <summary>
			/// Index of the object type in the project's type order, or mnUnknownTypeIndex when the
			/// type is absent, so unknown types sort after all known ones.
			/// </summary>
			public int m_nIndexInTypesOrder;
			/// <summary>
			/// Each block returns the first non-zero result. For two rows of the same type with
			/// positions "1" and "2", the string comparison is negative, so the later fields are
			/// never reached.
			/// </summary>
			public int CompareTo(KmElemDescription obj)
			{
				{
					int nResult = m_nIndexInTypesOrder.CompareTo(obj.m_nIndexInTypesOrder);
					if (nResult != 0)
						return nResult;
				}
				{
					int nResult = m_sPartPosition.CompareTo(obj.m_sPartPosition);
					if (nResult != 0)
						return nResult;
				}
				{
					int nResult = m_nAsmPosition.CompareTo(obj.m_nAsmPosition);
					if (nResult != 0)
						return nResult;
				}
				{
					int nResult = m_sDesignation.CompareTo(obj.m_sDesignation);
					if (nResult != 0)
						return nResult;
				}
				{
					int nResult = m_sMaterial.CompareTo(obj.m_sMaterial);
					if (nResult != 0)
						return nResult;
				}
				{
					int nResult = m_sSymbol.CompareTo(obj.m_sSymbol);
					if (nResult != 0)
						return nResult;
				}
				return 0;
			}
			/// <summary>
			/// A null argument, or one of another type, counts as smaller, so this instance sorts
			/// after it.
			/// </summary>
			public int CompareTo(object obj)
			{
				if (obj == null)
					return 1;
				KmElemDescription elem = obj as KmElemDescription;
				if (elem != null)
					return CompareTo(elem);
				return 1;
			}
			public override bool Equals(object obj)
			{
				if (obj == null)
					return false;
				KmElemDescription elem = obj as KmElemDescription;
				if (elem == null)
					return false;
				return Equals(elem);
			}
			public bool Equals(KmElemDescription elem)
			{
				if (elem == null)
					return false;
				return CompareTo(elem) == 0;
			}
			/// <summary>
			/// XORs the string fields that are not null with the assembly position; the type index
			/// is left out, which still gives equal rows equal hashes.
			/// </summary>
			public override int GetHashCode()
			{
				int ret = 0;
				if (m_sPartPosition != null)
					ret = ret ^ m_sPartPosition.GetHashCode();

				ret = ret ^ m_nAsmPosition.GetHashCode();

				if (m_sDesignation != null)
					ret = ret ^ m_sDesignation.GetHashCode();

				if (m_sMaterial != null)
					ret = ret ^ m_sMaterial.GetHashCode();

				if (m_sSymbol != null)
					ret = ret ^ m_sSymbol.GetHashCode();
				return ret;
			}
		}
		/// <summary>
		/// One assembly written as a single block: msGroupPosition goes into the merged column 0
		/// cell, mID names the "L" row property, and maDescriptions become the block's rows.
		/// </summary>
		protected class KmGroupDescription
		{
            public string msGroupPosition;

            public Guid mID;

            public List<KmElemDescription> maDescriptions = new List<KmElemDescription>();
		}

		/// <summary>
		/// Set by FillElemReportTable before any group is walked; AddGroup2ReportTable reads it, so
		/// it must not run before that.
		/// </summary>
		private List<string> maTypesOrder;
		/// <summary>
		/// Equals maTypesOrder.Count, one past the last valid index.
		/// </summary>
		private int mnUnknownTypeIndex;

		/// <summary>
		/// Number of header rows above the data. The value 4 is checked against the default
		/// template's row count, and other templates replace it with GetHeaderSize.
		/// </summary>
		int mnSizeCaption = 4;

		// Список всех записей для таблицы статистики
		private List<KmGroupDescription> maGroupDescriptions = new List<KmGroupDescription>();

		private KmGroup mCtxGroup;
		/// <summary>
		/// Set at the start of each fill; isZeroGroupCount stops its walk up the parents at this
		/// group.
		/// </summary>
		private KmGroup mActiveGroup;

		/// <summary>
		/// Collects the rows of every group that GetAllSubGroups returns for this group into one
		/// block. AddGroup2ReportTable calls back into this method for contained assemblies, so
		/// nesting recurses. If a block with the same ID already exists, the larger list wins: an
		/// existing block of 3 rows is replaced by a new one of 5 but kept against one of 2. An
		/// empty new block is never added.
		/// </summary>
		private void AddGroupAsSinglePiece(KmGroup group, bool bAssemblyGroup, bool bActiveGroup)
		{
			KmGroupDescription gd = new KmGroupDescription();
			gd.msGroupPosition = group.Position;
			gd.mID = group.ID;

			foreach (KmGroup subGroup in KmSpecTable.GetAllSubGroups(group, KmProject.PrjType.KM))
			{	
				AddGroup2ReportTable(subGroup, gd.maDescriptions, bAssemblyGroup, bActiveGroup);
			}

			// проверка, если такая группа уже была, заменить на большую
			for (int i = 0; i < maGroupDescriptions.Count; i++)
			{
				KmGroupDescription gd2 = maGroupDescriptions[i];
				if (gd2.mID == group.ID)
				{
					if (gd2.maDescriptions.Count() < gd.maDescriptions.Count)
					{
						gd2.maDescriptions = gd.maDescriptions; // replace
					}
					return;
				}
			}

			if (gd.maDescriptions.Count > 0)
			{
				maGroupDescriptions.Add(gd);
			}
		}

		/// <summary>
		/// Appends the loose rows of one group to aDescriptions. Except for the active group,
		/// groups not included in the calculation or not unique for the bill are skipped.
		/// Zero-count groups are skipped unless the group is active or marked as an assembly.
		/// Contained assemblies become separate blocks, then the metaobjects are listed, and plates
		/// are listed only for assembly groups.
		/// </summary>
		private void AddGroup2ReportTable(KmGroup group, List<KmElemDescription> aDescriptions, bool bAssemblyGroup, bool bActiveGroup = false)
		{
			// We don't take users groups list not to have extra modification
			if (!bActiveGroup)
			{
				if (!group.IncludeInCalc)
					return;
				if (!group.IsUniqForBillOfEls)
					return;
			}
			// bActiveGroup нужно смотреть для проверки на просчитанность подгрупп активной группы
			// Если группа просчитана, значит можно ее учитывать в таблице видимости
			if (!bActiveGroup && !bAssemblyGroup && isZeroGroupCount(group, mActiveGroup))
				return;

			foreach (KmGroup containingAsmOcc in group.GetContainingAsmOccs())
			{
				// A count of zero means that this occurrence is not actually inside the group, so
				// no block is built for it.
				int nAsmAmountInGroup = containingAsmOcc.GetCountOfContainingAsmOccs(true, group);
				if (nAsmAmountInGroup == 0)
					continue;
				AddGroupAsSinglePiece(containingAsmOcc, true, false); // сделаем наоборот по новым правилам для продуктивных сборочных единиц

			}

			// Dots in designations are swapped for the culture's currency decimal separator when
			// that separator differs; with "," a designation "10.5" becomes "10,5".
			string sDcString = System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;
			bool bDotIsDcSeparator = sDcString.CompareTo(".") == 0;

			foreach (KmMetaObject mo in group.GetContainingMetaObjects())
			{
				if (mo.GetCount(false) > 0 && mo.IsUniqForBillOfEls)
				{
					List<KmElemDescription> aTmp = new List<KmElemDescription>();
					McParametricObject pmo = mo.GetContainedStdItemRef().GetParametricObject_ro();
					// A metaobject with no parametric object is skipped here.
					if (pmo == null)
						continue;

					KmElemDescription ed = new KmElemDescription();
					ed.m_sPartPosition = mo.PartPosition;
					ed.m_nAsmPosition = mo.AsmPosition;
					ed.m_sMaterial = mo.PartMaterial;
					if (ed.m_sMaterial == null)
						ed.m_sMaterial = "";
					ed.m_sDesignation = KmSpecTable.GetStringProperty(pmo, "Designation");
					if (!bDotIsDcSeparator)
						ed.m_sDesignation = ed.m_sDesignation.Replace(".", sDcString);
					char symbol = KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(mo.SectionType);
					ed.m_sSymbol = symbol.ToString();
					// IndexOf returns -1 for a type missing from the project order.
					ed.m_nIndexInTypesOrder = maTypesOrder.IndexOf(mo.ObjectTypeID);
					if (ed.m_nIndexInTypesOrder == -1)
						ed.m_nIndexInTypesOrder = mnUnknownTypeIndex; // В конец списка

					if (aTmp.IndexOf(ed) == -1)
					{
						aTmp.Add(ed);
						aDescriptions.Add(ed); // Add uniq rows to the table
					}
				}
			}
			// Добавим листовой металл в табл.видимости (для любого ассоц. знач.), если текущая группа - сборочная еденица или является таковой в соотв. с конструктором
			bool bAsmGrp = bAssemblyGroup;
			// Plates are listed when the caller passes the assembly flag or when the group's own
			// construction type is set.
			if (isGroupWithAsmConstuctionType(group)) 
				bAsmGrp = true;

			if (!bAsmGrp)
				return;

			foreach (KmMetaPlate mp in group.GetContainingMetaPlates())
			{
				// A plate with a non-positive count is skipped, and the plates after it are still
				// listed.
				if (mp.GetCount(true) <= 0)
					continue;
				// Plate rows get no symbol or type index, and they are appended without the
				// duplicate check used for metaobjects.
				KmElemDescription ed = new KmElemDescription();
				McPropertySource prop_src = mp.PrjNode;
				McProperties node_props = prop_src.ObjectProperties;
				ed.m_sPartPosition = mp.PartPosition;
				ed.m_nAsmPosition = mp.AsmPosition;
				// GetValueEx falls back to "" when the node has no such property.
				ed.m_sMaterial = (string)node_props.GetValueEx("plateMaterial", "");
				if (ed.m_sMaterial == null)
					ed.m_sMaterial = "";
				ed.m_sDesignation = (string)node_props.GetValueEx("plateDesignation", "");
				if (!bDotIsDcSeparator)
					ed.m_sDesignation = ed.m_sDesignation.Replace(".", sDcString);
				aDescriptions.Add(ed);
			}
		}

		private bool isGroupWithAsmConstuctionType(KmGroup group)
		{
			if (group.AsmConstuctionType != McKM.Resources.Strings.None)
				return true;
			return false;

		}

		/// <summary>
		/// Reports true when the group's own Count, or that of any parent up to the active
		/// group, is zero or less.
		/// </summary>
		private bool isZeroGroupCount(KmGroup group, KmGroup activegroup) // Ничего не посчитано в группе                        
		{
			// The Count test comes before the active-group test, so an active group whose own
			// Count is zero still yields true. Visited IDs are remembered, so a parent chain that
			// loops back ends with false. Example: a group with Count 2 whose parent has Count 0,
			// reached before the active group, yields true.
			KmGroup parent = group;
			List<Guid> aGroupIDs = new List<Guid>();
			while (true)
			{
				if (parent == null)
				{
					return false;
				}

				if (parent.Count <= 0)
				{
					return true;
				}

				if (parent.ID == activegroup.ID)
				{
					return false;
				}

				if (aGroupIDs.IndexOf(parent.ID) != -1)
				{
					return false;
				}
                aGroupIDs.Add(parent.ID);

				parent = parent.ParentGroup;
			}
		}


		/// <summary>
		/// Fills m_Table for the active group and returns false on any failure, including
		/// exceptions, which the empty catch swallows. With bUpdate set, the existing layout is
		/// kept and only values are cleared, unless the stored TemplateId differs; in that case the
		/// table is rebuilt from the template.
		/// </summary>
		private bool FillElemReportTable(KmGroup activegroup, SaveUserData userData, bool bUpdate = false)
		{
			try
			{
				if (activegroup == null)
					return false;

				// Must be set before the walk, because isZeroGroupCount compares against it.
				mActiveGroup = activegroup; // for str num only

				// Возьмем все подгруппы, в т.ч.расчетные.

				List<KmGroup> aGroups = KmSpecTable.GetAllSubGroups(activegroup, KmProject.PrjType.KM);
				// Loose rows are later sorted by the length of the position and then by its text,
				// so "2" comes before "10": length 1 sorts before length 2.
				List<KmElemDescription> aDescriptions = new List<KmElemDescription>();
                

				KmProject prj = KmProject.TryGetCurrent();

				if (prj == null)
					return false;
				maTypesOrder = prj.GetObjectTypesOrder();
				if (maTypesOrder == null)
					return false;

				mnUnknownTypeIndex = maTypesOrder.Count;

				// Groups with a construction type become single blocks, and all other groups add
				// loose rows.
				foreach (KmGroup group in aGroups)
				{
					bool bActiveGroup = group.ID == activegroup.ID; // in termins of GUI tree
					if (isGroupWithAsmConstuctionType(group))
					{
						AddGroupAsSinglePiece(group, false, bActiveGroup);
					}
					else
					{
						AddGroup2ReportTable(group, aDescriptions, false, bActiveGroup);
					}
				}
				// Sort desriptions
				aDescriptions = aDescriptions.OrderBy(e => e.m_sPartPosition.Length).ThenBy(e => e.m_sPartPosition).ToList();

				// True only when the default template is in use, chosen either directly or as the
				// fallback. It selects the fixed row height of 8.0, a title text height of 3.5,
				// four header rows and border lineweight 4; any other template supplies its own
				// row height, borders and header size.
				bool bTableWasLoaded = false;
				long nDefaultTemplate_ID = 6206696342619213673L;
				// A stored parameter value of 0 means unset and falls back to the default template
				// ID.
				long nTableTemplate_ID = RfUtil.GetPMInt64ParamOrDefault(
					33115, nDefaultTemplate_ID);
				if (nTableTemplate_ID == 0) // 0 if not set - use default table
				{
					nTableTemplate_ID = nDefaultTemplate_ID;
				}
				McTable table = new McTable();
				bool bOk = false;
				if (table.LoadFromBase(nTableTemplate_ID))
				{
					bOk = true;
				}

				// If the configured template fails to load, the default is tried, and the ID
				// switches to it so later steps match.
				if (bOk == false && nTableTemplate_ID != nDefaultTemplate_ID && table.LoadFromBase(nDefaultTemplate_ID))
				{
					bOk = true;
					nTableTemplate_ID = nDefaultTemplate_ID;
				}

				if (!bOk)
					return false;
				if (nTableTemplate_ID == nDefaultTemplate_ID)
				{
					bTableWasLoaded = true;
				}

				double dRowHeight = 8.0;
				if (bTableWasLoaded)
				{
					dRowHeight = 8.0;
				}
				else
				{
					dRowHeight = getRowHeight(table);
					GetBordersFromTemplate(table);
				}

				string TemplateIdPropName = "TemplateId";
				if (bUpdate)
				{
					// A missing TemplateId reads as 0. Any mismatch with the template now in use
					// forces a full rebuild and stores the new ID.
					bool bTmplPropFound = m_Table.DbEntity.CustomProperties.GetNames().Contains(TemplateIdPropName);

					long  nExistedTemplateID = 0;

					if (bTmplPropFound)
					{
						nExistedTemplateID = (long)m_Table.DbEntity.CustomProperties[TemplateIdPropName];
					}

					if (nExistedTemplateID != nTableTemplate_ID)
					{
						bUpdate = false; // Придется обновить всю таблицу полностью
						m_Table.DbEntity.CustomProperties[TemplateIdPropName] = nTableTemplate_ID;
					}
				}
				else
				{
					m_Table.DbEntity.CustomProperties[TemplateIdPropName] = nTableTemplate_ID;
				}

				if (!bUpdate)
				{
					// A full rebuild clears the table and reloads the template into m_Table
					// itself, replacing the probe table loaded above.
					KmSpecTable.ClearTable(m_Table); // clear routine

					if (!m_Table.LoadFromBase(nTableTemplate_ID))
					{
						KmUtil.DbgErrMsg("Table not found in database");
						return false;
					}
					if (bTableWasLoaded)
						m_Table[0, 0].TextHeight = 3.5;

					SetTitleProperty(McKM.Resources.Strings.Statement);

					// The default template must have exactly mnSizeCaption rows right after
					// loading, because data rows are indexed from that count.
					if (bTableWasLoaded && mnSizeCaption != m_Table.Rows.Count)
					{
						KmUtil.DbgErrMsg("Invalid index");
						return false;
					}

					m_Table.DefaultCell.HorizontalTextAlign = HorizTextAlign.Center;
					m_Table.DefaultCell.VerticalTextAlign = VertTextAlign.Center;
					m_Table.DefaultCell.HorzFits = HorizontalFitsEnum.Shrink;
				}
				SetTitleCell(m_Table,activegroup.StatementName);
			
				// The column writes below address indices 0 to 9, so any other layout aborts the
				// fill.
				if (m_Table.Columns.First().ColumnIndex != 0 || m_Table.Columns.Last().ColumnIndex != 9)
				{
					KmUtil.DbgErrMsg("Invalid index");
					return false;
				}


				// Вычислим количество строк, собираясь записать сборки и группы как один кусок
				int row_counter = aDescriptions.Count;
				// Total data rows are the loose rows plus every block row.
				foreach (KmGroupDescription gd in maGroupDescriptions)
				{
					row_counter += gd.maDescriptions.Count;
				}
				if (!bTableWasLoaded)
				{
					mnSizeCaption = this.GetHeaderSize();
				}

				// The table is resized to header plus data plus footer rows. A report with no rows
				// still gets one empty data row, because row_counter is raised to 1.
				int col_counter = 10;
				int nFooterSize = GetFooterSize();
				if (row_counter == 0) // Пустые группы разве что
					row_counter = 1;
				ResizeTable(mnSizeCaption + row_counter + nFooterSize, col_counter, dRowHeight);

				int row_index = 0;
				if (!bUpdate && bTableWasLoaded)
				{
					// Only the data rows take the fixed height; header rows keep the template's
					// height.
					for (int i = mnSizeCaption; i < m_Table.Rows.Count; ++i)
					{
						m_Table.Rows[i].Height = dRowHeight;
					}
				}
				if (bUpdate)
				{
					// On update, cells below the header are unmerged and every data cell is
					// blanked. User columns come back later through Restore, from the copy that
					// SaveUserData took before this fill.
					McTable.RectRange updateRange = new McTable.RectRange(0, mnSizeCaption + 1, m_Table.Columns.Last().ColumnIndex, m_Table.Rows.Last().RowIndex);
					m_Table.UnMerge(updateRange);
					// Clear values
					for (int i = 0; i < row_counter; i++)
					{
						row_index = mnSizeCaption + i;
						for (int j = 0; j < m_Table.Columns.Count; j++)
						{
							m_Table[row_index, j].Value = "";
						}
					}
				}

				// Column map: 0 position, 1 symbol, 2 assembly position, 3 designation, 8
				// material. Columns 4–7 and 9 are left for user entries.
				for (int i = 0; i < aDescriptions.Count; i++)
				{
					KmElemDescription ed = aDescriptions[i];
					row_index = mnSizeCaption + i;
					m_Table[row_index, 0].Value = ed.m_sPartPosition;
					m_Table[row_index, 2].Value = ed.m_nAsmPosition.ToString();
					m_Table[row_index, 3].Value = ed.m_sDesignation;
					m_Table[row_index, 8].Value = ed.m_sMaterial;
					if (!Util.IsEmpty(ed.m_sSymbol))
					{
						m_Table[row_index, 1].Value = ed.m_sSymbol;
					}
				}
				// Blocks start right after the loose rows, sorted by msGroupPosition.
				row_index = mnSizeCaption + aDescriptions.Count;
				// Сортируем maGroupDescriptions по group.Position - порядок на всякий случай
				maGroupDescriptions = maGroupDescriptions.OrderBy(e => e.msGroupPosition).ToList();

				for (int i = 0; i < maGroupDescriptions.Count; i++)
				{
					KmGroupDescription gd = maGroupDescriptions[i];
					int iInGroupCount = gd.maDescriptions.Count;
					if (iInGroupCount == 0)
						continue;

					// The stored row index lets SaveUserData find this block in the next update.
					string nameOfPropertyInGroupFirstRow = "L" + gd.mID.ToString(); // Запишем в заголовок группы, счетчик номера строки для дальнейшего обновления строк при обновлении количества элементов
					m_Table.DbEntity.CustomProperties[nameOfPropertyInGroupFirstRow] = row_index;

					// Rows inside a block run by assembly position, which is also the key that
					// Restore uses.
					gd.maDescriptions = gd.maDescriptions.OrderBy(e => e.m_nAsmPosition).ToList();

					// A block of 3 rows starting at row 10 merges rows 10–12 in columns 0 and 1.
					// Column 0 shows the group position and column 1 shows sCompound.
					if (iInGroupCount > 1)
					{
						McTable.RectRange range1 = new McTable.RectRange(0, row_index, 0, row_index + iInGroupCount - 1); // Объединим ячейки для позиции на позиции
						m_Table.Merge(range1);
					}
					// Это запись в ячейку позиции
					m_Table[row_index, 0].Value = gd.msGroupPosition;
					if (iInGroupCount > 1)
					{
						McTable.RectRange range2 = new McTable.RectRange(1, row_index, 1, row_index + iInGroupCount - 1); // Объединим ячейки для соединенного условного обозначения
						m_Table.Merge(range2);
						// Это запись в ячейку соединения условного обозначения
						m_Table[row_index, 1].Value = sCompound;
					}
					else if (iInGroupCount == 1)
					{
						KmElemDescription ed = gd.maDescriptions[0];
						if (!Util.IsEmpty(ed.m_sSymbol))
						{
							m_Table[row_index, 1].Value = ed.m_sSymbol;
						}
					}
					for (int j = 0; j < gd.maDescriptions.Count; j++)
					{
						KmElemDescription ed = gd.maDescriptions[j];
						string sDesignation;
						// In a multi-row block the merged column 1 holds only sCompound, so each
						// row's own symbol is prefixed to its designation instead.
						if (!Util.IsEmpty(ed.m_sSymbol) && iInGroupCount > 1)
							sDesignation = ed.m_sSymbol + ed.m_sDesignation;
						else
							sDesignation = ed.m_sDesignation;
						// Обозначение
						m_Table[row_index, 3].Value = sDesignation;
						// Материал
						m_Table[row_index, 8].Value = ed.m_sMaterial;
						m_Table[row_index, 2].Value = ed.m_nAsmPosition.ToString();
						row_index++;
					}
				}

				// CreateTable passes null here, so a new table has no user entries to restore.
				if (userData != null)
				{
					if (userData.Restore(m_Table, activegroup) == false)
					{
						KmUtil.DbgErrMsg("User data lost");
					}
				}

				if (bTableWasLoaded)
				{
					SetBorderLineweight4Cells(4);
				}

				return true;
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Builds a new table with no user data and places it in the document. The table is
		/// registered with the group under the context name only when both the fill and the
		/// placement succeed.
		/// </summary>
		public void CreateTable(KmGroup activegroup, string sCtxName)
		{
			try
			{
				if (activegroup == null)
					return;
				activegroup.GetBillsOfElements(true, false, sCtxName);

				m_Table = new McTable();
				if (FillElemReportTable(activegroup, null) && PlaceTableToDocument() == hresult.s_Ok)
				{
					activegroup.AddBillOfElements(m_Table, sCtxName);
				}
				
			}
			catch
			{
				KmUtil.DbgErrMsg("Crash");
			}
		}

		/// <summary>
		/// For each non-null table of the group, Init captures user cells, the table is refilled in
		/// update mode and its entity is updated. A failed fill sets bAnyTable, which is reported
		/// once after the loop, and a table whose Init fails is left untouched.
		/// </summary>
		public void UpdateTables(KmGroup activegroup, string sCtxName)
		{

			try
			{
				if (activegroup == null)
					return;

				List<McTable> aTables = activegroup.GetBillsOfElements(true, false, sCtxName);
				bool bAnyTable = false;
				foreach (McTable t in aTables)
				{
					if (t != null)
					{
						m_Table = t;
						SaveUserData userData = new SaveUserData();
						if (userData.Init(m_Table, activegroup))
						{
							// Заполняем и уже таблицу выводим
							if (FillElemReportTable(activegroup, userData, true) == false)
								bAnyTable = true;
							else
								m_Table.DbEntity.Update();
						}
					}
				}
				if (bAnyTable)
				{
					KmUtil.DbgErrMsg("Error");
				}
			}
			catch
			{
				KmUtil.DbgErrMsg("Crash");
			}
		}

		/// <summary>
		/// The context name is the context group's ID in "N" format (32 hex digits without
		/// hyphens), or null when there is no context group.
		/// </summary>
		public override List<McTable> GetTablesFromGroup(KmGroup group, KmGroup ctxGroup)
		{
			string sCtxName = null;
			if (ctxGroup != null)
			{
				sCtxName = ctxGroup.ID.ToString("N");
			}
			return group.GetBillsOfElements(true, false, sCtxName);
		}

		/// <summary>
		/// With bAutoUpdate, nothing happens unless the group already has tables. A table whose
		/// entity lies on the active sheet leads to an update of all the group's tables; otherwise
		/// a new table is created. Only a manual call scrolls the view to the found table.
		/// </summary>
		public void ShowUpdatedTable(KmGroup activegroup, KmGroup ctxGroup, bool bAutoUpdate = false)
		{
			try
			{
				if (activegroup == null)
					return;

				string sCtxName = null;
				mCtxGroup = ctxGroup;
				if (ctxGroup != null)
				{
					sCtxName = ctxGroup.ID.ToString("N");
				}
				List<McTable> aTables = activegroup.GetBillsOfElements(true, false, sCtxName);
				if (bAutoUpdate)
				{
					if (aTables == null || aTables.Count == 0)
						return;
				}

				McTable tableOnSheet = null;
				McDocument doc = McDocumentsManager.GetActiveDoc();
				if (doc == null)
					return;
				McDocument sheet = doc.GetActiveSheet();
				if (sheet == null)
					return;

				// Ищем таблицу на активном листе
				foreach (McTable t in aTables)
				{
					if (t != null && t.DbEntity != null && t.DbEntity.DocumentID == sheet.ID)
					{
						tableOnSheet = t;
						break;
					}
				}

				if (tableOnSheet == null)
				{
					CreateTable(activegroup, sCtxName);
				}
				else
				{
					UpdateTables(activegroup, sCtxName);
					if (bAutoUpdate)
						return;
					if (doc.ActiveView != null && tableOnSheet.DbEntity != null)
					{
						doc.ActiveView.MakeObjectVisible(tableOnSheet.DbEntity.ID, 1.0);
					}
				}
			}
			catch
			{
				KmUtil.DbgErrMsg("Crash");
			}
		}

		/// <summary>
		/// Holds the cells of one row that the user types in: columns 4, 5, 6, 7 and 9, in that
		/// order.
		/// </summary>
		private class KmUserElemDescription
		{
			public string m_sA;
			public string m_sN;
			public string m_sM;
			public string m_sGroupNumber;
			public string m_sComment;
		}

		// Description of assembly with its elements
		// Used for hierarchy mapping.
		private class KmAsmDescription
		{
			/// <summary>
			/// First row of the block, read from the "L" property.
			/// </summary>
			public int mnLine;
			public KmGroup mAssembly; // assembly groups storage element
			public Dictionary<int, KmUserElemDescription> m_aElems = new Dictionary<int, KmUserElemDescription>();
		};
		/// <summary>
		/// Snapshot of user cells taken before a refill. Loose rows are keyed by the column 0 text,
		/// and the first occurrence is kept. Block rows are keyed by group ID and then by the
		/// assembly position parsed from column 2.
		/// </summary>
		private class SaveUserData
		{
			private void fillDescription(KmUserElemDescription elem, McTable table, int i)
			{
				elem.m_sA = table[i, 4].Value;
				elem.m_sN = table[i, 5].Value;
				elem.m_sM = table[i, 6].Value;
				elem.m_sGroupNumber = table[i, 7].Value;
				elem.m_sComment = table[i, 9].Value;
			}

			private Dictionary<string, KmUserElemDescription> m_aRows = new Dictionary<string, KmUserElemDescription>();
			private Dictionary<string, KmAsmDescription> m_aAsmDescriptions = new Dictionary<string, KmAsmDescription>();
			public bool Init(McTable table, KmGroup group)
			{
				m_aRows.Clear();
				m_aAsmDescriptions.Clear();

				if (table == null)
				{
					return false;
				}
				if (table.Columns.Count == 0)
				{
					return false;
				}
				if (table.Columns.First().ColumnIndex != 0 && table.Columns.Last().ColumnIndex != 9)
				{
					return false;
				}
				// Определим где заголовок закончился и пойдет табличная часть
				int i = 0;
				int beginOfTheTable;
				// The loop stops at the first row that is not ReportData. If row 0 already
				// differs, data starts at row 2.
				for (i = 0; i < table.Rows.Count; i++)
				{
                    if (table.Rows[i].SectionType != Pelvira.Symbols.Tables.SectionTypeEnum.ReportData)
                        break;
                }
				beginOfTheTable = i + 2; // минус заголовок минус строка номера поезиций

				for (i = beginOfTheTable; i < table.Rows.Count; i++)
				{
					KmUserElemDescription ed = new KmUserElemDescription();
					if (table[i, 1].Value == sCompound)
						continue;
					fillDescription(ed, table, i);

					if (!m_aRows.ContainsKey(table[i, 0].Value))
					{
						m_aRows.Add(table[i, 0].Value, ed);	
					}
				}

				// Теперь соберем пользовательские атрибуты сборок, используя для этого группы которые связаны с этой таблицей
				foreach (KmGroup containing_occ in group.GetContainingAsmOccs())
				{
					// A stored row of 0 means that the table has no block for this assembly. The
					// block height comes from the merged column 0 cell: Top 10 and Bottom 12 give
					// 3 rows. Dictionary.Add needs distinct assembly positions within a block.
					string nameOfPropertyInGroupFirstRow = "L" + containing_occ.ID.ToString();
					int nRowNum = (int)table.DbEntity.CustomProperties.GetValueEx(nameOfPropertyInGroupFirstRow, 0);

					if (nRowNum != 0)
					{
						KmAsmDescription asm = new KmAsmDescription();
						asm.mnLine = nRowNum;
						asm.mAssembly = containing_occ;
						McTable.RectRange mergetRngSymb = table[nRowNum, 0].Rect;
						int iAsmSize = mergetRngSymb.Bottom - mergetRngSymb.Top + 1;

						for (int j = 0; j < iAsmSize; ++j)
						{
							int rowIndex = nRowNum + j;
							int nOfInt = int.Parse(table[rowIndex, 2].Value);
							KmUserElemDescription ue = new KmUserElemDescription();
							fillDescription(ue, table,rowIndex);
							asm.m_aElems.Add(nOfInt, ue);
						}
						m_aAsmDescriptions.Add(containing_occ.ID.ToString(), asm);
						// Reset after reading; the refill writes a fresh row only for the blocks
						// it emits, so a block that disappears keeps 0 and Restore skips it.
						table.DbEntity.CustomProperties[nameOfPropertyInGroupFirstRow] = 0; // обнулим, чтобы оставаться в рамках скоупа
					}
				}

				return true;
			}

			void copyUserInfo4Table(KmUserElemDescription elem, McTable table, int i)
			{
				table[i, 4].Value = elem.m_sA;
				table[i, 5].Value = elem.m_sN;
				table[i, 6].Value = elem.m_sM;
				table[i, 7].Value = elem.m_sGroupNumber;
				table[i, 9].Value = elem.m_sComment;
			}

			void setEmptyCells(McTable table, int i)
			{
				table[i, 4].Value = "";
				table[i, 5].Value = "";
				table[i, 6].Value = "";
				table[i, 7].Value = "";
				table[i, 9].Value = "";
			}

			/// <summary>
			/// Returns false without touching the table when no loose rows were captured, and the
			/// caller then logs the loss. Otherwise loose rows are matched by the column 0 text.
			/// Block rows are matched by assembly position at the block's new start row, and rows
			/// with an unknown position have their user cells blanked.
			/// </summary>
			public bool Restore(McTable table, KmGroup group)
			{
				if (table == null)
				{
					return false;
				}
				if (table.Columns.Count == 0)
				{
					return false;
				}
				if (table.Columns.First().ColumnIndex != 0 && table.Columns.Last().ColumnIndex != 9)
				{
					return false;
				}
				if (m_aRows.Count == 0)
				{
					return false;
				}
				// Заполним таблицу расширения
				for (int i = 2; i < table.Rows.Count; i++)
				{
					KmUserElemDescription ed;
					if (m_aRows.TryGetValue(table[i, 0].Value, out ed))
					{
						copyUserInfo4Table(ed, table, i);
					}
				}

				// Теперь заполним таблицу пользовательских атрибутов расширения, используя для этого группы которые связаны с этой таблицей
				foreach (KmGroup containing_occ in group.GetContainingAsmOccs())
				{
					string nameOfPropertyInGroupFirstRow = "L" + containing_occ.ID.ToString();
					int nRowNum = (int)table.DbEntity.CustomProperties.GetValueEx(nameOfPropertyInGroupFirstRow, 0);

					if (nRowNum != 0)
					{
						KmAsmDescription asm;
						if (m_aAsmDescriptions.TryGetValue(containing_occ.ID.ToString(), out asm))
						{
							McTable.RectRange mergetRngSymb = table[nRowNum, 0].Rect;
							int iAsmSize = mergetRngSymb.Bottom - mergetRngSymb.Top + 1;

							for (int j = 0; j < iAsmSize; ++j)
							{
								int rowIndex = nRowNum + j;
								int nOfInt = int.Parse(table[rowIndex, 2].Value);
								KmUserElemDescription ue;

								if (!asm.m_aElems.TryGetValue(nOfInt, out ue))
								{
									setEmptyCells(table, rowIndex);
								}
								else
								{
									copyUserInfo4Table(ue, table, rowIndex);
								}
							}
						}
					}
				}
				return true;
			}
		}
	}
}
