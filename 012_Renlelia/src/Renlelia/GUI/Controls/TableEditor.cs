/*
 * Draws an editable, spreadsheet-like view of one or more table parts into an off-screen
 * BufferedGraphics buffer (gbuf) and shows it on screen. OnPaint redraws only while the valid flag
 * is false. It draws each part with drawTablePart (cell fills, text and group markers, then
 * borders through drawHorizontalLines and drawVerticalLines), then the rulers, the edit-cell frame
 * and the titles and feature icons for each delimiter, and finally calls Render. Every coordinate
 * is in client pixels, taken from the scroll offsets of horizontalCordLine and verticalCordLine
 * and multiplied by the shared scale. Refresh clears valid and calls OnPaint directly, and
 * key-down messages reach TableEditor_KeyDown before normal dispatch.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Symbols;

using Renlelia.GUI.Dialogs;
using Renlelia.Entities;
using Renlelia.GUI.Forms;
using Renlelia.DataSources;
using Renlelia.DataSources.Features.Grid;
using Renlelia.DataSources.Grid;
using Renlelia.DataSources.Features;
using Renlelia.DataSources.Common;
using Renlelia.GUI.Controls.Commands;
using Renlelia.Reports;
using Multicad.Graph;




namespace Renlelia.GUI.Controls
{
	public partial class TableEditor : UserControl
	{

		#region Свойства и Поля

		TypeTipsForm ttform = new TypeTipsForm();

		RichEdit cellEditor = new RichEdit();
		ToolForm cellEditorTools = null;

		/// <summary>
		/// OnPaint rebuilds the buffer only while this is false, and sets it to true only after a
		/// full pass over the table parts. Refresh sets it back to false.
		/// </summary>
		bool valid = false;
		bool mouseDownInClient = false;

		bool suppressRefresh = false;
		Rectangle gripMoveInfo;

		History history = new History();
		MouseMode mouseMode = MouseMode.Normal;

		Point cellsMoveInfo;

		/// <summary>
		/// OnPaint walks this list to place the part titles. Each Delimiter entry moves on to the
		/// next element of tableParts, in the same order.
		/// </summary>
		rowCollection rows;
		/// <summary>
		/// Holds the bottom-right corner of the selection frame in client pixels.
		/// drawEditCellBorder recomputes it on every paint.
		/// </summary>
		Point editCellGripCord = new Point(0, 0);

		List<TablePart> tableParts;
		/// <summary>
		/// Every drawing call targets this buffer, and nothing appears on screen until gbuf.Render
		/// is called.
		/// </summary>
		BufferedGraphics gbuf;
		Graphics graphics;
		TablePart activeTablePart;

		Table table;
		/// <summary>
		/// Column widths, row heights, font sizes and ruler spacing are all multiplied by this
		/// factor.
		/// </summary>
		float scale = 1;
		bool meterLineShow = false;
		/// <summary>
		/// When true, cells show their raw BackValue instead of DisplayValue.
		/// </summary>
		bool showFormules = false;

		Point _editCellCord = new Point(0, 0);

		private System.ComponentModel.IContainer components = null;
		private VScrollBar vScrollBar1;
		private HScrollBar hScrollBar1;
		private HorizontalCordLine horizontalCordLine;
		private VerticalCordLine verticalCordLine;
		private ContextMenuStrip cellMenuStrip;
		private ToolStripMenuItem propertiesToolStripMenuItem;
		private Panel panel1;
		private Label label1;
		private Label label2;
		private Panel panel2;
		private TrackBar trackBar1;
		private ToolStripMenuItem sortToolStripMenuItem;
		private ToolStripMenuItem ascendingToolStripMenuItem;
		private ToolStripMenuItem descendingToolStripMenuItem;
		private ContextMenuStrip tablepartMenuStrip;
		private ToolStripMenuItem changeTitleToolStripMenuItem;
		private ToolStripMenuItem sortSetToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem cutToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem blockToolStripMenuItem;
		private ToolStripMenuItem mergeToolStripMenuItem;
		private ToolStripMenuItem rebuildToolStripMenuItem;
		#endregion

		#region Drawings

		/// <summary>
		/// Walks the rows top to bottom and the visible columns left to right, keeping the pixel
		/// position of the current cell in down and left. Hidden rows add no height and hidden
		/// columns add no width. Cells are only drawn where they overlap the client area, and the
		/// borders are drawn afterwards over all cells. When last is true, the final down and left
		/// values also set the scroll bar ranges.
		/// </summary>
		void drawTablePart(TablePart part, bool last)
		{
			pen.Width = 3f;
			pen.Color = Color.Black;
			// selectionHeight holds the height of the last cell drawn, so group markers can be
			// placed at the vertical middle of the previous row.
			double down = part.TopIndent - verticalCordLine.Offset, left = 0, selectionHeight = 0;
			// drawChildBound decides whether the square group box is drawn at the next grouped
			// row. It is cleared once a box is drawn, so each run of grouped rows gets only one
			// box.
			bool drawChildBound = true;
			rt.ForceMakeGeomerty = true;
			rt.CompatibleMode = false;
			Brush foreBrush = Brushes.Black;
			SolidBrush foreBorder = null;
			for ( int i = 0; i < part.TableElement.Rows.Count; i++ )
			{
				left = -horizontalCordLine.Offset;
				// A hidden row that directly follows a visible row of the same group means that
				// group is collapsed. The hidden row draws a plus-shaped box at the middle of the
				// row above it.
				if ( !part.TableElement.Rows[i].Visible )
				{
					if ( part.TableElement.groupKeyIndexes.Count != 0 && i > 0 )
					{
						if ( part.TableElement.Rows[i - 1].Visible && part.TableElement.Rows[i - 1].IsGroupedWith(part.TableElement.Rows[i]) )
						{
							drawChildBound = false;
							gbuf.Graphics.Clip = defaultRegion;
							gbuf.Graphics.DrawLine(pen, (float)left - 8, (float)down - (float)selectionHeight * 0.5f, (float)left, (float)down - (float)selectionHeight * 0.5f);

							gbuf.Graphics.FillRectangle(Brushes.White, (float)left - 12, (float)down - (float)selectionHeight * 0.5f - 5, 10, 10);
							gbuf.Graphics.DrawRectangle(Pens.Black, (float)left - 12, (float)down - (float)selectionHeight * 0.5f - 5, 10, 10);
							gbuf.Graphics.DrawLine(Pens.Black, (float)left - 10, (float)down - (float)selectionHeight * 0.5f, (float)left - 4, (float)down - (float)selectionHeight * 0.5f);
							gbuf.Graphics.DrawLine(Pens.Black, (float)left - 7, (float)down - (float)selectionHeight * 0.5f - 3, (float)left - 7, (float)down - (float)selectionHeight * 0.5f + 3);
						}
					}
				}
				else
				{
					for ( int j = 0; j < part.TableElement.Columns.Count; j++ )
					{
						if ( part.TableElement.Columns[j].Visible )
						{
							Table.Cell cell = part.TableElement.Rows[i][j];
							// A cell whose IsNeedProcess is false is not drawn, but it still moves
							// left on by its column width.
							if ( cell.IsNeedProcess )
							{
								double width = 0, height = 0;
								int k = j;
								width = part.TableElement.Columns[j].Width;
								// A merged cell spans every following column and row whose cell
								// shares its UnionGroupID. For example, columns 40 and 60 wide in
								// one group give a width of 100, which becomes 50 at scale 0.5.
								while ( k < part.TableElement.Columns.Count - 1 && part.TableElement.Columns[k + 1][i].UnionGroupID == cell.UnionGroupID )
								{
									++k;
									width += part.TableElement.Columns[k].Width;
								}
								width *= scale;
								k = i;
								height = part.TableElement.Rows[i].Height;
								while ( k < part.TableElement.Rows.Count - 1 && part.TableElement.Rows[k + 1][j].UnionGroupID == cell.UnionGroupID )
								{
									++k;
									height += part.TableElement.Rows[k].Height;
								}
								height *= scale;
								// These four checks skip any cell that lies completely outside the
								// client area.
								if ( down + height > 0 )
								{
									if ( down < ClientSize.Height )
									{
										if ( left + width > 0 )
										{
											if ( left < ClientSize.Width )
											{

												#region Подложка

												// Clipping to the cell keeps the fill and text of a
												// cell from spilling into its neighbours.
												gbuf.Graphics.Clip = new Region(new RectangleF((float)left, (float)down, (float)width, (float)height));
												// Only the active part gets fills, in this order of
												// priority: gray for read-only, the formula brush
												// when BackValue starts with '=', the cell's
												// FillColor, then white.
												if ( part == activeTablePart )
												{
													if ( cell.Content.IsReadOnly )
														gbuf.Graphics.FillRectangle(Brushes.LightGray, (float)left, (float)down, (float)width, (float)height);
													else
											if ( cell.Content.BackValue != null && cell.Content.BackValue.Length > 0 && cell.Content.BackValue[0] == '=' )
														gbuf.Graphics.FillRectangle(formuleBrush, (float)left, (float)down, (float)width, (float)height);
													else
											if ( cell.Format.FillColor != Color.Empty )
													{
														// One fill brush is reused from cell to cell while
														// the color matches. It is disposed and replaced
														// when the color changes, and disposed after the
														// loop.
														if ( foreBorder == null || foreBorder.Color != cell.Format.FillColor )
														{
															if ( foreBorder != null )
																foreBorder.Dispose();
															foreBorder = new SolidBrush(cell.Format.FillColor);
														}
														gbuf.Graphics.FillRectangle(foreBorder, (float)left, (float)down, (float)width, (float)height);
													}
													else
														gbuf.Graphics.FillRectangle(Brushes.White, (float)left, (float)down, (float)width, (float)height);
												}
												// The highlight overlay needs both the row and the
												// column to be highlighted or selected, and it skips
												// the edit cell of the active part. Row indexes add
												// part.RowsOffset because the vertical coordinate
												// line lists the rows of all parts together.
												if ( !(i == editCellCord.Y && j == editCellCord.X && part == activeTablePart) )
													if ( verticalCordLine.Items[i + part.RowsOffset].Highlighted || verticalCordLine.Items[i + part.RowsOffset].Selected )
														if ( horizontalCordLine.Items[j].Highlighted || horizontalCordLine.Items[j].Selected )
															gbuf.Graphics.FillRectangle(inactiveBrush, (float)left, (float)down, (float)width, (float)height);

												// A 5x5 orange square in the bottom-right corner
												// marks a cell with an attached object.
												if ( cell.AttachedObject != McObjectId.Null )
													gbuf.Graphics.FillRectangle(Brushes.DarkOrange, (float)(left + width) - 5, (float)(down + height) - 5, 5, 5);

												#endregion

												width -= 2;

												// The layout engine rt is set up again for every
												// cell, using the width of the merged cell as the
												// wrap width.
												rt.SourceText = showFormules ? cell.Content.BackValue : cell.DisplayValue;
												rt.FontSize = 14;
												rt.HorizontalAlign = cell.Format.HorizontalAlignment;
												rt.VerticalAlign = cell.Format.VerticalAlignment;
												rt.WordWrap = true;
												rt.FieldWidth = width;

												var segments = rt.MakeGeometry(new MeasureDelegate(measureDel));
												var bounds = rt.Bounds;

												if ( segments != null )
												{
													for ( k = 0; k < segments.Length; k++ )
													{

														if ( segments[k] is TextSegment )
														{
															TextSegment segment = segments[k] as TextSegment;
															// Segment coordinates are multiplied by scale*0.25.
															// For Center and Right alignment the origin moves to
															// the middle or the right edge of the cell, and
															// segment X is added to that point.
															double x = left + segment.Point.X * scale * 0.25;
															switch ( cell.Format.HorizontalAlignment )
															{
																case Pelvira.Text.HorizontalAlignment.Center:
																	x += width * 0.5;
																	break;
																case Pelvira.Text.HorizontalAlignment.Right:
																	x += width;
																	break;
															}

															// The segment's top (Point.Y plus Height) is
															// subtracted, so layout Y counts upward. Middle and
															// Bottom alignment move the baseline down by half or
															// all of the cell height.
															double y = down - (segment.Point.Y + segment.Size.Height) * scale * 0.25;
															switch ( cell.Format.VerticalAlignment )
															{
																case Pelvira.Text.VerticalAlignment.Top:
																	y += 0;
																	break;
																case Pelvira.Text.VerticalAlignment.Middle:
																	y += height * 0.5;
																	break;
																case Pelvira.Text.VerticalAlignment.Bottom:
																	y += height;
																	break;
															}

															// Brushes.Black is a shared system brush, so it is
															// never disposed. Any custom text brush is disposed
															// when the text color changes and again at the end
															// of the method.
															if ( !(foreBrush is SolidBrush) || (foreBrush as SolidBrush).Color != cell.Format.TextColor )
															{
																if ( foreBrush != Brushes.Black )
																	foreBrush.Dispose();
																foreBrush = new SolidBrush(cell.Format.TextColor);
															}

															// Font size is segment.FontSize*11/17*scale*0.25.
															// For example, a segment size of 68 at scale 1 gives
															// 11.
															gbuf.Graphics.DrawString(
																segment.Text,
																FontCacher.GetFont(
																	new FontDescriptor(this.Font) { Size = (float)segment.FontSize * 11f / 17f * scale * 0.25f }),
																foreBrush,
																(float)x,
																(float)y);
														}

													}
												}

												// In the first column of a row grouped with the row
												// above, a bracket joins the middle of that row to
												// the middle of this one. A minus box is drawn only
												// at the first row of the group.
												if ( part.TableElement.groupKeyIndexes.Count > 0 && i > 0 && j == 0 )
												{
													if ( part.TableElement.Rows[i].IsGroupedWith(part.TableElement.Rows[i - 1]) )
													{
														gbuf.Graphics.Clip = defaultRegion;
														gbuf.Graphics.DrawLine(pen, (float)left - 8, (float)down + (float)height * 0.5f, (float)left, (float)down + (float)height * 0.5f);
														gbuf.Graphics.DrawLine(pen, (float)left - 7, (float)down + (float)height * 0.5f, (float)left - 7, (float)down - (float)selectionHeight * 0.5f);
														gbuf.Graphics.DrawLine(pen, (float)left - 8, (float)down - (float)selectionHeight * 0.5f, (float)left, (float)down - (float)selectionHeight * 0.5f);
														if ( drawChildBound )
														{
															gbuf.Graphics.FillRectangle(Brushes.White, (float)left - 12, (float)down - (float)selectionHeight * 0.5f - 5, 10, 10);
															gbuf.Graphics.DrawRectangle(Pens.Black, (float)left - 12, (float)down - (float)selectionHeight * 0.5f - 5, 10, 10);
															gbuf.Graphics.DrawLine(Pens.Black, (float)left - 10, (float)down - (float)selectionHeight * 0.5f, (float)left - 4, (float)down - (float)selectionHeight * 0.5f);
														}
														drawChildBound = false;
													}
													else
														drawChildBound = true;
												}

												// After each drawn cell this is the cell's height,
												// so once a row is done it holds the height of its
												// last drawn cell.
												selectionHeight = height;

											}
										}
									}
								}
							}

							// left moves on by the unmerged width of each visible column, even for
							// skipped or merged cells, so the columns that follow stay aligned.
							left += part.TableElement.Columns[j].Width * scale;
						}
					}
					down += part.TableElement.Rows[i].Height * scale;
				}
			}
			if ( foreBrush != Brushes.Black )
				foreBrush.Dispose();
			if ( foreBorder != null )
				foreBorder.Dispose();
			#region Линии
			// The clip is reset so border lines can cross cell edges.
			gbuf.Graphics.Clip = defaultRegion;
			drawHorizontalLines(pen, part);
			drawVerticalLines(pen, part);
			#endregion

			if ( last )
			{
				// The overflow past the client size, plus the indents, is turned into scroll steps
				// of 10 pixels plus 10. For example, content reaching 1200 in a 1000-pixel client
				// with no indents gives 200/10+10 = 30. The width is taken from the last visible
				// row only.
				double newINCWidth = left + horizontalCordLine.Offset - this.ClientSize.Width + rightIndent + leftIndent;
				double newINCHeight = down + verticalCordLine.Offset - this.ClientSize.Height + downIndent + topIndent;
				newINCWidth = (double)newINCWidth / 10 + 10;
				newINCHeight = (double)newINCHeight / 10 + 10;
				if ( newINCWidth > 0 )
				{
					if ( (int)newINCWidth != hScrollBar1.Maximum )
						hScrollBar1.Maximum = (int)newINCWidth;
				}
				else
					hScrollBar1.Maximum = 0;
				if ( newINCHeight > 0 )
				{
					if ( (int)newINCHeight != vScrollBar1.Maximum )
						vScrollBar1.Maximum = (int)newINCHeight;
				}
				else
					vScrollBar1.Maximum = 0;
				validateScrollBars();
			}

		}

		/// <summary>
		/// Draws a rounded, tab-like strip 100 pixels wide with a plus sign in the middle. Here
		/// width is really the height of the part, from its top edge to down.
		/// </summary>
		private void drawAddColumnButton(TablePart part, double down, double left)
		{
			int width = (int)(down - part.TopIndent + verticalCordLine.Offset);
			using ( Pen borderPen = new Pen(Color.FromArgb(-2039569)) )
				using ( SolidBrush borderBrush = new SolidBrush(borderPen.Color) )
				{
					gbuf.Graphics.FillRectangle(borderBrush, (int)left + 2, part.TopIndent - verticalCordLine.Offset + 30, 100, width - 60 + 1);

					for ( int i = 0; i < 30; i++ )
					{
						// The rounded ends are made of 30 scan lines, each inset by
						// 30*(1-sqrt(i/30))^2 pixels. At i=0 that is 30 pixels, and at i=15 it is
						// about 2.6.
						double moveFactor = Math.Sqrt((double)i / 30);
						double move = 30 * (1 - moveFactor) * (1 - moveFactor);
						gbuf.Graphics.DrawLine(borderPen, (int)(left + 2 + move), part.TopIndent - verticalCordLine.Offset + i, (int)(left + 2 + 99 - move), part.TopIndent - verticalCordLine.Offset + i);
						gbuf.Graphics.DrawLine(borderPen, (int)(left + 2 + move), (int)down - i, (int)(left + 2 + 99 - move), (int)down - i);
					}

					// The plus sign is made of a 60x20 bar and a 20x60 bar, centred on the
					// vertical middle of the strip.
					gbuf.Graphics.FillRectangle(Brushes.Gray, (int)left + 2 + 20, (int)down - (width >> 1), 60, 20);
					gbuf.Graphics.FillRectangle(Brushes.Gray, (int)left + 2 + 40, (int)down - (width >> 1) - 20, 20, 60);
				}
		}

		/// <summary>
		/// Any exception during drawing is swallowed, and Render still runs, so the last buffer
		/// contents are shown. If tableParts is null, valid stays false and the next paint tries
		/// again.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				if ( !valid && gbuf.Graphics != null )
				{
					gbuf.Graphics.Clear(Color.FromArgb(240, 245, 255));

					if ( tableParts != null )
					{
						Brush foreBrush = new SolidBrush(ForeColor);
						for ( int i = 0; i < tableParts.Count; i++ )
							drawTablePart(tableParts[i], i + 1 == tableParts.Count);
						drawMeterLine();
						drawEditCellBorder();

						//Отрисовка разделителей
						float down = -verticalCordLine.Offset;
						int tablePartIndex = 0;
						// Row sizes add up to the bottom of each delimiter row, and the title is
						// drawn one font height above that bottom.
						for ( int i = 0; i < rows.Count; i++ )
						{
							down += rows[i].Size;

							if ( rows[i] is Delimiter )
							{
								// This assumes the Delimiter entries line up one-to-one, in order,
								// with tableParts.
								string tableTitle = (rows[i] as Delimiter).Title + (string.IsNullOrEmpty(tableParts[tablePartIndex].TableElement.Title) ? "" : ": " + tableParts[tablePartIndex].TableElement.Title);
								gbuf.Graphics.DrawString(tableTitle, Font, foreBrush, 50, down - Font.Height);
								float dx = gbuf.Graphics.MeasureString(tableTitle, Font).Width + 50 + 20;
								foreach ( DataSource dataSource in (rows[i] as Delimiter).Element.DataSources )
								{
									foreach ( DataSourceFeature feature in dataSource.Features )
									{
										// Only available features without DoNotShowButton get an
										// icon. Icons are 20x20 and 30 pixels apart, starting 20
										// pixels after the title, with an image from the common
										// list as a fallback.
										if ( feature.IsAvailible && (feature.Flags & FeatureFlags.DoNotShowButton) == 0 )
										{
											gbuf.Graphics.DrawImage(feature.Image ?? McContext.CommonImageList.Images[374], dx, down - 20 - scale, 20, 20);
											dx += 10 + 20;
										}
									}
								}
								tablePartIndex++;
							}
						}
						valid = true;
						foreBrush.Dispose();
					}
				}

			}
			catch { }
			gbuf.Render();
		}

		/// <summary>
		/// Repaints synchronously with the stored graphics instead of invalidating the control,
		/// then refreshes both coordinate lines. Errors are swallowed.
		/// </summary>
		public override void Refresh()
		{

			try
			{
				valid = false;
				OnPaint(new PaintEventArgs(graphics, ClientRectangle));
				verticalCordLine.Refresh();
				horizontalCordLine.Refresh();
			}
			catch { }
		}

		/// <summary>
		/// Measures text width in the control font and scales it by the requested height. For
		/// example, width 50 with Font.Height 13 and _h 26 gives 100. The obl argument is not used.
		/// </summary>
		double measureDel(string str, double _h, double obl)
		{
			return gbuf.Graphics.MeasureString(str, this.Font).Width * _h / Font.Height;
		}
		#endregion

		#region Линии

		/// <summary>
		/// Draws the bottom border of every visible row as horizontal runs, then the top edge of
		/// the part. A run keeps growing while the border weight and color match the previous
		/// column. Over a cell that is merged with the row below, strart is moved forward so no
		/// line is drawn there. A run is drawn only where the last cell's group ends at this row.
		/// </summary>
		private void drawHorizontalLines(Pen pen, TablePart part)
		{
			int rowCount = part.TableElement.Rows.Count;
			int colCount = part.TableElement.Columns.Count;
			double top = part.TopIndent - verticalCordLine.Offset,
				bottom = -horizontalCordLine.Offset,
				strart = bottom;
			for ( int i = 0; i < rowCount; i++ )
			{
				if ( !part.TableElement.Rows[i].Visible ) continue;
				top += part.TableElement.Rows[i].Height * scale;
				bottom = -horizontalCordLine.Offset;
				strart = bottom;
				int j = 0;
				while ( j < colCount )
				{
					while ( j < colCount && !part.TableElement.Columns[j].Visible ) j++;
					while ( j < colCount &&

						((i == part.TableElement.Rows.Count - 1 ||
						strart == bottom || part.TableElement.Rows[i][j].UnionGroupID != part.TableElement.Rows[i + 1][j].UnionGroupID) &&
						(j == 0 || strart == bottom || part.TableElement.Rows[i][j].Format.BottomBorderWeight == part.TableElement.Rows[i][j - 1].Format.BottomBorderWeight) &&
						(j == 0 || strart == bottom || part.TableElement.Rows[i][j].Format.BottomBorderColor == part.TableElement.Rows[i][j - 1].Format.BottomBorderColor)) )
					{
						if ( part.TableElement.Columns[j].Visible )
							bottom += part.TableElement.Columns[j].Width * scale;
						if ( i != part.TableElement.Rows.Count - 1 && part.TableElement.Rows[i][j].UnionGroupID ==
							part.TableElement.Rows[i + 1][j].UnionGroupID )
							strart = bottom;
						j++;
					}
					// The inner loop stops one column past the run, so j steps back to the run's
					// last cell before its border is read. It then moves forward again, so the
					// column that broke the run starts the next one.
					j--;

					if ( i == part.TableElement.Rows.Count - 1 ||
						part.TableElement.Rows[i][j].UnionGroupID != part.TableElement.Rows[i + 1][j].UnionGroupID )
					{
						// A NaN weight gives a 1-pixel light gray line. Otherwise the width is
						// weight*5+1 (for example 0.5 gives 3.5), and an empty color gives black.
						pen.Width = (float)(double.IsNaN(part.TableElement.Rows[i][j].Format.BottomBorderWeight) ? 1 : part.TableElement.Rows[i][j].Format.BottomBorderWeight * 5D + 1D);
						pen.Color = double.IsNaN(part.TableElement.Rows[i][j].Format.BottomBorderWeight) ? Color.LightGray : part.TableElement.Rows[i][j].Format.BottomBorderColor == Color.Empty ? Color.Black : part.TableElement.Rows[i][j].Format.BottomBorderColor;
						gbuf.Graphics.DrawLine(pen, (float)strart, (float)top, (float)bottom, (float)top);
					}
					strart = bottom;
					j++;
				}
			}

			// The top edge of the part uses row 0's TopBorder settings, grouped into runs of equal
			// weight and color.
			top = part.TopIndent - verticalCordLine.Offset;
			bottom = -horizontalCordLine.Offset;
			strart = bottom;
			int offset = 0;
			while ( offset < colCount )
			{
				while ( offset < colCount && !part.TableElement.Columns[offset].Visible ) offset++;
				while ( offset < colCount &&
					((offset == 0 ||
					strart == bottom ||
					part.TableElement.Rows[0][offset].Format.TopBorderWeight == part.TableElement.Rows[0][offset - 1].Format.TopBorderWeight) &&
					(offset == 0 ||
					strart == bottom ||
					part.TableElement.Rows[0][offset].Format.TopBorderColor == part.TableElement.Rows[0][offset - 1].Format.TopBorderColor)) )
				{
					if ( part.TableElement.Columns[offset].Visible )
						bottom += part.TableElement.Columns[offset].Width * scale;
					offset++;
				}
				offset--;

				pen.Width = (float)(double.IsNaN(part.TableElement.Rows[0][offset].Format.TopBorderWeight) ? 1 : part.TableElement.Rows[0][offset].Format.TopBorderWeight * 5D + 1D);
				pen.Color = double.IsNaN(part.TableElement.Rows[0][offset].Format.TopBorderWeight) ? Color.LightGray : part.TableElement.Rows[0][offset].Format.TopBorderColor == Color.Empty ? Color.Black : part.TableElement.Rows[0][offset].Format.TopBorderColor;
				gbuf.Graphics.DrawLine(pen, (float)strart, (float)top, (float)bottom, (float)top);
				strart = bottom;
				offset++;
			}
		}

		/// <summary>
		/// The same idea turned on its side. Columns[i][j] is the cell in column i and row j, and
		/// the right border of each visible column is drawn in runs down the rows. It breaks at
		/// rows where the cell is merged with the next column or the border style changes.
		/// </summary>
		private void drawVerticalLines(Pen pen, TablePart part)
		{
			int rowCount = part.TableElement.Rows.Count;
			int colCount = part.TableElement.Columns.Count;
			double left = -horizontalCordLine.Offset,
				right = 0, start;
			for ( int i = 0; i < colCount; i++ )
			{
				if ( !part.TableElement.Columns[i].Visible ) continue;
				left += part.TableElement.Columns[i].Width * scale;
				right = part.TopIndent - verticalCordLine.Offset;
				start = right;
				int j = 0;
				while ( j < rowCount )
				{
					while ( j < rowCount && !part.TableElement.Rows[j].Visible ) j++;
					while ( j < rowCount &&

						((i == part.TableElement.Columns.Count - 1 ||
						start == right || part.TableElement.Columns[i][j].UnionGroupID != part.TableElement.Columns[(i + 1)][j].UnionGroupID) &&
						(j == 0 || start == right || part.TableElement.Columns[i][j].Format.RightBorderWeight == part.TableElement.Columns[i][j - 1].Format.RightBorderWeight) &&
						(j == 0 || start == right || part.TableElement.Columns[i][j].Format.RightBorderColor == part.TableElement.Columns[i][j - 1].Format.RightBorderColor)) )
					{
						if ( part.TableElement.Rows[j].Visible )
							right += part.TableElement.Rows[j].Height * scale;
						if ( i != part.TableElement.Columns.Count - 1 && part.TableElement.Columns[i][j].UnionGroupID ==
							part.TableElement.Columns[(i + 1)][j].UnionGroupID )
							start = right;
						j++;
					}
					j--;
					if ( i == part.TableElement.Columns.Count - 1 ||
						part.TableElement.Columns[i][j].UnionGroupID != part.TableElement.Columns[i + 1][j].UnionGroupID )
					{
						pen.Width = (float)(double.IsNaN(part.TableElement.Columns[i][j].Format.RightBorderWeight) ? 1 : part.TableElement.Columns[i][j].Format.RightBorderWeight * 5D + 1D);
						pen.Color = double.IsNaN(part.TableElement.Columns[i][j].Format.RightBorderWeight) ? Color.LightGray : part.TableElement.Columns[i][j].Format.RightBorderColor == Color.Empty ? Color.Black : part.TableElement.Columns[i][j].Format.RightBorderColor;
						gbuf.Graphics.DrawLine(pen, (float)left, (float)start, (float)left, (float)right);
					}
					start = right;
					j++;
				}
				// Any part of the run still open after the last row is drawn with the pen from the
				// last run.
				if ( right != start )
					gbuf.Graphics.DrawLine(pen, (float)left, (float)start, (float)left, (float)right);
			}

			// The left edge of the part uses column 0's LeftBorder settings, grouping rows of
			// equal weight and color.
			left = -horizontalCordLine.Offset;
			int heightOffset = 0;
			right = part.TopIndent - verticalCordLine.Offset;
			start = right;
			while ( heightOffset < rowCount )
			{
				while ( heightOffset < rowCount &&

					((heightOffset == 0 ||
					part.TableElement.Columns[0][heightOffset].Format.LeftBorderWeight == part.TableElement.Columns[0][heightOffset - 1].Format.LeftBorderWeight) &&
					(heightOffset == 0 ||
					part.TableElement.Columns[0][heightOffset].Format.LeftBorderColor == part.TableElement.Columns[0][(heightOffset - 1)].Format.LeftBorderColor)) )
				{
					if ( part.TableElement.Rows[heightOffset].Visible )
						right += part.TableElement.Rows[heightOffset].Height * scale;
					heightOffset++;
				}
				if ( right != start )
				{
					heightOffset--;
					pen.Width = (float)(double.IsNaN(part.TableElement.Columns[0][heightOffset].Format.LeftBorderWeight) ? 1 : part.TableElement.Columns[0][heightOffset].Format.LeftBorderWeight * 5D + 1D);
					pen.Color = double.IsNaN(part.TableElement.Columns[0][heightOffset].Format.LeftBorderWeight) ? Color.LightGray : part.TableElement.Columns[0][heightOffset].Format.LeftBorderColor == Color.Empty ? Color.Black : part.TableElement.Columns[0][heightOffset].Format.LeftBorderColor;
					gbuf.Graphics.DrawLine(pen, (float)left, (float)start, (float)left, (float)right);
					start = right;
					right += part.TableElement.Rows[heightOffset].Height * scale;
					heightOffset += 2;
				}
			}
		}

		#endregion

		/// <summary>
		/// Draws a 3-pixel black frame around the selection, with a 6x6 black grip square outlined
		/// in white at its bottom-right corner. The grip's position is stored in editCellGripCord.
		/// </summary>
		private void drawEditCellBorder()
		{
			RectangleF rec = getSelectionRectangle();
			editCellGripCord = new Point((int)(rec.X + rec.Width),
							   (int)(rec.Y + rec.Height));
			Pen p = new Pen(Color.Black, 3);
			gbuf.Graphics.DrawRectangle(p, rec.X, rec.Y, rec.Width, rec.Height);
			gbuf.Graphics.FillRectangle(Brushes.Black, editCellGripCord.X - 3, editCellGripCord.Y - 3, 6, 6);

			p.Width = 1;
			p.Color = Color.White;
			gbuf.Graphics.DrawRectangle(p, editCellGripCord.X - 3,
							   editCellGripCord.Y - 3, 6, 6);
			p.Dispose();
		}

		/// <summary>
		/// Draws a top ruler 14 pixels above the content and a left ruler 24 pixels to its left,
		/// with ticks every 5 screen pixels. offset counts unscaled units, and shift (1/scale) is
		/// the tolerance for hitting a multiple.
		/// </summary>
		private void drawMeterLine()
		{
			if ( meterLineShow )
			{
				float left = -horizontalCordLine.Offset;
				float top = -verticalCordLine.Offset - 14;
				float offset = 0;
				float shift = 1 / scale;
				// When the ruler is scrolled past the left edge, drawing starts at pixel 0 and
				// offset starts at the hidden distance in unscaled units.
				if ( left < 0 )
				{
					offset = -left / scale;
					left = 0;
				}
				while ( left < this.Width )
				{
					// A tick is 3 long, 5 on multiples of 5 units and 8 on multiples of 25. At
					// scale 2 a step is 2.5 units, so the ticks alternate 5 and 3, with 8 every 25
					// units.
					float h = 3;
					if ( offset % 5 < shift || 5 - offset % 5 < shift )
						h += 2;
					if ( offset % 25 < shift || 25 - offset % 25 < shift )
						h += 3;
					gbuf.Graphics.DrawLine(Pens.Black, left, top, left, top + h);
					left += 5;
					offset += 5 / scale;
				}

				top = -verticalCordLine.Offset;
				left = -horizontalCordLine.Offset - 24;
				offset = 0;
				if ( top < 0 )
				{
					offset = -top / scale;
					top = 0;
				}
				while ( top < this.Height )
				{
					float w = 3;
					if ( offset % 5 < shift || 5 - offset % 5 < shift )
						w += 2;
					if ( offset % 25 < shift || 25 - offset % 25 < shift )
						w += 3;
					gbuf.Graphics.DrawLine(Pens.Black, left, top, left + w, top);
					top += 5;
					offset += 5 / scale;
				}
			}
		}

		const int WM_KEYDOWN = 0x0100;

		/// <summary>
		/// A WM_KEYDOWN message becomes a KeyEventArgs built only from the key code in WParam, so
		/// modifier bits are not included. If TableEditor_KeyDown marks it Handled, returning true
		/// consumes the key before normal dispatch.
		/// </summary>
		public override bool PreProcessMessage(ref Message msg)
		{
			switch ( msg.Msg )
			{
				case WM_KEYDOWN:
					KeyEventArgs e = new KeyEventArgs((Keys)(int)msg.WParam);
					TableEditor_KeyDown(this, e);
					if ( e.Handled )
						return true;
					break;
			}
			return base.PreProcessMessage(ref msg);
		}
	}
}
