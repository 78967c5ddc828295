/*
 * Drives interactive placement of one trace object with a jig. Mouse moves preview and snap the
 * route, clicks commit points, and FinalizePlaceObject attaches the finished trace to what it
 * starts and ends on. The phase is read from the trace's point count. With no points, the cursor
 * picks a start target among equipment, connectors and other traces. The first click on such a
 * target creates a two-point trace whose last point then follows the cursor, and each later click
 * on an end target adds a point and may stop the jig. The start and end targets, with their points
 * and directions, live in fields shared by all three methods.
 */
namespace CalvoNia
{
    using Pelvira;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using Pelvira.NativeLineTypes;
    using System;
    using System.Collections.Generic;

    public class McTraceCustomPlacer : IDisposable
    {
        /// <summary>
        /// Set in the constructor and cleared by the first accepted click, so the start branch of
        /// OnJigMouseClick runs only once.
        /// </summary>
        protected bool m_bFirstClick;
        public CustomJig m_jig;
        public McGeomParam m_paramEnd;
        public McGeomParam m_paramStart;
        public Point3d m_ptEnd;
        public Point3d m_ptStart;
        public McTraceObj2 m_object;
        /// <summary>
        /// Direction at each end: a connector's normalized direction (negated for the end),
        /// otherwise Vector3d.Identity.
        /// </summary>
        public Vector3d m_vEnd;
        public Vector3d m_vStart;
        public McTraceCustomPlacer(McTraceObj2 obj)
        {
            this.m_object = obj;
            this.m_vStart = new Vector3d(0.0, 0.0, 0.0);
            this.m_vEnd = new Vector3d(0.0, 0.0, 0.0);
            this.m_ptStart = new Point3d(0.0, 0.0, 0.0);
            this.m_ptEnd = new Point3d(0.0, 0.0, 0.0);
            this.m_paramStart = new McGeomParam();
            this.m_paramEnd = new McGeomParam();
            this.m_jig = new CustomJig();
            // Both handlers read m_object and return early when it is null.
            this.m_jig.MouseMove += new EventHandler<InputEventArgs>(this.OnJigMouseMove);
            this.m_jig.MouseClick += new EventHandler<InputEventArgs>(this.OnJigMouseClick);
            this.m_jig.OffsetTypes = new List<Guid>();
            this.m_jig.OffsetTypes.Add(McTraceObj2.TypeID);
            this.m_jig.OffsetTypes.Add(ObjectTypes.McPolyline);
            this.m_jig.OffsetTypes.Add(ObjectTypes.McAreaEntity);
            this.m_jig.OffsetTypes.Add(ObjectTypes.McContourEntity);
            this.m_jig.OffsetTypes.Add(ObjectTypes.McNativeLongObject);
            this.m_jig.OffsetPrompt = CalvoNia.Properties.Resources.IDS_TRACE_OFFSET_PROMPT;
            InputJig.PropertyInpector.SetSource(this.m_object);
            InputJig.PropertyInpector.UpdateProperties();
            this.m_jig.For3d = true;
            this.m_bFirstClick = true;
        }

        /// <summary>
        /// Clears the global Main.DocPainter, which the move handler uses to draw markers, then
        /// disposes the jig and drops the reference.
        /// </summary>
        public void Dispose()
        {
            Main.DocPainter = null;
            this.m_jig.Dispose();
            this.m_jig = null;
        }

        private void OnJigMouseMove(object sender, InputEventArgs args)
        {
            // A directly picked object wins; the snapped object is used only when nothing is
            // picked.
            McObjectId objectId = args.ObjectId;
            if (objectId.IsNull && !args.SnapedObjectId.IsNull)
            {
                objectId = args.SnapedObjectId;
            }
            if (this.m_object == null)
            {
                return;
            }
            // Markers from the previous move are wiped before new ones are drawn; Update at the
            // end of the handler repaints.
            if (Main.DocPainter != null)
            {
                Main.DocPainter.RemoveAll();
            }
            Polyline3d trace = this.m_object.Trace;
            // No points yet means the start has not been clicked, so this branch only chooses and
            // previews the start target.
            if (trace.Points.Count == 0)
            {
                // Leaving the previous start target removes its highlight and resets the stored
                // start.
                if (this.m_paramStart.ID != args.ObjectId)
                {
                    Main.HighlightObject(this.m_paramStart.ID, false);
                    this.m_paramStart.Purge();
                }
                if (!objectId.IsNull)
                {
                    bool bHighlight = true;
                    McEntity entity = objectId.GetObject() as McEntity;
                    // Equipment prefers its nearest connector. The start then snaps to the
                    // connector's origin and direction, and the equipment is not highlighted.
                    // Failing that, the equipment's origin is used if a connection is allowed.
                    if (entity is McEquipmentObj2)
                    {
                        McEquipmentObj2 equipment = entity as McEquipmentObj2;
                        McConnectorObj2 connector = equipment.GetNearestConnector(args.Point, this.m_object);
                        if (connector != null)
                        {
                            this.m_ptStart = connector.ucsOrigin;
                            this.m_vStart = connector.Direction.GetNormal();
                            this.m_paramStart.ID = connector.ID;
                            bHighlight = false;
                        }
                        else if (McDynPropObject2.IsEnableConnectionTo(this.m_object, equipment))
                        {
                            this.m_ptStart = equipment.ucsOrigin;
                            this.m_vStart = Vector3d.Identity;
                            this.m_paramStart.ID = objectId;
                        }
                    }
                    else if (entity is McConnectorObj2)
                    {
                        McConnectorObj2 connector = entity as McConnectorObj2;
                        if (McDynPropObject2.IsEnableConnectionTo(this.m_object, connector))
                        {
                            this.m_ptStart = connector.ucsOrigin;
                            this.m_vStart = connector.Direction.GetNormal();
                            this.m_paramStart.ID = objectId;
                        }
                    }
                    else if (entity is McTraceObj2)
                    {
                        McTraceObj2 traceObj = entity as McTraceObj2;
                        // A trace from another template is still measured, but it is not accepted
                        // as the start. Only a same-template trace with a parameter at the closest
                        // point becomes the start target.
                        if (traceObj.TemplateUId != this.m_object.TemplateUId)
                        {
                            bHighlight = false;
                        }
                        this.m_ptStart = traceObj.Trace.ClosestPointTo(args.Point);
                        this.m_vStart = Vector3d.Identity;
                        McGeomParam param = traceObj.DbEntity.GetParamAtPoint(this.m_ptStart);
                        if ((param != null) && bHighlight)
                        {
                            this.m_paramStart = param;
                            this.m_paramStart.ID = objectId;
                        }
                        else
                        {
                            this.m_paramStart.Purge();
                        }
                    }
                    else
                    {
                        this.m_paramStart.Purge();
                    }
                    if (!this.m_paramStart.ID.IsNull && bHighlight)
                    {
                        Main.HighlightObject(entity.DbEntity, true);
                    }
                }
                // With no target, the start follows the cursor and no marker is drawn; the first
                // click still needs a target.
                if (this.m_paramStart.ID.IsNull)
                {
                    this.m_ptStart = args.Point;
                    this.m_vStart = Vector3d.Identity;
                }
                if (!this.m_paramStart.ID.IsNull)
                {
                    Main.DrawStartPlace(Main.DocPainter, this.m_ptStart, this.m_vStart);
                }
            }
            else if (2 <= trace.Points.Count)
            {
                // Right after the first click the trace has exactly two points. If the start has a
                // direction, the moving point is held on the ray from the start along m_vStart.
                // Example: start (0,0,0), m_vStart (1,0,0) and cursor (5,3,0) give (5,0,0). Cursor
                // (-2,1,0) projects behind the start, so the point is clamped to start plus
                // m_vStart, which is (1,0,0).
                if ((2 == trace.Points.Count) && !this.m_vStart.IsZeroLength())
                {
                    Line3d line = new Line3d(this.m_ptStart, this.m_ptStart + this.m_vStart);
                    Point3d ptClosest = line.ClosestPointTo(args.Point);
                    Vector3d vOffset = ptClosest - this.m_ptStart;
                    if (vOffset.IsCodirectionalTo(this.m_vStart, Main.tol) && !vOffset.IsZeroLength(Main.tol))
                    {
                        trace.Points[trace.Points.Count - 1] = line.ClosestPointTo(args.Point);
                    }
                    else
                    {
                        trace.Points[trace.Points.Count - 1] = this.m_ptStart + this.m_vStart;
                    }
                }
                else
                {
                    // Later segments, or a start without a direction, follow the cursor freely.
                    trace.Points[trace.Points.Count - 1] = args.Point;
                }
                // Moving off the previous end target unhighlights it and resets the end point and
                // direction to the cursor.
                if (this.m_paramEnd.ID != objectId)
                {
                    Main.HighlightObject(this.m_paramEnd.ID, false);
                    this.m_paramEnd.Purge();
                    this.m_ptEnd = args.Point;
                    this.m_vEnd = Vector3d.Identity;
                }
                if (!objectId.IsNull)
                {
                    bool bHighlight = true;
                    McEntity entity = objectId.GetObject() as McEntity;
                    if (entity is McEquipmentObj2)
                    {
                        McEquipmentObj2 equipment = entity as McEquipmentObj2;
                        McConnectorObj2 connector = equipment.GetNearestConnector(args.Point, this.m_object);
                        if (connector != null)
                        {
                            this.m_ptEnd = connector.ucsOrigin;
                            // End directions take the connector direction negated. The marker
                            // below is drawn with -m_vEnd, so it shows the connector's own
                            // direction.
                            this.m_vEnd = -connector.Direction.GetNormal();
                            this.m_paramEnd.ID = connector.ID;
                            bHighlight = false;
                        }
                        else if (McDynPropObject2.IsEnableConnectionTo(this.m_object, equipment))
                        {
                            this.m_ptEnd = equipment.ucsOrigin;
                            this.m_vEnd = Vector3d.Identity;
                            this.m_paramEnd.ID = objectId;
                        }
                    }
                    else if (entity is McConnectorObj2)
                    {
                        McConnectorObj2 connector = entity as McConnectorObj2;
                        if (McDynPropObject2.IsEnableConnectionTo(this.m_object, connector))
                        {
                            this.m_ptEnd = connector.ucsOrigin;
                            this.m_vEnd = -connector.Direction.GetNormal();
                            this.m_paramEnd.ID = objectId;
                        }
                    }
                    else if (entity is McTraceObj2)
                    {
                        McTraceObj2 traceObj = entity as McTraceObj2;
                        if (traceObj.TemplateUId != this.m_object.TemplateUId)
                        {
                            bHighlight = false;
                        }
                        this.m_ptEnd = traceObj.Trace.ClosestPointTo(args.Point);
                        this.m_vEnd = Vector3d.Identity;
                        McGeomParam param = traceObj.DbEntity.GetParamAtPoint(this.m_ptEnd);
                        if ((param != null) && bHighlight)
                        {
                            this.m_paramEnd = param;
                            this.m_paramEnd.ID = objectId;
                        }
                        else
                        {
                            this.m_paramEnd.Purge();
                        }
                    }
                    // The moving point snaps onto m_ptEnd only when an end target is set and
                    // highlighting is allowed. Cases that cleared bHighlight keep the point
                    // computed above.
                    if (!this.m_paramEnd.ID.IsNull && bHighlight)
                    {
                        trace.Points[trace.Points.Count - 1] = this.m_ptEnd;
                        Main.HighlightObject(entity.DbEntity, true);
                    }
                    if (!this.m_paramEnd.ID.IsNull)
                    {
                        Main.DrawStartPlace(Main.DocPainter, this.m_ptEnd, -this.m_vEnd);
                    }
                }
                else
                {
                    // Nothing under the cursor clears the end target.
                    this.m_paramEnd.Purge();
                }
                // The edited trace is written back only when the object can be opened for
                // modification; otherwise this move's preview is not stored.
                if (this.m_object.TryModify())
                {
                    this.m_object.Trace = trace;
                    this.m_object.DbEntity.Update();
                }
            }
            if (Main.DocPainter != null)
            {
                Main.DocPainter.Update();
            }
        }

        private void OnJigMouseClick(object sender, InputEventArgs args)
        {
            McObjectId objectId = args.ObjectId;
            if (objectId.IsNull && !args.SnapedObjectId.IsNull)
            {
                objectId = args.SnapedObjectId;
            }
            if (this.m_object == null)
            {
                return;
            }
            // The first click counts only on a target with a start parameter. Clicks in empty
            // space do nothing, and the start stays open.
            if (!objectId.IsNull && !this.m_paramStart.ID.IsNull && this.m_bFirstClick)
            {
                // The trace takes its relation properties from the start object before its
                // geometry is created.
                this.m_object.UpdateRelationPropertiesFrom(this.m_paramStart.ID.GetObject() as McDynPropObject2);
                this.m_bFirstClick = false;
                if (this.m_object.TryModify())
                {
                    // Both vertices sit at the start point; the second is the moving point that
                    // OnJigMouseMove drags.
                    Polyline3d trace = new Polyline3d();
                    trace.Vertices.AddVertex(this.m_ptStart);
                    trace.Vertices.AddVertex(this.m_ptStart);
                    this.m_object.Trace = trace;
                    this.m_object.DbEntity.Update();
                }
                Main.HighlightObject(this.m_paramStart.ID, false);
                return;
            }
            // Later clicks commit only on an end target, and the end object copies its relation
            // properties from this trace.
            if (!objectId.IsNull && !this.m_paramEnd.ID.IsNull)
            {
                McDynPropObject2 objEnd = this.m_paramEnd.ID.GetObject() as McDynPropObject2;
                if (objEnd != null)
                {
                    objEnd.UpdateRelationPropertiesFrom(this.m_object);
                }
                Polyline3d trace = this.m_object.Trace;
                if (this.m_object.TryModify())
                {
                    // Duplicating the last point fixes the clicked vertex and adds a new moving
                    // one. FinalizePlaceObject later removes the duplicate left at the end.
                    trace.Vertices.AddVertex(trace.Points[trace.Points.Count - 1]);
                    this.m_object.Trace = trace;
                    this.m_object.DbEntity.Update();
                }
                McTraceObj2 traceObj = objectId.GetObject() as McTraceObj2;
                if (traceObj != null)
                {
                    // Clicking a trace of the same template ends placement, and a trace of another
                    // template lets routing continue. Any other end target ends placement.
                    this.m_jig.StopJig = this.m_object.TemplateUId == traceObj.TemplateUId;
                    return;
                }
                this.m_jig.StopJig = true;
            }
        }

        /// <summary>
        /// The two flags choose which ends get attached. The method always returns s_Ok.
        /// </summary>
        public hresult FinalizePlaceObject(bool bEnableAttachStart, bool bEnableAttachEnd)
        {
            McEntity item;
            double endAttachDistance;
            double rAttachAngle;
            if (!this.m_paramEnd.ID.IsNull)
            {
                Main.HighlightObject(this.m_paramEnd.ID, false);
            }
            Polyline3d trace = this.m_object.Trace;
            List<Pline3dVertex> vertices = trace.Vertices.GetVertices();
            int count = trace.Vertices.Count;
            // Walks backwards so that removing vertex i leaves the indexes of the earlier vertices
            // unchanged, which keeps the snapshot in vertices valid. Example: points A, A, B, B
            // lose indexes 3 and 1 and become A, B.
            for (int i = count - 1; i > 0; i--)
            {
                if (vertices[i].Point.IsEqualTo(vertices[i - 1].Point, Main.tol))
                {
                    trace.Vertices.RemoveVertexAt((uint)i);
                }
            }
            // The trace is reassigned only if vertices were removed.
            if (count != trace.Vertices.Count)
            {
                this.m_object.Trace = trace;
            }
            if (bEnableAttachStart && !this.m_paramStart.ID.IsNull)
            {
                McEntity objAttach = this.m_paramStart.ID.GetObject() as McEntity;
                if (objAttach != null)
                {
                    (objAttach as Pelvira.CustomObjectBase.McCustomBase)?.TryModify();
                    // The target gets a reactor for this trace, after TryModify when the target is
                    // a custom object.
                    objAttach.DbEntity.AddReactor(this.m_object.ID, true);
                    this.m_object.ParamStart = this.m_paramStart;
                    // -1 marks a value as not computed. Math.Sign(x) > -1 keeps zero and positive
                    // results, so a value still at -1 leaves the stored attach value unchanged.
                    double rAttachDistance = -1.0;
                    rAttachAngle = -1.0;
                    if (this.CalcSpecialAttachParametersToTrace(objAttach, this.m_paramStart, true, ref rAttachDistance, ref rAttachAngle))
                    {
                        if (Math.Sign(rAttachDistance) > -1)
                        {
                            this.m_object.AttachDistanceStart = rAttachDistance;
                        }
                        if (Math.Sign(rAttachAngle) > -1)
                        {
                            this.m_object.AttachAngleStart = rAttachAngle;
                        }
                    }
                }
            }
            if (bEnableAttachEnd && !this.m_paramEnd.ID.IsNull)
            {
                // The end is handled the same way as the start, writing the end-side parameter,
                // distance and angle.
                item = this.m_paramEnd.ID.GetObject() as McEntity;
                if (item != null)
                {
                    (item as Pelvira.CustomObjectBase.McCustomBase)?.TryModify();
                    item.DbEntity.AddReactor(this.m_object.ID, true);
                    this.m_object.ParamEnd = this.m_paramEnd;
                    endAttachDistance = -1.0;
                    rAttachAngle = -1.0;
                    if (this.CalcSpecialAttachParametersToTrace(item, this.m_paramEnd, false, ref endAttachDistance, ref rAttachAngle))
                    {
                        if (Math.Sign(endAttachDistance) > -1)
                        {
                            this.m_object.AttachDistanceEnd = endAttachDistance;
                        }
                        if (Math.Sign(rAttachAngle) > -1)
                        {
                            this.m_object.AttachAngleEnd = rAttachAngle;
                        }
                    }
                }
            }
            // Runs once, after both ends have been handled.
            McObjectManager.UpdateAll();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Returns false for non-trace targets, when this trace's tangent cannot be taken, or when
        /// the target segment is missing. Otherwise it returns true, with the distance set and the
        /// angle set only where the tangents meet at a right angle.
        /// </summary>
        public bool CalcSpecialAttachParametersToTrace(McEntity objAttach, McGeomParam paramAttach, bool bStartAttach, ref double rAttachDistance, ref double rAttachAngle)
        {
            McTraceObj2 obj2 = objAttach as McTraceObj2;
            if (obj2 == null)
            {
                return false;
            }
            double inset = 0.0001;
            Polyline3d traceThis = this.m_object.Trace;
            // The tangent is taken 0.0001 of length inside this trace's start or end, so it comes
            // from the end segment itself.
            double len = bStartAttach ? inset : (traceThis.Length - inset);
            Vector3d vector = new Vector3d();
            if (!traceThis.GetFirstDeriv(len, ref vector))
            {
                return false;
            }
            Polyline3d trace = obj2.Trace;
            // The attach parameter splits into a segment index and a fraction. For example, 2.25
            // gives segment 2 and fraction 0.25, and with a segment length of 8 the attach
            // distance is 2.0.
            int intRelativeParam = (int)paramAttach.Param;
            double fraction = paramAttach.Param - intRelativeParam;
            bool firstTry = true;
            while (true)
            {
                double lower = 0.0;
                double upper = 0.0;
                Curve3d geom = trace.Segments.GetSegAt((uint)intRelativeParam, true);
                if (geom == null)
                {
                    return false;
                }
                Interval interval = geom.GetInterval();
                lower = interval.Lower; upper = interval.Upper;
                double segmentLength = geom.Length(lower, upper);
                rAttachDistance = segmentLength * fraction;
                List<Vector3d> pvector = new List<Vector3d>();
                // The target segment's tangent is evaluated at that distance from the segment's
                // start.
                double newU = geom.ParamAtLength(0.0, rAttachDistance, true);
                geom.EvalPoint(newU, 1, ref pvector);
                if (pvector.Count < 1)
                {
                    break;
                }
                Vector3d tangent = pvector[0];
                if (tangent.IsPerpendicularTo(vector, Main.tol))
                {
                    // The signed angle is measured around the cross product of the two tangents.
                    rAttachAngle = tangent.GetAngleTo(vector, tangent.CrossProduct(vector));
                    if (!firstTry)
                    {
                        // After stepping back one segment, the stored parameter becomes the
                        // earlier index plus McTraceObj2.LargeRelativeParam.
                        paramAttach.Param = intRelativeParam + McTraceObj2.LargeRelativeParam;
                    }
                    break;
                }
                // A parallel hit exactly at a segment's start is retried once at the end of the
                // previous segment (fraction 1.0); firstTry limits this to one step back.
                if (!tangent.IsParallelTo(vector, Main.tol) || !Util.FEQ(fraction, 0.0, 0.0001) || (intRelativeParam <= 0) || !firstTry)
                {
                    // Any other non-perpendicular tangent ends the search with only the distance
                    // set.
                    break;
                }
                firstTry = false;
                intRelativeParam--;
                fraction = 1.0;
            }
            return true;
        }
    }
}
