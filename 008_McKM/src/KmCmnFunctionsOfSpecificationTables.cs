/*
 * Shared helpers for steel specification and report tables drawn in a Pelvira document. The base
 * class captures border lineweights and per-column fit settings from a template row, and
 * ResizeTable reapplies them to the body rows after adding or deleting rows and columns around the
 * footer. Static routines walk the current project's KM root groups, their subgroups and
 * containing occurrences, and rebuild specification or element-report tables. The derived class
 * uses mTableType to choose which of the active group's table lists to work on. It then either
 * creates a table and places it with a mouse jig, or refills the existing tables through a
 * FillCurrentKMDTable override.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols.Tables;
using McKM.Resources;

namespace McKM
{
	public class KmCmnFunctionsOfTable
	{
		public enum KM_SpecificationType
		{
			None,
			RolledSteelSpecification,
			ElementsReport
		}

		/// <summary>
		/// Working table for the instance methods that take no table argument (ResizeTable, title,
		/// placement and border helpers); it must be set before any of them is called.
		/// </summary>
		public McTable m_Table;

		/// <summary>
		/// Lineweight per border side, read by GetBordersFromTemplate and written back to every
		/// cell by SetBordersToTable; it stays empty when the template row does not exist.
		/// </summary>
		protected Dictionary<BorderTypesEnum, int> maBorders = new Dictionary<BorderTypesEnum, int>();

		/// <summary>
		/// Horizontal fit per column, indexed by column number and captured from the template row;
		/// it stays null until GetFitsFromTemplate finds that row.
		/// </summary>
		protected HorizontalFitsEnum[] maHorizontalFits;

		protected VerticalFitsEnum[] maVerticalFits;

		/// <summary>
		/// Only the default cell text style is carried over; if either table is null nothing
		/// happens.
		/// </summary>
		protected static void CopyDefCellProps(McTable toTable, McTable fromTable)
		{
			if (toTable == null || fromTable == null)
			{
				return;
			}
			toTable.DefaultCell.TextStyle = fromTable.DefaultCell.TextStyle;
		}

		public void GetBordersFromTemplate(McTable table)
		{
			maBorders.Clear();
			// The template is the row at header count plus one; for example, with three header
			// rows it is row 4. The table needs more rows than that, and at least one column.
			int templateRow = GetHeaderSize(table) + 1;
			if (templateRow < table.Rows.Count && templateRow > 0 && table.Columns.Count > 0)
			{
				Cell cell = table[templateRow, 0];
				int borderLineweight = cell.GetBorderLineweight(BorderTypesEnum.Left);
				int borderLineweight2 = cell.GetBorderLineweight(BorderTypesEnum.Right);
				int borderLineweight3 = cell.GetBorderLineweight(BorderTypesEnum.Bottom);
				int borderLineweight4 = cell.GetBorderLineweight(BorderTypesEnum.Top);
				maBorders.Add(BorderTypesEnum.Left, borderLineweight);
				maBorders.Add(BorderTypesEnum.Right, borderLineweight2);
				maBorders.Add(BorderTypesEnum.Bottom, borderLineweight3);
				maBorders.Add(BorderTypesEnum.Top, borderLineweight4);
			}
		}

		/// <summary>
		/// Applies the stored side lineweights to every cell of rows nStartIndex through nLastIndex
		/// inclusive, in every column; if nStartIndex is greater than nLastIndex, no cell changes.
		/// </summary>
		public void SetBordersToTable(McTable table, int nStartIndex, int nLastIndex)
		{
			if (maBorders.Count == 0)
			{
				return;
			}
			checked
			{
				for (int i = nStartIndex; i <= nLastIndex; i++)
				{
					int lastColumn = table.Columns.Count - 1;
					for (int j = 0; j <= lastColumn; j++)
					{
						Cell cell = table[i, j];
						foreach (KeyValuePair<BorderTypesEnum, int> maBorder in maBorders)
						{
							cell.SetBorderLineweight(maBorder.Key, maBorder.Value);
						}
					}
				}
			}
		}

		public void GetFitsFromTemplate(McTable table)
		{
			maBorders.Clear();
			// Same template row as GetBordersFromTemplate. The arrays are sized to the column
			// count at capture time, so a table that later has more columns gets None fits for the
			// extra columns in SetFitsToTable.
			int templateRow = GetHeaderSize(table) + 1;
			int count = table.Columns.Count;
			checked
			{
				if (templateRow < table.Rows.Count && templateRow > 0 && table.Columns.Count > 0)
				{
					maHorizontalFits = new HorizontalFitsEnum[count];
					maVerticalFits = new VerticalFitsEnum[count];
					int lastColumn = count - 1;
					for (int i = 0; i <= lastColumn; i++)
					{
						Cell cell = table[templateRow, i];
						maHorizontalFits[i] = cell.HorzFits;
						maVerticalFits[i] = cell.VertFits;
					}
				}
			}
		}

		public void SetFitsToTable(McTable table, int nStartIndex, int nLastIndex)
		{
			if (maBorders.Count == 0)
			{
				return;
			}
			checked
			{
				int lastColumn = table.Columns.Count - 1;
				for (int i = 0; i <= lastColumn; i++)
				{
					HorizontalFitsEnum horzFits = HorizontalFitsEnum.None;
					VerticalFitsEnum vertFits = VerticalFitsEnum.None;
					if (maHorizontalFits != null && i < maHorizontalFits.Length)
					{
						horzFits = maHorizontalFits[i];
					}
					if (maVerticalFits != null && i < maVerticalFits.Length)
					{
						vertFits = maVerticalFits[i];
					}
					for (int j = nStartIndex; j <= nLastIndex; j++)
					{
						Cell cell = table[j, i];
						cell.HorzFits = horzFits;
						cell.VertFits = vertFits;
					}
				}
			}
		}

		/// <summary>
		/// New rows are inserted just before the footer rows, so the footer stays last. Example: 10
		/// rows, 1 footer row, new count 12: two rows are added at index 9 and, if dRowHeight is
		/// positive, rows 9 and 10 get that height.
		/// </summary>
		public void ResizeTable(int nNewRowCount, int nNewColCount, double dRowHeight = -1.0)
		{
			int rowCount = m_Table.Rows.Count;
			int footerSize = GetFooterSize();
			if (nNewRowCount > rowCount)
			{
				m_Table.Rows.AddRange(checked(rowCount - footerSize), checked(nNewRowCount - rowCount));
				if (dRowHeight > 0.0)
				{
					int rowIndex = checked(rowCount - footerSize);
					int lastNewRow = checked(nNewRowCount - rowCount - 1);
					int i = 0;
					while (i <= lastNewRow)
					{
						m_Table.Rows[rowIndex].Height = dRowHeight;
						checked { rowIndex++; }
						checked { i++; }
					}
				}
			}
			if (nNewRowCount < rowCount)
			{
				// Deletion also ends before the footer. Example: 10 rows, 1 footer row, new count
				// 7: three rows are removed starting at index 6 (rows 6 to 8), and row 9, the
				// footer, is kept.
				m_Table.Rows.DeleteRange(checked(nNewRowCount - footerSize), checked(rowCount - nNewRowCount));
			}
			int columnCount = m_Table.Columns.Count;
			if (nNewColCount > columnCount)
			{
				// A first argument of -1 is passed for the position of the added columns; extra
				// columns are deleted from the right end.
				m_Table.Columns.AddRange(-1, checked(nNewColCount - columnCount));
			}
			if (nNewColCount < columnCount)
			{
				m_Table.Columns.DeleteRange(nNewColCount, checked(columnCount - nNewColCount));
			}
			// Template borders and fits are reapplied to every row between the header and the
			// footer, so rows added here pick up the captured formatting.
			int headerSize = GetHeaderSize();
			SetBordersToTable(m_Table, headerSize, checked(m_Table.Rows.Count - 1 - footerSize));
			SetFitsToTable(m_Table, headerSize, checked(m_Table.Rows.Count - 1 - footerSize));
		}

		public virtual List<McTable> GetTablesFromGroup(KmGroup group, KmGroup ctxGroup)
		{
			return null;
		}

		public void UpdateTitle(KmGroup group, KmGroup ctxGroup, string sTitle)
		{
			List<McTable> tablesFromGroup = GetTablesFromGroup(group, ctxGroup);
			IEnumerator<McTable> enumerator = tablesFromGroup.GetEnumerator();
			while (enumerator.MoveNext())
			{
				SetTitleCell(enumerator.Current, sTitle);
			}
		}

		/// <summary>
		/// Row 0, column 0 is treated as the title cell.
		/// </summary>
		public void SetTitleCell(McTable table, string sTitle)
		{
			table[0, 0].Value = sTitle;
		}

		public void SetTitleProperty(string sTitle)
		{
			m_Table.DbEntity.ObjectProperties.GetProperty("Title").SetValue(sTitle);
		}

		/// <summary>
		/// Jig callback: it shifts the table so that the maximum corner of its bounding box lands
		/// on the cursor point, and redraws it on each mouse move.
		/// </summary>
		protected void OnJigMouseMove(object _em, InputEventArgs args)
		{
			m_Table.TryModify(0u);
			Point3d maximumPoint = m_Table.DbEntity.BoundingBox.GetMaximumPoint();
			Matrix3d transformMatrix = Matrix3d.Displacement(args.Point - maximumPoint);
			m_Table.DbEntity.Transform(transformMatrix);
			m_Table.DbEntity.Update();
		}

		/// <summary>
		/// The table is added to the document before the jig runs so that it is drawn while it
		/// follows the mouse. On cancel it is erased and s_False is returned; any other input
		/// result leaves it placed and returns s_Ok.
		/// </summary>
		public hresult PlaceTableToDocument()
		{
			m_Table.DbEntity.AddToCurrentDocument();
			InputJig inputJig = new InputJig();
			inputJig.ExcludeObject(m_Table.ID);
			inputJig.MouseMove = (EventHandler<InputEventArgs>)Delegate.Combine(inputJig.MouseMove, new EventHandler<InputEventArgs>(OnJigMouseMove));
			if (inputJig.GetPoint(Strings.Tbl_Select_table_position).Result == InputResult.ResultCode.Cancel)
			{
				m_Table.DbEntity.Erase();
				return hresult.s_False;
			}
			return hresult.s_Ok;
		}

		/// <summary>
		/// Row 0 gets a bottom border and row 1 is left unchanged. Rows from 2 on get left and
		/// right borders, and rows 2 to nSizeCaption-1 also get top and bottom. Row nSizeCaption
		/// gets a top border, and the last row a bottom border. Example: 6 rows with nSizeCaption 3
		/// give row 2 all sides, row 3 left/right/top, row 4 left/right and row 5
		/// left/right/bottom.
		/// </summary>
		protected void SetBorderLineweight4Cells(int nSizeCaption)
		{
			int rowCount = m_Table.Rows.Count;
			int columnCount = m_Table.Columns.Count;
			checked
			{
				int lastRow = rowCount - 1;
				for (int i = 0; i <= lastRow; i++)
				{
					BorderTypesEnum borderTypesEnum = BorderTypesEnum.None;
					if (i == 0)
					{
						borderTypesEnum |= BorderTypesEnum.Bottom;
					}
					if (i != 1)
					{
						if (i >= 2)
						{
							borderTypesEnum |= BorderTypesEnum.Right | BorderTypesEnum.Left;
						}
						if (i >= 2 && i < nSizeCaption)
						{
							borderTypesEnum |= BorderTypesEnum.Bottom | BorderTypesEnum.Top;
						}
						if (i == nSizeCaption)
						{
							borderTypesEnum |= BorderTypesEnum.Top;
						}
						if (i == rowCount - 1)
						{
							borderTypesEnum |= BorderTypesEnum.Bottom;
						}
						int lastColumn = columnCount - 1;
						for (int j = 0; j <= lastColumn; j++)
						{
							m_Table[i, j].SetBorderLineweight(borderTypesEnum, 50);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same layout as SetBorderLineweight4Cells without caption handling: row 0 gets a bottom
		/// border only, row 1 is skipped and every later row gets all four sides.
		/// </summary>
		protected void SetBorderLineweightAllSides()
		{
			int rowCount = m_Table.Rows.Count;
			int columnCount = m_Table.Columns.Count;
			BorderTypesEnum allSides = BorderTypesEnum.None;
			allSides |= BorderTypesEnum.Right | BorderTypesEnum.Left | BorderTypesEnum.Top | BorderTypesEnum.Bottom;
			checked
			{
				int lastRow = rowCount - 1;
				for (int i = 0; i <= lastRow; i++)
				{
					if (i != 1)
					{
						BorderTypesEnum borderType;
						if (i == 0)
						{
							borderType = BorderTypesEnum.None;
							borderType |= BorderTypesEnum.Bottom;
						}
						else
						{
							borderType = allSides;
						}
						int lastColumn = columnCount - 1;
						for (int j = 0; j <= lastColumn; j++)
						{
							m_Table[i, j].SetBorderLineweight(borderType, 50);
						}
					}
				}
			}
		}

		/// <summary>
		/// Counts consecutive Header or HeaderFirst rows from row 0 and stops at the first other
		/// row; a null table or a first row of another type gives 0.
		/// </summary>
		protected static int GetHeaderSize(McTable table)
		{
			if (table == null)
			{
				return 0;
			}
			int headerSize = 0;
			checked
			{
				int lastRow = table.Rows.Count - 1;
				for (int i = 0; i <= lastRow; i++)
				{
					SectionTypeEnum sectionType = table.Rows[i].SectionType;
					if (sectionType != SectionTypeEnum.Header && sectionType != SectionTypeEnum.HeaderFirst)
					{
						break;
					}
					headerSize++;
				}
				return headerSize;
			}
		}

		public int GetHeaderSize()
		{
			return GetHeaderSize(m_Table);
		}

		/// <summary>
		/// Counts the trailing Footer rows, up to the first other row. Row 0 is never examined. If
		/// the last row is no Footer row, the result is 0.
		/// </summary>
		public int GetFooterSize()
		{
			if (m_Table == null)
			{
				return 0;
			}
			int footerSize = 0;
			checked
			{
				for (int row = m_Table.Rows.Count - 1; row > 0; row--)
				{
					if (m_Table.Rows[row].SectionType != SectionTypeEnum.Footer)
					{
						break;
					}
					footerSize++;
				}
				return footerSize;
			}
		}

		/// <summary>
		/// Returns the height of the template row (header count plus one), or 8.0 if the table has
		/// too few rows for it.
		/// </summary>
		public double getRowHeight(McTable table)
		{
			double result = 8.0;
			checked
			{
				int templateRow = GetHeaderSize(table) + 1;
				if (templateRow < table.Rows.Count)
				{
					result = table.Rows[templateRow].Height;
				}
				return result;
			}
		}

		/// <summary>
		/// Loads the table from the database by id; if that load fails, the 8.0 default is
		/// returned.
		/// </summary>
		public double getRowHeight(long tableId)
		{
			double result = 8.0;
			McTable mcTable = new McTable();
			if (mcTable.LoadFromBase(tableId))
			{
				return getRowHeight(mcTable);
			}
			return result;
		}

		/// <summary>
		/// Always rounds up to the given number of decimals: 2.341 with 2 decimals gives 234.1,
		/// then ceiling 235, then 2.35. A negative decimals value falls back to a factor of 10,
		/// that is one decimal.
		/// </summary>
		public static double GetRoundValue(double dValue, int decimals)
		{
			double factor = 10.0;
			if (decimals >= 0)
			{
				factor = Math.Pow(10.0, decimals);
			}
			double value = dValue * factor;
			return Math.Ceiling(value) / factor;
		}

		/// <summary>
		/// For rolled steel, the group's own table is rebuilt first. Then, for each containing meta
		/// fence that has bills for its context name, a table is rebuilt with the fence as group
		/// and this group as context.
		/// </summary>
		private static void AutoUpdate_KM_Table(KM_SpecificationType type, KmGroup group, KmGroup ctxGroup, bool bRecursively)
		{
			if (type == KM_SpecificationType.RolledSteelSpecification)
			{
				KmSpecTable kmSpecTable = new KmSpecTable();
				bool bPutNew = true;
				kmSpecTable.ShowUpdatedTable(group, ctxGroup, bPutNew);
				IEnumerator<KmMetaFence> enumerator = group.GetContainingMetaFences().GetEnumerator();
				while (enumerator.MoveNext())
				{
					KmMetaFence current = enumerator.Current;
					string ctxName = RfSpecificationTable.GetCtxName(current);
					if (group.GetBillsOfRolledSteel(true, false, ctxName).Count > 0)
					{
						KmSpecTable kmSpecTable2 = new KmSpecTable();
						bool bPutNew2 = true;
						kmSpecTable2.ShowUpdatedTable(current, group, bPutNew2);
					}
				}
			}
			if (type == KM_SpecificationType.ElementsReport)
			{
				KmElemReportTable kmElemReportTable = new KmElemReportTable();
				bool bPutNew3 = true;
				kmElemReportTable.ShowUpdatedTable(group, ctxGroup, bPutNew3);
			}
			// Subgroups recurse with full depth. Containing assembly occurrences are refreshed
			// only one level deep, with this group passed as context, which keeps the walk from
			// continuing through them.
			if (!bRecursively)
			{
				return;
			}
			IEnumerator<KmGroup> enumerator2 = group.GetSubGroups().GetEnumerator();
			while (enumerator2.MoveNext())
			{
				KmGroup current2 = enumerator2.Current;
				AutoUpdate_KM_Table(type, current2, group, bRecursively: true);
			}
			IEnumerator<KmGroup> enumerator3 = group.GetContainingAsmOccs().GetEnumerator();
			while (enumerator3.MoveNext())
			{
				KmGroup current3 = enumerator3.Current;
				AutoUpdate_KM_Table(type, current3, group, bRecursively: false);
			}
		}

		/// <summary>
		/// Returns e_Fail when no project is current; otherwise it starts the walk at each KM root
		/// group with no context group and returns s_Ok.
		/// </summary>
		public static hresult AutoUpdate_All_KM_Tables(KM_SpecificationType type)
		{
			KmProject kmProject = KmProject.TryGetCurrent();
			if (kmProject == null)
			{
				return hresult.e_Fail;
			}
			IEnumerator<KmGroup> enumerator = kmProject.GetRootGroups(KmProject.PrjType.KM).GetEnumerator();
			while (enumerator.MoveNext())
			{
				KmGroup current = enumerator.Current;
				AutoUpdate_KM_Table(type, current, null, bRecursively: true);
			}
			return hresult.s_Ok;
		}
	}
	public class KmCmnFunctionsOfKMDTable : KmCmnFunctionsOfTable
	{
		public enum KMDSpecificationType
		{
			None,
			SendingElementsSpec,
			FastenersReport,
			SendingElementsReport,
			ConstructionsColoringReport
		}

		/// <summary>
		/// Group whose table lists are read and extended; GetTablesFromGroup and
		/// AddTableToCurrentObject both read it, so it must be set before they run.
		/// </summary>
		public KmGroup mActiveGroup;

		public KMDSpecificationType mTableType;

		public McTable mTableTemplate;

		private KmGroup mCtxGroup;

		/// <summary>
		/// Row height setting, with a default of -1.0; ResizeTable skips setting row heights when
		/// it is given a height that is not positive.
		/// </summary>
		public double mnRowHeight = -1.0;

		/// <summary>
		/// Unlike the base version it rounds to nearest: 2.345 with 2 decimals gives 234.5, which
		/// Math.Round takes to 234 under its default midpoint rounding, giving 2.34.
		/// </summary>
		public static double GetRoundValue(double dValue, int decimals)
		{
			double factor = 10.0;
			if (decimals >= 0)
			{
				factor = Math.Pow(10.0, decimals);
			}
			return Math.Round(dValue * factor) / factor;
		}

		protected List<McTable> GetTablesFromGroup()
		{
			return GetTablesFromGroup(mActiveGroup, null);
		}

		/// <summary>
		/// The list comes from mActiveGroup according to mTableType; a type of None gives null.
		/// </summary>
		public override List<McTable> GetTablesFromGroup(KmGroup group, KmGroup ctxGroup)
		{
			List<McTable> result = null;
			if (mTableType == KMDSpecificationType.SendingElementsSpec)
			{
				result = mActiveGroup.GetSendingElementsSpecification(true, false);
			}
			else if (mTableType == KMDSpecificationType.FastenersReport)
			{
				result = mActiveGroup.GetFastenersReport(true, false);
			}
			else if (mTableType == KMDSpecificationType.SendingElementsReport)
			{
				result = mActiveGroup.GetSendingElementsReport(true, false);
			}
			else if (mTableType == KMDSpecificationType.ConstructionsColoringReport)
			{
				result = mActiveGroup.GetConstructionsColoringReport(true, false);
			}
			return result;
		}

		protected void AddTableToCurrentObject()
		{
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

		protected virtual bool FillCurrentKMDTable(bool bUpdate)
		{
			KmUtil.DbgErrMsg("override this");
			return false;
		}

		/// <summary>
		/// Creates an empty table and lets the override fill it. The table is placed interactively,
		/// and it is registered with the group only if filling succeeded and the user did not
		/// cancel placement.
		/// </summary>
		protected void CreateKMDTable()
		{
			try
			{
				GetTablesFromGroup();
				m_Table = new McTable();
				if (FillCurrentKMDTable(false) && PlaceTableToDocument() == hresult.s_Ok)
				{
					AddTableToCurrentObject();
				}
			}
			catch
			{
				KmUtil.DbgErrMsg("Crash");
			}
		}

		/// <summary>
		/// Each table in the list becomes m_Table in turn and receives the template's default text
		/// style before it is refilled in update mode. Failures are collected, so one error message
		/// covers all of them and the remaining tables are still processed.
		/// </summary>
		protected virtual void UpdateKMDTables()
		{
			try
			{
				List<McTable> tablesFromGroup = GetTablesFromGroup();
				bool failed = false;
				foreach (McTable item in tablesFromGroup)
				{
					if (item != null)
					{
						m_Table = item;
						CopyDefCellProps(m_Table, mTableTemplate);
						if (!FillCurrentKMDTable(bUpdate: true))
						{
							failed = true;
						}
					}
				}
				if (failed)
				{
					KmUtil.DbgErrMsg("Error");
				}
			}
			catch
			{
				KmUtil.DbgErrMsg("Crash");
			}
		}

		protected virtual void LoadParams()
		{
		}

		/// <summary>
		/// LoadParams runs before mActiveGroup is assigned. A table counts as present only if its
		/// entity lies on the active sheet. If none is found, a new one is created. Otherwise every
		/// table of the group is refilled and the view is scrolled to the one on this sheet.
		/// </summary>
		public void ShowUpdatedKMDTable(KmGroup activegroup, KmGroup ctxGroup)
		{
			try
			{
				if (activegroup == null)
				{
					return;
				}
				LoadParams();
				mActiveGroup = activegroup;
				checked
				{
					mCtxGroup = ctxGroup;
					List<McTable> tablesFromGroup = GetTablesFromGroup();
					McTable mcTable = null;
					McDocument activeDoc = McDocumentsManager.GetActiveDoc();
					if (activeDoc == null)
					{
						return;
					}
					McDocument activeSheet = activeDoc.GetActiveSheet();
					if (activeSheet == null)
					{
						return;
					}
					if (tablesFromGroup != null)
					{
						foreach (McTable item in tablesFromGroup)
						{
							if (item != null && item.DbEntity != null && item.DbEntity.DocumentID == activeSheet.ID)
							{
								mcTable = item;
								break;
							}
						}
					}
					if (mcTable == null)
					{
						CreateKMDTable();
						return;
					}
					UpdateKMDTables();
					if (activeDoc.ActiveView != null && mcTable.DbEntity != null)
					{
						activeDoc.ActiveView.MakeObjectVisible(mcTable.DbEntity.ID, 1.0);
					}
				}
			}
			catch
			{
				KmUtil.DbgErrMsg("Crash");
			}
		}

		/// <summary>
		/// Replaces each dot with the current culture's currency decimal separator, for example
		/// "1.5" becomes "1,5" when that separator is a comma. Null or empty input, and any
		/// exception, give an empty string.
		/// </summary>
		protected string AdaptToCurrentDecimalSeparator(string sData)
		{
			try
			{
				if (string.IsNullOrEmpty(sData))
				{
					return "";
				}
				string currencyDecimalSeparator = NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;
				if (currencyDecimalSeparator.CompareTo(".") != 0)
				{
					return sData.Replace(".", currencyDecimalSeparator);
				}
				return sData;
			}
			catch
			{
			}
			return "";
		}

		/// <summary>
		/// Empties every cell below the first nCap+1 rows; for example, nCap 2 clears from row 3 to
		/// the last row, footer rows included.
		/// </summary>
		protected void ClearCells(int nCap)
		{
			checked
			{
				int firstRow = nCap + 1;
				int lastRow = m_Table.Rows.Count - 1;
				for (int i = firstRow; i <= lastRow; i++)
				{
					int lastColumn = m_Table.Columns.Count - 1;
					for (int j = 0; j <= lastColumn; j++)
					{
						m_Table[i, j].Value = "";
					}
				}
			}
		}
	}
}
