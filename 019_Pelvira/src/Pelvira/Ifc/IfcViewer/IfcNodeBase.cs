/*
 * The base for IFC tree nodes. It holds a fixed id and parent, a name, and children created once
 * on demand through InitChildren. Setting IsVisible spreads the new value down the subtree before
 * calling the node's own visibility hook.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelvira.Architecture;
using Pelvira.Architecture.ViewModels;
using Pelvira.Wpf.Controls.TreeDataGrid;

namespace Pelvira.Ifc.IfcViewer
{
    internal abstract class IfcNodeBase : IModelObjectWithProperties, IVisible
    {
        private readonly Guid _guid;
        private readonly IfcNodeBase _parent;
        private bool _isVisible;
        private AdvancedObservableCollection<IfcNodeBase> _children;

        /// <summary>
        /// Nodes created through this constructor start visible.
        /// </summary>
        protected IfcNodeBase(Guid guid, IfcNodeBase parent) 
            : this(guid, parent, true)
        {
        }

        protected IfcNodeBase(Guid guid, IfcNodeBase parent, bool isVisible)
        {
            _guid = guid;
            _parent = parent;
            _isVisible = isVisible;
        }

        public IfcNodeBase Parent
        {
            get { return _parent; }
        }

        public virtual string Name { get; set; }

        public bool IsUsingFallbackName { get; protected set; }

        public Guid Id
        {
            get { return _guid; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // This runs only on a real change. Reading Children here forces the child list to
                // be created. Each child's setter cascades in turn, so the value reaches the whole
                // subtree.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    SetChildrenVisibilityCore(value);
                    SetOwnVisibilityCore(value);
                }

            }
        }

        protected virtual void SetChildrenVisibilityCore(bool value)
        {
            foreach (IfcNodeBase child in Children)
            {
                child.IsVisible = value;
                // Space nodes override the cascade to do nothing, so their children are set
                // directly here instead.
                if (child is IfcSpaceNode)
                {
                    foreach (IfcNodeBase subElementsNode in child.Children)
                    {
                        subElementsNode.IsVisible = value;
                    }
                }
            }
        }

        protected virtual void SetOwnVisibilityCore(bool value)
        {
        }

        protected abstract AdvancedObservableCollection<IfcNodeBase> InitChildren();

        public AdvancedObservableCollection<IfcNodeBase> Children
        {
            get
            {
                // If InitChildren returns null, it is called again on the next access.
                if (!IsChildrenInitialized)
                    _children = InitChildren();
                return _children;
            }
        }

        public bool IsChildrenInitialized
        {
            get { return _children != null; }
        }

        /// <summary>
        /// Nothing here assigns the private setter, so the value stays null unless a subclass
        /// overrides the getter.
        /// </summary>
        public virtual ICustomTypeDescriptor Properties { get; private set; }

        /// <summary>
        /// An empty hook that subclasses may override.
        /// </summary>
        internal virtual void OnIfcPropertyChanged(string propertyName)
        {
        }
    }
}
