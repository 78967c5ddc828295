/*
 * Tolerance field letters of a fit; lowercase names run from 0 to 27 and uppercase from 28 to 55,
 * so each uppercase value is its lowercase value plus 28 (h is 10, H is 38), and none is -1.
 */
namespace Pelvira.Dimensions
{
	/// <summary>
	/// Поле допуска размера
	/// </summary>
	public enum McDimensionField
	{
		none = -1,
		a = 0,
		b = 1,
		c = 2,
		cd = 3,
		d = 4,
		e = 5,
		ef = 6,
		f = 7,
		fg = 8,
		g = 9,
		h = 10,
		js = 11,
		j = 12,
		k = 13,
		m = 14,
		n = 15,
		p = 16,
		r = 17,
		s = 18,
		t = 19,
		u = 20,
		v = 21,
		x = 22,
		y = 23,
		z = 24,
		za = 25,
		zb = 26,
		zc = 27,
		A = 28,
		B = 29,
		C = 30,
		CD = 31,
		D = 32,
		E = 33,
		EF = 34,
		F = 35,
		FG = 36,
		G = 37,
		H = 38,
		JS = 39,
		J = 40,
		K = 41,
		M = 42,
		N = 43,
		P = 44,
		R = 45,
		S = 46,
		T = 47,
		U = 48,
		V = 49,
		X = 50,
		Y = 51,
		Z = 52,
		ZA = 53,
		ZB = 54,
		ZC = 55
	}
}
