/*
 * Implements a drawing entity for a flat concrete plate: a rectangular or free-form outline with
 * cut-out holes, a thickness and a set of concrete grade strings, drawn either as the front
 * outline or as a thickness-wide side or top projection, with a hatch per projection. Setters
 * check for a real change, call TryModify and raise RfStateFlags bits; OnUpdate later consumes
 * those bits to rebuild or move a linked note object and redraw the host view. Geometry lives in a
 * local frame given by m_tfm, scaled by 1/DScale in GetECS, and input and output polylines pass
 * through that frame plus an alignment offset. Placement runs a nested interactive state machine,
 * then registers the entity in the project working group, binds a material or assembly meta object
 * and attaches it to a host view. read and write persist the same fields in one fixed order.
 */
using McKM.Resources;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Geometry.UI;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Services;
using Pelvira.Symbols;
using Pelvira.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using Pelvira.Constants;
using System.Linq;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM
{
    /// <summary>
    /// The attribute ties this type to a fixed class GUID and to a display name taken from the
    /// resource strings.
    /// </summary>
    [CustomEntity("{3127AB49-186D-4E4D-9872-6F7AC08EAC6E}", "RfContourInstance", "McKM.Resources.Strings.resources/RfContourClsName")]
    public class RfContourInstance : McOverlappedBase, IMcDynamicProperties
    {
        /// <summary>
        /// Default construction goes through the flags overload with no flags, which in turn picks
        /// facet overlay mode.
        /// </summary>
        public RfContourInstance()
          : this(CreateObjectFlags.None)
        {
        }
        public RfContourInstance(CreateObjectFlags flags)
          : this(flags, ObjectOverlays.OverlayModeEnum.OM_Facet)
        {
        }

        /// <summary>
        /// Allocates the contour polyline and one hidden hatch geometry for every slot of
        /// m_hatchGeomsForProj up front, because GetHatchGeometryForProjection, OnDraw and write
        /// use every slot without null checks.
        /// </summary>
        public RfContourInstance(CreateObjectFlags flags, ObjectOverlays.OverlayModeEnum mode)
          : base(mode)
        {
            m_contourPline = new Polyline3d();
            for (int i = 0; i < m_hatchGeomsForProj.Length; ++i)
            {
                m_hatchGeomsForProj[i] = new EntityGeometry(new Hatch());
                m_hatchGeomsForProj[i].Visible = false;
            }
            // Unless NotInitDbEntity is passed, the drawing and measure scales are copied from the
            // current style; DScale later divides the ECS in GetECS.
            if ((flags & CreateObjectFlags.NotInitDbEntity) == 0)
            {
                DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
            }
            // Runs last so the grade fields are filled from the default standard's parameters; if
            // that lookup fails they stay empty strings.
            SetStandard(DEFAULT_STANDARD);
        }
        /// <summary>
        /// True only while PlaceObject is running; RebuildMarkNote checks the backing field so no
        /// note is created during interactive placement.
        /// </summary>
        public bool InPlaceMode
        {
            get { return m__bInPlaceMode; }
        }

        /// <summary>
        /// Edits a copy of the hatch for the current projection and writes it back only when the
        /// dialog returns true, so a cancelled dialog leaves the stored hatch untouched; the dialog
        /// result is returned.
        /// </summary>
        public bool ShowHatchDialog()
        {
            var geom = GetHatchGeometryForProjection(m_projection);
            var res = Pelvira.Geometry.UI.HatchPropertiesEditor.ShowDialog(geom);
            if (res)
            {
                SetHatchGeometryForProjection(geom, m_projection);
            }
            return res;
        }
        /// <summary>
        /// Returns a clone so callers such as OnDraw, which overwrites the hatch boundary contours,
        /// cannot alter the stored hatch.
        /// </summary>
        public EntityGeometry GetHatchGeometryForProjection(RfProjectionView proj)
        {
            int idx = ProjectionToHatchIdx(proj);

            return (EntityGeometry)m_hatchGeomsForProj[idx].Clone();
        }

        /// <summary>
        /// Maps a projection to one of the five hatch slots: Above 1, Below 2, Left 3, Right 4, and
        /// every other view, including Front, Back and Section, shares slot 0.
        /// </summary>
        static int ProjectionToHatchIdx(RfProjectionView proj)
        {
            switch (proj)
            {
                case RfProjectionView.Above: return 1;
                case RfProjectionView.Below: return 2;
                case RfProjectionView.Left: return 3;
                case RfProjectionView.Right: return 4;
                default: return 0;
            }
        }

        /// <summary>
        /// Gives the stored custom polyline in world coordinates by applying the ECS to a clone;
        /// the alignment offset is not applied, and for a rectangle this is still the stored
        /// polyline, not the rectangle built by GetActualContour. MoveContourGrip feeds the result
        /// back into SetContourShape.
        /// </summary>
        public Polyline3d GetContourShapePolyline()
        {
            Matrix3d ecs;
            GetECS(out ecs);
            var res = (Polyline3d)m_contourPline.Clone();
            res.TransformBy(ecs);
            return res;
        }

        /// <summary>
        /// Decides by precedence: a bound assembly group means true, else a bound meta material
        /// means false, and only with neither bound does the private m__bIsAssemblyUnit flag
        /// decide.
        /// </summary>
        public bool IsAssemblyUnit()
        {
            if (AssemblyGroup != null)
            {
                return true;
            }
            if (RfMetaObj != null)
            {
                return false;
            }
            return m__bIsAssemblyUnit;
        }

        /// <summary>
        /// Sums the areas, measured with KmUtil.Tol, of the loops GetJoinedHoles returns for the
        /// given contour.
        /// </summary>
        double GetHolesArea(Polyline3d contour)
        {
            List<Polyline3d> joinedHoles = GetJoinedHoles(contour);
            double holesArea = 0;
            foreach (var h in joinedHoles)
            {
                holesArea += h.GetArea(KmUtil.Tol);
            }
            return holesArea;
        }

        /// <summary>
        /// Takes the area of the actual outline and, when m_bUseHolesInSpec is set, subtracts the
        /// joined hole area. The result is in local-frame units, then multiplied by 1e-06 for the
        /// rfObjArea property: a 1000 by 1000 rectangle without holes gives 1000000 * 1e-06 = 1.
        /// </summary>
        public double GetArea()
        {
            var contour = GetActualContour();
            double area = contour.GetArea(KmUtil.Tol);
            if (m_bUseHolesInSpec)
            {
                var holesArea = GetHolesArea(contour);

                area -= holesArea;
                // Holes can exceed the clipped outline or round to it, so anything Util.FLE
                // reports as not above zero is clamped to 0.
                if (Util.FLE(area, 0))
                {
                    area = 0;
                }
            }
            return area * 1e-06;
        }

        /// <summary>
        /// Volume is GetArea times thickness times 0.001, so an area of 1 with thickness 200 gives
        /// 1 * 200 * 0.001 = 0.2; it therefore inherits the hole deduction chosen by
        /// m_bUseHolesInSpec.
        /// </summary>
        public double GetVolume()
        {
            return GetArea() * m_rThickness * 0.001;
        }

        /// <summary>
        /// A rectangle reports its stored width; a custom outline reports the Y size of its local
        /// axis-aligned box, taken before the ECS rotation and 1/DScale scaling; any other type
        /// value gives 0.
        /// </summary>
        public double GetWidth()
        {
            switch (m_contourType)
            {
                case ContourTypes.Rect: return m_rWidth;
                case ContourTypes.Custom: return m_contourPline.OrthoBoundBlock().SizeByY;
            }
            return 0;
        }

        /// <summary>
        /// Same as GetWidth but along X: stored length for a rectangle, local box X size for a
        /// custom outline, 0 otherwise.
        /// </summary>
        public double GetLength()
        {
            switch (m_contourType)
            {
                case ContourTypes.Rect: return m_rLength;
                case ContourTypes.Custom: return m_contourPline.OrthoBoundBlock().SizeByX;
            }
            return 0;
        }
        /// <summary>
        /// Creates a meta object of kind 5 with the given subtype id under the host group, copies
        /// this entity's data into it with SyncWithObject and binds this entity's project node to
        /// it. Returns false for a null group or a created object that is not an RfMetaMaterial,
        /// otherwise the bind result.
        /// </summary>
        internal bool CreateMetaMaterialAndBindObject(
          KmGroup hostGroup, String sSubTypeId)
        {
            if (hostGroup == null)
                return false;
            var matMo = hostGroup.CreateRfMetaObject(5, sSubTypeId) as RfMetaMaterial;
            if (matMo == null)
                return false;
            matMo.SyncWithObject(this);
            return matMo.BindObject(DbEntity.ProjectNode, false);
        }


        /// <summary>
        /// Adds a "kmconstruction" subgroup typed as a structural element, resets its count
        /// override and binds this entity's project node into it as an embedded object; returns
        /// false for a null group, otherwise the bind result.
        /// </summary>
        internal bool CreateMetaAssemblyAndBindObject(
          KmGroup hostGroup)
        {
            if (hostGroup == null)
                return false;
            var eleGrp = hostGroup.CreateSubGroup("kmconstruction");
            eleGrp.SetRfAssemblyType(RfAssemblyTypes.StructElement);
            eleGrp.ResetCountOverride();
            return eleGrp.BindRfEmbeddedObject(DbEntity.ProjectNode);
        }

        /// <summary>
        /// Produces the note text, read through the hidden rfMarkStr1 property. None gives an empty
        /// string; for the single-value types a bound assembly group is asked first, then the meta
        /// material, and with neither bound the method falls through to a single space.
        /// </summary>
        public String GetMarkName1()
        {
            if (m_markType == MarkType.None)
                return "";

            KmGroup assemblyGrp = AssemblyGroup;
            RfMetaMaterial matMo = RfMetaObj;
            String strMatType = "";
            if (assemblyGrp != null)
                strMatType = "Конструктивный Элемент";
            // Assigned after the assembly label, so when both are bound the material type wins
            // here, while the single-value cases below prefer the assembly group.
            if (matMo != null)
                strMatType = matMo.GetObjectType();

            switch (m_markType)
            {
                case MarkType.Denomination:
                    if (assemblyGrp != null)
                        return assemblyGrp.Name;
                    if (matMo != null)
                        return matMo.GetDenomination();
                    break;
                case MarkType.Mark:
                    if (assemblyGrp != null)
                        return assemblyGrp.Position;
                    if (matMo != null)
                        return matMo.PartPosition;
                    break;
                case MarkType.Position:
                    if (assemblyGrp != null)
                        return assemblyGrp.RfAssemblyPos;
                    if (matMo != null)
                        return matMo.AsmPosition.ToString();
                    break;
                case MarkType.Type:
                    if (assemblyGrp != null)
                        return "Конструктивный Элемент";
                    if (matMo != null)
                        return matMo.GetObjectType();
                    break;
                // The combined types append a fixed literal to strMatType whatever is bound; with
                // nothing bound the text starts with a space.
                case MarkType.TypeAndDensity:
                    return String.Format("{0} {1}", strMatType, "плотность");
                case MarkType.TypeAndDurability:
                    return String.Format("{0} {1}", strMatType, "класс прочн.");
            }
            return " ";
        }
        /// <summary>
        /// Asks for the assembly group bound to this entity's project node on every read; any
        /// exception is swallowed and reported as null, so null means either not bound or lookup
        /// failed.
        /// </summary>
        public KmGroup AssemblyGroup
        {
            get
            {
                try
                {
                    return KmGroup.GetBoundRfAssemblyGroup(
                      DbEntity.ProjectNode);
                }
                catch { }
                return null;
            }
        }
        /// <summary>
        /// First tries the cached id m__guidMO through the project's node table; if that does not
        /// resolve, asks for the meta object bound to the project node and caches its id for later
        /// reads. Every successful read wraps the node in a new RfMetaMaterial, and any exception
        /// yields null.
        /// </summary>
        public RfMetaMaterial RfMetaObj
        {
            get
            {
                try
                {
                    if (m__guidMO != Guid.Empty)
                    {
                        McProject project = DbEntity.GetProject();
                        if (project != null)
                        {
                            McPrjNode mo = project.GetNode(m__guidMO) as McPrjNode;
                            if (mo != null)
                            {
                                return new RfMetaMaterial(mo);
                            }
                        }
                    }

                    RfMetaMaterial matMo = RfMetaObject.GetBoundMetaObject(
                      DbEntity.ProjectNode) as RfMetaMaterial;
                    if (matMo != null)
                        m__guidMO = matMo.ID.ToGuid();
                    return matMo;
                }
                catch { }
                return null;
            }
        }

        public bool UseHolesInSpec
        {
            get
            {
                return m_bUseHolesInSpec;
            }
        }

        /// <summary>
        /// Holes are kept in the frame before the alignment offset, so world copies need the
        /// alignment-offset matrix premultiplied by the ECS, the same composition
        /// InsertHoleGeometry inverts when storing them.
        /// </summary>
        public List<Polyline3d> GetECSHoles()
        {
            Matrix3d ecs;
            GetECS(out ecs);
            ecs = GetALigmentOffsetMatrix().PreMultiplyBy(ecs);
            List<Polyline3d> res = new List<Polyline3d>();
            foreach (var h in m_holesList)
            {
                var hl = (Polyline3d)h.Clone();
                hl.TransformBy(ecs);
                res.Add(hl);
            }
            return res;
        }

        /// <summary>
        /// Class type id obtained from the base GetTypeID for this class.
        /// </summary>
        public static Guid TypeID
        {
            get
            {
                return GetTypeID(typeof(RfContourInstance));
            }
        }

        /// <summary>
        /// Resolves the host view lazily: only when the stored id is null and this object already
        /// has an id is RfUtil asked for the project host view, whose id is then cached. The
        /// chained casts give null when the id does not lead to a KmViewInstance.
        /// </summary>
        public KmViewInstance HostViewInst
        {
            get
            {
                if (m_IdHostView.IsNull)
                {
                    McObjectId id = ID;
                    McObjectId id2;
                    if (!id.IsNull && RfUtil.TryGetProjectHostView(DbEntity, out id2))
                    {
                        m_IdHostView = id2;
                    }
                }
                return m_IdHostView.GetObject() as McEntity as KmViewInstance;
            }
        }

        internal bool IsCycleInsertion
        {
            get { return m_IsCycleInsertion; }

            set { m_IsCycleInsertion = value; }
        }

        internal bool IsMultipleInsertion {
            get { return m_IsMultipleInsertion; }
            set { m_IsMultipleInsertion = value; }
        }

        internal bool IsEditDlgClosedByEscape
        {
            get { return m_IsEditDlgClosedByEscape; }
            set { m_IsEditDlgClosedByEscape = value; }
        }

        internal bool IsEditDlgClosedByEnter {
            get { return m_IsEditDlgClosedByEnter; }
            set { m_IsEditDlgClosedByEnter = value; }
        }
        /// <summary>
        /// Handler for the edit dialog's closed event: records a close on Enter or, failing that,
        /// on Escape, then terminates the held jig if there is one.
        /// </summary>
        private void EditDialog_Closed(object sender, EventArgs e)
        {
            McKM.UI.Views.RfContour_EditDialog dlg = sender as McKM.UI.Views.RfContour_EditDialog;
            if (dlg != null)
            {
                if (dlg.IsClosedOnEnter)
                {
                    IsEditDlgClosedByEnter = true;
                }
                else if (dlg.IsClosedOnEscape)
                {
                    IsEditDlgClosedByEscape = true;
                }
            }
            if (m_jig != null)
            {
                m_jig.Terminate();
            }
        }


        /// <summary>
        /// Toggles whether GetArea subtracts holes; returns false when unchanged. No state bit is
        /// raised because only the reported area and volume depend on it.
        /// </summary>
        public bool SetUseHolesInSpec(bool value)
        {
            if (value == m_bUseHolesInSpec)
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            m_bUseHolesInSpec = value;

            return true;
        }
        /// <summary>
        /// Accepts only a non-null closed polyline and re-bases the local frame on the centre of
        /// its axis-aligned box. InitTfmByPoint replaces m_tfm with a pure translation, dropping
        /// any earlier rotation, and the clone is pulled into that frame by the inverse ECS.
        /// Example with DScale 1: a box centred at (500, 300) gives m_tfm = translation (500, 300)
        /// and a stored polyline shifted by (-500, -300).
        /// </summary>
        public bool SetContourShape(Polyline3d pline)

        {
            if (pline == null)
            {
                return false;
            }
            if (pline.IsClosed() == false)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            BoundBlock box = pline.OrthoBoundBlock();
            // Must run before GetECS below so that the inverse is taken of the new frame, not the
            // old one.
            InitTfmByPoint(box.Center);

            Matrix3d ecs;
            GetECS(out ecs);
            Matrix3d invEcs = ecs.Inverse();
            var plClone = (Polyline3d)pline.Clone();
            plClone.TransformBy(invEcs);

            m_contourPline = plClone;
            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }

        /// <summary>
        /// Refuses null and any geometry whose type code differs from the hatch constant, then
        /// stores a clone in the slot chosen by proj so later caller edits cannot reach the stored
        /// hatch.
        /// </summary>
        public bool SetHatchGeometryForProjection(EntityGeometry geom, RfProjectionView proj)
        {
            if (geom == null)
            {
                return false;
            }
            const int eGeomType_Hatch = 67108864;

            if ((int)geom.GeometryType != eGeomType_Hatch)
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }
            int idx = ProjectionToHatchIdx(proj);

            m_hatchGeomsForProj[idx] = (EntityGeometry)geom.Clone();

            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }
        /// <summary>
        /// Resets m_tfm to a translation to pt with world-aligned axes; SetContourShape relies on
        /// this to centre a new outline.
        /// </summary>
        private bool InitTfmByPoint(Point3d pt)
        {
            if (!TryModify())
            {
                return false;
            }
            m_tfm = Matrix3d.Displacement(pt.GetAsVector());
            return true;
        }

        /// <summary>
        /// Moves only the frame origin to pt and keeps the existing axis vectors, so rotation is
        /// preserved; SetAligment uses it to shift the reference point without turning the plate.
        /// </summary>
        private bool SetTfmOrigin(Point3d pt)
        {
            if (!TryModify())
            {
                return false;
            }

            Point3d oldOrigin = default;
            Vector3d oldBasisX = default, oldBasisY = default, oldBasisZ = default;
            m_tfm.GetCoordinateSystem(
              ref oldOrigin, ref oldBasisX, ref oldBasisY, ref oldBasisZ);

            m_tfm = Matrix3d.SetCoordinateSystem(
              pt, oldBasisX, oldBasisY, oldBasisZ);

            return true;
        }
        /// <summary>
        /// Looks up the standard and applies its default parameters through SetGostParameters as
        /// one unit. Returns false when the value is unchanged, unknown or has no defaults, in
        /// which case every grade field keeps its old value.
        /// </summary>
        public bool SetStandard(String value)
        {
            if (value == m_sStandard)
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            RfConcreteGost gost;
            if (!RfConcreteGost.TryGetGost(value, out gost))
            {
                return false;
            }

            RfConcreteGostParams p;
            if (!gost.TryGetDefaultParams(out p))
            {
                return false;
            }

            return SetGostParameters(p);
        }

        /// <summary>
        /// Stores the string as given; the allowed choices are only offered by the rfMark property
        /// list built in GetProperty, and no check against the standard is made here.
        /// </summary>
        public bool SetMark(String value)
        {
            if (value == m_sMark)
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            m_sMark = value;

            return true;
        }

        public bool SetStrengthClass(String value)
        {
            if (value == m_sStrengthClass)
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            m_sStrengthClass = value;

            return true;
        }

        public bool SetWorkability(String value)
        {
            if (value == m_sWorkability)
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            m_sWorkability = value;

            return true;
        }

        public bool SetFrostResistant(String value)
        {
            if (value == m_sFrostResistant)
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            m_sFrostResistant = value;

            return true;
        }

        public bool SetWaterResistant(String value)
        {
            if (value == m_sWaterResistant)
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            m_sWaterResistant = value;

            return true;
        }

        /// <summary>
        /// Treats the six grade strings as one unit: returns false only when all six already match,
        /// otherwise overwrites all of them. No state bit is raised, so a grade change causes no
        /// redraw or note rebuild through OnUpdate.
        /// </summary>
        public bool SetGostParameters(RfConcreteGostParams value)
        {
            if (m_sStandard == value.Standard &&
                m_sMark == value.Mark &&
                m_sFrostResistant == value.FrostResistant &&
                m_sStrengthClass == value.StrengthClass &&
                m_sWaterResistant == value.WaterResistant &&
                m_sWorkability == value.Workability)
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            m_sStandard = value.Standard;
            m_sMark = value.Mark;
            m_sFrostResistant = value.FrostResistant;
            m_sStrengthClass = value.StrengthClass;
            m_sWaterResistant = value.WaterResistant;
            m_sWorkability = value.Workability;

            return true;
        }

        /// <summary>
        /// Thickness must be at least 1 by Util.FLT and differ from the current value; unlike width
        /// and length it is not rounded and is accepted for both contour types. GeometryChanged is
        /// raised because side and top projections use it as rectangle depth.
        /// </summary>
        public bool SetThickness(double value)
        {
            if (Util.FLT(value, 1))
            {
                return false;
            }
            if (Util.FEQ(value, m_rThickness))
            {
                return false;
            }
            if (!TryModify())
            {
                return false;
            }

            m_rThickness = value;

            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }

        /// <summary>
        /// Rounds with Math.Round's default to-even rule before checking, so 12.4 becomes 12, 2.5
        /// becomes 2 and 0.4 becomes 0, which the lower bound of 1 rejects. Only rectangular
        /// contours accept a width; custom ones report a size from their polyline.
        /// </summary>
        public bool SetWidth(double value)
        {
            value = Math.Round(value);
            if (Util.FLT(value, 1) || Util.FEQ(value, m_rWidth))
            {
                return false;
            }

            if (m_contourType != ContourTypes.Rect)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }
            m_rWidth = value;

            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }

        /// <summary>
        /// Same rounding, bounds and rectangle-only rule as SetWidth, applied to the X extent.
        /// </summary>
        public bool SetLength(double value)
        {
            value = Math.Round(value);
            if (Util.FLT(value, 1) || Util.FEQ(value, m_rLength))
            {
                return false;
            }

            if (m_contourType != ContourTypes.Rect)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            m_rLength = value;

            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }

        /// <summary>
        /// Switching type keeps both the stored polyline and the rectangle sizes, so switching back
        /// restores the earlier shape.
        /// </summary>
        public bool SetContourType(ContourTypes value)
        {
            if (value == m_contourType)
            {
                return false;
            }

            if (!TryModify())
                return false;

            m_contourType = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }
        /// <summary>
        /// Raises MarkNoteChanged rather than GeometryChanged so OnUpdate recreates the note with
        /// the new content.
        /// </summary>
        public bool SetMarkType(MarkType value)
        {
            if (value == m_markType)
            {
                return false;
            }

            if (!TryModify())
                return false;

            m_markType = value;
            m_StateFlags |= RfStateFlags.MarkNoteChanged;
            return true;
        }

        /// <summary>
        /// Besides making OnUpdate recreate the note, the projection selects which outline
        /// GetProjectionGeometry builds and which hatch slot OnDraw uses.
        /// </summary>
        public bool SetProjection(RfProjectionView value)
        {
            if (value == m_projection)
            {
                return false;
            }

            if (!TryModify())
                return false;

            m_projection = value;
            m_StateFlags |= RfStateFlags.MarkNoteChanged;
            return true;
        }

        /// <summary>
        /// The setter passes false, so the frame origin stays and the drawn rectangle moves by the
        /// change in offset; the rfAligment property passes true instead.
        /// </summary>
        public RfAlignmentMode Aligment
        {
            get { return m_aligment; }

            set { SetAligment(value, false); }
        }
        /// <summary>
        /// Only rectangles accept an alignment. With bAlignTfm the frame origin is moved by the new
        /// offset vector minus the old one, expressed in world space through the ECS, so the
        /// rectangle and its holes keep their world position while the reference point moves to the
        /// new corner or middle.
        /// </summary>
        public bool SetAligment(RfAlignmentMode value, bool bAlignTfm)
        {
            if (value == m_aligment)
            {
                return false;
            }

            if (m_contourType != ContourTypes.Rect)
            {
                return false;
            }

            if (!TryModify())
                return false;

            if (bAlignTfm)
            {
                Matrix3d ecs;
                GetECS(out ecs);

                // recalc offset
                var diagvOld = RfExtensions.GetOffsetVector(m_aligment, m_rLength, m_rWidth);
                // Starting from the local origin, removing the old offset and adding the new one
                // leaves the net shift between the two reference points, which GetECS then carries
                // into world space.
                Point3d ptOrigin = Point3d.Origin - diagvOld;
                var diagv = RfExtensions.GetOffsetVector(value, m_rLength, m_rWidth);
                ptOrigin += diagv;
                SetTfmOrigin(ptOrigin.TransformBy(ecs));
            }

            m_aligment = value;

            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }
        /// <summary>
        /// Appends by passing the current count, which InsertHoleGeometry treats as past the end.
        /// </summary>
        public bool AddHoleGeometry(Polyline3d geom)
        {
            return InsertHoleGeometry(geom, m_holesList.Count);
        }
        /// <summary>
        /// Replaces the hole at idx or, when idx is at or past the end, appends, so idx picks a
        /// slot and never shifts other holes. Negative idx, null or open input return false. The
        /// input is cloned and brought into the frame before the alignment offset by inverting the
        /// ECS composed with that offset.
        /// </summary>
        public bool InsertHoleGeometry(Polyline3d geom, int idx)
        {
            if (idx < 0)
            {
                return false;
            }
            if (geom == null)
            {
                return false;
            }
            if (!geom.IsClosed(KmUtil.Tol))
            {
                return false;
            }

            Matrix3d ecs;
            GetECS(out ecs);
            ecs = GetALigmentOffsetMatrix().PreMultiplyBy(ecs);
            Matrix3d invEcs = ecs.Inverse();


            geom = (Polyline3d)geom.Clone();

            geom.TransformBy(invEcs);

            // Проверяем перечечение контура и отверстия
            var ctrBlock = GetActualContour().OrthoBoundBlock();
            // Only axis-aligned boxes are compared, so a hole entirely off the contour's box is
            // refused, while a hole inside the box is accepted and handed later to the cutter in
            // GetJoinedHoles.
            if (ctrBlock.IsDisjoint_XOY(geom.OrthoBoundBlock()
              , KmUtil.Tol.EqualPoint))
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            if (idx >= m_holesList.Count)
            {
                m_holesList.Add(geom);
            }
            else
            {
                m_holesList[idx] = geom;
            }

            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }

        /// <summary>
        /// A null view is accepted only while KmMain reports this object in copy processing, and
        /// then only clears the stored id. If the view is already the host and has no KmV or its
        /// KmV already contains this insertion, true is returned with no change. Otherwise the
        /// object leaves the old host's KmV, the new id is stored and the object is added to the
        /// new view's KmV when present.
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst)
        {
            if (viewInst == null)
            {
                if (!KmMain.IsObjectInCopyProcessing(ID))
                    return false;
                TryModify();
                m_IdHostView = McObjectId.Null;
                return true;
            }

            var oldViewInst = HostViewInst;
            KmView view = viewInst.KmV;

            // don't try remove from old view if already setted
            if (oldViewInst != null && oldViewInst.ID == viewInst.ID)
            {
                if (view == null ||
                  ((view != null) && (view.ContainsInsertion(DbEntity.ProjectNode) > 0)))
                    return true; // already synched
            }

            if (!TryModify())
                return false;

            if (oldViewInst != null)
                oldViewInst.KmV.RemoveKmObjectById(ID, oldViewInst);
            m_IdHostView = viewInst.ID;

            view?.AddKmObjectById(ID);

            return true;
        }

        /// <summary>
        /// Opens the object for change through the base call with argument 0 and returns true
        /// whatever that call does, so the setters continue after calling it.
        /// </summary>
        public bool TryModify()
        {
            base.TryModify(0);
            return true;
        }

        /// <summary>
        /// Consumes the pending bits set by setters and OnTransform. The note is rebuilt first so
        /// that UpdateMarkNotePosition in the geometry branch acts on the new note; the host is
        /// redrawn only for stored objects and never for a KmJointInstance host, and the geometry
        /// bit is then cleared.
        /// </summary>
        public override hresult OnUpdate()
        {
            if ((m_StateFlags & RfStateFlags.MarkNoteChanged) != 0)
            {
                RebuildMarkNote();
            }

            if ((m_StateFlags & RfStateFlags.GeometryChanged) != 0)
            {
                if (!ID.IsNull)
                {
                    var host = HostViewInst;
                    if (host != null && (!(host is KmJointInstance)))
                        host.Redraw(false);
                }
                UpdateMarkNotePosition();

                TryModify();
                m_StateFlags &= ~(RfStateFlags.GeometryChanged);
            }
            return hresult.s_Ok;
        }

        /// <summary>
        /// Registers the bound meta material with KmMain as erased even while cloning; outside
        /// cloning mode it also redraws the host view and removes this object from that view's KmV.
        /// </summary>
        public override void OnErase()
        {
            KmMain.RegErasedRfMetaObject(RfMetaObj);

            if ((McObjectManager.CurrentCommandMode &
              McObjectManager.CommandMode.Cloning) > 0)
                return;

            var host = HostViewInst;
            if (null != host)
            {
                host.Redraw(false);
                var kmv = host.KmV;
                if (kmv != null)
                {
                    kmv.RemoveKmObjectById(ID, host);
                }
            }
        }

        /// <summary>
        /// Gives the outline in the local frame before the alignment offset: a clone of the stored
        /// polyline for Custom, or a new length by width rectangle centred on the local origin for
        /// Rect, e.g. 1000 by 1000 gives corners (-500, -500) and (500, 500). Any other type value
        /// returns the stored polyline itself rather than a copy.
        /// </summary>
        Polyline3d GetActualContour()
        {
            switch (m_contourType)
            {
                case ContourTypes.Custom:
                    {
                        return (Polyline3d)m_contourPline.Clone();
                    }
                case ContourTypes.Rect:
                    {
                        Point3d p = Point3d.Origin;

                        var pl = new Polyline3d();
                        var v = new Vector3d(m_rLength / 2.0, m_rWidth / 2.0, 0);
                        pl.SetToRect(p - v, p + v);
                        return pl;
                    }
            }
            return m_contourPline;
        }

        /// <summary>
        /// Returns an empty list at once when there are no holes. Otherwise each hole is wrapped in
        /// LocationLoops and the cutter's Intersect runs against the contour; the internal and
        /// external loops of the results are flattened, passed through the cutter's Join one at a
        /// time while the loops accumulate, and flattened again. Both the area deduction and the
        /// drawn holes use this result.
        /// </summary>
        List<Polyline3d> GetJoinedHoles(Polyline3d contour)
        {
            List<Polyline3d> res = new List<Polyline3d>();
            if (m_holesList.Count == 0)
                return res;

            var locs = m_holesList.Select(pl => new LocationLoops(pl)).ToArray();

            var cutter = new McHoledAreaCutter();
            var outList = cutter.Intersect(locs, contour);

            // 2
            foreach (var o in outList)
            {
                res.AddRange(o.Internal);
                res.Add(o.External);
            }

            // 1
            List<LocationLoops> joinResultLoops = new List<LocationLoops>();

            foreach (var t in res)
            {
                joinResultLoops = cutter.Join(joinResultLoops, t);
            }

            res.Clear();
            foreach (var jrl in joinResultLoops)
            {
                res.AddRange(jrl.Internal);
                res.Add(jrl.External);
            }

            return res;
        }

        /// <summary>
        /// Builds outline and holes for the current projection in the frame before the alignment
        /// offset. Front gives the contour and joined holes; Left and Right give a rectangle on the
        /// contour box centre with X extent set to the thickness, Above and Below set Y instead.
        /// Example: 1000 by 600 rectangle, thickness 200, Left gives (-100, -300) to (100, 300).
        /// Back mirrors the contour in the YZ plane without holes, and any other view returns the
        /// contour without holes.
        /// </summary>
        Polyline3d GetProjectionGeometry(out List<Polyline3d> holes)
        {
            Polyline3d res = GetActualContour();
            holes = new List<Polyline3d>();

            var joinedHoles = GetJoinedHoles(res);

            if (m_projection == RfProjectionView.Front)
            {
                holes.AddRange(joinedHoles);
                return res;
            }
            // +compute projection holes
            var bbox = res.OrthoBoundBlock();
            var diag = bbox.Diagonal;
            var ctr = bbox.Center;
            if (m_projection == RfProjectionView.Left || m_projection == RfProjectionView.Right)
            {
                holes.AddRange(GetHolesProjection(joinedHoles, ctr, m_rThickness, true));
                diag.X = m_rThickness;
                var v = diag * 0.5;
                return Polyline3d.CreateRectangle(ctr - v, ctr + v);
            }
            if (m_projection == RfProjectionView.Above || m_projection == RfProjectionView.Below)
            {
                holes.AddRange(GetHolesProjection(joinedHoles, ctr, m_rThickness, false));
                diag.Y = m_rThickness;
                var v = diag * 0.5;
                return Polyline3d.CreateRectangle(ctr - v, ctr + v);
            }
            if (m_projection == RfProjectionView.Back)
            {
                res.TransformBy(Matrix3d.Mirroring(Plane3d.YZPlane));
            }

            return res;
        }

        /// <summary>
        /// Projects each hole box onto a side or top view: with bXorY it is recentred on the
        /// contour's X and given X extent rThicc, otherwise the same is done on Y. Each pass then
        /// merges the first remaining box that touches an already kept box into it, or moves the
        /// first remaining box to the kept list. Example with bXorY and thickness 200: holes
        /// spanning Y 100..200 and 150..300 overlap after projection and come out as one rectangle
        /// from Y 100 to 300.
        /// </summary>
        static List<Polyline3d> GetHolesProjection(ICollection<Polyline3d> holes,
          Point3d ctrCenter, double rThicc, bool bXorY)
        {
            // 1
            List<BoundBlock> bxs = new List<BoundBlock>();
            foreach (var el in holes)
            {
                var bbox = el.OrthoBoundBlock();
                var c = bbox.Center;
                if (bXorY) c.X = ctrCenter.X;
                else c.Y = ctrCenter.Y;
                var diag = bbox.Diagonal;
                if (bXorY) diag.X = rThicc;
                else diag.Y = rThicc;
                var v = diag * 0.5;
                bxs.Add(new BoundBlock(c - v, c + v));
            }
            var res = new List<Polyline3d>();
            if (bxs.Count == 0)
                return res;

            var joinedBx = new List<BoundBlock>();

            while (bxs.Count > 0)
            {
                int deleteValue = -1;

                for (int i = 0; i < bxs.Count; i++)
                {
                    var b = bxs[i];

                    foreach (var outBlock in joinedBx)
                    {
                        if (!b.IsDisjoint_XOY(outBlock, KmUtil.Tol.EqualPoint))
                        {
                            // MergeWith grows the kept box in place, which works because
                            // BoundBlock is a reference type held by joinedBx.
                            outBlock.MergeWith(b);
                            deleteValue = i;
                            break;
                        }
                    }
                    if (deleteValue > -1) break;
                }
                if (deleteValue > -1) bxs.RemoveAt(deleteValue);
                else
                {
                    joinedBx.Add(bxs[0]);
                    bxs.RemoveAt(0);
                }
            }

            // 2
            foreach (var b in joinedBx)
            {
                res.Add(Polyline3d.CreateRectangle(b.MinPoint, b.MaxPoint));
            }
            return res;
        }



        /// <summary>
        /// Redraws from scratch: the projection outline gets draw index 1; the hatch, when its type
        /// code is the hatch constant, gets the outline plus holes as boundary and index 2; each
        /// hole follows. All items are shifted by the alignment offset only, not by the ECS, and
        /// each is drawn with its own colour, weight and line type.
        /// </summary>
        public override void OnDraw(GeometryBuilder dc)
        {
            if (dc == null)
            {
                return;
            }
            dc.Clear();
            Contours.Clear();
            dc.Is3d = false;

            // +compute projection
            List<Polyline3d> holes;
            Polyline3d gprojGeom = GetProjectionGeometry(out holes);

            // fill
            var geoms = new List<EntityGeometry>();
            geoms.Add(gprojGeom);
            var hatch = GetHatchGeometryForProjection(m_projection);
            // A slot whose geometry is not of the hatch type is simply not drawn, leaving outline
            // and holes only.
            if ((int)hatch.GeometryType == 67108864)
            {
                var contours = new List<Polyline3d>();
                contours.Add(gprojGeom);
                contours.AddRange(holes);
                hatch.HatchGeom.Contours = contours;
                geoms.Add(hatch);
            }

            foreach (var hole in holes)
            {
                geoms.Add(hole);
            }

            // -compute projection
            var ecs = GetALigmentOffsetMatrix();

            foreach (var g in geoms)
            {
                g.TransformBy(ecs);
            }

            if (geoms != null)
            {
                for (int i = 0; i < geoms.Count; ++i)
                {
                    var g = geoms[i];
                    dc.Color = g.Color;
                    dc.LineWidth = g.Weight;
                    dc.LineType = g.LineType;
                    dc.StrLineType = g.LineTypeName;
                    dc.LineTypeScale = g.LineTypeScale;
                    dc.DrawGeometry(g, i + 1);
                }
            }
        }

        /// <summary>
        /// Aborts when an external editor is active or the RF licence check, asked with true,
        /// fails; otherwise opens the hatch dialog for the current projection and returns s_Ok
        /// whether or not it was confirmed.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            if (McNativeGate.IsExternalEditorActive())
            {
                return hresult.e_Abort;
            }
            if (!KmMain.IsRfLicensed(true))
            {
                return hresult.e_Abort;
            }

            ShowHatchDialog();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Translation by minus the alignment offset vector, with BottomLeft short-cut to identity;
        /// OnDraw, GetECSHoles, InsertHoleGeometry and MoveHoleGrip all use it so drawn and stored
        /// holes agree.
        /// </summary>
        Matrix3d GetALigmentOffsetMatrix()
        {
            if (m_aligment == RfAlignmentMode.BottomLeft)
            {
                return Matrix3d.Identity;
            }
            var offv = RfExtensions.GetOffsetVector(m_aligment, m_rLength, m_rWidth);

            return Matrix3d.Displacement(-offv);
        }

        /// <summary>
        /// Derives the ECS from m_tfm by premultiplying a uniform scale of 1/DScale about m_tfm's
        /// origin, so the origin stays put and local lengths are divided by DScale: with DScale 2 a
        /// local length of 1000 becomes 500 in world. It returns true in every case.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = this.m_tfm;

            Point3d origin = default;
            Vector3d vx = default, vy = default, vz = default;
            m_tfm.GetCoordinateSystem(ref origin, ref vx, ref vy, ref vz);
            Matrix3d scaleMat = Matrix3d.Scaling(1 / DbEntity.DScale, origin);
            tfm = tfm.PreMultiplyBy(scaleMat);

            return true;
        }



        /// <summary>
        /// Ignores identity transforms. Otherwise records the world box first when a note exists,
        /// folds tfm into m_tfm and lets TryTransformMarkNote compare positions. GeometryChanged is
        /// raised only when the object has an id, so an unstored object gets no pending bit.
        /// </summary>
        public override void OnTransform(Matrix3d tfm)
        {
            if (tfm.IsIdentity() == false)
            {
                BoundBlock boxBefore = null;
                if (!m_markNoteId.IsNull)
                {
                    boxBefore = DbEntity.BoundingBox.GetOrthogonal();
                }

                TryModify();
                m_tfm = m_tfm.PreMultiplyBy(tfm);

                TryTransformMarkNote(boxBefore, tfm);

                if (!ID.IsNull)
                {
                    m_StateFlags |= RfStateFlags.GeometryChanged;
                }
            }

        }
        /// <summary>
        /// Moves the note by the same transform only when the entity has an id, a note exists, the
        /// note is not part of a group operation and the new box no longer overlaps the old one
        /// within 0.0001. A small drag that keeps the boxes overlapping leaves the note body in
        /// place, while OnUpdate still moves its leader start.
        /// </summary>
        private void TryTransformMarkNote(BoundBlock boxBefore, Matrix3d tfm)
        {
            if (ID.IsNull)
                return;

            if (boxBefore == null || m_markNoteId.IsNull)
                return;

            if (McObjectManager.IsInGroupOperation(m_markNoteId))
                return;

            BoundBlock boxAfter = DbEntity.BoundingBox.GetOrthogonal();
            if (boxBefore.IsDisjoint_XOY(boxAfter, 0.0001) == false)
                return;

            McNotePosition n = m_markNoteId.GetObjectOfType<McNotePosition>();
            if (n != null)
            {
                n.DbEntity.Transform(tfm);
            }
        }

        /// <summary>
        /// Grips depend on projection and type. In Front each hole gets vertex grips tagged with
        /// its index. For any other projection, or for a rectangle, a red base grip moves the whole
        /// object and a green grip half the length along the ECS X axis rotates it about the base
        /// point, and the method returns there without outline grips. Only a front-view custom
        /// outline gets vertex grips, and none when it has no segments.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            if (info == null)
            {
                return false;
            }

            Matrix3d ecs;
            this.GetECS(out ecs);

            if (m_projection == RfProjectionView.Front)
            {
                var holes = GetECSHoles();
                for (int cc = 0; cc < holes.Count; cc++)
                {
                    foreach (var grip in McContourSmartGrip<RfContourInstance>.
                      GetGrips4Contour(holes[cc], cc, 0, MoveHoleGrip))
                    {
                        info.AppendGrip(grip);
                    }
                }
            }
            if (m_projection != RfProjectionView.Front ||
                m_contourType == ContourTypes.Rect)
            {
                Point3d basePt = Point3d.Origin.TransformBy(ecs);
                var gripOrg = new McSmartGrip<RfContourInstance>(basePt);
                gripOrg.Color = System.Drawing.Color.Red;
                gripOrg.MoveGrip += delegate (RfContourInstance obj, McBaseGrip grip, Vector3d offset)
                {
                    obj.OnTransform(Matrix3d.Displacement(offset));
                };
                info.AppendGrip(gripOrg);


                Vector3d vOffs = Vector3d.XAxis * m_rLength * 0.5;
                vOffs = vOffs.TransformBy(ecs);
                McSmartGrip<RfContourInstance> gripDim = new McSmartGrip<RfContourInstance>(basePt + vOffs);
                gripDim.Appearance = McBaseGrip.GripAppearance.Standard
                                       | McBaseGrip.GripAppearance.PopupMenu;
                gripDim.AltPosition = basePt;
                gripDim.Color = System.Drawing.Color.Green;

                gripDim.MoveGrip += delegate (RfContourInstance obj, McBaseGrip grip, Vector3d offset)
                {
                    // The rotation angle is measured about Z from the grip's half-length vector to
                    // the drag offset.
                    double a = vOffs.GetAngleTo(offset, Vector3d.ZAxis);
                    obj.OnTransform(Matrix3d.Rotation(a, Vector3d.ZAxis, basePt));
                };
                info.AppendGrip(gripDim);

                return true;
            }
            if (m_contourType == ContourTypes.Custom)
            {
                if (m_contourPline.Segments.Count == 0)
                {
                    return false;
                }

                var pl = (Polyline3d)m_contourPline.Clone();
                pl.TransformBy(ecs);

                foreach (var grip in McContourSmartGrip<RfContourInstance>.
                  GetGrips4Contour(pl, 0, 0, MoveContourGrip))
                {
                    info.AppendGrip(grip);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Brings the indexed hole into world space with the same composed matrix GetECSHoles uses,
        /// lets the grip edit it and stores it back through InsertHoleGeometry at the same index,
        /// which replaces it; an edit that puts the hole's box off the contour's box is refused
        /// there and the old hole stays.
        /// </summary>
        private void MoveHoleGrip(RfContourInstance obj, McBaseGrip grip, Vector3d offset)
        {
            var holeGrip = grip as McContourSmartGrip<RfContourInstance>;
            if (holeGrip == null)
            {
                return;
            }

            Polyline3d pl = (Polyline3d)obj.m_holesList[holeGrip.IndexContour].Clone();
            Matrix3d ecs;
            obj.GetECS(out ecs);
            ecs = GetALigmentOffsetMatrix().PreMultiplyBy(ecs);
            pl.TransformBy(ecs);



            if (!holeGrip.SmartMouseMove(obj, pl, offset))
                return;

            obj.InsertHoleGeometry(pl, holeGrip.IndexContour);
            obj.DbEntity.Update();
        }
        /// <summary>
        /// Edits the world-space outline and stores it through SetContourShape, which re-centres
        /// the frame on the edited outline's box before the entity is updated.
        /// </summary>
        private void MoveContourGrip(RfContourInstance obj, McBaseGrip grip, Vector3d offset)
        {
            var contourGrip = grip as McContourSmartGrip<RfContourInstance>;
            if (contourGrip == null)
            {
                return;
            }

            var ctr = obj.GetContourShapePolyline();

            if (!contourGrip.SmartMouseMove(obj, ctr, offset))
                return;

            if (!obj.SetContourShape(ctr))
            {
                return;
            }

            obj.DbEntity.Update();
        }
        /// <summary>
        /// Accepts only version 1 and reads fields in exactly the order write emits them. Stored
        /// hatches beyond the five slots are skipped with SeekSkipTag, and missing ones keep the
        /// constructor's hidden hatches. The hole list is replaced, enum fields are cast directly
        /// from ints, and pending state bits come back as saved.
        /// </summary>
        public override hresult read(McStream S)
        {
            short ver, subver;
            if (!S.GetVersion(out ver, out subver))
            {
                return hresult.e_Fail;
            }
            if (ver != 1)
            {
                return hresult.e_Fail;
            }

            S.GetMatrix(ref m_tfm);

            m_contourPline.read(S);

            {
                int cnt;
                S.GetInt(out cnt);
                for (int i = 0; i < cnt; ++i)
                {
                    if (i >= m_hatchGeomsForProj.Length)
                    {
                        S.SeekSkipTag();
                    }
                    else
                    {
                        m_hatchGeomsForProj[i].read(S);
                    }
                }
            }

            {
                int cnt;
                S.GetInt(out cnt);
                m_holesList.Clear();
                for (int i = 0; i < cnt; ++i)
                {
                    Polyline3d p = new Polyline3d();
                    p.read(S);
                    m_holesList.Add(p);
                }
            }
            S.GetDouble(out m_rThickness);
            S.GetDouble(out m_rWidth);
            S.GetDouble(out m_rLength);
            int itmp;
            S.GetInt(out itmp);
            m_contourType = (ContourTypes)itmp;
            S.GetInt(out itmp);
            m_aligment = (RfAlignmentMode)itmp;
            S.GetInt(out itmp);
            m_markType = (MarkType)itmp;
            S.GetInt(out itmp);
            m_projection = (RfProjectionView)itmp;
            uint utmp;
            S.GetUInt32(out utmp);
            m_StateFlags = (RfStateFlags)utmp;

            S.GetId(ref m_markNoteId);
            S.GetId(ref m_IdHostView);

            S.GetBool(out m_bUseHolesInSpec);

            S.GetString(out m_sStandard);
            S.GetString(out m_sMark);
            S.GetString(out m_sStrengthClass);
            S.GetString(out m_sWorkability);
            S.GetString(out m_sFrostResistant);
            S.GetString(out m_sWaterResistant);

            S.ReadVersionBlockEnd();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Writes version 1, 0 followed by the fields in the fixed order read expects, so any added
        /// or reordered field needs the same change in read. The note id carries the
        /// TM_WBK_ALLWAYS_CLONE modifier, the host view id none.
        /// </summary>
        public override hresult write(McStream S)
        {
            S.PutVersion(1, 0);

            S.PutMatrix(m_tfm);

            m_contourPline.write(S);

            S.PutInt(m_hatchGeomsForProj.Length);
            for (int i = 0; i < m_hatchGeomsForProj.Length; ++i)
            {
                m_hatchGeomsForProj[i].write(S);
            }

            S.PutInt(m_holesList.Count);
            for (int n = 0; n < m_holesList.Count; ++n)
            {
                var hole = m_holesList[n];
                hole.write(S);
            }
            S.PutDouble(m_rThickness);
            S.PutDouble(m_rWidth);
            S.PutDouble(m_rLength);
            S.PutInt((int)m_contourType);
            S.PutInt((int)m_aligment);
            S.PutInt((int)m_markType);
            S.PutInt((int)m_projection);
            S.PutUInt32((uint)m_StateFlags);

            S.PutId(m_markNoteId, McObjectId.TypeModifier.TM_WBK_ALLWAYS_CLONE);
            S.PutId(m_IdHostView);
            S.PutBool(m_bUseHolesInSpec);

            S.PutString(m_sStandard);
            S.PutString(m_sMark);
            S.PutString(m_sStrengthClass);
            S.PutString(m_sWorkability);
            S.PutString(m_sFrostResistant);
            S.PutString(m_sWaterResistant);

            S.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }

        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Sets the in-place flag around _PlaceObject so RebuildMarkNote does nothing during
        /// interactive placement, and resets it once the call returns.
        /// </summary>
        public override hresult PlaceObject()
        {
            m__bInPlaceMode = true;
            hresult hr = _PlaceObject();
            m__bInPlaceMode = false;

            return hr;
        }

        /// <summary>
        /// Adds the entity to the document, shows it in the property inspector, defaults it to a
        /// rectangle and runs the placement dialogue. Placement is a failure when the entity lost
        /// its document id or a custom outline ended with no segments, the latter being erased
        /// here. Afterwards the entity gets an insertion in the current project's RF working group,
        /// an assembly or "Concrete" material meta object, and the host view found at the ECS
        /// origin.
        /// </summary>
        private hresult _PlaceObject()
        {

            if (!McObjectManager.Add2Document(DbEntity))
            {
                return hresult.e_Fail;
            }
            InputJig.PropertyInpector.SetSource(this);
            ContourType = ContourTypes.Rect;

            var place = new ContourPlacementMode(this);
            place.RunMode();

            if (DbEntity.DocumentID.IsNull)
            {
                return hresult.e_Fail;
            }

            // A custom build that was cancelled leaves the stored polyline empty, which is the
            // sign checked here.
            if (ContourType == ContourTypes.Custom && m_contourPline.Segments.Count == 0)
            {
                DbEntity.Erase();
                return hresult.e_Fail;
            }

            KmProject prj = KmProject.GetCurrent(); // current km project   
            KmGroup workingGroup = prj.GetWorkingGroup(true, prj.CorrectProjType(KmProject.PrjType.RF));
            if (null != workingGroup)
            {
                workingGroup.CreateRfObjInsertion(DbEntity);
            }

            // Chooses the assembly path only when the private assembly-unit flag is set; otherwise
            // a material meta object with the subtype "Concrete" is created.
            if (m__bIsAssemblyUnit)
            {
                CreateMetaAssemblyAndBindObject(workingGroup);
            }
            else
            {
                CreateMetaMaterialAndBindObject(
                  workingGroup, "Concrete");
            }

            // set host view
            Matrix3d ecs;
            this.GetECS(out ecs);
            var view = RfUtil.OnEndSelectView(Point3d.Origin.TransformBy(ecs));
            SetHostView(view);

            return hresult.s_Ok;
        }
        /// <summary>
        /// Lists the properties in display order and marks them as the only ones shown by setting
        /// exclusive to true; rfMarkStr1 is left out because it exists only for the note reference.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;
            var xs = new List<McDynamicProperty>();

            // high-priority properties
            xs.Add(GetProperty("rfLength"));
            xs.Add(GetProperty("rfWidth"));
            xs.Add(GetProperty("rfThickness"));
            xs.Add(GetProperty("rfObjArea"));
            xs.Add(GetProperty("rfObjVolume"));
            xs.Add(GetProperty("rfAligment"));
            xs.Add(GetProperty("rfMarkType"));
            xs.Add(GetProperty("rfProjection"));
            xs.Add(GetProperty("rfStandard"));
            xs.Add(GetProperty("rfMark"));
            xs.Add(GetProperty("rfStrenClass"));
            xs.Add(GetProperty("rfWorkability"));
            xs.Add(GetProperty("rfFrostResistant"));
            xs.Add(GetProperty("rfWaterResistant"));
            xs.Add(GetProperty("useCutInSpec"));

            return xs;
        }

        /// <summary>
        /// Builds one property by name. Width and length are read-only unless the contour is
        /// rectangular, and editing them sets the static s_bWidthInitByUser and s_bLengthInitByUser
        /// flags. Area and volume have no setter. Grade lists come from the current standard and
        /// are hidden when empty, and an unrecognised name returns null.
        /// </summary>
        public McDynamicProperty GetProperty(String name)
        {
            RfDynamicProperty p = null;
            switch (name)
            {
                case "rfWidth":
                    p = new RfDoubleProperty(
                      "rfWidth", Strings.Width, Strings.Geometry
                      , () => this.GetWidth(), delegate (double value)
                      {
                          bool res = SetWidth(value);
                          s_bWidthInitByUser = true;
                          return res;
                      });
                    p.SetReadOnly(!(m_contourType == ContourTypes.Rect));
                    p.AddExtendedAttribute(ExAttributesProperties.ReadOnly);
                    return p;
                case "rfLength":
                    p = new RfDoubleProperty(
                      "rfLength", Strings.Length
                      , Strings.Geometry
                      , () => this.GetLength(), delegate (double value)
                      {
                          bool res = SetLength(value);
                          s_bLengthInitByUser = true;
                          return res;
                      });
                    p.SetReadOnly(!(m_contourType == ContourTypes.Rect));
                    p.AddExtendedAttribute(ExAttributesProperties.ReadOnly);
                    return p;
                case "rfThickness":
                    p = new RfDoubleProperty(
                      "rfThickness", Strings.Thickness, Strings.Geometry
                      , () => this.Thickness, SetThickness);
                    p.AddExtendedAttribute(ExAttributesProperties.ReadOnly);
                    return p;
                case "rfObjArea":
                    p = new RfDoubleProperty(
                      "rfObjArea", Strings.Area + ", м2", Strings.Geometry
                      , () => this.GetArea(), null);
                    return p;
                case "rfObjVolume":
                    p = new RfDoubleProperty(
                      "rfObjVolume", Strings.Volume + ", м3", Strings.Geometry
                      , () => this.GetVolume(), null);
                    return p;
                // Passing true keeps the plate in place in world space when the alignment is
                // changed here; the item is shown only for rectangles.
                case "rfAligment":
                    p = new RfExclusiveLocalizedCollectionProperty<RfAlignmentMode>(
                      "rfAligment", Strings.Formation, Strings.Geometry
                      , RfPropertiesUtils.GetLocalizedFormationModes()
                      , () => this.Aligment, value => SetAligment(value, true));
                    p.SetBrowsable(this.ContourType == ContourTypes.Rect);
                    return p;
                case "rfMarkStr1":
                    p = new RfStringProperty(
                      "rfMarkStr1", "rfMarkStr1", Strings.Geometry
                      , () => this.GetMarkName1(), null);
                    p.SetBrowsable(false);
                    return p;
                case "rfMarkType":
                    p = new RfExclusiveLocalizedCollectionProperty<MarkType>(
                      "rfMarkType", Strings.NoteType, Strings.Geometry
                      , GetLocalizedMarkTypes()
                      , () => this.NoteContent, SetMarkType);
                    return p;
                case "rfProjection":
                    p = new RfExclusiveLocalizedCollectionProperty<RfProjectionView>(
                      "rfProjection", Strings.Projection, Strings.Geometry
                      , GetActualProjectionViews()
                      , () => this.Projection, SetProjection);
                    p.SetExtendedAtributes(ExAttributesProperties.ReadOnly);
                    return p;
                case "useCutInSpec":
                    p = new RfBoolProperty(
                      "useCutInSpec", Strings.UseCutInSpec, Strings.Requisites
                      , () => this.UseHolesInSpec, SetUseHolesInSpec);
                    p.AddExtendedAttribute(ExAttributesProperties.ReadOnly);
                    return p;
                case "rfStandard":
                    p = new RfExclusiveCollectionProperty<String>(
                      "rfStandard", Strings.Standard, Strings.Requisites
                      , RfConcreteGost.Gosts
                      , () => this.Standard, SetStandard);
                    p.AddExtendedAttribute(ExAttributesProperties.ReadOnly);
                    return p;
                default:
                    // The lookup result is not checked; on failure gost stays null and each grade
                    // list below stays empty, which hides the property.
                    RfConcreteGost gost; RfConcreteGost.TryGetGost(Standard, out gost);
                    switch (name)
                    {
                        case "rfMark":
                            String[] marks = new String[0];
                            if (gost != null) marks = gost.GetMarks();
                            p = new RfExclusiveCollectionProperty<String>(
                              "rfMark", Strings.Mark, Strings.Requisites
                              , marks
                              , () => this.Mark, SetMark);
                            p.SetBrowsable(marks.Length > 0);
                            break;
                        case "rfStrenClass":
                            String[] scs = new String[0];
                            if (gost != null) scs = gost.GetStrengthClasses();
                            p = new RfExclusiveCollectionProperty<String>(
                              "rfStrenClass", Strings.Rf_StrengthClass, Strings.Requisites, scs
                              , () => this.StrengthClass, SetStrengthClass);
                            p.SetBrowsable(scs.Length > 0);
                            break;
                        case "rfWorkability":
                            String[] wks = new String[0];
                            if (gost != null) wks = gost.GetWorkabilities();
                            p = new RfExclusiveCollectionProperty<String>(
                              "rfWorkability", Strings.Rf_Workability, Strings.Requisites, wks
                              , () => this.Workability, SetWorkability);
                            p.SetBrowsable(wks.Length > 0);
                            break;
                        case "rfFrostResistant":
                            String[] frs = new String[0];
                            if (gost != null) frs = gost.GetFrostResistances();
                            p = new RfExclusiveCollectionProperty<String>(
                              "rfFrostResistant", Strings.Rf_FrostResistant, Strings.Requisites, frs
                              , () => this.FrostResistant, SetFrostResistant);
                            p.SetBrowsable(frs.Length > 0);
                            break;
                        case "rfWaterResistant":
                            String[] wrs = new String[0];
                            if (gost != null) wrs = gost.GetWaterResistances();
                            p = new RfExclusiveCollectionProperty<String>(
                              "rfWaterResistant", Strings.Rf_WaterResistant, Strings.Requisites, wrs
                              , () => this.WaterResistant, SetWaterResistant);
                            p.SetBrowsable(wrs.Length > 0);
                            break;
                        default:
                            break;
                    }
                    return p;
            }
        }

        /// <summary>
        /// The selectable views omit Back and Section, although GetProjectionGeometry still handles
        /// Back when it is set another way.
        /// </summary>
        private SortedDictionary<RfProjectionView, String> GetActualProjectionViews()
        {
            var xs = RfPropertiesUtils.GetLocalizedProjectionViews();
            xs.Remove(RfProjectionView.Back);
            xs.Remove(RfProjectionView.Section);
            return xs;
        }

        /// <summary>
        /// A SortedDictionary keyed by the enum orders entries by numeric value, so
        /// TypeAndDurability (5) comes before TypeAndDensity (6) even though they are added the
        /// other way round.
        /// </summary>
        public static SortedDictionary<MarkType, String> GetLocalizedMarkTypes()
        {
            var xs = new SortedDictionary<MarkType, String>();
            xs.Add(MarkType.None, Strings.None);
            xs.Add(MarkType.Mark, Strings.Mark);
            xs.Add(MarkType.Denomination, Strings.Denomination);
            xs.Add(MarkType.Position, Strings.Position);
            xs.Add(MarkType.Type, Strings.Type);
            xs.Add(MarkType.TypeAndDensity, "Тип и плотность");
            xs.Add(MarkType.TypeAndDurability, "Тип и класс прочности");
            return xs;
        }

        /// <summary>
        /// Recreates the note from scratch. It stops early during placement, for an object outside
        /// a document or if modification fails, and then the pending bit stays set so a later
        /// OnUpdate tries again. Otherwise the old note is erased, the bit cleared and, unless the
        /// mark type is None, a new note is made whose leader runs from the world centre of the
        /// outline box to a point 10 * scale away on X and Y, e.g. (20, 20) for scale 2.
        /// </summary>
        private void RebuildMarkNote()
        {
            if (m__bInPlaceMode)
            {
                return;
            }
            if (DbEntity.DocumentID.IsNull)
            {
                return;
            }
            if (!TryModify())
            {
                return;
            }

            if (!m_markNoteId.IsNull)
            {
                McObjectManager.Erase(m_markNoteId);
                m_markNoteId = McObjectId.Null;
            }
            m_StateFlags &= ~(RfStateFlags.MarkNoteChanged);

            if (m_markType == MarkType.None)
            {
                return;
            }

            double scale = DbEntity.Scale;
            var note = new McNotePosition();
            note.Arrow = default(Arrows);
            note.DbEntity.Scale = scale;

            Matrix3d ecs;
            GetECS(out ecs);
            Point3d ptCenter = GetActualContour().OrthoBoundBlock().Center.TransformBy(ecs);
            Point3d ptOrigin = ptCenter + new Vector3d(10 * scale, 10 * scale, 0);
            note.Origin = ptOrigin;
            note.Leader.AddSegment(ptCenter, ptOrigin);

            String propName = "String1";
            // The note's String1 text gets a reference to this object's rfMarkStr1 value, which is
            // how GetMarkName1 reaches the note.
            new RichText(note.DbEntity.ObjectProperties.GetValueEx(propName, "").ToString())
                .InsertReference(this, "rfMarkStr1", propName, note);

            DbEntity.Document.AddObject(note.DbEntity);
            // The reactor links the note to this object, and the id is kept so later rebuilds can
            // erase it and OnTransform can move it.
            note.DbEntity.AddReactor(ID, true);
            m_markNoteId = note.ID;

            var host = HostViewInst;
            if (host != null)
            {
                host.ReferenceDesignObject(m_markNoteId);
            }
            note.DbEntity.Update();
        }

        /// <summary>
        /// Moves only the start of the note leader's first segment to the current world centre of
        /// the outline box; the note origin stays. Does nothing when there is no note, no leader or
        /// no segments.
        /// </summary>
        public void UpdateMarkNotePosition()
        {
            if (m_markNoteId.IsNull)
            {
                return;
            }
            var note = m_markNoteId.GetObjectOfType<McNotePosition>();
            if (note == null)
            {
                return;
            }
            if (note.Leader == null || note.Leader.Childs.Count == 0)
            {
                return;
            }

            Matrix3d ecs;
            GetECS(out ecs);
            Point3d ptCenter = GetActualContour().OrthoBoundBlock().Center.TransformBy(ecs);
            note.Leader.Childs[0].Start = ptCenter;
        }

        /// <summary>
        /// The numeric values are written as ints by write, so existing numbers must be kept for
        /// stored objects to read back the same type.
        /// </summary>
        public enum ContourTypes
        {
            Rect = 1,
            Custom = 2
        }

        /// <summary>
        /// Also persisted as ints, and GetLocalizedMarkTypes orders its list by these numbers.
        /// </summary>
        public enum MarkType
        {
            None = 0,
            Denomination = 1,
            Mark = 2,
            Position = 3,
            Type = 4,
            TypeAndDurability = 5,
            TypeAndDensity = 6,
        }
        /// <summary>
        /// Default standard name handed to SetStandard by the constructor; if RfConcreteGost does
        /// not know it, the grade fields stay empty.
        /// </summary>
        public const String DEFAULT_STANDARD = "ГОСТ 7473-2010";

        /// <summary>
        /// One hatch per slot from ProjectionToHatchIdx; read skips stored entries beyond this
        /// length and leaves missing ones at the constructor's hidden hatches.
        /// </summary>
        private EntityGeometry[] m_hatchGeomsForProj = new EntityGeometry[5];
        /// <summary>
        /// Holes in the local frame before the alignment offset, as stored by InsertHoleGeometry.
        /// </summary>
        private List<Polyline3d> m_holesList = new List<Polyline3d>();
        private double m_rThickness = 1;
        private ContourTypes m_contourType = ContourTypes.Custom;
        private McObjectId m_markNoteId = McObjectId.Null;
        /// <summary>
        /// Rectangle sizes in local units, defaulting to 1000 by 1000; the setters keep them whole
        /// numbers of at least 1.
        /// </summary>
        private double m_rLength = 1000, m_rWidth = 1000;
        private McObjectId m_IdHostView = McObjectId.Null;

        /// <summary>
        /// Starts empty so the constructor's SetStandard call is not skipped as unchanged.
        /// </summary>
        private String m_sStandard = "";
        private String m_sMark = "";
        public String m_sStrengthClass = "";
        public String m_sWorkability = "";
        public String m_sFrostResistant = "";
        public String m_sWaterResistant = "";
        private bool m_bUseHolesInSpec = true;

        /// <summary>
        /// Static, so shared by all instances: once set, RunRectContourMode stops taking that size
        /// from the mouse, and with both set it skips the second point.
        /// </summary>
        public static bool s_bWidthInitByUser = false;
        public static bool s_bLengthInitByUser = false;

        private bool m__bIsAssemblyUnit;
        /// <summary>
        /// Cache of the bound meta object's id, filled and used by RfMetaObj.
        /// </summary>
        internal Guid m__guidMO = Guid.Empty;
        private bool m__bInPlaceMode;

        bool m_IsCycleInsertion;
        bool m_IsMultipleInsertion;
        bool m_IsEditDlgClosedByEscape;
        bool m_IsEditDlgClosedByEnter;
        internal bool m__bInInitialEdit;
        // ECS transforms somewhere between world and contour(0,0,0)
        // points relative to this transform
        // flattened geoms belong to original ECS xOy

        Pelvira.Geometry.Matrix3d m_tfm = Matrix3d.Identity;

        /// <summary>
        /// Pending-work bits raised by setters and OnTransform and cleared by OnUpdate and
        /// RebuildMarkNote; write stores them with the object.
        /// </summary>
        RfStateFlags m_StateFlags;
        /// <summary>
        /// Custom outline in the local frame produced by SetContourShape.
        /// </summary>
        Polyline3d m_contourPline;
        RfAlignmentMode m_aligment;
        MarkType m_markType;
        RfProjectionView m_projection;

        private InputJig m_jig;

        /// <summary>
        /// Runs the interactive placement of one contour with its own jig: type choice, then
        /// rectangle or custom outline input, then an optional hole loop. Its static fields
        /// remember the last contour-builder methods between placements.
        /// </summary>
        private class ContourPlacementMode
        {
            private RfContourInstance m_contour;
            private CmdMode m_currentMode;
            private Pelvira.DatabaseServices.InputJig m_jig;

            public ContourPlacementMode(RfContourInstance contour)
            {
                m_contour = contour;
                m_jig = new Pelvira.DatabaseServices.InputJig();
            }

            public void RunMode()
            {
                _RunMode();
            }
            /// <summary>
            /// Excludes the entity being placed from the jig and asks for the contour type; cancel
            /// (-1) erases the entity and ends placement, otherwise the matching input mode runs.
            /// </summary>
            private void _RunMode()
            {
                m_jig.ExcludeObject(m_contour.ID);

                m_jig.BuildCommand(2, -1)
                    .Add(1, Strings.ArbitraryContour)
                    .Add(2, Strings.Rectangular)
                    .Complete();
                m_jig.GetTextInput(Strings.PlateContourType);
                int cmdId = m_jig.GetCommand().CommandID;
                switch (cmdId)
                {
                    case 1:
                        m_contour.SetContourType(ContourTypes.Custom);
                        break;
                    case 2:
                        m_contour.SetContourType(ContourTypes.Rect);
                        break;
                    case -1:
                        m_contour.DbEntity.Erase();
                        return;
                }

                // do simple geometry input via jigs
                InputJig.PropertyInpector.SetSource(m_contour);
                switch (m_contour.ContourType)
                {
                    case ContourTypes.Rect:
                        this.RunRectContourMode();
                        break;
                    case ContourTypes.Custom:
                        this.RunCustomContourMode();
                        break;
                }
            }

            /// <summary>
            /// Builds with the method remembered from the last placement and remembers the one
            /// actually used. A null result returns with the outline still empty, which
            /// _PlaceObject then treats as failure; otherwise the external loop becomes the shape
            /// and hole input follows.
            /// </summary>
            private void RunCustomContourMode()
            {
                var bld = new McContourBuilder();
                bld.InitFlags(ContourBuildFlag.Default
                              | ContourBuildFlag.Default
                              | ContourBuildFlag.Default);

                bld.SetExcludedCLSIDs(new Guid[] { KmUtil.RfContourInstanceClassTypeID });
                bld.FirstPointSelecting += this.OnFirstPointSelecting;
                var contour = bld.BuildContour(s_contourBuldMethod);
                if (contour == null)
                {
                    return;
                }
                s_contourBuldMethod = bld.GetLastMethod();

                //  setup contact area geometry
                m_contour.SetContourShape(contour.External);
                m_contour.DbEntity.Update();

                // run holes mode
                this.RunHolesBuildMode();
            }

            /// <summary>
            /// Each first point selects the view under it, so the candidate host view follows the
            /// input.
            /// </summary>
            private void OnFirstPointSelecting(object sender, Pelvira.Services.FirstContourPointSelectingEventArgs e)
            {
                RfUtil.OnSelectView(e.pt);
            }

            /// <summary>
            /// Combines a mouse-move handler that previews the rectangle with a loop acting as a
            /// small state machine over FirstPoint, SecondPoint and SetSizes.
            /// </summary>
            private void RunRectContourMode()
            {
                m_jig.MouseMove += delegate (object sender, InputEventArgs e)
                {
                    // In FirstPoint the whole entity is moved so its ECS origin follows the
                    // cursor. In SecondPoint the cursor is taken into the local frame and doubled
                    // along the axes where the alignment puts the origin in the middle, e.g.
                    // Center alignment with the cursor at local (300, 200) gives length 600 and
                    // width 400.
                    Matrix3d ecs;
                    m_contour.GetECS(out ecs);
                    Point3d basePt = Point3d.Origin.TransformBy(ecs);
                    Vector3d delta = e.Point - basePt;
                    switch (m_currentMode)
                    {
                        case CmdMode.FirstPoint:
                            m_contour.DbEntity
                                .Transform(Matrix3d.Displacement(delta));

                            m_contour.DbEntity.Update();
                            RfUtil.OnSelectView(e.Point);
                            break;
                        case CmdMode.SecondPoint:
                            {
                                // ECS
                                Matrix3d invEcs = ecs.Inverse();
                                var p = e.Point.TransformBy(invEcs);
                                var v = p.GetAsVector();
                                // dependance on aligment
                                switch (m_contour.Aligment)
                                {
                                    case RfAlignmentMode.Center:
                                        v *= 2;
                                        break;
                                    case RfAlignmentMode.TopMiddle:
                                    case RfAlignmentMode.BottomMiddle:
                                        v.X *= 2;
                                        break;
                                    case RfAlignmentMode.LeftMiddle:
                                    case RfAlignmentMode.RightMiddle:
                                        v.Y *= 2;
                                        break;
                                }
                                
                                // Sizes the user typed, tracked by the static flags, are not
                                // overwritten by the mouse.
                                if (!s_bWidthInitByUser) m_contour.SetWidth(Math.Abs(v.Y));
                                if (!s_bLengthInitByUser) m_contour.SetLength(Math.Abs(v.X));
                                m_contour.DbEntity.Update();
                                InputJig.PropertyInpector.UpdateProperties();
                                break;
                            }
                    }
                };

                m_jig.SetCommands("");
                // FirstPoint falls through to SecondPoint after a normal point. SecondPoint
                // returns at once when both sizes were typed, skipping the second point and hole
                // prompt; a normal second point leads to hole input. The "S" command switches to
                // SetSizes, which asks length then width and returns to SecondPoint. Cancel erases
                // the entity and any other non-normal result ends the loop.
                while (true)
                {
                    InputResult result = null;

                    switch (m_currentMode)
                    {
                        case CmdMode.FirstPoint:
                            m_jig.SetCommands("");
                            result = m_jig.GetPoint(Strings.SpecifyStartPoint);
                            if (result.Result != InputResult.ResultCode.Normal)
                            {
                                break;
                            }
                            goto case CmdMode.SecondPoint;
                        case CmdMode.SecondPoint:
                            // get point
                            m_currentMode = CmdMode.SecondPoint;
                            if (s_bLengthInitByUser && s_bWidthInitByUser)
                            {
                                return;
                            }
                            m_jig.BuildCommand(-1, -1)
                              .Add(1, Strings.Dimensions, "S")
                              .Complete();
                            result = m_jig.GetPoint(Strings.SpecifySecondPoint);
                            if (result.Result != InputResult.ResultCode.Normal)
                            {
                                break;
                            }

                            this.RunHolesBuildMode();
                            return;
                        case CmdMode.SetSizes:
                            m_currentMode = CmdMode.SetSizes;
                            m_jig.SetCommands("");
                            // length
                            result = m_jig.GetDistance(Strings.Length);
                            if (result.Result == InputResult.ResultCode.Normal)
                            {
                                m_contour.SetLength(result.Value);
                                s_bLengthInitByUser = true;
                                m_contour.DbEntity.Update();
                                InputJig.PropertyInpector.UpdateProperties();
                                // width
                                result = m_jig.GetDistance(Strings.Width);
                                if (result.Result == InputResult.ResultCode.Normal)
                                {
                                    m_contour.SetWidth(result.Value);
                                    s_bWidthInitByUser = true;
                                    m_contour.DbEntity.Update();
                                    InputJig.PropertyInpector.UpdateProperties();
                                }
                            }
                            // Enter after a distance prompt counts as normal, so the loop returns
                            // to SecondPoint instead of ending.
                            if (result.Result == InputResult.ResultCode.Enter)
                            {
                                result.Result = InputResult.ResultCode.Normal;
                            }
                            m_currentMode = CmdMode.SecondPoint;
                            if (result.Result == InputResult.ResultCode.Normal)
                            {
                                continue;
                            }
                            break;
                    }
                    if (result.Result == InputResult.ResultCode.Cancel)
                    {
                        m_contour.DbEntity.Erase();
                        return;
                    }
                    if (result.Result == InputResult.ResultCode.Command)
                    {
                        if (m_jig.GetCommand().CommandID == 1)
                        {
                            m_currentMode = CmdMode.SetSizes;
                            continue;
                        }
                    }
                    break;
                }
            }
            /// <summary>
            /// Repeats a Yes/No prompt; cancel (-1), No (2) or a failed build ends it. Each built
            /// loop's external outline goes through AddHoleGeometry, which silently refuses holes
            /// whose box lies off the contour's box, and the prompt then repeats.
            /// </summary>
            private void RunHolesBuildMode()
            {
                while (true)
                {
                    m_jig.BuildCommand(2, -1)
                      .Add(1, Strings.Yes, "Y")
                      .Add(2, Strings.No, "N")
                      .Complete();
                    m_jig.GetTextInput(Strings.AddHoles);
                    int cmdId = m_jig.GetCommand().CommandID;
                    if (cmdId == -1)
                    {
                        return;
                    }
                    if (cmdId == 2)
                    {
                        return;
                    }

                    var hole = new McContourBuilder();
                    hole.InitFlags(
                      ContourBuildFlag.Default
                      | ContourBuildFlag.Default
                      | ContourBuildFlag.Default);
                    hole.SetExcludedCLSIDs(new Guid[] { KmUtil.RfContourInstanceClassTypeID });
                    var loop = hole.BuildContour(s_holeBuldMethod);
                    if (loop == null)
                    {
                        return;
                    }

                    s_holeBuldMethod = hole.GetLastMethod();
                    //  setup contact area geometry
                    m_contour.AddHoleGeometry(loop.External);
                    m_contour.DbEntity.Update();
                }
            }

            private enum CmdMode
            {
                FirstPoint = 0,
                SecondPoint = 1,
                SetSizes = 2,
            }

            /// <summary>
            /// Static, so the builder method chosen in one placement becomes the starting method of
            /// the next, separately for outlines and holes.
            /// </summary>
            private static ContourBuildMethod s_contourBuldMethod = ContourBuildMethod.Polyline;
            private static ContourBuildMethod s_holeBuldMethod = ContourBuildMethod.Full;
        }

        public String Standard
        {
            get { return m_sStandard; }
        }

        public String Mark
        {
            get { return m_sMark; }
        }

        public String StrengthClass
        {
            get { return m_sStrengthClass; }
        }

        public String Workability
        {
            get { return m_sWorkability; }
        }

        public String FrostResistant
        {
            get { return m_sFrostResistant; }
        }

        public String WaterResistant
        {
            get { return m_sWaterResistant; }
        }

        public double Thickness
        {
            get
            {
                return m_rThickness;
            }
        }

        /// <summary>
        /// The setter goes through SetContourType, so assigning a new type raises GeometryChanged.
        /// </summary>
        public ContourTypes ContourType
        {
            get
            {
                return m_contourType;
            }

            set
            {
                SetContourType(value);
            }
        }
        public RfProjectionView Projection
        {
            get { return m_projection; }
            set { SetProjection(value); }
        }
        /// <summary>
        /// Exposes the mark type for the rfMarkType property, whose setter is SetMarkType.
        /// </summary>
        public MarkType NoteContent
        {
            get { return m_markType; }
        }
    }

}
