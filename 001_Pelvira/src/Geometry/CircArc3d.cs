/*
 * Wraps a native circular-arc pointer as a Curve3d and moves it between storage forms. The
 * internal constructor adopts a pointer that already exists. write and read hand that pointer,
 * with the stream's native handle, to native save and load calls. GetObjectData records the arc's
 * center, normal, reference vector, radius and start and end angles under fixed keys.
 */
using System;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Класс дуги окружности.
    /// </summary>
    [global::System.Serializable]
    public partial class CircArc3d : Curve3d, global::System.ICloneable, global::Pelvira.IMcStreamSerializable
    {
        /// <summary>
        /// Оператор перехода на указатель. 
        /// </summary>
        /// <returns></returns>
        internal unsafe McGeCircArc3d* op_Implicit()
        {
            // Returns the stored pointer as the arc type with no check, so it is null only when
            // m_pUmObj is null.
            return (McGeCircArc3d*)m_pUmObj;
        }

        internal unsafe CircArc3d(McGeCircArc3d* extPnt, GeEntityDelFlag atDel)
            : base(atDel)
        {
            try
            {
                // A null pointer is turned into an exception that names the runtime type, so the
                // caller never gets a wrapper around null.
                if (extPnt == null)
                {
                    throw new global::System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = extPnt;
            }
            catch
            {
                // The partly built object is passed to Dispose(true), and then "throw;" rethrows
                // the same exception with its stack trace.
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Записать объект в поток.
        /// </summary>
        /// <param name="stream"></param>
        public virtual unsafe hresult write(McStream stream)
        {
            // A null stream throws NullReferenceException when m_pS is read. Otherwise true from
            // the native save becomes s_Ok and false becomes e_Fail.
            bool result = mcadincl.saveCircArc2MS(stream.m_pS, (McGeCircArc3d*)m_pUmObj);
            // Keeps this object reachable until the native call that uses m_pUmObj has returned.
            global::System.GC.KeepAlive(this);
            return result ? hresult.s_Ok : hresult.e_Fail;
        }

        /// <summary>
        /// Прочитать объект из потока.
        /// </summary>
        /// <param name="stream"></param>
        public virtual unsafe hresult read(McStream stream)
        {
            // The load targets the arc pointer this object already holds, so it changes that
            // native arc in place and maps its result the same way as write.
            bool result = mcadincl.loadCircArcFromMS(stream.m_pS, (McGeCircArc3d*)m_pUmObj);
            global::System.GC.KeepAlive(this);
            return result ? hresult.s_Ok : hresult.e_Fail;
        }

        /// <summary>
        /// Метод возвращает true если поток McStream имеет поддержку сериализации объекта.
        /// </summary>
        /// <returns></returns>
        public virtual bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Облегченный вариант сериализации типа double.
        /// </summary>
        public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
        {
            // Checked before any getter runs, so a null info reads nothing from the arc.
            if (info == null)
            {
                throw new global::System.ArgumentNullException("info");
            }
            // Each value is read through a property getter at this moment. A reader must look up
            // the keys CntPnt, NrmVct, RefVct, Radius, StAngl and EndAngl.
            Point3d centP = Center;
            info.AddValue("CntPnt", centP, typeof(Point3d));
            Vector3d vec = Normal;
            info.AddValue("NrmVct", vec, typeof(Vector3d));
            Vector3d norm = RefVector;
            info.AddValue("RefVct", norm, typeof(Vector3d));
            info.AddValue("Radius", Radius);
            info.AddValue("StAngl", StartAng);
            info.AddValue("EndAngl", EndAng);
        }
    }
}
