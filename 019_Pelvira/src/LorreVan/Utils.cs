using System;
using System.Globalization;

namespace LorreVan
{
    public static class Utils
    {
        /// <summary>
        /// Возвращает строковое представление числа с плавающей точкой типа <see cref="Double"/>, представленное с помощью форматной строки "R" и культурой CultureInfo.InvariantCulture.
        /// </summary>
        public static string ToString(Double value)
        {
            // "R" round-trips the double and the invariant culture forces a dot separator. For
            // example, 0.1 gives "0.1" in any locale.
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Возвращает единичный вектор через угол оси OX.
        /// </summary>
        /// <param name="radianAngle">Угол в радианах.</param>
        public static Pelvira.Geometry.Vector3d RadianToVector(this Double radianAngle)
        {
            // Unit vector in the XY plane with Z = 0. For example, pi/2 gives roughly (0, 1, 0),
            // with a cosine of about 6e-17 rather than exactly zero.
            return new Pelvira.Geometry.Vector3d(Math.Cos(radianAngle), Math.Sin(radianAngle), 0);
        }
    }
}
