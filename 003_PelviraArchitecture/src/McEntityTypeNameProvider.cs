/*
 * Gives the localized class name for an entity type by mapping the type to a class id and asking
 * McObjectManager for that id's name. The generic overload forwards typeof(T).
 */
using System;

using Pelvira.Symbols;
using Pelvira.Architecture.Ifc;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
  internal class McEntityTypeNameProvider : IEntityTypeNameProvider
  {
    public virtual string GetLocalizedTypeName(Type mcEntityType)
    {
      // A null type returns null without consulting the object manager.
      if (mcEntityType == null)
        return null;

      // The checks run in order and the first listed type that the given type equals or derives
      // from wins, so a type matching several entries takes the earliest one. An unlisted type
      // keeps Guid.Empty.
      Guid classId = Guid.Empty;
      if (typeof(McPTWall).IsAssignableFrom(mcEntityType))
        classId = McPTWall.TypeID;
      else if (typeof(McPTStair).IsAssignableFrom(mcEntityType))
        classId = McPTStair.TypeID;
      else if (typeof(McRoom).IsAssignableFrom(mcEntityType))
        classId = McRoom.TypeID;
      else if (typeof(McPTColumn).IsAssignableFrom(mcEntityType))
        classId = McPTColumn.TypeID;
      else if (typeof(McPTDoor).IsAssignableFrom(mcEntityType))
        classId = McPTDoor.TypeID;
      else if (typeof(McPTWindow).IsAssignableFrom(mcEntityType))
        classId = McPTWindow.TypeID;
      else if (typeof(McSlab).IsAssignableFrom(mcEntityType))
        classId = McSlab.TypeID;
      else if (typeof(McRoof).IsAssignableFrom(mcEntityType))
        classId = McRoof.TypeID;
      else if (typeof(McAxisEntity).IsAssignableFrom(mcEntityType))
        classId = McAxisEntity.TypeID;
      else if (typeof(McFormat).IsAssignableFrom(mcEntityType))
        classId = McFormat.TypeID;
      else if (typeof(McIfcEntity).IsAssignableFrom(mcEntityType))
        classId = McIfcEntity.TypeID;
      return McObjectManager.GetClassName(classId);
    }

    public string GetLocalizedTypeName<T>() where T : McEntity
    {
      return GetLocalizedTypeName(typeof(T));
    }
  }
}
