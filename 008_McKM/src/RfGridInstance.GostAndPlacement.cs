/*
 * Loads reinforcement-grid standards from a database table into a static cache that fills on first
 * use, and hands out filtered copies of them. It also holds the cut-contour data and the
 * interactive placement loop of a grid instance. RfGridGost groups the table rows by their
 * standard column; callers get a clone through TryGetGost and narrow its size rows with the Filter
 * methods, which leave the cached originals untouched. CutContoursData keeps section contours in
 * the grid's local frame, edits them through grips and saves them both as keyed values and as a
 * versioned stream. GridPlacementMode runs a point and keyword prompt loop while its mouse handler
 * moves, sizes and rotates the grid live, and RfCustomGridRestrictions lifts every group,
 * reinforcement-type and standard limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Symbols;
using Pelvira.Runtime;
using McKM.Resources;
using Pelvira.CustomObjectBase;

namespace McKM {
    #region RfGridGost

    /// <summary>
    /// One standard with its list of allowed size rows; the static part caches every standard read
    /// from the table, keyed and sorted by name.
    /// </summary>
    public class RfGridGost {

        /// <summary> Даные в БД. </summary>
        public const long DB_ID = 5283167881760375989;
        /// <summary>
        /// Group, reinforcement-type and grid-type values as stored in the table; "*" and
        /// GRID_TYPE_ALL act as wildcards that pass every filter, whether they appear in the row or
        /// in the filter value.
        /// </summary>
        public const string GRID_GROUP_HARD = "hard";
        public const string GRID_GROUP_LIGHT = "light";
        public const string GRID_GROUP_ALL = "*";
        public const string REINF_TYPE_WORK = "work";
        public const string REINF_TYPE_DISTR = "distrib";
        public const string REINF_TYPE_ALL = "*";
        public const int GRID_TYPE_ALL = 0;

        /// <summary> 
        /// Стандарт объекта. 
        /// </summary>
        public string Standard { get; private set; }

        /// <summary> 
        /// Список объектов-размеров арматурной сетки.
        /// </summary>
        public List<RfGridGostSizes> GridSizes {
            get {
                // Returns a new list, so callers cannot add or remove rows of this object; since
                // RfGridGostSizes is a struct, the elements are copies too.
                return new List<RfGridGostSizes>(m_listGridSizes);
            }
        }

        /// <summary>
        /// Перечень загруженных стандартов.
        /// </summary>
        public static string[] Gosts {
            get {
                // Each static accessor first retries the load, so a failed or empty read is
                // attempted again on the next call.
                TryUpdateGostsFromDB();
                if (s_dicStandards == null)
                    return new string[0];
                return s_dicStandards.Keys.ToArray();
            }
        }
        public static bool GostsInitialized {
            get {
                TryUpdateGostsFromDB();
                if (s_dicStandards == null || s_dicStandards.Count == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Список параметров.
        /// </summary>
        private List<RfGridGostSizes> m_listGridSizes = new List<RfGridGostSizes>();

        /// <summary>
        /// Конструктор
        /// </summary>
        public RfGridGost(string standard) {
            Standard = standard;
        }

        /// <summary> 
        /// Метод возвращает перечень классов объекта. 
        /// </summary>
        public HashSet<string> GetClasses() {
            // Distinct class strings over all rows; an empty standard gives an empty set.
            HashSet<string> classes = new HashSet<string>();
            foreach (RfGridGostSizes gsizes in m_listGridSizes)
                classes.Add(gsizes.Class);
            return classes;
        }

        /// <summary>
        /// Метод возвращает минимальный диаметр объекта.
        /// </summary>
        public bool GetMinDiameter(out double rMinDiam) {
            // On an empty list this returns false with 0, while GetMaxDiameter returns false with
            // double.MaxValue, so unfound bounds exclude no diameter.
            rMinDiam = 0;
            if (m_listGridSizes.Count == 0)
                return false;

            // Smallest lower bound over all rows; for example, rows with MinD 6 and 4 give 4.
            rMinDiam = m_listGridSizes.Min(s => s.MinD);
            return true;
        }

        /// <summary>
        /// Метод возвращает максимальный диаметр объекта.
        /// </summary>
        public bool GetMaxDiameter(out double rMaxDiam) {
            rMaxDiam = double.MaxValue;
            if (m_listGridSizes.Count == 0)
                return false;

            rMaxDiam = m_listGridSizes.Max(s => s.MaxD);
            return true;
        }

        /// <summary>
        /// Метод фильтрует размеры сетки по типу арматуры.
        /// </summary>
        public void FilterByReinforcementType(RfReinfType rt) {
            // Any other enum value keeps the wildcard, which makes the filter below remove
            // nothing.
            string sRfType = "*";
            if (rt == RfReinfType.Work)
                sRfType = REINF_TYPE_WORK;
            else if (rt == RfReinfType.Distrib)
                sRfType = REINF_TYPE_DISTR;

            // A row is removed only when neither side is "*" and the values differ; for example,
            // filter "work" drops "distrib" rows but keeps "work" and "*" rows. This mutates the
            // object, so apply it to a clone from TryGetGost.
            m_listGridSizes.RemoveAll(s => s.ReinforcementType != "*" && sRfType != "*" && s.ReinforcementType != sRfType);
        }

        /// <summary>
        /// Метод фильтрует размеры сетки по классификации "Жесткая"/"Легкая".
        /// </summary>
        public void FilterByGroup(RfGridGroup gg) {
            string sGroup = "*";
            if (gg == RfGridGroup.Hard)
                sGroup = GRID_GROUP_HARD;
            else if (gg == RfGridGroup.Light)
                sGroup = GRID_GROUP_LIGHT;

            // Same wildcard rule as the reinforcement filter: filter "hard" drops "light" rows and
            // keeps "hard" and "*" rows.
            m_listGridSizes.RemoveAll(s => s.Group != "*" && sGroup != "*" && s.Group != sGroup);
        }

        /// <summary>
        /// Метод фильтрует размеры сетки по типу: "нормальная"/"скользящая".
        /// </summary>
        public void FilterByGridType(RfGridType gt) {
            // The enum is compared by its integer value; if that value equals GRID_TYPE_ALL (0),
            // no row is removed.
            int iGridType = (int)gt;
            m_listGridSizes.RemoveAll(s => s.GridType != GRID_TYPE_ALL && iGridType != GRID_TYPE_ALL && s.GridType != iGridType);
        }

        /// <summary>
        /// Создать копию объекта.
        /// </summary>
        public RfGridGost GetClone() {
            // The clone gets its own list and the struct rows are copied by value, so filtering
            // the clone leaves the cached object intact.
            RfGridGost clone = new RfGridGost(Standard);
            foreach (RfGridGostSizes gsz in m_listGridSizes) 
                clone.m_listGridSizes.Add(gsz);

            return clone;
        }

        /// <summary>
        /// Очистить данные.
        /// </summary>
        public static void Clear() {
            // Setting the cache to null makes the next static access reload the table.
            if (s_dicStandards != null)
                s_dicStandards.Clear();
            s_dicStandards = null;
        }

        /// <summary>
        /// Существует объект с таким именем или нет.
        /// </summary>
        public static bool ContainsGost(string gostName) {
            TryUpdateGostsFromDB();
            if (s_dicStandards == null)
                return false;

            return s_dicStandards.ContainsKey(gostName);
        }

        /// <summary>
        /// Пытаемся получить объект с определенным именем.
        /// </summary>
        public static bool TryGetGost(string gostName, out RfGridGost gost) {
            TryUpdateGostsFromDB();
            gost = null;
            if (s_dicStandards == null)
                return false;

            RfGridGost gridGost;
            // An unknown name returns false, with gost left null.
            if (!s_dicStandards.TryGetValue(gostName, out gridGost))
                return false;

            // A clone is returned so the caller's filters cannot shrink the cached standard.
            gost = gridGost.GetClone();
            return true;
        }

        /// <summary>
        /// Загрузка из БД.
        /// </summary>
        public static void TryUpdateGostsFromDB() {
            // The reload runs whenever the cache is null or empty; because GetStandardsFromDB
            // returns null for zero rows, an empty table is read again on every access.
            if (s_dicStandards == null || s_dicStandards.Count == 0)
                s_dicStandards = GetStandardsFromDB(DB_ID);
        }

        /// <summary>
        /// Прочитать все параметры из БД. Метод вызывается автоматически. Проверка подготовленности объекта
        /// производится на верхнем уровне - в классе RfGridInstance.
        /// </summary>
        private static SortedDictionary<string, RfGridGost> GetStandardsFromDB(long elementID) {
            // A failed read (null) and an empty row list both yield null, which callers treat as
            // "no standards loaded".
            List<RfGridGostSizes> gostSizes = GetGostSizesFromDB(elementID);
            if (gostSizes == null)
                return null;
            if (gostSizes.Count == 0)
                return null;

            SortedDictionary<string, RfGridGost> dicStandards = new SortedDictionary<string, RfGridGost>();
            // Rows are grouped by their Standard column: the first row with a given name creates
            // the RfGridGost, and later rows append to it, keeping table order inside each
            // standard.
            foreach (RfGridGostSizes gsizes in gostSizes) {
                RfGridGost rebarGost;
                if (!dicStandards.TryGetValue(gsizes.Standard, out rebarGost)) {
                    rebarGost = new RfGridGost(gsizes.Standard);
                    dicStandards[gsizes.Standard] = rebarGost;
                }
                rebarGost.m_listGridSizes.Add(gsizes);
            }
            return dicStandards;
        }

        /// <summary>
        /// Начитываем параметры ГОСТов из БД. 
        /// </summary>
        private static List<RfGridGostSizes> GetGostSizesFromDB(long elementID) {
            // Only the first seven column names are read back below, by position: row[0] is group
            // and row[6] is standard.
            string[] columns = new string[] {
                "group", "type", "class", "minD", "maxD", "reinforcement", "standard",
                null, null, null, null, null, null };
            // A null result from the reader ends the load with null.
            List<object[]> listRows = RfDbReader.GetRowsFromTable(elementID, columns);
            if (listRows == null)
                return null;

            List<RfGridGostSizes> listGostSizes = new List<RfGridGostSizes>();
            foreach (object[] row in listRows) {
                RfGridGostSizes rbsz = new RfGridGostSizes();

                // Each cell goes through the RfDbReader converters, in the same order as the
                // column names above.
                rbsz.Group = RfDbReader.ObjToString(row[0]);
                rbsz.GridType = RfDbReader.ObjToInt(row[1]);
                rbsz.Class = RfDbReader.ObjToString(row[2]);
                rbsz.MinD = RfDbReader.ObjToDouble(row[3]);
                rbsz.MaxD = RfDbReader.ObjToDouble(row[4]);
                rbsz.ReinforcementType = RfDbReader.ObjToString(row[5]);
                rbsz.Standard = RfDbReader.ObjToString(row[6]);

                listGostSizes.Add(rbsz);
            }
            return listGostSizes;
        }

        #region !!!
        /// <summary>
        /// Cache of all standards keyed by name; null means not loaded yet, loaded with no rows, or
        /// cleared.
        /// </summary>
        static SortedDictionary<string, RfGridGost> s_dicStandards = null;
        #endregion
    }

    /// <summary>
    /// Структура параметров для проверки подбираемых сеток
    /// </summary>
    public struct RfGridGostSizes {

        /// <summary>
        /// Стандарт сетки.
        /// </summary>
        public string Standard {
            get;
            set;
        }
        /// <summary>
        /// Класс. Первый символ - номер класса стали, третий -- класс надежности (Li, No), последний -- обозначение по ГОСТ 23279 (А, В)).
        /// </summary>
        public string Class {
            get;
            set;
        }
        /// <summary>
        /// Классификация по жесткости.
        /// </summary>
        public string Group {
            get;
            set;
        }
        /// <summary>
        /// Тип сетки: 0 - "Не важно", 1 - "Нормальная", 2 - "Скользящая".
        /// </summary>
        public int GridType {
            get;
            set;
        }
        /// <summary>
        /// Минимальный диаметр.
        /// </summary>
        public double MinD {
            get;
            set;
        }
        /// <summary>
        /// Максимальный диаметр.
        /// </summary>
        public double MaxD {
            get;
            set;
        }
        /// <summary>
        /// Тип арматуры. "work" -- рабочая арматура, "distrib" -- монтажная арматура.
        /// </summary>
        public string ReinforcementType {
            get;
            set;
        }
    }
    #endregion

    #region RfGridModel
    /// <summary>
    /// Класс описывает библиотечный объект арматурная сетка
    /// </summary>
    public partial class RfGridInstance : McOverlappedBase,
                                  IMcDynamicProperties,
                                  IRfGenericObjInst,
                                  IRfDependedObjectsUpdater {
        #region Data: Nested data classes
        /// <summary>
        /// Класс для хранения данных о контурах сечений.
        /// </summary>
        public partial class CutContoursData : IMcSerializable, IMcStreamSerializable {
            /// <summary> Код ошибки: неподдерживаемая версия данных. </summary>
            const hresult E_UNSUPPORTED_DATA_VERSION = unchecked((hresult)0x8004BA10);

            /// <summary>
            /// Returns false when the value equals the current one within Util.FEQ tolerance or the
            /// grid cannot be opened for modification; otherwise it stores the value and marks the
            /// grid geometry stale so it is rebuilt.
            /// </summary>
            public bool SetOverhang(double value) {
                if (Util.FEQ(value, m_rOverhang))
                    return false;
                if (!m__grid.TryModify())
                    return false;
                m_rOverhang = value;
                m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;      // Флаг, что данные geometry устарели.
                m__grid.m__bRebuildGeometry = true;
                return true;
            }

            /// <summary>
            /// Takes a contour in world coordinates and stores it in the grid's local frame. The
            /// passed polyline is transformed in place and kept as the stored contour, so the
            /// caller must not reuse it afterwards.
            /// </summary>
            private bool ReplaceContour(Polyline3d contour, int iIdx) {
                if (iIdx < 0 || iIdx >= m_cutContours.Count)
                    return false;
                if (contour == null)
                    return false;
                if (!m__grid.TryModify())
                    return false;
                Matrix3d ecsTfm;
                m__grid.GetECS(out ecsTfm);
                // The forward transform is the ECS applied after the alignment offset (ECS ×
                // offset); its inverse maps world points back into the frame the contours are
                // stored in.
                Matrix3d tfmReverse, ecsReverse = m__grid.GetALigmentOffsetMatrix();
                ecsReverse = ecsReverse.PreMultiplyBy(ecsTfm);
                tfmReverse = ecsReverse.Inverse();
                contour.TransformBy(tfmReverse);
                m_cutContours[iIdx] = contour;
                m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;      // Флаг, что данные geometry устарели.
                m__grid.m__bRebuildGeometry = true;
                return true;
            }

            /// <summary>
            /// Adds grips for every stored contour; grip positions come from copies transformed by
            /// tfm, so the stored contours stay in local coordinates.
            /// </summary>
            internal void GetGripPoints(GripPointsInfo info, Matrix3d tfm) {
                Matrix3d tfmReverse = tfm.Inverse();
                List<Polyline3d> contours = new List<Polyline3d>();
                foreach (Polyline3d cont in m_cutContours) {
                    Polyline3d contCopy = new Polyline3d(cont);
                    contCopy.TransformBy(tfm);
                    contours.Add(contCopy);
                }

                // Position of this data block in the grid's list; the drag callback uses it to
                // find the matching block on the object it receives.
                int idx = m__grid.m_listCutContours.IndexOf(this);
                for (int i = 0; i < contours.Count; ++i) {
                    foreach (McContourSmartGrip<RfGridInstance> grip in McContourSmartGrip<RfGridInstance>
                        .GetGrips4Contour(contours[i], i, 0, (obj, grip, offset) => {
                            McContourSmartGrip<RfGridInstance> gripCont = grip as McContourSmartGrip<RfGridInstance>;
                            if (gripCont == null)
                                return;

                            // On each drag the stored contour is cloned and brought to world
                            // coordinates, moved by the grip, then written back through
                            // ReplaceContour, which converts it to local coordinates again.
                            Polyline3d contPolyline = (Polyline3d)obj.m_listCutContours[idx]
                                .m_cutContours[gripCont.IndexContour].Clone();
                            contPolyline.TransformBy(tfm);
                            // If the grip reports no move, the stored contour is left unchanged.
                            if (!gripCont.SmartMouseMove(obj, contPolyline, offset))
                                return;

                            obj.m_listCutContours[idx].ReplaceContour(contPolyline, gripCont.IndexContour);
                            obj.DbEntity.Update();
                        })) {
                        info.AppendGrip(grip);
                    }
                }
            }

            #region IMcSerializable Members
            /// <summary>
            /// Writes format 2.0: a count, then one entry per contour keyed cutCont_0, cutCont_1
            /// and so on, then the inside flag and the overhang. OnMcDeserialization reads the same
            /// keys, so names must match.
            /// </summary>
            public hresult OnMcSerialization(McSerializationInfo info) {
                if (info == null)
                    return hresult.e_InvalidArg;
                info.Add("Major", 2);
                info.Add("Minor", 0);
                info.Add("cutContsCnt", m_cutContours.Count);
                for (int i = 0; i < m_cutContours.Count; i++)
                    info.Add("cutCont_" + i.ToString(), m_cutContours[i]);
                info.Add("bInside", m_bInside);
                info.Add("rOverhang", m_rOverhang);

                return hresult.s_Ok;
            }

            public hresult OnMcDeserialization(McSerializationInfo info) {
                if (info == null)
                    return hresult.e_InvalidArg;
                // Only major version 2 is accepted; the minor version must be present but is not
                // checked.
                if (!info.GetValue("Major", out int major))
                    return hresult.e_Fail;
                if (!info.GetValue("Minor", out int _))
                    return hresult.e_Fail;
                if (major != 2)
                    return E_UNSUPPORTED_DATA_VERSION;

                if (!info.GetValue("cutContsCnt", out int contsCnt))
                    return hresult.e_Fail;
                // Existing contours are dropped before reading; for example, a count of 3 expects
                // keys cutCont_0 to cutCont_2.
                m_cutContours.Clear();
                for (int i = 0; i < contsCnt; ++i) {
                    Polyline3d p = new Polyline3d();
                    if (!info.GetObject("cutCont_" + i.ToString(), p))
                        return hresult.e_Fail;
                    m_cutContours.Add(p);
                }
                if (!info.GetValue("bInside", out m_bInside))
                    return hresult.e_Fail;
                if (!info.GetValue("rOverhang", out m_rOverhang))
                    return hresult.e_Fail;

                return hresult.s_Ok;
            }
            #endregion

            #region IMcStreamSerializable Members
            /// <summary>
            /// Accepts stream majors 3 and 4, which differ only in the closing version block that
            /// version 4 adds; the field order must match write.
            /// </summary>
            public hresult read(McStream S) { // Для Multicad 12-13 версий
                if (!S.GetVersion(out short iMajor, out short _))
                    return E_UNSUPPORTED_DATA_VERSION;
                if (iMajor != 3 && iMajor != 4)
                    return E_UNSUPPORTED_DATA_VERSION;
                // Count, contours, inside flag and overhang follow in the order write puts them.
                S.GetInt(out int contsCnt);
                m_cutContours.Clear();
                for (int i = 0; i < contsCnt; ++i) {
                    Polyline3d p = new Polyline3d();
                    p.read(S);
                    m_cutContours.Add(p);
                }
                S.GetBool(out m_bInside);
                S.GetDouble(out m_rOverhang);

                if (iMajor == 4)
                    S.ReadVersionBlockEnd();

                return hresult.s_Ok;
            }

            public hresult write(McStream S) {
                // Always writes major 4, so read takes its block-end branch for data written here.
                S.PutVersion(4, 0);
                S.PutInt(m_cutContours.Count);
                foreach (Polyline3d p in m_cutContours)
                    p.write(S);
                S.PutBool(m_bInside);
                S.PutDouble(m_rOverhang);

                S.WriteVersionBlockEnd(); // Обязательно! В конце writе.
                return hresult.s_Ok;
            }

            public bool SupportMcStreamSerialization() {
                return true;
            }
            #endregion
        }
        #endregion

        #region GridPlacementMode
        /// <summary>
        /// Перемещение, установка параметров размещаемой арматурной сетки
        /// </summary>
        public class GridPlacementMode {
            /// <summary>
            /// Prompt steps of the placement loop; the current step also decides what the mouse
            /// handler does.
            /// </summary>
            enum CmdMode {
                FirstPoint = 0,
                SecondPoint = 1,
                SetSizes = 2,
                SetRotation = 3,
            }

            #region WalkFunction
            // Константы для ключевых слов размещения сетки
            const int NORMAL_VIEW_CMD_ID = 1;
            /// <summary>
            /// Keyword ids. SIZES and SCHEMATIC share the letter S, but they are offered in
            /// different steps.
            /// </summary>
            const int SCHEMATIC_VIEW_CMD_ID = 2;
            const int SIZES_CMD_ID = 3;
            const int ROTATION_CMD_ID = 4;

            CmdMode m_currentMode;
            readonly InputJig m_jig;
            readonly RfGridInstance m_grid;

            public GridPlacementMode(RfGridInstance grid) {
                m_grid = grid;
                m_jig = new InputJig();
                // Pushes any changes already made to the grid to the entity and to the property
                // inspector.
                UpdateWithProperties();
            }

            /// <summary>
            /// Метод последовательно переводит узел из режима размещения в один из режимов
            /// ввода данных.
            /// </summary>
            public void RunMode() {
                // The host group's views and the grid itself are passed to the jig as excluded
                // objects.
                List<McObjectId> exludeObjects = new List<McObjectId>();
                foreach (KmViewInstance view in m_grid.HostGroup.GetViewsInstancesByDoc(null, true, true))
                    exludeObjects.Add(view.ID);
                exludeObjects.Add(m_grid.ID);
                m_jig.ExcludeObjects(exludeObjects);

                m_jig.OnCommand = null;
                // Mouse moves drive the live preview; see OnMouseMove.
                m_jig.MouseMove = OnMouseMove;

                // Each pass prompts for the current step. A normal result advances the step, a
                // keyword switches step or presentation and loops again, and Cancel or Enter
                // erases the grid.
                while (true) {
                    InputResult result = null;
                    switch (m_currentMode) {
                        case CmdMode.FirstPoint: {
                                // The current presentation mode picks the default keyword.
                                int defCommandId = m_grid.PresentationMode == RfPresentationMode.Schematic
                                    ? SCHEMATIC_VIEW_CMD_ID : NORMAL_VIEW_CMD_ID;
                                m_jig.BuildCommand(-1, defCommandId)
                                     .Add(NORMAL_VIEW_CMD_ID, Strings.FullView, "N")
                                     .Add(SCHEMATIC_VIEW_CMD_ID, Strings.SchematicView, "S")
                                     .Complete();

                                result = m_jig.GetPoint(Strings.SpecifyFirstPoint);
                                // The picked point's value is not used here, because the mouse
                                // handler has already moved the grid to the cursor.
                                if (result.Result == InputResult.ResultCode.Normal)
                                    m_currentMode = CmdMode.SecondPoint;
                            }
                            break;
                        case CmdMode.SecondPoint:
                            // These flags are static and shared by all placements; once both sizes
                            // have been typed, no second point is asked and placement ends.
                            if (s_bLengthInitByUser && s_bWidthInitByUser) // Нет необходимости в дальнейшем вводе
                                return;

                            m_jig.BuildCommand(-1, -1)
                                 .Add(SIZES_CMD_ID, Strings.Dimensions, "S")
                                 .Add(ROTATION_CMD_ID, Strings.Rotation, "R")
                                 .Complete();

                            result = m_jig.GetPoint(Strings.SpecifySecondPoint);
                            // A picked point finishes placement; size and alignment were already
                            // set by the mouse handler.
                            if (result.Result == InputResult.ResultCode.Normal)
                                return;
                            break;
                        case CmdMode.SetSizes:
                            // Keywords are cleared while numbers are typed.
                            m_jig.SetCommands("");
                            result = m_jig.GetDistance(Strings.GridLength);
                            if (result.Result == InputResult.ResultCode.Normal) {
                                // Length is asked first and width only after a valid length; each
                                // typed value locks that size against mouse sizing.
                                m_grid.Length = result.Value;
                                s_bLengthInitByUser = true;
                                UpdateWithProperties(m_grid.GetProperty("gridSizeX"));
                                result = m_jig.GetDistance(Strings.GridWidth);
                                if (result.Result == InputResult.ResultCode.Normal) {
                                    m_grid.Width = result.Value;
                                    s_bWidthInitByUser = true;
                                    UpdateWithProperties(m_grid.GetProperty("gridSizeY"));
                                }
                            }
                            // Cancel during size entry returns to the second-point step instead of
                            // erasing the grid; Enter is not converted and reaches the erase
                            // branch below.
                            if (result.Result == InputResult.ResultCode.Cancel) {
                                result.Result = InputResult.ResultCode.Normal;
                            }
                            // Whatever the outcome, the loop returns to the second-point step.
                            m_currentMode = CmdMode.SecondPoint;
                            break;
                        case CmdMode.SetRotation:
                            m_jig.SetCommands("");
                            // Rotation is applied live by the mouse handler; the picked point only
                            // ends the step.
                            result = m_jig.GetPoint(Strings.Rotation);
                            m_currentMode = CmdMode.SecondPoint;
                            break;
                    }

                    // Cancel and Enter both abandon placement and erase the grid being placed.
                    if (result.Result == InputResult.ResultCode.Cancel) {
                        m_grid.DbEntity.Erase();
                        return;
                    }
                    else if (result.Result == InputResult.ResultCode.Enter) {
                        m_grid.DbEntity.Erase();
                        return;
                    }
                    else if (result.Result == InputResult.ResultCode.Command) {
                        // Keywords change the presentation or the step and loop again; the
                        // rotation case also loops, through break.
                        switch (m_jig.GetCommand().CommandID) {
                            case NORMAL_VIEW_CMD_ID:
                                m_grid.PresentationMode = RfPresentationMode.FullView;
                                UpdateWithProperties(m_grid.GetProperty("PresentationProp"));
                                continue;
                            case SCHEMATIC_VIEW_CMD_ID:
                                m_grid.PresentationMode = RfPresentationMode.Schematic;
                                UpdateWithProperties(m_grid.GetProperty("PresentationProp"));
                                continue;
                            case SIZES_CMD_ID:
                                m_currentMode = CmdMode.SetSizes;
                                continue;
                            case ROTATION_CMD_ID:
                                m_currentMode = CmdMode.SetRotation;
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Does nothing unless the entity has unsaved changes. With no arguments every
            /// inspector property is refreshed; otherwise only the named ones are.
            /// </summary>
            private void UpdateWithProperties(params McDynamicProperty[] propsToUpdate) {
                if (!m_grid.DbEntity.IsModified)
                    return;

                m_grid.DbEntity.Update();
                if (propsToUpdate == null || propsToUpdate.Length == 0) {
                    InputJig.PropertyInpector.UpdateProperties();
                    return;
                }

                foreach (var prop in propsToUpdate)
                    InputJig.PropertyInpector.UpdateProperty(prop.Name);
            }
            #endregion

            #region My methods
            /// <summary>
            /// Size entry uses typed values only, so mouse moves are ignored during it.
            /// </summary>
            private void OnMouseMove(object sender, InputEventArgs e) {
                if (m_currentMode == CmdMode.SetSizes)
                    return;

                Matrix3d ecsTfm;
                m_grid.GetECS(out ecsTfm);

                Point3d ptOrigin = new Point3d();
                Vector3d vX = new Vector3d(), vY = new Vector3d(), vZ = new Vector3d();
                // Origin and axes of the grid's ECS; vec runs from the insertion point to the
                // cursor.
                ecsTfm.GetCoordinateSystem(ref ptOrigin, ref vX, ref vY, ref vZ);
                Vector3d vec = e.Point - ptOrigin;

                switch (m_currentMode) {
                    case CmdMode.FirstPoint: {
                            // Moves the grid so its insertion point follows the cursor, and passes
                            // the point to RfUtil.OnSelectView.
                            m_grid.DbEntity.Transform(Matrix3d.Displacement(vec));
                            m_grid.DbEntity.Update();
                            RfUtil.OnSelectView(e.Point);
                        }
                        break;
                    case CmdMode.SecondPoint: {
                            Matrix3d mInv = ecsTfm.Inverse();
                            // The cursor in the grid's local frame; as a vector it is the offset
                            // from the insertion point.
                            Point3d ptDraw = e.Point.TransformBy(mInv);
                            Vector3d vecDraw = ptDraw.GetAsVector();
                            // The insertion point lies halfway along each axis it is centred on,
                            // so that component is doubled to get the full extent. For example,
                            // Center with the cursor at local (300, -200) gives (600, -400):
                            // length 600, width 400.
                            switch (m_grid.Aligment) {
                                case RfAlignmentMode.Center:
                                    vecDraw *= 2;
                                    break;
                                case RfAlignmentMode.TopMiddle:
                                case RfAlignmentMode.BottomMiddle:
                                    vecDraw.X *= 2;
                                    break;
                                case RfAlignmentMode.LeftMiddle:
                                case RfAlignmentMode.RightMiddle:
                                    vecDraw.Y *= 2;
                                    break;
                                default: // RfAlignmentMode.LeftBottom
                                    break;
                            }
                            // Mouse sizing sets only the sizes the user has not typed.
                            if (!s_bWidthInitByUser)
                                m_grid.Width = Math.Abs(vecDraw.Y);
                            if (!s_bLengthInitByUser)
                                m_grid.Length = Math.Abs(vecDraw.X);
                            // For a non-zero drag, the alignment is replaced by the mode
                            // GetOppositeAligment derives from the drag direction.
                            if (!vecDraw.IsZeroLength(KmUtil.Tol)) {
                                RfAlignmentMode mode = GetOppositeAligment(m_grid.Aligment, vecDraw.X, vecDraw.Y);
                                m_grid.SetAligment(mode, false);
                            }
                            UpdateWithProperties();
                        }
                        break;
                    case CmdMode.SetRotation: {
                            if (!vec.IsZeroLength(KmUtil.Tol)) {
                                // Signed angle from the grid's current X axis to the cursor,
                                // measured about its Z axis; rotating by it about the origin turns
                                // the X axis toward the cursor, so each move replaces the previous
                                // rotation rather than adding to it.
                                double angle = vX.GetAngleTo(vec, vZ);
                                m_grid.DbEntity.Transform(Matrix3d.Rotation(angle, vZ, ptOrigin));
                                m_grid.DbEntity.Update();
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// Метод возвращает выравнивание объекта-арматурной сетки относительно точки вставки,
            /// задаваемое вдоль осей в двух измерениях (то есть задают ориентацию 2D объекта в пространстве).
            /// </summary>
            static RfAlignmentMode GetOppositeAligment(RfAlignmentMode aligment, double rX, double rY) {
                // Center keeps its mode regardless of direction.
                if (aligment == RfAlignmentMode.Center)
                    return aligment;
                // Middle modes keep only the sign along the axis they are not centred on; for
                // example, TopMiddle with rY = 250 becomes (0, 1), which is negated to (0, -1)
                // before the closest mode is looked up.
                if (aligment == RfAlignmentMode.TopMiddle || aligment == RfAlignmentMode.BottomMiddle) {
                    rX = 0;
                    rY = Math.Sign(rY);
                }
                else if (aligment == RfAlignmentMode.LeftMiddle || aligment == RfAlignmentMode.RightMiddle) {
                    rY = 0;
                    rX = Math.Sign(rX);
                }
                else {
                    // Corner modes keep the sign on both axes via RfUtil.SignD.
                    rX = RfUtil.SignD(rX);
                    rY = RfUtil.SignD(rY);
                }
                // The direction is negated, so the mode is looked up on the side opposite the
                // cursor offset.
                return RfGridInstance.GetClosestAligmentMode(new Point3d(rX, rY, 0) * -1);
            }
            #endregion
        }
        #endregion

    }  // class RfGridInstance
    #endregion

    #region RfCustomGridRestrictions
    /// <summary> Класс ограничений для произвольной арматурной сетки. </summary>
    public class RfCustomGridRestrictions : RfGridGostRestrictions {

        /// <summary>
        /// Passes the grid to the base restrictions; the overrides below lift every limit on group,
        /// reinforcement type and bar standard.
        /// </summary>
        public RfCustomGridRestrictions(RfGridInstance grid) : base(grid) { }

        /// <summary> Метод возвращает классификацию арматурной сетки по "Жесткой"/"Легкой". </summary>
        public override RfGridGroup GetGridGroup() {
            return RfGridGroup.All;
        }

        /// <summary> Метод возвращает тип арматуры сетки. </summary>
        public override RfReinfType GetReinforcementType(RfGridDistribDirection dir) {
            return RfReinfType.All;
        }

        /// <summary> Метод возвращает список доступных ГОСТов. </summary>
        public override List<RfBarGost> GetAvailableReinfStandards(RfGridDistribDirection dir) {
            // Every bar standard GetGostsList returns, whichever distribution direction is asked.
            return RfBarGost.GetGostsList();
        }
    }
    #endregion
} // namespace McKM
