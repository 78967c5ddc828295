/*
 * Tolerant comparison of doubles, plus the radius of a circle around a 2D bound block, which
 * returns -1 when either side is near zero.
 */
using System;

using Pelvira;
using Pelvira.Geometry;

namespace Renlelia.McsObjectsMarking.Delegates {
    class McsMarkersAdditionalMethods {
        public const double ApproxRealValueEquals = 0.000001;

        public static bool IsEqualsTwoRealValues(double val1, double val2, double tol) {
            return Math.Abs(val1 - val2) < tol;
        }

        public static bool IsAprEqlsRlVls (double val1, double val2) {
            // The exact test first catches equal infinities, where the subtraction yields NaN and
            // the tolerance check alone would fail.
            return val1 == val2 || IsEqualsTwoRealValues(val1, val2, McsMarkersAdditionalMethods.ApproxRealValueEquals);
        }

        public static double radiusCirclBy2DBoundBlock(BoundBlock bBl) {
            // A side within 1e-6 of zero counts as flat, and -1 marks that case in place of a
            // radius.
            if (IsAprEqlsRlVls(bBl.SizeByX, 0) || IsAprEqlsRlVls(bBl.SizeByY, 0))
                return -1;
            // Returns half the diagonal of the box, e.g. a 3 by 4 box gives 2.5.
            return Math.Sqrt(Math.Pow(bBl.SizeByX, 2.0) + Math.Pow(bBl.SizeByY, 2.0)) / 2.0;
        }       

    }
}
