using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
  public class RfDbProduct
  {
    #region Public Const Fields

    /// <summary>
    /// Идентификатор базы данных для внедренных деталей
    /// </summary>
    public const long EMBEDDED_DB_ID = 5670116907616339255;
    /// <summary>
    /// Идентификатор базы данных швеллеров и лотков
    /// </summary>
    public const long CHANNELS_AND_TRAYS_DB_ID = 5512987141377479055;
    /// <summary>
    /// Идентификатор базы данных лестниц
    /// </summary>
    public const long STAIRS_DB_ID = 5018231493917907741;
    /// <summary>
    /// Идентификатор базы данных платформ
    /// </summary>
    public const long BRIDGES_DB_ID = 4896880424639175551;
    /// <summary>
    /// Идентификатор базы данных бетонных плит перекрытия
    /// </summary>
    public const long FLOOR_SLABS_DB_ID = 5436247756674797269;
    /// <summary>
    /// Идентификатор базы данных бетонных плит покрытия
    /// </summary>
    public const long COVERING_SLABS_DB_ID = 5271595283305452913;
    /// <summary>
    /// Идентификатор базы данных поперечин ограждения
    /// </summary>
    public const long CROSSBARS_DB_ID = 5779680490963326398;
    /// <summary>
    /// Идентификатор базы данных фундаментов
    /// </summary>
    public const long FOUNDATION_DB_ID = 4806675929209604096;




    #endregion

    #region Public Properties

    public long ID => m_lngID;

    /// <summary>
    /// Each call builds a new array, so changes to it do not affect the stored list.
    /// </summary>
    public RfDbElementData[] Elements => m_listElements.ToArray();

    #endregion


    #region Private Fields

    private readonly long m_lngID;
    private readonly List<RfDbElementData> m_listElements = new List<RfDbElementData>();

    #endregion

    #region Private Static Fields

    /// <summary>
    /// These maps are shared by all callers. Nothing here guards them against concurrent loading.
    /// </summary>
    private static Dictionary<long, RfDbProduct> s_allProductsMap = new Dictionary<long, RfDbProduct>();
    private static HashSet<long> s_cheskedTablesSet = new HashSet<long>();

    #endregion

    #region Constructors And Static Constructor

    public RfDbProduct(long ID) { m_lngID = ID; }

    #endregion

    #region Public Methods

    /// <summary>
    /// The mark is compared by exact string equality. If nothing matches, an empty array is
    /// returned, not null.
    /// </summary>
    public RfDbElementData[] GetElementsOfMark(string sMark) {
      return m_listElements.Where(elt => elt.m_sMark == sMark).ToArray();
    }

    /// <summary>
    /// Matching is exact and case-sensitive, so "channel" yields no table. Several stair subtypes
    /// share one table.
    /// </summary>
    public static bool GetTableIdForSubtype(string sSubType, out long tableId)
    {
      tableId = 0;

      if (sSubType == "Embedded")
        tableId = EMBEDDED_DB_ID;
      else if (sSubType == "Channel" || sSubType == "Tray")
        tableId = CHANNELS_AND_TRAYS_DB_ID;
      else if (sSubType == "Flight" || sSubType == "Landing" || sSubType == "Going" || sSubType == "Ladder Frames" || sSubType == "Frames")
        tableId = STAIRS_DB_ID;
      else if (sSubType == "Bridge")
        tableId = BRIDGES_DB_ID;
      else if (sSubType == "Concrete slab floors")
        tableId = FLOOR_SLABS_DB_ID;
      else if (sSubType == "Concrete slab covering")
        tableId = COVERING_SLABS_DB_ID;
      else if (sSubType == "Girth_rail")
        tableId = CROSSBARS_DB_ID;
      else if (sSubType == "Foundation")
        tableId = FOUNDATION_DB_ID;

      // Zero means no table was found, which works only because none of the table IDs is zero.
      return tableId != 0;
    }

    #endregion

    #region Public Static Methods

    public static RfDbProduct GetProduct(long ID)
    {
      // Returns null until a table containing this UID has been loaded, or after Clear.
      if (s_allProductsMap.TryGetValue(ID, out RfDbProduct product) == false)
        return null;
      return product;
    }

    /// <summary>
    /// Загружает спецификацию из таблицы РФ БД элементов, соответствующей подтипу.
    /// Если спецификации этой таблицы уже были добавлены ранее, выполнение функции сразу завершается.
    /// </summary>
    /// <param name="sSubType">Подтип элемента</param>
    /// <returns>Возвращает true если спецификация добавлена успешно, и false если это не удалось</returns>
    public static bool TryUpdateDbElements(string sSubType)
    {
      if (GetTableIdForSubtype(sSubType, out long dbId) == false)
        return false;
      return TryUpdateDbElements(dbId);
    }

    /// <summary>
    /// Clears both the products and the checked-table set, so the next TryUpdateDbElements call
    /// reads the tables again.
    /// </summary>
    public static void Clear()
    {
      s_allProductsMap.Clear();
      s_cheskedTablesSet.Clear();
    }

    #endregion

    #region Private Static Methods

    /// <summary>
    /// The table is marked as checked before it is read, so a table whose read returned null is not
    /// read again until Clear is called.
    /// </summary>
    private static bool TryUpdateDbElements(long dbId)
    {
      // False here means the table was already checked, not that its rows are missing; callers
      // cannot tell this apart from a failed read.
      if (s_cheskedTablesSet.Contains(dbId))
        return false;

      // Заносим идентификатор базы данных в чек-лист.
      // Повторно открывать ее не будем.
      s_cheskedTablesSet.Add(dbId);

      var allElements = GetElementsFormDB(dbId);

      if (allElements is null)
        return false;

      foreach (var elt in allElements)
      {
        // Rows are grouped by UID. Rows from different tables that share a UID end up in the same
        // product.
        if (s_allProductsMap.TryGetValue(elt.m_lngUID, out RfDbProduct dbObj) == false) 
        {
          dbObj = new RfDbProduct(elt.m_lngUID);
          s_allProductsMap[dbObj.ID] = dbObj;
        }
        dbObj.m_listElements.Add(elt);
      }

      return true;
    }

    static List<RfDbElementData> GetElementsFormDB(long dbId)
    {
      string[] fieldNames = new string[]
      {
        "UID", "Mark", "Type", "Position", "Designation",
        "Category", "d", "l",
        "Standard", "Material", "StandardMaterial",
        "Amount", "Item_Mass",  "Mass", "Designation_RC"
      };

      // The indices row[0]..row[14] below follow the order of fieldNames, so adding or reordering
      // a field name means updating every index.
      var rowsFromDB = RfDbReader.GetRowsFromTable(dbId, fieldNames);
      if (rowsFromDB == null)
        return null;

      var allElements = new List<RfDbElementData>();

      foreach (var row in rowsFromDB)
      {
        // Rows whose UID column does not parse as hexadecimal are skipped and never reach the
        // product map.
        if (TryConvertHexToLong(RfDbReader.ObjToString(row[0]), out long lngUID) == false)
          continue;

        RfDbElementData elt = new RfDbElementData
        {
          m_lngUID = lngUID,
          m_sMark = RfDbReader.ObjToString(row[1]),

          // Тип элемента
          m_sType = RfDbReader.ObjToString(row[2]),
          // Позиция элемента
          m_sPosition = RfDbReader.ObjToString(row[3]),
          // Обозначение - то что отображается на спецификации
          m_sDesignation = RfDbReader.ObjToString(row[4]),
          // Из этого столбца загужается обозначение для спецификаций фундаментов и фундаментных балок
          m_sDesignation_RC = RfDbReader.ObjToString(row[14]),

          // Категория - Несущие конструкции, Детали...
          m_sCategory = RfDbReader.ObjToString(row[5]),

          // Размеры элементов записываются либо в d, либо в l.
          // d - может быть диаметр, высота стенки швеллера или ширина лотка
          m_sStandardSize = RfDbReader.ObjToString(row[6]),

          m_sLength = RfDbReader.ObjToString(row[7]),

          // ГОСТы, по которым делаются эти элементы, например, ГОСТ 8240-97
          m_sStandard = RfDbReader.ObjToString(row[8]),
          // Марка стали, например, Ст3сп2
          m_sMaterial = RfDbReader.ObjToString(row[9]),
          // Описывает ГОСТ на марку стали.
          m_sStandardMaterial = RfDbReader.ObjToString(row[10]),
          // Количество
          m_rAmount = RfDbReader.ObjToDouble(row[11]),

          // Масса одного элемента
          m_rItemMass = RfDbReader.ObjToDouble(row[12]),
          // Масса всех элементов из всех таких же моделей (в зданиях и сооружениях может быть несколько одинаковых платформ, например, тогда m_rMass != m_rIdemMass)
          m_rMass = RfDbReader.ObjToDouble(row[13]),
        };

        allElements.Add(elt);
      }

      return allElements;

      //////////////////////////////////////////
      static bool TryConvertHexToLong(string sVal, out long lngVal)
      {
        lngVal = 0;
        try
        {
          // Base-16 conversion takes up to 16 hex digits. A value with the top bit set, such as
          // FFFFFFFFFFFFFFFF, becomes negative (-1) rather than failing.
          lngVal = Convert.ToInt64(sVal, fromBase: 16);
          return true;
        }
        catch { }
        return false;
      }
      //////////////////////////////////////////
    }




    #endregion
  }
}
