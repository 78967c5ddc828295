/*
 * Works out where a KmObjectInstance sits and how it is oriented, and keeps that placement
 * current. Section extents come either from the object's own schematic parameters or from the
 * public values of its standard part. The entity coordinate system is built from the host view's
 * directions, the start→end axis and the correction rotation and offset. GetECS chooses between
 * the stored m_tfm, GetEcs3d and _GetECS, and saves the result in m_lastCalcTfm, which is returned
 * whenever there is no host view or the calculation throws. OnTransform applies host transforms to
 * the stored matrices, the endpoints and the mark note. OnUpdate acts on the m_bGeomChanged and
 * m_bPosChanged flags by re-resolving linked points, checking them against the view plane and
 * rebuilding matrices and the solid body.
 */
using System;
using System.Reflection;
using System.Windows.Forms.Integration;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Symbols;

namespace McKM
{
  #region KmObjectInstance class

  public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
  {
    /// <summary>
    /// Picks the named schematic parameters for the current SectionType and turns them into the
    /// overall X and Y extents. Types not listed return false with both extents at zero. Otherwise
    /// both extents are multiplied by DbEntity.DScale. Example: k2OpenedChannels with FW=50, O=10,
    /// WH=100 and scale 1 gives X = 2*50+10 = 110 and Y = 100.
    /// </summary>
    private bool GetSchematicProfileBounds(out double rSizeX, out double rSizeY)
    {
      // Both outs must be assigned before the default branch can return false.
      rSizeX = rSizeY = 0.0;

      {
        // The extra braces around the switch only scope its local variables.
        switch (SectionType)
        {
          default:
            return false; // не готовы...

          // Single profiles take X and Y straight from two parameters. The equal-sided types
          // (equal angle, square, circular) copy X into Y.
          case KmObject.KmCompositeSectionType.k1DoubleTee:
            rSizeX = GetSchematicProfileParam("prtSP_DT_FW");
            rSizeY = GetSchematicProfileParam("prtSP_DT_WH");
            break;

          case KmObject.KmCompositeSectionType.k1Tee:
            rSizeX = GetSchematicProfileParam("prtSP_T_FW");
            rSizeY = GetSchematicProfileParam("prtSP_T_WH");
            break;

          case KmObject.KmCompositeSectionType.k1Channel:
            rSizeX = GetSchematicProfileParam("prtSP_C_FW");
            rSizeY = GetSchematicProfileParam("prtSP_C_WH");
            break;

          case KmObject.KmCompositeSectionType.k1AngleDiff:
            rSizeX = GetSchematicProfileParam("prtSP_L_W2");
            rSizeY = GetSchematicProfileParam("prtSP_L_W1");
            break;

          case KmObject.KmCompositeSectionType.k1AngleEqual:
            rSizeX = GetSchematicProfileParam("prtSP_L_WE");
            rSizeY = rSizeX;
            break;

          case KmObject.KmCompositeSectionType.k1Rectangular:
            rSizeX = GetSchematicProfileParam("prtSP_RT_W");
            rSizeY = GetSchematicProfileParam("prtSP_RT_H");
            break;

          case KmObject.KmCompositeSectionType.k1Square:
            rSizeX = GetSchematicProfileParam("prtSP_ST_S");
            rSizeY = rSizeX;
            break;

          case KmObject.KmCompositeSectionType.k1Circular:
            rSizeX = GetSchematicProfileParam("prtSP_CT_D");
            rSizeY = rSizeX;
            break;

          case KmObject.KmCompositeSectionType.k1BentProfile:
            {
              string strHL, strBL;
              // The names of the two parameters are not fixed here:
              // BentProfileSchematicParamsNames supplies them. The BL name drives X and the HL
              // name drives Y.
              BentProfileSchematicParamsNames(out strHL, out strBL);
              rSizeX = GetSchematicProfileParam(strBL);
              rSizeY = GetSchematicProfileParam(strHL);
            }
            break;

          // Paired channels span two FW widths plus the gap O in X, and use a single WH for Y.
          case KmObject.KmCompositeSectionType.k2SolidClosedChannels:
            rSizeX = 2.0 * GetSchematicProfileParam("prtSP_CSCC_FW");
            rSizeX += GetSchematicProfileParam("prtSP_CSCC_O");
            rSizeY = GetSchematicProfileParam("prtSP_CSCC_WH");
            break;

          case KmObject.KmCompositeSectionType.k2OpenedChannels:
            rSizeX = 2.0 * GetSchematicProfileParam("prtSP_CSC_FW");
            rSizeX += GetSchematicProfileParam("prtSP_CSC_O");
            rSizeY = GetSchematicProfileParam("prtSP_CSC_WH");
            break;

          // Unlike the other paired types, X here is one WE plus O and is not doubled. Y copies X,
          // so the extent is square.
          case KmObject.KmCompositeSectionType.k2SolidClosedAngles:
            rSizeX = GetSchematicProfileParam("prtSP_CSCLE_WE");
            rSizeX += GetSchematicProfileParam("prtSP_CSCLE_O");
            rSizeY = rSizeX;
            break;

          // Example: WE=63 and O=8 give X = 2*63+8 = 134 and Y = 63.
          case KmObject.KmCompositeSectionType.k2OpenedEqualAngles:
            rSizeX = 2.0 * GetSchematicProfileParam("prtSP_CSLE_WE");
            rSizeX += GetSchematicProfileParam("prtSP_CSLE_O");
            rSizeY = GetSchematicProfileParam("prtSP_CSLE_WE");
            break;

          // The short and long angle pairs have the same formula shape. Only the parameter
          // prefixes CSLD1 and CSLD2 differ.
          case KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles:
            rSizeX = 2.0 * GetSchematicProfileParam("prtSP_CSLD1_W2");
            rSizeX += GetSchematicProfileParam("prtSP_CSLD1_O");
            rSizeY = GetSchematicProfileParam("prtSP_CSLD1_W1");
            break;

          case KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles:
            rSizeX = 2.0 * GetSchematicProfileParam("prtSP_CSLD2_W2");
            rSizeX += GetSchematicProfileParam("prtSP_CSLD2_O");
            rSizeY = GetSchematicProfileParam("prtSP_CSLD2_W1");
            break;

          // Same arithmetic as k2OpenedEqualAngles, but using the CSCrLE parameters.
          case KmObject.KmCompositeSectionType.k2CrossEqualAngles:
            rSizeX = 2.0 * GetSchematicProfileParam("prtSP_CSCrLE_WE");
            rSizeX += GetSchematicProfileParam("prtSP_CSCrLE_O");
            rSizeY = GetSchematicProfileParam("prtSP_CSCrLE_WE");
            break;

        }
      }

      // учесть Scale!
      double rScale = DbEntity.DScale;

      // Scaling sits after the switch so every listed case gets it; the default case has already
      // returned.
      rSizeX *= rScale;
      rSizeY *= rScale;

      return true;
    }

    /// <summary>
    /// Reads real dimensions from the standard item's read-only parametric part
    /// (m_stdItem.StdPart_RO) through its public values. It returns false if the item or its part
    /// is null, if the type is not listed, or if a needed value is undefined. In every false case
    /// both outs are still zero, because each case assigns them only after all its checks pass. On
    /// success both extents are divided by DbEntity.DScale.
    /// </summary>
    private bool GetExactProfileBounds(out double rSizeX, out double rSizeY)
    {
      rSizeX = rSizeY = 0.0;

      McParametricObject stdObj = null;
      if (m_stdItem != null)
      {
        stdObj = m_stdItem.StdPart_RO;
      }

      // This one test covers both a missing standard item and an item with no parametric part.
      if (m_stdItem == null || stdObj == null)
      {
        McContext.DebugOutputMessage("No first parametric object!");
        return false;
      }
      
      switch (SectionType)
      {
        default:
          return false; // не готовы...

        // Double tee and channel read lowercase "b" for X and "h" for Y.
        case KmObject.KmCompositeSectionType.k1DoubleTee:
        case KmObject.KmCompositeSectionType.k1Channel:
          {
            ExValue b = stdObj.Public.GetOrDefault("b");
            if (b.IsUndefined)
              return false;

            ExValue h = stdObj.Public.GetOrDefault("h");
            if (h.IsUndefined)
              return false;

            rSizeX = b.AsNumber;
            rSizeY = h.AsNumber;
          }
          break;

        case KmObject.KmCompositeSectionType.k1Tee:
          {
            // A tee falls back from "b" to "ws" for X and from "h" to "hs" for Y. It fails only
            // when both names are undefined.
            ExValue b = stdObj.Public.GetOrDefault("b");
            if (b.IsUndefined)
              b = stdObj.Public.GetOrDefault("ws");

            if (b.IsUndefined)
              return false;

            ExValue h = stdObj.Public.GetOrDefault("h");
            if (h.IsUndefined)
              h = stdObj.Public.GetOrDefault("hs");

            if (h.IsUndefined)
              return false;

            rSizeX = b.AsNumber;
            rSizeY = h.AsNumber;
          }
          break;

        // These types mix case: lowercase "b" gives X and uppercase "B" gives Y.
        case KmObject.KmCompositeSectionType.k1AngleDiff:
        case KmObject.KmCompositeSectionType.k1Rectangular:
          {
            ExValue b = stdObj.Public.GetOrDefault("b");
            if (b.IsUndefined)
              return false;

            ExValue h = stdObj.Public.GetOrDefault("B");
            if (h.IsUndefined)
              return false;

            rSizeX = b.AsNumber;
            rSizeY = h.AsNumber;
          }
          break;

        // Equal angles and the closed angle pair use one "b" for both extents.
        case KmObject.KmCompositeSectionType.k1AngleEqual:
        case KmObject.KmCompositeSectionType.k2SolidClosedAngles:
          {
            ExValue b = stdObj.Public.GetOrDefault("b");
            if (b.IsUndefined)
              return false;

            rSizeX = b.AsNumber;
            rSizeY = rSizeX;
          }
          break;

        case KmObject.KmCompositeSectionType.k1Square:
        // Square and circular read uppercase "B" for both extents.
        case KmObject.KmCompositeSectionType.k1Circular:
          {
            ExValue b = stdObj.Public.GetOrDefault("B");
            if (b.IsUndefined)
              return false;

            rSizeX = b.AsNumber;
            rSizeY = rSizeX;
          }
          break;

        case KmObject.KmCompositeSectionType.k1BentProfile:
          {
            // A bent profile reads X from "B", else "h", and Y from "H", else "b".
            ExValue b = stdObj.Public.GetOrDefault("B");
            if (b.IsUndefined)
              b = stdObj.Public.GetOrDefault("h");

            if (b.IsUndefined)
              return false;

            ExValue h = stdObj.Public.GetOrDefault("H");
            if (h.IsUndefined)
              h = stdObj.Public.GetOrDefault("b");

            if (h.IsUndefined)
              return false;

            rSizeX = b.AsNumber;
            rSizeY = h.AsNumber;
          }
          break;

        case KmObject.KmCompositeSectionType.k2SolidClosedChannels:
        case KmObject.KmCompositeSectionType.k2OpenedChannels:
          {
            ExValue b = stdObj.Public.GetOrDefault("b");
            if (b.IsUndefined)
              return false;
            ExValue h = stdObj.Public.GetOrDefault("h");
            if (h.IsUndefined)
              return false;

            // For paired channels only the width is doubled; the height stays single.
            rSizeX = b.AsNumber * 2.0;
            rSizeY = h.AsNumber;
          }
          break;

        case KmObject.KmCompositeSectionType.k2OpenedEqualAngles:
          {
            ExValue b = stdObj.Public.GetOrDefault("b");
            if (b.IsUndefined)
              return false;

            // Example: b=75 gives 150 by 75.
            rSizeX = b.AsNumber * 2.0;
            // X is the doubled leg width and Y is a single leg.
            rSizeY = b.AsNumber;
          }
          break;

        case KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles:
          {
            // The short pair doubles uppercase "B" for X and uses "b" for Y; the long pair below
            // does the reverse. Example with B=100 and b=63: short gives 200 by 63, long gives 126
            // by 100.
            ExValue b = stdObj.Public.GetOrDefault("B");

            if (b.IsUndefined)
              return false;

            ExValue h = stdObj.Public.GetOrDefault("b");

            if (h.IsUndefined)
              return false;

            rSizeX = b.AsNumber * 2.0;
            rSizeY = h.AsNumber;
          }
          break;

        case KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles:
          {
            ExValue b = stdObj.Public.GetOrDefault("b");

            if (b.IsUndefined)
              return false;

            ExValue h = stdObj.Public.GetOrDefault("B");

            if (h.IsUndefined)
              return false;

            rSizeX = b.AsNumber * 2.0;
            rSizeY = h.AsNumber;
          }
          break;
        // A cross of equal angles is square: 2*b on both axes.
        case KmObject.KmCompositeSectionType.k2CrossEqualAngles:
          {
            ExValue b = stdObj.Public.GetOrDefault("b");
            if (b.IsUndefined)
              return false;

            rSizeX = b.AsNumber * 2.0;
            rSizeY = rSizeX;
          }
          break;

      }

      // учесть Scale!
      double rScale = DbEntity.DScale;

      // Divides by the scale here, where the schematic bounds multiply by it. Example: b=100 with
      // DScale 2 gives 50.
      rSizeX /= rScale;
      rSizeY /= rScale;

      return true;
    }

    /// <summary>
    /// Does nothing if TryModify(false) fails. For linked objects it sets m_bGeomChanged so the
    /// next OnUpdate re-resolves the linked points, then asks the entity to update.
    /// </summary>
    public void RedrawOnViewMove()
    {
      if (!TryModify(false))
        return;

      if (IsLinked)
        m_bGeomChanged = true;

      DbEntity.Update();
    }
    
    /// <summary>
    /// Builds a rotation that turns the old start→end direction onto the new one. The pivot is the
    /// old start point, or the old end point when bStart is true. Example: old axis along X and new
    /// along Y give normal = Z and a 90° turn about Z through the pivot.
    /// </summary>
    public Matrix3d CalculateRotateMatrixByNewPoints(Point3d oldStPnt, Point3d oldEndPnt, Point3d newStPnt, Point3d newEndPnt, bool bStart = false)
    {
      Matrix3d tfm = Matrix3d.Identity;

      Vector3d oldVec = (oldEndPnt - oldStPnt).GetNormal(KmUtil.Tol);
      Vector3d newVec = (newEndPnt - newStPnt).GetNormal(KmUtil.Tol);

      // Codirectional axes need no rotation, so identity is returned.
      if (!oldVec.IsCodirectionalTo(newVec, KmUtil.Tol))
      {
        Vector3d normal = oldVec.CrossProduct(newVec);
        // Measuring the angle around the cross product gives the amount to turn oldVec onto newVec
        // about that axis.
        double ang = oldVec.GetAngleTo(newVec, normal);

        // Opposite directions give a zero-length cross product, so no rotation axis exists and
        // identity is kept.
        if (!normal.IsZeroLength(KmUtil.Tol))
        {
          Point3d pt0 = oldStPnt;
          if (bStart)
            pt0 = oldEndPnt;

          tfm = Matrix3d.Rotation(ang, normal, pt0);
        }
      }

      return tfm;
    }

    /// <summary>
    /// Builds a frame at the start point, with X and Y taken from the host view and Z following the
    /// object's axis. Without a host view it returns the cached m_lastCalcTfm unchanged.
    /// </summary>
    public Matrix3d GetEcs3d()
    {
      KmViewInstance hostView = HostViewInst;
      if (hostView == null)
        return m_lastCalcTfm;

      Point3d start = GetStart();
      Vector3d normal = GetEnd() - start;
      Vector3d viewVecX, viewVecY;
      hostView.GetViewDirs_dcs(out viewVecX, out viewVecY);
      Vector3d viewVecZ = viewVecX.CrossProduct(viewVecY).GetNormal();

      // When start and end coincide, the view normal stands in for the axis.
      if (normal.IsZeroLength(KmUtil.Tol))
        normal = viewVecZ;

      // For 3D objects, X must be perpendicular to the axis. In-place objects not lying along the
      // view normal take viewZ × axis; all others reuse the stored m_VecX_dcs. Y then completes
      // the frame as axis × X.
      if (Is3d)
      {

        //Для линуточного рисования и трехмерного рисования для непланового
        if (m__bInPlaceObject && !normal.IsParallelTo(viewVecZ, KmUtil.Tol))
          viewVecX = viewVecZ.CrossProduct(normal);
        else
          viewVecX = m_VecX_dcs;
        viewVecY = normal.CrossProduct(viewVecX);
      }

      // When the axis is parallel to the view normal it is kept as Z. Otherwise Z is rebuilt as X
      // × Y, so it is perpendicular to both.
      if (!normal.IsParallelTo(viewVecZ, KmUtil.Tol))
        //Если на плоскости, проэцируем вектор на плоскость и не будет смещений в разные стороны.
        normal = viewVecX.CrossProduct(viewVecY);

      // All three axes are normalized before SetCoordinateSystem.
      viewVecX = viewVecX.GetNormal(KmUtil.Tol);
      viewVecY = viewVecY.GetNormal(KmUtil.Tol);
      normal = normal.GetNormal(KmUtil.Tol);

      Matrix3d tfmEcs = Matrix3d.SetCoordinateSystem(start, viewVecX, viewVecY, normal);

      // Persisted objects take their corrections from CorrRotAng and CorrOfs. Objects with a null
      // ID use only the member m_dCorrRotAngle.
      if (!ID.IsNull)
      {
        //Еще один поворот, уже после позиционирования. Для учета корректирующего поворота после привязывания листов
        double dCorrRotAng = CorrRotAng;
        if (!KmUtil.Equ(dCorrRotAng, 0.0))
        {
          Matrix3d tfmCorr = Matrix3d.Rotation(dCorrRotAng, normal, start);
          // Pre-multiplying applies the correction after placement, as a rotation about Z through
          // the start point.
          tfmEcs = tfmEcs.PreMultiplyBy(tfmCorr);
        }

        //Добавляем компенсацию
        var ov = CorrOfs;
        if (!ov.IsZeroLength(KmUtil.Tol))
        {
          //Компенсация несмещения в КМ неподдерживаемого профиля
          Point3d pt0Dcs = hostView.WorldToDoc(Point3d.Origin);
          // Converting the offset as the difference of two WorldToDoc points cancels any
          // translation in that mapping, so only the direction and length of CorrOfs in document
          // space remain.
          Matrix3d tfmShift = Matrix3d.Displacement(hostView.WorldToDoc(Point3d.Origin + ov) - pt0Dcs);

          tfmEcs = tfmEcs.PreMultiplyBy(tfmShift);
        }
      }
      else if (!KmUtil.Equ(m_dCorrRotAngle, 0.0))
      {
        //Корректирующий поворот объекта на некоторый простой профиль из-за ее протрюпичности. Трюпич - это длина этого простого профиля
        Matrix3d tfmCorr = Matrix3d.Rotation(m_dCorrRotAngle, normal, start);

        tfmEcs = tfmEcs.PreMultiplyBy(tfmCorr);
      }
      return tfmEcs;
    }

    //Рассчитать матрицу трансформации и вставки условий перехода от координат объекта к детали
    //для 3-хмерного рисования
    internal Matrix3d _GetECS()
    {
      Matrix3d retmtx = Matrix3d.Identity;

      if (Is3d)
        retmtx = GetEcs3d();
      else
      {
        // матрица приведения к общему виду:
        Plane3d plane = Plane3d.XYPlane;
        Matrix3d tfmWorldToViewPlane = Matrix3d.WorldToPlane(plane);

        retmtx = GetEcs3d();

        retmtx = retmtx.PreMultiplyBy(tfmWorldToViewPlane);

        //Зеркальность относительно X
        if (m_bMirrored)
          retmtx = retmtx.PostMultiplyBy(Matrix3d.Mirroring(Plane3d.ZXPlane));

        //  Важно!!!! Для линии по схеме используется проэкция Start-End, а по схеме - Msiz_h для схемных рисований
        KmObject.KmSchematicDrawType sdType = GetSchematicInstanceDrawType();
        // Line schematics turn by the angle of the start→end vector on the XY plane, about Z
        // through the start point. A zero-length vector keeps the angle at 0.
        if (KmObject.KmSchematicDrawType.kLine == sdType)
        {
          Point3d p1 = GetStart();
          Vector3d dirVecLine = GetEnd() - p1;
          double ang_proj = 0;
          if (dirVecLine.IsZeroLength() == false)
            ang_proj = dirVecLine.AngleOnPlane(plane);

          //корректируем угол для линий
          Matrix3d aux_rot = Matrix3d.Rotation(ang_proj, plane.Normal, p1);
          retmtx = retmtx.PreMultiplyBy(aux_rot);
        }
        //ротация для профиля
        else if (KmObject.KmSchematicDrawType.kProfile == sdType)
        {
          Point3d p1 = GetStart();
          // Profile schematics turn by the stored m_rSchematicProfileTurnAngle, which OnTransform
          // adjusts when the object is mirrored.
          Matrix3d aux_rot = Matrix3d.Rotation(m_rSchematicProfileTurnAngle, plane.Normal, p1);
          retmtx = retmtx.PreMultiplyBy(aux_rot);
        }
      }

      return retmtx;
    }

    /// <summary>
    /// Four cases, plus one rule for every case: In 2D with no project node, it returns the cached
    /// matrix and reports success. In 3D, in-place objects use GetEcs3d. Other 3D objects use m_tfm
    /// plus the m_dCorrRotAngle rotation. In 2D it uses _GetECS, or the cache when there is no host
    /// view. Only persisted objects refresh the cache. Any exception returns the cache with false.
    /// </summary>
    public override bool GetECS(out Matrix3d tfm)
    {
      try
      {
        if (DbEntity.ProjectNode == null && !Is3d)
        {
          tfm = m_lastCalcTfm;
          return true;
        }

        if (Is3d)
        {
          if (m__bInPlaceObject == true)
            tfm = GetEcs3d();
          else
          {
            tfm = m_tfm;

            double dCorrRotAng = m_dCorrRotAngle;
            if (!KmUtil.Equ(dCorrRotAng, 0.0))
            {
              Point3d start = GetStart();
              Vector3d normal = GetEnd() - start;
              // The rotation axis here is the raw start→end vector, not a normalized one.
              Matrix3d tfmCorr = Matrix3d.Rotation(dCorrRotAng, normal, start);

              tfm = tfm.PreMultiplyBy(tfmCorr);
            }
          }
        }
        else
        {
          KmViewInstance hostView = HostViewInst;
          if (hostView == null)
            tfm = m_lastCalcTfm;
          else
          {
            tfm = _GetECS();
          }
        }

        if (!ID.IsNull)
          m_lastCalcTfm = tfm;

        return true;
      }
      catch { }

      tfm = m_lastCalcTfm;
      return false;
    }

    /// <summary>
    /// Returns early, without reporting, if the project is not ok. Otherwise the final report to
    /// KmMain always runs. It reports identity when the input was identity or was rejected, and the
    /// input matrix when it was applied or when the object could not be moved.
    /// </summary>
    public override void OnTransform(Matrix3d tfm_arg)
    {
      if (!IsProjectOk)
        return;

      Matrix3d tfm = tfm_arg;

      try
      {
        // matrix is not an identity:
        if (!tfm.IsIdentity(KmUtil.Tol))
        {
          // if "left" handed transformation:
          bool bMirroring = tfm.IsMirroring();

          // A transform that is not uniformly scaled and orthogonal is swapped for identity, so
          // nothing changes and identity is reported.
          if (!tfm.IsUniscaledOrtho(KmUtil.Tol))
            tfm = Matrix3d.Identity;
          else
          {
            KmViewInstance hostView = HostViewInst;

            // When canBeMoved is false, the geometry is left untouched but the original matrix is
            // still reported.
            if (canBeMoved())
            {
              TryModify(false);

              m_3dImpl.Extension3d?.OnTransform(tfm);

              #region step 1: check and store marknote envelope:

              // For position and text-only notes, the entity's orthogonal bounding box is captured
              // before the move so it can be compared with the box afterwards.
              BoundBlock oldMarknoteBlock =null;
              if(!m_MarkNoteID.IsNull)
              {
                if ((m_typeMarkNote==KmObject.KmMarkNoteType.kPositionNote) ||
                    (m_typeMarkNote == KmObject.KmMarkNoteType.kOnlyTextNote))
                {
                  oldMarknoteBlock=DbEntity.BoundingBox.GetOrthogonal();
                }
              }           
              #endregion

              // step 3: transform its own geometry:

              m_lastCalcTfm = m_lastCalcTfm.PreMultiplyBy(tfm);

              // Every stored placement (m_lastCalcTfm, m_VecX_dcs, m_tfm) gets the same transform,
              // and pre-multiplying applies it after the existing placement.
              m_VecX_dcs = m_VecX_dcs.TransformBy(tfm);

              m_tfm = m_tfm.PreMultiplyBy(tfm);

              // The endpoints are transformed here and written back through SetStartEnd.
              Point3d start = GetStart();
              start = start.TransformBy(tfm);
              Point3d end = GetEnd();
              end = end.TransformBy(tfm);

              //Вернем точки в DCS, транксформированные - с учетом зеркалирования.
              SetStartEnd(start, end, false, true);

              #region step 4: try to move marknote:
              // The note is moved only when the object is persisted and has a host view. Neither
              // the view nor the note may be in a group operation.
              if (!base.ID.IsNull && hostView != null && !McObjectManager.IsInGroupOperation(hostView.ID) && !m_MarkNoteID.IsNull && !McObjectManager.IsInGroupOperation(m_MarkNoteID))
              {
                {
                  if ((m_typeMarkNote == KmObject.KmMarkNoteType.kPositionNote) ||
                      (m_typeMarkNote == KmObject.KmMarkNoteType.kOnlyTextNote))
                  {
                    BoundBlock newMarknoteBlock = DbEntity.BoundingBox.GetOrthogonal();
                    if (oldMarknoteBlock != null && newMarknoteBlock!=null)
                    {
                      //если блоки совпали - не двигаем надпись
                      if (oldMarknoteBlock.IsDisjoint_XOY(newMarknoteBlock, 0.0001))
                      {
                        McDbEntity obj = m_MarkNoteID.GetObjectOfType<McDbEntity>();
                        if (obj != null)
                          obj.Transform(tfm);
                      }
                    }
                  }
                }

              }
              #endregion step 4

              // step 5: store current auxilliary data:
              {
                //старый объект post-зеркалился, ставим признак.
                if (bMirroring)
                {
                  // Each mirroring transform toggles the flag, so two mirrors restore the original
                  // state.
                  m_bMirrored = !m_bMirrored;

                  //подкрутить m_rSchematicProfileTurnAngle
                  if (!Is3d)
                  {
                    // The turn angle is rebuilt by rotating the X axis by it, transforming that
                    // vector and measuring it back on XY. Example: 30° under x→-x gives (-cos30,
                    // sin30), which is 150°.
                    Vector3d proj = Vector3d.XAxis.RotateBy(m_rSchematicProfileTurnAngle, Vector3d.ZAxis);
                    proj = proj.TransformBy(tfm);
                    m_rSchematicProfileTurnAngle = proj.AngleOnPlane(Plane3d.XYPlane);
                  }
                }
              }
            }
              
          }
        } //tfm.IsIdentity ==false

      }
      catch { }

      //Репорт в MC надо обязательно сделать, даже если матрица не менялась!!!!
      KmMain.ReportNewTfmForCopiedObject(ID, ref tfm);
    }

    /// <summary>
    /// Gives up with false if the source is null or not a KmObjectInstance, if the project is not
    /// ok, or if TryModify fails. Matching an object with itself returns true and changes nothing.
    /// </summary>
    public override bool OnMatchProperties(McEntity EntFrom, MatchPropEnum matchPropFlags)
    {
      if (EntFrom == null)
        return false;

      KmObjectInstance from = EntFrom as KmObjectInstance;
      if (from == null)
        return false;

      if (from == this)
        return true; // мгновенная заливка объекта - заливка этого же объекта самим собой.

      if (!IsProjectOk)
        return false;

      bool bMatched = false;
      if (!TryModify())
        return false;

      // Without the Values flag it returns false, even though TryModify has already succeeded.
      if ((matchPropFlags & MatchPropEnum.Values) == 0)
        return bMatched;

      // 1. связать себя с тем KmObject-ом, с которым связан from:
      {
        KmMetaObject otherMetaObj = from.MetaObject;
        if (null == otherMetaObj)
          return false;

        // First binds this object to the source's meta object. Any failure here aborts before
        // local values change.
        if (!KmGenericObjects.BindKmObjectInstance(otherMetaObj, this, true))
          return false;
      }

      // 2. Отмассировать вещи, отличные от пользовательских параметров:
      SetDimTypeID(from.DimTypeID);
      // Dimension type, section type and the column flag are copied next. After that bMatched
      // becomes true, so a failure on any later property only logs a warning.
      SetSectionType(from.SectionType, true, true);

      m_bIsColumn = from.m_bIsColumn;
      bMatched = true;

      // 3. massage user parameters
      bool bOnlyChanged = true;
      // Read-only properties are skipped, as are the listed identity and type names. prtGeomLength
      // is skipped only while inserting the next of multiple objects, when this is not a column
      // and the source has no length set.
      foreach (McDynamicProperty prm in from.GetProperties(out bOnlyChanged))
      {
        if (prm.IsReadOnly)
          continue;

        switch (prm.Name)
        {
          case "prtGeomLength":
            if (KMCommands.IsInsertNextMultipleObject() && !IsColumn && !from.IsLengthSet)
              continue;
            break;
          case "prtpos":
            continue;
          case "prtstd":
            continue;
          case "prtdtid":
            continue;
          case "prtdsgn":
            continue;
          case "objType":
            continue;
          case "prtSectionType":
            continue;
          case "prtnumber":
            continue;
          case "prtDymType":
            continue;
          case "totalLen":
            continue;
        }

        object rType = null;
        // The value is applied through _SetPropertyValue; rType is passed in as null.
        if (!_SetPropertyValue(prm.Name, prm.GetValue(), ref rType))
        {
          KmUtil.DbgWarnMsg(string.Format("Filed to match the property '{0}' with the value '{1}'", prm.Name, prm.GetValue().ToString()));
        }
      }

      return bMatched;
    }

    //Апдейт экземпляра
    public override hresult OnUpdate()
    {
      try
      {
        KmViewInstance hostView = HostViewInst;
        KmGroup kmGroup = HostGroup;
        if (hostView == null || kmGroup == null)
          return hresult.e_Fail;

        m__bDumbObject = false;

        // The ID string is cached once, the first time a persisted object is updated.
        if (!ID.IsNull && m__strID == null)
          m__strID = ID.ToString();

        // 0. объект на паузе, подождать построения плана.
        if (!m__bInPlaceObject)
          if ((!ID.IsNull) && isDependsOnModified())
          {
            TryModify(false);
            return hresult.e_Pending;
          }


        //Если не зря были изменения в объекте, то объект обновится. Показывать это будем сообщениями
        if (!ID.IsNull)
          KmUtil.DbgMsg(string.Format("...ObjInst ( {0} ).Update", KmUtil.FmtGuid(ID)));

        // 1. нормализовать геометрию, если это требуется,
        //    (нормализованная геометрия записывается в m_Start_dcs, m_End_dcs)

        Exception e = new Exception();//Для экономии строк кода

        // Records whether geometry or position changed, which decides between s_Ok and e_Fail at
        // the end.
        bool bIsGraphicalPartChanged = false;

        if (!ID.IsNull)
          if (m_bGeomChanged)
          {
            //Для корректной перерисовке линетых объектов
            UpdateStdItemsLength_ForGraphics();
          }


        if (m_bGeomChanged)
        {
          // The flag is cleared before validation, so an object that fails the checks below is not
          // retried until the flag is set again.
          m_bGeomChanged = false;

          DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);
          if (MetaObject != null)
            MetaObject.ResetArea();

          // если объект перепривязан, то сперва проверяем, что
          // новые координаты не вылезают за границы,
          // затем модифицируем.(
          Point3d start_dcs = GetStart();
          Point3d end_dcs = GetEnd();

          // Endpoints are converted to assembly coordinates so they can be tested against
          // ViewPlane_acs.
          Point3d start_acs = hostView.DocToAsm(start_dcs);
          Point3d end_acs = hostView.DocToAsm(end_dcs);
          Plane3d viewPlane_acs = hostView.ViewPlane_acs;

          // In 3D, coincident endpoints throw e and fail the update.
          if (Is3d)
          {
            //Не должны быть совпадающие - л не выполним м.б. ротату в MC
            if (KmUtil.Equ(start_acs, end_acs))
              throw e;
          }

          if (Is3d && !ID.IsNull)
            HostViewInst.Redraw(false); ////Для корректной перерисовке линетых объектов на вьюхе

          // In 2D, for persisted objects not in selection mode, any endpoint fixed by a start, end
          // or axis link must lie on the view plane.
          if (!Is3d && !ID.IsNull && !m__bInHostViewSelMode)
          {
            HostViewInst.Redraw(false); //Для корректной перерисовке линетых объектов на вьюхе

            if (!m_LinkPrmStart.IsNull || !m_LinkPrmAxis.IsNull) //Точки задают плоскость
              if (!viewPlane_acs.IsOn(start_acs, KmUtil.Tol))
                throw e;
            if (!m_LinkPrmEnd.IsNull || !m_LinkPrmAxis.IsNull) //Точки задают плоскость
              if (!viewPlane_acs.IsOn(end_acs, KmUtil.Tol))
                throw e;

            //KmStdItem'ы ""задаются" общей осью.
            double dAng_rad = getObjToViewNormalAngle(false);
            // An angle of -1 means it could not be found, so the check is skipped. Otherwise its
            // sine must be 0 or 1, so the axis runs along or across the view normal. Example: 45°
            // gives about 0.707 and fails.
            if (dAng_rad >= 0.0)
            {
              double dAngSin = Math.Abs(Math.Sin(dAng_rad));
              if (!KmUtil.Equ(dAngSin, 0.0) && !KmUtil.Equ(dAngSin, 1.0))
                throw e;
            }
          }

          // Each linked point is recomputed through _calcLinkedPoint, cached in its m_CachedLinked
          // field and then copied into m_Start_dcs or m_End_dcs.
          if (!m_LinkPrmStart.IsNull)
          {
            //Привязка начала
            if (!_calcLinkedPoint(m_LinkPrmStart, out m_CachedLinkedStartPt_dcs))
              throw e;

            m_Start_dcs = m_CachedLinkedStartPt_dcs;

          }
          if (!m_LinkPrmEnd.IsNull)
          {
            //Привязка конца
            if (!_calcLinkedPoint(m_LinkPrmEnd, out m_CachedLinkedEndPt_dcs))
              throw e;

            m_End_dcs = m_CachedLinkedEndPt_dcs;
          }

          // An axis link runs last, so it overrides any start set from m_LinkPrmStart and leaves
          // the end as it is.
          if (!m_LinkPrmAxis.IsNull)
          {
            //Привязка начала
            if (!_calcLinkedPoint(m_LinkPrmAxis, out m_CachedLinkedAxisPt_dcs))
              throw e;

            m_Start_dcs = m_CachedLinkedAxisPt_dcs;
            m_End_dcs = GetEnd(); //Конец не изменился
          }


          // Alignment matrices are rebuilt only after the endpoints are final.
          RebuildAlignmentMatrices();

          // if the object is in 3d-view, rebuild 3d-presentation, if possible:
          if (Is3d && (m_presentType != KmObject.KmPresentType.kSchematic))
          {
            //Сделать главное - перестроить SolidBody
            SolidBody sb = GetSolidBody();
            // Only 3D objects that are not schematic rebuild their solid body. A missing body is
            // just logged.
            if (sb != null)
              BuildSolidBody(sb);
            else
              McContext.DebugOutputMessage("ObjIst.OnEdit, lost SolidBody", McContext.DebugMessageTypeEnum.Error);
          }

          bIsGraphicalPartChanged = true;
        }//m_bGeomChanged

        // 2. (идем далее, проверяем, может, что-то еще изменилось в объекте)

        //Апдейтим перимерт, если надо
        if (!ID.IsNull)
          UpdatePerimeter();


        // A position change forces a redraw and adds change flag 4u. For persisted objects it also
        // refreshes m_dCorrRotAngle from KmObj.CorrRotAng, which GetECS uses for non-in-place 3D
        // objects.
        if (m_bPosChanged)
        {
          m_bPosChanged = false;
          bIsGraphicalPartChanged = true;

          if (!ID.IsNull)
          {
            HostViewInst.Redraw(false); //Для корректной перерисовке линетых объектов на вьюхе

            DbEntity.AddChangesFlags(4u);

            KmObject kmObj = this.KmObj;
            if (kmObj != null)
              m_dCorrRotAngle = kmObj.CorrRotAng;
          }
        }

        //Для партсов раннее при PostEdit генерились без ReactorUndoRecord-это ошибка в MC, когда была UndoRecord-ошибка, реакторы не генерились
        //Теперь приходится форсить обработку PostEdit для всех объек. Иначе не работают автовыносные обрезки и пр
        foreach (McObjectId id in DbEntity.GetReactors())
        {
          // Every reactor that is a KmObjectInstance gets _OnPersistentReactor on each update,
          // whether or not anything changed.
          KmObjectInstance objInst = id.GetObjectOfType<KmObjectInstance>();
          if (objInst != null)
            objInst._OnPersistentReactor(DbEntity, false, true);
        }

        // The cutter polyline is skipped for in-place objects and during initial edit.
        if (!m__bInPlaceObject && !m__bInInitialEdit)
        {
          //Апдейтим полилинию выноса, если это не плановое представление или были геометральные изменения
          //Обновление полилиний выноса обесечивается обработкой kMove субсценариев. Наследник для ExtL, выносной и марки-наследников.
          UpdateCutterPolyline();
        }

        //Проверку при if ((m_DbEntity.ChangesMask & (int)McDbObject.ObjChangesType.Geom) != 0) в OnEdit не работает 
        //м.б. дополнительная Transaction или дополнительный Redraw - Post Edit
        //Перенес сюда
        //Для пояснительных надписей
        if ((DbEntity.ChangesMask & (uint)McDbObject.ObjChangesType.Geom) != 0)
          SetMarkNoteContent();

        // The 3D extension, if any, is updated after the object's own state.
        m_3dImpl.Extension3d?.OnUpdate();

        if (bIsGraphicalPartChanged)
          return hresult.s_Ok;
        else
          return hresult.e_Fail;
      }
      catch
      {
        return hresult.e_Fail;
      }
    }

    /// <summary>
    /// Returns the angle between the view plane normal and the object's direction in assembly
    /// coordinates. With bUsePrjCoords it uses the project object's Start_acs and End_acs;
    /// otherwise it maps its own document points through DocToAsm. It returns -1 when there is no
    /// host view, no KmObj (in project mode), coincident points or an exception. 0 means the object
    /// runs along the view normal.
    /// </summary>
    private double getObjToViewNormalAngle(bool bUsePrjCoords)
    {
      try
      {
        KmViewInstance hostView = HostViewInst;
        if (hostView == null)
          return -1.0;

        Point3d start_acs;
        Point3d end_acs;

        if (bUsePrjCoords)
        {
          KmObject kmObj = KmObj;
          if (kmObj == null)
            return -1.0;

          start_acs = kmObj.Start_acs;
          end_acs = kmObj.End_acs;
        }
        else
        {
          Point3d start_dcs = GetStart();
          Point3d end_dcs = GetEnd();

          start_acs = hostView.DocToAsm(start_dcs);
          end_acs = hostView.DocToAsm(end_dcs);
        }

        double dAng_rad = -1.0;

        if (!KmUtil.Equ(start_acs, end_acs))
        {
          Vector3d dirVecW = (end_acs - start_acs).GetNormal();

          dAng_rad = hostView.ViewPlane_acs.Normal.GetAngleTo(dirVecW);
        }

        return dAng_rad;
      }
      catch
      {
      }
      return -1.0;
    }

    #region private helper methods:

    //проверка цельного начала в zONly!
    private bool isPerpToView()
    {
      try
      {
        // Uses project coordinates, so only the KmObj's stored direction counts.
        double dAngle = getObjToViewNormalAngle(true);
        if (dAngle < 0.0)
          return false;

        // True only when the project direction lies along the view normal within tolerance; every
        // other angle and the -1 error value give false.
        if (KmUtil.Equ(dAngle, 0.0))
          return true;
      }
      catch { }
      return false;
    }

    //Это для трехмерных объектов, на плане можно перемещать как угодно
    private bool canBeMoved()
    {
      try
      {
        if (!IsProjectOk)
          return false;

        if ((McContext.ConfigurationID & ConfigurationID.Publisher) != 0)
          return false;

        if (IsPlaced)
          return true;
        
        KmObject kmObj = KmObj;
        if (kmObj == null)
          return true;
        
        KmViewInstance hostView = HostViewInst;
        if (hostView == null)
          return true;

        Plane3d plane = hostView.ViewPlane_acs;

        //ищем объект в плановых группах проекта
        foreach (McInsertionNode insNode in kmObj.PrjNode.GetInsertions(false))
        {
          try
          {
            // Insertions whose IsPlaced value reads false are skipped.
            if ((bool)insNode.ObjectProperties.GetValueEx("IsPlaced", true) == false)
              continue;
            // The view comes from the parent of the first "InclKmIns" group. If any step here
            // throws, that insertion is skipped and the loop moves on.
            KmView prjView = new KmView(insNode.GroupedBy("InclKmIns")[0].Parent);
            
            Plane3d prjPlane = prjView.ViewPlane_acs;

            // Only the first insertion that gets this far is compared; the loop returns either
            // way.
            if (plane.IsParallelTo(prjPlane, KmUtil.Tol))
            {
              return true;
            }
            else
            {
              return false;
            }
          }
          catch
          { }
        }
      }
      catch
      { }

      return false;
    }
    #endregion private helper methods.

  }
  #endregion KmObjectInstance class
}
