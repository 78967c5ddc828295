/*
 * Tolerance-aware comparisons for doubles, plus degree and radian conversion. Two values count as
 * equal when they lie within DefTol (1.0E-4), or within a tolerance the caller passes, of each
 * other. The strict and non-strict forms are negations of one another, so FLT, FLE and FNE stay
 * consistent with FGE, FGT and FEQ. Max, Min and Sign are built on these comparisons.
 */
using System;
using Pelvira;
using System.Runtime.InteropServices;
using Pelvira.Geometry;

namespace Pelvira.Bim
{
    public static class Util
    {
        ////////////////////////////////////////
        public static double DefTol { get { return 1.0E-4; } }
        ////////////////////////////////////////
        public static double _PI { get { return Math.PI; } }

        //////////////////////////////////////////////////
        // Convert angle from degrees to radians
        public static double AtoR(double rAngle)
        {
            // For example, 180 becomes π and 90 becomes π/2.
            return (_PI * rAngle / 180.0);
        }

        //////////////////////////////////////////////////
        // Convert angle from radians to degrees
        public static double RtoA(double rAngle)
        {
            return (rAngle * 180.0 / _PI);
        }
        //////////////////////////////////////////////////
        public static double Max(double r1, double r2)
        {
            // When the two values are within DefTol, FGE holds and r1 is returned, so near-equal
            // inputs keep the first argument.
            if (FGE(r1, r2))
                return r1;
            else
                return r2;
        }
        //////////////////////////////////////////////////
        public static double Min(double r1, double r2)
        {
            // As in Max, values within DefTol count as equal here and r1 wins.
            if (FLE(r1, r2))
                return r1;
            else
                return r2;
        }

        ///////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FEQ(double a, double b)
        {
            // The band is inclusive at both ends: FEQ(1.0, 1.00005) is true, while FEQ(1.0,
            // 1.0002) is false.
            return (a - DefTol <= b && b <= DefTol + a) ? true : false;
        }
        ///////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FEQ(double a, double b, double tol)
        {
            return (a - tol <= b && b <= a + tol) ? true : false;
        }

        ///////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FNE(double a, double b)
        {
            return !FEQ(a, b) ? true : false;
        }

        ///////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FNE(double a, double b, double tol)
        {
            return !FEQ(a, b, tol) ? true : false;
        }

        ///////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FGT(double a, double b)
        {
            // a must exceed b by more than DefTol: FGT(1.0002, 1.0) is true, while FGT(1.00005,
            // 1.0) is false.
            return a - DefTol > b ? true : false;
        }

        //////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FGT(double a, double b, double tol)
        {
            return a - tol > b ? true : false;
        }
        //////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FGE(double a, double b)
        {
            // Holds when a is above b or at most DefTol below it, so FGE(0.99995, 1.0) is true.
            return a >= b - DefTol ? true : false;
        }

        //////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FGE(double a, double b, double tol)
        {
            return a >= b - tol ? true : false;
        }

        //////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FLT(double a, double b)
        {
            // Equivalent to a < b - DefTol, that is, below b by more than the tolerance.
            return !FGE(a, b) ? true : false;
        }

        //////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FLT(double a, double b, double tol)
        {
            return !FGE(a, b, tol) ? true : false;
        }

        //////////////////////////////////////////////////
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FLE(double a, double b)
        {
            // Equivalent to a <= b + DefTol, so values slightly above b still count as
            // less-or-equal.
            return !FGT(a, b) ? true : false;
        }

        //////////////////////////////////////////////////   
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FLE(double a, double b, double tol)
        {
            return !FGT(a, b, tol) ? true : false;
        }

        //////////////////////////////////////////////////    
        public static double Sign(double a)
        {
            // Magnitudes up to DefTol count as zero: Sign(5e-5) is 0 and Sign(-3e-4) is -1.
            if (FEQ(a, 0))
                return 0;

            return FGT(a, 0) ? 1 : -1;
        }

        //////////////////////////////////////////////////
        public static double Sign(double a, double tol)
        {
            // Same rule with the caller's tolerance, returning 1.0 or -1.0 outside the band.
            if (FEQ(a, 0, tol))
                return 0;

            return FGT(a, 0, tol) ? 1.0 : -1.0;
        }
    }
}
