/*
 * McParametricObjectRef records what is needed to rebuild a parametric object: element id,
 * implementation, parameter codes, view and hidden-line settings, selected variable values,
 * designation, standard and scale. It has value equality so it can key a static cache.
 * InitByObject fills a ref from a live object. McParametricDetailedCache.Get rebuilds an object
 * from a ref on a cache miss and stores it under a ref re-extracted from the result, so later
 * equal refs reuse the same instance. The ref also round-trips through keyed serialization info
 * (formats 1 and 2) and a tagged stream (format 3).
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Objects;

namespace McKM
{
  /// <summary>
  /// Behaves as a value: Equals and GetHashCode cover the fields, so two refs built separately from
  /// identical objects find the same cache entry.
  /// </summary>
  public class McParametricObjectRef : IMcSerializable, IMcStreamSerializable
  {
    /// <summary>
    /// 3d or 2d
    /// </summary>
    public bool m_Is3d = false;
    /// <summary>
    /// McParametricObject.ElementID
    /// </summary>
    public long m_ElementID = 0;
    /// <summary>     
    /// IsSimpleView = true в случае для 3d представлений узлов оснастки без анализа деталей
    /// </summary>
    public bool m_IsSimpleView = false;
    /// <summary>
    /// param code string
    /// </summary>
    public string m_ParamCodes = "";
    public string m_Implementation = "";
    /// <summary>
    /// Переменные параметрического объекта
    /// </summary>
    public Dictionary<string, object> m_params = new Dictionary<string, object>();
    /// <summary>
    /// Defaults to true and stays true when the object has no "bHid" variable; otherwise it is true
    /// only when "bHid" equals 1.
    /// </summary>
    public bool m_HideHiddenLines = true;
    /// <summary>
    /// Make2dFrom resets this view to Undefined, while the XY view is carried over.
    /// </summary>
    public McParametricObject.ViewType m_RealView = McParametricObject.ViewType.Undefined;
    public McParametricObject.ViewType m_ViewInXY = McParametricObject.ViewType.Undefined;
    public string m_Designation = "";
    public string m_Standard = "";
    /// <summary>
    /// Applied to DbEntity.DScale before the first update of a rebuilt object, and compared with a
    /// tolerance in Equals.
    /// </summary>
    public double m_dScale = 1.0;

    public McParametricObjectRef()
    {
    }

    public McParametricObjectRef(bool Is3d)
    {
      m_Is3d = Is3d;
    }

    /// <summary>
    /// The params dictionary is duplicated, so adding or removing keys on one ref does not affect
    /// the other, but the value objects themselves are shared.
    /// </summary>
    public McParametricObjectRef(McParametricObjectRef copyFrom)
    {
      m_Is3d = copyFrom.m_Is3d;
      m_ElementID = copyFrom.m_ElementID;
      m_ParamCodes = copyFrom.m_ParamCodes;
      m_Implementation = copyFrom.m_Implementation;
      m_params = new Dictionary<string, object>(copyFrom.m_params);
      m_IsSimpleView = copyFrom.m_IsSimpleView;
      m_HideHiddenLines = copyFrom.m_HideHiddenLines;
      m_ViewInXY = copyFrom.m_ViewInXY;
      m_RealView = copyFrom.m_RealView;
      m_Designation = copyFrom.m_Designation;
      m_Standard = copyFrom.m_Standard;
      m_dScale = copyFrom.m_dScale;
    }

    /// <summary>
    /// Builds one canonical string from the compared fields and hashes it. Keys are sorted so
    /// dictionary enumeration order cannot change the result. Doubles are truncated to five
    /// decimals so values that differ only beyond that hash alike: 1.234567 * 100000 = 123456.7,
    /// cast to int gives 123456, so the string is built from 1.23456. Designation and standard are
    /// compared in Equals but left out here, which only lets more refs share a hash.
    /// </summary>
    public override int GetHashCode()
    {
      var hashSrc = new System.Text.StringBuilder();
      hashSrc.Append(m_Is3d ? '1' : '0');
      hashSrc.Append(m_IsSimpleView ? '1' : '0');
      hashSrc.Append(m_HideHiddenLines ? '1' : '0');
      hashSrc.Append(m_ElementID);
      hashSrc.Append((int)m_RealView);
      hashSrc.Append((int)m_ViewInXY);
      hashSrc.Append(m_ParamCodes);
      hashSrc.Append(m_Implementation);
      hashSrc.Append(m_dScale);
      if (m_params.Count > 0)
      {
        var nameList = m_params.Keys.OrderBy(name => name).ToArray();
        foreach (var name in nameList)
        {
          hashSrc.Append(name);
          object value = m_params[name];
          if (value is double)
          {
            const double round = 100000.0;
            var dv = (double)value;
            // Truncation goes toward zero, so -1.234567 becomes -1.23456 as well.
            dv = (int)(dv * round) / round;
            hashSrc.Append(dv.ToString());
          }
          else
          {
            hashSrc.Append(value.ToString());
          }
        }
      }
      string strToHash = hashSrc.ToString();
      // String hash codes are not guaranteed to stay the same across processes, so this value is
      // only good for in-memory dictionaries.
      return strToHash.GetHashCode();
    }
    /// <summary>
    /// Compares every field. Params must have the same key set and the same runtime type per value.
    /// Doubles and the scale are compared with KmUtil.Equ; other values are compared with their own
    /// Equals.
    /// </summary>
    public override bool Equals(object obj)
    {
      McParametricObjectRef src = obj as McParametricObjectRef;
      if (src == null)
        return false;
      if (m_Is3d != src.m_Is3d)
        return false;
      if (m_IsSimpleView != src.m_IsSimpleView)
        return false;
      if (m_HideHiddenLines != src.m_HideHiddenLines)
        return false;
      if (m_ElementID != src.m_ElementID)
        return false;
      if (m_ParamCodes != src.m_ParamCodes)
        return false;
      if (m_Implementation != src.m_Implementation)
        return false;
      if (m_RealView != src.m_RealView)
        return false;
      if (m_ViewInXY != src.m_ViewInXY)
        return false;
      if (m_Designation != src.m_Designation)
        return false;
      if (m_Standard != src.m_Standard)
        return false;
      // Equal counts plus every key of this ref being found in src means the two key sets are
      // identical.
      if (m_params.Count != src.m_params.Count)
        return false;
      foreach (KeyValuePair<string, object> pair in m_params)
      {
        object srcValue;
        if (!src.m_params.TryGetValue(pair.Key, out srcValue))
          return false;
        // A boxed int 5 and a boxed double 5.0 therefore count as different parameters.
        if (pair.Value.GetType() != srcValue.GetType())
          return false;
        if (srcValue is double)
        {
          var dv = (double)pair.Value;
          var srcDv = (double)srcValue;
          if (KmUtil.Equ(dv, srcDv))
            continue;
          else
            return false;
        }
        if (!pair.Value.Equals(srcValue))
          return false;
      }
      //compare dscale
      if (!KmUtil.Equ(m_dScale, src.m_dScale))
        return false;

      return true;
    }

    /// <summary>
    /// The casts to object make the null checks use reference comparison instead of calling this
    /// operator recursively. Two nulls are equal, one null is unequal, and otherwise Equals
    /// decides.
    /// </summary>
    public static bool operator ==(McParametricObjectRef obj1, McParametricObjectRef obj2)
    {
      if (((object)obj1 == null) && ((object)obj2 == null))
        return true;
      if (((object)obj1 == null && (object)obj2 != null) || ((object)obj1 != null && (object)obj2 == null))
        return false;
      return obj1.Equals(obj2);
    }

    public static bool operator !=(McParametricObjectRef obj1, McParametricObjectRef obj2)
    {
      return !(obj1 == obj2);
    }

    /// <summary>
    /// Produces a 2d copy of a ref: Is3d is forced to false and RealView is reset to Undefined,
    /// while everything else, including a new copy of the params dictionary, is carried over.
    /// </summary>
    public static McParametricObjectRef Make2dFrom(McParametricObjectRef StdPartRef)
    {
      return new McParametricObjectRef()
      {
        m_Is3d = false,
        m_ElementID = StdPartRef.m_ElementID,
        m_ParamCodes = StdPartRef.m_ParamCodes,
        m_Implementation = StdPartRef.m_Implementation,
        m_IsSimpleView = StdPartRef.m_IsSimpleView,
        m_HideHiddenLines = StdPartRef.m_HideHiddenLines,
        m_RealView = McParametricObject.ViewType.Undefined,
        m_ViewInXY = StdPartRef.m_ViewInXY,
        m_params = new Dictionary<string, object>(StdPartRef.m_params),
        m_Designation = StdPartRef.m_Designation,
        m_Standard = StdPartRef.m_Standard,
        m_dScale = StdPartRef.m_dScale,
      };
    }

    /// <summary>
    /// Restores the same defaults as the field initializers. The dictionary is cleared in place
    /// rather than replaced, so any other holder of that dictionary also sees it empty.
    /// </summary>
    public void SetNull()
    {
      m_Is3d = false;
      m_ElementID = 0;
      m_ParamCodes = "";
      m_Implementation = "";
      m_params.Clear();
      m_IsSimpleView = false;
      m_HideHiddenLines = true;
      m_RealView = McParametricObject.ViewType.Undefined;
      m_ViewInXY = McParametricObject.ViewType.Undefined;
      m_Designation = "";
      m_Standard = "";
      m_dScale = 1.0;
    }

    public McParametricObjectRef(McParametricObject StdPart, List<string> valsToCache = null)
    {
      InitByObject(StdPart, valsToCache);
    }

    /// <summary>
    /// A null object resets the ref to defaults. Otherwise the "PrmCodes" property is read with
    /// "0:0" as its fallback. Hidden-line hiding comes from "bHid", looked up first among public
    /// and then among protected variables.
    /// </summary>
    public void InitByObject(McParametricObject StdPart, List<string> valsToCache)
    {
      if (null == StdPart) 
      {
        SetNull();
        return;
      }
      m_Is3d = StdPart.Is3dPart;
      m_ElementID = StdPart.ElementID;
      m_ParamCodes = (string)StdPart.DbEntity.ObjectProperties.GetValueEx("PrmCodes", "0:0");
      m_Implementation = StdPart.Implementation;
      m_IsSimpleView = StdPart.SimpleView;
      m_HideHiddenLines = true;
      var bHidExVal = StdPart.Public.GetOrDefault("bHid");
      if (bHidExVal.IsUndefined)
        bHidExVal = StdPart.Protected.GetOrDefault("bHid");
      if (!bHidExVal.IsUndefined)
        m_HideHiddenLines = Util.FEQ(1.0, bHidExVal.AsNumber);
      m_RealView = StdPart.RealView;
      m_ViewInXY = StdPart.ViewInXY;

      //vars
      m_params.Clear();
      // Only the names listed in valsToCache are captured; a null list leaves params empty.
      AppendVarsFromObj(StdPart, valsToCache);

      m_Designation = KmObject.GetDesignation4ParametricObject(StdPart);
      m_Standard = McParametricDetailedCache.GetStandardFromStdPart(StdPart);
      m_dScale = StdPart.DbEntity.DScale;
    }

    /// <summary>
    /// For each requested name the public variable wins over the protected one. Names found in
    /// neither are skipped, and existing entries with the same name are overwritten. Returns how
    /// many names were found, for example 2 for ["L", "D", "X"] when only L and D exist.
    /// </summary>
    public int AppendVarsFromObj(McParametricObject StdPart, List<string> valsToCache)
    {
      int nRetVal = 0;
      if (valsToCache != null)
      {
        foreach (string name in valsToCache)
        {
          var exVal = StdPart.Public.GetOrDefault(name);
          if (exVal.IsUndefined)
          {
            var exVal2 = StdPart.Protected.GetOrDefault(name);
            if (!exVal2.IsUndefined)
              exVal = exVal2;

          }
          if (!exVal.IsUndefined)
          {
            m_params[name] = exVal.Value;
            ++nRetVal;
          }
        }
      }
      return nRetVal;
    }

    /// <summary>
    /// Writes format 2.1. Params are stored as indexed pairs after their count: {"L": 10.0, "D": 5}
    /// gives np = 2, prk0 = "L", prv0 = 10.0, prk1 = "D", prv1 = 5. The scale is written last, and
    /// the reader only looks for it when the minor version is above 0.
    /// </summary>
    public hresult OnMcSerialization(McSerializationInfo info)
    {
      if (null == info)
        return hresult.e_InvalidArg;
      info.Add("Mj", 2); //ver_major
      info.Add("Mn", 1); //ver_min
      info.Add("3d", m_Is3d);
      info.Add("EID", m_ElementID);
      info.Add("PCs", m_ParamCodes);
      info.Add("Impl", m_Implementation);
      info.Add("SV", m_IsSimpleView);
      info.Add("HHL", m_HideHiddenLines);
      info.Add("RV", (int)m_RealView);
      info.Add("XYV", (int)m_ViewInXY);
      info.Add("Des", m_Designation);
      info.Add("Std", m_Standard);
      //vars
      int np = m_params.Count;
      info.Add("np", np);
      if (np > 0)
      {
        int i = 0;
        foreach (KeyValuePair<string, object> pair in m_params)
        {
          var iStr = (i++).ToString();
          info.Add("prk" + iStr, pair.Key);
          info.Add("prv" + iStr, pair.Value);
        }
      }
      //dscale
      info.Add("dScale", m_dScale);
      return hresult.s_Ok;
    }
    /// <summary>
    /// Format 1.x holds a single variable "L" and no count or scale, so the scale keeps the 1.0 set
    /// by SetNull in the caller.
    /// </summary>
    private hresult _OnMcDeserialization_v1x(McSerializationInfo info)
    {
      if (!info.GetValue("3d", out m_Is3d))
        return hresult.e_Fail;
      if (!info.GetValue("EID", out m_ElementID))
        return hresult.e_Fail;
      if (!info.GetValue("PCs", out m_ParamCodes))
        return hresult.e_Fail;
      if (!info.GetValue("Impl", out m_Implementation))
        return hresult.e_Fail;
      //vars
      double len;
      if (!info.GetValue("L", out len))
        return hresult.e_Fail;
      m_params["L"] = len;

      if (!info.GetValue("SV", out m_IsSimpleView))
        return hresult.e_Fail;
      if (!info.GetValue("HHL", out m_HideHiddenLines))
        return hresult.e_Fail;
      int rescode;
      if (!info.GetValue("RV", out rescode))
        return hresult.e_Fail;
      m_RealView = (McParametricObject.ViewType)rescode;

      if (!info.GetValue("XYV", out rescode))
        return hresult.e_Fail;
      m_ViewInXY = (McParametricObject.ViewType)rescode;

      if (!info.GetValue("Des", out m_Designation))
        return hresult.e_Fail;

      if (!info.GetValue("Std", out m_Standard))
        return hresult.e_Fail;

      return hresult.s_Ok;
    }
    /// <summary>
    /// SetNull runs first so fields that older formats lack start at their defaults. Missing
    /// version keys or an unknown major version give e_MakeMeProxy; a missing field in a known
    /// format gives e_Fail, leaving the fields read so far in place.
    /// </summary>
    public hresult OnMcDeserialization(McSerializationInfo info)
    {
      SetNull();
      int ver_major;
      if (!info.GetValue("Mj", out ver_major))
        return hresult.e_MakeMeProxy;
      int ver_min;
      if (!info.GetValue("Mn", out ver_min))
        return hresult.e_MakeMeProxy;
      if (ver_major == 1)
      {
        return _OnMcDeserialization_v1x(info);
      }
      if (ver_major != 2)
      {
        return hresult.e_MakeMeProxy;
      }
      if (!info.GetValue("3d", out m_Is3d))
        return hresult.e_Fail;
      if (!info.GetValue("EID", out m_ElementID))
        return hresult.e_Fail;
      if (!info.GetValue("PCs", out m_ParamCodes))
        return hresult.e_Fail;
      if (!info.GetValue("Impl", out m_Implementation))
        return hresult.e_Fail;
      if (!info.GetValue("SV", out m_IsSimpleView))
        return hresult.e_Fail;
      if (!info.GetValue("HHL", out m_HideHiddenLines))
        return hresult.e_Fail;
      int rescode;
      if (!info.GetValue("RV", out rescode))
        return hresult.e_Fail;
      m_RealView = (McParametricObject.ViewType)rescode;
      if (!info.GetValue("XYV", out rescode))
        return hresult.e_Fail;
      m_ViewInXY = (McParametricObject.ViewType)rescode;
      if (!info.GetValue("Des", out m_Designation))
        return hresult.e_Fail;
      if (!info.GetValue("Std", out m_Standard))
        return hresult.e_Fail;
      //vars
      int np = 0;
      if (!info.GetValue("np", out np))
        return hresult.e_Fail;
      if (np > 0)
      {
        int i;
        string skey;
        string varName;
        object varValue = new object();
        for (i = 0; i < np; ++i)
        {
          skey = i.ToString();
          if (!info.GetValue("prk" + skey, out varName))
            return hresult.e_Fail;
          if (!info.GetValue("prv" + skey, out varValue))
            return hresult.e_Fail;
          m_params[varName] = varValue;
        }
      }
      //dscale
      m_dScale = 1.0;
      if (ver_min > 0)
        if (!info.GetValue("dScale", out m_dScale))
          return hresult.e_Fail;
      return hresult.s_Ok;
    }

    /// <summary>
    /// Writes stream format 3.1 in the same field order that read expects. Parameter values may
    /// only be double, string or int. Any other type throws NotImplementedException after the
    /// earlier fields are already in the stream.
    /// </summary>
    public hresult write(McStream S)
    {
      S.PutVersion(3, 1);
      S.PutBool(m_Is3d);
      S.PutI64(m_ElementID);
      S.PutString(m_ParamCodes);
      S.PutString(m_Implementation);
      S.PutBool(m_IsSimpleView);
      S.PutBool(m_HideHiddenLines);
      S.PutInt((int)m_RealView);
      S.PutInt((int)m_ViewInXY);
      S.PutString(m_Designation);
      S.PutString(m_Standard);
      //vars
      int np = m_params.Count;
      S.PutInt(np);
      if (np > 0)
      {
        foreach (KeyValuePair<string, object> pair in m_params)
        {
          S.PutString(pair.Key);
          if (pair.Value is double)
          {
            S.PutDouble((double)pair.Value);
          }
          else if (pair.Value is string)            
          {
            S.PutString((string)pair.Value);
          }
          else if (pair.Value is int)
          {
            S.PutInt((int)pair.Value);
          }
          else
          {
            KmUtil.DbgErrMsg("Writing is not provided for this type");
            throw new System.NotImplementedException();
          }
        }
      }
      //dscale
      S.PutDouble(m_dScale);
      S.WriteVersionBlockEnd();
      return hresult.s_Ok;
    }

    /// <summary>
    /// Mirrors write. Each parameter's type is taken from the tag of the next stream value instead
    /// of being stored separately. Major versions other than 3 give e_MakeMeProxy, and a minor
    /// version of 0 means there is no scale value to read.
    /// </summary>
    public hresult read(McStream S)
    {
      short ver_major;
      short ver_min;
      if (!S.GetVersion(out ver_major, out ver_min))
        return hresult.e_MakeMeProxy;
      if (ver_major != 3)
        return hresult.e_MakeMeProxy;
      S.GetBool(out m_Is3d);
      S.GetI64(out m_ElementID);
      S.GetString(out m_ParamCodes);
      S.GetString(out m_Implementation);
      S.GetBool(out m_IsSimpleView);
      S.GetBool(out m_HideHiddenLines);
      int rescode;
      S.GetInt(out rescode);
      m_RealView = (McParametricObject.ViewType)rescode;
      S.GetInt(out rescode);
      m_ViewInXY = (McParametricObject.ViewType)rescode;
      S.GetString(out m_Designation);
      S.GetString(out m_Standard);
      //vars
      m_params.Clear();
      int np;
      S.GetInt(out np);
      if (np > 0)
      {
        for (int i = 0; i < np; ++i)
        {
          string varName;
          S.GetString(out varName);
          var curType = S.GetCurrentTagType();
          switch (curType)
          {
            case McStream.TagType.Double:
              {
                double varValue;
                S.GetDouble(out varValue);
                m_params.Add(varName, varValue);
              }
              break;
            case McStream.TagType.String:
              {
                string varValue;
                S.GetString(out varValue);
                m_params.Add(varName, varValue);
              }
              break;
            case McStream.TagType.Int:
              {
                S.GetInt(out rescode);
                m_params.Add(varName, rescode);
              }
              break;
            default:
              {
                KmUtil.DbgErrMsg("Writing is not provided for this type");
                throw new System.NotImplementedException();
              }
          }
        }
      }
      m_dScale = 1.0;
      if (ver_min > 0)
        if (!S.GetDouble(out m_dScale))
          return hresult.e_Fail;

      S.ReadVersionBlockEnd();
      return hresult.s_Ok;
    }

    public bool SupportMcStreamSerialization()
    {
      return true;
    }
    /// <summary>
    /// Returns false only for an empty name or a missing dictionary. A name that is not present
    /// still returns true with paramValue left null, so callers must check the value as well.
    /// </summary>
    public bool GetParamValue(string strParamName, out object paramValue)
    {
      paramValue = null;
      if (string.IsNullOrEmpty(strParamName))
        return false;
      if (null == m_params)
        return false;
      if (m_params.ContainsKey(strParamName))
      {
        paramValue = m_params[strParamName];
      }
      return true;
    }
    /// <summary>
    /// Returns the shared cached instance, which other callers also receive;
    /// GetParametricObjectCopy returns a clone instead.
    /// </summary>
    public McParametricObject GetParametricObject_ro()
    {
      return McParametricDetailedCache.Get(this, false);
    }
    public McParametricObject GetParametricObjectCopy()
    {
      return McParametricDetailedCache.Get(this, true);
    }
  }

  /// <summary>
  /// The map is static, so every ref in the process shares it. No code in this class removes
  /// entries.
  /// </summary>
  public static class McParametricDetailedCache
  {

    static Dictionary<McParametricObjectRef, McParametricObject> m_refToObj =
      new Dictionary<McParametricObjectRef, McParametricObject>();    
    /// <summary>
    /// On a miss, builds an object from the ref in this order: initialize by element id, apply the
    /// implementation, set the codes and scale, apply the variable changes, set the view flags,
    /// then invalidate and update. If Initialize or SetImplementationAndProcess fails, it returns
    /// null and caches nothing.
    /// </summary>
    public static McParametricObject Get(McParametricObjectRef StdPartRef, bool bCopy = false)
    {
      McParametricObject retVal;
      if (!m_refToObj.TryGetValue(StdPartRef, out retVal))
      {
        retVal = new McParametricObject(StdPartRef.m_Is3d);
        if (!retVal.Initialize(StdPartRef.m_ElementID))
          return null;        
        if (!retVal.SetImplementationAndProcess(StdPartRef.m_Implementation))
          return null;        
        retVal.DbEntity.ObjectProperties["PrmCodes"] = StdPartRef.m_ParamCodes;
        retVal.DbEntity.DScale = StdPartRef.m_dScale;
        var lstExValues = new List<ExValue>();
        if (StdPartRef.m_params.Count > 0)
        {
          foreach (KeyValuePair<string, object> pair in StdPartRef.m_params)
          {
            lstExValues.Add(new ExValue(pair.Key, pair.Value));
          }
        }
        // For 2d views, "hid" is forced to 0 and "bHid" is made to match the ref. For example, if
        // the ref says false but the object has bHid = 1, FEQ gives true, which differs from
        // false, so bHid is set to 0.0.
        if (!StdPartRef.m_Is3d)
        {
          //hiding hl for views              
          var exvalHid = retVal.Public.GetOrDefault("hid");
          if (exvalHid.IsUndefined)
            exvalHid =retVal.Protected.GetOrDefault("hid");
          if (!exvalHid.IsUndefined && Util.FNE(0.0, exvalHid.AsNumber))
          {
            exvalHid.Value = 0;
            lstExValues.Add(exvalHid);
          }
          var exvalBHid = retVal.Public.GetOrDefault("bHid");
          if (exvalBHid.IsUndefined)
            exvalBHid = retVal.Protected.GetOrDefault("bHid");
          if (!exvalBHid.IsUndefined && Util.FEQ(1.0, exvalBHid.AsNumber) != StdPartRef.m_HideHiddenLines)
          {
            exvalBHid.Value = StdPartRef.m_HideHiddenLines ? 1.0 : 0.0;
            lstExValues.Add(exvalBHid);
          }
        }
        // Change is called only when there is at least one value to apply.
        if (lstExValues.Count > 0)
          retVal.Change(lstExValues, false);
        retVal.RealView = StdPartRef.m_RealView;
        retVal.ViewInXY = StdPartRef.m_ViewInXY;
        retVal.SimpleView = StdPartRef.m_IsSimpleView;        
        retVal.InvalidateView();
        retVal.DbEntity.Update();
        // The key is extracted from the built object with the same variable names, so it holds the
        // values after processing. A later lookup hits only when it equals this extracted ref.
        var unk = new McParametricObjectRef(retVal, StdPartRef.m_params.Keys.ToList());
        m_refToObj[unk] = retVal;
      }
      // The scale from the ref is applied before the update; after that the returned object, and
      // the cached one, is kept at scale 1.
      if (!KmUtil.Equ(retVal.DbEntity.DScale, 1.0))
        retVal.DbEntity.DScale = 1.0;              
      if (!bCopy)
        return retVal;

      // The clone is separate from the cached entry, so changes to it do not reach other callers.
      // A failed cast returns null.
      var retValCopy = retVal.DbEntity.Clone() as McDbEntity;
      if (null == retValCopy)
        return null;
      return retValCopy.Cast<McParametricObject>();
    }
    /// <summary>
    /// Tries three public variable names in turn and keeps the first non-empty string. Null text is
    /// turned into an empty string, and the result is empty if none of the names give a value.
    /// Protected variables are not consulted.
    /// </summary>
    public static String GetStandardFromStdPart(McParametricObject stdPart)
    {
      String strValue = "";
      // В оснастке обозначена почему-то 3-мя способами:
      var exValue = stdPart.Public.GetOrDefault("strStandard");
      if (!exValue.IsUndefined)
      {
        strValue = exValue.AsString;
        if (null == strValue)
          strValue = "";
      }
      if (Util.IsEmpty(strValue))
      {
        exValue = stdPart.Public.GetOrDefault("sStandart");
        if (!exValue.IsUndefined)
        {
          strValue = exValue.AsString;
          if (null == strValue)
            strValue = "";
        }
      }
      if (Util.IsEmpty(strValue))
      {
        exValue = stdPart.Public.GetOrDefault("sStandard");
        if (!exValue.IsUndefined)
        {
          strValue = exValue.AsString;
          if (null == strValue)
            strValue = "";
        }
      }
      return strValue;
    }
  }
}
