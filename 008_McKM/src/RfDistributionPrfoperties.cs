/*
 * Builds the property-grid entries for a reinforcement distribution. The constructor creates typed
 * properties whose getters and setters delegate to the owning RfDistributionInstance and registers
 * them in one name-keyed ordered dictionary. It then adds per-range properties and, when the
 * distribution has a source bar, bar properties. GetProperties runs UpdateDependedProperties on
 * every call before returning the dictionary's values, so visibility and value lists follow the
 * owner's current state. The range and bar sub-collections are removed by name and re-added when
 * rebuilt, so the shared dictionary keeps no entries from an earlier set.
 */
namespace McKM
{
    using Pelvira;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RfDistributionPrfoperties
    {
        /// <summary>
        /// Distribution that every property reads and writes through delegates; stays null when the
        /// constructor receives a null owner.
        /// </summary>
        public readonly RfDistributionInstance m_owner;

        /// <summary>
        /// One entry per range of the owner, in the order of m_owner.Ranges;
        /// RebuildDiapasonsProperties replaces it as a whole.
        /// </summary>
        private readonly List<DiapasonProperties> m_listDiapasonsProperties = new List<DiapasonProperties>();

        /// <summary>
        /// Shared store for the fixed, range and bar properties, keyed by each property's Name;
        /// insertion order decides the order GetProperties returns, and setting an existing name
        /// through the indexer replaces that entry instead of adding a second one.
        /// </summary>
        private readonly OrderedDictionary<string, McDynamicProperty> m_dicDynamicProperties = new OrderedDictionary<string, McDynamicProperty>();

        public readonly RfDoubleProperty m_startOffsetProperty = null; //"Параметры раскладки"
        public readonly RfDoubleProperty m_endOffsetProperty = null; //"Параметры раскладки"
        public readonly RfIntProperty m_diapasonsCountProperty = null; //"Параметры раскладки"
        public readonly RfDoubleProperty m_additionalStepProperty = null; //"Параметры раскладки"
        public readonly RfDoubleProperty m_verticalDisplProperty = null; //"Параметры раскладки"
        public readonly RfBoolProperty m_rotateObjectsPerpProperty = null; //"Параметры раскладки"
        public readonly RfExclusiveLocalizedCollectionProperty<RfPresentationMode> m_presentationProperty = null;
        public readonly RfBoolProperty m_showDimensionsProperty = null;
        public readonly RfBoolProperty m_showSchematicBordersProperty = null;
        public readonly RfExclusiveLocalizedCollectionProperty<RfProjectionView> m_projectionProperty = null;
        public readonly RfDoubleProperty m_countProperty = null; //"Параметры"
        public readonly RfDoubleProperty m_massProperty = null; //"Параметры"
        public readonly RfExclusiveLocalizedCollectionProperty<RfDistributionMarkFlags> m_typeDesignationProperty = null; //"Атрибуты документов"
        public readonly RfExclusiveLocalizedCollectionProperty<RfDistributionMarkType> m_markNoteTypeProperty = null; //"Атрибуты документов"

        public readonly RfBoolProperty m_useInSpecProp = null;
        public readonly RfStringProperty m_positionProp = null;

        /// <summary>
        /// Bar properties for the current source bar; null until TryRebuildBarProperties finds a
        /// bar, and rebuilt only when the bar's ID changes.
        /// </summary>
        private BarPropertiesInDistr m_barProperties = null;
        /// <summary>
        /// Unlike the other fixed properties, this one is not registered by InitDynamicProperties
        /// but by TryRebuildBarProperties, so it enters the dictionary only once a source bar
        /// exists.
        /// </summary>
        public readonly RfExclusiveLocalizedCollectionProperty<RfCalculationMode> m_considerProperty = null; //"Расчетные параметры"


        /// <summary>
        /// Order matters: every property object must exist before InitDynamicProperties registers
        /// it, range properties follow the fixed ones, and UpdateDependedProperties runs last so
        /// visibility and bar properties match the owner at creation.
        /// </summary>
        public RfDistributionPrfoperties(RfDistributionInstance owner)
        {
            // A null owner is only logged; the constructor returns with all property fields still
            // null and nothing registered.
            if (owner == null)
            {
                KmUtil.DbgErrMsg("owner is null");
                return;
            }
            m_owner = owner;

            string category = Resources.Strings.Layout; //Раскладка

            #region "Параметры раскладки"

            // Internal names such as StartOffset are the keys that GetProperty looks up, so
            // renaming one changes the name callers must pass; this setter passes true as the
            // second argument of SetStartOffset.
            m_startOffsetProperty = new RfDoubleProperty(
                    "StartOffset", //не менять
                    Resources.Strings.StartIndent,
                    category,
                    () => { return m_owner.StartOffset; },
                    (double value) => { return m_owner.SetStartOffset(value, true); }
                );

            m_endOffsetProperty = new RfDoubleProperty(
                    "EndOffset",
                    Resources.Strings.EndIndent,
                    category,
                    () => { return m_owner.EndOffset; },
                    m_owner.SetEndOffset
                );

            m_diapasonsCountProperty = new RfIntProperty(
                    "DiapasonsCount",
                    Resources.Strings.DiapasonsCount,
                    category,
                    () => { return m_owner.RangesCount; },
                    m_owner.SetRangesCount
                );
            m_diapasonsCountProperty.SetExtendedAtributes(ExAttributesProperties.Standalone);

            m_additionalStepProperty = new RfDoubleProperty(
                    "AdditionalStep",
                    Resources.Strings.AdditionalStep,
                    category,
                    () => { return m_owner.AdditionalStep; },
                    m_owner.SetAdditionalStep
                );

            m_verticalDisplProperty = new RfDoubleProperty(
                    "VerticalDisplacement",
                    Resources.Strings.Displacement,
                    category,
                    () => { return m_owner.VerticalDisplacement; },
                    m_owner.SetVerticalDisplacement
                );
            m_verticalDisplProperty.AddExtendedAttribute(ExAttributesProperties.Standalone);

            m_rotateObjectsPerpProperty = new RfBoolProperty(
                    "RotateObjectsPerp",
                    Resources.Strings.Rf_RotateObjsPerpToTraj, //"Расположить изделие по нормали к траектории"
                    category,
                    () => { return m_owner.RotatePerpendiculary; },
                    m_owner.SetRotatePerpendiculary
                );
            #endregion

            string viewCategory = Resources.Strings.View; //Вид

            // The allowed modes are computed here from the owner's state at creation;
            // UpdateDependedProperties recomputes them on every refresh, so Schematic appears and
            // disappears as trajectory, displacement and projection change.
            m_presentationProperty = new RfExclusiveLocalizedCollectionProperty<RfPresentationMode>(
                    "PresentationProp",
                    Resources.Strings.View,
                    viewCategory,
                    GetActualPresentationModes(),
                    () => { return m_owner.Presentation; },
                    m_owner.SetPresentationMode
                );
            m_presentationProperty.AddExtendedAttribute(ExAttributesProperties.Standalone);

            m_showDimensionsProperty = new RfBoolProperty(
                    "ShowDimensions",
                    Resources.Strings.Dimensions,
                    viewCategory,
                    () => { return m_owner.ShowDimensions; },
                    m_owner.SetShowDimensions
                );

            m_showSchematicBordersProperty = new RfBoolProperty(
                    "ShowSchematicBorders",
                    Resources.Strings.Borders,
                    viewCategory,
                    () => { return m_owner.ShowSchematicBorders; },
                    m_owner.SetShowSchematicBorders
                );

            // Offers the bar projections without Back and Section (see GetActualProjectionViews);
            // whether it is shown is decided later from the source bar's projection.
            m_projectionProperty = new RfExclusiveLocalizedCollectionProperty<RfProjectionView>(
                    "Projection",
                    Resources.Strings.Projection,
                    viewCategory,
                    GetActualProjectionViews(),
                    () => { return owner.Projection; },
                    owner.SetProjection
                );
            m_projectionProperty.SetExtendedAtributes(ExAttributesProperties.Standalone);

            string categoryParameters = Resources.Strings.Parameters; //Параметры

            // Only a getter is passed, so there is no setter here; the value follows the owner's
            // calculation mode.
            m_countProperty = new RfDoubleProperty(
                    "CountProp",
                    Resources.Strings.Amount,
                    categoryParameters,
                    m_owner.GetElementsCountByCalcMode
                );

            m_massProperty = new RfDoubleProperty(
                "MassProp",
                Resources.Strings.Mass,
                categoryParameters,
                m_owner.GetMassByCalcMode
            );

            string categoryMarks = Resources.Strings.Requisites; //Атрибуты документов

            // Each choice is a flag combination paired with one label, taken from
            // GetLocalizedDesignationTypesVarians.
            m_typeDesignationProperty = new RfExclusiveLocalizedCollectionProperty<RfDistributionMarkFlags>(
                    "MarkNoteFlags",
                    Resources.Strings.Rf_TypeOfDesignation,
                    categoryMarks,
                    GetLocalizedDesignationTypesVarians(),
                    () => { return m_owner.MarkFlags; },
                    m_owner.SetMarkFlags
                );
            m_typeDesignationProperty.AddExtendedAttribute(ExAttributesProperties.Standalone);

            m_markNoteTypeProperty = new RfExclusiveLocalizedCollectionProperty<RfDistributionMarkType>(
                "MarkNoteType",
                Resources.Strings.NoteType,
                categoryMarks,
                GetLocalizedMarkNoteTypes(),
                () => { return m_owner.TypeOfMarkNote; },
                m_owner.SetMarkNoteType
            );

            m_useInSpecProp = new RfBoolProperty(
                "UseInSpec",
                Resources.Strings.IncludeInSpecification,
                categoryMarks,
                m_owner.GetUseInSpec,
                m_owner.SetUseInSpec
             );
            m_positionProp = new RfStringProperty(
                "prtpos",
                Resources.Strings.Position,
                categoryMarks,
                m_owner.GetPartPosition,
                m_owner.SetPartPosition
            );

            string category1 = Resources.Strings.CalculationParameters; //Расчетные параметры
            // Uses the same localized calculation modes as RfBarProperties; the key rfCalcMode is
            // the name it is found under.
            m_considerProperty = new RfExclusiveLocalizedCollectionProperty<RfCalculationMode>(
                   "rfCalcMode",//не менять
                   Resources.Strings.Consider, //Учитывать
                   category1,
                   RfBarProperties.GetLocalizedCalculationModes(),
                   m_owner.GetCalcMode,
                   m_owner.SetCalcMode
               );
            m_considerProperty.AddExtendedAttribute(ExAttributesProperties.Standalone);




            // Fixed properties go in first, so they come before range and bar properties in the
            // dictionary's order.
            InitDynamicProperties();
            RebuildDiapasonsProperties();
            UpdateDependedProperties();
        }

        /// <summary>
        /// Makes the range properties match m_owner.Ranges. It first removes every name the old
        /// ranges contributed, then builds one DiapasonProperties per range and adds their
        /// properties. Removing first matters when the count shrinks: with three old ranges and two
        /// new ones, the keys DiapStep2, DiapStepsCount2 and so on of the third range would
        /// otherwise remain.
        /// </summary>
        internal void RebuildDiapasonsProperties()
        {
            foreach (RfDistributionPrfoperties.DiapasonProperties prof in m_listDiapasonsProperties)
            {
                foreach (McDynamicProperty property in prof.GetProperties())
                {
                    m_dicDynamicProperties.Remove(property.Name);
                }
            }
            m_listDiapasonsProperties.Clear();

            RfDistributionInstance.RfRange[] diaps = m_owner.Ranges;
            foreach(var rg in diaps)
            {
                var diapProp = new DiapasonProperties(rg);
                m_listDiapasonsProperties.Add(diapProp);
            }
            foreach (RfDistributionPrfoperties.DiapasonProperties prop in m_listDiapasonsProperties)
            {
                foreach (McDynamicProperty property in prop.GetProperties())
                {
                    m_dicDynamicProperties[property.Name] = property;
                }
            }
        }

        /// <summary>
        /// Does nothing without a source bar, or when the current bar properties already belong to
        /// a bar with the same ID. Otherwise it drops the previous bar's entries by name, builds
        /// new ones and adds them. When the source bar is null, entries from an earlier bar are
        /// left as they are.
        /// </summary>
        internal void TryRebuildBarProperties()
        {
            RfBarInstance bar = m_owner.SourceRfBar;
            if (bar == null)
                return;
            if (m_barProperties != null)
            {
                if (m_barProperties.m_barOwner.ID == bar.ID)
                    return;
                foreach (McDynamicProperty property in m_barProperties.GetProperties())
                {
                    m_dicDynamicProperties.Remove(property.Name);
                }
            }
            m_barProperties = new BarPropertiesInDistr(bar);
            foreach (McDynamicProperty prop in m_barProperties.GetProperties())
            {
                m_dicDynamicProperties[prop.Name] = prop;
            }
            // Added after the bar properties, so on its first addition it follows them in order;
            // later calls only set the same key again.
            AddProperty(m_considerProperty);
        }

        /// <summary>
        /// Recomputes which properties are shown from the owner's current state; runs in the
        /// constructor and on every GetProperties call.
        /// </summary>
        private void UpdateDependedProperties()
        {
            TryRebuildBarProperties();
            // Borders are shown only while the presentation is Schematic.
            m_showSchematicBordersProperty.SetBrowsable(m_owner.Presentation == RfPresentationMode.Schematic);

            // The note type is hidden while no designation is chosen, that is, while MarkFlags is
            // None.
            m_markNoteTypeProperty.SetBrowsable(!(m_owner.MarkFlags == RfDistributionMarkFlags.None));

            bool b2 = m_owner.IsTrajectoryLinearAndPerpendicular();
            // Dimensions are shown only for a linear, perpendicular trajectory viewed in Front
            // projection.
            m_showDimensionsProperty.SetBrowsable(b2 && (m_owner.Projection == RfProjectionView.Front));

            // Refreshed each time because Schematic availability depends on values that other
            // properties can change.
            m_presentationProperty.SetValuesDictionary(GetActualPresentationModes());

            RfBarInstance bar = m_owner.SourceRfBar;
            // Mass, specification use, position and calculation mode all need a source bar and are
            // hidden without one.
            bool b = !(bar == null);

            m_massProperty.SetBrowsable(b);
            m_useInSpecProp.SetBrowsable(b);
            m_positionProp.SetBrowsable(b);
            m_considerProperty.SetBrowsable(b);

            if (bar != null)
            {
                // For a LineSeg3d trajectory the bar may be in Section or Front projection; for
                // any other trajectory only Section qualifies; the Schematic presentation hides it
                // in both cases. Example: a bar in Front on a non-LineSeg3d trajectory gives b1
                // false and b21 false, so the property is hidden.
                bool b1 = (m_owner.TrajectoryCurve is LineSeg3d);
                bool b21 = (bar.Projection == RfProjectionView.Section);
                bool b22 = (bar.Projection == RfProjectionView.Front);
                bool b3 = (m_owner.Presentation == RfPresentationMode.Schematic);
                if (b1)
                {
                    m_projectionProperty.SetBrowsable((b21 || b22) && !b3);
                }
                else
                {
                    m_projectionProperty.SetBrowsable(b21 && !b3);
                }
            }
            else
            {
                m_projectionProperty.SetBrowsable(false);
            }

            if (m_barProperties != null)
            {
                // Bar properties refresh their own read-only state and value lists last, after
                // TryRebuildBarProperties has matched them to the current bar.
                m_barProperties.UpdateDependedProperties();
            }
        }

        /// <summary>
        /// Starts from the localized bar projections and drops Back and Section; Remove returns
        /// false without error if a view is already absent.
        /// </summary>
        private SortedDictionary<RfProjectionView, string> GetActualProjectionViews()
        {
            var dic = RfBarProperties.GetLocalizedProjectionViews();

            dic.Remove(RfProjectionView.Back);
            dic.Remove(RfProjectionView.Section);

            return dic;
        }

        /// <summary>
        /// Returns null, not an exception, for an index outside 0..Count-1; index 0 is the first
        /// range.
        /// </summary>
        public DiapasonProperties GetDiapasonProperties(int index)
        {
            if (index < 0 || index >= m_listDiapasonsProperties.Count)
                return null;
            return m_listDiapasonsProperties[index];
        }

        /// <summary>
        /// Null properties are skipped; a property whose Name is already present replaces the
        /// earlier entry.
        /// </summary>
        private void AddProperty(McDynamicProperty property)
        {
            if (property == null)
                return;
            m_dicDynamicProperties[property.Name] = property;
        }

        #region GetProperty(string name)

        /// <summary>
        /// Registers the fixed properties in display order, leaving out m_considerProperty, which
        /// TryRebuildBarProperties adds; calling it again only sets the same keys again.
        /// </summary>
        public void InitDynamicProperties()
        {
            AddProperty(m_startOffsetProperty);
            AddProperty(m_endOffsetProperty);
            AddProperty(m_diapasonsCountProperty);
            AddProperty(m_additionalStepProperty);
            AddProperty(m_verticalDisplProperty);
            AddProperty(m_rotateObjectsPerpProperty);
            AddProperty(m_presentationProperty);
            AddProperty(m_showDimensionsProperty);
            AddProperty(m_showSchematicBordersProperty);
            AddProperty(m_projectionProperty);
            AddProperty(m_countProperty);
            AddProperty(m_massProperty);
            AddProperty(m_typeDesignationProperty);
            AddProperty(m_markNoteTypeProperty);
            AddProperty(m_useInSpecProp);
            AddProperty(m_positionProp);
        }

        /// <summary>
        /// Refreshes bar properties and visibility before returning, so each call reflects the
        /// owner's current settings; range properties are refreshed only by
        /// RebuildDiapasonsProperties.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties()
        {
            UpdateDependedProperties();
            return m_dicDynamicProperties.Values;
        }

        /// <summary>
        /// Name and Info both yield a new Name property, and rfMarkValue a hidden mark property;
        /// these are built on each call and never stored. Any other name is looked up in the
        /// dictionary and gives null if absent.
        /// </summary>
        public McDynamicProperty GetProperty(string name)
        {
            switch (name)
            {
                case "Name": case "Info":
                    {
                        RfStringProperty prop1 = new RfStringProperty(
                            "Name",
                            Resources.Strings.StrName, //"Имя",
                            "",
                            m_owner.GetName
                            );
                        return prop1;
                    }
                case "rfMarkValue":
                    {
                        RfStringProperty prop2 = new RfStringProperty(
                            "rfMarkValue",
                            "Mark Name",
                            "",
                            m_owner.GetMarkName
                            );
                        prop2.SetBrowsable(false);
                        return prop2;
                    }

            }
            McDynamicProperty property;
            if (!m_dicDynamicProperties.TryGetValue(name, out property))
                return null;
            return property;
        }

        #endregion

        /// <summary>
        /// Full list of presentation modes, sorted by enum value; GetActualPresentationModes
        /// filters it for the current owner.
        /// </summary>
        public static SortedDictionary<RfPresentationMode, string> GetLocalizedPresentationModes()
        {
            return new SortedDictionary<RfPresentationMode, string>()
            {
                { RfPresentationMode.FullView, Resources.Strings.FullView },
                { RfPresentationMode.FiniteBars, Resources.Strings.FiniteBars },
                { RfPresentationMode.Schematic, Resources.Strings.PresentType_Schematic },
                { RfPresentationMode.SourceObject, Resources.Strings.SourceObject }
            };
        }

        /// <summary>
        /// Schematic is kept only when the trajectory is linear and perpendicular, the vertical
        /// displacement equals 0 under Util.FEQ, and the projection is Front; failing any one
        /// removes it. Example: a displacement of 5 removes Schematic even for a Front view of a
        /// linear trajectory.
        /// </summary>
        public SortedDictionary<RfPresentationMode, string> GetActualPresentationModes()
        {
            var dic = GetLocalizedPresentationModes();

            bool isAvailableSchematic = m_owner.IsTrajectoryLinearAndPerpendicular() &&
                                        Util.FEQ(m_owner.VerticalDisplacement, 0) &&
                                        m_owner.Projection == RfProjectionView.Front;

            if (!isAvailableSchematic)
                dic.Remove(RfPresentationMode.Schematic);

            return dic;
        }

        /// <summary>
        /// Ordered rather than sorted so the choices keep this listing order; each key is a flag
        /// combination whose label joins the matching words, so Position | Count | SecondLineStep
        /// reads as Position (Amount) / Step.
        /// </summary>
        public static OrderedDictionary<RfDistributionMarkFlags, string> GetLocalizedDesignationTypesVarians()
        {
            return new OrderedDictionary<RfDistributionMarkFlags, string>()
            {
                { RfDistributionMarkFlags.None, Resources.Strings.No },
                { RfDistributionMarkFlags.Position, Resources.Strings.Position },
                { RfDistributionMarkFlags.Position | RfDistributionMarkFlags.Count, string.Format("{0} ({1})", Resources.Strings.Position, Resources.Strings.Amount) },
                { RfDistributionMarkFlags.Position | RfDistributionMarkFlags.SecondLineStep, string.Format("{0} / {1}", Resources.Strings.Position, Resources.Strings.Step) },
                { RfDistributionMarkFlags.Position | RfDistributionMarkFlags.Count | RfDistributionMarkFlags.SecondLineStep, string.Format("{0} ({1}) / {2}", Resources.Strings.Position, Resources.Strings.Amount, Resources.Strings.Step) },
                                
                { RfDistributionMarkFlags.DiameterClass, Resources.Strings.Rf_DiameterClass },
                { RfDistributionMarkFlags.DiameterClass | RfDistributionMarkFlags.Count, string.Format("{0} ({1})", Resources.Strings.Rf_DiameterClass, Resources.Strings.Amount) },
                { RfDistributionMarkFlags.DiameterClass | RfDistributionMarkFlags.SecondLineStep, string.Format("{0} / {1}", Resources.Strings.Rf_DiameterClass, Resources.Strings.Step) },
                { RfDistributionMarkFlags.DiameterClass | RfDistributionMarkFlags.Count | RfDistributionMarkFlags.SecondLineStep, string.Format("{0} ({1}) / {2}", Resources.Strings.Rf_DiameterClass, Resources.Strings.Amount, Resources.Strings.Step) },
                                
                { RfDistributionMarkFlags.DiameterClass | RfDistributionMarkFlags.Length, Resources.Strings.Rf_DiameterClassLength },
                { RfDistributionMarkFlags.DiameterClass | RfDistributionMarkFlags.Length | RfDistributionMarkFlags.SecondLineStep, string.Format("{0}, {1} / {2}", Resources.Strings.Rf_DiameterClass, Resources.Strings.Length, Resources.Strings.Step) },
            };
        }

        public static SortedDictionary<RfDistributionMarkType, string> GetLocalizedMarkNoteTypes()
        {
            return new SortedDictionary<RfDistributionMarkType, string>()
            {
                { RfDistributionMarkType.Common, Resources.Strings.CommonNote },
                { RfDistributionMarkType.Comb, Resources.Strings.CombNote },
                { RfDistributionMarkType.Chain, Resources.Strings.ChainNote }
            };
        }


        #region Nested Types

        /// <summary>
        /// Properties for one range. Keys carry the zero-based range index, while labels and
        /// category carry the one-based number: range index 1 gives key DiapStep1, a Step label
        /// ending in 2 and the category Diapason 2.
        /// </summary>
        public class DiapasonProperties
        {
            public readonly RfDistributionInstance.RfRange m_diapOwner;

            public readonly RfDoubleProperty m_stepLngProp; //Шаг
            public readonly RfIntProperty m_stepsCountProp; //Число шагов
            public readonly RfDoubleProperty m_marginProp; //Отступ
            public readonly RfStringProperty m_markNoteString1Property; //Марка1
            public readonly RfStringProperty m_markNoteString2Property; //Марка2

            public DiapasonProperties(RfDistributionInstance.RfRange diap)
            {
                m_diapOwner = diap;

                var diapFillInd = diap.Index;
                var diapNo = diapFillInd + 1;

                var catDiapName = $"{Resources.Strings.Diapason} {diapNo}";

                var prefix = $"Diap";
                m_stepLngProp = new RfDoubleProperty(
                        $"{prefix}Step{diapFillInd}",
                        $"{Resources.Strings.Step} {diapNo}", //Шаг 1 
                        catDiapName, //Диапазон 1
                        () => { return diap.StepLength; },
                        diap.SetStepLength
                    );

                m_stepsCountProp = new RfIntProperty(
                        $"{prefix}StepsCount{diapFillInd}",
                        $"{Resources.Strings.StepsCount} {diapNo}",
                        catDiapName,
                        () => { return diap.StepsCount; },
                        diap.SetStepsCount
                    );

                // The first range gets no margin property; only ranges from index 1 on have one.
                if (diapFillInd > 0)
                {
                    m_marginProp = new RfDoubleProperty(
                        $"{prefix}Margin{diapFillInd}",
                        $"{Resources.Strings.Margin} {diapNo}",
                        catDiapName,
                        () => { return diap.Margin; },
                        diap.SetMargin
                    );
                }
                else
                {
                    m_marginProp = null;
                }

                // Both mark strings have only a getter and are hidden, yet they are still
                // registered, so GetProperty can return them by name.
                m_markNoteString1Property = new RfStringProperty(
                        $"{prefix}MNStr1{diapFillInd}",
                        $"Mark Str1{diapNo}",
                        catDiapName,
                        diap.GetMarkName1
                    );
                m_markNoteString1Property.SetBrowsable(false);

                m_markNoteString2Property = new RfStringProperty(
                        $"{prefix}MNStr2{diapFillInd}",
                        $"Mark Str2{diapNo}",
                        catDiapName,
                        diap.GetMarkName2
                    );
                m_markNoteString2Property.SetBrowsable(false);
            }

            /// <summary>
            /// Returns four or five properties depending on whether a margin exists;
            /// RebuildDiapasonsProperties uses these same names to remove the range's entries.
            /// </summary>
            internal List<McDynamicProperty> GetProperties()
            {
                List<McDynamicProperty> properties = new List<McDynamicProperty>();

                properties.Add(m_stepLngProp);
                properties.Add(m_stepsCountProp);
                if (m_marginProp != null)
                    properties.Add(m_marginProp);
                properties.Add(m_markNoteString1Property);
                properties.Add(m_markNoteString2Property);
                return properties;
            }
        }

        /// <summary>
        /// Bar-level properties shown inside the distribution; each getter and setter goes straight
        /// to the source bar.
        /// </summary>
        public class BarPropertiesInDistr
        {
            public readonly RfBarInstance m_barOwner;

            public readonly RfExclusiveCollectionProperty<double> m_diameterProperty;
            public readonly RfExclusiveCollectionProperty<string> m_classProperty;
            public readonly RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType> m_viewProperty;
            public readonly RfDoubleProperty m_lengthProperty;
            public readonly RfDoubleProperty m_specLengthProperty;

            public BarPropertiesInDistr(RfBarInstance owner)
            {
                m_barOwner = owner;

                string category = Resources.Strings.ReinforcingBar; //Стержень Арматуры

                // The list of allowed values starts null and is filled by UpdateDependedProperties
                // only when the bar's standard is found.
                m_diameterProperty = new RfExclusiveCollectionProperty<double>(
                        "BarDiameter",
                        Resources.Strings.Diameter,
                        category,
                        null,
                        () => { return owner.Diameter; },
                        owner.SetDiameterByGost
                    );
                m_diameterProperty.AddExtendedAttribute(ExAttributesProperties.Standalone);

                m_classProperty = new RfExclusiveCollectionProperty<string>(
                        "BarClass",
                        Resources.Strings.Class,
                        category,
                        null,
                        () => { return owner.StandardClass; },
                        owner.SetStandardClass
                    );
                m_classProperty.AddExtendedAttribute(ExAttributesProperties.Standalone);


                m_viewProperty = new RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType>(
                        "BarView",
                        Resources.Strings.View,
                        category,
                        RfBarProperties.GetLocalizedViewTypes(),
                        () => { return owner.View; },
                        owner.SetView
                     );

                m_lengthProperty = new RfDoubleProperty(
                       "BarLength",
                       Resources.Strings.Length,
                       category,
                       owner.GetLength,
                       owner.SetLength
                   );
                m_lengthProperty.AddExtendedAttribute(ExAttributesProperties.Standalone);

                m_specLengthProperty = new RfDoubleProperty(
                        "rfSpecLng",
                        Resources.Strings.ObjPropLenInBOM,
                        category,
                        owner.GetSpecCalcLength,
                        owner.SetSpecLength
                    );
                // Removing ReadOnly leaves the specification length editable even though its
                // getter returns the calculated length.
                m_specLengthProperty.RemoveExtendedAttribute(ExAttributesProperties.ReadOnly);

                UpdateDependedProperties();
            }

            /// <summary>
            /// Length is editable only when the bar reports it settable. The class and diameter
            /// lists are set only when the bar's standard is found and contains the current class;
            /// otherwise the previous lists stay. Diameters are taken for the current class, so
            /// changing the class changes that list on the next refresh.
            /// </summary>
            internal void UpdateDependedProperties()
            {
                m_lengthProperty.SetReadOnly(!m_barOwner.IsLengthSettable);

                RfBarGost gost;
                if (RfBarGost.TryGetGost(m_barOwner.Standard, out gost) && gost != null && gost.ContainsGostClass(m_barOwner.StandardClass))
                {
                    m_classProperty.SetValuesList(gost.GostClasses);
                    m_diameterProperty.SetValuesList(gost.GetSortedDiameters(m_barOwner.StandardClass));
                }

                RfMetaBar metaBar = m_barOwner.RfMetaObj;
                if (!(metaBar == null))
                {
                    // In running-meters mode the label becomes the base text followed by a comma,
                    // a space and the Rf_MP string; otherwise the base text alone.
                    string tail = (metaBar.CalcMode == RfCalculationMode.ByRunningMeters) ? (", " + Resources.Strings.Rf_MP) : "";
                    m_specLengthProperty.SetDisplayName(Resources.Strings.ObjPropLenInBOM + tail);
                }
            }

            internal List<McDynamicProperty> GetProperties()
            {
                return new List<McDynamicProperty>()
                {
                    m_diameterProperty,
                    m_classProperty,
                    m_viewProperty,
                    m_lengthProperty,
                    m_specLengthProperty
                };
            }
        }

        #endregion Nested Types
    }
}
