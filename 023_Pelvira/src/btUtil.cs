/*
 * Provides angle conversion and floating-point comparisons that treat values within a tolerance
 * (0.0001 unless given) as equal. Each relational test derives from FEQ, FGT or FGE, and Max, Min
 * and Sign are built on them.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelvira;

public static partial class Util
{
	/// <summary>
	/// Degrees to radians: 180 gives π.
	/// </summary>
	public static double AtoR(double rAngle)
	{
		return rAngle * System.Math.PI / 180;
	}
	public static double RtoA(double rAngle)
	{
		return rAngle * 180 / System.Math.PI;
	}

	/// <summary>
	/// Near-equal values count as equal, so r1 wins: Max(1.00005, 1.0001) returns 1.00005.
	/// </summary>
	public static double Max(double r1, double r2)
	{
		if (FGE(r1, r2)) return r1; 
		else return r2;
	}

	public static double Min(double r1, double r2)
	{
		if (FLE(r1, r2)) return r1; 
		else return r2;
	}
	[return: MarshalAs(UnmanagedType.U1)] public static bool FEQ(double a, double b)
	{
		return FEQ(a, b, 0.0001);
	}

	/// <summary>
	/// The band is inclusive on both ends: FEQ(1, 1.0001, 0.0001) is true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)] public static bool FEQ(double a, double b, double tol)
	{
		return a - tol <= b && b <= a + tol  ? true: false;
	}

	[return: MarshalAs(UnmanagedType.U1)] public static bool FNE(double a, double b)
	{
		return !FEQ(a, b) ? true: false;
	}

	[return: MarshalAs(UnmanagedType.U1)] public static bool FNE(double a, double b, double tol)
	{
		return !FEQ(a, b, tol) ? true: false;
	}

	/// <summary>
	/// True only when a exceeds b by more than 0.0001.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)] public static bool FGT(double a, double b)
	{
		return a - 0.0001 > b ? true: false;
	}

	[return: MarshalAs(UnmanagedType.U1)] public static bool FGT(double a, double b, double tol)
	{
		return a - tol > b ? true: false;
	}

	[return: MarshalAs(UnmanagedType.U1)] public static bool FGE(double a, double b)
	{
		return a >= b - 0.0001 ? true: false;
	}

	[return: MarshalAs(UnmanagedType.U1)] public static bool FGE(double a, double b, double tol)
	{
		return a >= b - tol ? true: false;
	}

	/// <summary>
	/// Strictly less by more than the tolerance, as the negation of FGE.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)] public static bool FLT(double a, double b)
	{
		return !FGE(a, b) ? true: false;
	}

	[return: MarshalAs(UnmanagedType.U1)] public static bool FLT(double a, double b, double tol)
	{
		return !FGE(a, b, tol) ? true: false;
	}

	[return: MarshalAs(UnmanagedType.U1)] public static bool FLE(double a, double b)
	{
		return !FGT(a, b) ? true: false;
	}

	[return: MarshalAs(UnmanagedType.U1)] public static bool FLE(double a, double b, double tol)
	{
		return !FGT(a, b, tol) ? true: false;
	}

	public static double Sign(double a)
	{
		return Sign(a, 0.0001);
	}

	/// <summary>
	/// Values within tol of zero give 0: Sign(0.00005) is 0, Sign(-0.5) is -1.
	/// </summary>
	public static double Sign(double a, double tol)
	{
		if (FEQ(a, 0, tol))
		{
			return 0;
		}
		else
		{
			if (FGT(a, 0, tol)) return 1;
			else return -1;
		}
	}
}
