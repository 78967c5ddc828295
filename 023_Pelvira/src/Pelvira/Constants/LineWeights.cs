namespace Pelvira.Constants
{
	/// <summary>
	/// Specifies width of lines.
	/// </summary>
	public static class LineWeights
	{
		/// <summary>
		/// Value determines width by LineType.
		/// </summary>
		public static int ByLineType = -3;
		/// <summary>
		/// Value determines width by Layer.
		/// </summary>
		public static int ByLayer = -1;
		/// <summary>
		/// Value determines width by Block.
		/// </summary>
		public static int ByBlock = -2;
		/// <summary>
		/// Value determines width by Object.
		/// </summary>
		public static int ByObject = -4;
		/// <summary>
		/// Width by default.
		/// </summary>
		public static int Default = -5;
	}
}
