/*
 * Backs the edit dialog for one or more plate instances. CreateProperties wraps the shared object
 * array m_objects in multi-object properties keyed by names such as plateView or plateMass, and it
 * exposes each one through a view-model that the window binds to. Setting a view type, contour
 * type, width, thickness, position or assortment runs a handler that refreshes the dependent
 * wrappers and raises notifications in a fixed order. The position combo box is rebuilt by
 * Update_Positions from the meta plates in each plate's host group, or in the project's working
 * group when a plate has none. Section-expansion and insert-mode flags go to and from a registry
 * store, and the lower-left toolbar commands hide the dialog while a contour or hole edit runs on
 * the single edited plate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

using Pelvira;
using McKM.UI.Interfaces;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.Symbols;
using McKM.UI.Models;
using McKM.UI.Converters;
using Renlelia.Settings;
using System.Collections.ObjectModel;
using Pelvira.Wpf.ViewModels.Commands;
using McKM.UI.Views;
using Pelvira.Graphics;
using System.Windows;

using McKM;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Представляет модель представления для плиты
    /// </summary>
    public partial class PlateEditDialog_ViewModel : StdPartsContentEdit_ViewModel, IPositionsCollectionSource, ICuttingsVMSupport
    {

        /// <summary>
        /// Уникальный идентификатор объекта для записи в MC-файл
        /// </summary>
        public const long sPlate_GOST_14918_80 = 5760438453484717746L;

        #region Класс констант и строковых ресурсов

        /// <summary>
        /// Root key passed to KmDialogsUtils.GetRegStorage. Both WritePropertiesToRegistry and
        /// ReadPropertiesFromRegistry reach the store through _GetRegStorage, so both use this one
        /// key.
        /// </summary>
        public const string StringRegistryRootKey = "PlateEditDialog_ViewModel";

        #endregion Класс констант и строковых ресурсов

        #region Поля

        // Графика ЗУИ для выделения дбавленных вырезов
        private McTransientGraphics m_TransientGraphics = null;

        // Таблица преобразования объектов из ID во viewModel для вырезов (на всякий случай. вдруг множество плит, например)
        private Dictionary<McObjectId, CuttingsKMObjectViewModel> m_IDToViewModelDict = null;
        // Собрание виртуальных объектов (на котором и построено дерево просмотра)
        private System.Collections.ObjectModel.ObservableCollection<CuttingsKMObjectViewModel> m_KMObjectColl = null;
        // КоллекцияView для m_KMObjectColl
        private ListCollectionView m_KMObjectCollView = null;


        // Свойство, говорящее, что нужно отображать только выбранные свойства метаобъектов
        private bool m_bDisplayOnlyMetaObjectProperties = false;


        // Метамеобъект для отображения его свойств как новое положение (до сборки)
        private KmMetaPlate m_NewPositionMetaPlate = null;

        /// <summary>
        /// Raw multi-object properties, each spanning every edited object under one property name.
        /// CreateProperties assigns them only when there is at least one object, and it wraps most
        /// of them in the public view-model properties below. The view-type setters and the
        /// Get...Value helpers read these fields directly rather than going through the wrappers.
        /// </summary>
        private KmMultiObjectsProperty m_AlignmentProperty;
        /// <summary>
        /// Length and width have dedicated property types. The view-type and contour-type setters
        /// call TryToSetValue, Clear_InitialLengthIsSet and Clear_InitialWidthIsSet on them during
        /// initial edit.
        /// </summary>
        private KmMultiPlates_LengthProperty m_Length_Property;
        private KmMultiPlates_WidthProperty m_Width_Property;
        private KmMultiObjectsProperty m_Thickness_Property;
        /// <summary>
        /// Passed to each of the five per-orientation flag properties when CreateProperties builds
        /// them over m_ViewType_Property.
        /// </summary>
        private PlateViewType_Converter m_ViewType_Converter;
        private KmMultiObjectsProperty m_ViewType_Property;
        /// <summary>
        /// Per-orientation flags built over the single m_ViewType_Property, one each for Left,
        /// Right, Front, Top and Bottom. The Is_..._ViewType properties read and write their Value,
        /// and they fall back to false while these fields are unset.
        /// </summary>
        private KmMultiObjects_EnumProperty m_LeftViewType_Property;
        private KmMultiObjects_EnumProperty m_RightViewType_Property;
        private KmMultiObjects_EnumProperty m_FrontViewType_Property;
        private KmMultiObjects_EnumProperty m_TopViewType_Property;
        private KmMultiObjects_EnumProperty m_BotViewType_Property;
        private KmMultiObjectsProperty m_ContourType_Property;
        /// <summary>
        /// Contour flags built over m_ContourType_Property. Each one is keyed by the string that
        /// KmPlate.PlateCntTypeToString gives for Rect, Custom and Curved, not by the enum value
        /// itself.
        /// </summary>
        private KmMultiObjects_EnumProperty m_RectCntrType_Property;
        private KmMultiObjects_EnumProperty m_CustomCntrType_Property;
        private KmMultiObjects_EnumProperty m_CurvedCntrType_Property;
        private KmMultiObjectsProperty m_MainCentralAxes_Property;

        /// <summary>
        /// Marking and specification properties. A change to the note type refreshes the
        /// content-type wrapper through On_MarkNoteType_Changed.
        /// </summary>
        private KmMultiObjectsProperty m_MarkNoteType_Property;
        private KmMultiObjectsProperty m_MarkContentType_Property;
        private KmMultiObjectsProperty m_IncludeInSpec_Property;

        /// <summary>
        /// Designation, name and mass are refreshed after width, thickness, position or assortment
        /// changes, so they show values that the plates recompute rather than values entered here.
        /// </summary>
        private KmMultiObjectsProperty m_Designation_Property;
        private KmMultiObjectsProperty m_Denomination_Property;
        private KmMultiObjectsProperty m_Mass_Property;

        /// <summary>
        /// Built by CreatePositionProperty, either over the edited objects or over the first
        /// plate's meta plate alone, depending on DisplayOnlyMetaObjectProperties.
        /// </summary>
        private KmMultiObjectsProperty m_PartPosition_Property;

        /// <summary>
        /// Object-type property. Its change handler rebuilds the position list, because the meta
        /// plates offered there are filtered by each plate's ObjTypeID.
        /// </summary>
        private KmMultiObjectsProperty m_ObjectType_Property;

        // Коллекция объектов для ComboBox позиции
        private ObservableCollection<PositionComboboxItemViewModel> m_Positions = null;
        // Коллекциия объетов ListCollectionView для сортировки их
        // по именам (назовем их так)
        private ListCollectionView m_Positions_View = null;


        //////////////////////////////////////////////////////////////////////
        #region Поля привязки чекбоксов разворачивания секций (всякие там геометрия, маркировка, расчёт, ед. изм... и т.п.)

        private bool m_IsProfileSectionExpanded = false;
        /// <summary>
        /// These flags back the section expander bindings. WritePropertiesToRegistry saves all of
        /// them except the cuttings one, and ReadPropertiesFromRegistry restores the same set.
        /// </summary>
        private bool m_IsAxisOffsetSectionExpanded = false;
        private bool m_IsGeometrySectionExpanded = false;
        private bool m_IsMarkingSectionExpanded = false;
        private bool m_IsStatementSectionExpanded = false;
        private bool m_IsCuttingsSectionExpanded = false;

        #endregion Привязка чекбоксов разворачивания секций (всякие там геометрия, маркировка, расчёт, ед. изм... и т.п.)
        //////////////////////////////////////////////////////////////////////

        //////////////////////////////////////////////////////////////////////
        #region Поля с чекбоксами для ЦИКЛИЧЕСКОЙ и НЕСЛОЖНОЙ вставок
        private bool m_IsLoopInsert = false;
        /// <summary>
        /// The two insert modes exclude each other through their property setters. They are saved
        /// and restored only when a single object is being inserted for the first time.
        /// </summary>
        private bool m_MultipleInsert = false;
        #endregion Поля с чекбоксами для ЦИКЛИЧЕСКОЙ и НЕСЛОЖНОЙ вставок
        //////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Указатель, отражающий наличие в редактируемых объектах дуговых секций на продольной кромке
        /// </summary>
        private bool m_bShowCurvedContour = false;

        // Команды редактирования типов объектов
        private List<ICommand> m_EditObjectTypes_CommandsList;
        // Свойства объекта, значения которых необходимо кешировать
        private List<string> m_ParamObjRef_ValsToCache;
        #endregion Поля
        //////////////////////////////////////////////////////////////////////

        //////////////////////////////////////////////////////////////////////
        #region Конструктор

        /// <summary>
        /// Конструктор для плиты
        /// </summary>
        /// <param name="plates"></param>
        public PlateEditDialog_ViewModel(KmPlateInstance[] plates) : this(plates, null, false)
        {
        }


        /// <summary>
        /// Wraps a single plate in a one-element array and forwards the meta plate and the
        /// initial-edit flag. The array constructor above forwards a null meta plate and false
        /// instead.
        /// </summary>
        public PlateEditDialog_ViewModel(KmPlateInstance plate, KmMetaPlate newPositionMetaPlate, bool bIsInitialEdit)
          : this(new KmPlateInstance[] { plate }, newPositionMetaPlate, bIsInitialEdit)
        {
        }

        #endregion Конструктор
        //////////////////////////////////////////////////////////////////////

        #region Методы и свойства
        /// <summary>
        /// Перегенерированная графика для выделения
        /// </summary>
        public McTransientGraphics TransientGraphics
        {
            get { return m_TransientGraphics; }
        }

        /// <summary>
        /// Коллекция объектов "фиктивных" для предоставления в View
        /// </summary>
        public ListCollectionView KMObjectCollView
        {
            get { return m_KMObjectCollView; }
        }

        /// <summary>
        /// Отсутствует ли совсем вырезы у объектов
        /// </summary>
        public bool NoObjectsWithCuttings
        {
            // Reads the count of object nodes in the cuttings collection. It becomes true once
            // DeleteAllCuttings empties the collection. Methods that change the collection raise
            // this notification themselves, because nothing else signals it.
            get { return (m_KMObjectColl.Count == 0); }
        }

        /// <summary>
        /// Свойство, определяющее, что показывать: только вырезы или только выбранные метаегометрические свойства
        /// (в последнем случае - при редактировании нового объекта)
        /// </summary>
        public bool DisplayOnlyMetaObjectProperties
        {
            get { return m_bDisplayOnlyMetaObjectProperties; }
            set
            {
                if (value != m_bDisplayOnlyMetaObjectProperties)
                {
                    // Switching mode rebuilds the position property, because
                    // CreatePositionProperty picks its source from this flag. It also rebuilds the
                    // toolbar, which leaves out the contour commands in meta-object mode. Both
                    // steps run before the notification, so bindings that react to it already see
                    // the new objects.
                    m_bDisplayOnlyMetaObjectProperties = value;

                    // Пересоздать новое свойство "позиция"
                    CreatePositionProperty(m_objects);

                    // Пересоздать команды для кнопок
                    CreateCommandsForLeftBottomToolbar();


                    NotifyPropertyChanged(() => DisplayOnlyMetaObjectProperties);
                }
            }
        }

        /// <summary>
        /// Первая плита из списка
        /// </summary>
        public KmPlateInstance FirstPlate
        {
            get
            {
                var plate = null as KmPlateInstance;
                // Returns null when the list is null or empty, and also when its first entry is
                // not a KmPlateInstance; later entries are never examined.
                if (m_objects != null && m_objects.Count() > 0)
                    plate = m_objects[0] as KmPlateInstance;
                return plate;
            }
        }

        #region Свойства редактируемых объектов


        /// <summary>
        /// Raw alignment property. The bound view-model is AlignmentProperty_VM, which
        /// Notify_ContourTypeChanged refreshes and re-raises after each contour change.
        /// </summary>
        public KmMultiObjectsProperty AlignmentProperty
        {
            get { return m_AlignmentProperty; }
        }
        public KmPlate_Alignment_PropertyViewModel AlignmentProperty_VM
        {
            get;
            protected set;
        }

        /// <summary>
        /// Length wrapper whose change handler is On_Length_Changed. Both view-type and
        /// contour-type changes call its Update, because which dimension applies depends on them.
        /// </summary>
        public KmPlate_Dimension_PropertyViewModel LengthProperty
        {
            get;
            protected set;
        }

        /// <summary>
        /// Width wrapper whose change handler On_Width_Changed also re-reads the assortment string,
        /// so editing the width can change the assortment shown.
        /// </summary>
        public KmPlate_Dimension_PropertyViewModel WidthProperty
        {
            get;
            protected set;
        }

        public KmMultiObjectsPropertyViewModel ThicknessProperty
        {
            get; protected set;
        }

        public KmMultiObjectsPropertyViewModel ViewTypeProperty
        {
            get; protected set;
        }

        // Вид плиты
        public bool Is_Left_ViewType
        {
            // Reads false while the flag property is unset, which happens when CreateProperties
            // was given no objects. The setter below still raises all the view notifications in
            // that case.
            get { return m_LeftViewType_Property != null ? m_LeftViewType_Property.Value : false; }
            set
            {
                if (m_LeftViewType_Property != null)
                {
                    m_LeftViewType_Property.Value = value;

                    // Хак: если окно свойств инициируется после вставки, но до отработки команд 
                    // (ConvertToBorder/ConvertToFlato), а тип View у вставляемого объекта "Вид сбоку", 
                    // необходимо сбросить ошибку (- мы ее устранили преобразованием, которое вызывается 
                    // из команд выше), иначе на этапе выполнения метода SetValue() будет исключение, 
                    // сообщающее о том, что Длина < 0
                    if (IsInitialEdit && m_LeftViewType_Property.Value)
                    {
                        var plate = _GetFirstPlate();
                        if (plate != null && m_Length_Property != null)
                            m_Length_Property.TryToSetValue(plate.Length);
                    }
                }

                // Уведомляем об изменении вида
                NotifyChanged_ViewTypes();
            }
        }
        /// <summary>
        /// Mirrors the left-view setter: during initial edit, selecting the right view pushes the
        /// first plate's stored length back into m_Length_Property before the notifications run.
        /// </summary>
        public bool Is_Right_ViewType
        {
            get { return m_RightViewType_Property != null ? m_RightViewType_Property.Value : false; }
            set
            {
                if (m_RightViewType_Property != null)
                {
                    m_RightViewType_Property.Value = value;

                    // Хак: если окно свойств инициируется после вставки, но до отработки команд 
                    // (ConvertToBorder/ConvertToFlato), а тип View у вставляемого объекта "Вид сбоку", 
                    // необходимо сбросить ошибку (- мы ее устранили преобразованием, которое вызывается 
                    // из команд выше), иначе на этапе выполнения метода SetValue() будет исключение, 
                    // сообщающее о том, что Длина < 0
                    if (IsInitialEdit && m_RightViewType_Property.Value)
                    {
                        var plate = _GetFirstPlate();
                        if (plate != null && m_Length_Property != null)
                            m_Length_Property.TryToSetValue(plate.Length);
                    }
                }

                // Уведомляем об изменении вида
                NotifyChanged_ViewTypes();
            }
        }
        public bool Is_Front_ViewType
        {
            // Unlike the side and plan views, selecting the front view re-applies neither the
            // length nor the width. It only stores the value and raises the shared view
            // notifications.
            get { return m_FrontViewType_Property != null ? m_FrontViewType_Property.Value : false; }
            set { if (m_FrontViewType_Property != null) m_FrontViewType_Property.Value = value;
                // Уведомляем об изменении вида
                NotifyChanged_ViewTypes();
            }
        }
        /// <summary>
        /// Plan-view counterpart of the side-view setters. During initial edit, selecting top
        /// re-applies the first plate's width rather than its length.
        /// </summary>
        public bool Is_Top_ViewType
        {
            get { return m_TopViewType_Property != null ? m_TopViewType_Property.Value : false; }
            set
            {
                if (m_TopViewType_Property != null)
                {
                    m_TopViewType_Property.Value = value;

                    // Хак: если окно свойств инициируется после вставки, но до отработки команд 
                    // (ConvertToBorder/ConvertToFlato), а тип View у вставляемого объекта "Вид сверху", 
                    // необходимо сбросить ошибку (- мы ее устранили преобразованием, которое вызывается 
                    // из команд выше), иначе на этапе выполнения метода SetValue() будет исключение, 
                    // сообщающее о том, что Ширина < 0
                    if (IsInitialEdit && m_TopViewType_Property.Value)
                    {
                        var plate = _GetFirstPlate();
                        if (plate != null && m_Width_Property != null)
                            m_Width_Property.TryToSetValue(plate.Width);
                    }
                }

                // Уведомляем об изменении вида
                NotifyChanged_ViewTypes();
            }
        }
        /// <summary>
        /// Same as the top-view setter, applied to the bottom orientation. During initial edit it
        /// re-applies the first plate's width when its flag reads true.
        /// </summary>
        public bool Is_Bot_ViewType
        {
            get { return m_BotViewType_Property != null ? m_BotViewType_Property.Value : false; }
            set
            {
                if (m_BotViewType_Property != null)
                {
                    m_BotViewType_Property.Value = value;

                    // Хак: если окно свойств инициируется после вставки, но до отработки команд 
                    // (ConvertToBorder/ConvertToFlato), а тип View у вставляемого объекта "Вид снизу", 
                    // необходимо сбросить ошибку (- мы ее устранили преобразованием, которое вызывается 
                    // из команд выше), иначе на этапе выполнения метода SetValue() будет исключение, 
                    // сообщающее о том, что Ширина < 0
                    if (IsInitialEdit && m_BotViewType_Property.Value)
                    {
                        var plate = _GetFirstPlate();
                        if (plate != null && m_Width_Property != null)
                            m_Width_Property.TryToSetValue(plate.Width);
                    }
                }

                // Уведомляем об изменении вида
                NotifyChanged_ViewTypes();
            }
        }

        /// <summary>
        /// Summary label for the chosen orientation, raised by NotifyChanged_ViewTypes after every
        /// change to a view flag.
        /// </summary>
        public string Selected_ViewType
        {
            get
            {
                // When the view property is unset or the edited objects disagree on orientation,
                // the label is the different-values string. The branches below run only when every
                // object shares one orientation.
                if (m_ViewType_Property != null && !m_ViewType_Property.AreValuesDifferent)
                {
                    // Top and bottom views fall through to the rectangular label; the left and
                    // right views share the side-view label and the front view has its own label.
                    if (Is_Left_ViewType || Is_Right_ViewType)
                        return Resources.Strings.SideView;
                    else if (Is_Front_ViewType)
                        return Resources.Strings.ArbitraryContour;
                    else
                        return Resources.Strings.Rectangular;
                }
                else
                {
                    return Resources.Strings.DifferentValues;
                }
            }
        }


        /// <summary>
        /// Wrapper over plateCntTyp. The three Is_..._Contour flags below read and write the same
        /// underlying property through their own enum properties.
        /// </summary>
        public KmMultiObjectsPropertyViewModel ContourTypeProperty
        {
            get; protected set;
        }

        // Типы контура
        public bool Is_Rect_Contour
        {
            // Unlike the custom and curved setters, selecting the rectangular contour changes no
            // view type and resets no dimension state. It only stores the value and raises the
            // contour notifications.
            get { return m_RectCntrType_Property != null ? m_RectCntrType_Property.Value : false; }
            set
            {
                if (m_RectCntrType_Property != null)
                    m_RectCntrType_Property.Value = value;

                // Уведомляем об изменении вида
                Notify_ContourTypeChanged();
            }
        }
        /// <summary>
        /// Selecting the custom contour during initial edit also switches the view to front and
        /// clears the initial-dimension markers on both length and width.
        /// </summary>
        public bool Is_Custom_Contour
        {
            get { return m_CustomCntrType_Property != null ? m_CustomCntrType_Property.Value : false; }
            set
            {
                if (m_CustomCntrType_Property != null)
                {
                    m_CustomCntrType_Property.Value = value;

                    // Опция произвольной формы предполагает, что вставляется "ВИД 
                    // СПЕРЕДИ", поэтому сбрасываем признак "множества значений" 
                    // для формируемого итогового свойства

                    // ПРИМЕЧАНИЕ: это необходимо, т.к. у нас могут быть объекты с разными типами длин/ширин при 
                    // одновременном выборе значения в формы вставки "ВИД СЛЕВА" (m_Length_Property) или "ВИД СВЕРХУ" (m_Width_Property),
                    // но в формате вставки, в таких случаях не передается в команду вставки значений длины/ширины - передается лишь
                    // признак, что значение брать не нужно

                    if (IsInitialEdit && m_CustomCntrType_Property.Value)
                    {
                        // Assigned through the property setter, so the view-type notifications and
                        // the toolbar CanExecute refresh run here, before
                        // Notify_ContourTypeChanged at the end of this setter.
                        Is_Front_ViewType = true;

                        // Сбрасываем признак "Значения в разных объектах различны" для Длины и Ширины
                        // (необходимо, т.к. потом спутанный признак видимо сказывается при вставке объекта, например,
                        // имеющего разной длины/ширины в плане т.п.
                        if (m_Length_Property != null)
                            m_Length_Property.Clear_InitialLengthIsSet();
                        if (m_Width_Property != null)
                            m_Width_Property.Clear_InitialWidthIsSet();

                    }
                }

                // Уведомляем об изменении типа в целом
                Notify_ContourTypeChanged();
            }
        }
        /// <summary>
        /// Selecting the curved contour during initial edit switches the view to top and clears
        /// only the length marker; the width is left as is.
        /// </summary>
        public bool Is_Curved_Contour
        {
            get { return m_CurvedCntrType_Property != null ? m_CurvedCntrType_Property.Value : false; }
            set
            {
                if (m_CurvedCntrType_Property != null)
                {
                    m_CurvedCntrType_Property.Value = value;

                    // Опция дуги предполагает, что вставляется "ВИД СВЕРХУ", поэтому сбрасываем признак "множества значений" 
                    // для формируемого итогового свойства

                    // ПРИМЕЧАНИЕ: это необходимо, т.к. у нас могут быть объекты с разными типами длин при одновременном выборе
                    // значения в формы вставки "ВИД СВЕРХУ" (m_Width_Property), но в формате вставки, в таких случаях не передается
                    // в команду вставки значения длины - передается лишь признак, что значение брать не нужно

                    if (IsInitialEdit && m_CurvedCntrType_Property.Value)
                    {
                        // Goes through the top-view setter, which during initial edit can also
                        // re-apply the first plate's width to m_Width_Property before the length
                        // marker is cleared below.
                        Is_Top_ViewType = true;

                        // Сбрасываем признак "Значения в разных объектах различны" для Длины
                        // (необходимо, т.к. потом спутанный признак видимо сказывается при вставке объекта, например,
                        // имеющего разной длины в плане т.п.
                        if (m_Length_Property != null)
                            m_Length_Property.Clear_InitialLengthIsSet();

                    }
                }

                // Уведомляем об изменении типа в целом
                Notify_ContourTypeChanged();
            }
        }

        /// <summary>
        /// Principal central axes wrapper. It is built with false instead of a string, and both
        /// notification helpers call Update(true) on it.
        /// </summary>
        public KmMultiObjectsPropertyViewModel MainCentralAxes_Property
        {
            get; protected set;
        }

        public KmMultiObjectsPropertyViewModel MarkNoteTypeProperty
        {
            get; protected set;
        }

        public KmMultiObjectsPropertyViewModel MarkContentTypeProperty
        {
            get; protected set;
        }

        public KmMultiObjectsPropertyViewModel IncludeInSpecProperty
        {
            get; protected set;
        }

        public KmMultiObjectsPropertyViewModel DesignationProperty
        {
            get; protected set;
        }

        public KmMultiObjectsPropertyViewModel DenominationProperty
        {
            get; protected set;
        }

        public KmMultiObjectsPropertyViewModel MassProperty
        {
            get; protected set;
        }

        /// <summary>
        /// Typed as the base view-model, because CreatePositionProperty assigns either a plain
        /// KmMultiObjectsPropertyViewModel or a Position_PropertyViewModel depending on the display
        /// mode.
        /// </summary>
        public KmMultiObjectsPropertyBaseViewModel PositionProperty
        {
            get; protected set;
        }

        /// <summary>
        /// Object-type wrapper. It is refreshed and re-raised after assortment changes, so that the
        /// window rebuilds; its change handler rebuilds the position list.
        /// </summary>
        public KmMultiObjectsPropertyViewModel ObjectTypeProperty
        {
            get; protected set;
        }

        #endregion Свойства редактируемых объектов


        /// <summary>
        /// Свойство, указывающее, отображать ли в окне поле "Материал" (нет для листа по ГОСТ 14918-80)
        /// </summary>
        public bool ShowMaterial
        {
            get
            {
                // Hides the material field only when every edited object shares one assortment
                // whose ElementID equals sPlate_GOST_14918_80. Mixed assortments, a missing
                // content property or a null value all keep the field visible. On_Content_Changed
                // raises this property's notification.
                if (ContentProperty != null && !ContentProperty.IsValuesDifferent && ContentProperty.Value != null && ContentProperty.Value.ElementID == sPlate_GOST_14918_80)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Коллекция объектов для ComboBox позиции
        /// </summary>
        public ObservableCollection<PositionComboboxItemViewModel> Positions { get { return m_Positions; } }

        /// <summary>
        /// Коллекция объетов ListCollectionView для сортировки их по именам (назовем их так)
        /// </summary>
        public ListCollectionView Positions_View { get { return m_Positions_View; } }

        #region Свойства привязки чекбоксов разворачивания секций (всякие там геометрия, маркировка, расчёт, ед. изм... и т.п.)

        public bool IsProfileSectionExpanded
        {
            get { return m_IsProfileSectionExpanded; }
            // Notifies only when the value changes, so restoring a saved value that equals the
            // current one raises no event.
            set
            {
                if (value != m_IsProfileSectionExpanded)
                {
                    m_IsProfileSectionExpanded = value;
                    NotifyPropertyChanged(() => IsProfileSectionExpanded);
                }
            }
        }

        public bool IsAxisOffsetSectionExpanded
        {
            get { return m_IsAxisOffsetSectionExpanded; }
            set
            {
                if (value != m_IsAxisOffsetSectionExpanded)
                {
                    m_IsAxisOffsetSectionExpanded = value;
                    NotifyPropertyChanged(() => IsAxisOffsetSectionExpanded);
                }
            }
        }

        public bool IsGeometrySectionExpanded
        {
            get { return m_IsGeometrySectionExpanded; }
            set
            {
                if (value != m_IsGeometrySectionExpanded)
                {
                    m_IsGeometrySectionExpanded = value;
                    NotifyPropertyChanged(() => IsGeometrySectionExpanded);
                }
            }
        }

        public bool IsMarkingSectionExpanded
        {
            get { return m_IsMarkingSectionExpanded; }
            set
            {
                if (value != m_IsMarkingSectionExpanded)
                {
                    m_IsMarkingSectionExpanded = value;
                    NotifyPropertyChanged(() => IsMarkingSectionExpanded);
                }
            }
        }

        public bool IsStatementSectionExpanded
        {
            get { return m_IsStatementSectionExpanded; }
            set
            {
                if (value != m_IsStatementSectionExpanded)
                {
                    m_IsStatementSectionExpanded = value;
                    NotifyPropertyChanged(() => IsStatementSectionExpanded);
                }
            }
        }

        public bool IsCuttingsSectionExpanded
        {
            get { return m_IsCuttingsSectionExpanded; }
            set
            {
                if (value != m_IsCuttingsSectionExpanded)
                {
                    m_IsCuttingsSectionExpanded = value;
                    NotifyPropertyChanged(() => IsCuttingsSectionExpanded);
                }
            }
        }

        #endregion Привязка чекбоксов разворачивания секций (всякие там геометрия, маркировка, расчёт, ед. изм... и т.п.)

        //////////////////////////////////////////////////////////////////////
        #region Привязка чекбоксов для ЦИКЛИЧЕСКОЙ и НЕСЛОЖНОЙ вставок

        public bool IsLoopInsert
        {
            get { return m_IsLoopInsert; }
            set
            {
                if (value != m_IsLoopInsert)
                {
                    m_IsLoopInsert = value;
                    // Turning loop insert on clears MultipleInsert through its setter. That setter
                    // sees false, so it does not touch IsLoopInsert back, and the recursion stops.
                    // Turning loop insert off leaves MultipleInsert unchanged.
                    if (m_IsLoopInsert)
                        MultipleInsert = false;

                    NotifyPropertyChanged(() => IsLoopInsert);
                }
            }
        }
        public bool MultipleInsert
        {
            get { return m_MultipleInsert; }
            set
            {
                if (value != m_MultipleInsert)
                {
                    m_MultipleInsert = value;
                    // Mirror of IsLoopInsert. For example, with IsLoopInsert true, setting this to
                    // true stores true, then sets IsLoopInsert to false, whose setter skips
                    // clearing this flag because it only clears the other flag when turned on.
                    if (m_MultipleInsert)
                        IsLoopInsert = false;

                    NotifyPropertyChanged(() => MultipleInsert);
                }
            }
        }

        #endregion Привязка чекбоксов для ЦИКЛИЧЕСКОЙ и НЕСЛОЖНОЙ вставок
        //////////////////////////////////////////////////////////////////////


        // Есть ли среди объектов пространственные плиты, и вместе ли с плоскими
        private bool m_bIs3D = false;
        /// <summary>
        /// Both flags are recomputed by Update_Is3D from counts of flat and spatial plates among
        /// the edited objects; their private setters notify only on an actual change.
        /// </summary>
        private bool m_bAre2d3dPlatesTogether = false;

        /// <summary>
        /// True as soon as any one edited plate reports IsRectangle, not only when all of them do.
        /// Entries that are not plates are skipped, and a null or empty list gives false.
        /// NotifyChanged_ViewTypes re-raises it after every view change.
        /// </summary>
        public bool IsRectangle
        {
            get
            {
                if (m_objects != null)
                    foreach (IMcDynamicProperties obj in m_objects)
                    {
                        var pl = obj as KmPlateInstance;
                        if (pl != null && pl.IsRectangle())
                            return true;
                    }

                return false;
            }
        }
        /// <summary>
        /// Существует ли хоть одна дуга в контуре у текущего выбранного элемента (-в)
        /// </summary>
        public bool ShowCurvedContour
        {
            get
            {
                return m_bShowCurvedContour;
            }
            // The setter is private: only code inside this view model changes the flag, and it
            // notifies only when the stored value actually differs.
            private set
            {
                if (value != m_bShowCurvedContour)
                {
                    m_bShowCurvedContour = value;

                    NotifyPropertyChanged(() => ShowCurvedContour);
                }
            }
        }

        public bool Is3D
        {
            get
            {
                return m_bIs3D;
            }
            private set
            {
                if (value != m_bIs3D)
                {
                    m_bIs3D = value;

                    NotifyPropertyChanged(() => Is3D);
                }
            }
        }
        public bool Are2d3dPlatesTogether
        {
            get { return m_bAre2d3dPlatesTogether; }
            private set
            {
                if (value != m_bAre2d3dPlatesTogether)
                {
                    m_bAre2d3dPlatesTogether = value;

                    NotifyPropertyChanged(() => Are2d3dPlatesTogether);
                }
            }
        }

        #region Справка
        /// <summary>
        /// Passed to HelpCommand when CreateCommandsForLeftBottomToolbar rebuilds the toolbar.
        /// </summary>
        public override string HelpID { get { return "MCS_HELP_KM_PLATE_DLG"; } }
        #endregion Справка

        #region Опции
        /// <summary>
        /// Passed to OptionsCommand in the same toolbar rebuild as HelpID.
        /// </summary>
        public override string OptionsID { get { return "33001"; } }
        #endregion Опции
        #region Редактирование всех типов объектов для вставляемого объекта
        public IEnumerable<ICommand> EditObjectTypes_Commands { get { return m_EditObjectTypes_CommandsList; } }
        #endregion Редактирование всех типов объектов для вставляемого объекта

        /// <summary>
        /// Получить первую плиту из списка
        /// </summary>
        /// <returns></returns>
        private KmPlateInstance _GetFirstPlate()
        {
            // Same lookup as FirstPlate. The initial-edit branches of the view-type setters use it
            // to read the stored length or width that they push back.
            if (m_objects != null && m_objects.Count() > 0)
                return m_objects[0] as KmPlateInstance;

            return null;
        }

        /// <summary>
        /// Определяет свойства объекта, значения которых необходимо кешировать
        /// </summary>
        protected override List<string> McParamObjRef_ValsToCache
        {
            get { return m_ParamObjRef_ValsToCache; }
        }

        /// <summary>
        /// Удаляет все вырезы (вместе со всеми объектами с выбранными вырезами) целиком
        /// </summary>
        public void DeleteAllCuttings()
        {
            // Each object node deletes its cuttings with both flags false.
            // McObjectManager.UpdateAll then refreshes the drawing once for the whole batch
            // instead of once per node.
            foreach (CuttingsKMObjectViewModel obj in m_KMObjectColl)
                obj.DeleteAllCuttings(false, false);

            McObjectManager.UpdateAll();

            // The ID table and the node collection are emptied together so that they stay paired.
            // NoObjectsWithCuttings is re-raised afterwards because it reads the collection count.
            m_IDToViewModelDict.Clear();
            m_KMObjectColl.Clear();

            NotifyPropertyChanged(() => NoObjectsWithCuttings);
        }
        /// <summary>
        /// Удаление одного объекта в списке
        /// </summary>
        /// <param name="objectVM"></param>
        public void DeleteObjectFromCollection(CuttingsKMObjectViewModel objectVM)
        {
            // Removes the node from both the collection and the ID table so that they stay in
            // step. Unlike DeleteAllCuttings, it deletes no cuttings and does not update the
            // drawing.
            m_KMObjectColl.Remove(objectVM);
            m_IDToViewModelDict.Remove(objectVM.ID);

            NotifyPropertyChanged(() => NoObjectsWithCuttings);
        }

        /// <summary>
        /// Rebuilds the cuttings tree from scratch. A plate for which
        /// Km3dCuttingService.GetFromObject returns null gets no node, so NoObjectsWithCuttings can
        /// be true even though plates are being edited.
        /// </summary>
        private void GetAllCuttingsFromObjects()
        {
            m_IDToViewModelDict.Clear();
            m_KMObjectColl.Clear();

            foreach (KmPlateInstance obj in m_objects)
            {
                var info = Km3dCuttingService.GetFromObject(obj);
                if (info != null)
                {
                    var objVM = new CuttingsKMObjectViewModel(this, info, obj.ID, obj.Name);

                    foreach (var detail in info.GetCuttingsExtendedData())
                    {
                        var name = detail.CuttingTool.Name;
                        var toolID = detail.CuttingTool.ID;
                        var graphics = detail.AllGraphics;

                        // Создать фиктивный объект
                        var addObj = new CuttingViewModel(this, info, objVM, toolID, name, graphics, objVM.ChildNodesColl.Count + 1);
                        objVM.AddChildNode(addObj);
                    }

                    m_KMObjectColl.Add(objVM);
                    // The indexer replaces any existing entry, so if two nodes carry the same ID,
                    // the table points at the later one while both remain in the collection.
                    m_IDToViewModelDict[objVM.ID] = objVM;
                }
            }
        }

        /// <summary>
        /// Обновление свойства нашего объекта, определяющего, что среди групп
        /// редактируемых объектов есть хоть одна плоская/пространственная плита
        /// </summary>
        private void Update_Is3D()
        {
            // Обнуляем счётчики количества плоских и пространственных плит
            int nCountOf2dPlates = 0;
            int nCountOf3dPlates = 0;

            // Example: one flat and two spatial plates give counts of 1 and 2, so both Is3D and
            // Are2d3dPlatesTogether become true. Three flat plates give false for both. Entries
            // that are not plates count toward neither.
            if (m_objects != null)
                foreach (IMcDynamicProperties obj in m_objects)
                {
                    var pl = obj as KmPlateInstance;
                    if (pl != null)
                    {
                        if (pl.Is3d)
                            nCountOf3dPlates++;
                        else
                            nCountOf2dPlates++;
                    }
                }

            // Теперь всё готово. Присваиваем нашему свойству выяснённые значения
            Is3D = (nCountOf3dPlates > 0);
            Are2d3dPlatesTogether = (nCountOf2dPlates > 0 && nCountOf3dPlates > 0);
        }

        /// <summary>
        /// Обновление свойства нашего объекта, определяющего, что у одного или более объектов
        /// имеется скругление на контуре продольной кромки
        /// </summary>
        private void Update_ShowCurvedContour()
        {
            ShowCurvedContour = true;
        }

        /// <summary>
        /// Raises all three contour flags because they share one underlying property, so setting
        /// one changes what the others read. Length, width and the principal axes are then
        /// refreshed, and the alignment view-model is updated and re-raised last.
        /// </summary>
        private void Notify_ContourTypeChanged()
        {
            // Уведомляем об изменении типа контура
            NotifyPropertyChanged(() => Is_Rect_Contour);
            NotifyPropertyChanged(() => Is_Custom_Contour);
            NotifyPropertyChanged(() => Is_Curved_Contour);

            NotifyPropertyChanged(() => ContourTypeProperty);

            if (LengthProperty != null)
                LengthProperty.Update();

            if (WidthProperty != null)
                WidthProperty.Update();

            if (MainCentralAxes_Property != null)
                MainCentralAxes_Property.Update(true);

            if (AlignmentProperty_VM != null)
                AlignmentProperty_VM.Update();
            NotifyPropertyChanged(() => AlignmentProperty_VM);

        }

        /// <summary>
        /// Raises all five view flags and the summary label, because they derive from the single
        /// plateView property. It then refreshes the dimension, view-type and axis wrappers, and
        /// finally makes the toolbar re-query CanExecute, since the contour and hole commands are
        /// disabled for top and bottom views.
        /// </summary>
        private void NotifyChanged_ViewTypes()
        {
            // Уведомляем об изменении режима вставки объекта
            NotifyPropertyChanged(() => Is_Left_ViewType);
            NotifyPropertyChanged(() => Is_Right_ViewType);
            NotifyPropertyChanged(() => Is_Front_ViewType);
            NotifyPropertyChanged(() => Is_Top_ViewType);
            NotifyPropertyChanged(() => Is_Bot_ViewType);

            NotifyPropertyChanged(() => Selected_ViewType);

            NotifyPropertyChanged(() => ViewTypeProperty);

            if (LengthProperty != null)
                LengthProperty.Update();

            if (WidthProperty != null)
                WidthProperty.Update();

            if (ViewTypeProperty != null)
                ViewTypeProperty.Update();

            if (MainCentralAxes_Property != null)
                MainCentralAxes_Property.Update(true);

            NotifyPropertyChanged(() => IsRectangle);

            // Уведомляем об изменении состояния команд LeftBottomToolbar
            RaiseCmdsCanExecute();
        }

        /// <summary>
        /// Обновление свойств: Материал, Обозначение, МАсса, Толщина, Наименование
        /// при изменении сортамента
        /// </summary>
        protected override void On_Content_Changed()
        {
            // Получаем стандартные части по заданному сортаменту и устанавливаем свойства

            base.On_Content_Changed();

            // The base handler runs first. Then each plate's database entity is updated before the
            // wrapper refreshes below, so those Update calls read plates that have already taken
            // the new assortment.
            if (m_objects != null)
                foreach (IMcDynamicProperties obj in m_objects)
                {
                    var pl = obj as KmPlateInstance;
                    if (pl != null)
                    {
                        pl.DbEntity.Update();
                    }
                }


            if (LengthProperty != null)
                LengthProperty.Update();

            if (WidthProperty != null)
                WidthProperty.Update();

            if (ThicknessProperty != null)
                ThicknessProperty.Update();

            if (DesignationProperty != null)
                DesignationProperty.Update();

            if (DenominationProperty != null)
                DenominationProperty.Update();

            if (MassProperty != null)
                MassProperty.Update();

            if (MarkContentTypeProperty != null)
                MarkContentTypeProperty.Update();

            // Raised here because ShowMaterial compares the current assortment against
            // sPlate_GOST_14918_80, so it can flip with every assortment change.
            NotifyPropertyChanged(() => ShowMaterial);

            if (ObjectTypeProperty != null)
                ObjectTypeProperty.Update();

            //ObjectTypeProperty установлен таким образом, чтобы уведомлять ИВ о том, что нужно перестроиться,
            //отсюда и появление части кода ниже в этом методе.
            NotifyPropertyChanged(() => ObjectTypeProperty);

            // The position list is rebuilt last, after the object-type wrapper, because the meta
            // plates it offers depend on each plate's ObjTypeID and meta plate.
            Update_Positions();
        }
        /// <summary>
        /// Возвращает таблицу элементов (имя класса - информация) и разделитель, используемый для разделния элементов по разделам
        /// </summary>
        /// <param name="elements">Таблица элементов (имя класса - информация)</param>
        /// <param name="symbol">Разделитель, используемый для разделения имени класса на разделы</param>
        /// <returns>true если операция выполнена успешно, иначе - false</returns>
        protected override bool GetElements(out Dictionary<long, KmDbElementInfo> elements, out char symbol)
        {
            // Always reports success. The table comes from the parametric cache filtered by the
            // plate technology filter index, and '-' is the separator that splits class names into
            // sections.
            elements = KmMain.ParametricCache.GetElements4Section(KmPlateInstance.TechFilterIndex, true);
            symbol = '-';
            return (true);
        }
        /// <summary>
        /// Возвращает системное имя узла истории для выбранного раздела проекта
        /// </summary>
        /// <returns></returns>
        protected override string GetHistoryNodeSystemName()
        {
            // Fixed history node name for the plate section, returned on every call.
            return "plate_history";
        }
        /// <summary>
        /// Отработать установку сортамента
        /// </summary>
        /// <param name="elemID"></param>
        /// <param name="strParamCode"></param>
        public override void OnSetContentStdItem(long elemID, string strParamCode)
        {
        }

        #region Методы работы с реестром
        protected RegStorage _GetRegStorage()
        {
            // May return null; both registry methods then return without reading or writing
            // anything.
            return KmDialogsUtils.GetRegStorage(StringRegistryRootKey);
        }

        /// <summary>
        /// Запись в реестр параметров окна
        /// </summary>
        public override void WritePropertiesToRegistry()
        {
            RegStorage regStorage = _GetRegStorage();
            if (regStorage == null)
                return;

            // Each key is the property's own name taken from Util.GetNameOf, and each value is the
            // bool's ToString text, which ReadPropertiesFromRegistry reads back with RegRead_bool.
            regStorage[Util.GetNameOf(() => IsProfileSectionExpanded)] = IsProfileSectionExpanded.ToString();
            regStorage[Util.GetNameOf(() => IsAxisOffsetSectionExpanded)] = IsAxisOffsetSectionExpanded.ToString();
            regStorage[Util.GetNameOf(() => IsGeometrySectionExpanded)] = IsGeometrySectionExpanded.ToString();
            regStorage[Util.GetNameOf(() => IsMarkingSectionExpanded)] = IsMarkingSectionExpanded.ToString();
            regStorage[Util.GetNameOf(() => IsStatementSectionExpanded)] = IsStatementSectionExpanded.ToString();

            // Insert modes are stored only for a single object in initial edit. Other edits leave
            // any previously saved insert values untouched.
            if (EditObjectsCount == 1 && IsInitialEdit)
            {
                regStorage[Util.GetNameOf(() => IsLoopInsert)] = IsLoopInsert.ToString();
                regStorage[Util.GetNameOf(() => MultipleInsert)] = MultipleInsert.ToString();
            }
        }

        /// <summary>
        /// Чтение из реестра параметров окна
        /// </summary>
        public override void ReadPropertiesFromRegistry()
        {
            RegStorage regStorage = _GetRegStorage();
            if (regStorage == null)
                return;

            {
                // Each block is scoped so that the local names can repeat. When RegRead_bool
                // returns false, the setter is skipped and the property keeps its current value.
                string strRegFieldName = Util.GetNameOf(() => IsProfileSectionExpanded);
                bool bIsProfileSectionCollapsed;
                if (KmDialogsUtils.RegRead_bool(regStorage, strRegFieldName, out bIsProfileSectionCollapsed))
                    IsProfileSectionExpanded = bIsProfileSectionCollapsed;
            }

            {
                string strRegFieldName = Util.GetNameOf(() => IsAxisOffsetSectionExpanded);
                bool bIsAxisOffsetSectionCollapsed;
                if (KmDialogsUtils.RegRead_bool(regStorage, strRegFieldName, out bIsAxisOffsetSectionCollapsed))
                    IsAxisOffsetSectionExpanded = bIsAxisOffsetSectionCollapsed;
            }

            {
                string strRegFieldName = Util.GetNameOf(() => IsGeometrySectionExpanded);
                bool bIsGeometrySectionCollapsed;
                if (KmDialogsUtils.RegRead_bool(regStorage, strRegFieldName, out bIsGeometrySectionCollapsed))
                    IsGeometrySectionExpanded = bIsGeometrySectionCollapsed;
            }

            {
                string strRegFieldName = Util.GetNameOf(() => IsMarkingSectionExpanded);
                bool bIsMarkingSectionCollapsed;
                if (KmDialogsUtils.RegRead_bool(regStorage, strRegFieldName, out bIsMarkingSectionCollapsed))
                    IsMarkingSectionExpanded = bIsMarkingSectionCollapsed;
            }

            {
                string strRegFieldName = Util.GetNameOf(() => IsStatementSectionExpanded);
                bool bIsStatementSectionCollapsed;
                if (KmDialogsUtils.RegRead_bool(regStorage, strRegFieldName, out bIsStatementSectionCollapsed))
                    IsStatementSectionExpanded = bIsStatementSectionCollapsed;
            }

            // Read in the same order as they are written. Because each insert setter clears the
            // other when turned on, if both saved values are true, the later MultipleInsert wins
            // and IsLoopInsert ends as false.
            if (EditObjectsCount == 1 && IsInitialEdit)
            {
                string strRegFieldName = Util.GetNameOf(() => IsLoopInsert);
                bool bIsLoopInsert;
                if (KmDialogsUtils.RegRead_bool(regStorage, strRegFieldName, out bIsLoopInsert))
                    IsLoopInsert = bIsLoopInsert;

                strRegFieldName = Util.GetNameOf(() => MultipleInsert);
                bool bMultipleInsert;
                if (KmDialogsUtils.RegRead_bool(regStorage, strRegFieldName, out bMultipleInsert))
                    MultipleInsert = bMultipleInsert;
            }
        }
        #endregion Методы работы с реестром

        /// <summary>
        /// Получить свойство "набираемое сообщение" сортаментом
        /// </summary>
        /// <returns></returns>
        protected override Multi_IMcDynamicProperties_Objects_ContentProperty_ViewModel GetContentProperty_ViewModel()
        {
            if (m_objects != null && m_objects.Count() > 0)
            {
                // The callback ignores the new value and runs On_Content_Changed, which is how an
                // assortment change spreads to the geometry, marking and position fields.
                var prop = new Multi_IMcDynamocProperties_Plates_ContentProperty(m_objects, IsInitialEdit);
                if (prop != null)
                    return new Multi_IMcDynamicProperties_Plates_ContentProperty_ViewModel(this, prop, value => On_Content_Changed());
            }

            // Returns null when there are no objects, leaving the base class without a content
            // view-model.
            return null;
        }
        /// <summary>
        /// Получить свойство материала
        /// </summary>
        /// <returns></returns>
        protected override KmMultiObjectsProperty GetMaterialProperty()
        {
            // Material is read and written through the plateMaterial property across all edited
            // objects.
            if (m_objects != null && m_objects.Count() > 0)
                return new KmMultiObjectsProperty(m_objects, "plateMaterial");

            return null;
        }










        /// <summary>
        /// Falls back to Front when the view property is unset or its value is neither a string nor
        /// an OrientationType. Strings are parsed with KmPlate.StringToPlateViewType, and enum
        /// values are cast directly.
        /// </summary>
        internal KmPlate.OrientationType GetViewTypeValue()
        {
            // По умолчанию - "Вид спереди"
            KmPlate.OrientationType eViewType = KmPlate.OrientationType.Front;

            if (m_ViewType_Property != null)
            {
                object val = m_ViewType_Property.GetValue();
                if (val is string)
                {
                    string str = val as string;
                    eViewType = KmPlate.StringToPlateViewType(str);
                }
                else if (val is KmPlate.OrientationType)
                {
                    eViewType = (KmPlate.OrientationType)val;
                }
            }

            return eViewType;
        }
        /// <summary>
        /// Same pattern as GetViewTypeValue, with kUndef as the fallback and
        /// KmObject.StringToMarkNoteType for string values.
        /// </summary>
        internal KmObject.KmMarkNoteType GetMarkNoteTypeValue()
        {
            var eMarkNoteType = KmObject.KmMarkNoteType.kUndef;

            if (m_MarkNoteType_Property != null)
            {
                object val = m_MarkNoteType_Property.GetValue();
                if (val is string)
                {
                    string str = val as string;
                    eMarkNoteType = KmObject.StringToMarkNoteType(str);
                }
                else if (val is KmObject.KmMarkNoteType)
                {
                    eMarkNoteType = (KmObject.KmMarkNoteType)val;
                }
            }

            return eMarkNoteType;
        }
        /// <summary>
        /// Same pattern again for the mark content type: kUndef unless the property holds a
        /// parsable string or the enum itself.
        /// </summary>
        internal KmObject.KmMarkContentType GetMarkContentType()
        {
            var eMarkContentType = KmObject.KmMarkContentType.kUndef;

            if (m_MarkContentType_Property != null)
            {
                object val = m_MarkContentType_Property.GetValue();
                if (val is string)
                {
                    string str = val as string;
                    eMarkContentType = KmObject.StringToMarkContentType(str);
                }
                else if (val is KmObject.KmMarkContentType)
                {
                    eMarkContentType = (KmObject.KmMarkContentType)val;
                }
            }

            return eMarkContentType;
        }
        /// <summary>
        /// Отработка изменения в свойстве "Длина"
        /// </summary>
        private void On_Length_Changed()
        {
            // A length change refreshes only the part name. Unlike width and thickness, it does
            // not re-read the assortment string.
            NotifyPropertyChanged(() => LengthProperty);

            // Уведомляем об изменении наименовании детали
            if (DenominationProperty != null)
                DenominationProperty.Update();
        }
        /// <summary>
        /// Отработка изменения в свойстве "Ширина"
        /// </summary>
        private void On_Width_Changed()
        {
            // The assortment string is re-read and refreshed first. Designation, mass, thickness
            // and name are updated only after that, in this order.
            NotifyPropertyChanged(() => WidthProperty);

            // Обновляем строку сортамента!!! (В виде развертки изменяем ширину - меняется сортамент - труба меняется на лист)
            ReadContentStdParts(false);
            if (ContentProperty != null)
                ContentProperty.Update();
            NotifyPropertyChanged(() => ContentProperty);

            // Уведомляем об изменении обозначения детали
            if (DesignationProperty != null)
                DesignationProperty.Update();

            // Уведомляем об изменении массы детали
            if (MassProperty != null)
                MassProperty.Update();

            // Уведомляем об изменении толщины детали
            if (ThicknessProperty != null)
                ThicknessProperty.Update();

            // Уведомляем об изменении наименовании детали
            if (DenominationProperty != null)
                DenominationProperty.Update();
        }

        /// <summary>
        /// Same sequence as On_Width_Changed, except that thickness is the changed value itself, so
        /// only designation, mass and name are refreshed after the assortment.
        /// </summary>
        private void On_Thickness_Changed()
        {
            NotifyPropertyChanged(() => ThicknessProperty);

            // Обновляем строку сортамента!!! (В виде бухты при редактировании меняем длину в сечении - меняется сортамент - угол меняется на арматуру)
            ReadContentStdParts(false);
            if (ContentProperty != null)
                ContentProperty.Update();
            NotifyPropertyChanged(() => ContentProperty);

            // Уведомляем об изменении обозначения детали
            if (DesignationProperty != null)
                DesignationProperty.Update();

            // Уведомляем об изменении массы детали
            if (MassProperty != null)
                MassProperty.Update();

            // Уведомляем об изменении наименовании детали
            if (DenominationProperty != null)
                DenominationProperty.Update();
        }


        protected override bool Popup_CustomSelection(dbElementViewModel selectedElem, List<ColumnViewModel> columns)
        {
            // Only the first column is searched. The method returns false when there are no
            // columns, the first column is null, it has no parameter collection, or that
            // collection is empty.
            if (columns == null || columns.Count == 0)
                return (false);

            // Дополнительная логика для автоматического раскрытия
            var column = columns[0];
            if (column == null)
                return (false);

            var paramsCollection = column.Parameters;
            if (paramsCollection == null)
                return (false);

            // Попытаться найти то, что надо
            ParameterViewModel selectedParam = paramsCollection.FirstOrDefault(param => (String.Compare(param.Name, "10") == 0));

            // Если не нашли
            if (selectedParam == null)
                // - попытаемся выбрать первое встреченное
                selectedParam = paramsCollection.FirstOrDefault();

            if (selectedParam != null)
            {
                selectedParam.IsSelected = true;
                return (true);
            }

            return (false);
        }



        #region method CreateProperties
        protected override void CreateProperties(IMcDynamicProperties[] objects)
        {
            // The base call runs first. With a null or empty array nothing below is built, and
            // every wrapper keeps its earlier value, which is null unless it was set before.
            base.CreateProperties(objects);

            if (objects != null && objects.Count() > 0)
            {
                m_AlignmentProperty = new KmMultiObjectsProperty(objects, "objInsAlignType");
                if (m_AlignmentProperty != null)
                    AlignmentProperty_VM = new KmPlate_Alignment_PropertyViewModel(m_AlignmentProperty);

                m_Length_Property = new KmMultiPlates_LengthProperty(objects);
                if (m_Length_Property != null)
                    LengthProperty = new KmPlate_Dimension_PropertyViewModel(this, m_Length_Property, On_Length_Changed);

                m_Width_Property = new KmMultiPlates_WidthProperty(objects);
                if (m_Width_Property != null)
                    WidthProperty = new KmPlate_Dimension_PropertyViewModel(this, m_Width_Property, On_Width_Changed);

                m_Thickness_Property = new KmMultiObjectsProperty(objects, "plateThickness");
                if (m_Thickness_Property != null)
                    ThicknessProperty = new KmMultiObjectsPropertyViewModel(m_Thickness_Property, On_Thickness_Changed, String.Empty);


                // All five orientation flags are built over this one plateView property and take
                // the enum value together with the view-type converter.
                m_ViewType_Property = new KmMultiObjectsProperty(objects, "plateView");
                if (m_ViewType_Property != null)
                {
                    ViewTypeProperty = new KmMultiObjectsPropertyViewModel(m_ViewType_Property, string.Empty);

                    m_LeftViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property, KmPlate.OrientationType.Left, false, m_ViewType_Converter);
                    m_RightViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property, KmPlate.OrientationType.Right, false, m_ViewType_Converter);
                    m_FrontViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property, KmPlate.OrientationType.Front, false, m_ViewType_Converter);
                    m_TopViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property, KmPlate.OrientationType.Top, false, m_ViewType_Converter);
                    m_BotViewType_Property = new KmMultiObjects_EnumProperty(m_ViewType_Property, KmPlate.OrientationType.Bottom, false, m_ViewType_Converter);
                }

                // The contour flags compare against the string forms from PlateCntTypeToString,
                // without a converter, unlike the view-type flags.
                m_ContourType_Property = new KmMultiObjectsProperty(objects, "plateCntTyp");
                if (m_ContourType_Property != null)
                {
                    ContourTypeProperty = new KmMultiObjectsPropertyViewModel(m_ContourType_Property, string.Empty);

                    m_RectCntrType_Property = new KmMultiObjects_EnumProperty(m_ContourType_Property, KmPlate.PlateCntTypeToString(KmPlate.ContourType.Rect), false);
                    m_CustomCntrType_Property = new KmMultiObjects_EnumProperty(m_ContourType_Property, KmPlate.PlateCntTypeToString(KmPlate.ContourType.Custom), false);
                    m_CurvedCntrType_Property = new KmMultiObjects_EnumProperty(m_ContourType_Property, KmPlate.PlateCntTypeToString(KmPlate.ContourType.Curved), false);
                }

                m_MainCentralAxes_Property = new KmMultiObjectsProperty(objects, "prtMainCentralAxes");
                if (m_MainCentralAxes_Property != null)
                    MainCentralAxes_Property = new KmMultiObjectsPropertyViewModel(m_MainCentralAxes_Property, false);

                m_MarkNoteType_Property = new KmMultiObjectsProperty(objects, "plateMarkNoteType");
                // Only the note-type wrapper gets a change handler among the marking properties;
                // content type, spec inclusion, designation, name and mass are built without one.
                if (m_MarkNoteType_Property != null)
                    MarkNoteTypeProperty = new KmMultiObjectsPropertyViewModel(m_MarkNoteType_Property, On_MarkNoteType_Changed, string.Empty);

                m_MarkContentType_Property = new KmMultiObjectsProperty(objects, "plateMarkContentType");
                if (m_MarkContentType_Property != null)
                    MarkContentTypeProperty = new KmMultiObjectsPropertyViewModel(m_MarkContentType_Property, string.Empty);

                m_IncludeInSpec_Property = new KmMultiObjectsProperty(objects, "plateInSpec");
                if (m_IncludeInSpec_Property != null)
                    IncludeInSpecProperty = new KmMultiObjectsPropertyViewModel(m_IncludeInSpec_Property, null);

                m_Designation_Property = new KmMultiObjectsProperty(objects, "plateDesignation");
                if (m_Designation_Property != null)
                    DesignationProperty = new KmMultiObjectsPropertyViewModel(m_Designation_Property, string.Empty);

                m_Denomination_Property = new KmMultiObjectsProperty(objects, "plateName");
                if (m_Denomination_Property != null)
                    DenominationProperty = new KmMultiObjectsPropertyViewModel(m_Denomination_Property, string.Empty);

                m_Mass_Property = new KmMultiObjectsProperty(objects, "plateMass");
                if (m_Mass_Property != null)
                    MassProperty = new KmMultiObjectsPropertyViewModel(m_Mass_Property, string.Empty);

                // создаем свойство "позицияъ в соответствии с текущим флагом (т.е. ли вывести только выбранные свойства метаобъектов
                CreatePositionProperty(objects);


                // Built after the position property. CreatePositionProperty has already raised
                // PositionProperty by this point.
                m_ObjectType_Property = new KmMultiObjectsProperty(objects, "objType");
                if (m_ObjectType_Property != null)
                    ObjectTypeProperty = new KmMultiObjectsPropertyViewModel(m_ObjectType_Property, On_ObjectType_Changed, string.Empty);
            }
        }
        #endregion method CreateProperties


        private void On_MarkNoteType_Changed()
        {
            // A note-type change refreshes the content-type wrapper with Update(true) and
            // re-raises it, so that its displayed value follows the new note type.
            if (MarkContentTypeProperty != null)
                MarkContentTypeProperty.Update(true);
            NotifyPropertyChanged(() => MarkContentTypeProperty);
        }

        private void On_ObjectType_Changed()
        {
            Update_Positions();
        }

        /// <summary>
        /// UpdateAll runs first so that the objects reflect the new position. The position list,
        /// filtered assortment and content string are then re-read, and each dependent wrapper is
        /// updated and explicitly re-raised.
        /// </summary>
        private void On_Position_Changed()
        {
            // Обновить все объекты
            McObjectManager.UpdateAll();

            // Обновляем свойства
            Update_Positions();
            UpdateFilterdStdParts();

            // Обновляем строку сортамента!!! (В виде бухты при редактировании меняем позицию - необходимо установить длину в разотрске)
            ReadContentStdParts(false);
            if (ContentProperty != null)
                ContentProperty.Update();
            NotifyPropertyChanged(() => ContentProperty);

            // Уведомляем об изменении позиции
            if (PositionProperty != null)
                PositionProperty.Update();
            NotifyPropertyChanged(() => PositionProperty);

            // Уведомляем об изменении наименовании детали
            if (DenominationProperty != null)
                DenominationProperty.Update();
            NotifyPropertyChanged(() => DenominationProperty);

            // Уведомляем об изменении обозначения детали
            if (DesignationProperty != null)
                DesignationProperty.Update();
            NotifyPropertyChanged(() => DesignationProperty);

            // Уведомляем об изменении толщины детали
            if (ThicknessProperty != null)
                ThicknessProperty.Update();
            NotifyPropertyChanged(() => ThicknessProperty);

            // Уведомляем об изменении материала
            if (MaterialProperty != null)
                MaterialProperty.Update();
            NotifyPropertyChanged(() => MaterialProperty);

            // Уведомляем об изменении типа
            if (ObjectTypeProperty != null)
                ObjectTypeProperty.Update();
            NotifyPropertyChanged(() => ObjectTypeProperty);
        }

        /// <summary>
        /// Keeps the first plate's meta plate as the new-position entry only when meta-object mode
        /// is off, one object is edited, and the value equals the NewMark resource string. Any
        /// other value sets the field to null. Update_Positions reads the field to leave that meta
        /// plate out of the ordinary entries.
        /// </summary>
        public void UpdateNewPositionMetaObject(string strNewPositionValue)
        {
            KmMetaPlate metaPlateFromHostGroup = null;
            if (!m_bDisplayOnlyMetaObjectProperties && EditObjectsCount == 1 && Resources.Strings.NewMark == strNewPositionValue)
            {
                var plate = FirstPlate;
                if (plate != null)
                    metaPlateFromHostGroup = plate.MetaPlate;
            }

            m_NewPositionMetaPlate = metaPlateFromHostGroup;
        }

        /// <summary>
        /// Обновить коллекцию объектов для ComboBox позиции
        /// так же задавать значение сортамента, взависимости от позииции
        /// </summary>
        private void Update_Positions()
        {
            // Регулируем содержимое поля
            Positions.Clear();

            // Заполняем конбобокс информацией по марке из существующих обхектов
            if (m_objects != null)
            {
                // Collects distinct meta plates across all edited plates, matched by ID and kept
                // in first-seen order.
                List<KmMetaPlate> mps = new List<KmMetaPlate>();

                foreach (IMcDynamicProperties obj in m_objects)
                {
                    var pl = obj as KmPlateInstance;
                    if (pl == null)
                        continue;

                    var metaPlateHostGroup = null as KmGroup;
                    var metaPlate = pl.MetaPlate;
                    if (metaPlate != null)
                        metaPlateHostGroup = metaPlate.HostGroup;

                    // A plate without a meta plate, or whose meta plate has no host group, falls
                    // back to the current project's working KM group. If there is no project
                    // either, the plate contributes nothing.
                    if (metaPlateHostGroup == null)
                    {
                        var prj = KmProject.TryGetCurrent();
                        if (prj != null)
                            metaPlateHostGroup = prj.GetWorkingGroup(true, KmProject.PrjType.KM);
                    }

                    if (metaPlateHostGroup == null)
                        continue;

                    // Queried by the plate's own ObjTypeID, so plates of different types
                    // contribute different candidate lists.
                    var listMetaPlates = metaPlateHostGroup.GetContainingKmMetaObjects("metaplates", "metaplate", pl.ObjTypeID);
                    if (listMetaPlates == null)
                        continue;

                    foreach (KmMetaPlate mp in listMetaPlates)
                    {
                        // The meta plate held as the new-position entry is skipped here, because
                        // it is appended separately as the last item.
                        if (m_NewPositionMetaPlate != null && m_NewPositionMetaPlate.ID == mp.ID)
                            continue;

                        if (mps.FirstOrDefault(x => x.ID == mp.ID) == null)
                        {
                            mps.Add(mp);
                        }
                    }
                }

                // Example: two plates whose groups hold meta plates A,B and B,C produce the items
                // A, B, C. The new-position item is appended after them only when EditObjectsCount
                // is 1.
                for (int i = 0; i < mps.Count; ++i)
                {
                    Positions.Add(new PositionComboboxItemViewModel(mps[i]));
                }

                // Необходимо добавить еще и новое положение (в конец списка)
                if (EditObjectsCount == 1)
                    Positions.Add(new NewPositionComboboxItemViewModel(m_NewPositionMetaPlate));
            }

            // Уведомляем об изменении позиции
            if (PositionProperty != null)
                PositionProperty.Update();
            NotifyPropertyChanged(() => PositionProperty);
        }

        /// <summary>
        /// In meta-object mode the property is built over the first plate's meta plate alone. If
        /// there is no such meta plate, the field keeps whatever it held before, and that earlier
        /// property is wrapped again.
        /// </summary>
        private void CreatePositionProperty(IMcDynamicProperties[] objects)
        {
            // Если указано, что нужно отображать только выбранные свойства метаобъектов, 
            // то надо сделать меняем источники для создания свойства в данном конкретном случае
            if (m_bDisplayOnlyMetaObjectProperties)
            {
                var plate = FirstPlate;
                if (plate != null && plate.MetaPlate != null)
                {
                    var arrMetaPlate = new KmMetaPlate[] { plate.MetaPlate };
                    m_PartPosition_Property = new KmMultiObjectsProperty(arrMetaPlate, "prtpos");
                }
            }
            else
                m_PartPosition_Property = new KmMultiObjectsProperty(objects, "prtpos");


            // создаем свойство "позиция"
            if (m_PartPosition_Property != null)
            {
                // Meta-object mode gets a plain wrapper. Otherwise a Position_PropertyViewModel is
                // used, which also receives this view model. Both route changes to
                // On_Position_Changed.
                if (m_bDisplayOnlyMetaObjectProperties)
                    PositionProperty = new KmMultiObjectsPropertyViewModel(m_PartPosition_Property, On_Position_Changed, string.Empty);
                else
                    PositionProperty = new Position_PropertyViewModel(this, m_PartPosition_Property, On_Position_Changed);
            }
            NotifyPropertyChanged(() => PositionProperty);
        }

        private void CreateCommandsForLeftBottomToolbar()
        {
            // The list is cleared and refilled on every call, so toggling
            // DisplayOnlyMetaObjectProperties rebuilds the toolbar without duplicating commands.
            // The null entries are skipped by RaiseCmdsCanExecute.
            if (m_LeftBottomToolbar_Commands == null)
                m_LeftBottomToolbar_Commands = new List<ICommand>();

            // Сносим все команды на случай добавления какой-либо
            // новой команды где-либо еще
            m_LeftBottomToolbar_Commands.Clear();

            m_LeftBottomToolbar_Commands.Add(new HelpCommand(HelpID));
            m_LeftBottomToolbar_Commands.Add(new OptionsCommand(OptionsID));
            if (!m_bDisplayOnlyMetaObjectProperties)
            {
                m_LeftBottomToolbar_Commands.Add(null);

                // The join and cut commands are added only outside meta-object mode. Their
                // CanExecute checks the view and the contour, so NotifyChanged_ViewTypes
                // re-queries them.
                CommandItem cmdPlateIncludeContour_Command = new CommandItem(Resources.Strings.JoinContour, JoinContourExecute, JoinContourCanExecute);
                cmdPlateIncludeContour_Command.Image = ImageStore.PlateIncludeContour_Dark_16x16;
                cmdPlateIncludeContour_Command.DisabledImage = ImageStore.PlateIncludeContour_Dark_16x16;

                m_LeftBottomToolbar_Commands.Add(cmdPlateIncludeContour_Command);

                CommandItem cmdPlateExcludeContour_Command = new CommandItem(Resources.Strings.CutContour, CutContourExecute, CutContourCanExecute);
                cmdPlateExcludeContour_Command.Image = ImageStore.PlateExcludeContour_Dark_16x16;
                cmdPlateExcludeContour_Command.DisabledImage = ImageStore.PlateExcludeContour_Dark_16x16;

                m_LeftBottomToolbar_Commands.Add(cmdPlateExcludeContour_Command);

                // Remove-hole is offered only when a single existing plate is edited, not during
                // initial insertion.
                if (!IsInitialEdit && EditObjectsCount == 1)
                {
                    CommandItem cmdPlateRemoveHole_Command = new CommandItem(Resources.Strings.RemoveHole, RemoveHoleExecute, RemoveHoleCanExecute);
                    cmdPlateRemoveHole_Command.Image = ImageStore.RemoveHole_Dark_16x16;
                    cmdPlateRemoveHole_Command.DisabledImage = ImageStore.RemoveHole_Dark_16x16;

                    m_LeftBottomToolbar_Commands.Add(cmdPlateRemoveHole_Command);
                }
            }

            // Выбор типа объектов
            if (IsInitialEdit)
            {
                m_LeftBottomToolbar_Commands.Add(null);
            }

            NotifyPropertyChanged(() => LeftBottomToolbar_Commands);
        }

        /// <summary>
        /// Обновить состояния команд LeftBottomToolbar
        /// </summary>
        private void RaiseCmdsCanExecute()
        {
            // Only entries that are CommandItem instances are asked to re-raise CanExecuteChanged;
            // nulls and other command types are passed over.
            if (m_LeftBottomToolbar_Commands != null)
                foreach (ICommand cmd in m_LeftBottomToolbar_Commands)
                {
                    if (cmd != null)
                    {
                        var basecmd = cmd as CommandItem;
                        if (basecmd != null)
                            basecmd.RaiseCanExecuteChanged();
                    }
                }
        }

        /// <summary>
        /// Enabled only for a single existing plate whose view is neither top nor bottom and whose
        /// contour is not curved. During initial insertion it is always disabled.
        /// </summary>
        private bool JoinContourCanExecute(object parameter)
        {
            if (Is_Top_ViewType || Is_Bot_ViewType)
                return false;

            if (Is_Curved_Contour)
                return false;

            if (!IsInitialEdit && EditObjectsCount == 1)
                return true;

            return false;
        }

        /// <summary>
        /// The parameter must be the PlateEditDialog itself, otherwise nothing happens. The dialog
        /// is hidden while ModifyContour runs its join operation and is shown again afterwards.
        /// </summary>
        private void JoinContourExecute(object parameter)
        {
            if (EditObjectsCount != 1)
                return;

            KmPlateInstance plate = FirstPlate;
            if (plate == null)
                return;

            PlateEditDialog dlg = parameter as PlateEditDialog;
            if (dlg == null)
                return;

            // Временно скрываем диалог
            dlg.Hide();

            plate.ModifyContour(KmPlateInstance.KmContourOperationType.kJoin, true);

            // Возвращаем окно
            dlg.Show();
        }

        /// <summary>
        /// Same conditions as JoinContourCanExecute, except that a curved contour does not disable
        /// cutting.
        /// </summary>
        private bool CutContourCanExecute(object parameter)
        {
            if (Is_Top_ViewType || Is_Bot_ViewType)
                return false;

            if (!IsInitialEdit && EditObjectsCount == 1)
                return true;

            return false; 

        }

        /// <summary>
        /// Same hide-modify-show sequence as JoinContourExecute, using the cut operation on the
        /// first plate.
        /// </summary>
        private void CutContourExecute(object parameter)
        {
            if (EditObjectsCount != 1)
                return;

            KmPlateInstance plate = FirstPlate;
            if (plate == null)
                return;

            PlateEditDialog dlg = parameter as PlateEditDialog;
            if (dlg == null)
                return;

            // Временно скрываю диалог
            dlg.Hide();

            plate.ModifyContour(KmPlateInstance.KmContourOperationType.kCut, true);

            // Возвращаю окно
            dlg.Show();
        }

        /// <summary>
        /// The selection set is replaced with just this plate's ID before cmd_cmRemoveHoleInPlate
        /// is called, and the dialog is shown again after the call returns.
        /// </summary>
        private void RemoveHoleExecute(object parameter)
        {
            if (EditObjectsCount != 1)
                return;

            KmPlateInstance plate = FirstPlate;
            if (plate == null)
                return;

            PlateEditDialog dlg = parameter as PlateEditDialog;
            if (dlg == null)
                return;

            // Временно скрываю диалог
            dlg.Hide();

            // Получить список объектов для удаления
            var list = new List<McObjectId> { plate.ID };

            // Выбрать выбранные элементы для удаления
            McObjectManager.SelectionSet.ClearSelection();
            foreach (var id in list)
                McObjectManager.SelectionSet.AddToSelection(id);

            // Пользователь просит выполнить удаление
            KmPlateInstance.cmd_cmRemoveHoleInPlate();


            // Возвращаю окно
            dlg.Show();
        }

        /// <summary>
        /// Only the view is checked here. The button itself exists only when a single existing
        /// plate is edited, as arranged in CreateCommandsForLeftBottomToolbar.
        /// </summary>
        private bool RemoveHoleCanExecute(object parameter)
        {
            if (Is_Top_ViewType || Is_Bot_ViewType)
                return false;

            return true;
        }

        private void EditObjectTypes_Execute(object parameter)
        {
            // Any exception in this block is caught and discarded, so the refresh steps after the
            // failing call do not run.
            try
            {
                RfElementType.RfTypeData typeData = null;

                // Проверяем, одинаковые ли типы объекта
                KmMultiObjectsPropertyViewModel objTypeVM = ObjectTypeProperty;
                // Type data is looked up only when every edited object shares one type. Otherwise
                // null goes to the settings dialog.
                if (objTypeVM != null && !objTypeVM.AreValuesDifferent)
                    if (m_objects != null && m_objects.Count() > 0)
                    {
                        var obj = m_objects[0] as KmPlateInstance;
                        if (obj != null && obj.MetaPlate != null && obj.MetaPlate.Project != null)
                        {
                            RfElementType.RfTypeData rfSubTypePlate = null;
                            // The subtype is found in the PartKM element of the first plate's
                            // project, using its meta plate's ObjectTypeID.
                            RfElementType rfElemPart = obj.MetaPlate.Project.GetRfElement("PartKM");
                            if (rfElemPart != null && rfElemPart.GetSubTypeByID(obj.MetaPlate.ObjectTypeID, out rfSubTypePlate))
                                typeData = rfSubTypePlate;
                        }
                    }

                // Вызов диалога "Свойства типа"
                KmPMHelper.RunSpecificationSettingsDialog(parameter as Pelvira.Wpf.McWindow, typeData, true);

                // - обновление свойств
                if (objTypeVM != null)
                    objTypeVM.Update(false);
                // After the dialog closes, the object-type wrapper is refreshed with Update(false)
                // and re-raised. The position list is then rebuilt, because the available meta
                // plates depend on the type.
                NotifyPropertyChanged(() => ObjectTypeProperty);

                Update_Positions();
            }
            catch
            {
            }
        }

    }
        #endregion Методы и свойства
}
