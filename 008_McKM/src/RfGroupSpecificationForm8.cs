/*
 * Builds a group specification table whose columns after the first three are groups and whose rows
 * are distinct elements. FillSpecTable loads the template and picks the column groups: the root,
 * included subgroups without an assembly type, and containing assembly groups with a positive
 * count. It collects element descriptions per column group and merges equal descriptions from all
 * groups into RfElementEntry rows. UpdateAllTable then sizes the group columns and writes their
 * headers. AddElementsOfCategory writes the rows category by category, and leftover data rows are
 * deleted at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Symbols.Tables;
using Pelvira.Geometry;


namespace McKM
{
  public class RfGroupSpecificationForm8 : RfSpecificationTable
  {
    #region Public area
    /// <summary>
    /// Идентификатор объекта в базе шаблонов, описывающий марку-сборочный узел (RFGroupSpecification в tofmdata)
    /// </summary>
    public const long TEMPLATE_DB_ID = 5643576053314650584L;

    /// <summary>
    /// Возвращает значение, определяющее, нужно ли автоматически обновлять спецификацию при модификации объектов изделия и групп
    /// </summary>
    public static bool IsAutoUpdate
    {
      get
      {
        // Automatic updating is off for this table kind, whatever the project parameters say.
        return false;
      }
    }
    public override RfSpecificationType SpecType
    {
      get
      {
        return RfSpecificationType.GroupSpecForm8;
      }
    }

    #endregion

    #region Overrided area
    public override List<McTable> GetTablesFromGroup(KmGroup group, string sCtxName)
    {
      return group.GetRfGroupSpecificationsForm8(sCtxName);
    }

    public override bool BindTableToGroup(KmGroup group, string sCtxName)
    {
      return group.BindRfGroupForm8Specification(m_Table, sCtxName);
    }

    /// <summary>
    /// Обновляет таблицу спецификации маркам-сборочных узлов. КОНТЕКСТ НЕ МОДИФИЦИРУЕТ.
    /// </summary>
    /// <param name="rootGroup"></param>
    /// <param name="ctxObject"></param>
    /// <returns></returns>
    protected override hresult FillSpecTable(KmGroup rootGroup, object ctxObject)
    {
      // clear table
      if (m_Table == null)
        return hresult.e_Fail;

      if (rootGroup == null)
        return hresult.e_Fail;

      ClearTable(m_Table);

      // A stored template ID of zero is treated like an unset one and falls back to
      // TEMPLATE_DB_ID.
      long tempId = RfUtil.GetPMInt64ParamOrDefault(KmPIDConstants.RF_GROUP_SPEC_FORM8_TEMPLATE, TEMPLATE_DB_ID);
      if (tempId == 0)
        tempId = TEMPLATE_DB_ID;

      if (!m_Table.LoadFromBase(tempId))
        return hresult.e_Fail;

      // A template with fewer than 9 columns or fewer than 5 rows makes the fill fail.
      if (m_Table.Columns.Count < 9 || m_Table.Rows.Count < 5)
        return hresult.e_Fail;

      RfElementsSpecificationTable.RefreshKmCurrentStandardMaterial();

      List<Tuple<KmGroup, int>> groups = new List<Tuple<KmGroup, int>>();
      var subs = rootGroup.GetSubGroups();
      // The root is appended to its own subgroups so it becomes a column, even if it has an
      // assembly type. Other subgroups with an assembly type are left out, because below they are
      // described as single items of their parent group.
      subs.Add(rootGroup);

      foreach (var subGrp in subs)
      {
        // Each column group is paired with its Count, which later multiplies its row counts into
        // the total.
        if (subGrp.IncludeInSpecification && (subGrp.RfAssemblyType == 0 || (subGrp == rootGroup)))
          groups.Add(new Tuple<KmGroup, int>(subGrp, subGrp.Count));
      }
      

      var asmOccToCountMap = rootGroup.GetContainingAsmOccs();
      // Iterates over a copy because groups with a non-positive count are removed from the
      // collection inside the loop. The remaining collection later admits those groups even when
      // they are not flagged for specification.
      var containingAsmGroups = asmOccToCountMap.ToArray();
      foreach (var asmGroup in containingAsmGroups)
      {
        var count = asmGroup.GetCountOfContainingAsmOccs(true, rootGroup);
        if (count <= 0)
        {
          asmOccToCountMap.Remove(asmGroup);
          continue;
        }
        groups.Add(new Tuple<KmGroup, int>(asmGroup, count));
      }

      List<RfElementEntry> entriesList = new List<RfElementEntry>();
      HashSet<KmGroup> groupsToRemove = new HashSet<KmGroup>();

      foreach (var tupleLet in groups)
      {
        List<RfElementsSpecificationTable.RfElementDescription> allDescriptions = new List<RfElementsSpecificationTable.RfElementDescription>();
        var grp = tupleLet.Item1;

        List<KmGroup> allGroups;
        // The root column takes only objects placed directly in the root, since included subgroups
        // have their own columns. Other column groups take all their nested subgroups.
        if (grp == rootGroup)
          allGroups = new List<KmGroup>() { grp };
        else
          allGroups = GetAllSubGroups(grp, true, true);

        foreach (var sGroup in allGroups)
        {
          // берем только для групп, требующих спецификации
          if (!asmOccToCountMap.Contains(sGroup) && !sGroup.IncludeInSpecification)
            continue;

          var rfOccs = new List<object>();

          var rfMeta = sGroup.GetContainedRfMetaObjects();
          rfOccs.AddRange(rfMeta);

          var kmOccs = sGroup.GetContainingAllKmMetaObjects();
          rfOccs.AddRange(kmOccs);

          // Direct subgroups with an assembly type are passed as objects, so each is described as
          // one item.
          var singleGroups = sGroup.GetSubGroups()
            .Where(g => g.RfAssemblyType != 0).ToArray();
          rfOccs.AddRange(singleGroups);

          foreach (var occ in rfOccs)
          {
            var lst = RfElementsSpecificationTable.CreateDescriptions(occ, sGroup.ShowAsmPosForObjects);
            for (int i = 0; i < lst.Count; i++)
            {
              var desc = lst[i];
              // count per group - which is in this iteration - must be multiplied to group count
              if (grp != sGroup) // bar is in subgroup
              {
                desc.m_count = desc.m_count * sGroup.Count;
              }

              allDescriptions.Add(desc);
            }
          }
        }

        // A column group that yields no descriptions is dropped from the columns after all groups
        // are processed.
        if (allDescriptions.Count == 0)
          groupsToRemove.Add(grp);


        RfElementsSpecificationTable.SectionData.MergeBoltedConnectionComponents(allDescriptions);


        foreach (var desc in allDescriptions)
        {
          // ищу, куда его положить
          bool bDescrIsSet = false;
          // A description joins the first entry whose first description it equals (see
          // IsEqualDescription), so the same element from different groups shares one row.
          // Otherwise it starts a new entry.
          foreach (var entr in entriesList)
          {
            if (entr.TryAddElementDescription(desc, grp))
            {
              bDescrIsSet = true;
              break;
            }
          }

          // если не положился - значит нет записи для него, создаем
          if (!bDescrIsSet)
          {
            RfElementEntry newEntry = new RfElementEntry();
            newEntry.TryAddElementDescription(desc, grp);
            entriesList.Add(newEntry);
          }

        }
      }

      // Removing empty groups keeps column indexes matched to the groups that have entries.
      // UpdateAllTable returns false when there are no groups or no entries, and that fails the
      // fill.
      groups.RemoveAll((tpl) => groupsToRemove.Contains(tpl.Item1));
      if (!UpdateAllTable(entriesList, groups))
        return hresult.e_Fail;

      return hresult.s_Ok;
    }

    public override void UpdateTitleCell(KmGroup rootGroup)
    {
      if (rootGroup == null)
        return;

      // Row 1, column 0 holds the group specification name.
      m_Table[1, 0].Value = rootGroup.GroupSpecName;
    }
    #endregion

    #region Private area
    /// <summary>
    /// One table row. m_eltDescriptions and m_groups are index-aligned, so the i-th description
    /// came from the i-th group. The first description is the template that later ones must equal,
    /// and it supplies the row's texts.
    /// </summary>
    public class RfElementEntry
    {
      public readonly List<KmGroup> m_groups = new List<KmGroup>();
      public readonly List<RfElementsSpecificationTable.RfElementDescription> m_eltDescriptions = new List<RfElementsSpecificationTable.RfElementDescription>();
      public bool TryAddElementDescription(RfElementsSpecificationTable.RfElementDescription desc, KmGroup group)
      {
        // An empty entry accepts any description.
        if (m_eltDescriptions.Count == 0)
        {
          m_eltDescriptions.Add(desc);
          m_groups.Add(group);
          return true;
        }
        // если записи есть - сравниваем 
        var descTemplate = m_eltDescriptions[0];
        if (!IsEqualDescription(descTemplate, desc))
          return false;

        m_eltDescriptions.Add(desc);
        m_groups.Add(group);
        return true;
      }

      public double GetCountForGroup(KmGroup group)
      {
        if (group == null)
          return -1;

        // If a group was added more than once, its counts are summed.
        var index = m_groups.IndexOf(group);
        // -1 means the group has no description in this row; AddElementsOfCategory leaves such
        // cells empty because it skips counts of zero or less.
        if (index < 0)
          return -1;

        // Scanning starts at the first match; for example, counts 2 and 5 added for the same group
        // give 7.
        double total = 0;
        for (int i = index; i < m_groups.Count; i++)
        {
          if (group.Equals(m_groups[i]))
            total += m_eltDescriptions[i].m_count;
        }

        return total;
      }

      /// <summary>
      /// Position, name, designation and annotation must match exactly, and mass must match within
      /// Util.FEQ tolerance. Count is not compared, so descriptions with different counts still
      /// share one entry.
      /// </summary>
      public static bool IsEqualDescription(RfElementsSpecificationTable.RfElementDescription descr1, RfElementsSpecificationTable.RfElementDescription descr2)
      {
        if (descr1.m_position != descr2.m_position)
          return false;

        if (descr1.m_denomination != descr2.m_denomination)
          return false;

        if (descr1.m_designation != descr2.m_designation)
          return false;

        if (!Util.FEQ(descr1.m_mass, descr2.m_mass))
          return false;

        if (descr1.m_annotation != descr2.m_annotation)
          return false;

        return true;
      }
    }

    /// <summary>
    /// Избавимся от лишних строчек:
    /// 1. заполняем столбцы с марками
    /// 2. Удаляем лишнюю строку данных (последнюю)
    /// </summary>
    /// <param name="entriesList"></param>
    /// <param name="groups"></param>
    /// <returns></returns>
    private bool UpdateAllTable(List<RfElementEntry> entriesList, List<Tuple<KmGroup, int>> groups)
    {
      if (groups.Count == 0)
        return false;

      if (entriesList.Count == 0)
        return false;


      // Group columns start at column 3, and the template provides 3 of them. Columns are copied
      // or deleted so their number follows the group count: 5 groups copy 2 more, while 1 group
      // deletes column 3 twice.
      int staticCol = 3;

      int staticColCount = 3;
      if (groups.Count > staticColCount)
      {
        int extraColCount = groups.Count - staticColCount;
        m_Table.Columns.CopyRange(staticCol + 2, staticCol + 3, extraColCount, true);
      }
      else
      {
        int extraColCount = staticColCount - groups.Count;
        for (int i = 0; i < extraColCount; i++)
          m_Table.Columns.Delete(staticCol);
      }

      for (int j = 0; j < groups.Count; j++)
      {
        var grp = groups[j].Item1;
        // Header row 2 shows each group's position, with its multiplier on a new line when it is
        // above 1, for example "(2шт.)".
        var cell = m_Table[2, staticCol + j];
        int cnt = groups[j].Item2;

        if(cnt > 1)
          cell.Value = grp.Position + $"{Environment.NewLine}({cnt}шт.)";
        else
          cell.Value = grp.Position;
      }

      // Entries are bucketed by the category of their first description.
      Dictionary<string, List<RfElementEntry>> entriesMap = new Dictionary<string, List<RfElementEntry>>();
      foreach (var entr in entriesList)
      {
        var category = entr.m_eltDescriptions[0].m_category;
        List<RfElementEntry> entries;
        if (!entriesMap.TryGetValue(category, out entries))
        {
          entries = new List<RfElementEntry>();
          entriesMap[category] = entries;
        }

        entries.Add(entr);
      }

      // Row order by category: assembly units and grids, then every category starting with the
      // Grid prefix sorted by length and then text, then embedded products, details, mounting
      // details and materials. Entries whose category is not in this sequence get no row.
      var categoriesSequence = new List<string>()
      {
        RfElementsSpecificationTable.SpecCategory.AssemblyUnits,
        RfElementsSpecificationTable.SpecCategory.Grids
      };

      categoriesSequence.AddRange(entriesMap.Keys.Where(k => k.StartsWith(RfElementsSpecificationTable.SpecCategory.Grid)).OrderBy(k => k.Length).ThenBy(k => k));

      categoriesSequence.Add(RfElementsSpecificationTable.SpecCategory.EmbeddedProducts);
      categoriesSequence.Add(RfElementsSpecificationTable.SpecCategory.Details);
      categoriesSequence.Add(RfElementsSpecificationTable.SpecCategory.MountingDetails);
      categoriesSequence.Add(RfElementsSpecificationTable.SpecCategory.Materials);

      // Writing starts right below the header. iCurRow advances past each written row, and rows
      // from its final value onward are deleted.
      int iCurRow = GetHeaderSize();
      foreach (var sCatString in categoriesSequence)
      {
        AddElementsOfCategory(sCatString, ref iCurRow, entriesMap, groups);
      }

      // удаляю лишнее
      DeleteDataRows(iCurRow);

      return true;
    }

    private bool AddElementsOfCategory(string category, ref int iRow, Dictionary<string, List<RfElementEntry>> entriesMap, List<Tuple<KmGroup, int>> groups)
    {
      if (!entriesMap.ContainsKey(category))
        return false;

      var elts = entriesMap[category];
      // Within a category, rows are ordered by sort group, then position length, then position
      // text, so "9" comes before "10".
      var entries = elts.OrderBy(e => e.m_eltDescriptions[0].m_iSortGroup).ThenBy(e=>e.m_eltDescriptions[0].m_position.Length)
        .ThenBy(e=>e.m_eltDescriptions[0].m_position).ToList();

      foreach (var entry in entries)
      {
        // If no data row can be provided at iRow, the entry is skipped, and the next entry tries
        // the same row index.
        if (!AddOrGetDataRow(iRow))
          continue;

        var desc = entry.m_eltDescriptions[0];
        m_Table[iRow, 0].Value = desc.m_position;
        m_Table[iRow, 0].HorizontalTextAlign = HorizTextAlign.Center;
        m_Table[iRow, 1].Value = desc.m_designation;
        m_Table[iRow, 1].HorizontalTextAlign = HorizTextAlign.Center;
        m_Table[iRow, 2].Value = desc.m_denomination;

        double totalGroupCount = 0;
        // Column 3+i gets this row's count for group i. The total multiplies each count by that
        // group's multiplier; for example, counts 3 and 4 with multipliers 2 and 1 give 10.
        for (int i = 0; i < groups.Count; i++)
        {
          var count = entry.GetCountForGroup(groups[i].Item1);
          if (Util.FLE(count, 0))
            continue;

          var cell = m_Table[iRow, 3 + i];
          cell.Value = count.ToString();
          cell.HorizontalTextAlign = HorizTextAlign.Center;

          totalGroupCount += count* groups[i].Item2;
        }

        // The three columns after the group columns hold the total, the unit mass ("-" when zero
        // or less) and the annotation.
        var cell2 = m_Table[iRow, 3 + groups.Count];
        cell2.HorizontalTextAlign = HorizTextAlign.Center;
        cell2.Value = RfUtil.RoundToMaxDecimals(totalGroupCount, 2, 4).ToString();

        var cell3 = m_Table[iRow, 4 + groups.Count];
        cell3.HorizontalTextAlign = HorizTextAlign.Center;
        cell3.Value = Util.FLE(desc.m_mass, 0) ? "-" : desc.m_mass.ToString();

        var cell4 = m_Table[iRow, 5 + groups.Count];
        cell4.HorizontalTextAlign = HorizTextAlign.Center;
        cell4.Value = desc.m_annotation;

        iRow++;
      }

      return true;
    }
    #endregion

  }
}
