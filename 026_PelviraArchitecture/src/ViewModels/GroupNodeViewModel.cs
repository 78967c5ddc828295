/*
 * Serves as a grouping folder in the project tree: it collects child objects of one type under an
 * owner node. It has no property source of its own. Its icon and context id come from the grouped
 * type. The only command it offers is creating a standard storey, and only when the owner is a
 * building and the group holds standard storeys. All other groups get an empty command list.
 */
namespace Pelvira.Architecture.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Media;
    using Pelvira.Anchors;
    using Pelvira.ApplicationServices.Forms;
    using Pelvira.ApplicationServices.PelviRa;
    using Pelvira.Architecture.ViewModels.Commands;
    using Pelvira.Wpf.ViewModels;
    using Pelvira.Wpf.ViewModels.Commands;

    internal class GroupNodeViewModel : ArchProjectTreeNodeViewModel
    {

        private readonly Type _groupedObjectType;

        public GroupNodeViewModel(ArchNodeBase ownerNode, Type groupedObjectType, SolutionTreeViewModel treeView, ArchTreeNodeViewModel creatingParent)
            : base(ownerNode, treeView, creatingParent)
        {
            _groupedObjectType = groupedObjectType;
        }

        public override ICustomTypeDescriptor Source
        {
            // Returning null means a group node gives no object to a property view.
            get { return null; }
        }

        /// <summary>
        /// Returns the type of object that this group contains.
        /// </summary>
        public Type GroupedObjectType
        {
            get { return _groupedObjectType; }
        }

        /// <summary>
        /// Gets image to represent this node in the navigation tree.
        /// </summary>
        protected override ImageSource ImageCore
        {
            get
            {
                // The tree builder picks the icon by the grouped type, so all groups of the same
                // type share one icon.
                return TreeViewModel.TreeBuilder.GetImage(_groupedObjectType);
            }
        }

        protected override IEnumerable<ICommandItem> InitCommandsCore()
        {
            var commands = new List<ICommandItem>();
            // Both conditions are needed. A storey group under any other owner, or any other group
            // under a building, gets no commands.
            if (ArchObject is BuildingNode && GroupedObjectType == typeof(StandardStoreyNode))
            {
                BuildingNode building = (BuildingNode)ArchObject;
                var createStandardStoreyCommand = new CreateStandardStoreyCommand(building,
                    DialogManager.Instance, PlatformCommandExecutor);
                commands.Add(createStandardStoreyCommand);
            }

            return commands;
        }

        /// <summary>
        /// The context id is the short type name, for example "StandardStoreyNode". It is null when
        /// the group was built without a type.
        /// </summary>
        public override string GetContextId()
        {
            if (_groupedObjectType == null)
            {
                return null;
            }

            return _groupedObjectType.Name;
        }
    }


}
