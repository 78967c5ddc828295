using System;
using Pelvira.DatabaseServices;

namespace Pelvira
{
  // What an id tells of its object and of how it is held: the class of the object, its entity,
  // owner and reactors; whether a reference holds it hard or by its Guid.
  public partial struct McObjectId
  {
    /// <summary>Whether a reference holds the object hard (it is copied and erased with its owner).</summary>
    public bool IsHardRef
    {
      get { return (m_flags & (uint)TypeModifier.HardRef) != 0; }
      set { m_flags = value ? m_flags | (uint)TypeModifier.HardRef : m_flags & ~(uint)TypeModifier.HardRef; }
    }

    /// <summary>Whether a stream holds the id as its Guid.</summary>
    public bool IsGuid
    {
      get { return (m_flags & (uint)TypeModifier.Guid) != 0; }
      set { m_flags = value ? m_flags | (uint)TypeModifier.Guid : m_flags & ~(uint)TypeModifier.Guid; }
    }

    /// <summary>Whether the id is of an object of a class (by its type id).</summary>
    public bool IdentifiesObjectOfTypeID(Guid typeId)
    {
      McEntity entity = GetObject() as McEntity;
      return entity != null && entity.ClassID == typeId;
    }

    /// <summary>The database entity of the object, or null.</summary>
    public McDbEntity ToDbEnity()
    {
      McEntity entity = GetObject() as McEntity;
      return entity == null ? null : entity.DbEntity;
    }

    /// <summary>The object that owns the object (the solid of a face or edge); Null for none.</summary>
    public McObjectId ParentId
    {
      get
      {
        McObjectId solid;
        int part;
        if (Pelvira.Engine.NativeFaces.Find(this, out solid, out part))
          return solid;
        McDbEntity entity = ToDbEnity();
        return entity == null ? Null : entity.ParentId;
      }
    }

    /// <summary>Makes an object a reactor of the object: it is told of the object's changes and erasure.</summary>
    public bool AddReactor(McObjectId reactor, bool persistent = true)
    {
      McDbEntity entity = ToDbEnity();
      return entity != null && entity.AddReactor(reactor, persistent);
    }
  }
}
