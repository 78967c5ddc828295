/*
 * Builds the front and side view geometry of a fence instance and draws it into a GeometryBuilder,
 * either as exact part profiles or as a conditional sketch of lines. _DrawFenceFront and
 * _DrawFenceSide check m_presentType: exact mode takes standard part geometry for the handrail,
 * stands, intermediate element and board, places it with displacement and rotation matrices,
 * registers outline rectangles through AddGeomToContour and clips parts with McCutter, while
 * conditional mode emits line segments and element symbols. The front view gets its up direction
 * from GetYAxisForFrontView and its spans from CalculateLengthsForVerticalStands, which scales
 * them for a tilted up direction. Every path ends by drawing the collected geometry with GS
 * markers numbered in order.
 */
using Pelvira.Runtime;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Services;
using Pelvira;

using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using OrthoBounds = Pelvira.Geometry.BoundBlock;
using System.Reflection.Emit;
using static McKM.KmFenceInst;
using static McKM.KmObject;

namespace McKM
{
    public partial class KmFenceInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IMcStreamSerializable
    {
        /// <summary>
        /// Draws the exact front view. A handrail profile spans the full length at height m_H,
        /// stands are placed at the baseline start, then l1 further, then m_n steps of l2, then l3,
        /// the intermediate element is interrupted by the stand outlines, and an optional board and
        /// the handrail outline clip the stands. A W-fence is recognised from the handrail's
        /// section type: k1AngleDiff or k1AngleEqual.
        /// </summary>
        private void DrawFenceFrontExact(GeometryBuilder dc)
        {
            // получение данных из стоек
            KmObject.KmCompositeSectionType standStyle = m_PropsElements[Resources.Strings.FenceHandRail].SectionType;
            // если секционный элемент состоит из двух уголков, то вид конструкции - W-ограждение
            bool istWFence = standStyle == KmObject.KmCompositeSectionType.k1AngleDiff
                || standStyle == KmObject.KmCompositeSectionType.k1AngleEqual;

            List<Polyline3d> polys;

            // dir is the view's up direction; for vertical stands in the front view it can differ
            // from the Y axis, so heights are laid along dir while spans stay along X.
            Vector3d dir = GetYAxisForFrontView();

            // These lengths are the stored ones already divided by the tilt factor, so spans along
            // X stay consistent with the tilted up direction.
            var lengths = CalculateLengthsForVerticalStands();

            // Top of the handrail at the baseline start, then moved left by the overhang l4.
            Point3d left_point = m_baseLine.StartPoint + dir * m_H;

            left_point -= Vector3d.XAxis * lengths.l4;


            // Both points lie on the same X line, so length is l4 + len + l5, e.g. 100 + 3000 +
            // 100 = 3200.
            Point3d right_point = left_point + Vector3d.XAxis * (lengths.l4 + lengths.len + lengths.l5);

            double length = left_point.DistanceTo(right_point);

            List<EntityGeometry> res = new List<EntityGeometry>();

            // Hand-rails
            List<EntityGeometry> res_handRail = new List<EntityGeometry>();

            // The handrail profile is generated at that length and later moved as a whole by
            // handRailTfm from the origin to left_point.
            var viewType = GetViewTypeForElement(m_CurrentView, Resources.Strings.FenceHandRail);
            var hangRailGeom = GetStdPartGeom(viewType, Resources.Strings.FenceHandRail, out polys, length);

            Matrix3d handRailTfm = Matrix3d.Displacement(left_point.GetAsVector());

            // —мещение полок на половину их высоты
            OrthoBounds hangRailBounds = KmUtil.GetOrthoBounds(hangRailGeom);
            // A W-fence keeps stand_length = m_H + m_hk. Otherwise the stand runs from m_hk below
            // the baseline start up to half the handrail profile height below the handrail line;
            // with H = 1100, hk = 200 and a 60-high profile and unit dir that is 1270.
            double stand_length = m_H + m_hk;
            double sz_v = hangRailBounds.SizeByY;
            Point3d stand_base_left_point = left_point + Vector3d.XAxis * lengths.l4 - dir * sz_v / 2;
            Point3d stand_base_right_point = m_baseLine.StartPoint - dir * m_hk;

            if (!istWFence)
            {
                stand_length = stand_base_right_point.DistanceTo(stand_base_left_point);
            }

            // Stands
            viewType = GetViewTypeForElement(m_CurrentView, Resources.Strings.FenceStand);
            var standGeom = GetStdPartGeom(viewType, Resources.Strings.FenceStand, out polys, stand_length);

            // These bounds are taken before the stand is rotated; they are rotated by 90 degrees
            // later to build the stand cutter.
            OrthoBounds standBounds = KmUtil.GetOrthoBounds(standGeom);

            // для случа¤ с W-ограждением производим дополнительный сдвиг ручек перил
            if (istWFence)
            {
                // For a W-fence the parameter "s" is read from the section parametric object,
                // public values first, then protected, staying 0 when neither is defined or the
                // object is null.
                var handRail = GetParametricObject(McParametricObject.ViewType.Section, Resources.Strings.FenceHandRail);
                var sparameter = 0.0;
                if (handRail != null)
                {
                    var svalue = handRail.Public.GetOrDefault("s");
                    if (svalue.IsUndefined)
                        svalue= handRail.Protected.GetOrDefault("s");
                    if (!svalue.IsUndefined)
                        sparameter = svalue.AsNumber;
                }
                // The handrail is lowered along dir by half its height minus s; for a 50-high
                // profile with s = 5 that is 20. The shift is merged into handRailTfm, so the
                // later outline rectangle moves with it.
                Vector3d sshift = dir * (hangRailBounds.SizeByY / 2 - sparameter);
                handRailTfm = handRailTfm.PreMultiplyBy(Matrix3d.Displacement(-sshift));
            }

            // The handrail entities are transformed in place; their transformed copies are not
            // kept separately.
            foreach (var subpoly in hangRailGeom)
            {
                subpoly.TransformBy(handRailTfm);
            }

            res.AddRange(hangRailGeom);

            // The stand profile is turned 90 degrees so its length runs upward, then moved to its
            // base m_hk below the baseline start and turned about that base by the angle between
            // dir and the Y axis.
            RotateGeom(standGeom, Math.PI * 0.5);
            Matrix3d handRailTfm1 = Matrix3d.Displacement(stand_base_right_point.GetAsVector());
            double ang_sh = dir.GetAngleTo(Vector3d.YAxis);

            Vector3d cross = dir.CrossProduct(Vector3d.YAxis);

            Matrix3d rot_tfm_sh;
            // The sign of the Z part of dir x Y picks the rotation direction, so the stand ends up
            // along dir whichever side dir leans to. When dir is the Y axis the angle is 0 and
            // both branches give no rotation.
            if (Util.FGT(cross.Z, 0, KmUtil.dTol))
                rot_tfm_sh = Matrix3d.Rotation(-ang_sh, Vector3d.ZAxis, stand_base_right_point);
            else
                rot_tfm_sh = Matrix3d.Rotation(ang_sh, Vector3d.ZAxis, stand_base_right_point);

            foreach (var subpoly in standGeom)
            {
                subpoly.TransformBy(handRailTfm1);
                subpoly.TransformBy(rot_tfm_sh);
                // Marker 100001 tags this stand; the final loop leaves this marker and 300003
                // unchanged and numbers everything else.
                subpoly.GSMarker = 100001;
                res_handRail.Add(new EntityGeometry(subpoly));
            }

            List<Polyline3d> cutters = new List<Polyline3d>();
            // The pre-rotation stand bounds are turned by 90 degrees about the origin to match the
            // rotated profile, made into a rectangle, given the same tilt rotation, registered in
            // the contour and kept in cutters for the intermediate element.
            standBounds = standBounds.TransformBy(Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin));
            Polyline3d cutter = Polyline3d.CreateRectangle(standBounds.MinPoint, standBounds.MaxPoint);
            cutter.TransformBy(rot_tfm_sh);
            AddGeomToContour(cutter);
            cutters.Add(cutter);

            // Each later step displaces standGeom relative to where the previous step left it, so
            // the shifts l1, l2, ..., l3 accumulate; each step clones the last cutter and shifts
            // it the same way so the cutters follow the stands.
            Vector3d toLeftVec = Vector3d.XAxis * lengths.l1;
            Matrix3d handRailTfm2 = Matrix3d.Displacement(toLeftVec);
            foreach (var subpoly in standGeom)
            {
                subpoly.TransformBy(handRailTfm2);
                res_handRail.Add(new EntityGeometry(subpoly));
            }

            cutter = cutter.Clone() as Polyline3d;
            cutter.TransformBy(handRailTfm2);
            AddGeomToContour(cutter);
            cutters.Add(cutter);

            // With l2 <= 0 no middle stands are drawn even when m_n > 0. With l1 = 500, l2 = 1000
            // and m_n = 2 the stands are offset 0, 500, 1500 and 2500 from the first.
            if (lengths.l2 > 0)
            {
                for (int i = 0; i < m_n; ++i)
                {
                    handRailTfm2 = Matrix3d.Displacement(Vector3d.XAxis * lengths.l2);
                    foreach (var subpoly in standGeom)
                    {
                        subpoly.TransformBy(handRailTfm2);
                        res_handRail.Add(new EntityGeometry(subpoly));
                    }

                    cutter = cutter.Clone() as Polyline3d;
                    cutter.TransformBy(handRailTfm2);
                    AddGeomToContour(cutter);
                    cutters.Add(cutter);
                }
            }

            // The last stand sits l3 after the previous one and is tagged with marker 300003.
            if (lengths.l3 > 0)
            {
                handRailTfm2 = Matrix3d.Displacement(Vector3d.XAxis * lengths.l3);
                foreach (var subpoly in standGeom)
                {
                    subpoly.TransformBy(handRailTfm2);
                    subpoly.GSMarker = 300003;
                    res_handRail.Add(new EntityGeometry(subpoly));
                }

                cutter = cutter.Clone() as Polyline3d;
                cutter.TransformBy(handRailTfm2);
                AddGeomToContour(cutter);
                cutters.Add(cutter);
            }

            // Intermediate elements
            if (m_h1 > 0 && IsIntermediateElementOn)
            {

                // Draw intermediate elements
                Point3d left_point2 = m_baseLine.StartPoint + dir * (m_H - m_h1) - Vector3d.XAxis * lengths.l6;
                // The intermediate rail lies m_h1 below the handrail height and spans l6 + len +
                // l7, starting l6 left of the baseline start.
                Point3d right_point2 = left_point2 + Vector3d.XAxis * (lengths.l6 + lengths.len + lengths.l7);

                double length2 = left_point2.DistanceTo(right_point2);

                viewType = GetViewTypeForElement(m_CurrentView, Resources.Strings.FenceIntermediateElement);

                List<EntityGeometry> handRailGeomIE = GetStdPartGeom(viewType, Resources.Strings.FenceIntermediateElement, out polys, length2);

                Matrix3d handRailTfmIE = Matrix3d.Displacement(left_point2.GetAsVector());

                foreach (var subpoly in handRailGeomIE)
                {
                    subpoly.TransformBy(handRailTfmIE);
                }

                AddGeomToContour(handRailGeomIE);

                // Cutting the rail with every stand cutter and keeping only the outer geometry
                // leaves the rail broken where the stands pass.
                McCutter cutter1 = new McCutter();
                cutter1.Cut(handRailGeomIE, cutters);
                res.AddRange(cutter1.GetOuterGeometry());
            }


            // Board
            if (m_isBoard)
            {
                // The board rectangle runs from l8 left of the baseline start to len + l9 right of
                // it and is m_board_H high along dir.
                Point3d board_base_left_point = m_baseLine.StartPoint - Vector3d.XAxis * lengths.l8;
                Point3d board_top_right_point = m_baseLine.StartPoint + Vector3d.XAxis * (lengths.len + lengths.l9) + dir * m_board_H;

                var polyline = Polyline3d.CreateRectangle(board_base_left_point, board_top_right_point);

                AddGeomToContour(polyline);

                // The board cuts the stands, so only stand parts outside the board rectangle stay
                // in res_handRail.
                var boardCutter = new McCutter();
                boardCutter.Cut(res_handRail, polyline);
                res_handRail = boardCutter.GetOuterGeometry().ToList();
                res.Add(new EntityGeometry(polyline));
            }

            // The handrail bounds moved by the final handRailTfm, W-fence shift included, give the
            // placed handrail outline; cutting the stands with it stops them at the rail.
            OrthoBounds fence_geom_bounds = hangRailBounds.TransformBy(handRailTfm);
            Polyline3d fence_geom_rect = Polyline3d.CreateRectangle(fence_geom_bounds.MinPoint, fence_geom_bounds.MaxPoint);

            AddGeomToContour(fence_geom_rect);

            McCutter cutter2 = new McCutter();
            cutter2.Cut(res_handRail, fence_geom_rect);

            res_handRail = cutter2.GetOuterGeometry().ToList();

            res.AddRange(res_handRail);
            // Handrail, intermediate and board pieces come first in res, followed by the clipped
            // stands; all but the two tagged stands get markers 0, 1, 2 in that order.
            int order = 0;
            foreach (EntityGeometry geom in res)
            {
                if (geom.GSMarker != 100001 && geom.GSMarker != 300003)
                    geom.GSMarker = order++;
                dc.DrawGeometry(geom, geom.GSMarker);
            }
        }

        /// <summary>
        /// Draws the front view: exact mode goes to DrawFenceFrontExact, otherwise each part is a
        /// line or polyline built from the same lengths and up direction.
        /// </summary>
        void _DrawFenceFront(GeometryBuilder dc)
        {
            if (m_presentType == KmPresentType.kExact)
            {
                DrawFenceFrontExact(dc);
                return;
            }

            // Check dir of normal
            Vector3d dir = GetYAxisForFrontView();

            var lengths = CalculateLengthsForVerticalStands();


            List<EntityGeometry> res = new List<EntityGeometry>();
            Point3d sta_point = Point3d.Origin;
            Point3d base_sta_point = m_baseLine.StartPoint;

            // „астный случай v_increment
            Point3d v_increment = Point3d.Origin;
            // The first post is a line m_H along dir from the baseline start; when m_hk > 0 a line
            // of length m_hk is added below it.
            sta_point = m_baseLine.StartPoint + dir * m_H;
            res.Add(new LineSeg3d(m_baseLine.StartPoint, sta_point));

            if (m_hk > 0)
            {
                v_increment = m_baseLine.StartPoint - dir * m_hk;
                res.Add(new LineSeg3d(m_baseLine.StartPoint, v_increment));
            }

            // Left handrail
            Point3d left_point = sta_point - Vector3d.XAxis * lengths.l4;
            // The handrail line runs from l4 left of the post top to len + l5 right of it.
            Point3d right_point = sta_point + Vector3d.XAxis * (lengths.len + lengths.l5);
            res.Add(new LineSeg3d(left_point, right_point));

            if (IsIntermediateElementOn && (m_h1 > 0))
            {
                // The intermediate line lies m_H - m_h1 along dir above the baseline start and
                // spans l6 + len + l7.
                Point3d left_point2 = base_sta_point - Vector3d.XAxis * lengths.l6 + dir * (m_H - m_h1);
                Point3d right_point2 = base_sta_point + Vector3d.XAxis * (lengths.len + lengths.l7) + dir * (m_H - m_h1);
                res.Add(new LineSeg3d(left_point2, right_point2));
            }
            
            // Board
            if (IsBoard)
            {
                // The board is a closed five-point polyline whose last point repeats the first; it
                // is l8 + l9 + len wide and m_board_H high along dir.
                Point3d board_base_left_point = m_baseLine.StartPoint - Vector3d.XAxis * lengths.l8;
                var board_top_left_point = board_base_left_point + dir * m_board_H;
                var board_top_right_point = board_top_left_point + Vector3d.XAxis * (lengths.l8 + lengths.l9 + lengths.len);
                var board_base_right_point = board_top_right_point - dir * m_board_H;

                res.Add(new Polyline3d(new Point3d[] { board_base_left_point, board_top_left_point, board_top_right_point, board_base_right_point, board_base_left_point }));
            }

            // Stand 1
            Point3d sta_point1 = m_baseLine.StartPoint + Vector3d.XAxis * lengths.l1;
            // The stand l1 from the baseline start gets the reserved marker 100001, matching the
            // exact view.
            Point3d sta_fin_pnt1 = sta_point1 + dir * m_H;

            res.Add(new LineSeg3d(sta_point1, sta_fin_pnt1));
            res.Last().GSMarker = 100001;

            if (m_hk > 0)
            {
                v_increment = sta_point1 - dir * m_hk;
                res.Add(new LineSeg3d(sta_point1, v_increment));
            }

            if (lengths.l2 > 0)
            {
                // current_position starts at l1 + l2 and grows by l2 from the second pass on; with
                // m_n = 3 the stands are at l1 + l2, l1 + 2*l2 and l1 + 3*l2.
                Point3d current_position = m_baseLine.StartPoint + Vector3d.XAxis * (lengths.l1 + lengths.l2);
                for (int i = 0; i < m_n; ++i)
                {
                    if (i > 0)
                    {
                        current_position += Vector3d.XAxis * lengths.l2;
                    }

                    // Left stand
                    Point3d sta_point2 = current_position + dir * m_H;
                    res.Add(new LineSeg3d(current_position, sta_point2));

                    if (m_hk > 0)
                    {
                        v_increment = current_position - dir * m_hk;
                        res.Add(new LineSeg3d(current_position, v_increment));
                    }

                }
            }

            // #2 Stand
            if (lengths.l3 > 0)
            {
                // The last stand is placed l3 past the end of the m_n middle steps and gets the
                // reserved marker 300003.
                Point3d sta_point3 = m_baseLine.StartPoint + Vector3d.XAxis * (lengths.l1 + m_n * lengths.l2 + lengths.l3);
                Point3d sta_fin_pnt3 = sta_point3 + dir * m_H;
                res.Add(new LineSeg3d(sta_point3, sta_fin_pnt3));
                res.Last().GSMarker = 300003;

                if (m_hk > 0)
                {
                    v_increment = sta_point3 - dir * m_hk;
                    res.Add(new LineSeg3d(sta_point3, v_increment));
                }
            }

            // Same marker numbering as the exact view: reserved stand markers are kept, the rest
            // are numbered in order.
            int i1 = 0;

            foreach (EntityGeometry geom in res)
            {
                if (geom.GSMarker != 100001 && geom.GSMarker != 300003)
                    geom.GSMarker = i1++;
                dc.DrawGeometry(geom, geom.GSMarker);
            }

        }

        /// <summary>
        /// Returns the up direction for drawing. Vertical stands in the front view take the Y axis
        /// transformed by the matrix MakeRelative builds from _GetTfm() and the identity; otherwise
        /// a mirrored fence in the front view gets the reversed Y axis, and every other case gets
        /// the plain Y axis. The vertical-stand case is checked first, so mirroring is not applied
        /// there.
        /// </summary>
        Vector3d GetYAxisForFrontView()
        {
            Vector3d dir = Vector3d.YAxis;

            if (m_standType == StandTypes.Vertical && m_CurrentView == ViewType.Front)
            {
                // ¬ычисл¤ем помскол¤рное преобразование
                Matrix3d mcs_wcs_tfm = Matrix3d.MakeRelative(_GetTfm(), Matrix3d.Identity);
                dir = dir.TransformBy(mcs_wcs_tfm);
            }
            else if (m_CurrentView == ViewType.Front && IsFenceMirrored())
            {
                dir = -dir;
            }

            return dir;
        }

        /// <summary>
        /// Transforms a copy of the base line by the ECS matrix and reports mirroring when its end
        /// lies left of its start in X; equal X counts as not mirrored.
        /// </summary>
        bool IsFenceMirrored()
        {
            Matrix3d mcs2wcs;
            GetECS(out mcs2wcs);
            LineSeg3d local_line = new LineSeg3d(m_baseLine);
            local_line.TransformBy(mcs2wcs);
            if ((local_line.EndPoint.X - local_line.StartPoint.X) < 0)
                return true;
            return false;
        }

        /// <summary>
        /// Divides every stored length by |cos| of the angle between the up direction and the Y
        /// axis, only for vertical stands in the front view; elsewhere k stays 1. At 60 degrees k =
        /// 0.5, so l1 = 500 becomes 1000.
        /// </summary>
        FenceLengths CalculateLengthsForVerticalStands()
        {
            // Adjust lengths for the front view with vertical stands.
            double k = 1;
            if (m_CurrentView == ViewType.Front && m_standType == StandTypes.Vertical)
            {
                Vector3d dir = GetYAxisForFrontView();
                k = Math.Cos(dir.GetAngleTo(Vector3d.YAxis));
                k = Math.Abs(k);
            }

            return new FenceLengths()
            {
                l1 = m_l1 / k,
                l2 = m_l2 / k,
                l3 = m_l3 / k,
                l4 = m_l4 / k,
                l5 = m_l5 / k,
                l6 = m_l6 / k,
                l7 = m_l7 / k,
                l8 = m_l8 / k,
                l9 = m_l9 / k,
                len = m_L / k
            };
        }

        /// <summary>
        /// Draws the exact side view along the plain Y axis: the handrail and intermediate element
        /// as cross sections at length 0, one stand, the intermediate element cut by the stand
        /// outline, and an optional board beside the stand.
        /// </summary>
        private void DrawFenceSideExact(GeometryBuilder dc)
        {
            List<EntityGeometry> res = new List<EntityGeometry>();
            List<Polyline3d> polys;

            var viewType = GetViewTypeForElement(m_CurrentView, Resources.Strings.FenceHandRail);
            var hangRailGeom = GetStdPartGeom(viewType, Resources.Strings.FenceHandRail, out polys, 0);

            Point3d baseHandRailPoint = m_baseLine.StartPoint + Vector3d.YAxis * m_H;
            Matrix3d handRailTfm = Matrix3d.Displacement(baseHandRailPoint.GetAsVector());

            var standStyle = m_PropsElements[Resources.Strings.FenceHandRail].SectionType;
            bool istWFence = standStyle == KmObject.KmCompositeSectionType.k1AngleDiff
                || standStyle == KmObject.KmCompositeSectionType.k1AngleEqual;

            // The W-fence handrail profile is turned 180 degrees before its bounds are taken, so
            // the bounds and the s shift below refer to the turned profile.
            if (istWFence)
            {
                RotateGeom(hangRailGeom, Math.PI);
            }

            OrthoBounds hangRailBounds = KmUtil.GetOrthoBounds(hangRailGeom);
            // This rectangle of the unplaced handrail bounds is only registered in the contour; it
            // is not used for cutting.
            Polyline3d hangRailCut = Polyline3d.CreateRectangle(hangRailBounds.MinPoint, hangRailBounds.MaxPoint);

            AddGeomToContour(hangRailCut);

            double stand_length = m_H + m_hk;

            // —мещение полок на половину их высоты
            Point3d std_base_len = baseHandRailPoint - hangRailBounds.Direction2 / 2;
            // std_base_len is half of the bounds' Direction2 below the handrail point and
            // std_base_right_point is m_hk below the baseline start; a non-W stand length is the
            // distance between them.
            Point3d std_base_right_point = baseHandRailPoint - Vector3d.YAxis * (m_H + m_hk);

            if (!istWFence)
            {
                stand_length = std_base_right_point.DistanceTo(std_base_len);
            }

            viewType = GetViewTypeForElement(m_CurrentView, Resources.Strings.FenceStand);
            var standGeom = GetStdPartGeom(viewType, Resources.Strings.FenceStand, out polys, stand_length);

            OrthoBounds standBounds = KmUtil.GetOrthoBounds(standGeom);

            // для случа¤ с W-ограждением производим дополнительный сдвиг ручек перил
            if (istWFence)
            {
                var handRail = GetParametricObject(McParametricObject.ViewType.Section, Resources.Strings.FenceHandRail);
                var sparameter = 0.0;
                if (handRail != null)
                {
                    var svalue = handRail.Public.GetOrDefault("s");
                    if (svalue.IsUndefined)
                        svalue = handRail.Protected.GetOrDefault("s");
                    if (!svalue.IsUndefined)
                        sparameter = svalue.AsNumber;
                }
                // The horizontal part moves the point SizeByX/2 - s right of the bounds centre to
                // half the stand's Y size. With SizeByX = 50, s = 5, centre X = 0 and a 60-high
                // stand that is 30 - 20 = 10.
                double x = hangRailBounds.SizeByX / 2 - sparameter;
                Point3d t = hangRailBounds.Center;
                Point3d sshift2 = new Point3d(x + t.X, 0, 0);
                Vector3d sshift = new Point3d(standBounds.SizeByY / 2, 0, 0) - sshift2;

                double x2 = 0;
                // The vertical part moves the point SizeByY/2 - s above the bounds centre to y =
                // 0; with SizeByY = 50, s = 5 and centre Y = 0 the shift is -20, so the total
                // shift here is (10, -20).
                double y = hangRailBounds.SizeByY / 2 - sparameter;
                Point3d t2 = hangRailBounds.Center;
                Point3d sshift3 = new Point3d(x2, y + t2.Y, 0);
                Vector3d sshift4 = Point3d.Origin - sshift3;
                handRailTfm = handRailTfm.PreMultiplyBy(Matrix3d.Displacement(sshift + sshift4));
            }

            foreach (var subpoly in hangRailGeom)
            {
                subpoly.TransformBy(handRailTfm);
            }

            res.AddRange(hangRailGeom);


            // Unlike the front view, the bounds are recomputed after the 90 degree turn, so the
            // cut rectangles match the turned stand.
            RotateGeom(standGeom, Math.PI * 0.5);
            standBounds = KmUtil.GetOrthoBounds(standGeom);

            Polyline3d standCut = Polyline3d.CreateRectangle(standBounds.MinPoint, standBounds.MaxPoint);
            AddGeomToContour(standCut);

            // The stand is moved to m_hk below the baseline start; its bounds move with it to give
            // standCut1, the rectangle used for cutting.
            handRailTfm = Matrix3d.Displacement(std_base_right_point.GetAsVector());

            standBounds = standBounds.TransformBy(handRailTfm);
            foreach (var subpoly in standGeom)
            {
                subpoly.TransformBy(handRailTfm);
            }
            
            res.AddRange(standGeom);

            Polyline3d standCut1 = Polyline3d.CreateRectangle(standBounds.MinPoint, standBounds.MaxPoint);
            AddGeomToContour(standCut1);

            // Intermediate elements
            if (IsIntermediateElementOn && m_h1 > 0)
            {

                // Draw intermediate elements
                viewType = GetViewTypeForElement(m_CurrentView, Resources.Strings.FenceIntermediateElement);

                // The intermediate element section is placed m_h1 below the handrail point.
                List<EntityGeometry> handRailGeomIE = GetStdPartGeom(viewType, Resources.Strings.FenceIntermediateElement, out polys, 0);

                Point3d sta_point2 = baseHandRailPoint -  Vector3d.YAxis * m_h1;
                handRailTfm = Matrix3d.Displacement(sta_point2.GetAsVector());

                foreach (var subpoly in handRailGeomIE)
                {
                    subpoly.TransformBy(handRailTfm);
                }

                McCutter cutter1 = new McCutter();
                // The cut result is added and registered only on s_Ok; on any other status the
                // intermediate element is left out.
                hresult iStat1 = cutter1.Cut(handRailGeomIE, standCut1 );

                if (iStat1 == hresult.s_Ok)
                {
                    ICollection<EntityGeometry> outerGeom = cutter1.GetOuterGeometry();
                    AddGeomToContour(outerGeom.ToList());
                    res.AddRange(outerGeom);
                }
            }

            // Board
            if (m_isBoard)
            {
                double board_thickness = m_boardThickness;

                // The board starts half the stand width right of the baseline start, e.g. 40 for
                // an 80 wide stand, and is m_boardThickness wide and m_board_H high.
                double board_len = standBounds.SizeByX / 2;

                Point3d board_base_left_point = m_baseLine.StartPoint + Vector3d.XAxis * board_len;
                var board_base_right_point = board_base_left_point + Vector3d.XAxis * board_thickness + Vector3d.YAxis * m_board_H;

                var polyline = Polyline3d.CreateRectangle(board_base_left_point, board_base_right_point);
                AddGeomToContour(polyline);
                res.Add(polyline);
            }


            // No markers are reserved in the side view; every piece is numbered in the order it
            // was added.
            int i = 0;
            foreach (EntityGeometry geom in res)
            {
                dc.DrawGeometry(geom, i++);
            }
        }

        /// <summary>
        /// Draws the side view: exact mode goes to DrawFenceSideExact, otherwise a post line with
        /// element symbols from GetElementGeomForCondView, plus a line m_hk below the baseline when
        /// m_hk &gt; 0.
        /// </summary>
        void _DrawFenceSide(GeometryBuilder dc)
        {
            if (m_presentType == KmPresentType.kExact)
            {
                DrawFenceSideExact(dc);
                return;
            }

            List<EntityGeometry> res = new List<EntityGeometry>();

            // sta_dir is half the element size along Y and sets the gap left between post lines
            // and symbols; type_3 display replaces it with Vector3d.Identity.
            var a_sta_sht_h = m_dElementSize;
            Vector3d sta_dir = Vector3d.YAxis * a_sta_sht_h / 2;

            if (m_typeCondDisplay == KmPileInst.TypeConditionalDisplay.type_3)
                sta_dir = Vector3d.Identity;

            Point3d sta_point = Point3d.Origin;
            Point3d v_increment = Point3d.Origin;

            if (m_hk > 0)
            {
                v_increment = m_baseLine.StartPoint - Vector3d.YAxis * m_hk;
                res.Add(new LineSeg3d(v_increment, m_baseLine.StartPoint));
            }

            sta_point = m_baseLine.StartPoint + Vector3d.YAxis * m_H;
            // The handrail symbol is drawn at m_H above the baseline start.
            res.AddRange(GetElementGeomForCondView(sta_point, a_sta_sht_h, Vector3d.YAxis));

            // A middle element is drawn only when it is on and m_h1 is above tolerance. The post
            // line is then split into segments between the element symbols.
            if (IsIntermediateElementOn && Util.FGT(m_h1, 0, KmUtil.dTol))
            {
                // With m_H = 1000, m_h1 = 400 and element size 40, symbols sit at 1000 and 600,
                // and the post lines run from 980 to 620 and from 0 to 580.
                Point3d sta_point2 = sta_point - Vector3d.YAxis * m_h1;
                res.AddRange(GetElementGeomForCondView(sta_point2, a_sta_sht_h, Vector3d.YAxis));
                var sta_fin_pnt3 = sta_point - sta_dir;
                var sta_fin_pnt4 = sta_point2 + sta_dir;
                res.Add(new LineSeg3d(sta_fin_pnt3, sta_fin_pnt4));
                res.Add(new LineSeg3d(m_baseLine.StartPoint, sta_point2 - sta_dir));
            }
            else
            {
                // Without an intermediate element a single line runs from just below the top
                // symbol down to the baseline start.
                res.Add(new LineSeg3d(sta_point - sta_dir, m_baseLine.StartPoint));
            }
            
            int i = 0;
            foreach (EntityGeometry geom in res)
            {
                dc.DrawGeometry(geom, i++);
            }
        }
    }
}
