/*
 * Tree-node view model that wraps an IFC model object in the solution tree. The constructor
 * subscribes to the object's child-collection, selection and display-name events, and Dispose
 * removes those same handlers. Each event then updates the node: it reloads its children, becomes
 * the selected node, or takes the new name. InitCommandsCore builds the node's context commands
 * and lets outside handlers extend the list. The checkbox state and the object's
 * IVisible.IsVisible are kept in step in both directions.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Ifc.IfcViewer.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Pelvira.Ifc.IfcViewer.ViewModels
{
    internal class IfcNodeViewModel : TreeNodeViewModel, IDisposable
    {
        internal IfcNodeViewModel(IModelObjectWithProperties obj, SolutionTreeViewModel treeView)
            : this(obj, treeView, null) { }
        /// <summary>
        /// The children handler is attached only when obj is an IfcNodeBase. The Selected and
        /// DisplayNameChanged handlers are attached only when it is also an IfcNode.
        /// </summary>
        internal IfcNodeViewModel(IModelObjectWithProperties obj, SolutionTreeViewModel treeView, TreeNodeViewModel parent)
            : base(obj, treeView, parent)
        {
            var ifcNodeBase = obj as IfcNodeBase;
            if (ifcNodeBase != null)
            {
                ifcNodeBase.Children.CollectionChanged += ifcNodeChildren_CollectionChanged;

                var ifcNode = obj as IfcNode;
                if (ifcNode != null)
                {
                    ifcNode.Selected += Entity_Selected;
                    ifcNode.DisplayNameChanged += IfcNode_DisplayNameChanged;
                }
            }
        }

        protected override IEnumerable<ICommandItem> InitCommandsCore()
        {
            // The order of entries here is the order of the commands, and a null entry marks a
            // separator.
            var commands = new List<ICommandItem>();

            var ifcNode = ModelObject as IfcNode;
            if (ifcNode != null)
            {
                commands.Add(new SaveIfcSolutionCommand(IfcViewerInitializer.IfcViewerApp));
                if (!(ifcNode is IProjectNode))
                {
                    commands.Add(new SelectDbEntityCommand(new McObjectId(ifcNode.Id), new CurrentDrawingObjectSelector() { IsBringingToView = true }));
                }
            }
            // When ModelObject is not an IfcNode, ifcNode is null and the "is" test is false, so
            // such objects still get the show/hide commands.
            if (!(ifcNode is IProjectNode))
            {
                commands.Add(new ShowHideCommand(TreeViewModel));
                commands.Add(new ShowHideOnlyThisCommand(TreeViewModel));
            }

            if (ifcNode != null)
            {
                commands.Add(null); // separator
                commands.Add(new DeleteIfcEntityCommand(IfcViewerInitializer.IfcViewerApp, ifcNode.IfcObject));
            }

            var projectNode = ifcNode as IfcProjectNode;
            if (projectNode != null)
            {
                commands.Add(new IfcUpdateProjectCommand(projectNode, PlatformCommandExecutor));
            }

            // entity is null when the object is not an IfcNode or its IfcObject is not an
            // McIfcEntity. Handlers receive the live list, so anything they add is part of the
            // result.
            var entity = ifcNode?.IfcObject as McIfcEntity;
            Viewer.OnIfcPanelCommandsPopulating(this, new IfcPanelCommandsPopulatingEventArgs(entity, commands));

            return commands;
        }

        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);

            // A new checkbox state is pushed to the model's visibility, and a null (indeterminate)
            // state counts as visible.
            if (propertyName == Util.GetNameOf(() => IsChecked))
            {
                var visible = ModelObject as IVisible;
                if (visible != null)
                {
                    visible.IsVisible = IsChecked ?? true;
                }
            }
        }

        protected override void RefreshIsChecked()
        {
            // An object that does not implement IVisible counts as visible. A hidden object forces
            // the box off and skips the base calculation.
            var isChecked = true;
            var visible = ModelObject as IVisible;
            if (visible != null)
            {
                isChecked = visible.IsVisible;
            }
            if (!isChecked)
            {
                IsChecked = false;
                return;
            }

            base.RefreshIsChecked();
        }

        void Entity_Selected(object sender, EventArgs e)
        {
            // Clearing first leaves this node as the only selected item.
            TreeViewModel?.SelectedItems.Clear();
            IsSelected = true;
        }
        void ifcNodeChildren_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Marking the children as not initialized makes Refresh rebuild them from the changed
            // collection.
            IsChildrenInitialized = false;
            Refresh();
        }
        void IfcNode_DisplayNameChanged(object sender, EventArgs e)
        {
            Name = ModelObject.Name;
            var ifcNodeBase = ModelObject as IfcNodeBase;
            if (ifcNodeBase != null)
            {
                // The fallback flag is copied along with the name so the two stay consistent.
                IsUsingFallbackName = ifcNodeBase.IsUsingFallbackName;
            }
        }

        public void Dispose()
        {
            var ifcNodeBase = ModelObject as IfcNodeBase;
            if (ifcNodeBase != null)
            {
                ifcNodeBase.Children.CollectionChanged -= ifcNodeChildren_CollectionChanged;
            }

            var ifcNode = ModelObject as IfcNode;
            if (ifcNode != null)
            {
                ifcNode.Selected -= Entity_Selected;
                ifcNode.DisplayNameChanged -= IfcNode_DisplayNameChanged;
            }

            // The children are cleared only after the model events are detached, so the model no
            // longer calls back into this node.
            ClearChildren();
        }
    }
}
