/*
 * Holds an ordered list of project nodes and raises CollectionChanged for each add, remove or
 * clear, with the index where the change happened. AddObjects and RemoveObjects do nothing here;
 * subclasses such as IfcProjectCollectionNode override them to map container changes onto the
 * project tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Pelvira.Architecture.Models
{
    internal class ProjectCollectionNode : IProjectCollectionNode, IArchNode, INotifyCollectionChanged
    {
        private readonly Guid _id;
        private readonly List<IProjectNode> _projects = new List<IProjectNode>();

        public ProjectCollectionNode()
        {
            // Each instance gets a fresh Guid, so two collections never share an Id.
            _id = Guid.NewGuid();
        }

        public Guid Id
        {
            get { return _id; }
        }

        public string Name { get; set; }

        public IEnumerable<IProjectNode> Projects
        {
            get { return _projects; }
        }

        public void AddProjects(IEnumerable<IProjectNode> projects)
        {
            // Null entries are dropped. If nothing is left, no event is raised.
            var addedProjects = projects.Where(p => p != null).ToArray();
            if (addedProjects.Any())
            {
                int startIndex = _projects.Count;
                _projects.InsertRange(_projects.Count, addedProjects);
                // All new projects are reported in one Add event that starts at the old count, the
                // index of the first appended item.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)addedProjects.ToArray(), startIndex));
            }
        }

        /// <summary>
        /// Removes only the first project that Equals matches and reports that index. A project
        /// that is not in the list is ignored without raising an event.
        /// </summary>
        public void RemoveProject(IProjectNode projectToRemove)
        {
            if (projectToRemove == null)
                return;

            IProjectNode removedProject = null;
            int removedIndex = -1;
            for (int i = 0; i < _projects.Count; i++)
            {
                if (Equals(_projects[i], projectToRemove))
                {
                    removedProject = _projects[i];
                    removedIndex = i;
                    _projects.RemoveAt(i);
                    break;
                }
            }

            if (removedProject != null)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (object)removedProject, removedIndex));
        }

        public void ClearProjects()
        {
            // Reset is raised after the list is emptied, so handlers that read it again find it
            // empty.
            _projects.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null) handler(this, e);
        }

        public virtual void AddObjects(IContainer contrainer, IEnumerable<Guid> addedObjects)
        {
        }

        public virtual void RemoveObjects(IEnumerable<Guid> addedObjects)
        {
        }
    }
}
