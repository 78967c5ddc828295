using System;
using System.Security.Permissions;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Класс "Тор" для C#.
    /// </summary>
    [Serializable()]
    public partial class Torus : GeEntity3d,ICloneable, IMcStreamSerializable        
    {
        #region Внутренние методы

        /// <summary>
        /// Hands out the stored native pointer itself, so callers act on the same native torus this
        /// wrapper holds.
        /// </summary>
        internal unsafe static implicit operator mcsTorus*(Torus obj)
        {
            return (mcsTorus*)obj.m_pUmObj;
        }

        internal unsafe Torus(mcsTorus * inTor, GeEntityDelFlag needDelete)
            : base(needDelete)
        {
            //Инвариант конструктора
            bool bResult = false;
            try
            {
                // A null native pointer is rejected before it is stored, so every other member can
                // assume m_pUmObj is set.
                if (inTor == null)
                {
                    throw new NullReferenceException(
                        "Исключение в конструкторе объекта типа " + GetType().ToString());
                }
                //Запоминаем указатель
                m_pUmObj = inTor;

                bResult = true;
            }
            finally
            {
                // bResult becomes true only after the pointer is stored, so any exception before
                // that disposes the partly built object instead of leaving it half set up.
                if (!bResult)
                {
                    Dispose(true);
                }
            }
        }

        #endregion

        #region Методы класса (сериализация и десереализация)

        /// <summary>
        /// Запись торического сегмента в поток.
        /// </summary>
        /// <param name="stream">указатель на записываемый поток</param>
        /// <returns>Возвращает код выполнения.</returns>
        public virtual unsafe hresult write(McStream stream)
        {
            //Делаем проверку входных параметров
            if (stream == null)
            {
                // The stream is checked before its native pointer is used.
                throw new System.ArgumentNullException("Задан неинициализированный поток.");
            }
            //Выполняем запись
            hresult hRes = Module1.ixh((mcsTorus*)m_pUmObj, stream.m_pS);
            // The native result code is returned as is, so a failed write throws nothing and the
            // caller must check it.
            return hRes;
        }

        /// <summary>
        /// Чтение торического сегмента из потока.
        /// </summary>
        /// <param name="stream">указатель на запись потока</param>
        /// <returns>Возвращает код выполнения.</returns>
        public virtual unsafe hresult read(McStream stream)
        {
            //Делаем проверку входных параметров
            if (stream == null)
            {
                throw new System.ArgumentNullException("Задан неинициализированный поток.");
            }
            //Выполняем чтение
            hresult hRes = Module1.ixg((mcsTorus*)m_pUmObj, stream.m_pS);
            return hRes;
        }

        /// <summary>
        /// Функция проверяет, может ли объект поддерживать сериализацию в m_cStream.
        /// </summary>
        /// 
        /// <returns>Возвращает true, если объект поддерживает сериализацию и false - в противном случае.</returns>
        public virtual bool SupportMcStreamSerialization() { return true; }

        #endregion

        #region Свойства торического сегмента

        /// <summary>
        /// Свойство - траектория тора.
        /// </summary>
        public unsafe CircArc3d Path
        {
            get
            {
                // Every read builds a new CircArc3d wrapper from the native call.
                return new CircArc3d(Module1.ixf((mcsTorus*)m_pUmObj));
            }
        }

        /// <summary>
        /// Свойство - малый радиус тора.
        /// </summary>
        public unsafe double MinR
        {
            get
            {
                return Module1.ixe((mcsTorus*)m_pUmObj);
            }
            set
            {
                // Reads the current path and passes it back with the new value, so the native call
                // gets the path the torus already has and only the minor radius is new.
                Module1.ixi((mcsTorus*)m_pUmObj, Module1.ixf((mcsTorus*)m_pUmObj), value);
            }
        }

        /// <summary>
        /// Свойство - большой радиус.
        /// </summary>
        public unsafe double MaxR
        {
            get
            {
                return Module1.ixd((mcsTorus*)m_pUmObj);
            }
        }

        #endregion

        #region Переопределенные методы

        /// <summary>
        /// Проверка типа объекта.
        /// </summary>
        /// <param name="entType">тип объекта</param>
        /// <returns>
        /// Результат оператора логического сравнения.
        /// </returns>
        public override bool IsKindOf(GeEntityId entType)
        {
            // Only the torus id and the general 3D entity id match; every other id gives false.
            switch (entType)
            {
                case GeEntityId.geMcsTorus:
                case GeEntityId.geEntity3d:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Тип объекта.
        /// </summary>
        public override GeEntityId Type
        {
            get
            {
                return GeEntityId.geMcsTorus;
            }
        }

        /// <summary>
        /// Метод распространения объекта согласно контракту <see cref="System.ICloneable"/>.
        /// </summary>
        /// <returns>
        /// Через это возвращаемое значение клона объекта.
        /// </returns>
        public override object Clone()
        {
            return new Torus(this);
        }

        #endregion
    }
}
