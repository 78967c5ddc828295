using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using System.Linq;
using System.Runtime.CompilerServices;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Projects;
using Pelvira.Wpf.Controls;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

using McKM.Resources;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// View model диалогов проекционных видов КМ
    /// </summary>
    public class KmProjectionView_DialogViewModel : ViewModelBase, IDisposable, IPropertyVMSupport
    {
        private const string m_ProjectionDialogRootName = "projectionDialogRoot";
        private const string m_ExpanderStatePropertyName = "expanderState";
        private const string m_SelectedNodePropertyName = "selectedNode";
        private const string HELP_ID = "MCS_HELP_PROJECTION_VIEW_DIALOG";

        // общие данные по настройкам проекционного вида
        private ProjectionSettings m_ProjSettings;

        // стэйт менеджер
        private StateManager m_StateManager = new StateManager();
        private string m_strStatesCount = string.Empty;

        // команды верхнего тулбара (undo, redo)
        protected List<ICommand> m_TopToolbarCommands = new List<ICommand>();

        // команды нижнего тулбара (help)
        protected List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();

        // выбранный узел в дереве объектов диалога проекционных видов
        private TreeNodeBase m_SelectedNode;

        // проекционный вид, для которого вызван диалог
        private KmViewInstance m_ViewInstance;

        // объекты, базово добавленные в проекционный вид (без фильтрации)
        private HashSet<McObjectId> m_SrcObjIDSet = new HashSet<McObjectId>();

        // специальное представление (CollectionView) для коллекции ObjectTypeViewModel
        private readonly ListCollectionView m_ObjTypesCollView;

        // карта по типам объектов приложения КМ добавленных в проекционный вид
        private Dictionary<SpecTypeID, ObjectTypeViewModel> m_TypeIDToViewModelDict = new Dictionary<SpecTypeID, ObjectTypeViewModel>();

        // объекты в диалоге проекционных видов сгруппированные по типу объектов КМ
        private ObservableCollection<ObjectTypeViewModel> m_ObjTypesColl = new ObservableCollection<ObjectTypeViewModel>();

        // специальное представление (CollectionView) для коллекции свойств KmProjectionPropertyViewModel
        private readonly ListCollectionView m_PropVMCollView;

        // описание свойств проекционного вида
        private ObservableCollection<KmProjectionPropertyViewModel> m_PropVMColl = new ObservableCollection<KmProjectionPropertyViewModel>();

        // источник для свойств из панели свойств диалога проекционных видов
        private PropertySourceID m_PropSourceID;

        // признак - необходимо ли произвести сортировку свойств по группам
        private bool m_GroupParameters = true;

        // заголовок свойств проекционного вида
        private string m_PropHeader = string.Empty;

        // стандартные вооружения для управления подсветкой объектов
        private KmHighlightHelper m_HighlightHelper = new KmHighlightHelper();

        // признак - не найдены объекты в проекционном виде (например стоит фильтр по типу objkind)
        private bool m_bNoObjectsForProjView = false;

        public KmProjectionView_DialogViewModel(KmViewInstance viewInstance)
        {
            // формируем команды UNDO/REDO
            m_TopToolbarCommands.Add(new KmProjectionViewUndoCommand());
            m_TopToolbarCommands.Add(new KmProjectionViewRedoCommand());
            // формируем нижнюю тулбарную панель команд
            m_LeftBottomToolbar_Commands.Add(new HelpCommand(HELP_ID));

            // формируем CollectionView для ObjectTypeViewModel
            m_ObjTypesCollView = CollectionViewSource.GetDefaultView(m_ObjTypesColl) as ListCollectionView;
            // Type groups are sorted by the plural group name first and then by the type name.
            // This puts types of one category next to each other.
            if (m_ObjTypesCollView != null)
            {
                m_ObjTypesCollView.SortDescriptions.Add(new SortDescription(nameof(ObjectTypeViewModel.ParentDisplayName), ListSortDirection.Ascending));
                m_ObjTypesCollView.SortDescriptions.Add(new SortDescription(nameof(ObjectTypeViewModel.DisplayName), ListSortDirection.Ascending));
            }

            // получаем проекционный вид, для которого открываем диалог
            m_ViewInstance = viewInstance;
            m_ProjSettings = m_ViewInstance.GetProjSettings();

            // формируем CollectionView для KmProjectionPropertyViewModel
            m_PropVMCollView = CollectionViewSource.GetDefaultView(m_PropVMColl) as ListCollectionView;
            if (m_PropVMCollView != null)
            {
                if (m_GroupParameters)
                    m_PropVMCollView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(KmProjectionPropertyViewModel.GroupName)));
                // Properties are sorted by group name, so that each group is shown as one
                // contiguous block.
                m_PropVMCollView.SortDescriptions.Add(new SortDescription(nameof(KmProjectionPropertyViewModel.GroupName), ListSortDirection.Ascending));
            }
            StateManager.StateChanged += OnStateChanged;

            // загружаем свойства проекционного вида
            Update_PropSourceID(false);
            Update_PropHeader();
            // заполняем данные объектов из проекционного вида
            ReadObjectsFromProjView();

            // читаем состояние дерева из проекта сохраненное в прошлых сеансах
            ReadStateFromProject();

            // добавляем 1 стейт как начальное состояние проекционного вида при первом открытии
            // (нужно, например для первого удаления из проекционного вида)
            AddState();
        }

        /// <summary>
        /// Ключ помощи для вызова в тулбарном объекте
        /// </summary>
        public string HelpID => HELP_ID;

        #region Тулбар
        /// <summary>
        /// Настройки проекционного вида, открытого в диалоге
        /// </summary>
        public ProjectionSettings ProjSettings => m_ProjSettings;
        /// <summary>
        /// Стейт менеджер для undo/redo операций
        /// </summary>
        public StateManager StateManager => m_StateManager;

        /// <summary>
        /// Выбранный объект в дереве диалога проекционных видов
        /// </summary>
        public TreeNodeBase SelectedNode
        {
            get { return m_SelectedNode; }
            set { SetSelectedNode(value, true); }
        }
        /// <summary>
        /// Отображать свойства объекта
        /// Если ничего не выбрано в левом дереве
        /// то отображаем свойства проекционного вида
        /// </summary>
        public bool DisplayProjectionProperties
        {
            get
            {
                // A null selection means the panel shows the properties of the whole projection
                // view.
                return (SelectedNode == null);
            }
            set
            {
                // Setting false has no effect. Only setting true clears the selection.
                if (value && (SelectedNode != null))
                    SelectedNode = null;
                NotifyPropertyChanged(() => DisplayProjectionProperties);
            }
        }
        /// <summary>
        /// Отображаемое значение кол-ва стейтов (вперед/назад)
        /// </summary>
        public string StatesCount
        {
            get { return m_strStatesCount; }
            private set
            {
                m_strStatesCount = value;
                NotifyPropertyChanged(() => StatesCount);
            }
        }
        /// <summary>
        /// Команды верхнего тулбара
        /// </summary>
        public IEnumerable<ICommand> TopToolbarCommands
        {
            get { return m_TopToolbarCommands; }
        }
        /// <summary>
        /// Команды левого тулбара
        /// </summary>
        public IEnumerable<ICommand> LeftBottomToolbar_Commands
        {
            get { return m_LeftBottomToolbar_Commands; }
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Вид для которого открыт диалог проекционных видов
        /// </summary>
        public KmViewInstance ViewInstance => m_ViewInstance;
        /// <summary>
        /// 3d вид в диалоге проекционных видов
        /// </summary>
        public Km3dViewCube ViewCube => null;
        /// <summary>
        /// Специальное представление (CollectionView) для коллекции ObjectTypeViewModel
        /// </summary>
        public ListCollectionView ObjTypesCollView => m_ObjTypesCollView;
        /// <summary>
        /// Коллекция свойств KmProjectionPropertyViewModel
        /// </summary>
        public ObservableCollection<KmProjectionPropertyViewModel> PropVMColl => m_PropVMColl;
        /// <summary>
        /// Специальное представление (CollectionView) для коллекции m_PropVMColl
        /// </summary>
        public ListCollectionView PropVMCollView => m_PropVMCollView;
        /// <summary>
        /// Источник для свойств из панели свойств диалога проекционных видов
        /// </summary>
        private PropertySourceID PropSourceID
        {
            get { return m_PropSourceID; }
            set { SetPropSourceID(value, true); }
        }
        /// <summary>
        /// Заголовок свойств проекционного вида
        /// </summary>
        public string PropHeader
        {
            get { return m_PropHeader; }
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
        /// Признак - не найдены объекты в проекционном виде (например стоит фильтр по типу objkind)
        /// </summary>
        public bool NoObjectsForProjView
        {
            get { return m_bNoObjectsForProjView; }
            private set
            {
                if (value != m_bNoObjectsForProjView)
                {
                    m_bNoObjectsForProjView = value;
                    NotifyPropertyChanged(() => NoObjectsForProjView);
                }
            }
        }
        /// <summary>
        /// Стандартные вооружения для управления подсветкой объектов
        /// </summary>
        public KmHighlightHelper HighlightHelper => m_HighlightHelper;
        #endregion

        #region Общие методы

        // событие на изменение "включения" объектов, входящих в проекционный вид, из диалога проекционных видов
        public event EventHandler OnProjViewIncludedObjectsChanged;
        // счетчик-ревизия "включения" объектов, входящих в проекционный вид, в диалоге проекционных видов
        private long m_iObjsIncludedStateRev = 0;
        public long ObjsIncludedStateRev => m_iObjsIncludedStateRev;

        // метод записи состояния стейт менеджера в проект
        public void WriteStateToProject()
        {
            try
            {
                // получение корневого узла свойств
                McPrjNode rootNode = KmProject.TryGetCurrent().GetProjectNode(m_ProjectionDialogRootName);
                if (rootNode == null)
                    return;
                // записываем параметры стейтов в т.ч. и для разных проекционных видов
                // получение текущего узла свойств для данного проекционного вида
                McStream streamPrjViewID = new McStream();
                streamPrjViewID.PutId(m_ViewInstance.ID);
                string strHex = streamPrjViewID.ToString();
                McPrjNode currPrjNode = rootNode.GetOrCreateChild(strHex);
                if (currPrjNode == null)
                    return;

                // записываем параметры свертывания и развертывания объектов проекционного вида
                McStream stream = new McStream();
                // The expander property has this layout: an int count, then for each type a
                // SpecTypeID followed by a bool IsExpanded. If a type id fails to write, the
                // method returns before the expander property is stored, so the previously saved
                // value stays.
                stream.PutInt(m_TypeIDToViewModelDict.Count);
                foreach (var pair in m_TypeIDToViewModelDict)
                {
                    if (!pair.Key.write(stream).IsSuccess())
                        return;
                    stream.PutBool(pair.Value.IsExpanded);
                }
                SetProjectNodeProperty(currPrjNode, m_ExpanderStatePropertyName, stream.ToString());

                // записываем параметры выбранного объекта в дереве описаний проекционного вида
                stream = new McStream();
                // The selected-node property uses the same layout as the undo snapshot after the
                // settings: a SpecTypeID (empty when nothing is selected) and then an object id
                // (Null for a type node).
                if (!(m_SelectedNode == null ? new SpecTypeID(string.Empty, string.Empty) : m_SelectedNode.TypeID).write(stream).IsSuccess())
                    return;
                McObjectId objID = McObjectId.Null;
                ObjectViewModel objVM = m_SelectedNode as ObjectViewModel;
                if (objVM != null)
                    objID = objVM.PrjObjID;
                stream.PutId(objID);
                SetProjectNodeProperty(currPrjNode, m_SelectedNodePropertyName, stream.ToString());
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex.Message);
            }
        }
        // метод чтения состояния стейт менеджера из проекта
        public void ReadStateFromProject()
        {
            try
            {
                // получение корневого узла свойств
                McPrjNode rootNode = KmProject.TryGetCurrent().GetProjectNode(m_ProjectionDialogRootName);
                if (rootNode == null)
                    return;
                // получение узла свойств для данного проекционного вида
                McStream streamPrjViewID = new McStream();
                streamPrjViewID.PutId(m_ViewInstance.ID);
                string strHex = streamPrjViewID.ToString();
                McPrjNode currPrjNode = rootNode.GetChildNode(strHex);
                if (currPrjNode == null)
                    return;

                // читаем параметры свертывания и развертывания объектов проекционного вида
                McStream stream = McStream.FromString(GetProjectNodeProperty(currPrjNode, m_ExpanderStatePropertyName));
                // Any malformed or short data ends the restore at that point. The expander flags
                // applied so far stay, and the selection is not restored.
                int iCount = 0;
                if (!stream.GetInt(out iCount))
                    return;
                for (int i = 0; i < iCount; i++)
                {
                    SpecTypeID typeID = new SpecTypeID(string.Empty, string.Empty);
                    if (!typeID.read(stream).IsSuccess())
                        return;
                    bool bExpanded;
                    if (!stream.GetBool(out bExpanded))
                        return;
                    ObjectTypeViewModel objTypeVM;
                    // Types that are saved but no longer in the view are still consumed from the
                    // stream, which keeps the following records aligned. They are simply not
                    // applied.
                    if (m_TypeIDToViewModelDict.TryGetValue(typeID, out objTypeVM))
                        objTypeVM.IsExpanded = bExpanded;
                }

                // читаем параметры выбранного объекта в дереве описаний проекционного вида
                stream = McStream.FromString(GetProjectNodeProperty(currPrjNode, m_SelectedNodePropertyName));
                SpecTypeID typeID2 = new SpecTypeID(string.Empty, string.Empty);
                if (!typeID2.read(stream).IsSuccess())
                    return;
                McObjectId objID = McObjectId.Null;
                if (!stream.GetId(ref objID))
                    return;
                ObjectTypeViewModel objType;
                if (m_TypeIDToViewModelDict.TryGetValue(typeID2, out objType))
                {
                    if (objID != McObjectId.Null)
                    {
                        TreeNodeBase objVM;
                        if (objType.IdToTreeNodeDict.TryGetValue(objID, out objVM))
                        {
                            // bCallUpdate false: the property list is built later, on the first
                            // state change. The header and source id are still updated.
                            SetSelectedNode(objVM, false);
                        }
                    }
                    else
                    {
                        SetSelectedNode(objType, false);
                    }
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex.Message);
            }
        }
        // чтение свойства проектного узла
        private string GetProjectNodeProperty(McPrjNode prjNode, string propSystemName)
        {
            try
            {
                if (prjNode != null)
                {
                    string propVal = prjNode.ObjectProperties[propSystemName] as string;
                    if (propVal != null)
                        return propVal;
                }
            }
            catch { }
            return null;
        }
        // установка свойства проектного узла
        private void SetProjectNodeProperty(McPrjNode prjNode, string propSystemName, string value)
        {
            try
            {
                if (prjNode != null)
                    prjNode.ObjectProperties[propSystemName] = value;
            }
            catch { }
        }

        // очистка переопределения свойства типа-объекта проекционного вида
        public void ClearPropertyOverride(KmProjectionPropertyViewModel propertyVM)
        {
            ObjectViewModel objVM = SelectedNode as ObjectViewModel;
            if (ProjSettings == null)
                return;
            SpecTypeSettings typeSettings;
            if (!ProjSettings.SpecTypeSettingsDict.TryGetValue(objVM.TypeID, out typeSettings))
                return;
            typeSettings.ClearObjectPropertyOverride(propertyVM.PropID, objVM.PrjObjID);
            AddState();
        }
        // очистка переопределения всех свойств объекта проекционного вида
        public void ClearPropertiesOverride(ObjectViewModel objVM)
        {
            if (ProjSettings == null)
                return;
            SpecTypeSettings typeSettings;
            if (!ProjSettings.SpecTypeSettingsDict.TryGetValue(objVM.TypeID, out typeSettings))
                return;
            typeSettings.ClearPropertiesOverride(objVM.PrjObjID);
            AddState();
        }

        // метод выбора узла в левом дереве
        private void SetSelectedNode(TreeNodeBase newSelectedNode, bool bCallUpdate)
        {
            // назначаем новый выбранный объект
            if (m_SelectedNode != newSelectedNode)
            {
                if (m_SelectedNode != null)
                    m_SelectedNode.IsSelected = false;
                m_SelectedNode = newSelectedNode;
                if (m_SelectedNode != null)
                    m_SelectedNode.IsSelected = true;
                // обновляем свойства выбранного объекта
                Update_PropSourceID(bCallUpdate);
                Update_PropHeader();
                // выбор в дереве вида визуализации параметров
                NotifyPropertyChanged(() => DisplayProjectionProperties);
            }
        }
        private void SetPropSourceID(PropertySourceID newVal, bool bCallUpdate)
        {
            // Equal sources skip the rebuild, so reselecting an equivalent source keeps the
            // existing property view models.
            if (newVal == m_PropSourceID)
                return;
            m_PropSourceID = newVal;
            if (bCallUpdate)
                Update_PropVMCollection();
        }
        private void Update_TreeNodePropertiesOverriden()
        {
            if (ProjSettings != null)
            {
                foreach (var typeObjVM in m_TypeIDToViewModelDict.Values)
                {
                    SpecTypeSettings typeSettings;
                    if (ProjSettings.SpecTypeSettingsDict.TryGetValue(typeObjVM.TypeID, out typeSettings))
                    {
                        foreach (var treeNodeVM in typeObjVM.IdToTreeNodeDict.Values)
                        {
                            ((ObjectViewModel)treeNodeVM).UpdateIsOverriden(typeSettings);
                        }
                    }
                }
            }
        }
        // обновляем источник свойств из панели свойств, исходя из текущей выбранной вкладки и объектов в этой вкладке
        private void Update_PropSourceID(bool bCallUpdate = true)
        {
            PropertySourceID prSrcID = null;

            // формируем дескриптор источника свойств
            ProjectionSourceID projID = new ProjectionSourceID(ProjSettings.ViewDirection);
            // в 3D
            if (m_SelectedNode != null)
            {
                // описание категории объектов по типу КМ
                SpecTypeID specTypeID = m_SelectedNode.TypeID;
                // конкретные объекты
                ObjectViewModel objData = m_SelectedNode as ObjectViewModel;
                if (objData != null)
                    prSrcID = new SpecTypeSourceID(projID, specTypeID, objData.PrjObjID);
                else
                    prSrcID = new SpecTypeSourceID(projID, specTypeID);
            }
            else
            {
                prSrcID = projID; // выбран "проекционный вид" в целом - берем настройки общие для всего вида
            }
            // задаем обновленный источник свойств
            SetPropSourceID(prSrcID, bCallUpdate);
        }
        // обновление заголовка таблицы свойств
        private void Update_PropHeader()
        {
            string strPropHeader = string.Empty;
            if (SelectedNode == null)
                strPropHeader = "Свойства: проекционный вид";
            else
                strPropHeader = "Свойства: " + SelectedNode.DisplayName;
            PropHeader = strPropHeader;
        }
        // достраиваем список отображаемых свойств по выбранному источнику m_PropSourceID
        private void Update_PropVMCollection()
        {
            // набор достающихся свойств, сохраняем их, чтобы впоследствии удалить уже не нужные (в случае переключения вкладок)
            var notYetGettingProp = new Dictionary<PropertyID, KmProjectionPropertyViewModel>();
            foreach (var propVM in m_PropVMColl)
            {
                notYetGettingProp.Add(propVM.PropID, propVM);
            }

            // если свойства такого источника есть, то значит что вкладка переключилась, и просто обновляем
            if (m_PropVMColl.Count > 0 && PropSourceID.Equals(m_PropVMColl.First().PropID.PropSourceID))
            {
                foreach (KmProjectionPropertyViewModel propVM in m_PropVMColl)
                {
                    propVM.Update();
                    notYetGettingProp.Remove(propVM.PropID);
                }
            }
            else // достраиваем только новые свойства
            {
                foreach (PropertyID propID in PropSourceID.GetPropIDList())
                {
                    KmProjectionPropertyViewModel currPropVM = new KmProjectionPropertyViewModel(this, propID);
                    m_PropVMColl.Add(currPropVM);
                }
            }
            foreach (var notGettProp in notYetGettingProp)
            {
                m_PropVMColl.Remove(notGettProp.Value);
            }

            // устанавливаем необходимиость группировки параметров
            m_GroupParameters = (PropSourceID.PropertySource == PropertySourceID.ePropertySource.Projection);
            RaiseCmdsCanExecute();
        }

        // обработка события переключения состояний стейт-менеджера undo/redo
        private void OnStateChanged(object sender, EventArgs e)
        {
            // The snapshot is read from its start, so its fields must be consumed in exactly the
            // order write() put them: projection settings, then the selected SpecTypeID, then the
            // selected object id.
            McStream iCurrState = m_StateManager.CurrentState;
            iCurrState.SeekStart();
            // If any field fails to read, the panels are left as they were. The counter below is
            // refreshed anyway.
            if (read(iCurrState).IsSuccess())
            {
                Update_PropVMCollection();
                // обновляем подсветку объектов в дереве, входящих в проекционный вид
                Update_TreeNodePropertiesOverriden();
                // событие о том, что состояние таких-то объектов включено/выключено в проекционный вид
                UpdateProjViewIncludedObjects();

                // обновляем состояние объектов в основном пространстве
                UpdateProjViewObjData();
            }
            // формируем строку кол-ва стейтов
            StatesCount = $"{m_StateManager.CurrentStateIndex + 1}/{m_StateManager.TotalStatesCount}";
        }
        // добавление состояния стейт менеджера для параметров (undo/redo)
        // Здесь добавляем параметры, по которым можно восстановить изменения в компонентах проекционного вида:
        // настройки проекционного вида и выбранный объект в дереве
        public void AddState()
        {
            McStream outStream = new McStream();
            if (write(outStream).IsSuccess())
                m_StateManager.AddState(outStream);
        }
        /// <summary>
        /// This layout is the undo/redo snapshot format, and read() mirrors it field for field.
        /// Adding or reordering a field here requires the same change in read(). The settings are
        /// written first, so a failure there returns before any selection data is written.
        /// </summary>
        private hresult write(McStream stream)
        {
            hresult hr = ProjSettings.write(stream, true);
            if (!hr.IsSuccess())
                return hr;

            // добавляем описания выбранного объекта в дереве
            hr = (m_SelectedNode == null ? new SpecTypeID(string.Empty, string.Empty) : m_SelectedNode.TypeID).write(stream);
            if (!hr.IsSuccess())
                return hr;
            McObjectId objID = McObjectId.Null;
            ObjectViewModel objVM = m_SelectedNode as ObjectViewModel;
            if (objVM != null)
                objID = objVM.PrjObjID;
            // McObjectId.Null marks a type node rather than an object node. On reading, a Null id
            // selects the type node itself.
            stream.PutId(objID);

            return hresult.s_Ok;
        }
        /// <summary>
        /// Selection is restored with bCallUpdate false, so the property list is not rebuilt here.
        /// OnStateChanged rebuilds it once after the whole snapshot is applied.
        /// </summary>
        private hresult read(McStream stream)
        {
            hresult hr = ProjSettings.read(stream);
            if (!hr.IsSuccess())
                return hr;

            // загружаем выбранный объект в дереве проекционного вида
            SpecTypeID typeID = new SpecTypeID(string.Empty, string.Empty);
            hr = typeID.read(stream);
            if (!hr.IsSuccess())
                return hr;
            McObjectId objID = McObjectId.Null;
            if (!stream.GetId(ref objID))
                return hresult.e_Fail;
            ObjectTypeViewModel objType;
            if (m_TypeIDToViewModelDict.TryGetValue(typeID, out objType))
            {
                if (objID != McObjectId.Null)
                {
                    TreeNodeBase objVM;
                    // If the stored object is no longer in the type's map, the previous selection
                    // stays as it is. It is not reset to the type node.
                    if (objType.IdToTreeNodeDict.TryGetValue(objID, out objVM))
                    {
                        SetSelectedNode(objVM, false);
                    }
                }
                else
                {
                    SetSelectedNode(objType, false);
                }
            }
            else
            {
                // The type is not present in the tree (including the empty id written for "nothing
                // selected"), so the selection is cleared and the panel shows the properties of
                // the whole view.
                SetSelectedNode(null, false);
            }
            return hr;
        }

        private void RaiseCmdsCanExecute()
        {
            if (m_TopToolbarCommands != null)
            {
                foreach (ICommand cmdIt in m_TopToolbarCommands)
                {
                    if (cmdIt != null)
                    {
                        CommandItem cmd = cmdIt as CommandItem;
                        if (cmd != null)
                            cmd.RaiseCanExecuteChanged();
                    }
                }
            }
        }
        #endregion

        #region Подсветка
        public void ClearHighlight() => m_HighlightHelper.ClearHighlightObjects();
        #endregion

        #region Объекты проекционного вида
        // метод обновления состояния объекта в модели и на виде по завершению диалога управления проекционным видом
        private void UpdateProjViewObjData()
        {
            // Only clones that are bolted connections are touched. Their hole display is
            // synchronized with the setting for the source object's type.
            if (ProjSettings == null)
                return;
            // обработка объектов-соединений
            foreach (var srcObjID in m_SrcObjIDSet)
            {
                McObjectId prjObjID = m_ViewInstance.GetCloneObjIDBySrcObj(srcObjID);
                KmBoltedConnectionInstance prjObj = McObjectManager.GetObject(prjObjID) as KmBoltedConnectionInstance;
                if (prjObj != null)
                {
                    IKmGenericObjInst srcObj = McObjectManager.GetObject(srcObjID) as IKmGenericObjInst;
                    if (srcObj != null)
                    {
                        IKmGenericMetaObj metaObj = null;
                        if (srcObj.KmO != null)
                            metaObj = srcObj.KmO.MetaObj;
                        if (metaObj != null)
                        {
                            SpecTypeID typeID = new SpecTypeID(metaObj.BaseTypeID, metaObj.ObjectTypeID);
                            SpecTypeSettings typeSettings;
                            if (ProjSettings.SpecTypeSettingsDict.TryGetValue(typeID, out typeSettings))
                            {
                                bool bCurValue;
                                bool bIsOverriden;
                                bCurValue = typeSettings.GetShowHoles(srcObjID, out bIsOverriden);

                                // если необходимое состояние и текущее не совпали
                                if (bCurValue != prjObj.EnableHoles)
                                {
                                    prjObj.EnableHoles = bCurValue;
                                    McObjectManager.UpdateAll();
                                }
                            }
                        }
                    }
                }
            }
        }
        // заполнение m_SrcObjIDSet, m_TypeIDToViewModelDict, m_ObjTypesColl
        private void ReadObjectsFromProjView()
        {
            m_SrcObjIDSet.Clear();
            m_TypeIDToViewModelDict.Clear();
            m_ObjTypesColl.Clear();
            try
            {
                if (m_ViewInstance == null)
                    return;
                HashSet<McObjectId> objsInProjView = m_ViewInstance.GetAllObjsInProjView();
                if (objsInProjView != null)
                {
                    // An empty or null result leaves the set empty, and the grouping loop below
                    // then does nothing.
                    if (objsInProjView.Count > 0)
                        m_SrcObjIDSet = objsInProjView.ToHashSet();
                }
                // заполняем байндинги
                Dictionary<SpecTypeID, List<GenericObjInstData>> typeIDMap2GenericObject = new Dictionary<SpecTypeID, List<GenericObjInstData>>();
                foreach (McObjectId srcObjID in m_SrcObjIDSet)
                {
                    GenericObjInstData objInstData = GetGenericObjInstData(m_ViewInstance, srcObjID);
                    // Objects without KM metadata produce null and are left out of the tree.
                    if (objInstData != null && objInstData.TypeID != null)
                    {
                        if (!typeIDMap2GenericObject.ContainsKey(objInstData.TypeID) || typeIDMap2GenericObject[objInstData.TypeID] == null)
                            typeIDMap2GenericObject[objInstData.TypeID] = new List<GenericObjInstData>();
                        typeIDMap2GenericObject[objInstData.TypeID].Add(objInstData);
                    }
                }
                foreach (SpecTypeID typeID in typeIDMap2GenericObject.Keys)
                {
                    if (typeID != null && typeIDMap2GenericObject[typeID] != null)
                    {
                        // сортируем объекты по номеру позиции
                        typeIDMap2GenericObject[typeID].Sort((x, y) => {
                            return AlphanumComparatorFast.Compare(x.PartPosition, y.PartPosition);
                        });

                        // формируем начальное представления данных
                        foreach (GenericObjInstData objInstData in typeIDMap2GenericObject[typeID])
                        {
                            if (objInstData != null)
                                AddObjectFromProjView(objInstData);
                        }
                    }
                }
            }
            catch { }
            finally
            {
                // The empty-view flag depends only on whether any type node was created, not on
                // how many source objects were found.
                NoObjectsForProjView = m_ObjTypesColl.Count == 0;

                UpdateProjViewIncludedObjects();

                // формируем визуальные отсечки
                foreach (ObjectTypeViewModel objTypeVM in m_ObjTypesColl)
                {
                    if (objTypeVM != null)
                    {
                        IPathLinesUtils.BuildPathLines(objTypeVM);
                        objTypeVM.UpdateChildrenVisibility();
                    }
                }
            }
        }
        // добавить объект в представления
        private bool AddObjectFromProjView(GenericObjInstData objInstData)
        {
            if (objInstData == null)
                return false;
            // объект недостроен - у него нет описания которое пишет плагин КМ
            if (objInstData.TypeID == null)
                return false;

            // проверяем, есть ли такой тип в сборке
            ObjectTypeViewModel objTypeVM = null;
            if (m_TypeIDToViewModelDict.ContainsKey(objInstData.TypeID))
                objTypeVM = m_TypeIDToViewModelDict[objInstData.TypeID];
            // добавляем тип КМ если его еще нет
            if (objTypeVM == null)
            {
                objTypeVM = new ObjectTypeViewModel(this, objInstData.TypeID, objInstData.LocalizedPluralParentType, objInstData.LocalizedPluralObjType);
                m_TypeIDToViewModelDict[objInstData.TypeID] = objTypeVM;
                m_ObjTypesColl.Add(objTypeVM);
            }
            // если не удалось обработать
            if (objTypeVM == null)
                return false;

            // добавляем объект в это представление
            ObjectViewModel objVM = new ObjectViewModel(this, objTypeVM, objInstData, (objTypeVM.ChildNodesCollView.Count + 1));
            objTypeVM.AddChildNode(objVM);
            return true;
        }
        // получить данные по объекту
        private GenericObjInstData GetGenericObjInstData(KmViewInstance viewInst, McObjectId srcObjInstID)
        {
            if (viewInst == null)
                return null;

            // считываем тип объекта в приложении КМ
            IKmGenericObjInst srcObj = McObjectManager.GetObject(srcObjInstID) as IKmGenericObjInst;
            if (srcObj == null)
                return null;

            // считываем мета-объект КМ
            IKmGenericMetaObj metaObj = null;
            if (srcObj.KmO != null)
                metaObj = srcObj.KmO.MetaObj;
            if (metaObj == null)
                return null;

            // описание категории объектов по типу КМ
            SpecTypeID typeID = new SpecTypeID(metaObj.BaseTypeID, metaObj.ObjectTypeID);

            // инфо описание объекта
            string strMetaObjInfoName = metaObj.GetInfoName();
            string strPartPosition = metaObj.PartPosition;
            // When no subtype is found, all localized names stay empty. Such types then sort first
            // in the tree.
            string strLocalizedPluralParentType = string.Empty;
            string strLocalizedObjType = string.Empty;
            string strLocalizedPluralObjType = string.Empty;
            RfElementType.RfTypeData subTypeData;
            if (metaObj.TryGetSubType(out subTypeData))
            {
                if (subTypeData != null)
                {
                    // описание типа объекта (тип объекта в группе)
                    strLocalizedObjType = subTypeData.m_sLocalName;
                    // описание типа объектов (множественное число)
                    strLocalizedPluralObjType = subTypeData.m_sPluralName;
                    if (subTypeData.Parent != null)
                    {
                        // описание группы типов объектов (категория объектов)
                        RfElementType.RfTypeData parentTypeData = subTypeData.Parent.TypeData;
                        if (parentTypeData != null)
                            strLocalizedPluralParentType = parentTypeData.m_sPluralName;
                    }
                }
            }
            // возвращаем результат
            return new GenericObjInstData(srcObjInstID, viewInst.GetCloneObjIDBySrcObj(srcObjInstID), typeID, strLocalizedPluralParentType, strLocalizedObjType, strLocalizedPluralObjType,
                strPartPosition, strMetaObjInfoName);
        }
        // событие изменения включенного/выключенного состояния объекта в проекционном виде
        private void UpdateProjViewIncludedObjects()
        {
            // Increments the revision before raising the event, so that nodes handling the event
            // see the new number and recompute.
            m_iObjsIncludedStateRev++;
            if (OnProjViewIncludedObjectsChanged != null)
                OnProjViewIncludedObjectsChanged(this, EventArgs.Empty);
        }
        // включение/выключения объекта в вид
        public void IncludeObjectInProjView(SpecTypeID typeID, McObjectId objID, bool bInclude)
        {
            try
            {
                if (ProjSettings == null)
                    return;
                SpecTypeSettings typeSettings;
                if (!ProjSettings.SpecTypeSettingsDict.TryGetValue(typeID, out typeSettings))
                    return;
                // A state is pushed only for a real change, so repeated clicks do not fill the
                // undo history.
                if (typeSettings.GetIsIncluded(objID) != bInclude)
                {
                    typeSettings.SetIsIncluded(objID, bInclude);
                    AddState();
                }
            }
            catch { }
            finally
            {
                UpdateProjViewIncludedObjects();
            }
        }
        // включение/выключения объектов одного типа в вид
        public void IncludeObjectsByTypeInProjView(SpecTypeID typeID, bool bInclude)
        {
            try
            {
                if (typeID == null)
                    return;
                if (ProjSettings == null)
                    return;
                SpecTypeSettings typeSettings;
                if (!ProjSettings.SpecTypeSettingsDict.TryGetValue(typeID, out typeSettings))
                    return;
                // Only the type-level value is compared. If some objects are overridden, a
                // type-wide set may leave them unchanged.
                bool bIsVarVal, bIsObjVal;
                typeSettings.GetIsIncluded(out bIsVarVal, out bIsObjVal);

                // изменить только если режимы отличаются
                if (bIsVarVal != bInclude)
                {
                    typeSettings.SetIsIncluded(bInclude);
                    AddState();
                }
            }
            catch { }
            finally
            {
                UpdateProjViewIncludedObjects();
            }
        }
        // проверить объект на включение в проекционный вид
        public bool IsObjectIncludedInProjView(SpecTypeID typeID, McObjectId objID)
        {
            if (ProjSettings == null)
                return false;
            SpecTypeSettings typeSettings;
            // A type without settings counts as excluded.
            if (!ProjSettings.SpecTypeSettingsDict.TryGetValue(typeID, out typeSettings))
                return false;
            return typeSettings.GetIsIncluded(objID);
        }
        #region <Описание типов>
        /// <summary>
        /// Дополнительные данные по объекту конструкции
        /// </summary>
        public class GenericObjInstData
        {
            #region Закрытые поля класса

            private SpecTypeID m_TypeID;
            private McObjectId m_srcObjID = McObjectId.Null;
            private McObjectId m_prjObjID = McObjectId.Null;
            private string m_strLocalizedPluralParentType = string.Empty;
            private string m_strLocalizedObjType = string.Empty;
            private string m_strLocalizedPluralObjType = string.Empty;
            private string m_strPartPosition = string.Empty;
            private string m_strMetaObjInfoName = string.Empty;

            #endregion

            #region Конструкторы
            public GenericObjInstData(McObjectId srcObjID, McObjectId prjObjID, SpecTypeID typeID, string strLocalizedPluralParentType, string strLocalizedObjType, string strLocalizedPluralObjType,
                string strPartPosition, string strMetaObjInfoName)
            {
                m_srcObjID = srcObjID;
                m_prjObjID = prjObjID;
                m_TypeID = typeID;
                m_strLocalizedPluralParentType = strLocalizedPluralParentType;
                m_strLocalizedObjType = strLocalizedObjType;
                m_strLocalizedPluralObjType = strLocalizedPluralObjType;
                m_strPartPosition = strPartPosition;
                m_strMetaObjInfoName = strMetaObjInfoName;
            }
            #endregion <Конструкторы>
            public McObjectId SrcObjID => m_srcObjID;
            public McObjectId PrjObjID => m_prjObjID;
            public SpecTypeID TypeID => m_TypeID;
            public string LocalizedPluralParentType => m_strLocalizedPluralParentType;
            public string LocalizedObjType => m_strLocalizedObjType;
            public string LocalizedPluralObjType => m_strLocalizedPluralObjType;
            public string PartPosition => m_strPartPosition;
            public string MetaObjInfoName => m_strMetaObjInfoName;
        }
        /// <summary>
        /// Базовый класс для разных типов узлов дерева диалога проекционных видов
        /// </summary>
        public abstract class TreeNodeBase : ViewModelBase, IPathLinesTreeNode
        {
            private KmProjectionView_DialogViewModel m_DialogVM;
            // родительский узел
            private TreeNodeBase m_ParentNode;
            // описание категории объектов по типу КМ
            private SpecTypeID m_TypeID;
            // признак - узел раскрыт
            private bool m_bIsExpanded;
            // признак - узел выбран
            private bool m_bIsSelected;
            // признак - включен ли объект в проекционный вид
            // null появляется в случае когда имеются смешанные состояния включения/выключения объектов
            private bool? m_IsIncludedInProjectionView = false;
            // ревизия объекта в проекционном виде
            private long m_iIncludedStateRev;
            // дочернии узлы
            protected ObservableCollection<TreeNodeBase> m_ChildNodesColl = new ObservableCollection<TreeNodeBase>();
            // специальное представление (CollectionView) для коллекции m_ChildNodes
            private readonly ListCollectionView m_ChildNodesCollView;
            // карта GUID объекта в модели -> объект диалога проекционных видов
            private Dictionary<McObjectId, TreeNodeBase> m_IdToTreeNodeDict = new Dictionary<McObjectId, TreeNodeBase>();

            #region IPathLinesTreeNode
            // коллекция линий отсечки отступов для дочерних элементов в дереве
            private ObservableCollection<eTreePathLine> m_TreePathLinesColl = new ObservableCollection<eTreePathLine>();
            #endregion

            public TreeNodeBase(KmProjectionView_DialogViewModel dialogVM, TreeNodeBase parentNode, SpecTypeID typeID)
            {
                m_TypeID = typeID;
                m_DialogVM = dialogVM;
                if (m_DialogVM != null)
                    m_DialogVM.OnProjViewIncludedObjectsChanged += OnProjViewIncludedObjectsChanged;

                // устанавливаем родительский по иерархии объектов узел
                m_ParentNode = parentNode;

                // формируем CollectionView для ObjectViewModel
                m_ChildNodesCollView = CollectionViewSource.GetDefaultView(m_ChildNodesColl) as ListCollectionView;
                // Children are ordered by display text. That text starts with "#n", so the order
                // follows string comparison of that text.
                if (m_ChildNodesCollView != null)
                    m_ChildNodesCollView.SortDescriptions.Add(new SortDescription(nameof(ObjectViewModel.DisplayName), ListSortDirection.Ascending));
            }

            /// <summary>
            /// Текст отображаемый в дереве
            /// </summary>
            public abstract string DisplayName { get; }
            /// <summary>
            /// Диалог проекционных видов к которому принадлежит данный узел
            /// </summary>
            protected KmProjectionView_DialogViewModel DialogVM
            {
                get { return m_DialogVM; }
            }
            /// <summary>
            /// Родительский узел данного узла
            /// </summary>
            public TreeNodeBase ParentNode
            {
                get { return m_ParentNode; }
            }
            /// <summary>
            /// Описание категории объектов по типу КМ
            /// </summary>
            public SpecTypeID TypeID => m_TypeID;
            /// <summary>
            /// Развернутое состояние узла
            /// </summary>
            public bool IsExpanded
            {
                get { return m_bIsExpanded; }
                set
                {
                    if (value != m_bIsExpanded)
                    {
                        m_bIsExpanded = value;
                        NotifyPropertyChanged(() => IsExpanded);
                    }
                }
            }
            /// <summary>
            /// Выбранное состояние
            /// </summary>
            public bool IsSelected
            {
                get { return m_bIsSelected; }
                set
                {
                    if (value != m_bIsSelected)
                    {
                        m_bIsSelected = value;
                        NotifyPropertyChanged(() => IsSelected);
                    }
                }
            }
            /// <summary>
            /// Получить состояние объектов входящих в проекционный вид
            /// </summary>
            /// <returns></returns>
            protected abstract bool? GetIsIncludedInProjectionView();
            /// <summary>
            /// Признак - объект включен в проекционный вид (учитывает только 1-й уровень - параметры объекта)
            /// </summary>
            public bool? IsIncludedInProjectionView
            {
                // Reading this property may recompute the value and raise PropertyChanged for it
                // when the dialog revision has advanced.
                get 
                {
                    // обновляем IsIncludedInProjectionView на основе глобального состояния включения/выключения объектов
                    UpdateIsIncludedInProjectionView();
                    return m_IsIncludedInProjectionView;
                }
                set
                {
                    SetIsIncludedInProjectionView(eDirection.eObject, value);
                }
            }
            // обновление признака включения в проекционный вид на основе анализа глобальных данных
            private void UpdateIsIncludedInProjectionView()
            {
                if (m_DialogVM == null)
                    return;
                // Each node refreshes at most once per revision. A freshly created node starts at
                // revision 0, while the dialog has always bumped the revision at least once before
                // the nodes are read, so the first read computes the value.
                if (m_DialogVM.ObjsIncludedStateRev != m_iIncludedStateRev) // был скачок ревизии состояний объектов на вид
                {
                    m_iIncludedStateRev = m_DialogVM.ObjsIncludedStateRev;
                    bool? bIsIncluded = GetIsIncludedInProjectionView();
                    SetIsIncludedInProjectionView(eDirection.eLocalVariable, bIsIncluded);
                }
            }
            // событие на изменение состояния включения/выключения объектов в проекционный вид
            private void OnProjViewIncludedObjectsChanged(object sender, EventArgs e)
            {
                UpdateIsIncludedInProjectionView();
            }
            // установка признак включения в проекционный вид
            // dir - eDirection.eObject - признак указывает, что вызвали снаружи, и нужно сбросить состояние на объект
            //       eDirection.eLocalVariable - признак указывает, что надо изменить только локальные данные не затрагивая глобального состояния представления
            private enum eDirection
            {
                eLocalVariable,
                eObject
            }
            /// <summary>
            /// eLocalVariable only updates the cached value and the UI, and re-highlights a
            /// selected node so its color follows the change. eObject writes to the settings. A
            /// null value from the UI (mixed state) is ignored and never written.
            /// </summary>
            private void SetIsIncludedInProjectionView(eDirection dir, bool? varInclude)
            {
                if (dir == eDirection.eLocalVariable)
                {
                    if (varInclude != m_IsIncludedInProjectionView)
                    {
                        m_IsIncludedInProjectionView = varInclude;
                        NotifyPropertyChanged(() => IsIncludedInProjectionView);
                        // если текущий объект выбран, то переподсвечиваем объекты, чтобы отразить изменения
                        if (IsSelected)
                            Highlight(true, true);
                    }
                }
                else if (eDirection.eObject == dir && varInclude.HasValue)
                    IncludeObectInstance(varInclude.Value);
            }
            /// <summary>
            /// Установить/сбросить состояние включения/выключения объекта в проекционный вид (учитывает только 1-й уровень - параметры объекта)
            /// </summary>
            /// <param name="bInclude"></param>
            protected abstract void IncludeObectInstance(bool bInclude);
            /// <summary>
            /// Коллекция дочерних узлов в представлении ChildNodesCollView
            /// </summary>
            public ListCollectionView ChildNodesCollView
            {
                get { return m_ChildNodesCollView; }
            }
            /// <summary>
            /// Карта GUID объекта в модели -> объект диалога проекционных видов
            /// </summary>
            public Dictionary<McObjectId, TreeNodeBase> IdToTreeNodeDict
            {
                get { return m_IdToTreeNodeDict; }
            }

            #region IPathLinesTreeNode
            // Базовый родительский узел
            public IPathLinesTreeNode PathLinesParentNode { get { return m_ParentNode; } }
            // Линии отсечки отступов для дочерних элементов в дереве
            public ObservableCollection<eTreePathLine> TreePathLinesCollection { get { return m_TreePathLinesColl; } }
            // проверить индекс дочернего объекта в представлении
            public int GetLastChildViewIndex()
            {
                // Дочерние представления
                if (m_ChildNodesCollView != null)
                {
                    // проверяем было ли это последнее представление для этого родительского представления
                    return m_ChildNodesCollView.Count - 1;
                }
                return -1;
            }
            // проверить индекс дочернего объекта в представлении
            public int GetChildViewIndex(IPathLinesTreeNode childNode)
            {
                // Дочерние представления
                if (childNode != null && m_ChildNodesCollView != null)
                {
                    // Получить дочернее представление
                    return m_ChildNodesCollView.IndexOf(childNode);
                }
                return -1;
            }
            // поиск представления в списке отмеченных для закрытия
            public int GetMarkedChildViewIndex()
            {
                // плоский список
                return -1;
            }
            // поиск переопределенного метода для формирования дочерней линии представления
            public bool GetCustomLastPathLine(IPathLinesTreeNode childNode, out eTreePathLine childNodePathLine)
            {
                childNodePathLine = default(eTreePathLine);
                return false;
            }
            // поиск всех дочерних объектов базового класса
            public List<IPathLinesTreeNode> GetPathLinesChildrenNodes()
            {
                // Возвращаем дочерние объекты
                return m_ChildNodesColl?.ToList<IPathLinesTreeNode>();
            }
            #endregion
            /// <summary>
            /// An object whose PrjObjID is already mapped is still added to the list. The id map
            /// keeps the first node for that id, and selection restore finds only that first node.
            /// </summary>
            public bool AddChildNode(TreeNodeBase childNodeViewModel)
            {
                if (childNodeViewModel == null)
                    return false;
                m_ChildNodesColl.Add(childNodeViewModel);
                ObjectViewModel objVM = childNodeViewModel as ObjectViewModel;
                if (objVM != null)
                {
                    if (!m_IdToTreeNodeDict.ContainsKey(objVM.PrjObjID))
                        m_IdToTreeNodeDict.Add(objVM.PrjObjID, childNodeViewModel);
                }
                return true;
            }

            /// <summary>
            /// Подсвечиваем объекты на 3д виде
            /// </summary>
            /// <param name="bHighlight">Признак подсветка или сброс подсветки</param>
            /// <param name="bForceHighlight"> принудительно перерисовать</param>
            public abstract void Highlight(bool bHighlight, bool bForceHighlight);
        }

        /// <summary>
        /// Модель представления для типов объектов КМ
        /// </summary>
        public class ObjectTypeViewModel : TreeNodeBase
        {
            // отображаемое имя в мн.числе (множественное число) для группы объектов
            private string m_strParentDisplayName = Strings.ObjectWithoutName;
            // отображаемое имя в мн.числе (множественное число) для типа объекта
            private string m_strDisplayName = Strings.ObjectWithoutName;
            public ObjectTypeViewModel(KmProjectionView_DialogViewModel dialogVM, SpecTypeID typeID, string strLocPluralParentType, string strLocPluralObjType) :
                base(dialogVM, null, typeID)
            {
                // Passed names may be empty strings, and these replace the placeholder default.
                m_strParentDisplayName = strLocPluralParentType;
                m_strDisplayName = strLocPluralObjType;
            }
            /// <summary>
            /// Формируем отображаемое имя для дерева диалога проекционных видов
            /// </summary>
            public string ParentDisplayName => m_strParentDisplayName;
            /// <summary>
            /// Формируем отображаемое имя для дерева диалога проекционных видов
            /// </summary>
            public override string DisplayName => m_strDisplayName;

            /// <summary>
            /// Признак - объекты данного типа включены в проекционный вид
            /// </summary>
            protected override bool? GetIsIncludedInProjectionView()
            {
                // This is a tri-state summary of the children. true means every child is included,
                // false means none is (also when there are no children), and null means mixed or
                // some child is itself null. For example, with children included, included,
                // excluded, the check at the third child sees 2 of 3 and returns null. A child
                // that is null or not an object node counts as excluded.
                int iIncludedCount = 0;
                if (m_ChildNodesColl != null)
                {
                    int iIndex = 0;
                    foreach (var childVM in m_ChildNodesColl)
                    {
                        iIndex++;
                        bool currObjIsIncluded = false;
                        if (childVM != null)
                        {
                            ObjectViewModel objVM = childVM as ObjectViewModel;
                            if (objVM != null)
                            {
                                bool? bInclude = objVM.IsIncludedInProjectionView;
                                if (!bInclude.HasValue)
                                    return default(bool?);
                                if (bInclude.HasValue)
                                    currObjIsIncluded = bInclude.Value;
                            }
                        }
                        if (currObjIsIncluded)
                            iIncludedCount++;
                        // в одном типе объектов КМ есть и включения в проекционный вид и выключение в него
                        if (iIncludedCount > 0 && iIndex != iIncludedCount)
                            return default(bool?);
                    }
                }
                // все объекты типа включены
                if (iIncludedCount > 0)
                    return true;
                // все объекты типа отключены
                return false;
            }
            /// <summary>
            /// Установить/сбросить состояние включения/выключения
            /// </summary>
            /// <param name="bInclude"></param>
            protected override void IncludeObectInstance(bool bInclude)
            {
                if (DialogVM == null)
                    return;
                DialogVM.IncludeObjectsByTypeInProjView(TypeID, bInclude);
            }

            /// <summary>
            /// Подсвечиваем объекты на 3д виде
            /// </summary>
            /// <param name="bHighlight">Признак подсветка или сброс подсветки</param>
            /// <param name="bForceHighlight"> принудительно перерисовать</param>
            public override void Highlight(bool bHighlight, bool bForceHighlight)
            {
                if (DialogVM != null && DialogVM.HighlightHelper != null)
                {
                    foreach (var objVM in m_ChildNodesColl)
                    {
                        ObjectViewModel currObjVM = objVM as ObjectViewModel;
                        if (currObjVM != null)
                            currObjVM.Highlight(bHighlight, bForceHighlight);
                    }
                }
            }
            // обновляем состояние видимости объектов топологии
            public void UpdateChildrenVisibility()
            {
                foreach (TreeNodeBase childNode in m_ChildNodesColl)
                {
                    ObjectViewModel objVM = childNode as ObjectViewModel;
                    if (objVM != null)
                        objVM.UpdateProjObjectVisibility();
                }
            }
        }

        /// <summary>
        /// Модель представления для описания объектов КМ в иерархическим представлении (отображается и в таблице в том числе)
        /// </summary>
        public class ObjectViewModel : TreeNodeBase
        {
            // признак наличия переопределения
            private bool m_IsOverriden;
            // данные по объекту
            private McObjectId m_srcObjID = McObjectId.Null;
            private McObjectId m_prjObjID = McObjectId.Null;

            // отображаемое название объекта в дереве
            private string m_strDisplayName = Strings.ObjectWithoutName;

            public ObjectViewModel(KmProjectionView_DialogViewModel dialogVM, ObjectTypeViewModel parentTypeNodeVM, GenericObjInstData objInstData, int index) :
                base(dialogVM, parentTypeNodeVM, parentTypeNodeVM.TypeID)
            {
                // сохраняем ID объекта, с которым работаем
                if (objInstData != null)
                {
                    m_srcObjID = objInstData.SrcObjID;
                    m_prjObjID = objInstData.PrjObjID;
                    StringBuilder strbDisplayNameBuilder = new StringBuilder();
                    // The display text has the form "#", the index, three spaces, then the
                    // metadata info name. For example, index 4 gives "#4   " followed by the name.
                    strbDisplayNameBuilder.Append("#");
                    strbDisplayNameBuilder.Append(index.ToString());
                    strbDisplayNameBuilder.Append("   ");
                    strbDisplayNameBuilder.Append(objInstData.MetaObjInfoName);
                    m_strDisplayName = strbDisplayNameBuilder.ToString();
                }
            }
            /// <summary>
            /// ID исходного объекта в основном пространстве
            /// </summary>
            public McObjectId SrcObjID => m_srcObjID;
            /// <summary>
            /// ID объекта в проекционном виде
            /// </summary>
            public McObjectId PrjObjID => m_prjObjID;
            /// <summary>
            /// Свойство о переопределенности атрибутов с данным типом TypeID
            /// </summary>
            public bool IsOverriden
            {
                get { return m_IsOverriden; }
                set
                {
                    if (value != m_IsOverriden)
                    {
                        m_IsOverriden = value;
                        NotifyPropertyChanged(() => IsOverriden);
                    }
                }
            }
            /// <summary>
            /// Обновление на основе изменения данные по типам
            /// </summary>
            /// <param name="specTypeSettings"></param>
            public void UpdateIsOverriden(SpecTypeSettings specTypeSettings)
            {
                // This flag marks object nodes that have any overridden property, for the tree
                // display.
                IsOverriden = specTypeSettings.IsAnyObjectPropertyOverriden(PrjObjID);
            }

            /// <summary>
            /// Формируем отображаемое название объекта в дереве
            /// </summary>
            public override string DisplayName => m_strDisplayName;

            /// <summary>
            /// Признак включения в проекционный вид
            /// </summary>
            protected override bool? GetIsIncludedInProjectionView()
            {
                if (DialogVM == null)
                    return false;
                // Inclusion is looked up by the source object id, while the tree map and selection
                // restore use the clone id.
                return DialogVM.IsObjectIncludedInProjView(TypeID, m_srcObjID);
            }
            /// <summary>
            /// Установить/сбросить состояние включения/выключения
            /// </summary>
            /// <param name="bInclude"></param>
            protected override void IncludeObectInstance(bool bInclude)
            {
                if (DialogVM == null)
                    return;
                DialogVM.IncludeObjectInProjView(TypeID, m_srcObjID, bInclude);
            }
            /// <summary>
            /// Подсвечиваем объекты на 3д виде
            /// </summary>
            /// <param name="bHighlight">Признак подсветка или сброс подсветки</param>
            /// <param name="bForceHighlight"> принудительно перерисовать</param>
            public override void Highlight(bool bHighlight, bool bForceHighlight)
            {
                if (DialogVM != null && DialogVM.HighlightHelper != null)
                {
                    // Both the source object and its clone are highlighted. Null ids are left out
                    // so that only real objects reach the helper.
                    HashSet<McObjectId> objIDSet = new HashSet<McObjectId>();
                    if (!m_srcObjID.IsNull)
                        objIDSet.Add(m_srcObjID);
                    if (!m_prjObjID.IsNull)
                        objIDSet.Add(m_prjObjID);
                    if (bHighlight)
                    {
                        // включаем видимость даже для исключенных объектов
                        ChangeProjObjectVisibility(true);

                        bool? bInclude = IsIncludedInProjectionView;
                        Color color = KmUtil.ColorObjDisabled;
                        // если включен -  зеленый цвет иначе - красный
                        if (bInclude == true)
                            color = KmUtil.ColorObjEnabled;
                        DialogVM.HighlightHelper.HighlightObjects(objIDSet, color, false, bForceHighlight);
                    }
                    else
                    {
                        DialogVM.HighlightHelper.ClearHighlightObjects(objIDSet);

                        // отключаем видимость для исключенных объектов
                        bool? bInclude = IsIncludedInProjectionView;
                        // After the highlight is removed, the clone is hidden again unless it is
                        // fully included. This restores the rule applied by
                        // UpdateProjObjectVisibility.
                        if (bInclude != true)
                            ChangeProjObjectVisibility(false);
                    }
                }
            }
            // обновляем состояние видимости объектов топологии
            public void UpdateProjObjectVisibility()
            {
                bool? bInclude = IsIncludedInProjectionView;
                // Only a fully included object stays visible. Excluded and mixed states hide the
                // clone.
                ChangeProjObjectVisibility(bInclude == true);
            }
            // изменить видимость объекта
            public void ChangeProjObjectVisibility(bool bVisible)
            {
                // меняем на боевом виде тоже прозрачность объектов (используем признак "не виден объект" - невидимые объекты не выбираются в рамке например)
                if (m_prjObjID.IsNull)
                    return;
                McEntity prjObj = m_prjObjID.GetObject() as McEntity;
                if (prjObj == null)
                    return;
                if (prjObj.DbEntity == null)
                    return;
                // Visibility is stored as 1 for shown and 0 for hidden. A hidden object is also
                // not picked by window selection.
                double val = 1;
                if (!bVisible)
                    val = 0;
                // The entity is written and updated only when the value actually differs, which
                // avoids redrawing unchanged objects.
                if (Util.FNE(prjObj.DbEntity.Visibility, val))
                {
                    prjObj.DbEntity.Visibility = val;
                    prjObj.DbEntity.Update();
                }
            }
        }
        #endregion
        #endregion

        #region Dispose
        ~KmProjectionView_DialogViewModel()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private bool m_bDisposed = false;
        /// <summary>
        /// Highlight is cleared only once, and only when cleanup comes from Dispose, not from the
        /// finalizer. GC.SuppressFinalize after Dispose prevents the finalizer from running later.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The dialog highlight is cleared on disposal, so objects do not stay colored after
            // the dialog closes.
            if (m_bDisposed == false)
            {
                if (disposing)
                    ClearHighlight();
                m_bDisposed = true;
            }
        }
        #endregion
    }
}
