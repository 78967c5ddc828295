/*
 * Builds a 3D polyline interactively through an InputJig. StartBuilding subscribes the command and
 * mouse-move handlers, then runs SelectPoly, which rebuilds the context menu and asks for a point
 * on each pass until the polyline closes or ResultProcessing stops the loop. Each picked point
 * starts the polyline or adds a line or arc segment, chosen by the shared fields m_selectionType,
 * m_arcType, m_arcRadius and m_threePoints. Mouse movement sends a cloned polyline with a trial
 * segment to the cursor through the Drawing event. Arc2dBuilder computes the tangent, three-point
 * and fixed-radius arcs.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
    /// <summary>
    /// Построитель полимколиний
    /// </summary>
    public class PolylineBuilder
    {
        #region Моя грязь

        #region Делегаты и события

        /// <summary>
        /// Событие при отрисовке полилинии
        /// </summary>
        public event DrawingHandler Drawing;

        /// <summary>
        /// Строитель построения полилинии
        /// </summary>
        public delegate void DrawingHandler(Polyline3d poly);

        #endregion

        #region Константы

        /// <summary>
        /// Тип команды
        /// </summary>
        private enum CommandType { Line = 1, Arc = 2 }
        /// <summary>
        /// Current segment mode. Menu commands 1 and 2 set it, and AddSegment and ClosePolyline
        /// read it. SetCommands also passes it as the menu state, so 1 and 2 double as menu IDs.
        /// </summary>
        private CommandType m_selectionType = CommandType.Line;

        /// <summary>
        /// Тип построения арки
        /// </summary>
        private enum ArcBuildingType { Default = 3, Radius = 4, TreePoints = 5 }
        /// <summary>
        /// Arc sub-mode. Commands 1 and 2 reset it to Default, and commands 3 and 4 choose Radius
        /// or TreePoints. It returns to Default after a three-point arc is finished and when the
        /// loop is closed.
        /// </summary>
        private ArcBuildingType m_arcType = ArcBuildingType.Default;
        /// <summary>
        /// Set only by GetArcRadius, which never returns a value of zero or less. Until command 3
        /// is used it stays 0, and CreateArcSegment then builds no radius arc.
        /// </summary>
        private double m_arcRadius; // радиус, задаваемый пользователем
        #endregion

        #region Основная логика построения

        /// <summary>
        /// ломанная, основа для дальнейшего построения
        /// </summary>
        private Polyline3d m_mainPoly;

        /// <summary>
        /// Редактируемая полилиния
        /// </summary>
        public Polyline3d Polyline => m_mainPoly;

        /// <summary>
        /// временная полилиния для предпросмотра
        /// </summary>
        private Polyline3d m_tempPoly;

        /// <summary>
        /// jig построителя
        /// </summary>
        private InputJig m_jig;

        /// <summary>
        /// Три точки для построителя арки
        /// </summary>
        private List<Point3d> m_threePoints;

        /// <summary>
        /// Счетчик сегментов в полилинии
        /// </summary>
        private int CountPolySegments => m_mainPoly?.Segments.Count ?? 0;

        /// <summary>
        /// true - первая точка ломанной
        /// </summary>
        private bool bIsFirstPoint = true;

        /// <summary>
        /// Запоминание первой точки
        /// </summary>
        private Point3d m_firstPoint = Point3d.Origin;

        /// <summary>
        /// Конструктор построителя ломанной
        /// </summary>
        public PolylineBuilder()
        {
            // Replaced by a new polyline at the first picked point. Until then this empty instance
            // only answers the segment and point counts in SetCommands and SelectPoly.
            m_mainPoly = new Polyline3d();
            m_tempPoly = new Polyline3d();
            m_jig = new InputJig();
        }

        /// <summary>
        /// Запуск строителя ломанной
        /// </summary>
        public void StartBuilding()
        {
            // Cleared on every start so a half-collected three-point arc does not carry over.
            m_threePoints = new List<Point3d>();
            m_jig.OnCommand += OnCommand;
            m_jig.MouseMove += MouseMove;

            // Runs the point loop; StartBuilding returns when that loop ends.
            SelectPoly();
        }

        /// <summary>
        /// Обработка команд из контекстного меню
        /// </summary>
        void OnCommand(object sender, CommandEventArgs e)
        {
            // Cleared for every command, even when the sender is not an InputJig.
            e.Continue = false;
            if (!(sender is InputJig jig))
                return;

            // These IDs are the ones registered in SetCommands.
            switch (e.CommandID)
            {
                case 1:
                    m_selectionType = CommandType.Line;
                    m_arcType = ArcBuildingType.Default;
                    break;
                case 2:
                    m_selectionType = CommandType.Arc;
                    m_arcType = ArcBuildingType.Default;
                    break;
                case 3:
                    m_arcType = ArcBuildingType.Radius;
                    // The radius is asked for at the moment the option is chosen, not at the next
                    // click.
                    m_arcRadius = GetArcRadius(m_jig);
                    break;
                case 4:
                    m_arcType = ArcBuildingType.TreePoints;
                    break;
                case 5:
                    ClosePolyline(m_mainPoly);
                    break;
            }
        }

        /// <summary>
        /// Получение радиуса при построении арки
        /// </summary>
        double GetArcRadius(InputJig jig)
        {
            double radius;
            while (true)
            {
                // Repeats until the text parses as a positive number under the current culture.
                // For example "abc", "0" or "-5" show the notification and ask again, while "2.5"
                // returns 2.5.
                radius = -1;
                if (double.TryParse(jig.GetText("Введите радиус", false), out radius) && radius > 0)
                    break;

                McContext.ShowNotification("Введите корректное значение");
            }

            return radius;
        }

        /// <summary>
        /// Установка меню
        /// </summary>
        void SetCommands()
        {
            InputJig.CommandBuilder build = m_jig.BuildCommand();
            // The menu is rebuilt from scratch on each pass so its items follow the current mode
            // and segment count.
            build.Reset();

            build.Add(1, Resources.Strings.LineSegment, "LineSegment");
            build.Add(2, Resources.Strings.Arc, "Arc");

            if (m_selectionType == CommandType.Arc)
            {
                // A radius arc takes its direction from the last segment, so the option needs at
                // least one segment.
                if (m_mainPoly.Segments.Count > 0)
                    build.Add(3, Resources.Strings.SpecifyRadius, "SpecifyRadius");

                build.Add(4, Resources.Strings.ThreePoints, "ThreePoints");
            }

            // Closing is offered only from two segments, that is three vertices, upward.
            if (m_mainPoly.Segments.Count > 1)
                build.Add(5, Resources.Strings.CloseTheLoop, "CloseTheLoop");

            build.State(-1, (int)m_selectionType);

            build.Complete();
        }

        /// <summary>
        /// Бессконечное построение полилинии
        /// </summary>
        void SelectPoly()
        {
            InputResult res;
            do
            {
                // Closing happens inside OnCommand (command 5) while a point is being requested;
                // the next pass ends the loop here.
                if (m_mainPoly.Closed)
                    break;

                SetCommands();

                // After the first vertex, the last vertex is passed to GetPoint together with the
                // prompt.
                if (m_mainPoly.Points.Count > 0)
                {
                    var pnt = m_mainPoly.Points.Last();
                    res = m_jig.GetPoint(Resources.Strings.SpecifyPoint, pnt);
                }
                else
                {
                    res = m_jig.GetPoint(Resources.Strings.SpecifyPoint);
                }
            }
            while (ResultProcessing(res));
        }

        /// <summary>
        /// Обработка результата запроса
        /// </summary>
        bool ResultProcessing(InputResult res)
        {
            // Normal points are processed and the loop continues. Cancel ends it, and any other
            // result code also returns true, so the point is asked for again.
            if (res.Result == InputResult.ResultCode.Normal)
            {
                ProcessNormalResult(res.Point);
            }
            else if (res.Result == InputResult.ResultCode.Normal)
                return false;
            else if (res.Result == InputResult.ResultCode.Cancel)
            {
                // After cancelling, Polyline returns null and CountPolySegments gives 0.
                m_mainPoly = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// нормальная обработка результата
        /// </summary>
        void ProcessNormalResult(Point3d pnt)
        {
            //если это первая точка
            if (bIsFirstPoint)
            {
                m_mainPoly = new Polyline3d();
                m_firstPoint = pnt;
                m_mainPoly.Vertices.AddVertex(m_firstPoint);
                bIsFirstPoint = false;
                return;
            }

            //Если выбрано построение арки по 3 точкам
            if (m_selectionType == CommandType.Arc && m_arcType == ArcBuildingType.TreePoints)
            {
                // The first click in three-point mode stores the start vertex and the clicked
                // middle point. No segment is added until the third point is clicked.
                if (m_threePoints.Count == 0)
                    m_threePoints.Add(m_mainPoly.Vertices.Last().Point);

                // With first vertex A and clicks M then E, the list grows from [A, M] to [A, M,
                // E]. Only then does AddSegment build the arc A–M–E through TreePointsArcHandler
                // case 3.
                m_threePoints.Add(pnt);
                if (m_threePoints.Count == 3)
                    AddSegment(pnt, m_mainPoly);

                // After the arc is added, the next arc click falls back to a tangent arc, and the
                // list is emptied for the next three-point arc.
                if (m_threePoints.Count == 3)
                {
                    m_arcType = ArcBuildingType.Default;
                    m_threePoints = new List<Point3d>();
                }
            }
            else
                AddSegment(pnt, m_mainPoly);
        }

        /// <summary>
        /// Добавление сегмента
        /// </summary>
        void AddSegment(Point3d pnt, Polyline3d poly)
        {
            // Stays null when a builder declines, for example a tangent arc straight back along
            // the last direction; nothing is added then.
            Curve3d seg = null;
            switch (m_selectionType)
            {
                case CommandType.Line:
                    seg = CreateLineSegment(poly.Vertices.Last().Point, pnt);
                    break;
                case CommandType.Arc:
                    seg = CreateArcSegment(pnt, poly);
                    break;
            }

            if (seg != null)
                poly.AddGeometry(seg);
        }

        /// <summary>
        /// Создание сегмента
        /// </summary>
        Curve3d CreateLineSegment(Point3d startPnt, Point3d endPnt)
        {
            return new LineSeg3d(startPnt, endPnt);
        }
        /// <summary>
        /// Chooses the arc construction from m_arcType alone, using the stored m_arcRadius and
        /// m_threePoints.
        /// </summary>
        Curve3d CreateArcSegment(Point3d pnt, Polyline3d poly, List<Point3d> threePnts = null, double radius = 0)
        {
            switch (m_arcType)
            {
                case ArcBuildingType.Default:
                    return Arc2dBuilder.CreateDefaultArc(pnt, poly);
                case ArcBuildingType.TreePoints:
                    return TreePointsArcHandler(pnt, poly);
                case ArcBuildingType.Radius:
                    if (m_arcRadius <= 0)
                        return null;
                    return Arc2dBuilder.CreateRadiusArc(m_arcRadius, pnt, poly);
            }
            return null;
        }

        /// <summary>
        /// Закрытие полилинии
        /// </summary>
        void ClosePolyline(Polyline3d poly)
        {
            // In arc mode a tangent arc back to the start point is added first. The polyline is
            // marked closed even when that arc comes back null.
            switch (m_selectionType)
            {
                case CommandType.Line:
                    poly.SetClosed(true);
                    break;
                case CommandType.Arc:
                    m_arcType = ArcBuildingType.Default;
                    AddSegment(poly.StartPoint, poly);
                    poly.SetClosed(true);
                    break;
            }
        }

        /// <summary>
        /// Обработка сегмента построенного по 3 точкам
        /// </summary>
        Curve3d TreePointsArcHandler(Point3d pnt, Polyline3d poly)
        {
            if (m_threePoints == null)
                m_threePoints = new List<Point3d>();

            // Also called by the mouse-move preview. Case 0 then stores the start vertex and draws
            // nothing, and the click handler's own Count == 0 check is skipped later. Case 1
            // previews a straight line from the start, case 2 previews an arc through the stored
            // points and the cursor, and case 3 builds the final arc.
            switch (m_threePoints.Count)
            {
                case 0:
                    m_threePoints.Add(m_mainPoly.Vertices.Last().Point);
                    break;
                case 1:
                    return CreateLineSegment(m_threePoints[0], pnt);
                case 2:
                    return Arc2dBuilder.CreateThreePointsArc(new List<Point3d>(m_threePoints) { pnt });
                case 3:
                    return Arc2dBuilder.CreateThreePointsArc(m_threePoints);
            }
            return null;
        }

        #endregion

        #region Предварительный просмотр построения

        /// <summary>
        /// Обработка движения мыши
        /// </summary>
        void MouseMove(object sender, InputEventArgs args)
        {
            // Before the first vertex exists there is nothing to extend.
            if (bIsFirstPoint)
                return;

            // The trial segment goes onto a clone, so the preview leaves m_mainPoly unchanged. It
            // runs through the same AddSegment path as a real click.
            m_tempPoly = m_mainPoly.Clone() as Polyline3d;
            if (m_tempPoly != null)
            {
                AddSegment(args.Point, m_tempPoly);
                Drawing?.Invoke(m_tempPoly);
            }
        }

        #region Построители

        public static class Arc2dBuilder
        {

            /// <summary>
            /// Создания дуги сопряжением
            /// </summary>
            public static Curve3d CreateDefaultArc(Point3d pnt, Polyline3d poly)
            {
                // Tangent arc: the angle θ between the tangent at the last point and the chord to
                // pnt gives bulge tan(θ/2), which is a sweep of 2θ. With tangent +X and chord
                // (1,1), θ = π/4 and bulge ≈ 0.414, so the arc is a quarter circle.
                Tolerance tol = KmUtil.Tol;
                Point3d start = poly.Points.LastPoint;

                Vector3d vec1 = pnt - start;

                Vector3d startDerv = default;
                // Without a derivative, such as with a single vertex, the X axis is used as the
                // incoming direction.
                if (!poly.GetFirstDeriv(start, ref startDerv, tol))
                    startDerv = Vector3d.XAxis;

                Vector3d normal = vec1.CrossProduct(startDerv);
                int direction = (int)RfUtil.SignD(normal.Z);

                double flatAngle = startDerv.GetAngleTo(vec1);
                // At θ = π the cursor lies straight behind the tangent and no tangent arc exists.
                if (KmUtil.Equ(flatAngle, Math.PI))
                    return null;

                double bulge = Math.Tan(flatAngle / 2f);
                // -normal is tangent × chord, the normal of the plane that holds both.
                return CircArc3d.MakeArcWithBulge(start, pnt, -normal, bulge, KmUtil.Tol);
            }

            /// <summary>
            /// Проверка пересечения
            /// </summary>
            static bool IsPolyIntersectCurve(Polyline3d poly, Curve3d curve)
            {
                // Splits the curve at 0.1, and only the second piece is tested against the
                // polyline.
                curve.GetSplitCurves(0.1, out Curve3d first, out Curve3d second);

                if (poly.IntersectWith(second, out List<Point3d> intersections))
                    return true;
                return false;
            }

            /// <summary>
            /// Построение 3х точечной дуги
            /// </summary>
            public static Curve3d CreateThreePointsArc(List<Point3d> threePnts)
            {
                // Returns null for a null list or fewer than three points; the points are used in
                // order as start, middle and end.
                if (threePnts == null || threePnts.Count < 3)
                    return null;

                return new CircArc3d(threePnts[0], threePnts[1], threePnts[2]);
            }

            /// <summary>
            /// Построение арки заданного радиуса
            /// </summary>
            public static Curve3d CreateRadiusArc(double radius, Point3d userPoint, Polyline3d poly)
            {
                Vector3d lastPolySegVec = default;
                var lastPolyPoint = poly.EndPoint;
                // Radius arc: the centre lies at the given radius from the last vertex, along the
                // perpendicular from the tangent line toward the user point, so the arc starts
                // tangent to the last segment.
                poly.GetFirstDeriv(lastPolyPoint, ref lastPolySegVec);

                //Точка на линии последенего сгмента, ближайшая к координатам пользователя
                var lastPointOnLine = new Line3d(lastPolyPoint, lastPolySegVec).ClosestPointTo(userPoint);

                //Вектор соединяющий точку с линией и указанную пользователем точку
                Vector3d pntlinePntUserVec = userPoint - lastPointOnLine;

                //Точка центра будущей арки - лежит по нормали на удалении радиуса
                Point3d archCenter = lastPolyPoint + pntlinePntUserVec.Normal * radius;


                Vector3d lastPolyPntUserPntVec = userPoint - lastPolyPoint;
                //Нормаль к плоскости
                var normal = lastPolySegVec.CrossProduct(lastPolyPntUserPntVec);

                var startAngle = 0;
                // The tangent-to-chord angle is half the central angle, hence angle * 2. With end
                // (0,0), tangent +X, user point (1,1) and radius 2, the centre is (0,2), angle is
                // π/4, and π/2 is passed.
                var angle = lastPolySegVec.GetAngleTo(lastPolyPntUserPntVec, normal);

                // -pntlinePntUserVec points from the centre back to the last vertex, which is
                // where the zero start angle begins.
                return new CircArc3d(archCenter, normal, -pntlinePntUserVec, radius, startAngle, angle * 2);
            }

        }
        #endregion
        #endregion

        #endregion
    }
}
