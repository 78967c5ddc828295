namespace Pelvira.Symbols.Tables
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Pelvira.DataServices;
	using Pelvira.Engine;
	using Pelvira.Geometry;

	// What 008 asks of a table: a template table read from the data service, and the pages that a
	// long table is split into (by a number of rows or a height), each at an origin of its own.
	public partial class McTable
	{
		private TablePages m_pages;

		/// <summary>The pages of the table.</summary>
		public TablePages Pages
		{
			get { return m_pages ?? (m_pages = new TablePages(this)); }
		}

		/// <summary>
		/// Takes the rows, columns, cells and merged ranges of the template table that the data
		/// service's element with the id holds; false when it holds no table.
		/// </summary>
		public bool LoadFromBase(long id)
		{
			using (Connection connection = new Connection())
			{
				Element element = connection.GetElement(id);
				McTable template = element == null ? null : element.Native.Object as McTable;
				if (template == null)
					return false;
				NativeTable source = template.Native;
				Native.defaultCell = source.defaultCell.Copy(true);
				Native.rows = source.rows.ConvertAll(line => line.Copy());
				Native.columns = source.columns.ConvertAll(line => line.Copy());
				Native.cells = source.cells.ConvertAll(row => row.ConvertAll(cell => cell.Copy(true)));
				Native.merged = new List<RectRange>(source.merged);
				return true;
			}
		}

		/// <summary>
		/// The pages of a table: all rows on one page, or the rows split by their number or by the
		/// height of a page; the first page is at the table's origin, the next ones to its right
		/// unless placed.
		/// </summary>
		public sealed partial class TablePages
		{
			private readonly McTable m_table;
			private readonly Dictionary<int, Point3d> m_origins = new Dictionary<int, Point3d>();

			internal TablePages(McTable table)
			{
				m_table = table;
				Mode = PageModeEnum.Single;
				Length = -1;
			}

			public PageModeEnum Mode { get; set; }

			/// <summary>The height of a page (ByHeight).</summary>
			public double Height { get; set; }

			/// <summary>The number of rows of a page (ByRowCount).</summary>
			public int Length { get; set; }

			public int Count
			{
				get { return Split().Count; }
			}

			public Point3d GetOriginPage(int page)
			{
				Point3d origin;
				if (m_origins.TryGetValue(page, out origin))
					return origin;
				if (page == 0)
					return m_table.Origin;
				BoundBlock previous = GetPageBounds(page - 1);
				return new Point3d(previous.MaxPoint.X, GetOriginPage(page - 1).Y, 0);
			}

			public void SetOriginPage(int page, Point3d origin)
			{
				if (page == 0)
					m_table.Origin = origin;
				else
					m_origins[page] = origin;
			}

			/// <summary>The box of a page: the columns' width, its rows' height down from its origin.</summary>
			public BoundBlock GetPageBounds(int page)
			{
				List<int> rows = Split()[page];
				Point3d origin = GetOriginPage(page);
				double width = Enumerable.Range(0, m_table.Native.columns.Count).Sum(col => m_table.GetColumnWidth(col));
				double height = rows.Sum(row => m_table.GetRowHeight(row));
				return new BoundBlock(new Point3d(origin.X, origin.Y - height, 0), new Point3d(origin.X + width, origin.Y, 0));
			}

			/// <summary>The rows of each page.</summary>
			private List<List<int>> Split()
			{
				List<List<int>> pages = new List<List<int>> { new List<int>() };
				double height = 0;
				for (int row = 0; row < m_table.Native.rows.Count; row++)
				{
					List<int> page = pages[pages.Count - 1];
					double rowHeight = m_table.GetRowHeight(row);
					bool full = Mode == PageModeEnum.ByRowCount ? Length > 0 && page.Count >= Length
						: Mode == PageModeEnum.ByHeight && Height > 0 && page.Count > 0 && height + rowHeight > Height;
					if (full)
					{
						page = new List<int>();
						pages.Add(page);
						height = 0;
					}
					page.Add(row);
					height += rowHeight;
				}
				return pages;
			}
		}
	}
}
