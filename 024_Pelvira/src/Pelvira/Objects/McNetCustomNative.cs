using System;
using System.Collections.Generic;
using Pelvira.Geometry;
using System.Runtime.InteropServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using System.ComponentModel;
using Pelvira.CustomObjectBase.Serialization;

namespace Pelvira.Objects
{
    /// <summary>
    /// Базовый класс для пользовательских объектов, встроенных в иерархию классов AcDb. Поддерживается только в версии для AutoCAD
    /// </summary>
    public class McCustomNativeBase : McCustomBase, IMcStreamSerializable, IMcDynamicProperties
    {
        /// <summary>
        /// These HRESULT codes are the return values for a null stream, a rejected version header
        /// and a failed extension read.
        /// </summary>
        private static readonly hresult InvalidArgumentError = unchecked((hresult)(int)0x80070057);
        private static readonly hresult VersionError = unchecked((hresult)(int)0x8004BA10);
        private static readonly hresult GeneralFailure = unchecked((hresult)(int)0x80004005);

        /// <summary>
        /// Идентификатор типа расширения (EXT). Необходим для работы стандартных функций и команд с расширениями (например: COPYEXT, ROTATEEXT, и т.п.)
        /// </summary>
        internal Guid m_ExtClassTypeID;	// Class Type GUID; used to identify extension type

        /// <summary>
        /// Содержит внедряемое встроенное расширение.
        /// </summary>
        public McEntityExtension m_NativeExtEnt;

        /// <summary>
        /// Конструктор класса объектов с расширениями
        /// </summary>
        /// <param name="extClassTypeID">Идентификатор типа расширения</param>
        public McCustomNativeBase(Guid extClassTypeID)
        {
            // If creating the extension throws, the base part already constructed is disposed
            // before the exception leaves the constructor.
            bool success = false;
            try
            {
                m_ExtClassTypeID = extClassTypeID;
                m_NativeExtEnt = new McEntityExtension(this, extClassTypeID);
                success = true;
            }
            finally
            {
                if (!success)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// (not for documentation)
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Both branches do the same thing apart from the flag passed to the base; the
            // extension reference is always dropped before the base dispose runs, even if that
            // step throws.
            if (disposing)
            {
                try
                {
                    m_NativeExtEnt = null;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    m_NativeExtEnt = null;
                }
                finally
                {
                    base.Dispose (false);
                }
            }
        }

        /// <summary>
        /// Проверяет необходимость сериализации.
        /// </summary>
        /// <returns>если true, то вызывается функция-член класса IMcStreamSerializable::read</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Вызывается для записи пользовательских данных при сохранении чертежа.
        /// </summary>
        /// <param name="stream">поток для записи данных</param>
        /// <returns>S_OK - если все нормально</returns>
        public override hresult write(McStream stream)
        {
            // A null stream is refused with E_INVALIDARG before anything is written.
            if (stream == null)
                return InvalidArgumentError;

            // The write order is version, type GUID, extension data, then the block end; read
            // expects exactly this order, so any change must be made in both methods.
            stream.PutVersion(1, 0);
            stream.PutGUID(m_ExtClassTypeID);

            m_NativeExtEnt.write(stream);
            stream.WriteVersionBlockEnd();

            GC.KeepAlive(this);
            return ECmError.eOk;
        }

        /// <summary>
        /// Вызывается для чтения пользовательских данных при открытии чертежа.
        /// </summary>
        /// <param name="stream">поток для чтения данных</param>
        /// <returns>S_OK - если все нормально</returns>
        public override hresult read(McStream stream)
        {
            if (stream == null)
                return InvalidArgumentError;

            short iVersion = 0;
            short fVersion = 0;
            // Version values are read but not compared; only a failed read of the header is
            // rejected.
            if (!stream.GetVersion(ref fVersion, ref iVersion))
            {
                GC.KeepAlive(this);
                return VersionError;
            }

            stream.GetGUID(ref m_ExtClassTypeID);

            // When a drawing is loaded, the extension may not exist yet, so it is created from the
            // GUID just read; otherwise the existing extension is reused and the GUID is only
            // updated.
            if (m_NativeExtEnt == null)
                m_NativeExtEnt = new McEntityExtension(this, m_ExtClassTypeID);

            // Any negative (failing) HRESULT from the extension aborts the read before the version
            // block end is consumed.
            if (m_NativeExtEnt.read(stream) < 0)
            {
                GC.KeepAlive(this);
                return GeneralFailure;
            }

            stream.ReadVersionBlockEnd();

            GC.KeepAlive(this);
            return ECmError.eOk;
        }

        /// <summary>
        /// Вызывается редактором свойств при загрузке плагина.
        /// </summary>
        /// <param name="exclusive">если true, в меню отображаются только свойства из возвращенного списка свойств.
        /// Если false в меню отображаются свойства из возвращенного списка, плюс свойства, полученные через IMcProperties</param>
        /// <returns>список динамических свойств в коллекции ICollection</returns>
        public virtual ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // Always false: callers show these properties together with those from IMcProperties.
            exclusive = false;
            McProperties props = m_NativeExtEnt.ObjectProperties;
            // Null is returned, not an empty list, when the extension exposes no properties.
            if (props == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            
            PropertyDescriptorCollection propdescs = props.GetProperties();

            // Every property descriptor is wrapped so that reads and writes go through the native
            // extension.
            ICollection<McDynamicProperty> dynprops = new List<McDynamicProperty>(propdescs.Count);
            foreach (PropertyDescriptor pd in propdescs)
            {
                McDynamicProperty dynprop = new McPDProperty(pd, m_NativeExtEnt);
                dynprops.Add(dynprop);
            }


            GC.KeepAlive(this);
            return dynprops;
        }

        /// <summary>
        /// Получает один динамическое свойство по имени.
        /// </summary>
        /// <param name="name">Имя свойства.</param>
        /// <returns>Динамическое свойство.</returns>
        public virtual McDynamicProperty GetProperty(string name)
        {
            // Null is returned for an unknown name; no exception is thrown.
            McProperty pd = m_NativeExtEnt.GetProperty(name);
            if (pd == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            return new McPDProperty(pd, m_NativeExtEnt);
        }

        /// <summary>
        /// Вызывается для расчета примитивов объекта.
        /// </summary>
        /// <param name="dc">Сборщик примитивов.</param>
        public override void OnDraw(GeometryBuilder dc)
        {
            // The methods below forward to the extension without checks, so each assumes
            // m_NativeExtEnt is still set, which no longer holds once Dispose has run.
            m_NativeExtEnt.OnDraw(dc);
            // Keeps this managed object reachable until the native call returns, so it cannot be
            // finalized mid-call while only native code refers to it.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Происходит при завершении события обновления объекта (Update). В результате этого события, объект объявляется "уточненным"; состояние Dirty выключено.
        /// </summary>
        /// <returns>S_OK - обновление успешно выполнено</returns>
        public override hresult OnUpdate()
        {
            hresult lRes = m_NativeExtEnt.OnUpdate();
            GC.KeepAlive(this);
            return lRes;
        }

        /// <summary>
        /// Происходит при трансформировании объекта.
        /// </summary>
        /// <param name="tfm">Матрица преобразований.</param>
        public override void OnTransform(Matrix3d tfm)
        {
            m_NativeExtEnt.OnTransform(tfm);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Вызывается при некоторых событиях, например, при считывании его из базы данных (In).
        /// </summary>
        /// <param name="ev">Код события EventsEnum</param>
        /// <param name="param">Параметр.</param>
        /// <returns>результат - код выполнения true - все прошло нормально, false неверные аргументы</returns>
        public override hresult OnEvent(Pelvira.DatabaseServices.McEntity.Events ev, Object param)
        {
            hresult lRes = m_NativeExtEnt.OnEvent(ev, param);
            GC.KeepAlive(this);
            return lRes;
        }

        /// <summary>
        /// Происходит при получении события FastNotification.
        /// </summary>
        /// <param name="evEx">event of FastNotification - see EventsExEnum.</param>
        /// <param name="param1">parameter1 of Notification</param>
        /// <param name="param2">parameter2 of Notification</param>
        /// <returns>SmS_OK - когда  обработка успешна</returns>
        public override hresult OnEventEx(Pelvira.DatabaseServices.McEntity.EventsEx evEx, Object param1, Object param2)
        {
            hresult lRes = m_NativeExtEnt.OnEventEx(evEx, param1, param2);
            GC.KeepAlive(this);
            return lRes;
        }

        /// <summary>
        /// Происходит, когда объект модифицируется непосредственно в графической сцене (grip, dragged и т.д.).
        /// </summary>
        /// <param name="pnt">Точка модификации в координатах объекта</param>
        /// <param name="lFlag">Режим модификации</param>
        /// <returns>S_OK - модификация успешно выполнено</returns>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            hresult lRes = m_NativeExtEnt.OnEdit(pnt, lFlag);
            GC.KeepAlive(this);
            return lRes;
        }

        /// <summary>
        /// Вызывается в ходе простановки объекта.
        /// </summary>
        /// <param name="lInsertType">Флаги простановки McEntity.PlaceFlags</param>
        /// <returns>S_OK - простановка успешно выполнена</returns>
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            hresult lRes = m_NativeExtEnt.PlaceObject(lInsertType);
            GC.KeepAlive(this);
            return lRes;
        }

        /// <summary>
        /// Вызывается в ходе выполнения количества удаления объекта (Erase).
        /// </summary>
        public override void OnErase()
        {
            m_NativeExtEnt.OnErase();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Вызывается при анализе собираемых объектов.
        /// </summary>
        public override List<McDbEntity> OnExplode()
        {
            List<McDbEntity> res = m_NativeExtEnt.OnExplode();
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Вызывается при получении объекта в виде простых объектов (примитивов).
        /// </summary>
        public override List<EntityGeometry> OnGetExplodedGeometry()
        {
            List<EntityGeometry> res = m_NativeExtEnt.OnGetExplodedGeometry();
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Вызывается для каждого объекта CAD при событии Erase.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, [MarshalAs(UnmanagedType.U1)]bool Erased)
        {
            m_NativeExtEnt.OnPersistentReactor(ent, Erased);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Вызывается для выяснения локальной системы координат; используется для определения направления по часовой стрелке/против часовой стрелки в Arrayolar.
        /// </summary>
        /// <param name="tfm">dynamic system of features: X - direction of the test object, Y - normal to the tangent of the trajectory, Z - normal to the plane trajectory</param>
        /// <returns>true - if object defined ECS, false - otherwise.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetECS(out Matrix3d tfm)
        {
            bool res = m_NativeExtEnt.GetECS(out tfm);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Вызывается при создании виртуального селектора.
        /// </summary>
        public override string GetProperyNameByGSMarker(int iGSMarker)
        {
            string res = m_NativeExtEnt.GetProperyNameByGSMarker(iGSMarker);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// При запросе рамки охвата объекта.
        /// </summary>
        /// <returns>BoundBlock - охватывающий параллелепипед (габарит)</returns>
        public override BoundBlock GetBound()
        {
            BoundBlock res = m_NativeExtEnt.GetBound();
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Устанавливает объект как примитив
        /// </summary>
        /// <param name="ent">примитив</param>
        /// <param name="idsOnPrimitive">коллекция объектов, поставленных на примитив</param>
        /// <returns>true если удачно, false если неудачно</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetAsPrimitive(EntityGeometry ent, List<McObjectId> idsOnPrimitive)
        {
            bool res = m_NativeExtEnt.SetAsPrimitive(ent, idsOnPrimitive);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Запрос точек объектной привязки объекта
        /// </summary>
        /// <returns>true если удачно, false если неудачно</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
        {
            bool res = m_NativeExtEnt.OnGetOsnapPoints(osnapMode, pickPoint, lastPoint, osnapPoints);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Отдает основное геометрическое представление(габаритный примитив)
        /// </summary>
        /// <returns>примитив</returns>
        public override EntityGeometry GetAsPrimitive()
        {
            EntityGeometry res = m_NativeExtEnt.GetAsPrimitive();
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Возвращает объекты, привязанные к примитиву геометрии объекта
        /// </summary>
        /// <returns>коллекция идентификаторов объектов, привязанных к примитиву</returns>
        public override List<McObjectId> GetObjectsOnPrimitive()
        {
            List<McObjectId> res = m_NativeExtEnt.GetObjectsOnPrimitive();
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Запрос системе грип-точек объекта
        /// </summary>
        /// <returns>истина, если успешно и ложь, если нет</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetGripPoints(GripPointsInfo info)
        {
            bool res = m_NativeExtEnt.GetGripPoints(info);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Запрос грип-точек объекта
        /// </summary>
        /// <returns>коллекцию точек</returns>
        public override List<Point3d> OnGetGripPoints()
        {
            List<Point3d> res = m_NativeExtEnt.OnGetGripPoints();
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Изменение грип-точек объекта
        /// </summary>
        /// <param name="indices">индексы изменяемых грипов</param>
        /// <param name="offset">смещение грипов от старой позиции для получения новой</param>
        public override void OnMoveGripPoints(List<int> indices, Vector3d offset, [MarshalAs(UnmanagedType.U1)]bool IsStretchMode)
        {
            // The only forwarder without a KeepAlive after the call.
            m_NativeExtEnt.OnMoveGripPoints(indices, offset, IsStretchMode);
        }

        /// <summary>
        /// Получение контекстного меню для данного объекта
        /// </summary>
        /// <returns>список с описанием пунктов контекстного меню</returns>
        public override List<ContextMenuItem> GetContextMenu()
        {
            List<ContextMenuItem> res = m_NativeExtEnt.GetContextMenu();
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Возвращает параметрическую позицию объекта
        /// </summary>
        /// <param name="pnt">проекция точки</param>
        /// <returns>параметрическую позицию объекта</returns>
        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            McGeomParam res = m_NativeExtEnt.OnGetParamAtPoint(pnt);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Возвращает точку и примитив по параметрической позиции
        /// </summary>
        /// <param name="pnt">точка</param>
        /// <param name="param">параметрическая позиция</param>
        /// <param name="geom">примитив</param>
        /// <returns>код ошибки</returns>
        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            hresult res = m_NativeExtEnt.OnGetPointAtParam(ref pnt, param, ref geom);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Запрос на возможность и уровень перестроения примитива объекта по значениям параметров
        /// </summary>
        /// <returns>уровень перестроения примитива объекта по значениям параметров</returns>
        public override UpdateLevel OnQueryUpdateLevel()
        {
            // The override named OnQueryUpdateLevel forwards to the extension's QueryUpdateLevel.
            UpdateLevel res = m_NativeExtEnt.QueryUpdateLevel();
            GC.KeepAlive(this);
            return res;
        }

  		/// <summary>
        /// Вызывается при копировании свойств с помощью команды MATCHPROP.
        /// </summary>
        /// <param name="EntFrom">Объект - оригинал копирования с помощью команды MATCHPROP</param>
        /// <param name="matchPropFlags">флаги свойств, указанные в команде</param>
        /// <returns>если false, MATCHPROP использует возможности по умолчанию для копирования атрибутов</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnMatchProperties(McEntity EntFrom,
                                                MatchPropEnum matchPropFlags)
        {
            // A false result lets MATCHPROP fall back to its default attribute copying.
            bool res = m_NativeExtEnt.OnMatchProperties(EntFrom, matchPropFlags);
            GC.KeepAlive(this);
            return res;
        }
    }
}
