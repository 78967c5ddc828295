/*
 * Holds the editable state of a plate placed in a drawing, with the setters that change it and the
 * code that builds side contours for curved plates. Most setters follow one order: reject
 * out-of-range input, return early when the value is unchanged, call TryModify before writing a
 * field, reset the cached mass or area, flag a geometry change on DbEntity, and optionally call
 * UpdateAllInstances. Mass and Area are lazy caches: a stored value of zero or less makes the
 * getter compute it again. Changing thickness with a type-dimension change picks a standard size
 * from parallel parameter lists that the parametric cache returns for m_uidStdPart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;
using Pelvira.Constants;

using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Symbols;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Projects;
using Pelvira.CustomObjectBase;
using Pelvira.Units;
using System.Diagnostics.CodeAnalysis;

namespace McKM
{
    [CustomEntity("{F9B9530A-887C-4A3F-AFB5-31FE5CF21D8B}", 
        "KmPlate",
        "McKM.Resources.Strings.resources/PlateClsName")]
    public partial class KmPlateInstance :
        McOverlappedBase,
        Pelvira.Mc3D.I3dQueryable,
        IMcDynamicProperties,
        Pelvira.DataServices.IAreaObject,
        IKmGenericObjInst,
        IKmObjectWithSolidBody,
        IMcParameterRedefinitions
    {
        /// <summary>Stub for the 3D visualiser's patch: the instance keeps no image of its own (0).</summary>
        public int _3D_ImageID { get { return 0; } }

        /// <summary>Stub for the 3D visualiser's patch: the instance keeps no image.</summary>
        public void _Set3dImage(int id, Pelvira.Graphics.McCxImage image) { }

        /// <summary>
        /// Parsed as an McObjectId by KmProj to find an entity whose project node can be used when
        /// DbEntity has none.
        /// </summary>
        private string m__strID;
        private int m__iPropSyncVal;

        private KmViewInstance m__targetViewInstForPlacing;
        private List<KmViewInstance> m__targetViewInstancesCandidates;

        private double m_rThickness;
        private double m_rLength;
        private double m_rWidth;
        /// <summary>
        /// Cached mass; a value of zero or less makes the Mass getter compute it again.
        /// </summary>
        private double m_rMass;
        /// <summary>
        /// Cached area; a value of zero or less makes the Area getter compute it again, so a real
        /// area of zero is recomputed on every read.
        /// </summary>
        private double m_rArea;

        private string m_sMaterial;
        private string m_sStandardM;
        /// <summary>
        /// Multiplier in the Mass formula; the DensityOfMaterial setter accepts only positive
        /// values.
        /// </summary>
        private double m_rDensityM;
        /// <summary>
        /// When not empty, CalcualteTypeDim_ByWidthAndThickness considers only parameter rows whose
        /// "Type" value equals this string.
        /// </summary>
        private string m_strCorrugationType;
        private double m_rScriptListNumber;

        /// <summary>
        /// External outline in the xy plane; _SetLoops_xy replaces it with a Clone of the new loop,
        /// and the curved-plate code offsets it to get the side lines.
        /// </summary>
        private Polyline3d m_polyExternalContour_xy;
        /// <summary>
        /// Internal hole outlines; _SetLoops_xy clears this list and refills it, skipping null
        /// entries.
        /// </summary>
        private List<Polyline3d> m_listPolyIntHoles_xy;

        /// <summary>
        /// Set by SetLength and SetWidth when a rectangular plate changes size outside initial
        /// edit; cleared when _SetLoops_xy stores explicit loops.
        /// </summary>
        private bool m_bNeedRecalcRectContour;

        /// <summary>
        /// Rect, Custom or Curved; _SetLoops_xy resolves a requested _Auto into one of the stored
        /// values.
        /// </summary>
        private KmPlate.ContourType m_contourType;

        private KmPlate.OrientationType m_viewSide;
        private KmObject.KmAlignmentType m_alignType;

        private KmObject.KmMarkNoteType m_typeMarkNote;
        private KmObject.KmMarkContentType m_typeMarkContent;
        private McObjectId m_MarkNoteID;

        /// <summary>
        /// Key for every parametric cache lookup here, and compared with the plate UID constants in
        /// Mass and Material to select special rules.
        /// </summary>
        private long m_uidStdPart;
        private string m_sTypeDim;
        private string m_sDesignation;
        private string m_sName;

        // для изменения позиции пластины на чертеже
        private Matrix3d m_tfm;

        private bool m__IsCycleInsertion;
        private bool m__IsMultipleInsertion;
        private bool m__IsEditDlgClosedByEscape;
        private bool m__IsEditDialogClosed;

        /// <summary>
        /// Computed on each read from the class type, so all instances report the same id.
        /// </summary>
        public static Guid TypeID  //Please, do implement this property in derived class!
        {
            get { return McCustomBase.GetTypeID(typeof(KmPlateInstance)); }
        }



        /// <summary>
        /// While true, Area returns 0 without caching, and length or width changes do not request a
        /// rectangular contour recalculation.
        /// </summary>
        private bool m__bInInitialEdit;
        /// <summary>
        /// Set only while no placement step is active and the plate is in initial edit or place
        /// mode; exposed through HasLength.
        /// </summary>
        private bool m__bInitialLengthIsSet;
        /// <summary>
        /// Set under the same conditions as the length flag; exposed through HasWidth.
        /// </summary>
        private bool m__bInitialWidthIsSet;
        private bool m__bInPlaceObject;
        private PlaceStep m__stepPlace;

        #region Методы доступа к полям класса "Пластина"
        /// <summary>
        /// The setter goes through SetThickness without a type-dimension change and with all
        /// instances updated; a value of zero or less is dropped silently because the bool result
        /// is discarded.
        /// </summary>
        public double Thickness
        {
            get => m_rThickness;
            set => SetThickness(value, false, true);
        }

        /// <summary>
        /// Returns false for a non-positive thickness, when TryModify refuses, or when no standard
        /// size fits; returns true without touching state when the value is unchanged within the
        /// FEQ tolerance.
        /// </summary>
        public bool SetThickness(double rNewThickness, bool bChangeTypeDim, bool bUpdateAllInstances)
        {
            if (Util.FLE(rNewThickness, 0))
            {
                return false;
            }

            if (Util.FEQ(m_rThickness, rNewThickness))
                return true;

            // Passes true here, where the other TryModify calls in these setters pass false; a
            // refusal aborts before any field changes.
            if (!TryModify(true))
                return false;

            bool bRes = false;
            // With bChangeTypeDim the thickness is not stored as given: the nearest listed
            // thickness at or above it is chosen and the designation is re-selected, so Thickness
            // can end up larger than rNewThickness.
            if (bChangeTypeDim)
            {
                bRes = CalcualteTypeDim_ByWidthAndThickness(rNewThickness);
            }
            else
            {
                // The thickness is stored first so that UpdateDesignation builds the designation
                // from the new value.
                m_rThickness = rNewThickness;
                UpdateDesignation();
                bRes = true;
            }

            if (bRes)
            {
                // Mass depends on thickness, so the cache is invalidated only after a successful
                // change.
                ResetMass();
                //reset changes flags for specification or parameters access update
                DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);

                if (bUpdateAllInstances)
                    UpdateAllInstances();
            }

            return bRes;
        }

        internal bool m__bInRebuildMarkNote;

        /// <summary>
        /// Метод расчитывает новый типоразмер за счет толщины и ширины. Обновляет свойства пластины.
        /// </summary>
        /// <param name="rThickness">Толщина</param>
        /// <returns>true - в случае успеха, false - в случае ошибки</returns>
        public bool CalcualteTypeDim_ByWidthAndThickness(double rThickness)
        {
            // Rejects a thickness that is zero or negative within the FLE tolerance before asking
            // for modification.
            if (Util.FLE(rThickness, 0))
            {
                return false;
            }

            if (!TryModify(false))
            {
                return false;
            }

            //по толщине получить список для нужных параметров
            //если толщина переносится, выбрать ближайшую большую
            // здесь есть нюанс. Найтите первый тип отверстия, при котором вы нашли толщину. После этого,
            // осуществите перебор толщин в новом списке и соберите дополнительно все варианты обозначений пластин
            // с нужными толщинами, что бы просмотреть какая ширина из предложенных в отфильтрованном списке из доступных является более ближней
            // К нужной.
            //если нет, то изменить обозначение

            //список толщин пластин
            List<string> listPlateThik = KmMain.ParametricCache.GetElementParamValuesList(m_uidStdPart, "t", McParametricCache.ListMode.Total_NoSort);
            // список ширин пластин
            List<string> listPlateWidth = KmMain.ParametricCache.GetElementParamValuesList(m_uidStdPart, "B", McParametricCache.ListMode.Total_NoSort);
            //список обозначений
            List<string> listPlateNames = KmMain.ParametricCache.GetElementParamValuesList(m_uidStdPart, "Designation", McParametricCache.ListMode.Total_NoSort);

            // All three lists are needed, because one row index links a thickness, a width and a
            // designation.
            if (listPlateThik == null || listPlateWidth == null || listPlateNames == null)
            {
                KmUtil.DbgErrMsg("Не удалось получить списки обязательных параметров пластины");
                return false;
            }

            // Rows are matched by index across the lists, so a length mismatch would pair values
            // from different sizes and aborts instead.
            if (listPlateThik.Count != listPlateWidth.Count ||
                listPlateThik.Count != listPlateNames.Count)
            {
                KmUtil.DbgErrMsg("Размер списков не совпадает!");
                return false;
            }

            //список типов отверстий
            List<string> listPlateType = null;
            // The type list is loaded and checked only when a corrugation filter is set; the later
            // loops rely on this when they use listPlateType with the null-forgiving operator.
            if (!Util.IsEmpty(m_strCorrugationType))
            {
                listPlateType = KmMain.ParametricCache.GetElementParamValuesList(m_uidStdPart, "Type", McParametricCache.ListMode.Total_NoSort);
                if (listPlateType == null)
                {
                    KmUtil.DbgErrMsg("Не удалось получить список типов рифления пластины");
                    return false;
                }

                if (listPlateThik.Count != listPlateType.Count)
                {
                    KmUtil.DbgErrMsg("Размер списка типов рефления отличается от остальных!");
                    return false;
                }
            }

            // First pass picks the smallest listed thickness not below the requested one; -1 marks
            // "none found" and 1E308 lets the first candidate win. Example: request 7 with
            // thicknesses 6, 8, 10 gives 8 (difference 1).
            double rOptiomalThickness = -1;
            double rMIN = 1E308;
            double dDiff = 0;
            for (int i = 0; i < listPlateThik.Count; i++)
            {
                if (!Util.IsEmpty(m_strCorrugationType) && m_strCorrugationType != listPlateType![i])
                    continue;

                double dVal = Util.ToDoubleEx(listPlateThik[i]);
                // Thicknesses below the request are skipped, so a value is never rounded down.
                if (Util.FLT(dVal, rThickness))
                {
                    continue;
                }

                dDiff = dVal - rThickness;
                // Strict comparison keeps the first row among rows with equal differences.
                if (Util.FLT(dDiff, rMIN))
                {
                    rMIN = dDiff;
                    rOptiomalThickness = dVal;
                }
            }

            // No listed thickness at or above the request; no field has been written yet.
            if (rOptiomalThickness < 0)
            {
                return false;
            }

            // The current width is the target for the second pass, so a new size keeps the plate
            // as close as possible to its present width.
            double dCurrWidth = Width; //для поиска лучшего варианта по ширине, так как иногда вырождается в батшую ширину.
            string sTypeDim = "";

            // итерация на большую ширину -> если ничего не нашли, ищем по минимальной.
            bool bLarger = true;
            // Second pass, limited to rows with the chosen thickness: first look for the smallest
            // width not below the current one, then, if none exists, for the closest width either
            // way. Example: width 150 with listed widths 100 and 140 finds nothing in the first
            // round and picks 140 (distance 10) in the second.
            while (true)
            {
                sTypeDim = "";
                rMIN = 1E308;

                for (int i = 0; i < listPlateThik.Count; i++)
                {
                    if (!Util.IsEmpty(m_strCorrugationType) && m_strCorrugationType != listPlateType![i])
                        continue;

                    // Compared with FNE, so small string-parsing differences still match the
                    // chosen thickness.
                    if (Util.FNE(Util.ToDoubleEx(listPlateThik[i]), rOptiomalThickness))
                        continue;

                    double dVal = Util.ToDoubleEx(listPlateWidth[i]);

                    if (bLarger)
                    {
                        if (Util.FLT(dVal, dCurrWidth))
                        {
                            continue;
                        }

                        dDiff = dVal - dCurrWidth;
                    }
                    else
                    {
                        dDiff = Math.Abs(dVal - dCurrWidth);
                    }


                    if (Util.FLT(dDiff, rMIN))
                    {
                        rMIN = dDiff;
                        sTypeDim = listPlateNames[i];
                    }
                }

                // Only the larger-width round can retry, so the loop runs at most twice.
                if (sTypeDim.Length == 0 && bLarger)
                {
                    bLarger = false;
                    continue;
                }

                // The chosen thickness came from a row that passed the same filter, so the
                // closest-width round always scores at least one row.
                break;
            }


            //флаг true, если в площади были внесены изменения
            bool bChanged = Util.FGT(m_rThickness, 0) && IsRectangle();

            //обновление значения толщины
            m_rThickness = rOptiomalThickness;
            // Rebuilds the plate from the standard part and the chosen designation; the mass cache
            // is then invalidated because thickness and size may both have changed.
            Initialize(m_uidStdPart, sTypeDim, bChanged);
            ResetMass();
            return true;
        }

        /// <summary>
        /// Null, empty and whitespace-only values are rejected, and an unchanged value returns true
        /// without a modification.
        /// </summary>
        public bool SetDesignation(string strNewVal, bool bUpdateAllInstances)
        {
            if (strNewVal == null)
                return false;

            if (m_sDesignation == strNewVal)
                return true;

            if (string.IsNullOrWhiteSpace(strNewVal))
                return false;

            TryModify(false);
            if (strNewVal == string.Empty)
                UpdateDesignation();
            else
                m_sDesignation = strNewVal;

            if (bUpdateAllInstances)
                UpdateAllInstances();

            // A designation change is flagged as geometric only when the mark content type is
            // kDimensionType.
            if (m_typeMarkContent == KmObject.KmMarkContentType.kDimensionType)
                DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);

            return true;
        }

        /// <summary>
        /// An empty name is not rejected but replaced by the GetStdStandard result; null returns
        /// false.
        /// </summary>
        public bool SetName(string strNewVal, bool bUpdateAllInstances = true)
        {
            if (strNewVal == null)
                return false;

            if (m_sName == strNewVal)
                return true;

            TryModify(false);
            if (strNewVal == string.Empty)
            {
                strNewVal = GetStdStandard();
            }

            m_sName = strNewVal;
            
            if (bUpdateAllInstances)
                UpdateAllInstances();

            return true;
        }


        bool m_bIs2dExactProjection;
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
        private FillingType m_fillingType;
        private TypeGradientFill m_gradientType;
        private EntityGeometry m_hatchSettings;

        /// <summary>
        /// Accepts lengths in (0, 50000]; returns true for any value in range, even when nothing
        /// changed.
        /// </summary>
        public bool SetLength(double newL, bool bUpdateAllInstances)
        {
            if (Util.FLE(newL, 0))
                return false;
            if (Util.FGT(newL, 50000)) //50 метров
                return false;


            // The "initial length set" flag is raised only while no placement step is in progress.
            if (m__stepPlace == PlaceStep.step_Undefined)
            {
                if (m__bInInitialEdit || m__bInPlaceObject)
                {
                    m__bInitialLengthIsSet = true;
                }
            }

            bool bChanged = false;
            // Compared with KmUtil.dTol; a change invalidates both the area and mass caches.
            if (Util.FNE(m_rLength, newL, KmUtil.dTol))
            {
                bChanged = true;
                TryModify(true);
                m_rLength = newL;
                ResetArea();
                ResetMass();
            }

            // A rectangular contour is marked for rebuild after a real change outside initial
            // edit, except during the length/width placement step with kLeftBottom alignment.
            if (!m__bInInitialEdit && bChanged)
            {
                bool bRecalc = true;
                if (PlaceStep.step_SelectLengthWidth == m__stepPlace && (KmObject.KmAlignmentType.kLeftBottom == m_alignType))
                    bRecalc = false;

                if ((m_contourType == KmPlate.ContourType.Rect) && bRecalc)
                    m_bNeedRecalcRectContour = true;
            }

            //обновить обозначение
            if (!ID.IsNull && UpdateDesignation())
            {
                DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);
            }

            if (bUpdateAllInstances)
                UpdateAllInstances();

            return true;
        }

        public double Length => m_rLength;

        public bool HasLength => m__bInitialLengthIsSet;

        /// <summary>
        /// Same flow and range as SetLength, but the change test uses FNE's own default tolerance
        /// instead of KmUtil.dTol.
        /// </summary>
        public bool SetWidth(double newW, bool bUpdateAllInstances)
        {
            if (Util.FLE(newW, 0))
                return false;
            if (Util.FGT(newW, 50000)) //50 метров
                return false;


            if (m__stepPlace == PlaceStep.step_Undefined)
            {
                if (m__bInInitialEdit || m__bInPlaceObject)
                {
                    m__bInitialWidthIsSet = true;
                }
            }

            bool bChanged = false;
            if (Util.FNE(m_rWidth, newW))
            {
                bChanged = true;
                TryModify(true);
                m_rWidth = newW;
                ResetArea();
                ResetMass();
            }

            // Same recalculation rule as in SetLength, with the same kLeftBottom exception during
            // step_SelectLengthWidth.
            if (!m__bInInitialEdit && bChanged)
            {
                bool bRecalc = true;
                if (PlaceStep.step_SelectLengthWidth == m__stepPlace && (KmObject.KmAlignmentType.kLeftBottom == m_alignType))
                    bRecalc = false;

                if ((m_contourType == KmPlate.ContourType.Rect) && bRecalc)
                    m_bNeedRecalcRectContour = true;
            }

            //обновить обозначение
            if (!ID.IsNull && UpdateDesignation())
            {
                DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);
            }

            if (bUpdateAllInstances)
                UpdateAllInstances();

            return true;
        }

        public double Width => m_rWidth;

        public bool HasWidth => m__bInitialWidthIsSet;

        /// <summary>
        /// The getter fills the m_rMass cache when it holds zero or less; a mass that is not
        /// positive is therefore recomputed on every read.
        /// </summary>
        public double Mass
        {
            get
            {
                if (Util.FLE(m_rMass, 0))
                {
                    var group = HostGroup;
                    // GetMassForKMD writes m_rMass through its out parameter even when it fails,
                    // leaving -1 there; the formula below then overwrites it.
                    if ((group != null) && (group.ProjType == KmProject.PrjType.KMD) &&
                        GetMassForKMD(out m_rMass))
                    {
                        return m_rMass;
                    }

                    //рассчитываем исходя из плотности и размеров пластины (в стандартных единицах)
                    //Настройки единиц измерения документа
                    DocumentDefaults documentDefaults = new DocumentDefaultsImpl();
                    Pelvira.Units.Name unitName = documentDefaults.getUnitName(Pelvira.Units.MeasureCategory.Linear);
                    // Linear factor from the document's unit to meters, applied to each dimension.
                    // Example: factor 0.001, length 1000, width 500, density 7850 gives 0.5 × 7850
                    // = 3925, and with thickness 10 it becomes 39.25.
                    double fLenFactor = Pelvira.Units.UnitUtils.GetUnitFactor(Pelvira.Units.MeasureCategory.Linear, unitName, Pelvira.Units.Name.Meters);

                    m_rMass = Length * fLenFactor * Width * fLenFactor * m_rDensityM;
                    // For these two standard parts the mass stays area times density, with no
                    // thickness factor.
                    if ((_sPlateUID_TU_36_26_11_5_89 != m_uidStdPart) &&
                        (_sPlateUID_GOST_8568_77 != m_uidStdPart))
                    {
                        m_rMass *= m_rThickness * fLenFactor;
                    }
                }

                // With square-meter units this standard part reports 0, but the computed m_rMass
                // stays cached.
                if (m_uidStdPart == _sPlateUID_GOST_14918_80)
                {
                    var meta = MetaPlate;
                    if (meta != null)
                    {
                        if (meta.UnitsOfMeasure == KmMetaPlate.UnitsOfMeasureForPlate.BySquareMeters)
                            return 0;
                    }
                }

                return m_rMass;
            }

            set
            {
                // Negative or unchanged values are ignored; a manual mass does not reset the area.
                if (Util.FNE(m_rMass, value) && Util.FGE(value, 0))
                {
                    TryModify(false);
                    m_rMass = value;
                }
            }
        }

        public double Area
        {
            get
            {

                if (Util.FLE(m_rArea, 0))
                {
                    // Returns 0 during initial edit without caching, so the real area is computed
                    // on the first read afterwards.
                    if (m__bInInitialEdit)
                        return 0;

                    // Рассчитываем исходя из размеров пластины (в стандартных единицах)
                    m_rArea = CalculateArea();

                    //Настройки единиц измерения документа
                    DocumentDefaults documentDefaults = new DocumentDefaultsImpl();
                    Pelvira.Units.Name unitName = documentDefaults.getUnitName(Pelvira.Units.MeasureCategory.Areal);
                    // Scales the result of CalculateArea by the areal factor to meters for the
                    // document's areal unit.
                    double fLenFactor = Pelvira.Units.UnitUtils.GetUnitFactor(Pelvira.Units.MeasureCategory.Areal, unitName, Pelvira.Units.Name.Meters);

                    m_rArea *= fLenFactor;
                }

                return m_rArea;
            }

            set
            {
                // Same rule as the Mass setter: negative or unchanged values are ignored.
                if (Util.FNE(m_rArea, value) && Util.FGE(value, 0))
                {
                    TryModify(false);
                    m_rArea = value;
                }
            }
        }

        public bool ShowGeomLineOnProjection
        {
            get => m_bShowGeomLineOnProj;
            // Only a real change calls TryModify; no instance update follows.
            set
            {
                if (m_bShowGeomLineOnProj == value)
                    return;
                TryModify(false);
                m_bShowGeomLineOnProj = value;
            }
        }

        public bool MainCentralAxes
        {
            get => m_bMainCentralAxes;
            // Same pattern as ShowGeomLineOnProjection: TryModify only when the value changes.
            set
            {
                if (m_bMainCentralAxes == value)
                    return;
                TryModify(false);
                m_bMainCentralAxes = value;
            }
        }

        /// <summary>
        /// Shared string setter writing through ref into the caller's field; unlike SetName, an
        /// empty value is rejected, not replaced by a default.
        /// </summary>
        private bool _SetStrField(ref string strObjField, string newVal, bool bUpdateAllInstances) 
        {
            if (string.IsNullOrEmpty(newVal))
                return false;

            if (strObjField == newVal)
                return true;

            TryModify(false);
            strObjField = newVal;

            if (bUpdateAllInstances)
                UpdateAllInstances();

            return true;
        }
#pragma warning disable

        /// <summary>
        /// Gives a fixed-density mass only when parameter 33102 is 0 and the plate's loop area
        /// exceeds 100000 or its thickness exceeds 12; otherwise returns false with dMass at -1.
        /// </summary>
        private bool GetMassForKMD(out double dMass)
        {
            dMass = -1;
            double dArea = Loops_xy.GetArea();

            if (McParamManager.GetInt32Param(33102) == 0)
            {
                if ((dArea > 100_000) || (m_rThickness > 12))
                {
                    double fDensity = 7850; //kg/m3
                    // Example: area 200000 and thickness 10 give 2000000 × 0.000000001 = 0.002,
                    // times 7850 = 15.7.
                    dMass = dArea * m_rThickness  /* mm */* (1/*m*/ * 0.001 * 0.001 * 0.001) * fDensity; //kg
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Lists parameter 22001, the same id that StandardOfMaterial reads and _SetStdOfMaterial
        /// redefines.
        /// </summary>
        public List<int> GetRedefinitions()
        {
            return new List<int>() { 22001 };
        }

        private bool _SetMaterial(string newVal, bool bUpdateAllInstances)
        {
            return _SetStrField(ref m_sMaterial, newVal, bUpdateAllInstances);
        }

        /// <summary>
        /// Keeps parameter 22001 redefined on the entity only while it differs from the default: an
        /// empty value removes the redefinition, a different value sets it, and a value equal to
        /// the default removes any existing redefinition.
        /// </summary>
        private bool _SetStdOfMaterial(string newVal, bool bUpdateAllInstances)
        {
            if (newVal == null)
                return false;

            int nID = 22001;
            string strDef = McParamManager.GetStringParam(nID);

            // Compared with the effective value currently returned by StandardOfMaterial, so
            // re-entering it does nothing.
            if (newVal == StandardOfMaterial)
                return true;

            TryModify(false);

            // After removal the entity falls back to strDef, the default read from McParamManager.
            if (newVal == string.Empty)
            {
                DbEntity.Params.RemoveRedefinition(nID);
                newVal = strDef;
            }
            else if (newVal != strDef)
            {
                DbEntity.Params.SetStringParam(nID, newVal);
            }
            else
            {
                var ids = DbEntity.Params.GetRedefined();
                if (ids != null && ids.Count > 0 && ids.Contains(nID))
                    DbEntity.Params.RemoveRedefinition(nID);
            }

            if (bUpdateAllInstances)
                UpdateAllInstances();

            return true;
        }

        /// <summary>
        /// For the _sPlateUID_GOST_14918_80 part the material reads empty whatever m_sMaterial
        /// holds.
        /// </summary>
        public string Material
        {
            get
            {
                //гост 14918-80
                if (_sPlateUID_GOST_14918_80 == m_uidStdPart)
                    return string.Empty;
                return m_sMaterial;
            }
        }

        public string StandardOfMaterial => DbEntity.Params.GetStringParam(22001);

        public double DensityOfMaterial
        {
            get
            {
                return m_rDensityM;
            }

            set
            {
                // Only positive, changed values are stored, and they invalidate the mass that
                // depends on density.
                if (Util.FNE(m_rDensityM, value) && Util.FGT(value, 0))
                {
                    TryModify(false);
                    m_rDensityM = value;
                    ResetMass();
                }
            }
        }

        public string CorrugationType
        {
            get { return m_strCorrugationType; }
            // Changing the filter does not re-select the size; it takes effect at the next
            // CalcualteTypeDim_ByWidthAndThickness call.
            set
            {
                if (m_strCorrugationType != value)
                {
                    TryModify(false);
                    m_strCorrugationType = value;
                }
            }
        }

        public double ScriptListNumber
        {
            get
            {
                return m_rScriptListNumber;
            }

            set
            {
                if (Util.FNE(m_rScriptListNumber, value))
                {
                    TryModify(false);
                    m_rScriptListNumber = value;
                }
            }
        }

        public bool ShowPlatePrefix 
        {
            // False without a host group; otherwise the opposite of the group's ShowPlatesPosNum.
            get
            {
                KmGroup group = HostGroup;
                if (group == null)
                    return false;

                return !group.ShowPlatesPosNum;
            }
        }

        /// <summary>
        /// Three states: 1 included, -1 excluded, 0 follow the common mode. Without a project node
        /// the cached m__iIncludeInSpec is returned; otherwise the "plateInSpec" property of the
        /// parent insertion is read, and only a bool value refreshes the cache.
        /// </summary>
        private int _IncludeInSpecInternal
        {
            get
            {
                try
                {
                    var node = DbEntity.ProjectNode;
                    if (node == null)
                        return m__iIncludeInSpec;

                    var val = node.Parent.ObjectProperties.GetValueEx("plateInSpec", 0);
                    if (val is int) //в старых проектах вместо bool может быть 0, тогда берем общий режим
                        return 0;

                    // Any type other than int or bool, as well as any exception below, also gives
                    // 0.
                    if (!(val is bool))
                        return 0;

                    m__iIncludeInSpec = (bool)val ? 1 : -1;
                    return m__iIncludeInSpec;
                }
                catch
                {
                }

                return 0;
            }
        }

        public bool IncludeInSpecification
        {
            get
            {
                try
                {
                    // Zero counts as included, so only an explicit -1 excludes the plate.
                    return _IncludeInSpecInternal >= 0;
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Always reports placed, and SetIsPlaced ignores its argument.
        /// </summary>
        public bool IsPlaced => true;

        public void SetIsPlaced(bool newVal)
        {
        }

        public bool InPlaceMode => m__bInPlaceObject;

        /// <summary>
        /// Возвращает проект, где хранится экземпляр.
        /// Для встроенных пластин проекта - вернет сам проект;
        /// Для вложенных проектов - вернет вложенный проект экземпляра
        /// </summary>
        public KmProject KmProj
        {
            // When the entity has no project node, the node of the entity found through m__strID
            // is used; null when neither gives one.
            get
            {
                if (DbEntity == null)
                    return null;

                McObjNode node = DbEntity.ProjectNode;
                if (node == null)
                {
                    if (m__strID != null)
                    {
                        McObject mcObj = McObjectManager.GetObject(McObjectId.Parse(m__strID));
                        McDbEntity ent = mcObj?.Cast<McDbEntity>();
                        if (ent != null)
                            node = ent.ProjectNode;
                    }
                    if (node == null)
                        return null;
                }

                return KmProject.ProjectFromNode(node.Cast<McPrjNode>());
            }
        }

        public string LocalisedObjTypeName
        {
            get
            {
                // Without a project there is nothing to localize against, so an empty string is
                // returned.
                KmProject km = KmProj;
                if (km == null)
                    return "";
                return km.GetLocalizedObjectTypeByObjTypeID(ObjTypeID, false);
            }
        }

        /// <summary>
        /// идентификатор типа объекта в рамках проекта KMD
        /// используется для получения локализованного названия
        /// для объекта (localization.xml)
        /// </summary>
        public string ObjTypeID
        {
            // Defaults to "Plate" when there is no plate object or meta plate; any exception gives
            // an empty string instead.
            get
            {
                try
                {
                    string str = "Plate";
                    KmPlate kmpl = PlateObj;
                    if (kmpl != null)
                    {
                        KmMetaPlate m = kmpl.MetaPlate;
                        if (m != null)
                            str = m.ObjectTypeID;
                    }
                    return str;
                }
                catch
                {
                }

                return "";
            }
        }

        public void SetIncludeInSpecification(bool newVal)
        {
            try
            {
                int val = _IncludeInSpecInternal;
                // Skips work only when an explicit state equal to newVal is stored; the common
                // mode (0) always proceeds.
                if (val != 0 && (val > 0) == newVal)
                {
                    //значение не изменилось.
                    return;
                }

                //Save in insertion's parameter list
                McInsertionNode ins = null;
                if (DbEntity.ProjectNode != null)
                {
                    ins = DbEntity.ProjectNode.Parent;
                }

                // The cache is updated before the insertion check, so an entity without a project
                // node still remembers the choice.
                m__iIncludeInSpec = newVal ? 1 : -1;

                if (ins == null)
                    return;


                ins.ObjectProperties["plateInSpec"] = newVal;

                // The meta plate area is reset after every stored change so that notes with the
                // summed area are recalculated.
                KmMetaPlate m = MetaPlate;
                if (m != null)
                    m.ResetArea(); //сбросим ссылку на заметку с суммарной площадью

                // Disabling touches only this insertion; enabling turns the flag off on the other
                // insertions of the same plate.
                if (!newVal)
                {
                    return;
                }
                //newVal == true

                //found others insertions of this plate and set false for them.
                KmPlate p = PlateObj;
                if (p != null)
                {
                    foreach (McInsertionNode iTmp in p.GetInsertions())
                    {
                        try
                        {
                            // Compared by insertion ID so this plate is not switched off again.
                            if (iTmp.ID == ins.ID)
                                continue; //skip ourself (this)

                            List<McObjNode> objs = iTmp.GetObjects();
                            if (objs.Count == 0)
                                continue; //no object?

                            McDbEntity ent = objs[0].GetObject(false);
                            if (ent != null)
                            {
                                KmPlateInstance pl = ent.Entity as KmPlateInstance;
                                if (pl != null)
                                {
                                    //copy to into DBeing of counted entity
                                    pl.SetIncludeInSpecification(false);
                                    continue;
                                }
                            }

                            //Могут быть объекты в группе (маркировочные концевики например),
                            //У которых не может быть IncludeInSpecification.
                            //Они не считаются в заметке.
                            iTmp.ObjectProperties["plateInSpec"] = false;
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

        /// <summary>
        /// Commits pending changes to the entity before the meta plate reapplies its template, so
        /// the template sees the new values.
        /// </summary>
        private void UpdateAllInstances()
        {
            var dbObj = DbEntity;
            if (dbObj.IsModified)
                dbObj.Update();

            //Required. Нужно обновлять типоразмер пластинок, иначе заметки суммарной площади не работают
            KmMetaPlate meta = MetaPlate;
            if (meta != null)
                meta.UpdateByTemplate(this, true);
        }

        /// <summary>
        /// Null loops are ignored, and loops equal to the stored ones (outline within KmUtil.Tol,
        /// holes by SequenceEqual) leave the object unmodified.
        /// </summary>
        private void _SetLoops_xy(LocationLoops newLoops_xy, bool bUpdateAllInstances, KmPlate.ContourType contourType)
        {
            if (newLoops_xy == null)
                return;

            if (m_polyExternalContour_xy.IsEqualTo(newLoops_xy.External, KmUtil.Tol) &&
                m_listPolyIntHoles_xy.SequenceEqual(newLoops_xy.Internal))
            {
                return;
            }
            TryModify(true);
            DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom); //record changed graphics
            
            // Explicit loops replace any pending rectangular rebuild requested by SetLength or
            // SetWidth.
            m_bNeedRecalcRectContour = false;
            m_polyExternalContour_xy = newLoops_xy.External.Clone() as Polyline3d;
            m_listPolyIntHoles_xy.Clear();
            foreach (var poly in newLoops_xy.Internal)
            {
                if ((Polyline3d)poly != null)
                    m_listPolyIntHoles_xy.Add(poly.Clone() as Polyline3d);
            }

            // Resolved after the new outline is stored, so IsRectangle judges the new shape: a
            // non-rectangle becomes Custom unless the plate is Curved; otherwise the current type
            // is kept.
            if (contourType == KmPlate.ContourType._Auto)
            {
                if (!IsRectangle() && m_contourType != KmPlate.ContourType.Curved)
                    contourType = KmPlate.ContourType.Custom;
                else
                    contourType = m_contourType;
            }
            m_contourType = contourType;

            if (bUpdateAllInstances)
            {
                // Sizes are recalculated from the new loops only when instances are updated.
                CalcSizes();
                if (!DbEntity.IsInEdit) //если в эдит моде, то нельзя работать с параметрами и тд.....
                    UpdateAllInstances();
            }
        }
        /// <summary>
        /// получить боковые контура для изогнутой пластины
        /// </summary>
        /// <param name="extPoly">внешний контур изогнутой пластины</param>
        /// <param name="intPoly">внутренний контур изогнутой пластины</param>
        /// <param name="alignType">выравнивание</param>
        /// <returns></returns>
        private bool GetSideContours4CurvedPlate(KmObject.KmAlignmentType alignType, out Polyline3d extPoly, out Polyline3d intPoly)
        {
            // Fails unless the plate is Curved and viewed from Top or Bottom. Offsets for
            // thickness 10: default +5 and -5, kInternal +10 and +5, kExternal -10 and -5.
            extPoly = null;
            intPoly = null;
            //получаем боковые контура пластины
            if (m_contourType != KmPlate.ContourType.Curved)
                return false;
            if (m_viewSide != KmPlate.OrientationType.Top && m_viewSide != KmPlate.OrientationType.Bottom)
                return false;

            Polyline3d basePline = m_polyExternalContour_xy.Clone() as Polyline3d;
            double external = m_rThickness / 2;
            double internal_ = -m_rThickness / 2;
            if (alignType == KmObject.KmAlignmentType.kInternal)
            {
                external *= 2;
                internal_ = -internal_;
            }
            else if (alignType == KmObject.KmAlignmentType.kExternal)            
                external *= -2;
            
            extPoly = OffsetPolyline(basePline, external);
            intPoly = OffsetPolyline(basePline, internal_);

            // Either offset can fail and return null, which fails the whole call.
            if (extPoly == null || intPoly == null)
                return false;

            return true;
        }
        /// <summary>
        /// получить индексы "верхних", "нижних" и "центральных" линий изогнутой пластины, расчитанной на виде Top или Bottom
        /// </summary>
        /// <param name="idxCentrLine">индекс центральной линии</param>
        /// <param name="idxTopPline">индекс верхней линии</param>
        /// <param name="idxBottomLine">индекс нижней линии</param>
        private void GetIdxPline4CurvedTopBottomPlate(out int idxCentrLine, out int idxTopPline, out int idxBottomLine)
        {
            // Default order for centered alignment; kInternal and kExternal each permute which of
            // the three lines is center, top and bottom.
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
                default:
                    break;
            }
        }
        /// <summary>
        /// формирует контур для изогнутых пластин из внешнего контура и боковых
        /// </summary>
        /// <returns></returns>
        private List<EntityGeometry> GetContour()
        {
            // Returns an empty list when the side lines cannot be built, so callers get no contour
            // for a plate that is not Curved or for other views.
            List<EntityGeometry> contour = new();

            Polyline3d extPoly = (Polyline3d)m_polyExternalContour_xy.Clone();
            if (!GetSideContours4CurvedPlate(m_alignType, out Polyline3d plineSide1, out Polyline3d plineSide2))
                return contour;

            AddStartEndPointsForCurvedPlate(extPoly, plineSide1, plineSide2);

            contour.Add(plineSide1);
            contour.Add(plineSide2);

            // PrimitiveClosed plates get only the two side lines; other curved plates also get end
            // faces.
            if (m_curvedType != CurvedType.PrimitiveClosed)
            {
                Polyline3d intSide = plineSide1;
                Polyline3d extSide = plineSide2;
                Polyline3d externalPline = extPoly;

                // Chooses which of the three lines acts as the inner side, the outer side and the
                // external line, depending on alignment.
                switch (m_alignType)
                {
                    case KmObject.KmAlignmentType.kInternal:
                        intSide = plineSide1;
                        extSide = extPoly;
                        externalPline = plineSide2;
                        break;
                    case KmObject.KmAlignmentType.kExternal:
                        intSide = extPoly;
                        extSide = plineSide1;
                        externalPline = plineSide2;
                        break;
                    default:
                        break;
                }

                LineSeg3d s1 = new(intSide.Points.FirstPoint, extSide.Points.FirstPoint);
                LineSeg3d s2 = new(intSide.Points.LastPoint, extSide.Points.LastPoint);
                Point3d startPnt = extPoly.Points.FirstPoint;
                Point3d endPnt = extPoly.Points.LastPoint;
                // On a closed outline both ends coincide at its first point.
                if (extPoly.Closed)
                    startPnt = endPnt = extPoly.Points.FirstPoint;
                double thickness = m_rThickness / 2;
                Point3d[] pnts = GetStartEndsPntsForSidePlines(extPoly);
                Vector3d vecOfCalcPlate = pnts[1] - pnts[0];
                // Each end face has the plate's thickness: the direction is scaled to half the
                // thickness and the segment spans twice that. For kOnCenter the start is moved
                // back by half, so thickness 10 gives a face from -5 to +5 around the outline
                // point.
                vecOfCalcPlate = vecOfCalcPlate.Normal * thickness;

                if (m_alignType == KmObject.KmAlignmentType.kOnCenter)
                    startPnt -= vecOfCalcPlate;
                
                s1 = new(startPnt, startPnt + vecOfCalcPlate * 2);
                // A closed outline needs only one end face, adjusted onto the side lines; if no
                // adjustment is needed, both faces are built as for an open outline.
                if (extPoly.Closed && GetEndFaceClosedPline(externalPline, extSide, intSide, ref s1))
                {
                    contour.Add(s1);
                }
                else
                {
                    Vector3d vecOfCalcPlate2 = pnts[3] - pnts[2];
                    vecOfCalcPlate2 = vecOfCalcPlate2.Normal * thickness;
                    if (m_alignType == KmObject.KmAlignmentType.kOnCenter)
                        endPnt -= vecOfCalcPlate2;

                    s2 = new(endPnt, endPnt + vecOfCalcPlate2 * 2);
                    contour.Add(s1);
                    contour.Add(s2);
                }
            }

            return contour.ToList();
        }
        /// <summary>
        /// получить внутреннюю линию для закрытой изогнутой пластины
        /// </summary>
        private bool GetEndFaceClosedPline(Polyline3d basePline, Polyline3d intPline, Polyline3d extPline, ref LineSeg3d endFace)
        {
            // Moves each end of the face that is not already on its polyline to that polyline's
            // nearest vertex; returns false when both ends already lie on their lines and no
            // change is made.
            Point3d s = endFace.StartPoint;
            Point3d e = endFace.EndPoint;

            bool bPnt1 = true;
            bool bPnt2 = true;
            // Nearest vertex by distance; the strict tolerance test keeps the first of near-equal
            // vertices, and the input point is returned when the polyline has no points.
            Func<Polyline3d, Point3d, Point3d> nearestStaticPnt = (pline, pnt) =>
            {
                Point3d res = pnt;
                double min = double.MaxValue;
                foreach (var p in pline.Points)
                {
                    double dist = p.DistanceTo(pnt);
                    if (Util.FLT(dist, min, KmUtil.dTol))
                    {
                        min = dist;
                        res = p;
                    }
                }
                return res;
            };
            if (intPline.IsOn(s, KmUtil.Tol))
                bPnt1 = false;
            if (extPline.IsOn(e, KmUtil.Tol))
                bPnt2 = false;

            if (!bPnt1 && !bPnt2)
                return false;

            if (bPnt1)
            {
                //ищем ближайшую точку
                s = nearestStaticPnt(intPline, s);
                endFace.StartPoint = s;
            }
            if (bPnt2)
            {
                //ищем ближайшую точку
                e = nearestStaticPnt(extPline, e);
                endFace.EndPoint = e;
            }

            return true;
        }
        #endregion

#pragma warning restore
    }
}
