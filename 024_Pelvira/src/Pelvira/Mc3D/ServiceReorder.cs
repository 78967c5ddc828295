using System.Collections.Generic;
using Pelvira.DatabaseServices;

namespace Pelvira.Mc3D
{
  public partial class Service
  {
    /// <summary>
    /// Orders objects so that each comes after the objects it depends on (McEntity.GetDependsOn),
    /// first ordering them by creation (their handles) when asked; objects depended on that are
    /// not in the list are added when allowed. A cycle is broken where it is met.
    /// </summary>
    public static List<McObjectId> ReorderObjectsDueToTheirDepends(List<McObjectId> ObjectIds, bool AllowAddNew, bool OrderByCreationTime)
    {
      List<McObjectId> ids = new List<McObjectId>(ObjectIds);
      if (OrderByCreationTime)
        ids.Sort((a, b) => HandleOf(a).CompareTo(HandleOf(b)));
      List<McObjectId> result = new List<McObjectId>();
      HashSet<McObjectId> visited = new HashSet<McObjectId>();
      foreach (McObjectId id in ids)
        Visit(id, ids, AllowAddNew, visited, result);
      return result;
    }

    private static void Visit(McObjectId id, List<McObjectId> ids, bool allowAddNew, HashSet<McObjectId> visited, List<McObjectId> result)
    {
      if (!visited.Add(id))
        return;
      McEntity entity = id.GetObjectOfType<McEntity>();
      List<McObjectId> dependsOn = entity == null ? null : entity.GetDependsOn(false, false);
      if (dependsOn != null)
      {
        foreach (McObjectId other in dependsOn)
        {
          if (ids.Contains(other) || allowAddNew)
            Visit(other, ids, allowAddNew, visited, result);
        }
      }
      result.Add(id);
    }

    private static long HandleOf(McObjectId id)
    {
      long handle = 0;
      McObjectId document = McObjectId.Null;
      id.ToHandle(ref handle, ref document);
      return handle;
    }
  }
}
