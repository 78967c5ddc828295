namespace Pelvira.Dimensions
{
	/// <summary>
	/// Тип линейного размера
	/// </summary>
	public enum McLinearDimensionType
	{
		/// <summary>
		/// The numbers 1 to 4 match DynamicLinearDimensionType, so a cast between the two keeps the
		/// meaning.
		/// </summary>
		Simple = 1,
		Horizontal = 2,
		Vertical = 3,
		Aligned = 4
	}
}
