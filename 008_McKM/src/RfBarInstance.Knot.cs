using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.ReinforcementsObsolete;
using Pelvira.Runtime;
using System;
using System.Linq;
using System.Text;
using static McKM.Resources.Strings;
using Pelvira;

namespace McKM
{
    public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        #region методы для Rf2.0

        /// <summary>
        /// Задать параметры объекта из арматурного стержня старого формата
        /// </summary>
        /// <param name="oldBase">Стержень старого формата</param>
        /// <returns>Были ли заданы параметры</returns>
        public bool SetParametersFromOldRod(McOrfBaseRod oldBase)
        {
            // A null rod leaves this object untouched and reports that nothing was set.
            if (oldBase == null)
                return false;
            // The entity properties are copied before any setter runs, and the scale is then
            // forced to 1 so the old drawing scale does not distort the converted geometry.
            RfUtil.CopyDbEntity(oldBase.DbEntity, DbEntity);
            DbEntity.DScale = 1;
            // An old rod whose calculation mode is the enum default becomes Manual; any other
            // value becomes Auto.
            RfCalculationMode mode = oldBase.CalculationMode == default(CalculationModes)
                ? RfCalculationMode.Manual
                : RfCalculationMode.Auto;
            SetStandard(oldBase.StandardName);
            SetStandardClass(oldBase.ClassName);
            SetDiameterByGost(oldBase.Diameter);
            SetCalculationMode(mode);
            SetMarkType(RfExtensions.ToNewMarkType(oldBase.MarkType));
            if (oldBase is McOrfRod oldRod)
            {
                // The base shape must be set before the knots are read below, because KnotsCount
                // and GetKnot depend on the new polyline.
                SetBaseShape(oldRod.BasePolyline);
                // The protective layer is measured from the bar centre here, so the old rod offset
                // is carried over unchanged.
                SetProtectiveLayerFromCenter(true);
                ProtectiveLayer = oldRod.Offset;
                // The old bend factor becomes a diameter-factor string, for example 2.5 gives
                // "2.5d".
                SetStrBendRadius(string.Format("{0}d", oldRod.BendFactor));
                View = RfExtensions.ToNewViewType(oldRod.ViewType);
                // A failure in the anchor data is only logged, so the rest of the conversion still
                // goes on and the method still returns true.
                try
                {
                    LeftAnker.AnkerAngle = RfExtensions.ToNewAnkerAngle(oldRod.GetAnker(0));
                    RightAnker.AnkerAngle = RfExtensions.ToNewAnkerAngle(oldRod.GetAnker(1));
                    LeftAnker.Radius = oldRod.GetAnkerRadius(0);
                    RightAnker.Radius = oldRod.GetAnkerRadius(1);
                    LeftAnker.Overhang = oldRod.GetExtension(0);
                    RightAnker.Overhang = oldRod.GetExtension(1);
                    LeftAnker.Length = oldRod.GetAnkerOverhang(0);
                    RightAnker.Length = oldRod.GetAnkerOverhang(1);
                }
                catch (Exception ex)
                {
                    KmUtil.DbgErrMsg(ex.ToString());
                }
                // The bar-level bend radius is read once, after StrBendRadius was set above, and
                // is used as the reference value for each knot.
                double bend = BendRadius;
                try
                {
                    // Only the knots that exist on both rods are copied; extra knots on either
                    // side keep their defaults.
                    int count = Math.Min(oldRod.KnotsCount, KnotsCount);
                    for (int i = 0; i < count; i++)
                    {
                        Knot knot = GetKnot(i);
                        knot.SetInvert(oldRod.GetInvert(i));
                        double radius = oldRod.GetRadius(i);
                        // A per-knot user bend is stored only where the old radius differs from
                        // the bar-level radius, so matching knots keep following the bar value.
                        if (!Util.FEQ(radius, bend))
                            knot.SetUserBend(radius.ToString());
                        double snapRadius = oldRod.GetBend(i);
                        knot.SetSnapedBarRadius(snapRadius);
                    }
                }
                catch (Exception ex)
                {
                    KmUtil.DbgErrMsg(ex.ToString());
                }
            }
            // Clamps are converted with rounded node bends in place of the default mode.
            if (oldBase is McOrfClamp)
            {
                SetNodeBendMode(NodeBendMode.Rounding);
            }
            if (oldBase is McOrfDot dot)
            {
                // A dot becomes a straight segment that starts at its position and runs along +X
                // for the old rod length, and it is shown as a filled section.
                SetBaseShape(new LineSeg3d(dot.Position, dot.Position + Vector3d.XAxis * dot.Length));
                SetProjectionView(RfProjectionView.Section);
                SetView(ViewType.Fill);
            }
            return true;
        }

        /// <summary>
        /// Определить приемлемый контур для оси арматурного стержня в качестве которой допускаются дуга,отрезок и полилиния
        /// </summary>
        /// <param name="curve">Исходный контур</param>
        public static bool IsAcceptableCurve(Curve3d curve)
        {
            // Only arcs, segments and polylines are accepted as a bar axis; any other curve type
            // is rejected.
            return curve is CircArc3d ||
                curve is LineSeg3d ||
                curve is Polyline3d;
        }

        /// <summary>
        /// Получить кривуюю из выбранного результата ввода
        /// </summary>
        /// <param name="ir">Результат ввода точки</param>
        /// <param name="selectedEntity">В результате выбора эта органы содержит кривую на подстраивается к которой объект получает свои геометрические размеры</param>
        private static Curve3d GetCurveFromInputResult(InputResult ir, out McDbEntity selectedEntity)
        {

            // A snapped DbGeometry gives its own curve. A bar gives its ECS base polyline only
            // when it is shown in plan, and any other object gives null with a null entity.
            McObject eo = ir.SnapedObjectId.GetObject();
            if (eo is DbGeometry)
            {
                DbGeometry dbGeom = (DbGeometry)eo;
                selectedEntity = dbGeom.DbEntity;
                return dbGeom.Geometry.AsCurve();
            }
            else if (eo is RfBarInstance)
            {
                RfBarInstance rod = (RfBarInstance)eo;
                if (rod.Projection == RfProjectionView.Plan)
                {
                    selectedEntity = rod.DbEntity;
                    return rod.GetBaseShapeECSPolyline();
                }
            }
            selectedEntity = null;
            return null;
        }

        /// <summary>
        /// Nothing is redrawn or pushed to the property inspector unless the entity was actually
        /// modified, which keeps mouse-move handlers cheap.
        /// </summary>
        private void UpdateWithProperties(params McDynamicProperty[] propsToUpdate)
        {
            if (!DbEntity.IsModified)
                return;
            DbEntity.Update();
            // An empty or missing property list refreshes every property; otherwise only the named
            // ones are refreshed.
            if (propsToUpdate == null || propsToUpdate.Length == 0)
                InputJig.PropertyInpector.UpdateProperties();
            else
            {
                foreach (var prop in propsToUpdate)
                    InputJig.PropertyInpector.UpdateProperty(prop.Name);
            }
        }
        /// <summary>
        /// Two-step interactive placement: first the start point is chosen, then the direction.
        /// Cancelling either step aborts the placement.
        /// </summary>
        private hresult LengthInitByUserPlace(InputJig jig)
        {
            if (jig == null) return hresult.e_Fail;

            jig.MouseMove = (e, ea) =>
            {

                //Выбор вида
                RfUtil.OnSelectView(ea.Point);

                //курсор несет центральную точку прутка арматуры

                var axis = GetBaseShapeECSPolyline();
                // The whole entity is moved so that the first axis point follows the cursor.
                Vector3d shift = ea.Point - axis.Points.FirstPoint;
                //подстраиваем базовую точку к курсору
                DbEntity.Transform(Matrix3d.Displacement(shift));
                UpdateWithProperties();

            };
            var ir = jig.GetPoint(SpecifyStartPoint);
            if (ir.Result != InputResult.ResultCode.Normal)
                return hresult.e_Abort;
            // The second handler replaces the first, so once the start point is fixed the bar only
            // rotates about its first point.
            jig.MouseMove = (e, ea) =>
            {
                var axis = GetBaseShapeECSPolyline();
                Vector3d shift = ea.Point - axis.Points.FirstPoint;
                // A zero shift has no direction, so the rotation angle would be undefined; the
                // handler skips it.
                if (shift.IsZeroLength(KmUtil.Tol)) return;
                Vector3d firstDir = default;
                // The tangent at the start of the axis is the current direction. Rotating by its
                // signed angle to the cursor vector about Z lines the first segment up with the
                // cursor.
                axis.GetFirstDeriv(axis.GetInterval().Lower, ref firstDir, KmUtil.Tol);
                double angle = firstDir.GetAngleTo(shift, Vector3d.ZAxis);
                //подстраиваем направление к point
                DbEntity.Transform(Matrix3d.Rotation(angle, Vector3d.ZAxis, axis.Points.FirstPoint));
                UpdateWithProperties();

            };
            // The picked start point is passed as the base point for the direction prompt.
            ir = jig.GetPoint(SpecifyDirection, ir.Point);
            if (ir.Result != InputResult.ResultCode.Normal)
                return hresult.e_Abort;
            return hresult.s_Ok;
        }
        #endregion методы для Rf2.0
        #region внутренние классы

        /// <summary>
        /// Класс описывающий узловую точку базовой линии
        /// </summary>
        public class Knot : IMcSerializable, IMcStreamSerializable
        {
            /// <summary>
            /// Ссылка на родительский арматурный стержень
            /// </summary>
            private readonly RfBarInstance m_bar;
            /// <summary>
            /// Смещение точки базовой линии от фактического которое задается как дополнительное смещение к радиусу обечайки к которой привязывается арматура, 
            /// в случае если радиус обечайки 0 то смещение указывает как далеко смещать точку к центру окружности из точки привязки.
            /// Если точка не привязана к обечайке то величина смещения трактуется как абсолютное переопределение радиуса кривизны базовой линии
            /// </summary>
            private double m_rPointOffset = 3;
            /// <summary>
            /// Радиус стержня, к которому привязан узел
            /// </summary>

            private double m_rSnapBarRadius = default;
            /// <summary>
            /// Идентификатор группирующего объекта привязки
            /// </summary>
            private McObjectId m_kmAsmOccId;
            /// <summary>
            /// Инверсия узла
            /// </summary>
            private bool m_bInvert;

            /// <summary>
            /// Idx is a linear search in the parent knot list and gives -1 when the knot is no
            /// longer in the list; callers check that range.
            /// </summary>
            public bool Invert { get { return m_bInvert; } }

            public double PointOffset { get { return m_rPointOffset; } }

            public double SnapBarRadius { get { return m_rSnapBarRadius; } }
            /// <summary>
            /// Идентификатор объекта арматурного контура,к которой привязан узел или нулевой идентификатор
            /// </summary>
            public McObjectId SnapBarId { get { return m_snapBarId; } }
            /// <summary>
            /// Идентификатор объекта привязки
            /// </summary>
            public McObjectId AsmOccId { get { return m_kmAsmOccId; } }

            /// <summary>
            /// Индекс точки в линии
            /// </summary>
            public int Idx => m_bar.m_listKnots.IndexOf(this);

            /// <summary>
            /// Пользовательское значение радиуса загиба в этом узле
            /// </summary>
            public string StrUserBend
            {
                get
                {
                    return m_sUserBendValue;
                }
            }
            /// <summary>
            /// Идентификатор объекта, к которой привязан узел или нулевой идентификатор
            /// </summary>
            private McObjectId m_snapBarId = McObjectId.Null;
            /// <summary>
            /// Индекс прутка в объекте привязанном к узлу
            /// </summary>
            private int m_iSnapBarIdx = -1;
            /// <summary>
            /// Пользовательская строка значения загиба в узле, если она есть
            /// </summary>
            private string m_sUserBendValue = "";
            /// <summary>
            /// Агрумент конструктора, внутренний
            /// </summary>
            /// <param name="pointOffset">Смещение точки базовой линии</param>
            /// <param name="bar">Ссылка на арматурный стержень родительский</param>
            internal Knot(double pointOffset, RfBarInstance bar)
            {
                // The point offset is stored here for the snap and bend calculations.
                m_bar = bar;
                m_rPointOffset = pointOffset;
            }
            #region аспекты точки базовой кривой

            /// <summary>
            /// Координаты точки в значении ключа в координатах дочернего стержня
            /// </summary>
            /// <returns>Координаты</returns>
            public Point3d GetPosition()
            {
                int idx = Idx;
                // A knot without a matching polyline vertex reports the origin and does not throw.
                if (idx < 0 || idx >= m_bar.m_plBaseShape.Points.Count) return Point3d.Origin;
                return m_bar.m_plBaseShape.Points[idx];
            }
            /// <summary>
            /// Координаты точки в значении ключа в координатах ECS
            /// </summary>
            public Point3d GetPositionECS()
            {
                m_bar.GetECS(out Matrix3d ecs);
                return GetPosition().TransformBy(ecs);
            }
            /// <summary>
            /// Матрица невыровненного преобразования из координат группирующего объекта в координаты дочернего объекта
            /// </summary>
            /// <returns>Матрица</returns>
            public Matrix3d AlignTransformToAsmOcc()
            {
                return RfUtil.AlignTransformToAsmOcc(m_kmAsmOccId);
            }
            /// <summary>
            /// Задать значение пользовательского загиба из строки
            /// </summary>
            /// <param name="value">Строка задания</param>
            /// <returns>Был ли фактически задан радиус загиба</returns>
            public bool SetUserBend(string value)
            {
                // A value that equals the bend already shown is ignored, so confirming the
                // displayed value does not create a user override.
                if (GetActualStrBendRadius() == value)
                    return false;
                // TryParseDiameterFactor may normalise the string through ref, so the comparison
                // with the stored value is made after parsing.
                if (!RfUtil.TryParseDiameterFactor(ref value, out double bend))
                    return false;
                if (value == m_sUserBendValue) return false;
                // Bends below 0.5 are rejected.
                if (Util.FLT(bend, 0.5))
                    return false;

                if (!m_bar.TryModify())
                    return false;
                m_sUserBendValue = value;
                m_bar.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_bar.SyncGeometry();
                return true;
            }
            /// <summary>
            /// Задать инверсию узла
            /// </summary>
            /// <param name="value">new state</param>
            /// <returns>Был ли изменен объект</returns>
            public bool SetInvert(bool value)
            {
                if (value == m_bInvert)
                    return false;
                if (!m_bar.TryModify())
                    return false;
                m_bInvert = value;
                m_bar.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_bar.SyncGeometry();
                return true;
            }
            /// <summary>
            /// Задать позицию точки из координат которые вводятся в ECS родительского
            /// </summary>
            /// <param name="pos">Точка с координатами</param>
            /// <returns>Был ли изменен параметр</returns>
            public bool SetPosition(Point3d pos)
            {
                int idx = Idx;
                if (idx < 0 || idx >= m_bar.m_plBaseShape.Points.Count)
                    return false;
                // The input is given in the parent ECS, while the polyline stores local
                // coordinates, so the point is mapped back through the inverse ECS.
                m_bar.GetInversedECS(out Matrix3d mtx);
                pos = pos.TransformBy(mtx);
                Point3d pt = m_bar.m_plBaseShape.Points[idx];
                if (KmUtil.Equ(pos, pt))
                    return false;
                if (!m_bar.TryModify()) return false;
                m_bar.m_plBaseShape.Points[idx] = pos;
                m_bar.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_bar.SyncGeometry();
                return true;
            }

            private McObjectId GetObjectForSnapFromKmAsmOccId(McObjectId id, Point3d snapPos)
            {
                if (!id.IdentifiesObjectOfType<KmAsmOccInst>())
                    return McObjectId.Null;
                // A null source from the assembly occurrence is passed on as is; a non-null source
                // that cannot be snapped to is replaced with null.
                McObjectId cid = id.GetObjectOfType<KmAsmOccInst>().GetSrcObjectByPoint(snapPos);
                if (cid.IsNull) return cid;
                if (!IsCorectObjectForSnap(cid))
                    return McObjectId.Null;
                return cid;
            }
            /// <summary>
            /// The reactor moves from the old assembly occurrence to the new one, so the bar is
            /// notified about the occurrence it currently uses.
            /// </summary>
            private bool SetkmAsmOccId(McObjectId id)
            {
                if (id == m_kmAsmOccId)
                    return false;
                m_bar.TryModify();
                m_kmAsmOccId.RemoveReactor(m_bar.ID);
                m_kmAsmOccId = id;
                m_kmAsmOccId.AddReactor(m_bar.ID);
                return true;
            }
            /// <summary>
            /// Задать идентификатор объекта привязки из другого объекта
            /// </summary>
            /// <param name="id">Идентификатор нового объекта</param>
            /// <returns>Был ли фактически задан идентификатор</returns>
            public bool SetSnapedBarId(McObjectId id)
            {
                return SetSnapedBarId(id, Point3d.Origin);
            }
            public bool SetSnapedBarId(McObjectId id, Point3d snapPos)
            {

                // When the id is an assembly occurrence with a snappable source at the point, the
                // occurrence is remembered and the knot snaps to that source. Otherwise the
                // occurrence link is cleared.
                McObjectId srcId = GetObjectForSnapFromKmAsmOccId(id, snapPos);
                if (!srcId.IsNull)
                {
                    SetkmAsmOccId(id);
                    id = srcId;
                }
                else
                {
                    SetkmAsmOccId(McObjectId.Null);
                }
                if (id == m_snapBarId)
                    return false;
                if (!id.IsNull && !IsCorectObjectForSnap(id))
                    return false;

                if (!m_bar.TryModify()) return false;
                // The reactor on the old object is kept while another knot of the same bar still
                // snaps to it, so that knot keeps getting updates.
                if (!IsOtherKnotSnapToObject(m_snapBarId))
                    m_snapBarId.RemoveReactor(m_bar.ID);
                m_snapBarId = id;
                m_snapBarId.AddReactor(m_bar.ID);


                //Задаем преобразованную в координаты группирующего объекта точку для привязки 
                Matrix3d mtx = AlignTransformToAsmOcc().Inverse();
                // The snap point is moved into the assembly occurrence's coordinates before the
                // nearest bar index is looked up.
                SetSnapBarIdx(snapPos.TransformBy(mtx));

                m_bar.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_bar.SyncGeometry();
                return true;
            }
            /// <summary>
            /// Задание индекса слоя/стержня привязки из ПЗ узла в координатах дочернего объекта что является действительной ПЗ слоя сетки, 
            /// в случае прямоугольной сетки это точка примыкания проекции к сетке арматуры, для зигзагообразности сетки ищется самый подходящий стержень
            /// и эта ПЗ уже задается методом для стержня.
            /// Если объект привязки не задан то работа не производится.
            /// </summary>
            /// <param name="snapPos">ПЗ</param>
            /// <returns>Было ли задание фактическим</returns>
            public bool SetSnapBarIdx(Point3d snapPos)
            {
                // For types other than grid, area and distribution the index stays as it is, so
                // the method returns false and does not register the update.
                int id = m_iSnapBarIdx;
                if (m_snapBarId.IdentifiesObjectOfType<RfGridInstance>())
                {
                    RfGridInstance gr = m_snapBarId.GetObjectOfType<RfGridInstance>();
                    id = gr.GetClosestBarIndexForCurrentProjection(snapPos);
                }
                else if (m_snapBarId.IdentifiesObjectOfType<RfAreaInstance>())
                {
                    RfAreaInstance ar = m_snapBarId.GetObjectOfType<RfAreaInstance>();
                    id = ar.GetClosestBarIndexForCurrentProjection(snapPos);
                }
                else if (m_snapBarId.IdentifiesObjectOfType<RfDistributionInstance>())
                {
                    RfDistributionInstance ds = m_snapBarId.GetObjectOfType<RfDistributionInstance>();
                    id = ds.GetClosestBarIndexForCurrentProjection(snapPos);
                }
                if (id == m_iSnapBarIdx)
                    return false;
                if (!m_bar.TryModify()) return false;
                m_iSnapBarIdx = id;
                // The dependency update is registered before the flag is set; unlike the other
                // setters, this one does not call SyncGeometry itself.
                KmMain.RegObjectToUpdateDependedObject(m_bar.ID, m_snapBarId);

                m_bar.m_StateFlags |= RfStateFlags.GeometryChanged;
                return true;
            }


            /// <summary>
            /// Проверить привязан ли другой узел к объекту привязки
            /// </summary>
            private bool IsOtherKnotSnapToObject(McObjectId objId)
            {
                foreach (Knot knot in m_bar.GetKnots())
                {
                    if (knot == this)
                        continue;
                    if (knot.m_snapBarId == objId)
                        return true;

                }
                return false;
            }
            /// <summary>
            /// Выполняется ли привязка к объекту Grid
            /// </summary>
            /// <returns>Выполняетсяю ли</returns>
            public bool IsSnapToGridObject()
            {

                if (m_snapBarId.IdentifiesObjectOfType<RfGridInstance>())
                    return true;
                if (m_snapBarId.IdentifiesObjectOfType<RfAreaInstance>())
                    return true;
                if (m_snapBarId.IdentifiesObjectOfType<RfDistributionInstance>())
                    return true;
                return false;
            }
            /// <summary>
            /// Задать новый прямой радиус обечайки
            /// </summary>
            /// <param name="value">Фактический радиус</param>
            /// <returns>Был ли изменен объект</returns>
            public bool SetSnapedBarRadius(double value)
            {
                if (Util.FEQ(value, m_rSnapBarRadius))
                    return false;
                if (Util.FLT(value, 0))
                    return false;
                if (!m_bar.TryModify())
                    return false;
                m_rSnapBarRadius = value;
                m_bar.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_bar.SyncGeometry();
                return true;
            }

            /// <summary>
            /// A non-zero snapped radius replaces the stored point offset, and the bar's own radius
            /// is always added. For example, snapped radius 10 and bar radius 6 give 16.
            /// </summary>
            internal double GetActualOffset()
            {
                double off = m_rPointOffset;
                if (!Util.FEQ(m_rSnapBarRadius, 0))
                    off = m_rSnapBarRadius;
                off += m_bar.Radius;
                return off;
            }
            /// <summary>
            /// Only end knots of an open bar with an anchor use the anchor radius plus the bar
            /// radius. Placement version 0 or lower always uses the plain actual offset.
            /// </summary>
            internal double GetAnkerRadiusOffset()
            {
                double off = GetActualOffset();
                if (m_bar.m_iPlacementVersion <= 0)
                    return off;
                if (m_bar.m_plBaseShape.ClosedLogically)
                    return off;
                int idx = Idx;
                Anker anker = null;
                if (idx == 0)
                {
                    anker = m_bar.LeftAnker;
                }
                else if (idx == m_bar.m_plBaseShape.Points.Count - 1)
                {
                    anker = m_bar.RightAnker;
                }
                if (anker == null) return off;
                if (anker.AnkerAngle == StandardAnkerAngle.None)
                    return off;
                return anker.Radius + m_bar.Radius;
            }
            /// <summary>
            /// The bend is never smaller than the bar bend radius, except for placement version 0
            /// or lower, which returns the raw offset. For example, offset 12 and bend 8 give 12.
            /// </summary>
            internal double GetAnkerBendRadius()
            {
                double off = GetActualOffset();
                off -= m_bar.Radius;
                if (m_bar.m_iPlacementVersion <= 0)
                    return off;
                double bend = m_bar.BendRadius;
                if (Util.FGT(off, bend)) bend = off;
                return bend;
            }
            /// <summary>
            /// Получить строку радиуса реального в качестве связанного датчика чтения в свойства узла для отображения
            /// </summary>
            internal string GetActualStrBendRadius()
            {
                // Display priority: the user string first, then a snapped radius larger than the
                // bar bend, then the bar bend string.
                if (!string.IsNullOrEmpty(m_sUserBendValue))
                    return m_sUserBendValue;
                if (Util.FGT(m_rSnapBarRadius, m_bar.BendRadius))
                    return m_rSnapBarRadius.ToString();
                return m_bar.StrBendRadius;
            }
            /// <summary>
            /// Получить реальное значение радиуса загиба арматурного стержня в качестве связанного датчика чтения в свойства узла для отображения
            /// </summary>
            internal double GetActualBendRadius()
            {
                // The result includes the bar radius, so it is measured to the bar axis and not to
                // its inner face.
                double bend = 0;
                if (!string.IsNullOrEmpty(m_sUserBendValue))
                    bend = m_bar.ParseDiameterFactor(m_sUserBendValue);
                else
                {
                    bend = m_bar.BendRadius;
                    if (Util.FGT(m_rSnapBarRadius, bend))
                        bend = m_rSnapBarRadius;
                }
                bend += m_bar.Radius;
                return bend;
            }
            /// <summary>
            /// Обновить динамические настройки объекта привязки
            /// </summary>
            /// <returns>Был ли фактический обновлен объект</returns>
            public bool UpdateSnapParameters()
            {
                // Each snap type pulls the current radius and centre from its source; plan
                // projections of bars, grids and areas cannot drive a knot.
                if (m_snapBarId.IsNull)
                    return false;
                // Source positions are in assembly-occurrence coordinates and are moved into this
                // bar's frame before use.
                Matrix3d mtx = AlignTransformToAsmOcc();
                bool bRad = false;
                bool bPos = false;
                if (m_snapBarId.IdentifiesObjectOfType<RfBarInstance>())
                {
                    var rod = m_snapBarId.GetObjectOfType<RfBarInstance>();
                    if (rod.Projection != RfProjectionView.Section)
                        return false;
                    bRad = SetSnapedBarRadius(rod.Radius);
                    bPos = SetPosition(rod.GetSectionCenterWithTrimmedOffsetECS().TransformBy(mtx));
                }
                else if (m_snapBarId.IdentifiesObjectOfType<RfGridInstance>())
                {
                    var grid = m_snapBarId.GetObjectOfType<RfGridInstance>();
                    if (grid.Projection == RfProjectionView.Plan)
                        return false;
                    if (grid.GetBarParametersForCurrentProjection(idx: m_iSnapBarIdx, out Point3d pos, out double r))
                    {
                        bRad |= SetSnapedBarRadius(r);
                        bPos |= SetPosition(pos.TransformBy(mtx));
                    }
                }
                else if (m_snapBarId.IdentifiesObjectOfType<RfAreaInstance>())
                {
                    var area = m_snapBarId.GetObjectOfType<RfAreaInstance>();
                    if (area.Projection == RfProjectionView.Plan)
                        return false;
                    if (area.GetBarParametersForCurrentProjection(idx: m_iSnapBarIdx, out Point3d pos, out double r))
                    {
                        bRad |= SetSnapedBarRadius(r);
                        bPos |= SetPosition(pos.TransformBy(mtx));
                    }
                }
                else if (m_snapBarId.IdentifiesObjectOfType<RfDistributionInstance>())
                {
                    var ds = m_snapBarId.GetObjectOfType<RfDistributionInstance>();
                    if (ds.GetBarParametersForCurrentProjection(idx: m_iSnapBarIdx, out Point3d pos, out double r))
                    {
                        bRad |= SetSnapedBarRadius(r);
                        bPos |= SetPosition(pos.TransformBy(mtx));
                    }
                }
                else if (m_snapBarId.IdentifiesObjectOfType<DbGeometry>())
                {

                    var circ = m_snapBarId.GetObjectOfType<DbGeometry>().Geometry.CircArc;
                    if (circ is null)
                        return false;
                    bRad |= SetSnapedBarRadius(circ.Radius);
                    bPos |= SetPosition(circ.Center.TransformBy(mtx));
                }
                // Anchors are refitted only when the radius changed, because their overhang and
                // radius come from the snapped radius.
                if (bRad)
                    TryFixAnker();
                return bPos || bRad;
            }

            /// <summary>
            /// Проверка можно ли привязаться к объекту
            /// </summary>
            /// <param name="id">Приемлемый тип для выбора</param>
            /// <returns>Результат проверки</returns>
            public static bool IsCorectObjectForSnap(McObjectId id)
            {
                if (id.IsNull)
                    return false;
                if (id.IdentifiesObjectOfType<RfBarInstance>())
                    return true;
                if (id.IdentifiesObjectOfType<RfGridInstance>())
                    return true;
                if (id.IdentifiesObjectOfType<RfAreaInstance>())
                    return true;
                if (id.IdentifiesObjectOfType<RfDistributionInstance>())
                    return true;
                if (id.IdentifiesObjectOfType<DbGeometry>())
                    return true;
                return false;
            }
            /// <summary>
            /// Попытка исправить размеры анкеров, в случае если в них котроуют привязанные к объектам ПЗ, чтобы анкер был перпендикулярен в месте проагания оси прута в обечайку.
            /// Для анкеров формата 0.25 всего, и формата 1д которые заходят кручением в обечайку
            /// </summary>
            /// <returns>Был ли изменен объект</returns>
            public bool TryFixAnker()
            {
                // A closed bar has no anchors; only the first and last knots can own one.
                if (m_bar.m_plBaseShape.ClosedLogically)
                    return false;
                int idx = Idx;
                Anker anker = null;
                if (idx == 0)
                {
                    anker = m_bar.LeftAnker;
                }
                else if (idx == m_bar.m_plBaseShape.Points.Count - 1)
                {
                    anker = m_bar.RightAnker;
                }
                if (anker == null)
                    return false;
                if (anker.AnkerAngle == StandardAnkerAngle.None)
                    return false;
                return anker.SetByKnot(this);
            }
            #endregion аспекты точки базовой кривой 
            #region ctor

            public hresult OnMcSerialization(McSerializationInfo info)
            {
                if (info is null)
                    return hresult.e_Fail;
                // Major 2 is required on read and minor selects the optional fields, so a field
                // added here needs a minor increase and a matching guarded read.
                info.Add("Major", 2);
                info.Add("Minor", 2);
                info.Add("rPtOffs", m_rPointOffset);
                info.Add("rBarRadius", m_rSnapBarRadius);
                info.Add("bInvert", m_bInvert);
                info.Add("sUsrBend", m_sUserBendValue);
                info.Add("snBarId", m_snapBarId);
                return hresult.s_Ok;
            }

            public hresult OnMcDeserialization(McSerializationInfo info)
            {
                if (info is null)
                    return hresult.e_Fail;
                if (!info.GetValue("Major", out int major))
                    return hresult.e_Fail;
                if (!info.GetValue("Minor", out int minor))
                    return hresult.e_Fail;
                // Any other major version turns the object into a proxy and does not fail the
                // load.
                if (major != 2)
                    return hresult.e_MakeMeProxy;
                if (!info.GetValue("rPtOffs", out m_rPointOffset))
                    return hresult.e_Fail;
                if (!info.GetValue("rBarRadius", out m_rSnapBarRadius))
                    return hresult.e_Fail;
                if (!info.GetValue("bInvert", out m_bInvert))
                    return hresult.e_Fail;
                // The user bend exists only from minor 1 and the snap id only from minor 2.
                if (minor > 0)
                    if (!info.GetValue("sUsrBend", out m_sUserBendValue))
                        return hresult.e_Fail;
                if (minor > 1)
                    if (!info.GetValue("snBarId", out m_snapBarId))
                        return hresult.e_Fail;

                return hresult.s_Ok;
            }
            public hresult read(McStream S)
            {
                if (!S.GetVersion(out short mj, out short mn))
                    return hresult.e_MakeMeProxy;
                // Majors 3 and 4 have the same layout; only major 4 ends with a version block
                // marker.
                if (mj != 3 && mj != 4)
                    return hresult.e_MakeMeProxy;
                S.GetDouble(out m_rPointOffset);
                S.GetDouble(out m_rSnapBarRadius);
                S.GetBool(out m_bInvert);
                S.GetString(out m_sUserBendValue);
                S.GetId(ref m_snapBarId);
                // The snap index comes from minor 1 and the assembly occurrence from minor 2;
                // older data keeps the field defaults.
                if (mn >= 1) S.GetInt(out m_iSnapBarIdx);
                if (mn >= 2) S.GetId(ref m_kmAsmOccId);
                if (mj == 4) S.ReadVersionBlockEnd();
                return hresult.s_Ok;
            }
            public hresult write(McStream S)
            {
                // This write order must match read for major 4, minor 2.
                S.PutVersion(4, 2);
                S.PutDouble(m_rPointOffset);
                S.PutDouble(m_rSnapBarRadius);
                S.PutBool(m_bInvert);
                S.PutString(m_sUserBendValue);
                S.PutId(m_snapBarId);
                S.PutInt(m_iSnapBarIdx);
                S.PutId(m_kmAsmOccId);
                S.WriteVersionBlockEnd();
                return hresult.s_Ok;
            }

            /// <summary>
            /// Определение выдачи полных записанных данных при сериализации
            /// </summary>
            public bool SupportMcStreamSerialization() //всегда
            {
                return true;
            }

            public hresult ReadForSync(McStream S)
            {
                if (!S.GetVersion(out short mj, out short mn))
                    return hresult.e_MakeMeProxy;
                if (mj != 1)
                    return hresult.e_MakeMeProxy;
                S.GetDouble(out m_rPointOffset);
                S.GetDouble(out m_rSnapBarRadius);
                S.GetBool(out m_bInvert);
                S.GetString(out m_sUserBendValue);

                // The id stored in the stream is read to keep the stream position but is not used.
                McObjectId modifiedId = McObjectId.Null;
                S.GetId(ref modifiedId);

                // After sync, a bar snap is dropped when the bar is no longer a section or its
                // centre no longer matches this knot's position.
                var bar = m_snapBarId.GetObjectOfType<RfBarInstance>();
                if (bar != null)
                {
                    if (bar.Projection != RfProjectionView.Section)
                    {
                        m_snapBarId = McObjectId.Null;
                    }
                    else
                    {
                        var center = bar.GetSectionCenterWithTrimmedOffsetECS();
                        var currPos = GetPositionECS();
                        if (KmUtil.Equ(center, currPos) == false)
                            m_snapBarId = McObjectId.Null;
                    }

                }
                S.ReadVersionBlockEnd();
                return hresult.s_Ok;

            }
            public hresult WriteForSync(McStream S)
            {
                S.PutVersion(1, 0);
                S.PutDouble(m_rPointOffset);
                S.PutDouble(m_rSnapBarRadius);
                S.PutBool(m_bInvert);
                S.PutString(m_sUserBendValue);
                S.PutId(m_snapBarId);
                S.WriteVersionBlockEnd();
                return hresult.s_Ok;
            }
            #endregion ctor

        }
        /// <summary>
        /// Класс описывает свойства анкеровки стержня
        /// </summary>
        public partial class Anker : IMcSerializable, IMcStreamSerializable
        {
            #region private fields

            public readonly RfBarInstance m_parentBar;

            /// <summary>
            /// Угол прилагания анкера
            /// </summary>
            private double m_rArcAngle = 0;

            /// <summary>
            /// Свес анкера
            /// </summary>
            private string m_sOverhang = "0";
            /// <summary>
            /// Длина продления анкера от начала закругления до перпендикулярного участка
            /// </summary>
            private string m_sLength = "60";
            /// <summary>
            /// Радиус закругления
            /// </summary>
            private string m_sRadius = "7.5";
            #endregion private fields

            #region Свойства параметров анкеровки с настройкой единиц измерения

            /// <summary>
            /// Строка свеса анкера
            /// </summary>
            public string StrOverhang
            {
                get
                {

                    return m_sOverhang;
                }
                set
                {
                    SetStrOverhang(value);
                }
            }

            /// <summary>
            /// Свес анкера - перпендикулярное расстояние между базовой линией и концом анкера.
            /// </summary>
            public double Overhang
            {
                get
                {
                    return m_parentBar.ParseDiameterFactor(m_sOverhang);
                }
                set
                {
                    SetStrOverhang(value.ToString());
                }
            }
            /// <summary>
            /// Угол закругления анкера
            /// </summary>
            public double ArcAngle
            {
                get
                {
                    return m_rArcAngle;

                }
                set
                {

                    SetArcAngle(value);
                }
            }
            /// <summary>
            /// Стандартный угол закругления анкера
            /// </summary>
            public StandardAnkerAngle AnkerAngle
            {
                get
                {
                    if (!HasAnker())
                        return StandardAnkerAngle.None;
                    return ArcAngleToStandardAnkerAngle(m_rArcAngle);
                }
                set
                {
                    SetAnkerAngle(value);
                }
            }

            /// <summary>
            /// Строка длины перпендикулярного участка анкера
            /// </summary>
            public string StrLength
            {
                get
                {
                    return m_sLength;
                }
                set
                {
                    SetStrLength(value);
                }
            }
            /// <summary>
            /// Длина перпендикулярного участка анкера
            /// </summary>
            public double Length
            {
                get
                {
                    return m_parentBar.ParseDiameterFactor(m_sLength);
                }
                set
                {
                    SetStrLength(value.ToString());
                }
            }


            /// <summary>
            /// Строка радиуса закругления анкера
            /// </summary>
            public string StrRadius
            {
                get
                {
                    return m_sRadius;
                }
                set
                {
                    SetStrRadius(value);
                }
            }
            /// <summary>
            /// Радиус закругления анкера
            /// </summary>
            public double Radius
            {
                get
                {
                    return m_parentBar.ParseDiameterFactor(m_sRadius);
                }
                set
                {
                    SetStrRadius(value.ToString());
                }
            }
            #endregion Свойства параметров анкеровки с настройкой единиц измерения

            #region конструктор
            internal Anker(RfBarInstance parentBar)
            {
                m_parentBar = parentBar;
            }
            #endregion конструктор

            #region методы управления анкером - возвращают true когда был изменен объект
            /// <summary>
            /// Задать строку свеса анкера. 
            /// </summary>
            /// <param name="value">Новое значение в строковом фоормате с коэффициентом диаметра</param>
            /// <returns>true, если объект был модифицирован</returns>
            public bool SetStrOverhang(string value)
            {
                if (!RfUtil.TryParseDiameterFactor(ref value, out _))
                    return false;
                if (value == m_sOverhang)
                    return false;
                if (!m_parentBar.TryModify())
                    return false;
                m_sOverhang = value;
                m_parentBar.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_parentBar.SyncGeometry();
                return true;
            }
            /// <summary>
            /// Задать угол закругления анкера
            /// </summary>
            /// <param name="value">Угол закругления анкера в радианах</param>
            /// <returns>обновлен ли объект</returns>
            public bool SetArcAngle(double value)
            {

                if (Util.FEQ(value, m_rArcAngle)) return false;
                if (!m_parentBar.TryModify())
                    return false;
                m_rArcAngle = value;
                m_parentBar.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_parentBar.SyncGeometry();
                return true;

            }
            /// <summary>
            /// Задать стандартный угол закругления анкера
            /// </summary>
            /// <param name="value">Стандартный угол закругления анкерной арматуры</param>
            /// <returns>обновлен ли объект</returns>
            public bool SetAnkerAngle(StandardAnkerAngle value)
            {
                // A standard angle is converted to radians and stored only as the raw arc angle.
                double ang = StandardAnkerAngleToArcAngle(value);
                return SetArcAngle(ang);

            }

            /// <summary>
            /// Задать строку длины перпендикулярного анкера.
            /// </summary>
            /// <param name="value">Новое значение в строковом фоормате с коэффициентом диаметра</param>
            /// <returns>true, если объект был модифицирован</returns>
            public bool SetStrLength(string value)
            {
                if (!RfUtil.TryParseDiameterFactor(ref value, out double val))
                    return false;
                // Lengths below 0.1 are rejected, and the same limit applies to the radius.
                if (Util.FLT(val, 0.1))
                    return false;
                if (value == m_sLength) return false;
                if (!m_parentBar.TryModify()) return false;
                m_sLength = value;
                m_parentBar.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_parentBar.SyncGeometry();
                return true;
            }
            /// <summary>
            /// Задать строку радиуса закругления анкера
            /// </summary>
            /// <param name="value">Новое значение в строковом фоормате с коэффициентом диаметра</param>
            /// <returns>true, если объект был модифицирован</returns>
            public bool SetStrRadius(string value)
            {
                if (!RfUtil.TryParseDiameterFactor(ref value, out double val))
                    return false;
                if (Util.FLT(val, 0.1))
                    return false;
                if (value == m_sRadius)
                    return false;
                if (!m_parentBar.TryModify()) return false;
                m_sRadius = value;
                m_parentBar.m_StateFlags |= RfStateFlags.GeometryChanged;
                m_parentBar.SyncGeometry();
                return true;
            }
            /// <summary>
            /// Задать свес и радиус анкера в соответствии с узлом, выполняет привязку анкитного свеса и радиуса к эффекту наложения от привязанного объекта.
            /// </summary>
            /// <param name="knot">Узел к которому привязан анкер</param>
            /// <returns>true, если объект был модифицирован</returns>
            internal bool SetByKnot(Knot knot)
            {
                // Overhang and Radius go through their string setters, so each one may call
                // SyncGeometry; the method returns true even when neither value changed.
                if (knot is null) return false;
                double off = knot.GetActualOffset();
                Overhang = off;
                Radius = knot.GetAnkerBendRadius();
                return true;
            }
            #endregion методы анкерного узла
        }
        #endregion внутренние классы


    }
}
