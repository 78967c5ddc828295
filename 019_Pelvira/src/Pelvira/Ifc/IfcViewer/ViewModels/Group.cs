/*
 * A tree node that gets a new random Guid and owns a private child collection created with the
 * object. InitChildren hands that same collection to the base class, so nodes added through
 * AddChild show up as this node's children.
 */
using System;
using Pelvira.Wpf.Controls.TreeDataGrid;

namespace Pelvira.Ifc.IfcViewer.ViewModels
{
    internal class Group : IfcNodeBase
    {
        private readonly AdvancedObservableCollection<IfcNodeBase> _children = new AdvancedObservableCollection<IfcNodeBase>();

        /// <summary>
        /// Создаёт экземпляр класса Group.
        /// </summary>
        public Group() : base(Guid.NewGuid(), null)
        {
        }

        protected override AdvancedObservableCollection<IfcNodeBase> InitChildren()
        {
            return _children;
        }

        /// <summary>
        /// Добавляет ребёнка.
        /// </summary>
        public void AddChild(IfcNodeBase child)
        {
            _children.Add(child);
        }
    }
}
