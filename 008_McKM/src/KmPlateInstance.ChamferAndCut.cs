/*
 * Lets a user chamfer one corner of a plate's outer contour, cut the plate by a closed contour,
 * switch its standard, and read its dynamic properties. CreateChamfer first tracks the cursor to
 * pick a vertex on the transformed outer loop, then loops over distance input while
 * ChamferOfssetHandler measures offsets and DrawCamferSize previews them. It then undoes the
 * transforms and stores the edited outline with cloned holes in Loops_xy. The chamfer methods
 * share the transient graphics in m_TG. Cut uses the inverse of the same ECS conversion and keeps
 * only the first cutter result.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.Services;
using Pelvira.Runtime;
using Pelvira.AplicationServices;
using System.Drawing;
using Pelvira.Graphics;
using DataServices = Pelvira.DataServices;
using Mc3D = Pelvira.Mc3D;

namespace McKM
{
  public partial class KmPlateInstance : McOverlappedBase, Mc3D.I3dQueryable, IMcDynamicProperties,
                DataServices.IAreaObject, IKmGenericObjInst, IKmObjectWithSolidBody,
                IMcParameterRedefinitions
  {
    /// <summary>
    /// Returns false when the vertex pick or distance input is cancelled, when the picked vertex
    /// lacks a segment on either side, or when the chamfer cannot be built. Returns true after
    /// Loops_xy has been replaced.
    /// </summary>
    public bool CreateChamfer()
    {
      // m_TG is created here when missing, because a cancelled distance input sets it to null.
      if (m_TG == null)
        m_TG = new McTransientGraphics();
      else
        m_TG.HideAll();

      LocationLoops plateContours = Loops_xy;
      Polyline3d    plateExPline = plateContours.External;

      InputJig jig = new InputJig();
      jig.For3d = true;
      // The outline is moved by the ECS matrix and then by the alignment offset. At the end these
      // steps are undone in reverse order: the offset first, then the ECS inverse.
      Matrix3d ecsTfm; GetECS(out ecsTfm);
      plateExPline = plateExPline.TransformBy(ecsTfm) as Polyline3d;
      Vector3d vAlignOffset = GetAlignOffset();
      //Внести смещения вершин в polyline, чтобы корректно искать вершины в режиме выбора вершины
      if (!vAlignOffset.IsZeroLength())
      {
        Matrix3d removeAlign = Matrix3d.Displacement(vAlignOffset);
        plateExPline = plateExPline.TransformBy(removeAlign) as Polyline3d;
      }

      // The mouse handler captures and rewrites this on every move. The value from the last move
      // is the vertex index passed to MakeChamferAtVertex.
      int idxVertex = 0; // два раза передаю в вызов SetChamfer
      Color hlClr = McParamManager.GetColorParam(4);
      hlClr = Color.Cyan;
      Point3d nearestVertexPoint = Point3d.Origin;
      // On each move the previous highlight is hidden, and a square of size 9.6 is drawn at the
      // vertex nearest the cursor. nearestVertexPoint keeps the last vertex for use after GetPoint
      // returns.
      jig.MouseMove = (_em, args) =>
      {
        m_TG.HideAll();

        nearestVertexPoint = GetNearestPointOfPlineVertex(plateExPline, args.Point, out idxVertex);
        EntityGeometry squareVal = SquareGeom(nearestVertexPoint, 9.6, ecsTfm, hlClr, true, true);
        m_TG.Show(squareVal);
      };

      if (jig.GetPoint(Resources.Strings.SelectVertex).Result != InputResult.ResultCode.Normal)
      {
        m_TG.HideAll();
        return false;
      }

      // 2 отрезка, которые будут обработаны фаской
      Curve3d seg1 = null, seg2 = null;
      // seg1 is the segment ending at the picked vertex and seg2 the one starting there, so
      // seg1.EndPoint and seg2.StartPoint both equal that vertex.
      foreach(Curve3d curve in plateExPline.Segments)
      {
        if (KmUtil.Equ(curve.StartPoint, nearestVertexPoint))
          seg2 = curve;

        if (KmUtil.Equ(curve.EndPoint, nearestVertexPoint))
          seg1 = curve;
      }

      if (seg1 == null || seg2 == null)
        return false;

      // Keyword 1 selects symmetrical mode and 2 selects non-symmetrical. The initial state passes
      // 1, matching nKeyIndex.
      var keyWordsCommand = jig.BuildCommand();
      keyWordsCommand.Reset();
      keyWordsCommand.Add(1, Resources.Strings.SymmetricalChamfer,"S");
      keyWordsCommand.Add(2, Resources.Strings.NotSymmetrical, "N");
      keyWordsCommand.State(-1, 1);
      keyWordsCommand.Complete();

      // Цикл действий с пользователем
      int nKeyIndex = 1;
      bool bIsSymmetrical = nKeyIndex == 1;

      // -1 means not yet measured. The handler sets these from the cursor, and it stops
      // overwriting each one once its bFirst/bSecondDistCalculated flag is set.
      double dDist1 = -1;
      double dDist2 = -1;
      int iNumCurve = -1; // сейчас обрабатывается 1-й или 2-й отрезок (1 или 2)
      bool bFirstDistCalculated = false;
      bool bSecondDistCalculated = false;

      // This replaces the vertex-pick handler. On accepted moves it measures offsets and records
      // which segment the cursor is near. Otherwise it resets every distance not yet fixed to -1,
      // so the typed value is used instead.
      jig.MouseMove = (_em, args) =>
      {
        if (args.Accept)
        {
          // Определить 1-й или 2-й отрезок выбран по положению курсора
          iNumCurve = ChamferOfssetHandler(args.Point, seg1, seg2, bIsSymmetrical, ref dDist1, ref dDist2, ref bFirstDistCalculated, ref bSecondDistCalculated);
        }
        else
        {
          if (!bFirstDistCalculated)
            dDist1 = -1;

          if (!bSecondDistCalculated)
            dDist2 = -1;
        }
      };

      // Начало цикла диалога с пользователем
      string prompt_str = Resources.Strings.SetOffset;
      while (true)
      {
        // Recomputed on every pass because a keyword can switch the mode between inputs.
        bIsSymmetrical = (nKeyIndex == 1);
        if (!bIsSymmetrical && (bFirstDistCalculated | bSecondDistCalculated))
          prompt_str = Resources.Strings.SetFollowingOffset;

        // запрос на ввод расстояния
        InputResult jigRes = jig.GetDistance(prompt_str, seg1.EndPoint );
        // A keyword switches the mode and clears both flags, so both distances have to be entered
        // again.
        if (jigRes.Result == InputResult.ResultCode.Command)
        {
          nKeyIndex = jig.GetCommand().CommandID;
          keyWordsCommand.State(-1, nKeyIndex);
          keyWordsCommand.Complete();
          bFirstDistCalculated = bSecondDistCalculated = false;
          continue;
        }

        // Any other non-normal result cancels the command, hides the preview and drops m_TG.
        if (jigRes.Result != InputResult.ResultCode.Normal)
        {
          m_TG.HideAll();
          m_TG = null;
          return false;
        }

        if (bIsSymmetrical)
        {
          double dDist = 0.0;
          dDist = dDist1;

          // The cursor-measured dDist1 is used unless both distances are at or below zero. For
          // example, after a reset to -1 and -1 the typed value is taken, while a measured 12.5 is
          // used as is.
          if (Util.FLE(dDist1, 0, KmUtil.dTol) && Util.FLE(dDist2, 0, KmUtil.dTol))
            dDist = jigRes.Value;

          m_TG.HideAll();
          // The symmetric chamfer is applied here and ends the loop. The non-symmetric case is
          // applied after the loop.
          if (!plateExPline.Vertices.MakeChamferAtVertex(idxVertex, dDist))
              return false;
           break;
        }

        // iNumCurve from the last handler call tells which side the accepted input belongs to, and
        // the flag then fixes that side. With -1 neither branch runs and the prompt repeats, so
        // one accepted input is needed for each side.
        if (iNumCurve == 1)
        {
          if (Util.FLE(dDist1, 0, KmUtil.dTol) && !bFirstDistCalculated)
            dDist1 = jigRes.Value;

          bFirstDistCalculated = true;
        }

        if (iNumCurve == 2)
        {
          if (Util.FLE(dDist2, 0, KmUtil.dTol) && !bSecondDistCalculated)
            dDist2 = jigRes.Value;

          bSecondDistCalculated = true;
        }

        if (bFirstDistCalculated && bSecondDistCalculated)
          break;
      }

      // Применить фаску к внешней полиглинии
      if (!bIsSymmetrical && !plateExPline.Vertices.MakeChamferAtVertex(idxVertex, dDist1, dDist2))
          return false;

      // Вернуть полилинию к исходной ориентации
      if (!vAlignOffset.IsZeroLength())
      {
        // Reverses the displacement from the start, then the ECS inverse returns the outline to
        // the plate's local xy frame.
        Matrix3d addAlign = Matrix3d.Displacement(-vAlignOffset);
        plateExPline = plateExPline.TransformBy(addAlign) as Polyline3d;
      }

      plateExPline = plateExPline.TransformBy(ecsTfm.Inverse()) as Polyline3d;

      // Заменить отрезки плиты на новую полилинию с измененными отрезками
      List<Polyline3d> listHoles = new List<Polyline3d>();
      // Holes are passed as clones of m_listPolyIntHoles_xy rather than as the list's own objects.
      foreach (var pline in m_listPolyIntHoles_xy)
        listHoles.Add(pline.Clone() as Polyline3d);

      LocationLoops newLoops = new LocationLoops(plateExPline, listHoles);
      Loops_xy = newLoops;

      m_TG.HideAll();
      return true;
    }
    // Возвращает номер (1 или 2) ближайшего к курсору отрезка, для которого задаётся отступ
    private int ChamferOfssetHandler(Point3d pnt, Curve3d curve1, Curve3d curve2, bool bIsSymmetrical,
                                           ref double dDist1, ref double dDist2, ref bool bFirstDistCalculated, ref bool bSecondDistCalculated)
    {
      // seg1 is added before seg2, so nearest-segment index 0 means curve1 and 1 means curve2. The
      // returned iCurIndex + 1 maps these to 1 and 2.
      Polyline3d pline = new Polyline3d(curve1);
      pline.Segments.AddCurve(curve2);

      Point3d nearestPointVal;
      GetPointOnPlatePlane(pnt, out nearestPointVal);
      Curve3d nearestCurve;
      // Определяем ближайший к курсору отрезок
      int iCurIndex = pline.Segments.GetNearestSegment(out nearestCurve, nearestPointVal, KmUtil.Tol);
      Point3d l_nearestPoint = nearestCurve.ClosestPointTo(nearestPointVal, KmUtil.Tol);

      if (iCurIndex == 0)
      {
        // Measured from the shared vertex back to the cursor's projection on curve1. For example,
        // a projection 30 units before the vertex gives dDist1 = 30.
        if (!bFirstDistCalculated)
          dDist1 = l_nearestPoint.DistanceTo(curve1.EndPoint);

        if (!bIsSymmetrical)
        {
          // In non-symmetric mode the other side shows 0 until its own value is fixed.
          if (!bSecondDistCalculated)
            dDist2 = 0;
        }
        else
        {
          // Mirrors the offset and clamps it to the other segment's length. For example, dDist1 =
          // 50 with curve2 of length 40 sets both to 40.
          dDist2 = dDist1;
          // Проверка синхронизации полиглинии и отступов при симметрии
          double dOfstOneCurveLen = curve2.StartPoint.DistanceTo(curve2.EndPoint);
          if (Util.FLT(dOfstOneCurveLen, dDist2, KmUtil.dTol))
            dDist2 = dDist1 = dOfstOneCurveLen;
        }
        DrawCamferSize(curve1.EndPoint, curve1, curve2, dDist1, dDist2, true);
      }
      else if (iCurIndex == 1)
      {
        // curve2.StartPoint is the same shared vertex, so the offset is measured forward along
        // curve2.
        if (!bSecondDistCalculated)
          dDist2 = l_nearestPoint.DistanceTo(curve2.StartPoint);

        if (!bIsSymmetrical)
        {
          if (!bFirstDistCalculated)
            dDist1 = 0;
        }
        else
        {
          dDist1 = dDist2;
          // Проверка синхронизации полиглинии и отступов при симметрии
          double dOfstOneCurveLen = curve1.StartPoint.DistanceTo(curve1.EndPoint);
          if (Util.FLT(dOfstOneCurveLen, dDist1, KmUtil.dTol))
            dDist1 = dDist2 = dOfstOneCurveLen;
        }
        // The preview is always anchored at curve1.EndPoint. The flag only selects which distance
        // is labelled.
        DrawCamferSize(curve1.EndPoint, curve1, curve2, dDist1, dDist2, false);
      }
      return iCurIndex + 1;
    }

    /// <summary>
    /// end1 lies dDist1 back along the first segment and end2 lies dDist2 forward along the second,
    /// and the line between them previews the chamfer edge. Returns without drawing if either
    /// segment is null.
    /// </summary>
    private void DrawCamferSize(Point3d vertexPnt, Curve3d firstSeg, Curve3d secondSeg,
                                         double dDist1, double dDist2, bool bIsFirstCurveSelected)
    {
      if (firstSeg == null || secondSeg == null)
        return;

      if (m_TG == null)
        m_TG = new McTransientGraphics();

      Vector3d firstSegVec = (firstSeg.EndPoint - firstSeg.StartPoint);
      firstSegVec = firstSegVec.GetNormal(KmUtil.Tol) * dDist1;

      Vector3d secondSegVec = (secondSeg.EndPoint - secondSeg.StartPoint);
      secondSegVec = secondSegVec.GetNormal(KmUtil.Tol) * dDist2;

      Point3d end1 = vertexPnt - firstSegVec;
      Point3d end2 = vertexPnt + secondSegVec;
      // The label sits at the midpoint of the leg being measured. Its height is 10 pixels at the
      // vertex, and the value is rounded to two decimals, so 12.3456 shows as 12.35.
      Vector3d distLineOribt = bIsFirstCurveSelected ? -firstSegVec : secondSegVec;

      double dPixSz = KmUtil.getPixelSizeAtPoint(McObjectId.Null, vertexPnt);
      Point3d midlePoint = vertexPnt + distLineOribt / 2;

      m_TG.HideAll();

      TextGeom text = new TextGeom();
      text.Text = Math.Round(bIsFirstCurveSelected ? dDist1 : dDist2, 2).ToString();
      text.Origin = midlePoint;
      text.Height = 10 * dPixSz;
      text.HorizAlign = HorizTextAlign.Center;
      text.MaskBackground = true;
      text.AlignedToCamera = true;
      m_TG.Show(text);

      EntityGeometry segLine = new EntityGeometry(new LineSeg3d(end1, end2));
      segLine.LineType = 4;
      segLine.Color = Color.Black;
      m_TG.Show(segLine);
    }


    /// <summary>
    /// The cursor is projected onto the plate plane and the closest vertex is taken, skipping
    /// indices listed in idxNotSuitable. The comparison is strict, so on ties the earlier index
    /// wins. On an empty polyline idx stays 0 and the point of a newly constructed vertex is
    /// returned.
    /// </summary>
    private Point3d GetNearestPointOfPlineVertex(Polyline3d pline, Point3d point, out int idx, List<int> idxNotSuitable = null)
    {
      idx = 0;

      Point3d pntOnPlate;
      GetPointOnPlatePlane(point, out pntOnPlate);

      // A very large start value lets the first suitable vertex always win the comparison.
      double l_distLenghtTmp = 1e100;
      Pline3dVertex nearestVertex = new Pline3dVertex();

      for (int i = 0; i < pline.Vertices.Count; i++)
      {
        Pline3dVertex vertex = pline.Vertices[i];
        double l_distLenght = pntOnPlate.DistanceTo(vertex.Point);
        if (Util.FLT(l_distLenght, l_distLenghtTmp, KmUtil.dTol))
        {
          if (idxNotSuitable == null || !idxNotSuitable.Contains(i))
          {
             nearestVertex = vertex;
             idx = i;
             l_distLenghtTmp = l_distLenght;
          }
        }
      }
      Point3d nearestVertexPoint = nearestVertex.Point;

      // проецируем на полилинию
      Curve3d nearestCurveTmp;
      pline.Segments.GetNearestSegment(out nearestCurveTmp, pntOnPlate, KmUtil.Tol);

      return nearestVertexPoint;
    }

    /// <summary>
    /// Returns the external xy contour as a single-element list.
    /// </summary>
    public List<Polyline3d> GetArea()      // IAreaObject
    {
      return new List<Polyline3d>{m_polyExternalContour_xy};
    }

    public List<McObjectId> GetInsideObjects()      // IAreaObject
    {
        return null;
    }

    public bool Cut(Polyline3d contour, bool bInside)      // IAreaObject
    {
      // The contour must be non-null, closed and have at least two points.
      if (null == contour || contour.Points.Count < 2 || !contour.IsClosed())
        return false;

      // Вычислить матрицу ECS и Ordinates, чтобы перенести контур выреза из MCS в XY
      Matrix3d ecsTfmMcsToXY;  GetECS(out ecsTfmMcsToXY);
      // The cut contour comes in model space and is brought into the plate's xy frame with the
      // inverse ECS, the opposite direction to CreateChamfer. Cloning leaves the caller's contour
      // unchanged.
      Matrix3d invTfm = ecsTfmMcsToXY.Inverse();
      var plineSx = contour.Clone() as Polyline3d;
      if (null == plineSx)
        return false;
      plineSx.TransformBy(invTfm);

      //Внести смещения вершин в полиглинию, чтобы корректно вырезать из изогнутого слоя
      Vector3d vAlignOffset = GetAlignOffset();
      if (!vAlignOffset.IsZeroLength())
      {
        Matrix3d removeAlign = Matrix3d.Displacement(-vAlignOffset);
        plineSx.TransformBy(removeAlign);
      }

      var sourceContours = new List<LocationLoops>();
      sourceContours.Add(this.Loops_xy);

      Vector3d vecNormal = Vector3d.ZAxis;
      // The original winding is recorded so the result can be reversed to match it.
      var bClockWise = sourceContours[0].External.IsClockWise(ref vecNormal);
      var cuter = new McHoledAreaCutter();
      IEnumerable<LocationLoops> res = null;
      // bInside true removes the contour's area from the plate. False keeps only the overlap.
      if (bInside)
        res = cuter.Cut(sourceContours, plineSx);
      else
        res = cuter.Intersect(sourceContours, plineSx);

      if (res == null || res.Count() == 0)
        return false;

      // Nothing is modified if TryModify fails, even when the cut succeeded.
      if (!TryModify())
        return false;
        
      // Only the first resulting loop set is kept, so other separate pieces are discarded.
      var newContours = res.First();

      if (newContours.External.IsClockWise(ref vecNormal) != bClockWise)
        newContours.External.ReverseParam();

      //Вернуть смещения вершин в полиглинию, чтобы корректно вырезать из изогнутого слоя
      if (!vAlignOffset.IsZeroLength())
      {
        // Re-applies the alignment offset that was removed before cutting, on the outer loop and
        // on every hole.
        Matrix3d removeAlign = Matrix3d.Displacement(vAlignOffset);
        newContours.External.TransformBy(removeAlign);
        foreach (var hole in newContours.Internal)
          hole.TransformBy(removeAlign);
      }

      Loops_xy = newContours;

      // The cutting service is resized to the new loops.
      if (m_3dCuttingService != null)
        m_3dCuttingService.SetSize( Loops_xy );

      return true;
    }

    public string GetStdStandard()
    {
      // Looks up the element for m_uidStdPart in the section for TechFilterIndex. Returns an empty
      // string when it is not found.
      var elements = KmMain.ParametricCache.GetElements4Section(TechFilterIndex);
      KmDbElementInfo ei = null;
      elements.TryGetValue(m_uidStdPart, out ei);

      if (ei == null)
        return String.Empty;

      return ei.Description;
    }

    /// <summary>
    /// Switches to the first element whose Description equals NewStandard. Returns false for a null
    /// name, when no element matches, or when the parameter lists are missing or differ in size.
    /// </summary>
    public bool SetStdStandard(string NewStandard, bool bUpdateAllInstances = true)
    {
      if (NewStandard == null) return false;

      foreach (var ee in KmMain.ParametricCache.GetElements4Section(TechFilterIndex))
      {
        if (ee.Value.Description == NewStandard)
        {
          string newDesignation = "";
          if (IsInitialized())
          {
            var listT = KmMain.ParametricCache.GetElementParamValuesList(ee.Key, "t", McParametricCache.ListMode.Total_NoSort);
            var listB = KmMain.ParametricCache.GetElementParamValuesList(ee.Key, "B", McParametricCache.ListMode.Total_NoSort);
            var listDesigantions = KmMain.ParametricCache.GetElementParamValuesList(ee.Key, "Designation", McParametricCache.ListMode.Total_NoSort);
            if (listT == null || listB == null || listDesigantions == null)
            {
              KmUtil.DbgErrMsg("Не удалось получить списки обязательных параметров пластины");
              return false;
            }
            if (listT.Count != listB.Count || listT.Count != listDesigantions.Count)
            {
              KmUtil.DbgErrMsg("Размер списков не совпадает!");
              return false;
            }

            int i = 0;

            // Найти толщину входящую в диапазон (или ближайшую) толщин 
            #region Толщина
            int foundIdx = -1;
            // An exact thickness match stops the scan. Otherwise the nearest one is kept, and ties
            // keep the earlier row. For example, a thickness of 7 against rows 6, 8, 10 gives
            // differences 1, 1, 3, so 6 at row 0 is chosen.
            double minTDif = 1e308; double foundT = -1; double tDif = 0;
            double rCurPlateThick = m_rThickness;

            for (i = 0; i < listT.Count; ++i)
            {
              var curT = Util.ToDoubleEx(listT[i]);
              if (Util.FEQ(curT, rCurPlateThick))
              {
                foundIdx = i;
                foundT = curT;
                break;
              }

              tDif = Math.Abs(curT - rCurPlateThick);
              if (Util.FLT(tDif, minTDif))
              {
                minTDif = tDif;
                foundT = curT;
                foundIdx = i;
              }
            }
            #endregion

            // Начиная с найденного идекса толщин, найти ширину входящую в диапозон (или ближайшую)
            #region Ширина
            double foundB = 1e308;
            var foundIdxBiggerON = foundIdx;

            // foundIdx is the first row with foundT, so scanning forward covers every row of that
            // thickness. The width is chosen the same way: for rows 100, 150, 200 and a width of
            // 140, row 150 wins.
            for (i = foundIdx; foundIdx > -1 && i < listT.Count; ++i)
            {
              Double curT = Util.ToDoubleEx(listT[i]);
              if (!Util.FNE(curT, foundT))
              {
                double rCurPlateWidth = this.Width;
                var curB = Util.ToDoubleEx(listB[i]);
                if (Util.FEQ(curB, rCurPlateWidth))
                {
                  foundIdxBiggerON = i;
                  // найден полный матч. Здесь можно выйти
                  break;
                }

                tDif = Math.Abs(curB - rCurPlateWidth);
                if (Util.FLT(tDif, foundB))
                {
                  foundB = tDif;
                  foundIdxBiggerON = i;
                }
              }
            }
            #endregion
            
            // If the size list is empty, foundIdx stays -1, the loop over widths is skipped and
            // no designation is taken.
            if (foundIdxBiggerON > -1)
              newDesignation = listDesigantions[foundIdxBiggerON];
          }

          DbEntity.AddChangesFlags(256u);

          // Обновить "Поставка" и геометрию
          if (!Initialize(ee.Key, newDesignation, true))
            return false;

          // Other instances are refreshed only when bUpdateAllInstances is true.
          if (bUpdateAllInstances)
            UpdateAllInstances();

          return true;
        }
      }

      return false;
    }

    void SettingPropsFor2dProjection(List<McDynamicProperty> listProps)
    {
      // In an exact 2D projection these named properties are made read-only. Names not in the list
      // stay editable.
      List<string> readOnlyProp = new List<string>{K.plateStdStandard, K.plDes,
      K.plateMaterial, K.plateMStandard,K.plateLength,K.plateWidth, K.plateThickness,K.plateArea, K.plateView,
      K.plateCntTyp, K.objInsAlignType,K.prtMainCentralAxes, K.prtpos, K.plateMass, K.unitsMeas, K.allProfilesArea };

      foreach(McDynamicProperty prop in listProps)
      {
        if (readOnlyProp.Contains(prop.Name))
          (prop as KmProp).SetReadOnly(1);
      }
    }

    public override void Invalidate()
    {
      // The cached 3D data is cleared before the base invalidation.
      m_3dImpl.Clear();
      base.Invalidate();
    }

    /// <summary>
    /// exclusive is always true. An empty list is returned when the project is not OK, and names
    /// with no property are skipped. The cutting service can append its own properties.
    /// </summary>
    public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
    {
      exclusive = true;

      string[] namesProps = PublicPropertySystemNames;
      List<McDynamicProperty> resProp = new List<McDynamicProperty>{Capacity = namesProps.Length};

      if (!IsProjectOk)
        return resProp;
      
      foreach (string name in namesProps)
      {
        McDynamicProperty prop = _GetProperty(name);
        if (null != prop)
          resProp.Add(prop);
      }

      if (m_3dCuttingService != null)
        m_3dCuttingService.GetProperties(resProp);

      if (Is2dExactProjection)
        SettingPropsFor2dProjection(resProp);

      return resProp;
    }

    public McDynamicProperty GetProperty(string name)
    {
      // Returns null while the project is not OK, the same guard that GetProperties applies.
      if (!IsProjectOk)
        return null;

      return _GetProperty(name);
    }
  }
}
