/*
 * Builds the elements list specification: it loads a template table from the database, turns model
 * objects into RfElementDescription rows and writes them into the table section by section.
 * FillSpecTable is the entry point. For a context object that is not a KmGroup it builds sections
 * with CreateElementCompositionDescriptions; otherwise it walks the group tree with
 * GetSectionsFromGroups. Each SectionData is then written either in the order of the root group's
 * RfElsSpecSetup sections or, without a setup, in the fixed category order of FillSpecTable_Old,
 * through AddElementsOfCategory. CreateDescriptions maps each supported object type to rows, and
 * the denomination helpers compose profile and plate names. The instance flags m_bShowAsmName and
 * m_bShowGroupName and the static current material standard are refreshed at the start of each
 * fill and read by the later steps.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Text;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using Pelvira.Objects;
using Pelvira.Symbols;
using System.Linq;
using System.Text;

namespace McKM
{
	/// <summary>
	/// Спецификация "Ведомость элементов"
	/// </summary>
	public class RfElementsSpecificationTable: RfSpecificationTable
	{
		/// <summary>
		/// Category names come from localized resources. The same strings are dictionary keys in
		/// SectionData.m_descriptionsMap and heading text in the table, so a category set on a
		/// description must match one of them exactly (or start with Grid) for FillSpecTable_Old to
		/// print it.
		/// </summary>
		public static class SpecCategory
		{
			/// <summary>
			/// Сборочные единицы
			/// Категория для всех элементов с типом элемента RfAsm, а так же категория "Сетки арматурные" (дополняется второй суффикс категории "Сетки арматурные маркаXX")
			/// </summary>
			public static string AssemblyUnits => Resources.Strings.AssemblyUnits;
			/// <summary>
			/// Сетки арматурные
			/// </summary>
			public static string Grids => Resources.Strings.Grids;
			/// <summary>
			/// Сетка арматурная маркаXX
			/// </summary>
			public static string Grid => Resources.Strings.Rf_Grid;
			/// <summary>
			/// Изделия закладные
			/// </summary>
			public static string EmbeddedProducts => Resources.Strings.EmbeddedProducts;
			/// <summary>
			/// Детали
			/// </summary>
			public static string Details => Resources.Strings.Details;
			/// <summary>
			/// Детали крепежные
			/// </summary>
			public static string MountingDetails => Resources.Strings.FasteningDetails;
			/// <summary>
			/// Материалы
			/// Категория для позиций с типом RfMaterial
			/// </summary>
			public static string Materials => Resources.Strings.Materials;
		}

		/// <summary>
		/// Standard part identifiers compared with a plate's StdPartUID: IsPlateLenta tests three
		/// of them, and GetPlateSize tests the TU one to choose the "ПВ" prefix.
		/// </summary>
		private const long PlateUID_TU_36_26_11_5_89 = 5460401543682660961L;
		private const long PlateUID_GOST_8568_77 = 5191166134606157656L;
		private const long PlateUID_GOST_103_76 = 4963315818805668955L;
		private const long PlateUID_GOST_103_2006 = 6174565627799346041L;
		private const long PlateUID_GOST_82_70 = 5472037076677164842L;
		/// <summary>
		/// Plate standard string compared with the plate's "plateStdStandard" property and with a
		/// fence board standard; on a match, plates get square-metre units and a fixed sheet
		/// denomination.
		/// </summary>
		public const string PlateGOST_14918_80 = "ГОСТ 14918-80";
		/// <summary>
		/// Boolean read from a numbered project parameter through RfUtil, with false as the
		/// fallback.
		/// </summary>
		public static bool IsAutoUpdate => RfUtil.GetPMBoolParamOrDefault(30045, false);

		/// <summary>
		/// Overwritten from the root group on every FillSpecTable call; when true, each section
		/// starts with a row holding its name, count and mass.
		/// </summary>
		private bool m_bShowAsmName = true;
		/// <summary>
		/// Истина, если на спецификации надо проставлять строку с названием группы.
		/// </summary>
		private bool m_bShowGroupName = true;

		/// <summary>
		/// Shared by all instances. It starts empty, is replaced only by a non-null parameter value
		/// in RefreshKmCurrentStandardMaterial, and supplies the material standard text for fence
		/// component denominations.
		/// </summary>
		private static string s_sKmCurrentStandardMaterial = "";

		
		/// <summary>
		/// Tells the base class which kind of specification this table produces.
		/// </summary>
		public override RfSpecificationType SpecType => RfSpecificationType.ElementsSpec;

		public RfElementsSpecificationTable()
		{
		}


		/// <summary>
		/// Delegates to the group, which returns the elements specification tables registered under
		/// the given context name.
		/// </summary>
		public override List<McTable> GetTablesFromGroup(KmGroup group, string sCtxName)
		{
			return group.GetRfElementSpecifications(sCtxName);
		}
		/// <summary>
		/// Registers the base-class table m_Table with the group under the context name and returns
		/// the group's success flag.
		/// </summary>
		public override bool BindTableToGroup(KmGroup group, string sCtxName)
		{
			return group.BindRfElementsSpecification(m_Table, sCtxName);
		}

		/// <summary>
		/// One table row before it is written. Because this is a struct, code that changes an item
		/// inside a List reads a copy, edits it and stores it back at the same index, as
		/// SetupCategories, the bolted merge and ApplyAutoPositions do.
		/// </summary>
		public struct RfElementDescription
		{
			/// <summary>
			/// Key for SectionData.m_descriptionsMap and, without a spec setup, the heading text.
			/// SetSection may overwrite it with a section name.
			/// </summary>
			public string m_category;
			/// <summary>
			/// Text appended after the section name; grid rods set it to the grid's part position
			/// so that each grid mark gets its own SectionId.
			/// </summary>
			public string m_sCategorySuffix;
			public string m_position;
			public string m_designation;
			public string m_denomination;
			public string m_annotation;
			/// <summary>
			/// May be fractional (running metres, square metres, material amounts); most branches
			/// round it to two decimals.
			/// </summary>
			public double m_count;
			/// <summary>
			/// Mass of one piece. AddElementsOfCategory prints "-" for values at or below zero,
			/// including the -1 used for square-metre plates.
			/// </summary>
			public double m_mass;
			/// <summary>
			/// First sort key inside a category: 0 by default, 1 for profiles, 2 for plates, 3 for
			/// ordinary bars and 4 for the Claw, Stud and Clamp bar subtypes.
			/// </summary>
			public int m_iSortGroup;
			/// <summary>
			/// Marks rows whose position, designation and annotation cells may be merged in pairs
			/// once all rows of the category are written.
			/// </summary>
			public bool m_bMerge;

			/// <summary>
			/// Set only by the bolted connection branch of CreateDescriptions;
			/// TryGetBoltedConnectionDescr uses its type to pick these rows out for merging.
			/// </summary>
			public object m_srcObj;

			/// <summary>
			/// Looked up in RfElsSpecSetup to choose the output section; a null subtype leaves the
			/// description in the default section.
			/// </summary>
			public RfElementType.RfTypeData m_sSubType;

			/// <summary>
			/// Private so that it can change only through SetSection, which keeps m_category
			/// consistent with the section name.
			/// </summary>
			private RfElsSpecSetup.Section m_section;
			public RfElsSpecSetup.Section Section => m_section;

			/// <summary>
			/// Copies a bar entry's position, designation, denomination and annotation, rounding
			/// count and mass to two decimals. Callers then adjust fields, for example multiplying
			/// m_count by the number of grids or areas.
			/// </summary>
			public static RfElementDescription FromRfBarEntry(RfMetaBarEntry entry, string sCategory)
			{
				return new RfElementDescription()
				{
					m_category = sCategory,
					m_position = entry.m_position,
					m_denomination = entry.GetDenomination(),
					m_designation = entry.m_sDesignation,
					m_annotation = entry.GetAnnotation(),
					m_count = Math.Round(entry.GetCalcAmount(), 2),
					m_mass = Math.Round(entry.GetPartCalcMass(), 2),
					m_iSortGroup = 0,
				};
			}

			/// <summary>
			/// A null section clears m_section but keeps the current category. Otherwise the
			/// category becomes the section name, plus a space and the suffix when one is set: a
			/// section "S" with suffix "5" yields "S 5".
			/// </summary>
			public void SetSection(RfElsSpecSetup.Section value)
			{
				m_section = value;
				if (m_section != null)
				{
					if (!string.IsNullOrEmpty(m_sCategorySuffix))
					{
						m_category = string.Format("{0} {1}", m_section.m_sName, m_sCategorySuffix);
					}
					else
					{
						m_category = m_section.m_sName;
					}
				}
			}

			/// <summary>
			/// Position and count are deliberately not compared, so rows that differ only there
			/// count as the same item and the merge can add their counts. Mass is compared within
			/// the tolerance of Util.FEQ.
			/// </summary>
			public bool SpecEquals(RfElementDescription other)
			{
				if (m_category != other.m_category)
					return false;
				if (m_designation != other.m_designation)
					return false;
				if (m_denomination != other.m_denomination)
					return false;
				if (m_annotation != other.m_annotation)
					return false;

				if (!Util.FEQ(m_mass, other.m_mass))
					return false;

				return true;
			}
		}

		/// <summary>
		/// Holds the rows of one printed section twice: by category string, filled through
		/// AddDecriprion, and by SectionId, rebuilt by SetupCategoriesForElsSpec. Name, Count and
		/// Mass feed the section header row, and m_bAddRow requests a blank row after the section.
		/// </summary>
		public class SectionData
		{
			public readonly Dictionary<string, List<RfElementDescription>> m_descriptionsMap = new Dictionary<string, List<RfElementDescription>>();

			/// <summary>
			/// Only valid after SetupCategoriesForElsSpec; it is cleared and rebuilt on each call.
			/// </summary>
			public readonly Dictionary<SectionId, List<RfElementDescription>> m_sectionDescriptionsMap = new Dictionary<SectionId, List<RfElementDescription>>();

			/// <summary>
			/// When true, FillSpecTable adds an empty row after this section's elements if the
			/// table can provide one.
			/// </summary>
			public bool m_bAddRow;

			public virtual string Name { get; set; }
			public virtual int Count { get; set; }
			public virtual double Mass { get; set; }

			/// <summary>
			/// A null collection is ignored; every item is routed through AddDecriprion by its
			/// category.
			/// </summary>
			public void AddDecriprions(ICollection<RfElementDescription> descs)
			{
				if (descs == null)
					return;
				foreach (var desc in descs)
				{
					AddDecriprion(desc);
				}
			}

			/// <summary>
			/// Merges within each category list separately, so bolted rows from different
			/// categories are never combined.
			/// </summary>
			public void MergeBoltedConnectionComponents()
			{
				foreach (var pair in m_descriptionsMap)
				{
					MergeBoltedConnectionComponents(pair.Value);
				}
			}

			/// <summary>
			/// Repeatedly removes the first bolted-connection row from the list and folds it into a
			/// separate list until none remain, then renumbers the folded rows and appends them at
			/// the end. Example: bolt M, count 4; nut N, count 4; bolt M, count 2 become bolt M
			/// count 6 at position "1" and nut N count 4 at position "2".
			/// </summary>
			public static void MergeBoltedConnectionComponents(List<RfElementDescription> descrList)
			{
				List<RfElementDescription> objsDescriptions = null;
				bool bFind = false;

				do
				{
					RfElementDescription tmpDescr;
					bFind = TryGetBoltedConnectionDescr(descrList, out tmpDescr);
					if (bFind)
						TrtMerdgeBoltedConnections(ref objsDescriptions, tmpDescr);
				} while (bFind);

				// Null means no bolted row was found, and the list is left as it was.
				if (objsDescriptions != null)
				{
					for (int i = 0; i < objsDescriptions.Count; i++)
					{
						var descr = objsDescriptions[i];
						// Source positions are discarded; merged rows get 1, 2, 3… in the order
						// they were first met.
						descr.m_position = (i+1).ToString();
						objsDescriptions[i] = descr;
					}
					descrList.AddRange(objsDescriptions);
				}
			}

			/// <summary>
			/// Creates the list on first use through the ref parameter. The new count is added to
			/// every equal entry; when none is equal the row is appended.
			/// </summary>
			private static void TrtMerdgeBoltedConnections(ref List<RfElementDescription> descriptions, RfElementDescription newDescr)
			{
				if (descriptions == null)
					descriptions = new List<RfElementDescription>();

				bool bFind = false;
				for (int i = 0; i < descriptions.Count; i++)
				{
					var descr = descriptions[i];
					if (descr.SpecEquals(newDescr))
					{
						descr.m_count += newDescr.m_count;
						descriptions[i] = descr;
						bFind = true;
					}
				}

				if (!bFind)
					descriptions.Add(newDescr);
			}

			/// <summary>
			/// Returns the first row whose source is a bolted connection and removes it from the
			/// list. The index is tracked during the foreach and the removal happens after the
			/// loop, because a List cannot be changed while it is enumerated.
			/// </summary>
			private static bool TryGetBoltedConnectionDescr(List<RfElementDescription> descriptions, out RfElementDescription resDescr)
			{
				int iPos = -1;
				// Default value returned through out when no bolted row exists.
				resDescr = new RfElementDescription();
				bool bFind = false;
				foreach (var descr in descriptions)
				{
					iPos++;
					if (descr.m_srcObj is KmMetaBoltedConnection)
					{
						resDescr = descr;
						bFind = true;
						break;
					}
				}
				
				if (!bFind)
					return false;

				descriptions.RemoveAt(iPos);
				return true;
			}

			/// <summary>
			/// Rows are grouped by exact m_category; a new list is created the first time a
			/// category appears. A null category makes the Dictionary throw.
			/// </summary>
			public void AddDecriprion(RfElementDescription desc)
			{
				List<RfElementDescription> descriptions;
				if (!m_descriptionsMap.TryGetValue(desc.m_category, out descriptions))
				{
					descriptions = new List<RfElementDescription>();
					m_descriptionsMap.Add(desc.m_category, descriptions);
				}
				descriptions.Add(desc);
			}

			/// <summary>
			/// Returns false for a null setup or an empty list and changes nothing then. Otherwise
			/// it assigns a section to each description that has a subtype and writes the changed
			/// struct back into the list.
			/// </summary>
			public static bool SetupCategories(RfElsSpecSetup specSetup, List<RfElementDescription> descriptionsList)
			{
				if (specSetup == null)
					return false;

				if (descriptionsList == null || descriptionsList.Count == 0)
					return false;

				for (int i = 0; i < descriptionsList.Count; i++)
				{
					var descr = descriptionsList[i];

					// Without a subtype no section can be looked up; the row later lands in the
					// default section.
					if (descr.m_sSubType == null)
						continue;// подтип элемента

					// GetSection may return null, in which case SetSection keeps the existing
					// category.
					descr.SetSection(specSetup.GetSection(descr.m_sSubType));
					descriptionsList[i] = descr;
				}

				return true;
			}

			/// <summary>
			/// Works on copies: the flattened list holds struct copies, so sections and categories
			/// set here appear only in m_sectionDescriptionsMap, and m_descriptionsMap keeps the
			/// original categories.
			/// </summary>
			public bool SetupCategoriesForElsSpec(RfElsSpecSetup specSetup)
			{
				if (specSetup == null)
					return false;

				var descList = new List<RfElementDescription>();
				foreach (var cat in m_descriptionsMap)
				{
					descList.AddRange(cat.Value);
				}

				SetupCategories(specSetup, descList);

				// Cleared first so that calling this again does not duplicate rows.
				m_sectionDescriptionsMap.Clear();
				foreach (var desc in descList)
				{
					SectionId sectionId;

					// Rows without a section go to the default section, named like Details, with
					// order -1.
					if (desc.Section == null)
					{
						sectionId = SectionId.GetDefaultSection();
					}
					else
					{
						// The suffix is part of the key, so rods of grids with different part
						// positions form separate sections even when they share one setup section.
						sectionId = new SectionId(desc.Section, desc.m_sCategorySuffix);
					}

					List<RfElementDescription> itemsList;
					if(!m_sectionDescriptionsMap.TryGetValue(sectionId, out itemsList))
					{
						itemsList = new List<RfElementDescription>();
						m_sectionDescriptionsMap.Add(sectionId, itemsList);
					}
					itemsList.Add(desc);
				}
				return true;
			}
		}

		/// <summary>
		/// Key of an output section. Equality and hashing use the name, suffix and section id;
		/// m_iOrder is used only when FillSpecTable sorts the keys.
		/// </summary>
		public struct SectionId: IEquatable<SectionId>
		{
			public string m_sName;
			public string m_sSuffix;
			public string m_sSectionId;
			public int m_iOrder;

			/// <summary>
			/// Text used as the section heading and as a sort key: the name, followed by a space
			/// and the suffix when the suffix is not empty.
			/// </summary>
			public string FullName
			{
				get
				{
					if (!string.IsNullOrEmpty(m_sSuffix))
					{
						return string.Format("{0} {1}", m_sName, m_sSuffix);
					}
					return m_sName;
				}
			}

			/// <summary>
			/// Copies name, id and order from the setup section; sect must not be null.
			/// </summary>
			public SectionId(RfElsSpecSetup.Section sect, string suffix)
			{
				m_sName = sect.m_sName;
				m_sSuffix = suffix;
				m_sSectionId = sect.SecID;
				m_iOrder = sect.Order;
			}

			/// <summary>
			/// Hashes the concatenation of name, non-empty suffix and id, which is consistent with
			/// Equals comparing those three fields.
			/// </summary>
			public override int GetHashCode()
			{
				string str = m_sName;
				if (!string.IsNullOrEmpty(m_sSuffix))
				{
					str += m_sSuffix;
				}
				str += m_sSectionId;
				return str.GetHashCode();
			}

			/// <summary>
			/// Plain string comparisons; m_iOrder is not compared.
			/// </summary>
			public bool Equals(SectionId other)
			{
				if (other.m_sName != m_sName)
					return false;
				if (other.m_sSectionId != m_sSectionId)
					return false;
				if (other.m_sSuffix != m_sSuffix)
					return false;
				return true;
			}

			/// <summary>
			/// Fallback key for rows without a setup section. The order -1 sorts it ahead of
			/// sections with a larger Order, and the id is the literal text "null".
			/// </summary>
			public static SectionId GetDefaultSection()
			{
				return new SectionId()
				{
					m_iOrder = -1,
					m_sName = SpecCategory.Details,
					m_sSuffix = "",
					m_sSectionId = "null"
				};
			}
		}

		/// <summary>
		/// Section bound to a KmGroup. Name, Count and Mass are read from the group on every
		/// access, and their setters do nothing, so assigning them has no effect.
		/// </summary>
		public class GroupSectionData:SectionData
		{
			public readonly KmGroup m_group;

			public override string Name { get { return m_group.Name; } set { } }
			public override int Count { get { return m_group.Count; } set { } }
			/// <summary>
			/// Recomputed on each read by CalculateMass(true); FillSpecTable reads it only when the
			/// group count is not zero.
			/// </summary>
			public override double Mass { get { return m_group.CalculateMass(true); } set { } }

			public GroupSectionData(KmGroup group) : base()
			{
				m_group = group;
			}
		}

		/// <summary>
		/// Database id of the template table, used when the numbered parameter is missing or zero.
		/// </summary>
		public const long TEMPLATE_DB_ID = 4849839538006020200L;

		/// <summary>
		/// Returns e_Fail when there is no table or root group, when the template cannot be loaded,
		/// or when the template has fewer than five columns or no rows. Otherwise it writes every
		/// section from the header downwards and returns s_Ok.
		/// </summary>
		protected override hresult FillSpecTable(KmGroup rootGroup, object ctxObject)
		{
			if (m_Table == null)
				return hresult.e_Fail;
			if (rootGroup == null)
				return hresult.e_Fail;

			// The table is cleared before the template is loaded into it.
			ClearTable(m_Table);
			// A zero from the parameter is mapped back to the built-in id as well.
			long dbIdOfTemplateTable = RfUtil.GetPMInt64ParamOrDefault(30003, TEMPLATE_DB_ID);
			if (dbIdOfTemplateTable == 0)
				dbIdOfTemplateTable = TEMPLATE_DB_ID;
			if (!m_Table.LoadFromBase(dbIdOfTemplateTable))
				return hresult.e_Fail; // не загружена таблица
			if (m_Table.Columns.Count < 5)
				return hresult.e_Fail; // шаблонная таблица неправильная
			if (m_Table.Rows.Count < 1)
				return hresult.e_Fail; // шаблонная таблица неправильная

			// These flags are read later by the header code and by AddElementsOfCategory, so they
			// must be set before any row is written.
			m_bShowAsmName = rootGroup.ShowAssemblyNameInSpec;
			m_bShowGroupName = rootGroup.ShowGroupNameInSpec;

			// Must run before the descriptions are built, because the fence branches read the
			// static material standard.
			RefreshKmCurrentStandardMaterial();

			List<SectionData> sections = null;
			// A non-group context object yields its component composition; only fences produce a
			// section there, so other objects leave only the header. A null object or a group uses
			// the whole group tree.
			if (ctxObject != null && (!(ctxObject is KmGroup)))
			{
				sections = CreateElementCompositionDescriptions(ctxObject, rootGroup.ShowAllObjsPosNum);
			}
			else
			{
				var groupSections = GetSectionsFromGroups(rootGroup);
				sections = new List<SectionData>();
				sections.AddRange(groupSections);
			}

			// Index of the first data row; it acts as a running cursor through all sections.
			var iFirstDataRow = GetHeaderSize();

			// Without a setup the fixed category order of FillSpecTable_Old is used.
			var specSetup = rootGroup.RfElsSpecData;

			foreach (var sect in sections)
			{
				if (m_bShowAsmName)
				{
					// If no row can be obtained, continue skips this whole section, its elements
					// included.
					if (!AddOrGetDataRow(iFirstDataRow))
						continue;
					// When the host configuration flag tested here is set, the name is written as
					// a plain value; otherwise as underlined text.
					if ((McContext.ConfigurationID & Pelvira.ConfigurationID.AutoCAD) != 0)
					{
						m_Table[iFirstDataRow, 2].Value = sect.Name;
					}
					else
					{
						m_Table[iFirstDataRow, 2].SetUnderlineText(sect.Name);
					}
					m_Table[iFirstDataRow, 2].HorizontalTextAlign = HorizTextAlign.Center;

					var count = sect.Count;
					// A zero count leaves the count and mass cells empty. Mass is printed only
					// when it is above zero after rounding to two decimals, so 0.004 stays blank.
					if (count != 0)
					{
						m_Table[iFirstDataRow, 3].Value = count.ToString();
						var mass = sect.Mass;
						mass = Math.Round(mass, 2);
						if (Util.FGT(mass, 0.0))
						{
							m_Table[iFirstDataRow, 4].Value = mass.ToString();
							m_Table[iFirstDataRow, 4].HorizontalTextAlign = HorizTextAlign.Center;
						}
					}

					iFirstDataRow++;
				}

				// With a setup, the rows are regrouped by SectionId before writing.
				if (specSetup != null)
				{
					sect.SetupCategoriesForElsSpec(specSetup);

					// Keys are ordered by section order, then by heading length, then by heading
					// text, so "Grid 9" comes before "Grid 10". ToArray takes a snapshot before
					// the map is read.
					foreach (var key in sect.m_sectionDescriptionsMap.Keys.OrderBy(x => x.m_iOrder).ThenBy(x=>x.FullName.Length).ThenBy(x=>x.FullName).ToArray())
					{
						var elems = sect.m_sectionDescriptionsMap[key];
						AddElementsOfCategory(key.FullName, ref iFirstDataRow, elems);
					}
				}
				else
				{
					FillSpecTable_Old(sect, ref iFirstDataRow);
				}

				// Blank separator row requested by GetSectionsFromGroups for the end of a nested
				// block.
				if (sect.m_bAddRow)
				{
					if (AddOrGetDataRow(iFirstDataRow))
					{
						iFirstDataRow++;
					}
				}
			}

			// Called with the row just after the last written one, then the title is set.
			DeleteDataRows(iFirstDataRow);

			UpdateTitleCell(rootGroup);

			return hresult.s_Ok;
		}

		/// <summary>
		/// Fixed category order: assembly units, grids, every Grid-prefixed rod category sorted by
		/// length and then text, embedded products, details, mounting details and materials. A
		/// category not among these is not written.
		/// </summary>
		private void FillSpecTable_Old(SectionData gsd, ref int iRow)
		{
			// Rod categories are "Grid" plus the grid position, so the length-then-text order puts
			// position 9 before 10.
			var sortedKeys = (from k in gsd.m_descriptionsMap.Keys
							 where k.StartsWith(SpecCategory.Grid)
							 orderby k.Length, k
							 select k).ToArray();

			// добавили категорию "Сборочные единицы"
			AddElementsOfCategory(SpecCategory.AssemblyUnits, ref iRow, gsd.m_descriptionsMap);
			// добавили категорию "Сетки"
			AddElementsOfCategory(SpecCategory.Grids, ref iRow, gsd.m_descriptionsMap);

			foreach (var key in sortedKeys)
			{
				AddElementsOfCategory(key, ref iRow, gsd.m_descriptionsMap);
			}

			AddElementsOfCategory(SpecCategory.EmbeddedProducts, ref iRow, gsd.m_descriptionsMap);
			AddElementsOfCategory(SpecCategory.Details, ref iRow, gsd.m_descriptionsMap);
			AddElementsOfCategory(SpecCategory.MountingDetails, ref iRow, gsd.m_descriptionsMap);
			AddElementsOfCategory(SpecCategory.Materials, ref iRow, gsd.m_descriptionsMap);
		}

		/// <summary>
		/// Produces the sections in depth-first order. Each pass takes the first section whose
		/// group has not been processed and inserts that group's plain subgroups right after it.
		/// Example: root R with subgroups A and B, where A has C, gives [R, A, B] and then [R, A,
		/// C, B]. Assembly-type subgroups become rows of their parent, and a second pass fills
		/// every section with its own objects.
		/// </summary>
		private List<GroupSectionData> GetSectionsFromGroups(KmGroup rootGroup)
		{
			var sections = new List<GroupSectionData>();
			sections.Add(new GroupSectionData(rootGroup));

			// Groups already expanded; HashSet.Add returns false for them, so each group is
			// expanded once.
			var appendedGroups = new HashSet<KmGroup>();
			do
			{
				GroupSectionData currSection = null;
				int iCurrSectionIndex = -1;
				for (int i = 0; i < sections.Count; i++)
				{
					if (appendedGroups.Add(sections[i].m_group))
					{
						currSection = sections[i];
						iCurrSectionIndex = i;
						break;
					}
				}

				// No unprocessed section is left, so the tree walk ends.
				if (currSection == null)
					break;

				// Insert position just after the current section, moved forward after each insert
				// so that subgroups keep their original order.
				iCurrSectionIndex++;

				// Собираем данные о подгруппах
				var subGroups = currSection.m_group.GetSubGroups();
				var newSectionsFromCurrentGroup = new List<GroupSectionData>();
				for (int iSubGroup = 0; iSubGroup < subGroups.Count; iSubGroup++)
				{
					// Если нет признака "В групповую спецификацию" - этой группы нет в спецификации.
					// Значит и её подгрупп нет.
					if (!subGroups[iSubGroup].IncludeInSpecification)
						continue;
					// An assembly-type subgroup is not a section; CreateDescriptions turns it into
					// a single embedded products row of the parent, or nothing when its count is
					// zero.
					if (subGroups[iSubGroup].RfAssemblyType != RfAssemblyTypes.None)
					{
						// Это сборочная единица - до конечного объекта
						var descriptions = CreateDescriptions(subGroups[iSubGroup], KmGroup.AsmPosForObjects.None);
						currSection.AddDecriprions(descriptions);
					}
					else
					{
						var subGroupSection = new GroupSectionData(subGroups[iSubGroup]);

						// Subgroups request a blank row by default; the block below may move or
						// clear it.
						subGroupSection.m_bAddRow = true;

						sections.Insert(iCurrSectionIndex, subGroupSection);
						newSectionsFromCurrentGroup.Add(subGroupSection);
						iCurrSectionIndex++;
					}
				}

				// An exception while reading assembly occurrences is logged, and the section keeps
				// the rows it already has.
				try
				{
					var assemblyOccs = currSection.m_group.GetContainingAsmOccs();
					foreach (var asmOcc in assemblyOccs)
					{
						// количество вхождений - только для тех вхождений, которые лежат непосредственно в группе "group",
						// а не во вложенных в нее КмГруппе или КмВхождении.
						var count = asmOcc.GetCountOfContainingAsmOccs(true, currSection.m_group);
						// Occurrences not lying directly in this group are counted as zero and
						// skipped.
						if (count == 0)
							continue;

						var desc = new RfElementDescription()
						{
							m_category = SpecCategory.AssemblyUnits,
							m_position = asmOcc.Position,
							m_designation = asmOcc.Designation,
							m_denomination = asmOcc.Name,
							m_count = count,
							m_mass = Math.Round(asmOcc.CalculateMass(true), 2),
						};

						currSection.AddDecriprion(desc);
					}
				}
				catch (Exception ex)
				{
					KmUtil.DbgErrMsg(ex.ToString());
				}

				// новые добавленные разделы
				if (newSectionsFromCurrentGroup.Count > 0)
				{
					// If the parent requested a blank row, it is moved to the last new subsection
					// so that the blank row follows the whole nested block. If the parent had
					// none, as the root has, the last subsection loses its own.
					if (currSection.m_bAddRow)
					{
						currSection.m_bAddRow = false;
						newSectionsFromCurrentGroup.Last().m_bAddRow = true;
					}
					else
					{
						newSectionsFromCurrentGroup.Last().m_bAddRow = false;
					}
				}
			} while (true);

			// Пробегаем по всем добавленным разделам и получаем информацию о позициях
			foreach (var currSection in sections)
			{
				// Second pass: rows for each group's reinforcement objects and metal objects,
				// built with the group's position mode, then bolted-connection parts merged inside
				// each category.
				var contentObjects = new List<object>();
				var rfContent = currSection.m_group.GetContainedRfMetaObjects();
				contentObjects.AddRange(rfContent);
				var kmContent = currSection.m_group.GetContainingAllKmMetaObjects();
				contentObjects.AddRange(kmContent);

				foreach (var obj in contentObjects)
				{
					var descriptions = CreateDescriptions(obj, currSection.m_group.ShowAsmPosForObjects);
					currSection.AddDecriprions(descriptions);
				}

				currSection.MergeBoltedConnectionComponents();
			}

			return sections;
		}


		/// <summary>
		/// A null root leaves the title untouched; otherwise cell (1, 0) of the template gets the
		/// group's elements specification name.
		/// </summary>
		public override void UpdateTitleCell(KmGroup rootGroup)
		{
			if (rootGroup == null)
				return;

			m_Table[1, 0].Value = rootGroup.ElementsSpecName;
		}

		/// <summary>
		/// Returns false when the category is absent from the map, so missing categories write
		/// nothing.
		/// </summary>
		bool AddElementsOfCategory(string category, ref int iRow, Dictionary<string, List<RfElementDescription>> descriptionsMap)
		{
			List<RfElementDescription> elemsList;
			if (!descriptionsMap.TryGetValue(category, out elemsList))
				return false;

			return AddElementsOfCategory(category, ref iRow, elemsList);
		}

		/// <summary>
		/// Writes an optional heading row and then one row per element: position, designation,
		/// denomination, count, mass and annotation in columns 0 to 5. It returns false as soon as
		/// the table cannot supply a row, leaving the rest unwritten.
		/// </summary>
		private bool AddElementsOfCategory(string category, ref int iRow, List<RfElementDescription> elemsList)
		{
			if (elemsList == null || elemsList.Count == 0)
				return false;

			// Runs before sorting because the sort uses positions; it edits the caller's list in
			// place.
			ApplyAutoPositions(elemsList);

			// elemsList now refers to a new sorted list, so the caller's list keeps its order.
			// Sorting by length before text puts "2" ahead of "10".
			elemsList = elemsList.OrderBy(e => e.m_iSortGroup).ThenBy(e => e.m_position.Length).ThenBy(e => e.m_position).ToList();

			if (m_bShowGroupName)
			{
				// add category string ("Категория")
				if (!AddOrGetDataRow(iRow))
					return false; // таблица переполнена
				// Same host configuration switch as the section header: a plain value or
				// underlined text.
				if ((McContext.ConfigurationID & Pelvira.ConfigurationID.AutoCAD) != 0)
				{
					m_Table[iRow, 2].Value = category;
				}
				else
				{
					m_Table[iRow, 2].SetUnderlineText(category);
				}
				m_Table[iRow, 2].HorizontalTextAlign = HorizTextAlign.Center;
				iRow++;
			}
			// Rows of merge-flagged elements, recorded in written order.
			List<int> sameCells = new List<int>();

			for (int i = 0; i < elemsList.Count; i++)
			{
				var elem = elemsList[i];
				if (!AddOrGetDataRow(iRow))
					return false; // таблица переполнена

				// Only rows from the custom grid branch of CreateDescriptions carry this flag.
				if (elem.m_bMerge)
				{
					sameCells.Add(iRow);
				}

				m_Table[iRow, 0].Value = elem.m_position;
				m_Table[iRow, 1].Value = elem.m_designation;
				m_Table[iRow, 1].HorzFits = HorizontalFitsEnum.Shrink;

				m_Table[iRow, 2].Value = elem.m_denomination;
				m_Table[iRow, 2].HorizontalTextAlign = HorizTextAlign.Left;

				m_Table[iRow, 3].Value = elem.m_count.ToString();

				// Zero, negative and the -1 square-metre marker all print as a dash in a
				// string-format cell.
				if (Util.FLE(elem.m_mass, 0.0))
				{
					m_Table[iRow, 4].Type = CellFormatEnum.String;
					m_Table[iRow, 4].Value = "-";
				}
				else
				{
					m_Table[iRow, 4].Precision = CellPrecisionEnum.Auto;
					m_Table[iRow, 4].Value = elem.m_mass.ToString();
				}

				m_Table[iRow, 5].Value = elem.m_annotation;

				// The denomination keeps one line width and grows vertically; the annotation wraps
				// and shrinks.
				var cDenom = m_Table[iRow, 2];
				cDenom.HorzFits = HorizontalFitsEnum.Shrink;
				cDenom.VertFits = VerticalFitsEnum.AddRows;

				var cAnn = m_Table[iRow, 5];
				cAnn.HorzFits = HorizontalFitsEnum.Wrap;
				cAnn.VertFits = VerticalFitsEnum.Shrink;
				cAnn.HorizontalTextAlign = HorizTextAlign.Center;

				iRow++;

			}
			// Only position, designation and annotation are merged; denomination, count and mass
			// stay per row.
			var colsToMerge = new int[] { 0, 1, 5 };
			// Merge rows are paired in order (1st with 2nd, 3rd with 4th); an odd last row stays
			// unpaired. Within a pair, a cell is merged only when both cells hold the same value.
			for (int j = 1; j < sameCells.Count; j += 2)
			{
				int row1 = sameCells[j - 1];
				int row2 = sameCells[j];
				for (int colIdx = 0; colIdx < colsToMerge.Length; colIdx++)
				{
					int column = colsToMerge[colIdx];
					Cell cell1 = m_Table[row1, column];
					Cell cell2 = m_Table[row2, column];
					if (cell1.Value == cell2.Value)
					{
						m_Table.Merge(cell1, cell2);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Прроставляет номера элементам, у которых нет номера позиции детали (например кв. пластинам)
		/// </summary>
		/// <param name="elemsList"></param>
		private static void ApplyAutoPositions(List<RfElementDescription> elemsList)
		{
			// Only descriptions with an empty or null position are numbered.
			if (!elemsList.Any(e => string.IsNullOrEmpty(e.m_position)))
				return;

			// ищем максимум
			int maxPos = 0;
			// Sort group of the element holding the highest numeric position, given to the
			// numbered rows so that they sort next to it. If no position parses as an integer,
			// numbering starts at 1 with sort group 0.
			int iCatOrder = 0;
			foreach (var e in elemsList)
			{
				int res;
				// Non-numeric positions are ignored. Example: "1", "3", "A" and "" give a maximum
				// of 3, and the empty one becomes "4".
				if (int.TryParse(e.m_position, out res))
				{
					if (res > maxPos)
					{
						maxPos = res;
						iCatOrder = e.m_iSortGroup;
					}
				}
			}

			for (int i = 0; i < elemsList.Count; i++)
			{
				var elem = elemsList[i];

				if (string.IsNullOrEmpty(elem.m_position))
				{
					maxPos++;
					elem.m_position = maxPos.ToString();
					elem.m_iSortGroup = iCatOrder;
					elemsList[i] = elem;
				}
			}
		}

		public static void RefreshKmCurrentStandardMaterial()
		{
			// Запоминаем текущий сортамент материала пользователя
			var sCurrentStandMaterial = McParamManager.GetStringParam(22001);
			// A null parameter value keeps the previously stored standard.
			if (sCurrentStandMaterial != null)
			{
				s_sKmCurrentStandardMaterial = sCurrentStandMaterial;
			}
		}

		/// <summary>
		/// Возвращает описания элементов, которые соответствуют RfMetaObject.
		/// Например, для RfMetaGrid - это позиции марки и позиции стержней.
		/// Для RfMetaArea - это набор позиций, но может быть единственные позиции стержней.
		/// Для RfMetaBar - заполняет свойства RfElementDescription МОДУЛЯМИ.
		/// Для RfMetaParametric - Если не материал - возвращает количество и массу, как построено,
		/// Если материал - количество и массу геометрии
		/// </summary>
		/// <param name="metaObj"></param>
		/// <returns></returns>
		public static List<RfElementDescription> CreateDescriptions(object metaObj, KmGroup.AsmPosForObjects asmPosition)
		{
			// Dispatches on the runtime type of the object. Each branch returns nothing for a zero
			// count, and an unrecognised type also yields an empty list.
			var res = new List<RfElementDescription>();
			if (metaObj == null)
				return res;

			if (metaObj is RfMetaBar)
			{
				var bar = (RfMetaBar)metaObj;

				// Bars whose calculated amount is zero or negative produce no row.
				if (Util.FLE(bar.GetCalcAmount(true), 0.0))
					return res;

				// заполняет свойства RfElementDescription МОДУЛЯМИ
				var descr = new RfElementDescription();

				descr.m_category = SpecCategory.Details;
				bar.TryGetSubType(out descr.m_sSubType);

				// Claw, Stud and Clamp bars sort after other bars because of their higher sort
				// group.
				var subType = bar.SubTypeID;
				if (subType == "Claw" || subType == "Stud" || subType == "Clamp")
				{
					// Закладные детали
					descr.m_iSortGroup = 4;
				}
				else
				{
					// Отдельные стержни
					descr.m_iSortGroup = 3;
				}

				// With AllObjects the assembly position is shown, otherwise the part position.
				descr.m_position = (asmPosition == KmGroup.AsmPosForObjects.AllObjects) ? bar.AsmPosition.ToString() : bar.PartPosition;
				descr.m_designation = bar.GetDesignationForSpecification();
				descr.m_denomination = bar.GetDenomination();
				descr.m_annotation = bar.GetAnnotation();
				descr.m_count = Math.Round(bar.GetCalcAmount(true), 2);
				var mass = RfUtil.RoundToMaxDecimals(bar.GetPartCalcMass(), 2, 4);
				descr.m_mass = mass;

				res.Add(descr);
			}
			else if (metaObj is RfMetaGrid)
			{
				var asGrid = (RfMetaGrid)metaObj;

				// A grid with no instances produces no rows at all, not even rod rows.
				var geometryAmount = asGrid.GetCount(true);
				if (geometryAmount == 0)
					return res;

				List<RfMetaBarEntry> barsEntries = null;
				List<RfMetaBarEntry> gridRods = null;
				// barsEntries are the grid's own bar entries; gridRods are listed afterwards under
				// a separate category per grid mark.
				asGrid.GetRfBarEntries(true, true, out barsEntries, out gridRods);

				var strPos = asGrid.PartPosition;

				RfElementType.RfTypeData subType;
				asGrid.TryGetSubType(out subType);

				// With no bar entries the grid itself gets no row, but its rods are still listed.
				if (barsEntries.Count > 0)
				{
					// Если сетка может быть разрезанной, и что самое главное - сетку можно было перепланировать.
					// В этом случае надо возвращать несколько позиций для спецификации, чтобы 
					// посчитать стержни, не вошедшие в сетки.
					var canBeCut = (asGrid.GridType == RfGridType.Custom);
					// Cuttable custom grids counted by running metres are listed bar by bar
					// instead of as one grid row.
					if ((asGrid.CalcMode == RfCalculationMode.ByRunningMeters) && canBeCut)
					{
						var gridMass = asGrid.GetPartMass(true);

						foreach (var barEntry in barsEntries)
						{
							var newDescr = RfElementDescription.FromRfBarEntry(barEntry, SpecCategory.Grids);
							newDescr.m_position = strPos;
							newDescr.m_sSubType = subType;

							// setup specific properties
							newDescr.m_designation = McKM.Resources.Strings.Cust_production;
							// Each bar's count is scaled by the number of grids, and the
							// annotation shows their total mass: 12.5 kg and 3 grids give "37.5
							// кг".
							newDescr.m_count *= geometryAmount;
							newDescr.m_annotation = string.Format("{0} кг", Math.Round(gridMass * geometryAmount, 2));
							// All these rows share the grid position, so the merge in
							// AddElementsOfCategory can join their equal cells.
							newDescr.m_bMerge = true;

							res.Add(newDescr);
						}

					}
					else
					{
						var descr = new RfElementDescription();

						descr.m_category = SpecCategory.Grids;
						descr.m_sSubType = subType;
						descr.m_position = strPos;
						descr.m_designation = asGrid.GetDesignationForSpecification();
						descr.m_denomination = asGrid.GetDenomination();
						descr.m_annotation = asGrid.GetAnnotation();
						// A custom grid without a user count is counted as uncut grids; otherwise
						// the geometry count is used.
						if (canBeCut && !asGrid.HasCustomCount)
						{
							descr.m_count = asGrid.GetUncutGridsCount(true);
						}
						else
						{
							descr.m_count = geometryAmount;
						}

						var mass = RfUtil.RoundToMaxDecimals(asGrid.GetPartMass(true), 2, 4);
						descr.m_mass = mass;

						res.Add(descr);
					}
				}

				// add rows for the grid rods
				foreach (var barEntry in gridRods)
				{
					// Category "Grid <position>" with the position also kept as suffix, so each
					// grid mark gets its own heading in both layouts.
					var newDescr = RfElementDescription.FromRfBarEntry(barEntry, string.Format("{0} {1}", RfElementsSpecificationTable.SpecCategory.Grid, asGrid.PartPosition));
					newDescr.m_sCategorySuffix = asGrid.PartPosition;
					asGrid.Project.TryGetSubTypeForRfObject("Grid", "GridRod", out newDescr.m_sSubType);

					res.Add(newDescr);
				}
			}
			else if (metaObj is RfMetaArea)
			{
				var area = (RfMetaArea)metaObj;

				var objectCount = area.GetCount(true);
				if (objectCount == 0)
					return res;

				RfElementType.RfTypeData subType;
				area.TryGetSubType(out subType);

				// A set of rods gives one details row per bar, multiplied by the number of areas;
				// otherwise the area becomes one assembly unit row.
				if (area.IsSetOfRods)
				{
					var bars = area.GetRfBarEntriesWPositions();
					foreach (var b in bars)
					{
						var descr = RfElementDescription.FromRfBarEntry(b, SpecCategory.Details);
						descr.m_count *= objectCount;
						descr.m_sSubType = subType;

						res.Add(descr);
					}
				}
				else
				{
					var descr = new RfElementDescription();
					descr.m_category = SpecCategory.AssemblyUnits;
					descr.m_sSubType = subType;
					descr.m_position = area.PartPosition;
					descr.m_designation = area.GetDesignation();
					descr.m_denomination = area.GetDenomination();
					descr.m_annotation = area.GetAnnotation();
					descr.m_count = objectCount;
					var mass = area.GetPartMass(true);
					descr.m_mass = RfUtil.RoundToMaxDecimals(mass, 2, 4);

					res.Add(descr);
				}
			}
			else if (metaObj is RfMetaParametric)
			{
				var item = (RfMetaParametric)metaObj;
				// A zero count returns no row even for materials, whose own amount is used as the
				// count.
				var count = item.GetCount(true);
				if (count == 0)
					return res;

				string strPosition;
				double dCount;

				// Materials are counted by amount with a one-space position, so they get no auto
				// position and share the same position text.
				if (item.IsMaterial)
				{
					dCount = item.GetAmount(true);
					strPosition = " ";
				}
				else
				{
					dCount = count;
					strPosition = (asmPosition == KmGroup.AsmPosForObjects.AllObjects) ? item.AsmPosition.ToString() : item.PartPosition;
				}

				var descr = new RfElementDescription();

				// define appropriate category
				switch (item.BaseTypeID)
				{
					// BaseTypeID decides the category: Element is an assembly unit, Part a
					// mounting detail, Material a material, and anything else a detail.
					case "Element":
						descr.m_category = RfElementsSpecificationTable.SpecCategory.AssemblyUnits;
						break;
					case "Part":
						// детали для монтажа
						descr.m_category = RfElementsSpecificationTable.SpecCategory.MountingDetails;
						break;
					case "Material":
						descr.m_category = RfElementsSpecificationTable.SpecCategory.Materials;
						break;
					default:
						descr.m_category = RfElementsSpecificationTable.SpecCategory.Details;
						break;
				}

				item.TryGetSubType(out descr.m_sSubType);
				descr.m_position = strPosition;
				descr.m_designation = item.GetDesignationForSpecification();
				descr.m_denomination = item.GetDenomination();
				descr.m_annotation = item.GetAnnotation();
				descr.m_count = dCount;
				var mass = RfUtil.RoundToMaxDecimals(item.GetPartMass(), 2, 4);
				descr.m_mass = mass;

				res.Add(descr);
			}
			else if (metaObj is RfMetaMaterial)
			{
				// No count check in this branch; the amount is rounded to two decimals and the
				// mass is used as returned.
				var descr = new RfElementDescription();

				var material = (RfMetaMaterial)metaObj;
				// category Material
				descr.m_category = RfElementsSpecificationTable.SpecCategory.Materials;
				material.TryGetSubType(out descr.m_sSubType);

				descr.m_position = " ";
				descr.m_designation = material.GetDesignation();
				descr.m_denomination = material.GetDenomination();
				descr.m_annotation = material.GetAnnotation();
				descr.m_count = Math.Round(material.GetAmount(true), 2);
				var mass = material.GetPartMass();
				descr.m_mass = mass;

				res.Add(descr);
			}

			else if (metaObj is KmGroup)
			{

				// Only assembly-type groups with a non-zero count give a row, placed in embedded
				// products with the group's assembly position.
				var group = (KmGroup)metaObj;
				if (group.Count == 0)
					return res;

				if (group.RfAssemblyType == RfAssemblyTypes.None)
					return res;

				var descr = new RfElementDescription();

				// спецификация только для изделий раздела.
				descr.m_category = RfElementsSpecificationTable.SpecCategory.EmbeddedProducts;

				group.Project.TryGetSubTypeForRfObject("Product", "Embedded", out descr.m_sSubType);
				// позиция - АСМ позиция группы
				descr.m_position = group.RfAssemblyPos;
				descr.m_designation = group.Designation;
				descr.m_denomination = group.Name;
				descr.m_count = group.Count;
				var mass = RfUtil.RoundToMaxDecimals(group.CalculateMass(true), 2, 4);
				descr.m_mass = mass;

				res.Add(descr);
			}

			else if (metaObj is KmMetaObject)
			{
				var kmMeta = (KmMetaObject)metaObj;
				var iObjectsAmount = kmMeta.GetCount(true);
				// A zero or negative count is skipped unless the length type equals the
				// running-metre resource and the length is overridden.
				if (!(kmMeta.TypeLength == McKM.Resources.Strings.ByRunningMeters && kmMeta.IsLengthOverriden))
				{
					if (iObjectsAmount <= 0)
						return res;
				}
				var descr = new RfElementDescription();

				RfDesignationType designFlag = RfDesignationType.None;
				RfAnnotationType arrAnnotationtype = RfAnnotationType.Length;
				RfDenominationFlags arrDenominationFlags = RfDenominationFlags.Size;
				// When no subtype is found the defaults stay: no designation, length annotation
				// and size denomination.
				GetSpecFlagsForKMObject(kmMeta, ref designFlag, ref arrAnnotationtype, ref arrDenominationFlags);

				descr.m_category = RfElementsSpecificationTable.SpecCategory.Details;
				kmMeta.TryGetSubType(out descr.m_sSubType);

				// Это позиция профиля. Она раньше выносила сборочные единицы и детали всегда впереди
				descr.m_iSortGroup = 1;

				// Profiles get the assembly position in the AllObjects, Profiles and
				// PlatesAndProfiles modes.
				var needAsmPosition = (asmPosition == KmGroup.AsmPosForObjects.AllObjects || asmPosition == KmGroup.AsmPosForObjects.Profiles || asmPosition == KmGroup.AsmPosForObjects.PlatesAndProfiles);
				descr.m_position = needAsmPosition ? kmMeta.AsmPosition.ToString() : kmMeta.PartPosition;
				if (designFlag == RfDesignationType.Standard)
				{
					descr.m_designation = kmMeta.PartDesignation;
				}
				else
				{
					descr.m_designation = "";
				}
				// Длина профиля в мм
				var sLen = (kmMeta.IsLinearMeters) ? "L, " + McKM.Resources.Strings.Rf_MP : ("L=" + Math.Round(kmMeta.GetLength()).ToString() + McKM.Resources.Strings.Tbl_mm);

				// sLen is "L, " plus the linear-metre unit for linear-metre profiles, otherwise
				// "L=" with the rounded length in millimetres: 1234.6 gives "L=1235" and the unit.
				descr.m_denomination = GetDenominationForKmObject(kmMeta, arrDenominationFlags, sLen);

				// Total mass, used as it is for the annotation and later divided down to one
				// piece.
				double dMass = kmMeta.CalculateMass();
				if (arrAnnotationtype == RfAnnotationType.Length)
				{
					descr.m_annotation = sLen;
				}
				else if (arrAnnotationtype == RfAnnotationType.Material)
				{
					descr.m_annotation = kmMeta.PartMaterial;
				}
				else if (arrAnnotationtype == RfAnnotationType.Mass)
				{
					descr.m_annotation = string.Format("{0} {1}", Math.Round(dMass, 2), McKM.Resources.Strings.Units_kg);
				}

				// The count is rounded before the division, and a zero count gives zero mass
				// instead of a division by zero. Example: 50 kg over 4 gives 12.5 per piece.
				descr.m_count = Math.Round(kmMeta.GetCalcAmount(), 2);

				dMass = (Util.FEQ(descr.m_count, 0.0)) ? 0.0 : (dMass / descr.m_count);

				var mass = RfUtil.RoundToMaxDecimals(dMass, 2, 4);
				descr.m_mass = mass;

				res.Add(descr);
			}

			else if (metaObj is KmMetaPlate)
			{

				var kmPlate = (KmMetaPlate)metaObj;
				var iObjectsAmount = kmPlate.GetCount(true);
				// Plates with no instances produce no row.
				if (iObjectsAmount == 0)
					return res;

				var descr = new RfElementDescription();

				// category Details
				descr.m_category = RfElementsSpecificationTable.SpecCategory.Details;
				kmPlate.TryGetSubType(out descr.m_sSubType);

				descr.m_iSortGroup = 2;

				// Plate standard, size, length, material and mass are read from the project node's
				// property set with empty or zero defaults.
				Pelvira.McProperties plateProps = kmPlate.PrjNode.ObjectProperties;
				RfDesignationType designFlag = RfDesignationType.None;
				RfAnnotationType annotationFlag = RfAnnotationType.Length;
				RfDenominationFlags denomFlags = RfDenominationFlags.Size;
				GetSpecFlagsForKMObject(kmPlate, ref designFlag, ref annotationFlag, ref denomFlags);

				var sGOST = (string)plateProps.GetValueEx("plateStdStandard", "");

				// Plates get the assembly position in the AllObjects, Plates and PlatesAndProfiles
				// modes.
				var needAsmPosition = (asmPosition == KmGroup.AsmPosForObjects.AllObjects || asmPosition == KmGroup.AsmPosForObjects.Plates || asmPosition == KmGroup.AsmPosForObjects.PlatesAndProfiles);

				descr.m_position = needAsmPosition ? kmPlate.AsmPosition.ToString() : kmPlate.PartPosition;
				descr.m_designation = designFlag == RfDesignationType.Standard ? kmPlate.PartDesignation : "";

				// Mass per plate from the property set, rounded like the other masses.
				var m = (double)plateProps.GetValueEx("plateMass", 0.0);
				m = RfUtil.RoundToMaxDecimals(m, 2, 4);

				double count = iObjectsAmount;
				var sLen = "";
				var sMat = "";

				// For the sheet standard both length and material text become the square-metre
				// unit.
				if (sGOST == PlateGOST_14918_80)
				{
					sLen = RfUtil.GetTextWithUpperIndex("м", "2");
					sMat = sLen;

					// For plates counted in square metres the count becomes the area of one plate
					// in m², and the mass becomes -1, printed as "-". Example: 1200 × 2500 mm
					// gives 1.2 × 2.5 = 3.
					if (kmPlate.UnitsOfMeasure == KmMetaPlate.UnitsOfMeasureForPlate.BySquareMeters)
					{
						var width = (double)plateProps.GetValueEx("plateWidth", 0.0);
						width *= 0.001;// перевод из мм в метры
						var len = (double)plateProps.GetValueEx("plateLength", 0.0);
						len *= 0.001;// перевод из мм в метры
						m = -1;
						count = Math.Round(width * len, 2);
					}
				}
				else
				{
					// Other standards show the rounded length in millimetres and the plate's
					// material.
					var dLength = (double)plateProps.GetValueEx("plateLength", 0.0);
					sLen = "L=" + Math.Round(dLength).ToString() + McKM.Resources.Strings.Tbl_mm;
					sMat = (string)plateProps.GetValueEx("plateMaterial", "");
				}

				descr.m_denomination = GetDenominatonForKmPlate(kmPlate, denomFlags, plateProps, sGOST);

				if (annotationFlag == RfAnnotationType.Length)
				{
					descr.m_annotation = sLen;
				}
				else if (annotationFlag == RfAnnotationType.Material)
				{
					descr.m_annotation = sMat;
				}
				else if (annotationFlag == RfAnnotationType.Mass)
				{
					// The mass annotation uses CalculateMass(false), not the per-plate property
					// mass shown in the mass column.
					var dMass = kmPlate.CalculateMass(false);
					descr.m_annotation = string.Format("{0} {1}", Math.Round(dMass, 2), McKM.Resources.Strings.Units_kg);
				}
				else if (annotationFlag == RfAnnotationType.None)
				{
					descr.m_annotation = "";
				}

				descr.m_count = count;
				descr.m_mass = m;

				res.Add(descr);
			}
			else if (metaObj is KmMetaPile)
			{
				// Piles are listed as assembly units.
				var kmPile = (KmMetaPile)metaObj;
				var iObjectsAmount = kmPile.GetCount(true);
				if (iObjectsAmount == 0)
					return res;

				var descr = new RfElementDescription();

				// category AssemblyUnits
				descr.m_category = RfElementsSpecificationTable.SpecCategory.AssemblyUnits;
				kmPile.TryGetSubType(out descr.m_sSubType);

				// With AllObjects or the pile's own flag, the position is the string of all pile
				// positions; otherwise the part position.
				descr.m_position = (asmPosition == KmGroup.AsmPosForObjects.AllObjects || kmPile.ShowPositionNum) ? kmPile.GetAllPilesPositionsInStringFormat() : kmPile.PartPosition;

				RfDesignationType designFlag = RfDesignationType.None;
				RfAnnotationType annotationFlag = RfAnnotationType.Length;
				RfDenominationFlags denomFlags = RfDenominationFlags.Size;
				// Without a subtype no designation is set, since the default flag is None.
				GetSpecFlagsForKMObject(kmPile, ref designFlag, ref annotationFlag, ref denomFlags);

				// Designation
				if (designFlag == RfDesignationType.Standard)
				{
					descr.m_designation = kmPile.Designation;
				}

				// denomination
				if (denomFlags == RfDenominationFlags.Mark)
				{
					// Exactly Mark shows the part position; any other flag set composes type,
					// description and length joined by ", ".
					descr.m_denomination = kmPile.PartPosition;
				}
				else
				{
					var sb = new StringBuilder();

					if ((denomFlags & RfDenominationFlags.Type) != 0)
					{
						sb.Append(kmPile.LocalizedObjTypeName);
					}
					if ((denomFlags & RfDenominationFlags.Size) != 0)
					{
						if (sb.Length != 0)
							sb.Append(", ");
						sb.Append(kmPile.Description);
					}

					if ((denomFlags & RfDenominationFlags.Length) != 0)
					{
						if (sb.Length != 0)
							sb.Append(", ");
                        // Pile length rounded to two decimals and followed by "мм".
                        double D = Math.Round(kmPile.PileLength, 2);
                        sb.Append(string.Format("L={0}мм", D));
					}

					descr.m_denomination = sb.ToString();
				}

				// Количество
				descr.m_count = iObjectsAmount;

				// Масса
				var dMassPile = kmPile.CalculateMass(true);
				// Mass of the pile via CalculateMass(true), also used for the mass annotation
				// below.
				descr.m_mass = RfUtil.RoundToMaxDecimals(dMassPile, 2, 4);

				// Аннотация
				if (annotationFlag == RfAnnotationType.Material)
				{
					// Material annotation joins material, frost resistance and water resistance.
					descr.m_annotation = string.Format("{0}, {1}, {2}", kmPile.Material, kmPile.FrostResist, kmPile.WaterResist);
				}
				else if (annotationFlag == RfAnnotationType.Length)
				{
					descr.m_annotation = string.Format("L={0}", Math.Round(kmPile.PileLength,2));
				}
				else if (annotationFlag == RfAnnotationType.Mass)
				{
					descr.m_annotation = string.Format("{0} {1}", Math.Round(dMassPile, 2), McKM.Resources.Strings.Units_kg);
				}

				res.Add(descr);
			}
			else if (metaObj is KmMetaFence)
			{
				var kmFenceMeta = (KmMetaFence)metaObj;
				// Count from GetCount(true, false); zero means no row.
				var iObjectsAmount = kmFenceMeta.GetCount(true, false);
				if (iObjectsAmount == 0)
					return res;

				var descr = new RfElementDescription();

				// Category
				descr.m_category = RfElementsSpecificationTable.SpecCategory.Details;
				kmFenceMeta.TryGetSubType(out descr.m_sSubType);

				descr.m_position = (asmPosition == KmGroup.AsmPosForObjects.AllObjects) ? kmFenceMeta.AsmPosition.ToString() : kmFenceMeta.PartPosition;
				descr.m_designation = kmFenceMeta.Designation;

				// Denomination
				descr.m_denomination = kmFenceMeta.Description;

				descr.m_count = iObjectsAmount;
				var bb = kmFenceMeta.CalculateMass(true);
				descr.m_mass = RfUtil.RoundToMaxDecimals(bb, 2, 4);

				res.Add(descr);
			}
			else if (metaObj is KmMetaBoltedConnection)
			{
				// One connection yields a bolt row plus one row per nut and washer, all in
				// mounting details and all tagged with the source object so that
				// MergeBoltedConnectionComponents can combine them later.
				var boltedMeta = (KmMetaBoltedConnection)metaObj;

				var objCount = boltedMeta.GetCount(true);
				if (objCount == 0)
					return res;

				var connData = boltedMeta.BoltData;

				RfElementType.RfTypeData _subType;
				boltedMeta.TryGetSubType(out _subType);

				RfElementDescription descr;
				descr = new RfElementDescription();
				descr.m_category = RfElementsSpecificationTable.SpecCategory.MountingDetails;
				descr.m_sSubType = _subType;
				descr.m_position = connData.PartPosition;
				descr.m_designation = connData.Standard;
				descr.m_denomination = connData.Denomination;
				descr.m_mass = RfUtil.RoundToMaxDecimals(connData.GetOverridedMass(), 2, 4);
				descr.m_count = objCount;
				descr.m_srcObj = metaObj;

				res.Add(descr);

				// nuts
				foreach (var currNut in boltedMeta.NutsArr)
				{
					var nutDescr = new RfElementDescription();

					nutDescr.m_category = RfElementsSpecificationTable.SpecCategory.MountingDetails;
					nutDescr.m_sSubType = _subType;
					nutDescr.m_position = currNut.PartPosition;
					nutDescr.m_designation = currNut.Standard;
					nutDescr.m_denomination = currNut.Denomination;
					nutDescr.m_mass = RfUtil.RoundToMaxDecimals(currNut.GetOverridedMass(), 2, 4);
					// Nuts count per connection times the lower count.
					nutDescr.m_count = objCount * currNut.LowerCount;
					nutDescr.m_srcObj = metaObj;

					res.Add(nutDescr);
				}

				// washers
				foreach (var currWasher in boltedMeta.WashersArr)
				{
					var washerDescr = new RfElementDescription();

					washerDescr.m_category = RfElementsSpecificationTable.SpecCategory.MountingDetails;
					washerDescr.m_sSubType = _subType;
					washerDescr.m_position = currWasher.PartPosition;
					washerDescr.m_designation = currWasher.Standard;
					washerDescr.m_denomination = currWasher.Denomination;
					washerDescr.m_mass = RfUtil.RoundToMaxDecimals(currWasher.GetOverridedMass(), 2, 4);
					// Washers count per connection times upper plus lower counts: 10 connections
					// with one washer on each side give 20.
					washerDescr.m_count = objCount * (currWasher.UpperCount + currWasher.LowerCount);
					washerDescr.m_srcObj = metaObj;

					res.Add(washerDescr);
				}
			}

			return res;
		}

		/// <summary>
		/// Only fences produce a section: one SectionData whose rows are the components of the
		/// first instance of the first bound fence. Any other object, or a fence without count,
		/// bound fences or instances, yields an empty list.
		/// </summary>
		private static List<SectionData> CreateElementCompositionDescriptions(object metaObj, bool bAsmPosition)
		{
			var res = new List<SectionData>();
			if (metaObj == null)
				return res;

			if (metaObj is KmMetaFence)
			{
				var resDesc = new List<RfElementDescription>();

				var kmFenceMeta = (KmMetaFence)metaObj;
				var iObjectsAmount = kmFenceMeta.GetCount(true, false);
				if (iObjectsAmount == 0)
					return res;

				var boundedFences = kmFenceMeta.GetBoundFences(true);
				if (boundedFences.Count < 1)
				{
					return res;
				}

				// Only the first instance is read; its component counts are taken as the
				// composition of the fence.
				var fenceInsts = boundedFences[0].GetInstances(false);
				if (fenceInsts.Count == 0)
					return res;

				var instance = fenceInsts[0];

				RfDesignationType designFlag = RfDesignationType.None;
				RfAnnotationType arrAnnotationtype = RfAnnotationType.Length;
				RfDenominationFlags arrDenominationFlags = RfDenominationFlags.Size;
				GetSpecFlagsForKMObject(kmFenceMeta, ref designFlag, ref arrAnnotationtype, ref arrDenominationFlags);

				// Named components of the instance; each one with a non-zero count becomes a
				// details row.
				var elements = instance.NameCategory;

				// Проверка количества данных позиций. В случае нуля;
				// не включаем эти позиции в отчет.
				var iPosInGroup = 0;
				for (int i = 0; i < elements.Count; i++)
				{
					var elemName = elements[i];
					var iCount = instance.GetPropsElementCount(elemName);
					// Components with zero count are skipped and do not consume a position number.
					if (iCount == 0)
						continue;
					iPosInGroup++;

					var descr = new RfElementDescription();

					descr.m_category = RfElementsSpecificationTable.SpecCategory.Details;
					descr.m_position = iPosInGroup.ToString();

					// Компонент_ОбозначениеТипа
					TypeElement element = instance.PropsElements[elemName];
					var sObjType = KmObject.SectionTypeToString(element.SectionType);
					// Only the first word of the section type name is kept: "X Y" becomes "X".
					var arrObjType = sObjType.Split(' ');
					if (arrObjType.Length > 1)
					{
						sObjType = arrObjType[0];
					}

					// Компонент_Обозначение
					if (designFlag == RfDesignationType.Standard)
					{
						descr.m_designation = element.Standard;
					}

					// Компонент_Длина
					var sLen = string.Format("L={0}{1}", Math.Round(element.Len), McKM.Resources.Strings.Tbl_mm);

					// Компонент_Наименование
					if ((arrDenominationFlags & RfDenominationFlags.FractionSize) != 0)
					{
						// The fraction mode uses the component's standard and size over its
						// material and the shared current material standard.
						var komDenom = GetKmDenomination(element.Standard, element.TypeDim, element.Material, s_sKmCurrentStandardMaterial, sObjType);
						descr.m_denomination = komDenom.SourceText;
					}
					else if (arrDenominationFlags == RfDenominationFlags.Mark)
					{
						descr.m_denomination = kmFenceMeta.PartPosition;
					}
					else
					{
						var sb = new StringBuilder();
						if ((arrDenominationFlags & RfDenominationFlags.Type) != 0)
						{
							sb.Append(kmFenceMeta.LocalizedObjTypeName);
						}
						if ((arrDenominationFlags & RfDenominationFlags.Size) != 0)
						{
							if (sb.Length != 0)
								sb.Append(", ");
							sb.AppendFormat("{0} {1}", sObjType, element.TypeDim);
						}
						if ((arrDenominationFlags & RfDenominationFlags.Length) != 0)
						{
							if (sb.Length != 0)
								sb.Append(", ");
							sb.Append(sLen);
						}

						descr.m_denomination = sb.ToString();
					}

					// Масса
					var mass = instance.GetElementMassByName(elemName);

					// The mass annotation shows the total mass of the component before the
					// per-piece division below.
					if (arrAnnotationtype == RfAnnotationType.Length)
					{
						descr.m_annotation = sLen;
					}
					else if (arrAnnotationtype == RfAnnotationType.Material)
					{
						descr.m_annotation = element.Material;
					}
					else if (arrAnnotationtype == RfAnnotationType.Mass)
					{
						descr.m_annotation = string.Format("{0} {1}", Math.Round(mass, 2), McKM.Resources.Strings.Units_kg);
					}

					// Total mass becomes mass per piece: 9 kg for three pieces gives 3.
					if (iCount > 1)
					{
						mass = mass / iCount;
					}

					descr.m_mass = RfUtil.RoundToMaxDecimals(mass, 2, 4);
					descr.m_count = iCount;

					resDesc.Add(descr);
				}

				// Добавление доски
				if (instance.IsBoard)
				{
					// A board continues the position numbering after the components and always
					// counts as one piece.
					iPosInGroup++;
					var descr = new RfElementDescription();

					descr.m_category = RfElementsSpecificationTable.SpecCategory.Details;
					descr.m_position = iPosInGroup.ToString();

					// Компонент_Обозначение
					var sStdBoard = instance.BoardStandard;
					// The board standard is mapped to a plate UID, which decides strip or sheet
					// naming in GetDenominatonForKmPlate.
					var guidPlate = KmFenceInst.GetUIDForStandart(sStdBoard);
					var len = instance.Board_L;

					// Size text built as thickness x height x length.
					var strPlaceSize = string.Format("{0}x{1}x{2}", instance.BoardThickness, instance.Len_Board_H, len);

					if (designFlag == RfDesignationType.Standard)
					{
						descr.m_designation = instance.BoardStandard;
					}

					// Компонент_Наименование
					descr.m_denomination = GetDenominatonForKmPlate(strPlaceSize, guidPlate, len, instance.BoardMaterial, sStdBoard, instance.BoardStandard, s_sKmCurrentStandardMaterial, kmFenceMeta.PartPosition, arrDenominationFlags);

					var sLen = "";
					// A board of the sheet standard gets the square-metre unit; other boards get
					// the rounded length in millimetres.
					if (sStdBoard == PlateGOST_14918_80)
					{
						sLen = RfUtil.GetTextWithUpperIndex("м", "2");
					}
					else
					{
						sLen = "L=" + Math.Round(len).ToString() + McKM.Resources.Strings.Tbl_mm;
					}

					var nMass = instance.GetMassBoard();
					if (arrAnnotationtype == RfAnnotationType.Length)
					{
						descr.m_annotation = sLen;
					}
					else if (arrAnnotationtype == RfAnnotationType.Material)
					{
						descr.m_annotation = instance.BoardMaterial;
					}
					else if (arrAnnotationtype == RfAnnotationType.Mass)
					{
						descr.m_annotation = string.Format("{0} {1}", Math.Round(nMass, 2), McKM.Resources.Strings.Units_kg);
					}

					descr.m_mass = RfUtil.RoundToMaxDecimals(nMass, 2, 4);
					descr.m_count = 1;
					resDesc.Add(descr);
				}

				// A plain SectionData, so the assigned name, count and mass are kept for the
				// header row.
				var fenceSec = new RfElementsSpecificationTable.SectionData();
				fenceSec.Name = kmFenceMeta.Description;
				fenceSec.Count = iObjectsAmount;
				fenceSec.Mass = kmFenceMeta.CalculateMass(true);
				fenceSec.AddDecriprions(resDesc);
				res.Add(fenceSec);
			}
			return res;
		}

		private static KmDbElementInfo GetDbElementInfo(KmObject.KmCompositeSectionType sectionType, long elementID)
		{
			// Returns the element cached for the section type, or null when the id is not in the
			// cache.
			var lstSection = KmMain.ParametricCache.GetElements4Section(sectionType, false);
			if (lstSection.ContainsKey(elementID))
			{
				return lstSection[elementID];
			}
			return null;

		}

		private static RfElementType.RfTypeData GetSubtypeForKMObject(IKmGenericMetaObj metaObj)
		{
			// The subtype comes from the "PartKM" element type by the object's type id; null when
			// that element type does not exist.
			var type = metaObj.Project.GetRfElement("PartKM");
			if (type == null)
				return null;
			type.GetSubTypeByID(metaObj.ObjectTypeID, out var subType);
			return subType;
		}

		/// <summary>
		/// Copies the designation, annotation and denomination settings of the object's subtype
		/// into the ref arguments. It returns false and leaves them unchanged when no subtype is
		/// found.
		/// </summary>
		private static bool GetSpecFlagsForKMObject(IKmGenericMetaObj metaObj, 
							ref RfDesignationType designFlag, ref RfAnnotationType annotationFlag, ref RfDenominationFlags denomFlags)
		{
			var _subType = GetSubtypeForKMObject(metaObj);
			if (_subType == null)
				return false;

			designFlag = _subType.m_designation;
			annotationFlag = _subType.m_annotation;
			denomFlags = _subType.m_denomination;
			return true;

		}

		private static string GetDenominationForKmObject(KmMetaObject kmMeta, RfDenominationFlags flags, string sLength)
		{
			var sDenomination = "";

			string sGOST, sSizes;
			// Only sSizes is used below; it is the parametric object's "Designation" property,
			// empty when there is no parametric object.
			GetKmObjectParams(kmMeta, out sGOST, out sSizes);

			var sObjType = GetKmComponentName(kmMeta.SectionType);

			if ((flags & RfDenominationFlags.FractionSize) != 0)
			{
				// Этот режим включает в себя и типа и размер еще.

				Pelvira.Text.RichText komDenom;
				// Bent profiles show part number and designation above material and material
				// standard; other profiles go through GetKmDenomination.
				if (kmMeta.SectionType == KmObject.KmCompositeSectionType.k1BentProfile)
				{
					komDenom = new RichText();
					komDenom.AddDivision(kmMeta.PartNumber + " " + kmMeta.PartDesignation, kmMeta.PartMaterial + " " + kmMeta.StandardOfMaterial, true);
				}
				else
				{
					komDenom = GetKmDenomination(kmMeta.PartDesignation, sSizes, kmMeta.PartMaterial, kmMeta.StandardOfMaterial, sObjType);
				}


				// size, length
				if ((flags & RfDenominationFlags.Length) != 0)
				{
					// The length is appended after the fraction only when the Length flag is also
					// set.
					komDenom.AppendText(" " + sLength);
				}

				sDenomination = komDenom.SourceText;
			}
			else if (flags == RfDenominationFlags.Mark)
			{
				// Exactly Mark shows only the part position; combined flags fall through to the
				// text builder.
				sDenomination = kmMeta.PartPosition;
			}
			else
			{
				// Здесь надо пересобирать набор текста вручную
				var sb = new StringBuilder();

				// Type, "component size" and length are each added when their flag is set, joined
				// by ", ".
				if ((flags & RfDenominationFlags.Type) != 0)
				{
					sb.Append(kmMeta.LocalizedObjTypeName);
				}

				if ((flags & RfDenominationFlags.Size) != 0)
				{
					if (sb.Length != 0)
						sb.Append(", ");
					sb.AppendFormat("{0} {1}", sObjType, sSizes);
				}

				if ((flags & RfDenominationFlags.Length) != 0)
				{
					if (sb.Length != 0)
						sb.Append(", ");
					sb.Append(sLength);
				}

				sDenomination = sb.ToString();
			}
			return sDenomination;
		}

		private static string GetDenominatonForKmPlate(KmMetaPlate kmPlate, RfDenominationFlags flags, Pelvira.McProperties plateProps, string sGOST)
		{
			// Reads designation, length and material from the plate properties and passes them,
			// with the plate's UID and standards, to the general overload also used for fence
			// boards.
			var sDesignation = (string)plateProps.GetValueEx("plateDesignation", "");
			var dLength = (double)plateProps.GetValueEx("plateLength", 0.0);
			var sMaterial = (string)plateProps.GetValueEx("plateMaterial", "");

			return GetDenominatonForKmPlate(sDesignation, kmPlate.StdPartUID, dLength, sMaterial, 
						sGOST, kmPlate.PartDesignation, kmPlate.StandardOfMaterial, kmPlate.PartPosition, flags);

		}

		private static string GetDenominatonForKmPlate(string sPlateDes, long StdPartUID, 
							double dLength, string sMaterial, string sGOST, 
							string sPartDesignation, string sStandardOfMaterial, string sPartPosition, 
							RfDenominationFlags flags)
		{
			var sDenomination = "";

			// Normalized size text: the sheet prefix is added, strip lengths are cut, and a
			// leading "Лист" is removed.
			var strPlaceSize = GetPlateSize(sPlateDes, StdPartUID, 0, sGOST);
			var plateType = GetPlateType(StdPartUID, sGOST);
			var sLength = "L=" + Math.Round(dLength).ToString() + McKM.Resources.Strings.Tbl_mm;

			if ((flags & RfDenominationFlags.FractionSize) != 0)
			{
				// когда в наименовании используется раздельное указание длины
				var bNeedLength = (flags & RfDenominationFlags.Length) != 0;


				// When length is shown separately, a three-part size loses its last part:
				// "6x200x1000" becomes "6x200".
				if (bNeedLength)
				{
					// В этом случае длину надо отсечь от размера
					var sSides = strPlaceSize.Split('x');
					if (sSides.Length == 3)
					{
						strPlaceSize = string.Format("{0}x{1}", sSides[0], sSides[1]);
					}
				}

				if (sGOST == PlateGOST_14918_80)
				{
					// Sheet-standard plates get a fixed material and standard text, with the size
					// above it.
					var komDenom = new RichText("ОЦ ");
					komDenom.AddDivision(strPlaceSize + " ГОСТ 19904-90", "ОН-КР-1 " + sGOST, true);
					if (bNeedLength)
					{
						komDenom.AppendText(" " + sLength);
					}

					sDenomination = komDenom.SourceText;
				}
				else
				{
					var typePlacePrefix = "";
					// Sizes produced by the TU branch of GetPlateSize begin with "ПВ ", which is
					// moved in front of the fraction: "ПВ 3,6x400" gives the prefix "ПВ " and the
					// size "3,6x400".
					if (strPlaceSize.StartsWith("ПВ"))
					{
						var pref = strPlaceSize.Split(' ');
						if (pref.Length > 1)
						{
							typePlacePrefix = pref[0] + " ";
							strPlaceSize = pref[1];
						}
					}

					var str = strPlaceSize + " " + sPartDesignation;
					var strMat = sMaterial + " " + sStandardOfMaterial;

					var komDenom = new RichText(plateType + " " + typePlacePrefix);
					komDenom.AddDivision(str, strMat, true);

					// In the fraction mode strips show the length regardless of the Length flag;
					// other plates show it only with the flag.
					if (IsPlateLenta(StdPartUID))
					{
						komDenom.AppendText(" " + sLength);
					}
					else if (bNeedLength)
					{
						komDenom.AppendText(" " + sLength);
					}
					sDenomination = komDenom.SourceText;
				}
			}
			else if (flags == RfDenominationFlags.Mark)
			{
				sDenomination = sPartPosition;
			}
			else
			{
				// Здесь надо пересобирать набор текста вручную
				var sb = new StringBuilder();
				// Here "type" holds the Size flag, not the Type flag.
				var type = (flags & RfDenominationFlags.Size) != 0;
				var length = (flags & RfDenominationFlags.Length) != 0;

				if ((flags & RfDenominationFlags.Type) != 0)
				{
					// With Type but no Size the plate type is written. With both, it is skipped
					// when the designation starts with "Лист", so the sheet name is not repeated.
					if (!type)  // если есть типоразмер, то не будем писать тип, если это лист или полоса
					{
						sb.Append(plateType);
					}
					else // в этом случае нужно посмотреть на тип - Листы мы пишем всегда
					{
						if (!sPlateDes.StartsWith("Лист"))
						{
							sb.Append(plateType);
						}
					}
				}

				if (type)
				{
					if (sb.Length != 0)
						sb.Append(", ");

					// Всовываем не 123х6х7 а 123х6x (длину выдираем отдельным параметром length)
					var sSides = sPlateDes.Split('x');

					// Missing size parts stay empty: "6x200" gives w "6", h "200" and l "".
					var w = "";
					var h = "";
					var l = "";
					if (sSides.Length >= 1)
					{
						w = sSides[0];
					}
					if (sSides.Length >= 2)
					{
						h = sSides[1];
					}
					if (sSides.Length >= 3)
					{
						l = sSides[2];
					}

					// With the Length flag the length goes into its own "L=" part instead of the
					// size.
					if (length)
					{
						sb.AppendFormat("{0}x{1}", w, h);
					}
					else
					{
						sb.AppendFormat("{0}x{1}x{2}", w, h, l);
					}
				}

				if (length)
				{
					if (sb.Length != 0)
						sb.Append(", ");

					sb.Append(sLength);
				}

				sDenomination = sb.ToString();
			}

			return sDenomination;
		}
		/// <summary>
		/// get Plate Type
		/// </summary>
		/// <param name="StdPartUID">plate type UID</param>
		/// <param name="sGOST"></param>
		/// <returns></returns>
		static string GetPlateType(long StdPartUID, string sGOST)
		{
			// The sheet standard decides the type before the UID; strips are "Полоса", and every
			// other plate is "Лист".
			if (sGOST == PlateGOST_14918_80)
			{
				return "Лист ОЦ";
			}

			if (IsPlateLenta(StdPartUID))
			{
				return "Полоса";
			}
			else
				return "Лист";
		}
		/// <summary>
		/// returns true if this is a Tape-type UID
		/// </summary>
		/// <param name="StdPartUID"></param>
		/// <returns></returns>
		static bool IsPlateLenta(long StdPartUID)
		{
			// Strip standards are recognized only by these three UIDs.
			if (StdPartUID == PlateUID_GOST_103_76 || StdPartUID == PlateUID_GOST_103_2006 ||
					StdPartUID == PlateUID_GOST_82_70)
			{
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Normalizes a plate's size text by standard or UID. Sheet-standard sizes get a fixed
		/// prefix, strips lose their length, a leading "Лист" is removed, the TU plates get "ПВ",
		/// and the rest get a "Б-ПН" prefix.
		/// </summary>
		static string GetPlateSize(string sSize, long StdPartUID, int iRoundDecimals, string sGOST)
		{
			if (sGOST == PlateGOST_14918_80) // ОЦ Б-ПН-НО-3-1,5-2700 ГОСТ 14918-80
			{
				var strExpectedSign = "Б-ПН-НО";

				// The leftmost part of the source string should be "Лист ОЦ".
				if (sSize.StartsWith("Лист ОЦ"))
				{
					// Drops the seven-character sheet prefix: "Лист ОЦ -1,5" becomes "-1,5", which
					// is returned as "Б-ПН-НО-1,5".
					sSize = sSize.Substring(7, sSize.Length - 7);
					sSize = sSize.Trim();
				}
				// A dash is inserted only when the size does not start with one, so no double dash
				// appears.
				if (!sSize.StartsWith("-"))
					strExpectedSign += "-";
				return strExpectedSign + sSize;
			}

			if (IsPlateLenta(StdPartUID))
			{
				// Вместо того, чтобы убирать ширину, у ленты удаляется длина
				var sTemp = sSize;
				sTemp.TrimStart('-');
				// A strip size keeps its first two parts: "4x40x6000" becomes "4x40", and a size
				// without 'x' is returned unchanged.
				var sSides = sTemp.Split('x');
				if (sSides.Count() > 1)
				{
					return sSides[0] + "x" + sSides[1];
				}

				return sSize;
			}

			// удаляем слово "Лист" из обозначения, оно пишется перед каждым обозначением.
			// поэтому имеем "Лист Лист -2,5 ГОСТ 19903-04"
			if (sSize.StartsWith("Лист", StringComparison.Ordinal))
			{
				// "Лист -2,5 …" becomes "-2,5 …"; no "Б-ПН" prefix is added in this case.
				sSize = sSize.Substring(4, sSize.Count() - 4);
				sSize = sSize.Trim();
				return sSize;
			}

			// Чтобы не выводить "Б-ПН--3,6x400 ГОСТ 4544-81"
			// выводим "Б-ПН-3,6x400 ГОСТ 4544-81"
			var bIsDashHappned = sSize.StartsWith("-", StringComparison.Ordinal);

			// Для стандарта лист полос с размером сечения 1,5*2 мм слитно не указывается.
			// Для всех прочих стандартов после префикса ленты ставится знак «-».
			if (StdPartUID == PlateUID_TU_36_26_11_5_89)
			{
				// The TU plates drop a leading dash and take the "ПВ " prefix: "-3,6x400" gives
				// "ПВ 3,6x400".
				if (bIsDashHappned)
				{
					sSize = sSize.Substring(1, sSize.Count() - 1);
				}

				sSize = "ПВ " + sSize;
				return sSize;
			}

			// A size starting with a dash is joined directly, so "-3,6x400" and "3,6x400" both
			// become "Б-ПН-3,6x400".
			if (bIsDashHappned)
			{
				return "Б-ПН" + sSize;
			}

			return "Б-ПН-" + sSize;
		}
		
		/// <summary>
		/// Возвращает тип КОМПОНЕНТА профиля (swich case enum to string)
		/// </summary>
		/// <param name="type">KmCompositeSectionType</param>
		/// <returns></returns>
		static string GetKmComponentName(KmObject.KmCompositeSectionType type)
		{
            // Maps a profile section type to its component name; undefined and unlisted types give
            // an empty string.
            if (type == KmObject.KmCompositeSectionType.kUndef)
            {
                return "";
            }
            else if (type == KmObject.KmCompositeSectionType.k1DoubleTee)
            {
                return "Двутавр";
            }
            else if (type == KmObject.KmCompositeSectionType.k1Tee)
            {
                return "Тавр";
            }
            else if (type == KmObject.KmCompositeSectionType.k1Channel)
            {
                return "Швеллер";
            }
            else if (type == KmObject.KmCompositeSectionType.k1BentProfile)
            {
                return "Гнутый профиль";
            }
            else if (type == KmObject.KmCompositeSectionType.k1AngleDiff || type == KmObject.KmCompositeSectionType.k1AngleEqual)
            {
                return "Уголок";
            }
            else if (type == KmObject.KmCompositeSectionType.k1Rectangular || type == KmObject.KmCompositeSectionType.k1Square || type == KmObject.KmCompositeSectionType.k1Circular)
            {
                return "Труба";
            }
			else if (type == KmObject.KmCompositeSectionType.k2SolidClosedChannels || type == KmObject.KmCompositeSectionType.k2OpenedChannels)
			{
				// Both closed and open paired channels are named the same.
				return "2 Швеллера";
			}
            else if (type == KmObject.KmCompositeSectionType.k2SolidClosedAngles || type == KmObject.KmCompositeSectionType.k2OpenedEqualAngles || type == KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles ||
					type == KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles || type == KmObject.KmCompositeSectionType.k2CrossEqualAngles)
            {
                return "2 Уголка";
            }
            // Unlisted section types fall through to an empty name, which leaves a leading space
            // in the composed denomination.
            return "";

		}
		
		/// <summary>
		/// Метод возвращает, например:
		/// Став/Двутавр 16Б1 ГОСТ 26020-83, Ст3сп ГОСТ 27772-88
		/// </summary>
		/// <param name="sGOST"></param>
		/// <param name="sSizes"></param>
		/// <param name="sMaterial"></param>
		/// <param name="sGostMat"></param>
		/// <param name="sObjType"></param>
		/// <returns></returns>
		protected static Pelvira.Text.RichText GetKmDenomination(string sGOST, string sSizes, string sMaterial, string sGostMat, string sObjType)
		{
            // The first argument is printed after the sizes and the material standard after the
            // material; callers pass the part designation or the component standard here.
            var sGOSTStandart = sSizes + " " + sGOST;
            var sMat = sMaterial + " " + sGostMat;

            var komDenomination = new Pelvira.Text.RichText(sObjType + " ");
			// Sizes and standard form the upper part of the fraction, and material with its
			// standard the lower part, all after the object type and a space.
			komDenomination.AddDivision(sGOSTStandart, sMat, true);

			return komDenomination;
		}
		
		/// <summary>
		/// Возвращает пару: GOST, Размеры кМ объекта
		/// </summary>
		/// <param name="mo"></param>
		/// <param name="sGOST"></param>
		/// <param name="sSizes"></param>
		public static bool GetKmObjectParams(KmMetaObject mo, out string sGOST, out string sSizes)
		{
			// Both outputs stay empty when the contained item has no parametric object, and false
			// is returned then.
			sGOST = "";
			sSizes = "";

			var item = mo.GetContainedStdItemRef();

            var pro = item.GetParametricObject_ro();
            if (pro == null)
            {
                return false;
            }
			// The standard and designation are read as string properties through KmSpecTable.
			sGOST = KmSpecTable.GetStringProperty(pro, "strStandard");
			sSizes = KmSpecTable.GetStringProperty(pro, "Designation");
			return true;
		}
	}
}
