using System.Collections.Generic;
using Pelvira.AplicationServices;
using Pelvira.Engine;

namespace Pelvira.DatabaseServices
{
  // What 008 asks of the objects of a drawing: an object's own values of the application's
  // parameters, an entity's system flags, whether an update changes only its graphics, matching
  // the properties of another entity, the id of a copy that is in no document.
  public partial class McDbObject
  {
    public partial class Parameters
    {
      /// <summary>The object's own values of the application's parameters, by id.</summary>
      private Dictionary<int, object> Redefined
      {
        get
        {
          Dictionary<int, object> values = @object.Get("Params", null) as Dictionary<int, object>;
          if (values == null)
          {
            values = new Dictionary<int, object>();
            @object.Set("Params", values);
          }
          return values;
        }
      }

      /// <summary>The ids of the parameters that the object has its own values of.</summary>
      public List<int> GetRedefined()
      {
        return new List<int>(Redefined.Keys);
      }

      /// <summary>The object's value of a parameter, or the application's when it has none.</summary>
      public string GetStringParam(int id)
      {
        object value;
        return Redefined.TryGetValue(id, out value) ? value as string : McParamManager.GetStringParam(id);
      }

      public void SetStringParam(int id, string value)
      {
        SetParam(id, value);
      }

      public void SetParam(int id, object value)
      {
        Redefined[id] = value;
      }

      /// <summary>Drops the object's own value: the application's value holds again.</summary>
      public bool RemoveRedefinition(int id)
      {
        return Redefined.Remove(id);
      }
    }

    /// <summary>Gives an object that is in no document another id; an object in a document keeps its own.</summary>
    public bool SetObjectID(McObjectId id)
    {
      DrawingObject native = Native;
      if (native == null || native.Drawing != null)
        return false;
      native.Id = (System.Guid)id;
      return true;
    }
  }

  public partial class McDbEntity
  {
    /// <summary>Whether the changes to update are of the graphics only (no geometry, no position).</summary>
    public bool IsGraphicsOnlyUpdate
    {
      get
      {
        uint changes = ChangesMask;
        return changes != 0 && (changes & (uint)(ObjChangesType.Geom | ObjChangesType.Position)) == 0;
      }
    }

    /// <summary>Whether the entity is edited in place: the console host has no in-place editing.</summary>
    public bool IsInEdit
    {
      get { return false; }
    }

    /// <summary>Takes the colour, layer, line type and weight of another entity (as the flags say), then its own properties.</summary>
    public bool MatchProperties(McDbEntity from, MatchPropEnum flags)
    {
      if (from == null)
        return false;
      if ((flags & MatchPropEnum.Color) != 0)
        Color = from.Color;
      if ((flags & MatchPropEnum.Layer) != 0)
        Layer = from.Layer;
      if ((flags & MatchPropEnum.LineType) != 0)
      {
        LineType = from.LineType;
        LineTypeName = from.LineTypeName;
      }
      if ((flags & MatchPropEnum.LineTypeScale) != 0)
        LineTypeScale = from.LineTypeScale;
      if ((flags & MatchPropEnum.Lineweight) != 0)
        LineWeight = from.LineWeight;
      return Entity == null || from.Entity == null || Entity.OnMatchProperties(from.Entity, flags);
    }
  }

  public partial class McEntity
  {
    /// <summary>The system flags of the entity.</summary>
    public SysFlag SysFlags
    {
      get { return (SysFlag)DbEntity.Get("SysFlags", SysFlag.SimpleEnt); }
      set { DbEntity.Set("SysFlags", value); }
    }
  }
}
