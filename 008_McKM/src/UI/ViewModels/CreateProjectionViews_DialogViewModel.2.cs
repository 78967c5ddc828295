/*
 * Drives a dialog that builds 2D projection views of the objects inside a chosen 3D view cube and
 * places them on a chosen sheet. The constructor runs in a fixed order. It creates the sorted,
 * grouped and filtered collection views, loads element types and the saved templates, and builds a
 * local template with nine view directions. It then sets the document, which fills the view cube
 * and sheet lists, creates one projection view model per direction, and records the first undo
 * state. Each edit goes into the local template and then pushes a serialized snapshot into the
 * StateManager; on undo or redo, StateChanged reads the snapshot back into the template and the
 * tree selection. Saved templates live in three parallel structures that must change together, and
 * they are persisted to project nodes or XML files.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// The base class supplies property-change notification and the per-property validation rules
    /// registered in the constructor; IPropertyVMSupport lets property view models reach the
    /// ViewInstance and ProjSettings of the current selection.
    /// </summary>
    public class CreateProjectionViews_DialogViewModel : Pelvira.Wpf.ViewModels.ValidatingViewModel
                                   , IPropertyVMSupport
    {
        #region Статическая информация
        /// <summary>
        /// корневой ключ для работы с реестром
        /// </summary>
        private const string StringRegistryRootKey = "CreateProjectionViews_DialogViewModel";
        /// <summary>
        /// One id serves both the HelpID property and the HelpCommand placed on the bottom toolbar,
        /// so the two always open the same help topic.
        /// </summary>
        private const string HELP_ID = "MCS_HELP_VIEW_PROJECTIONS_DIALOG";
        /// <summary>
        /// Only the two simple and exact projection types are offered. Their display names are
        /// computed once, when the type is initialized, and shared by every dialog instance through
        /// sViewTypeTypeToNameDict.
        /// </summary>
        private static Dictionary<KmView.KmViewType, string> m_sViewTypeTypeToNameDict = new Dictionary<KmView.KmViewType, string>()
        {
            {KmView.KmViewType.k2dSimpleProj,   KmView._cvtViewTypeToDisplayName(KmView.KmViewType.k2dSimpleProj)},
            {KmView.KmViewType.k2dExactProj,    KmView._cvtViewTypeToDisplayName(KmView.KmViewType.k2dExactProj)},
        };

        /// <summary>
        /// Коды результатов операций
        /// </summary>
        private static readonly Pelvira.hresult HR_OK = 0;
        /// <summary>
        /// Returned by read on a bad stream. ReadProjectionsSetupTemplate compares a loader result
        /// against it to decide when a stored project node is erased.
        /// </summary>
        private static readonly Pelvira.hresult HR_FAIL = unchecked((Pelvira.hresult)(-2147467259));
        /// <summary>
        /// Returned by read when the stream's major version is not 1. The template loaders treat
        /// this result apart from HR_FAIL: the stored data is kept as a proxy or skipped, not
        /// erased.
        /// </summary>
        private static readonly Pelvira.hresult HR_INCORRECT_VERSION = unchecked((Pelvira.hresult)(-2147173872));
        #endregion

        #region Поля - основные доки для создания видов
        /// <summary>
        /// Документ с объектами для создания видов
        /// </summary>
        private Pelvira.DatabaseServices.McDocument m_Document = null;

        /// <summary>
        /// Отображаемая и выбираемая в ComboBox`е коллекция видовых кубов для создания видов
        /// </summary>
        private System.Windows.Data.ListCollectionView m_ViewCubesCollView = null;

        /// <summary>
        /// Выбранный вид из миткеда видовых кубов
        /// </summary>
        private ViewCube3DVM m_SelectedViewCube;

        /// <summary>
        /// Объекты для создания видов в текущих границах видового куба
        /// </summary>
        private Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>> m_ViewCubeObjectsData
            = new Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>>();

        /// <summary>
        /// Виды миткеда для вывода в вида
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ViewCube3DVM> m_ViewCubesCollection
            = new System.Collections.ObjectModel.ObservableCollection<ViewCube3DVM>();

        /// <summary>
        /// Отображаемая и выбираемая в ComboBox`е коллекция видов - листов
        /// </summary>
        private System.Windows.Data.ListCollectionView m_SheetsCollView = null;

        /// <summary>
        /// Выбранный вид из коллекции видов - листов
        /// </summary>
        private SheetViewModel m_SelectedSheet;

        /// <summary>
        /// Виды - листы для отображения в ComboBox
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<SheetViewModel> m_SheetsCollection
            = new System.Collections.ObjectModel.ObservableCollection<SheetViewModel>();

        /// <summary>
        /// Тип вида
        /// </summary>
        private KmView.KmViewType m_SelectedViewType
            = KmView.KmViewType.k2dSimpleProj;

        /// <summary>
        /// Установка взаимного расположения всех создаваемых проекций
        /// </summary>
        private bool m_bInsertProjectionsRelativeToFrontProj = false;

        /// <summary>
        /// Масштаб будущих видов
        /// </summary>
        private string m_SelectedScale = string.Empty;

        /// <summary>
        /// Вычислить масштаб на основе рамки и масштаба рамки с учетом особенностей расположения проекций
        /// </summary>
        private bool m_bCalcScaleInDoc = true;

        /// <summary>
        /// Отображаемая и выбираемая в ComboBox`е коллекция масштабов создаваемых видов
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<string> m_ScalesCollection
            = new System.Collections.ObjectModel.ObservableCollection<string>();

        /// <summary>
        /// Отображаемая коллекция параметров создаваемых проекций
        /// </summary>
        private Dictionary<Pelvira.Mc3D.ViewDirection, ProjectionParamsViewModel> m_ViewDirToViewModelDict
            = new Dictionary<Pelvira.Mc3D.ViewDirection, ProjectionParamsViewModel>();

        /// <summary>
        /// Коллекция отображаемых параметров проекций
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ProjectionParamsViewModel> m_ProjectionParamsColl
            = new System.Collections.ObjectModel.ObservableCollection<ProjectionParamsViewModel>();

        /// <summary>
        /// Отображаемая и выбираемая коллекция масштабов создаваемых видов
        /// </summary>
        private System.Windows.Data.ListCollectionView m_ScalesCollView = null;

        /// <summary>
        /// Отображаемая коллекция проекций с параметрами для создания видов
        /// </summary>
        private System.Windows.Data.ListCollectionView m_ProjectionParamsCollView = null;

        /// <summary>
        /// Верхняя панель кнопок комманд, исполняемых на страницах проекций
        /// </summary>
        protected List<System.Windows.Input.ICommand> m_TopToolbarCommands = new List<System.Windows.Input.ICommand>();
        /// <summary>
        /// нижняя панель кнопок комманд
        /// </summary>
        protected List<System.Windows.Input.ICommand> m_LeftBottomToolbar_Commands = new List<System.Windows.Input.ICommand>();

        /// <summary>
        /// Выбранный элемент дерева
        /// </summary>
        private ViewProjectionTreeNodeBase m_SelectedNode;

        /// <summary>
        /// Заголовок колонки свойств
        /// </summary>
        private String m_PropHeader = string.Empty;
        /// <summary>
        /// Источник свойств
        /// </summary>
        private PropertySourceID m_PropSourceID = null;
        /// <summary>
        /// Менеджер состояний окна
        /// </summary>
        private StateManager m_StateManager = new StateManager();
        /// <summary>
        /// Количество состояний записанных в StateManager
        /// </summary>
        private string m_strStatesCount = string.Empty;
        /// <summary>
        /// коллекция свойств к отображению
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<KmProjectionPropertyViewModel> m_PropVMColl
            = new System.Collections.ObjectModel.ObservableCollection<KmProjectionPropertyViewModel>();
        /// <summary>
        /// Отображаемая группы свойств дерева
        /// </summary>
        private System.Windows.Data.ListCollectionView m_PropVMCollView = null;
        #endregion

        #region Поля - локальные и из базы шаблоны для создания видовых проекций
        /// <summary>
        /// Maps each saved template's display name to its id so that GetUniqueName can find names
        /// already in use. Every add or remove must also touch m_ProjectionsSetupWrapperDict and
        /// m_ProjectionsSetupWrapperColl.
        /// </summary>
        private Dictionary<string, Pelvira.McObjectId> m_ProjectionsSetupWrapperNameToIdDict
            = new Dictionary<string, Pelvira.McObjectId>();

        /// <summary>
        /// Id-to-wrapper map, the main store for saved templates. WriteProjectionsSetupTemplates
        /// matches project nodes against its keys, and the XML export enumerates it.
        /// </summary>
        private Dictionary<Pelvira.McObjectId, IProjectionsSetupWrapper> m_ProjectionsSetupWrapperDict
            = new Dictionary<Pelvira.McObjectId, IProjectionsSetupWrapper>();

        /// <summary>
        /// Bound list of saved templates in insertion order; ReplaceSettingsTemplate swaps an item
        /// in place so its position in the list is kept.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<IProjectionsSetupWrapper> m_ProjectionsSetupWrapperColl
            = new System.Collections.ObjectModel.ObservableCollection<IProjectionsSetupWrapper>();

        /// <summary>
        /// Добавленный пользователем в текущий набор настроек шаблон
        /// </summary>
        private ProjectionsSetupTemplate m_LocalTemplate;

        /// <summary>
        /// Project node whose child nodes each hold one saved template.
        /// </summary>
        private const string m_ProjectionsSetupTemplateRootNodeName = "projectionsRoot";
        /// <summary>
        /// Name given to child nodes created for templates that have no project node yet.
        /// </summary>
        private const string m_ProjectionsSetupTemplateChildNodeName = "projSetupTemplate";
        /// <summary>
        /// Child node property holding the template's serialized stream as a string.
        /// </summary>
        private const string m_NodePropertyMcStream = "mcStream";
        /// <summary>
        /// Child node property holding the template's display name, used for proxy templates whose
        /// stream could not be read.
        /// </summary>
        private const string m_NodePropertyName = "name";
        /// <summary>
        /// Root element name written on XML export and required on XML import.
        /// </summary>
        private const string m_XmlNodeName = "Templates";
        #endregion

        #region Поля - конфигурация типов в проекте
        /// <summary>
        /// Element types the projections cover; filled by GetElementTypeColl and passed both to the
        /// local template and to each projection view model.
        /// </summary>
        private List<RfElementType> m_ElTypeColl = new List<RfElementType>();
        #endregion

        #region Конструктор и деструктор
        /// <summary>
        /// Steps depend on earlier ones: the collection views must exist before Document fills
        /// them, and m_LocalTemplate must exist before AddState, because write dereferences
        /// LocalTemplate without a null check.
        /// </summary>
        public CreateProjectionViews_DialogViewModel(Pelvira.DatabaseServices.McDocument doc)
        {
            // Undo and redo sit on the top toolbar; RaiseCmdsCanExecute refreshes their enabled
            // state whenever the property list is rebuilt.
            m_TopToolbarCommands.Add(new KmProjectionViewUndoCommand());
            m_TopToolbarCommands.Add(new KmProjectionViewRedoCommand());

            // GetDefaultView returns the shared default view of the collection; the "as" cast
            // gives null for any other view type, hence the null checks before configuring it.
            m_ViewCubesCollView = System.Windows.Data.CollectionViewSource.GetDefaultView(m_ViewCubesCollection)
                            as System.Windows.Data.ListCollectionView;
            if (null != m_ViewCubesCollView)
            {
                m_ViewCubesCollView.SortDescriptions.Add(
                new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
            }

            m_SheetsCollView = System.Windows.Data.CollectionViewSource.GetDefaultView(m_SheetsCollection)
                            as System.Windows.Data.ListCollectionView;
            if (null != m_SheetsCollView)
            {
                m_SheetsCollView.SortDescriptions.Add(
                new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
            }

            // Projection rows are sorted by DisplayName, grouped by IsIsometricView so
            // orthographic and isometric directions form separate groups, and filtered to
            // available ones.
            m_ProjectionParamsCollView
                    = System.Windows.Data.CollectionViewSource.GetDefaultView(m_ProjectionParamsColl)
                            as System.Windows.Data.ListCollectionView;
            if (null != m_ProjectionParamsCollView)
            {
                m_ProjectionParamsCollView.SortDescriptions.Add(
                    new System.ComponentModel.SortDescription("DisplayName", System.ComponentModel.ListSortDirection.Ascending));

                System.Windows.Data.PropertyGroupDescription substationGroupDescription = new System.Windows.Data.PropertyGroupDescription();
                substationGroupDescription.PropertyName = "IsIsometricView";
                m_ProjectionParamsCollView.GroupDescriptions.Add(substationGroupDescription);

                // ProjectionsCollectionFilter hides every row whose IsAvailable is false, such as
                // directions not offered for the chosen view type.
                m_ProjectionParamsCollView.Filter = ProjectionsCollectionFilter;
            }
            // ListCollectionView implements ICollectionViewLiveShaping, so a null reference is the
            // only way this check fails. Live filtering on IsAvailable re-applies the filter when
            // that property changes, without a manual Refresh.
            System.ComponentModel.ICollectionViewLiveShaping liveShaping = m_ProjectionParamsCollView;
            if (liveShaping != null)
            {
                liveShaping.IsLiveFiltering = true;
                liveShaping.LiveFilteringProperties.Add("IsAvailable");
            }

            // Scale strings get a custom comparer rather than a SortDescription, so their order
            // comes from ScalesComparator, not from plain string order.
            m_ScalesCollView = System.Windows.Data.CollectionViewSource.GetDefaultView(m_ScalesCollection)
                            as System.Windows.Data.ListCollectionView;
            if (null != m_ScalesCollView)
            {
                m_ScalesCollView.CustomSort = new ScalesComparator();
            }

            m_LeftBottomToolbar_Commands.Add(new HelpCommand(HELP_ID));

            // Types are loaded before the local template because
            // AddSpecTypeSettingsToAllProjections needs them to create per-type settings in each
            // projection.
            m_ElTypeColl = GetElementTypeColl();

            // The local template starts with settings for all nine directions, the same set and
            // order used for the projection view models below.
            m_LocalTemplate = GetDefaultProjectionSetupTemplate("Локальный шаблон");
            m_LocalTemplate.AddSpecTypeSettingsToAllProjections(m_ElTypeColl);

            // Saved templates are read from the current project before any document-dependent
            // state is built.
            ReadProjectionsSetupTemplate();

            // Setting Document fills the view cubes and sheets. With exactly one cube it is
            // selected, and then the first non-model sheet is selected, which runs CalcScaleInDoc
            // once because m_bCalcScaleInDoc is still true.
            Document = doc;

            // Assigns the field directly, not through ViewCubeObjectsData, so
            // OnViewCubeObjectsDataChanged is not raised here.
            m_ViewCubeObjectsData = GetObjectsDataFromViewCube();

            // Each call adds one view model to both m_ViewDirToViewModelDict, which read uses to
            // restore the selected node, and m_ProjectionParamsColl, the bound list.
            AddProjectionVMToCollection(Pelvira.Mc3D.ViewDirection.Top,        m_ElTypeColl); //вид сверху
            AddProjectionVMToCollection(Pelvira.Mc3D.ViewDirection.Back,       m_ElTypeColl); //вид сзади
            AddProjectionVMToCollection(Pelvira.Mc3D.ViewDirection.Left,       m_ElTypeColl); //вид слева
            AddProjectionVMToCollection(Pelvira.Mc3D.ViewDirection.Front,      m_ElTypeColl); //вид спереди
            AddProjectionVMToCollection(Pelvira.Mc3D.ViewDirection.Right,      m_ElTypeColl); //вид справа
            AddProjectionVMToCollection(Pelvira.Mc3D.ViewDirection.IsoBottomLeft,  m_ElTypeColl); //вид спереди слева
            AddProjectionVMToCollection(Pelvira.Mc3D.ViewDirection.IsoBottomRight, m_ElTypeColl); //вид спереди справа
            AddProjectionVMToCollection(Pelvira.Mc3D.ViewDirection.IsoTopRight,  m_ElTypeColl); //вид сзади справа
            AddProjectionVMToCollection(Pelvira.Mc3D.ViewDirection.IsoTopLeft,   m_ElTypeColl); //вид сзади слева

            //Подписываемся на изменения IsChecked каждой проекции
            foreach (ProjectionParamsViewModel projVm in m_ProjectionParamsColl)
            {
                // Each projection's check change re-notifies IsAnyProjectionChecked, keeping that
                // property's validation and bindings current.
                if (null != projVm)
                {
                    projVm.OnIsCheckedChanged += ProjParams_OnIsCheckedChanged;
                    Pelvira.Wpf.Controls.IPathLinesUtils.BuildPathLines(projVm);
                }
            }

            // Scales come from the current style; null or empty names are skipped. The list view
            // orders them through ScalesComparator.
            List<string> liScales = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.GetScales();
            if (null != liScales)
            {
                foreach (string strScale in liScales)
                {
                    if (!string.IsNullOrEmpty(strScale))
                        m_ScalesCollection.Add(strScale);
                }
            }

            #region Правила проверки корректности заполнения
            // Each rule returns an error message or null when valid; the dialog needs a view cube,
            // a sheet and at least one checked projection.
            base.AddPropertyValidationRule(() => this.SelectedViewCube, SelectedViewCube_ValidationRule);
            base.AddPropertyValidationRule(() => this.SelectedSheet, SelectedSheet_ValidationRule);
            base.AddPropertyValidationRule(() => this.IsAnyProjectionChecked, IsAnyProjectionChecked_ValidationRule);
            #endregion


            // Properties on the right are grouped and sorted by GroupName.
            m_PropVMCollView = System.Windows.Data.CollectionViewSource.GetDefaultView(m_PropVMColl) as System.Windows.Data.ListCollectionView;
            if (null != m_PropVMCollView)
            {
                m_PropVMCollView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("GroupName"));
                m_PropVMCollView.SortDescriptions.Add(
                    new System.ComponentModel.SortDescription("GroupName", System.ComponentModel.ListSortDirection.Ascending));
            }

            // Subscribed before the first AddState so that every later undo or redo restores
            // through OnStateChanged.
            this.StateManager.StateChanged += OnStateChanged;

            // false only sets the source id without building the property list; with no node
            // selected the source is null and the list stays empty.
            Update_PropSourceID(false);
            Update_PropHeader();

            ReadFromRegistry();

            // Records the starting snapshot, so undoing the first edit returns the dialog to this
            // state.
            AddState();
        }

        /// <summary>
        /// Raised by UpdateProjViewIncludedObjects after each attempt to set an inclusion flag,
        /// after a template change and after each state restore, so listeners refresh their
        /// included checkmarks.
        /// </summary>
        public event EventHandler OnProjViewIncludedObjectsChanged;
        
        #endregion

        #region Свойства и события

        public string HelpID { get { return HELP_ID; } }
        public IEnumerable<System.Windows.Input.ICommand> LeftBottomToolbar_Commands
        { get { return m_LeftBottomToolbar_Commands; } }

        /// <summary>
        /// Документ в котором ищем видовые кубы для создания видов
        /// </summary>
        public Pelvira.DatabaseServices.McDocument Document
        {
            get 
            { 
                return m_Document; 
            }
            private set 
            {
                // Reference comparison; a new document clears and refills both the view cube and
                // sheet lists. The setter is private and only the constructor assigns it.
                if (value != m_Document)
                {
                    m_Document = value;
                    UpdateViewCubesColl(m_Document);
                    UpdateSheetsColl(m_Document);
                }
            }
        }

        #region Видовые кубы
        /// <summary>
        /// Коллекция видовых кубов для отображения
        /// </summary>
        public System.Windows.Data.ListCollectionView ViewCubesCollView
        {
            get { return m_ViewCubesCollView; }
        }
        /// <summary>
        /// Выбранный видовой куб
        /// </summary>
        public ViewCube3DVM SelectedViewCube
        {
            get { return m_SelectedViewCube; }
            set
            {
                // The old cube is un-highlighted before the new one is highlighted. The objects
                // data is recomputed, raising OnViewCubeObjectsDataChanged, before
                // SelectedViewCube itself is notified.
                if (value != m_SelectedViewCube)
                {
                    if (null != m_SelectedViewCube)
                        m_SelectedViewCube.Highlight(false);
                    m_SelectedViewCube = value;
                    if (null != m_SelectedViewCube)
                        m_SelectedViewCube.Highlight(true);
                    ViewCubeObjectsData = GetObjectsDataFromViewCube();
                    this.NotifyPropertyChanged(() => this.SelectedViewCube);
                }
            }
        }

        /// <summary>
        /// Видовой куб из выбранного в коллекции ViewCube3D
        /// </summary>
        public Km3dViewCube ViewCube
        {
            // Null when no cube is selected; otherwise the underlying cube of the selected view
            // model.
            get
            {
                var vc = SelectedViewCube;
                if (null != vc)
                    return vc.ViewCube3D;
                else
                    return null;
            }
        }

        /// <summary>
        /// Данные по объектам находящимся в рамке выбранного видового куба
        /// </summary>
        public Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>> ViewCubeObjectsData
        {
            get { return m_ViewCubeObjectsData; }
            // The event fires on every assignment, with null event args, even when the same
            // dictionary is assigned again.
            private set 
            {
                m_ViewCubeObjectsData = value;
                if (null != OnViewCubeObjectsDataChanged)
                    OnViewCubeObjectsDataChanged(this, null);
            }
        }
        public event EventHandler OnViewCubeObjectsDataChanged;
        #endregion


        #region Листы для вывода видов
        /// <summary>
        /// Коллекция видов (листов) для отображения
        /// </summary>
        public System.Windows.Data.ListCollectionView SheetsCollView
        {
            get { return m_SheetsCollView; }
        }
        /// <summary>
        /// Выбранный вид
        /// </summary>
        public SheetViewModel SelectedSheet
        {
            get { return m_SelectedSheet; }
            set
            {
                // Setting the same sheet again does nothing. A new non-null sheet triggers the
                // scale calculation only while m_bCalcScaleInDoc is set.
                if (value != m_SelectedSheet)
                {
                    m_SelectedSheet = value;
                    this.NotifyPropertyChanged(() => this.SelectedSheet);
                    if (null != m_SelectedSheet && m_bCalcScaleInDoc)
                    {
                        //вычислить масштаб, основываясь на масштабе рамки для чертежа, на котором строят вид
                        m_bCalcScaleInDoc = false;//только в первый раз перевычисляем
                        CalcScaleInDoc();
                    }
                }
            }
        }
        #endregion


        #region Опции создания проекций
        /// <summary>
        /// Установка взаимного расположения всех создаваемых проекций
        /// </summary>
        public bool InsertProjectionsRelativeToFrontProj
        {
            get
            { return m_bInsertProjectionsRelativeToFrontProj; }
            set
            {
                // A real change goes through with includeProjections true, so every projection is
                // checked or unchecked to match and one undo state is added.
                if (value != m_bInsertProjectionsRelativeToFrontProj)
                    SetInsertProjectionsRelativeToFrontProj(value, true);
            }
        }
        /// <summary>
        /// With includeProjections false only the flag and its notification change.
        /// SetLocalTemplate and read use this to avoid touching projections or pushing new undo
        /// states while restoring.
        /// </summary>
        private void SetInsertProjectionsRelativeToFrontProj(bool value, bool includeProjections)
        {
            m_bInsertProjectionsRelativeToFrontProj = value;
            if (includeProjections)
                OnInsertProjectionsChanged(m_bInsertProjectionsRelativeToFrontProj);
            this.NotifyPropertyChanged(() => this.InsertProjectionsRelativeToFrontProj);
        }

        /// <summary>
        /// Словарь типов видов для ЗАРЕГЕСТРИРОВАННЫХ типов
        /// </summary>
        public static Dictionary<KmView.KmViewType, string> sViewTypeTypeToNameDict
        {
            get { return m_sViewTypeTypeToNameDict; }
        }
        /// <summary>
        /// Тип выбранного вида
        /// </summary>
        public KmView.KmViewType SelectedViewType
        {
            get { return m_SelectedViewType; }
            // The new type is mirrored into LocalTemplate.ViewType and each projection recomputes
            // IsAvailable against it. Refresh is called only when live filtering is off, because
            // live filtering already re-filters on IsAvailable.
            set
            {
                if (value != m_SelectedViewType)
                {
                    m_SelectedViewType = value;
                    if (null != LocalTemplate)
                        LocalTemplate.ViewType = value;

                    this.NotifyPropertyChanged(() => this.SelectedViewType);
                    foreach (ProjectionParamsViewModel projParam in m_ProjectionParamsColl)
                    {
                        if (null != projParam)
                            projParam.Recalc_IsAvailable(this);
                    }
                    if (null != ProjectionParamsCollView)
                    {
                        var colView = ProjectionParamsCollView as System.ComponentModel.ICollectionViewLiveShaping;
                        if (colView == null || (colView != null && colView.IsLiveFiltering != true))
                        { ProjectionParamsCollView.Refresh(); }
                    }
                }
            }
        }
        #endregion

        #region Настройка масштаба вывода
        /// <summary>
        /// Коллекция масштабов для отображения
        /// </summary>
        public System.Windows.Data.ListCollectionView ScalesCollView
        {
            get { return m_ScalesCollView; }
        }
        /// <summary>
        /// Выбранный масштаб
        /// </summary>
        public string SelectedScale
        {
            get { return m_SelectedScale; }
            set
            {
                // SetScale parses and normalizes the text, so the stored value may differ from the
                // string assigned, or stay unchanged if it cannot be parsed.
                if (value != m_SelectedScale)
                    SetScale(value);
            }
        }
        #endregion

        #region Параметры проекций
        /// <summary>
        /// Коллекция параметров проекций
        /// </summary>
        public System.Windows.Data.ListCollectionView ProjectionParamsCollView
        {
            get { return m_ProjectionParamsCollView; }
        }
        #endregion

        #region Характеристики, связанные с выбранными проекциями(После выбора коллекцию проекций свойства изменяются)
        /// <summary>
        /// Проверка на то, что выбрана хотя бы одна проекция
        /// </summary>
        public bool IsAnyProjectionChecked
        {
            // Counts a projection as checked even if it is unavailable for the current view type;
            // CheckedProjParamsList, by contrast, needs both flags.
            get
            {
                if (null != m_ProjectionParamsColl)
                {
                    foreach (ProjectionParamsViewModel projViewModel in m_ProjectionParamsColl)
                    {
                        if (null != projViewModel && projViewModel.IsChecked)
                            return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Проекции с параметрами, выбранные для создания
        /// </summary>
        public List<ProjectionSettings> CheckedProjParamsList
        {
            // Returns settings from the local template for projections that are both checked and
            // available, in the order of m_ProjectionParamsColl rather than the sorted view. A
            // null LocalTemplate breaks out at the first match and yields an empty list.
            get
            {
                var liProjParams = new List<ProjectionSettings>();
                if (null != m_ProjectionParamsColl)
                {
                    foreach (ProjectionParamsViewModel projViewModel in m_ProjectionParamsColl)
                    {
                        if (null != projViewModel && true == projViewModel.IsChecked && true == projViewModel.IsAvailable)
                        {
                            ProjectionSettings projSettings;
                            if (null == LocalTemplate)
                                break;
                            else if (LocalTemplate.GetProjectionSettings(projViewModel.ViewDirection, out projSettings))
                                liProjParams.Add(projSettings);
                        }
                    }
                }
                return liProjParams;
            }
        }
        #endregion

        #region Отображение и выбор проекций
        /// <summary>
        /// Команды верхней панели
        /// </summary>
        public IEnumerable<System.Windows.Input.ICommand> TopToolbarCommands
        { get { return m_TopToolbarCommands; } }

        /// <summary>
        /// Текущий выделенный элемент дерева
        /// </summary>
        public ViewProjectionTreeNodeBase SelectedNode
        {
            get { return m_SelectedNode; }
            // User selection always rebuilds the property list; read calls SetSelectedNode with
            // false to defer that rebuild.
            set { SetSelectedNode(value, true); }
        }

        private PropertySourceID PropSourceID
        {
            get { return m_PropSourceID; }
            // Kept private; outside callers change the source only by changing SelectedNode or
            // LocalTemplate.
            set { SetPropSourceID(value, true); }
        }
        #endregion

        #region Свойства ячеек справа (Свойства проекции/объекта...)
        /// <summary>
        /// Заголовок колонки свойств
        /// </summary>
        public string PropHeader
        {
            get { return m_PropHeader; }
            set
            {
                if (value != m_PropHeader)
                {
                    m_PropHeader = value;
                    this.NotifyPropertyChanged(() => this.PropHeader);
                }
            }
        }
        #endregion

        #region Менеджер операций отмены/возврата
        public StateManager StateManager { get { return m_StateManager; } }
        /// <summary>
        /// Количество состояний записанных в StateManager
        /// </summary>
        public string StatesCount
        {
            get { return m_strStatesCount; }
            private set
            {
                m_strStatesCount = value;
                this.NotifyPropertyChanged(() => this.StatesCount);
            }
        }
        #endregion

        #region Коллекция и представление коллекции свойств
        /// <summary>
        /// Коллекция свойств
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<KmProjectionPropertyViewModel> PropVMColl
        { get { return m_PropVMColl; } }

        /// <summary>
        /// Ссылка на коллекцию свойств
        /// </summary>
        public System.Windows.Data.ListCollectionView PropVMCollView { get { return m_PropVMCollView; } }
        #endregion

        #region Реализация IPropertyVMSupport
        public KmViewInstance ViewInstance
        {
            // The dialog edits template settings, not an existing view, so there is no view
            // instance to hand to property view models.
            get { return null; }
        }

        public ProjectionSettings ProjSettings
        {
            get
            {
                // Settings of the projection that owns the selected tree node, found through the
                // node's top-level ancestor. Null when nothing is selected, there is no template,
                // or the ancestor lookup fails.
                ProjectionSettings projectionSettings = null;
                ProjectionParamsViewModel topLevelNode;
                if (null != SelectedNode &&
                    null != LocalTemplate &&
                    SelectedNode.GetTopLevelTreeNode(out topLevelNode))
                {
                    LocalTemplate.GetProjectionSettings(topLevelNode.ViewDirection, out projectionSettings);
                }
                return projectionSettings;
            }
        }
        #endregion

        #region Локальный и выбранный над сохраненных шаблонов
        public ProjectionsSetupTemplate LocalTemplate
        {
            get { return m_LocalTemplate; }
            // Public assignment updates the property source and raises
            // OnProjViewIncludedObjectsChanged; ApplySettingsTemplate passes false instead.
            set { SetLocalTemplate(value, true); }
        }
        #endregion

        #region Коллекция шаблонов настроек вывода проекций
        public Dictionary<Pelvira.McObjectId, IProjectionsSetupWrapper> ProjectionsSetupWrapperDict
        {
            get { return m_ProjectionsSetupWrapperDict; }
        }
        public System.Collections.ObjectModel.ObservableCollection<IProjectionsSetupWrapper> ProjectionsSetupWrapperColl
        {
            get { return m_ProjectionsSetupWrapperColl; }
        }
        #endregion

        #endregion

        /// <summary>
        /// Сбросить параметры у выделенного свойства
        /// </summary>
        public void ClearPropertyOverride(KmProjectionPropertyViewModel propertyVM)
        {
            // Follows the chain from the selected object node to its projection and then to its
            // type settings, returning silently at any missing link. Only a lowest-level object
            // node qualifies.
            if (null == LocalTemplate)
                return;
            var objParamVM = this.SelectedNode as ObjectParamsViewModel;
            if (null == objParamVM)
                return;
            ProjectionParamsViewModel projParamVM;
            if (!objParamVM.GetTopLevelTreeNode(out projParamVM))
                return;
            ProjectionSettings projSettings;
            if (!LocalTemplate.GetProjectionSettings(projParamVM.ViewDirection, out projSettings))
                return;
            SpecTypeSettings specTypeSettings;
            if (!projSettings.SpecTypeSettingsDict.TryGetValue(objParamVM.SpecTypeID, out specTypeSettings))
                return;
            // Clears one property's override for this object only; the following AddState makes
            // the reset undoable.
            specTypeSettings.ClearObjectPropertyOverride(propertyVM.PropID, objParamVM.ID);
            this.AddState();
        }

        /// <summary>
        /// Сбросить параметры у выделенного объекта
        /// </summary>
        public void ClearPropertiesOverride(ObjectParamsViewModel objVM)
        {
            // Same chain as ClearPropertyOverride, but starting from the given object node instead
            // of the selection, and clearing every override of that object.
            if (null == LocalTemplate)
                return;
            ProjectionParamsViewModel projParamVM;
            if (!objVM.GetTopLevelTreeNode(out projParamVM))
                return;
            ProjectionSettings projSettings;
            if (!LocalTemplate.GetProjectionSettings(projParamVM.ViewDirection, out projSettings))
                return;
            SpecTypeSettings specTypeSettings;
            if (!projSettings.SpecTypeSettingsDict.TryGetValue(objVM.SpecTypeID, out specTypeSettings))
                return;
            specTypeSettings.ClearPropertiesOverride(objVM.ID);
            this.AddState();
        }

        #region Методы - основные доки для создания видов
        /// <summary>
        /// Добавить VM в коллекцию создаваемых видовых проекций
        /// </summary>
        /// <param name="viewDir">Направление проекции</param>
        /// <param name="elTypeColl">Типы элементов проекта</param>
        private void AddProjectionVMToCollection(Pelvira.Mc3D.ViewDirection viewDir, List<RfElementType> elTypeColl)
        {
            // The view model receives this dialog so it can query inclusion and availability; the
            // dictionary is keyed by direction and the list keeps insertion order.
            var view = new ProjectionParamsViewModel(
                this,
                viewDir,
                elTypeColl);
            m_ViewDirToViewModelDict[viewDir] = view;
            m_ProjectionParamsColl.Add(view);
        }

        private void UpdateProjViewIncludedObjects()
        {
            // Raised with EventArgs.Empty; callers run it from finally blocks so it fires even
            // when nothing changed.
            if (null != OnProjViewIncludedObjectsChanged)
                OnProjViewIncludedObjectsChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// False whenever the template, the direction's settings or the type's settings are
        /// missing; otherwise the per-object flag from the type settings.
        /// </summary>
        public bool GetIsIncludedObject(
            Pelvira.Mc3D.ViewDirection viewDir, SpecTypeID typeID, Pelvira.McObjectId objID)
        {
            if (null == LocalTemplate)
                return false;
            ProjectionSettings projSettings;
            if (!LocalTemplate.GetProjectionSettings(viewDir, out projSettings))
                return false;
            SpecTypeSettings specTypeSettings;
            if (!projSettings.SpecTypeSettingsDict.TryGetValue(typeID, out specTypeSettings))
                return false;
            return specTypeSettings.GetIsIncluded(objID);
        }
        /// <summary>
        /// Returns only the type-level flag; the second value reported by GetIsIncluded is read and
        /// discarded.
        /// </summary>
        public bool GetIsIncludedObjectType(Pelvira.Mc3D.ViewDirection viewDir, SpecTypeID typeID)
        {
            bool bIsIncluded = false;
            if (null == LocalTemplate)
                return bIsIncluded;
            ProjectionSettings projSettings;
            if (!LocalTemplate.GetProjectionSettings(viewDir, out projSettings))
                return bIsIncluded;
            SpecTypeSettings specTypeSettings;
            if (!projSettings.SpecTypeSettingsDict.TryGetValue(typeID, out specTypeSettings))
                return bIsIncluded;
            bool bProjectionIncluded = false;
            specTypeSettings.GetIsIncluded(out bIsIncluded, out bProjectionIncluded);
            return bIsIncluded;
        }
        public bool GetIsIncludedProjection(Pelvira.Mc3D.ViewDirection viewDir)
        {
            if (null == LocalTemplate)
                return false;
            return LocalTemplate.GetIsIncluded(viewDir);
        }

        /// <summary>
        /// The flag is written and an undo state added only when it actually changes, so the
        /// history grows only for real edits. Exceptions are swallowed, and the finally block
        /// always notifies listeners.
        /// </summary>
        public void SetIsIncludedObject(Pelvira.Mc3D.ViewDirection viewDir, SpecTypeID typeID,
            Pelvira.McObjectId objID, bool bInclude)
        {
            try
            {
                if (null == LocalTemplate)
                    return;
                ProjectionSettings projSettings;
                if (!LocalTemplate.GetProjectionSettings(viewDir, out projSettings))
                    return;
                SpecTypeSettings specTypeSettings;
                if (!projSettings.SpecTypeSettingsDict.TryGetValue(typeID, out specTypeSettings))
                    return;
                if (specTypeSettings.GetIsIncluded(objID) != bInclude)
                {
                    specTypeSettings.SetIsIncluded(objID, bInclude);
                    AddState();
                }
            }
            catch
            { }
            finally
            { UpdateProjViewIncludedObjects(); }
        }
        /// <summary>
        /// A null type id returns at once, yet finally still raises the inclusion event; as with
        /// objects, a state is pushed only on a real change.
        /// </summary>
        public void SetIsIncludedObjectType(Pelvira.Mc3D.ViewDirection viewDir, SpecTypeID typeID, bool bInclude)
        {
            try
            {
                if (null == typeID)
                    return;
                if (null == LocalTemplate)
                    return;
                ProjectionSettings projSettings;
                if (!LocalTemplate.GetProjectionSettings(viewDir, out projSettings))
                    return;
                SpecTypeSettings specTypeSettings;
                if (!projSettings.SpecTypeSettingsDict.TryGetValue(typeID, out specTypeSettings))
                    return;
                bool bIsIncluded;
                bool bProjectionIncluded;
                specTypeSettings.GetIsIncluded(out bIsIncluded, out bProjectionIncluded);
                if (bIsIncluded != bInclude)
                {
                    specTypeSettings.SetIsIncluded(bInclude);
                    AddState();
                }
            }
            catch
            { }
            finally
            { UpdateProjViewIncludedObjects(); }
        }
        /// <summary>
        /// addState false lets a caller change several projections and record them as a single undo
        /// step.
        /// </summary>
        public void SetIsIncludedProjectionView(Pelvira.Mc3D.ViewDirection viewDir, bool bInclude, bool addState)
        {
            try
            {
                if (null == LocalTemplate)
                    return;
                ProjectionSettings projSettings;
                // The settings lookup only confirms that the direction exists in the template;
                // inclusion itself is read and written on the template.
                if (!LocalTemplate.GetProjectionSettings(viewDir, out projSettings))
                    return;
                if (LocalTemplate.GetIsIncluded(viewDir) != bInclude)
                {
                    LocalTemplate.SetIsIncluded(viewDir, bInclude);
                    if (addState)
                        AddState();
                }
            }
            catch
            { }
            finally
            { UpdateProjViewIncludedObjects(); }
        }
        #endregion


        #region Элементы для ViewCube3DVM и получения его данных для формирования коллекции объектов
        private void UpdateViewCubesColl(Pelvira.DatabaseServices.McDocument doc)
        {
            // The selection is cleared after the list, which un-highlights the old cube and resets
            // the objects data to an empty dictionary.
            m_ViewCubesCollection.Clear();
            this.SelectedViewCube = null;
            if (null == doc)
                return;
            List<Km3dViewCube> liViewCube3D = KmUtil.GetAllViewCubesInDoc(doc);
            if (null == liViewCube3D)
                return;
            if (liViewCube3D.Count <= 0)
                return;
            foreach (Km3dViewCube viewCube3D in liViewCube3D)
            {
                if (null != viewCube3D)
                    m_ViewCubesCollection.Add(new ViewCube3DVM(viewCube3D));
            }
            // Auto-selection happens only for a single cube: with one cube it is chosen at once;
            // with two or more, the validation error stays until the user picks one.
            if (m_ViewCubesCollection.Count == 1)
                this.SelectedViewCube = m_ViewCubesCollection[0];
        }
        /// <summary>
        /// На основе выбранного вида получить данные об объектах в рамке
        /// </summary>
        private Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>> GetObjectsDataFromViewCube()
        {
            // Groups the cube's objects by SpecTypeID. Objects with no readable data or no type
            // are skipped; with no cube selected the result is an empty dictionary, not null.
            var resDict = new Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>>();
            if (null != SelectedViewCube)
            {
                foreach (Pelvira.McObjectId mcObjectId in SelectedViewCube.ViewCube3D.GetObjectsInViewCube())
                {
                    var oData = GetViewCubeObjectData(mcObjectId);
                    if (null == oData || null == oData.SpecTypeID)
                        continue;
                    List<ViewProjection_ViewCubeObjectData> liData;
                    // The first object of a type creates its list; an entry present with a null
                    // list is replaced the same way.
                    if (!resDict.TryGetValue(oData.SpecTypeID, out liData) || null == liData)
                    {
                        liData = new List<ViewProjection_ViewCubeObjectData>();
                        resDict[oData.SpecTypeID] = liData;
                    }
                    liData.Add(oData);
                }

                //сортируем объекты каждого типа по позиции
                foreach (List<ViewProjection_ViewCubeObjectData> liData in resDict.Values)
                {
                    // Within each type, objects are ordered by PartPosition using
                    // AlphanumComparatorFast.Compare.
                    if (null != liData)
                        liData.Sort((x, y) => AlphanumComparatorFast.Compare(x.PartPosition, y.PartPosition));
                }
            }
            return resDict;
        }

        /// <summary>
        /// Данные об объекте под указанным Id
        /// </summary>
        /// <param name="mcObjectId">Id объекта</param>
        private ViewProjection_ViewCubeObjectData GetViewCubeObjectData(Pelvira.McObjectId mcObjectId)
        {
            // The object must be a generic instance with a meta object; otherwise null is returned
            // and GetObjectsDataFromViewCube skips it.
            var iKmGenObjInst = Pelvira.DatabaseServices.McObjectManager.GetObject(mcObjectId) as IKmGenericObjInst;
            if (null == iKmGenObjInst)
                return null;
            IKmGenericMetaObj iMetaObj = null;
            if (iKmGenObjInst.KmO != null)
                iMetaObj = iKmGenObjInst.KmO.MetaObj;
            if (iMetaObj == null)
                return null;
            // The type key combines the meta object's base type id and object type id, so objects
            // of the same object type under different base types land in separate groups.
            SpecTypeID typeID = new SpecTypeID(iMetaObj.BaseTypeID, iMetaObj.ObjectTypeID);
            string sPartName = iMetaObj.GetInfoName();
            string sPartPosition = iMetaObj.PartPosition;
            return new ViewProjection_ViewCubeObjectData(typeID, mcObjectId, sPartName, sPartPosition);
        }
        #endregion

        #region Элементы для формировании коллекции листов для вывода проекций
        private void UpdateSheetsColl(Pelvira.DatabaseServices.McDocument doc)
        {
            m_SheetsCollection.Clear();
            // Clearing the selection first means the later assignment of firstItem always reaches
            // the setter, even when the same sheet would be chosen again.
            this.SelectedSheet = null;
            if (null == doc)
                return;
            List<Pelvira.McObjectId> lSheets = doc.GetSheets();
            if (null == lSheets)
                return;
            if (lSheets.Count <= 0)
                return;
            // Every sheet is listed, model included, but only the first non-model sheet in
            // document order becomes the default. If all sheets are model sheets, the selection
            // stays null and validation reports it.
            SheetViewModel firstItem = null;
            foreach (Pelvira.McObjectId id in lSheets)
            {
                // Null ids are skipped; so are ids that the documents manager cannot resolve.
                if (false == id.IsNull)
                {
                    var sheet = Pelvira.DatabaseServices.McDocumentsManager.GetDocument(id);
                    if (null != sheet)
                    {
                        var item = new SheetViewModel(sheet);
                        m_SheetsCollection.Add(item);
                        if (null == firstItem && false == item.IsModel)
                            firstItem = item;
                    }
                }
            }
            this.SelectedSheet = firstItem;
        }
        #endregion
        /// <summary>
        /// Выбрать в комбобоксе указанный видовой куб
        /// </summary>
        /// <param name="viewCubeForSelection">видовой куб в модели</param>
        public bool SelectViewCube(Km3dViewCube viewCubeForSelection)
        {
            // Returns false only for a null argument or a missing list; once the loop has run it
            // returns true, even when no cube matched and the selection was set to null.
            if (null == viewCubeForSelection)
                return false;
            if (null == m_ViewCubesCollection)
                return false;
            ViewCube3DVM viewCubeVM = null;
            foreach (ViewCube3DVM viewCube3DVM in m_ViewCubesCollection)
            {
                // Matches by cube ID, not by reference, and does not stop at the first hit, so
                // with repeated IDs the last match wins.
                if (null != viewCube3DVM && null != viewCube3DVM.ViewCube3D && 
                    viewCube3DVM.ViewCube3D.ID == viewCubeForSelection.ID)
                {
                    viewCubeVM = viewCube3DVM;
                }
            }
            this.SelectedViewCube = viewCubeVM;
            return true;
        }
        #region Реагирование на события VM элементов

        /// <summary>
        /// Реагирование на выбор/невыбор всех проекций при нажатии на чекбокс опции
        /// </summary>
        private void OnInsertProjectionsChanged(bool value)
        {
            // Brings every projection to the new value through SetIsIncluded with false; one
            // AddState after the loop records the whole batch as a single undo step.
            if (null == m_ProjectionParamsColl)
                return;
            foreach (ProjectionParamsViewModel projParam in m_ProjectionParamsColl)
            {
                if (null != projParam && projParam.IsChecked != value)
                {
                    projParam.SetIsIncluded(value, false);
                }
            }
            AddState();
        }

        /// <summary>
        /// Реагирование на изменение отметки проекции в коллекции проекций
        /// </summary>
        /// <param name="sender">ViewModel проекции</param>
        /// <param name="e">новое значение отметки</param>
        private void ProjParams_OnIsCheckedChanged(object sender, bool e)
        {
            // The boolean argument is ignored; the property is recomputed from all projections
            // when read.
            this.NotifyPropertyChanged(() => IsAnyProjectionChecked);
        }
        #endregion

        #region Правила проверки корректности заполнения
        /// <summary>
        /// Null means valid; the returned resource string is the message shown for an invalid
        /// field.
        /// </summary>
        private string SelectedViewCube_ValidationRule()
        {
            if (null == SelectedViewCube)
                return Resources.Strings.Error_ViewCubeIsNotSelected;
            return null;
        }
        private string SelectedSheet_ValidationRule()
        {
            if (null == SelectedSheet)
                return Resources.Strings.Error_SheetIsNotSelected;
            return null;
        }
        private string IsAnyProjectionChecked_ValidationRule()
        {
            if (!IsAnyProjectionChecked)
                return Resources.Strings.Error_AtLeastOneProjectionMustBeSelected;
            return null;
        }
        #endregion

        #region Определение масштаба проекции
        /// <summary>
        /// Вычислить масштаб проекций, основываясь на масштабе рамки для чертежа, на котором строят видовые проекции
        /// </summary>
        private void CalcScaleInDoc()
        {
            // Needs a selected cube and a selected sheet with a non-null id; any missing piece
            // leaves the scale unchanged.
            if (null == m_SelectedViewCube)
                return;
            if (null == m_SelectedSheet)
                return;
            if (m_SelectedSheet.ID.IsNull)
                return;
            var vc = m_SelectedViewCube.ViewCube3D;
            if (null == vc)
                return;

            double dScale = 0.0;
            string strScale = string.Empty;
            // Only the string form of the computed scale is used; the numeric output is discarded.
            vc.CalculateScaleInDoc(m_SelectedSheet.ID, out dScale, out strScale);

            if (string.IsNullOrEmpty(strScale))
                return;
            // Goes through SetScale, so the computed name is normalized, stored in the template
            // and added to the scale list if it is new.
            SelectedScale = strScale;
        }
        #endregion

        #region Методы - подбор масштабов

        #region Регистрация и установка введённого пользователем масштаба
        /// <summary>
        /// Установить введенный масштаб
        /// </summary>
        private void SetScale(string strNewScale)
        {
            // Text that is empty or cannot be parsed leaves m_SelectedScale unchanged. The
            // notification below still fires, so a bound editable combo box reverts to the current
            // value.
            try
            {
                if (string.IsNullOrEmpty(strNewScale))
                    return;
                double dScale;
                if (!KmViewInstance.sTryGetScaleFromString(strNewScale, out dScale))
                    return;

                //нормализуем масштаб
                m_SelectedScale = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.ScaleToName(dScale);
                if (null != LocalTemplate)
                    LocalTemplate.Scale = m_SelectedScale;

                // A scale typed by the user becomes part of the list for the rest of the session.
                if (false == m_ScalesCollection.Contains(m_SelectedScale))
                    m_ScalesCollection.Add(m_SelectedScale);
            }
            catch { }
            this.NotifyPropertyChanged(() => this.SelectedScale);
        }
        #endregion

        #region Обработчики событий
        /// <summary>
        /// Filter for the projection view: non-view-model items and unavailable projections are
        /// hidden.
        /// </summary>
        private bool ProjectionsCollectionFilter(object collectionItem)
        {
            if (null == collectionItem)
                return false;
            ProjectionParamsViewModel prVM = collectionItem as ProjectionParamsViewModel;
            if (prVM == null)
                return false;
            if (!prVM.IsAvailable)
                return false;
            return true;
        }
        #endregion

        #endregion


        #region Методы - элементы ввода выбранных элементов
        #region Регистрация выбранного пользователем элемента в дереве и в свойствах
        private void SetSelectedNode(ViewProjectionTreeNodeBase newSelectedNode, bool bCallUpdate)
        {
            // No-op for the same node. Otherwise IsSelected moves from the old node to the new
            // one, then the property source and header are recomputed.
            if (m_SelectedNode != newSelectedNode)
            {
                if (null != m_SelectedNode)
                    m_SelectedNode.IsSelected = false;
                m_SelectedNode = newSelectedNode;
                if (null != m_SelectedNode)
                    m_SelectedNode.IsSelected = true;
                this.Update_PropSourceID(bCallUpdate);
                this.Update_PropHeader();
            }
        }
        /// <summary>
        /// A new template always resets the insert-relative option to false without touching
        /// projections or history. LocalTemplate is notified even when the same template is passed.
        /// </summary>
        private void SetLocalTemplate(ProjectionsSetupTemplate newProjectionsSetupTemplate, bool bCallUpdate)
        {
            if (m_LocalTemplate != newProjectionsSetupTemplate)
            {
                m_LocalTemplate = newProjectionsSetupTemplate;
                SetInsertProjectionsRelativeToFrontProj(false, false);
                this.Update_PropSourceID(bCallUpdate);
                if (bCallUpdate)
                    UpdateProjViewIncludedObjects();
            }
            this.NotifyPropertyChanged(() => this.LocalTemplate);
        }
        /// <summary>
        /// The source id depends on the node's level: a projection node gives a ProjectionSourceID,
        /// a type node a SpecTypeSourceID with the type, and an object node one with the type and
        /// object id. With no node or no projection ancestor the source is null.
        /// </summary>
        private void Update_PropSourceID(bool bCallUpdate = true)
        {
            PropertySourceID propSource = null;
            ProjectionSourceID projSource = null;
            ProjectionParamsViewModel dataParent;
            if (m_SelectedNode != null && m_SelectedNode.GetTopLevelTreeNode(out dataParent))
            {
                projSource = new ProjectionSourceID(dataParent.ViewDirection);
                {
                    ObjectTypeParamsViewModel oTypeNode = m_SelectedNode as ObjectTypeParamsViewModel;
                    if (null != oTypeNode)
                        propSource = new SpecTypeSourceID(projSource, oTypeNode.SpecTypeID);
                }
                {
                    ObjectParamsViewModel oNode = m_SelectedNode as ObjectParamsViewModel;
                    if (null != oNode)
                        propSource = new SpecTypeSourceID(projSource, oNode.SpecTypeID, oNode.ID);
                }
                // Neither cast matched, so the node is the projection itself and the projection
                // source is used.
                if (null == propSource)
                    propSource = projSource;
            }
            SetPropSourceID(propSource, bCallUpdate);
        }
        private void SetPropSourceID(PropertySourceID newVal, bool bCallUpdate)
        {
            // The property list is rebuilt only when the source changes and bCallUpdate is true;
            // otherwise only the field changes.
            if (newVal != m_PropSourceID)
            {
                m_PropSourceID = newVal;
                if (bCallUpdate)
                    Update_PropVMCollection();
            }
        }
        #endregion

        #region Обновление заголовка
        private void Update_PropHeader()
        {
            string str = string.Empty;
            // The header carries the selected node's display name after the label, and the bare
            // label when nothing is selected.
            if (null == SelectedNode)
                str = "Свойства:";
            else
                str = "Свойства: " + SelectedNode.DisplayName;
            PropHeader = str;
        }
        #endregion
        #endregion

        #region Обновление свойств, показываемых справа
        /// <summary>
        /// Walks projections, then types, then objects, and refreshes each object's overridden
        /// marker from the matching type settings. Types without settings are skipped together with
        /// their objects.
        /// </summary>
        private void Update_TreeNodePropertiesOverriden()
        {
            if (null != LocalTemplate)
            {
                foreach (ProjectionParamsViewModel projParamVM in m_ViewDirToViewModelDict.Values)
                {
                    ProjectionSettings projSettings;
                    if (LocalTemplate.GetProjectionSettings(projParamVM.ViewDirection, out projSettings))
                    {
                        foreach (ObjectTypeParamsViewModel objTypeVM in projParamVM.SpecTypeIdToObjectTypeVM.Values)
                        {
                            SpecTypeSettings specTypeSettings;
                            if (projSettings.SpecTypeSettingsDict.TryGetValue(objTypeVM.SpecTypeID, out specTypeSettings))
                            {
                                foreach (ObjectParamsViewModel objVM in objTypeVM.McObjectIdToObjectVM.Values)
                                {
                                    objVM.UpdateIsOverriden(specTypeSettings);
                                }
                            }
                        }
                    }
                }
            }
        }
        private void Update_PropVMCollection()
        {
            // Snapshot of the current properties keyed by PropID. Whatever is still in it after
            // the branches below is removed from the bound collection.
            var oldCollOfProps = new Dictionary<PropertyID, KmProjectionPropertyViewModel>();
            foreach (var oldProp in m_PropVMColl)
            { oldCollOfProps.Add(oldProp.PropID, oldProp); }

            if (PropSourceID != null)
            {
                // The source counts as unchanged when it equals the source of the first listed
                // property; then every existing property is refreshed in place and kept.
                if (m_PropVMColl.Count > 0 && PropSourceID.Equals(System.Linq.Enumerable.First(m_PropVMColl).PropID.PropSourceID))
                {//Тот источник, что и был: Обновление свойств, удаление всех в oldCollOfProps одновременно
                    foreach (var vm in m_PropVMColl)
                    {
                        vm.Update();
                        oldCollOfProps.Remove(vm.PropID);
                    }
                }
                else
                {//Другой источник: Старые свойства при этом удалятся - обновления свойств не будет
                    // A different source appends the new source's properties, and the old ones are
                    // removed below. For example, with 5 projection properties shown and an object
                    // node selected, its properties are added and those 5 are removed.
                    foreach (var propID in PropSourceID.GetPropIDList())
                    {
                        var vm = new KmProjectionPropertyViewModel(this, propID);
                        m_PropVMColl.Add(vm);
                    }
                }
            }
            //удаление перестало существовать свойства
            foreach (var prop in oldCollOfProps)
            { m_PropVMColl.Remove(prop.Value); }

            RaiseCmdsCanExecute();
        }
        #endregion

        #region Обработчики для StateManager
        private void OnStateChanged(object sender, EventArgs e)
        {
            // The current state's stream is rewound before reading, since the same stream object
            // is reused on every undo and redo.
            var stream = this.StateManager.CurrentState;
            stream.SeekStart();
            // The property list and overridden markers are refreshed only after a successful read;
            // the inclusion event and the counter update run in either case.
            if (Pelvira.HResultExtensions.IsSuccess(read(stream)))
            {
                Update_PropVMCollection();
                Update_TreeNodePropertiesOverriden();
            }
            UpdateProjViewIncludedObjects();
            // Shows a one-based position, e.g. index 2 out of 5 states gives "3/5".
            this.StatesCount = string.Format("{0}/{1}", this.StateManager.CurrentStateIndex + 1, this.StateManager.TotalStatesCount);
        }
        public void AddState()
        {
            var stream = new Pelvira.McStream();
            // A snapshot is stored only if writing succeeds; a failed write leaves the history
            // unchanged.
            if (Pelvira.HResultExtensions.IsSuccess(write(stream)))
                m_StateManager.AddState(stream);
        }

        /// <summary>
        /// Stream layout, mirrored field by field in read: version 1.0, the local template, a
        /// selected flag, projection direction, type id, object id, the insert-relative flag, then
        /// the version block end.
        /// </summary>
        private Pelvira.hresult write(Pelvira.McStream stream)
        {
            stream.PutVersion(1, 0);
            Pelvira.hresult hr = HR_FAIL;
            hr = LocalTemplate.write(stream);
            if (Pelvira.HResultExtensions.IsFailure(hr))
                return hr;

            bool bNodeIsSelected = null != SelectedNode;
            stream.PutBool(bNodeIsSelected);
            // Placeholder direction written when no projection ancestor is selected; read ignores
            // it because the selected flag is false.
            Pelvira.Mc3D.ViewDirection projectionDir = (Pelvira.Mc3D.ViewDirection)1;
            ProjectionParamsViewModel projectionParamsVm;
            if (bNodeIsSelected && SelectedNode.GetTopLevelTreeNode(out projectionParamsVm))
                projectionDir = projectionParamsVm.ViewDirection;
            stream.PutEnumerable<Pelvira.Mc3D.ViewDirection>(projectionDir);
            // A type id made of two empty strings stands for "no type level selected", so the
            // field is always present in the stream.
            SpecTypeID typeId = new SpecTypeID(string.Empty, string.Empty);
            ObjectTypeParamsViewModel objTypeVm;
            if (bNodeIsSelected && SelectedNode.GetMiddleLevelTreeNode(out objTypeVm))
                typeId = objTypeVm.SpecTypeID;
            hr = typeId.write(stream);
            if (!Pelvira.HResultExtensions.IsSuccess(hr))
                return hr;
            // Null object id when the selection is above object level.
            Pelvira.McObjectId id = Pelvira.McObjectId.Null;
            ObjectParamsViewModel objVm;
            if (bNodeIsSelected && SelectedNode.GetLowerLevelTreeNode(out objVm))
                id = objVm.ID;
            stream.PutId(id);
            stream.PutBool(InsertProjectionsRelativeToFrontProj);
            stream.WriteVersionBlockEnd();
            return hr;
        }
        /// <summary>
        /// Accepts major version 1 with any minor version; a different major version yields
        /// HR_INCORRECT_VERSION before anything is read.
        /// </summary>
        private Pelvira.hresult read(Pelvira.McStream stream)
        {
            Pelvira.hresult hr = HR_FAIL;
            short shVerMajor, shVerMinor;
            if (!stream.GetVersion(out shVerMajor, out shVerMinor))
                return HR_INCORRECT_VERSION;
            if (shVerMajor != 1)
                return HR_INCORRECT_VERSION;

            // The template is read first, matching the write order; a failure stops before the
            // selection fields are read.
            hr = LocalTemplate.read(stream);
            if (!Pelvira.HResultExtensions.IsSuccess(hr))
                return hr;

            bool bNodeIsSelected;
            if (!stream.GetBool(out bNodeIsSelected))
                return HR_FAIL;
            Pelvira.Mc3D.ViewDirection projectionDir = default(Pelvira.Mc3D.ViewDirection);
            if (!stream.GetEnumerable<Pelvira.Mc3D.ViewDirection>(out projectionDir))
                return HR_FAIL;
            SpecTypeID typeId = new SpecTypeID(string.Empty, string.Empty);
            hr = typeId.read(stream);
            if (!Pelvira.HResultExtensions.IsSuccess(hr))
                return hr;
            Pelvira.McObjectId id = default(Pelvira.McObjectId);
            if (!stream.GetId(ref id))
                return HR_FAIL;
            // The selection is rebuilt as deep as it still exists. For example, a stored Front
            // projection, type and object where the object is gone selects the type node.
            ViewProjectionTreeNodeBase selectedNode = null;
            ProjectionParamsViewModel projectionParamsVm;
            if (bNodeIsSelected && m_ViewDirToViewModelDict.TryGetValue(projectionDir, out projectionParamsVm))
            {
                selectedNode = projectionParamsVm;
                ObjectTypeParamsViewModel objTypeVm;
                if (projectionParamsVm.SpecTypeIdToObjectTypeVM.TryGetValue(typeId, out objTypeVm))
                {
                    selectedNode = objTypeVm;
                    ObjectParamsViewModel objVm;
                    if (objTypeVm.McObjectIdToObjectVM.TryGetValue(id, out objVm))
                        selectedNode = objVm;
                }
            }
            // false defers the property list rebuild to OnStateChanged, which runs it after a
            // successful read.
            SetSelectedNode(selectedNode, false);
            bool bInsertProjections;
            if (!stream.GetBool(out bInsertProjections))
                return HR_FAIL;
            // Restored without changing projections or adding a state, so undo does not push new
            // history.
            if(bInsertProjections != InsertProjectionsRelativeToFrontProj)
                SetInsertProjectionsRelativeToFrontProj(bInsertProjections, false);
            if(!stream.ReadVersionBlockEnd())
                return HR_FAIL;
            return HR_OK;
        }
        #endregion

        #region Обновление состояний команд

        /// <summary>
        /// Only CommandItem instances can raise CanExecuteChanged; other commands are skipped.
        /// </summary>
        private void RaiseCmdsCanExecute()
        {
            if (null != m_TopToolbarCommands)
                foreach (var cmd in m_TopToolbarCommands)
                {
                    if (null != cmd)
                    {
                        var cmdItem = cmd as Pelvira.Wpf.ViewModels.Commands.CommandItem;
                        if (cmdItem != null)
                            cmdItem.RaiseCanExecuteChanged();
                    }
                }
        }

        #endregion

        #region Элементы для работы со сборками, их ассоциированными проекциями и фильтрами

        /// <summary>
        /// The two element types are fetched by name from the current project, in a fixed order.
        /// </summary>
        private List<RfElementType> GetElementTypeColl()
        {
            List<RfElementType> resColl = new List<RfElementType>();
            KmProject kmProject = KmProject.GetCurrent();
            resColl.Add(kmProject.GetRfElement("PartKM"));
            resColl.Add(kmProject.GetRfElement("Part"));
            return resColl;
        }
        #endregion

        #region Элементы для работы с локальными и сохраненными в документе шаблонами создания проекций

        /// <summary>
        /// The nine directions match the projection view models the constructor creates.
        /// </summary>
        private ProjectionsSetupTemplate GetDefaultProjectionSetupTemplate(string displayName)
        {
            ProjectionsSetupTemplate resTemplate = new ProjectionsSetupTemplate(displayName);
            resTemplate.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.Top));
            resTemplate.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.Back));
            resTemplate.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.Left));
            resTemplate.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.Front));
            resTemplate.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.Right));
            resTemplate.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.IsoBottomLeft));
            resTemplate.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.IsoBottomRight));
            resTemplate.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.IsoTopRight));
            resTemplate.AddProjectionSettings(new ProjectionSettings(Pelvira.Mc3D.ViewDirection.IsoTopLeft));
            return resTemplate;
        }

        private void ReadProjectionsSetupTemplate()
        {
            // All three template structures are cleared together before reloading, so they stay in
            // step.
            m_ProjectionsSetupWrapperNameToIdDict.Clear();
            m_ProjectionsSetupWrapperDict.Clear();
            m_ProjectionsSetupWrapperColl.Clear();
            Pelvira.Projects.McPrjNode ndroot = KmProject.TryGetCurrent().GetProjectNode(m_ProjectionsSetupTemplateRootNodeName);
            if (ndroot == null)
                return;
            var ndList = ndroot.GetChildNodes();
            if (ndList.Count == 0)
                return;
            foreach (Pelvira.Projects.McPrjNode nd in ndList)
            {
                string strStream = GetProjectNodeProperty(nd, m_NodePropertyMcStream);
                string strName = GetProjectNodeProperty(nd, m_NodePropertyName);
                // A node is processed when either property is present; the stream string is parsed
                // even when only the name was found.
                if ((null != strStream) || (null != strName))
                {
                    Pelvira.McStream stream = Pelvira.McStream.FromString(strStream);
                    Pelvira.hresult hr;
                    ProjectionsSetupTemplate template = ProjectionsSetupTemplate.ReadFromStream(stream, out hr);
                    // An unreadable template removes its project node for good.
                    if (hr == HR_FAIL)
                    {
                        nd.Erase(false);
                        continue;
                    }
                    IProjectionsSetupWrapper setupWrapper = null;
                    // A version mismatch keeps the node as a proxy holding the raw stream and
                    // stored name; other results wrap the parsed template.
                    if (hr == HR_INCORRECT_VERSION)
                        setupWrapper = new ProxyProjectionsSetup(nd.ID, stream, strName);
                    else
                        setupWrapper = new ProjectionsSetupWrapper(nd.ID, template);
                    // Duplicate names get a numbered suffix; the wrapper's id is the project node
                    // id, which WriteProjectionsSetupTemplates later matches against.
                    if (m_ProjectionsSetupWrapperNameToIdDict.ContainsKey(setupWrapper.DisplayName))
                        setupWrapper.DisplayName = GetUniqueName(setupWrapper.DisplayName);
                    m_ProjectionsSetupWrapperNameToIdDict[setupWrapper.DisplayName] = setupWrapper.ID;
                    m_ProjectionsSetupWrapperDict[setupWrapper.ID] = setupWrapper;
                    m_ProjectionsSetupWrapperColl.Add(setupWrapper);
                }
            }
        }

        /// <summary>
        /// Returns the name unchanged if it is free, otherwise appends " (1)", " (2)" and so on.
        /// For "A" with "A" and "A (1)" taken, the result is "A (2)".
        /// </summary>
        public string GetUniqueName(string currentName)
        {
            string newName = currentName;
            int i = 1;
            while (m_ProjectionsSetupWrapperNameToIdDict.ContainsKey(newName))
            {
                newName = currentName + $" ({i})";
                ++i;
            }
            return newName;
        }

        public void WriteProjectionsSetupTemplates()
        {
            // Works on a copy, so ids can be crossed off as their project nodes are handled
            // without altering the real dictionary.
            var tempDict = new Dictionary<Pelvira.McObjectId, IProjectionsSetupWrapper>(m_ProjectionsSetupWrapperDict);
            var ndroot = KmProject.TryGetCurrent().GetProjectNode(m_ProjectionsSetupTemplateRootNodeName);
            if (ndroot == null)
                return;
            foreach (var nd in ndroot.GetChildNodes())
            {
                var id = nd.ID;
                IProjectionsSetupWrapper templateWrapper;
                tempDict.TryGetValue(id, out templateWrapper);
                // A node with a matching wrapper is rewritten with its stream and name; a node
                // without one was deleted in the dialog and is erased.
                if (null != templateWrapper)
                {
                    var stream = templateWrapper.GetStream();
                    SetProjectNodeProperty(nd, m_NodePropertyMcStream, stream.ToString());
                    SetProjectNodeProperty(nd, m_NodePropertyName, templateWrapper.DisplayName);
                }
                else
                    nd.Erase(false);
                tempDict.Remove(id);
            }
            // Leftover wrappers have no project node yet, such as templates saved or imported in
            // this session, and get new child nodes.
            foreach (var wrapper in tempDict.Values)
            {
                var newProjNode = ndroot.Create(m_ProjectionsSetupTemplateChildNodeName);
                var stream = wrapper.GetStream();
                SetProjectNodeProperty(newProjNode, m_NodePropertyMcStream, stream.ToString());
                SetProjectNodeProperty(newProjNode, m_NodePropertyName, wrapper.DisplayName);
            }
        }
        /// <summary>
        /// Null for a missing node, a non-string value or any exception while reading.
        /// </summary>
        private string GetProjectNodeProperty(Pelvira.Projects.McPrjNode prjNode, string propSystemName)
        {
            try
            {
                if (prjNode != null)
                {
                    string obj = prjNode.ObjectProperties[propSystemName] as string;
                    if (obj != null)
                        return obj;
                }
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Writes the value; a missing node or any exception leaves the property as it was.
        /// </summary>
        private void SetProjectNodeProperty(Pelvira.Projects.McPrjNode prjNode, string propSystemName, string value)
        {
            try
            {
                if (prjNode != null)
                {
                    prjNode.ObjectProperties[propSystemName] = value;
                }
            }
            catch { }
        }

        public void ApplySettingsTemplate(IProjectionsSetupWrapper wrapper)
        {
            // Proxies carry no readable template data, so applying one does nothing.
            if (wrapper.IsItProxy)
                return;
            // Applies a copy so later edits do not change the saved template; false skips the
            // property rebuild, and AddState makes the switch undoable.
            SetLocalTemplate(new ProjectionsSetupTemplate(wrapper.TemplateData), false);
            AddState();
        }
        public void DeleteSettingsTemplate(IProjectionsSetupWrapper wrapper)
        {
            // Removes the template from all three structures; its project node is erased at the
            // next WriteProjectionsSetupTemplates.
            m_ProjectionsSetupWrapperNameToIdDict.Remove(wrapper.DisplayName);
            m_ProjectionsSetupWrapperDict.Remove(wrapper.ID);
            m_ProjectionsSetupWrapperColl.Remove(wrapper);
        }
        public void WriteSettingsTemplateToXml(IProjectionsSetupWrapper wrapper, string path)
        {
            // Proxy templates cannot be exported. The file gets a single root element named by
            // m_XmlNodeName containing one template.
            if (wrapper.IsItProxy)
                return;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement rootElement = doc.CreateElement(m_XmlNodeName);
            wrapper.TemplateData.write(doc, rootElement);
            doc.AppendChild(rootElement);
            doc.Save(path);
        }

        public void SaveSettingsTemplate(string name)
        {
            // Saves a copy of the local template under a fresh id, so later edits to the local
            // template do not alter it.
            Pelvira.McObjectId objectId = Pelvira.McObjectId.NewID();
            var wrapper = new ProjectionsSetupWrapper(objectId, new ProjectionsSetupTemplate(m_LocalTemplate));
            wrapper.DisplayName = name;
            if (m_ProjectionsSetupWrapperNameToIdDict.ContainsKey(wrapper.DisplayName))
                wrapper.DisplayName = GetUniqueName(wrapper.DisplayName);
            m_ProjectionsSetupWrapperNameToIdDict[wrapper.DisplayName] = wrapper.ID;
            m_ProjectionsSetupWrapperDict[objectId] = wrapper;
            m_ProjectionsSetupWrapperColl.Add(wrapper);
        }
        public void ReplaceSettingsTemplate(Pelvira.McObjectId objectId, string name)
        {
            // Requires that the id exists and that its wrapper is still in the bound list;
            // otherwise the call does nothing.
            if (!m_ProjectionsSetupWrapperDict.ContainsKey(objectId) || !m_ProjectionsSetupWrapperColl.Contains(m_ProjectionsSetupWrapperDict[objectId]))
                return;
            var wrapper = new ProjectionsSetupWrapper(objectId, new ProjectionsSetupTemplate(m_LocalTemplate));
            wrapper.DisplayName = name;
            // The new wrapper takes the old one's list index, so the template keeps its place in
            // the UI.
            int index = m_ProjectionsSetupWrapperColl.IndexOf(m_ProjectionsSetupWrapperDict[objectId]);
            m_ProjectionsSetupWrapperColl.RemoveAt(index);
            m_ProjectionsSetupWrapperColl.Insert(index, wrapper);
            m_ProjectionsSetupWrapperDict[objectId] = wrapper;
        }
        public void WriteAllSettingsTemplatesToXml(string path)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement rootElement = doc.CreateElement(m_XmlNodeName);
            // Exports every non-proxy template in dictionary enumeration order under one root
            // element.
            foreach (var wrapper in m_ProjectionsSetupWrapperDict)
            {
                if (wrapper.Value is ProxyProjectionsSetup)
                    continue;
                wrapper.Value.TemplateData.write(doc, rootElement);
            }
            doc.AppendChild(rootElement);
            doc.Save(path);
        }

        public Pelvira.hresult ReadSettingsTemplatesFromXml(string path)
        {
            Pelvira.hresult hr = HR_OK;
            Dictionary<Pelvira.McObjectId, IProjectionsSetupWrapper> templates = new Dictionary<Pelvira.McObjectId, IProjectionsSetupWrapper>();
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With no resolver set, the loader does not fetch external resources referenced by
                // the file.
                doc.XmlResolver = null;
                doc.Load(path);
                if (doc == null)
                    return HR_FAIL;
                System.Xml.XmlElement rootElement = doc.DocumentElement;
                // The root element must carry the export root name; any other file is rejected
                // with HR_FAIL.
                if ((rootElement == null) || (rootElement.Name != m_XmlNodeName))
                    return HR_FAIL;
                foreach (System.Xml.XmlElement node in rootElement.ChildNodes)
                {
                    Pelvira.McObjectId objectId = Pelvira.McObjectId.NewID();
                    Pelvira.hresult lHr;
                    ProjectionsSetupTemplate template = ProjectionsSetupTemplate.ReadFromXml(node, out lHr);
                    IProjectionsSetupWrapper setupWrapper = null;
                    // An element with an unsupported version is skipped and the overall result
                    // becomes HR_INCORRECT_VERSION, but the other elements are still imported.
                    if (lHr == HR_INCORRECT_VERSION)
                        hr = lHr;
                    else
                    {
                        setupWrapper = new ProjectionsSetupWrapper(objectId, template);
                        templates[objectId] = setupWrapper;
                    }
                }
            }
            catch
            {
                // Any exception during loading or parsing returns HR_FAIL before the merge below,
                // so nothing from that file is added.
                return HR_FAIL;
            }
            // Imported templates are merged only after the whole file parsed; clashing names are
            // renamed with GetUniqueName.
            foreach (var wrapper in templates)
            {
                if (m_ProjectionsSetupWrapperNameToIdDict.ContainsKey(wrapper.Value.DisplayName))
                    wrapper.Value.DisplayName = GetUniqueName(wrapper.Value.DisplayName);
                m_ProjectionsSetupWrapperNameToIdDict[wrapper.Value.DisplayName] = wrapper.Key;
                m_ProjectionsSetupWrapperDict[wrapper.Key] = wrapper.Value;
                m_ProjectionsSetupWrapperColl.Add(wrapper.Value);
            }
            return hr;
        }
        #endregion

        #region Работа с реестром
        private Renlelia.Settings.RegStorage GetRegStorage()
        {
            // Settings storage scoped to this dialog's registry root key.
            return KmDialogsUtils.GetRegStorage(new string[] { StringRegistryRootKey });
        }
        public void WriteToRegistry()
        {
        }
        public void ReadFromRegistry()
        {
        }
        #endregion
    }
}
