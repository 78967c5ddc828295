using System;
using Pelvira.Engine;

namespace Pelvira.AplicationServices
{
  /// <summary>The system variables of the host that the plug-ins read and set.</summary>
  public enum SystemVariable
  {
    CMDECHO,
    CMDDIA,
    UNITMODE,
    LUNITS,
    LUPREC,
    AUNITS,
    AUPREC,
    ANGDIR,
    ANGBASE,
    DIMZIN,
    DIMAZIN,
    OffsDist,
    OffsetGapType,
    kSimple2dMode,
  }

  public static partial class McNativeGate
  {
    /// <summary>Whether the object of an id is of the class of a class id (or of a class derived from it).</summary>
    public static bool QuickKindOf(McObjectId id, Guid typeId)
    {
      if (Pelvira.DatabaseServices.McObjectManager.QueryObjectTypeID(id) == typeId)
        return true;
      Type type = Pelvira.DatabaseServices.McObjectManager.QueryObjectType(id);
      Type kind;
      return type != null && Pelvira.DatabaseServices.McObjectManager.gMapGuidToType.TryGetValue(typeId, out kind) && kind.IsAssignableFrom(type);
    }

    /// <summary>Whether an external editor (a dialog of the host editing objects) is open: the console host has none.</summary>
    public static bool IsExternalEditorActive()
    {
      return false;
    }

    /// <summary>The value of a system variable, of the variable's own type.</summary>
    public static object GetSystemVariable(SystemVariable variable)
    {
      object value;
      return Database.SystemVariables.TryGetValue(variable.ToString(), out value) ? value : null;
    }

    /// <summary>
    /// Sets a system variable; the value is converted to the variable's type, and a value that does
    /// not convert leaves the variable unchanged and returns false.
    /// </summary>
    public static bool SetSystemVariable(SystemVariable variable, object value)
    {
      string name = variable.ToString();
      object old = GetSystemVariable(variable);
      try
      {
        Database.SystemVariables[name] = old == null ? value : Convert.ChangeType(value, old.GetType(), System.Globalization.CultureInfo.InvariantCulture);
        return true;
      }
      catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
      {
        return false;
      }
    }
  }
}
