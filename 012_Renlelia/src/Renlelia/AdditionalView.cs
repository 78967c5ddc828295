/*
 * Builds an extra drawing view that is projected onto a section plane through a cut line the user
 * draws. Place picks a base view and turns its projection plane by the view's Angle property.
 * BuildSectionPlane then takes two points for the cut line and stands a plane on it along the UCS
 * Z axis. Place maps that plane into the base view's frame, creates a child view projected onto it
 * and adds it to the document. SelectViewPosition then drags that view along the plane's normal,
 * flipping its projection as the cursor crosses the plane. All steps share the instance fields,
 * and the jig made in BuildSectionPlane is reused later, so this order must hold.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Mc3D;
using Pelvira.Graphics;
using Pelvira.Units;
using System.Drawing;
using System.Windows.Forms;
using Renlelia;
using Multicad.Customization;


namespace Renlelia {
    public class AdditionalView {
        /// <summary>
        /// Вид, на котором нужно построить дополнительный вид
        /// </summary>
        DrawingView baseView;
        /// <summary>
        /// Плоскость расположения вида
        /// </summary>
        Plane3d baseViewPlane;
        /// <summary>
        /// Позиция плоскости расположения вида
        /// </summary>
        Point3d baseViewPosition;
        /// <summary>
        /// Первая точка линии разреза(утолщенного штриха)
        /// </summary>
        Point3d firstPoint;
        /// <summary>
        /// Вторая точка линии разреза(утолщенного штриха)
        /// </summary>
        Point3d secondPoint;
        /// <summary>
        /// Объект «перетаскивания» точек
        /// </summary>
        InputJig jig;
        /// <summary>
        /// Линия разреза
        /// </summary>
        Line3d slicingLine;
        /// <summary>
        /// Линия сгиба
        /// </summary>
        Plane3d sectionPlane;
        /// <summary>
        /// Видимый вид
        /// </summary>
        DrawingView view;
        /// <summary>
        /// Линия, вдоль которой должен располагаться вид
        /// </summary>
        Line3d axisLine;
        /// <summary>
        /// Плоскость исходного вида
        /// </summary>
        Plane3d originalProjPlane;
        /// <summary>
        /// Скорректированный угол для установки плоскости сечения
        /// </summary>
        double corrSectionLineAngle;
        /// <summary>
        /// Плоскость сечения.
        /// </summary>
        Plane3d resSectionPlane;


        public bool Place() {
            McObjectId id = McObjectManager.SelectObject(Renlelia.Properties.Resources.selectView, DrawingView.TypeID);
            baseView = id.GetObjectOfType<DrawingView>();
            if ((object)baseView == null) return false;
            // Automatic recalculation is turned off so that the projection plane set below is kept
            // rather than derived from the view direction.
            baseView.AutoCalcProjPlaneByViewDirection = false;
            baseViewPlane = baseView.ViewPlane; // Плоскость вида
            baseViewPosition = baseViewPlane.PointOnPlane; // Точка центра текущего вида
            Plane3d projPlane = baseView.ProjPlane; // Проекционная плоскость
            // Повернуть на угол вида. Угол вида задается относительно вертикальной оси вида.
            Matrix3d rotateMatrix = Matrix3d.Rotation(
                Convert.ToDouble(baseView.DbEntity.ObjectProperties.GetValueEx("Angle",0.0)), 
                projPlane.Normal, 
                baseView.CenterPointOf3dEnts
                );
            // The rotation is about the projection normal, through the centre of the 3D content. A
            // missing Angle gives the default 0.0, which leaves the plane unchanged. This change
            // to the base view is undone only by the caller's undo point if a later step fails.
            projPlane.TransformBy(rotateMatrix);
            baseView.ProjPlane = projPlane;
            // Выбрать точку, через которую проходит линия сечения
            if (!BuildSectionPlane()) return false;
            // Создать линию на оси.
            axisLine = new Line3d(sectionPlane.PointOnPlane, sectionPlane.Normal);
            // Построить временный видовой экран
            view = baseView.CreateChildView(DrawingView.ViewDirectionType.TopLeft,null);
            if ((object)view == null) return false;
            view.AutoCalcProjPlaneByViewDirection = false;
            // Развернуть вид вдоль линии сгиба
            Point3d p0 = baseView.CenterPointOf3dEnts; // Точка начала координат ВЭ по ГОСТу
            Point3d pv = new Point3d(); Vector3d vx = new Vector3d(); Vector3d vy = new Vector3d();
            projPlane.GetCoordSystem(ref pv, ref vx, ref vy);
            // m1 maps world X, Y and Z onto the rotated projection plane's X, Y and their cross
            // product, pivoting at p0. m2 shifts by the offset from the base view centre to p0,
            // and the two are combined into m for the section plane.
            Matrix3d m1 = Matrix3d.AlignCoordinateSystem(
                p0, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                p0, vx, vy, vx.CrossProduct(vy)
                );
            Matrix3d m2 = Matrix3d.MakeTranslation(p0 - baseViewPosition);
            Matrix3d m = m2.PreMultiplyBy(m1);
            resSectionPlane = new Plane3d(sectionPlane);
            double scale = baseView.DbEntity.DScale;
            // Only the plane's origin is scaled about the base view centre, and its axes are kept.
            // With DScale 2, an origin 10 units from the centre moves to 20 units. A scale within
            // 1e-6 of 1 skips this step.
            if (Util.FNE(scale, 1, 1e-6)) {
                Matrix3d m3 = Matrix3d.Scaling(scale, baseViewPlane.PointOnPlane);
                Point3d p = new Point3d(); Vector3d vxr = new Vector3d(); Vector3d vyr = new Vector3d();
                resSectionPlane.GetCoordSystem(ref p, ref vxr, ref vyr);
                p = p.TransformBy(m3);
                resSectionPlane = resSectionPlane.Set(p, vxr, vyr);
            }
            resSectionPlane.TransformBy(m);
            // This copy is taken before the rotation below, so that
            // ProjectToAxisLineAndHandleSecPlaneNormal can rebuild the flipped orientation from
            // it.
            originalProjPlane = new Plane3d(resSectionPlane);
            // Определение угла поворота линии сечения для создания видового экрана. 
            Plane3d viewPlane = view.ViewPlane;
            Point3d vcp = new Point3d(); Vector3d vDred = new Vector3d(); Vector3d vDc = new Vector3d();
            viewPlane.Get(ref vcp, ref vDred, ref vDc);
            Vector3d diff = slicingLine.Direction;
            // This is the signed angle from the cut-line direction to the child view's X axis,
            // measured about its view-plane normal. It is reused for the flipped orientation.
            corrSectionLineAngle = diff.GetAngleTo(vDred, viewPlane.Normal);
            // Установка плоскости сечения и ВЭ на нее.
            Matrix3d mRot = Matrix3d.Rotation(Math.PI + corrSectionLineAngle, resSectionPlane.Normal, resSectionPlane.PointOnPlane); // Перевернуть проекционную плоскость
            // Turning by π plus that angle gives the projection the view keeps while the cursor is
            // on the negative side of the section plane.
            resSectionPlane.TransformBy(mRot);
            view.ProjPlane = resSectionPlane;
            // If adding fails, Place returns false and the caller's undo also reverts the base
            // view's rotated projection plane.
            if (!view.DbEntity.AddToCurrentDocument()) return false;
            jig.ExcludeObject(view.ID);
            return SelectViewPosition();
        }

        /// <summary>
        /// Построить плоскость сечения
        /// </summary>
        /// <returns></returns>
        private bool BuildSectionPlane() {
            // The jig is created here and used afterwards by Place and SelectViewPosition, so this
            // method must run before them.
            jig = new InputJig(); // объект для общения с пользователем
            using (McTransientGraphics mcTransientGraphics = new McTransientGraphics()) {
                // A cancelled first pick returns before the try block, when nothing has been drawn
                // yet.
                InputResult res = jig.GetPoint("Выберите первую точку");
                if (res.Result != InputResult.ResultCode.Ok)
                    return false;
                firstPoint = res.Point;
                try {
                    // While the second point is chosen, each mouse move redraws the rubber line
                    // from the first point to the cursor.
                    jig.MouseMove = (x, y) => DrawSlicingLine(mcTransientGraphics, y.Point);
                    res = jig.GetPoint("Выберите вторую точку");
                    if (res.Result != InputResult.ResultCode.Ok)
                        return false;
                    secondPoint = res.Point;
                    // Coincident points give the line no direction, so they end the command.
                    if (firstPoint.IsEqualTo(secondPoint, Pelvira.Mc3D.Service.Tol3d))
                        return false;
                    // Отрезок для плоскости сечения
                    slicingLine = new Line3d(firstPoint, secondPoint);
                    // Точка для плоскости сечения
                    Point3d planePoint = slicingLine.ClosestPointTo(baseViewPosition).OrthoProject(baseViewPlane);
                    // Текущая пользовательская СК
                    Matrix3d ucs = McDocumentsManager.GetActiveDoc().UCS;
                    Vector3d perpZUcsAx = Vector3d.ZAxis; // Ось z пользовательской
                    perpZUcsAx = perpZUcsAx.TransformBy(ucs);
                    // The normal is perpendicular to both UCS Z and the cut line, so the plane
                    // contains the line and stands upright on the UCS XY plane. For example, with
                    // UCS Z = (0,0,1) and a line along (1,0,0), the normal is (0,1,0).
                    Vector3d sheetOutZVec = perpZUcsAx.CrossProduct(slicingLine.Direction);
                    // Плоскость которая перпендикулярна видовой плоскости
                    sectionPlane = new Plane3d(planePoint, sheetOutZVec);
                    return true;
                } finally {
                    // The preview is cleared on every exit from the try block, including cancelled
                    // or failed picks.
                    mcTransientGraphics.HideAll();
                }
            }
        }

        private bool SelectViewPosition() {
            using (McTransientGraphics mcTransientGraphics = new McTransientGraphics()) {
                // The loop repeats only when the picked point lies on the section plane; a pick
                // that is not Ok ends the command with false.
                while (true) {
                    InputResult res;
                    try {
                        // Событие на перемещение мышки
                        jig.MouseMove = (x, y) => DrawAxisLineAndSectionPlane(mcTransientGraphics, y.Point);
                        res = jig.GetPoint("Выберите положение дополнительного вида");
                        if (res.Result != InputResult.ResultCode.Ok)
                            return false;
                        Point3d newPnt;
                        if (ProjectToAxisLineAndHandleSecPlaneNormal(res.Point, out newPnt)) {
                            return true;
                        }
                    } finally {
                        mcTransientGraphics.HideAll();
                    }
                }
            }
        }

        /// <summary>
        /// Спроецировать точку на линию оси и обработать нормаль к линии сечения
        /// </summary>
        /// <returns>true - удалось сделать, false - исключение</returns>
        private bool ProjectToAxisLineAndHandleSecPlaneNormal(Point3d pnt, out Point3d res) {
            // The view origin is the cursor's closest point on the axis line, so the view only
            // slides along the section plane's normal.
            res = axisLine.ClosestPointTo(pnt);
            double tol = Pelvira.Mc3D.Service.Tol3d.EqualPoint;
            // Resetting to the unflipped plane first keeps repeated mouse moves from stacking
            // rotations.
            view.ProjPlane = resSectionPlane;
            double lenProjLine = sectionPlane.SignedDistanceTo(pnt); // Расстояние точки до плоскости сгиба.
            // A cursor on the section plane gives no side to project to, so false is returned and
            // the view is not moved.
            if (Util.FEQ(lenProjLine, 0, tol)) return false;
            double oldScale = -1;
            if (Util.FEQ(oldScale, 0, tol)) oldScale = 0;
            // With oldScale at -1, newScale is minus lenProjLine, so the flip below runs when the
            // point is on the normal side. A distance of 5 gives -5 and flips; -5 gives 5 and
            // keeps the plane set above.
            double newScale = (oldScale == 0) ? 1 : oldScale * lenProjLine;
            if (lenProjLine != 0 && newScale < 0) {
                // Временный ВЭ теперь будет находится по другую сторону плоскости сгиба
                // Переворачивать её на Period/2
                Plane3d newProjPlane = new Plane3d(originalProjPlane);
                double n = corrSectionLineAngle;
                if (lenProjLine > 0) {
                    Point3d p = new Point3d(); Vector3d oldDirX = new Vector3d();Vector3d oldDirY = new Vector3d();
                    newProjPlane.Get(ref p, ref oldDirX, ref oldDirY);
                    // Negating X while keeping Y reverses the plane's normal, mirroring the
                    // projection before it is turned by corrSectionLineAngle.
                    newProjPlane = newProjPlane.Set(p, -oldDirX,oldDirY);
                }
                else {
                    n += Math.PI;
                }
                Matrix3d mRot = Matrix3d.Rotation(n, newProjPlane.Normal, newProjPlane.PointOnPlane); // Перевернуть проекционную плоскость
                newProjPlane.TransformBy(mRot);
                view.ProjPlane = newProjPlane;
            }
            if (lenProjLine != 0)
                oldScale = lenProjLine;
            SetViewPlanePosition(view, res);
            return true;
        }

        private void SetViewPlanePosition(DrawingView drawingView, Point3d pos) {
            drawingView.TryModify(4);
            Point3d cpView = new Point3d(); Vector3d dredDirView = new Vector3d(); Vector3d cnlDirView = new Vector3d();
            // Only the axes are read from the current view plane, and the origin is replaced by
            // pos, so the view moves without turning.
            drawingView.ViewPlane.GetCoordSystem(ref cpView, ref dredDirView, ref cnlDirView);
            drawingView.ViewPlane = view.ViewPlane.Set(pos, dredDirView, cnlDirView);
            drawingView.DbObject.Update();
        }

        /// <summary>
        /// Нарисовать линию, по которой разрез
        /// </summary>
        /// <param name="mcTransientGraphics"></param>
        /// <param name="point"></param>
        private void DrawSlicingLine(McTransientGraphics mcTransientGraphics, Point3d point) {
            // Each call clears the previous segment first, so only one rubber line is visible.
            mcTransientGraphics.HideAll();
            EntityGeometry entGeom = new EntityGeometry(new LineSeg3d(firstPoint, point));
            mcTransientGraphics.Show(entGeom);
        }

        /// <summary>
        /// Нарисовать линию оси и линию плоскости сечения
        /// </summary>
        /// <param name="mcTransientGraphics"></param>
        /// <param name="point"></param>
        private void DrawAxisLineAndSectionPlane(McTransientGraphics mcTransientGraphics, Point3d point) {
            mcTransientGraphics.HideAll();
            Point3d pnt;
            // Besides drawing, this call moves the view. When the cursor lies on the section
            // plane, nothing is shown after the clear.
            if (ProjectToAxisLineAndHandleSecPlaneNormal(point, out pnt)) {
                // The red segment runs from the section plane's point to the view's position on
                // the axis, and the cut line is shown with it in green.
                EntityGeometry ent = new LineSeg3d(sectionPlane.PointOnPlane, pnt);
                ent.Color = Color.Red;
                ent.LineType = 6;
                EntityGeometry ent2 = slicingLine;
                ent2.Color = Color.Green;
                ent2.LineType = 5;
                List<EntityGeometry> ents = new List<EntityGeometry>();
                ents.Add(ent);
                ents.Add(ent2);
                mcTransientGraphics.Show(ents);
            }
        }

        /// <summary>
        /// This repeatedly creates a further child of view that follows the cursor, until a pick is
        /// not Ok. It returns false in every case.
        /// </summary>
        private bool PlaceChildView() {
            InputResult res;
            do {
                DrawingView drawingView = view.CreateChildView(DrawingView.ViewDirectionType.TopLeft, null);
                jig.MouseMove = (x, y) => SetViewPlanePosition(drawingView, y.Point);
                res = jig.GetPoint("Выберите положение дополнительного вида");
            } while (res.Result == InputResult.ResultCode.Ok);

            return false;
        }

        private bool SetDirectionType(DrawingView drawingView, Point3d pos) {
            return true;
        }
    }

    public class AdditionalViewCommand {
        public static void Place2dAddView() {
            // Everything Place changes is kept when it succeeds and rolled back by Undo when any
            // step returns false.
            using (McUndoPoint undo = new McUndoPoint()) {
                undo.Start();
                AdditionalView command = new AdditionalView();
                if (command.Place())
                    undo.Stop();
                else
                    undo.Undo();
            }
        }
    }
}
