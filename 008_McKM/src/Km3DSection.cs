/*
 * Defines a custom drawing entity that models a 3D section box. The box is a cut line running from
 * a start point to an end point along its local X axis. It extends up and down along local Y by
 * the top and bottom heights, and to both sides along local Z by the plus and minus depths. All
 * geometry is kept in local coordinates and placed in the drawing through the matrix m_tfm, which
 * TransformEndPnt rebuilds and OnTransform accumulates. Grips and placement move the start by
 * displacing the whole entity and refit the end through TransformEndPnt; links to other entities
 * repeat those steps from OnPersistentReactor when the linked entities change. The entity also
 * tracks a host view instance, writes its state to a versioned stream, and exposes its sizes,
 * links, name and presentation as dynamic properties.
 */
using System.Collections.Generic;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using McKM.Resources;
using Pelvira.Constants;
using System;
using Pelvira.AplicationServices;
using Pelvira.Runtime;

namespace McKM
{
    /// <summary>
    /// Registers the class as a custom entity under a fixed GUID, which is what identifies stored
    /// objects of this type to the host.
    /// </summary>
    [CustomEntity("{3310A23F-3487-4774-AC8D-2F74609F0FF2}", "Km3DSection", "Km3DSection")]
    public class Km3DSection : McCustomBase, IMcStreamSerializable, IMcDynamicProperties
    {
        /// <summary>
        /// Heights above and below the cut line along local Y. The grip handlers floor them at 1.
        /// The setters raise a value of zero or less to 1 only when the opposite height is already
        /// below 1.
        /// </summary>
        private double m_TopHight;
        private double m_BottomHight;
        /// <summary>
        /// Depths on the two sides of the cut line along local Z. Which face each depth lands on
        /// follows m_typeDirProjection, because GetCenterGeomPoints flips the Z axis for
        /// BackwardDir.
        /// </summary>
        private double m_DepthPlus;
        private double m_DepthMinus;
        /// <summary>
        /// Cached width. GetSectionGeoms and GetCenterGeomPoints refresh it from the start and end
        /// points, and it is written and read with the stream. The Width property measures afresh
        /// instead of reading it.
        /// </summary>
        private double m_Width;
        /// <summary>
        /// Links of the start and end to points on other entities. A purged parameter counts as no
        /// link. When a link is set, a reactor is registered so OnPersistentReactor hears of
        /// changes to the linked entity.
        /// </summary>
        private McGeomParam m_LinkPrmStart;
        private McGeomParam m_LinkPrmEnd;
        /// <summary>
        /// Object id kept as text. OnEventEx parses it when the entity is transferred, to find the
        /// section it names and take over that section's host view.
        /// </summary>
        private string m__strID;
        public DirProjectionType m_typeDirProjection;
        /// <summary>
        /// Local-to-world matrix returned by GetECS. Every local point and axis goes through it
        /// before it reaches the grips or world-space calculations.
        /// </summary>
        protected Matrix3d m_tfm;
        public Plane3d ViewPlane;
        /// <summary>
        /// Besides this initializer only read assigns the start, so it sits at the local origin.
        /// TransformEndPnt puts the frame origin at the start and the end at (width, 0, 0) on local
        /// X.
        /// </summary>
        private Point3d m_StartPoint = Point3d.Origin;
        private Point3d m_EndPoint = Point3d.Origin;
        public string m_secName = "Разрез";
        public Vector3d m_dirProjection = Vector3d.ZAxis;
        /// <summary>
        /// Id of the host view instance, which HostViewInst fills lazily from the project tree
        /// while it is null. m_srcViewID_guid holds the id read back from the Guid-typed stream
        /// entry. That entry is written back in preference to m_srcViewID until OnEventEx clears
        /// it.
        /// </summary>
        private McObjectId m_srcViewID = McObjectId.Null;
        private McObjectId m_srcViewID_guid = McObjectId.Null;
        /// <summary>
        /// Exact draws the full box and shows the height and depth grips, while Section draws only
        /// the plane and the direction button. Version 1.0 streams carry no value for this field,
        /// so this initializer stands for them.
        /// </summary>
        private SectionPresentType m_presentType = SectionPresentType.Exact;

        public Km3DSection()
        {
            onCreate(default(CreateObjectFlags));
        }

        public Km3DSection(CreateObjectFlags flags)
        {
            onCreate(flags);
        }

        /// <summary>
        /// Sets the defaults shared by both constructors: no links, an identity frame, 500 above
        /// and below, 1000 on each depth side, zero cached width and forward projection. The end
        /// point stays at the origin until placement or SetWidth moves it.
        /// </summary>
        private void onCreate(CreateObjectFlags flags)
        {
            m_LinkPrmStart = new McGeomParam();
            m_LinkPrmEnd = new McGeomParam();
            m_LinkPrmStart.Purge();
            m_LinkPrmEnd.Purge();
            m_tfm = Matrix3d.Identity;
            m_TopHight = 500d;
            m_BottomHight = 500d;
            m_DepthPlus = 1000d;
            m_DepthMinus = 1000d;
            m_Width = 0d;
            m_dirProjection = Vector3d.ZAxis;
            m_typeDirProjection = DirProjectionType.ForwardsDir;
        }

        /// <summary>
        /// Maps a grip id from GetGripPoints to its kind, and the ids differ from the enum values.
        /// Ids 2 and 3 (start and end) give gripWidth and id 4 gives gripDepth. Id 5, the direction
        /// button, falls to gripUnknow, so MoveGrip ignores it.
        /// </summary>
        private SectionGripType GetGripTypeByID(int gripID)
        {
            SectionGripType gripType = SectionGripType.gripUnknow;
            if (gripID == 0)
                gripType = SectionGripType.gripHightLeft;
            if (gripID == 1)
                gripType = SectionGripType.gripHightRight;
            if (gripID == 2 || gripID == 3)
                gripType = SectionGripType.gripWidth;
            if (gripID == 4)
                gripType = SectionGripType.gripDepth;
            return gripType;
        }

        /// <summary>
        /// Returns the projection direction in world space: local -Z for ForwardsDir and local +Z
        /// for BackwardDir, carried through the frame matrix. The direction button is drawn 150
        /// units along this vector from the center.
        /// </summary>
        public Vector3d GetDirProj()
        {
            Vector3d dir = Vector3d.Identity;
            if (m_typeDirProjection == DirProjectionType.ForwardsDir)
                dir = -Vector3d.ZAxis;
            else if (m_typeDirProjection == DirProjectionType.BackwardDir)
                dir = Vector3d.ZAxis;
            Matrix3d tfm;
            GetECS(out tfm);
            return dir.TransformBy(tfm);
        }

        /// <summary>
        /// Only the exact presentation string maps to Exact; any other text gives Section.
        /// </summary>
        public SectionPresentType ConvertStringToSecPresentType(string strPresentType)
        {
            SectionPresentType presentType = SectionPresentType.Section;
            if (strPresentType == Strings.ObjPresentType_Exact)
                presentType = SectionPresentType.Exact;
            return presentType;
        }

        /// <summary>
        /// Inverse of ConvertStringToSecPresentType. The two strings it returns are the choices the
        /// presentation property offers.
        /// </summary>
        public string ConvertSecPresentTypeToString(SectionPresentType presentType)
        {
            string str = Strings.Section;
            if (presentType == SectionPresentType.Exact)
                str = Strings.ObjPresentType_Exact;
            return str;
        }

        /// <summary>
        /// Returns local Y, the height axis, in world space. For a frame built by TransformEndPnt
        /// this is the UCS Z axis in force at that time.
        /// </summary>
        public Vector3d GetSectionNormal()
        {
            Vector3d normal = Vector3d.YAxis;
            Matrix3d tfm;
            GetECS(out tfm);
            normal = normal.TransformBy(tfm);
            return normal;
        }

        /// <summary>
        /// Returns true whether or not anything changed. On a change it opens the entity with flag
        /// 2 before writing, then calls DbEntity.Update.
        /// </summary>
        public bool SetDirProjectionType(DirProjectionType newType)
        {
            if (newType == m_typeDirProjection)
                return true;
            this.TryModify(2u);
            m_typeDirProjection = newType;
            DbEntity.Update();
            return true;
        }

        /// <summary>
        /// Toggles between the two directions, so repeated presses of the direction button
        /// alternate Forwards, Backward, Forwards. Any other input gives ForwardsDir.
        /// </summary>
        public DirProjectionType GetNextDirProjection(DirProjectionType oldType)
        {
            DirProjectionType nextType = DirProjectionType.ForwardsDir;
            if (oldType == DirProjectionType.ForwardsDir)
                nextType = DirProjectionType.BackwardDir;
            else if (oldType == DirProjectionType.BackwardDir)
                nextType = DirProjectionType.ForwardsDir;
            return nextType;
        }

        public string SecName
        {
            get { return m_secName; }
        }

        /// <summary>
        /// Group of the host view instance, or null when no host view is found.
        /// </summary>
        public KmGroup HostGroup
        {
            get
            {
                KmViewInstance viewInst = HostViewInst;
                if (viewInst != null)
                    return viewInst.HostKmGroup;
                return null;
            }
        }

        /// <summary>
        /// Resolves the host view. While no id is cached and the entity has an id, it walks the
        /// project tree: the entity's node, its parent insertion node, and that parent's first
        /// InclKmIns group. It continues to the group's parent project node and that node's first
        /// object node, whose database id is cached. Any exception in the walk is swallowed and
        /// leaves the cached id null.
        /// </summary>
        public KmViewInstance HostViewInst
        {
            get
            {
                if (m_srcViewID.IsNull && !ID.IsNull)
                {
                    try
                    {
                        McObjNode node = DbEntity.ProjectNode;
                        if (node != null)
                        {
                            McInsertionNode parent = node.Parent;
                            if (parent != null)
                            {
                                List<McNodeGroup> groups = parent.GroupedBy("InclKmIns");
                                if (groups != null && groups.Count > 0)
                                {
                                    McPrjNode prjNode = groups[0].Parent;
                                    if (prjNode != null)
                                    {
                                        McObjNode viewNode = prjNode.GetFirstObjectNode(0);
                                        if (viewNode != null)
                                            m_srcViewID = viewNode.GetDBObjectID(false);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                McObjectId viewId = m_srcViewID;
                return viewId.GetObjectOfType<KmViewInstance>();
            }
        }

        /// <summary>
        /// Rules shared by the four size setters. A value equal within KmUtil tolerance is ignored.
        /// A value of zero or less becomes 1 only when the opposite size is below 1, so these
        /// setters never leave both sides at or below zero. After writing, flag 256 is added when
        /// the entity is in the database. Example: with bottom 0.5, setting top to -3 stores 1;
        /// with bottom 500, it stores -3.
        /// </summary>
        public double TopHigth
        {
            get { return m_TopHight; }
            set
            {
                if (KmUtil.Equ(m_TopHight, value))
                    return;
                if (Util.FLE(value, 0d, KmUtil.dTol) && Util.FLT(m_BottomHight, 1d))
                    value = 1d;
                this.TryModify();
                m_TopHight = value;
                if (!ID.IsNull)
                    DbEntity.AddChangesFlags(256u);
            }
        }

        /// <summary>
        /// Mirrors TopHigth with top and bottom swapped.
        /// </summary>
        public double BottomHigth
        {
            get { return m_BottomHight; }
            set
            {
                if (KmUtil.Equ(m_BottomHight, value))
                    return;
                if (Util.FLE(value, 0d, KmUtil.dTol) && Util.FLT(m_TopHight, 1d))
                    value = 1d;
                this.TryModify();
                m_BottomHight = value;
                if (!ID.IsNull)
                    DbEntity.AddChangesFlags(256u);
            }
        }

        /// <summary>
        /// Same rules as the height setters, paired with DepthMinus.
        /// </summary>
        public double DepthPlus
        {
            get { return m_DepthPlus; }
            set
            {
                if (KmUtil.Equ(m_DepthPlus, value))
                    return;
                if (Util.FLE(value, 0d, KmUtil.dTol) && Util.FLT(m_DepthMinus, 1d))
                    value = 1d;
                this.TryModify();
                m_DepthPlus = value;
                if (!ID.IsNull)
                    DbEntity.AddChangesFlags(256u);
            }
        }

        /// <summary>
        /// Same rules as the height setters, paired with DepthPlus.
        /// </summary>
        public double DepthMinus
        {
            get { return m_DepthMinus; }
            set
            {
                if (KmUtil.Equ(m_DepthMinus, value))
                    return;
                if (Util.FLE(value, 0d, KmUtil.dTol) && Util.FLT(m_DepthPlus, 1d))
                    value = 1d;
                this.TryModify();
                m_DepthMinus = value;
                if (!ID.IsNull)
                    DbEntity.AddChangesFlags(256u);
            }
        }

        /// <summary>
        /// Midpoint of the cut line in local coordinates; callers transform it by the frame matrix
        /// when they need world space. Example: start (0,0,0) and end (800,0,0) give (400,0,0).
        /// </summary>
        public Point3d Center
        {
            get
            {
                Vector3d span = m_EndPoint - m_StartPoint;
                return m_StartPoint + span / 2d;
            }
        }

        /// <summary>
        /// Measured from the points on every call, unlike the cached m_Width.
        /// </summary>
        public double Width
        {
            get { return m_StartPoint.DistanceTo(m_EndPoint); }
        }

        /// <summary>
        /// Total height, top plus bottom; the defaults of 500 and 500 give 1000.
        /// </summary>
        public double Hight
        {
            get { return m_TopHight + m_BottomHight; }
        }

        public bool HasAssocAtStart
        {
            get { return !m_LinkPrmStart.IsNull; }
        }

        public bool HasAssocAtEnd
        {
            get { return !m_LinkPrmEnd.IsNull; }
        }

        /// <summary>
        /// True when the entity has no id or no project node. False only when a project node exists
        /// but KmProject finds no project for it. While it is false, transforms, property lists and
        /// property edits are refused.
        /// </summary>
        public bool IsProjectOk
        {
            get
            {
                if (ID.IsNull)
                    return true;
                McObjNode node = DbEntity.ProjectNode;
                if (node != null)
                {
                    KmProject project = KmProject.ProjectFromNode(node);
                    if (project == null)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Offers a single context menu item tied to the st2DProjection command id.
        /// </summary>
        public override List<ContextMenuItem> GetContextMenu()
        {
            return new List<ContextMenuItem>() { new ContextMenuItem("Создать проекцию", "st2DProjection", 0, true, false, -1) };
        }

        /// <summary>
        /// Reacts to changes in entities this section listens to. A change with flag 256 on the
        /// host view reopens this section with the same flag. When a linked entity changes with
        /// flag 2 or 4, a start link moves the whole entity onto the new point and then refits a
        /// linked end; an end link alone only refits the end. Links to an erased entity are dropped
        /// last, but the early returns on a missing document skip that step.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool Erased)
        {
            if (ent.ID == m_srcViewID && (ent.ChangesMask & 256u) != 0u)
                this.TryModify(256u);

            Point3d startPt = Point3d.Origin;
            Point3d endPt = Point3d.Origin;
            if ((ent.ChangesMask & 2u) != 0u || (ent.ChangesMask & 4u) != 0u)
            {
                if (m_LinkPrmStart.ID == ent.ID)
                {
                    if (m_LinkPrmStart.CalculatePoint(ref startPt))
                    {
                        // The start is moved by a displacement rather than rewritten, so the axes
                        // and width are kept and only the position shifts. The shift is the link
                        // point minus the world start.
                        Matrix3d tfm;
                        GetECS(out tfm);
                        Point3d curStart = m_StartPoint.TransformBy(tfm);
                        Vector3d shift = startPt - curStart;
                        DbEntity.Transform(Matrix3d.Displacement(shift));
                        // The end is refitted after the move because the displacement also carried
                        // it away from its own link point.
                        if (HasAssocAtEnd && m_LinkPrmEnd.CalculatePoint(ref endPt))
                        {
                            if (DbEntity.Document == null)
                                return;
                            TransformEndPnt(endPt, DbEntity.Document.UCS);
                        }
                    }
                }
                else if (m_LinkPrmEnd.ID == ent.ID && m_LinkPrmEnd.CalculatePoint(ref endPt))
                {
                    if (DbEntity.Document == null)
                        return;
                    TransformEndPnt(endPt, DbEntity.Document.UCS);
                }
            }
            if (Erased)
                RemoveAssocLinks(m_LinkPrmStart.ID == ent.ID, m_LinkPrmEnd.ID == ent.ID);
        }

        /// <summary>
        /// Builds the grips in world space. The start (id 2) and end (id 3) grips always appear. In
        /// Exact mode, four height arrows sit above and below pts[4] and pts[2], and two depth
        /// arrows sit on local Z through the center. A button (id 5) toggles the direction.
        /// GetGripTypeByID turns these ids into behaviour, so they must stay in step with MoveGrip.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            Matrix3d tfm;
            GetECS(out tfm);
            Vector3d topOffset = Vector3d.YAxis.TransformBy(tfm) * m_TopHight;
            Vector3d btmOffset = Vector3d.YAxis.TransformBy(tfm) * -m_BottomHight;
            Point3d[] pts = GetCenterGeomPoints();
            Point3d leftTop = pts[4].TransformBy(tfm) + topOffset;
            Point3d leftBtm = pts[4].TransformBy(tfm) + btmOffset;
            Vector3d hightNormal = -Vector3d.ZAxis.TransformBy(tfm);
            Vector3d hightDir = Vector3d.XAxis.TransformBy(tfm);
            Point3d startPt = m_StartPoint.TransformBy(tfm);
            Point3d endPt = m_EndPoint.TransformBy(tfm);
            Point3d center = Center.TransformBy(tfm);
            Vector3d xDir = Vector3d.XAxis.TransformBy(tfm);
            Vector3d yDir = Vector3d.YAxis.TransformBy(tfm);

            McSmartGrip<Km3DSection> grip = new McSmartGrip<Km3DSection>(2, startPt, MoveStartEndGrip);
            info.AppendGrip(grip);
            grip = new McSmartGrip<Km3DSection>(3, endPt, MoveStartEndGrip);
            info.AppendGrip(grip);

            if (m_presentType == SectionPresentType.Exact)
            {
                grip = new McSmartGrip<Km3DSection>(0, leftTop, MoveGrip);
                grip.Appearance = McBaseGrip.GripAppearance.Arrow;
                grip.Direction = hightDir;
                grip.Normal = hightNormal;
                info.AppendGrip(grip);

                grip = new McSmartGrip<Km3DSection>(0, leftBtm, MoveGrip);
                grip.Appearance = McBaseGrip.GripAppearance.Arrow;
                grip.Direction = -hightDir;
                grip.Normal = hightNormal;
                info.AppendGrip(grip);

                Point3d rightTop = pts[2].TransformBy(tfm) + topOffset;
                grip = new McSmartGrip<Km3DSection>(1, rightTop, MoveGrip);
                grip.Appearance = McBaseGrip.GripAppearance.Arrow;
                grip.Direction = hightDir;
                grip.Normal = hightNormal;
                info.AppendGrip(grip);

                Point3d rightBtm = pts[2].TransformBy(tfm) + btmOffset;
                grip = new McSmartGrip<Km3DSection>(1, rightBtm, MoveGrip);
                grip.Appearance = McBaseGrip.GripAppearance.Arrow;
                grip.Direction = -hightDir;
                grip.Normal = hightNormal;
                info.AppendGrip(grip);

                // For ForwardsDir the minus grip lies at +Z·DepthMinus from the center and the
                // plus grip at -Z·DepthPlus. BackwardDir negates the axis, and the swap below
                // keeps the first grip on local +Z. Example (forward, minus 1000, plus 600, center
                // (400,0,0)): minus grip at (400,0,1000), plus grip at (400,0,-600).
                Vector3d depthDir = Vector3d.ZAxis.TransformBy(tfm);
                if (m_typeDirProjection == DirProjectionType.BackwardDir)
                    depthDir = depthDir.Negate();
                Point3d minusPt = center + depthDir * m_DepthMinus;
                Point3d plusPt = center + depthDir * -m_DepthPlus;
                Point3d firstDepthPt = minusPt;
                Point3d secondDepthPt = plusPt;
                if (m_typeDirProjection == DirProjectionType.BackwardDir)
                {
                    firstDepthPt = plusPt;
                    secondDepthPt = minusPt;
                }

                grip = new McSmartGrip<Km3DSection>(4, firstDepthPt, MoveGrip);
                grip.Appearance = McBaseGrip.GripAppearance.Arrow;
                grip.Direction = -xDir;
                grip.Normal = yDir;
                info.AppendGrip(grip);

                grip = new McSmartGrip<Km3DSection>(4, secondDepthPt, MoveGrip);
                grip.Appearance = McBaseGrip.GripAppearance.Arrow;
                grip.Direction = xDir;
                grip.Normal = yDir;
                info.AppendGrip(grip);
            }

            Vector3d projDir = GetDirProj();
            Point3d dirGripPt = center + projDir * 150d;
            grip = new McSmartGrip<Km3DSection>(5, dirGripPt, MoveGrip);
            grip.Appearance = McBaseGrip.GripAppearance.Arrow;
            // The button arrow points along local -X for ForwardsDir and +X for BackwardDir, so it
            // flips with the direction.
            if (m_typeDirProjection == DirProjectionType.ForwardsDir)
                xDir = xDir.Negate();
            grip.Direction = xDir;
            grip.Normal = yDir;
            grip.Type = McBaseGrip.GripType.Button;
            // Pressing the button moves nothing; this callback switches the section to the other
            // projection direction.
            grip.OnCommand = (section, commandId, baseGrip) =>
            {
                DirProjectionType nextType = GetNextDirProjection(section.m_typeDirProjection);
                section.SetDirProjectionType(nextType);
            };
            info.AppendGrip(grip);
            return true;
        }

        /// <summary>
        /// Handles height and depth grips in local coordinates. The grip's world offset and
        /// position go back through the inverse frame, and the dragged point is projected onto the
        /// line from the grip's base point through the grip. Only movement along that line counts,
        /// and zero movement returns early. Each result is floored at 1 before the property setter
        /// applies its own rules.
        /// </summary>
        private void MoveGrip(Km3DSection obj, McBaseGrip grip, Vector3d offset)
        {
            Matrix3d tfm;
            obj.GetECS(out tfm);
            Matrix3d invTfm = tfm.Inverse();
            Point3d[] pts = obj.GetCenterGeomPoints();
            SectionGripType gripType = GetGripTypeByID(grip.Id);

            if (gripType == SectionGripType.gripHightLeft || gripType == SectionGripType.gripHightRight)
            {
                // gripDir is local +Y for top grips and -Y for bottom grips, so its sign picks the
                // face. Example: top 500 dragged up 200 gives delta.Y 200 and top 700. Bottom 500
                // dragged down 200 gives delta.Y -200 and bottom 500 - (-200) = 700.
                Vector3d localOffset = offset.TransformBy(invTfm);
                Point3d basePt = pts[4];
                if (grip.Id == 1)
                    basePt = pts[2];
                Point3d gripPt = grip.Position.TransformBy(invTfm);
                Vector3d gripDir = gripPt - basePt;
                Point3d newPt = gripPt + localOffset;
                Line3d line = new Line3d(basePt, gripDir);
                Point3d projPt = line.ClosestPointTo(newPt);
                Vector3d delta = projPt - gripPt;
                if (delta.IsZeroLength(KmUtil.Tol))
                    return;
                if (gripDir.Y > 0d)
                {
                    double top = obj.m_TopHight + delta.Y;
                    if (Util.FLT(top, 1d, KmUtil.dTol))
                        top = 1d;
                    obj.TopHigth = top;
                    return;
                }
                double btm = obj.m_BottomHight - delta.Y;
                if (Util.FLT(btm, 1d, KmUtil.dTol))
                    btm = 1d;
                obj.BottomHigth = btm;
                return;
            }

            // The depth side is read from the sign of the grip's local Z together with the
            // direction. The forward plus grip lies at -Z, so a negative delta.Z grows DepthPlus;
            // the backward plus grip lies at +Z, so a positive delta.Z grows it. Every other case
            // is the minus grip, whose delta is negated for BackwardDir so outward movement adds.
            // Example: forward, DepthPlus 1000, dragged -250 in Z gives 1250.
            if (gripType == SectionGripType.gripDepth)
            {
                Vector3d localOffset = offset.TransformBy(invTfm);
                Point3d center = obj.Center;
                Point3d gripPt = grip.Position.TransformBy(invTfm);
                Vector3d gripDir = gripPt - center;
                Point3d newPt = gripPt + localOffset;
                Line3d line = new Line3d(center, gripDir);
                Point3d projPt = line.ClosestPointTo(newPt);
                Vector3d delta = projPt - gripPt;
                if (delta.IsZeroLength(KmUtil.Tol))
                    return;
                if (gripDir.Z < 0d && obj.m_typeDirProjection != DirProjectionType.BackwardDir)
                {
                    double depth = obj.m_DepthPlus - delta.Z;
                    if (Util.FLT(depth, 1d, KmUtil.dTol))
                        depth = 1d;
                    obj.DepthPlus = depth;
                    return;
                }
                if (gripDir.Z > 0d && obj.m_typeDirProjection == DirProjectionType.BackwardDir)
                {
                    double depth = obj.m_DepthPlus + delta.Z;
                    if (Util.FLT(depth, 1d, KmUtil.dTol))
                        depth = 1d;
                    obj.DepthPlus = depth;
                    return;
                }
                if (obj.m_typeDirProjection == DirProjectionType.BackwardDir)
                    delta = delta.Negate();
                double depthMinus = obj.m_DepthMinus + delta.Z;
                if (Util.FLT(depthMinus, 1d, KmUtil.dTol))
                    depthMinus = 1d;
                obj.DepthMinus = depthMinus;
            }
        }

        /// <summary>
        /// Handles the start and end grips. Dragging the end (id 3) refits the frame with the
        /// document UCS and drops an end link; dragging the start drops a start link and moves the
        /// whole entity. Each then adds flag 256 when the entity is in the database. A missing
        /// document stops an end drag before any change.
        /// </summary>
        private void MoveStartEndGrip(Km3DSection obj, McBaseGrip grip, Vector3d offset)
        {
            Point3d newPt = grip.Position + offset;
            if (grip.Id == 3)
            {
                if (DbEntity.Document == null)
                    return;
                // The end link is dropped after the refit, because its reactor would otherwise
                // pull the end back to the linked point on the next change of that entity.
                obj.TransformEndPnt(newPt, DbEntity.Document.UCS);
                if (obj.HasAssocAtEnd)
                    obj.RemoveAssocLinks(false, true);
                if (!obj.ID.IsNull)
                    obj.DbEntity.AddChangesFlags(256u);
            }
            else
            {
                if (obj.HasAssocAtStart)
                    obj.RemoveAssocLinks(true, false);
                obj.MoveStart(newPt);
                if (!obj.ID.IsNull)
                    obj.DbEntity.AddChangesFlags(256u);
            }
        }

        /// <summary>
        /// Moves the section so its start lands on a world point by displacing the whole entity,
        /// keeping the axes and width. A linked end is then refitted with the identity matrix as
        /// UCS, which makes world Z the height axis. Update is called last.
        /// </summary>
        private void MoveStart(Point3d newPt_dcs)
        {
            Matrix3d tfm;
            GetECS(out tfm);
            Point3d curStart = m_StartPoint.TransformBy(tfm);
            Vector3d shift = newPt_dcs - curStart;
            DbEntity.Transform(Matrix3d.Displacement(shift));
            if (HasAssocAtEnd)
            {
                Point3d endPt = Point3d.Origin;
                if (m_LinkPrmEnd.CalculatePoint(ref endPt))
                    TransformEndPnt(endPt, Matrix3d.Identity);
            }
            DbEntity.Update();
        }

        /// <summary>
        /// Mouse-move handler used by SetAssocLink while linking the start: the start follows the
        /// cursor.
        /// </summary>
        private void OnSelectStartAssoc(object _em, InputEventArgs args)
        {
            MoveStart(args.Point);
        }

        /// <summary>
        /// Rebuilds the drawing from scratch on each call. Exact adds the box outline from
        /// GetSectionGeoms, and the translucent cut plane is drawn in both modes.
        /// </summary>
        public override void OnDraw(GeometryBuilder dc)
        {
            if (dc == null)
                return;
            dc.Clear();
            dc.Color = Colors.ByObject;
            if (m_presentType == SectionPresentType.Exact)
            {
                List<EntityGeometry> geoms = GetSectionGeoms();
                foreach (EntityGeometry geom in geoms)
                    dc.DrawGeometry(geom);
            }
            DrawPlaneDir(dc);
        }

        /// <summary>
        /// Draws the cut plane as a mesh in local XY, spanning from start to end and from below the
        /// bottom face to above the top face. Each offset is the unit Y vector plus that vector
        /// times the size, so it reaches one unit past the face. Example: top 500 gives y = 501 and
        /// bottom 500 gives y = -501.
        /// </summary>
        private void DrawPlaneDir(GeometryBuilder dc)
        {
            Mesh mesh = new Mesh();
            double top = m_TopHight;
            double btm = m_BottomHight;
            Vector3d up = Vector3d.YAxis;
            Vector3d topOffset = up;
            topOffset += topOffset * top;
            Vector3d btmOffset = -up;
            btmOffset += btmOffset * btm;
            Point3d startBtm = m_StartPoint + btmOffset;
            Point3d endBtm = m_EndPoint + btmOffset;
            Point3d endTop = m_EndPoint + topOffset;
            Point3d startTop = m_StartPoint + topOffset;

            List<Point3d> vertices = new List<Point3d>();
            vertices.Add(startBtm);
            vertices.Add(endBtm);
            vertices.Add(endTop);
            vertices.Add(startTop);

            List<Vector3d> normals = new List<Vector3d>();
            normals.Add(Vector3d.ZAxis);
            normals.Add(Vector3d.ZAxis);
            normals.Add(Vector3d.ZAxis);
            normals.Add(Vector3d.ZAxis);

            // Each face is led by its vertex count, giving triangles (0,1,2) and (2,3,0) that
            // together cover the rectangle.
            int[] faces = new int[] { 3, 0, 1, 2, 3, 2, 3, 0 };
            mesh.InitAsShell(vertices, normals, faces, Mesh.ShellInternalEdgesHideMethod.HideEdgesByCounting);
            EntityGeometry geom = new EntityGeometry(mesh);
            geom.Transparency = 0.8;
            dc.DrawGeometry(geom);
        }

        /// <summary>
        /// Collects the Exact outline in local coordinates: the closed center polyline at y = 0,
        /// vertical edges at its distinct points from the bottom face to the top face, and copies
        /// of the polyline moved to the top and bottom. Also refreshes m_Width.
        /// </summary>
        private List<EntityGeometry> GetSectionGeoms()
        {
            List<EntityGeometry> geoms = new List<EntityGeometry>();
            m_Width = m_StartPoint.DistanceTo(m_EndPoint);
            Point3d[] pts = GetCenterGeomPoints();
            Polyline3d centerPline = new Polyline3d();
            foreach (Point3d pt in pts)
                centerPline.Vertices.AddVertex(pt);
            geoms.Add(new EntityGeometry(centerPline));

            Matrix3d topTfm, btmTfm;
            GetTopBtmMatrix(out topTfm, out btmTfm);
            // pts[6] repeats the end point to close the loop, so only indexes 0 to 5 get an edge.
            for (int i = 0; i < 6; i++)
            {
                LineSeg3d edge = new LineSeg3d(pts[i].TransformBy(btmTfm), pts[i].TransformBy(topTfm));
                geoms.Add(new EntityGeometry(edge));
            }

            Polyline3d topPline = centerPline.Clone() as Polyline3d;
            topPline = topPline.TransformBy(topTfm) as Polyline3d;
            geoms.Add(new EntityGeometry(topPline));

            Polyline3d btmPline = centerPline.Clone() as Polyline3d;
            btmPline = btmPline.TransformBy(btmTfm) as Polyline3d;
            geoms.Add(new EntityGeometry(btmPline));
            return geoms;
        }

        /// <summary>
        /// Returns seven outline points in local XZ at y = 0: start, end, the two minus-side
        /// corners, the two plus-side corners, and the end again. The corners are built from the
        /// end point and m_Width along local X. This assumes the start at the origin and the end on
        /// local +X, as TransformEndPnt and SetWidth leave them. Example (forward, end (1000,0,0),
        /// minus 1000, plus 600): (1000,0,1000), (0,0,1000), (0,0,-600), (1000,0,-600).
        /// </summary>
        private Point3d[] GetCenterGeomPoints()
        {
            Point3d[] pts = new Point3d[7];
            m_Width = m_StartPoint.DistanceTo(m_EndPoint);
            Vector3d xDir = Vector3d.XAxis;
            Vector3d zDir = Vector3d.ZAxis;
            if (m_typeDirProjection == DirProjectionType.BackwardDir)
                zDir = zDir.Negate();
            Point3d endMinus = m_EndPoint + zDir * m_DepthMinus;
            Point3d startMinus = endMinus - xDir * m_Width;
            Point3d startPlus = startMinus - zDir * (m_DepthMinus + m_DepthPlus);
            Point3d endPlus = startPlus + xDir * m_Width;
            pts[0] = m_StartPoint;
            pts[1] = m_EndPoint;
            pts[2] = endMinus;
            pts[3] = startMinus;
            pts[4] = startPlus;
            pts[5] = endPlus;
            pts[6] = m_EndPoint;
            return pts;
        }

        /// <summary>
        /// Displacements along local Y to the top face (+top) and to the bottom face (-bottom); the
        /// method always returns true.
        /// </summary>
        private bool GetTopBtmMatrix(out Matrix3d topTfm, out Matrix3d btmTfm)
        {
            Vector3d topShift = Vector3d.YAxis * m_TopHight;
            Vector3d btmShift = Vector3d.YAxis * -m_BottomHight;
            topTfm = Matrix3d.Displacement(topShift);
            btmTfm = Matrix3d.Displacement(btmShift);
            return true;
        }

        /// <summary>
        /// On duplication the entity records its id as text in m__strID, which OnEventEx later
        /// parses.
        /// </summary>
        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            if (ev == McEntity.Events.Duplicated)
            {
                m__strID = ID.ToString();
                return hresult.s_Ok;
            }
            return base.OnEvent(ev, param);
        }

        /// <summary>
        /// Fills m__strID the first time the entity is updated with an id, and leaves an existing
        /// value alone.
        /// </summary>
        public override hresult OnUpdate()
        {
            if (!ID.IsNull && m__strID == null)
                m__strID = ID.ToString();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Each transform applied to the entity is folded into the frame by premultiplying, so
        /// m_tfm becomes tfm × m_tfm. Nothing changes while IsProjectOk is false.
        /// </summary>
        public override void OnTransform(Matrix3d tfm)
        {
            if (!IsProjectOk)
                return;
            this.TryModify();
            m_tfm = m_tfm.PreMultiplyBy(tfm);
        }

        /// <summary>
        /// On transfer, it parses m__strID as a section id and adopts that section's host view when
        /// the view lives in the same document. It then clears the guid id and stores this entity's
        /// own id as text. When no section is found at that id, the event is aborted.
        /// </summary>
        public override hresult OnEventEx(McEntity.EventsEx evEx, object param1, object param2)
        {
            if (evEx == McEntity.EventsEx.Transfered)
            {
                McObjectId srcId = McObjectId.Parse(m__strID);
                Km3DSection srcSection = srcId.GetObjectOfType<Km3DSection>();
                if (srcSection == null)
                    return hresult.e_Abort;
                KmViewInstance viewInst = srcSection.HostViewInst;
                if (viewInst != null && viewInst.DbEntity.DocumentID == DbEntity.DocumentID)
                    SetHostView(viewInst);
                m_srcViewID_guid = McObjectId.Null;
                m__strID = ID.ToString();
                return hresult.s_Ok;
            }
            return base.OnEventEx(evEx, param1, param2);
        }

        /// <summary>
        /// Editing is refused while an external editor is active or the KM license check fails.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            if (McNativeGate.IsExternalEditorActive())
                return hresult.e_AccessDenied;
            if (!KmMain.IsKmLicensed(true))
                return hresult.e_AccessDenied;
            return hresult.s_Ok;
        }

        /// <summary>
        /// The ECS is m_tfm as stored; the method always returns true.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = m_tfm;
            return true;
        }

        /// <summary>
        /// Places a new section interactively. The entity is added to the current document if
        /// needed and its frame is reset. The first pick moves the origin there and may link the
        /// start; during the second pick, OnPlace_SecondPoint refits the end on each mouse move,
        /// and the pick may link the end. Cancelling either pick erases the entity. The layer comes
        /// from parameter 30007, and the host view comes from a link or the nearest view.
        /// </summary>
        public override hresult PlaceObject()
        {
            if (DbEntity.DocumentID.IsNull)
                DbEntity.AddToCurrentDocument();
            m_tfm = Matrix3d.Identity;
            DbEntity.Update();
            if (!this.TryModify())
                return hresult.e_Fail;

            InputJig jig = new InputJig();
            jig.ExcludeObject(ID);
            jig.For3d = true;
            jig.ForceInputNumbers = true;
            InputResult res = jig.GetPoint(Strings.SpecifyFirstPoint);
            if (res.Result != InputResult.ResultCode.Normal)
            {
                DbEntity.Erase();
                return hresult.e_Fail;
            }
            DbEntity.Transform(Matrix3d.Displacement(res.Point.GetAsVector()));
            DbEntity.Update();
            // The point from KmUtil goes unused and only the link is taken; the displacement above
            // already put the start at the pick.
            OnPlace_processArg(res, true, false);

            jig.MouseMove = new EventHandler<InputEventArgs>(OnPlace_SecondPoint);
            res = jig.GetPoint(Strings.SpecifySecondPoint, res.Point);
            if (res.Result != InputResult.ResultCode.Normal)
            {
                DbEntity.Erase();
                return hresult.e_Fail;
            }
            // No end geometry is applied here; the end stays where the last OnPlace_SecondPoint
            // update left it.
            OnPlace_processArg(res, false, true);
            DbEntity.Layer = RfUtil.GetPMStringParamOrDefault(30007, "");
            if (!FindViewByAssocLink())
                FindNearestView(res.Point);
            return hresult.s_Ok;
        }

        /// <summary>
        /// Records a link from a pick result; a result without an entity id changes nothing. The
        /// start and/or end link is replaced when it differs. A reactor to this section is added
        /// when the id resolves to an entity, so OnPersistentReactor hears of its changes.
        /// </summary>
        private void OnPlace_processArg(InputEventArgs args, bool bStartAt, bool bEndAt)
        {
            Point3d pt;
            McGeomParam geomParam;
            KmUtil.OnPlace_processArg(args, out pt, out geomParam, true, null);
            if (geomParam.ID.IsNull)
                return;
            if (bStartAt)
            {
                if (!geomParam.Equals(m_LinkPrmStart))
                    m_LinkPrmStart = geomParam;
                McObjectId linkId = m_LinkPrmStart.ID;
                McEntity linkEnt = linkId.GetObjectOfType<McEntity>();
                if (linkEnt != null)
                    KmUtil.AddReactor(m_LinkPrmStart.ID, ID, true);
            }
            if (bEndAt)
            {
                if (!geomParam.Equals(m_LinkPrmEnd))
                    m_LinkPrmEnd = geomParam;
                McObjectId linkId = m_LinkPrmEnd.ID;
                McEntity linkEnt = linkId.GetObjectOfType<McEntity>();
                if (linkEnt != null)
                    KmUtil.AddReactor(m_LinkPrmEnd.ID, ID, true);
            }
        }

        /// <summary>
        /// Start-link step for jig events. With a null sender the link is kept and a reactor is
        /// added; otherwise the link is recorded and then purged again.
        /// </summary>
        private void OnPlace_FirstPoint(object _em, InputEventArgs args)
        {
            Point3d pt;
            McGeomParam geomParam;
            KmUtil.OnPlace_processArg(args, out pt, out geomParam, true, null);
            if (geomParam.ID.IsNull)
                return;
            if (!geomParam.Equals(m_LinkPrmStart))
                m_LinkPrmStart = geomParam;
            if (_em == null)
            {
                McObjectId linkId = m_LinkPrmStart.ID;
                McEntity linkEnt = linkId.GetObjectOfType<McEntity>();
                if (linkEnt != null)
                    KmUtil.AddReactor(m_LinkPrmStart.ID, ID, true);
            }
            else
            {
                m_LinkPrmStart.Purge();
            }
        }

        /// <summary>
        /// Mouse-move handler that refits the end. It intersects the cursor ray along the camera
        /// look direction with the plane through the world start whose normal is the UCS Z axis,
        /// and the hit becomes the new end. No document or no hit leaves the section unchanged.
        /// </summary>
        private void OnPlace_SecondPoint(object _em, InputEventArgs args)
        {
            McDocument doc = DbEntity.Document;
            if (doc == null)
                return;
            Vector3d xAxis = default(Vector3d), yAxis = default(Vector3d), zAxis = default(Vector3d);
            Point3d origin = default(Point3d);
            Matrix3d ucs = doc.UCS;
            ucs.GetCoordinateSystem(ref origin, ref xAxis, ref yAxis, ref zAxis);
            Matrix3d tfm;
            GetECS(out tfm);
            Plane3d plane = new Plane3d(m_StartPoint.TransformBy(tfm), zAxis);
            Vector3d lookDir = DbEntity.Document.ActiveView.GetCameraLookDir();
            Point3d intersPt = default(Point3d);
            if (!plane.IntersectWith(new Line3d(args.Point, lookDir), out intersPt))
                return;
            TransformEndPnt(intersPt, ucs);
        }

        /// <summary>
        /// Measures how far an object lies from the section plane of secTfm. One line runs through
        /// the centre of the object's bounding box along secTfm's Y axis, another through this
        /// section's transformed centre along secDir. The closest point between them is taken, and
        /// its distance from secTfm's XY plane is returned as an absolute value. A null object
        /// gives 0.
        /// </summary>
        public double GetDistToSectionPlane(IKmGenericObjInst objIns, Vector3d secDir, Matrix3d secTfm)
        {
            double dist = 0d;
            if (objIns == null)
                return dist;
            Vector3d xAxis = default(Vector3d), yAxis = default(Vector3d), zAxis = default(Vector3d);
            Point3d origin = default(Point3d);
            secTfm.GetCoordinateSystem(ref origin, ref xAxis, ref yAxis, ref zAxis);
            Point3d objCenter = objIns.GetDbEntity().BoundingBox.Center;
            Line3d objLine = new Line3d(objCenter, yAxis);
            Line3d secLine = new Line3d(Center.TransformBy(secTfm), secDir);
            Point3d closestPt = default(Point3d);
            objLine.ClosestPointTo(secLine, out closestPt);
            Plane3d secPlane = (Plane3d)Plane3d.XYPlane.TransformBy(secTfm);
            dist = secPlane.SignedDistanceTo(closestPt);
            return Math.Abs(dist);
        }

        /// <summary>
        /// Bounds of the Exact outline, computed in local coordinates and then transformed to world
        /// space, whatever the presentation mode.
        /// </summary>
        public BoundBlock GetBoundOnProjDir()
        {
            Matrix3d tfm;
            GetECS(out tfm);
            List<EntityGeometry> geoms = GetSectionGeoms();
            return KmUtil.GetOrthoBounds(geoms).TransformBy(tfm);
        }

        /// <summary>
        /// Returns the ids of the host view's KM object instances whose bounding boxes are not
        /// disjoint from the section bounds. The list is empty when there is no host view or it has
        /// no KmV.
        /// </summary>
        public List<McObjectId> GetObjectsInSection()
        {
            List<McObjectId> result = new List<McObjectId>();
            KmViewInstance viewInst = HostViewInst;
            if (viewInst == null || viewInst.KmV == null)
                return result;
            List<McObjectId> objIds = viewInst.KmV.GetKmObjInstancesIds();
            BoundBlock bounds = GetBoundOnProjDir();
            foreach (McObjectId objId in objIds)
            {
                McDbEntity ent = objId.GetObjectOfType<McDbEntity>();
                if (ent != null && !bounds.IsDisjoint(ent.BoundingBox))
                    result.Add(objId);
            }
            return result;
        }

        /// <summary>
        /// Sets or clears the host view. Null clears the id only during copy processing and returns
        /// false otherwise. A non-null view needs the entity to open for change. The old view drops
        /// its reference to this section, the new view adds one, and a reactor from the new view
        /// lets its changes reach OnPersistentReactor.
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst)
        {
            if (viewInst == null)
            {
                if (!KmMain.IsObjectInCopyProcessing(ID))
                    return false;
                this.TryModify();
                m_srcViewID = McObjectId.Null;
                return true;
            }
            if (!this.TryModify())
                return false;
            KmViewInstance oldView = HostViewInst;
            if (oldView != null)
                oldView.DereferenceDesignObject(ID);
            m_srcViewID = viewInst.ID;
            viewInst.ReferenceDesignObject(ID);
            viewInst.DbEntity.AddReactor(ID, true);
            return true;
        }

        /// <summary>
        /// Takes the current project's working view instance at the point, for the KM project type,
        /// and makes it the host.
        /// </summary>
        private bool FindNearestView(Point3d pnt)
        {
            KmProject project = KmProject.GetCurrent();
            KmViewInstance viewInst = project.GetOrCreateWorkingViewInstance(null, pnt, true, true, null, project.CorrectProjType(KmProject.PrjType.KM));
            return viewInst != null && SetHostView(viewInst);
        }

        /// <summary>
        /// Takes the host view of the object the start is linked to. The end link is consulted only
        /// when there is no start link, and false comes back when neither yields a view.
        /// </summary>
        private bool FindViewByAssocLink()
        {
            IKmGenericObjInst objInst = null;
            if (HasAssocAtStart)
            {
                McObjectId linkId = m_LinkPrmStart.ID;
                McEntity linkEnt = linkId.GetObjectOfType<McEntity>();
                if (linkEnt != null && linkEnt is IKmGenericObjInst)
                    objInst = linkEnt as IKmGenericObjInst;
                if (objInst != null && objInst.HostViewInst != null)
                    return SetHostView(objInst.HostViewInst);
            }
            else if (HasAssocAtEnd)
            {
                McObjectId linkId = m_LinkPrmEnd.ID;
                McEntity linkEnt = linkId.GetObjectOfType<McEntity>();
                if (linkEnt != null && linkEnt is IKmGenericObjInst)
                    objInst = linkEnt as IKmGenericObjInst;
                if (objInst != null && objInst.HostViewInst != null)
                    return SetHostView(objInst.HostViewInst);
            }
            return false;
        }

        /// <summary>
        /// Refuses an unchanged value, or one below 50 within tolerance, by returning false.
        /// Otherwise it opens the entity and writes the field through the reference, adding no
        /// change flag.
        /// </summary>
        public bool SetNewDoubleValue(ref double dHightField, double dNewVal)
        {
            if (KmUtil.Equ(dHightField, dNewVal) || Util.FLT(dNewVal, 50d, KmUtil.dTol))
                return false;
            this.TryModify();
            dHightField = dNewVal;
            return true;
        }

        /// <summary>
        /// Sets the width by moving the end to (value, 0, 0) on local X and drops any end link. No
        /// minimum is applied here, unlike TransformEndPnt. Returns true also when the width
        /// already matched.
        /// </summary>
        public bool SetWidth(double dNewVal)
        {
            if (KmUtil.Equ(Width, dNewVal))
                return true;
            this.TryModify();
            m_EndPoint = new Point3d(dNewVal, 0d, 0d);
            if (HasAssocAtEnd)
                RemoveAssocLinks(false, true);
            return true;
        }

        /// <summary>
        /// Rebuilds the frame so the start stays put and the end follows a world point. Local Y
        /// (height) is the UCS Z axis, local X is the direction to the point with its height part
        /// removed, and local Z is X × Y. Widths under 50 are refused. Example (identity UCS, start
        /// (0,0,0), point (300,400,250)): X = (0.6,0.8,0), Z = (0.8,-0.6,0), width 180 + 320 = 500,
        /// end (500,0,0).
        /// </summary>
        private bool TransformEndPnt(Point3d newPnt_dcs, Matrix3d ucs)
        {
            Point3d startPt = m_StartPoint.TransformBy(m_tfm);
            Vector3d yDir = Vector3d.ZAxis.TransformBy(ucs).GetNormal();
            Vector3d xDir = newPnt_dcs - startPt;
            xDir = xDir - yDir * xDir.DotProduct(yDir);
            // When the new point coincides with the start or lies straight above it, the UCS X
            // axis is used as the width direction (and the width check below refuses it).
            if (xDir.IsZeroLength(KmUtil.Tol))
                xDir = Vector3d.XAxis.TransformBy(ucs);
            else
                xDir = xDir.GetNormal();
            Vector3d zDir = xDir.CrossProduct(yDir);
            // A frame without a Z axis is no usable frame, and nothing changes.
            if (zDir.IsZeroLength(KmUtil.Tol))
                return false;
            zDir = zDir.GetNormal();
            double width = (newPnt_dcs - startPt).DotProduct(xDir);
            if (Util.FLT(width, 50d, KmUtil.dTol))
                return false;
            this.TryModify();
            m_EndPoint = new Point3d(width, 0d, 0d);
            m_tfm = Matrix3d.SetCoordinateSystem(startPt, xDir, yDir, zDir);
            DbEntity.Update();
            return true;
        }

        /// <summary>
        /// Removes one link. The reactor from the linked entity to this section is removed first,
        /// and the parameter is purged only when the entity opens for change. An entity without an
        /// id, or an empty link, is left alone.
        /// </summary>
        private void RemoveAssocLink(ref McGeomParam link)
        {
            if (ID.IsNull)
                return;
            if (link.IsNull)
                return;
            KmUtil.RemoveReactor(link.ID, ID, true);
            if (this.TryModify())
                link.Purge();
        }

        /// <summary>
        /// Drops the start and/or end link as asked; with both flags it clears every link, which
        /// RemoveAllAssocs relies on.
        /// </summary>
        private void RemoveAssocLinks(bool AtStart, bool AtEnd)
        {
            if (ID.IsNull)
                return;
            if (AtStart && !m_LinkPrmStart.IsNull)
                RemoveAssocLink(ref m_LinkPrmStart);
            if (AtEnd && !m_LinkPrmEnd.IsNull)
                RemoveAssocLink(ref m_LinkPrmEnd);
        }

        public void RemoveAllAssocs()
        {
            RemoveAssocLinks(true, true);
        }

        /// <summary>
        /// Links the start or end interactively. During the pick, the matching mouse-move handler
        /// moves the start or refits the end, and cancelling restores the saved frame and end
        /// point. A start pick counts only at 50 or more from the world end, and otherwise the
        /// saved state returns. An end pick is linked only at 50 or more from the world start, and
        /// otherwise the mouse-move geometry stays.
        /// </summary>
        public void SetAssocLink(bool bStartParam, bool bEndParam)
        {
            this.TryModify();
            Matrix3d oldTfm = m_tfm;
            Point3d oldEnd = m_EndPoint;
            InputJig jig = new InputJig();
            if (bStartParam)
                jig.MouseMove = new EventHandler<InputEventArgs>(OnSelectStartAssoc);
            else
                jig.MouseMove = new EventHandler<InputEventArgs>(OnPlace_SecondPoint);
            jig.ExcludeObject(ID);
            jig.For3d = true;
            InputResult res = jig.GetPoint("Выберите точку привязки");
            if (res.Result != InputResult.ResultCode.Normal)
            {
                this.TryModify();
                m_tfm = oldTfm;
                m_EndPoint = oldEnd;
                DbEntity.Update();
                return;
            }
            // The frame is read after the pick, so the distance test uses the position the mouse
            // moves produced.
            Matrix3d tfm;
            GetECS(out tfm);
            this.TryModify();
            if (bStartParam)
            {
                double dist = m_EndPoint.TransformBy(tfm).DistanceTo(res.Point);
                if (Util.FGE(dist, 50d, KmUtil.dTol))
                    OnPlace_processArg(res, true, false);
                else
                {
                    m_tfm = oldTfm;
                    m_EndPoint = oldEnd;
                }
            }
            else if (bEndParam)
            {
                double dist = m_StartPoint.TransformBy(tfm).DistanceTo(res.Point);
                if (Util.FGE(dist, 50d, KmUtil.dTol))
                    OnPlace_processArg(res, false, true);
            }
            DbEntity.Update();
        }

        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Writes version 1.1 in a fixed order that read mirrors field by field. The view id goes
        /// out twice, as a soft pointer and as a Guid entry. The Guid entry uses m_srcViewID_guid
        /// when set and m_srcViewID otherwise. The presentation type comes last, as the
        /// minor-version addition.
        /// </summary>
        public override hresult write(McStream stream)
        {
            stream.PutVersion(1, 1);
            stream.PutPoint(m_StartPoint);
            stream.PutPoint(m_EndPoint);
            stream.PutMatrix(m_tfm);
            stream.PutDouble(m_Width);
            stream.PutDouble(m_TopHight);
            stream.PutDouble(m_BottomHight);
            stream.PutDouble(m_DepthPlus);
            stream.PutDouble(m_DepthMinus);
            m_LinkPrmStart.write(stream);
            m_LinkPrmEnd.write(stream);
            stream.PutVector(m_dirProjection);
            stream.PutInt((int)m_typeDirProjection);
            stream.PutId(m_srcViewID, McObjectId.TypeModifier.SoftPointer);
            if (m_srcViewID_guid.IsNull)
                stream.PutId(m_srcViewID, McObjectId.TypeModifier.Guid);
            else
                stream.PutId(m_srcViewID_guid, McObjectId.TypeModifier.Guid);
            stream.PutString(m__strID);
            stream.PutEnumerable<SectionPresentType>(m_presentType);
            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Reads the fields in the order write puts them. A missing version, or a major version
        /// other than 1, asks for a proxy instead, and any failed field read fails the whole read.
        /// The presentation type is read only when the minor version is above 0.
        /// </summary>
        public override hresult read(McStream stream)
        {
            short major, minor;
            if (!stream.GetVersion(out major, out minor))
                return hresult.e_MakeMeProxy;
            if (major != 1)
                return hresult.e_MakeMeProxy;
            if (!stream.GetPoint(ref m_StartPoint))
                return hresult.e_Fail;
            if (!stream.GetPoint(ref m_EndPoint))
                return hresult.e_Fail;
            if (!stream.GetMatrix(ref m_tfm))
                return hresult.e_Fail;
            if (!stream.GetDouble(out m_Width))
                return hresult.e_Fail;
            if (!stream.GetDouble(out m_TopHight))
                return hresult.e_Fail;
            if (!stream.GetDouble(out m_BottomHight))
                return hresult.e_Fail;
            if (!stream.GetDouble(out m_DepthPlus))
                return hresult.e_Fail;
            if (!stream.GetDouble(out m_DepthMinus))
                return hresult.e_Fail;
            if (m_LinkPrmStart.read(stream) == hresult.e_Fail)
                return hresult.e_Fail;
            if (m_LinkPrmEnd.read(stream) == hresult.e_Fail)
                return hresult.e_Fail;
            if (!stream.GetVector(ref m_dirProjection))
                return hresult.e_Fail;
            m_typeDirProjection = DirProjectionType.ForwardsDir;
            int dirType = 0;
            if (!stream.GetInt(out dirType))
                return hresult.e_Fail;
            // The direction comes in as a plain int and is cast: 0 is ForwardsDir and 1 is
            // BackwardDir.
            m_typeDirProjection = (DirProjectionType)dirType;
            if (!stream.GetId(ref m_srcViewID))
                return hresult.e_Fail;
            if (!stream.GetId(ref m_srcViewID_guid))
                return hresult.e_Fail;
            if (!stream.GetString(out m__strID))
                return hresult.e_Fail;
            // During undo the stored id text is replaced with the entity's current id, so m__strID
            // names this entity.
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Undo)
            {
                if (!ID.IsNull)
                    m__strID = ID.ToString();
            }
            if (minor > 0)
                stream.GetEnumerable<SectionPresentType>(out m_presentType);
            if (!stream.ReadVersionBlockEnd())
                return hresult.e_Fail;
            return hresult.s_Ok;
        }

        /// <summary>
        /// Lists the properties in a fixed order with exclusive set to true, skipping any that
        /// _GetProperty returns as null, as viewName is without a host view. An empty list comes
        /// back while IsProjectOk is false.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;
            List<McDynamicProperty> props = new List<McDynamicProperty>();
            if (!IsProjectOk)
                return props;
            string[] propNames = new string[]
            {
                "secName", "secWidth", "secHight", "secH_Top", "secH_Btm", "secDepthP", "secDepthM",
                "AssocLinkAtStart", "AssocLinkAtEnd", "viewName", "objInsPresentType"
            };
            foreach (string propName in propNames)
            {
                McDynamicProperty prop = _GetProperty(propName);
                if (prop != null)
                    props.Add(prop);
            }
            return props;
        }

        public McDynamicProperty GetProperty(string name)
        {
            if (!IsProjectOk)
                return null;
            return _GetProperty(name);
        }

        /// <summary>
        /// Builds one property by name. Width, total height and view name are derived and marked
        /// read-only with 1. The sizes, name, links and presentation are marked -1, and they are
        /// the ones SetPropertyValue accepts. Null and unknown names give null.
        /// </summary>
        private McDynamicProperty _GetProperty(string name)
        {
            if (name == null)
                return null;
            KmProp prop;
            string category = "КМ 3D Сечение";
            switch (name)
            {
                case "secWidth":
                    prop = new KmProp(this, name, "Ширина", Width);
                    prop.SetCategory(Strings.Geometry);
                    prop.SetReadOnly(1);
                    return prop;
                case "secHight":
                    prop = new KmProp(this, name, "Высота", Hight);
                    prop.SetCategory(Strings.Geometry);
                    prop.SetReadOnly(1);
                    return prop;
                case "secH_Top":
                    prop = new KmProp(this, name, "Высота верхняя", m_TopHight);
                    prop.SetCategory(Strings.Geometry);
                    prop.SetReadOnly(-1);
                    return prop;
                case "secH_Btm":
                    prop = new KmProp(this, name, "Высота нижняя", m_BottomHight);
                    prop.SetCategory(Strings.Geometry);
                    prop.SetReadOnly(-1);
                    return prop;
                case "secDepthP":
                    prop = new KmProp(this, name, "Глубина +", m_DepthPlus);
                    prop.SetCategory(Strings.Geometry);
                    prop.SetReadOnly(-1);
                    return prop;
                case "secDepthM":
                    prop = new KmProp(this, name, "Глубина -", m_DepthMinus);
                    prop.SetCategory(Strings.Geometry);
                    prop.SetReadOnly(-1);
                    return prop;
                case "secName":
                    prop = new KmProp(this, name, "Название", m_secName);
                    prop.SetCategory(category);
                    prop.SetReadOnly(-1);
                    return prop;
                case "viewName":
                    KmViewInstance viewInst = HostViewInst;
                    if (viewInst == null || viewInst.KmV == null)
                        return null;
                    prop = new KmProp(this, name, Strings.AsmSrcViewName, viewInst.KmV.Name);
                    prop.SetCategory(category);
                    prop.SetReadOnly(1);
                    return prop;
                // Link properties show as check boxes ticked while a link is set: unticking
                // removes the link and ticking starts SetAssocLink.
                case "AssocLinkAtStart":
                    prop = new KmProp(this, name, Strings.AssocLinkAtStart, HasAssocAtStart);
                    prop.SetCategory(Strings.Geometry);
                    prop.SetReadOnly(-1);
                    prop.SetExAttributes(ExAttributesProperties.CheckBox);
                    return prop;
                case "AssocLinkAtEnd":
                    prop = new KmProp(this, name, Strings.AssocLinkAtEnd, HasAssocAtEnd);
                    prop.SetCategory(Strings.Geometry);
                    prop.SetReadOnly(-1);
                    prop.SetExAttributes(ExAttributesProperties.CheckBox);
                    return prop;
                // Offers a two-item choice list built with the same converter whose inverse
                // SetPropertyValue uses to read the choice back.
                case "objInsPresentType":
                    string presentStr = ConvertSecPresentTypeToString(m_presentType);
                    prop = new KmProp(this, name, Strings.Rf_Presentation, presentStr);
                    prop.SetCategory(category);
                    prop.SetReadOnly(-1);
                    List<string> values = new List<string>();
                    values.Add(ConvertSecPresentTypeToString(SectionPresentType.Exact));
                    values.Add(ConvertSecPresentTypeToString(SectionPresentType.Section));
                    prop.SetValues(values);
                    return prop;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Applies an edited property and returns the stored value in extStoredVal. Sizes go
        /// through the property setters, so extStoredVal holds the value after adjustment: top 0
        /// with bottom 0.5 stores 1. Returns false for an unchanged name, link state or
        /// presentation, for an empty name, for unknown names, and while IsProjectOk is false.
        /// </summary>
        public bool SetPropertyValue(string sysPropName_arg, object propValue, ref object extStoredVal)
        {
            if (!IsProjectOk)
                return false;
            if (sysPropName_arg == null)
                return false;
            switch (sysPropName_arg)
            {
                case "secDepthP":
                    DepthPlus = Convert.ToDouble(propValue);
                    extStoredVal = DepthPlus;
                    return true;
                case "secH_Top":
                    TopHigth = Convert.ToDouble(propValue);
                    extStoredVal = TopHigth;
                    return true;
                case "secH_Btm":
                    BottomHigth = Convert.ToDouble(propValue);
                    extStoredVal = BottomHigth;
                    return true;
                case "secDepthM":
                    DepthMinus = Convert.ToDouble(propValue);
                    extStoredVal = DepthMinus;
                    return true;
                case "secName":
                    string newName = (string)propValue;
                    if (string.IsNullOrEmpty(newName) || newName == m_secName)
                        return false;
                    this.TryModify();
                    m_secName = newName;
                    extStoredVal = propValue;
                    return true;
                case "AssocLinkAtStart":
                    bool linkAtStart = (bool)propValue;
                    if (HasAssocAtStart == linkAtStart)
                        return false;
                    if (!linkAtStart)
                    {
                        this.TryModify();
                        RemoveAssocLinks(true, false);
                    }
                    // Ticking starts an interactive pick, and true is returned even when that pick
                    // is cancelled and no link results.
                    if (linkAtStart)
                        SetAssocLink(true, false);
                    extStoredVal = propValue;
                    return true;
                case "AssocLinkAtEnd":
                    bool linkAtEnd = (bool)propValue;
                    if (HasAssocAtEnd == linkAtEnd)
                        return false;
                    if (!linkAtEnd)
                        RemoveAssocLinks(false, true);
                    if (linkAtEnd)
                        SetAssocLink(false, true);
                    extStoredVal = propValue;
                    return true;
                case "objInsPresentType":
                    SectionPresentType presentType = ConvertStringToSecPresentType((string)propValue);
                    if (presentType == m_presentType)
                        return false;
                    this.TryModify();
                    m_presentType = presentType;
                    extStoredVal = propValue;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Streamed as its int value, so these numbers are what stored sections carry.
        /// </summary>
        public enum DirProjectionType : int
        {
            ForwardsDir = 0,
            BackwardDir = 1,
        }

        /// <summary>
        /// The values differ from the grip ids used in GetGripPoints; GetGripTypeByID does the
        /// mapping.
        /// </summary>
        public enum SectionGripType : int
        {
            gripHightLeft = 0,
            gripHightRight = 1,
            gripDepth = 2,
            gripWidth = 3,
            gripUnknow = 4,
        }

        /// <summary>
        /// Streamed through PutEnumerable; Exact is the initial value of the field that holds it.
        /// </summary>
        public enum SectionPresentType : int
        {
            Section = 0,
            Exact = 1,
        }
    }
}
