using System;
using System.Collections.Generic;

namespace Pelvira.Geometry
{
    public partial class Curve3d
    {
        /// <summary>
        /// The point at a parameter with the curve's derivatives there: numDeriv of them, the
        /// first (the tangent) from the kernel, the second by a central difference of the first.
        /// </summary>
        public Point3d EvalPoint(double param, int numDeriv, ref List<Vector3d> derivatives)
        {
            derivatives = new List<Vector3d>();
            if (numDeriv >= 1)
                derivatives.Add(Crv.Deriv(param));
            if (numDeriv >= 2)
            {
                double h = 1e-6 * Math.Max(1.0, Math.Abs(param));
                derivatives.Add((Crv.Deriv(param + h) - Crv.Deriv(param - h)) / (2 * h));
            }
            return Crv.Eval(param);
        }
    }
}
