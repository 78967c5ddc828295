using McCloudServer.Enterprise;
using McKM.Logic.Implementations;
using McKM.Resources;
using MulticadInterface;
using Pelvira;
using Multicad.ApplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Symbols;
using Pelvira.Wpf.Commands;
using Pelvira.Wpf.Controls;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows.Input;

namespace McKM.UI.ViewModels
{    
    public class KmProjectionView_DialogViewModel
        : ViewModelBase
        , IDisposable
        , IPropertyVMSupport
    {
        #region Класс данных объекта с проекционного вида

        public class GenericObjInstData
        {
            public GenericObjInstData(McObjectId srcObjID, McObjectId prjObjID, SpecTypeID typeID, string strLocalizedPluralParentType, 
                string strLocalizedObjType, string strLocalizedPluralObjType, string strPartPosition, string strMetaObjInfoName)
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

            /// <summary>
            /// Идентификатор оригинала. 
            /// Выполнен в 3D и является вспомогательным, не является объектом проекционного вида.
            /// </summary>
            public McObjectId SrcObjID { get { return m_srcObjID; } }
            private McObjectId m_srcObjID = McObjectId.Null;

            /// <summary>
            /// Идентификатор экземпляра Km-объекта, выполненного на проекционном виде в 2D.
            /// </summary>
            public McObjectId PrjObjID { get { return m_prjObjID; } }
            private McObjectId m_prjObjID = McObjectId.Null;

            /// <summary>
            /// Идентификатор типа оригинала.
            /// </summary>
            public SpecTypeID TypeID { get { return m_TypeID; } }
            private SpecTypeID m_TypeID;

            /// <summary>
            /// Локализованное наименование типа обобщающего объекта во множественном числе.
            /// </summary>
            public string LocalizedPluralParentType { get { return m_strLocalizedPluralParentType; } }
            private string m_strLocalizedPluralParentType = string.Empty;

            /// <summary>
            /// Локализованное наименование типа оригинала в единственном числе.
            /// </summary>
            public string LocalizedObjType { get { return m_strLocalizedObjType; } }
            private string m_strLocalizedObjType = string.Empty;

            /// <summary>
            /// Локализованное наименование типа оригинала во множественном числе.
            /// </summary>
            public string LocalizedPluralObjType { get { return m_strLocalizedPluralObjType; } }
            private string m_strLocalizedPluralObjType = string.Empty;

            /// <summary>
            /// Обозначение оригинала в спецификации.
            /// </summary>
            public string PartPosition { 
                get { return m_strPartPosition; } 
            }
            private string m_strPartPosition = string.Empty;

            /// <summary>
            /// Мета-информация оригинала в виде HTML. 
            /// Используется для отображения в списках и qtip-подсказках в объектной палитре.
            /// </summary>
            public string MetaObjInfoName { get { return m_strMetaObjInfoName; } }
            private string m_strMetaObjInfoName = string.Empty;
        }

        #endregion

        #region class TreeNodeBase

        /// <summary>  
        /// Базовый класс-контейнер узла дерева в интерфейсе палитры проекционного вида.
        /// Базовый класс представляет узлы двух типов:
        /// 1) Обобщающий объект (сборочная единица, поставочный комплект, детали, материалы и т. п.).
        /// 2) Экземпляр объекта в составе обобщающего объекта.
        /// Предполагается древовидное упорядочение данных в интерфейсе:
        /// 1 -> 2
        /// где ::
        /// n -> - отношение 1:n узлов ;
        /// 1 - обобщающий объект идентифицируется экземпляром TypeID и имеет уникальное наименование на одном уровне с другими обобщающими объектами;
        /// 2 - экземпляр объекта идентифицируется экземпляром McObjectId и имеет уникальное наименование на одном уровне с другими экземплярами объекта.
        ///     А также имеет позицию в обобщающем объекте.
        /// </summary>
        public abstract class TreeNodeBase
            : ViewModelBase
            , IPathLinesTreeNode
        {
            #region Abstract controller methods

            public abstract string DisplayName{ get; }
            protected abstract bool? GetIsIncludedInProjectionView();
            protected abstract void IncludeObectInstance(bool bInclude);

            /// <summary>
            /// Выполняет выделение заданного объекта в автокад-документе.
            /// </summary>
            /// <param name="bHighlight">Выделить.</param>
            /// <param name="bForceHighlight">Принудительное выделение.</param>
            public abstract void Highlight(bool bHighlight, bool bForceHighlight);

            #endregion

            #region Конструктор


            public TreeNodeBase(KmProjectionView_DialogViewModel dialogVM, TreeNodeBase parentNode, SpecTypeID typeID)
            {
                m_SpecTypeID = typeID;

                m_DialogVM = dialogVM;
                if (m_DialogVM != null)
                {
                    m_DialogVM.OnProjViewIncludedObjectsChanged += OnProjViewIncludedObjectsChanged;
                }

                m_ParentNode = parentNode;

                m_ChildNodesCollView = CollectionViewSource.GetDefaultView(m_ChildNodesColl) as ListCollectionView;

                //т.к. в поставочном комплект могут учавствовать одни и теже типы объектов 
                //в определенной последовательности (например, поставочный комплект учавствует в другом поставочном комплекте).
                //выполняем сортировку узлов результирующего дерева.

                if (m_ChildNodesCollView != null)
                    m_ChildNodesCollView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
            }

            #endregion

            #region Properties

            protected KmProjectionView_DialogViewModel DialogVM { get { return m_DialogVM; } }
            private KmProjectionView_DialogViewModel m_DialogVM;

            public TreeNodeBase ParentNode { get { return m_ParentNode; } }
            private TreeNodeBase m_ParentNode;
            
            /// <summary>
            /// Идентификатор типа обобщающего объекта.
            /// </summary>
            public SpecTypeID SpecTypeID { get{ return m_SpecTypeID; }}
            private SpecTypeID m_SpecTypeID;

            /// <summary>
            /// Флаг отображения только вложенных узлов дерева - это означает "свертывание" текущего узла.
            /// </summary>
            public bool IsExpanded
            {
                set
                {
                    if (value != m_bIsExpanded)
                    {
                        m_bIsExpanded = value;
                        NotifyPropertyChanged(() => IsExpanded);
                    }
                }
                get{ return m_bIsExpanded; }
            }
            private bool m_bIsExpanded = false;

            /// <summary>
            /// Флаг для выделения узла в дереве.
            /// </summary>
            public bool IsSelected
            {
                set
                {
                    if (value != m_bIsSelected)
                    {
                        m_bIsSelected = value;
                        NotifyPropertyChanged(() => IsSelected);
                    }
                }
                get{ return m_bIsSelected; }
            }
            private bool m_bIsSelected = false;

            /// <summary>
            /// Флаг участия обобщающего объекта в проекционном виде (в виде экземпляра McKm_ProjectionView -> McProjectionData) в целом,
            /// означает наличие экземпляра этого типа обобщающего объекта в мультиаскадной модели проекционного вида.
            /// </summary>
            public bool? IsIncludedInProjectionView
            {
                set 
                { 
                    SetIsIncludedInProjectionView(eDirection.eObject, value);
                }
                get
                { 
                    UpdateIsIncludedInProjectionView();
                    return m_IsIncludedInProjectionView;
                }
            }
            private bool? m_IsIncludedInProjectionView = false;
            private enum eDirection
            {
                eLocalVariable,
                eObject
            }
            private long m_iIncludedStateRev;

            public bool IsOverriden
            { 
                get{ return m_IsOverriden; } 
                set 
                {
                    if (value != m_IsOverriden)
                    {
                        m_IsOverriden = value;
                        NotifyPropertyChanged(() => IsOverriden);
                    }
                }
            }
            private bool m_IsOverriden = false;

            /// <summary>
            /// Коллекция дочерних объектов (являются типа кекоторого типа произвольной вложенности - "детьми" данного).
            /// </summary>
            public ListCollectionView ChildNodesCollView { get { return m_ChildNodesCollView; } }
            protected ListCollectionView m_ChildNodesCollView;
            protected ObservableCollection<TreeNodeBase> m_ChildNodesColl = new ObservableCollection<TreeNodeBase>();

            /// <summary>
            /// Хэш-таблица для хранения пар значений: { идентификатор оригинала, дочерний объект-контейнер древовидной структуры }
            /// </summary>
            public Dictionary<McObjectId, TreeNodeBase> IdToTreeNodeDict { get { return m_IdToTreeNodeDict; } }
            private Dictionary<McObjectId, TreeNodeBase> m_IdToTreeNodeDict = new Dictionary<McObjectId, TreeNodeBase>();

            public IPathLinesTreeNode PathLinesParentNode { get { return m_ParentNode; } }

            public ObservableCollection<TreePathPictureControl.eTreePathLine> TreePathLinesCollection { get { return m_TreePathLinesColl; } }

            private ObservableCollection<TreePathPictureControl.eTreePathLine> m_TreePathLinesColl = new ObservableCollection<TreePathPictureControl.eTreePathLine>();

            #endregion
            
            #region Methods

            public int GetLastChildViewIndex()
            {
                if (m_ChildNodesCollView != null)
                {
                    return m_ChildNodesCollView.Count - 1;
                }
                return -1;
            }

            public int GetChildViewIndex(IPathLinesTreeNode childNode)
            {
                if (childNode != null && m_ChildNodesCollView != null)
                {
                    return m_ChildNodesCollView.IndexOf(childNode);
                }
                return -1;
            }

            public int GetMarkedChildViewIndex()
            {
                return -1;
            }//Нет выделенных дочерних узлов в представлении коллекции.Для обеспечения единой структуры.

            public bool GetCustomLastPathLine(IPathLinesTreeNode childNode, out TreePathPictureControl.eTreePathLine childNodePathLine)
            {
                childNodePathLine = default(TreePathPictureControl.eTreePathLine);
                return false;
            }//Нет предпочтительных подчиненных линий для представления вида дерева без линий-связей.Для обеспечения единой структуры.

            public List<IPathLinesTreeNode> GetPathLinesChildrenNodes()
            {
                if (m_ChildNodesColl != null)
                {
                    return m_ChildNodesColl.ToList<IPathLinesTreeNode>();
                }
                return null;
            }

            public bool AddChildNode(TreeNodeBase childNodeViewModel)
            {
                if (childNodeViewModel == null)
                    return false;

                m_ChildNodesColl.Add(childNodeViewModel);//сохраняем в коллекции - можно не принадлежит дереву т.к. сортируется по DisplayName.

                if (childNodeViewModel is ObjectViewModel oviewModel) 
                {
                    if (!m_IdToTreeNodeDict.ContainsKey(oviewModel.SrcObjID))
                    {
                        m_IdToTreeNodeDict.Add(oviewModel.SrcObjID, childNodeViewModel);
                    }
                }

                return true;
            }

            #endregion

            #region Control Methods

            private void OnProjViewIncludedObjectsChanged(object sender, EventArgs e)
            {
                UpdateIsIncludedInProjectionView();
            }

            private void UpdateIsIncludedInProjectionView()
            {
                if (m_DialogVM == null)
                    return;
                if (m_DialogVM.ObjsIncludedStateRev == m_iIncludedStateRev)
                    return;

                m_iIncludedStateRev = m_DialogVM.ObjsIncludedStateRev;
                bool? bLocalVarState = GetIsIncludedInProjectionView();
                SetIsIncludedInProjectionView(eDirection.eLocalVariable, bLocalVarState);
            }

            private void SetIsIncludedInProjectionView(eDirection dir, bool? varInclude)
            {
                if (eDirection.eLocalVariable == dir)
                {
                    if (varInclude != m_IsIncludedInProjectionView)
                    {
                        m_IsIncludedInProjectionView = varInclude;
                        NotifyPropertyChanged(() => IsIncludedInProjectionView);
                        if (IsSelected)
                        {
                            this.Highlight(true, true);
                        }
                    }
                }
                else if (eDirection.eObject == dir)
                {
                    if (varInclude != null)
                    {
                        IncludeObectInstance(varInclude.Value);
                    }
                }
            }

            #endregion
        }

        #endregion

        #region class ObjectTypeViewModel : TreeNodeBase - Обобщающий объект

        /// <summary>
        /// Контейнер обобщающего объекта.
        /// </summary>
        public class ObjectTypeViewModel : TreeNodeBase
        {
            #region Конструктор

            public ObjectTypeViewModel(KmProjectionView_DialogViewModel dialogVM, SpecTypeID typeID, string strLocPluralParentType, string strLocPluralObjType)
                : base(dialogVM, null, typeID)
            {
                m_strParentDisplayName = strLocPluralParentType;
                m_strDisplayName = strLocPluralObjType;
            }

            #endregion

            #region Properties

            public string ParentDisplayName { get { return m_strParentDisplayName; } }
            private string m_strParentDisplayName = McKM.Resources.Strings.ObjectWithoutName;

            public override string DisplayName { get { return m_strDisplayName; } }
            private string m_strDisplayName = McKM.Resources.Strings.ObjectWithoutName;

            #endregion

            #region Methods

            public void UpdateIsOverriden(ProjectionSettings projSettings)
            {
                this.IsOverriden = projSettings.ArePresentTypeValuesDifferent(this.SpecTypeID);
            }

            #endregion

            #region Control Methods

            protected override bool? GetIsIncludedInProjectionView()
            {
                bool? bRetVar = null;

                int iChildrensCount = 0;

                if (m_ChildNodesColl != null)
                {
                    int iChildNode = 0;
                    foreach (TreeNodeBase node in m_ChildNodesColl)
                    {
                        iChildNode++;

                        if (node != null)
                        {
                            var nodeObj = node as ObjectViewModel;
                            if (nodeObj != null)
                            {
                                var subVar = nodeObj.IsIncludedInProjectionView;

                                if (subVar == null)//Если любой из вложенных объектов - результ.null - прерывание подсчета!
                                {
                                    return bRetVar;
                                }
                                else
                                {
                                    iChildrensCount += Convert.ToInt32(subVar);
                                }
                            }
                        }//end if (node != null)

                        //Если есть значения участия>0 и индекс не равен количеству элементов в перечислении - результ.null - прерывание подсчета!
                        if (iChildrensCount > 0 && iChildNode != iChildrensCount)
                            return bRetVar;

                    }//end foreach (TreeNodeBase node in m_ChildNodesColl)
                }

                bRetVar = iChildrensCount > 0;

                return bRetVar;
            }

            protected override void IncludeObectInstance(bool bInclude)
            {
                if (DialogVM == null)
                    return;
                DialogVM.IncludeObjectsByTypeInProjView(this.SpecTypeID, bInclude);
            }

            /// <summary>
            /// Выполняет выделение заданного объекта в автокад-документе.
            /// </summary>
            /// <param name="bHighlight">Выделить.</param>
            /// <param name="bForceHighlight">Принудительное выделение.</param>
            public override void Highlight(bool bHighlight, bool bForceHighlight)
            {
                if (DialogVM != null)
                {
                    if (DialogVM.HighlightHelper != null)
                    {
                        foreach (TreeNodeBase node in m_ChildNodesColl)
                        {
                            var nodeObj = node as ObjectViewModel;
                            if (nodeObj != null)
                            {
                                nodeObj.Highlight(bHighlight, bForceHighlight);
                            }
                        }
                    }
                }
            }//end override void Highlight

            public void UpdateChildrenVisibility()
            {
                foreach (TreeNodeBase node in m_ChildNodesColl)
                {
                    var nodeObj = node as ObjectViewModel;
                    if (nodeObj != null)
                    {
                        nodeObj.UpdateProjObjectVisibility();
                    }
                }
            }

            #endregion
        }//end class classObjectTypeViewModel : TreeNodeBase - Обобщающий объект

        #endregion

        #region class ObjectViewModel : TreeNodeBase - Экземпляр объекта

        public class ObjectViewModel : TreeNodeBase
        {
            #region Конструктор

            public ObjectViewModel(KmProjectionView_DialogViewModel dialogVM, ObjectTypeViewModel parentTypeNodeVM, GenericObjInstData objInstData, int index)
                : base(dialogVM, parentTypeNodeVM, parentTypeNodeVM.SpecTypeID)
            {
                if (objInstData != null)
                {
                    this.m_srcObjID = objInstData.SrcObjID;
                    this.m_prjObjID = objInstData.PrjObjID;

                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.Append("#");
                    strBuilder.Append(index.ToString());
                    strBuilder.Append("   ");
                    strBuilder.Append(objInstData.MetaObjInfoName);
                    this.m_strDisplayName = strBuilder.ToString();
                }
            }
            #endregion

            #region // Properties - Идентификаторы объекта и его экземпляра на проекционном виде

            /// <summary>
            /// Исходный объект - идентификатор экземпляра оригинала MetaObject объекта. 
            /// Выполнен в 3D и является вспомогательным, не является объектом проекционного вида.
            /// </summary>
            public McObjectId SrcObjID { get { return m_srcObjID; } }
            private McObjectId m_srcObjID = McObjectId.Null;

            /// <summary>
            /// Идентификатор экземпляра Km-объекта, выполненного на проекционном виде в 2D.
            /// </summary>
            public McObjectId PrjObjID { get { return m_prjObjID; } }
            private McObjectId m_prjObjID = McObjectId.Null;
            #endregion

            #region // Properties - Виртуальный дисплей: локальная копия информации об исходном объекте для отображения в интерфейсе представления проекционного вида.

            public override string DisplayName { get { return this.m_strDisplayName; } }
            private string m_strDisplayName = McKM.Resources.Strings.ObjectWithoutName;
            #endregion

            #region Methods

            public void UpdateIsOverriden(SpecTypeSettings specTypeSettings)
            {
                this.IsOverriden = specTypeSettings.IsAnyObjectPropertyOverriden(SrcObjID);
            }

            #endregion

            #region Control Methods

            protected override bool? GetIsIncludedInProjectionView()
            {
                if (DialogVM == null)
                    return false;
                return DialogVM.IsObjectIncludedInProjView(this.SpecTypeID, m_srcObjID);
            }

            protected override void IncludeObectInstance(bool bInclude)
            {
                if (DialogVM == null)
                    return;
                DialogVM.IncludeObjectInProjView(this.SpecTypeID, m_srcObjID, bInclude);
            }

            /// <summary>
            /// Выполняет выделение заданного объекта в автокад-документе.
            /// </summary>
            /// <param name="bHighlight">Выделить.</param>
            /// <param name="bForceHighlight">Принудительное выделение.</param>
            public override void Highlight(bool bHighlight, bool bForceHighlight)
            {
                if (DialogVM != null)
                {
                    if (DialogVM.HighlightHelper != null)
                    {
                        HashSet<McObjectId> objIDSet = new HashSet<McObjectId>();
                        if (!m_srcObjID.IsNull)
                        {
                            objIDSet.Add(m_srcObjID);
                        }
                        if (!m_prjObjID.IsNull)
                        {
                            objIDSet.Add(m_prjObjID);
                        }

                        if (bHighlight)
                        {
                            this.ChangeProjObjectVisibility(true);

                            bool bIsIncluded = this.IsIncludedInProjectionView ?? false;
                            System.Drawing.Color color = KmUtil.ColorObjDisabled;
                            if (bIsIncluded)
                            {
                                color = KmUtil.ColorObjEnabled;
                            }
                            DialogVM.HighlightHelper.HighlightObjects(objIDSet, color, false, bForceHighlight);
                        }
                        else
                        {
                            DialogVM.HighlightHelper.ClearHighlightObjects(objIDSet);
                            if (!(this.IsIncludedInProjectionView ?? false))
                            {
                                this.ChangeProjObjectVisibility(false);
                            }
                        }
                    }
                }

            }//end override void Highlight

            public void UpdateProjObjectVisibility()
            {
                bool bIsInclude = this.IsIncludedInProjectionView ?? false;
                this.ChangeProjObjectVisibility(bIsInclude);
            }

            public void ChangeProjObjectVisibility(bool bVisible)
            {
                if (m_prjObjID.IsNull)
                    return;

                var entity = (m_prjObjID.GetObject() as McEntity);

                if (entity == null)
                    return;

                if (entity.DbEntity == null)
                    return;

                double iVisible = 1.0;
                if (!bVisible)
                {
                    iVisible = 0.0;
                }


                if (entity.DbEntity.Visibility.FNE(iVisible))
                {
                    entity.DbEntity.Visibility = iVisible;
                    entity.DbEntity.Update();
                }
            }
            #endregion
        }//end class classObjectViewModel : TreeNodeBase - Экземпляр объекта

        #endregion

        private const string m_ProjectionDialogRootName = "projectionDialogRoot";
        private const string m_ExpanderStatePropertyName = "expanderState";
        private const string m_SelectedNodePropertyName = "selectedNode";

        private const string HELP_ID = "MCS_HELP_PROJECTION_VIEW_DIALOG";
        private ProjectionSettings m_ProjSettings;

        public KmProjectionView_DialogViewModel(KmViewInstance viewInstance)
        {
            this.m_TopToolbarCommands.Add(new KmProjectionViewUndoCommand());
            this.m_TopToolbarCommands.Add(new KmProjectionViewRedoCommand());

            m_LeftBottomToolbar_Commands.Add(new HelpCommand(HELP_ID));

            //в поставочном комплект могут учавствовать одни и теже типы объектов 
            //в определенной последовательности (например, поставочный комплект учавствует в другом поставочном комплекте).
            //выполняем сортировку узлов результирующего дерева.

            m_ObjTypesCollView = CollectionViewSource.GetDefaultView(m_ObjTypesColl) as ListCollectionView;
            if (m_ObjTypesCollView != null)
            {
                this.m_ObjTypesCollView.SortDescriptions.Add(new SortDescription("ParentDisplayName", ListSortDirection.Ascending));
                this.m_ObjTypesCollView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
            }

            m_ViewInstance = viewInstance;
            m_ProjSettings = m_ViewInstance.GetProjSettings();

            m_PropVMCollView = CollectionViewSource.GetDefaultView(m_PropVMColl) as ListCollectionView;
            if (m_PropVMCollView != null)
            {
                if (m_GroupParameters)
                {
                    m_PropVMCollView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                }
                m_PropVMCollView.SortDescriptions.Add(new SortDescription("GroupName", ListSortDirection.Ascending));
            }

            StateManager.StateChanged += OnStateChanged;

            Update_PropSourceID(false);
            Update_PropHeader();

            ReadObjectsFromProjView();
            ReadStateFromProject();

            AddState();
        }

        #region Properties

        public string HelpID { get { return HELP_ID; } }

        public ProjectionSettings ProjSettings { get { return m_ProjSettings; } }

        public StateManager StateManager { get { return m_StateManager; } }
        private StateManager m_StateManager = new StateManager();

        /// <summary>
        /// Выделенный узел.
        /// </summary>
        public TreeNodeBase SelectedNode
        {
            set { SetSelectedNode(value, true); }
            get { return m_SelectedNode; }
        }
        TreeNodeBase m_SelectedNode = null;

        public bool DisplayProjectionProperties
        {
            set
            {
                if ((value == true) && (null != this.SelectedNode))
                    this.SelectedNode = null;

                NotifyPropertyChanged(() => DisplayProjectionProperties);
            }
            get
            {
                if (null != this.SelectedNode)
                    return false;

                return true;
            }
        }

        public string StatesCount
        {
            get { return m_strStatesCount; }
            private set
            {
                m_strStatesCount = value;
                NotifyPropertyChanged(() => StatesCount);
            }
        }

        string m_strStatesCount = string.Empty;

        protected List<ICommand> m_TopToolbarCommands = new List<ICommand>();

        public IEnumerable<ICommand> TopToolbarCommands
        {
            get { return m_TopToolbarCommands; }
        }

        protected List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();
        public IEnumerable<ICommand> LeftBottomToolbar_Commands
        {
            get { return this.m_LeftBottomToolbar_Commands; }
        }

        public KmViewInstance ViewInstance { get { return m_ViewInstance; } }
        private KmViewInstance m_ViewInstance;

        public Km3dViewCube ViewCube { get { return null; } }

        public ListCollectionView ObjTypesCollView { get { return m_ObjTypesCollView; } }
        ListCollectionView m_ObjTypesCollView;

        ObservableCollection<ObjectTypeViewModel> m_ObjTypesColl = new ObservableCollection<ObjectTypeViewModel>();

        public ObservableCollection<KmProjectionPropertyViewModel> PropVMColl { get { return m_PropVMColl; } }
        private ObservableCollection<KmProjectionPropertyViewModel> m_PropVMColl = new ObservableCollection<KmProjectionPropertyViewModel>();

        /// <summary>
        /// Представление коллекции свойств, создается по PropSourceID.
        /// </summary>
        public ListCollectionView PropVMCollView { get { return m_PropVMCollView; } }
        private ListCollectionView m_PropVMCollView;

        /// <summary>
        /// Выбранный источник свойств.
        /// </summary>
        private PropertySourceID PropSourceID
        {
            set { SetPropSourceID(value, true); }
            get { return m_PropSourceID; }
        }
        private PropertySourceID m_PropSourceID;

        private bool m_GroupParameters = true;

        /// <summary>
        /// Заголовок панели свойств.
        /// Содержит либо наименование типа объекта, либо наименование конкретного объекта, если он выбран.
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
        private string m_PropHeader = string.Empty;

        /// <summary>
        /// В результате обхода дерева объектов не найден ни один экземпляр объекта.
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
            }//end set
        }
        private bool m_bNoObjectsForProjView = false;

        public KmHighlightHelper HighlightHelper { get { return m_HighlightHelper; } }
        private KmHighlightHelper m_HighlightHelper = new KmHighlightHelper();

        #endregion

        #region Events

        public event EventHandler OnProjViewIncludedObjectsChanged;

        #endregion

        #region Состояние проекционного вида в документе: список идентификаторов оригиналов и состояние интерфейса

        /// <summary>
        /// Идентификаторы объектов оригиналов в 3D-пространстве.
        /// </summary>
        HashSet<McObjectId> m_SrcObjIDSet = new HashSet<McObjectId>();

        /// <summary>
        /// Хэш-таблица для хранения пар значений: { тип обобщающего объекта, контейнер дерева обобщающего объекта-родителя }
        /// </summary>
        private Dictionary<SpecTypeID, ObjectTypeViewModel> m_TypeIDToViewModelDict = new Dictionary<SpecTypeID, ObjectTypeViewModel>();

        /// <summary>
        /// Ревизия состояния на участие объектов в проекционном виде.
        /// Обеспечивает обновление данных при любом обращении к участию узла отображения в древовидной структуре.
        /// </summary>
        public long ObjsIncludedStateRev { get { return m_iObjsIncludedStateRev; } }
        private long m_iObjsIncludedStateRev = 0;

        public void WriteStateToProject()
        {
            try
            {
                McPrjNode prjNode = KmProject.TryGetCurrent().GetProjectNode(m_ProjectionDialogRootName);
                if (prjNode == null)
                    return;

                McStream mcStreamId = new McStream();
                mcStreamId.PutId(m_ViewInstance.ID);
                string strNodeID = mcStreamId.ToString();

                McPrjNode childNode = prjNode.GetOrCreateChild(strNodeID);
                if (childNode == null)
                    return;

                // Сохраняем состояние раскрытия корней справочника КМ
                mcStreamId = new McStream();
                mcStreamId.PutInt(m_TypeIDToViewModelDict.Count);

                foreach (var kvp in m_TypeIDToViewModelDict)
                {
                    if (!kvp.Key.write(mcStreamId).IsSuccess())
                        return;

                    mcStreamId.PutBool(kvp.Value.IsExpanded);
                }

                SetProjectNodeProperty(childNode, m_ExpanderStatePropertyName, mcStreamId.ToString());

                // Сохраняем выделенный узел
                mcStreamId = new McStream();
                SpecTypeID type = m_SelectedNode == null ? new SpecTypeID(string.Empty, string.Empty) : m_SelectedNode.SpecTypeID;
                if (!type.write(mcStreamId).IsSuccess())
                    return;

                var selObjID = McObjectId.Null;
                ObjectViewModel objViewModel = m_SelectedNode as ObjectViewModel;
                if (objViewModel != null)
                {
                    selObjID = objViewModel.SrcObjID;
                }
                mcStreamId.PutId(selObjID);

                SetProjectNodeProperty(childNode, m_SelectedNodePropertyName, mcStreamId.ToString());
            }
            catch (System.Exception e)
            {
                McContext.DebugOutputMessage(e.Message);
            }

        }

        public void ReadStateFromProject()
        {
            try
            {
                McPrjNode prjNode = KmProject.TryGetCurrent()?.GetProjectNode(m_ProjectionDialogRootName);
                if (prjNode == null)
                    return;

                McStream mcStreamId = new McStream();
                mcStreamId.PutId(m_ViewInstance.ID);
                string strNodeID = mcStreamId.ToString();

                McPrjNode childNode = prjNode.GetChildNode(strNodeID);
                if (childNode == null)
                    return;

                // Читаем состояние раскрытия корней справочника КМ
                mcStreamId = McStream.FromString(GetProjectNodeProperty(childNode, m_ExpanderStatePropertyName));
                int iExpandedRootsNumber;
                if (!mcStreamId.GetInt(out iExpandedRootsNumber))
                    return;

                for (int i = 0; i < iExpandedRootsNumber; i++)
                {
                    var type = new SpecTypeID(string.Empty, string.Empty);
                    if (!type.read(mcStreamId).IsSuccess())
                        return;

                    bool bIsExpanded;
                    if (!mcStreamId.GetBool(out bIsExpanded))
                        return;

                    ObjectTypeViewModel objType;
                    if (m_TypeIDToViewModelDict.TryGetValue(type, out objType))
                    {
                        objType.IsExpanded = bIsExpanded;
                    }
                }

                // Читаем выделенный узел
                mcStreamId = McStream.FromString(GetProjectNodeProperty(childNode, m_SelectedNodePropertyName));
                var stype = new SpecTypeID(string.Empty, string.Empty);
                if (!stype.read(mcStreamId).IsSuccess())
                    return;

                var objID = new McObjectId();
                if (!mcStreamId.GetId(ref objID))
                    return;

                ObjectTypeViewModel objectType;
                if (m_TypeIDToViewModelDict.TryGetValue(stype, out objectType))
                {
                    if (objID != McObjectId.Null)
                    {
                        TreeNodeBase treeNode;
                        if (objectType.IdToTreeNodeDict.TryGetValue(objID, out treeNode))
                        {
                            SetSelectedNode(treeNode, false);
                        }
                    }
                    else
                    {
                        SetSelectedNode(objectType, false);
                    }
                }

            }
            catch (System.Exception e)
            {
#if DEBUG
                McContext.DebugOutputMessage(e.Message);
#endif
            }

        }

        private string GetProjectNodeProperty(McPrjNode prjNode, string propSystemName)
        {
            try
            {
                if (prjNode != null)
                {
	                    var strVal = prjNode.ObjectProperties[propSystemName] as string;
	                    if (strVal != null)
	                    {
	                        return strVal;
	                    }
                }
            }
            catch{}

            return null;
        }

        private void SetProjectNodeProperty(McPrjNode prjNode, string propSystemName, string value)
        {
            try
            {
	            if (prjNode != null)
	            {
                   prjNode.ObjectProperties[propSystemName] = value;
	            }
            }
            catch{}
        }

        public void ClearPropertyOverride(KmProjectionPropertyViewModel propertyVM)
        {
            TreeNodeBase treeNode = this.SelectedNode;

            if (ProjSettings == null)
                return;
            SpecTypeSettings specTypeSettings;
            if (!ProjSettings.SpecTypeSettingsDict.TryGetValue(treeNode.SpecTypeID, out specTypeSettings))
                return;
            var objNode = treeNode as ObjectViewModel;
            if (objNode != null)
            {
                specTypeSettings.ClearObjectPropertyOverride(propertyVM.PropID, objNode.SrcObjID);
            }
            else
            {
                specTypeSettings.ClearPropertiesOverride(ProjSettings);
            }
            AddState();
        }

        public void ClearPropertiesOverride(TreeNodeBase treeNode)
        {
            if (ProjSettings == null)
                return;
            SpecTypeSettings specTypeSettings;
            if (!ProjSettings.SpecTypeSettingsDict.TryGetValue(treeNode.SpecTypeID, out specTypeSettings))
                return;
            var objNode = treeNode as ObjectViewModel;
            if (objNode != null)
            {
                specTypeSettings.ClearPropertiesOverride(objNode.SrcObjID);
            }
            else
            {
                specTypeSettings.ClearPropertiesOverride(ProjSettings);
            }
            AddState();
        }

        #endregion

        #region Control methods

        void SetSelectedNode(TreeNodeBase newSelectedNode, bool bCallUpdate)
        {
            if (m_SelectedNode != newSelectedNode)
            {
                if (m_SelectedNode != null)
                {
                    m_SelectedNode.IsSelected = false;
                }
                m_SelectedNode = newSelectedNode;
                if (m_SelectedNode != null)
                {
                    m_SelectedNode.IsSelected = true;
                }

                Update_PropSourceID(bCallUpdate);
                Update_PropHeader();
                NotifyPropertyChanged(() => DisplayProjectionProperties);

            }
        }

        void SetPropSourceID(PropertySourceID newVal, bool bCallUpdate)
        {
            if (newVal != m_PropSourceID)
            {
                m_PropSourceID = newVal;
                if (bCallUpdate)
                {
                    Update_PropVMCollection();
                }
            }
        }

        private void Update_TreeNodePropertiesOverriden()
        {
            if (ProjSettings != null)
            {
                foreach (ObjectTypeViewModel objTypeViewModel in this.m_TypeIDToViewModelDict.Values)
                {
                    SpecTypeSettings specTypeSettings;
                    if (ProjSettings.SpecTypeSettingsDict.TryGetValue(objTypeViewModel.SpecTypeID, out specTypeSettings))
                    {
                        objTypeViewModel.UpdateIsOverriden(ProjSettings);
                        foreach (TreeNodeBase objViewModel in objTypeViewModel.IdToTreeNodeDict.Values)
                        {
                            ((ObjectViewModel)objViewModel).UpdateIsOverriden(specTypeSettings);
                        }
                    }
                }
            }
        }

        void Update_PropSourceID(bool bCallUpdate = true)
        {
            PropertySourceID newVal = null;
            var specType = new ProjectionSourceID(ProjSettings.ViewDirection);
            if (m_SelectedNode != null)
            {
                SpecTypeID specTypeId = m_SelectedNode.SpecTypeID;
                ObjectViewModel objVM = m_SelectedNode as ObjectViewModel;
                if (objVM != null)
                {
                    newVal = new SpecTypeSourceID(specType, specTypeId, objVM.SrcObjID);
                }
                else
                {
                    newVal = new SpecTypeSourceID(specType, specTypeId);
                }
            }
            else
            {
                newVal = specType;
            }

            SetPropSourceID(newVal, bCallUpdate);
        }
        void Update_PropHeader()
        {
            string strHeader = string.Empty;
            if (this.SelectedNode == null)
            {
                strHeader = "Свойства: проекционный вид";
            }
            else
            {
                strHeader = "Свойства: " + this.SelectedNode.DisplayName;
            }
            PropHeader = strHeader;
        }

        void Update_PropVMCollection()
        {
            Dictionary<PropertyID, KmProjectionPropertyViewModel> props = new Dictionary<PropertyID, KmProjectionPropertyViewModel>();

            foreach (var vm in m_PropVMColl)
            {
                props.Add(vm.PropID, vm);
            }

            if (m_PropVMColl.Count > 0 && PropSourceID.Equals(m_PropVMColl.First().PropID.PropSourceID))
            {
                foreach (var vm in m_PropVMColl)
                {
                    vm.Update();
                    props.Remove(vm.PropID);
                }
            }
            else
            {
                foreach (var propID in PropSourceID.GetPropIDList())
                {
                    KmProjectionPropertyViewModel vm = new KmProjectionPropertyViewModel(this, propID);
                    m_PropVMColl.Add(vm);
                }
            }

            foreach (var p in props)
            {
                m_PropVMColl.Remove(p.Value);
            }

            this.m_GroupParameters = (PropSourceID.PropertySource == PropertySourceID.ePropertySource.Projection);

            RaiseCmdsCanExecute();
        }

        void OnStateChanged(object sender, EventArgs e)
        {
            var state = StateManager.CurrentState;
            state.SeekStart();
            if (read(state).IsSuccess())
            {
                Update_PropVMCollection();

                Update_TreeNodePropertiesOverriden();

                UpdateProjViewIncludedObjects();
                UpdateProjViewObjData();
            }

            StatesCount = $"{StateManager.CurrentStateIndex + 1}/{StateManager.TotalStatesCount}";
        }

        public void AddState()
        {
            McStream state = new McStream();
            if (write(state).IsSuccess())
            {
                m_StateManager.AddState(state);
            }
        }

        hresult write(McStream stream)
        {
            hresult res = ProjSettings.write(stream, true);
            if (!res.IsSuccess())
                return res;

            res = (m_SelectedNode == null ? new SpecTypeID(String.Empty, String.Empty) : m_SelectedNode.SpecTypeID).write(stream);
            if (!res.IsSuccess())
                return res;

            var objID = McObjectId.Null;
            ObjectViewModel objViewModel = m_SelectedNode as ObjectViewModel;
            if (objViewModel != null)
            {
                objID = objViewModel.SrcObjID;
            }
            stream.PutId(objID);

            return hresult.s_Ok;
        }

        hresult read(McStream stream)
        {
            hresult res = ProjSettings.read(stream);
            if (!res.IsSuccess())
                return res;

            var type = new SpecTypeID(String.Empty, String.Empty);
            res = type.read(stream);
            if (!res.IsSuccess())
                return res;

            var objID = new McObjectId();
            if (!stream.GetId(ref objID))
                return hresult.e_Fail;

            ObjectTypeViewModel objectType;
            if (m_TypeIDToViewModelDict.TryGetValue(type, out objectType))
            {
                if (objID != McObjectId.Null)
                {
                    TreeNodeBase treeNode;
                    if (objectType.IdToTreeNodeDict.TryGetValue(objID, out treeNode))
                    {
                        SetSelectedNode(treeNode, false);
                    }
                }
                else
                {
                    SetSelectedNode(objectType, false);
                }
            }
            else
            {
                SetSelectedNode(null, false);
            }
            return res;
        }

        /// <summary>
        /// Вызывает перерисовку интерфейса для команд верхнего тулбарчика.
        /// </summary>
        private void RaiseCmdsCanExecute()
        {
            if (this.m_TopToolbarCommands != null)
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

        public void ClearHighlight()
        {
            m_HighlightHelper.ClearHighlightObjects();
        }

        private void UpdateProjViewObjData()
        {
            if (ProjSettings == null)
                return;

            foreach (McObjectId objID in m_SrcObjIDSet)
            {
                McObjectId prjObj = m_ViewInstance.GetCloneObjIDBySrcObj(objID);
                KmBoltedConnectionInstance projInstKM_Joint = McObjectManager.GetObject(prjObj) as KmBoltedConnectionInstance;
                if (projInstKM_Joint != null)
                {
                    var srcInst = McObjectManager.GetObject(objID) as IKmGenericObjInst;
                    if (srcInst != null)
                    {
                        IKmGenericMetaObj metaObject = null;
                        if (srcInst.KmO != null)
                        {
                            metaObject = srcInst.KmO.MetaObj;
                        }
                        if (metaObject != null)
                        {
                            var typeId = new SpecTypeID(metaObject.BaseTypeID, metaObject.ObjectTypeID);
                            SpecTypeSettings specTypeSettings;
                            if (ProjSettings.SpecTypeSettingsDict.TryGetValue(typeId, out specTypeSettings))
                            {
                                bool bHolesWasSet;
                                bool bShowHoles = specTypeSettings.GetShowHoles(objID, out bHolesWasSet);
                                if (bShowHoles != projInstKM_Joint.EnableHoles)
                                {
                                    projInstKM_Joint.EnableHoles = bShowHoles;
                                    McObjectManager.UpdateAll();
                                }
                            }
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Обход экземпляров обобщающего объекта в мультиаскадной модели проекционного вида (McKm_ProjectionView) в составе документа.
        /// Получение экземпляров дочерних обобщающих объектов и геометрии, привязанной к нему.
        /// </summary>
        /// <remarks>
        /// Внимание!!!
        /// Очень сильная зависимость от структуры в словаре библиотеки!
        /// </remarks>
        void ReadObjectsFromProjView()
        {
            m_SrcObjIDSet.Clear();
            m_TypeIDToViewModelDict.Clear();
            m_ObjTypesColl.Clear();

            try
            {
                if (m_ViewInstance == null)
                    return;

                HashSet<McObjectId> resObjIDSet = null;

                HashSet<McObjectId> origObjCol = m_ViewInstance.GetAllObjsInProjView();
                if (origObjCol != null && origObjCol.Count > 0)
                {
                    resObjIDSet = origObjCol.ToHashSet();
                }

                if (resObjIDSet != null)
                {
                    m_SrcObjIDSet = resObjIDSet;
                }

                Dictionary<SpecTypeID, List<GenericObjInstData>> objInstData = new Dictionary<SpecTypeID, List<GenericObjInstData>>();
                foreach (McObjectId objID in m_SrcObjIDSet)
                {
                    GenericObjInstData objInst = GetGenericObjInstData(m_ViewInstance, objID);

                    if ((objInst != null) && (objInst.TypeID != null))
                    {
                        if ((objInstData.ContainsKey(objInst.TypeID) == false) || (objInstData[objInst.TypeID] == null))
                        {
                            objInstData[objInst.TypeID] = new List<GenericObjInstData>();
                        }
                        objInstData[objInst.TypeID].Add(objInst);
                    }
                }

                foreach (var type in objInstData.Keys)
                {
                    if ((type != null) && (objInstData[type] != null))
                    {
                        objInstData[type].Sort((GenericObjInstData x, GenericObjInstData y) => {
                            return AlphanumComparatorFast.Compare(x.PartPosition, y.PartPosition);
                        });
                        foreach (GenericObjInstData objItem in objInstData[type])
                        {
                            if (objItem != null)
                            {
                                AddObjectFromProjView(objItem);
                            }
                        }
                    }
                }// end foreach (var type in objInstData.Keys)

            }// end try  
            catch
            {
            }// end catch
            finally
            {
                NoObjectsForProjView = m_ObjTypesColl.Count == 0;

                this.UpdateProjViewIncludedObjects();

                foreach (ObjectTypeViewModel node in m_ObjTypesColl)
                {
                    if (node != null)
                    {
                        //логика построения путей линий в дереве - дополнительная вспомогательная графическая информация для лучшего понимания структуры дерева.
                        IPathLinesUtils.BuildPathLines(node as IPathLinesTreeNode);
                        node.UpdateChildrenVisibility();
                    }
                }
            }//end finally

        }//end void ReadObjectsFromProjView{...}

        bool AddObjectFromProjView(GenericObjInstData objInstData)
        {
            if (objInstData == null)
            {
                return false;
            }
            if (objInstData.TypeID == null)
            {
                return false;
            }

            ObjectTypeViewModel objType = null;

            if (m_TypeIDToViewModelDict.ContainsKey(objInstData.TypeID))
            {
                objType = m_TypeIDToViewModelDict[objInstData.TypeID];
            }

            if (objType == null)
            {
                // Если старый тип с таким ID был, создаем новый тип узла - id тот же, а описание - новое
                objType = new ObjectTypeViewModel(this, objInstData.TypeID, objInstData.LocalizedPluralParentType, objInstData.LocalizedPluralObjType);
                m_TypeIDToViewModelDict[objInstData.TypeID] = objType;
                m_ObjTypesColl.Add(objType);
            }

            if (objType == null)
            {
                return false;
            }

            ObjectViewModel objViewModel = new ObjectViewModel(this, objType, objInstData, objType.ChildNodesCollView.Count + 1);
            objType.AddChildNode(objViewModel);

            return true;
        }

        #region getters
        /// <summary>
        /// Выполняет считывание варьируемого набора реквизитов параметрической части типового обобщающего объекта - 
        /// - поставочного комплекта виртуальной сборки 3D-модели.
        /// </summary>
        /// <param name="srcObjInstID">Обобщающий объект поставочный комплект - сборка, содержашая экземпляры типового объекта наименование.</param>
        /// <returns>Набор реквизитов параметрической части объекта.</returns>
        private GenericObjInstData GetGenericObjInstData(KmViewInstance viewInst, McObjectId srcObjInstID)
        {
            if (viewInst == null)
                return null;

            IKmGenericObjInst objInst = McObjectManager.GetObject(srcObjInstID) as IKmGenericObjInst;
            if (objInst == null)
            {
                 return null;
            }

            //сборочная единица - контейнер типового объекта наименование.
            IKmGenericMetaObj metaObj = null;
            if (objInst.KmO != null)
            {
                metaObj = objInst.KmO.MetaObj;
            }
            if (metaObj == null)
            {
                 return null;
            }

            //получаем идентификатор типа обобщающего объекта - 
            //данный идентификатор будем использовать для построения иерархии объектов.
            var typeid = new SpecTypeID(metaObj.BaseTypeID, metaObj.ObjectTypeID);

            var strName = metaObj.GetInfoName();
            var strPartPosition = metaObj.PartPosition;

            var strLocalizedObjType = string.Empty;
            var strLocalizedPluralObjType = string.Empty;
            var strLocalizedPluralParentType = string.Empty;

            RfElementType.RfTypeData objTypeData;
            if (metaObj.TryGetSubType(out objTypeData))
            {
                if (objTypeData != null)
                {
                    strLocalizedObjType = objTypeData.m_sLocalName;
                    strLocalizedPluralObjType = objTypeData.m_sPluralName;

                    if (objTypeData.Parent != null)
                    {
                        var objParentData = objTypeData.Parent.TypeData;
                        if (objParentData != null)
                        {
                            strLocalizedPluralParentType = objParentData.m_sPluralName;
                        }
                    }
                }
            }
            GenericObjInstData objInstData = new GenericObjInstData(srcObjInstID, viewInst.GetCloneObjIDBySrcObj(srcObjInstID),
                typeid,
                strLocalizedPluralParentType,
                strLocalizedObjType,
                strLocalizedPluralObjType,
                strPartPosition,
                strName
                );

            return objInstData;
        }

        #endregion

        private void UpdateProjViewIncludedObjects()
        {
            m_iObjsIncludedStateRev++;
            if (OnProjViewIncludedObjectsChanged != null)
            {
                OnProjViewIncludedObjectsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Задает объект оригинала, как включенный в реальную отображаемую модель на виде.
        /// </summary>
        /// <param name="typeID">Тип obj-объекта.</param>
        /// <param name="objID">Идентификатор obj-объекта.</param>
        /// <param name="bInclude">Флаг участия.</param>
        public void IncludeObjectInProjView(SpecTypeID typeID, McObjectId objID, bool bInclude)
        {
            try
            {
                if (ProjSettings == null)
                    return;
                SpecTypeSettings setting;
                if (!ProjSettings.SpecTypeSettingsDict.TryGetValue(typeID, out setting))
                    return;

                if (setting.GetIsIncluded(objID) != bInclude)
                {
                    setting.SetIsIncluded(objID, bInclude);
                    AddState();
                }

            }// end try  
            catch
            {
            }// end catch
            finally
            {
                UpdateProjViewIncludedObjects();
            }//end
        }//end void IncludeObjectInProjView{...}

        /// <summary>
        /// Задает объект оригинала, как включенный в реальную отображаемую модель на виде.
        /// </summary>
        /// <param name="typeID">Тип obj-объекта.</param>
        /// <param name="bInclude">Флаг участия.</param>
        public void IncludeObjectsByTypeInProjView(SpecTypeID typeID, bool bInclude)
        {
            try
            {
                if (typeID == null)
                    return;
                if (ProjSettings == null)
                    return;
                SpecTypeSettings setting;
                if (!ProjSettings.SpecTypeSettingsDict.TryGetValue(typeID, out setting))
                    return;

                bool bInProjView, bAllObjectsInProjViewSetting;
                setting.GetIsIncluded(out bInProjView, out bAllObjectsInProjViewSetting);

                if (bInProjView != bInclude)
                {
                    setting.SetIsIncluded(bInclude);
                    AddState();
                }

            }// end try  
            catch
            {
            }// end catch
            finally
            {
                UpdateProjViewIncludedObjects();
            }//end
        }//end void IncludeObjectsByTypeInProjView{...}

        /// <summary>
        /// Выполняет проверку участия объекта оригинала в текущей отображаемой модели.
        /// </summary>
        /// <param name="typeID">Тип obj-объекта.</param>
        /// <param name="objID">Идентификатор obj-объекта.</param>
        public bool IsObjectIncludedInProjView(SpecTypeID typeID, McObjectId objID)
        {
            //Проверяем, включено ли в проекционный вид - если включен тип, то можем установить его во всех вхождениях!!!
            if (ProjSettings == null)
                return false;
            SpecTypeSettings setting;
            if (!ProjSettings.SpecTypeSettingsDict.TryGetValue(typeID, out setting))
                return false;

            return setting.GetIsIncluded(objID);
        }//end bool IsObjectIncludedInProjView{...}

        #endregion

        #region Destructor

        /// <summary>
        /// Деструктор класса.
        /// </summary>
        ~KmProjectionView_DialogViewModel()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Освобождение ресурсов KmProjectionView_DialogViewModel.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool m_bDisposed = false;
        protected virtual void Dispose(Boolean disposing)
        {
            if (m_bDisposed)
                return;
            if (disposing)
                ClearHighlight();
            m_bDisposed = true;
        }
        #endregion
    }
}
