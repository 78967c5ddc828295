/*
 * Drives interactive placement of a connector object through an input jig. PlaceObject sets up the
 * jig, adds the object to the document hidden if it is not there yet, and loops on point input,
 * while OnJigMouseMove moves and orients the object on every mouse move. In the start-point step
 * the connector follows the cursor, binds to a geometry parameter of equipment or a trace under
 * it, and takes its X axis from that geometry; in the direction step its X axis points at the
 * cursor. Command 100 stops the pending point request and runs the object's edit action, after
 * which input resumes. Once a point is accepted, the connector can be re-parented under equipment
 * and registered as a reactor of the bound entity.
 */
using System;
using System.Linq;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;

namespace CalvoNia
{
    public class McConnectorPlacer
    {
        McConnectorObj2 m_object;
        /// <summary>
        /// The two input phases: OnJigMouseMove branches on m_step, and PlaceObject switches to
        /// getDirection only after the start point has been accepted.
        /// </summary>
        enum Steps : int
        {
            getStartPoint = 0,
            getDirection = 1
        }

        Steps m_step;
        /// <summary>
        /// Direction of the object as of the last start-point mouse move; it starts as a zero
        /// vector, and a zero value after the first point makes PlaceObject ask for a direction
        /// explicitly.
        /// </summary>
        Vector3d m_Direction;
        InputJig m_jig;
        /// <summary>
        /// Whether the connector had a direction when placement began; when false, mouse handling
        /// still rotates the axes but never sets HasDirection, and the direction step is skipped.
        /// </summary>
        bool m_bEnableDirection;
        /// <summary>
        /// Set by OnJigCommand before it terminates the jig, so the loop in PlaceObject treats the
        /// ended GetPoint as a command and asks for the point again.
        /// </summary>
        bool m_bStopByCommand;
        public McConnectorPlacer(McConnectorObj2 obj)
        {
            m_object = obj;
            m_step = Steps.getStartPoint;
            m_Direction = Point3d.Origin.GetAsVector();
            m_jig = null;
            m_bEnableDirection = true;
            m_bStopByCommand = false;
        }

        /// <summary>
        /// Gives the unit vector from the route curve to the mouse, with both projected along the
        /// view normal onto the view plane through the curve's start point. It returns false and
        /// leaves vSide as Identity when args, the view normal, the curve, its start point or the
        /// projected curve is missing.
        /// </summary>
        private bool GetSideVector(InputEventArgs args, out Vector3d vSide)
        {
            vSide = Vector3d.Identity;
            if (null == args)
                return false;
            Vector3d vNormal = args.ViewPlane.Normal;
            if (vNormal.IsZeroLength(Main.tol))
                return false;
            Curve3d curveRoute = args.Geometry.AsCurve();
            if (null == curveRoute)
                return false;
            Point3d ptStart = Point3d.Origin;
            if (!curveRoute.HasStartPoint(ref ptStart))
                return false;

            Plane3d vPlaneProject = new Plane3d(ptStart, vNormal);
            GeEntity3d cProject = curveRoute.Project(vPlaneProject, vNormal, Main.tol);
            if (null == cProject)
                return false;
            if (!cProject.IsKindOf(GeEntityId.geCurve3d))
                return false;
            Curve3d cRoute = cProject as Curve3d;
            if (null == cRoute)
                return false;

            // The mouse is projected onto the same plane as the curve, so the difference to the
            // closest curve point is an offset within the view plane; a cursor lying on the curve
            // gives a zero vector, which the caller tests.
            Point3d ptMouse = args.RawPoint.Project(vPlaneProject, vNormal);
            Point3d ptProject = cRoute.ClosestPointTo(ptMouse);
            vSide = (ptMouse - ptProject).GetNormal();
            return true;
        }
        void OnJigMouseMove(object sender, InputEventArgs args)
        {
            // The object directly under the cursor is preferred, with the snapped object as
            // fallback.
            McObjectId idUnderPoint = args.ObjectId;
            if (idUnderPoint.IsNull)
                if (!args.SnapedObjectId.IsNull) idUnderPoint = args.SnapedObjectId;

            if (Steps.getStartPoint == m_step)
            {
                // Moving off the entity the parameter is bound to removes its highlight and purges
                // the parameter, which detaches the connector.
                if (m_object.Param.ID != idUnderPoint)
                {
                    Main.HighlightObject(m_object.Param.ID, false);
                    m_object.Param.Purge();
                }
                m_object.TryModify();
                m_object.ucsOrigin = args.Point;
                // PlaceObject adds a new object with Visibility 0, so it first becomes visible on
                // the first mouse move.
                if (m_object.DbEntity.Visibility == 0.0d)
                    m_object.DbEntity.Visibility = 1.0d;

                bool isTraceAttach = false;
                McTraceObj2 traceObj = null;
                Curve3d traceCurve = null;
                if (!idUnderPoint.IsNull)
                {
                    McDbEntity ent = null;
                    McObject mcObj = idUnderPoint.GetObject();
                    if (null != mcObj)
                        ent = mcObj.Cast<McDbEntity>();
                    if (null != ent)
                    {
                        // Only equipment keeps the parameter from GetParamAtPoint; any other
                        // entity purges it.
                        McGeomParam gpNew = ent.GetParamAtPoint(m_object.ucsOrigin);
                        if (null != gpNew && null != (ent.Entity as McEquipmentObj2))
                            m_object.Param = gpNew;
                        else
                            m_object.Param.Purge();

                        if (!m_object.Param.ID.IsNull)
                            ent.Highlight(true, Main.ColorHL);

                        if (null != (ent.Entity as McTraceObj2))
                        {
                            traceObj = (ent.Entity as McTraceObj2);
                            traceCurve = traceObj.Trace;
                            // For a trace that allows the connection, the parameter is taken at
                            // the trace point closest to the origin, and isTraceAttach switches to
                            // the trace orientation below.
                            if (McDynPropObject2.IsEnableConnectionTo(m_object, traceObj))
                            {
                                isTraceAttach = true;
                                gpNew = traceObj.OnGetParamAtPoint(traceCurve.ClosestPointTo(m_object.ucsOrigin));
                                if (null != gpNew)
                                    m_object.Param = gpNew;
                            }
                        }
                    }
                }

                // Data is reset to 3 on every move and cast to Main.GeomDirectionModes; it is
                // changed to 4 when the direction is flipped toward the cursor side, and to 1 or 2
                // when attaching to a trace.
                m_object.Param.Data = 3;
                if (m_object.Param.ID.IsNull)
                    m_object.HasDirection = false;
                // Orientation runs if a parameter is bound, or if an entity is under the cursor
                // and args.Geometry is not null.
                if (!(m_object.Param.ID.IsNull &&
                    (idUnderPoint.IsNull || null == args.Geometry)))
                {
                    EntityGeometry geometry = m_object.Param.GetGeometry();
                    // Without geometry from the parameter, the geometry under the cursor is used.
                    if (null == geometry || geometry.GeometryType == EntityGeomType.kNull)
                        geometry = args.Geometry;
                    Vector3d vd = Main.GetGeomParamDirection(geometry, m_object.ucsOrigin, (Main.GeomDirectionModes)((int)m_object.Param.Data));
                    if (!isTraceAttach &&
                        !vd.IsZeroLength(Main.tol))
                    {
                        Vector3d vSide;
                        // The side check runs only when the side vector could be computed.
                        bool bSide = GetSideVector(args, out vSide);
                        // An angle above 90° means the cursor is on the other side of the route,
                        // so the direction is reversed; for example vd (1,0,0) and vSide (-1,0,0)
                        // are 180° apart, giving vd (-1,0,0) and Data 4.
                        if (bSide && !vSide.IsZeroLength(Main.tol) && vSide.GetAngleTo(vd) > Math.PI / 2)
                        {
                            m_object.Param.Data = 4;
                            vd = -vd;
                        }

                        if (m_bEnableDirection)
                            m_object.HasDirection = true;
                        // The Z axis is taken from the old axes before X is replaced, so the new Y
                        // (X rotated 90° about it) keeps the object's plane; old X (1,0,0), Y
                        // (0,1,0) give Z (0,0,1), and a new X (0,1,0) gives Y (-1,0,0).
                        Vector3d zAxis = m_object.ucsX.CrossProduct(m_object.ucsY);
                        m_object.ucsX = vd.GetNormal();
                        m_object.ucsY = m_object.ucsX.RotateBy(Util.AtoR(90), zAxis);
                    }
                    if (isTraceAttach)
                    {
                        m_object.Param.Data = 1;
                        vd = Main.GetGeomParamDirection(geometry, m_object.ucsOrigin, (Main.GeomDirectionModes)((int)m_object.Param.Data));
                        Point3d ptProject = traceCurve.ClosestPointTo(args.RawPoint);
                        // vdir is the cursor's offset at right angles to the line through the
                        // nearest trace point along the attach direction.
                        Vector3d vdir = (args.RawPoint - new Line3d(ptProject, vd).ClosestPointTo(args.RawPoint));
                        if (!vd.IsZeroLength(Main.tol) && !vdir.IsZeroLength(Main.tol))
                        {
                            Vector3d vVDir = vdir.GetNormal();
                            Vector3d vVAtt = vd.GetNormal();
                            Vector3d vCross = vVAtt.CrossProduct(vVDir);

                            double ang1 = m_object.ucsY.GetAngleTo(vVDir, vCross);
                            double ang2 = m_object.ucsX.GetAngleTo(vVAtt, vCross);
                            // When the signed angles from current Y to vdir and from current X to
                            // the attach direction differ by π (within 0.0001), the attach
                            // direction is reversed and Data becomes 2.
                            if (Util.FEQ(Math.Abs(ang1 - ang2), Math.PI, 0.0001))
                            {
                                m_object.Param.Data = 2;
                                vVAtt = -vVAtt;
                            }

                            if (m_bEnableDirection)
                                m_object.HasDirection = true;
                            // X runs along the trace and Y points toward the cursor's side of it.
                            m_object.ucsX = vVAtt;
                            m_object.ucsY = vVDir;
                            m_object.UpdateAttachTracePosition(traceObj);
                        }
                    }
                }
                // PlaceObject reads this to decide whether the direction step is needed.
                m_Direction = m_object.Direction;
            }
            else if (Steps.getDirection == m_step)
            {
                // In the direction step X points from the origin to the cursor; a cursor on the
                // origin gives a zero vector and leaves the axes unchanged.
                Vector3d vd = (args.Point - m_object.ucsOrigin).GetNormal();
                if (!vd.IsZeroLength(Main.tol))
                {
                    m_object.TryModify();
                    if (m_bEnableDirection)
                        m_object.HasDirection = true;
                    Vector3d zAxis = m_object.ucsX.CrossProduct(m_object.ucsY);
                    m_object.ucsX = vd.GetNormal();
                    m_object.ucsY = m_object.ucsX.RotateBy(Util.AtoR(90), zAxis);
                }
            }
            m_object.DbEntity.Update();
        }
        
        /// <summary>
        /// Only command 100 is handled: it flags the stop and terminates the jig so the pending
        /// GetPoint returns; other IDs are ignored.
        /// </summary>
        void OnJigCommand(object sender, CommandEventArgs args)
        {
            var id = args.CommandID;
            switch (id)
            {
            case 100:
                    m_bStopByCommand = true;
                    m_jig.Terminate();
                    break;
            }
        }

        /// <summary>
        /// Returns e_Fail when there is no object, when the start point is cancelled or answered
        /// with Enter, or when the direction step is cancelled, and s_Ok otherwise; Enter in the
        /// direction step keeps the placement but clears HasDirection.
        /// </summary>
        public hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            if (null == m_object)
                return hresult.e_Fail;
            if (null != m_jig)
                m_jig = null;
            m_jig = new InputJig();
            InputJig.PropertyInpector.SetSource(m_object);
            InputJig.PropertyInpector.UpdateProperties();

            m_jig.For3d = true;
            m_jig.MouseMove += OnJigMouseMove;
            m_jig.OnCommand += OnJigCommand;

            // The direction flag is taken from the object's state before HasDirection is forced on
            // for the drag.
            m_bEnableDirection = true;
            if (!m_object.HasDirection)
                m_bEnableDirection = false;
            m_step = Steps.getStartPoint;
            m_object.TryModify();
            if (m_bEnableDirection)
                m_object.HasDirection = true;

            // An object not yet in a document gets the profiled layer, stays hidden until the
            // first mouse move, and is added so it can be drawn while dragging.
            if (m_object.DbEntity.DocumentID.IsNull)
            {
                m_object.DbEntity.Layer = McParamManager.GetProfiledLayerName(m_object.DbEntity.Layer);
                m_object.DbEntity.Visibility = 0.0d;
                m_object.DbEntity.AddToCurrentDocument();
            }
            // Excluding the connector keeps the cursor from finding the object being placed as the
            // object under it.
            m_jig.ExcludeObject(m_object.ID);

            // The command list is a fixed prefix followed by the localized dialog command
            // formatted with ID 100, the ID that OnJigCommand and both loops handle.
            string cmd1 = string.Format(McContext.GetCulture(), CalvoNia.Properties.Resources.IDS_CMD_DIALOG, 100);
            string cmds = "2;-1;-1" + cmd1;
            m_jig.SetCommands(cmds);
            m_jig.AutoHighlight = true;
            InputResult res = null;
            // The flag is cleared on every pass; command 100 runs OnEdit and the point is
            // requested again until a non-command result arrives.
            do
            {
                m_bStopByCommand = false;
                res = m_jig.GetPoint(CalvoNia.Properties.Resources.IDS_SELECT_BASE_POINT);
                if (InputResult.ResultCode.Command == res.Result || m_bStopByCommand)
                {
                    var arg2 = m_jig.GetCommand();
                    if (100 == arg2.CommandID)
                    {
                        m_object.OnEdit();
                    }
                }
            }
            while (InputResult.ResultCode.Command == res.Result || m_bStopByCommand);
            if (InputResult.ResultCode.Cancel == res.Result || InputResult.ResultCode.Enter == res.Result)
                return hresult.e_Fail;

            // The bound entity loses its highlight and its relation properties are copied onto the
            // connector.
            if (!m_object.Param.ID.IsNull)
            {
                Main.HighlightObject(m_object.Param.ID, false);
                m_object.UpdateRelationPropertiesFrom((m_object.Param.ID.GetObject() as McDynPropObject2));
            }
            m_jig.AutoHighlight = false;
            // The direction is asked for only on a normal result when no direction came from
            // geometry and directions are enabled.
            if (res.Result == InputResult.ResultCode.Normal && m_Direction.IsZeroLength(Main.tol) && m_bEnableDirection)
            {
                m_step = Steps.getDirection;
                do
                {
                    res = m_jig.GetPoint(CalvoNia.Properties.Resources.IDS_SELECT_DIRECTION, m_object.ucsOrigin);
                    if (InputResult.ResultCode.Command == res.Result)
                    {
                        var arg2 = m_jig.GetCommand();
                        if (100 == arg2.CommandID)
                        {
                            m_object.OnEdit();
                        }
                    }
                }
                while (InputResult.ResultCode.Command == res.Result);
                if (InputResult.ResultCode.Cancel == res.Result)
                    return hresult.e_Fail;
                if (InputResult.ResultCode.Enter == res.Result)
                    m_object.HasDirection = false;
            }

            // Equipment becomes the parent: the object is removed, given the equipment as ParentId
            // and re-added in that order, after a clone is saved; the bound entity of any type
            // then gets a reactor for this connector.
            if (!m_object.Param.ID.IsNull)
            {
                McDbEntity dbEnt = Main.Id2DbEnity(m_object.Param.ID);
                if (null != dbEnt)
                {
                    m_object.TryModify();
                    if (null != (dbEnt.Entity as McEquipmentObj2))
                    {
                        // save old: when place in dialog then cancel
                        Main.m_dbBuiltInConnectorBefore = (m_object.DbEntity.Clone()) as McDbEntity;

                        McObjectManager.RemoveFromDocument(m_object.ID);
                        m_object.DbEntity.ParentId = m_object.Param.ID;
                        m_object.DbEntity.AddToCurrentDocument();
                    }
                    (dbEnt.Entity as McCustomBase)?.TryModify();
                    dbEnt.AddReactor(m_object.ID, true);
                }
            }
            m_object.DbEntity.Update();
            return hresult.s_Ok;
        }
    }
}
