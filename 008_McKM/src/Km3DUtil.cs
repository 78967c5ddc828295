/*
 * Interactive 3D input helpers, written as extension methods on InputJig, that measure a signed
 * distance along an axis or between two picked points, measure an angle from cursor movement or
 * from two vectors given by four points, pick planar face geometry or a plane, and choose which
 * end of a profile lies nearer a picked point. Each method swaps its own handler into
 * input.MouseMove for the duration of a prompt. That handler writes a captured local (rDistance,
 * rAngle, the points array) and may draw preview graphics; the code after the prompt reads that
 * local to build the result. Results come back through out parameters plus an int that is one of
 * the Input* constants or a menu command id. TransientGraphicsEx manages named groups of preview
 * geometry on one McTransientGraphics. KmObjectInfo gathers the transforms, end points and section
 * bounds of a profile or plate instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Objects;
using Pelvira.Symbols;
using Pelvira.Units;

using Pelvira.DatabaseServices.StandardObjects;
using System.Windows;
using Pelvira.Runtime;
using Mc3D = Pelvira.Mc3D;

namespace McKM
{
    /// <summary>
    /// Stateless: every call keeps its tracking state in locals captured by the MouseMove closures
    /// it installs, so calls share nothing beyond the InputJig passed in.
    /// </summary>
    internal static class Km3dUtil
    {
        /// <summary>
        /// The same int return value carries either one of these codes or a menu command id.
        /// SelectPlane depends on its own menu ids 1 to 3 being positive and these codes being
        /// negative to tell a mode switch from the end of input.
        /// </summary>
        public const int InputOK    = -1,       // пользователь завершил ввод числом, точкой (или пустым вводом, если это разрешено параметром inputOptions)
                         InputDone  = -2,       // пользователь завершил ввод клавишами [Shift]+[Enter]
                         InputCancel= -3,       // операция прервана (Escape)
                         InputError = -4;       // некорректные исходные данные

        /// <summary>
        /// Ввод растояния, который возвращает результат InputResult
        /// </summary>
        /// <param name="input">Экземпляр объекта ввода, если не указан, то будет создаться новый. 
        /// Объект можно создать в программе заранее, а передать в эту функцию, чтобы он был доступен при установке предлагаемых настроек ввода (также InputResult) </param>
        /// <param name="prompt">Строка с предложением ввода</param>
        /// <param name="ptStart">Точка от которой по шаблону (вектору) vDirection измеряется расстояние, при этом расстояние является знакопеременным (проекция на вектор)</param>
        /// <param name="vDirection">Вектор, направление которого порежеляет официальное положительное расстояние, из контрольной точки ptStart вычисляется проекция в это направление</param>
        /// <param name="distanceCallback">Callback, получающий точку, вектор направления и измеренное расстояние</param>
        /// <param name="inputOptions">Опции ввода числа</param>
        /// <param name="defaultValue">Предлагаемое по умолчанию значение числа</param>
        /// <param name="distance">[Выходной параметр] Результирующее число</param>
        /// <param name="inputResult">[Выходной параметр] Состояние потока ввода</param>
        /// <returns>Идентификатор команды меню или -1 (Ок), -2([Shift]+[Enter]), -3(Escape), -4(Ошибка)</returns>
        public static int GetDistance(this InputJig input, string prompt,
                                                   Point3d ptStart,
                                                   Vector3d? vDirection,
                                                   Action<Point3d, Vector3d, double> distanceCallback,
                                                   Input3dOptions inputOptions,
                                                   double defaultValue,
                                                   out double distance,
                                                   out InputResult inputResult)
        {
            // Only the Command branch below overwrites distance, so Cancel, Enter and Shift+Enter
            // all come back with distance still equal to defaultValue.
            distance = defaultValue;
            inputResult = null;

            // Because the extension parameter is passed by value, a jig created here is local to
            // this call and never reaches the caller.
            if (input == null)
                input = new InputJig();
            input.For3d = true;

            // The caller's handler is saved so it can be put back right after each prompt,
            // whichever way the loop ends.
            EventHandler<InputEventArgs> oldMouseMove = input.MouseMove;

            // The default is shown in parentheses after the prompt. A value within KmUtil.dTol of
            // zero is printed as "0". Otherwise it is formatted as a decimal millimetre length
            // with two places and trailing zeros suppressed. If that formatting fails, the value
            // rounded to two places is printed instead, for example 7.126 becomes 7.13.
            string defValue = string.Empty;
            if (Util.FEQ(defaultValue, 0.0, KmUtil.dTol))
                defValue = "0";
            else
                if (!UnitUtils.Lin2Str(defaultValue, out defValue,
                                       Name.Millimeters, Name.Millimeters, LinearMode.Decimal, 2, LinearSuppressZero.SuppTrail, DisplayFormat.WithoutSpaces))
                defValue = Util.ObjectToString(Math.Round(defaultValue, 2));

            // With no direction there is no axis, so the cursor point is used unprojected, and the
            // distance is its plain length from ptStart, which is never negative.
            Line3d axis = vDirection.HasValue ? new Line3d(ptStart, vDirection.Value) : null;
            // Written by the MouseMove closure on every accepted move and read after the prompt
            // returns, so a picked point yields the last distance tracked before the pick.
            double rDistance = 0.0;
            // Maps each cursor position to a point, on the axis when there is one, then derives
            // the signed distance from ptStart and reports it through distanceCallback.
            EventHandler<InputEventArgs> mouseMove = (s, e) =>
            {
                // Moves already rejected by the jig leave rDistance and the callback untouched.
                if (!e.Accept)
                    return;

                Point3d pt;
                // A computed e.Point is projected perpendicularly onto the axis. A raw cursor
                // point gives no depth, so a line through e.RawPoint along the view-plane normal
                // is built, and the point of the axis closest to that line is taken. This way the
                // screen cursor slides along the axis.
                if (e.Computed)
                {
                    pt = e.Point;
                    if (axis != null)
                        pt = axis.ClosestPointTo(e.Point);
                }
                else
                {
                    pt = e.RawPoint;
                    if (axis != null)
                        new Line3d(e.RawPoint, e.ViewPlane.Normal).ClosestPointTo(axis, out pt, KmUtil.Tol);
                }

                // Sign example: ptStart at the origin, vDirection (1,0,0), tracked point
                // (-30,0,0). vectDir is (-30,0,0), which is not codirectional with vDirection, so
                // rDistance is -30. At ptStart itself the length is 0, so the sign does not
                // matter.
                Vector3d vectDir = pt - ptStart;

                // Расстояние положительно, если точка смещена по направлению vDirection, иначе - отрицательно
                rDistance = (!vDirection.HasValue || vectDir.IsCodirectionalTo(vDirection.Value)) ? vectDir.Length : -vectDir.Length;

                // The callback receives ptStart, the unit vector from ptStart toward the tracked
                // point, and the signed distance. For negative distances that unit vector points
                // against vDirection.
                if (distanceCallback != null)
                    distanceCallback(ptStart, vectDir.GetNormal(), rDistance);
            };

            // Repeats the prompt for typed text that does not parse, for Enter or Shift+Enter that
            // inputOptions does not allow, and for any result code not handled below. Every other
            // outcome returns.
            for (;;)
            {
                // The tracking handler is active only while the jig waits for input. Restoring the
                // saved one immediately afterwards means it is back in place on every return from
                // the loop.
                input.MouseMove = mouseMove;
                // The jig's own distance prompt is given ptStart as its base point; the text shown
                // is the prompt followed by the formatted default in parentheses.
                inputResult = input.GetDistance(string.Format("{0} ({1})", prompt, defValue), ptStart);
                input.MouseMove = oldMouseMove;
                // A Command result counts as finished input. Empty UserInput is taken as a picked
                // point, so the last tracked signed distance is used. Non-empty text is a typed
                // value.
                if (inputResult.Result == InputResult.ResultCode.Command)
                {
                    string cmd = input.GetCommand().UserInput;
                    if (string.IsNullOrEmpty(cmd))
                        distance = rDistance;
                    else
                    {
                        // Text that KmUtil.ObjectToDouble cannot parse sends control back to the
                        // prompt instead of returning.
                        if (!KmUtil.ObjectToDouble(cmd, out distance))
                            continue;
                    }
                    return InputOK;
                }
                else if (inputResult.Result == InputResult.ResultCode.Cancel)
                    return InputCancel;
                else if (inputResult.Result == InputResult.ResultCode.Enter)
                {
                    // Shift+Enter is reported only when the Shift key is down at that moment and
                    // AllowShiftEnter is set. With Shift held but that flag off, the plain Enter
                    // rule decides. When AllowEnter is also off, the loop prompts again.
                    if (input.IsKeyPressed((int)System.Windows.Forms.Keys.ShiftKey) && (inputOptions & Input3dOptions.AllowShiftEnter) != 0)
                        return InputDone; // For [Shift]+[Enter] key
                    else if ((inputOptions & Input3dOptions.AllowEnter) != 0)
                        return InputOK; // [Enter] key
                }
                else if (inputResult.Result == InputResult.ResultCode.Command)
                    break;
            }

            return input.GetCommand().CommandID; // Unknown command (trak jig hook)
        }


        /// <summary>
        /// Ввод расстояния по двум точкам, который возвращает результат InputResult
        /// </summary>
        /// <param name="input">Экземпляр объекта ввода, если не указан, то будет создаться новый.</param>
        /// <param name="callback">Callback, получающий текущее расстояние, первую и вторую точки</param>
        /// <param name="inputOptions">Опции ввода числа</param>
        /// <param name="defaultValue">Предлагаемое по умолчанию значение числа</param>
        /// <param name="distance">[Выходной параметр] Результирующее число</param>
        /// <param name="inputResult">[Выходной параметр] Состояние потока ввода</param>
        /// <returns>Идентификатор команды меню или -1 (Ок), -2([Shift]+[Enter]), -3(Escape)</returns>
        public static int GetDistance(this InputJig input,
                                      Action<double, Point3d, Point3d> callback,
                                      Input3dOptions inputOptions,
                                      double defaultValue, 
                                      out double distance, 
                                      out InputResult inputResult)
        {
            distance = defaultValue;
            inputResult = null;

            // Preview graphics are cleared on every mouse move and again after each prompt, so
            // nothing drawn here stays visible once the method returns.
            var tg = new TransientGraphicsEx();
            if (input == null)
                input = new InputJig();
            input.For3d = true;

            EventHandler<InputEventArgs> oldMouseMove = input.MouseMove;

            // Step counter: 1 while the first point is asked for, 2 for the second. It only moves
            // forward, when a first point is picked.
            int iPoint = 1;
            // During step 1 this follows the cursor, and the pick then overwrites it. During step
            // 2 it is the fixed base of the rubber-band line.
            Point3d pt1st = Point3d.Origin;

            EventHandler<InputEventArgs> mouseMove = (object s, InputEventArgs e) =>
            {
                // The preview is rebuilt from scratch on each move, so the previous line and label
                // disappear before a new one is drawn.
                tg.Clear();

                if(iPoint == 1)
                {
                    // При задании 1-й точки просто фиксируем точку
                    pt1st = e.Point;
                } else if(iPoint == 2)
                {
                    // При задании 2-й точки рачсчитываем и отрисовываем значение по ходу ввода
                    if (callback != null)
                    {
                        // Example: first point (0,0,0) and cursor at (30,40,0) give 50. That value
                        // goes to the callback, and ShowLineWithDistance labels the preview line
                        // with it.
                        double rDistance = pt1st.DistanceTo(e.Point);
                        callback(rDistance, pt1st, e.Point);
                    }

                    // Создаем графику
                    tg.ShowLineWithDistance("Line", pt1st, e.Point, LineWeight.Wt050, Color.DodgerBlue);
                }
            };

            for (; ; )
            {
                // The prompt follows the step, so a repeated prompt after unparsable text asks
                // again for the same point.
                string prompt = iPoint == 1 ? McKM.Resources.Strings.Specify1stPoint_Prompt : McKM.Resources.Strings.Specify2ndPoint_Prompt;
                input.MouseMove = mouseMove;
                inputResult = input.GetPoint(prompt);

                input.MouseMove = oldMouseMove;
                tg.Clear();

                if (inputResult.Result == InputResult.ResultCode.Command)
                {
                    // Cделали чего-то в меню
                    string cmd = input.GetCommand().UserInput;

                    // Если ничего не ввели в меню, ищем расстояние между точками
                    if (string.IsNullOrEmpty(cmd))
                    {
                        // Picking the first point fixes the base and re-prompts for the second
                        // point without leaving the method.
                        if (iPoint == 1)
                        {
                            pt1st = inputResult.Point;
                            iPoint = 2; continue;
                        } else if(iPoint == 2)
                        {
                            // The result is the straight-line distance between the two picked
                            // points, independent of the last value reported to the callback.
                            distance = pt1st.DistanceTo(inputResult.Point);
                        }
                    } else if(!KmUtil.ObjectToDouble(cmd, out distance))
                        continue;
                    
                    // Typed text is accepted as the distance at either step, so at step 1 a number
                    // skips point picking altogether. Unparsable text re-prompts at the current
                    // step.
                    return InputOK;
                }
                else if (inputResult.Result == InputResult.ResultCode.Cancel)
                    return InputCancel;
                else if (inputResult.Result == InputResult.ResultCode.Enter)
                {
                    // Enter and Shift+Enter return with distance still at defaultValue, whichever
                    // step was active.
                    if (input.IsKeyPressed((int)System.Windows.Forms.Keys.ShiftKey) && (inputOptions & Input3dOptions.AllowShiftEnter) != 0)
                        return InputDone; // For [Shift]+[Enter] key
                    else if ((inputOptions & Input3dOptions.AllowEnter) != 0)
                        return InputOK; // [Enter] key
                }
                else if (inputResult.Result == InputResult.ResultCode.Command)
                    break;
            }

            return input.GetCommand().CommandID; // Unknown command (trak jig hook)
        }
        /// <summary>
        /// Выбор точки c целью измерения расстояния (single!)
        /// </summary>
        /// <param name="prompt">Подсказка</param>
        /// <param name="objectId">Идентификатор объекта, привязка к которому запрещена</param>
        /// <param name="ptStart">Начало проекции вектора, который будет направлением для указания</param>
        /// <param name="ptEnd">Конец проекции вектора, который будет направлением для указания</param>
        /// <param name="distanceCallback">Callback, получающий расстояния от ptStart и от ptEnd; возвращает true, если используется первое</param>
        /// <param name="defaultValue">Предлагаемое по умолчанию значение числа</param>
        /// <param name="distance">[Выходной параметр] Результирующее число</param>
        /// <returns>Идентификатор команды меню или -1 (Ок), -2([Shift]+[Enter]), -3(Escape), -4(Ошибка)</returns>
        public static int GetDistance(this InputJig input,
                                      string prompt,
                                      McObjectId objectId,
                                      Point3d ptStart,
                                      Point3d ptEnd, 
                                      Func<double, double, bool> distanceCallback,
                                      double defaultValue, 
                                      out double distance)
        {
            distance = defaultValue;

            // Coincident ends give no axis direction, so the method returns InputError before
            // touching the jig.
            if (ptStart.IsEqualTo(ptEnd, KmUtil.Tol))
                return InputError;

            if (input == null)
                input = new InputJig();
            input.For3d = true;

            // Cursor positions are mapped onto the unbounded line through ptStart and ptEnd, so
            // distances beyond either end are possible.
            Line3d axis = new Line3d(ptStart, ptEnd);
            Vector3d vAxis = ptEnd - ptStart;
            // Set by the handler on each accepted move and read once after the single prompt
            // below.
            double rDistance = 0.0;
            EventHandler<InputEventArgs> oldMouseMove = input.MouseMove;

            // Installed directly, without a saved local handler variable. It is restored right
            // after the one GetPoint call.
            input.MouseMove = (s, e) =>
            {
                // Snapping to objectId is vetoed by clearing e.Accept inside MouseMove; every
                // other position, snapped or not, is accepted. Accept is set explicitly on each
                // move, so an earlier veto does not persist.
                bool snapedToObject = (!e.SnapedObjectId.IsNull) ? true : false;
                if (snapedToObject && e.SnapedObjectId == objectId)
                {
                    // Reject the object, no snap to the object. This can be done only in MouseMove handler.
                    e.Accept = false;
                    return;
                }
                else
                    e.Accept = true;

                // A snapped position is projected perpendicularly onto the axis. Without a snap,
                // the view-ray method is used: the point of the axis closest to the line through
                // the raw cursor along the view normal.
                Point3d pt = default(Point3d);
                if (snapedToObject)
                    pt = axis.ClosestPointTo(e.Point);
                else
                    new Line3d(e.RawPoint, e.ViewPlane.Normal).ClosestPointTo(axis, out pt, KmUtil.Tol);

                // The two distances use opposite senses: from ptStart, positive toward ptEnd; from
                // ptEnd, positive back toward ptStart. With ptStart (0,0,0), ptEnd (100,0,0) and
                // tracked point (30,0,0), they are 30 and +70, since (-70,0,0) is not
                // codirectional with the axis. At (120,0,0) they are 120 and -20.
                Vector3d vectDir1st = pt - ptStart;
                double rDistance1st = (vectDir1st.IsCodirectionalTo(vAxis)) ? vectDir1st.Length : -vectDir1st.Length;
                Vector3d vectDir2nd = pt - ptEnd;
                double rDistance2nd = (vectDir2nd.IsCodirectionalTo(vAxis)) ? -vectDir2nd.Length : vectDir2nd.Length;

                // Without a callback isFirstPoint stays false, so the distance measured from ptEnd
                // is the one kept.
                bool isFirstPoint = false;
                if (distanceCallback != null)
                    isFirstPoint = distanceCallback(rDistance1st, rDistance2nd);

                rDistance = (isFirstPoint) ? rDistance1st : rDistance2nd;
            };

            // Same default formatting as the first overload: "0" near zero, otherwise two-place
            // millimetres, with a rounded fallback.
            string defValue = string.Empty;
            if (Util.FEQ(defaultValue, 0.0, KmUtil.dTol))
                defValue = "0";
            else
                if (!UnitUtils.Lin2Str(defaultValue, out defValue, 
                                       Name.Millimeters, Name.Millimeters, LinearMode.Decimal, 2, LinearSuppressZero.SuppTrail, DisplayFormat.WithoutSpaces))
                defValue = Util.ObjectToString(Math.Round(defaultValue, 2));

            // This overload prompts once. Only unparsable text repeats the prompt, through the
            // recursive call below. That call starts again from defaultValue, and since the
            // handler is restored at that point, it saves and restores the caller's handler anew.
            InputResult inputResult = input.GetPoint(prompt + " (" + defValue + ")");

            input.MouseMove = oldMouseMove;

            // Cancel returns at once. A Command result with empty text takes the last tracked
            // distance, and typed text is parsed. All other results, Enter included, continue to
            // the key check at the end with distance unchanged.
            if (inputResult.Result == InputResult.ResultCode.Cancel)
                return InputCancel;
            else if (inputResult.Result != InputResult.ResultCode.Enter)
            {
                if (inputResult.Result == InputResult.ResultCode.Command)
                {
                    string cmd = input.GetCommand().UserInput;
                    if (string.IsNullOrEmpty(cmd))
                        distance = rDistance;
                    else if (!KmUtil.ObjectToDouble(cmd, out distance))
                        return GetDistance(input, prompt, objectId, ptStart, ptEnd, distanceCallback, defaultValue, out distance);
                }
                else if (inputResult.Result == InputResult.ResultCode.Command)
                    return input.GetCommand().CommandID; // Unknown command (trak jig hook)
            }

            // Here both Shift and Return are tested as currently held, and inputOptions is not
            // consulted. Any other path ends in InputOK, with distance tracked, typed or still at
            // defaultValue.
            if (input.IsKeyPressed((int)System.Windows.Forms.Keys.ShiftKey) && input.IsKeyPressed((int)System.Windows.Forms.Keys.Return))
                return InputDone; // For [Shift]+[Enter] key

            return InputOK; // [Enter] key
        }


        /// <summary>
        /// Ввод угла, который возвращает результат InputResult
        /// </summary>
        /// <param name="input">Экземпляр объекта ввода, если не указан, то будет создаться новый. 
        /// Объект можно создать в программе заранее, а передать в эту функцию, чтобы он был доступен при установке предлагаемых настроек ввода (также InputResult) </param>
        /// <param name="prompt">Строка с предложением ввода</param>
        /// <param name="ptStart">Начало проекции вектора, который будет направлением для указания</param>
        /// <param name="ptEnd">Конец проекции вектора, который будет направлением для указания</param>
        /// <param name="angleCallback">Callback, получающий разность по Y в экранных координатах и расстояния вдоль оси от ptStart и ptEnd; возвращает угол</param>
        /// <param name="inputOptions">Опции ввода угла</param>
        /// <param name="defaultValue">Предлагаемое по умолчанию значение числа</param>
        /// <param name="angle">[Выходной параметр] Результирующее число</param>
        /// <param name="inputResult">[Выходной параметр] Состояние потока ввода</param>
        /// <returns>Идентификатор команды меню или -1 (Ок), -2([Shift]+[Enter]), -3(Escape), -4(Ошибка)</returns>
        public static int GetAngle(this InputJig input, string prompt,
                                                 Point3d ptStart,
                                                 Point3d ptEnd,
                                                 Func<double, double, double, double> angleCallback,
                                                 Input3dOptions inputOptions,
                                                 double defaultValue,
                                                 out double angle,
                                                 out InputResult inputResult)
        {
            // Only the Command branch changes angle, so Cancel, Enter and Shift+Enter return with
            // angle at defaultValue.
            angle = defaultValue;
            inputResult = null;

            if (input == null)
                input = new InputJig();
            input.For3d = true;

            // When the two points coincide there is no axis. The tracked point then stays at
            // ptStart, and both axis distances passed to angleCallback are 0.
            bool bCalcDistances = !ptStart.IsEqualTo(ptEnd, KmUtil.Tol);
            Line3d axis = (bCalcDistances) ? new Line3d(ptStart, ptEnd) : null;
            Vector3d vAxis = (bCalcDistances) ? ptEnd - ptStart : Vector3d.Identity;
            // The active view is needed to turn world points into device coordinates. If reading
            // McDocument.ActiveSheet.ActiveView throws, the method returns InputError without
            // prompting.
            NativeView activeView = null;
            try
            {
                activeView = McDocument.ActiveSheet.ActiveView;
            }
            catch
            {
                return InputError;
            }
            // Holds the value angleCallback returned on the most recent move; it becomes the
            // result when a point is picked.
            double rAngle = 0.0;
            EventHandler<InputEventArgs> oldMouseMove = input.MouseMove;

            EventHandler<InputEventArgs> mouseMove = (s, e) =>
            {
                // e.Accept is cleared on every move before the angle is computed, the same way
                // SelectGeometry refuses a snap.
                e.Accept = false;

                // pt is the axis point nearest the view ray through the cursor, or ptStart without
                // an axis. pt2d is the raw cursor point.
                Point3d pt = ptStart, pt2d = e.RawPoint;
                if (bCalcDistances)
                    new Line3d(e.RawPoint, e.ViewPlane.Normal).ClosestPointTo(axis, out pt, KmUtil.Tol);

                // Signed distances along the axis, with the same senses as in the single-pick
                // GetDistance overload: positive from ptStart toward ptEnd, and positive from
                // ptEnd back toward ptStart.
                double rDistance1st = 0.0, rDistance2nd = 0.0;
                if (bCalcDistances)
                {
                    Vector3d vectDir1st = pt - ptStart;
                    rDistance1st = (vectDir1st.IsCodirectionalTo(vAxis)) ? vectDir1st.Length : -vectDir1st.Length;

                    Vector3d vectDir2nd = pt - ptEnd;
                    rDistance2nd = (vectDir2nd.IsCodirectionalTo(vAxis)) ? -vectDir2nd.Length : vectDir2nd.Length;
                }

                // Both points are converted to device coordinates. yDifference is the vertical
                // pixel offset between the axis point and the cursor; for example, device Y 300
                // for the axis point and 260 for the cursor give 40.
                System.Drawing.Point point1st, point2nd;
                activeView.WorldToDc(pt, out point1st);
                activeView.WorldToDc(pt2d, out point2nd);
                double yDifference = point1st.Y - point2nd.Y;
                // Called with no null check, so angleCallback must be supplied. Turning the pixel
                // offset and distances into an angle is entirely up to the callback.
                rAngle = angleCallback(yDifference, rDistance1st, rDistance2nd);
            };

            // The default is shown as decimal degrees with two places and trailing zeros
            // suppressed, or "0" near zero, with the rounded fallback if formatting fails.
            string defValue = string.Empty;
            if (Util.FEQ(defaultValue, 0.0, KmUtil.dTol))
                defValue = "0";
            else
                if (!UnitUtils.Ang2Str(defaultValue, out defValue, 0.0, 0, AngularMode.DecimalDegrees, Name.Degrees, 2, AngularSuppressZero.SuppTrail, DisplayFormat.WithoutSpaces))
                    defValue = Util.ObjectToString(Math.Round(defaultValue, 2));

            for(; ; )
            {
                input.MouseMove = mouseMove;
                inputResult = input.GetPoint(prompt + " (" + defValue + ")");
                input.MouseMove = oldMouseMove;

                // Empty UserInput takes the last callback angle. Typed text is parsed as the
                // angle, and text that does not parse re-prompts.
                if (inputResult.Result == InputResult.ResultCode.Command)
                {
                    string cmd = input.GetCommand().UserInput;
                    if (string.IsNullOrEmpty(cmd))
                        angle = rAngle;
                    else
                    {
                        if (!KmUtil.ObjectToDouble(cmd, out angle))
                            continue;
                    }
                    return InputOK;
                }
                else if (inputResult.Result == InputResult.ResultCode.Cancel)
                    return InputCancel;
                else if (inputResult.Result == InputResult.ResultCode.Enter)
                {
                    if (input.IsKeyPressed((int)System.Windows.Forms.Keys.ShiftKey) && (inputOptions & Input3dOptions.AllowShiftEnter) != 0)
                        return InputDone; // For [Shift]+[Enter] key
                    else if ((inputOptions & Input3dOptions.AllowEnter) != 0)
                        return InputOK; // [Enter] key
                }
                else if (inputResult.Result == InputResult.ResultCode.Command)
                    break;
            }

            return input.GetCommand().CommandID; // Unknown command (trak jig hook)
        }


        /// <summary>
        /// Ввод угла между двумя векторами, заданными четырьмя точками
        /// </summary>
        /// <param name="input">Механизм ввода</param>
        /// <param name="callback">Callback, получающий текущий угол в градусах</param>
        /// <param name="inputOptions">Опции ввода</param>
        /// <param name="defaultValue">Предлагаемое по умолчанию значение</param>
        /// <param name="angle">[Выходной параметр] Результирующий угол</param>
        /// <param name="inputResult">Результат ввода</param>
        /// <returns>Идентификатор команды меню или -1 (Ок), -2([Shift]+[Enter]), -3(Escape)</returns>
        public static int GetAngle(this InputJig input,
                                   Action<double> callback,
                                   Input3dOptions inputOptions,
                                   double defaultValue,
                                   out double angle,
                                   out InputResult inputResult)
        {
            angle = defaultValue;
            inputResult = null;

            if (input == null)
                input = new InputJig();
            input.For3d = true;

            // Index of the point being asked for, 0 to 3. Points 0 and 1 define the first vector,
            // points 2 and 3 the second.
            int iPoint = 0;
            // The handler writes the cursor into points[iPoint], so the slot currently asked for
            // always holds the live cursor until a pick fixes it.
            Point3d[] points = new Point3d[4];
            double rAngle = 0.0;
            var tg = new TransientGraphicsEx();

            EventHandler<InputEventArgs> oldMouseMove = input.MouseMove;

            // Preview depends on the step. From step 1 the first vector is drawn in red. At step 3
            // both vectors are known, and the angle is computed, passed to the callback and drawn
            // as an angular dimension.
            EventHandler<InputEventArgs> mouseMove = (s, e) =>
            {
                points[iPoint] = e.Point;

                tg.Clear();
                if (iPoint > 2)
                {
                    // Example: points (0,0,0), (1,0,0), (0,0,0), (0,1,0) give vectors (1,0,0) and
                    // (0,1,0), normal (0,0,1), and an angle of 90, shown as "90°".
                    Vector3d localVector1 = points[1] - points[0];
                    Vector3d localVector2 = points[3] - points[2];

                    // Measuring about the cross product of the two vectors orients the angle from
                    // the first vector toward the second.
                    Vector3d normalVector = localVector1.CrossProduct(localVector2);
                    normalVector = normalVector.GetNormal();

                    // Util.RtoA converts the angle to the degree value that the callback and the
                    // label receive.
                    rAngle = Util.RtoA(localVector1.GetAngleTo(localVector2, normalVector));

                    if (callback != null)
                        callback(rAngle);

                    tg.ShowAngleDim("AngleDim", Util.ObjectToString(Math.Round(rAngle, 2)) + "°",
                                    points[0], localVector1, Color.Red, points[2], localVector2, Color.LightGreen, LineWeight.Wt050, true);

                }
                else if (iPoint > 0)
                {
                    Vector3d localVector1 = points[1] - points[0];
                    tg.ShowLine("FirstVector", points[0], localVector1, localVector1.Length, LineWeight.Wt050, Color.Red);
                }

            };

            // Indexed by iPoint, so a repeated prompt asks again for the same point.
            string[] sPrompt = new string[] { McKM.Resources.Strings.Specify1stPointOf1stVector_Prompt, 
                                              McKM.Resources.Strings.Specify2ndPointOf1stVector_Prompt, 
                                              McKM.Resources.Strings.Specify1stPointOf2ndVector_Prompt, 
                                              McKM.Resources.Strings.Specify2ndPointOf2ndVector_Prompt };
            for (; ; )
            {
                input.MouseMove = mouseMove;
                inputResult = input.GetPoint(sPrompt[iPoint]);
                input.MouseMove = oldMouseMove;

                tg.Clear();

                // A parsable typed number ends input immediately with that angle. Empty or
                // unparsable text is treated as a pick: the picked point fills the current slot,
                // and the step advances.
                if (inputResult.Result == InputResult.ResultCode.Command)
                {
                    string cmd = input.GetCommand().UserInput;
                    if (!string.IsNullOrEmpty(cmd))
                    {
                        double d = 0.0;
                        if (KmUtil.ObjectToDouble(cmd, out d))
                        {
                            angle = d;
                            return InputOK;
                        }
                    }

                    // After the fourth pick the result is rAngle, the angle last computed while
                    // tracking, not one recomputed from the stored picked point.
                    points[iPoint] = inputResult.Point;
                    if (iPoint == 3)
                    {
                        angle = rAngle;
                        return InputOK;
                    }
                    else
                        iPoint++;
                }
                else if (inputResult.Result == InputResult.ResultCode.Cancel)
                    return InputCancel;
                else if (inputResult.Result == InputResult.ResultCode.Enter)
                {
                    // Enter and Shift+Enter return with angle still at defaultValue and no points
                    // kept.
                    if (input.IsKeyPressed((int)System.Windows.Forms.Keys.ShiftKey) && (inputOptions & Input3dOptions.AllowShiftEnter) != 0)
                        return InputDone; // For [Shift]+[Enter] key
                    else if ((inputOptions & Input3dOptions.AllowEnter) != 0)
                        return InputOK; // [Enter] key
                }
                else if (inputResult.Result == InputResult.ResultCode.Command)
                    break;
            }

            return input.GetCommand().CommandID; // Unknown command (trak jig hook)
        }



        /// <summary>
        /// Preview helper keyed by name. Each name maps to the id that _tg.Show returned for its
        /// latest group, and showing under an existing name first hides the earlier group. Several
        /// previews can therefore be replaced independently.
        /// </summary>
        public class TransientGraphicsEx
        {
            public void Show(string name, EntityGeometry eg)
            {
                // Wraps the single geometry in a list so that one code path handles naming and
                // replacement.
                Show(name, new List<EntityGeometry>() { eg });
            }

            public void Show(string name, List<EntityGeometry> egs)
            {
                // An empty or null name is ignored entirely: nothing is hidden and nothing is
                // shown.
                if (string.IsNullOrEmpty(name))
                    return;

                // Hiding first makes a call with a null or empty list act as removal of the named
                // group.
                Hide(name);
                if (egs == null || egs.Count == 0)
                    return;

                // Only the id of the latest group is remembered per name.
                int id = _tg.Show(egs);
                _nameToIdMap[name] = id;
            }

            /// <summary>
            /// Outlines the 2D corners of bounds as a closed polyline. The optional transform
            /// places that outline in the scene before it is drawn.
            /// </summary>
            public void ShowBounds(string name, BoundBlock bounds, LineWeight weight, Color color, Matrix3d? tfm)
            {
                Polyline3d loop = new Polyline3d();
                foreach (var pt in bounds.Get2dCorners())
                    loop.Points.Add(pt);
                loop.SetClosed(true);

                if (tfm.HasValue)
                    loop.TransformBy(tfm.Value);

                Show(name, new EntityGeometry(loop)
                {
                    Weight = (int)weight,
                    Color = color
                });
            }

            /// <summary>
            /// Draws X, Y and Z axes of tfmCS from its origin in red, light green and blue. Length
            /// is rAxisLength, or 100 when that is not positive. With bScaleToView it is multiplied
            /// by the pixel size at the origin, so it is measured in pixels: for example 100 at a
            /// pixel size of 0.5 gives 50 units.
            /// </summary>
            public void ShowCSAxis(string name, Matrix3d tfmCS, bool bXAxis, bool bYAxis, bool bZAxis = true, double rAxisLength = 0, LineWeight axisThikcness = LineWeight.Wt000, bool bScaleToView = false)
            {
                Point3d ptOrigin = tfmCS * Point3d.Origin;
                double rScale = (rAxisLength > 0) ? rAxisLength : 100;
                if (bScaleToView)
                    rScale *= KmUtil.getPixelSizeAtPoint(McObjectId.Null, ptOrigin);

                // tfmCS applied to a vector carries only its direction and scale, so each segment
                // starts at the transformed origin and runs along the transformed axis.
                LineSeg3d axisX = new LineSeg3d(ptOrigin, tfmCS * (Vector3d.XAxis * rScale));
                LineSeg3d axisY = new LineSeg3d(ptOrigin, tfmCS * (Vector3d.YAxis * rScale));
                LineSeg3d axisZ = new LineSeg3d(ptOrigin, tfmCS * (Vector3d.ZAxis * rScale));

                var egX = new EntityGeometry(axisX) { Weight = (int)axisThikcness, Color = Color.Red };
                var egY = new EntityGeometry(axisY) { Weight = (int)axisThikcness, Color = Color.LightGreen };
                var egZ = new EntityGeometry(axisZ) { Weight = (int)axisThikcness, Color = Color.Blue };
                Show(name, new List<EntityGeometry>() { egX, egY, egZ });
            }

            /// <summary>
            /// Visualises the coordinates of pt in the system tfmCS. For each selected axis, a
            /// segment runs from the plane of the other two axes to pt, labelled with that
            /// coordinate. For example, local (30,-20,5) gives an X segment from (0,-20,5) to
            /// (30,-20,5), labelled 30.
            /// </summary>
            public void ShowDimensions(string name, Matrix3d tfmCS, Point3d pt, bool bX, bool bY, bool bZ, LineWeight thickness = LineWeight.Wt000)
            {
                // The point is taken into local coordinates; the segments are built there and
                // mapped back to world by tfmCS.
                Point3d l = tfmCS.Inverse() * pt;
                double x = l.X, y = l.Y, z = l.Z;

                // Unselected axes stay null. The label loop skips them, so labels and segments
                // stay in step.
                LineSeg3d axisX = (bX) ? (LineSeg3d)new LineSeg3d(new Point3d(0, y, z), l).TransformBy(tfmCS) : null;
                LineSeg3d axisY = (bY) ? (LineSeg3d)new LineSeg3d(new Point3d(x, 0, z), l).TransformBy(tfmCS) : null;
                LineSeg3d axisZ = (bZ) ? (LineSeg3d)new LineSeg3d(new Point3d(x, y, 0), l).TransformBy(tfmCS) : null;

                List<EntityGeometry> egs = new List<EntityGeometry>();
                if(bX)
                    egs.Add(new EntityGeometry(axisX) { Weight = (int)thickness, Color = Color.Red });
                if (bY)
                    egs.Add(new EntityGeometry(axisY) { Weight = (int)thickness, Color = Color.LightGreen });
                if (bZ)
                    egs.Add(new EntityGeometry(axisZ) { Weight = (int)thickness, Color = Color.Blue });


                // Calculate camera normal
                Vector3d vectDisplay = Vector3d.Identity;
                var sheet = McDocument.ActiveSheet;
                if (sheet != null)
                    vectDisplay = -sheet.ActiveView.Camera.LookDir.GetNormal();

                double[] vals = new double[] { x, y, z };
                LineSeg3d[] curves = new LineSeg3d[] { axisX, axisY, axisZ };
                for (var i = 0; i < 3; i++)
                {
                    if (curves[i] == null)
                        continue;

                    // Pixel size at pt converts screen sizes to world units: labels sit 50 pixels
                    // toward the viewer and are 10 pixels high.
                    double rPxSize = KmUtil.getPixelSizeAtPoint(McObjectId.Null, pt);

                    string text = Util.ObjectToString(Math.Round(vals[i], 2));

                    TextGeom textGeom = new TextGeom()
                    {
                        Text = text,
                        Origin = curves[i].MidPoint + vectDisplay * 50 * rPxSize,
                        Height = 10 * rPxSize,
                        HorizAlign = HorizTextAlign.Center,
                        MaskBackground = true,
                        AlignedToCamera = true
                    };
                    egs.Add(textGeom);
                }

                Show(name, egs);
            }

            /// <summary>
            /// Draws an angle between two rays with a label. Each drawn length is at least 200, in
            /// pixels when bScaleToView is set and in world units otherwise. For example, v1 of
            /// length 50 at a pixel size of 0.5 with bScaleToView gives 100. Codirectional vectors
            /// get a line or an offset connector; all other cases get an arc.
            /// </summary>
            public void ShowAngleDim(string name, string angleText, Point3d pt1, Vector3d v1, Color color1, Point3d pt2, Vector3d v2, Color color2, LineWeight thickness, bool bScaleToView = false)
            {
                double pxSize = KmUtil.getPixelSizeAtPoint(McObjectId.Null, pt1);
                double rLength1 = Math.Max(v1.Length, 200 * ((bScaleToView) ? pxSize : 1));
                double rLength2 = Math.Max(v2.Length, 200 * ((bScaleToView) ? pxSize : 1)); ;
                double rMaxLength = Math.Max(rLength1, rLength2);

                List<EntityGeometry> egs = null;
                if (v1.IsCodirectionalTo(v2, KmUtil.Tol))
                {
                    // Codirectional vectors lying on one line collapse to a single segment in
                    // color1 of the longer length.
                    bool bAxisTheSame = (Util.FEQ(new Line3d(pt1, v1).DistanceTo(pt2), 0.0)) ? true : false;
                    if (bAxisTheSame)
                    {
                        LineSeg3d ls2 = new LineSeg3d(pt1, v1.GetNormal() * rMaxLength);
                        egs = new List<EntityGeometry>() {
                            new EntityGeometry(ls2) { Weight = (int)thickness, Color = color1 }
                        };
                    }
                    else
                    {
                        LineSeg3d ls1 = new LineSeg3d(pt1, v1.GetNormal() * rLength1);
                        LineSeg3d ls2 = new LineSeg3d(pt2, v2.GetNormal() * rLength2);

                        // Codirectional but offset vectors are joined by a DodgerBlue segment from
                        // three quarters along the first to the nearest point of the second.
                        Point3d pt1Exc = pt1 + v1.GetNormal() * rLength1 * 3 / 4;
                        Point3d pt2Exc = ls2.ClosestPointTo(pt1Exc);
                        LineSeg3d ls3 = new LineSeg3d(pt1Exc, pt2Exc);

                        egs = new List<EntityGeometry>() {
                            new EntityGeometry(ls1) { Weight = (int)thickness, Color = color1 },
                            new EntityGeometry(ls2) { Weight = (int)thickness, Color = color2 },
                            new EntityGeometry(ls3) { Weight = (int)thickness, Color = Color.DodgerBlue }
                        };
                    }

                }
                else
                {
                    // Calculate camera normal
                    Vector3d vectDisplay = Vector3d.Identity;
                    var sheet = McDocument.ActiveSheet;
                    if (sheet != null)
                        vectDisplay = -sheet.ActiveView.Camera.LookDir.GetNormal();

                    // The arc lies in the plane the two vectors span. When they are parallel here,
                    // which means opposite directions, the view normal is used instead, since the
                    // cross product gives no direction.
                    Vector3d vectDisp = (v1.IsParallelTo(v2, KmUtil.Tol)) ? vectDisplay : v1.CrossProduct(v2).GetNormal();
                    Point3d ptOr = pt1;
                    // The arc radius is three quarters of the longer drawn length, so the arc sits
                    // inside both dashed rays.
                    double rArcLength = rMaxLength * 3 / 4;

                    CircArc3d dim = new CircArc3d(ptOr, vectDisp, rArcLength);
                    // The angle from v1 to v2 about vectDisp sets the arc sweep, which starts at
                    // v1's direction.
                    double rAngle = v1.GetAngleTo(v2, vectDisp);
                    dim = new CircArc3d(ptOr, vectDisp, v1, rArcLength, 0, rAngle);

                    // Solid segments show the actual vectors from their own origins. The dashed
                    // long rays both start at pt1, the arc centre, so both sides of the angle meet
                    // there.
                    LineSeg3d ls1 = new LineSeg3d(pt1, v1);
                    LineSeg3d ls2 = new LineSeg3d(pt2, v2);
                    LineSeg3d ls1Long = new LineSeg3d(pt1, v1.GetNormal() * rMaxLength);
                    LineSeg3d ls2Long = new LineSeg3d(pt1, v2.GetNormal() * rMaxLength);
                    // The label sits at the arc midpoint, lifted 50 pixels toward the viewer and
                    // 10 pixels high.
                    TextGeom tx = new TextGeom()
                    {
                        Text = angleText,
                        Origin = dim.MidPoint + vectDisplay * 50 * pxSize,
                        Height = 10 * pxSize,
                        HorizAlign = HorizTextAlign.Center,
                        MaskBackground = true,
                        AlignedToCamera = true
                    };

                    egs = new List<EntityGeometry>() {
                                        new EntityGeometry(ls1) { Weight = (int)thickness, Color = color1 },
                                        new EntityGeometry(ls2) { Weight = (int)thickness, Color = color2 },
                                        new EntityGeometry(ls1Long) { LineType = 5, LineTypeScale = pxSize * 4, Weight = 0, Color = color1 },
                                        new EntityGeometry(ls2Long) { LineType = 5, LineTypeScale = pxSize * 4, Weight = 0, Color = color2 },
                                        new EntityGeometry(dim) { Weight = (int)thickness, Color = Color.DodgerBlue },
                                        new EntityGeometry(tx) { Color = Color.DodgerBlue }
                                    };
                    
                }

                if (egs != null)
                    Show(name, egs);
            }

            /// <summary>
            /// A non-positive rLength means the vector's own length is used. With bScaleToView the
            /// length is multiplied by the pixel size at ptStart, so it reads as pixels.
            /// </summary>
            public void ShowLine(string name, Point3d ptStart, Vector3d vDirection, double rLength, LineWeight thickness, Color color, bool bScaleToView = false)
            {
                double lenght = (rLength > 0) ? rLength : vDirection.Length;
                if (bScaleToView)
                    lenght *= KmUtil.getPixelSizeAtPoint(McObjectId.Null, ptStart);
                LineSeg3d axisZ = new LineSeg3d(ptStart, vDirection.GetNormal() * lenght);

                var egZ = new EntityGeometry(axisZ) { Weight = (int)thickness, Color = color };

                Show(name, egZ);
            }

            /// <summary>
            /// Draws pt1 to pt2 with its length as a label. For example, (0,0,0) to (30,40,0) is
            /// labelled 50.
            /// </summary>
            public void ShowLineWithDistance(string name, Point3d pt1, Point3d pt2, LineWeight thickness, Color color)
            {
                Vector3d vector = pt2 - pt1;
                double length = vector.Length;

                LineSeg3d axisZ = new LineSeg3d(pt1, vector);
                EntityGeometry egZ = new EntityGeometry(axisZ) { Weight = (int)thickness, Color = color };

                // Calculate camera normal
                Vector3d vectDisplay = Vector3d.Identity;
                var sheet = McDocument.ActiveSheet;
                if (sheet != null)
                    vectDisplay = -sheet.ActiveView.Camera.LookDir.GetNormal();

                double rPxSize = KmUtil.getPixelSizeAtPoint(McObjectId.Null, pt1);
                // With size 50 the label sits 50 pixels toward the viewer from the segment
                // midpoint and is 10 pixels high, matching the other labels.
                const double size = 50;
                string text = Util.ObjectToString(Math.Round(length, 2));

                TextGeom textGeom = new TextGeom()
                {
                    Text = text,
                    Origin = axisZ.MidPoint + vectDisplay * size * rPxSize,
                    Height = size * 0.2 * rPxSize,
                    HorizAlign = HorizTextAlign.Center,
                    MaskBackground = true,
                    AlignedToCamera = true
                };

                Show(name, new List<EntityGeometry>() { egZ, new EntityGeometry(textGeom) { Color = color } });
            }

            /// <summary>
            /// vOffset is scaled by 50 pixels, so a unit vector moves the text 50 pixels from
            /// ptOrigin; the text is 10 pixels high.
            /// </summary>
            public void ShowText(string name, string text, Point3d ptOrigin, Vector3d vOffset)
            {
                double rPxSize = KmUtil.getPixelSizeAtPoint(McObjectId.Null, ptOrigin);
                const double size = 50;
                TextGeom textGeom = new TextGeom()
                {
                    Text = text,
                    Origin = ptOrigin + vOffset * size * rPxSize,
                    Height = size * 0.2 * rPxSize,
                    HorizAlign = HorizTextAlign.Center,
                    MaskBackground = true,
                    AlignedToCamera = true
                };

                Show(name, new EntityGeometry(textGeom));
            }

            /// <summary>
            /// Unknown names are ignored. The name stays in the map with its old id.
            /// </summary>
            public void Hide(string name)
            {
                int id;
                if (_nameToIdMap.TryGetValue(name, out id))
                    _tg.Hide(id);
            }

            /// <summary>
            /// Hides every group shown through _tg without emptying the name map.
            /// </summary>
            public void Clear()
            {
                _tg.HideAll();
            }

            /// <summary>
            /// One native transient-graphics object per helper; all ids in _nameToIdMap come from
            /// it.
            /// </summary>
            private readonly McTransientGraphics _tg = new McTransientGraphics();
            private readonly Dictionary<string, int> _nameToIdMap = new Dictionary<string, int>();
        }

        /// <summary>
        /// Select indicated geometry of an object.
        /// </summary>
        /// <param name="input">Input jig instance, if not specified, it will be created inside.</param>
        /// <param name="prompt">Prompt message</param>
        /// <param name="objectIds">a parent object, or parent object Ids, you can snap to the geometry of parent object</param>
        /// <param name="geometryType">Type of reference geometry</param>
        /// <param name="inputOptions">Different input options, such as [Enter], [Shift] + [Enter]</param>
        /// <param name="geometry">[Out param] Calculated geometry</param>
        /// <param name="inputResult">[Out param] Input jig result. You always has to check if the input halted on the "Return Menu".</param>
        /// <returns>Menu command id or -1 (Ok), -2 ([Shift]+[Enter]), -3 (Escape)</returns>
        public static int SelectGeometry(this InputJig input, string prompt, object objectIds, EntityGeomType geometryType, Input3dOptions inputOptions, out EntityGeometry geometry, out InputResult inputResult)
        {
            // geometry stays null unless a pick yields FEV geometry, so Enter and Shift+Enter
            // return with null geometry.
            geometry = null;
            inputResult = null;

            if (input == null)
                input = new InputJig();
            input.For3d = true;

            // objectIds may be one McObjectId or a collection of them. Any other value, null
            // included, leaves the collection null, and then any snapped object is allowed.
            IEnumerable<McObjectId> objectIdCollection = null;
            if (objectIds is IEnumerable<McObjectId>)
                objectIdCollection = (IEnumerable<McObjectId>)objectIds;
            else if (objectIds is McObjectId)
                objectIdCollection = new McObjectId[] { (McObjectId)objectIds };

            // Check if the entity geometry of selected object can be returned and it has the requested type
            Func<McObjectId, bool> checkGeometry = (McObjectId id) =>
            {
                EntityGeometry geomId = Mc3D.Service.GetFEVGeometry(id);
                if (geomId != null && (geomId.GeometryType & geometryType) != 0)
                    return true;
                return false;
            };

            // Temporarily set MouseMove for InputJig to monitor objects and snap at the objects that have the specified geometry type
            EventHandler<InputEventArgs> oldMouseMove = input.MouseMove;
            // Decides per move whether the snap is accepted, starting from a rejection. Accepted
            // snaps, and moves with no snap at all, are forwarded to the caller's saved handler.
            input.MouseMove = (object s, InputEventArgs e) =>
            {
                // Reject the object, no snap to the object. This can be done only in MouseMove handler.
                e.Accept = false;

                bool acceptNew = false;
                McObjectId snappedObjId = e.SnapedObjectId;
                if (!snappedObjId.IsNull)
                {
                    // With a filter, the snapped object must be in the list, and then the geometry
                    // check runs on e.ObjectId, not on the snapped id. With an empty or missing
                    // filter, every snap passes to the ray test.
                    if (objectIdCollection != null && objectIdCollection.Count() > 0)
                    {
                        foreach (var poi in objectIdCollection)
                        {
                            if (poi == snappedObjId)
                            {
                                acceptNew = checkGeometry(e.ObjectId);
                                break;
                            }
                        }
                    }
                    else
                        acceptNew = true;
                }
                else
                {
                    // Without a snap, the caller's handler still sees the move, with Accept left
                    // false.
                    if (oldMouseMove != null)
                        oldMouseMove(input, e);
                }

                if (acceptNew)
                {
                    McObjectId objIdForSnap;
                    List<Point3d> snapedPoints = null;
                    List<Vector3d> snapedVectors = null;
                    List<McObjectId> snapedIds = null;
                    // Casts a ray from the raw cursor along the view normal against the snapped
                    // object, collecting hit points and the ids they belong to.
                    var res = Mc3D.Service.RayTest3dEntity(snappedObjId, e.RawPoint, e.ViewPlane.Normal, 0.0, out snapedPoints, out snapedVectors, out snapedIds);
                    if (res.IsSuccess())
                    {
                        // Leave a single point, preferring the one further along the view normal
                        Vector3d vectDisp = e.ViewPlane.Normal;
                        // Compares the first two hits and removes one until a single hit remains.
                        // For example, with normal (0,0,1) and hits at z=5 and z=2, the difference
                        // (0,0,3) is codirectional, so index 1 is dropped and z=5 is kept.
                        while (snapedPoints.Count > 1)
                        {
                            int idToRemove = 0;
                            Vector3d vectDir = snapedPoints[0] - snapedPoints[1];
                            if (!vectDir.ZeroLength && vectDir.IsCodirectionalTo(vectDisp))
                                idToRemove = 1;
                            snapedPoints.RemoveAt(idToRemove);
                            snapedIds.RemoveAt(idToRemove);
                        }

                        objIdForSnap = snapedIds[0];
                        // The snap is accepted only when the remaining hit belongs to e.ObjectId,
                        // the object the jig reports under the cursor.
                        e.Accept = objIdForSnap == e.ObjectId;
                        if (e.Accept && oldMouseMove != null)
                            oldMouseMove(input, e);
                    }
                }
            };

            // A result code not handled below leaves ret at 0, and 0 is what the method then
            // returns.
            int ret = 0;
            for (; ; )
            {
                // A single prompt per pass; the filtering handler stays installed across repeats
                // and is restored only after the loop.
                inputResult = input.GetPoint(prompt);

                if (inputResult.Result == InputResult.ResultCode.Cancel)
                    ret = InputCancel;
                else if (inputResult.Result == InputResult.ResultCode.Command)
                {
                    // The picked object's FEV geometry becomes the result. The type filter acts
                    // only while tracking, so this step only requires geometry to exist. Without
                    // it, the prompt repeats.
                    EntityGeometry topoSolid = Mc3D.Service.GetFEVGeometry(inputResult.ObjectId);
                    if (topoSolid == null)
                        continue;

                    geometry = topoSolid;
                    ret = InputOK;
                }
                else if (inputResult.Result == InputResult.ResultCode.Enter)
                {
                    // Checking [Enter] and [Shift]+[Enter] keys
                    if (input.IsKeyPressed((int)System.Windows.Forms.Keys.ShiftKey) && (inputOptions & Input3dOptions.AllowShiftEnter) != 0)
                        ret = InputDone; // For [Shift]+[Enter] key
                    else if ((inputOptions & Input3dOptions.AllowEnter) != 0)
                        ret = InputOK;
                    else
                        continue;
                }
                else if (inputResult.Result == InputResult.ResultCode.Command)
                    ret = input.GetCommand().CommandID; // Unknown command (trak jig hook)
                // Every path that does not continue ends the loop here, so one successful pass is
                // enough.
                break;
            }

            input.MouseMove = oldMouseMove;
            return ret;
        }



        /// <summary>
        /// Select a plane: by a planar face, by three points or by a point and a normal
        /// </summary>
        /// <param name="input">Input jig instance, if not specified, it will be created inside.</param>
        /// <param name="prompt">Prompt message</param>
        /// <param name="objectIds">a parent object, or parent object Ids, you can snap to the geometry of parent object</param>
        /// <param name="inputOptions">Different input options, such as [Enter], [Shift] + [Enter]</param>
        /// <param name="plane">[Out param] Calculated plane</param>
        /// <param name="inputResult">[Out param] Input jig result. You always has to check if the input halted on the "Return Menu".</param>
        /// <returns>InputJig getPoint execution result code. If -1, then you can check incoming plane for valid instance</returns>
        public static int SelectPlane(this InputJig input, string prompt,
                                      object objectIds, 
                                      Input3dOptions inputOptions, out Plane3d plane, out InputResult inputResult)
        {
            // plane stays null unless a face, three points or a point and a normal define one.
            // InputOK can therefore come back with a null plane, for example after an allowed
            // Enter.
            plane = null;
            inputResult = null;

            if (input == null)
                input = new InputJig();
            input.For3d = true;

            // Menu options with ids 1 to 3 select the modes: planar face, three points, and point
            // plus normal.
            InputJig.CommandBuilder builder = input.BuildCommand();
            builder.Add(1, McKM.Resources.Strings.InputOption_SelectPlane_PlanarFace);
            builder.Add(2, McKM.Resources.Strings.InputOption_SelectPane_ThreePoints);
            builder.Add(3, McKM.Resources.Strings.InputOption_SelectPane_Normal);
            builder.Complete();

            // Store Input jig snap options
            AutoSnapMode snapAuto = input.AutoSnap;
            OsnapModeMask snapMask = input.SnapMode;
            Osnap3dModeMask snap3dMask = input.SnapMode3D;
            InputJig.OsnapOverrideMode snapMode = input.SnapOverrideMode;
            InputJig.Osnap3dOverrideMode snap3dMode = input.Snap3dOverrideMode;

            // Current mode while positive. A value of zero or below ends the loop and is returned
            // as the result.
            int iCommand = 1;
            int iPoint = 0;
            // Picked points for modes 2 and 3; iPoint is the slot being asked for.
            Point3d[] points = new Point3d[3];
            // A plain McTransientGraphics without names: every preview is removed with HideAll.
            var tg = new McTransientGraphics();

            EventHandler<InputEventArgs> oldMouseMove = input.MouseMove;
            // In mode 3, after the base point is picked, an arrow from it to the cursor previews
            // the normal. Mode 2 only clears the preview, and mode 1 leaves it alone.
            input.MouseMove = (s, e) =>
            {
                if (iCommand == 2)
                {
                    tg.HideAll();
                    return;
                }
                else if(iCommand == 3)
                {
                    tg.HideAll();
                    if (iPoint == 1)
                    {
                        var sheet = McDocument.ActiveSheet;
                        // ScaleOrAngle from the active camera scales the arrow dimensions, so its
                        // size follows the view.
                        double rKfJig = sheet.ActiveView.Camera.ScaleOrAngle;

                        Point3d pt1st = points[0];
                        Vector3d vectNormal = e.Point - pt1st;
                        double rLength = vectNormal.Length;

                        // Example with rKfJig 1: the head length is 20. With the cursor 100 away,
                        // the shaft is a cylinder of radius 2 and length 80, and the head is a
                        // cone of radius 5. When the cursor is closer than 20, only the head is
                        // drawn.
                        const double c_rArrorLength = 20;

                        double cone = c_rArrorLength * rKfJig;
                        if (rLength > cone)
                        {
                            EntityGeometry egLine = new EntityGeometry(new Cylinder(pt1st, vectNormal, 2 * rKfJig, rLength - cone));
                            egLine.Color = Color.Yellow;
                            tg.Show(egLine);
                        }

                        if (Util.FGT(rLength, 0.0, KmUtil.dTol))
                        {
                            EntityGeometry egNrth = new EntityGeometry(new Cone(e.Point, -vectNormal, 0, 5 * rKfJig, cone));
                            egNrth.Color = Color.Yellow;
                            tg.Show(egNrth);
                        }
                    }
                }
            };
            // Snap settings are changed only when the mode differs from the previous pass, so
            // repeated steps of one mode keep any settings made meanwhile.
            int iCmdPrev = -1;
            for(;iCommand > 0;)
            {
                // The menu state is refreshed with the current mode before each step.
                builder.State(-1, iCommand);
                builder.Complete();

                switch (iCommand)
                {
                    case 1:
                    {
                        tg.HideAll();
                        if (iCommand != iCmdPrev)
                        {
                            // Face mode turns off auto snap and point snaps and overrides 3D
                            // snapping to faces, so the cursor lands on faces that SelectGeometry
                            // then filters to planar segments.
                            input.AutoSnap = AutoSnapMode.Off;
                            input.SnapMode = OsnapModeMask.None;
                            input.SnapOverrideMode = InputJig.OsnapOverrideMode.Override;
                            input.SnapMode3D = Osnap3dModeMask.None;
                            input.Snap3dOverrideMode = InputJig.Osnap3dOverrideMode.Face;
                            iCmdPrev = iCommand;
                        }
                        // The code SelectGeometry returns becomes the new mode value. InputOK with
                        // geometry gives the face's plane and, being negative, ends the loop. Any
                        // other value ends the loop if it is zero or below, or selects the mode
                        // with that id.
                        iCommand = SelectGeometry(input, prompt, objectIds, EntityGeomType.kPlaneSegment, inputOptions, out EntityGeometry geometry, out inputResult);
                        if (iCommand == InputOK && geometry != null)
                        {
                            plane = geometry.Plane;
                            continue;
                        }
                    }
                    break;
                    case 2:
                    case 3:
                    {
                        if(iCommand != iCmdPrev)
                        {
                            // Entering a point mode restarts at the first point and puts back the
                            // caller's own snap settings, with auto snap off.
                            iPoint = 0;
                            input.AutoSnap = AutoSnapMode.Off;
                            input.SnapMode = snapMask;
                            input.SnapOverrideMode = snapMode;
                            input.SnapMode3D = snap3dMask;
                            input.Snap3dOverrideMode = snap3dMode;
                            iCmdPrev = iCommand;
                        }
                        // Mode 3 uses only the first two prompts: its second point sets the
                        // normal's direction.
                        string sPrompt = null;
                        if (iPoint == 0)
                            sPrompt = McKM.Resources.Strings.Specify1stPointOfThePlain_Prompt;
                        else if (iPoint == 1)
                            sPrompt = McKM.Resources.Strings.Specify2ndPointOfThePlain_Prompt;
                        else if (iPoint == 2)
                            sPrompt = McKM.Resources.Strings.Specify3rdPointOfThePlain_Prompt;

                        inputResult = input.GetPoint(sPrompt);
                        if (inputResult.Result == InputResult.ResultCode.Command)
                        {
                            // A picked point fills the current slot. A point equal to an earlier
                            // one leaves iPoint unchanged, so the same point is asked for again.
                            points[iPoint] = inputResult.Point;
                            if (iCommand == 2)
                            {
                                if (iPoint == 1)
                                {
                                    if (points[1] != points[0])
                                        iPoint++;
                                }
                                else if (iPoint == 2)
                                {
                                    if (points[2] != points[0] && points[2] != points[1])
                                    {
                                        // Three distinct points define the plane, passed in the
                                        // order second, first, third; setting iCommand to -1
                                        // (InputOK) ends the loop.
                                        plane = new Plane3d(points[1], points[0], points[2]);
                                        iCommand = -1;
                                    }
                                }
                                else
                                    iPoint++;
                            }
                            else if (iCommand == 3)
                            {
                                if (iPoint == 1)
                                {
                                    if (points[1] != points[0])
                                    {
                                        // Base point plus direction: for example (0,0,0) and
                                        // (0,0,10) give the plane through the origin with normal
                                        // (0,0,1).
                                        plane = new Plane3d(points[0], (points[1] - points[0]).GetNormal());
                                        iCommand = -1;
                                    }
                                }
                                else
                                    iPoint++;
                            }
                        }
                        else if (inputResult.Result == InputResult.ResultCode.Cancel)
                            iCommand = InputCancel;
                        else if (inputResult.Result == InputResult.ResultCode.Enter)
                        {
                            // When neither Enter flag applies, iCommand is unchanged and the same
                            // step repeats. An allowed Enter ends the loop with plane null.
                            if (input.IsKeyPressed((int)System.Windows.Forms.Keys.ShiftKey) && (inputOptions & Input3dOptions.AllowShiftEnter) != 0)
                                iCommand = InputDone;
                            else if ((inputOptions & Input3dOptions.AllowEnter) != 0)
                                iCommand = InputOK;
                        }
                        else if (inputResult.Result == InputResult.ResultCode.Command)
                            iCommand = input.GetCommand().CommandID;
                    }
                    break;
                }
            }
            // Preview, handler and every saved snap setting are restored on the single exit path
            // after the loop.
            tg.HideAll();
            input.MouseMove = oldMouseMove;
            input.AutoSnap = snapAuto;
            input.SnapMode = snapMask;
            input.SnapOverrideMode = snapMode;
            input.SnapMode3D = snap3dMask;
            input.Snap3dOverrideMode = snap3dMode;

            return iCommand; // Unknown command (trak jig hook)
        }

        /// <summary>
        /// Describes a 3D profile or plate as a straight member. Tfm maps local coordinates to
        /// world; the section outline lies in the local XY plane, and the member runs Length along
        /// local +Z from it. Instances are built only through FromObject.
        /// </summary>
        public class KmObjectInfo
        {
            /// <summary>
            /// Tfm maps local to world and TfmInversed maps world to local. TfmLocalCS is identity
            /// for profiles; for plates it is the extra shift and quarter turn that Tfm already
            /// includes.
            /// </summary>
            public Matrix3d Tfm;
            public Matrix3d TfmInversed;
            public Matrix3d TfmLocalCS;

            public Point3d StartPointLocal;
            public Point3d StartPointWorld;

            public Point3d EndPointLocal;
            public Point3d EndPointWorld;

            public double Length;

            /// <summary>
            /// Bounds of the object section
            /// </summary>
            public BoundBlock SectionBoundsLocal;

            public Point3d StartMidPointLocal;
            public Point3d StartMidPointWorld;
            
            public Point3d EndMidPointLocal;
            public Point3d EndMidPointWorld;

            /// <summary>
            /// Section outlines in local coordinates. GetGeometryListCopy hands out new objects
            /// built from these.
            /// </summary>
            public List<EntityGeometry> GeometryList;

            private KmObjectInfo() {}

            /// <summary>
            /// Returns null for null input, for objects that are not 3D, for types other than
            /// KmObjectInstance and KmPlateInstance, and for profiles without section geometry.
            /// </summary>
            public static KmObjectInfo FromObject(object objectToCut)
            {
                if(objectToCut == null)
                    return null;

                KmObjectInfo instData = new KmObjectInfo();
                if (objectToCut is KmObjectInstance)
                {
                    KmObjectInstance obj = (KmObjectInstance)objectToCut;
                    if (!obj.Is3d)
                        return null;

                    // Profile end points come from the instance itself and are taken into local
                    // coordinates through the inverted ECS.
                    obj.GetECS(out instData.Tfm);
                    instData.TfmInversed = instData.Tfm.Inverse();
                    instData.TfmLocalCS = Matrix3d.Identity;

                    instData.Length = obj.GetLengthOfThisInstance(false);
                    instData.StartPointWorld = obj.GetStart();
                    instData.StartPointLocal = instData.StartPointWorld.TransformBy(instData.TfmInversed);
                    instData.EndPointWorld = obj.GetEnd();
                    instData.EndPointLocal = instData.EndPointWorld.TransformBy(instData.TfmInversed);

                    KmObject.KmCompositeSectionType sectionComposite = obj.SectionType;
                    KmObjectInstance.KmDrawInstData objData;
                    // The 2D section geometry of the profile; its bounds give the section box and
                    // the mid points.
                    instData.GeometryList = obj.MakeInstance2DGeometry(obj.PresentType, McParametricObject.ViewType.Section, sectionComposite, false, out objData, null, null);
                    if (instData.GeometryList == null || instData.GeometryList.Count == 0)
                        return null;

                    instData.SectionBoundsLocal = new BoundBlock();
                    // The bounding boxes of all section items are merged into one, made orthogonal
                    // after each merge.
                    foreach(var eg in instData.GeometryList)
                    {
                        instData.SectionBoundsLocal.MergeWith(eg.OrthoBndBlock);
                        // Нужно для сложных сечений 
                        instData.SectionBoundsLocal.MakeOrthogonal();
                    }

                    // The start mid point is the centre of the section box; the end mid point is
                    // the same point moved Length along local Z. For example, centre (0,50,0) and
                    // Length 3000 give (0,50,3000).
                    instData.StartMidPointLocal = instData.SectionBoundsLocal.Center;
                    instData.StartMidPointWorld = instData.StartMidPointLocal.TransformBy(instData.Tfm);

                    instData.EndMidPointLocal = instData.StartMidPointLocal;
                    instData.EndMidPointLocal.Z += instData.Length;
                    instData.EndMidPointWorld = instData.EndMidPointLocal.TransformBy(instData.Tfm);
                }
                else if(objectToCut is KmPlateInstance)
                {
                    KmPlateInstance obj = (KmPlateInstance)objectToCut;
                    if (!obj.Is3d)
                        return null;

                    // The plate's outer loop supplies its Y extent. The section is a rectangle
                    // with corners (0, minY) and (-Thickness, minY + height). For example, a loop
                    // spanning Y 10 to 210 with thickness 12 gives (0,10,0) and (-12,210,0).
                    Polyline3d loopExternal = obj.Loops_xy.External;
                    BoundBlock loopBounds = loopExternal.OrthoBoundBlock();

                    // Преобразуем контур границы в сечение
                    instData.SectionBoundsLocal = new BoundBlock(new Point3d(0, loopBounds.MinPoint.Y, 0),
                                                                 new Point3d(-obj.Thickness, loopBounds.MinPoint.Y + loopBounds.SizeByY, 0));
                    loopExternal = Polyline3d.CreateRectangle(instData.SectionBoundsLocal.MinPoint, instData.SectionBoundsLocal.MaxPoint);
                    instData.GeometryList = new List<EntityGeometry>() { new EntityGeometry(loopExternal) };

                    // Локальная система координат сечения: сдвиг по X и поворот вокруг оси Y
                    obj.GetECS(out instData.Tfm);
                    // TfmLocalCS shifts by the loop's minimum X and turns a quarter turn about Y.
                    // Tfm combines the plate ECS with it, so the plate can be handled like a
                    // profile whose section is the rectangle above.
                    instData.TfmLocalCS = Matrix3d.MakeTranslation(loopBounds.MinPoint.X, 0, 0);
                    instData.TfmLocalCS = instData.TfmLocalCS.PostMultiplyBy(Matrix3d.Rotation(Math.PI / 2, Vector3d.YAxis, Point3d.Origin));
                    instData.Tfm = instData.Tfm.PostMultiplyBy(instData.TfmLocalCS);
                    instData.TfmInversed = instData.Tfm.Inverse();

                    instData.Length = obj.Length;
                    instData.StartMidPointLocal = instData.SectionBoundsLocal.Center;
                    instData.StartMidPointWorld = instData.StartMidPointLocal.TransformBy(instData.Tfm);
                    instData.EndMidPointLocal = instData.StartMidPointLocal;
                    instData.EndMidPointLocal.Z += instData.Length;
                    instData.EndMidPointWorld = instData.EndMidPointLocal.TransformBy(instData.Tfm);

                    // A plate has no separate start and end points: they are set to the section
                    // mid points.
                    instData.StartPointLocal = instData.StartMidPointLocal;
                    instData.StartPointWorld = instData.StartMidPointWorld;
                    instData.EndPointLocal = instData.EndMidPointLocal;
                    instData.EndPointWorld = instData.EndMidPointWorld;
                }
                else
                    return null;

                return instData;
            }

            /// <summary>
            /// Returns null when there is no geometry. Otherwise it returns a new list with a new
            /// EntityGeometry constructed from each stored item, so changes to the list leave
            /// GeometryList intact.
            /// </summary>
            public List<EntityGeometry> GetGeometryListCopy()
            {
                if (GeometryList == null || GeometryList.Count == 0)
                    return null;

                List<EntityGeometry> geomList = new List<EntityGeometry>();
                foreach (var eg in GeometryList)
                    geomList.Add(new EntityGeometry(eg));

                return geomList;
            }
        }

        /// <summary>
        /// Select profile end - single act - 1st or 2nd end
        /// </summary>
        /// <param name="input">Input jig instance, if not specified, it will be created inside.</param>
        /// <param name="prompt">Prompt message</param>
        /// <param name="profile">A structural object whose extents will be used to find an end</param>
        /// <param name="callback">Temporary callback that may provide graphics</param>
        /// <param name="inputOptions">Input options</param>
        /// <param name="bEnd">[Out param] true if the end point is closer than the start point</param>
        /// <param name="inputResult">[Out param] Input jig result</param>
        /// <returns>-1 (Ok), -2 ([Shift]+[Enter]), -3 (Escape), -4 (no profile)</returns>
        public static int GetProfileEnd(this InputJig input, string prompt, KmObjectInstance profile, Action<bool, Point3d> callback, Input3dOptions inputOptions, out bool bEnd, out InputResult inputResult)
        {
            // bEnd is set only for an InputOK result; every other outcome leaves it false.
            bEnd = false;
            inputResult = null;

            // A profile is required: without one the method returns InputError before touching the
            // jig.
            if (profile == null)
                return InputError;

            if (input == null)
                input = new InputJig();
            input.For3d = true;
            input.SetCommands("");

            // True when the point is strictly nearer the profile end than its start; ties count as
            // the start. For example, start (0,0,0), end (1000,0,0) and point (600,0,0): 400 <
            // 600, so true.
            Func<Point3d, bool> funcGetEnd = (pt) =>
            {
                Point3d pt1st = profile.GetStart();
                Point3d pt2nd = profile.GetEnd();
                double rDist1st = pt1st.DistanceTo(pt);
                double rDist2nd = pt2nd.DistanceTo(pt);
                return (rDist2nd < rDist1st) ? true : false;
            };
            EventHandler<InputEventArgs> oldMouseMove = input.MouseMove;
            // The handler is replaced only when a callback exists; otherwise the caller's own
            // handler stays active during the prompt.
            if (callback != null)
            {
                input.MouseMove = (s, e) =>
                {
                    callback(funcGetEnd(e.Point), e.Point);
                };
            }

            int ret = 0;
            // ret stays 0, and the prompt repeats, for Enter or Shift+Enter that inputOptions does
            // not allow and for result codes not handled here.
            do
            {
                inputResult = input.GetPoint(prompt);
                if (inputResult.Result == InputResult.ResultCode.Command)
                    ret = InputOK;
                else if (inputResult.Result == InputResult.ResultCode.Cancel)
                    ret = InputCancel;
                else if (inputResult.Result == InputResult.ResultCode.Enter)
                {
                    // Checking [Enter] and [Shift]+[Enter] keys
                    if (input.IsKeyPressed((int)System.Windows.Forms.Keys.ShiftKey) && (inputOptions & Input3dOptions.AllowShiftEnter) != 0)
                        ret = InputDone; // For [Shift]+[Enter] key
                    else if ((inputOptions & Input3dOptions.AllowEnter) != 0)
                        ret = InputOK;
                }
            } while (ret == 0);

            input.MouseMove = oldMouseMove;
            // bEnd is computed from inputResult.Point for every InputOK, including one that came
            // from an allowed Enter.
            if (ret == InputOK)
                bEnd = funcGetEnd(inputResult.Point);

            return ret;
        }

        /// <summary>
        /// Values are cast directly into EntityGeometry.Weight by the TransientGraphicsEx drawing
        /// methods; Wt000 is the default thickness in ShowCSAxis and ShowDimensions.
        /// </summary>
        public enum LineWeight : int
        {
            Wt000 = 0,
            Wt005 = 5,
            Wt009 = 9,
            Wt013 = 13,
            Wt015 = 15,
            Wt018 = 18,
            Wt020 = 20,
            Wt025 = 25,
            Wt030 = 30,
            Wt035 = 35,
            Wt040 = 40,
            Wt050 = 50,
            Wt053 = 53,
            Wt060 = 60,
            Wt070 = 70,
            Wt080 = 80,
            Wt090 = 90,
            Wt100 = 100,
            Wt106 = 106,
            Wt120 = 120,
            Wt140 = 140,
            Wt158 = 158,
            Wt200 = 200,
            Wt211 = 211,
            WtByLayer = -1,
            WtByBlock = -2,
            WtByLwDefault = -3
        }
    }
}
