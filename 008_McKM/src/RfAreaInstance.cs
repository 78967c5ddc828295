/*
 * Implements a reinforced area entity: a set of closed boundary contours filled by two grids of
 * straight bars, each grid held in an InnerDistribution. The area is tied to a project meta
 * object, a host view and optional mark notes and range objects. Setters change state only after
 * TryModify and raise RfStateFlags bits, and OnUpdate later uses those bits to re-clip bar axes,
 * rebuild or move notes and notify dependent objects. Geometry lives in three frames: world, the
 * entity system from GetECS, and the distribution frame from GetDistribTfm, in which bar axes are
 * kept. Contours are stored in ECS, offset by the overhang, cached, and clipped into bar lines;
 * both a keyed format and a streamed format persist the state.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Renlelia.Settings;

using Pelvira;
using Pelvira.Constants;
using Pelvira.Constants.ObjectOverlays;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.ReinforcementsObsolete;
using Pelvira.Runtime;

using Pelvira.Projects;
using Pelvira.Services;
using Pelvira.Symbols;
using Pelvira.AplicationServices;

using Util = Pelvira.Util;

using Pelvira.Graphics;

namespace McKM
{
    /// <summary>
    /// The entity owns the contour list and both distributions. Each editable setting is exposed
    /// through a property whose setter calls a Set... method; those methods return false for a
    /// value equal to the current one or for a refused change, and true after storing it.
    /// </summary>
    [CustomEntity("{24F13C15-39ED-451D-8E5C-28943A002B56}", "RfAreaInstance", "McKM.Resources.Strings.resources/RfAreaClsName")]
    public class RfAreaInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        /// <summary>
        /// Dirty flag for the clipped bar axes: UpdateCutLines rebuilds them only while it is true
        /// and then clears it. It starts true so the first update builds them, and setters that
        /// change spacing, rotation, overhang, start point or contours set it again.
        /// </summary>
        private bool m__bUpdateCutLines = true;
        /// <summary>
        /// Pending-work bits. GeometryChanged and MarkNoteChanged are set by setters and consumed
        /// by OnUpdate and RebuildMarkNotes. Both serializers write the value and restore it on
        /// load.
        /// </summary>
        private RfStateFlags m_StateFlags;

        /// <summary>
        /// True only while PlaceObject() runs. While it is set, RebuildMarkNotes does nothing and
        /// SetContours moves the ECS origin to the centre of the new contours.
        /// </summary>
        private bool m__bInPlaceMode = false;

        /// <summary>
        /// Boundary contours in ECS coordinates; SetContours and ReplaceContour apply the inverse
        /// ECS before storing, and GetECSContours hands out world copies.
        /// </summary>
        private readonly List<Polyline3d> m_listContrours = new List<Polyline3d>();
        /// <summary>
        /// Lazily computed offset contours (the stored contours grown or shrunk by BarOverhang);
        /// null means they must be recomputed. Changes to the contours or the overhang reset it,
        /// and so do both deserializers.
        /// </summary>
        private List<Polyline3d> m__cachedOffsetContours = null;

        /// <summary>
        /// Placement matrix of the entity. GetECS adds a 1/DScale scaling to it, so the ECS equals
        /// m_tfm only when DScale is 1.
        /// </summary>
        private Matrix3d m_tfm = Matrix3d.Identity;

        /// <summary>
        /// Object ID as text. After a load outside any command it holds this entity's own ID;
        /// inside copy and paste commands it keeps the source entity's ID, which PlaceObject and
        /// OnEventEx use to find the source.
        /// </summary>
        private string m__strID;
        /// <summary>
        /// Cached project-node GUID of the bound meta object, filled by RfMetaObj; Guid.Empty
        /// forces a fresh lookup through the project node.
        /// </summary>
        internal Guid m__guidMO = Guid.Empty;

        /// <summary>
        /// Origin of the distribution frame in ECS coordinates; GetDistribTfm moves the rotated bar
        /// grid to this point.
        /// </summary>
        private Point3d m_ptDistribStart = Point3d.Origin;
        public Point3d PtDistribStart
        {
            get
            {
                // The stored point is in ECS, so each read converts it to world through the
                // current ECS.
                this.GetECS(out Matrix3d tfm);
                return m_ptDistribStart.TransformBy(tfm);
            }
        }

        /// <summary>
        /// Distribution whose bars are spaced along the Y axis of the distribution frame (see the
        /// constructor).
        /// </summary>
        private readonly InnerDistribution m_horizontalDistrib;
        private readonly InnerDistribution m_verticalDistrib;

        /// <summary>
        /// Host view ID, resolved lazily by HostViewInst and cleared when the entity is handled as
        /// a copy or detached during copy processing.
        /// </summary>
        private McObjectId m_IdHostView = McObjectId.Null;

        /// <summary>
        /// Chooses which grid is drawn on top and whose hatches cut the other in front view, and
        /// flips the side offsets in GetProjectionGeometry.
        /// </summary>
        private bool m_bHorizontalOnTop = true;

        /// <summary>
        /// Distance by which the contours are offset before bars are clipped to them; it also
        /// drives the reinforcement border drawn in front view.
        /// </summary>
        private double m_rOverhang = 0;
        private bool m_bShowReinfBorder = true;
        private bool m_bShowFormworkBorder = true;

        private RfPresentationMode m_presentationMode = RfPresentationMode.FullView;
        private RfBarInstance.ViewType m_barViewType = RfBarInstance.ViewType.SimpleContour;
        private RfProjectionView m_projection = RfProjectionView.Front;

        /// <summary>
        /// Bit flags choosing what the mark notes show; None means RebuildMarkNote builds no note.
        /// </summary>
        private RfDistributionMarkFlags m_markFlags = RfDistributionMarkFlags.None;
        /// <summary>
        /// Kind of note object to create: Common gives a position note, Chain a chain note and Comb
        /// a comb note.
        /// </summary>
        private RfDistributionMarkType m_markNoteType = RfDistributionMarkType.Common;
        public RfDistributionMarkType MarkType
        {
            get
            {
                return m_markNoteType;
            }
            set
            {
                SetMarkNoteType(value);
            }
        }
        public RfDistributionMarkFlags MarkFlags
        {
            get
            {
                return m_markFlags;
            }
            set
            {
                SetMarkFlags(value);
            }
        }

        /// <summary>
        /// Rotation of the bar grid about the ECS Z axis, applied by GetDistribTfm before the move
        /// to the distribution start.
        /// </summary>
        private double m_rReinfRotation = 0;

        public bool InPlaceMode
        {
            get
            {
                return m__bInPlaceMode;
            }
        }
        public InnerDistribution HorizontalDistrib
        {
            get { return m_horizontalDistrib; }
        }
        public InnerDistribution VerticalDistrib
        {
            get { return m_verticalDistrib; }
        }
        public bool HorizontalOnTop
        {
            get { return m_bHorizontalOnTop; }
            set { SetHorizontalOnTop(value); }
        }
        public double BarOverhang
        {
            get { return m_rOverhang; }
            set { SetBarOverhang(value); }
        }
        public bool ShowReinfBorder
        {
            get { return m_bShowReinfBorder; }
            set { SetShowReinfBorder(value); }
        }
        public bool ShowFormworkBorder
        {
            get { return m_bShowFormworkBorder; }
            set { SetShowFormworkBorder(value); }
        }
        public RfPresentationMode PresentationMode
        {
            get { return m_presentationMode; }
            set { SetPresentationMode(value); }
        }
        public RfBarInstance.ViewType BarViewType
        {
            get { return m_barViewType; }
            set { SetBarViewType(value); }
        }
        public RfProjectionView Projection
        {
            get { return m_projection; }
            set { SetProjectionView(value); }
        }
        public RfCalculationMode CalcMode
        {
            get { return GetCalculationMode(); }
            set { SetCalculationMode(value); }
        }
        public static Guid TypeID => GetTypeID(typeof(RfAreaInstance));

        public bool IsProjectOk => RfExtensions.IsProjectOk(this);

        /// <summary>
        /// Default constructor: no creation flags and contour overlay mode.
        /// </summary>
        public RfAreaInstance() : this(0, OverlayModeEnum.Contour) { }
        public RfAreaInstance(CreateObjectFlags flags) : this(flags, OverlayModeEnum.Contour) { }
        public RfAreaInstance(CreateObjectFlags flags, OverlayModeEnum mode) : base(mode)
        {
            // The vector passed is the axis along which that distribution's bars are spaced:
            // horizontal bars step along Y, vertical bars along X.
            m_horizontalDistrib = new InnerDistribution(this, Vector3d.YAxis, RfGridDistribDirection.Horizontal);
            m_verticalDistrib = new InnerDistribution(this, Vector3d.XAxis, RfGridDistribDirection.Vertical);
            // Bar sizes come from the size tables only when those tables are loaded; otherwise the
            // field defaults of InnerDistribution stay in place (diameter 10, step 100).
            if (RfBarGost.GostsInitialized)
            {
                m_horizontalDistrib.SetRfGost(RfBarGost.DefaultGostSizes, false);
                m_verticalDistrib.SetRfGost(RfBarGost.DefaultGostSizes, false);
            }

            // Sets the no-graphics-cache system flag; both deserializers set it again after
            // loading.
            SysFlags |= SysFlag.NoGraphicsCache;

            // Without NotInitDbEntity the new entity takes its scale and measurement scale from
            // the current style and its layer from a project parameter, defaulting to an empty
            // name.
            if ((flags & CreateObjectFlags.NotInitDbEntity) == 0)
            {
                this.DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                this.DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
                this.DbEntity.Layer = RfUtil.GetPMStringParamOrDefault(KmPIDConstants.RF_AREA_LAYER, "");
            }
        }

        public McDbEntity GetDbEntity()
        {
            return this.DbEntity;
        }

        public RfMetaObject GetRfMetaObj()
        {
            return RfMetaObj;
        }

        /// <summary>
        /// Places each distribution's schematic bar marker on the first offset contour; SetContours
        /// calls it after the contours and the ECS are final.
        /// </summary>
        private void InitSketchRodsPositions()
        {
            var contourList = GetOffsetContours();
            m_horizontalDistrib.InitSketchRodPosition(contourList);
            m_verticalDistrib.InitSketchRodPosition(contourList);
        }

        /// <summary>
        /// Maps a direction to its distribution. Any other enum value returns null, which
        /// SetEnabledDistrib treats as failure.
        /// </summary>
        public InnerDistribution GetDistribution(RfGridDistribDirection dir)
        {
            switch (dir)
            {
                case RfGridDistribDirection.Vertical:
                    return m_verticalDistrib;
                case RfGridDistribDirection.Horizontal:
                    return m_horizontalDistrib;
            }
            return null;
        }

        /// <summary>
        /// Returns world-space copies of the stored ECS contours, so callers may change the result
        /// without touching the entity.
        /// </summary>
        public List<Polyline3d> GetECSContours()
        {
            this.GetECS(out Matrix3d tfm);
            var contourlist = new List<Polyline3d>();
            foreach (var pline in m_listContrours)
            {
                var temppl = new Polyline3d(pline);
                temppl.TransformBy(tfm);
                contourlist.Add(temppl);
            }
            return contourlist;
        }

        /// <summary>
        /// Moves the ECS origin to the contours' centre. The contours go to world, m_tfm keeps its
        /// axes but gets the bounding-box centre as origin, the contours come back into the new
        /// ECS, and the distribution start is reset near the box minimum.
        /// </summary>
        private bool InitTfmByContoursBound()
        {
            if (!TryModify())
            {
                return false;
            }
            this.GetECS(out Matrix3d tfm);
            // Contours are converted to world in place; they are converted back below with the new
            // inverse, so they end in the new ECS.
            foreach (var contour in m_listContrours)
            {
                contour.TransformBy(tfm);
            }

            // The bounding box is measured in world coordinates, after the forward transform
            // above.
            var box = m_listContrours.GetBoundBlock(true);

            var orig = default(Point3d);
            var vecX = default(Vector3d);
            var vecY = default(Vector3d);
            var vecZ = default(Vector3d);
            m_tfm.GetCoordinateSystem(ref orig, ref vecX, ref vecY, ref vecZ);
            m_tfm = Matrix3d.SetCoordinateSystem(box.Center, vecX, vecY, vecZ);

            // The inverse is taken after m_tfm has changed, so it maps into the new ECS.
            GetInversedECS(out Matrix3d invToEcsTfm);
            foreach (var contour in m_listContrours)
            {
                contour.TransformBy(invToEcsTfm);
            }

            // Puts the start point just inside the box, two tolerances along the diagonal from the
            // minimum corner; for a 1000 by 500 box the shift direction is about (0.894, 0.447).
            var planeWrldPt = box.GetMinimumPoint() + box.Diagonal.GetNormal() * KmUtil.dTol * 2;

            m_ptDistribStart = planeWrldPt.TransformBy(invToEcsTfm);
            return true;
        }

        /// <summary>
        /// Empty string when no meta object is bound.
        /// </summary>
        public string GetPartPosition()
        {
            var metaArea = RfMetaObj;
            if (metaArea == null)
            {
                return "";
            }

            return metaArea.PartPosition;
        }

        /// <summary>
        /// Never returns null or an empty string: a missing position becomes a single space.
        /// </summary>
        public string GetMarkName()
        {
            var str = GetPartPosition();
            if (string.IsNullOrEmpty(str))
            {
                str = " ";
            }
            return str;
        }

        public bool GetUseInSpecification()
        {
            return RfMetaObject.GetIncludeInCalc(this.DbEntity);
        }

        /// <summary>
        /// Defaults to per-position calculation when no meta object is bound; the mode itself is
        /// stored on the meta object.
        /// </summary>
        public RfCalculationMode GetCalculationMode()
        {
            var metaArea = RfMetaObj;
            if (metaArea == null)
            {
                return RfCalculationMode.BySeparatePosition;
            }

            return metaArea.CalcMode;
        }

        /// <summary>
        /// Distribution frame to ECS: rotate by m_rReinfRotation about the origin, then translate
        /// to m_ptDistribStart. Callers combine it with the ECS to reach world. Example: rotation
        /// of 90 degrees and start (100,0,0) map local (10,0,0) to (100,10,0).
        /// </summary>
        public Matrix3d GetDistribTfm()
        {
            Matrix3d rot = Matrix3d.Rotation(m_rReinfRotation, Vector3d.ZAxis, Point3d.Origin);
            Matrix3d mov = Matrix3d.Displacement(m_ptDistribStart.GetAsVector());

            return rot.PreMultiplyBy(mov);
        }

        /// <summary>
        /// Both distributions must pass the chain-note test; GetLocalizedMarkNoteTypes uses this to
        /// decide whether Chain is offered.
        /// </summary>
        public bool IsCanBuildChainNote()
        {
            if (!m_horizontalDistrib.IsCanBuildChainNote(null))
                return false;

            if (!m_verticalDistrib.IsCanBuildChainNote(null))
                return false;

            return true;
        }

        /// <summary>
        /// Creates an Area meta object of the given subtype in the group, copies this entity's
        /// settings and calculation mode to it, and binds this entity's project node to it without
        /// selecting it. Returns false for a null group or a failed creation.
        /// </summary>
        internal bool CreateMetaAreaAndBindObject(KmGroup hostGroup, string sSubTypeId)
        {
            if (hostGroup == null) return false;
            var metaObj = hostGroup.CreateRfMetaObject((int)RfMetaObject.eMetaClassId.Area, sSubTypeId) as RfMetaArea;
            if (metaObj == null) return false;
            metaObj.SyncWithObject(this);
            metaObj.SetCalcMode(GetCalculationMode());
            return metaObj.BindObject(this.DbEntity.ProjectNode, false/*bSelect*/);
        }

        /// <summary>
        /// Resolves the bound meta object: first through the cached node GUID, then by asking the
        /// project node for its bound meta object and caching that ID. Any exception gives null, so
        /// callers treat null as unbound.
        /// </summary>
        public RfMetaArea RfMetaObj
        {
            get
            {
                try
                {
                    if (m__guidMO != Guid.Empty)
                    {
                        McProject prj = this.DbEntity.GetProject();
                        if (prj != null)
                        {
                            McPrjNode node = prj.GetNode(m__guidMO) as McPrjNode;
                            if (node != null)
                            {
                                // A new wrapper is built on each call from the node.
                                return new RfMetaArea(node);
                            }
                        }
                    }
                    RfMetaArea metaObj = RfMetaObject.GetBoundMetaObject(this.DbEntity.ProjectNode) as RfMetaArea;
                    if (metaObj != null)
                    {
                        m__guidMO = metaObj.ID.ToGuid();
                    }
                    return metaObj;
                }
                catch { }
                return null;
            }
        }

        public KmGroup HostGroup
        {
            get
            {
                var metaArea = RfMetaObj;
                if (metaArea == null)
                {
                    return null;
                }
                return metaArea.HostGroup;
            }
        }

        /// <summary>
        /// The host view ID is looked up once, and only after the entity has a database ID; later
        /// calls reuse it. The result is null when the ID does not resolve to a KmViewInstance.
        /// </summary>
        public KmViewInstance HostViewInst
        {
            get
            {
                if (m_IdHostView.IsNull)
                {
                    McObjectId viewId;
                    if (!((McObject)this).ID.IsNull && RfUtil.TryGetProjectHostView(this.DbEntity, out viewId))
                    {
                        m_IdHostView = viewId;
                    }
                }

                var hostViewEnt = m_IdHostView.GetObject() as McEntity;
                return hostViewEnt as KmViewInstance;
            }
        }

        /// <summary>
        /// Returns -1 in front and back views. Otherwise the point is taken into the distribution
        /// frame and the distribution that GetProjectionGeometry draws as dots in that view is
        /// asked for the nearest one: Above and Below use the vertical grid, Left and Right the
        /// horizontal grid, with an offset direction per side.
        /// </summary>
        public int GetClosestBarIndexForCurrentProjection(Point3d point)
        {
            if (m_projection == RfProjectionView.Front || m_projection == RfProjectionView.Back)
            {
                return -1;
            }
            this.GetECS(out Matrix3d tfm);

            var rod2WorldTfm = GetDistribTfm();
            // ECS times the distribution frame maps distribution coordinates to world; its inverse
            // brings the picked point into bar coordinates.
            rod2WorldTfm = rod2WorldTfm.PreMultiplyBy(tfm);
            var invTfm = rod2WorldTfm.Inverse();
            var localPt = point.TransformBy(invTfm);

            var res = -1;
            switch (m_projection)
            {
                case RfProjectionView.Above:
                    res = m_verticalDistrib.GetClosestProjectionBarIndex(localPt, m_presentationMode, Vector3d.YAxis);
                    break;
                case RfProjectionView.Below:
                    res = m_verticalDistrib.GetClosestProjectionBarIndex(localPt, m_presentationMode, -Vector3d.YAxis);
                    break;
                case RfProjectionView.Left:
                    res = m_horizontalDistrib.GetClosestProjectionBarIndex(localPt, m_presentationMode, Vector3d.XAxis);
                    break;
                case RfProjectionView.Right:
                    res = m_horizontalDistrib.GetClosestProjectionBarIndex(localPt, m_presentationMode, -Vector3d.XAxis);
                    break;
            }
            return res;
        }

        /// <summary>
        /// Companion of GetClosestBarIndexForCurrentProjection with the same distribution and
        /// offset per view. The centre is found in the distribution frame and mapped to world; the
        /// radius is half the diameter, e.g. 6 for diameter 12. Front and other views return false
        /// with the origin and radius 0.
        /// </summary>
        public bool GetBarParametersForCurrentProjection(int idx, out Point3d center, out double radius)
        {
            center = Point3d.Origin;
            radius = 0.0;
            var queryRes = true;
            switch (m_projection)
            {
                case RfProjectionView.Above:
                    center = m_verticalDistrib.GetProjectionBarLocalCenter(idx, m_presentationMode, Vector3d.YAxis);
                    radius = m_verticalDistrib.Diameter * 0.5;
                    break;
                case RfProjectionView.Below:
                    center = m_verticalDistrib.GetProjectionBarLocalCenter(idx, m_presentationMode, -Vector3d.YAxis);
                    radius = m_verticalDistrib.Diameter * 0.5;
                    break;
                case RfProjectionView.Left:
                    center = m_horizontalDistrib.GetProjectionBarLocalCenter(idx, m_presentationMode, Vector3d.XAxis);
                    radius = m_horizontalDistrib.Diameter * 0.5;
                    break;
                case RfProjectionView.Right:
                    center = m_horizontalDistrib.GetProjectionBarLocalCenter(idx, m_presentationMode, -Vector3d.XAxis);
                    radius = m_horizontalDistrib.Diameter * 0.5;
                    break;
                default:
                    queryRes = false;
                    break;
            }
            if (queryRes)
            {
                this.GetECS(out Matrix3d tfm);
                Matrix3d rod2World = GetDistribTfm().PreMultiplyBy(tfm);
                center = center.TransformBy(rod2World);
            }
            return queryRes;
        }

        /// <summary>
        /// Schematic presentation forces the Front projection. Returns false when the result equals
        /// the current projection.
        /// </summary>
        public bool SetProjectionView(RfProjectionView value)
        {
            if (m_presentationMode == RfPresentationMode.Schematic)
            {
                value = RfProjectionView.Front;
            }

            if (value == m_projection)
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            m_projection = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;

            return true;
        }

        public bool ChangeView(KmViewInstance viewInst)
        {
            return SetHostView(viewInst);
        }

        /// <summary>
        /// A null view is accepted only during copy processing, where it just clears the stored
        /// view. Re-assigning the same view returns early when its KmV already holds this insertion
        /// or the view has no KmV. Otherwise the notes are released by the old view, the entity
        /// moves from the old KmV to the new one, and the new view references the notes.
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst)
        {
            if (viewInst == null)
            {
                if (!KmMain.IsObjectInCopyProcessing(this.ID))
                {
                    return false;
                }
                TryModify();
                m_IdHostView = McObjectId.Null;
                return true;
            }

            var oldView = HostViewInst;
            var newKmViw = viewInst.KmV;
            if (oldView != null)
            {
                if (oldView.ID == viewInst.ID)
                {
                    // A view without KmV counts as already holding the insertion.
                    if (newKmViw == null || (newKmViw != null && newKmViw.ContainsInsertion(this.DbEntity.ProjectNode) > 0))
                    {
                        return true;
                    }
                }

                // Notes are released from the old view before the host changes, while the old view
                // is still known.
                if (!m_horizontalDistrib.MarkNoteID.IsNull)
                {
                    oldView.DereferenceDesignObject(m_horizontalDistrib.MarkNoteID);
                }

                if (!m_verticalDistrib.MarkNoteID.IsNull)
                {
                    oldView.DereferenceDesignObject(m_verticalDistrib.MarkNoteID);
                }
            }

            if (!TryModify())
            {
                return false;
            }

            // A host change forces a rebuild of the drawing on the next OnUpdate.
            m_StateFlags |= RfStateFlags.GeometryChanged;
            if (oldView != null)
            {
                oldView.KmV.RemoveKmObjectById(this.ID, oldView);
            }
            m_IdHostView = viewInst.ID;
            // newKmViw comes from viewInst.KmV. A view without KmV gets no object entry here.
            newKmViw?.AddKmObjectById(this.ID);

            if (!m_horizontalDistrib.MarkNoteID.IsNull)
            {
                viewInst.ReferenceDesignObject(m_horizontalDistrib.MarkNoteID);
            }

            if (!m_verticalDistrib.MarkNoteID.IsNull)
            {
                viewInst.ReferenceDesignObject(m_verticalDistrib.MarkNoteID);
            }

            return true;
        }

        /// <summary>
        /// Only for entities with no host view, in a model or layout document. With no meta object
        /// it finds the closest existing view and group among RF, KM and AC projects, creating
        /// neither, and binds a new Product meta object. With a meta object it picks a working view
        /// from its host group's views in this document. It ends in SetHostView.
        /// </summary>
        public bool TrySetNearestView(KmProject proj)
        {
            if (proj == null)
            {
                return false;
            }

            if (HostViewInst != null)
            {
                return false;
            }
            this.GetECS(out Matrix3d tfm);

            var doc = this.DbEntity.Document;
            if (doc == null)
            {
                return false;
            }

            if (!doc.IsLayout && !doc.IsModel)
            {
                return false;
            }

            // The ECS origin in world is the location used to search for the nearest view.
            var origin = Point3d.Origin.TransformBy(tfm);

            KmViewInstance viewInst = null;
            var metaArea = RfMetaObj;
            if (metaArea == null)
            {
                bool bCreteViewIfNot = false;
                KmGroup group;
                viewInst = proj.GetOrCreateClosestViewInstanceAndGroup(doc, origin,
                                                                       bCreteViewIfNot/*bCreteViewIfNot*/,
                                                                       false/*bCreateGroupIfNot*/,
                                                                       new KmProject.PrjType[] { KmProject.PrjType.RF,
                                                                                                 KmProject.PrjType.KM,
                                                                                                 KmProject.PrjType.AC },
                                                                       out group);
                // No group was found and none is created, so the entity stays unbound.
                if (group == null)
                {
                    return false;
                }
                group.CreateRfObjInsertion(this.DbEntity);
                this.CreateMetaAreaAndBindObject(group, "Product");
            }
            else
            {
                var hostGroup = metaArea.HostGroup;
                if (hostGroup == null)
                {
                    return false;
                }

                var hostViews = hostGroup.GetViewsInstancesByDoc(doc, true);
                viewInst = proj.GetOrCreateWorkingViewInstance(doc, origin,
                                                               false,
                                                               false,
                                                               hostViews,
                                                               hostGroup.ProjType);
            }

            if (viewInst == null)
            {
                return false;
            }

            return SetHostView(viewInst);
        }

        /// <summary>
        /// Renames the mark. NewMark asks the group for the next free number, prefixed by the
        /// subtype prefix. If another meta object already has the new position this entity is
        /// rebound to it; if the current meta object is shared with other insertions a new one is
        /// created for this entity; otherwise the meta object itself takes the new position.
        /// </summary>
        public bool SetPartPosition(string value)
        {
            var metaObj = RfMetaObj;
            if (metaObj == null)
            {
                return false;
            }
            if (value == metaObj.PartPosition)
            {
                return false;
            }

            var hostGroup = metaObj.HostGroup;
            if (hostGroup == null)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }
            // Example: a subtype prefix P and a free position 7 give the value P7; with no subtype
            // data the prefix is empty.
            if (value == Resources.Strings.NewMark)
            {
                var elemId = "";
                RfElementType.RfTypeData subTypeData;
                if (metaObj.TryGetSubType(out subTypeData))
                {
                    elemId = subTypeData.Prefix;
                }
                value = elemId + hostGroup.GetFreePositonForRfMetaObject(metaObj.BaseTypeID, metaObj.SubTypeID).ToString();
            }

            // The current meta object is registered with KmMain as erased before any rebinding.
            KmMain.RegErasedRfMetaObject(metaObj);
            var metaObjExist = hostGroup.GetContainedRfMetaObjectByPosition(value, metaObj.BaseTypeID, metaObj.SubTypeID);
            var bindResult = false;
            if (metaObjExist != null)
            {
                bindResult = metaObjExist.BindObject(this.DbEntity.ProjectNode, true);
            }
            else
            {
                // More than one bound insertion means a rename in place would change the mark of
                // the other insertions as well, so a separate meta object is created instead.
                if (metaObj.GetBoundInsertionsCount(false) > 1)
                {
                    bindResult = CreateMetaAreaAndBindObject(hostGroup, metaObj.SubTypeID);
                    if (bindResult)
                    {
                        // Drops the cached GUID so RfMetaObj resolves the newly bound object.
                        m__guidMO = Guid.Empty;
                        RfMetaObj?.SetPartPosition(value);
                    }
                }
                else
                {
                    bindResult = metaObj.SetPartPosition(value);
                }
            }
            if (bindResult)
            {
                // A successful change only flags the notes; OnUpdate rebuilds them.
                m_StateFlags |= RfStateFlags.MarkNoteChanged;
            }

            return bindResult;
        }

        /// <summary>
        /// Returns false when the value is unchanged, when the setting cannot be stored, or on any
        /// exception. On success the meta object, when present, is asked to recalculate positions
        /// for sets of rods.
        /// </summary>
        public bool SetUseInSpecification(bool value)
        {
            try
            {
                if (value == GetUseInSpecification())
                {
                    return false;
                }

                if (!TryModify())
                {
                    return false;
                }

                if (!RfMetaObject.SetIncludeInCalc(this.DbEntity, value))
                {
                    return false;
                }
                var metaObj = RfMetaObj;
                if (metaObj != null)
                {
                    metaObj.RecalcPositionsForSetOfRods();
                }

                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Changing the flags rebuilds both notes at once, erasing the old note objects.
        /// </summary>
        public bool SetMarkFlags(RfDistributionMarkFlags value)
        {
            if (m_markFlags == value)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_markFlags = value;
            m_StateFlags |= RfStateFlags.MarkNoteChanged;
            RebuildMarkNotes();
            return true;
        }

        /// <summary>
        /// Changing the note kind rebuilds both notes at once, since each kind is a different
        /// object type.
        /// </summary>
        public bool SetMarkNoteType(RfDistributionMarkType value)
        {
            if (m_markNoteType == value)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_markNoteType = value;
            m_StateFlags |= RfStateFlags.MarkNoteChanged;
            RebuildMarkNotes();
            return true;
        }

        /// <summary>
        /// A rotation change flags the geometry and the cut lines; the bars are re-clipped on the
        /// next update.
        /// </summary>
        public bool SetReinforcementRotation(double value)
        {
            if (Util.FEQ(value, m_rReinfRotation))
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            m_rReinfRotation = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;
            m__bUpdateCutLines = true;
            return true;
        }

        /// <summary>
        /// Keeps only distinct contours that are closed after Optimize and SetClosed, converted
        /// into ECS. Returns false without any change when none remain. The new list replaces all
        /// contours, so the placement loop passes the previous ones back in to add to them.
        /// </summary>
        public bool SetContours(ICollection<Polyline3d> contours)
        {
            if (contours == null || contours.Count == 0)
            {
                return false;
            }

            // Duplicates by vertex containment are removed first; the first of each group is kept.
            contours = FilterEqualsPolylines(contours);

            List<Polyline3d> listPlaneContours = new List<Polyline3d>();
            Matrix3d tfm;
            GetInversedECS(out tfm);
            foreach (var contour in contours)
            {
                var temppl = new Polyline3d(contour);
                temppl.Optimize();
                // SetClosed is followed by a closure check within tolerance; contours failing it
                // are skipped.
                temppl.SetClosed(true);
                if (temppl.IsClosed(KmUtil.Tol))
                {
                    temppl.TransformBy(tfm);
                    listPlaneContours.Add(temppl);
                }
            }

            if (listPlaneContours.Count == 0)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_listContrours.Clear();
            m_listContrours.AddRange(listPlaneContours);
            // Offset contours must be recomputed from the new contours.
            m__cachedOffsetContours = null;

            // During placement the ECS origin follows the contour box.
            if (m__bInPlaceMode)
            {
                InitTfmByContoursBound();
            }

            // Runs after the recentring so marker positions use the final ECS.
            InitSketchRodsPositions();
            m_StateFlags |= RfStateFlags.GeometryChanged;
            m__bUpdateCutLines = true;

            return true;
        }

        /// <summary>
        /// The contour is given in world coordinates. It is converted to ECS in place and stored
        /// itself rather than copied, so the caller's object becomes part of the entity.
        /// </summary>
        public bool ReplaceContour(Polyline3d contour, int iIdx)
        {
            if (iIdx < 0 || iIdx >= m_listContrours.Count )
            {
                return false;
            }
            if (contour == null)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            GetInversedECS(out Matrix3d tfm);
            contour.TransformBy(tfm);

            m_listContrours[iIdx] = contour;
            m_StateFlags |= RfStateFlags.GeometryChanged;
            m__bUpdateCutLines = true;
            m__cachedOffsetContours = null;

            return true;
        }

        /// <summary>
        /// Empties the contour list and the offset cache without raising state flags; PlaceObject
        /// calls it before the interactive input.
        /// </summary>
        public bool ClearContours()
        {
            if (m_listContrours.Count == 0)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_listContrours.Clear();
            m__cachedOffsetContours = null;

            return true;
        }

        /// <summary>
        /// Only the drawing order changes, so only the geometry flag is raised.
        /// </summary>
        public bool SetHorizontalOnTop(bool value)
        {
            if (value == m_bHorizontalOnTop)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_bHorizontalOnTop = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;

            return true;
        }

        /// <summary>
        /// The overhang changes the offset contours, hence the cut lines, and the meta object is
        /// synced with the new value.
        /// </summary>
        public bool SetBarOverhang(double value)
        {
            if (Util.FEQ(m_rOverhang, value))
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_rOverhang = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;
            m__bUpdateCutLines = true;

            m__cachedOffsetContours = null;

            SyncWithMetaObject();
            return true;
        }

        /// <summary>
        /// Only stored; OnDraw reads it when building the reinforcement border.
        /// </summary>
        public bool SetShowReinfBorder(bool value)
        {
            if (value == m_bShowReinfBorder)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_bShowReinfBorder = value;

            return true;
        }

        public bool SetShowFormworkBorder(bool value)
        {
            if (value == m_bShowFormworkBorder)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_bShowFormworkBorder = value;

            return true;
        }

        /// <summary>
        /// Switching to Schematic first forces the Front projection. Both distributions then erase
        /// their range objects and recreate them only in Schematic mode.
        /// </summary>
        public bool SetPresentationMode(RfPresentationMode value)
        {
            if (value == m_presentationMode)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            if (value == RfPresentationMode.Schematic)
            {
                SetProjectionView(RfProjectionView.Front);
            }

            m_presentationMode = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;
            m_horizontalDistrib.RebuildRangeObject();
            m_verticalDistrib.RebuildRangeObject();

            return true;
        }

        public bool SetBarViewType(RfBarInstance.ViewType value)
        {
            if (value == m_barViewType)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_barViewType = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;

            return true;
        }

        /// <summary>
        /// The mode is stored on the meta object, so with no meta object nothing changes. When
        /// notes are shown the entity is opened for modification, since note text depends on the
        /// mode through GetMinMaxSpecPositions.
        /// </summary>
        public bool SetCalculationMode(RfCalculationMode value)
        {
            var metaArea = RfMetaObj;
            if (metaArea == null)
            {
                return false;
            }
            var result = metaArea.SetCalcMode(value);
            if (result)
            {
                if (this.MarkFlags != RfDistributionMarkFlags.None)
                {
                    TryModify();
                }
            }
            return result;
        }

        /// <summary>
        /// Input is in world coordinates and is stored in ECS; a point equal within tolerance is
        /// ignored.
        /// </summary>
        public bool SetStartDistribPoint(Point3d value)
        {
            GetInversedECS(out Matrix3d tfm);

            value = value.TransformBy(tfm);

            if (KmUtil.Equ(value, m_ptDistribStart))
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_ptDistribStart = value;

            m_StateFlags |= RfStateFlags.GeometryChanged;
            m__bUpdateCutLines = true;

            return true;
        }

        /// <summary>
        /// Copies settings from a legacy reinforced area: entity properties, contours, start point,
        /// display options, rotation and both distributions. Each distribution sets standard,
        /// class, diameter and step in turn, so each size lookup sees the previous values.
        /// </summary>
        public bool SetParametersFromOldArea(McOrfReinforcedArea oldArea)
        {
            if (oldArea == null)
            {
                return false;
            }

            RfUtil.CopyDbEntity(oldArea.DbEntity, this.DbEntity);
            // DScale is forced to 1 after copying, so GetECS adds no scaling to the copied matrix.
            this.DbEntity.DScale = 1.0;
            SetContours(oldArea.AreaContours);
            SetStartDistribPoint(oldArea.StartPoint);

            var calcMode = oldArea.CalculationMode == CalculationModes.byRunningMeters ?
                RfCalculationMode.ByRunningMeters : RfCalculationMode.BySeparatePosition;

            SetShowReinfBorder(oldArea.IsContourShown);
            SetShowFormworkBorder(oldArea.IsFormworkShown);
            SetBarOverhang(oldArea.Extension);
            SetBarViewType(oldArea.RodsView.ToNewViewType());
            // View modes other than Full and Sketch leave the presentation unchanged.
            if (oldArea.ViewMode == ViewAreaModes.Full)
            {
                SetPresentationMode(RfPresentationMode.FullView);
            }
            else if (oldArea.ViewMode == ViewAreaModes.Sketch)
            {
                SetPresentationMode(RfPresentationMode.Schematic);
            }
            SetCalculationMode(calcMode);
            // The rotation is the angle from the old direction to the X axis, measured about -Z.
            SetReinforcementRotation(oldArea.Direction.GetAngleTo(Vector3d.XAxis, -Vector3d.ZAxis));


            this.HorizontalOnTop = oldArea.IsLengthwiseDistributionOnTop;
            this.HorizontalDistrib.SetParametersFromOldDistr(oldArea.LengthwiseDistribution);
            this.VerticalDistrib.SetParametersFromOldDistr(oldArea.CrossDistribution);

            return true;
        }

        /// <summary>
        /// Toggling a grid also rebuilds the notes, because a Mark note on the vertical grid
        /// depends on whether the horizontal grid is enabled.
        /// </summary>
        public bool SetEnabledDistrib(RfGridDistribDirection dir, bool value)
        {
            var distrib = GetDistribution(dir);
            if (distrib == null)
            {
                return false;
            }
            if (!distrib.SetEnabled(value))
            {
                return false;
            }
            RebuildMarkNotes();
            return true;
        }

        #region Serialization

        /// <summary>
        /// Keyed format, version 2.0. Distributions serialize themselves, and contours are written
        /// as contCount followed by contour_0, contour_1 and so on.
        /// </summary>
        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            if (info == null)
                return hresult.e_InvalidArg;

            info.Add("Major", 2);
            info.Add("Minor", 0);

            info.Add("state", (uint)m_StateFlags);
            info.Add("tfm", m_tfm);
            info.Add("horDistr", m_horizontalDistrib);
            info.Add("verDistr", m_verticalDistrib);
            info.Add("bHorTop", m_bHorizontalOnTop);
            info.Add("rOverh", m_rOverhang);
            info.Add("bShReinfBord", m_bShowReinfBorder);
            info.Add("bShFormBord", m_bShowFormworkBorder);
            info.Add("presMode", (int)m_presentationMode);
            info.Add("viewType", (int)m_barViewType);
            info.Add("rReinfRot", m_rReinfRotation);
            info.Add("ptDistStart", m_ptDistribStart);
            info.Add("markNoteT", (int)m_markNoteType);
            info.Add("markNoteFlag", (int)m_markFlags);

            info.Add("contCount", m_listContrours.Count);
            for (int i = 0; i < m_listContrours.Count; i++)
            {
                info.Add("contour_" + i.ToString(), m_listContrours[i]);
            }

            info.Add("IdHostView", m_IdHostView);

            info.Add("proj", (int)m_projection);

            info.Add("_strID", m__strID);
            return hresult.s_Ok;
        }
        /// <summary>
        /// Every key is required: any missing key fails the load, and only major version 2 is
        /// accepted.
        /// </summary>
        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (info == null)
                return hresult.e_InvalidArg;

            // версия
            int major;
            if (!info.GetValue("Major", out major))
                return hresult.e_Fail;
            int minor;
            if (!info.GetValue("Minor", out minor))
                return hresult.e_Fail;
            if (major != 2)
                return hresult.e_NotImplemented;

            uint state;
            if (!info.GetValue("state", out state))
                return hresult.e_Fail;
            m_StateFlags = (RfStateFlags)state;
            if (!info.GetValue("tfm", out m_tfm))
                return hresult.e_Fail;
            if (!info.GetObject("horDistr", m_horizontalDistrib))
                return hresult.e_Fail;
            if (!info.GetObject("verDistr", m_verticalDistrib))
                return hresult.e_Fail;
            if (!info.GetValue("bHorTop", out m_bHorizontalOnTop))
                return hresult.e_Fail;
            if (!info.GetValue("rOverh", out m_rOverhang))
                return hresult.e_Fail;
            if (!info.GetValue("bShReinfBord", out m_bShowReinfBorder))
                return hresult.e_Fail;
            if (!info.GetValue("bShFormBord", out m_bShowFormworkBorder))
                return hresult.e_Fail;
            int presMode;
            if (!info.GetValue("presMode", out presMode))
                return hresult.e_Fail;
            m_presentationMode = (RfPresentationMode)presMode;
            int viewType;
            if (!info.GetValue("viewType", out viewType))
                return hresult.e_Fail;
            m_barViewType = (RfBarInstance.ViewType)viewType;
            if (!info.GetValue("rReinfRot", out m_rReinfRotation))
                return hresult.e_Fail;
            if (!info.GetValue("ptDistStart", out m_ptDistribStart))
                return hresult.e_Fail;

            int iContourCount;
            if (!info.GetValue("contCount", out iContourCount))
                return hresult.e_Fail;

            int tmpInt;
            if (!info.GetValue("markNoteT", out tmpInt))
                return hresult.e_Fail;
            m_markNoteType = (RfDistributionMarkType)tmpInt;
            if (!info.GetValue("markNoteFlag", out tmpInt))
                return hresult.e_Fail;
            // Read as int and cast through uint, matching the int written by OnMcSerialization.
            m_markFlags = (RfDistributionMarkFlags)(uint)tmpInt;

            // Old contours and cached offsets are discarded before the stored contours are read.
            m_listContrours.Clear();
            m__cachedOffsetContours = null;
            for (int i = 0; i < iContourCount; i++)
            {
                var pl = new Polyline3d();
                if (!info.GetObject("contour_" + i.ToString(), pl))
                    return hresult.e_Fail;

                m_listContrours.Add(pl);
            }

            if (!info.GetValue("IdHostView", out m_IdHostView))
                return hresult.e_Fail;

            if (!info.GetValue("proj", out tmpInt))
                return hresult.e_Fail;
            m_projection = (RfProjectionView)tmpInt;
            if (!info.GetValue("_strID", out m__strID))
            {
                return hresult.e_Fail;
            }

            // Outside any command the stored ID is replaced by this entity's own ID; inside
            // commands such as copy or paste the source ID is kept for PlaceObject and OnEventEx.
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.None)
            {
                if (!((McObject)this).ID.IsNull)
                {
                    m__strID = ((McObject)this).ID.ToString();
                }
            }

            // Cut lines are not persisted, so they are rebuilt from the loaded contours and
            // settings.
            m__bUpdateCutLines = true;
            UpdateCutLines();

            SysFlags |= SysFlag.NoGraphicsCache;
            return hresult.s_Ok;
        }


        /// <summary>
        /// Stream format: versions 3 and 4 share one field order, which must match write; version 4
        /// ends with a version block that is consumed here.
        /// </summary>
        override public hresult read(McStream S)
        {
            // версия
            short Major, Minor;
            if (!S.GetVersion(out Major, out Minor))
                return hresult.e_NotImplemented;
            if (Major != 3 && Major != 4)
                return hresult.e_NotImplemented;

            uint state;
            S.GetUInt32(out state);
            m_StateFlags = (RfStateFlags)state;

            S.GetMatrix(ref m_tfm);
            m_horizontalDistrib.read(S);
            m_verticalDistrib.read(S);
            S.GetBool(out m_bHorizontalOnTop);
            S.GetDouble(out m_rOverhang);
            S.GetBool(out m_bShowReinfBorder);
            S.GetBool(out m_bShowFormworkBorder);
            int presMode;
            S.GetInt(out presMode);
            m_presentationMode = (RfPresentationMode)presMode;
            int viewType;
            S.GetInt(out viewType);
            m_barViewType = (RfBarInstance.ViewType)viewType;
            S.GetDouble(out m_rReinfRotation);
            S.GetPoint(ref m_ptDistribStart);

            int contCount;
            S.GetInt(out contCount);

            m_listContrours.Clear();
            m__cachedOffsetContours = null;
            for (int i = 0; i < contCount; i++)
            {
                var pl = new Polyline3d();
                pl.read(S);
                m_listContrours.Add(pl);
            }

            int tmpVal;

            S.GetInt(out tmpVal);
            m_markNoteType = (RfDistributionMarkType)tmpVal;
            S.GetInt(out tmpVal);
            m_markFlags = (RfDistributionMarkFlags)(uint)tmpVal;

            S.GetId(ref m_IdHostView);

            S.GetInt(out tmpVal);
            m_projection = (RfProjectionView)tmpVal;

            S.GetString(out m__strID);

            if (Major == 4)
            {
                S.ReadVersionBlockEnd();
            }

            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.None)
            {
                if (!((McObject)this).ID.IsNull)
                {
                    m__strID = ((McObject)this).ID.ToString();
                }
            }

            m__bUpdateCutLines = true;
            UpdateCutLines();

            SysFlags |= SysFlag.NoGraphicsCache;

            return hresult.s_Ok;
        }

        /// <summary>
        /// Always writes version 4.0, with fields in the order read expects.
        /// </summary>
        override public hresult write(McStream S)
        {
            // версия
            S.PutVersion(4, 0);

            S.PutUInt32((uint)m_StateFlags);

            S.PutMatrix(m_tfm);
            m_horizontalDistrib.write(S);
            m_verticalDistrib.write(S);
            S.PutBool(m_bHorizontalOnTop);
            S.PutDouble(m_rOverhang);
            S.PutBool(m_bShowReinfBorder);
            S.PutBool(m_bShowFormworkBorder);
            S.PutInt((int)m_presentationMode);
            S.PutInt((int)m_barViewType);
            S.PutDouble(m_rReinfRotation);
            S.PutPoint(m_ptDistribStart);
            S.PutInt(m_listContrours.Count);
            for (int i = 0; i < m_listContrours.Count; i++)
            {
                m_listContrours[i].write(S);
            }

            S.PutInt((int)m_markNoteType);
            S.PutInt((int)m_markFlags);
            S.PutId(m_IdHostView);
            S.PutInt((int)m_projection);
            S.PutString(m__strID);

            S.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        public override bool SupportMcStreamSerialization()
        {
            return true;
        }
        #endregion

        #region Menu Jigs

        /// <summary>
        /// The single context-menu entry runs the view reassignment command.
        /// </summary>
        public override List<ContextMenuItem> GetContextMenu()
        {
            return new List<ContextMenuItem>()
            {
                new ContextMenuItem(Resources.Strings.ReassingView, "stChangeView")
            };
        }

        #endregion Menu Jigs

        #region RfBarseBase Methods

        /// <summary>
        /// The ECS is m_tfm with an extra scaling by 1/DScale about its origin. With DScale 2 and
        /// an identity m_tfm, a stored point 100 units from the origin lands 50 units from it in
        /// world. Always returns true.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = m_tfm;
            var orig = default(Point3d);
            var vecX = default(Vector3d);
            var vecY = default(Vector3d);
            var vecZ = default(Vector3d);
            m_tfm.GetCoordinateSystem(ref orig, ref vecX, ref vecY, ref vecZ);
            var scale = Matrix3d.Scaling(1 / this.DbEntity.DScale, orig);
            tfm = tfm.PreMultiplyBy(scale);
            return true;
        }

        /// <summary>
        /// Inverse of GetECS, used to bring world input into stored coordinates.
        /// </summary>
        private bool GetInversedECS(out Matrix3d tfm)
        {
            var ecsRes = this.GetECS(out Matrix3d ecsTfm);
            tfm = ecsTfm.Inverse();
            return ecsRes;
        }

        /// <summary>
        /// Rebuilds all geometry on each draw. Front view and schematic draw the formwork and
        /// reinforcement borders in ECS plus the bar grid; the other projections draw dot and side
        /// views of the bars. Overlay loops go into the base Contours list, and each item is drawn
        /// with its 1-based index in geomList as its GS marker.
        /// </summary>
        public override void OnDraw(GeometryBuilder dc)
        {
            if (dc == null)
            {
                return;
            }
            dc.Clear();
            // Overlay contours from the previous draw are discarded.
            Contours.Clear();

            var geomList = new List<EntityGeometry>();
            List<Polyline3d> overlayGeom = null;
            var distrTfm = GetDistribTfm();
            if (Projection == RfProjectionView.Front || PresentationMode == RfPresentationMode.Schematic)
            {
                if (m_bShowFormworkBorder)
                {
                    var lineType = RfUtil.GetPMStringParamOrDefault(KmPIDConstants.RF_AREA_FW_LINE_TYPE, "");
                    var weight = RfUtil.GetPMInt32ParamOrDefault(KmPIDConstants.RF_AREA_FW_LINE_WEIGHT, LineWeights.ByObject);
                    var color = RfUtil.GetPMColorParamOrDefault(KmPIDConstants.RF_AREA_FW_COLOR, Colors.ByObject);
                    // The formwork border is the stored contours themselves.
                    foreach (var pl in m_listContrours)
                    {
                        geomList.Add(new EntityGeometry(pl)
                        {
                            Color = color,
                            LineTypeName = lineType,
                            Weight = weight
                        });
                    }
                }

                // GetOffsetContours returns copies, so transforming them below leaves the cache
                // intact.
                var offsetContours = GetOffsetContours();

                if (m_bShowReinfBorder)
                {
                    var lineType = RfUtil.GetPMStringParamOrDefault(KmPIDConstants.RF_AREA_COTOUR_LINE_TYPE, "");
                    var weight = RfUtil.GetPMInt32ParamOrDefault(KmPIDConstants.RF_AREA_COTOUR_LINE_WEIGHT, LineWeights.ByObject);
                    var color = RfUtil.GetPMColorParamOrDefault(KmPIDConstants.RF_AREA_COTOUR_COLOR, Colors.ByObject);
                    foreach (var pl in offsetContours)
                    {
                        geomList.Add(new EntityGeometry(pl)
                        {
                            Color = color,
                            LineTypeName = lineType,
                            Weight = weight
                        });
                    }
                }

                // Borders were drawn in ECS, but the distribution code works in the distribution
                // frame; the offsets are moved there and the resulting bar geometry is moved back.
                var unTfm = distrTfm.Inverse();
                offsetContours.ForEach(x => x.TransformBy(unTfm));

                var distrGeom = GetDistributionsFrontalGeometry(offsetContours, out overlayGeom);

                distrGeom.ForEach(x => x.TransformBy(distrTfm));
                geomList.AddRange(distrGeom);
            }
            else
            {
                var projGeom = GetProjectionGeometry(Projection, BarViewType, out overlayGeom);
                projGeom.ForEach(x => x.TransformBy(distrTfm));
                geomList.AddRange(projGeom);
            }

            // Overlay loops from the distributions are in the distribution frame and are moved to
            // ECS like the drawn geometry.
            if (overlayGeom != null)
            {
                overlayGeom.ForEach(x => x.TransformBy(distrTfm));
                Contours.AddRange(overlayGeom);
            }

            for (int i = 0; i < geomList.Count; ++i)
            {
                var gm = geomList[i];
                dc.Color = gm.Color;
                dc.LineWidth = gm.Weight;
                dc.LineType = gm.LineType;
                dc.LineTypeScale = gm.LineTypeScale;
                dc.DrawGeometry(gm, i + 1);
            }
        }

        /// <summary>
        /// Each view shows one grid as dots and the other from the side; vRes flips the side
        /// offsets when the vertical grid is on top. Both calls also refill the distributions'
        /// projection caches used for picking, and the overlay loops from both are merged into
        /// contours.
        /// </summary>
        private List<EntityGeometry> GetProjectionGeometry(RfProjectionView projection, RfBarInstance.ViewType barView, out List<Polyline3d> contours)
        {
            var resultList = new List<EntityGeometry>();
            var vRes = m_bHorizontalOnTop ? 1.0 : -1.0;
            List<Polyline3d> vDotOverlapGeom = null;
            List<Polyline3d> hDotOverlapGeom = null;
            switch (projection)
            {
                case RfProjectionView.Above:
                    resultList.AddRange(m_verticalDistrib.GetDotProjections(m_presentationMode, barView,
                                                                            Vector3d.YAxis * vRes,
                                                                            out vDotOverlapGeom));
                    resultList.AddRange(m_horizontalDistrib.GetSideProjections(m_presentationMode, barView,
                                                                               -Vector3d.YAxis * vRes,
                                                                               false/*bFlip*/,
                                                                               out hDotOverlapGeom));
                    break;
                case RfProjectionView.Below:
                    resultList.AddRange(m_verticalDistrib.GetDotProjections(m_presentationMode, barView,
                                                                            -Vector3d.YAxis * vRes,
                                                                            out vDotOverlapGeom));
                    resultList.AddRange(m_horizontalDistrib.GetSideProjections(m_presentationMode, barView,
                                                                               Vector3d.YAxis * vRes,
                                                                               true/*bFlip*/,
                                                                               out hDotOverlapGeom));
                    break;
                case RfProjectionView.Left:
                    resultList.AddRange(m_verticalDistrib.GetSideProjections(m_presentationMode, barView,
                                                                             -Vector3d.XAxis * vRes,
                                                                             true/*bFlip*/,
                                                                             out vDotOverlapGeom));
                    resultList.AddRange(m_horizontalDistrib.GetDotProjections(m_presentationMode, barView,
                                                                              Vector3d.XAxis * vRes,
                                                                              out hDotOverlapGeom));
                    break;
                case RfProjectionView.Right:
                    resultList.AddRange(m_verticalDistrib.GetSideProjections(m_presentationMode, barView,
                                                                             Vector3d.XAxis * vRes,
                                                                             false/*bFlip*/,
                                                                             out vDotOverlapGeom));
                    resultList.AddRange(m_horizontalDistrib.GetDotProjections(m_presentationMode, barView,
                                                                              -Vector3d.XAxis * vRes,
                                                                              out hDotOverlapGeom));
                    break;
            }
            contours = new List<Polyline3d>();
            if (vDotOverlapGeom != null)
            {
                contours.AddRange(vDotOverlapGeom);
            }
            if (hDotOverlapGeom != null)
            {
                contours.AddRange(hDotOverlapGeom);
            }
            return resultList;
        }

        /// <summary>
        /// Chooses the lower and upper grids from HorizontalOnTop, builds both in the distribution
        /// frame, and cuts the lower grid's lines by the upper grid's hatches.
        /// </summary>
        private List<EntityGeometry> GetDistributionsFrontalGeometry(List<Polyline3d> offsContours, out List<Polyline3d> overlContours)
        {
            overlContours = new List<Polyline3d>();
            InnerDistribution distrUnderRF;
            InnerDistribution distrOverRF;
            if (m_bHorizontalOnTop)
            {
                distrUnderRF = m_verticalDistrib;
                distrOverRF = m_horizontalDistrib;
            }
            else
            {
                distrUnderRF = m_horizontalDistrib;
                distrOverRF = m_verticalDistrib;
            }

            var geomList = new List<EntityGeometry>();

            // Unsaved entities (null ID) in full view are drawn as simple contours; saved entities
            // and schematic mode use the selected bar view.
            RfBarInstance.ViewType viewType = m_presentationMode == RfPresentationMode.Schematic || !ID.IsNull ? m_barViewType : RfBarInstance.ViewType.SimpleContour;
            List<Polyline3d> hacthesUnderRF, hacthesOverRF;

            var geomUnderRF = distrUnderRF.GetViewGeometry(m_presentationMode, viewType, offsContours, out hacthesUnderRF);
            var geomOverRF = distrOverRF.GetViewGeometry(m_presentationMode, viewType, offsContours, out hacthesOverRF);

            // Hatch cutting is skipped for unsaved entities and when the grids hold more than 200
            // bars together, e.g. 120 + 90 = 210 skips it. In those cases the upper hatches are
            // also left out of the overlay list.
            bool forArea = (distrUnderRF.RfCount + distrOverRF.RfCount) > 200;
            if (ID.IsNull || forArea)
            {
                hacthesOverRF = null;
            }
            if (hacthesOverRF != null && hacthesOverRF.Count > 0)
            {
                geomUnderRF = RfUtil.SimpleLinesCut(geomUnderRF, hacthesOverRF);
            }

            geomList.AddRange(geomUnderRF);
            geomList.AddRange(geomOverRF);

            if (hacthesUnderRF != null)
            {
                overlContours.AddRange(hacthesUnderRF);
            }

            if (hacthesOverRF != null)
            {
                overlContours.AddRange(hacthesOverRF);
            }

            return geomList;
        }

        /// <summary>
        /// Skips entities whose project check fails. A non-identity transform is folded into m_tfm;
        /// contours stay in ECS and follow it. Saved entities flag the geometry and register their
        /// dependents, and mark notes may move. Exceptions are swallowed, and the transform is
        /// reported for copy tracking in every case.
        /// </summary>
        public override void OnTransform(Matrix3d tfm)
        {
            if (!this.IsProjectOk)
            {
                return;
            }
            try
            {
                if (!tfm.IsIdentity())
                {
                    // The box before the change decides whether the notes move with the entity.
                    var boxBefore = this.DbEntity.BoundingBox.GetOrthogonal();
                    TryModify();
                    m_tfm = m_tfm.PreMultiplyBy(tfm);
                    if (!this.ID.IsNull)
                    {
                        m_StateFlags |= RfStateFlags.GeometryChanged;
                        KmMain.RegObjectToUpdateAllDependedObjects(this.ID);
                    }
                    TryTransformMarkNotes(boxBefore, tfm);
                }
            }
            catch { }
            KmMain.ReportNewTfmForCopiedObject(this.ID, ref tfm);
        }

        /// <summary>
        /// Moves mark notes with the entity only when it is saved, has at least one note and a host
        /// view outside a group operation, and its new box is disjoint in plan from the old one
        /// within 0.0001. Notes outside a document or inside a group operation are left where they
        /// are.
        /// </summary>
        private void TryTransformMarkNotes(BoundBlock boxBefore, Matrix3d tfm)
        {
            if (this.ID.IsNull)
            {
                return;
            }
            if (boxBefore == null)
            {
                return;
            }
            var markNoteArr = new[] { m_horizontalDistrib.MarkNoteID.GetObjectOfType<McNotePosition>(),
                                      m_verticalDistrib.MarkNoteID.GetObjectOfType<McNotePosition>() };

            if (markNoteArr[0] == null && markNoteArr[1] == null)
            {
                return;
            }

            var viwInst = this.HostViewInst;
            if (viwInst == null)
            {
                return;
            }

            if (McObjectManager.IsInGroupOperation(viwInst.ID))
            {
                return;
            }

            var boxAfter = this.DbEntity.BoundingBox.GetOrthogonal();

            // Если box объекта не изменилась выходим
            if (!boxBefore.IsDisjoint_XOY(boxAfter, 0.0001))
            {
                return;
            }

            foreach (var markNote in markNoteArr)
            {
                if (markNote == null)
                    continue;
                if (!markNote.DbEntity.DocumentID.IsNull && !McObjectManager.IsInGroupOperation(markNote.ID))
                {
                    markNote.DbEntity.Transform(tfm);
                }
            }
        }

        #endregion RfBarseBase Methods

        #region Events Handlers

        /// <summary>
        /// Opens the entity for modification and returns true whatever the underlying call does.
        /// </summary>
        public bool TryModify()
        {
            ((McEntity)this).TryModify(0);
            return true;
        }

        /// <summary>
        /// Deferred update: refresh cut lines when dirty, rebuild notes when MarkNoteChanged is
        /// set, and on GeometryChanged redraw the host view (joints excluded), queue dependent
        /// updates, move the notes and clear the flag.
        /// </summary>
        public override hresult OnUpdate()
        {
            UpdateCutLines();

            if ((m_StateFlags & RfStateFlags.MarkNoteChanged) != 0)
            {
                RebuildMarkNotes();
            }

            if ((m_StateFlags & RfStateFlags.GeometryChanged) != 0)
            {
                this.DbEntity.AddChangesFlags(2u);
                if (!ID.IsNull)
                {
                    var viwInst = HostViewInst;
                    if (viwInst != null && !(viwInst is KmJointInstance))
                    {
                        viwInst.Redraw();
                    }
                }
                KmMain.RegObjectToUpdateAllDependedObjects(this.ID);
                UpdateMarkNotes();
                TryModify();
                m_StateFlags &= ~RfStateFlags.GeometryChanged;
            }
            return hresult.s_Ok;
        }

        /// <summary>
        /// Skipped during interactive placement; otherwise both notes are erased and recreated and
        /// MarkNoteChanged is cleared.
        /// </summary>
        public void RebuildMarkNotes()
        {
            if (m__bInPlaceMode)
            {
                return;
            }
            m_horizontalDistrib.RebuildMarkNote();
            m_verticalDistrib.RebuildMarkNote();
            TryModify();
            m_StateFlags &= ~RfStateFlags.MarkNoteChanged;
        }

        /// <summary>
        /// Called for objects carrying a reactor to this entity, i.e. range objects and mark notes.
        /// A change queues a dependent update; an erase drops the matching note ID, and when
        /// neither grid keeps a note the mark flags fall back to None.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool erased)
        {
            if (ent == null || ent.ID.IsNull)
            {
                return;
            }
            if (!erased)
            {
                KmMain.RegObjectToUpdateDependedObject(this.ID, ent.ID);
                return;
            }
            m_horizontalDistrib.RemoveMarkNoteID(ent.ID);
            m_verticalDistrib.RemoveMarkNoteID(ent.ID);
            if (m_horizontalDistrib.MarkNoteID.IsNull && m_verticalDistrib.MarkNoteID.IsNull)
            {
                SetMarkFlags(RfDistributionMarkFlags.None);
            }
        }

        /// <summary>
        /// Uses the parameter from the nearer grid; on a tie the vertical grid wins.
        /// </summary>
        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            var horParam = m_horizontalDistrib.OnGetParamAtPoint(pnt, out double rHorDist);
            var verParam = m_verticalDistrib.OnGetParamAtPoint(pnt, out double rVerDist);
            if (rHorDist < rVerDist)
            {
                return horParam;
            }
            return verParam;
        }

        /// <summary>
        /// Param.Data 1 routes to the horizontal grid and 2 to the vertical grid, as
        /// InnerDistribution.OnGetParamAtPoint sets it; other values go to the base class.
        /// </summary>
        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            if (param == null || param.ID != this.ID)
            {
                return hresult.e_Fail;
            }
            if (param.Data == 1)
            {
                return m_horizontalDistrib.OnGetPointAtParam(ref pnt, param, ref geom);
            }
            if (param.Data == 2)
            {
                return m_verticalDistrib.OnGetPointAtParam(ref pnt, param, ref geom);
            }
            return base.OnGetPointAtParam(ref pnt, param, ref geom);
        }

        /// <summary>
        /// Only saved entities in schematic mode have range objects to update.
        /// </summary>
        private bool UpdateRangeObjects()
        {
            bool bIsModified = false;
            if (this.ID.IsNull)
            {
                return false;
            }

            if (m_presentationMode != RfPresentationMode.Schematic)
            {
                return false;
            }

            var contourList = GetOffsetContours();

            bIsModified |= m_horizontalDistrib.UpdateRangeObject(contourList);
            bIsModified |= m_verticalDistrib.UpdateRangeObject(contourList);
            return bIsModified;
        }

        private void UpdateMarkNotes()
        {
            if (this.ID.IsNull)
            {
                return;
            }
            m_horizontalDistrib.UpdateMarkNotePosition();
            m_verticalDistrib.UpdateMarkNotePosition();
        }

        /// <summary>
        /// Results are ORed, so any change reports true.
        /// </summary>
        public bool UpdateAllDependedObjects()
        {
            bool bIsModified = false;

            bIsModified |= m_horizontalDistrib.UpdateAllDependedObjects();
            bIsModified |= m_verticalDistrib.UpdateAllDependedObjects();

            bIsModified |= UpdateRangeObjects();

            return bIsModified;
        }

        /// <summary>
        /// Only the objects named in the set are refreshed.
        /// </summary>
        public bool UpdateDependedObjects(HashSet<McObjectId> objsSet)
        {
            bool isModified = false;

            isModified |= m_horizontalDistrib.UpdateDependedObjects(objsSet);
            isModified |= m_verticalDistrib.UpdateDependedObjects(objsSet);

            return isModified;
        }

        /// <summary>
        /// Keeps the first of each group of duplicates, comparing each candidate with every kept
        /// polyline.
        /// </summary>
        private static ICollection<Polyline3d> FilterEqualsPolylines(ICollection<Polyline3d> plines)
        {
            var resPolys = new List<Polyline3d>();

            foreach (Polyline3d pl1 in plines)
            {
                if (resPolys.Any(pl2 => IsEqualByPoints(pl1, pl2)))
                {
                    continue;
                }

                resPolys.Add(pl1);
            }

            return resPolys;
        }

        /// <summary>
        /// One-way test: true when every vertex of pl1 lies on pl2 within tolerance; pl2's vertices
        /// are not checked against pl1.
        /// </summary>
        private static bool IsEqualByPoints(Polyline3d pl1, Polyline3d pl2)
        {
            foreach (var pt1 in pl1.Points)
            {
                if (!pl2.IsOn(pt1, KmUtil.Tol))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Unsaved entities in schematic mode skip the rebuild; otherwise it runs only while the
        /// dirty flag is set and then clears it.
        /// </summary>
        private void UpdateCutLines()
        {
            if (m_presentationMode == RfPresentationMode.Schematic)
            {
                if (ID.IsNull)
                    return;
            }
            if (!m__bUpdateCutLines)
            {
                return;
            }

            var contourList = GetOffsetContoursForDistrib();

            m_horizontalDistrib.UpdateCutLines(contourList);
            m_verticalDistrib.UpdateCutLines(contourList);

            m__bUpdateCutLines = false;
        }

        /// <summary>
        /// Offset contours moved from ECS into the distribution frame, where bar lines are
        /// computed.
        /// </summary>
        private List<Polyline3d> GetOffsetContoursForDistrib()
        {
            var contourList = GetOffsetContours();
            var tfm = GetDistribTfm().Inverse();
            foreach (var pl in contourList)
            {
                pl.TransformBy(tfm);
            }
            return contourList;
        }

        /// <summary>
        /// Returns fresh copies of the cached offsets. An empty offset result is not cached, so it
        /// is recomputed on every call.
        /// </summary>
        private List<Polyline3d> GetOffsetContours()
        {
            if (m__cachedOffsetContours == null)
            {
                m__cachedOffsetContours = CalculateOffsetContours(m_listContrours, this.BarOverhang);
                if (m__cachedOffsetContours.Count == 0)
                {
                    m__cachedOffsetContours = null;
                }
            }

            var resList = new List<Polyline3d>();
            if (m__cachedOffsetContours != null)
            {
                foreach (var pl in m__cachedOffsetContours)
                {
                    resList.Add(new Polyline3d(pl));
                }
            }
            return resList;
        }

        /// <summary>
        /// Returns the positions for a grid's note text: first and last, a single value, or null.
        /// Sets of rods use numbers stored on the meta object; running-meter mode gives 1, or 2 for
        /// the vertical grid when the bar sizes differ; otherwise the horizontal length groups take
        /// 1..h and the vertical ones h+1..h+v, so 3 and 2 groups give {1,3} and {4,5}.
        /// </summary>
        private int[] GetMinMaxSpecPositions(InnerDistribution distrib)
        {
            if (distrib == null)
            {
                return null;
            }

            var metaArea = RfMetaObj;
            if (metaArea != null && metaArea.IsSetOfRods)
            {
                var barEntries = metaArea.GetRfBarEntriesWPositions();
                var positions = new List<int>();
                var distrIdx = distrib.m__dirEnum.ToDistrIdx();
                foreach (var entry in barEntries)
                {
                    // Entries of the other grid and non-numeric positions are ignored.
                    if (entry.m_iDistribIdx == distrIdx && int.TryParse(entry.m_position, out int pos))
                    {
                        positions.Add(pos);
                    }
                }
                positions.Sort();
                if (positions.Count == 0)
                {
                    return null;
                }
                var minPos = positions[0];
                if (positions.Count == 1)
                {
                    return new[] { minPos };
                }
                var maxPos = positions[positions.Count - 1];
                return new[] { minPos, maxPos };
            }

            if (GetCalculationMode() == RfCalculationMode.ByRunningMeters)
            {
                InnerDistribution otherDistrib;
                bool bIsHorizontal;
                if (distrib == m_horizontalDistrib)
                {
                    bIsHorizontal = true;
                    otherDistrib = m_verticalDistrib;
                }
                else
                {
                    bIsHorizontal = false;
                    otherDistrib = m_horizontalDistrib;
                }

                // Same standard, class and diameter means both grids share position 1.
                if (distrib.RfStandard == otherDistrib.RfStandard &&
                    distrib.RfClass == otherDistrib.RfClass &&
                    Util.FEQ(distrib.Diameter, otherDistrib.Diameter))
                {
                    return new[] { 1 };
                }
                if (!bIsHorizontal)
                {
                    return new[] { 2 };
                }
                return new[] { 1 };
            }

            // Disabled grids give an empty length map, so they add no positions.
            var horMap = m_horizontalDistrib.GetCutBarsLengthsMap();
            if (distrib == m_horizontalDistrib)
            {
                return new[] { 1, horMap.Count };
            }

            var verMap = m_verticalDistrib.GetCutBarsLengthsMap();
            return new[] { horMap.Count + 1, horMap.Count + verMap.Count };
        }

        /// <summary>
        /// XOR of all contours turns nested contours into holes, so a contour inside another cuts
        /// it out. Each resulting area is offset by rOffset, and the offset loops are listed outer
        /// loop first, then its holes.
        /// </summary>
        private static List<Polyline3d> CalculateOffsetContours(IEnumerable<Polyline3d> contours, double rOffset)
        {
            var resList = new List<Polyline3d>();
            var cutter = new McHoledAreaCutter();
            cutter.SetTolerance(KmUtil.Tol);

            ICollection<LocationLoops> holedAreas = new List<LocationLoops>();
            foreach (var contour in contours)
            {
                holedAreas = cutter.Xor(holedAreas, contour);
            }

            ICollection<LocationLoops> offsetAreas = new List<LocationLoops>();
            foreach (var holedArea in holedAreas)
            {
                offsetAreas = OffsetHoledArea(holedArea, rOffset, KmUtil.Tol, offsetAreas);
            }

            foreach (var offsetArea in offsetAreas)
            {
                resList.Add(offsetArea.External);
                resList.AddRange(offsetArea.Internal);
            }
            return resList;
        }

        /// <summary>
        /// Signs are adjusted by winding. A clockwise outer loop negates rOffset, the outer loop is
        /// offset by the negated value, and a hole uses the adjusted value when it winds the same
        /// way as the outer loop or its negation otherwise. E.g. rOffset 50 with a
        /// counter-clockwise outer loop: outer -50, same-winding hole +50, opposite-winding hole
        /// -50.
        /// </summary>
        private static ICollection<LocationLoops> OffsetHoledArea(LocationLoops holedArea, double rOffset, Tolerance tol, IEnumerable<LocationLoops> offsetedHoledAreas)
        {
            var cutter = new McHoledAreaCutter();
            var vExtNormal = default(Vector3d);
            bool bExtClockWise = holedArea.External.IsClockWise(ref vExtNormal, tol);
            if (bExtClockWise)
            {
                rOffset = -rOffset;
            }

            var offsetList = GetFilteredTrimmedOffset(holedArea.External, -rOffset, tol);
            if (offsetList == null)
            {
                // A non-planar outer loop adds nothing, and the accumulated areas are returned
                // unchanged.
                return new List<LocationLoops>(offsetedHoledAreas);
            }

            var vIntNormal = default(Vector3d);
            foreach (var innerContour in holedArea.Internal)
            {
                bool bIntClockWise = innerContour.IsClockWise(ref vIntNormal, tol);
                double rIntOffset = bExtClockWise == bIntClockWise ? rOffset : -rOffset;
                var innerOffsets = GetFilteredTrimmedOffset(innerContour, rIntOffset, tol);
                if (innerOffsets != null)
                {
                    offsetList.AddRange(innerOffsets);
                }
            }

            // Starts from the areas collected in previous calls and XORs each new loop into them.
            ICollection<LocationLoops> resAreas = new List<LocationLoops>(offsetedHoledAreas);
            foreach (var pl in offsetList)
            {
                resAreas = cutter.Xor(resAreas, pl);
            }
            return resAreas;
        }

        /// <summary>
        /// Null for non-planar input; otherwise the closed pieces of the trimmed offset, taken in
        /// the polyline's own plane.
        /// </summary>
        private static List<Polyline3d> GetFilteredTrimmedOffset(Polyline3d pline, double rDist, Tolerance tol)
        {
            if (!pline.IsPlanar(out Plane3d plane, tol))
            {
                return null;
            }

            var offsetData = new Polyline3d.PolylineOffsetData()
            {
                Distance = rDist,
                ExtensionType = GeOffsetCrvExtType.Extend,
                Tolerance = tol,
                Normal = plane.Normal
            };
            pline.GetTrimmedOffset(offsetData);

            var resList = new List<Polyline3d>();
            foreach (Polyline3d pl in offsetData.Result)
            {
                if (pl.IsClosed(tol))
                {
                    resList.Add(pl);
                }
            }
            return resList;
        }

        /// <summary>
        /// Clips items to the area bounded by the contours, with XOR so holes are excluded, and
        /// returns only the inside parts.
        /// </summary>
        private static ICollection<EntityGeometry> CutGeometry(ICollection<EntityGeometry> items, ICollection<Polyline3d> contours)
        {
            var cutter = new McHoledAreaCutter();
            ICollection<LocationLoops> holedAreas = new List<LocationLoops>();
            foreach (var contour in contours)
            {
                holedAreas = cutter.Xor(holedAreas, contour);
            }

            var cutParams = new CutterParameters();
            cutParams.CreateOutside = false;
            cutParams.CreateInside = true;

            ICollection<EntityGeometry> innerGeom = null;
            ICollection<EntityGeometry> outerGeom = null;
            cutter.Cut(items, holedAreas, ref outerGeom, ref innerGeom, cutParams);
            return innerGeom;
        }

        /// <summary>
        /// Contour vertex grips exist only in front and schematic views. A red grip moves the
        /// distribution start, and a red popup grip seven grid steps along the rotated bar X axis
        /// turns the grid by the drag angle. Grip points from both grids follow, and every grip
        /// within one grid step of the start point is removed.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            if (info == null)
            {
                return false;
            }

            var gripList = new List<McBaseGrip>();
            if (m_projection == RfProjectionView.Front || m_presentationMode == RfPresentationMode.Schematic)
            {
                var contourList = GetECSContours();
                for (int i = 0; i < contourList.Count; ++i)
                {
                    foreach (var grip in McContourSmartGrip<RfAreaInstance>.GetGrips4Contour(contourList[i], i, 0, MoveContourGrip))
                    {
                        gripList.Add(grip);
                    }
                }
            }

            this.GetECS(out Matrix3d tfm);
            var ptStart = m_ptDistribStart.TransformBy(tfm);
            var distribSmartGrip = new McSmartGrip<RfAreaInstance>(ptStart);
            distribSmartGrip.Color = Color.Red;
            distribSmartGrip.MoveGrip = (RfAreaInstance obj, McBaseGrip grip, Vector3d offset) =>
            {
                obj.SetStartDistribPoint(grip.Position + offset);
            };

            var rotTfm = Matrix3d.Rotation(m_rReinfRotation, Vector3d.ZAxis, Point3d.Origin);
            var vRotDir = Vector3d.XAxis;
            vRotDir = vRotDir.TransformBy(rotTfm);
            vRotDir = vRotDir.TransformBy(tfm);
            vRotDir = vRotDir.GetNormal();
            // The rotation grip's alternative position is the start point itself.
            var rotGrip = new McSmartGrip<RfAreaInstance>(ptStart + vRotDir * info.GripGridStep * 7);
            rotGrip.Appearance = McBaseGrip.GripAppearance.PopupMenu;
            rotGrip.AltPosition = ptStart;
            rotGrip.Color = Color.Red;
            rotGrip.MoveGrip = (RfAreaInstance obj, McBaseGrip grip, Vector3d offset) =>
            {
                // The angle from the drag offset to the current grid direction, measured about -Z,
                // is added to the stored rotation.
                var rotOffset = offset.GetAngleTo(vRotDir, -Vector3d.ZAxis);
                obj.SetReinforcementRotation(obj.m_rReinfRotation + rotOffset);
            };
            info.AppendGrip(rotGrip);

            m_horizontalDistrib.GetGripPoints(gripList);
            m_verticalDistrib.GetGripPoints(gripList);
            gripList.RemoveAll(g => g.Position.DistanceTo(ptStart) < info.GripGridStep);

            foreach (var grip in gripList)
            {
                info.AppendGrip(grip);
            }

            info.AppendGrip(distribSmartGrip);
            return true;
        }

        /// <summary>
        /// Grip callback: clones the stored contour into world, lets the smart grip move it, then
        /// stores it back through ReplaceContour and updates the entity.
        /// </summary>
        private void MoveContourGrip(RfAreaInstance obj, McBaseGrip grip, Vector3d offset)
        {
            var oldContGrip = grip as McContourSmartGrip<RfAreaInstance>;
            if (oldContGrip == null)
            {
                return;
            }
            var tempPl = (Polyline3d)obj.m_listContrours[oldContGrip.IndexContour].Clone();
            obj.GetECS(out Matrix3d ecstfm);
            tempPl.TransformBy(ecstfm);
            if (!oldContGrip.SmartMouseMove(obj, tempPl, offset))
            {
                return;
            }

            obj.ReplaceContour(tempPl, oldContGrip.IndexContour);
            obj.DbEntity.Update();
        }

        /// <summary>
        /// Entities without a project node are bound first. Subtype and specification setting come
        /// from the source entity named by m__strID when it still exists, otherwise Product and
        /// true; the entity is inserted into the current RF working group and, with notes enabled,
        /// flagged for a note rebuild. Existing contours are then cleared and the interactive input
        /// runs.
        /// </summary>
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            if (this.DbEntity.ProjectNode == null)
            {
                var elemID = "Product";
                var useInSpecification = true;
                if (!String.IsNullOrEmpty(m__strID))
                {
                    McObjectId objId = McObjectId.Parse(m__strID);
                    var copyObj = objId.GetObjectOfType<RfAreaInstance>();
                    if (copyObj != null)
                    {
                        var metaObj = copyObj.RfMetaObj;
                        if (metaObj != null)
                        {
                            elemID = metaObj.SubTypeID;
                        }

                        useInSpecification = copyObj.GetUseInSpecification();
                    }
                }

                var proj = KmProject.GetCurrent();
                var hostGroup = proj.GetWorkingGroup(true, proj.CorrectProjType(KmProject.PrjType.RF));
                if (hostGroup == null)
                {
                    return hresult.e_Fail;
                }
                if (this.DbEntity.Document == null)
                {
                    McObjectManager.Add2Document(this.DbEntity);
                }

                hostGroup.CreateRfObjInsertion(this.DbEntity);
                if (!CreateMetaAreaAndBindObject(hostGroup, elemID))
                {
                    return hresult.e_Fail;
                }

                this.SetUseInSpecification(useInSpecification);

                if (this.MarkFlags != RfDistributionMarkFlags.None)
                {
                    TryModify();
                    m_StateFlags |= RfStateFlags.MarkNoteChanged;
                }
            }

            ClearContours();
            return PlaceObject();
        }

        /// <summary>
        /// Brackets the placement with the in-place flag and clears it once _PlaceObject returns.
        /// </summary>
        public override hresult PlaceObject()
        {
            this.m__bInPlaceMode = true;
            var placeRes = _PlaceObject();
            this.m__bInPlaceMode = false;
            return placeRes;

        }

        /// <summary>
        /// Runs the contour input. It fails when the entity left the document during input, and
        /// erases the entity when no contour was given. The host view is then chosen at the ECS
        /// origin; a joint host also takes the entity as an add-on and gives it its object scale.
        /// </summary>
        private hresult _PlaceObject()
        {
            // Добавляем объект в текущий документ
            if (!McObjectManager.Add2Document(DbEntity))
            {
                return hresult.e_Fail;
            }
            InputJig.PropertyInpector.SetSource(this);
            InputJig.PropertyInpector.UpdateProperties();

            var placementState = new AreaPlacementMode(this);
            placementState.RunMode();

            if (this.DbEntity.DocumentID.IsNull)
            {
                return hresult.e_Fail;
            }

            if (m_listContrours.Count == 0)
            {
                this.DbEntity.Erase();
                return hresult.e_Fail;
            }

            this.GetECS(out Matrix3d tfm);
            var hostView = RfUtil.OnEndSelectView(Point3d.Origin.TransformBy(tfm));
            SetHostView(hostView);
            if (hostView is KmJointInstance)
            {
                (hostView as KmJointInstance).AppendAddonObject(this.ID);
                this.DbEntity.Scale = (hostView as KmJointInstance).ObjectScale;
            }

            TryModify();
            m_StateFlags |= RfStateFlags.GeometryChanged;
            return hresult.s_Ok;
        }

        /// <summary>
        /// Unsaved entities reject events. Duplicated sets m__strID to this entity's own ID;
        /// ScaleChanged also copies the scale to the notes; Regenerate refills the projection
        /// caches.
        /// </summary>
        public override hresult OnEvent(Events ev, object param)
        {
            if (this.ID.IsNull)
            {
                return hresult.e_Fail;
            }

            switch (ev)
            {
                case Events.Rebuild:
                    m_StateFlags |= RfStateFlags.GeometryChanged;
                    break;
                case Events.ScaleChanged:
                    m_StateFlags |= RfStateFlags.GeometryChanged;
                    m_horizontalDistrib.OnScaleChanged();
                    m_verticalDistrib.OnScaleChanged();
                    break;
                case Events.Duplicated:
                    m__strID = this.ID.ToString();
                    break;
                case Events.Regenerate:
                    TryRebuildProjectionCache();
                    break;
                default:
                    break;
            }
            return hresult.s_Ok;
        }

        /// <summary>
        /// Projection caches are filled only as a side effect of GetProjectionGeometry; this
        /// refills them so picking in side views has geometry. Skipped for unsaved entities, in
        /// front view, or when either cache already holds items.
        /// </summary>
        private void TryRebuildProjectionCache()
        {
            if (ID.IsNull)
            {
                return;
            }
            if (m_projection == RfProjectionView.Front)
            {
                return;
            }

            if (m_horizontalDistrib.CachedGeomCount > 0 || m_verticalDistrib.CachedGeomCount > 0)
            {
                return;
            }
            GetProjectionGeometry(m_projection, m_barViewType, out var contours);
        }

        /// <summary>
        /// On transfer: entities whose project check fails against the source are queued for
        /// erasure. A paste into a sheet other than the active one is left alone. Otherwise the
        /// entity counts as copied when it has no project node, or when no host view ID is stored
        /// and the resolved view is missing or in another document; copies drop their node and view
        /// and register as copied, others are redrawn and registered as cut. m__strID then takes
        /// the new ID.
        /// </summary>
        public override hresult OnEventEx(EventsEx ev, object param1, object param2)
        {
            switch (ev)
            {
                case EventsEx.Transfered:
                    if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID))
                    {
                        KmMain.RegObjectToEnsureErasing(this.ID);
                        return hresult.e_Unexpected;
                    }

                    if (McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.Paste && McDocumentsManager.GetActiveSheet() != DbEntity.Document)
                    {
                        break;
                    }

                    // Если MetaObj отсутствует или вид не найден в этом документе, объект регистрируется как скопированный
                    bool bRegAsCopied = this.DbEntity.ProjectNode == null;
                    KmViewInstance viwInst = null;
                    if (!bRegAsCopied && m_IdHostView.IsNull)
                    {
                        viwInst = HostViewInst;
                        if (viwInst == null || viwInst.DbEntity.DocumentID != this.DbEntity.DocumentID)
                        {
                            bRegAsCopied = true;
                        }
                    }

                    if (bRegAsCopied)
                    {
                        var prjNode = this.DbEntity.ProjectNode;
                        if (prjNode != null)
                        {
                            var parentNode = prjNode.Parent;
                            if (parentNode != null)
                            {
                                // Erases the parent node when there is one, else the node itself.
                                parentNode.Erase(false);
                            }
                            else
                            {
                                prjNode.Erase(false);
                            }
                        }
                        m_IdHostView = McObjectId.Null;
                        Matrix3d tfm = Matrix3d.Identity;
                        KmMain.RegCopiedObject(m__strID, this.ID, ref tfm);
                    }
                    else
                    {
                        if (viwInst != null)
                        {
                            viwInst.Redraw();
                        }
                        else if (TryModify())
                        {
                            m_StateFlags |= RfStateFlags.GeometryChanged;
                        }
                        KmMain.RegCutObject(m__strID, this.ID);
                    }

                    m__strID = this.ID.ToString();
                    return hresult.s_Ok;

                default:
                    break;
            }

            return base.OnEventEx(ev, param1, param2);
        }

        #endregion Events Handlers

        #region Explode

        /// <summary>
        /// Explodes into real bars only in the front full view; other projections and schematic
        /// mode clear the entity's contour list and use the base explode. Bars come from each
        /// grid's clipped axes, are added under the meta object's host group or the current working
        /// group, moved to world, and given this host view and specification setting.
        /// </summary>
        public override List<McDbEntity> OnExplode()
        {
            if (this.Projection != RfProjectionView.Front)
            {
                this.ClearSelfContoursList();
                return base.OnExplode();
            }

            if (this.PresentationMode == RfPresentationMode.Schematic)
            {
                this.ClearSelfContoursList();
                return base.OnExplode();
            }

            this.GetECS(out Matrix3d tfm);
            // Distribution frame to world, applied to every bar produced below.
            var toSpaceTfm = this.GetDistribTfm().PreMultiplyBy(tfm);

            var rfList = new List<RfBarInstance>();
            rfList.AddRange(m_horizontalDistrib.OnExplode());
            rfList.AddRange(m_verticalDistrib.OnExplode());

            var metaArea = RfMetaObj;
            var proj = KmProject.GetCurrent();
            var hostGroup = metaArea != null ? RfMetaObj.HostGroup : proj.GetWorkingGroup(false, KmProject.PrjType.ByContext);
            var doc = this.DbEntity.Document;
            RfUtil.AddRfBarsToProject(rfList, doc, hostGroup);

            var useInSpec = this.GetUseInSpecification();

            var hostViw = this.HostViewInst;
            var resList = new List<McDbEntity>();
            foreach (var rf in rfList)
            {
                var ent = rf.DbEntity;
                ent.Transform(toSpaceTfm);
                resList.Add(ent);
                if (hostViw != null)
                {
                    rf.SetHostView(hostViw);
                }

                rf.SetUseInSpecification(useInSpec);
            }

            return resList;
        }

        #endregion Explode

        #region Erase Event

        /// <summary>
        /// Registers the meta object with KmMain's erased list, then stops during move and copy so
        /// the view entry and child objects stay. Otherwise the host view is redrawn and leaves
        /// this entity, and both grids erase their range objects and notes.
        /// </summary>
        public override void OnErase()
        {
            KmMain.RegErasedRfMetaObject(this.RfMetaObj);
            if (((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.MoveCopy) != 0))
            {
                return;
            }

            var hostView = this.HostViewInst;
            if (null != hostView)
            {
                hostView.Redraw();
                var kmView = hostView.KmV;
                if (kmView != null)
                {
                    kmView.RemoveKmObjectById(this.ID, hostView);
                }
            }

            m_horizontalDistrib.OnErase();
            m_verticalDistrib.OnErase();
        }

        #endregion Erase Event

        #region IMcDynamicProperties interface

        /// <summary>
        /// exclusive is true, so only these properties are shown: area-level ones first, then each
        /// grid's.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;
            var mainPropList = new List<McDynamicProperty>()
            {
                GetProperty("showVerticalDistrib"),
                GetProperty("showHorizontalDistrib"),
                GetProperty("distribPriority"),
                GetProperty("rfBarOverh"),
                GetProperty("showReinfBorder"),
                GetProperty("showFormworkBorder"),
                GetProperty("Projection"),
                GetProperty("presentation"),
                GetProperty("barView"),
                GetProperty("CutMode"),
                GetProperty("rfCalcMode"),
                GetProperty("rfMarkType"),
                GetProperty("MarkNoteType"),
                GetProperty("prtpos"),
                GetProperty("rfUseInSpec")
            };

            mainPropList.AddRange(m_horizontalDistrib.GetProperties());
            mainPropList.AddRange(m_verticalDistrib.GetProperties());
            return mainPropList;
        }

        /// <summary>
        /// Chain is offered only when both grids can build a chain note.
        /// </summary>
        private SortedDictionary<RfDistributionMarkType, string> GetLocalizedMarkNoteTypes()
        {
            var markNoteTypes = RfPropertiesUtils.GetLocalizedMarkNoteTypes();
            if (!this.IsCanBuildChainNote())
            {
                markNoteTypes.Remove(RfDistributionMarkType.Chain);
            }
            return markNoteTypes;
        }

        /// <summary>
        /// Source-object and finite-bars modes are removed from the choices for this entity.
        /// </summary>
        private static SortedDictionary<RfPresentationMode, string> GetActiualPresentationModes()
        {
            var presModes = RfPropertiesUtils.GetLocalizedPresentationModes();
            presModes.Remove(RfPresentationMode.SourceObject);
            presModes.Remove(RfPresentationMode.FiniteBars);
            return presModes;
        }

        /// <summary>
        /// Back and section projections are removed from the choices for this entity.
        /// </summary>
        private static SortedDictionary<RfProjectionView, string> GetActualProjectionViews()
        {
            var projections = RfPropertiesUtils.GetLocalizedProjectionViews();
            projections.Remove(RfProjectionView.Back);
            projections.Remove(RfProjectionView.Section);
            return projections;
        }

        private static SortedDictionary<RfBarInstance.ViewType, string> GetActualBarViewTypes()
        {
            var ret = RfPropertiesUtils.GetLocalizedViewTypes();
            ret.Remove(RfBarInstance.ViewType.Sketch); // sketch не добавляем в список доспутных видов
            ret.Remove(RfBarInstance.ViewType.Hatch);
            return ret;
        }
        // Свойства, которые определяются пользователем
        public McDynamicProperty GetProperty(string name)
        {
            // Builds a property object by name. Names not matched by the cases below reach the
            // default branch, where a trailing digit selects a grid (0 vertical, 1 horizontal) and
            // the rest of the name goes to that grid. E.g. barDiameter1 reaches the horizontal
            // grid as barDiameter, DistrMNStr10 the vertical grid as DistrMNStr1; other digits or
            // unknown names give null.
            RfDynamicProperty res = null;
            switch (name)
            {
                case "showVerticalDistrib":
                    {
                        res = new RfBoolProperty("showVerticalDistrib", Resources.Strings.TransverseDistrib, Resources.Strings.Rf_Armature,
                                                 () => VerticalDistrib.Enabled,
                                                 (bool val) => SetEnabledDistrib(RfGridDistribDirection.Vertical, val));
                        break;
                    }
                case "showHorizontalDistrib":
                    {
                        res = new RfBoolProperty("showHorizontalDistrib", Resources.Strings.LongitudinalDistrib, Resources.Strings.Rf_Armature,
                                                 () => HorizontalDistrib.Enabled,
                                                 (bool val) => SetEnabledDistrib(RfGridDistribDirection.Horizontal, val));
                        break;
                    }
                case "distribPriority":
                    {
                        var dictionary = new Dictionary<bool, string>();
                        dictionary.Add(true, Resources.Strings.LongitudinalOnTop);
                        dictionary.Add(false, Resources.Strings.TransverseOnTop);
                        res = new RfExclusiveLocalizedCollectionProperty<bool>("distribPriority",
                                                               Resources.Strings.DistributionPriority,
                                                               Resources.Strings.Rf_Armature,
                                                               dictionary,
                                                               () => HorizontalOnTop,
                                                               SetHorizontalOnTop);
                        break;
                    }
                case "rfBarOverh":
                    {
                        res = new RfDoubleProperty("rfBarOverh", Resources.Strings.Rf_OverhangOfBars, Resources.Strings.Contour,
                                                  () => BarOverhang,
                                                  SetBarOverhang);
                        break;
                    }
                case "showReinfBorder":
                    {
                        res = new RfBoolProperty("showReinfBorder", Resources.Strings.ReinforcementBorder, Resources.Strings.Contour,
                                                  () => ShowReinfBorder,
                                                  SetShowReinfBorder);
                        break;
                    }
                case "showFormworkBorder":
                    {
                        res = new RfBoolProperty("showFormworkBorder", Resources.Strings.FormworkBorder, Resources.Strings.Contour,
                                                  () => ShowFormworkBorder,
                                                  SetShowFormworkBorder);
                        break;
                    }
                case "Projection":
                    {
                        res = new RfExclusiveLocalizedCollectionProperty<RfProjectionView>("Projection",
                                                                                           Resources.Strings.Projection,
                                                                                           Resources.Strings.View,
                                                                                           GetActualProjectionViews(),
                                                                                           () => Projection,
                                                                                           SetProjectionView);
                        res.SetExtendedAtributes(ExAttributesProperties.ByBlock_ByReference);
                        break;
                    }
                case "rfCalcMode":
                    {
                        res = new RfExclusiveLocalizedCollectionProperty<RfCalculationMode>("rfCalcMode",
                                                                                            Resources.Strings.Consider,
                                                                                            Resources.Strings.Rf_CalculationParameters,
                                                                                            RfPropertiesUtils.GetLocalizedCalculationModes(),
                                                                                            () => GetCalculationMode(),
                                                                                            val => SetCalculationMode(val));
                        break;
                    }
                case "rfMarkType":
                    {
                        res = new RfExclusiveLocalizedCollectionProperty<RfDistributionMarkFlags>("rfMarkType",
                                                                                                   Resources.Strings.Rf_TypeOfDesignation,
                                                                                                   Resources.Strings.Requisites,
                                                                                                   RfPropertiesUtils.GetLocalizedDesignationTypesVarians(),
                                                                                                   () => MarkFlags,
                                                                                                   SetMarkFlags);
                        res.AddExtendedAttribute(ExAttributesProperties.ByBlock_ByReference);
                        break;
                    }
                case "presentation":
                    {
                        res = new RfExclusiveLocalizedCollectionProperty<RfPresentationMode>("presentation",
                                                                                             Resources.Strings.Rf_Presentation,
                                                                                             Resources.Strings.View,
                                                                                             GetActiualPresentationModes(),
                                                                                             () => PresentationMode,
                                                                                             val => SetPresentationMode(val));
                        break;
                    }
                case "MarkNoteType":
                    {
                        var markProp = new RfExclusiveLocalizedCollectionProperty<RfDistributionMarkType>("MarkNoteType",
                                                                                                          Resources.Strings.NoteType,
                                                                                                          Resources.Strings.Requisites,
                                                                                                          GetLocalizedMarkNoteTypes(),
                                                                                                          () => MarkType,
                                                                                                          val => SetMarkNoteType(val));
                        // MarkNoteType is visible only while mark flags are set.
                        markProp.SetBrowsable(this.MarkFlags != RfDistributionMarkFlags.None);
                        return markProp;
                    }
                case "barView":
                    {
                        res = new RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType>("barView",
                                                                                                  Resources.Strings.BarsView,
                                                                                                  Resources.Strings.View,
                                                                                                  GetActualBarViewTypes(),
                                                                                                  () => BarViewType,
                                                                                                  val => SetBarViewType(val));
                        break;
                    }
                case "CutMode":
                    {
                        res = new RfMcPropertyRef("CutMode", Resources.Strings.View, this.DbEntity.ObjectProperties.GetProperty("CutAcElements"));
                        // CutMode is visible only during interactive placement.
                        res.SetBrowsable(InPlaceMode);
                        break;
                    }
                case "rfMarkValue":
                    {
                        res = new RfStringProperty(name, "Mark Name", "", () => GetMarkName(), null);
                        res.SetBrowsable(false);
                        break;
                    }
                default:
                    {
                        var metaObj = RfMetaObj;
                        switch (name)
                        {
                            case "Name":
                            case "Info":
                                {
                                    // Name and Info both map to a read-only Name property filled
                                    // from the meta object, empty when none is bound.
                                    res = new RfStringProperty("Name", Resources.Strings.StrName, "", () => metaObj != null ? metaObj.GetInfoName() : string.Empty, null);
                                    return res;
                                }
                            case "prtpos":
                                {
                                    List<string> exclValues = null;
                                    if (metaObj != null)
                                    {
                                        exclValues = metaObj.GetGroupSubTypePositions();
                                    }
                                    else
                                    {
                                        exclValues = new List<string>();
                                    }
                                    // NewMark is appended as an extra choice; SetPartPosition
                                    // turns it into the next free number.
                                    exclValues.Add(Resources.Strings.NewMark);
                                    var prop = new RfExclusiveCollectionProperty<string>(name, Resources.Strings.Mark, Resources.Strings.Requisites, exclValues, () => GetPartPosition(), SetPartPosition);
                                    prop.SetExtendedAtributes(ExAttributesProperties.ByBlock_ByReference);
                                    return prop;
                                }
                            case "rfUseInSpec":
                                {
                                    var prop = new RfBoolProperty(name, Resources.Strings.Rf_IncludeInSpecification, Resources.Strings.Requisites, () => GetUseInSpecification(), SetUseInSpecification);
                                    if (metaObj != null)
                                    {
                                        // Hidden when the meta object uses a custom count.
                                        prop.SetBrowsable(!metaObj.HasCustomCount);
                                    }
                                    return prop;
                                }
                        }

                        string endDigit = name;
                        int iIndex = -1;
                        // Only the last character is tested, so a single trailing digit is the
                        // grid index.
                        if (endDigit.Length > 0)
                        {
                            var lastChar = endDigit[endDigit.Length - 1];
                            if (int.TryParse(lastChar.ToString(), out iIndex))
                            {
                                endDigit = endDigit.Remove(endDigit.Length - 1);
                            }
                            else
                            {
                                iIndex = -1;
                            }
                        }
                        else
                        {
                            iIndex = -1;
                        }

                        switch (iIndex)
                        {
                            case 0:
                                {
                                    res = m_verticalDistrib.GetProperty(endDigit, Resources.Strings.TransverseDistrib, 0);
                                    break;
                                }
                            case 1:
                                {
                                    res = m_horizontalDistrib.GetProperty(endDigit, Resources.Strings.LongitudinalDistrib, 1);
                                    break;
                                }
                        }
                        break;
                    }
            }

            return res;
        }

        /// <summary>
        /// Pushes this entity's settings to the meta object unless a project property sync is
        /// already running.
        /// </summary>
        private void SyncWithMetaObject()
        {
            if (KmProjAdapter.IsSyncPropsNow)
            {
                return;
            }

            var metaObj = RfMetaObj;
            if (metaObj != null)
            {
                metaObj.SyncWithObject(this);
            }
        }

        #endregion IMcDynamicProperties interface

        #region Distributions

        /// <summary>
        /// One grid of the area: bar sizes and spacing, the schematic marker position, the clipped
        /// bar axes in the distribution frame, and the range object and mark note it owns.
        /// </summary>
        public class InnerDistribution : IMcSerializable, IMcStreamSerializable
        {
            private readonly RfAreaInstance m_area;
            public readonly RfGridDistribDirection m__dirEnum;
            private readonly Vector3d m__vDirection;

            /// <summary>
            /// Bar axes after clipping by the offset contours, in the distribution frame; RfCount
            /// is their number and UpdateCutLines rebuilds them.
            /// </summary>
            private readonly List<LineSeg3d> m__listCutLines = new List<LineSeg3d>();

            /// <summary>
            /// Copies of the last dot or side projection geometry, in the distribution frame, used
            /// for picking in side views.
            /// </summary>
            private readonly List<EntityGeometry> m__cachedProjectionGeom = new List<EntityGeometry>();

            private bool m_bEnabled = true;

            private string m_sRfStandard = "";
            private string m_sRfClass = "";
            private double m_rDiameter = 10;
            private double m_rMassPerUnit = 0;
            private double m_rDistrStep = 100;

            /// <summary>
            /// Schematic marker position in ECS coordinates; GetSchematicLines maps it into the
            /// distribution frame.
            /// </summary>
            private Point3d m_ptSketchBarPosition = new Point3d(100, 100, 0);
            /// <summary>
            /// Range object shown in schematic mode; this grid creates and erases it.
            /// </summary>
            private McObjectId m_rangeObjectId = McObjectId.Null;

            public bool Enabled
            {
                get
                {
                    return m_bEnabled;
                }
                set
                {
                    SetEnabled(value);
                }
            }
            public int RfCount
            {
                get
                {
                    return m__listCutLines.Count;
                }
            }
            public string RfStandard
            {
                get
                {
                    return m_sRfStandard;
                }
                set
                {
                    SetRfStandard(value);
                }
            }
            public string RfClass
            {
                get
                {
                    return m_sRfClass;
                }
                set
                {
                    SetRfClass(value);
                }
            }
            public double Diameter
            {
                get
                {
                    return m_rDiameter;
                }
                set
                {
                    SetDiameterByGost(value);
                }
            }
            public double MassPerUnit
            {
                get
                {
                    return m_rMassPerUnit;
                }
            }
            public double DistrStep
            {
                get
                {
                    return m_rDistrStep;
                }
                set
                {
                    SetDistrStep(value);
                }
            }

            /// <summary>
            /// Mark note object created by RebuildMarkNote and erased with this grid.
            /// </summary>
            private McObjectId m_markNoteId = McObjectId.Null;
            public McObjectId MarkNoteID
            {
                get
                {
                    return m_markNoteId;
                }
            }

            public int CachedGeomCount
            {
                get
                {
                    return m__cachedProjectionGeom.Count;
                }
            }

            /// <summary>
            /// Finds the meta object's distribution whose index matches this direction's index;
            /// null when unbound or unmatched.
            /// </summary>
            public RfMetaArea.RfInnerMetaDistrib InnerMetaDistrib
            {
                get
                {
                    var metaArea = m_area.RfMetaObj;
                    if (metaArea == null)
                    {
                        return null;
                    }

                    var distrIdx = m__dirEnum.ToDistrIdx();
                    if (metaArea.m_horizontalDistrib.m_idx == distrIdx)
                    {
                        return metaArea.m_horizontalDistrib;
                    }

                    if (metaArea.m_verticalDistrib.m_idx == distrIdx)
                    {
                        return metaArea.m_verticalDistrib;
                    }

                    return null;
                }
            }

            public InnerDistribution(RfAreaInstance area, Vector3d direction, RfGridDistribDirection dirEnum)
            {
                m_area = area;
                m__vDirection = direction.GetNormal();
                m__dirEnum = dirEnum;
            }

            /// <summary>
            /// Puts the marker a quarter of the way across the first contour, on the line through
            /// its box centre along the spacing direction. E.g. crossings at 0 and 800 along that
            /// direction give 200. Fewer than two crossings leave the marker unchanged.
            /// </summary>
            internal void InitSketchRodPosition(List<Polyline3d> contours)
            {
                if (contours.Count < 1)
                {
                    return;
                }

                var box = contours[0].OrthoBoundBlock();
                var ptCenter = box.Center;

                var areaTrans = m_area.GetDistribTfm();

                var vAreaCSDir = m__vDirection.TransformBy(areaTrans);
                var rotLine = new Line3d(ptCenter, vAreaCSDir);
                contours[0].IntersectWith(rotLine, out List<Point3d> pts, KmUtil.Tol);
                if (pts == null || pts.Count < 2)
                {
                    return;
                }

                // Crossings are sorted along the direction so the first and last are the extremes.
                pts = pts.OrderBy(p => vAreaCSDir.DotProduct(p - ptCenter)).ToList();

                var vResDir = pts.Last() - pts.First();
                SetSketchBarPosition(pts.First() + vResDir * 0.25);
            }

            /// <summary>
            /// Always erases the existing range object and creates a new one only in schematic
            /// mode, with a reactor to the area so its changes and erasure reach
            /// OnPersistentReactor.
            /// </summary>
            internal void RebuildRangeObject()
            {
                // если уже есть удаляем объект
                if (!m_rangeObjectId.IsNull)
                {
                    McObjectManager.Erase(m_rangeObjectId);
                    m_rangeObjectId = McObjectId.Null;
                }
                if (m_area.m_presentationMode != RfPresentationMode.Schematic)
                {
                    return;
                }

                var rangeObj = new McRange() { ArrowType = Arrows.Arrow };
                m_area.DbEntity.Document.AddObject(rangeObj.DbEntity);
                m_rangeObjectId = rangeObj.ID;

                rangeObj.DbEntity.AddReactor(m_area.ID, false);
            }

            /// <summary>
            /// Guarded version for dependent updates: only saved areas in schematic mode, using the
            /// current offset contours.
            /// </summary>
            private bool UpdateRangeObject()
            {
                if (m_area.ID.IsNull)
                {
                    return false;
                }
                if (m_area.PresentationMode != RfPresentationMode.Schematic)
                {
                    return false;
                }

                var contourList = m_area.GetOffsetContours();
                return UpdateRangeObject(contourList);
            }

            /// <summary>
            /// Dots are the bar axes projected along the spacing direction, shifted by the bar
            /// radius along vOffset as in drawing. Returns -1 when there are no bars.
            /// </summary>
            internal int GetClosestProjectionBarIndex(Point3d localPt, RfPresentationMode presentationMode, Vector3d vOffset)
            {
                var dotList = RfUtil.GetDotProjections(m__listCutLines, m__vDirection);
                var rad = Diameter * 0.5;
                var locOffset = vOffset * rad;
                var tfm = Matrix3d.Displacement(locOffset);
                var closestIdx = -1;
                var minDist = double.MaxValue;
                for (int i = 0; i < dotList.Count; ++i)
                {
                    var trPt = dotList[i].TransformBy(tfm);
                    var dist = trPt.DistanceTo(localPt);
                    if (dist < minDist)
                    {
                        closestIdx = i;
                        minDist = dist;
                    }
                }
                return closestIdx;
            }

            /// <summary>
            /// Indexes above the last dot are clamped to it, e.g. 7 with 5 dots gives 4; a negative
            /// index or no dots give the origin.
            /// </summary>
            internal Point3d GetProjectionBarLocalCenter(int idx, RfPresentationMode presentationMode, Vector3d vOffset)
            {
                var dotList = RfUtil.GetDotProjections(m__listCutLines, m__vDirection);
                idx = Math.Min(idx, dotList.Count - 1);
                if (idx < 0 || idx >= dotList.Count)
                {
                    return Point3d.Origin;
                }
                var rad = Diameter * 0.5;
                var locOffset = vOffset * rad;
                var tfm = Matrix3d.Displacement(locOffset);
                return dotList[idx].TransformBy(tfm);
            }


            /// <summary>
            /// Keeps the range object in step with the bars. It is hidden when the grid is disabled
            /// or has fewer than two bars; otherwise it takes the area scales, becomes visible and
            /// spans the first and last bars projected onto the line through the marker. Returns
            /// whether the object was modified.
            /// </summary>
            internal bool UpdateRangeObject(List<Polyline3d> contours)
            {
                if (m_rangeObjectId.IsNull)
                {
                    return false;
                }
                var rangeObj = m_rangeObjectId.GetObjectOfType<McRange>();

                if (rangeObj == null || rangeObj.DbEntity.DocumentID.IsNull)
                {
                    return false;
                }
                if (!m_bEnabled)
                {
                    if (!Util.FEQ(rangeObj.DbEntity.Visibility, 0.0))
                    {
                        rangeObj.DbEntity.Visibility = 0.0;
                    }
                    return rangeObj.DbEntity.IsModified;
                }

                if (m__listCutLines.Count < 2)
                {
                    if (!Util.FEQ(rangeObj.DbEntity.Visibility, 0.0))
                    {
                        rangeObj.DbEntity.Visibility = 0.0;
                    }
                    return rangeObj.DbEntity.IsModified;
                }

                var scale = m_area.DbEntity.Scale;
                var dscale = m_area.DbEntity.DScale;
                if (!Util.FEQ(scale, rangeObj.DbEntity.Scale))
                {
                    rangeObj.DbEntity.Scale = scale;
                }
                if (!Util.FEQ(dscale, rangeObj.DbEntity.DScale))
                {
                    rangeObj.DbEntity.DScale = dscale;
                }
                if (!Util.FEQ(rangeObj.DbEntity.Visibility, 1.0))
                {
                    rangeObj.DbEntity.Visibility = 1.0;
                }

                // Bars sorted along the spacing direction by their midpoints.
                var orderedList = m__listCutLines.OrderBy(l => m__vDirection.DotProduct(l.MidPoint.GetAsVector())).ToArray();
                m_area.GetECS(out Matrix3d ecsTfm);
                var distrTfm = m_area.GetDistribTfm();
                var realVec = m__vDirection.TransformBy(distrTfm);
                var range1Pt = orderedList[0].MidPoint.TransformBy(distrTfm);
                var range2Pt = orderedList.Last().MidPoint.TransformBy(distrTfm);
                // Projects the end bars onto the line through the marker. E.g. marker (100,100),
                // direction (0,1) and end midpoint (500,40) give trans -60 and a bound at
                // (100,40).
                var trans1 = (realVec.DotProduct(range1Pt - m_ptSketchBarPosition));
                var trans2 = (realVec.DotProduct(range2Pt - m_ptSketchBarPosition));
                range1Pt = m_ptSketchBarPosition + realVec * trans1;
                range2Pt = m_ptSketchBarPosition + realVec * trans2;
                range1Pt = range1Pt.TransformBy(ecsTfm);
                range2Pt = range2Pt.TransformBy(ecsTfm);

                // Values are written only when they differ, so an unchanged range is not marked
                // modified.
                if (!KmUtil.Equ(rangeObj.FirstBoundPosition, range1Pt))
                {
                    rangeObj.FirstBoundPosition = range1Pt;
                }
                if (!KmUtil.Equ(rangeObj.BasePosition, m_ptSketchBarPosition.TransformBy(ecsTfm)))
                {
                    rangeObj.BasePosition = m_ptSketchBarPosition.TransformBy(ecsTfm);
                }
                if (!KmUtil.Equ(rangeObj.SecondBoundPosition, range2Pt))
                {
                    rangeObj.SecondBoundPosition = range2Pt;
                }
                return rangeObj.DbEntity.IsModified;
            }

            /// <summary>
            /// Builds a pick parameter with Data 1 for the horizontal grid and 2 for the vertical
            /// grid. In side views the nearest cached projection geometry gives the parameter and
            /// its GS marker. In front view the nearest bar line gives its index as GS marker and
            /// its line parameter. rDistTo stays MaxValue when nothing is found.
            /// </summary>
            public McGeomParam OnGetParamAtPoint(Point3d pnt, out double rDistTo)
            {
                McGeomParam param = new McGeomParam();
                param.ID = m_area.ID;
                param.Param = 0.0;
                param.GSMarker = -1;
                rDistTo = double.MaxValue;

                param.Data = this == m_area.m_horizontalDistrib ? 1 : 2;

                var distr2worldTfm = m_area.GetDistribTfm();
                m_area.GetECS(out Matrix3d tfm);

                tfm = distr2worldTfm.PreMultiplyBy(tfm);
                var invTfm = tfm.Inverse();
                var localPt = pnt.TransformBy(invTfm);

                var minDist = double.MaxValue;
                var minSegIndex = -1;
                if (m_area.Projection != RfProjectionView.Front)
                {
                    if (m__listCutLines.Count == 0)
                    {
                        return param;
                    }

                    var minProjGeomIdx = -1;
                    for (int i = 0; i < m__cachedProjectionGeom.Count; ++i)
                    {
                        var dist = m__cachedProjectionGeom[i].DistanceTo(localPt);
                        if (Util.FLT(dist, minDist))
                        {
                            minDist = dist;
                            minProjGeomIdx = i;
                        }
                    }

                    if (minProjGeomIdx > -1)
                    {
                        var geom = m__cachedProjectionGeom[minProjGeomIdx];
                        var closestPt = geom.GetClosestPointTo(localPt);
                        if (geom.GetParamAtPoint(closestPt, out var param1))
                        {
                            param.Param = param1;
                            param.GSMarker = geom.GSMarker;
                        }
                        rDistTo = localPt.DistanceTo(closestPt);
                    }
                    return param;
                }

                // Schematic mode picks on the single marker bar, full view on all clipped bars.
                List<LineSeg3d> segList = null;
                if (m_area.PresentationMode == RfPresentationMode.Schematic)
                {
                    var contours = m_area.GetOffsetContoursForDistrib();
                    segList = GetSchematicLines(contours);
                }
                else
                {
                    segList = m__listCutLines;
                }
                
                if (segList.Count == 0)
                {
                    return param;
                }

                // For a joint host only the parts inside the joint frame can be picked.
                if (m_area.HostViewInst is KmJointInstance)
                {
                    segList = GetJointFrameLines(invTfm, segList);
                }

                for (int i = 0; i < segList.Count; ++i)
                {
                    var dist = segList[i].DistanceTo(localPt);
                    if (Util.FLT(dist, minDist))
                    {
                        minDist = dist;
                        minSegIndex = i;
                    }
                }

                if (minSegIndex < 0)
                {
                    return param;
                }

                param.GSMarker = minSegIndex;
                var closestPt1 = segList[minSegIndex].GetClosestPointTo(localPt);
                param.Param = closestPt1.Parameter;
                rDistTo = localPt.DistanceTo(closestPt1.Point());
                return param;
            }

            /// <summary>
            /// Inverse of OnGetParamAtPoint: the same line list is rebuilt, the marker is clamped
            /// into range and the parameter evaluated, then the point is mapped to world. In side
            /// views an unmatched marker returns the distribution start.
            /// </summary>
            public hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
            {
                if (param == null || param.ID != m_area.ID)
                {
                    return hresult.e_Fail;
                }
                m_area.GetECS(out Matrix3d genMat);

                var distTfm = m_area.GetDistribTfm();
                genMat = distTfm.PreMultiplyBy(genMat);

                if (m_area.Projection != RfProjectionView.Front)
                {
                    if (!(m__cachedProjectionGeom.Count > 0))
                    {
                        return hresult.e_Fail;
                    }
                    foreach (var projGeom in m__cachedProjectionGeom)
                    {
                        Point3d temp = new Point3d();
                        if (projGeom.GSMarker == param.GSMarker && projGeom.GetPointAtParam(param.Param, ref temp))
                        {
                            pnt = temp.TransformBy(genMat);
                            if (geom != null)
                            {
                                geom = (EntityGeometry)projGeom.Clone();
                            }
                            return hresult.s_Ok;
                        }
                    }

                    pnt = m_area.PtDistribStart;
                    return hresult.s_Ok;
                }

                List<LineSeg3d> segList = null;
                if (m_area.PresentationMode == RfPresentationMode.Schematic)
                {
                    var contours = m_area.GetOffsetContoursForDistrib();
                    segList = GetSchematicLines(contours);
                }
                else
                {
                    segList = m__listCutLines;
                }
                if (segList.Count == 0)
                {
                    return hresult.e_Fail;
                }

                if (m_area.HostViewInst is KmJointInstance)
                {
                    segList = GetJointFrameLines(genMat.Inverse(), segList);
                }

                if (segList.Count == 0)
                {
                    return hresult.e_Fail;
                }
                var gsMarker = Math.Min(param.GSMarker.Clamp(0, segList.Count), segList.Count - 1);
                var pt = segList[gsMarker].EvalPoint(param.Param);
                pnt = pt.TransformBy(genMat);
                return hresult.s_Ok;
            }

            /// <summary>
            /// Clips lines to the joint's frame: the frame goes from joint ECS to world and then
            /// into this local frame, and only inner pieces are kept. A failed cut gives an empty
            /// list.
            /// </summary>
            private List<LineSeg3d> GetJointFrameLines(Matrix3d invTfm, List<LineSeg3d> lines)
            {
                var jntInst = m_area.HostViewInst as KmJointInstance;
                if (jntInst == null)
                {
                    return new List<LineSeg3d>();
                }
                var temppl = (jntInst.Frame).Clone() as Polyline3d;
                jntInst.GetECS(out Matrix3d jointECS);
                temppl.TransformBy(jointECS);
                temppl.TransformBy(invTfm);

                var entGeom = lines.Select(l => new EntityGeometry(l)).ToArray();
                var cutter = new McCutter();
                if (cutter.Cut(entGeom, temppl) != hresult.s_Ok)
                {
                    return new List<LineSeg3d>();
                }
                var resList = new List<LineSeg3d>();
                foreach (var geom in cutter.GetInnerGeometry())
                {
                    var seg = geom.LineSeg;
                    if (seg != null)
                    {
                        resList.Add(seg);
                    }
                }
                return resList;
            }

            internal bool UpdateAllDependedObjects()
            {
                bool bIsModified = false;
                bIsModified |= UpdatePositionNote();
                return bIsModified;
            }

            internal bool UpdateDependedObjects(HashSet<McObjectId> objsSet)
            {
                bool bIsModified = false;
                if (objsSet.Contains(m_markNoteId))
                {
                    bIsModified |= UpdatePositionNote();
                }
                if (objsSet.Contains(m_rangeObjectId))
                {
                    bIsModified |= UpdateRangeObject();
                }
                return bIsModified;
            }

            /// <summary>
            /// Copies the area's scale to the mark note when they differ.
            /// </summary>
            public void OnScaleChanged()
            {
                if (m_markNoteId.IsNull)
                {
                    return;
                }
                var markNote = m_markNoteId.GetObjectOfType<McCdEntity>();
                if (markNote == null)
                {
                    return;
                }

                var genScale = m_area.DbEntity.Scale;
                if (!Util.FEQ(genScale, markNote.DbEntity.Scale))
                {
                    markNote.DbEntity.Scale = genScale;
                }
            }

            /// <summary>
            /// Обновление выноски для позиции арматуры
            /// </summary>
            private bool UpdatePositionNote()
            {
                // A leader without segments is attached at the midpoint of the last bar, or the
                // origin with no bars, and the note origin is put 10 scale units up and right.
                // Otherwise the first segment is re-snapped only when it has no usable companion
                // parameter.
                if (m_markNoteId.IsNull)
                    return false;

                var relocNote = m_markNoteId.GetObjectOfType<McNotePosition>();
                if (relocNote == null)
                    return false;

                var scale = m_area.DbEntity.Scale;
                double rDistTo;
                if (relocNote.Leader.Childs.Count == 0)
                {
                    var distrTfm = m_area.GetDistribTfm();
                    m_area.GetECS(out Matrix3d tfm);
                    tfm = distrTfm.PreMultiplyBy(tfm);

                    var pickPt = m__listCutLines.Count > 0 ? m__listCutLines[m__listCutLines.Count - 1].MidPoint : Point3d.Origin;
                    var param = OnGetParamAtPoint(pickPt.TransformBy(tfm), out rDistTo);
                    param.CalculatePoint(ref pickPt);

                    relocNote.Origin = pickPt + new Vector3d(10 * scale, 10 * scale, 0);
                    relocNote.Leader.AddSegmentToObject(pickPt, param);
                }
                else
                {
                    var companion = relocNote.Leader.Childs[0].Companion;
                    if (companion == null || companion.IsNull || companion.Data == 0)
                    {
                        var startPt = relocNote.Leader.Childs[0].Start;
                        var param1 = OnGetParamAtPoint(startPt, out rDistTo);
                        if (param1 != null)
                        {
                            param1.CalculatePoint(ref startPt);
                            relocNote.Leader.Childs[0].Start = startPt;
                            relocNote.Leader.Childs[0].Companion = param1;
                        }
                    }
                }

                return relocNote.DbEntity.IsModified;
            }


            /// <summary>
            /// Erases the current note, then creates a new one unless the area is outside a
            /// document, the flags are None, the grid is disabled, or Mark is requested on the
            /// vertical grid while the horizontal grid is enabled, which leaves one Mark note per
            /// area.
            /// </summary>
            internal void RebuildMarkNote()
            {
                if (!m_area.TryModify())
                {
                    return;
                }

                if (!m_markNoteId.IsNull)
                {
                    McObjectManager.Erase(m_markNoteId);
                    m_markNoteId = McObjectId.Null;
                }

                if (m_area.DbEntity.DocumentID.IsNull)
                {
                    return;
                }

                if (m_area.m_markFlags == RfDistributionMarkFlags.None)
                {
                    return;
                }

                if (!m_bEnabled)
                {
                    return;
                }

                if ((m_area.m_markFlags & RfDistributionMarkFlags.Mark) != 0)
                {
                    if (this.m__dirEnum == RfGridDistribDirection.Vertical)
                    {
                        if (m_area.GetDistribution(RfGridDistribDirection.Horizontal).Enabled)
                        {
                            return;
                        }
                    }
                }

                // Chain notes start with two placeholder segments that UpdateMarkNotePosition
                // reshapes.
                McCdEntity mnEntity = null;
                switch (m_area.m_markNoteType)
                {
                    case RfDistributionMarkType.Common:
                        {
                            mnEntity = new McNotePosition() { Arrow = Arrows.Arrow };
                            KmMain.RegObjectToUpdateDependedObject(m_area.ID, mnEntity.ID);
                            break;
                        }
                    case RfDistributionMarkType.Chain:
                        {
                            var note = new McNoteChain() { Arrow = Arrows.Arrow, Origin = Point3d.Origin };
                            note.Leader.AddSegment(Point3d.Origin, new Point3d(0, -1, 0));
                            note.Leader.AddSegment(new Point3d(0, -1, 0), Point3d.Origin);
                            mnEntity = note;
                            break;
                        }
                    case RfDistributionMarkType.Comb:
                        {
                            mnEntity = new McNoteComb() { IsOnStart = true };
                            break;
                        }
                }

                if (mnEntity == null)
                {
                    return;
                }

                var distrIdx = m__dirEnum.ToDistrIdx();
                m_area.SetStringPropertyForNote(mnEntity, "String1", "DistrMNStr1" + distrIdx);
                m_area.DbEntity.Document.AddObject(mnEntity.DbEntity);
                // The reactor sends note changes and erasure back to the area's
                // OnPersistentReactor.
                mnEntity.DbEntity.AddReactor(m_area.ID, false);
                m_markNoteId = mnEntity.ID;

                var hostViw = m_area.HostViewInst;
                if (hostViw != null)
                {
                    hostViw.ReferenceDesignObject(m_markNoteId);
                }

                m_area.UpdateMarkNoteSecondReference(m_markNoteId, "DistrMNStr2" + distrIdx, this.IsSecondLineMarkNoteActive());

                UpdateMarkNotePosition();
            }

            /// <summary>
            /// Position notes are handed to the dependent-update queue. Chain notes link the points
            /// where a line through the shortest bar crosses every bar, and switch the area to
            /// Common when that fails. Comb notes get one leader per bar.
            /// </summary>
            public void UpdateMarkNotePosition()
            {
                if (m_markNoteId.IsNull)
                {
                    return;
                }

                var ectTfm = m_area.GetDistribTfm();
                m_area.GetECS(out Matrix3d tfm);
                tfm = ectTfm.PreMultiplyBy(tfm);

                var scale = m_area.DbEntity.Scale;
                var dscale = m_area.DbEntity.DScale;

                if (m_markNoteId.IdentifiesObjectOfType<McNotePosition>())
                {
                    KmMain.RegObjectToUpdateDependedObject(m_area.ID, m_markNoteId);
                    return;
                }

                if (m_markNoteId.IdentifiesObjectOfType<McNoteChain>())
                {
                    var note = m_markNoteId.GetObjectOfType<McNoteChain>();

                    note.DbEntity.Scale = scale;
                    note.DbEntity.DScale = dscale;

                    var pts = new List<Point3d>();
                    if (!this.IsCanBuildChainNote(pts))
                    {
                        m_area.SetMarkNoteType(RfDistributionMarkType.Common);
                        return;
                    }

                    var ptFirst = pts[0];

                    // Sorted by dot(direction, first - pt), so points farthest along the direction
                    // come first.
                    var tfmPts = pts.OrderBy(pt => m__vDirection.DotProduct(ptFirst - pt)).ToArray();

                    tfmPts = tfmPts.Select(pt => pt.TransformBy(tfm)).ToArray();

                    while (note.Leader.Count >= 3 && note.Leader.DelSegment(note.Leader.Count - 1)) ;

                    // Only two segments remain after the loop above; the first collapses onto the
                    // first point and each next one links point i to point i-1, reusing or adding
                    // segments.
                    note.Origin = tfmPts[0];

                    var firstLeaderSeg = note.Leader.Childs[0];
                    firstLeaderSeg.Start = tfmPts[0];
                    firstLeaderSeg.End = tfmPts[0];

                    for (int i = 1; i < tfmPts.Length; ++i)
                    {
                        if (note.Leader.Count > i)
                        {
                            var bl = note.Leader.Childs[i];
                            bl.End = tfmPts[i - 1];
                            bl.Start = tfmPts[i];
                        }
                        else
                        {
                            note.Leader.AddSegment(tfmPts[i], tfmPts[i - 1]);
                        }
                    }
                    note.DbEntity.Update();
                    return;
                }

                if (m_markNoteId.IdentifiesObjectOfType<McNoteComb>())
                {
                    var note = m_markNoteId.GetObjectOfType<McNoteComb>();

                    note.DbEntity.Scale = scale;
                    note.DbEntity.DScale = dscale;

                    while (note.Leader.DelSegment(note.Leader.Count - 1)) ;

                    // All leaders were removed above; one leader per bar midpoint in world is
                    // built below.
                    var pts = m__listCutLines.Select(ls => ls.MidPoint.TransformBy(tfm)).ToArray();
                    if (pts.Length == 0)
                    {
                        note.DbEntity.Update();
                        return;
                    }

                    var rLeaderLength = 10 * scale;

                    var maxOrd = pts.Max(pt => pt.Y);
                    maxOrd = maxOrd + rLeaderLength;

                    List<Point3d[]> ptPairs = new List<Point3d[]>();

                    for (int i = 0; i < pts.Length; i++)
                    {
                        var pt = pts[i];
                        var secPtX = pt.X + Math.Abs(pt.Y - maxOrd);
                        ptPairs.Add(new[] { pt, new Point3d(secPtX, maxOrd, 0) });
                    }

                    // Sorted by end X, highest first; the comb runs from the largest to the
                    // smallest end X.
                    var sortedPairs = ptPairs.OrderByDescending(s => s[1].X).ToList();

                    note.Start = sortedPairs[0][1];
                    note.End = sortedPairs[sortedPairs.Count - 1][1];

                    for (int i = 0; i < sortedPairs.Count; i++)
                    {
                        var pair = sortedPairs[i];
                        if (note.Leader.Count > i)
                        {
                            var lead = note.Leader.Childs[i];
                            lead.Start = pair[0];
                            lead.End = pair[1];
                        }
                        else
                        {
                            note.Leader.AddSegment(pair[0], pair[1]);
                        }
                    }
                    note.DbEntity.Update();
                    return;
                }
            }

            /// <summary>
            /// True when a line through the shortest bar's midpoint, along the spacing direction,
            /// crosses every bar; the crossings are added to pointsList when one is given. Needs at
            /// least two bars.
            /// </summary>
            public bool IsCanBuildChainNote(List<Point3d> pointsList)
            {
                if (m__listCutLines.Count < 2)
                {
                    return false;
                }

                var lnSegShort = m__listCutLines.GetMin(ls => ls.Length);
                var longLineLine = new Line3d(lnSegShort.MidPoint, m__vDirection);

                foreach (var ls in m__listCutLines)
                {
                    Point3d pt = new Point3d();
                    if (!longLineLine.IntersectWith(ls, out pt, KmUtil.Tol))
                    {
                        return false;
                    }

                    if (pointsList != null)
                    {
                        pointsList.Add(pt);
                    }
                }
                return true;
            }

            /// <summary>
            /// Returns one number, a range text, or, with no positions, the area's part position;
            /// equal first and last positions collapse to one number.
            /// </summary>
            public string GetPositionString()
            {
                var positions = m_area.GetMinMaxSpecPositions(this);
                if (positions == null || positions.Length == 0)
                {
                    return m_area.GetPartPosition();
                }
                if (positions.Length == 1)
                {
                    return positions[0].ToString();
                }
                if (positions[0] == positions[1])
                {
                    return positions[0].ToString();
                }

                return string.Format("поз. от {0} до {1}", positions[0], positions[1]);
            }

            public string GetMarkName1()
            {

                var markType = m_area.m_markFlags;
                if (markType == RfDistributionMarkFlags.None)
                {
                    return "";
                }
                // 1 строка
                var strBld = new System.Text.StringBuilder();
                if ((markType & RfDistributionMarkFlags.Mark) != 0)
                {
                    strBld.Append(m_area.GetPartPosition());
                }
                else if ((markType & RfDistributionMarkFlags.Position) != 0)
                {
                    strBld.Append(GetPositionString());
                }
                else if ((markType & RfDistributionMarkFlags.DiameterClass) != 0)
                {
                    strBld.Append(string.Format("{0}{1} {2}", Resources.Strings.Rf_DiameterSign, Diameter, RfClass));
                }

                if ((markType & RfDistributionMarkFlags.Count) != 0)
                {
                    strBld.Append(string.Format(" ({0} {1})", "шт.", RfCount));
                }

                if ((markType & RfDistributionMarkFlags.Length) != 0)
                {
                    var orderedLineSegs = m__listCutLines.OrderBy(ls => ls.Length).ToArray();
                    double minLng = 0.0;
                    double maxLng = 0.0;
                    if (orderedLineSegs.Length != 0)
                    {
                        minLng = orderedLineSegs[0].Length;
                        maxLng = orderedLineSegs[orderedLineSegs.Length - 1].Length;
                    }
                    var lengthStr = Util.FEQ(minLng, maxLng) ? Math.Round(minLng).ToString() : string.Format("от {0} до {1}", Math.Round(minLng), Math.Round(maxLng));
                    strBld.Append(string.Format(",L={0}", lengthStr));
                }

                if ((markType & RfDistributionMarkFlags.Step) != 0)
                {
                    strBld.Append(string.Format(" {0} {1}", Resources.Strings.Step, DistrStep));
                }

                var markName = strBld.ToString();
                if (string.IsNullOrEmpty(markName))
                {
                    return " ";
                }

                return markName;
            }

            public string GetMarkName2()
            {

                var markType = m_area.m_markFlags;
                if (markType == RfDistributionMarkFlags.None)
                {
                    return "";
                }

                if ((markType & RfDistributionMarkFlags.SecondLineStep) != 0)
                {
                    return string.Format("{0} {1}", Resources.Strings.Step, DistrStep);
                }
                else if ((markType & RfDistributionMarkFlags.SecondLineDiameterClass) != 0)
                {
                    return string.Format("{0}{1} {2}", Resources.Strings.Rf_DiameterSign, Diameter, RfClass);
                }

                return " ";
            }

            public bool IsSecondLineMarkNoteActive()
            {
                var mkFlags = m_area.m_markFlags;
                if (mkFlags == RfDistributionMarkFlags.None)
                {
                    return false;
                }

                if ((mkFlags & RfDistributionMarkFlags.SecondLineStep) != 0)
                {
                    return true;
                }

                if ((mkFlags & RfDistributionMarkFlags.SecondLineDiameterClass) != 0)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Groups bar lengths by tolerant equality in first-seen order, e.g. 1000, 1000, 800
            /// give (1000,2) and (800,1). Disabled grids give an empty list.
            /// </summary>
            public List<Tuple35<double, int>> GetCutBarsLengthsMap()
            {
                var map = new List<Tuple35<double, int>>();
                if (!m_bEnabled)
                {
                    return map;
                }

                foreach (var cutSeg in m__listCutLines)
                {
                    var rLng = cutSeg.Length;
                    var kvp = map.FirstOrDefault(kvp1 => Util.FEQ(kvp1.First, rLng));
                    if (kvp == null)
                    {
                        kvp = new Tuple35<double, int>(rLng, 0);
                        map.Add(kvp);
                    }

                    ++kvp.Second;
                }

                return map;
            }

            /// <summary>
            /// One bar instance per clipped axis piece, with this grid's standard, class and
            /// diameter; shapes stay in the distribution frame until the caller moves them.
            /// </summary>
            internal List<RfBarInstance> OnExplode()
            {
                var cutTempls = CutBarAxisBySelfContours();

                var rfList = new List<RfBarInstance>();
                foreach (var cut in cutTempls)
                {
                    var resRf = new RfBarInstance();
                    resRf.SetBaseShape(cut);
                    resRf.SetStandard(m_sRfStandard);
                    resRf.SetStandardClass(m_sRfClass);
                    resRf.SetDiameterByGost(m_rDiameter);
                    rfList.Add(resRf);
                }
                return rfList;
            }

            /// <summary>
            /// Cuts the axes by the area's outside contours (flag true) and its own contours (flag
            /// false), both mapped into the distribution frame.
            /// </summary>
            private List<LineSeg3d> CutBarAxisBySelfContours()
            {
                var res = new List<LineSeg3d>();
                if (m__listCutLines.Count == 0)
                {
                    return res;
                }

                res.AddRange(m__listCutLines);

                var distrTfm = m_area.GetDistribTfm();
                var invTfm = distrTfm.Inverse();

                var bhndSellfCont = this.m_area.SelfOutsideContours;
                if (bhndSellfCont != null)
                {
                    var contList = bhndSellfCont.ToList();
                    if (contList.Count > 0)
                    {
                        contList.ForEach(x => x.TransformBy(invTfm));
                        res = RfUtil.CutLineSegments(res, contList, true);
                    }
                }

                var selfCont = this.m_area.SelfContours;
                if (selfCont != null)
                {
                    var contList = selfCont.ToList();
                    if (contList.Count > 0)
                    {
                        contList.ForEach(x => x.TransformBy(invTfm));
                        res = RfUtil.CutLineSegments(res, contList, false);
                    }
                }
                return res;
            }


            #region Erase Event

            /// <summary>
            /// Erases the owned range object and note unless a group operation covers them; the
            /// note ID is cleared in either case.
            /// </summary>
            internal virtual void OnErase()
            {
                if (!McObjectManager.IsInGroupOperation(m_rangeObjectId))
                {
                    McObjectManager.Erase(m_rangeObjectId);
                }

                if (!McObjectManager.IsInGroupOperation(m_markNoteId))
                {
                    McObjectManager.Erase(m_markNoteId);
                }
                m_markNoteId = McObjectId.Null;
            }

            #endregion Erase Event

            #region Set Values methods
            /// <summary>
            /// Flags the geometry only; the clipped axes do not depend on the enabled state.
            /// </summary>
            public bool SetEnabled(bool value)
            {
                if (value == m_bEnabled)
                {
                    return false;
                }
                if (!m_area.TryModify())
                {
                    return false;
                }
                m_bEnabled = value;

                m_area.m_StateFlags |= RfStateFlags.GeometryChanged;
                return true;
            }

            /// <summary>
            /// Looks up the standard and takes its size nearest the current diameter; an unknown
            /// standard is refused.
            /// </summary>
            public bool SetRfStandard(string value)
            {
                if (!RfBarGost.TryGetGost(value, out RfBarGost gost))
                {
                    return false;
                }

                if (!gost.TryGetNearestSizes(Diameter, out RfBarGostSizes sizes))
                {
                    return false;
                }

                return SetRfGost(sizes, bSetToMetaDistr: false);
            }

            /// <summary>
            /// Uses the current standard and takes the size nearest the current diameter within the
            /// new class.
            /// </summary>
            public bool SetRfClass(string value)
            {
                if (!RfBarGost.TryGetGost(RfStandard, out RfBarGost gost))
                {
                    return false;
                }

                if (!gost.TryGetNearestSizes(value, Diameter, out RfBarGostSizes sizes))
                {
                    return false;
                }
                return SetRfGost(sizes, bSetToMetaDistr: false);
            }

            public bool SetDiameterByGost(double value)
            {
                return SetDiameterByGost(value, false);
            }

            /// <summary>
            /// Uses the current standard and class and takes the nearest size to the requested
            /// diameter.
            /// </summary>
            public bool SetDiameterByGost(double value, bool bSetToMetaDistr)
            {
                if (!RfBarGost.TryGetGost(RfStandard, out RfBarGost gost))
                {
                    return false;
                }

                if (!gost.TryGetNearestSizes(RfClass, value, out RfBarGostSizes sizes))
                {
                    return false;
                }

                return SetRfGost(sizes, bSetToMetaDistr);
            }

            /// <summary>
            /// Applies a size record; equal values are a no-op. With bSetToMetaDistr the sizes go
            /// to the matching meta distribution; otherwise the whole area is synced to its meta
            /// object.
            /// </summary>
            public bool SetRfGost(RfBarGostSizes sizes, bool bSetToMetaDistr)
            {
                if (sizes.Standard == m_sRfStandard &&
                    sizes.StandardClass == m_sRfClass &&
                    Util.FEQ(sizes.Diameter, m_rDiameter) &&
                    Util.FEQ(sizes.RunningMeterMass, m_rMassPerUnit))
                {
                    return false;
                }

                if (!m_area.TryModify())
                {
                    return false;
                }

                m_sRfStandard = sizes.Standard;
                m_sRfClass = sizes.StandardClass;
                m_rMassPerUnit = sizes.RunningMeterMass;
                m_rDiameter = sizes.Diameter;

                m_area.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_area.m__bUpdateCutLines = true;

                if (bSetToMetaDistr)
                {
                    var innerMetaDistribution = this.InnerMetaDistrib;
                    if (innerMetaDistribution != null)
                    {
                        innerMetaDistribution.SetRfGostSizes(sizes, true);
                    }
                }
                else
                {
                    m_area.SyncWithMetaObject();
                }
                return true;
            }

            /// <summary>
            /// The step is rounded to a whole number first, so 149.6 becomes 150 and 0.4 becomes 0,
            /// which is refused.
            /// </summary>
            public bool SetDistrStep(double value)
            {
                value = Math.Round(value);
                if (Util.FEQ(m_rDistrStep, 0) ||
                    Util.FLE(value, 0))
                {
                    return false;
                }

                if (!m_area.TryModify())
                {
                    return false;
                }

                m_rDistrStep = value;

                m_area.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_area.m__bUpdateCutLines = true;
                m_area.SyncWithMetaObject();
                return true;
            }

            /// <summary>
            /// Queues an update of the range object, then stores the new ECS position.
            /// </summary>
            public bool SetSketchBarPosition(Point3d value)
            {
                if (KmUtil.Equ(value, m_ptSketchBarPosition))
                {
                    return false;
                }

                if (!m_area.TryModify())
                {
                    return false;
                }
                KmMain.RegObjectToUpdateDependedObject(m_area.ID, m_rangeObjectId);
                m_ptSketchBarPosition = value;
                m_area.m_StateFlags |= RfStateFlags.GeometryChanged;
                return true;
            }

            /// <summary>
            /// Clears the note ID only when it equals the erased object's ID.
            /// </summary>
            public bool RemoveMarkNoteID(McObjectId id)
            {
                if (m_markNoteId.IsNull)
                {
                    return false;
                }

                if (id != m_markNoteId)
                {
                    return false;
                }

                if (!m_area.TryModify())
                {
                    return false;
                }

                m_markNoteId = McObjectId.Null;
                return true;
            }

            /// <summary>
            /// Order matters: the class and diameter lookups use the standard set just before.
            /// </summary>
            internal bool SetParametersFromOldDistr(DistributionData oldDistr)
            {
                if (oldDistr == null)
                {
                    return false;
                }
                this.SetRfStandard(oldDistr.StandardName);
                this.SetRfClass(oldDistr.ClassName);
                this.SetDiameterByGost(oldDistr.Diameter);
                this.SetDistrStep(oldDistr.Interval);
                this.SetEnabled(oldDistr.IsEnabled);
                return true;
            }
            #endregion Set Values methods

            #region Update cutLines
            /// <summary>
            /// Rebuilds the bar axes; pieces shorter than 1 are dropped.
            /// </summary>
            internal void UpdateCutLines(List<Polyline3d> areaContours)
            {
                m__listCutLines.Clear();
                var cutLines = this.GetCutLinesGeometry(areaContours);
                cutLines.RemoveAll(ls => Util.FLT(ls.Length, 1));
                m__listCutLines.AddRange(cutLines);
            }
            #endregion Update cutLines

            #region Projections

            /// <summary>
            /// Disabled grids return no geometry and null contours. Otherwise dots are shifted by
            /// the radius along vOffset, and copies are cached for picking.
            /// </summary>
            internal List<EntityGeometry> GetDotProjections(RfPresentationMode presentationMode, RfBarInstance.ViewType viewType, Vector3d vOffset, out List<Polyline3d> contours)
            {
                if (!m_bEnabled)
                {
                    contours = null;
                    return new List<EntityGeometry>();
                }
                var rad = Diameter * 0.5;
                var projList = RfUtil.GetDotProjections(m__listCutLines, rad, m__vDirection, viewType, out contours);
                var locOffset = vOffset * rad;
                var tfm = Matrix3d.Displacement(locOffset);
                projList.ForEach(eg => eg.TransformBy(tfm));
                if (contours != null)
                {
                    contours.ForEach(pl => pl.TransformBy(tfm));
                }
                m__cachedProjectionGeom.Clear();
                m__cachedProjectionGeom.AddRange(projList.Select(eg => new EntityGeometry(eg)));
                return projList;
            }

            /// <summary>
            /// Like GetDotProjections but drawn from the side; bFlip reverses the bar direction
            /// used.
            /// </summary>
            internal List<EntityGeometry> GetSideProjections(RfPresentationMode presentationMode, RfBarInstance.ViewType viewType, Vector3d vOffset, bool bFlip, out List<Polyline3d> contours)
            {
                if (!m_bEnabled)
                {
                    contours = null;
                    return new List<EntityGeometry>();
                }
                var resVector = bFlip ? -1.0 : 1.0;
                var vector = m__vDirection * resVector;
                var rad = Diameter * 0.5;
                var projList = RfUtil.GetSideProjections(m__listCutLines, rad, vector, viewType, out contours);
                var locOffset = vOffset * rad;
                var tfm = Matrix3d.Displacement(locOffset);
                projList.ForEach(eg => eg.TransformBy(tfm));
                if (contours != null)
                {
                    contours.ForEach(pl => pl.TransformBy(tfm));
                }
                m__cachedProjectionGeom.Clear();
                m__cachedProjectionGeom.AddRange(projList.Select(eg => new EntityGeometry(eg)));
                return projList;
            }

            #endregion Projections

            #region Draw
            /// <summary>
            /// Full view draws all clipped bars, schematic mode one bar through the marker, and
            /// other modes nothing.
            /// </summary>
            public List<EntityGeometry> GetViewGeometry(RfPresentationMode presentationMode, RfBarInstance.ViewType barView, List<Polyline3d> areaContours, out List<Polyline3d> barContours)
            {
                if (!m_bEnabled)
                {
                    barContours = null;
                    return new List<EntityGeometry>();
                }
                switch (presentationMode)
                {
                    case RfPresentationMode.FullView:
                        {
                            return RfUtil.SegmentsToRfBarsView(m__listCutLines, Diameter, barView, out barContours);
                        }
                    case RfPresentationMode.Schematic:
                        {
                            return GetSchematicViewGeometry(barView,areaContours, out barContours);
                        }
                }
                barContours = null;
                return new List<EntityGeometry>();
            }

            /// <summary>
            /// One line through the marker, spanning the contours' bounding box across the spacing
            /// direction, clipped to the contours.
            /// </summary>
            public List<LineSeg3d> GetSchematicLines(List<Polyline3d> contours)
            {
                var perpVec = m__vDirection.GetPerpendicularVector();

                var invDistrTfm = m_area.GetDistribTfm().Inverse();

                var boundBlock = contours.GetBoundBlock(true);
                var mn = boundBlock.GetMinimumPoint();
                var mx = boundBlock.GetMaximumPoint();

                var trueSketchPt = m_ptSketchBarPosition.TransformBy(invDistrTfm);
                var ptmn = new Plane3d(mn, perpVec);
                var ptMinOrnto = trueSketchPt.OrthoProject(ptmn);
                var ptmx = new Plane3d(mx, perpVec);
                var ptMaxOrnto = trueSketchPt.OrthoProject(ptmx);
                var minmaxLine = new LineSeg3d(ptMinOrnto, ptMaxOrnto);

                var cutEntity = new EntityGeometry[] { new EntityGeometry(minmaxLine) };
                return RfAreaInstance.CutGeometry(cutEntity, contours)
                                     .Select(eg => eg.LineSeg).ToList();
            }

            public List<EntityGeometry> GetSchematicViewGeometry(RfBarInstance.ViewType barView, List<Polyline3d> contours, out List<Polyline3d> barContours)
            {
                return RfUtil.SegmentsToRfBarsView(GetSchematicLines(contours), Diameter, barView, out barContours);
            }

            /// <summary>
            /// Lays bars at multiples of the step along the spacing direction, each spanning the
            /// box, then clips them to the contours. E.g. step 100, box start 150 and extent 1000
            /// along the direction put the first bar at 200 and give floor(1000/100)+1 = 11
            /// candidates up to 1200; parts outside the contours are removed by the cut.
            /// </summary>
            public List<LineSeg3d> GetCutLinesGeometry(List<Polyline3d> areaContours)
            {
                var perpVec = m__vDirection.GetPerpendicularVector();
                var box = areaContours.GetBoundBlock(true);
                var mn = box.GetMinimumPoint();
                var size = box.GetMaximumPoint() - mn;

                var distribSize = Math.Abs(size.DotProduct(m__vDirection));
                var perpParalSize = size.DotProduct(perpVec);

                var ptMn = mn.GetAsVector();

                // Rounding to 4 decimals keeps a start such as 200.00000001 at 200 rather than
                // letting the ceiling move the first bar to 300.
                var pointParam = Math.Round(m__vDirection.DotProduct(ptMn), 4);
                var perpPointParam = perpVec.DotProduct(ptMn);

                var firstPar = Math.Ceiling(pointParam / m_rDistrStep) * m_rDistrStep;

                var perpPtFirst = (perpVec * perpPointParam + m__vDirection * firstPar).GetVectorAsPoint();

                var step = (int)Math.Floor(distribSize / m_rDistrStep);
                ++step;
                var segList = new List<LineSeg3d>();
                for (int i = 0; i < step; ++i)
                {
                    var newPt = perpPtFirst + m__vDirection * m_rDistrStep * i;
                    var newEndPt = newPt + perpVec * perpParalSize;
                    var seg = new LineSeg3d(newPt, newEndPt);
                    segList.Add(seg);
                }

                var entGeom = segList.Select(ls => new EntityGeometry(ls)).ToArray();
                var cutGeom = RfAreaInstance.CutGeometry(entGeom, areaContours).Select(eg => eg.LineSeg).ToList();

                return cutGeom;
            }

            #endregion Draw methods

            #region Serialization
            /// <summary>
            /// Keyed format 2.0. Mass per unit is not stored and is recovered on load; both IDs are
            /// marked as hard references before writing.
            /// </summary>
            public hresult OnMcSerialization(McSerializationInfo info)
            {
                if (info == null)
                    return hresult.e_InvalidArg;

                info.Add("Major", 2);
                info.Add("Minor", 0);

                info.Add("bEnabled", m_bEnabled);

                info.Add("Standard", m_sRfStandard);
                info.Add("Class", m_sRfClass);
                info.Add("Diameter", m_rDiameter);
                info.Add("DistrStep", m_rDistrStep);

                info.Add("ptSketchBar", m_ptSketchBarPosition);
                m_rangeObjectId.IsHardRef = true;
                info.Add("rangeObjId", m_rangeObjectId);
                m_markNoteId.IsHardRef = true;
                info.Add("markNoteId", m_markNoteId);

                return hresult.s_Ok;
            }

            public hresult OnMcDeserialization(McSerializationInfo info)
            {
                if (info == null)
                    return hresult.e_InvalidArg;

               // версия
                int major;
                if (!info.GetValue("Major", out major))
                    return hresult.e_Fail;
                int minor;
                if (!info.GetValue("Minor", out minor))
                    return hresult.e_Fail;
                if (major != 2)
                    return hresult.e_NotImplemented;

                if (!info.GetValue("bEnabled", out m_bEnabled))
                    return hresult.e_Fail;

                if (!info.GetValue("Standard", out m_sRfStandard))
                    return hresult.e_Fail;
                if (!info.GetValue("Class", out m_sRfClass))
                    return hresult.e_Fail;
                if (!info.GetValue("Diameter", out m_rDiameter))
                    return hresult.e_Fail;
                if (!info.GetValue("DistrStep", out m_rDistrStep))
                    return hresult.e_Fail;

                if (!info.GetValue("ptSketchBar", out m_ptSketchBarPosition))
                    return hresult.e_Fail;

                if (!info.GetValue("rangeObjId", out m_rangeObjectId))
                    return hresult.e_Fail;

                if (!info.GetValue("markNoteId", out m_markNoteId))
                    return hresult.e_Fail;

                // Re-applies the diameter through the size table so mass per unit, absent from
                // this format, is filled in.
                SetDiameterByGost(m_rDiameter, true);

                return hresult.s_Ok;
            }
            /// <summary>
            /// Version 3 is handled by _read_3_x; version 4 adds mass per unit and a closing
            /// version block.
            /// </summary>
            public hresult read(McStream S)
            {
                short major, minor;
                if (!S.GetVersion(out major, out minor))
                    return hresult.e_NotImplemented;
                if (major == 3)
                    return _read_3_x(S, minor);
                if (major != 4)
                    return hresult.e_NotImplemented;

                S.GetBool(out m_bEnabled);

                S.GetString(out m_sRfStandard);
                S.GetString(out m_sRfClass);
                S.GetDouble(out m_rDiameter);
                S.GetDouble(out m_rDistrStep);

                S.GetPoint(ref m_ptSketchBarPosition);

                S.GetId(ref m_rangeObjectId);
                S.GetId(ref m_markNoteId);

                S.GetDouble(out m_rMassPerUnit);

                S.ReadVersionBlockEnd();
                return hresult.s_Ok;
            }

            /// <summary>
            /// Minor version 0 streams lack mass per unit, so it is taken from the size table.
            /// </summary>
            private hresult _read_3_x(McStream S, int minor)
            {
                S.GetBool(out m_bEnabled);

                S.GetString(out m_sRfStandard);
                S.GetString(out m_sRfClass);
                S.GetDouble(out m_rDiameter);
                S.GetDouble(out m_rDistrStep);

                S.GetPoint(ref m_ptSketchBarPosition);

                S.GetId(ref m_rangeObjectId);
                S.GetId(ref m_markNoteId);

                if (minor > 0)
                {
                    S.GetDouble(out m_rMassPerUnit);
                }
                else
                {
                    SetDiameterByGost(m_rDiameter, true);
                }
                return hresult.s_Ok;
            }

            /// <summary>
            /// Field order must match what read expects for version 4.
            /// </summary>
            public hresult write(McStream S)
            {
                S.PutVersion(4, 0);

                S.PutBool(m_bEnabled);

                S.PutString(m_sRfStandard);
                S.PutString(m_sRfClass);
                S.PutDouble(m_rDiameter);
                S.PutDouble(m_rDistrStep);

                S.PutPoint(m_ptSketchBarPosition);

                // идентификаторы объектов, как правило, не пишутся в поток,
                // поскольку пересоздаются автоматически.
                // Мы устанавливаем здесь явным образом флаг, указывая, что объект
                // записывается напрямую
                S.PutId(m_rangeObjectId, McObjectId.TypeModifier.PR_Owned | McObjectId.TypeModifier.PR_HardRef);
                S.PutId(m_markNoteId, McObjectId.TypeModifier.PR_Owned | McObjectId.TypeModifier.PR_HardRef);

                S.PutDouble(m_rMassPerUnit);

                S.WriteVersionBlockEnd();
                return hresult.s_Ok;
            }

            public bool SupportMcStreamSerialization()
            {
                return true;
            }
            #endregion Serialization

            /// <summary>
            /// Schematic mode only: a grip at the marker in world. Dragging moves the marker by the
            /// offset converted to ECS, on the grid of the same direction in the grip's target
            /// object.
            /// </summary>
            internal void GetGripPoints(List<McBaseGrip> gripsList)
            {
                if (!m_bEnabled)
                {
                    return;
                }

                if (m_area.m_presentationMode != RfPresentationMode.Schematic)
                {
                    return;
                }
                m_area.GetECS(out Matrix3d tfm);
                var centralGrip = new McSmartGrip<RfAreaInstance>(m_ptSketchBarPosition.TransformBy(tfm));
                centralGrip.MoveGrip = (RfAreaInstance obj, McBaseGrip grip, Vector3d offset) =>
                {
                    // Uses the ECS captured when the grip was built.
                    var ggtr = tfm.Inverse();
                    var locOffset = offset.TransformBy(ggtr);
                    var prPop = obj.GetDistribution(m__dirEnum);
                    if (prPop != null)
                    {
                        prPop.SetSketchBarPosition(prPop.m_ptSketchBarPosition + locOffset);
                    }
                };

                gripsList.Add(centralGrip);
            }

            /// <summary>
            /// Keys are suffixed with the caller's index; the area writes 0 for the horizontal grid
            /// and 1 for the vertical grid.
            /// </summary>
            internal void WriteToRegister(RegStorage rs, int idx)
            {
                rs["DistrStandard_" + idx] = m_sRfStandard;
                rs["DistrClass_" + idx] = m_sRfClass;
                rs["DistrDiam_" + idx] = this.Diameter;
                rs["DistrStep_" + idx] = this.DistrStep;
                rs["DistrEnabled_" + idx] = this.Enabled;
            }

            /// <summary>
            /// Missing keys fall back to defaults: diameter 12, step 200, enabled. Standard, class
            /// and diameter are set in that order so each lookup sees the previous values.
            /// </summary>
            internal void ReadFromRegister(RegStorage rs, int idx)
            {
                string standardDefault = "ГОСТ 34028-2016";
                var sRfStandard = Convert.ToString(RfExtensions.GetValueOrDefault(rs, "DistrStandard_" + idx, standardDefault));
                string classDefault = "А400";
                var sRfClass = Convert.ToString(RfExtensions.GetValueOrDefault(rs, "DistrClass_" + idx, classDefault));
                double diaDefault = 12;
                var rdia = Convert.ToDouble(RfExtensions.GetValueOrDefault(rs, "DistrDiam_" + idx, diaDefault));

                this.SetRfStandard(sRfStandard);
                this.SetRfClass(sRfClass);
                this.SetDiameterByGost(rdia);

                double stepDefault = 200;
                this.DistrStep = Convert.ToDouble(RfExtensions.GetValueOrDefault(rs, "DistrStep_" + idx, stepDefault));
                this.SetEnabled(Convert.ToBoolean(RfExtensions.GetValueOrDefault(rs, "DistrEnabled_" + idx, true)));

            }

            #region IMcDynamicProperties interface
            /// <summary>
            /// The horizontal grid uses index 1 and the vertical grid 0; the index is appended to
            /// each property name, matching the digit routing in the area's GetProperty.
            /// </summary>
            public ICollection<McDynamicProperty> GetProperties()
            {
                int distrIndex = -1;
                string sCategory = "";
                if (m__dirEnum == RfGridDistribDirection.Horizontal)
                {
                    distrIndex = 1;
                    sCategory = Resources.Strings.LongitudinalDistrib;
                }
                else if (m__dirEnum == RfGridDistribDirection.Vertical)
                {
                    distrIndex = 0;
                    sCategory = Resources.Strings.TransverseDistrib;
                }
                var planeProps = new List<McDynamicProperty>
                {
                    GetProperty("barStandard", sCategory, distrIndex),
                    GetProperty("barClass", sCategory, distrIndex),
                    GetProperty("barDiameter", sCategory, distrIndex),
                    GetProperty("rfElsCount", sCategory, distrIndex),
                    GetProperty("rfStepLng", sCategory, distrIndex),
                };
                return planeProps;
            }


            /// <summary>
            /// Labels show idx+1. Class and diameter choices come from the current standard and are
            /// read-only when that standard does not contain the current class.
            /// </summary>
            public RfDynamicProperty GetProperty(string name, string sCategory, int idx)
            {
                var userIdx = idx + 1;
                string idxEnd = userIdx.ToString();
                RfDynamicProperty res = null;
                switch (name)
                {
                    case "barStandard":
                        {
                            var supportedGosts = RfBarGost.Gosts;
                            res = new RfExclusiveCollectionProperty<string>(name + idx, Resources.Strings.Standard + " " + idxEnd, sCategory,
                                                                           supportedGosts, () => RfStandard,
                                                                           SetRfStandard);
                            res.AddExtendedAttribute(ExAttributesProperties.ByBlock_ByReference);
                            res.SetReadOnly(supportedGosts.Length == 0);
                            break;
                        }
                    case "rfElsCount":
                        {
                            res = new RfIntProperty(name + idx, Resources.Strings.Amount + " " + idxEnd, sCategory,
                                                        () => RfCount, null);
                            break;
                        }
                    case "rfStepLng":
                        {
                            res = new RfDoubleProperty(name + idx, Resources.Strings.Step + " " + idxEnd, sCategory,
                                                      () => DistrStep, SetDistrStep);
                            break;
                        }
                    case "DistrMNStr1":
                        {
                            res = new RfStringProperty(name + idx, "Mark Str1" + idxEnd, sCategory, () => GetMarkName1(), null);
                            res.SetBrowsable(false);
                            break;
                        }
                    case "DistrMNStr2":
                        {
                            res = new RfStringProperty(name + idx, "Mark Str2" + idxEnd, sCategory, () => GetMarkName2(), null);
                            res.SetBrowsable(false);
                            break;
                        }
                    case "rfMassPerUnit":
                        {
                            res = new RfDoubleProperty(name + idx, "Distr Mass P.U." + idxEnd, sCategory, () => MassPerUnit, null);
                            res.SetBrowsable(false);
                            break;
                        }
                }

                RfBarGost.TryGetGost(this.RfStandard, out var gost);
                var isAllowedClassChange = gost == null ? false : gost.ContainsGostClass(this.RfClass);

                switch (name)
                {
                    case "barClass":
                        {
                            var prop = new RfExclusiveCollectionProperty<string>(name + idx, Resources.Strings.Class + " " + idxEnd, sCategory,
                                                                                 null, () => RfClass,
                                                                                 SetRfClass);
                            prop.AddExtendedAttribute(ExAttributesProperties.ByBlock_ByReference);
                            prop.SetReadOnly(!isAllowedClassChange);
                            if (isAllowedClassChange)
                            {
                                prop.SetValuesList(gost.GostClasses);
                            }
                            return prop;
                        }
                    case "barDiameter":
                        {
                            var prop = new RfExclusiveCollectionProperty<double>(name + idx, Resources.Strings.Diameter + " " + idxEnd, sCategory,
                                                                                 null, () => Diameter,
                                                                                 SetDiameterByGost);
                            prop.SetReadOnly(!isAllowedClassChange);
                            if (isAllowedClassChange)
                            {
                                prop.SetValuesList(gost.GetSortedDiameters(RfClass));
                            }
                            return prop;
                        }
                }

                return res;
            }

            #endregion IMcDynamicProperties interface
        }
        #endregion Distributions

        /// <summary>
        /// Stores this area's settings as defaults for new areas; exceptions are only logged.
        /// </summary>
        public void WriteToRegister(RegStorage rs)
        {
            if (rs == null)
            {
                return;
            }

            try
            {
                rs["UseInSpec"] = this.GetUseInSpecification();
                rs["m_presentationMode"] = (int)m_presentationMode;
                rs["m_barView"] = (int)m_barViewType;
                rs["HorOnTop"] = HorizontalOnTop;
                rs["BarOverhang"] = BarOverhang;
                rs["ShowReinfBord"] = ShowReinfBorder;
                rs["ShowFormBord"] = ShowFormworkBorder;
                rs["CalcMode"] = (int)CalcMode;

                rs["MarkFlags"] = (int)MarkFlags;
                rs["MarkType"] = (int)MarkType;

                m_horizontalDistrib.WriteToRegister(rs, 0);
                m_verticalDistrib.WriteToRegister(rs, 1);
                var blockRefCutProp = GetProperty("CutMode");
                if (blockRefCutProp != null)
                {
                    rs["OverlayOptionsA"] = blockRefCutProp.GetValue();
                }
            }
            catch (Exception ex)
            {
                KmUtil.DbgErrMsg(ex.ToString());
            }
        }

        /// <summary>
        /// Applies stored defaults through the setters. The cut mode is applied in its own try
        /// block, so its failure does not undo the rest.
        /// </summary>
        public void ReadFromRegister(RegStorage rs)
        {
            if (rs == null)
            {
                return;
            }

            try
            {
                var uses = RfExtensions.GetValueOrDefault(rs, "UseInSpec", true); // По умочанию - Да
                SetUseInSpecification(Convert.ToBoolean(uses));
                PresentationMode = (RfPresentationMode)Convert.ToInt32(RfExtensions.GetValueOrDefault(rs, "m_presentationMode", 0));
                BarViewType = (RfBarInstance.ViewType)Convert.ToInt32(RfExtensions.GetValueOrDefault(rs, "m_barView", 4));
                SetHorizontalOnTop(Convert.ToBoolean(RfExtensions.GetValueOrDefault(rs, "HorOnTop", true)));
                SetBarOverhang(Convert.ToDouble(RfExtensions.GetValueOrDefault(rs, "BarOverhang", 0d)));// По умочанию - 0
                SetShowReinfBorder(Convert.ToBoolean(RfExtensions.GetValueOrDefault(rs, "ShowReinfBord", true))); // По умочанию - Показывать границу 
                SetShowFormworkBorder(Convert.ToBoolean(RfExtensions.GetValueOrDefault(rs, "ShowFormBord", true))); // По умочанию - Показывать границу
                CalcMode = (RfCalculationMode)Convert.ToInt32(RfExtensions.GetValueOrDefault(rs, "CalcMode", 0));
                MarkFlags = (RfDistributionMarkFlags)(uint)Convert.ToInt32(RfExtensions.GetValueOrDefault(rs, "MarkFlags", 0));
                MarkType = (RfDistributionMarkType)Convert.ToInt32(RfExtensions.GetValueOrDefault(rs, "MarkType", 0));

                m_horizontalDistrib.ReadFromRegister(rs, 0);
                m_verticalDistrib.ReadFromRegister(rs, 1);
            }
            catch (Exception ex)
            {
                KmUtil.DbgErrMsg(ex.ToString());
            }

            try
            {
                var ovl = RfExtensions.GetValueOrDefault(rs, "OverlayOptionsA", 2);
                var blockRefCutProp = GetProperty("CutMode");
                if (blockRefCutProp != null)
                {
                    blockRefCutProp.SetValue(ovl);
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        /// <summary>
        /// Interactive contour input used by PlaceObject.
        /// </summary>
        private class AreaPlacementMode
        {
            public const int ADD_CONTOUR_CMD_ID = 1;
            public const int SPECIFY_ST_PT_CMD_ID = 2;

            private readonly InputJig m_jig;
            private readonly RfAreaInstance m_area;
            private readonly McTransientGraphics m_transientGraphics;

            /// <summary>
            /// Last used contour build method, shared by every placement and reused as the next
            /// default.
            /// </summary>
            private static ContourBuildMethod s_buldMethod = ContourBuildMethod.Clean;

            public AreaPlacementMode(RfAreaInstance area)
            {
                m_area = area;
                m_jig = new InputJig();
                m_transientGraphics = new McTransientGraphics();
            }

            public void RunMode()
            {
                _RunMode();
                m_transientGraphics.HideAll();
            }

            /// <summary>
            /// Each pass builds a contour set, merges it with the existing contours and shows them,
            /// then offers Add contour or Specify start point. Empty input ends the loop, A repeats
            /// it, and S asks for a start point and ends.
            /// </summary>
            private void _RunMode()
            {
                while (true)
                {
                    var service = new McContourBuilder();
                    service.InitFlags(ContourBuildFlag.Default | ContourBuildFlag.Default | ContourBuildFlag.Default);
                    service.SetExcludedCLSIDs(new[] { KmUtil.RfGridInstanceClassTypeID, KmUtil.KmViewInstClassTypeID });
                    service.FirstPointSelecting += OnFirstPointSelecting;

                    var holedArea = service.BuildContour(s_buldMethod);

                    if (holedArea == null)
                    {
                        return;
                    }

                    var contourList = new List<Polyline3d>(holedArea.GetAllContours());
                    if (contourList.Count == 0)
                    {
                        return;
                    }

                    s_buldMethod = service.GetLastMethod();

                    // Existing contours are added back in world, since SetContours replaces the
                    // whole list.
                    contourList.AddRange(m_area.GetECSContours());

                    m_area.SetContours(contourList);

                    m_jig.OnCommand = null;
                    m_jig.MouseMove = null;

                    DrawContours();
                    // SetContours may reject every contour; input then starts again.
                    if (m_area.m_listContrours.Count == 0)
                    {
                        continue;
                    }

                    m_jig.BuildCommand()
                         .Add(ADD_CONTOUR_CMD_ID, Resources.Strings.AddContour, "A")
                         .Add(SPECIFY_ST_PT_CMD_ID, Resources.Strings.SpecifyStartPoint, "S")
                         .Complete();

                    // A plain point or cancel ends placement and keeps the contours.
                    var result = m_jig.GetPoint(Resources.Strings.Options);
                    if (result.Result == InputResult.ResultCode.Normal || result.Result == InputResult.ResultCode.Cancel)
                    {
                        return;
                    }

                    if (result.Result == InputResult.ResultCode.Cancel)
                    {
                        m_area.DbEntity.Erase();
                        return;
                    }

                    if (result.Result == InputResult.ResultCode.Command)
                    {
                        var cmdId = m_jig.GetCommand().CommandID;
                        if (cmdId == ADD_CONTOUR_CMD_ID)
                        {
                            continue;
                        }
                        else if (cmdId == SPECIFY_ST_PT_CMD_ID)
                        {
                            m_jig.SetCommands("");
                            result = m_jig.GetPoint(Resources.Strings.SpecifyStartPoint);
                            if (result.Result == InputResult.ResultCode.Normal)
                            {
                                m_area.SetStartDistribPoint(result.Point);
                            }
                            return;
                        }
                        return;
                    }
                }
            }
            private void OnFirstPointSelecting(object sender, FirstContourPointSelectingEventArgs e)
            {
                RfUtil.OnSelectView(e.pt);
            }

            /// <summary>
            /// Shows the current contours as wide green transient polylines, replacing the previous
            /// display.
            /// </summary>
            private void DrawContours()
            {
                m_transientGraphics.HideAll();

                var contourList = m_area.GetECSContours();
                var geomList = new List<EntityGeometry>();
                foreach (var contour in contourList)
                {
                    contour.Vertices.ConstantWidth = 20;
                    geomList.Add(new EntityGeometry(contour)
                    {
                        Color = Color.Green
                    });
                }

                m_transientGraphics.Show(geomList);
            }
        }

    }
}
