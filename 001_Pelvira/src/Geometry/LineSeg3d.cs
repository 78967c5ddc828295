/*
 * Wraps a native line-segment pointer as a LineEnt3d. The internal constructor adopts an existing
 * non-null pointer. write and read pass it, with the stream's native handle, to native save and
 * load calls and return s_Ok or e_Fail. GetObjectData records only the segment's start and end
 * points.
 */
using System;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Класс Линия для создания производных.
    /// </summary>
    [global::System.Serializable]
    public partial class LineSeg3d : LineEnt3d, global::System.ICloneable, global::Pelvira.IMcStreamSerializable
    {
        /// <summary>
        /// Returns m_pUmObj cast to the segment type without validation.
        /// </summary>
        internal unsafe McGeLineSeg3d* op_Implicit()
        {
            return (McGeLineSeg3d*)m_pUmObj;
        }

        internal unsafe LineSeg3d(McGeLineSeg3d* extPnt, GeEntityDelFlag atDel)
            : base(atDel)
        {
            try
            {
                // A null pointer raises an exception with the runtime type name, so every segment
                // from this path holds a non-null pointer.
                if (extPnt == null)
                {
                    throw new global::System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = extPnt;
            }
            catch
            {
                // Before rethrowing, the object is passed to Dispose(true); "throw;" keeps the
                // original stack trace.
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
            // Accessing stream.m_pS on a null stream throws NullReferenceException. Otherwise true
            // from the native save gives s_Ok and false gives e_Fail.
            bool result = mcadincl.saveLineSeg2MS(stream.m_pS, (McGeLineSeg3d*)m_pUmObj);
            // Keeps this object reachable while the native save is still using its pointer.
            global::System.GC.KeepAlive(this);
            return result ? hresult.s_Ok : hresult.e_Fail;
        }

        /// <summary>
        /// Прочитать объект из потока.
        /// </summary>
        /// <param name="stream"></param>
        public virtual unsafe hresult read(McStream stream)
        {
            // Loads into the segment pointer already held, updating that native object in place;
            // the result is mapped the same way as write.
            bool result = mcadincl.loadLineSegFromMS(stream.m_pS, (McGeLineSeg3d*)m_pUmObj);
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
            // This check comes first, so neither endpoint getter runs when info is null.
            if (info == null)
            {
                throw new global::System.ArgumentNullException("info");
            }
            // Only two entries are written, StartPnt and EndPnt. A reader needs both keys to
            // rebuild the segment.
            Point3d startP = StartPoint;
            info.AddValue("StartPnt", startP, typeof(Point3d));
            Point3d endP = EndPoint;
            info.AddValue("EndPnt", endP, typeof(Point3d));
        }
    }
}
