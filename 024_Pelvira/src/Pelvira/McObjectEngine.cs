using System;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Runtime;

namespace Pelvira
{
  // What McObjectExtensions.IsKindOf asks of any object: its id and whether it is of a class.
  public partial class McObject
  {
    /// <summary>The id of the object in its drawing, the container or project tree; Null for none.</summary>
    public McObjectId ID
    {
      get
      {
        unsafe
        {
          EngineObject native = EngineObject.FromNative(GetIntPtr());
          DrawingObject obj = native as DrawingObject;
          if (obj != null)
            return obj.Drawing == null && !Database.IsContained(obj) ? McObjectId.Null : new McObjectId(obj.Id);
          ProjectNode node = native as ProjectNode;
          return node == null ? McObjectId.Null : new McObjectId(node.Id);
        }
      }
    }

    /// <summary>The class id of the object: an entity's own, else its native class's.</summary>
    public Guid ClassID
    {
      get
      {
        unsafe
        {
          DrawingObject obj = EngineObject.FromNative(GetIntPtr()) as DrawingObject;
          Pelvira.DatabaseServices.McEntity entity = obj == null ? null : obj.Managed as Pelvira.DatabaseServices.McEntity;
          return entity != null ? entity.ClassID : obj == null ? Guid.Empty : obj.TypeId;
        }
      }
    }

    /// <summary>Whether the object is of a class id or interface id: its native class (an annotation's interface too), or a class of its own or a base's.</summary>
    public bool IsKindOf(Guid typeId)
    {
      unsafe
      {
        DrawingObject obj = EngineObject.FromNative(GetIntPtr()) as DrawingObject;
        if (obj != null && (obj.TypeId == typeId || (typeId == Pelvira.Symbols.McAnnotation.TypeID && Module1.IsAnnotation(GetIntPtr()))))
          return true;
      }
      for (Type type = GetType(); type != typeof(McObject); type = type.BaseType)
      {
        object[] attrs = type.GetCustomAttributes(typeof(McImplementationAttribute), false);
        if ((attrs.Length != 0 && ((McImplementationAttribute)attrs[0]).ClassID == typeId) || McObjectManager.GetInterfaceID(type) == typeId || type.GUID == typeId)
          return true;
      }
      return false;
    }
  }
}
