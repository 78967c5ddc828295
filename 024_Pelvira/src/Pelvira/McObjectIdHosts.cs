using System;
using Pelvira.DatabaseServices;

namespace Pelvira
{
  // What 008 asks of an id besides the rest: the object (or feature) that hosts it, the document
  // that holds it, its class, its reactors removed. The engine's ids are of objects: none is of a
  // face, an edge or another part of an object.
  public partial struct McObjectId
  {
    /// <summary>The feature that a part of a body belongs to, else the object's owner, else the object itself.</summary>
    public McObjectId HostFeatureOrParentId
    {
      get
      {
        McObjectId parent = ParentId;
        return parent.IsNull ? this : parent;
      }
    }

    /// <summary>The document that holds the object; Null for none.</summary>
    public McObjectId IdHostDoc
    {
      get
      {
        McDbEntity entity = ToDbEnity();
        return entity == null ? Null : entity.DocumentID;
      }
    }

    public bool IsSubEntity { get { return false; } }

    public bool IsFace { get { return false; } }

    public bool IsEdge { get { return false; } }

    /// <summary>The Guid of the 3D feature that the id names.</summary>
    public Guid MdFtrGuidOf3dFeature
    {
      get { return m_id; }
    }

    /// <summary>The class of the object (its type id); empty for none.</summary>
    public Guid QueryObjectType()
    {
      McEntity entity = GetObject() as McEntity;
      return entity == null ? Guid.Empty : entity.ClassID;
    }

    public Guid QueryObjectTypeID()
    {
      return QueryObjectType();
    }

    public bool RemoveReactor(McObjectId reactor)
    {
      McDbEntity entity = ToDbEnity();
      return entity != null && entity.RemoveReactor(reactor);
    }
  }
}
