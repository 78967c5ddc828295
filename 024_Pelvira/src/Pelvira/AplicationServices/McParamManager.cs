using System;
using System.Drawing;
using System.Windows.Forms;
using Pelvira.Engine;

namespace Pelvira.AplicationServices
{
  /// <summary>
  /// The application parameters (the options), read and written by id. A parameter that was never
  /// set reads as the host's default for it, else as the type's empty value.
  /// </summary>
  public static class McParamManager
  {
    public static object GetParam(int id)
    {
      object value;
      return Database.Parameters.TryGetValue(id, out value) || Database.ParameterDefaults.TryGetValue(id, out value) ? value : null;
    }

    /// <summary>Sets a parameter; false when the value is null.</summary>
    public static bool SetParam(object value, int id)
    {
      if (value == null)
        return false;
      Database.Parameters[id] = value;
      GlobalEvents.FireParamChanged(Pelvira.DatabaseServices.McDocumentsManager.GetActiveDoc(), id, value);
      return true;
    }

    public static string GetStringParam(int id)
    {
      object value = GetParam(id);
      return value == null ? string.Empty : Convert.ToString(value, McContext.GetCulture());
    }

    public static int GetInt32Param(int id)
    {
      object value = GetParam(id);
      return value == null ? 0 : Convert.ToInt32(value, McContext.GetCulture());
    }

    public static long GetInt64Param(int id)
    {
      object value = GetParam(id);
      return value == null ? 0 : Convert.ToInt64(value, McContext.GetCulture());
    }

    public static bool GetBoolParam(int id)
    {
      object value = GetParam(id);
      return value != null && Convert.ToBoolean(value, McContext.GetCulture());
    }

    public static double GetDoubleParam(int id)
    {
      object value = GetParam(id);
      return value == null ? 0.0 : Convert.ToDouble(value, McContext.GetCulture());
    }

    /// <summary>A colour parameter, kept as a Color or as its ARGB number.</summary>
    public static Color GetColorParam(int id)
    {
      object value = GetParam(id);
      if (value == null)
        return Color.Empty;
      if (value is Color)
        return (Color)value;
      return Color.FromArgb(Convert.ToInt32(value, McContext.GetCulture()));
    }

    /// <summary>The layer name that the current profile gives a layer: the stand-in has one profile, which keeps names.</summary>
    public static string GetProfiledLayerName(string layerName)
    {
      return layerName;
    }

    /// <summary>Opens the options dialog at a page; the host stand-in has no options dialog and says so.</summary>
    public static void CallOptions(string pageId, IWin32Window owner)
    {
      McContext.ShowNotification("Options page " + pageId + " is not available in this host.");
    }
  }
}
