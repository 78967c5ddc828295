using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.ComponentModel;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase.Serialization;

namespace Pelvira.CustomObjectBase
{
    [Serializable]
    public partial class McCustomBase : McEntity, IDeserializationCallback
    {
        /// <summary>
        /// Runs after the whole object graph is deserialized; it replays OnDeserialized handling
        /// only when the saver captured a "context" entry.
        /// </summary>
        public virtual void OnDeserialization(object sender)
        {
            // A missing saver or loaded map means nothing was captured, so no deserialization
            // hooks fire.
            if (m_saver == null || m_saver.m_loaded == null)
                return;
            if (m_saver.m_loaded.ContainsKey("context") == true)
            {
                StreamingContext ctx = (StreamingContext)(m_saver.m_loaded["context"]);
                // The internal hook runs before the event is fired, so handlers see the object
                // already processed.
                this.OnDeserializedInternalMethod(ctx);
                McRealObjectHelper.FireSerializeEvent(this, ctx, typeof(OnDeserializedAttribute));
            }
        }

        #region property handle
        /// <summary>
        /// Creates the saver lazily; an existing saver is kept so repeated serialization passes
        /// reuse it.
        /// </summary>
        internal void CreateSaver()
        {
            if (m_saver == null)
                m_saver = new DBInfoSaver(this);
        }
        internal void ClearSaver()
        {
            m_saver = null;
        }
        /// <summary>
        /// The saver is created without an owner here and carries the given object instead,
        /// replacing any previous saver.
        /// </summary>
        internal void SetRealObject(object obj)
        {
            m_saver = new DBInfoSaver(null);
            m_saver.SetRealObject(obj);
        }
        #endregion

        #region serialize method handle
        /// <summary>
        /// DWG serialization skips the saver entirely; only other serialization paths attach one
        /// for the pass.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingInternalMethod(StreamingContext context)
        {
            if (McSerializationContext.IsDwgSerialize(context))
                return;
            this.CreateSaver();
        }

        /// <summary>
        /// Drops the saver once serialization finishes, so IsTempObject reports true again until
        /// another saver is set.
        /// </summary>
        [OnSerialized]
        internal void OnSerializedInternalMethod(StreamingContext context)
        {
            if (McSerializationContext.IsDwgSerialize(context))
                return;
            this.ClearSaver();
        }
        #endregion

        #region export/import RealObject interface

        /// <summary>
        /// The cached interface pointer is cleared before the base reset so GetImpObj fetches a
        /// fresh one afterwards.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public unsafe override void mcs_reset()
        {
            m_pClass = null;
            base.mcs_reset();
        }

        /// <summary>
        /// The pointer is obtained once and cached; mcs_reset is the only shown place that
        /// invalidates it.
        /// </summary>
        internal unsafe IMcNetMcEntity* GetImpObj()
        {
            if (m_pClass == null)
            {
                // The wrapper is disposed right after the cast; only the raw pointer outlives the
                // using block.
                using (sc ifc = new sc((IUnknown*)this.GetIntPtr()))
                    m_pClass = (IMcNetMcEntity*)ifc;
            }
            return m_pClass;
        }
        #endregion


        #region system

        /// <summary>
        /// An object counts as temporary whenever it has no saver, as well as when the saver itself
        /// says so.
        /// </summary>
        [Browsable(false)]
        public bool IsTempObject
        {
            get
            {
                if (m_saver == null)
                    return true;
                else if (m_saver.IsTempObject())
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Получает ID типа.
        /// </summary>
        /// <param name="type">Тип с атрибутом McImplementation</param>
        public static Guid GetTypeID(Type type)
        {
            // try to find the clsid
            object[] attributes = type.GetCustomAttributes(typeof(McImplementationAttribute), false);
            // Exactly one McImplementation attribute is required; none, or more than one, yields
            // the null id. Inherited attributes are not searched.
            if (attributes.Length == 1)
            {
                McImplementationAttribute imp_att = (McImplementationAttribute)attributes[0];
                return imp_att.ClassID;
            }
            else
                return (Guid)McObjectId.Null;
        }

        /// <summary>
        /// Computed by reflection on every read, so a subclass without its own attribute reports
        /// the null id.
        /// </summary>
        public override Guid ClassID
        {
            get
            {
                return GetTypeID(this.GetType());
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Перерисовать объект (например по свойсву EntityColor или EntityLinetype). Метод вызывается когда требуется перерисовка объекта
        /// </summary>
        /// <param name="dc">Контекст рисования</param>
        public override void OnDraw(GeometryBuilder dc)
        {

        }

        /// <summary>
        /// Обновить параметрическое описание объекта. Метод вызывается после модификаций пользователем.
        /// </summary>
        /// <returns> Возвращает hresult
        /// </returns>
        public virtual hresult OnUpdate()
        {
            // The default reports not implemented so the host can tell this subclass does no
            // parametric update.
            return hresult.e_NotImplemented;
        }

        /// <summary>
        /// Выполняется в момент после трансформации объекта
        /// </summary>
        /// <param name="tfm">матрица трансформации</param>
        public virtual void OnTransform(Matrix3d tfm)
        {

        }

        /// <summary>
        /// Перехватить событие. Метод выполняется когда объекту посылается событие
        /// </summary>
        /// <param name="ev">Событие</param>
        /// <param name="param">В зависимости от Event может быть точкой вставки и другими парметрами</param>  
        /// <returns> Возвращает hresult
        /// </returns>
        public override hresult OnEvent(Events ev, object param)
        {
            return hresult.e_NotImplemented;
        }

        /// <summary>
        /// Изменить парамерт при редактировании пользователем (например изменить положение grip точек )
        /// </summary>
        /// <param name="pnt">точка редактирования</param>
        /// <param name="lFlag">тип перемещения (смотреть в CAD SDK)</param>  
        /// <returns> Возвращает hresult
        /// </returns>
        public override hresult OnEdit(Point3d pnt, EditFlags lFlag)
        {
            return hresult.e_NotImplemented;
        }

        /// <summary>
        /// Вызывается в момент вставка в чертеж (после OnEvent)
        /// <remarks>lInsertType может быть комбинации
        ///  0x00     Первоначальная вставка в чертеж
        ///  0x01     Копирование в пределах одного документа с промежуточной вставкой в буфер обмена. 
        ///  0x02     Копирование в пределах одного документа без вставки в буфер обмена
        ///  0x04     Вставка в макет(блока?)
        ///  0x0100   Копирование объекта из другого модального документа 
        /// </remarks>
        /// </summary>
        /// <param name="lInsertType">Тип контекста вставки</param>  
        /// <returns> Возвращает hresult
        /// </returns>
        public override hresult PlaceObject(PlaceFlags lInsertType)
        {
            return hresult.e_NotImplemented;
        }

        /// <summary>
        /// Перехватить удаление объекта. В данную функцию корректно не добавлять и не удалять реакторы
        /// (MC_PLACE;...)
        /// </summary>
        public virtual void OnErase()
        {

        }

        /// <summary>
        /// Перехватить удаление объекта, на который установлен постоянный реактор
        /// </summary>
        public virtual void OnPersistentReactor(McDbObject ent, bool Erased)
        {
        }

        /// <summary>
        /// Получает ECS объекта
        /// </summary>
        /// <returns>
        /// Результат вызова</returns>
        /// <param name="tfm">
        /// Матрица ECS</param>
        public override bool GetECS(out Matrix3d tfm)
        {
            // Returning false signals that no ECS is provided; the matrix is only a default value.
            tfm = default(Matrix3d);
            return false;
        }

        /// <summary>
        /// Метод, возвращает имя поля для GS-маркера, который был передан при вызове
        /// <Anchor title="" serviceId="CAD.DevAPI.Developer-s-Guide-Operating-GS-Markers-&-Extended-Object-Data#62">Справка</Anchor>
        /// </summary>
        public virtual string GetProperyNameByGSMarker(Int32 iGSMarker)
        {
            return null;
        }

        /// <summary>
        /// Метод, возвращает габаритный прямоугольник объекта. Если не перегружен, возвращает null
        /// (используется для создания z-buffer во избежании перерисовки всех объектов, даже если видно только половину)
        /// </summary>
        public virtual BoundBlock GetBound()
        {
            // A null result means no bounds are known, so the object gets no z-buffer culling.
            return null;
        }

        /// <summary>
        /// Метод вызывается для преобразования объекта по геометрии сечения
        /// </summary>
        /// <param name="ent">Геометрия сечения</param>
        /// <param name="idsOnPrimitive">список ид объектов сечения</param>
        public virtual bool SetAsPrimitive(EntityGeometry ent, List<McObjectId> idsOnPrimitive)
        {
            return false;
        }

        /// <summary>
        /// Метод для создания osnap определенного вида (перпендикуляр-нормаль to mesh и строительные оси)
        /// </summary>
        /// <param name="osnapMode">тип osnap</param>
        /// <param name="pickPoint">точка вылавливания объектов</param>
        /// <param name="lastPoint">последняя выбранная точка</param>
        /// <param name="osnapPoints">точки привязки</param>
        public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
        {
            return false;
        }

        /// <summary>
        /// Метод для создания геометрии сечения к какому-либо объекту 
        /// </summary>
        public virtual EntityGeometry GetAsPrimitive()
        {
            return null;
        }

        /// <summary>
        /// Метод для получения id объектов с которыми связан заданный объект
        /// </summary>
        /// <returns>списко id</returns>
        public virtual List<McObjectId> GetObjectsOnPrimitive()
        {
            return null;
        }

        /// <summary>
        /// Метод для получения характерных grip точкек в объекте для его рестрактуризации
        /// </summary>
        /// <param name="info">BIM-объект, использующий данный метод для обработки характерных точек</param>
        public virtual bool GetGripPoints(GripPointsInfo info)
        {
            return false;
        }

        /// <summary>
        /// Метод для создания характерных grip точкек в объекте для его рестрактуризации
        /// </summary>
        public override List<Point3d> OnGetGripPoints()
        {
            return null;
        }

        /// <summary>
        /// Метод для перемещения характерных grip точек в объекте для его рестрактуризации
        /// </summary>
        /// <param name="indexes">список индексов компонентов для перемещения</param>
        /// <param name="offset">вектор перемещения</param>
        /// <param name="Stretch">общий размах перемещения</param>
        public override void OnMoveGripPoints(List<int> indexes, Vector3d offset, bool Stretch)
        {
        }

        /// <summary>
        /// Метод для нового контекстного меню BIM-объекта
        /// </summary>
        /// <returns>новые пункты контекстного меню</returns>
        public override List<ContextMenuItem> GetContextMenu()
        {
            return null;
        }

        /// <summary>
        ///  Получить параметр в указанной точке. Точка должна лежать на объекте. 
        /// </summary>
		/// <param name="pnt">точка, для которой ищется параметр</param>
        public virtual McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            return null;
        }

        /// <summary>
        /// Получить точку объекта и его геометрию по указанному параметру
        /// </summary>
		/// <param name="pnt">искомая точка</param>
        /// <param name="param">параметр точки</param>
        /// <param name="geom">геометрия объекта, на котором лежит точка</param>
        public virtual hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            return hresult.e_NotImplemented;
        }

        /// <summary>
        /// Возвращает режим обновления примитива. Определяет когда вызывать метод OnUpdate
		/// </summary>        
        public virtual UpdateLevel OnQueryUpdateLevel()
        {
            // kNormal is the default update mode for subclasses that do not override it.
            return UpdateLevel.kNormal;
        }

        /// <summary>
        /// Оповещает о том, что объект надо перерисовать.
        /// </summary>
        public virtual void Invalidate()
        {
        }

        /// <summary>
        /// Стандартная команда MatchProp вызывает эту функцию для объекта, на котором производится сопоставление свойств.
        /// </summary>
        /// <param name="EntFrom">Объект, c которого берутся свойства</param>
        /// <param name="matchPropFlags">Флаги переносимых свойств</param>
        /// <returns> Вовращает true если были применены свойства.</returns>
        public override bool OnMatchProperties(McEntity EntFrom, MatchPropEnum matchPropFlags)
        {
            return false;
        }

        #endregion
    }
}
