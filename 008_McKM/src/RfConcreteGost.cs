using Pelvira.Geometry;
using System.Linq;
using System.Collections.Generic;

namespace McKM
{
    public class RfConcreteGost
    {
        /// <summary>
        /// Identifier of the database element whose table holds the concrete standards; every load
        /// passes it to GetStandardsFromDB.
        /// </summary>
        public const long STANDARDS_DB_ID = 5372828259732815523;

        /// <summary>
        /// Получить обозначение ГОСТа
        /// </summary>
        public string Standard { get; private set; }

        /// <summary>
        /// Keyed by standard name and sorted, so Gosts lists names in key order. Stays null until a
        /// load returns at least one row.
        /// </summary>
        private static SortedDictionary<string, RfConcreteGost> s_dicStandards;

        public static string[] Gosts
        {
            get
            {
                // The cache is reloaded on every access while it is null or empty, so a failed or
                // empty read is retried on the next call instead of being kept.
                TryUpdateGostsFromDB();
                if (s_dicStandards == null)
                    return new string[0];

                return s_dicStandards.Keys.ToArray();
            }
        }

        public RfConcreteGost(string standard)
        {
            Standard = standard;
        }

        private List<RfConcreteGostParams> m_parametersList = new List<RfConcreteGostParams>();

        /// <summary>
        /// The first parameter row read for this standard counts as the default. When no rows were
        /// read, value is left default and false is returned.
        /// </summary>
        public bool TryGetDefaultParams(out RfConcreteGostParams value)
        {
            if (m_parametersList.Count == 0)
            {
                value = default;
                return false;
            }

            value = m_parametersList[0];
            return true;
        }

        /// <summary>
        /// Получить все доступные марки бетона этого ГОСТа
        /// </summary>
        /// <returns></returns>
        public string[] GetMarks()
        {
            // Values come one per row, so duplicates are kept and row order is preserved. Empty
            // strings and the "-" placeholder are dropped from every Get… list.
            return m_parametersList
                .Select(p => p.Mark)
                .Where(s => !string.IsNullOrEmpty(s) && s != "-")
                .ToArray();;
        }

        /// <summary>
        /// Получить все классы прочности этого ГОСТа
        /// </summary>
        /// <returns></returns>
        public string[] GetStrengthClasses()
        {
            return m_parametersList
                .Select(p => p.StrengthClass)
                .Where(s => !string.IsNullOrEmpty(s) && s != "-")
                .ToArray();
        }
        /// <summary>
        /// Получить все версии удобоукладываемости этого ГОСТа
        /// </summary>
        /// <returns></returns>
        public string[] GetWorkabilities()
        {
            return m_parametersList
                .Select(p => p.Workability)
                .Where(s => !string.IsNullOrEmpty(s) && s != "-")
                .ToArray();
        }
        /// <summary>
        /// Получить все обозначения морозостойкости этого ГОСТа
        /// </summary>
        /// <returns></returns>
        public string[] GetFrostResistances()
        {
            return m_parametersList
                .Select(p => p.FrostResistant)
                .Where(s => !string.IsNullOrEmpty(s) && s != "-")
                .ToArray();
        }
        /// <summary>
        /// Получить все обозначения водонепроницаемости этого ГОСТа
        /// </summary>
        /// <returns></returns>
        public string[] GetWaterResistances()
        {
            return m_parametersList
                .Select(p => p.WaterResistant)
                .Where(s => !string.IsNullOrEmpty(s) && s != "-")
                .ToArray();
        }

        /// <summary>
        /// Copies the list, so adding rows to the clone leaves the cached standard unchanged. The
        /// parameter items are structs, so each one is copied too.
        /// </summary>
        public RfConcreteGost GetClone()
        {
            var val = new RfConcreteGost(Standard);
            val.m_parametersList.AddRange(m_parametersList);
            return val;
        }

        /// <summary>
        /// Получить стандарт по его имени
        /// </summary>
        /// <param name="gostName"></param>
        /// <param name="gost"></param>
        /// <returns></returns>
        public static bool TryGetGost(string gostName, out RfConcreteGost gost)
        {
            TryUpdateGostsFromDB();
            gost = null;
            if (s_dicStandards == null)
                return false;

            if (!s_dicStandards.TryGetValue(gostName, out var foundedGost))
                return false;

            // Callers get a clone and never the cached instance, which keeps s_dicStandards from
            // being changed through a returned object.
            gost = foundedGost.GetClone();
            return true;
        }

        public static void TryUpdateGostsFromDB()
        { 
            // Loads only when nothing is cached yet. Once a non-empty dictionary is stored, later
            // database changes are not read again.
            if (s_dicStandards == null || s_dicStandards.Count == 0)
                s_dicStandards = GetStandardsFromDB(STANDARDS_DB_ID);
        }

        /// <summary>
        /// Получить сортированный словарь стандартов с их данными
        /// </summary>
        /// <param name="elementID"></param>
        /// <returns>Сортированный словарь. В качестве ключа - имя стандарта</returns>
        private static SortedDictionary<string, RfConcreteGost> GetStandardsFromDB(long elementID)
        {
            var params_list = GetGostSizesFromDB(elementID);
            // Null and empty results both map to null, so TryUpdateGostsFromDB sees no cache and
            // tries again later.
            if (params_list is null)
                return null;
            if (params_list.Count == 0)
                return null;

            var result = new SortedDictionary<string, RfConcreteGost>();
            foreach (var item in params_list)
            {
                // Rows are grouped by their Standard column, and each group keeps the rows in the
                // order the database returned them.
                if (!result.TryGetValue(item.Standard, out var gost))
                {
                    gost = new RfConcreteGost(item.Standard);
                    result[item.Standard] = gost;
                }
                gost.m_parametersList.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Получить список всех ".Марок" из БД выбранного по ID элемента стандарта 
        /// </summary>
        /// <param name="elementID">ID элемента стандарта сортамента из БД</param>
        /// <returns>Список размеров из БД</returns>
        private static List<RfConcreteGostParams> GetGostSizesFromDB(long elementID)
        {
            // The column order here sets the row indices used below: 0 mark, 1 strength, 2
            // workability, 3 frost, 4 water, 5 standard. Reordering the names means changing the
            // indices too.
            var rows = RfDbReader.GetRowsFromTable(elementID, 
                new[] { "strConcrete_type",
                    "strConcrete_strength",
                    "strPlaceability_of_concrete",
                    "strFreezethaw_durability",
                    "strDrainage_capacity",
                    "strStandard"});
            if (rows == null)
                return null;

            List<RfConcreteGostParams> result = new List<RfConcreteGostParams>();
            foreach (var row in rows)
            {
                var item = new RfConcreteGostParams
                {
                    Mark = RfDbReader.ObjToString(row[0]),
                    StrengthClass = RfDbReader.ObjToString(row[1]),
                    Workability = RfDbReader.ObjToString(row[2]),
                    FrostResistant = RfDbReader.ObjToString(row[3]),
                    WaterResistant = RfDbReader.ObjToString(row[4]),
                    Standard = RfDbReader.ObjToString(row[5])
                };
                result.Add(item);
            }
            return result;
        }
    }

    /// <summary>
    /// Параметры бетона
    /// </summary>
    public struct RfConcreteGostParams
    {
        /// <summary>
        /// Ссылка на тот стандарт, которому принадлежит это Марка
        /// </summary>
        public string Standard { get; set; }

        public string WaterResistant { get; set; }//Водонепроницаемость бетона strDrainage_capacity

        public string FrostResistant { get; set; }//Морозостойкость бетона strFreezethaw_durability

        public string Workability { get; set; }//Удобоукладываемость бетона strPlaceability_of_concrete

        public string StrengthClass { get; set; }//Прочность бетона strConcrete_strength

        public string Mark { get; set; } //Тип бетона strConcrete_type
    }
}
