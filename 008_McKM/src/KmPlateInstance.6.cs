/*
 * Edits the geometry and catalogue data of a plate object. Grip handlers take a grip's alternate
 * position plus the drag offset and read the plate's ECS axes. Some of them rotate the plate about
 * its normal; others turn the projected distances into a new length and width, doubling them for
 * middle alignments. Initialization picks a catalogue element from the tech filter section, copies
 * designation, sizes, thickness and standard-specific values into the plate, then rebuilds the
 * designation string from rounded sizes. Contour helpers rebuild the outer loop as a rectangle,
 * measure it or test it, and the point-selection handlers highlight the view instance a picked
 * point falls into.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Pelvira.Services;
using Pelvira.Geometry;
using Pelvira;
using Multicad.ApplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Symbols;
using Pelvira.Runtime;

using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Services.PublishToWeb.OPCEntities;
using Pelvira.Units;
using Pelvira.Services.OE;
using Pelvira.Services.IO;
using Pelvira.Services.BIM.Data;
using Pelvira.Services.BIM.Connectors;

namespace McKM
{
    /// <summary>
    /// Пользовательский класс панели сэндвич
    /// (параметры заведены в базу, и не редактируются 
    /// непосредственно в чертеже)
    /// </summary>
    public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IAreaObject, IKmGenericObjInst, IGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions, IKmPlate
    {
        /// <summary>
        /// изменить ширину грани (0<->2)
        /// </summary>
        /// <param name="plateInst"></param>
        /// <param name="grip"></param>
        /// <param name="offset"></param>
        private void ModifyDirectionWidthGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            // A zero drag leaves the plate untouched and the in-place flag unset.
            if (offset.IsZeroLength())
                return;
            // The in-place flag stays raised across the rotation and is cleared just before
            // SetWidth, so the width change runs with it false.
            plateInst.m__bInPlaceObject = true;
            Point3d gripAlt = grip.AltPosition;
            Point3d gripPos = grip.Position;
            // Adding offset plus (alt − pos) to pos gives alt + offset, so the new point is
            // measured from the alternate position, not the current one, and v below equals the
            // offset.
            gripPos += (offset + (gripAlt - gripPos));
            Vector3d v = (gripPos - gripAlt);
            // попробуем через трансформацию
            Matrix3d m;
            plateInst.GetECS(out m);
            Point3d orig = default;
            Vector3d vx = default;
            Vector3d vy = default;
            Vector3d vz = default;
            // Decomposes the ECS into origin and axes; dividing by its scale later turns the world
            // distance into the plate's local size.
            m.GetCoordinateSystem(ref orig, ref vx, ref vy, ref vz);
            var scale = m.GetScale();
            // Signed angle from the plate's Y axis to the drag direction around the normal;
            // rotating by it turns Y to point along the drag.
            var angle = vy.GetAngleTo(v, vz);
            // For the three top alignments a half turn is added, so it is the opposite Y direction
            // that ends up along the drag.
            switch (m_alignType)
            {
                case KmObject.KmAlignmentType.kLeftTop:
                case KmObject.KmAlignmentType.kRightTop:
                case KmObject.KmAlignmentType.kTopMiddle:
                    angle += Math.PI;
                    break;
                default:
                    break;
            }
            // The rotation pivots about the ECS origin, so the base point stays fixed while the
            // plate swings toward the grip.
            plateInst.OnTransform(Matrix3d.Rotation(angle, vz, orig));
            var newWidth = (v.Length / scale);
            // Middle alignments put the base line halfway across the width, so the drag covers
            // only half of it: a 500 drag at scale 1 gives width 1000 with kCenter and 500 with
            // any other alignment.
            switch (plateInst.AlignType)
            {
                case KmObject.KmAlignmentType.kCenter:
                case KmObject.KmAlignmentType.kLeftMiddle:
                case KmObject.KmAlignmentType.kRightMiddle:
                    newWidth *= 2.0;
                    break;
                default:
                    break;
            }
            plateInst.m__bInPlaceObject = false;
            plateInst.SetWidth(newWidth, true);
        }

        /// <summary>
        /// изменить только под рамп
        /// </summary>
        /// <param name="plateInst"></param>
        /// <param name="grip"></param>
        /// <param name="offset"></param>
        private void ModifyDirectionGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            if (offset.IsZeroLength())
                return;

            plateInst.m__bInPlaceObject = true;

            Point3d gripAlt = grip.AltPosition;
            Point3d gripPos = grip.Position;
            // As in the width handler the new point is the alternate position shifted by the
            // offset; a failed projection onto the plate plane cancels the edit.
            gripPos += (offset + (gripAlt - gripPos));
            // проекция на плоскость листа
            if (!plateInst.GetPointOnPlatePlane(gripPos, out gripPos))
                return;

            Vector3d v = (gripPos - gripAlt);

            // попробуем через трансформацию
            Matrix3d m;
            plateInst.GetECS(out m);

            Point3d orig = default;
            Vector3d vx = default;
            Vector3d vy = default;
            Vector3d vz = default;
            m.GetCoordinateSystem(ref orig, ref vx, ref vy, ref vz);

            // For a 3D polyline contour the pivot is the grip's alternate position rather than the
            // ECS origin.
            if (plateInst.ContourType == KmContourType.kPolyline3d)
                orig = grip.AltPosition;

            // Here the reference is the X axis: the plate turns so its X direction points at the
            // dragged grip, and right alignments add a half turn so the negative X direction does
            // instead. Size is not changed.
            var angle = vx.GetAngleTo(v, vz);
            switch (plateInst.AlignType)
            {
                case KmObject.KmAlignmentType.kRightTop:
                case KmObject.KmAlignmentType.kRightMiddle:
                case KmObject.KmAlignmentType.kRightBottom:
                    angle += Math.PI;
                    break;
                default:
                    break;
            }

            plateInst.OnTransform(Matrix3d.Rotation(angle, vz, orig));
            plateInst.m__bInPlaceObject = false;

            // Only orientation changed, so all instances are refreshed directly rather than
            // through a size setter.
            plateInst.UpdateAllInstances();
        }

        /// <summary>
        /// Resizes a rectangular 3D plate by rebuilding its contour: distances of the projected
        /// grip point along the X and Y axes through the alternate position become the rectangle's
        /// sides. The in-place flag is not touched and no ECS scale is applied.
        /// </summary>
        private void ModifyWidthLengthGripFor3dRectPlate(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            if (offset.IsZeroLength())
                return;

            Point3d gripAltPos = grip.AltPosition;
            Point3d gripPos = grip.Position;
            gripPos += (offset + (gripAltPos - gripPos));
            // проекция на плоскость листа
            if (!plateInst.GetPointOnPlatePlane(gripPos, out gripPos))
                return;

            Matrix3d m;
            plateInst.GetECS(out m);

            Point3d orig = default;
            Vector3d vx = default;
            Vector3d vy = default;
            Vector3d vz = default;
            m.GetCoordinateSystem(ref orig, ref vx, ref vy, ref vz);

            // The drag point is dropped onto the X line through the alternate position, so its Y
            // component does not affect this distance.
            var closestPtOnXAxis = new Line3d(gripAltPos, vx).ClosestPointTo(gripPos);
            var projDistX = gripAltPos.DistanceTo(closestPtOnXAxis);
            // Middle alignments double the distance because the grip sits halfway across.
            switch (plateInst.AlignType)
            {
                case KmObject.KmAlignmentType.kCenter:
                case KmObject.KmAlignmentType.kLeftMiddle:
                case KmObject.KmAlignmentType.kRightMiddle:
                    projDistX *= 2.0;
                    break;
                default:
                    break;
            }

            var closestPtOnYAxis = new Line3d(gripAltPos, vy).ClosestPointTo(gripPos);
            var projDistY = gripAltPos.DistanceTo(closestPtOnYAxis);
            switch (plateInst.AlignType)
            {
                case KmObject.KmAlignmentType.kCenter:
                case KmObject.KmAlignmentType.kLeftMiddle:
                case KmObject.KmAlignmentType.kRightMiddle:
                    projDistY *= 2.0;
                    break;
                default:
                    break;
            }
            // Example: with kCenter and the grip 3000 along X and 750 along Y from the alternate
            // position, the corner is (6000,1500,0).
            var sizeVertex = new Point3d(projDistX, projDistY, 0.0);
            // A side of zero or less within tolerance would give a degenerate rectangle, so the
            // edit is dropped.
            if (Util.FLE(sizeVertex.X, 0.0, KmUtil.dTol) || Util.FLE(sizeVertex.Y, 0.0, KmUtil.dTol))
                return;
            // The rectangle starts at the local origin, so only its size comes from the grip; the
            // contour is replaced and instances are updated.
            plateInst.MakeContourAsRectByPoints(Point3d.Origin, sizeVertex, true);
        }

        /* independent from orientation */
        private void ModifyWidthLengthGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            if (offset.IsZeroLength())
                return;

            // Length and width are set with instance updates off, and a single UpdateAllInstances
            // at the end refreshes everything once.
            plateInst.m__bInPlaceObject = true;

            Point3d gripAlt = grip.AltPosition;
            Point3d gripPos = grip.Position;
            gripPos += (offset + (gripAlt - gripPos));

            // попробуем через трансформацию
            Matrix3d m;
            plateInst.GetECS(out m);
            Point3d orig = default;
            Vector3d vx = default;
            Vector3d vy = default;
            Vector3d vz = default;
            m.GetCoordinateSystem(ref orig, ref vx, ref vy, ref vz);
            var scale = m.GetScale();

            var closestPtOnXAxis = new Line3d(gripAlt, vx).ClosestPointTo(gripPos);
            // Projected X distance divided by the ECS scale gives the new length: 1200 at scale 2
            // is 600, doubled to 1200 for middle alignments.
            var projDist = gripAlt.DistanceTo(closestPtOnXAxis) / scale;
            switch (plateInst.AlignType)
            {
                case KmObject.KmAlignmentType.kCenter:
                case KmObject.KmAlignmentType.kLeftMiddle:
                case KmObject.KmAlignmentType.kRightMiddle:
                    projDist *= 2.0;
                    break;
                default:
                    break;
            }
            plateInst.SetLength(projDist, false);

            var closestPtOnYAxis = new Line3d(gripAlt, vy).ClosestPointTo(gripPos);
            // The same projection on the Y axis yields the width.
            projDist = gripAlt.DistanceTo(closestPtOnYAxis) / scale;
            switch (plateInst.AlignType)
            {
                case KmObject.KmAlignmentType.kCenter:
                case KmObject.KmAlignmentType.kLeftMiddle:
                case KmObject.KmAlignmentType.kRightMiddle:
                    projDist *= 2.0;
                    break;
                default:
                    break;
            }
            plateInst.SetWidth(projDist, false);
            plateInst.m__bInPlaceObject = false;

            plateInst.UpdateAllInstances();
        }

        public int GetContourBuildModes(out List<ContourBuildMethod> listEnabledModes, out List<string> listOverridedNames)
        {
            // Five build modes are offered; listOverridedNames is index-aligned with them and
            // carries a composed caption only for the first, default mode. The return value is the
            // mode count, 5.
            listEnabledModes = new List<ContourBuildMethod>()
            {
                 default(ContourBuildMethod),
                 ContourBuildMethod.Lobe2Points,
                 ContourBuildMethod.Lobe3Points,
                             ContourBuildMethod.Rectangle,
                 ContourBuildMethod.Polyline
            };
            listOverridedNames = new List<string>() { string.Format("{0}//{1}", McKM.Resources.Strings.iNternalPoint, 'N'), "", "", "", "" };
            return listEnabledModes.Count;
        }

        /// <summary>
        /// Инициализация панели сэндвича
        /// </summary>
        /// <returns></returns>
        public bool Initialize()
        {
            // если уже инициализирован, то сначала надо сбросить атрибуты
            if (StdPartUID != 0)
                return false;
            // получить список объектов, которые будем добавлять
            var rtSects = KmMain.ParametricCache.GetElements4Section(TechFilterIndex);
            // No catalogue elements for this plate's tech filter section means nothing can be
            // chosen.
            if (rtSects.Count == 0)
                return false;

            //Устанавливаем UID плиты (сварная с/т лента - TU_36_26_11_5_89 (19 мм)
            long uidForInit = 4802255812458478080;
            string sDesignation = string.Empty;
            // проверим, что Лист-19 есть в справочнике
            List<string> lst = KmMain.ParametricCache.GetElementParamValuesList(uidForInit, "t");
            List<string> lstDesignations = KmMain.ParametricCache.GetElementParamValuesList(uidForInit, "Designation");
            // The thickness and designation lists are treated as parallel only when equally long;
            // then the designation at the position of the "t" value "10" is taken. Otherwise
            // sDesignation stays empty and the overload falls back to the part's first
            // designation.
            if (lst != null && lstDesignations != null && lst.Count == lstDesignations.Count)
            {
                int jWanted = -1;
                // An exception from the search is only logged; jWanted stays -1 and no designation
                // is picked.
                try
                {
                    jWanted = lst.FindIndex(v => string.Compare(v, "10") == 0);
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                }

                if (jWanted >= 0 && jWanted < lst.Count)
                    sDesignation = lstDesignations[jWanted];
            }

            // Geometry changes are enabled, so catalogue length and width apply unless the plate
            // already counts as initialized, and thickness applies in any case.
            return Initialize(uidForInit, sDesignation, true);
        }

        /// <summary>
        /// инициализирован?
        /// </summary>
        /// <returns></returns>
        private bool IsInitialized()
        {
            // UID, positive width, length and thickness, and a document are all required;
            // Initialize uses this to decide whether catalogue length and width may overwrite the
            // current ones.
            return m_uidStdPart != 0 && Util.FGT(this.Width, 0.0) && Util.FGT(this.Length, 0.0) && Util.FGT(this.Thickness, 0.0) && !DbEntity.DocumentID.IsNull;
        }
        /// <summary>
        /// отработка иициализации панели
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="sDesignation"></param>
        /// <returns></returns>
        public bool Initialize(long uid, string sDesignation, bool bEnableGeomChanging)
        {
            var rtSects = KmMain.ParametricCache.GetElements4Section(TechFilterIndex);
            if (rtSects.Count == 0)
                return false;

            // The UID must belong to the same section; otherwise nothing changes.
            if (!rtSects.ContainsKey(uid))
                return false;

            // Captured before any field is written, so an already initialized plate keeps its
            // length and width.
            bool bInit = this.IsInitialized();

            // на случай, если не все элементы справочника обратно маппятся на типоразмеры имеющихся деталей
            this.SetName(rtSects[uid].Description); // не проверяет на совпадение

            // заполненить значения, которые будут считаны из справочника
            McParametricObject parObj = KmMain.ParametricCache.GetObject(uid);
            // The name set above stays even when the parametric object cannot be obtained.
            if (parObj is null) return false;

            // TryModify(false) precedes every property write below.
            TryModify(false);

            StdPartUID = uid;
            // устанавливаем обозначение (1ый параметр в списке показываем до возможного изменения пользователем)
            if (sDesignation.Length == 0)
            {
                var lstDesignations = KmMain.ParametricCache.GetElementParamValuesList(uid, "Designation");
                if (lstDesignations != null && lstDesignations.Count > 0)
                    sDesignation = lstDesignations[0];
            }

            // The parametric object is changed only when the wanted designation differs from its
            // current one; TypeDimension then reads back what the object reports.
            if (sDesignation.Length > 0 && KmObject.GetDesignation4ParametricObject(parObj) != sDesignation)
                parObj.Change(new ExValue("Designation", sDesignation), false);
            TypeDimension = KmObject.GetDesignation4ParametricObject(parObj);

            if (bEnableGeomChanging)
            {
                // Each catalogue value is looked up among public parameters first and protected
                // ones second; an undefined value leaves the property as it was.
                var valueLength = parObj.Public.GetOrDefault("L");
                if (valueLength.IsUndefined)
                    valueLength = parObj.Protected.GetOrDefault("L");
                if (!bInit && !valueLength.IsUndefined)
                    SetLength(valueLength.AsNumber);

                var valueWidth = parObj.Public.GetOrDefault("B");
                if (valueWidth.IsUndefined)
                    valueWidth = parObj.Protected.GetOrDefault("B");
                if (!bInit && !valueWidth.IsUndefined)
                    SetWidth(valueWidth.AsNumber);

                var valueThickness = parObj.Public.GetOrDefault("t");
                if (valueThickness.IsUndefined)
                    valueThickness = parObj.Protected.GetOrDefault("t");
                if (!valueThickness.IsUndefined)
                    Thickness = valueThickness.AsNumber;
            }

            // For the TU part the "mas1" value becomes DensityOfMaterial and "List" becomes
            // ScriptListNumber; every other part gets ScriptListNumber -1.
            if (KmPlateInstance._sPlateUID_TU_36_26_11_5_89 == this.m_uidStdPart)
            {
                var valueThickness = parObj.Public.GetOrDefault("mas1");
                if (valueThickness.IsUndefined)
                    valueThickness = parObj.Protected.GetOrDefault("mas1");
                if (!valueThickness.IsUndefined)
                    DensityOfMaterial = valueThickness.AsNumber;

                var valueListNum = parObj.Public.GetOrDefault("List");
                if (valueListNum.IsUndefined)
                    valueListNum = parObj.Protected.GetOrDefault("List");
                if (!valueListNum.IsUndefined)
                    ScriptListNumber = valueListNum.AsNumber;
            }
            else
            {
                ScriptListNumber = -1;
                // For the _sPlateUID_GOST_8568_77 part "mas1" and the "Type" string are read; any
                // other part gets an empty CorrugationType and a density of 7850.0.
                if (KmPlateInstance._sPlateUID_GOST_8568_77 == this.m_uidStdPart)
                {
                    var valueThickness = parObj.Public.GetOrDefault("mas1");
                    if (valueThickness.IsUndefined)
                        valueThickness = parObj.Protected.GetOrDefault("mas1");
                    if (!valueThickness.IsUndefined)
                        DensityOfMaterial = valueThickness.AsNumber;

                    var valueTypeNum = parObj.Public.GetOrDefault("Type");
                    if (valueTypeNum.IsUndefined)
                        valueTypeNum = parObj.Protected.GetOrDefault("Type");
                    if (!valueTypeNum.IsUndefined)
                        CorrugationType = valueTypeNum.AsString;
                }
                else
                {
                    CorrugationType = string.Empty;
                    DensityOfMaterial = 7850.0;
                }
            }

            // The designation is rebuilt only after sizes and standard values are in place, since
            // it is composed from them.
            UpdateDesignation();

            // While project properties are being synchronized the instance refresh is skipped.
            if (!KmProjAdapter.IsSyncPropsNow)
                UpdateAllInstances();
            return true;
        }

        /// <summary>
        /// обновить обозначение
        /// </summary>
        public bool UpdateDesignation()
        {
            bool bModif = false;
            // Length and width are rounded to whole units before formatting; a negative size or a
            // non-positive thickness field gives a designation of a single space.
            var l = Math.Round(Length);
            var w = Math.Round(Width);
            if (Util.FGE(l, 0.0) && Util.FGE(w, 0.0) && Util.FGT(m_rThickness, 0.0))
            {
                var sl = l.ToString("F0");
                var sw = w.ToString("F0");
                // Thickness uses the fixed-point format, then trailing zeros and a trailing
                // separator are stripped: 5.00 gives "5", 2.50 gives "2.5". Both separators are
                // checked because the current culture decides which one appears.
                var st = string.Format("{0:F}", Thickness);
                if (st.Contains(",") || st.Contains("."))
                {
                    st = st.TrimEnd('0');
                    st = st.TrimEnd(new char[] { ',', '.' }); // 2.10000 must returns 2.1
                }
                if (KmPlateInstance._sPlateUID_GOST_8568_77 == this.m_uidStdPart)
                {
                    string strCorr = "ромб";
                    // Any CorrugationType other than exactly "Ромбическое рифление", including an
                    // empty one, yields "чечевица".
                    if ("Ромбическое рифление" != CorrugationType)
                        strCorr = "чечевица";
                    bModif = SetDesignation(string.Format("Лист {0} {1}x{2}x{3}", strCorr, st, sw, sl)); // Лист ромб 5х1500х6000
                }
                else if (KmPlateInstance._sPlateUID_TU_36_26_11_5_89 == this.m_uidStdPart)
                {
                    // A missing parametric object returns false and leaves the designation
                    // unchanged.
                    var parObj = KmMain.ParametricCache.GetObject(this.StdPartUID);
                    if (parObj is null) return false;
                    string typeCode = "1";
                    var valueTypeCode = parObj.Public.GetOrDefault("TypeCode");
                    if (valueTypeCode.IsUndefined)
                        valueTypeCode = parObj.Protected.GetOrDefault("TypeCode");
                    if (!valueTypeCode.IsUndefined)
                        typeCode = valueTypeCode.AsString;

                    // TypeCode defaults to "1" and ScriptListNumber is truncated to an int;
                    // TypeCode 2, list 4, width 1000, length 2000 gives "Лист ПВ2 4x1000x2000".
                    // Width comes before length in every format.
                    bModif = SetDesignation(string.Format("Лист ПВ{0} {1}x{2}x{3}", typeCode, (int)this.ScriptListNumber, sw, sl));
                }
                else if (KmPlateInstance._sPlateUID_GOST_14918_80 == this.m_uidStdPart)
                {
                    bModif = SetDesignation(string.Format("Лист ОЦ -{0}x{1}x{2}", st, sw, sl));
                }
                else
                {
                    bModif = SetDesignation(string.Format("-{0}x{1}x{2}", st, sw, sl)); // -6x2100x4000
                }

            }
            else
                bModif = SetDesignation(" ");
            // Returns what SetDesignation reports, false when nothing changed.
            return bModif;
        }
        /// <summary>
        /// Запрос длины и ширины.
        /// </summary>
        public void CalcSizes()
        {
            // The contour area is converted from the document's area unit to square meters before
            // it is compared with the cached value.
            double area = CalculateArea();
            Pelvira.Units.Name affAreaUnit = new DocumentDefaultsImpl().getUnitName(MeasureCategory.Area);
            double setupAffAreaUnitCoefficientToSquareMetersExt = UnitUtils.GetUnitFactor(MeasureCategory.Area, affAreaUnit, Pelvira.Units.Name.square_meter);
            area *= setupAffAreaUnitCoefficientToSquareMetersExt;
            // A positive cached area that differs drops the cached area and mass; a kRectangle3d
            // contour then stops here, so its length and width are not re-measured.
            if (m_rArea > 0.0 && !KmUtil.Equ(m_rArea, area))
            {
                ResetArea();
                ResetMass();
                if (m_contourType == KmContourType.kRectangle3d)
                    return;
            }

            double length;
            double width;
            // Length and width are re-measured from the contour and set without refreshing
            // instances, then the designation follows them.
            CalcContourLWSizes(out length, out width);
            SetLength(length, false);
            SetWidth(width, false);
            UpdateDesignation();
        }

        /// <summary>
        /// Расчитать длину и ширину контура
        /// </summary>
        private void CalcContourLWSizes(out double length, out double width,
            double[] lengthCoordRange = null, double[] widthCoordRange = null)
        {
            // For a 3D polyline the length is the contour's path length and the width is the
            // stored width; the coordinate ranges are not filled.
            if (KmContourType.kPolyline3d == m_contourType)
            {
                length = m_polyExternalContour_xy.Length;
                width = m_rWidth;
                return;
            }

            BoundBlock bb = new BoundBlock();
            // Otherwise sizes come from the axis-aligned bounding box, X span as length and Y span
            // as width: a contour spanning (100,50) to (700,200) gives 600 and 150.
            bb = m_polyExternalContour_xy.OrthoBoundBlock();
            width = bb.SizeByY;
            length = bb.SizeByX;
            // An array of at least two elements receives the coordinates of the box's base point
            // and of the base point plus the matching direction; null or shorter arrays are left
            // alone.
            if (lengthCoordRange != null && lengthCoordRange.Length >= 2)
            {
                lengthCoordRange[0] = bb.BasePoint.X;
                lengthCoordRange[1] = (bb.BasePoint + bb.Direction1).X;
            }
            if (widthCoordRange != null && widthCoordRange.Length >= 2)
            {
                widthCoordRange[0] = bb.BasePoint.Y;
                widthCoordRange[1] = (bb.BasePoint + bb.Direction2).Y;
            }
        }

        /// <summary>
        /// привести контур к значениям длины и высоты (изменить без учета положения и выравнивания)
        /// </summary>
        /// <returns></returns>
        public bool MakeContourAsRectByLengthWidth(bool bUpdateAllInstances)
        {
            Vector3d vx = Vector3d.XAxis;
            Vector3d vy = Vector3d.YAxis;
            // With at least three points the first two edges give the side directions, so a
            // rotated rectangle keeps its orientation; otherwise the world X and Y axes are used.
            if (m_polyExternalContour_xy.Points.Count > 2)
            {
                vx = (m_polyExternalContour_xy.Points[1] - m_polyExternalContour_xy.Points[0]);
                vy = (m_polyExternalContour_xy.Points[2] - m_polyExternalContour_xy.Points[1]);
            }
            // Normalizing makes Length and Width below the true side lengths.
            vx = vx.GetNormal(KmUtil.Tol);
            vy = vy.GetNormal(KmUtil.Tol);

            // The far corner from the origin. For an axis-aligned contour with Length 6000 and
            // Width 1500 it is (6000,1500,0). The sides run along vx and vy.
            var pt = Point3d.Origin + vx * this.Length + vy * this.Width;
            // Vertices run origin, end of the length side, far corner, end of the width side;
            // position is reset to the local origin.
            var polyNew = new Polyline3d(new Point3d[] { Point3d.Origin, Point3d.Origin + vx * this.Length, pt, Point3d.Origin + vy * this.Width });
            polyNew.SetClosed(true);
            // The outer loop is replaced and the contour type becomes kRectangle3d.
            _SetLoops_xy(new LocationLoops(polyNew), bUpdateAllInstances, KmContourType.kRectangle3d);
            return true;
        }
        /// <summary>
        /// привести контур к прямоугольному по координатам 2х концевых точек (заменит все!)
        /// </summary>
        /// <param name="leftBottom_lcs"></param>
        /// <param name="rightTop_lcs"></param>
        /// <param name="bUpdateAllInstances"></param>
        /// <returns></returns>
        public bool MakeContourAsRectByPoints(Point3d leftBottom_lcs, Point3d rightTop_lcs, bool bUpdateAllInstances)
        {
            var segments = Polyline3d.CreateRectangle(leftBottom_lcs, rightTop_lcs);
            // Fewer than four points or a zero-length side means a degenerate rectangle: false is
            // returned and the contour is left unchanged.
            if (segments.Points.Count < 4)
                return false;
            var length = segments.Points[0].DistanceTo(segments.Points[1]);
            var width = segments.Points[1].DistanceTo(segments.Points[2]);
            if (KmUtil.Equ(length, 0.0) || KmUtil.Equ(width, 0.0))
                return false;

            _SetLoops_xy(new LocationLoops(segments), bUpdateAllInstances, KmContourType.kRectangle3d);
            return true;
        }
        /// <summary>
        /// Привести контур к прямоугольному.
        /// </summary>
        public bool MakeContourAsRect(bool bUpdateAllInstances)
        {
            // Unlike MakeContourAsRectByLengthWidth this ignores current edge directions and
            // builds an axis-aligned rectangle from the origin to (Length, Width).
            var polyNew = Polyline3d.CreateRectangle(new Point3d(0.0, 0.0, 0.0), new Point3d(this.Length, this.Width, 0.0));
            _SetLoops_xy(new LocationLoops(polyNew), bUpdateAllInstances, KmContourType.kRectangle3d);
            return true;
        }
        /// <summary>
        /// признак, что контур т.с. многоугольник (если все сегменты - отрезки и угловых вершин 4)
        /// </summary>
        /// <returns></returns>
        public bool IsRectangle()
        {
            // Any inner hole disqualifies the contour.
            if (m_listPolyIntHoles_xy.Count > 0)
                return false;
            //check out external contour
            if (m_polyExternalContour_xy.Segments.Count != 4)
                return false;
            if (!m_polyExternalContour_xy.Segments.IsOnlyLines())
                return false;
            // With four line segments, opposite sides parallel and a right angle between the first
            // two, every corner is a right angle.
            var ls1 = m_polyExternalContour_xy.Segments.GetLineSegAt(0);
            var ls2 = m_polyExternalContour_xy.Segments.GetLineSegAt(1);
            var ls3 = m_polyExternalContour_xy.Segments.GetLineSegAt(2);
            var ls4 = m_polyExternalContour_xy.Segments.GetLineSegAt(3);
            // A fixed tolerance of 1E-4 is used here rather than KmUtil's tolerances.
            var tol = new Tolerance(1E-4);
            if (!ls1.IsParallelTo(ls3, tol) || !ls2.IsParallelTo(ls4, tol))
                return false;
            if (!ls1.Direction.IsPerpendicularTo(ls2.Direction, tol))
                return false;
            return true;
        }

        // для построения по 1ой точке (для смыслового отличия... резерв под менеджер задачи)
        private void OnPlate1stPointSelecting(Point3d pt)
        {
            // Candidate view instances are gathered from the current project's working group and
            // reused until the list is null or empty.
            if (m__targetViewInstancesCandidates == null || m__targetViewInstancesCandidates.Count == 0)
            {
                var sec = KmProject.TryGetCurrent().GetWorkingGroup(true, KmProject.TryGetCurrent().CorrectProjType(KmProject.PrjType.KM));
                m__targetViewInstancesCandidates = sec.GetViewsInstancesByDoc(null, true);
            }
            var proj = KmProject.GetCurrent();
            // Finds or creates the view instance that should receive the plate at this point.
            var viewInstForPlacing = proj.GetOrCreateWorkingViewInstance(null, pt, this.Is3d, true, m__targetViewInstancesCandidates, proj.CorrectProjType(KmProject.PrjType.KM));
            // The highlight moves only when the target changes: the previous target is
            // unhighlighted and the new one highlighted.
            if (viewInstForPlacing != m__targetViewInstForPlacing)
            {
                if (m__targetViewInstForPlacing != null)
                    m__targetViewInstForPlacing.DbEntity.Highlight(false);
                m__targetViewInstForPlacing = viewInstForPlacing;
                if (m__targetViewInstForPlacing != null)
                    m__targetViewInstForPlacing.DbEntity.Highlight(true);
            }
        }
        //обработчики событий выбора точек
        private void OnPlate1stPointSelected(Point3d pt)
        {
            // Selection runs the same lookup as hovering, leaving the final point's view instance
            // as the target.
            OnPlate1stPointSelecting(pt);
        }
        private void OnCntBuilder1stPtSelecting(object _em, FirstContourPointSelectingEventArgs args)
        {
            // The contour builder's events forward their point to the plate's own handlers.
            OnPlate1stPointSelecting(args.pt);
        }
        private void OnCntBuilder1stPtSelected(object _em, FirstContourPointSelectedEventArgs args)
        {
            OnPlate1stPointSelected(args.pt);
        }
    }
}
