/*
 * Provides the shared state and behavior of both levels of the cuttings tree. This covers the
 * dialog and cutting service each node works with, its parent link, and expansion and selection
 * flags that raise change notifications. It also holds the child collection with its default WPF
 * collection view. The constructor builds a single delete command, named by the node's runtime
 * type, and puts it into the context-menu list; executing it calls the subclass's delete methods.
 * The IPathLinesTreeNode members answer the tree control's questions about parent, children and
 * child positions from that view.
 */
using Pelvira.Geometry;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;
using Pelvira.Wpf.Controls;

namespace McKM.UI.ViewModels
{
    public abstract class CuttingsTreeNodeBase : Pelvira.Wpf.ViewModels.ViewModelBase, Pelvira.Wpf.Controls.IPathLinesTreeNode 
    {

        #region Private

        private Km3dCuttingService m_CuttingService;
        private ICuttingsVMSupport m_DialogVM;

        private ICommand m_DeleteCuttingCommand;
        private List<ICommand> m_TreeViewItem_ContextMenuCommands = new List<ICommand>();

        /// <summary>
        /// Null for root object nodes, which pass null to this constructor; set for cutting nodes.
        /// </summary>
        private CuttingsKMObjectViewModel m_ParentNode;
        private bool m_bIsExpanded;
        private bool m_bIsSelected;
        /// <summary>
        /// Default view over m_ChildNodesColl. Positions reported to the tree control come from
        /// this view, so they follow any sorting or filtering applied to it.
        /// </summary>
        private ListCollectionView m_ChildNodesCollView;
        protected ObservableCollection<CuttingViewModel> m_ChildNodesColl = new ObservableCollection<CuttingViewModel>();
        private ObservableCollection<eTreePathLine> m_TreePathLinesColl = new ObservableCollection<eTreePathLine>();

        #endregion

        public CuttingsTreeNodeBase(ICuttingsVMSupport dialogVM, CuttingsKMObjectViewModel parentNode, Km3dCuttingService cuttingService)
        {
            m_DialogVM = dialogVM;
            m_ParentNode = parentNode;
            m_CuttingService = cuttingService;

            // The type test sees the actual derived type even in the base constructor. Object
            // nodes therefore get the plural command name and cutting nodes the singular one.
            string strDeleteCommandName = this is CuttingsKMObjectViewModel ? McKM.Resources.Strings.DeleteCuttings : McKM.Resources.Strings.DeleteCutting;
            m_DeleteCuttingCommand = new Pelvira.Wpf.ViewModels.Commands.CommandItem(strDeleteCommandName, DeleteCutting_Execute, DeleteCutting_CanExecute);

            m_TreeViewItem_ContextMenuCommands.Add(m_DeleteCuttingCommand);

            // The "as" cast can yield null, which is why the index methods below check the view
            // for null.
            m_ChildNodesCollView = System.Windows.Data.CollectionViewSource.GetDefaultView(m_ChildNodesColl) as System.Windows.Data.ListCollectionView;
        }

        #region Properties

        public Km3dCuttingService CuttingService
        {
            get { return m_CuttingService; }
        }

        public ICuttingsVMSupport DialogVM
        {
            get { return m_DialogVM; }
        }

        public ICommand DeleteCuttingCommand
        {
            get { return m_DeleteCuttingCommand; }
        }

        public virtual System.Collections.Generic.List<System.Windows.Input.ICommand> TreeViewItem_ContextMenuCommands
        {
            get { return m_TreeViewItem_ContextMenuCommands; }
        }

        public CuttingsKMObjectViewModel ParentNode
        {
            get { return m_ParentNode; }
        }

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

        public ObservableCollection<CuttingViewModel> ChildNodesColl
        {
            get { return m_ChildNodesColl; }
        }

        public ListCollectionView ChildNodesCollView
        {
            get { return m_ChildNodesCollView; }
        }

        /// <summary>
        /// Subclasses implement these; the delete pair backs the command created in the
        /// constructor.
        /// </summary>
        public abstract void Highlight(bool bHighlight);
        protected abstract bool DeleteCutting_CanExecute(object parameter);
        protected abstract void DeleteCutting_Execute(object parameter);

        #endregion

        #region IPathLinesTreeNode Members

        /// <summary>
        /// Returns null for root object nodes.
        /// </summary>
        public IPathLinesTreeNode PathLinesParentNode
        {
            get
            {
                return m_ParentNode;
            }
        }

        public ObservableCollection<eTreePathLine> TreePathLinesCollection
        {
            get
            {
                return m_TreePathLinesColl;
            }
        }

        /// <summary>
        /// With three children in the view this gives 2. An empty view gives -1, the same value
        /// returned when no view exists.
        /// </summary>
        public int GetLastChildViewIndex()
        {
            if (m_ChildNodesCollView != null)
                return m_ChildNodesCollView.Count - 1;
            else return -1;
        }

        /// <summary>
        /// Returns -1 for a null child, a missing view or a node that is not in the view.
        /// </summary>
        public int GetChildViewIndex(IPathLinesTreeNode childNode)
        {
            if (childNode != null && m_ChildNodesCollView != null)
                return m_ChildNodesCollView.IndexOf(childNode);
            else return -1;
        }

        /// <summary>
        /// No child is ever marked.
        /// </summary>
        public int GetMarkedChildViewIndex()
        {
            return -1;
        }

        /// <summary>
        /// Never supplies a custom line: it always reports eNone and returns false.
        /// </summary>
        public bool GetCustomLastPathLine(IPathLinesTreeNode childNode, out eTreePathLine childNodePathLine)
        {
            childNodePathLine = eTreePathLine.eNone;
            return false;
        }

        /// <summary>
        /// Returns a new list, so changing it does not change the children. The null branch is not
        /// reached by the shown code, since the collection is created with the field.
        /// </summary>
        public List<IPathLinesTreeNode> GetPathLinesChildrenNodes()
        {
            if (m_ChildNodesColl != null)
                return m_ChildNodesColl.ToList<IPathLinesTreeNode>();

            return null;
        }

        /// <summary>
        /// Null is refused with false. Duplicates are not checked, so the same node can be added
        /// twice.
        /// </summary>
        public bool AddChildNode(CuttingViewModel childNodeViewModel)
        {
            if (childNodeViewModel == null)
                return false;

            m_ChildNodesColl.Add(childNodeViewModel);

            return true;
        }
        #endregion End IPathLinesTreeNode members
    }
}
