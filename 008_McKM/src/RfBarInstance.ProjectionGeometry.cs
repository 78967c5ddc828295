/*
 * Builds the 2D drawing geometry for a bar in its local coordinates, and finds where a picked
 * point snaps onto the bar. GetProjectionViewGeometry sends each view to a branch: a section
 * circle, a frontal drawing of the shaped polyline, or a side, top or bottom projection. The
 * projection path turns the polyline into the plane's axes and projects it and its end circles. It
 * then builds an outline from the two projected ends, dashing hidden parts of the end curves and
 * returning a closed overlap contour. Bars whose parent is a distribution instance are then turned
 * about Z to match that distribution's trajectory.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira.Geometry;

namespace McKM;

public partial class RfBarInstance : global::Pelvira.CustomObjectBase.McOverlappedBase, global::Pelvira.IMcDynamicProperties, McKM.IRfGenericObjInst, McKM.IRfDependedObjectsUpdater
{
	/// <summary>
	/// The Section and Frontal branches return before any plane is built; the four side views share
	/// one projection path. Each plane is anchored at the base shape's first point, and only its
	/// two direction vectors differ between views.
	/// </summary>
	private global::System.Collections.Generic.List<global::Pelvira.Geometry.EntityGeometry> GetProjectionViewGeometry(global::McKM.RfProjectionView projection, global::McKM.RfBarInstance.ViewType view, out global::System.Collections.Generic.List<global::Pelvira.Geometry.Polyline3d> overlaps, global::System.Drawing.Color contourColor, int contourLineWeight, int contourLineType, global::Pelvira.Geometry.Tolerance tol)
	{
		overlaps = null;
		if (projection == global::McKM.RfProjectionView.Section)
		{
			// Fill is the only view type that adds a solid hatch to the section circle.
			return global::McKM.RfBarInstance.GetSectionGeometry(GetSectionCenterWithTrimmedOffsetLocal(), m_rRadius, contourColor, contourLineType, contourLineWeight, view == global::McKM.RfBarInstance.ViewType.Fill);
		}
		if (projection == global::McKM.RfProjectionView.Frontal)
		{
			global::Pelvira.Geometry.Polyline3d resultShapeLocalPolyline = GetResultShapeLocalPolyline();
			return GetFrontalProjectionGeometry(resultShapeLocalPolyline, view, out overlaps, contourColor, contourLineWeight, contourLineType, m_bShowProtectiveLayer, tol);
		}
		global::Pelvira.Geometry.Polyline3d resultShapeLocalPolyline2 = GetResultShapeLocalPolyline();
		if (resultShapeLocalPolyline2 == null)
		{
			return null;
		}
		global::Pelvira.Geometry.Plane3d plane = null;
		global::Pelvira.Geometry.Point3d firstPoint = m_plBaseShape.Points.FirstPoint;
		switch (projection)
		{
		case global::McKM.RfProjectionView.Left:
			plane = new global::Pelvira.Geometry.Plane3d(firstPoint, global::Pelvira.Geometry.Vector3d.YAxis, -global::Pelvira.Geometry.Vector3d.ZAxis);
			break;
		case global::McKM.RfProjectionView.Right:
			plane = new global::Pelvira.Geometry.Plane3d(firstPoint, global::Pelvira.Geometry.Vector3d.YAxis, global::Pelvira.Geometry.Vector3d.ZAxis);
			break;
		case global::McKM.RfProjectionView.Below:
			plane = new global::Pelvira.Geometry.Plane3d(firstPoint, -global::Pelvira.Geometry.Vector3d.ZAxis, global::Pelvira.Geometry.Vector3d.XAxis);
			break;
		case global::McKM.RfProjectionView.Above:
			plane = new global::Pelvira.Geometry.Plane3d(firstPoint, global::Pelvira.Geometry.Vector3d.ZAxis, global::Pelvira.Geometry.Vector3d.XAxis);
			break;
		}
		List<EntityGeometry> barProjectionGeometry = GetBarProjectionGeometry(resultShapeLocalPolyline2, plane, m_rRadius, tol, view, contourColor, contourLineWeight, contourLineType, out overlaps);
		// For a bar inside a distribution, the projected geometry is turned about Z to follow the
		// distribution's trajectory. The first vector from EvalPoint at the start parameter is
		// negated, normalised and taken into bar-local space, or Y is used when EvalPoint returns
		// nothing. RfUtil.SignD of its dot product with the plane normal picks which way the
		// normal is measured, so the turn goes to the nearer of the two normal directions.
		if (!m_parentObjectId.IsNull)
		{
			RfDistributionInstance objectOfType = m_parentObjectId.GetObjectOfType<global::McKM.RfDistributionInstance>();
			if (objectOfType != null && objectOfType.DbEntity != null)
			{
				global::Pelvira.Geometry.Curve3d trajectoryCurve = objectOfType.TrajectoryCurve;
				global::Pelvira.Geometry.Interval interval = trajectoryCurve.GetInterval();
				trajectoryCurve.EvalPoint(interval.Lower, 1, out var points);
				global::Pelvira.Geometry.Vector3d vVector = ((points.Count > 0) ? (-points[0].GetNormal()) : global::Pelvira.Geometry.Vector3d.YAxis);
				GetInversedECS(out var matrix);
				global::Pelvira.Geometry.Vector3d vect = vVector.TransformBy(matrix);
				global::Pelvira.Geometry.Vector3d normal = plane.Normal;
				double x = vect.DotProduct(normal);
				x = RfUtil.SignD(x);
				global::Pelvira.Geometry.Matrix3d transform = global::Pelvira.Geometry.Matrix3d.Rotation(0.0 - vect.GetAngleTo(normal * x, global::Pelvira.Geometry.Vector3d.ZAxis), global::Pelvira.Geometry.Vector3d.ZAxis, global::Pelvira.Geometry.Point3d.Origin);
				foreach (global::Pelvira.Geometry.EntityGeometry item in barProjectionGeometry)
				{
					item.TransformBy(transform);
				}
			}
		}
		return barProjectionGeometry;
	}

	/// <summary>
	/// Uses the stored view type and protective layer flag, a line weight of 1 and line type 1.
	/// </summary>
	public List<EntityGeometry> GetFrontalProjectionGeometry(Color contourColor)
	{
		return GetFrontalProjectionGeometry(m_viewType, contourColor, 1, m_bShowProtectiveLayer);
	}

	public List<EntityGeometry> GetFrontalProjectionGeometry(ViewType type, Color contourColor, int contourLineWeight, bool bShowPrLayer = false)
	{
		global::Pelvira.Geometry.Tolerance tol = global::McKM.KmUtil.Tol;
		// The overlap contours are thrown away; callers of this overload only get the drawable
		// geometry.
		List<EntityGeometry> frontalProjectionGeometry = GetFrontalProjectionGeometry(GetResultShapeLocalPolyline(), type, out var _, contourColor, contourLineWeight, 1, bShowPrLayer, tol);
		return frontalProjectionGeometry;
	}

	/// <summary>
	/// Returns null only when the polyline is null. Every view type except the default one draws
	/// the contour from the cut contour around the polyline. AxisContour also draws the centre
	/// line.
	/// </summary>
	private List<EntityGeometry> GetFrontalProjectionGeometry(global::Pelvira.Geometry.Polyline3d pline, ViewType type, out List<global::Pelvira.Geometry.Polyline3d> overlaps, Color contourColor, int contourLineWeight, int contourLineType, bool bShowPrLayer, global::Pelvira.Geometry.Tolerance tol)
	{
		overlaps = null;
		if (pline == null)
		{
			return null;
		}
		List<EntityGeometry> list;
		switch (type)
		{
		case ViewType.AxisContour:
			list = global::McKM.RfBarInstance.GetPolylineAxisContour(pline, m_rRadius, out overlaps, contourColor, contourLineWeight, contourLineType, Color.Red, tol);
			break;
		case ViewType.Fill:
		{
			// Fill draws the cut outline and then the centre polyline itself, widened to the bar
			// diameter. With a radius of 6 the constant width is 12, so the polyline paints the
			// solid body.
			list = GetCutContour(pline, Radius, out var _, global::McKM.KmUtil.Tol);
			pline.Vertices.ConstantWidth = m_rRadius * 2.0;
			list.Add(pline);
			foreach (global::Pelvira.Geometry.EntityGeometry item in list)
			{
				item.Color = contourColor;
			}
			break;
		}
		case ViewType.Hatch:
		{
			list = GetCutContour(pline, Radius, out var overlaps2, global::McKM.KmUtil.Tol, bAsHatch: true);
			// overlaps gets its own list, so the caller's contours are a separate list from the
			// one given to the cloned hatch.
			overlaps = new List<global::Pelvira.Geometry.Polyline3d>(overlaps2);
			foreach (global::Pelvira.Geometry.EntityGeometry item2 in list)
			{
				item2.Color = contourColor;
			}
			if (overlaps2.Count > 0)
			{
				// A hatch is added only when the cut contour yields closed regions. It takes its
				// pattern from a clone of m_hatchSettings, so the stored settings object is never
				// given these contours.
				global::Pelvira.Geometry.EntityGeometry hatchGeometry = (global::Pelvira.Geometry.EntityGeometry)m_hatchSettings.Clone();
				hatchGeometry.HatchGeom.Contours = overlaps2;
				list.Add(hatchGeometry);
			}
			break;
		}
		case ViewType.SimpleContour:
			list = global::McKM.RfBarInstance.GetPolylineContour(pline, m_rRadius, out overlaps, contourColor, contourLineWeight, contourLineType, tol);
			break;
		default:
			list = new List<global::Pelvira.Geometry.EntityGeometry>
			{
				new global::Pelvira.Geometry.EntityGeometry(pline)
				{
					Color = contourColor,
					Weight = contourLineWeight,
					LineType = contourLineType
				}
			};
			break;
		}
		// The protective layer is an offset of the polyline by the negated protective layer value,
		// drawn in red. Nothing is added when the trimmed offset cannot be built.
		if (bShowPrLayer && list != null)
		{
			double protectiveLayerOffsetValue = GetProtectiveLayerOffsetValue();
			global::Pelvira.Geometry.Polyline3d longestTrimmedOffset = GetLongestTrimmedOffset(pline, 0.0 - protectiveLayerOffsetValue, tol);
			if (longestTrimmedOffset != null)
			{
				list.Add(new global::Pelvira.Geometry.EntityGeometry(longestTrimmedOffset)
				{
					Color = Color.Red
				});
			}
		}
		return list;
	}

	/// <summary>
	/// The axis goes in first with line type 6 in the given axis colour, so it sits below the
	/// contour in the returned order. When the contour cannot be built, only the axis is returned.
	/// </summary>
	private static List<EntityGeometry> GetPolylineAxisContour(global::Pelvira.Geometry.Polyline3d pline, double dist, out List<global::Pelvira.Geometry.Polyline3d> overlaps, Color contourColor, int contourLineWidth, int contourLineType, Color axisColor, global::Pelvira.Geometry.Tolerance tol)
	{
		List<EntityGeometry> list = new List<global::Pelvira.Geometry.EntityGeometry>();
		list.Add(new global::Pelvira.Geometry.EntityGeometry(pline)
		{
			Color = axisColor,
			LineType = 6
		});
		List<EntityGeometry> polylineContour = GetPolylineContour(pline, dist, out overlaps, contourColor, contourLineWidth, contourLineType, tol);
		if (polylineContour != null)
		{
			list.AddRange(polylineContour);
		}
		return list;
	}

	/// <summary>
	/// Returns null when GetCutContour fails. Otherwise each piece gets the same colour, weight and
	/// line type, set in place on the list GetCutContour returned.
	/// </summary>
	private static List<EntityGeometry> GetPolylineContour(global::Pelvira.Geometry.Polyline3d pline, double dist, out List<global::Pelvira.Geometry.Polyline3d> overlaps, Color color, int lineWeight, int contourLineType, global::Pelvira.Geometry.Tolerance tol)
	{
		List<EntityGeometry> cutContour = GetCutContour(pline, dist, out overlaps, tol);
		if (cutContour == null)
		{
			return null;
		}
		cutContour.ForEach(delegate(global::Pelvira.Geometry.EntityGeometry eg)
		{
			eg.Color = color;
			eg.Weight = lineWeight;
			eg.LineType = contourLineType;
		});
		return cutContour;
	}

	private static List<EntityGeometry> GetSectionGeometry(global::Pelvira.Geometry.Point3d ptCenter, double rRadius, Color color, int lineType, int lineWeight, bool bFill)
	{
		// The circle lies in the local XY plane (normal Z), the plane sections are drawn in. The
		// outline comes first and the optional hatch second.
		global::Pelvira.Geometry.CircArc3d circArc3d = new global::Pelvira.Geometry.CircArc3d(ptCenter, global::Pelvira.Geometry.Vector3d.ZAxis, rRadius);
		List<global::Pelvira.Geometry.EntityGeometry> list = new List<global::Pelvira.Geometry.EntityGeometry>();
		list.Add(new global::Pelvira.Geometry.EntityGeometry(circArc3d)
		{
			Color = color,
			LineType = lineType,
			Weight = lineWeight
		});
		if (bFill)
		{
			global::Pelvira.Geometry.Hatch content = new global::Pelvira.Geometry.Hatch
			{
				Contours = new List<global::Pelvira.Geometry.Polyline3d>
				{
					new global::Pelvira.Geometry.Polyline3d(circArc3d)
				}
			};
			list.Add(new global::Pelvira.Geometry.EntityGeometry(content)
			{
				Color = color
			});
		}
		return list;
	}

	/// <summary>
	/// The plane is taken into bar-local space with the inverse ECS and then moved to the centre of
	/// the shape's bounding box, keeping its directions. The result and the overlap contours are
	/// taken back to world space with the ECS matrix, so callers get world coordinates.
	/// </summary>
	public List<EntityGeometry> GetBarProjectionGeometry(global::Pelvira.Geometry.Plane3d projPlane, out List<global::Pelvira.Geometry.Polyline3d> overlaps, Color contourColor, int contourLineWeight, int contourLineType)
	{
		GetECS(out var matrix);
		global::Pelvira.Geometry.Matrix3d matrix3d = matrix.Inverse();
		projPlane.TransformBy(matrix3d);
		global::Pelvira.Geometry.Polyline3d resultShapeLocalPolyline = GetResultShapeLocalPolyline();
		projPlane = new global::Pelvira.Geometry.Plane3d(resultShapeLocalPolyline.OrthoBoundBlock().Center, projPlane.DirU, projPlane.DirV);
		global::Pelvira.Geometry.Tolerance tol = global::McKM.KmUtil.Tol;
		List<EntityGeometry> barProjectionGeometry = GetBarProjectionGeometry(resultShapeLocalPolyline, projPlane, m_rRadius, tol, m_viewType, contourColor, contourLineWeight, contourLineType, out overlaps);
		foreach (global::Pelvira.Geometry.EntityGeometry item in barProjectionGeometry)
		{
			item.TransformBy(matrix);
		}
		if (overlaps != null)
		{
			foreach (global::Pelvira.Geometry.Polyline3d overlap in overlaps)
			{
				overlap.TransformBy(matrix);
			}
		}
		return barProjectionGeometry;
	}

	private static List<EntityGeometry> GetBarProjectionGeometry(global::Pelvira.Geometry.Polyline3d pline, global::Pelvira.Geometry.Plane3d projPlane, double rRadius, global::Pelvira.Geometry.Tolerance tol, ViewType view, Color contourColor, int contourLineWeight, int contourLineType, out List<global::Pelvira.Geometry.Polyline3d> overlaps)
	{
		// The polyline is rewritten in a frame whose X, Y and Z are DirV, DirU and the normal. It
		// is then shifted by the plane origin's component along the normal, skipped when that
		// vector is zero within tol. After this the projection is simply onto the XY plane held in
		// projPlane2.
		global::Pelvira.Geometry.Vector3d normal = projPlane.Normal;
		global::Pelvira.Geometry.Matrix3d matrix3d = global::Pelvira.Geometry.Matrix3d.RecalcFromGlobalToLocalCoordinateSystem(global::Pelvira.Geometry.Point3d.Origin, projPlane.DirV, projPlane.DirU, normal);
		pline.TransformBy(matrix3d);
		global::Pelvira.Geometry.Point3d origin = projPlane.Origin;
		global::Pelvira.Geometry.Vector3d vector3d = normal * normal.DotProduct(origin.GetAsVector());
		if (!vector3d.IsZeroLength(tol))
		{
			global::Pelvira.Geometry.Matrix3d matrix3d2 = global::Pelvira.Geometry.Matrix3d.Displacement(vector3d);
			pline.TransformBy(matrix3d2);
		}
		global::Pelvira.Geometry.Point3d firstPoint = pline.Points.FirstPoint;
		global::Pelvira.Geometry.Point3d lastPoint = pline.Points.LastPoint;
		global::Pelvira.Geometry.Plane3d projPlane2 = new global::Pelvira.Geometry.Plane3d(global::Pelvira.Geometry.Point3d.Origin, global::Pelvira.Geometry.Vector3d.YAxis, global::Pelvira.Geometry.Vector3d.XAxis);
		// Each end gets a circle of the bar radius perpendicular to the polyline's tangent there,
		// projected onto the view plane. This gives a line when seen edge-on, otherwise an ellipse
		// or circle. An end is left out when its tangent cannot be evaluated.
		global::Pelvira.Geometry.Curve3d projectedCircleOnPolyline = global::McKM.RfBarInstance.GetProjectedCircleOnPolyline(pline, firstPoint, rRadius, projPlane2, tol);
		global::Pelvira.Geometry.Curve3d projectedCircleOnPolyline2 = global::McKM.RfBarInstance.GetProjectedCircleOnPolyline(pline, lastPoint, rRadius, projPlane2, tol);
		List<global::Pelvira.Geometry.Curve3d> list = new List<global::Pelvira.Geometry.Curve3d>();
		if (projectedCircleOnPolyline != null)
		{
			list.Add(projectedCircleOnPolyline);
		}
		if (projectedCircleOnPolyline2 != null)
		{
			list.Add(projectedCircleOnPolyline2);
		}
		global::Pelvira.Geometry.Curve3d curve3d = pline.OrthoProject(projPlane2, tol) as global::Pelvira.Geometry.Curve3d;
		overlaps = new List<global::Pelvira.Geometry.Polyline3d>();
		List<EntityGeometry> list2 = list.Select((global::Pelvira.Geometry.Curve3d c) => new global::Pelvira.Geometry.EntityGeometry(c)
		{
			Color = contourColor,
			LineType = contourLineType,
			Weight = contourLineWeight
		}).ToList();
		// When the polyline does not project to a curve, only the end caps are drawn. They become
		// hatches in Fill view.
		if (curve3d == null)
		{
			return global::McKM.RfBarInstance.GeomsToHatch(list2, view == global::McKM.RfBarInstance.ViewType.Fill);
		}
		global::Pelvira.Geometry.Polyline3d polyline3d = new global::Pelvira.Geometry.Polyline3d(curve3d);
		global::Pelvira.Geometry.Point3d firstPoint2 = polyline3d.Points.FirstPoint;
		global::Pelvira.Geometry.Point3d lastPoint2 = polyline3d.Points.LastPoint;
		List<global::Pelvira.Geometry.EntityGeometry> list3 = new List<global::Pelvira.Geometry.EntityGeometry>();
		// Matching projected end points mean the bar is seen end-on, so one cap is drawn. The
		// second cap is dropped, and in Fill view the outline is kept on top of its hatch. In this
		// branch and the two before, overlaps stays empty.
		if (global::McKM.KmUtil.Equ(firstPoint2, lastPoint2))
		{
			if (list2.Count > 1)
			{
				list2.RemoveAt(1);
			}
			bool bToHatch = view == global::McKM.RfBarInstance.ViewType.Fill;
			list3 = global::McKM.RfBarInstance.GeomsToHatch(list2, bToHatch);
			if (bToHatch)
			{
				list3.AddRange(list2);
			}
			return list3;
		}
		if (view == global::McKM.RfBarInstance.ViewType.SimpleContour)
		{
			list3.Add(new global::Pelvira.Geometry.EntityGeometry(curve3d)
			{
				Weight = contourLineWeight,
				LineType = contourLineType,
				Color = contourColor
			});
			return list3;
		}
		// The outline is a straight band of the bar's width between the projected end points only,
		// with bends in between ignored. For first (0,0), last (10,0), r = 1 and n = (0,1), the
		// corners are (0,1), (0,-1), (10,-1) and (10,1). The sides join corners 0 to 3 and 1 to 2.
		global::Pelvira.Geometry.Vector3d vector3d2 = (lastPoint2 - firstPoint2).GetNormal();
		global::Pelvira.Geometry.Vector3d normal2 = vector3d2.GetPerpendicularVector().GetNormal();
		global::Pelvira.Geometry.Point3d[] array = new global::Pelvira.Geometry.Point3d[4];
		array[0] = firstPoint2 + normal2 * rRadius;
		array[1] = firstPoint2 - normal2 * rRadius;
		array[2] = lastPoint2 - normal2 * rRadius;
		array[3] = lastPoint2 + normal2 * rRadius;
		list3.Add(new global::Pelvira.Geometry.LineSeg3d(array[0], array[3]));
		list3.Add(new global::Pelvira.Geometry.LineSeg3d(array[1], array[2]));
		// A round cap is needed only when neither corner at that end lies on the projected end
		// curve. Otherwise that curve already closes the end. With the example above, the start
		// cap runs from (0,1) through (-1,0) to (0,-1), bulging away from the other end.
		if (!global::McKM.RfBarInstance.IsAnyPointOnAnyCurve(list, new global::Pelvira.Geometry.Point3d[2] { array[0], array[1] }, tol))
		{
			list3.Add(new global::Pelvira.Geometry.CircArc3d(array[0], firstPoint2 - vector3d2 * rRadius, array[1]));
		}
		if (!global::McKM.RfBarInstance.IsAnyPointOnAnyCurve(list, new global::Pelvira.Geometry.Point3d[2] { array[2], array[3] }, tol))
		{
			list3.Add(new global::Pelvira.Geometry.CircArc3d(array[2], lastPoint2 + vector3d2 * rRadius, array[3]));
		}
		// The dash scale follows the bar size; a radius of 10 gives 0.08 × 10 = 0.8.
		double lineTypeScale = rRadius * 0.08;
		list3.AddRange(global::McKM.RfBarInstance.GetCircelSchematicParts(projectedCircleOnPolyline, normal2, firstPoint2, pline, projPlane2, tol, lineTypeScale));
		list3.AddRange(global::McKM.RfBarInstance.GetCircelSchematicParts(projectedCircleOnPolyline2, normal2, lastPoint2, pline, projPlane2, tol, lineTypeScale));
		list3 = global::McKM.RfBarInstance.RemoveOverlapDottedSegments(list3);
		// The corner box is shrunk by twice dTol. Curves whose middle point it contains are left
		// out, and the rest are joined into one polyline. If that polyline is closed it becomes
		// the overlap contour; otherwise the box rectangle is used instead.
		global::Pelvira.Geometry.BoundBlock overlapBB = global::Pelvira.Geometry.BoundBlock.Merge(array, true);
		overlapBB.Swell((0.0 - KmUtil.dTol) * 2.0);
		global::Pelvira.Geometry.Polyline3d polyline3d2 = RfUtil.ConnectToSinglePolyline(list3.Select((global::Pelvira.Geometry.EntityGeometry eg) => eg.AsCurve()).Where((global::Pelvira.Geometry.Curve3d crv) => !overlapBB.Contains(RfUtil.GetCurveMiddlePoint(crv), KmUtil.dTol)).ToList());
		if (polyline3d2 != null && polyline3d2.IsClosed(KmUtil.Tol))
		{
			overlaps.Add(polyline3d2);
		}
		else
		{
			overlaps.Add(global::Pelvira.Geometry.Polyline3d.CreateRectangle(overlapBB.GetMinimumPoint(), overlapBB.GetMaximumPoint()));
		}
		// Pieces already dashed (line type 5) as hidden keep that type; every other piece takes
		// the contour line type.
		list3.ForEach(delegate(global::Pelvira.Geometry.EntityGeometry eg)
		{
			eg.Color = contourColor;
			eg.Weight = contourLineWeight;
			if (eg.LineType != 5)
			{
				eg.LineType = contourLineType;
			}
		});
		// Fill replaces every outline piece with one hatch bounded by the overlap contours,
		// followed by those contours as outlines.
		if (view == global::McKM.RfBarInstance.ViewType.Fill)
		{
			list3.Clear();
			global::Pelvira.Geometry.Hatch content = new global::Pelvira.Geometry.Hatch
			{
				Contours = overlaps
			};
			list3.Add(content);
			foreach (global::Pelvira.Geometry.Polyline3d overlap2 in overlaps)
			{
				list3.Add(overlap2);
			}
		}
		if (view == global::McKM.RfBarInstance.ViewType.AxisContour)
		{
			list3.Add(new global::Pelvira.Geometry.EntityGeometry(curve3d)
			{
				Color = Color.Red,
				LineType = 6
			});
		}
		return list3;
	}

	/// <summary>
	/// Each dashed entry (line type 5) whose curve equals another entry's curve is removed,
	/// whatever that other entry's line type. So a hidden piece lying on a visible one disappears,
	/// and coinciding dashed pieces are all removed. Removal works on the given list, which is also
	/// returned, while the loops go over the dictionary, so no collection is changed while it is
	/// being looped over.
	/// </summary>
	private static List<EntityGeometry> RemoveOverlapDottedSegments(List<EntityGeometry> geomsList)
	{
		Dictionary<global::Pelvira.Geometry.EntityGeometry, global::Pelvira.Geometry.Curve3d> dictionary = new Dictionary<global::Pelvira.Geometry.EntityGeometry, global::Pelvira.Geometry.Curve3d>();
		foreach (global::Pelvira.Geometry.EntityGeometry geoms in geomsList)
		{
			dictionary[geoms] = geoms.AsCurve();
		}
		foreach (KeyValuePair<global::Pelvira.Geometry.EntityGeometry, global::Pelvira.Geometry.Curve3d> item in dictionary)
		{
			foreach (KeyValuePair<global::Pelvira.Geometry.EntityGeometry, global::Pelvira.Geometry.Curve3d> item2 in dictionary)
			{
				if (item.Key != item2.Key && item.Key.LineType == 5 && item.Value.IsEqualGeometry(item2.Value, KmUtil.Tol, true))
				{
					geomsList.Remove(item.Key);
				}
			}
		}
		return geomsList;
	}

	/// <summary>
	/// Returns an empty list for a null curve. A projected end seen edge-on is a segment, tested as
	/// a whole. A circle or ellipse is split through its centre along cutDirection, and each half
	/// is tested, so only the hidden half turns dashed. Any other curve type, or a failed split, is
	/// returned whole and undashed.
	/// </summary>
	private static List<EntityGeometry> GetCircelSchematicParts(global::Pelvira.Geometry.Curve3d circle, global::Pelvira.Geometry.Vector3d cutDirection, global::Pelvira.Geometry.Point3d ptControl, global::Pelvira.Geometry.Polyline3d pline, global::Pelvira.Geometry.Plane3d viewPlane, global::Pelvira.Geometry.Tolerance tol, double lineTypeScale)
	{
		List<EntityGeometry> list = new List<global::Pelvira.Geometry.EntityGeometry>();
		if (circle == null)
		{
			return list;
		}
		if (circle is global::Pelvira.Geometry.LineSeg3d)
		{
			global::Pelvira.Geometry.EntityGeometry entityGeometry = new global::Pelvira.Geometry.EntityGeometry(circle);
			list.Add(entityGeometry);
			if (global::McKM.RfBarInstance.IsProjectedPolylineOverlapCurve(circle, pline, ptControl, viewPlane.Normal, tol))
			{
				entityGeometry.LineType = 5;
				entityGeometry.LineTypeScale = lineTypeScale;
			}
		}
		else if (circle is global::Pelvira.Geometry.CircArc3d || circle is global::Pelvira.Geometry.EllipArc3d)
		{
			global::Pelvira.Geometry.Point3d point3d = global::Pelvira.Geometry.Point3d.Origin;
			global::Pelvira.Geometry.CircArc3d circArc3d = circle as global::Pelvira.Geometry.CircArc3d;
			point3d = ((!(circArc3d != null)) ? ((global::Pelvira.Geometry.EllipArc3d)circle).Center : circArc3d.Center);
			global::Pelvira.Geometry.Line3d toLine = new global::Pelvira.Geometry.Line3d(point3d, cutDirection);
			global::Pelvira.hresult hresult = RfUtil.SplitCurveByLine(circle, toLine, out var firstParts, out var secondParts, tol);
			if (hresult != global::Pelvira.hresult.s_Ok)
			{
				list.Add(circle);
				return list;
			}
			list.AddRange(firstParts);
			list.AddRange(secondParts);
			foreach (global::Pelvira.Geometry.EntityGeometry item in list)
			{
				if (global::McKM.RfBarInstance.IsProjectedPolylineOverlapCurve(item.AsCurve(), pline, ptControl, viewPlane.Normal, tol))
				{
					item.LineType = 5;
					item.LineTypeScale = lineTypeScale;
				}
			}
		}
		else
		{
			list.Add(circle);
		}
		return list;
	}

	/// <summary>
	/// A curve piece counts as hidden when a line through its middle point, along the projection
	/// direction, meets the bar's polyline somewhere other than ptControl itself. That other point
	/// must lie on the side of ptControl opposite to vProjDir. The end point is removed first
	/// because the line through the end cap always passes near it.
	/// </summary>
	private static bool IsProjectedPolylineOverlapCurve(global::Pelvira.Geometry.Curve3d curve, global::Pelvira.Geometry.Polyline3d pline, global::Pelvira.Geometry.Point3d ptControl, global::Pelvira.Geometry.Vector3d vProjDir, global::Pelvira.Geometry.Tolerance tol)
	{
		if (curve == null)
		{
			return false;
		}
		global::Pelvira.Geometry.Line3d curve2 = new global::Pelvira.Geometry.Line3d(RfUtil.GetCurveMiddlePoint(curve), vProjDir);
		if (!pline.IntersectWith(curve2, out var pts, tol))
		{
			return false;
		}
		pts.RemoveAll((global::Pelvira.Geometry.Point3d p) => global::McKM.KmUtil.Equ(ptControl, p));
		if (pts.Count == 0)
		{
			return false;
		}
		return pts.Any((global::Pelvira.Geometry.Point3d p) => global::Pelvira.Util.FLT(vProjDir.DotProduct(p - ptControl), 0.0));
	}

	/// <summary>
	/// Stops at the first match; empty input on either side gives false.
	/// </summary>
	private static bool IsAnyPointOnAnyCurve(ICollection<global::Pelvira.Geometry.Curve3d> curves, ICollection<global::Pelvira.Geometry.Point3d> points, global::Pelvira.Geometry.Tolerance tol)
	{
		foreach (global::Pelvira.Geometry.Curve3d curve in curves)
		{
			foreach (global::Pelvira.Geometry.Point3d point in points)
			{
				if (curve.IsOn(point, tol))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Without hatching, the input is copied into a new list. With hatching, each piece that is a
	/// curve becomes its own hatch with one contour, and pieces that are not curves are dropped.
	/// Outlines are not part of the result.
	/// </summary>
	private static List<EntityGeometry> GeomsToHatch(IEnumerable<EntityGeometry> geoms, bool bToHatch)
	{
		if (!bToHatch)
		{
			return geoms.ToList();
		}
		List<EntityGeometry> list = new List<global::Pelvira.Geometry.EntityGeometry>();
		foreach (global::Pelvira.Geometry.EntityGeometry geom in geoms)
		{
			global::Pelvira.Geometry.Curve3d curve3d = geom.AsCurve();
			if (!(curve3d == null))
			{
				global::Pelvira.Geometry.Hatch content = new global::Pelvira.Geometry.Hatch
				{
					Contours = new List<global::Pelvira.Geometry.Polyline3d>
					{
						new global::Pelvira.Geometry.Polyline3d(curve3d)
					}
				};
				list.Add(new global::Pelvira.Geometry.EntityGeometry(content));
			}
		}
		return list;
	}

	/// <summary>
	/// The circle's normal is the polyline's tangent at the point, so it is the bar's cross-section
	/// there. Returns null when the tangent cannot be found or the projection is not a curve.
	/// </summary>
	private static global::Pelvira.Geometry.Curve3d GetProjectedCircleOnPolyline(global::Pelvira.Geometry.Polyline3d pline, global::Pelvira.Geometry.Point3d ptOnPline, double rRadius, global::Pelvira.Geometry.Plane3d viewPlane, global::Pelvira.Geometry.Tolerance tol)
	{
		global::Pelvira.Geometry.Vector3d vResult = default;
		if (!pline.GetFirstDeriv(ptOnPline, ref vResult, tol))
		{
			return null;
		}
		return new global::Pelvira.Geometry.CircArc3d(ptOnPline, vResult.GetNormal(), rRadius).OrthoProject(viewPlane, tol) as global::Pelvira.Geometry.Curve3d;
	}

	/// <summary>
	/// A bar with no overhanging shape, or one with no segments, gives a parameter with no bar id
	/// or snap set.
	/// </summary>
	public RfBarSnapParameter GetSnapParameterAtPoint(global::Pelvira.Geometry.Point3d point, KmAsmOccInst asmOccInst)
	{
		RfBarSnapParameter rfBarSnapParameter = new RfBarSnapParameter();
		global::Pelvira.Geometry.Tolerance tol = global::McKM.KmUtil.Tol;
		global::Pelvira.Geometry.Polyline3d overhangingResultShapePolyline = GetOverhangingResultShapePolyline(tol);
		if (overhangingResultShapePolyline == null || overhangingResultShapePolyline.Segments.Count == 0)
		{
			return rfBarSnapParameter;
		}
		overhangingResultShapePolyline.Optimize();
		rfBarSnapParameter.m_barId = base.ID;
		// The occurrence id is stored before AlignTransformToAsmOcc is called, so the point is
		// taken out of that occurrence's placement. The inverse ECS then takes it into bar-local
		// space, where the shape polyline lives.
		if (asmOccInst != null)
		{
			rfBarSnapParameter.m_asmOccId = asmOccInst.ID;
			global::Pelvira.Geometry.Matrix3d matrix3d = rfBarSnapParameter.AlignTransformToAsmOcc().Inverse();
			point = point.TransformBy(matrix3d);
		}
		GetInversedECS(out var matrix);
		point = point.TransformBy(matrix);
		// Anchors are added to a copy, so the base polyline stays without them for the segment
		// test below. The nearest point on the combined curve gives a tangent, and the sign of the
		// offset against the tangent's perpendicular picks the side. A zero result, a point
		// exactly on the curve, counts as Right.
		global::Pelvira.Geometry.Polyline3d curve = AttachAnkersToPolyline(new global::Pelvira.Geometry.Polyline3d(overhangingResultShapePolyline), tol, out var ls, out var rs);
		global::Pelvira.Geometry.Point3d point3d = curve.ClosestPointTo(point, tol);
		global::Pelvira.Geometry.Vector3d path = default;
		curve.GetFirstDeriv(point3d, ref path, tol);
		path = path.GetPerpendicularVector();
		int x = System.Math.Sign(path.DotProduct(point - point3d));
		rfBarSnapParameter.m_side = ((x > 0) ? RfBarSnapParameter.ShapSide.Left : RfBarSnapParameter.ShapSide.Right);
		// The base shape is checked first, then the left and right anchors. If the nearest point
		// lies on none of them, no segment snap is set.
		if (overhangingResultShapePolyline.IsOn(point3d))
		{
			rfBarSnapParameter.SetSegmentSnap(overhangingResultShapePolyline, point3d, RfBarSnapParameter.SegmentType.Base);
		}
		else if (ls != null && ls.IsOn(point3d, tol))
		{
			rfBarSnapParameter.SetSegmentSnap(ls, point3d, RfBarSnapParameter.SegmentType.LeftAnker);
		}
		else if (rs != null && rs.IsOn(point3d, tol))
		{
			rfBarSnapParameter.SetSegmentSnap(rs, point3d, RfBarSnapParameter.SegmentType.RightAnker);
		}
		return rfBarSnapParameter;
	}
}
