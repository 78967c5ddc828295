/*
 * Keeps a solution's list of project nodes and raises collection-change notifications whenever
 * that list is replaced, extended, shortened or emptied. SetProjects and ClearProjects both raise
 * Reset. AddProjects raises a single Add carrying the whole new block and its starting index.
 * RemoveProject raises Remove with the removed node and its former position. Null entries are
 * filtered out before anything is stored, so the list never holds null. Listeners attach through
 * CollectionChanged. AddObjects, RemoveObjects and UpdateObjects do nothing here and are virtual
 * so derived nodes can react to model object changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xbim.Common;
using Xbim.ModelGeometry.Scene;

namespace Pelvira.Architecture.Models
{
    internal class ObservableSolutionNode : IObservableSolutionNode
    {
        public ObservableSolutionNode()
        {
            // The id is fixed once at construction from a fresh Guid, so each instance keeps its
            // own identity for its whole lifetime.
            _id = Guid.NewGuid();
        }
        public Guid Id => _id;
        public string Name { get; set; }

        private readonly List<IProjectNode> _projects = new();
        private readonly Guid _id;

        public IEnumerable<IProjectNode> Projects => _projects;

        public void SetProjects(IEnumerable<IProjectNode> projects)
        {
            // The list is emptied first, so the result holds only the new projects. Reset is
            // raised even when the input is empty or all null, and listeners then rebuild from an
            // empty list.
            _projects.Clear();
            // ToArray enumerates the incoming sequence exactly once, so a lazy query is not run
            // twice by the Any check and the insert.
            var source = projects
                .Where(p => p != null)
                .ToArray();
            if (source.Any())
            {
                _projects
                    .InsertRange(
                        _projects.Count,
                        source);
            }

            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset));
        }
        public void AddProjects(IEnumerable<IProjectNode> projects)
        {
            var source = projects
                .Where(p => p != null)
                .ToArray();
            if (source.Any())
            {
                // The end index is captured before inserting so the event reports where the block
                // begins. For example, 3 existing projects plus 2 new ones give an Add at index 3.
                // If the input is empty or all null, no event is raised.
                var insertedIndex = _projects.Count;
                _projects
                    .InsertRange(
                        _projects.Count,
                        source);
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add,
                        source.ToArray(),
                        insertedIndex));
            }
        }
        public void RemoveProject(IProjectNode projectToRemove)
        {
            if (projectToRemove is object)
            {
                IProjectNode removedProject = null;
                var removedIndex = -1;
                // This is a linear search using Equals. Only the first matching node is removed,
                // and its index is kept for the Remove event.
                for (int i = 0; i < _projects.Count; i++)
                {
                    if (Equals(_projects[i],projectToRemove))
                    {
                        removedProject = _projects[i];
                        removedIndex = i;
                        _projects.RemoveAt(i);
                        break;
                    }
                }

                // If no node matched, the list is unchanged and no event is raised.
                if (removedProject is object)
                {
                    OnCollectionChanged(
                        new NotifyCollectionChangedEventArgs(
                            NotifyCollectionChangedAction.Remove,
                            removedProject,
                            removedIndex));
                }
            }
        }

        public void ClearProjects()
        {
            _projects.Clear();
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// This backing delegate lets the event use explicit add and remove accessors while
        /// OnCollectionChanged invokes it directly.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => _collectionChanged += value;
            remove => _collectionChanged -= value;
        }
        protected virtual void OnCollectionChanged(
            NotifyCollectionChangedEventArgs e)
        {
            // The delegate is copied to a local before the null check, so the invocation list that
            // is called is the same one that was checked.
            NotifyCollectionChangedEventHandler handler = _collectionChanged;
            if (handler is object)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// This is an empty virtual hook. It is called with a container and the ids of the added
        /// objects, and derived nodes override it to react.
        /// </summary>
        public virtual void AddObjects(IContainer contrainer, IEnumerable<Guid> addedObjects)
        {
        }

        public virtual void RemoveObjects(IEnumerable<Guid> addedObjects)
        {
        }

        public virtual void UpdateObjects(McObjectId[] changedObjects)
        {
        }
    }
}
