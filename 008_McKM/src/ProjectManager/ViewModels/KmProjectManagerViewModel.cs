using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelvira;
using Pelvira.Projects;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;
using McKM.UI;
using System.Windows.Media;

namespace McKM.ProjectManager.ViewModels
{
    /// <summary>
    /// Owns the set of selected tree nodes behind the ITreeViewMultiselectionViewModel contract.
    /// SelectionStartItem is the anchor that the Ctrl and Shift selection methods read and update.
    /// </summary>
    public class KmProjectManagerViewModel : ViewModelBase, ITreeViewMultiselectionViewModel
    {
        #region Члены класса
        
        /// <summary>
        /// Счетчик ревизий дерева проекта. Увеличивается при каждой синхронизации дерева с проектом.
        /// </summary>
        public static long ProjectTreeRevision = 0;


        /// <summary>
        /// Filled once in the constructor in the order AC, RF, KM, KMD. At the top level, Shift
        /// range selection uses positions in this collection as display order, so reordering these
        /// adds changes which roots a range covers.
        /// </summary>
        private ObservableCollection<KmRootNodeViewModel> m_roots = new ObservableCollection<KmRootNodeViewModel>();

        /// <summary>
        /// Holds the toolbar entries in display order. Two null entries are added on purpose.
        /// RefreshTopToolbarCommands casts each entry with "as CommandItem", so nulls and other
        /// ICommandItem types are passed over without error.
        /// </summary>
        private List<ICommandItem> m_TopToolbarCommands = new List<ICommandItem>();

        /// <summary>
        /// The delete, cut, copy and paste commands are held in fields so the same instances appear
        /// both in the toolbar list and in the matching public properties. Refreshing the toolbar
        /// therefore also updates the state these properties expose.
        /// </summary>
        private ICommandItem m_DeleteCommand;
        private ICommandItem m_CutCommand;
        private ICommandItem m_CopyCommand;
        private ICommandItem m_PasteCommand;

        /// <summary>
        /// Commands offered for length properties of meta objects. CommandShowObjLengthSetFrom and
        /// CommandGetLengthFromObject are also created for the RF list below, but as separate
        /// instances, so state held by one instance is not shared with the other.
        /// </summary>
        private List<ThemedCommandItem> m_MetaObject_LengthProperty_Commands = new List<ThemedCommandItem>()
        {
            new Command_KmMetaObj_ClearLengthOverriding(),
            new CommandShowObjLengthSetFrom(),
            new CommandGetLengthFromObject(),
        };

        private List<ThemedCommandItem> m_RF_LengthProperty_Commands = new List<ThemedCommandItem>()
        {
            new Command_RfMetaObj_ClearLengthOverriding(),
            new CommandShowObjLengthSetFrom(),
            new CommandGetLengthFromObject(),
        };

        /// <summary>
        /// Single-command lists. The public properties return the list objects themselves, cast to
        /// IEnumerable, not copies.
        /// </summary>
        private List<ThemedCommandItem> m_CountProperty_Commands = new List<ThemedCommandItem>()
        {
            new CommandClearCountOverriding(),
        };

        private List<ThemedCommandItem> m_ClearPropertyOverriding_Commands = new List<ThemedCommandItem>()
        {
            new CommandClearPropertyOverriding(),
        };

        private List<ThemedCommandItem> m_ClearMassOverriding_Commands = new List<ThemedCommandItem>()
        {
            new CommandClearMassOverriding(),
        };


        /// <summary>
        /// Kept in step with the selection set only by OnChangeSelectedItemsHashSet. It is non-null
        /// only when the set holds exactly one item and that item is a KmNodeViewModel.
        /// </summary>
        private KmNodeViewModel m_SingleSelectedKmNodeVM; // Установленный ProjectNode, который является единственным выделенным на текущий момент.

        /// <summary>
        /// As a HashSet it holds each node at most once and keeps no insertion order. The list from
        /// GetSelectedNodesList therefore has no guaranteed order.
        /// </summary>
        private HashSet<TreeViewModel> m_SelectedItems = new HashSet<TreeViewModel>(); // Для реализации мультивыделения.
        /// <summary>
        /// Anchor for Shift range selection. SelectMultipleItemsContinuously reads it in place of
        /// its own start argument.
        /// </summary>
        private TreeViewModel m_SelectionStartItem; // Для реализации мультивыделения нажатием Shift.

        /// <summary>
        /// Both counts are updated step by step on each add or remove, not recounted from the set.
        /// They are correct only while every change to the selection goes through
        /// AddToMultiselection and RemoveFromMultiselection.
        /// </summary>
        private int m_CopyAllowed_SelectedNodesCount; // Кол-во выделенных узлов, для которых доступен элемент "Копировать"
        private int m_CutAllowed_SelectedNodesCount; // Кол-во выделенных узлов, для которых доступен элемент "Вырезать"

        /// <summary>
        /// Default rounding precision. A new value is pushed to every root through the Precision
        /// setter.
        /// </summary>
        private int m_Precision = 4;

        /// <summary>
        /// Backing field for IsInCommand. A change in it triggers a toolbar CanExecute refresh.
        /// </summary>
        private bool m_IsInCommand;

        /// <summary>
        /// Starts as true. The first theme change replaces it with ImageStore.UseDarkImage.
        /// </summary>
        private bool m_bUseDarkForeground = true;


        #region ActiveGroupPath

		/// <summary>
		/// Static and shared by all instances. Synchronize rebuilds it to hold the active group's
		/// ID and the IDs of all its parent groups up to the top.
		/// </summary>
		public static HashSet<Guid> sActiveGroupPathIDs = new HashSet<Guid>();
        /// <summary>
        /// Project type of the active group. Synchronize sets it back to Unk when there is no
        /// project or no active group.
        /// </summary>
        public static KmProject.PrjType sActiveGroupPrjType = KmProject.PrjType.Unk;

        /// <summary>
        /// Starting color only. _OnThemeChanged replaces it with one of two fixed colors, chosen by
        /// the dark-image flag.
        /// </summary>
        private Color m_ActiveGroupPathLinesColor = System.Windows.Media.Colors.Yellow;
        /// <summary>
        /// Stays null until the first theme change builds a frozen brush from
        /// ActiveGroupPathLinesColor.
        /// </summary>
        private SolidColorBrush m_ActiveGroupPathLinesBrush;

        #endregion


        public static MultipleNodesOperationInfo sMultipleNodesOperationInfo = new MultipleNodesOperationInfo();

        public static MultipleNodesOperationInfo sMultipleNodesForDelete = new MultipleNodesOperationInfo();

        /// <summary>The node cut or copied in a project tree, to paste in any of them.</summary>
        public static CutCopyNode CutCopyNode { get; set; }


        /// <summary>
        /// Stays null until _OnThemeChanged assigns the eraser image from ImageStore.
        /// </summary>
        private ImageSource m_EraserImageSource;


        public static KmHighlightHelper sProjNodesHighlightHelper = new KmHighlightHelper();  // Подсвечивает объекты, которые выбраны в дереве проекта

        #endregion

        #region Конструктор

        /// <summary>
        /// Builds the four roots from one project, creates the shared edit commands, fills the
        /// toolbar and subscribes to theme changes. Theme-dependent values such as the brush and
        /// eraser image are not set here. They are first filled when a theme change is raised,
        /// which the first Synchronize call does.
        /// </summary>
        public KmProjectManagerViewModel(KmProject prj)
        {

            // Each root receives this view model, so nodes under it can reach the shared selection
            // and commands.
            m_roots.Add(new KmRootNodeViewModel(prj, KmProject.PrjType.AC, this));
            m_roots.Add(new KmRootNodeViewModel(prj, KmProject.PrjType.RF, this));
            m_roots.Add(new KmRootNodeViewModel(prj, KmProject.PrjType.KM, this));
            m_roots.Add(new KmRootNodeViewModel(prj, KmProject.PrjType.KMD, this));


			// The commands must exist before the toolbar list is filled, because the list stores
			// these same references.
			m_DeleteCommand = new CommandDeleteSelectedNodes();
			m_CutCommand = new CommandCutSelectedNodes();
			m_CopyCommand = new CommandCopySelectedNodes();
			m_PasteCommand = new CommandPasteSelectedNodes();


            // ToolBar

            m_TopToolbarCommands.Add(new CommandCreateProjectUnit());
            // A null placeholder in the toolbar list. It is skipped when CanExecute is refreshed.
            m_TopToolbarCommands.Add(null);
            m_TopToolbarCommands.Add(m_DeleteCommand);
            m_TopToolbarCommands.Add(m_CutCommand);
            m_TopToolbarCommands.Add(m_CopyCommand);
            m_TopToolbarCommands.Add(m_PasteCommand);
            m_TopToolbarCommands.Add(null);
            m_TopToolbarCommands.Add(new CommandSelectedNodeEdit());
            m_TopToolbarCommands.Add(new CommandRfSpecSettings());

            // The subscription routes every later theme switch to _OnThemeChanged for this
            // instance. This class does not unsubscribe.
            KmPMHelper.OnThemeChanged += OnThemeChanged; // Подписываем на смену темы

            ImageStore.Update_UseDarkUmagesInternalValue();
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Коллекция для отображения корневых папок дерева проекта
        /// </summary>
        public ObservableCollection<KmRootNodeViewModel> Roots { get { return m_roots; } }
        
        /// <summary>
        /// Перечисление команд верхнего ToolBar
        /// </summary>
        public IEnumerable<ICommandItem> TopToolbarCommands { get { return m_TopToolbarCommands; } }

        #region Команды

        /// <summary>
        /// Команда "Удалить выделенные узлы"
        /// </summary>
        public ICommandItem DeleteCommand { get => m_DeleteCommand; }

        /// <summary>
        /// Команда "Вырезать выделенные узлы"
        /// </summary>
        public ICommandItem CutCommand { get => m_CutCommand; }

        /// <summary>
        /// Команда "Копировать выделенные узлы"
        /// </summary>
        public ICommandItem CopyCommand { get => m_CopyCommand; }

        /// <summary>
        /// Команда "Вставить выделенные узлы"
        /// </summary>
        public ICommandItem PasteCommand { get => m_PasteCommand; }

        /// <summary>
        /// Перечисление команд для навигационных св-в с типом Length
        /// </summary>
        public IEnumerable<ThemedCommandItem> MetaObject_LengthProperty_Commands { get => m_MetaObject_LengthProperty_Commands; }

        /// <summary>
        /// Перечисление команд для св-ва "Длина" у спецификации РФ
        /// </summary>
        public IEnumerable<ThemedCommandItem> RF_LengthProperty_Commands { get => m_RF_LengthProperty_Commands; }

        /// <summary>
        /// Перечисление команд для св-ва "Количество" у спецификации
        /// </summary>
        public IEnumerable<ThemedCommandItem> CountProperty_Commands { get => m_CountProperty_Commands; }

        /// <summary>
        /// Перечисление команд для для очистки переопределений при вызове щелч. по дереву проекта на навигационных св-вах
        /// </summary>
        public IEnumerable<ThemedCommandItem> ClearPropertyOverriding_Commands {  get => m_ClearPropertyOverriding_Commands; }

        /// <summary>
        /// Commands for clearing an overridden mass value. The list is exposed as it stands, with
        /// no copy.
        /// </summary>
        public IEnumerable<ThemedCommandItem> ClearMassOverriding_Commands {  get => m_ClearMassOverriding_Commands; }

        #endregion


        /// <summary>
        /// Единственный выделенный узел дерева (null, если выделен не один узел).
        /// </summary>
        public KmNodeViewModel SingleSelectedKmNodeVM
        {
            // The setter is private. Only OnChangeSelectedItemsHashSet assigns it, and it raises
            // change notification only when the reference actually changes.
            get => m_SingleSelectedKmNodeVM;
            private set
            {
                if (value != m_SingleSelectedKmNodeVM)
                {
                    m_SingleSelectedKmNodeVM = value;
                    NotifyPropertyChanged(() => SingleSelectedKmNodeVM);
                }
            }
        }


        #region ActiveGroupPath

        /// <summary>
        /// Цвет линий пути активной группы
        /// </summary>
        public Color ActiveGroupPathLinesColor
        {
            get => m_ActiveGroupPathLinesColor;
            // Unlike most setters here, this one raises change notification even when the color is
            // unchanged, so every theme switch re-notifies bindings.
            protected set
            {
                m_ActiveGroupPathLinesColor = value;
                NotifyPropertyChanged(() => ActiveGroupPathLinesColor);
            }
        }

        public SolidColorBrush ActiveGroupPathLinesBrush
        {
            get => m_ActiveGroupPathLinesBrush;
            // Assigned by _OnThemeChanged, which creates a new brush on each call. Change
            // notification is therefore raised on every theme switch.
            protected set
            {
                m_ActiveGroupPathLinesBrush = value;
                NotifyPropertyChanged(() => ActiveGroupPathLinesBrush);
            }
        }

        #endregion


        /// <summary>
        /// Объект начала мультивыделения.
        /// </summary>
        public TreeViewModel SelectionStartItem
        {
            get => m_SelectionStartItem;
            private set
            {
                // Compares references. Reassigning the same node raises no notification.
                if (value != m_SelectionStartItem)
                {
                    m_SelectionStartItem = value;
                    NotifyPropertyChanged(() => SelectionStartItem);
                }
            }
        }


        /// <summary>
        /// Возвращает кол-во выделенных узлов
        /// </summary>
        public int SelectedItemsCount

        {
            // Returns 0 if the set is missing. It counts every entry, including entries that are
            // not KmNodeViewModel.
            get {
                if (m_SelectedItems != null)
                    return m_SelectedItems.Count;

                return 0;
            }
        }


        /// <summary>
        /// Кол-во выделенных узлов, для которых доступен элемент "Копировать"
        /// </summary>
        public int CopyAllowed_SelectedNodesCount
        {
            get => m_CopyAllowed_SelectedNodesCount;
            // Assigned only from OnChangeSelectedItemsHashSet, after the value has been clamped to
            // zero or more.
            private set
            {
                if (value != m_CopyAllowed_SelectedNodesCount)
                {
                    m_CopyAllowed_SelectedNodesCount = value;
                    NotifyPropertyChanged(() => CopyAllowed_SelectedNodesCount);
                }
            }
        }

        /// <summary>
        /// Кол-во выделенных узлов, для которых доступен элемент "Вырезать"
        /// </summary>
        public int CutAllowed_SelectedNodesCount
        {
            get => m_CutAllowed_SelectedNodesCount;
            // Same rules as the copy counter: private setter, clamped to zero or more, and
            // notification only on a real change.
            private set
            {
                if (value != m_CutAllowed_SelectedNodesCount)
                {
                    m_CutAllowed_SelectedNodesCount = value;
                    NotifyPropertyChanged(() => CutAllowed_SelectedNodesCount);
                }
            }
        }

        /// <summary>
        /// Получение и установка точности округления.
        /// </summary>
        public int Precision
        {
            get => m_Precision;
            set
            {
                // On a real change, each non-null root is told through OnPrecisionChanged before
                // this property's own change notification is raised. The roots have already been
                // updated when bindings re-read Precision.
                if (value != m_Precision)
                {
                    m_Precision = value;
                    if (m_roots != null)
                    {
                        foreach (KmRootNodeViewModel root in m_roots)
                        {
                            if (root != null)
                                root.OnPrecisionChanged();
                        }
                    }
                    NotifyPropertyChanged(() => Precision);
                }
            }
        }


        /// <summary>
        /// Флаг запуска выполнения команды - true - в режиме выполнения команды
        /// </summary>
        public bool IsInCommand
        {
            get => m_IsInCommand;
            set
            {
                if (value != m_IsInCommand)
                {
                    // The value is stored before the toolbar refresh, so commands that re-query
                    // CanExecute see the new mode.
                    m_IsInCommand = value;

                    NotifyPropertyChanged(() => IsInCommand);

                    // Runs only when the flag actually flips. Setting the same value again does
                    // not refresh the toolbar.
                    RefreshTopToolbarCommands();
                }
            }
        }


        /// <summary>
        /// Используем ли темный Foreground (для ToolBar).
        /// </summary>
        public bool UseDarkForeground
        {
            get => m_bUseDarkForeground;
            set
            {
                // Written from _OnThemeChanged with ImageStore.UseDarkImage. It raises
                // notification only on a real change.
                if (value != m_bUseDarkForeground)
                {
                    m_bUseDarkForeground = value;
                    NotifyPropertyChanged(() => UseDarkForeground);
                }
            }
        }


        /// <summary>
        /// Разрешен ли режим 3D.
        /// </summary>
        public bool Is3DAllowed => KmMain.Is3dAllowed;

        /// <summary>
        /// Текущее значение режима 3D.
        /// Обращаем внимание, что не только параметр 1051, но и настройка KmProject.Is3dMode
        /// определяет - 3d или 2d.
        /// </summary>
        public bool Is3DMode
        {
            get
            {
                // Reads the current project on each access. The value is not cached.
                KmProject prj = KmProject.TryGetCurrent();
                // True only if a current project exists, its Is3dMode is true and parameter 1051
                // is true. If any one of the three is false, the result is false.
                return prj != null && prj.Is3dMode && McParamManager.GetBoolParam(1051);
            }
            set
            {
                // Without a current project the setter does nothing and raises no notification.
                KmProject prj = KmProject.TryGetCurrent();
                // The setter compares against prj.Is3dMode, not against the getter's combined
                // result. When the project flag already equals the value, parameter 1051 is left
                // unchanged even if it differs.
                if (prj != null && value != prj.Is3dMode)
                {
                    prj.Is3dMode = value;
                    // Parameter 1051 is written only when it differs from the new project flag.
                    // Example: with the project flag false and the parameter already true, setting
                    // true changes the project flag but does not write the parameter.
                    if (McParamManager.GetBoolParam(1051) != prj.Is3dMode)
                        McParamManager.SetParam(value, 1051);

                    NotifyPropertyChanged(() => Is3DMode);
                }
            }
        }


        /// <summary>
        /// Иконка ластика для очистки фильтров.
        /// </summary>
        public ImageSource EraserImage
        {
            get => m_EraserImageSource;
            protected set
            {
                // Change notification is raised only when the image reference changes.
                if (value != m_EraserImageSource)
                {
                    m_EraserImageSource = value;
                    NotifyPropertyChanged(() => EraserImage);
                }
            }
        }

        #endregion

        #region Методы    

        /// <summary>
        /// Получить список выделенных узлов
        /// </summary>
        public List<TreeViewModel> GetSelectedNodesList()
        {
            // Returns a new list, so the caller can change the selection while iterating the
            // result without touching the live set.
            List<TreeViewModel> lst = new List<TreeViewModel>();

            if (m_SelectedItems != null)
                lst.AddRange(m_SelectedItems);

            return lst;
        }


        /// <summary>
        /// Выделение узла (одиночное, без учета клавиш Ctrl или Shift).
        /// </summary>
        public void SelectSingleItem(TreeViewModel treeNodeViewModel)
		{
			// Clears the whole current selection first. Selecting a node after a multiselection
			// therefore leaves only this node selected.
			DeSelectAllItems();
            if (treeNodeViewModel != null)
                treeNodeViewModel.IsSelected = true;

            // The anchor for later Shift selection becomes this node. A null argument also sets
            // the anchor to null, after everything has been deselected.
            SelectionStartItem = treeNodeViewModel; 
		}


        /// <summary>
        /// Множественный выбор случайно по Ctrl.
        /// </summary>
		public void SelectMultipleItemsRandomly(TreeViewModel treeNodeViewModel)
		{
			if (treeNodeViewModel == null)
				return;
			
			if (m_SelectedItems == null)
				return;

			// Ctrl click toggles the node. Clicking a selected node deselects it.
			treeNodeViewModel.IsSelected = !treeNodeViewModel.IsSelected;

			// The anchor is set only when none exists and the node has just become selected. An
			// existing anchor is kept even when this click deselected it.
			if (SelectionStartItem == null && treeNodeViewModel.IsSelected)
			{
				SelectionStartItem = treeNodeViewModel;
			}
			else if (m_SelectedItems.Count == 0)
			{
				SelectionStartItem = null;
			}
		}


        /// <summary>
        /// Множественный выбор по Shift.
        /// </summary>
        public void SelectMultipleItemsContinuously(TreeViewModel startNodeViewModel, TreeViewModel endNodeViewModel)
		{
			// The range start is the stored anchor, not the startNodeViewModel argument. Both ends
			// must be KmNodeViewModel instances, otherwise nothing happens.
			KmNodeViewModel startNode = SelectionStartItem as KmNodeViewModel;
			if (startNode == null)
				return;

            KmNodeViewModel endNode = endNodeViewModel as KmNodeViewModel;
			if (endNode == null)
				return;

            // A range whose start and end are the same node becomes a plain single selection,
            // which also resets the anchor.
            if (startNode == endNode)
			{
				SelectSingleItem(endNode);
				return;
			}


            // Получаем индексы начальной и конечной ноды в контейнерах дочерних элементов родителей.
            // Когда мы идем по индексам мы полагаемся на порядок отображения childrennodes дерева по умолчанию.

            Dictionary<object, int> startNodeChildrenIndexesDict = new Dictionary<object, int>();

            // First upward walk, from the start node. For each container on its path (a parent
            // node, or this view model for a root in Roots), it records the index of the child the
            // path passes through, and depthStart counts the ancestors. Example: start is child 0
            // of node B, B is child 2 of root Roots[1]. The result is {B:0, Roots[1]:2, this:1}
            // with depthStart = 2.
            int depthStart = 0;
            KmNodeViewModel curNode = startNode;
            KmNodeViewModel parentNode = null;
            do
            {
                parentNode = curNode.Parent;

                if (parentNode != null)
                    depthStart++;

                int indexInParent = -1;
                object parentObj = null;
                if (parentNode != null)
                {
                    // A parent without EditableChildrenView records no index. The walk still
                    // continues upward through it.
                    if (parentNode.EditableChildrenView != null)
                    {
                        parentObj = parentNode;
                        indexInParent = parentNode.EditableChildrenView.IndexOf(curNode);
                    }
                }
                else
                {
                    // A node with no parent is indexed against Roots only if it is one of the four
                    // roots held here. A parentless node outside Roots records nothing.
                    KmRootNodeViewModel tmp = curNode as KmRootNodeViewModel;
                    if (tmp != null && Roots != null && Roots.Contains(tmp))
                    {
                        parentObj = this;
                        indexInParent = Roots.IndexOf(tmp);
                    }
                }

                if (parentObj != null && indexInParent >= 0)
                    startNodeChildrenIndexesDict[parentObj] = indexInParent;

                curNode = parentNode;
            }
            while (parentNode != null);


			// Находим первый общий родитель у 2-х нод
			object commonParentNodeStorage = null; 
            int startCommonNodeIndex = -1;
            int endCommonNodeIndex = -1;
            int depthEnd = 0;

            // Second upward walk, from the end node. It stops at the first container that the
            // start node's path also passed through, which is the deepest common container. It
            // keeps both ends' child indexes there.
            curNode = endNode;
            parentNode = null;

            do
            {
                parentNode = curNode.Parent;

                if (parentNode != null)
                    depthEnd++;

                int indexInParent = -1;
                object parentObj = null;
                if (parentNode != null)
                {
                    if (parentNode.EditableChildrenView != null)
                    {
                        parentObj = parentNode;
                        indexInParent = parentNode.EditableChildrenView.IndexOf(curNode);
                    }
                }
                else
                {
                    KmRootNodeViewModel tmp = curNode as KmRootNodeViewModel;
                    if (tmp != null && Roots != null && Roots.Contains(tmp))
                    {
                        parentObj = this;
                        indexInParent = Roots.IndexOf(tmp);
                    }
                }

                // Because of the break below, only the lowest shared container is used. Higher
                // shared containers are never compared.
                if (parentObj != null && indexInParent >= 0 && startNodeChildrenIndexesDict.ContainsKey(parentObj))
                {
                    if (commonParentNodeStorage == null)
                        commonParentNodeStorage = parentObj;

                    startCommonNodeIndex = startNodeChildrenIndexesDict[parentObj];
                    endCommonNodeIndex = indexInParent;
                    break;
                }

                curNode = parentNode;
            }
            while (parentNode != null);

			// If the two paths share no indexed container, for example when one end is not under a
			// root in Roots, no range is selected.
			if (commonParentNodeStorage == null || startCommonNodeIndex < 0 || endCommonNodeIndex < 0)
			{
				return;
			}

			// Определяем, с какого элемента надо бежать, чтобы выделились все предки
            KmNodeViewModel firstItem = startNode;
            KmNodeViewModel lastItem = endNode;

            // Equal indexes mean both paths pass through the same child of the common container.
            // Since the deepest common container was taken, one end must then be an ancestor of
            // the other, and the shallower end goes first. Example: start has depth 3 and end has
            // depth 2, so end becomes firstItem.
            if (startCommonNodeIndex == endCommonNodeIndex)
			{
				if (depthEnd < depthStart)
				{
					firstItem = endNode;
					lastItem = startNode;
				}
			}
			else if (startCommonNodeIndex > endCommonNodeIndex)
			{
				firstItem = endNode;
				lastItem = startNode;
			}

			// Собираем все родительские ноды, чтобы потом исключить их выделение
			Dictionary<object, ContainerBorders> childrenBorders = new Dictionary<object, ContainerBorders>();
			// Ancestors of firstItem come before it in display order, so they are excluded from
			// the range even though the recursion walks through them.
			HashSet<KmNodeViewModel> ignoreSelectionItemsSet = new HashSet<KmNodeViewModel>();

			// Third upward walk, from firstItem. It marks its ancestors as ignored and stores, for
			// each container on the path, StartIndex as the index of the child the path goes
			// through.
			curNode = firstItem;
            parentNode = null;

			do
			{
				parentNode = curNode.Parent;
				if (parentNode != null)
				{
					ignoreSelectionItemsSet.Add(parentNode);
				}

				int indexInParent = -1;
                object parentObj = null;
                if (parentNode != null)
                {
                    if (parentNode.EditableChildrenView != null)
                    {
                        parentObj = parentNode;
                        indexInParent = parentNode.EditableChildrenView.IndexOf(curNode);
                    }
                }
                else
                {
                    KmRootNodeViewModel tmp = curNode as KmRootNodeViewModel;
                    if (tmp != null && Roots != null && Roots.Contains(tmp))
                    {
                        parentObj = this;
                        indexInParent = Roots.IndexOf(tmp);
                    }
                }

                if (parentObj != null && indexInParent >= 0)
				{
					if (!childrenBorders.ContainsKey(parentObj))
						childrenBorders[parentObj] = new ContainerBorders();

					childrenBorders[parentObj].StartIndex = indexInParent;
				}

				curNode = parentNode;
			}
			while (parentNode != null);

            
			// Идем по нодам вверх от 2-го элемента
			curNode = lastItem;
            parentNode = null;
            do
			{
				parentNode = curNode.Parent;

				int indexInParent = -1;
                object parentObj = null;
                if (parentNode != null)
                {
                    if (parentNode.EditableChildrenView != null)
                    {
                        parentObj = parentNode;
                        indexInParent = parentNode.EditableChildrenView.IndexOf(curNode);
                    }
                }
                else
                {
                    KmRootNodeViewModel tmp = curNode as KmRootNodeViewModel;
                    if (tmp != null && Roots != null && Roots.Contains(tmp))
                    {
                        parentObj = this;
                        indexInParent = Roots.IndexOf(tmp);
                    }
                }

                if (parentObj != null && indexInParent >= 0)
				{
					if (!childrenBorders.ContainsKey(parentObj))
						childrenBorders[parentObj] = new ContainerBorders();

					childrenBorders[parentObj].EndIndex = indexInParent;
				}

				curNode = parentNode;
			}
			while (parentNode != null);
            

            if (commonParentNodeStorage == null)
                commonParentNodeStorage = this;

            if (commonParentNodeStorage == null)
                return;


            // Выделяем нужный диапазон
            HashSet<KmNodeViewModel> itemsSelectionSet = new HashSet<KmNodeViewModel>();


            #region Выделение диапазона

            // The common container is the view model itself when the two ends lie under different
            // roots. The range then spans roots from the first end's root to the last end's root.
            if (commonParentNodeStorage == this)
            {
                int rootsCount = Roots.Count;

                // Nothing to walk when there are no roots.
                if (rootsCount == 0) // на всякий случай
                    return;


                int startChildrenIndex = 0;
                int endChildrenIndex = rootsCount - 1;

                
                // StartIndex and EndIndex come from the two boundary walks. An EndIndex of -1
                // keeps the last root as the end.
                if (childrenBorders.ContainsKey(this))
                {
                    ContainerBorders contentBorders = childrenBorders[this];
                    if (contentBorders != null)
                    {
                        startChildrenIndex = contentBorders.StartIndex;
                        if (contentBorders.EndIndex >= 0)
                        {
                            endChildrenIndex = contentBorders.EndIndex;
                            if (endChildrenIndex >= rootsCount)
                                return;
                        }
                    }

                    if (startChildrenIndex < 0 || endChildrenIndex < 0)
                        return;

                    if (startChildrenIndex > endChildrenIndex)
                        return;
                }


                // Worked example: with firstItem at child 2 of Roots[0] and lastItem at child 1 of
                // Roots[1], the borders are this{0,1}, Roots[0]{2,-1} and Roots[1]{0,1}. Roots[0]
                // is skipped as ignored, its children from 2 to the end are added, Roots[1] is
                // added, and its children 0 and 1 are added.
                for (int i = startChildrenIndex; i <= endChildrenIndex; i++)
                {
                    KmNodeViewModel m_NodeViewModel = Roots.ElementAt(i);

                    if (m_NodeViewModel != null)
                    {
                        if (!ignoreSelectionItemsSet.Contains(m_NodeViewModel) && !itemsSelectionSet.Contains(m_NodeViewModel))
                            itemsSelectionSet.Add(m_NodeViewModel);

                        // Each root is descended even when it is ignored, because the nodes to
                        // select can lie below an ignored ancestor.
                        GetTreeViewItemsForSelection(m_NodeViewModel, ref childrenBorders, ref ignoreSelectionItemsSet, ref lastItem, ref itemsSelectionSet);
                    }
                }
            }
            else
            {
                // For a common container below the roots, only its children within the window are
                // selected. The container itself is an ancestor of firstItem and stays unselected.
                KmNodeViewModel _node = commonParentNodeStorage as KmNodeViewModel;

                if (_node != null)
                    GetTreeViewItemsForSelection(_node, ref childrenBorders, ref ignoreSelectionItemsSet, ref lastItem, ref itemsSelectionSet);
            }

            #endregion


            // Производим само выделение после вычисления выделяемых объектов
            foreach (KmNodeViewModel selItem in itemsSelectionSet)
            {
                if (selItem != null)
                    selItem.SetIsSelected(true, false);
            }


            // One toolbar refresh after the whole range is applied, rather than one per node.
            RefreshTopToolbarCommands();
        }


        /// <summary>
        /// Рекурсивно проходит по нодам от корня до endChildrenIndex.
        /// </summary>
        /// <param name="parentNode">Начальный корневой элемент</param>
        /// <param name="childrenSelectionIndexesDict">Словарь последних индексов для вложенных Контейнеров</param>
        /// <param name="ignoreSelectionItemsSet">Список тех объектов, которые не нужно выделять (их предки, по которым пошло ветвление к выделению ветвему последнего объекта выделения)</param>
        /// <param name="lastItem">Последний объект, который нужно выделить в ветви</param>
        /// <param name="selectionSet">Список выделенных объектов</param>
        private static void GetTreeViewItemsForSelection(KmNodeViewModel parentNode, 
            ref Dictionary<object, ContainerBorders> childrenSelectionIndexesDict,
            ref HashSet<KmNodeViewModel> ignoreSelectionItemsSet,
            ref KmNodeViewModel lastItem,
            ref HashSet<KmNodeViewModel> selectionSet)
        {
            // Depth-first, pre-order walk through EditableChildrenView. Each child within the
            // container's window is added unless it is ignored or already collected, and is then
            // descended. The ref parameters are the same map and sets shared across the whole
            // recursion, and they are changed in place.
            if (childrenSelectionIndexesDict == null)
                return;

            if (ignoreSelectionItemsSet == null)
                return;

            if (selectionSet == null)
                return;

            if (parentNode == null)
                return;

            if (parentNode.EditableChildrenView == null)
                return;

            int editableChildrenCount = parentNode.EditableChildrenView.Count;

            // A container with no children ends this branch.
            if (editableChildrenCount == 0)
                return;

            int startChildrenIndex = 0;
            int endChildrenIndex = editableChildrenCount - 1;


            // Containers that are not on either boundary path have no entry. All their children,
            // from index 0 to Count - 1, are then taken.
            if (childrenSelectionIndexesDict.ContainsKey(parentNode))
            {

                ContainerBorders contentBorders = childrenSelectionIndexesDict[parentNode];
                if (contentBorders != null)
                {
                    startChildrenIndex = contentBorders.StartIndex;
                    if (contentBorders.EndIndex >= 0)
                    {
                        endChildrenIndex = contentBorders.EndIndex;
                        // An EndIndex beyond the current child count abandons this container
                        // entirely instead of clamping it.
                        if (endChildrenIndex >= editableChildrenCount)
                            return;
                    }
                }

                if (startChildrenIndex < 0 || endChildrenIndex < 0)
                    return;

                // An empty or inverted window selects nothing in this container.
                if (startChildrenIndex > endChildrenIndex)
                    return;
            }


            for (int i = startChildrenIndex; i <= endChildrenIndex; i++)
            {
                // The index is a position in the same view that the boundary walks read with
                // IndexOf, so the order used here matches the recorded windows. Entries that are
                // not KmNodeViewModel are skipped.
                KmNodeViewModel m_NodeViewModel = parentNode.EditableChildrenView.GetItemAt(i) as KmNodeViewModel;

                if (m_NodeViewModel != null)
                {
                    if (!ignoreSelectionItemsSet.Contains(m_NodeViewModel) && !selectionSet.Contains(m_NodeViewModel))
                        selectionSet.Add(m_NodeViewModel);


                    // Reaching lastItem stops this level before its descendants and its later
                    // siblings. Outer levels stop on their own, because their EndIndex points at
                    // the ancestor of lastItem.
                    if (m_NodeViewModel == lastItem)
                        break;

                    GetTreeViewItemsForSelection(m_NodeViewModel, ref childrenSelectionIndexesDict, ref ignoreSelectionItemsSet, ref lastItem, ref selectionSet);
                }
            }
        }

        
        /// <summary>
        /// Снимаем выделение со всех треенодов (для одиночного Select).
        /// </summary>
		private void DeSelectAllItems()
		{
			// Loops over a copy so the set can change during the loop, for example through
			// RemoveFromMultiselection. Only KmNodeViewModel entries are deselected.
			if (m_SelectedItems == null)
				return;
			
			if (m_SelectedItems.Count == 0)
				return;

            List<TreeViewModel> itemsCopy = new List<TreeViewModel>();
			itemsCopy.AddRange(m_SelectedItems);

            foreach (TreeViewModel item in itemsCopy)
			{
				if (item != null)
				{
					KmNodeViewModel node = item as KmNodeViewModel;
					if (node != null)
						node.SetIsSelected(false, false);
				}
			}


            // The toolbar is refreshed here only when something was selected, because the early
            // returns above skip this line.
            RefreshTopToolbarCommands();
        }

        #region Мультивыделение и обработка элементов select

        /// <summary>
        /// Добавление в список выделения
        /// </summary>
        public void AddToMultiselection(TreeViewModel item, bool updateToolbarCommands)
		{
            // Adds an item only once. A repeated add returns before the counters change, so a node
            // is never counted twice.
            if (item == null)
                return;

            if (m_SelectedItems == null)
				return;

            if (m_SelectedItems.Contains(item))
                return;


            m_SelectedItems.Add(item);


            // updateToolbarCommands lets callers that change many nodes skip the per-item refresh
            // and call RefreshTopToolbarCommands once at the end.
            OnChangeSelectedItemsHashSet(item, eSelectedItemsSetAction.eItemWasAdded, updateToolbarCommands);
        }

        /// <summary>
        /// Удаление из списока выделения
        /// </summary>
        public void RemoveFromMultiselection(TreeViewModel item, bool updateToolbarCommands)
		{
			// Removing an item that is not in the set returns early, so the copy and cut counters
			// are not decremented for it.
			if (item == null)
				return;

			if (m_SelectedItems == null)
				return;
			
			if (!m_SelectedItems.Contains(item))
				return;


            m_SelectedItems.Remove(item);


            // Called after the set has changed, so the single-selection check below reads the new
            // count.
            OnChangeSelectedItemsHashSet(item, eSelectedItemsSetAction.eItemWasRemoved, updateToolbarCommands);
        }


        /// <summary>
        /// Проверка выделен ли item
        /// </summary>
        public bool IsItemSelected(TreeViewModel item)
		{
            // A null item is reported as not selected.
            if (item == null)
                return false;

            if (m_SelectedItems == null)
				return false;
			
			if (m_SelectedItems.Contains(item))
				return true;


            return false;
		}


        /// <summary>
        /// Действия при изменении набора выделенных узлов.
        /// </summary>
		private void OnChangeSelectedItemsHashSet(TreeViewModel treeNodeViewModel, eSelectedItemsSetAction action, bool updateToolbarCommands)
		{
            // Single selection is recomputed from the set after every change. It becomes null for
            // zero or several items, or when the only item is not a KmNodeViewModel.
            if (m_SelectedItems != null && m_SelectedItems.Count == 1)
            {
                SingleSelectedKmNodeVM = m_SelectedItems.FirstOrDefault() as KmNodeViewModel;
            }
            else
            {
                SingleSelectedKmNodeVM = null;
            }


            

            KmNodeViewModel kmNode = treeNodeViewModel as KmNodeViewModel;

            if (kmNode != null)
            {

                // The counters are adjusted by the node's current AllowCopyCommands and
                // AllowCutCommands values. Example: with a copy count of 2, removing a node that
                // allows copy gives 1, and removing one that does not leaves 2.
                int CopyDiff = CopyAllowed_SelectedNodesCount;
                int CutDiff = CutAllowed_SelectedNodesCount;


                if (eSelectedItemsSetAction.eItemWasRemoved == action)
                {
                    if (kmNode.AllowCopyCommands)
                        CopyDiff--;

                    if (kmNode.AllowCutCommands)
                        CutDiff--;
                }
                else if (eSelectedItemsSetAction.eItemWasAdded == action)
                {
                    if (kmNode.AllowCopyCommands)
                        CopyDiff++;

                    if (kmNode.AllowCutCommands)
                        CutDiff++;
                }


                // Clamps both counters at zero, so a remove that is not matched by an earlier add
                // cannot drive them negative.
                if (CopyDiff < 0)
                    CopyDiff = 0;

                if (CutDiff < 0)
                    CutDiff = 0;


                CopyAllowed_SelectedNodesCount = CopyDiff;
                CutAllowed_SelectedNodesCount = CutDiff;
            }


            if (updateToolbarCommands)
                RefreshTopToolbarCommands();
        }

        /// <summary>
        /// Обновление доступности команд верхнего ToolBar
        /// </summary>
        public void RefreshTopToolbarCommands()
        {
            // Raises CanExecuteChanged only for CommandItem entries of the toolbar list, which
            // include the delete, cut, copy and paste commands. The property command lists are not
            // refreshed here.
            if (m_TopToolbarCommands == null)
                return;

            foreach (ICommandItem command in m_TopToolbarCommands)
            {
                CommandItem _command = command as CommandItem;

                if (_command != null)
                    _command.RaiseCanExecuteChanged();
            }
        }


        /// <summary>
        /// Возвращает все дочерние объекты для всех корневых элементов.
        /// </summary>
        public List<T> GetChildren<T>() where T : KmNodeViewModel
        {
            // Children are appended root by root in Roots order. Each root's GetChildren decides
            // its own order.
            List<T> children = new List<T>();

            if (Roots != null)
            {
                foreach (KmRootNodeViewModel root in Roots)
                {
                    children.AddRange(root.GetChildren<T>());
                }
            }

            return children;
        }

        #endregion

        /// <summary>
        /// Синхронизация элементов дерева с элементами проекта (возникшие/удаленные проекты).
        /// </summary>
        public void Synchronize()
        {
            // Without a current project, a null project is passed on. The tree still resyncs, and
            // the active path and revision are still updated.
            KmProject kmPrj = KmProject.TryGetCurrent();
            Synchronize(kmPrj);
        }


        public void Synchronize(McProject prj)
        {
            // Resolves the project wrapper for the given project, then runs the same
            // synchronization.
            KmProject kmPrj = KmProject.TryGetProject(prj);
            Synchronize(kmPrj);
        }


        /// <summary>
        /// Static, so the one-time steps below run once for the type as a whole, not once per view
        /// model instance.
        /// </summary>
        private static bool m_bIsFirstSynchronize = true; // Начальное значение
        private void Synchronize(KmProject kmPrj)
        {
            // Increased on every synchronization, including one with a null project, so readers
            // can tell that the tree has been rebuilt.
            ProjectTreeRevision++;



            #region ObjGroup.IsActive - ActiveGroupPath

            // The active path is rebuilt from scratch. A group that is no longer active therefore
            // does not stay marked.
            sActiveGroupPathIDs.Clear();
			sActiveGroupPrjType = KmProject.PrjType.Unk;

			if (kmPrj != null)
            {
				KmGroup activeGrp = kmPrj.GetActiveGroup();
				if (activeGrp != null)
				{
                    sActiveGroupPrjType = activeGrp.ProjType;

					// Walks from the active group up through ParentGroup. Example: if group C sits
					// in B, which sits in A, the set becomes {C, B, A}, and sActiveGroupPrjType is
					// C's type.
					while (activeGrp != null)
					{
                        sActiveGroupPathIDs.Add(activeGrp.ID);

						activeGrp = activeGrp.ParentGroup;
					}
				}
			}

            #endregion


            if (m_roots != null)
            {
                // Runs once, before the first root sync. CallThemeChanged then fills the
                // theme-dependent values, such as the brush and eraser image, that the constructor
                // left unset.
                if (m_bIsFirstSynchronize)
                {
                    KmObject.StringToSectionType(string.Empty);

                    KmPMHelper.CallThemeChanged();

                    m_bIsFirstSynchronize = false;
                }

                // Each non-null root syncs itself with the same project wrapper, which may be
                // null.
                foreach (KmRootNodeViewModel root in m_roots)
                {
                    if (root != null)
                        root.Synchronize(kmPrj);
                }
            }


            // Обновление индикации выделенных на чертеже объектов
            OnChangeSelection(McObjectManager.SelectionSet.CurrentSelection);



            // Runs after the roots and the drawing-selection marks are updated, so the property
            // grid is rebuilt against the synced tree.
            KmMain.ProjManager_ResetPropertyGrid();


            // Raised even if nothing changed, so bindings re-read the selection, the roots and the
            // 3D mode after a rebuild.
            NotifyPropertyChanged(() => SingleSelectedKmNodeVM);
            NotifyPropertyChanged(() => Roots);
            NotifyPropertyChanged(() => Is3DMode);
            KmPMHelper.CallSpecTypesChanged();


            // The final toolbar refresh picks up any selection changes made during
            // synchronization.
            RefreshTopToolbarCommands();
		}


        private void OnThemeChanged(object sender, EventArgs e)
        {
            // Event handler that forwards to the public _OnThemeChanged, which can also be called
            // directly.
            _OnThemeChanged();
        }


        /// <summary>
        /// Обновление индикации, связанной со сменой UI Theme
        /// </summary>
        public void _OnThemeChanged()
        {
            // Takes the toolbar foreground and the eraser icon from ImageStore for the current
            // theme.
            UseDarkForeground = ImageStore.UseDarkImage;

            
            EraserImage = ImageStore.Eraser_16x16;


            // Picks one of two fixed path-line colors according to ImageStore.UseDarkImage.
            if (ImageStore.UseDarkImage)
            {
                ActiveGroupPathLinesColor = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#ff6f00");
			}
			else
			{
                ActiveGroupPathLinesColor = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffdd4b");
			}


            // Builds a new brush from the chosen color at 0.6 opacity. A new object is built on
            // each call, so the brush setter always notifies.
            SolidColorBrush brush = new SolidColorBrush(ActiveGroupPathLinesColor);
            brush.Opacity = 0.6;

            // A frozen WPF brush can no longer be modified and can be shared across threads. Any
            // later change must replace the brush.
            if (brush.CanFreeze)
				brush.Freeze();

            ActiveGroupPathLinesBrush = brush;



            // Resets the property grid so its content is rebuilt with the new theme values.
            KmMain.ProjManager_ResetPropertyGrid();
        }



        

        // Обработка изменения выделения на чертеже.
        public void OnChangeSelection(ICollection<McObjectId> selection)
        {
            // 1. Заполняем структуры корневых NodeID, что под ними есть выделенные объекты экземпляров.
            Update_DrwInstSelectedWithin_Set(selection);


            // 2. Проходим по всем VM и обновляем значение признака выделенных на чертеже объектов.
            if (m_roots != null)
            {
                // Step 2 depends on step 1: each root reads the static sets that
                // Update_DrwInstSelectedWithin_Set has just rebuilt.
                foreach (KmRootNodeViewModel root in m_roots)
                {
                    if (root != null)
                        root.Update_AreDrawingInstancesSelectedWithin();
                }
            }


            // 3. TreeView SelectedItemsHashSet

            #region Снимаем выделение в дереве, если уже было выделение на модели (clear selection on drawings).

            if (m_DrwInstSelectedWithin_NodesSet.Count > 0 &&
                m_SelectedItems != null && m_SelectedItems.Count > 0)
            {
                // When the drawing selection marks any tree node and the tree has its own
                // selection, the tree selection is cleared completely. The drawing selection then
                // takes precedence. A copy is iterated because deselection can shrink the live
                // set.
                List<TreeViewModel> itemsCopy = new List<TreeViewModel>();
				itemsCopy.AddRange(m_SelectedItems);

                foreach (TreeViewModel item in itemsCopy)
				{
					if (item != null)
					{
						KmNodeViewModel node = item as KmNodeViewModel;
						if (node != null)
							node.SetIsSelected(false, false);
					}
				}


                // Refreshes the toolbar only when the tree selection was actually cleared.
                RefreshTopToolbarCommands();
            }

            #endregion
        }


        // Наборы узлов дерева, под которыми есть выделенные на чертеже объекты.
        private static System.Collections.Generic.HashSet<KmProject.PrjType> m_DrwInstSelectedWithin_RootNodesSet = new HashSet<KmProject.PrjType>();
        /// <summary>
        /// IDs of tree nodes (objects, views, RF nodes and groups) with at least one instance
        /// selected on the drawing. It is static and is cleared and rebuilt on each selection
        /// update.
        /// </summary>
        private static System.Collections.Generic.HashSet<Guid> m_DrwInstSelectedWithin_NodesSet = new HashSet<Guid>();

        /// <summary>
        /// Host group IDs of selected view instances. It is queried separately from the general
        /// node set through ViewFolder_AreDrawingInstancesSelectedWithin.
        /// </summary>
        private static System.Collections.Generic.HashSet<Guid> m_DrwInstSelectedWithin_ViewFoldersSet = new HashSet<Guid>();
        /// <summary>
        /// Maps a host group ID to the source group IDs of selected assembly occurrences placed in
        /// it. One host can hold several source groups.
        /// </summary>
        private static System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.HashSet<Guid>> m_DrwInstSelectedWithin_GropReferenceNodesSet = new Dictionary<Guid, HashSet<Guid>>();


        public static bool AreDrawingInstancesSelectedWithin(KmProject.PrjType prjType)
        {
            // True when any selected drawing instance lies under a group of this project type. The
            // type is added by the group ascent.
            return m_DrwInstSelectedWithin_RootNodesSet.Contains(prjType);
        }

        public static bool AreDrawingInstancesSelectedWithin(Guid nodeGuid)
        {
            // Plain lookup in the static node set, which is filled by the latest selection update.
            return m_DrwInstSelectedWithin_NodesSet.Contains(nodeGuid);
        }

        public static bool ViewFolder_AreDrawingInstancesSelectedWithin(Guid viewParentGroupGuid)
        {
            // Answers only for host groups of selected view instances. Other groups are never
            // added to this set.
            return m_DrwInstSelectedWithin_ViewFoldersSet.Contains(viewParentGroupGuid);
        }

        public static bool GroupRef_AreDrawingInstancesSelectedWithin(Guid hostGroupGuid, Guid sourceGroupGuid)
        {
            // A host group with no recorded occurrences yields false, as does a null entry.
            if (!m_DrwInstSelectedWithin_GropReferenceNodesSet.ContainsKey(hostGroupGuid))
                return false;

            if (m_DrwInstSelectedWithin_GropReferenceNodesSet[hostGroupGuid] == null)
                return false;

            return m_DrwInstSelectedWithin_GropReferenceNodesSet[hostGroupGuid].Contains(sourceGroupGuid);
        }


        public void Update_DrwInstSelectedWithin_Set(ICollection<McObjectId> selection)
        {
            // All four sets are cleared first, so nodes from the previous drawing selection lose
            // their mark. A null selection leaves them all empty.
            m_DrwInstSelectedWithin_RootNodesSet.Clear();
            m_DrwInstSelectedWithin_NodesSet.Clear();
            m_DrwInstSelectedWithin_ViewFoldersSet.Clear();
            m_DrwInstSelectedWithin_GropReferenceNodesSet.Clear();


            if (selection == null)
                return;


            // Each id is tested against instance types in a fixed order: generic object instance,
            // view instance, RF bar, RF grid, RF distribution (through its source bar), assembly
            // occurrence and RF area. An id that matches none is ignored.
            foreach (McObjectId id in selection)
            {
                IKmGenericObjInst genericObjInst = McObjectManager.GetObject(id) as IKmGenericObjInst;
                if (genericObjInst != null)
                {
                    IKmGenericObj genericObj = genericObjInst.KmO;
                    if (genericObj != null)
                    {
                        IKmGenericMetaObj genericMetaObj = genericObj.MetaObj;
                        if (genericMetaObj != null)
                        {
                            // Marks the meta object behind the instance, not the instance itself,
                            // because the tree shows meta objects.
                            Add_SelectedDrawingInstancesWithin(genericMetaObj);
                        }
                    }
                }
                else
                {
                    KmViewInstance kmViewInst = McObjectManager.GetObject(id) as KmViewInstance;
                    if (kmViewInst != null)
                    {
                        Add_SelectedDrawingInstancesWithin(kmViewInst);
                    }
                    else
                    {
                        RfBarInstance rfBarObj = McObjectManager.GetObject(id) as RfBarInstance;
                        if (rfBarObj != null)
                        {
                            RfMetaObject rfMetaObject = rfBarObj.RfMetaObj;
                            if (rfMetaObject != null)
                            {
                                Add_SelectedDrawingInstancesWithin(rfMetaObject);
                            }
                        }
                        else
                        {
                            RfGridInstance rfGridObj = McObjectManager.GetObject(id) as RfGridInstance;
                            if (rfGridObj != null)
                            {
                                RfMetaObject rfMetaObject = rfGridObj.RfMetaObj;
                                if (rfMetaObject != null)
                                {
                                    Add_SelectedDrawingInstancesWithin(rfMetaObject);
                                }
                            }
                            else
                            {
                                RfDistributionInstance rfDistrObj = McObjectManager.GetObject(id) as RfDistributionInstance;
                                // A distribution with no source bar falls through to the assembly
                                // occurrence and RF area tests instead of being skipped.
                                if (rfDistrObj != null && rfDistrObj.SourceRfBar != null)
                                {
                                    RfMetaObject rfMetaObject = rfDistrObj.SourceRfBar.RfMetaObj;
                                    if (rfMetaObject != null)
                                    {
                                        Add_SelectedDrawingInstancesWithin(rfMetaObject);
                                    }
                                }
                                else
                                {
                                    KmAsmOccInst kmAsmOccInst = McObjectManager.GetObject(id) as KmAsmOccInst;
                                    if (kmAsmOccInst != null)
                                    {
                                        Add_SelectedDrawingInstancesWithin(kmAsmOccInst);
                                    }
                                    else
                                    {
                                        RfAreaInstance rfAreaObj = McObjectManager.GetObject(id) as RfAreaInstance;
                                        if (rfAreaObj != null)
                                        {
                                            RfMetaObject rfMetaObject = rfAreaObj.RfMetaObj;
                                            if (rfMetaObject != null)
                                            {
                                                Add_SelectedDrawingInstancesWithin(rfMetaObject);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Marks the meta object's NodeID and then its host group chain. An ID already present
        /// means this chain was already walked, so the method returns early.
        /// </summary>
        private void Add_SelectedDrawingInstancesWithin(IKmGenericMetaObj metaObj)
        {
            if (metaObj == null)
                return;

            if (m_DrwInstSelectedWithin_NodesSet.Contains(metaObj.NodeID))
                return;

            m_DrwInstSelectedWithin_NodesSet.Add(metaObj.NodeID);
				
			KmGroup hostGroup = metaObj.HostGroup;
			if (hostGroup != null)
			{
				Add_SelectedDrawingInstancesWithin(hostGroup);
			}
        }


        // Группа, под которой есть выделенные на чертеже объекты, отмечается вместе со всеми родительскими группами.
        private void Add_SelectedDrawingInstancesWithin(KmGroup group)
        {
			// Marks the group's project type and then the group. It stops at the first group
			// already marked. Example: objects in the same group G under P give G and P on the
			// first pass, and the second pass stops at G.
			if (group == null)
				return;

			KmProject.PrjType prjType = group.ProjType;

            // The project type is added before the duplicate check, so a group that is already
            // marked still records its type.
            if (!m_DrwInstSelectedWithin_RootNodesSet.Contains(prjType))
                m_DrwInstSelectedWithin_RootNodesSet.Add(prjType);

			if (m_DrwInstSelectedWithin_NodesSet.Contains(group.ID))
				return;
				
			m_DrwInstSelectedWithin_NodesSet.Add(group.ID);
			
			KmGroup parentGroup = group.ParentGroup;
			if (parentGroup != null)
			{
				Add_SelectedDrawingInstancesWithin(parentGroup);
			}
        }


        private void Add_SelectedDrawingInstancesWithin(RfMetaObject rfMetaObject)
        {
			if (rfMetaObject == null)
				return;

            #region Текущий objInst

            // RF objects are keyed by their base project node's ID, converted to a Guid, rather
            // than by a NodeID property.
            Guid curID = rfMetaObject.BasePrjNode.ID.ToGuid();

            if (m_DrwInstSelectedWithin_NodesSet.Contains(curID))
                return;

			m_DrwInstSelectedWithin_NodesSet.Add(curID);
			
			#endregion

			
			KmGroup hostGroup = rfMetaObject.HostGroup;
			if (hostGroup != null)
			{
				Add_SelectedDrawingInstancesWithin(hostGroup);
			}
		}

        private void Add_SelectedDrawingInstancesWithin(KmViewInstance viewInst)
        {
			if (viewInst == null)
				return;

            #region Текущий viewInst

            // The view's own project node is marked first. A repeat returns before the folder
            // logic runs.
            Guid curID = viewInst.PrjNode.ID.ToGuid();

            if (m_DrwInstSelectedWithin_NodesSet.Contains(curID))
                return;

            m_DrwInstSelectedWithin_NodesSet.Add(curID);

            #endregion

            #region Папка видов

            KmGroup hostGroup = viewInst.HostKmGroup;
			if (hostGroup != null)
			{
				// A host group already listed as a view folder has had its ancestors marked, so
				// the method returns here.
				if (m_DrwInstSelectedWithin_ViewFoldersSet.Contains(hostGroup.ID))
					return;
				
				m_DrwInstSelectedWithin_ViewFoldersSet.Add(hostGroup.ID);
				
                Add_SelectedDrawingInstancesWithin(hostGroup);
            }

            #endregion
        }


        /// <summary>
        /// Occurrences without both a source and a host group are not recorded.
        /// </summary>
        private void Add_SelectedDrawingInstancesWithin(KmAsmOccInst asmOccInst)
        {
			if (asmOccInst == null)
				return;

			if (asmOccInst.SrcGroup == null || asmOccInst.HostGroup == null)
				return;

            // Формируем набор пар SrcGroup (NodeID): HostGroup (NodeID) для анализа мест расположения и определения - выделять ли объект в дереве.

            Guid srcGroupNodeID = asmOccInst.SrcGroup.ID;
            // The occurrence's own node is not added to the node set. Only the host-to-source pair
            // and the host group chain are marked.
            Guid hostGroupNodeID = asmOccInst.HostGroup.ID;


            if (!m_DrwInstSelectedWithin_GropReferenceNodesSet.ContainsKey(hostGroupNodeID))
                m_DrwInstSelectedWithin_GropReferenceNodesSet[hostGroupNodeID] = new HashSet<Guid>();


            // A pair seen before means the host chain was already walked, so the method returns
            // here.
            if (m_DrwInstSelectedWithin_GropReferenceNodesSet[hostGroupNodeID].Contains(srcGroupNodeID))
                return;
				

            m_DrwInstSelectedWithin_GropReferenceNodesSet[hostGroupNodeID].Add(srcGroupNodeID);


			#region Выделение для иерархии hostGroup NodeID для выделения родителей
			
			KmGroup hostGroup = asmOccInst.HostGroup;
			if (hostGroup != null)
			{
				Add_SelectedDrawingInstancesWithin(hostGroup);
			}

            #endregion
        }

        #endregion

        #region Структура для Core множественного выделения одиночной иерархии

        /// <summary>
        /// An index window over a container's children. StartIndex 0 means from the first child,
        /// and EndIndex -1 means up to the last child, so a side that no boundary walk set stays
        /// open.
        /// </summary>
        private class ContainerBorders
		{
			public ContainerBorders()
			{
				StartIndex = 0;
				EndIndex = -1;
			}

			public int StartIndex { get; set; }
			public int EndIndex { get; set; }
		}

		/// <summary>
		/// Действия с выделеными элементами.
		/// </summary>
		private enum eSelectedItemsSetAction
		{
			/// <summary>
			/// Tells OnChangeSelectedItemsHashSet whether to increase or decrease the copy and cut
			/// counters. Any other value leaves them unchanged.
			/// </summary>
			eItemWasAdded = 1,
			eItemWasRemoved = 2,
		}

        #endregion
    }

}
