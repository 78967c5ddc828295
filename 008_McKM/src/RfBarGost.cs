/*
 * Loads bar size rows from one database table into a static cache keyed by standard name, where
 * each standard groups its rows by class in sorted key order. Every static accessor first calls
 * TryUpdateGostsFromDB, which loads lazily, and hands out clones, so callers can narrow their copy
 * with the Filter methods without touching the cache. Instance queries then find the nearest
 * diameter, the sorted diameters, or the minimum and maximum within a class. Clear drops the
 * cache, so the next static access reloads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
	public class RfBarGost
	{
        public const long STANDARDS_DB_ID = 5208108395960975369L;

        public bool IsEmply
        {
            get { return m_dicBarClasses.Count == 0; }
        }

        public string Standard
        {
            get;
            private set;
        }

        private static SortedDictionary<string, RfBarGost> s_dicStandards;

        /// <summary>
        /// Class name to its size rows. AddGostSize keeps one row per diameter in each class, and
        /// RemoveValuesByPredicate removes any class whose list becomes empty, so every class
        /// present has at least one row.
        /// </summary>
        private SortedDictionary<string, List<RfBarGostSizes>> m_dicBarClasses = new SortedDictionary<string, List<RfBarGostSizes>>();

        public static string[] Gosts
        {
            get
            {
                TryUpdateGostsFromDB();
                if (s_dicStandards == null)
                    return new string[0];

                return s_dicStandards.Keys.ToArray();
            }
        }

		public string[] GostClasses
		{
			get
			{
				return m_dicBarClasses.Keys.ToArray();
			}
		}

        public static RfBarGostSizes DefaultGostSizes
        {
            get;
            private set;
        }

        public static bool GostsInitialized
        {
            get
            {
                TryUpdateGostsFromDB();
                return s_dicStandards != null && s_dicStandards.Count > 0;
            }
        }

        public RfBarGost(string standard)
        {
            Standard = standard;
        }

        public bool ContainsGostClass(string gostClass)
        {
            return m_dicBarClasses.ContainsKey(gostClass);
        }

        /// <summary>
        /// Without a class, this searches the first class in SortedDictionary key order, which is
        /// the alphabetically smallest class name. On failure the out value is a default struct
        /// with a null class and diameter 0.
        /// </summary>
        public bool TryGetNearestSizes(double diameter, out RfBarGostSizes size)
        {
            size = new RfBarGostSizes();
            if (m_dicBarClasses.Count == 0)
                return false;

            var sizesList = m_dicBarClasses.First().Value;
            if (sizesList.Count == 0)
                return false;

            size = GetNearestSizes(diameter, sizesList);
            return true;
        }

        public bool TryGetNearestSizes(string gostClass, double diameter, out RfBarGostSizes size)
        {
            size = new RfBarGostSizes();
            List<RfBarGostSizes> sizesList;
            if (!m_dicBarClasses.TryGetValue(gostClass, out sizesList)
                || sizesList == null
                || sizesList.Count == 0)
                return false;

            size = GetNearestSizes(diameter, sizesList);
            return true;
        }

        /// <summary>
        /// Linear scan with a strict less-than comparison, so on a tie the earlier row wins.
        /// Example: diameters 10, 12, 16 and a query of 13 give diffs 3, 1, 3, so 12 is returned.
        /// The scan returns at once when FEQ holds for the diff and 0. The callers guarantee that
        /// sizesList is non-empty, which sizesList[0] requires.
        /// </summary>
        private RfBarGostSizes GetNearestSizes(double diameter, List<RfBarGostSizes> sizesList)
        {
            double bestDiff = double.MaxValue;
            RfBarGostSizes bestSize = sizesList[0];

            foreach (var item in sizesList)
            {
                var diff = Math.Abs(item.Diameter - diameter);
                if (diff < bestDiff)
                {
                    if (Pelvira.Util.FEQ(diff, 0))
                        return item;

                    bestDiff = diff;
                    bestSize = item;
                }
            }

            return bestSize;
        }

        /// <summary>
        /// Gets the diameters of the given standard class sorted in ascending order
        /// </summary>
        public double[] GetSortedDiameters(string gostClass)
        {
            var sizes = GetGostSizesList(gostClass);
            if (sizes == null)
                return new double[0];

            return sizes.Select(d => d.Diameter).OrderBy(d => d).ToArray();
        }

        public bool GetMinDiameter(string gostClass, out double rMinD)
        {
            rMinD = 0;
            var sizes = GetGostSizesList(gostClass);
            if (sizes == null || sizes.Count == 0)
                return false;

            rMinD = sizes.Min(s => s.Diameter);
            return true;
        }

        public bool GetMaxDiameter(string gostClass, out double rMaxD)
        {
            // On failure the out value is double.MaxValue rather than 0, the opposite of the value
            // GetMinDiameter sets.
            rMaxD = double.MaxValue;
            var sizes = GetGostSizesList(gostClass);
            if (sizes == null || sizes.Count == 0)
                return false;

            rMaxD = sizes.Max(s => s.Diameter);
            return true;
        }

        /// <summary>
        /// Returns null for an unknown class, unlike GetSortedDiameters, which returns an empty
        /// array in that case.
        /// </summary>
        public RfBarGostSizes[] GetGostSizesArray(string gostClass)
        {
            List<RfBarGostSizes> sizesList;
            if (!m_dicBarClasses.TryGetValue(gostClass, out sizesList))
                return null;

            return sizesList.ToArray();
        }

        /// <summary>
        /// Keys are collected first and removed afterwards, because removing entries from a
        /// SortedDictionary while enumerating it throws. Requested classes that are missing are
        /// ignored.
        /// </summary>
        public void FilterByClasses(IEnumerable<string> classesColl)
        {
            var hs = new HashSet<string>(classesColl);

            var toRemove = new List<string>();
            foreach (var key in m_dicBarClasses.Keys)
            {
                if (!hs.Contains(key))
                    toRemove.Add(key);
            }

            foreach (var key in toRemove)
            {
                m_dicBarClasses.Remove(key);
            }

        }

        public void FilterByMinDiameter(double minDiam)
        {
            RemoveValuesByPredicate(s => Pelvira.Util.FLT(s.Diameter, minDiam));
        }

        public void FilterByMaxDiameter(double maxDiam)
        {
            RemoveValuesByPredicate(s => Pelvira.Util.FGT(s.Diameter, maxDiam));
        }

        /// <summary>
        /// RemoveAll changes only the list values, never the dictionary, so it is allowed inside
        /// the enumeration. Classes left empty are removed afterwards. This keeps IsEmply and the
        /// Count checks in TryGetNearestSizes meaningful.
        /// </summary>
        private void RemoveValuesByPredicate(Predicate<RfBarGostSizes> match)
        {
            var emptyKeys = new List<string>();
            foreach (var kvp in m_dicBarClasses)
            {
                kvp.Value.RemoveAll(match);
                if (kvp.Value.Count == 0)
                    emptyKeys.Add(kvp.Key);
            }

            foreach (var key in emptyKeys)
            {
                m_dicBarClasses.Remove(key);
            }
        }

        private List<RfBarGostSizes> GetGostSizesList(string gostClass)
        {
            List<RfBarGostSizes> sizesList;
            if (!m_dicBarClasses.TryGetValue(gostClass, out sizesList))
                return null;

            return sizesList;
        }

        private void AddGostSize(RfBarGostSizes size)
        {
            List<RfBarGostSizes> list;
            if (!m_dicBarClasses.TryGetValue(size.StandardClass, out list))
            {
                list = new List<RfBarGostSizes>();
                m_dicBarClasses[size.StandardClass] = list;
            }

            // A row whose diameter is FEQ to one already in its class is dropped, so the first
            // such database row wins.
            if (!list.Any(d => Pelvira.Util.FEQ(d.Diameter, size.Diameter)))
                list.Add(size);

        }

        /// <summary>
        /// RfBarGostSizes is a struct, so new List(kvp.Value) copies the values. Filtering or
        /// removing rows in the clone leaves the cached instance unchanged.
        /// </summary>
        public RfBarGost GetClone()
        {
            var res = new RfBarGost(Standard);
            foreach (var kvp in m_dicBarClasses)
            {
                res.m_dicBarClasses.Add(kvp.Key, new List<RfBarGostSizes>(kvp.Value));
            }
            return res;
        }

        /// <summary>
        /// Setting the field to null makes the next static accessor reload from the database.
        /// </summary>
        public static void Clear()
        {
            if (s_dicStandards != null)
                s_dicStandards.Clear();

            s_dicStandards = null;
        }

        public static List<RfBarGost> GetGostsList()
        {
            TryUpdateGostsFromDB();

            var lst = new List<RfBarGost>();

            if (s_dicStandards == null)
                return lst;

            foreach (var gost in s_dicStandards.Values)
            {
                lst.Add(gost.GetClone());
            }
            return lst;
        }

        /// <summary>
        /// A standard is included once if it contains any of the requested classes. Its clone is
        /// then filtered down to all the requested classes it has. The result is ordered by
        /// standard name. classesColl is enumerated several times, so it must be re-enumerable.
        /// </summary>
        public static List<RfBarGost> GetGostsByClasses(IEnumerable<string> classesColl)
        {
            TryUpdateGostsFromDB();

            if (s_dicStandards == null)
                return new List<RfBarGost>(0);

            var dic = new SortedDictionary<string, RfBarGost>();

            foreach (var sClass in classesColl)
            {
                foreach (var gost in s_dicStandards.Values)
                {
                    if (gost.m_dicBarClasses.ContainsKey(sClass) && !dic.ContainsKey(gost.Standard))
                    {
                        var newGost = gost.GetClone();
                        newGost.FilterByClasses(classesColl);
                        dic.Add(newGost.Standard, newGost);
                    }
                }
            }

            return dic.Values.ToList();
        }

        public static bool ContainsGost(string gostName)
        {
            TryUpdateGostsFromDB();
            return s_dicStandards != null && s_dicStandards.ContainsKey(gostName);
        }

        public static bool TryGetGost(string gostName, out RfBarGost gost)
        {
            TryUpdateGostsFromDB();

            gost = null;
            if (s_dicStandards == null)
                return false;

            RfBarGost rfGost;
            if (!s_dicStandards.TryGetValue(gostName, out rfGost))
                return false;

            gost = rfGost.GetClone();
            return true;
        }

        /// <summary>
        /// Reloads when the cache is null or empty. When the database yields no rows, the cache
        /// stays null and every later static call tries again. DefaultGostSizes becomes the first
        /// row read, or a default struct.
        /// </summary>
        public static void TryUpdateGostsFromDB()
        {
            if (s_dicStandards == null || s_dicStandards.Count == 0)
            {
                RfBarGostSizes defSize;
                s_dicStandards = GetStandardsFromDB(STANDARDS_DB_ID, out defSize);
                DefaultGostSizes = defSize;
            }
        }

        /// <summary>
        /// Rows are grouped by their Standard column into RfBarGost objects, then by StandardClass
        /// inside each one. Null is returned for both a failed read and an empty table.
        /// </summary>
        private static SortedDictionary<string, RfBarGost> GetStandardsFromDB(long elementID, out RfBarGostSizes firstSize)
        {
            var lst = GetGostSizesFromDB(elementID);
            firstSize = new RfBarGostSizes();
            if (lst == null)
                return null;

            if (lst.Count == 0)
                return null;

            firstSize = lst[0];
            var dic = new SortedDictionary<string, RfBarGost>();
            foreach (var barGost in lst)
            {
                RfBarGost kmGost;
                if (!dic.TryGetValue(barGost.Standard, out kmGost))
                {
                    kmGost = new RfBarGost(barGost.Standard);
                    dic[barGost.Standard] = kmGost;
                }
                kmGost.AddGostSize(barGost);
            }

            return dic;
        }

        private static List<RfBarGostSizes> GetGostSizesFromDB(long elementID)
        {
            // The array index of each column must match the row[i] index used below. Reordering
            // this array without updating the mapping would put values into the wrong properties.
            var columns = new string[]
            {
                "strGostDesignation", //0
                "rYieldStress", //1
                "rTensile strength", //2
                "rTensileStrain", //3 
                "strHorizontalBarDesignation", //4
                "strMaterial", //5
                "bDiameterIsRecomended", //6
                "dHorizontalBar",//7
                "rSectionArea",//8
                "mas1",  //9
                "strBarDesignation",//10
                "strStandard",//11
                "strRad",//12
            };

            // A null result is passed on as null rather than an empty list, which
            // GetStandardsFromDB then treats as no data.
            var rows = RfDbReader.GetRowsFromTable(elementID, columns);

            if (rows == null)
                return null;

            var lst = new List<RfBarGostSizes>();
            foreach (var row in rows)
            {
                var stdSizes = new RfBarGostSizes()
                {
                    StandardClass = RfDbReader.ObjToString(row[0]),
                    YieldStress = RfDbReader.ObjToString(row[1]),
                    TensileStrength = RfDbReader.ObjToString(row[2]),
                    TensileStrain = RfDbReader.ObjToString(row[3]),
                    HorizontalBarDesignation = RfDbReader.ObjToString(row[4]),
                    Material = RfDbReader.ObjToString(row[5]),
                    DiameterRecommended = RfDbReader.ObjToBool(row[6]),
                    Diameter = RfDbReader.ObjToDouble(row[7]),
                    SectionArea = RfDbReader.ObjToDouble(row[8]),
                    RunningMeterMass = RfDbReader.ObjToDouble(row[9]),
                    BarDesignation = RfDbReader.ObjToString(row[10]),
                    Standard = RfDbReader.ObjToString(row[11]),
                    BendRadiusCoefficient = RfDbReader.ObjToString(row[12])
                };


                lst.Add(stdSizes);
            }

            return lst;

        }
    }
}
