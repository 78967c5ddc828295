/*
 * Implements a custom CAD entity shaped as a box that marks a region of a 3D model for projection
 * views. Its geometry lives in a local frame held in m_tfm. The start point stays at the local
 * origin and the end point lies on local X at the width. Heights run up and down local Y, and the
 * depth runs toward local -Z. PlaceObject builds the cube interactively from a selection's
 * bounding box or from two picked points, binds it to a host view instance and asks the user to
 * pick the front face. Grips, property-panel edits and reactor callbacks from linked entities
 * later change the same fields and rebuild m_tfm through TransformEndPnt or
 * TransformByPntsAndDirection. OnDraw renders the front rectangle, the box outline in Exact mode
 * and, during front-face picking only, translucent side faces whose GS markers encode a
 * ViewDirection, while write and read keep the fields in a versioned stream whose order must
 * match.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Pelvira.Projects;
using Pelvira.Runtime;

namespace McKM {
    /// <summary>
    /// Registers the class as a custom entity with a fixed GUID. GetSelKm3dViewCube passes the
    /// TypeID obtained for this type to SelectObject when nothing is preselected.
    /// </summary>
    [CustomEntity("{3310A23F-3487-4774-AC8D-2F74609F0FF2}", "Km3dViewCube", "McKM.Resources.Strings.resources/Km3dViewCube")]
    public class Km3dViewCube : McCustomBase, IMcStreamSerializable, IMcDynamicProperties {
        /// <summary>
        /// Computed on each access through GetTypeID rather than cached.
        /// </summary>
        public static Guid TypeID { get => GetTypeID(typeof(Km3dViewCube)); }

        /// <summary>
        /// Classifies the cube as a section or a joint. The value is written in stream version
        /// block 3 and shown as the cubeType property, where ConvertStringToViewCubeType maps the
        /// panel text back.
        /// </summary>
        public enum eViewCubeType { Section, Joint }

        public eViewCubeType ViewCubeType { get => m_viewCubeType; }
        public string ViewCubeName { get => m_viewCubeName; }

        #region main params
        /// <summary>
        /// Heights above (top) and below (bottom) the start-end line, measured along local Y. Hight
        /// is their sum, so the defaults of 500 and 500 give a 1000-high cube. The setters raise a
        /// non-positive value to 1 when the other height is below 1, so the pair cannot both
        /// collapse to zero or less.
        /// </summary>
        private double m_TopHight;
        private double m_BottomHight;
        /// <summary>
        /// Depth of the box along local Z. The section outline, the grips and
        /// GetStartEndPoints_lcs_ByDirection all extend it from the front plane z = 0 back to z =
        /// -m_DepthPlus. m_DepthMinus defaults to 0, is reset to 0 by PlaceObject and enters
        /// geometry only through GetCenterGeomPoints.
        /// </summary>
        private double m_DepthPlus;
        private double m_DepthMinus;

        /// <summary>
        /// Both points are in the local frame. Apart from read, nothing assigns m_StartPoint after
        /// onCreate, so it stays at the origin, and position and orientation live in m_tfm.
        /// SetWidth, TransformEndPnt and TransformByPntsAndDirection store the end as (width, 0,
        /// 0).
        /// </summary>
        private Point3d m_StartPoint;
        private Point3d m_EndPoint;
        /// <summary>
        /// Cached width. GetFrontViewGeomPoints_lcs and GetCenterGeomPoints refresh it from the two
        /// points, while the Width property recomputes it on every read. GetGripPoints calls
        /// GetCenterGeomPoints first so that m_Width is current before it places the width grips.
        /// </summary>
        private double m_Width;

        /// <summary>
        /// Associative links for the start and the end, where a purged (null) link means none.
        /// OnPlace_processArg fills them and registers a reactor on the linked entity, which is how
        /// OnPersistentReactor learns that the linked point moved.
        /// </summary>
        private McGeomParam m_LinkPrmStart;
        private McGeomParam m_LinkPrmEnd;

        /// <summary>
        /// Text form of an object ID that survives copies. OnEvent(Duplicated), OnUpdate, read in
        /// open mode and the end of the Transfered branch set it, and OnEventEx(Transfered) parses
        /// it back to find the cube it names.
        /// </summary>
        private string m__strID;

        #region dirprojection
        public enum DirProjectionType { ForwardsDir, BackwardDir }
        /// <summary>
        /// Chooses which way the view looks along the depth axis. GetDirProj returns local -Z for
        /// ForwardsDir and +Z for BackwardDir, both turned into world coordinates by the ECS.
        /// m_dirProjection is reset and written to the stream, but GetDirProj derives the direction
        /// from the type alone.
        /// </summary>
        public DirProjectionType m_typeDirProjection = DirProjectionType.ForwardsDir;
        public Vector3d m_dirProjection = Vector3d.ZAxis;
        #endregion

        /// <summary>
        /// Display name. GenerateCubeName builds it as strDefCubeName plus a space and a free
        /// number, and sGetNumberFromPosString reads that number back when positions are compared.
        /// </summary>
        public string m_viewCubeName = Resources.Strings.Km3dViewCube;
        /// <summary>
        /// Local-to-world matrix, which GetECS returns. X runs from the start to the end, Y is the
        /// height axis and Z is the depth axis. OnTransform premultiplies it, while TransformEndPnt
        /// and TransformByPntsAndDirection rebuild it outright.
        /// </summary>
        protected Matrix3d m_tfm;
        public Plane3d ViewPlane;

        /// <summary>
        /// ID of the host view instance, filled lazily by HostViewInst or set by SetHostView.
        /// m_srcViewID_guid holds the Guid-typed copy read from a stream. When it is null, write
        /// stores m_srcViewID in that slot too, and a transfer clears it.
        /// </summary>
        private McObjectId m_srcViewID = McObjectId.Null;
        private McObjectId m_srcViewID_guid = McObjectId.Null;

        public enum ViewCubePresentType { Section = 0, Exact = 1 }
        /// <summary>
        /// Exact adds the section outline in OnDraw and the height and depth grips in
        /// GetGripPoints. Section shows only the front rectangle and keeps just the move, width and
        /// front-view grips.
        /// </summary>
        private ViewCubePresentType m_presentType = ViewCubePresentType.Exact;
        private eViewCubeType m_viewCubeType;

        /// <summary>
        /// Grip roles decoded from grip IDs by GetGripTypeByID; MoveGrip acts only on the height
        /// and depth roles.
        /// </summary>
        public enum ViewCubeGripType { gripHightLeft, gripHightRight, gripDepth, gripWidth, gripUnknow }
        #endregion

        /// <summary>
        /// Prefix for generated names, read from the same resource as the initial m_viewCubeName.
        /// </summary>
        string strDefCubeName = Resources.Strings.Km3dViewCube;

        #region ctor
        /// <summary>
        /// Both constructors funnel into onCreate, this one with flags 0, so every new cube starts
        /// from the same defaults.
        /// </summary>
        public Km3dViewCube() {
            onCreate(0);
        }

        public Km3dViewCube(CreateObjectFlags flags) {
            onCreate(flags);
        }

        /// <summary>
        /// Sets the defaults: an identity ECS and start and end both at the origin, so the width
        /// stays 0 until placement sets the end. Top and bottom are 500 each (height 1000), depth
        /// is 1000, the projection runs forward and the type is Section.
        /// </summary>
        private void onCreate(CreateObjectFlags flags) {
            this.m_LinkPrmStart = new McGeomParam();
            this.m_LinkPrmEnd = new McGeomParam();

            // Purging puts both links in the null state, so HasAssocAtStart and HasAssocAtEnd
            // report false for a fresh cube.
            this.m_LinkPrmStart.Purge();
            this.m_LinkPrmEnd.Purge();
            this.m_StartPoint = Point3d.Origin;
            this.m_EndPoint = Point3d.Origin;
            this.m_tfm = Matrix3d.Identity;
            this.m_TopHight = 500.0;
            this.m_BottomHight = 500.0;
            this.m_DepthPlus = 1000.0;
            this.m_DepthMinus = 0.0;
            this.m_Width = 0.0;
            this.m_dirProjection = Vector3d.ZAxis;
            this.m_typeDirProjection = DirProjectionType.ForwardsDir;
            this.m_viewCubeType = eViewCubeType.Section;
        }
        #endregion

        /// <summary>
        /// IDs 0 and 1 map to height, 2 and 3 to width and 4 to depth. Anything else, such as the
        /// front-view grip's 5, maps to gripUnknow, which MoveGrip ignores. GetGripPoints gives
        /// both height grips ID 0, and MoveGrip tells top from bottom by the sign of the grip's
        /// local Y offset, not by the ID.
        /// </summary>
        private ViewCubeGripType GetGripTypeByID(int gripID) {
            ViewCubeGripType gripType = ViewCubeGripType.gripUnknow;
            if (gripID == 0)
                gripType = ViewCubeGripType.gripHightLeft;
            if (gripID == 1)
                gripType = ViewCubeGripType.gripHightRight;
            if (gripID == 2 || gripID == 3)
                gripType = ViewCubeGripType.gripWidth;
            if (gripID == 4)
                gripType = ViewCubeGripType.gripDepth;
            return gripType;
        }

        #region ViewCube params
        /// <summary>
        /// return the dir proj in global coords
        /// </summary>
        public Vector3d GetDirProj() {
            // Turns the projection type into a world vector: ForwardsDir gives local -Z and
            // BackwardDir gives local +Z, then the ECS rotates it. With an identity ECS and
            // ForwardsDir the result is (0, 0, -1), pointing into the box's depth.
            Vector3d dir = Vector3d.Identity;
            if (this.m_typeDirProjection == DirProjectionType.ForwardsDir) {
                dir = -Vector3d.ZAxis;
            } else if (this.m_typeDirProjection == DirProjectionType.BackwardDir)
                dir = Vector3d.ZAxis;
            Matrix3d tfm;
            this.GetECS(out tfm);
            return dir.TransformBy(tfm);
        }
        #endregion

        #region functions
        /// <summary>
        /// Only an exact match with the joint resource string yields Joint. Any other text, null
        /// included, falls back to Section, so panel input cannot produce a value outside the enum.
        /// </summary>
        public eViewCubeType ConvertStringToViewCubeType(string strCubeType) {
            eViewCubeType newType = eViewCubeType.Section;
            if (strCubeType == Resources.Strings.JointClsLocalName) {
                newType = eViewCubeType.Joint;
            }
            return newType;
        }

        public string ConvertViewCubeTypeToString(eViewCubeType cubeType) {
            string newType = Resources.Strings.ViewCubeSection;
            if (cubeType == eViewCubeType.Joint) {
                newType = Resources.Strings.JointClsLocalName;
            }
            return newType;
        }

        /// <summary>
        /// Only the exact-presentation resource string yields Exact, and every other value maps to
        /// Section. The reverse converter below uses a different resource text for Section, which
        /// still round-trips because only the Exact text is tested here.
        /// </summary>
        public ViewCubePresentType ConvertStringToViewCubePresentType(string strPresentType) {
            ViewCubePresentType newType = ViewCubePresentType.Section;
            if (strPresentType == Resources.Strings.ObjPresentType_Exact) {
                newType = ViewCubePresentType.Exact;
            }
            return newType;
        }
        public string ConvertViewCubePresentTypeToString(ViewCubePresentType presentType) {
            string newType = Resources.Strings.Section;
            if (presentType == ViewCubePresentType.Exact) {
                newType = Resources.Strings.ObjPresentType_Exact;
            }
            return newType;
        }

        /// <summary>
        /// Returns the local Y (height) axis in world coordinates, the normal of the cube's top and
        /// bottom faces; with an identity ECS it is (0, 1, 0).
        /// </summary>
        public Vector3d GetViewCubeNormal() {
            Vector3d dir = Vector3d.YAxis;
            Matrix3d tfm;
            this.GetECS(out tfm);
            dir = dir.TransformBy(tfm);
            return dir;
        }

        /// <summary>
        /// Returns true in every case. An unchanged type exits early without marking the object.
        /// Otherwise the object is marked through TryModify(2u) before the field changes, and the
        /// entity is updated afterwards.
        /// </summary>
        public bool SetDirProjectionType(DirProjectionType newType) {
            if (newType == this.m_typeDirProjection)
                return true;
            this.TryModify(2u);
            this.m_typeDirProjection = newType;
            DbEntity.Update();
            return true;
        }

        /// <summary>
        /// Toggles between the two directions; since the enum has only these two values, calling it
        /// twice returns the input.
        /// </summary>
        public DirProjectionType GetNextDirProjection(DirProjectionType oldType) {
            DirProjectionType newType = DirProjectionType.ForwardsDir;
            if (oldType == DirProjectionType.ForwardsDir) {
                newType = DirProjectionType.BackwardDir;
            } else if (oldType == DirProjectionType.BackwardDir) {
                newType = DirProjectionType.ForwardsDir;
            }
            return newType;
        }
        #endregion

        #region public props
        /// <summary>
        /// Goes through HostViewInst, so reading it can also trigger that property's tree lookup
        /// and cache the view ID it finds.
        /// </summary>
        public KmGroup HostGroup {
            get {
                KmViewInstance hostView = HostViewInst;
                if (hostView != null)
                    return hostView.HostKmGroup;
                return null;
            }
        }

        /// <summary>
        /// When no host view ID is stored and the cube is in the database, the getter walks the
        /// project tree. The path runs from the cube's object node to its parent insertion node,
        /// then to the first group it belongs to under the InclKmIns key, then to that group's
        /// parent project node and its first object node. That last node's database ID is cached in
        /// m_srcViewID, so this getter has a side effect. Any exception during the walk is
        /// swallowed, leaving the ID null.
        /// </summary>
        public KmViewInstance HostViewInst {
            get {
                #region if (this.m_srcViewID.IsNull)
                if (m_srcViewID.IsNull) { // если парент вью не существует, то попробовать найти существующее вью для данного km куба
                    if (!ID.IsNull) {
                        try {
                            McObjNode objNode = this.DbEntity.ProjectNode;
                            if (objNode != null) {
                                McInsertionNode insNodeCube = objNode.Parent;
                                if (insNodeCube != null) {
                                    List<McNodeGroup> listGrps = insNodeCube.GroupedBy("InclKmIns");
                                    if (listGrps != null && listGrps.Count > 0) {
                                        McPrjNode prjNode = listGrps[0].Parent;
                                        if (prjNode != null) {
                                            McObjNode objNode_2 = prjNode.GetFirstObjectNode(0);
                                            if (objNode_2 != null)
                                                this.m_srcViewID = objNode_2.GetDBObjectID(false);
                                        }
                                    }
                                }
                            }
                        } catch { }
                    }
                }
                #endregion

                McObjectId viewInstID = this.m_srcViewID;
                return viewInstID.GetObjectOfType<KmViewInstance>();
            }
        }

        public Point3d StartPoint_lcs { get => this.m_StartPoint; }

        public Point3d EndPoint_lcs { get => this.m_EndPoint; }

        /// <summary>
        /// An equal value within KmUtil.Equ does nothing. A value at or below zero is replaced by 1
        /// only when the bottom height is also under 1: with bottom 500, top 0 is stored as 0, but
        /// with bottom 0.5, top -20 becomes 1. Change flag 2u is raised only once the cube has a
        /// database ID.
        /// </summary>
        public double TopHigth {
            get {
                return this.m_TopHight;
            }
            set {
                if (KmUtil.Equ(this.m_TopHight, value))
                    return;
                if (Util.FLE(value, 0.0, KmUtil.dTol) && Util.FLT(this.m_BottomHight, 1))
                    value = 1;
                this.TryModify();
                this.m_TopHight = value;
                if (!ID.IsNull)
                    this.DbEntity.AddChangesFlags(2u);
            }
        }

        /// <summary>
        /// Mirror of TopHigth with the roles swapped: a non-positive bottom becomes 1 only when the
        /// top height is under 1.
        /// </summary>
        public double BottomHigth {
            get {
                return this.m_BottomHight;
            }
            set {
                if (KmUtil.Equ(this.m_BottomHight, value))
                    return;
                if (Util.FLE(value, 0.0, KmUtil.dTol) && Util.FLT(this.m_TopHight, 1))
                    value = 1;
                this.TryModify();
                this.m_BottomHight = value;
                if (!ID.IsNull)
                    this.DbEntity.AddChangesFlags(2u);
            }
        }
        /// <summary>
        /// Half of the depth, the distance from the front plane to the middle of the box where the
        /// move and width grips sit.
        /// </summary>
        public double HalfDepthPlus {
            get {
                return this.m_DepthPlus / 2;
            }
        }
        /// <summary>
        /// Uses the same guard as the heights, paired with m_DepthMinus: a non-positive depth
        /// becomes 1 only when m_DepthMinus is under 1. While m_DepthMinus stays at its default 0,
        /// the depth therefore cannot be set to zero or below.
        /// </summary>
        public double DepthPlus {
            get {
                return this.m_DepthPlus;
            }
            set {
                if (KmUtil.Equ(this.m_DepthPlus, value))
                    return;
                if (Util.FLE(value, 0.0, KmUtil.dTol) && Util.FLT(this.m_DepthMinus, 1))
                    value = 1;
                this.TryModify();
                this.m_DepthPlus = value;
                if (!ID.IsNull)
                    this.DbEntity.AddChangesFlags(2u);
            }
        }
        /// <summary>
        /// Guarded against DepthPlus in the same way; the property panel reaches it through the
        /// secDepthM name.
        /// </summary>
        public double DepthMinus {
            get {
                return this.m_DepthMinus;
            }
            set {
                if (KmUtil.Equ(this.m_DepthMinus, value))
                    return;
                if (Util.FLE(value, 0.0, KmUtil.dTol) && Util.FLT(this.m_DepthPlus, 1))
                    value = 1;
                this.TryModify();
                this.m_DepthMinus = value;
                if (!ID.IsNull)
                    this.DbEntity.AddChangesFlags(2u);
            }
        }
        /// <summary>
        /// Midpoint of start and end in local coordinates. With the start at the origin and the end
        /// at (2000, 0, 0) it is (1000, 0, 0), which lies on the front plane rather than in the
        /// middle of the depth.
        /// </summary>
        public Point3d Center {
            get {
                Vector3d v = this.m_EndPoint - this.m_StartPoint;
                return this.m_StartPoint + v / 2;
            }
        }
        /// <summary>
        /// Recomputed from the two points on each read, so it stays correct even when the cached
        /// m_Width is stale.
        /// </summary>
        public double Width {
            get {
                return this.m_StartPoint.DistanceTo(this.m_EndPoint);
            }
        }
        /// <summary>
        /// Full height, top plus bottom; the defaults give 1000.
        /// </summary>
        public double Hight {
            get {
                return this.m_TopHight + this.m_BottomHight;
            }
        }

        #region assoc
        /// <summary>
        /// A link counts as present while its parameter is not null; RemoveAssocLink purges the
        /// parameter to clear it.
        /// </summary>
        public bool HasAssocAtStart {
            get {
                return !this.m_LinkPrmStart.IsNull;
            }
        }
        public bool HasAssocAtEnd {
            get {
                return !this.m_LinkPrmEnd.IsNull;
            }
        }

        /// <summary>
        /// Project consistent
        /// </summary>
        public bool IsProjectOk {
            // Objects not yet in the database pass. Otherwise the check fails only when the cube
            // has a project node from which KmProject.ProjectFromNode finds no project.
            // OnTransform, GetProperties, GetProperty and SetPropertyValue all stop when it is
            // false.
            get {
                if (this.ID.IsNull)
                    return true;
                McObjNode prjNode = this.DbEntity.ProjectNode;
                if (prjNode != null && KmProject.ProjectFromNode(prjNode) == null)
                    return false;
                return true;
            }
        }
        #endregion

        #endregion

        #region grips
        /// <summary>
        /// Builds a new list on each call holding the projection command and the front-view
        /// relocation command.
        /// </summary>
        public override List<ContextMenuItem> GetContextMenu() {
            List<ContextMenuItem> resList = new List<ContextMenuItem>();
            //добавляем "Создать проекцию"
            resList.Add(new ContextMenuItem(Resources.Strings.CreateProjection, "st2DProjection", 0, true, false, -1));
            //добавляем "Сменить расположение фронтального вью"
            resList.Add(new ContextMenuItem(Resources.Strings.ChangeLocationFrontView, "stChangeFrontView", 1, true, false, -1));
            return resList;
        }

        /// <summary>
        /// Receives notifications from entities this cube registered on as a reactor: the host view
        /// in SetHostView and linked entities in OnPlace_processArg. A change to the host view only
        /// marks the cube modified. For a linked entity whose change mask has bit 2u or 4u set, the
        /// link point is recomputed and the cube moves or re-aims. When the linked entity is
        /// erased, the matching link is dropped.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool Erased) {
            #region If changed Km3dObject
            if (ent.ID == this.m_srcViewID)
                TryModify();
            #endregion

            // изменили ассоциативную привязку
            Point3d newPnt = Point3d.Origin;
            Point3d newPnt2 = Point3d.Origin;

            #region AssocParam changing
            // A start link moves the whole cube by the displacement from its current world start
            // to the new point. For example, a start at (0, 0, 0) with the link point now at (150,
            // 0, 0) shifts the cube by (150, 0, 0). If an end link also resolves, the end is then
            // re-aimed in the document UCS so the cube spans both points. An end link alone
            // re-aims the end without moving the start.
            if (((ent.ChangesMask & 2u) != 0u)
                || ((ent.ChangesMask & 4u) != 0u)) {
                if (this.m_LinkPrmStart.ID == ent.ID) {
                    if (m_LinkPrmStart.CalculatePoint(ref newPnt)) {
                        Matrix3d ecs; this.GetECS(out ecs);
                        Point3d oldPnt = m_StartPoint.TransformBy(ecs);
                        Matrix3d tfm = Matrix3d.Displacement(newPnt - oldPnt);
                        this.DbEntity.Transform(tfm);
                        if (this.HasAssocAtEnd && this.m_LinkPrmEnd.CalculatePoint(ref newPnt2)) {
                            McDocument doc = this.DbEntity.Document;
                            if (doc == null)
                                return;
                            this.TransformEndPnt(newPnt2, doc.UCS);
                        }
                    }
                } else if (this.m_LinkPrmEnd.ID == ent.ID) {
                    if (m_LinkPrmEnd.CalculatePoint(ref newPnt2)) {
                        McDocument doc = this.DbEntity.Document;
                        if (doc == null)
                            return;
                        this.TransformEndPnt(newPnt2, doc.UCS);
                    }
                }
            }
            #endregion

            // Each flag is true only for the link whose ID matches the notifying entity, so only
            // that link is removed and its reactor unregistered.
            if (Erased)
                RemoveAssocLinks(this.m_LinkPrmStart.ID == ent.ID, this.m_LinkPrmEnd.ID == ent.ID);
        }
        #region GetGripPoints

        /// <summary>
        /// Grip positions are computed in world coordinates from the ECS axes. The reference point
        /// is the start-end midpoint pushed half the depth along local -Z, which is the middle of
        /// the box. With an identity ECS, width 2000 and depth 1000 that point is (1000, 0, -500),
        /// the width grips land at (0, 0, -500) and (2000, 0, -500), and the height grips sit 500
        /// above and below.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info) {
            Matrix3d tfm;
            this.GetECS(out tfm);
            Point3d ucsOrigin = default; Vector3d ucsXAxis = default; Vector3d ucsYAxis = default; Vector3d ucsZAxis = default;
            tfm.GetCoordinateSystem(ref ucsOrigin, ref ucsXAxis, ref ucsYAxis, ref ucsZAxis);

            var topHigth = ucsYAxis * this.m_TopHight;
            var bottomHigth = ucsYAxis * -this.m_BottomHight;
            // Called only to refresh m_Width, which the width grips below use; the points it
            // returns are discarded.
            GetCenterGeomPoints();
            var center = Center.TransformBy(tfm);

            center += ucsZAxis.Negate() * (this.m_DepthPlus / 2);

            var startPoint = center - ucsXAxis * (this.m_Width / 2);
            var endPoint = center + ucsXAxis * (this.m_Width / 2);
            var topPoint = center + topHigth;
            var bottomPoint = center + bottomHigth;

            var gotFromTop = -Vector3d.ZAxis.TransformBy(tfm);
            var gotFromRight = Vector3d.XAxis.TransformBy(tfm);
            var gotFromLeft = Vector3d.XAxis.TransformBy(tfm);
            var normal = Vector3d.YAxis.TransformBy(tfm);

            Color gripColor = Color.DarkBlue;

            #region grip высоты вверх
            // This ID 0 grip moves the whole cube through MovingGripHandler. It shares ID 0 with
            // the height grips but has its own handler, so GetGripTypeByID plays no part in it.
            var grHighUpgrip = new McSmartGrip<Km3dViewCube>(0, center, MovingGripHandler) {
                Normal = normal,
                Color = gripColor
            };
            info.AppendGrip(grHighUpgrip);
            #endregion

            var normalForDirProj = Vector3d.ZAxis.TransformBy(tfm);
            #region grip ширины слева
            // Width grips with IDs 2 and 3 sit at the two ends of the middle line; both go through
            // MoveStartEndGrip, which tells them apart by ID.
            var grWidth = new McSmartGrip<Km3dViewCube>(2, startPoint, MoveStartEndGrip) {
                Appearance = McBaseGrip.GripAppearance.Standard,
                Direction = normalForDirProj,
                Normal = normal,
                Color = gripColor
            };
            info.AppendGrip(grWidth);
            #endregion

            #region grip ширины справа
            grWidth = new McSmartGrip<Km3dViewCube>(3, endPoint, MoveStartEndGrip) {
                Appearance = McBaseGrip.GripAppearance.Standard,
                Direction = -normalForDirProj,
                Normal = normal,
                Color = gripColor
            };
            info.AppendGrip(grWidth);
            #endregion

            // Height and depth grips exist only in Exact presentation.
            if (this.m_presentType == ViewCubePresentType.Exact) {
                #region grip высоты верхний
                var grHighUp = new McSmartGrip<Km3dViewCube>(0, topPoint, MoveGrip) {
                    Appearance = McBaseGrip.GripAppearance.Standard,
                    Direction = gotFromTop,
                    Normal = normalForDirProj,
                    Color = gripColor
                };
                info.AppendGrip(grHighUp);
                #endregion

                #region grip высоты нижний
                var grHighDown = new McSmartGrip<Km3dViewCube>(0, bottomPoint, MoveGrip) {
                    Appearance = McBaseGrip.GripAppearance.Standard,
                    Direction = -gotFromTop,
                    Normal = normalForDirProj,
                    Color = gripColor
                };
                info.AppendGrip(grHighDown);
                #endregion

                // The direction flip here and the point swap below cancel each other. In both
                // modes tmp ends at center + localZ·depth/2, the front plane z = 0, and tmp2 at
                // center - localZ·depth/2, the back plane z = -depth. The two depth grips
                // therefore sit on the front and back faces whatever the projection type.
                var dirProj = Vector3d.ZAxis.TransformBy(tfm);
                if (this.m_typeDirProjection == DirProjectionType.BackwardDir) {
                    dirProj = dirProj.Negate();
                }

                Point3d startPoint2 = center + dirProj * (this.m_DepthPlus / 2);
                Point3d endPoint2 = center + dirProj * (-this.m_DepthPlus / 2);

                var tmp = startPoint2;
                var tmp2 = endPoint2;
                if (this.m_typeDirProjection == DirProjectionType.BackwardDir) {
                    tmp = endPoint2;
                    tmp2 = startPoint2;
                }
                #region grip глубины внешний
                // Both depth grips carry ID 4, and MoveGrip decides which face was dragged from
                // the sign of the grip's local Z offset from the middle of the box.
                var grDepth = new McSmartGrip<Km3dViewCube>(4, tmp, MoveGrip) {
                    Appearance = McBaseGrip.GripAppearance.Standard,
                    Direction = gotFromRight,
                    Normal = normal,
                    Color = gripColor
                };
                info.AppendGrip(grDepth);
                #endregion

                #region grip глубины внутренний
                grDepth = new McSmartGrip<Km3dViewCube>(4, tmp2, MoveGrip) {
                    Appearance = McBaseGrip.GripAppearance.Standard,
                    Direction = -gotFromRight,
                    Normal = normal,
                    Color = gripColor
                };
                info.AppendGrip(grDepth);
                #endregion
            }

            #region grip FrontViewDirection
            // ID 5 maps to gripUnknow, so dragging this grip changes nothing; its work is done by
            // the context-menu and OnCommand handlers. It sits above the end corner by the top
            // height plus five grip grid steps, clear of the other grips.
            var dirProj_2 = GetDirProj();
            var pointOfFrontView = this.EndPoint_lcs.TransformBy(tfm) + topHigth + (ucsYAxis * (5.0 * info.GripGridStep));

            var grSelectFrontView = new McSmartGrip<Km3dViewCube>(5, pointOfFrontView, MoveGrip) {
                Appearance = McBaseGrip.GripAppearance.Circle,
                Type = McBaseGrip.GripType.Simple,
                Color = gripColor,
                Direction = gotFromRight,
                Normal = normal,
                ToolTip = Resources.Strings.ChangeLocationFrontView,
                GetContextMenu = new McSmartGrip<Km3dViewCube>.GetContextMenuDelegate(GripChangeFrontViewContextMenuHandler),
                OnCommand = new McSmartGrip<Km3dViewCube>.OnCommandDelegate(GripChangeFrontViewOnCommandHandler)
            };
            info.AppendGrip(grSelectFrontView);
            #endregion
            return true;
        }

        /// <summary>
        /// Offers Left, Right, Up and Down. Each item's ID is the integer value of its
        /// ViewDirection, which GripChangeFrontViewOnCommandHandler casts back.
        /// </summary>
        private void GripChangeFrontViewContextMenuHandler(Km3dViewCube viewCube, McBaseGrip grip, List<ContextMenuItem> itemsList) {
            Dictionary<ViewDirection, string> dDisplayNames = new Dictionary<ViewDirection, string>();
            dDisplayNames[ViewDirection.Left] = Resources.Strings.ToLeft;
            dDisplayNames[ViewDirection.Right] = Resources.Strings.ToRight;
            dDisplayNames[ViewDirection.Up] = Resources.Strings.Up;
            dDisplayNames[ViewDirection.Down] = Resources.Strings.Down;
            foreach (var vars in dDisplayNames) {
                string displayName = vars.Value;
                ContextMenuItem item = new ContextMenuItem();
                item.DisplayName = displayName;
                item.ID = (int)vars.Key;
                itemsList.Add(item);
            }
        }

        /// <summary>
        /// IDs of zero or less are ignored. Otherwise the chosen face's start point, end point and
        /// Y axis are computed in the local frame, and the cube is rebuilt so that face becomes its
        /// front, with the same limits as a pick in SelectFrontView.
        /// </summary>
        private void GripChangeFrontViewOnCommandHandler(Km3dViewCube viewCube, int commandId, McBaseGrip grip) {
            if (commandId <= 0)
                return;
            ViewDirection viewDir = (ViewDirection)commandId;
            Vector3d dirY_lcs;
            Point3d[] startEndPnts = viewCube.GetStartEndPoints_lcs_ByDirection(viewDir, out dirY_lcs);
            viewCube.TransformByPntsAndDirection(startEndPnts[0], startEndPnts[1], dirY_lcs, viewDir);
        }

        /// <summary>
        /// Resizes the heights or the depth from a drag, working in the local frame. o_o is the
        /// middle of the box, v_c is the vector from it to the grip, and v_c_p is the part of the
        /// drag lying along v_c, measured from the grip. A drag that projects to zero length on
        /// that line does nothing. Results are clamped to at least 1 before they reach the setters.
        /// </summary>
        private void MoveGrip(Km3dViewCube obj, McBaseGrip grip, Vector3d offset) {
            Matrix3d tfm;
            obj.GetECS(out tfm);
            Matrix3d invTfm = tfm.Inverse();
            obj.GetCenterGeomPoints();
            #region Move
            var gt = this.GetGripTypeByID(grip.Id);
            if ((gt == ViewCubeGripType.gripHightLeft) || gt == ViewCubeGripType.gripHightRight) {
                // The drag offset is first replaced by the point where the look-direction line
                // through the dragged position comes closest to the grip's vertical axis, so the
                // height follows the cursor along local Y however the camera is turned.
                var normal = McDocumentsManager.GetActiveSheet().ActiveView.GetCameraLookDir();
                var p__o = grip.Position;
                Line3d axisLightDir = new Line3d(p__o, Vector3d.YAxis.TransformBy(tfm));
                Point3d intersecPt = default;
                new Line3d(grip.Position + offset, normal).ClosestPointTo(axisLightDir, out intersecPt, KmUtil.Tol);
                offset = intersecPt - grip.Position;
                // преобразовываем в lcs
                var offsetInLcs = offset.TransformBy(invTfm);

                #region work on -Z = -Y
                var o_o = obj.Center - (Vector3d.ZAxis * (obj.DepthPlus / 2));
                var p_o = p__o.TransformBy(invTfm);
                var v_c = p_o - o_o;
                var o_p = p_o + offsetInLcs;
                var v_c_p = new Line3d(o_o, v_c).ClosestPointTo(o_p) - p_o;
                if (v_c_p.IsZeroLength(KmUtil.Tol))
                    return;

                // теперь надо посчитать и выставить высоту вверх и вниз относительно Y.
                if (v_c.Y > 0) {
                    // Here the grip lies above the middle (positive local Y), so it is the top
                    // grip, and its Y motion adds straight to the top height: dragging up 100
                    // turns 500 into 600. The else branch handles the bottom grip and subtracts
                    // the Y motion, so a downward drag of 100 also adds 100.
                    var newheight = obj.m_TopHight;
                    newheight += v_c_p.Y;
                    if (Util.FLT(newheight, 1, KmUtil.dTol))
                        newheight = 1;
                    obj.TopHigth = newheight;
                } else {
                    var newheight = obj.m_BottomHight;
                    newheight -= v_c_p.Y;
                    if (Util.FLT(newheight, 1, KmUtil.dTol))
                        newheight = 1;
                    obj.BottomHigth = newheight;
                }

                #endregion
                return;

            } else if (gt == ViewCubeGripType.gripDepth) {
                // преобразовываем в lcs
                var offsetInLcs = offset.TransformBy(invTfm);
                var o_o = obj.Center - (Vector3d.ZAxis * (obj.DepthPlus / 2));
                var p__o = grip.Position;
                var p_o = p__o.TransformBy(invTfm);
                var v_c = p_o - o_o;
                var o_p = p_o + offsetInLcs;
                var v_c_p = new Line3d(o_o, v_c).ClosestPointTo(o_p) - p_o;
                if (v_c_p.IsZeroLength(KmUtil.Tol))
                    return;

                // теперь надо посчитать и выставить высоту вверх и вниз относительно Z.
                if (v_c.Z < 0 && obj.m_typeDirProjection != DirProjectionType.BackwardDir) {
                    // Reached for the back-face grip in forward mode (negative local Z offset).
                    // Moving it further toward -Z grows the depth, so a -200 drag turns 1000 into
                    // 1200, and the cube itself does not move.
                    var newheight = obj.m_DepthPlus;
                    newheight -= v_c_p.Z;
                    if (Util.FLT(newheight, 1, KmUtil.dTol))
                        newheight = 1;
                    obj.DepthPlus = newheight;
                } else if (v_c.Z > 0 && obj.m_typeDirProjection == DirProjectionType.BackwardDir) {
                    // Backward-mode case, taken when the grip's offset is positive in Z: the Z
                    // motion is added to the depth without moving the cube.
                    var newheight = obj.m_DepthPlus;
                    newheight += v_c_p.Z;
                    if (Util.FLT(newheight, 1, KmUtil.dTol))
                        newheight = 1;
                    obj.DepthPlus = newheight;
                } else {
                    // Remaining case, the other face in each mode. The depth changes by the Z
                    // motion, negated in backward mode, and the whole cube is then displaced by
                    // that same vector in world coordinates. In forward mode, dragging the front
                    // grip +100 along Z makes the depth 1100 and moves the box +100, so the back
                    // face stays where it was.
                    if (obj.m_typeDirProjection == DirProjectionType.BackwardDir)
                        v_c_p = v_c_p.Negate();
                    var newheight = obj.m_DepthPlus;
                    newheight += v_c_p.Z;
                    if (Util.FLT(newheight, 1, KmUtil.dTol))
                        newheight = 1;
                    obj.DepthPlus = newheight;
                    var transLateInWcs = v_c_p.TransformBy(tfm);
                    // сдвигаем кубик на половину изменения.
                    obj.DbEntity.Transform(Matrix3d.Displacement(transLateInWcs));
                }
                return;
            }
            #endregion
        }

        /// <summary>
        /// Translates the cube so its world start point follows the drag offset; all sizes are
        /// kept.
        /// </summary>
        private void MovingGripHandler(Km3dViewCube viewCube, McBaseGrip grip, Vector3d offset) {
            Matrix3d tfm;
            viewCube.GetECS(out tfm);
            var pos = viewCube.StartPoint_lcs.TransformBy(tfm) + offset;
            viewCube.MoveStart(pos);
        }

        /// <summary>
        /// Both width grips are projected the same way. The dragged position is carried along the
        /// view's look direction onto the plane through the grip line with normal local Y, snapped
        /// to the grip line, then shifted back by half the depth to the front plane. A look
        /// direction parallel to that plane cancels the drag. The end grip (ID 3) re-aims the end
        /// and drops the end link; the start grip moves the start while keeping the world end point
        /// fixed.
        /// </summary>
        private void MoveStartEndGrip(Km3dViewCube viewCube, McBaseGrip grip, Vector3d offset) {
            Matrix3d tfm;
            viewCube.GetECS(out tfm);
            Point3d startPoint = viewCube.StartPoint_lcs.TransformBy(tfm);
            Point3d endPnt = viewCube.EndPoint_lcs.TransformBy(tfm);
            Vector3d yDirInWcs = -Vector3d.ZAxis.TransformBy(tfm);
            yDirInWcs *= viewCube.DepthPlus / 2;
            // grip должен быть строго посредине внешней грани.
            startPoint += yDirInWcs; // отличие основной грани
            var endPnt_2 = endPnt + yDirInWcs; // отличие основной грани
            var v = endPnt_2 - startPoint;
            var axisLightDir = new Line3d(startPoint, v);
            // преобразовываем положение грипа в мировые координаты.
            var p__o = grip.Position + offset;

            // транфсормируем положение относительность куба.
            var z = Vector3d.YAxis.TransformBy(tfm);
            var plane = new Plane3d(startPoint, z);
            Vector3d dirProj = KmUtil.GetLookDir(null);

            Point3d tmpPnt = default;
            if (!plane.IntersectWith(new Line3d(p__o, dirProj), out tmpPnt)) {
                return;
            }
            Point3d resultPoint = axisLightDir.ClosestPointTo(tmpPnt, KmUtil.Tol);
            resultPoint += -yDirInWcs; // отличие основной грани

            if (grip.Id == 3) { // сдвигаем родительский грип.
                viewCube.TransformEndPnt(resultPoint, DbEntity.Document.UCS);
                if (viewCube.HasAssocAtEnd)
                    viewCube.RemoveAssocLinks(false, true);
                if (!viewCube.ID.IsNull)
                    viewCube.DbEntity.AddChangesFlags(2u);
            } else {
                if (viewCube.HasAssocAtStart)
                    viewCube.RemoveAssocLinks(true, false);
                // Keeping the end fixed works as follows. With width 2000 and the start dragged to
                // local x = 300, vectorInAcs.X is 300, so the width becomes 1700. MoveStart then
                // shifts the box 300 along X, and the end lands back on its old world position.
                // The width is set in the local frame first and the translation comes second.
                var vectorInAcs = resultPoint.TransformBy(tfm.Inverse()) - viewCube.StartPoint_lcs;
                // меняем ширину куба также взаимно перемещая грипы.
                var differWidth = viewCube.Width - vectorInAcs.X;
                viewCube.SetWidth(differWidth);
                viewCube.MoveStart(resultPoint);
                if (!viewCube.ID.IsNull)
                    viewCube.DbEntity.AddChangesFlags(256u);
            }
        }

        /// <summary>
        /// Translates the entity by the difference between its current world start and newPt_dcs;
        /// the local points stay as they are and only the ECS moves. An end link that still
        /// resolves is then honoured by re-aiming the end with the identity matrix as UCS, which
        /// makes world Z the height axis.
        /// </summary>
        private void MoveStart(Point3d newPt_dcs) {
            Matrix3d ecs; this.GetECS(out ecs);
            Point3d oldPnt = this.m_StartPoint.TransformBy(ecs);

            Matrix3d tfm = Matrix3d.Displacement(newPt_dcs - oldPnt);

            this.DbEntity.Transform(tfm);

            if (this.HasAssocAtEnd) {
                Point3d ptEnd = Point3d.Origin;
                if (m_LinkPrmEnd.CalculatePoint(ref ptEnd)) {
                    this.TransformEndPnt(ptEnd, Matrix3d.Identity);
                }
            }
            DbEntity.Update();
        }

        /// <summary>
        /// Mouse-move callback that SetAssocLink installs while a start link is being picked; the
        /// whole cube follows the cursor.
        /// </summary>
        void OnSelectStartAssoc(object _em, InputEventArgs args) {
            MoveStart(args.Point);
        }
        #endregion
        #endregion
        #region OnDraw
        /// <summary>
        /// Resets the builder to by-object colour, line type and weight on each call. The
        /// translucent side faces are drawn only while StartSelectFrontView has set
        /// m_bFrontViewSel, and the box outline only in Exact mode. The front rectangle is always
        /// drawn, last, with its own style from SettingFrontViewGeom. All of this geometry is built
        /// in the local frame.
        /// </summary>
        public override void OnDraw(GeometryBuilder dc) {
            if (dc == null)
                return;
            dc.Clear();
            dc.Color = Pelvira.Constants.Colors.ByObject;
            dc.LineType = Pelvira.Constants.LineTypes.ByObject;
            dc.LineWidth = Pelvira.Constants.LineWeights.ByObject;
            dc.Is3d = true;
            if (m_bFrontViewSel)
                DrawAllSideFaces(dc);
            if (this.m_presentType == ViewCubePresentType.Exact) {
                #region exact view
                var sectionGeoms = GetSectionGeoms();
                foreach (var geom in sectionGeoms) {
                    dc.DrawGeometry(geom);
                }
                #endregion
            }
            var geomList = GetFrontViewGeoms();
            foreach (var geom in geomList) {
                dc.LineType = geom.LineType;
                dc.LineWidth = geom.Weight;
                dc.Color = geom.Color;
                dc.DrawGeometry(geom);
            }
        }

        private void DrawPlaneDir(GeometryBuilder dc) {
            Mesh mesh = new Mesh();
            var verticalHight = m_TopHight;
            var bottomHight = m_BottomHight;
            Vector3d dir =  Vector3d.YAxis;
            Vector3d addHight = dir;
            addHight += addHight * verticalHight;
            Vector3d bottomAddHight = -dir;
            bottomAddHight += bottomAddHight * bottomHight;
            Point3d topLeftBottomLeftBottom = m_StartPoint + bottomAddHight;
            Point3d topLeftBottomRightBottom = m_EndPoint + bottomAddHight;
            Point3d topLeftRightBottom = m_EndPoint + addHight;
            Point3d topLeftLeftBottom = m_StartPoint + addHight;
            var listPoints = new List<Point3d>();
            listPoints.Add(topLeftBottomLeftBottom);
            listPoints.Add(topLeftBottomRightBottom);
            listPoints.Add(topLeftRightBottom);
            listPoints.Add(topLeftLeftBottom);
            var listNormalDir = new List<Vector3d>();
            listNormalDir.Add(Vector3d.ZAxis);
            listNormalDir.Add(Vector3d.ZAxis);
            listNormalDir.Add(Vector3d.ZAxis);
            listNormalDir.Add(Vector3d.ZAxis);

            // вершины:  topLeftBottomRightBottom, topLeftRightBottom, topLeftLeftBottom, topLeftBottomLeftBottom
            // ребра:    topLeftBottomRightBottom - topLeftRightBottom, topLeftBottomRightBottom - topLeftLeftBottom,
            //           topLeftRightBottom - topLeftBottomLeftBottom, topLeftLeftBottom - topLeftBottomLeftBottom
            var indexPoints = new int[] {
                3, 0, 1, 2,
                3, 2,
                3, 0
             };
            mesh.InitAsShell(listPoints, listNormalDir, indexPoints, Mesh.ShellInternalEdgesHideMethod.HideEdgesNone);

            EntityGeometry geom = new EntityGeometry(mesh);
            geom.Transparency = 0.8;
            dc.DrawGeometry(geom);
        }

        /// <summary>
        /// Refreshes m_Width and returns the front rectangle on the plane z = 0, in the order
        /// bottom-start, bottom-end, top-end, top-start. With width 2000 and heights 500/500 the
        /// corners are (0, -500, 0), (2000, -500, 0), (2000, 500, 0) and (0, 500, 0).
        /// GetSectionGeoms relies on this order.
        /// </summary>
        private Point3d[] GetFrontViewGeomPoints_lcs() {
            var points = new Point3d[4];
            this.m_Width = this.m_StartPoint.DistanceTo(this.m_EndPoint);
            var hight = new Vector3d(0, 1, 0);
            Point3d downStartPnt = this.m_StartPoint - hight * this.m_BottomHight;
            Point3d downEndPnt = this.m_EndPoint - hight * this.m_BottomHight;
            Point3d topEndPnt = this.m_EndPoint + hight * this.m_TopHight;
            Point3d topStartPnt = this.m_StartPoint + hight * this.m_TopHight;
            points[0] = downStartPnt;
            points[1] = downEndPnt;
            points[2] = topEndPnt;
            points[3] = topStartPnt;
            return points;
        }
        /// <summary>
        /// Null geometry is left alone. The line type starts from the current style's type at index
        /// 5. Each setting comes from a configured parameter when one is present, otherwise from
        /// the fallback given as the second argument, and the line type name is then turned back
        /// into an index.
        /// </summary>
        private void SettingFrontViewGeom(EntityGeometry geom) {
            if (geom == null)
                return;
            string lineTypeName = McObjectManager.CurrentStyle.LineTypeIndexToName(5);
            lineTypeName = RfUtil.GetPMStringParamOrDefault(33322, lineTypeName);
            int lineTypeId = McObjectManager.CurrentStyle.LineTypeNameToIndex(lineTypeName);

            int width = RfUtil.GetPMInt32ParamOrDefault(33323, Pelvira.Constants.LineTypes.ByObject);
            System.Drawing.Color color = RfUtil.GetPMColorParamOrDefault(33321, Pelvira.Constants.Colors.ByObject);
            geom.LineType = lineTypeId;
            geom.Weight = width;
            geom.Color = color;
        }

        /// <summary>
        /// A single closed polyline through the four corners, styled by SettingFrontViewGeom;
        /// OnDraw copies that style onto the builder before drawing it.
        /// </summary>
        private List<EntityGeometry> GetFrontViewGeoms() {
            var results = new List<EntityGeometry>();
            var points = GetFrontViewGeomPoints_lcs();
            var polyline = new Polyline3d();
            foreach (var pnt in points)
                polyline.Vertices.AddVertex(pnt);
            polyline.SetClosed(true);
            var geom = new EntityGeometry(polyline);

            SettingFrontViewGeom(geom);
            results.Add(geom);
            return results;
        }

        /// <summary>
        /// return the geometry in dcs.
        /// </summary>
        private List<EntityGeometry> GetSectionGeoms() {
            // Builds the box outline behind the front rectangle. rec0 runs from the top-start
            // corner back by the depth, across, and forward to the top-end corner, tracing the top
            // face. rec1 is the same shape moved down by the full height for the bottom face, and
            // two vertical lines join the back corners. GetBoundOnProjDir also uses this geometry,
            // so the depth here decides which objects count as inside the cube.
            var resList = new List<EntityGeometry>();
            var points = GetFrontViewGeomPoints_lcs();
            // сдвигаем перёд прямоугольного контура на длину пердней отступы 
            // от осевой линии.
            var depthPoints = Vector3d.ZAxis * this.m_DepthPlus;
            var hightPoints = Vector3d.YAxis * (this.m_BottomHight + this.m_TopHight);
            var ptRightTop = points[3] - depthPoints;
            var ptLeftTop = points[2] - depthPoints;
            var ptRightBottom = points[0] - depthPoints;
            var ptLeftBottom = points[1] - depthPoints;
            var rec0 = new Polyline3d();
            rec0.Vertices.AddVertex(points[3]);
            rec0.Vertices.AddVertex(ptRightTop);
            rec0.Vertices.AddVertex(ptLeftTop);
            rec0.Vertices.AddVertex(points[2]);
            resList.Add(new EntityGeometry(rec0));
            // внутренний
            var rec1 = rec0.Clone() as Polyline3d;
            var moveViewCube = Matrix3d.Displacement(-hightPoints);
            rec1 = rec1.TransformBy(moveViewCube) as Polyline3d;
            resList.Add(new EntityGeometry(rec1));
            // теперь надо нарисовать 2 линии.
            var line0 = new LineSeg3d(ptRightTop, ptRightBottom);
            resList.Add(new EntityGeometry(line0));
            var line1 = new LineSeg3d(ptLeftTop, ptLeftBottom);
            resList.Add(new EntityGeometry(line1));

            return resList;
        }

        /// <summary>
        /// Refreshes m_Width and returns seven footprint points offset by m_DepthMinus along the
        /// signed depth axis. GetGripPoints and MoveGrip call it only for the refreshed m_Width.
        /// </summary>
        private Point3d[] GetCenterGeomPoints() {
            var points = new Point3d[7];
            this.m_Width = this.m_StartPoint.DistanceTo(this.m_EndPoint);
            Vector3d vLeftDir = Vector3d.XAxis;
            Vector3d depthDir = Vector3d.ZAxis;

            if (m_typeDirProjection == DirProjectionType.BackwardDir)
                depthDir = depthDir.Negate();

            Point3d right = m_EndPoint + depthDir * m_DepthMinus;
            Point3d left = right - (vLeftDir * m_Width);

            Point3d newRightFar = left - depthDir * (m_DepthMinus + m_DepthPlus);
            Point3d newLeftFar = newRightFar + vLeftDir * m_Width;
            points[0] = this.m_StartPoint;
            points[1] = this.m_EndPoint;
            points[2] = right;
            points[3] = left;
            points[4] = newRightFar;
            points[5] = newLeftFar;
            points[6] = this.m_EndPoint;
            return points;
        }

        private bool GetTopBtmMatrix(out Matrix3d topTfm, out Matrix3d btmTfm) {
            // идентификация сверху.
            Vector3d top = Vector3d.YAxis * m_TopHight;
            Vector3d btm = Vector3d.YAxis * -m_BottomHight;
            topTfm = Matrix3d.Displacement(top);
            btmTfm = Matrix3d.Displacement(btm);
            return true;
        }
        #endregion
        #region при копировании, инсталировании, генерировании и т.д.
        /// <summary>
        /// потребуется при копировании (Insert -> Clone).
        /// </summary>
        public bool TryModify() {
            // Wraps TryModify(0) and returns true without looking at its outcome, so callers that
            // test the result take their success path.
            this.TryModify(0);
            return true;
        }

        /// <summary>
        /// On Duplicated, captures the ID as text so OnEventEx(Transfered) can parse it later; all
        /// other events go to the base class.
        /// </summary>
        public override hresult OnEvent(McEntity.Events ev, object param) {

            if (ev == McEntity.Events.Duplicated) {
                this.m__strID = this.ID.ToString();
                return hresult.s_Ok;
            }

            return base.OnEvent(ev, param);
        }

        /// <summary>
        /// Fills m__strID the first time an update runs after the cube has a database ID and does
        /// not overwrite it on later updates.
        /// </summary>
        public override hresult OnUpdate() {
            if (!this.ID.IsNull && this.m__strID == null)
                this.m__strID = this.ID.ToString();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Skipped entirely when the project check fails. Premultiplying applies the world
        /// transform after the current ECS: a displacement by (100, 0, 0) moves the ECS origin 100
        /// along world X and keeps the axes.
        /// </summary>
        public override void OnTransform(Matrix3d tfm) {
            if (!this.IsProjectOk) return; //невірний проект

            this.TryModify();
            this.m_tfm = this.m_tfm.PreMultiplyBy(tfm);
        }

        /// <summary>
        /// On Transfered, the stored ID text is parsed back to a cube, and the event is aborted if
        /// no cube is found. When that cube's host view lives in this cube's document, this cube
        /// adopts the same host and takes a freshly generated name. The Guid copy of the host ID is
        /// then cleared, and m__strID is set to this cube's own ID for the next transfer.
        /// </summary>
        public override hresult OnEventEx(McEntity.EventsEx evEx, object param1, object param2) {
            if (evEx == McEntity.EventsEx.Transfered) {
                McObjectId originalId = McObjectId.Parse(this.m__strID);
                var cubeView = originalId.GetObjectOfType<Km3dViewCube>();
                if (cubeView != null) {
                    KmViewInstance inst = cubeView.HostViewInst;
                    if (inst != null && inst.DbEntity.DocumentID == DbEntity.DocumentID) {
                        this.SetHostView(inst);
                        var cubeName = this.GenerateCubeName();
                        this.SetCubeName(cubeName, true);
                    }
                } else
                    return hresult.e_Abort;
                this.m_srcViewID_guid = McObjectId.Null;
                this.m__strID = this.ID.ToString();
                return hresult.s_Ok;
            }

            return base.OnEventEx(evEx, param1, param2);
        }

        /// <summary>
        /// Refused while an external editor is active or the licence check fails. Otherwise an edit
        /// launches the 2D-projection command instead of editing the geometry in place.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            if (McNativeGate.IsExternalEditorActive())
                return hresult.e_AccessDenied;

            //Проверка лицензии
            if (!KmMain.IsKmLicensed(true))
                return hresult.e_AccessDenied;

            KMCommands.cmd_CmAdd2DProjectionView();

            return hresult.s_Ok;
        }
        #endregion

        #region for insert
        /// <summary>
        /// Succeeds unconditionally and hands out m_tfm, the matrix that local points throughout
        /// this class are sent through.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm) {
            tfm = this.m_tfm;
            return true;
        }

        /// <summary>
        /// Places a new cube interactively. It is added to the current document if needed, reset to
        /// an identity ECS and hidden until the first valid input. The loop lets the user switch
        /// between building from selected objects and from two points, and any cancel erases the
        /// entity and fails. Afterwards the layer is set, a host view is found and the user picks
        /// the front face, and the name gets the next free number.
        /// </summary>
        public override hresult PlaceObject() {
            // размещение объекта.
            McObjectId docId = DbEntity.DocumentID;
            if (docId.IsNull)
                DbEntity.AddToCurrentDocument();

            // инициализировать матрицу
            this.m_tfm = Matrix3d.Identity;

            this.DbEntity.Visibility = 0;
            this.DbEntity.Update();

            // начало установки объекта и превычная реализация функции.
            if (!TryModify())
                return hresult.e_Fail;
            // Command IDs for the two input modes; each pass of the loop rebuilds the option list
            // with the current mode passed in.
            int iInitCommandSelected = 1;
            int iInitCommandTwoPoints = 2;
            InputJig jig = new InputJig();
            jig.ExcludeObject(ID);
            jig.For3d = true;
            Action<InputJig, int> createCliCommands = (inputJig, idx) => {
                inputJig.BuildCommand(-1, idx).Add(iInitCommandSelected, Resources.Strings.BySelectedProfiles, "S").Add(iInitCommandTwoPoints, Resources.Strings.ByTwoPoints, "P").Complete();
            };
            int iCommand = iInitCommandSelected;
            InputResult res = null;
            bool bBySelection = false;
            do {
                createCliCommands(jig, iCommand);
                if (iCommand == iInitCommandSelected) {
                    // через выбранные объекты.
                    List<McObjectId> selIds = new List<McObjectId>();
                    InputResult.ResultCode rc = jig.SelectObjects(Resources.Strings.SelectObjects, ref selIds);
                    // Picking an option instead of objects switches the mode and restarts the
                    // loop. Any other non-normal result, or an empty selection, erases the entity.
                    if (rc == InputResult.ResultCode.Command) {
                        // выбираем другой способ.
                        iCommand = jig.GetCommand().CommandID;
                        continue;
                    } else if (rc != InputResult.ResultCode.Normal || selIds.Count < 1) {
                        DbEntity.Erase();
                        return hresult.e_Fail;
                    }
                    this.DbEntity.Visibility = 1;
                    // Entities that do not resolve are skipped. The merged box is grown by a
                    // configured amount (0 when absent), and an invalid merge fails without
                    // erasing.
                    var boundBlocks = new List<BoundBlock>();
                    foreach (McObjectId id in selIds) {
                        McDbEntity ent = id.GetObjectOfType<McDbEntity>();
                        if (ent == null)
                            continue;
                        boundBlocks.Add(ent.BoundingBox);
                    }
                    var block = BoundBlock.Merge(boundBlocks.ToArray(), true);
                    if (!block.IsValid)
                        return hresult.e_Fail;

                    double addSize = RfUtil.GetPMDoubleParamOrDefault(33324, 0);
                    block.Swell(addSize);

                    McDocument doc = this.DbEntity.Document;
                    if (doc == null)
                        return hresult.e_Fail;

                    var ucs = doc.UCS;
                    Point3d origin = default; Vector3d varX = default; Vector3d varY = default; Vector3d varZ = default;
                    ucs.GetCoordinateSystem(ref origin, ref varX, ref varY, ref varZ);

                    // Fits the cube to the box. With identity UCS and a world-aligned box from (0,
                    // 0, 0) to (4000, 1000, 3000), the start lands at (0, 0, 1500) and the end at
                    // (4000, 0, 1500). The depth is 1000 and each height is 1500. TransformEndPnt
                    // makes local -Z point to world +Y, so the depth covers Y from 0 to 1000.
                    // Displacing by ppp as a vector works because m_tfm was just reset to
                    // identity.
                    var halfWidth = block.SizeByX / 2;
                    var halfDepth = block.SizeByY / 2;
                    var halfHeight = block.SizeByZ / 2;
                    // смещаем кубик чтобы левый низ совпал 
                    var ppp = block.Center - varX * halfWidth - varY * halfDepth;
                    this.DbEntity.Transform(Matrix3d.Displacement(ppp.GetAsVector()));
                    DbEntity.Update();

                    var otherPoint = ppp + varX * halfWidth * 2;
                    this.TransformEndPnt(otherPoint, ucs);
                    this.DepthPlus = halfDepth * 2;
                    this.DepthMinus = 0;
                    this.TopHigth = halfHeight;
                    this.BottomHigth = halfHeight;

                    DbEntity.Update();
                    bBySelection = true;
                    break;
                }
                // Two-point mode. After the first point prompt, choosing an option switches modes
                // and loops; any other result leaves the loop and is judged below.
                jig.ForceInputNumbers = true;
                res = jig.GetPoint(Resources.Strings.SpecifyFirstPoint);
                if (res.Result != InputResult.ResultCode.Command)
                    break;
                // обработка меню справа.
                iCommand = jig.GetCommand().CommandID;
            } while (true);

            // The first point moves the cube there and may record a start link. During the second
            // pick, OnPlace_SecondPoint re-aims the end on each mouse move, so the final end
            // geometry is whatever that callback set last. OnPlace_processArg then only records an
            // end link.
            if (!bBySelection) {
                if (res.Result != InputResult.ResultCode.Normal) {
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
                // первая точка есть.
                this.DbEntity.Visibility = 1;
                this.DbEntity.Transform(Matrix3d.Displacement(res.Point.GetAsVector()));
                this.DbEntity.Update();
                OnPlace_processArg(res, true, false);
                jig.MouseMove = OnPlace_SecondPoint;
                res = jig.GetPoint(Resources.Strings.SpecifySecondPoint, res.Point);
                if (res.Result != InputResult.ResultCode.Normal) {
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
                this.OnPlace_processArg(res, false, true);
            }

            // The layer name comes from a configured parameter and is empty when that parameter is
            // absent.
            this.DbEntity.Layer = RfUtil.GetPMStringParamOrDefault(30007, "");

            // The host view is the view of a linked object when there is one, otherwise the
            // project's working view near m_EndPoint, a local-frame point.
            if (!this.FindViewByAssocLink())
                this.FindNearestView(this.m_EndPoint);

            // Cancelling the front-face pick fails placement but leaves the entity in the
            // document.
            if (!this.StartSelectFrontView())
                return hresult.e_Fail;

            // The position check is off because the generated number is already free.
            var cubeName = this.GenerateCubeName();
            this.SetCubeName(cubeName, false);

            return hresult.s_Ok;
        }

        /// <summary>
        /// Draws seven candidate faces, each tagged with GS marker (idx + 1) * 4 + 1, which gives
        /// 5, 9, 13, 17, 21, 25 and 29 for idx 0 to 6. SelectFrontView inverts this as (marker - 1)
        /// / 4 - 1, so the idx passed for each face must equal the integer value of the
        /// ViewDirection it draws. Iso and Top produce the same front face.
        /// </summary>
        private void DrawAllSideFaces(GeometryBuilder dc) {
            if (dc == null)
                return;

            Func<int, int> fromViewDirGetGSMarker = idx => {
                int iGap = 4;
                int iOther = 1;
                return (idx + 1) * iGap + iOther;
            };

            var listImages = new List<Image3d>();
            int iFindGSMarker = fromViewDirGetGSMarker(0);
            listImages.Add(GetPlaneDir(ViewDirection.Iso, iFindGSMarker));
            iFindGSMarker = fromViewDirGetGSMarker(1);
            listImages.Add(GetPlaneDir(ViewDirection.Top, iFindGSMarker));
            iFindGSMarker = fromViewDirGetGSMarker(2);
            listImages.Add(GetPlaneDir(ViewDirection.Up, iFindGSMarker));
            iFindGSMarker = fromViewDirGetGSMarker(3);
            listImages.Add(GetPlaneDir(ViewDirection.Down, iFindGSMarker));
            iFindGSMarker = fromViewDirGetGSMarker(4);
            listImages.Add(GetPlaneDir(ViewDirection.Left, iFindGSMarker));
            iFindGSMarker = fromViewDirGetGSMarker(5);
            listImages.Add(GetPlaneDir(ViewDirection.Right, iFindGSMarker));
            iFindGSMarker = fromViewDirGetGSMarker(6);
            listImages.Add(GetPlaneDir(ViewDirection.Back, iFindGSMarker));
            McCxImage image = new McCxImage();
            image.Add3dImages(listImages);
            dc.Draw3dImage(image);
        }

        /// <summary>
        /// Runs the front-face pick on a selected cube and does nothing when none is chosen.
        /// </summary>
        public static void cmd_cmChangeFrontLocation() {
            Km3dViewCube kmCube = GetSelKm3dViewCube();
            if (kmCube == null)
                return;
            kmCube.StartSelectFrontView();
        }

        bool m_bFrontViewSel = false;
        /// <summary>
        /// The flag brackets SelectFrontView so OnDraw shows the side faces only during the pick.
        /// Afterwards the cube is marked and updated so it redraws without them, whatever the pick
        /// returned.
        /// </summary>
        public bool StartSelectFrontView() {
            this.m_bFrontViewSel = true;
            bool bRes = SelectFrontView();
            this.m_bFrontViewSel = false;
            this.TryModify();
            DbEntity.Update();
            return bRes;
        }

        /// <summary>
        /// Lets the user click one face of the cube. Objects inside the cube's bound are excluded
        /// so the pick hits the cube. Sub-entity snapping is switched on so the mouse handler can
        /// read the GS marker of the face under the cursor. A normal pick decodes the last marker
        /// seen, and the default 5 decodes to ViewDirection value 0. Iso or Top keeps the current
        /// orientation, any other face becomes the new front through TransformByPntsAndDirection,
        /// and a cancel returns false.
        /// </summary>
        public bool SelectFrontView() {
            InputJig jig = new InputJig();
            jig.For3d = true;
            jig.ExcludeObjects(GetObjectsInViewCube());

            var sysFlags = this.SysFlags;
            sysFlags |= McEntity.SysFlag.SubEntitySnapping;
            this.SysFlags = sysFlags;
            this.TryModify();
            DbEntity.Update();
            int iFindGSMarker = 5; // Когда это вызывается в первых командах.

            jig.MouseMove = delegate (object s, InputEventArgs e) {
                e.Accept = true;
                if (e.SnapedObjectId != this.ID)
                    return;
                EntityGeometry geom = Pelvira.Mc3D.Service.GetFEVGeometry(e.ObjectId);
                if (geom != null)
                    iFindGSMarker = geom.GSMarker;
            };

            var inpRes = jig.GetEntity(Resources.Strings.SelectLocationFrontView, 0x10001);
            if (inpRes.Result == InputResult.ResultCode.Normal) {
                // Example: marker 17 gives (17 - 1) / 4 - 1 = 3, the value DrawAllSideFaces passed
                // for its fourth face.
                ViewDirection viewDir = (ViewDirection)(((iFindGSMarker - 1) / 4) - 1);
                if (viewDir == ViewDirection.Iso || viewDir == ViewDirection.Top) {
                    return true;
                }
                Vector3d dirY_lcs;
                Point3d[] startEndPnts = GetStartEndPoints_lcs_ByDirection(viewDir, out dirY_lcs);
                TransformByPntsAndDirection(startEndPnts[0], startEndPnts[1], dirY_lcs, viewDir);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds one translucent face for DrawAllSideFaces from the start and end points that
        /// GetStartEndPoints_lcs_ByDirection gives for viewDir. Up and Down faces reach half the
        /// depth to each side of their edge. The other faces run from the bottom height below the
        /// edge to the top height above it. With width 2000 and depth 1000, the Up face spans z = 0
        /// to z = -1000 at y equal to the top height.
        /// </summary>
        private Image3d GetPlaneDir(ViewDirection viewDir, int GSMarker) {
            var sideComma = viewDir == ViewDirection.Up || viewDir == ViewDirection.Down;

            Vector3d addHight = sideComma ? Vector3d.ZAxis * this.DepthPlus / 2 : Vector3d.YAxis * this.TopHigth;
            Vector3d bottomAddHight = sideComma ? Vector3d.ZAxis * this.DepthPlus / 2 : Vector3d.YAxis * this.BottomHigth;
            Vector3d dirY;
            Point3d[] startEndPnts = GetStartEndPoints_lcs_ByDirection(viewDir, out dirY);
            Point3d topLeftBottomLeftBottom = startEndPnts[1] - bottomAddHight;
            Point3d topLeftBottomRightBottom = startEndPnts[1] + addHight;
            Point3d topLeftRightBottom = startEndPnts[0] + addHight;
            Point3d topLeftLeftBottom = startEndPnts[0] - bottomAddHight;

            var listPoints = new Point3d[] {
                topLeftBottomLeftBottom,
                topLeftBottomRightBottom,
                topLeftRightBottom,
                topLeftLeftBottom };
            // вершины:  topLeftBottomRightBottom, topLeftRightBottom, topLeftLeftBottom, topLeftBottomLeftBottom
            // ребра:    topLeftBottomRightBottom - topLeftRightBottom, topLeftBottomRightBottom - topLeftLeftBottom,
            //           topLeftRightBottom - topLeftBottomLeftBottom, topLeftLeftBottom - topLeftBottomLeftBottom
            var indexAsTriangls = new[] { 0, 1, 3, 2, 1, 3 };
            // Two triangles, (0, 1, 3) and (2, 1, 3), cover the quad. The normal is taken from the
            // first triangle and used for all four vertices. The containing plane carries the GS
            // marker that SelectFrontView reads back through GetFEVGeometry.
            Vector3d normalDir = (listPoints[indexAsTriangls[1]] - listPoints[indexAsTriangls[0]]).CrossProduct(listPoints[indexAsTriangls[2]] - listPoints[indexAsTriangls[1]]);
            normalDir = normalDir.GetNormal(KmUtil.Tol);
            var vectors = new[] { normalDir, normalDir, normalDir, normalDir };
            Image3d face = new Image3d();
            face.SetFacesPoints(listPoints, vectors, indexAsTriangls);
            EntityGeometry geom = new EntityGeometry(new Plane3d(topLeftBottomLeftBottom, normalDir));
            geom.Transparency = 0.8;
            geom.GSMarker = GSMarker;
            face.ContainingGeometry = geom;
            return face;
        }
        #endregion

        #region ActionWithRefjector
        /// <summary>
        /// Extracts the snapped point and geometric parameter from a pick, and does nothing when
        /// the pick was not on an object. Otherwise the parameter replaces the start and/or end
        /// link when it differs. A reactor is registered on the linked entity whenever that entity
        /// resolves, so later changes reach OnPersistentReactor.
        /// </summary>
        private void OnPlace_processArg(InputEventArgs args, bool bStartAt, bool bEndAt) {
            KmUtil.OnPlace_processArg(args, out Point3d pnt, out McGeomParam gp, true);
            #region // если привязали точку или грань, обрабатываем параметры привязки
            if (!gp.ID.IsNull) {
                // сравниваем, присвоили ли мы новый ассоциативный 
                // трехмерный размер этому блоку
                if (bStartAt) {
                    if (!gp.Equals(this.m_LinkPrmStart)) {
                        this.m_LinkPrmStart = gp;
                    }
                    if (m_LinkPrmStart.ID.GetObjectOfType<McEntity>() != null)
                        KmUtil.AddReactor(m_LinkPrmStart.ID, this.ID, true);
                }
                if (bEndAt) {
                    if (!gp.Equals(this.m_LinkPrmEnd)) {
                        this.m_LinkPrmEnd = gp;
                    }
                    if (m_LinkPrmEnd.ID.GetObjectOfType<McEntity>() != null)
                        KmUtil.AddReactor(m_LinkPrmEnd.ID, this.ID, true);
                }
            }
            #endregion
        }

        private void OnPlace_FirstPoint(object _em, InputEventArgs args) //doesn't use
        {
            KmUtil.OnPlace_processArg(args, out Point3d pnt, out McGeomParam gp, true);
            if (!gp.ID.IsNull) {
                if (!gp.Equals(this.m_LinkPrmStart)) {
                    this.m_LinkPrmStart = gp;
                }
                if (_em == null) {
                    if (m_LinkPrmStart.ID.GetObjectOfType<McEntity>() != null)
                        KmUtil.AddReactor(m_LinkPrmStart.ID, this.ID, true);
                }
                else {
                    this.m_LinkPrmStart.Purge();
                }
            }
        }

        /// <summary>
        /// Live end preview. The cursor ray along the camera look direction is cut with the plane
        /// through the world start whose normal is the UCS Z, and TransformEndPnt aims the end at
        /// that point. In a plan view with the start at z = 0, the end follows the cursor within z
        /// = 0. No hit, or no document, leaves the cube unchanged.
        /// </summary>
        private void OnPlace_SecondPoint(object _em, InputEventArgs args) {
            McDocument doc = this.DbEntity.Document;
            if (doc == null)
                return;
            Vector3d ucsXAxis = default, ucsYAxis = default, ucsZAxis = default;
            Point3d gotPoint = default;
            Matrix3d ucsMatrix3d = doc.UCS;
            ucsMatrix3d.GetCoordinateSystem(ref gotPoint, ref ucsXAxis, ref ucsYAxis, ref ucsZAxis);
            Matrix3d tfm; this.GetECS(out tfm);
            Plane3d plane = new Plane3d(this.m_StartPoint.TransformBy(tfm), ucsZAxis);
            var look = this.DbEntity.Document.ActiveView.GetCameraLookDir();
            Point3d pntResult = default;
            if (!plane.IntersectWith(new Line3d(args.Point, look), out pntResult))
                return;
            this.TransformEndPnt(pntResult, ucsMatrix3d);
        }

        /// <summary>
        /// Sample points for ray tests, chosen by object kind. A profile gives points 50 units in
        /// from each end plus its midpoint. A plate gives its origin, the centre and the far corner
        /// of its length-by-width rectangle. A bolted connection gives its origin plus, for a
        /// rectangular array, its grid points. Any other kind gives an empty list.
        /// </summary>
        private List<Point3d> GetPnts4RayTest(IKmGenericObjInst km3dObj) {
            var pnts = new List<Point3d>();

            if (km3dObj is KmObjectInstance) {
                var obj = km3dObj as KmObjectInstance;
                // получаем мировые координаты первого и последнего габаритов профиля
                var s = obj.GetStart(); var e = obj.GetEnd();
                // выстраиваем вектор направления профиля
                var v = e - s;
                // высчитываем середину по этому вектору
                var m = s + (v * 0.5);
                // определяем единичный вектор направления
                v = v.GetNormal(KmUtil.Tol);
                // и передвигаем точку привязки начала грани на 50 единиц вдоль
                // этого вектора
                s = s + (v * 50);
                // так же и с конечной, но уже в обратном направлении
                e = e - (v * 50);
                // добавляем все три полученные точки в список
                pnts.Add(s);
                pnts.Add(e);
                pnts.Add(m);
            }
            else if (km3dObj is KmPlateInstance) {
                var ePlate = km3dObj as KmPlateInstance;
                Matrix3d tfm;
                ePlate.GetECS(out tfm);
                Point3d ucsOrigin = default; Vector3d ucsXAxis = default; Vector3d ucsYAxis = default; Vector3d ucsZAxis = default;
                tfm.GetCoordinateSystem(ref ucsOrigin, ref ucsXAxis, ref ucsYAxis, ref ucsZAxis);

                Point3d pnt1 = ucsOrigin;

                Point3d pnt2 = pnt1 + ucsXAxis * (ePlate.Length / 2) + ucsYAxis * (ePlate.Width / 2);
                Point3d pnt3 = pnt1 + ucsXAxis * ePlate.Length + ucsYAxis * ePlate.Width;
                pnts.Add(pnt1);
                pnts.Add(pnt2);
                pnts.Add(pnt3);
            } else if (km3dObj is KmBoltedConnectionInstance) {

                KmBoltedConnectionInstance boltInst = km3dObj as KmBoltedConnectionInstance;
                Matrix3d tfm;
                boltInst.GetECS(out tfm);
                Point3d ucsOrigin = default; Vector3d ucsXAxis = default; Vector3d ucsYAxis = default; Vector3d ucsZAxis = default;
                tfm.GetCoordinateSystem(ref ucsOrigin, ref ucsXAxis, ref ucsYAxis, ref ucsZAxis);

                if (boltInst.IppDef is KmBoltedConnectionInstance.RectArrIppData) {
                    var rectData = boltInst.IppDef as KmBoltedConnectionInstance.RectArrIppData;
                    // заполняем всеми точками.

                    Point3d pntStart = ucsOrigin;
                    Point3d pntHold = pntStart;
                    // Walks the grid from the origin toward -X and -Y. It adds one point a single
                    // Y step off the origin, then for each X step the point itself and its Y
                    // column. With StepsCount1 = 2 and StepsCount2 = 3 this yields 1 + 2 × (1 + 3)
                    // = 9 points, and the origin added below makes 10.
                    if (rectData.StepsCount2 > 0) {
                        // добавляем начальную точку.
                        pnts.Add((pntStart - (ucsYAxis * rectData.Step2)));
                    }
                    for (int i = 0; i < rectData.StepsCount1; i++) {
                        pntStart = (pntStart - (ucsXAxis * rectData.Step1));
                        pnts.Add(pntStart);
                        pntHold = pntStart;
                        if (rectData.StepsCount2 > 0) {
                            for (int u = 0; u < rectData.StepsCount2; u++) {
                                pntHold = (pntHold - (ucsYAxis * rectData.Step2));
                                pnts.Add(pntHold);
                            }
                        }
                    }
                }
                // добавляем конечную точку.
                pnts.Add(ucsOrigin);
            }
            
            return pnts;
        }

        /// <summary>
        /// Тут устанавливается по пересечению грани на вкакой именно дистанции находится входящий п-формат по конткретному заданому направленю.
        /// </summary>
        /// <returns> Пересекает ли вообще п-формат </returns>
        private bool FindDistUsingRayTest(IKmGenericObjInst objIns, Vector3d viewCubeDir, Matrix3d viewCubeTfm, out double dDZo) {
            // Shoots rays from the cube's front plane. Each sample point is carried along
            // viewCubeDir onto the local XY plane and ray-tested from there against the object.
            // dDZo becomes the smallest distance from a plane point to a hit, and the scan stops
            // once it reaches zero. When no ray hits, the method returns false with dDZo left at
            // Double.MaxValue.
            dDZo = Double.MaxValue;
            bool bSuccRes = false;
            Plane3d planeVC = (Plane3d)Plane3d.XYPlane.TransformBy(viewCubeTfm);
            Point3d intersecPnt = default;
            foreach (var p in GetPnts4RayTest(objIns)) {
                //// для каждой точки (по 3-м из 3-х формата) выбираем её на грани у экрана.
                if (planeVC.IntersectWith(new Line3d(p, viewCubeDir), out intersecPnt)) {
                    if (KmUtil.Equ(dDZo, 0)) // если минимал найден, все.
                        break;
                    // рассчитываем расстояние до этой точки
                    // после получения ближайшей точки - проверяем ray test'ом, чтобы попадала в объект и узнаем дистнцию.
                    if (Pelvira.Mc3D.Service.RayTest3dEntity(objIns.GetDbEntity().ID, intersecPnt, viewCubeDir, 1, out List<Point3d> rayPoints,
                        out List<Vector3d> rayVectors, out List<McObjectId> frustumIds) == hresult.s_Ok) {
                        if (!bSuccRes)
                            // значит пересек п-формат.
                            bSuccRes = true;
                        foreach (var v in rayPoints) {
                            var curDistZo = intersecPnt.DistanceTo(v);
                            dDZo = Math.Min(dDZo, curDistZo);
                            if (KmUtil.Equ(dDZo, 0)) // если минимал найден, все.
                                break;
                        }
                    }
                }
            }
            return bSuccRes;
        }

        // Вычисляет расстояние от грани куба до geom (в общем случае - ближайшей точки). 
        // Если вычислить не удается, возвращает 0.
        public double GetDistToBeginningViewCubePlane(EntityGeometry geom, Vector3d viewCubeDir, Matrix3d viewCubeTfm) {
            double dRes = 0;
            if (geom == null)
                return dRes;
            BoundBlock bnd = geom.BndBlock;
            Line3d lineThroughBndBlock = new Line3d(bnd.Center, viewCubeDir);
            var plane = (Plane3d)Plane3d.XYPlane.TransformBy(viewCubeTfm);
            Point3d intersecPnt = default;
            if (plane.IntersectWith(lineThroughBndBlock, out intersecPnt))
                dRes = bnd.DistanceTo(intersecPnt);
            return Math.Abs(dRes);
        }

        /// <summary>
        /// Prefers the distance measured to actual ray hits and falls back to the bounding box when
        /// no sample ray hits; a null object gives 0.
        /// </summary>
        public double GetDistToBeginningViewCubePlane(IKmGenericObjInst objIns, Vector3d viewCubeDir, Matrix3d viewCubeTfm) {
            double dRes = 0;
            if (objIns == null)
                return dRes;
            if (FindDistUsingRayTest(objIns, viewCubeDir, viewCubeTfm, out dRes)) {
                return dRes;
            }
            BoundBlock bnd = objIns.GetDbEntity().BoundingBox;
            Line3d lineThroughBndBlock = new Line3d(bnd.Center, viewCubeDir);
            var plane = (Plane3d)Plane3d.XYPlane.TransformBy(viewCubeTfm);
            Point3d intersecPnt = default;
            if (plane.IntersectWith(lineThroughBndBlock, out intersecPnt))
                dRes = bnd.DistanceTo(intersecPnt);
            return Math.Abs(dRes);
        }

        /// <summary>
        /// World bound of the box outline: the orthogonal bounds of the local section geometry,
        /// moved by the ECS. It is built from the section geometry in both presentation types.
        /// </summary>
        public BoundBlock GetBoundOnProjDir() {
            Matrix3d tfm;
            this.GetECS(out tfm);
            return KmUtil.GetOrthoBounds(GetSectionGeoms(), false).TransformBy(tfm);
        }

        /// <summary>
        /// Entities the filter finds within the cube's bound, minus the cube itself. A null or
        /// empty query gives an empty list rather than null.
        /// </summary>
        public List<McObjectId> GetObjectsInViewCube() {
            List<McObjectId> results = new List<McObjectId>();

            var objects = new ObjectFilter(true) {
                Bound = GetBoundOnProjDir()
            };
            objects.AddType(typeof(McEntity));

            //формирование списка объектов
            List<McObjectId> foundedObjects = objects.GetObjects();
            if (foundedObjects == null || foundedObjects.Count == 0)
                return results;
            foundedObjects.Remove(ID);

            results.AddRange(foundedObjects);
            return results;
        }

        /// <summary>
        /// A null bound falls back to the cube's own bound. The search is limited to this cube's
        /// document and the given types, and the result is never null.
        /// </summary>
        public List<McObjectId> GetOtherObjs(BoundBlock projBound, List<Type> types) {
            // максимально расширяем область, из которой будем выбирать объекты 
            // для сравнения с кубиком
            if (projBound == null)
                projBound = this.GetBoundOnProjDir();
            ObjectFilter objects = new ObjectFilter();
            objects.AddDoc(DbEntity.Document);
            objects.SetBound(projBound);

            foreach (var type in types)
                objects.AddType(type);


            //формирование списка объектов
            var resList = objects.GetObjects();
            if (resList == null || resList.Count == 0)
                return new List<McObjectId>();

            return resList;
        }

        /// <summary>
        /// also set reactors in density of HostKmViewInst
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst) {
            // Null is accepted only while this object is being copied, and then it just clears the
            // host ID. Otherwise the old host, looked up before the ID is overwritten, drops its
            // reference to this cube. The new host gains a reference and registers this cube as
            // reactor, so its changes reach OnPersistentReactor. Returns false when the null case
            // is refused.
            if (viewInst == null) {
                if (!KmMain.IsObjectInCopyProcessing(this.ID)) {
                    return false;
                }
                this.TryModify();
                this.m_srcViewID = McObjectId.Null;
            } else {
                if (!this.TryModify())
                    return false;
                var oldInst = this.HostViewInst;
                if (oldInst != null)
                    oldInst.DereferenceDesignObject(this.ID);
                this.m_srcViewID = viewInst.ID;
                viewInst.ReferenceDesignObject(this.ID);
                viewInst.DbEntity.AddReactor(this.ID, true);
            }
            return true;
        }

        /// <summary>
        /// Asks the current project for a working view at the point; the result is true only when a
        /// view comes back and SetHostView accepts it.
        /// </summary>
        private bool FindNearestView(Point3d pnt)
        {
            KmProject curPrj = KmProject.GetCurrent();
            KmViewInstance parentView = curPrj.GetOrCreateWorkingViewInstance(null, pnt, true, true, null,
                curPrj.CorrectProjType(KmProject.PrjType.KM));
            if (parentView != null && this.SetHostView(parentView)) return true;

            return false;
        }

        /// <summary>
        /// Усли есть ассоциативная привязка, то смотрим на что она привязана и пытаемся получить
        /// для этого обьекта вью
        /// </summary>
        private bool FindViewByAssocLink() {
            // The start link takes precedence: when it exists, the end link is not consulted even
            // if the start object has no host view. The result is true only when a linked object's
            // host view was set.
            IKmGenericObjInst kmObj = null;
            if (this.HasAssocAtStart) {
                McEntity ent = m_LinkPrmStart.ID.GetObjectOfType<McEntity>();
                if (ent != null && ent is IKmGenericObjInst)
                    kmObj = ent as IKmGenericObjInst;
                if (kmObj != null && kmObj.HostViewInst != null)
                {
                    // нашли объект к которому привязались. Выставляем в качестве его вид
                    return this.SetHostView(kmObj.HostViewInst);
                }


            } else if (this.HasAssocAtEnd) {
                McEntity ent = m_LinkPrmEnd.ID.GetObjectOfType<McEntity>();
                if (ent != null && ent is IKmGenericObjInst)
                    kmObj = ent as IKmGenericObjInst;
                if (kmObj != null && kmObj.HostViewInst != null)
                {
                    // нашли объект к которому привязались. Выставляем в качестве его вид
                    return this.SetHostView(kmObj.HostViewInst);
                }
            }
            return false;
        }
        #endregion

        #region setters
        /// <summary>
        /// Refuses an equal value, or one below 50, by returning false. Otherwise it marks the
        /// object and writes through the reference.
        /// </summary>
        public bool SetNewDoubleValue(ref double dHightField, double dNewVal) {
            if (KmUtil.Equ(dHightField, dNewVal) || Util.FLT(dNewVal, 50, KmUtil.dTol))
                return false;

            this.TryModify();
            dHightField = dNewVal;
            return true;

        }

        /// <summary>
        /// An unchanged name succeeds at once. With the check on, the number parsed from the new
        /// name must not be in use: "Section 12" fails if any cube in the document has a name that
        /// parses to 12. Names without a number parse to -1, which is never in the list, so they
        /// pass.
        /// </summary>
        public bool SetCubeName(string strNewName, bool bCheckPosition = true) {
            if (m_viewCubeName == strNewName)
                return true;
            if (bCheckPosition && PositionExists(sGetNumberFromPosString(strNewName)))
                return false;

            if (!TryModify())
                return false;
            this.m_viewCubeName = strNewName;
            return true;
        }

        /// <summary>
        /// Scans every cube in the document and keeps the positive numbers their names parse to.
        /// Names without a usable number give -1 and are skipped, and repeated numbers are kept.
        /// </summary>
        public static List<int> GetAllViewCubePositions() {
            var foundNodes = KmUtil.GetAllViewCubesInDoc(null);
            List<int> resPositions = new List<int>();
            foreach (var node in foundNodes) {
                var posVal = sGetNumberFromPosString(node.ViewCubeName);
                if (posVal > 0)
                    resPositions.Add(posVal);
            }
            return resPositions;
        }

        /// <summary>
        /// Appends the free number that KmUtil.FindMinFreePosNumber picks from the used positions,
        /// so the result looks like the prefix plus " 4".
        /// </summary>
        public string GenerateCubeName() {
            int iPos = KmUtil.FindMinFreePosNumber(GetAllViewCubePositions());
            return strDefCubeName + " " + iPos;
        }

        /// <summary>
        /// Converts everything from the first digit to the end of the string: "Cube 12" gives 12.
        /// "Cube 12a" or "A1 B2" make Convert.ToInt32 throw and give -1. Null, a string without
        /// digits and a number too large for int also give -1.
        /// </summary>
        public static int sGetNumberFromPosString(string strPosition) {
            int iPos = -1;
            if (strPosition != null) {
                for (int i = 0; i < strPosition.Length; i++) {
                    if (Char.IsDigit(strPosition[i])) {
                        try {
                            iPos = System.Convert.ToInt32(strPosition.Substring(i));
                        }
                        catch
                        {
                            iPos = -1;
                        }
                        break;
                    }
                }
            }
            return iPos;
        }

        /// <summary>
        /// Rescans the whole document on every call.
        /// </summary>
        public static bool PositionExists(int iPos) {
            return GetAllViewCubePositions().Contains(iPos);
        }

        /// <summary>
        /// Sets the end to (dNewVal, 0, 0) with the start left at the origin. It drops an end link,
        /// since the end no longer follows that link. No minimum width is enforced here.
        /// </summary>
        public bool SetWidth(double dNewVal) {
            if (KmUtil.Equ(this.Width, dNewVal))
                return true;

            TryModify();
            m_EndPoint = new Point3d(dNewVal, 0, 0);
            
            if (HasAssocAtEnd)
                RemoveAssocLinks(false, true);
            return true;
        }

        /// <summary>
        /// Predicts the ECS and projection direction the cube would have with viewDir as its front,
        /// without changing the cube. Iso returns the current ECS and the current direction. Other
        /// directions build the frame from the face's start, end and Y axis. Top, whose points
        /// match Iso but whose Y is -Y, yields a frame with Y and Z reversed.
        /// </summary>
        public Matrix3d GetMatrixByViewDirection(ViewDirection viewDir, out Vector3d dirProj) {
            // определить локальную матрицу.
            Matrix3d tfm;
            this.GetECS(out tfm);
            
            dirProj = GetDirProj();
            // не надо менять положение куба не сдвинутый относительно ПСК, а значит не меняется и матрица х.в
            if (viewDir == ViewDirection.Iso)
                return tfm;
            // вычисление матрицы под изменения.
            Vector3d dirY_lcs;
            Point3d[] startEndPnts = GetStartEndPoints_lcs_ByDirection(viewDir, out dirY_lcs);
            var stPnt = startEndPnts[0].TransformBy(tfm);
            var endPnt = startEndPnts[1].TransformBy(tfm);
            var dirYInWcs = dirY_lcs.TransformBy(tfm);
            var ucsMatrix = GetMatrixByPointsAndDir(stPnt, endPnt, dirYInWcs);
            // поворачиваем направление в соответствии с новой матрицей, ибо ориентация 
            // может меняться (зависит от точек)
            dirProj = Vector3d.Identity;
            if (this.m_typeDirProjection == DirProjectionType.ForwardsDir) {
                dirProj = -Vector3d.ZAxis;
            } else if (this.m_typeDirProjection == DirProjectionType.BackwardDir)
                dirProj = Vector3d.ZAxis;
            dirProj = dirProj.TransformBy(ucsMatrix);
            return ucsMatrix;
        }
        /// <summary>
        /// Чтобы получить матрицу перовднанрвление Y точек нужно трансформировать.
        /// </summary>
        /// <param name="dirY_dcs">направление Y с учетом положения трансофрмации</param>
        public Matrix3d GetMatrixByPointsAndDir(Point3d stPnt_dcs, Point3d endPnt_dcs, Vector3d dirY_dcs) {
            // Puts the origin at the start, X along the normalized start-to-end vector, Y as given
            // and Z = X × Y. Y is neither normalized nor made perpendicular here, so the caller
            // must pass a unit vector at right angles to the start-end line.
            Vector3d cubeYAxis = dirY_dcs;
            Vector3d cubeXAxis = endPnt_dcs - stPnt_dcs;
            cubeXAxis = cubeXAxis.GetNormal();
            Vector3d cubeZAxis = cubeXAxis.CrossProduct(cubeYAxis);
            return Matrix3d.SetCoordinateSystem(stPnt_dcs, cubeXAxis, cubeYAxis, cubeZAxis);
        }

        /// <summary>
        /// Re-fronts the cube on the given face. It refuses when the face's Y axis is parallel to
        /// its start-end line or when the new width is under 50. Right and Left give the old width
        /// to the depth. Up and Down give the old height to the depth and split the old depth
        /// evenly into top and bottom. For Right with width 2000 and depth 1000, start (2000, 0, 0)
        /// and end (2000, 0, -1000) give width 1000 and depth 2000, with new X along old -Z and new
        /// Z along old +X.
        /// </summary>
        public bool TransformByPntsAndDirection(Point3d stPnt_lcs, Point3d endPnt_lcs, Vector3d dir_lcs, ViewDirection viewDir) {
            Matrix3d tfm;
            this.GetECS(out tfm);

            Point3d stPnt = stPnt_lcs.TransformBy(tfm);
            Point3d endPnt = endPnt_lcs.TransformBy(tfm);
            Vector3d dir = dir_lcs.TransformBy(tfm);
            Vector3d cubeXAxis = endPnt - stPnt;
            cubeXAxis = cubeXAxis.GetNormal();
            Vector3d cubeZAxis = cubeXAxis.CrossProduct(dir);
            // проверка на точки грани.
            if (cubeZAxis.IsZeroLength(KmUtil.Tol))
                return false;
            var updateWidth = endPnt.DistanceTo(stPnt);
            // проверяем на минимальный размер грани.
            if (Util.FLT(updateWidth, 50, KmUtil.dTol))
                return false;
            // апдейт
            this.TryModify();
            if (viewDir == ViewDirection.Right || viewDir == ViewDirection.Left) {
                var width = this.Width;
                this.DepthPlus = width;
            } else if (viewDir == ViewDirection.Up || viewDir == ViewDirection.Down) {
                var depthDiffer = DepthPlus;
                var height = this.Hight;
                this.DepthPlus = height;
                this.TopHigth = depthDiffer / 2;
                this.BottomHigth = depthDiffer / 2;
            }

            this.m_EndPoint = new Point3d(updateWidth, 0, 0);
            this.m_tfm = Matrix3d.SetCoordinateSystem(stPnt, cubeXAxis, dir, cubeZAxis);
            this.DbEntity.Update();
            return true;
        }

        /// <summary>
        /// Returns, in the local frame, the start and end of the edge that becomes the front for
        /// viewDir, plus the Y axis that goes with it. dirY_lcs is -Y unless a case changes it, so
        /// Iso, Top and unlisted values keep the current front edge. Back runs from (width, 0,
        /// -depth) to (0, 0, -depth). Right and Left run along the depth at x = width and x = 0. Up
        /// and Down sit at the top or bottom height, half the depth back, with Y along -Z or +Z.
        /// </summary>
        public Point3d[] GetStartEndPoints_lcs_ByDirection(ViewDirection viewDir, out Vector3d dirY_lcs) {
            Point3d[] retPoints = new Point3d[2];
            Point3d startPoint = Point3d.Origin;
            Point3d endPoint = Point3d.Origin;
            GetECS(out Matrix3d tfm);
            Point3d ucsOrigin = default; Vector3d ucsXAxis = default; Vector3d ucsYAxis = default; Vector3d ucsZAxis = default;
            tfm.GetCoordinateSystem(ref ucsOrigin, ref ucsXAxis, ref ucsYAxis, ref ucsZAxis);
            dirY_lcs = -Vector3d.YAxis;
            switch (viewDir) {
                case ViewDirection.Iso:
                case ViewDirection.Top:
                    startPoint = Point3d.Origin;
                    endPoint = startPoint + Vector3d.XAxis * this.Width;
                    break;
                case ViewDirection.Back:
                    endPoint = Point3d.Origin - Vector3d.ZAxis * this.DepthPlus;
                    startPoint = endPoint + Vector3d.XAxis * this.Width;
                    dirY_lcs = Vector3d.YAxis;
                    break;
                case ViewDirection.Right:
                    startPoint = m_EndPoint;
                    endPoint = startPoint - Vector3d.ZAxis * this.DepthPlus;
                    dirY_lcs = Vector3d.YAxis;
                    break;
                case ViewDirection.Left:
                    endPoint = Point3d.Origin;
                    startPoint = endPoint - Vector3d.ZAxis * this.DepthPlus;
                    dirY_lcs = Vector3d.YAxis;
                    break;
                case ViewDirection.Up:
                    startPoint = Point3d.Origin + Vector3d.YAxis * this.TopHigth - Vector3d.ZAxis * this.DepthPlus / 2;
                    endPoint = startPoint + Vector3d.XAxis * this.Width;
                    dirY_lcs = -Vector3d.ZAxis;
                    break;
                case ViewDirection.Down:
                    startPoint = Point3d.Origin - Vector3d.YAxis * this.BottomHigth - Vector3d.ZAxis * this.DepthPlus / 2;
                    endPoint = startPoint + Vector3d.XAxis * this.Width;
                    dirY_lcs = Vector3d.ZAxis;
                    break;
            }
            retPoints[0] = startPoint;
            retPoints[1] = endPoint;
            return retPoints;
        }

        /// <summary>
        /// newPnt задается в мировых координатах.
        /// </summary>
        /// <param name="newPnt_dcs"></param>
        private bool TransformEndPnt(Point3d newPnt_dcs, Matrix3d ucs) {
            // определяем все 3 вектора.
            var perpXDir = m_StartPoint.TransformBy(m_tfm);
            // Moves the end to newPnt_dcs, which is given in world coordinates. The start stays
            // where the ECS puts it, the new Y axis is the UCS Z and the width is the in-plane
            // distance. With identity UCS and the world start at (0, 0, 0), a pick at (3000, 4000,
            // 700) projects to (3000, 4000, 0). X becomes (0.6, 0.8, 0), the width 5000 and Z = X
            // × Y = (0.8, -0.6, 0). A width under 50 is refused with false, and nothing changes.
            Vector3d fromViewDir = Vector3d.ZAxis.TransformBy(ucs).GetNormal();
            Vector3d dirX = newPnt_dcs - perpXDir;
            dirX = dirX - fromViewDir * dirX.DotProduct(fromViewDir);
            // An end point on top of or straight above the start falls back to the UCS X
            // direction. The width check below then rejects it because the width is under 50.
            if (dirX.IsZeroLength(KmUtil.Tol)) { // если ничего не указано, то одинаковое направление координат.
                dirX = Vector3d.XAxis.TransformBy(ucs);
            } else {
                dirX = dirX.GetNormal();
            }
            // The new ECS keeps the UCS Z axis as its Y (height) axis and takes Z from X cross
            // view, so the cube stands upright in the UCS; X is the direction to the end point
            // projected onto the UCS XY plane, and the width is measured along it.
            Vector3d dirY = dirX.CrossProduct(fromViewDir);
            // проверка
            if (dirY.IsZeroLength(KmUtil.Tol)) {
                return false;
            }
            double diffWidth = (newPnt_dcs - perpXDir).DotProduct(dirX);
            if (Util.FLT(diffWidth, 50, KmUtil.dTol))
                return false;

            this.TryModify();
            this.m_EndPoint = new Point3d(diffWidth, 0, 0);
            this.m_tfm = Matrix3d.SetCoordinateSystem(perpXDir, dirX, fromViewDir, dirY);
            this.DbEntity.Update();
            return true;
        }

        /// <summary>
        /// Skipped when the cube is not in the database or the link is already empty. Otherwise the
        /// reactor on the linked entity is removed first, then the link is purged so
        /// HasAssocAtStart or HasAssocAtEnd reports false.
        /// </summary>
        private void RemoveAssocLink(ref McGeomParam link) {
            if (this.ID.IsNull)
                return;
            if (link.IsNull)
                return;
            KmUtil.RemoveReactor(link.ID, this.ID, true);

            if (this.TryModify()) {
                link.Purge();
            }
        }

        /// <summary>
        /// Each side is cleared only when its flag is set and its link exists.
        /// </summary>
        private void RemoveAssocLinks(bool AtStart, bool AtEnd) {
            if (this.ID.IsNull)
                return;

            if (AtStart && !this.m_LinkPrmStart.IsNull) {
                this.RemoveAssocLink(ref m_LinkPrmStart);
            }
            if (AtEnd && !this.m_LinkPrmEnd.IsNull) {
                this.RemoveAssocLink(ref m_LinkPrmEnd);
            }
        }

        /// <summary>
        /// public method for proterties
        /// </summary>
        public void RemoveAllAssocs() {
            this.RemoveAssocLinks(true, true);
        }

        /// <summary>
        /// Вызывается при выставлении ассоциаций из вне - флагов в панели свойств.
        /// </summary>
        public void SetAssocLink(bool bStartParam, bool bEndParam) {
            // Picks a link interactively from the property panel. The old ECS and end are saved,
            // then a jig runs with a live handler: for the start the whole cube follows the
            // cursor, and for the end the end is re-aimed. On accept, a link is recorded only when
            // the pick is at least 50 from the opposite end. A too-short start pick restores the
            // saved state, while a too-short end pick keeps the live geometry without a link.
            // Cancelling restores the saved state.
            TryModify();
            Matrix3d oldTfm = m_tfm;
            Point3d oldEnd = m_EndPoint;
            InputJig jig = new InputJig();
            if (bStartParam) {
                jig.MouseMove = OnSelectStartAssoc;
            } else {
                jig.MouseMove = OnPlace_SecondPoint;
            }
            jig.ExcludeObject(this.ID);
            jig.For3d = true;
            InputResult res = jig.GetPoint(Resources.Strings.SelectSnapPoint);
            if (res.Result == InputResult.ResultCode.Normal) {
                Matrix3d tfm;
                this.GetECS(out tfm);
                TryModify();
                if (bStartParam) {
                    // выставлить в другую сторону.
                    var endPnt = this.m_EndPoint.TransformBy(tfm);
                    if (Util.FGE(endPnt.DistanceTo(res.Point), 50, KmUtil.dTol)) {
                        OnPlace_processArg(res, true, false);
                    } else {
                        m_tfm = oldTfm;
                        m_EndPoint = oldEnd;
                    }
                } else if (bEndParam) {
                    var startPnt = this.m_StartPoint.TransformBy(tfm);
                    if (Util.FGE(startPnt.DistanceTo(res.Point), 50, KmUtil.dTol)) {
                        OnPlace_processArg(res, false, true);
                    }
                }
                this.DbEntity.Update();
            } else {
                TryModify();
                m_tfm = oldTfm;
                m_EndPoint = oldEnd;
                this.DbEntity.Update();
            }
        }
        #endregion

        #region read_write_var
        public override Boolean SupportMcStreamSerialization() {
            return true;
        }

        /// <summary>
        /// Writes version (1, 3), and the field order here must match read. Version block 1 adds
        /// the presentation type, block 2 the name and block 3 the cube type. The Guid-typed host
        /// slot falls back to m_srcViewID when no separate Guid ID is held.
        /// </summary>
        public override hresult write(McStream stream) {
            // назначаем версию объекта
            stream.PutVersion(1, 3);
            stream.PutPoint(this.m_StartPoint);
            stream.PutPoint(this.m_EndPoint);
            stream.PutMatrix(this.m_tfm);
            stream.PutDouble(this.m_Width);
            stream.PutDouble(this.m_TopHight);
            stream.PutDouble(this.m_BottomHight);
            stream.PutDouble(this.m_DepthPlus);
            stream.PutDouble(this.m_DepthMinus);

            this.m_LinkPrmStart.write(stream);
            this.m_LinkPrmEnd.write(stream);

            stream.PutVector(this.m_dirProjection);
            stream.PutInt((int)m_typeDirProjection);
            stream.PutId(m_srcViewID, McObjectId.TypeModifier.Ref);
            if (m_srcViewID_guid.IsNull)
                stream.PutId(this.m_srcViewID, McObjectId.TypeModifier.Guid);
            else
                stream.PutId(m_srcViewID_guid, McObjectId.TypeModifier.Guid);

            stream.PutString(this.m__strID);
            #region versionBlockEnd(1)
            stream.PutEnumerable(this.m_presentType);
            #endregion
            #region versionBlockEnd(2)
            stream.PutString(this.m_viewCubeName);
            #endregion
            #region versionBlockEnd(3)
            stream.PutEnumerable(this.m_viewCubeType);
            #endregion

            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Only stream family 1 is accepted, and any failed read returns e_Fail. The projection
        /// type is stored as an int and cast back. In open mode m__strID is replaced by the current
        /// ID. Fields from later version blocks are read only when the version is high enough. A
        /// version 0 stream keeps the constructor's Exact presentation and default name, and the
        /// cube type is set to Section before the version 3 check.
        /// </summary>
        public override hresult read(McStream stream)
        {
            // проверяем версию
            short num;
            short version;
            if (!stream.GetVersion(out num, out version))
                return hresult.e_Fail;
            if (num != 1)
                return hresult.e_Fail;
            // читаем данные
            if (!stream.GetPoint(ref this.m_StartPoint))
                return hresult.e_Fail;
            if (!stream.GetPoint(ref this.m_EndPoint))
                return hresult.e_Fail;
            if (!stream.GetMatrix(ref this.m_tfm))
                return hresult.e_Fail;
            if (!stream.GetDouble(out this.m_Width))
                return hresult.e_Fail;
            if (!stream.GetDouble(out this.m_TopHight))
                return hresult.e_Fail;
            if (!stream.GetDouble(out this.m_BottomHight))
                return hresult.e_Fail;
            if (!stream.GetDouble(out this.m_DepthPlus))
                return hresult.e_Fail;
            if (!stream.GetDouble(out this.m_DepthMinus))
                return hresult.e_Fail;
            if (this.m_LinkPrmStart.read(stream) == hresult.e_Fail)
                return hresult.e_Fail; // m_LinkPrm
            if (this.m_LinkPrmEnd.read(stream) == hresult.e_Fail)
                return hresult.e_Fail; // m_LinkPrm
            if (!stream.GetVector(ref this.m_dirProjection))
                return hresult.e_Fail;
            m_typeDirProjection = DirProjectionType.ForwardsDir;
            int getDirProjType = 0;
            if (!stream.GetInt(out getDirProjType)) {
                return hresult.e_Fail;
            }
            m_typeDirProjection = (DirProjectionType)getDirProjType;
            if (!stream.GetId(ref this.m_srcViewID))
                return hresult.e_Fail;
            if (!stream.GetId(ref this.m_srcViewID_guid))
                return hresult.e_Fail;
            if (!stream.GetString(out this.m__strID))
                return hresult.e_Fail;

            // #10562
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Open) {
                if (!ID.IsNull) {
                    this.m__strID = ID + "";
                }
            }
            #region versionBlockEnd 
            if (version >= 1)  if (!stream.GetEnumerable(out m_presentType)) return hresult.e_Fail;
            if (version >= 2)  if (!stream.GetString(out m_viewCubeName)) return hresult.e_Fail;
            m_viewCubeType = eViewCubeType.Section;
            if (version >= 3)  if (!stream.GetEnumerable(out m_viewCubeType)) return hresult.e_Fail;
            #endregion
            // завершаем чтение данных объекта
            if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;

            return hresult.s_Ok;
        }
        #endregion

        #region IMcDynamicProperties Members
        /// <summary>
        /// Properties appear in the order of these calls. Names whose lookup returns null, such as
        /// viewName without a host view, are left out, and an inconsistent project gives an empty
        /// list.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive) {
            exclusive = true; //take away all rest properties
            var results = new List<McDynamicProperty>();
            if (!IsProjectOk) return results;

            McDynamicProperty prop;
            if ((prop = _GetProperty("secName")) != null) results.Add(prop);

            if ((prop = _GetProperty("secWidth")) != null) results.Add(prop);

            if ((prop = _GetProperty("secHight")) != null) results.Add(prop);
            if ((prop = _GetProperty("secH_Top")) != null) results.Add(prop);
            if ((prop = _GetProperty("secH_Btm")) != null) results.Add(prop);
            if ((prop = _GetProperty("secDepthP")) != null) results.Add(prop);
            if ((prop = _GetProperty("AssocLinkAtStart")) != null) results.Add(prop);
            if ((prop = _GetProperty("AssocLinkAtEnd")) != null) results.Add(prop);
            if ((prop = _GetProperty("viewName")) != null) results.Add(prop);

            if ((prop = _GetProperty("objInsPresentType")) != null) results.Add(prop);
            if ((prop = _GetProperty("cubeType")) != null) results.Add(prop);
            return results;
        }

        public McDynamicProperty GetProperty(string name) {
            if (!IsProjectOk) return null;
            return _GetProperty(name);
        }

        /// <summary>
        /// Builds one panel entry per name. Width and height are derived values; the top and bottom
        /// heights, depth, name, link flags, presentation and cube type are the entries
        /// SetPropertyValue accepts. The two list properties offer both enum values through the
        /// converters, so their text always parses back. Unknown names give null.
        /// </summary>
        private McDynamicProperty _GetProperty(string name) {
            //Заполнение поля
            #region switch (name)
            string strSecCatName = Resources.Strings.Km3dViewCube;
            switch (name) {
                case "secWidth":
                    KmProp widthProp = new KmProp(this, name, Resources.Strings.Width, this.Width); // ширина
                    widthProp.SetCategory(Resources.Strings.Geometry);
                    widthProp.SetReadOnly(1);
                    return widthProp;

                case "secHight":
                    KmProp hightProp = new KmProp(this, name, Resources.Strings.SchematicProfile_Height, this.Hight); // высота
                    hightProp.SetCategory(Resources.Strings.Geometry);
                    hightProp.SetReadOnly(1);
                    return hightProp;

                case "secH_Top":
                    KmProp hTopProp = new KmProp(this, name, Resources.Strings.UpperHeight, this.m_TopHight); // высота
                    hTopProp.SetCategory(Resources.Strings.Geometry);
                    hTopProp.SetReadOnly(-1);
                    return hTopProp;

                case "secH_Btm":
                    KmProp hBtmProp = new KmProp(this, name, Resources.Strings.LowerHeight, this.m_BottomHight); // высота
                    hBtmProp.SetCategory(Resources.Strings.Geometry);
                    hBtmProp.SetReadOnly(-1);
                    return hBtmProp;

                case "secDepthP":
                    KmProp hDepthProp = new KmProp(this, name, Resources.Strings.ViewCubeDepth, this.m_DepthPlus); // глубина
                    hDepthProp.SetCategory(Resources.Strings.Geometry);
                    hDepthProp.SetReadOnly(-1);
                    return hDepthProp;

                case "secName":
                    KmProp secName = new KmProp(this, name, Resources.Strings.StrName, this.m_viewCubeName);// имя объекта
                    secName.SetCategory(strSecCatName);
                    secName.SetReadOnly(-1);
                    return secName;

                case "viewName":
                    KmViewInstance viewInst = this.HostViewInst;
                    if (viewInst == null || viewInst.KmV == null)
                        return null;
                    KmProp viewName = new KmProp(this, name, Resources.Strings.AsmSrcViewName, viewInst.KmV.Name);
                    viewName.SetCategory(strSecCatName);
                    viewName.SetReadOnly(1);
                    return viewName;

                case "AssocLinkAtStart":
                    KmProp linkAtStart = new KmProp(this, name, Resources.Strings.AssocLinkAtStart, this.HasAssocAtStart);
                    linkAtStart.SetCategory(Resources.Strings.Geometry);
                    linkAtStart.SetReadOnly(-1);
                    linkAtStart.SetExAttributes(ExAttributesProperties.EditableOnSelection);
                    return linkAtStart;

                case "AssocLinkAtEnd":
                    KmProp linkAtEnd = new KmProp(this, name, Resources.Strings.AssocLinkAtEnd, this.HasAssocAtEnd);
                    linkAtEnd.SetCategory(Resources.Strings.Geometry);
                    linkAtEnd.SetReadOnly(-1);
                    linkAtEnd.SetExAttributes(ExAttributesProperties.EditableOnSelection);
                    return linkAtEnd;

                case "objInsPresentType":
                    string prType = ConvertViewCubePresentTypeToString(m_presentType);
                    KmProp objInsPresentType = new KmProp(this, name, Resources.Strings.Rf_Presentation, prType);
                    objInsPresentType.SetCategory(strSecCatName);
                    objInsPresentType.SetReadOnly(-1);
                    var valsInsType = new List<string>();
                    valsInsType.Add(ConvertViewCubePresentTypeToString(ViewCubePresentType.Exact));
                    valsInsType.Add(ConvertViewCubePresentTypeToString(ViewCubePresentType.Section));
                    objInsPresentType.SetValues(valsInsType);
                    return objInsPresentType;
                case "cubeType":
                    string cubeType = ConvertViewCubeTypeToString(m_viewCubeType);
                    KmProp cubeProp = new KmProp(this, name, Resources.Strings.ViewCubeType, cubeType);// тип этого кубика
                    cubeProp.SetCategory(strSecCatName);
                    cubeProp.SetReadOnly(-1);
                    var valsCubeTypes = new List<string>();
                    valsCubeTypes.Add(ConvertViewCubeTypeToString(eViewCubeType.Section));
                    valsCubeTypes.Add(ConvertViewCubeTypeToString(eViewCubeType.Joint));
                    cubeProp.SetValues(valsCubeTypes);
                    return cubeProp;

                default:
                    return null;
            }
            #endregion
        }

        /// <summary>
        /// Applies a panel edit. Numeric fields go through the property setters so their clamps
        /// hold, and extStoredVal receives the value actually stored. For example, a top height of
        /// 0 entered while the bottom is 0.5 comes back as 1. The numeric cases return true either
        /// way, while the name, link, presentation and cube-type cases return false for an
        /// unchanged value. A name edit rejects empty text and skips SetCubeName's position check,
        /// and switching a link flag on starts the SetAssocLink pick.
        /// </summary>
        public bool SetPropertyValue(string sysPropName_arg, object propValue, ref object extStoredVal) {
            if (!IsProjectOk) return false;
            if (sysPropName_arg == null)
                return false;
            switch (sysPropName_arg) {
                case "secDepthP":
                    var dStorDepthP = Convert.ToDouble(propValue);
                    this.DepthPlus = dStorDepthP;
                    extStoredVal = this.DepthPlus;
                    return true;
                case "secH_Top":
                    var dStorH_Top = Convert.ToDouble(propValue);
                    this.TopHigth = dStorH_Top;
                    extStoredVal = this.TopHigth;
                    return true;
                case "secH_Btm":
                    var dStorH_Btm = Convert.ToDouble(propValue);
                    this.BottomHigth = dStorH_Btm;
                    extStoredVal = this.BottomHigth;
                    return true;
                case "secDepthM":
                    var dStorDepthM = Convert.ToDouble(propValue);
                    this.DepthMinus = dStorDepthM;
                    extStoredVal = this.DepthMinus;
                    return true;

                case "secName":
                    string strStorName = (string)propValue;
                    if (string.IsNullOrEmpty(strStorName) || strStorName == this.m_viewCubeName)
                        return false;
                    TryModify();
                    m_viewCubeName = strStorName;
                    extStoredVal = propValue;
                    return true;

                case "AssocLinkAtStart":
                    var bStorAssocAtStart = (bool)propValue;
                    if (this.HasAssocAtStart == bStorAssocAtStart)
                        return false;
                    if (!bStorAssocAtStart)
                    {
                        TryModify();
                        this.RemoveAssocLinks(true, false);
                    }
                    if (bStorAssocAtStart)
                        this.SetAssocLink(true, false);
                    extStoredVal = propValue;
                    return true;

                case "AssocLinkAtEnd":
                    var bStorAssocAtEnd = (bool)propValue;
                    if (this.HasAssocAtEnd == bStorAssocAtEnd)
                        return false;
                    if (!bStorAssocAtEnd)
                        this.RemoveAssocLinks(false, true);
                    if (bStorAssocAtEnd) 
                        this.SetAssocLink(false, true);
                    extStoredVal = propValue;
                    return true;

                case "objInsPresentType":
                    var newPresentType = this.ConvertStringToViewCubePresentType((string)propValue);
                    if (this.m_presentType == newPresentType)
                        return false;
                    TryModify();
                    this.m_presentType = newPresentType;
                    extStoredVal = propValue;
                    return true;
                case "cubeType":
                    var oCubeType = this.ConvertStringToViewCubeType((string)propValue);
                    if (this.m_viewCubeType == oCubeType)
                        return false;
                    TryModify();
                    this.m_viewCubeType = oCubeType;
                    extStoredVal = propValue;
                    return true;

                default:
                    return false;
            }
        }
        #endregion

        /// <summary>
        /// determine scale in document for rendering.
        /// 
        /// we need intelligent algorithm which can sets scale by document parameters 
        /// and scale of size of cube size.
        /// For a while it is hard to determine where paper so it use some fixed value and make scale bigger.
        /// </summary>
        /// <param name="docId"></param>
        public void CalculateScaleInDoc(McObjectId docId, out double dScale, out string strScaleName) {
            // Picks a drawing scale for showing the cube's front, width by height, on a sheet.
            // Model documents, empty documents and invalid bounds keep 1:1. The raw scale makes
            // the cube's tighter dimension fill a third of the sheet, and then the smallest style
            // scale strictly above it is taken, or 1 if there is none. For a 420 × 297 sheet and a
            // 6000 × 3000 cube, the ratios are 0.07 and 0.099, so the width is tighter and the raw
            // scale is 6000 / 140 ≈ 42.9; if the style offers 25, 50 and 100, the choice is 50.
            dScale = 1;
            strScaleName = McObjectManager.CurrentStyle.MeasureScaleToName(dScale);
            McDocument doc = McDocument.GetDocument(docId);
            if (doc == null || doc.IsModel)
                return;

            Point3d ul = Point3d.Origin - Vector3d.YAxis * BottomHigth;
            Point3d rl = Point3d.Origin + Vector3d.XAxis * Width + Vector3d.YAxis * TopHigth;
            BoundBlock bound = Polyline3d.CreateRectangle(ul, rl).OrthoBoundBlock();

            BoundBlock curBound = doc.SpaceBounds;
            if (!curBound.IsValid) // если рабочее поле пустое, то оставляем по умолчанию: масштаб 1:1.
                return;
            if (!bound.IsValid)
                return;
            var curWidth = curBound.SizeByX; var curHeight = curBound.SizeByY;
            var width = bound.SizeByX; var height = bound.SizeByY;
            // patch for papers
            var attemptScale1 = curWidth / (width);
            var attemptScale2 = curHeight / (height);

            if (attemptScale1 < attemptScale2) {
                dScale = width / (curWidth / 3); // думаем, что оставляем отступы от бордюра на 3 опытн.евро
            }
            else {
                dScale = height / (curHeight / 3); // думаем, что оставляем отступы от бордюра на 3 опытн.евро
            }
            var measureScales = McObjectManager.CurrentStyle.GetMeasureScales();
            double dMinDistance = double.MaxValue;
            double dResDist = 0;
            for (int i = 0; i < measureScales.Count; i++) {
                double namedScale = McObjectManager.CurrentStyle.NameToMeasureScale(measureScales[i]);
                double curDist = (namedScale - dScale); // допустимо увеличение масштаба, то есть уменьшение чертежа
                if (curDist > 0 && curDist < dMinDistance) {
                    dResDist = namedScale;
                    dMinDistance = curDist;
                }
            }

            if (dResDist != 0)
                dScale = dResDist;
            else dScale = 1;

            strScaleName = McObjectManager.CurrentStyle.MeasureScaleToName(dScale);
        }

        /// <summary>
        /// Uses the current selection, or prompts for a cube when nothing is selected. It returns
        /// null unless exactly one object ends up chosen. That object is then fetched as a cube,
        /// and cmd_cmChangeFrontLocation treats null as nothing to do.
        /// </summary>
        public static Km3dViewCube GetSelKm3dViewCube() {
            var selSet = McObjectManager.SelectionSet.CurrentSelection;
            if (selSet == null || selSet.Count == 0) {
                McObjectId homeId = McObjectManager.SelectObject(Resources.Strings.SelectVewCube, TypeID);
                if (!homeId.IsNull) {
                    if (selSet == null)
                        selSet = new List<McObjectId>();
                    selSet.Add(homeId);
                }
            }
            if (selSet == null || selSet.Count != 1)
                return null;
            return selSet.First().GetObjectOfType<Km3dViewCube>();
        }
    }
}
