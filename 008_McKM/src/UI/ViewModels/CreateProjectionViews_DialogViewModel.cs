/*
 * Drives a dialog that builds flat projection views of a chosen 3D view cube and places them on a
 * chosen drawing sheet, with per-projection, per-element-type and per-object settings held in one
 * editable local template. The constructor wires sorted, grouped and filtered WPF collection views
 * for view cubes, sheets, scales, the nine projection directions and the property grid. It builds
 * the default local template and loads the templates saved in the project, then records a first
 * undo snapshot. Every edit to the local template ends in AddState, which writes the template and
 * the selected tree node into an McStream and hands it to the StateManager. Undo and redo raise
 * StateChanged, and OnStateChanged reads the current stream back, restores the selection and
 * rebuilds the property grid. Saved templates are kept in three parallel structures (name to ID,
 * ID to wrapper, observable list) that every template method keeps in step. They are written back
 * to project child nodes or to XML files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

using mcc = Pelvira;
using mcs = Pelvira.Symbols;
using Pelvira;
using Pelvira.Mc3D;
using Pelvira.Wpf;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.Controls;
using Pelvira.Projects;
using Pelvira.DatabaseServices;
using KmView = Multicad.Km.McKm.ViewProjection.KmView;
using Multicad.FormatIO;
using McKM.Resources;
using System.Xml;
using Pelvira.Wpf.ViewModels;
using System.Linq.Expressions;
using Multicad.Km;
using McKM.UI.Views;
using Renlelia.Settings;
using McKM.Utils;

namespace McKM.UI.ViewModels
{
    public class CreateProjectionViews_DialogViewModel : ValidatingViewModel, IPropertyVMSupport
    {
        /// <summary>
        /// The constructor order matters. The local template and element types must exist before
        /// Document is assigned. The Document setter selects the first sheet, and that computes a
        /// scale through SelectedScale, which is dropped while LocalTemplate is null. The
        /// projection view models are created only after the view cube objects are known. The undo
        /// baseline is recorded last, when everything it serializes is in place.
        /// </summary>
        public CreateProjectionViews_DialogViewModel(McDocument doc)
        {
            // команды верхнего тулбара окна
            m_TopToolbarCommands.Add(new KmProjectionViewUndoCommand());
            // Both toolbar commands are re-queried by RaiseCmdsCanExecute after each property grid
            // rebuild, but only when they are CommandItem instances.
            m_TopToolbarCommands.Add(new KmProjectionViewRedoCommand());

            // GetDefaultView returns the view shared by every binding to the same collection, so
            // the name sort set here applies wherever the view cubes collection is bound. The null
            // check covers a default view that is not a ListCollectionView.
            m_ViewCubesCollView = CollectionViewSource.GetDefaultView(m_ViewCubesCollection) as ListCollectionView;
            if (m_ViewCubesCollView != null)
            {
                // Sorting is by the Name property of each item, so ViewCube3DVM must expose Name
                // for the sort to resolve.
                m_ViewCubesCollView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }

            // The sheet list gets the same shared default view and Name sort as the view cube
            // list.
            m_SheetsCollView = CollectionViewSource.GetDefaultView(m_SheetsCollection) as ListCollectionView;
            if (m_SheetsCollView != null)
            {
                m_SheetsCollView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }

            // сортировать и наполнять гриды видов
            m_ProjectionParamsCollView = CollectionViewSource.GetDefaultView(m_ProjectionParamsColl) as ListCollectionView;
            if (m_ProjectionParamsCollView != null)
            {
                // Rows are ordered by DisplayName within each group. Grouping on the boolean
                // IsIsometricView splits the grid into at most two groups, one for isometric
                // projections and one for the rest.
                m_ProjectionParamsCollView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));

                var gd = new PropertyGroupDescription();
                gd.PropertyName = "IsIsometricView";
                m_ProjectionParamsCollView.GroupDescriptions.Add(gd);

                // The filter hides every projection whose IsAvailable is false. Availability
                // depends on the selected view type, so the visible set changes when
                // SelectedViewType changes.
                m_ProjectionParamsCollView.Filter = ProjectionsCollectionFilter;
            }
            // ListCollectionView implements ICollectionViewLiveShaping. With live filtering on
            // IsAvailable, an item that raises a change for that property is re-filtered on its
            // own, so SelectedViewType only needs a full Refresh when live filtering is off. The
            // cast gives null when the view is null, and the check below handles that.
            ICollectionViewLiveShaping shaping = m_ProjectionParamsCollView;
            if (shaping != null)
            {
                shaping.IsLiveFiltering = true;
                shaping.LiveFilteringProperties.Add("IsAvailable");
            }

            // сортировать коллекцию масштабов
            m_ScalesCollView = CollectionViewSource.GetDefaultView(m_ScalesCollection) as ListCollectionView;
            if(m_ScalesCollView != null)
            {
                // The scales are plain strings with no property to sort by, so a comparer is used
                // through CustomSort instead of a SortDescription.
                m_ScalesCollView.CustomSort = new ScalesComparator();
            }

            // The help command carries HELP_ID, the same value HelpID exposes.
            m_LeftBottomToolbar_Commands.Add(new HelpCommand(HELP_ID));

            // список типов элементов спецификации
            m_ElTypeColl = GetElementTypeColl();

            // локальный шаблон создается с настройками по умолчанию
            m_LocalTemplate = GetDefaultProjectionSetupTemplate("Локальный шаблон");
            // добавляем во все проекции настройки по умолжанию
            m_LocalTemplate.AddSpecTypeSettingsToAllProjections(m_ElTypeColl);
            // читаем сохраненные в проекте шаблоны
            ReadProjectionsSetupTemplate();

            // The setter rebuilds the view cube and sheet lists and selects the first cube and the
            // first non-model sheet. That fires the one-shot scale calculation in SelectedSheet.
            Document = doc;

            // новые объекты видового куба, типа детали и стандартные изделия
            m_ViewCubeObjectsData = GetObjectsDataFromViewCube();

            // создать коллекцию, из которой формироваться будут листы с видами, типа деталь, стандартное изделие
            AddProjectionVMToCollection(ViewDirection.Front, m_ElTypeColl);
            // Each call creates one projection view model and registers it under its direction.
            // The nine directions here match the nine ProjectionSettings in
            // GetDefaultProjectionSetupTemplate, so every view model has settings in the local
            // template.
            AddProjectionVMToCollection(ViewDirection.Left, m_ElTypeColl);
            AddProjectionVMToCollection(ViewDirection.Top, m_ElTypeColl);
            AddProjectionVMToCollection(ViewDirection.Rear, m_ElTypeColl);
            AddProjectionVMToCollection(ViewDirection.Right, m_ElTypeColl);
            AddProjectionVMToCollection(ViewDirection.LeftTop, m_ElTypeColl);
            AddProjectionVMToCollection(ViewDirection.LeftFront, m_ElTypeColl);
            AddProjectionVMToCollection(ViewDirection.RightBack, m_ElTypeColl);
            AddProjectionVMToCollection(ViewDirection.RightTop, m_ElTypeColl);

            // Each projection's check-state change is re-raised as IsAnyProjectionChecked, which
            // feeds the validation rule registered below. Path lines are built once all nine view
            // models exist.
            foreach (ProjectionParamsViewModel projVM in m_ProjectionParamsColl)
            {
                if (projVM != null)
                {
                    projVM.OnIsCheckedChanged += ProjParams_OnIsCheckedChanged;
                    Pelvira.Wpf.Controls.IPathLinesUtils.BuildPathLines(projVM);
                }
            }

            // задать пользователю начальные масштабы --> список масштабов, которые есть в документе
            List<string> docScales = mcc.DatabaseServices.McObjectManager.CurrentStyle.GetScales();
            if (docScales != null)
            {
                foreach (string strScale in docScales)
                {
                    if (!string.IsNullOrEmpty(strScale) && !m_ScalesCollection.Contains(strScale))
                    {
                        m_ScalesCollection.Add(strScale);
                    }
                }
            }

            // обработчики проверок свойств
            AddPropertyValidationRule(() => SelectedViewCube, SelectedViewCube_ValidationRule);
            AddPropertyValidationRule(() => SelectedSheet, SelectedSheet_ValidationRule);
            AddPropertyValidationRule(() => IsAnyProjectionChecked, IsAnyProjectionChecked_ValidationRule);

            // Property rows are grouped and the groups sorted by GroupName. No sort is set within
            // a group.
            m_PropVMCollView = CollectionViewSource.GetDefaultView(m_PropVMColl) as ListCollectionView;
            if (m_PropVMCollView != null)
            {
                m_PropVMCollView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                m_PropVMCollView.SortDescriptions.Add(new SortDescription("GroupName", ListSortDirection.Ascending));
            }

            // OnStateChanged is what applies undo and redo: it re-reads the manager's current
            // stream into the template and the selection.
            this.StateManager.StateChanged += this.OnStateChanged;

            // No node is selected yet, so the source becomes null. Passing false skips rebuilding
            // the property grid, which is empty anyway.
            Update_PropSourceID(false);
            Update_PropHeader();

            // Called here even though the method body is empty.
            ReadFromRegistry();

            // The first snapshot holds the default template with no node selected. It is the
            // baseline that undo can return to.
            AddState();
        }

        #region Команды -> HELP
        private const string HELP_ID = "MCS_HELP_VIEW_PROJECTIONS_DIALOG";
        /// <summary>
        /// Exposes the same constant the help command was built with.
        /// </summary>
        public string HelpID => HELP_ID;

        protected List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();
        public IEnumerable<ICommand> LeftBottomToolbar_Commands => m_LeftBottomToolbar_Commands;
        #endregion Команды -> HELP

        #region Документ и объекты видового куба
        /// <summary>
        /// Текущий документ
        /// </summary>
        private McDocument m_Document = null;
        /// <summary>
        /// Raised by UpdateProjViewIncludedObjects after every include/exclude change, template
        /// switch and state restore, so subscribers can redraw.
        /// </summary>
        public event EventHandler OnProjViewIncludedObjectsChanged;

        /// <summary>
        /// The setter is private and only used by the constructor. When the reference changes, it
        /// rebuilds both lists, and each list clears its selection before filling.
        /// </summary>
        public McDocument Document
        {
            get => m_Document;
            private set
            {
                if(value != m_Document)
                {
                    m_Document = value;
                    UpdateViewCubesColl(m_Document);
                    UpdateSheetsColl(m_Document);
                }
            }
        }

        /// <summary>
        /// Коллекция с видовыми кубами для отображения в гриде
        /// </summary>
        private ObservableCollection<ViewCube3DVM> m_ViewCubesCollection = new ObservableCollection<ViewCube3DVM>();
        /// <summary>
        /// Коллекция с видовыми кубами для отображения в гриде
        /// </summary>
        private ListCollectionView m_ViewCubesCollView;
        /// <summary>
        /// Коллекция с видовыми кубами для отображения в гриде
        /// </summary>
        public ListCollectionView ViewCubesCollView => m_ViewCubesCollView;

        /// <summary>
        /// Текущий выделенный видовой куб
        /// </summary>
        private ViewCube3DVM m_SelectedViewCube = null;
        /// <summary>
        /// Текущий выделенный видовой куб
        /// </summary>
        public ViewCube3DVM SelectedViewCube
        {
            // Returns the backing field. The setter does the highlighting and recomputation.
            get => m_SelectedViewCube;
            set
            {
                // Equal values are ignored, so re-selecting the same cube neither re-highlights
                // nor recomputes its objects.
                if (value != m_SelectedViewCube)
                {
                    // The old cube is un-highlighted before the field changes, so at most one cube
                    // stays highlighted.
                    if (m_SelectedViewCube != null)
                       m_SelectedViewCube.Highlight(false);
                    m_SelectedViewCube = value;
                    if (m_SelectedViewCube != null)
                        m_SelectedViewCube.Highlight(true);

                    // Regrouping the cube's objects raises OnViewCubeObjectsDataChanged before
                    // SelectedViewCube itself is notified. Handlers of that event already see the
                    // new cube.
                    ViewCubeObjectsData = GetObjectsDataFromViewCube();
                    NotifyPropertyChanged(() => SelectedViewCube);
                }
            }
        }

        /// <summary>
        /// Текущий выделенный видовой куб
        /// </summary>
        public Km3dViewCube ViewCube
        {
            // Returns null when no cube is selected. Otherwise it returns the selected view
            // model's ViewCube3D, which may itself be null.
            get
            {
                ViewCube3DVM viewCubeVM = SelectedViewCube;
                return (viewCubeVM != null) ? viewCubeVM.ViewCube3D : null;
            }
        }

        /// <summary>
        /// Словарь с объектами видового куба, сгруппированных по типу объекта 
        /// ключи - типы
        /// значения - имена и идентификаторы компонентов, принадлежащих виду
        /// </summary>
        private Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>> m_ViewCubeObjectsData = new Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>>();
        /// <summary>
        /// Словарь с объектами видового куба, сгруппированных по типу объекта 
        /// ключи - типы
        /// значения - имена и идентификаторы компонентов, принадлежащих виду
        /// </summary>
        public Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>> ViewCubeObjectsData
        {
            // Returns the dictionary built for the currently selected cube. It is empty when no
            // cube is selected.
            get => m_ViewCubeObjectsData;
            // Passes null event args to OnViewCubeObjectsDataChanged.
            private set // только в GetObjectsDataFromViewCube
            {
                m_ViewCubeObjectsData = value;
                // Raised on every assignment, even when the new dictionary has the same contents.
                OnViewCubeObjectsDataChanged?.Invoke(this, null);
            }
        }
        public event EventHandler OnViewCubeObjectsDataChanged;
        #endregion Документ и объекты видового куба

        #region Группа -> ЛИСТЫ
        /// <summary>
        /// Updatable коллекция Sheet для отображения в комбобоксе
        /// </summary>
        private ObservableCollection<SheetViewModel> m_SheetsCollection = new ObservableCollection<SheetViewModel>();
        
        /// <summary>
        /// Коллекция листов для отображения в комбобоксе
        /// </summary>
        private ListCollectionView m_SheetsCollView;
        /// <summary>
        /// Коллекция листов для отображения в комбобоксе
        /// </summary>
        public ListCollectionView SheetsCollView => m_SheetsCollView;

        /// <summary>
        /// Лист в чертеже, на который будут вставлены виды
        /// </summary>
        private SheetViewModel m_SelectedSheet = null;
        /// <summary>
        /// Лист в чертеже, на который будут вставлены виды
        /// </summary>
        public SheetViewModel SelectedSheet
        {
            // Returns the backing field. The setter also runs the one-shot scale calculation.
            get => m_SelectedSheet;
            set
            {
                if (value != m_SelectedSheet)
                {
                    m_SelectedSheet = value;
                    NotifyPropertyChanged(() => SelectedSheet);

                    // The flag is cleared before the calculation, so the scale is derived from the
                    // document only on the first non-null sheet. For example, the constructor
                    // selects the first non-model sheet and the scale is computed from that cube
                    // and sheet. A later sheet change by the user leaves the chosen scale alone,
                    // even if the first calculation returned early.
                    if (m_SelectedSheet != null && m_bCalcScaleInDoc)
                    {
                        m_bCalcScaleInDoc = false;
                        CalcScaleInDoc();
                    }
                }
            }
        }
        #endregion Группа -> ЛИСТЫ

        #region Группа -> Вид
        //Свойства
        private bool m_bInsertProjectionsRelativeToFrontProj = false;
        /// <summary>
        /// A user toggle goes through SetInsertProjectionsRelativeToFrontProj with
        /// includeProjections true. That checks or unchecks every projection and records one undo
        /// state. Restoring a state or applying a template passes false, which changes only the
        /// flag.
        /// </summary>
        public bool InsertProjectionsRelativeToFrontProj
        {
            get => m_bInsertProjectionsRelativeToFrontProj;
            set
            {
                if (value != m_bInsertProjectionsRelativeToFrontProj)
                {
                    SetInsertProjectionsRelativeToFrontProj(value, true);
                }
            }
        }

        // для комбобокса - список типов видов
        public static Dictionary<KmView.KmViewType, string> sViewTypeTypeToNameDict => m_sViewTypeTypeToNameDict;
        /// <summary>
        /// Only simple and exact projection are offered in the combobox. Display names come from
        /// KmView.
        /// </summary>
        private static Dictionary<KmView.KmViewType, string> m_sViewTypeTypeToNameDict = new Dictionary<KmView.KmViewType, string>
        {
            { KmView.KmViewType.k2dSimpleProj,          KmView._cvtViewTypeToDisplayName(KmView.KmViewType.k2dSimpleProj)    },
            { KmView.KmViewType.k2dExactProj,           KmView._cvtViewTypeToDisplayName(KmView.KmViewType.k2dExactProj)     },
        };
        /// <summary>
        /// Выбранный тип вида (простая/точная проекции)
        /// </summary>
        private KmView.KmViewType m_SelectedViewType = KmView.KmViewType.k2dSimpleProj;
        /// <summary>
        /// Выбранный тип вида (простая/точная проекции)
        /// </summary>
        public KmView.KmViewType SelectedViewType
        {
            // Returns the field. The setter copies the new value into the local template.
            get => m_SelectedViewType;
            set
            {
                if (value != m_SelectedViewType)
                {
                    // The value is stored both here and in LocalTemplate.ViewType, because the
                    // template is what gets serialized and used to build views.
                    m_SelectedViewType = value;
                    if (LocalTemplate != null)
                        LocalTemplate.ViewType = value;
                    NotifyPropertyChanged(() => SelectedViewType);

                    foreach (ProjectionParamsViewModel projVM in m_ProjectionParamsColl)
                    {
                        if (projVM != null)
                        {
                            // Each projection re-evaluates its IsAvailable against the new view
                            // type. With live filtering on, those changes re-filter the grid by
                            // themselves.
                            projVM.Recalc_IsAvailable(this);
                        }
                    }

                    if (ProjectionParamsCollView != null)
                    {
                        ICollectionViewLiveShaping shaping = ProjectionParamsCollView;
                        // A full Refresh is only needed when live filtering is not active.
                        // Otherwise live shaping has already handled the IsAvailable changes.
                        if (shaping == null || (shaping != null && shaping.IsLiveFiltering != true))
                        {
                            ProjectionParamsCollView.Refresh();
                        }
                    }
                }
            }
        }

        //Свойства
        /// <summary>
        /// Коллекция с масштабами
        /// </summary>
        private ObservableCollection<string> m_ScalesCollection = new ObservableCollection<string>();
        /// <summary>
        /// Коллекция с масштабами
        /// </summary>
        private ListCollectionView m_ScalesCollView;
        /// <summary>
        /// Коллекция с масштабами
        /// </summary>
        public ListCollectionView ScalesCollView => m_ScalesCollView;

        /// <summary>
        /// Рассчитать масштаб по документу при первом выборе листа
        /// </summary>
        private bool m_bCalcScaleInDoc = true;
        /// <summary>
        /// Выбранный масштаб
        /// </summary>
        public string SelectedScale
        {
            // The scale lives in the local template, not in this view model.
            get
            {
                string strResult = string.Empty;
                if (LocalTemplate != null)
                {
                    strResult = LocalTemplate.Scale;
                    // A scale that came from a template or an undo state may not be in the list.
                    // Adding it here lets the combobox show it. With no template, an empty string
                    // is returned and nothing is added.
                    if (!m_ScalesCollection.Contains(strResult))
                        m_ScalesCollection.Add(strResult);
                }
                return strResult;
            }
            set
            {
                // Equal values and a missing template are ignored. SetScale parses and normalizes
                // the text before storing it.
                if (LocalTemplate != null && value != LocalTemplate.Scale)
                {
                    SetScale(value);
                }
            }
        }

        /// <summary>
        /// Коллекция видов проекций
        /// </summary>
        private ObservableCollection<ProjectionParamsViewModel> m_ProjectionParamsColl = new ObservableCollection<ProjectionParamsViewModel>();
        /// <summary>
        /// Коллекция видов проекций
        /// </summary>
        private ListCollectionView m_ProjectionParamsCollView;
        /// <summary>
        /// Коллекция видов проекций
        /// </summary>
        public ListCollectionView ProjectionParamsCollView => m_ProjectionParamsCollView;

        /// <summary>
        /// Maps each direction to its projection view model. read uses it to find the node to
        /// reselect, and Update_TreeNodePropertiesOverriden walks its values. Registering a
        /// direction twice would replace the map entry but leave both view models in the
        /// collection.
        /// </summary>
        private Dictionary<ViewDirection, ProjectionParamsViewModel> m_ViewDirToViewModelDict = new Dictionary<ViewDirection, ProjectionParamsViewModel>();

        /// <summary>
        /// Если включен хотя бы один вид в проекции, то кнопка будет активна
        /// </summary>
        public bool IsAnyProjectionChecked
        {
            // Counts every checked projection, including those hidden by the availability filter.
            // CheckedProjParamsList, in contrast, also requires IsAvailable, so it can be empty
            // while this is true.
            get
            {
                if (m_ProjectionParamsColl != null)
                {
                    foreach (ProjectionParamsViewModel viewVM in m_ProjectionParamsColl)
                    {
                        if (viewVM != null && viewVM.IsChecked)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Настройки отмеченных и доступных проекций из локального шаблона
        /// </summary>
        public List<ProjectionSettings> CheckedProjParamsList
        {
            // Builds the settings for the views to create: a projection is taken only when it is
            // both checked and available, and its settings come from the local template by
            // direction. The order follows the underlying collection (Front, Left, Top, Rear,
            // Right, LeftTop, LeftFront, RightBack, RightTop), not the sorted grid.
            get
            {
                List<ProjectionSettings> result = new List<ProjectionSettings>();
                if (m_ProjectionParamsColl != null)
                {
                    foreach (ProjectionParamsViewModel projVM in m_ProjectionParamsColl)
                    {
                        if (projVM != null && projVM.IsChecked && projVM.IsAvailable)
                        {
                            // Without a template the loop stops, so the list comes back empty.
                            if (LocalTemplate == null)
                                break;

                            ProjectionSettings projSettings;
                            // A direction with no settings in the template is skipped rather than
                            // failing the whole list.
                            if (LocalTemplate.GetProjectionSettings(projVM.ViewDirection, out projSettings))
                                result.Add(projSettings);
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The flag is set first, then optionally pushed to every projection (which records an undo
        /// state), and only then notified. Bindings read the final flag after the projections have
        /// changed.
        /// </summary>
        private void SetInsertProjectionsRelativeToFrontProj(bool value, bool includeProjections)
        {
            m_bInsertProjectionsRelativeToFrontProj = value;
            if (includeProjections)
                OnInsertProjectionsChanged(m_bInsertProjectionsRelativeToFrontProj);

            NotifyPropertyChanged(() => InsertProjectionsRelativeToFrontProj);
        }

        /// <summary>
        /// Clears overrides for the selected tree node. It walks from the node to its top-level
        /// projection, finds that projection's settings in the local template, and then the
        /// settings of the node's spec type. Any missing link returns silently without recording a
        /// state.
        /// </summary>
        public void ClearPropertyOverride(KmProjectionPropertyViewModel propertyVM)
        {
            if (LocalTemplate == null)
                return;

            IOverridableProjectionTreeNode overridableNodeVM = SelectedNode as IOverridableProjectionTreeNode;
            if (overridableNodeVM == null)
                return;

            ProjectionParamsViewModel topLevelNodeVM;
            if (!overridableNodeVM.GetTopLevelTreeNode(out topLevelNodeVM))
                return;

            ProjectionSettings projLocalTemplate;
            if (!LocalTemplate.GetProjectionSettings(topLevelNodeVM.ViewDirection, out projLocalTemplate))
                return;

            SpecTypeSettings specTypeLocalTemplate;
            if (!projLocalTemplate.SpecTypeSettingsDict.TryGetValue(overridableNodeVM.SpecTypeID, out specTypeLocalTemplate))
                return;

            ObjectParamsViewModel objectNodeVM = overridableNodeVM as ObjectParamsViewModel;
            if (objectNodeVM != null)
            {
                // For an object node, only the one property named by propertyVM is cleared, for
                // that object alone.
                specTypeLocalTemplate.ClearObjectPropertyOverride(propertyVM.PropID, objectNodeVM.ID);
            }
            else
            {
                // For an element-type node, propertyVM is not used: every override of the type is
                // cleared against the projection's settings.
                specTypeLocalTemplate.ClearPropertiesOverride(projLocalTemplate);
            }

            // The change becomes one undo step.
            AddState();
        }
        /// <summary>
        /// Same lookup chain as ClearPropertyOverride, but for the given node rather than the
        /// selection, and clearing all of its properties. For an object node, every override of
        /// that object is cleared. For a type node, the type's overrides are cleared against its
        /// projection.
        /// </summary>
        public void ClearPropertiesOverride(IOverridableProjectionTreeNode treeNode)
        {
            if (LocalTemplate == null)
                return;

            ProjectionParamsViewModel topLevelNodeVM;
            if (!treeNode.GetTopLevelTreeNode(out topLevelNodeVM))
                return;

            ProjectionSettings projLocalTemplate;
            if (!LocalTemplate.GetProjectionSettings(topLevelNodeVM.ViewDirection, out projLocalTemplate))
                return;

            SpecTypeSettings specTypeLocalTemplate;
            if (!projLocalTemplate.SpecTypeSettingsDict.TryGetValue(treeNode.SpecTypeID, out specTypeLocalTemplate))
                return;

            ObjectParamsViewModel objectNodeVM = treeNode as ObjectParamsViewModel;
            if (objectNodeVM != null)
            {
                specTypeLocalTemplate.ClearPropertiesOverride(objectNodeVM.ID);
            }
            else
            {
                specTypeLocalTemplate.ClearPropertiesOverride(projLocalTemplate);
            }

            AddState();
        }

        private void AddProjectionVMToCollection(ViewDirection viewDir, List<RfElementType> elTypeColl)
        {
            // The view model receives this dialog view model, the direction and the element types.
            ProjectionParamsViewModel projectionVM = new ProjectionParamsViewModel(this, viewDir, elTypeColl);

            // The indexer overwrites rather than throwing, so the map always holds the last view
            // model created for a direction.
            m_ViewDirToViewModelDict[viewDir] = projectionVM;
            m_ProjectionParamsColl.Add(projectionVM);
        }

        private void UpdateProjViewIncludedObjects()
        {
            // EventArgs.Empty is passed here, unlike OnViewCubeObjectsDataChanged, which passes
            // null.
            OnProjViewIncludedObjectsChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion Группа -> Вид

        #region Группа -> Шаблоны
        /// <summary>
        /// Обновляемая коллекция ProjectionsSetupWrapper для отображения в комбобоксе
        /// </summary>
        private Dictionary<string, McObjectId> m_ProjectionsSetupWrapperNameToIdDict = new Dictionary<string, McObjectId>();
        /// <summary>
        /// Обновляемая коллекция ProjectionsSetupWrapper для отображения в комбобоксе
        /// </summary>
        private Dictionary<McObjectId, IProjectionsSetupWrapper> m_ProjectionsSetupWrapperDict = new Dictionary<McObjectId, IProjectionsSetupWrapper>();
        /// <summary>
        /// Обновляемая коллекция ProjectionsSetupWrapper для отображения в комбобоксе
        /// </summary>
        private ObservableCollection<IProjectionsSetupWrapper> m_ProjectionsSetupWrapperColl = new ObservableCollection<IProjectionsSetupWrapper>();
        /// <summary>
        /// Обновляемая коллекция ProjectionsSetupWrapper для отображения в комбобоксе
        /// </summary>
        public Dictionary<McObjectId, IProjectionsSetupWrapper> ProjectionsSetupWrapperDict => m_ProjectionsSetupWrapperDict;
        /// <summary>
        /// Обновляемая коллекция ProjectionsSetupWrapper для отображения в комбобоксе
        /// </summary>
        public ObservableCollection<IProjectionsSetupWrapper> ProjectionsSetupWrapperColl => m_ProjectionsSetupWrapperColl;

        #region Базовый шаблон
        /// <summary>
        /// Признак включения объекта в локальном шаблоне
        /// </summary>
        public bool GetIsIncludedObject(ViewDirection viewDir, SpecTypeID typeID, McObjectId objID)
        {
            // Returns false when any link is missing: no template, no settings for the direction,
            // or no settings for the type. Otherwise it asks the type settings whether this object
            // is included.
            if (LocalTemplate == null)
                return false;

            ProjectionSettings projSetup;
            if (!LocalTemplate.GetProjectionSettings(viewDir, out projSetup))
                return false;

            SpecTypeSettings specTypeSetup;
            if (!projSetup.SpecTypeSettingsDict.TryGetValue(typeID, out specTypeSetup))
                return false;

            return specTypeSetup.GetIsIncluded(objID);
        }
        /// <summary>
        /// Признак включения типа объектов в локальном шаблоне
        /// </summary>
        public bool GetIsIncludedObjectType(ViewDirection viewDir, SpecTypeID typeID)
        {
            // Starts false, so every early return reports the type as excluded.
            bool bResult = false;

            if (LocalTemplate == null)
                return bResult;

            ProjectionSettings projSetup;
            if (!LocalTemplate.GetProjectionSettings(viewDir, out projSetup))
                return bResult;

            SpecTypeSettings specTypeSetup;
            if (!projSetup.SpecTypeSettingsDict.TryGetValue(typeID, out specTypeSetup))
                return bResult;

            bool bDummy;
            // Only the first output is the answer. The second output is read and discarded.
            specTypeSetup.GetIsIncluded(out bResult, out bDummy);
            return bResult;
        }
        /// <summary>
        /// Признак включения вида в локальном шаблоне
        /// </summary>
        public bool GetIsIncludedProjection(ViewDirection viewDir)
        {
            // Delegates to the template's per-direction flag. It is false without a template.
            if (LocalTemplate == null)
                return false;

            return LocalTemplate.GetIsIncluded(viewDir);
        }

        /// <summary>
        /// Задать признак включения объекта в локальном шаблоне
        /// </summary>
        public void SetIsIncludedObject(ViewDirection viewDir, SpecTypeID typeID, McObjectId objID, bool bInclude)
        {
            // Follows the same lookup chain as the getters. A missing link returns early.
            try
            {
                if (LocalTemplate == null)
                    return;

                ProjectionSettings projSetup;
                if (!LocalTemplate.GetProjectionSettings(viewDir, out projSetup))
                    return;

                SpecTypeSettings specTypeSetup;
                if (!projSetup.SpecTypeSettingsDict.TryGetValue(typeID, out specTypeSetup))
                    return;

                // Writing and recording a state happen only when the value actually changes, so
                // repeated clicks on the same state do not fill the undo history.
                if (specTypeSetup.GetIsIncluded(objID) != bInclude)
                {
                    specTypeSetup.SetIsIncluded(objID, bInclude);
                    AddState();
                }
            }
            catch
            { }
            finally
            {
                UpdateProjViewIncludedObjects();
            }
        }
        /// <summary>
        /// Задать признак включения типа объектов в локальном шаблоне
        /// </summary>
        public void SetIsIncludedObjectType(ViewDirection viewDir, SpecTypeID typeID, bool bInclude)
        {
            // Mirrors SetIsIncludedObject at element-type level.
            try
            {
                // A null type is rejected before TryGetValue, because a Dictionary lookup with a
                // null key throws ArgumentNullException.
                if (typeID == null)
                    return;

                if (LocalTemplate == null)
                    return;

                ProjectionSettings projSetup;
                if (!LocalTemplate.GetProjectionSettings(viewDir, out projSetup))
                    return;

                SpecTypeSettings specTypeSetup;
                if (!projSetup.SpecTypeSettingsDict.TryGetValue(typeID, out specTypeSetup))
                    return;

                // The second output of GetIsIncluded is read and discarded.
                bool bCurValue, bDummy;
                specTypeSetup.GetIsIncluded(out bCurValue, out bDummy);

                if (bCurValue != bInclude)
                {
                    specTypeSetup.SetIsIncluded(bInclude);
                    AddState();
                }
            }
            catch
            { }
            finally
            {
                UpdateProjViewIncludedObjects();
            }
        }
        /// <summary>
        /// Локальный шаблон:
        /// include/exclude вида
        /// </summary>
        public void SetIsIncludedProjectionView(ViewDirection viewDir, bool bInclude, bool addState)
        {
            // With addState false, the caller can change several projections and record a single
            // undo state afterwards.
            try
            {
                if (LocalTemplate == null)
                    return;

                ProjectionSettings projSetup;
                if (!LocalTemplate.GetProjectionSettings(viewDir, out projSetup))
                    return;

                // Only an actual change is written and optionally recorded. The redraw event in
                // the finally block is raised either way.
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
            {
                UpdateProjViewIncludedObjects();
            }
        }
        #endregion Базовый шаблон

        /// <summary>
        /// Распределение объектов по их типам (описание объектов видового куба) в зависимости от выбранного видового куба
        /// </summary>
        private Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>> GetObjectsDataFromViewCube()
        {
            // Groups the selected cube's objects by spec type, keyed by SpecTypeID. The result is
            // empty when no cube is selected.
            Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>> resDict = new Dictionary<SpecTypeID, List<ViewProjection_ViewCubeObjectData>>();
            if (SelectedViewCube != null)
            {
                // Every object the cube reports is examined. Objects that yield no data or no spec
                // type are dropped in the loop below.
                var allObjId = SelectedViewCube.ViewCube3D.GetObjectsInViewCube();
                foreach (McObjectId mObjId in allObjId)
                {
                    ViewProjection_ViewCubeObjectData data = GetViewCubeObjectData(mObjId);
                    // попадают только объекты из спецификации
                    if (data != null && data.SpecTypeID != null)
                    {
                        // A key that is missing or maps to a null list gets a fresh list before
                        // the object is appended.
                        if (!resDict.ContainsKey(data.SpecTypeID) || resDict[data.SpecTypeID] == null)
                            resDict[data.SpecTypeID] = new List<ViewProjection_ViewCubeObjectData>();
                        resDict[data.SpecTypeID].Add(data);
                    }
                }

                #region здесь можно сортировать
                // Each group is sorted by PartPosition with AlphanumComparatorFast. The lists
                // change in place while the keys are enumerated, which leaves the dictionary
                // itself untouched.
                foreach (SpecTypeID key in resDict.Keys)
                {
                    if (key != null && resDict[key] != null)
                    {
                        resDict[key].Sort((x, y) => AlphanumComparatorFast.Compare(x.PartPosition, y.PartPosition));
                    }
                }
                #endregion
            }
            return resDict;
        }
        /// <summary>
        /// Returns null when the object is not an IKmGenericObjInst or has no meta-object. Such
        /// objects are left out of the view cube data.
        /// </summary>
        private ViewProjection_ViewCubeObjectData GetViewCubeObjectData(McObjectId mcObjectId)
        {
            IKmGenericObjInst kmBaseObjInst = McObjectManager.GetObject(mcObjectId) as IKmGenericObjInst;
            if (kmBaseObjInst == null)
                return null;
            IKmGenericMetaObj kmBaseMetaObj = null;
            if (kmBaseObjInst.KmO != null)
                kmBaseMetaObj = kmBaseObjInst.KmO.MetaObj;
            if (kmBaseMetaObj == null)
                return null;
            // The spec type combines the meta-object's base type ID and object type ID. This is
            // the same key the template's SpecTypeSettingsDict uses.
            SpecTypeID specTypeID = new SpecTypeID(kmBaseMetaObj.BaseTypeID, kmBaseMetaObj.ObjectTypeID);
            string strProductName = kmBaseMetaObj.GetInfoName();
            string strPartPosition = kmBaseMetaObj.PartPosition;
            // Each entry carries the spec type, the object ID, the product name used for display
            // and the part position used for sorting.
            ViewProjection_ViewCubeObjectData result = new ViewProjection_ViewCubeObjectData(specTypeID, mcObjectId, strProductName, strPartPosition);
            return result;
        }
        #endregion Группа -> Шаблоны

        #region Команды -> ToolBar окна
        protected List<ICommand> m_TopToolbarCommands = new List<ICommand>();
        /// <summary>
        /// Exposes the undo and redo commands added in the constructor.
        /// </summary>
        public IEnumerable<ICommand> TopToolbarCommands => m_TopToolbarCommands;
        #endregion Команды -> ToolBar окна

        #region Под проекции
        /// <summary>
        /// Выделенный узел дерева проекций
        /// </summary>
        public ViewProjectionTreeNodeBase SelectedNode
        {
            // Returns the node field. The setter always rebuilds the property grid.
            get => m_SelectedNode;
            // Assignment from the tree passes true, so the property grid is rebuilt for the new
            // node.
            set => SetSelectedNode(value, true);
        }
        private ViewProjectionTreeNodeBase m_SelectedNode;
        private PropertySourceID m_PropSourceID;
        /// <summary>
        /// Assignment through this property always rebuilds the grid. Internal callers use
        /// SetPropSourceID directly to choose.
        /// </summary>
        private PropertySourceID PropSourceID
        {
            get => m_PropSourceID;
            set => SetPropSourceID(value, true);
        }

        /// <summary>
        /// Moves the selection. It does nothing when the node is unchanged.
        /// </summary>
        private void SetSelectedNode(ViewProjectionTreeNodeBase newSelectedNode, bool bCallUpdate)
        {
            if (m_SelectedNode != newSelectedNode)
            {
                if (m_SelectedNode != null)
                {
                    // The old node is deselected before the new one is selected, so at most one
                    // node has IsSelected true.
                    m_SelectedNode.IsSelected = false;
                }

                m_SelectedNode = newSelectedNode;

                if (m_SelectedNode != null)
                {
                    m_SelectedNode.IsSelected = true;
                }
                // read passes false here, because its caller, OnStateChanged, rebuilds the grid
                // itself after the whole stream is read.
                Update_PropSourceID(bCallUpdate);
                Update_PropHeader();
            }
        }
        /// <summary>
        /// Replaces the local template, for example with a copy of a saved one.
        /// </summary>
        private void SetLocalTemplate(ProjectionsSetupTemplate newProjectionsSetupTemplate, bool bCallUpdate)
        {
            if (m_LocalTemplate != newProjectionsSetupTemplate)
            {
                m_LocalTemplate = newProjectionsSetupTemplate;
                // Resets the relative-to-front flag without touching the projections, whose
                // checked states come from the new template.
                SetInsertProjectionsRelativeToFrontProj(false, false);
                Update_PropSourceID(bCallUpdate);

                if(bCallUpdate)
                    UpdateProjViewIncludedObjects();
            }

            // Both notifications are raised even when the reference is unchanged, so bindings
            // always re-read the template and its scale.
            NotifyPropertyChanged(() => LocalTemplate);
            NotifyPropertyChanged(() => SelectedScale);
        }
        /// <summary>
        /// Works out which settings the property grid edits. Precedence is object, then element
        /// type, then projection. For example, an object node under Front gives
        /// SpecTypeSourceID(ProjectionSourceID(Front), its type, its ID). A type node gives the
        /// same without an ID, and the projection node itself gives ProjectionSourceID(Front). With
        /// no selection, or no top-level node, the source is null.
        /// </summary>
        private void Update_PropSourceID(bool bCallUpdate = true)
        {
            // определить источник свойств
            PropertySourceID source = null;
            ProjectionSourceID projSource = null;

            ProjectionParamsViewModel projParams;
            if (m_SelectedNode != null && m_SelectedNode.GetTopLevelTreeNode(out projParams))
            {
                projSource = new ProjectionSourceID(projParams.ViewDirection);

                ObjectTypeParamsViewModel objTypeParams = m_SelectedNode as ObjectTypeParamsViewModel;
                if (objTypeParams != null)
                {
                    source = new SpecTypeSourceID(projSource, objTypeParams.SpecTypeID);
                }

                // The object check runs second, so it wins over the type check when a node matches
                // both.
                ObjectParamsViewModel objParams = m_SelectedNode as ObjectParamsViewModel;
                if (objParams != null)
                {
                    source = new SpecTypeSourceID(projSource, objParams.SpecTypeID, objParams.ID);
                }

                if (source == null)
                {
                    source = projSource;
                }
            }

            SetPropSourceID(source, bCallUpdate);
        }
        /// <summary>
        /// Stores the source and, when asked, rebuilds the grid. The comparison is by the !=
        /// operator. Update_PropVMCollection decides separately, with Equals, whether existing rows
        /// can be kept.
        /// </summary>
        private void SetPropSourceID(PropertySourceID newVal, bool bCallUpdate)
        {
            if (m_PropSourceID != newVal)
            {
                m_PropSourceID = newVal;
                if (bCallUpdate)
                    Update_PropVMCollection();
            }
        }
        #endregion Под проекции
        #region Свойства выделенного объекта
        /// <summary>
        /// Заголовок грида для отображения свойств выделенного объекта
        /// </summary>
        private string m_PropHeader = string.Empty;
        /// <summary>
        /// Заголовок грида для отображения свойств выделенного объекта
        /// </summary>
        public string PropHeader
        {
            // Returns the cached text. The setter notifies only when the text changes.
            get => m_PropHeader;
            set
            {
                if (value != m_PropHeader)
                {
                    m_PropHeader = value;
                    NotifyPropertyChanged(() => PropHeader);
                }
            }
        }
        /// <summary>
        /// Менеджер команд Undo/Redo
        /// </summary>
        private StateManager m_StateManager = new StateManager();
        /// <summary>
        /// Менеджер команд Undo/Redo
        /// </summary>
        public StateManager StateManager => m_StateManager;
        /// <summary>
        /// Строка, отображающая количество состояний в комбобоксе между кнопками Undo и Redo
        /// </summary>
        private string m_strStatesCount = string.Empty;
        /// <summary>
        /// Строка, отображающая количество состояний в комбобоксе между кнопками Undo и Redo
        /// </summary>
        public string StatesCount
        {
            // Returns the cached text, which OnStateChanged formats after each state change.
            get => m_strStatesCount;
            private set
            {
                m_strStatesCount = value;
                // Notifies on every assignment, even when the text is the same.
                NotifyPropertyChanged(() => StatesCount);
            }
        }
        /// <summary>
        /// Обновляемая коллекция свойств выделенного узла
        /// </summary>
        public ObservableCollection<KmProjectionPropertyViewModel> PropVMColl => m_PropVMColl;
        private ObservableCollection<KmProjectionPropertyViewModel> m_PropVMColl = new ObservableCollection<KmProjectionPropertyViewModel>();
        private ListCollectionView m_PropVMCollView;
        // для получения коллекции свойств грида
        public ListCollectionView PropVMCollView => m_PropVMCollView;

        /// <summary>
        /// Returns null.
        /// </summary>
        public KmViewInstance ViewInstance => null;

        /// <summary>
        /// Настройки проекции, наполняется из локального шаблона проекций
        /// </summary>
        public ProjectionSettings ProjSettings
        {
            // Returns the settings of the projection that owns the selected node. It returns null
            // when nothing is selected, there is no template, or no top-level node is found.
            get
            {
                ProjectionSettings projSettings = null;
                ProjectionParamsViewModel topLevelVM;
                if (SelectedNode != null && LocalTemplate != null && SelectedNode.GetTopLevelTreeNode(out topLevelVM))
                {
                    LocalTemplate.GetProjectionSettings(topLevelVM.ViewDirection, out projSettings);
                }
                return projSettings; 
            }
        }
        #endregion Свойства выделенного объекта
        
        /// <summary>
        /// Имя корневого узла проекта, в котором сохраняются шаблоны пользователя
        /// </summary>
        private const string m_ProjectionsSetupTemplateRootNodeName = "projectionsRoot";
        /// <summary>
        /// Имя дочернего узла проекта, в котором сохраняется шаблон пользователя
        /// </summary>
        private const string m_ProjectionsSetupTemplateChildNodeName = "projSetupTemplate";
        #region Свойства узлов, в которых сохраняются шаблоны пользователя
        private const string m_NodePropertyMcStream = "mcStream";
        private const string m_NodePropertyName = "name";
        #endregion Свойства узлов, в которых сохраняются шаблоны пользователя

        /// <summary>
        /// Локальный шаблон, данные которого будут использоваться при построении видов
        /// Пока в окне диалога используются команды шаблонирования, при построении видов будет использоваться локальный шаблон
        /// </summary>
        private ProjectionsSetupTemplate m_LocalTemplate = null;
        /// <summary>
        /// Локальный шаблон, данные которого будут использоваться при построении видов
        /// Пока в окне диалога используются команды шаблонирования, при построении видов будет использоваться локальный шаблон
        /// </summary>
        public ProjectionsSetupTemplate LocalTemplate
        {
            get => m_LocalTemplate;
            set => SetLocalTemplate(value, true);
        }

        /// <summary>
        /// Registered in the constructor, and re-checked whenever a projection's check state
        /// changes.
        /// </summary>
        private string IsAnyProjectionChecked_ValidationRule()
        {
            if (!IsAnyProjectionChecked)
                return McKM.Resources.Strings.Error_AtLeastOneProjectionMustBeSelected;
            return null;
        }

        /// <summary>
        /// Snapshots the dialog into a fresh stream. A failed write drops the snapshot without
        /// reporting it.
        /// </summary>
        public void AddState()
        {
            McStream newStream = new McStream();
            hresult res = write(newStream);
            if (res.IsSuccess())
            {
                m_StateManager.AddState(newStream);
            }
        }
        private const string m_XmlNodeName = "Templates";

        /// <summary>
        /// Fixed stream layout: version 1.0, the local template, a has-node flag, the view
        /// direction, the spec type ID, the object ID, the relative-to-front flag, then the block
        /// end. read consumes the same fields in the same order, so both methods must change
        /// together.
        /// </summary>
        private hresult write(McStream stream)
        {
            stream.PutVersion(1, 0);

            hresult res = unchecked((hresult)(-2147467259)); // E_FAIL;

            res = LocalTemplate.write(stream, true);
            if (res.IsFailure())
                return res;

            bool bHasTreeNode = SelectedNode != null;
            stream.PutBool(bHasTreeNode);
            // Placeholders are written even when no node is selected, so the layout never depends
            // on the selection. read only uses them when the flag is true.
            ViewDirection viewDir = ViewDirection.Left; // любое значение по умолчанию
            ProjectionParamsViewModel topLevelNodeVM;
            if (bHasTreeNode && SelectedNode.GetTopLevelTreeNode(out topLevelNodeVM))
                viewDir = topLevelNodeVM.ViewDirection;
            stream.PutEnumerable(viewDir);

            // An empty SpecTypeID stands for the case where no element-type node is on the path
            // from the selection.
            SpecTypeID specTypeID = new SpecTypeID(string.Empty, string.Empty);
            ObjectTypeParamsViewModel objTypeParamsVM;
            if (bHasTreeNode && SelectedNode.GetMiddleLevelTreeNode(out objTypeParamsVM))
                specTypeID = objTypeParamsVM.SpecTypeID;
            res = specTypeID.write(stream);
            if (!res.IsSuccess())
                return res;

            McObjectId objectID = McObjectId.Null;
            ObjectParamsViewModel objParamsVM;
            if (bHasTreeNode && SelectedNode.GetLowerLevelTreeNode(out objParamsVM))
                objectID = objParamsVM.ID;
            stream.PutId(objectID);

            stream.PutBool(InsertProjectionsRelativeToFrontProj);

            stream.WriteVersionBlockEnd();

            return res;
        }

        /// <summary>
        /// The registry key name is passed as a one-element path to KmDialogsUtils.GetRegStorage.
        /// </summary>
        private const string StringRegistryRootKey = "CreateProjectionViews_DialogViewModel";

        private Renlelia.Settings.RegStorage GetRegStorage()
        {
            return McKM.UI.Views.KmDialogsUtils.GetRegStorage(new string[] { StringRegistryRootKey });
        }
        public void WriteToRegistry()
        {
        }
        public void ReadFromRegistry()
        {
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            // The current state is read from its start, so a stream that was read before is read
            // again from its first field.
            McStream stream = StateManager.CurrentState;
            stream.SeekStart();
            // Only a successful read rebuilds the grid, the override markers and the scale. A
            // failed read leaves those as they were.
            if (read(stream).IsSuccess())
            {
                Update_PropVMCollection();
                Update_TreeNodePropertiesOverriden();
                NotifyPropertyChanged(() => SelectedScale);
            }

            // событие на перерисовку окна
            UpdateProjViewIncludedObjects();

            // The index is zero-based, so the first of three states shows "1/3".
            StatesCount = $"{StateManager.CurrentStateIndex + 1}/{StateManager.TotalStatesCount}";
        }
        /// <summary>
        /// Чтение из потока
        /// </summary>
        private hresult read(McStream stream)
        {
            // Reads the layout written by write. It rejects any major version other than 1 and
            // ignores the subversion.
            hresult res = unchecked((hresult)(-2147467259)); // E_FAIL;

            short sVersion, sSubVersion;
            if (!stream.GetVersion(out sVersion, out sSubVersion))
                return unchecked((hresult)(-2147173872)); // eBadIOStreamVersion
            if (sVersion != 1)
                return unchecked((hresult)(-2147173872)); // eBadIOStreamVersion

            // The template is read in place into the existing LocalTemplate object, so bindings to
            // it keep pointing at the same instance.
            res = LocalTemplate.read(stream);
            if (!res.IsSuccess())
                return res;

            bool bHasTreeNode;
            if (!stream.GetBool(out bHasTreeNode))
                return unchecked((hresult)(-2147467259)); // E_FAIL;
            ViewDirection viewDir = default(ViewDirection);
            if (!stream.GetEnumerable(ref viewDir))
                return unchecked((hresult)(-2147467259)); // E_FAIL;
            SpecTypeID specTypeID = new SpecTypeID(string.Empty, string.Empty);
            res = specTypeID.read(stream);
            if (!res.IsSuccess())
                return res;
            McObjectId objectID = McObjectId.Null;
            if (!stream.GetId(ref objectID))
                return unchecked((hresult)(-2147467259)); // E_FAIL;
            
            // Reselects the deepest node that still exists. For example, if the projection is
            // found but its type is not, the projection node is selected. If the has-node flag is
            // false, or the direction is unknown, the selection is cleared.
            ViewProjectionTreeNodeBase selectedNodeVM = null;
            ProjectionParamsViewModel projectionParamsVM;
            if (bHasTreeNode && m_ViewDirToViewModelDict.TryGetValue(viewDir, out projectionParamsVM))
            {
                selectedNodeVM = projectionParamsVM;
                ObjectTypeParamsViewModel specTypeParamsVM;
                if (projectionParamsVM.SpecTypeIdToObjectTypeVM.TryGetValue(specTypeID, out specTypeParamsVM))
                {
                    selectedNodeVM = specTypeParamsVM;
                    ObjectParamsViewModel objectParamsVM;
                    if (specTypeParamsVM.McObjectIdToObjectVM.TryGetValue(objectID, out objectParamsVM))
                    {
                        selectedNodeVM = objectParamsVM;
                    }
                }
            }
            // Passing false defers the property grid rebuild to OnStateChanged.
            SetSelectedNode(selectedNodeVM, false);

            bool bInsertProjectionsRelativeToFrontProj;
            if (!stream.GetBool(out bInsertProjectionsRelativeToFrontProj))
                return unchecked((hresult)(-2147467259)); // E_FAIL;
            // Only the flag is restored. The projections' inclusion already came back with the
            // template, so they must not be toggled again.
            if (bInsertProjectionsRelativeToFrontProj != m_bInsertProjectionsRelativeToFrontProj)
                SetInsertProjectionsRelativeToFrontProj(bInsertProjectionsRelativeToFrontProj, false);

            if (!stream.ReadVersionBlockEnd())
                return unchecked((hresult)(-2147467259)); // E_FAIL;

            // Zero is the success value.
            return (hresult)0;
        }

        /// <summary>
        /// Tells the toolbar commands to re-query CanExecute. It is called at the end of every
        /// property grid rebuild.
        /// </summary>
        private void RaiseCmdsCanExecute()
        {
            if (m_TopToolbarCommands != null)
            {
                foreach (ICommand cmd in m_TopToolbarCommands)
                {
                    if (cmd != null)
                    {
                        CommandItem cmdItem = cmd as CommandItem;
                        if (cmdItem != null)
                        {
                            cmdItem.RaiseCanExecuteChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the list and the selection first, which also un-highlights the old cube and
        /// empties the cube's object data.
        /// </summary>
        private void UpdateViewCubesColl(McDocument doc)
        {
            m_ViewCubesCollection.Clear();
            SelectedViewCube = null;
            if (doc == null) return;

            var viewCubeObjIdList = KmUtil.GetAllViewCubesInDoc(doc);
            if (viewCubeObjIdList == null) return;

            if (viewCubeObjIdList.Count == 0) return;
            foreach (var viewCubeObj in viewCubeObjIdList)
            {
                if (viewCubeObj != null)
                {
                    // Each non-null view cube reference in the document gets its own view model.
                    m_ViewCubesCollection.Add(new ViewCube3DVM(viewCubeObj));
                }
            }
            // The first cube in document order is selected. This is not necessarily the first row
            // of the name-sorted view.
            if (m_ViewCubesCollection.Count > 0)
                SelectedViewCube = m_ViewCubesCollection[0]; // первый видовой куб в документе
        }
        /// <summary>
        /// Clears the list and selection first. Setting SelectedSheet to null there does not
        /// trigger the scale calculation.
        /// </summary>
        private void UpdateSheetsColl(McDocument doc)
        {
            m_SheetsCollection.Clear();
            SelectedSheet = null;
            if (doc == null)
                return;

            List<McObjectId> sheetsID = doc.GetSheets();
            if (sheetsID == null)
                return;

            if (sheetsID.Count == 0)
                return;

            SheetViewModel firstAvailableModel = null;
            foreach (McObjectId sheetID in sheetsID)
            {
                // Null IDs and sheets whose document cannot be resolved are skipped without
                // stopping the loop.
                if (!sheetID.IsNull)
                {
                    McDocument sheetDoc = McDocumentsManager.GetDocument(sheetID);
                    if (sheetDoc != null)
                    {
                        SheetViewModel newSheetVM = new SheetViewModel(sheetDoc);
                        m_SheetsCollection.Add(newSheetVM);

                        // Первый доступный для вставки лист (не лист модели)
                        if (firstAvailableModel == null && !newSheetVM.IsModel)
                        {
                            firstAvailableModel = newSheetVM;
                        }
                    }
                }
            }

            // If every sheet is a model sheet, nothing is selected and the sheet validation rule
            // reports the error.
            SelectedSheet = firstAvailableModel;
        }

        /// <summary>
        /// Finds the cube's view model by ID. If several match, the last one wins.
        /// </summary>
        public bool SelectViewCube(Km3dViewCube viewCubeForSelection)
        {
            if (viewCubeForSelection == null)
                return false;

            if (m_ViewCubesCollection == null)
                return false;

            ViewCube3DVM viewCube3DVM = null;

            foreach (var viewCube3D in m_ViewCubesCollection)
            {
                if (viewCube3D != null &&
                    viewCube3D.ViewCube3D != null &&
                    viewCube3D.ViewCube3D.ID == viewCubeForSelection.ID)
                {
                    viewCube3DVM = viewCube3D;
                }
            }
            // When no view model matches, the selection is cleared, yet the method still returns
            // true. False comes only from a null argument or a null collection.
            SelectedViewCube = viewCube3DVM;

            return true;
        }

        /// <summary>
        /// Sets every projection, including unavailable ones, to the new flag. Only those whose
        /// check state differs are touched, with false as the second argument, and a single
        /// AddState afterwards records the batch.
        /// </summary>
        private void OnInsertProjectionsChanged(bool value)
        {
            if (m_ProjectionParamsColl == null)
                return;

            foreach (var projection in m_ProjectionParamsColl)
            {
                if (projection != null)
                {
                    if (projection.IsChecked != value)
                        projection.SetIsIncluded(value, false);
                }
            }

            AddState();
        }

        private void ProjParams_OnIsCheckedChanged(object sender, bool e)
        {
            // Re-raises the aggregate so the button and its validation rule update.
            NotifyPropertyChanged(() => IsAnyProjectionChecked);
        }

        /// <summary>
        /// Reports an error while no view cube is selected.
        /// </summary>
        private string SelectedViewCube_ValidationRule()
        {
            if (SelectedViewCube == null)
                return McKM.Resources.Strings.Error_ViewCubeIsNotSelected;
            return null;
        }

        /// <summary>
        /// Reports an error while no sheet is selected.
        /// </summary>
        private string SelectedSheet_ValidationRule()
        {
            if (SelectedSheet == null)
                return McKM.Resources.Strings.Error_SheetIsNotSelected;

            return null;
        }

        /// <summary>
        /// Asks the view cube for a scale that fits the selected sheet. It needs both a cube and a
        /// sheet with a non-null ID, and returns early otherwise.
        /// </summary>
        private void CalcScaleInDoc()
        {
            if (m_SelectedViewCube == null)
                return;
            if (m_SelectedSheet == null)
                return;
            if (m_SelectedSheet.ID.IsNull)
                return;

            Km3dViewCube viewCube = m_SelectedViewCube.ViewCube3D;
            if (viewCube == null)
                return;

            double nScaleFactor;
            string strScaleName;
            // Only the scale name is used. The numeric factor is discarded.
            viewCube.CalculateScaleInDoc(m_SelectedSheet.ID, out nScaleFactor, out strScaleName);

            // An empty name leaves the current scale unchanged.
            if (string.IsNullOrEmpty(strScaleName))
                return;

            // Assigning through the property runs SetScale, so the name is parsed and normalized
            // before it reaches the template.
            SelectedScale = strScaleName;
        }

        /// <summary>
        /// Refreshes the overridden markers across the whole tree after a state restore.
        /// Element-type nodes are checked against the projection settings, and object nodes against
        /// their type settings. Types missing from the template are skipped.
        /// </summary>
        private void Update_TreeNodePropertiesOverriden()
        {
            if (LocalTemplate != null)
            {
                foreach (ProjectionParamsViewModel projParamsVM in m_ViewDirToViewModelDict.Values)
                {
                    ProjectionSettings projSettings;
                    if (LocalTemplate.GetProjectionSettings(projParamsVM.ViewDirection, out projSettings))
                    {
                        foreach (ObjectTypeParamsViewModel objTypeParamsVM in projParamsVM.SpecTypeIdToObjectTypeVM.Values)
                        {
                            SpecTypeSettings specTypeSettings;
                            if (projSettings.SpecTypeSettingsDict.TryGetValue(objTypeParamsVM.SpecTypeID, out specTypeSettings))
                            {
                                objTypeParamsVM.UpdateIsOverriden(projSettings);
                                foreach (ObjectParamsViewModel objParamsVM in objTypeParamsVM.McObjectIdToObjectVM.Values)
                                {
                                    objParamsVM.UpdateIsOverriden(specTypeSettings);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the property rows for PropSourceID. Every current row starts in a discard map
        /// keyed by PropID. Rows that survive are taken out of it, and whatever is left is removed
        /// at the end. A null source therefore empties the grid.
        /// </summary>
        private void Update_PropVMCollection()
        {
            Dictionary<PropertyID, KmProjectionPropertyViewModel> oldPropVM = new Dictionary<PropertyID, KmProjectionPropertyViewModel>();
            foreach (KmProjectionPropertyViewModel propVM in m_PropVMColl)
            {
                oldPropVM.Add(propVM.PropID, propVM);
            }

            if (PropSourceID != null)
            {
                // чтобы не удалять созданные ранее конторолы редактирования и не переотображать свойства заново
                if (m_PropVMColl.Count > 0 && PropSourceID.Equals(m_PropVMColl.First().PropID.PropSourceID))
                {
                    foreach (KmProjectionPropertyViewModel propVM in m_PropVMColl)
                    {
                        propVM.Update();
                        oldPropVM.Remove(propVM.PropID);
                    }
                }
                else
                {
                    foreach (PropertyID propID in PropSourceID.GetPropIDList())
                    {
                        KmProjectionPropertyViewModel newPropVM = new KmProjectionPropertyViewModel(this, propID);
                        m_PropVMColl.Add(newPropVM);
                    }
                }
            }

            // Removal runs after the additions, so the collection briefly holds both the old and
            // the new rows.
            foreach (var pair in oldPropVM)
            {
                m_PropVMColl.Remove(pair.Value);
            }

            RaiseCmdsCanExecute();
        }
        /// <summary>
        /// Synchronizes the project's template nodes with the ID-to-wrapper map. A copy of the map
        /// is used, and each ID is removed from it once its node is handled, so the remaining
        /// wrappers are exactly the new ones.
        /// </summary>
        public void WriteProjectionsSetupTemplates()
        {
            // строим копию словаря (чтобы потом не добавлять одни и те же шаблоны второй раз) 
            Dictionary<McObjectId, IProjectionsSetupWrapper> projectionsSetupWrapperDict = new Dictionary<McObjectId, IProjectionsSetupWrapper>(m_ProjectionsSetupWrapperDict);

            // согласно текущему состоянию шаблонов перезаписываем в проект
            McPrjNode root = KmProject.TryGetCurrent().GetProjectNode(m_ProjectionsSetupTemplateRootNodeName);
            if (root == null)
                return;

            List<McPrjNode> childNodes = root.GetChildNodes();
            foreach (McPrjNode childNode in childNodes)
            {
                McObjectId childnodeObjId = childNode.ID;

                IProjectionsSetupWrapper wrapper;
                // A node whose ID still maps to a wrapper has its stream and name overwritten. A
                // node with no wrapper, for example after DeleteSettingsTemplate, is erased.
                // Proxies are written through GetStream like the others, so their nodes are kept
                // rather than erased.
                if (projectionsSetupWrapperDict.TryGetValue(childnodeObjId, out wrapper) && wrapper != null) // изменяем
                {
                    McStream stream = wrapper.GetStream();
                    SetProjectNodeProperty(childNode, m_NodePropertyMcStream, stream.ToString());
                    SetProjectNodeProperty(childNode, m_NodePropertyName, wrapper.DisplayName);
                }
                else // удаляем
                {
                    childNode.Erase(false);
                }
                projectionsSetupWrapperDict.Remove(childnodeObjId);
            }

            // Wrappers without a matching node each get a new child node holding their stream text
            // and display name.
            foreach (IProjectionsSetupWrapper wrapper in projectionsSetupWrapperDict.Values) // создаем
            {
                McPrjNode newChild = root.Create(m_ProjectionsSetupTemplateChildNodeName);
                McStream stream = wrapper.GetStream();
                SetProjectNodeProperty(newChild, m_NodePropertyMcStream, stream.ToString());
                SetProjectNodeProperty(newChild, m_NodePropertyName, wrapper.DisplayName);
            }
        }
        /// <summary>
        /// Rebuilds the three template structures from the project's child nodes. Each wrapper
        /// takes its node's ID, so WriteProjectionsSetupTemplates can later match wrappers back to
        /// nodes.
        /// </summary>
        private void ReadProjectionsSetupTemplate()
        {
            m_ProjectionsSetupWrapperNameToIdDict.Clear();
            m_ProjectionsSetupWrapperDict.Clear();
            m_ProjectionsSetupWrapperColl.Clear();

            McPrjNode root = KmProject.TryGetCurrent().GetProjectNode(m_ProjectionsSetupTemplateRootNodeName);
            if (root == null)
                return;

            var childNodes = root.GetChildNodes();
            if (childNodes.Count == 0)
                return;

            foreach (McPrjNode childNode in childNodes)
            {
                string strMcStream = GetProjectNodeProperty(childNode, m_NodePropertyMcStream);
                string strName = GetProjectNodeProperty(childNode, m_NodePropertyName);

                // A node with neither property is skipped and left in the project.
                if (strMcStream != null || strName != null)
                {
                    McStream readStream = mcc.McStream.FromString(strMcStream);
                    hresult readRes;
                    ProjectionsSetupTemplate templateData = ProjectionsSetupTemplate.ReadFromStream(readStream, out readRes);
                    // A stream that cannot be read at all has its node erased from the project, so
                    // it will not be tried again.
                    if (readRes == unchecked((hresult)(-2147467259))) // E_FAIL - скорее всего объект такого класса уже не существует
                    {
                        childNode.Erase(false);
                    }
                    else
                    {
                        IProjectionsSetupWrapper newWrapper = null;
                        if (readRes == unchecked((hresult)(-2147173872))) // eBadIOStreamVersion - в потоке хранятся данные более позднего класса - чтобы они не стерлись, не делаем ничего
                        {
                            // For a newer-version stream, a proxy keeps the raw stream and the
                            // stored name. It is listed, but ApplySettingsTemplate and the XML
                            // export ignore it.
                            newWrapper = new ProxyProjectionsSetup(childNode.ID, readStream, strName);
                        }
                        else
                        {
                            newWrapper = new ProjectionsSetupWrapper(childNode.ID, templateData);
                        }

                        // A clashing display name gets a numbered suffix, so the name-to-ID map
                        // never loses an entry.
                        if (m_ProjectionsSetupWrapperNameToIdDict.ContainsKey(newWrapper.DisplayName))
                        {
                            newWrapper.DisplayName = GetUniqueName(newWrapper.DisplayName);
                        }
                        m_ProjectionsSetupWrapperNameToIdDict[newWrapper.DisplayName] = newWrapper.ID;
                        m_ProjectionsSetupWrapperDict[newWrapper.ID] = newWrapper;
                        m_ProjectionsSetupWrapperColl.Add(newWrapper);
                    }
                }
            }
        }
        /// <summary>
        /// Appends " (n)" with n counting up from 1 until the name is free. For example, if "Base"
        /// and "Base (1)" are taken, the result is "Base (2)". The suffix is added to the whole
        /// name, so a clash on "Base (1)" gives "Base (1) (1)". A free name comes back unchanged.
        /// </summary>
        public string GetUniqueName(string currentName)
        {
            string newName = currentName;
            int count = 1;
            while (m_ProjectionsSetupWrapperNameToIdDict.ContainsKey(newName))
            {
                newName = currentName + $" ({count})";
                count++;
            }
            return newName;
        }
        /// <summary>
        /// Returns null when the node is null, when the property is missing or not a string, or
        /// when reading it throws.
        /// </summary>
        private string GetProjectNodeProperty(McPrjNode prjNode, string propSystemName)
        {
            try
            {
                if (prjNode != null)
                {
                    string prop = prjNode.ObjectProperties[propSystemName] as string;
                    if (prop != null)
                        return prop;
                }
            }
            catch
            { }
            return null;
        }
        /// <summary>
        /// Failures are swallowed, so a property that cannot be written leaves the node as it was
        /// without telling the caller.
        /// </summary>
        private void SetProjectNodeProperty(McPrjNode prjNode, string propSystemName, string value)
        {
            try
            {
                if (prjNode != null)
                {
                    prjNode.ObjectProperties[propSystemName] = value;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Proxies are ignored. A copy of the saved template becomes the local template, so later
        /// edits do not change the saved one. The change is then recorded as one undo state.
        /// </summary>
        public void ApplySettingsTemplate(IProjectionsSetupWrapper wrapper)
        {
            if (wrapper.IsItProxy)
                return;

            SetLocalTemplate(new ProjectionsSetupTemplate(wrapper.TemplateData), false);
            AddState();
        }
        /// <summary>
        /// Removes the wrapper from all three structures only. Its project node is erased at the
        /// next WriteProjectionsSetupTemplates, because its ID is then no longer in the map.
        /// </summary>
        public void DeleteSettingsTemplate(IProjectionsSetupWrapper wrapper)
        {
            m_ProjectionsSetupWrapperNameToIdDict.Remove(wrapper.DisplayName);
            m_ProjectionsSetupWrapperDict.Remove(wrapper.ID);
            m_ProjectionsSetupWrapperColl.Remove(wrapper);
        }
        /// <summary>
        /// Writes one template under a "Templates" root element. ReadSettingsTemplatesFromXml
        /// expects that root name. Proxies are skipped, and Save overwrites any existing file.
        /// </summary>
        public void WriteSettingsTemplateToXml(IProjectionsSetupWrapper wrapper, string path)
        {
            if (wrapper.IsItProxy)
                return;

            XmlDocument doc = new XmlDocument();
            XmlElement rootElem = doc.CreateElement(m_XmlNodeName);

            wrapper.TemplateData.write(doc, rootElem);

            doc.AppendChild(rootElem);
            doc.Save(path);
        }
        /// <summary>
        /// Stores a copy of the current local template under a fresh ID, renaming it with
        /// GetUniqueName when the name is taken. It exists only in memory until
        /// WriteProjectionsSetupTemplates runs.
        /// </summary>
        public void SaveSettingsTemplate(string name)
        {
            McObjectId currentTemplateID = McObjectId.NewID();
            ProjectionsSetupWrapper wrapper = new ProjectionsSetupWrapper(currentTemplateID, new ProjectionsSetupTemplate(m_LocalTemplate));
            wrapper.DisplayName = name;

            if (m_ProjectionsSetupWrapperNameToIdDict.ContainsKey(wrapper.DisplayName))
            {
                wrapper.DisplayName = GetUniqueName(wrapper.DisplayName);
            }
            m_ProjectionsSetupWrapperNameToIdDict[wrapper.DisplayName] = wrapper.ID;
            m_ProjectionsSetupWrapperDict[currentTemplateID] = wrapper;
            m_ProjectionsSetupWrapperColl.Add(wrapper);
        }
        /// <summary>
        /// Does nothing unless the ID is both mapped and listed.
        /// </summary>
        public void ReplaceSettingsTemplate(McObjectId objectId, string name)
        {
            if (!m_ProjectionsSetupWrapperDict.ContainsKey(objectId) || !m_ProjectionsSetupWrapperColl.Contains(m_ProjectionsSetupWrapperDict[objectId]))
                return;

            ProjectionsSetupWrapper wrapper = new ProjectionsSetupWrapper(objectId, new ProjectionsSetupTemplate(m_LocalTemplate));
            wrapper.DisplayName = name;

            // The new wrapper keeps the old ID and takes the old list position, so the combobox
            // order stays the same and the same project node is overwritten on the next write.
            int index = m_ProjectionsSetupWrapperColl.IndexOf(m_ProjectionsSetupWrapperDict[objectId]);
            m_ProjectionsSetupWrapperColl.RemoveAt(index);
            m_ProjectionsSetupWrapperColl.Insert(index, wrapper);
            m_ProjectionsSetupWrapperDict[objectId] = wrapper;
        }
        /// <summary>
        /// Writes every non-proxy template under one "Templates" root, in the map's enumeration
        /// order.
        /// </summary>
        public void WriteAllSettingsTemplatesToXml(string path)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement rootElem = doc.CreateElement(m_XmlNodeName);

            foreach (KeyValuePair<McObjectId, IProjectionsSetupWrapper> pair in m_ProjectionsSetupWrapperDict)
            {
                if (pair.Value is ProxyProjectionsSetup)
                    continue;

                pair.Value.TemplateData.write(doc, rootElem);
            }

            doc.AppendChild(rootElem);
            doc.Save(path);
        }
        /// <summary>
        /// Imports templates from a file written by the export methods.
        /// </summary>
        public hresult ReadSettingsTemplatesFromXml(string path)
        {
            hresult resResult = (hresult)0;
            Dictionary<McObjectId, IProjectionsSetupWrapper> newWrappersDict = new Dictionary<McObjectId, IProjectionsSetupWrapper>();

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no XmlResolver, external resources referenced by the file are not fetched
                // while loading.
                doc.XmlResolver = null;
                doc.Load(path);

                if (doc == null)
                    return unchecked((hresult)(-2147467259));
                XmlElement rootElem = doc.DocumentElement;

                if (rootElem == null || rootElem.Name != m_XmlNodeName)
                    return unchecked((hresult)(-2147467259));
                // Every child is parsed into a temporary map first. An exception anywhere returns
                // E_FAIL before anything is merged, so an import is all or nothing.
                foreach (XmlElement element in rootElem.ChildNodes)
                {
                    McObjectId objId = McObjectId.NewID();

                    hresult res;
                    ProjectionsSetupTemplate templateData = ProjectionsSetupTemplate.ReadFromXml(element, out res);
                    IProjectionsSetupWrapper newWrapper = null;
                    // Elements from a newer version are skipped, but the result keeps that code.
                    // The caller can warn while the other templates are still imported.
                    if (res == unchecked((hresult)(-2147173872))) // eBadIOStreamVersion - данные более позднего класса - запоминаем результат, чтобы выдать предупреждение
                    {
                        resResult = res;
                    }
                    else
                    {
                        newWrapper = new ProjectionsSetupWrapper(objId, templateData);
                        newWrappersDict[objId] = newWrapper;
                    }
                }
            }
            catch
            {
                return unchecked((hresult)(-2147467259));
            }

            // Each imported template gets a fresh ID and, if needed, a deduplicated name before it
            // joins the three structures.
            foreach (KeyValuePair<McObjectId, IProjectionsSetupWrapper> pair in newWrappersDict)
            {
                if (m_ProjectionsSetupWrapperNameToIdDict.ContainsKey(pair.Value.DisplayName))
                {
                    pair.Value.DisplayName = GetUniqueName(pair.Value.DisplayName);
                }
                m_ProjectionsSetupWrapperNameToIdDict[pair.Value.DisplayName] = pair.Key;
                m_ProjectionsSetupWrapperDict[pair.Key] = pair.Value;
                m_ProjectionsSetupWrapperColl.Add(pair.Value);
            }

            return resResult;
        }
        /// <summary>
        /// Получить коллекцию элементов RfElementType для дальнейшей передачи в SpecTypeSettings
        /// </summary>
        private List<RfElementType> m_ElTypeColl = new List<RfElementType>();
        /// <summary>
        /// Looks up the two reference element types by name in the current project. Their order
        /// here is the order handed to the template and the projection view models.
        /// </summary>
        private List<RfElementType> GetElementTypeColl()
        {
            List<RfElementType> newRes = new List<RfElementType>();
            KmProject pr = KmProject.GetCurrent();

            newRes.Add(pr.GetRfElement("PartKM"));
            newRes.Add(pr.GetRfElement("Part"));

            return newRes;
        }
        /// <summary>
        /// Builds a template with one ProjectionSettings per direction, all using the same text
        /// style. GOST2_304 is used when the style list contains it, otherwise the first style. If
        /// the list is null, the style name stays empty.
        /// </summary>
        private ProjectionsSetupTemplate GetDefaultProjectionSetupTemplate(string displayName)
        {
            ProjectionsSetupTemplate newTemplate = new ProjectionsSetupTemplate(displayName);

            string strStyleName = string.Empty;
            List<string> lstStyleNames = mcc.DatabaseServices.McObjectManager.CurrentStyle.GetTextStyles();
            if (lstStyleNames != null)
            {
                strStyleName = lstStyleNames.Contains(Strings.GOST2_304) ? lstStyleNames.ElementAt(lstStyleNames.IndexOf(Strings.GOST2_304)) : lstStyleNames.First();
            }


            newTemplate.AddProjectionSettings(new ProjectionSettings(ViewDirection.Front, strStyleName));
            newTemplate.AddProjectionSettings(new ProjectionSettings(ViewDirection.Left, strStyleName));
            newTemplate.AddProjectionSettings(new ProjectionSettings(ViewDirection.Top, strStyleName));
            newTemplate.AddProjectionSettings(new ProjectionSettings(ViewDirection.Rear, strStyleName));
            newTemplate.AddProjectionSettings(new ProjectionSettings(ViewDirection.Right, strStyleName));
            newTemplate.AddProjectionSettings(new ProjectionSettings(ViewDirection.LeftTop, strStyleName));
            newTemplate.AddProjectionSettings(new ProjectionSettings(ViewDirection.LeftFront, strStyleName));
            newTemplate.AddProjectionSettings(new ProjectionSettings(ViewDirection.RightBack, strStyleName));
            newTemplate.AddProjectionSettings(new ProjectionSettings(ViewDirection.RightTop, strStyleName));

            return newTemplate;
        }

        /// <summary>
        /// Обновить заголовок грида свойств выделенного узла
        /// </summary>
        private void Update_PropHeader()
        {
            // The header is the label alone when nothing is selected, and the label plus the
            // node's DisplayName otherwise.
            string newVal = string.Empty;
            if (SelectedNode == null)
            {
                newVal = "Свойства:";
            }
            else
            {
                newVal = "Свойства: " + SelectedNode.DisplayName;
            }

            PropHeader = newVal;
        }

        /// <summary>
        /// Hides null items, items of other types and unavailable projections.
        /// </summary>
        private bool ProjectionsCollectionFilter(object collectionItem)
        {
            if (collectionItem == null)
                return false;

            ProjectionParamsViewModel projParamsVM = collectionItem as ProjectionParamsViewModel;
            if (projParamsVM == null)
                return false;

            if (!projParamsVM.IsAvailable)
                return false;

            return true;
        }

        /// <summary>
        /// Задать масштаб, с которым будут созданы виды на чертеже
        /// </summary>
        private void SetScale(string strNewScale)
        {
            // Parses the text into a number, then stores the style's canonical name for it.
            // Spelling variants of the same scale therefore end up as one list entry. Empty or
            // unparsable text returns early, and exceptions are swallowed.
            try
            {
                if (string.IsNullOrEmpty(strNewScale))
                    return;

                double nScale;
                if (!KmViewInstance.sTryGetScaleFromString(strNewScale, out nScale))
                    return;

                string strConvertedScale = McObjectManager.CurrentStyle.ScaleToName(nScale);
                if (LocalTemplate != null)
                    LocalTemplate.Scale = strConvertedScale;

                if (!m_ScalesCollection.Contains(strConvertedScale))
                    m_ScalesCollection.Add(strConvertedScale);
            }
            catch
            { }

            // The notification sits outside the try, so it is raised even for rejected input. The
            // combobox then re-reads the template and shows the previous valid scale.
            NotifyPropertyChanged(() => SelectedScale);
        }
    }
}
