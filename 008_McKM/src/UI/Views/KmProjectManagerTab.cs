using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using McKM.ProjectManager.ViewModels;
using McKM.UI.Controls;

namespace McKM.UI.Views
{
    /// <summary>
    /// The project manager's panel: the tree of the project (the roots of its view model, each
    /// node showing its children). After a command of the project manager it takes the keyboard
    /// focus back when asked (bRestoreKeyboardFocus); the nodes dragged in it wait in
    /// sSelectedNodesDragDropInfo for the drop.
    /// </summary>
    public class KmProjectManagerTab : UserControl
    {
        /// <summary>A command of the project manager ran: the tree gets the focus again when the project is shown anew.</summary>
        public static bool bRestoreKeyboardFocus;

        /// <summary>The nodes being dragged and the operation the drop does with them.</summary>
        public static MultipleNodesOperationInfo sSelectedNodesDragDropInfo = new MultipleNodesOperationInfo();

        private readonly KmProjectTree m_tree = new KmProjectTree();

        public KmProjectManagerTab(KmProjectManagerViewModel viewModel)
        {
            DataContext = viewModel;
            var item = new FrameworkElementFactory(typeof(TextBlock));
            item.SetBinding(TextBlock.TextProperty, new Binding(nameof(KmNodeViewModel.Name)));
            m_tree.ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding(nameof(KmNodeViewModel.Children)), VisualTree = item };
            m_tree.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(KmProjectManagerViewModel.Roots)));
            Content = m_tree;
        }

        /// <summary>Gives the tree the keyboard focus when a command asked for it.</summary>
        public void RestoreKeyboardFocus()
        {
            if (!bRestoreKeyboardFocus)
                return;
            bRestoreKeyboardFocus = false;
            m_tree.Focus();
        }
    }
}
