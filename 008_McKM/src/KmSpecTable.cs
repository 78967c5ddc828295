/*
 * Builds and refreshes a rolled-metal specification table. Every plate, profile part, catalogue
 * part, fence and pile reachable from a context group or fence becomes a KmProfileDescription.
 * These are grouped by profile name, metal and designation, and masses are summed into one column
 * per subheader before being written into m_Table. FillSpecificationTable is the driver, and its
 * order matters: InitDescriptions, GroupByProfile, InitColumnInfo and CalculateMass each read the
 * shared fields the previous step left. The drawing code then uses the row count and column map
 * they produced. ShowUpdatedTable, CreateTable and UpdateTables decide whether a table is created
 * or refilled, and they call LoadParams first so rounding and the grouping mode are current.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Symbols.Tables;
using Pelvira.DatabaseServices;
using McKM.Resources;
using McKM.UI.ViewModels;
using System.Linq;
using Pelvira.DataServices;
 
namespace McKM
{
    /// <summary>
    /// One instance holds the state of one fill at a time. Descriptions, groups, the column map and
    /// per-material totals are rebuilt on each FillSpecificationTable call, while the component
    /// cache and the comment cache persist across calls.
    /// </summary>
    public class KmSpecTable : KmCmnFunctionsOfTable
    {
        /// <summary>
        /// One row source: a part or component reduced to profile name, metal name, designation,
        /// scaled mass, sort category and the keys (assembly id or name, or object type) that pick
        /// its mass column.
        /// </summary>
        protected class KmProfileDescription
        {
            /// <summary>
            /// First grouping key and the text of column 0; builders append the standard to a
            /// catalogue comment unless the comment already contains it.
            /// </summary>
            public string m_sProfileName;
            public string m_sMaterial;
            public string m_sStandardMaterial;
            /// <summary>
            /// Second grouping key and the text of column 1, built as material, then a newline and
            /// the material standard when there is one.
            /// </summary>
            public string m_sMetalName;
            /// <summary>
            /// Third grouping key and the text of column 2; its string comparison is the last
            /// name-based sort key.
            /// </summary>
            public string m_sDesignation;
            /// <summary>
            /// Number parsed from the designation by GetDoubleFromString; it decides order only
            /// between descriptions whose designations differ as strings. It stays 0 where a
            /// builder does not set it (plates, metal rolling, catalogue components, fence boards).
            /// </summary>
            public double m_dblSizeFromDesignation;
            /// <summary>
            /// Already divided by 1000 and multiplied by every count that applies, so CalculateMass
            /// only adds these values.
            /// </summary>
            public double m_dblMass;
            /// <summary>
            /// Sort category, the first sort key: 1 to 5 for recognised profile and tube subtypes
            /// from GetCategory, 6 for all other builders; lower sorts first.
            /// </summary>
            public int m_nCategory;
            /// <summary>
            /// Assembly column key set by setAssemblyName: the root group name in assembly mode,
            /// the plural assembly type in assembly-type mode.
            /// </summary>
            public string msAssemblyName;
            /// <summary>
            /// Root group id; used as the column key only in assembly mode, where two assemblies
            /// with the same name still get separate columns.
            /// </summary>
            public string msAssemblyId;
            /// <summary>
            /// Object-type column key used in element-type mode; GetColumnIndex and InitColumnInfo
            /// skip a null value.
            /// </summary>
            public string mObjType = "";
        };

        /// <summary>
        /// Leaf of the three-level grouping: descriptions sharing profile, metal name and
        /// designation, plus their per-column mass sums.
        /// </summary>
        protected class GroupedByProfileMetalAndDesignation
        {
            /// <summary>
            /// Sized to GetColumnsCount() by CalculateMass; element i is the mass for subheader
            /// column i, rounded up when m_bShowSumOfRoundMass is set.
            /// </summary>
            public double[] m_aDesignationMass;
            public List<KmProfileDescription> m_aObjects = new List<KmProfileDescription>();
        };
        /// <summary>
        /// Middle level: the designations of one metal within one profile, with column-wise totals
        /// of those designations.
        /// </summary>
        protected class GroupedByProfileAndMetal
        {
            /// <summary>
            /// Column-wise sum of this metal's designation arrays; DrawElements writes it on the
            /// metal's total row.
            /// </summary>
            public double[] m_aMetalMass;

            // <Designation, Descriptions>
            public Dictionary<string, GroupedByProfileMetalAndDesignation> m_aGroupedByProfileMetalAndDesignation = new Dictionary<string, GroupedByProfileMetalAndDesignation>();
        };
        /// <summary>
        /// Top level: the metals of one profile and the profile's column-wise totals.
        /// </summary>
        protected class GroupedByProfile
        {
            /// <summary>
            /// Column-wise sum of the metal arrays, written on the profile's closing total row.
            /// </summary>
            public double[] m_aProfileMass;

            // <MetalName, Descriptions>
            public Dictionary<string, GroupedByProfileAndMetal> m_aGroupedByProfileAndMetal = new Dictionary<string, GroupedByProfileAndMetal>();
        };
        /// <summary>
        /// Flat list filled by InitDescriptions through the Add... builders; GroupByProfile sorts
        /// it in place before grouping.
        /// </summary>
        protected List<KmProfileDescription> m_aDescriptions = new List<KmProfileDescription>();
        /// <summary>
        /// Profile name to its groups; cleared and rebuilt by GroupByProfile, read by
        /// CalculateMass, GetProfiles, GetMetals and DrawElements.
        /// </summary>
        protected Dictionary<string, GroupedByProfile> m_aGroupedByProfile = new Dictionary<string, GroupedByProfile>();
        /// <summary>
        /// Position i here matches index i in m_ObjectType2Index, so captions written from this
        /// list line up with the masses.
        /// </summary>
        protected List<string> m_aOrderOfSubheaders = new List<string>(); // порядок подзаголовков, имена столбцов под колонкой "масса детали"
        /// <summary>
        /// Keys are assembly ids, assembly names or object types depending on mnGroupedType; a
        /// single empty-string key is added when none are found, so at least one column exists.
        /// </summary>
        protected Dictionary<string, int> m_ObjectType2Index = new Dictionary<string, int>(); // соответствие имен столбцов под масса детали с индексом колонок
        /// <summary>
        /// The culture's currency decimal separator, read once in the constructor;
        /// GetDoubleFromString accepts only its first character inside a number.
        /// </summary>
        protected string m_sCurrentDecimalSeparator = "";
        protected bool m_bDecimalSeparatorIsPoint;
        /// <summary>
        /// When true, each designation sum is rounded up before it feeds metal, profile and
        /// material totals, so totals add the figures shown; SetDoubleToCell then only rounds to
        /// the digit count.
        /// </summary>
        protected bool m_bShowSumOfRoundMass = true;
        /// <summary>
        /// Unit text appended to the element-mass and overall-mass captions.
        /// </summary>
        protected string m_sMassMeasureUnit;
        /// <summary>
        /// Material standard read from parameter 22001 in InitDescriptions; piles and fences use it
        /// as their material standard because their own data gives only the grade.
        /// </summary>
        private string msCurrentStandardMaterial;
        /// <summary>
        /// Context group stored by the group overload of ShowUpdatedTable; when non-null,
        /// InitDescriptions counts the group as assembly occurrences inside it.
        /// </summary>
        private KmGroup mCtxGroup;
        /// <summary>
        /// Plates and fence boards whose standard text equals this value are left out of the
        /// specification.
        /// </summary>
        const string PlateGOST_14918_80 = "ГОСТ 14918-80";
        /// <summary>
        /// This UID and the next one mark plates whose designation comes from the catalogue
        /// object's strSimplePosition and which share the sheets column.
        /// </summary>
        public const long PlateUID_TU_36_26_11_5_89 = 5460401543682660961L;
        public const long PlateUID_GOST_8568_77 = 5191166134606157656L;

        // Лист ГОСТ Р 57836-2020 Сталь листовая горячеоцинкованная с непрерывных линий 
        // UID = XE7.5oQ(Ny$cV0U
        public const long PlateUID_GOST14918_2020 = 4840992564443076208L;

        protected bool m_bAddEmptyColumns;
        /// <summary>
        /// Per-material column totals built by CalculateMass and written by DrawMetalMass. They are
        /// keyed by m_sMaterial, not by metal name, so metals that differ only in material standard
        /// add into one row.
        /// </summary>
        private Dictionary<string, double[]> m_aCmnMetalMass = new Dictionary<string, double[]>();
        /// <summary>
        /// Digits shown after the point, read from parameter 33101 by LoadParams; GetRoundValue
        /// falls back to one digit when the value is outside 0..9.
        /// </summary>
        protected int mnCountValuesAfterPoint;
        /// <summary>
        /// Parts of a pile handled by AddPileComponent; kShellElement is accepted but produces no
        /// row.
        /// </summary>
        protected enum PileComponent { kBasicElement = 0, kHeadElement, kThinEndElement, kShellElement, kConnectElement };

        /// <summary>
        /// Captures the culture's separator and sets the unit shown in mass captions; an exception
        /// leaves the field defaults.
        /// </summary>
        public KmSpecTable()
        {
            try
            {
                m_sCurrentDecimalSeparator = NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;
                // Example: with a culture whose separator is a comma this is false, so
                // AdaptToCurrentDecimalSeparator turns "3.5" into "3,5".
                m_bDecimalSeparatorIsPoint = m_sCurrentDecimalSeparator.CompareTo(".") == 0;
                m_sMassMeasureUnit = Strings.Tbl_Ton;
                mbUnattachTable = false;
            }
            catch { };
        }

        #region Base logic

        /// <summary>
        /// Fills every mass array bottom-up: descriptions into designation sums, designation sums
        /// into metal sums, and metal sums into profile sums and per-material totals. It returns
        /// false when there are no columns or a description maps to no column, which aborts the
        /// whole fill. GroupByProfile and InitColumnInfo must run first.
        /// </summary>
        protected bool CalculateMass()
        {
            try
            {
                // Totals are rebuilt from scratch each call, so an update never adds to the
                // figures of the previous fill.
                m_aCmnMetalMass.Clear();
                var numOfColumns = GetColumnsCount();
                if (numOfColumns <= 0)
                    return false;
                foreach (var kvpProf in m_aGroupedByProfile)
                {
                    GroupedByProfile descsGropedByProfile = kvpProf.Value;
                    // A fresh array on each call drops sums from the previous fill and matches the
                    // current column count.
                    descsGropedByProfile.m_aProfileMass = new double[numOfColumns];
                    foreach (var kvpMet in descsGropedByProfile.m_aGroupedByProfileAndMetal)
                    {
                        GroupedByProfileAndMetal descsGropedByProfileAndMetal = kvpMet.Value;
                        descsGropedByProfileAndMetal.m_aMetalMass = new double[numOfColumns];
                        foreach (var kvpDes in descsGropedByProfileAndMetal.m_aGroupedByProfileMetalAndDesignation)
                        {
                            GroupedByProfileMetalAndDesignation descsGroupedByProfileMetalAndDesignation = kvpDes.Value;
                            descsGroupedByProfileMetalAndDesignation.m_aDesignationMass = new double[numOfColumns];
                            foreach (var desc in descsGroupedByProfileMetalAndDesignation.m_aObjects)
                            {
                                int indexColumn = GetColumnIndex(desc);
                                // A description with no column means the column map and the
                                // descriptions disagree; the method fails rather than drop that
                                // mass from every total.
                                if (indexColumn < 0 || indexColumn >= numOfColumns)
                                    return false;
                                descsGroupedByProfileMetalAndDesignation.m_aDesignationMass[indexColumn] += desc.m_dblMass;
                            }
                            // Rounding each designation sum up before adding it upward keeps
                            // totals equal to the sum of printed figures. Example with 2 digits:
                            // sums 0.101 and 0.102 print as 0.11 and 0.11 and the metal total is
                            // 0.22, where rounding 0.203 up would give 0.21.
                            if (m_bShowSumOfRoundMass)
                            {
                                for (int nCol = 0; nCol < numOfColumns; nCol++)
                                    descsGroupedByProfileMetalAndDesignation.m_aDesignationMass[nCol] = GetRoundValue(descsGroupedByProfileMetalAndDesignation.m_aDesignationMass[nCol]);
                            }
                            for (int nCol = 0; nCol < numOfColumns; nCol++)
                            {
                                descsGropedByProfileAndMetal.m_aMetalMass[nCol] += descsGroupedByProfileMetalAndDesignation.m_aDesignationMass[nCol];
                            }
                        }
                        for (int nCol = 0; nCol < numOfColumns; nCol++)
                        {
                            descsGropedByProfile.m_aProfileMass[nCol] += descsGropedByProfileAndMetal.m_aMetalMass[nCol];
                        }
                        // add to Common calculating
                        string sStandardMaterial = "";
                        // The material of the first description in the first non-empty designation
                        // keys the whole metal group; a group with no descriptions keys on the
                        // empty string.
                        foreach (var kvpDes in descsGropedByProfileAndMetal.m_aGroupedByProfileMetalAndDesignation)
                        {
                            List<KmProfileDescription> descsGropedByProfileMetalAndDesignation = kvpDes.Value.m_aObjects;
                            if (descsGropedByProfileMetalAndDesignation.Count <= 0)
                                continue;
                            sStandardMaterial = descsGropedByProfileMetalAndDesignation[0].m_sMaterial;
                            break;
                        }
                        double[] arCmnMetMassOfStd = new double[3] { 0.0, 0.0, 0.0 };
                        // TryGetValue overwrites the three-element starter array; for a new
                        // material a column-sized array is made, summed into and added below.
                        bool isFounded = m_aCmnMetalMass.TryGetValue(sStandardMaterial, out arCmnMetMassOfStd);
                        if (!isFounded)
                            arCmnMetMassOfStd = new double[numOfColumns];

                        for (var nCol = 0; nCol < numOfColumns; nCol++)
                            arCmnMetMassOfStd[nCol] += descsGropedByProfileAndMetal.m_aMetalMass[nCol];

                        if (!isFounded)
                            m_aCmnMetalMass.Add(sStandardMaterial, arCmnMetMassOfStd);
                    }
                }
                return true;
            }
            catch { };
            return false;
        }

        /// <summary>
        /// Number of designation rows under one metal of one profile; 0 when either key is absent
        /// or on an exception.
        /// </summary>
        protected int GetSubElementCount(string msProfileName, string sMetalName)
        {
            try
            {
                GroupedByProfile entriesGroupedByProfile;
                if (!m_aGroupedByProfile.TryGetValue(msProfileName, out entriesGroupedByProfile))
                    return 0;
                GroupedByProfileAndMetal entriesGroupedByProfileAndMetal;
                if (!entriesGroupedByProfile.m_aGroupedByProfileAndMetal.TryGetValue(sMetalName, out entriesGroupedByProfileAndMetal))
                    return 0;
                return entriesGroupedByProfileAndMetal.m_aGroupedByProfileMetalAndDesignation.Count;
            }
            catch { };
            return 0;
        }
        /// <summary>
        /// Returns the live key collection of the profile's metal dictionary, so the grouping must
        /// not change while callers enumerate it; a null, empty or unknown name gives an empty
        /// list.
        /// </summary>
        protected ICollection<string> GetMetals(string msProfileName)
        {
            try
            {
                if (String.IsNullOrEmpty(msProfileName))
                    return new List<string>(); ;
                GroupedByProfile entriesGroupedByProfile;
                if (!m_aGroupedByProfile.TryGetValue(msProfileName, out entriesGroupedByProfile))
                    return new List<string>();
                return entriesGroupedByProfile.m_aGroupedByProfileAndMetal.Keys;
            }
            catch { };
            return new List<string>();
        }
        /// <summary>
        /// Profile names in the order the grouping dictionary enumerates them, which is the order
        /// the profile blocks are drawn.
        /// </summary>
        protected ICollection<string> GetProfiles()
        {
            return m_aGroupedByProfile.Keys;
        }
        /// <summary>
        /// Sort order for descriptions: category, then profile name, metal name and designation by
        /// string comparison. Only when designations differ does the parsed size decide, and equal
        /// sizes then compare as equal. Example: with equal categories and names, "20F1" and
        /// "3,5F1" differ as strings, so sizes 20 and 3.5 (comma separator) put "3,5F1" first.
        /// </summary>
        protected static int CompareBriefDescription(KmProfileDescription x, KmProfileDescription y)
        {
            try
            {
                // A null on either side sorts as less; an exception, such as from a null name,
                // also returns -1.
                if (x == null || y == null)
                    return -1;
                // Categories set by the builders are between 1 and 6, so the difference has the
                // sign the comparison needs.
                int nResult = x.m_nCategory - y.m_nCategory;
                if (nResult != 0)
                    return nResult;

                nResult = x.m_sProfileName.CompareTo(y.m_sProfileName);
                if (nResult != 0)
                    return nResult;

                nResult = x.m_sMetalName.CompareTo(y.m_sMetalName);
                if (nResult != 0)
                    return nResult;

                nResult = x.m_sDesignation.CompareTo(y.m_sDesignation);
                if (nResult == 0)
                    return 0;

                if (x.m_dblSizeFromDesignation == y.m_dblSizeFromDesignation)
                    return 0;
                if (x.m_dblSizeFromDesignation > y.m_dblSizeFromDesignation)
                    return 1;
                else
                    return -1;
            }
            catch { };
            return -1;
        }
        /// <summary>
        /// Rounds up, not to nearest, to mnCountValuesAfterPoint digits. Example with 2 digits:
        /// 1.231 × 100 = 123.1, ceiling 124, result 1.24. With the setting outside 0..9 the factor
        /// stays 10, so 1.231 becomes 1.3.
        /// </summary>
        private double GetRoundValue(double dValue)
        {
            double dDegree = 10;
            if (mnCountValuesAfterPoint < 10 && mnCountValuesAfterPoint >= 0)
                dDegree = Math.Pow(10, mnCountValuesAfterPoint);
            return Math.Ceiling(dValue * dDegree) / dDegree;
        }
        /// <summary>
        /// Writes a mass as text, leaving the cell empty for exactly zero. The cell is touched only
        /// when the text differs, and mbUnattachTable then records the change; it returns false if
        /// rounding, formatting or the write throws.
        /// </summary>
        protected bool SetDoubleToCell(Cell cell, double dValue)
        {
            try
            {
                string sValue = "";
                if (dValue != 0)
                {
                    double dNewVal;
                    // Pre-rounded sums are already at the shown precision, so ordinary rounding
                    // only trims floating noise; otherwise the upward rounding happens here, at
                    // display time.
                    if (m_bShowSumOfRoundMass)
                        dNewVal = Math.Round(dValue, mnCountValuesAfterPoint);
                    else
                        dNewVal = GetRoundValue(dValue);
                    // ToString uses the current culture, so the separator matches the one captured
                    // in the constructor.
                    sValue = dNewVal.ToString();
                    if (Util.IsEmpty(sValue))
                        sValue = "0";
                }
                // Comparing first avoids rewriting unchanged cells and leaves mbUnattachTable
                // false when nothing changed.
                if (sValue.CompareTo(cell.Value) != 0)
                {
                    cell.Value = sValue;
                    mbUnattachTable = true;
                }
                return true;
            }
            catch { };
            return false;
        }
        /// <summary>
        /// Replaces every point with the culture separator when that separator is not a point; null
        /// or empty input gives "".
        /// </summary>
        protected string AdaptToCurrentDecimalSeparator(string sData)
        {
            try
            {
                if (string.IsNullOrEmpty(sData))
                    return "";
                if (m_bDecimalSeparatorIsPoint == false)
                    return sData.Replace(".", m_sCurrentDecimalSeparator);
                return sData;
            }
            catch { };
            return "";
        }
        /// <summary>
        /// Writes one profile block from nStartIndex and returns the next free row through
        /// nNewFreeIndex. Example with metal A (2 designations) and metal B (1): rows s and s+1 are
        /// A's designations, s+2 A's total, s+3 B's designation, s+4 B's total, s+5 the profile
        /// total, and nNewFreeIndex is s+6. CalculateMass must have filled the arrays.
        /// </summary>
        protected bool DrawElements(string msProfileName, int nStartIndex, out int nNewFreeIndex)
        {
            try
            {
                nNewFreeIndex = nStartIndex;
                if (string.IsNullOrEmpty(msProfileName))
                    return false;
                int nCountRows = 0;
                var aMetals = GetMetals(msProfileName);
                foreach (var sMetalName in aMetals)
                    nCountRows += GetSubElementCount(msProfileName, sMetalName) + 1;
                // One more row for the profile total; this equals what GetRowCountForElements
                // counts for the profile, so the reserved body rows match what is drawn.
                nNewFreeIndex = nStartIndex + nCountRows + 1;
                if (nCountRows > 1)
                {
                    // The profile name cell spans every metal row but not the profile total row
                    // below them.
                    McTable.RectRange range = new McTable.RectRange(0, nStartIndex, 0, nStartIndex + nCountRows - 1);
                    m_Table.Merge(range);
                }
                // Объединение ячеек в колонке Наименование профиля
                m_Table[nStartIndex, 0].Value = msProfileName;
                // The profile total row sits right under the merged name and carries the
                // all-profiles caption.
                m_Table[nStartIndex + nCountRows, 0].Value = Strings.Tbl_AllProfiles;
                // Рассчет масс элементов
                int numOfColumns = GetColumnsCount();
                if (numOfColumns <= 0)
                    return false;
                GroupedByProfile entriesGroupedByProfile = m_aGroupedByProfile[msProfileName];
                // Mass columns start at 4: columns 0 to 3 hold profile, metal, designation and the
                // row number.
                for (int nCol = 0; nCol < numOfColumns; nCol++)
                    SetDoubleToCell(m_Table[nStartIndex + nCountRows, 4 + nCol], entriesGroupedByProfile.m_aProfileMass[nCol]);
                // The last column holds the sum across all subheader columns of the row.
                int nCommonMassCol = 4 + numOfColumns;
                SetDoubleToCell(m_Table[nStartIndex + nCountRows, nCommonMassCol], entriesGroupedByProfile.m_aProfileMass.Sum());
                int nStartElmIndex = nStartIndex;
                // Название сплава и масса по сплавам в пределах каждого профиля 
                foreach (var sMetalName in aMetals)
                {
                    // nCountRows is reused here for the designation count of one metal.
                    nCountRows = GetSubElementCount(msProfileName, sMetalName);
                    // Объединение ячеек в колонке Наименование сплава
                    if (nCountRows > 1)
                    {
                        // The metal name cell spans the metal's designation rows; its total row
                        // lies directly below.
                        McTable.RectRange range = new McTable.RectRange(1, nStartElmIndex, 1, nStartElmIndex + nCountRows - 1);
                        m_Table.Merge(range);
                    }
                    m_Table[nStartElmIndex, 1].Value = sMetalName;
                    m_Table[nStartElmIndex + nCountRows, 1].Value = Strings.Tbl_InTotal;

                    GroupedByProfileAndMetal entriesGroupedByProfileAndMetal = m_aGroupedByProfile[msProfileName].m_aGroupedByProfileAndMetal[sMetalName];

                    for (int nCol = 0; nCol < numOfColumns; nCol++)
                    {
                        SetDoubleToCell(m_Table[nStartElmIndex + nCountRows, 4 + nCol], entriesGroupedByProfileAndMetal.m_aMetalMass[nCol]);
                    }
                    SetDoubleToCell(m_Table[nStartElmIndex + nCountRows, nCommonMassCol], entriesGroupedByProfileAndMetal.m_aMetalMass.Sum());
                    // Step past the designation rows and the metal total row to reach the next
                    // metal.
                    nStartElmIndex += nCountRows + 1;
                }
                // Обозначение и масса элементов из одного сплава
                nStartElmIndex = nStartIndex;
                // A second pass over the same metals fills the designation rows, restarting at the
                // block's first row.
                GroupedByProfile entriesGropedByProfile = m_aGroupedByProfile[msProfileName];
                foreach (var sMetalName in aMetals)
                {
                    foreach (string ms in entriesGropedByProfile.m_aGroupedByProfileAndMetal[sMetalName].m_aGroupedByProfileMetalAndDesignation.Keys)
                    {
                        // Column 2 gets the designation key itself.
                        m_Table[nStartElmIndex, 2].Value = ms;
                        GroupedByProfileMetalAndDesignation entriesGroupedByProfileMetalAndDesignation = m_aGroupedByProfile[msProfileName].m_aGroupedByProfileAndMetal[sMetalName].m_aGroupedByProfileMetalAndDesignation[ms];

                        for (int nCol = 0; nCol < numOfColumns; nCol++)
                            SetDoubleToCell(m_Table[nStartElmIndex, 4 + nCol], entriesGroupedByProfileMetalAndDesignation.m_aDesignationMass[nCol]);
                        SetDoubleToCell(m_Table[nStartElmIndex, nCommonMassCol], entriesGroupedByProfileMetalAndDesignation.m_aDesignationMass.Sum());
                        ++nStartElmIndex;
                    }
                    // The row skipped is the metal's "in total" row already filled by the previous
                    // loop.
                    ++nStartElmIndex;  // empty line after 
                }

                return true;
            }
            catch { };
            // On failure the caller gets the start row back and stops the fill.
            nNewFreeIndex = nStartIndex;
            return false;
        }
        /// <summary>
        /// Builds the header of a table without a template: a title row, a two-row column caption,
        /// a row of column numbers and nReserveForElements numbered body rows. Columns are 0
        /// profile, 1 metal, 2 designation, 3 row number, 4..3+nColNum one per subheader and
        /// 4+nColNum the overall mass. It returns false for a missing table, a negative reserve or
        /// no columns.
        /// </summary>
        protected bool DrawTableCaption(int nReserveForElements, int nColNum)
        {
            try
            {
                if (m_Table == null)
                    return false;
                if (nReserveForElements < 0 || nColNum <= 0)
                    return false;
                //Set specification table header
                m_Table.DefaultCell.HorizontalTextAlign = HorizTextAlign.Center;
                m_Table.DefaultCell.VerticalTextAlign = VertTextAlign.Center;
                m_Table.DefaultCell.HorzFits = HorizontalFitsEnum.None;
                // Five fixed columns plus one per subheader.
                m_Table.Columns.AddRange(0, 5 + nColNum);
                m_Table.Rows.AddRange(0, nReserveForElements + 3);
                m_Table.Rows.InsertSection(SectionTypeEnum.Header, 0);
                // The title spans every column of row 0.
                McTable.RectRange range = new McTable.RectRange(0, 0, 4 + nColNum, 0);
                m_Table.Merge(range);
                // The title row gets larger text, a taller row and heavy borders on all sides.
                m_Table[0, 0].TextHeight = 3.5;
                m_Table.Rows[0].Height = 10.0;
                m_Table[0, 0].Value = Strings.Tbl_Specification;
                foreach (var cell in m_Table.Rows[0].Cells)
                    cell.SetBorderLineweight(BorderTypesEnum.All, Cell.MakeLinewidth(LineweightEnum.LineWeight80));

                // Captions start at row 2: row 2 holds main captions, row 3 (height 24) the
                // rotated subheaders, row 4 the column numbers, and the body begins at row 5.
                int hederStart = 2;
                m_Table.Rows[hederStart].Height = 8.0;
                m_Table.Rows[hederStart + 1].Height = 24;
                m_Table.Rows[hederStart + 2].Height = 4;
                int lastRow = 3 + nReserveForElements; // reserve for elements 
                // Rows from 5 up to lastRow − 1 get the body height.
                for (int i = hederStart + 3; i < lastRow; i++)
                    m_Table.Rows[i].Height = 8.0;
                // Fixed widths for the four leading columns; subheader columns get 15 and the
                // overall column 25.
                m_Table.Columns[0].Width = 30.0;
                m_Table.Columns[1].Width = 30.0;
                m_Table.Columns[2].Width = 30.0;
                m_Table.Columns[3].Width = 10.0;
                for (int i = 0; i < nColNum; i++)
                    m_Table.Columns[i + 4].Width = 15.0;
                int nCommonMassCol = 4 + nColNum;
                m_Table.Columns[nCommonMassCol].Width = 25.0;

                // These columns have no subheaders, so their caption cells span rows 2 and 3.
                int[] aColIndexes = new int[] { 0, 1, 2, 3, nCommonMassCol };

                for (int i = 0; i < aColIndexes.Length; i++)
                {
                    int nCol = aColIndexes[i];
                    range = new McTable.RectRange(nCol, hederStart, nCol, hederStart + 1);
                    m_Table.Merge(range);
                }
                // The element-mass caption spans all subheader columns in row 2; the subheader
                // names go into row 3 beneath it.
                range = new McTable.RectRange(4, hederStart, 3 + nColNum, hederStart);
                m_Table.Merge(range);
                m_Table[hederStart, 0].Value = Strings.Tbl_ProfileName;
                m_Table[hederStart, 1].Value = Strings.Tbl_MetalName;
                m_Table[hederStart, 2].Value = Strings.Tbl_Designation;
                m_Table[hederStart, 3].Value = Strings.Tbl_StrokeIndex;
                m_Table[hederStart, 4].Value = Strings.Tbl_ElementsMass + m_sMassMeasureUnit;
                int nCnt = 0;

                // Subheader names come from m_aOrderOfSubheaders, whose positions match the column
                // indexes used by the mass arrays.
                foreach (var msName in m_aOrderOfSubheaders)
                {
                    m_Table[hederStart + 1, 4 + nCnt].Value = msName;
                    m_Table[hederStart + 1, 4 + nCnt].TextAngle = 90;
                    ++nCnt;
                }
                m_Table[hederStart + 1, nCommonMassCol].Value = Strings.Tbl_CmnMass + m_sMassMeasureUnit;
                // Row 4 numbers every column from 1, e.g. 1 to 7 when there are two subheaders.
                for (int i = 0; i <= nCommonMassCol; i++)
                    m_Table[hederStart + 2, i].Value = (i + 1).ToString();

                // Filling programm numbers in specification
                for (int i = 3; i < lastRow; i++)
                {
                    // Row i + 2 gets i − 2, so the first body row, row 5, shows 1 and numbering
                    // runs through row nReserveForElements + 4.
                    m_Table[hederStart + i, 3].Value = (i - 2).ToString();
                }

                return true;
            }
            catch { };
            return false;

        }
        /// <summary>
        /// Files one description under profile name, metal name and designation, creating each
        /// level on first use. A null description returns false, and so does a null key, because
        /// Dictionary rejects it and the catch turns that into false; either stops GroupByProfile.
        /// </summary>
        protected bool AddToGroup(KmProfileDescription x)
        {
            try
            {
                if (x == null)
                    return false;
                GroupedByProfile descsGropedByProfile;
                if (!m_aGroupedByProfile.TryGetValue(x.m_sProfileName, out descsGropedByProfile))
                {
                    descsGropedByProfile = new GroupedByProfile();
                    m_aGroupedByProfile.Add(x.m_sProfileName, descsGropedByProfile);
                }
                GroupedByProfileAndMetal descsGroupedByProfileAndMetal;
                if (!descsGropedByProfile.m_aGroupedByProfileAndMetal.TryGetValue(x.m_sMetalName, out descsGroupedByProfileAndMetal))
                {
                    descsGroupedByProfileAndMetal = new GroupedByProfileAndMetal();
                    descsGropedByProfile.m_aGroupedByProfileAndMetal.Add(x.m_sMetalName, descsGroupedByProfileAndMetal);
                }
                GroupedByProfileMetalAndDesignation descsGroupedByProfileMetalAndDesignation;
                if (!descsGroupedByProfileAndMetal.m_aGroupedByProfileMetalAndDesignation.TryGetValue(x.m_sDesignation, out descsGroupedByProfileMetalAndDesignation))
                {
                    descsGroupedByProfileMetalAndDesignation = new GroupedByProfileMetalAndDesignation();
                    descsGroupedByProfileAndMetal.m_aGroupedByProfileMetalAndDesignation.Add(x.m_sDesignation, descsGroupedByProfileMetalAndDesignation);
                }
                // Duplicates are kept: several parts with the same three keys all land in one leaf
                // and their masses add up.
                descsGroupedByProfileMetalAndDesignation.m_aObjects.Add(x);
                return true;
            }
            catch { };
            return false;
        }
        /// <summary>
        /// Rebuilds the grouping from m_aDescriptions. Sorting first means profiles, metals and
        /// designations reach the dictionaries in category, name and size order.
        /// </summary>
        protected bool GroupByProfile()
        {
            try
            {
                m_aGroupedByProfile.Clear();
                Comparison<KmProfileDescription> comparison = KmSpecTable.CompareBriefDescription;
                m_aDescriptions.Sort(comparison);
                foreach (KmProfileDescription desc in m_aDescriptions)
                    if (!AddToGroup(desc))
                        return false;
                return true;
            }
            catch (Exception e)
            {
                // Only this step reports its exception; the other steps return false silently.
                McContext.DebugOutputMessage(e);
            };

            return false;
        }
        /// <summary>
        /// Counts the body rows the elements need: per profile one total row, per metal one total
        /// row, plus one row per designation. Example: one profile with metals of 2 and 1
        /// designations gives 1 + (1+2) + (1+1) = 6, the same 6 rows DrawElements advances.
        /// </summary>
        protected int GetRowCountForElements()
        {
            try
            {
                int nRowCount = 0;
                foreach (string sProfileName in GetProfiles())
                {
                    nRowCount++;
                    foreach (string sMetalName in GetMetals(sProfileName))
                    {
                        nRowCount++;
                        // Both lookups use keys taken from the grouping itself; the check only
                        // guards the count.
                        if (m_aGroupedByProfile.TryGetValue(sProfileName, out GroupedByProfile entriesGroupedByProfile) && entriesGroupedByProfile.m_aGroupedByProfileAndMetal.TryGetValue(sMetalName, out GroupedByProfileAndMetal entriesGroupedByProfileAndMetal))
                            nRowCount += entriesGroupedByProfileAndMetal.m_aGroupedByProfileMetalAndDesignation.Count;
                    }
                }
                return nRowCount;
            }
            catch { };
            return 0;
        }
        /// <summary>
        /// Reads the first number in a string: it skips to the first digit, then takes digits and
        /// the separator character until anything else. Examples with a comma separator: "20F1"
        /// gives 20, "3,5F1" gives 3.5, "t12" gives 12 and "2*2" gives 2. No digit or null gives 0,
        /// and text Convert cannot parse, such as "1..2" with a point separator, gives 0 through
        /// the catch.
        /// </summary>
        protected double GetDoubleFromString(string sLine)
        {
            try
            {
                double dbl = 0.0;
                if (sLine == null)
                    return dbl;
                int iStart = 0, iEnd = -1;
                int ii;
                for (ii = 0; ii < sLine.Length; ii++)
                {
                    if (Char.IsDigit(sLine[ii]))
                    {
                        iStart = ii;
                        break;
                    }
                }
                // No digit anywhere means size 0.
                if (ii >= sLine.Length)
                    return dbl;
                // Without a terminating character the number runs to the end of the string.
                iEnd = sLine.Length;
                for (ii = iStart + 1; ii < sLine.Length; ii++)
                {
                    // Only the first character of the separator is matched, and a sign or
                    // separator before the first digit is never part of the number.
                    if (Char.IsDigit(sLine[ii]) || sLine[ii] == m_sCurrentDecimalSeparator[0])
                        continue;
                    iEnd = ii;
                    break;
                }
                dbl = Convert.ToDouble(sLine.Substring(iStart, iEnd - iStart));
                return dbl;
            }
            catch { };
            return 0.0;
        }
        /// <summary>
        /// Appends a fixed set of nine sample descriptions spread over two profiles, several metals
        /// and object types, without clearing the list first; returns false only on an exception.
        /// </summary>
        protected bool InitTestDescriptions()
        {
            try
            {
                KmProfileDescription desc = new KmProfileDescription();
                desc.m_sProfileName = "Уголок";
                desc.m_sMetalName = "Чугуний";
                desc.m_sDesignation = "2*2";
                desc.m_dblMass = 5.0;
                // Sizes are parsed from the designations, e.g. "2*2" gives 2 and "6Fe" gives 6.
                desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
                desc.mObjType = "Колонны";
                m_aDescriptions.Add(desc);

                desc = new KmProfileDescription();
                desc.m_sProfileName = "Уголок";
                desc.m_sMetalName = "Свинец";
                desc.m_sDesignation = "3*2";
                desc.m_dblMass = 15.0;
                desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
                desc.mObjType = "Колонны";
                m_aDescriptions.Add(desc);

                desc = new KmProfileDescription();
                desc.m_sProfileName = "Уголок";
                desc.m_sMetalName = "Свинец";
                desc.m_sDesignation = "3*2";
                desc.m_dblMass = 0.001;
                desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
                desc.mObjType = "Связи";
                m_aDescriptions.Add(desc);

                desc = new KmProfileDescription();
                desc.m_sProfileName = "Швеллер";
                desc.m_sMetalName = "Золото";
                desc.m_sDesignation = "20F1";
                desc.m_dblMass = 10.0;
                desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
                desc.mObjType = "Балки";
                m_aDescriptions.Add(desc);

                desc = new KmProfileDescription();
                desc.m_sProfileName = "Швеллер";
                desc.m_sMetalName = "Золото";
                desc.m_sDesignation = "3,5F1";
                desc.m_dblMass = 10.0;
                desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
                desc.mObjType = "Балки";
                m_aDescriptions.Add(desc);

                desc = new KmProfileDescription();
                desc.m_sProfileName = "Швеллер";
                desc.m_sMetalName = "Мифрил";
                desc.m_sDesignation = "6Fe";
                desc.m_dblMass = 1.0;
                desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
                desc.mObjType = "Фермы";
                m_aDescriptions.Add(desc);

                desc = new KmProfileDescription();
                desc.m_sProfileName = "Швеллер";
                desc.m_sMetalName = "Мифрил";
                desc.m_sDesignation = "6Fa";
                desc.m_dblMass = 1.0;
                desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
                desc.mObjType = "Фахверки";
                m_aDescriptions.Add(desc);

                desc = new KmProfileDescription();
                desc.m_sProfileName = "Швеллер";
                desc.m_sMetalName = "Мифрил";
                desc.m_sDesignation = "6Fa";
                desc.m_dblMass = 71.0;
                desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
                desc.mObjType = "userTypes1";
                m_aDescriptions.Add(desc);

                desc = new KmProfileDescription();
                desc.m_sProfileName = "Швеллер";
                desc.m_sMetalName = "Мифрил";
                desc.m_sDesignation = "6Fa";
                desc.m_dblMass = 73.0;
                desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
                desc.mObjType = "userTypes2";
                m_aDescriptions.Add(desc);

                // Each sample material equals its metal name, giving one per-material total row
                // per sample metal.
                foreach (var it in m_aDescriptions)
                    it.m_sMaterial = it.m_sMetalName;

                return true;
            }
            catch { };
            return false;
        }
        /// <summary>
        /// Looks the name up among public parameters, then protected ones; an undefined value, null
        /// input or an exception gives "".
        /// </summary>
        public static string GetStringProperty(McParametricObject StdObj_ro, string sName)
        {
            try
            {
                if (StdObj_ro == null || sName == null)
                    return "";
                ExValue exval = StdObj_ro.Public.GetOrDefault(sName);
                if (exval.IsUndefined)
                {
                    exval = StdObj_ro.Protected.GetOrDefault(sName);
                }
                if (exval.IsUndefined)
                    return "";
                return exval.Value.ToString();
            }
            catch { };
            return "";
        }
        /// <summary>
        /// Breadth-first walk from activeGroup, or from the project's root groups of projType when
        /// activeGroup is null. Starting groups are always included; below them only subgroups with
        /// IncludeInSpecification are kept, and the walk does not go below a subgroup that is left
        /// out. Each level is appended before the next, so parents precede their children.
        /// </summary>
        public static List<KmGroup> GetAllSubGroups(KmGroup activeGroup, KmProject.PrjType projType)
        {
            try
            {
                List<KmGroup> rootGroups;
                if (activeGroup == null)
                {
                    // With no current project the result is empty.
                    KmProject projKM = KmProject.TryGetCurrent();
                    if (projKM == null)
                        return new List<KmGroup>();
                    rootGroups = projKM.GetRootGroups(projType);
                }
                else
                {
                    rootGroups = new List<KmGroup>();
                    rootGroups.Add(activeGroup);

                }
                List<KmGroup> groupsOnCurrentLevel = new List<KmGroup>();
                List<KmGroup> allSubGroups = new List<KmGroup>();
                List<KmGroup> subGroupsOnCurrentLevel = new List<KmGroup>();
                groupsOnCurrentLevel.AddRange(rootGroups);
                while (groupsOnCurrentLevel.Count > 0)
                {
                    allSubGroups.AddRange(groupsOnCurrentLevel);
                    subGroupsOnCurrentLevel.Clear();
                    foreach (var g in groupsOnCurrentLevel)
                    {
                        var subGrps = g.GetSubGroups();
                        foreach (var sg in subGrps)
                        {
                            // A subgroup left out here also drops its whole subtree, since only
                            // kept groups are expanded on the next level.
                            if (sg.IncludeInSpecification)
                                subGroupsOnCurrentLevel.Add(sg);
                        }
                    }
                    groupsOnCurrentLevel.Clear();
                    groupsOnCurrentLevel.AddRange(subGroupsOnCurrentLevel);
                }
                return allSubGroups;
            }
            catch { };
            return new List<KmGroup>();
        }
        /// <summary>
        /// Maps catalogue type and subtype to the first sort key: Profile I-Shape 1, Channel 2,
        /// Angle 5; Tube Square 3, Round 4; anything else, including a missing property, 6.
        /// </summary>
        protected int GetCategory(McParametricObject StdObj_ro, KmProfileDescription desc)
        {
            string strRfType = GetStringProperty(StdObj_ro, "strTheType");
            string sub = GetStringProperty(StdObj_ro, "strTheSubType");
            if (strRfType.CompareTo("Profile") == 0)
            {
                if (sub.CompareTo("I-Shape") == 0)
                    return 1;
                if (sub.CompareTo("Channel") == 0)
                    return 2;
                if (sub.CompareTo("Angle") == 0)
                    return 5;
            }
            else if (strRfType.CompareTo("Tube") == 0)
            {
                if (sub.CompareTo("Square") == 0)
                    return 3;
                if (sub.CompareTo("Round") == 0)
                    return 4;
            }
            return 6;
        }
        /// <summary>
        /// Comment text of a catalogue element in the given section's element list; "" when the
        /// element is not listed.
        /// </summary>
        string getComment4Element(KmObject.KmCompositeSectionType sectionType, long elementID)
        {
            var dict = KmMain.ParametricCache.GetElements4Section(sectionType, false);
            if (dict.ContainsKey(elementID))
                return dict[elementID].Comment;
            return "";
        }

        /// <summary>
        /// Chooses which key defines the mass subheader columns; LoadParams maps parameter values
        /// 0, 1 and 2 to the three members in this order.
        /// </summary>
        protected enum GroupedType
        {
            kGroupedByAssemblies,           // сгруппированы по сборкам
            kGroupedByAssemblyTypes,        // сгруппированы по типам сборочных едиениц
            kGroupedByElementTypes          // сгруппированы по типам элементов (плита, балка)
        };
        /// <summary>
        /// Used when LoadParams reads a value other than 0, 1 or 2.
        /// </summary>
        protected GroupedType mnGroupedType = GroupedType.kGroupedByAssemblyTypes;
        /// <summary>
        /// Stamps a description with the column key for the current mode from the root fields set
        /// by InitDescriptions: name and id in assembly mode, the assembly type in assembly-type
        /// mode, nothing in element-type mode.
        /// </summary>
        protected void setAssemblyName(KmProfileDescription desc, KmGroup group)
        {

            if (mnGroupedType == GroupedType.kGroupedByAssemblies)
            {

                desc.msAssemblyName = msCurRootGroupName;
                desc.msAssemblyId = msCurRootGroupId;
            }
            else if (mnGroupedType == GroupedType.kGroupedByAssemblyTypes)
            {
                desc.msAssemblyName = msCurAssemblyType;
            }

        }

        /// <summary>
        /// Adds at most one description for a plate. The profile name is the catalogue comment plus
        /// the plate standard, the designation is "t" plus the thickness, and the mass is scaled by
        /// 1/1000 and multiplied by the plate count. Plates with no count, the PlateGOST_14918_80
        /// standard, zero mass or a null key part are skipped.
        /// </summary>
        protected void AddPlateDescription4MetalSpec(KmGroup group, KmMetaPlate plate, List<KmProfileDescription> aDescriptions)
        {
            var count = plate.GetCount(true);
            if (count <= 0)
                return;

            KmProfileDescription desc = new KmProfileDescription();
            setAssemblyName(desc, group);
            var mprops = plate.PrjNode.ObjectProperties;
            var plateStdStandard = (string)mprops.GetValueEx("plateStdStandard", "");

            // Plates of this standard are excluded before anything else is built.
            if (plateStdStandard.Equals(PlateGOST_14918_80)) // Feacture UC-18932
                return;

            // Plate catalogue comments live in the tech-filter section list, found by the plate's
            // catalogue UID.
            var dict = KmMain.ParametricCache.GetElements4Section(KmPlateInstance.TechFilterIndex, false);
            if (dict.ContainsKey(plate.StdPartUID))
                desc.m_sProfileName = dict[plate.StdPartUID].Comment;
            // With an empty comment the standard alone becomes the profile name; otherwise the
            // standard is appended after a space unless the comment already contains it.
            if (Util.IsEmpty(desc.m_sProfileName))
            {
                desc.m_sProfileName = plateStdStandard;
            }
            else if (!Util.IsEmpty(plateStdStandard) && desc.m_sProfileName.IndexOf(plateStdStandard) == -1)
            {
                desc.m_sProfileName += " ";
                desc.m_sProfileName += plateStdStandard;
            }

            desc.m_sMaterial = (string)mprops.GetValueEx("plateMaterial", "");
            desc.m_sStandardMaterial = plate.StandardOfMaterial;
            // m_sMetalName starts null, and += treats null as empty, so it becomes the material,
            // followed by a newline and the material standard when there is one.
            desc.m_sMetalName += desc.m_sMaterial;
            if (!Util.IsEmpty(desc.m_sStandardMaterial))
            {
                desc.m_sMetalName += "\n";
                desc.m_sMetalName += desc.m_sStandardMaterial;
            }

            var thickness = (double)mprops.GetValueEx("plateThickness", 0);
            // "0.#" keeps at most one decimal: 12 gives "t12" and 1.5 gives "t1.5".
            desc.m_sDesignation = "t" + thickness.ToString("0.#");

            // Уточнение обозначения для листов ТУ или ГОСТ 8568-77
            bool isNeedSpecial =
                plate.StdPartUID == PlateUID_TU_36_26_11_5_89
                || plate.StdPartUID == PlateUID_GOST_8568_77;
            // For the two special UIDs the cached catalogue object is set to the plate's
            // type-dimension, and a non-empty strSimplePosition replaces the thickness
            // designation.
            if (isNeedSpecial)
            {
                string sTypeDim = (string)mprops.GetValueEx("plateTypeDim", "");
                var obj = KmMain.ParametricCache.GetObject(plate.StdPartUID);
                if (obj != null)
                {
                    // Setting Designation first makes the position read next belong to this
                    // plate's type-dimension.
                    obj.Change(new ExValue("Designation", sTypeDim), false);
                    var exval = obj.Public.GetOrDefault("strSimplePosition");
                    if (exval.IsUndefined)
                        exval = obj.Protected.GetOrDefault("strSimplePosition");
                    string sPosition = null;
                    if (!exval.IsUndefined)
                        sPosition = exval.AsString;
                    if (sPosition != null && !Util.IsEmpty(sPosition))
                        desc.m_sDesignation = sPosition;
                }
            }

            bool bObjType = false;
            // A plate counted as another type goes into that type's column under its plural name,
            // or under the AccountAsType text when no plural name is found.
            if (plate.LocalizedObjTypeName != plate.AccountAsType && plate.AccountAsType != null)
            {
                string sObjectTypeID = plate.Project.GetSubTypeIDByLocalisedObjNameType(plate.AccountAsType);
                desc.mObjType = GetPluralName(plate.Project, sObjectTypeID);
                if (desc.mObjType == null)
                    desc.mObjType = plate.AccountAsType;
                bObjType = true;

            }
            // Otherwise the two special plate kinds share the sheets column and all other plates
            // use the built-in plate type.
            if (!bObjType)
            {
                if (isNeedSpecial)
                    desc.mObjType = Strings.Tbl_Sheets;
                else
                    desc.mObjType = KmProject.BuildInTypes.Plate;
            }

            desc.m_dblMass = (double)mprops.GetValueEx("plateMass", 0.0);
            // Example: plateMass 78.5 with count 4 gives 0.0785 × 4 = 0.314.
            desc.m_dblMass = desc.m_dblMass / 1000;
            desc.m_dblMass *= count;
            if (desc.m_dblMass == 0.0)
                return;          // исключаем из спецификации как нереально только что созданную 
            // Plates get category 6 and keep size 0, so two plates that differ only in designation
            // compare as equal.
            desc.m_nCategory = 6;
            // A null key part would make AddToGroup fail the whole grouping, so such plates are
            // dropped here.
            if (desc.m_sProfileName == null || desc.m_sMetalName == null || desc.m_sDesignation == null)
                return;
            aDescriptions.Add(desc);
        }

        /// <summary>
        /// Column name for a part's object type: the plural name of its subtype under "PartKM",
        /// else the localized type name; null when the project has no "PartKM" element.
        /// </summary>
        private static string GetMetaObjectType(IKmGenericMetaObj metaObj)
        {
            RfElementType partKm = metaObj.Project.GetRfElement("PartKM");
            if (partKm == null)
                return null;
            partKm.GetSubTypeByID(metaObj.ObjectTypeID, out RfElementType.RfTypeData rfTypeData);
            if (string.IsNullOrEmpty(rfTypeData.m_sPluralName))
                return ((KmMetaObject)metaObj).LocalizedObjTypeName;
            return rfTypeData.m_sPluralName;
        }
        /// <summary>
        /// Plural name of a "PartKM" subtype found by ID, or null when the project has no such
        /// element.
        /// </summary>
        private static string GetPluralName(KmProject Project, string sObjectTypeID)
        {
            RfElementType partKm = Project.GetRfElement("PartKM");
            if (partKm == null)
                return null;
            partKm.GetSubTypeByID(sObjectTypeID, out var rfTypeData);
            return rfTypeData.m_sPluralName;
        }

        /// <summary>
        /// Adds one description for a profile part. Its mass is the catalogue mass for the part's
        /// length, times the count for piece parts, times the section count of a multi-object
        /// section, then divided by 1000. Size, object type and category are also filled for
        /// sorting and column choice.
        /// </summary>
        protected void AddMetaObjectDescription4MetalSpec(KmGroup group, KmMetaObject mo, List<KmProfileDescription> aDescriptions)
        {
            var count = mo.GetCount(true);
            // Parts with no count are skipped, except running-meter parts with an overridden
            // length, whose mass comes from the total length instead.
            if (!(mo.TypeLength == Strings.ByRunningMeters && mo.IsLengthOverriden) && count <= 0)
                return;

            // A multi-object composite section counts each contained section, e.g. CountSection 2
            // doubles the mass.
            int nInstCount = 1;
            if (CompositeSection.IsMutiObjectSection(mo.SectionType))
            {
                CompositeSection sect = KmMain.GetCompositeSection(mo.SectionType, 0);
                if (sect != null && sect.CountSection > 0)
                    nInstCount = sect.CountSection;
            }
            // Without a catalogue object there is no mass or designation, so the part adds
            // nothing.
            var StdObj_ro = mo.GetContainedStdItemRef().GetParametricObject_ro();
            if (StdObj_ro == null)
                return;
            KmProfileDescription desc = new KmProfileDescription();
            setAssemblyName(desc, group);
            var dict = KmMain.ParametricCache.GetElements4Section(mo.SectionType, false);
            if (dict.ContainsKey(StdObj_ro.ElementID))
                desc.m_sProfileName = dict[StdObj_ro.ElementID].Comment;
            string sDesignation = mo.PartDesignation;
            // Same naming rule as plates: the part designation alone, or appended to the catalogue
            // comment unless it is already in it.
            if (Util.IsEmpty(desc.m_sProfileName))
            {
                desc.m_sProfileName = sDesignation;
            }
            else if (!Util.IsEmpty(sDesignation) && desc.m_sProfileName.IndexOf(sDesignation) == -1)
            {
                desc.m_sProfileName += " ";
                desc.m_sProfileName += sDesignation;
            }

            desc.m_sMaterial = mo.PartMaterial;
            // Null material and standard become empty, so the metal name and the material totals
            // key are never null.
            if (desc.m_sMaterial == null)
                desc.m_sMaterial = "";
            desc.m_sStandardMaterial = mo.StandardOfMaterial;
            if (desc.m_sStandardMaterial == null)
                desc.m_sStandardMaterial = "";
            desc.m_sMetalName += desc.m_sMaterial;
            if (!Util.IsEmpty(desc.m_sStandardMaterial))
            {
                desc.m_sMetalName += "\n";
                desc.m_sMetalName += desc.m_sStandardMaterial;
            }
            // '♥' is returned for section types without a prefix symbol; any other symbol goes in
            // front of the designation.
            char symbol = KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(mo.SectionType);
            string sPrefix;
            if (symbol != '♥')
                sPrefix = symbol.ToString();
            else
                sPrefix = "";
            // Points in the catalogue designation become the culture separator, so
            // GetDoubleFromString below reads decimals.
            desc.m_sDesignation = sPrefix + AdaptToCurrentDecimalSeparator(GetStringProperty(StdObj_ro, "Designation"));

            if (mo.TypeLength == Strings.ByRunningMeters)  // part calculated by length
            {
                // Running-meter parts use TotalLength × 1000 for the whole run, so the count is
                // not applied again.
                double dLength = mo.TotalLength * 1000;
                desc.m_dblMass = KmUtil.CalculateMassOfStdPart(StdObj_ro, dLength);
            }
            else
            {
                // Piece parts: the mass of one piece of GetLength() times the count. Example: 12.5
                // per piece, count 4, CountSection 2 gives 100, then 0.1 after the division.
                double dLength = mo.GetLength();
                desc.m_dblMass = KmUtil.CalculateMassOfStdPart(StdObj_ro, dLength);
                desc.m_dblMass *= count;
            }
            desc.m_dblMass *= nInstCount;

            desc.m_dblMass = desc.m_dblMass / 1000;
            // A zero mass keeps the part out of the specification altogether.
            if (desc.m_dblMass == 0.0)
                return;          // исключаем из спецификации как нереально только что созданную 
            desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
            desc.mObjType = GetMetaObjectType(mo);
            // Only profile parts get categories 1 to 5, so they sort ahead of every other
            // builder's rows.
            desc.m_nCategory = GetCategory(StdObj_ro, desc);
            if (desc.m_sProfileName == null || desc.m_sMetalName == null || desc.m_sDesignation == null)
                return;
            aDescriptions.Add(desc);
        }
        /// <summary>
        /// Parses a base-16 string, e.g. "1A" gives 26; invalid or overflowing text gives false
        /// with lngVal 0.
        /// </summary>
        protected static bool TryConvertHexToLong(string sVal, out long lngVal)
        {
            lngVal = 0;
            try
            {
                lngVal = Convert.ToInt64(sVal, 16);
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Components of one catalogue mark: mdMass is the Mass value of the first row read for the
        /// mark, and maComponents has one entry per row.
        /// </summary>
        protected class GroupedByUidAndMark
        {
            public double mdMass;
            public List<MetaObjectComponent> maComponents = new List<MetaObjectComponent>();

            /// <summary>
            /// Sum of item mass × amount over the components, e.g. 2.5 × 4 + 1 × 2 = 12.
            /// </summary>
            public double getComponentsMass()
            {
                double dblMass = 0;
                foreach (var iMet in maComponents)
                    dblMass += iMet.mdMass * iMet.mnCount;
                return dblMass;
            }
        };
        /// <summary>
        /// All marks of one catalogue UID, keyed by mark, with the UID text as it was read.
        /// </summary>
        protected class GroupedByUid
        {
            public string msGuid;
            public Dictionary<string, GroupedByUidAndMark> maMarks = new Dictionary<string, GroupedByUidAndMark>();
        };
        /// <summary>
        /// Component table cache keyed by the parsed UID; filled once by updateInfoFromTable and
        /// kept for the object's lifetime.
        /// </summary>
        protected Dictionary<long, GroupedByUid> maRfMetaObjectsInfo = new Dictionary<long, GroupedByUid>();

        /// <summary>
        /// One table row: item mass and amount, plus the designation, standard, material and
        /// material standard used to build a description.
        /// </summary>
        protected class MetaObjectComponent
        {
            public long mguid;
            public double mdMass;
            public double mnCount;
            public string msDesignation;
            public string msStandard;
            public string msMaterial;
            public string msStandardMaterial;
        }
        /// <summary>
        /// Loads the component table once. It returns at once when the cache already has entries,
        /// whatever dbId is passed; rows whose UID is not hexadecimal are skipped, and the rest are
        /// grouped by UID, then by mark.
        /// </summary>
        protected void updateInfoFromTable(long dbId)
        {
            if (maRfMetaObjectsInfo.Count != 0)
                return;
            // Positions in the requested field list; each returned row is indexed by the same
            // positions.
            const int uid = 0;
            const int iMark = 1;
            const int id = 2;
            const int iStandard = 3;
            const int iMaterial = 4;
            const int iStandardMaterial = 5;
            const int iAmount = 6;
            const int imass = 7;
            const int iMass = 8;
            string[] asFieldNames = new string[15];
            asFieldNames[uid] = "UID";
            asFieldNames[iMark] = "Mark";
            asFieldNames[id] = "d";
            asFieldNames[iStandard] = "Standard";
            asFieldNames[iMaterial] = "Material";
            asFieldNames[iStandardMaterial] = "StandardMaterial";
            asFieldNames[iAmount] = "Amount";
            asFieldNames[imass] = "Item_Mass";
            asFieldNames[iMass] = "Mass";
            // A null result leaves the cache empty, so the next call reads the table again.
            var rows = RfDbReader.GetRowsFromTable(dbId, asFieldNames);
            if (rows == null)
                return;
            foreach (var row in rows)
            {
                string sGuid = RfDbReader.ObjToString(row[uid]);
                if (!TryConvertHexToLong(sGuid, out long lngUID))
                    continue;
                string sMark = RfDbReader.ObjToString(row[iMark]);
                double dblMass = RfDbReader.ObjToDouble(row[iMass]);

                MetaObjectComponent met = new MetaObjectComponent();
                met.msDesignation = RfDbReader.ObjToString(row[id]);
                met.mnCount = RfDbReader.ObjToDouble(row[iAmount]);
                met.mdMass = RfDbReader.ObjToDouble(row[imass]);
                met.msStandard = RfDbReader.ObjToString(row[iStandard]);
                met.msMaterial = RfDbReader.ObjToString(row[iMaterial]);
                met.msStandardMaterial = RfDbReader.ObjToString(row[iStandardMaterial]);
                GroupedByUid obj;
                if (!maRfMetaObjectsInfo.TryGetValue(lngUID, out obj))
                {
                    obj = new GroupedByUid();
                    obj.msGuid = sGuid;
                    maRfMetaObjectsInfo.Add(lngUID, obj);
                }
                GroupedByUidAndMark objmark;
                if (!obj.maMarks.TryGetValue(sMark, out objmark))
                {
                    objmark = new GroupedByUidAndMark();
                    // Only the first row of a mark sets its Mass; later rows only add components.
                    objmark.mdMass = dblMass;
                    obj.maMarks.Add(sMark, objmark);
                }
                objmark.maComponents.Add(met);
            }
        }
        /// <summary>
        /// Finds the component list for a UID and mark; false with null when either is missing, and
        /// the caller then treats the part as a single rolled item.
        /// </summary>
        private bool getComponents(long lngUID, string sMark, out List<MetaObjectComponent> aComponent)
        {
            aComponent = null;
            GroupedByUid obj;
            if (!maRfMetaObjectsInfo.TryGetValue(lngUID, out obj))
                return false;
            GroupedByUidAndMark objmark;
            if (!obj.maMarks.TryGetValue(sMark, out objmark))
                return false;
            aComponent = objmark.maComponents;
            return true;
        }

        public static void viewProperties(McProperties props)
        {
            var lst = props.GetProps();
            List<string> asLine = new List<string>();
            foreach (var prop in lst)
            {
                asLine.Add(prop.Name);
                asLine.Add(prop.GetValue().ToString());
            }
        }

        protected void testVariable_Item_Mass(long dbId)
        {
            string[] asFieldNames = new string[] { "Standard" };
            var rows = RfDbReader.GetRowsFromTable(dbId, asFieldNames);
            if (rows == null)
                return;
            HashSet<string> hs = new HashSet<string>();
            foreach (var row in rows)
            {
                var standard = RfDbReader.ObjToString(row[0]);
                hs.Add(standard);
            }
        }
        /// <summary>
        /// Looks up a mark's "massa" in the table identified by the UID itself; returns -1 and sets
        /// sError when the table or the mark is not found.
        /// </summary>
        private double test_getMass(long lngUID, string sMark, out string sError)
        {
            sError = "";
            string[] asFieldNames = new string[] { "Mark", "massa" };
            var rows = RfDbReader.GetRowsFromTable(lngUID, asFieldNames);
            if (rows == null)
            {
                sError = "not found table";
                return -1;
            }
            foreach (var row in rows)
            {
                string sName = RfDbReader.ObjToString(row[0]);
                if (sName != sMark)
                    continue;
                return RfDbReader.ObjToDouble(row[1]);
            }
            sError = "not found Mark";
            return -1;
        }

        /// <summary>
        /// Compares each row's Mass with test_getMass and lists the rows that differ by 1e-6 or
        /// more, or could not be checked. The list goes into a new table of at most 99 data rows,
        /// which is added to the current document.
        /// </summary>
        protected void testVariable_Mass(long dbId)
        {
            string[] asFieldNames = new string[] { "UID", "Mark", "Mass" };
            var rows = RfDbReader.GetRowsFromTable(dbId, asFieldNames);
            if (rows == null)
                return;
            string s;
            McTable table = new McTable();
            table.Columns.AddRange(0, 4);
            int count = 100;
            table.Rows.AddRange(0, count);
            table[0, 0].Value = "guid";
            table[0, 1].Value = "Марка";
            table[0, 2].Value = "Масса из колонки Mass";
            table[0, 3].Value = "Реальная масса";
            int i = 1;
            foreach (var row in rows)
            {
                string sGuid = RfDbReader.ObjToString(row[0]);
                if (!TryConvertHexToLong(sGuid, out long lngUID))
                    continue;
                string sMark = RfDbReader.ObjToString(row[1]);
                double dblMass = RfDbReader.ObjToDouble(row[2]);
                double dblTrue = test_getMass(lngUID, sMark, out s);
                if (dblTrue != -1 && Math.Abs(dblMass - dblTrue) < 0.000001)
                    continue; // is valid
                table[i, 0].Value = sGuid;
                table[i, 1].Value = sMark;
                table[i, 2].Value = dblMass.ToString();
                if (dblTrue == -1)
                    table[i, 3].Value = s;
                else
                    table[i, 3].Value = dblTrue.ToString();

                ++i;
                if (i >= count)
                    break;
            }

            table.DbEntity.AddToCurrentDocument();
        }
        /// <summary>
        /// Lists every cached mark whose recorded Mass differs from its component sum by more than
        /// 1e-6 in a new document table, one row per mismatch plus the caption row.
        /// </summary>
        private void testIsValidComponentsMass()
        {
            List<double> tst = new List<double>();
            int iCountError = 0;
            int iCount = 0;
            foreach (var iuid in maRfMetaObjectsInfo.Values)
            {
                iCount += iuid.maMarks.Keys.Count();
                foreach (var iMark in iuid.maMarks.Values)
                {
                    var diffMass = iMark.mdMass - iMark.getComponentsMass();
                    if (Math.Abs(diffMass) > 0.000001)
                        ++iCountError;
                    tst.Add(diffMass);
                }
            }
            McTable table = new McTable();
            table.Columns.AddRange(0, 4);
            table.Rows.AddRange(0, iCountError + 1);
            table[0, 0].Value = "guid";
            table[0, 1].Value = "Марка";
            table[0, 2].Value = "Масса компонентов";
            table[0, 3].Value = "Масса детали";
            int i = 1;
            foreach (var iuid in maRfMetaObjectsInfo)
            {
                foreach (var iMark in iuid.Value.maMarks)
                {
                    double dblmass = iMark.Value.getComponentsMass();
                    if (Math.Abs(dblmass - iMark.Value.mdMass) <= 0.000001)
                        continue; // ok
                    table[i, 0].Value = iuid.Value.msGuid;
                    table[i, 1].Value = iMark.Key;
                    table[i, 2].Value = Math.Round(dblmass, 6).ToString();
                    table[i, 3].Value = Math.Round(iMark.Value.mdMass, 6).ToString();
                    ++i;
                }
            }
            double dblVal = iCountError / (double)iCount;
            table.DbEntity.AddToCurrentDocument();
        }

        #endregion

        /// <summary>
        /// Catalogue object behind a part: the first bound insertion, its first object, cast to
        /// McParametricObject; null at any missing step or when the object is of another type.
        /// </summary>
        private McParametricObject getParametricObject(RfMetaObject mo)
        {
            var mInserts = mo.GetBoundInsertions(true);  // указатель на обозначение
            if (mInserts.Count == 0)
                return null;
            McInsertionNode m_IN = mInserts[0];
            if (m_IN == null)
                return null;
            var objNodes = m_IN.GetObjects();
            if (objNodes.Count == 0)
                return null;
            return objNodes[0].GetObjectId(false).GetObject() as McParametricObject;
        }

        /// <summary>
        /// Finds a comment by element ID: through the element's section type when it is known, else
        /// in the plate tech-filter list, else "".
        /// </summary>
        private string getComment4Element(long elementID)
        {
            var sectionType = KmMain.ParametricCache.GetSectionType(elementID);
            if (sectionType != KmObject.KmCompositeSectionType.kUndef)
                return getComment4Element(sectionType, elementID);
            var dict = KmMain.ParametricCache.GetElements4Section(KmPlateInstance.TechFilterIndex, false);
            if (dict.ContainsKey(elementID))
                return dict[elementID].Comment;
            return "";
        }

        /// <summary>
        /// Element ID to comment cache used by GetComment; kept across fills.
        /// </summary>
        protected Dictionary<long, string> mapId2Comment = new Dictionary<long, string>();
        /// <summary>
        /// Fixed descriptive names for six standard codes; any other code gives "", and the caller
        /// then uses the code itself as the profile name.
        /// </summary>
        private string getCommentByStantard(string sStandard)
        {
            if (sStandard == "ГОСТ 8239-89")
                return "Двутавры стальные горячекатаные";
            if (sStandard == "ГОСТ 19903-74")
                return "Прокат листовой горячекатаный";
            if (sStandard == "ГОСТ 8509-86")
                return "Уголки стальные горячекатаные равнополочные";
            if (sStandard == "ГОСТ 8240-89")
                return "Швеллер стальной горячекатаный";
            if (sStandard == "ГОСТ 22043-76")
                return "Шпильки для деталей с гладкими отверстиями класс точности А";
            if (sStandard == "ГОСТ 8568-77")
                return "Листы стальные с ромбическим и чечевичным рифлением";
            return "";
        }
        /// <summary>
        /// Caches each element's comment after the first lookup, so repeated parts cost one
        /// GetElement call per element ID.
        /// </summary>
        string GetComment(long elemId)
        {
            if (mapId2Comment.TryGetValue(elemId, out var sComment))
                return sComment;

            sComment = new Connection().GetElement(elemId).Comment;
            mapId2Comment.Add(elemId, sComment);

            return sComment;
        }
        /// <summary>
        /// These root group values are applied by setAssemblyName. InitDescriptions sets them
        /// before each AddGroup4MetalSpec call, so every description added during that call, nested
        /// groups included, carries them.
        /// </summary>
        protected string msCurRootGroupId = "";
        protected string msCurRootGroupName = "";
        protected string msCurAssemblyType = "";
        /// <summary>
        /// Adds a catalogue part that has no component list as one description, but only for parts
        /// of base type "PartMR" with a non-zero count. Profile name is the element comment plus
        /// the part designation, the designation is the mark, and the metal falls back to a fixed
        /// grade when empty; mass is GetTotalMass(true) divided by 1000.
        /// </summary>
        private void AddMetalRolling(KmGroup group, long elemId, RfMetaParametric rfParametric, string sObjectType, List<KmProfileDescription> aDescriptions)
        {
            if (rfParametric.GetCount(true) == 0)
                return;
            if (rfParametric.BaseTypeID != "PartMR")
                return;
            var desc = new KmProfileDescription();
            setAssemblyName(desc, group);
            string sComment = GetComment(elemId);
            desc.m_sProfileName = sComment + " "+ rfParametric.GetDesignation();
            desc.m_sMetalName = rfParametric.Material;
            if (string.IsNullOrEmpty(desc.m_sMetalName))
                desc.m_sMetalName = "Ст3пс";
            desc.m_sMaterial = desc.m_sMetalName;
            desc.m_sDesignation = rfParametric.GetMark();
            desc.m_dblMass = rfParametric.GetTotalMass(true);
            desc.m_dblMass = desc.m_dblMass / 1000;
            // The rfType passed by the caller takes precedence; the part's own object type is used
            // when it is empty.
            if (string.IsNullOrEmpty(sObjectType))
                desc.mObjType = rfParametric.GetObjectType();
            else
                desc.mObjType = sObjectType;

            desc.m_nCategory = 6;
            aDescriptions.Add(desc);
        }
        /// <summary>
        /// Adds a catalogue part (RfMetaObject). When the component table has its element ID and
        /// mark, each component becomes one description; otherwise AddMetalRolling adds the part as
        /// a single item. Parts with no count, no catalogue object, another class, or no rfType
        /// parameter add nothing.
        /// </summary>
        protected void AddRfMetaObjectDescription4MetalSpec(KmGroup group, RfMetaObject mo, List<KmProfileDescription> aDescriptions)
        {
            // Fixed ID of the component table; only the first call in the object's life actually
            // reads it.
            const long dbId = 5639804878487845708L;
            updateInfoFromTable(dbId);

            int nCount = mo.GetCount(true);
            if (nCount <= 0)
                return;
            var objRf = getParametricObject(mo);
            if (objRf == null)
                return;
            if (!(mo is RfMetaParametric rfParametric))
                return;
            var exval = objRf.Public.GetOrDefault("rfType");
            if (exval.IsUndefined)
                return;

            string sObjType = exval.AsString;
            // Components are found by the catalogue element ID together with the part's mark.
            if (!getComponents(objRf.ElementID, rfParametric.DBMark, out var aComponent))
            {
                AddMetalRolling(group, objRf.ElementID, rfParametric, sObjType, aDescriptions);
                return;
            }

            foreach (var met in aComponent)
            {
                KmProfileDescription desc = new KmProfileDescription();
                setAssemblyName(desc, group);
                // The profile name comes from the fixed standard names, with the standard code
                // appended unless it is already contained.
                desc.m_sProfileName = getCommentByStantard(met.msStandard);
                if (Util.IsEmpty(desc.m_sProfileName))
                {
                    desc.m_sProfileName = met.msStandard;
                }
                else if (!Util.IsEmpty(met.msStandard) && desc.m_sProfileName.IndexOf(met.msStandard) == -1)
                {
                    desc.m_sProfileName += " ";
                    desc.m_sProfileName += met.msStandard;
                }

                desc.m_sMaterial = met.msMaterial;
                desc.m_sStandardMaterial = met.msStandardMaterial;
                desc.m_sMetalName += desc.m_sMaterial;
                if (!Util.IsEmpty(desc.m_sStandardMaterial))
                {
                    desc.m_sMetalName += "\n";
                    desc.m_sMetalName += desc.m_sStandardMaterial;
                }
                desc.m_sDesignation = met.msDesignation;
                // Example: item mass 2.5 with amount 4 gives 10, then 0.01, and part count 3 makes
                // it 0.03.
                desc.m_dblMass = met.mdMass * met.mnCount;
                desc.m_dblMass = desc.m_dblMass / 1000;
                desc.m_dblMass *= nCount;
                desc.mObjType = sObjType;
                desc.m_nCategory = 6;
                // A zero-mass component is skipped; the components after it are still added.
                if (desc.m_dblMass == 0.0)
                    continue;          // исключаем из спецификации как нереально только что созданную 
                aDescriptions.Add(desc);
            }
        }
        /// <summary>
        /// Appends descriptions for a group's plates, catalogue parts, profile parts, fences and
        /// piles, multiplied by nInsertCount × nCount. nCount is the group's own Count, or 1 for an
        /// assembly occurrence whose count is already in nInsertCount. With bIncludeSubGroup it
        /// first recurses into subgroups and contained assembly occurrences, passing the
        /// accumulated multiplier down.
        /// </summary>
        protected void AddGroup4MetalSpec(KmGroup group, int nInsertCount, bool bAssemblyGroup = false, bool bIncludeSubGroup = false)
        {
            // A group left out of calculation contributes nothing, and neither does anything below
            // it.
            if (!group.IncludeInCalc)
                return;

            int nCount = 1;
            if (!bAssemblyGroup)
                nCount = group.Count;
            // A group with Count 0 or less contributes nothing.
            if (nCount <= 0)
                return;

            if (bIncludeSubGroup)
            {
                var subGrps = group.GetSubGroups();
                foreach (KmGroup subGrp in subGrps)
                {
                    // Example: a group with Count 2 reached with nInsertCount 3 passes 6 to each
                    // subgroup.
                    AddGroup4MetalSpec(subGrp, nCount * nInsertCount, false, bIncludeSubGroup);
                }
                var asmOccsGrps = group.GetContainingAsmOccs();
                foreach (var asmOccsGrp in asmOccsGrps)
                {
                    // Occurrences are multiplied by how often they occur in this group; with 2
                    // occurrences, the example above passes 12.
                    var count = asmOccsGrp.GetCountOfContainingAsmOccs(true, group);
                    AddGroup4MetalSpec(asmOccsGrp, count * nCount * nInsertCount, true, bIncludeSubGroup);
                }
            }

            var iPrevCount = 0;
            // Subgroup descriptions were already appended and scaled by their own calls; taking
            // the list size only now keeps them from being scaled again below.
            iPrevCount = m_aDescriptions.Count();
            foreach (KmMetaPlate plate in group.GetContainingMetaPlates())
            {
                AddPlateDescription4MetalSpec(group, plate, m_aDescriptions);
            }
            foreach (RfMetaObject metaObj in group.GetContainedRfMetaObjects())
            {
                AddRfMetaObjectDescription4MetalSpec(group, metaObj, m_aDescriptions);
            }
            foreach (KmMetaObject metaObj in group.GetContainingMetaObjects())
            {
                AddMetaObjectDescription4MetalSpec(group, metaObj, m_aDescriptions);
            }
            foreach (KmMetaFence fence in group.GetContainingMetaFences())
            {
                AddFenceDescription4MetalSpec(group, fence, m_aDescriptions);
            }
            foreach (KmMetaPile pile in group.GetContainingMetaPiles())
            {
                AddPileDescription4MetalSpec(group, pile, m_aDescriptions);
            }
            for (int i = iPrevCount; i < m_aDescriptions.Count; ++i)
            {
                // Builders scale only by their own element counts; this applies the group and
                // insertion multiplier to exactly the descriptions this call added.
                m_aDescriptions[i].m_dblMass *= nInsertCount * nCount;
            }
        }
        /// <summary>
        /// In assembly-type mode sets msCurAssemblyType to the plural name of the group's
        /// construction type under "PartKM", or to the raw type name when there is none; other
        /// modes leave it unchanged.
        /// </summary>
        protected void SetAssemblyType(KmGroup group)
        {
            if (mnGroupedType != GroupedType.kGroupedByAssemblyTypes)
                return;
            RfElementType partKm = group.Project.GetRfElement("PartKM");
            if (partKm != null && partKm.GetSubTypeByName(group.AsmConstuctionType, out var rfTypeData)
                               && !string.IsNullOrEmpty(rfTypeData.m_sPluralName))
            {
                msCurAssemblyType = rfTypeData.m_sPluralName;
                return;
            }
            msCurAssemblyType = group.AsmConstuctionType;
        }
        /// <summary>
        /// Rebuilds m_aDescriptions for a context. A fence lists only that fence under its host
        /// group. A group with mCtxGroup set is counted as occurrences inside the context group and
        /// walked with its subgroups. Otherwise the group's own items are added once, each direct
        /// subgroup is walked as its own root, and contained assembly occurrences are added with
        /// their counts. Other context types and exceptions return false.
        /// </summary>
        protected bool InitDescriptions(object ctxObject)
        {
            try
            {
                m_aDescriptions.Clear();
                // Material standard for fences and piles, read before any builder needs it.
                msCurrentStandardMaterial = McParamManager.GetStringParam(22001);
                if (ctxObject is KmMetaFence oFence)
                {
                    KmMetaFence? fence = ctxObject as KmMetaFence;
                    if (fence == null)
                        return false;

                    var parentGroup = fence.HostGroup;
                    // For a fence the host group supplies the root name, id and assembly type.
                    msCurRootGroupId = parentGroup.ID.ToString();
                    msCurRootGroupName = parentGroup.Name;
                    SetAssemblyType(parentGroup);
                    AddFenceDescription4MetalSpec(parentGroup, fence, m_aDescriptions);
                    return true;
                }
                if (ctxObject is not KmGroup ogroup)
                    return false;

                KmGroup? group = ogroup;
                if (group == null)
                    return false;

                if (mCtxGroup != null && group != null)
                {
                    msCurRootGroupId = group.ID.ToString();
                    msCurRootGroupName = group.Name;
                    SetAssemblyType(group);
                    // Number of occurrences of this group in the context group; it multiplies
                    // every mass below it.
                    int nCount = group.GetCountOfContainingAsmOccs(true, mCtxGroup);
                    // The group is the only root here, so in assembly mode all its descriptions
                    // share one column.
                    AddGroup4MetalSpec(group, nCount, true, true); ;
                    return true;
                }

                if (group != null)
                {
                    msCurRootGroupId = group.ID.ToString();
                    msCurRootGroupName = group.Name;
                    SetAssemblyType(group);
                    // Subgroups are left out here; the loop below walks them one at a time so each
                    // gets its own root name and assembly type.
                    AddGroup4MetalSpec(group, 1); ;
                }

                List<KmGroup>? subGroups;
                if (group == null)
                {
                    KmProject projKM = KmProject.TryGetCurrent();
                    if (projKM == null)
                        subGroups = new List<KmGroup>();
                    else
                        subGroups = projKM.GetRootGroups(KmProject.PrjType.KM);
                }
                else
                    subGroups = group.GetSubGroups();

                msCurrentStandardMaterial = McParamManager.GetStringParam(22001);

                // Each direct subgroup sets the root fields before its walk, so in assembly mode
                // every subgroup gets its own mass column.
                foreach (KmGroup subGroup in subGroups)
                {
                    msCurRootGroupId = subGroup.ID.ToString();
                    msCurRootGroupName = subGroup.Name;
                    SetAssemblyType(subGroup);
                    AddGroup4MetalSpec(subGroup, 1, false, true);
                }
                // Add subGroups from other parent group
                var asmOccGrps = group.GetContainingAsmOccs();
                // Assembly occurrences listed in this group are added as roots with the number of
                // times they occur in it.
                foreach (var asmOccGrp in asmOccGrps)
                {
                    msCurRootGroupId = asmOccGrp.ID.ToString();
                    msCurRootGroupName = asmOccGrp.Name;
                    int nCount = asmOccGrp.GetCountOfContainingAsmOccs(true, group);
                    SetAssemblyType(asmOccGrp);
                    AddGroup4MetalSpec(asmOccGrp, nCount, true, true); ;
                }
                return true;
            }
            catch { };
            return false;
        }
        /// <summary>
        /// Adds one part of a metal pile from its first bound instance: tube body, head plate, thin
        /// end or connection plates. Shell parts, piles without an instance and non-metal instances
        /// add nothing. So do connection parts whose int property peCnEtCt is missing, not an int,
        /// or 0. Mass is the instance's part mass times the pile count, divided by 1000.
        /// </summary>
        protected void AddPileComponent(KmGroup group, KmMetaPile pile, PileComponent type, List<KmProfileDescription> aDescriptions)
        {
            var mprops = pile.PrjNode.ObjectProperties;
            if (type == PileComponent.kShellElement)
                return;
            var boundPiles = pile.GetBoundPiles(true);
            if (boundPiles.Count() < 1)
                return;
            var instances = boundPiles[0].GetInstances(false);
            if (instances.Count() == 0)
                return;
            var instance = instances[0];

            if ((pile.IsMetalPile) && (type == PileComponent.kConnectElement))  // Connectivity elements
            {
                var prop = instance.GetProperty("peCnEtCt");
                if (prop != null)
                {
                    var val = prop.GetValue();
                    if (val is int val2)
                    {
                        if (val2 == 0)
                            return;
                    }
                    else
                        return;
                }
                else
                    return;
            }

            if (instance.CurrPileType != KmPileInst.PileType.Metal)
                return;

            KmProfileDescription desc = new KmProfileDescription();
            setAssemblyName(desc, group);
            if (type == PileComponent.kBasicElement)
            {
                // Profile names are fixed texts: a round tube for the body and hot-rolled sheet
                // for the plate parts.
                desc.m_sProfileName = "Труба круглого сечения ГОСТ 10704-91";
            }
            else
            {
                desc.m_sProfileName = "Прокат листовой горячекатаный ГОСТ 19903-2015";
            }
            desc.m_sMaterial = (string)mprops.GetValueEx("pe_M", "");
            // The pile's own data gives only the grade, so the standard comes from
            // msCurrentStandardMaterial.
            desc.m_sStandardMaterial = msCurrentStandardMaterial;
            desc.m_sMetalName += desc.m_sMaterial;
            if (!Util.IsEmpty(desc.m_sStandardMaterial))
            {
                desc.m_sMetalName += "\n";
                desc.m_sMetalName += desc.m_sStandardMaterial;
            }
            if (type == PileComponent.kBasicElement)
            {
                desc.m_sDesignation = (string)mprops.GetValueEx("pe_DTP", "");
            }
            else if (type == PileComponent.kHeadElement)
            {
                var thickness = instance.GetHeadPlateThickness();
                // "#.#" drops a leading zero: 12 gives "t12" and 0.5 gives "t.5".
                desc.m_sDesignation = "t" + thickness.ToString("#.#");
            }
            else if (type == PileComponent.kThinEndElement)
            {
                string[] sSubstr = ((string)mprops.GetValueEx("pe_DTP", "")).Split(new char[] { 'x' });
                if (sSubstr.Count() != 2)
                    return;
                double dblThin = Convert.ToDouble(sSubstr[1]);
                desc.m_sDesignation = "t" + dblThin.ToString("#.#");
            }
            else if (type == PileComponent.kConnectElement)
            {
                desc.m_sDesignation = (string)mprops.GetValueEx("peCnEtDes", "");
            }
            // Size for sorting, e.g. "t8" gives 8 because the leading letter is skipped.
            desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
            // Расчет массы труб
            if (type == PileComponent.kBasicElement)
            {
                desc.m_dblMass = instance.GetTubeMass();
            }
            else if (type == PileComponent.kConnectElement)
            {
                desc.m_dblMass = instance.GetSumConPlatesMass();
            }
            else if (type == PileComponent.kHeadElement)
            {
                desc.m_dblMass = instance.GetHeadPlateMass();
            }
            else if (type == PileComponent.kThinEndElement)
            {
                desc.m_dblMass = instance.GetThinEndMass();
            }
            else
                return;
            // The pile count multiplies before the division, the same order the other builders
            // use.
            desc.m_dblMass *= pile.GetCount(true);
            desc.m_dblMass = desc.m_dblMass / 1000;
            desc.mObjType = pile.LocalizedObjTypeName;
            desc.m_nCategory = 6;
            aDescriptions.Add(desc);
        }

        /// <summary>
        /// Adds the four pile parts in a fixed order, each call deciding on its own whether its
        /// part applies; a pile with count 0 adds nothing.
        /// </summary>
        protected void AddPileDescription4MetalSpec(KmGroup group, KmMetaPile pile, List<KmProfileDescription> aDescriptions)
        {
            {
                if (pile.GetCount(true) == 0)
                    return;
                AddPileComponent(group, pile, PileComponent.kBasicElement, aDescriptions);
                AddPileComponent(group, pile, PileComponent.kHeadElement, aDescriptions);
                AddPileComponent(group, pile, PileComponent.kThinEndElement, aDescriptions);
                AddPileComponent(group, pile, PileComponent.kConnectElement, aDescriptions);
            }
        }

        /// <summary>
        /// Adds one description per element category of the fence's first bound instance, then one
        /// for the board when there is one. Names, prefixes and designations follow the same rules
        /// as profile parts and plates, and the material standard comes from
        /// msCurrentStandardMaterial. Each mass is the instance's mass for that element times the
        /// fence count, divided by 1000.
        /// </summary>
        protected void AddFenceDescription4MetalSpec(KmGroup group, KmMetaFence fence, List<KmProfileDescription> aDescriptions)
        {
            {
                int nCount = fence.GetCount(true, false);
                if (nCount == 0)
                    return;
                _ = fence.PrjNode.ObjectProperties;


                var boundFences = fence.GetBoundFences(true);
                if (boundFences.Count() < 1)
                    return;
                var instances = boundFences[0].GetInstances(false);
                if (instances.Count() == 0)
                    return;
                var fenceInst = instances[0];
                var NameCategory = fenceInst.NameCategory;
                // NameCategory keys select each element's data in PropsElements and its mass in
                // GetElementMassByName.
                for (int i = 0; i < NameCategory.Count(); i++)
                {
                    var sKey = NameCategory[i];
                    var sIndex = "_" + i.ToString();
                    KmProfileDescription desc = new KmProfileDescription();
                    setAssemblyName(desc, group);
                    var sStandard = fenceInst.PropsElements[sKey].Standard;
                    desc.m_sProfileName = getComment4Element(fenceInst.PropsElements[sKey].SectionType, fenceInst.PropsElements[sKey].UidStdPart);
                    if (Util.IsEmpty(desc.m_sProfileName))
                    {
                        desc.m_sProfileName = sStandard;
                    }
                    else if (!Util.IsEmpty(sStandard) && desc.m_sProfileName.IndexOf(sStandard) == -1)
                    {
                        desc.m_sProfileName += " ";
                        desc.m_sProfileName += sStandard;
                    }
                    desc.m_sMaterial = fenceInst.PropsElements[sKey].Material;
                    desc.m_sStandardMaterial = msCurrentStandardMaterial;
                    desc.m_sMetalName += desc.m_sMaterial;
                    if (!Util.IsEmpty(desc.m_sStandardMaterial))
                    {
                        desc.m_sMetalName += "\n";
                        desc.m_sMetalName += desc.m_sStandardMaterial;
                    }
                    char symbol = KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(fenceInst.PropsElements[sKey].SectionType);
                    string sPrefix;
                    if (symbol != '♥')
                        sPrefix = symbol.ToString();
                    else
                        sPrefix = "";
                    // Type-dimension with the section prefix, e.g. a prefix symbol followed by
                    // "50x5".
                    desc.m_sDesignation = sPrefix + fenceInst.PropsElements[sKey].TypeDim;
                    desc.m_dblSizeFromDesignation = GetDoubleFromString(desc.m_sDesignation);
                    desc.m_dblMass = fenceInst.GetElementMassByName(sKey);
                    desc.m_dblMass *= nCount;
                    desc.m_dblMass = desc.m_dblMass / 1000;
                    desc.mObjType = fence.LocalizedObjTypeName;
                    desc.m_nCategory = 6;
                    aDescriptions.Add(desc);
                }
                // board
                if (fenceInst.IsBoard)
                {
                    KmProfileDescription desc = new KmProfileDescription();
                    setAssemblyName(desc, group);
                    var dict = KmMain.ParametricCache.GetElements4Section(KmPlateInstance.TechFilterIndex, false);
                    // The board's catalogue UID is found by matching its standard to an element
                    // name; with no match the key is 0.
                    long lngUID = dict.FirstOrDefault(x => x.Value.Name == fenceInst.BoardStandard).Key;
                    var plateStdStandard = fenceInst.BoardStandard;
                    // A board of the PlateGOST_14918_80 standard is left out, while the element
                    // rows added above stay.
                    if (plateStdStandard.Equals(PlateGOST_14918_80)) // Feacture UC-18932
                        return;
                    if (dict.ContainsKey(lngUID))
                        desc.m_sProfileName = dict[lngUID].Comment;
                    if (Util.IsEmpty(desc.m_sProfileName))
                    {
                        desc.m_sProfileName = plateStdStandard;
                    }
                    else if (!Util.IsEmpty(plateStdStandard) && desc.m_sProfileName.IndexOf(plateStdStandard) == -1)
                    {
                        desc.m_sProfileName += " ";
                        desc.m_sProfileName += plateStdStandard;
                    }

                    desc.m_sMaterial = fenceInst.BoardMaterial;
                    desc.m_sStandardMaterial = msCurrentStandardMaterial;
                    desc.m_sMetalName += desc.m_sMaterial;
                    if (!Util.IsEmpty(desc.m_sStandardMaterial))
                    {
                        desc.m_sMetalName += "\n";
                        desc.m_sMetalName += desc.m_sStandardMaterial;
                    }

                    // "0.#" keeps at most one decimal, as for plates.
                    desc.m_sDesignation = "t" + fenceInst.BoardThickness.ToString("0.#");

                    desc.m_dblMass = fenceInst.GetMassBoard();
                    desc.m_dblMass *= nCount;
                    desc.m_dblMass = desc.m_dblMass / 1000;
                    desc.mObjType = fence.LocalizedObjTypeName;
                    desc.m_nCategory = 6;
                    aDescriptions.Add(desc);
                }

            }
        }
        /// <summary>
        /// Pairs a column key with its display name for sorting.
        /// </summary>
        sealed class SortElem
        {
            public string msId;
            public string msName;
            public SortElem(string sId, string sName)
            {
                msId = sId;
                msName = sName;
            }
        }
        /// <summary>
        /// Rebuilds the column map and subheader order from keys and their display names, sorted by
        /// display name, with each key's index equal to its sorted position. Example: key k1 named
        /// "Walls" and key k2 named "Beams" give k2 index 0 and k1 index 1. A key without a name
        /// returns at once, leaving both collections empty.
        /// </summary>
        protected void InitSortedColumn(List<String> aIds, Dictionary<string, string> mapId2Name)
        {
            m_aOrderOfSubheaders.Clear();
            m_ObjectType2Index.Clear();
            List<SortElem> aNames = new List<SortElem>();
            foreach (var id in aIds)
            {
                if (!mapId2Name.TryGetValue(id, out string sName))
                    return; // error
                SortElem elm = new SortElem(id, sName);
                aNames.Add(elm);
            }
            // Сортировка по имени
            aNames = aNames.OrderBy(e => e.msName).ToList();
            int i = 0;
            foreach (var it in aNames)
            {
                m_ObjectType2Index.Add(it.msId, i);
                ++i;
                m_aOrderOfSubheaders.Add(it.msName);
            }
        }
        /// <summary>
        /// Collects the distinct assembly keys from the descriptions: ids with names as captions in
        /// assembly mode, and names as both key and caption in assembly-type mode. Two assemblies
        /// with equal names keep separate columns with the same caption. When no key is found, one
        /// empty column is added so the table still has a mass column.
        /// </summary>
        protected bool InitColumnInfoGroupedByAssemblies()
        {
            HashSet<string> oHashSetAssemblye = new HashSet<string>();
            Dictionary<string, string> oDictioanry = new Dictionary<string, string>();
            if (mnGroupedType == GroupedType.kGroupedByAssemblies)
            {
                foreach (KmProfileDescription d in m_aDescriptions)
                {
                    if (!oHashSetAssemblye.Contains(d.msAssemblyId))
                    {
                        oHashSetAssemblye.Add(d.msAssemblyId);
                        oDictioanry.Add(d.msAssemblyId, d.msAssemblyName);
                    }
                }
            }
            if (mnGroupedType == GroupedType.kGroupedByAssemblyTypes)
            {
                foreach (KmProfileDescription d in m_aDescriptions)
                {
                    if (!oHashSetAssemblye.Contains(d.msAssemblyName))
                    {
                        oHashSetAssemblye.Add(d.msAssemblyName);
                        oDictioanry.Add(d.msAssemblyName, d.msAssemblyName);
                    }
                }
            }
            InitSortedColumn(oHashSetAssemblye.ToList(), oDictioanry);
            if (m_ObjectType2Index.Count == 0)
            {
                string sEmpty = "";
                m_ObjectType2Index.Add(sEmpty, 0);
                m_aOrderOfSubheaders.Add(sEmpty);
            }
            return true;
        }

        /// <summary>
        /// Builds the column map for the current mode. Element-type mode needs a current project;
        /// it uses the distinct non-null object types, sorted, with each index equal to the sorted
        /// position. One empty column is added when no types are found.
        /// </summary>
        protected bool InitColumnInfo()
        {
            try
            {
                m_aOrderOfSubheaders.Clear();
                m_ObjectType2Index.Clear();
                if (mnGroupedType == GroupedType.kGroupedByAssemblies || mnGroupedType == GroupedType.kGroupedByAssemblyTypes)
                {
                    return InitColumnInfoGroupedByAssemblies();
                }
                if (mnGroupedType != GroupedType.kGroupedByElementTypes)
                    return false;

                if (KmProject.TryGetCurrent() == null)
                    return false;
                HashSet<string> postTmp = new HashSet<string>();
                foreach (KmProfileDescription d in m_aDescriptions)
                {
                    if (d.mObjType != null && !postTmp.Contains(d.mObjType))
                    {
                        postTmp.Add(d.mObjType);
                    }
                }

                int i = 0;
                var lst = postTmp.ToList();
                // List.Sort uses the default culture-sensitive string comparer, so column order
                // follows the current culture.
                lst.Sort();
                foreach (var it in lst) //  UC-14830 
                {
                    if (m_ObjectType2Index.ContainsKey(it))
                        continue;
                    m_ObjectType2Index.Add(it, i);
                    m_aOrderOfSubheaders.Add(it);
                    ++i;
                }

                if (m_ObjectType2Index.Count == 0)
                {
                    string sEmpty = "";
                    m_ObjectType2Index.Add(sEmpty, 0);
                    m_aOrderOfSubheaders.Add(sEmpty);
                }
                return true;
            }
            catch { };
            return false;
        }
        /// <summary>
        /// Column of a description under the current mode, found with the key InitColumnInfo used;
        /// -1 when absent, which CalculateMass treats as failure.
        /// </summary>
        protected int GetColumnIndex(KmProfileDescription x)
        {
            try
            {
                int index;

                if (mnGroupedType == GroupedType.kGroupedByAssemblies)
                {
                    if (m_ObjectType2Index.TryGetValue(x.msAssemblyId, out index))
                        return index;
                    return -1;
                }
                if (mnGroupedType == GroupedType.kGroupedByAssemblyTypes)
                {
                    if (m_ObjectType2Index.TryGetValue(x.msAssemblyName, out index))
                        return index;
                    return -1;
                }
                if (mnGroupedType == GroupedType.kGroupedByElementTypes)
                {
                    if (x.mObjType == null)
                        return -1;
                    if (m_ObjectType2Index.TryGetValue(x.mObjType, out index))
                        return index;
                    return -1;
                }
                return -1;
            }
            catch { };
            return -1;
        }
        /// <summary>
        /// Number of subheader columns; 0 makes CalculateMass, DrawElements and DrawMetalMass
        /// return false.
        /// </summary>
        protected int GetColumnsCount()
        {
            return m_ObjectType2Index.Count();
        }
        /// <summary>
        /// Writes the closing summary. Row nStartIndex gets the grand totals per column and
        /// overall, row nStartIndex+1 a caption, and each later row one material from
        /// m_aCmnMetalMass. Columns 0 and 1 are merged for the label in each of these rows, and
        /// nStartIndex must lie within the table.
        /// </summary>
        protected bool DrawMetalMass(int nStartIndex)
        {
            try
            {
                if (m_Table == null)
                    return false;
                if (m_Table.Rows.Count() == 0)
                    return false;
                if (nStartIndex < m_Table.Rows.First().RowIndex || nStartIndex > m_Table.Rows.Last().RowIndex)
                    return false;
                McTable.RectRange range = new McTable.RectRange(0, nStartIndex, 1, nStartIndex);
                m_Table.Merge(range);
                m_Table[nStartIndex, 0].Value = Strings.Tbl_MetalInTotal;

                int numOfColumns = GetColumnsCount();
                if (numOfColumns <= 0)
                    return false;
                int commonMassCol = 4 + numOfColumns;
                range = new McTable.RectRange(0, nStartIndex + 1, 1, nStartIndex + 1);
                m_Table.Merge(range);
                m_Table[nStartIndex + 1, 0].Value = Strings.Tbl_MassByMetal;
                int nCountRows;
                nCountRows = 2;
                // Grand totals are summed from the material rows while they are written, then
                // placed in the first summary row.
                double[] aResultSum = new double[numOfColumns];
                foreach (var iMet in m_aCmnMetalMass.Keys)
                {
                    range = new McTable.RectRange(0, nStartIndex + nCountRows, 1, nStartIndex + nCountRows);
                    m_Table.Merge(range);
                    double[] pDblVal;
                    m_aCmnMetalMass.TryGetValue(iMet, out pDblVal);
                    m_Table[nStartIndex + nCountRows, 0].Value = iMet;
                    SetDoubleToCell(m_Table[nStartIndex + nCountRows, commonMassCol], pDblVal.Sum());
                    for (int nCol = 0; nCol < pDblVal.Length; nCol++)
                    {
                        SetDoubleToCell(m_Table[nStartIndex + nCountRows, 4 + nCol], pDblVal[nCol]);
                        aResultSum[nCol] += pDblVal[nCol];
                    }
                    ++nCountRows;
                }
                for (int nCol = 0; nCol < aResultSum.Length; nCol++)
                {
                    SetDoubleToCell(m_Table[nStartIndex, 4 + nCol], aResultSum[nCol]);
                }
                SetDoubleToCell(m_Table[nStartIndex, commonMassCol], aResultSum.Sum());
                return true;
            }
            catch { };
            return false;
        }
        /// <summary>
        /// Deletes all columns, then all rows; false for null or on an exception.
        /// </summary>
        public static bool ClearTable(McTable table)
        {
            try
            {
                if (table == null)
                    return false;
                int start;
                int end;
                if (table.Columns.Count > 0)
                {
                    start = table.Columns.First().ColumnIndex;
                    end = table.Columns.Last().ColumnIndex;
                    table.Columns.DeleteRange(start, end - start + 1);
                }
                if (table.Rows.Count > 0)
                {
                    start = table.Rows.First().RowIndex;
                    end = table.Rows.Last().RowIndex;
                    table.Rows.DeleteRange(start, end - start + 1);
                }
                return true;
            }
            catch { };
            return false;
        }
        public static void CopyCells(McTable fromTable, McTable toTable)
        {
            try
            {
                if (fromTable == null || toTable == null)
                    return;
                ClearTable(toTable);
                if (fromTable.Columns.Count == 0)
                    return;
                if (fromTable.Rows.Count == 0)
                    return;
            }
            catch { };
        }
        /// <summary>
        /// Row height and column widths used by UpdateTableCaption; replaced from the template
        /// table whenever it loads.
        /// </summary>
        private double mnRowHeight = 8d;
        private double mdTypeObjectWidth = 15.0;
        private double mdTotalMassWidth = 25.0;
        /// <summary>
        /// Column widths keyed by the row-2 text of each column, kept between updates made by this
        /// instance.
        /// </summary>
        protected Dictionary<string, double> maColumnProperties = new Dictionary<string, double>();
        /// <summary>
        /// Template table ID passed as the default when reading parameter 33116.
        /// </summary>
        private long mDefaultTemplateId = 5461113570892100609L;
        /// <summary>
        /// Rewrites a caption block at nStartCaption for the current columns. The mass caption
        /// spans the subheader columns, the overall column spans two rows, subheaders are rotated
        /// 90 degrees in the second row, and the third row numbers every column from 1. Existing
        /// merges in the block are undone first, so a changed column count does not keep old spans.
        /// </summary>
        private void UpdateColumnName(int nStartCaption, int nColNum)
        {
            var nCommonMassCol = 4 + nColNum;
            var range = new McTable.RectRange(4, nStartCaption, m_Table.Columns.Last().ColumnIndex, nStartCaption + 1);
            m_Table.UnMerge(range);
            range = new McTable.RectRange(4, nStartCaption, 3 + nColNum, nStartCaption);
            m_Table.Merge(range);
            range = new McTable.RectRange(nCommonMassCol, nStartCaption, nCommonMassCol, nStartCaption + 1);
            m_Table.Merge(range);
            m_Table[nStartCaption + 1, nCommonMassCol].Value = Strings.Tbl_CmnMass + m_sMassMeasureUnit;
            m_Table[nStartCaption + 1, nCommonMassCol].TextAngle = 0;
            int nCnt = 0;
            foreach (var msName in m_aOrderOfSubheaders)
            {
                m_Table[nStartCaption + 1, 4 + nCnt].Value = msName;
                m_Table[nStartCaption + 1, 4 + nCnt].TextAngle = 90.0;
                ++nCnt;
            }
            for (int i = 0; i <= nCommonMassCol; i++)
                m_Table[nStartCaption + 2, i].Value = (i + 1).ToString();
        }
        private void UpdateTableCaption(long dbId, int nReserveForElements, int nColNum)
        {
            // Row 5 is where the default layout's body starts; a template supplies its own header
            // height.
            int nStartCaption = 5; // with header
            if (dbId != 0)
                nStartCaption = GetHeaderSize();
            int nFooter = GetFooterSize();
            bool addLastLine = false;
            // An empty body still gets one row, and with a template that row stays unnumbered.
            if (nReserveForElements == 0)
            {
                nReserveForElements = 1;
                addLastLine = true;
            }
            // Resizes to header + body + footer rows and five fixed columns plus one per
            // subheader.
            ResizeTable(nStartCaption + nReserveForElements + nFooter, 5 + GetColumnsCount(), mnRowHeight);

            // Merges below the header are removed and all text there cleared, so the new data
            // starts from blank cells.
            var range = new McTable.RectRange(0, nStartCaption, m_Table.Columns.Last().ColumnIndex, m_Table.Rows.Last().RowIndex);
            m_Table.UnMerge(range);
            for (int nRow = nStartCaption; nRow < m_Table.Rows.Count(); nRow++)
                for (int nCol = 0; nCol < m_Table.Columns.Count; nCol++)
                    m_Table[nRow, nCol].Value = "";

            if (dbId == 0)
            {
                UpdateColumnName(2, nColNum);
                for (int i = 5; i < m_Table.Rows.Count(); i++)
                    m_Table[i, 3].Value = (i - 4).ToString();
            }
            else
            {
                // With a template, caption blocks are rewritten at rows 1 and 5, and body row i is
                // numbered i − 7, so row 8 shows 1.
                UpdateColumnName(1, nColNum);
                UpdateColumnName(5, nColNum);

                if (!addLastLine)
                {
                    for (int i = nStartCaption; i < m_Table.Rows.Count() - nFooter; i++)
                        m_Table[i, 3].Value = (i - 7).ToString();
                }
            }


            for (int i = 0; i < nColNum; i++)
                m_Table.Columns[i + 4].Width = mdTypeObjectWidth;
            int nCommonMassCol = 4 + nColNum;
            m_Table.Columns[nCommonMassCol].Width = mdTotalMassWidth;
        }
        /// <summary>
        /// Replaces the table's content with the template loaded by tableId, then fits it to the
        /// current rows and columns; false with a debug message when the template cannot be loaded.
        /// </summary>
        protected bool DrawTableCaptionByTemplate(long tableId, int nReserveForElements, int nColNum)
        {
            if (m_Table == null)
                return false;
            if (nReserveForElements < 0 || nColNum <= 0)
                return false;
            ClearTable(m_Table);
            if (!m_Table.LoadFromBase(tableId))
            {
                KmUtil.DbgErrMsg("Table not found in database");
                return false;
            }
            UpdateTableCaption(tableId, nReserveForElements, nColNum);
            return true;
        }

        /// <summary>
        /// Сохранение настроек пользователя о ширине колонок
        /// </summary>
        void StoreColumnProperties()
        {
            // Saves the widths of columns 4 and on under their row-2 text, so widths set by the
            // user survive the rebuild; tables with fewer than three rows are skipped.
            if (m_Table == null)
                return;
            if (m_Table.Rows.Count < 3)
                return;
            int iColumnCount = m_Table.Columns.Count;
            for (int i = 4; i < iColumnCount; i++)
            {
                string sId = m_Table[2, i].Value;
                double dblValue = m_Table.Columns[i].Width;
                maColumnProperties[sId] = dblValue;
            }
        }
        /// <summary>
        /// Восстановление настроек пользователя о ширине колонок
        /// </summary>
        void RestoreColumnProperties()
        {
            // Reapplies saved widths only to columns whose row-2 text matches a saved key; new
            // columns keep their layout widths.
            int iColumnCount = m_Table.Columns.Count;
            for (int i = 4; i < iColumnCount; i++)
            {
                string sId = m_Table[2, i].Value;
                if (maColumnProperties.TryGetValue(sId, out double dblValue))
                    m_Table.Columns[i].Width = dblValue;
            }
        }

        /// <summary>
        /// Set by SetDoubleToCell when a cell's text changes and reset at the start of each update,
        /// so after a fill it tells whether any mass text changed.
        /// </summary>
        protected bool mbUnattachTable = false;
        /// <summary>
        /// Runs one fill of m_Table. It collects descriptions, groups them, builds columns, sums
        /// masses, lays out the caption (new, from a template, or updated), then draws each profile
        /// block and the material summary. With bUpdate the table is kept and its widths restored,
        /// unless the stored template ID differs from the current one, which forces a full rebuild.
        /// Any step that fails or throws ends the fill with false.
        /// </summary>
        private bool FillSpecificationTable(object ctxObject, bool bUpdate = false)
        {
            try
            {
                KmGroup ks;
                // A fence or other non-group context leaves ks null, so no title cell is set
                // below.
                if (ctxObject is KmGroup oKs2)
                    ks = oKs2;
                else
                    ks = null; // error

                // Widths are saved before anything is rebuilt.
                if (bUpdate)
                    StoreColumnProperties();

                if (!bUpdate)
                {
                    ClearTable(m_Table);
                    // Название спецификации на таблице
                    SetTitleProperty(Strings.Specification);
                }
                else
                    mbUnattachTable = false;
                // These four steps must run in this order: grouping and columns need descriptions,
                // and the sums need both.
                if (!InitDescriptions(ctxObject))
                    return false;
                if (!GroupByProfile())
                    return false;

                if (!InitColumnInfo())
                    return false;
                if (!CalculateMass())
                    return false;
                // Summary rows: two label rows plus one row per material.
                int nRows = GetRowCountForElements();
                if (m_aCmnMetalMass.Count > 0)
                    nRows += 2 + m_aCmnMetalMass.Count;
                bool bTemplateExist = false;
                // Template ID from parameter 33116, mDefaultTemplateId by default; 0 means no
                // template.
                long tableId = RfUtil.GetPMInt64ParamOrDefault(33116, mDefaultTemplateId);
                McTable table = new McTable();
                bool loaded = false;
                if (tableId != 0)
                {
                    if (table.LoadFromBase(tableId))
                    {
                        loaded = true;
                    }
                    bTemplateExist = loaded;
                }

                string sTemplateId = "TemplateId";

                // The TemplateId custom property records which template the table was built from.
                var hasTemplateId = m_Table.DbEntity.CustomProperties.GetNames().Contains(sTemplateId);

                if (bUpdate)
                {
                    long prev = 0;
                    if (hasTemplateId)
                        prev = (long)m_Table.DbEntity.CustomProperties[sTemplateId];
                    // Example: a table built without a template stores no ID, so prev stays 0, and
                    // a non-zero current template turns the update into a full rebuild.
                    if (prev != tableId)
                    {
                        bUpdate = false;
                        ClearTable(m_Table);
                        if (tableId != 0)
                            m_Table.DbEntity.CustomProperties[sTemplateId] = tableId;
                    }
                }
                else
                    if (bTemplateExist)
                {
                    m_Table.DbEntity.CustomProperties[sTemplateId] = tableId;
                }
                // Row height, the first subheader width and the last column width come from the
                // template, so redrawn columns match it.
                if (loaded)
                {
                    mnRowHeight = getRowHeight(table);
                    if (table.Columns.Count >= 5)
                    {
                        mdTypeObjectWidth = table.Columns[4].Width;
                        mdTotalMassWidth = table.Columns.Last().Width;
                    }
                }
                if (!bUpdate)
                {
                    // Формирование шапки таблицы
                    if (!bTemplateExist)
                    {
                        if (!DrawTableCaption(nRows, GetColumnsCount()))
                            return false;
                    }
                    else
                    {
                        if (!DrawTableCaptionByTemplate(tableId, nRows, GetColumnsCount()))
                            return false;
                    }
                }
                else
                {
                    UpdateTableCaption(tableId, nRows, GetColumnsCount());
                    RestoreColumnProperties();
                }
                // Only group contexts set the title cell to the group's specification name.
                if (ks != null)
                    SetTitleCell(m_Table, ks.MetallSpecName);
                var aProfiles = GetProfiles();
                //Заполнение спецификации
                int nIndexStart;
                // Template tables start the body after their header rows; the default layout
                // starts at row 5.
                if (!bTemplateExist)
                    nIndexStart = 5;
                else
                    nIndexStart = GetHeaderSize();
                foreach (var sProfileName in aProfiles)
                {
                    // Each profile block returns the row where the next one starts.
                    if (!DrawElements(sProfileName, nIndexStart, out int nIndexEnd))
                        return false;
                    nIndexStart = nIndexEnd;
                }

                if (m_aCmnMetalMass.Count > 0)
                    if (!DrawMetalMass(nIndexStart))
                        return false;
                // Only a freshly drawn default table gets border lineweights; template tables keep
                // their own.
                if (!bUpdate && !bTemplateExist)
                    SetBorderLineweightAllSides();
                return true;
            }
            catch { };
            return false;
        }

        /// <summary>
        /// Builds a new table for the context, places it in the document and, only if both succeed,
        /// registers it with activegroup under sCtxName.
        /// </summary>
        public void CreateTable(object ctxObject, KmGroup activegroup, string sCtxName)
        {
            try
            {
                if (activegroup == null || ctxObject == null)
                    return;
                activegroup.GetBillsOfRolledSteel(true, false, sCtxName);
                m_Table = new McTable();
                if (FillSpecificationTable(ctxObject, false) && PlaceTableToDocument() == hresult.s_Ok)
                {
                    activegroup.AddBillOfRolledSteel(m_Table, sCtxName);
                }
            }
            catch { KmUtil.DbgErrMsg("Crash"); };
        }

        /// <summary>
        /// Tables registered with the group for the context named by ctxGroup's ID in "N" format,
        /// or with a null name when there is no context group.
        /// </summary>
        public override List<McTable> GetTablesFromGroup(KmGroup group, KmGroup ctxGroup)
        {
            string sCtxName = null;
            if (ctxGroup != null)
                sCtxName = ctxGroup.ID.ToString("N");

            return group.GetBillsOfRolledSteel(true, false, sCtxName);
        }

        /// <summary>
        /// Reads the digit count and the grouping mode; mode values other than 0, 1 and 2 keep the
        /// current mode.
        /// </summary>
        protected void LoadParams()
        {
            mnCountValuesAfterPoint = McParamManager.GetInt32Param(33101);
            int n = McParamManager.GetInt32Param(30044);
            if (n == 0)
                mnGroupedType = GroupedType.kGroupedByAssemblies;
            else if (n == 1)
                mnGroupedType = GroupedType.kGroupedByAssemblyTypes;
            else if (n == 2)
                mnGroupedType = GroupedType.kGroupedByElementTypes;
        }

        /// <summary>
        /// Group entry point: updates every table of the group for the context when one is on the
        /// active sheet, otherwise creates one. With bAutoUpdate it does nothing when the group has
        /// no tables, and it never brings the table into view.
        /// </summary>
        public void ShowUpdatedTable(KmGroup activegroup, KmGroup ctxGroup, bool bAutoUpdate = false)
        {
            try
            {
                if (activegroup == null)
                    return;
                // Stored before any fill so InitDescriptions counts the group as occurrences in
                // ctxGroup.
                mCtxGroup = ctxGroup;
                string sCtxName = null;
                if (ctxGroup != null)
                    sCtxName = ctxGroup.ID.ToString("N");
                var tables = activegroup.GetBillsOfRolledSteel(true, false, sCtxName);
                // UC-16954 only if it needs: целесообразно было бы сделать обновление для списка с типами
                if (bAutoUpdate)
                {
                    if (tables == null || tables.Count == 0)
                        return;
                }
                McTable table = null;
                {
                    var doc = McDocumentsManager.GetActiveDoc();
                    if (doc == null)
                        return;
                    var folder = doc.GetActiveSheet();
                    if (folder == null)
                        return;
                    // Only a table in the active sheet's document counts as present; otherwise a
                    // new table is created here.
                    foreach (var it in tables)
                    {
                        if (it == null)
                            continue;
                        if (it.DbEntity == null)
                            continue;
                        if (it.DbEntity.DocumentID != folder.ID)
                            continue;
                        table = it;
                        break;
                    }
                }


                // Parameters are reloaded on every call, so changes to digits or grouping mode
                // take effect.
                LoadParams();
                if (table == null)
                {
                    // The group is both the context object and the owner of the new table.
                    CreateTable(activegroup, activegroup, sCtxName);
                }
                else
                {
                    UpdateTables(activegroup, activegroup, sCtxName);
                    // UC-16954 No zoom, only if it needs
                    if (bAutoUpdate)
                        return;
                    var doc = McDocumentsManager.GetActiveDoc();
                    if (doc != null && doc.ActiveView != null && table.DbEntity != null)
                    {
                        // After an explicit update the table is brought into view in the active
                        // view.
                        doc.ActiveView.MakeObjectVisible(table.DbEntity.ID, 1.0);
                    }
                }
            }
            catch { KmUtil.DbgErrMsg("Crash"); };
        }
        /// <summary>
        /// Object entry point, such as for a fence: the context name comes from the object, and
        /// tables are registered with ctxGroup. Unlike the group overload, it leaves mCtxGroup
        /// unchanged.
        /// </summary>
        public void ShowUpdatedTable(object ctxObject, KmGroup ctxGroup, bool bAutoUpdate = false)
        {
            try
            {
                if (ctxObject == null)
                    return;
                string sCtxName = RfSpecificationTable.GetCtxName(ctxObject);
                var tables = ctxGroup.GetBillsOfRolledSteel(true, false, sCtxName);
                // UC-16954 only if it needs: целесообразно было бы сделать обновление для списка с типами
                if (bAutoUpdate)
                {
                    if (tables == null || tables.Count == 0)
                        return;
                }
                McTable table = null;
                {
                    var doc = McDocumentsManager.GetActiveDoc();
                    if (doc == null)
                        return;
                    var folder = doc.GetActiveSheet();
                    if (folder == null)
                        return;
                    foreach (var it in tables)
                    {
                        if (it == null)
                            continue;
                        if (it.DbEntity == null)
                            continue;
                        if (it.DbEntity.DocumentID != folder.ID)
                            continue;
                        table = it;
                        break;
                    }
                }


                LoadParams();
                if (table == null)
                {
                    CreateTable(ctxObject, ctxGroup, sCtxName);
                }
                else
                {
                    UpdateTables(ctxObject, ctxGroup, sCtxName);
                    // UC-16954 No zoom, only if it needs
                    if (bAutoUpdate)
                        return;
                    var doc = McDocumentsManager.GetActiveDoc();
                    if (doc != null && doc.ActiveView != null && table.DbEntity != null)
                    {
                        doc.ActiveView.MakeObjectVisible(table.DbEntity.ID, 1.0);
                    }
                }
            }
            catch { KmUtil.DbgErrMsg("Crash"); };
        }
        /// <summary>
        /// Refills every table registered with activegroup for the context and commits each with
        /// Update. A table that fails is skipped, and one debug message is shown at the end when
        /// any table failed.
        /// </summary>
        public void UpdateTables(object ctxObject, KmGroup activegroup, string sCtxName)
        {
            bool err = false;
            try
            {
                if (activegroup == null || ctxObject == null)
                    return;
                var tables = activegroup.GetBillsOfRolledSteel(true, false, sCtxName);
                foreach (var it in tables)
                {
                    if (it == null)
                        continue; // error
                    // Each table becomes m_Table in turn, since every fill step reads and writes
                    // that field.
                    m_Table = it;
                    if (!FillSpecificationTable(ctxObject, true))
                    {
                        err = true;
                        continue;
                    }
                    m_Table.DbEntity.Update();
                }
            }
            catch { err = true; };
            if (err)
                KmUtil.DbgErrMsg("An error or a crash");
        }
    }
}
