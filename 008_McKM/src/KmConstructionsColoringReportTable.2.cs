/*
 * Builds a coloring report table that lists profiles, plates and fence parts with their areas,
 * grouped by construction group. AddGroupDescriptions walks the active group, its subgroups and
 * its assembly occurrences, and fills maDescriptions with one KmGroupObjects per group ID. Each
 * entry holds merged descriptions and an insert-count multiplier. FillCurrentKMDTable loads the
 * database template, calls InitDescriptions, sizes the table and writes the groups sorted by name,
 * followed by a total row. Descriptions that match on element type, section type, designation and
 * standard are merged by summing their areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;

namespace McKM
{
	public class KmConstructionsColoringReportTable : KmCmnFunctionsOfKMDTable
	{
		/// <summary>
		/// Looks up the "PartKM" element in the object's project and returns the local name of the
		/// subtype whose ID matches the object's type ID. It returns null when the project has no
		/// such element.
		/// </summary>
		private static string GetElementType(IKmGenericMetaObj metaObj)
		{
			RfElementType rfe = metaObj.Project.GetRfElement("PartKM");
			if (null == rfe)
				return null;

			rfe.GetSubTypeByID(metaObj.ObjectTypeID, out RfElementType.RfTypeData rftType);
			return rftType.m_sLocalName;
		}

		/// <summary>
		/// Database ID of the template; FillCurrentKMDTable loads it both for a fresh table and for
		/// reading borders and fits during an update.
		/// </summary>
		protected long mTemplateId = 6190140760185409109;

		/// <summary>
		/// Number of decimal places used when rounding areas; the constructor lowers it from 4 to
		/// 2.
		/// </summary>
		protected int mnCountValuesAfterPoint = 4;

		/// <summary>
		/// One report row. Its identity is the four strings only, with the area excluded, so
		/// Equals, and therefore IndexOf in AddDescription, treat rows that differ only in area as
		/// the same row.
		/// </summary>
		protected class KmConstructionDescription : IComparable
		{
			public string msElementType;
			public string msSectionType;
			public string msDesignation;
			public string msGOST;
			public double mdArea;

			/// <summary>
			/// Compares element type, section type, designation and standard in that order, and the
			/// first nonzero result decides.
			/// </summary>
			public int CompareTo(KmConstructionDescription obj)
			{
				int comp;
				comp = string.Compare(msElementType, obj.msElementType);
				if (comp != 0) return comp;

				comp = string.Compare(msSectionType, obj.msSectionType);
				if (comp != 0) return comp;

				comp = string.Compare(msDesignation, obj.msDesignation);
				if (comp != 0) return comp;

				comp = string.Compare(msGOST, obj.msGOST);
				if (comp != 0) return comp;

				return 0;
			}

			/// <summary>
			/// Null and objects of another type both return 1, so this instance counts as greater
			/// than them.
			/// </summary>
			public int CompareTo(object obj)
			{
				if (obj == null)
					return 1;

				KmConstructionDescription elem = obj as KmConstructionDescription;
				if (elem != null)
					return CompareTo(elem);

				return 1;
			}

			public override bool Equals(object obj)
			{
				if (obj == null)
					return false;

				KmConstructionDescription elem = obj as KmConstructionDescription;
				if (elem == null)
					return false;

				return Equals(elem);
			}

			public bool Equals(KmConstructionDescription elem)
			{
				if (elem == null)
					return false;

				int compareResult = CompareTo(elem);
				return 0 == compareResult;
			}

			/// <summary>
			/// XORs the hashes of the non-null fields; a null field adds nothing, and area is left
			/// out to match Equals.
			/// </summary>
			public override int GetHashCode()
			{
				int hashCode = 0;

				if (msElementType != null)
					hashCode ^= msElementType.GetHashCode();

				if (msSectionType != null)
					hashCode ^= msSectionType.GetHashCode();

				if (msDesignation != null)
					hashCode ^= msDesignation.GetHashCode();

				if (msGOST != null)
					hashCode ^= msGOST.GetHashCode();

				return hashCode;
			}
		}

		/// <summary>
		/// mnInsertCount is how many times the group occurs under the active group. Every area in
		/// maObjects is multiplied by it when it is written to the table.
		/// </summary>
		protected class KmGroupObjects
		{
			public KmGroup mGroup;
			public List<KmConstructionDescription>
				maObjects = new List<KmConstructionDescription>();
			public int 
				mnInsertCount = 1;
		}

		/// <summary>
		/// Keyed by group.ID.ToString(); InitDescriptions clears it before each collection.
		/// </summary>
		protected Dictionary<string, KmGroupObjects>
			maDescriptions = new Dictionary<string, KmGroupObjects>();

		public KmConstructionsColoringReportTable()
		{
			mTableType = KMDSpecificationType.ConstructionsColoringReport;
			mnCountValuesAfterPoint = 2;
		}

		/// <summary>
		/// Sets only the row height, which ResizeTable later uses for every row.
		/// </summary>
		protected override void LoadParams()
		{
			mnRowHeight = 8.0;
		}

		public void ShowUpdatedTable(KmGroup activegroup, KmGroup ctxGroup)
		{
			ShowUpdatedKMDTable(activegroup, ctxGroup);
		}

		/// <summary>
		/// Добавление объекта в список, если такого объекта нет в списке, 
		/// то новый объект добавляется.
		/// </summary>
		/// <param name="aObjects">Список объектов.</param>
		/// <param name="elem">Добавляемый объект</param>
		private void AddDescription(List<KmConstructionDescription> aObjects, KmConstructionDescription elem)
		{
			// IndexOf uses Equals, so a match needs all four strings to be equal. On a match, the
			// new area is added to the existing entry and elem is dropped. For example, areas 1.5
			// and 2.0 with the same designation and standard give one row of 3.5.
			int index = aObjects.IndexOf(elem);
			if (index < 0)
			{
				aObjects.Add(elem);
				return;
			}
			var current = aObjects[index];
			current.mdArea += elem.mdArea;
		}

		private void AddMetaObjectDescription(KmGroup group, KmMetaObject mo, List<KmConstructionDescription> aObjects)
		{
			// An object with a zero count adds no row; otherwise the area is taken from
			// AreaProfiles as it stands, without multiplying by n.
			int n = mo.GetCount(true);
			if (n == 0)
				return;

			KmConstructionDescription element = new KmConstructionDescription();
			element.msElementType = GetElementType(mo);
			element.msSectionType = KmObject.SectionTypeToString(mo.SectionType);
			element.msDesignation = mo.PartNumber;
			element.msGOST = mo.PartDesignation;
			element.mdArea = mo.AreaProfiles;

			AddDescription(aObjects, element);
		}

		private void AddPlateDescription(KmGroup group, KmMetaPlate plate, List<KmConstructionDescription> aObjects)
		{
			int n = plate.GetCount(true);
			if (n == 0)
				return;

			// The section type is a fixed string for plates; designation and standard come from
			// node properties, with "" as the default when a property is absent.
			var prop = plate.PrjNode.ObjectProperties;

			KmConstructionDescription element = new KmConstructionDescription();

			element.msElementType = plate.LocalizedObjTypeName;
			element.msSectionType = "Прокат листовой";

			element.msDesignation = (string)prop.GetValueEx("plateDesignation", "");

			string sGOST = (string)prop.GetValueEx("plateStdStandard", "");
			element.msGOST = sGOST;
			element.mdArea = plate.AreaPlates;

			AddDescription(aObjects, element);
		}

		/// <summary>
		/// Copies the parametric standard part, forces the top view and updates it. The contour
		/// length is divided by 1000, doubled for multi-object sections, then multiplied by
		/// dLenMM/1000 and by iCount. Example: a 400 mm contour, 2000 mm length and count 3 give
		/// 0.4·2·3 = 2.4, or 4.8 when the section is doubled.
		/// </summary>
		private double GetAreaFenceMO (long uidStdPart, KmObject.KmCompositeSectionType sectionType, double dLenMM, int iCount)
		{
			Pelvira.Objects.McParametricObject prmObj = KmMain.ParametricCache.GetCopy(uidStdPart);
			if (null == prmObj)
				return 0;

			if (prmObj.RealView != Pelvira.Objects.McParametricObject.ViewType.Top)
			{
				prmObj.RealView = Pelvira.Objects.McParametricObject.ViewType.Top;
				prmObj.ViewInXY = Pelvira.Objects.McParametricObject.ViewType.Top;
			}

			prmObj.DbEntity.Update();

			Pelvira.Geometry.Polyline3d polyline = null;

			// Each pass overwrites polyline, so only the last contour is used.
			foreach (var item in prmObj.Contours)
			{
				polyline = item.Clone() as Pelvira.Geometry.Polyline3d;
			}

			// The cast to object makes this a plain reference check. The method returns 0 when
			// there are no contours.
			if (null == (object)polyline)
				return 0;

			double dLen_L = polyline.Length / 1000.0;
			
			if (CompositeSection.IsMutiObjectSection(sectionType))
			{
				dLen_L *= 2;
			}

			double dLenM = dLenMM / 1000.0;

			double dAreaOneMO1 = dLen_L * dLenM;

			double dArea = dAreaOneMO1 * iCount;

			return dArea;
		}


		/// <summary>
		/// Both large faces plus the edge strip. Example: L=1000, H=500, T=4 mm give 2·0.5 +
		/// 3·0.004 = 1.012.
		/// </summary>
		private double GetAreaFencePlate(double dL_mm, double dH_mm, double dT_mm)
		{
			double dL = dL_mm / 1000.0;
			double dH = dH_mm / 1000.0;
			double dT = dT_mm / 1000.0;

			double dAreaBig = dL * dH;
			double dPerim = 2 * (dL + dH);

			double dAreaBoth = 2 * dAreaBig; // оба большие торца
			double dAreaTorec = dPerim * dT; // торцы
			double dArea = dAreaBoth + dAreaTorec;

			return dArea;
		}
		/// <summary>
		/// True only for the three part UIDs listed here, which GetPlateType reports as a strip.
		/// </summary>
		private static bool IsPlateLenta(long StdPartUID)
		{
			long uid1 = 4963315818805668955;
			long uid2 = 6174565627799346041;
			long uid3 = 5472037076677164842;

			if (StdPartUID == uid1 ||
				StdPartUID == uid2 ||
				StdPartUID == uid3) return true;

			return false;
		}

		private static string GetPlateType(long StdPartUID, string sGOST)
		{
			// The standard is checked before the UID, so a part matching both gets this type.
			if (sGOST == "ГОСТ 14918-80")
			{
				return "Лист ОЦ";
			}
			if(IsPlateLenta(StdPartUID))
			{
				return "Полоса";
			}
			return "Лист";
		}
		/// <summary>
		/// Only the first bound fence and its first instance describe the fence. Each name category
		/// adds one row and a board adds one more, and every area is multiplied by the count n.
		/// </summary>
		private void AddFenceDescriptionToColoringReportTable(KmGroup group, KmMetaFence fence, List<KmConstructionDescription> aObjects)
		{
			int n = fence.GetCount(true, false);
			if (n == 0)
				return;

			var prop = fence.PrjNode.ObjectProperties;

			var fences = fence.GetBoundFences(true);
			if (fences.Count() < 1)
				return;

			var instances = fences[0].GetInstances(false);
			if (instances.Count() == 0)
				return;

			var v0 = instances[0];
			var asCategory = v0.NameCategory;

			for (int i = 0; i < asCategory.Count(); i++)
			{
				string sKey = asCategory[i];

				KmConstructionDescription elem = new KmConstructionDescription();
				elem.msElementType = fence.LocalizedObjTypeName;

				var element = v0.PropsElements[sKey];
				var sectionType = element.SectionType;
				elem.msSectionType = KmObject.SectionTypeToString(sectionType);
				elem.msDesignation = element.TypeDim;
				elem.msGOST = element.Standard;

				double dLen = element.Len;

				elem.mdArea = GetAreaFenceMO(element.UidStdPart, sectionType, dLen, n);
				 
				AddDescription(aObjects, elem);
			}

			// Board area is the area of a single board times n.
			if (v0.IsBoard)
			{
				KmConstructionDescription elem = new KmConstructionDescription();
				elem.msElementType = fence.LocalizedObjTypeName;
				
				
				long uid = KmFenceInst.GetUIDForStandart(v0.BoardStandard);
				elem.msSectionType = GetPlateType(uid, v0.BoardStandard);
				elem.msDesignation = v0.BoardDimensionType;
				elem.msGOST = v0.BoardStandard;
				double dL = v0.LenBoard_L;
				double dH = v0.Len_Board_H;
				double dT = v0.BoardThickness;

				elem.mdArea = GetAreaFencePlate(dL, dH, dT);
				elem.mdArea *= n;
				AddDescription(aObjects, elem);
			}
		}


		/// <summary>
		/// A new group collects its meta objects, plates and fences, then recurses into subgroups
		/// with multiplier nInsertCount·sub.Count and into assembly occurrences with their
		/// contained count times nInsertCount. Example: the active group gives 1, a subgroup with
		/// Count 2 gives 2, and an occurrence counted 3 inside it gives 6.
		/// </summary>
		protected void AddGroupDescriptions(KmGroup group, int nInsertCount)
		{
			// A group already collected only adds its insert count and passes the extra count on
			// to its nested groups; its parts are not collected again, so each group appears once
			// in the table with a summed multiplier.
			if (maDescriptions.TryGetValue(group.ID.ToString(), out KmGroupObjects desc))
			{
				desc.mnInsertCount += nInsertCount;
				foreach (var sub in group.GetSubGroups())
					AddGroupDescriptions(sub, nInsertCount * sub.Count);
				foreach (var i in group.GetContainingAsmOccs())
					AddGroupDescriptions(i, i.GetCountOfContainingAsmOccs(true, group) * nInsertCount);
				return;
			}
			desc = new KmGroupObjects();
			desc.mnInsertCount = nInsertCount;

			var mos = group.GetContainingMetaObjects();
			foreach (var mo in mos)
			{
				AddMetaObjectDescription(group, mo, desc.maObjects);
			}

			var mps = group.GetContainingMetaPlates();
			foreach (var mp in mps)
			{
				AddPlateDescription(group, mp, desc.maObjects);
			}

			var mfs = group.GetContainingMetaFences();
			foreach (var mf in mfs)
			{
				AddFenceDescriptionToColoringReportTable(group, mf, desc.maObjects);
			}

			// The entry is added before recursing, so if this group is reached again further down
			// it takes the early-return branch.
			maDescriptions.Add(group.ID.ToString(), desc);
			desc.mGroup = group;

			var subs = group.GetSubGroups();
			foreach (var sub in subs)
			{
				AddGroupDescriptions(sub, nInsertCount * sub.Count);
			}

			var ai = group.GetContainingAsmOccs();
			foreach (var i in ai)
			{
				int cnt = i.GetCountOfContainingAsmOccs(true, group);

				AddGroupDescriptions(i, cnt * nInsertCount);
			}
		}

		/// <summary>
		/// Clearing first keeps repeated fills from accumulating. Any exception is swallowed and
		/// reported as false.
		/// </summary>
		public bool InitDescriptions(KmGroup activeGroup)
		{
			try
			{
				maDescriptions.Clear();
				AddGroupDescriptions(activeGroup, 1);
				return true;
			}
			catch { }
			return false;
		}

		/// <summary>Whether the vertical fits of the columns are set here (the section type's column expands) rather than read from the template (they are read from it, as the other version of the table does).</summary>
		private static readonly bool bSetTemplateVerticalFitsEnum = false;

		/// <summary>
		/// Without bUpdate, m_Table is cleared and reloaded from the template, and a missing
		/// template is an error. With bUpdate, the template is loaded into a separate table only to
		/// read borders and fits, and a missing template is tolerated. The layout is header rows,
		/// then one row per description plus a total row, then footer rows.
		/// </summary>
		protected override bool FillCurrentKMDTable(bool bUpdate)
		{
			try
			{
				if (mActiveGroup == null)
					return false;

				McTable templateTable = null;
				if (!bUpdate)
				{
					KmSpecTable.ClearTable(m_Table);
					if (!m_Table.LoadFromBase(mTemplateId))
					{
						KmUtil.DbgErrMsg("Table not found in database");
						return false;
					}
					GetBordersFromTemplate(m_Table);
					templateTable = m_Table;
				}
				else
				{
					McTable table = new McTable();
					if (table.LoadFromBase(mTemplateId))
					{
						GetBordersFromTemplate(table);
						templateTable = table;
					}
				}

				if (!bSetTemplateVerticalFitsEnum)
				{
					if (templateTable != null)
						GetFitsFromTemplate(templateTable);
				}
				else
				{
					int n = templateTable.Columns.Count;

					maVerticalFits = new VerticalFitsEnum[n];
					for (int i = 0; i < n; i++)
					{
						// In this branch only the section type column, index 3, expands
						// vertically.
						if (i == 3)
						{
							maVerticalFits[i] = VerticalFitsEnum.Expand;
						}
						else
						{
							maVerticalFits[i] = VerticalFitsEnum.None;
						}
					}
				}

				if (!InitDescriptions(mActiveGroup))
					return false;

				const int nColumns = 7;

				SetTitleProperty(McKM.Resources.Strings.ConstructionsColoringReport);

				// Расчет количества элементов
				int nElements = 0;
				// Groups without objects add zero rows here, matching the rows skipped in the
				// writing loop below.
				foreach (var glist in maDescriptions.Values)
					nElements += glist.maObjects.Count;

				// Строка ИТОГО
				nElements += 1;

				// Подготовка таблицы
				int nHeaderSize = GetHeaderSize();
				int nFooterSize = GetFooterSize();

				ResizeTable(
					nFooterSize + nHeaderSize + nElements,
					nColumns,
					mnRowHeight);

				// Начальная строка для заполнения
				int nRow = nHeaderSize;
				if (bUpdate)
				{
					ClearCells(nHeaderSize);
				}

				// Unmerges every cell below the header so that merges left from a previous fill
				// cannot overlap the new rows.
				McTable.RectRange rectUnmerge =
					new McTable.RectRange(0, nHeaderSize, m_Table.Columns.Last().ColumnIndex, (m_Table.Rows.Last()).RowIndex);
				m_Table.UnMerge(rectUnmerge);

				// Объекты в группы, группы по алфавиту
				int iGroup = 1;
				double dTotalArea = 0;
				double dArea = 0;
				// Columns are 0 number, 1 group name, 2 element type, 3 section type, 4
				// designation, 5 standard and 6 area.
				foreach (var group in maDescriptions.Values.ToList().OrderBy(e => e.mGroup.Name).ToList())
				{
					// группы в которых нет объектов, не пишем
					if (group.maObjects.Count == 0)
						continue;

					// Columns 0 and 1 span all of the group's rows; for example, 3 objects
					// starting at row 5 merge rows 5 to 7.
					var vMrgGrp = new McTable.RectRange(
						1,
						nRow,
						1,
						nRow + group.maObjects.Count - 1);
					m_Table.Merge(vMrgGrp);

					vMrgGrp = new McTable.RectRange(
						0,
						nRow,
						0,
						nRow + group.maObjects.Count - 1);
					m_Table.Merge(vMrgGrp);

					//запись группы 
					m_Table[nRow, 1].Value = group.mGroup.Name;

					// запись порядкового номера
					m_Table[nRow, 0].Value = iGroup.ToString();
					// Only non-empty groups get a number, so the numbering has no gaps.
					iGroup++;


					foreach (var elem in group.maObjects)
					{
						// элементы центруются по горизонтали и по вертикали
						for (int i = 0; i < nColumns; i++)
						{
							m_Table[nRow, i].VerticalTextAlign = VertTextAlign.Center;
							m_Table[nRow, i].HorizontalTextAlign = HorizTextAlign.Center;
						}
						m_Table[nRow, 2].Value = elem.msElementType;
						m_Table[nRow, 3].Value = elem.msSectionType.ToString();
						m_Table[nRow, 4].Value = elem.msDesignation.ToString();
						m_Table[nRow, 5].Value = elem.msGOST;

						// Each row is rounded after applying the insert count, and the total sums
						// these rounded values. For example, 1.234 × 2 = 2.468 becomes 2.47.
						dArea = Math.Round(elem.mdArea * group.mnInsertCount, mnCountValuesAfterPoint);
						m_Table[nRow, 6].Value = dArea.ToString();
						dTotalArea += dArea;

						nRow++;
					}
				}

				// запись ИТОГО
				McTable.RectRange rectTotal = new McTable.RectRange(0, nRow, 5, nRow);
				m_Table.Merge(rectTotal);

				m_Table[nRow, 0].Value = McKM.Resources.Strings.Tbl_InTotal;
				m_Table[nRow, 0].HorizontalTextAlign = HorizTextAlign.Right;
				m_Table[nRow, 0].VerticalTextAlign = VertTextAlign.Center;

				dTotalArea = Math.Round(dTotalArea, mnCountValuesAfterPoint);

				m_Table[nRow, 6].Value = dTotalArea.ToString();
				return true;
			}
			catch
			{
				// Any exception while filling is logged and reported as false.
				KmUtil.DbgErrMsg("Crash");
			}
			return false;
		}		
	}
}
