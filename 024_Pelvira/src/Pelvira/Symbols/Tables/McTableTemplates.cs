namespace Pelvira.Symbols.Tables
{
	using System.Collections.Generic;
	using System.Linq;
	using Pelvira.DatabaseServices;

	// A table's template from the data service, and its pages with their frames: what the room
	// schedules and the equipment list (012) ask of a table.
	public partial class McTable
	{
		private Frame m_frame;

		/// <summary>
		/// Takes the rows, columns, cells and merged ranges of the template table kept under an
		/// element of the data service (the element's object, a table); false when no element
		/// of that id holds a table.
		/// </summary>
		public bool LoadFromBase(long elementId)
		{
			Pelvira.Engine.DataElement element = Pelvira.Engine.DataService.FindElement(elementId);
			McTable template = element == null ? null : element.Object as McTable;
			if (template == null || template.Native == null)
				return false;
			Pelvira.Engine.NativeTable from = template.Native;
			Native.defaultCell = from.defaultCell.Copy(true);
			Native.rows = from.rows.Select(l => l.Copy()).ToList();
			Native.columns = from.columns.Select(l => l.Copy()).ToList();
			Native.cells = from.cells.Select(r => r.Select(c => c.Copy(true)).ToList()).ToList();
			Native.merged = new List<RectRange>(from.merged);
			return true;
		}

		/// <summary>The pages that the table is split into on the drawing.</summary>
		public PageCollection Pages
		{
			get { return new PageCollection(this); }
		}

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

		/// <summary>
		/// The pages of a table: the console host does not split tables, so a table is one page,
		/// framed when a frame was set.
		/// </summary>
		public sealed class PageCollection
		{
			private readonly McTable m_table;

			internal PageCollection(McTable table)
			{
				m_table = table;
			}

			public int Count
			{
				get { return 1; }
			}

			/// <summary>The frame of a page, or null when it has none.</summary>
			public Frame GetFrame(int index)
			{
				return index == 0 ? m_table.m_frame : null;
			}
		}
	}
}
