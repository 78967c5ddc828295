using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Pelvira.Graphics;

namespace McKM
{
    public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        #region Состояния отрисовки арматуры
        /// <summary>
        /// Объект, отвечающий за обработку состояния интерактивной установки общих арматурных стержней
        /// </summary>
        private partial class CommonBarPlacementMode
        {
            #region Перечисления и структуры данных

            /// <summary>
            /// Команды состояния установки общих арматурных стержней.
            /// </summary>
            public enum CommandMode
            {
                Default = 1,                // Состояние по умолчанию.
                Exit = 2,                   // Состояния выхода.
                PolylineSelect = 3,   // Состояние выбора полилинии для ривязки арматурного стержня.
                ViewSelect = 4,             // Выбор вида, для привязки арматурного стержня.
                AnalogSelect = 5,           // Выбор арматурного стержня для простановки по его образу.
                ProtectiveLayerSetup = 6,  // Состояние установки толщины защитного слоя бетона от прикосаемой полилинии при простановке арматуры.
                Undo = 7,                   // Сброс выбора.
                Distribute = 8,             // Включить распределение.
                Arc = 9,         // Состояние дуги
            }
            #endregion

            #region Обработка состояния установки защитного слоя бетона

            /// <summary>
            /// Обработчик события перемещения курсора в состоянии установки толщины защитного слоя бетона.
            /// </summary>
            /// <param name="sender">Источник события.</param>
            /// <param name="e">Аргументы события.</param>
            private void OnProtectiveLayerSetupMouseMove(object sender, InputEventArgs e)
            {
                //Восстановлениие величины защитного слоя. Необходимо для правильного вычислиния положения арматурного стержня от полилинии.
                m_bar.ProtectiveLayer = m_savedProtectiveLayer;

                //Перрисовывем арматурный стержень при его связывании с полилинией.
                RedrawBaseShapeBar();

                //Определение плоскости построения полилинии, для вычисления в ней точки на полилинии ближайшей к курсору.
                if (!m_basePline.IsPlanar(out Plane3d plLoc))
                    return;

                //Определение положения арматурного стержня относительно полилинии. Напрвление обхода задано в 0-1-2 пользователе, формирующим полилинию
                double distance = GetDistanceFromPolylineByPoint(e.Point, m_basePline, plLoc.Normal, KmUtil.Tol, out Point3dOnCurve pntOnCrv, out Vector3d crvNormal);

                //Пересчет расстояния от полилинии до арматуры в величину защитного слоя бетона.
                m_bar.ProtectiveLayer = distance / (1.0 / m_bar.DbEntity.DScale);

                //Отображение в интерактивном режиме вектора положения арматуры от полилинии.
                if (pntOnCrv != null)
                {
                    // The guide segment runs from the closest point on the polyline back along the
                    // signed normal by the measured distance, so it ends at the cursor's
                    // projection and flips side with the sign of the distance.
                    var geom = new EntityGeometry(new LineSeg3d(pntOnCrv.Pnt3d, pntOnCrv.Pnt3d - crvNormal * distance));
                    // Line type 6 draws the guide so it stands apart from the bar preview; the
                    // number is passed to the platform as is.
                    geom.LineType = 6;
                    m_transientGraphics.Show(geom);
                }

                //Обновление свойств арматурного стержня.
                m_bar.UpdateWithProperties();
            }

            /// <summary>
            /// Отрисовка арматурного стержня при его связывании с полилинией.
            /// </summary>
            private void RedrawBaseShapeBar()
            {

                // All transient graphics are cleared first, otherwise every mouse move would leave
                // the previous bar preview and guide segment on screen.
                m_transientGraphics.HideAll();

                // The bar shape is rebuilt from the base polyline on each redraw, so the preview
                // always reflects the protective layer restored just before this call.
                m_bar.SetBaseShape(m_basePline);

                // The frontal projection geometry comes in the bar's own coordinate system and
                // must be moved into the drawing by the bar's ECS before it is shown.
                List<EntityGeometry> geoms = m_bar.GetFrontalProjectionGeometry(Color.Black);

                m_bar.GetECS(out Matrix3d transform);

                // When the bar yields no geometry nothing is shown, and the screen stays cleared.
                if (geoms != null)
                {
                    foreach (EntityGeometry geom in geoms)
                        geom.TransformBy(transform);

                    m_transientGraphics.Show(geoms);
                }
            }

            /// <summary>
            /// Обновление графического объекта базовой полилинии.
            /// </summary>
            private void UpdateBasePlineGeometry()
            {
                // The preview entity takes the current base polyline each time, so edits to the
                // polyline appear without creating a new entity.
                m_basePlineGeom.Geometry = m_basePline;
                m_basePlineGeom.DbEntity.Color = Color.Gray;

                // An entity already in the document is only updated when it was changed, which
                // avoids needless redraws.
                if (m_basePlineGeom.DbEntity.IsModified)
                    m_basePlineGeom.DbEntity.Update();

                // On first use the entity is not yet in the document; it is added and then updated
                // so it appears at once.
                if (m_basePlineGeom.DbEntity.DocumentID.IsNull)
                {
                    m_basePlineGeom.DbEntity.AddToCurrentDocument();
                    m_basePlineGeom.DbEntity.Update();
                }
            }

            /// <summary>
            /// Определение растояния между точкой и полилинией.
            /// </summary>
            /// <param name="point">Точка, до которой определяется расстояния.</param>
            /// <param name="pline">Полилиния, от которой определяется растояния</param>
            /// <param name="planeNormal">Нормаль плоскости построения полилинии.</param>
            /// <param name="tol">Геометричский допуск.</param>
            /// <param name="pntOnCrv">Точка на полилинии, ближайшая к заданой точке.</param>
            /// <param name="crvNormal">Нормаль полилинии в точке ближайшей точке.</param>
            /// <returns>Возвращает расстояния от полилинии до заданой точки.</returns>
            private static double GetDistanceFromPolylineByPoint(Point3d point, Polyline3d pline, Vector3d planeNormal, Tolerance tol, out Point3dOnCurve pntOnCrv, out Vector3d crvNormal)
            {
                // The closest point is taken within the shared geometric tolerance, so the result
                // may lie at a vertex as well as inside a segment.
                pntOnCrv = pline.GetClosestPointTo(point, tol);

                // The vector runs from the cursor to the curve, so its projection on the normal
                // gives a signed distance whose sign tells the side of the polyline.
                Vector3d v = pntOnCrv.Pnt3d - point;

                // The first derivative gives the tangent direction at the closest point; at a
                // vertex it belongs to the segment the parameter falls on.
                var d = pntOnCrv.Deriv(1);

                // The tangent crossed with the plane normal lies in the polyline plane at right
                // angles to the curve; its side follows the polyline's direction, so the same
                // cursor gives opposite signs on a reversed polyline.
                crvNormal = d.CrossProduct(planeNormal).GetNormal();

                // For example, a cursor 25 units off a straight segment gives plus or minus 25
                // according to its side, while movement along the segment does not change the
                // value.
                return v.DotProduct(crvNormal);
            }
            #endregion
        }

        /// <summary>
        /// Объект, отвечающий за обработку состояния интерактивной установки арматурного сечения
        /// </summary>
        private class SectionPlacementMode
        {
            /// <summary>
            /// Платформа, на которой первое динамическое измерение делается активным
            /// </summary>
            private const int ActiveFirstDimPlatformId = 4096;

            /// <summary>
            /// These ids are kept so that objects excluded later, such as the distribution object,
            /// are added to the same list and not in place of it.
            /// </summary>
            private List<McObjectId> m_excludeIds = new();

            /// <summary>
            /// Объект захвата точки 
            /// </summary>
            InputJig m_jig;

            /// <summary>
            /// Указатель на создаваемый объект арматурного сечения
            /// </summary>
            RfBarInstance m_rfBar;

            /// <summary>
            /// Указатель на объект-арматурное сечение, проставленный последним в ряду
            /// </summary>
            static RfBarInstance s_prevSnapBar;

            /// <summary>
            /// Указатель на временный объект распределения сечения
            /// </summary>
            RfDistributionInstance m_rfDistr;

            /// <summary>
            /// Объект динамических измерений
            /// </summary>
            McDynamicDimensionContainer m_dims;

            /// <summary>
            /// Флаг, указывающий на возможность задания расстояний с помощью динамического ввода 
            /// </summary>
            bool m_bSnapDistanceSetup;

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="bar">Указатель на создаваемый объект арматурного сечения</param>
            public SectionPlacementMode(RfBarInstance bar)
            {
                m_rfBar = bar;
            }

            /// <summary>
            /// Вызов интерактивной установки
            /// </summary>
            public void RunMode()
            {
                // The jig is also kept in a field so the event handlers can reach it; the using
                // block disposes it when placement ends.
                using (InputJig jig = m_jig = new InputJig())
                {
                    _RunMode();
                    // The bar is modified and updated after input even when input was cancelled;
                    // an erased bar is then caught below by its null document id.
                    m_rfBar.TryModify();
                    m_rfBar.DbEntity.Update();

                    // The chain of placed sections is broken when the bar is not in the document,
                    // belongs to a parent object, or is not placed in multiple-insertion mode.
                    if (m_rfBar.DbEntity.DocumentID.IsNull
                    || !m_rfBar.ParentObjectId.IsNull
                    || !m_rfBar.IsMultipleInsertion)
                    {
                        s_prevSnapBar = null;
                    }
                    else if (!m_rfBar.SnapParameter.IsNull)
                    {
                        // сохранить ссылку на объект-арматурное сечение, проставленный последним в ряду
                        s_prevSnapBar = m_rfBar;
                    }
                }
            }

            /// <summary>
            /// Основной метод вызова интерактивной установки арматурного сечения
            /// </summary>
            void _RunMode()
            {
                // установить тип проекции
                m_rfBar.Projection = RfProjectionView.Section;

                // если сегменты отсутствую, то устанавливать базовую линию
                if (m_rfBar.SegmentsCount == 0)
                    m_rfBar.SetBaseShape(new LineSeg3d(Point3d.Origin, new Point3d(300, 0, 0)));

                m_jig.SetInputOptions(InputJig.InputReturnMode.Other);
                m_jig.ForceInputNumbers = true;
                m_jig.MouseMove = OnSectionMouseMove;
                m_jig.GetDynamicDimensionContainer = OnGetDDContainer;
                m_jig.SetDynamicDimensionValues = OnSetDDValues; 
                // The view instances of the host group are excluded from snapping, so the cursor
                // does not snap to the object being built.
                m_excludeIds.AddRange( m_rfBar.HostGroup.GetViewsInstancesByDoc(null, true, true).Select(x => ((McObject)x).ID));
                m_excludeIds.Add(((McObject)m_rfBar).ID);
                m_jig.ExcludeObjects(m_excludeIds);
                InputResult inp = null;
                // если был предыдущий объект-арматурное сечение, проставленный последним в ряду
                if (s_prevSnapBar != null)
                {
                    m_jig.DashLine = true;
                    // The distribute command exists only when a previous section is there, because
                    // distribution takes that section's snap parameter.
                    m_jig.BuildCommand(1, 0).Add(1, Resources.Strings.Distribute).Complete();
                    // With a previous section, the rubber line starts at its centre, so a typed
                    // number is read as a distance from that section.
                    inp = m_jig.GetPoint(Resources.Strings.SelPosOrInputDist, s_prevSnapBar.GetSectionCenter());
                }
                else inp = m_jig.GetPoint(Resources.Strings.SelectPosition);

                // если захват завершен с помощью команды
                if (inp.Result == InputResult.ResultCode.Command)
                {
                    var cmdArgs = m_jig.GetCommand();
                    // если была выбрана команда - распределение, то вызывается обработчик распределения данного арматурного сечения
                    if (cmdArgs.CommandID == 1)
                    {
                        // Distribution replaces the normal placement, so the method returns
                        // without the cancel handling below.
                        OnDistributionOption();
                        return;
                    }
                    // если была задана строка ввода, то пытаемся парсить ввод пользователя
                    else if (!string.IsNullOrEmpty(cmdArgs.UserInput))
                    {
                        // Input that cannot be parsed is ignored and the bar stays where it is.
                        try
                        {
                            // метод парсить ввод пользователя
                            ParseUserInput(cmdArgs.UserInput, inp);
                        }
                        catch { }
                    }
                    // After command input the bar is kept even when parsing failed.
                    return;
                }

                // если ввод не завершен успешно, то удалить объект
                if (inp.Result != InputResult.ResultCode.Normal)
                {
                    // A bar whose distance was set through dynamic input is kept even though the
                    // final input was not confirmed.
                    if (!m_bSnapDistanceSetup)
                        m_rfBar.DbEntity.Erase();
                }
            }

            private bool GetRfBarFromInputResult(InputEventArgs ir, out RfBarInstance rfBar, out KmAsmOccInst asmOccIst)
            {
                rfBar = null;
                asmOccIst = null;
                var id = ir.SnapedObjectId;
                // A snap to an assembly occurrence is resolved to the source object under the
                // point, so bars inside assemblies can be snapped to as well.
                if (id.IdentifiesObjectOfType<KmAsmOccInst>())
                {
                    asmOccIst = id.GetObjectOfType<KmAsmOccInst>();
                    id = asmOccIst.GetSrcObjectByPoint(ir.Point);
                }

                if (id.IdentifiesObjectOfType<RfBarInstance>())
                {
                    rfBar = id.GetObjectOfType<RfBarInstance>();
                    return true;
                }
                return false;
            }

            private void ParseUserInput(string str, InputResult ir)
            {
                // Invariant culture makes the decimal separator always a point, whatever the
                // system locale.
                var value = Double.Parse(str, CultureInfo.InvariantCulture);

                // Without a previous section the number is an offset along the current snap.
                if (s_prevSnapBar == null)
                {
                    m_rfBar.SetSnapDistance(value);
                    m_rfBar.DbEntity.Update();
                    return;
                }

                RfBarInstance refBar;
                KmAsmOccInst instance;

                GetRfBarFromInputResult(ir, out refBar, out instance);

                // если ссылка на объект-арматурное сечение валидна
                if (refBar != null && refBar.Projection == RfProjectionView.Section)
                {
                    // The snap parameter is taken from the bar under the cursor and only its
                    // distance is replaced by the typed value.
                    var st = refBar.GetSnapParameterAtPoint(ir.Point, instance);

                    st.m_rDist = value;

                    m_rfBar.SetSnapParameter(st);
                }
                else
                {
                    // Otherwise the distance is added to the previous section's offset, and the
                    // sign of the cross product with the snap normal tells the cursor's side; for
                    // example, typing 100 on the negative side lowers an offset of 500 to 400.
                    var diff = ir.Point - s_prevSnapBar.GetSectionCenter();
                    var st = s_prevSnapBar.SnapParameter;
                    Point3d o;
                    Vector3d n;
                    Curve3d seg;
                    st.CalculatePoint(out o, out n, out seg);
                    var cross = diff.CrossProduct(n);
                    // When the cursor lies exactly on the normal line the sign is zero and the
                    // offset does not change.
                    st.m_rDist += value * Math.Sign(cross.Z);
                    m_rfBar.SetSnapParameter(st);
                }
                m_rfBar.DbEntity.Update();
            }

            /// <summary>
            /// Обработка события нажатия кнопки распределения после проставления арматурного сечения
            /// </summary>
            private void OnDistributionOption()
            {
                // Distribution needs the previous section, whose snap parameter and trajectory it
                // reuses.
                if (s_prevSnapBar == null) return;

                // устанавливаем параметр привязки предыдущего сечения
                m_rfBar.SetSnapParameter(s_prevSnapBar.SnapParameter);
                // обновляем сечение
                m_rfBar.DbEntity.Update();

                // удаляем s_prevSnapBar
                s_prevSnapBar.DbEntity.Erase();

                // создаем объект распределения
                m_rfDistr = new RfDistributionInstance();
                // The distribution object must be in the document before its id can be excluded
                // and the bar attached to it.
                m_rfDistr.DbEntity.AddToCurrentDocument();

                // exclude m_rfDistr ссылку
                m_excludeIds.Add(((McObject)m_rfDistr).ID);
                // The new distribution is excluded so the cursor does not snap to its own preview.
                m_jig.ExcludeObjects(m_excludeIds);

                // вычислить траекторию сечения
                m_rfBar.SnapParameter.CalculateSegment(out Curve3d seg);
                // добавить сечение к распределению
                m_rfDistr.SetTrajectoryGeometry(seg);
                // The bar is attached by id, so the bar itself has to stay in the document.
                m_rfDistr.SetObjectToDistribution(((McObject)m_rfBar).ID);

                m_jig.DashLine = false;         // выключить линию
                m_jig.OnCommand = null;         // выключить обработчик команд
                m_jig.MouseMove = OnDistribMouseMove;
                // Command handling is cleared so that typed text in the step prompt is read only
                // as a step length.
                m_jig.SetCommands("");          // очистить доступные входные комманды 

                // считать расстояние между сечениями
                var result = m_jig.GetPoint(Resources.Strings.SpecifyStep, m_rfBar.GetSectionCenter());

                if (result.Result == InputResult.ResultCode.Command)
                {
                    var cmdArgs = m_jig.GetCommand();

                    try
                    {
                        // A step that cannot be parsed leaves the step set by the last mouse move.
                        var stepLen = double.Parse(cmdArgs.UserInput, CultureInfo.InvariantCulture);
                        m_rfDistr.FirstDiapason.StepLength = stepLen;
                        m_rfDistr.DbEntity.Update();
                    }
                    catch
                    {
                    }
                }
                // если захват завершен по ESC
                else if (result.Result == InputResult.ResultCode.Cancel)
                {
                    // удалить объект распределения
                    m_rfDistr.DbEntity.Erase();
                }
            }

            /// <summary>
            /// Устанавливает параметры привязки арматурного стержня при валидном значении.
            /// </summary>
            /// <param name="sender">Источник события.</param>
            /// <param name="e">Аргументы события.</param>
            private void OnSetDDValues(object sender, DynamicDimensionValuesEventArgs e)
            {
                // Dynamic input may arrive with no values; the snap is left unchanged then.
                if (e.DimensionValues.Count == 0) return;

                m_rfBar.SetSnapDistance(e.DimensionValues[0]);
                m_rfBar.DbEntity.Update();

                // This flag stops the bar from being erased when the jig later ends without
                // confirmation.
                m_bSnapDistanceSetup = true;
            }

            private void OnGetDDContainer(object sender, DynamicDimensionContainerEventArgs e)
            {
                // задать контейнер динамических измерений
                if (m_dims != null)
                    e.DynamicDimensionContainer = m_dims;
            }
            /// <summary>
            /// Обрабатывает событие mouse move в состоянии установки арматурного сечения
            /// </summary>
            /// <param name="sender">Источник события</param>
            /// <param name="e">Параметр события</param>
            void OnSectionMouseMove(object sender, InputEventArgs e)
            {
                // спрятать динамические измерения
                HideDimensions(new uint[] { 0, 1 });
                // The view under the cursor is selected before snapping, so the bar follows the
                // view the user points at.
                RfUtil.OnSelectView(e.Point);

                // если не было ничего захвачено
                if (e.SnapedObjectId.IsNull)
                {
                    // установить позицию для арматурного сечения
                    SetRfBarPosition(e.Point, true);
                    // Free positioning resets any earlier snap, so the bar does not keep an offset
                    // from an object it has left.
                    return;
                }
                else
                {
                    // Only bars in section projection are snap targets; other bars fall through
                    // without moving the bar.
                    GetRfBarFromInputResult(e, out RfBarInstance rfBar, out KmAsmOccInst asmOccIst);

                    // если ссылка на объект-арматурное сечение валидна
                    if (rfBar != null && rfBar.Projection == RfProjectionView.Section)
                    {
                        // проверить захват арматурного сечения
                        if (m_rfBar.SnapToBarIfSection(rfBar, e.Point, asmOccIst))
                        {
                            m_rfBar.DbEntity.Update();
                            // вывести динамические измерения        
                            DrawSnapDimensions(m_rfBar.SnapParameter);
                            return;
                        }
                    }
                    // если текущий источник не является объектом сечения арматуры 
                    else if (e.Geometry != null)
                    {
                        // то проверить захват к кривой (примитивы или полилинии)
                        var crv = e.Geometry.AsCurve();
                        // Geometry that is not a curve leaves the bar at its last position.
                        if (crv == null) return;

                        var param = crv.ParamOf(e.Point, KmUtil.Tol);

                        crv.EvalPoint(param, 1, out List<Vector3d> derivatives);

                        // The perpendicular to the tangent gives the side to offset; the Y axis is
                        // used when no derivative is available.
                        var perpVec = derivatives != null && derivatives.Count > 0 ? derivatives[0].GetPerpendicularVector() : Vector3d.YAxis;

                        // The signed offset of the raw cursor from the snapped point tells which
                        // side of the curve the user points to.
                        var cross = perpVec.DotProduct(e.RawPoint - e.Point);

                        var coeff = m_rfBar.DbEntity.Document.ActiveView.GetPixelSize() * 2;

                        double multCoeff = 0;

                        // Within two pixels of the curve the side is unclear, so the bar centre is
                        // put on the curve itself rather than flickering from side to side.
                        if (Math.Abs(cross) > coeff)
                            multCoeff = Math.Sign(cross);

                        var pnt = e.Point + perpVec * (multCoeff * m_rfBar.Radius);

                        if (multCoeff < 0)
                            perpVec = -perpVec;

                        // Offsetting by the radius makes the section touch the curve instead of
                        // having its centre on it.
                        // установить позицию сечения в точку
                        SetRfBarPosition(pnt, true);

                        m_rfBar.GetECS(out Matrix3d m);

                        // The bar is turned so its local Y axis lines up with the chosen
                        // perpendicular; angles are measured about the negative Z axis.
                        var angle = perpVec.GetAngleTo(Vector3d.YAxis.TransformBy(m), -Vector3d.ZAxis);

                        m_rfBar.DbEntity.Transform(Matrix3d.Rotation(angle, Vector3d.ZAxis, pnt));
                        m_rfBar.DbEntity.Update();
                    }
                }
            }

            /// <summary>
            /// Обрабатывает событие mouse move в состоянии распределения арматурного сечения
            /// </summary>
            /// <param name="sender">Источник события</param>
            /// <param name="e">Параметр события</param>
            void OnDistribMouseMove(object sender, InputEventArgs e)
            {
                HideDimensions(new uint[] { 0, 1 });

                // The trajectory of the first section is recomputed each move, and the cursor is
                // projected onto it.
                m_rfBar.SnapParameter.CalculateSegment(out Curve3d seg);
                var firstPnt = seg.GetClosestPointTo(e.Point, KmUtil.Tol);
                var normal = firstPnt.Deriv(1).GetNormal();

                var ptInsertion = m_rfBar.GetSectionCenter();
                var secondPnt = seg.GetClosestPointTo(ptInsertion, KmUtil.Tol);

                var vCross = e.Point - ptInsertion;

                // The side of the cursor along the trajectory sets the distribution direction;
                // cursor and first section on the same side keep the trajectory as it is.
                int change = Math.Sign(normal.DotProduct(vCross));

                m_rfDistr.ReverseTrajectory = (change < 0);

                // The arc length between the two projections is the spacing, measured along the
                // curve and not as a straight line.
                var len = Math.Abs(seg.Length(secondPnt.Parameter, firstPnt.Parameter));

                // The step is never less than the bar diameter and is rounded to whole units; for
                // example, 7.4 with a 12 diameter gives 12.
                var distStep = Math.Max(m_rfBar.Diameter, len);
                m_rfDistr.FirstDiapason.StepLength = Math.Round(distStep);
                m_rfDistr.DbEntity.Update();

                // The container is created on demand, since no dimensions may have been shown
                // before the distribution started.
                if (m_dims == null) m_dims = new McDynamicDimensionContainer();

                MakeDimForTrajectory(seg, secondPnt.Point(), firstPnt.Point(), 0, false);
            }

            /// <summary>
            /// Выполняет привязку арматуного стержня.
            /// </summary>
            /// <param name="pnt">Точка для привязки арматурного стержня.</param>
            /// <param name="bResetSnap">Флаг указывает на необходимость сброса привязки.</param>
            private void SetRfBarPosition(Point3d pnt, bool bResetSnap)
            {
                // The reset comes before moving, so the new centre is not pulled back by the old
                // snap parameter.
                if (bResetSnap) m_rfBar.ResetSnapParameter();
                m_rfBar.SetSectionCenter(pnt);
                m_rfBar.DbEntity.Update();
            }

            /// <summary>
            /// Отключает динамическе измерения
            /// </summary>
            /// <param name="ids">Массив идентификаторов динамических иззмерений</param>
            void HideDimensions(uint[] ids)
            {
                // Nothing is hidden until dimensions have first been created.
                if (m_dims == null) return;
                foreach (var id in ids)
                    m_dims.AddStyle(id, DynamicDimensionMode.Normal);
            }

            /// <summary>
            /// Выводит динамические измерения
            /// </summary>
            /// <param name="snapParam">Параметр</param>            
            void DrawSnapDimensions(RfBarSnapParameter snapParam)
            {
                // When no snap point can be computed, no dimensions are drawn.
                if (!snapParam.CalculatePoint(out Point3d ptLinePnt, out Vector3d normal, out Curve3d seg))
                    return;

                if (m_dims == null)
                    m_dims = new McDynamicDimensionContainer();

                // Segment ends stay at the origin if the curve has no start or end point, as with
                // a closed curve.
                Point3d segStart = new Point3d();
                seg.HasStartPoint(ref segStart);
                Point3d segEnd = new Point3d();
                seg.HasEndPoint(ref segEnd);

                // The snap point is projected onto the segment so the two dimensions meet exactly
                // on it.
                ptLinePnt = seg.ClosestPointTo(ptLinePnt, KmUtil.Tol);
                // Only on this platform, and only for the first bar in a row, is the first
                // dimension made active so typed numbers go to it.
                bool activeFirst = (int)McContext.PlatformID == ActiveFirstDimPlatformId && (s_prevSnapBar == null);

                // Dimension 0 measures from the segment start to the bar and dimension 1 from the
                // bar to the segment end.
                MakeDimForTrajectory(seg, segStart, ptLinePnt, 0, activeFirst);
                MakeDimForTrajectory(seg, ptLinePnt, segEnd, 1, false);
            }

            /// <summary>
            /// Рисует размеры
            /// </summary>
            /// <param name="curve">Направляющая кривая построения размеров</param>
            /// <param name="pt1">Фиксированная точка</param>
            /// <param name="pt2">Динамическая точка</param>
            /// <param name="dimId">Идентификатор размера</param>
            void MakeDimForTrajectory(Curve3d curve, Point3d pt1, Point3d pt2, uint dimId, bool bActive)
            {
                // Only arcs and line segments get a dimension; any other curve leaves the
                // dimension in its previous state.
                if (curve is CircArc3d arc)
                {
                    m_dims.SetArc(dimId, pt1, pt2, arc.Center, Resources.Strings.Offset, 10);
                    if (bActive) m_dims.AddStyle(dimId, DynamicDimensionMode.Active);
                    // Removing the disabled style shows a dimension hidden earlier in the same
                    // mouse move.
                    m_dims.RemoveStyle(dimId, DynamicDimensionMode.Normal);
                }
                else if (curve is LineSeg3d)
                {
                    m_dims.SetLinear(dimId, pt1, pt2, Resources.Strings.Offset, 10, DynamicLinearDimensionType.Aligned, Vector3d.ZAxis);
                    if (bActive) m_dims.AddStyle(dimId, DynamicDimensionMode.Active);
                    m_dims.RemoveStyle(dimId, DynamicDimensionMode.Normal);
                }
            }
        }

        /// <summary>
        /// Объект, отвечающий за обработку состояния интерактивной установки каркаса
        /// </summary>
        private class ClampPlacementMode
        {
            /// <summary>
            /// Идентификатор команды кнопки "назад"
            /// </summary>
            private const int UNDO_CMD_ID = 1;

            /// <summary>
            /// Идентификатор команды выделения полилинии
            /// </summary>
            private const int POLYLINE_CMD_ID = 2;

            /// <summary>
            /// Объект захвата
            /// </summary>
            readonly InputJig m_jig;

            /// <summary>
            /// Указатель на создаваемый объект-каркас
            /// </summary>
            readonly RfBarInstance m_rfBar;

            /// <summary>
            /// Внутренняя полилиния объекта-каркас
            /// </summary>
            readonly Polyline3d m_shapePline;

            /// <summary>
            /// Объект графических отображений в транзиентном режиме
            /// </summary>
            readonly McTransientGraphics m_transientGraphics = new McTransientGraphics();

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="bar">Указатель на создавемый в интерактивном режиме объект-каркас</param>
            public ClampPlacementMode(RfBarInstance bar)
            {
                // The jig is created here and is not disposed by this class.
                m_jig = new InputJig();
                m_shapePline = new Pelvira.Geometry.Polyline3d();
                m_rfBar = bar;
            }

            /// <summary>
            /// Вызов интерактивной установки каркаса
            /// </summary>
            public void RunMode()
            {
                // установить тип проекции
                m_rfBar.Projection = RfProjectionView.Front;
                // Clamps are drawn with rounded bends and with anchors facing opposite ways at the
                // two ends.
                m_rfBar.NodeBend = RfBarInstance.NodeBendMode.Rounding;
                m_rfBar.LeftAnker.AnkerAngle = RfBarInstance.StandardAnkerAngle.r180;
                m_rfBar.RightAnker.AnkerAngle = RfBarInstance.StandardAnkerAngle.rM180;

                InputJig.PropertyInpector.SetSource(m_rfBar);
                _RunMode();

                // The final shape is set from the collected nodes, since mouse-move preview adds a
                // temporary point to the bar.
                m_rfBar.SetBaseShape(m_shapePline);

                FixAnkersAngles(m_rfBar);

                m_transientGraphics.HideAll();
            }

            /// <summary>
            /// Основной метод вызова интерактивной установки каркаса
            /// </summary>
            private void _RunMode()
            {
                // The same exclusions as for sections keep the cursor off the clamp and the views
                // of its group.
                var excludeIds = new List<McObjectId>();
                // exclude all created view reference
                foreach (var instance in m_rfBar.HostGroup.GetViewsInstancesByDoc(null, true, true))
                    excludeIds.Add(((McObject)instance).ID);

                // self-exclude
                excludeIds.Add(((McObject)m_rfBar).ID);
                // exclude objects
                m_jig.ExcludeObjects(excludeIds);

                // строить каркас пока не был введен символ ESC , ENTER
                while (true)
                {
                    m_jig.MouseMove = OnMouseMove;
                    m_jig.SetCommands("");
                    InputResult inp = null;
                    // запросить точку захват 
                    if (m_shapePline.Points.Count > 0)
                    {
                        // Undo is offered only when there is a node to remove; the rubber line
                        // starts at the last node.
                        m_jig.BuildCommand().
                            Add(UNDO_CMD_ID, Resources.Strings.Rf_BarUndo, "U").
                            Complete();
                        inp = m_jig.GetPoint(Resources.Strings.Rf_SpecNextNode, m_shapePline.Points.LastPoint);
                    }
                    else
                    {
                        // Polyline selection is offered only before the first node, because it
                        // builds the whole contour.
                        m_jig.BuildCommand().
                            Add(POLYLINE_CMD_ID, Resources.Strings.Polyline, "P").
                            Complete();
                        inp = m_jig.GetPoint(Resources.Strings.Rf_SpecNextNode);
                    }

                    // если ввод завершился по ESC
                    if (inp == null || inp.Result == InputResult.ResultCode.Cancel || inp.Result == InputResult.ResultCode.Normal)
                        return;

                    // если ввод закончился успешно
                    if (inp.Result == InputResult.ResultCode.Normal)
                    {
                        Point3d point = inp.Point;
                        double radius = 0;
                        // A node snapped to a bar section is moved and given that bar's radius and
                        // id, so the clamp wraps around the bar.
                        var isSnapToCircle = IsSnapToCircle(inp, ref radius, ref point, out McObjectId barID);
                        m_shapePline.Points.Add(point);
                        m_rfBar.SetBaseShape(m_shapePline);

                        if (isSnapToCircle)
                        {
                            var lastKnot = m_rfBar.GetLastKnot();
                            if (lastKnot != null)
                            {
                                lastKnot.SetSnapedBarRadius(radius);
                                lastKnot.SetSnapedBarId(barID, point);
                            }
                        }

                        FixAnkersAngles(m_rfBar);
                    }

                    // если ввод закончился с помощью ввода команды ( кнопка "назад" или кнопка - выделения полилинии)
                    else if (inp.Result == InputResult.ResultCode.Command)
                    {
                        var cmdArgs = m_jig.GetCommand();
                        if (cmdArgs.CommandID == UNDO_CMD_ID)
                        {
                            // Undo removes the last vertex only; on an empty contour it does
                            // nothing.
                            var count = m_shapePline.Vertices.Count;
                            if (count > 0)
                                m_shapePline.Vertices.RemoveVertexAt((uint)(count - 1));
                        }
                        else if (cmdArgs.CommandID == POLYLINE_CMD_ID)
                        {
                            // запустить интерактивный выбор полилинии и проверка результата интерактивонго выбора полилинии
                            var isCanceled = OnPolylineSelectCommand();
                            // The loop ends after a contour is built from a polyline as well as
                            // when selection is cancelled, since both return here.
                            if (isCanceled) return;
                        }
                    }
                    // Redrawing after every input clears the mouse-move preview point from the
                    // screen.
                    DrawBaseClamp();
                }
            }

            /// <summary>
            /// Обработка интерактивного выбора полилинии в состоянии создания каркаса
            /// </summary>
            /// <returns>вернет <see cref="true" /> если контур каркаса задан по выбранной геометрии</returns>
            private bool OnPolylineSelectCommand()
            {
                // The mouse-move preview is switched off during selection so it does not change
                // the bar while objects are picked.
                m_jig.MouseMove = null;
                m_jig.SetCommands("");        // очистить доступные входные комманды 

                // запросить объект выбора
                var inp = m_jig.SelectObject(Resources.Strings.Rf_SpecifyBarContour);
                // если выбор не завершен успешно
                if (inp.Result != InputResult.ResultCode.Normal)
                    return false;

                var curve = GetCurveFromInputResult(inp, out McDbEntity entity);

                // Curves that are not acceptable leave the contour empty and return to node input.
                if (!IsAcceptableCurve(curve))
                    return false;

                // добавить геометрию в состав внутрянней полилинии
                if (!m_shapePline.AddGeometry(curve))
                    return false;

                DrawBaseClamp();

                m_jig.BuildCommand(POLYLINE_CMD_ID, -1).
                    Add(1, Resources.Strings.Yes, "Y").
                    Add(2, Resources.Strings.No, "N").
                    Complete();

                m_jig.GetTextInput(Resources.Strings.Rf_RemoveSourceObject);
                // Command 1 means Yes here; the source curve is erased only then, after its
                // geometry has been copied into the contour.
                if (m_jig.GetCommand().CommandID == 1)
                    entity.Erase();

                return true;
            }

            /// <summary>
            /// Отрисовка каркаса по заполненным данным внутренней полилинии 
            /// </summary>
            private void DrawBaseClamp()
            {
                m_transientGraphics.HideAll();

                // установка внтренней полилинии каркаса
                m_rfBar.SetBaseShape(m_shapePline);

                FixAnkersAngles(m_rfBar);

                // When no geometry comes back the bar entity is updated directly instead of shown
                // as a preview.
                var geoms = m_rfBar.GetFrontalProjectionGeometry(Color.Black);
                m_rfBar.GetECS(out Matrix3d transform);
                if (geoms != null)
                {
                    foreach (var geom in geoms)
                        geom.TransformBy(transform);

                    m_transientGraphics.Show(geoms);
                }
                else m_rfBar.DbEntity.Update();
            }

            /// <summary>
            /// Обработка события mouse move в созданем интерактивном состоянии
            /// </summary>
            /// <param name="sender">Источник события</param>
            /// <param name="e">Параметр события</param>
            void OnMouseMove(object sender, InputEventArgs e)
            {
                // Before the first node the cursor only selects a view; no preview is drawn.
                if (m_rfBar.PointsCount == 0)
                {
                    RfUtil.OnSelectView(e.Point);
                    return;
                }

                DrawBaseClamp();
                var ptSnaped = e.Point;
                double radius = 0;
                var isSnapToCircle = IsSnapToCircle(e, ref radius, ref ptSnaped, out McObjectId barID);


                // добавить точку в состав внутренней ломаной
                if (m_rfBar.AddPoint(ptSnaped))
                {
                    var lastKnot = m_rfBar.GetLastKnot();
                    if (lastKnot != null)
                    {
                        lastKnot.SetSnapedBarRadius(radius);
                        lastKnot.SetSnapedBarId(barID, ptSnaped);
                    }
                }


                FixAnkersAngles(m_rfBar);

                m_rfBar.UpdateWithProperties();
            }

            /// <summary>
            /// Установка видов углов анкеров после интерактивного ввода
            /// </summary>
            /// <param name="clamp">Указатель на каркас</param>
            private static void FixAnkersAngles(RfBarInstance clamp)
            {
                // Anchors are updated from the knots first, and with fewer than three points the
                // angle rules below cannot be applied.
                clamp.UpdateAnkersByKnots();

                if (clamp.PointsCount < 3) return;

                Polyline3d plBase = clamp.GetBaseShapePolyline();
                // The turn at the first bend sets the left anchor type and whether the first knot
                // is inverted.
                bool isAngle = IsAngleInversed(plBase, 0, 1, 2);
                clamp.LeftAnker.AnkerAngle = (isAngle ? RfBarInstance.StandardAnkerAngle.r135 : RfBarInstance.StandardAnkerAngle.r90);
                clamp.GetKnot(0).SetInvert(isAngle);
                var end = plBase.Points.Count - 1;
                var nextToEnd = plBase.Points.Count - 2;

                // The last three points are read in reverse so the end bend is judged as seen from
                // the right end.
                var isEndAngle = IsAngleInversed(plBase, end, nextToEnd, end - 2);

                var lastKnot = clamp.GetLastKnot();
                var preLastKnot = clamp.GetKnot(nextToEnd);
                // The next-to-last knot is always reset, so it does not keep an inversion from an
                // earlier, shorter contour.
                preLastKnot.SetInvert(false); 

                clamp.RightAnker.AnkerAngle = (isEndAngle ? RfBarInstance.StandardAnkerAngle.r135 : RfBarInstance.StandardAnkerAngle.r90);
                lastKnot.SetInvert(!isEndAngle);
            }

            private static bool IsAngleInversed(Polyline3d plBase, int i0, int i1, int i2)
            {
                Vector3d v1 = plBase.Points[i1] - plBase.Points[i0];
                Vector3d v2 = plBase.Points[i2] - plBase.Points[i1];

                // The sign of the Z component of the cross product shows the turn direction in the
                // XY plane, compared within a tolerance.
                return Util.FLT(v2.CrossProduct(v1).Z, 0);
            }
        }

        /// <summary>
        /// Объект, отвечающий за обработку состояния интерактивной установки каркаса из выборки объектов.
        /// </summary>
        private partial class ClampFromSelectionPlacementMode
        {
            /// <summary>
            /// Захватом точки.
            /// </summary>
            private readonly InputJig m_jig = null;

            /// <summary>
            /// Каркас.
            /// </summary>
            private readonly RfBarInstance m_rfBar = null;

            /// <summary>
            /// Список добавленных каркасов
            /// </summary>
            public RfBarInstance[] AddedClamps { get { return m_listAddedClamps.ToArray(); } }

            /// <summary>
            /// Текущий тип создаваемого каркаса
            /// </summary>
            private ClampType m_currentClampType = ClampType.Open;

            /// <summary>
            /// список добавленных каркасов
            /// </summary>
            private readonly List<RfBarInstance> m_listAddedClamps = new();

            /// <summary>
            /// Список сечений, отсортированный по параметру 
            /// </summary>
            private List<RfBarInstance> m_sortedSections = new();

            /// <summary>
            /// Список точек сечений, отсортированный по параметру
            /// </summary>
            private List<Point3d> m_sortedPoints = new();

            /// <summary>
            /// Габаритный блок сечений.
            /// </summary>
            private BoundBlock m_bbSections;

            /// <summary>
            /// Двойной Открытый
            /// </summary>
            private bool m_bDouble;

            /// <summary>
            /// Конструктор.
            /// </summary>
            /// <param name="bar">Указатель на создаваемый в интерактивном режиме объект-каркас.</param>
            public ClampFromSelectionPlacementMode(RfBarInstance bar)
            {
                m_jig = new InputJig();
                m_rfBar = bar;
            }

            /// <summary>
            /// Вызывает каркаса на основе геометрии и распределения выборки объектов
            /// </summary>
            /// <returns>Вернёт <see cref="true" /> если каркаса создан</returns>
            public bool TryCreateFromSelection()
            {
                InputJig.PropertyInpector.SetSource(m_rfBar);
                m_rfBar.NodeBend = RfBarInstance.NodeBendMode.Rounding;

                // A clamp built from a circle distribution comes first; general selection is tried
                // only when that fails.
                if (TryCreateFromCircleDistribution()) return true;

                var created = _TryCreateFromSelection();

                return created;
            }
        }
        #endregion
    }
}
