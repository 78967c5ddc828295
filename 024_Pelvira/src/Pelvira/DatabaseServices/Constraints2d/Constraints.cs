using System;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using System.Runtime.InteropServices;

namespace Pelvira.DatabaseServices.Constraints2d
{
    /// <summary>
    /// Объект-контейнер ограничений
    /// </summary>
    public sealed partial class Constraints : IDisposable
    {
        /// <summary>
        /// Указатель на класс
        /// </summary>
        private unsafe IMcs2dConstraintsManager* _pNativeCM;

        /// <summary>
        /// Called only on the Dispose(true) path; ends in the same native release as the finalizer
        /// path, so both paths free the manager.
        /// </summary>
        private void DisposeManaged()
        {
            ReleaseNativeObject();
        }

        /// <summary>
        /// Добавление ограничения
        /// </summary>
        /// <param name="constraintInfo">Описание ограничения, включая все необходимые для него объекты и точки</param>
        /// <param name="fApply">Если true, то ограничение сразу применяется, objectId - результат его выполнения.</param>
        /// <param name="fCreateDimObjects">Если создаются размерные ограничения, то можно указать, нужно ли создавать соответствующие размерные объекты. Если true, то размерные объекты будут созданы.</param>
        /// <returns> Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение еще не применялось (при fApply == false)</returns>
        public McObjectId AddConstraint(ConstraintInfo constraintInfo, bool fApply, bool fCreateDimObjects)
        {
            // Both flags are lifted to nullable so that every public overload funnels into the
            // single AddConstraint(ConstraintInfo, bool?, bool?) overload.
            bool? createDimObjects = fCreateDimObjects;
            bool? apply = fApply;
            return AddConstraint(constraintInfo, apply, createDimObjects);
        }

        /// <summary>
        /// Добавление ограничения
        /// </summary>
        /// <param name="constraintInfo">Описание ограничения, включая все необходимые для него объекты и точки</param>
        /// <param name="fApply">Если true, то ограничение сразу применяется, objectId - результат его выполнения.</param>
        /// <returns> Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение еще не применялось (при fApply == false)</returns>
        public McObjectId AddConstraint(ConstraintInfo constraintInfo, bool fApply)
        {
            // A null createDimObjects means the caller made no choice about dimension objects, and
            // the full overload decides. This differs from passing false.
            bool? createDimObjects = null;
            bool? apply = fApply;
            return AddConstraint(constraintInfo, apply, createDimObjects);
        }

        /// <summary>
        /// Добавление ограничения
        /// </summary>
        /// <param name="constraintInfo">Описание ограничения, включая все необходимые для него объекты и точки</param>
        /// <returns> Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение еще не применялось</returns>
        public McObjectId AddConstraint(ConstraintInfo constraintInfo)
        {
            // Both options are left null, so whether the constraint is applied and whether
            // dimension objects are created is decided by the full overload. Per the doc comment,
            // McObjectId.Null may come back if the constraint was not applied.
            bool? createDimObjects = null;
            bool? apply = null;
            return AddConstraint(constraintInfo, apply, createDimObjects);
        }

        /// <summary>
        /// Пересчитывает все ограничения и привязки для объектов текущего документа
        /// </summary>
        /// <param name="forceRecalculate">Если true, пересчитать все геометрические отношения и размеры. Если false, анализируются изменения, сделанные в базе данных для всех объектов. Для всех объектов, изменения в которых затронули параметры геометрических отношений и размеров, эти последние вычисляются и применяются. Для прочих объектов пересчет не производится. Это значительно уменьшает время выполнения команды в случае, когда общая сборка с ограничениями содержит изменения.</param>
        /// <returns>true - пересчет выполнен, false - ошибка выполнения.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ApplyAllConstraints(bool forceRecalculate)
        {
            // The first argument false limits recalculation to the current document. The Document
            // variants pass true to include xrefs.
            bool? force = forceRecalculate;
            return ApplyAllConstraints(false, force);
        }

        /// <summary>
        /// Пересчитывает все ограничения и привязки для объектов текущего документа
        /// </summary>
        /// <returns>true - пересчет выполнен, false - ошибка выполнения.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ApplyAllConstraints()
        {
            // A null force leaves the choice between full and incremental recalculation to the
            // full overload. Passing false would request incremental mode explicitly.
            bool? force = null;
            return ApplyAllConstraints(false, force);
        }

        /// <summary>
        /// Пересчитывает все ограничения и привязки для всех объектов документа, включая xref'ы
        /// </summary>
        /// <param name="forceRecalculate">Если true, пересчитать все геометрические отношения и размеры. Если false, анализируются изменения, сделанные в базе данных для всех объектов. Для всех объектов, изменения в которых затронули параметры геометрических отношений и размеров, эти последние вычисляются и применяются. Для прочих объектов пересчет не производится. Это значительно уменьшает время выполнения команды в случае, когда общая сборка с ограничениями содержит изменения.</param>
        /// <returns>true - пересчет выполнен, false - ошибка выполнения.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ApplyAllDocumentConstraints(bool forceRecalculate)
        {
            // Same as ApplyAllConstraints(bool) except the scope flag is true, so xref objects are
            // recalculated too.
            bool? force = forceRecalculate;
            return ApplyAllConstraints(true, force);
        }

        /// <summary>
        /// Пересчитывает все ограничения и привязки для всех объектов документа, включая xref'ы
        /// </summary>
        /// <returns>true - пересчет выполнен, false - ошибка выполнения.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ApplyAllDocumentConstraints()
        {
            // Whole-document scope with the recalculation mode left unspecified (null).
            bool? force = null;
            return ApplyAllConstraints(true, force);
        }

        // вспомогательные методы для добавления отдельных ограничений

        /// <summary>
        /// Добавляет ограничение геометрического совпадения для двух ключевых точек объектов. 
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <param name="firstObjectPoint">Номер ключевой точки первого объекта, или Constraint2dGeometry.Selection, если конкретная точка не задана.</param>
        /// <param name="secondObjectPoint">Номер ключевой точки второго объекта, или Constraint2dGeometry.Selection, если конкретная точка не задана.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomCoincident(McObjectId firstObjectId, McObjectId secondObjectId, Point3d firstObjectPoint, Point3d secondObjectPoint)
        {
            // Each Add* helper only builds a ConstraintInfo and calls the single-argument
            // AddConstraint, so apply and dimension-object options always stay at their defaults
            // (null). Use AddConstraint with flags to control them.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomCoincident, firstObjectId, secondObjectId, firstObjectPoint, secondObjectPoint);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение геометрического совпадения для двух ключевых точек объектов. 
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <param name="firstObjectPoint">Номер ключевой точки первого объекта, или Constraint2dGeometry.Selection, если конкретная точка не задана.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomCoincident(McObjectId firstObjectId, McObjectId secondObjectId, Point3d firstObjectPoint)
        {
            // Only the first object's point is given; the second object's point is left to the
            // ConstraintInfo constructor's default.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomCoincident, firstObjectId, secondObjectId, firstObjectPoint);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение лежания двух объектов на одной прямой.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomCollinear(McObjectId firstObjectId, McObjectId secondObjectId)
        {
            // No points are passed, so the constraint refers to the objects as a whole rather than
            // to key points.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomCollinear, firstObjectId, secondObjectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение соосности двух объектов на одной прямой.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomConcentric(McObjectId firstObjectId, McObjectId secondObjectId)
        {
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomConcentric, firstObjectId, secondObjectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение фиксации точки объекта. 
        /// </summary>
        /// <param name="objectId">Идентификатор объекта.</param>
        /// <param name="objectPoint">Номер ключевой точки объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomFix(McObjectId objectId, Point3d objectPoint)
        {
            // Fixes only the given key point. The overload without a point fixes the whole object.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomFix, objectId, objectPoint);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение фиксации объекта
        /// </summary>
        /// <param name="objectId">Идентификатор объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomFix(McObjectId objectId)
        {
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomFix, objectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение параллельности двух объектов.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomParallel(McObjectId firstObjectId, McObjectId secondObjectId)
        {
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomParallel, firstObjectId, secondObjectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение перпендикулярности двух объектов.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomPerpendicular(McObjectId firstObjectId, McObjectId secondObjectId)
        {
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomPerpendicular, firstObjectId, secondObjectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение горизонтальности объекта.
        /// </summary>
        /// <param name="objectId">Идентификатор объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomHorizontal(McObjectId objectId)
        {
            // Single-object constraint; no second object is set in the ConstraintInfo.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomHorizontal, objectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение вертикальности объекта.
        /// </summary>
        /// <param name="objectId">Идентификатор объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomVertical(McObjectId objectId)
        {
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomVertical, objectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение касания двух объектов.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomTangent(McObjectId firstObjectId, McObjectId secondObjectId)
        {
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomTangent, firstObjectId, secondObjectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение совпадения тангенциальности двух объектов в их точках касания (grip point) или в выбранных пользователем точках.
        /// Это ограничение может быть применено, например, к дуге и линии, или к двум дугам так, чтобы две дуги были вогнутыми.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <param name="firstObjectPoint">Номер ключевой точки первого объекта, или Constraint2dGeometry.Selection, если конкретная точка не задана.</param>
        /// <param name="secondObjectPoint">Номер ключевой точки второго объекта, или Constraint2dGeometry.Selection, если конкретная точка не задана.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomSmooth(McObjectId firstObjectId, McObjectId secondObjectId, Point3d firstObjectPoint, Point3d secondObjectPoint)
        {
            // Both key points are required here, unlike AddGeomCoincident, which also has a
            // one-point overload.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomSmooth, firstObjectId, secondObjectId, firstObjectPoint, secondObjectPoint);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение, что два объекта являются симметричными относительно третьего объекта. Например, ограничение, что два объекта симметричны относительно испольской линии.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого (активного) объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго (пассивного) объекта.</param>
        /// <param name="symmetryLineId">Идентификатор объекта, относительно которого выполняется симметрия. Следить за выполнением этого соотношения должен этот объект (если симметрия выполняется неточно, объект "подправляется"). Этот объект, если его можно прочитать средствами Multicad, автоматически определяется как административный (как центрмарки).
        /// Если указанный объект не может определить свое административное состояние, то его необходимо определить самостоятельно, чтобы указанный объект определялся как административный.
        /// </param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomSymmetric(McObjectId firstObjectId, McObjectId secondObjectId, McObjectId symmetryLineId)
        {
            // The ConstraintInfo constructor takes only two objects, so the symmetry line is
            // assigned to ThirdObject afterwards. This must happen before AddConstraint, or the
            // constraint is submitted without its axis.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomSymmetric, firstObjectId, secondObjectId);
            // Relies on ThirdObject being non-null after construction; ObjectId is set on that
            // existing instance.
            constr.ThirdObject.ObjectId = symmetryLineId;
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение равенства линейных размеров двух объектов. Например, можно задать, что ребра треугольника одинаковы.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddGeomEqual(McObjectId firstObjectId, McObjectId secondObjectId)
        {
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.GeomEqual, firstObjectId, secondObjectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение истиночмого горизонтального расстояния между объектами. В i-объектах учитывается также зажимка.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <param name="firstObjectPoint">Точка на первом объекте, расстояние от которой измеряется. Если параметр равен Constraint2dGeometry.Selection, то расстояние измеряется от клика.</param>
        /// <param name="secondObjectPoint">Точка на втором объекте, расстояние до которой измеряется. Если параметр равен Constraint2dGeometry.Selection, то расстояние измеряется до клика.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddDimHorizontal(McObjectId firstObjectId, McObjectId secondObjectId, Point3d firstObjectPoint, Point3d secondObjectPoint)
        {
            // Points are forwarded unchanged; Constraint2dGeometry.Selection passes through as a
            // marker for the picked location.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.DimHorizontal, firstObjectId, secondObjectId, firstObjectPoint, secondObjectPoint);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение истиночмого вертикального расстояния между объектами. В i-объектах учитывается также зажимка.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <param name="firstObjectPoint">Точка на первом объекте, расстояние от которой измеряется. Если параметр равен Constraint2dGeometry.Selection, то расстояние измеряется от клика.</param>
        /// <param name="secondObjectPoint">Точка на втором объекте, расстояние до которой измеряется. Если параметр равен Constraint2dGeometry.Selection, то расстояние измеряется до клика.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddDimVertical(McObjectId firstObjectId, McObjectId secondObjectId, Point3d firstObjectPoint, Point3d secondObjectPoint)
        {
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.DimVertical, firstObjectId, secondObjectId, firstObjectPoint, secondObjectPoint);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение истиночмого расстояния между объектами. В i-объектах учитывается также зажимка.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <param name="firstObjectPoint">Точка на первом объекте, расстояние от которой измеряется. Если параметр равен Constraint2dGeometry.Selection, то расстояние измеряется от клика.</param>
        /// <param name="secondObjectPoint">Точка на втором объекте, расстояние до которой измеряется. Если параметр равен Constraint2dGeometry.Selection, то расстояние измеряется до клика.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddDimAligned(McObjectId firstObjectId, McObjectId secondObjectId, Point3d firstObjectPoint, Point3d secondObjectPoint)
        {
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.DimAligned, firstObjectId, secondObjectId, firstObjectPoint, secondObjectPoint);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение расстояния в радиальном направлении объекта до центра дуги или эллипса.
        /// Если объект не является дугой (то есть для дуги взят радиус, а не диаметр), то значение будет кратным 2PI.
        /// </summary>
        /// <param name="objectId">Идентификатор объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddDimRadial(McObjectId objectId)
        {
            // Only the object is passed; no key points or dimension position are set for radial
            // dimensions.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.DimRadial, objectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение расстояния в диаметральном направлении объекта для размера дуги или эллипса.
        /// </summary>
        /// <param name="objectId">Идентификатор объекта.</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddDimDiametrical(McObjectId objectId)
        {
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.DimDiametrical, objectId);
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение расстояния в угловом направлении между объектами.
        /// В случае, если то приходит точка dimPositionPoint, то оба направления - это два вектора, радиус- векторы в обе стороны от точки. (см. следующие 2 перегрузки). В качестве расстояния (граничение DimAngular) по одному из направлений выступает угол между векторами, а по-другому - устанавливается в нуль.
        /// </summary>
        /// <param name="firstObjectId">Идентификатор первого объекта.</param>
        /// <param name="secondObjectId">Идентификатор второго объекта.</param>
        /// <param name="dimPositionPoint">Точка, куда "прилипает" размер - точка, в которой размер между первым и вторым объектами достигается нуль (иначе - точка, в которой пересекаются указанные объекты).</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddDimAngular(McObjectId firstObjectId, McObjectId secondObjectId, Point3d dimPositionPoint)
        {
            // The dimension position is not a constructor argument, so it is set on the info after
            // construction and before AddConstraint reads it.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.DimAngular, firstObjectId, secondObjectId);
            constr.PointDimPosition = dimPositionPoint;
            return AddConstraint(constr);
        }

        /// <summary>
        /// Добавляет ограничение расстояния в угловом направлении между 2 точками на объекте - dimPositionPoint.
        /// </summary>
        /// <param name="objectId">Идентификатор объекта.</param>
        /// <param name="dimPositionPoint">Точка, куда "прилипает" размер - точка, в которой размер между первым и вторым объектами достигается нуль (иначе - точка, в которой пересекаются указанные объекты).</param>
        /// <returns>Идентификатор результата применения только что созданного ограничения или McObjectId.Null, если ограничение не применялось.</returns>
        public McObjectId AddDimAngular(McObjectId objectId, Point3d dimPositionPoint)
        {
            // Single-object angular form: the angle is measured on one object, with its position
            // given by dimPositionPoint.
            ConstraintInfo constr = new ConstraintInfo(ConstraintType.DimAngular, objectId);
            constr.PointDimPosition = dimPositionPoint;
            return AddConstraint(constr);
        }

        /// <summary>
        /// U1 marshals the bool as a single byte for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ConvertHresultToBool(int result)
        {
            // Only an HRESULT of exactly 0 (S_OK) maps to true. Other success codes such as
            // S_FALSE (1) map to false, just like failures.
            return (result == 0 ? true : false);
        }

        /// <summary>
        /// Both branches end in ReleaseNativeObject. The disposing branch goes through
        /// DisposeManaged so managed cleanup can be added there without touching the finalizer
        /// path.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                ReleaseNativeObject();
            }
        }

        public void Dispose()
        {
            // Native release happens here, so the finalizer is suppressed to avoid a second
            // release attempt.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
