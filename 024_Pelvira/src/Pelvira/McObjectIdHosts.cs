using System;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira
{
  // What 008 asks of an id besides the rest: the object (or feature) that hosts it, the document
  // that holds it, its class, its reactors removed, and whether it names a face or an edge of a
  // solid (the modeller's, Pelvira.Engine.NativeFaces) rather than an object.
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

    public bool IsSubEntity { get { return IsFace || IsEdge; } }

    public bool IsFace { get { return IsPart(true); } }

    public bool IsEdge { get { return IsPart(false); } }

    private bool IsPart(bool face)
    {
      McObjectId solid;
      int part;
      return NativeFaces.Find(this, out solid, out part) && NativeFaces.IsFace(part) == face;
    }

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
