/*
 * Saves and restores a KmObjectInstance through the platform's stream and named-value
 * serialization. write chooses the format by Is3d: non-3D objects go to write_v3_2D as version
 * 3.9, and 3D objects get a version 4.5 block that also carries the 3D implementation, the cutting
 * service and the extrusion data. read_v3_2D reads a 3.x stream field by field in the order
 * write_v3_2D writes it. It uses the minor version to tell which trailing fields exist and fills
 * missing ones with defaults or recomputed values. OnMcDeserialization reads the older named-value
 * format of major version 2. Both readers end by setting the change flags by mode and calling
 * m_3dImpl.OnEndRead.
 */
using Pelvira;
using Pelvira.Bim;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using System.Collections.Generic;
using Pelvira.Objects;
using Pelvira.CustomObjectBase.Serialization;
using McObjectManager = Pelvira.DatabaseServices.McObjectManager;

namespace McKM
{
  /// <summary>объект БД, имеющий расчетные сечения, обладающий точками привязки и характеристиками (характеристиками, связанными со сечением)</summary>
  public partial class KmObjectInstance : Pelvira.CustomObjectBase.McOverlappedBase, Pelvira.Mc3D.I3dQueryable, Pelvira.IMcDynamicProperties,
                                                                                                            IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, Pelvira.CustomObjectBase.IMcParameterRedefinitions
  {
    #region сохраняемая информация - сериализация+десериализация
    /// <summary>сериализация - записать объект в символ БД (по аналогии с 3d+3d-ID-stream более быстрая версия)</summary>
    public hresult write_v3_2D(McStream S)
    {
      // The minor part of this version reaches read_v3_2D as its minor argument, so 9 makes that
      // reader take every optional field down to m_bIs2dExactProjection.
      S.PutVersion(3, 9);
      m_LinkPrmStart.write(S);
      m_LinkPrmEnd.write(S);
      m_LinkPrmAxis.write(S);
      S.PutPoint(this.m_CachedLinkedStartPt_dcs);
      S.PutPoint(this.m_CachedLinkedEndPt_dcs);
      S.PutPoint(this.m_CachedLinkedAxisPt_dcs);
      S.PutString(m_StrObjTypeID);
      // When a joint template is being calculated and this object belongs to that template joint,
      // a null id is written in place of m_IdHostView.
      if (!KmJoint3dInstance.JointIdToTemplate.IsNull &&  // рассчет для образца
        KmJoint3dInstance.GetJointIds(this).Contains(KmJoint3dInstance.JointIdToTemplate)) // не записывать неременный id соединения - его не будет и нет
        S.PutId(McObjectId.Null);
      else
        S.PutId(m_IdHostView);
      // Slot for a 3D image count; read_v3_2D aborts on any value above zero, so -1 passes.
      S.PutInt(-1);
      S.PutString(m__strID);
      // Placeholder for a mirrored flag that read_v3_2D reads into a local and drops; the real
      // m_bMirrored is written further down.
      S.PutBool(false);
      // A 1/0 flag tells the reader whether a StdItem follows; on 0 read_v3_2D sets m_stdItem to
      // null.
      if (m_stdItem != null)
      {
        S.PutInt(1);
        m_stdItem.write(S);
      }
      else
        S.PutInt(0);
      S.PutDouble(m_rSchematicProfileTurnAngle);
      S.PutDouble(m_rSchematicOffsetStart);
      S.PutDouble(m_rSchematicOffsetEnd);
      // The count goes first so the reader knows how many name/value pairs to consume.
      S.PutInt(m_mapSchematicParams.Count);
      foreach (KeyValuePair<string, double> val in m_mapSchematicParams)
      {
        S.PutString(val.Key);
        S.PutDouble(val.Value);
      }
      // Enums go out as plain ints and read_v3_2D casts them back in the same order.
      S.PutInt((int)m_sectionType);
      S.PutInt((int)m_presentType);
      S.PutInt((int)m_viewSide);
      S.PutInt((int)m_alignType);
      S.PutMatrix(m_lastCalcTfm);
      // On a file write while the Open command mode is current, the state-dependent mark note type
      // is stored in place of m_typeMarkNote.
      if (S.Mode == SerializationMode.File && McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.Open)
        S.PutInt((int)MarkNoteTypeDependOnStateObj);
      else S.PutInt((int)m_typeMarkNote);
      S.PutInt((int)m_typeMarkContent);
      // The mark note id gets the kSingle and kVisible modifiers only when the state-dependent
      // note type is not kNone; otherwise it is written plain.
      if (MarkNoteTypeDependOnStateObj == KmObject.KmMarkNoteType.kNone)
        S.PutId(m_MarkNoteID);
      else
        S.PutId(m_MarkNoteID, McObjectId.TypeModifier.kSingle | McObjectId.TypeModifier.kVisible);
      S.PutBool(m_bIsColumn);
      S.PutDouble(m_geomLen);
      S.PutBool(m_bLinesOfHiddenContour);
      S.PutString(m_sDTID_Calculated);
      S.PutString(m_sInfoName_cached);

      {
        long cmdMode = (long)McObjectManager.CurrentCommandMode;
        // Outside block operations, cloning refreshes the cached start from GetStart, so the copy
        // carries the start point GetStart gives at that moment.
        if ((cmdMode & (long)McObjectManager.CommandMode.BlockOp) == 0 && S.Mode == SerializationMode.Cloning)
          m__cached_start_dcs = GetStart();
        S.PutPoint(m__cached_start_dcs);
        S.PutDouble(m_rSpecialMarkParam);
        S.PutPoint(m_Start_dcs);
        S.PutPoint(m_End_dcs);
        S.PutBool(m_bMainCentralAxes);
        // write Image3d
        m_3dImpl.write_empty_Image3d(S);
        // write Image3dID
        S.PutInt(0); // write 0 = no Image3ds;
        // The empty Image3d, the zero count and the empty Image3dID match what read_v3_2D skips
        // with skip_read_Image3d, its zero-count check and skip_read_Image3dID, so this stream
        // holds no 3D image data.
        m_3dImpl.write_empty_Image3dID(S);
        S.PutBool(m_bMirrored);
        S.PutDouble(m_horizClearance);
        S.PutDouble(m_vertClearance);

        // The cutter polyline and cut-length flag are read back only when the reader's minor is
        // above 0, and the fragments only when it is above 1.
        m_cutterPoly.write(S);
        S.PutBool(m_isCutLength);
        S.PutInt(m_2DCuttingFragments.Count);
        foreach (ObjInsCutterFragment fragment in m_2DCuttingFragments)
          fragment.write(S);

        S.PutBool(m_isShowHatch);
        // An empty id array fills the slot that read_v3_2D reads and discards when minor is above
        // 3.
        S.PutIdArr(new McObjectId[0]); // Это мы сохраняем m_arr_bloch_insert
        S.PutDouble(m_dLengthForSync);
        // read_v3_2D takes this perimeter only if minor is above 6 and the next tag is a Double;
        // otherwise it calls UpdatePerimeter.
        S.PutDouble(m_dPerimeterSection);
        m_hatchSettings.write(S);
        S.PutBool(m_bIs2dExactProjection);
        // Closes the block opened by PutVersion, so the reader's ReadVersionBlockEnd lines up with
        // it.
        S.WriteVersionBlockEnd();
      }
      return hresult.s_Ok;
    }

    /// <summary>
    /// Only 3D instances opt into ID stream optimization; 2D ones answer false.
    /// </summary>
    public override bool _SupportIdStreamOptimization
    {
      get { return Is3d; }
    }

    /// <summary>
    /// Likewise, 3D model caching is enabled only when Is3d is true.
    /// </summary>
    public override bool Support3dModelCaching
    {
      get { return Is3d; }
    }

    /// <summary>запись в файл - реализация</summary>
    /// <param name="S">описатель потока вывода</param>
    /// <returns></returns>
    public override hresult write(McStream S)
    {
      // Non-3D objects are stored in the 3.9 format and never reach the 4.5 block below.
      if (!Is3d)
        return write_v3_2D(S);
      // Unlike write_v3_2D, this block starts with the Is3d flag, has no -1 image count or
      // mirrored placeholder, and writes m_IdHostView without the joint template check.
      S.PutVersion(4, 5);
      S.PutBool(Is3d);
      m_LinkPrmStart.write(S);
      m_LinkPrmEnd.write(S);
      m_LinkPrmAxis.write(S);
      S.PutPoint(this.m_CachedLinkedStartPt_dcs);
      S.PutPoint(this.m_CachedLinkedEndPt_dcs);
      S.PutPoint(this.m_CachedLinkedAxisPt_dcs);
      S.PutString(m_StrObjTypeID);
      S.PutId(m_IdHostView);
      S.PutString(m__strID);
      if (m_stdItem != null)
      {
        S.PutInt(1);
        m_stdItem.write(S);
      }
      else
        S.PutInt(0);
      S.PutDouble(m_rSchematicProfileTurnAngle);
      S.PutDouble(m_rSchematicOffsetStart);
      S.PutDouble(m_rSchematicOffsetEnd);
      S.PutInt(m_mapSchematicParams.Count);
      foreach (KeyValuePair<string, double> val in m_mapSchematicParams)
      {
        S.PutString(val.Key);
        S.PutDouble(val.Value);
      }
      // Here the same enums are written with PutEnumerable, where write_v3_2D casts them to int.
      S.PutEnumerable<KmObject.KmCompositeSectionType>(m_sectionType);
      S.PutEnumerable<KmObject.KmPresentType>(m_presentType);
      S.PutEnumerable<McParametricObject.ViewType>(m_viewSide);
      S.PutEnumerable<KmObject.KmAlignmentType>(m_alignType);
      S.PutMatrix(m_lastCalcTfm);
      if (S.Mode == SerializationMode.File && McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.Open)
        S.PutEnumerable<KmObject.KmMarkNoteType>(MarkNoteTypeDependOnStateObj);
      else S.PutEnumerable<KmObject.KmMarkNoteType>(m_typeMarkNote);
      S.PutEnumerable<KmObject.KmMarkContentType>(m_typeMarkContent);
      if (MarkNoteTypeDependOnStateObj == KmObject.KmMarkNoteType.kNone)
        S.PutId(m_MarkNoteID);
      else
        S.PutId(m_MarkNoteID, McObjectId.TypeModifier.kSingle | McObjectId.TypeModifier.kVisible);
      S.PutBool(m_bIsColumn);
      S.PutDouble(m_geomLen);
      S.PutBool(m_bLinesOfHiddenContour);
      S.PutString(m_sDTID_Calculated);
      S.PutString(m_sInfoName_cached);

      // Same cloning refresh of the cached start point as in write_v3_2D.
      long cmdMode = (long)McObjectManager.CurrentCommandMode;
      if ((cmdMode & (long)McObjectManager.CommandMode.BlockOp) == 0 && S.Mode == SerializationMode.Cloning)
        m__cached_start_dcs = GetStart();
      S.PutPoint(m__cached_start_dcs);
      S.PutDouble(m_rSpecialMarkParam);
      S.PutPoint(m_Start_dcs);
      S.PutPoint(m_End_dcs);
      S.PutBool(m_bMainCentralAxes);
      S.PutBool(m_bMirrored);
      S.PutDouble(m_horizClearance);
      S.PutDouble(m_vertClearance);

      m_cutterPoly.write(S);
      S.PutBool(m_isCutLength);
      S.PutInt(m_2DCuttingFragments.Count);
      foreach (ObjInsCutterFragment fragment in m_2DCuttingFragments)
        fragment.write(S);

      S.PutBool(m_isShowHatch);
      S.PutIdArr(new McObjectId[0]); // Это мы сохраняем m_arr_bloch_insert
      S.PutDouble(m_dLengthForSync);
      S.PutDouble(m_dPerimeterSection);
      // 3d-данные
      m_3dImpl.write(S);
      if (Is3d)
      {
        // Nested version 1.0 block: a true flag, then the cutting service data, then a false flag.
        S.PutVersion(1, 0);
        S.PutBool(true);
        CuttingService.write(S);
        S.PutBool(false);
        S.WriteVersionBlockEnd();
      }
      // The X direction, bend point, extrusion path (a 1/0 flag, then its data), correction angle
      // and transform follow the 3D data and close the 4.5 block.
      S.PutVector(m_VecX_dcs);
      S.PutPoint(m_bendPnt_xy);
      if (m_pathForExtrude_lcs != null)
      {
        S.PutInt(1);
        m_pathForExtrude_lcs.write(S);
      }
      else
        S.PutInt(0);
      S.PutDouble(m_dCorrRotAngle);
      S.PutMatrix(m_tfm);
      S.WriteVersionBlockEnd();
      return hresult.s_Ok;
    }


    /// <summary>чтение из файла - реализация</summary>
    /// <param name="info">данные для чтения</param>
    /// <returns></returns>
    public override hresult OnMcDeserialization(McSerializationInfo info)
    {
      // сбрасывем указатели на объекты в БД, указывающие 
      m__targetViewInstancesCandidates = null;
      // The candidate list is dropped before this check, so even a null info leaves it null.
      if (info == null)
        return hresult.e_InvalidArg;
      //-версия
      int dwMajor = 0, dwMinor = 0;
      if (!info.GetValue("Major", out dwMajor)) return hresult.e_Unexpected;
      if (!info.GetValue("Minor", out dwMinor)) return hresult.e_Unexpected;
      // Only major version 2 of the named-value format is accepted; a missing Major or Minor also
      // gives e_Unexpected.
      if (dwMajor != 2)
        return hresult.e_Unexpected;
      //
      if (!info.GetObject("LinkPrmAxis", m_LinkPrmAxis)) return hresult.e_Fail;
      if (!info.GetValue("CachedLinkedAxisPt_dcs", out m_CachedLinkedAxisPt_dcs)) return hresult.e_Fail;
      if (!info.GetObject("LinkPrmStart", m_LinkPrmStart)) return hresult.e_Fail;
      if (!info.GetObject("LinkPrmEnd", m_LinkPrmEnd)) return hresult.e_Fail;
      if (!info.GetValue("CachedLinkedStartPt_dcs", out m_CachedLinkedStartPt_dcs)) return hresult.e_Fail;
      if (!info.GetValue("CachedLinkedEndPt_dcs", out m_CachedLinkedEndPt_dcs)) return hresult.e_Fail;
      //---------------------------------------------
      m__Start_vcs.X = 1e+100;
      // Both view-space points keep X = 1e+100 when minor is above 7, because only streams of
      // minor 7 and older carry them.
      m__End_vcs.X = 1e+100;
      // Minor 7 and older store start and end in view coordinates and, under kConvertKmExec,
      // register this object with KmMain for conversion; newer streams store them in document
      // coordinates.
      if (dwMajor == 2 && dwMinor <= 7)
      {
        //-точки для установки
        if (!info.GetValue("Start_vcs", out m__Start_vcs)) return hresult.e_Fail;
        if (!info.GetValue("End_vcs", out m__End_vcs)) return hresult.e_Fail;
        // если конвертация - запоминаем СС
        if (McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.kConvertKmExec)
          KmMain.RegObjectToConvert(this);
      }
      if (dwMajor == 2 && dwMinor > 7)
      {
        if (!info.GetValue("Start_dcs", out m_Start_dcs)) return hresult.e_Fail;
        if (!info.GetValue("End_dcs", out m_End_dcs)) return hresult.e_Fail;
      }

      if (!info.GetValue("StrObjType", out m_StrObjTypeID)) return hresult.e_Fail;
      if (!info.GetValue("IdHostView", out m_IdHostView)) return hresult.e_Fail;
      int i3d = 0;
      if (!info.GetValue("i3d", out i3d)) return hresult.e_Fail;
      // A positive 3D image count is not accepted in this format and aborts the read.
      if (i3d > 0)
        return hresult.e_Unexpected;
      if (!info.GetValue("_strID", out m__strID))
        return hresult.e_Fail;
      // Only when kConvertKmExec is the sole current mode is the string id replaced by the
      // object's own ID, and only if that ID is not null.
      if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.kConvertKmExec) // 
      {
        if (!ID.IsNull)
          m__strID = ID.ToString();
      }
      int dwStdItemsCount = 0;
      if (!info.GetValue("StdItems_count", out dwStdItemsCount)) return hresult.e_Fail;
      //-элементы спецификации
      if (dwStdItemsCount > 0)
      {
        // Only the first item, under the key StdItem_0_item, is read whatever the count; an
        // existing m_stdItem is reused and then parented to this object, and with a zero count it
        // keeps what it held.
        string strItemName = "StdItem_" + (0).ToString();
        if (m_stdItem == null) m_stdItem = new StdItem();
        if (!info.GetObject(strItemName + "_item", m_stdItem))
          return hresult.e_Fail;
        m_stdItem.SetParent(this);
      }
      //-поворот для схемы
      if (!info.GetValue("SchemaTurnAngle", out m_rSchematicProfileTurnAngle)) return hresult.e_Fail;
      //- смещения для схемы
      if (!info.GetValue("SchemaOffsetS", out m_rSchematicOffsetStart)) return hresult.e_Fail;
      //- смещения для схемы
      if (!info.GetValue("SchemaOffsetE", out m_rSchematicOffsetEnd)) return hresult.e_Fail;
      //-параметры схемы
      m_mapSchematicParams.Clear();
      int iSchematicParamsCount = 0;
      if (!info.GetValue("SchematicParams_count", out iSchematicParamsCount)) return hresult.e_Fail;
      // Keys follow SchematicParam_<i>_name and SchematicParam_<i>_val; the map is cleared first,
      // so earlier entries do not survive.
      for (int i = 0; i < iSchematicParamsCount; i++)
      {
        string strName = "SchematicParam_" + i.ToString();
        string strPrmName = "";
        if (!info.GetValue(strName + "_name", out strPrmName)) return hresult.e_Fail;
        double dblVal = 0;
        if (!info.GetValue(strName + "_val", out dblVal)) return hresult.e_Fail;
        m_mapSchematicParams.Add(strPrmName, dblVal);
      }
      //-тип сечения
      int isectionType;
      // Missing section, present, view and alignment values fall back to k1DoubleTee, kSchematic,
      // Top and kCenter.
      if (info.GetValue("sectionType", out isectionType))
        m_sectionType = (KmObject.KmCompositeSectionType)isectionType;
      else
        m_sectionType = KmObject.KmCompositeSectionType.k1DoubleTee;
      int nType;
      if (info.GetValue("presentType", out nType)) // мог быть сохранен как falseple, iKMSchematic...
        m_presentType = (KmObject.KmPresentType)nType;
      else
        m_presentType = KmObject.KmPresentType.kSchematic;

      //-вид в который ставится объект
      int nViewDir;
      if (info.GetValue("viewSide", out nViewDir))
        m_viewSide = (McParametricObject.ViewType)nViewDir;
      else
        m_viewSide = McParametricObject.ViewType.Top; // план;

      //-привязка
      m_alignType = KmObject.KmAlignmentType.kCenter;
      int nAlignType;
      if (info.GetValue("alignType", out nAlignType))
        m_alignType = (KmObject.KmAlignmentType)nAlignType;

      m_lastCalcTfm = Pelvira.Geometry.Matrix3d.Identity;
      // LastECS is mandatory, unlike the optional enums around it.
      if (!info.GetValue("LastECS", out m_lastCalcTfm))
        return hresult.e_Fail;

      m_typeMarkNote = KmObject.KmMarkNoteType.kNone;
      m_typeMarkContent = KmObject.KmMarkContentType.kPosition;
      int typeMarkNote;
      int typeMarkContent;

      // Mark note type and content default to kNone and kPosition, and the mark id defaults to
      // null, when their keys are missing.
      if (info.GetValue("typeMarkNote", out typeMarkNote))
        m_typeMarkNote = (KmObject.KmMarkNoteType)typeMarkNote;

      if (info.GetValue("typeMarkContent", out typeMarkContent))
        m_typeMarkContent = (KmObject.KmMarkContentType)typeMarkContent;

      m_MarkNoteID = McObjectId.Null;
      McObjectId idMark = McObjectId.Null;
      if (info.GetValue("idMark", out idMark))
        m_MarkNoteID = idMark;
      //-- если объект - колонна, то ориентация по умолчанию - как колонна
      m_bIsColumn = m_StrObjTypeID == KmProject._BuildInTypes.Column;
      // The column flag defaults to whether the type id equals the built-in Column type, but from
      // minor 1 it must be present and overrides that.
      if (dwMinor > 0 && !info.GetValue("IsColumn", out m_bIsColumn)) return hresult.e_Fail;
      //-- длина геометрии - выделенная с помощью блоков геометрия - длину можно задавать отличной от определяемой по точкам
      m_geomLen = 0;
      // Each later field is mandatory from the minor that introduced it and defaulted below it;
      // e.g. a minor 5 stream reads geomLen, hiddenContourLines, calcedDTID and cachedName, but
      // cached_spt_dcs needs 6, so it stays s__unkPtVal.
      if (dwMinor > 1 && !info.GetValue("geomLen", out m_geomLen)) return hresult.e_Fail;
      // During conversion the standard item's length follows the geometry: a geomLen under the
      // EqualPoint tolerance is replaced by the start-to-end distance, taken from the view points
      // for minor 7 or less and from the document points otherwise; e.g. start (0,0,0) and end
      // (3000,0,0) give 3000, written to m_stdItem.Length unless it is already equal.
      if (McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.kConvertKmExec && m_stdItem != null)
      {
        double dLen = m_geomLen;
        if (dLen < KmUtil.Tol.EqualPoint) dLen = dwMinor <= 7 ? (m__End_vcs - m__Start_vcs).Length : (m_End_dcs - m_Start_dcs).Length;
        var std = m_stdItem.StdPartRef;
        //------------выправить длину
        if (true)
        {
          if (!KmUtil.Equ(m_stdItem.Length, dLen))
            m_stdItem.Length = dLen;
        }
      }

      //-- режим обрезки скрытых линий выбранный для объекта GetHiddenLghOrVertLinesMode();
      m_bLinesOfHiddenContour = false;
      if (dwMinor > 2 && !info.GetValue("hiddenContourLines", out m_bLinesOfHiddenContour)) return hresult.e_Fail;

      //-- вычисленная таблица данных
      m_sDTID_Calculated = string.Empty;
      if (dwMinor > 3 && !info.GetValue("calcedDTID", out m_sDTID_Calculated)) return hresult.e_Fail;
      //-- кешированное имя для диспетчера
      m_sInfoName_cached = string.Empty;
      if (dwMinor > 4 && !info.GetValue("cachedName", out m_sInfoName_cached)) return hresult.e_Fail;

      //--
      m__cached_start_dcs = s__unkPtVal;
      if (dwMinor >= 6 && !info.GetValue("cached_spt_dcs", out m__cached_start_dcs)) return hresult.e_Fail;
      //---
      m_rSpecialMarkParam = -1;
      if (dwMinor >= 7 && !info.GetValue("SpecialMarkParam", out m_rSpecialMarkParam)) return hresult.e_Fail;

      //-горизонтальный объект вверх(центр-ось в верху) или вниз
      m_bMainCentralAxes = false;
      if (dwMinor >= 9 && !info.GetValue("MainCentralAxes", out m_bMainCentralAxes)) return hresult.e_Fail;

      // The 3D data and the cutting service are cleared, because this format carries none.
      m_3dImpl.Clear();
      m_3dCuttingService = null;

      //If a m_stdItem IsMirrored эта на случай если stdItem не нашелся (как правило если при конвертации)
      m_bMirrored = false;
      // Mirroring from minor 12 and the clearances from minor 13 default to false and zero for
      // older data.
      if (dwMinor >= 12 && !info.GetValue("mirr", out m_bMirrored)) return hresult.e_Fail;
      //-- горизонтальный и вертикальный зазор
      m_horizClearance = 0; m_vertClearance = 0;
      if (dwMinor >= 13)
      {
        if (!info.GetValue("H_Clrnc", out m_horizClearance)) return hresult.e_Fail;
        if (!info.GetValue("V_Clrnc", out m_vertClearance)) return hresult.e_Fail;
      }

      // Geometry and position recalculation is requested except in Undo mode; for a dumb object
      // the flags are left as they were, and the dumb mark is cleared either way.
      bool bNeedRecalcCuttingParams = true;
      McSerializationContext context = info.Context as McSerializationContext;
      if (context != null)
        bNeedRecalcCuttingParams = context.Mode != SerializationMode.Undo;
      if (!m__bDumbObject)
      {
        m_bGeomChanged = bNeedRecalcCuttingParams;
        m_bPosChanged = bNeedRecalcCuttingParams;
      }
      m__bDumbObject = false;
      //данные после парсинга 
      m_3dImpl.OnEndRead(); // Это все ...
      return hresult.s_Ok;
    }
    /// <summary>чтение из файла - реализация</summary>
    /// <param name="S">описатель потока ввода</param>
    /// <returns></returns>
    public hresult read_v3_2D(McStream S, short minor)
    {
      // Reads in exactly the order write_v3_2D writes; minor is that writer's minor version and
      // decides which trailing fields exist.
      m_LinkPrmStart.read(S);
      m_LinkPrmEnd.read(S);
      m_LinkPrmAxis.read(S);
      S.GetPoint(ref m_CachedLinkedStartPt_dcs);
      S.GetPoint(ref m_CachedLinkedEndPt_dcs);
      S.GetPoint(ref m_CachedLinkedAxisPt_dcs);
      S.GetString(out m_StrObjTypeID);
      S.GetId(ref m_IdHostView);
      int i3d = 0;
      // This is the image count slot, where write_v3_2D puts -1; any positive value aborts.
      S.GetInt(out i3d);
      if (i3d > 0)
        return hresult.e_Unexpected;

      S.GetString(out m__strID);
      if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.kConvertKmExec) // 
      {
        if (!ID.IsNull)
          m__strID = ID.ToString();
      }
      bool mirrored;
      // The old mirrored slot is consumed and discarded; m_bMirrored comes further down.
      S.GetBool(out mirrored); // bool mirrored - больше не сохраняется, но записывается
      int dwStdItemsCount = 0;
      S.GetInt(out dwStdItemsCount);
      // A zero item flag clears m_stdItem; otherwise an existing item is reused, or a new one is
      // created for this object, before reading.
      if (dwStdItemsCount == 0)
      {
        m_stdItem = null;
      }
      else
      {
        if (m_stdItem == null) m_stdItem = new StdItem(this, 0, false);
        m_stdItem.read(S);
      }
      S.GetDouble(out m_rSchematicProfileTurnAngle);
      S.GetDouble(out m_rSchematicOffsetStart);
      S.GetDouble(out m_rSchematicOffsetEnd);
      m_mapSchematicParams.Clear();
      int iSchematicParamsCount = 0;
      S.GetInt(out iSchematicParamsCount);
      for (int i = 0; i < iSchematicParamsCount; i++)
      {
        string strPrmName = "";
        S.GetString(out strPrmName);
        double dblVal = 0;
        S.GetDouble(out dblVal);
        m_mapSchematicParams.Add(strPrmName, dblVal);
      }
      // The four shape enums and the two mark enums arrive as ints and are cast back to their
      // types.
      int iVal;
      S.GetInt(out iVal);
      m_sectionType = (KmObject.KmCompositeSectionType)iVal;
      S.GetInt(out iVal);
      m_presentType = (KmObject.KmPresentType)iVal;
      S.GetInt(out iVal);
      m_viewSide = (Pelvira.Objects.McParametricObject.ViewType)iVal;
      S.GetInt(out iVal);
      m_alignType = (KmObject.KmAlignmentType)iVal;
      S.GetMatrix(ref m_lastCalcTfm);
      S.GetInt(out iVal);
      m_typeMarkNote = (KmObject.KmMarkNoteType)iVal;
      S.GetInt(out iVal);
      m_typeMarkContent = (KmObject.KmMarkContentType)iVal;
      S.GetId(ref m_MarkNoteID);
      S.GetBool(out m_bIsColumn);
      S.GetDouble(out m_geomLen);
      S.GetBool(out m_bLinesOfHiddenContour);
      S.GetString(out m_sDTID_Calculated);
      S.GetString(out m_sInfoName_cached);
      S.GetPoint(ref m__cached_start_dcs);
      S.GetDouble(out m_rSpecialMarkParam);
      S.GetPoint(ref m_Start_dcs);
      S.GetPoint(ref m_End_dcs);
      S.GetBool(out m_bMainCentralAxes);
      // чтение Image3d
      m_3dImpl.Clear();
      // Image data is skipped, not kept; a positive count between the two image blocks is rejected
      // as unexpected.
      if (!m_3dImpl.skip_read_Image3d(S))
        return hresult.e_Fail;
      // чтение Image3dID
      m_3dCuttingService = null;
      int arrSize = 0;
      S.GetInt(out arrSize);
      if (arrSize > 0)
        return hresult.e_Unexpected;
      if (!m_3dImpl.skip_read_Image3dID(S))
        return hresult.e_Fail;
      S.GetBool(out m_bMirrored);
      S.GetDouble(out m_horizClearance);
      S.GetDouble(out m_vertClearance);
      // The cut-length flag defaults to Is3d for streams that lack it, and the cutter polyline is
      // emptied before reading.
      m_isCutLength = Is3d;
      m_cutterPoly.Vertices.Reset();
      // From minor 1 the polyline is read, and it is rebuilt by UpdateCutterPolyline if it comes
      // back with no points; for minor 0 it is always rebuilt.
      if (minor > 0)
      {
        m_cutterPoly.read(S);
        if (m_cutterPoly.Points.Count < 1)
          UpdateCutterPolyline();             // обработать чтение файлов версии 3_2d_7
        S.GetBool(out m_isCutLength);
      }
      else
        UpdateCutterPolyline();             // обработать чтение файлов версии 3_2d_5 и младше

      m_2DCuttingFragments.Clear();
      // Fragments exist from minor 2; the list is cleared first, so nothing from the previous
      // state remains.
      if (minor > 1)
      {
        S.GetInt(out iVal);
        for (int i = 0; i < iVal; i++)
        {
          var fragment = new ObjInsCutterFragment();
          fragment.read(S);
          m_2DCuttingFragments.Add(fragment);
        }
      }
      // чтение факта отображения штриховки
      m_isShowHatch = false;
      if (minor > 2 && !S.GetBool(out m_isShowHatch))
        return hresult.e_Fail;
      // The block-insert id array from minor 4 is read only to advance the stream and is not kept.
      if (minor > 3)
      {
        McObjectId[] arr_block_insert = null;
        if (!S.GetIdArr(out arr_block_insert))
          return hresult.e_Fail;
      }

      if (i3d > 0)
        return hresult.e_Unexpected;
      // Both values default to -1; the length for sync is read from minor 6.
      m_dLengthForSync = -1;
      if (minor > 5 && !S.GetDouble(out m_dLengthForSync))
        return hresult.e_Fail;
      m_dPerimeterSection = -1;
      // The perimeter is read from minor 7 only if the next tag really is a Double; otherwise
      // UpdatePerimeter recomputes it.
      if (S.GetCurrentTagType() == McStream.TagType.Double && minor > 6)
      {
        if (!S.GetDouble(out m_dPerimeterSection))
          return hresult.e_Fail;
      }
      else
      {
        UpdatePerimeter();
      }
      // Hatch settings are read from minor 8 and set to defaults before that; the exact-projection
      // flag is read from minor 9 and is false otherwise.
      if (minor > 7)
        m_hatchSettings.read(S);
      else
        SetDefaultHatchSettings();
      m_bIs2dExactProjection = false;
      if (minor > 8 && !S.GetBool(out m_bIs2dExactProjection))
        return hresult.e_Fail;

      S.ReadVersionBlockEnd();

      // need to reInit
      bool bNeedRecalcCuttingParams = S.Mode != SerializationMode.Undo;
      if (!m__bDumbObject)
      {
        m_bGeomChanged = bNeedRecalcCuttingParams;
        m_bPosChanged = bNeedRecalcCuttingParams;
      }
      m__bDumbObject = false;
      m_3dImpl.OnEndRead(); // Это все ...
      // для швеллеров по ГОСТ 8240-97 - зарегистрировать объект для конвертации
      if (m_stdItem != null && m_stdItem.ElementID == KmMain._sChannelUID_GOST_8240_97)
      {// указать, что объект был загружен для конвертации
        // A channel whose element id equals the GOST 8240-97 channel id is registered with KmMain
        // for conversion, and its calculated data table id is cleared.
        KmMain.RegChannelsToConvert(this);
        // обнулить описание таблицы
        m_sDTID_Calculated = string.Empty;
      }

      return hresult.s_Ok;
    }
    #endregion
  }
}
