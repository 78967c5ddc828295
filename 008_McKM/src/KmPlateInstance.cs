/*
 * Models one placed steel plate as a custom drawing entity: its thickness, length, width,
 * designation, material, mass, area and the outline loops drawn in its plane. Every setter first
 * rejects bad input, then treats an unchanged value as success without touching the database.
 * Otherwise it calls TryModify before writing a field, clears the cached mass or area, and can
 * push the result to the other insertions through the shared meta plate template. Thickness can be
 * snapped to a size row of the standard part's parameter table. A per-insertion flag decides
 * whether this instance goes into the specification. Tube-shaped curved plates get two side
 * contours offset by the thickness and are closed with end faces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Multicad.DynamicProperties;
using static Pelvira.CadInterface.Currents;

using static KmObjects.KmHostFunctions;

using Pelvira.Runtime;
using Multicad.UiServices;
using Pelvira.Symbols.Grips;

using Pelvira.CustomObjectBase;
using Pelvira.Projects;
using Multicad.EditingServices;
using Pelvira.Runtime.Editor;
using Pelvira.Units;
using Multicad.LabelingAlgorithm;
using Multicad.ApplicationServices;
using Multicad.DbServices.Specification;
using System.Security.Cryptography;
using KmObjects;
using static KmObjects.CurvedPlateGeomBuilder;
using System.Windows;
using Pelvira.Mc3D;

using static ConvGeomTo3Dsolid.Conv3dSolidUtils;

using ConvGeomTypeAdjustments;
using static ConvGeomTypeAdjustments.AdjustGeomTypeUtils;

namespace McKM
{
    [CustomEntity("{F9B9530A-887C-4A3F-AFB5-31FE5CF21D8B}", "KmPlate", "McKM.Resources.Strings.resources/PlateClsName")]
    public partial class KmPlateInstance : McOverlappedBase, Pelvira.Mc3D.I3dQueryable,
            IMcDynamicProperties, Pelvira.DataServices.IAreaObject, IKmGenericObjInst, IGenericObjInst, IKmObjectWithSolidBody,
            Pelvira.CustomObjectBase.IMcParameterRedefinitions, Pelvira.Mc3D.IKmPlate
    {
        #region Поля

        /// <summary>
        /// Serialized object id string, which KmProj parses to reach a project node when the entity
        /// itself has none.
        /// </summary>
        private string m__strID;
        private int m__iPropSyncVal;
        private KmViewInstance m__targetViewInstForPlacing;
        private List<KmViewInstance> m__targetViewInstancesCandidates;
        /// <summary>
        /// Plate thickness in drawing length units; setters only ever store values greater than
        /// zero.
        /// </summary>
        private double m_rThickness;
        private double m_rLength;
        private double m_rWidth;
        /// <summary>
        /// Cached mass; a value of zero or less makes the Mass getter compute it again.
        /// </summary>
        private double m_rMass;
        /// <summary>
        /// Cached area; a value of zero or less makes the Area getter compute it again, except
        /// during initial edit.
        /// </summary>
        private double m_rArea;
        private string m_sMaterial;
        private string m_sStandardM;
        /// <summary>
        /// Density multiplied into the mass formula; the setter accepts only positive values and
        /// clears the cached mass.
        /// </summary>
        private double m_rDensityM;
        /// <summary>
        /// When non-empty, the table lookup in CalcualteTypeDim_ByWidthAndThickness considers only
        /// rows whose "Type" column equals this value.
        /// </summary>
        private string m_strCorrugationType;
        private double m_rScriptListNumber;
        /// <summary>
        /// External outline in the plate's XY plane, stored as a clone of the caller's polyline by
        /// ResetLoops.
        /// </summary>
        private Polyline3d m_polyExternalContour_xy;
        /// <summary>
        /// Internal hole outlines, also cloned by ResetLoops; null entries from the caller are
        /// dropped.
        /// </summary>
        private List<Polyline3d> m_listPolyIntHoles_xy;
        private Dictionary<KmPlate.OrientationType, PlateContour> m_orientationContoursForCurvedPlate;
        /// <summary>
        /// Set by SetLength and SetWidth when a rectangular plate changes size outside initial
        /// edit, and cleared when _SetLoops_xy installs new loops.
        /// </summary>
        private bool m_bNeedRecalcRectContour;
        /// <summary>
        /// Contour kind; only KMCT_TUBE plates get side contours in GetSideContours4CurvedPlate.
        /// </summary>
        private KmContourType m_contourType;
        private KmPlate.OrientationType m_viewSide;
        private KmObject.KmAlignmentType m_alignType;
        private KmObject.KmMarkNoteType m_typeMarkNote;
        private KmObject.KmMarkContentType m_typeMarkContent;
        private McObjectId m_MarkNoteID;
        /// <summary>
        /// Key of the standard part in the parametric cache; it also picks special mass and
        /// material rules by comparison with fixed plate ids.
        /// </summary>
        private long m_uidStdPart;
        private string m_sTypeDim;
        private string m_sDesignation;
        private string m_sName;
        private Matrix3d m_tfm;
        private bool m__IsCycleInsertion;
        private bool m__IsMultipleInsertion;
        private bool m__IsEditDlgClosedByEscape;
        private bool m__IsEditDialogClosed;
        /// <summary>
        /// Placement stage; SetLength and SetWidth check it to record the first size and to choose
        /// whether a rectangle needs its contour rebuilt.
        /// </summary>
        private PlaceStep m__stepPlace;
        private bool m__bInInitialEdit;
        /// <summary>
        /// Set once a length is entered before placing, during initial edit or placement; HasLength
        /// exposes it.
        /// </summary>
        private bool m__bInitialLengthIsSet;
        /// <summary>
        /// Width counterpart of m__bInitialLengthIsSet, exposed by HasWidth.
        /// </summary>
        private bool m__bInitialWidthIsSet;
        private bool m__bInPlaceObject;
        internal bool m__bInRebuildMarkNote;
        private Km3dCommonImpl m_3dImpl;
        private Km3dCuttingService m_3dCuttingService;
        private bool m_bGeomChanged;
        private int m_segmentCount;
        private Polyline3d m_primitivePoly;
        private CurvedType m_curvedType;
        private EntityGeomType m_geomType;
        private bool m_userRadiusChanged;
        private double m_dRadius;
        private int m_iGraphics;
        private List<Point3d> m_threePntArc;
        private Plane3d m_platePlane;
        private bool m_bIs2dExactProjection;
        private FillingType m_fillingType;
        private TypeGradientFill m_gradientType;
        private EntityGeometry m_hatchSettings;
        private bool m__bCreateByContour;

        #endregion
        #region TypeID

        /// <summary>
        /// Уникальный идентификатор типа объекта
        /// </summary>
        public static System.Guid TypeID => McCustomBase.GetTypeID(typeof(KmPlateInstance));
        #endregion


        #region Управление размерами и типом пластины

        /// <summary>
        /// Толщина пластины
        /// </summary>
        public double Thickness { get => m_rThickness; set => SetThickness(value, false, true); }

        //*******************************Обе*************************************
        /// <summary>
        /// Задать толщину пластины
        /// </summary>
        /// <param name="rNewThickness"></param>
        /// <param name="bChangeTypeDim">true - вычислить типоразмер с измененной толщиной, false - изменить только толщину</param>
        /// <param name="bUpdateAllInstances">обновить все экземпляры пластины?</param>
        /// <returns>true - операция прошла успешно</returns>
        public bool SetThickness(double rNewThickness, bool bChangeTypeDim, bool bUpdateAllInstances)
        {
            // Rejects zero and negative thickness before anything else, so no change flag is
            // raised for it.
            if (Util.FLE(rNewThickness, 0))
                return false;

            // An unchanged thickness (within the Util tolerance) counts as success and skips
            // TryModify and instance propagation.
            if (Util.FEQ(m_rThickness, rNewThickness))
                return true;

            // Unlike some other setters, the result of TryModify is checked here, and the method
            // gives up if the entity cannot be opened for writing.
            if (!TryModify(true)) // !!!
                return false;

            bool bResult = false;
            // With bChangeTypeDim the thickness is not stored as given: the table lookup may round
            // it up to a catalogue value and also replace the designation.
            if (bChangeTypeDim)
            {
                bResult = CalcualteTypeDim_ByWidthAndThickness(rNewThickness);
            }
            else
            {
                m_rThickness = rNewThickness;
                UpdateDesignation();
                bResult = true;
            }

            if (bResult)
            {
                // The mass is cleared only on success, so a failed lookup leaves both the
                // thickness and the cached mass unchanged.
                ResetMass();
                DbEntity.AddChangesFlags(256u);
                if (bUpdateAllInstances)
                    UpdateAllInstances();
            }
            return bResult;
        }
        /// <summary>
        /// Типоразмер пластина из таблицы
        /// </summary>
        /// <param name="rThickness">Толщина, для которой подбирается типоразмер по таблице</param>
        /// <returns></returns>
        public bool CalcualteTypeDim_ByWidthAndThickness(double rThickness)
        {
            // Looks up a standard size in two stages: the smallest table thickness not below
            // rThickness, then a width among the rows with that thickness.
            if (Util.FLE(rThickness, 0))
                return false;


            if (!TryModify()) // !! 
                return false;

            // The three columns are read unsorted and are matched by row index, so row i of
            // thickness, width and designation must describe the same size.
            var laT = KmMain.ParametricCache.GetElementParamValuesList(m_uidStdPart, "t", McParametricCache.ListMode.Total_NoSort);
            var laW = KmMain.ParametricCache.GetElementParamValuesList(m_uidStdPart, "B", McParametricCache.ListMode.Total_NoSort);
            var laD = KmMain.ParametricCache.GetElementParamValuesList(m_uidStdPart, "Designation", McParametricCache.ListMode.Total_NoSort);
            if (laT == null || laW == null || laD == null)
            {
                KmUtil.DbgErrMsg("Не удалось получить списки обязательных параметров пластины");
                return false;
            }

            // Unequal column lengths would break the index matching, so the lookup is abandoned.
            if (laT.Count != laW.Count || laT.Count != laD.Count)
            {
                KmUtil.DbgErrMsg("Размер списков не совпадает!");
                return false;
            }
            List<string> laCorrugation = null;
            // The corrugation column is fetched only when a corrugation type is set; the loops
            // below read it only in that case, because the IsEmpty test short-circuits.
            if (!Util.IsEmpty(m_strCorrugationType))
            {
                //можно выбрать рифление
                laCorrugation = KmMain.ParametricCache.GetElementParamValuesList(m_uidStdPart, "Type", McParametricCache.ListMode.Total_NoSort);
                if (laCorrugation == null)
                {
                    KmUtil.DbgErrMsg("Не удалось получить список типов рифления пластины");
                    return false;
                }

                if (laT.Count != laCorrugation.Count)
                {
                    KmUtil.DbgErrMsg("Размер списка типов рефления отличается от остальных!");
                    return false;
                }
            }

            // Stays at -1 unless some row has a thickness not below the request. Example: table
            // thicknesses 4, 6, 8 and a request of 5 give differences 1 and 3, so 6 is chosen.
            double rDimThickness = -1;
            double rMinDiff = 1e308;
            double rDiff = 0;
            for (int i = 0; i < laT.Count; i++)
            {
                if (Util.IsEmpty(m_strCorrugationType) || m_strCorrugationType == laCorrugation[i])
                {
                    double rVal = Util.ToDoubleEx(laT[i]);
                    // Thinner rows are skipped, so the plate is never made thinner than requested.
                    if (Util.FLT(rVal, rThickness))
                        continue;

                    rDiff = rVal - rThickness;
                    if (Util.FLT(rDiff, rMinDiff))
                    {
                        rMinDiff = rDiff;
                        rDimThickness = rVal;
                    }
                }
            }
            // No row was thick enough, so nothing is changed and the caller sees failure.
            if (rDimThickness < 0)
                return false;

            double rCurrWidth = Width;
            bool bFirstStep = true;
            string sDim = "";
            // Runs at most twice. Pass one takes the nearest width not below the current one; pass
            // two runs only when pass one found nothing and takes the nearest width in either
            // direction.
            while (true)
            {
                sDim = "";
                rMinDiff = 1e308;

                for (int i = 0; i < laT.Count; i++)
                {
                    if (Util.IsEmpty(m_strCorrugationType) || m_strCorrugationType == laCorrugation[i])
                    {
                        // The double negation keeps only rows whose thickness equals the chosen
                        // rDimThickness within tolerance.
                        if (!Util.FNE(Util.ToDoubleEx(laT[i]), rDimThickness))
                        {

                            double rVal = Util.ToDoubleEx(laW[i]);
                            // Example: widths 100 and 200 with a current width of 150 give 200 in
                            // pass one; with a current width of 250 pass one finds nothing and
                            // pass two picks 200.
                            if (bFirstStep) // сначала ищем ближайший большей ширины
                            {
                                if (Util.FLT(rVal, rCurrWidth))
                                    continue;
                                rDiff = rVal - rCurrWidth;
                            }
                            else // потом ищем минимальной ширины
                            {
                                rDiff = Math.Abs(rVal - rCurrWidth);
                            }
                            if (Util.FLT(rDiff, rMinDiff))
                            {
                                rMinDiff = rDiff;
                                sDim = laD[i];
                            }

                        }
                    }
                }
                // Repeats only after a failed first pass; an empty result from the second pass
                // still leaves the loop.
                if (sDim.Length == 0 && bFirstStep)
                {
                    bFirstStep = false;
                    continue;
                }
                break;
            }


            // Computed before the thickness is overwritten: true only if the plate already had a
            // positive thickness and is rectangular. It is passed to Initialize with the chosen
            // designation.
            bool bFlag = Util.FGT(m_rThickness, 0) && IsRectangle();

            m_rThickness = rDimThickness;

            Initialize(m_uidStdPart, sDim, bFlag);
            
            ResetMass();

            return true;
        }

        /// <summary>
        /// Null and whitespace-only values are rejected. A value equal to the stored one returns
        /// true before the whitespace test runs.
        /// </summary>
        public bool SetDesignation(string strNewVal, bool bUpdateAllInstances)
        {
            if (strNewVal == null)
                return false;
            if (m_sDesignation == strNewVal)
                return true;
            if (String.IsNullOrWhiteSpace(strNewVal))
                return false;

            TryModify(); // !!!

            if (strNewVal == string.Empty)
            {
                UpdateDesignation();
            }
            else
            {
                m_sDesignation = strNewVal;
            }

            if (bUpdateAllInstances)
                UpdateAllInstances();

            // The change flag is raised only when the mark shows the dimension type, so other mark
            // contents are not flagged by a designation edit.
            if (m_typeMarkContent == KmObject.KmMarkContentType.kDimensionType)
                DbEntity.AddChangesFlags(256u);

            return true;
        }

        /// <summary>
        /// An empty name is replaced with the part's standard text from GetStdStandard before it is
        /// stored; null is rejected.
        /// </summary>
        public bool SetName(string strNewVal, bool bUpdateAllInstances)
        {
            if (strNewVal == null)
                return false;
            if (m_sName == strNewVal)
                return true;

            TryModify(); // !!!

            if (strNewVal == string.Empty)
            {
                strNewVal = GetStdStandard();
            }
            m_sName = strNewVal;

            if (bUpdateAllInstances)
                UpdateAllInstances();

            return true;
        }

        /// <summary>
        /// Accepts lengths in the range (0, 50000] only; values outside it return false with no
        /// change.
        /// </summary>
        public bool SetLength(double newL, bool bUpdateAllInstances)
        {
            if (Util.FLE(newL, 0)) return false;
            if (Util.FGT(newL, 50000)) return false;

            // The first length is recorded only before placing and only during initial edit or
            // placement, so HasLength reports whether the user has entered a size yet.
            if (m__stepPlace == PlaceStep.step_BeforePlacing)
            {
                if ((m__bInInitialEdit || m__bInPlaceObject))
                    m__bInitialLengthIsSet = true;
            }

            bool bRecalcArea = false;
            // The comparison uses KmUtil.dTol; only a real change opens the entity and clears the
            // cached area and mass.
            if (Util.FNE(m_rLength, newL, KmUtil.dTol))
            {
                bRecalcArea = true;

                TryModify(true); // !!!
                m_rLength = newL;
                ResetArea();
                ResetMass();
            }

            if (!m__bInInitialEdit && bRecalcArea)
            {
                // A rectangle's contour is marked for rebuild, except while length and width are
                // being picked with left-bottom alignment.
                var useOnlyWidth = true;
                if (PlaceStep.step_SelectLengthWidth == m__stepPlace &&
                    m_alignType == KmObject.KmAlignmentType.kLeftBottom)
                    useOnlyWidth = false;

                if (m_contourType == KmContourType.KMCT_RECTANGLE && useOnlyWidth)
                    m_bNeedRecalcRectContour = true;
            }

            // The designation is refreshed only once the entity has a database id, and a change
            // flag is raised only when UpdateDesignation returns true.
            if (!ID.IsNull && UpdateDesignation())
            {
                DbEntity.AddChangesFlags(256u);
            }

            if (bUpdateAllInstances)
                UpdateAllInstances();
            return true;
        }

        /// <summary>
        /// Длина пластины
        /// </summary>
        public double Length { get => m_rLength; }

        /// <summary>
        /// Задана ли уже первая длина?
        /// </summary>
        public bool HasLength =>m__bInitialLengthIsSet;

        /// <summary>
        /// Mirrors SetLength: the same (0, 50000] range, first-size tracking and contour rebuild
        /// rule, but the change test uses the default Util tolerance.
        /// </summary>
        public bool SetWidth(double newW, bool bUpdateAllInstances)
        {
            if (Util.FLE(newW, 0)) return false;
            if (Util.FGT(newW, 50000)) return false;

            if (m__stepPlace == PlaceStep.step_BeforePlacing)
            {
                if ((m__bInInitialEdit || m__bInPlaceObject))
                    m__bInitialWidthIsSet = true;
            }

            bool bNeedRecalcArea = false;
            if (Util.FNE(m_rWidth, newW))
            {
                bNeedRecalcArea = true;

                TryModify(true); // !!!

                m_rWidth = newW;
                ResetArea();
                ResetMass();
            }

            if (!m__bInInitialEdit && bNeedRecalcArea)
            {
                bool bUseOnlyWidth = true;
                if (PlaceStep.step_SelectLengthWidth == m__stepPlace &&
                    m_alignType == KmObject.KmAlignmentType.kLeftBottom)
                    bUseOnlyWidth = false;

                if (m_contourType == KmContourType.KMCT_RECTANGLE && bUseOnlyWidth)
                    m_bNeedRecalcRectContour = true;
            }

            if (!ID.IsNull && UpdateDesignation())
            {
                DbEntity.AddChangesFlags(256u);
            }

            if (bUpdateAllInstances)
                UpdateAllInstances();

            return true;
        }

        /// <summary>
        /// Ширина пластины
        /// </summary>
        public double Width { get => m_rWidth; }

        /// <summary>
        /// Было ли установлено значение для ширины
        /// </summary>
        public bool HasWidth => m__bInitialWidthIsSet;

        /// <summary>
        /// Масса пластины
        /// </summary>
        public double Mass
        {
            // Computed lazily. KMD projects first try GetMassForKMD; otherwise mass = length ×
            // width × density, with lengths converted to metres.
            get
            {
                if (Util.FLE(m_rMass, 0))
                {
                    // Without a host group the project type defaults to KM, so the KMD path is
                    // skipped.
                    KmProject.PrjType prj = KmProject.PrjType.KM;
                    KmGroup kmGrp = HostGroup;
                    if (kmGrp != null)
                    {
                        prj = kmGrp.ProjType;
                    }

                    if (prj == KmProject.PrjType.KMD
                        &&
                        GetMassForKMD(out m_rMass))
                    {
                        return m_rMass;
                    }

                    Pelvira.Units.DocumentDefaults docDefaults = new Pelvira.Units.DocumentDefaultsImpl();
                    Pelvira.Units.Name lenName = docDefaults.getUnitName(Pelvira.Units.MeasureCategory.LinearMeasure);
                    // Factor from the document's linear unit to metres. Example with a factor of
                    // 0.001: 1000 × 500 mm gives 1 m × 0.5 m; with density 7850 that is 3925, and
                    // times 0.01 m of thickness it becomes 39.25.
                    double dL = UnitUtils.GetUnitFactor(Pelvira.Units.MeasureCategory.LinearMeasure, lenName, Pelvira.Units.Name.Meters);
                    // Теперь все в метрах
                    m_rMass = this.Length * dL * this.Width * dL * m_rDensityM;

                    // For the two plate ids tested here thickness is left out, so the result is
                    // mass per unit area times area.
                    if (_sPlateUID_TU_36_26_11_5_89 != m_uidStdPart && _sPlateUID_GOST_8568_77 != m_uidStdPart)
                        m_rMass *= this.m_rThickness * dL;
                }
                // For this plate id, when the meta plate counts by square metres, zero is reported
                // while the cached value stays in m_rMass.
                if (_sPlateUID_GOST_14918_80 == m_uidStdPart)
                {
                    KmMetaPlate kmMeta = MetaPlate;
                    if (kmMeta != null && kmMeta.UnitsOfMeasure == KmMetaPlate.UnitsOfMeasureForPlate.BySquareMeters)
                    {
                        return 0;
                    }
                }
                return m_rMass;
            }
            // Negative values and values equal to the cache are ignored without opening the
            // entity.
            set
            {
                if (Util.FNE(m_rMass, value) &&
                    Util.FGE(value, 0))
                {
                    TryModify();
                    m_rMass = value;
                }
            }
        }

        /// <summary>
        /// Площадь, которую плита будет занимать на своей проекции?
        /// </summary>
        public double Area
        {
            // While the initial edit runs, zero is returned and nothing is cached, so the area is
            // computed after editing ends.
            get
            {
                if (Util.FLE(m_rArea, 0))
                {

                    if (m__bInInitialEdit)
                        return 0;//при начальном редактировании не рассчитываем площадь

                    m_rArea = CalculateArea();//в метрах

                    Pelvira.Units.DocumentDefaults docDefaults = new Pelvira.Units.DocumentDefaultsImpl();

                    Pelvira.Units.Name lenName = docDefaults.getUnitName(Pelvira.Units.MeasureCategory.LinearMeasureSquare);
                    // The factor comes from the square-length category, so the value from
                    // CalculateArea is scaled once, not squared again.
                    double dL = UnitUtils.GetUnitFactor(Pelvira.Units.MeasureCategory.LinearMeasureSquare, lenName, Pelvira.Units.Name.Meters);

                    m_rArea *= dL;

                }
                return m_rArea;
            }
            // A value of zero or less stored here makes the getter compute the area again on its
            // next read.
            set
            {
                if (Util.FNE(m_rArea, value) &&
                    Util.FGE(value, 0))
                {
                    TryModify(); // !!!
                    m_rArea = value;
                }
            }
        }

        /// <summary>
        /// Показывать ли горизонтальную или осевую линии на проекции?
        /// </summary>
        public bool ShowGeomLineOnProjection
        {
            get { return m_bShowGeomLineOnProj; }
            // Returns before TryModify when the value is unchanged, so toggling to the same state
            // does not mark the entity as modified.
            set
            {
                if (m_bShowGeomLineOnProj == value)//не изменилось -> выходим
                    return;

                TryModify(); // !!!
                m_bShowGeomLineOnProj = value;

            }
        }

        /// <summary>
        /// Показывать главные центральные осевые линии на проекции детали?
        /// </summary>
        public bool MainCentralAxes
        {
            get { return m_bMainCentralAxes; }
            // Same unchanged-value early return as ShowGeomLineOnProjection.
            set
            {
                if (m_bMainCentralAxes == value)//не изменилось -> выходим
                    return;

                TryModify(); // !!!
                m_bMainCentralAxes = value;
            }
        }

        #endregion
        #region Общие методы для задания строковых полей

        /// <summary>
        /// Shared string setter: null or empty is rejected with false, an equal value returns true
        /// without TryModify, and otherwise the field passed by ref is written and may be
        /// propagated.
        /// </summary>
        private bool _SetStrField(ref string strObjField, string newVal, bool bUpdateAllInstances)
        {
            if (string.IsNullOrEmpty(newVal))
                return false;
            if (strObjField == newVal)
                return true;

            TryModify(); // !!!

            strObjField = newVal;
            if (bUpdateAllInstances)
                UpdateAllInstances();
            return true;
        }

        #endregion
        #region Специальные методы для работы с массой листа через плотность

        /// <summary>
        /// Получить массу для листа, если для его группы обработки задан тип проекта KMD
        /// </summary>
        /// <param name="dMass"></param>
        /// <returns> true - получилось, false - масса по площади и толщине не рассчитывается </returns>
        private bool GetMassForKMD(out double dMass)
        {
            // Returns false with dMass = -1 unless the application parameter 33102 is zero and the
            // plate has an outline area above 100000 or a thickness above 12.
            dMass = -1;
            double rPrec = Loops_xy.GetArea();

            if (Pelvira.ApplicationServices.McParamManager.GetInt32Param(33102) == 0)
            {
                if (rPrec > 100000 || m_rThickness > 12)
                {
                    const double rMetalDensityKgM3 = 7850;
                    // The 1e-9 factor assumes square and linear units that give cubic metres.
                    // Example: area 200000 and thickness 10 give 0.002 × 7850 = 15.7.
                    dMass = (rPrec * m_rThickness * 1e-9) * rMetalDensityKgM3;
                    return true;
                }
            }
            return false;
        }


        #endregion

        #region IMcParameterRedefinitions

        /// <summary>
        /// Список переопределенных параметров
        /// </summary>
        /// <returns>Список типов</returns>
        public List<int> GetRedefinitions()
        {
            // Declares parameter 22001 as one the entity may redefine; _SetStdOfMaterial and
            // StandardOfMaterial store and read the material standard under the same id.
            return new List<int>() { 22001 };
        }

        #endregion
        #region Материал и стандарт материала

        //*******************************Обе*************************************
        private bool _SetMaterial(string newVal, bool bUpdateAllInstances)
        {
            // Material text goes through _SetStrField, so an empty material is refused rather than
            // reset.
            return _SetStrField(ref m_sMaterial, newVal, bUpdateAllInstances);
        }

        //*******************************Обе*************************************
        private bool _SetStdOfMaterial(string newVal, bool bUpdateAllInstances)
        {
            // The material standard is stored as an entity-level redefinition of parameter 22001
            // rather than in a field.
            if (newVal == null)
                return false;

            int intId = 22001; // Идентификатор параметра
            string sDefaultVal = Pelvira.ApplicationServices.McParamManager.GetStringParam(intId);
            // Compared with the value in effect, whether redefined or default, so repeating it
            // writes nothing.
            if (newVal == StandardOfMaterial)
                return true;

            TryModify(); // !!!

            // An empty string removes the redefinition, so the entity falls back to the
            // application-wide default.
            if (newVal == string.Empty) // Попробуем сброс на норму по умолчанию
            {
                DbEntity.Params.RemoveRedefinition(intId);
                newVal = sDefaultVal;
            }
            else // Переопределяем параметр
            {
                // Setting the default value explicitly removes an existing redefinition instead of
                // storing a copy of the default.
                if (newVal != sDefaultVal)
                {
                    DbEntity.Params.SetStringParam(intId, newVal);
                }
                else // samo pereopredelenie
                {
                    var listRedef = DbEntity.Params.GetRedefined();
                    if (listRedef != null && listRedef.Count > 0 && listRedef.Contains(intId))
                        DbEntity.Params.RemoveRedefinition(intId);
                }
            }

            if (bUpdateAllInstances)
                UpdateAllInstances();

            return true;
        }
        #endregion


        #region Материал

        //*******************************Обе*************************************
        /// <summary>
        /// Материал
        /// </summary>
        public string Material
        {
            // For the GOST 14918-80 plate id the material is always reported empty, whatever
            // m_sMaterial holds.
            get
            {
                if (_sPlateUID_GOST_14918_80 == m_uidStdPart) // Для листа не надо у нас хранится КПУ, "Лист"
                    return string.Empty;
                return m_sMaterial;
            }
        }

        /// <summary>
        /// Стандарт материала
        /// </summary>
        public string StandardOfMaterial
        {
            // Reads the entity's parameter 22001, which is the redefined value if one is set and
            // otherwise the default.
            get
            {
                return DbEntity.Params.GetStringParam(22001);
            }
        }

        /// <summary>
        /// Плотность материала
        /// </summary>
        public double DensityOfMaterial
        {
            // Only positive values that differ from the current one are stored, and each accepted
            // change clears the cached mass.
            get { return m_rDensityM; }
            set
            {
                if (Util.FNE(m_rDensityM, value) &&
                    Util.FGT(value, 0))
                {
                    TryModify(); // !!!
                    m_rDensityM = value;
                    ResetMass();
                }
            }
        }

        /// <summary>
        /// Тип рифления (Только с производства)
        /// </summary>
        public string CorrugationType
        {
            // Any different value, including null or empty, is stored; an empty value turns off
            // the corrugation filter in the table lookup.
            get { return m_strCorrugationType; }
            set
            {
                if (m_strCorrugationType != value)
                {
                    TryModify(); // !!!

                    m_strCorrugationType = value;
                }
            }
        }

        /// <summary>
        /// Номер позиции в скрипте
        /// </summary>
        public double ScriptListNumber
        {
            // Tolerance comparison, so values that differ only within it are ignored.
            get { return m_rScriptListNumber; }
            set
            {
                if (Util.FNE(m_rScriptListNumber, value))
                {
                    TryModify(); // !!!
                    m_rScriptListNumber = value;
                }
            }
        }

        /// <summary>
        /// Печатать ли префикс элемента?
        /// </summary>
        public bool ShowPlatePrefix
        {
            // The prefix is printed only when the host group does not show plate position numbers.
            get
            {
                KmGroup kmGrp = HostGroup;
                if (kmGrp == null)// если не удалось получить группу обработки, то префикс не печатаем
                {
                    return false;
                }

                return !kmGrp.ShowPlatesPosNum;
            }
        }

        /// <summary>
        /// Three-way state: 1 included, -1 excluded, 0 unknown. It comes from the "plateInSpec"
        /// property of the insertion node that owns this entity's project node, and a bool found
        /// there is cached in m__iIncludeInSpec.
        /// </summary>
        private int _IncludeInSpecInternal
        {
            get
            {
                try
                {
                    McObjNode objNode = DbEntity.ProjectNode;
                    // Without a project node the last cached value is returned, so the state set
                    // by SetIncludeInSpecification is kept.
                    if (objNode == null)// Если испортилась привязка, то по умолчанию это деталь
                        return m__iIncludeInSpec;

                    object objVal = objNode.Parent.ObjectProperties.GetValueEx("plateInSpec", 0);
                    // An integer-typed property yields 0 (unknown) instead of being read as a
                    // count.
                    if (objVal is int)
                    {
                        return 0; // Для обратной совместимости
                    }
                    else if (objVal is bool)
                    {
                        m__iIncludeInSpec = ((bool)objVal) ? 1 : -1;

                        return m__iIncludeInSpec;
                    }

                    // Вообще-то такого быть не должно, если что, в спецификацию детали не сбрасываем
                    return 0;
                }
                catch
                {

                }

                // Any exception while reading the node also gives the unknown state.
                return 0;
            }
        }

        /// <summary>
        /// Unknown (0) counts as included, so only an explicit false excludes the plate.
        /// </summary>
        public bool IncludeInSpecification
        {
            get
            {
                try
                {
                    return (_IncludeInSpecInternal >= 0);
                }
                catch
                {
                }

                return false;
            }
        }

        #endregion
        #region Разное

        /// <summary>
        /// Always reports the plate as placed; the setter ignores its argument.
        /// </summary>
        public bool IsPlaced => true;

        public void SetIsPlaced(bool newVal) { }

        public bool InPlaceMode => m__bInPlaceObject;

        /// <summary>
        /// Returns null when there is no entity or no project node can be found, even through the
        /// stored id string.
        /// </summary>
        public KmProject KmProj
        {
            get
            {
                if (DbEntity == null)
                    return null;
                McObjNode objNode = DbEntity.ProjectNode;
                if (objNode == null)
                {
                    if (m__strID != null)
                    {
                        McObject obj = McObjectManager.GetObject(McObjectId.Parse(m__strID));
                        McDbEntity ent = obj != null ? obj.Cast<McDbEntity>() : null;
                        if (ent != null)
                            objNode = ent.ProjectNode;
                    }

                    if (objNode == null)
                        return null;
                }
                McPrjNode prjNode = objNode.Cast<McPrjNode>();

                return KmProject.ProjectFromNode(prjNode);
            }
        }

        /// <summary>
        /// Falls back to an empty string when the plate belongs to no project.
        /// </summary>
        public String LocalisedObjTypeName
        {
            get
            {
                KmProject prj = KmProj;
                if (prj == null)
                    return "";

                return prj.GetLocalizedObjectTypeByObjTypeID(ObjTypeID, false);
            }
        }

        /// <summary>
        /// Defaults to "Plate" when there is no plate or meta plate, and to an empty string if
        /// reading them throws.
        /// </summary>
        public string ObjTypeID
        {
            get
            {
                try
                {
                    string sObjTypeID = "Plate";
                    KmPlate plate = PlateObj;
                    if (plate != null)
                    {
                        KmMetaPlate metaPlate = plate.MetaPlate;
                        if (metaPlate != null)
                            sObjTypeID = metaPlate.ObjectTypeID;
                    }
                    return sObjTypeID;
                }
                catch
                {
                }

                return "";
            }
        }


        /// <summary>
        /// Skips the work only when the state is known and already equals newVal; an unknown state
        /// is always written.
        /// </summary>
        public void SetIncludeInSpecification(bool newVal)
        {
            try
            {
                int iCurrVal = _IncludeInSpecInternal;
                if (iCurrVal != 0 &&
                    ((iCurrVal > 0) == newVal))
                {
                    return;
                }

                McInsertionNode insertionNode = null;
                if (DbEntity.ProjectNode != null)
                    insertionNode = DbEntity.ProjectNode.Parent;

                // The cached state is updated before the insertion node check, so an entity
                // without a node still remembers the choice.
                m__iIncludeInSpec = (newVal) ? 1 : -1;

                if (insertionNode == null)
                    return;

                insertionNode.ObjectProperties["plateInSpec"] = newVal;

                // При измении влияющего свойства ПЛАСТИНЫ, обновляем соответствющие данные в "метаплите"
                KmMetaPlate metaPlate = MetaPlate;
                // The meta plate's area is cleared because it depends on which insertions are
                // counted.
                if (metaPlate != null)
                    metaPlate.ResetArea();

                /////////////////////////Обнуляем свойство, влияющее спецификацию, у всех узлов, по принципу тот кто последный в списоке и выставил
                //проверка на включение в спецификацию из присоеденных
                if (newVal == false)//галка выключена, нет смысла проверять
                    return;

                KmPlate gPlate = PlateObj;
                if (gPlate != null)
                {
                    // When a plate is switched on, every other insertion of the same plate is
                    // switched off, so after the loop this insertion is the only one marked for
                    // the specification.
                    List<Pelvira.Projects.McInsertionNode> list = gPlate.GetInsertions();
                    foreach (var item in list)
                    {
                        try
                        {
                            if (item.ID == insertionNode.ID)//текущая вставка
                                continue;

                            List<McObjNode> objList = item.GetObjects();
                            if (objList.Count == 0)
                                continue;
                            McDbEntity ent = objList[0].GetObject();
                            if (ent != null)
                            {
                                // An insertion holding a plate instance is switched off through
                                // that instance, which also updates its cache and the meta plate;
                                // otherwise the node property is written directly.
                                KmPlateInstance plateInst = ent.Entity as KmPlateInstance;
                                if (plateInst != null)
                                {
                                    plateInst.SetIncludeInSpecification(false);
                                    continue;
                                }
                            }
                            item.ObjectProperties["plateInSpec"] = false;

                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }

        }
        #endregion

        #region Общие

        /// <summary>
        /// Writes this entity's pending changes first, so the meta plate copies the updated state
        /// to the other insertions.
        /// </summary>
        private void UpdateAllInstances()
        {
            if (DbEntity.IsModified)
                DbEntity.Update();

            KmMetaPlate metaPlate = MetaPlate;
            if (metaPlate != null)
                metaPlate.UpdateByTemplate(this, true);
        }


        /// <summary>
        /// A null argument is ignored. Loops are replaced only when the external outline differs
        /// within KmUtil.Tol or the hole list is not sequence-equal.
        /// </summary>
        private void _SetLoops_xy(LocationLoops newLoops_xy, bool bUpdateAllInstances, KmContourType contourType)
        {
            if (newLoops_xy != null)
            {
                if (!m_polyExternalContour_xy.IsEqualTo(newLoops_xy.External, KmUtil.Tol) ||
                    !m_listPolyIntHoles_xy.SequenceEqual(newLoops_xy.Internal))
                {
                    TryModify(true); // !!!
                    DbEntity.AddChangesFlags(2u);

                    // New loops replace any pending rectangle rebuild requested by SetLength or
                    // SetWidth.
                    m_bNeedRecalcRectContour = false;

                    ResetLoops(newLoops_xy);

                    // KMCT_UNDEFINE means "work it out": a non-rectangular, non-tube outline
                    // becomes KMCT_SIMPLE, and any other outline keeps the current type.
                    // IsRectangle runs after ResetLoops, so it sees the new loops.
                    if (contourType == KmContourType.KMCT_UNDEFINE)
                    {
                        if (!IsRectangle() && m_contourType != KmContourType.KMCT_TUBE)
                            contourType = KmContourType.KMCT_SIMPLE;
                        else
                            contourType = m_contourType;
                    }
                    m_contourType = contourType;

                    // Sizes are recalculated only with propagation requested, and propagation is
                    // held back while the entity is being edited.
                    if (bUpdateAllInstances)
                    {
                        CalcSizes();

                        if (!DbEntity.IsInEdit)
                            UpdateAllInstances();
                    }
                }
            }
        }

        #endregion

        #region методы для изогнутой детали

        /// <summary>
        /// Stores clones so that later edits to the caller's polylines do not change this plate;
        /// the hole list is cleared and refilled, skipping null entries.
        /// </summary>
        private void ResetLoops(LocationLoops newLoops_xy)
        {
            m_polyExternalContour_xy = newLoops_xy.External.Clone() as Polyline3d;
            m_listPolyIntHoles_xy.Clear();
            foreach (var internalPline in newLoops_xy.Internal)
            {
                if (internalPline != null)
                    m_listPolyIntHoles_xy.Add(internalPline.Clone() as Polyline3d);
            }
        }


        /// <summary>
        /// Only tube contours seen from Top or Bottom get side contours. Both are offsets of the
        /// external contour, and the distances depend on alignment.
        /// </summary>
        private bool GetSideContours4CurvedPlate(KmObject.KmAlignmentType alignType, out Polyline3d extPoly, out Polyline3d intPoly)
        {
            extPoly = null;
            intPoly = null;

            if (m_contourType != KmContourType.KMCT_TUBE)
                return false;
            if (m_viewSide != KmPlate.OrientationType.Top && m_viewSide != KmPlate.OrientationType.Bottom)
                return false;

            var lenSegmPline = m_polyExternalContour_xy;
            Polyline3d basePline = lenSegmPline.Clone() as Polyline3d;

            // Offsets for thickness 10: centre alignment gives +5 and -5, internal gives +10 and
            // +5, external gives -10 and -5, so the two lines are always one thickness apart.
            var per = m_rThickness / 2;
            var ned = -m_rThickness / 2;

            if (alignType == KmObject.KmAlignmentType.kInternal)
            {
                per *= 2;
                ned = -ned;
            }
            else if (alignType == KmObject.KmAlignmentType.kExternal)
            {
                per *= -2;
            }
            extPoly = OffsetPolyline(basePline, per);
            intPoly = OffsetPolyline(basePline, ned);

            // If either offset fails, the method reports failure and the caller draws nothing.
            if (extPoly == null || intPoly == null)
                return false;
            return true;
        }

        /// <summary>
        /// Определить индексы осевой, верхней и нижней линий изогнутой детали в зависимости от выравнивания
        /// </summary>
        private void GetIdxPline4CurvedTopBottomPlate(
                                                    out int idxCentrLine,
                                                    out int idxTopPline,
                                                    out int idxBottomLine)
        {
            idxCentrLine = 0;
            idxTopPline = 1;
            idxBottomLine = 2;

            switch (m_alignType)
            {
                case KmObject.KmAlignmentType.kInternal:
                    idxCentrLine = 2;
                    idxTopPline = 1;
                    idxBottomLine = 0;
                    break;
                case KmObject.KmAlignmentType.kExternal:
                    idxCentrLine = 2;
                    idxTopPline = 0;
                    idxBottomLine = 1;
                    break;
                default: // case KmAlignmentType.kOnCenter
                    break;
            }
        }


        //Берет внешний и внутренний сайдконтуры и дорисовывает к ним концевые грани, которые представлены отрезками
        private List<EntityGeometry> GetContour()
        {
            // If the side contours cannot be built, an empty list is returned and the plate has no
            // curved outline.
            List<EntityGeometry> lst = new List<EntityGeometry>();

            Polyline3d pline = m_polyExternalContour_xy.Clone() as Polyline3d;

            Polyline3d extPoly, intpoly;
            if (!GetSideContours4CurvedPlate(m_alignType, out extPoly, out intpoly))
                return lst;

            AddStartEndPointsForCurvedPlate(pline, extPoly, intpoly);

            lst.Add(extPoly);
            lst.Add(intpoly);

            // Only open shapes get end faces here; a PrimitiveClosed shape is left as the two side
            // contours.
            if (m_curvedType != CurvedType.PrimitiveClosed)// разомкнутая поверхность
            {
                Polyline3d forCalcIP = extPoly; // Сайд-контур для вычисления начальной грани
                Polyline3d forCalcEP = intpoly; // Сайд-контур для вычесления конечной грани
                Polyline3d centralLine = pline; // Тут будет осевая линия, для правильного расположения отрезков начальной грани и конечной грани

                // формируем линии для нахождения начальной и конечной грани
                switch (m_alignType)
                {
                    // The alignment decides which of the three lines bound the end faces and which
                    // one is passed to the closing check as the centre line.
                    case KmObject.KmAlignmentType.kInternal:
                        forCalcIP = extPoly;
                        forCalcEP = pline;
                        centralLine = intpoly;
                        break;
                    case KmObject.KmAlignmentType.kExternal:
                        forCalcIP = pline;
                        forCalcEP = extPoly;
                        centralLine = intpoly;
                        break;
                    default: // case KmAlignmentType.kOnCenter
                        break;
                }

                // Находим начальную и конечную грань по отрезку, соединяющему две сайд-линии
                LineSeg3d firstGripFace = new LineSeg3d(forCalcIP.Points.FirstPoint, forCalcEP.Points.FirstPoint);
                LineSeg3d endGripFace = new LineSeg3d(forCalcIP.Points.LastPoint, forCalcEP.Points.LastPoint);

                // находим середины краевых граней в соответствии с сетками изгиба
                Point3d knotIp = pline.Points.FirstPoint;
                Point3d knotEp = pline.Points.LastPoint;
                if (pline.Closed) // если начальная грань - замыкающий отрезок, то эта же грань - конечная
                {
                    knotIp = knotEp = pline.Points.FirstPoint;
                }

                // Each end face is twice vecPer long, so it spans exactly one thickness. Example:
                // thickness 10 gives a vector of length 5 and a face of length 10.
                double halfThicknessPlate = m_rThickness / 2;
                var extIntBorderFaces = GetStartEndsPntsForSidePlines(pline);
                // отступ грани, для того чтобы она была перпендукулярна направлению построения и выходила за пределы сайд-контуров    
                Vector3d vecPer = extIntBorderFaces[1] - extIntBorderFaces[0];
                vecPer = vecPer.Normal * halfThicknessPlate;
                // With centre alignment the face starts half a thickness back, so it is centred on
                // the axis point instead of starting at it.
                if (m_alignType == KmObject.KmAlignmentType.kOnCenter)
                { //Если выравнивании по центру то смещение центральной осевой линии скомпенсируем вруную. 
                  // На этапе построения контуров мы смещали ее внутрь круговой детали на половину толшины стенки для каркаса детали. 
                    knotIp -= vecPer;
                }

                firstGripFace = new LineSeg3d(knotIp, knotIp + vecPer * 2);

                // For a closed axis one face closes both ends. It is used only if
                // GetEndFaceClosedPline had to snap an end; otherwise two separate faces are
                // added.
                if (pline.Closed && this.GetEndFaceClosedPline(centralLine, forCalcEP, forCalcIP, ref firstGripFace)) // если контур замкнут, то первая торцевая грань - замыкающий отрезок
                {
                    lst.Add(firstGripFace);
                }
                else
                {
                    // The end face uses the third and fourth points from
                    // GetStartEndsPntsForSidePlines in the same way as the start face.
                    Vector3d vcEndVector = extIntBorderFaces[3] - extIntBorderFaces[2];
                    vcEndVector = vcEndVector.Normal * halfThicknessPlate;
                    if (m_alignType == KmObject.KmAlignmentType.kOnCenter)
                    {//Если выравнивании по центру то смещение центральной осевой линии скомпенсируем вруную. 
                        // На этапе построения контуров мы смещали ее внутрь круговой детали на половину толшины стенки для каркаса детали. 
                        knotEp -= vcEndVector;
                    }

                    endGripFace = new LineSeg3d(knotEp, knotEp + vcEndVector * 2);

                    lst.Add(firstGripFace);
                    lst.Add(endGripFace);
                }
            }

            // Returns a new list copied from the local one.
            return lst.ToList();
        }


        #region Замыкание замкнутой детали концевой гранью

        //moves face end points that do not lie on the side contours to the closest contour vertices
        private bool GetEndFaceClosedPline(Polyline3d basePline, Polyline3d intPline, Polyline3d extPline, ref LineSeg3d endFace)
        {
            // The start point is checked against intPline and the end point against extPline, each
            // within KmUtil.Tol.
            Point3d startPnt = endFace.StartPoint;
            Point3d endPnt = endFace.EndPoint;
            bool chngStart = true;
            bool chngEnd = true;

            // Snaps a point to the nearest vertex of the polyline, not the nearest point on a
            // segment; with the strict tolerance comparison, the earlier of two nearly equal
            // vertices wins.
            Func<Polyline3d, Point3d, Point3d> correctPntByPline = new Func<Polyline3d, Point3d, Point3d>((pline, pnt) =>
            {
                Point3d closestPnt = pnt;
                double minimdist = double.MaxValue;
                foreach (var item in pline.Points)
                {
                    var dist = item.DistanceTo(pnt);
                    if (Util.FLT(dist, minimdist, KmUtil.dTol))
                    {
                        minimdist = dist;
                        closestPnt = item;
                    }
                }
                return closestPnt;
            });

            if (intPline.IsOn(startPnt, KmUtil.Tol))
            {
                chngStart = false;
            }
            if (extPline.IsOn(endPnt, KmUtil.Tol))
            {
                chngEnd = false;
            }

            // Both ends already lie on their contours, so the face is left unchanged and false
            // tells GetContour to use two separate faces.
            if (!chngStart && !chngEnd)
                return false;

            if (chngStart)
            {
                startPnt = correctPntByPline(intPline, startPnt);
                endFace.StartPoint = startPnt;
            }
            if (chngEnd)
            {
                endPnt = correctPntByPline(extPline, endPnt);
                endFace.EndPoint = endPnt;
            }
            return true;
        }


        #endregion


        #endregion

    }
}
