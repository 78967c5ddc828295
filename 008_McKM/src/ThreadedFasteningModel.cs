/*
 * Turns a location array into drawing data. GetMatrices gives one translation per fastener, and
 * GetECS combines the origin transform, offset and a rotation about the array centre.
 */
using System;
using System.Collections.Generic;
using Pelvira.Geometry;
using System.Windows;

namespace McKM
{
    internal class ThreadedFasteningModel
    {
        private IConnectionLocationArray _locationArray;

        /// <summary>
        /// Смещение привязки.
        /// </summary>
        public Vector3d Offset { get; set; }
        /// <summary>
        /// Угол поворота.
        /// </summary>
        public double Rotation { get; set; }

        /// <summary>
        /// Матрица МСК
        /// </summary>
        public Matrix3d OriginTransform { get; set; }

        /// <summary>
        /// Массив расположения элементов крепежа
        /// </summary>
        public IConnectionLocationArray ThreadedFastenerArray 
        {
            get => _locationArray;
            set
            {
                // Null is rejected here, so every array assigned through this property can answer
                // GetMatrices and GetCenter.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _locationArray = value;
            }
        }

        public ThreadedFasteningModel(IConnectionLocationArray locationArray)
        {
            _locationArray = locationArray;
        }

        public IEnumerable<Matrix3d> GetMatrices()
        {
            return _locationArray.GetMatrices();
        }

        /// <summary>
        /// Метод вычисляет матрицу трансформации на основе смещения.
        /// </summary>
        /// <returns></returns>
        public Matrix3d GetECS()
        {
            return Transform(OriginTransform);
        }

        private Matrix3d Transform(Matrix3d origin)
        {
            // The origin transform multiplies the translation from the left, so the offset is
            // applied in the origin's local axes.
            var originMatrix = origin * Matrix3d.MakeTranslation(Offset.X, Offset.Y, Offset.Z);
            var center = _locationArray.GetCenter();
            // Rotation is about the Z axis through the array centre, so the grid turns in place.
            // Example: 3 by 2 with steps 40 and 40 gives a centre of (40,20).
            var rotationMatrix = Matrix3d.Rotation(Rotation, Vector3d.ZAxis, new Point3d(center.X, center.Y, 0));
            return originMatrix * rotationMatrix;
        }
    }
}
