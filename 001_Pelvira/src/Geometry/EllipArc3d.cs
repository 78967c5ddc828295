/*
 * Wraps a native elliptical-arc pointer as a Curve3d. The internal constructor adopts an existing
 * pointer and refuses null. write and read pass the held pointer and the stream's native handle to
 * native save and load calls, turning their bool results into hresult values. GetObjectData stores
 * the center, both axes, both radii and the two angles under fixed names for .NET serialization.
 */
using System;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Класс дуги эллипитической.
    /// </summary>
    [global::System.Serializable]
    public partial class EllipArc3d : Curve3d, global::Pelvira.IMcStreamSerializable
    {
        /// <summary>
        /// Оператор перехода на указатель. 
        /// </summary>
        /// <returns></returns>
        internal unsafe McGeEllipArc3d* op_Implicit()
        {
            // Reinterprets m_pUmObj as the elliptical-arc type with no validation.
            return (McGeEllipArc3d*)m_pUmObj;
        }

        internal unsafe EllipArc3d(McGeEllipArc3d* extPnt, GeEntityDelFlag atDel)
            : base(atDel)
        {
            try
            {
                // Rejecting null here means every EllipArc3d built through this path holds a
                // non-null native pointer.
                if (extPnt == null)
                {
                    throw new global::System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = extPnt;
            }
            catch
            {
                // Dispose(true) runs on the object before the exception leaves the constructor,
                // and "throw;" keeps the original stack trace.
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
            // Reading stream.m_pS throws NullReferenceException when stream is null. The native
            // save reports true for s_Ok and false for e_Fail.
            bool result = mcadincl.saveEllipArc2MS(stream.m_pS, (McGeEllipArc3d*)m_pUmObj);
            // Prevents the object from being collected while the native save still uses its
            // pointer.
            global::System.GC.KeepAlive(this);
            return result ? hresult.s_Ok : hresult.e_Fail;
        }

        /// <summary>
        /// Прочитать объект из потока.
        /// </summary>
        /// <param name="stream"></param>
        public virtual unsafe hresult read(McStream stream)
        {
            // The stream is loaded into the native arc this object already owns, so its current
            // data is changed in place.
            bool result = mcadincl.loadEllipArcFromMS(stream.m_pS, (McGeEllipArc3d*)m_pUmObj);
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
            // Guarding first ensures no property getter is called when info is null.
            if (info == null)
            {
                throw new global::System.ArgumentNullException("info");
            }
            // Seven entries are written. Their keys are CntPnt, MajAx, MinAx, MajRad, MinRad,
            // Angl1 and Angl2, and the angles are StartAng and EndAng.
            Point3d center = Center;
            info.AddValue("CntPnt", center, typeof(Point3d));
            Vector3d vec = MajorAxis;
            info.AddValue("MajAx", vec, typeof(Vector3d));
            Vector3d norm = MinorAxis;
            info.AddValue("MinAx", norm, typeof(Vector3d));
            info.AddValue("MajRad", MajorRadius);
            info.AddValue("MinRad", MinorRadius);
            info.AddValue("Angl1", StartAng);
            info.AddValue("Angl2", EndAng);
        }
    }
}
