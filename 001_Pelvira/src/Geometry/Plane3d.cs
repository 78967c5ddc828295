using System;
using System.Linq;

namespace Pelvira.Geometry
{
    /// <summary>
    /// RU: Класс Плоскость является производным для базового класса геометрических объектов PlaneEnt3d.
    /// Плоскость - бесконечная в обе стороны двумерная геометрическая фигура. 
    /// EN: Plane class is derived from the geometric figure base class PlaneEnt3d.
    /// Plane is infinite in both directions 2D geometrical figure.
    /// </summary>
    [global::System.Serializable]
    public partial class Plane3d : PlaneEnt3d, global::System.ICloneable, global::Pelvira.IMcStreamSerializable
    {
        internal unsafe Plane3d(McGePlane* pExt, GeEntityDelFlag atDel)
            : base(atDel)
        {
            try
            {
                if (pExt == null)
                {
                    // Null native pointers are refused, so a constructed Plane3d always holds a
                    // native plane.
                    throw new global::System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                // The pointer is stored without copying. atDel decides whether disposal deletes
                // it.
                m_pUmObj = pExt;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        internal unsafe McGePlane* op_Implicit()
        {
            return (McGePlane*)m_pUmObj;
        }

        /// <summary>
        /// Записать тело в поток.
        /// </summary>
        /// <param name="stream"></param>
        public virtual unsafe hresult write(McStream stream)
        {
            // The native function returns a bool, which is returned here as an hresult.
            bool result = mcadincl.savePlane2MS(stream.m_pS, (McGePlane*)m_pUmObj);
            global::System.GC.KeepAlive(this);
            return result ? hresult.s_Ok : hresult.e_Fail;
        }

        /// <summary>
        /// Прочитать объект из потока.
        /// </summary>
        /// <param name="stream"></param>
        public virtual unsafe hresult read(McStream stream)
        {
            // Loads into the existing native plane in place and never allocates a new one.
            bool result = mcadincl.loadPlaneFromMS(stream.m_pS, (McGePlane*)m_pUmObj);
            global::System.GC.KeepAlive(this);
            return result ? hresult.s_Ok : hresult.e_Fail;
        }

        /// <summary>
        /// Метод возвращает true если поток McStream имеет поддержку сериализации объекта.
        /// </summary>
        /// <returns></returns>
        public virtual bool SupportMcStreamSerialization()
        {
            // Always true for this type, whatever the stream.
            return true;
        }

        /// <summary>
        /// Класс плоскости XYPlane. Плоскость создана точкой начала коодинат и 
        /// ортогональными базисами, задающими положение этого класса в объектном трехмерном пространстве.
        /// Далее при клонировании этой плоскости будет возвращен указатель на кописию заданного класса.
        /// </summary>
        public static Plane3d XYPlane 
        { 
        get 
            {
                // Each call builds a new plane, so callers can change the result without affecting
                // later calls.
                Point3d pnt = new Point3d(0.0, 0.0, 0.0);
                Vector3d dirX = new Vector3d(1.0, 0.0, 0.0);
                Vector3d dirY = new Vector3d(0.0, 1.0, 0.0);                
                return new Plane3d(pnt, dirX, dirY);
            } 
        }

        /// <summary>
        /// Класс плоскости YZPlane. Плоскость создана точкой начала коодинат и 
        /// ортогональными базисами, задающими положение этого класса в объектном трехмерном пространстве.
        /// Далее при клонировании этой плоскости будет возвращен указатель на кописию заданного класса.
        /// </summary>
        public static Plane3d YZPlane
        {
            get
            {
                Point3d pnt = new Point3d(0.0, 0.0, 0.0);
                // The first axis is +Y and the second is +Z, which gives a normal along +X.
                Vector3d dirX = new Vector3d(0.0, 1.0, 0.0);
                Vector3d dirY = new Vector3d(0.0, 0.0, 1.0);
                return new Plane3d(pnt, dirX, dirY);
            }
        }

        /// <summary>
        /// Класс плоскости ZXPlane. Плоскость создана точкой начала коодинат и 
        /// ортогональными базисами, задающими положение этого класса в объектном трехмерном пространстве.
        /// Далее при клонировании этой плоскости будет возвращен указатель на кописию заданного класса.
        /// </summary>
        public static Plane3d ZXPlane
        {
            get
            {
                Point3d pnt = new Point3d(0.0, 0.0, 0.0);
                // The first axis is +Z and the second is +X, in that order, which gives a normal
                // along +Y.
                Vector3d dirX = new Vector3d(0.0, 0.0, 1.0);
                Vector3d dirY = new Vector3d(1.0, 0.0, 0.0);
                return new Plane3d(pnt, dirX, dirY);
            }
        }
    }
}
