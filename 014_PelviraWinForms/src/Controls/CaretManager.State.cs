using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Renlelia.GUI.Controls;

namespace Pelvira.WinForms.Controls
{
	public partial class RichEdit
	{
		/// <summary>
		/// The state of the caret: its position in the text and in the current element, the
		/// selection, the current paragraph, and the blink thread.
		/// </summary>
		public sealed partial class CaretManager
		{
			private struct state
			{
				public int Position;
				public int SelectionStart;
				public int SelectionLength;
			}

			// Text position of the caret; the leading paragraph delimiter counts as position 0.
			private int m_position;
			// Offset of the caret inside the current element.
			private int m_posInElement;
			private int m_selectionStart;
			// Negative for a selection made backwards.
			private int m_selectionLength;
			private bool m_programSelection;
			private Thread m_blinkThread;
			// The caret line is on the screen now.
			private bool m_drawed;
			private float m_height;
			private PointF m_point;
			private Pelvira.Text.HorizontalAlignment m_horizontalAlignnment;
			private Stack<state> m_states;
			private int m_currentElementIndex;
			private ParagraphDelimiter m_currentParagraph;

			/// <summary>
			/// Raised when an effect of the text at the caret changes.
			/// </summary>
			public event EventHandler cz;

			/// <summary>
			/// Raised when the selection length changes.
			/// </summary>
			public event EventHandler da;

			public event EventHandler<EventArgs<Font>> FontChanged;

			public event EventHandler PositionChanging;

			public event EventHandler PositionChanged;

			public event EventHandler CurrentParagraphChanged;

			public RichEdit Parent { get; private set; }

			/// <summary>
			/// Blink period of the caret, milliseconds.
			/// </summary>
			public int BlinkTime { get; set; }

			public int Position
			{
				get { return m_position; }
				set
				{
					if (PositionChanging != null) PositionChanging(this, EventArgs.Empty);
					AcceptPosition(Math.Max(0, value));
					if (PositionChanged != null) PositionChanged(this, EventArgs.Empty);
				}
			}

			/// <summary>
			/// Position of the caret in the shown text, where paragraph breaks take no place.
			/// </summary>
			public int VisiblePosition
			{
				get
				{
					int result = 0;
					List<Element> elements = Parent.Document.Elements;
					for (int i = 0; i < m_currentElementIndex && i < elements.Count; i++)
					{
						if (elements[i] is ParagraphDelimiter) continue;
						PrintElement pe = elements[i] as PrintElement;
						if (pe != null) result += elements[i] is PrintText ? (elements[i] as PrintText).Text.Length : pe.ToString().Length;
					}
					return result + (CurrentElement is ParagraphDelimiter ? 0 : m_posInElement);
				}
			}

			public int PositionInElement
			{
				get { return m_posInElement; }
			}

			/// <summary>
			/// Bottom point of the caret line in document coordinates.
			/// </summary>
			public PointF Location
			{
				get { return m_point; }
			}

			public int CurrentElementIndex
			{
				get { return m_currentElementIndex; }
				set { m_currentElementIndex = value; }
			}

			public Element CurrentElement
			{
				get
				{
					List<Element> elements = Parent.Document == null ? null : Parent.Document.Elements;
					if (elements == null || m_currentElementIndex < 0 || m_currentElementIndex >= elements.Count) return null;
					return elements[m_currentElementIndex];
				}
			}

			public ParagraphDelimiter CurrentParagraph
			{
				get
				{
					if (m_currentParagraph == null || !Parent.Document.Elements.Contains(m_currentParagraph))
					{
						for (int i = Math.Min(m_currentElementIndex, Parent.Document.Elements.Count - 1); i >= 0; i--)
						{
							if (Parent.Document.Elements[i] is ParagraphDelimiter)
							{
								m_currentParagraph = Parent.Document.Elements[i] as ParagraphDelimiter;
								break;
							}
						}
					}
					return m_currentParagraph;
				}
				set
				{
					if (m_currentParagraph == value) return;
					m_currentParagraph = value;
					OnCurrentParagraphChanged(this, EventArgs.Empty);
				}
			}

			public void OnCurrentParagraphChanged(object sender, EventArgs e)
			{
				if (CurrentParagraphChanged != null) CurrentParagraphChanged(sender, e);
			}

			private void onFontChanged(Font font)
			{
				if (FontChanged != null) FontChanged(this, new EventArgs<Font>(font));
			}

			private static int GetCaretBlinkTime()
			{
				int time = SystemInformation.CaretBlinkTime;
				return time > 0 ? time : 500;
			}

			/// <summary>
			/// The paragraphs that the selection touches, the current one when nothing is selected.
			/// </summary>
			public List<ParagraphDelimiter> GetSelectedParagraphs()
			{
				List<ParagraphDelimiter> result = new List<ParagraphDelimiter>();
				int first, last;
				GetSelectionPositions(out first, out last);
				int pos = 0;
				ParagraphDelimiter current = null;
				foreach (Element element in Parent.Document.Elements)
				{
					if (element is ParagraphDelimiter) current = element as ParagraphDelimiter;
					PrintElement pe = element as PrintElement;
					int length = pe == null ? 0 : pe.Length;
					// The delimiter holds position pos; text of the paragraph follows it.
					if (current != null && pos + length > first && pos <= last && !result.Contains(current)) result.Add(current);
					pos += length;
					if (pos > last) break;
				}
				if (result.Count == 0 && CurrentParagraph != null) result.Add(CurrentParagraph);
				return result;
			}
		}
	}
}
