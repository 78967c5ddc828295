/*
 * Shows a style-manager store as a category node in the project tree. The storey object category
 * is taken from the store when the node is constructed. Its Type sets the node's icon. The node's
 * only context command adds a new style to this store, using the application's entity type name
 * provider.
 */
namespace Pelvira.Architecture.ViewModels
{
    using System.Collections.Generic;
    using System.Windows.Media;
    using Pelvira.Anchors;
    using Pelvira.ApplicationServices.Forms;
    using Pelvira.ApplicationServices.PelviRa;
    using Pelvira.Architecture.Properties;
    using Pelvira.Architecture.ViewModels.Commands;
    using Pelvira.Drawing;
    using Pelvira.Wpf;
    using Pelvira.Wpf.ViewModels;
    using Pelvira.Wpf.ViewModels.Commands;

    /// <summary>
    /// View-model of the styles category node of the project tree.
    /// </summary>
    internal class StylesCategoryViewModel : ArchProjectTreeNodeViewModel
    {
        private readonly StyleManagerStoreNode _styleGroup;
        private readonly StoreyObjectCategory _storeyObjectCategory;

        internal StylesCategoryViewModel(
            StyleManagerStoreNode styleGroup,
            SolutionTreeViewModel treeView, 
            ArchTreeNodeViewModel parent)
                : base(styleGroup, treeView, parent)
        {
            _styleGroup = styleGroup;
            // The category is cached here. If the store's category changes later, the icon does
            // not follow it.
            _storeyObjectCategory = _styleGroup.Category;
        }

        /// <summary>
        /// Get image to represent this node in the tree.
        /// </summary>
        protected override ImageSource ImageCore
        {
            get
            {
                return TreeViewModel.TreeBuilder.GetImage(_storeyObjectCategory.Type);
            }
        }

        protected override IEnumerable<ICommandItem> InitCommandsCore()
        {
            // The command is bound to this store, so any new style is added to this category's
            // group.
            var addNewStyle = new AddStyleCommand(
                _styleGroup, ARRoot.App.EntityTypeNameProvider, 
                PlatformCommandExecutor);
            return new List<ICommandItem>
                       {
                           addNewStyle
                       };
        }
    }
}
