namespace Pelvira.Symbols.Tables
{
	using Pelvira.DatabaseServices;

	// The frame of a table's pages (a drawing format around them), as 012's equipment list keeps
	// it across a reload of the table's template.
	public partial class McTable
	{
		private Frame m_frame;

		/// <summary>Puts a frame (a drawing format) around the table's pages.</summary>
		public void SetFrame(Frame frame)
		{
			m_frame = frame;
		}

		/// <summary>The frame of a page: the drawing format that surrounds it.</summary>
		public sealed class Frame
		{
			/// <summary>The format object of the drawing that frames the page.</summary>
			public McObjectId Format;
		}

		public sealed partial class TablePages
		{
			/// <summary>The frame of a page, or null when it has none (the table's frame surrounds every page).</summary>
			public Frame GetFrame(int page)
			{
				return page >= 0 && page < Count ? m_table.m_frame : null;
			}
		}
	}
}
