/*
 * Places rebar clamps interactively from selected bar sections or picked points. The
 * selection-based placement mode works on the centres of the selected sections
 * (GetSectionCenterWithTrimmedOffsetECS). From those centres it builds a convex hull, tests
 * whether all centres lie on a line or on a circle, or splits them into two equal rows for a
 * welded clamp. SetClampType erases any extra bars made for the previous type and creates new
 * ones, copied from the main bar and registered as its property listeners. The linear mode runs a
 * state loop over first point, second point, anchor direction and contour selection, and it
 * reshapes the same segment on every mouse move. Anchor angles and knot invert flags are set
 * together, so any change to one is followed by recomputing the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using static McKM.Resources.Strings;


namespace McKM
{
    partial class RfBarInstance
    {
        #region Fields

        #endregion Fields

        #region Class ClampFromSelectionPlacementMode

        /// <summary>
        /// Класс режима создания скобы на основе выделенных объектов.
        /// </summary>
        private partial class ClampFromSelectionPlacementMode
        {
            #region Enums

            /// <summary>
            /// Numbering starts at 1, so the six members take the values 1 to 6 and zero is not a
            /// defined clamp type.
            /// </summary>
            private enum ClampType
            {
                Welded = 1,
                Open,
                Closed,
                Torsion,
                Arc,
                ClosedArc,
            }

            #endregion Enums

            #region Static Methods

            /// <summary>
            /// Построить список точек, формирующих выпуклый многоугольник, описывающий секции.
            /// </summary>
            /// <param name="sections"></param>
            /// <returns>Каркас.</returns>
            private static List<RfBarInstance> GetConvexHull(List<RfBarInstance> sections)
            {
                // With four or fewer sections no hull is computed: the caller gets a copy of the
                // input in its own order.
                if (sections.Count <= 4)
                    return new List<RfBarInstance>(sections);

                var points = new List<Tuple<RfBarInstance, Point3d>>();
                // Each section is paired with its centre so the hull can be built on coordinates
                // and still return sections. Only X and Y are used below, so Z is ignored.
                points.AddRange(sections.Select(sec => Tuple.Create(sec, sec.GetSectionCenterWithTrimmedOffsetECS())));
                // Points are sorted by X, then by Y for points with equal X; the
                // chain needs a sorted sweep to give a consistent hull.
                points = points.OrderBy(t => t.Item2.X).ThenBy(t => t.Item2.Y).ToList();

                // This is a monotone-chain hull. H has room for 2n entries because the lower and
                // upper chains together can hold every point once, plus the repeated start point.
                var n = sections.Count;
                var k = 0;
                var H = new Tuple<RfBarInstance, Point3d>[2 * n];

                // Build lower hull
                for (var i = 0; i < n; i++)
                {
                    // A CrossZ of zero or less means no left turn, so the previous point is
                    // dropped. Collinear points are therefore discarded, and only corner sections
                    // stay in the hull.
                    while (k >= 2 && CrossZ(H[k - 2].Item2, H[k - 1].Item2, points[i].Item2) <= 0)
                        k--;
                    H[k++] = points[i];
                }

                // Build upper hull
                for (int i = n - 2, t = k + 1; i >= 0; i--)
                {
                    while (k >= t && CrossZ(H[k - 2].Item2, H[k - 1].Item2, points[i].Item2) <= 0)
                        k--;
                    H[k++] = points[i];
                }

                // The last entry repeats the first sorted point, which closes the chain, so it is
                // cut off. The result runs lower chain left to right, then upper chain right to
                // left.
                Array.Resize(ref H, k - 1);

                return H.Select(t => t.Item1).ToList();
            }

            /// <summary>
            /// Расчитывает ориентированную площадь параллелограмма.
            /// </summary>
            /// <param name="O">Точки</param>
            /// <param name="A">Точки</param>
            /// <param name="B">Точки</param>
            /// <returns></returns>
            private static double CrossZ(Point3d O, Point3d A, Point3d B) =>
                (A.X - O.X) * (B.Y - O.Y) - (A.Y - O.Y) * (B.X - O.X);

            /// <summary>
            /// Всели секции лежат на одной линии.
            /// </summary>
            /// <param name="sections"></param>
            /// <param name="tol"></param>
            /// <returns></returns>
            private static bool IsAllOnLine(List<RfBarInstance> sections, Tolerance tol)
            {
                // With zero, one or two sections there is nothing to contradict, so the answer is
                // true.
                if (sections.Count < 3)
                    return true;

                // The reference line passes through the first two centres, and every later centre
                // is tested against it within the given tolerance.
                var line = new Line3d(sections[0].GetSectionCenterWithTrimmedOffsetECS(), sections[1].GetSectionCenterWithTrimmedOffsetECS());

                for (int i = 2; i < sections.Count; i++)
                {
                    if (!line.IsOn(sections[i].GetSectionCenterWithTrimmedOffsetECS(), tol))
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Установить анкера на основе угол между точкой и предыдущей.
            /// </summary>
            /// <param name="clamp"></param>
            /// <param name="clampType"></param>
            private static void UpdateAnkersAngles(RfBarInstance clamp, ClampType clampType, bool bClockwice)
            {
                // Welded clamps keep the anchors set by FixAnkersForWeldedClamp, so nothing here
                // may overwrite them.
                if (clampType == ClampType.Welded) return;

                // Anchors are rebuilt from the knots first, so the angles set below land on
                // anchors that match the current shape.
                clamp.UpdateAnkersByKnots();

                var first = clamp.GetKnot(0);
                var last = clamp.GetLastKnot();

                if (first == null || last == null) return;

                // The two ends always get opposite half-turn angles, and the direction flag
                // decides which end gets r180.
                if (bClockwice)
                {
                    clamp.LeftAnker.AnkerAngle = StandardAnkerAngle.r180;
                    clamp.RightAnker.AnkerAngle = StandardAnkerAngle.rM180;
                }
                else
                {
                    clamp.LeftAnker.AnkerAngle = StandardAnkerAngle.rM180;
                    clamp.RightAnker.AnkerAngle = StandardAnkerAngle.r180;
                }

                var isTorsion = clampType == ClampType.Torsion;
                // Torsion clamps never invert their end knots, and other types invert them only
                // when the direction is anticlockwise.
                var invert = !bClockwice && !isTorsion;

                first.SetInvert(invert);
                if (isTorsion)
                {
                    // For torsion both overhangs come from the first knot's offset, read after its
                    // invert flag has been set. For example, an offset of 20 gives 20·2 + 100 =
                    // 140 on each end.
                    var offset = first.GetActualOffset() * 2 + 100;
                    clamp.LeftAnker.Overhang = offset;
                    clamp.RightAnker.Overhang = offset;
                }
                last.SetInvert(invert);
            }

            /// <summary>
            /// Все секции лежат на окружности.
            /// </summary>
            /// <param name="sections"></param>
            /// <returns></returns>
            private static bool IsAllSectionsOnCircle(List<RfBarInstance> sections)
            {
                // The circle comes from GetOverlapArc. When it returns null, no circle fits the
                // sections and the answer is false.
                var arcCircle = GetOverlapArc(sections);
                if (arcCircle == null)
                    return false;

                foreach (var indSection in sections)
                {
                    var pntIndCenter = indSection.GetSectionCenterWithTrimmedOffsetECS();
                    // Every centre must lie on that arc within KmUtil.Tol, so one stray section
                    // rejects the whole set.
                    if (!arcCircle.IsOn(pntIndCenter, KmUtil.Tol))
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Проверить есть ли возможность создать сварную скобу по выделенным секциям.
            /// </summary>
            /// <param name="sections"></param>
            /// <returns></returns>
            private static bool CanCreateWeldedClamp(List<RfBarInstance> sections) =>
                CanCreateWeldedClamp(sections, out var left, out var right);

            /// <summary>
            /// Both out lists stay null whenever the method returns false. When it returns true,
            /// left and right have equal length and are sorted along the chosen split line, so
            /// left[i] and right[i] face each other.
            /// </summary>
            private static bool CanCreateWeldedClamp(List<RfBarInstance> sections, out List<RfBarInstance> left, out List<RfBarInstance> right)
            {
                left = null;
                right = null;

                if (sections == null || sections.Count == 0)
                    return false;

                // Welded clamps pair every section with one opposite it, so an odd count can never
                // be split.
                if (sections.Count % 2 != 0)
                    return false;

                // The centre of the bounding box of all section centres is the pivot for both
                // trial split lines.
                var bBlock = BoundBlock.Merge(sections.Select
                    (sec => sec.GetSectionCenterWithTrimmedOffsetECS()).ToArray());

                // The first trial splits the sections with a line along X through the pivot, which
                // separates them into rows on either side.
                SplitByLine(new Line3d(bBlock.Center, Vector3d.XAxis), sections, out var line1Left,
                    out var line1Right);

                // Equal counts on both sides are the only condition for a split to be usable.
                var isParallelX = line1Left.Count == line1Right.Count;

                SplitByLine(new Line3d(bBlock.Center, Vector3d.YAxis), sections, out var line2Left,
                    out var line2Right);

                var isParallelY = line2Left.Count == line2Right.Count;

                // If neither the X-direction split nor the Y-direction split halves the set
                // evenly, no welded clamp can be built.
                if (!isParallelX && !isParallelY)
                    return false;

                // An unusable split keeps double.MaxValue as its spread, so it can never win the
                // comparison below.
                var sizeLeft = double.MaxValue;
                if (isParallelX)
                {
                    var boundL = BoundBlock.Merge(line1Left.Select
                        (sec => sec.GetSectionCenterWithTrimmedOffsetECS()).ToArray(), false);
                    var boundR = BoundBlock.Merge(line1Right.Select
                        (sec => sec.GetSectionCenterWithTrimmedOffsetECS()).ToArray(), false);

                    // The spread of a split is the widest extent of either half across the split
                    // line. It is zero when each half lies on one straight row.
                    sizeLeft = Math.Max(boundL.SizeByY, boundR.SizeByY);
                }

                var sizeTop = double.MaxValue;
                if (isParallelY)
                {
                    var boundL = BoundBlock.Merge(line2Left.Select
                        (sec => sec.GetSectionCenterWithTrimmedOffsetECS()).ToArray(), false);
                    var boundR = BoundBlock.Merge(line2Right.Select
                        (sec => sec.GetSectionCenterWithTrimmedOffsetECS()).ToArray(), false);

                    sizeTop = Math.Max(boundL.SizeByX, boundR.SizeByX);
                }

                // The split with the smaller spread wins, and ties go to the X-direction split.
                // For example, centres at (0,0), (100,0), (0,50) and (100,50) give zero spread for
                // both splits, so the rows along X are used.
                if (sizeTop < sizeLeft)
                {
                    left = line2Left;
                    right = line2Right;
                }
                else
                {
                    left = line1Left;
                    right = line1Right;
                }

                return true;
            }

            private static void SplitByLine(Line3d line, List<RfBarInstance> sections, out List<RfBarInstance> left,
                out List<RfBarInstance> right)
            {
                // The side of each section is decided by the sign of its offset from the line
                // projected on this perpendicular.
                var perpendicular = line.Direction.GetPerpendicularVector();
                var pnt = line.PointOnLine;

                left = new List<RfBarInstance>();
                right = new List<RfBarInstance>();

                // Offsets are cached so each centre is computed once for both the side test and
                // the sort. Because Dictionary.Add is used, a section listed twice makes this loop
                // throw.
                var cachedDirs = new Dictionary<RfBarInstance, Vector3d>();
                foreach (var sect in sections)
                    cachedDirs.Add(sect, sect.GetSectionCenterWithTrimmedOffsetECS() - pnt);

                foreach (var sec in sections)
                {
                    // A non-negative projection sends the section to the left list, so sections
                    // exactly on the line count as left.
                    if (Util.FGE(perpendicular.DotProduct(cachedDirs[sec]), 0))
                    {
                        left.Add(sec);
                    }
                    else
                    {
                        right.Add(sec);
                    }
                }

                var vDir = line.Direction;
                // Both halves are ordered by position along the line direction, which lines up
                // opposite sections by index.
                left = left.OrderBy(sec => vDir.DotProduct(cachedDirs[sec])).ToList();
                right = right.OrderBy(sec => vDir.DotProduct(cachedDirs[sec])).ToList();
            }
            #endregion Static Methods

            #region Methods

            /// <summary>
            /// Задать тип создаваемой скобы.
            /// </summary>
            /// <param name="clType"></param>
            /// <returns></returns>
            private bool SetClampType(ClampType clType, List<RfBarInstance> sections)
            {
                // Asking for the type already in use changes nothing and returns false, and the
                // existing extra bars are kept.
                if (clType == m_currentClampType) return false;

                // Extra bars from the previous type are erased and their listener links cleared
                // before any new type is checked. So if the welded check below fails, those bars
                // are already gone and the current type stays as it was.
                foreach (var clamp in m_listAddedClamps)
                    clamp.DbEntity.Erase();

                m_listAddedClamps.Clear();

                m_rfBar.ClearPropertiesListeners();

                switch (clType)
                {
                    case ClampType.Welded:
                    {
                        if (!CanCreateWeldedClamp(sections, out var left, out var right))
                            return false;

                        // One extra bar is made per section pair plus one more. With four sections
                        // split 2 and 2, three bars are added and the main bar makes four, enough
                        // to close a rectangle.
                        CreateAdditionalClamps(left.Count+1);

                        // The main bar runs along the whole left row, and the first extra bar runs
                        // along the right row in reverse order.
                        SetSectionsForWeldedClamp(m_rfBar, left[0], left.Last());
                        SetSectionsForWeldedClamp(m_listAddedClamps[0], right.Last(), right[0]);

                        // Each remaining extra bar links one facing pair. The first pair is drawn
                        // from right to left and the others from left to right.
                        for (var i = 0; i < left.Count; i++)
                        {
                            RfBarInstance s1, s2;
                            if (i == 0)
                            {
                                s1 = right[i];
                                s2 = left[i];
                            }
                            else
                            {
                                s1 = left[i];
                                s2 = right[i];
                            }

                            SetSectionsForWeldedClamp(m_listAddedClamps[i + 1], s1, s2);
                        }

                        break;
                    }

                    case ClampType.ClosedArc:
                    case ClampType.Closed:
                    case ClampType.Open:
                    case ClampType.Torsion:
                    case ClampType.Arc:
                    {
                        // Only the double option adds a second bar for non-welded types. Otherwise
                        // the main bar is the only one.
                        if (m_bDouble)
                            CreateAdditionalClamps(1);
                        break;
                    }
                }

                // The cached section order is cleared because it belongs to the previous clamp
                // type.
                m_sortedSections.Clear();

                m_currentClampType = clType;

                return true;
            }

            /// <summary>
            /// Each new bar starts as a copy of the main bar and is added to the main bar's
            /// document. It is excluded from the jig and recorded in m_listAddedClamps so that the
            /// next SetClampType can erase it.
            /// </summary>
            private void CreateAdditionalClamps(int count)
            {
                var host = m_rfBar.RfMetaObj;
                var group = host?.HostGroup;
                // ReSharper disable once ForCanBeConvertedToForeach
                for (int i = 0; i < count; i++)
                {
                    var clamp = new RfBarInstance();
                    clamp.Set(m_rfBar);
                    clamp.m__bInPlaceMode = true;

                    m_rfBar.DbEntity.Document.AddObject(clamp.DbEntity);
                    m_listAddedClamps.Add(clamp);

                    // As a properties listener of the main bar, the clamp is tied to it by the
                    // same link that SetClampType clears.
                    m_rfBar.AddPropertiesListener(clamp);

                    m_jig.ExcludeObject(clamp.ID);
                }

                // The inspector is pointed back at the main bar after the copies are made, so
                // property edits go through the main bar.
                InputJig.PropertyInpector.SetSource(m_rfBar);
            }

            #endregion Methods
            
            /// <summary>
            /// Replaces all points of the bar with a two-point segment between the two section
            /// centres. Each end knot is then snapped to its section's radius and ID.
            /// </summary>
            private static void SetSectionsForWeldedClamp(RfBarInstance clamp, RfBarInstance sect1, RfBarInstance sect2)
            {
                clamp.RemoveAllPoints();
                clamp.AddPoint(sect1.GetSectionCenterWithTrimmedOffsetECS());
                clamp.AddPoint(sect2.GetSectionCenterWithTrimmedOffsetECS());

                var firstKnot = clamp.GetKnot(0);
                var lastKnot = clamp.GetLastKnot();
                if (firstKnot != null)
                {
                    firstKnot.SetSnapedBarRadius(sect1.Radius);
                    firstKnot.SetSnapedBarId(sect1.ID);
                }

                if (lastKnot != null)
                {
                    lastKnot.SetSnapedBarRadius(sect2.Radius);
                    lastKnot.SetSnapedBarId(sect2.ID);
                }

                FixAnkersForWeldedClamp(clamp);

                var prop = clamp.GetProperty("CutMode");
                // CutMode is looked up by name and set to welded rounding only if the bar exposes
                // that property.
                prop?.SetValue((int) CutModeRoundingType.Welded);
            }

            /// <summary>
            /// Welded ends get no bend angle. Instead, each end extends past its knot by the knot
            /// offset plus a margin.
            /// </summary>
            private static void FixAnkersForWeldedClamp(RfBarInstance clamp)
            {
                clamp.LeftAnker.AnkerAngle = StandardAnkerAngle.None;
                clamp.RightAnker.AnkerAngle = StandardAnkerAngle.None;

                var firstKnot = clamp.GetKnot(0);
                var lastKnot = clamp.GetLastKnot();

                // Diameters up to 10 get a fixed margin of 15, and larger ones get 1.5 times the
                // diameter. For example, a diameter of 16 gives 24.
                var delta = Util.FLE(clamp.Diameter, 10) ? 15 : clamp.Diameter * 1.5;
                if (firstKnot != null)
                    clamp.LeftAnker.Overhang = firstKnot.GetActualOffset() + delta;
                if (lastKnot != null)
                    clamp.RightAnker.Overhang = lastKnot.GetActualOffset() + delta;

                clamp.DbEntity.Update();
            }

        }

        #endregion Class ClampFromSelectionPlacementMode

        #region Class LinearClampPlacementMode

        /// <summary>
        /// Класс режима создания прямолинейной части скобы.
        /// </summary>
        private class LinearClampPlacementMode
        {
            #region Enums

            /// <summary>
            /// Режимы создания.
            /// </summary>
            private enum CmdMode
            {
                FirstPoint,

                SecondPoint,

                /// <summary>
                /// Выбор направления ансеров для скобы
                /// </summary>
                AnkersDirection,


                /// <summary>
                /// Создание скобы сложного контура.
                /// </summary>
                Polyline,
            }

            #endregion Enums

            #region Fields

            /// <summary>
            /// Command IDs start at 1, and OnCommand ignores any lower ID.
            /// </summary>
            private const int STRAIGTHT_CMD_ID = 1;
            private const int INCLINED_CMD_ID = 2;
            private const int POLYLINE_CMD_ID = 3;

            /// <summary>
            /// InputJig.
            /// </summary>
            private readonly InputJig m_jig;

            /// <summary>
            /// Скоба.
            /// </summary>
            private readonly RfBarInstance m_rfBar;

            /// <summary>
            /// Текущий режим.
            /// </summary>
            private CmdMode m_currrMode;

            /// <summary>
            /// Инверсная сторона ансеров.
            /// </summary>
            private bool m_bAnkInvert;

            /// <summary>
            /// This one segment is reused as the base shape through every step of point input and
            /// preview.
            /// </summary>
            private readonly LineSeg3d m_line = new LineSeg3d();
            /// <summary>
            /// Straight is the starting choice, and it decides which option the pin command bar
            /// marks as current.
            /// </summary>
            private bool m_bStraight = true;

            #endregion Fields

            #region Constructors

            public LinearClampPlacementMode(RfBarInstance bar)
            {
                m_jig = new InputJig();
                m_rfBar = bar;
            }

            #endregion Constructors

            #region Methods

            public void RunMode()
            {
                // The length is read before the bend mode and anchor angles change, so that a
                // user-entered length can be restored afterwards.
                var length = m_rfBar.Length;

                m_rfBar.NodeBend = NodeBendMode.Rounding;

                UpdateAnkersAngles();

                if (s_bLengthInitByUser)
                    m_rfBar.SetLength(length);

                // Устанавливаем источник свойств для свойств инспектора
                InputJig.PropertyInpector.SetSource(m_rfBar);

                RunModeInternal();
            }

            private void RunModeInternal()
            {
                var ids = new List<McObjectId>();

                // View instances of the bar's host group and the bar itself are excluded so that
                // point picks never hit the object being placed.
                foreach (var vi in m_rfBar.HostGroup.GetViewsInstancesByDoc(null, true, true))
                    ids.Add(vi.ID);

                ids.Add(m_rfBar.ID);

                m_jig.ExcludeObjects(ids);

                m_rfBar.Projection = RfProjectionView.Front;

                // When the length is entered by the user, the bar is placed by
                // LengthInitByUserPlace and the loop starts at anchor direction. Any result other
                // than s_Ok erases the bar.
                if (s_bLengthInitByUser)
                {
                    var lengthInputResult = m_rfBar.LengthInitByUserPlace(m_jig);
                    m_currrMode = CmdMode.AnkersDirection;

                    if (lengthInputResult != hresult.s_Ok)
                    {
                        m_rfBar.DbEntity.Erase();
                        return;
                    }
                }
                else
                {
                    // A selection of exactly two sections presets the segment and skips straight
                    // to anchor direction. Otherwise m_line keeps its default and the loop starts
                    // at the first point.
                    if (TryCreateFromSelection())
                        m_currrMode = CmdMode.AnkersDirection;

                    m_rfBar.SetBaseShape(m_line);
                }

                // Each pass resets the handlers and command bar for the current mode. A command
                // can then switch the mode and the loop reruns with the new prompt.
                InputResult ir;
                string prompt;
                do
                {
                    prompt = Rf_SpecNextNode;
                    ir = null;

                    m_jig.OnCommand = OnCommand;
                    m_jig.MouseMove = null;
                    UpdateCommands();

                    switch (m_currrMode)
                    {
                        case CmdMode.FirstPoint:
                            {
                                m_jig.MouseMove = OnSelectFirstPointMouseMove;
                                ir = m_jig.GetPoint(prompt);
                                if (ir.Result == InputResult.ResultCode.Normal)
                                {
                                    var pnt = ir.Point;

                                    // Both ends are set to the picked point, so the segment has
                                    // zero length until the second point arrives.
                                    var radius = 0.0;
                                    McObjectId id;
                                    var isSnapToCircle = IsSnapToCircle(ir, ref radius, ref pnt, out id);

                                    m_line.StartPoint = pnt;
                                    m_line.EndPoint = pnt;

                                    // When the pick snapped to a bar circle, the first knot
                                    // records that bar's radius and ID along with the snapped
                                    // point.
                                    if (isSnapToCircle)
                                    {
                                        var firstKnot = m_rfBar.GetKnot(0);
                                        if (firstKnot != null)
                                        {
                                            firstKnot.SetSnapedBarRadius(radius);
                                            firstKnot.SetSnapedBarId(id, pnt);
                                        }
                                    }

                                    m_currrMode = CmdMode.SecondPoint;
                                }

                                break;
                            }
                        case CmdMode.SecondPoint:
                            {
                                m_jig.MouseMove = OnSelectSecondPointMouseMove;
                                // The start point is passed as the base, which lets the prompt
                                // rubber-band from it, while the mouse-move handler reshapes the
                                // bar live.
                                ir = m_jig.GetPoint(prompt, m_line.StartPoint);
                                if (ir.Result == InputResult.ResultCode.Normal)
                                {
                                    SetSecondPoint(ir);
                                    m_currrMode = CmdMode.AnkersDirection;
                                }
                                break;
                            }
                        case CmdMode.AnkersDirection:
                            {
                                m_jig.MouseMove = OnSelectDirectionMouseMove;
                                ir = m_jig.GetPoint(SpecifyAnkersDirection);

                                // In pin mode both a normal pick and a cancel end placement and
                                // keep the bar. In other modes a cancel at this step erases the
                                // bar.
                                if (m_rfBar.PlaceMode == BarPlaceMode.Pin)
                                {
                                    if (ir.Result == InputResult.ResultCode.Normal || ir.Result == InputResult.ResultCode.Cancel)
                                        return;
                                }
                                else
                                {
                                    if (ir.Result == InputResult.ResultCode.Normal)
                                        return;

                                    if (ir.Result == InputResult.ResultCode.Cancel)
                                    {
                                        m_rfBar.DbEntity.Erase();
                                        return;
                                    }
                                }

                                break;
                            }
                        case CmdMode.Polyline:
                            {
                                m_jig.MouseMove = null;
                                // The command bar is emptied while a contour is being selected.
                                m_jig.SetCommands("");
                                ir = m_jig.SelectObject(Rf_SpecifyBarContour);

                                // A failed or cancelled selection, an unacceptable curve, or a
                                // failed SetBaseShape each returns at once without erasing the
                                // bar.
                                if (ir.Result != InputResult.ResultCode.Normal)
                                    return;

                                var curv = GetCurveFromInputResult(ir, out _);

                                if (!IsAcceptableCurve(curv))
                                    return;

                                if (!m_rfBar.SetBaseShape(curv))
                                    return;

                                // After the contour becomes the base shape, the anchors are
                                // rebuilt from its knots and the loop goes on to choose anchor
                                // direction.
                                m_rfBar.UpdateAnkersByKnots();

                                m_rfBar.DbEntity.Update();
                                m_currrMode = CmdMode.AnkersDirection;

                                break;
                            }
                    }
                } while (ir != null && ir.Result != InputResult.ResultCode.Cancel && ir.Result != InputResult.ResultCode.Cancel);

                // Reached when a prompt is cancelled outside the anchor step, and the unfinished
                // bar is erased.
                m_rfBar.DbEntity.Erase();
            }

            private bool TryCreateFromSelection()
            {
                // Only a selection that yields exactly two bar sections is used. Their centres
                // become the segment ends.
                var bars = GetBarSections(McObjectManager.SelectionSet.CurrentSelection);

                // только 2 секции
                if (bars.Count != 2)
                    return false;

                m_line.StartPoint = bars[0].GetSectionCenterWithTrimmedOffsetECS();
                m_line.EndPoint = bars[1].GetSectionCenterWithTrimmedOffsetECS();

                m_rfBar.SetBaseShape(m_line);
                var firstKnot = m_rfBar.GetKnot(0);
                // A two-point base shape has exactly two knots, so index 1 is the last knot.
                var lastKnot = m_rfBar.GetKnot(1);

                firstKnot.SetSnapedBarRadius(bars[0].Radius);
                firstKnot.SetSnapedBarId(bars[0].ID);

                lastKnot.SetSnapedBarRadius(bars[1].Radius);
                lastKnot.SetSnapedBarId(bars[1].ID);

                m_rfBar.UpdateAnkersByKnots();
                UpdateAnkersAngles();

                return true;
            }

            private void UpdateCommands()
            {
                m_jig.OnCommand = OnCommand;

                var bc = m_jig.BuildCommand();

                // The contour option is offered only before the first point is picked.
                if (m_currrMode == CmdMode.FirstPoint)
                    bc.Add(POLYLINE_CMD_ID, Polyline);

                // Pin mode adds the straight and inclined options and marks the current one as the
                // default.
                if (m_rfBar.PlaceMode == BarPlaceMode.Pin)
                {
                    var defValue = m_bStraight ? STRAIGTHT_CMD_ID : INCLINED_CMD_ID;
                    bc.State(0, defValue);
                    bc.Add(STRAIGTHT_CMD_ID, Straight, "S");
                    bc.Add(INCLINED_CMD_ID, Inclined, "I");
                }

                bc.Complete();
            }

            private void OnCommand(object sender, CommandEventArgs e)
            {
                // Continue is set to false so the pending point prompt ends and the loop rebuilds
                // for the new state.
                e.Continue = false;
                if (e.CommandID < STRAIGTHT_CMD_ID)
                    return;

                if (e.CommandID == POLYLINE_CMD_ID)
                {
                    m_currrMode = CmdMode.Polyline;
                    return;
                }

                if (e.CommandID == STRAIGTHT_CMD_ID)
                    m_bStraight = true;
                else if (e.CommandID == INCLINED_CMD_ID)
                    m_bStraight = false;

                var firstKnot = m_rfBar.GetKnot(0);
                var lastKnot = m_rfBar.GetLastKnot();

                if (firstKnot == null || lastKnot == null)
                    return;

                // Если выбрана прямая скоба, то анкер устанавливаем как был, иначе - инвертированный
                firstKnot.SetInvert(m_bStraight ? lastKnot.Invert : !lastKnot.Invert);

                UpdateAnkersAngles();
            }

            /// <summary>
            /// Called both for the final click and on every mouse move, so the bar follows the
            /// cursor. The last knot takes whatever radius and ID IsSnapToCircle produced.
            /// </summary>
            private void SetSecondPoint(InputEventArgs e)
            {
                var point = e.Point;

                var radius = 0.0;
                McObjectId id;
                IsSnapToCircle(e, ref radius, ref point, out id);

                m_line.EndPoint = point;
                m_rfBar.SetBaseShape(m_line);

                var lastKnot = m_rfBar.GetLastKnot();
                if (lastKnot != null)
                {
                    lastKnot.SetSnapedBarRadius(radius);
                    lastKnot.SetSnapedBarId(id, point);
                }

                m_rfBar.UpdateAnkersByKnots();

                // The entity is redrawn only when the reshaping actually changed it, which avoids
                // needless updates on each mouse move.
                if (m_rfBar.DbEntity.IsModified)
                    m_rfBar.DbEntity.Update();
            }

            /// <summary>
            /// Обработчик перемещения мыши при выборе первой точки.
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void OnSelectFirstPointMouseMove(object sender, InputEventArgs e)
            {
                RfUtil.OnSelectView(e.Point);
            }

            /// <summary>
            /// Обработчик перемещения мыши при выборе второй точки.
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void OnSelectSecondPointMouseMove(object sender, InputEventArgs e)
            {
                SetSecondPoint(e);
            }

            /// <summary>
            /// Обработчик перемещения мыши для определения инверсной стороны ансеров.
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void OnSelectDirectionMouseMove(object sender, InputEventArgs e)
            {
                Point3dOnCurve ponc;
                // The cursor is projected onto the base shape. The side it lies on is the sign of
                // the perpendicular to the curve's tangent at that point dotted with the offset to
                // the cursor.
                var ob = m_rfBar.GetBaseShapeECSPolyline();
                ob.GetClosestPointTo(e.Point, out ponc, KmUtil.Tol);
                var dem = ponc.Deriv(1).GetPerpendicularVector().DotProduct(e.Point - ponc.Pnt3d);

                var bInv = dem > 0;
                SetAnkersInvert(bInv);
                if (m_rfBar.DbEntity.IsModified)
                    m_rfBar.DbEntity.Update();
            }

            /// <summary>
            /// Установить направление ансеров.
            /// </summary>
            /// <param name="value">Инвертировать.</param>
            /// <returns></returns>
            private bool SetAnkersInvert(bool value)
            {
                // The knots are flipped only when the side actually changes. Because SetInvert
                // toggles each knot's current flag, repeating a flip with the same value would
                // undo it.
                if (value == m_bAnkInvert)
                    return false;

                foreach (var knot in m_rfBar.GetKnots())
                {
                    knot.SetInvert(!knot.Invert);
                }

                UpdateAnkersAngles();
                m_bAnkInvert = value;
                return true;
            }

            /// <summary>
            /// Установить анкера на основе угол между точкой и предыдущей.
            /// </summary>
            private void UpdateAnkersAngles()
            {
                // Bent ends default to quarter turns, and pin mode uses half turns.
                var normAngle = StandardAnkerAngle.r90;
                var invAngle = StandardAnkerAngle.rM90;

                if (m_rfBar.PlaceMode == BarPlaceMode.Pin)
                {
                    normAngle = StandardAnkerAngle.r180;
                    invAngle = StandardAnkerAngle.rM180;
                }

                var firstKnot = m_rfBar.GetKnot(0);
                var lastKnot = m_rfBar.GetLastKnot();

                // The two ends read the flags in mirror fashion: an inverted first knot gets the
                // inverse angle, while an inverted last knot gets the normal one. So in pin mode
                // with no inverted knots the left anchor is r180 and the right is rM180.
                m_rfBar.LeftAnker.AnkerAngle = (firstKnot != null && firstKnot.Invert) ? invAngle : normAngle;
                m_rfBar.RightAnker.AnkerAngle = (lastKnot != null && lastKnot.Invert) ? normAngle : invAngle;
            }

            #endregion Methods
        }

        #endregion Class LinearClampPlacementMode
    }
}
