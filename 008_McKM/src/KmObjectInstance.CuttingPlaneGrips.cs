/*
 * Creates the grips that let a user move or turn a planar cutting of a profile instance, and
 * handles dragging them. The grip builders work in the local system, where the profile is taken to
 * run along Z from the origin. They find where the cutting plane crosses a line parallel to the
 * profile axis, store the cutting's ID and the profile's start or end in the grip, and attach a
 * handler. Each handler finds the cutting again by that ID and projects the cursor along the
 * camera look direction. It then resets the plane's point or normal, shows a temporary length or
 * angle label through m_tg, includes the cutting in the joint and updates the entity. The file
 * also supplies grips for the bent extrusion path and the start/end tangent and normal vectors.
 */
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Text;
using Pelvira.Units;
using System.Collections.Generic;
using Math = System.Math;

namespace McKM
{
	public partial class KmObjectInstance : McOverlappedBase, Pelvira.Mc3D.I3dQueryable, Pelvira.IMcDynamicProperties,
										   IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody,
										   Pelvira.CustomObjectBase.IMcParameterRedefinitions
	{
		/// <summary>
		/// 
		/// параметры сечений/сокращений
		/// 
		/// </summary>
		private void CuttingPlanePerpProfileAxis(GripPointsInfo info, Km3dCuttingByPlane cutting)
		{
			// Without a cutting no grip is added.
			if (cutting == null)
			{
				return;
			}

			Matrix3d ecs;
			// The ECS maps the local system into world coordinates; every local point below is
			// converted with it.
			this.GetECS(out ecs);

			Point3d start = GetStart();
			Point3d end = GetEnd();

			BoundBlock bounds = KmUtil.GetOrthoBounds(KmGenericObjects.GetKmObjectGeoms(this, true), true);

			bool cutFromEnd = cutting.CutFromEnd;
			// The local Z length of the instance is the distance from the origin to the far cut
			// end.
			double dzObject = GetLengthOfThisInstance(false);

			Vector3d dz = Vector3d.ZAxis * dzObject;
			// кусок трубы не лежит вдоль оси Z... Считаем, что лежит
			// в точке кусок профиля заканчивается - сокращение
			Point3d ptCutFrom = cutFromEnd ? Point3d.Origin + dz : Point3d.Origin;
			// Half of the bounds' second direction shifts the grip off the centerline, so it does
			// not overlap grips placed on the axis.
			Point3d ptCutPoint_lcs = ptCutFrom + (bounds.Direction2 / 2); //не по центру
			Vector3d vHalfWidth = GetAlignOffset_lcs_4Grips(m_alignType, bounds);
			ptCutPoint_lcs += vHalfWidth;
			// The alignment offset is added before the point is converted to world coordinates.
			ptCutPoint_lcs = ptCutPoint_lcs.TransformBy(ecs);

			// прямая по оси стержня
			Line3d axLine = new Line3d(ptCutPoint_lcs, end - start);

			// точка пересечения плоскости кусочка и нормали к оси стержня
			Point3d pCutPerp = new Point3d();
			// A plane parallel to the axis line has no intersection, and then no grip is added.
			if (!cutting.GetCuttingPlane().IntersectWith(axLine, out pCutPerp))
			{
				return;
			}

			// защита, чтобы гриппер не сидел на линии главной оси
			Vector3d vz = Vector3d.ZAxis.TransformBy(ecs);

			// A grip on the start or end point is pushed 50 units out along world-mapped Z, for
			// example end (0,0,1000) becomes (0,0,1050).
			if (KmUtil.Equ(pCutPerp, start))
			{
				pCutPerp -= vz * 50;
			}
			else if (KmUtil.Equ(pCutPerp, end))
			{
				pCutPerp += vz * 50;
			}

			// грип
			ProfileCuttingGrip grip = new ProfileCuttingGrip(
				pCutPerp,
				McBaseGrip.GripAppearance.Plus,
				0,
				"",
				CutingPlanePerpProfileAxisHandler
			);
			// mCurrPoint starts at the world position of the cut end without offsets; the handler
			// overwrites it on every drag step.
			grip.mCurrPoint = ptCutFrom.TransformBy(ecs);
			grip.mCuttingId = cutting.ID;
			// The handler treats AltPosition plus the drag offset as the cursor position and
			// builds the axis line through AltPosition.
			grip.AltPosition = cutFromEnd ? end : start;

			// Under a mirroring ECS the mapped Z is reversed before it becomes the grip's drag
			// direction.
			bool bMirroring = ecs.IsMirroring();
			grip.Direction = Vector3d.ZAxis.TransformBy(ecs);
			if (bMirroring)
			{
				grip.Direction = -grip.Direction;
			}

			grip.Normal = Vector3d.YAxis.TransformBy(ecs);
			grip.ToolTip = McKM.Resources.Strings.OffsetCuttingPlane;
			info.AppendGrip(grip);

		}

		/// <summary>
		/// движение грипа "перпендикулярно профилю" - перемещение сечения/сокращения профиля
		/// </summary>
		/// <param name="obj">объект</param>
		/// <param name="grip">грип</param>
		/// <param name="offset">смещение</param>
		private void CutingPlanePerpProfileAxisHandler(
			KmObjectInstance obj, McBaseGrip grip, Vector3d offset)
		{
			// Grips of other types reach this handler only by mistake and are ignored.
			ProfileCuttingGrip cutGrip = grip as ProfileCuttingGrip;
			if (cutGrip == null)
			{
				return;
			}

			// прямая по оси стержня
			Line3d axLine = new Line3d(
				grip.AltPosition,
				obj.GetEnd() - obj.GetStart()
			);
			// точка, куда перетащили грип. Надо состыковать плоскость с этой точкой
			Point3d pGrip = grip.AltPosition + offset;
			// ближайшая к траектории стёржня точка сокращения
			Vector3d vNormPerp = axLine.ClosestPointTo(pGrip) - cutGrip.mCurrPoint;

			// тут другое. Мы получили точку ближайшую, нам надо, чтобы эта точка двигалась в плоскости, перпендикулярной взгляду
			Vector3d vLookDir = this.DbEntity.Document.ActiveView.Camera.LookDir;
			// The cursor's view ray is matched to the closest point on the axis line, so the cut
			// moves along the profile whatever the view angle.
			Line3d planeMove = new Line3d(pGrip, vLookDir);
			Point3d currentPoint = new Point3d();
			planeMove.ClosestPointTo(axLine, out currentPoint);

			cutGrip.mCurrPoint = currentPoint;

			// The cutting is looked up again by the ID stored in the grip; a null result skips the
			// plane update.
			Km3dCuttingByPlane cutting =
			(Km3dCuttingByPlane)obj.CuttingService.Cuttings.Find((Km3dCuttingTool c) => { return c.ID == cutGrip.mCuttingId; });

			if (cutting != null)
			{
				Plane3d cutPlane = cutting.GetCuttingPlane();
				// The plane keeps its normal and is only moved to pass through the new point.
				cutPlane.Set(
					cutGrip.mCurrPoint,
					cutPlane.Normal
				);
				cutting.AddToObject(obj.ID);
				cutting.SetCuttingPlane(cutPlane);

				
				// теперь линия, параллельная оси профилья, но проходящая через грип
				Line3d profilLine = new Line3d(cutGrip.AltPosition, axLine.Direction);
				// точка на ней ближайшая к началу/концу профиля и к текущей точке
				Point3d profilPoint = profilLine.ClosestPointTo(cutting.CutFromEnd ? obj.GetEnd() : obj.GetStart());
				// The label measures along a line parallel to the axis through AltPosition, from
				// the cut end to the dragged point; end at 1000 and point at 1200 gives "200".
				Point3d graphPoint = profilLine.ClosestPointTo(currentPoint);
				vNormPerp = graphPoint - profilPoint;

				// The label sits at the midpoint of the measured segment.
				Point3d measurementNodeRuled = profilPoint + vNormPerp / 2;
				TextGeom node = new TextGeom();
				node.Text = System.Math.Round(vNormPerp.Length,2).ToString();
				node.Origin = measurementNodeRuled;

				// определяем размер относительно одного пикселя
				double dSizeAtPoint = KmUtil.getPixelSizeAtPoint(McObjectId.Null, graphPoint);

				// Multiplying by the size of one pixel keeps the text about 10 pixels high at any
				// zoom.
				node.Height = 10 * dSizeAtPoint;
				node.HorizAlign = HorizTextAlign.Center;
				node.MaskBackground = true;
				node.AlignedToCamera = true;
				// HideAll clears the label of the previous drag step before the new one is shown.
				m_tg.HideAll();
				m_tg.Show(node);

				EntityGeometry lineOfNode = new EntityGeometry(new LineSeg3d(profilPoint, graphPoint));
				lineOfNode.LineType = 4;
				lineOfNode.Color = System.Drawing.Color.Gray;
				m_tg.Show(lineOfNode);


			}

			// Runs even when no cutting with the grip's id was found; a missing cutting is not
			// included in the joint.
			if (cutting != null && !(obj.ID.IsNull || cutting.IsEmpty))
			{
				obj.IncludeInJoint(cutting);
			}
			// The entity is updated in every case, even when nothing changed.
			obj.DbEntity.Update();
		}


		/// <summary>
		/// Two rotation grips are built: with bYAxisRotation the point is offset by half of both
		/// bounds directions, otherwise by minus half the second direction, so they sit at
		/// different places.
		/// </summary>
		private void RotateCuttingPlaneGrip(GripPointsInfo info, Km3dCuttingByPlane cutting, bool bYAxisRotation)
		{
			if (cutting == null)
			{
				return;
			}

			Matrix3d ecs;
			this.GetECS(out ecs);

			Point3d start = GetStart();
			Point3d end = GetEnd();

			BoundBlock bounds = KmUtil.GetOrthoBounds(KmGenericObjects.GetKmObjectGeoms(this, true), true);

			bool cutFromEnd = cutting.CutFromEnd;
			double dzObject = GetLengthOfThisInstance(false);

			Vector3d dz = Vector3d.ZAxis * dzObject;
			// кусок трубы не лежит вдоль оси Z... Считаем, что лежит
			// в точке кусок профиля заканчивается - сокращение
			Point3d ptCutFrom = cutFromEnd ? Point3d.Origin + dz : Point3d.Origin;
			Vector3d vHalfXY = bYAxisRotation ? (bounds.Direction2 / 2) + (bounds.Direction1 / 2) : -(bounds.Direction2 / 2);
			Point3d ptCutPoint_lcs = ptCutFrom + vHalfXY;

			Vector3d vHalfWidth = GetAlignOffset_lcs_4Grips(m_alignType, bounds);
			ptCutPoint_lcs += vHalfWidth;
			ptCutPoint_lcs = ptCutPoint_lcs.TransformBy(ecs);

			// прямая по оси стержня
			Line3d axLine = new Line3d(ptCutPoint_lcs, end - start);

			// точка пересечения плоскости кусочка и нормали к оси стержня
			Point3d pCutPerp = new Point3d();
			if (!cutting.GetCuttingPlane().IntersectWith(axLine, out pCutPerp))
			{
				return;
			}

			// защита, чтобы гриппер не сидел на линии главной оси
			Vector3d vz = Vector3d.ZAxis.TransformBy(ecs);

			if (KmUtil.Equ(pCutPerp, start))
			{
				pCutPerp -= vz * 50;
			}
			else if (KmUtil.Equ(pCutPerp, end))
			{
				pCutPerp += vz * 50;
			}

			// грип
			ProfileCuttingGrip grip = new ProfileCuttingGrip(
				pCutPerp,
				McBaseGrip.GripAppearance.Rhombus,
				0,
				"",
				RotateCuttingPlaneGripHandler
			);
			grip.mCurrPoint = ptCutFrom.TransformBy(ecs);
			grip.mCuttingId = cutting.ID;
			// The handler reads this Id: 11 selects rotation built from the local x axis, 12 from
			// the local y axis.
			grip.Id = bYAxisRotation ? 11 : 12;
			grip.ToolTip = McKM.Resources.Strings.RotateCuttingPlaneAroundBasePoint;
			grip.AltPosition = cutFromEnd ? end : start;
			info.AppendGrip(grip);

		}

		private void RotateCuttingPlaneGripHandler(KmObjectInstance obj, McBaseGrip grip, Vector3d offset)
		{
			ProfileCuttingGrip cutGrip = grip as ProfileCuttingGrip;
			if (cutGrip == null)
			{
				return;
			}

			Vector3d x = new Vector3d(), y = new Vector3d(), z = new Vector3d();
			Point3d pnt = new Point3d();

			Matrix3d m;
			obj.GetECS(out m);
			// Splits the ECS into its origin pnt and its axes x, y, z.
			m.GetCoordinateSystem(ref pnt, ref x, ref y, ref z);

			Km3dCuttingByPlane cutting =
				(Km3dCuttingByPlane)obj.CuttingService.Cuttings.Find(
					(Km3dCuttingTool c) =>
					{
						return c.ID == cutGrip.mCuttingId;
					}
			);
			if (cutting == null)
			{
				return;
			}

			Plane3d plCS = cutting.GetCuttingPlane();
			if (plCS == null)
			{
				return;
			}

			Point3d pStart = obj.GetStart();
			Point3d pEnd = obj.GetEnd();

			Line3d oAxisLine = new Line3d(pStart, pEnd - pStart);
			Point3d ptCutPoint = new Point3d();
			// The plane is re-anchored at its crossing with the real start-to-end axis; a parallel
			// plane stops the drag.
			if (!plCS.IntersectWith(oAxisLine, out ptCutPoint))
			{
				return;
			}
			plCS.Set(ptCutPoint, plCS.Normal);

			McDocument doc = McDocument.ActiveDocument;
			if (doc == null)
			{
				return;
			}

			// определили, по какой оси сечение должно повернуться
			bool bYAxisRotation = cutGrip.Id == 11 ? true : false;


			// проекция оси на плоскость - в нее мы будем поворачивать ось
			Vector3d ZYAxisRotation = (bYAxisRotation ? x : y).CrossProduct(plCS.Normal);
			// The rotation axis is the cross product of the chosen local axis with the plane
			// normal, so it lies in the plane.
			if (!bYAxisRotation)
			{
				ZYAxisRotation = y.CrossProduct(plCS.Normal);
			}

			// A zero axis means the normal is parallel to the chosen local axis, and the drag is
			// ignored.
			if (ZYAxisRotation.IsZeroLength())
			{
				return;
			}

			// та же точка оси
			plCS.IntersectWith(new Line3d(pnt, z), out pnt);

			// The cursor is projected along the look direction onto a plane through AltPosition
			// perpendicular to the rotation axis.
			Plane3d plYRot = new Plane3d(cutGrip.AltPosition, ZYAxisRotation);
			// перемещение курсора должно быть = перемещению грипа
			Point3d ptCurGrip = cutGrip.AltPosition + offset;
			Point3d ptCurProjYGrip = new Point3d();
			Vector3d vLookDir = doc.ActiveView.GetCameraLookDir();
			if (!plYRot.IntersectWith(new Line3d(ptCurGrip, vLookDir), out ptCurProjYGrip))
			{
				return;
			}

			Point3d ptProjYOrg = new Point3d();
			if (!plYRot.IntersectWith(new Line3d(pnt, ZYAxisRotation), out ptProjYOrg))
			{
				return;
			}

			// The new in-plane direction runs from where the rotation axis through pnt meets that
			// plane to the projected cursor.
			Vector3d vDirAxis = ptCurProjYGrip - ptProjYOrg;

			// если ось direction не оказалась в плоскости cutting.GetCuttingPlane(),
			// то сделаем новую ось перпендикулярной cutting.GetCuttingPlane()
			Vector3d ptCutLine = ZYAxisRotation.CrossProduct(plCS.Normal);
			if (ptCutLine.IsZeroLength(KmUtil.Tol))
			{
				return;
			}
			// The angle is measured around the rotation axis from the plane's current in-plane
			// line to the new direction.
			double dAngle1 = ptCutLine.GetAngleTo(vDirAxis, ZYAxisRotation);

			// When the directions point away from each other, π is subtracted, so both senses of
			// the same line give the same turn.
			if (ptCutLine.DotProduct(vDirAxis) < 0) // если исходная ось с противоположной стороны
			{
				dAngle1 -= Math.PI;
			}

			// Turning the normal by that angle turns the plane about the rotation axis.
			Vector3d vDirCutNew = plCS.Normal.RotateBy(dAngle1, ZYAxisRotation);

			cutting.AddToObject(obj.ID);
			plCS.Set(plCS.PointOnPlane, vDirCutNew);
			cutting.SetCuttingPlane(plCS);

			// The label sits halfway between the local Z line through AltPosition and the new
			// direction line.
			Line3d glineCurAxis = new Line3d(cutGrip.AltPosition, z);
			Point3d ptOwner = glineCurAxis.ClosestPointTo(plCS.PointOnPlane, KmUtil.Tol);
			Point3d ptCursor = new Point3d();
			new Line3d(plCS.PointOnPlane, vDirAxis)
				.ClosestPointTo(glineCurAxis, out ptCursor);

			LineSeg3d ls = new LineSeg3d(ptOwner, ptCursor);

			ptCutLine = bYAxisRotation ? x : y;
			// The displayed angle is measured from the local x or y axis and not from the previous
			// plane position.
			double dAngleFormula = ptCutLine.GetAngleTo(vDirAxis, ZYAxisRotation);

			if (ptCutLine.DotProduct(vDirAxis) < 0) // если исходная ось с противоположной стороны
			{
				dAngleFormula -= Math.PI;
			}

			// переворот
			if (Util.FGT(dAngleFormula, Math.PI / 2, KmUtil.dTol)) // или > 90
			{
				// An angle above π/2 is shifted down by 2π before its absolute value is shown.
				dAngleFormula -= 2 * Math.PI;
			}

			// The label shows whole degrees only.
			string strText = Math.Abs(Math.Round(Util.RtoA(dAngleFormula), 0)).ToString();
			McStringBuilder sb = new McStringBuilder();
			sb.Append(strText);
			sb.Append('°');

			TextGeom node = new TextGeom();
			node.Text = sb.Text;

			Point3d ptMid = ls.MidPoint;

			// определяем размер относительно одного пикселя
			double dSizeAtPoint = KmUtil.getPixelSizeAtPoint(McObjectId.Null, ptCursor);

			// Text is about 15 pixels high at the cursor.
			node.Height = 15 * dSizeAtPoint;
			node.Origin = ptMid;
			node.HorizAlign = HorizTextAlign.Center;
			node.MaskBackground = true;
			node.AlignedToCamera = true;

			m_tg.HideAll();
			m_tg.Show(node);

			// Only an object with an ID and a non-empty cutting is included in the joint.
			if (!(obj.ID.IsNull || cutting.IsEmpty))
			{
				obj.IncludeInJoint(cutting);
			}
			obj.DbEntity.Update();
		}

		/// <summary>
		/// Включение сечения в стыковку
		/// </summary>
		/// <param name="cutting">Сечение</param>
		private void IncludeInJoint(Km3dCuttingByPlane cutting)
		{
			if (cutting != null)
			{
				// The cutting's own CutFromEnd picks the joint side; the joint it returns is
				// discarded.
				cutting.IncludeInJoint(false, McObjectId.Null, cutting.CutFromEnd, out KmJoint3dInstance _);
			}

		}

		/// <summary>
		/// Returns false when there is no info or no local extrusion path; otherwise it adds
		/// contour grips and returns true.
		/// </summary>
		private bool GetProfileWithBendGrips(GripPointsInfo info)
		{
			if (info == null ||
				null == m_pathForExtrude_lcs)
			{
				return false;
			}
			Matrix3d ecs;
			this.GetECS(out ecs);
			// A clone is transformed so the stored local path stays in local coordinates.
			Polyline3d p = m_pathForExtrude_lcs.Clone() as Polyline3d;
			p.TransformBy(ecs);
			int total = info.Grips.Count;
			// Grip numbering starts after the grips already in info; each one is moved by
			// MoveBendingPathGripHandler.
			foreach (McContourSmartGrip<KmObjectInstance> grip in McContourSmartGrip<KmObjectInstance>
					 .GetGrips4Contour(p, -1, total, MoveBendingPathGripHandler))
			{
				info.AppendGrip(grip);
			}
			return true;
		}

		/// <summary>
		/// Fills four unit vectors in order: start tangent, start normal, end tangent and end
		/// normal.
		/// </summary>
		public void GetStartEndDirections(out Vector3d[] startEndDeriv)
		{
			startEndDeriv = new Vector3d[4];
			Matrix3d ecs;
			this.GetECS(out ecs);

			Vector3d vecStart = GetEnd() - GetStart();
			// Defaults are the start-to-end vector and world-mapped Y; a path with more than one
			// segment keeps them.
			Vector3d vecNormStart = Vector3d.YAxis.TransformBy(ecs);

			Vector3d vecStructObjStart = vecStart;
			Vector3d vecStructObjNormStart = vecNormStart;
			Vector3d vecStructObjEnd = vecStart;
			Vector3d vecStructObjNormEnd = vecNormStart;

			// для уголков - определяем направления в зависимости от полки
			Polyline3d p = (GetPath4Extrude_lcs(GetLengthOfThisInstance(false)).TransformBy(ecs) as Polyline3d);

			if (p.Segments.Count == 1)
			{
				Curve3d l = p.Segments.GetSegAt(0, true);
				Interval i = l.GetInterval();
				List<Vector3d> uu = default;
				// The first vector of the evaluated list replaces the tangent; the second replaces
				// the normal only when it is non-zero.
				l.EvalPoint(
					i.Lower,
					2,
					ref uu
				);
				if (uu != null)
				{
					vecStructObjStart = uu[0];
					if (!uu[1].ZeroLength)
					{
						vecStructObjNormStart = uu[1];
					}
					else
					{
						vecStructObjNormStart = vecNormStart;
					}
				}
				l.EvalPoint(
					i.Upper,
					2,
					ref uu
				);
				if (uu != null)
				{
					vecStructObjEnd = uu[0];
					if (!uu[1].ZeroLength)
					{
						vecStructObjNormEnd = uu[1];
					}
					else
					{
						vecStructObjNormEnd = vecNormStart;
					}
				}
			}
			startEndDeriv[0] = vecStructObjStart.GetNormal(KmUtil.Tol);
			startEndDeriv[1] = vecStructObjNormStart.GetNormal(KmUtil.Tol);
			startEndDeriv[2] = vecStructObjEnd.GetNormal(KmUtil.Tol);
			startEndDeriv[3] = vecStructObjNormEnd.GetNormal(KmUtil.Tol);
		}

		public void GetGrips(GripPointsInfo info)
		{
			// Delegates to the object's grip collection.
			GetGripPoints(info);
		}
	}

	//------------------------------------------------------------------------
}
