/*
 * Supplies grips, the coordinate system, property-palette entries, register persistence, and the
 * erase, interactive-edit and match-properties handling for the grid instance. GetProperty
 * resolves a name in three passes: grid-level properties, then metadata-based ones, then names
 * ending in a digit, which are passed to one of the two inner distributions. WriteToRegister and
 * ReadFromRegister use the same fixed keys, and each distribution is given index 0 (horizontal) or
 * 1 (vertical). OnEdit runs a modeless dialog alongside an input jig inside one undo point, and
 * undoes everything unless the dialog data is valid and the edit was not escaped.
 */
using Renlelia;
using Renlelia.Settings;
using McKM.UI.ViewModels;
using McKM.UI.Views;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Constants = Pelvira.Constants;

namespace McKM
{
    public partial class RfGridInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        /// <summary>
        /// Adds a green resize grip at pos, mapped into world space by tfm. On drag, the world
        /// offset goes back through the inverse transform and is projected onto dir. That signed
        /// length is added to Length when sizeX is true, otherwise to Width. For example, a local
        /// offset (3,4,0) with dir along X adds 3. The size setter runs with the grip's alignment
        /// mode in effect, and the previous mode is restored afterwards.
        /// </summary>
        private void GetGripForSize(GripPointsInfo info, Point3d pos, Vector3d dir, RfAlignmentMode aligment, Matrix3d tfm, bool sizeX)
        {
            double sMirror = 1;
            
            // A mirroring transform reverses the sense of the transformed perpendicular, so the
            // grip direction is negated to compensate.
            if (tfm.IsMirroring())
                sMirror = -1;
            var grip = new McSmartGrip<RfGridInstance>(pos.TransformBy(tfm))
            {
                Appearance = McBaseGrip.GripAppearance.SwitchOn,
                Color = Color.Green,
                Direction = dir.GetPerpendicularVector().TransformBy(tfm) * sMirror
            };
            // The inverse is computed once, when the grip is built, and the lambda captures it.
            // Drags therefore use the transform that was current at grip creation.
            var invTfm = tfm.Inverse();
            
            grip.MoveGrip = (obj, _, offset) =>
            {
                offset = offset.TransformBy(invTfm);
                var dirLenOffset = offset.DotProduct(dir);
                var oldAligment = obj.Aligment;
                obj.Aligment = aligment;
                if (sizeX)
                    obj.Length += dirLenOffset;
                else
                    obj.Width += dirLenOffset;
                obj.Aligment = oldAligment;
            };
            info.AppendGrip(grip);
        }

        /// <summary>
        /// Adds no grip when the grip's alignment equals the current one. Otherwise it adds a grip
        /// that moves the whole object by the drag offset.
        /// </summary>
        private bool GetDisplacementGrip(GripPointsInfo info, Point3d position, RfAlignmentMode gripAligment)
        {
            if (m_aligment == gripAligment)
                return false; 

            var grip = new McSmartGrip<RfGridInstance>(position)
            {
                MoveGrip = (obj, _, offset) =>
                {
                    // The offset is used directly as a world displacement, without going through
                    // an inverse transform as the size grip does.
                    obj.OnTransform(Matrix3d.Displacement(offset));
                },
            };
            info.AppendGrip(grip);

            return false;
        }

        /// <summary>
        /// Maps eight alignment modes to the points RfUtil gives for them. GetClosestAligmentMode
        /// can only return one of the modes listed here.
        /// </summary>
        private static Dictionary<RfAlignmentMode, Point3d> GetAligmentPointsMap()
        {
            var rc = new Dictionary<RfAlignmentMode, Point3d>();

            RfAlignmentMode[] modes =
            {
                RfAlignmentMode.LeftBottom,
                RfAlignmentMode.LeftTop,
                RfAlignmentMode.RightBottom,
                RfAlignmentMode.RightTop,
                RfAlignmentMode.LeftMiddle,
                RfAlignmentMode.RightMiddle,
                RfAlignmentMode.TopMiddle,
                RfAlignmentMode.BottomMiddle
            };
            
            foreach (var mode in modes)
                rc[mode] = RfUtil.GetAligmentPoint(mode);
            
            return rc;
        }
        /// <summary>
        /// Built once when the type is initialized and shared by all instances.
        /// </summary>
        private readonly static Dictionary<RfAlignmentMode, Point3d> s__aligmPointsMap = GetAligmentPointsMap();

        /// <summary>
        /// Picks the entry whose point has the smallest squared distance to point. Squaring keeps
        /// the same ordering as true distance and avoids a square root.
        /// </summary>
        private static RfAlignmentMode GetClosestAligmentMode(Point3d point)
            => s__aligmPointsMap.GetMin(kvp => (kvp.Value - point).LengthSqrd).Key;
        
        /// <summary>
        /// Returns the instance transform followed by a uniform scaling of 1/DScale about the
        /// transform's origin. For example, with DScale 100, a transformed point 500 units from the
        /// origin ends up 5 units away. Only the origin is read from GetCoordinateSystem; the axes
        /// are discarded. The method always returns true.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = m_tfm;
            Point3d cp = Point3d.Origin;
            Vector3d cv = Vector3d.XAxis, cn = Vector3d.YAxis, ct = Vector3d.ZAxis;
            m_tfm.GetCoordinateSystem(ref cp, ref cv, ref cn, ref ct);
            var scale = Matrix3d.Scaling(1.0 / DbEntity.DScale, cp);
            tfm = tfm.PreMultiplyBy(scale);
            return true;
        }
        /// <summary>
        /// Replaces only the origin of m_tfm and keeps its three axis vectors. If TryModify fails,
        /// it returns false and leaves the transform unchanged.
        /// </summary>
        private bool SetTfmOrigin(Point3d pt)
        {
            if (!TryModify())
                return false;
            Point3d cp = Point3d.Origin;
            Vector3d cv = Vector3d.XAxis, cn = Vector3d.YAxis, ct = Vector3d.ZAxis;
            m_tfm.GetCoordinateSystem(ref cp, ref cv, ref cn, ref ct);
            m_tfm = Matrix3d.SetCoordinateSystem(pt, cv, cn, ct);
            return true;
        }

        /// <summary>
        /// exclusive is true, so only the returned entries are shown. The fixed grid entries come
        /// first, followed by each distribution's own properties. Names such as "Name" or "Info"
        /// are reachable only by calling GetProperty directly.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;

            var ret = new List<McDynamicProperty>
            {
                GetProperty("Projection"),
                GetProperty("PresentationProp"),
                GetProperty("BarViewsProp"),
                GetProperty("ShowDimsProp"),
                GetProperty("ShowCutBordersProp"),
                GetProperty("FormationProp"),
                GetProperty("gridStandard"),
                GetProperty("gridTypeStr"),
                GetProperty("gridSizeX"),
                GetProperty("gridSizeY"),
                GetProperty("rfMass"),
                GetProperty("CutMode"),
                GetProperty("rfCalcMode"),
                GetProperty("rfMarkType"),
                GetProperty("rfDenomin"),
                GetProperty("prtpos"),
                GetProperty("CutMode"),
                GetProperty("rfUseInSpec"),
                GetProperty("useCutInSpec"),
                GetProperty("rfObjType"),
                GetProperty("gridTypeInt")
            };
            ret.AddRange(m_horizontalDistrib.GetProperties());
            ret.AddRange(m_verticalDistrib.GetProperties());
            return ret;
        }

        public McDynamicProperty GetProperty(string name)
        {
            // Controls several flags below: the calculation mode is read-only unless the grid is
            // custom, useCutInSpec is shown only for custom grids, and gridTypeStr is hidden for
            // them.
            var isGridTypeCustom = GridType == RfGridType.Custom;
            
            
            switch (name)
            {
                case "Projection":
                    return new RfExclusiveLocalizedCollectionProperty<RfProjectionView>("Projection", McKM.Resources.Strings.Projection, McKM.Resources.Strings.Rf_Grid, GetActualProjectionViews(), () => Projection, SetProjectionView)
                        .SetExtendedAtributes(ExAttributesProperties.ShowCurveWindow);
                
                case "rfCalcMode":
                    return new RfExclusiveLocalizedCollectionProperty<RfCalculationMode>("rfCalcMode", McKM.Resources.Strings.Consider, McKM.Resources.Strings.Rf_CalculationParameters, RfPropertiesUtils.GetLocalizedCalculationModes(), GetCalculationMode, SetCalculationMode)
                        .SetReadOnly(!isGridTypeCustom);
                
                case "rfMarkType":
                    return new RfExclusiveLocalizedCollectionProperty<RfGridMarkType>("rfMarkType", McKM.Resources.Strings.Rf_TypeOfDesignation, McKM.Resources.Strings.Requisites, GetLocalizedMarkTypes(PresentationMode), () => MarkType, SetMarkType);

                case "BarViewsProp":
                    return new RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType>("BarViewsProp", McKM.Resources.Strings.View, McKM.Resources.Strings.Rf_Grid, GetActualBarViewTypes(), () => BarViewType, SetBarViewType)
                        .AddExtendedAttribute(ExAttributesProperties.ShowCurveWindow);
                
                case "ShowDimsProp":
                    return new RfBoolProperty("ShowDimsProp", McKM.Resources.Strings.Dimensions, McKM.Resources.Strings.Rf_Grid, () => ShowDimensions, SetShowDimensions);
                
                case "gridStandard":
                    // The custom-grid label is offered first, followed by the known standards. The
                    // getter shows that label whenever Standard is null or empty.
                    var categories = new List<string> { McKM.Resources.Strings.CustomGrid };
                    categories.AddRange(RfGridGost.Gosts);
                    return new RfExclusiveCollectionProperty<string>("gridStandard", McKM.Resources.Strings.GridStandard, McKM.Resources.Strings.Rf_Grid, categories, () => string.IsNullOrEmpty(Standard)? McKM.Resources.Strings.CustomGrid : Standard, SetStandard)
                        .AddExtendedAttribute(ExAttributesProperties.ShowCurveWindow);
                
                case "useCutInSpec":
                    return new RfBoolProperty("useCutInSpec", McKM.Resources.Strings.UseCutInSpec, McKM.Resources.Strings.Requisites, () => UseCutInSpec, SetUseCutInSpecification)
                        .SetBrowsable(isGridTypeCustom);
                
                case "gridTypeStr":
                    return new RfExclusiveLocalizedCollectionProperty<RfGridType>("gridTypeStr", McKM.Resources.Strings.GridType, McKM.Resources.Strings.Rf_Grid, RfPropertiesUtils.GetLocalizedGridTypes(),() => GridType, SetGridType)
                        .AddExtendedAttribute(ExAttributesProperties.ShowCurveWindow)
                        .SetBrowsable(!isGridTypeCustom);
                
                // Hidden integer view of GridType. The int-to-enum cast does not check that the
                // value is a defined member.
                case "gridTypeInt":
                    return new RfIntProperty(name, "grid type", McKM.Resources.Strings.Requisites, 
                        () => (int)GridType, value => SetGridType((RfGridType)value)).SetBrowsable(false);
                case "gridSizeX":
                    // Any palette edit of the length sets the static s_bLengthInitByUser flag,
                    // whatever SetLength returns. The flag is shared by all instances and
                    // persisted by WriteToRegister.
                    return new RfDoubleProperty("gridSizeX", McKM.Resources.Strings.Length, McKM.Resources.Strings.Rf_Grid, () => Length, value =>
                    {
                        var rc = SetLength(value);
                        s_bLengthInitByUser = true;
                        return rc;
                    }).AddExtendedAttribute(ExAttributesProperties.ShowCurveWindow);

                case "gridSizeY":
                    // Same as the length case, but for width and s_bWidthInitByUser.
                    return new RfDoubleProperty("gridSizeY", McKM.Resources.Strings.Width, McKM.Resources.Strings.Rf_Grid, () => Width, value =>
                    {
                        var rc = SetWidth(value);
                        s_bWidthInitByUser = true;
                        return rc;
                    }).AddExtendedAttribute(ExAttributesProperties.ShowCurveWindow);

                case "rfDenomin":
                    return new RfStringProperty("rfDenomin", McKM.Resources.Strings.Denomination, McKM.Resources.Strings.Requisites, GetGostName);
                
                case "CutMode":
                    // Wraps the entity's own "CutAcElements" object property and is shown only in
                    // in-place mode.
                    var cutMode = new RfMcPropertyRef("CutMode", McKM.Resources.Strings.View, DbEntity.ObjectProperties.GetProperty("CutAcElements"));
                    cutMode.SetBrowsable(InPlaceMode);
                    return cutMode;
                case "PresentationProp":
                    return (new RfExclusiveLocalizedCollectionProperty<RfPresentationMode>("PresentationProp", McKM.Resources.Strings.Rf_Presentation, McKM.Resources.Strings.Rf_Grid, GetActiualPresentationModes(), () => PresentationMode, SetPresentationMode))
                        .AddExtendedAttribute(ExAttributesProperties.ShowCurveWindow);
                case "ShowCutBordersProp":
                    // The border toggle is shown only for cut grids.
                    return (new RfBoolProperty("ShowCutBordersProp", McKM.Resources.Strings.ReinforcementBorder, McKM.Resources.Strings.Rf_Grid, () => ShowCutBorders, SetShowCutBorders)).SetBrowsable(IsCutGrid);
                
                case "FormationProp":
                    return new RfExclusiveLocalizedCollectionProperty<RfAlignmentMode>("FormationProp", McKM.Resources.Strings.Formation, McKM.Resources.Strings.Rf_Grid, RfPropertiesUtils.GetLocalizedFormationModes(), () => Aligment, SetAligment);

                case "rfMass":
                    // Read-only, because only a getter is supplied.
                    return new RfDoubleProperty("rfMass", McKM.Resources.Strings.UnitWeightKg, McKM.Resources.Strings.Rf_Grid, GetMass);
            }

            // RfMetaObj may be null, so each case below checks it before use.
            var meta = RfMetaObj;
            switch (name)
            {
                // Both names yield a property named "Name". Its value is empty when there is no
                // metadata object.
                case "Name":
                case "Info":
                    return new RfStringProperty("Name", McKM.Resources.Strings.StrName, "", () => meta != null ? meta.GetInfoName() : string.Empty);
                case "prtpos":
                    // The mark list holds the metadata's group positions with a NewMark entry
                    // appended last. Without metadata, NewMark is the only choice.
                    List<string> values = null;
                    if (meta != null)
                        values = meta.GetGroupSubTypePositions();
                    else
                        values = new List<string>();
                    values.Add(McKM.Resources.Strings.NewMark);
                    
                    return new RfExclusiveCollectionProperty<string>("prtpos", McKM.Resources.Strings.Mark, McKM.Resources.Strings.Requisites, values, GetPartPosition, SetPartPosition)
                        .SetExtendedAtributes(ExAttributesProperties.ShowCurveWindow);

                case "rfUseInSpec":
                    var prop = new RfBoolProperty("rfUseInSpec", McKM.Resources.Strings.Rf_IncludeInSpecification, McKM.Resources.Strings.Requisites, 
                        GetUseInSpecification, SetUseInSpecification);
                    // Without metadata, the property keeps its default browsability.
                    if (meta != null)
                        prop.SetBrowsable(!meta.HasCustomCount);
                    return prop;
                
                case "rfObjType":
                    // Created with a null value list, which is filled only when metadata exists.
                    var objTypeProp = new RfExclusiveCollectionProperty<string>("rfObjType", McKM.Resources.Strings.ProjectType, McKM.Resources.Strings.Requisites, null, GetObjType, SetObjType);
                    objTypeProp.AddExtendedAttribute(ExAttributesProperties.ShowCurveWindow);
                    if (meta != null)
                        objTypeProp.SetValuesList(meta.GetAllSpecificationTypes());
                    return objTypeProp;
            }

            // A trailing digit selects the distribution and is stripped from the name. For
            // example, "step1" becomes prefix "step" and goes to the horizontal (longitudinal)
            // distribution; "step0" goes to the vertical (transverse) one. Other digits, names
            // without a digit, and empty names all return null.
            string propNamePrefix = name;
            int distribDir = -1;
            if (propNamePrefix.Length > 0)
            {
                char lastChar = propNamePrefix[propNamePrefix.Length - 1];
                // TryParse sets its output to 0 on failure, so the reset to -1 keeps names without
                // a trailing digit from being routed to case 0.
                if (int.TryParse(lastChar.ToString(), out distribDir))
                    propNamePrefix = propNamePrefix.Remove(propNamePrefix.Length - 1);
                else
                    distribDir = -1;
            }
            switch (distribDir)
            {
                case 0:
                    return m_verticalDistrib.GetProperty(propNamePrefix, McKM.Resources.Strings.TransverseDistrib, 0);
                case 1:
                    return m_horizontalDistrib.GetProperty(propNamePrefix, McKM.Resources.Strings.LongitudinalDistrib, 1);
            }
            return null;
        }

        /// <summary>
        /// None, NoteMark and NoteDenomination are always offered. The five position-based flag
        /// combinations are added only for FiniteBars. The sorted dictionary orders entries by the
        /// enum's underlying value.
        /// </summary>
        public static SortedDictionary<RfGridMarkType, string> GetLocalizedMarkTypes(RfPresentationMode presMode)
        {
            var ret = new SortedDictionary<RfGridMarkType, string>();
            ret.Add(RfGridMarkType.None, McKM.Resources.Strings.None);
            ret.Add(RfGridMarkType.NoteMark, McKM.Resources.Strings.Mark);
            ret.Add(RfGridMarkType.NoteDenomination, McKM.Resources.Strings.Denomination);

            if (presMode == RfPresentationMode.FiniteBars)
            {
                ret.Add(RfGridMarkType.Position, McKM.Resources.Strings.Position);
                ret.Add(RfGridMarkType.Position | RfGridMarkType.Count, string.Format("{0} ({1})", McKM.Resources.Strings.Position, McKM.Resources.Strings.Amount));
                ret.Add(RfGridMarkType.Position | RfGridMarkType.SecondLineStep, string.Format("{0} / {1}", McKM.Resources.Strings.Position, McKM.Resources.Strings.Step));
                ret.Add(RfGridMarkType.Position | RfGridMarkType.Count | RfGridMarkType.SecondLineStep, string.Format("{0} ({1}) / {2}", McKM.Resources.Strings.Position, McKM.Resources.Strings.Amount, McKM.Resources.Strings.Step));
                ret.Add(RfGridMarkType.Position | RfGridMarkType.SecondLineDiameterClass, string.Format("{0} / {1}", McKM.Resources.Strings.Position, McKM.Resources.Strings.Rf_DiameterClass));
            }
            return ret;
        }

        /// <summary>
        /// The view list from RfPropertiesUtils minus Sketch and Hatch. Removing a key that is
        /// absent is a no-op.
        /// </summary>
        private static SortedDictionary<RfBarInstance.ViewType, string> GetActualBarViewTypes()
        {
            var viewTypes = RfPropertiesUtils.GetLocalizedViewTypes();
            viewTypes.Remove(RfBarInstance.ViewType.Sketch);
            viewTypes.Remove(RfBarInstance.ViewType.Hatch);
            return viewTypes;
        }

        /// <summary>
        /// All presentation modes except SourceObject.
        /// </summary>
        private static SortedDictionary<RfPresentationMode, string> GetActiualPresentationModes()
        {
            var modes = RfPropertiesUtils.GetLocalizedPresentationModes();
            modes.Remove(RfPresentationMode.SourceObject);
            return modes;
        }

        /// <summary>
        /// All projection views except Back and Section.
        /// </summary>
        private static SortedDictionary<RfProjectionView, string> GetActualProjectionViews()
        {
            var views = RfPropertiesUtils.GetLocalizedProjectionViews();
            views.Remove(RfProjectionView.Back);
            views.Remove(RfProjectionView.Section);
            return views;
        }

        /// <summary>
        /// Does nothing in in-place mode, during graphics-only updates, or during the initial edit.
        /// Otherwise both distributions rebuild their mark notes, the instance is opened for
        /// modification, and the VisibleNotes state flag is cleared.
        /// </summary>
        public void RebuildMarkNotes()
        {
            if (m__bInPlaceMode)
                return;
            if (DbEntity.IsGraphicsOnlyUpdate)
                return;
            if (m__bInInitialEdit)
                return;

            m_horizontalDistrib.RebuildMarkNote();
            m_verticalDistrib.RebuildMarkNote();
            TryModify();
            m_StateFlags &= ~RfStateFlags.VisibleNotes;
        }
        /// <summary>
        /// Enums are stored as ints. The horizontal distribution writes with index 0 and the
        /// vertical one with index 1, matching ReadFromRegister. The cut-mode value goes under
        /// "OverlayOptionsA".
        /// </summary>
        public void WriteToRegister(RegStorage rs)
        {
            if (rs == null)
                return;
            try
            {
                rs["m_sStandard"] = m_sStandard;
                rs["m_gridType"] = (int)m_gridType;
                rs["UseInSpec"] = GetUseInSpecification();
                rs["m_presentationMode"] = (int)m_presentationMode;
                rs["m_barView"] = (int)m_barView;
                rs["m_markType"] = (int)m_markType;
                rs["m_aligment"] = (int)m_aligment;
                rs["m_bShowDims"] = m_bShowDimensions;
                rs["m_rHrzDistOffs"] = m_rHorizontalDistrGostOffset;
                m_horizontalDistrib.WriteToRegister(rs, 0);
                m_verticalDistrib.WriteToRegister(rs, 1);

                var cutMode = GetProperty("CutMode");
                if (cutMode != null)
                    rs["OverlayOptionsA"] = cutMode.GetValue();
            }
            catch (System.Exception ex)
            {
                KmUtil.DbgErrMsg(ex.ToString());
            }
            // A separate try block, so the static user-initialised flags are still written if the
            // first block throws partway.
            try
            {
                rs["LngInitUser"] = s_bLengthInitByUser;
                rs["WdhInitUser"] = s_bWidthInitByUser;
            }
            catch (System.Exception ex)
            {
                KmUtil.DbgErrMsg(ex.ToString());
            }
        }

        /// <summary>
        /// Each key falls back to a default when it is absent: a default standard, a light grid,
        /// inclusion in the specification, FiniteBarsWithSource, AxisContour bars, no mark, zero
        /// offset, LeftBottom alignment and no dimensions. An exception stops only the rest of its
        /// own try block. Alignment is applied after both distributions are loaded, with false
        /// passed as its second argument.
        /// </summary>
        public void ReadFromRegister(RegStorage rs)
        {
            if (rs == null)
                return;
            string defaultGost = "ГОСТ 23279-2012";
            RfGridType defaultGType = RfGridType.Light;
            try
            {
                Standard = rs.GetStringOrDefault("m_sStandard", defaultGost);
                GridType = (RfGridType)rs.GetIntOrDefault("m_gridType", (int)defaultGType);
                SetUseInSpecification(rs.GetBoolOrDefault("UseInSpec", true));
                PresentationMode = (RfPresentationMode)rs.GetIntOrDefault("m_presentationMode", (int)RfPresentationMode.FiniteBarsWithSource);
                BarViewType = (RfBarInstance.ViewType)rs.GetIntOrDefault("m_barView", (int)RfBarInstance.ViewType.AxisContour);
                MarkType = (RfGridMarkType)rs.GetIntOrDefault("m_markType", (int)RfGridMarkType.None);
                m_rHorizontalDistrGostOffset = rs.GetDoubleOrDefault("m_rHrzDistOffs", 0);
                m_horizontalDistrib.ReadFromRegister(rs, 0);
                m_verticalDistrib.ReadFromRegister(rs, 1);
                var alignment = (RfAlignmentMode)rs.GetIntOrDefault("m_aligment", (int)RfAlignmentMode.LeftBottom);
                SetAligment(alignment, false);
                SetShowDimensions(rs.GetBoolOrDefault("m_bShowDims", false));
            }
            catch (System.Exception ex)
            {
                KmUtil.DbgErrMsg(ex.ToString());
            }
            try
            {
                s_bLengthInitByUser = rs.GetBoolOrDefault("LngInitUser", false);
                s_bWidthInitByUser = rs.GetBoolOrDefault("WdhInitUser", false);
            }
            catch (System.Exception ex)
            {
                KmUtil.DbgErrMsg(ex.ToString());
            }

            {
                // Read last and on its own, with a default of 1 when the key is absent. A failure
                // here is reported through McContext instead of KmUtil.
                var cutModProp = GetProperty("CutMode");
                try
                {
                    var val = RfExtensions.GetValueOrDefault(rs, "OverlayOptionsA", 1);
                    cutModProp.SetValue(val);
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                }
            }
        }

        public partial class InnerDistribution : IMcSerializable, IMcStreamSerializable
        {
            /// <summary>
            /// The owning grid and the direction this distribution represents. Both are fixed at
            /// construction.
            /// </summary>
            public readonly RfGridInstance m__grid;
            public readonly RfGridDistribDirection m__dirEnum;

            double m_rMassPerUnit;
            double m_rStartOffset;
            double m_rEndOffset;
            double m_rAdditionalStep;
            double m_rVerticalDisplacement;

            /// <summary>
            /// Returns a new List copied from m_listDimensionsIds, so changing the result leaves
            /// the stored list untouched.
            /// </summary>
            public List<McObjectId> DimensionsIds { get => new(m_listDimensionsIds); }

            public Vector3d Direction
            {
                get => m__vDirection;
            }

        }

        /// <summary>
        /// The metadata object is registered as erased before the command-mode check, so this
        /// happens on every erase call. On a normal erase, the host view is redrawn, this object's
        /// ID is removed from the host view's object list, and then both distributions run their
        /// own erase handling.
        /// </summary>
        public override void OnErase()
        {
            KmMain.RegErasedRfMetaObject(RfMetaObj);
            if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.Erase) != 0)
                return; //это _undo erace. ничего делать не нужно
            KmViewInstance hvi = HostViewInst;
            if (null != hvi)
            {
                hvi.Redraw(false);
                KmView hv = hvi.KmV;
                if (hv != null)
                    hv.RemoveKmObjectById(base.ID, hvi);
            }
            m_horizontalDistrib.OnErase();
            m_verticalDistrib.OnErase();
        }
        /// <summary>
        /// Aborts when an external editor is active or the reinforcement licence check fails.
        /// Everything else runs inside one undo point, which is rolled back unless the edit
        /// succeeds.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, EditFlags lFlag)
        {
            if (McNativeGate.IsExternalEditorActive())
                return hresult.e_Abort; 
            if (!KmMain.IsRfLicensed(true))
                return hresult.e_Abort;

            using (var undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                bool bReturn = false;

                var viewModel =
                    new RfGrid_EditDialogViewModel(this, m__bInInitialEdit);
                var editDlg =
                    new RfGrid_EditDialog(McContext.MainWindow().Handle,
                        viewModel);
                // A jig is created only if none exists. It is always disposed and cleared once the
                // loop ends.
                if (m_jig == null)
                    m_jig = new InputJig();

                editDlg.Closed += EditDialog_Closed;
                InputJig.PropertyInpector.SetSource(this);
                InputJig.PropertyInpector.UpdateProperties();
                // These flags are reset before Show. m_IsEditDialogClosed later decides whether
                // the dialog still has to be closed from here.
                m_IsEditDialogClosed = false;
                m_IsEditDlgClosedByEscape = false;
                m_IsCycleInsertion = false;
                m_IsMultipleInsertion = false;
                editDlg.Show();

                InputResult inRes;

                // Keeps asking the jig for points until it reports Cancel or Normal. Other result
                // codes repeat the request.
                do
                {
                    inRes = m_jig.GetPoint();
                }
                while (inRes.Result != (InputResult.ResultCode.Cancel)
                    && inRes.Result != (InputResult.ResultCode.Cancel)
                    && inRes.Result != (InputResult.ResultCode.Normal));

                // An edit counts as escaped only when the dialog was not closed by Enter and the
                // jig result was not Normal. A Cancel from the jig after closing the dialog with
                // Enter therefore does not count as escape.
                m_IsEditDlgClosedByEscape = !editDlg.IsClosedOnEnter
                    && (inRes.Result != (InputResult.ResultCode.Normal)); //завершение по OK, Apply, Enter.

                if (!m_IsEditDialogClosed)
                    editDlg.Close();

                // The handler is removed before the jig is disposed, so a later Closed event does
                // not reach this instance.
                editDlg.Closed -= EditDialog_Closed;

                m_jig.Dispose();
                m_jig = null;

                // Success needs valid view-model data and no escape. On success the content
                // history is updated and the entity colour is taken from a parameter, with
                // ByObject as the fallback.
                bReturn = (viewModel.DataIsValid && !m_IsEditDlgClosedByEscape);

                if (bReturn)
                {
                    viewModel.UpdateContentHistory();
                    if (bReturn)
                        DbEntity.Color = RfUtil.GetPMColorParamOrDefault(30015, Constants.Colors.ByObject);
                }

                // The loop and multiple-insertion choices are copied whether or not the edit
                // succeeded.
                m_IsCycleInsertion = viewModel.IsLoopInsert;
                m_IsMultipleInsertion = viewModel.MultipleInsert;

                if (!bReturn)
                    undoPoint.Undo();

                return bReturn ? hresult.s_Ok : hresult.s_False;
            }
        }
        /// <summary>
        /// Guard order matters. A null or non-grid source fails; the object itself succeeds before
        /// the project and modify checks run. After that, the project must be valid, modification
        /// must be allowed, the Text flag must be set, and the source must have metadata. Settings
        /// are then copied one by one, and the result comes from binding the source's metadata
        /// object to this entity's project node.
        /// </summary>
        public override bool OnMatchProperties(McEntity EntFrom, MatchPropEnum matchPropFlags)
        {
            if (EntFrom == null)
                return false;
            RfGridInstance other = EntFrom as RfGridInstance;
            if (other == null)
                return false;
            if (other == this)
                return true;
            if (!IsProjectOk)
                return false;
            if (!TryModify())
                return false;
            if (0 == (matchPropFlags & MatchPropEnum.Text))
                return false;
            var meta = other.RfMetaObj;
            if (meta == null)
                return false;
            
            // The offset is copied straight into the field, without a setter, before the standard
            // and grid type are applied.
            m_rHorizontalDistrGostOffset = other.m_rHorizontalDistrGostOffset;
            SetStandard(other.Standard);
            SetGridType(other.GridType);
            HorizontalDistribution.Set(other.HorizontalDistribution);
            VerticalDistribution.Set(other.VerticalDistribution);
            SetProjectionView(other.Projection);
            SetPresentationMode(other.PresentationMode);
            SetBarViewType(other.BarViewType);
            SetShowDimensions(other.ShowDimensions);
            SetShowCutBorders(other.ShowCutBorders);
            SetAligment(other.Aligment, false);
            SetMarkType(other.MarkType);
            SetUseInSpecification(other.GetUseInSpecification());
            if (!meta.BindObject(DbEntity.ProjectNode, false))
                return false;
            return true;
        }
    }
}
