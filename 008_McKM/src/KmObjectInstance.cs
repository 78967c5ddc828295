using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using Pelvira;
using Pelvira.Constants;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Runtime;

namespace McKM
{
  using uint8 = System.Byte;
  using int32 = System.Int32;
  using double32 = System.Double;
using Constants = Pelvira.Constants;

  [CustomEntity("{3310A23F-3487-4774-AC8D-2F74609F0868}", "KmObjectInstance", "McKM.Resources.Strings.resources/ObjInstClsName")]
  public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
  {
    /// <summary>Stub for the 3D visualiser's patch: the instance keeps no image of its own (0).</summary>
    public int _3D_ImageID { get { return 0; } }

    /// <summary>Stub for the 3D visualiser's patch: the instance keeps no image.</summary>
    public void _Set3dImage(int id, Pelvira.Graphics.McCxImage image) { }

    #region KmObject enums

    // ---
    bool m_bIsColumn; // объект в режиме как колонна, поиск линии укладки вокруг (true), иначе только по продолжению оси (false)

    // ---
    KmObject.KmPresentType m_presentType = KmObject.KmPresentType.kSchematic; // Y V показывать каркас, модель или схематично


        // ---
    McParametricObject.ViewType m_viewSide = McParametricObject.ViewType.Section; // Y V для схематичного поворачивать в проекции или перпендикулярно плоскости

    // ---
    KmObject.KmAlignmentType m_alignType = KmObject.KmAlignmentType.kCenter; // Y V вычисляется сдвиг для выравнивания оси к краям

    // ---
    public double32 m_rSchematicProfileTurnAngle = 0; // параметр phiS, доп.параметр с кружочком для уголка и швеллера Y

    // ---
    KmObject.KmMarkNoteType m_typeMarkNote = KmObject.KmMarkNoteType.kNone; // NotePos Позиционная линия-выноска
    KmObject.KmMarkContentType m_typeMarkContent = KmObject.KmMarkContentType.kPosition; // содержимое метки

    // ---
    McObjectId m_MarkNoteID = McObjectId.Null;
    double32 m_rSpecialMarkParam = -1;

    #endregion

    #region Private section data

    bool m_bLinesOfHiddenContour = false; // вывод невидимого контура (по умолчанию не считать невидимым)

    // схематичное представление - поиск позиции этого объекта
    McGeomParam m_LinkPrmAxis = new McGeomParam(); // точка привязки на оси

    // схематичное представление -- кэширование позиции точка привязки по оси
    Point3d m_CachedLinkedAxisPt_dcs = Point3d.Origin;
    Point3d m_CachedLinkedStartPt_dcs; // начало - кэш
    Point3d m_CachedLinkedEndPt_dcs; // конец - кэш

    // схематичное представление - параметры
    Dictionary<string, double32> m_mapSchematicParams = new Dictionary<string, double32>();

    // данные точной геометрии
    McGeomParam m_LinkPrmStart = new McGeomParam(); // параметр привязки в начале
    McGeomParam m_LinkPrmEnd = new McGeomParam(); // параметр привязки в конце

    double32 m_rSchematicOffsetStart = 2; // схематичное представление - отступ от начала до фактической геометрии
    double32 m_rSchematicOffsetEnd = 2; // схематичное представление - отступ от конца до фактической геометрии

    bool m_bMainCentralAxes = true; // флаг вывода основных центральных осей (только для проекций)

    McObjectId m_IdHostView = McObjectId.Null; // Идентификатор видового экрана

    McObjectId m__IdTempHostView = McObjectId.Null; // временный Идентификатор хост-вида

    // координаты начальной и конечной точек
    // формируются при редактировании свойств, если не 3d
    // иначе формируются из точной геометрии
    Point3d m__Start_vcs = new Point3d(1e100, 0.0, 0.0);
    Point3d m__End_vcs = new Point3d(1e100, 0.0, 0.0);

    double32 m__rPreSetedLength = -1; // заранее заданная формируемая или результирующая длина

    //Если true - объект не отображает ДТ данные, т.е. свойства не перегенерируются, объект не перестраивается
    bool m__bDumbObject = true;

    // cached values
    Matrix3d m_lastCalcTfm = Matrix3d.Identity;

    string m_sDTID_Calculated = String.Empty; // к какому ДТID было выполнено вычисление
    string m_sInfoName_cached = String.Empty;
    Point3d m__cached_start_dcs = s__unkPtVal;

    // 2d пересечения с режущей линией
    List<ObjInsCutterFragment> m_2DCuttingFragments = new List<ObjInsCutterFragment>();

    // фиксированная в 2d длина
    double32 m_dLengthForSync = -1;
    double32 m_dPerimeterSection = -1;

    // положение в размещении - векторы смещения
    Vector3d m_offsetInPlacement = Vector3d.Identity;

    Km3dCommonImpl m_3dImpl;
    Km3dCuttingService m_3dCuttingService;

    #endregion

    #region Public fields

    public string m_StrObjTypeID = "";

    #endregion

    #region Multicad and CLR ctors

    /// <summary>
    /// With no arguments the object starts as a 2D column.
    /// </summary>
    public KmObjectInstance()
      : this(false, true)
    {
      // Дополнительная инициализация экземпляра объекта.
    }

    public KmObjectInstance(bool b3d, bool bColumn)
      : base(Constants.ObjectOverlays.OverlayModeEnum.ChangesToParent | Constants.ObjectOverlays.OverlayModeEnum.ChangesFromParent)
    {
      // Flags of 0 leave the NoDocument bit clear, so objects made through this path always get
      // the default layer, colour and line weight.
      onCreate(0, b3d, bColumn);
    }

    public KmObjectInstance(CreateObjectFlags flags)
      : base(Constants.ObjectOverlays.OverlayModeEnum.ChangesToParent | Constants.ObjectOverlays.OverlayModeEnum.ChangesFromParent)
    {
      // This path always starts the object as a 2D column. Only the flags decide whether document
      // defaults are applied.
      onCreate(flags, false, true);
    }

    void onCreate(CreateObjectFlags flags, bool b3d, bool bColumn) // общая инициализация
    {
      ZOrder = 7100;
      OverlayOptions = Pelvira.Constants.ObjectOverlays.OverlayOptionsEnum.KeepSelectionForInside;

      // Every constructor passes through here, so m_3dImpl is never null once construction
      // finishes. Invalidate depends on that.
      m_3dImpl = new Km3dCommonImpl(this);

      // The 3D helper has to exist and be told the mode before Is3d is read below.
      m_3dImpl.OnCreate(b3d);

      m_bIsColumn = bColumn;

      // отображаемые слои, цвет и прочее -- только для 2D объекта
      if ((flags & CreateObjectFlags.NotInitDbEntity) == 0)
      {
        // Scale and measure scale are copied from the current style only when the object is
        // created inside a document.
        DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
        DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
        // A 3D body keeps the layer it is given. Only the 2D schematic view gets the default
        // layer.
        if (!this.Is3d) // и не 3d
          DbEntity.Layer = McParamManager.GetStringParam(33001); // слой схематичного представления
        try
        {
          // Converting the stored integer into a colour may throw. The catch below logs the error
          // and falls back to ByObject, so creation still goes on.
          int32 nColor = McParamManager.GetInt32Param(33002); // цвет схематичного представления
          Pelvira.ComponentModel.ColorConverter conv = new Pelvira.ComponentModel.ColorConverter();
          DbEntity.Color = (System.Drawing.Color)(conv.ConvertFrom(null, McContext.GetCulture(), nColor));
        }
        catch (Exception ex)
        {
          McContext.DebugOutputMessage(ex);
          DbEntity.Color = Colors.ByObject;
        }

        // This line sits outside the try, so a failure while reading the line weight is not caught
        // here.
        DbEntity.LineWeight = McParamManager.GetInt32Param(33003); // толщина линий схематичного представления
      }


      // The cutter starts as an empty polyline. The extrusion path stays null until it is set
      // later.
      m_cutterPoly = new Polyline3d();
      // экструзионная линия - может задаваться позже, поэтому не трогаем здесь

      if (Is3d)
      {
        // TryModify is called before the 3D defaults below are written.
        TryModify();

        // Main central axes apply only to projections, so a 3D body starts with them off.
        m_bMainCentralAxes = false;
        m_VecX_dcs = Vector3d.XAxis; // по умолчанию поперечная ось вдоль оси X

        // Cut length is on by default only for 3D. A 2D object keeps false.
        m_isCutLength = true; // def
      }

      // -1 is the initial length-for-sync value, the same one the field is declared with.
      m_dLengthForSync = -1.0;

      if (!Is3d)
      {
        // Hatch defaults are set only for 2D objects.
        SetDefaultHatchSettings();
      }

      m_bCreateByPrimitive = false;
    }

    #endregion

    #region Miscellaneous methods

    private void SettingPropsFor2dProjection(List<McDynamicProperty> listProps)
    {
      // These names have to match the names handed to _GetProperty exactly. A name that matches
      // nothing locks nothing.
      List<String> strProps2dProhibitions = new List<String>();
      strProps2dProhibitions.Add("prtSectionType");
      strProps2dProhibitions.Add("prtmat");
      strProps2dProhibitions.Add("objInsAlignType");
      strProps2dProhibitions.Add("prtSchemaTurnAngle");
      strProps2dProhibitions.Add("hClrnc");
      strProps2dProhibitions.Add("vClrnc");
      strProps2dProhibitions.Add("objInsViewSide");
      strProps2dProhibitions.Add("prtMainCentralAxes");
      strProps2dProhibitions.Add("showHatch");
      strProps2dProhibitions.Add("objInsPresentType");
      strProps2dProhibitions.Add("objType");
      strProps2dProhibitions.Add("IncludeInCalc");
      strProps2dProhibitions.Add("UniqBoE");
      strProps2dProhibitions.Add("isTotalLen");
      strProps2dProhibitions.Add("prtdsgn");
      strProps2dProhibitions.Add("prtnumber");
      strProps2dProhibitions.Add("bend_X");
      strProps2dProhibitions.Add("bend_Y");
      strProps2dProhibitions.Add("useSyncLength");
      strProps2dProhibitions.Add("prtInvisContourLines");
      strProps2dProhibitions.Add("prtGeomLength");
      strProps2dProhibitions.Add("BtmLevel");
      strProps2dProhibitions.Add("TopLevel");

      foreach (McDynamicProperty prop in listProps)
      {
        // Only the listed properties are made non-modifiable. Every other property in the list
        // stays editable.
        if (strProps2dProhibitions.Contains(prop.Name))
          (prop as KmProp).SetReadOnly(KmPropModLim.NonModifyable);
      }
    }

    bool m_bIs2dExactProjection; // объект векторной графики двухмерного объекта, не 3d, а проекция

    #endregion

    public static Guid TypeID
    {
      // The value is computed from the type on every get and is not stored.
      get { return McCustomBase.GetTypeID(typeof(KmObjectInstance)); }
    }

    #region Overrided methods

    public override void Invalidate()
    {
      // The cached 3D data is cleared before the base invalidation runs, so the next rebuild
      // cannot reuse it.
      m_3dImpl.Clear();

      base.Invalidate();
    }

    #region Dynamic properties implementation

    public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
    {
      // exclusive is set before the early return, so the caller gets it even with an empty list.
      exclusive = true;
      List<McDynamicProperty> list = new List<McDynamicProperty>();
      // If the project is not ready, an empty list is returned, never null.
      if (!this.IsProjectOk)
        return list;
      list.Add(this._GetProperty("prtdtid"));
      list.Add(this._GetProperty("objType"));
      list.Add(this._GetProperty("isColumn"));

      // свойства до параметров схематичного представления
      string[] leadingNames = new string[]
      {
        "prtSectionType", "prtstd", "prtDymType", "prtmat", "m_stndrd",
        "prtGeomLength", "BtmLevel", "TopLevel",
        "prtSchemaOffsetS", "prtSchemaOffsetE",
        "AssocLinkAtStart", "AssocLinkAtEnd", "AssocLinkOnAxis",
        "bend_X", "bend_Y"
      };
      // The order of these names sets the order in the property list. A name whose property is
      // null is skipped without a gap.
      foreach (string name in leadingNames)
      {
        McDynamicProperty prop = this._GetProperty(name);
        if (prop != null)
          list.Add(prop);
      }

      // The schematic parameters depend on the section type and are placed between the leading and
      // trailing groups.
      foreach (string name in KmObject.GetSchematicParamSysNames(this.SectionType))
      {
        McDynamicProperty prop = this._GetProperty(name);
        if (prop != null)
          list.Add(prop);
      }

      // свойства после параметров схематичного представления
      string[] trailingNames = new string[]
      {
        "hClrnc", "vClrnc", "objInsViewSide", "prtSchemaTurnAngle", "Rotation",
        "objInsPresentType", "objInsAlignType", "prtInvisContourLines",
        "prtMainCentralAxes", "showHatch", "hatchProp",
        "prtpos", "lengthInBOM", "totalLen", "Mass", "_pos",
        "IncludeInCalc", "UniqBoE", "isTotalLen", "cutLen",
        "useSyncLength", "len4Sync", "allProfilesArea",
        "objInsMarkNoteType", "objInsMarkContentType"
      };
      foreach (string name in trailingNames)
      {
        McDynamicProperty prop = this._GetProperty(name);
        if (prop != null)
          list.Add(prop);
      }

      // Cutting-service properties are added only when that service exists.
      if (m_3dCuttingService != null)
        this.CuttingService.GetProperties(list);
      // Locking runs last, so it also reaches the cutting-service properties added just above.
      if (this.Is2dExactProjection)
        this.SettingPropsFor2dProjection(list);
      return list;
    }

    public McDynamicProperty GetProperty(string name_arg)
    {
      // Unlike GetProperties, this returns null when the project is not ready.
      if (!this.IsProjectOk)
        return null;
      return this._GetProperty(name_arg);
    }

    #endregion

    #endregion

    #region Рисование и сборка

    Point3d m_Start_dcs;
    Point3d m_End_dcs;

    double m_geomLen; // длина объекта из представления

    bool m_bGeomChanged = false; // геометрия изменена?
    public bool m_bPosChanged = false; // параметры позиционирования изменены?

    KmObject.KmCompositeSectionType m_sectionType;

    Vector3d m_VecX_dcs = Vector3d.XAxis; // for schematic projection

    // перегибы для схематичного отображения
    Point3d m_bendPnt_xy = Point3d.Origin;


    // ==========================================

    // режим задания/выбора хост-вида
    bool m__bInHostViewSelMode = false;

    // В режиме редактирования?
    bool m__bInEdit = false;
    public bool m__bInErase = false;

    // Режим редактирования - в dwg
    bool m__bInPlaceObject = false;

    // Первоначальное задание объекта на диалоге задания геометрии?
    internal bool m__bInInitialEdit = false;
    internal bool m__bInRebuildMarkNote = false;


    internal StdItem m_stdItem;
    string m__strID = null;


    #endregion

    #region Трансформации, сдвиги, позиционирование

    // позиции объекта задаются точками базирования и параметрами привязки
    // старт
    // конец

    // прямая тфм (преобр.координат)
    // перевод из локальной системы объекта в мировую -- GetCurrentTransform();

    // обратная тфм (преобр.координат)
    // перевод из мировой системы объекта в локальную для объекта -- TranslatePoints

    Matrix3d m_tfm = Matrix3d.Identity;

    #endregion

    #region Спецификации

    bool m_bMirrored = false;

    #endregion

    #region Геометрия, локальные и мировые координаты

    /// <summary>
    /// The lookup order is: the item's own string parameter, then the resolved item, then the
    /// item's property value. No item, or a failed resolve, gives an empty string.
    /// </summary>
    string GetDtParamValue(string sParName)
    {
      StdItem item = this.m_stdItem;
      if (item == null)
        return "";
      string stringParam = item.GetStringParam(sParName);
      if (stringParam == null)
      {
        item = this.m_stdItem.ResolveItem() as StdItem;
        if (item == null)
          return "";
        stringParam = item.GetStringParam(sParName);
      }
      if (stringParam != null)
        return stringParam;
      // This can return null if the property value is not a string.
      return this.m_stdItem.GetPropertyItem(sParName) as string;
    }

    // кэширование id вида при определении displayedIn
    List<KmViewInstance> m__targetViewInstancesCandidates;

    #endregion

    bool m_isCheckAssoccLinks = false;

    bool m_bCreateByPrimitive = false;    // Создается как контур конструкции?


    #region Cutter

    // cutter
    double32 m_horizClearance; // параметр прон.зазора
    double32 m_vertClearance; // параметр вертикального зазора
    Polyline3d m_cutterPoly; // линия вырезки
    double32 m_dCorrRotAngle; // дополнительный поворот вокруг оси при бурении и расчете поперечника

    // для обрамления стержней
    bool m_isCutLength;
    #endregion

    #region Штриховка

    bool m_isShowHatch;
    EntityGeometry m_hatchSettings;

    // Экструзионная линия для форекса
    Polyline3d m_pathForExtrude_lcs;

    bool m__bLockGeomChange = false;

    // прозв.см. Документ перевода 
    bool m_IsCycleInsertion = false;
    bool m_IsLengthSet = false;
    bool m_IsMultipleInsertion = false;

    bool m_IsEditDlgClosedByEscape = false;
    bool m_IsEditDialogClosed = false;
    #endregion

    #region InputJig

    InputJig m_jig;

    McTransientGraphics m_tg;

    #endregion

    #region Реализация параметрических свойств

    string m_sActiveCommandName = "";
    #endregion
  }
}
