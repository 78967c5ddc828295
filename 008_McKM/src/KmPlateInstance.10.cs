/*
 * Handles interactive editing of a plate instance: placing a curved plate node by node through an
 * input jig, changing the jig's offered commands as the drawing mode changes, and static commands
 * that remove holes, fillet a contour vertex or start a chamfer on a selected plate. While a plate
 * is being placed, the OnCommand callback writes m_commandID, and both the point loop in
 * PlaceCurvedPlate and UpdateJigCommand read it, so the current mode is state shared between
 * callback and loop. m_segmentCount counts confirmed segments. When the external contour holds
 * more segments than that count, the extra trailing segment is unconfirmed: its end vertex is
 * skipped as the next base point, and the segment is dropped when input ends. Curved plates keep
 * one contour per side view in a dictionary filled by InitialiseCurvedPlateContours.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Pelvira.Symbols;
using Pelvira.DatabaseServices.StandardObjects;
using Multicad.ApplicationServices;
using System.Windows.Forms;
using FormsShape = System.Windows.Shapes;
using FormsColor = System.Windows.Media.Color;
using Multicad.Diagnostics;
using Pelvira.Runtime;
using Pelvira.Units;
using Pelvira.Runtime.Diagnostics;
using System.Windows.Documents;

namespace McKM
{
  public partial class KmPlateInstance
  {
    /// <summary>
    /// Returns e_Fail in four cases: the 3D plane cannot be built, no first point is given, or the
    /// finished contour has no points or no segments. The last two cases also erase the entity. The
    /// node loop runs until a prompt ends with something other than a pick or typed input; choosing
    /// the polyline option at the first prompt sends control to polyline selection instead.
    /// </summary>
    private hresult PlaceCurvedPlate()
    {
      // The per-side contours are reset to empty ones before any input is taken.
      InitialiseCurvedPlateContours();
      Plane3d plate3dPlane;
      Point3d ptPlateEcs = Point3d.Origin;
      Vector3d v1 = default, v2 = default;
      if (Is3d)
      {
        // Get the 3d rectangle and extract the 3d plane
        if (GetPlaneFor3dRectanglePlate(out plate3dPlane) != hresult.e_Ok)
        {
          return hresult.e_Fail;
        }
        m_platePlane = plate3dPlane;

        plate3dPlane.GetCoordSystem(ref ptPlateEcs, ref v1, ref v2);

        // Calculate Transform for Jig
        var v3_1 = plate3dPlane.Normal.GetPerpendicularVector();
        var v3_2 = plate3dPlane.Normal.CrossProduct(v3_1);
        // The jig transform puts the origin at ptPlateEcs with the plane normal as Z. X is any
        // vector perpendicular to the normal, and Y = normal × X completes a right-handed frame,
        // so these axes need not match v1 and v2.
        m_tfm = Matrix3d.SetCoordinateSystem(ptPlateEcs, v3_1, v3_2, plate3dPlane.Normal);
      }

      // Create the input jig
      InputJig jig = new InputJig();
      jig.For3d = Is3d;

      // Add the command observer
      jig.OnCommand = OnCommand;
      jig.MouseMove = OnJigMouseMove;
      jig.AutoHighlight = false;
      // Snapping is limited to the working plane so picked points lie on the plate plane.
      jig.SnapOverrideMode = InputJig.OsnapOverrideMode.SnapToPlane;
      InputJig.PropertyInpector.UpdateProperties();
      // At the first prompt only the polyline option is offered. Choosing it sets m_commandID
      // through OnCommand, and the code then takes the polyline-selection branch below.
      jig.BuildCommand().
          Add((int)Commands.cmAddPolyline, Resources.Strings.Polyline, "P").
          Complete();
      jig.ExcludeObject(ID);
      // m__stepPlace records the stage of input. It moves to step_curvedPlate once the first point
      // is accepted.
      m__stepPlace = PlaceStep.step_curvedPlateFirstPoint;
      var result = jig.GetPoint(Resources.Strings.SpecifyFirstPoint);
      // Both a picked point (Normal) and typed input (UserInput) count as success. Any other
      // result, such as a cancel, fails without erasing the entity.
      if (result.Result != InputResult.ResultCode.Normal && result.Result != InputResult.ResultCode.UserInput)
        return hresult.e_Fail;

      m__stepPlace = PlaceStep.step_curvedPlate;

      // Any mode other than polyline selection starts the node loop in line-segment mode.
      if (m_commandID != (int)Commands.cmAddPolyline)
      {
        m_commandID = (int)Commands.cmAddSegment;
        bool bContinue = true;
        while (bContinue)
        {
          jig.ExcludeObject(ID);
          UpdateJigCommand(jig);
          // The base point for the next prompt is the last contour point, unless the contour has
          // more segments than m_segmentCount. In that case its end point is skipped. Example: 4
          // points, 3 segments and m_segmentCount 2 give index 2.
          int lastIndex = m_polyExternalContour_xy.Points.Count - 1;
          if (lastIndex > 0)
          {
            if (m_polyExternalContour_xy.Segments.Count > m_segmentCount)
              lastIndex--;
          }
          Point3d ptLast = m_polyExternalContour_xy.Points[lastIndex].TransformBy(m_tfm);
          result = jig.GetPoint(Resources.Strings.Rf_SpecNextNode, ptLast);
          // Clears the transient graphics left from the previous prompt.
          m_TG.HideAll();
          // Any result other than a pick or typed input ends the loop; continue goes straight to
          // the while test, which is now false.
          if (result.Result != InputResult.ResultCode.Normal && result.Result != InputResult.ResultCode.UserInput)
          {
            bContinue = false;
            continue;
          }
          else if (result.Result != InputResult.ResultCode.UserInput)
          {
            // Only a picked point gets here. It confirms the pending segment by raising
            // m_segmentCount and clears the user radius flag, except right after a remove-previous
            // command that did nothing.
            switch (m_commandID)
            {
              case (int)Commands.cmAddSegmentRestartPolyline:
                break;
              default:
                m_userRadiusChanged = false;
                m_segmentCount++;
                break;
            }
            
            if (m_commandID == 10) // 3 Punkte für Bogen
            {
              if (m_threePntArc != null && m_threePntArc.Count > 1 && m_polyExternalContour_xy.Points[m_polyExternalContour_xy.Points.Count - 1] != m_threePntArc[1])
              {
                m_threePntArc.Clear();
              }
            }
          }
          // Typed input in arc mode while the contour has two points and no confirmed segment:
          // vertex 1 is removed, which leaves only the start point in the contour.
          if (m_commandID == (int)Commands.cmAddArc && result.Result == InputResult.ResultCode.UserInput && m_polyExternalContour_xy.Points.Count == 2 && m_segmentCount == 0)
          {
            Polyline3d pline1 = new Polyline3d(m_polyExternalContour_xy);

            if (pline1.Segments.Count > m_segmentCount)
            {
              pline1.Vertices.RemoveVertexAt(1);
              _SetLoops_xy(new LocationLoops(pline1), false, m_contourType);
            }
          }
        }
        if (!bContinue)
        {
          // An empty contour erases the half-built entity and fails.
          if (m_polyExternalContour_xy.Points.Count < 1)
          {
            DbEntity.Erase();
            return hresult.e_Fail;
          }
          Polyline3d pline1 = new Polyline3d(m_polyExternalContour_xy);
          // Drops the unconfirmed trailing segment. Example: 3 segments with m_segmentCount 2
          // leave 2.
          if (pline1.Segments.Count > m_segmentCount)
          {
            pline1.Segments.RemoveLastSegment();
          }
          // Without at least one segment the entity is erased and placement fails.
          if (pline1.Segments.Count < 1)
          {
            DbEntity.Erase();
            return hresult.e_Fail;
          }
          _SetLoops_xy(new LocationLoops(pline1), false, m_contourType);

        }
        // Sizes are recalculated from the final contour in both branches.
        CalcSizes();
      }
      else if (m_commandID == (int)Commands.cmAddPolyline)
      {
        // Polyline mode hands over to OnPolylineSelectCommand; if it fails, the entity is erased.
        if (OnPolylineSelectCommand(jig) != hresult.e_Ok)
        {
          DbEntity.Erase();
          return hresult.e_Fail;
        }
        CalcSizes();
      }
      return hresult.e_Ok;
    }
    /// <summary>
    /// Curved plates pass new loops through SetLoopsForCurvedPlate with instance updating on. Other
    /// plate types assign Loops_xy directly.
    /// </summary>
    private void SetLoops(LocationLoops newLoops_xy)
    {
      if (m_contourType == KmContourType.Cnt_CurvedPlateType)
      {
        SetLoopsForCurvedPlate(newLoops_xy, true);
      }
      else
      {
        Loops_xy = newLoops_xy;
      }
    }

    /// <summary>
    /// Replaces any existing per-side contours with five empty ones. SetLoopsForCurvedPlate indexes
    /// this dictionary by m_viewSide, so side views other than top and bottom must be among these
    /// keys.
    /// </summary>
    private void InitialiseCurvedPlateContours()
    {
      m_orientationContoursForCurvedPlate = new Dictionary<KmPlate.OrientationType, PlateContour>();
      m_orientationContoursForCurvedPlate.Add(KmPlate.OrientationType.Bottom, new PlateContour { });
      m_orientationContoursForCurvedPlate.Add(KmPlate.OrientationType.Front, new PlateContour { });
      m_orientationContoursForCurvedPlate.Add(KmPlate.OrientationType.Left, new PlateContour { });
      m_orientationContoursForCurvedPlate.Add(KmPlate.OrientationType.Right, new PlateContour { });
      m_orientationContoursForCurvedPlate.Add(KmPlate.OrientationType.Top, new PlateContour { });
    }

    /// <summary>
    /// Top and bottom views replace the main loops through ResetLoops. Other views store the loops
    /// only in the entry for that side. TryModify and the GeoChanged flag are called before any
    /// contour changes. With bUpdateAllInstances set, sizes are recalculated, and
    /// UpdateAllInstances runs only when the entity is not in edit mode.
    /// </summary>
    private void SetLoopsForCurvedPlate(LocationLoops newLoops_xy, bool bUpdateAllInstances)
    {
      // Rebuilds the dictionary when it is missing or empty, so the entry for m_viewSide can be
      // written below.
      if (m_orientationContoursForCurvedPlate == null || m_orientationContoursForCurvedPlate.Count == 0)
      {
        InitialiseCurvedPlateContours();
      }
      TryModify();
      DbEntity.AddChangesFlags((uint)ChangesFlag.GeoChanged);
      if (m_viewSide == KmPlate.OrientationType.Top || m_viewSide == KmPlate.OrientationType.Bottom)
      {
        ResetLoops(newLoops_xy);
      }
      else
      {
        m_orientationContoursForCurvedPlate[m_viewSide].HolesContours = newLoops_xy.Internal;
        m_orientationContoursForCurvedPlate[m_viewSide].ExternalContour = newLoops_xy.External;
      }
      if (bUpdateAllInstances)
      {
        CalcSizes();
        if (!DbEntity.IsInEdit)
        {
          UpdateAllInstances();
        }
      }
    }
    #region Jig input event handling
    /// <summary>
    /// Обработчик событий выбора команд во время интенсивного ввода сортамента
    /// </summary>
    /// <param name="sender">Объект, посылающий событие</param>
    /// <param name="e">Аргументы события</param>
    private void OnCommand(object sender, CommandEventArgs e)
    {
      e.Continue = false;
      // The previous mode is kept so the remove-previous command can restore it after removing a
      // segment.
      int lastCommandId = m_commandID;
      m_commandID = e.CommandID;

      var jig = sender as InputJig;
      if (jig == null)
        return;
      switch (m_commandID)
      {
        case (int)Commands.cmAddArc:
        case (int)Commands.cmAddSegment:
          UpdateJigCommand(jig);
          break;

        case (int)Commands.cmMoveCommand:
          // Move restores the contour from a clone of m_primitivePoly, so later edits to the
          // contour leave the stored primitive unchanged.
          Polyline3d p1 = (Polyline3d)m_primitivePoly.Clone();
          _SetLoops_xy(new LocationLoops(p1), false, m_contourType);
          break;

        case (int)Commands.cmMakeThicnessPositiveCommand:
          // The thickness commands replace the contour with m_primitivePoly offset by half of
          // m_rThickness; thickness 10 offsets by 5 or -5. Each offset starts from the primitive,
          // not the current contour, so repeated choices do not add up.
          Polyline3d p2 = OffsetPolyline(m_primitivePoly, m_rThickness / 2.0);
          _SetLoops_xy(new LocationLoops(p2), false, m_contourType);
          break;

        case (int)Commands.cmMakeThicnessNegativeCommand:
          Polyline3d p3 = OffsetPolyline(m_primitivePoly, -m_rThickness / 2.0);
          _SetLoops_xy(new LocationLoops(p3), false, m_contourType);
          break;

        case (int)Commands.cmAddSegmentRestartPolyline:
          Polyline3d polyDel = new Polyline3d(m_polyExternalContour_xy);

          // Removing a segment needs at least two, so the first segment always stays. On success
          // m_segmentCount drops and the earlier mode returns. Otherwise m_commandID stays on this
          // command, and the placement loop then skips counting the next pick.
          if (polyDel.Segments.Count > 1)
          {
            polyDel.Segments.RemoveLastSegment();
            m_segmentCount--;
            _SetLoops_xy(new LocationLoops(polyDel), false, m_contourType);

            m_commandID = lastCommandId;
            UpdateJigCommand(jig);
          }
          

          break;

        case (int)Commands.cmAddRadius:
          UpdateJigCommand(jig);
          // The radius is read as a distance. The flag m_userRadiusChanged follows Util.FLE
          // against zero, and the mode always returns to arc segments afterwards.
          var args = jig.GetDistance(Resources.Strings.SpecifyRadius);
          m_dRadius = args.Value;
          if (Util.FLE(m_dRadius, 0))
          {
            m_userRadiusChanged = false;
          }
          else
          {
            m_userRadiusChanged = true;
          }
          m_commandID = (int)Commands.cmAddArc;
          break;

        case (int)Commands.cmAdd3PntArc:
          UpdateJigCommand(jig);
          // Starting a three-point arc discards any points gathered for an earlier one.
          if (m_threePntArc != null)
          {
            m_threePntArc.Clear();
          }
          break;

        case (int)Commands.cmAddPolyline:
        default: break;
      }
    }

    /// <summary>
    /// Rebuilds the jig's command list for the current mode. Arc mode offers line, radius and
    /// three-point options once the contour has a vertex, and remove-previous once it has a
    /// segment. Radius and three-point modes change the list only when there are more than one
    /// segment; otherwise the previous list stays.
    /// </summary>
    private void UpdateJigCommand(InputJig jig)
    {
      switch (m_commandID)
      {
        case (int)Commands.cmAddArc:
          if (m_polyExternalContour_xy.Segments.Count > 0)
          {
            jig.BuildCommand().
            Add((int)Commands.cmAddSegment, Resources.Strings.LineSegment, "A").
            Add((int)Commands.cmAddSegmentRestartPolyline, Resources.Strings.RemovePreviousSegment, "U").
            Add((int)Commands.cmAddRadius, Resources.Strings.Radius, "R").
            Add((int)Commands.cmAdd3PntArc, Resources.Strings.ThreePnt, "P").
            Complete();
          }
          else if (m_polyExternalContour_xy.Vertices.Count > 0)
          {
            jig.BuildCommand().
            Add((int)Commands.cmAddSegment, Resources.Strings.LineSegment, "A").
            Add((int)Commands.cmAddRadius, Resources.Strings.Radius, "R").
            Add((int)Commands.cmAdd3PntArc, Resources.Strings.ThreePnt, "P").
            Complete();
          }
          else
          {
            jig.BuildCommand().
            Add((int)Commands.cmAddSegment, Resources.Strings.LineSegment, "A").
            Complete();
          }
          break;
        case (int)Commands.cmAddSegment:
          // Equal counts mean no segment is pending, so remove-previous is offered. Example: 2 and
          // 2 show it, while 3 segments against m_segmentCount 2 hide it.
          if (m_polyExternalContour_xy.Segments.Count > 0 && m_polyExternalContour_xy.Segments.Count == m_segmentCount)
          {
            jig.BuildCommand().
              Add((int)Commands.cmAddArc, Resources.Strings.ArcSegment, "R").
              Add((int)Commands.cmAddSegmentRestartPolyline, Resources.Strings.RemovePreviousSegment, "U").
              Complete();
          }
          else
          {
            jig.BuildCommand().
              Add((int)Commands.cmAddArc, Resources.Strings.ArcSegment, "R").
              Complete();
          }
          break;
        case (int)Commands.cmAddRadius:
          if (m_polyExternalContour_xy.Segments.Count > 1)
          {
            jig.BuildCommand().
            Add((int)Commands.cmAddArc, Resources.Strings.ArcSegment, "R").
            Add((int)Commands.cmAddSegmentRestartPolyline, Resources.Strings.RemovePreviousSegment, "U").
            Complete();
          }
          break;
        case (int)Commands.cmAdd3PntArc:
          if (m_polyExternalContour_xy.Segments.Count > 1)
          {
            jig.BuildCommand().
            Add((int)Commands.cmAddSegment, Resources.Strings.LineSegment, "A").
            Add((int)Commands.cmAddArc, Resources.Strings.ArcSegment, "R").
            Complete();
          }
          break;
        default:
          break;
      }
    }
    #endregion

    #region KmPlate command methods
    /// <summary>
    /// Takes the current selection, or asks for one plate when nothing is selected, and needs
    /// exactly one id. Non-curved plates must be in front view; curved plates may be in any side
    /// view except top or bottom. Any exception ends the command quietly.
    /// </summary>
    public static void cmd_cmRemoveHoleInPlate()
    {
      try
      {
        var ids = McObjectManager.SelectionSet.CurrentSelection;
        if (ids == null || ids.Count == 0)
        {
          McObjectId id = McObjectManager.SelectObject(Resources.Strings.SelectPlate, TypeID);
          if (!id.IsNull)
          {
            // CurrentSelection may be null, so a list is created to hold the picked id.
            if (ids == null)
              ids = new List<McObjectId>();
            ids.Add(id);
          }
        }
        if (ids == null || ids.Count != 1)
          return;

        var  plateInst = ids.First().GetObjectOfType<KmPlateInstance>();
        if (plateInst == null)
          return;

        if ((plateInst.ViewSide != KmPlate.OrientationType.Front && plateInst.ContourType != KmContourType.Cnt_CurvedPlateType) ||
            (plateInst.ContourType == KmContourType.Cnt_CurvedPlateType && (plateInst.ViewSide == KmPlate.OrientationType.Top || plateInst.ViewSide == KmPlate.OrientationType.Bottom)))
          return;

        RemoveHolesInPlate(plateInst);
      }
      catch (System.Exception)
      {
      }
    }
    /// <summary>
    /// Hole contours are transformed by the matrix from GetECS before cursor distances are
    /// measured, and by its inverse before the loops are stored. A UserInput result, as from the
    /// option, clears every hole. A picked point removes the hole highlighted at the last mouse
    /// move. A cancel keeps all holes, but the loops are still written back and instances updated.
    /// </summary>
    static void RemoveHolesInPlate(KmPlateInstance plateInst)
    {
      var loops_xy = plateInst.GetLoopForCurrentView();
      var holes = loops_xy.Internal;
      if (holes.Count < 1) return;
      plateInst.m_TG.HideAll();
      plateInst.GetECS(out Matrix3d cs);
      foreach (var hole in holes)
        hole.TransformBy(cs); 
      InputJig jig = new InputJig();
      jig.BuildCommand().
            Add(1, Resources.Strings.RemoveAll, "A").
            Complete();
      jig.SnapOverrideMode = InputJig.OsnapOverrideMode.SnapToPlane;
      int iNearest = -1;
      // The lambda captures iNearest and updates it through ref on every mouse move. After
      // GetPoint returns, iNearest holds the hole highlighted last, or -1 if none was.
      jig.MouseMove = (_em, args) => {
        SelectHoleHandler(_em, args, holes, plateInst, ref iNearest);
      };
      var receipt = jig.GetPoint(Resources.Strings.SelectHole);
      if (receipt.Result == InputResult.ResultCode.UserInput)
      {
        holes.Clear();
      }
      else if (receipt.Result != InputResult.ResultCode.Cancel && iNearest >= 0)
      {
        holes.RemoveAt(iNearest);
      }
      plateInst.m_TG.HideAll();
      var inv = cs.Inverse();
      foreach (var hole in holes)
        hole.TransformBy(inv);
      plateInst.SetLoops(new LocationLoops(loops_xy.External, holes));
      plateInst.UpdateAllInstances();
    }

    /// <summary>
    /// Picks the hole whose orthogonal bounding box is closest to the cursor and highlights it;
    /// holes with invalid boxes are skipped. The start distance of 1e100 lets any real distance
    /// win, and on ties the earlier hole is kept. With no holes or no valid box, iNearest stays -1
    /// and nothing is shown.
    /// </summary>
    private static void SelectHoleHandler(object _em, InputEventArgs args, List<Polyline3d> holes, KmPlateInstance plateInst,
      ref int iNearest)
    {
      plateInst.m_TG.HideAll();
      double minDist = 1e100;
      iNearest = -1;
      for (int i = 0; i < holes.Count; i++)
      {
        var entBox = KmUtil.GetOrthoBounds(new List<EntityGeometry>() { holes[i] }, false);
        if (entBox.IsValid)
        {
          double dist = entBox.DistanceTo(args.Point);
          if (dist < minDist)
          {
            iNearest = i;
            minDist = dist;
          }
        }
      }
      if (iNearest >= 0)
      {
        EntityGeometry geo = holes[iNearest];
        geo.Color = McParamManager.GetColorParam(ParamColorPart.cmHightVisableOnAllBackground);
        geo.Weight = 100;
        plateInst.m_TG.Show(geo);
      }
    }

    public static void cmd_cmMakeFillet()
    {
      // The fillet runs inside an undo point. A true result keeps the change with Stop; false, no
      // plate or any exception rolls it back with Undo.
      using (McUndoPoint undoPoint = new McUndoPoint())
      {
        bool bRes = false;
        try
        {
          undoPoint.Start();
          KmPlateInstance inst = GetSelKmPlate();
          if (inst != null)
            bRes = inst.CreateFillet();
        }
        catch
        {
          bRes = false;
        }
        finally
        {
          if (bRes == true)
            undoPoint.Stop();
          else undoPoint.Undo();
        }
      }
    }

    /// <summary>
    /// Извлечение инцедентных кривых для вершины (касательных).
    /// </summary>
    /// <param name="pline">Полилиния.</param>
    /// <param name="idxVertex">Индекс вершины.</param>
    /// <param name="curve1">Кривая которой заканчивается вершина.</param>
    /// <param name="curve2">Кривая которой начинается вершина.</param>
    private void FindCurvedsAtVertex(Polyline3d pline, int idxVertex, out Curve3d curve1, out Curve3d curve2)
    {
      // Scans the segments comparing end points with KmUtil.Equ: curve1 is a segment ending at the
      // vertex and curve2 one starting there. The scan stops once both are found, so at an open
      // end one of them stays null. An index past the last vertex leaves both null.
      curve1 = curve2 = null;
      if (pline == null || idxVertex >= pline.Vertices.Count) return;
      Point3d pnt_dcs = pline.Vertices[idxVertex].Point;
      foreach (var curve in pline.Segments)
      {
        if (KmUtil.Equ(curve.StartPoint, pnt_dcs)) curve2 = curve;
        if (KmUtil.Equ(curve.EndPoint, pnt_dcs)) curve1 = curve;
        if (curve1 != null && curve2 != null) break;
      }
    }
    /// <summary>
    /// Сделать скругление на контуре.
    /// </summary>
    /// <returns></returns>
    public bool CreateFillet()
    {
      // The external contour is moved by the ECS and the align offset, and the user picks a vertex
      // and a radius. The contour is then filleted and moved back by both inverses, and stored in
      // Loops_xy together with cloned holes. Returns false when either input is not completed or
      // MakeFilletAtVertex fails.
      if (m_TG == null) m_TG = new McTransientGraphics();
      else m_TG.HideAll();
      var loops = Loops_xy;
      Polyline3d plateExPline = loops.External;
      InputJig jig = new InputJig();
      jig.For3d = true;
      GetECS(out Matrix3d cs);
      plateExPline = plateExPline.TransformBy(cs) as Polyline3d;
      Vector3d offset = GetAlignOffset();
      if (!offset.IsZeroLength())
      {
        var m = Matrix3d.Displacement(offset);
        plateExPline = plateExPline.TransformBy(m) as Polyline3d;
      }
      int idxVertices = 0;
      Color hlClr = McParamManager.GetColorParam(ParamColorPart.cmHightVisableOnAllBackground);
      hlClr = Color.Cyan;
      Point3d nearestVerticesPoint = Point3d.Origin;

      //-----------------------------------
      // Находим вершины с не подходящими кривыми
      List<int> idxNotSuitable = new List<int>();
      // A vertex joining segments of different Type, such as a line and an arc, is listed as
      // unsuitable. Vertices at open ends have only one segment and are never listed.
      for (int i = 0; i < plateExPline.Vertices.Count; i++)
      {
        Curve3d c_1 = null;
        Curve3d c_2 = null;
        FindCurvedsAtVertex(plateExPline, i, out c_1, out c_2);
        if (c_1 != null && c_2 != null)
        {
          if (c_1.Type != c_2.Type) idxNotSuitable.Add(i);
          c_1 = null;
          c_2 = null;
        }
      }

      //--------------------------------
      // Находим вершину
      jig.MouseMove = (_em, args) =>
      {
        m_TG.HideAll();
        // The nearest vertex is found again on every mouse move. Unsuitable vertices get no
        // highlight square.
        nearestVerticesPoint = GetNearestPointOfPlineVertex(plateExPline, args.Point, out idxVertices, idxNotSuitable);
        if (idxNotSuitable.Contains(idxVertices)) return;
        var vGeo = SquareGeom(nearestVerticesPoint, 9.6, cs, hlClr, true, true);
        m_TG.Show(vGeo);
      };
      var resultVertices = jig.GetPoint(Resources.Strings.SelectVertex);
      m_TG.HideAll();

      // Only a picked point goes on; any other result ends without changes.
      if (resultVertices.Result != InputResult.ResultCode.Normal)
        return false;


      m_TG.HideAll();
      //----------------------------------------------
      // Вводим радиус скругления
      double dRadius = 0.0;
      Point3d pntVertices = Point3d.Origin;
      // The vertex is the index last set by the mouse-move handler.
      pntVertices = plateExPline.Vertices[idxVertices].Point;
      jig.MouseMove = (_em, args) =>
      {
        m_TG.HideAll();
        // dRadius changes only on accepted mouse events. Each preview fillets a clone, so
        // plateExPline stays unchanged until the final fillet.
        if (args.Accept)
          dRadius = FindRadius4Fillet(args.Point, pntVertices, plateExPline, idxVertices);
        var plate = plateExPline.Clone() as Polyline3d;
        if (plate.Vertices.MakeFilletAtVertex(idxVertices, dRadius))
        {
          // The preview shows the new arc, a line from its center to its midpoint, and the radius
          // rounded to two decimals at that line's midpoint. The text height is scaled by the
          // pixel size at the cursor.
          var arcN = plate.Segments.GetArcSegAt((uint)idxVertices);
          if (arcN != null)
          {
            m_TG.Show(arcN);
            LineSeg3d lineN = new LineSeg3d(arcN.Center, arcN.MidPoint);
            var geN = new EntityGeometry(lineN);
            geN.LineType = 5; //Штриховой
            m_TG.Show(geN);
            double pixelSize = KmUtil.getPixelSizeAtPoint(McObjectId.Null, args.Point);
            TextGeom textFillet = new TextGeom();
            textFillet.Text = Math.Round(dRadius, 2).ToString();
            textFillet.Origin = lineN.MidPoint;
            textFillet.Height = 10 * pixelSize;
            textFillet.HorizAlign = HorizTextAlign.HorizontalLeft;
            textFillet.MaskBackground = true;
            textFillet.AlignedToCamera = true;
            if (m_TG != null) m_TG.Show(textFillet);
          }
        }
        
      };
      
      var receiptRadius = jig.GetDistance(Resources.Strings.SetFilletRadius, nearestVerticesPoint);
      if (receiptRadius.Result != InputResult.ResultCode.Normal)
      {
        m_TG.HideAll();
        m_TG = null;
        return false;
      }
      double dR;
      // A typed number replaces the radius measured by the mouse. If the input does not parse, the
      // last preview radius is used.
      if (Util.ToDoubleEx(jig.GetCommand().UserInput, out dR))
        dRadius = dR;

      // A failed fillet returns false before any loops change.
      if (!plateExPline.Vertices.MakeFilletAtVertex(idxVertices, dRadius))
        return false;

      //-----------------------------------
      // Трансформируем полилинию обратно
      if (!offset.IsZeroLength())
        plateExPline = plateExPline.TransformBy(Matrix3d.Displacement(offset).Inverse()) as Polyline3d;
      // The offset is undone first and the ECS second, the reverse of how they were applied, so
      // the contour returns to its plate coordinates.
      plateExPline = plateExPline.TransformBy(cs.Inverse()) as Polyline3d;
      List<Polyline3d> holes = new List<Polyline3d>();
      // Holes are cloned so the new loops do not share polylines with m_listPolyIntHoles_xy.
      foreach (var h in m_listPolyIntHoles_xy)
        holes.Add(h.Clone() as Polyline3d);

      LocationLoops locLoops = new LocationLoops(plateExPline, holes);
      Loops_xy = locLoops;


      m_TG.HideAll();

      return true;
    }

    /// <summary>
    /// Projects the cursor onto the plate plane. It then draws a line through the vertex along the
    /// second segment's direction, rotated by half the angle between the two line directions about
    /// the contour normal. The radius is 2.4 times the distance from the vertex to the nearest
    /// point on that line: a distance of 5 gives 12. Returns 0 when projection fails, either
    /// neighbour is not a line, or the contour is not planar.
    /// </summary>
    private double FindRadius4Fillet(Point3d argPnt_dcs, Point3d verticesPnt_dcs, Polyline3d plateExPline, int idxVertex)
    {
      Point3d testPnt_dcs;
      if (!GetPointOnPlatePlane(argPnt_dcs, out testPnt_dcs))
        return 0.0;
      Curve3d curve1, curve2;
      FindCurvedsAtVertex(plateExPline, idxVertex, out curve1, out curve2);

      LineSeg3d line1 = curve1 as LineSeg3d;
      LineSeg3d line2 = curve2 as LineSeg3d;
      if (line1 == null || line2 == null)
        return 0.0;

      Plane3d plane3d;
      if (!plateExPline.IsPlanar(out plane3d))
        return 0.0;
      double angle = line1.Direction.GetAngleTo(line2.Direction, plane3d.Normal);
      Vector3d vec = line2.Direction.RotateBy(angle / 2.0, plane3d.Normal);
      Line3d lineCntrlV = new Line3d(curve1.EndPoint, vec);

      var pntCurv = lineCntrlV.ClosestPointTo(testPnt_dcs, KmUtil.Tol);
      return pntCurv.DistanceTo(verticesPnt_dcs) * 2.4;
    }

    /// <summary>
    /// Uses the same selection rule as the hole command: the current selection, or else one
    /// prompted pick. Returns null unless exactly one id results.
    /// </summary>
    public static KmPlateInstance GetSelKmPlate()
    {
      var ids = McObjectManager.SelectionSet.CurrentSelection;
      if (ids == null || ids.Count == 0)
      {
        McObjectId id = McObjectManager.SelectObject(Resources.Strings.SelectPlate, TypeID);
        if (!id.IsNull)
        {
          if (ids == null)
            ids = new List<McObjectId>();
          ids.Add(id);
        }
      }
      if (ids == null || ids.Count != 1)
        return null;
      return ids.First().GetObjectOfType<KmPlateInstance>();
    }

    public static void cmd_cmCreateChamfer()
    {
      // Does nothing unless a single plate is obtained.
      KmPlateInstance inst = GetSelKmPlate();
      if (inst == null)
        return;

      inst.CreateChamfer();
    }
    #endregion
  }
}
