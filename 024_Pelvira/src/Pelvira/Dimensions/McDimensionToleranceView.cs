namespace Pelvira.Dimensions
{
	/// <summary>
	/// Вид отображения допуска размера
	/// </summary>
	public enum McDimensionToleranceView
	{
		/// <summary>
		/// All is 0 and is therefore the default, while None is the last value, 5.
		/// </summary>
		All = 0,
		ValuesOnly = 1,
		FitInLine = 2,
		FitIn2Lines = 3,
		FieldOnly = 4,
		None = 5
	}
}
