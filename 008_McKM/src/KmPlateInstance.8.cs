/*
 * Lets a user build and edit a plate's contour interactively: the user picks an existing curve as
 * a primitive, offsets the contour from it with the mouse, and can split a closed contour at a
 * chosen point so it becomes open. A picked curve is moved into the plate's local coordinates with
 * the inverse of the ECS, wrapped in a Polyline3d and handed to _SetLoops_xy. The mouse-move
 * handlers then rebuild the loops from shared fields: m_primitivePoly, m_polyExternalContour_xy,
 * m_splitPoint, m_curvedType and m_commandID. m_primitivePoly must be assigned before
 * OnAlignForPrimitive is attached as a handler, and the external contour must exist before
 * OnSetPointSplit or OpenCurvedPlate run. Placement, initial editing and re-deriving the local
 * transform from the contour are also handled here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Symbols;
using McKM.Resources;

namespace McKM
{
  public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IAreaObject, IKmGenericObjInst,
                       IKmObjectWithSolidBody, IMcParameterRedefinitions, IKmPlate
  {
    /// <summary>
    /// Runs the whole "build from existing curve" dialog: pick a curve, choose an offset or
    /// alignment, pick a break point if the curve is closed, then optionally erase the source
    /// entity. It returns E_Fail on any cancelled prompt or failed split, and S_Ok only after a
    /// final TryModify(true) succeeds.
    /// </summary>
    private hresult OnPolylineSelectCommand(InputJig jig)
    {
      jig.MouseMove = null;
      jig.SetCommands(string.Empty);;
      McDbEntity selectedEntity = null;
      Curve3d curvePoly = null;
      bool boolSelected = false;
      // A Normal pick that is not a curve geometry leaves boolSelected false, so the prompt
      // repeats; only a cancelled or non-Normal result ends the loop.
      while (!boolSelected)
      {
        var inputResult = jig.SelectObject(Strings.SpecifyContour);
        if (inputResult.Result != InputResult.ResultCode.Normal)
        {
          return hresult.E_Fail;
        }

        curvePoly = GetCurveFromInputResult(inputResult, out selectedEntity);
        if (curvePoly != null && selectedEntity != null)
        {
          // The transform is first set to a pure translation to the curve start, so the GetECS
          // call below moves the curve into coordinates relative to that point.
          _InitTfmByPoint(curvePoly.StartPoint);
          boolSelected = true;
        }
      }

      Matrix3d tfmGlobal;
      GetECS(out tfmGlobal);
      curvePoly.TransformBy(tfmGlobal.Inverse());

      Polyline3d poly = new Polyline3d(curvePoly);
      // A curve whose first and last points coincide but is not flagged closed is treated as
      // closed, so it gets the closed-primitive options and the break-point step.
      if (poly.Points.FirstPoint.Equals(poly.Points.LastPoint) && !poly.ClosedLogically)
      {
        poly.SetClosed(true);
      }
      if (poly.ClosedLogically)
      {
        m_curvedType = CurvedType.PrimitiveClosed;
      }
      else
      {
        m_curvedType = CurvedType.PrimitiveOpen;
      }

      var loop = new LocationLoops(poly);
      _SetLoops_xy(loop, false, m_contourType);
      DbEntity.Update();
      if (m_curvedType == CurvedType.PrimitiveClosed)
      {
        //Создаем командный буфер для закрытого примитива         
        jig.BuildCommand(-1, -1).Add(4, McKM.Resources.Strings.OnCenter, "C").Add(5, McKM.Resources.Strings.AlongInternalEdge, "I").Add(6, McKM.Resources.Strings.AlongExternalEdge, "E").Complete();

      }

      jig.OnCommand = OnCommand;
      jig.MouseMove = OnAlignForPrimitive;
      // Must be set before GetPoint starts firing OnAlignForPrimitive, which clones this field on
      // every mouse move.
      m_primitivePoly = poly;

      var result = jig.GetPoint(Strings.SelectOffsetOfPrimitive);
      if (result.Result != InputResult.ResultCode.Normal && result.Result != InputResult.ResultCode.Option)
      {
        return hresult.E_Fail;
      }
      // The alignment options were registered with IDs 4 to 6, so a value above 3 means one of
      // them was picked rather than a point, and the entity is redrawn.
      if (m_commandID > 3)
      {
        DbEntity.Update();
      }
      jig.MouseMove = OnSetPointSplit;
      jig.SetCommands(string.Empty);
      if (m_curvedType == CurvedType.PrimitiveClosed)
      {
        // Set before the prompt so that it applies while the break-point cursor preview is active.
        m_commandID = 4;
        result = jig.GetPoint(Strings.SelectBreakPoint);
        if (result.Result == InputResult.ResultCode.Normal)
        {
          m_curvedType = CurvedType.PrimitiveClosed;
          Point3d point = result.Point.TransformBy(tfmGlobal.Inverse());
          Point3d splitPoint = m_polyExternalContour_xy.ClosestPointTo(point, KmUtil.Tol);
          Curve3d poly1 = new Polyline3d(m_polyExternalContour_xy);
          double param = poly1.ParamOf(splitPoint, KmUtil.Tol);
          // The contour is rebuilt as the end piece followed by the begin piece, so the new closed
          // polyline starts at the split point. OpenCurvedPlate then opens it exactly there.
          poly1.GetSplitCurves(param, out Curve3d curveBegin, out Curve3d curveEnd);

          Polyline3d polyline = new Polyline3d();
          bool status = true;
          if (curveEnd != null)
          {
            status &= polyline.AddGeometry(curveEnd);
          }
          if (curveBegin != null)
          {
            status &= polyline.AddGeometry(curveBegin);
          }

          if (!status)
          {
            return hresult.E_Fail;
          }

          polyline.SetClosed(true);
          _SetLoops_xy(new LocationLoops(polyline), false, m_contourType);
          m_splitPoint = splitPoint;
          OpenCurvedPlate();
        }
        else
        {
          return hresult.E_Fail;
        }

      }
      // Resets the command state before the Yes/No prompt, where 1 means erase the picked source
      // entity.
      m_commandID = -1;
      jig.BuildCommand(2, -1).Add(1, Strings.Yes, "Y").Add(2, Strings.No, "N")
      .Complete();
      jig.GetTextInput(Strings.Rf_RemoveSourceObject);
      if (jig.GetCommand().CommandID == 1)
      {
        selectedEntity.Erase();
      }
      if (!TryModify(true))
      {
        return hresult.E_Fail;
      }
      return hresult.S_Ok;
    }

    /// <summary>
    /// Builds a square centred at centerPntLcl with half-side dScale*dSize, so the full side is
    /// twice that. For example, dSize 2 without pixel sizing gives a 4 by 4 square. v2 is Z×v1,
    /// which points along -X, so the four corners go around the centre in order. When bIsPixelSize
    /// is set, dSize is scaled by the pixel size at the point. bIsSolid returns a SOLID hatch
    /// filled with the colour; otherwise it returns the outline.
    /// </summary>
    public static EntityGeometry SquareGeom(Point3d centerPntLcl, double dSize, Matrix3d tfm, Color color,
                                        bool bIsSolid, bool bIsPixelSize)
    {
      EntityGeometry _geom = new EntityGeometry();
      double dScale = 1;
      if (bIsPixelSize)
      {
        dScale = KmUtil.getPixelSizeAtPoint(McObjectId.Null, centerPntLcl);
      }
      var v1 = Vector3d.YAxis * (dScale * dSize);
      var v2 = Vector3d.ZAxis.CrossProduct(v1);
      
      Polyline3d _poly = new Polyline3d();
      _poly.Vertices.AddVertex(centerPntLcl - v1 - v2);
      _poly.Vertices.AddVertex(centerPntLcl + v1 - v2);
      _poly.Vertices.AddVertex(centerPntLcl + v1 + v2);
      _poly.Vertices.AddVertex(centerPntLcl - v1 + v2);

      _poly.SetClosed(true);
      if (bIsSolid)
      {
        List<Polyline3d> _boundaries = new List<Polyline3d>();
        _boundaries.Add(_poly);
        Hatch hatch = new Hatch(_boundaries, "SOLID", 0.0, 0.0, false, HatchStyle.Normal, PatternType.Predefined, 1.0);
        hatch.BackgroundColor = color;
        _geom = hatch;
      }
      else
      {
        _geom = _poly;
      }
      _geom.Color = color;
      return _geom;
    }

    /// <summary>
    /// Mouse-move preview for the break point. It moves the cursor into local coordinates, snaps it
    /// to the nearest point on the external contour, stores that point in m_splitPoint and redraws.
    /// TryModify(false) comes before the field write.
    /// </summary>
    private void OnSetPointSplit(object _em, InputEventArgs args)
    {
      Matrix3d tfmGlobal;
      GetECS(out tfmGlobal);
      var poly = (m_polyExternalContour_xy.Clone() as Polyline3d);
      Point3d point = args.Point.TransformBy(tfmGlobal.Inverse());
      TryModify(false);
      m_splitPoint = poly.ClosestPointTo(point, KmUtil.Tol);       
      DbEntity.Update();
    }

    /// <summary>
    /// Mouse-move handler that offsets the contour from m_primitivePoly to follow the cursor. The
    /// offset size is the distance from the cursor to its closest point on the primitive.
    /// </summary>
    private void OnAlignForPrimitive(object _em, InputEventArgs args)
    {
      var tPoly = (m_primitivePoly.Clone() as Polyline3d);
      Matrix3d ecs;
      GetECS(out ecs);
      Point3d point = args.Point.TransformBy(ecs.Inverse());

      var projection = tPoly.ClosestPointTo(point, KmUtil.Tol);
      double dOffset = projection.DistanceTo(point);
      // Signs the offset for a closed primitive: positive when outside a clockwise loop, negative
      // when inside it, and the reverse for a counter-clockwise loop. This makes the offset side
      // follow the cursor whatever the winding.
      if (tPoly.IsClosed())
      {
        bool isClockWise = tPoly.IsClockWise(KmUtil.Tol);
        if (tPoly.IsIn(point, KmUtil.Tol))
        {
          dOffset = -dOffset;
        }
        if (!isClockWise)
        {
          dOffset = -dOffset;
        }
      }
      else
      {
        // An open primitive is not offset; the whole entity is displaced by the cursor's local
        // position vector and the handler returns early.
        var tfmMove = Matrix3d.Displacement(point.GetAsVector());

        DbEntity.Transform(tfmMove);
        DbEntity.Update();
        return;
      }
      var offsetPoly = OffsetPolyline(tPoly, dOffset);

      var _poly = CorrectForPrimitive(offsetPoly);
      // An empty offset result leaves the previous loops in place instead of setting an empty
      // contour.
      if(_poly.Segments.Count > 0)
      {
        var loop = new LocationLoops(_poly);
        _SetLoops_xy(loop, false, m_contourType);
        DbEntity.Update();
      }
    }

    /// <summary>
    /// Decides between the primitive itself, a half-thickness offset of it, or the free offset,
    /// based on how far the offset start lies from the primitive start. The snap radius is 1, or
    /// half the thickness when the thickness is 1 or less. With thickness 10: a distance of 0.5
    /// returns the primitive, 4 returns the primitive offset by ±5, and 12 returns the free offset
    /// unchanged.
    /// </summary>
    private Polyline3d CorrectForPrimitive(Polyline3d poly)
    {
      //Корректировка при некорректных данных. Применяется при статическом и динамическом вводе параметров для примитива.
      Polyline3d newPoly = new Polyline3d();
      var primitive = new Polyline3d(m_primitivePoly);

      var p1 = (poly.Clone() as Polyline3d).Points.FirstPoint;
      var p2 = primitive.Points.FirstPoint;
      double dist = p1.DistanceTo(p2);

      double dMaxDist = 1;
      if( Util.FLE(m_rThickness, dMaxDist, KmUtil.dTol))
      {
        dMaxDist = m_rThickness / 2;
      }

      if(Util.FLE(dist,dMaxDist, KmUtil.dTol))
      {
        newPoly = primitive;
      }
      else if(Util.FGT(dist,m_rThickness, KmUtil.dTol))
      {
        return poly;
      }
      else
      {
        Vector3d dir = p2 - p1;
        double offset = m_rThickness / 2;
        // The side of the half-thickness offset is chosen only by the sign of the X component from
        // the offset start to the primitive start.
        if(dir.X < 0)
        {
          offset = -m_rThickness / 2;
        }
        newPoly = OffsetPolyline(primitive, offset);
      }
      return newPoly;
      }

    /// <summary>
    /// Returns the first trimmed offset, with ends extended, in the XY plane. If the offset yields
    /// nothing, it returns a copy of the input, so callers always get a polyline.
    /// </summary>
    private Polyline3d OffsetPolyline(Polyline3d poly, double dOffset)
    {
      Polyline3d offsetPoly = new Polyline3d();
      var tPoly = new Polyline3d(poly);
      var extension = GeOffsetCrvExtType.Extend;
      var polys = tPoly.GetTrimmedOffset(dOffset, extension, Vector3d.ZAxis, KmUtil.Tol);
      if (polys != null && polys.Count > 0)
      {
        offsetPoly = polys[0];
      }
      else
      {
        offsetPoly = tPoly;
      }
      return offsetPoly;
    }

    /// <summary>
    /// Accepts only picks that snapped to a DbGeometry. It returns that geometry as a curve, its
    /// owning entity through the out parameter, and records the geometry type that OpenCurvedPlate
    /// later checks. Any other pick gives null for both.
    /// </summary>
    private Curve3d GetCurveFromInputResult(InputResult ir, out McDbEntity selectedEntity)
    {
      McObject snapedObj = ir.SnapedObjectId.GetObject();
      if (snapedObj is DbGeometry)
      {
        DbGeometry snapedObjGeom = snapedObj as DbGeometry;
        selectedEntity = snapedObjGeom.DbEntity;
        m_geomType = snapedObjGeom.Geometry.GeometryType;
        return snapedObjGeom.Geometry.AsCurve();
      }
      selectedEntity = null;
      return null;
    }

    /// <summary>
    /// Turns the closed external contour into an open one and sets the curved type to open. It does
    /// nothing if the contour is not closed.
    /// </summary>
    private void OpenCurvedPlate()
    {
      Polyline3d poly = (m_polyExternalContour_xy.Clone() as Polyline3d);
      if (!poly.ClosedLogically)
      {
        return;
      }
      var segBulges = poly.Segments.HasBulges();
      EntityGeometry geom = new EntityGeometry(poly);
      // A circle source is rebuilt from its first segment as an arc from angle 0 to 2π. This gives
      // an open curve that runs the full circle from its start point.
      if (m_geomType == EntityGeomType.Circle3d)
      {
        var circArc = ((poly.Segments[0]).Clone() as Pelvira.Geometry.CircArc3d);
        var dEndAngle = 2 * Math.PI;
        circArc.SetAngles(0, dEndAngle);
        poly = new Polyline3d(circArc);
      }
      else
      {
        poly.SetClosed(false);
      }
      m_curvedType = CurvedType.PrimitiveOpen;

      _SetLoops_xy(new LocationLoops(poly), true, m_contourType);
    }

    /// <summary>
    /// Правка при изменение контура.
    /// </summary>
    public bool _AdjustTfmByContour()
    {
      // Returns false, leaving the plate untouched, for 3D plates, platform grids and contours
      // with fewer than 2 points or no segments. It also returns false when the contour is not
      // planar.
      if (Is3d)
      {
        return false;
      }

      if (m_contourType == KmContourType.kPlatformGrid)
      {
        return false;
      }

      if (m_polyExternalContour_xy == null)
      {
        return false;
      }

      if (m_polyExternalContour_xy.Points.Count < 2 ||
          m_polyExternalContour_xy.Segments.Count == 0)
      {
        return false;
      }

      var contour = m_polyExternalContour_xy.Clone() as Polyline3d;
      if (contour == null)
      {
        return false;
      }

      contour.TransformBy(m_tfm);

      if (!contour.IsPlanar(out var plane, KmUtil.Tol))
      {
        return false;
      }

      plane.GetCoordSystem(out var orgPlane,
                           out var xAxis,
                           out var yAxis);
      Vector3d zAxis = xAxis.CrossProduct(yAxis);

      // Исключение, потому что
      //    в данном случае
      //    не сработает правило
      //    определения системы координат
      //    по контуру.
      bool changeCoordSystem = true;
      if (m_contourType == KmContourType.kExplication &&
          plane.IsParallelTo(Plane3d.XYPlane))
      {
        changeCoordSystem = false;
        orgPlane = contour.Points[0];
        xAxis = Vector3d.XAxis;
        yAxis = Vector3d.YAxis;
        zAxis = Vector3d.ZAxis;
      }

      // The new local X axis runs along the first contour edge from its first vertex. If that edge
      // has zero length, the plane's own origin and axes are kept.
      if (changeCoordSystem)
      {
        var cXAxis = contour.Points[1] - contour.Points[0];
        if (!cXAxis.IsZeroLength())
        {
          orgPlane = contour.Points[0];
          xAxis = cXAxis.GetNormal();
          yAxis = zAxis.CrossProduct(xAxis);
        }
      }

      var tfmNew =
        Matrix3d.RecalcFromLocalToGlobalCoordinateSystem(orgPlane, xAxis, yAxis, zAxis);

      // An unchanged transform returns false without calling TryModify.
      if (tfmNew.IsEqualTo(m_tfm, KmUtil.Tol))
      {
        return false;
      }
      if (!TryModify(false))
      {
        return false;
      }

      var tfmOld = m_tfm;
      m_tfm = tfmNew;
      var tfmInv = tfmNew.Inverse();

      // Combines the old local-to-global transform with the inverse of the new one. This maps
      // points from the old local frame into the new local frame, so the contour and holes keep
      // their global position.
      var tfmTemp = tfmOld.PreMultiplyBy(tfmInv);

      m_polyExternalContour_xy.TransformBy(tfmTemp);
      // Holes are cloned, transformed and put into a new list. A hole that fails to clone as a
      // Polyline3d is dropped from the list.
      if (m_listPolyIntHoles_xy.Count > 0)
      {
        var listPolyIntHoles =
          new List<Polyline3d>();
        foreach (Polyline3d polyIntInitContour in m_listPolyIntHoles_xy)
        {
          var polyIntInit = polyIntInitContour.Clone() as Polyline3d;
          if (polyIntInit != null)
          {
            polyIntInit.TransformBy(tfmTemp);
            listPolyIntHoles.Add(polyIntInit);
          }
        }
        m_listPolyIntHoles_xy = listPolyIntHoles;
      }

      return true;
    }

    /// <summary>
    /// Метод для корректного создания плиты.
    /// </summary>
    public bool _InitTfmByPoint(Point3d pt)
    {
      // Sets the local transform to a pure translation to pt, with no rotation, after TryModify
      // succeeds; otherwise it returns false and leaves the transform unchanged.
      if (!TryModify(false))
      {
        return false;
      }

      m_tfm = Matrix3d.Displacement(pt.GetAsVector());
      return true;
    }

    private hresult SelectContourType()
    {
      InputJig.PropertyInpector.SetSource(this);
      InputJig.PropertyInpector.UpdateProperties();

      InputJig jig = new InputJig();
      InputJig.CommandBuilder cmd = jig.BuildCommand();
      cmd.Reset();
      cmd.Add(1, Strings.Rectangular, "R");
      cmd.Add(2, Strings.ArbitraryContour, "A");
      cmd.Add(3, Strings.Curved, "C");
      cmd.State(-1, -1);
      cmd.Complete();
      jig.SelectKeyword(Strings.SelectContourType);
      // The keyword ID is cast straight to KmContourType, so the IDs 1 to 3 used here must match
      // that enum's values. A non-positive ID returns E_UnknownError.
      int iCmd = jig.GetCommand().CommandID;
      if (iCmd > 0)
      {
        _SetContourType((KmContourType)iCmd, true);
        return hresult.S_Ok;
      }

      return hresult.E_UnknownError;
    }

    internal hresult initialEdit()
    {
      // The flag stays true only while the initial edit runs, including any nested OnEdit or
      // SelectContourType call.
      m__bInInitialEdit = true;
      ReadFromRegistry();
      hresult hRes = hresult.S_Ok;

      if (RfUtil.GetPMBoolParamOrDefault(33122, true))
      {
        hRes = OnEdit(Point3d.Origin, McEntity.EditFlags.kRepeated);
      }
      else
      {
        hRes = SelectContourType();
      }
      m__bInInitialEdit = false;
      // S_FALSE is turned into an error, so callers see only S_Ok or a failure code.
      if (hRes == hresult.S_FALSE)
      {
        hRes = hresult.E_UnknownError;
      }
      return hRes;
    }

    /**
     * Метод вызываемый при вставке объекта в чертеж
     */
    public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
    {
      // The flag stays set only while __PlaceObject runs. Afterwards every m_TG element is hidden,
      // and a 3D rectangular plate is given bottom alignment.
      m__bInPlaceObject = true;
      hresult hRes = __PlaceObject(lInsertType);
      m_TG.HideAll();
      m__bInPlaceObject = false;

      if(Is3d && m_contourType == KmContourType.kRectangular)
      {
        AlignType = KmObject.KmAlignmentType.kCustBottom;
      }

      return hRes;
    }

  }
}
