/*
 * Wraps the native header control of a ListViewFiltered so the list can turn a per-column filter
 * bar on and off, mark one column with a sort arrow, and read or write each column's alignment,
 * data type, caption, filter text and bounds. Each nested collection class holds the header and
 * turns an indexer access into an HDM_GETITEMW, HDM_SETITEMW or HDM_GETITEMRECT message, after
 * checking the index against the live column count. ChangeFiltered and ChangeSort push the
 * Filtered, SortColumn and SortOrder state into the header's window style and item formats. The
 * sort order field is read back from the arrow each time ChangeSort runs. Subclassed mouse
 * messages update the hover and pressed flags of column buttons, which are kept in a dictionary
 * keyed by column index, and repaint the header.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using CalvoNia.Windows;
using Renlelia.Native.Windows;

namespace CalvoNia.CustomControl
{
	/// <summary>
	/// Subclasses the header window found in the list view, so WndProc sees the header's own
	/// messages rather than the list view's.
	/// </summary>
	public class ListViewFilteredHeader : NativeWindow
	{
		#region Свойства
		/// <summary>
		/// Признак фильтрации заголовка
		/// </summary>
		public bool Filtered
		{
			get { return m_bHeaderFiltered; }
			set
			{
				// ChangeFiltered runs only on a real change, so assigning the current value leaves
				// the style and the filter text as they are.
				if (m_bHeaderFiltered != value)
				{
					m_bHeaderFiltered = value;
					ChangeFiltered();
				}
			}
		}

		/// <summary>
		/// Индекс сортируемой колонки
		/// </summary>
		public int SortColumn
		{
			get { return m_idxHeaderSortColumn; }
			set
			{
				// There is no equality check here, so assigning the column that is already sorted
				// flips its arrow, because ChangeSort inverts the arrow it finds on that column.
				m_idxHeaderSortColumn = value;
				ChangeSort(m_idxHeaderSortColumn);
			}
		}

		/// <summary>
		/// Порядок сортировки колонки
		/// </summary>
		public bool SortOrder
		{
			get { return m_bHeaderSortOrder; }
			set
			{
				if (m_bHeaderSortOrder != value)
				{
					m_bHeaderSortOrder = value;
					// ChangeSort derives the order from the arrow currently shown, so it runs a
					// second time when the first flip does not give the requested order.
					ChangeSort(m_idxHeaderSortColumn);
					// Example: the column shows SORTUP and true is requested. The first ChangeSort
					// sees SORTUP, sets the order to false and shows the down arrow. The second
					// call then sees no SORTUP and sets true.
					if (m_bHeaderSortOrder != value)
					{
						ChangeSort(m_idxHeaderSortColumn);
					}
				}
			}
		}

		/// <summary>
		/// Позиция курсора управляющего списком
		/// </summary>
		public System.Drawing.Point Position
		{
			get
			{
				// Cursor.Position is in screen coordinates. Converting it against the header
				// handle gives header-client coordinates, the same space in which the button
				// rectangles are tested.
				System.Drawing.Point ptCursor = Cursor.Position;
				POINT point;
				point.x = ptCursor.X;
				point.y = ptCursor.Y;
				ScreenToClient(Handle, ref point);
				return new System.Drawing.Point(point.x, point.y);
			}
		}
		#endregion Свойства

		#region Реализация
		/// <summary>
		/// Прямоугольник кнопки в заголовке
		/// </summary>
		internal class LVFColumnButton
		{
			/// <summary>
			/// Координаты кнопки
			/// </summary>
			internal System.Drawing.Rectangle rcButton = new Rectangle();
			/// <summary>
			/// Признак под курсором мыши
			/// </summary>
			internal bool bUnderMouse = false;
			/// <summary>
			/// Признак кнопка нажата
			/// </summary>
			internal bool bPressed = false;
			/// <summary>
			/// Блокировка нажатого состояния
			/// </summary>
			internal bool bLockUnPress = false;

			//////////////////////////////////////////////////////////////////////////////////////
			internal LVFColumnButton()
				: this(new Rectangle())
			{
			}
			//////////////////////////////////////////////////////////////////////////////////////
			internal LVFColumnButton(Rectangle rc)
			{
				rcButton = rc;
				bPressed = false;
				bUnderMouse = false;
				bLockUnPress = false;
			}
		}

		/// <summary>
		/// Коллекция кнопок с ключём в виде номера колонки
		/// </summary>
		internal Dictionary<int, LVFColumnButton> Buttons
		{
			// Entries are keyed by column index. WndProc visits only keys 0 to Count-1, so an
			// entry stored under any other key is never hit-tested.
			get { return m_buttons; }
		}

		/// <summary>
		/// Базовый класс доступа к информации о колонках заголовка
		/// </summary>
		public class ColumnInfoCollection
		{
			protected readonly ListViewFilteredHeader m_ctrlHeader = null;
			protected HDITEM m_hdi = new HDITEM();

			/// <summary>
			/// Конструктор
			/// </summary>
			/// <param name="header">Ссылка на ListViewFilteredHeader</param>
			public ColumnInfoCollection(ListViewFilteredHeader header)
			{
				m_ctrlHeader = header;
			}

			/// <summary>
			/// Количество колонок
			/// </summary>
			public int Count
			{
				get
				{
					// The return value of this message is taken as the number of columns. It is
					// queried on every call, so the count follows columns added or removed at run
					// time.
					return ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_FIRST, 0, 0);
				}
			}

			/// <summary>
			/// Проверка корректности индекса колонки
			/// </summary>
			/// <param name="index">Индекс колонки</param>
			/// <returns>true - индекс колонки корректный</returns>
			public bool IsValidIndex(int index)
			{
				// A header with no columns makes every index invalid, so every getter falls back
				// to its default and every setter does nothing.
				return index > -1 && index < this.Count;
			}
		}

		/// <summary>
		/// Класс управления выравниванием для отдельной колонки
		/// </summary>
		public class ColumnAlignmentCollection : ColumnInfoCollection
		{
			/// <summary>
			/// Конструктор
			/// </summary>
			/// <param name="header">Ссылка на ListViewFilteredHeader</param>
			public ColumnAlignmentCollection(ListViewFilteredHeader header)
				: base(header)
			{
			}

			/// <summary>
			/// Выравнивание заголовка колонки
			/// </summary>
			/// <param name="index">Индекс колонки</param>
			/// <returns>HorizontalAlignment</returns>
			public HorizontalAlignment this[int index]
			{
				get
				{
					if (IsValidIndex(index))
					{
						// Only the format field is requested, so the check below reads alignment
						// bits from fmt alone. Center is tested before right, and anything else is
						// reported as Left.
						m_hdi.mask = W32_HDI.HDI_FORMAT;
						ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_GETITEMW, index, ref m_hdi);
						if ((m_hdi.fmt & W32_HDF.HDF_CENTER) != 0)
						{
							return HorizontalAlignment.Center;
						}
						else if ((m_hdi.fmt & W32_HDF.HDF_RIGHT) != 0)
						{
							return HorizontalAlignment.Right;
						}
						return HorizontalAlignment.Left;
					}
					return HorizontalAlignment.Left;
				}
				set
				{
					if (IsValidIndex(index))
					{
						m_hdi.mask = W32_HDI.HDI_FORMAT;
						ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_GETITEMW, index, ref m_hdi);
						// The item is read first, so the other format bits, such as the sort
						// arrow, survive. fmt is masked with HDF_NOJUSTIFY before the new
						// justification is OR-ed in. Left adds no bit.
						m_hdi.fmt &= W32_HDF.HDF_NOJUSTIFY;
						switch (value)
						{
							case HorizontalAlignment.Center:
								m_hdi.fmt |= W32_HDF.HDF_CENTER;
								break;
							case HorizontalAlignment.Right:
								m_hdi.fmt |= W32_HDF.HDF_RIGHT;
								break;
							default:
								break;
						}
						ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_SETITEMW, index, ref m_hdi);
					}
				}
			}
		}

		/// <summary>
		/// Класс управления типом данных для отдельной колонки
		/// </summary>
		public class ColumnDataTypeCollection : ColumnInfoCollection
		{
			/// <summary>
			/// Конструктор
			/// </summary>
			/// <param name="header">Ссылка на ListViewFilteredHeader</param>
			public ColumnDataTypeCollection(ListViewFilteredHeader header)
				: base(header)
			{
			}

			/// <summary>
			/// Тип данных колонки
			/// </summary>
			/// <param name="index">Индекс колонки</param>
			/// <returns>LVFDataType</returns>
			public LVFDataType this[int index]
			{
				get
				{
					if (IsValidIndex(index))
					{
						// The header item's lParam holds the column's LVFDataType as an integer.
						// It is zeroed before the read, so an item that never had a type set is
						// read back as value 0. An invalid index returns String.
						m_hdi.mask = W32_HDI.HDI_LPARAM;
						m_hdi.lParam = IntPtr.Zero;
						ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_GETITEMW, index, ref m_hdi);
						return (LVFDataType)(int)m_hdi.lParam;
					}
					return LVFDataType.String;
				}
				set
				{
					if (IsValidIndex(index))
					{
						m_hdi.mask = W32_HDI.HDI_LPARAM;
						m_hdi.lParam = (IntPtr)(int)value;
						ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_SETITEMW, index, ref m_hdi);
					}
				}
			}
		}

		/// <summary>
		/// Класс управления именем отдельной колонки
		/// </summary>
		public class ColumnNamesCollection : ColumnInfoCollection
		{
			/// <summary>
			/// Конструктор
			/// </summary>
			/// <param name="header">Ссылка на ListViewFilteredHeader</param>
			public ColumnNamesCollection(ListViewFilteredHeader header)
				: base(header)
			{
			}

			/// <summary>
			/// Имя колонки
			/// </summary>
			/// <param name="index">Индекс колонки</param>
			/// <returns>Текст заголовка колонки</returns>
			public string this[int index]
			{
				get
				{
					if (IsValidIndex(index))
					{
						m_hdi.mask = W32_HDI.HDI_TEXT;
						// Passes a 64-character buffer, so the header copies at most that many
						// characters of the caption into it.
						m_hdi.pszText = new string(new char[64]);
						m_hdi.cchTextMax = m_hdi.pszText.Length;
						ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_GETITEMW, index, ref m_hdi);
						return m_hdi.pszText;
					}
					return String.Empty;
				}
				set
				{
					if (IsValidIndex(index))
					{
						m_hdi.mask = W32_HDI.HDI_TEXT;
						m_hdi.pszText = value;
						// The length sent is that of the new caption itself, so the setter has no
						// fixed 64-character limit. A null value throws here on .Length.
						m_hdi.cchTextMax = m_hdi.pszText.Length;
						ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_SETITEMW, index, ref m_hdi);
					}
				}
			}
		}

		/// <summary>
		/// Класс управления фильтром для отдельной колонки
		/// </summary>
		public class ColumnFilterCollection : ColumnInfoCollection
		{
			HDTEXTFILTER m_hdtextfilter = new HDTEXTFILTER();
			/// <summary>
			/// Конструктор
			/// </summary>
			/// <param name="header">Ссылка на ListViewFilteredHeader</param>
			public ColumnFilterCollection(ListViewFilteredHeader header)
				: base(header)
			{
			}

			/// <summary>
			/// Строка фильтра колонки
			/// </summary>
			/// <param name="index">Индекс колонки</param>
			/// <returns>Строка фильтра</returns>
			public string this[int index]
			{
				get
				{
					if (IsValidIndex(index))
					{
						// The filter is exchanged through an HDTEXTFILTER in CoTaskMem memory: the
						// managed struct is copied in, the header fills it, and the result is
						// copied back before the block is freed. Type 0 selects a text filter.
						m_hdtextfilter.pszText = new string(new char[64]);
						m_hdtextfilter.cchTextMax = m_hdtextfilter.pszText.Length;
						m_hdi.mask = W32_HDI.HDI_FILTER;
						m_hdi.type = 0;
						m_hdi.pvFilter = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(m_hdtextfilter));
						System.Runtime.InteropServices.Marshal.StructureToPtr(m_hdtextfilter, m_hdi.pvFilter, false);
						ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_GETITEMW, index, ref m_hdi);
						m_hdtextfilter = (HDTEXTFILTER)System.Runtime.InteropServices.Marshal.PtrToStructure(m_hdi.pvFilter, typeof(HDTEXTFILTER));
						System.Runtime.InteropServices.Marshal.FreeCoTaskMem(m_hdi.pvFilter);
						return m_hdtextfilter.pszText;
					}
					return String.Empty;
				}
				set
				{
					if (IsValidIndex(index))
					{
						m_hdtextfilter.pszText = value;
						// The filter text is sent with a fixed capacity of 64 characters, matching
						// the buffer size the getter uses.
						m_hdtextfilter.cchTextMax = 64;
						m_hdi.mask = W32_HDI.HDI_FILTER;
						m_hdi.type = 0;
						m_hdi.pvFilter = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(m_hdtextfilter));
						System.Runtime.InteropServices.Marshal.StructureToPtr(m_hdtextfilter, m_hdi.pvFilter, false);
						ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_SETITEMW, index, ref m_hdi);
						System.Runtime.InteropServices.Marshal.FreeCoTaskMem(m_hdi.pvFilter);
					}
				}
			}
		}

		/// <summary>
		/// Класс получения координат отдельной колонки
		/// </summary>
		public class ColumnRectInfoCollection : ColumnInfoCollection
		{
			RECT m_rect = new RECT();
			/// <summary>
			/// Конструктор
			/// </summary>
			public ColumnRectInfoCollection(ListViewFilteredHeader header)
				: base(header)
			{
			}

			/// <summary>
			/// Координаты колонки
			/// </summary>
			/// <param name="index">Индекс колонки</param>
			/// <returns>Координаты</returns>
			public Rectangle this[int index]
			{
				get
				{
					if (IsValidIndex(index))
					{
						ListViewFilteredHeader.SendMessage(m_ctrlHeader.Handle, W32_HDM.HDM_GETITEMRECT, index, ref m_rect);
						return new Rectangle(m_rect.left, m_rect.top, m_rect.right - m_rect.left, m_rect.bottom - m_rect.top);
					}
					return new Rectangle(0, 0, 0, 0);
				}
			}
		}

		public readonly ColumnAlignmentCollection Alignment = null;
		public readonly ColumnDataTypeCollection DataType = null;
		public readonly ColumnFilterCollection FilterCollection = null;
		public readonly ColumnNamesCollection ColumnNames = null;
		public readonly ColumnRectInfoCollection RectInfo = null;

		/////////////////////////////////////////////////////////////////////////////////////////////////
		public ListViewFilteredHeader(ListViewFiltered listview, bool bFiltered, int idxColumn, bool bOrder)
		{
			m_ctrlListView = listview;

			// The order and column go straight into the fields rather than through the properties,
			// so no ChangeSort runs and no arrow is drawn during construction.
			m_bHeaderSortOrder = bOrder;
			m_idxHeaderSortColumn = idxColumn;

			// The list view's child window with control ID 0 is taken as its header. AssignHandle
			// triggers OnHandleChange, which already applies the default unfiltered state before
			// Filtered is assigned below.
			AssignHandle(GetDlgItem(m_ctrlListView.Handle, 0));
			DataType = new ColumnDataTypeCollection(this);
			FilterCollection = new ColumnFilterCollection(this);
			ColumnNames = new ColumnNamesCollection(this);
			RectInfo = new ColumnRectInfoCollection(this);
			Alignment = new ColumnAlignmentCollection(this);
			// Set after the handle is assigned, because ChangeFiltered needs a live header.
			// Passing false changes nothing further, since the field already defaults to false.
			Filtered = bFiltered;
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////
		protected override void OnHandleChange()
		{
			base.OnHandleChange();
			// OnHandleChange also runs when the handle is released and becomes zero. The style is
			// reapplied only while a real header window exists.
			if (Handle != IntPtr.Zero)
			{
				ChangeFiltered();
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////
		protected override void WndProc(ref Message msg)
		{
			// The header processes the message first. The button flags are updated afterwards, and
			// only when the filter bar is on and at least one button exists.
			base.WndProc(ref msg);

			switch (msg.Msg)
			{
				case WM_MOUSEMOVE:
					{
						if (m_bHeaderFiltered && m_buttons.Count > 0)
						{
							System.Drawing.Point ptCursor = this.Position;
							bool bInvalidate = false;
							for (int i = 0; i < m_buttons.Count; ++i)
							{
								LVFColumnButton colButton = null;
								if (m_buttons.TryGetValue(i, out colButton))
								{
									bool bUnderMouse = colButton.rcButton.Contains(ptCursor);
									if (bUnderMouse != colButton.bUnderMouse)
									{
										colButton.bUnderMouse = bUnderMouse;
										bInvalidate = true;
										// A null rectangle invalidates the whole header without
										// erasing the background. UpdateWindow runs once after the
										// loop, so any number of changed buttons causes a single
										// immediate repaint.
										ListViewFilteredHeader.InvalidateRect(Handle, IntPtr.Zero, 0);
									}
								}
							}
							if (bInvalidate)
							{
								ListViewFilteredHeader.UpdateWindow(Handle);
							}
						}
						break;
					}
				case WM_MOUSELEAVE:
					{
						if (m_bHeaderFiltered && m_buttons.Count > 0)
						{
							bool bInvalidate = false;
							for (int i = 0; i < m_buttons.Count; ++i)
							{
								LVFColumnButton colButton = null;
								if (m_buttons.TryGetValue(i, out colButton))
								{
									// Leaving the header clears hover on every button. It also
									// clears pressed unless bLockUnPress holds the button down.
									if (colButton.bUnderMouse || colButton.bPressed)
									{
										colButton.bUnderMouse = false;
										if (!colButton.bLockUnPress)
										{
											colButton.bPressed = false;
										}
										bInvalidate = true;
										ListViewFilteredHeader.InvalidateRect(Handle, IntPtr.Zero, 0);
									}
								}
							}
							if (bInvalidate)
							{
								ListViewFilteredHeader.UpdateWindow(Handle);
							}
						}
						break;
					}
				case WM_LBUTTONUP:
				case WM_LBUTTONDOWN:
					{
						if (m_bHeaderFiltered && m_buttons.Count > 0)
						{
							System.Drawing.Point ptCursor = this.Position;
							bool bInvalidate = false;
							for (int i = 0; i < m_buttons.Count; ++i)
							{
								LVFColumnButton colButton = null;
								if (m_buttons.TryGetValue(i, out colButton))
								{
									// Press and release use the same hit test. A pointer inside
									// the rectangle marks the button pressed. A pointer outside
									// clears it unless locked, so a release over the button leaves
									// it pressed.
									bool bPressed = colButton.rcButton.Contains(ptCursor);
									if (bPressed != colButton.bPressed)
									{
										if (bPressed)
										{
											colButton.bPressed = bPressed;
										}
										else
										{
											if (!colButton.bLockUnPress)
											{
												colButton.bPressed = bPressed;
											}
										}
										bInvalidate = true;
										ListViewFilteredHeader.InvalidateRect(Handle, IntPtr.Zero, 0);
									}
								}
							}
							if (bInvalidate)
							{
								ListViewFilteredHeader.UpdateWindow(Handle);
							}
						}
						break;
					}
			}
		}

		private void ChangeFiltered()
		{
			int dwStyle = GetWindowLong(Handle, W32_GWL.GWL_STYLE);
			// The style bit is toggled only when it disagrees with m_bHeaderFiltered. XOR can
			// therefore only clear it here, because that branch runs only while the bit is set.
			if (((dwStyle & (int)W32_HDS.HDS_FILTERBAR) != 0) != m_bHeaderFiltered)
			{
				if (m_bHeaderFiltered)
				{
					dwStyle |= (int)W32_HDS.HDS_FILTERBAR;
				}
				else
				{
					dwStyle ^= (int)W32_HDS.HDS_FILTERBAR;
				}
				SetWindowLong(Handle, W32_GWL.GWL_STYLE, dwStyle);
				m_hditem.mask = W32_HDI.HDI_WIDTH;
				ListViewFilteredHeader.SendMessage(Handle, W32_HDM.HDM_GETITEMW, 0, ref m_hditem);
				// Column 0's width changes by one pixel, +1 when the bar is turned on and -1 when
				// it is turned off, so an on/off pair leaves the width unchanged. Example: 120
				// becomes 121 and later returns to 120.
				m_hditem.cxy += m_bHeaderFiltered ? 1 : -1;
				ListViewFilteredHeader.SendMessage(Handle, W32_HDM.HDM_SETITEMW, 0, ref m_hditem);
			}
			// These two steps run on every call, even without a style change. The filter-change
			// timeout is set to 500 milliseconds, and wParam -1 clears the filter text of all
			// columns.
			ListViewFilteredHeader.SendMessage(Handle, W32_HDM.HDM_SETFILTERCHANGETIMEOUT, 0, 500);
			ListViewFilteredHeader.SendMessage(Handle, W32_HDM.HDM_CLEARFILTER, -1, 0);
		}

		/// <summary>
		/// Изменить сортируемую колонку
		/// </summary>
		/// <param name="idxColumn">Индекс колонки</param>
		private void ChangeSort(int idxColumn)
		{
			// Columns are visited from last to first. Example: with 3 columns idx takes 2, 1 and
			// 0, and with none the loop is skipped. Columns without a sort bit are skipped without
			// a set message.
			m_idxHeaderSortColumn = idxColumn;
			m_hditem.mask = W32_HDI.HDI_FORMAT;
			int idx = ListViewFilteredHeader.SendMessage(Handle, W32_HDM.HDM_FIRST, 0, 0);
			while (idx-- > 0)
			{
				ListViewFilteredHeader.SendMessage(Handle, W32_HDM.HDM_GETITEMW, idx, ref m_hditem);
				if (idx == m_idxHeaderSortColumn)
				{
					// Колонка сортировки
					m_bHeaderSortOrder = ((m_hditem.fmt & W32_HDF.HDF_SORTUP) == 0);
					m_hditem.fmt &= W32_HDF.HDF_NOSORT;
					m_hditem.fmt |= m_bHeaderSortOrder ? W32_HDF.HDF_SORTUP : W32_HDF.HDF_SORTDOWN;
				}
				else if ((m_hditem.fmt & W32_HDF.HDF_SORTED) != 0)
				{
					// Показать что колонка была не сортируемой
					m_hditem.fmt &= W32_HDF.HDF_NOSORT;
				}
				else
				{
					continue;
				}
				ListViewFilteredHeader.SendMessage(Handle, W32_HDM.HDM_SETITEMW, idx, ref m_hditem);
			}
			// Redraws the list view so its contents reflect the new sort column and direction.
			m_ctrlListView.Invalidate(m_ctrlListView.Bounds);
		}

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern IntPtr GetDlgItem(IntPtr hDlg, int nControlID);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern int GetWindowLong(IntPtr hWnd, W32_GWL flag);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern int SetWindowLong(IntPtr hWnd, W32_GWL flag, int dwNewLong);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern int SendMessage(IntPtr hWnd, W32_HDM msg, int wParam, int lParam);

		/// <summary>
		/// Unicode marshaling matches the W variants of the item messages, so strings in HDITEM are
		/// exchanged as UTF-16.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		internal static extern int SendMessage(IntPtr hWnd, W32_HDM msg, int wParam, ref HDITEM hditem);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern int SendMessage(IntPtr hWnd, W32_HDM msg, int wParam, ref RECT rect);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern int ScreenToClient(IntPtr hWnd, ref POINT pt);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern int InvalidateRect(IntPtr hWnd, IntPtr rect, int Erase);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern int UpdateWindow(IntPtr hWnd);

		/// <summary>
		/// Standard Win32 mouse message identifiers that WndProc reacts to.
		/// </summary>
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_MOUSELEAVE = 0x02A3;

		private readonly ListViewFiltered m_ctrlListView = null;
		private bool m_bHeaderFiltered = false;
		/// <summary>
		/// -1 means no column is marked as sorted until a sort column is set.
		/// </summary>
		private int m_idxHeaderSortColumn = -1;
		private bool m_bHeaderSortOrder = true; // изначально должно быть true
		/// <summary>
		/// Scratch item shared by ChangeFiltered and ChangeSort. ChangeSort sets its mask once
		/// before the loop, and each get message refills fmt before it is changed.
		/// </summary>
		private HDITEM m_hditem = new HDITEM();
		private Dictionary<int, LVFColumnButton> m_buttons = new Dictionary<int, LVFColumnButton>();
		#endregion Реализация
	}
}
