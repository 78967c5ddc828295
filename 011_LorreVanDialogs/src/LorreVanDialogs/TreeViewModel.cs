using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using MyControls.TableTreeView;

namespace LorreVanDialogs
{
    /// <summary>
    /// The view model of one tree of a matching dialog: its top nodes and its selected node.
    /// </summary>
    public class TreeViewModel : INotifyPropertyChanged
    {
        private object m_selectedNode;

        public ObservableCollection<object> Children { get; } = new ObservableCollection<object>();

        public object SelectedNode
        {
            get { return m_selectedNode; }
            set
            {
                if (m_selectedNode != value)
                {
                    m_selectedNode = value;
                    OnSelectedNodeChanged();
                    OnPropertyChanged("SelectedNode");
                }
            }
        }

        protected virtual void OnSelectedNodeChanged()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A tree view model shown in a WinForms table tree: selecting a node view model selects the
    /// tree node bound to it.
    /// </summary>
    public class WinFormsTreeViewModel : TreeViewModel
    {
        private readonly TableTreeView m_treeView;

        public WinFormsTreeViewModel(TableTreeView treeView)
        {
            m_treeView = treeView;
        }

        protected override void OnSelectedNodeChanged()
        {
            TableTreeNode node = Find(m_treeView.Nodes.Cast<TableTreeNode>(), SelectedNode);
            if (node != null && m_treeView.SelectedNode != node)
                m_treeView.SelectedNode = node;
        }

        private static TableTreeNode Find(System.Collections.Generic.IEnumerable<TableTreeNode> nodes, object viewModel)
        {
            foreach (TableTreeNode node in nodes)
            {
                if (node.AssociatedObject == viewModel)
                    return node;
                TableTreeNode found = Find(node.Nodes.Cast<TableTreeNode>(), viewModel);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
