/*
 * Defines a 3D weld-seam entity that records which parts and which of their edges or faces are
 * welded, builds a swept solid along the seam, and draws a cached preview of that solid.
 * PlaceObject fills four id lists through interactive prompts and fixes the connection kind from
 * the first seam pick. The Rebuild event and PlaceObject both call TryModify(2); OnUpdate acts
 * only when that bit is set in the change mask and dispatches through Build3dBody to the edge or
 * surface builder. Both builders trim curves with GetCurveIntersection and sweep a circular
 * section along each result. write and read stream the lists, the kind and the preview in one
 * fixed order, so a saved entity can be drawn without a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Pelvira.Runtime;

namespace McKM
{
    [CustomEntity("{CB0FD84C-B20D-4338-BAC4-9AB368B662EC}", "KmWeldedSeam3d", "McKM.Resources.Strings.resources/WeldedSeam3dClsName")]
    public class KmWeldedSeam3d : McCustomBase, I3dQueryable
    {
        #region Поля класса
        /// <summary>
        /// Serialized as an int by write and read, so the numeric values must stay stable. Only
        /// EdgeToEdge and SurfaceToSurface produce a body in Build3dBody; Unknown and
        /// EdgeToSurface, like any other integer read from a stream, go to its default branch.
        /// </summary>
        enum ConnectionKind
        {
            Unknown = 0,
            EdgeToEdge = 1,
            EdgeToSurface = 2,
            SurfaceToSurface = 3
        }

        /// <summary>
        /// Major version stored in the version block; read rejects any other major value, while the
        /// sub-version is written but never compared.
        /// </summary>
        const short CurrentSchoolVersion = 1;
        const short CurrentSchoolSubVersion = 0;
        /// <summary>
        /// Compared with Curve3d.Type in GetCurveIntersection; a curve with this id is cast to
        /// Polyline3d and trimmed segment by segment.
        /// </summary>
        const int Polyline3dTypeId = 1001;
        /// <summary>
        /// Intersection curves with this type id are cast to LineEnt3d and cut against the surface
        /// edges in BuildSurfaceToSurface3dBody.
        /// </summary>
        const int IntersectionCurveTypeId = 19;

        /// <summary>
        /// Parts chosen for the first and second groups; in PlaceObject they limit which snapped
        /// objects the seam-location pick accepts for that group.
        /// </summary>
        readonly List<McObjectId> _weldableObjectIds1 = new List<McObjectId>();
        readonly List<McObjectId> _weldableObjectIds2 = new List<McObjectId>();
        /// <summary>
        /// Geometry ids picked as the seam location on each group: curves when the kind is
        /// EdgeToEdge, surfaces when it is SurfaceToSurface. The builders read only these two
        /// lists.
        /// </summary>
        readonly List<McObjectId> _weldableGeometryIds1 = new List<McObjectId>();
        readonly List<McObjectId> _weldableGeometryIds2 = new List<McObjectId>();
        /// <summary>
        /// Set once, by the first geometry accepted for the first group, and never changed by the
        /// later picks.
        /// </summary>
        ConnectionKind _connectionKind = ConnectionKind.Unknown;
        /// <summary>
        /// Faces preview of the last successful build; null before any build or after a failed one.
        /// It is serialized, so OnDraw can show a loaded entity without calling OnUpdate.
        /// </summary>
        McCxImage _3dImage = null;
        #endregion

        #region Конструкторы
        public KmWeldedSeam3d() { }

        public KmWeldedSeam3d(CreateObjectFlags createFlags) { }
        #endregion

        #region Свойства
        /// <summary>
        /// TypeID класса.
        /// </summary>
        public static Guid TypeID => GetTypeID(typeof(KmWeldedSeam3d));
        #endregion

        #region Методы
        /// <summary>
        /// One seam segment found by BuildSurfaceToSurface3dBody: the curve to sweep along, plus
        /// the geometries of the two surfaces whose intersection produced it.
        /// </summary>
        private struct WeldPath
        {
            public Curve3d path;
            public EntityGeometry surface1EntityGeometry;
            public EntityGeometry surface2EntityGeometry;
        }

        /// <summary>
        /// For each pair, projects both ends of the Value curve onto the Key curve and returns a
        /// copy of the Key curve cut between the two closest points, i.e. the part of the first
        /// curve that lies alongside the second. A null argument gives an empty list, and a pair
        /// whose trim fails contributes nothing, so the result can hold fewer curves than there are
        /// pairs.
        /// </summary>
        static List<Curve3d> GetCurveIntersection(IEnumerable<KeyValuePair<Curve3d, Curve3d>> curvePairs)
        {
            var result = new List<Curve3d>();
            if (curvePairs == null)
            {
                return result;
            }
            foreach (var curvePair in curvePairs)
            {
                var curve2 = curvePair.Value;
                var curve2Interval = curve2.GetInterval();
                var p1 = curve2.EvalPoint(curve2Interval.Lower);
                var p2 = curve2.EvalPoint(curve2Interval.Upper);
                
                var curve1 = curvePair.Key;
                var pointOnCurve1 = curve1.GetClosestPointTo(p1);
                var pointOnCurve2 = curve1.GetClosestPointTo(p2);
                // The projections can come in either order depending on how the second curve runs;
                // swapping keeps the lower parameter first so the interval built below is
                // ascending.
                if (pointOnCurve1.Parameter > pointOnCurve2.Parameter)
                {
                    var tempPoint = pointOnCurve1;
                    pointOnCurve1 = pointOnCurve2;
                    pointOnCurve2 = tempPoint;
                }
                
                Curve3d curveIntersection = null;
                if ((int)curve1.Type == Polyline3dTypeId)
                {
                    var segments = ((Polyline3d)curve1).Segments;
                    var lowerInterval = pointOnCurve1.Parameter;
                    var upperInterval = pointOnCurve2.Parameter;
                    // The code treats the integer part of a polyline parameter as the segment
                    // index and the fraction as the position on that segment. For parameters 1.25
                    // and 3.0 on a three-segment polyline, lowerSegment is 1 and upperSegment is
                    // 3.
                    var lowerSegment = (int)Math.Floor(lowerInterval);
                    var upperSegment = (int)Math.Floor(upperInterval);
                    // A parameter equal to the segment count means the very end of the last
                    // segment; with three segments, 3 becomes segment 2 and the upper bound below
                    // becomes 3.0 - 2 = 1.0.
                    if (upperSegment == segments.Count)
                    {
                        --upperSegment;
                    }
                    var polyline = new Polyline3d();
                    for (var i = lowerSegment; i <= upperSegment; ++i)
                    {
                        var segmentCurve = (Curve3d)segments[i].Clone();
                        Interval interval = null;
                        if (i == lowerSegment)
                        {
                            interval = segmentCurve.GetInterval();
                            // Only the first segment is cut at its start, to the fractional part,
                            // e.g. 1.25 - 1 = 0.25.
                            interval.Lower = lowerInterval - lowerSegment;
                        }
                        if (i == upperSegment)
                        {
                            if (interval == null)
                            {
                                interval = segmentCurve.GetInterval();
                            }
                            interval.Upper = upperInterval - upperSegment;
                        }
                        // Inner segments keep their full interval and are added unchanged; an end
                        // segment whose SetInterval fails is left out of the polyline.
                        if (interval == null || segmentCurve.SetInterval(interval))
                        {
                            polyline.AddGeometry(segmentCurve);
                        }
                    }
                    curveIntersection = polyline;
                }
                else
                {
                    curveIntersection = (Curve3d)curve1.Clone();
                    var interval = new Interval(pointOnCurve1.Parameter, pointOnCurve2.Parameter);
                    // If the trim fails, the pair is skipped rather than returning an untrimmed
                    // copy.
                    if (!curveIntersection.SetInterval(interval))
                    {
                        continue;
                    }
                }
                if (curveIntersection != null)
                {
                    result.Add(curveIntersection);
                }
            }
            return result;
        }

        public override void Invalidate()
        {
            base.Invalidate();
        }

        /// <summary>
        /// Resets the builder, sets 3D mode and by-object color, line type and weight, then draws
        /// only the cached preview. When the last build failed or none has run, the entity draws
        /// nothing.
        /// </summary>
        public override void OnDraw(GeometryBuilder dc)
        {
            dc.Clear();
            dc.Is3d = true;
            dc.Color = Colors.ByObject;
            dc.LineType = LineTypes.ByObject;
            dc.LineWidth = LineWeights.ByObject;

            if (_3dImage != null)
            {
                dc.Draw3dImage(_3dImage);
            }
        }

        /// <summary>
        /// Rebuild sets change bit 2 through TryModify so that the next OnUpdate rebuilds the body;
        /// other events go to the base class.
        /// </summary>
        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            if (ev == McEntity.Events.Rebuild)
            {
                TryModify(2);
                return hresult.s_Ok;
            }
            return base.OnEvent(ev, param);
        }

        public override hresult OnUpdate()
        {
            // Bit 2 is the one set by TryModify(2) in OnEvent and PlaceObject; any other change
            // leaves the body and preview untouched.
            if ((DbEntity.ChangesMask & 2u) == 0u)
            {
                return hresult.s_Ok;
            }
            // GetSolidBody returns a fresh body on each call, so each rebuild starts empty and
            // only the preview is kept afterwards.
            SolidBody solidBody = GetSolidBody();
            if (solidBody == null)
            {
                return hresult.s_Ok;
            }
            // Cleared before building so that a failed build leaves no stale preview from earlier
            // input.
            _3dImage = null;
            if (Build3dBody(solidBody))
            {
                _3dImage = solidBody.GetModelPreview(SolidBody.PreviewType.Faces);
            }
            return hresult.s_Ok;
        }

        /// <summary>
        /// Размещение объекта по умолчанию.
        /// </summary>
        public override hresult PlaceObject()
        {
            return PlaceObject(McEntity.PlaceFlags.eplfFreePlace);
        }

        /// <summary>
        /// Размещение объекта с заданными флагами.
        /// </summary>
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            return this.PlaceObject(lInsertType, null);
        }

        /// <summary>
        /// Clears all selections, then adds the entity to the current document if it has none and
        /// marks it for rebuild. Without eplfUsePointSets it then asks for the joint type, the two
        /// groups of parts, and the seam edges or faces on each group. Cancel returns e_Abort; a
        /// Command result ends the current group or pick loop and moves to the next step.
        /// </summary>
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType, List<ExValue> AdditionalParameters)
        {
            _weldableObjectIds1.Clear();
            _weldableObjectIds2.Clear();
            _weldableGeometryIds1.Clear();
            _weldableGeometryIds2.Clear();

            McObjectId docId = DbEntity.DocumentID;
            // An entity that has no document and cannot be added to the current one fails here,
            // before any prompt.
            if (docId.IsNull && !DbEntity.AddToCurrentDocument())
            {
                return hresult.e_Fail;
            }
            // Sets change bit 2 so that OnUpdate builds the body from the selections gathered
            // below.
            TryModify(2);

            if ((lInsertType & McEntity.PlaceFlags.eplfUsePointSets) == 0)
            {
                using (var inputJig = new InputJig())
                {
                    inputJig.For3d = true;

                    // Получаем от пользователя тип сварного соединения
                    InputResult inputResult = null;
                    KmWeldJointType jointType = KmWeldJointType.Undefined;

                    // Создание и запуск команды.
                    var commands = inputJig.BuildCommand(1, 1);
                    commands.Add(1, "Стыковое", "Butt");
                    commands.Add(2, "Угловое", "Corner");
                    commands.Add(3, "Нахлесточное", "Lap");
                    commands.Add(4, "Тавровое", "Tee");
                    commands.Complete();

                    inputJig.SelectKeyword("Укажите тип сварного соединения");
                    var commandEventArgs = inputJig.GetCommand();
                    // Keyword ids 1 to 4 are cast directly to KmWeldJointType; a CommandID of zero
                    // or less leaves Undefined, and the placement aborts.
                    if (commandEventArgs.CommandID > 0)
                    {
                        jointType = (KmWeldJointType)commandEventArgs.CommandID;
                    }
                    if (jointType == KmWeldJointType.Undefined)
                    {
                        return hresult.e_Abort;
                    }
                    
                    // Получаем группы свариваемых деталей
                    commands.Reset();
                    commands.Complete();
                    // Runs twice, first for the first group and then for the second. Each group
                    // collects objects until a Command result; a null object id aborts the whole
                    // placement.
                    for (var groupCount = 0; groupCount < 2; groupCount += 1)
                    {
                        while (true)
                        {                            
                            var message = groupCount == 0
                                ? "Укажите первую группу свариваемых деталей"
                                : "Укажите вторую группу свариваемых деталей";
                            inputResult = inputJig.SelectObject(message);
                            if (inputResult.Result == InputResult.ResultCode.Cancel)
                            {
                                return hresult.e_Abort;
                            }
                            if (inputResult.Result == InputResult.ResultCode.Command)
                            {
                                break;
                            }
                            var objectId = inputResult.ObjectId;
                            if (objectId.IsNull)
                            {
                                return hresult.e_Abort;
                            }
                            if (groupCount == 0)
                            {
                                _weldableObjectIds1.Add(objectId);
                            }
                            else
                            {
                                _weldableObjectIds2.Add(objectId);
                            }
                        }
                    }

                    // Получаем сварочные швы
                    EntityGeomType allowedGeometryType = 0;
                    var isCountrolFlags = false;
                    for (var numberOfParts = 0; numberOfParts < 2; numberOfParts += 1)
                    {
                        EntityGeomType lastSelectedGeometryType = 0;
                        List<McObjectId> weldableObjectIds = null;
                        // Hover filter for GetEntity: it accepts only geometry on a part of the
                        // current group whose type shares a bit with allowedGeometryType. It also
                        // records that type in lastSelectedGeometryType, which the pick loop reads
                        // to choose the connection kind.
                        inputJig.MouseMove = (object s, InputEventArgs e) =>
                        {
                            e.Accept = false;
                            McObjectId snappedObjectId = e.SnapedObjectId;
                            if (snappedObjectId.IsNull || !weldableObjectIds.Contains(snappedObjectId))
                            {
                                return;
                            }
                            EntityGeometry entityGeometry = Service.GetFEVGeometry(e.ObjectId);
                            if (entityGeometry == null)
                            {
                                return;
                            }
                            lastSelectedGeometryType = entityGeometry.GeometryType;
                            if (entityGeometry != null && ((lastSelectedGeometryType & allowedGeometryType) != 0))
                            {
                                e.Accept = true;
                            }
                        };
                        String message = null;
                        if (numberOfParts == 0)
                        {
                            // The handler captures the variable weldableObjectIds, so assigning it
                            // here, after the lambda is created, is what the filter will see.
                            weldableObjectIds = _weldableObjectIds1;
                            // The first group accepts either curves or surfaces; the first
                            // accepted pick then narrows this mask for every later pick, including
                            // those on the second group.
                            allowedGeometryType = EntityGeomType.kCurveEntities | EntityGeomType.kSurfaceEntities | EntityGeomType.kSurfaceEntities;
                            message = "Укажите расположение основного шва на первой детали";
                        }
                        else
                        {
                            // allowedGeometryType is not reset, so the second group is held to the
                            // geometry kind fixed on the first group.
                            weldableObjectIds = _weldableObjectIds2;
                            message = "Укажите расположение основного шва на второй детали";
                        }
                        while (true)
                        {
                            var result = inputJig.GetEntity(message, (uint)allowedGeometryType);
                            if (result.Result == InputResult.ResultCode.Cancel)
                            {
                                return hresult.e_Abort;
                            }
                            if (result.Result == InputResult.ResultCode.Command)
                            {
                                break;
                            }
                            if (numberOfParts == 0)
                            {
                                // Only the first accepted pick on the first group decides: a curve
                                // gives EdgeToEdge and a surface gives SurfaceToSurface. If
                                // neither bit matches, the kind stays Unknown, and the flag still
                                // stops later picks from deciding.
                                if (!isCountrolFlags)
                                {
                                    if ((lastSelectedGeometryType & EntityGeomType.kCurveEntities) != 0)
                                    {
                                        allowedGeometryType = EntityGeomType.kCurveEntities;
                                        _connectionKind = ConnectionKind.EdgeToEdge;
                                    }
                                    else if ((lastSelectedGeometryType & (EntityGeomType.kSurfaceEntities | EntityGeomType.kSurfaceEntities)) != 0)
                                    {
                                        allowedGeometryType = EntityGeomType.kSurfaceEntities | EntityGeomType.kSurfaceEntities;
                                        _connectionKind = ConnectionKind.SurfaceToSurface;
                                    }
                                    isCountrolFlags = true;
                                }
                                _weldableGeometryIds1.Add(result.ObjectId);
                            }
                            else
                            {
                                _weldableGeometryIds2.Add(result.ObjectId);
                            }
                        }
                    }
                }
            }
            return hresult.s_Ok;
        }
        
        /// <summary>
        /// Clears the body, joins each group's picked curves into one curve, trims the first
        /// group's curve to the span facing the second, and sweeps a circular section along the
        /// result. Any picked id that does not yield curve geometry fails the build; if either
        /// group has no curves, nothing is swept and the result is still true.
        /// </summary>
        bool BuildEdgeToEdge3dBody(SolidBody solidBody)
        {
            if (solidBody == null)
            {
                return false;
            }
            solidBody.Clear();

            var groupEdgeCurves = new Curve3d[2];
            for (int numberOfParts = 0; numberOfParts < 2; ++numberOfParts)
            {
                var weldableGeometryIds = numberOfParts == 0 ? _weldableGeometryIds1 : _weldableGeometryIds2;
                // With one id the curve itself is used; with more, a Polyline3d is created up
                // front and every curve of the group is added to it in pick order.
                groupEdgeCurves[numberOfParts] = weldableGeometryIds.Count > 1 ? new Polyline3d() : null;
                foreach (var weldableId in weldableGeometryIds)
                {
                    // Получаем кривые граней детали
                    var edgeCurveEntityGeom = Service.GetFEVGeometry(weldableId);
                    if (edgeCurveEntityGeom == null || ((edgeCurveEntityGeom.GeometryType & EntityGeomType.kCurveEntities) == 0))
                    {
                        return false;
                    }
                    var curve3d = (Curve3d)edgeCurveEntityGeom.AsCurve().Clone();
                    if (groupEdgeCurves[numberOfParts] == null)
                    {
                        groupEdgeCurves[numberOfParts] = curve3d;
                        continue;
                    }
                    ((Polyline3d)groupEdgeCurves[numberOfParts]).AddGeometry(curve3d);
                }
            }

            // Создаем пересечение
            if (groupEdgeCurves[0] != null && groupEdgeCurves[1] != null)
            {
                var curvePairs = new List<KeyValuePair<Curve3d, Curve3d>>();
                curvePairs.Add(new KeyValuePair<Curve3d, Curve3d>(groupEdgeCurves[0], groupEdgeCurves[1]));
                // A single pair gives at most one curve: group one's curve cut between the
                // projections of group two's end points.
                var intersectionCurves = GetCurveIntersection(curvePairs);
                foreach (var curve in intersectionCurves)
                {
                    var interval = curve.GetInterval();
                    var vectorList = (List<Vector3d>)null;
                    // EvalPoint with one derivative fills vectorList, and its first entry orients
                    // the arc at the start point; the size argument is 1.5 * 2 = 3.0.
                    var circArc = new CircArc3d(curve.EvalPoint(interval.Lower, 1, ref vectorList), vectorList[0], 1.5 * 2);

                    var arcEntityGeometryCollection = new List<EntityGeometry>() { new EntityGeometry(circArc) };
                    // Each sweep is joined into the same body, and the first failed sweep fails
                    // the whole build.
                    if (!solidBody.ExtrudeAlongPath(arcEntityGeometryCollection, curve, BoolOperType.kJoin))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// For every pair of surfaces, one from each group, intersects the surfaces and turns each
        /// intersection curve into seam paths, then sweeps a circular section along every path. A
        /// missing geometry or a surface with no linked edges fails the build; a pair whose
        /// surfaces do not intersect adds no paths.
        /// </summary>
        bool BuildSurfaceToSurface3dBody(SolidBody solidBody)
        { 
            if (solidBody == null)
            {
                return false;
            }
            solidBody.Clear();

            var weldPaths = new List<WeldPath>();

            // Создаем пути сварных швов
            foreach (var groupObjectId1 in _weldableGeometryIds1)
            {
                var groupEntityGeometry1 = Service.GetFEVGeometry(groupObjectId1);
                if (groupEntityGeometry1 == null)
                {
                    return false;
                }
                
                foreach (var groupObjectId2 in _weldableGeometryIds2)
                {
                    var groupEntityGeometry2 = Service.GetFEVGeometry(groupObjectId2);
                    if (groupEntityGeometry2 == null)
                    {
                        return false;
                    }
                    Curve3d[] intersectionCurves1 = null;
                    Point3d[] intersectionPoints1 = null;
                    // A positive count means the surfaces meet; the curves returned are processed
                    // below and the points are not used.
                    if (Service.IntersectSurfaces(groupEntityGeometry1, groupEntityGeometry2, out intersectionCurves1, out intersectionPoints1, Service.Tol3d) > 0)
                    {
                        // Получаем кромки свариваемых поверхностей
                        var edgeObjectIds1 = Service.GetLinkedFEVsToObject(groupObjectId1, EntityGeomType.kCurveEntities);
                        if (edgeObjectIds1 == null || edgeObjectIds1.Count == 0)
                        {
                            return false;
                        }
                        var edgeObjectIds2 = Service.GetLinkedFEVsToObject(groupObjectId2, EntityGeomType.kCurveEntities);
                        if (edgeObjectIds2 == null || edgeObjectIds2.Count == 0)
                        {
                            return false;
                        }

                        // Для каждого отрезка пересечения поверхностей находим пересечения с кромками поверхностей
                        foreach (var intersectionCurve1 in intersectionCurves1)
                        {
                            var intersectionCurves = new List<Curve3d>();
                            // Intersection curves with this type id are treated as lines: each is
                            // cut to the stretches inside each surface's edges, and those
                            // stretches are then overlapped.
                            if ((int)intersectionCurve1.Type == IntersectionCurveTypeId)
                            {
                                var edgeIntersectionCurves = new List<Curve3d>[] { new List<Curve3d>(), new List<Curve3d>() };
                                Point3d edgeIntersectionPoint = default;
                                for (var comdGeomNum = 0; comdGeomNum < 2; comdGeomNum++)
                                {
                                    var edgeObjectIds = comdGeomNum == 0 ? edgeObjectIds1 : edgeObjectIds2;
                                    var edgePoints = new List<Point3d>();
                                    foreach (var edgeObjectId in edgeObjectIds)
                                    {                        
                                        var edgeEntityGeometry = Service.GetFEVGeometry(edgeObjectId);
                                        if (edgeEntityGeometry == null)
                                        {
                                            return false;
                                        }
                                        // Only line, circular-arc and elliptic-arc edges are
                                        // intersected; edges of other types add no points.
                                        switch (edgeEntityGeometry.GeometryType)
                                        {
                                            case EntityGeomType.kLine:
                                            {
                                                if (edgeEntityGeometry.LineSeg.IntersectWith((LineEnt3d)intersectionCurve1, out edgeIntersectionPoint))
                                                {
                                                    edgePoints.Add(edgeIntersectionPoint);
                                                }
                                                break;
                                            }
                                            case EntityGeomType.kCircArc:
                                            case EntityGeomType.kEllipticArc:
                                            {
                                                var point1 = Point3d.Origin;
                                                var point2 = Point3d.Origin;
                                                int pointsCount = 0;
                                                var result = edgeEntityGeometry.GeometryType == EntityGeomType.kCircArc ?
                                                    edgeEntityGeometry.CircArc.IntersectWith((LineEnt3d)intersectionCurve1, out pointsCount, out point1, out point2) :
                                                    edgeEntityGeometry.EllipArc.IntersectWith((LineEnt3d)intersectionCurve1, ref pointsCount, ref point1, ref point2);
                                                if (result)
                                                {
                                                    if (pointsCount > 0)
                                                    {
                                                        edgePoints.Add(point1);
                                                    }
                                                    if (pointsCount > 1)
                                                    {
                                                        edgePoints.Add(point2);
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    var edgePointsCount = edgePoints.Count;
                                    // The points are joined in pairs, so an odd count breaks out
                                    // of the loop over both surfaces. A break on the first surface
                                    // leaves both segment lists empty, and one on the second
                                    // leaves the second list empty, so no pairs form and this
                                    // curve adds no paths.
                                    if (edgePointsCount % 2 != 0)
                                    {
                                        break;
                                    }
                                    var sortedEdgePoints = new List<Point3d>(edgePointsCount);
                                    var sortedEdgeDeviations = new List<double>(edgePointsCount);
                                    Vector3d basePointDeviationDirection = Vector3d.Identity;
                                    var count = 0;
                                    // Insertion sort by signed distance from the first point, the
                                    // sign coming from the direction to the second point. Example
                                    // with A at 0, B at +4, C at 2 the other way and D at +1: the
                                    // list is [A,B], then C (-2) goes in front as [C,A,B], then D
                                    // (1) goes before B as [C,A,D,B].
                                    foreach (var edgePoint in edgePoints)
                                    {
                                        if (count == 0)
                                        {
                                            sortedEdgePoints.Add(edgePoint);
                                            sortedEdgeDeviations.Add(0.0);
                                        }
                                        else
                                        {
                                            var deviationVector = edgePoint - edgePoints[0];
                                            var deviationLenth = deviationVector.Length;
                                            if (count == 1)
                                            {
                                                basePointDeviationDirection = deviationVector;
                                                sortedEdgePoints.Add(edgePoint);
                                                sortedEdgeDeviations.Add(deviationLenth);
                                            }
                                            else
                                            {
                                                deviationLenth = deviationLenth * (basePointDeviationDirection.IsCodirectionalTo(deviationVector) ? 1 : -1);
                                                var sortedEdgePointIndex = 0;
                                                for (; sortedEdgePointIndex < count; sortedEdgePointIndex++)
                                                {
                                                    if (deviationLenth < sortedEdgeDeviations[sortedEdgePointIndex])
                                                    {
                                                        break;
                                                    }
                                                }
                                                sortedEdgePoints.Insert(sortedEdgePointIndex, edgePoint);
                                                sortedEdgeDeviations.Insert(sortedEdgePointIndex, deviationLenth);
                                            }
                                        }
                                        count++;
                                    }

                                    // Consecutive sorted points bound the stretches of the line
                                    // inside the face; [C,A,D,B] gives the segments C–A and D–B.
                                    for (int i = 0; i < count; i += 2)
                                    {
                                        edgeIntersectionCurves[comdGeomNum].Add(new LineSeg3d(sortedEdgePoints[i], 
                                            sortedEdgePoints[i + 1]));
                                    }
                                }

                                //пересекаем отрезки и получаем кривые пересечения
                                var curvePairs = new List<KeyValuePair<Curve3d, Curve3d>>();
                                foreach (var selectedCurve in edgeIntersectionCurves[0])
                                {
                                    foreach (var curve in edgeIntersectionCurves[1])
                                    {
                                        curvePairs.Add(new KeyValuePair<Curve3d, Curve3d>(selectedCurve, curve));
                                    }
                                }
                                intersectionCurves.AddRange(GetCurveIntersection(curvePairs));
                            }
                            else
                            {
                                // Other intersection curves are used whole as seam paths, with no
                                // trimming against the edges.
                                intersectionCurves.Add(intersectionCurve1);
                            }
                            
                            foreach (var intersectionCurve in intersectionCurves)
                            {
                                var weldPath = new WeldPath { path = intersectionCurve, 
                                    surface1EntityGeometry = groupEntityGeometry1, surface2EntityGeometry = groupEntityGeometry2 };
                                weldPaths.Add(weldPath);
                            }
                        }
                    }
                }
            }
           
            // Only the sweeps are guarded: an exception is sent to the debug output and reported
            // as a failed build. Failures in the path search above return false directly.
            try
            {
                foreach (var weldPath in weldPaths)
                {
                    var interval = weldPath.path.GetInterval();
                    var vectorList = (List<Vector3d>)null;

                    var startPoint = weldPath.path.EvalPoint(interval.Lower, 1, ref vectorList);
                    var crossSection = new CircArc3d(startPoint, vectorList[0], 1.5 * 2);

                    var crossSectionEntityGeometry = new List<EntityGeometry>() { new EntityGeometry(crossSection) };

                    if (!solidBody.ExtrudeAlongPath(crossSectionEntityGeometry, weldPath.path, BoolOperType.kJoin))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch(Exception ex)
            {
                McContext.DebugOutputMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Dispatches on the kind fixed during placement; any other kind clears the body when one
        /// is given and returns false, so OnUpdate keeps no preview.
        /// </summary>
        bool Build3dBody(SolidBody solidBody)
        {
            switch (_connectionKind)
            {
                case ConnectionKind.EdgeToEdge:
                    return BuildEdgeToEdge3dBody(solidBody);
                case ConnectionKind.SurfaceToSurface:
                    return BuildSurfaceToSurface3dBody(solidBody);
                default:
                    solidBody?.Clear();
                    return false;
            }
        }

        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Writes the four id lists, the connection kind, a flag for the preview and then the
        /// preview itself, inside one version block. read expects exactly this order, so any change
        /// here needs the same change there together with a new version.
        /// </summary>
        public override hresult write (McStream stream)
        {
            stream.WriteVersionBlockStart(CurrentSchoolVersion, CurrentSchoolSubVersion);
            
            stream.PutIdArr(_weldableObjectIds1.ToArray());
            stream.PutIdArr(_weldableObjectIds2.ToArray());
            stream.PutIdArr(_weldableGeometryIds1.ToArray());
            stream.PutIdArr(_weldableGeometryIds2.ToArray());
            stream.PutInt((int)_connectionKind);
            bool image_exists = _3dImage != null;
            stream.PutBool(image_exists);
            if (image_exists)
            {
                _3dImage.write(stream);
            }

            stream.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Reads the fields in the order write stores them and returns e_Fail at the first field
        /// that is missing. The lists and the preview are reset first, so a failure partway through
        /// leaves only the fields read so far.
        /// </summary>
        public override hresult read (McStream stream)
        {
            short readSchoolVersion = 0;
            short readSchoolSubVersion = 0;

            if (!stream.ReadVersionBlockStart(out readSchoolVersion, out readSchoolSubVersion))
            {
                return hresult.e_Fail;
            }
            if (readSchoolVersion != CurrentSchoolVersion)
            {
                return hresult.e_Fail;
            }

            hresult result = hresult.s_Ok;

            _weldableObjectIds1.Clear();
            _weldableObjectIds2.Clear();
            _weldableGeometryIds1.Clear();
            _weldableGeometryIds2.Clear();
            _3dImage = null;
            McObjectId[] id_arr = null;
            if (!stream.GetIdArr(out id_arr))
            {
                return hresult.e_Fail;
            }
            _weldableObjectIds1.AddRange(id_arr);

            if (!stream.GetIdArr(out id_arr))
            {
                return hresult.e_Fail;
            }
            _weldableObjectIds2.AddRange(id_arr);

            if (!stream.GetIdArr(out id_arr))
            {
                return hresult.e_Fail;
            }
            _weldableGeometryIds1.AddRange(id_arr);

            if (!stream.GetIdArr(out id_arr))
            {
                return hresult.e_Fail;
            }
            _weldableGeometryIds2.AddRange(id_arr);

            int valueInt;
            if (!stream.GetInt(out valueInt))
            {
                return hresult.e_Fail;
            }
            _connectionKind = (ConnectionKind)valueInt;

            bool image_exists;
            if (!stream.GetBool(out image_exists))
            {
                return hresult.e_Fail;
            }
            if (image_exists)
            {
                _3dImage = new McCxImage();
                // The preview reads its own data from the same stream, and its failure code is
                // returned as is.
                if ((result = _3dImage.read(stream)).IsFailure())
                {
                    return result;
                }
            }
            else
            {
                _3dImage = null;
            }
            // The block must end right after the preview; trailing data or a missing end marker
            // fails the read.
            if (!stream.ReadVersionBlockEnd())
            {
                return hresult.e_Fail;
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Возвращает SolidBody объекта.
        /// </summary>
        public SolidBody GetSolidBody()
        {
            // Creates a new body on every call, so the body is never shared between updates;
            // OnUpdate keeps only the preview made from it.
            return new SolidBody(false);
        }
        #endregion
    }
}
