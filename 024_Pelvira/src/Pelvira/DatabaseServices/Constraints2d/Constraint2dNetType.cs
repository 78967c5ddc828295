/*
 * Picks the 2D constraint net as one of three values, with Auto as the zero default.
 */
namespace Pelvira.DatabaseServices.Constraints2d
{
	public enum Constraint2dNetType
	{
		Auto = 0,
		MCS = 2,
		ACAD = 1
	}
}
