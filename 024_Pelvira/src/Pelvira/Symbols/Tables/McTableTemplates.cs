namespace Pelvira.Symbols.Tables
{
	// The frame of a table's pages (a drawing format around them), as the equipment lists (012's
	// and 026's) keep it across a reload of the table's template.
	public partial class McTable
	{
		private McFormat m_frame;

		/// <summary>Puts a frame (a drawing format) around the table's pages.</summary>
		public void SetFrame(McFormat frame)
		{
			m_frame = frame;
		}

		public sealed partial class TablePages
		{
			/// <summary>The frame of a page, or null when it has none (the table's frame surrounds every page).</summary>
			public McFormat GetFrame(int page)
			{
				return page >= 0 && page < Count ? m_table.m_frame : null;
			}
		}
	}
}
