/*
 * Builds the 3D solid body of a profile instance, loads its default properties from registry
 * storage, and defines a cut fragment the user places along the profile axis. BuildSolidBody
 * splits the instance section into parts and extrudes each part in a scratch body. It lengthens
 * each part by the cutting service's extensions, then rotates and shifts it and appends it to the
 * target body, which the cutting service finally cuts. ObjInsCutterFragment stores a span as a
 * distance and a length along the axis, set in two interactive picks. It serializes that span and
 * cuts 2D geometry with a closed contour shaped like two S-shaped break lines.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Pelvira.Services;
using Pelvira.Mc3D;
using System.Linq;
using Pelvira.Graphics;
using Pelvira.Symbols;
using System.Drawing;
using Renlelia.Settings;
using McKM.UI;
using Pelvira.Objects;

namespace McKM
{
    public partial class KmObjectInstance : McOverlappedBase,
        I3dQueryable,
        IMcDynamicProperties,
        IKmCompoundParametricObject,
        IKmGenericObjInst,
        IKmObjectWithSolidBody,
        IMcParameterRedefinitions
    {
        #region private	fields
        /// <summary>
        /// Point whose X coordinate is 1E50, far outside any practical drawing extent.
        /// </summary>
        private static Point3d s__unkPtVal = new Point3d(1E50, 0, 0);
        /// <summary>
        /// 2.236 is the square root of 5 rounded to three decimals.
        /// </summary>
        private static double _SQRT_5 = 2.236;									
        /// <summary>
        /// Stays null until assigned elsewhere, so readers must allow for a null set.
        /// </summary>
        internal static HashSet<string> _BentProfileNames = null;
        #endregion

        #region intefaces implementations
        ///////////////////////     from I3dQueryable
        public bool HasConditionalView { get { return m_presentType == KmObject.KmPresentType.kSchematic; } }
        /// <summary>
        /// Returns the body held by the 3D implementation without building it; a body that has not
        /// been built may be empty.
        /// </summary>
        public SolidBody GetSolidBody()
        {
            return GetSolidBody(bAlsoBuildIt: false);
        }
        /// <summary>
        /// Fills sb with the extruded body of this instance and returns false when there is no
        /// target, no standard item, no standard part or no section, or when nothing was produced.
        /// </summary>
        public bool BuildSolidBody(SolidBody sb)
        {
            if (sb == null) return false;
            if (m_stdItem == null) return false;
            // Scratch body that is cleared and refilled for each section part and then appended to
            // sb; it carries this object's ID and the target's history setting.
            SolidBody	sbDest = new SolidBody(sb.HasHistory);
            sbDest.SetID(ID);
            // Both extensions stay zero without a cutting service, so the extrusion length is then
            // just rLength.
            double rTurnExtend	= 0.0;
            double rClipExtend	= 0.0;
            if (m_3dCuttingService != null)
                CuttingService.GetExtendings(out rTurnExtend, out rClipExtend);
            // Example: length 1000, turn extension 20 and clip extension 30 give a 1050 extrusion;
            // shifting the section by -20 along Z makes the body start 20 before the origin.
            double rLengthExtend = rTurnExtend + rClipExtend;
            Matrix3d tfmMoveToZero = Matrix3d.MakeTranslation(0, 0, -rTurnExtend);
            int nFeatureIdx = 0;
            sb.Clear();
            // The loop ends once k reaches the count of this list, and k grows by the number of
            // section parts handled in one pass.
            List<int> aIdxRangeForExtrudeAlongPath = new List<int> {  0 };
            for (int k	= 0; k < aIdxRangeForExtrudeAlongPath.Count; )
            {
                // Checked on every pass because both branches below rely on the standard item's
                // part data.
                if (m_stdItem.StdPart_RO == null) return false;
                var	sbInput				= sbDest;
                var tfm					= Matrix3d.Identity;
                var idxDivIntervals		= new List<int>();
                List<EntityGeometry> secGeom = null;
                double rLength;
                if (k == 0)
                {
                    // For the first pass the full instance section is produced, and
                    // MakeInstance2DGeometry fills idxDivIntervals with the item count of each
                    // separate part.
                    secGeom				= MakeInstance2DGeometry(m_presentType, McParametricObject.ViewType.View3d, m_sectionType, false,
                        out KmDrawInstData data, idxDivIntervals,
                        null);
                    rLength				= GetLengthOfThisInstance();
                }
                else
                {
                    // Other passes use the standard item's simple section as a single part that
                    // covers all of its items.
                    secGeom				= m_stdItem.Get2dSimpleSection(false);
                    idxDivIntervals.Add(secGeom.Count);
                    tfm						= tfm.PreMultiplyBy(m_stdItem.m_TfmToParent3D);	// обеспечить вылет профиля
                    rLength				= m_stdItem.m_ActualHeight;
                }
                if (secGeom == null) return false;
                // Advancing k by the number of parts handled ends the loop after the pass that
                // consumed them.
                if (idxDivIntervals.Count > 0)
                    k						+= idxDivIntervals.Count;
                else
                    k++;
                // Each entry of idxDivIntervals is used as an item count, and the running start
                // moves past it: counts 4 and 4 take items 0..3 and then 4..7.
                int	nIdxGeomBeg			= 0;
                foreach (int nIdxGeomEnd in idxDivIntervals)
                {
                    List<EntityGeometry> secGeomPart = secGeom.GetRange(nIdxGeomBeg, nIdxGeomEnd);
                    nIdxGeomBeg				+= nIdxGeomEnd;
                    // The Z shift is applied only when rTurnExtend passes the Util.FGT check
                    // against zero, so the body begins before the origin by that amount.
                    if (Util.FGT(rTurnExtend, 0))
                        foreach (EntityGeometry eg in secGeomPart)
                            eg.TransformBy(tfmMoveToZero);
                    // Each part gets its own feature index from the shared counter, so parts
                    // extruded in one call stay distinguishable.
                    sbInput.Clear();
                    sbInput.NextFeatureID = m_3dImpl.ModelID;
                    sbInput.NextFeatureIdx = nFeatureIdx++;
                    // The path is built in local coordinates with the extended length, and its
                    // first derivative at the origin gives the start direction.
                    Polyline3d pathForExtrude = GetPath4Extrude_lcs((rLength + rLengthExtend));
                    Vector3d vInitHoz = new Vector3d();
                    pathForExtrude.GetFirstDeriv(Point3d.Origin, ref vInitHoz);
                    Vector3d vInit = Vector3d.ZAxis;
                    // Rotates the section from the Z axis onto the path's start direction about
                    // their common normal, so the section faces along the path before extrusion.
                    Vector3d vn = vInit.CrossProduct(vInitHoz);
                    Matrix3d tfmAlignPathAlongPath = Matrix3d.Rotation(vInit.GetAngleTo(vInitHoz, vn), vn, Point3d.Origin);
                    foreach (EntityGeometry eg in secGeomPart)
                        eg.TransformBy(tfmAlignPathAlongPath);
                    // A path of one segment without splines on a profile not bent by X or Y is
                    // extruded straight along Z; any other path uses path extrusion.
                    if ((pathForExtrude.Segments.Count == 1) && !pathForExtrude.Segments.HasSplines() && !ProfileWithBendByXOrY)
                        sbInput.Extrude(secGeomPart, Vector3d.ZAxis, (rLength + rLengthExtend),
                            BoolOperType.kJoin);
                    else
                        sbInput.ExtrudeAlongPath(secGeomPart, pathForExtrude, BoolOperType.kJoin);
                    Matrix3d tfmFinal		= tfm;
                    Matrix3d tfmRotProfile	= Matrix3d.Rotation(m_rSchematicProfileTurnAngle, Vector3d.ZAxis, Point3d.Origin);	// Поворот профилей для принципиальных схем
                    tfmFinal				= tfmFinal.PreMultiplyBy(tfmRotProfile);
                    // With several parts, each part is pushed 0.0005 away from the origin in XY
                    // toward its bounds centre. For example, a part centred at (10, 0) moves by
                    // (0.0005, 0, 0); a part centred on the origin is not moved.
                    if (idxDivIntervals.Count > 1)
                    {
                        BoundBlock bb		= KmUtil.GetOrthoBounds(secGeomPart);
                        if (bb.IsValid)
                        {
                            Point3d	ptBBCenter	= bb.Center;
                            ptBBCenter.Z		= 0;
                            Vector3d vDisplace	= ptBBCenter - new Point3d(0, 0, 0); 
                            if (!vDisplace.IsZeroLength())
                            {
                                vDisplace		= vDisplace.GetNormal() * 0.0005;
                                tfmFinal		= tfmFinal.PostMultiplyBy(Matrix3d.Displacement(vDisplace));
                            }
                        }
                    }
                    // Moves the scratch body into place before it is appended, so each part keeps
                    // its own offset.
                    sbInput.TransformBy(tfmFinal);

                    sb.AppendModelFrom(sbInput);
                }
            }
            // Cutting happens once on the combined body, after every part has been appended.
            if (sb.IsEmpty) return false;
            if (m_3dCuttingService != null)
                CuttingService.CutSolidBody(sb);
            return true;
        }
        /// <summary>
        /// Fetches the cached body and builds it only when asked and the body is empty. Any
        /// exception from fetching or building yields null.
        /// </summary>
        public SolidBody GetSolidBody(bool bAlsoBuildIt)
        {
            try
            {
                SolidBody	sb			= m_3dImpl.GetSolidBody();
                if (bAlsoBuildIt && sb.IsEmpty)
                    BuildSolidBody(sb);
                return sb;
            }
            catch	{ }
            return null;
        }
        #endregion

        #region объект реализации множества интерфейсов
        /// <summary>
        /// Sets each registry-listed property from the storage chosen by IsColumn. When no standard
        /// item is set yet, it loads the parametric object named by the stored element ID, or by
        /// the built-in default, and sets it as this instance's item.
        /// </summary>
        public void ReadFromRegistry()
        {
            var rs = KmDialogsUtils.GetRegStorage(IsColumn ? "Column" : "Profile");
            if (rs == null)	return;
            // Перебор всех дин. свйоств и индикация их значений
            foreach (var sPropName in GetPropertyNamesFromRegistry())
                SetPropFromRegistry(rs, sPropName);
            if (m_stdItem == null)
            {
                var elementId		= "5953229839950921681";
                // A stored value that is not a valid Int64 makes Convert.ToInt64 throw.
                string sElementId	= rs.GetStringOrDefault("elementID", elementId);
                var parObj			= KmMain.ParametricCache.GetCopy(Convert.ToInt64(sElementId));
                if (parObj == null)	return;
                // The default "0:1" is used when the key is absent, so the empty case below is
                // reached only through a stored empty value.
                var sPrmCodes	 	= rs.GetStringOrDefault("PrmCodes", "0:1");
                if (!string.IsNullOrEmpty(sPrmCodes))
                {
                    // PrmCodes is written to the copy from the cache and updated before it is
                    // wrapped, so the reference sees the stored codes.
                    parObj.DbEntity.ObjectProperties["PrmCodes"] = sPrmCodes;
                    parObj.DbEntity.Update();
                    var parObjRef		= new McParametricObjectRef(parObj);
                    if (parObjRef == null)
                        return;
                    SetContainedStdItemRef(parObjRef);
                    // An undefined section type falls back to k1DoubleTee without the extra step
                    // the false flag turns off.
                    if (SectionType == KmObject.KmCompositeSectionType.kUndef)
                        SetSectionType(KmObject.KmCompositeSectionType.k1DoubleTee, false);
                    object value		= null;
                    // Copies the new item's designation and standard into the visible properties;
                    // the ref value is only a required out slot.
                    SetPropertyValue("prtnumber", m_stdItem.Designation, ref value);
                    SetPropertyValue("prtdsgn", m_stdItem.Standard, ref value);
                }
            }
        }
        /// <summary>
        /// Unknown property names are ignored. The stored string wins over the default, and an
        /// empty result leaves the property unchanged.
        /// </summary>
        public void SetPropFromRegistry(RegStorage rs, string strPropName)
        {
            var prp					= GetProperty(strPropName);
            if (prp == null)		return;
            GetDefaultPropertyValue(strPropName, out string sDefaultPrpValue);
            string sPrpValue		= rs.GetStringOrDefault(strPropName, sDefaultPrpValue);
            if (!string.IsNullOrEmpty(sPrpValue))
                prp.SetValue(sPrpValue);
        }
        #endregion
        /// <summary>
        /// Holds sizes, centres and offsets of one drawn section; m_dataOnePart can hold the same
        /// data for a single part.
        /// </summary>
        internal class KmDrawInstData						// Из KmObjectInstance.MakeInstance2DGeometry
        {
            internal double m_rSizeX;
            internal double m_rSizeY;
            internal bool m_bGetCenterMassOk;
            internal double m_rCenterMassOffsetX;
            internal double m_rCenterMassOffsetY;
            internal Vector3d m_vStdPartOriginOffset;
            internal Vector3d m_vCenterMassOffset;
            internal Vector3d m_vFinalAlignOffset;
            internal Point3d m_ptGeomCenter;
            internal Point3d m_ptMassCenter;
            internal KmDrawInstData m_dataOnePart;
            internal Dictionary<string, double> m_mapMainParams; // key is sParamName
            internal KmDrawInstData()
            {
                m_rSizeX			= 0;
                m_rSizeY			= 0;
                m_bGetCenterMassOk	= false;
                m_rCenterMassOffsetX= 0;
                m_rCenterMassOffsetY= 0;
                // The vector offsets start as Vector3d.Identity, and the centres start at the
                // origin.
                m_vStdPartOriginOffset = Vector3d.Identity;
                m_vCenterMassOffset	= Vector3d.Identity;
                m_vFinalAlignOffset	= Vector3d.Identity;
                m_ptGeomCenter		= Point3d.Origin;
                m_ptMassCenter		= Point3d.Origin;
                m_dataOnePart		= null;
                m_mapMainParams		= new Dictionary<string, double>();
            }
        }
        /// <summary>
        /// Grip that also carries the current point and the ID of the cutting it belongs to;
        /// construction is passed straight to McSmartGrip.
        /// </summary>
        public class ProfileCuttingGrip : McSmartGrip<KmObjectInstance>
        {
            public Point3d mCurrPoint;
            public McObjectId mCuttingId;

            public ProfileCuttingGrip(Point3d pos, GripAppearance appearance, double rotation, string toolTip, MoveGripDelegate moveProc) : 
                base(pos, appearance, rotation, toolTip, moveProc)
            {
            }
        }
        /// <summary>
        /// A span along the profile axis, given as a start distance and a length; LengthFragment
        /// starts at 0.5.
        /// </summary>
        private class ObjInsCutterFragment : IMcStreamSerializable
        {
            public double DistToFragment;
            public double LengthFragment = 0.5;

            public ObjInsCutterFragment() { }

            /// <summary>
            /// Команда вставки фрагмента обрезки в объекте для компоновки
            /// </summary>
            /// <param name="objIns"></param>
            public bool CreateCutFragment(KmObjectInstance objIns)
            {
                // Null input gives false. The object's ECS and cut geometry are read here, and
                // placement is checked against the object's existing 2D cut fragments.
                if (objIns == null)
                    return false;
                objIns.GetECS(out Matrix3d tfm);
                List<EntityGeometry> objGeom = objIns.GetCutGeom(null);
                return PlaceCutFragment(objGeom, tfm, objIns.m_2DCuttingFragments);
            }
            /// <summary>
            /// Returns true when this span overlaps any other span. For example, 100..150 against
            /// 140..200 overlaps, while an empty list always gives false.
            /// </summary>
            public bool IntersectWithOtherFragments(List<ObjInsCutterFragment> otherCutterFragments)
            {
                if (otherCutterFragments.Count < 1)
                    return false;
                Interval dragFragmentInterval = new Interval(DistToFragment, DistToFragment + LengthFragment);
                foreach (var fragment in otherCutterFragments)
                {
                    Interval fragmSegInterval = new Interval(fragment.DistToFragment, fragment.DistToFragment + fragment.LengthFragment);
                    if (!dragFragmentInterval.IsDisjoint(fragmSegInterval))
                        return true;
                }
                return false;
            }
            /// <summary>
            /// Runs two point picks with live previews and writes DistToFragment and LengthFragment
            /// while the mouse moves. Moves that would overlap another fragment are undone, and a
            /// pick that does not end normally hides the previews and returns false.
            /// </summary>
            private bool PlaceCutFragment(List<EntityGeometry> geoms, Matrix3d tfm, List<ObjInsCutterFragment> otherCutterFragments)
            {
                var TG = new McTransientGraphics();
                int iGraphics = 0;
                InputJig jig = new InputJig();
                BoundBlock bbCurrentGeomLcs = KmUtil.GetOrthoBounds(geoms);
                // The axis runs through the middle of the bounds' Direction2 side and spans
                // Direction1, all in local coordinates.
                Point3d centerStartPnt = bbCurrentGeomLcs.BasePoint + bbCurrentGeomLcs.Direction2 / 2;
                Point3d centerEndPnt = centerStartPnt + bbCurrentGeomLcs.Direction1;
                LineSeg3d axisLineSeg_lcs = new LineSeg3d(centerStartPnt, centerEndPnt);
                double dWidthObj = bbCurrentGeomLcs.BasePoint.DistanceTo(bbCurrentGeomLcs.BasePoint + bbCurrentGeomLcs.Direction2);
                Point3d firstPtOnAxis_lcs = Point3d.Origin;
                Point3d secondPtOnAxis_lcs = Point3d.Origin;
                // Both break shapes are built at the origin with half the object width as dWidth,
                // so each spans the full width, and they are moved under the cursor later.
                GetFragmentLftRghtSegment(firstPtOnAxis_lcs, secondPtOnAxis_lcs, dWidthObj / 2, 0,
                    out Polyline3d lftLine, out Polyline3d rghtLine);
                EntityGeometry firstLine_wcs = new EntityGeometry(lftLine);
                EntityGeometry secondLine_wcs = new EntityGeometry(rghtLine);
                firstLine_wcs.TransformBy(tfm);
                secondLine_wcs.TransformBy(tfm);
                firstLine_wcs.Color = Color.Magenta;
                secondLine_wcs.Color = Color.Magenta;
                // Copies are drawn so that each preview moves from the unshifted break line and
                // not from the previous preview.
                EntityGeometry firstLineCopyForDraw = new EntityGeometry(firstLine_wcs);
                EntityGeometry secondLineCopyForDraw = new EntityGeometry(secondLine_wcs);
                #region Установка первой точки
                jig.MouseMove = new EventHandler<InputEventArgs>(
                    delegate(object s, InputEventArgs a)
                    {
                        // The cursor is mapped back into local coordinates and projected onto the
                        // axis. The distance is then measured from the local origin.
                        firstPtOnAxis_lcs = axisLineSeg_lcs.ClosestPointTo(a.Point.TransformBy(tfm.Inverse()), KmUtil.Tol);
                        var storeDist = DistToFragment;
                        this.DistToFragment = firstPtOnAxis_lcs.DistanceTo(Point3d.Origin);
                        // A point landing exactly on an axis end is moved 1 unit inward, so the
                        // fragment does not start exactly at an end.
                        if (firstPtOnAxis_lcs.IsEqualTo(centerStartPnt))
                            DistToFragment += 1;
                        else if (firstPtOnAxis_lcs.IsEqualTo(centerEndPnt))
                            DistToFragment -= 1;
                        if (!IntersectWithOtherFragments(otherCutterFragments))
                        {
                            // The vector of the projected point is taken into world orientation by
                            // tfm and used as the shift for the preview.
                            var mvTfm = Matrix3d.Displacement(firstPtOnAxis_lcs.GetAsVector().TransformBy(tfm));
                            firstLineCopyForDraw = new EntityGeometry(firstLine_wcs);
                            firstLineCopyForDraw.TransformBy(mvTfm);
                            TG.Hide(iGraphics);
                            iGraphics = TG.Show(firstLineCopyForDraw);
                            return;
                        }
                        else
                            this.DistToFragment = storeDist;
                    }
                    );
                var input = jig.GetPoint(McKM.Resources.Strings.SpecifyFirstPoint);
                if (input.Result != InputResult.ResultCode.Normal
                    && input.Result != InputResult.ResultCode.Normal)
                {
                    TG.HideAll();
                    return false;
                }
                #endregion
                #region Установка второй точки
                jig.MouseMove = new EventHandler<InputEventArgs>(
                    delegate(object s, InputEventArgs a)
                    {
                        // LengthFragment is the distance between the two picks, and ends of the
                        // axis are moved inward by 1 as for the first point.
                        secondPtOnAxis_lcs = axisLineSeg_lcs.ClosestPointTo(a.Point.TransformBy(tfm.Inverse()), KmUtil.Tol);
                        var storeLeng = LengthFragment;
                        var storeDist = DistToFragment;
                        LengthFragment = firstPtOnAxis_lcs.DistanceTo(secondPtOnAxis_lcs);
                        if (secondPtOnAxis_lcs.IsEqualTo(centerStartPnt))
                            LengthFragment += 1;
                        else if (secondPtOnAxis_lcs.IsEqualTo(centerEndPnt))
                            LengthFragment -= 1;
                        double distBetwStPntAx_1PntCtljig = centerStartPnt.DistanceTo(firstPtOnAxis_lcs);
                        double distBetwStPntAx_2PntCtljig = centerStartPnt.DistanceTo(secondPtOnAxis_lcs);
                        // Only spans of at least 1 within KmUtil.dTol are accepted. The start is
                        // the pick nearer the axis start, so the second point may lie before the
                        // first. Example: first pick 300 and second pick 200 from the axis start
                        // give start 200 and length 100.
                        if (Util.FGE(firstPtOnAxis_lcs.DistanceTo(secondPtOnAxis_lcs), 1, KmUtil.dTol))
                        {
                            if (Util.FLE(distBetwStPntAx_2PntCtljig, distBetwStPntAx_1PntCtljig, KmUtil.dTol))
                                DistToFragment = distBetwStPntAx_2PntCtljig;
                            else
                                DistToFragment = distBetwStPntAx_1PntCtljig;
                            if (!IntersectWithOtherFragments(otherCutterFragments))
                            {
                                var mvTfm = Matrix3d.Displacement(secondPtOnAxis_lcs.GetAsVector().TransformBy(tfm));
                                secondLineCopyForDraw = new EntityGeometry(secondLine_wcs);
                                secondLineCopyForDraw.TransformBy(mvTfm);
                                List<EntityGeometry> geoms4Draw = new List<EntityGeometry> { firstLineCopyForDraw, secondLineCopyForDraw };
                                TG.Hide(iGraphics);
                                iGraphics = TG.Show(geoms4Draw);
                                return;
                            }
                            else
                            {
                                LengthFragment = storeLeng;
                                DistToFragment = storeDist;
                            }
                        }
                        else
                        {
                            LengthFragment = storeLeng;
                        }
                    }
                    );
                input = jig.GetPoint(McKM.Resources.Strings.SpecifySecondPoint);
                if (input.Result != InputResult.ResultCode.Normal
                    && input.Result != InputResult.ResultCode.Normal)
                {
                    TG.HideAll();
                    return false;
                }
                #endregion
                // Both picks succeeded, so the fragment keeps the last accepted distance and
                // length.
                TG.HideAll();
                return true;
            }

            /// <summary>
            /// Adds both break shapes at the given points in magenta to geoms.
            /// </summary>
            private void AddFragmentLine(List<EntityGeometry> geoms, Point3d sPt, Point3d ePt, double dWidth)
            {
                GetFragmentLftRghtSegment(sPt, ePt, dWidth, 0, out Polyline3d lftSegment, out Polyline3d rghtSgement);
                EntityGeometry egLftSegment = new EntityGeometry(lftSegment);
                egLftSegment.Color = Color.Magenta;
                EntityGeometry egRghtSegment = new EntityGeometry(rghtSgement);
                egRghtSegment.Color = Color.Magenta;
                geoms.Add(egLftSegment);
                geoms.Add(egRghtSegment);
            }
            /// <summary>
            /// Each point gets an S shape of two arcs across Y from point minus dWidth to point
            /// plus dWidth, bowing by 0.1*dWidth in X. Example: sPt (0,0) and dWidth 10 give an arc
            /// from (0,-10) through (-1,-5) to (0,0), then (0,0) through (1,5) to (0,10). A nonzero
            /// dRad lengthens the lower arc at its start and the upper arc at its end.
            /// </summary>
            private void GetFragmentLftRghtSegment(Point3d sPt, Point3d ePt, double dWidth, double dRad, out Polyline3d lftSegment, out Polyline3d rghtSegment)
            {
                lftSegment = null;
                rghtSegment = null;
                var pOffset = 0.1 * dWidth;
                var vpOffsetFromCetner = Vector3d.YAxis * dWidth;
                Point3d sPtShifted = sPt - vpOffsetFromCetner;
                Point3d ptSilhett1_start = sPtShifted + vpOffsetFromCetner / 2 - Vector3d.XAxis * pOffset;
                Point3d ptSilhett1_line = sPt + vpOffsetFromCetner / 2 + Vector3d.XAxis * pOffset;
                Point3d ptSilhett1_end = sPt + vpOffsetFromCetner;
                var item1Arc1 = new CircArc3d(sPtShifted, ptSilhett1_start, sPt);
                item1Arc1.StartAng -= dRad;
                var item1Arc2 = new CircArc3d(sPt, ptSilhett1_line, ptSilhett1_end);
                item1Arc2.EndAng += dRad;
                lftSegment = new Polyline3d();
                lftSegment.Segments.AddCurve(item1Arc1);
                lftSegment.Segments.AddCurve(item1Arc2);

                Point3d ePtShifted = ePt - vpOffsetFromCetner;
                Point3d ptSilhett2_start = ePtShifted + vpOffsetFromCetner / 2 - Vector3d.XAxis * pOffset;
                Point3d ptSilhett2_line = ePt + vpOffsetFromCetner / 2 + Vector3d.XAxis * pOffset;
                Point3d ptSilhett2_end = ePt + vpOffsetFromCetner;
                var item2Arc1 = new CircArc3d(ePtShifted, ptSilhett2_start, ePt);
                var item2Arc2 = new CircArc3d(ePt, ptSilhett2_line, ptSilhett2_end);
                item2Arc1.StartAng -= dRad;
                item2Arc2.EndAng += dRad;
                rghtSegment = new Polyline3d();
                rghtSegment.Segments.AddCurve(item2Arc1);
                rghtSegment.Segments.AddCurve(item2Arc2);
            }
            /// <summary>
            /// Keeps from cutGeoms only entities of line type 5, sets them to 51 and adds them to
            /// geoms; these entities are changed in place.
            /// </summary>
            private void AddInvisibleLine(List<EntityGeometry> geoms, ICollection<EntityGeometry> cutGeoms)
            {
                foreach (EntityGeometry eg in cutGeoms)
                {
                    if (eg.LineType == 5)
                    {
                        eg.LineType = 5 * 10 + 1;
                        geoms.Add(eg);
                    }
                }
            }
            /// <summary>
            /// Обрезка выполняется для осмысленной компоновки(иначе может быть незамкнутый контур, который
            /// приводит к ошибке анализа множества линий для корректной компоновки)
            /// </summary>
            /// <param name="geoms"></param>
            /// <returns></returns>
            internal List<EntityGeometry> Cut(List<EntityGeometry> geoms)
            {
                // Empty or null input returns an empty list, and a failed cut also returns an
                // empty list.
                List<EntityGeometry> resLines = new List<EntityGeometry>();
                if (geoms == null || geoms.Count < 1)
                    return resLines;
                McCutter mcCutter = new McCutter();
                BoundBlock bbCurrentGeomLcs = KmUtil.GetOrthoBounds(geoms);
                // Half of the width is used here, and the break shapes span twice dWidth, so they
                // cover the full width.
                double dWidthObj = bbCurrentGeomLcs.BasePoint.DistanceTo(bbCurrentGeomLcs.BasePoint + bbCurrentGeomLcs.Direction2 / 2);
                Point3d[] gripPoints = GetGripPointsFromGeoms(geoms);
                Point3d firstPtOnAxis_lcs = gripPoints[0];
                Point3d secondPtOnAxis_lcs = gripPoints[1];
                Polyline3d pline = GetCutterFragmentPoly(firstPtOnAxis_lcs, secondPtOnAxis_lcs, dWidthObj);
                hresult	hr = mcCutter.Cut(geoms, pline);
                if (hr != hresult.s_Ok)
                    return resLines;
                // The result is the geometry outside the cutter plus the inner geometry of line
                // type 5, recoded by AddInvisibleLine.
                resLines = new List<EntityGeometry>( mcCutter.GetOuterGeometry());
                AddInvisibleLine(resLines, mcCutter.GetInnerGeometry());
                // When the cut leaves nothing, the break lines are added to the caller's list and
                // that list is returned.
                if (resLines.Count < 1)
                {
                    AddFragmentLine(geoms, firstPtOnAxis_lcs, secondPtOnAxis_lcs, dWidthObj);
                    return geoms;
                }
                else
                {
                    AddFragmentLine(resLines, firstPtOnAxis_lcs, secondPtOnAxis_lcs, dWidthObj);
                    geoms = new List<EntityGeometry>(resLines);
                    return resLines;
                }
            }
            /// <summary>
            /// Builds the same cutter contour that Cut uses for this fragment's span over the given
            /// geometry.
            /// </summary>
            public Polyline3d GetCutterFragmentPoly(List<EntityGeometry> objGeom)
            {
                BoundBlock objGeomBB = KmUtil.GetOrthoBounds(objGeom);
                double dWidthObj = objGeomBB.BasePoint.DistanceTo(objGeomBB.BasePoint + objGeomBB.Direction2 / 2);
                Point3d[] gripPoints = GetGripPointsFromGeoms(objGeom);
                Point3d firstPtOnAxis_lcs = gripPoints[0];
                Point3d secondPtOnAxis_lcs = gripPoints[1];
                return GetCutterFragmentPoly(firstPtOnAxis_lcs, secondPtOnAxis_lcs, dWidthObj);
            }
            /// <summary>
            /// Joins the left break shape to the right one through the right shape's last point and
            /// closes the result. Both shapes are built the same way, so the left shape's last
            /// index is valid in the right one. dRad 0.05 lengthens the end arcs slightly.
            /// </summary>
            private Polyline3d GetCutterFragmentPoly(Point3d stPt, Point3d ePt, double dWidth)
            {
                Polyline3d resCurve = new Polyline3d();
                GetFragmentLftRghtSegment(stPt, ePt, dWidth, 0.05, out Polyline3d lftSegment, out Polyline3d rghtSegment);
                int plnLastPntIdx = lftSegment.Points.Count - 1;
                Point3d botPntOnSecondCrv = rghtSegment.Points[plnLastPntIdx];
                resCurve.AddGeometry(lftSegment);
                resCurve.Vertices.AddVertex(botPntOnSecondCrv);
                resCurve.AddGeometry(rghtSegment);
                resCurve.SetClosed(true);
                return resCurve;
            }
            /// <summary>
            /// Middle of the bounds' Direction2 side, the same axis start that PlaceCutFragment
            /// uses.
            /// </summary>
            internal static Point3d GetAxisStartPointFromGeoms(List<EntityGeometry> geoms)
            {
                BoundBlock bbCurrentGeomLcs = KmUtil.GetOrthoBounds(geoms);
                Point3d centerStartPnt = bbCurrentGeomLcs.BasePoint + bbCurrentGeomLcs.Direction2 / 2;
                return centerStartPnt;
            }
            /// <summary>
            /// Places the span along the local X axis from axisStartPnt; a null fragment leaves
            /// both points at the origin.
            /// </summary>
            internal static void GetStartEndPntCuttingFragment(Point3d axisStartPnt, ObjInsCutterFragment cutFragment,
                out Point3d startPnt, out Point3d endPnt)
            {
                startPnt = Point3d.Origin;
                endPnt = Point3d.Origin;
                if (cutFragment == null) return;
                startPnt = axisStartPnt + Vector3d.XAxis * cutFragment.DistToFragment;
                endPnt = startPnt + Vector3d.XAxis * cutFragment.LengthFragment;
            }
            /// <summary>
            /// Same span as GetGripPointsFromGeoms, but measured from the local origin instead of
            /// the geometry's axis start.
            /// </summary>
            public Point3d[] GetGripPoints_Lcs()
            {
                Point3d[] gripPoints = new Point3d[2];
                Point3d firstPtOnAxis_lcs = Point3d.Origin + Vector3d.XAxis * DistToFragment;
                Point3d secondPtOnAxis_lcs = firstPtOnAxis_lcs + Vector3d.XAxis * LengthFragment;
                gripPoints[0] = firstPtOnAxis_lcs;
                gripPoints[1] = secondPtOnAxis_lcs;
                return gripPoints;
            }
            public Point3d[] GetGripPointsFromGeoms(List<EntityGeometry> geoms)
            {
                Point3d startPnt, endPnt;
                GetStartEndPntCuttingFragment(GetAxisStartPointFromGeoms(geoms), this, out startPnt, out endPnt);
                return new Point3d[] { startPnt, endPnt };
            }
            /// <summary>
            /// Reads exactly what write stores. A block version other than 1 fails, and a missing
            /// value or block end gives e_AccessDenied.
            /// </summary>
            public hresult read(McStream stream)
            {
                if (!stream.GetVersion(out short nVersion, out short nSubVersion))
                    return hresult.e_Fail;
                if (nVersion != 1) return hresult.e_Fail;		// Upgrade this internal stuff, if needed
                if (!stream.GetDouble(out DistToFragment))
                    return hresult.e_AccessDenied;
                if (!stream.GetDouble(out LengthFragment))
                    return hresult.e_AccessDenied;
                if (!stream.ReadVersionBlockEnd())
                    return hresult.e_AccessDenied;
                return hresult.s_Ok;
            }
            /// <summary>
            /// Version block 1.0 with the distance and then the length; read depends on this order.
            /// </summary>
            public hresult write(McStream stream)
            {
                stream.WriteVersionBlockStart(1, 0);		// Upgrade this internal stuff, if needed
                stream.PutDouble(DistToFragment);
                stream.PutDouble(LengthFragment);
                stream.WriteVersionBlockEnd();
                return hresult.s_Ok;
            }
            /// <summary>
            /// Signals that this fragment is read and written through McStream.
            /// </summary>
            public bool SupportMcStreamSerialization()
            {
                return true;
            }
        }
    }
}
