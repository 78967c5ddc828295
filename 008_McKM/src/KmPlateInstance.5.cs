/*
 * Builds the grips a plate instance shows for editing and applies the edits when those grips are
 * dragged. GetGripPoints is the entry point: it returns no grips in some states, sends curved
 * plates to GetGripForCurvedPlate, gives aligned plates contour grips or one origin grip, and
 * gives aligned-3d plates origin, direction and size grips taken from a four-point profile. Grip
 * positions are computed in the plate's local system and moved into world space by the ECS matrix;
 * the modify callbacks transform the drag offset back by the inverse before editing contours.
 * Contour edits are written back through _SetLoops_xy, Loops_xy or SetLoopsForCurvedPlate, and
 * transform-based edits raise m__bInPlaceObject around OnTransform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using McKM;
using Pelvira;
using Pelvira.DatabaseServices.AsdkPropertyes;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.DataServices;
using System.Drawing;
using Renlelia.GUI.Controls.McsPropertyGrid.Secondary;
using Pelvira.CustomObjectBase;
using System.Windows;
using KmPlate = McKM.KmPlate;
using System.Reflection.Emit;
using Renlelia.GUI.Controls.McsPropertyGrid.Model;
using System.Security.Cryptography;
using Pelvira.DatabaseServices.AsdkExtremes;
using RenleliaProject;


namespace McKM
{
	public partial class KmPlateInstance : McOverlappedBase, Mc3D.I3dQueryable, IMcDynamicProperties, DataServices.IAreaObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions, Mc3D.IKmPlate
	{
		#region Grips
		/// <summary>
		/// Returns false for non-curved plates; otherwise adds origin grip id 0 at the world-space
		/// center of the first geometry's bounding block, then the grips for the current view side,
		/// and returns true.
		/// </summary>
		private bool GetGripForCurvedPlate(GripPointsInfo info)
		{
			if (this.m_contourType != Mc3D.KmContourType.kCurved)
				return false;

			Matrix3d mtxEcs;
			this.GetECS(out mtxEcs);

			var geom = GetCurvedPlateGeometry();

			// Only the first geometry's bounding block is used, both for the origin grip and for
			// the side-view direction grip.
			BoundBlock block = geom[0].BndBlock;

			Point3d orign = block.Center.TransformBy(mtxEcs);

			//grip для грани
			if (this.m_polyExternalContour_xy.Segments.Count == 1)
			{
				// When the external contour is one straight segment, the origin is shifted by
				// m_rThickness along a perpendicular to that line, e.g. a thickness of 10 moves it
				// 10 units off the line.
				LineSeg3d line = this.m_polyExternalContour_xy.Segments[0] as LineSeg3d;
				if (line != null)
				{
					Vector3d perpVector = line.Direction.GetPerpendicularVector();
					orign = orign + perpVector * this.m_rThickness;
				}
			}

			info.AppendGrip(new McSmartGrip<KmPlateInstance>(0,
					orign, ModifyOriginGrip));

			// Top and bottom views edit the contour in plan; any other view side gets a direction
			// grip plus hole grips.
			if (this.m_viewSide == KmPlate.OrientationType.Bottom || this.m_viewSide == KmPlate.OrientationType.Top)
			{
				AddGripsForTopViewCurvedPlate(info);
			}
			else
			{
				AddGripsForSideAndFrontViewCurvedPlate(info, block);
			}

			return true;
		}

		/// <summary>
		/// Poly plates get grips on every external-contour vertex (contour index -1); primitive
		/// plates get only end grips, whose ids ModifyPolyPrimitive later compares against 1 and
		/// points.Count.
		/// </summary>
		private void AddGripsForTopViewCurvedPlate(GripPointsInfo info)
		{
			Matrix3d mtxEcs;
			this.GetECS(out mtxEcs);

			if (m_curvedType == CurvedType.Poly)
			{
				GetGripsForContour(info, m_polyExternalContour_xy, -1);
				return;
			}

			// Equal consecutive vertices are dropped here, the same way ModifyPolyPrimitive reads
			// the points, so grip ids and point indices stay in step.
			m_polyExternalContour_xy.Points.GetGripPoints(out List<Point3d> points, Polyline3d.GripPointsMode.RemoveEqualVertexes);

			int count = points.Count;

			// An open primitive whose ends coincide within KmUtil.Tol is reduced to a single grip,
			// so two grips never sit on the same spot.
			if(count > 1 && m_curvedType == CurvedType.PrimitiveOpen)
				if (points.First().IsEqualTo(points.Last(), KmUtil.Tol))
				{
					Point3d first = points.First();
					points.Clear();
					points.Add(first);
					count = 1;
				}
			// Only the first and last points get grips, with ids i + 1; five points give grips 1
			// and 5.
			for (int i = 0; i < count; i++)
			{
				if (i != 0 && i != count - 1)
					continue;
				Point3d point = points[i].TransformBy(mtxEcs);
				McSmartGrip<KmPlateInstance> gripPnt = new McSmartGrip<KmPlateInstance>(i + 1, point, ModifyPolyPrimitive);
				info.AppendGrip(gripPnt);
			}
		}

		/// <summary>
		/// Side and front views get a cross-shaped direction grip at the bounding block's max-X,
		/// min-Y corner, then grips for every hole of the current view's contours.
		/// </summary>
		private void AddGripsForSideAndFrontViewCurvedPlate(GripPointsInfo info, BoundBlock plateBound)
		{
			Matrix3d mtxEcs;
			this.GetECS(out mtxEcs);

			Color gripColor = McEntityComboBox.ColorGreen;
			Point3d[] minMax = plateBound.GetMinMaxPoints();

			Vector3d direction = new Vector3d(minMax[1].X - minMax[0].X, 0, 0);

			Vector3d height = new Vector3d(0, minMax[1].Y - minMax[0].Y, 0);

			Point3d directionPoint = minMax[0] + direction;

			directionPoint = directionPoint.TransformBy(mtxEcs);

			McSmartGrip<KmPlateInstance> gripDirection = new McSmartGrip<KmPlateInstance>(directionPoint,
					McBaseGrip.GripAppearance.Cross, 0, "", gripColor, ModifyDirectionGrip);

			// The alternate position, the block center lowered by half the Y extent, is the anchor
			// the rubber band is drawn from.
			gripDirection.AltPosition = plateBound.Center.TransformBy(mtxEcs) - height / 2;
			gripDirection.DrawRubber = true;
			gripDirection.AlignCamera = true;
			info.AppendGrip(gripDirection);

			int i = 0;
			// Holes are numbered from 0 in enumeration order; ModifyHoleOriginGrip uses that
			// number to index the internal loops.
			foreach (var cntr in m_orientationContoursForCurvedPlate[m_viewSide].HolesContours)
			{
				GetGripsForContour(info, cntr, i);
				i++;
			}
		}

		public void GetGrips(GripPointsInfo info)
		{
			this.GetGripPoints(info);
		}

		/// <summary>
		/// Returns false with no grips under MechPro, when IsProjectOk is false or when
		/// Is2dExactProjection is true; contour types other than curved, align and align3d return
		/// true with no grips.
		/// </summary>
		public override bool GetGripPoints(GripPointsInfo info)
		{
			if (KmMain.IsKmInMechPro)
				return false;

			if (!IsProjectOk)
				return false;

			if (Is2dExactProjection)
				return false;

			if (m_contourType == Mc3D.KmContourType.kCurved)
			{
				return GetGripForCurvedPlate(info);
			}

			Matrix3d rotMtx;
			this.GetECS(out rotMtx);

			// The ECS origin in world space is the plate origin and serves as the alternate
			// position of the aligned-3d grips.
			Point3d center = Point3d.Origin.TransformBy(rotMtx);

			if (m_contourType == Pelvira.Mc3D.KmContourType.kAlign)
			{
				// In front view the aligned plate is edited through its contours: the external one
				// as -1, holes as 0 to n-1.
				if (this.m_viewSide == KmPlate.OrientationType.Front)
				{
					GetGripsForContour(info, this.m_polyExternalContour_xy, -1);
					for (int i = 0; i < m_listPolyIntHoles_xy.Count; i++)
					{
						GetGripsForContour(info, this.m_listPolyIntHoles_xy[i], i);
					}
				}
				else
				{
					info.AppendGrip(new McSmartGrip<KmPlateInstance>(center, ModifyOriginGrip));
				}

				return true;
			}

			if (m_contourType != Pelvira.Mc3D.KmContourType.kAlign3d)
				return true;

			info.AppendGrip(new McSmartGrip<KmPlateInstance>(center, ModifyOriginGrip));

			Polyline3d align3dPartProfile = null;

			// Only the first geometry is used, and only when it is a polyline; its four corners
			// fix the direction and size grips.
			List<EntityGeometry> geometries = MakePlateGeometry(true, true);
			if (geometries != null && geometries.Count > 0)
			{
				EntityGeometry geom = (EntityGeometry)geometries[0];
				if (geom.GeometryType == GeometryType.Polyline)
				{
					align3dPartProfile = geom.Polyline;
				}
			}
			// The corner indices 0 to 3 and the parameters up to 3.5 below assume exactly four
			// points, so any other profile leaves only the origin grip.
			if (align3dPartProfile == null || align3dPartProfile.Points.Count != 4)
				return true;

			Color gripColor = McEntityComboBox.ColorGreen;

			// 3d rectangular plates keep their own alignment, separate from m_alignType.
			KmObject.KmAlignmentType ealign = Is3d ? m_alignTypeFor3dRectPlate : m_alignType;

			Point3d directionGripPoint = Point3d.Origin;
			// The direction grip goes on the corner or edge point that matches the alignment;
			// fractional parameters such as 1.5 pick points between corners for middle alignments,
			// and an unmatched alignment keeps Point3d.Origin, which the transform places on the
			// plate origin.
			switch (ealign)
			{
				case KmObject.KmAlignmentType.kLeftBottom:
				case KmObject.KmAlignmentType.kBottomMiddle:
					directionGripPoint = align3dPartProfile.Points[1];
					break;

				case KmObject.KmAlignmentType.kCenter:
				case KmObject.KmAlignmentType.kLeftMiddle:
					directionGripPoint = align3dPartProfile.EvalPoint(1.5);
					break;

				case KmObject.KmAlignmentType.kLeftTop:
				case KmObject.KmAlignmentType.kTopMiddle:
					directionGripPoint = align3dPartProfile.Points[2];
					break;

				case KmObject.KmAlignmentType.kRightTop:
					directionGripPoint = align3dPartProfile.Points[3];
					break;

				case KmObject.KmAlignmentType.kRightMiddle:
					directionGripPoint = align3dPartProfile.EvalPoint(3.5);
					break;

				case KmObject.KmAlignmentType.kRightBottom:
					directionGripPoint = align3dPartProfile.Points[0];
					break;
			}

			directionGripPoint = directionGripPoint.TransformBy(rotMtx);

			// Front view gets two grips: a cross that rotates the plate and a point that resizes
			// it, both anchored at the plate origin.
			if (this.m_viewSide == KmPlate.OrientationType.Front)
			{
				McSmartGrip<KmPlateInstance> gripDirection = new McSmartGrip<KmPlateInstance>(directionGripPoint,
					McBaseGrip.GripAppearance.Cross, 0, "", gripColor,
					ModifyDirectionGrip);
				gripDirection.AltPosition = center;
				gripDirection.DrawRubber = true;
				gripDirection.AlignCamera = true;
				info.AppendGrip(gripDirection);

				Point3d lengthWidthGripPoint = Point3d.Origin;
				// The size grip is placed on a corner chosen by the alignment.
				switch (ealign)
				{
					case KmObject.KmAlignmentType.kCenter:
					case KmObject.KmAlignmentType.kLeftMiddle:
					case KmObject.KmAlignmentType.kLeftBottom:
					case KmObject.KmAlignmentType.kBottomMiddle:
						lengthWidthGripPoint = align3dPartProfile.Points[2];
						break;
					case KmObject.KmAlignmentType.kLeftTop:
					case KmObject.KmAlignmentType.kTopMiddle:
						lengthWidthGripPoint = align3dPartProfile.Points[1];
						break;
					case KmObject.KmAlignmentType.kRightTop:
						lengthWidthGripPoint = align3dPartProfile.Points[0];
						break;
					case KmObject.KmAlignmentType.kRightMiddle:
					case KmObject.KmAlignmentType.kRightBottom:
						lengthWidthGripPoint = align3dPartProfile.Points[3];
						break;
				}

				lengthWidthGripPoint = lengthWidthGripPoint.TransformBy(rotMtx);

				McSmartGrip<KmPlateInstance>.MoveGripDelegate movelengthWidthGripDelegate;
				// 3d rectangular plates resize through a separate handler.
				if (Is3d)
					movelengthWidthGripDelegate = ModifyWidthLengthGripFor3dRectPlate;
				else
					movelengthWidthGripDelegate = ModifyWidthLengthGrip;
				McSmartGrip<KmPlateInstance> gripLengthWidth = new McSmartGrip<KmPlateInstance>(lengthWidthGripPoint,
					McBaseGrip.GripAppearance.Point, 0, "", gripColor,
					movelengthWidthGripDelegate);
				gripLengthWidth.AltPosition = center;
				gripLengthWidth.AlignCamera = true;
				info.AppendGrip(gripLengthWidth);
			}
			else if (this.m_viewSide == KmPlate.OrientationType.Top || this.m_viewSide == KmPlate.OrientationType.Bottom)
			{
				// Top and bottom views combine rotation and length into one point grip handled by
				// ModifyDirectionLengthGrip.
				McSmartGrip<KmPlateInstance> gripDirectionLength = new McSmartGrip<KmPlateInstance>(directionGripPoint,
					McBaseGrip.GripAppearance.Point, 0, "", gripColor,
					ModifyDirectionLengthGrip);
				gripDirectionLength.AltPosition = center;
				gripDirectionLength.DrawRubber = true;
				gripDirectionLength.AlignCamera = true;
				info.AppendGrip(gripDirectionLength);

			}
			else if (this.m_viewSide == KmPlate.OrientationType.Left || this.m_viewSide == KmPlate.OrientationType.Right)
			{
				Point3d directionWidthGripPoint = Point3d.Origin;
				// Left and right views combine direction and width into one grip whose point
				// depends on the alignment.
				switch (ealign)
				{
					case KmObject.KmAlignmentType.kLeftMiddle:
					case KmObject.KmAlignmentType.kLeftBottom:
						directionWidthGripPoint = align3dPartProfile.Points[3];
						break;
					case KmObject.KmAlignmentType.kCenter:
					case KmObject.KmAlignmentType.kBottomMiddle:
						directionWidthGripPoint = align3dPartProfile.EvalPoint(2.5);
						break;
					case KmObject.KmAlignmentType.kRightMiddle:
					case KmObject.KmAlignmentType.kRightBottom:
						directionWidthGripPoint = align3dPartProfile.Points[2];
						break;
					case KmObject.KmAlignmentType.kLeftTop:
						directionWidthGripPoint = align3dPartProfile.Points[0];
						break;
					case KmObject.KmAlignmentType.kTopMiddle:
						directionWidthGripPoint = align3dPartProfile.EvalPoint(0.5);
						break;
					case KmObject.KmAlignmentType.kRightTop:
						directionWidthGripPoint = align3dPartProfile.Points[1];
						break;
				}

				directionWidthGripPoint = directionWidthGripPoint.TransformBy(rotMtx);

				McSmartGrip<KmPlateInstance> gripDirectionWidth = new McSmartGrip<KmPlateInstance>(directionWidthGripPoint,
					McBaseGrip.GripAppearance.Point, 0, "", gripColor,
					ModifyDirectionWidthGrip);
				gripDirectionWidth.AltPosition = center;
				gripDirectionWidth.DrawRubber = true;
				gripDirectionWidth.AlignCamera = true;
				info.AppendGrip(gripDirectionWidth);
			}

			return true;
		}

		/// <summary>
		/// Returns false on null input. Works on a clone so the ECS transform never changes the
		/// stored contour, and passes the current grip count so new grip ids continue after the
		/// grips already added.
		/// </summary>
		private bool GetGripsForContour(GripPointsInfo info, Polyline3d contour, int idxContour)
		{
			if (info == null || null == contour)
				return false;

			Matrix3d rotMtx;
			this.GetECS(out rotMtx);

			Polyline3d poly = (Polyline3d)contour.Clone();
			poly.TransformBy(rotMtx);

			// Captured before any grip is appended, so the contour grips and the hole-origin grip
			// share the same base.
			int count = info.Grips.Count;
			var grips = McContourSmartGrip<KmPlateInstance>.GetGrips4Contour(poly, idxContour, count, this.MoveContourGrip);
			foreach (var grip in grips)
			{
				info.AppendGrip(grip);
			}

			// Only holes (index 0 or more) get an extra grip at their bounding-box center, with
			// vertex index -1, which drags the whole hole.
			if (idxContour >= 0)
			{
				Point3d pos = poly.OrthoBoundBlock().Center;
				McContourSmartGrip<KmPlateInstance> gripOrigin = new McContourSmartGrip<KmPlateInstance>(idxContour, -1, count, pos, ModifyHoleOriginGrip);
				info.AppendGrip(gripOrigin);
			}

			return true;
		}

		/// <summary>
		/// Moves one hole as a whole. A world offset is brought into plate space first: with the
		/// ECS turned 90° about Z, a drag of (10,0,0) becomes (0,-10,0).
		/// </summary>
		private void ModifyHoleOriginGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
		{
			McContourSmartGrip<KmPlateInstance> gContour = grip as McContourSmartGrip<KmPlateInstance>;
			if (gContour == null)
				return;

			Matrix3d rotMtx;
			plateInst.GetECS(out rotMtx);
			offset = offset.TransformBy(rotMtx.Inverse());

			LocationLoops loops = plateInst.GetLoopForCurrentView();

			// Returns without change when the grip's contour index is not below the number of
			// internal loops.
			if (loops.Internal.Count < gContour.IndexContour + 1)
				return;

			loops.Internal[gContour.IndexContour].TransformBy(Matrix3d.Displacement(offset));

			// Curved plates store loops per view, so they are written back through
			// SetLoopsForCurvedPlate; other plates use Loops_xy, and every instance is refreshed
			// afterwards.
			if (plateInst.ContourType == Mc3D.KmContourType.kCurved)
				plateInst.SetLoopsForCurvedPlate(new LocationLoops(loops.External, loops.Internal));
			else
				plateInst.Loops_xy = new LocationLoops(loops.External, loops.Internal);
			plateInst.UpdateAllInstances();
		}

		/// <summary>
		/// Moves external-contour vertex grip.Id - 1 (grip ids start at 1) by the local offset on a
		/// copy, and applies it only when IsIntersectCurvedPlate reports no crossing.
		/// </summary>
		private void ModifyPolyGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
		{
			Curve3d aa1 = plateInst.m_polyExternalContour_xy.Clone() as Curve3d; 

			Matrix3d rotMtx;
			plateInst.GetECS(out rotMtx);
			rotMtx = rotMtx.Inverse();

			Vector3d offsetLocal = offset.TransformBy(rotMtx);

			(aa1 as Polyline3d).Points.MoveGripPointsAt(new int[] { grip.Id - 1 }, offsetLocal, true, Polyline3d.GripPointsMode.RemoveEqualVertexes);
			if (!IsIntersectCurvedPlate(aa1 as Polyline3d))
				plateInst._SetLoops_xy(new LocationLoops((Polyline3d)aa1),
					contourType: plateInst.m_contourType);
		}

		/// <summary>
		/// Edits an end of a primitive contour. For open primitives, grip 1 moves the first segment
		/// and grip points.Count moves the last; for other primitives last equals first, so only
		/// grip 1 reacts.
		/// </summary>
		private void ModifyPolyPrimitive(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
		{
			if (plateInst == null)
				return;

			Matrix3d rotMtx;
			this.GetECS(out rotMtx);
			rotMtx = rotMtx.Inverse();

			Vector3d offsetLocal = offset.TransformBy(rotMtx);

			var poly = (Polyline3d)plateInst.m_polyExternalContour_xy.Clone();

			Point3d basePoint = Point3d.Origin;
			poly.Points.GetGripPoints(out List<Point3d> points, Polyline3d.GripPointsMode.RemoveEqualVertexes);

			int first = 1;
			int last = points.Count;
			if (m_curvedType != CurvedType.PrimitiveOpen)
				last = first;

			Vector3d normal = default;
			poly.IsClockWise(ref normal);
			double distance = 0;
			// Segment 0 belongs to the first grip and the last segment to the last grip.
			if (grip.Id == first || grip.Id == last)
			{
				basePoint = points[grip.Id - 1];
				int inxSegment = 0;
				if (grip.Id != first)
					inxSegment = poly.Segments.Count - 1;
				Curve3d segment = poly.Segments.GetSegAt(inxSegment); // 0 для first; count -1 для last

				if (segment is LineSeg3d)
				{
					var crvSegment = segment as LineSeg3d;
					bool isLastPoint = false;
					if (grip.Id == last)
						isLastPoint = true;

					Vector3d direction = (crvSegment.EndPoint - crvSegment.StartPoint);

					if (direction.IsZeroLength(KmUtil.Tol))
						return;

					Point3d newPoint = basePoint + offsetLocal;
					// The drag target is projected onto the infinite line of the end segment, so
					// an end can only slide along its segment.
					Point3d newPositionTestPoint = (new Line3d(basePoint, direction)).ClosestPointTo(newPoint, KmUtil.Tol);

					distance = newPositionTestPoint.DistanceTo(basePoint);
					normal = newPositionTestPoint - basePoint;

					if (normal.IsZeroLength(KmUtil.Tol))
						return;

					normal = normal.GetNormal(KmUtil.Tol);

					// The grip moves toward the inside of the segment when the last point moves
					// against the segment direction or the first point moves with it; changed
					// marks that shortening case.
					bool idCodirectional = normal.IsCodirectionalTo(direction);
					bool changed = false;
					if (isLastPoint && !idCodirectional)
						changed = true;
					else if (!isLastPoint & idCodirectional)
						changed = true;
					
					if (changed)
					{
						// If shortening would pass the segment's far end and other segments
						// remain, the whole end segment is removed instead.
						if (!crvSegment.IsOn(newPositionTestPoint, KmUtil.Tol)) // точка с учнтом смещения не попадает на линию сегмента
						{
							if (poly.Segments.Count > 1)
							{
								poly = RemoveSegmentByAt(poly, inxSegment);
								plateInst._SetLoops_xy(new LocationLoops(poly),
									contourType: plateInst.m_contourType);
								return;
							}
						}
					}
					else
					{
						// When lengthening, the extension is checked against the other segments;
						// if it hits one, distance is cut to reach that segment's start (last
						// grip) or end (first grip).
						LineSeg3d newSegment = new LineSeg3d(basePoint, newPositionTestPoint);
						Point3d intersectPoint = Point3d.Origin;
						if (IntersectWithLine(RemoveSegmentByAt(poly, inxSegment), out Curve3d intersect, newSegment))
						{
							if (isLastPoint)
							{
								intersect.HasStartPoint(out intersectPoint);
							}
							else
							{
								intersect.HasEndPoint(out intersectPoint);
							}
							distance = basePoint.DistanceTo(intersectPoint);
						}
					}
						
				}
				else if (segment is CircArc3d)
				{
					// An arc end is moved by trimming a full-circle copy of the arc at the drag
					// target's parameter, keeping the fixed end at its old angle.
					Point3d target = basePoint + offsetLocal;

					var crvArc = segment as CircArc3d;
					var copySegment = (segment as CircArc3d) as Curve3d;
					CircArc3d arctTest = copySegment.Clone() as CircArc3d;
					//1 Данное значение отражает состояние сегмента - true - если 1-индексная точка, иначе - false.
					bool firstPntForSegment = copySegment.StartPoint.IsEqualTo(basePoint);
					//внимание, если true то значит что к примеру endPoint = basePoint
					bool lastPntForSegment = copySegment.EndPoint.IsEqualTo(basePoint);

					//вычисляются координаты, куда теоритически поможет переместиться ручка.
					arctTest.SetAngles(0, 2 * Math.PI);
					double param = arctTest.ParamOf(target, Tolerance.Global);
					//Это делается для того чтобы понять, попадает ли точка target на сам сегмент дуги
					
					
					if (firstPntForSegment)
						arctTest.SetAngles(param, crvArc.EndAng);
					else if (lastPntForSegment)
					{
						arctTest.SetAngles(crvArc.StartAng, param);
					}
					// The old arc is removed and the trimmed arc appended; if the trimmed arc is
					// degenerate, the contour is written without it.
					var rr = RemoveSegmentByAt(poly, inxSegment);
					if (!arctTest.IsDegenerate(out GeEntityId id))
					{
						rr.Segments.AddSegment(arctTest);
						CurveCurveInt3d aa = new CurveCurveInt3d();
						// Any intersection reported for the new contour against itself cancels the
						// edit; otherwise the loops are written back and the entity updated, so
						// arcs never reach the vertex move below.
						aa.Set(rr, rr, Vector3d.ZAxis);
						if (aa.NumIntPoints > 0)
						{
							//два случая - первый - когда математика рассчитала так, что дуга пересекла первоначально себя же.
							//Второй случай - когда мы можем не выходить из функции в первом случае, если мы пройдём в проверку ниже
							return;
						}
					}
					plateInst._SetLoops_xy(new LocationLoops(rr),
									contourType: plateInst.m_contourType);
					plateInst.DbEntity.Update();
					return;
				}


				// Traced example: the last grip of a line from (0,0) to (100,0) dragged by (30,5)
				// projects to (130,0), distance 30 along +X, lengthening; with nothing hit, the
				// vertex moves to (130,0).
				poly.Points.MoveGripPointsAt(new int[] { grip.Id - 1 }, normal * distance);
				
				if (!IsIntersectCurvedPlate(poly))
					plateInst._SetLoops_xy(new LocationLoops(poly),
						contourType: plateInst.m_contourType);
			}
		}

		/// <summary>
		/// Builds a new polyline from every segment except the one at index; the source polyline is
		/// not changed, and an index out of range copies all segments.
		/// </summary>
		private Polyline3d RemoveSegmentByAt(Polyline3d oldPoly, int index)
		{
			Polyline3d pl = new Polyline3d();
			for (int i = 0; i < oldPoly.Segments.Count; i++)
			{
				if (i == index)
					continue;
				pl.Segments.AddCurve(oldPoly.Segments[i]);
			}
			return pl;
		}

		/// <summary>
		/// Checks the segments of a copy of poly, skipping any equal to the given arc, and returns
		/// true at the first arc or line that meets it; crv then holds the segment that was hit.
		/// </summary>
		public static bool IntersectWithCirc(Polyline3d poly, out Curve3d crv, CircArc3d intrsct)
		{
			crv = null;
			MultiPointIntersectionMode mode; 
			Point3d onePoint = default(Point3d), twoPoint = default(Point3d);
			foreach (Curve3d curv in ((Polyline3d)poly.Clone()).Segments)
			{
				crv = curv as Curve3d;
				if (crv.IsEqualTo(intrsct))
					continue;
				if (crv is CircArc3d)
				{
					bool inter = (crv as CircArc3d).IntersectWith(intrsct, out mode, out onePoint, out twoPoint, KmUtil.Tol);
					if (!inter)
						continue;
					return inter;
				}
				else if (crv is LineSeg3d)
				{
					LineSeg3d linSegment = crv as LineSeg3d;
					if (intrsct.IntersectWith(linSegment, out mode, out onePoint, out twoPoint, KmUtil.Tol))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Like IntersectWithCirc, but an arc that touches the line only at its first point, where
		/// that point is the line's start or end, does not count, so the segment joined at the
		/// dragged end is ignored; lines count when they cross or when they are colinear and
		/// overlap within tolerance.
		/// </summary>
		public static bool IntersectWithLine(Polyline3d poly, out Curve3d crv, LineSeg3d intrsct)
		{
			crv = null;
			MultiPointIntersectionMode mode;
			Point3d onePoint = default(Point3d), twoPoint = default(Point3d);
			foreach (Curve3d curv in ((Polyline3d)poly.Clone()).Segments)
			{
				if (curv.IsEqualTo(intrsct))
					continue;
				crv = curv as Curve3d;
				if (crv is CircArc3d)
				{
					bool inter = (crv as CircArc3d).IntersectWith(intrsct, out mode, out onePoint, out twoPoint, KmUtil.Tol);
					if (!inter)
						continue;
					if (intrsct.StartPoint.IsEqualTo(onePoint))
						continue;
					if (intrsct.EndPoint.IsEqualTo(onePoint))
						continue;
					return inter;
				}
				else if (crv is LineSeg3d)
				{
					LineSeg3d linSegment = crv as LineSeg3d;
					if (linSegment.IntersectWith(intrsct, out onePoint, KmUtil.Tol))
						return true;
					if (linSegment.IsColinearTo(intrsct, KmUtil.Tol))
					if (Util.FLE(linSegment.DistanceTo(intrsct, KmUtil.Tol), 0, KmUtil.dTol))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Projects a point along the current view direction onto the plate plane, taken as the ECS
		/// origin with the ECS Z axis as normal; the result is that of the plane-line intersection.
		/// </summary>
		public bool GetPointOnPlatePlane(Point3d pnt, out Point3d pointOnPlane)
		{
			Matrix3d componMtx;
			this.GetECS(out componMtx);

			Point3d orign;
			Vector3d xAxis, yAxis, zAxis;

			componMtx.GetCoordinateSystem(out orign, out xAxis, out yAxis, out zAxis);

			Plane3d plane = new Plane3d(orign, zAxis);

			Vector3d lookDir = KmUtil.GetLookDir(this.DbEntity);

			return plane.IntersectWith(new Line3d(pnt, lookDir), out pointOnPlane);
		}

		/// <summary>
		/// Moves the whole plate by the world offset; the flag stays raised only during OnTransform
		/// and is cleared before the entity update.
		/// </summary>
		private void ModifyOriginGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
		{
			plateInst.m__bInPlaceObject = true;

			plateInst.OnTransform(Matrix3d.Displacement(offset));

			plateInst.m__bInPlaceObject = false;
			plateInst.DbEntity.Update();

		}

		/// <summary>
		/// A zero drag returns before the flag is raised. The new direction rotates the plate about
		/// its ECS origin and Z axis, and the new length follows from the size of that direction.
		/// </summary>
		private void ModifyDirectionLengthGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
		{
			if (offset.IsZeroLength())
				return;

			plateInst.m__bInPlaceObject = true;

			Point3d center = grip.AltPosition;
			Point3d directionPoint = grip.Position;
			// The expression reduces to center + offset, so dir is exactly the drag offset.
			directionPoint = directionPoint + offset + (center - directionPoint);

			Vector3d dir = directionPoint - center;

			Matrix3d componMtx;
			this.GetECS(out componMtx);

			Point3d orign;
			Vector3d xAxis, yAxis, zAxis;

			componMtx.GetCoordinateSystem(out orign, out xAxis, out yAxis, out zAxis);

			double scale = componMtx.GetScale();

			double angle = xAxis.GetAngleTo(dir, zAxis);

			// For these six alignments the measured angle is turned by π before the rotation is
			// applied.
			switch (m_alignType)
			{
				case KmObject.KmAlignmentType.kLeftBottom:
				case KmObject.KmAlignmentType.kBottomMiddle:
				case KmObject.KmAlignmentType.kCenter:
				case KmObject.KmAlignmentType.kLeftMiddle:
				case KmObject.KmAlignmentType.kLeftTop:
				case KmObject.KmAlignmentType.kTopMiddle:
					angle += Math.PI;
					break;
				default:
					break;
			}

			plateInst.OnTransform(Matrix3d.Rotation(angle, zAxis, orign));

			// Length is the drag distance divided by the ECS scale, doubled for middle alignments:
			// a drag of 50 at scale 1 with kCenter gives a length of 100.
			double val = dir.Length / scale;

			switch (plateInst.AlignType)
			{
				case KmObject.KmAlignmentType.kCenter:
				case KmObject.KmAlignmentType.kTopMiddle:
				case KmObject.KmAlignmentType.kBottomMiddle:
					val *= 2;
					break;
				default:
					break;
			}
			plateInst.m__bInPlaceObject = false;
			plateInst.SetLength(val, true);
		}
        #endregion
    }
}
