/*
 * Finds {tag} names in template text and rewrites them to positional placeholders usable with
 * string.Format. The tag constants are lowercase Russian words, matching the lowercased form that
 * GetStringTags returns.
 */
using System;
using System.Collections.Generic;

namespace McKM
{
  public class RfStringFormat
  {
    public const string DIAMETER_TAG = "диаметр";
    public const string GOST_TAG = "гост";
    public const string CLASS_TAG = "класс";
    public const string LENGTH_TAG = "длина";
    public const string MASS_TAG = "масса";
    public const string COUNT_TAG = "количество";

    public static string Format(string value, RfMetaObject metaObj)
    {
      var tags = GetStringTags(value);
      if (tags.Length == 0)
        return value;
      foreach (var tag in tags)
      {
        var v = metaObj.GetPropertyForFormat(tag);
      }
      return "";
    }
    public static string Format(string value, IRfGenericObjInst rfObj)
    {
      return "";
    }

    /// <summary>
    /// Replaces each tag with its positional index, e.g. "Ø{Диаметр} L={длина}" becomes "Ø{0}
    /// L={1}". Tags are lowercased, and are matched in the text regardless of case, so a tag
    /// written with capitals in the source is replaced too.
    /// </summary>
    public static string TagsToStringFormat(string value)
    {
      if (string.IsNullOrEmpty(value))
        return "";
      var tags = GetStringTags(value);
      string retVal = value;
      for (int i = 0; i < tags.Length; ++i)
      {
        var sTag = "{" + tags[i] + "}";
        // Searching the lowercased copy finds the tag in any case; the substring then recovers the
        // text as actually written, so ReplaceFirst matches it. With duplicates such as "{L}{L}",
        // the first is replaced by {0} and the next by {1}.
        var idx = retVal.ToLower().IndexOf(sTag, StringComparison.Ordinal);
        if (idx >= 0)
          sTag = retVal.Substring(idx, sTag.Length);
        retVal = RfExtensions.ReplaceFirst(retVal, sTag, "{" + i.ToString() + "}");
      }
      return retVal;
    }

    /// <summary>
    /// Scans for '{' and collects characters up to the next '}', then lowercases them. Empty braces
    /// are skipped, and an unclosed brace at the end is dropped: "a{X}b{}c{d" gives ["x"]. A second
    /// '{' inside a tag is kept, so "{a{b}" gives ["a{b"]. Duplicates are kept in order.
    /// </summary>
    public static string[] GetStringTags(string value)
    {
      if (string.IsNullOrEmpty(value))
        return new string[0];
      var len = value.Length;
      char ch;
      List<string> tags = new List<string>();
      for (int i = 0; i < len; ++i)
      {
        if (value[i] == '{')
        {
          List<char> buf = new List<char>();
          while (true)
          {
            ++i;
            if (i >= len)
            {
              buf.Clear();
              break;
            }
            ch = value[i];
            if (ch == '}')
              break;
            buf.Add(ch);
          }
          if (buf.Count > 0)
          {
            string strTag = new string(buf.ToArray());
            strTag = strTag.ToLower();
            tags.Add(strTag);
          }
        }
      }
      return tags.ToArray();
    }
  }
}
