using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;

namespace Pelvira.AplicationServices
{
  /// <summary>
  /// The editing of an entity that the host asks for: a handler that edits it sets EditComplete,
  /// and the host leaves it to the entity's own editor otherwise.
  /// </summary>
  public sealed class EditObjectArgs : EventArgs
  {
    internal EditObjectArgs(McEntity entity, Pelvira.Geometry.Point3d editPoint = default(Pelvira.Geometry.Point3d))
    {
      Entity = entity;
      EditPoint = editPoint;
    }

    /// <summary>The managed object of the entity being edited.</summary>
    public McEntity Entity { get; private set; }

    /// <summary>The point at which the entity was picked for editing.</summary>
    public Pelvira.Geometry.Point3d EditPoint { get; private set; }

    public bool EditComplete { get; set; }
  }

  /// <summary>The editing of several selected objects together; EditComplete as for EditObjectArgs.</summary>
  public sealed class EditObjectsArgs : EventArgs
  {
    private readonly List<McObjectId> m_objects;

    internal EditObjectsArgs(IEnumerable<McObjectId> objects)
    {
      m_objects = new List<McObjectId>(objects);
    }

    /// <summary>The objects edited whose class id is typeId.</summary>
    public List<McObjectId> GetObjectsByType(Guid typeId)
    {
      return m_objects.FindAll(id => McObjectManager.QueryObjectTypeID(id) == typeId);
    }

    public bool EditComplete { get; set; }
  }
}
