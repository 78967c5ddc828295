/*
 * Builds the dynamic properties that describe a reinforcement grid instance, most of them wired to
 * the owning RfGridInstance through getter and setter delegates. The constructor creates every
 * field. InitProperties then registers them by name in an ordered dictionary, and
 * UpdateDependedProperties refreshes value lists and read-only and browsable flags from the
 * owner's current state and restrictions. The nested DistributionProperties does the same for one
 * bar distribution direction, and the outer update calls into both instances. GetProperties
 * refreshes everything before it returns the values. GetProperty looks one entry up by name and
 * handles a few names specially.
 */
namespace McKM
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using McKM.Resources;
  using Pelvira;

  /// <summary>
  /// Свойства - сетки
  /// </summary>
  public class RfGridProperties
  {
    /// <summary>
    /// Grid whose state every getter and setter below reads and writes. When the constructor gets a
    /// null owner it returns at once, so this and every other readonly property field stays null.
    /// </summary>
    public readonly RfGridInstance m_owner;
    /// <summary>
    /// Unlike the other fields, this wraps the existing "CutAcElements" object property of the
    /// owner's database entity instead of a getter/setter pair. UpdateDependedProperties shows it
    /// only while the owner is in in-place mode.
    /// </summary>
    public readonly RfMcPropertyRef m_cutModeProperty;
    public readonly RfExclusiveLocalizedCollectionProperty<RfProjectionView> m_projectionProperty;
    public readonly RfExclusiveLocalizedCollectionProperty<RfPresentationMode> m_presentationProperty;
    public readonly RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType> m_barViewsProperty;
    public readonly RfBoolProperty m_showDimensionsProperty;
    public readonly RfBoolProperty m_showCutBordersProperty;
    public readonly RfExclusiveLocalizedCollectionProperty<RfAlignmentMode> m_aligmentProperty;
    /// <summary>
    /// Its value list is rebuilt on each update as the custom-grid caption followed by
    /// RfGridGost.Gosts. The getter shows that caption when the owner's standard is null or empty,
    /// so the current value is always present in the list.
    /// </summary>
    public readonly RfExclusiveCollectionProperty<string> m_gridStandardProperty;
    public readonly RfExclusiveLocalizedCollectionProperty<RfGridType> m_gridTypeProperty;
    public readonly RfDoubleProperty m_lengthProperty;
    public readonly RfDoubleProperty m_widthProperty;
    public readonly RfDoubleProperty m_massProperty;
    /// <summary>
    /// Built with index 1, so its internal names end in "1" and its captions show 2.
    /// </summary>
    private DistributionProperties m_horizontalDistribProperties;
    public DistributionProperties HorizontalDistribProperties
    {
      get { return m_horizontalDistribProperties; }
    }
    /// <summary>
    /// Built with index 0, so its internal names end in "0" and its captions show 1.
    /// </summary>
    private DistributionProperties m_verticalDistribProperties;
    public DistributionProperties VerticalDistribProperties
    {
      get { return m_verticalDistribProperties; }
    }
    public readonly RfExclusiveLocalizedCollectionProperty<RfGridMarkType> m_markTypeProperty;
    public readonly RfStringProperty m_denominationProperty;
    public readonly RfStringProperty m_markProperty;
    public readonly RfBoolProperty m_useInSpecProperty;
    public readonly RfBoolProperty m_useCutInSpec;
    public readonly RfExclusiveCollectionProperty<string> m_projectType;
    /// <summary>
    /// Hidden integer view of the grid type. It casts the enum to int on read and back to
    /// RfGridType on write, using the same SetGridType as m_gridTypeProperty.
    /// </summary>
    public readonly RfIntProperty m_gridTypeIntProp;

    /// <summary>
    /// Property set for one distribution direction of the grid. Setters go through the grid with
    /// the direction captured at construction, while most getters read the distribution object
    /// fetched once in the constructor.
    /// </summary>
    public class DistributionProperties
    {
      public readonly RfGridInstance m_grid;
      /// <summary>
      /// Null when the grid has no distribution in this direction. The constructor then returns
      /// before creating any property, and both UpdateDependedProperties and GetProperties check
      /// for this and do nothing.
      /// </summary>
      public readonly RfGridInstance.InnerDistribution m_distr;
      public readonly RfExclusiveCollectionProperty<string> m_barStandard;
      public readonly RfExclusiveCollectionProperty<string> m_barClass;
      public readonly RfExclusiveCollectionProperty<double> m_leftOverhang;
      public readonly RfExclusiveCollectionProperty<double> m_rightOverhang;
      public readonly RfExclusiveCollectionProperty<double> m_barDiameter;
      public readonly RfDoubleProperty m_additionalStep;
      public readonly RfDoubleProperty m_verticalOffset;
      public readonly RfIntProperty m_barsCount;
      public readonly RfExclusiveCollectionProperty<double> m_step;
      public readonly RfDoubleProperty m_massPerUnitProp;
      public readonly RfDoubleProperty m_barLengthProp;

      /// <summary>
      /// idx is appended to each internal property name so the two instances do not collide in the
      /// outer dictionary keyed by name, while captions show idx + 1. Example: the vertical
      /// instance built with idx 0 gets "barStandard0" with a caption ending in " 1".
      /// </summary>
      public DistributionProperties(RfGridInstance grid, RfGridDistribDirection dir, int idx, string category)
      {
        m_grid = grid;
        m_distr = grid.GetDistribution(dir);
        if (m_distr == null)
          return;
        int realIdx = idx + 1;

        m_barStandard = new RfExclusiveCollectionProperty<string>("barStandard" + idx, string.Format("{0} {1}", Strings.ReinforceStandard, realIdx), category,
          null, () => { return m_distr.RfStandard; }, value => { return m_grid.SetBarStandard(dir, value); });
        m_barStandard.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);
        m_barClass = new RfExclusiveCollectionProperty<string>("barClass" + idx, string.Format("{0} {1}", Strings.ReinforceClass, realIdx), category,
          null, () => { return m_distr.RfClass; }, value => { return m_grid.SetBarClass(dir, value); });
        m_barClass.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);
        m_barDiameter = new RfExclusiveCollectionProperty<double>("barDiameter" + idx, string.Format("{0} d{1}", Strings.Diameter, realIdx), category,
          null, () => { return m_distr.Diameter; }, value => { return m_grid.SetBarDiameter(dir, value); });
        m_barDiameter.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);
        m_step = new RfExclusiveCollectionProperty<double>("rfStepLng" + idx, string.Format("{0} s{1}", Strings.Step, realIdx), category,
          null, () => { return m_distr.StepLength; }, value => { return m_grid.SetDistrStep_SaveGridSize(dir, value); });
        m_step.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);

        this.m_additionalStep = new RfDoubleProperty("rfAddStep" + idx, string.Format("{0} s{1}", Strings.AdditionalStep, realIdx), category,
          () => { return m_distr.AdditionalStep; }, value => { return m_grid.SetDistrAdditionalStep(dir, value); });
        this.m_additionalStep.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);
        this.m_barsCount = new RfIntProperty("rfElsCount" + idx, string.Format("{0} {1}", Strings.BarsCount, realIdx), category,
          () => { return m_distr.ElementsCount; }, value => { return m_grid.SetDistrElementsCount(dir, value); });
        this.m_barsCount.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);
        // Reads and writes the grid-level VerticalDisplacement rather than a per-distribution
        // value. Both instances create it, but only the vertical instance lists it in
        // GetProperties.
        this.m_verticalOffset = new RfDoubleProperty("rfVertDispl" + idx, string.Format("{0} {1}", Strings.Displacement, realIdx), category,
          () => { return m_grid.VerticalDisplacement; }, m_grid.SetVerticalDisplacement);
        this.m_verticalOffset.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);
        // The fields keep their left/right names, but for the vertical direction they are
        // captioned top and bottom. The boolean passed to Get/SetDistrOverhang is true for the
        // first (left or top) overhang.
        string caption1 = Strings.Rf_LeftOverhang;
        string caption2 = Strings.Rf_RightOverhang;
        if (dir == RfGridDistribDirection.Vertical)
        {
          caption1 = Strings.Rf_TopOverhang;
          caption2 = Strings.Rf_BottomOverhang;
        }

        this.m_leftOverhang = new RfExclusiveCollectionProperty<double>("rfLOverh" + idx, string.Format("{0} {1}", caption1, realIdx), category,
          null, () => { return m_grid.GetDistrOverhang(dir, true); }, value => { return m_grid.SetDistrOverhang(dir, value, true); });
        this.m_leftOverhang.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);
        this.m_rightOverhang = new RfExclusiveCollectionProperty<double>("rfROverh" + idx, string.Format("{0} {1}", caption2, realIdx), category,
          null, () => { return m_grid.GetDistrOverhang(dir, false); }, value => { return m_grid.SetDistrOverhang(dir, value, false); });
        this.m_rightOverhang.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);

        // Hidden, read-only computed values with a null setter and fixed English captions. They
        // are listed like the others, so they can still be looked up by name.
        this.m_massPerUnitProp = new RfDoubleProperty("rfMassPerUnit" + idx, "Distr Mass P.U." + realIdx, category,
          () => m_distr.MassPerUnit, null);
        this.m_massPerUnitProp.SetBrowsable(false);
        // Bound to the GetBarLength method of the distribution object captured here, not of any
        // distribution fetched later.
        this.m_barLengthProp = new RfDoubleProperty("rfBarLng" + idx, "Bar Length " + realIdx, category,
          m_distr.GetBarLength, null);
        this.m_barLengthProp.SetBrowsable(false);
      }

      /// <summary>
      /// Refreshes choice lists and access flags from the grid's restrictions. Call it after
      /// anything that changes the standard, class, grid type or restrictions, because class and
      /// diameter lists depend on the values current at that moment.
      /// </summary>
      internal void UpdateDependedProperties()
      {
        if (m_distr == null)
          return;
        // Список стандартов пополняется по настройкам
        var lst = m_grid.Restrictions.GetAvailableReinfStandards(m_distr.m__dirEnum);
        m_barStandard.SetValuesList(lst.Select(g => g.Standard));
        // With zero or one available standard there is nothing to choose, so the property is
        // locked.
        m_barStandard.SetReadOnly(lst.Count < 2);
        // Обновление перечня классов и диаметров
        var curStandard = lst.Find(g => g.Standard == m_distr.RfStandard);
        if (curStandard != null)
        {
          var lstclss = curStandard.GostClasses;
          // Diameters are filtered by the current class, so a change of class needs another update
          // before the diameter list matches it.
          var lstdiames = curStandard.GetSortedDiameters(m_distr.RfClass);
          m_barClass.SetValuesList(lstclss);
          m_barDiameter.SetValuesList(lstdiames);
          m_barClass.SetReadOnly(lstclss.Length < 2);
          m_barDiameter.SetReadOnly(lstdiames.Length < 2);
        }
        else
        {
          m_barClass.SetReadOnly(true);
          m_barDiameter.SetReadOnly(true);
        }

        // Обновление перечня доступных свесов
        RfGridDistribDirection oppdir = RfGridInstance.GetOppostiteDirection(m_distr.m__dirEnum);
        var avoffs = m_grid.Restrictions.GetAvailableOffsets(oppdir);
        // A null array means no restriction: editable, and NonExclusive, so any value may be
        // typed. An empty array is also NonExclusive. A single value locks both overhangs. One or
        // more values make the list Exclusive.
        bool singleValue = avoffs != null && avoffs.Length == 1;
        m_leftOverhang.SetReadOnly(singleValue);
        m_rightOverhang.SetReadOnly(singleValue);
        m_leftOverhang.SetValuesList(avoffs);
        m_rightOverhang.SetValuesList(avoffs);
        McDynamicProperty.StandardValueTypeEnum stdValType = avoffs == null || avoffs.Length == 0 ? McDynamicProperty.StandardValueTypeEnum.NonExclusive : McDynamicProperty.StandardValueTypeEnum.Exclusive;
        m_leftOverhang.SetStandardValueType(stdValType);
        m_rightOverhang.SetStandardValueType(stdValType);

        // Обновление доступа и списков доп.шагов сетки
        var addsteps = m_grid.Restrictions.GetAvailableAdditionalSteps(m_distr.m__dirEnum);
        // Only the read-only flag is driven here. No value list is set for the additional step.
        m_additionalStep.SetReadOnly(addsteps != null && addsteps.Length == 1);
        // Обновление доступа и списков основного шага сетки
        var steps = m_grid.Restrictions.GetAvailableSteps(m_distr.m__dirEnum);
        m_step.SetReadOnly(steps != null && steps.Length == 1);
        m_step.SetValuesList(steps);
        m_step.SetStandardValueType(steps == null || steps.Length == 0 ? McDynamicProperty.StandardValueTypeEnum.NonExclusive : McDynamicProperty.StandardValueTypeEnum.Exclusive);
        // Вертикальный сдвиг сетки 2 уровня доступен только для облегченных сеток
        bool isLightOffset = m_distr.m__dirEnum == RfGridDistribDirection.Vertical && m_grid.GridType == RfGridType.LightOffset;
        m_verticalOffset.SetBrowsable(isLightOffset);
        m_verticalOffset.SetReadOnly(!isLightOffset);
      }

      /// <summary>
      /// Returns this direction's properties in display order, with the vertical offset only for
      /// the vertical direction. Returns an empty list when there is no distribution.
      /// </summary>
      internal List<McDynamicProperty> GetProperties()
      {
        var lst = new List<McDynamicProperty>();
        if (m_distr == null)
          return lst;
        lst.Add(m_barStandard);
        lst.Add(m_barClass);
        lst.Add(m_barDiameter);
        lst.Add(m_step);
        lst.Add(m_additionalStep);
        if (m_distr.m__dirEnum == RfGridDistribDirection.Vertical)
          lst.Add(m_verticalOffset);
        lst.Add(m_barsCount);
        lst.Add(m_leftOverhang);
        lst.Add(m_rightOverhang);
        lst.Add(m_massPerUnitProp);
        lst.Add(m_barLengthProp);
        return lst;
      }
    }

    /// <summary>
    /// Registered properties keyed by their Name, filled by InitProperties in the order listed
    /// there. Distribution property names must therefore differ between the two directions, which
    /// the idx suffix ensures.
    /// </summary>
    private readonly OrderedDictionary<string, McDynamicProperty> m_dicDynamicProperties = new OrderedDictionary<string, McDynamicProperty>();

    /// <summary>
    /// Order matters here. The fields must exist before InitProperties registers them, and
    /// UpdateDependedProperties dereferences them, so it runs last.
    /// </summary>
    public RfGridProperties(RfGridInstance owner)
    {
      if (owner == null) { KmUtil.DbgErrMsg("owner is null"); return; }
      m_owner = owner;

      // Расчетные параметры
      string category = Strings.View;
      m_cutModeProperty = new RfMcPropertyRef("CutMode", category, owner.DbEntity.ObjectProperties.GetProperty("CutAcElements"));

      category = Strings.Rf_Grid;
      // Свойства - сетки
      m_projectionProperty = new RfExclusiveLocalizedCollectionProperty<RfProjectionView>("Projection", Strings.Projection, category, GetActualProjectionViews(),
                                                                                        () => owner.Projection, owner.SetProjectionView);
      m_projectionProperty.SetExtendedAtributes(ExAttributesProperties.hasSpecialGrid);

      m_presentationProperty = new RfExclusiveLocalizedCollectionProperty<RfPresentationMode>("PresentationProp", Strings.Rf_Presentation, category, GetActiualPresentationModes(),
                                                                                        () => owner.PresentationMode, owner.SetPresentationMode);
      m_presentationProperty.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);
      m_barViewsProperty = new RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType>("BarViewsProp", Strings.View, category, GetActualBarViewTypes(),
                                                                                        () => owner.BarViewType, owner.SetBarViewType);
      m_barViewsProperty.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);
      this.m_showDimensionsProperty = new RfBoolProperty("ShowDimsProp", Strings.Dimensions, category, () => owner.ShowDimensions, owner.SetShowDimensions);
      this.m_showCutBordersProperty = new RfBoolProperty("ShowCutBordersProp", Strings.ReinforcementBorder, category, () => owner.ShowCutBorders, owner.SetShowCutBorders);
      this.m_aligmentProperty = new RfExclusiveLocalizedCollectionProperty<RfAlignmentMode>("FormationProp", Strings.Formation, category, GetLocalizedFormationModes(),
                                                                                                  () => owner.Aligment, owner.SetAligment);
      // The value list starts as null and is filled by UpdateDependedProperties at the end of the
      // constructor.
      this.m_gridStandardProperty = new RfExclusiveCollectionProperty<string>("gridStandard", Strings.GridStandard, category, null,
                                                                                                  () => string.IsNullOrEmpty(owner.Standard) ? Strings.CustomGrid : owner.Standard,
                                                                                                  owner.SetStandard);
      this.m_gridStandardProperty.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);
      m_gridTypeProperty = new RfExclusiveLocalizedCollectionProperty<RfGridType>("gridTypeStr", Strings.GridType, category, GetLocalizedGridTypes(),
                                                                                        () => owner.GridType, owner.SetGridType);
      m_gridTypeProperty.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);

      // The static flag is set after SetLength whatever SetLength returns. Being static, it is
      // shared by all grid instances, not just this owner.
      m_lengthProperty = new RfDoubleProperty("gridSizeX", Strings.Length, category, () => owner.Length, value =>
        {
          bool res = owner.SetLength(value);
          RfGridInstance.s_bLengthInitByUser = true;
          return res;
        });
      m_lengthProperty.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);

      // Same pattern as length, with its own static flag for width.
      m_widthProperty = new RfDoubleProperty("gridSizeY", Strings.Width, category, () => owner.Width, value =>
      {
        bool res = owner.SetWidth(value);
        RfGridInstance.s_bWidthInitByUser = true;
        return res;
      });
      m_widthProperty.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);

      // Read-only: the setter is null and the value comes from owner.GetMass on each read.
      m_massProperty = new RfDoubleProperty("rfMass", Strings.Mass, category, owner.GetMass, null);

      // Vertical is created with index 0 and horizontal with index 1, matching the name suffixes
      // and caption numbers.
      m_verticalDistribProperties = new DistributionProperties(m_owner, RfGridDistribDirection.Vertical, 0, Strings.TransverseDistrib);
      m_horizontalDistribProperties = new DistributionProperties(m_owner, RfGridDistribDirection.Horizontal, 1, Strings.LongitudinalDistrib);

      string caption_mark = Strings.Requisites;

      m_markTypeProperty = new RfExclusiveLocalizedCollectionProperty<RfGridMarkType>("rfMarkType", Strings.Rf_TypeOfDesignation, caption_mark, GetLocalizedMarkTypes(),
                                                                                        () => owner.MarkType, owner.SetMarkType);
      // Read-only designation text taken from owner.GetGostName.
      this.m_denominationProperty = new RfStringProperty("rfDenomin", Strings.Denomination, caption_mark, owner.GetGostName, null);
      this.m_markProperty = new RfStringProperty("prtpos", Strings.Mark, caption_mark,
               () => owner.GetPartPosition(), owner.SetPartPosition);

      this.m_useInSpecProperty = new RfBoolProperty("rfUseInSpec", Strings.Rf_IncludeInSpecification, caption_mark,
         owner.GetUseInSpecification, owner.SetUseInSpecification);
      this.m_useCutInSpec = new RfBoolProperty("useCutInSpec", Strings.UseCutInSpec, caption_mark,
        () => owner.UseCutInSpec, owner.SetUseCutInSpecification);
      this.m_projectType = new RfExclusiveCollectionProperty<string>("rfObjType", Strings.ProjectType, caption_mark, null,
                                                                    owner.GetObjType, owner.SetObjType);
      this.m_projectType.AddExtendedAttribute(ExAttributesProperties.hasSpecialGrid);

      this.m_gridTypeIntProp = new RfIntProperty("gridTypeInt", "grid type", caption_mark,
        () => (int)owner.GridType, (value) => owner.SetGridType((RfGridType)value));
      this.m_gridTypeIntProp.SetBrowsable(false);

      // Registration happens before the first update, so both work on the same property objects.
      InitProperties();
      UpdateDependedProperties();
    }

    /// <summary>
    /// Runs once from the constructor and again on every GetProperties call. It sets which
    /// grid-level properties are shown, reloads their value lists, and then refreshes both
    /// distributions and the project properties.
    /// </summary>
    public void UpdateDependedProperties()
    {
      m_cutModeProperty.SetBrowsable(m_owner.InPlaceMode);

      m_presentationProperty.SetValuesDictionary(GetActiualPresentationModes());
      m_barViewsProperty.SetValuesDictionary(GetActualBarViewTypes());

      m_showCutBordersProperty.SetBrowsable(m_owner.IsCutGrid);
      // Свойства, зависящие от размеров и параметров сетки
      UpdateDistributionsProperties();
      // A custom grid shows the cut-in-specification flag and hides the numbered grid type, whose
      // list has no Custom entry.
      bool isCustom = m_owner.GridType == RfGridType.Custom;
      m_useCutInSpec.SetBrowsable(isCustom);
      // Rebuilt on every call so the custom caption always comes first.
      var lstgosts = new List<string>() { Strings.CustomGrid };
      lstgosts.AddRange(RfGridGost.Gosts);
      m_gridStandardProperty.SetValuesList(lstgosts);
      m_gridTypeProperty.SetBrowsable(!isCustom);
      UpdateProjectProperties();
    }

    /// <summary>
    /// Syncs the properties that depend on the project meta object. When RfMetaObj is null it
    /// returns early and the previous flags and lists stay in place.
    /// </summary>
    private void UpdateProjectProperties()
    {
      var metaobj = m_owner.RfMetaObj;
      if (metaobj == null)
        return;
      // The include-in-specification flag is hidden when the meta object has a custom count.
      m_useInSpecProperty.SetBrowsable(!metaobj.HasCustomCount);
      m_projectType.SetValuesList(metaobj.GetAllSpecificationTypes());
    }

    /// <summary>
    /// Both distribution objects are created in the constructor. The null checks matter only when
    /// construction stopped early on a null owner.
    /// </summary>
    public void UpdateDistributionsProperties()
    {
      if (m_horizontalDistribProperties != null)
        m_horizontalDistribProperties.UpdateDependedProperties();
      if (m_verticalDistribProperties != null)
        m_verticalDistribProperties.UpdateDependedProperties();
    }

    /// <summary>
    /// Starts from the bar projection list and removes Back and Section.
    /// </summary>
    private SortedDictionary<RfProjectionView, string> GetActualProjectionViews()
    {
      var lst = RfBarProperties.GetLocalizedProjectionViews();
      lst.Remove(RfProjectionView.Back);
      lst.Remove(RfProjectionView.Section);
      return lst;
    }

    /// <summary>
    /// Only the five numbered types are listed, so a Custom grid has no entry here. Its grid type
    /// property is hidden instead.
    /// </summary>
    private static SortedDictionary<RfGridType, string> GetLocalizedGridTypes()
    {
      return new SortedDictionary<RfGridType, string>()
      {
        { RfGridType.HeavyLenghtwiseWork, "Тип - 1"},
        { RfGridType.HeavyBothWork, "Тип - 2"},
        { RfGridType.HeavyCrosswiseWork, "Тип - 3"},
        { RfGridType.Light, "Тип - 4"},
        { RfGridType.LightOffset, "Тип - 5"},
      };
    }

    /// <summary>
    /// Maps each mark type to its localized caption: none, mark or denomination.
    /// </summary>
    public static SortedDictionary<RfGridMarkType, string> GetLocalizedMarkTypes()
    {
      return new SortedDictionary<RfGridMarkType, string>()
      {
        { RfGridMarkType.None, Strings.None },
        { RfGridMarkType.NoteMark, Strings.Mark },
        { RfGridMarkType.NoteDenomination, Strings.Denomination }
      };
    }

    /// <summary>
    /// Starts from the bar view types and removes Sketch.
    /// </summary>
    private SortedDictionary<RfBarInstance.ViewType, string> GetActualBarViewTypes()
    {
      var lst = RfBarProperties.GetLocalizedViewTypes();
      lst.Remove(RfBarInstance.ViewType.Sketch);
      return lst;
    }

    /// <summary>
    /// Starts from the distribution presentation modes and removes SourceObject. It is reapplied on
    /// every update.
    /// </summary>
    public SortedDictionary<RfPresentationMode, string> GetActiualPresentationModes()
    {
      var lst = RfDistributionPrfoperties.GetLocalizedPresentationModes();
      lst.Remove(RfPresentationMode.SourceObject);
      return lst;
    }

    /// <summary>
    /// Stores the property under its Name through the indexer.
    /// </summary>
    private void AddProperty(McDynamicProperty property)
    {
      m_dicDynamicProperties[property.Name] = property;
    }

    /// <summary>
    /// Registration order: view and grid properties, then the vertical and horizontal distribution
    /// properties, then the requisites, and last the hidden integer grid type.
    /// </summary>
    private void InitProperties()
    {
      AddProperty(m_cutModeProperty);

      AddProperty(m_projectionProperty);
      AddProperty(m_presentationProperty);
      AddProperty(m_barViewsProperty);

      AddProperty(m_showDimensionsProperty);
      AddProperty(m_showCutBordersProperty);
      AddProperty(m_aligmentProperty);
      AddProperty(m_gridStandardProperty);
      AddProperty(m_gridTypeProperty);
      AddProperty(m_lengthProperty);
      AddProperty(m_widthProperty);
      AddProperty(m_massProperty);

      // A direction without a distribution contributes nothing, because its GetProperties returns
      // an empty list.
      foreach (var vertprop in m_verticalDistribProperties.GetProperties())
        AddProperty(vertprop);
      foreach (var horprop in m_horizontalDistribProperties.GetProperties())
        AddProperty(horprop);

      AddProperty(m_markTypeProperty);
      AddProperty(m_denominationProperty);
      AddProperty(m_markProperty);
      AddProperty(m_useInSpecProperty);
      AddProperty(m_useCutInSpec);
      AddProperty(m_projectType);

      AddProperty(m_gridTypeIntProp);
    }

    /// <summary>
    /// Localized captions for the nine alignment modes used by the formation property.
    /// </summary>
    public static SortedDictionary<RfAlignmentMode, string> GetLocalizedFormationModes()
    {
      return new SortedDictionary<RfAlignmentMode, string>(){ 
            { RfAlignmentMode.Center, Strings.FromCenter },
            { RfAlignmentMode.LeftBottom, Strings.LeftBottom },
            { RfAlignmentMode.LeftMiddle, Strings.LeftCenter },
            { RfAlignmentMode.LeftTop, Strings.LeftTop  },
            { RfAlignmentMode.RightBottom, Strings.RightBottom  },
            { RfAlignmentMode.RightMiddle, Strings.RightCenter  },
            { RfAlignmentMode.RightTop, Strings.RightTop  } ,
            { RfAlignmentMode.TopMiddle, Strings.TopCenter  } ,
            { RfAlignmentMode.BottomMiddle,Strings.BottomCenter  }   
            };
    }

    /// <summary>
    /// Refreshes all dependent flags and lists first, so callers always see state that matches the
    /// owner's current settings.
    /// </summary>
    public ICollection<McDynamicProperty> GetProperties()
    {
      UpdateDependedProperties();
      return m_dicDynamicProperties.Values;
    }

    /// <summary>
    /// Names of project-object properties trigger a refresh of just those before lookup.
    /// "rfMarkValue" is not registered: a new hidden read-only property is built on each request.
    /// Other names are looked up directly.
    /// </summary>
    public McDynamicProperty GetProperty(string name)
    {
      switch (name)
      {
        case "rfUseInSpec":
        case "rfObjType":// это свойства объекта проекта
          UpdateProjectProperties();
          break;
        case "rfMarkValue":
          // Reads the owner's mark name through GetMarkName and has no setter.
          var res = new RfStringProperty("rfMarkValue", "Mark Name", "", m_owner.GetMarkName, null);
          res.SetBrowsable(false);// чтобы не мусорить в свойствах
          return res;
      }
      McDynamicProperty prop = null;
      // Unknown names return null, not an exception.
      if (!m_dicDynamicProperties.TryGetValue(name, out prop)) return null;
      return prop;
    }


  }
}
