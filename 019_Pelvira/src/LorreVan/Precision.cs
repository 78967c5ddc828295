/*
 * Treats two doubles as equal when they differ by at most the project's precision.
 */
using System;

namespace LorreVan
{
    internal static class Precision
    {
        public static bool IsEqual(Model model, double left, double right)
        {
            double precision = model.Project.Precision;
            return Math.Abs(left - right) <= precision;
        }
    }
}
