namespace Pelvira.Dimensions
{
	/// <summary>
	/// Тип скобок размерного текста
	/// </summary>
	public enum McDimensionBracket
	{
		/// <summary>
		/// None is 0, so a default value means no brackets.
		/// </summary>
		None = 0,
		Square = 1,
		Round = 2,
		Angular = 3
	}
}
