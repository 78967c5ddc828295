/*
 * Tracks the caret of a RichEdit inside its document's flat element list
 * (Parent.Document.Elements), reports the formatting and paragraph settings at the caret, and
 * edits the list at the caret. The caret is held three ways at once: an absolute character
 * position m_position, the element index CurrentElementIndex and the offset m_posInElement inside
 * that element. AcceptPosition turns an absolute position into the other two, and UpdateGeometry
 * derives the drawing point and height from them. The editing methods call Split to cut text at
 * the caret, insert elements before or after the current one, and finally assign Position.
 */
using System;
using Renlelia.GUI.Controls;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Renlelia.GUI;

using Pelvira.Text;
using Pelvira.Text; 

using Pelvira.Text.RTF;

namespace Pelvira.WinForms.Controls
{
    public partial class RichEdit : UserControl
    {
        #region CaretManager

		public sealed partial class CaretManager : IDisposable
		{
			#region Fields

			// Показывать ли каретку
			private bool m_drawCursor = true;

			#endregion

			#region Properties

			#region Font
			// Шрифт для рисования курсора. Размер шрифта определяет и размер курсора
			public Font Font
			{
				// Takes the font of the element under the caret only when the index is in range
				// and that element is PrintText; in every other case it returns a cached size-10
				// "CS Standard" font.
				get
				{
					if (CurrentElementIndex >= 0 && CurrentElementIndex < Parent.Document.Elements.Count && Parent.Document.Elements[CurrentElementIndex] is PrintText)
					{
						return (Parent.Document.Elements[CurrentElementIndex] as PrintText).TextProperties.Font;
					}
					return FontCacher.GetFont(new FontDescriptor("CS Standard") { Size = 10 });
				}
				set
				{
					// A null font is ignored, so the current font stays as it is.
					if (value == null)
					{
						return;
					}

					// Only a PrintText under the caret can take the font; in every other case the
					// setter does nothing and onFontChanged is not raised.
					if (CurrentElementIndex >= 0 && CurrentElementIndex < Parent.Document.Elements.Count && Parent.Document.Elements[CurrentElementIndex] is PrintText)
					{
						(Parent.Document.Elements[CurrentElementIndex] as PrintText).TextProperties.Font = value;
						onFontChanged(value);
					}
				}
			}
			#endregion Font

			#region SelectionLength
			public int SelectionLength
			{
				get
				{
					return m_selectionLength;
				}
				set
				{
					if (m_selectionLength != value)
					{
						m_selectionLength = value;
						// The caret is shown only while nothing is selected; any nonzero length,
						// negative ones included, hides it.
						DrawCursor = m_selectionLength != 0 ? false : true;

						// da is invoked, with this as sender, only when the length really changes,
						// because the check above skips repeated values.
						if (da != null)
						{
							da(this, new EventArgs());
						}
					}
				}
			}
			#endregion SelectionLength 

			#region SelectionStart

			/// <summary>
			/// Позиция начала выделения
			/// </summary>
			public int SelectionStart
			{
				get
				{
					return m_selectionStart;
				}
				set
				{
					// Unlike SelectionLength, the start is stored without any check, change test
					// or notification.
					m_selectionStart = value;
				}
			}
			#endregion SelectionLength 

			#region ProgramSelection
			public bool ProgramSelection
			{
				get
				{
					return m_programSelection;
				}
				set
				{
					m_programSelection = value;
				}
			}
			#endregion SelectionLength 

			#region HorizontalAlignment 
			// HorizontalAlignment текущего элемента
			public Pelvira.Text.HorizontalAlignment HorizontalAlignment
			{
				get
				{
					// Always reads through CurrentParagraph, so that must be set; the field only
					// mirrors the last value read or written.
					m_horizontalAlignnment = CurrentParagraph.Properties.HorizontalAlignment;
					return m_horizontalAlignnment;
				}
				set
				{
					CurrentParagraph.Properties.HorizontalAlignment = value;
					m_horizontalAlignnment = value;
				}
			}            
			#endregion HorizontalAlignment 
			#region DrawCursor

			public bool DrawCursor
			{
				get { return m_drawCursor; }
				set
				{
					m_drawCursor = value;
				}
			}
			#endregion DrawCursor 
			#region IsSuperscript

			/// <summary>
			/// Tests a single flag of FontEffects on the element under the caret; with no element,
			/// or one that is not a PrintElement, the answer is false. The five properties below
			/// follow the same pattern, each for its own flag.
			/// </summary>
			public bool IsSuperscript
			{
				get
				{
					if (CurrentElement != null && CurrentElement is PrintElement)
					{
						if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Superscript) == Effects.Superscript)
						{
							return true;
						}
						return false;
					}
					return false;
				}
			}
			#endregion IsSuperscript 
			#region IsSubscript

			public bool IsSubscript
			{
				get
				{
					if (CurrentElement != null && CurrentElement is PrintElement)
					{
						if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Subscript) == Effects.Subscript)
						{
							return true;
						}
						return false;
					}
					return false;
				}
			}
			#endregion IsSubscript 
			#region IsStrikeout

			public bool IsStrikeout
			{
				get
				{
					if (CurrentElement != null && CurrentElement is PrintElement)
					{
						if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Strikeout) == Effects.Strikeout)
						{
							return true;
						}
						return false;
					}
					return false;
				}
			}
			#endregion IsStrikeout 
			#region IsBold

			public bool IsBold
			{
				get
				{
					if (CurrentElement != null && CurrentElement is PrintElement)
					{
						if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Bold) == Effects.Bold)
						{
							return true;
						}
						return false;
					}
					return false;
				}
			}
			#endregion IsBold 
			#region IsItalic

			public bool IsItalic
			{
				get
				{
					if (CurrentElement != null && CurrentElement is PrintElement)
					{
						if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Italic) == Effects.Italic)
						{
							return true;
						}
						return false;
					}
					return false;
				}

			}
			#endregion IsItalic 
			#region IsUnderline

			public bool IsUnderline
			{
				get
				{
					if (CurrentElement != null && CurrentElement is PrintElement)
					{
						if (((CurrentElement as PrintElement).TextProperties.FontEffects & Effects.Underline) == Effects.Underline)
						{
							return true;
						}
						return false;
					}
					return false;
				}
			}
			#endregion IsUnderline 
			#region LineSpacing

			/// <summary>
			/// Межстрочный интервал
			/// </summary>
			public float LineSpacing
			{
				get
				{
					return CurrentParagraph.Properties.LineSpacing;
				}
				set
				{
					// With no selection only the caret's paragraph changes. With a selection every
					// selected paragraph changes, but only while the left mouse button is up, so
					// nothing is applied during a drag-selection.
					if (SelectionLength == 0)
					{
						if (value != CurrentParagraph.Properties.LineSpacing)
						{
							CurrentParagraph.Properties.LineSpacing = value;
						}
					}
					else if ((Control.MouseButtons & MouseButtons.Left) != MouseButtons.Left)
					{
						foreach (ParagraphDelimiter pd in GetSelectedParagraphs())
						{
							if (value != pd.Properties.LineSpacing)
							{
								pd.Properties.LineSpacing = value;
							}
						}
					}
				}
			}
			#endregion LineSpacing 
			#region LineIndent

			/// <summary>
			/// Абзацный отступ
			/// </summary>
			public float LineIndent
			{
				get
				{
					return CurrentParagraph.Properties.LineIndent;
				}

				set
				{
					if (SelectionLength == 0)
					{
						if (value != CurrentParagraph.Properties.LineIndent)
						{
							// The test a - b < a reduces to a positive current LineIndent. In that
							// case the first-line indent moves opposite to the change. Example:
							// LineIndent 10, FirstLineIndent 5, new value 15 gives FirstLineIndent
							// 5 - (15 - 10) = 0 and LineIndent 15.
							if (CurrentParagraph.Properties.FirstLineIndent - CurrentParagraph.Properties.LineIndent < CurrentParagraph.Properties.FirstLineIndent)
							{
								CurrentParagraph.Properties.FirstLineIndent -= value - CurrentParagraph.Properties.LineIndent;
							}
							CurrentParagraph.Properties.LineIndent = value;
						}
					}
					else
					{
						foreach (ParagraphDelimiter pd in GetSelectedParagraphs())
						{
							if (value != pd.Properties.LineIndent)
							{
								if (pd.Properties.FirstLineIndent - pd.Properties.LineIndent < pd.Properties.FirstLineIndent)
								{
									pd.Properties.FirstLineIndent -= value - pd.Properties.LineIndent;
								}
								pd.Properties.LineIndent = value;
							}
						}
					}
				}
			}
			#endregion LineIndent 
			#region FirstLineIndent

			/// <summary>
			/// Отступ первой строки
			/// </summary>
			public float FirstLineIndent
			{
				get
				{
					return CurrentParagraph.Properties.FirstLineIndent;
				}

				set
				{
					if (SelectionLength == 0)
					{
						if (value != CurrentParagraph.Properties.FirstLineIndent &&
							CurrentParagraph.Properties.FirstLineIndent != value)
						{
							// The stored value is relative to LineIndent. Example: LineIndent 20
							// and value 30 store 10, which the getter then returns as 10.
							CurrentParagraph.Properties.FirstLineIndent = value - CurrentParagraph.Properties.LineIndent;
						}
					}
					else
					{
						foreach (ParagraphDelimiter pd in GetSelectedParagraphs())
						{
							if (value != pd.Properties.FirstLineIndent && pd.Properties.FirstLineIndent != value)
							{
								pd.Properties.FirstLineIndent = value - pd.Properties.LineIndent;
							}
						}
					}
				}
			}
			#endregion FirstLineIndent 
			#region TabIndent

			/// <summary>
			/// Отступ номера списка
			/// </summary>
			public float? TabIndent
			{
				get
				{
					return CurrentParagraph.Properties.TabIndent;
				}

				set
				{
					if (SelectionLength == 0)
					{
						// A tab indent is kept only on numbered paragraphs; on a paragraph without
						// numbering it is forced to null, whatever value was given.
						if (value != CurrentParagraph.Properties.TabIndent && CurrentParagraph.IsNumerated())
						{
							CurrentParagraph.Properties.TabIndent = value;
						}

						if (!CurrentParagraph.IsNumerated())
						{
							CurrentParagraph.Properties.TabIndent = null;
						}
					}
					else
					{
						foreach (ParagraphDelimiter pd in GetSelectedParagraphs())
						{
							if (value != pd.Properties.TabIndent && pd.IsNumerated())
							{
								pd.Properties.TabIndent = value;
							}
							if (!pd.IsNumerated())
							{
								pd.Properties.TabIndent = null;
							}
						}
					}

				}
			}
			#endregion TabIndent 
			#endregion Properties

			#region Constructor
			public CaretManager(RichEdit parent)
			{
				Parent = parent;
				// The blink interval is read once, at construction.
				BlinkTime = GetCaretBlinkTime();

				// The caret blink loop runs on its own thread, which does not keep the program running.
				Thread th = new Thread(new ParameterizedThreadStart(cursorDrawCicle));
				th.IsBackground = true;
				th.Start();
			}

			#region methods
			/// <summary>
			/// Turns the signed selection into an ordered range, because a negative length means
			/// the selection grows to the left of SelectionStart. Example: start 10 and length 3
			/// give 10..13, length -4 gives 6..10, and length 0 gives 10..10.
			/// </summary>
			public void GetSelectionPositions(out int selStart, out int selEnd)
			{
				if (SelectionLength > 0)
				{
					selStart = SelectionStart;
					selEnd = selStart + SelectionLength;
				}
				else
				{
					selStart = SelectionStart + SelectionLength;
					selEnd = SelectionStart;
				}
			}
			#endregion
			#endregion Constructor
			#region methods

			/// Установка позиции каретки, соответствующей value
			internal void AcceptPosition(int value)
			{
				// An empty or missing element list leaves the caret untouched.
				List<Element> el = Parent.Document.Elements;
				if (el == null || el.Count < 1)
				{
					return;
				}

				int newPos = value;
				PrintElement pe = null;

				// First case: the target falls inside the current non-delimiter element, between
				// its start (m_position - m_posInElement) and its end, so only the offset moves.
				// Example: the element starts at 40 with length 5 and the caret is at 42; value 44
				// gives m_posInElement 4. newPos 0 makes m_position = value at the end.
				if (CurrentElement != null && !(CurrentElement is ParagraphDelimiter) && m_posInElement <= (CurrentElement as PrintElement).Length && value >= (m_position - m_posInElement) && (m_posInElement + value - m_position) <= (CurrentElement as PrintElement).Length)
				{
					// Мы не меняем положения элемента
					newPos = 0;
					pe = CurrentElement as PrintElement;
					m_posInElement = m_posInElement + value - m_position;
				}
				else if (newPos == 0)
				{
					m_posInElement = 0;
					// Ищем первый текстовый элемент
					int index = CurrentElementIndex;
					for (int i = 0; i < el.Count; ++i)
					{
						if (el[i] is PrintElement)
						{
							if (el[i] is PrintText)
							{
								index = i;
								break;
							}

							value += (el[i] as PrintElement).Length;
						}
					}

					CurrentElementIndex = index;
					int d = CurrentElementIndex;
					// Scans back to the paragraph delimiter that governs the caret; d stays -1 if
					// none comes before it.
					for (; d >= 0 && (!(el[d] is ParagraphDelimiter)); --d)
					{
					}

					if (d >= 0 && (el[d] as ParagraphDelimiter) != CurrentParagraph)
					{
						CurrentParagraph = el[d] as ParagraphDelimiter;
					}
					else if (-1 == d && CurrentElementIndex == 0)
					{
						// With no delimiter ahead of element 0, a new paragraph is put at the
						// front, and the caret index shifts by one so it stays on the same
						// element.
						CurrentParagraph = new ParagraphDelimiter(Parent.Document);
						Parent.Document.Elements.Insert(CurrentElementIndex, CurrentParagraph);
						++CurrentElementIndex;
					}
				}
				else
				{
					m_posInElement = 0;
					int i = 0;
					int index = CurrentElementIndex;
					// Third case: walks the print elements and subtracts their lengths. Example
					// with lengths 3 and 4: value 5 lands at offset 2 of the second element. Value
					// 3 uses up the first element, then stops at the non-empty second one, so the
					// caret sits at the end of the first element (offset 3).
					for (; i < el.Count && newPos >= 0; ++i)
					{
						if (el[i] is PrintElement)
						{
							if (newPos == 0 && (el[i] as PrintElement).Length != 0)
							{
								break;
							}

							pe = el[i] as PrintElement;
							index = i;
							if (pe.Length <= newPos)
							{
								newPos -= pe.Length;
								m_posInElement = pe.Length;
							}
							else
							{
								m_posInElement = newPos;
								newPos = 0;
								break;
							}
						}
					}

					CurrentElementIndex = index;
					int d = CurrentElementIndex;
					for (; d >= 0 && (!(el[d] is ParagraphDelimiter)); --d)
					{
					}

					if (d >= 0 && (el[d] as ParagraphDelimiter) != CurrentParagraph)
					{
						CurrentParagraph = el[d] as ParagraphDelimiter;
					}
					else if (-1 == d && CurrentElementIndex == 0)
					{
						CurrentParagraph = new ParagraphDelimiter(Parent.Document);
						Parent.Document.Elements.Insert(CurrentElementIndex, CurrentParagraph);
						++CurrentElementIndex;
					}
				}
				// Only the second case leaves pe null; the caret point is then the element's own
				// Location, and the height is not recomputed.
				if (pe != null)
				{
					UpdateGeometry();
				}
				else
				{
					m_point = (CurrentElement as PrintElement).Location;
				}

				// If value is larger than the total text, newPos keeps the surplus, so the stored
				// position is clamped to the end of the last print element.
				m_position = value - newPos;
			}

			/// Обновление высоты курсора и его координат
			internal void UpdateGeometry()
			{
				// A delimiter under the caret moves the caret to the next element, at offset 0. An
				// empty PrintText is appended first when the delimiter is last, so there is always
				// an element to land on. X comes from that element and Y from the delimiter's
				// line.
				PrintElement pe = CurrentElement as PrintElement;
				if (pe is ParagraphDelimiter)
				{
					if (CurrentElementIndex + 1 == Parent.Document.Elements.Count)
					{
						PrintText pt = PrintText.CreateEmptyPrintText(Parent.Document);
						Parent.Document.Elements.Add(pt);
					}
					++CurrentElementIndex;
					m_posInElement = 0;
					m_point = new PointF((CurrentElement as PrintElement).Location.X, pe.Location.Y);
				}
				else
				{
					m_point = pe.PointFromPosition(m_posInElement);
				}
				List<Element> l = Parent.Document.Elements;
				int count = l.Count;
				// Removes a trailing empty PrintText whose FontEffects match the text before it.
				// If the caret was on that element, it moves to the end of the previous text
				// first, so the index stays valid.
				if (count > 2 &&
					(l[count - 2] is PrintText) &&
					(l[count - 1] is PrintText))
				{
					PrintText pt = l[count - 1] as PrintText;
					Effects ef = pt.TextProperties.FontEffects;
					bool b = !((l[count - 2] as PrintText).TextProperties.FontEffects == ef);
					if (pt.Length == 0 && !b)
					{
						if (CurrentElementIndex == count - 1)
						{
							--CurrentElementIndex;
							m_posInElement = (l[count - 2] as PrintText).Length;
						}
						l.RemoveAt(count - 1);
					}
				}
				// The height is taken from pe, which in the delimiter case is still the delimiter;
				// a zero height falls back to the font height.
				m_height = pe.Size.Height;
				if (m_height == 0)
				{ m_height = pe.TextProperties.Font.Height; }
			}

			#region IDisposable Members
			public void Dispose()
			{
				// Clears the field in finally, so a failing Abort still leaves the manager marked
				// as stopped.
				if (m_blinkThread != null)
				{
					try
					{
						m_blinkThread.Abort();
					}
					finally
					{
						m_blinkThread = null;
					}
				}
			}
			#endregion
			#region Insert

			// Вставка символов в строку
			// 09.11.2009: если символ вставляется внутрь PrintText - пусть
			// PrintText и делает вставку. Только в этом случае у PrintText существует
			// определение атрибутов формата (TextProperties)
			public void Insert(string sStrToInsert)
			{
				// Null or empty input changes nothing and raises no TextChanged.
				if (string.IsNullOrEmpty(sStrToInsert))
				{
					return;
				}

				// A selection is removed first, so typing replaces the selected text.
				if (m_selectionLength != 0)
				{
					RemoveSelection(false);
				}

				// A tab or a non-breaking space becomes its own element after the current one (a tab
				// at the start of a non-empty one goes before it), so Split comes first to cut the
				// text at the caret.
				if (sStrToInsert == "\t")
				{
					Split();
					TabElement tabElement = new TabElement(Parent.Document);
					if (m_posInElement == 0 && CurrentElement is PrintElement && (CurrentElement as PrintElement).Length > 0)
						Parent.Document.Elements.Insert(CurrentElementIndex, tabElement);
					else
						Parent.Document.Elements.Insert(CurrentElementIndex + 1, tabElement);
				}
				else if (sStrToInsert == '\u00A0'.ToString())
				{
					// The non-breaking space takes the text properties of the element at the
					// caret, goes right after it, and is measured at once with Update.
					Split();
					NonBreakingSpaceElement spaceElement = new NonBreakingSpaceElement(Parent.Document);
					if (Parent.Document.Elements[CurrentElementIndex] is PrintElement)
					{
						TextProperties tp = (Parent.Document.Elements[CurrentElementIndex] as PrintElement).TextProperties;
						spaceElement.TextProperties.CopyFrom(tp);
					}
					Parent.Document.Elements.Insert(CurrentElementIndex + 1, spaceElement);
					spaceElement.Update();
				}
				else if (sStrToInsert == "\r" || sStrToInsert == "\r\n" || sStrToInsert == "\n\r" || sStrToInsert == "\n")
				{
					// Line break: after Split, the governing delimiter is found by scanning back.
					// It is cloned and linked between itself and its successor with MakeMiddle, so
					// the new paragraph inherits its settings. A plain new delimiter is used when
					// none exists.
					Split();
					ParagraphDelimiter pd = null;
					int ind = CurrentElementIndex;
					for (; ind >= 0 && !(Parent.Document.Elements[ind] is ParagraphDelimiter); --ind)
					{
					}

					if (ind >= 0 && (Parent.Document.Elements[ind] is ParagraphDelimiter))
					{
						ParagraphDelimiter d = Parent.Document.Elements[ind] as ParagraphDelimiter;
						pd = d.Clone() as ParagraphDelimiter;
						pd.MakeMiddle(d, d.NextParagraph);
					}
					else
					{
						pd = new ParagraphDelimiter(Parent.Document);
					}

					int len = 0;
					if (CurrentElement is PrintElement)
					{
						len = (CurrentElement as PrintElement).Length;
					}

					// At the start of a non-empty element the delimiter goes before it. If that
					// would put two delimiters side by side, an empty PrintText is inserted at the
					// same index and ends up between them: previous delimiter, empty text, new
					// delimiter, old element.
					if (m_posInElement == 0 && len > 0)
					{
						Parent.Document.Elements.Insert(CurrentElementIndex, pd);
						if (CurrentElementIndex - 1 >= 0 && Parent.Document.Elements[CurrentElementIndex - 1] is ParagraphDelimiter)
						{
							Parent.Document.Elements.Insert(CurrentElementIndex, new PrintText(Parent.Document));
						}
					}
					else if ((CurrentElementIndex + 1 <= Parent.Document.Elements.Count - 1 && Parent.Document.Elements[CurrentElementIndex + 1] is ParagraphDelimiter) || CurrentElementIndex + 1 == Parent.Document.Elements.Count)
					{
						Parent.Document.Elements.Insert(CurrentElementIndex + 1, new PrintText(Parent.Document));
						Parent.Document.Elements.Insert(CurrentElementIndex + 1, pd);
					}
					else
					{
						Parent.Document.Elements.Insert(CurrentElementIndex + 1, pd);
					}
					// The new paragraph and every paragraph after it, reached through
					// NextParagraph, are updated, because all of them now come after an inserted
					// paragraph.
					pd.Update();

					pd = pd.NextParagraph;
					while (pd != null)
					{
						pd.Update();
						pd = pd.NextParagraph;
					}
				}
				else
				{
					// Ordinary text needs a PrintText under the caret; if there is none, the caret
					// is placed again from its absolute position first.
					if (CurrentElementIndex >= Parent.Document.Elements.Count || !(Parent.Document.Elements[CurrentElementIndex] is PrintText))
					{
						AcceptPosition(m_position);
					}

					PrintText printTextElement = CurrentElementIndex < Parent.Document.Elements.Count ? Parent.Document.Elements[CurrentElementIndex] as PrintText : null; // Текущий текстовый элемент
					if (printTextElement == null || Parent.Document.Elements.Count <= CurrentElementIndex)
					{
						// No text element is available, so a new one is made. Its font comes from
						// element 0, which is cast to PrintElement. If the caret is on a
						// non-breaking space, that element's properties are copied instead. It
						// goes after the caret, clamped to the list end.
						printTextElement = new PrintText(Parent.Document)
						{
							Text = sStrToInsert,  // Строка просто добавляется
							Location = PointF.Empty       // Далее расчитывается захватом команды перерисовки
						};

						printTextElement.TextProperties.IsVisible = true;
						printTextElement.TextProperties.Offset = 0;
						printTextElement.TextProperties.Brush = RtfDocumentState.DefaultBrush;
						if (Parent.Document.Elements.Count > 0)
						{
							printTextElement.TextProperties.Font =
								FontCacher.GetFont(new FontDescriptor((Parent.Document.Elements[0] as PrintElement).TextProperties.Font));
						}

						if (CurrentElementIndex < Parent.Document.Elements.Count && Parent.Document.Elements[CurrentElementIndex] is NonBreakingSpaceElement)
						{
							printTextElement.TextProperties.CopyFrom((Parent.Document.Elements[CurrentElementIndex] as NonBreakingSpaceElement).TextProperties);
						}

						Parent.Document.Elements.Insert(Math.Min(CurrentElementIndex + 1, Parent.Document.Elements.Count), printTextElement);
					}
					else
					{
						string s = string.Empty;
						if (printTextElement != null)
						{
							s = printTextElement.Text;
						}
						else
						{
							s = sStrToInsert;
						}

						// The XOR is true when the first inserted character and the element's
						// first character differ in whitespace. Such text becomes its own
						// PrintText with the same properties, and Split first cuts a word that the
						// caret is in the middle of. Example: " " typed after "abc" splits, then
						// inserts " " as a new element.
						if (Char.IsWhiteSpace(sStrToInsert[0]) ^ (s.Length > 0 && Char.IsWhiteSpace(s[0])))
						{
							if (Char.IsWhiteSpace(sStrToInsert[0]) && m_posInElement > 0 && !Char.IsWhiteSpace(s[m_posInElement - 1]))
							{
								Split();
							}

							PrintText newPT = new PrintText(Parent.Document)
							{
								Text = sStrToInsert,
								Location = new PointF(printTextElement.Location.X + printTextElement.Size.Width, printTextElement.Location.Y)
							};
							newPT.TextProperties.CopyFrom(printTextElement.TextProperties);
							if (m_posInElement == 0)
							{
								Parent.Document.Elements.Insert(CurrentElementIndex, newPT);
							}
							else
							{
								Parent.Document.Elements.Insert(CurrentElementIndex + 1, newPT);
							}

						}
						else
						{
							// Same kind of character: spliced in at the offset. Example: "x" at
							// offset 2 of "abc" gives "abxc".
							printTextElement.Text = s.Substring(0, m_posInElement) + sStrToInsert + s.Substring(m_posInElement);
						}
					}
				}

				// Position always advances by one, whatever the length of sStrToInsert; a line
				// break in any of its forms counts as one position.
				Position = Position + 1;
				// The selection is cleared, the caret is marked for a redraw, and listeners learn
				// that the text changed.
				m_drawed = false;
				SelectionLength = 0;
				m_selectionStart = 0;
				Parent.OnTextChanged(EventArgs.Empty);
			}
			#endregion Insert
			#region InsertPrintElement

			/// Трактует элемент pe как подстроку, вставляет в Parent.Document.Elements
			public void InsertPrintElement(PrintElement pe)
			{
				// Null or zero-length elements are ignored.
				if (pe == null || pe.Length <= 0)
				{
					return;
				}

				Split();
				int pos = m_position;

				int len = 0;
				// A one-space PrintText always follows the inserted element.
				PrintText b = new PrintText(Parent.Document);
				b.Text = " ";
				if (CurrentElement is PrintElement)
				{
					len = (CurrentElement as PrintElement).Length;
				}

				// Same placement rule as for line breaks: before the current element when the
				// caret is at the start of non-empty text, otherwise after it.
				if (m_posInElement == 0 && len > 0)
				{
					Parent.Document.Elements.Insert(CurrentElementIndex, pe);
					Parent.Document.Elements.Insert(CurrentElementIndex + 1, b);
				}
				else
				{
					Parent.Document.Elements.Insert(CurrentElementIndex + 1, pe);
					Parent.Document.Elements.Insert(CurrentElementIndex + 2, b);
				}

				pe.Parent = Parent.Document;
				pe.Update();
				// The caret ends after pe; the trailing space is not counted.
				pos += pe.Length;
				Parent.OnTextChanged(EventArgs.Empty);
				Parent.Refresh();
				Position = pos;
			}
			#endregion InsertPrintElement
			#region InsertTextBlock

			public void InsertTextBlock(string str)
			{
				// Line breaks go through Insert so that paragraphs are split properly; other text
				// becomes a single TextBlock after the caret.
				if (m_selectionLength != 0)
				{
					RemoveSelection();
				}

				if (str == "\r" || str == "\r\n" || str == "\n\r" || str == "\n")
				{
					Insert(str);
				}
				else
				{
					if (CurrentElementIndex >= Parent.Document.Elements.Count || !(Parent.Document.Elements[CurrentElementIndex] is PrintText))
					{
						// Assigning Position places the caret again when it is not on a PrintText.
						Position = m_position;
					}

					Split();

					TextBlock tb = new TextBlock(Parent.Document);
					tb.Text = str;										// Строка просто добавляется

					tb.TextProperties.IsVisible = true;
					tb.TextProperties.Offset = 0;
					tb.TextProperties.Brush = RtfDocumentState.DefaultBrush;

					Parent.Document.Elements.Insert(CurrentElementIndex + 1, tb);
				}

				// The position is not changed here; the control is repainted and the caret is
				// redrawn in place.
				Parent.Refresh();
				eraseCaret();
				drawCaret();
				m_drawed = false;

			}
			#endregion InsertTextBlock
			#region Paste
			// Конвертация из текста в RTF документ и вставка в позицию каретки
			public void Paste(string text)
			{
				bool modify = true;
				// The text is tried as RTF first; if that parse gives null, it is wrapped as plain
				// text and parsed again. A document with no elements returns before anything is
				// modified.
				RTFDocument doc = new RTFDocument(Pelvira.Text.RTF.Node.Parse(text, true) ?? Pelvira.Text.RTF.Node.Parse(plainToRtf(text)));
				if (doc.Elements == null || doc.Elements.Count == 0)
				{
					return;
				}
				doc.FirstLineIndentDefault = this.Parent.Document.FirstLineIndentDefault;
				doc.LineIndentDefault = this.Parent.Document.LineIndentDefault;
				if (doc != null && doc.Elements!=null && doc.Elements.Count > 0)
				{
					// Устанавливаем отступы по умолчанию для ненумерованных абзацев
					ParagraphDelimiter newParagraph = doc.Elements[0] as ParagraphDelimiter;
					// The walk starts only if element 0 is a delimiter; each non-numbered
					// paragraph in the chain gets the target document's default indents.
					while (newParagraph != null)
					{
						if (!newParagraph.IsNumerated())
						{
							if (newParagraph.Properties.FirstLineIndent != doc.FirstLineIndentDefault)
								newParagraph.Properties.FirstLineIndent = doc.FirstLineIndentDefault;
							if (newParagraph.Properties.LineIndent != doc.LineIndentDefault)
								newParagraph.Properties.LineIndent = doc.LineIndentDefault;
						}
						newParagraph = newParagraph.NextParagraph;
					}
				}
				// Only a first delimiter without numeration clears modify; otherwise the first
				// delimiter's LineSpacing is later copied to the caret's paragraph.
				if (doc.Elements[0] is ParagraphDelimiter &&
					(doc.Elements[0] as ParagraphDelimiter).Properties.NumerationDescriptorID == 0)
				{
					modify = false;
				}
				// Pasted elements are measured with the target document's delegate.
				doc.MeasureDelegate = Parent.Document.MeasureDelegate;

				// Split comes before the selection is removed, so text is cut at the caret before
				// anything is deleted.
				Split();
				if (m_selectionLength != 0)
				{
					RemoveSelection();
				}

				int pos = m_position;
				ParagraphDelimiter middlePar = CurrentParagraph;
				// True when the caret is inside an element, at an offset greater than zero, and
				// its index is in range; it controls which empty text runs are skipped.
				bool b = m_posInElement > 0 &&
						 !(CurrentElementIndex > Parent.Document.Elements.Count - 1);
				// Walks back from the last element down to index 1, inserting each at the same
				// caret slot. Each insert pushes the previous ones right, so the source order is
				// kept. Element 0 is not inserted; it only supplies LineSpacing.
				for (int i = doc.Elements.Count - 1; i > 0; i--)
				{
					if (doc.Elements[i] is PrintElement)
					{
						// Skips an empty PrintText that follows a delimiter while the caret is
						// mid-element, and one at index 1 that sits between delimiters at 0 and 2.
						if ((doc.Elements[i] is PrintText) && (doc.Elements[i] as PrintText).Length == 0 &&
							((i - 1 >= 0 && doc.Elements[i - 1] is ParagraphDelimiter && b) ||
							(i == 1 && doc.Elements[0] is ParagraphDelimiter && doc.Elements.Count >= 3 && doc.Elements[2] is ParagraphDelimiter)))
						{ }
						else
						{
							if (doc.Elements[i] is PrintText &&
								(doc.Elements[i] as PrintText).TextProperties != null &&
								(doc.Elements[i] as PrintText).TextProperties.Font != null)
							{
								if ((doc.Elements[i] as PrintText).TextProperties.Font.Strikeout && !Parent.AllowStrikeline)
								{
									(doc.Elements[i] as PrintText).TextProperties.ChangeFontEffects(FontStyle.Strikeout); // Отменяем перечеркивание, если нельзя применять
								}
								if ((doc.Elements[i] as PrintText).TextProperties.Font.Underline && !Parent.AllowUnderline)
								{
									(doc.Elements[i] as PrintText).TextProperties.ChangeFontEffects(FontStyle.Underline);	// Отменяем подчеркивание, если нельзя применять
								}
							}
							 
							/*  Вставка встроенного статического объекта */ 
							if (doc.Elements[i] is McEmbededBlock)
							{
								// An embedded block is swapped for the object made from the
								// clipboard copy, if one could be made.
								McEmbededBlock mbNew = MakeNewEmbedFromClipboard(doc.Elements[i] as McEmbededBlock);
								if (mbNew != null)
									doc.Elements[i] = mbNew;
							} 

							// Only non-empty elements, or elements right after a delimiter, are
							// inserted.
							if ((doc.Elements[i] as PrintElement).Length > 0 || i > 0 && doc.Elements[i - 1] is ParagraphDelimiter)
							{
								int len = 0;
								if (CurrentElement != null && CurrentElement is PrintElement)
								{
									len = (CurrentElement as PrintElement).Length;
								}
								if (m_posInElement == 0 && len > 0)
								{
									Parent.Document.Elements.Insert(CurrentElementIndex, doc.Elements[i]);
								}
								else
								{
									Parent.Document.Elements.Insert(CurrentElementIndex + 1, doc.Elements[i]);
								}
								// A pasted delimiter is linked after the caret's paragraph. If it
								// is numbered, the caret's paragraph is numbered too, or else the
								// pasted one takes its descriptor and keeps its own level. Then
								// every later paragraph is updated.
								if (doc.Elements[i] is ParagraphDelimiter)
								{
									ParagraphDelimiter pd = doc.Elements[i] as ParagraphDelimiter;
									pd.MakeMiddle(CurrentParagraph, CurrentParagraph.NextParagraph); //25.01.2010: Необходимо сделать перепривязки атрибутов параграфа
									// 09.2.2010: Если параграф вставляется на место нумерованого - замещаем его нумерацию его нумерацией
									if (pd.Properties.NumerationDescriptorID != 0)// Если не нумерованная строка, не надо делать нумерацию
									{
										if (CurrentParagraph.Properties.NumerationDescriptorID == 0)
										{
											MakeCurrentParNumerated();
										}
										else
										{
											int oldNumerLevel = pd.Properties.NumerationLevel;
											pd.Properties.NumerationDescriptorID = CurrentParagraph.Properties.NumerationDescriptorID;
											pd.Properties.NumerationLevel = oldNumerLevel;
										}
									}
									while (pd != null)
									{
										pd.Update();
										pd = pd.NextParagraph;
									}
								}
								doc.Elements[i].Parent = Parent.Document;
								(doc.Elements[i] as PrintElement).Update();
								// pos collects the inserted lengths so that the caret ends after
								// the pasted text.
								pos += (doc.Elements[i] as PrintElement).Length;
							}
						}
					}
					else
					{
						// Elements that are not print elements are always placed right after the
						// caret.
						Parent.Document.Elements.Insert(CurrentElementIndex + 1, doc.Elements[i]);
						doc.Elements[i].Parent = Parent.Document;
					}
				}
				if (modify && middlePar != null)
				{
					middlePar.Properties.LineSpacing = (doc.Elements[0] as ParagraphDelimiter).Properties.LineSpacing;
				}
				Parent.OnTextChanged(EventArgs.Empty);
				Parent.Refresh();
				Position = pos;
			}

			/// <summary>
			/// Repairs deleted elements 
			/// </summary> 
			public void Undelete(List<Element> elemsToUndel)
			{
				// The document's measure delegate is saved here and put back at the end.
				MeasureDelegate oldMD = this.Parent.Document.MeasureDelegate;
				int pos = m_position;
				bool fromStartOfLine = false;
				// Whether inserts go before the current element is decided once, before the loop,
				// unlike Paste, which checks for each element.
				if (CurrentElement is PrintElement && m_posInElement == 0)
				{
					fromStartOfLine = true;
				}
				bool b = m_posInElement > 0 &&
						 !(CurrentElementIndex > Parent.Document.Elements.Count - 1);
				// Same backward walk as Paste, so restored elements keep their order and element 0
				// is left out.
				for (int i = elemsToUndel.Count - 1; i > 0; i--)
				{
					// The restored element's owner gets the live measure delegate before the
					// element is measured.
					elemsToUndel[i].Parent.MeasureDelegate = Parent.Document.MeasureDelegate;
					if (elemsToUndel[i] is PrintElement)
					{
						if ((elemsToUndel[i] is PrintText) && (elemsToUndel[i] as PrintText).Length == 0 &&
							((i - 1 >= 0 && elemsToUndel[i - 1] is ParagraphDelimiter && b) ||
							(i == 1 && elemsToUndel[0] is ParagraphDelimiter && elemsToUndel.Count >= 3 && elemsToUndel[2] is ParagraphDelimiter)))
						{ }
						else
						{
							if ((elemsToUndel[i] as PrintElement).Length > 0 || i > 0 && elemsToUndel[i - 1] is ParagraphDelimiter)
							{
								if (fromStartOfLine)
								{
									Parent.Document.Elements.Insert(CurrentElementIndex, elemsToUndel[i]);
								}
								else
								{
									Parent.Document.Elements.Insert(CurrentElementIndex + 1, elemsToUndel[i]);
								}
								if (elemsToUndel[i] is ParagraphDelimiter)
								{
									ParagraphDelimiter pd = elemsToUndel[i] as ParagraphDelimiter;
									pd.MakeMiddle(CurrentParagraph, CurrentParagraph.NextParagraph); //25.01.2010: Необходимо сделать перепривязки атрибутов параграфа
									// 09.2.2010: Если параграф вставляется на место нумерованого - замещаем его нумерацию его нумерацией
									// Если не нумерованная строка, не надо делать нумерацию
									if (pd.Properties.NumerationDescriptorID != 0 )
									{
										if(CurrentParagraph.Properties.NumerationDescriptorID == 0)
										{
											MakeCurrentParNumerated();
										}
										else// update atributes insted of setting new ones. Numeration should not be changed, 
										{	//because current autonumerator is useonly for auto-numeration
											// Level, tab and indents are saved before the
											// descriptor is assigned and written back after it, so
											// the numbering is adopted without losing the
											// element's own layout.
											int oldNumerLevel = pd.Properties.NumerationLevel;
											System.Nullable<float> oldTab = pd.Properties.TabIndent;
											float oldMargin = pd.Properties.LineIndent;
											float oldFirstMargin = pd.Properties.FirstLineIndent;
											pd.Properties.NumerationDescriptorID = CurrentParagraph.Properties.NumerationDescriptorID;
											pd.Properties.NumerationLevel = oldNumerLevel;
											pd.Properties.TabIndent = oldTab;
											pd.Properties.FirstLineIndent = oldFirstMargin;
											pd.Properties.LineIndent = oldMargin;
										}
									}
									while (pd != null)
									{
										pd.Update();
										pd = pd.NextParagraph;
									}
								}
								elemsToUndel[i].Parent = Parent.Document;
								(elemsToUndel[i] as PrintElement).Update();
								if (elemsToUndel[i] is McEmbededBlock)
								{
									(elemsToUndel[i] as McEmbededBlock).Update();
								}
								// The caret is moved past every restored element once all are
								// inserted.
								pos += (elemsToUndel[i] as PrintElement).Length;
							}
						}
					}
					else
					{
						Parent.Document.Elements.Insert(CurrentElementIndex + 1, elemsToUndel[i]);
						elemsToUndel[i].Parent = Parent.Document;
					}
				}
				Parent.Document.MeasureDelegate = oldMD;
				Parent.OnTextChanged(EventArgs.Empty);
				Parent.Refresh();
				Position = pos;
			}
			#endregion Paste 
			#endregion Methods
		}
	}
	#endregion CaretManager
}
