/*
 * Builds a group specification table for a root group. It loads a table template from the template
 * base and turns the RF and KM objects of the root and all its subgroups into RfElementDescription
 * records. It groups those records by mark ID and appends one block of rows per mark, with
 * position, name, count, unit mass and a merged total mass. FillSpecTable drives the work and
 * AddElementsOfMark writes each block. CreateDescriptions converts single objects and tags each
 * grid or area batch with the static counter s_iSortOrder, which FillSpecTable resets before
 * collecting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Symbols.Tables;
using Pelvira.Geometry;

namespace McKM
{
    public class RfGroupSpecificationTable : RfSpecificationTable
  {
    #region Public area
    /// <summary>
    /// Идентификатор объекта в базе шаблонов, описывающий марку-сборочный узел (RFGroupSpecification в tofmdata)
    /// </summary>
    public const long TEMPLATE_DB_ID = 6045666059486860503L;

    /// <summary>
    /// Возвращает значение, определяющее, нужно ли автоматически обновлять спецификацию при модификации объектов изделия и групп
    /// </summary>
    public static bool IsAutoUpdate
    {
      get
      {
        // Reads a boolean project parameter and yields false when it is not set.
        return RfUtil.GetPMBoolParamOrDefault(30045, false);
      }
    }

    public override RfSpecificationType SpecType
    {
      get
      {
        return RfSpecificationType.GroupSpec;
      }
    }

    #endregion

    #region Overrided area
    public override List<McTable> GetTablesFromGroup(KmGroup group, string sCtxName)
    {
      return group.GetRfGroupSpecifications(sCtxName);
    }

    public override bool BindTableToGroup(KmGroup group, string sCtxName)
    {
      return group.BindRfGroupSpecification(m_Table, sCtxName);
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
      long tempId = RfUtil.GetPMInt64ParamOrDefault(KmPIDConstants.RF_GROUP_SPEC_TEMPLATE, TEMPLATE_DB_ID);
      if (tempId == 0)
        tempId = TEMPLATE_DB_ID;

      if (!m_Table.LoadFromBase(tempId))
        return hresult.e_Fail;

      // AddElementsOfMark writes into columns 0 to 5, so a template with fewer than 6 columns or
      // fewer than 2 rows makes the fill fail before any data is written.
      if (m_Table.Columns.Count < 6 || m_Table.Rows.Count < 2)
        return hresult.e_Fail;

      // collect data
      var allGroups = GetAllSubGroups(rootGroup, true);

      // Reset so the grid and area batches of this pass get non-negative tags starting at 0.
      // AddElementsOfMark only compares a tag with zero to decide which rows to renumber.
      s_iSortOrder = 0;
      List<RfElementDescription> allDescriptions = new List<RfElementDescription>();
      foreach (var group in allGroups)
      {
        var rfOccs = group.GetContainedRfMetaObjects();
        foreach (var rfOcc in rfOccs)
        {
          allDescriptions.AddRange(CreateDescriptions(rfOcc, group));
        }

        var kmOccs = group.GetContainingAllKmMetaObjects();
        foreach (var kmOcc in kmOccs)
        {
          allDescriptions.AddRange(CreateDescriptions(kmOcc, group));
        }
      }

      // OrderedDictionary keeps marks in first-seen order, and each list holds every description
      // sharing that mark ID. Every list gets at least one element, so lst[0] below always exists.
      var markIdToDescriptionsMap = new OrderedDictionary<Guid, List<RfElementDescription>>();
      foreach (var descr in allDescriptions)
      {
        List<RfElementDescription> descrNode;
        if (!markIdToDescriptionsMap.TryGetValue(descr.m_MarkID, out descrNode))
        {
          descrNode = new List<RfElementDescription>();
          markIdToDescriptionsMap[descr.m_MarkID] = descrNode;
        }

        descrNode.Add(descr);
      }


      // create rows
      int iTableDataStartRow = 7;
      // Rows from index 7 onward are removed; rows 0 to 6 of the loaded template are kept.
      if (m_Table.Rows.Count > iTableDataStartRow)
      {
        m_Table.Rows.DeleteRange(iTableDataStartRow, m_Table.Rows.Count - iTableDataStartRow);
      }

      // Marks are ordered by text length first and then by text, so "2" comes before "10".
      var groupsList = markIdToDescriptionsMap.Values.ToArray().OrderBy(lst => lst[0].m_sMark.Length).ThenBy(lst => lst[0].m_sMark).ToArray();
      foreach (var lst in groupsList)
      {
        AddElementsOfMark(lst);
      }

      UpdateTitleCell(rootGroup);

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

    /// <summary>
    /// Writes one mark's block of rows. It returns false without touching the table for a null or
    /// empty list.
    /// </summary>
    private bool AddElementsOfMark(List<RfElementDescription> elsList)
    {
      if (elsList == null || elsList.Count == 0)
        return false;

      // беру все значения, такие что я смогу продолжить нумерацию.
      var numberedElts = elsList.Where(e => e.m_iSortOrder < 0).OrderByDescending(e=>e.PartPositionNumber).ToArray();

      // Rows with a negative tag (bars, parametric and generic objects) keep their positions, and
      // the highest parsed position is where renumbering continues. Example: kept positions "3"
      // and "5" give posNum 5, so two grid entries become "6" and "7". If no row has a negative
      // tag, grid and area entries keep the 1-based numbers from FromRfBarEntries.
      if (numberedElts.Length > 0)
      {
        int posNum = numberedElts[0].PartPositionNumber;

        // пронумерую те, что не нумерованы
        for (int i = 0; i < elsList.Count; i++)
        {
          var el = elsList[i];
          if (el.m_iSortOrder >= 0)
          {
            posNum++;
            el.m_partPosition = posNum.ToString();
            // RfElementDescription is a struct, so the changed copy must be written back into the
            // list.
            elsList[i] = el;
          }
        }
      }

      // Sorting by length and then text puts "9" before "10".
      elsList = elsList.OrderBy(e => e.m_partPosition.Length).ThenBy(e => e.m_partPosition).ToList();

      // Data fills rows from the one that is last before copying. The loop below appends one copy
      // of the current last row per element, each with horizontal border lineweight 1.
      int beginRgeRow = m_Table.Rows.Count - 1;

      for (int i = 0; i < elsList.Count; i++)
      {
        m_Table.Rows.Copy(m_Table.Rows.Count - 1);
        foreach (var cell in m_Table.Rows.Last().Cells)
          cell.SetBorderLineweight(BorderTypesEnum.Horizontal, 1);
      }

      double massLetter = 0;
      for (int i = 0; i < elsList.Count; i++)
      {

        var element = elsList[i];
        int iRow = beginRgeRow + i;
        m_Table[iRow, 0].Value = element.m_sMark;
        m_Table[iRow, 1].Value = element.m_partPosition;
        m_Table[iRow, 2].Value = element.m_denomination;
        // Counts and masses are rounded to 2 decimals for display.
        m_Table[iRow, 3].Value = Math.Round(element.m_count,2).ToString();

        // A unit mass of zero or less (fuzzy compare) shows "-" as a string cell and is left out
        // of the total.
        if (Util.FLE(element.m_massDetail, 0))
        {
          m_Table[iRow, 4].Type = CellFormatEnum.String;
          m_Table[iRow, 4].Value = "-";
        }
        else
        {
          m_Table[iRow, 4].Value = Math.Round(element.m_massDetail,2).ToString();
          // The mark's total is the sum of count times unit mass; for example, counts 2 and 1 with
          // masses 1.5 and 3 give 6.
          massLetter += element.m_count * element.m_massDetail;
        }
      }

      // The total goes into the first row of the block, and the merge below spreads that cell over
      // the block.
      m_Table[beginRgeRow, 5].Value = Math.Round(massLetter, 2).ToString();
      // A one-row block needs no merge. Longer blocks get the mark column and the total-mass
      // column merged from the first to the last element row.
      if (elsList.Count > 1)
      {
        var lastRow = elsList.Count - 1;
        // Объединяю столбец со значением марки
        m_Table.Merge(new McTable.RectRange(0, beginRgeRow, 0, beginRgeRow + lastRow));
        //Объединяю столбец с общей массой
        m_Table.Merge(new McTable.RectRange(5, beginRgeRow, 5, beginRgeRow + lastRow));
      }

      return true;
    }

    /// <summary>
    /// Создает описаниие объекта (кол-во, масса, и тд)
    /// </summary>
    /// <param name="metaObj"></param>
    /// <param name="group"></param>
    /// <returns>список описаний; если пуст - значит описаний не создано</returns>
    public static List<RfElementDescription> CreateDescriptions(object metaObj, KmGroup group)
    {
      List<RfElementDescription> resList = new List<RfElementDescription>();

      // RF objects whose count is zero yield an empty list.
      if (metaObj is RfMetaObject && ((RfMetaObject)metaObj).GetCount(true) == 0)
        return resList;

      // The group's display name is its assembly position when it has an assembly type, else its
      // position if not empty, else its name.
      var sGrpName = "";
      if (group.RfAssemblyType != 0)
        sGrpName = group.RfAssemblyPos;
      else if (!string.IsNullOrEmpty(group.Position))
        sGrpName = group.Position;
      else
        sGrpName = group.Name;

      if (metaObj is RfMetaGrid)
      {
        var grid = (RfMetaGrid)metaObj;

        // All bar entries of one grid form a batch sharing the current s_iSortOrder, which is then
        // incremented once per grid. The mark is the grid's own position and ID unless the group
        // is Embedded; then the group's name and ID are used, so the entries join the group's
        // mark.
        var entries = grid.GetRfBarEntries(true, true);
        // если объект вложенный, например в блок - то позиционирование будет по имени группы
        string markValue = grid.PartPosition;
        Guid markId = grid.ID.ToGuid();
        if(group.RfAssemblyType == RfAssemblyTypes.Embedded)
        {
          markValue = sGrpName;
          markId = group.ID;
        }

        resList.AddRange(RfElementDescription.FromRfBarEntries(entries, markValue, markId, s_iSortOrder));
        s_iSortOrder++;
      }
      else if (metaObj is RfMetaArea)
      {
        var area = (RfMetaArea)metaObj;
        // Areas follow the same batching and mark rule as grids.
        var entries = area.GetRfBarEntries(true, true);

        // если объект вложенный, например в блок - то позиционирование будет по имени группы
        string markValue = area.PartPosition;
        Guid markId = area.ID.ToGuid();
        if (group.RfAssemblyType == RfAssemblyTypes.Embedded)
        {
          markValue = sGrpName;
          markId = group.ID;
        }

        resList.AddRange(RfElementDescription.FromRfBarEntries(entries, markValue, markId, s_iSortOrder));
        s_iSortOrder++;
      }

      // если объект в блоке элементов - то будем считать не его, а блок целиком
      if (group.RfAssemblyType != RfAssemblyTypes.Embedded)
        return resList;

      // Reached only for Embedded groups. Bars, parametric objects and generic KM objects are
      // listed under the group's mark with their assembly positions, and tag -1 tells
      // AddElementsOfMark to keep those positions.
      if (metaObj is RfMetaBar)
      {
        var bar = (RfMetaBar)metaObj;
        RfElementDescription desc = new RfElementDescription();
        desc.m_sMark = sGrpName;
        desc.m_MarkID = group.ID;
        desc.m_partPosition = bar.AsmPosition.ToString();
        desc.m_denomination = bar.GetDenomination();
        desc.m_count = bar.GetCalcAmount(true);
        desc.m_massDetail = bar.GetPartCalcMass();
        desc.m_iSortOrder = -1;
        resList.Add(desc);
      }
      else if (metaObj is RfMetaParametric)
      {
        var param = (RfMetaParametric)metaObj;
        RfElementDescription desc = new RfElementDescription();
        desc.m_sMark = sGrpName;
        desc.m_MarkID = group.ID;
        desc.m_partPosition = param.AsmPosition.ToString();
        desc.m_denomination = param.GetDenomination();
        desc.m_count = param.GetCount(true);
        desc.m_massDetail = param.GetPartMass();
        desc.m_iSortOrder = -1;
        resList.Add(desc);
      }
      else if (metaObj is IKmGenericMetaObj)
      {
        // выбираю неразложенную спецификацию, без упорядочивания по категориям-секциям
       var spec = RfElementsSpecificationTable.CreateDescriptions(metaObj, KmGroup.AsmPosForObjects.AllObjects);

        // Each line of the generic object's unsorted specification becomes one description,
        // copying its position, name, count and mass.
        foreach (var desc in spec)
        {
          RfElementDescription specDesc = new RfElementDescription();
          specDesc.m_sMark = sGrpName;
          specDesc.m_MarkID = group.ID;
          specDesc.m_partPosition = desc.m_position;
          specDesc.m_denomination = desc.m_denomination;
          specDesc.m_count = desc.m_count;
          specDesc.m_massDetail = desc.m_mass;
          specDesc.m_iSortOrder = -1;
          resList.Add(specDesc);
        }
      }
      return resList;
    }
    #region Private area
    /// <summary>
    /// One specification row: the mark text and the mark ID it is grouped by, position, name,
    /// count, unit mass, and the batch tag (negative when the position is kept).
    /// </summary>
    public struct RfElementDescription
    {
      public string m_sMark;
      public Guid m_MarkID;
      public string m_partPosition;
      public string m_denomination;
      public double m_count;
      public double m_massDetail;
      public int m_iSortOrder;

      /// <summary>
      /// Numeric value parsed from the position text; it is used to find where renumbering
      /// continues.
      /// </summary>
      public int PartPositionNumber => RfMetaObject.GetNumberFromPosString(m_partPosition);

      public static List<RfElementDescription> FromRfBarEntries(ICollection<RfMetaBarEntry> entries, string sMark, Guid markId, int iSortOrder)
      {
        var resList = new List<RfElementDescription>();
        // Entries are numbered 1, 2, 3 and so on in enumeration order, and all of them share the
        // given tag.
        int i = 0;
        foreach (var entry in entries)
        {
          i++;
          RfElementDescription desc = new RfElementDescription();
          desc.m_sMark = sMark;
          desc.m_MarkID = markId;
          desc.m_partPosition = i.ToString();
          desc.m_denomination = entry.GetDenomination();
          desc.m_count = entry.GetCalcAmount();
          desc.m_massDetail = entry.GetPartCalcMass();
          desc.m_iSortOrder = iSortOrder;
          resList.Add(desc);
        }

        return resList;
      }
    }

    /// <summary>
    /// Shared by every caller of CreateDescriptions; FillSpecTable resets it to 0 before each pass.
    /// </summary>
    private static int s_iSortOrder = 0;
    #endregion
  }
}
