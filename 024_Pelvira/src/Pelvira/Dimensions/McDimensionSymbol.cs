/*
 * Symbol printed before a dimension value, numbered from 0 for None to 12.
 */
namespace Pelvira.Dimensions
{
	/// <summary>
	/// Символ перед размерным значением
	/// </summary>
	public enum McDimensionSymbol
	{
		None = 0,
		Radius = 1,
		Diameter = 2,
		Square = 3,
		Metric = 4,
		LeftGradient = 5,
		RightGradient = 6,
		LeftConicity = 7,
		RightConicity = 8,
		SRadius = 9,
		SDiameter = 10,
		P = 11,
		M = 12
	}
}
