using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.Symbols
{
  /// <summary>A group of objects of a drawing: an entity of the drawing that names the objects it holds.</summary>
  public class McGroup : McEntity
  {
    /// <summary>The class id of groups.</summary>
    public static readonly Guid TypeID = new Guid("3E8F0B27-5C41-4D6A-8B19-6A2C7D0E4F53");

    private readonly List<McObjectId> m_objects;

    /// <summary>A new group of the objects: not yet in a document.</summary>
    public unsafe McGroup(ICollection<McObjectId> objects)
    {
      m_objects = new List<McObjectId>(objects);
      m_pPtr = (IMcObject*)new DrawingObject(this, TypeID).Native;
    }

    public override Guid ClassID
    {
      get { return TypeID; }
    }

    /// <summary>The objects of the group that are still in its drawing; false when the group is in no drawing.</summary>
    public bool GetObjects(out List<McObjectId> objects)
    {
      objects = new List<McObjectId>();
      McDocument document = DbEntity.Document;
      if (document == null)
        return false;
      Drawing drawing = McDocument.DrawingOf(document);
      foreach (McObjectId id in m_objects)
        if (drawing.Find(id.m_id) != null)
          objects.Add(id);
      return true;
    }
  }
}
