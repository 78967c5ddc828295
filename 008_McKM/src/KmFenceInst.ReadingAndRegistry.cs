/*
 * Restores a fence object from an McStream, reads its three element records, copies a chosen set
 * of properties to and from the "Fence" settings storage, and builds the dynamic properties shown
 * for the object. read takes the fields in one fixed order that must match the writer. Fields
 * added later sit in blocks gated by the minor version, and each gated field gets a default first
 * so that older streams still load. Element data lives in m_PropsElements, keyed by category
 * strings. Per-element properties in GetProperties, GetElementsProps and _GetProperty carry a
 * "_<index>" suffix, where the index points into s_nameCategory. _GetPropNames caches the general
 * property names in the static s_propNames.
 */
using System;
using System.Collections;
using System.Linq;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Collections.Generic;

namespace McKM
{
  /// <summary>
  /// Класс параметрического объекта забора
  /// </summary>
  public partial class KmFenceInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IMcStreamSerializable
  {
    /// <summary>
    /// Функция используется для загрузки данных объекта из потока <see cref="McStream"/>.
    /// </summary>
    public override hresult read(McStream S)
    {
      // The major version picks the record layout. The minor version tells how many appended
      // blocks follow the base fields.
      short nMajor, nMinor;
      if (!S.GetVersion(out nMajor, out nMinor))
        return hresult.e_Fail;

      // Если версия объекта не та, что пишем, то пропускаем загрузку дальше, пусть
      // этот объект загружает класс предка, если сможет.
      if (nMajor != 2)
        return hresult.e_Fail;

      // From here the fields are read strictly in stream order with no tags, so inserting,
      // removing or reordering any read shifts every later value.
      if (!S.GetBool(out m_BoardTypedByUser))
        return hresult.e_Fail;

      if (!S.GetDouble(out m_board_L))
        return hresult.e_Fail;

      if (!S.GetDouble(out m_FenceMass))
        return hresult.e_Fail;

      if (!S.GetString(out m__strID))
        return hresult.e_Fail;
      // During an Open command, a stored ID string is replaced by the text of the object's current
      // non-null ID, so m__strID follows this object rather than the saved value.
      if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Open)
        if (!ID.IsNull)
          m__strID = ID.ToString();


      if (!S.GetInt(out m__iPropSyncVal))
        return hresult.e_Fail;

      // The host view id and the transform matrix are filled through ref arguments.
      if (!S.GetId(ref m_IdHostView))
        return hresult.e_Fail;

      if (!S.GetMatrix(ref m_tfm))
        return hresult.e_Fail;

      // The dimension block runs L, l1…l9, then the int n, then H, h1, hk and the board height, in
      // exactly this order.
      if (!S.GetDouble(out m_L))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_l1))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_l2))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_l3))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_l4))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_l5))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_l6))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_l7))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_l8))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_l9))
        return hresult.e_Fail;
      if (!S.GetInt(out m_n))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_H))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_h1))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_hk))
        return hresult.e_Fail;
      if (!S.GetDouble(out m_board_H))
        return hresult.e_Fail;

      if (!S.GetDouble(out m_minLen))
        return hresult.e_Fail;

      if (!S.GetBool(out m_isBoard))
        return hresult.e_Fail;

      // Front is what remains in m_CurrentView if reading the view int fails and read returns
      // e_Fail.
      m_CurrentView = ViewType.Front;
      int tmpInt;

      {
        if (!S.GetInt(out tmpInt))
          return hresult.e_Fail;
        m_CurrentView = (ViewType)tmpInt;

        {
          // линия задания ограждения
          m_baseLine = new LineSeg3d();
          // A new segment is created and then filled from the stream, so no geometry from before
          // the load survives.
          m_baseLine.read(S);
          if (!S.GetInt(out tmpInt))
            return hresult.e_Fail;

          // The loop runs over a ToList snapshot because its body writes back into
          // m_PropsElements, and writing into a dictionary while enumerating it directly would
          // throw. Element records are consumed in the dictionary's enumeration order. Keys other
          // than the three fence categories read nothing from the stream.
          foreach (var de in m_PropsElements.ToList())
          {
            if (de.Key == Resources.Strings.FenceHandRail)
            {
              // The handrail instance is filled in place and then stored again under its key, so
              // the dictionary entry and m_HandRail are the same object.
              if (_ReadTypeElement(S, nMinor, m_HandRail) != hresult.s_Ok)
              {
                return hresult.e_Fail;
              }

              m_PropsElements[de.Key] = m_HandRail;
            }

            else if (de.Key == Resources.Strings.FenceStand)
            {
              if (_ReadTypeElement(S, nMinor, m_Stand) != hresult.s_Ok)
              {
                return hresult.e_Fail;
              }

              m_PropsElements[de.Key] = m_Stand;
            }

            else if (de.Key == Resources.Strings.FenceIntermediateElement)
            {
              if (_ReadTypeElement(S, nMinor, m_InterElement) != hresult.s_Ok)
              {
                return hresult.e_Fail;
              }

              m_PropsElements[de.Key] = m_InterElement;
            }
          }
        }

      }//забор

      // For streams with minor 0 the board mark type becomes None, and m_boardMarkId keeps
      // whatever value it already had.
      m_boardMarkContentType = FenceMarkContentType.None;
      // Так компилятор не ругается на неинициализированную переменную.
      McObjectId tempOID = default(McObjectId);
      // Добавлено 15-12-2022 г.
      // если поля мини-текста полотна забора были записаны в более,
      // позже данные в отдельном блоке
      if (nMinor > 0)
      {
        // Minor 1 and up adds the board mini-text block: a content-type int followed by the mark
        // object id.
        if (!S.GetInt(out tmpInt))
          return hresult.e_Fail;
        m_boardMarkContentType = (FenceMarkContentType) tmpInt;

        if (!S.GetId(ref tempOID))
          return hresult.e_Fail;
        m_boardMarkId = tempOID;
      }

      // Добавлено 27-12-2022 г.
      // данные, добавленные позднее, записаны в отдельном блоке
      m_presentType = KmObject.KmPresentType.kSchematic;
      // Minor 2 and up adds presentation type, conditional display type, element size, board
      // thickness, board material and board standard. Older streams get schematic and type_1, and
      // the other four fields keep their previous values.
      m_typeCondDisplay = KmPileInst.TypeConditionalDisplay.type_1;
      if (nMinor > 1)
      {
        if (!S.GetInt(out tmpInt))
          return hresult.e_Fail;
        m_presentType = (KmObject.KmPresentType) tmpInt;

        // Добавлено 27-01-2022 г.
        if (!S.GetInt(out tmpInt))
          return hresult.e_Fail;
        m_typeCondDisplay = (KmPileInst.TypeConditionalDisplay) tmpInt;

        // Добавлено 25-03-2022 г.
        if (!S.GetDouble(out m_dElementSize))
          return hresult.e_Fail;

        if (!S.GetDouble(out m_boardThickness))
          return hresult.e_Fail;

        if (!S.GetString(out m_sBoardMaterial))
          return hresult.e_Fail;

        if (!S.GetString(out m_sBoardStandard))
          return hresult.e_Fail;
      }

      // Добавлено 19-05-2022 г.
      // данные, добавленные позднее, записаны в отдельном блоке
      m_standType = StandTypes.Perpendicular;
      // Minor 3 and up stores the stand type as an enum. Older streams default it to
      // Perpendicular.
      if (nMinor > 2)
      {
        // если не удалось считать объект
        if (!S.GetEnumerable(out m_standType))
          return hresult.e_Fail;
      }

      // The polyline is always replaced by an empty one. It gets filled only when minor is 4 or
      // more and the flag before it is true. For example, minor 4 with the flag false gives an
      // empty polyline but still reads the drawing method.
      m_basePolyline = new Polyline3d();
      if (nMinor > 3)
      {
        // m_drawingMethod is set only inside this block, so for streams with minor 3 or lower it
        // keeps its prior value.
        m_drawingMethod = DrawingMethods.Linear;
        // если не удалось считать объект
        if (!S.GetEnumerable(out m_drawingMethod))
          return hresult.e_Fail;

        // This flag records whether polyline data was written, and the polyline is read only when
        // it is true.
        if(!S.GetBool(out bool bContinue))
          return hresult.e_Fail;

        if (bContinue)
          m_basePolyline.read(S);

      }

      // Older streams have no switch for the intermediate element, so it is treated as enabled.
      m_bIsIntermediateElementOn = true;
      if (nMinor > 4)
      {
        if (!S.GetBool(out m_bIsIntermediateElementOn))
          return hresult.e_Fail;
      }

      m_fenceMarkContentType = FenceMarkContentType.None;
      m_FenceMarkId = McObjectId.Null;
      // Minor 6 and up adds the mark type and mark id for the whole fence. Without this block they
      // are None and Null. Example: a minor 3 stream passes the >0, >1 and >2 blocks and skips the
      // >3, >4 and >5 blocks.
      if (nMinor > 5)
      {
        if (!S.GetEnumerable(out m_fenceMarkContentType))
          return hresult.e_Fail;

        if (!S.GetId(ref m_FenceMarkId))
          return hresult.e_Fail;
      }

      // The version block must also close successfully for read to return s_Ok.
      if (!S.ReadVersionBlockEnd())
        return hresult.e_Fail;
      return hresult.s_Ok;
    }


    /// <summary>
    /// Считывает свойства ТРо ограждения. 
    /// </summary>
    /// <param name="S">Считываемый объект <see cref="McStream"/>.</param>
    /// <param name="minor">Минорная версия объекта.</param>
    /// <param name="element">Свойства типоразмера, в которые будет производиться считывание</param>
    /// <returns><see cref="hresult.s_Ok"/> в случае успешного считывания.</returns>
    private hresult _ReadTypeElement(McStream S, short minor, TypeElement element)
    {
      // Each element record holds a section type int, then standard, type dimension and material
      // strings, the UidStdPart int64, ParCode, a length double and a user-typed flag, and, when
      // minor is above 0, the mark type and mark note id. The element is updated field by field,
      // so a failure midway leaves it partly overwritten.
      if (!S.GetInt(out int outRes))
      {
        return hresult.e_Fail;
      }

      element.SectionType = (KmObject.KmCompositeSectionType) outRes;
      if (!S.GetString(out string strRes))
      {
        return hresult.e_Fail;
      }

      element.Standard = strRes;

      if (!S.GetString(out strRes))
      {
        return hresult.e_Fail;
      }

      element.TypeDim = strRes;

      if (!S.GetString(out strRes))
      {
        return hresult.e_Fail;
      }

      element.Material = strRes;
      if (!S.GetI64(out long int64result))
      {
        return hresult.e_Fail;
      }

      element.UidStdPart = int64result;

      if (!S.GetString(out strRes))
      {
        return hresult.e_Fail;
      }

      element.ParCode = strRes;
      if (!S.GetDouble(out double doubleRes))
      {
        return hresult.e_Fail;
      }

      element.Len = doubleRes;
      if (!S.GetBool(out bool boolRes))
      {
        return hresult.e_Fail;
      }

      element.LenTypedByUser = boolRes;
      // With minor 0 the mark type is reset to None, and MarkNoteId keeps its current value.
      element.MarkContentType = FenceMarkContentType.None;
      // Добавлено 15-12-2022 г. 
      // если поля мини-текста были записаны в более,
      // позже данные в отдельном блоке
      if (minor > 0)
      {
        if (!S.GetInt(out int tempInt))
          return hresult.e_Fail;
        element.MarkContentType = (FenceMarkContentType)tempInt;

        // Так компилятор не ругается на неинициализированную переменную.
        McObjectId tempOID = default(McObjectId);
        if (!S.GetId(ref tempOID))
          return hresult.e_Fail;
        element.MarkNoteId = tempOID;
      }

      return hresult.s_Ok;
    }

    /// <summary>
    /// Функция используется чтобы сообщить о том, что класс поддерживает сериализацию. Надо переопределить
    /// для возвращения <c>true</c>, если класс поддерживает сериализацию
    /// </summary>
    /// <returns>True, если класс поддерживает сериализацию, иначе false</returns>
    public override bool SupportMcStreamSerialization()
    {
      // Returning true makes the object report McStream serialization support.
      return true;
    }

    #region Маркировка
    /// <summary>
    /// Получить список имен свойств, сохраняемых в реестре.
    /// </summary>
    /// <param name="strPropName">Есть префикс - взять свойства с этим префиксом</param>
    /// <param name="iCount">Количество свойств</param>
    /// <returns>Имена свойств, с префиксом или без.</returns>
    private List<string> GetPropNameWithPrefix(string strPropName, int iCount)
    {
      // Builds "prefix_0" up to "prefix_{n-1}". For example, ("fe_M", 3) gives fe_M_0, fe_M_1 and
      // fe_M_2. A null or empty prefix, or a count of zero or less, gives an empty list.
      var listProperty = new List<string>();
      if (string.IsNullOrEmpty(strPropName))
        return listProperty;
      for (int i = 0; i < iCount; i++)
        listProperty.Add(string.Format("{0}_{1}", strPropName, i));

      return listProperty;
    }

    /// <summary>
    /// Получить список имен свойств, сохраняемых в реестре.
    /// </summary>
    /// <returns>Имена свойств, сохраняемых в реестре.</returns>
    public List<string> GetPropertyNamesFromRegistry()
    {
      // There are 31 fixed names plus nine suffixed ones (fe_M_0..2, fe_ST_0..2, fe_Len_0..2), so
      // 40 in total. A new list is built on each call. Its order is the order in which
      // ReadFromRegistry applies the values.
      List<string> lstPropNames = new List<string>()
                                  {
                                    "hrMarkT", "stMarkT", "ieMarkT", "fe_View", "fe_prsntType", "fe_condType",
                                    "isBoard", "board_H",
                                    "board_L", "boardThcknss", "brdMarkT", "boardStndrt", "boardMaterial", "L", "l1",
                                    "l2", "l3",
                                    "l4", "l5", "l6", "l7", "l8", "l9",
                                    "n", "H", "h1", "hk", "fe_drawMethod", "objType", "feMarkT", "fe_standType"
                                  };
      var listProperty = new List<string>();
      listProperty.AddRange(GetPropNameWithPrefix("fe_M", 3));
      listProperty.AddRange(GetPropNameWithPrefix("fe_ST", 3));
      listProperty.AddRange(GetPropNameWithPrefix("fe_Len", 3));
      lstPropNames.AddRange(listProperty);
      return lstPropNames;

    }

    /// <summary>
    /// Записать параметры ограждения в реестр windows.
    /// </summary>
    public void WriteToRegistry()
    {
      // If no storage is returned, nothing is written.
      var rs = UI.KmDialogsUtils.GetRegStorage("Fence");
      if (rs == null)
        return;
      foreach (var strPropName in GetPropertyNamesFromRegistry())
      {
        // Names with no property or a null value are skipped, so their stored entries stay as they
        // were.
        var property = GetProperty(strPropName);
        if (property == null)
          continue;

        var vPropValue = property.GetValue();
        if (vPropValue == null)
          continue;

        rs[strPropName] = vPropValue;
      }

      int index = 0;
      // The element in position i of m_PropsElements' enumeration order writes to elementID_i and
      // PrmCodes_i. ReadFromRegistry matches them back by the same positions.
      var propNames_ElementsUIDStdPart = GetPropNameWithPrefix("elementID", 3);
      var propNames_ElementsMarkPrammNames = GetPropNameWithPrefix("PrmCodes", 3);
      foreach (var element in m_PropsElements)
      {
        rs[propNames_ElementsUIDStdPart[index]] = element.Value.UidStdPart;
        rs[propNames_ElementsMarkPrammNames[index]] = element.Value.ParCode;
        index++;
      }
    }

    /// <summary>
    /// Прочитать параметры ограждения из реестра windows.
    /// </summary>
    public void ReadFromRegistry()
    {
      // Element part-library choices are restored before the general properties are applied.
      var rs = UI.KmDialogsUtils.GetRegStorage("Fence");
      if (rs == null)
        return;

      var index = 0;
      var propNames_ElementsUIDStdPart = GetPropNameWithPrefix("elementID", 3);
      var propNames_ElementsMarkPrammNames = GetPropNameWithPrefix("PrmCodes", 3);
      foreach (var element in m_PropsElements)
      {
        // The element's current UID text serves as the default. If nothing is stored, the
        // comparison below is equal and the element is left alone.
        string sNewElementStdPart = element.Value.UidStdPart.ToString();
        var sNewMarkParamName = element.Value.ParCode;
        //Считать UidStdPart из реестра
        var sUidStdPart = rs.GetStringOrDefault(propNames_ElementsUIDStdPart[index], sNewElementStdPart);
        // The element is re-targeted only when the stored UID differs. Example: the element has
        // UID 5 and the storage holds "7", so part 7 is copied from the cache and its designation
        // and common name become the element's type dimension and standard. A stored value that is
        // not numeric makes Convert.ToInt64 throw.
        if (sUidStdPart != sNewElementStdPart)
        {
          //Считать имя параметра для подстановки в мини-текст
          var sMarkParamName = rs.GetStringOrDefault(propNames_ElementsMarkPrammNames[index], sNewMarkParamName);

          //Создать объект (параметрический) по UidStdPart
          var uid = Convert.ToInt64(sUidStdPart);
          // The cache returns a copy, so setting PrmCodes on it changes only this copy.
          var paramObject = KmMain.ParametricCache.GetCopy(uid);

          //---Установить PrmCodes объекту
          paramObject.DbEntity.ObjectProperties["PrmCodes"] = sMarkParamName;

          //---Установить ему Standard и TypeDim
          //Получить его TypeDim
          var pTypeDim = paramObject.Public.GetOrDefault("Designation");
          // Designation is looked up among the public parameters first and then among the
          // protected ones. If both are undefined, the standard and type dimension stay unchanged.
          if (pTypeDim.IsUndefined)
            pTypeDim = paramObject.Protected.GetOrDefault("Designation");

          if (!pTypeDim.IsUndefined)
          {
            //Установить его TypeDim (property["fe_DTP"])
            _SetStandard(element.Value, paramObject.CommonName, true);
            _SetTypeDim(element.Value, pTypeDim.AsString, true);
          }


        }
        index++;
      }

      //---Считать остальные данные
      foreach (var strPropName in GetPropertyNamesFromRegistry())
      {
        // Each name is applied in list order through the property's own string setter.
        SetPropFromRegistry(rs, strPropName);
      }
    }
    /// <summary>
    /// Applies one stored value. A missing property, a missing entry or an empty stored string
    /// leaves the property unchanged, so an empty stored value never clears anything.
    /// </summary>
    public void SetPropFromRegistry(Renlelia.Settings.RegStorage rs, string strPropName)
    {
      var property = GetProperty(strPropName);
      if (property == null)
        return;
      string strPropValue = rs.GetStringOrDefault(strPropName, string.Empty);
      if (!string.IsNullOrEmpty(strPropValue))
        property.SetValue(strPropValue);
    }

    /// <summary>
    /// The list is built once into the static s_propNames and shared by every instance afterwards.
    /// The cached list itself is returned, and its order sets the order of the general properties
    /// in GetProperties.
    /// </summary>
    private List<string> _GetPropNames()
    {
      if (s_propNames != null)
      {
        return s_propNames;
      }

      s_propNames = new List<string>();
      s_propNames.Add("objType");

      s_propNames.Add("_fenceSyncProp");

      s_propNames.Add("fe_View");

      s_propNames.Add("fe_prsntType");
      s_propNames.Add("fe_standType");
      s_propNames.Add("fe_condType");

      s_propNames.Add("fe_elmntSize");

      s_propNames.Add("isBoard");

      s_propNames.Add("fe_Mass");

      s_propNames.Add("prtpos");
      s_propNames.Add("L");
      s_propNames.Add("l1");
      s_propNames.Add("l2");
      s_propNames.Add("l3");
      s_propNames.Add("l4");
      s_propNames.Add("l5");
      s_propNames.Add("l6");
      s_propNames.Add("l7");
      s_propNames.Add("l8");
      s_propNames.Add("l9");
      s_propNames.Add("H");
      s_propNames.Add("h1");
      s_propNames.Add("hk");
      s_propNames.Add("n");
      s_propNames.Add("boardStndrt");
      s_propNames.Add("boardMaterial");
      s_propNames.Add("boardThcknss");
      s_propNames.Add("board_H");
      s_propNames.Add("board_L");
      s_propNames.Add("fenceInSpec");
      s_propNames.Add("brdUserT");

      // Добавлено 15-12-2022 г.
      // мини-тексты элементов и полотна
      s_propNames.Add("hrMarkT");
      s_propNames.Add("stMarkT");
      s_propNames.Add("ieMarkT");
      s_propNames.Add("brdMarkT");

      s_propNames.Add("fe_isIntermediateElementOn");

      // Добавлено 27-12-2022 г.
      // для ограждения
      s_propNames.Add("feMarkT");

      return s_propNames;
    }

    /// <summary>
    /// Names for which GetProperty yields null are left out.
    /// </summary>
    public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
    {
      exclusive = true; // запретим все существующие свойства
      List<McDynamicProperty> PropertyCol = new List<McDynamicProperty>();

      foreach (string name in _GetPropNames())
      {
        McDynamicProperty p = GetProperty(name);
        if (p != null)
        {
          PropertyCol.Add(p);
        }
      }

      // к имени свойства элемента ограждения добавляется суффикс _<номер категории>
      string suffix = "";
      // For each category index i, seven element properties are added with the suffix "_i". For
      // example, i = 1 gives fe_ST_1, fe_SD_1, fe_DTP_1, fe_M_1, ctElem_1, fe_Len_1 and userT_1,
      // all under category s_nameCategory[1]. General properties come first in the result.
      for (int i = 0; i < s_nameCategory.Count; i++)
      {
        suffix = "_" + i.ToString();
        foreach (string elementPropName in new[] { "fe_ST", "fe_SD", "fe_DTP", "fe_M", "ctElem", "fe_Len", "userT" })
        {
          McDynamicProperty p = _GetProperty(elementPropName + suffix, s_nameCategory[i], suffix);
          if (p != null)
          {
            PropertyCol.Add(p);
          }
        }
      }

      return PropertyCol;
    }

    /// <summary>
    /// Является ли свойство свойством элемента ограждения (имя оканчивается на _цифра)?
    /// </summary>
    /// <param name="propName">имя свойства</param>
    /// <returns></returns>
    private bool IsElementsProps(string propName)
    {
      // Only a single trailing digit after '_' counts. "fe_M_2" and "_5" match. "fe_M" and names
      // shorter than two characters do not.
      int len = propName.Length;
      if (len < 2)
        return false;

      return propName[len - 2] == '_' && char.IsDigit(propName[len - 1]);
    }

    /// <summary>
    /// Получить свойство элемента ограждения по имени с суффиксом номера категории.
    /// </summary>
    /// <param name="propName">имя свойства</param>
    /// <returns></returns>
    private McDynamicProperty GetElementsProps(string propName)
    {
      McDynamicProperty property = null;
      int index;
      // The last character is parsed as the category index. Example: "fe_SD_1" gives index 1,
      // category s_nameCategory[1] and suffix "_1". A non-digit last character returns null.
      if (int.TryParse(propName[propName.Length - 1].ToString(), out index))
      {
        string category = s_nameCategory[index];
        string suffix = "_" + index.ToString();
        property = _GetProperty(propName, category, suffix);
      }

      return property;
    }
    #endregion
    
    /// <summary>
    /// The prefix argument receives the "_&lt;index&gt;" suffix. The name is matched against each
    /// base name plus that suffix, and an unmatched name returns null. The six section-type strings
    /// below are the choice list for fe_ST only.
    /// </summary>
    private Pelvira.McDynamicProperty _GetProperty(string name, string category, string prefix)
    {
      List<string> inValues = new List<string>();

      inValues.Add(Resources.Strings.FenceChannel);
      inValues.Add(Resources.Strings.FenceAngleOfUnequal);
      inValues.Add(Resources.Strings.FenceAngle);
      inValues.Add(Resources.Strings.FencePipeRound);
      inValues.Add(Resources.Strings.FencePipeSquare);
      inValues.Add(Resources.Strings.FencePipeRectangular);

      // Отказ от FenceDynamicPropertyControl из-за бага
      FenceDynamicPropertyImpl property = null;
      // Section type gets its choice list and visibility or writability settings only while no
      // property sync and no template update is running. The ReadOnly extended attribute is set in
      // either case.
      if (name == ("fe_ST" + prefix))
      {
        property = new FenceDynamicPropertyImpl(this,
                                                category,
                                                name,
                                                Resources.Strings.FenceType,
                                                KmObject.SectionTypeToString(m_PropsElements[category].SectionType));
        property.SetExAttributes(Pelvira.ExAttributesProperties.ReadOnly);
        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaFence.IsUpdateByTemplateFence)
        {
          var tmpLst = inValues;
          property.SetBrowsable((int) KmDynPropertyDispatchType.AlwaysVisible);
          property.SetReadOnly((int) KmDynPropertyDispatchType.AlwaysWriteable);
          property.SetValues(tmpLst);
        }

        property.SetExAttributes(Pelvira.ExAttributesProperties.ReadOnly);
        return property;
      }

      // The material choices come from the list for the current standard and are sorted in place
      // before use.
      if (name == ("fe_M" + prefix))
      {
        property = new FenceDynamicPropertyImpl(this,
                                                category,
                                                name,
                                                Resources.Strings.Material,
                                                m_PropsElements[category].Material);
        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaFence.IsUpdateByTemplateFence)
        {
          List<string> inValues2 = UI.MaterialStore.MaterialListForCurrentStandard;
          inValues2.Sort();
          property.SetValues(inValues2);
          property.SetBrowsable((int) KmDynPropertyDispatchType.AlwaysVisible);
          property.SetReadOnly((int) KmDynPropertyDispatchType.AlwaysWriteable);
        }

        return property;
      }

      // The standard choices are the descriptions of every cache element for this element's
      // section type.
      if (name == ("fe_SD" + prefix))
      {
        property = new FenceDynamicPropertyImpl(this,
                                                category,
                                                name,
                                                Resources.Strings.GridStdProp,
                                                m_PropsElements[category].Standard);
        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaFence.IsUpdateByTemplateFence)
        {
          var tmpParVal = new List<string>();
          var all = KmMain.ParametricCache.GetElements4Section(m_PropsElements[category].SectionType, false);
          foreach (var desc in all.Values)
          {
            tmpParVal.Add(desc.Description);
          }

          if (tmpParVal != null)
          {
            property.SetValues(tmpParVal);
          }

          property.SetBrowsable((int) KmDynPropertyDispatchType.AlwaysVisible);
          property.SetReadOnly((int) KmDynPropertyDispatchType.AlwaysWriteable);
        }

        property.SetExAttributes(Pelvira.ExAttributesProperties.ReadOnly);
        return property;
      }

      // The type-dimension choices are the unique Designation values for the element's current
      // part UID. Unlike the other branches, visibility and writability are set here even during
      // sync or template updates.
      if (name == ("fe_DTP" + prefix))
      {
        property = new FenceDynamicPropertyImpl(this,
                                                category,
                                                name,
                                                Resources.Strings.DimensionType,
                                                m_PropsElements[category].TypeDim);
        if (!KmProjAdapter.IsSyncPropsNow && !KmMetaFence.IsUpdateByTemplateFence)
        {
          var tmpVal = KmMain.ParametricCache.GetElementParamValuesList(m_PropsElements[category].UidStdPart,
                                                                        "Designation",
                                                                        McParametricCache.ListMode.Unique_NoSort);
          if (tmpVal != null)
          {
            property.SetValues(tmpVal);
          }
        }

        property.SetBrowsable((int) KmDynPropertyDispatchType.AlwaysVisible);
        property.SetReadOnly((int) KmDynPropertyDispatchType.AlwaysWriteable);
        property.SetExAttributes(Pelvira.ExAttributesProperties.ReadOnly);
        return property;
      }

      // Length in the specification comes from GetLenElement for the category and is created with
      // SetReadOnly(1).
      if (name == ("fe_Len" + prefix))
      {
        double sizeOfElement = 0.0;

        sizeOfElement = GetLenElement(category);
        property = new FenceDynamicPropertyImpl(this,
                                                category,
                                                name,
                                                Resources.Strings.FenceLengthInSpec,
                                                sizeOfElement);

        property.SetBrowsable((int) KmDynPropertyDispatchType.AlwaysVisible);
        property.SetReadOnly(1);
        return property;
      }

      // The count comes from GetPropsElementCount, so a handrail of zero length shows 0.
      if (name == ("ctElem" + prefix))
      {
        int countOfElement = GetPropsElementCount(category);

        property = new FenceDynamicPropertyImpl(this,
                                                category,
                                                name,
                                                Resources.Strings.FenceCount,
                                                countOfElement);

        property.SetBrowsable((int) KmDynPropertyDispatchType.AlwaysVisible);
        property.SetReadOnly(1);
        return property;
      }

      // The user-typed length flag is hidden and uses its system name as its display name.
      if (name == ("userT" + prefix))
      {
        property = new FenceDynamicPropertyImpl(this,
                                                category,
                                                name,
                                                name,
                                                m_PropsElements[category].LenTypedByUser);

        property.SetBrowsable((int) KmDynPropertyDispatchType.AlwaysInvisible);
        property.SetReadOnly(1);
        return property;
      }

      return null;
    }

    /// <summary>
    /// Определяет количество элементов для свойств
    /// </summary>
    /// <param name="category">Наименование элемента</param>
    /// <returns></returns>
    public int GetPropsElementCount(string category)
    {
      // Handrail and intermediate element each count as 1 when their length is positive and 0
      // otherwise. Stands use CountStands. An empty or unknown category gives 0.
      int count = 0;
      if (string.IsNullOrEmpty(category))
        return count;

      if (category == Resources.Strings.FenceHandRail)
      {
        if (HandrailLen_L > 0)
          count = 1;
        else
          count = 0;
      }
      else if (category == Resources.Strings.FenceIntermediateElement)
      {
        if (InterElementLen > 0)
          count = 1;
        else
          count = 0;
      }
      else if (category == Resources.Strings.FenceStand)
      {
        count = CountStands;
      }

      return count;
    }

    /// <summary>
    /// Only properties in the board category are visible, and all others are hidden.
    /// </summary>
    private McDynamicProperty _GetGeomDoubleProp(String SysName, String Category, String DispName, double val)
    {
      // Отказ от FenceDynamicPropertyControl из-за бага
      var prop = new FenceDynamicPropertyImpl(this, Category, SysName, DispName, val);
      if (Category == Resources.Strings.FenceBoardElement)
      {
        prop.SetBrowsable((int) KmDynPropertyDispatchType.AlwaysVisible);
      }
      else
      {
        prop.SetBrowsable((int) KmDynPropertyDispatchType.AlwaysInvisible);
      }

      // Every dimension except L becomes read-only when m_L equals 100 by KmUtil.Equ. Example:
      // with m_L = 100, "l1" is read-only while "L" stays writable.
      if (SysName != "L" && KmUtil.Equ(m_L, 100))
      {
        prop.SetReadOnly((int) KmDynPropertyDispatchType.AlwaysReadOnly);
      }
      else
      {
        prop.SetReadOnly((int) KmDynPropertyDispatchType.AlwaysWriteable);
      }

      return prop;
    }

  }
}
