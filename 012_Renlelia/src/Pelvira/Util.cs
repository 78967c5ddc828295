using System;
using System.Windows.Forms;
using Pelvira.Runtime;
using Pelvira.AplicationServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Globalization;

namespace Pelvira
{
  public static partial class Util
  {
    private static NumberFormatInfo CultInfo = InitializeInVInfo();
    private static NumberFormatInfo InitializeInVInfo()
    {
      // InvariantInfo is read-only; the clone is what makes the separator writable.
      var cultInfo = (NumberFormatInfo) NumberFormatInfo.InvariantInfo.Clone();
      cultInfo.NumberDecimalSeparator = ",";
      return cultInfo;
    }

    public static double ToDoubleEx(string str)
    {
      return ToDoubleEx(str, 0.0);
    }

    /// <summary>
    /// Tries current culture, then invariant (dot), then the comma-decimal format, so "1.5" and
    /// "1,5" both read as 1.5 on any machine; anything unparsable returns curVal.
    /// </summary>
    public static double ToDoubleEx(string str, double curVal)
    {
      var val = curVal;
      if (!double.TryParse(str, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out val))
      {
        if (!double.TryParse(str, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out val))
        {
          // NumberStyles.Float allows no group separators, so "1,5" fails the invariant try and
          // only parses here.
          if (!double.TryParse(str, NumberStyles.Float, CultInfo, out val))
            val = curVal;
        }
      }
      return val;
    }

    public static double ToDoubleEx(string str, object curVal)
    {
      // curVal must be a boxed double; a boxed int or null throws on unboxing.
      var val = (double) curVal;
      return ToDoubleEx(str, val);
    }

    public static int ToInt32Ex(string str, int curVal)
    {

      var val = curVal;
      if (!int.TryParse(str, out val))
        val = curVal;
      return val;
    }
    public static int ToInt32Ex(string str, object curVal)
    {

      // curVal must be a boxed int, otherwise the cast throws.
      var val = (int)curVal;
      if (!int.TryParse(str, out val))
        val = (int)curVal;
      return val;
    }

    public static int CompareStrDigit(string s1, string s2)
    {
      // Null and empty count as equal and sort before any non-empty string.
      if (string.IsNullOrEmpty(s1) && string.IsNullOrEmpty(s2))
      {
        return 0;
      }

      if (string.IsNullOrEmpty(s1))
      {
        return -1;
      }

      if (string.IsNullOrEmpty(s2))
      {
        return 1;
      }

      int a, b;
      int i = 0, j = 0;

      // Stops at the shorter string; when one is a prefix of the other, the result is 0.
      while (i < s1.Length && j < s2.Length)
      {
        if ((char.IsDigit(s1[i])) && (char.IsDigit(s2[j])))
        {
          a = System.Convert.ToInt16(s1[i]);
          for (i++; (i < s1.Length) && (char.IsDigit(s1[i])); i++)
            a = a*10 + System.Convert.ToInt16(s1[i]);
          b = System.Convert.ToInt16(s2[j]);
          for (j++; (j < s2.Length) && (char.IsDigit(s2[j])); j++)
            b = b*10 + System.Convert.ToInt16(s2[j]);
          if (a < b)
          {
            return -1;
          }

          if (a > b)
          {
            return 1;
          }
        }
        else
        {
          if (s1[i] < s2[j])
          {
            return -1;
          }

          if (s1[i] > s2[j])
          {
            return 1;
          }

          i++;
          j++;
        }
      }
      return 0;
    }

    public static List<T> ToList<T>(IEnumerable<T> a)
    {
      var lst = new List<T>();
      foreach (var item in a)
      {
        lst.Add(item);
      }
      return lst;
    }

    public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source,
                                                  Func<TSource, bool> predicate, TSource def)
    {
      foreach (TSource local in source)
      {
        if (predicate(local))
        {
          return local;
        }
      }
      return def;
    }
    /// <summary>
    /// The culture in which values are shown and read.
    /// </summary>
    public static CultureInfo GetCulture()
    {
      return CultureInfo.CurrentCulture;
    }

    /// <summary>
    /// The text a value is shown with: empty for null, formatted in GetCulture() where it can be.
    /// </summary>
    public static string ObjectToString(object value)
    {
      if (value == null)
        return "";
      // a point or a vector as its coordinates separated by ';', which no decimal separator is
      if (value is Geometry.Point3d point)
        return string.Format(GetCulture(), "{0};{1};{2}", point.X, point.Y, point.Z);
      if (value is Geometry.Vector3d vector)
        return string.Format(GetCulture(), "{0};{1};{2}", vector.X, vector.Y, vector.Z);
      var formattable = value as IFormattable;
      if (formattable != null)
        return formattable.ToString(null, GetCulture());
      return value.ToString();
    }

    /// <summary>
    /// Column letters of a table to the column's index: "A" is 0, "Z" 25, "AA" 26.
    /// </summary>
    public static int ConvertIndex(string column)
    {
      if (string.IsNullOrEmpty(column))
        throw new ArgumentException("Column letters expected", "column");
      var index = 0;
      foreach (var c in column.ToUpperInvariant())
      {
        if (c < 'A' || c > 'Z')
          throw new ArgumentException("Column letters expected", "column");
        index = index * 26 + (c - 'A' + 1);
      }
      return index - 1;
    }

    /// <summary>
    /// A column's index to its letters: 0 is "A", 26 "AA".
    /// </summary>
    public static string ConvertIndex(int index)
    {
      if (index < 0)
        throw new ArgumentOutOfRangeException("index");
      var letters = "";
      for (index++; index > 0; index = (index - 1) / 26)
        letters = (char)('A' + (index - 1) % 26) + letters;
      return letters;
    }

    /// <summary>
    /// The value of a static property or field named by its full path, such as
    /// "Name.Space.Properties.Resources.Caption", in the loaded assemblies; @default when there is
    /// none.
    /// </summary>
    public static object GetValue(string path, string @default)
    {
      var dot = path == null ? -1 : path.LastIndexOf('.');
      if (dot <= 0)
        return @default;
      var typeName = path.Substring(0, dot);
      var member = path.Substring(dot + 1);
      const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        var type = assembly.GetType(typeName, false);
        if (type == null)
          continue;
        var property = type.GetProperty(member, flags);
        if (property != null)
          return property.GetValue(null, null) ?? @default;
        var field = type.GetField(member, flags);
        if (field != null)
          return field.GetValue(null) ?? @default;
      }
      return @default;
    }

    /// <summary>Whether a string has no text (null or empty).</summary>
    public static bool IsEmpty(string str)
    {
      return string.IsNullOrEmpty(str);
    }

    /// <summary>
    /// Sorts a list stably in the order of compare, moving its elements only by the swap of two
    /// indexes that the caller gives; a null list is left as it is.
    /// </summary>
    public static void MergeSort<T>(IList<T> list, Comparison<T> compare, Action<int, int> swap)
    {
      if (list == null)
        return;
      for (int i = 1; i < list.Count; i++)
        for (int j = i; j > 0 && compare(list[j - 1], list[j]) > 0; j--)
          swap(j - 1, j);
    }

    public class ToolStripSystemRendererWithoutLine : ToolStripSystemRenderer
    {
        public ToolStripSystemRendererWithoutLine()
        {
        }

        /// <summary>
        /// Left empty so the toolbar draws without its border line.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }
  }
}
