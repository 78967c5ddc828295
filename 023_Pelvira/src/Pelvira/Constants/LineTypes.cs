namespace Pelvira.Constants
{
	/// <summary>
	/// The LineTypes specifies a line types.
	/// </summary>
	public static class LineTypes
	{
		/// <summary>
		/// Value determines a line types by layer.
		/// </summary>
		public static int ByLayer = -1;
		/// <summary>
		/// Value determines a line types by block.
		/// </summary>
		public static int ByBlock = -2;
		/// <summary>
		/// Value determines a line types by object.
		/// </summary>
		public static int ByObject = 0;
	}
}
