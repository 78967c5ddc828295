/*
 * Builds and edits a curved plate's centre-line contour in the plate's local coordinates, either
 * point by point under an input jig or from an existing curve the user picks. The jig callbacks
 * clone m_polyExternalContour_xy or m_primitivePoly, change the clone, and pass it to _SetLoops_xy
 * only after its checks pass, so a rejected cursor position leaves the stored contour as it was.
 * m_commandID picks the kind of edit, and m_segmentCount counts the segments already fixed, so any
 * segment beyond it is a preview that the next event replaces. IsIntersectCurvedPlate rejects
 * centre lines whose side offsets fold or cross at the plate ends. OnPolylineSelectCommand runs
 * the picked-curve path: offset, then a break point for closed curves, then an optional erase of
 * the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DataServices;
using Pelvira.Symbols;
using Pelvira.Runtime;
using Pelvira.CustomObjectBase;
using Pelvira.Mc3D;
using McKM.Resources;

namespace McKM
{
	public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IAreaObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
		/// <summary>
		/// Returns true when the plate along centerPline would be invalid: an open line whose
		/// offset comes back closed, offsets whose segment counts differ from the centre line after
		/// Optimize, end tangents that do not match, or a side line crossing short probe lines laid
		/// across the plate's start and end.
		/// </summary>
		private bool IsIntersectCurvedPlate(Polyline3d centerPline)
		{
			var	bIsIntersect = false;
			// A single segment, or none, is never reported as intersecting.
			if (centerPline.Segments.Count < 2)
			{
				return bIsIntersect;
			}

			// Side offsets depend on the alignment. With thickness 10: centred gives base 5 and
			// invert -5. Internal gives base 10 and invert 5. External gives base -10 and invert
			// -5. With the centre line these are the three lines that the plate draws
			// (GetSideContours4CurvedPlate), which span one thickness.
			var dOffsetBase = m_rThickness / 2;
			var dOffsetInvert = -m_rThickness / 2;
			if (m_alignType == KmObject.KmAlignmentType.kInternal)
			{
				dOffsetBase *= 2;
				dOffsetInvert = -dOffsetInvert;
			}
			else if (m_alignType == KmObject.KmAlignmentType.kExternal)
			{
				dOffsetBase *= -2;

			}
			centerPline = new Polyline3d(centerPline);
			var basePline = OffsetPolyline(centerPline, dOffsetBase);
			var invertPline = OffsetPolyline(centerPline, dOffsetInvert);
			// An open centre line with a closed offset means the offset wrapped onto itself.
			if ((basePline.Closed && !centerPline.Closed) || (invertPline.Closed && !centerPline.Closed))
			{
				return true;
			}
			AddStartEndPointsForCurvedPlate(centerPline, basePline, invertPline);


			centerPline.Optimize();
			basePline.Optimize();
			invertPline.Optimize();

			// Each side line must keep one segment for each centre segment. A different count
			// after Optimize means an offset gained or lost segments.
			if (centerPline.Segments.Count != basePline.Segments.Count || centerPline.Segments.Count != invertPline.Segments.Count)
			{
				return true;
			}

			// Check if endpoints are tangential
			Vector3d centerVec = default;
			Vector3d baseVec = default;
			Vector3d invertVec = default;
			// When no derivative is available at the end point, the tangent check is skipped.
			if (centerPline.GetFirstDeriv(centerPline.EndPoint, ref centerVec))
			{
				basePline.GetFirstDeriv(basePline.EndPoint, ref baseVec);
				invertPline.GetFirstDeriv(invertPline.EndPoint, ref invertVec);
				if (!centerVec.IsCodirectionalTo(baseVec) || !centerVec.IsCodirectionalTo(invertVec))
					return true;

			}

			// Takes the probe's last segment and tests it against the target's segment nearest its
			// end point. It then tests it against the whole target, counting only hit points that
			// are not vertices of the probe itself. Any hit returns true.
			Func<Polyline3d, Polyline3d, bool> FindIntersection = (basePline, intersectPline) =>
			{
				var lastSegment = intersectPline.Segments.GetSegAt((uint)(intersectPline.Segments.Count - 1), true);
				basePline.Segments.GetNearestSegment(out Curve3d centerSegmentIntersect, lastSegment.EndPoint, KmUtil.Tol);

				var intCurve = new CurveCurveInt3d();
				intCurve.Set(lastSegment, centerSegmentIntersect, Vector3d.ZAxis, KmUtil.Tol);
				if (intCurve.NumIntPoints > 0)
				{
					return true;
				}

				if (basePline.IntersectWith(lastSegment, out List<Point3d> intPoints, KmUtil.Tol))
				{
					foreach (var point in intPoints)
					{
						if (!intersectPline.Points.Contains(point))
						{
							return true;
						}
					}
				}
				return false;

			};

			// Find intersection for start of the plates			
			var startEndPoints = GetStartEndsPntsForSidePlines(centerPline);
			// Start probe: the segment from startEndPoints[0] to [1], lengthened by 0.1 at each
			// end and moved 0.1 back against the start tangent, so it lies just before the plate.
			var dirVector = startEndPoints[0] - startEndPoints[1];
			dirVector = dirVector.GetNormal() * 0.1;
			Vector3d startDir = default;
			centerPline.GetFirstDeriv(centerPline.Points.FirstPoint, ref startDir);
			startDir = startDir.GetNormal() * 0.1;
			var tempLine = new Polyline3d();
			tempLine.Vertices.AddVertex(startEndPoints[0] - dirVector - startDir);
			tempLine.Vertices.AddVertex(startEndPoints[1] + dirVector - startDir);
			if (FindIntersection(invertPline, tempLine)) return true;
			if (FindIntersection(basePline, tempLine)) return true;
			if (FindIntersection(centerPline, tempLine)) return true;

			// Find intersection for end of the plates
			var startDirYAxis = startEndPoints[2] - startEndPoints[3];
			startDirYAxis = startDirYAxis.GetNormal() * 0.1;
			var startDirZAxis = startDirYAxis.CrossProduct(Vector3d.ZAxis);
			tempLine = new Polyline3d();
			tempLine.Vertices.AddVertex(startEndPoints[2] - startDirYAxis - startDirZAxis);
			tempLine.Vertices.AddVertex(startEndPoints[3] + startDirYAxis - startDirZAxis);
			if (FindIntersection(invertPline, tempLine)) return true;
			if (FindIntersection(basePline, tempLine)) return true;
			if (FindIntersection(centerPline, tempLine)) return true;
			return bIsIntersect;
		}
		/// <summary>
		/// Handles one jig event. pnt is moved into local coordinates by the inverse ECS, then the
		/// clone is extended according to m_commandID. Any early return keeps the stored contour
		/// unchanged.
		/// </summary>
		private void OnCurvedPlateCreate(Point3d pnt)
		{
			GetECS(out Matrix3d Tfm);
			var plineTemp = (Polyline3d)m_polyExternalContour_xy.Clone();

			var centerLine = pnt.TransformBy(Tfm.Inverse());
			m_curvedType = CurvedType.Poly;
			if (m_commandID == (int)CrvPlateCommands.kOneMorePoint)
			{
				// Drops the preview left by the last event: the trailing segment when there are
				// more segments than m_segmentCount, or vertex 1 when nothing is fixed yet.
				if (plineTemp.Segments.Count > 1 && plineTemp.Segments.Count > m_segmentCount)
				{
					plineTemp.Segments.RemoveLastSegment();
				}
				else if (m_segmentCount == 0 && plineTemp.Vertices.Count > 1)
				{
					plineTemp.Vertices.RemoveVertexAt(1);


				}
				var segment = new LineSeg3d(plineTemp.Points[plineTemp.Points.Count - 1], centerLine);
				// A cursor on the last point gives a zero-length segment and is ignored.
				if (segment.Degenerated)
				{
					return;
				}
				// With a single vertex there is no segment to append to, so the polyline is
				// rebuilt from two vertices.
				if (plineTemp.Vertices.Count == 1)
				{
					var pntToRemove = plineTemp.Vertices[0].Point;
					plineTemp.Vertices.RemoveVertexAt(0);
					plineTemp.Vertices.AddVertex(pntToRemove);
					plineTemp.Vertices.AddVertex(centerLine);
				}
				else
					plineTemp.Segments.AddSegment(segment);


				if (IsIntersectCurvedPlate(plineTemp))
				{
					return;
				}


				DrawDimensionsForLine(segment);



			}
			else if (m_commandID == (int)CrvPlateCommands.kMouseMove)
			{
				// Tangent-arc preview from the last point to the cursor. afterCurve holds the
				// removed preview segment.
				bool bAddCurveAfter = false;
				Curve3d afterCurve = null;
				if (plineTemp.Segments.Count > 1 && plineTemp.Segments.Count > m_segmentCount)
				{
					afterCurve = plineTemp.Segments[plineTemp.Segments.Count - 1];
					plineTemp.Segments.RemoveLastSegment();
					bAddCurveAfter = true;
				}
				if (plineTemp.Vertices.Count > 1 && m_segmentCount == 0)
					plineTemp.Vertices.RemoveVertexAt((uint)plineTemp.Vertices.Count - 1);

				var lastPoint = plineTemp.Points[plineTemp.Points.Count - 1];
				Vector3d xAxis = Vector3d.XAxis;


				var lastSegment = plineTemp.Segments[plineTemp.Segments.Count - 1];
				if (lastSegment != null)
				{
					// xAxis is the end direction of the last segment as given by
					// GetVectorSegments. When it is zero, the arc has no tangent and the event is
					// dropped.
					xAxis = GetVectorSegments(lastSegment);
					if (xAxis.IsZeroLength(KmUtil.Tol))
					{
						if (bAddCurveAfter && afterCurve != null)
						{
							plineTemp.Segments.AddCurve(afterCurve);
						}
						return;
					}
				}


				var directionInsert = centerLine - lastPoint;
				var normX = xAxis.RotateBy(Math.PI / 2, Vector3d.ZAxis);


				if (directionInsert.IsZeroLength(KmUtil.Tol))
				{
					return;
				}

				// The line through lastPoint along normX is perpendicular to the end direction.
				// intPoint, where it meets a line through the cursor, is taken as the arc centre,
				// and its distance to lastPoint is taken as the radius.
				var lineToIntersect = new Line3d(lastPoint, normX);

				var angle = normX.GetAngleTo(directionInsert, Vector3d.ZAxis);
				var intersectDir = directionInsert.RotateBy(angle, Vector3d.ZAxis);
				var lineInsert = new Line3d(centerLine, intersectDir);
				Point3d intPoint = new Point3d();
				if (lineToIntersect.IsParallelTo(lineInsert, KmUtil.Tol))
				{
					// Parallel lines fall back to the midpoint: lastPoint (0,0,0) and cursor
					// (4,2,0) give (2,1,0).
					intPoint = (lastPoint + centerLine.GetAsVector()) / 2;
				}
				else if (!lineToIntersect.IntersectWith(lineInsert, out intPoint, KmUtil.Tol))//если не пересекаются
				{
					if (bAddCurveAfter && afterCurve != null)
					{
						plineTemp.Segments.AddCurve(afterCurve);
					}
					return;
				}
				double sweepangle = (-lineInsert.Direction).GetAngleTo(lineToIntersect.Direction);
				var radius = intPoint.DistanceTo(lastPoint);
				double startAngle = 0;
				double endAngle = sweepangle;
				var normalSide = false;

				// The cursor is more than 90° away from the end direction, meaning it lies behind
				// the end. The flag is only passed on to DrawDimensionsForArc.
				if (directionInsert.GetAngleTo(xAxis) > Math.PI / 2)
				{
					normalSide = true;
				}
				var dimVectAngle = intPoint - lastPoint;
				// A radius typed by the user wins: the centre is set m_dRadius along the normal,
				// on the side where the computed centre lay. Otherwise the computed radius,
				// rounded to two decimals, is written back so the inspector shows it.
				if (m_userRadiusChanged)
				{
					var radiusVec = normX.GetNormal(KmUtil.Tol);
					if (!radiusVec.IsCodirectionalTo(dimVectAngle))
					{
						radiusVec = -radiusVec;
					}
					intPoint = lastPoint + radiusVec * m_dRadius;
					radius = m_dRadius;


				}
				else
				{
					m_dRadius = System.Math.Round(radius, 2);
				}
				InputJig.PropertyInpector.UpdateProperty("rad");


				if (dimVectAngle.IsCodirectionalTo(normX))
				{
					normX = -normX;
				}
				Vector3d mNormal = default;
				Tolerance tol = KmUtil.Tol;
				var lastPoint3d = plineTemp.Points.LastPoint;
				var directionVect = (centerLine - lastPoint3d);
				if (!plineTemp.GetFirstDeriv(lastPoint3d, ref mNormal, tol))//плоскость XY
				{
					mNormal = Vector3d.XAxis;
				}

				// The Z sign of tangent × chord tells which way the arc turns.
				var mDirection = mNormal.CrossProduct(directionVect);

				if (m_userRadiusChanged)
				{
					// The sweep is twice the angle between the tangent and the chord, which is the
					// sweep of a tangent arc.
					endAngle = mNormal.GetAngleTo(directionVect);
					var arc = new CircArc3d(intPoint, mDirection.GetNormal(KmUtil.Tol), normX, radius, startAngle, endAngle * 2);

					if (plineTemp.Vertices.Count == 1)
					{
						plineTemp.Vertices.RemoveVertexAt(0);


					}
					plineTemp.Segments.AddSegment(arc, 1, 1, KmUtil.Tol);
				}
				else
				{
					// The bulge is tan(angle/2), where angle is the tangent-chord angle, and it
					// takes the sign of the turn. For example, a chord at 45° gives 0.414, a
					// quarter circle, and 90° gives 1, a half circle. An angle of π, with the
					// cursor straight behind, has no arc.
					double dInt = RfUtil.SignD(mDirection.Z);
					double dAngle = mNormal.GetAngleTo(directionVect);
					if (KmUtil.Equ(dAngle, Math.PI))
					{
						return;
					}

					double dBulge = Math.Tan(dAngle / 2);
					plineTemp.Segments.SetBulgeAt((uint)(plineTemp.Points.Count - 1), dInt * dBulge);
					plineTemp.Points.Add(centerLine);
				}


				// lastSegm is the segment nearest the cursor and is used only for the dimensions.
				plineTemp.Segments.GetNearestSegment(out Curve3d lastSegm, centerLine);
				if (IsIntersectCurvedPlate(plineTemp))
				{
					return;
				}
				DrawDimensionsForArc((lastSegm as CircArc3d), centerLine, normalSide);
			}

			else if (m_commandID == (int)CrvPlateCommands.kThreePointArc)
			{
				ThreePointArc(plineTemp, centerLine);
			}



			CurveCurveInt3d intersect = new CurveCurveInt3d();
			// The finished polyline is tested against itself, and the event is dropped if any
			// intersection point is found.
			intersect.Set(plineTemp, plineTemp, Vector3d.ZAxis, KmUtil.Tol);
			if (intersect.NumIntPoints > 0)
			{
				return;
			}
			_SetLoops_xy(new LocationLoops(plineTemp), false, m_contourType);
			DbEntity.Update();
		}

		/// <summary>
		/// m_threePntArc holds the arc's start and second point. Its count, 0, 1 or 2, tells which
		/// click comes next.
		/// </summary>
		private void ThreePointArc(Polyline3d poly, Point3d lclPnt)
		{
			if (m_threePntArc == null)
			{
				m_threePntArc = new List<Point3d>();
			}
			// Clears the previous preview as OnCurvedPlateCreate does. A stored second point that
			// was that preview's end point is forgotten along with it.
			if (poly.Segments.Count > 1 && poly.Segments.Count > m_segmentCount)
			{
				if (m_threePntArc.Count == 2 && poly.Points[poly.Points.Count - 1] == m_threePntArc[1])
					m_threePntArc.RemoveAt(1);
				poly.Segments.RemoveLastSegment();
			}
			else if (poly.Vertices.Count > 1 && m_segmentCount == 0)
			{
				if (m_threePntArc.Count == 2 && poly.Points[poly.Points.Count - 1] == m_threePntArc[1])
					m_threePntArc.RemoveAt(1);
				poly.Vertices.RemoveVertexAt((uint)poly.Vertices.Count - 1);
				if (poly.Vertices.Count == 1)
				{
					var firstVertex = poly.Vertices[0];
					// A lone vertex that still has a bulge is re-added from its point alone.
					if (!KmUtil.Equ(firstVertex.Bulge, 0))
					{
						var removedPoint = firstVertex.Point;
						poly.Vertices.RemoveVertexAt(0);
						poly.Vertices.AddVertex(removedPoint);
					}
				}
			}




			// First stage: the current end of the polyline becomes the arc start, and nothing is
			// drawn.
			if (m_threePntArc.Count < 1)//First point for arc
			{
				var firstPnt = poly.Points[poly.Points.Count - 1];
				m_threePntArc.Add(firstPnt);
				return;
			}
			else if (m_threePntArc.Count == 1)//Second point for arc
			{
				// Second stage: the cursor becomes the second point, shown as a straight line.
				// With no segments yet it is inserted as vertex 1.
				m_threePntArc.Add(lclPnt);
				if (poly.Segments.Count == 0)
				{
					poly.Vertices.AddVertexAt(1, lclPnt);
					DrawDimensionsForLine(new LineSeg3d(poly.Points[0], poly.Points[1]));
					return;
				}

				var lineForSecPoint = new LineSeg3d(poly.Points[poly.Points.Count - 1], lclPnt);
				poly.Segments.AddSegment(lineForSecPoint);
				DrawDimensionsForLine(lineForSecPoint);
				return;
			}
			else if (m_threePntArc.Count == 2)
			{
				// Third stage: while the end is still the second point, the straight line is taken
				// off and m_segmentCount is decreased. Otherwise an arc through the start, the
				// second point and the cursor is appended.
				if (poly.Points[poly.Points.Count - 1] == m_threePntArc[1])
				{
					poly.Segments.RemoveLastSegment();
					m_segmentCount--;
					if (poly.Vertices.Count < 1)
					{
						poly.Vertices.AddVertex(m_threePntArc[0]);
					}
				}
				else
				{
					var arc = new CircArc3d(m_threePntArc[0], m_threePntArc[1], lclPnt);
					poly.Segments.AddSegment(arc, 1, 1, KmUtil.Tol);
					DrawDimensionsForArc(arc, lclPnt, false);
				}

			}
		}
		
		private void DrawDimensionsForLine(LineSeg3d line)
		{
			if (line == null)
			{
				return;
			}
				
		}

		private void DrawDimensionsForArc(CircArc3d arc, Point3d pntForAngle_lcs, bool bAngl)
        {
			if (arc == null)
			{
				return;
			}
		}
		/// <summary>
		/// Loops on the selection until it yields both a curve and its entity. Any non-Normal
		/// selection result returns e_Fail.
		/// </summary>
		private hresult OnPolylineSelectCommand(InputJig jig)
		{
			jig.MouseMove = null;
			jig.SetCommands("");
			McDbEntity selectedEntity = null;
			Curve3d externalContour = null;
			var check = false;
			while (!check)
			{
				var selectResult = jig.SelectObject(Strings.SpecifyContour);
				if (selectResult.Result != InputResult.ResultCode.Normal)
				{
					return hresult.e_Fail;
				}

				externalContour = GetCurveFromInputResult(selectResult, out selectedEntity);
				if (externalContour != null && selectedEntity != null)
				{
					_InitTfmByPoint(externalContour.StartPoint);
					check = true;
				}
			}
			GetECS(out Matrix3d tfm);
			externalContour.TransformBy(tfm.Inverse());
			var polyExternalCenterLine = new Polyline3d(externalContour);
			// Matching end points count as closed even when the curve is not flagged closed.
			if (polyExternalCenterLine.Points.FirstPoint.Equals(polyExternalCenterLine.Points.LastPoint) && !polyExternalCenterLine.ClosedLogically)
			{
				polyExternalCenterLine.SetClosed(true);
			}
			if (polyExternalCenterLine.ClosedLogically)
			{
				m_curvedType = CurvedType.PrimitiveClosed;
			}
			else
			{
				m_curvedType = CurvedType.PrimitiveOpen;
			}
			LocationLoops loops = new LocationLoops(polyExternalCenterLine);
			_SetLoops_xy(loops, false, m_contourType);
			DbEntity.Update();
			if (m_curvedType == CurvedType.PrimitiveClosed)
			{
				// Only closed curves get the centre, inside edge and outside edge options.
				jig.BuildCommand(-1, -1)
					.Add((int)CommandTypes.kOnBase, Strings.OnCenter, "C")
					.Add((int)CommandTypes.kOnIntenalSide, Strings.AlongInternalEdge, "I")
					.Add((int)CommandTypes.kOnExternalSide, Strings.AlongExternalEdge, "E")
					.Complete();
			}
			jig.OnCommand = OnCommand;

			// OnAlignForPrimitive previews the offset. A Cancel result is accepted along with
			// Normal and keeps that preview.
			jig.MouseMove = OnAlignForPrimitive;
			m_primitivePoly = polyExternalCenterLine;


			var result = jig.GetPoint(Strings.SelectOffsetOfPrimitive);
			if (result.Result != InputResult.ResultCode.Normal && result.Result != InputResult.ResultCode.Cancel )
			{
				return hresult.e_Fail;
			}

			if (m_commandID >= (int)CommandTypes.kOnBase)
                DbEntity.Update();

            jig.MouseMove = OnSetPointSplit;
			jig.SetCommands("");
			// For a closed curve, OnSetPointSplit tracks the break point. The curve is split at
			// the picked parameter, and both pieces are joined into one closed polyline, which
			// OpenCurvedPlate then opens.
			if (m_curvedType == CurvedType.PrimitiveClosed)
			{
				m_commandID = (int)CommandTypes.kSplitPlate;
				result = jig.GetPoint(Strings.SelectBreakPoint);
				if (result.Result == InputResult.ResultCode.Normal)
				{
					m_curvedType = CurvedType.PrimitiveClosed;
					var lclPoint = result.Point.TransformBy(tfm.Inverse());
					var crtPointOnCenterLine = m_polyExternalContour_xy.ClosestPointTo(lclPoint, KmUtil.Tol);

					Curve3d polyPrimitiveTemp = new Polyline3d(m_polyExternalContour_xy);

					Curve3d sndPart;
					Curve3d frtPart;
					var param = polyPrimitiveTemp.ParamOf(crtPointOnCenterLine, KmUtil.Tol);					
					polyPrimitiveTemp.GetSplitCurves(param, out sndPart, out frtPart);

					var splitPline = new Polyline3d();
					var success = true;
					if (frtPart != null)
					{
						success &= splitPline.AddGeometry(frtPart);
					}
					if (sndPart != null)
					{
						success &= splitPline.AddGeometry(sndPart);
					}

					if (!success)
					{
						return hresult.e_Fail;
					}

					splitPline.SetClosed(true);

					
					_SetLoops_xy(new LocationLoops(splitPline), false, m_contourType);
					m_splitPoint = crtPointOnCenterLine;
					OpenCurvedPlate();

				}
				else
				{
					return hresult.e_Fail;
				}
			}


			m_commandID = -1;
			// Asks whether to erase the picked source entity. TryModify(true) then decides the
			// result.
			jig.BuildCommand(2, -1)
				.Add((int)SourceObjectCommands.Yes, Strings.Yes, "Y")
				.Add((int)SourceObjectCommands.No, Strings.No, "N")
				.Complete();

			jig.GetTextInput(Strings.Rf_RemoveSourceObject);
			if (jig.GetCommand().CommandID == (int)SourceObjectCommands.Yes)
				selectedEntity?.Erase();


			if (!TryModify(true))
			{
				return hresult.e_Fail;
			}

			return hresult.s_Ok;
		}

		/// <summary>
		/// Returns a square centred on centerPntLcl with half-side dSize. With bIsPixelSize the
		/// half-side is scaled by the pixel size at the point: dSize 3 and pixel size 0.5 give a
		/// square with sides of 3 units. It is drawn as a SOLID hatch or as an outline.
		/// </summary>
		public static EntityGeometry SquareGeom(Point3d centerPntLcl, double dSize, Matrix3d tfm,
										 System.Drawing.Color color, bool bIsSolid = true, bool bIsPixelSize = true)
		{
			EntityGeometry drag = new EntityGeometry();
			double dScale = 1;
			if (bIsPixelSize)
			{
				dScale = KmUtil.getPixelSizeAtPoint(Pelvira.McObjectId.Null, centerPntLcl);
			}
			Vector3d yAxis = Vector3d.YAxis * ((double)(dScale) * dSize);
			// Z × Y gives the negative X axis, so this is the square's horizontal half-side.
			Vector3d zAxis = Vector3d.ZAxis.CrossProduct(yAxis);
			Polyline3d pline = new Polyline3d();
			pline.Vertices.AddVertex(centerPntLcl - yAxis - zAxis);
			pline.Vertices.AddVertex(centerPntLcl + yAxis - zAxis);
			pline.Vertices.AddVertex(centerPntLcl + yAxis + zAxis);
			pline.Vertices.AddVertex(centerPntLcl - yAxis + zAxis);
			pline.SetClosed(true);
			if (bIsSolid)
			{
				List<Polyline3d> polys = new List<Polyline3d>();
				polys.Add(pline);
				drag = new Hatch(polys, "SOLID", 0.0, 0.0, false, HatchStyle.Normal, Pelvira.Geometry.PatternType.PreDefined, 1);
				drag.HatchGeom.BackgroundColor = color;

			}
			else
			{
				drag = pline;

			}

			drag.Color = color;
			return drag;
		}

		/// <summary>
		/// Break-point preview: runs TryModify(false), then stores the contour point nearest the
		/// cursor in m_splitPoint.
		/// </summary>
		private void OnSetPointSplit(object _em, InputEventArgs args)
		{
			GetECS(out Matrix3d tfm);
			var plineTemp = (Polyline3d)m_polyExternalContour_xy.Clone();

			Point3d lclPoint = args.Point.TransformBy(tfm.Inverse());
			TryModify(false);
			m_splitPoint = plineTemp.ClosestPointTo(lclPoint, KmUtil.Tol);
			DbEntity.Update();
			
		}
		/// <summary>
		/// Turns the cursor into a signed offset of m_primitivePoly. An open curve is not offset;
		/// the entity is only moved so its local origin follows the cursor.
		/// </summary>
		private void OnAlignForPrimitive(object _em, InputEventArgs args)
		{
			var plineTemp = (Polyline3d)m_primitivePoly.Clone();
			GetECS(out Matrix3d tfm);
			Point3d lclPoint = args.Point.TransformBy(tfm.Inverse());
			Point3d crtPointOnCenterLine = plineTemp.ClosestPointTo(lclPoint, KmUtil.Tol);
			double dOffset = crtPointOnCenterLine.DistanceTo(lclPoint);
			Vector3d normal = default;
			if (plineTemp.IsClosed())
			{
				var isClockWise = plineTemp.IsClockWise(ref normal, KmUtil.Tol);
				if (plineTemp.IsIn(lclPoint, KmUtil.Tol))
				{
					// The sign flips once for inside and once for counter-clockwise. For a
					// clockwise curve, a cursor 2 units outside gives +2 and 2 units inside gives
					// -2.
					dOffset = -dOffset;
				}
				if (!isClockWise)
				{
					dOffset = -dOffset;
				}
			}
			else
			{
				DbEntity.Transform(Matrix3d.Displacement(args.Point - Point3d.Origin.TransformBy(tfm)));
				DbEntity.Update();
				return;
			}

			var offsetPoly = OffsetPolyline(plineTemp, dOffset);
			var res = CorrectForPrimitive(offsetPoly);
			// An empty result leaves the stored loops as they were.
			if (res.Segments.Count > 0)
			{
				LocationLoops loops = new LocationLoops(res);
				_SetLoops_xy(loops, false, m_contourType);
				DbEntity.Update();
			}

		}
		/// <summary>
		/// Snaps an offset to a plate alignment by comparing the start of poly with the start of
		/// m_primitivePoly. With thickness 10 the limit is 1: a gap of 1 or less returns the base
		/// line, a gap above 10 keeps poly, and anything between returns the base offset by ±5.
		/// Thicknesses of 1 or less use half the thickness as the limit.
		/// </summary>
		private Polyline3d CorrectForPrimitive(Polyline3d poly)
		{
			var resPoly = new Polyline3d();
			Polyline3d basePline = new Polyline3d(m_primitivePoly);
			var firstPnt = ((Polyline3d)poly.Clone()).Points.FirstPoint;
			var firstPntBasePline = basePline.Points.FirstPoint;
			double dDistanceToIntersectPoint = firstPnt.DistanceTo(firstPntBasePline);
			var minSize = 1.0;
			if (m_rThickness.FLE(minSize, KmUtil.dTol))
            {
				minSize = m_rThickness / 2;
            }
			if (dDistanceToIntersectPoint.FLE(minSize, KmUtil.dTol))
			{
				resPoly = basePline;
			}
			else if (dDistanceToIntersectPoint.FGT(m_rThickness, KmUtil.dTol))
			{
				return poly;
			}
			else
			{
				var direction = firstPntBasePline - firstPnt;
				var dOffsetPline = m_rThickness / 2;
				// The side is chosen only by the X component of the vector from the offset start
				// to the base start.
				if (direction.X < 0)
				{
					dOffsetPline = -m_rThickness / 2;
				}
				resPoly = OffsetPolyline(basePline, dOffsetPline);
			}

			return resPoly;
		}

        /// <summary>
        /// Offsets in the XY plane and extends the ends. It returns the first result, or the
        /// unoffset polyline when the offset returns no result.
        /// </summary>
        private Polyline3d OffsetPolyline(Polyline3d poly, double dOffset)
		{
			var resPoly = new Polyline3d();
			var crtPolyTemp = new Polyline3d(poly);
			var offsetType = GeOffsetCrvExtType.Extend;
			var resOffsets = crtPolyTemp.GetTrimmedOffset(dOffset, offsetType, Vector3d.ZAxis, KmUtil.Tol);
			if (resOffsets != null && resOffsets.Count > 0)
			{
				resPoly = resOffsets[0] as Polyline3d;
			}
			else
			{
				resPoly = crtPolyTemp;
			}
			return resPoly;
		}
		/// <summary>
		/// Accepts only snapped DbGeometry objects. m_geomType is kept for OpenCurvedPlate.
		/// </summary>
		private Curve3d GetCurveFromInputResult(InputResult ir, out McDbEntity selectedEntity)
		{

			var mcobj = ir.SnapedObjectId.GetObject();
			if (mcobj is DbGeometry)
			{
				DbGeometry gm = (DbGeometry)mcobj;
				selectedEntity = gm.DbEntity;
				m_geomType = gm.Geometry.GeometryType;
				return gm.Geometry.AsCurve();
			}
			selectedEntity = null;
			return null;
		}
		/// <summary>
		/// Opens a logically closed contour and marks it PrimitiveOpen. An arc source has its first
		/// segment rebuilt as an arc from 0 to 2π; every other type is just unclosed.
		/// </summary>
		private void OpenCurvedPlate()
		{
			var polyTemp = (Polyline3d)m_polyExternalContour_xy.Clone();
			if (!polyTemp.ClosedLogically)
				return;
			
			if ((int)m_geomType == (int)Pelvira.Geometry.EntityGeomType.kCircArc)
			{
				var arcTemp = (polyTemp.Segments[0].Clone() as CircArc3d);
				var pi = 6.283185307179586;
				arcTemp.SetAngles(0, pi);

				polyTemp = new Polyline3d(arcTemp);
			}
			else
			{
				polyTemp.SetClosed(false);
			}
			m_curvedType = CurvedType.PrimitiveOpen;
			_SetLoops_xy(new LocationLoops(polyTemp), true, m_contourType);
		}

	}

	

}
