/*
 * Part of a plate object class that keeps a plate's outline as an XY external contour with hole
 * contours, plus per-view contours for curved plates, and exposes them as cloned loops or a
 * string. The property setters for view side, contour type, alignment, mark note settings and
 * standard-part UID share the fields they change. Most setters call TryModify before changing a
 * field and stop when it fails, so edits go through the object's modification path. Some setters,
 * such as ContourType, assign other properties in turn, so their rules run in sequence. write
 * stores the plate as a version 5 block for 2D drawings or a version 6 block for 3D, read chooses
 * a reader by the stored major version, and onCreate sets the defaults every constructor starts
 * from.
 */
namespace McKM {
    using System.Collections.Generic;
    using System.Linq;
    using Pelvira;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using Pelvira.Symbols;
    using Pelvira.Graphics;
    using Multicad.Tables;
    using Multicad.ApplicationServices;
    using Pelvira.Constants;
    using Pelvira.ComponentModel;
    using Pelvira.Constants.KeyMsg;
    using Pelvira.Constants.ObjectOverlays;
    using Pelvira.Constants.PostingData;
    using Pelvira.Constants.ProgressReport;
    using Pelvira.Constants.Save;
    using Multicad.CustomRules;
    using ExportImportDB;
    using Pelvira.CustomObjectBase;
    using Multicad.FieldCode;
    using Multicad.Globalization;
    using Pelvira.Mc3D;
    using Multicad.Parameters;
    using Multicad.ParamHandles;
    using Multicad.ReferencedSystem;
    using Multicad.ServiceDependencies;
    using Multicad.Serialization;
    using Multicad.UI.Commands;
    using Multicad.UI.MessageBoxMp;
    using Multicad.UI.PanelMenuMp;
    using Multicad.UI.SelectionFilters;
    using Multicad.UI.UnitOfWorkMp;
    using Multicad.UndoLogging;
    using Multicad.XData;
    using Multicad.HorizontalTransformers;
    using Multicad.Shading;
    using System;
    using Pelvira;
    using Multicad.Tables;
    using Multicad.ApplicationServices;
    using Pelvira.Constants;
    using Pelvira.ComponentModel;
    using Pelvira.Constants.KeyMsg;
    using Pelvira.Constants.ObjectOverlays;
    using Pelvira.Constants.PostingData;
    using Pelvira.Constants.ProgressReport;
    using Pelvira.Constants.Save;
    using Multicad.CustomRules;
    using ExportImportDB;
    using Pelvira.CustomObjectBase;
    using Pelvira.DatabaseServices;
    using Multicad.FieldCode;
    using Multicad.Globalization;
    using Pelvira.Geometry;
    using Pelvira.Mc3D;
    using Multicad.Parameters;
    using Multicad.ParamHandles;
    using Multicad.ProductIDs;
    using Multicad.ReferencedSystem;
    using Pelvira.Symbols;
    using Multicad.ServiceDependencies;
    using Multicad.Serialization;
    using Multicad.UI.Commands;
    using Multicad.UI.MessageBoxMp;
    using Multicad.UI.PanelMenuMp;
    using Multicad.UI.SelectionFilters;
    using Multicad.UI.UnitOfWorkMp;
    using Multicad.UndoLogging;
    using Multicad.XData;
    using Multicad.HorizontalTransformers;
    using McKM;

    using Multicad.UI;
    using Multicad.UI.Commands.McEntitySelection;
    using Multicad.UI.Panels.McPropertyBinding;
    using Multicad.UI.Panels.McPropertyBinding.Props;
    using Multicad.UI.Panels.PropertiesGrid;
    using Multicad.Utility;
    using Mc3D2.Runtime;
    using Pelvira.DataServices;

    public partial class KmPlateInstance
    {
        #region Point and Polylines Helpers
        /// <summary>
        /// Points of polylines, that dont moved with movements of polyline with trickness>0 on its normal
        /// </summary>
        private Pelvira.Geometry.Point3d[] GetStartEndsPntsForSidePlines(Pelvira.Geometry.Polyline3d basePline)
        {
            // Slots 0 and 1 hold the inner and outer side points at the start, slots 2 and 3 the
            // same pair at the end; a pair is left at the element default when its tangent has
            // zero length.
            Point3d[] sidePoints = new Point3d[4];
            Point3d startPnt = basePline.Points.FirstPoint;
            Point3d endPnt = basePline.Points.LastPoint;
            // A closed polyline has no separate end, so both pairs are built from the first point.
            if (basePline.Closed)
            {
                startPnt = endPnt = basePline.Points.FirstPoint;
            }
            Vector3d startDer = new Vector3d();
            basePline.GetFirstDeriv(startPnt, ref startDer);
            Vector3d endDer = new Vector3d();
            basePline.GetFirstDeriv(endPnt, ref endDer);
            // Half the thickness is the distance from the base line to each face; with a thickness
            // of 10 the offset is 5, and with the default thickness of 0 every side point falls on
            // the base point.
            double offset = m_rThickness / 2.0;

            Vector3d axisZ = Vector3d.ZAxis;

            if (!startDer.IsZeroLength())
            {
                startDer = startDer.GetNormal() * offset;
                // Crossing the scaled tangent with the Z axis gives a perpendicular in a plane
                // normal to Z; its length equals the offset only when the tangent lies in the XY
                // plane. For a tangent along +X and offset 5 it is (0,-5,0).
                Vector3d sideInternVec = startDer.CrossProduct(axisZ);
                Vector3d sideExternVec = sideInternVec;
                // With that (0,-5,0) vector, kInternal gives inner (0,5,0) and outer (0,10,0),
                // kExternal gives inner (0,-5,0) and outer (0,-10,0), and any other alignment
                // gives inner (0,-5,0) and outer (0,5,0), so the faces straddle the base line.
                if (m_alignType == KmObject.KmAlignmentType.kInternal)
                {
                    sideInternVec = sideInternVec.Negate();
                    sideExternVec = sideInternVec * 2;
                }
                else if (m_alignType == KmObject.KmAlignmentType.kExternal)
                {
                    sideExternVec = sideInternVec * 2;
                }
                else
                {
                    sideExternVec = sideExternVec.Negate();
                }
                Point3d sideIntern = startPnt + sideInternVec;
                Point3d sideExtern = startPnt + sideExternVec;
                sidePoints[0] = sideIntern;
                sidePoints[1] = sideExtern;
            }
            // The end pair is built exactly like the start pair, from the tangent at the last
            // point (or the first point when closed).
            if (!endDer.IsZeroLength())
            {
                endDer = endDer.GetNormal() * offset;
                Vector3d sideInternVec = endDer.CrossProduct(axisZ);
                Vector3d sideExternVec = sideInternVec;
                if (m_alignType == KmObject.KmAlignmentType.kInternal)
                {
                    sideInternVec = sideInternVec.Negate();
                    sideExternVec = sideInternVec * 2;
                }
                else if (m_alignType == KmObject.KmAlignmentType.kExternal)
                {
                    sideExternVec = sideInternVec * 2;
                }
                else
                {
                    sideExternVec = sideExternVec.Negate();
                }
                Point3d sideIntern = endPnt + sideInternVec;
                Point3d sideExtern = endPnt + sideExternVec;
                sidePoints[2] = sideIntern;
                sidePoints[3] = sideExtern;
            }


            return sidePoints;
        }
        /// <summary>
        /// Snaps the first and last points of the inner and outer polylines onto the side points
        /// from GetStartEndsPntsForSidePlines. It returns false, changing nothing, for a missing,
        /// degenerated or closed base line or a missing side polyline, and true otherwise.
        /// </summary>
        private bool AddStartEndPointsForCurvedPlate(Polyline3d basePline, Polyline3d extPline, Polyline3d intPline)
        {
            if (basePline == null || basePline.Degenerated || basePline.Closed)
            {
                return false;
            }
            if (extPline == null || intPline == null)
            {
                return false;
            }
            Point3d[] startEndPoints = GetStartEndsPntsForSidePlines(basePline);
            Point3d sideIntersStart = startEndPoints[0];
            Point3d sideExtersStart = startEndPoints[1];
            // A point is written only when KmUtil.Equ reports that it differs, so polylines
            // already in place are left unchanged.
            if (!KmUtil.Equ(sideIntersStart, intPline.Points.FirstPoint))
            {
                intPline.Points[0] = sideIntersStart;
            }
            if (!KmUtil.Equ(sideExtersStart, extPline.Points.FirstPoint))
            {
                extPline.Points[0] = sideExtersStart;
            }
            Point3d sideIntersEnd = startEndPoints[2];
            Point3d sideExtersEnd = startEndPoints[3];
            if (!KmUtil.Equ(sideIntersEnd, intPline.Points.LastPoint))
            {
                // The last vertex is addressed as Count - 1 because the indexer is used here for
                // writing.
                intPline.Points[intPline.Points.Count - 1] = sideIntersEnd;
            }
            if (!KmUtil.Equ(sideExtersEnd, extPline.Points.LastPoint))
            {
                extPline.Points[extPline.Points.Count - 1] = sideExtersEnd;
            }
            return true;
        }

        /// <summary>
        /// The getter calls DbEntity.Update() first when a rectangular contour is flagged for
        /// recalculation. It then returns clones, so callers can edit the loops without touching
        /// the stored contours. The setter always marks the contour as arbitrary and updates all
        /// instances.
        /// </summary>
        public LocationLoops Loops_xy {
            get {
                if (m_bNeedRecalcRectContour) {
                    DbEntity.Update();
                }
                var poly = (m_polyExternalContour_xy.Clone() as Polyline3d);
                var list = new List<Polyline3d>();
                foreach (var pline in m_listPolyIntHoles_xy)
                {
                    list.Add(pline.Clone() as Polyline3d);
                }
                return new LocationLoops(poly, list);
            }
            set {
                _SetLoops_xy(value, true, KmContourType.kArbitrary);
            }
        }

        /// <summary>
        /// Curved plates use the contour stored for the current view side, other plates the XY
        /// loops. The dictionary indexer throws KeyNotFoundException when there is no entry for
        /// m_viewSide.
        /// </summary>
        private Pelvira.Symbols.LocationLoops GetLoopForCurrentView()
        {
            if (m_contourType == KmContourType.kCurved)
            {
                var ext = (m_orientationContoursForCurvedPlate[m_viewSide].ExternalContour.Clone() as Polyline3d);
                var list = m_orientationContoursForCurvedPlate[m_viewSide].HolesContours.Select(hole => (hole.Clone() as Polyline3d)).ToList();
                return new LocationLoops(ext, list);
            }
            else
            {
                return Loops_xy;
            }
        }

        /// <summary>
        /// Serializes the stored XY external contour and holes through KmUtil;
        /// _SetGeomContourFromString parses the same form.
        /// </summary>
        public string GetGeomContourAsString() {
            string result = KmUtil.HoledAreaToString_xy(m_polyExternalContour_xy, m_listPolyIntHoles_xy);
            return result;
        }

        /// <summary>
        /// On a parse failure it returns false and leaves the contour alone. On success the loops
        /// are applied with the current contour type kept, unlike the Loops_xy setter, which forces
        /// kArbitrary.
        /// </summary>
        private bool _SetGeomContourFromString(string strGeom, bool bUpdateAllInstances) {
            LocationLoops outLoop;
            bool state = KmUtil.HoledAreaFromString_xy(strGeom, out outLoop);
            if (!state) {
                return false;
            }
            LocationLoops temp = outLoop;
            _SetLoops_xy(temp, bUpdateAllInstances, this.m_contourType);
            return true;
        }
        #endregion

        /// <summary>
        /// Only for objects being placed: a Left or Right view marks the initial length as set, a
        /// Top or Bottom view the initial width, and Front changes neither flag.
        /// </summary>
        private void TryInitialDimensionIsSet(KmPlate.OrientationType viewSide) {
            if (!m__bInPlaceObject) {
                return;
            }
            if (viewSide == KmPlate.OrientationType.Left || viewSide == KmPlate.OrientationType.Right) {
                m__bInitialLengthIsSet = true;
                return;
            }
            if (viewSide == KmPlate.OrientationType.Top || viewSide == KmPlate.OrientationType.Bottom) {
                m__bInitialWidthIsSet = true;
            }
        }
        /// <summary>
        /// In a 3D drawing only curved plates may take a view other than Front, so any request is
        /// turned into Front first. An unchanged side returns true without calling TryModify, and a
        /// failed TryModify returns false with the side kept.
        /// </summary>
        private bool _SetViewSide(KmPlate.OrientationType newViewSide) {
            bool is3d = Is3d;
            if (is3d && m_contourType != KmContourType.kCurved) {
                newViewSide = KmPlate.OrientationType.Front;
            }
            if (m_viewSide == newViewSide) {
                return true;
            }
            if (!TryModify(!is3d)) {
                return false;
            }
            m_viewSide = newViewSide;
            TryInitialDimensionIsSet(m_viewSide);
            return true;
        }
        /// <summary>
        /// The steps run in order: TryModify, store the type, flag a rect contour for
        /// recalculation, then set AlignType and ViewSide through their properties so their own
        /// rules apply. A 3D floor plate gets kCustBottom and every other case kUndef, which the
        /// AlignType setter may change again. A curved plate is turned to Top. A floor plate, or a
        /// rect plate in 3D, is turned to Front and both initial-dimension flags are cleared.
        /// </summary>
        private bool _SetContourType(KmContourType newCntType, bool bUpdateAllInstances) {
            if (!TryModify(false)) {
                return false;
            }
            m_contourType = newCntType;
            if (newCntType == KmContourType.kRect) {
                m_bNeedRecalcRectContour = true;
            }
            if (Is3d && newCntType == KmContourType.kFloor) {
                this.AlignType = KmObject.KmAlignmentType.kCustBottom;
            } else {
                this.AlignType = KmObject.KmAlignmentType.kUndef;
            }
            if (newCntType == KmContourType.kCurved) {
                this.ViewSide = KmPlate.OrientationType.Top;
            } else if (newCntType == KmContourType.kFloor || (newCntType == KmContourType.kRect && this.Is3d)) {
                this.ViewSide = KmPlate.OrientationType.Front;
                this.Clear_InitialLengthIsSet();
                this.Clear_InitialWidthIsSet();
            }
            if (bUpdateAllInstances) {
                UpdateAllInstances();
            }
            return true;
        }

        public McKM.KmPlate.OrientationType ViewSide {
            get { return this.m_viewSide; }
            set { this._SetViewSide(value); }
        }

        public KmContourType ContourType {
            get { return this.m_contourType; }
            set { this._SetContourType(value, true); }
        }

        /// <summary>
        /// A 2D floor plate has no alignment: the getter reports kUndef and the setter ignores the
        /// value.
        /// </summary>
        public KmObject.KmAlignmentType AlignType {
            get {
                if (m_contourType == KmContourType.kFloor && !Is3d) {
                    return KmObject.KmAlignmentType.kUndef;
                }
                return this.m_alignType;
            }
            set {
                if (m_contourType == KmContourType.kFloor && !Is3d) {
                    return;
                }
                bool bAlignForPosChanged = false;
                if (Is3d) {
                    // && binds tighter than ||, so the flag is set for a rect plate outside
                    // in-place mode or for any floor plate, in 3D only.
                    if (m_contourType == KmContourType.kRect && !this.InPlaceMode
                        || m_contourType == KmContourType.kFloor) {
                        bAlignForPosChanged = true;
                    }
                }
                // Custom top and bottom alignments are only kept when that flag is set or the
                // plate is a floor plate; otherwise they become kUndef.
                if (!bAlignForPosChanged && m_contourType != KmContourType.kFloor) {
                    if (value == KmObject.KmAlignmentType.kCustBottom || value == KmObject.KmAlignmentType.kCustTop) {
                        value = KmObject.KmAlignmentType.kUndef;
                    }
                }
                // A value equal to the enum's default is replaced by kLeftBottom for non-curved
                // plates and kOnCenter for curved ones.
                if (value == default(KmObject.KmAlignmentType)) {
                    if (m_contourType != KmContourType.kCurved) {
                        value = KmObject.KmAlignmentType.kLeftBottom;
                    } else if (m_contourType == KmContourType.kCurved) {
                        value = KmObject.KmAlignmentType.kOnCenter;
                    }
                }
                if (m_alignType == value) return; // нет изменений к признаку выравнивания плоскости
                if (!this.TryModify(true)) return;
                // Change flag 0x4 is raised only after TryModify succeeds and before the new
                // alignment is stored.
                this.DbEntity.AddChangesFlags(0x4);
                this.m_alignType = value;
            }
        }

        /// <summary>
        /// Maps the mark content type to the name of the property shown in the mark note; any
        /// content type not listed, including values outside these cases, gives an empty string.
        /// </summary>
        public string PropNameForMarkNote {
            get {
                string strPropName = "";
                switch (this.MarkContentType) {
                    case KmObject.KmMarkContentType.kDimensionType:
                    case KmObject.KmMarkContentType.kDenomination:
                    case KmObject.KmMarkContentType.kPosAndDimType:
                    case KmObject.KmMarkContentType.kDimTypeAndMaterial:
                        strPropName = "plateDesignation";
                        break;
                    case KmObject.KmMarkContentType.kThickness:
                        strPropName = "plateMarkNoteThickness";
                        break;
                    case KmObject.KmMarkContentType.kPosition:
                    case KmObject.KmMarkContentType.kPosAndMaterial:
                    case KmObject.KmMarkContentType.kMark:
                        strPropName = "plateMarkNotePosition";
                        break;
                    default:
                        break;
                }
                return strPropName;
            }
        }

        /// <summary>
        /// Only the position, dimension and text-only note types are stored. For any other value
        /// TryModify is still called, but the field keeps its old value.
        /// </summary>
        public KmObject.KmMarkNoteType MarkNoteType {
            get {
                return this.m_typeMarkNote;
            }
            set {
                if (this.m_typeMarkNote == value) return;
                if (!this.TryModify()) return;
                switch (value) {
                    case KmObject.KmMarkNoteType.kPositionNote:
                    case KmObject.KmMarkNoteType.kDimensionNote:
                    case KmObject.KmMarkNoteType.kOnlyTextNote:
                        this.m_typeMarkNote = value;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Reports kNone when the plate is neither being placed nor in its initial edit and
        /// MarkNoteID does not identify an McObject; otherwise the stored note type.
        /// </summary>
        public KmObject.KmMarkNoteType MarkNoteTypeDependOnStateObj {
            get {
                if (!m__bInPlaceObject && !m__bInInitialEdit && !m_MarkNoteID.IdentifiesObjectOfType<McObject>()) {
                    return KmObject.KmMarkNoteType.kNone;
                }
                return m_typeMarkNote;
            }
        }
        /// <summary>
        /// Eight content types are accepted and other values are ignored. Change flag 0x100 is
        /// still raised after a successful TryModify, whether or not the value was stored.
        /// </summary>
        public KmObject.KmMarkContentType MarkContentType {
            get {
                return this.m_typeMarkContent;
            }
            set {
                if (this.m_typeMarkContent == value) return;
                if (!this.TryModify()) return;
                switch (value) {
                    case KmObject.KmMarkContentType.kDimensionType:
                    case KmObject.KmMarkContentType.kDenomination:
                    case KmObject.KmMarkContentType.kPosition:
                    case KmObject.KmMarkContentType.kThickness:
                    case KmObject.KmMarkContentType.kPosAndMaterial:
                    case KmObject.KmMarkContentType.kMark:
                    case KmObject.KmMarkContentType.kPosAndDimType:
                    case KmObject.KmMarkContentType.kDimTypeAndMaterial:
                        this.m_typeMarkContent = value;
                        break;
                    default:
                        break;
                }
                this.DbEntity.AddChangesFlags(0x100);
            }
        }

        /// <summary>
        /// Equal ids return early, so TryModify is only called for a real change.
        /// </summary>
        public McObjectId MarkNoteID {
            get {
                return m_MarkNoteID;
            }
            set {
                if (m_MarkNoteID == value) return;
                if (!TryModify()) return;
                m_MarkNoteID = value;
            }
        }
        #region Plate props
        /// <summary>
        /// The units check reads m_uidStdPart before it is overwritten, so kilograms are set when
        /// the plate is leaving GOST 14918-80. Leaving TU 36-26-11-5-89 turns a kMark content into
        /// kPosition, and entering it turns kThickness into kDimensionType. Either change refreshes
        /// the mark note, but only when the entity has a document. The object type becomes that of
        /// "Plate_1" for GOST 14918-80 and the meta plate's own type otherwise, and the corrugation
        /// type is cleared for any standard other than GOST 8568-77.
        /// </summary>
        public long StdPartUID {
            get {
                return this.m_uidStdPart;
            }
            set {
                if (this.m_uidStdPart != value) {
                    var metaPlate = this.MetaPlate;
                    if (_sPlateUID_GOST_14918_80 == m_uidStdPart && metaPlate != null) {
                        metaPlate.SetUnitsMeasure(KmMetaPlate.UnitsOfMeasureForPlate.ByKilograms);
                    }
                    long old = this.m_uidStdPart;
                    this.TryModify();
                    this.m_uidStdPart = value;
                    bool bNeedUpdateMarkNoteContent = false;
                    // Example: old UID is the TU standard and the content is kMark; after the
                    // switch the content is kPosition and SetMarkNoteContent runs if DocumentID is
                    // not null.
                    if (old == _sPlateUID_TU_36_26_11_5_89 && this.MarkContentType == KmObject.KmMarkContentType.kMark) {
                        this.MarkContentType = KmObject.KmMarkContentType.kPosition;
                        bNeedUpdateMarkNoteContent = true;
                    }
                    if (_sPlateUID_TU_36_26_11_5_89 == this.m_uidStdPart) {
                        if (KmObject.KmMarkContentType.kThickness == this.MarkContentType) {
                            this.MarkContentType = KmObject.KmMarkContentType.kDimensionType;
                            bNeedUpdateMarkNoteContent = true;
                        }
                    }
                    if (_sPlateUID_GOST_14918_80 == m_uidStdPart) {
                        if (metaPlate != null) {
                            string newObjTypeName = metaPlate.Project.GetLocalizedObjectTypeByObjTypeID("Plate_1");
                            metaPlate.SetObjectType(newObjTypeName);
                        }
                    } else {
                        if (metaPlate != null) {
                            string newObjTypeName = metaPlate.Project.GetLocalizedObjectTypeByObjTypeID(metaPlate.ObjectTypeID);
                            metaPlate.SetObjectType(newObjTypeName);
                        }
                    }
                    if (_sPlateUID_GOST_8568_77 != m_uidStdPart) {
                        this.CorrugationType = string.Empty;
                    }
                    if (bNeedUpdateMarkNoteContent) {
                        if (!this.DbEntity.DocumentID.IsNull) {
                            SetMarkNoteContent();
                        }
                    }
                }
            }
        }

        public string TypeDimension {
            get {
                return m_sTypeDim;
            }
            set {
                if (this.m_sTypeDim != value) {
                    this.TryModify();
                    this.m_sTypeDim = value;
                }
            }
        }

        public string Designation {
            get {
                return m_sDesignation;
            }
        }

        public string Name {
            get {
                return m_sName;
            }
        }

        /// <summary>
        /// Any exception thrown while asking m_3dImpl is swallowed and the plate is treated as 2D.
        /// </summary>
        public bool Is3d {
            get {
                try {
                    if (m_3dImpl.Is3d) {
                        return true;
                    }
                } catch { }
                return false;
            }
        }

        #endregion
        #region McBayWorkingModel Members

        /// <summary>
        /// The flag is OR-ed into SysFlags, so flags already set stay set, and the overlay mode is
        /// replaced.
        /// </summary>
        public void SetOvelapMode(McEntity.SysFlag sysFlag, OverlayModeEnum overlayMode) {
            base.SysFlags |= sysFlag;
            base.OverlayMode = overlayMode;
        }

        #region I3dQueryable Members
        /// <summary>
        /// When m_3dImpl.Make2D fails, false is returned with TryModify already applied. On success
        /// the transform is reset to identity and the object is marked not rollbackable with
        /// FormatOver overlay.
        /// </summary>
        public bool Make2D() {
            TryModify(true); // после изменения в структуре появляется 2D-путь и пропадает 3D-путь
            if (!m_3dImpl.Make2D()) {
                return false;
            }
            m_tfm = Matrix3d.Identity;
            SetOvelapMode(SysFlag.kNotRollbackable, OverlayModeEnum.FormatOver);
            return true;
        }
        #endregion

        #region Cutting3d Members

        #region Cutting3d Members

        /// <summary>
        /// The cutting service is created on first access and the same instance is returned
        /// afterwards.
        /// </summary>
        public Km3dCuttingService CuttingService => this.m_3dCuttingService ?? (m_3dCuttingService = new Km3dCuttingService(this));
        #endregion

        #region Re-generation methods
        /// <summary>
        /// Writes the 2D format as version 5 revision 4; read sends version 5 blocks to read_v5_2D.
        /// Fields are written by position, so adding, removing or reordering any Put call changes
        /// the layout.
        /// </summary>
        public hresult write_v5_2D(McStream stream) {
            stream.WriteVersionBlockStart((short)5, (short)4);
            stream.PutI64(m_uidStdPart);
            stream.PutString(m_sTypeDim);
            stream.PutString(m_sDesignation);
            stream.PutString(m_sName);

            stream.PutDouble(m_rLength);
            stream.PutDouble(m_rWidth);
            stream.PutDouble(m_rThickness);
            stream.PutDouble(m_rMass);
            stream.PutDouble(m_rArea);
            stream.PutString(m_sMaterial);
            stream.PutString(m_sStandardM);
            stream.PutDouble(m_rDensityM);
            stream.PutBool(this.IncludeInSpecification);
            stream.PutMatrix(m_tfm);
            this.m_polyExternalContour_xy.write(stream);
            int iHoleCount = this.m_listPolyIntHoles_xy.Count;
            stream.PutInt(iHoleCount); // Internal polylines
            foreach (var pline in this.m_listPolyIntHoles_xy) {
                pline.write(stream);
            }
            stream.PutEnumerable(m_alignType);
            // Для 2d - версии (PutEnumerable) не записывается MarkNoteTypeDependOnStateObj,
            // т.к. при переходе в 3d-чертеж иначе значение m_typeMarkNote изменится и произойдет потеря данных
            if (stream.Mode == SerializationMode.kUndo && McObjectManager.CurrentCommandMode == CommandModes.kRegenerateCommand) {
                stream.PutEnumerable(m_typeMarkNote);
            } else {
                stream.PutEnumerable(m_typeMarkNote);
            }
            stream.PutEnumerable(this.m_typeMarkContent);
            stream.PutId(m_MarkNoteID);
            // While a template joint id is set and this plate's joints contain it, the host view
            // is written as null; in every other case the real host view id is written.
            if (!KmJoint3dInstance.JointIdToTemplate.IsNull) {
                if (KmJoint3dInstance.GetJointIds(this).Contains(KmJoint3dInstance.JointIdToTemplate)) {
                    stream.PutId(McObjectId.Null);
                } else {
                    stream.PutId(m_IdHostView);
                }
            } else {
                stream.PutId(m_IdHostView);
            }
            stream.PutString(m__strID);
            stream.PutInt(this.m__iPropSyncVal);
            stream.PutString(m_strCorrugationType);
            stream.PutDouble(m_rScriptListNumber);
            // A constant -1 is written at this position of the 2D layout.
            stream.PutInt(-1);
            bool is3d = Is3d;
            stream.PutEnumerable(this.m_contourType);
            stream.PutEnumerable(this.m_viewSide);
            stream.PutEnumerable(this.m_curvedType);
            // The 2D layout writes an empty cutting block, an empty id array and the hatch and
            // filling settings where the 3D layout writes the 3D part.
            Km3dCuttingService.write_empty_for2D(stream);
            stream.PutBool(m_bMainCentralAxes);
            stream.PutIdArr(new McObjectId[0]);
            stream.PutBool(m_bShowGeomLineOnProj);
            stream.PutBool(m_bIs2dExactProjection);
            m_hatchSettings.write(stream);
            stream.PutEnumerable(m_fillingType);
            stream.PutEnumerable(m_gradientType);
            // The curved-plate contours are written as a count followed by key and contour pairs,
            // so a reader takes the count before the pairs.
            int iCnt = m_orientationContoursForCurvedPlate.Count;
            stream.PutInt(iCnt);
            foreach (var item in m_orientationContoursForCurvedPlate) {
                stream.PutEnumerable(item.Key);
                item.Value.write(stream);
            }
            stream.WriteVersionBlockEnd();
            return 0;
        }
        public override bool SupportMcStreamSerialization() {
            return true;
        }
        /// <summary>
        /// Both this flag and Support3dModelCaching are true only in a 3D drawing.
        /// </summary>
        public override bool _SupportIdStreamOptimization {
            get {
                if (Is3d) {
                    return true;
                }
                return false;
            }
        }
        public override bool Support3dModelCaching {
            get {
                if (Is3d) { // в 3d- чертеже пока возвращается true
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Регенерация
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override hresult write(McStream stream) {
            if (!this.Is3d) {
                return write_v5_2D(stream);
            }

            stream.WriteVersionBlockStart(6, (short)1);
            stream.PutBool(Is3d);
            stream.PutI64(m_uidStdPart);
            stream.PutString(m_sTypeDim);
            stream.PutString(m_sDesignation);
            stream.PutString(m_sName);
            stream.PutDouble(m_rLength);
            stream.PutDouble(m_rWidth);
            stream.PutDouble(m_rThickness);
            stream.PutDouble(m_rMass);
            stream.PutDouble(m_rArea);
            stream.PutString(m_sMaterial);
            stream.PutString(m_sStandardM);
            stream.PutDouble(m_rDensityM);
            stream.PutBool(this.IncludeInSpecification);
            stream.PutMatrix(m_tfm);
            this.m_polyExternalContour_xy.write(stream);
            int iHoleCount = this.m_listPolyIntHoles_xy.Count;
            stream.PutInt(iHoleCount); // Internal polylines
            foreach (var pline in this.m_listPolyIntHoles_xy) {
                pline.write(stream);
            }
            stream.PutEnumerable(m_alignType);
            // Для 2d - версии (PutEnumerable) не записывается MarkNoteTypeDependOnStateObj,
            // т.к. при переходе в 3d-чертеж иначе значение m_typeMarkNote изменится и произойдет потеря данных
            if (stream.Mode == SerializationMode.kUndo && McObjectManager.CurrentCommandMode == CommandModes.kRegenerateCommand) {
                stream.PutEnumerable(this.MarkNoteTypeDependOnStateObj);
            } else {
                stream.PutEnumerable(m_typeMarkNote);
            }
            stream.PutEnumerable(this.m_typeMarkContent);
            stream.PutId(m_MarkNoteID);
            stream.PutId(m_IdHostView);
            stream.PutString(m__strID);
            stream.PutInt(this.m__iPropSyncVal);
            stream.PutString(m_strCorrugationType);
            stream.PutDouble(m_rScriptListNumber);
            stream.PutEnumerable(this.m_contourType);
            stream.PutEnumerable(this.m_viewSide);
            stream.PutEnumerable(this.m_curvedType);
            stream.PutBool(m_bMainCentralAxes);
            stream.PutIdArr(new McObjectId[0]);
            m_3dImpl.write(stream);
            // The nested block holds version 1.0, true, the cutting data and a closing false.
            if (Is3d) {
                stream.PutVersion(1, 0);
                stream.PutBool(true);
                this.CuttingService.write(stream);
                stream.PutBool(false);
                stream.WriteVersionBlockEnd();
            }
            // The 3D rectangular-plate alignment is the last field of the version 6 block.
            stream.PutEnumerable(this.m_alignTypeFor3dRectPlate);
            stream.WriteVersionBlockEnd();
            return 0;
        }

        /// <summary>
        /// The placing target and its candidates are dropped before reading. A block header that
        /// cannot be read, or a major version other than 4, 5 or 6, returns a failure code with
        /// nothing else run.
        /// </summary>
        public override hresult read(McStream stream) {
            this.m__targetViewInstForPlacing = null;
            this.m__targetViewInstancesCandidates = null;

            short currVer = 0, revVer = 0;
            if (!stream.ReadVersionBlockStart(out currVer, out revVer)) {
                return unchecked((hresult)0x80004005u);
            }
            hresult hres = (hresult)0;
            switch (currVer) {
                case 4:
                    hres = read_v4_2D(stream, revVer);
                    break;
                case 5:
                    hres = read_v5_2D(stream, revVer);
                    break;
                case 6:
                    hres = read_v6(stream, revVer);
                    break;
                default:
                    return unchecked((hresult)0x8004BA10u);
            }
            if (Pelvira.HResultExtensions.IsFailure(hres)) {
                return hres;
            }

            // A newly created object keeps its m__bDumbObject flag until its first successful
            // read, so that read leaves m_bGeomChanged alone. Later reads set it to true, or false
            // in quick-edit mode, and OnEndRead then lets the 3D part finish.
            bool isQuickEdit = stream.Mode == SerializationMode.kQuickEdit;
            if (!this.m__bDumbObject) {
                this.m_bGeomChanged = !isQuickEdit;
            }
            this.m__bDumbObject = false;
            m_3dImpl.OnEndRead();
            return 0;
        }
        #endregion // Re-generation methods

        #endregion // Cutting3d Members

        #endregion // McBayWorkingModel Members

        #region Non mixed-in members
        /// <summary>
        /// m_IdHostView is the host view id written to both stream layouts, or null for a template
        /// joint in 2D.
        /// </summary>
        private McObjectId m_IdHostView = McObjectId.Null;
        private McObjectId m__IdTempHostView = McObjectId.Null;
        #endregion // Non mixed-in members

        private int m__iContourStartTag = 1000;
        #region McBayWorkingModel Members

        #region Access to base methods

        public int m__iIncludeInSpec = 1;

        #endregion // Access to base methods

        #region Base methods mimic
        #region Private members

        private int m_commandID = -1;
        #endregion // Private members
        #endregion // Base methods mimic

        #region Additional methods

        private Point3d m_splitPoint = Point3d.Origin;
        private bool m_bMainCentralAxes = true;
        #endregion // Additional methods

        #endregion // McBayWorkingModel Members

        #region Base methods mimic
        #region Additional methods

        private McTransientGraphics m_TG = new McTransientGraphics();

        /// <summary>
        /// True from construction until the first successful read clears it; read uses it to skip
        /// marking the geometry as changed.
        /// </summary>
        private bool m__bDumbObject = true;
        #endregion // Additional methods
        #endregion // Base methods mimic

        #region Base methods mimic
        #region Additional methods

        private bool m_bShowGeomLineOnProj = true;
        #endregion // Additional methods
        #endregion // Base methods mimic

        /// <summary>
        /// Default alignment for 3D rectangular plates, written at the end of the version 6 block.
        /// </summary>
        private KmObject.KmAlignmentType m_alignTypeFor3dRectPlate = KmObject.KmAlignmentType.kLeftBottom;

        /// <summary>
        /// The parameterless and flags constructors create a 2D plate; only the bool constructor
        /// can request 3D.
        /// </summary>
        public KmPlateInstance() : base(OverlayModeEnum.ShapeOver) {
            onCreate(default(CreateObjectFlags), false);
        }

        public KmPlateInstance(bool b3d) : base(OverlayModeEnum.ShapeOver) {
            onCreate(default(CreateObjectFlags), b3d);
        }

        public KmPlateInstance(CreateObjectFlags flags) : base(OverlayModeEnum.ShapeOver) {
            onCreate(flags, false);
        }

        /// <summary>
        /// Length, width, mass and area start at -1.0 and thickness at 0. The contour fields are
        /// created empty and the alignment field is set directly, so the AlignType setter rules do
        /// not run here.
        /// </summary>
        private void onCreate(CreateObjectFlags flags, bool b3d) {
            ZOrder = 7100.0;
            this.OverlayOptions = OverlayOptionsEnum.ExcludeFromOverlap;
            m_rLength = -1.0;
            m_rWidth = -1.0;
            m_rThickness = 0.0;
            m_rMass = -1.0;
            m_rArea = -1.0;
            m_sMaterial = "С245";
            m_sStandardM = "ГОСТ 27772-88";
            m_rDensityM = 7850.0;
            m_strCorrugationType = string.Empty;
            m_rScriptListNumber = -1.0;
            m_viewSide = KmPlate.OrientationType.Front;
            m_contourType = KmContourType.kRect;
            m_alignType = KmObject.KmAlignmentType.kLeftBottom;
            m_typeMarkNote = KmObject.KmMarkNoteType.kPositionNote;
            m_typeMarkContent = KmObject.KmMarkContentType.kDimensionType;
            m_MarkNoteID = McObjectId.Null;
            m_uidStdPart = 0L;
            m_sTypeDim = "";
            m_sDesignation = "";
            m_sName = "";
            m_polyExternalContour_xy = new Polyline3d();
            m_listPolyIntHoles_xy = new List<Polyline3d>();
            m_orientationContoursForCurvedPlate = new Dictionary<KmPlate.OrientationType, PlateContour>();
            m_tfm = Matrix3d.Identity;
            m_3dImpl = new Km3dCommonImpl(this);
            // m_3dImpl is created and initialized before the Is3d check at the end of this method,
            // which reads its state.
            m_3dImpl.OnCreate(b3d);
            // For objects not read from a stream, scale, measure scale, layer, color and line
            // weight come from the current style and parameters 33004 to 33006; objects read from
            // a stream skip this step.
            if ((flags & CreateObjectFlags.FromStream) == 0) {
                this.DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                this.DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
                this.DbEntity.Layer = McParamManager.GetStringParam(33004);
                try {
                    int colorParam = McParamManager.GetInt32Param(33005);
                    this.DbEntity.Color = (System.Drawing.Color)new Pelvira.ComponentModel.ColorConverter().ConvertFrom(null, McContext.GetCulture(), colorParam);
                } catch (Exception ex) {
                    McContext.DebugOutputMessage(ex);
                    this.DbEntity.Color = Pelvira.Constants.Colors.ByObject;
                }
                this.DbEntity.LineWeight = McParamManager.GetInt32Param(33006);
            }
            // Default hatch settings are applied to 2D plates only.
            if (!Is3d) {
                SetDefaultHatchSettings();
            }
        }
    }
}
