/*
 * Keeps a tree of IFC nodes that can be shown or hidden. Each node holds an id, its parent and an
 * observable list of children. Setting Visible passes the new value down the subtree before the
 * node applies it to itself. IfcProductGroupNode turns a set of entities into child nodes through
 * an adapter and records the runtime type of its first child.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelvira.Wpf.Controls.TreeDataGrid;

namespace Pelvira.Architecture.Ifc
{
    internal abstract class IfcArchNodeBase: IArchNodeWithProperties, IArchNode, IVisible
    {
        private readonly Guid _guid;
        protected readonly AdvancedObservableCollection<IfcArchNodeBase> _Children = new AdvancedObservableCollection<IfcArchNodeBase>();
        private readonly IfcArchNodeBase _parent;
        private bool _visible;

        protected IfcArchNodeBase(Guid guid, IfcArchNodeBase parent)
        {
            _guid = guid;
            _parent = parent;
            _visible = true;
        }

        public IfcArchNodeBase Parent
        {
            get { return _parent; }
        }

        public virtual string Name { get; set; }

        public bool IsUsingFallbackName { get; protected set; }

        public Guid Id { get { return _guid; } }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                // The change check stops the walk when the value is already set, so assigning the
                // same value again does nothing. It also lets children that already hold the value
                // be skipped.
                if (_visible != value)
                {
                    _visible = value;
                    SetChildrenVisibilityCore(value);
                    SetOwnVisibilityCore(value);
                }
            }
        }

        protected virtual void SetChildrenVisibilityCore(bool value)
        {
            foreach (var child in Children)
            {
                // Each child's own setter runs here, so the call reaches that child's subtree as
                // well. Children of IfcSpaceNode children are also set directly in the loop below.
                child.Visible = value;

                if (child is IfcSpaceNode)
                {
                    foreach (var cc in child.Children)
                    {
                        cc.Visible = value;
                    }
                }
            }
        }

        protected virtual void SetOwnVisibilityCore(bool value)
        {
        }

        public AdvancedObservableCollection<IfcArchNodeBase> Children { get { return _Children; } }

        public virtual ICustomTypeDescriptor Properties { get; private set; }
    }

    internal class IfcProductGroupNode : IfcArchNodeBase
    {
        public IfcProductGroupNode(IEnumerable<IMcIfcEntity> children, IfcArchNodeBase parent)
            : base(Guid.NewGuid(), parent)
        {
            {
                var adapter = new LorreVanProjectAdapter();

                // Each entity is converted with this group as its parent, and the results are
                // inserted at the front of the list.
                _Children.InsertRange(0, children.Select(n => adapter.Convert(n, this)));
            }

            // First() throws if the entity sequence was empty, so a group needs at least one
            // child. Only the first child's runtime type is recorded, even if the others differ.
            ContentType = _Children.First().GetType();
        }

        public Type ContentType { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} product group node", Name);
        }
    }
}
