/*
 * Wraps a native line pointer as a LineEnt3d. The wrapper can be built from an existing pointer,
 * from the serialization path, or through the axis properties, which create a fresh line on each
 * call. write and read pass the held pointer to native save and load calls along with the stream's
 * handle. GetObjectData stores a point, the direction and a length under fixed keys.
 */
using System;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Класс Линия для создания производных.
    /// </summary>
    [global::System.Serializable]
    public partial class Line3d : LineEnt3d, global::System.ICloneable, global::Pelvira.IMcStreamSerializable
    {
        /// <summary>
        /// Returns m_pUmObj cast to the line type without any check.
        /// </summary>
        internal unsafe McGeLine3d* op_Implicit()
        {
            return (McGeLine3d*)m_pUmObj;
        }

        /// <summary>
        /// Calls the LineEnt3d(GeEntityDelFlag) constructor with kOwnIt. The body reads nothing
        /// from info, context or num and sets no field.
        /// </summary>
        internal Line3d(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context, int num)
            : base(GeEntityDelFlag.kOwnIt)
        {
        }

        internal unsafe Line3d(McGeLine3d* extPnt, GeEntityDelFlag atDel)
            : base(atDel)
        {
            try
            {
                // A null pointer raises an exception naming the runtime type, so a Line3d from
                // this constructor never wraps null.
                if (extPnt == null)
                {
                    throw new global::System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = extPnt;
            }
            catch
            {
                // Dispose(true) runs on the partly built object, and "throw;" passes the same
                // exception on to the caller.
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
            // A null stream fails with NullReferenceException on m_pS. The native save result true
            // maps to s_Ok and false to e_Fail.
            bool result = mcadincl.saveLine2MS(stream.m_pS, (McGeLine3d*)m_pUmObj);
            // Keeps this object alive until the native call that reads its pointer has finished.
            global::System.GC.KeepAlive(this);
            return result ? hresult.s_Ok : hresult.e_Fail;
        }

        /// <summary>
        /// Прочитать объект из потока.
        /// </summary>
        /// <param name="stream"></param>
        public virtual unsafe hresult read(McStream stream)
        {
            // Reads into the native line this object already holds, replacing its data in place;
            // the result is mapped like write.
            bool result = mcadincl.loadLineFromMS(stream.m_pS, (McGeLine3d*)m_pUmObj);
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
        /// создает линию по направляющей оси упорядоченного класса  X.
        /// </summary>
        public static Line3d kXAxis
        {
            // Each access builds a new Line3d from the origin to (1,0,0), so a caller that changes
            // it does not affect what later calls return.
            get
            {
                Point3d startPnt = new Point3d(0.0, 0.0, 0.0);
                Point3d endPnt = new Point3d(1.0, 0.0, 0.0);
                return new Line3d(startPnt, endPnt);
            }
        }

        /// <summary>
        /// создает линию по направляющей оси упорядоченного класса  Y.
        /// </summary>
        public static Line3d kYAxis
        {
            // Builds a new line from the origin to (0,1,0) on every access.
            get
            {
                Point3d startPnt = new Point3d(0.0, 0.0, 0.0);
                Point3d endPnt = new Point3d(0.0, 1.0, 0.0);
                return new Line3d(startPnt, endPnt);
            }
        }

        /// <summary>
        /// создает линию по направляющей оси упорядоченного класса  Z.
        /// </summary>
        public static Line3d kZAxis
        {
            // Builds a new line from the origin to (0,0,1) on every access.
            get
            {
                Point3d startPnt = new Point3d(0.0, 0.0, 0.0);
                Point3d endPnt = new Point3d(0.0, 0.0, 1.0);
                return new Line3d(startPnt, endPnt);
            }
        }

        /// <summary>
        /// Облегченный вариант сериализации типа double.
        /// </summary>
        public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
        {
            // Checked before any property is read, so nothing is pulled from the line when info is
            // null.
            if (info == null)
            {
                throw new global::System.ArgumentNullException("info");
            }
            // PointOnLine is stored under the key StartPnt, and Direction is stored under
            // Direction.
            Point3d pnt = PointOnLine;
            info.AddValue("StartPnt", pnt, typeof(Point3d));
            Vector3d vec = Direction;
            info.AddValue("Direction", vec, typeof(Vector3d));
            // Stores Length(0.0, 1.0), the length between parameters 0 and 1, under the key
            // spelled "Lenght", which a reader must use exactly.
            info.AddValue("Lenght", Length(0.0, 1.0));
        }
    }
}
