/*
 * Reads an RTF tree into the editor's element list and writes elements back as RTF. Reading walks
 * the tree recursively in process. Each tag is looked up by name in the processors table, plain
 * text becomes PrintText runs with the current RtfDocumentState formatting, and each nested group
 * works on a copy of that state. The copy shares the element list, the tables and the document
 * settings with the root. Writing walks the elements by caret position with one RtfWriteState,
 * which collects fonts, colours and lists as the body is written, so Header must be built after
 * the body and is then put in front of it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using Renlelia.GUI;
using Renlelia.GUI.Controls;
using Pelvira.Text;
using Pelvira.Text.RTF;

namespace Pelvira.WinForms.Controls
{
	public partial class RichEdit
	{
		/// <summary>
		/// The document of the RichEdit: a list of elements, each paragraph starting with its
		/// ParagraphDelimiter. It is read from the RTF tree by the tag processors and written back
		/// as RTF.
		/// </summary>
		public sealed partial class RTFDocument
		{
			/// <summary>
			/// A processor that returns false ends the reading of the group it was found in:
			/// process returns at once and the group's remaining fragments are skipped.
			/// </summary>
			private delegate bool tagProcessor(Node node, Tag tag, RtfDocumentState state, RTFDocument parent);

			/// <summary>
			/// Keyed by control word name without the backslash. A tag with no entry is ignored,
			/// though it still counts as a tag for the space rule in process.
			/// </summary>
			private static readonly Dictionary<string, tagProcessor> processors;

			private static int _currentNumDescrID;

			/// <summary>
			/// Keyed by descriptor ID. A paragraph refers to one through
			/// ParagraphProperties.NumerationDescriptorID, where 0 means no list. RtfWriteState
			/// numbers its list table from these keys.
			/// </summary>
			internal readonly Dictionary<int, NumerationDescriptor> dictNumerationDescriptors = new Dictionary<int, NumerationDescriptor>();

			private MeasureDelegate measureDelegate;

			/// <summary>
			/// Both indent defaults are copied into each ParagraphDelimiter built with this
			/// document as parent. The first paragraph made by the constructor gets the value they
			/// have at that moment, 0.
			/// </summary>
			public float LineIndentDefault = 0f;

			public float FirstLineIndentDefault = 0f;

			/// <summary>
			/// Caret positions are counted along this list by PrintElement.Length. The constructors
			/// start it with a ParagraphDelimiter, which GetRtf, ToString and SetRefObjectsToPoints
			/// treat as the first paragraph.
			/// </summary>
			public List<Element> Elements { get; private set; }

			public Dictionary<int, NumerationDescriptor> NumerationDescriptors
			{
				get { return dictNumerationDescriptors; }
			}

			public WordWrapMode WordWrap { get; set; }

			/// <summary>
			/// Written into the header as \paperw in twips (points times 20), so the default 612
			/// gives \paperw12240.
			/// </summary>
			public float WordWrapWidth { get; set; }

			/// <summary>
			/// Written as \mcfts with its number, but only when it is not Default.
			/// </summary>
			public FractionTextSize FractionSize { get; set; }

			/// <summary>
			/// Measures the elements' text; setting it measures every element again.
			/// </summary>
			public MeasureDelegate MeasureDelegate
			{
				get { return measureDelegate; }
				set
				{
					measureDelegate = value;
					// Each PrintElement is measured again with the new delegate; when none is set,
					// Measure keeps the element's current size.
					foreach (Element element in Elements)
					{
						PrintElement pe = element as PrintElement;
						if (pe != null) pe.Update();
					}
				}
			}

			/// <summary>
			/// An empty document: one paragraph with an empty text.
			/// </summary>
			public RTFDocument()
			{
				Elements = new List<Element>();
				WordWrap = WordWrapMode.ByWindow;
				WordWrapWidth = 612f;
				// The delimiter goes in first so that CreateEmptyPrintText finds it at index 0 and
				// copies its font into the empty run.
				Elements.Add(new ParagraphDelimiter(this));
				Elements.Add(PrintText.CreateEmptyPrintText(this));
			}

			/// <summary>
			/// The document read from an RTF tree; a null tree gives an empty document.
			/// </summary>
			public RTFDocument(Node rtf) : this()
			{
				if (rtf == null) return;
				// The state shares this document's Elements list, so everything process reads is
				// appended straight to the document, after the constructor's delimiter and empty
				// run.
				RtfDocumentState state = new RtfDocumentState { Document = this, Elements = Elements };
				state.LastParagraphDelemitter = Elements[0] as ParagraphDelimiter;
				try
				{
					process(rtf, state);
				}
				catch (Exception e)
				{
					// A failure while reading is only written to the console. The elements read up
					// to that point stay, and the settings below are still taken from the state.
					Console.WriteLine(e);
				}
				// These properties are stored on the root state, so values set inside nested
				// groups arrive here.
				WordWrap = state.WordWrapMode;
				WordWrapWidth = state.PaperWidth;
				FractionSize = state.FractionSize;
				// Numbers are rebuilt only now, once the whole paragraph chain exists, because
				// formatNumber counts every earlier paragraph of the same list.
				foreach (Element element in Elements)
				{
					ParagraphDelimiter pd = element as ParagraphDelimiter;
					if (pd != null) pd.Update();
				}
			}

			/// <summary>
			/// Walks a group: tags go to their processors, text becomes PrintText with the current
			/// formatting, and each nested group gets its own formatting state.
			/// </summary>
			private void process(Node node, RtfDocumentState state)
			{
				// True right after a tag, so that a lone space following a control word is dropped
				// rather than read as text.
				bool afterTag = false;
				int last = node.Fragments.Count - 1;
				for (int f = 0; f <= last; f++)
				{
					Fragment fragment = node.Fragments[f];
					Tag tag = fragment as Tag;
					Plain plain = fragment as Plain;
					Node group = fragment as Node;
					if (tag != null)
					{
						// The root's closing \par ends the last paragraph; it opens no new one.
						if (state.IsRoot && f == last && tag.Name == "par") continue;
						tagProcessor processor;
						// Only a processor that exists and returns false stops the group.
						if (processors.TryGetValue(tag.Name, out processor) && !processor(node, tag, state, this))
							return;
						afterTag = true;
					}
					else if (plain != null)
					{
						string text = plain.Text ?? string.Empty;
						// The space that ends a control word is no text.
						if (afterTag && text == " ")
							text = string.Empty;
						// Line breaks in RTF source are not text; paragraphs come only from \par.
						// A fragment left empty after this adds no run.
						text = text.Replace("\r", "").Replace("\n", "");
						if (text.Length > 0) addText(text, state);
						afterTag = false;
					}
					else if (group != null)
					{
						// The child state starts as a copy of this one. Formatting changed inside
						// the group is lost when it ends, while table entries and root settings
						// persist.
						process(group, new RtfDocumentState(state));
						afterTag = false;
					}
				}
			}

			/// <summary>
			/// Each plain fragment becomes its own run; neighbouring runs with equal formatting are
			/// not merged.
			/// </summary>
			private void addText(string text, RtfDocumentState state)
			{
				PrintText pt = new PrintText(this);
				pt.TextProperties.FontEffects = state.Effects;
				pt.TextProperties.Font = state.CurrentFont;
				pt.TextProperties.FontEffects = state.Effects;
				pt.TextProperties.IsVisible = state.Visible;
				pt.TextProperties.Offset = state.Offset;
				pt.TextProperties.Brush = state.Brush;
				pt.Text = text;
				List<Element> elements = state.Elements;
				// Only the last element is checked, and the exact type test leaves an empty
				// TextBlock in place. Example: the new document [delimiter, empty run] reading
				// 'abc' becomes [delimiter, 'abc'].
				PrintText prev = elements.Count > 0 ? elements[elements.Count - 1] as PrintText : null;
				// The empty run that follows every delimiter gives way to the first text.
				if (prev != null && prev.GetType() == typeof(PrintText) && prev.Length == 0)
					elements.RemoveAt(elements.Count - 1);
				elements.Add(pt);
			}

			public string Rtf
			{
				get { return GetRtf(0, int.MaxValue); }
			}

			/// <summary>
			/// The RTF of the text positions start to end; the elements are expected to be split
			/// at both bounds.
			/// </summary>
			public string GetRtf(int start, int end)
			{
				if (start > end)
				{
					// Bounds given in either order are accepted.
					int t = start; start = end; end = t;
				}
				RtfWriteState ws = new RtfWriteState(this);
				StringBuilder text = new StringBuilder();
				// Caret position where the current element starts. Delimiters, tabs, non-breaking
				// spaces and blocks take 1 position each, and a text run takes its length.
				int pos = 0;
				// Elements starting after end are never visited.
				for (int i = 0; i < Elements.Count && pos <= end; i++)
				{
					// When index 0 holds a delimiter, its settings open every result, whatever the
					// range.
					Element element = Elements[i];
					PrintElement pe = element as PrintElement;
					// Elements that are not printed take no position.
					int length = pe == null ? 0 : pe.Length;
					ParagraphDelimiter pd = element as ParagraphDelimiter;
					// The first paragraph's settings open the text; every other one is a \par.
					if (pd != null && i == 0) ws.WriteParagraph(pd, text, false);
					else if (pos >= start && (pos < end || length == 0))
					{
						PrintText pt = element as PrintText;
						// A run reaching past end is cut. A TextBlock is written whole because it
						// takes only one position.
						if (pt != null && !(pt is TextBlock) && pos + length > end)
							writePart(pt, 0, end - pos, ws, text);
						else if (pd != null)
							ws.WriteParagraph(pd, text, true);
						else
							element.ToRtf(ws, text);
					}
					else if (pos < start && pos + length > start && element is PrintText && !(element is TextBlock))
					{
						// A run that the range starts inside gives only its selected part.
						writePart((PrintText)element, start - pos, Math.Min(end, pos + length) - start, ws, text);
					}
					// Example: [delimiter, 'Hello', delimiter, 'World'] with start 3 and end 8.
					// The first delimiter writes its settings without \par, 'Hello' at 1 gives
					// 'llo', the second delimiter at 6 gives \par, 'World' at 7 gives 'W', and the
					// loop stops at 12.
					pos += length;
				}
				// The header is built last because the font, colour and list tables it writes were
				// filled while the body was written. The final brace closes the group the header
				// opens.
				return ws.Header(FractionSize) + text.ToString() + "}";
			}

			/// <summary>
			/// Writes the part of the run starting at from, for length characters, through a
			/// temporary copy with the same formatting. Both values must lie within the run's text.
			/// </summary>
			private void writePart(PrintText pt, int from, int length, RtfWriteState ws, StringBuilder text)
			{
				PrintText part = new PrintText(this) { Text = pt.Text.Substring(from, length) };
				part.TextProperties.CopyFrom(pt.TextProperties);
				part.ToRtf(ws, text);
			}

			/// <summary>
			/// The leading delimiter gives nothing and every other delimiter gives CR LF. The
			/// numbers that delimiters show are left out.
			/// </summary>
			public override string ToString()
			{
				StringBuilder result = new StringBuilder();
				for (int i = 0; i < Elements.Count; i++)
				{
					if (i == 0 && Elements[i] is ParagraphDelimiter) continue;
					if (Elements[i] is ParagraphDelimiter) result.Append("\r\n");
					else result.Append(Elements[i].ToString());
				}
				return result.ToString();
			}

			/// <summary>
			/// The bottom of the last printed element.
			/// </summary>
			public float GetDocumentHeight()
			{
				// Scans back past elements that are not printed and returns the Location.Y of the
				// last printed one, or 0 when there is none.
				for (int i = Elements.Count - 1; i >= 0; i--)
				{
					PrintElement pe = Elements[i] as PrintElement;
					if (pe != null) return pe.Location.Y;
				}
				return 0f;
			}
		}

		/// <summary>
		/// The formatting state while the RTF tree is read. A nested group gets a copy; the tables,
		/// the document settings and the last paragraph belong to the root and are shared.
		/// </summary>
		public sealed class RtfDocumentState
		{
			/// <summary>
			/// Shared by every run without a colour of its own; WriteFormat also falls back to it
			/// when a run's brush is null.
			/// </summary>
			public static readonly SolidBrush DefaultBrush = new SolidBrush(Color.Black);

			/// <summary>
			/// The effects carried by the font style rather than by the stored flags.
			/// </summary>
			const Effects styleEffects = Effects.Bold | Effects.Italic | Effects.Underline | Effects.Strikeout;

			/// <summary>
			/// The top state refers to itself here. Copies inherit this reference, and the
			/// root-backed properties below read and write through it.
			/// </summary>
			readonly RtfDocumentState root;
			Effects effects;
			FontDescriptor fontDescriptor;

			public RtfDocumentState()
			{
				root = this;
				fontDescriptor = new FontDescriptor("CS Standard") { Size = 10f };
				Brush = DefaultBrush;
				Visible = true;
				UnicodeAlternateLength = 1;
				ColorTable = new Dictionary<int, SolidBrush>();
				FontTable = new Dictionary<int, FontDescriptor>();
				PaperWidth = 612f;
				WordWrapMode = WordWrapMode.ByWindow;
			}

			public RtfDocumentState(RtfDocumentState parent)
			{
				root = parent.root;
				effects = parent.effects;
				fontDescriptor = parent.fontDescriptor;
				Brush = parent.Brush;
				Visible = parent.Visible;
				Offset = parent.Offset;
				FirstLineIndent = parent.FirstLineIndent;
				LineIndent = parent.LineIndent;
				TabIndent = parent.TabIndent;
				HorizontalAlignment = parent.HorizontalAlignment;
				FontType = parent.FontType;
				ParType = parent.ParType;
				UnicodeAlternateLength = parent.UnicodeAlternateLength;
				// The element list and both tables are the same instances as the parent's, so
				// fonts and colours defined in one group stay available to the rest of the tree.
				Elements = parent.Elements;
				ColorTable = parent.ColorTable;
				FontTable = parent.FontTable;
			}

			/// <summary>
			/// process uses this to skip only the closing \par of the whole tree.
			/// </summary>
			public bool IsRoot { get { return root == this; } }

			public RTFDocument Document { get; set; }

			public List<Element> Elements { get; set; }

			public Dictionary<int, SolidBrush> ColorTable { get; private set; }

			public Dictionary<int, FontDescriptor> FontTable { get; private set; }

			public FontDescriptor FontDescriptor
			{
				get { return fontDescriptor; }
				// Null gives the default font, so CurrentFont and Effects always have a
				// descriptor.
				set { fontDescriptor = value ?? new FontDescriptor("CS Standard") { Size = 10f }; }
			}

			public Font CurrentFont { get { return FontCacher.GetFont(fontDescriptor); } }

			/// <summary>
			/// The effects; bold, italic, underline and strikeout are read from the font.
			/// </summary>
			public Effects Effects
			{
				get
				{
					// Example: stored Superscript|Bold with an Italic font gives
					// Superscript|Italic, because the stored Bold is masked out.
					Effects result = effects & ~styleEffects;
					FontStyle style = fontDescriptor.Style;
					if ((style & FontStyle.Bold) != 0) result |= Effects.Bold;
					if ((style & FontStyle.Italic) != 0) result |= Effects.Italic;
					if ((style & FontStyle.Underline) != 0) result |= Effects.Underline;
					if ((style & FontStyle.Strikeout) != 0) result |= Effects.Strikeout;
					return result;
				}
				set { effects = value; }
			}

			public SolidBrush Brush { get; set; }

			public bool Visible { get; set; }

			public float Offset { get; set; }

			public float FirstLineIndent { get; set; }

			public float LineIndent { get; set; }

			public float? TabIndent { get; set; }

			public Pelvira.Text.HorizontalAlignment HorizontalAlignment { get; set; }

			public FontType FontType { get; set; }

			public ParagraphType ParType { get; set; }

			public int UnicodeAlternateLength { get; set; }

			public bool AfterU { get; set; }

			/// <summary>
			/// Kept on the root, so every group reads and replaces the same last paragraph.
			/// </summary>
			public ParagraphDelimiter LastParagraphDelemitter
			{
				get { return root.lastParagraph; }
				set { root.lastParagraph = value; }
			}
			ParagraphDelimiter lastParagraph;

			/// <summary>
			/// PaperWidth, WordWrapMode and FractionSize are likewise document-wide and kept on the
			/// root.
			/// </summary>
			public float PaperWidth
			{
				get { return root.paperWidth; }
				set { root.paperWidth = value; }
			}
			float paperWidth;

			public WordWrapMode WordWrapMode
			{
				get { return root.wordWrapMode; }
				set { root.wordWrapMode = value; }
			}
			WordWrapMode wordWrapMode;

			public FractionTextSize FractionSize
			{
				get { return root.fractionSize; }
				set { root.fractionSize = value; }
			}
			FractionTextSize fractionSize;
		}

		/// <summary>
		/// The state of RTF writing: the font and colour tables being filled and the formatting
		/// written last, so that only changes are written.
		/// </summary>
		internal sealed class RtfWriteState
		{
			readonly RTFDocument document;
			/// <summary>
			/// Font family names in order of first use. The index is the \f number written by
			/// WriteFormat and in the font table.
			/// </summary>
			readonly List<string> fonts = new List<string>();
			/// <summary>
			/// Black is index 0 from the start, so \cf0 is black, and the colour table is written
			/// only once another colour has been used.
			/// </summary>
			readonly List<Color> colors = new List<Color> { Color.Black };
			readonly Dictionary<int, int> lists = new Dictionary<int, int>();
			/// <summary>
			/// The -1 values force the first WriteFormat to write \f and \fs; color 0 already
			/// matches the initial black.
			/// </summary>
			int font = -1, color = 0;
			float size = -1;
			FontStyle style = FontStyle.Regular;
			Effects script = Effects.None;
			int listId, listLevel;

			public RtfWriteState(RTFDocument document)
			{
				this.document = document;
				// Each list descriptor gets the next number from 1 in key order, and Header writes
				// a list for every key here.
				foreach (int id in document.NumerationDescriptors.Keys) lists[id] = lists.Count + 1;
			}

			public static string Escape(string text)
			{
				StringBuilder result = new StringBuilder();
				foreach (char c in text)
				{
					if (c == '\\' || c == '{' || c == '}') result.Append('\\').Append(c);
					else if (c == '\u00A0') result.Append("\\~");
					else if (c > 127) result.Append("\\u").Append((short)c).Append('?');
					else result.Append(c);
				}
				return result.ToString();
			}

			/// <summary>
			/// Writes only what differs from the last call, followed by a space. Example: a first
			/// run in a 10 pt Regular black font gives '\f0\fs20 ', and a following bold run in the
			/// same font gives '\b '.
			/// </summary>
			public void WriteFormat(TextProperties tp, StringBuilder rtf)
			{
				StringBuilder words = new StringBuilder();
				Font f = tp.Font;
				int fontIndex = fonts.IndexOf(f.FontFamily.Name);
				if (fontIndex < 0)
				{
					fontIndex = fonts.Count;
					fonts.Add(f.FontFamily.Name);
				}
				if (fontIndex != font) words.Append("\\f").Append(font = fontIndex);
				if (f.Size != size)
				{
					size = f.Size;
					// \fs counts half-points, so a size of 10.5 becomes 21.
					words.Append("\\fs").Append((int)Math.Round(size * 2));
				}
				Color c = (tp.Brush ?? RtfDocumentState.DefaultBrush).Color;
				// Colours are matched by ARGB value, so equal colours from different brushes share
				// one entry.
				int colorIndex = colors.FindIndex(x => x.ToArgb() == c.ToArgb());
				if (colorIndex < 0)
				{
					colorIndex = colors.Count;
					colors.Add(c);
				}
				if (colorIndex != color) words.Append("\\cf").Append(color = colorIndex);
				FontStyle newStyle = f.Style;
				writeStyle(words, newStyle, FontStyle.Bold, "\\b", "\\b0");
				writeStyle(words, newStyle, FontStyle.Italic, "\\i", "\\i0");
				writeStyle(words, newStyle, FontStyle.Underline, "\\ul", "\\ulnone");
				// Strikeout is written with \mcol and \mcol0.
				writeStyle(words, newStyle, FontStyle.Strikeout, "\\mcol", "\\mcol0");
				// The style is remembered only after all four flags have been compared against the
				// old one.
				style = newStyle;
				Effects newScript = tp.FontEffects & (Effects.Superscript | Effects.Subscript);
				if (newScript != script)
				{
					script = newScript;
					words.Append((newScript & Effects.Superscript) != 0 ? "\\super" : (newScript & Effects.Subscript) != 0 ? "\\sub" : "\\nosupersub");
				}
				// The space ends the last control word so that the text which follows is not read
				// as part of it.
				if (words.Length > 0) rtf.Append(words).Append(' ');
			}

			void writeStyle(StringBuilder words, FontStyle newStyle, FontStyle flag, string on, string off)
			{
				// Writes the on or off word only when this flag differs from the last written
				// style.
				if ((newStyle & flag) != (style & flag)) words.Append((newStyle & flag) != 0 ? on : off);
			}

			public void WriteParagraph(ParagraphDelimiter pd, StringBuilder rtf)
			{
				WriteParagraph(pd, rtf, true);
			}

			/// <summary>
			/// par is false only for the document's first paragraph, which is not preceded by \par.
			/// </summary>
			public void WriteParagraph(ParagraphDelimiter pd, StringBuilder rtf, bool par)
			{
				ParagraphProperties pp = pd.Properties;
				if (par)
				{
					rtf.Append("\\par");
					int id;
					// The shown number goes into \listtext, with the CR LF that ToString puts
					// before non-first delimiters trimmed off.
					if (pp.NumerationDescriptorID != 0 && lists.TryGetValue(pp.NumerationDescriptorID, out id))
						rtf.Append("{\\listtext ").Append(Escape(pd.ToString().TrimStart('\r', '\n'))).Append("}");
				}
				// \pard resets paragraph formatting, so every setting below is written again for
				// each paragraph.
				rtf.Append("\\pard");
				int ls;
				if (pp.NumerationDescriptorID != 0 && lists.TryGetValue(pp.NumerationDescriptorID, out ls))
				{
					// \ls uses the descriptor ID itself, which is also the \ls number Header gives
					// the matching list override.
					rtf.Append("\\ls").Append(pp.NumerationDescriptorID).Append("\\ilvl").Append(pp.NumerationLevel);
					listId = pp.NumerationDescriptorID;
					listLevel = pp.NumerationLevel;
				}
				// Points times 20 give twips, truncated, so an indent of 36 gives \li720.
				rtf.Append("\\li").Append((int)(pp.LineIndent * 20)).Append("\\fi").Append((int)(pp.FirstLineIndent * 20));
				if (pp.TabIndent != null) rtf.Append("\\tx").Append((int)(pp.TabIndent.Value * 20));
				// \slmult goes first: the reader takes \sl as a multiple only when the paragraph
				// already is one.
				if (pp.LineSpacingMult) rtf.Append("\\slmult1\\sl").Append((int)Math.Round(pp.LineSpacing * 240));
				else rtf.Append("\\slmult0\\sl-").Append((int)Math.Round(pp.LineSpacing * 50.8f));
				// Above, a spacing multiple of 1.5 is written as \slmult1\sl360, and spacing in
				// points as a negative \sl, the RTF form for exact spacing. Zero spacing before or
				// after is left out.
				if (pp.SpacingBefore != 0) rtf.Append("\\sb").Append((int)Math.Round(pp.SpacingBefore * 240));
				if (pp.SpacingAfter != 0) rtf.Append("\\sa").Append((int)Math.Round(pp.SpacingAfter * 240));
				switch (pp.HorizontalAlignment)
				{
					case Pelvira.Text.HorizontalAlignment.Center: rtf.Append("\\qc"); break;
					case Pelvira.Text.HorizontalAlignment.Right: rtf.Append("\\qr"); break;
					case Pelvira.Text.HorizontalAlignment.Justify: rtf.Append("\\qj"); break;
					default: rtf.Append("\\ql"); break;
				}
				// Paragraph types other than Regular are written as \mcheader with the enum's
				// number.
				if (pp.Type != ParagraphType.Regular) rtf.Append("\\mcheader").Append((int)pp.Type);
				rtf.Append(' ');
			}

			/// <summary>
			/// The document header with the tables collected while the text was written.
			/// </summary>
			public string Header(FractionTextSize fractionSize)
			{
				// \deff0 makes the first collected font the default font.
				StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0");
				rtf.Append(document.WordWrap == WordWrapMode.ByWindow ? "\\viewkind5" : "\\viewkind1");
				rtf.Append("\\paperw").Append((int)(document.WordWrapWidth * 20));
				if (fractionSize != FractionTextSize.Default) rtf.Append("\\mcfts").Append((int)fractionSize);
				// Fonts are listed in collection order, so font i gets the same \f number
				// WriteFormat wrote for it.
				if (fonts.Count > 0)
				{
					rtf.Append("{\\fonttbl");
					for (int i = 0; i < fonts.Count; i++) rtf.Append("{\\f").Append(i).Append("\\fnil\\fcharset204 ").Append(fonts[i]).Append(";}");
					rtf.Append('}');
				}
				if (colors.Count > 1)
				{
					rtf.Append("{\\colortbl");
					foreach (Color c in colors) rtf.Append("\\red").Append(c.R).Append("\\green").Append(c.G).Append("\\blue").Append(c.B).Append(';');
					rtf.Append('}');
				}
				// Each list gets all levels of its descriptor, followed by an override table that
				// maps \ls N to list N.
				if (lists.Count > 0)
				{
					rtf.Append("{\\*\\listtable");
					foreach (KeyValuePair<int, int> list in lists)
					{
						rtf.Append("{\\list\\listtemplateid").Append(list.Key).Append("\\listid").Append(list.Key);
						foreach (NumerationLevel level in document.NumerationDescriptors[list.Key].Levels)
						{
							rtf.Append("{\\listlevel\\levelnfc").Append((int)level.Mode).Append("\\levelstartat").Append(level.StartIndex)
								.Append("\\levelfollow").Append((int)level.LevelTextSeparator)
								.Append("\\fi").Append((int)(level.FirstLineIndent * 20)).Append("\\li").Append((int)(level.LineIndent * 20));
							writeLevelText(level.LevelText ?? string.Empty, rtf);
							rtf.Append('}');
						}
						rtf.Append('}');
					}
					rtf.Append("}{\\*\\listoverridetable");
					foreach (KeyValuePair<int, int> list in lists)
						rtf.Append("{\\listoverride\\listid").Append(list.Key).Append("\\listoverridecount0\\ls").Append(list.Key).Append('}');
					rtf.Append('}');
				}
				return rtf.ToString();
			}

			/// <summary>
			/// Writes "{0}.{1}." as \leveltext (length byte, level numbers as bytes 0..8) and
			/// \levelnumbers (the places of those bytes).
			/// </summary>
			static void writeLevelText(string levelText, StringBuilder rtf)
			{
				// Example: '{0}.{1}.' gives \leveltext\'04\'00.\'01. and \levelnumbers\'01\'03,
				// meaning four characters with level numbers at the first and third. Text in
				// braces that is not a number is written character by character.
				StringBuilder text = new StringBuilder();
				StringBuilder numbers = new StringBuilder();
				int length = 0;
				for (int i = 0; i < levelText.Length; i++)
				{
					int close = levelText[i] == '{' ? levelText.IndexOf('}', i) : -1;
					int n;
					if (close > i && int.TryParse(levelText.Substring(i + 1, close - i - 1), out n))
					{
						length++;
						text.Append("\\'").Append(n.ToString("x2", CultureInfo.InvariantCulture));
						numbers.Append("\\'").Append(length.ToString("x2", CultureInfo.InvariantCulture));
						i = close;
					}
					else
					{
						length++;
						text.Append(Escape(levelText[i].ToString()));
					}
				}
				rtf.Append("{\\leveltext\\'").Append(length.ToString("x2", CultureInfo.InvariantCulture)).Append(text).Append(";}");
				rtf.Append("{\\levelnumbers").Append(numbers).Append(";}");
			}
		}
	}
}
