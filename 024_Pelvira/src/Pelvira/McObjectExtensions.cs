using System;
using Pelvira.Runtime;

namespace Pelvira {
public static class McObjectExtensions {
  /// <summary>
  /// Returns false for a null type. Tries, in order, the implementation attribute's class id, then
  /// the interface id, then a runtime type check on the opened object or its native cast to the type.
  /// </summary>
  public static bool IsKindOf(this McObject @object, Type type) {
    if (object.ReferenceEquals(type, null)) {
      return false;
    }
    object[] attrs = type.GetCustomAttributes(typeof(McImplementationAttribute), true);
    if ((attrs != null) && (attrs.Length != 0)) {
      Guid mcClassID = ((McImplementationAttribute)attrs[0]).ClassID;
      return @object.IsKindOf(mcClassID);
    } else {
      Guid mcObjectTypeID = Pelvira.DatabaseServices.McObjectManager.GetInterfaceID(type);
      if (Guid.Empty != mcObjectTypeID) {
        return @object.IsKindOf(mcObjectTypeID);
      } else {
        // Falls back to opening the object by its id; a null result returns false.
        @object = @object.ID.GetObject();
        if (object.ReferenceEquals(@object, null)) {
          return false;
        }
        if (type.IsAssignableFrom(@object.GetType())) {
          return true;
        }
        // Else the object may still have the type's interface (a database entity, an annotation).
        unsafe {
          return McObject.Cast(type, (IntPtr)@object.GetIntPtr()) != null;
        }
      }
    }
  }

};
} // namespace Multicad
