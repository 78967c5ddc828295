/*
 * Lists the profile shapes of parametric objects, with Unknown as the zero default value.
 */
using System.Windows;
using Pelvira;
using Pelvira.Geometry;

namespace McKM
{
	public enum KmParametricObjectType
	{
		Unknown = 0,
		T_Beam,
		I_Beam,
		Channel,
		AngleEqual,
		AngleUnequal,
		RoundPipe,
		SquarePipe,
		RectangularPipe,
	}
}
