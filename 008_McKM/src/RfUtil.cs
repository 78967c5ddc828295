using McKM.Resources;
using Renlelia.Settings;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Pelvira.Dimensions;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Services;
using Pelvira.Symbols;
using static McKM.KmProject;
using Constants = Pelvira.Constants;

namespace McKM{
  /// <summary>
  /// Утилитный класс для работы с арматурой
  /// </summary>
  public static partial class RfUtil{

    //Конветация единиц масс МД
    public const Double MASS_TO_KG = 0.001;
    public const string MCS_PROPERTY_CUT_ACADENTS = "CutAcElements";
    public const int CUTTING_COVERT_MODE_IDX = 1;
    public const int MASK_COVERT_MODE_IDX = 2;

    /// <summary>A text with an index raised after it (its digits as superscripts: "м", "2" gives "м²").</summary>
    public static string GetTextWithUpperIndex(string text, string index){
      const string digits = "⁰¹²³⁴⁵⁶⁷⁸⁹";
      return text + new string(index.Select(c => c >= '0' && c <= '9' ? digits[c - '0'] : c).ToArray());
    }

    /// <summary>Возвращает аннотацию для объектов в кубических метрах.</summary>
    public static string GetM3annotation(){
      return GetTextWithUpperIndex("м", "3");
    }

    public static McInsertionNode MoveInsertionNodeToAnotherGroup(McInsertionNode srcInsNode, KmGroup group){
      if(srcInsNode == null || group == null)
        return null;
      try{
        var lstObjNodes = srcInsNode.GetObjects();
        if(lstObjNodes.Count == 0) return null;

        var objNode = lstObjNodes[0];
        var sceObj = objNode.GetObject();
        KmUtil.getPropsSet(objNode.ObjectProperties);
        KmUtil.getPropsSet(srcInsNode.ObjectProperties);
        // The source insertion is erased before the object is inserted into the new group. If
        // CreateRfObjInsertion throws, the source is already gone and null is returned.
        srcInsNode.Erase();
        return group.CreateRfObjInsertion(sceObj);
      }
      catch{ }

      return null;
    }

    /// <summary>
    /// Вычисляет матрицу трансформации ассоциативных данных в координатной системе
    /// произвольного (независимого) объекта.
    /// 
    /// Предполагается, что для объекта asmOccId базовым является объект DbEntity, который
    /// указан в asmOccId.DbBasePoint.Object. DbBasePoint.Point не используется
    ///
    /// Вычисления будут не корректны, если указанный объект входит внутрь Transaction (внутрь Undo-точки между
    /// Start и Stop)
    ///
    /// если asmOccId не действителен, генерируется исключение.
    /// если для объекта asmOccId не определён базовый, или если базовый объект принадлежит тому же Графическому Документу что и
    /// сам объект asmOccId, то возвращается Идентичность
    /// иначе возвращается матрица которая приводит ассоциативные данные базового объекта в координатной системе asmOccId
    ///</summary>
    public static Matrix3d AlignTransformToAsmOcc(McObjectId asmOccId){
      // A null id, an object that is not a KmAsmOccInst, or an object or base point outside a
      // document gives Identity.
      if(asmOccId.IsNull) return Matrix3d.Identity;
      var asmOcc = asmOccId.GetObjectOfType<KmAsmOccInst>();
      if(asmOcc == null || asmOcc.DbEntity.DocumentID.IsNull) return Matrix3d.Identity;

      McDbEntity basePoint = asmOcc.ObjForOriginPointID.GetObjectOfType<McDbEntity>();
      if(basePoint == null || basePoint.DocumentID.IsNull || basePoint.DocumentID == asmOcc.DbEntity.DocumentID){ return Matrix3d.Identity; }

      Matrix3d AsEcsTf = basePoint.GetEcsTransform();
      Point3d AsEcsOrg = Point3d.Origin.TransformBy(AsEcsTf);

      Matrix3d ecsTf = asmOcc.DbEntity.GetEcsTransform();
      Point3d ecsOrg = default;
      Vector3d vX = default, vY = default, vZ = default;
      ecsTf.GetCoordinateSystem(ref ecsOrg, ref vX, ref vY, ref vZ);

      // The result maps the world axes at the base point's origin onto the occurrence's ECS, so
      // only the base point's origin is used and its orientation is ignored.
      Matrix3d res = Matrix3d.AlignCoordinateSystem(AsEcsOrg, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
        ecsOrg, vX, vY, vZ);
      return res;
    }

    public static double RoundToMaxDecimals(double value, int min, int max){
      var res = Math.Round(value, min);
      // If rounding to min decimals gives zero, more decimals are tried until a nonzero value
      // appears. For example, 0.0004 with min 2 and max 5 gives 0.0004 at 4 decimals. max itself
      // is never tried, so the last precision is max-1.
      if(Util.FEQ(res, 0)){
        for(int i = min + 1; i < max; i++){
          res = Math.Round(value, i);
          if(!Util.FEQ(res, 0)) break;
        }
      }
      return res;
    }

    private static KmViewInstance s_targetViewInstForPlacing = null;
    private static List<KmViewInstance> s_targetViewInstancesCandidates = null;
    private static int s_iSessionForViewsSelect = -1;

    public static void OnSelectView(Point3d pt){
      // The cached candidates and the highlighted view belong to one selection session; a new
      // session clears them so stale views are not reused.
      if(s_iSessionForViewsSelect != McObjectManager.CurrentSession){
        s_targetViewInstForPlacing = null;
        s_targetViewInstancesCandidates = null;
        s_iSessionForViewsSelect = McObjectManager.CurrentSession;
      }
      var proj = KmProject.TryGetCurrent(); if(proj == null) return;
      var group = proj.GetActiveGroup(); if(group == null) return;

      // The candidate list is built once per session and reused on every mouse move.
      if(s_targetViewInstancesCandidates == null || s_targetViewInstancesCandidates.Count == 0){
        s_targetViewInstancesCandidates = group.GetViewsInstancesByDoc(null, true); // Ищем только среди работающих проекций
      }
      var pViewInst = proj.GetOrCreateWorkingViewInstance(null, pt, false, false, s_targetViewInstancesCandidates, group.ProjType);

      // Only a change of target switches the highlight, so the previous view is always
      // unhighlighted before the new one is highlighted.
      if(pViewInst != s_targetViewInstForPlacing){
        if(s_targetViewInstForPlacing != null)
          s_targetViewInstForPlacing.DbEntity.Highlight(false);
        s_targetViewInstForPlacing = pViewInst;
        if(s_targetViewInstForPlacing != null)
          s_targetViewInstForPlacing.DbEntity.Highlight(true);
      }
    }
    public static KmViewInstance OnEndSelectView(Point3d selPt){
      var res = s_targetViewInstForPlacing;
      if(s_targetViewInstForPlacing != null)
        s_targetViewInstForPlacing.DbEntity.Highlight(false);
      s_targetViewInstForPlacing = null;
      s_targetViewInstancesCandidates = null;

      // If the pointer never landed on a view, a standalone working view of the RF type is created
      // at the selected point.
      if(res == null){
        var currProj = KmProject.GetCurrent();
        res = currProj.GetOrCreateWorkingViewInstance(null, selPt, false, true, null, currProj.CorrectProjType(KmProject.PrjType.RF));
      }
      return res;
    }

    /// <summary>
    /// Находит ближайший объект с длиной (не равной 0) из объектов данного метаобъекта, 
    /// находящихся в активной РЧ проекции. 
    /// Метод несколько раз перерисовывает объекты. Сначала все объекты серым цветом, затем 
    /// вокруг ближайшего к курсору объекта рисуется рамка.
    /// Если был найден ближайший объект, вызывается метод SetLengthObject.
    ///
    /// output: в случае успешного нахождения объекта, выводим его в SetLengthObject
    /// в случае неудачи выводим сообщение пользователю.</summary>
    public static void StartGetLegthFromObject(RfMetaBar mbar){
      // This keyword code comes back from GetPoint as the result when the user asks to show the
      // current length object; it must not clash with other result codes.
      const int keySetLenObj = 4;
      try{
        if(mbar is null) return;

        var actSheet = McDocumentsManager.GetActiveSheet();
        McObjectId actSheetId = McObjectId.Null;
        if(actSheet != null) actSheetId = actSheet.ID;

        var activeDocInstances = new List<RfBarInstance>();
        foreach(var inst in mbar.GetInstances()){
          if(inst.DbEntity.DocumentID == actSheetId){
            var hostProj = inst.HostViewInst;
            if(hostProj != null && hostProj.ViewType != KmView.KmViewType.k2dJoint)
              activeDocInstances.Add(inst);
          }
        }

        if(activeDocInstances.Count == 0){
          McContext.ShowNotification(Strings.NeedObjectForSel);
          return;
        }

        Color clrDisabled = KmUtil.ColorObjDisabled;
        Color clrSelected = KmUtil.ColorObjEnabled;
        var TG = new McTransientGraphics();

        RfBarInstance objLenSel = null;
        // Hiding instances and changing their visibility happen inside an undo point that is
        // always rolled back, so the drawing is left unchanged even on error or cancel.
        var mutePoint = new McUndoPoint();
        using(mutePoint){
          try{
            mutePoint.Start();
            var idx2explodedGeom = new Dictionary<int, List<EntityGeometry>>();
            var _idx2Bound = new Dictionary<int, BoundBlock>();
            var idx2Handle = new Dictionary<int, int>();
            int iNearest = -1;
            int idxCurrObjLen = -1;
            int iHandleCurrObjLen = -1;
            double dPixelSize = 1.0;

            McObjectId objLenId = McObjectId.Null;
            var objLen = mbar.GetLengthObjectNode();
            if(objLen != null) objLenId = objLen.GetObjectId();

            for(int i = 0; i < activeDocInstances.Count; ++i){
              var _expGeoms = activeDocInstances[i].DbEntity.Explode();
              idx2explodedGeom.Add(i, _expGeoms);
              _idx2Bound.Add(i, activeDocInstances[i].DbEntity.BoundingBox);

              // The real entities are hidden so that only the transient exploded copies,
              // recoloured grey or highlighted, are seen during picking.
              activeDocInstances[i].DbEntity.Visibility = 0; // InVisible
              activeDocInstances[i].DbEntity.Update();
              if(objLenId == activeDocInstances[i].ID) idxCurrObjLen = i;
              foreach(var g in _expGeoms){
                if(idxCurrObjLen == i){
                  g.Color = clrSelected;
                  g.Weight = 50;
                }
                else{
                  g.Color = clrDisabled;
                  g.Weight = 50;
                }
              }
              var handleOfExpGeom = TG.Show(_expGeoms);
              idx2Handle.Add(i, handleOfExpGeom);
            }

            var pntRes = new InputJig();
            pntRes.BuildCommand(-1, -1)
              .Add(keySetLenObj, "Показать объект с которого берется длина", "S")
              .Complete();

            // Задаем функцию перерисовки объекта (если проекции нет в текущем доке, объект будет невидимым). Перерисовка производится графикой.
            pntRes.MouseMove = new EventHandler<InputEventArgs>((_em, args) => {
              iNearest = -1;
              double rDist = 1e100;
              for(int i = 0; i < activeDocInstances.Count; ++i){
                // The bar that already sets the length is excluded from picking.
                if(i == idxCurrObjLen) continue;
                if(!_idx2Bound.TryGetValue(i, out BoundBlock bb)) continue;
                if(bb.IsValid){
                  var dist = bb.DistanceTo(args.Point);
                  if(dist < rDist){
                    iNearest = i;
                    rDist = dist;
                  }
                }
              }

              dPixelSize = KmUtil.getPixelSizeAtPoint(McObjectId.Null, args.Point);

                // Hide is called with -1 on the first move, before any frame has been shown.
                TG.Hide(iHandleCurrObjLen);
                if(iNearest >= 0)
                  iHandleCurrObjLen = TG.Show(GetObjFrameSubject2PixelSize(activeDocInstances[iNearest].ID, dPixelSize, clrSelected, 100));
            });

            InputResult res;
            // Pressing the show key moves the view to the current length object and prompts again;
            // any other result ends the loop.
            while(true){
              res = pntRes.GetPoint(Strings.SelectObjToGetLenFrom);
              if((int)res.Result != keySetLenObj) break;
              // С этого объекта считаем длину
              var doc = McDocumentsManager.GetActiveSheet();
              if(doc != null){
                if(doc.ActiveView != null && idxCurrObjLen >= 0){
                  doc.ActiveView.MakeObjectVisible(activeDocInstances[idxCurrObjLen].ID);
                }
              }
            }

            if(res.Result != InputResult.ResultCode.Cancel && iNearest >= 0) objLenSel = activeDocInstances[iNearest];
          }
          catch{ }

          mutePoint.Undo();
        }

        // Transient graphics are cleared after the undo so that no preview stays on screen.
        TG.HideAll();

        // Обработанный результат
        if(objLenSel != null){
          // A zero-length bar cannot set a length, so the user is told and the current object is
          // kept.
          if(KmUtil.Equ(objLenSel.Length, 0)){
            McContext.ShowNotification(Strings.SelObjHasZeroLen);
            return;
          }

          mbar.SetLengthObject(objLenSel);
        }
      }
      catch{ }
      finally{
        if(mbar != null){
          // Objects are refreshed in every case, including cancel and exceptions, to redraw them
          // after the temporary visibility changes.
          mbar.UpdateObjects();
        }
      }
    }
    
    private static EntityGeometry GetObjFrameSubject2PixelSize(McObjectId id, double dPixelSize, Color clr, int dWeight){
      var objExpl = id.GetObjectOfType<McDbEntity>();
      if(objExpl == null) return null;

      var obb = objExpl.BoundingBox;
      // The frame margin is 10 pixels converted to model units at the cursor, so it looks the same
      // at any zoom.
      var rSize = 5 * 2 * dPixelSize;
      var pMin = obb.MinPoint - Vector3d.XAxis * rSize - Vector3d.YAxis * rSize;
      var pMax = obb.MaxPoint + Vector3d.XAxis * rSize + Vector3d.YAxis * rSize;
      var eGeom = new EntityGeometry(Polyline3d.CreateRectangle(pMin, pMax)){Color = clr, Weight = dWeight};
      return eGeom;
    }

    private static void RedrawGeometryForLengthCommand(int idx, Dictionary<int, List<EntityGeometry>> idx2Graphics,
      Dictionary<int, int> idx2Handle, McTransientGraphics tg, Color color, int weight){
      if(!idx2Handle.TryGetValue(idx, out int handler)) return;
      tg.Hide(handler);
      idx2Handle.Remove(idx);

      if(!idx2Graphics.TryGetValue(idx, out var graphObjs)) return;
      foreach(var g in graphObjs){ g.Color = color; g.Weight = weight; }
      handler = tg.Show(graphObjs);
      idx2Handle.Add(idx, handler);
    }

    /// <summary>
    /// Копирует свойства DbEntity из одного объекта (source) в другой (dest)
    /// </summary>
    public static void CopyDbEntity(McDbEntity source, McDbEntity dest){
      if(source == null || dest == null) return;
      dest.Color = source.Color;
      dest.DScale = source.DScale;
      dest.Layer = source.Layer;
      dest.LineType = source.LineType;
      dest.LineTypeName = source.LineTypeName;
      dest.LineTypeScale = source.LineTypeScale;
      dest.LineWeight = source.LineWeight;
      dest.Scale = source.Scale;
    }

    /// <summary>
    /// Пытается получить ИД проекции-хоста из узла проекта подузла подсборки
    /// </summary>
    /// <param name="dbEnt">Узел проекта</param>
    /// <param name="hostViewId">ИД проекции-хоста</param>
    public static bool TryGetProjectHostView(McDbEntity dbEnt, out McObjectId hostViewId){
      hostViewId = McObjectId.Null;
      if(dbEnt == null) return false;
      try{
        var objNode = dbEnt.ProjectNode; if(objNode == null) return false;
        var insNode = objNode.Parent; if(insNode == null) return false;
        // The chain goes object node → insertion → first group "InclKmIns" → its parent assembly →
        // that assembly's first object, which is taken as the host view. Any missing link gives
        // false.
        var groups = insNode.GroupedBy("InclKmIns"); if(groups == null || groups.Count == 0) return false;
        var assemblyNode = groups[0].Parent; if(assemblyNode == null) return false;
        var inclAsmNode = assemblyNode.GetFirstObjectNode(); if(inclAsmNode == null) return false;
        hostViewId = inclAsmNode.GetDBObjectID();
        return true;
      }
      catch{ }
      return false;
    }

    /// <summary>
    /// Получает ассоциируемое с типом объектов Mch-документа хранилище реестра.
    ///</summary>
    public static RegStorage GetCurrentStorage(string subFolder){
      if(string.IsNullOrEmpty(subFolder)) return null;
      return new RegStorage($@"{KmUtil.RegGetModulePath()}\{subFolder}", RegistryHive.CurrentUser);
    }

    /// <summary>
    /// Возвращает точку в середине кривой.
    /// </summary>
    public static Point3d GetCurveMiddlePoint(Curve3d curve){
      var interval = curve.GetInterval();
      double mid = interval.Lower + interval.Length * .5;
      var midPt = curve.EvalPoint(mid);
      return midPt;
    }

    public static hresult SplitCurveByLine(Curve3d curve, Line3d line, out ICollection<EntityGeometry> innerGeom, out ICollection<EntityGeometry> outerGeom,
      Tolerance tol){
      innerGeom = null;
      outerGeom = null;
      if(curve == null) return hresult.e_InvalidArg;
      var obb = curve.OrthoBoundBlock();
      Point3d min = obb.GetMinimumPoint();
      Point3d max = obb.GetMaximumPoint();
      var pt = line.ClosestPointTo(min, tol);
      // For example, with min 3 from the line and a box diagonal of 10, the radius is 14, which
      // exceeds the reach of any point of the curve from pt.
      var r_tmp = line.DistanceTo(min) + min.DistanceTo(max) + 1;
      var sipDiam = new CircArc3d();
      sipDiam.Center = pt;
      sipDiam.Radius = r_tmp;
      sipDiam.SetAxes(Vector3d.ZAxis, Vector3d.XAxis);
      var dir = line.Direction;
      var angle = Math.Atan2(dir.Y, dir.X);
      // The half-circle spans from the line direction through 180 degrees. Its radius of
      // distance-to-line plus box diagonal plus 1 is large enough that the closed half-disc covers
      // everything on one side of the line.
      sipDiam.SetAngles(angle, angle + Math.PI);
      var polyCut = new Polyline3d();
      polyCut.Vertices.AddVertex(sipDiam.StartPoint);
      polyCut.AddGeometry(sipDiam);
      polyCut.SetClosed(true);
      var cutter = new McCutter(new CutterParameters(){
        CreateInside = true,
        CreateOutside = true
      });
      var res = cutter.Cut(new EntityGeometry[]{curve}, polyCut);
      innerGeom = cutter.GetInnerGeometry();
      outerGeom = cutter.GetOuterGeometry();
      return res;
    }

    /// <summary>
    /// Для незамкнутых кривых, открытые концы разворачиваем в дугу и замыкаем полилинию.
    /// </summary>
    public static Polyline3d MakeClosedPolyline(EntityGeometry geom, BoundBlock bb){return MakeClosedPolyline(geom.AsCurve(), bb);}
    /// <summary>
    /// Для незамкнутых кривых, открытые концы разворачиваем в дугу и замыкаем полилинию.
    /// </summary>
    public static Polyline3d MakeClosedPolyline(Curve3d curve, BoundBlock bb){
      if(curve == null) return null;
      var poly = curve as Polyline3d;
      if(poly != null && poly.IsClosed()) return poly;

      var p1 = new Point3d(); curve.HasStartPoint(ref p1);
      var p2 = new Point3d(); curve.HasEndPoint(ref p2);

      // Ends that already meet are only wrapped as a polyline and no arc is added; whether the
      // result is marked closed depends on Polyline3d.
      if(p1.IsEqualTo(p2, KmUtil.Tol)) return new Polyline3d(curve);
      // Получаем объект bound block и сфера рашчитывется на этом буфере.
      var bbCurve = curve.boundBlock();
      // bb is passed in by the caller and merged in place, so the caller's box grows to include
      // the curve.
      bb.MergeWith(bbCurve);
      var sphere = bb.AsSphere();
      // The closing arc lies on the circle around the merged box, so it passes outside the curve.
      // The open ends are joined to it by straight lines and the arc between them closes the
      // outline.
      var arc = new CircArc3d(sphere.Center, Vector3d.ZAxis, sphere.Radius);
      var c1 = arc.ClosestPointTo(p1, KmUtil.Tol);
      var c2 = arc.ClosestPointTo(p2, KmUtil.Tol);
      var line1 = new LineSeg3d(c1, p1);
      var line2 = new LineSeg3d(c2, p2);

      var param1 = arc.ParamOf(c1, KmUtil.Tol);
      var param2 = arc.ParamOf(c2, KmUtil.Tol);

      // The arc is trimmed to run between the points nearest to each end. Segment order after the
      // curve is end → line2 → arc → line1 → start, so the outline is continuous.
      var ival = new Interval(param1, param2, KmUtil.dTol);
      arc.SetInterval(ival);
      var polyCut = new Polyline3d();

      polyCut.Segments.AddCurve(curve);
      polyCut.Segments.AddSegment(line2);
      polyCut.Segments.AddSegment(arc);
      polyCut.Segments.AddSegment(line1);
      polyCut.SetClosed(true);
      return polyCut;
    }

    public static List<EntityGeometry> SegmentsToRfBarsView(IEnumerable<LineSeg3d> lineSegs, double rDiameter, RfBarInstance.ViewType barView, out List<Polyline3d> contoursList){
      var barColor = Constants.Colors.ByObject;
      var barWeight = Constants.LineWeights.ByObject;
      var barLtype = Constants.LineTypes.ByObject;
      contoursList = new List<Polyline3d>();

      List<EntityGeometry> resGeom = new List<EntityGeometry>();

      if(lineSegs == null) return resGeom;
      int iGsMarker = 1;
      var rRadius = rDiameter * 0.5;
      switch(barView){
        case RfBarInstance.ViewType.Fill:{
            EntityGeometry outGeom;
            foreach(var mainSeg in lineSegs){
              var poly = new Polyline3d(mainSeg);
              poly.Vertices.ConstantWidth = rDiameter;
              outGeom = new EntityGeometry(poly){Color = barColor, Weight = barWeight, LineType = barLtype, GSMarker = iGsMarker};
              resGeom.Add(outGeom);
              // Filled and line views emit a single entity per segment but still step the marker
              // by 6, matching the count used by the four-sided contour views. This keeps marker
              // ranges per bar comparable across view types.
              iGsMarker += 6;
            }
            break;
          }
        // Unknown view types fall through to the simple contour view.
        default:
        case RfBarInstance.ViewType.SimpleContour:{
            foreach(var mainSeg in lineSegs){
              var contour = GetLineSegmentContour(mainSeg, rRadius);
              contoursList.Add(contour);
              foreach(var segment in contour.Segments){
                var eSegment = new EntityGeometry(segment){Color = barColor, Weight = barWeight, LineType = barLtype, GSMarker = iGsMarker};
                resGeom.Add(eSegment);
                ++iGsMarker;
              }
            }
            break;
          }
        case RfBarInstance.ViewType.AxisContour:{
            foreach(var mainSeg in lineSegs){
              var contour = GetLineSegmentContour(mainSeg, rRadius);
              contoursList.Add(contour);
              foreach(var segment in contour.Segments){
                var eSegment = new EntityGeometry(segment){Color = barColor, Weight = barWeight, LineType = barLtype, GSMarker = iGsMarker};
                resGeom.Add(eSegment);
                ++iGsMarker;
              }
              // The axis line is drawn in red with its own marker after the contour sides.
              var markerLine = new EntityGeometry(mainSeg){Color = Color.Red, LineType = 6, LineTypeScale = 20, GSMarker = iGsMarker};
              resGeom.Add(markerLine);
              ++iGsMarker;
            }
            break;
          }
        case RfBarInstance.ViewType.Line:
        case RfBarInstance.ViewType.Sketch:{
            foreach(var mainSeg in lineSegs){
              var eSegment = new EntityGeometry(mainSeg){Color = barColor, Weight = barWeight, LineType = barLtype, GSMarker = iGsMarker};
              resGeom.Add(eSegment);
              iGsMarker += 6;
            }
            break;
          }
      }
      return resGeom;
    }

    /// <summary>
    /// Возвращает контур на основе одного сегмента. В сегменте четырех угольнике.
    /// </summary>
    public static Polyline3d GetLineSegmentContour(LineSeg3d lineSeg, double rOffset){
      Vector3d perpVector;
      var normVector = lineSeg.Direction;
      normVector = normVector.GetPerpendicularVector();
      // The offset is applied to both sides, so the rectangle is 2*rOffset wide: with a diameter
      // of 12 the radius is 6 and the contour is 12 wide.
      perpVector = normVector.GetNormal() * rOffset;
      var poly = new Polyline3d{
        Points = {lineSeg.StartPoint - perpVector, lineSeg.EndPoint - perpVector, lineSeg.EndPoint + perpVector, lineSeg.StartPoint + perpVector}
      };
      poly.SetClosed(true);
      return poly;
    }

    /// <summary>Формирует опорную точку по типу выравнивания для обработки отображения арматуры</summary>
    public static Point3d GetAligmentPoint(RfAlignmentMode aligment){
      switch(aligment){
        case RfAlignmentMode.LeftBottom: return new Point3d(-1, -1, 0);
        case RfAlignmentMode.LeftMiddle: return new Point3d(-1, 0, 0);
        case RfAlignmentMode.LeftTop: return new Point3d(-1, 1, 0);
        case RfAlignmentMode.RightBottom: return new Point3d(1, -1, 0);
        case RfAlignmentMode.RightMiddle: return new Point3d(1, 0, 0);
        case RfAlignmentMode.RightTop: return new Point3d(1, 1, 0);
        case RfAlignmentMode.TopMiddle: return new Point3d(0, 1, 0);
        case RfAlignmentMode.BottomMiddle: return new Point3d(0, -1, 0);
        default: return Point3d.Origin;
      }
    }

    /// <summary> Метод открывает паратрическое описание для проектного списка. Если у объекта не указана марка, то параметры у объекта
    ///не будут учитываться и он не будет добавлен в спецификацию.
    /// Если такая марка есть в БД добавляем связанные объекты.
    /// Если марки нет в БД, то добавляем объекта метатипа MetaParametric с указанием типа, занесенного в БД.
    /// Если тип объекта не описан в БД для текущей группы объект не будет добавлен в проект.</summary>
    /// <param name="paramObj">Добавляемый параметрический объект</param>
    /// <param name="hostGroup">Группа, в которую будет добавлен Метаобъект или НСИ. Если не указан для метаобъекта, объект будет добавлен в текущую группу. </param>
    /// <returns>Возвращает True, если объект добавлен в список.</returns>
    public static bool TryAddToRfProject(McParametricObject paramObj, KmGroup hostGroup){
      if(paramObj == null) return false;
      if(!KmMain.IsRfLicensed()) return false;
      try{
        var exMark = paramObj.Public.GetOrDefault("Mark");
        var exDesignation = paramObj.Public.GetOrDefault("Designation");
        // An object with neither mark nor designation is never added to the specification.
        if(exMark.IsUndefined && exDesignation.IsUndefined) return false;
        var itemClass = paramObj.ClassType;
        RfElementType rfElem = null;
        itemClass = RfElementType.CheckTypeIdAlias(itemClass);
        var proj = KmProject.TryGetCurrent();
        if(proj != null)
          rfElem = proj.GetRfElement(itemClass);

        // Если в проекте нет справочника, будет использован типовой справочник проекта
        if(rfElem == null)
          rfElem = RfSpecificationTypes.XmlTypes.GetElementType(itemClass);
        // Если нет маркировочного описания о таком типе, прекращаем обработку
        if(rfElem == null) return false;

        // The project is looked up again here because rfElem may have come from the standard
        // reference data when no project was current.
        if(proj == null) proj = KmProject.GetCurrent();
        if(hostGroup == null)
          hostGroup = proj.GetWorkingGroup(true, proj.CorrectProjType(KmProject.PrjType.RF));
        if(hostGroup == null) return false;

        string itemMark = exMark.IsUndefined ? "" : exMark.AsString;
        var exf_AssemblyType = paramObj.Public.GetOrDefault("MKFasteningType");
        var assemblyType = exf_AssemblyType.IsUndefined ? paramObj.ClassSubType : exf_AssemblyType.AsString;

        RfDbElementData[] elements = null;
        if(!exMark.IsUndefined){
          RfDbProduct.TryUpdateDbElements(assemblyType);
          var product = RfDbProduct.GetProduct(paramObj.ElementID);
          if(product != null)
            elements = product.GetElementsOfMark(itemMark);
        }
        bool includeInCalc = true;
        var includeInAsm = paramObj.Public.GetOrDefault("rfSpecIns");
        if(!includeInAsm.IsUndefined)
          includeInCalc = Util.FGT(includeInAsm.AsNumber, 0);

        // A mark found in the database makes the object an assembly with its own subgroup and
        // elements; otherwise it becomes a single parametric metaobject.
        if(elements != null && elements.Length != 0){
          var asmGroup = FindRfAssemblyGroup(paramObj, hostGroup);
          if(asmGroup == null){ // Группа может быть создана ARX-командой "Загрузить элементы"
            var name = $"{Strings.EmbeddedProduct} {itemMark}";
            var designationAsm = exDesignation.AsString;
            asmGroup = hostGroup.CreateSubGroup("kmconstruction");
            paramObj.DbEntity.ObjectProperties["rfName"] = name;
            asmGroup.SetName(name);
            asmGroup.Position = itemMark;
            asmGroup.Designation = designationAsm;
            var asmType = RfAssemblyTypes.StructElement;
            if(assemblyType == "Embedded")
              asmType = RfAssemblyTypes.Embedded;
            asmGroup.SetRfAssemblyType(asmType);
            asmGroup.ResetCountOverride(); // по умолчанию при создании объект привязывается с учетом кол-ва группы

            // A missing "n" property becomes 0 parts.
            var cnt = (int)paramObj.Public.GetOrDefault("n").AsNumber;
            asmGroup.SetRfPartsCount(cnt);
            asmGroup.ShowAsmPosForObjects = KmGroup.AsmPosForObjects.AllObjects;
          }
          paramObj.DbEntity.ObjectProperties["rfPosition"] = asmGroup.RfAssemblyPos;
          paramObj.DbEntity.ObjectProperties["rfName"] = asmGroup.Name;

          hostGroup.CreateRfObjInsertion(paramObj.DbEntity);
          asmGroup.BindRfEmbeddedObject(paramObj.DbEntity.ProjectNode);
          RfMetaObject.SetIncludeInCalc(paramObj.DbEntity, includeInCalc);
          var containedMO = asmGroup.GetContainedRfMetaObjects(); // Если существующая группа, проверяем, было ли добавлено содержимое ранее.
          // Elements are created only for an empty assembly group, so inserting the same product
          // again does not duplicate its contents.
          if(containedMO.Count == 0){
            foreach(var element in elements){
              var mobj = CreateRfMetaObjectFromElement(element, proj, asmGroup, paramObj);
              if(mobj != null){
                containedMO.Add(mobj);
                mobj.DeletionProhibited = true;
              }
            }
            // При добавлении упорядочиваем объекты по типам и убыванию позиции
            containedMO = containedMO.OrderBy((m => m.SubTypeID)).ThenByDescending((m => m.PartPositionNumber)).ToList();
            // После упорядочивания заменяем номер поцизиии на индекс(в обратном порядке), для начала в диапазоне от 1 до N
            var cnt = containedMO.Count;
            foreach(var mobj in containedMO){
              mobj.SetPartPositionNumber(cnt);
              cnt--;
            }
          }
        }
        else{
          // An object already bound to a metaobject is refused here, but returns true on success
          // paths only.
          if(RfMetaObject.GetBoundMetaObject(paramObj.DbEntity.ProjectNode) != null){ return false; } // Если элемент связан с чем-то другим отказываемся от связывания.
          string subtype = rfElem.DefaultSubtype;
          if(rfElem.GetSubTypeByID(assemblyType, out RfElementType.RfTypeData subTypeData))
            subtype = subTypeData.ID;

          RfMetaParametric mparam = FindOrCreateMetaParametric(paramObj, hostGroup, subtype);
          if(mparam == null) return false;

          hostGroup.CreateRfObjInsertion(paramObj.DbEntity);
          mparam.BindObject(paramObj.DbEntity.ProjectNode);
          RfMetaObject.SetIncludeInCalc(paramObj.DbEntity, includeInCalc);
        }
      }
      catch(Exception ex){
        McContext.DebugOutputMessage(ex);
      }

      // Exceptions are only logged, and true is still returned, so true does not prove the object
      // was added.
      return true;
    }

    /// <summary>
    /// Метод пытается найти в группе вложенную группу с указанными маркой и обозначением.
    ///</summary>
    static KmGroup FindRfAssemblyGroup(McParametricObject paramObj, KmGroup hostGroup){
      if(paramObj == null || hostGroup == null) return null;
      var designationAsm = paramObj.Public.GetOrDefault("Designation").AsString;
      var itemMark = paramObj.Public.GetOrDefault("Mark").AsString;
      var srcGroups = hostGroup.GetSubGroups();
      if(srcGroups == null) return null;
      foreach(var grp in srcGroups)
        if(!grp.RfAssemblyType.Equals(RfAssemblyTypes.None) && grp.Position == itemMark && grp.Designation == designationAsm)
          return grp;
      return null;
    }

    public static RfMetaParametric FindOrCreateMetaParametric(McParametricObject paramObj, KmGroup hostGroup, string sSubType){
      if(paramObj == null || hostGroup == null) return null;

      RfMetaParametric[] mparams = hostGroup.GetContainedRfMetaObjects("", sSubType).OfType<RfMetaParametric>().ToArray();

      var sMark = paramObj.Public.GetOrDefault("Mark").AsString;
      var sDesignation = paramObj.Public.GetOrDefault("Designation").AsString;
      var sParObj_classType = paramObj.ClassType;
      string xmlBaseType = RfElementType.CheckTypeIdAlias(sParObj_classType);
      var sObjName = GetCorrectPartName(paramObj);

      // An existing metaobject is reused only when designation, mark and name all match; otherwise
      // a new one is created.
      mparams = mparams.Where(obj => obj.DBDesignation == sDesignation && obj.DBMark == sMark && obj.DBName == sObjName).ToArray();
      if(mparams.Length != 0) return mparams[0];

      var res = hostGroup.CreateRfMetaObject(4, sSubType, xmlBaseType) as RfMetaParametric;
      if(res == null) return null;
      res.SetCustomBaseTypeId(xmlBaseType);
      res.SetDBName(sObjName);
      res.SetDBDesignation(sDesignation);
      res.SetDBMark(sMark);
      res.SetDBPartMass(GetMassFromParametricObj(paramObj));

      return res;
    }

    //Метод выбирает из свойств все возможные варианты принадлежности имени объекта 
    public static String GetCorrectPartName(McParametricObject paramObj){
      if(paramObj == null) return "";
      var sName = paramObj.Public.GetOrDefault("strPartName").AsString;
      if(string.IsNullOrEmpty(sName)){
        var bbBaseType = RfElementType.CheckTypeIdAlias(paramObj.ClassType);
        var sObjName = paramObj.Public.GetOrDefault("rfName").AsString;
        // For type "Part" the name is rfName alone; for other types the mark is appended after a
        // space.
        if(bbBaseType == "Part")
          sName = sObjName;
        else{
          var sObjMark = paramObj.Public.GetOrDefault("Mark").AsString;
          sName = $"{sObjName} {sObjMark}";
        }
      }
      return sName;
    }

    /// <summary>
    /// Создает объект(МО) внутри одного элемента RfDbElementData 
    /// Для стандартных изделий используется тип PartMR, если в нём найден подтип с именем типа элемента.
    /// В случае ошибки возвращает null.
    /// </summary>
    static RfMetaObject CreateRfMetaObjectFromElement(RfDbElementData element, KmProject proj, KmGroup group, McParametricObject parentObj){
      if(group == null) return null;
      var qty = element.m_rAmount;
      // Bars with an unknown standard are rejected rather than created with wrong data.
      if(element.m_sType == "Арматура"){
        if(!RfBarGost.ContainsGost(element.m_sStandard)){
          McContext.DebugOutputMessage("Incorrect Bar Standard " + element.m_sStandard);
          return null;
        }

        var bar = group.CreateRfMetaObject(1, "PartRod") as RfMetaBar;
        if(bar == null) return null;
        bar.SetStandard(element.m_sStandard);
        bar.SetClass(element.m_sCategory);
        bar.SetDiameter(Util.ToDoubleEx(element.m_sStandardSize));
        bar.SetDBAmount(qty);
        bar.SetCustomLength(Util.ToDoubleEx(element.m_sLength));
        return bar;
      }

      // Для задания типа используем общий список типов стандартных единиц(МР) и заполняем subtype 
      string xmlType = null;
      string subtype = element.m_sType;
      var baseRfElem = proj.GetRfElement("PartMR");
      // The "PartMR" type is used only when it has a subtype named like the element; otherwise the
      // element type name itself becomes the subtype and no base type is set.
      if(baseRfElem != null && baseRfElem.GetSubTypeByName(element.m_sType, out RfElementType.RfTypeData subTypeData)){
        xmlType = baseRfElem.TypeData.ID;
        subtype = subTypeData.ID;
      }
      var mparam = group.CreateRfMetaObject(4, subtype, xmlType) as RfMetaParametric;
      if(mparam == null) return null;
      if(!string.IsNullOrEmpty(xmlType)){
        mparam.SetCustomBaseTypeId(xmlType);
        mparam.SetSubTypeId(subtype);
      }

      mparam.SetDBName(element.m_sDesignation);
      mparam.SetDBDesignation(element.m_sStandard);
      mparam.SetStandard(element.m_sStandard);
      mparam.SetStandardSize(element.m_sStandardSize);
      mparam.SetMaterial(element.m_sMaterial);
      mparam.SetDBAmount(qty);
      mparam.SetDBPartMass(element.m_rItemMass);
      mparam.SetDBMark(element.m_sMark);
      if(double.TryParse(element.m_sLength, out double dLength))
        mparam.SetCustomLength(dLength);
      return mparam;
    }

    /// <summary> Метод пытается найти в параметическом объект значение массы объекта. 
    /// Масса может указываться в свойствах параметического объекта с ключами ("Massa", "massa", "m") 
    /// возвращает -1, если параметр с массой есть, но пользователь указал "-"
    /// возвращает 0, если пользователь указал 0
    /// возвращает число значению, если в параметрах задана верная масса</summary>
    public static double GetMassFromParametricObj(McParametricObject paramObj){
      var exMass = GetMassProperty(paramObj);
      if(exMass == null) return 0;
      // A "-" mass means no mass given and is reported as -1 so callers can tell it from 0.
      if(exMass.AsString == "-") return -1;
      return exMass.AsNumber;
    }

    ///<summary> Возвращает значение свойств массы первой удачной попытки, null если параметр не найден</summary>
    private static ExValue GetMassProperty(McParametricObject paramObj){
      // Keys are tried in order "Massa", "massa", "m"; the first defined one wins even if another
      // also exists.
      var exMass = paramObj.Public.GetOrDefault("Massa");

      if(!exMass.IsUndefined) return exMass;
      exMass = paramObj.Public.GetOrDefault("massa");

      if(!exMass.IsUndefined) return exMass;
      exMass = paramObj.Public.GetOrDefault("m");

      if(!exMass.IsUndefined) return exMass;
      return null;
    }

    /// <summary>
    /// Обрезает все геом объекты по рамкам contours. Объекты обрезаются снаружи контура.
    /// Происходит сопоставление обрезанных rоберток и старых, при этом свойства объекта сохраняются 
    ///<para>Следует учесть, что EntField будет равен первоначальному.</para>
    ///</summary>
    public static List<EntityGeometry> SimpleLinesCut(ICollection<EntityGeometry> lineGeoms, ICollection<Polyline3d> cutContours){
      var res = new List<EntityGeometry>();
      if(cutContours == null) return res;
      if(lineGeoms == null) return res;
      var cutBlocks = cutContours.Select((pl => BoundBlock.Merge(pl.Points.ToArray(), true))).ToArray();

      foreach(var lGeom in lineGeoms){
        EntityGeometry[] cutGeom;
        if(SimpleLineCut(lGeom, cutBlocks, out cutGeom))
          res.AddRange(cutGeom);
        else
          res.Add(lGeom);
      }

      return res;
    }

    ///<summary>Обрезает сегмент линии через. Метод использует факт существование в сегменте 2-х точек. Значения преобразуются в проекцию точек на линию.
    ///В случае, если сегмент будет разорван на две части, resGeoms будут содержать два объекта. Иначе resGeoms будет содержать один объект.
    ///Если ни один блок не пересекает объект, возвращается false</summary>
    public static bool SimpleLineCut(EntityGeometry lineGeom, ICollection<BoundBlock> cutBlocks, out EntityGeometry[] resGeoms){
      resGeoms = null;
      if(cutBlocks == null) return false;
      var mainSeg = lineGeom.LineSeg;
      if(mainSeg == null) return false;
      var tol = KmUtil.Tol;
      var olObb = lineGeom.OrthoBndBlock;
      var initPoints = new List<Point3d>(2 + cutBlocks.Count * 2);
      var endPoint = mainSeg.StartPoint;
      initPoints.Add(endPoint);
      initPoints.Add(mainSeg.EndPoint);

      foreach(var bBlock in cutBlocks){
        if(olObb.IsDisjoint_XOY(bBlock, tol.EqualPoint)) continue;
        var minMaxPt = bBlock.GetMinMaxPoints();
        // Минимальная базовая точка для определения ближайшей границы
        var ptMin = mainSeg.ClosestPointTo(minMaxPt[0], tol);
        // Вычисляем максимальный или второй пересекаемый точку по границе пересечения. 
        var ptMax = mainSeg.ClosestPointTo(minMaxPt[1], tol);
        initPoints.Add(ptMin);
        initPoints.Add(ptMax);
      }
      // Only the two segment ends are present, so no block touched the segment in XOY and the
      // caller keeps the original geometry.
      if(initPoints.Count == 2)//нечего обрабатывать
        return false;
      // Points are ordered by squared distance from the segment start, which is valid only because
      // every point was projected onto the segment; ptMin may lie past ptMax, and the sort puts
      // them back in order along the line.
      var orderedPoints = initPoints.OrderBy(pt => (pt - endPoint).LengthSqrd).ToArray();
      var segments = new List<LineSeg3d>(cutBlocks.Count + 2);
      for(int i = 1; i < orderedPoints.Length; i++){
        var startPt = orderedPoints[i - 1];
        var endPt = orderedPoints[i];
        var delta = endPt - startPt;
        // Coincident points give zero-length pieces, for example when a block boundary falls
        // exactly on a segment end; they are skipped rather than emitted.
        if(Util.FEQ(delta.LengthSqrd, 0)) continue; // исключаем точки, уже присутствующие в списке (небольшие сегменты)
        var midPt = startPt + delta * 0.5;
        // Сегмент ф границе bBlock не считается
        if(cutBlocks.Any(bb => bb.Contains(midPt))) continue;
        var newSeg = new LineSeg3d(startPt, endPt);
        segments.Add(newSeg);
      }

      resGeoms = new EntityGeometry[segments.Count];
      for(int i = 0; i < segments.Count; i++){
        // Each piece is cloned from the source so colour, weight and other properties carry over;
        // only the geometry is replaced.
        var outGeom = (EntityGeometry)lineGeom.Clone();
        outGeom.Set(segments[i]);
        resGeoms[i] = outGeom;
      }
      return true;
    }

    /// <summary>
    /// Добавляет список рфбаров. Отсортиванных по гост, диаметрам и длинам, создает метаобъекты для них.
    /// При добавлении последствия не учитываются, т.е. например при добавлении нескольких объектов с одинаковыми характеристиками
    /// просто создает несколько объектов
    /// </summary>
    /// <param name="barCollection">Коллекция рфбаров, подлежащие вставке в проект</param>
    /// <param name="hostGroup">Группа, в которую будет добавлен Метаобъект, не инициализирует группу. Если группа не указана, объекты не будут добавлены в проект.</param>
    /// <param name="doc">Документ, в который должны будут добавляться объекты. Если добавляемые объекты отсутствуют в групповом документе,
    /// если не указаны, объекты не вставятся.</param>
    public static List<RfMetaBar> AddRfBarsToProject(ICollection<RfBarInstance> barCollection, McDocument doc,
      KmGroup hostGroup){
      var res = new List<RfMetaBar>();
      if(hostGroup == null || barCollection == null || barCollection.Count == 0) return res;
      foreach(var bar in barCollection){
        var entity = bar.DbEntity;
        // Entities not yet in a document are added to doc; without doc they are skipped for
        // insertion but still take part in grouping below.
        if(entity.DocumentID.IsNull){
          if(doc == null) continue;
          doc.AddObject(entity);
        }
        hostGroup.CreateRfObjInsertion(entity);
      }

      // Сортируем объекты по параметрам, группируем их, чтобы не добавлять каждый в отдельный объект
      // Несколько объетов с одинаковыми параметрами, будет создано как столько же метаобъектов.
      var paramSortObjs = new Dictionary<RfBarInstance, List<RfBarInstance>>();
      foreach(var bar in barCollection){
        // Bars are grouped by the first earlier bar with an equal standard. That bar gets the
        // metaobject, and the others in its group are bound to it, so only one metaobject is made
        // per group.
        var foundKey = paramSortObjs.Keys.FirstOrDefault((key => key.IsEqualByStandard(bar)));
        if(foundKey == null)
          paramSortObjs.Add(bar, new List<RfBarInstance>());
        else
          paramSortObjs[foundKey].Add(bar);
      }
      // Завершаем параметрическое описание
      foreach(var obj in paramSortObjs){
        obj.Key.CreateMetaBarAndBindObject(hostGroup, obj.Key.GetSubTypeId());
        var mbar = obj.Key.RfMetaObj;
        if(mbar == null) continue;
        res.Add(mbar);
        foreach(var sortObj in obj.Value){
          mbar.BindObject(sortObj.DbEntity.ProjectNode);
        }
      }

      return res;
    }

    /// <summary>
    /// Метод разделяет строку на коэффициент перемножения  и была ли буквенная часть. Модификация сделана как общая для 
    /// приведения диаметра стержня к числу.
    /// </summary>
    /// <param name="value">Проверяемое и искомое значение</param>
    /// <param name="rFactor">Найденное приведение</param>
    /// <param name="bUseDiam">Использовать коэффициент приведения диаметра</param>
    public static bool TryParseDiameterFactor(string value, out double rFactor, out bool bUseDiam){
      rFactor = 0;
      bUseDiam = false;
      if(string.IsNullOrEmpty(value)) return false;

      // A plain number gives the factor directly. A trailing d or D means the value is multiplied
      // by the bar diameter, for example "1.5d" gives factor 1.5 and bUseDiam true.
      if(Util.ToDoubleEx(value, out rFactor)){
        bUseDiam = false;
      }
      else{
        if(!value.EndsWith("d") && !value.EndsWith("D")) return false;
        value = value.Remove(value.Length - 1);
        if(!Util.ToDoubleEx(value, out rFactor)) return false;
        bUseDiam = true;
      }
      return true;
    }

    /// <summary>
    /// Метод разделяет строку на коэффициент перемножения и буквенную часть. Конвертирует число в строку и добавляет d в конец строки при необходимости
    /// </summary>
    /// <param name="value">Ссылка на строку, которая будет проверяться, в случае успешного вычленения значения,вместо него инициализируется
    /// рациональное представление, если значение необходимо умножить на диаметр добавляется буква d</param>
    /// <param name="rFactor">Рассчетное число</param>
    public static bool TryParseDiameterFactor(ref string value, out double rFactor){
      if(!TryParseDiameterFactor(value, out rFactor, out bool bUseDiam)) return false;
      value = rFactor.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
      if(bUseDiam)
        value += "d";
      return true;
    }

    /// <summary>
    /// Метод проецирует точки исходных сегментов на ось распределения графический блоков. Результат проецирования возвращается как
    /// полные позиции точек. При необходимости их можно отмасштабировать.
    /// Если коллекция сегментов пуста - возвращается пустая коллекция
    /// </summary>
    /// <param name="axisSegms">Проецируемые объекты</param>
    /// <param name="vDistrDir">Ось распределения, на которую проецируются объекты</param>
    public static List<Point3d> GetDotProjections(ICollection<LineSeg3d> axisSegms, Vector3d vDistrDir){
      List<Point3d> resGeom = new List<Point3d>();
      if(axisSegms == null || axisSegms.Count == 0) return resGeom;

      foreach(var segm in axisSegms){
        var vProj = segm.StartPoint - Point3d.Origin;
        // Only the start point of each segment is projected, so segments become points along the
        // axis through the origin. vDistrDir should be a unit vector or the positions get scaled.
        var rProj = vProj.DotProduct(vDistrDir);
        var vOut = Point3d.Origin + vDistrDir * rProj;
        resGeom.Add(vOut);
      }

      return resGeom;
    }

    public static List<EntityGeometry> GetDotProjections(ICollection<LineSeg3d> axisSegms, double rRadius, Vector3d vDistrDir, RfBarInstance.ViewType viewType,
      out List<Polyline3d> contours){
      List<EntityGeometry> resGeom = new List<EntityGeometry>();

      if(axisSegms == null || axisSegms.Count == 0){
        contours = null;
        return resGeom;
      }
      var dotProjections = GetDotProjections(axisSegms, vDistrDir);
      var barColor = Constants.Colors.ByObject;
      var barWeight = Constants.LineWeights.ByObject;
      var barLtype = Constants.LineTypes.ByObject;
      contours = new List<Polyline3d>();
      int markNo = 1;
      foreach(var pt in dotProjections){
        var contCirc = new CircArc3d(pt, Vector3d.ZAxis, rRadius);
        resGeom.Add(new EntityGeometry(contCirc){Color = barColor, Weight = barWeight, LineType = barLtype, GSMarker = markNo});
        contours.Add(new Polyline3d(contCirc));
        markNo++;
        // In the fill view a hatch is added for each circle; the hatch gets no GSMarker.
        if(viewType == RfBarInstance.ViewType.Fill){
          var hch = new Hatch();
          hch.Contours = new List<Polyline3d>(){new Polyline3d(contCirc)};
          resGeom.Add(new EntityGeometry(hch){Color = barColor, Weight = barWeight, LineType = barLtype});
        }
      }
      return resGeom;
    }

    public static List<EntityGeometry> GetSideProjections(ICollection<LineSeg3d> axisSegms, double rRadius, Vector3d vDistrDir, RfBarInstance.ViewType viewType,
      out List<Polyline3d> contours){
      if(axisSegms == null || axisSegms.Count == 0){
        contours = null;
        return new List<EntityGeometry>();
      }
      // Segments are sorted along the distribution direction; the first one sets the reference
      // direction used to project every segment.
      List<LineSeg3d> segsSorted = axisSegms.OrderBy((ls => vDistrDir.DotProduct(ls.StartPoint.GetAsVector()))).ToList();
      var refSeg = segsSorted[0];
      var refVect = (refSeg.StartPoint - refSeg.EndPoint).GetNormal();
      var allIvals = new List<Interval>();

      //Сливаем все интервалы в один неразрывный
      foreach(var seg in segsSorted){
        var p1Dist = refVect.DotProduct(seg.StartPoint.GetAsVector());
        var p2Dist = refVect.DotProduct(seg.EndPoint.GetAsVector());
        var allIvalsArr = allIvals.ToArray();
        // Interval takes its bounds as (p2Dist, p1Dist) because refVect points from start to end;
        // it may still order them itself.
        var segIval = new Interval(p2Dist, p1Dist, KmUtil.dTol);

        foreach(var allIval in allIvalsArr){
          if(allIval.IsDisjoint(segIval)) continue;
          bool includeBord = false;
          bool includeLow = false;
          includeBord = Util.FLE(allIval.Upper, segIval.Upper);
          includeLow = Util.FGE(allIval.Lower, segIval.Lower);
          // The existing interval lies completely inside the new one, so it is dropped and the new
          // interval covers it.
          if(includeBord && includeLow) // сегмент включен полностью
            allIvals.Remove(allIval);
          else{ // сегмент включен частично, "обрезаем"
            // With a partial overlap the existing interval is trimmed back to the edge of the new
            // one, so ranges never overlap and a shared stretch is drawn once.
            if(includeBord)
              allIval.Upper = segIval.Lower;
            if(includeLow)
              allIval.Lower = segIval.Upper;
          }
        }
        allIvals.Add(segIval);
      }
      // Trimming can collapse an interval to zero length; such intervals would produce degenerate
      // segments, so they are removed.
      allIvals.RemoveAll(ival => Util.FEQ(ival.Upper, ival.Lower));
      var resSegs = new List<LineSeg3d>();
      foreach(var ival in allIvals){
        // Results are rebuilt along refVect from the origin, so the merged segments lie on a line
        // through the origin and not at the original positions of the bars.
        var newSeg = new LineSeg3d(Point3d.Origin + refVect * ival.Upper, Point3d.Origin + refVect * ival.Lower);
        resSegs.Add(newSeg);
      }

      // The radius is doubled because SegmentsToRfBarsView takes a diameter.
      return SegmentsToRfBarsView(resSegs, rRadius * 2, viewType, out contours);
    }

    /// <summary>
    /// Возвращает 1 если значение является неотрицательным, и возвращает отрицательное значение, если оно отрицательное.
    /// При указании переменного типа 0 возвращает 1.
    /// </summary>
    /// <param name="value">Число двойной точности, знак которого требуется определить.</param>
    public static double SignD(double value){ return Util.FLT(value, 0) ? -1 : 1; }

    ///<summary>Получает параметр MC и обрабатывает исключение. В исключение попадует значение может попасть только, когда 
    ///возникает ошибка при интеграции с внешними приложениями и\или параметр не был задпн</summary>
    public static int GetPMInt32ParamOrDefault(int idParam, int defValue){
      try{return McParamManager.GetInt32Param(idParam);}
      catch(Exception ex){McContext.DebugOutputMessage(ex);}
      return defValue;
    }

    ///<summary>Получает параметр MC и обрабатывает исключение. В исключение попадует значение может попасть только, когда 
    ///возникает ошибка при интеграции с внешними приложениями и\или параметр не был задпн</summary>
    public static bool GetPMBoolParamOrDefault(int idParam, bool defValue){
      try{return McParamManager.GetBoolParam(idParam);}
      catch(Exception ex){McContext.DebugOutputMessage(ex);}
      return defValue;
    }

    ///<summary>Получает параметр MC и обрабатывает исключение. В исключение попадует значение может попасть только, когда 
    ///возникает ошибка при интеграции с внешними приложениями и\или параметр не был задпн</summary>
    public static long GetPMInt64ParamOrDefault(int idParam, long defValue){
      try{return McParamManager.GetInt64Param(idParam);}
      catch(Exception ex){McContext.DebugOutputMessage(ex);}
      return defValue;
    }

    ///<summary>Получает параметр MC и обрабатывает исключение. В исключение попадует значение может попасть только, когда 
    ///возникает ошибка при интеграции с внешними приложениями и\или параметр не был задпн</summary>
    public static string GetPMStringParamOrDefault(int idParam, string defValue){
      try{return McParamManager.GetStringParam(idParam);}
      catch(Exception ex){McContext.DebugOutputMessage(ex);}
      return defValue;
    }

    ///<summary>Получает параметр MC и обрабатывает исключение. В исключение попадует значение может попасть только, когда 
    ///возникает ошибка при интеграции с внешними приложениями и\или параметр не был задпн</summary>
    public static double GetPMDoubleParamOrDefault(int idParam, double defValue){
      try{return McParamManager.GetDoubleParam(idParam);}
      catch(Exception ex){McContext.DebugOutputMessage(ex);}
      return defValue;
    }

    ///<summary>Получает параметр MC и обрабатывает исключение. В исключение попадует значение может попасть только, когда 
    ///возникает ошибка при интеграции с внешними приложениями и\или параметр не был задпн</summary>
    public static Color GetPMColorParamOrDefault(int idParam, Color defValue){
      try{
        var paramVal = McParamManager.GetInt32Param(idParam);
        // The parameter is read as a 32-bit integer and converted to a colour using the current
        // culture.
        return (Color)new Pelvira.ComponentModel.ColorConverter().ConvertFrom(null, McContext.GetCulture(), paramVal);
      }
      catch(Exception ex){McContext.DebugOutputMessage(ex);}
      return defValue;
    }

    /// <summary>
    /// Из отсортированых в порядке подключения объектов, с тренировкой, чтобы он также был отсортированным 
    /// в случае отсуствия подключения, метод формирует одну полилинию.
    /// </summary>
    /// <param name="curves">Коллекция кривых, для объединения</param>
    /// <returns>Созданная полилиния. Может вернуть null или пустую кривую, в случае пустой коллекции</returns>
    public static Polyline3d ConnectToSinglePolyline(List<Curve3d> curves){
      if(curves == null || curves.Count == 0) return null;
      var finalPoly = new Polyline3d(curves[0]);
      // The list passed in is consumed: the first curve and every joined curve are removed, so
      // whatever remains could not be connected.
      curves.RemoveAt(0);
      while(curves.Count > 0){
        bool hasUpdate = false;
        var removeList = curves.ToArray();
        foreach(var curve in removeList){
          if(curve == null) continue;
          var added = finalPoly.AddGeometry(curve);
          if(added){
            curves.Remove(curve);
            hasUpdate = true;
          }
        }
        // The loop stops when a full pass joins nothing, which prevents an endless loop on
        // disconnected curves.
        if(!hasUpdate) break;
      }
      return finalPoly;
    }

    /// <summary>
    /// Метод возвращает матрицу линейного размера в плоскости.
    /// </summary>
    public static Matrix3d GetLinearDimTfm(McLinearDimension lineDim){
      var pt0 = lineDim.GetPosition(0);
      var v = lineDim.GetPosition(1) - pt0;
      var p = pt0 + v * 0.5;
      var normV = v.GetNormal();
      var perpV = normV.GetPerpendicularVector();
      // The frame sits at the midpoint between the two dimension points, with X along them and Z
      // fixed to world Z.
      return Matrix3d.SetCoordinateSystem(p, normV, perpV, Vector3d.ZAxis);
    }

    /// <summary>Метод проверяет, есть ли необходимая папка в бд</summary>
    /// <param name="bShowMessage">Показывать ли сообщение</param>
    public static bool CheckFolderInDB(string strPath, bool bShowMessage){
      const int nanocadPlatformId = 16384;
      var bHaveInDB = true;
      using(var connection = new Connection()){
        if(connection.GetRoot(strPath) == null)
          bHaveInDB = false;
      }
      if(!bHaveInDB){
        if(bShowMessage){
          string caption = Resources.Strings.RfAppName;
          // On the nanoCAD platform a different caption is shown for the message.
          if((int)McContext.PlatformID == nanocadPlatformId) caption = Resources.Strings.RfAppNameNano;//Была домолвка в интерфейсе для отображение нано пользователей
          MessageBox.Show(Resources.Strings.NoRequiredDataInDB, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Обрезает линии по полилиниям
    /// </summary>
    public static List<LineSeg3d> CutLineSegments(ICollection<LineSeg3d> segms, ICollection<Polyline3d> contours, bool bInside){
      var initialGeom = CutGeometry(segms.Select(seg => new EntityGeometry(seg)).ToArray(), contours, bInside);
      var resSegs = new List<LineSeg3d>();
      foreach(var eGeom in initialGeom){
        var lSeg = eGeom.LineSeg;
        if(lSeg != null)
          resSegs.Add(lSeg);
      }
      return resSegs;
    }

    /// <summary>
    /// Обрезает полилиний по полилиниям
    /// </summary>
    public static List<Polyline3d> CutPolylineSegments(ICollection<Polyline3d> segms, ICollection<Polyline3d> contours, bool bInside){
      var initialGeom = CutGeometry(segms.Select(seg => new EntityGeometry(seg)).ToArray(), contours, bInside);
      var resSegs = new List<Polyline3d>();
      foreach(var eGeom in initialGeom){
        var lSeg = eGeom.Polyline;
        if(lSeg != null)
          resSegs.Add(lSeg);
      }
      return resSegs;
    }

    /// <summary>
    /// Обрезает EntityGeom по полилиниям
    /// </summary>
    public static ICollection<EntityGeometry> CutGeometry(ICollection<EntityGeometry> items, ICollection<Polyline3d> contours, bool bInside){
      // Алгоритм обработки границ области
      var headCutter = new McHoledAreaCutter();
      ICollection<LocationLoops> hattingContours = new List<LocationLoops>();
      foreach(var cont in contours){
        // Contours are combined by Xor, so a contour lying inside another becomes a hole: geometry
        // inside both counts as outside the resulting area.
        hattingContours = headCutter.Xor(hattingContours, cont);
      }
      var propCutter = new CutterParameters();
      propCutter.CreateOutside = !bInside;
      propCutter.CreateInside = bInside;
      ICollection<EntityGeometry> inGeom = null;
      ICollection<EntityGeometry> outGeom = null;
      // The cutter writes the outer result into the first ref argument and the inner one into the
      // second; only the side selected by bInside is requested, so the other collection may stay
      // null.
      headCutter.Cut(items, hattingContours, ref outGeom, ref inGeom, propCutter);
      return bInside ? inGeom : outGeom;
    }
  }
}
