/*
 * Supplies object snap points, grip points and grip-drag handlers for a profile instance laid
 * along an axis from GetStart() to GetEnd(). Snaps and grips branch on whether the host view is
 * schematic, whether the object is 3D, and whether it is perpendicular to the view. Grip builders
 * register the handler methods with each grip, and the grip index or id tells a handler which
 * vertex or fragment it is moving. Trim state is kept in m_cutterPoly, m_2DCuttingFragments and
 * the CuttingService cuttings, and turn state in m_rSchematicProfileTurnAngle and CorrRotAng. The
 * turn, trim and fragment handlers call TryModify before changing fields and DbEntity.Update
 * afterwards to redraw.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using McTolerance = Pelvira.Geometry.Tolerance;

namespace McKM;


public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
{
	/// <summary>
	/// Returns true when points were supplied for the mode and false to decline it. While the
	/// bind-axis-of-profile command runs, the incoming list is cleared first so only this object's
	/// points remain; otherwise Near snapping on a 3D object is declined at once.
	/// </summary>
	public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
	{
		if (KMCommands.IsAssocBindAxisOfProfileCommand)
			osnapPoints.Clear();
		else if (osnapMode == OsnapMode.Near && Is3d)
			return false;

		var vi = HostViewInst;

		// In a schematic view only Node and Insertion (the start point) and, for line-drawn
		// schematics, EndPoint are offered. Every other mode returns false before the axis-based
		// logic below runs.
		if (vi != null && vi.IsSchematic)
		{
			switch (osnapMode)
			{
				case OsnapMode.Node:
				case OsnapMode.Insertion:
					osnapPoints.Add(GetStart());
					return true;
				case OsnapMode.EndPoint:
					if (this.GetSchematicInstanceDrawType() != KmObject.KmSchematicDrawType.kLine)
						return false;

					var start = GetStart();
					var end = GetEnd();
					// EndPoint yields four points: both axis ends, plus the same two ends shifted
					// by the linear mark note vector.
					var startNote = start + VecForLinearMarkNote();
					var endNote = end + VecForLinearMarkNote();
					osnapPoints.Add(start);
					osnapPoints.Add(end);
					osnapPoints.Add(startNote);
					osnapPoints.Add(endNote);
					return true;
				default:
					return false;
			}
		}

		// Only the plain 2D branch of the Near case reads axisSeg.
		var axisSeg = new LineSeg3d(GetStart(), GetEnd());

		switch (osnapMode)
		{
			case OsnapMode.EndPoint:
			case OsnapMode.Node:
				osnapPoints.Add(GetStart());

				// When isPerpToView() holds and the object is not 3D, only the start is offered,
				// and the end and midpoint are left out.
				if (!(isPerpToView() && !Is3d))
					osnapPoints.Add(GetEnd());

				return true;
			case OsnapMode.MiddlePoint:
				if (!(isPerpToView() && !Is3d))
					osnapPoints.Add((GetStart() + GetEnd().GetAsVector()) / 2.0);

				return true;
			case OsnapMode.Near:
				if (!Is3d && isPerpToView())
				{
					osnapPoints.Add(GetStart());
				}
				else if (Is3d)
				{
					// In 3D a line is run through the pick point along the view direction, and the
					// axis end nearer to that line is offered. A tie goes to the end point.
					var lookDir = KmUtil.GetLookDir(DbEntity);
					var lookLine = new Line3d(pickPoint, lookDir);
					var distToStart = lookLine.DistanceTo(GetStart());
					var distToEnd = lookLine.DistanceTo(GetEnd());

					if (distToStart < distToEnd)
						osnapPoints.Add(GetStart());
					else
						osnapPoints.Add(GetEnd());
				}
				else
				{
					osnapPoints.Add(axisSeg.ClosestPointTo(pickPoint));
				}

				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Grips exist only for line-drawn schematic instances in a schematic view. Index 0 is the
	/// start and index 1 is the end, matching the indexes OnMoveGripPoints checks. Otherwise, or
	/// when the object cannot be moved or is an exact 2D projection, the result is null.
	/// </summary>
	public override List<Point3d> OnGetGripPoints()
	{
		if (!canBeMoved() || Is2dExactProjection)
			return null;

		if (this.GetSchematicInstanceDrawType() == KmObject.KmSchematicDrawType.kLine)
		{
			var vi = HostViewInst;

			if (vi != null && vi.IsSchematic)
			{
				var start = GetStart();
				var end = GetEnd();
				return new List<Point3d> { start, end };
			}
		}

		return null;
	}

	public override void OnMoveGripPoints(List<int> indexes, Vector3d offset, bool bStretch)
	{
		// Only stretch moves of line schematic instances in a schematic view change anything. Each
		// end moves by offset only if its index is listed and TryModify(true) succeeds.
		if (!bStretch)
			return;

		if (this.GetSchematicInstanceDrawType() != KmObject.KmSchematicDrawType.kLine)
			return;

		var vi = HostViewInst;

		if (vi == null || !vi.IsSchematic)
			return;

		var oldStart = GetStart();
		var oldEnd = GetEnd();
		var oldLength = oldStart.DistanceTo(oldEnd);
		var newStart = oldStart;
		var newEnd = oldEnd;

		if (indexes.Contains(0) && TryModify(true))
			newStart += offset;

		if (indexes.Contains(1) && TryModify(true))
			newEnd += offset;

		// With a null ID the new ECS is found by applying the new ends. The ends are then put back
		// to the old ones so DbEntity.Transform starts from the old placement, and the new ends
		// are set once more.
		if (ID.IsNull)
		{
			var oldEcs = _GetECS();
			SetStartEnd(newStart, newEnd, true, true);
			UpdateStdItemsLength_ForDimType(false);
			var newEcs = _GetECS();
			// The result is newEcs × oldEcs⁻¹, which maps the old placement onto the new one.
			var tfm = oldEcs.Inverse();
			tfm = tfm.PreMultiplyBy(newEcs);
			SetStartEnd(oldStart, oldEnd, true, true);
			DbEntity.Transform(tfm);
			SetStartEnd(newStart, newEnd, true, true);
		}
		else
		{
			SetStartEnd(newStart, newEnd, true, true);
			UpdateStdItemsLength_ForDimType(false);
		}

		// The length change is passed as a signed delta: old 1000 and new 1200 calls
		// SetCuttingLength(200). Nothing is passed when KmUtil.Equ finds the lengths equal.
		var newLength = newStart.DistanceTo(newEnd);

		if (!KmUtil.Equ(newLength, oldLength))
			SetCuttingLength(newLength - oldLength);

		DbEntity.Update();
	}

	/// <summary>
	/// Works in the object's ECS, so the offset and the grip position are taken through the inverse
	/// ECS. Grip ids below 2 slide along boundary segment 0 and the rest along segment 2. The
	/// dragged point is projected onto that segment, so the cutter vertex stays on the bounding
	/// polyline.
	/// </summary>
	private void MoveTrimGripHandler(KmObjectInstance obj, McBaseGrip grip, Vector3d offset)
	{
		obj.GetECS(out var ecs);
		offset = offset.TransformBy(ecs.Inverse());
		var cutterPoly = obj.m_cutterPoly.Clone() as Polyline3d;
		cutterPoly.Points.GetGripPoints(out var allGrips);
		var gridInd = grip.Id;
		var posInObjCS = grip.Position.TransformBy(ecs.Inverse()) + offset;
		var mainBoundaryArea = obj.GetBoundingPolyline();
		var curveInd = gridInd < 2 ? 0u : 2u;
		var segToMove = mainBoundaryArea.Segments.GetSegAt(curveInd, false);
		var projection = segToMove.ClosestPointTo(posInObjCS, KmUtil.Tol);
		// projMove runs from the cutter vertex to the projection; a zero-length move leaves
		// everything untouched.
		var projMove = projection - allGrips[gridInd];

		if (projMove.IsZeroLength(KmUtil.Tol))
			return;

		cutterPoly.Points.MoveGripPointsAt(new[] { gridInd }, projMove);
		var origin = segToMove as LineSeg3d;
		var changedSeg = cutterPoly.Segments.GetSegAt(curveInd, false) as LineSeg3d;
		
		if (origin is null || changedSeg is null)
			return;

		var originDir = origin.Direction;
		var changedDir = changedSeg.Direction;

		if ((originDir.DotProduct(changedDir) < 0) || changedSeg.StartPoint.IsEqualTo(changedSeg.EndPoint, KmUtil.Tol))
			// dir was changed - seg mirrored or become length of zero
			// so cannot move
			cutterPoly = obj.m_cutterPoly.Clone() as Polyline3d;
		
		// When the move was rejected, cutterPoly is again a copy of the old cutter, so the stored
		// cutter keeps its shape while still being replaced and redrawn.
		obj.TryModify();
		obj.m_cutterPoly = cutterPoly.Clone() as Polyline3d;
		obj.DbEntity.Update();
	}

	/// <summary>
	/// Adds two grips around the projected start point in display coordinates. One is a draggable
	/// arrow along the current turned horizontal view direction, bound to TurnGripHandler. The
	/// other is a button placed diagonally, bound to Grip90TurnHandler. Nothing is added if info or
	/// the host view is null.
	/// </summary>
	private void Set2dTurnGrips(GripPointsInfo info, Point3d prj_spt_dcs)
	{
		if (info is null)
			return;
		var vi = HostViewInst;
		if (vi == null)
			return;
		vi.GetViewDirs_dcs(out var hView, out var vView);
		var xView = hView.CrossProduct(vView);
		var curHView = hView;
		var curVView = vView;
		// The view axes are rotated about the view normal by the stored turn angle only when it is
		// nonzero, so the drag grip follows the profile's current turn.
		var bCurrTurned = Util.FNE(0.0, m_rSchematicProfileTurnAngle);

		if (bCurrTurned)
		{
			curHView = curHView.RotateBy(m_rSchematicProfileTurnAngle, xView);
			curVView = curVView.RotateBy(m_rSchematicProfileTurnAngle, xView);
		}

		double width = 0.0; double height = 0.0;

		if (m_presentType == KmObject.KmPresentType.kSchematic)
			GetSchematicProfileBounds(out width, out height);
		else
			GetExactProfileBounds(out width, out height);

		// The drag grip's distance depends on alignment: left alignments use 1.25×width, middle
		// ones 0.75×width, right ones 0.25×width, and other types use 0. This is then raised to at
		// least GripGridStep; for example, width 200 left-aligned gives 250.
		double hShift = 0.0;

		switch (m_alignType)
		{
			case KmObject.KmAlignmentType.kLeftTop:
			case KmObject.KmAlignmentType.kLeftMiddle:
			case KmObject.KmAlignmentType.kLeftBottom:
				hShift = width * 1.25;
				break;
			case KmObject.KmAlignmentType.kCenter:
			case KmObject.KmAlignmentType.kTopMiddle:
			case KmObject.KmAlignmentType.kBottomMiddle:
				hShift = width * 0.75;
				break;
			case KmObject.KmAlignmentType.kRightTop:
			case KmObject.KmAlignmentType.kRightMiddle:
			case KmObject.KmAlignmentType.kRightBottom:
				hShift = width * 0.25;
				break;
		}

		var pnt1 = prj_spt_dcs + curHView * Util.Max(hShift, info.GripGridStep);

		var color = Renlelia.GUI.Controls.McsPropertyGrid.Secondary.McEntityComboBox.ColorGreen;
		var gripRotate = new McSmartGrip<KmObjectInstance>(pnt1, McBaseGrip.GripAppearance.Arrow, 0.0, "", color)
		{
			AltPosition = prj_spt_dcs,
			DrawRubber = true,
			AlignCamera = true,
		};
		gripRotate.MoveGrip += TurnGripHandler;
		info.AppendGrip(gripRotate);

		// The button sits at max(1.25 × the larger of width and height, grid step) along both
		// unturned view directions; a 200×100 profile with step 10 gives 250 along each.
		var maxSize = Util.Max(width, height);
		maxSize = Util.Max(maxSize * 1.25, info.GripGridStep);
		var pnt2 = prj_spt_dcs + hView * maxSize + vView * maxSize;
		var gripRotate90 = new McSmartGrip<KmObjectInstance>(pnt2, McBaseGrip.GripAppearance.Arrow, Math.PI, "", color)
		{
			Type = McBaseGrip.GripType.Button,
			AlignCamera = true
		};
		gripRotate90.OnCommand += Grip90TurnHandler;
		info.AppendGrip(gripRotate90);
	}

	/// <summary>
	/// The new angle runs from hView to the pivot-to-dragged-position vector, measured about the
	/// view normal. It is applied only when it differs from the stored angle.
	/// </summary>
	private void TurnGripHandler(KmObjectInstance obj, McBaseGrip grip, Vector3d offset)
	{
		if (offset.IsZeroLength())
			return;

		var vi = obj.HostViewInst;
		if (vi == null)
			return;
		vi.GetViewDirs_dcs(out var hView, out var vView);
		var vViewNorm = hView.CrossProduct(vView);

		var pntC = grip.AltPosition;
		var pnt2 = grip.Position;
		// The grip's new position is taken, so the angle is measured from the pivot to where the
		// grip was dragged.
		pnt2 += offset;
		var dir2 = pnt2 - pntC;
		var ang1 = hView.GetAngleTo(dir2, vViewNorm);

		if (Util.FNE(ang1, m_rSchematicProfileTurnAngle))
		{
			obj.TryModify();

			// With a null ID the entity is also rotated by the angle difference, about the ECS
			// XY-plane normal through the start point.
			if (obj.ID.IsNull)
			{
				obj.GetECS(out var ecs);
				var pln1 = Plane3d.XYPlane;
				pln1.TransformBy(ecs);
				var pBeg = GetStart();
				var mt = Matrix3d.Rotation(ang1 - m_rSchematicProfileTurnAngle, pln1.Normal, pBeg);
				obj.DbEntity.Transform(mt);
			}

			obj.m_rSchematicProfileTurnAngle = ang1;
			obj.m_bPosChanged = true;
			obj.DbEntity.Update();
		}
	}

	/// <summary>
	/// Adds a quarter turn, then subtracts full turns while the angle exceeds 2π: 1.75π becomes
	/// 2.25π and then 0.25π. An angle of exactly 2π is kept.
	/// </summary>
	private void Grip90TurnHandler(KmObjectInstance obj, int commandId, McBaseGrip grip)
	{
		obj.TryModify();
		obj.m_rSchematicProfileTurnAngle += Math.PI / 2;

		while (obj.m_rSchematicProfileTurnAngle > 2 * Math.PI)
			obj.m_rSchematicProfileTurnAngle -= 2 * Math.PI;

		obj.m_bPosChanged = true;
		obj.DbEntity.Update();
	}

	/// <summary>
	/// Runs a point jig from the start point and previews the object rotated about ECS Z through
	/// the start by the cursor's angle in the ECS XY plane. Returns false if the jig does not end
	/// normally; otherwise returns the result of SetCorrRotAng.
	/// </summary>
	public bool RotateProfile()
	{
		var dCurrCorrRotAng = CorrRotAng;
		var dAngle = dCurrCorrRotAng;
		var stPnt = GetStart();
		this.GetECS(out var mtEcs);
		Point3d pos1 = default;
		Vector3d dirX = default;
		Vector3d tmpDir = default;
		Vector3d dirZ = default;
		mtEcs.GetCoordinateSystem(ref pos1, ref dirX, ref tmpDir, ref dirZ);
		// pln1 is the ECS XY plane; in the jig, the cursor is projected onto it along the view
		// normal.
		var pln1 = new Plane3d(pos1, dirX, tmpDir);
		var dSelectDirection = 0.0;
		var previewSrcGeoms = KmGenericObjects.GetKmObjectGeoms(this, true);
		var bResult = true;
		var tg = new McTransientGraphics();
		var jig = new InputJig { For3d = true };

		jig.MouseMove = (s, e) =>
		{
			var viewDir = e.ViewPlane!.Normal;
			Point3d pntPlnInt = default;
			if (!pln1.IntersectWith(new Line3d(e.Point, viewDir), out pntPlnInt))
				return;
			dAngle = dCurrCorrRotAng;
			var vec1 = pntPlnInt - stPnt;
			// есть проблема если выбрать пошире объект или пошире его расстояние будет слишком маленьким
			// т.к. в плоскости мира мы считаем направление курсора относ. начальной точки,
			var ang = dirX.GetAngleTo(vec1, dirZ);
			this.GetECS(out mtEcs);
			var mtRot = Matrix3d.Rotation(ang, dirZ, stPnt);
			mtEcs = mtEcs.PreMultiplyBy(mtRot);
			var vwGeoms = new List<EntityGeometry>();
			foreach (var srcGeom in previewSrcGeoms)
			{
				var geom = new EntityGeometry(srcGeom);
				geom.TransformBy(mtEcs);
				geom.Color = System.Drawing.Color.Blue;

				if (geom.Image3D != null)
				{
					geom.Image3D.FacesSimpleColor = geom.Color;
					geom.Image3D.EdgesColor = geom.Color;
				}
				vwGeoms.Add(geom);
			}
			tg.HideAll();
			tg.Show(vwGeoms);
			dAngle = dAngle + ang;

			// dSelectDirection keeps the last cursor angle only while nothing is typed, and is
			// later used to mirror a typed value.
			if (string.IsNullOrEmpty((s as InputJig).GetCommand().UserInput))
				dSelectDirection = ang;
		};

		if (jig.GetPoint(Resources.Strings.SpecifyRotationAngle, stPnt).Result == InputResult.ResultCode.Normal)
		{
			// Typed input is converted with Util.AtoR and added to the current correction. If the
			// last cursor angle exceeded π, the result becomes 2π − angle. Without typed input,
			// dAngle keeps the last cursor-based value.
			if (Util.ToDoubleEx(jig.GetCommand().UserInput, out double jigCorrection))
			{
				jigCorrection = Util.AtoR(jigCorrection);
				dAngle = dCurrCorrRotAng + jigCorrection;

				if (Util.FGT(dSelectDirection, Math.PI, KmUtil.dTol))
					dAngle = 2 * Math.PI - dAngle;
			}

			bResult = SetCorrRotAng(Util.RtoA(dAngle));
		}
		else
		{
			bResult = false;
		}
		tg.HideAll();

		return bResult;
	}

	/// <summary>
	/// Adds one grip per cutter vertex, with the vertex index as grip id for MoveTrimGripHandler.
	/// Vertices within 0.1 of the start or end, expressed in the last calculation frame, are
	/// shifted 3.5 grid steps along X: negative at the start and positive at the end.
	/// </summary>
	private void SetTrimGrips(GripPointsInfo info)
	{
		if (!IsShowCutGrips)
			return;

		// При создании объекта m_cutterPoly задается
		if (m_cutterPoly.Points.Count < 1)
			UpdateCutterPolyline();

		var cutterPoly = m_cutterPoly.Clone() as Polyline3d;
		this.GetECS(out var mt);
		var mtRotate180 = Matrix3d.Rotation(Math.PI * 2, Vector3d.ZAxis, Point3d.Origin);
		var mtTemp = mt.PreMultiplyBy(mtRotate180);
		cutterPoly.Points.GetGripPoints(out var gripPoints);

		var start = GetStart();
		var end = GetEnd();
		var startInECSprojLast = start.TransformBy(m_lastCalcTfm.Inverse());
		var endInECSprojLast = end.TransformBy(m_lastCalcTfm.Inverse());
		var tol = new McTolerance(0.1);
		var shift = new Vector3d(info.GripGridStep * 3.5, 0, 0);

		for (int i = 0; i < gripPoints.Count; i++)
		{
			var pt = gripPoints[i];
			if (startInECSprojLast.IsEqualTo(pt, tol))
				pt -= shift;
			else if (endInECSprojLast.IsEqualTo(pt, tol))
				pt += shift;
			var gripPnt = pt.TransformBy(mtTemp);

			var curGrip = new McSmartGrip<KmObjectInstance>(i, gripPnt, MoveTrimGripHandler);
			info.AppendGrip(curGrip);
		}
	}

	/// <summary>
	/// grip.Id indexes the fragment, and only the ECS X of the offset is used. A grip found at the
	/// fragment start (within 2e-3) moves the start: distance grows and length shrinks, so distance
	/// 100, length 50 and dx 10 become 110 and 40. An end grip changes only the length.
	/// </summary>
	private void MoveCutFragmentsGrip(KmObjectInstance obj, McBaseGrip grip, Vector3d offset)
	{
		if (obj.m_2DCuttingFragments.Count < 1)
			return;

		var curFragment = obj.m_2DCuttingFragments[grip.Id];
		if (curFragment is null)
			return;

		obj.GetECS(out var objEcs);
		var offSetInEcs = offset.TransformBy(objEcs.Inverse());
		var gripPosInObjEcs = grip.Position.TransformBy(objEcs.Inverse());

		var geoms = GetCutGeom();
		var gripPoints = curFragment.GetGripPointsFromGeoms(geoms);
		var gripOnStart = false;
		if (gripPosInObjEcs.IsEqualTo(gripPoints[0], new McTolerance(2e-3)))
			gripOnStart = true;

		var backUpDist = curFragment.DistToFragment;
		var backUpLength = curFragment.LengthFragment;
		var offstLength = offSetInEcs.X;
		var fragmIntersects = false;
		var dirsDiffers = false;
		obj.TryModify();
		if (gripOnStart)
		{
			// move distance and decrease length
			curFragment.DistToFragment += offstLength;
			curFragment.LengthFragment -= offstLength;
		}
		else
		{
			// increase length
			curFragment.LengthFragment += offstLength;
		}

		var initDir = gripPoints[1] - gripPoints[0];
		var curGripPts = curFragment.GetGripPointsFromGeoms(geoms);
		var curDir = curGripPts[1] - curGripPts[0];
		if (initDir.DotProduct(curDir) < 0)
		{
			// dir was changed - fragm was mirrored
			// so remove it
			dirsDiffers = true;
		}
		// A fragment whose direction flipped is removed. One that now intersects another fragment
		// gets its backed-up distance and length restored.
		if (!dirsDiffers && m_2DCuttingFragments.Count > 1)
		{
			var fragmCopies = new List<ObjInsCutterFragment>(m_2DCuttingFragments);
			fragmCopies.RemoveAt(grip.Id);
			if (curFragment.IntersectWithOtherFragments(fragmCopies))
				fragmIntersects = true;
		}

		if (dirsDiffers)
		{
			obj.m_2DCuttingFragments.RemoveAt(grip.Id);
			curFragment = null;
			obj.DbEntity.Update();
			return;
		}

		if (fragmIntersects)
		{
			curFragment.DistToFragment = backUpDist;
			curFragment.LengthFragment = backUpLength;
		}
		obj.DbEntity.Update();
	}

	/// <summary>
	/// Adds two grips per fragment, both carrying fragment index j, so MoveCutFragmentsGrip tells
	/// start from end by position. Each direction is ECS Y rotated about ECS Z: by π for the start
	/// grip and by 2π for the end grip.
	/// </summary>
	private void SetCutFragmentsGrips(GripPointsInfo info)
	{
		if (m_2DCuttingFragments.Count < 1)
			return;

		var geoms = GetCutGeom();

		this.GetECS(out var objEcs);

		for (int j = 0; j < m_2DCuttingFragments.Count; j++)
		{
			var points = m_2DCuttingFragments[j].GetGripPointsFromGeoms(geoms);
			var ptOnStart = points[0].TransformBy(objEcs);
			var ptOnEnd = points[1].TransformBy(objEcs);

			var gripOnStart = new McSmartGrip<KmObjectInstance>(j, ptOnStart, MoveCutFragmentsGrip);
			var gripOnEnd = new McSmartGrip<KmObjectInstance>(j, ptOnEnd, MoveCutFragmentsGrip);
			var normZ = Vector3d.ZAxis.TransformBy(objEcs);
			gripOnStart.Appearance = McBaseGrip.GripAppearance.Standard;
			gripOnStart.Direction = Vector3d.YAxis.TransformBy(objEcs).RotateBy(Math.PI, normZ);
			gripOnEnd.Appearance = McBaseGrip.GripAppearance.Standard;
			gripOnEnd.Direction = Vector3d.YAxis.TransformBy(objEcs).RotateBy(Math.PI * 2, normZ);

			info.AppendGrip(gripOnStart);
			info.AppendGrip(gripOnEnd);
		}
	}

	/// <summary>
	/// Ids are collected first and removed in a second pass, so the Cuttings list is not changed
	/// while it is being indexed.
	/// </summary>
	private void RemoveEmptyCuttings()
	{
		var emptyCuttingIds = new List<McObjectId>();

		for (int i = 0; i < CuttingService.Cuttings.Count; i++)
		{
			if (CuttingService.Cuttings[i] is Km3dCuttingByPlane cutting && cutting.IsEmpty)
				emptyCuttingIds.Add(cutting.ID);
		}

		foreach (var id in emptyCuttingIds)
			CuttingService.RemoveCuttingTool(id);
	}

	/// <summary>
	/// The dragged position is taken along the view direction onto the plane through the grip that
	/// is normal to the axis. That point's ECS X and Y go to SetBendPoint. Nothing changes when
	/// there is no active document or no intersection.
	/// </summary>
	private void BendGripHandler(KmObjectInstance obj, McBaseGrip grip, Vector3d offset)
	{
		// Прекращаем перетаскивать ручку для изгиба, если
		// бросаем что-то на область меню
		var vecUcs = obj.GetEnd() - obj.GetStart();

		if (McDocument.ActiveDocument == null)
			return;

		var plane = new Plane3d(grip.Position, vecUcs);
		var ucsBendPointPos_dcs = grip.Position + offset;
		var vecUcsAligned = KmUtil.GetLookDir(DbEntity);

		Point3d intersectionPoint = default;
		if (!plane.IntersectWith(new Line3d(ucsBendPointPos_dcs, vecUcsAligned), out intersectionPoint))
			return;

		obj.GetECS(out var ecs);
		var ecsBendAlignFrom = intersectionPoint.TransformBy(ecs.Inverse());

		obj.SetBendPoint(ecsBendAlignFrom.X, ecsBendAlignFrom.Y);

		obj.DbEntity.Update();
	}

	/// <summary>
	/// Acts only in 3D with cut grips shown. It creates or clears the transient graphics, makes
	/// sure start and end plane cuttings exist, then adds a perpendicular grip and two rotation
	/// grips for each cutting.
	/// </summary>
	private void Set3dTrimGrips(GripPointsInfo info)
	{
		if (!Is3d || !IsShowCutGrips)
			return;

		if (m_tg == null)
			m_tg = new McTransientGraphics();
		else
			m_tg.HideAll();

		Action<Km3dCuttingByPlane> setup_3dCutting = (c) =>
		{
			CuttingPlanePerpProfileAxis(info, c);
			RotateCuttingPlaneGrip(info, c, true);
			RotateCuttingPlaneGrip(info, c, false);
		};

		GetOrCreateStartEndCuttings(out var allCuttings);

		foreach (Km3dCuttingByPlane c in allCuttings)
			setup_3dCutting.Invoke(c);
	}

	/// <summary>
	/// Lists every plane cutting in CuttingService, sorted by CutFromEnd. If no start cutting or no
	/// end cutting exists, a new zero-depth one with grips is added to this object and to the list.
	/// When several share a side, all are listed but the last one seen is tracked.
	/// </summary>
	private void GetOrCreateStartEndCuttings(out List<Km3dCuttingByPlane> allCuttings)
	{
		Km3dCuttingByPlane startCutting = null;
		Km3dCuttingByPlane endCutting = null;
		allCuttings = new List<Km3dCuttingByPlane>();

		foreach (Km3dCuttingTool c in CuttingService.Cuttings)
		{
			if (c is Km3dCuttingByPlane plane)
			{
				if (plane.CutFromEnd)
				{
					endCutting = plane;
					allCuttings.Add(plane);
				}

				if (!plane.CutFromEnd)
				{
					startCutting = plane;
					allCuttings.Add(plane);
				}
			}
		}

		if (startCutting == null)
		{
			startCutting = new Km3dCuttingByPlane
			{
				CutFromEnd = false,
				DepthOfCut1 = 0,
				ShowGrips = true,
			};
			startCutting.AddToObject(this);
			allCuttings.Add(startCutting);
		}

		if (endCutting == null)
		{
			endCutting = new Km3dCuttingByPlane
			{
				CutFromEnd = true,
				DepthOfCut1 = 0,
				ShowGrips = true,
			};
			endCutting.AddToObject(this);
			allCuttings.Add(endCutting);
		}
	}
	private Vector3d GetAlignOffset_lcs_4Grips(KmObject.KmAlignmentType alignType, BoundBlock bound_lcs = null)
	{
		// With no bound the returned vector is Vector3d.Identity; the cases shift by half a
		// bound direction toward the chosen side, and kCenter gets no case.
		var ret = Vector3d.Identity;

		if (bound_lcs == null)
			return ret;

		// Direction1 and Direction2 shift by ±half: Direction1 positive for left and negative for
		// right, Direction2 negative for top and positive for bottom. kRightTop with Direction1
		// (100,0,0) and Direction2 (0,40,0) gives (-50,-20,0).
		switch (alignType)
		{
			case KmObject.KmAlignmentType.kTopMiddle:
				ret = bound_lcs.Direction2 * (-1.0) * 0.5;
				break;
			case KmObject.KmAlignmentType.kBottomMiddle:
				ret = bound_lcs.Direction2 * 0.5;
				break;
			case KmObject.KmAlignmentType.kLeftBottom:
				ret = bound_lcs.Direction2 * 0.5 + bound_lcs.Direction1 * 0.5;
				break;
			case KmObject.KmAlignmentType.kRightBottom:
				ret = bound_lcs.Direction2 * 0.5 + bound_lcs.Direction1 * (-1.0) * 0.5;
				break;
			case KmObject.KmAlignmentType.kRightMiddle:
				ret = bound_lcs.Direction1 * (-1.0) * 0.5;
				break;
			case KmObject.KmAlignmentType.kLeftMiddle:
				ret = bound_lcs.Direction1 * 0.5;
				break;
			case KmObject.KmAlignmentType.kRightTop:
				ret = bound_lcs.Direction1 * (-1.0) * 0.5 + bound_lcs.Direction2 * (-1.0) * 0.5;
				break;
			case KmObject.KmAlignmentType.kLeftTop:
				ret = bound_lcs.Direction1 * 0.5 + bound_lcs.Direction2 * (-1.0) * 0.5;
				break;
		}

		return ret;
	}
}
