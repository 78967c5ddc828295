/*
 * Tree node that stands for a group of IFC nodes rather than a single one. The base node is null,
 * the group members are kept in GroupNodes, and the icon comes from the first member's type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Ifc.IfcViewer.ViewModels
{
    /// <summary>
    /// Вью модель для группы нод
    /// </summary>
    internal class IfcGroupNodeViewModel : IfcNodeViewModel
    {
        #region Constructors

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="IfcGroupNodeViewModel"/>
        /// </summary>
        /// <param name="groupNodes">Коллекция нод</param>
        /// <param name="treeView">Основное дерево</param>
        /// <param name="creatingParent">Родительский элемент</param>
        public IfcGroupNodeViewModel(IEnumerable<IfcNode> groupNodes, SolutionTreeViewModel treeView, TreeNodeViewModel creatingParent) : base(null, treeView, creatingParent)
        {
            // Copies the input into a new list, so later changes to the caller's sequence do not
            // affect the group.
            GroupNodes = new List<IfcNode>(groupNodes);
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Коллекция нод
        /// </summary>
        public List<IfcNode> GroupNodes { get; private set; }
        #endregion Public Properties

        #region Protected Properties

        protected override ImageSource ImageCore
        {
            get
            {
                // An empty group has no member type to ask the tree builder about, so the base
                // image is used.
                var node = GroupNodes.FirstOrDefault();
                if (node != null)
                {
                    return TreeViewModel.TreeBuilder.GetImage(node.GetType());
                }

                return base.ImageCore;
            }
        }

        #endregion Protected Properties
    }
}
