/*
 * Contract for a node that tracks a set of projects and raises collection-changed notifications.
 * Projects can be added in bulk, removed one at a time or cleared. Objects are added or removed by
 * GUID, and additions also name their container.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Pelvira.Architecture.Models
{
    internal interface IProjectCollectionNode : IArchNode, INotifyCollectionChanged
    {
        IEnumerable<IProjectNode> Projects { get; }
        void AddProjects(IEnumerable<IProjectNode> projects);
        void RemoveProject(IProjectNode project);
        void ClearProjects();

        void AddObjects(IContainer contrainer, IEnumerable<Guid> addedObjects);
        void RemoveObjects(IEnumerable<Guid> addedObjects);
    }
}
