using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Shape contract for internal use. Instances hold resources to release through Dispose and
    /// must support ISerializable. Both intersectBy overloads return bool marshalled as a one byte
    /// value. The second overload takes a tolerance for point comparison.
    /// </summary>
    internal interface IMulticadShapes : IDisposable, ISerializable
    {

        /// <summary>
        /// Проверяет пересечение шейпа с осью(первая версия).
        /// </summary>
        /// <param name="axis">Ось</param>
        /// <param name="crossPoints">Точки пересечения</param>
        [return: MarshalAs(UnmanagedType.U1)]
        bool intersectBy(LineEnt3d axis, out List<Point3d> crossPoints);

        /// <summary>
        /// Проверяет пересечение шейпа с осью(вторая версия).
        /// </summary>
        /// <param name="axis">Ось</param>
        /// <param name="crossPoints">Точки пересечения</param>
        /// <param name="tol">Точность сравнения</param>
        [return: MarshalAs(UnmanagedType.U1)]
        bool intersectBy(LineEnt3d axis, out List<Point3d> crossPoints, GeomTol tol);

        /// <summary>
        /// transformation shape.
        /// </summary>
        /// <param name="tfm">матрица трансформации</param>
        void transformBy(Matrix3d tfm);

        /// <summary>
        /// получить баунд блок шейпа.
        /// </summary>
        BoundBlock getBoundBlock();
    }
}
