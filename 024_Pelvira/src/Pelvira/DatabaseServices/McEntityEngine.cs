using System;
using System.Collections.Generic;
using Pelvira.CustomObjectBase;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
  // The managed entity's half: its database entity and the handlers that the engine calls on it
  // (drawing, editing, placing, grips, snapping), with the defaults of an entity that handles none.
  public partial class McEntity
  {
    /// <summary>The entity in the database: the view of this object that the drawing holds.</summary>
    public unsafe McDbEntity DbEntity
    {
      get { return GetIntPtr() == null ? null : new McDbEntity((IntPtr)GetIntPtr()); }
    }

    /// <summary>The id of the entity: Null until it is in a document or the container.</summary>
    public McObjectId ID
    {
      get
      {
        McDbEntity entity = DbEntity;
        return entity == null ? McObjectId.Null : entity.ID;
      }
    }

    /// <summary>The class id of the entity.</summary>
    public virtual Guid ClassID { get { return Guid.Empty; } }

    internal static unsafe McObject CastFrom(IntPtr native)
    {
      DrawingObject obj = EngineObject.FromNative((void*)native) as DrawingObject;
      return obj == null ? null : obj.Managed as McEntity;
    }

    public virtual void OnDraw(GeometryBuilder dc)
    {
    }

    /// <summary>The entity's own coordinate system; false when it has none.</summary>
    public virtual bool GetECS(out Matrix3d tfm)
    {
      tfm = Matrix3d.Identity;
      return false;
    }

    public virtual hresult OnEdit(Point3d pnt, EditFlags lFlag)
    {
      return hresult.e_NotImplemented;
    }

    public virtual hresult PlaceObject(PlaceFlags lInsertType)
    {
      return hresult.e_NotImplemented;
    }

    /// <summary>Places the object; the additional parameters are for the overrides that take them.</summary>
    public virtual hresult PlaceObject(PlaceFlags lInsertType, List<ExValue> AdditionalParameters)
    {
      return PlaceObject(lInsertType);
    }

    public virtual bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
    {
      return false;
    }

    public virtual List<Point3d> OnGetGripPoints()
    {
      return null;
    }

    public virtual void OnMoveGripPoints(List<int> indexes, Vector3d offset, bool Stretch)
    {
    }

    public virtual List<ContextMenuItem> GetContextMenu()
    {
      return null;
    }

    public virtual bool OnMatchProperties(McEntity EntFrom, MatchPropEnum matchPropFlags)
    {
      return false;
    }
  }
}
