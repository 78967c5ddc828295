/*
 * Contract for updating depended objects, either all of them or only those whose IDs are in the
 * given set.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using System.Collections.Generic;

namespace McKM
{
    public interface IRfDependedObjectsUpdater
    {
        bool UpdateAllDependedObjects();
        bool UpdateDependedObjects(HashSet<McObjectId> hashSet);
    }
}
