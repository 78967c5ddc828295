/*
 * Holds application-wide settings as mutable static fields: the relative path of the XML file that
 * lists material descriptions, and the colors used to paint match-dialog tree items by their match
 * state.
 */
namespace LorreVanDialogs
{
	using System.Drawing;

	/// <summary>
	/// Defines static properties of the application
	/// </summary>
	static class AppProperties
	{
		/// <summary>
		/// Relative path. The matcher view model loads this file each time it builds its left-tree
		/// nodes.
		/// </summary>
		public static string ObjectsPropertiesXmlFilePath = @"data\Properties.xml";

		/// <summary>
		/// Defines used colors
		/// </summary>
		public static class MyColors
		{
			public static Color UnmatchedItemBackColor = Color.FromArgb(0xFF, 0xE4, 0xE4);
			public static Color MatchedItemBackColor = Color.FromArgb(0xE4, 0xFF, 0xE4);
			public static Color PartiallyMatchedItemBackColor = Color.FromArgb(0xFF, 0xFF, 0xC0);
			public static Color HasAMatchPropositionItemBackColor = Color.FromArgb(0xE4, 0xE4, 0xFF);
			public static Color DontNeedMatchItemBackColor = Color.FromArgb(0xE0, 0xE0, 0xE0);
			public static Color DefaultStateColor = Color.White;
			public static Color SearchResultColor = Color.FromArgb(0xF6, 0xB9, 0x4D);
			public static Color TextColor = Color.Black;
			public static Color SelectedNodeColor = Color.FromArgb(0x00, 0x00, 0xFF);
			public static Color FocusedTreeNodeColor = Color.FromArgb(0xE4, 0xE4, 0xFF);
		}
	}
}
